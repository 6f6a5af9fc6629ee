/*
 * Shared base for device implementations. At construction it resolves the logger, package and type
 * loader from the container. It loads the FDA device configuration on request, and it creates
 * feature and formatter managers lazily, passing them the device itself. Variable and enumeration
 * definitions are read from the loaded configuration; when that is missing, a null is returned
 * with a logged error. Reads, writes, cancellation, cache expiry, feature checks and formatting
 * are left abstract for subclasses. DeviceValidationResult is a small read-only pair of a validity
 * value and a message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Configuration;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Formatters;
using System.ComponentModel;

namespace SOLRELIO.Device
{
    public abstract class DeviceBase : IDeviceBase, INotifyPropertyChanged
    {
        protected ILogger _Log; 
        /// <summary>
        /// Starts empty, and InitializeDeviceConfiguration loads nothing while it stays empty, so a
        /// subclass sets it before that call.
        /// </summary>
        protected string _FDADeviceConfigurationPath = String.Empty;
        protected SOLRELIO.UI.IDPIContainer _DPIContainer;
        protected SOLRELIO.Localization.IResourceProvider _ResourceProvider;
        protected SOLRELIO.Formatters.IFormatterManager _FormatterManager;
        protected SOLRELIO.Client.IFeatureManager _FeatureManager;
        protected SOLRELIO.Core.IDPIPackage _Package;
        protected SOLRELIO.Util.ITypeLoader _TypeLoader;
        protected SOLRELIO.Common.FDADeviceConfiguration _FDADeviceConfiguration;
        protected OperationMode _OperationMode;

        public SOLRELIO.Localization.IResourceProvider ResourceProvider
        {
            get { return _ResourceProvider; }
            set { _ResourceProvider = value; }
        }

        public IFormatterManager FormatterManager
        { 
            get { return _FormatterManager; } 
        }

        public IFeatureManager FeatureManager
        {
            get { return _FeatureManager; }
        }

        public IDPIPackage Package
        {
            get{ return _Package;}
        }

        public ITypeLoader TypeLoader
        {
            get { return _TypeLoader; }
        }

        public FDADeviceConfiguration FDADeviceConfiguration
        {
            get { return _FDADeviceConfiguration; }
            set { _FDADeviceConfiguration = value; }
        }

        /// <summary>
        /// Protected so subclasses can reach the handler list directly; OnPropertyChanged raises
        /// it.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        public OperationMode OperationMode
        {
            get { return _OperationMode; }
            set { _OperationMode = value; }
        }

        /// <summary>
        /// Only these three services are resolved here; the resource provider comes through its
        /// setter, and the feature and formatter managers come from the Initialize methods below.
        /// </summary>
        public DeviceBase(IDPIContainer container)
        {
            _DPIContainer = container;

            _Log = container.Resolve<ILogger>();

            _Package = container.Resolve<IDPIPackage>();

            _TypeLoader = container.Resolve<ITypeLoader>();

        }

        /// <summary>
        /// Returns true only when the configuration resolves and Load succeeds on a non-empty path.
        /// With an empty path, the resolved configuration is still stored in
        /// _FDADeviceConfiguration, but false is returned. Callers therefore cannot tell that case
        /// from a failed resolve by the result alone.
        /// </summary>
        public virtual bool InitializeDeviceConfiguration()
        {
            bool ret = false;

            _FDADeviceConfiguration = _DPIContainer.Resolve<FDADeviceConfiguration>();
            if (_FDADeviceConfiguration == null)
            {
                _Log.Error("DeviceBase :: InitializeDeviceConfiguration : Failed to create _FDADeviceConfiguration instance", SOLRELIO.Util.LogType.Application);
            }
            else if (!string.IsNullOrEmpty(_FDADeviceConfigurationPath))
            {
                ret = _FDADeviceConfiguration.Load(_FDADeviceConfigurationPath);
            }

            return ret;
        }


        /// <summary>
        /// The manager is created only on the first call and reused afterwards, but its Initialize
        /// runs on every call; the constructor receives this device and the shared logger.
        /// </summary>
        protected virtual bool InitializeFeatures()
        {
            if (_FeatureManager == null)
            {
                _FeatureManager = new FeatureManager(this,_Log);
            }

            return _FeatureManager.Initialize();
        }

        /// <summary>
        /// Same lazy pattern as InitializeFeatures, applied to the formatter manager.
        /// </summary>
        protected virtual bool InitializeFormatters()
        {
            if (_FormatterManager == null)
            {
                _FormatterManager = new FormatterManager(this, _Log);
            }

            return _FormatterManager.Initialize();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged with this device as sender, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public abstract bool Initialize();


        public abstract void CancelRequests(string sessionID,bool ignoreWriteRequests = true);

        public abstract bool IsFeatureEnabled(string name);

        public abstract bool IsFeatureSetMatch(string exprn);

        public abstract string GetFormattedText(string formatterType, Object value, string formatString);

        /// <summary>
        /// The name goes through Guard rather than the log-and-return-null path used by
        /// GetEnumeration. The lookup reads "variableSection" from the loaded configuration. An
        /// element that exists but is not a VariableDefinition is treated as missing. Each failure
        /// logs an error and returns null.
        /// </summary>
        public SOLRELIO.Common.VariableDefinition GetVariableDefinition(string name)
        {
            Guard.StringNotNullOrEmpty(name, "name");

            if (_FDADeviceConfiguration == null)
            {
                _Log.Error("DeviceBase :: GetVariableDefinition : Failed to get variable definition, FDADeviceConfiguration is null", SOLRELIO.Util.LogType.Application);
                return null;
            }

            SOLRELIO.Configuration.Section section = FDADeviceConfiguration.GetSection("variableSection");

            if (section == null)
            {
                _Log.Error(string.Format("DeviceBase :: GetVariableDefinition : Failed to get variable definition for variable {0}, dataItemSection is null or not in xml", name), SOLRELIO.Util.LogType.Application);
                return null;
            }

            SOLRELIO.Configuration.IConfigurationElement element = section.GetElement(name);

            if (element == null || !(element is SOLRELIO.Common.VariableDefinition))
            {
                _Log.Error(string.Format("DeviceBase :: GetVariableDefinition : Failed to get variable definition for variable {0}, failed to create Configuration element", name), SOLRELIO.Util.LogType.Application);
                return null;
            }

            return element as SOLRELIO.Common.VariableDefinition;
        }

        /// <summary>
        /// Gets the enumeration.
        /// </summary>
        /// 
        public SOLRELIO.Common.EnumerationDefinition GetEnumeration(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _Log.Error("DeviceBase :: GetEnumeration : Failed to get enumeration Definition, argument(name) is null", SOLRELIO.Util.LogType.Application);
                return null;
            }

            if (_FDADeviceConfiguration == null)
            {
                _Log.Error("DeviceBase :: GetEnumeration : Failed to get enumeration Definition, FDADeviceConfiguration is null", SOLRELIO.Util.LogType.Application);
                return null;
            }

            // Enumerations are looked up by the configuration object itself, not through a named
            // section as in GetVariableDefinition.
            return FDADeviceConfiguration.GetEnumeration(name);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the resource provider is disposed here; the managers, package, type loader and
        /// configuration are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_ResourceProvider != null)
                    _ResourceProvider.Dispose();
            }
        }

        #endregion

        public abstract System.IAsyncResult WriteAsync(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValueCollection itemsToWrite, SOLRELIO.Delegates.DeviceWriteCallback deviceWriteCallback);

        public abstract System.IAsyncResult ReadAsync(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, SOLRELIO.Delegates.DeviceReadCallback deviceReadcallback);


        public abstract bool ExpireCache();

        public abstract bool ExpireCacheParameters(List<String> parameters);
    }

    /// <summary>
    /// Fixed once built: the validity and message are set in the constructor and exposed only
    /// through getters, and the empty default is always overwritten by the argument.
    /// </summary>
    public class DeviceValidationResult
    {
        private DeviceValidity _DeviceValidity;
        public DeviceValidity DeviceValidity
        {
            get { return _DeviceValidity; }
        }

        private string _ValidationMessage = string.Empty;
        public string ValidationMessage
        {
            get { return _ValidationMessage; }
        }

        public DeviceValidationResult(DeviceValidity validity, string validationMessage)
        {
            _DeviceValidity = validity;
            _ValidationMessage = validationMessage;
        }
    }


}
