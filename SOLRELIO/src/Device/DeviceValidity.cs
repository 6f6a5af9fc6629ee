using System;

namespace SOLRELIO.Device
{
    /// <summary>
    /// This enum represents the validity of the device.
    /// </summary>
    [Flags]
    public enum DeviceValidity
    {
        /// <summary>
        /// Valid Device.
        /// </summary>
        Valid = 0,       

        /// <summary>
        /// DPI Device is invalid.
        /// </summary>
        Invalid,

        Warning,

        VALID = Valid,

        INVALID = Invalid
    }
}
