using System;

namespace SOLRELIO.Core
{
    /// <summary>
    /// This Enumeration specifies the logical input/output value status. These are 
    /// not Machine controller  Input/Output.
    /// </summary>
    [Flags]
    public enum IOStatus
    {
        Error = 0,      //The parameter value is not displayed and cannot be changed.
        Warning,        //The parameter cannot be changed.
        Good,           //The parameter value is displayed.
        Edit,           //The parameter value can be displayed and changed.
        Onload,         //The parameter value has not been read from the device
        OnDynamicRead,        //The parameter value is being read from the device
        Virgin,
        Online,
        Dynamic,
        Write,
        Disable,
        None,
        Initial,
        Hot,
        Valid,
        Complete,
        InProgress,
        UNKNOWN,
        ReadError,
        DisconnectWarning,
        Unsafe,
        OK,
        SafeLastValue,
        Uninitialized,
        Enabled,
        Written,
        NotWrittenToHardware,
        NotWritten,
        Initializing,
        IDLE,
        GOOD = Good,
        WARNING = Warning,
        DYNAMIC = Dynamic,
        DynamicRead = OnDynamicRead,
        UserEdit = Edit
    }
}
