/*
 * Turns a numeric value into display text under a format string, switching to exponent notation
 * for very small or very long numbers. The public Format parses the value as a double and takes
 * its round-trip text. It then picks one of three paths from how the current culture writes the
 * number and how many characters its integer part has. The private overload, with GetPrecision and
 * Truncate, instead cuts a double to the number of decimals the format string shows.
 * InitializeFormatter only marks the formatter ready and raises the base class notification.
 */
using System;
using System.Linq;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Fomatter to format the value into numberic type.
    /// </summary>
    public class FloatFormatter : FormatterBase
    {
        /// <summary>
        ///  Constructor with parameter
        /// </summary>
        /// <param name="device">DPI_Element Object</param>
        /// <param name="definition">Configuration Definition for the DPI_Element</param>
        /// <param name="logger">The Logger Object</param>
        public FloatFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger): 
            base(device, definition, logger)
        {
        }

        #region FormatterBase Overrides

        /// <summary>
        /// Initializes Precision formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the given value to the value with given format string and returns string type.
        /// If format fails returns string type value.
        /// </summary>
        /// <param name="value">Object type value.</param>
        /// <param name="formatString">Format string used for formatting.</param>
        /// <returns>Formatted value as string type.</returns>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;
            int valueLength = 0;
            double doublevalue = 0.0;

            // Null, or a value whose text is empty, yields an empty string; text that does not
            // parse as a number comes back unchanged.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                _Log.Error("FloatFormatter::Format: Failed to format.value is Null", LogType.Application);
                return formattedValue;
            }

            double truncatedValue=0.0;
           
            // Parsing uses the current culture, so separators in the value's text must match it.
            if (!double.TryParse(value.ToString(), out truncatedValue))
            {
                _Log.Error("FloatFormatter::Format: Failed to format.Unable to convert object value to double", LogType.Application);
                return value.ToString();
            }

            // The "R" round-trip form keeps every digit the double holds; with no format string,
            // this text is the result.
            formattedValue = truncatedValue.ToString("R");

            if (string.IsNullOrEmpty(formattedValue))
            {
                _Log.Debug("FloatFormatter::Format: Failed to format. Formatted Value is empty, Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }
            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Debug("FloatFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }
           
            if (!double.TryParse(formattedValue, out doublevalue))
            {
                _Log.Error(string.Format("FloatFormatter::Format: Failed to format. Value {0} is not able to convert to double type",
                    formattedValue), LogType.Application);
                return formattedValue;
            }

            // The invariant text uses "." as the decimal separator, so for plain text result[0] is
            // the integer part and result[1], when present, the fraction. valueLength counts the
            // characters of result[0], a minus sign included.
            string[] result = doublevalue.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');

            valueLength = int.Parse(result[0].Count().ToString());
            int precision;
            // Default double text switches to E notation for very small or very large magnitudes,
            // and ToLower makes the test case-insensitive. Inside the fixed range tested below,
            // the value is rounded to five decimals and passed through the format string;
            // otherwise it is written in exponent form with five digits after the point.
            if ((doublevalue.ToString().ToLower().Contains("e")))
            {
                if (doublevalue >= 0.000009999999747378752d && doublevalue <= 0.00009000000136438757d)
                {
                    formattedValue = string.Format("{0:" + formatString + "}", Math.Round(doublevalue, 5));
                }
                else
                {
                    formattedValue = doublevalue.ToString("e5");
                }
            }
            else if ((!doublevalue.ToString().ToLower().Contains("e")) && ((valueLength > 11) && (valueLength < 16)))
            {
                formattedValue = doublevalue.ToString("e5");
            }
            else
            {
                // Otherwise the value is rounded to its own fraction length, capped at 15, or 5
                // when there is no fraction, before the format string applies. 3.14159 with "0.00"
                // splits into "3" and "14159", rounds at 5 decimals to 3.14159 and prints "3.14".
                precision = result.Count() > 1 ? Math.Min(result[1].Length, 15) : 5;
                formattedValue = string.Format("{0:" + formatString + "}", Math.Round(doublevalue, precision));
            }

            return formattedValue; 
        }
     
        /// <summary>
        /// Format the given value from double to string type.
        /// </summary>
        /// <param name="value">Double type value.</param>
        /// <param name="formatString">Format string.</param>
        /// <returns>Formatted value as string.</returns>
        private string Format(double value, string formatString)
        {
            // This overload truncates rather than rounds: the value is cut to as many decimals as
            // the format string shows, and only then formatted.
            string formattedValue = value.ToString();

            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Error("FloatFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }

            int precision = GetPrecision(formatString);
            if (precision == -1)
            {
                _Log.Error("FloatFormatter::Format: Failed to get Precision. Precision value is not valid", LogType.Application);
                return formattedValue;
            }

            double truncatedValue = Truncate(value, precision);
            if (truncatedValue < 0)
            {
                _Log.Error("FloatFormatter::Format: Failed to truncate value and precision. Truncated Value is not valid", LogType.Application);
                return formattedValue;
            }

            formattedValue = string.Format("{0:" + formatString + "}", truncatedValue);
            if (string.IsNullOrEmpty(formattedValue))
            {
                _Log.Error("FloatFormatter::Format: Failed to format.Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }

            return formattedValue; 
        }

        #endregion FormatterBase Overrides

        #region Logic
        /// <summary>
        /// Gets the precision count from the string.
        /// </summary>
        /// <param name="formatString"></param>
        /// <returns>Precision count as integer value, Error flag is -1</returns>
        private int GetPrecision(string formatString)
        {
            int decimalCount = 0;

            if (string.IsNullOrEmpty(formatString)) 
            {
                _Log.Debug(string.Format("FloatFormatter::GetPrecision: Failed to get Precision for {0}, Format String is null or Empty", formatString), LogType.Application);
                return decimalCount;
            }

            // A format string with no "." yields 0 decimals, as does an empty one.
            if (!formatString.Contains('.'))
            {
                _Log.Error(string.Format("FloatFormatter::GetPrecision: Failed to get Precision for {0}, Returning Zero", formatString), LogType.Application);
                return decimalCount; 
            }

            // Every character after the first "." counts as a decimal place: "0.000" gives 3 and
            // "#,##0.00" gives 2.
            formatString = formatString.Trim();
            int position = formatString.IndexOf('.');
            formatString = formatString.Substring(position + 1, (formatString.Length) -(position + 1));
            decimalCount = formatString.Length;
            return decimalCount;
        }

        /// <summary>
        /// Truncates the value as given precision and returns double type.
        /// </summary>
        /// <param name="value">Value to be truncate.</param>
        /// <param name="precision">Precision flag.</param>
        /// <returns>Truncated value with precision as double.</returns>
        private double Truncate(double value, int precision)
        {
            // Negative values are refused and yield 0.
            if (value < 0 || precision == -1)
            {
                _Log.Error("FloatFormatter::Format: Failed to truncate value and precision. truncated Value and precision is not valid", LogType.Application);
                return 0;
            }
            double truncatedValue = value;
            // Scaling by ten to the precision, truncating and scaling back drops the extra digits:
            // 2.789 at precision 2 becomes 278.9, then 278, then 2.78.
            double power = Math.Pow(10, precision);
            double temp = Math.Truncate(value * power);
            truncatedValue = temp / power;
            return truncatedValue;
        }

        #endregion Logic

    }
}
