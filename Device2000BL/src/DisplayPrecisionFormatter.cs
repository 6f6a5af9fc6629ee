/*
 * Picks how many decimals to show for a numeric value from two device readings: a pressure unit
 * code and a sensor type code. ReadFormatterValues starts an asynchronous read of both items, and
 * its callback checks the response, parses both codes as integers and picks a composite format
 * string from a switch on sensor type, then on unit. That string lives in a static field, so every
 * instance shares the last one chosen. InitializeFormatter starts one such read. Format starts
 * another on each call, then formats the value with whatever string is stored at that moment, or
 * returns it unchanged when none is set.
 */
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using SOLRELIO.Formatters;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System;

#region Dynamic Precision Formatter
namespace Device2000BL
{
    /// <summary>
    /// Class to format strings to different decimal places for different units
    /// </summary>
    public class DisplayPrecisionFormatter :FormatterBase
    {
        #region Members

        /// <summary>
        /// Backed by the static _StringFormat, so a read that finishes in any instance changes the
        /// format every instance uses. Setting it from outside is overwritten by the next
        /// successful read.
        /// </summary>
        public static string StringFormat
        {
            get { return _StringFormat; }
            set
            {
                _StringFormat = value;
            }
        }

        /// <summary>
        /// Both codes start at -1, which matches no case below. A failed int.TryParse sets its out
        /// argument to 0, which also matches no case.
        /// </summary>
        private int _PressureUnit = -1;
        private int _SensorType = -1;
        /// <summary>
        /// An empty format means unformatted, and Format then returns the value's plain ToString
        /// text.
        /// </summary>
        private static string _StringFormat = string.Empty;
        #endregion

        #region Methods

        /// <summary>
        /// Default CTOR
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public DisplayPrecisionFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Function to initialize the formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            // The read is asynchronous, so _StringFormat may still be empty when the next two
            // lines run.
            ReadFormatterValues();
            // The flag is set without waiting for the read callback, so initialized does not mean
            // a format has been chosen.
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Function to Read Device values
        /// </summary>
        public void ReadFormatterValues()
        {
            // Both items go in one request, so the callback sees the unit and the sensor type from
            // the same response.
            ItemCollection itemsToRead = new ItemCollection();
            Item pressureunitItem = new Item("PressureUnit");
            itemsToRead.Add(pressureunitItem);
            pressureunitItem = new Item("SensorType");
            itemsToRead.Add(pressureunitItem);

            // The BackgroundHigh priority applies to each read, including the one Format starts on
            // every call.
            OperationContext context = new OperationContext() { Priority = SOLRELIO.Core.Priorities.BackgroundHigh };

            // The lambda runs when the device answers. Every check below returns early and leaves
            // _StringFormat as it was, so a failed read keeps the previous precision instead of
            // clearing it.
            _Device.ReadAsync(context, itemsToRead, new DeviceReadCallback((readResponse) =>
            {
                // A null response or result collection is logged as an error and otherwise
                // ignored.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("DisplayPrecisionFormatter : readResponse or readResponse.ResultCollection is Null.");
                    return;
                }

                // Read properties only if the status is good
                if (!StatusCode.IsGood(readResponse.Status))
                {
                    // A status that is not good is logged only at info level, unlike the other
                    // failures here.
                    _Log.Info(string.Format("DisplayPrecisionFormatter : Failed to read , response code is {0}.", readResponse.Status.Code));
                    return;
                }

                // The key must be present and must carry a value; otherwise the ToString call at
                // the parse would fail on a null.
                if (!readResponse.ResultCollection.Contains("PressureUnit") || readResponse.ResultCollection["PressureUnit"].Value == null)
                {
                    _Log.Error("DisplayPrecisionFormatter : readResponse.ResultCollection Pressure Unit is Null.");
                    return;
                }
                if (!readResponse.ResultCollection.Contains("SensorType") || readResponse.ResultCollection["SensorType"].Value == null)
                {
                    _Log.Error("DisplayPrecisionFormatter : readResponse.ResultCollection Sensor Type is Null.");
                    return;
                }

                // The value is parsed from its string form, so any boxed number or numeric text is
                // accepted. Parsing writes straight into the field, even on failure.
                if (!int.TryParse((readResponse.ResultCollection["PressureUnit"].Value).ToString(), out _PressureUnit))
                {
                    _Log.Error("DisplayPrecisionFormatter :: OnNext : Unable to get the value from object {0}");
                    return;
                }
                if (!int.TryParse((readResponse.ResultCollection["SensorType"].Value).ToString(), out _SensorType))
                {
                    _Log.Error("DisplayPrecisionFormatter :: OnNext : Unable to get the value from object {0}");
                    return;
                }

                // The format is cleared only once both codes have parsed. Then any pair that
                // matches no case below leaves it empty, and values pass through unformatted.
                _StringFormat = string.Empty;
                // The lookup goes by sensor type first, then by unit code. For example, sensor
                // type 1 with unit 2 gives "{0:0.00}" (two decimals), while sensor type 3 with
                // unit 2 gives "{0:0.0}".
                switch (_SensorType)
                {
                    #region SensorType = 1
                    // For this sensor type, unit 237 has no case, so it leaves the format empty.
                    // Sensor types 2 and 8 do list unit 237.
                    case 1:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 4:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.000}";
                                break;
                        }
                        break; 
                        #endregion

                    #region SensorType = 2
                    // The table matches sensor type 1 except that unit 237 is added with three
                    // decimals.
                    case 2:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 4:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 237:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.000}";
                                break;
                        }
                        break;
                        #endregion

                    #region SensorType = 3
                    // There is no case for unit 4 here or under sensor types 4, 6 and 9, so unit 4
                    // gives an empty format for them. Unit 240 drops to two decimals.
                    case 3:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 237:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.00}";
                                break;
                        }
                        break; 
                        #endregion

                    #region SensorType = 4
                    // The entries are the same as for sensor type 3, unit by unit.
                    case 4:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 237:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.00}";
                                break;
                        }
                        break;
                        #endregion

                    #region SensorType = 6
                    // The decimals are mostly coarser than for types 3 and 4: units 7, 10 and 14
                    // give two decimals and unit 240 gives one. Unit 237 keeps three.
                    case 6:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 237:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.0}";
                                break;
                        }
                        break;
                        #endregion

                    #region SensorType = 8
                    // Unit 4 is listed again here. Unit 6 gets two decimals, while sensor types 1
                    // and 2 give it three.
                    case 8:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 4:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.00}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 237:
                                _StringFormat = "{0:0.000}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.00}";
                                break;
                        }
                        break;
                        #endregion 

                    #region SensorType = 9
                    // Every listed unit gets one decimal, but unit 4 is still missing and so stays
                    // unformatted.
                    case 9:

                        switch (_PressureUnit)
                        {
                            case 1:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 2:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 5:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 6:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 7:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 8:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 10:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 12:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 14:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 237:
                                _StringFormat = "{0:0.0}";
                                break;
                            case 240:
                                _StringFormat = "{0:0.0}";
                                break;
                        }
                        break; 
                        #endregion
                        // Sensor types outside the listed set, including 5 and 7, leave the format
                        // empty.
                        default:
                        break;
                }
            }));

        }
        /// <summary>
        /// Function to format the value 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formatString"></param>
        /// <returns></returns>
        public override string Format(object value, string formatString)
        {
            // The method returns an empty string only for a null value; every other path returns
            // text.
            string returnString = string.Empty;
            // This starts a fresh asynchronous read on each call. The format used below is
            // whatever _StringFormat holds once this call returns.
            ReadFormatterValues();
            // The caller's formatString is discarded, and only the device-derived format applies.
            formatString = _StringFormat;

            if (value == null)
            {
                _Log.Error("DynamicPrecisionFormatter::Format: Failed to format.value is Null");
                return returnString;
            }
            returnString = value.ToString();

            // With no format chosen, for example before any read has finished or for an unlisted
            // pair, the value's own text is returned as is.
            if (string.IsNullOrEmpty(_StringFormat))
            {
                _Log.Debug("DynamicPrecisionFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting");
                return returnString;
            }
            float ctValue = 0.0f;
            // Text that does not parse as a float, which depends on the current culture, is logged
            // and returned unchanged.
            if (! float.TryParse(returnString, out ctValue))
            {
                _Log.Error(string.Format("DynamicPrecisionFormatter::Format: Failed to format. Value {0} is not able to convert to float type",returnString));
                return returnString;
            }
            // The float is widened to double and rounded to five decimals before formatting. For
            // example, "12.34567" with "{0:0.00}" becomes "12.35", and 3 with "{0:0.000}" becomes
            // "3.000".
            return string.Format(formatString, Math.Round(Convert.ToDouble(ctValue), 5));
        }

        #endregion
    }
}
#endregion
