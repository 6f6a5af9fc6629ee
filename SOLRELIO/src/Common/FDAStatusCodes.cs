namespace SOLRELIO.Common
{
    /// <summary>
    /// This class defines different status codes that may be returned during the communication operation.
    /// </summary>
    public static class FDAStatusCodes
    {
        /// <summary>
        /// Error codes.
        /// </summary>
        public const int Good = 0;
        public const int Bad = 5100;
        public const int BadCommunicationError = 5101; 
        public const int BadConnectionClosed = 5102;
        public const int BadTypeMismatch = 5103;
        public const int BadConfigurationError = 5104;
        public const int BadCommunicationAbort = 5105;
        public const int BadTimeout = 5106;
        public const int BadUnknownResponse = 5107;
        public const int BadNodeIdInvalid = 5108;      
        public const int BadDataLost = 5109;
        public const int BadWriteNotSupported = 5110;
        public const int BadNotWritable = 5111;
        public const int BadExceptionOccured = 5112;
}
}
