/*
 * Copies the connected device's settings into the offline data set, one group of item names at a
 * time, while showing progress and reporting failures to the frame. Start initializes, then blocks
 * on _AllFeatureReadEvent until the feature manager has read all features, and reads the software
 * revision into a shared static. For each group it reads the applicable items online in a single
 * call and passes the returned name and value pairs to the DTM's Write. Cancellation, loss of the
 * online connection and read failures stop or flag the run, and the outcome goes to the frame
 * through OnUploadFinished.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using DPI.DTM;
using SOLRELIO.Util;
using SOLRELIO.Configuration;

namespace DTM4000
{
    public class ZendazoUploadManager : UploadManager
    {
        #region Constructor

        public ZendazoUploadManager(ILogger logger)
            : base(logger)
        {
        }
        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Starts the upload data exchange operation.
        /// </summary>
        /// <param name="cancelToken">Cancellation token to observe/respect cancellation request</param>
        public override void Start(DPI.DTM.CancellationToken cancelToken)
        {
            if (!Initialize(cancelToken))
            {
                _Log.Error("ZendazoUploadManager :: Start : Failed to Initialize upload operation. Upload Failed");
                // When initialization fails, the manager disposes itself and returns here without
                // calling OnUploadFinished.
                Dispose();
                return;
            }
            // Each entry is a collection of item names that are read together, so _NoOfItems
            // counts groups, not single items.
            var uploadItemsOrderMap = GeUploadItemsOrderMap();
            _NoOfItems = uploadItemsOrderMap.Count;
            int numItem = 0;
            short percentComplete = 1;
            bool isError = false;
            _Log.Debug(string.Format("ZendazoUploadManager :: Start : Number of items to upload = {0}", _NoOfItems));
            InitializeStatusBar();
            if (_Dtm == null || _Dtm.OnlineDevice == null)
            {
                _Log.Error("ZendazoUploadManager :: Start : Failed to upload the data, Dtm or Device pointer is null");
                CloseStatusBar();
                // The frame is told the upload failed whenever the DTM exists but has no online
                // device.
                if (_Dtm != null)
                    _Dtm.OnUploadFinished(_InvokeId, false);
                return;
            }
            // The event is reset before ReadAll so that a signal left over from an earlier run
            // cannot let WaitOne return at once.
            if (_AllFeatureReadEvent != null)
                _AllFeatureReadEvent.Reset();
            if (Dtm.OnlineDevice.FeatureManager != null)
            {
                _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete += new AllFeaturesReadCompleteDelegate(FeatureManager_OnAllFeaturesReadComplete);
                _Dtm.OnlineDevice.FeatureManager.ReadAll();
                // WaitOne blocks this thread until the event is signalled; IsFeatureSetMatch below
                // depends on the features read here.
                if (_AllFeatureReadEvent != null)
                    _AllFeatureReadEvent.WaitOne();
            }
            // If cancellation is requested during the feature read, the status bar is closed and
            // Start returns without calling OnUploadFinished.
            if (cancelToken.IsCancellationRequested)
            {
                CloseStatusBar();
                return;
            }
            ItemCollection items = new ItemCollection
            {
                new Item("SoftwareRevision")
            };
            ItemValueResultCollection results = null;
            DiagnosticInfoCollection revisionDiagResults = null;
            OperationContext context = new OperationContext
            {
                OperationMode = OperationMode.Online,
                Priority = Priorities.Normal
            };
            if (StatusCode.IsError(_Dtm.Read(context, items, ref results, ref revisionDiagResults)))
            {
                _Log.Error("ZendazoUploadManager :: Start : Error occurred on reading the software revision parameter");
                // A failed revision read ends Start here, before any group is uploaded.
                CloseStatusBar();
                _Dtm.OnUploadFinished(_InvokeId, false);
                return;
            }
            foreach (var result in results)
            {
                if (result.Value != null)
                {
                    int value;
                    // Only an integer revision is kept, and the last one wins;
                    // the print manager writes the same static.
                    if (int.TryParse(result.Value.ToString(), out value))
                        DTM4000DeviceFinder._SoftwareRevision = value;
                }
            }
            foreach (var uploadItems in uploadItemsOrderMap)
            {
                // Null groups are skipped without being counted in numItem.
                if (uploadItems == null)
                {
                    _Log.Error("ZendazoUploadManager :: Start : uploadItems doesn't exist in the FDA Configuration");
                    continue;
                }
                if (cancelToken.IsCancellationRequested)
                    break;
                // Losing the online connection stops the loop and marks the upload as failed.
                if (Dtm.ConnectionStatus != CommunicationStatus.Online)
                {
                    isError = true;
                    break;
                }
                var localizedString = new StringBuilder();
                localizedString.Append("Uploading ");
                var combinedItemsToRead = new ItemCollection();
                foreach (var uploadItemName in uploadItems)
                {
                    if (string.IsNullOrEmpty(uploadItemName))
                    {
                        _Log.Error("ZendazoUploadManager :: Start : uploadItemName doesn't contain item to Upload, uploadItemName Pointer is NULL");
                        continue;
                    }
                    VariableDefinition uploadItemDef = _Dtm.GetVariableDefinition(uploadItemName);
                    if (uploadItemDef == null)
                    {
                        _Log.Error("ZendazoUploadManager :: Start : Failed to get VariableDefinition, uploadItemDef Pointer is NULL");
                        continue;
                    }
                    if (string.IsNullOrEmpty(uploadItemDef.IncludeIf) == false)
                    {
                        // A name whose IncludeIf does not match is not read, while the other
                        // names of the group are still read.
                        if (!_Dtm.OnlineDevice.IsFeatureSetMatch(uploadItemDef.IncludeIf))
                            continue;
                    }
                    localizedString.Append(GetLocalizedString(uploadItemDef.Label));
                    combinedItemsToRead.Add(new Item(uploadItemDef.Name));
                    // Progress is based on the groups finished before this one. For example, with
                    // 5 groups, numItem is 2 during the third group and the bar shows 40.
                    percentComplete = (short)(((float)numItem / (float)_NoOfItems) * 100);
                    DisplayStatusBar(percentComplete, localizedString.ToString());
                    // For groups with more than one name, the text is reset to "Uploading " so
                    // each label is shown on its own instead of being appended.
                    if (uploadItems.Count > 1)
                        localizedString.Replace(localizedString.ToString(), "Uploading ");
                }
                ItemValueResultCollection valueResults = null;
                DiagnosticInfoCollection diagResults = null;
                var readContext = new OperationContext
                {
                    OperationMode = OperationMode.Online,
                    Priority = Priorities.Normal
                };
                // All names collected for the group are read in one online request.
                if (StatusCode.IsGood(_Dtm.Read(readContext, combinedItemsToRead, ref valueResults, ref diagResults)))
                {
                    // The results are copied into plain name and value pairs, with null entries
                    // dropped, to serve as input for Write.
                    var valueResultsEdited = new ItemValueCollection();
                    foreach (ItemValueResult valueResult in valueResults)
                    {
                        if (valueResult == null)
                            continue;
                        ItemValue valueResultEdited = new ItemValue()
                        {
                            Name = valueResult.Name,
                            Value = valueResult.Value
                        };
                        valueResultsEdited.Add(valueResultEdited);
                    }

                    ItemResultCollection writeResults = null;
                    // The write uses a default OperationContext, while the read above set Online
                    // mode; a failed write is only logged and does not set isError.
                    if (StatusCode.IsError(_Dtm.Write(new OperationContext(), valueResultsEdited, ref writeResults, ref diagResults)))
                    {
                        StringBuilder builder = new StringBuilder("Write Offline failed for the below Item(s)." + Environment.NewLine);
                        foreach (ItemResult writeResultTmp in writeResults)
                        {
                            VariableDefinition varDef = _Dtm.GetVariableDefinition(writeResultTmp.Name);
                            builder.AppendLine(GetLocalizedString(varDef.Label));
                        }
                        _Log.Error(string.Format("ZendazoUploadManager :: Start : {0}", builder.ToString()));
                    }
                }
                else
                {
                    // A failed read is reported to the frame with the label of each item and marks
                    // the upload as failed, but the loop goes on with the next group.
                    StringBuilder builder = new StringBuilder("Read failed for the below Item(s)." + Environment.NewLine);
                    if (valueResults != null)
                    foreach (ItemValue valueResult in valueResults)
                    {
                        if (valueResult == null)
                            continue;
                        VariableDefinition varDef = _Dtm.GetVariableDefinition(valueResult.Name);
                        builder.AppendLine(GetLocalizedString(varDef.Label));
                    }
                    _Dtm.ReportErrorToFrame(builder.ToString());
                    isError = true;
                }
                // numItem counts every group that reached the read, whether the read succeeded or
                // not.
                numItem++;
            }
            CloseStatusBar();
            // After cancellation, OnUploadFinished is not called.
            if (!cancelToken.IsCancellationRequested)
            {
                bool result = true;
                // The result is false when no group reached the read or when any error was
                // flagged. For example, three groups read with one failed read gives false.
                if (numItem <= 0)
                {
                    _Dtm.ReportErrorToFrame("ZendazoUploadManager :: Start : No items to upload, data exchange impossible!!!");
                    result = false;
                }
                else if (isError)
                {
                    result = false;
                }
                _Dtm.OnUploadFinished(_InvokeId, result);
            }
        }

        #endregion Public methods
    }
}
