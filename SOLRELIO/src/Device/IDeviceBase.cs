using System;
using System.Collections.Generic;
using System.ComponentModel;


using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Formatters;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Device
{
    /// <summary>
    /// IDeviceBase interface.
    /// Contains methods that are used from Client Device.
    /// </summary>
    public interface IDeviceBase : INotifyPropertyChanged, IDisposable
    {      
        IFeatureManager FeatureManager { get; }

        /// <summary>
        /// Returns a pointer to the device's <c>IFormatterManager</c> instance .
        /// </summary>
        IFormatterManager FormatterManager { get; }     

        IDPIPackage Package { get; }

        /// <summary>
        /// Gets the TypeLoader.
        /// </summary>
        ITypeLoader TypeLoader { get; }               

        /// <summary>
        /// Gets and Sets FDADeviceConfiguration
        /// </summary>
        FDADeviceConfiguration FDADeviceConfiguration { get; set; }

        /// <summary>
        /// Gets and sets ResourceProvider.
        /// </summary>
        IResourceProvider ResourceProvider { get; set; }

         /// <summary>
        /// Gets and Sets the operation mode of the device
        /// </summary>
        OperationMode OperationMode { get; set; }

        /// <summary>
        /// Inilializes the device. Loads the device configuration file. Initializes the 
        /// validators, variableFactory, controlFactory and feature manager.
        /// </summary>
        /// <returns></returns>
        bool Initialize();      
        
        VariableDefinition GetVariableDefinition(string name);

        EnumerationDefinition GetEnumeration(string name);        

        /// <summary>
        /// This method determines if the specified feature is enabled.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>True, if the feature is enabled, false otherwise.</returns>
        bool IsFeatureEnabled(string name);

        /// <summary>
        /// This method determines if the features in the expression match 
        /// those in the device.
        /// </summary>
        /// <param name="exprn"></param>
        /// <returns>True, if the expression mataches, false otherwise.</returns>
        bool IsFeatureSetMatch(string exprn);

        /// <summary>
        /// Returns the string related to the specified formatter type and value. 
        /// Currently "Enumeration" or "FormatString" are the value strings for formatter type.
        /// For ex: if formater type is "enumeration" then value is value of the variable and formatstring 
        /// is the name of enumeration node in device dictionary.
        /// </summary>
        /// <param name="formatterType"></param>
        /// <param name="value">Unformatted value</param>
        /// <param name="formatString"></param>
        /// <returns> Formatted value </returns>
        string GetFormattedText(string formatterType, object value, string formatString);

        IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback);
        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWriteCallback);
        void CancelRequests(string sessionID, bool ignoreWriteRequests = true);
        bool ExpireCache();
        bool ExpireCacheParameters(List<string> parameters);
    }
}
