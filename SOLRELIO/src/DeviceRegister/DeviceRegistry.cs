using System;
using System.Collections.Generic;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DeviceRegister
{
    /// <summary>
    /// This class is used to handle diagnostic devices in DPI 7
    /// </summary>
    public class DeviceRegistry : IDisposable
    {
        #region class variables
        /// <summary>
        /// Device registry  configuration object member
        /// </summary>
        private DeviceRegistryConfiguration _Configuration;

        /// <summary>
        /// To log the Error and Info 
        /// </summary>
        protected ILogger _Log;
        #endregion class variables

        #region class constructors


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="package"></param>
        /// <param name="logger"></param>
        public DeviceRegistry(IDPIPackage package, ILogger logger)
        {
            _Log = logger;
            ITypeLoader typeLoader = new TypeLoader(package, _Log);
            _Configuration = new DeviceRegistryConfiguration(typeLoader, _Log);
        }
        #endregion class constructors

        #region class public methods
        /// <summary>
        /// This function is used to load the XML data .
        /// </summary>
        /// 
        public bool Load()
        {
            bool bLoadStatus = false;
            if (_Configuration == null)
            {
                _Log.Error("DeviceRegistry :: Load : _Configuration is null", LogType.Application);
                return bLoadStatus;
            }
            string sConfigFile = "DeviceRegistry.xml";
            //call load function on config
            bLoadStatus = _Configuration.Load(sConfigFile);
            if (bLoadStatus)
            {
                _Configuration.Initialize();
            }
            else
            {
                _Log.Error(String.Format("DeviceRegistry::Load: Failed to Load the {0}", sConfigFile), LogType.Application);
            }
            return bLoadStatus;
        }

        /// <summary>
        /// function to GetDeviceDictionery
        /// </summary>
        /// <returns>List<DeviceDefinition> </returns>
        public List<DeviceDefinition> GetDeviceDefinitions()
        {
            List<DeviceDefinition> deviceDefinition = null;
            if (_Configuration != null && _Configuration.DeviceDefinitions != null)
            {
                deviceDefinition = _Configuration.DeviceDefinitions;
            }
            else
            {
                _Log.Error("DeviceRegistry :: GetDeviceDefinitions : Failed to get DeviceDefinitions,"
                            + " _Configuration or _Configuration.DeviceDefinitionList pointers is NULL", LogType.Application);
            }
            return deviceDefinition;
        }

        /// <summary>
        /// Function to GetDeviceDefinition based on device name 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DeviceDefinition GetDeviceDefinition(string name)
        {
            DeviceDefinition deviceDefinition = null;
            if (_Configuration != null)
            {
                deviceDefinition = _Configuration.GetDeviceDefinition(name);
            }
            else
            {
                _Log.Error("DeviceRegistry :: GetDeviceDefinitions : Failed to get DeviceDefinition, _Configuration pointer is NULL", LogType.Application);
            }
            return deviceDefinition;
        }

        #endregion class public methods

        #region Dispose functions

        /// <summary>
        /// This method is used to delete the object which has implemented the IDispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_Configuration != null)
                {
                    //Dispose the objects of ConfigurationItems list
                    _Configuration.Dispose();
                    _Configuration = null;
                }
            }
        }
        #endregion Dispose functions
    }
}
