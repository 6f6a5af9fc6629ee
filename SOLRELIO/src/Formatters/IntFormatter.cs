/*
 * Formats a value as an integer using a .NET numeric format string. A null value gives an empty
 * string, and an empty format string gives the value's plain text. A value that doesn't parse as
 * an int comes back as its own text. Each fallback writes a log entry.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Feature;

namespace SOLRELIO.Formatters
{
    public class IntFormatter : FormatterBase
    {
        public IntFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        
        }
        /// <summary>
        /// There is nothing to prepare, so the formatter marks itself initialized at once and then
        /// calls OnFormatterInitialized.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;
            if (value == null)
            {
                _Log.Error("IntFormatter::Format: Failed to format.value is Null", SOLRELIO.Util.LogType.Application);
                return formattedValue;
            }

            formattedValue = value.ToString();
            if (String.IsNullOrEmpty(formatString))
            {
                formattedValue = string.Format("{0}", value); 
                _Log.Debug("IntFormatter::Format: Failed to format.FormatString is Empty, Returning a String without Formatting", SOLRELIO.Util.LogType.Application);
                return formattedValue;
            }

            int intValue = -1;
            // Parsing goes through the value's text, so both 42 and "42" pass, while "3.5" or
            // "abc" fail and are returned unchanged.
            if(!int.TryParse(value.ToString(), out intValue))
            {
                _Log.Error(String.Format("IntFormatter::Format: Failed to format. Value {0} is not able to convert to integer type",value.ToString()), SOLRELIO.Util.LogType.Application);
                return value.ToString();
            }

            // The format string is spliced into a composite format: 42 with "D4" gives "0042".
            formattedValue = string.Format("{0:" + formatString + "}", intValue);
            return formattedValue;
        }
  
    }
}
