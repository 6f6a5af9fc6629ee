using System;
using System.Linq;
using SOLRELIO.Device;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Core;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Override format implementation for the burst trigger update rate.
    /// </summary>
    public class BurstTriggerUpdateRateFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the BurstTriggerUpdateRateFormatter class.
        /// </summary>
        /// <param name="device">Device whose option value is to be formated</param>
        /// <param name="definition">FormatterDefinition as from the configuration</param>
        /// <param name="logger">Logger instance</param>
        public BurstTriggerUpdateRateFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Called when formatter is intialized
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Override format implementation for burst trigger update rate
        /// </summary>
        /// <param name="value">value to format</param>
        /// <param name="formatString">formatString</param>
        /// <returns>formatted string if successful, empty string otherwise</returns>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;
            if (value == null)
            {
                _Log.Error("BurstTriggerUpdateRateFormatter::Format: Failed to format.value is Null", LogType.Application);
                return formattedValue;
            }
            formattedValue = value.ToString();

            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Debug("BurstTriggerUpdateRateFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }

            float floatValue = 0.0f;
            if (!float.TryParse(formattedValue, out floatValue))
            {
                _Log.Error(string.Format("BurstTriggerUpdateRateFormatter::Format: Failed to format. Value {0} is not able to convert to float type", formattedValue), LogType.Application);
                return formattedValue;
            }


            // convert burst trigger update rate into seconds
            floatValue = floatValue / 32.0f * 1.0f / 1000.0f;

            formattedValue = string.Format(formatString, floatValue);
            return formattedValue;
        }
    }
}
