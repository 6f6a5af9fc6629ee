using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using DPI.DTM.Parsers;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DataAccess;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.DeviceRegister;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// The work of a device DTM behind the FDT interfaces. Initialize loads the package, the device
    /// registry and the language strings. InitNew or Load picks the device definition by the
    /// dataset name and builds the online device (a ServerDevice on the protocol's data source,
    /// made by the subclass) and the dataset (an OfflineDataSource). Reads and writes with
    /// OperationMode.Offline go to the dataset, any other mode to the device. Results, errors,
    /// progress, state and audit trail go to the frame through IDtmEvents on its container.
    /// </summary>
    public abstract class DeviceDTMBase : IDisposable
    {
        #region Constants
        /// <summary>
        /// The language the DTM's own strings (messages, report labels) are read in.
        /// </summary>
        private const string LanguageFile = "_1033.Application.lang";

        /// <summary>
        /// The menu groups the online and the offline parameter view open with.
        /// </summary>
        private const string MainMenu = "MainMenuGroup";
        private const string OfflineMenu = "OfflineMenuGroup";
        #endregion

        #region Members
        protected ILogger _Log;
        protected IDPIPackage _Package;
        protected IDeviceDtm _DeviceDtm;
        protected SOLRELIOContainer _Container;
        protected DeviceRegistry _DeviceRegistry;
        protected DeviceDefinition _DeviceDefinition;
        protected IResourceProvider _ResourceProvider;
        protected IServerDevice _OnlineDevice;
        protected OfflineDataSource _OfflineDataSource;
        protected IFdtContainer _FdtContainer;
        protected DTMState _DtmState = DTMState.InitState;
        protected int _ConnectionStatus = CommunicationStatus.NoConnection;
        protected string _SystemTag = string.Empty;
        protected string _FrameSchemaPath = string.Empty;
        protected string _DtmDevTypeID;
        protected string _ActiveXProgID;
        protected string _SmallIconPath = string.Empty;
        protected FDTUserLevel _UserLevel = FDTUserLevel.Observer;

        /// <summary>
        /// Name (the DTM name the dataset was made for) of the DTM instance.
        /// </summary>
        protected DtmVersionInformation _DtmInfo = new DtmVersionInformation();

        /// <summary>
        /// FDT version the DTM builds its documents for (FDT 1.2.1).
        /// </summary>
        protected int _FdtMajorVersion = 1;
        protected int _FdtMinorVersion = 2;
        protected int _FdtReleaseVersion = (int)DTMResource.FdtReleaseVersion.FDT121;
        protected int _FdtBuildVersion = 0;

        /// <summary>
        /// The device's configuration change counters read when it was connected (serialized
        /// List of ConfigCounterParameter), the start values of the UI's change monitor.
        /// </summary>
        protected string _ChangeCounterMap = string.Empty;

        protected bool _IsPrepareToReleaseCalled;
        protected CancellationToken _CancelToken = new CancellationToken();
        private Dictionary<string, IDeviceDTMActiveXControl> _ActiveXControlMap = new Dictionary<string, IDeviceDTMActiveXControl>();
        private ManualResetEvent _OnlineSignal = new ManualResetEvent(false);

        /// <summary>
        /// The user interface functions the DTM offers: id, then the view it opens.
        /// </summary>
        private static readonly Dictionary<string, ActiveXViewDefinition> _Functions = new Dictionary<string, ActiveXViewDefinition>
        {
            { "OfflineParameterize", new ActiveXViewDefinition { Mode = OperationMode.Offline, ApplicationID = "OfflineParameterize", Menu = OfflineMenu } },
            { "OnlineParameterize", new ActiveXViewDefinition { Mode = OperationMode.Online, ApplicationID = "OnlineParameterize", Menu = MainMenu } },
            { "About", new ActiveXViewDefinition { Mode = OperationMode.Offline, ApplicationID = "About", Menu = string.Empty } }
        };
        #endregion

        #region Constructor
        protected DeviceDTMBase(ILogger logger, IDPIPackage package, string dtmDevTypeID, string activeXProgID)
        {
            _Log = logger;
            _Package = package;
            _DtmDevTypeID = dtmDevTypeID;
            _ActiveXProgID = activeXProgID;
            ConnectionTimeOut = 10000;
            DisConnectionTimeOut = 10000;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Asked when a device has been connected; anything but a Valid result refuses it.
        /// </summary>
        public event DeviceValidationDelegate DeviceValidate;

        /// <summary>
        /// Time in ms to wait for the channel's answer to a connect and a disconnect.
        /// </summary>
        public int ConnectionTimeOut { get; set; }
        public int DisConnectionTimeOut { get; set; }

        public IServerDevice OnlineDevice { get { return _OnlineDevice; } }
        public IResourceProvider ResourceProvider { get { return _ResourceProvider; } }
        public DeviceDefinition DeviceDefinition { get { return _DeviceDefinition; } }
        public Dictionary<string, IDeviceDTMActiveXControl> ActiveXControlMap { get { return _ActiveXControlMap; } }
        public DTMState DtmState { get { return _DtmState; } }
        public int ConnectionStatus { get { return _ConnectionStatus; } }
        public bool IsPrepareToReleaseCalled { get { return _IsPrepareToReleaseCalled; } }
        public IFdtContainer FrameContainer { get { return _FdtContainer; } }
        public IDPIPackage Package { get { return _Package; } }
        public string FrameSchemaPath { get { return _FrameSchemaPath; } }
        public string SystemTag { get { return _SystemTag; } }
        public string DtmName { get { return _DtmInfo.Name; } }

        private IDtmEvents DtmEvents { get { return _FdtContainer as IDtmEvents; } }
        #endregion

        #region Start-up and release
        /// <summary>
        /// Loads the package, the device registry and the language strings.
        /// </summary>
        public bool Initialize(IDeviceDtm deviceDtm)
        {
            _DeviceDtm = deviceDtm;
            if (_Package == null || !_Package.Load())
            {
                _Log.Error("DeviceDTMBase :: Initialize : Failed to load the package", LogType.FILE);
                return false;
            }

            _Container = new SOLRELIOContainer(_Log);
            _Container.RegisterInstanceWithLifetimeManager<ILogger>(_Log);
            _Container.RegisterInstanceWithLifetimeManager<IDPIPackage>(_Package);
            _Container.RegisterInstanceWithLifetimeManager<ITypeLoader>(new TypeLoader(_Package, _Log));

            _DeviceRegistry = new DeviceRegistry(_Package, _Log);
            if (!_DeviceRegistry.Load())
            {
                _Log.Error("DeviceDTMBase :: Initialize : Failed to load the device registry", LogType.FILE);
                return false;
            }

            ResourceProvider resourceProvider = new ResourceProvider(_Log, _Package);
            if (!resourceProvider.Load(LanguageFile))
            {
                _Log.Error("DeviceDTMBase :: Initialize : Failed to load the language strings", LogType.FILE);
            }
            _ResourceProvider = resourceProvider;
            _Container.RegisterInstanceWithLifetimeManager<IResourceProvider>(_ResourceProvider);
            return true;
        }

        /// <summary>
        /// Keeps the frame's name for the DTM instance and its container.
        /// </summary>
        public bool Environment(string systemTag, IFdtContainer container)
        {
            _SystemTag = systemTag;
            _FdtContainer = container;
            if (container != null)
            {
                _FrameSchemaPath = container.GetXmlSchemaPath(systemTag) ?? string.Empty;
            }
            return container != null;
        }

        public bool Config(FDTUserLevel userLevel)
        {
            _UserLevel = userLevel;
            return true;
        }

        /// <summary>
        /// Starts a new dataset for the DTM named deviceType.
        /// </summary>
        public bool InitNew(string deviceType)
        {
            return CreateDataset(deviceType);
        }

        /// <summary>
        /// Builds the device and the dataset for the definition named dtmName (else the first one).
        /// </summary>
        private bool CreateDataset(string dtmName)
        {
            if (_DtmState != DTMState.InitState || _DeviceRegistry == null)
            {
                _Log.Error(string.Format("DeviceDTMBase :: CreateDataset : Refused in state {0}", _DtmState), LogType.FILE);
                return false;
            }

            List<DeviceDefinition> definitions = _DeviceRegistry.GetDeviceDefinitions() ?? new List<DeviceDefinition>();
            _DeviceDefinition = definitions.FirstOrDefault(definition => definition != null && definition.Name == dtmName) ?? definitions.FirstOrDefault();
            if (_DeviceDefinition == null)
            {
                _Log.Error("DeviceDTMBase :: CreateDataset : The device registry has no device definition", LogType.FILE);
                return false;
            }
            _DtmInfo.Name = _DeviceDefinition.Name;

            IDataSource dataSource = CreateOnlineDataSource();
            ServerDevice device = new ServerDevice(_DeviceDefinition, _Container, dataSource) { OperationMode = OperationMode.Online };
            _OnlineDevice = device;
            if (!device.Initialize())
            {
                _Log.Error(string.Format("DeviceDTMBase :: CreateDataset : Failed to initialize the device {0}", _DeviceDefinition.Name), LogType.FILE);
                return false;
            }

            // The data sources work with the device's configuration.
            _Container.RegisterInstanceWithLifetimeManager<FDADeviceConfiguration>(device.FDADeviceConfiguration);
            DataSourcesDefinition dataSources = _DeviceDefinition.DataSources;
            dataSource.Initialize(dataSources == null ? null : dataSources.Children.OfType<DataSourceDefinition>().FirstOrDefault());
            _OfflineDataSource = new OfflineDataSource(_Container, _Log);
            SetState(DTMState.DisconnectedState);
            return true;
        }

        /// <summary>
        /// Stops a running upload or download; called by the frame before ReleaseDtm.
        /// </summary>
        public bool PrepareToRelease()
        {
            _IsPrepareToReleaseCalled = true;
            _CancelToken.Cancel();
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            if (_OnlineDevice != null)
            {
                _OnlineDevice.Dispose();
                _OnlineDevice = null;
            }
            if (_OfflineDataSource != null)
            {
                _OfflineDataSource.Dispose();
                _OfflineDataSource = null;
            }
            if (_DeviceRegistry != null)
            {
                _DeviceRegistry.Dispose();
                _DeviceRegistry = null;
            }
            if (_Container != null)
            {
                _Container.Dispose();
                _Container = null;
            }
            _ActiveXControlMap.Clear();
        }
        #endregion

        #region Communication
        /// <summary>
        /// The data source through which the online device reaches the transmitter.
        /// </summary>
        protected abstract IDataSource CreateOnlineDataSource();

        public abstract bool SetCommunication(IFdtCommunication communication);

        /// <summary>
        /// Connects and validates the device; a refused device leaves the DTM offline.
        /// </summary>
        public abstract bool GoOnline(string invokeId);

        public abstract bool GoOffline(string invokeId);

        /// <summary>
        /// Asks the DeviceValidate handler about the connected device and reports a refusal to
        /// the frame with the handler's message.
        /// </summary>
        protected bool ValidateDevice()
        {
            DeviceValidationDelegate deviceValidate = DeviceValidate;
            if (deviceValidate == null)
            {
                return true;
            }
            DeviceValidationResult result = deviceValidate();
            if (result != null && result.DeviceValidity == DeviceValidity.Valid)
            {
                return true;
            }
            ReportErrorToFrame(result == null || string.IsNullOrEmpty(result.ValidationMessage) ? "The connected device could not be validated." : result.ValidationMessage);
            return false;
        }

        /// <summary>
        /// Records the connection and the state that goes with it, and tells the frame and the
        /// user interfaces.
        /// </summary>
        protected void SetConnectionStatus(int connectionStatus)
        {
            _ConnectionStatus = connectionStatus;
            bool isOnline = connectionStatus == CommunicationStatus.Connected;
            if (isOnline)
            {
                _OnlineSignal.Set();
                ReadChangeCounterMap();
            }
            else
            {
                _OnlineSignal.Reset();
            }
            SetState(isOnline ? DTMState.OnlineNormalState : DTMState.DisconnectedState);
            NotifyDTMEventToUI(DTMBOEvents.OnlineStateChanged, isOnline.ToString());
        }

        /// <summary>
        /// Waits (up to ConnectionTimeOut) until the device is connected.
        /// </summary>
        protected bool WaitForOnlineSignalEvent()
        {
            return _OnlineSignal.WaitOne(ConnectionTimeOut);
        }

        /// <summary>
        /// Reads the change counters of the FDA change counter section from the device.
        /// </summary>
        private void ReadChangeCounterMap()
        {
            ConfigurationElement counterSection = _OnlineDevice.FDADeviceConfiguration.GetElement("changeCounterConfigurationSection") as ConfigurationElement;
            if (counterSection == null)
            {
                return;
            }
            ItemCollection counters = new ItemCollection();
            foreach (IConfigurationElement counter in counterSection.Children)
            {
                counters.Add(new Item(counter.Name));
            }

            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnostics = null;
            List<ConfigCounterParameter> counterValues = new List<ConfigCounterParameter>();
            if (counters.Count > 0 && StatusCode.IsGood(Read(new OperationContext { OperationMode = OperationMode.Online }, counters, ref values, ref diagnostics)))
            {
                foreach (ItemValueResult value in values)
                {
                    int counterValue;
                    if (value != null && value.Value != null && int.TryParse(value.Value.ToString(), out counterValue))
                    {
                        counterValues.Add(new ConfigCounterParameter { Name = value.Name, Value = counterValue });
                    }
                }
            }
            _ChangeCounterMap = Serializer<List<ConfigCounterParameter>>.Serialize(counterValues);
        }
        #endregion

        #region Read and write
        /// <summary>
        /// Reads from the dataset (OperationMode.Offline) or from the device (any other mode).
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ref ItemValueResultCollection values, ref DiagnosticInfoCollection diagnosticInfos)
        {
            if (_OnlineDevice == null || _OfflineDataSource == null)
            {
                _Log.Error("DeviceDTMBase :: Read : No dataset", LogType.FILE);
                return StatusCode.Bad;
            }
            ItemValueResultCollection results;
            DiagnosticInfoCollection diagnostics;
            StatusCode status = context.OperationMode == OperationMode.Offline ?
                _OfflineDataSource.Read(context, itemsToRead, out results, out diagnostics) :
                _OnlineDevice.Read(context, itemsToRead, out results, out diagnostics);
            values = results;
            diagnosticInfos = diagnostics;
            return status;
        }

        public StatusCode Read(OperationContext context, Item itemToRead, ref ItemValueResult value, ref DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnostics = null;
            StatusCode status = Read(context, new ItemCollection { itemToRead }, ref values, ref diagnostics);
            value = values == null ? null : values.FirstOrDefault();
            diagnosticInfo = diagnostics == null ? null : diagnostics.FirstOrDefault();
            return status;
        }

        /// <summary>
        /// Writes to the dataset (OperationMode.Offline) or to the device (any other mode).
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResultCollection results, ref DiagnosticInfoCollection diagnosticInfos)
        {
            if (_OnlineDevice == null || _OfflineDataSource == null)
            {
                _Log.Error("DeviceDTMBase :: Write : No dataset", LogType.FILE);
                return StatusCode.Bad;
            }
            ItemResultCollection itemResults;
            DiagnosticInfoCollection diagnostics;
            StatusCode status = context.OperationMode == OperationMode.Offline ?
                _OfflineDataSource.Write(context, itemsToWrite, out itemResults, out diagnostics) :
                _OnlineDevice.Write(context, itemsToWrite, out itemResults, out diagnostics);
            results = itemResults;
            diagnosticInfos = diagnostics;
            return status;
        }

        /// <summary>
        /// Reads like Read and calls the callback from the data source's thread; null when the
        /// read could not be queued.
        /// </summary>
        public IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback callback)
        {
            if (_OnlineDevice == null || _OfflineDataSource == null)
            {
                return null;
            }
            return context.OperationMode == OperationMode.Offline ?
                _OfflineDataSource.ReadAsync(context, itemsToRead, callback) :
                _OnlineDevice.ReadAsync(context, itemsToRead, callback);
        }

        public VariableDefinition GetVariableDefinition(string name)
        {
            return _OnlineDevice == null ? null : _OnlineDevice.GetVariableDefinition(name);
        }

        public string GetLocalizedString(string key)
        {
            return _ResourceProvider == null ? key : _ResourceProvider.GetString(key);
        }

        protected ItemCollection GetUploadItemCollection()
        {
            return _OnlineDevice == null ? new ItemCollection() : _OnlineDevice.FDADeviceConfiguration.GetUploadItemCollection();
        }
        #endregion

        #region Dataset
        /// <summary>
        /// The dataset as XML: the DTM name and the value of each upload item.
        /// </summary>
        public string Save()
        {
            XElement dataset = BuildDatasetXml();
            return dataset == null ? string.Empty : dataset.ToString();
        }

        /// <summary>
        /// Loads a dataset saved by Save; a DTM without dataset makes it for the saved DTM name.
        /// </summary>
        public bool Load(string xmlDocument)
        {
            XElement dataset;
            try
            {
                dataset = XElement.Parse(xmlDocument);
            }
            catch (XmlException ex)
            {
                _Log.Error(string.Format("DeviceDTMBase :: Load : The dataset is not valid XML: {0}", ex.Message), LogType.FILE);
                return false;
            }
            if (_DtmState == DTMState.InitState && !CreateDataset((string)dataset.Attribute("name")))
            {
                return false;
            }

            ItemValueCollection values = new ItemValueCollection();
            foreach (XElement item in dataset.Elements("Item"))
            {
                values.Add(new ItemValue { Name = (string)item.Attribute("name"), Value = (string)item.Attribute("value") });
            }
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnostics = null;
            return values.Count == 0 || StatusCode.IsGood(Write(new OperationContext(), values, ref results, ref diagnostics));
        }

        private XElement BuildDatasetXml()
        {
            if (_OfflineDataSource == null)
            {
                return null;
            }
            XElement dataset = new XElement("DtmDataset", new XAttribute("name", _DtmInfo.Name ?? string.Empty));
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnostics = null;
            Read(new OperationContext(), GetUploadItemCollection(), ref values, ref diagnostics);
            foreach (ItemValueResult value in values ?? new ItemValueResultCollection())
            {
                if (value != null && value.Value != null)
                {
                    dataset.Add(new XElement("Item", new XAttribute("name", value.Name), new XAttribute("value", value.Value.ToString())));
                }
            }
            return dataset;
        }

        /// <summary>
        /// The dataset as FDT parameter document, marked with the DTM device type id.
        /// </summary>
        protected virtual string HandleGetParameters(string parameterPath)
        {
            XElement dataset = BuildDatasetXml();
            if (dataset == null)
            {
                return string.Empty;
            }
            dataset.SetAttributeValue("dtmDevTypeID", _DtmDevTypeID);
            return dataset.ToString();
        }
        #endregion

        #region Information
        public string GetInformation()
        {
            return HandleGetInformation();
        }

        /// <summary>
        /// The GetInformation document with the DTM's FDT version and the icon of its device type
        /// (the first definition of the registry), beside the package.
        /// </summary>
        protected virtual string HandleGetInformation()
        {
            DtmInformation information = new DtmInformation(_FrameSchemaPath, _FdtReleaseVersion, _Package, _Log);
            if (!information.LoadFromFile(GetResourcePath("GetInformation")) ||
                !information.UpdateFDTVersion(_FdtMajorVersion, _FdtMinorVersion, _FdtReleaseVersion, _FdtBuildVersion))
            {
                _Log.Error("DeviceDTMBase :: HandleGetInformation : Failed to build the DTM information", LogType.FILE);
                return string.Empty;
            }
            DeviceDefinition definition = _DeviceRegistry.GetDeviceDefinitions().FirstOrDefault();
            if (definition != null)
            {
                _SmallIconPath = _Package.GetFileAbsoultePath(definition.ImagePath);
                information.UpdateAttribute("path", _SmallIconPath, information.GetElement("fdt:DeviceIcon"));
            }
            return information.Build();
        }

        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            return HandleDeviceIdentificationInformation(request, protocolId);
        }

        /// <summary>
        /// The GetDeviceIdentification document for protocolId.
        /// </summary>
        protected virtual string HandleDeviceIdentificationInformation(string request, string protocolId)
        {
            FdtXmlParser parser = new FdtXmlParser(_FrameSchemaPath, protocolId, _Package, _Log);
            if (!parser.LoadFromFile(GetResourcePath("GetDeviceIdentification")))
            {
                ReportErrorToFrame("Error. Unable to get the Device Identification Information");
                return string.Empty;
            }
            return parser.Build();
        }

        /// <summary>
        /// Name of the package document of an FDT request (GetInformation, GetDeviceIdentification,
        /// GetWirelessDeviceIdentification, GetOnlineCompare, GetDocumentation, GetVariableAuditTrail).
        /// </summary>
        protected string GetResourcePath(string resourceKey)
        {
            return resourceKey + ".xml";
        }
        #endregion

        #region User interface
        /// <summary>
        /// The functions as FDT XML: one Function element per user interface.
        /// </summary>
        public string GetFunctions()
        {
            XElement functions = new XElement("Functions");
            foreach (KeyValuePair<string, ActiveXViewDefinition> function in _Functions)
            {
                functions.Add(new XElement("Function", new XAttribute("functionId", function.Key), new XAttribute("applicationId", function.Value.ApplicationID)));
            }
            return new XElement("FDT", functions).ToString();
        }

        public string GetActiveXProgId(string functionCall)
        {
            return _Functions.ContainsKey(GetFunctionId(functionCall)) ? _ActiveXProgID : string.Empty;
        }

        /// <summary>
        /// The functionId attribute of an FDT function call, or the call itself when it is not XML.
        /// </summary>
        private static string GetFunctionId(string functionCall)
        {
            if (string.IsNullOrEmpty(functionCall))
            {
                return string.Empty;
            }
            try
            {
                XAttribute functionId = XElement.Parse(functionCall).DescendantsAndSelf().Attributes("functionId").FirstOrDefault();
                return functionId == null ? string.Empty : functionId.Value;
            }
            catch (XmlException)
            {
                return functionCall;
            }
        }

        /// <summary>
        /// Values the user interface asks for.
        /// </summary>
        public string GetDTMData(string parameterName, string extendedData)
        {
            switch (parameterName)
            {
                case "SystemTag":
                    return _SystemTag;
                case "DtmName":
                    return _DtmInfo.Name ?? string.Empty;
                case "ActiveXViewDefinition":
                    ActiveXViewDefinition view;
                    return _Functions.TryGetValue(GetFunctionId(extendedData), out view) ? Serializer<ActiveXViewDefinition>.Serialize(view) : string.Empty;
                case "UserLevel":
                    return ((int)_UserLevel).ToString();
                case "DtmState":
                    return ((int)_DtmState).ToString();
                case "SchemaPath":
                    return _FrameSchemaPath;
                case "ResourceFileName":
                    return GetResourcePath(extendedData);
                case "ChangeCounterMap":
                    return _ChangeCounterMap;
                case "ParameterLabel":
                    return GetLocalizedString(extendedData);
                default:
                    _Log.Error(string.Format("DeviceDTMBase :: GetDTMData : Unknown parameter {0}", parameterName), LogType.FILE);
                    return string.Empty;
            }
        }

        /// <summary>
        /// MethodProgress "True" while a device method runs: the DTM is busy until "False".
        /// </summary>
        public void SetDTMData(string parameterName, string value)
        {
            bool isRunning;
            if (parameterName != "MethodProgress" || !bool.TryParse(value, out isRunning))
            {
                _Log.Error(string.Format("DeviceDTMBase :: SetDTMData : Unknown parameter {0} = {1}", parameterName, value), LogType.FILE);
                return;
            }
            if (isRunning && _DtmState == DTMState.OnlineNormalState)
            {
                SetState(DTMState.BusyState);
            }
            else if (!isRunning)
            {
                EndBusy();
            }
        }

        /// <summary>
        /// Passes a message box to the frame (IFdtDialog) and returns the button chosen; without
        /// a frame dialog the answer is Cancel.
        /// </summary>
        public string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            IFdtDialog dialog = _FdtContainer as IFdtDialog;
            if (dialog == null)
            {
                _Log.Error(string.Format("DeviceDTMBase :: ShowUserDialog : The frame shows no dialogs: {0}", msgContent), LogType.FILE);
                return MessageBoxResult.buttonCancel.ToString();
            }
            return dialog.UserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
        }

        protected void NotifyDTMEventToUI(string eventName, string eventParameter)
        {
            if (_DeviceDtm != null)
            {
                _DeviceDtm.NotifyDTMEventToUI(eventName, eventParameter);
            }
        }
        #endregion

        #region Upload, download, compare, print
        /// <summary>
        /// Starts the upload on a worker thread; the frame hears the end through OnUploadFinished.
        /// Refused without a connected, idle device.
        /// </summary>
        public bool UploadRequest(string invokeId)
        {
            return StartExchange(invokeId, () => StartUpload(invokeId, _CancelToken), success => OnUploadFinished(invokeId, success));
        }

        public bool DownloadRequest(string invokeId)
        {
            return StartExchange(invokeId, () => StartDownload(invokeId, _CancelToken), success => OnDownloadFinished(invokeId, success));
        }

        private bool StartExchange(string invokeId, Action exchange, Action<bool> onFailure)
        {
            if (_ConnectionStatus != CommunicationStatus.Connected || _DtmState == DTMState.BusyState)
            {
                _Log.Error(string.Format("DeviceDTMBase :: StartExchange : Refused {0} in state {1}", invokeId, _DtmState), LogType.FILE);
                return false;
            }
            SetState(DTMState.BusyState);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    exchange();
                }
                catch (Exception ex)
                {
                    _Log.Exception(string.Format("DeviceDTMBase :: StartExchange : {0} failed", invokeId), ex, LogType.FILE);
                    onFailure(false);
                }
                finally
                {
                    EndBusy();
                }
            });
            return true;
        }

        /// <summary>
        /// Back from busy to the state of the connection.
        /// </summary>
        private void EndBusy()
        {
            if (_DtmState == DTMState.BusyState)
            {
                SetState(_ConnectionStatus == CommunicationStatus.Connected ? DTMState.OnlineNormalState : DTMState.DisconnectedState);
            }
        }

        protected virtual void StartUpload(string invokeId, CancellationToken cancelToken)
        {
            new UploadManager(_Log) { Dtm = this, InvokeID = invokeId, SystemTag = _SystemTag }.Start(cancelToken);
        }

        protected virtual void StartDownload(string invokeId, CancellationToken cancelToken)
        {
            new DownloadManager(_Log) { Dtm = this, InvokeID = invokeId, SystemTag = _SystemTag }.Start(cancelToken);
        }

        public void OnUploadFinished(string invokeId, bool success)
        {
            EndBusy();
            if (DtmEvents != null)
            {
                DtmEvents.OnUploadFinished(invokeId, success);
            }
            NotifyDTMEventToUI(DTMBOEvents.UploadFinished, success.ToString());
        }

        public void OnDownloadFinished(string invokeId, bool success)
        {
            EndBusy();
            if (DtmEvents != null)
            {
                DtmEvents.OnDownloadFinished(invokeId, success);
            }
        }

        /// <summary>
        /// Compares each stored (not dynamic) upload item of the dataset with the device: a
        /// status entry per difference, "equal" without any, a communication error when the device
        /// is not connected or a read fails.
        /// </summary>
        public virtual string IDtmOnlineDiagnosis_Compare()
        {
            OnlineCompare compare = new OnlineCompare(_FrameSchemaPath, _Package, _Log);
            if (!compare.LoadFromFile(GetResourcePath("GetOnlineCompare")))
            {
                return string.Empty;
            }
            if (_ConnectionStatus != CommunicationStatus.Connected)
            {
                compare.SetCommunicationError(_ConnectionStatus == CommunicationStatus.OpAborted ? "abort" : "noConnection", _SystemTag);
                return compare.Build();
            }

            ItemCollection items = new ItemCollection();
            foreach (Item item in GetUploadItemCollection())
            {
                VariableDefinition definition = GetVariableDefinition(item.Name);
                if (definition != null && definition.StorageType != "Dynamic" &&
                    (string.IsNullOrEmpty(definition.IncludeIf) || _OnlineDevice.IsFeatureSetMatch(definition.IncludeIf)))
                {
                    items.Add(new Item(item.Name));
                }
            }

            ItemValueResultCollection datasetValues = null;
            ItemValueResultCollection deviceValues = null;
            DiagnosticInfoCollection diagnostics = null;
            _OnlineDevice.ExpireCache();
            Read(new OperationContext(), items, ref datasetValues, ref diagnostics);
            if (items.Count > 0 && StatusCode.IsError(Read(new OperationContext { OperationMode = OperationMode.Online }, items, ref deviceValues, ref diagnostics)))
            {
                compare.SetCommunicationError("unknownError", "communication error data exchange not possible");
                return compare.Build();
            }

            int entryCount = 0;
            foreach (Item item in items)
            {
                string datasetText = ValueText(datasetValues, item.Name);
                string deviceText = ValueText(deviceValues, item.Name);
                if (datasetText != deviceText)
                {
                    compare.SetStatusEntry(entryCount++, item.Name, string.Format("Dtm value = {0}, Device value = {1}", datasetText, deviceText));
                }
            }
            if (entryCount == 0)
            {
                compare.SetStatusFlag("equal");
            }
            return compare.Build();
        }

        private static string ValueText(ItemValueResultCollection values, string name)
        {
            ItemValueResult value = values == null ? null : values.FirstOrDefault(result => result != null && result.Name == name);
            return value == null || value.Value == null ? string.Empty : value.Value.ToString();
        }

        /// <summary>
        /// The report of the print definition named by the function call (an id of the FDA print
        /// section).
        /// </summary>
        public string GetDocumentation(string functionCall)
        {
            PrintDefinition printDefinition = _OnlineDevice == null ? null : _OnlineDevice.FDADeviceConfiguration.GetPrintMenuDefinition(GetFunctionId(functionCall));
            return printDefinition == null ? string.Empty : BuildPrintReport(printDefinition);
        }

        protected virtual string BuildPrintReport(PrintDefinition groupDefinition)
        {
            using (PrintManager printManager = new PrintManager(this, _Log))
            {
                return printManager.Initialize(GetResourcePath("GetDocumentation")) ? printManager.Build(groupDefinition) : string.Empty;
            }
        }
        #endregion

        #region Frame events
        public void ReportErrorToFrame(string errorMessage)
        {
            _Log.Error(errorMessage, LogType.FILE);
            if (DtmEvents != null)
            {
                DtmEvents.OnErrorMessage(_SystemTag, errorMessage);
            }
        }

        public void ShowProgress(string title, int percentage, bool show)
        {
            if (DtmEvents != null)
            {
                DtmEvents.OnProgress(_SystemTag, title, percentage, show);
            }
        }

        protected void SetState(DTMState state)
        {
            _DtmState = state;
            if (DtmEvents != null)
            {
                DtmEvents.OnStateChanged(_SystemTag, (int)state);
            }
        }

        public bool StartAuditSequence()
        {
            if (DtmEvents == null)
            {
                return false;
            }
            DtmEvents.OnStartTransaction(_SystemTag);
            return true;
        }

        public bool EndAuditSequence()
        {
            if (DtmEvents == null)
            {
                return false;
            }
            DtmEvents.OnEndTransaction(_SystemTag);
            return true;
        }

        public void AuditTrailEvent(string logEntry)
        {
            if (DtmEvents != null)
            {
                DtmEvents.OnAuditTrailEvent(_SystemTag, logEntry);
            }
        }
        #endregion
    }
}
