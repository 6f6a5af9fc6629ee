/*
 * Named integer response codes. Zero means success, and the other values identify rejection or
 * device-state conditions such as a value too high or too low, too few bytes, write protection,
 * multidrop mode, restricted access or busy.
 */
namespace Device2000BL
    {
        public class ResponseCodes
        {
            #region Constants
            public const int SUCCESS = 0;
            public const int VALUE_WAS_TOO_HIGH = 3;
            public const int VALUE_WAS_TOO_LOW = 4;
            public const int TOO_FEW_BYTES_RECEIVED = 5;
            public const int TRANSMITTER_SPECIFIC_COMMAND_ERROR = 6;
            public const int IN_WRITE_PROTECT_MODE = 7;
            public const int IN_MULTIDROP_MODE = 11;
            public const int ACCESS_RESTRICTED = 16;
            public const int BUSY = 32;
            #endregion
        }
}
