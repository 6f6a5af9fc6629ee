/*
 * Checks a value's text against a character-class pattern chosen by the format name in its
 * FormatValidatorDefinition. The definition must be assigned before isValid is called.
 * Initialization has no work beyond flagging itself ready and notifying listeners.
 */
using System.Text.RegularExpressions;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Validators;
using SOLRELIO.Util;

namespace SOLRELIO.Validators
{
    public class StringFormatValidator : Validator
    {
        FormatValidatorDefinition _FormatValidatorDefn = null;
        public override ValidatorDefinition Definition
        {
            set
            {
                // The as cast leaves the field null when the definition is of any other type.
                _FormatValidatorDefn = value as FormatValidatorDefinition;
            }
        }

        public StringFormatValidator(IClientDevice device, ILogger logger)
            : base(device, logger)
        {
            
        }

        public override void InitializeValidator()
        {
            _IsInitialized = true;
            OnValidatorInitialized(true);
        }

        public override bool isValid(object value)
        {
            bool retVal = false;
            if (value == null)
            {
                _Log.Error("StringFormatValidator::isValid: Failed to validate. value is Null",LogType.Application);
                return retVal;
            }
            string param = value.ToString();

            // Every pattern is anchored and uses *, so an empty string passes every listed format;
            // "" is valid numeric, for example.
            switch (_FormatValidatorDefn.format)
            {
                case "alphanumeric":
                    Regex regxAlpha = new Regex(@"^[a-zA-Z0-9]*$");
                    retVal = regxAlpha.IsMatch(param);
                    break;
                case "numeric":
                    Regex regxNum = new Regex(@"^([0-9]*)$");
                    retVal = regxNum.IsMatch(param);
                    break;
                case "alphabetic":
                    Regex regxAlphaV = new Regex(@"^([a-zA-Z]*)$");
                    retVal = regxAlphaV.IsMatch(param);
                    break;
                // packedascii and ascii share one pattern: ASCII letters, digits, underscore,
                // whitespace, period and any non-word character. Non-ASCII letters such as é still
                // fail.
                case "packedascii":
                    Regex regxAsciiP = new Regex(@"^[a-zA-Z0-9_\s\.\W+]*$");
                    retVal = regxAsciiP.IsMatch(param);
                    break;
                case "ascii":
                    Regex regxAscii = new Regex(@"^[a-zA-Z0-9_\s\.\W+]*$");
                    retVal = regxAscii.IsMatch(param);
                    break;
                case "visible":
                    // The range /-9 covers '/' through '9', so visible accepts ASCII letters,
                    // digits, '/' and '-'.
                    Regex regxVisible = new Regex(@"^[a-zA-Z\/-9\-]*$");
                    retVal = regxVisible.IsMatch(param);    
                    break;
            }
            // A format name not listed above leaves retVal false, so the value is rejected.
            return retVal;
        }
    }
}
