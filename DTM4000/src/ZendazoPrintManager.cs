/*
 * Builds the printable settings report for the connected device as an XML string. Build sets the
 * document header and stores the print definition. GetPrintXml then reads the software revision
 * into a shared static, waits for the feature and formatter managers to finish reading, and starts
 * a read for each print item that applies. Each wait runs a nested dispatcher loop through
 * PushFrame, which ends when a completion handler sets that frame's Continue to false, so the
 * steps stay in order on the calling thread. The finished report is built only in the callback of
 * the last item read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using DPI.DTM;
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Common;
using DPI.DTM.Parsers;
using System.Collections;

namespace DTM4000
{
    internal class ZendazoPrintManager : PrintManager
    {
        #region Constructor
        
        public ZendazoPrintManager(DeviceDTMBase dtm, ILogger logger)
            : base(dtm, logger)
        {
        }

        #endregion Constructor
        
        #region Public methods

        public override string Build(PrintDefinition group)
        {
            // The header-only document built here is returned when the group or the DTM is
            // missing; otherwise GetPrintXml's result replaces it.
            string report = string.Empty;
            if (_DocInstanceParser != null)
            {
                if (!_DocInstanceParser.SetHeader(group))
                {
                    _Log.Error("ZendazoPrintManager :: Build : Print document Header set failed.");
                }
                report = _DocInstanceParser.Build();
            }
            if (group == null)
            {
                _Log.Error("ZendazoPrintManager :: Build : No group found in FDA Variable Section");
                return report;
            }
            // GetPrintXml reads _PrintDefn, so it has to be stored before that call.
            _PrintDefn = group;
            if (_Dtm == null)
            {
                _Log.Error("ZendazoPrintManager :: Build : No DataSource Available, _Dtm or Device is NULL");
                return report;
            }
            report = GetPrintXml();
            return report;
        }

        /// <summary>
        /// Gets/Constructs the report instance from print group
        /// </summary>
        /// <returns>reportInstance</returns>
        protected override string GetPrintXml()
        {
            // This header-only document is returned on every early exit below, and it stays the
            // result until the last item's read callback replaces it.
            var printXml = _DocInstanceParser != null ? _DocInstanceParser.Build() : string.Empty;
            int totalNoOfItems = 0;
            int numOfItems = 0;
            if (_PrintDefn == null)
            {
                _Log.Error("ZendazoPrintManager :: GetPrintXml : No items found to Print, _GroupDefn attribute is NULL");
                return printXml;
            }
            // _IsContinue is set true before each of the three waits below, and each completion
            // path sets it false again.
            _IsContinue = true;
            // With exitWhenRequested set to true, the nested loop also ends when the dispatcher
            // asks all frames to exit, not only when a handler clears Continue.
            _FeatureFrame = new DispatcherFrame(exitWhenRequested: true);
            if (_Device == null)
            {
                _Log.Error("ZendazoPrintManager ::GetPrintXml : Failed to create the print report, _Device object is null");
                return printXml;
            }
            ItemCollection items = new ItemCollection

            {
                new Item("SoftwareRevision")
            };
            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diagResults = null;
            OperationContext context = new OperationContext
            {
                OperationMode = OperationMode.Online,
                Priority = SOLRELIO.Core.Priorities.Normal
            };
            if (StatusCode.IsError(_Dtm.Read(context, items, ref results, ref diagResults)))
            {
                _Log.Error("ZendazoPrintManager :: GetPrintXml : Error occurred on reading the software revision parameter");
            }
            if (results != null)
            {
                foreach (var result in results)
                {
                    if (result.Value != null)
                    {
                        int value;
                        // Only an integer revision is kept; when there are several results, the last one wins.
                        // The revision is kept in a static on DTM4000DeviceFinder, and the upload
                        // manager writes the same field in the same way.
                        if (int.TryParse(result.Value.ToString(), out value))
                            DTM4000DeviceFinder._SoftwareRevision = value;
                    }
                }
            }

            if (_Device.FeatureManager != null)
            {
                // The handler is attached before ReadAll, so a completion raised from inside
                // ReadAll still reaches it.
                _Device.FeatureManager.AllFeaturesReadComplete += new SOLRELIO.Delegates.AllFeaturesReadCompleteDelegate(FeatureManager_OnAllFeaturesReadComplete);
                _Device.FeatureManager.ReadAll();
                //To wait till read Parameter operartions are completed
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(ExitFrame), _FeatureFrame);
                // PushFrame blocks here in a nested message loop that keeps dispatching UI work
                // until FeatureManager_OnAllFeaturesReadComplete clears this frame's Continue; the
                // ExitFrame callback queued just before receives the same frame.
                Dispatcher.PushFrame(_FeatureFrame);
                _Device.FeatureManager.AllFeaturesReadComplete -= new SOLRELIO.Delegates.AllFeaturesReadCompleteDelegate(FeatureManager_OnAllFeaturesReadComplete);
            }
            _IsContinue = true;
            _FormatterFrame = new DispatcherFrame(exitWhenRequested: true);
            // The formatters use the same pattern of subscribing, reading and waiting, with their
            // own frame and handler.
            if (_Device.FormatterManager != null)
            {
                _Device.FormatterManager.OnAllFormattersReadComplete += new SOLRELIO.Delegates.AllFormattersReadCompleteDelegate(FormatterManager_OnAllFormattersReadComplete);
                _Device.FormatterManager.ReadAll();
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Normal, new DispatcherOperationCallback(ExitFrame), _FormatterFrame);
                Dispatcher.PushFrame(_FormatterFrame);
                _Device.FormatterManager.OnAllFormattersReadComplete -= new SOLRELIO.Delegates.AllFormattersReadCompleteDelegate(FormatterManager_OnAllFormattersReadComplete);
            }
            _IsContinue = true;
            // One frame covers all item reads, and only the callback for the final read ends it.
            var frame = new DispatcherFrame(exitWhenRequested: true);
            _PrintGroup = new PrintGroup(_PrintDefn, _Dtm, _Log);
            _PrintGroup = _PrintGroup.GetPrintGroup();
            if (_PrintGroup == null)
            {
                _Log.Error("ZendazoPrintManager :: GetPrintXml : Failed to create the print report, Unable to get the print group from the print Definitions");
                return printXml;
            }
            IEnumerable<IPrintItem> printItems = GetPrintItem(_PrintGroup);
            if (printItems == null)
            {
                _Log.Error(string.Format("ZendazoPrintManager :: GetPrintXml : Failed to create the print report, unable to get printItems for the PrintGroup {0} ", _PrintGroup.Name));
                return printXml;
            }
            // Count enumerates the items once, and every item skipped below is subtracted from
            // totalNoOfItems, so the callbacks compare against the number of reads actually
            // started.
            totalNoOfItems = printItems.Count();
            if (totalNoOfItems == 0)
            {
                return printXml;
            }
            foreach (IPrintItem printItem in printItems)
            {
                if (printItem == null)
                {
                    totalNoOfItems--;
                    continue;
                }

                VariableDefinition varDef = _Device.GetVariableDefinition(printItem.Name);
                if (varDef == null)
                {
                    totalNoOfItems--;
                    continue;
                }
                // Items whose IncludeIf condition does not match the device features read above
                // are left out of the report.
                if (string.IsNullOrEmpty(varDef.IncludeIf) == false)
                {
                    if (!_Device.IsFeatureSetMatch(varDef.IncludeIf))
                    {
                        totalNoOfItems--;
                        continue;
                    }
                }
                printItem.Read
                    (
                        statusCode =>
                        {
                            // The pre-increment counts this completion. For example, the third of
                            // four reads gives 3 / 4 * 100 = 75, and the last read gives 100.
                            short Value = (short)((((float)++numOfItems / (float)totalNoOfItems)) * 100);
                            DisplayStatusBar(Value, string.Empty);

                            // The callback runs the same way whatever statusCode is, so a failed
                            // read still advances the progress and can complete the report.
                            if (numOfItems == totalNoOfItems)
                            {
                                if (_DocInstanceParser == null)
                                {
                                    _Log.Error("ZendazoPrintManager :: GetPrintXml : Failed to create the print report, _DocInstanceParser is null");
                                    CloseStatusBar();
                                    frame.Continue = false;
                                    _IsContinue = false;
                                    return;
                                }
                                // The report is built from the whole print group only once the
                                // count of finished reads reaches the total.
                                printXml = _DocInstanceParser.BuildReport(_PrintGroup);
                                CloseStatusBar();
                                frame.Continue = false;
                                _IsContinue = false;
                            }
                        }
                    );
            }
            // The method waits on the shared frame until the last read callback clears Continue;
            // printXml then holds the report that the callback assigned.
            if (totalNoOfItems == 0)
            {
                return printXml;
            }
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
            return printXml;
        }

        /// <summary>
        /// Called when the formatter manager reports that every formatter has been read; clearing
        /// Continue lets the PushFrame wait in GetPrintXml return.
        /// </summary>
        void FormatterManager_OnAllFormattersReadComplete()
        {
            _FormatterFrame.Continue = false;
            _IsContinue = false;
        }

        /// <summary>
        /// Called when the feature manager reports that every feature has been read; clearing
        /// Continue ends the first nested wait in GetPrintXml.
        /// </summary>
        void FeatureManager_OnAllFeaturesReadComplete()
        {
            _FeatureFrame.Continue = false;
            _IsContinue = false;
        }
        #endregion
    }
}
