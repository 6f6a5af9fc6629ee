/*
 * Serves a HART device type manager for the 4000 series to the frame. It builds the type
 * information and device identification XML from packaged resource files, and picks the device
 * type identifier from the dataset name before parameters are fetched. It hands upload and
 * download to manager objects that call back into this instance, builds print reports, and
 * compares stored values with values read live from the device. The XML-producing methods share
 * one pattern: check state, load a resource file into a parser or builder, add data, then call
 * Build. Every failure path logs and returns an empty string instead of throwing.
 */
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using DPI.DTM;
using DPI.DTM.Parsers;
using SOLRELIO.Util;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using SOLRELIO.Device;
using DPI.HARTDTM;
using CancellationToken = DPI.DTM.CancellationToken;

namespace DTM4000
{
    /// <summary>
    /// Shared base for the series' HART device DTMs; the constructor passes all four arguments
    /// straight to HartDeviceDTMBase and adds no state of its own.
    /// </summary>
    public class Zendazo4000HartDeviceDTMBase : HartDeviceDTMBase
    {
        public Zendazo4000HartDeviceDTMBase(ILogger logger, IDPIPackage package, string dtmDevTypeID, string activeXProgID) 
            : base(logger, package, dtmDevTypeID, activeXProgID)
        {
        }

        /// <summary>
        /// Adds nothing to the base behaviour; HandleDeviceIdentificationInfo below is a separate
        /// public method that builds the response from resource files itself.
        /// </summary>
        protected override string HandleDeviceIdentificationInformation(string request, string protocolId)
        {
            return base.HandleDeviceIdentificationInformation(request, protocolId);
        }

        /// <summary>
        /// Builds the type information XML with one device type per definition in _DeviceRegistry.
        /// It returns an empty string, after logging, when the state is refused, the registry or
        /// resource is missing, or loading or the version update fails.
        /// </summary>
        protected override string HandleGetInformation()
        {
            string dtmInfoToReturn = string.Empty;

            // The accepted list covers offline, busy, modified and online states alike; only
            // states outside it are refused.
            if (_DtmState != DTMState.InitState &&
                _DtmState != DTMState.DisconnectedState &&
                _DtmState != DTMState.BusyState &&
                _DtmState != DTMState.ModifiedState &&
                _DtmState != DTMState.OnlineNormalState &&
                _DtmState != DTMState.OnlineDegradedState &&
                _DtmState != DTMState.SimulatedState)
            {
                _Log.Error(string.Format("Zendazo4000HartDeviceDTMBase :: HandleGetInformation : State machine Failed. current DTM State = {0}. Returning Empty DTM Information.",_DtmState), LogType.FILE);
                return dtmInfoToReturn;
            }


            if (_DeviceRegistry == null)
            {
                _Log.Error("Zendazo4000HartDeviceDTMBase ::HandleGetInformation: Device Registry object is null. Failed to return DTM Information.", LogType.FILE);
                return dtmInfoToReturn;                
            }

            string dtmInfoXmlFile = GetResourcePath("GetInformation");
            if (string.IsNullOrEmpty(dtmInfoXmlFile))
            {
                _Log.Error("Zendazo4000HartDeviceDTMBase :: HandleGetInformation : Failed to get DTM Information xml from resource package. Returning Empty DTM Information", LogType.FILE);
                return dtmInfoToReturn;
            }

            Zendazo4000DtmInformation dtmInformation = new Zendazo4000DtmInformation(_FrameSchemaPath, _FdtReleaseVersion, _Package, _Log);
            if (!dtmInformation.LoadFromFile(dtmInfoXmlFile))
            {
                _Log.Error("Zendazo4000HartDeviceDTMBase :: HandleGetInformation : Failed to load DtmInformation xml. Returning Empty DTM Information", LogType.FILE);
                return dtmInfoToReturn;
            }
            // The FDT version fields are written into the loaded document before any device type
            // is added, so the built XML carries the version held in this instance's _Fdt fields.
            if (!dtmInformation.UpdateFDTVersion(_FdtMajorVersion, _FdtMinorVersion, _FdtReleaseVersion, _FdtBuildVersion))
            {
                _Log.Error("Zendazo4000HartDeviceDTMBase :: HandleGetInformation: Failed to update FDTVersion. Returning Empty DTM Information", LogType.FILE);
                return dtmInfoToReturn;
            }

            // A null definition is skipped and a failed add is only logged, so one bad definition
            // never stops the others from being listed.
            foreach (DeviceDefinition deviceDef in _DeviceRegistry.GetDeviceDefinitions())
            {
                if (deviceDef == null)
                    continue; //Its a null pointer, continue with next device

                // _SmallIconPath is overwritten on each pass, so after the loop it holds the icon
                // path of the last definition processed.
                _SmallIconPath = _Package.GetFileAbsoultePath(deviceDef.ImagePath);
                bool isAdded = dtmInformation.AddDeviceDtmType(deviceDef, _SmallIconPath, _DtmDevTypeID, null, null);
                _Log.Info(string.Format("Zendazo4000HartDeviceDTMBase :: HandleGetInformation : Serial number {0}", deviceDef.SerialNumber), LogType.FILE);
                if (!isAdded)
                {
                    _Log.Error(string.Format("Zendazo4000HartDeviceDTMBase :: HandleGetInformation : Failed add Device DTM Type for the device definition {0}.", deviceDef.Name), LogType.FILE);
                }
            }


            // Build runs even when every add failed.
            dtmInfoToReturn = dtmInformation.Build();
            _Log.Info(string.Format("Zendazo4000HartDeviceDTMBase :: HandleGetInformation : Returning DTMInformation {0} ", dtmInfoToReturn), LogType.FILE);
            return dtmInfoToReturn;
        }

        /// <summary>
        /// Chooses _DtmDevTypeID from the dataset name before the base class fetches parameters, so
        /// the base works with the identifier of the DP or TT variant. Any other name gets the
        /// third identifier, and a null name leaves the identifier as it was.
        /// </summary>
        protected override string HandleGetParameters(string parameterPath)
        {
            if (_DtmInfo.Name != null)
            {
                // Matching is exact and case-sensitive, so a name that differs only in case or
                // spacing falls to the default.
                switch (_DtmInfo.Name)
                {
                    case "Zendazo Series DP-4000 HART":
                        _DtmDevTypeID = "B4233D74-8C67-44A8-873D-5C140B319BAD";
                        break;
                    case "Zendazo Series TT-4000 HART":
                        _DtmDevTypeID = "76E19DC1-2E79-4E3D-A5DE-D8CA3C0516D1";
                        break;
                    default:
                        _DtmDevTypeID = "6668e230-4b8b-4ecb-95c2-955d8c015803";
                        break;
                }

            }

            return base.HandleGetParameters(parameterPath);

        }

        /// <summary>
        /// Builds the device identification XML for protocolId. It uses the wireless resource and
        /// schema folder when the id matches the NoHart protocol description, and the regular
        /// resource with _FrameSchemaPath otherwise. On a parse failure it logs, reports the error
        /// to the frame and returns an empty string.
        /// </summary>
        public string HandleDeviceIdentificationInfo(string request, string protocolId)
        {
            string deviceIDResponse = string.Empty;
            string deviceIDresourcePath = string.Empty;
            string schemaPath = string.Empty;
            FdtXmlParser deviceIDParser;
            // Both sides are lower-cased before comparing, so an id that differs from the
            // description only in case still selects the wireless branch.
            if (protocolId.ToLower().ToString() == EnumUtility.GetEnumDescription(DPI.DTM.Protocols.NoHart).ToLower().ToString())//Resource/Wireless
            {
                deviceIDresourcePath = GetResourcePath("GetWirelessDeviceIdentification");

                // The folder name is _FrameSchemaPath with the upper-cased description appended
                // directly, with no separator added, so _FrameSchemaPath must end with a directory
                // separator for the folder to sit inside it.
                string WirelessSchemaPath = string.Format("{0}{1}", _FrameSchemaPath, EnumUtility.GetEnumDescription(DPI.DTM.Protocols.NoHart).ToUpper().ToString());
                // Schema files are copied only when the folder is first created; once it exists,
                // the else branch uses the folder as it is.
                if (!Directory.Exists(WirelessSchemaPath))
                {
                    Directory.CreateDirectory(WirelessSchemaPath);

                    string pluginPath = _Package.GetFileAbsoultePath("\\AppData\\DTM\\");
                    if (!string.IsNullOrEmpty(pluginPath))
                    {
                        // Directory.GetFiles throws if the source folder under the package's
                        // AppData DTM path does not exist, and that exception is not caught here.
                        string[] schemaFilePath = Directory.GetFiles(string.Format("{0}{1}", pluginPath, EnumUtility.GetEnumDescription(DPI.DTM.Protocols.NoHart).ToString()));
                        foreach (string _fileName in schemaFilePath)
                        {

                            if (!string.IsNullOrEmpty(_fileName))
                            {
                                string _sourceFileName = Path.GetFileName(_fileName);
                                string _destFileName = Path.Combine(WirelessSchemaPath, _sourceFileName);
                                // Overwrite is set, so File.Copy replaces a file of the same name
                                // instead of throwing.
                                File.Copy(_fileName, _destFileName, true);
                            }

                        }
                        schemaPath = WirelessSchemaPath;
                    }                    
                }
                else
                {
                    schemaPath = WirelessSchemaPath;
                }

            }
            else
            {
                deviceIDresourcePath = GetResourcePath("GetDeviceIdentification");
                schemaPath = _FrameSchemaPath;
            }

        
            deviceIDParser= new FdtXmlParser(schemaPath, protocolId, _Package, _Log);

            if (deviceIDParser.LoadFromFile(deviceIDresourcePath))
            {
                deviceIDResponse = deviceIDParser.Build();
            }
            else
            {
                _Log.Error(string.Format("Zendazo4000HartDeviceDTMBase::HandleDeviceIdentificationInformation: Parsing Failed for the Device Identification file {0}", deviceIDresourcePath), LogType.FILE);
                ReportErrorToFrame("Error. Unable to get the Device Identification Information");
            }

            return deviceIDResponse;
        }

        /// <summary>
        /// All three properties are assigned before Start because Start runs with them; the
        /// download manager below, for instance, reports completion through Dtm with the invocation
        /// id.
        /// </summary>
        protected override void StartUpload(string invokeId, CancellationToken cancelToken)
        {
            ZendazoUploadManager uploadManager = new ZendazoUploadManager(_Log);
            uploadManager.Dtm = this;
            uploadManager.InvokeID = invokeId;
            uploadManager.SystemTag = _SystemTag;
            if (uploadManager != null)
            {
                uploadManager.Start(cancelToken);
            }
          
        }

        /// <summary>
        /// Start runs on the calling thread and returns only after the whole download has finished,
        /// including the wait for the device features.
        /// </summary>
        protected override void StartDownload(string invokeId, CancellationToken cancelToken)
        {
            ZendazoDownloadManager downloadManager = new ZendazoDownloadManager(_Log);
            downloadManager.Dtm = this;
            downloadManager.InvokeID = invokeId;
            downloadManager.SystemTag = _SystemTag;
            if (downloadManager != null)
            {
                downloadManager.Start(cancelToken);
            }
        }

        /// <summary>
        /// Returns an empty string when the documentation resource cannot initialise the print
        /// manager; the using block disposes the manager on both paths.
        /// </summary>
        protected override string BuildPrintReport(PrintDefinition groupDefinition)
        {
            string htmlToReturn = string.Empty;

            using (ZendazoPrintManager printManager = new ZendazoPrintManager(this, _Log))
            {
                string printDocFilePath = GetResourcePath("GetDocumentation");

                if (printManager.Initialize(printDocFilePath))
                {
                    htmlToReturn = printManager.Build(groupDefinition);
                }
                else
                {
                    _Log.Error("ZendazoHartDeviceDTMBase :: BuildPrintReport : Failed to initialize device dtm report.", LogType.FILE);
                }
            }

            return htmlToReturn;
        }



        #region IDtmOnlineDiagnosisClass

        /// <summary>
        /// Produces the online compare XML. Each non-dynamic stored value that applies to the
        /// device's current features is read live and compared as text, and mismatches become
        /// status entries. A failed read or a lost connection becomes a communication error in the
        /// result.
        /// </summary>
        public override string IDtmOnlineDiagnosis_Compare()
        {
            string onlineDiagnosisCompareResultXml = string.Empty;

            // Only online, degraded or simulated states can compare; in any other state an empty
            // string is returned without building a result.
            if (_DtmState != DTMState.OnlineNormalState &&
                _DtmState != DTMState.OnlineDegradedState &&
                _DtmState != DTMState.SimulatedState)
            {
                _Log.Error(string.Format("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: State machine Failed, Current State = {0},Returning Empty string", _DtmState), LogType.FILE);
                return onlineDiagnosisCompareResultXml;
            }

            OnlineCompare onlineDiagCompare = new OnlineCompare(_FrameSchemaPath, _Package, _Log);
            string filePath = GetResourcePath("GetOnlineCompare");

            if (!onlineDiagCompare.LoadFromFile(filePath))
            {
                _Log.Error(string.Format("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: Failed to load {0} file", filePath), LogType.FILE);
                return onlineDiagnosisCompareResultXml;
            }

            // In the simulated state WaitForOnlineSignalEvent is called before any item is read.
            if (_DtmState == DTMState.SimulatedState)
            {
                WaitForOnlineSignalEvent();
            }

            // areValuesDifferent becomes true when a difference is found; the "equal" status flag is
            // set only if it stays false.
            bool areValuesDifferent = false;
            int entryCount = 0;
            // With any status other than Connected, no item is read and the result carries only a
            // communication error.
            if (CommunicationStatus.Connected == _ConnectionStatus)
            {
                if (_OnlineDevice != null)
                {
                    _OnlineDevice.ExpireCache();
                }
                

                //Offline values
                //Reads Data from the UploadItem, created based on Upload Index 
                ItemCollection upoloadItemCollection = GetUploadItemCollection();

                //Offline values
                if (upoloadItemCollection != null && upoloadItemCollection.Count > 0)
                {
                    ItemValueResultCollection offlineValueCollection = null;
                    DiagnosticInfoCollection diagnosticInfoCollection = null;
                    ItemCollection itemCollection = new ItemCollection();

                    // The compare list keeps only upload items that have a name and a known
                    // variable definition, and whose IncludeIf is empty or matched by the online
                    // device's feature set.
                    foreach (Item uploadItem in upoloadItemCollection)
                    {
                        if (string.IsNullOrEmpty(uploadItem.Name)) {
                            _Log.Error("ZendazoUploadManager :: Start : uploadItemName doesn't contain item to Upload, uploadItemName Pointer is NULL", LogType.FILE);
                            continue;
                        }


                        //getting variable def from upload item name 
                        VariableDefinition uploadItemDef = GetVariableDefinition(uploadItem.Name);
                        if (uploadItemDef == null)
                        {
                            _Log.Error("ZendazoUploadManager :: Start : Failed to get VariableDefinition, uploadItemDef Pointer is NULL", LogType.FILE);
                            continue;
                        }

                        if (!string.IsNullOrEmpty(uploadItemDef.IncludeIf))
                        {
                            if (!_OnlineDevice.IsFeatureSetMatch(uploadItemDef.IncludeIf))
                            {
                                continue;
                            }
                        }

                        itemCollection.Add(new SOLRELIO.Data.Item(uploadItem.Name));
                    }

                    //reading the collection now
                    {
                        OperationContext opContext = new OperationContext();
                        // This collective read supplies the stored values, and the names it
                        // returns drive the per-item live reads below.
                        StatusCode status = Read(opContext, itemCollection, ref offlineValueCollection, ref diagnosticInfoCollection);
                        if (StatusCode.IsGood(status))
                        {
                            foreach (ItemValueResult itemValue in offlineValueCollection)
                            {
                                if (itemValue == null)
                                    continue;

                                //Ignoring the write-only variables for all modes
                                VariableDefinition varDef = GetVariableDefinition(itemValue.Name);
                                if (varDef == null)
                                {
                                    _Log.Error(string.Format("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: VariableDefinition is Null for ItemName = {0}", itemValue.Name), LogType.FILE);
                                    continue;
                                }

                                // With exitWhenRequested set to true, the frame also ends if the
                                // dispatcher shuts down, so the wait below cannot outlive the
                                // dispatcher.
                                var dispatcherFrame = new DispatcherFrame(true);
                                if (varDef.StorageType.Equals("Dynamic"))
                                {
                                    _Log.Debug(string.Format("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: Variable {0} is dynamic. It cann't be compare", itemValue.Name), LogType.FILE);
                                    continue;
                                }
                                //online value
                                ItemValueResult onlineValue = null;
                                DiagnosticInfo diagInfo = null;
                                OperationContext context = new OperationContext { Priority = SOLRELIO.Core.Priorities.Default, OperationMode = SOLRELIO.Common.OperationMode.Synchronous };
                                Item itemToRead = new Item(itemValue.Name);
                                // The live read runs on a pool thread while Dispatcher.PushFrame
                                // runs a nested message loop on this thread, keeping it
                                // responsive. PushFrame returns once the worker sets Continue to
                                // false. The worker overwrites the captured status, so afterwards
                                // it holds the live read's result, not the collective read's.
                                Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                                ThreadPool.QueueUserWorkItem(state =>
                                {                                        
                                    status = Read(context, itemToRead, ref onlineValue, ref diagInfo);
                                    dispatcherFrame.Continue = false;
                                    // Mono's dispatcher does not wake up on Continue alone.
                                    dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => { }));
                                });
                                Dispatcher.PushFrame(dispatcherFrame);
                                if (StatusCode.IsGood(status))
                                {
                                    string offlineValue = string.Empty;
                                    string onlineTempValue = string.Empty;
                                    //This is required as value is coming without fraction part, comparison is removing the exact zeroes
                                    if (varDef.DataType.Equals("Float"))
                                    {                                            
                                        // Both sides are formatted to two decimals in the current
                                        // culture. For example, 12.5 and 12.499 both become
                                        // "12.50" and compare equal, while 12.5 against 12.51
                                        // gives "12.50" and "12.51" and becomes an entry.
                                        offlineValue = onlineValue.Value == null ? string.Empty : string.Format("{0:0.00}", onlineValue.Value);
                                        onlineTempValue = itemValue.Value == null ? string.Empty: string.Format("{0:0.00}", itemValue.Value);
                                    }
                                    else
                                    {
                                        offlineValue = onlineValue.Value == null ? string.Empty: onlineValue.Value.ToString();
                                        onlineTempValue = itemValue.Value == null ? string.Empty : itemValue.Value.ToString();
                                    }

                                    // The comparison is ordinal and case-sensitive. A null on
                                    // either side becomes an empty string, so null against empty
                                    // text counts as equal.
                                    if (!offlineValue.Equals(onlineTempValue))
                                    {
                                        areValuesDifferent = true;
                                        // In the message, the value from the collective read is
                                        // labelled Dtm and the value from the live read is
                                        // labelled Device.
                                        string values = string.Format("Dtm value = {0}, Device value = {1}", onlineTempValue, offlineValue);
                                        onlineDiagCompare.SetStatusEntry(entryCount++, onlineValue.Name, values);
                                    }
                                }
                                else
                                {
                                    // The first failed live read ends the loop, so items after it
                                    // are not compared.
                                    onlineDiagCompare.SetCommunicationError("unknownError", "communication error data exchange not possible");
                                    break;
                                }
                            }
                        }
                        else
                        {
                            _Log.Error("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: Offline Item Read Failed", LogType.FILE);
                        }
                    }
                }
                else
                {
                    _Log.Error("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: DTM doesn't have items to compare", LogType.FILE);
                }

                if (!areValuesDifferent)
                {
                    onlineDiagCompare.SetStatusFlag("equal");
                    _Log.Debug("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: Values are equal", LogType.FILE);
                }
                else
                {
                    _Log.Debug("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: Values are not equal", LogType.FILE);
                }
            }
            else
            {
                _Log.Debug(string.Format("DeviceDTMBase::IDtmOnlineDiagnosis_Compare: Connection Status = {0}, returning compare result with communication error", _ConnectionStatus.ToString()), LogType.FILE);
                string reason = "unknownError";
                // NoConnection maps to noConnection and OpAborted maps to abort; any other status
                // stays unknownError. The system tag is passed as the second value.
                if (_ConnectionStatus == CommunicationStatus.NoConnection)
                {
                    reason = "noConnection";
                }
                else if (_ConnectionStatus == CommunicationStatus.OpAborted)
                {
                    reason = "abort";
                }
                onlineDiagCompare.SetCommunicationError(reason, _SystemTag);
            }
           

            // Build is reached on every path past the resource load, so mismatch entries, the
            // equal flag or a communication error all go out in one XML string.
            onlineDiagnosisCompareResultXml = onlineDiagCompare.Build();

            _Log.Info(string.Format("DeviceDTMBase::IDtmOnlineDiagnosis_Compare:Compare result Xml ={0}", onlineDiagnosisCompareResultXml), LogType.FILE);
            return onlineDiagnosisCompareResultXml;
        }

        #endregion
    }
}
