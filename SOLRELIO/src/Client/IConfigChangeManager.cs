using System;
using System.Collections.Generic;
using SOLRELIO.Delegates;

namespace SOLRELIO.Client
{

    /// <summary>
    /// This Interface defines the methods provided by ConfigurationChangeManager class.
    /// </summary>
    public interface IConfigChangeManager : IDisposable
    {
        /// <summary>
        /// This interface method provides initializing of default information.
        /// </summary>
        /// <returns>True on success.</returns>
        bool Initialize();

        /// <summary>
        /// This interface methods is used to fetch the configuration parameter data.
        /// </summary>
        /// <returns>The list of configuration parameters</returns>
        List<string> GetConfigParameters();

        ///  ChangeCounterParameters are used to track the changes that occur in certain
        ///  configuration data of the instrument. Like if the operator activates certain
        ///  options in the OCS in calibration data for a color sensor, the color sensor
        ///  changes color since then and needs recalibration. The trigger for the recalibration
        ///  is always a pre-defined and configured parameter.
        /// 
        /// <summary>
        /// This Interface method provides the configuration change counter parameters.
        /// </summary>       
        /// <returns>The list of change counter parameters</returns>
        List<string> GetChangeCounterParameters(string counterName);


        /// <summary>
        /// Delegate use to notify a device when a configuration counter parameter has 
        /// changed in the device. 
        /// The device should subscribe to this event if it has a config change counter parameter 
        /// defined in the DEV_ObjectDefinitions.xml file. 
        /// </summary>
        event DeviceConfigurationChangeEventDelegate DeviceConfigurtionChanged;

        /// <summary>
        /// returns the serialized data of the configuration manager
        /// </summary>
        /// <returns></returns>
        string GetConfigurationData();

        /// <summary>
        /// initializes the the instance of the Configuration Manager with the 
        /// serialized data. Serialized data may exist in a file or run-time cache, probably 
        /// stored in the OCS workspace file. After de-serializing, the contents of the 
        /// instance of the configuration manager should contain all the changed parameter counters 
        /// 
        /// </summary>
        /// <param name="data"></param>
        void SetConfigurationData(string data);

    }
}
