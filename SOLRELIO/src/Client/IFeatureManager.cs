using System;
using System.Collections.Generic;
using SOLRELIO.Delegates;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Interface to read device features configured in device interface specification.
    /// </summary>
    public interface IFeatureManager : IDisposable
    {
        /// <summary>
        /// This interface method gets called by client to perform the initialzing operations 
        /// required by the feature manager. 
        /// </summary>
        /// <returns>True on success.</returns>
        bool Initialize();

        /// <summary>
        /// This interface method is used to match the feature set of a device. 
        /// A logical expression that may operate on the features and represent the enabling/disabling of these features.
        /// For example, many instruments may have the same set of features , but only 
        /// some may be enabled like FeatureA AND FeatureB. 
        /// The summary section of Diagnostics display devices using the parent instrument or module
        /// as the display device only on devices with a specific/compliant feature set.
        /// If no expression is defined, the result is TRUE.
        /// </summary>
        /// <param name="expressionString">The Feature Expression.</param>
        /// <returns>True if all features are matched, false otherwise.</returns>
        bool IsFeatureSetMatch(string expressionString);

        /// <summary>
        /// This interface method is used to check if the specified feature is enabled in a device.
        /// </summary>
        /// <param name="name">The name of the feature.</param>
        /// <returns>True if the feature is enabled, false otherwise.</returns>
        bool IsFeatureEnabled(string name);      

        /// <summary>
        /// This interface method method is used to expire feature value after it has been read once.
        /// This should be called by client after it has read the feature value once.
        /// </summary>
        void Expire();
        
        /// <summary>
        /// This interface method triggers the reading of the feature on a separate thread.
        /// </summary>
        /// <param name="feature">The name of the feature to read.</param>
        void ReadFeature(string feature);

        /// <summary>
        /// This interface method reads the list of features specified.
        /// </summary>
        /// <param name="features">The Feature list.</param>
        void ReadFeatures(List<string> features);
        
        /// <summary>
        /// This interface method is used to read all the features available in a device.
        /// </summary>
        void ReadAll();
        
        /// <summary>
        /// This interface method returns the specified Feature.
        /// </summary>
        /// <param name="name">The ame of the feature.</param>
        /// <returns>The Feature</returns>
        SOLRELIO.Feature.IFeature GetFeature(string name);
        
        /// <summary>
        /// The handler for this event gets called when all Features have been read.
        /// </summary>
        event AllFeaturesReadCompleteDelegate AllFeaturesReadComplete;
    }
}
