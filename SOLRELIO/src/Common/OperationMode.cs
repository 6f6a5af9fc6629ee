using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// specifies the mode of operation.
    /// A device can be either Online or Offline
    /// </summary>
    [Flags]
    public enum OperationMode
    {
        Offline = 0,
        Online = 1,
        Cached = 2,
        Synchronous = 4,
        Demand = 8,
        Active = 16,
        RunTime = 32,
        Physical = 64,
        UpdateDeviceValues = 128,
        OFFLINE = Offline,
        OFF = Offline,
        Cache = Cached,
        Sync = Synchronous
    }
}
