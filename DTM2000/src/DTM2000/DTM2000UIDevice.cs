/*
 * Adapts the client device base class to a DTM component reached through I2000DeviceDTM. Each
 * read, write, cache expiry, dialog, cancel and audit request is serialized to text and passed to
 * _DtmBO, and any text reply is deserialized back into the typed collections the base class
 * expects. _DtmBO must be assigned before use. Nearly every method checks it and, when it is null,
 * writes a file log entry and returns a failure value. Popup and method launches first ask the DTM
 * for its state and go ahead only when it reports Online. Launching a method and closing the
 * overlay set and clear the DTM's MethodProgress flag.
 */
using SOLRELIO;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Jigfdt.Fdt100;
using System;
using System.Collections.Generic;
using System.Text;
using DPI.DTM.Parsers;
using DPI.DTM;



namespace DTM2000
{
    /// <summary>
    /// Client-side device whose data access, dialogs and audit logging all go through the DTM
    /// object held in _DtmBO.
    /// </summary>
    internal class DTM2000UIDevice : ClientDevice
    {
        #region Properties

        /// <summary>
        /// Link to the hosting DTM component. It stays null until assigned, and until then reads,
        /// writes, launches and audit entries are not forwarded.
        /// </summary>
        private I2000DeviceDTM _DtmBO;
        public I2000DeviceDTM DtmBO
        {
            get 
            {
                return _DtmBO; 
            }
            set
            {
                _DtmBO = value;
            }
        }

        #endregion Propteries

        #region Construction

        public DTM2000UIDevice(DeviceDefinition deviceDefinition, IDPIContainer dpiContainer)
            : base(deviceDefinition, dpiContainer)
        {
        }

        #endregion Construction

        #region Public methods

        /// <summary>
        /// Writes a file log entry when base initialization fails. The base result is returned
        /// unchanged either way.
        /// </summary>
        public override bool Initialize()
        {
            bool result = false;
            result = base.Initialize();
            if (!result)
            {
                _Log.Error("DTM2000UIDevice :: Initialize : Failed to initialize Client UI Device and returning false", LogType.FileOnly);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Only a user level of exactly 0 counts as an observer. Every other value, including a
        /// negative one, returns false.
        /// </summary>
        public override bool IsObserver()
        {
            if (UserLevel == (int)FDTUserLevel.Observer)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the session and the ignoreWriteRequests flag through unchanged. With no DTM
        /// attached it only logs and returns.
        /// </summary>
        public override void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: CancelRequests : Failed to cancel the requests, _DtmBO pointer is null", LogType.FileOnly);
                return;
            }
            _DtmBO.CancelRequests(sessionID, ignoreWriteRequests);
        }

        /// <summary>
        /// Clears the MethodProgress flag that LaunchMethod sets, sending the text form of false.
        /// With no DTM attached it only logs.
        /// </summary>
        public override void OnOverlayClosed(object sender)
        {
            if (_DtmBO != null)
            {
                _DtmBO.SetDTMData("MethodProgress", false.ToString());
                return;
            }
            _Log.Error("DTM2000UIDevice :: OnOverlayClosed : _DtmBO is null. Failed to set method progress", LogType.FileOnly);
        }

        public override void LaunchPopup(string popupName)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: LaunchPopup : _DtmBO is null. Failed to launch overlay", LogType.FileOnly);
                return;
            }

            if (_ShowOverlay == null)
            {
                _Log.Error("DTM2000UIDevice :: LaunchPopup : Failed to load ShowMethodOverlay event", LogType.FileOnly);
                return;
            }
            // The DTM reports its state as the text of a DTMState integer value. Text that does
            // not parse leaves the state at Offline, so the popup is then not shown and only an
            // info entry is logged.
            string dtmStateStr = _DtmBO.GetDTMData("DtmState", "");
            int i = (int)DTMState.Offline;
            DTMState dtmState = DTMState.Offline;

            if (int.TryParse(dtmStateStr, out i))
            {
                dtmState = (DTMState)i;
            }
            else
            {
                _Log.Error("DTM2000UIDevice :: LaunchPopup : Failed to get the dtmState", LogType.FileOnly);
            }

            if (dtmState == DTMState.Online)
            {
                _ShowOverlay.Invoke(popupName);
            }
            else
            {
                _Log.Info(string.Format("DTM2000UIDevice :: LaunchPopup : Current dtm state is {0}", dtmState), LogType.FileOnly);
            }
        }

        public override void LaunchMethod(string methodName)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: LaunchMethod : _DtmBO is null. Failed to launch method overlay", LogType.FileOnly);
                return;
            }

            if (_ShowMethodOverlay == null)
            {
                _Log.Error("DTM2000UIDevice :: LaunchMethod : MethodOverlay is null. Failed to Launch method overlay.", LogType.FileOnly);
                return;
            }

            // Same state check as LaunchPopup: unparsable text counts as Offline, so the method is
            // not launched.
            string dtmStateStr = _DtmBO.GetDTMData("DtmState", "");
            int i = (int)DTMState.Offline;
            DTMState dtmState = DTMState.Offline;

            if (int.TryParse(dtmStateStr, out i))
            {
                dtmState = (DTMState)i;
            }
            else
            {
                _Log.Error("DTM2000UIDevice :: LaunchMethod : Failed to get dtmstate.", LogType.FileOnly);
            }
            if (dtmState == DTMState.Online)
            {
                // The overlay is shown first, and then MethodProgress is set to true.
                // OnOverlayClosed sets it back to false.
                _ShowMethodOverlay.Invoke(methodName);
                _DtmBO.SetDTMData("MethodProgress", true.ToString());
            }
            else
            {
                _Log.Info(string.Format("DTM2000UIDevice :: LaunchMethod : current dtm state is {0}", dtmState), LogType.FileOnly);
            }
        }

        /// <summary>
        /// Sends all parameter names to the DTM as one serialized string. If serialization yields
        /// null or empty text, this logs and returns false before _DtmBO is even checked.
        /// </summary>
        public override bool ExpireCacheParameters(List<string> parameters)
        {
            bool ret = false;
            string paraList = Serializer<List<string>>.Serialize(parameters);
            if (string.IsNullOrEmpty(paraList))
            {
                _Log.Error("DTM2000UIDevice :: ExpireCachedParameters : Failed to expire the cache parameters, unable to serialize the list of parameters", LogType.FileOnly);
                return ret;
            }

            if (_DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: ExpireCachedParameters : Failed to expire the cache parameters, _DtmBo pointer is null", LogType.FileOnly);
                return false;
            }
            ret = _DtmBO.ExpireCacheParameters(paraList);
            return ret;
        }

        /// <summary>
        /// Asks the DTM to expire its whole cache and returns the DTM's answer, or false when no
        /// DTM is attached.
        /// </summary>
        public override bool ExpireCache()
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: ExpireCachedParameters : Failed to expire the cache parameters, _DtmBo pointer is null", LogType.FileOnly);
                return false;
            }

            return _DtmBO.ExpireCache();
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Serializes the context and the requested items, calls the DTM's Read, and casts the
        /// returned integer directly to StatusCode. Each output stays null when its reply text does
        /// not deserialize to the expected collection type, so callers must check both outputs even
        /// when the status is good.
        /// </summary>
        protected override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode ret = StatusCode.Bad;

            values = null;
            diagnosticInfoCollection = null;

            string itemsToReadStr = Serializer<ItemCollection>.Serialize(itemsToRead);
            string contextStr = Serializer<OperationContext>.Serialize(context);

            // If either serialization gives empty text or no DTM is attached, this returns Bad
            // with both outputs null and never calls the DTM.
            if (string.IsNullOrEmpty(itemsToReadStr) || string.IsNullOrEmpty(contextStr) || _DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: Read : Serialization Failed, DtmBO or dataList and operationContext pointers are NULL, Returning Bad StatusCode", LogType.FileOnly);
                return ret;
            }

            string replyData = string.Empty;
            string diagnosticInfoCollectionStr = string.Empty;


            int statusCode = _DtmBO.Read(contextStr, itemsToReadStr, out replyData, out diagnosticInfoCollectionStr);
            ret = (StatusCode)statusCode;

            object result =  Serializer<ItemValueResultCollection>.Deserialize(replyData);
            if (result is ItemValueResultCollection)
            {
                values = (result as ItemValueResultCollection);
            }
            else
            {
                _Log.Error("DTM2000UIDevice :: Read : Failed to Deserialize the replyData, Values attribute Contains NULL data", LogType.FileOnly);
                values = null;
            }

            result = Serializer<DiagnosticInfoCollection>.Deserialize(diagnosticInfoCollectionStr);
            if (result is DiagnosticInfoCollection)
            {
                diagnosticInfoCollection = (result as DiagnosticInfoCollection);
            }
            else
            {
                _Log.Error("DTM2000UIDevice :: Read : Failed to Deserialize the replyData, diagnosticInfo attribute Contains NULL data", LogType.FileOnly);
                diagnosticInfoCollection = null;
            }
            return ret;
        }

        /// <summary>
        /// Follows the same flow as Read. Failures before the call return Bad with null outputs and
        /// no log entry. Each reply string is deserialized on its own, so one output can be set
        /// while the other stays null.
        /// </summary>
        protected override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode ret = StatusCode.Bad;

            resultCollection = null;
            diagnosticInfoCollection = null;

            string contextStr = Serializer<OperationContext>.Serialize(context);
            string itemsToWriteStr = Serializer<ItemValueCollection>.Serialize(itemsToWrite);

            if (string.IsNullOrEmpty(contextStr) || string.IsNullOrEmpty(itemsToWriteStr))
            {
                return ret;
            }

            string resultCollectionStr = string.Empty;
            string diagInfoCollectionStr = string.Empty;

            if (_DtmBO == null)
            {
                return ret;
            }
            int statusCode = _DtmBO.Write(contextStr, itemsToWriteStr, out resultCollectionStr, out diagInfoCollectionStr);
            ret = (StatusCode)statusCode;

            object result = Serializer<ItemResultCollection>.Deserialize(resultCollectionStr);
            if (result is ItemResultCollection)
            {
                resultCollection = (result as ItemResultCollection);
            }
            else
            {
                _Log.Error("DTM2000UIDevice :: Write : Failed to Deserialize the writeResults", LogType.FileOnly);
            }

            result = Serializer<DiagnosticInfoCollection>.Deserialize(diagInfoCollectionStr);
            if (result is DiagnosticInfoCollection)
            {
                diagnosticInfoCollection = (result as DiagnosticInfoCollection);
            }
            else
            {
                _Log.Error("DTM2000UIDevice :: Write : Failed to Deserialize the diagnosticInfos", LogType.FileOnly);
            }

            return ret;
        }

        /// <summary>
        /// Unless localizedString is true, msgContent is treated as a resource key and replaced by
        /// its localized text. The enums are sent as their names. The reply is turned back into a
        /// MessageBoxResult with Enum.Parse, which throws on null, or on text that matches no
        /// member name or number.
        /// </summary>
        public override MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false)
        {
            msgContent = localizedString == false ? _ResourceProvider.GetString(msgContent) : msgContent;
            string result = _DtmBO.ShowUserDialog(msgType.ToString(), title, msgContent, msgBoxBtn.ToString(), defaultBtn.ToString());

            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);
        }

        /// <summary>
        /// Logs the variable audit trail in logentry
        /// </summary>
        /// <param name="auditTrailCollection">AuditTrail data Collection that will be logged in device audit trail file</param>
        public override void LogAuditTrailVaraibleEvents(List<VariableAuditTrailData> auditTrailCollection)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM2000UIDevice :: LogAuditTrailVaraibleEvent : dtmBo is null. Failed to load audit trail", LogType.FileOnly);
                return;
            }

            if (auditTrailCollection == null)
            {
                _Log.Error("DTM2000UIDevice :: LogAuditTrailVaraibleEvent : auditTrailCollection is empty", LogType.FileOnly);
                return;
            }

            // The audit builder takes its schema from the DTM's SchemaPath entry. It then loads
            // the resource file that the DTM returns for ResourceFileName, queried with
            // GetVariableAuditTrail as extended data. If that load fails, nothing is sent to the
            // DTM and no error is logged.
            VariableAuditTrail varAuditTrail = new VariableAuditTrail(_DtmBO.GetDTMData("SchemaPath", ""), _Package, _Log);

            string filename = _DtmBO.GetDTMData("ResourceFileName", "GetVariableAuditTrail");

            if (varAuditTrail.LoadFromFile(filename))
            {
                foreach (VariableAuditTrailData auditTrailItem in auditTrailCollection)
                {
                    // Old and new values are recorded as their ToString text, one event per
                    // collection item, in collection order.
                    varAuditTrail.AddVariableEvent(auditTrailItem.VariableName, auditTrailItem.OldValue.ToString(), auditTrailItem.NewValue.ToString());
                }

                // All events are combined into one entry and sent to the DTM in a single
                // AuditTrailEvent call.
                string logEntry = varAuditTrail.Build();
                _DtmBO.AuditTrailEvent(logEntry);
            }
        }
        #endregion Protected methods
    }
}
