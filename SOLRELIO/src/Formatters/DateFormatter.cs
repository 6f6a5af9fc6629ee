/*
 * Formats a value as a date: its string form is parsed as a DateTime and rendered with the
 * caller's format string, falling back to the unformatted string.
 */
using System; 
using System.Globalization;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Formatters
{
    public class DateFormatter:FormatterBase
    {
        public DateFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        public override void InitializeFormatter()
        {
            // Needs no setup, so it marks itself initialized and raises the notification straight
            // away.
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        public override string Format(object value, string formatString)
        {
            String formattedString = String.Empty;

            if (value == null)
            {
                _Log.Error("DateFormatter::Format: Failed to format.value is Null",LogType.Application);
                return formattedString;
            }

            // Every result starts from this text, so even a DateTime value is reparsed from its
            // string form under the current culture.
            formattedString = value.ToString();

            if (String.IsNullOrEmpty(formatString))
            {
                _Log.Debug("DateFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting",LogType.Application);
                return formattedString;
            }

            DateTime dateTimeVal;
            // When parsing fails the plain string is returned instead of an error; a null value
            // gives the empty string.
            bool successful = DateTime.TryParse(formattedString, out dateTimeVal);

            if (successful)
            {
                String shortDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                formattedString = dateTimeVal.ToString(formatString);
            }
            else
            {
                _Log.Error(String.Format("DateFormatter::Format: Failed to format. Value {0} is not able to convert to DateTime type",formattedString),LogType.Application);
                return formattedString;
            }

            return formattedString;
        }
    }
}
