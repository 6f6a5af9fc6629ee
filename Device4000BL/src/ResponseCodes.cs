namespace Device4000BL
{
    /// <summary>
    /// Represents all response codes used in this command execution
    /// Defines all constants and values which are used to compare
    /// </summary>
    public class ResponseCodes
    {
        /// <summary>
        /// This constant use for checking command executed success 
        /// </summary>
        public const int SUCCESS = 0;
        /// <summary>
        /// This constant for checking the device return value is too high
        /// </summary>
        public const int VALUE_WAS_TOO_HIGH = 3;
        /// <summary>
        /// This constant for checking the device return value is too low
        /// </summary>
        public const int VALUE_WAS_TOO_LOW = 4;
        /// <summary>
        /// This constant for checking the command executed success with some warning
        /// </summary>
        public const int TOO_FEW_BYTES_RECEIVED = 5;
        /// <summary>
        /// This constant for checking the device return value value is invalid
        /// </summary>
        public const int TRANSMITTER_SPECIFIC_COMMAND_ERROR = 6;
        /// <summary>
        /// This constant for checking the device condition 
        /// </summary>
        public const int IN_WRITE_PROTECT_MODE = 7;
        /// <summary>
        /// This constant for checking the device condition whether it is in multidrop mode or not
        /// </summary>
        public const int IN_MULTIDROP_MODE = 11;
        /// <summary>
        /// This constant for checking command execution restriction state of the device
        /// </summary>
        public const int ACCESS_RESTRICTED = 16;
        /// <summary>
        /// This constant for checking device is busy or not
        /// </summary>
        public const int BUSY = 32;
        /// <summary>
        /// This constant for checking process unpacked success
        /// </summary>
        public const int UNPACKFAILED = 5100;

    }
}
