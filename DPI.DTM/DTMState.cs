namespace DPI.DTM
{
    /// <summary>
    /// State of a DTM. One member per meaning; the 2000 UI (Offline/Online), the 4000 UI
    /// (Idle/OnLine) and the FDT names (DTM_STATE_*) are aliases of them. GetDTMData("DtmState")
    /// gives the number.
    /// </summary>
    public enum DTMState
    {
        /// <summary>
        /// Created; no dataset yet.
        /// </summary>
        InitState = 0,

        /// <summary>
        /// Dataset present, no connection to the device.
        /// </summary>
        DisconnectedState = 1,

        /// <summary>
        /// Dataset changed and not saved.
        /// </summary>
        ModifiedState = 2,

        /// <summary>
        /// Connected to a valid device, nothing running.
        /// </summary>
        OnlineNormalState = 3,

        /// <summary>
        /// Connected to a device that answers with warnings.
        /// </summary>
        OnlineDegradedState = 4,

        /// <summary>
        /// Connected, an exchange with the device running (upload, download or a method).
        /// </summary>
        BusyState = 5,

        /// <summary>
        /// Connected to a simulated device.
        /// </summary>
        SimulatedState = 6,

        /// <summary>
        /// Online with the diagnosis, process view or troubleshooting function open.
        /// </summary>
        DTM_STATE_ONLINE_DIAG = 7,
        DTM_STATE_ONLINE_PROCESSVIEW = 8,
        DTM_STATE_ONLINE_TROUBLESHOOT = 9,

        Offline = DisconnectedState,
        DTM_STATE_OFFLINE = DisconnectedState,
        Online = OnlineNormalState,
        Idle = OnlineNormalState,
        DTM_STATE_ONLINE = OnlineNormalState,
        OnLine = BusyState,
        DTM_STATE_ONLINE_RETRIEVEDATA = BusyState,
        DTM_STATE_ONLINE_APPLYDATA = BusyState
    }
}
