/*
 * Reads the device registry configuration and turns it into a list of device definitions. Load
 * checks the path and passes it to the base Configuration loader. Initialize must run afterwards,
 * because only it builds the list, taking the first ConfigurationElement child of the "dtmSection"
 * section and copying that child's DeviceDefinition children. GetDeviceDefinition then searches
 * the list by name, and Dispose disposes each definition before the base class cleans up. Failures
 * are logged through _Log and reported as false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Configuration;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DeviceRegister
{
    #region DeviceRegisterConfiguration
    /// <summary>
    /// DeviceRegistryConfiguration class definition
    /// </summary>
    public class DeviceRegistryConfiguration : SOLRELIO.Configuration.Configuration
    {
        #region class variables
        /// <summary>
        /// Filled only by Initialize; it is null until then and again after Dispose, so
        /// GetDeviceDefinition needs Initialize to have run first.
        /// </summary>
        private List<DeviceDefinition> _DeviceDefinitions;
        #endregion class variables

        #region class Accessors
        /// <summary>
        /// class property - DeviceDefinitions 
        /// </summary>
        public List<DeviceDefinition> DeviceDefinitions
        {
            // Returns the live list itself, so callers see and can change the same instance.
            get { return _DeviceDefinitions; }
        }
        #endregion class Accessors

        #region class constructor
        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="typeLoader"></param>
        /// <param name="logger"></param>
        public DeviceRegistryConfiguration(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
            // Sets the inherited log field used for this class's error messages.
            _Log = logger;
        }
        #endregion class constructor

        #region class public methods
        /// <summary>
        /// Load the configuration data, from the provided path
        ///                      
        /// </summary>
        /// <param name="configurationFilePath"> Config File Path</param>
        /// <returns>status </returns>
        public override bool Load(string configurationFilePath)
        {
            Guard.ArgumentNotNullOrEmptyString(configurationFilePath, "configurationFilePath");
            // An empty path is logged and reported as false without reaching the base loader.
            if (String.IsNullOrEmpty(configurationFilePath))
            {
                _Log.Error("DeviceRegistryConfiguration :: Load : Configuration File Path is empty.", LogType.Application);
                return false;
            }
            // The base Configuration does the actual parsing; this class adds none of its own.
            return base.Load(configurationFilePath);
        }
        /// <summary>
        /// function to initialize the definitions 
        /// </summary>
        public override void Initialize()
        {
            // The list is recreated on every call, so a second Initialize discards earlier
            // entries, and an early return still leaves an empty, non-null list.
            _DeviceDefinitions = new List<DeviceDefinition>();
            // The device definitions must sit under a section named dtmSection.
            Section section = GetSection("dtmSection");
            if (section == null)
            {
                _Log.Error("DeviceRegistryConfiguration :: Initialize : Failed to initialize, Device Section is not defined", LogType.Application);
                return;
            }
            if (section.Children == null)
            {
                _Log.Error("DeviceRegistryConfiguration :: Initialize : Failed to initialize, Device Type definition is not defined", LogType.Application);
                return;
            }
            // Only the first child that is a ConfigurationElement serves as the holder. For
            // example, with children [X, A, B], where X is not a ConfigurationElement and A and B
            // are, only A's children are read.
            ConfigurationElement deviceDefinitionsHolderElement
                = section.Children.Where(C => C is ConfigurationElement).FirstOrDefault() as ConfigurationElement;
            if (deviceDefinitionsHolderElement == null || deviceDefinitionsHolderElement.Children == null)
            {
                _Log.Error("DeviceRegistryConfiguration :: Initialize : Failed to initialize, Device Type definitions is not defined", LogType.Application);
                return;
            }
            // Every child of the holder must be a DeviceDefinition or null, because foreach casts
            // each one and any other type throws InvalidCastException.
            foreach (DeviceDefinition deviceDefinition in deviceDefinitionsHolderElement.Children)
            {
                // Null children are skipped rather than added.
                if (deviceDefinition != null)
                {
                    _DeviceDefinitions.Add(deviceDefinition);
                }
            }
        }
        /// <summary>
        /// get device definition by name 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DeviceDefinition GetDeviceDefinition(string name)
        {
            DeviceDefinition deviceDefinition = null;
            // A null or empty name is logged and returns null without searching.
            if (String.IsNullOrEmpty(name))
            {
                _Log.Error("DeviceRegistryConfiguration :: GetDeviceDefinition : Failed to get DeviceDefinition, Argument is null", LogType.Application);
                return deviceDefinition;
            }
            // Matching uses exact, case-sensitive string equality and takes the first hit, so with
            // duplicate names only the earliest definition is reachable.
            deviceDefinition = _DeviceDefinitions.Where(D => D.Name == name).FirstOrDefault();
            // A name that is not found is logged and returns null, so callers must check the
            // result.
            if (deviceDefinition == null)
            {
                _Log.Error(string.Format("DeviceRegistryConfiguration :: GetDeviceDefinition : Failed to get DeviceDefinition for the name {0}", name), LogType.Application);
            }
            return deviceDefinition;
        }
        #endregion class public methods

        #region class virtual methods
        /// <summary>
        /// Releases the resources used  .
        /// </summary>
        /// <param name="disposing">True, if called from Dispose()</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DeviceDefinitions != null)
                {
                    // Walks the list with a non-generic enumerator and casts each entry back to
                    // DeviceDefinition.
                    System.Collections.IEnumerator deviceDefinitions = _DeviceDefinitions.GetEnumerator() as System.Collections.IEnumerator;
                    if (deviceDefinitions != null)
                    {
                        while (deviceDefinitions.MoveNext())
                        {
                            var deviceDefinition = deviceDefinitions.Current as DeviceDefinition;
                            if (deviceDefinition != null)
                            {
                                // Each definition is disposed here, so definitions handed out
                                // earlier are unusable once this configuration is disposed.
                                deviceDefinition.Dispose();
                                deviceDefinition = null;
                            }
                        }
                    }
                    // After the list is cleared and set to null, DeviceDefinitions returns null.
                    _DeviceDefinitions.Clear();
                    _DeviceDefinitions = null;
                }
            }
            // The base dispose runs last, after this class has released its own definitions,
            // whatever the value of disposing.
            base.Dispose(disposing);
        }
        #endregion class virtual methods
    }
    #endregion
}
