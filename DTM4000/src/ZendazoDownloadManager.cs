/*
 * Writes the stored configuration to the live device group by group. After initialisation and the
 * CanDownload check, it has the device's feature manager read all features and waits for
 * completion. It then takes each ordered group of names, reads the stored values and writes them
 * in one synchronous call, updating a progress bar. The owning DTM must set Dtm, InvokeID and
 * SystemTag first; completion goes back through OnDownloadFinished with the invocation id. Dispose
 * removes the feature-read handler that Start attaches.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using DPI.DTM;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Text;

namespace DTM4000
{
    public class ZendazoDownloadManager : DownloadManager
    {
        /// <summary>
        /// The logger goes to the base and is also kept in _Log, which every log call in Start
        /// uses.
        /// </summary>
        public ZendazoDownloadManager(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Runs the whole download on the calling thread. If Initialize fails, it disposes and
        /// returns without calling OnDownloadFinished. When cancelled between groups, it closes the
        /// status bar and also skips that call.
        /// </summary>
        public override void Start(CancellationToken cancelToken)
        {
            if (!Initialize(cancelToken))
            {
                _Log.Error("DownloadManager::Start: Failed to Initialize download operation. Download Failed", LogType.FILE);
                Dispose();
                return;
            }

            if (!CanDownload())
            {
                _Log.Error("DownloadManager::Start: canDownload is false, Download finished.", LogType.FILE);
                _Dtm.OnDownloadFinished(_InvokeId, false);
                Dispose();
                return;
            }
            bool isCancelled = false;
            InitializeStatusBar();


            if (_Dtm == null || _Dtm.OnlineDevice == null)
            {
                _Log.Error("UploadManager::Start:Failed to upload the data, Dtm or Device pointer is null", LogType.FILE);
                CloseStatusBar();
                _Dtm.OnDownloadFinished(_InvokeId, false);
                return;
            }

            // Reset comes first, so a signal left from an earlier read cannot release the wait
            // below before this ReadAll has completed.
            if (_AllFeatureReadEvent != null)
            {
                _AllFeatureReadEvent.Reset();
            }


            if (Dtm.OnlineDevice.FeatureManager != null)
            {
                // The handler is attached before ReadAll, so a completion raised during ReadAll is
                // not missed. WaitOne then blocks with no timeout. Without a feature manager, the
                // features are not refreshed at all.
                _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete += FeatureManager_OnAllFeaturesReadComplete;

                _Dtm.OnlineDevice.FeatureManager.ReadAll();
                if (_AllFeatureReadEvent != null)
                {
                    _AllFeatureReadEvent.WaitOne();
                }
            }

            if (isCancelled)
            {
                CloseStatusBar();
                return;
            }
            // Each inner list is one group written in a single Write call, so _NoOfItems and
            // iItemCount count groups, not variables.
            List<List<string>> downloadItems = GetDownloadItemsOrderMap();

            _NoOfItems = downloadItems.Count;
            int iItemCount = 0;
            short CurrentProgress = 1;
            bool isWriteFailed = false;
            _Log.Debug(string.Format("DownloadManager::Start: Number of items to download = {0}", _NoOfItems), LogType.FILE);
            foreach (List<string> itemNameList in downloadItems)
            {
                if (itemNameList == null)
                {
                    _Log.Error("DownloadManager::Start: downloadItems Pointer is null, doesn't Contain any items to Download.", LogType.FILE);
                    continue;
                }

                // Cancellation and connection are checked only between groups, so a group that has
                // started is always completed.
                if (cancelToken.IsCancellationRequested)
                {
                    isCancelled = true;
                    _Log.Debug("DownloadManager::Start: Download operation cancelled by the user.", LogType.FILE);
                    break;
                }


                if (Dtm.ConnectionStatus != CommunicationStatus.Connected)
                {
                    isWriteFailed = true;
                    _Log.Debug("DownloadManager::Start: Device disconnected. Download operation failed", LogType.FILE);
                    break;
                }

                if (itemNameList != null)
                {
                    StringBuilder ItemNameToDisplay = new StringBuilder();
                    ItemNameToDisplay.Append("Downloading ");
                    ItemCollection itemCollection = new ItemCollection();
                    bool include = true;
                    // A single variable whose IncludeIf the device's feature set does not match
                    // drops the whole group; names that are empty or unknown are only skipped.
                    foreach (string itemName in itemNameList)
                    {
                        if (string.IsNullOrEmpty(itemName))
                        {
                            _Log.Error("DownloadManager::Start: uploadItemName doesn't contain item to Upload, uploadItemName Pointer is NULL", LogType.FILE);
                            continue;
                        }
                        //getting variable def from upload item name 
                        VariableDefinition downloadItemDef = _Dtm.GetVariableDefinition(itemName);
                        if (downloadItemDef == null)
                        {
                            _Log.Error("DownloadManager::Start: Failed to get VariableDefinition, downloadItemDef Pointer is NULL", LogType.FILE);
                           continue;
                        }

                        if (!string.IsNullOrEmpty(downloadItemDef.IncludeIf))
                        {
                            include = _Dtm.OnlineDevice.IsFeatureSetMatch(downloadItemDef.IncludeIf);
                            if (!include)
                            {
                                break;
                            }
                        }
                        ItemNameToDisplay.Append(GetLocalizedString(downloadItemDef.Label));
                        itemCollection.Add(new SOLRELIO.Data.Item(downloadItemDef.Name));

                        // Progress is computed before the group is counted. With 4 groups, the
                        // third (iItemCount 2) shows 2 / 4 * 100 = 50, and the first always shows
                        // 0.
                        CurrentProgress = (short)(((float)iItemCount / (float)_NoOfItems) * 100);
                        DisplayStatusBar(CurrentProgress, ItemNameToDisplay.ToString());

                        // In a group of several items the label is reset to the prefix after each
                        // display, so each update names only the current item; a single-item group
                        // keeps its label.
                        if (itemNameList.Count > 1)
                        {
                            ItemNameToDisplay.Replace(ItemNameToDisplay.ToString(), "Downloading ");
                        }
                    }

                    // An excluded group is still counted, so both progress and the final non-empty
                    // check include it.
                    if (!include)
                    {
                        iItemCount++;
                        continue;
                    }

                    ItemValueResultCollection valueCollection = null;
                    DiagnosticInfoCollection diagnosticInfoCollection = null;
                    // The values come from the DTM's own Read, which the failure message calls the
                    // offline read, and are copied into name and value pairs for Write.
                    if (StatusCode.IsGood(_Dtm.Read(new OperationContext(), itemCollection, ref valueCollection, ref diagnosticInfoCollection)))
                    {
                        ItemValueCollection valuesToDownload = new ItemValueCollection();
                        foreach (ItemValueResult itemValue in valueCollection)
                        {
                            if (itemValue == null)
                                continue;

                            ItemValue value = new ItemValue() { Name = itemValue.Name, Value = itemValue.Value };
                            valuesToDownload.Add(value);
                        }

                        ItemResultCollection results = null;
                        OperationContext opContext = new OperationContext { Priority = SOLRELIO.Core.Priorities.Default, OperationMode = SOLRELIO.Common.OperationMode.Synchronous };
                        // On a write error with IsPrepareToReleaseCalled set, the download ends at
                        // once and reports success for the groups counted so far. Otherwise the
                        // failed labels go to the frame and the loop moves on to the next group.
                        if (StatusCode.IsError(_Dtm.Write(opContext, valuesToDownload, ref results, ref diagnosticInfoCollection)))
                        {
                            isWriteFailed = true;
                            if (_Dtm.IsPrepareToReleaseCalled)
                            {
                                CloseStatusBar();
                                _Log.Debug(string.Format("DownloadManager::Start: Download operation completed. Number of items downloaded = {0}", iItemCount), LogType.FILE);
                                _Dtm.OnDownloadFinished(_InvokeId, true);
                                Dispose();
                                return;
                            }

                            StringBuilder writeFailedItemMsg = new StringBuilder();
                            writeFailedItemMsg.AppendLine("Write Item Failed for the below Items.");
                            foreach (ItemValue failedItem in valuesToDownload)
                            {
                                VariableDefinition failedItemDef = _Dtm.GetVariableDefinition(failedItem.Name);
                                writeFailedItemMsg.AppendLine(GetLocalizedString(failedItemDef.Label));
                            }
                            _Dtm.ReportErrorToFrame(writeFailedItemMsg.ToString());
                        }
                    }
                    else
                    {
                        // A failed read is only logged. It neither sets isWriteFailed nor stops
                        // the loop, and the group is still counted.
                        StringBuilder ReadFailedItemMsg = new StringBuilder("Read Offline failed for the below Items.");
                        foreach (Item failedtoReadItem in itemCollection)
                        {
                            VariableDefinition failedItemDef = _Dtm.GetVariableDefinition(failedtoReadItem.Name);
                            ReadFailedItemMsg.AppendLine(GetLocalizedString(failedItemDef.Label));
                        }
                        _Log.Error(string.Format("DownloadHandler::Start: {0}", ReadFailedItemMsg.ToString()), LogType.FILE);
                    }
                    iItemCount++;
                    
                }
            }

            CloseStatusBar();

            // The result is false when no group was counted, as with an empty order map, or when
            // any write or connection failure occurred. For example, four groups with one failed
            // write report false.
            if (!isCancelled)
            {
                bool result = true;
                if (iItemCount <= 0)
                {
                    _Dtm.ReportErrorToFrame("No items to download, data exchange impossible!!!");
                    _Log.Error("DownloadHandler::Start: No items to download, data exchange impossible!!!", LogType.FILE);
                    result = false;
                }
                else if (isWriteFailed)
                {
                    _Log.Error("DownloadHandler::Start: download operation failed", LogType.FILE);
                    result = false;
                }
                _Dtm.OnDownloadFinished(_InvokeId, result);

                result = false;             
            }
        }

        /// <summary>
        /// Unsubscribes only when disposing and when the whole chain of DTM, device and feature
        /// manager exists, so disposing before Start attached the handler does not throw.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_Dtm != null && _Dtm.OnlineDevice != null && _Dtm.OnlineDevice.FeatureManager != null)
                {
                    _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete -= FeatureManager_OnAllFeaturesReadComplete;
                }
            }
            base.Dispose(disposing);
        }


    }
}
