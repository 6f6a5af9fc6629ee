/*
 * Formats a device value as text with a decimal count chosen by the connected device's software
 * revision, using one static pattern shared by all instances. InitializeFormatter and every Format
 * call reload that pattern from DTM4000.DTM4000DeviceFinder._SoftwareRevision. Format parses the
 * value's text as a float, rounds it to five decimals and applies the pattern. A null value gives
 * an empty string, and text that cannot be parsed is returned as it is.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Formatters;
using SOLRELIO.Util;
using SOLRELIO.Client;


namespace Device4000BL
{
    /// <summary>
    /// Represent SpecificPrecisionFormatter Class.
    /// </summary>
    public class SpecificPrecisionFormatter : FormatterBase
    {
        #region Variable

        /// <summary>
        /// String Format Fields
        /// </summary>
        private static string _StringFormat;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or Sets StringFormat.
        /// </summary>
        public static string StringFormat
        {
            // The field starts as null, unlike in ConditionPrecisionFormatter, so this returns
            // null until the first initialize or format call.
            get { return _StringFormat; }
            // A value set here is overwritten by the next InitializeFormatter or Format call.
            set { _StringFormat = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SpecificPrecisionFormatter class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The formatter definition.</param>
        /// <param name="logger">The logger.</param>
        public SpecificPrecisionFormatter(IDeviceBase device,
            FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Implements InitializeFormatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            // The pattern must be loaded before the initialized flag is set and the event is
            // raised.
            ReadFormatterValues();
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Read Formatter Values.
        /// </summary>

        private void ReadFormatterValues()
        {
            // Revisions 40 and 45 show three decimals, while revision 50 and any unknown revision
            // show one.
            switch (DTM4000.DTM4000DeviceFinder._SoftwareRevision)
            {
                case SoftwareRevision.HART4000Device:
                    _StringFormat = "{0:0.000}";
                    break;
                case SoftwareRevision.HART4000TTDevice:
                    _StringFormat = "{0:0.000}";
                    break;
                case SoftwareRevision.HART4000DPDevice:
                    _StringFormat = "{0:0.0}";
                    break;
                default :
                    _StringFormat = "{0:0.0}";
                    break;
            }
        }

        /// <summary>
        /// Format the Given Object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>A string.</returns>
        public override string Format(object value, string formatString)
        {
            string valueAfterFormat = string.Empty;

            // The pattern is reloaded on each call so the output follows the current revision. The
            // caller's formatString is then discarded.
            ReadFormatterValues();
            formatString = _StringFormat;

            if (value == null)
            {
                _Log.Error("SpecificPrecisionFormatter :: Format : Failed to format as value is null", LogType.FILE);
                return valueAfterFormat;
            }

            valueAfterFormat = value.ToString();

            if (string.IsNullOrEmpty(_StringFormat))
            {
                _Log.Error("SpecificPrecisionFormatter :: Format : _String format is null", LogType.FILE);
                return valueAfterFormat;
            }
            float returnValue = 0.0F;
            // The value is parsed with the current culture. Text that fails to parse is logged and
            // returned unchanged.
            if (!float.TryParse(valueAfterFormat, out returnValue))
            {
                _Log.Error(string.Format("SpecificPrecisionFormatter :: Format : Failed to format. Value {0} is not able to convert to float type", valueAfterFormat), LogType.FILE);
                return valueAfterFormat;
            }
            // Rounding the widened double to five decimals removes float noise before formatting.
            // For example, 3.14159 gives "3.1" under revision 50 and "3.142" under revision 40.
            return string.Format(formatString, (Math.Round(Convert.ToDouble(returnValue), 5)));
        }

        #endregion
    }
}
