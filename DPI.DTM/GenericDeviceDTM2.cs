/*
 * Every member except ReleaseDtm and the channel stubs dereferences _DtmBase without a null check,
 * so the frame and the user interface may call them only after Environment has created it and
 * before ReleaseDtm clears it. The user-interface members pass XML strings across COM: Read, Write
 * and ExpireCacheParameters turn them into objects with Serializer, call _DtmBase, and serialize
 * the results back into out strings with a numeric status code. Log is the only member that uses
 * _Log directly.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// Base of the device DTM business objects. It implements the FDT interfaces the frame calls
    /// and the members of the DTM's own COM interface (I2000DeviceDTM / I4000DeviceDTM) that its
    /// user interface calls, and forwards them to _DtmBase. Environment starts it:
    /// InitializeLogger, then Initialize, which the subclass overrides to create _DtmBase.
    /// </summary>
    [ComVisible(true)]
    public abstract class GenericDeviceDTM2 : IDeviceDtm, IDtm, IDtmInformation2, IDtmOnlineParameter, IDtmOnlineDiagnosis,
        IDtmDocumentation, IDtmActiveXInformation, IPersistXML
    {
        #region Members
        /// <summary>
        /// Folder of the DTM assembly (and of its package).
        /// </summary>
        protected string _DTMPath = string.Empty;
        /// <summary>
        /// Set by the subclass in InitializeLogger; Log relies on it, so Log must not be called
        /// before Environment.
        /// </summary>
        protected ILogger _Log;
        /// <summary>
        /// Created by the subclass's Initialize and set back to null by ReleaseDtm; all state of
        /// the DTM lives behind this one object.
        /// </summary>
        protected DeviceDTMBase _DtmBase;
        #endregion

        #region Start-up
        /// <summary>
        /// Called first in IDtm.Environment, so _Log is already set when Initialize runs.
        /// </summary>
        protected abstract void InitializeLogger();

        /// <summary>
        /// Creates and initializes _DtmBase; throws when that fails.
        /// </summary>
        protected abstract void Initialize();

        protected abstract AssemblyPackageInformation GetPackageAssemblyInfo();

        /// <summary>
        /// Passes a DTM event to every registered user interface.
        /// </summary>
        public abstract void NotifyDTMEventToUI(string eventName, string eventParameter);
        #endregion

        #region IDtm
        /// <summary>
        /// Implemented explicitly, so that Environment in the subclasses still names System.Environment.
        /// </summary>
        bool IDtm.Environment(string systemTag, IFdtContainer container)
        {
            // The order matters: the logger comes first, then _DtmBase is built, and only then can
            // Environment be forwarded; an exception from Initialize leaves this call without a
            // return value.
            InitializeLogger();
            Initialize();
            // The frame receives _DtmBase's own answer to Environment as the result.
            return _DtmBase.Environment(systemTag, container);
        }

        public bool InitNew(string deviceType)
        {
            return _DtmBase.InitNew(deviceType);
        }

        public bool Config(FDTUserLevel userLevel)
        {
            return _DtmBase.Config(userLevel);
        }

        public string GetInformation()
        {
            return _DtmBase.GetInformation();
        }

        public string GetFunctions()
        {
            return _DtmBase.GetFunctions();
        }

        public bool SetCommunication(IFdtCommunication communication)
        {
            return _DtmBase.SetCommunication(communication);
        }

        public bool PrepareToRelease()
        {
            return _DtmBase.PrepareToRelease();
        }

        /// <summary>
        /// Goes offline and releases the device, the dataset and the package.
        /// </summary>
        public bool ReleaseDtm()
        {
            // A second ReleaseDtm, or one before Environment, finds no _DtmBase and reports false.
            if (_DtmBase == null)
            {
                return false;
            }
            // The empty invoke ID is passed because no frame request started this offline step;
            // its result is ignored and the release goes on either way.
            _DtmBase.GoOffline(string.Empty);
            _DtmBase.Dispose();
            // Clearing the reference makes any later ReleaseDtm return false.
            _DtmBase = null;
            return true;
        }
        #endregion

        #region IDtmInformation2, IPersistXML
        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            return _DtmBase.GetDeviceIdentificationInformation(request, protocolId);
        }

        public string Save()
        {
            return _DtmBase.Save();
        }

        public bool Load(string xmlDocument)
        {
            return _DtmBase.Load(xmlDocument);
        }
        #endregion

        #region IDtmOnlineParameter, IDtmOnlineDiagnosis, IDtmDocumentation, IDtmActiveXInformation
        public bool GoOnline(string invokeId)
        {
            return _DtmBase.GoOnline(invokeId);
        }

        public bool GoOffline(string invokeId)
        {
            return _DtmBase.GoOffline(invokeId);
        }

        public bool UploadRequest(string invokeId)
        {
            return _DtmBase.UploadRequest(invokeId);
        }

        public bool DownloadRequest(string invokeId)
        {
            return _DtmBase.DownloadRequest(invokeId);
        }

        /// <summary>
        /// The base object exposes the diagnosis compare under an interface-qualified name, so the
        /// call is mapped explicitly.
        /// </summary>
        public string Compare()
        {
            return _DtmBase.IDtmOnlineDiagnosis_Compare();
        }

        public string GetDocumentation(string functionCall)
        {
            return _DtmBase.GetDocumentation(functionCall);
        }

        public string GetActiveXProgId(string functionCall)
        {
            return _DtmBase.GetActiveXProgId(functionCall);
        }
        #endregion

        #region DTM interface of the user interface (I2000DeviceDTM, I4000DeviceDTM)
        public void RegisterActiveX(string invokeID, IDeviceDTMActiveXControl activeXCtrl)
        {
            // The control is stored under the invoke ID that UnRegisterActiveX later uses to drop
            // it.
            _DtmBase.ActiveXControlMap[invokeID] = activeXCtrl;
        }

        public void UnRegisterActiveX(string invokeID)
        {
            _DtmBase.ActiveXControlMap.Remove(invokeID);
        }

        /// <summary>
        /// Read with the operation context and items as XML (Serializer); returns the status code
        /// and the results and diagnostics as XML.
        /// </summary>
        public int Read(string context, string itemsToRead, out string result, out string diagInfo)
        {
            // Both start as null, so when _DtmBase.Read is skipped the null collections are what
            // gets serialized into result and diagInfo.
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnostics = null;
            OperationContext operationContext = Serializer<OperationContext>.Deserialize(context);
            ItemCollection items = Serializer<ItemCollection>.Deserialize(itemsToRead);
            // When either string deserializes to null, the device is not asked and the status is
            // Bad; otherwise _DtmBase.Read fills values and diagnostics through the ref
            // parameters.
            StatusCode status = operationContext == null || items == null ? StatusCode.Bad :
                _DtmBase.Read(operationContext, items, ref values, ref diagnostics);
            result = Serializer<ItemValueResultCollection>.Serialize(values);
            diagInfo = Serializer<DiagnosticInfoCollection>.Serialize(diagnostics);
            // Only the numeric code of the status crosses the COM boundary.
            return status.Code;
        }

        public int Write(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            // Same pattern as Read: nulls are serialized when the write is skipped because context
            // or items could not be deserialized.
            ItemResultCollection itemResults = null;
            DiagnosticInfoCollection diagnostics = null;
            OperationContext operationContext = Serializer<OperationContext>.Deserialize(context);
            ItemValueCollection items = Serializer<ItemValueCollection>.Deserialize(itemsToWrite);
            // A null operation context or item list yields StatusCode.Bad without reaching
            // _DtmBase.Write.
            StatusCode status = operationContext == null || items == null ? StatusCode.Bad :
                _DtmBase.Write(operationContext, items, ref itemResults, ref diagnostics);
            results = Serializer<ItemResultCollection>.Serialize(itemResults);
            diagInfo = Serializer<DiagnosticInfoCollection>.Serialize(diagnostics);
            return status.Code;
        }

        public string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            return _DtmBase.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
        }

        public string GetDTMData(string parameterName, string extendedData = "")
        {
            return _DtmBase.GetDTMData(parameterName, extendedData);
        }

        public void SetDTMData(string parameterName, string value)
        {
            _DtmBase.SetDTMData(parameterName, value);
        }

        /// <summary>
        /// A device DTM has no channels.
        /// </summary>
        public string GetChannelData(string parameterPath, string protocolId, string channelName)
        {
            return string.Empty;
        }

        /// <summary>
        /// Always refuses, whatever the arguments, in line with a device DTM having no channels.
        /// </summary>
        public bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML)
        {
            return false;
        }

        public IFdtContainer GetFrameContainer()
        {
            return _DtmBase.FrameContainer;
        }

        public bool StartAuditSequence()
        {
            return _DtmBase.StartAuditSequence();
        }

        public bool EndAuditSequence()
        {
            return _DtmBase.EndAuditSequence();
        }

        public void AuditTrailEvent(string logEntry)
        {
            _DtmBase.AuditTrailEvent(logEntry);
        }

        /// <summary>
        /// Writes a message of the user interface to the DTM's log at the level logType names.
        /// </summary>
        public void Log(string logType, string message)
        {
            // Names are matched exactly and case-sensitively; anything else, including "Error", a
            // lower-case "debug" or null, falls through to the default and is logged as an error.
            switch (logType)
            {
                case "Debug":
                    // Every branch writes with LogType.FILE, so the user interface cannot choose
                    // another log target.
                    _Log.Debug(message, LogType.FILE);
                    break;
                case "Info":
                    _Log.Info(message, LogType.FILE);
                    break;
                case "Warning":
                    _Log.Warning(message, LogType.FILE);
                    break;
                case "Fatal":
                    _Log.Fatal(message, LogType.FILE);
                    break;
                case "EnterBlock":
                    _Log.EnterBlockMessage(message, LogType.FILE);
                    break;
                case "LeaveBlock":
                    _Log.LeaveBlockMessage(message, LogType.FILE);
                    break;
                default:
                    _Log.Error(message, LogType.FILE);
                    break;
            }
        }

        public void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            // Without an online device there are no requests to cancel, and the call does nothing.
            if (_DtmBase.OnlineDevice != null)
            {
                // ignoreWriteRequests defaults to true, so by default pending write requests are
                // passed over by the device's CancelRequests.
                _DtmBase.OnlineDevice.CancelRequests(sessionID, ignoreWriteRequests);
            }
        }

        public bool ExpireCache()
        {
            // Reports false when there is no online device; otherwise the device's own result is
            // returned.
            return _DtmBase.OnlineDevice != null && _DtmBase.OnlineDevice.ExpireCache();
        }

        /// <summary>
        /// parameters: the names as serialized List of string.
        /// </summary>
        public bool ExpireCacheParameters(string parameters)
        {
            // The string must hold a serialized List of string; if it deserializes to null the
            // method returns false without touching the device, and the short-circuit also returns
            // false when no online device exists.
            List<string> names = Serializer<List<string>>.Deserialize(parameters);
            return names != null && _DtmBase.OnlineDevice != null && _DtmBase.OnlineDevice.ExpireCacheParameters(names);
        }
        #endregion
    }
}
