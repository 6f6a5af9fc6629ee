/*
 * Formats a value as uppercase hexadecimal with a 0x prefix.
 */
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Formatters
{
    public class HexaFormatter : FormatterBase
    {


        public HexaFormatter(IDeviceBase device, Common.FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {

        }

        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();

        }

        /// <summary>
        /// formatString is not used, so 255 always gives "0xFF"; a null value is logged and yields
        /// an empty string.
        /// </summary>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;
            if (value == null)
            {
                _Log.Error("HexaFormatter::Format: Failed to format.value is Null", LogType.Application);
                return formattedValue;
            }
            formattedValue = string.Format("0x{0:X}",value );
            return formattedValue;
        }
    }
}
