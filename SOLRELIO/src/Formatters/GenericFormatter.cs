/*
 * Fallback formatter that turns any non-null value into its ToString text; initialising only marks
 * it ready and notifies through the base class.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Feature;

namespace SOLRELIO.Formatters
{
    public class GenericFormatter : FormatterBase
    {
        public GenericFormatter(IDeviceBase device,FormatterDefinition definition, ILogger logger)
            : base(device,definition, logger)
        {
       
        }

        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// formatString is ignored; a null value is logged and gives an empty string rather than
        /// throwing.
        /// </summary>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;

            if (value == null)
            {
                _Log.Error("GenericFormatter::Format: Failed to format.value is Null", SOLRELIO.Util.LogType.Application);
                return formattedValue;
            }

            formattedValue = value.ToString();
            return formattedValue;
        }
    }
}
