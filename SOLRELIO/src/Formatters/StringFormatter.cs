/*
 * Formats a value as its plain ToString() text and ignores formatString. A null value logs an
 * error and gives an empty string.
 */
namespace SOLRELIO.Formatters
{
    public class StringFormatter : FormatterBase
    {
        public StringFormatter (SOLRELIO.Device.IDeviceBase device, SOLRELIO.Common.FormatterDefinition definition, SOLRELIO.Util.ILogger logger)
        :base (device, definition, logger)
        {
        }

        /// <summary>
        /// No setup is needed, so initialization only sets the flag and raises the initialized
        /// notification.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized ();
        }

        public override string Format (object value, string formatString)
        {
            if (value == null) {
                _Log.Error ("StringFormatter::Format: Failed to format.value is Null", SOLRELIO.Util.LogType.Application);
                return string.Empty;
            }
            return value.ToString ();
        }
    }
}
