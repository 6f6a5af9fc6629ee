using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DPI.DTM.Parsers;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Print;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// Builds the device report of a print definition: reads every print item that applies to the
    /// device's features and puts their text into the documentation document (GetDocumentation).
    /// Subclasses that wait in a dispatcher frame use ExitFrame, which ends the frame once
    /// _IsContinue is cleared.
    /// </summary>
    public class PrintManager : IDeviceReport
    {
        #region Members
        protected ILogger _Log;
        protected DeviceDTMBase _Dtm;
        protected IServerDevice _Device;
        protected DocumentationParser _DocInstanceParser;
        protected PrintDefinition _PrintDefn;
        protected PrintGroup _PrintGroup;
        protected volatile bool _IsContinue;
        protected DispatcherFrame _FeatureFrame;
        protected DispatcherFrame _FormatterFrame;
        #endregion

        public PrintManager(DeviceDTMBase dtm, ILogger logger)
        {
            _Dtm = dtm;
            _Log = logger;
            _Device = dtm == null ? null : dtm.OnlineDevice;
        }

        /// <summary>
        /// Loads the documentation document named templatePath from the package.
        /// </summary>
        public bool Initialize(string templatePath)
        {
            if (_Dtm == null)
            {
                return false;
            }
            _DocInstanceParser = new DocumentationParser(_Dtm, _Log);
            return _DocInstanceParser.LoadFromFile(templatePath);
        }

        public virtual string Build(PrintDefinition printGroup)
        {
            if (_DocInstanceParser == null || printGroup == null || _Device == null)
            {
                _Log.Error("PrintManager :: Build : No print definition, document or device", LogType.FILE);
                return string.Empty;
            }
            _DocInstanceParser.SetHeader(printGroup);
            _PrintDefn = printGroup;
            return GetPrintXml();
        }

        /// <summary>
        /// Reads the device features, then every print item, waiting for each, and builds the
        /// report.
        /// </summary>
        protected virtual string GetPrintXml()
        {
            if (_Device.FeatureManager != null)
            {
                using (ManualResetEvent featuresRead = new ManualResetEvent(false))
                {
                    SOLRELIO.Delegates.AllFeaturesReadCompleteDelegate handler = () => featuresRead.Set();
                    _Device.FeatureManager.AllFeaturesReadComplete += handler;
                    // Read afresh: a value written since the last read may have changed a feature.
                    _Device.FeatureManager.Expire();
                    _Device.FeatureManager.ReadAll();
                    featuresRead.WaitOne();
                    _Device.FeatureManager.AllFeaturesReadComplete -= handler;
                }
            }

            _PrintGroup = new PrintGroup(_PrintDefn, _Dtm, _Log).GetPrintGroup();
            List<IPrintItem> printItems = GetPrintItem(_PrintGroup).Where(item =>
            {
                VariableDefinition definition = _Device.GetVariableDefinition(item.Name);
                return definition != null && (string.IsNullOrEmpty(definition.IncludeIf) || _Device.IsFeatureSetMatch(definition.IncludeIf));
            }).ToList();

            int done = 0;
            foreach (IPrintItem printItem in printItems)
            {
                using (ManualResetEvent itemRead = new ManualResetEvent(false))
                {
                    printItem.Read(status => itemRead.Set());
                    itemRead.WaitOne();
                }
                DisplayStatusBar((short)(++done * 100 / printItems.Count), printItem.Label);
            }
            CloseStatusBar();
            return _DocInstanceParser.BuildReport(_PrintGroup);
        }

        /// <summary>
        /// All print items of the group and its sub-groups.
        /// </summary>
        public IEnumerable<IPrintItem> GetPrintItem(PrintGroup printGroup)
        {
            if (printGroup == null)
            {
                return null;
            }
            return printGroup.Items.Concat(printGroup.Groups.SelectMany(group => GetPrintItem(group)));
        }

        /// <summary>
        /// Dispatcher callback that ends the frame once _IsContinue is false, and otherwise queues
        /// itself again, so that the frame also ends when the completion comes from another thread.
        /// </summary>
        protected object ExitFrame(object frame)
        {
            DispatcherFrame dispatcherFrame = (DispatcherFrame)frame;
            if (!_IsContinue || !dispatcherFrame.Continue)
            {
                dispatcherFrame.Continue = false;
                return null;
            }
            Thread.Sleep(10);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            return null;
        }

        protected void DisplayStatusBar(short percentComplete, string text)
        {
            _Dtm.ShowProgress(text, percentComplete, true);
        }

        protected void CloseStatusBar()
        {
            _Dtm.ShowProgress(string.Empty, 100, false);
        }

        public void Dispose()
        {
            _DocInstanceParser = null;
            _PrintGroup = null;
        }
    }
}
