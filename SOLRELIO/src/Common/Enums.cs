namespace SOLRELIO.Common.Enums
{
    /// <summary>
    /// Status codes of a write as the device methods name them.
    /// </summary>
    public static class StatusCodes
    {
        public const int Success = FDAStatusCodes.Good;
        public const int WarningConfigChanged = StatusCode.Request_Rejected;
        public const int ErrorDataEntryNotAccepted = StatusCode.Device_Busy;
    }

    /// <summary>
    /// Software revisions of the 4000 series that the tank linearization table depends on.
    /// </summary>
    public static class StdDevRevision
    {
        public const int STD4000_REV4 = 40;
        public const int STD4000_REV5 = 50;
    }
}
