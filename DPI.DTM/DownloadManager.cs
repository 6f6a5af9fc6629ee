using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// Download: writes the dataset's values to the device, group by group in the order of the
    /// device's write commands, and tells the frame when it has finished.
    /// </summary>
    public class DownloadManager : DataExchangeManager
    {
        public DownloadManager(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The download items grouped by the command that writes them.
        /// </summary>
        public List<List<string>> GetDownloadItemsOrderMap()
        {
            return _Dtm.OnlineDevice.DataSource.GetDownloadItemsInChronologicalOrder();
        }

        /// <summary>
        /// A download needs a connected device.
        /// </summary>
        public virtual bool CanDownload()
        {
            return _Dtm != null && _Dtm.OnlineDevice != null && _Dtm.ConnectionStatus == CommunicationStatus.Connected;
        }

        /// <summary>
        /// Runs the whole download on the calling thread; after a cancellation the frame is not
        /// told.
        /// </summary>
        public override void Start(CancellationToken cancelToken)
        {
            if (!Initialize(cancelToken))
            {
                Dispose();
                return;
            }
            if (!CanDownload())
            {
                _Dtm.OnDownloadFinished(_InvokeId, false);
                Dispose();
                return;
            }
            ReadAllFeatures();
            bool success = Exchange(GetDownloadItemsOrderMap(), OperationMode.Offline, OperationMode.Synchronous, "Downloading");
            if (!cancelToken.IsCancellationRequested)
            {
                _Dtm.OnDownloadFinished(_InvokeId, success);
            }
            Dispose();
        }
    }
}
