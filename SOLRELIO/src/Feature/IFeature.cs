using System;
using SOLRELIO.Delegates;

namespace SOLRELIO.Feature
{
    /// <summary>
    /// Interface to read feature and determine if it is enabled and Read value.
    /// </summary>
    public interface IFeature : IDisposable
    {
        /// <summary>
        /// Public method to determine if the specified feature is enabled.
        /// </summary>
        /// <param name="name">Name of the feature.</param>
        /// <returns>True if the feature is enabled, false otherwise.</returns>
        bool IsFeatureEnabled(string name);

        /// <summary>
        /// Public method to read feature values.
        /// </summary>
        void Read();

        /// <summary>
        /// Property to determine if the feature object has been initialized.
        /// </summary>
        bool IsInitialized { get; set; }

        /// <summary>
        /// Event is used to indicate Feature read is complete
        /// </summary>
        event FeatureReadDelegate OnFeatureRead;
    }
}
