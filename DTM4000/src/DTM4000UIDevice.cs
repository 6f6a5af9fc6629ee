/*
 * Gives the shared client-device logic a path to the instrument through the DTM. Reads and writes
 * are serialized to strings, sent through the DTM and deserialized back; cache expiry, request
 * cancellation, dialogs, method and popup launches, and audit-trail entries are forwarded to it as
 * well. DtmBO and OperationMode must be set before Initialize, which in online mode creates a
 * change-counter monitor and gives it the map held by the DTM. Most forwarding methods log and
 * return early when DtmBO is null.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using DPI.DTM;
using System.Collections.Generic;
using DPI.DTM.Parsers;
using System;
using SOLRELIO;
using Jigfdt.Fdt100;

namespace DTM4000
{
    public class DTM4000UIDevice : ClientDevice  
    {
        // DeviceDTM
        private I4000DeviceDTM _DtmBO;

        /// <summary>
        /// DTM4000ActiveXControl.IntializeDevice sets this right after the device is built and
        /// before Initialize.
        /// </summary>
        public I4000DeviceDTM DtmBO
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

        /// <param name="deviceDefinition"></param>
        /// <param name="dpiContainer"></param>
        public DTM4000UIDevice(DeviceDefinition deviceDefinition, IDPIContainer dpiContainer)
            :base(deviceDefinition, dpiContainer)
        { }

        /// <returns></returns>
        public override bool Initialize()
        {
            // Base initialization must succeed first; an offline device gets no change monitor and
            // simply returns true.
            bool retVal = false;

            retVal = base.Initialize();

            if (!retVal)
            {
                _Log.Error("DTM4000UIDevice :: Initialize : Failed to initialize Client UI Device and returning false");
                return retVal;
            }

            if (OperationMode == OperationMode.Online)
            {
                // The monitor is built for this device with an interval value of 8. It receives
                // the DTM's ChangeCounterMap only after InitializeConfigChangeManager has been
                // called with it.
                _ConfigChangeManager = new DTM4000ChangeCounterConfig(this, 8, _Log);

                if (_ConfigChangeManager == null)
                {
                    _Log.Error("DTM4000UIDevice :: Initialize : Failed to initalize the client device, unable to create Config Change Manager instance");
                    return retVal;
                }

                InitializeConfigChangeManager(_ConfigChangeManager);
                string changeCounterMap = _DtmBO.GetDTMData("ChangeCounterMap","");
                _ConfigChangeManager.SetConfigurationData(changeCounterMap);
            }

            return retVal;
        }

        /// <summary>
        /// UserLevel holds the int that the control copied from FDTUserLevel, so only the Observer
        /// value returns true; any other number, even one outside the enum, returns false.
        /// </summary>
        public override bool IsObserver()
        {
            if (UserLevel == (int)FDTUserLevel.Observer)
            {
                return true;
            }

            return false;
        }

        /// <param name="sessionID"></param>
        /// <param name="ignoreWriteRequests"></param>
        public override void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            // The DTM cancels by session ID, and ignoreWriteRequests, true by default, is passed
            // on unchanged.
            if (_DtmBO == null)
            {
                _Log.Error("DTM4000UIDevice :: CancelRequests : Failed to cancel the requests, _DtmBO pointer is null");
                return;
            }
            _DtmBO.CancelRequests(sessionID, ignoreWriteRequests);
        }

        /// <param name="sender"></param>
        public override void OnOverlayClosed(object sender)
        {
            // Clears the DTM's MethodProgress flag by storing "False", the reverse of the "True"
            // that LaunchMethod stores when it opens a method overlay.
            if (_DtmBO != null)
            {
                _DtmBO.SetDTMData("MethodProgress", false.ToString());
                return;
            }

            _Log.Error("DTM4000UIDevice :: OnOverlayClosed : _DtmBO is null. Failed to set method progress");
        }

        /// <param name="popupName"></param>
        public override void LaunchPopup(string popupName)
        {
            if (this._DtmBO == null)
            {
                _Log.Error("DTM4000UIDevice :: LaunchPopup : _DtmBO is null. Failed to launch overlay");
                return;
            }

            if (this._ShowOverlay == null)
            {
                _Log.Error("DTM4000UIDevice :: LaunchPopup : Failed to load ShowMethodOverlay event");
                return;
            }

            // The DTM reports its state as numeric text. If the text cannot be parsed, the state
            // stays OnLine, so the popup opens only when the DTM reports Idle.
            string dtmState = _DtmBO.GetDTMData("DtmState", "");
            int outDtmState = 1;
            DTMState tmpDtmState = DTMState.OnLine;

            if (int.TryParse(dtmState, out outDtmState))
            {
                tmpDtmState = (DTMState)outDtmState;
            }
            else
            {
                _Log.Error("DTM4000UIDevice :: LaunchPopup : Failed to get the dtmState");
            }

            if (tmpDtmState == DTMState.Idle)
            {
                _ShowOverlay(popupName);
            }
            else
            {
                _Log.Info(string.Format("DTM4000UIDevice :: LaunchPopup : Current dtm state is {0}", tmpDtmState));
            }
        }

        /// <param name="methodName"></param>
        public override void LaunchMethod(string methodName)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM4000UIDevice :: LaunchMethod : _DtmBO is null. Failed to launch method overlay");
                return;
            }

            if (_ShowMethodOverlay == null)
            {
                _Log.Error("DTM4000UIDevice :: LaunchMethod : MethodOverlay is null. Failed to Launch method overlay.");
                return;
            }

            // As in LaunchPopup, unparsable state text counts as OnLine and blocks the launch.
            string dtmState = _DtmBO.GetDTMData("DtmState", "");
            int outDtmState = 1;
            DTMState tmpDtmState = DTMState.OnLine;

            if (int.TryParse(dtmState, out outDtmState))
            {
                tmpDtmState = (DTMState)outDtmState;
            }
            else
            {
                _Log.Error("DTM4000UIDevice :: LaunchMethod : Failed to get dtmstate.");
            }

            // Only in the Idle state is the method overlay opened and MethodProgress set to
            // "True"; in any other state nothing opens and the state is logged as information.
            if (tmpDtmState == DTMState.Idle)
            {
                _ShowMethodOverlay(methodName);
                _DtmBO.SetDTMData("MethodProgress", true.ToString());
            }
            else
            {
                _Log.Info(string.Format("DTM4000UIDevice :: LaunchMethod : current dtm state is {0}", tmpDtmState));
            }
        }

        /// <param name="parameters"></param>
        /// <returns></returns>
        public override bool ExpireCacheParameters(List<string> parameters)
        {
            bool retVal = false;

            // The parameter names go to the DTM as one serialized string; an empty result from
            // serialization returns false before DtmBO is even checked.
            string strParams = Serializer<List<string>>.Serialize(parameters);

            if (string.IsNullOrEmpty(strParams))
            {
                _Log.Error("DTM4000UIDevice :: ExpireCachedParameters : Failed to expire the cache parameters, unable to serialize the list of parameters");
                return retVal;
            }

            if (_DtmBO == null)
            {
                _Log.Error("DTM4000UIDevice :: ExpireCachedParameters : Failed to expire the cache parameters, _DtmBo pointer is null");
                return false;
            }

            retVal = _DtmBO.ExpireCacheParameters(strParams);
            return retVal;
        }

        /// <returns></returns>
        public override bool ExpireCache()
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM4000UIDevice :: ExpireCachedParameters : Failed to expire the cache parameters, _DtmBo pointer is null");
                return false;
            }

            // Expires the DTM's whole cache rather than chosen parameters, and returns the DTM's
            // answer unchanged.
            return _DtmBO.ExpireCache();
        }

        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <returns></returns>
        protected override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Serializes the context and items and casts the DTM's status to StatusCode. That
            // status is returned even when a reply cannot be deserialized; each out collection
            // stays null unless its own reply text deserializes to the expected type.
            StatusCode retVal = StatusCode.Bad;
            values = null;
            diagnosticInfoCollection = null;

            string strItems = Serializer<ItemCollection>.Serialize(itemsToRead);
            string strOperationContext = Serializer<OperationContext>.Serialize(context);

            if (string.IsNullOrEmpty(strItems) || string.IsNullOrEmpty(strOperationContext) || _DtmBO == null)
            {
                _Log.Error("DTM4000UIDevice :: Read : Serialization Failed, DtmBO or dataList and operationContext pointers are NULL, Returning Bad StatusCode");
                return retVal;
            }

            string strReadResults = string.Empty;
            string strDiagnosticInfos = string.Empty;
            retVal = (StatusCode)_DtmBO.Read(strOperationContext, strItems, out strReadResults, out strDiagnosticInfos);
            object propertyValue = Serializer<ItemValueResultCollection>.Deserialize(strReadResults);

            if (propertyValue is ItemValueResultCollection)
            {
                values = propertyValue as ItemValueResultCollection;
            }
            else
            {
                _Log.Error("DTM4000UIDevice :: Read : Failed to Deserialize the replyData, Values attribute Contains NULL data");
                values = null;
            }

            propertyValue = Serializer<DiagnosticInfoCollection>.Deserialize(strDiagnosticInfos);

            if(propertyValue is DiagnosticInfoCollection)
            {
                diagnosticInfoCollection = propertyValue as DiagnosticInfoCollection;
            }
            else
            {
                _Log.Error("DTM4000UIDevice :: Read : Failed to Deserialize the replyData, diagnosticInfo attribute Contains NULL data");
                diagnosticInfoCollection = null;
            }

            return retVal;
        }

        /// <param name="itemsToWrite"></param>
        /// <param name="resultCollection"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <returns></returns>
        protected override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Both inputs must serialize to non-empty text and DtmBO must be set; otherwise Bad is
            // returned with both outputs null. Results and diagnostics are then deserialized
            // independently, as in Read.
            StatusCode retVal = StatusCode.Bad;
            resultCollection = null;
            diagnosticInfoCollection  = null;

            string reqOperationCxt = Serializer<OperationContext>.Serialize(context);
            string reqItemValue = Serializer<ItemValueCollection>.Serialize(itemsToWrite);

            if(string.IsNullOrEmpty(reqOperationCxt) || string.IsNullOrEmpty(reqItemValue))
            {
                return retVal; 
            }

            string strWriteResults = string.Empty;
            string strDiagnosticInfos = string.Empty;

            if (_DtmBO == null)
            {
                return retVal;
            }

            retVal = (StatusCode)_DtmBO.Write(reqOperationCxt, reqItemValue, out strWriteResults, out strDiagnosticInfos);
            object objDeserialize = Serializer<ItemResultCollection>.Deserialize(strWriteResults);

            if(objDeserialize is ItemResultCollection)
            {
                resultCollection = objDeserialize as ItemResultCollection;
            }
            else
            {
                _Log.Error("DTM4000UIDevice :: Write : Failed to Deserialize the writeResults");
            }

            objDeserialize = Serializer<DiagnosticInfoCollection>.Deserialize(strDiagnosticInfos);

            if(objDeserialize is DiagnosticInfoCollection)
            {
                diagnosticInfoCollection = objDeserialize as DiagnosticInfoCollection;
            }
            else
            {
                _Log.Error("DTM4000UIDevice :: Write : Failed to Deserialize the diagnosticInfos");
            }

            return retVal;
        }

        /// <param name="msgContent"></param>
        /// <param name="title"></param>
        /// <param name="msgBoxBtn"></param>
        /// <param name="msgType"></param>
        /// <param name="defaultBtn"></param>
        /// <returns></returns>
        public override MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false)
        {
            // Unless localizedString is true, msgContent is a resource key and is replaced by its
            // text from the resource provider.
            msgContent = localizedString ? msgContent : _ResourceProvider.GetString(msgContent);
            // Enum values go to the DTM as their names, and the returned name is parsed back, so
            // Enum.Parse throws ArgumentException if the DTM answers with a name that
            // MessageBoxResult does not define.
            string result = _DtmBO.ShowUserDialog(msgType.ToString(), title, msgContent, msgBoxBtn.ToString(), defaultBtn.ToString());
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result);    
        }

        /// <param name="auditTrailCollection"></param>
        public override void LogAuditTrailVaraibleEvents(List<VariableAuditTrailData> auditTrailCollection)
        {
            if (_DtmBO == null )
            {
                _Log.Error("DTM4000UIDevice :: LogAuditTrailVaraibleEvent : dtmBo is null. Failed to load audit trail");
                return;
            }

            if (auditTrailCollection == null)
            {
                _Log.Error("DTM4000UIDevice :: LogAuditTrailVaraibleEvent : auditTrailCollection is empty");
                return;
            }

            // The trail is built from the schema path and resource file that the DTM names; if
            // that file cannot be loaded, nothing is recorded.
            VariableAuditTrail auditTrail = new VariableAuditTrail(_DtmBO.GetDTMData("SchemaPath", ""), _Package, _Log);
            string fileName = _DtmBO.GetDTMData("ResourceFileName", "GetVariableAuditTrail");

            if (auditTrail.LoadFromFile(fileName))
            {
                foreach (VariableAuditTrailData strItem in auditTrailCollection)
                {
                    // OldValue and NewValue are converted with ToString, so every entry needs both
                    // set; an empty list still sends a trail with no variable events.
                    auditTrail.AddVariableEvent(strItem.VariableName, strItem.OldValue.ToString(), strItem.NewValue.ToString());
                }

                // All entries are built into one string and sent to the DTM as a single
                // audit-trail event.
                string built = auditTrail.Build();
                _DtmBO.AuditTrailEvent(built);
            }
        }
    }
}
