/*
 * Formatter that scales an integer value by a fixed factor and returns the product as text,
 * passing any other input through as its plain string.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Formatters;
using SOLRELIO.Util;
using SOLRELIO.Device;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// This Formatter will be used to convert an integer value to 
    /// retry time value in seconds.
    /// </summary>
    public class RetryTimeFormatter:FormatterBase
    {
        public RetryTimeFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
             
        }

        /// <summary>
        /// Has nothing to load, so it marks itself initialized and raises the initialized
        /// notification straight away.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        public override string Format(object value, string formatString)
        {
            string retVal = string.Empty;
            if (value == null)
            {
                _Log.Error("RetryTimeFormatter::Format: Failed to format.value is Null",LogType.Application);
                return retVal;
            }
            retVal = value.ToString();
            // The content of the format string is not used; it only has to be non-empty for
            // scaling to happen, otherwise the value's plain text is returned.
            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Debug("RetryTimeFormatter::Format: Failed to format.FormatString is Empty, Returning a String without Formatting",LogType.Application);
                return retVal;
            }
            Int32 result = -1;
            if (!Int32.TryParse(retVal, out result))
            {
                _Log.Error(string.Format("RetryTimeFormatter::Format: Failed to format. Value {0} is not able to convert to integer type", retVal),LogType.Application);
                return retVal;
            }

            // The product is formatted with the current culture: 32000 gives "1", and 64 gives
            // "0.002" or "0,002" depending on the decimal separator.
            retVal = (result * 3.125e-05).ToString();
            return retVal;
        }
    }
}
