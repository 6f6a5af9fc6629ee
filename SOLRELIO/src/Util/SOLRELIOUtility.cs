/*
 * Turns a value into display text. Its text is first parsed as a double and formatted with the
 * caller's format string after rounding to five decimals; failing that, it is parsed as a float
 * and formatted with five fixed decimals. Values whose plain text is exponential get nine-digit
 * exponential text, except in a narrow small-value band. Text that parses as neither is returned
 * unchanged, null gives null, and any exception is logged and the value's own text returned.
 */
using SOLRELIO.Util;
using System;
namespace SOLRELIO.Util
{
    public class SOLRELIOUtility
    {
        /// <summary>
        /// Static and replaced on every call, so concurrent callers share one field and the catch
        /// logs through whichever logger was set last.
        /// </summary>
        private static ILogger _Log;

        public static string FormatFloat(object value, string formatString, ILogger logger)
        {
            _Log = logger;
            try
            {

                // A null formatString throws here, and the catch then returns the value's own
                // text.
                if (value != null && !string.IsNullOrEmpty(formatString.ToString()))
                {
                    string formattedText = string.Empty;
                    //eg string formatString = "0.00000";
                    double dResult;
                    bool isDouble = Double.TryParse(value.ToString(), out dResult);
                    if (isDouble)
                    {
                        // Exponential plain text marks very large or very small numbers. For
                        // example, 0.00005 prints as "5E-05", lies in the band and is formatted
                        // normally, while 0.0000001 ("1E-07") gets nine-digit exponential text.
                        if (dResult.ToString().Contains("e") || dResult.ToString().Contains("E"))
                        {
                            if (dResult >= 0.00001f && dResult <= 0.00009f)
                                return String.Format("{0:" + formatString + "}", Math.Round(dResult, 5));
                            formattedText = dResult.ToString("e9");
                        }
                        else
                            formattedText = String.Format("{0:" + formatString + "}", Math.Round(dResult, 5));
                        return formattedText;
                    }
                }
                // Reached when formatString is empty or the text is not a double. The float path
                // ignores formatString and uses five decimals, so "2.5" gives "2.50000".
                if (value != null)
                {

                    float fResult;
                    bool isFloat = float.TryParse(value.ToString(), out fResult);

                    if (isFloat)
                    {
                        if (fResult.ToString().Contains("e") || fResult.ToString().Contains("E"))
                        {
                            if (fResult >= 0.00001f && fResult <= 0.00009f)
                                return String.Format("{0:0.00000}", Math.Round(Convert.ToDouble(fResult), 5));
                            return fResult.ToString("e9");
                        }
                        else
                            return String.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                    }
                    else
                        return value.ToString();
                }

                return null;
            }
            catch (Exception ex)
            {
                // After logging, control falls through to return the value's own text.
                _Log.Exception("Error while formatting text", ex, LogType.Application);

            }
            if (value != null)
                return value.ToString();
            else
                return null;

        }
    }
}
