namespace SOLRELIO.Common
{
    /// <summary>
    /// State of the communication with the device, kept as an integer; 0 is online.
    /// </summary>
    public static class CommunicationStatus
    {
        public const int Connected = 0;
        public const int NoConnection = 1;
        public const int OpAborted = 2;
        public const int Initialising = 3;
        public const int Online = Connected;
        public const int ONLINE = Online;
        public const int OFFLINE = NoConnection;
    }

    /// <summary>
    /// Status codes that tell the quality of an item's result.
    /// </summary>
    public static class QualityBits
    {
        /// <summary>
        /// The item's write has been queued and is not finished yet.
        /// </summary>
        public const int Bad_OperationInProgress = 5101;
    }
}
