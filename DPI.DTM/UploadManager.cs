using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// Upload: copies the device's values into the dataset, group by group in the order of the
    /// device's read commands, and tells the frame when it has finished.
    /// </summary>
    public class UploadManager : DataExchangeManager
    {
        public UploadManager(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The upload items grouped by the command that reads them.
        /// </summary>
        public List<List<string>> GeUploadItemsOrderMap()
        {
            return _Dtm.OnlineDevice.DataSource.GetUploadItemsInChronologicalOrder();
        }

        /// <summary>
        /// Runs the whole upload on the calling thread; after a cancellation the frame is not told.
        /// </summary>
        public override void Start(CancellationToken cancelToken)
        {
            if (!Initialize(cancelToken))
            {
                Dispose();
                return;
            }
            ReadAllFeatures();
            bool success = Exchange(GeUploadItemsOrderMap(), OperationMode.Online, OperationMode.Offline, "Uploading");
            if (!cancelToken.IsCancellationRequested)
            {
                _Dtm.OnUploadFinished(_InvokeId, success);
            }
            Dispose();
        }
    }
}
