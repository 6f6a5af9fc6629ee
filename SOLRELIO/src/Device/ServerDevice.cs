/*
 * Device that forwards reads, writes, request cancellation and cache expiry to an injected data
 * source, and initializes its configuration, features and formatters from a device definition.
 * Each public operation first checks that the data source and its arguments are present, and logs
 * and returns a Bad status or null when they are not. It then stamps the device's operation mode
 * onto the context and delegates. Feature and formatter queries go to managers set up by
 * Initialize. After Dispose the data source is gone, so every operation takes its failure path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Cache;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Formatters;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Validators;

namespace SOLRELIO.Device
{
    /// <summary>
    /// Combines the managers and logger inherited from DeviceBase with a data source that does the
    /// actual I/O.
    /// </summary>
    public class ServerDevice : DeviceBase, IServerDevice
    {
        /// <summary>
        /// Target of every read, write, cancel and cache call; it is set once in the constructor
        /// and cleared only by Dispose.
        /// </summary>
        protected IDataSource _DataSource = null;
        public IDataSource DataSource
        {
            get { return _DataSource; }
        }
        private DeviceDefinition _DeviceDefinition = null;

        /// <summary>
        /// Nothing is validated here; a null definition or data source is reported only later, by
        /// Initialize or by the individual operations.
        /// </summary>
        public ServerDevice(DeviceDefinition deviceDefinition, IDPIContainer container, IDataSource dataSource)
            : base(container)
        {
            _DeviceDefinition = deviceDefinition;
            _DataSource = dataSource;
            _ResourceProvider = container.Resolve<IResourceProvider>();
        }

        public override void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            if (_DataSource != null)
            {
                _DataSource.CancelRequests(sessionID, ignoreWriteRequests);
            }
            else
            {
                _Log.Error("ServerDevice :: CancelRequests : Failed to Cancel the Request, _DataSource is null", LogType.Application);
            }
        }

        /// <summary>
        /// Runs the steps in order (definition checks, device configuration, features, formatters)
        /// and stops at the first failure. A formatter failure is logged, but its false still
        /// reaches the caller.
        /// </summary>
        public override bool Initialize()
        {
            bool status = false;

            if (_DeviceDefinition == null)
            {
                _Log.Error("ServerDevice::Initialize:Device Initialization Failed. Device Definition is Null.", LogType.Application);
                return false;
            }
            if (_DeviceDefinition.ClientDeviceDefinition == null)
            {
                _Log.Error("ServerDevice::Initialize: Device Initialization Failed. Client device definition not found in device registry.", LogType.Application);
                return false;
            }
            if (_DeviceDefinition.ClientDeviceDefinition.FDAConfigurationPath == null)
            {
                _Log.Error("ServerDevice::Initialize: Device Initialization Failed. UI Configuration path not found in device registry.", LogType.Application);
                return false;
            }

            // The path is stored before InitializeDeviceConfiguration runs; that call takes no
            // arguments and is reached only after the registry checks above pass.
            _FDADeviceConfigurationPath = _DeviceDefinition.ClientDeviceDefinition.FDAConfigurationPath;
            status = InitializeDeviceConfiguration();

            if (!status)
            {
                _Log.Error("ServerDevice :: Initialize :Device Initialization Failed. Failed to initialize th FDA Configuration", LogType.Application);
                return false;
            }
            status = InitializeFeatures();

            if (!status)
            {
                _Log.Error("ServerDevice::Initialize:Failed to initialize the features", LogType.Application);
                return false;
            }

            status = InitializeFormatters();
            if (!status)
            {
                _Log.Error("ServerDevice::Initialize:Failed to initialize the formatters", LogType.Application);
            }

            return status;
        }

        /// <summary>
        /// Returns null without calling deviceReadcallback when the data source is missing or there
        /// is nothing to read, so callers must treat a null result as a failed start.
        /// </summary>
        public override IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            if (_DataSource == null)
            {
                _Log.Error("DeviceBase :: ReadAsync : Failed to read Items, _DataSource is null", LogType.Application);
                return null;
            }
            if (itemsToRead == null || itemsToRead.Count == 0)
            {
                _Log.Error("DeviceBase :: ReadAsync : Failed to read Items, itemCollection is null", LogType.Application);
                return null;
            }
            // The context must not be null; its OperationMode is overwritten with this device's
            // mode before the data source sees it.
            context.OperationMode = _OperationMode;
            IAsyncResult result = _DataSource.ReadAsync(context, itemsToRead,
                new DeviceReadCallback(
                    (readResponse) =>
                    {
                        // Null responses are logged and swallowed here, so the caller's callback
                        // only ever receives a non-null response.
                        if (readResponse != null)
                        {
                            deviceReadcallback(readResponse);
                        }
                        else
                        {
                            _Log.Error("DeviceBase :: ReadAsync : Response is null", LogType.Application);
                        }
                    })
                );
            return result;
        }

        /// <summary>
        /// Wraps the single item in a one-element collection, calls the collection overload and
        /// unpacks the first result and the first diagnostic.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            resultValue = null;
            diagnosticInfo = null;

            if (itemToRead == null)
            {
                _Log.Error("DeviceBase :: Read :: Failed to read Item, item is null", LogType.Application);
                return status;
            }

            ItemValueResultCollection resultCollection = new ItemValueResultCollection();
            DiagnosticInfoCollection diagnosticCollection = new DiagnosticInfoCollection();
            ItemCollection items = new ItemCollection();
            items.Add(itemToRead);
            status = Read(context, items, out resultCollection, out diagnosticCollection
                );

            // On any non-zero status, the outputs are replaced by a Bad result named after the
            // item and a Bad diagnostic, whatever the data source returned.
            if (StatusCode.IsError(status))
            {
                resultValue = new ItemValueResult(itemToRead.Name) { StatusCode = StatusCode.Bad };
                diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
                return status;
            }
            if (resultCollection != null)
            {
                // FirstOrDefault gives null when the data source returned an empty collection.
                resultValue = resultCollection.FirstOrDefault();
            }
            if (diagnosticCollection != null)
            {
                diagnosticInfo = diagnosticCollection.FirstOrDefault();
            }
            return status;

        }
        /// <summary>
        /// Returns the data source's status and collections as they are. Once the data source has
        /// been called, valueResultCollection may still be null, but diagnosticInfoCollection is
        /// not.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection valueResultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode status = StatusCode.Good;
            valueResultCollection = null;
            diagnosticInfoCollection = null;

            if (_DataSource == null)
            {
                _Log.Error("DeviceBase :: Read : Failed to read Items, _DataSource is null", LogType.Application); return StatusCode.Bad;
            }
            if (itemsToRead == null || itemsToRead.Count == 0)
            {
                _Log.Error("DeviceBase :: Read : Failed to read Items, itemCollection is null", LogType.Application); return StatusCode.Bad;
            }
            context.OperationMode = _OperationMode;
            status = _DataSource.Read(context, itemsToRead, out valueResultCollection, out diagnosticInfoCollection);
            if (diagnosticInfoCollection == null)
            {
                // A missing diagnostic collection is replaced by a new one built with the item
                // count, so callers can enumerate it without a null check.
                diagnosticInfoCollection = new DiagnosticInfoCollection(itemsToRead.Count);
            }
            return status;
        }

        /// <summary>
        /// Like ReadAsync, this returns null when the data source is missing or the collection is
        /// empty; the context must not be null.
        /// </summary>
        public override IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWriteCallback)
        {
            if (_DataSource == null)
            {
                _Log.Error("DeviceBase :: Write : Failed to write Items, _DataSource is null", LogType.Application);
                return null;
            }
            if (itemsToWrite == null || itemsToWrite.Count == 0)
            {
                _Log.Error("DeviceBase :: Write : Failed to write Items, itemsToWrite collection is empty", LogType.Application);
                return null;
            }
            context.OperationMode = _OperationMode;
            IAsyncResult result = _DataSource.WriteAsync(context, itemsToWrite,
                new DeviceWriteCallback(
                    (writeResponse) =>
                    {
                        // Responses that are null or carry no ResultCollection are dropped without
                        // logging, so the caller's callback never hears about them.
                        if (writeResponse != null && writeResponse.ResultCollection != null)
                        {
                            deviceWriteCallback(writeResponse);
                        }
                    })
                 );
            return result;
        }

        /// <summary>
        /// Outputs start as fresh empty objects so the guard failures still hand back non-null
        /// values; on delegation, the data source assigns both.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();

            if (_DataSource == null)
            {
                _Log.Error("DeviceBase :: Write : Failed to write items, DataSource is null", LogType.Application);
                return StatusCode.Bad;
            }
            if (itemToWrite == null)
            {
                _Log.Error("DeviceBase :: Write : Failed to write items, itemsToWrite is null", LogType.Application);
                return StatusCode.Bad;
            }
            return _DataSource.Write(context, itemToWrite, out result, out diagnosticInfo);

        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode status = StatusCode.Good;
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            resultCollection = new ItemResultCollection();
            if (_DataSource == null)
            {
                _Log.Error("DeviceBase :: Write : Failed to write Items, _DataSource is null", LogType.Application);
                return status = StatusCode.Bad;
            }
            if (itemsToWrite == null || itemsToWrite.Count == 0)
            {
                _Log.Error("DeviceBase :: Write : Failed to write Items, no items present in collection to write.", LogType.Application);
                return status = StatusCode.Bad;
            }
            // Both arrays are sized to the item count and passed by ref, so the data source fills
            // one slot per item; three items give three result slots and three diagnostic slots.
            ItemResult[] resultsToI = new ItemResult[itemsToWrite.Count];
            DiagnosticInfo[] diagnosticInfoToI = new DiagnosticInfo[itemsToWrite.Count];
            context.OperationMode = _OperationMode;
            status = _DataSource.Write(context, itemsToWrite, ref resultsToI, ref diagnosticInfoToI);

            // Every slot is copied in order, including any the data source left null, so the
            // output collections keep one entry per slot.
            foreach (ItemResult res in resultsToI)
            {
                resultCollection.Add(res);
            }
            foreach (DiagnosticInfo diag in diagnosticInfoToI)
            {
                diagnosticInfoCollection.Add(diag);
            }
            return status;
        }

        /// <summary>
        /// Returns false for an empty name or when no feature manager exists; otherwise the manager
        /// decides.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                _Log.Error("DeviceBase :: IsFeatureEnabled : Failed to check condition, argument is null", LogType.Application);
                return false;
            }
            if (_FeatureManager == null)
            {
                _Log.Error(string.Format("DeviceBase :: IsFeatureEnabled : Failed to check condition for {0} feature, Feature Manager is null", name), LogType.Application);
                return false;
            }
            return _FeatureManager.IsFeatureEnabled(name);
            
        }

        /// <summary>
        /// Same guards as IsFeatureEnabled, applied to a feature-set expression.
        /// </summary>
        public override bool IsFeatureSetMatch(string expressionString)
        {
            if (string.IsNullOrEmpty(expressionString))
            {
                _Log.Error("DeviceBase :: IsFeatureSetMatch : Failed to match expression, argument is null", LogType.Application);
                return false;
            }
            if (_FeatureManager == null)
            {
                _Log.Error(string.Format("DeviceBase :: IsFeatureSetMatch : Failed to match expression, expressionString {0}, Feature Manager is null", expressionString), LogType.Application);
                return false;
            }

            return _FeatureManager.IsFeatureSetMatch(expressionString);
        }

        public override string GetFormattedText(string formatterType, object value, string formatString)
        {
            // Only a null value with a named formatter short-circuits to an empty string; a null
            // value with an empty formatterType is still passed to the formatter manager.
            if (!string.IsNullOrEmpty(formatterType) && value == null)
            {
                _Log.Debug("DeviceBase :: GetFormatterText : Error getting the formatted text, argument is null returning empty string", LogType.Application);
                return string.Empty;
            }
            if (_FormatterManager == null)
            {
                _Log.Debug("DeviceBase :: GetFormatterText : Error getting the formatted text, Formatter Manager pointer is null", LogType.Application);
                return string.Empty;
            }

            return _FormatterManager.GetFormattedText(formatterType, value,formatString);
        }

        /// <summary>
        /// Expires feature and formatter state and the data source cache unconditionally, ignoring
        /// the IsSameHost flag and the data source's result.
        /// </summary>
        public void Disconnect()
        {
            Expire();
            if (_DataSource != null)
            {
                _DataSource.ExpireCache();
            }
        }


        public override bool ExpireCache()
        {
            if (_DataSource == null)
            {
                _Log.Error("ServerDevice::ExpireAllCachedParameters:Failed to expire the cache data, datasource is null", LogType.Application);
                return false;
            }
            // IsSameHost acts as a one-shot skip: when it is set, this call clears it and returns
            // true without expiring anything, so the expiry happens on the next call. For example,
            // with the flag set, the first call returns true and leaves everything untouched, and
            // the second call expires everything.
            if (_DataSource.IsSameHost)
            {
                _DataSource.IsSameHost = false;
                return true;
            }
            Expire();

            return _DataSource.ExpireCache();
        }

        public override bool ExpireCacheParameters(List<string> parameters)
        {
            if (_DataSource == null)
            {
                _Log.Error("ServerDevice::ExpireCachedParameters:Failed to expire the cache data, datasource is null", LogType.Application);
                return false;
            }
            if (_DataSource.IsSameHost)
            {
                _DataSource.IsSameHost = false;
                return true;
            }
            // Feature and formatter state is expired in full, even though only the listed
            // parameters are expired in the data source.
            Expire();
            return _DataSource.ExpireCacheParameters(parameters);
        }

        /// <summary>
        /// Shared by Disconnect and both expiry methods; each manager is skipped when it has not
        /// been created.
        /// </summary>
        private void Expire()
        {
            if (_FeatureManager != null)
            {
                _FeatureManager.Expire();
            }
            if (_FormatterManager != null)
            {
                _FormatterManager.Expire();
            }
        }

        /// <summary>
        /// Disposes the feature manager, data source, resource provider and formatter manager,
        /// nulling each so a second Dispose skips them, and lets the base class clean up last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_FeatureManager != null)
                {
                    _FeatureManager.Dispose();
                    _FeatureManager = null;
                }
                
                if (_DataSource != null)
                {
                    _DataSource.Dispose();
                    _DataSource = null;
                }
                if (_ResourceProvider != null)
                {
                    _ResourceProvider.Dispose();
                    _ResourceProvider = null;
                }
                if (_FormatterManager != null)
                {
                    _FormatterManager.Dispose();
                    _FormatterManager = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
