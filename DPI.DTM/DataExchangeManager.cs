using System;
using System.Collections.Generic;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// What upload and download share: the DTM, the invocation id the frame gets the finished
    /// event with, the wait for the device's features, the progress shown by the frame, and the
    /// copy of item groups from one side (dataset or device) to the other.
    /// </summary>
    public abstract class DataExchangeManager : IDisposable
    {
        #region Members
        protected ILogger _Log;
        protected DeviceDTMBase _Dtm;
        protected string _InvokeId = string.Empty;
        protected int _NoOfItems;
        protected CancellationToken _CancelToken;

        /// <summary>
        /// Set when the device's feature manager has read all features.
        /// </summary>
        protected ManualResetEvent _AllFeatureReadEvent;
        #endregion

        protected DataExchangeManager(ILogger logger)
        {
            _Log = logger;
        }

        #region Properties
        public DeviceDTMBase Dtm
        {
            get { return _Dtm; }
            set { _Dtm = value; }
        }

        public string InvokeID
        {
            get { return _InvokeId; }
            set { _InvokeId = value; }
        }

        public string SystemTag { get; set; }
        #endregion

        #region Methods
        public abstract void Start(CancellationToken cancelToken);

        public virtual bool Initialize(CancellationToken cancelToken)
        {
            if (_Dtm == null || cancelToken == null)
            {
                _Log.Error("DataExchangeManager :: Initialize : No DTM or cancellation token", LogType.FILE);
                return false;
            }
            _CancelToken = cancelToken;
            _AllFeatureReadEvent = new ManualResetEvent(false);
            return true;
        }

        protected void FeatureManager_OnAllFeaturesReadComplete()
        {
            if (_AllFeatureReadEvent != null)
            {
                _AllFeatureReadEvent.Set();
            }
        }

        /// <summary>
        /// Has the device read all its features and waits until it has (the items' includeIf
        /// conditions need them).
        /// </summary>
        protected void ReadAllFeatures()
        {
            if (_Dtm.OnlineDevice == null || _Dtm.OnlineDevice.FeatureManager == null)
            {
                return;
            }
            _AllFeatureReadEvent.Reset();
            _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete += FeatureManager_OnAllFeaturesReadComplete;
            _Dtm.OnlineDevice.FeatureManager.ReadAll();
            _AllFeatureReadEvent.WaitOne();
            _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete -= FeatureManager_OnAllFeaturesReadComplete;
        }

        /// <summary>
        /// Copies each group of items that applies to the device's features: one read in readMode,
        /// one write in writeMode. Stops when cancelled or when the connection is lost. False when
        /// there was nothing to copy, the connection was lost or a read or write failed.
        /// </summary>
        protected bool Exchange(List<List<string>> itemGroups, OperationMode readMode, OperationMode writeMode, string title)
        {
            _NoOfItems = itemGroups.Count;
            bool success = _NoOfItems > 0;
            int groupCount = 0;
            InitializeStatusBar();
            foreach (List<string> itemGroup in itemGroups)
            {
                if (_CancelToken.IsCancellationRequested)
                {
                    break;
                }
                if (_Dtm.ConnectionStatus != CommunicationStatus.Connected)
                {
                    success = false;
                    break;
                }
                DisplayStatusBar((short)(groupCount++ * 100 / _NoOfItems), title);

                ItemCollection items = new ItemCollection();
                foreach (string itemName in itemGroup)
                {
                    VariableDefinition definition = string.IsNullOrEmpty(itemName) ? null : _Dtm.GetVariableDefinition(itemName);
                    if (definition != null && (string.IsNullOrEmpty(definition.IncludeIf) || _Dtm.OnlineDevice.IsFeatureSetMatch(definition.IncludeIf)))
                    {
                        items.Add(new Item(itemName));
                    }
                }
                if (items.Count == 0)
                {
                    continue;
                }

                ItemValueResultCollection values = null;
                DiagnosticInfoCollection diagnostics = null;
                if (StatusCode.IsError(_Dtm.Read(new OperationContext { OperationMode = readMode }, items, ref values, ref diagnostics)))
                {
                    _Log.Error(string.Format("DataExchangeManager :: Exchange : Failed to read {0}", string.Join(", ", itemGroup)), LogType.FILE);
                    success = false;
                    continue;
                }

                ItemValueCollection valuesToWrite = new ItemValueCollection();
                foreach (ItemValueResult value in values)
                {
                    if (value != null && value.Value != null)
                    {
                        valuesToWrite.Add(new ItemValue { Name = value.Name, Value = value.Value });
                    }
                }
                ItemResultCollection results = null;
                if (valuesToWrite.Count > 0 && StatusCode.IsError(_Dtm.Write(new OperationContext { OperationMode = writeMode }, valuesToWrite, ref results, ref diagnostics)))
                {
                    _Log.Error(string.Format("DataExchangeManager :: Exchange : Failed to write {0}", string.Join(", ", itemGroup)), LogType.FILE);
                    success = false;
                }
            }
            CloseStatusBar();
            return success;
        }

        protected void InitializeStatusBar()
        {
            _Dtm.ShowProgress(string.Empty, 0, true);
        }

        protected void DisplayStatusBar(short percentComplete, string text)
        {
            _Dtm.ShowProgress(text, percentComplete, true);
        }

        protected void CloseStatusBar()
        {
            _Dtm.ShowProgress(string.Empty, 100, false);
        }

        protected string GetLocalizedString(string key)
        {
            return _Dtm.GetLocalizedString(key);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _AllFeatureReadEvent != null)
            {
                _AllFeatureReadEvent.Close();
                _AllFeatureReadEvent = null;
            }
        }
        #endregion
    }
}
