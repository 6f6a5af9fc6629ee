/*
 * Decides whether a value fits a float format such as "5.2", which allows at most five digits
 * before the point and two after. isValid first rejects a null or unparsable value and a missing
 * definition or format. It then matches the raw text against a regex built from the two counts,
 * and finally counts digits in an invariant-culture rendering of the parsed float. Every failure
 * returns false.
 */
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Util;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLRELIO.Validators
{
    public class FloatFormatValidator : SOLRELIO.Validators.Validator
    {
        /// <summary>
        /// Only a FormatValidatorDefinition is kept; any other definition type stores null, which
        /// makes isValid return false.
        /// </summary>
        public override SOLRELIO.Common.ValidatorDefinition Definition {
            set { _FormatValidatorDefn = (value as SOLRELIO.Common.FormatValidatorDefinition); }
        }

        private SOLRELIO.Common.FormatValidatorDefinition _FormatValidatorDefn;

        public FloatFormatValidator (IClientDevice device, ILogger logger)
        : base (device, logger)
        {
        }

        /// <summary>
        /// No setup is needed, so initialization just sets the flag and reports success.
        /// </summary>
        public override void InitializeValidator ()
        {
            _IsInitialized = true;
            OnValidatorInitialized (true);
        }

        public override bool isValid (object value)
        {
            bool retVal = false;
            if (value == null) {
                _Log.Error ("FloatFormatValidator::isValid: Failed to validate. value is Null", SOLRELIO.Util.LogType.Application);
                return retVal;
            }

            // The trimmed text is parsed with the current culture, and text that float.TryParse
            // rejects fails before the format is looked at.
            var valueStr = value.ToString ().Trim ();
            float fValue = 0.0f;
            if (!float.TryParse (valueStr, out fValue)) {
                _Log.Error (string.Format ("FloatFormatValidator::isValid: Failed to validate. Value {0} is not able to convert to float type", valueStr), SOLRELIO.Util.LogType.Application);
                return retVal; 
            }
            
            if (_FormatValidatorDefn == null) {
                _Log.Error (string.Format ("FloatFormatValidator::isValid: Failed to validate. Format Validator Definition is Null for Value {0}", valueStr), SOLRELIO.Util.LogType.Application);
                return retVal; 
            }
           
            if (string.IsNullOrEmpty (_FormatValidatorDefn.format)) {
                _Log.Debug (string.Format ("FloatFormatValidator::isValid: Failed to validate. Float Format is Empty for Value {0}", valueStr), SOLRELIO.Util.LogType.Application);
                return retVal;
            }

            // This pattern renders the float in invariant culture without trailing zeros, so the
            // point is always '.'. A whole number such as 12 gives "12", which becomes "12.0" so
            // the split below always has a right part.
            var formattedStr = fValue.ToString ("0.#############################################", CultureInfo.InvariantCulture);
            if (!formattedStr.Contains ('.')) {
                formattedStr += ".0";
            }

            // Only the first two parts of the split are used. "5.2f" gives left "5" and right "2"
            // once trailing f or F is trimmed, and a format with no '.' is rejected.
            string[] formatOfValidator = _FormatValidatorDefn.format.Split (new char[] { '.' });
            if (formatOfValidator.Length < 2) {
                _Log.Error (string.Format ("FloatFormatValidator::isValid: Failed to validate. Float Format {0} has no decimal part for Value {1}", _FormatValidatorDefn.format, valueStr), SOLRELIO.Util.LogType.Application);
                return retVal;
            }
            string formatOfLeft = formatOfValidator [0];
            string formatOfRight = formatOfValidator [1];
            formatOfRight = formatOfRight.TrimEnd (new char[] { 'f', 'F' });
            

            // The left and right counts go into the pattern's repetition bounds as text, and the
            // regex is matched against the untrimmed value text.
            string strRegexFormat = "^[-+]?[0-9]{0," + formatOfLeft + "}(\\\\.[0-9]{0," + formatOfRight + "}?)|(\\\\.)?$";
            Regex regex = new Regex (strRegexFormat);
            retVal = regex.IsMatch (value.ToString ());
            if (!retVal) {
                _Log.Debug (string.Format ("FloatFormatValidator::isValid: Validation Failed.Value {0} is not matching with Float Expression", valueStr), SOLRELIO.Util.LogType.Application);
                return retVal;
            }

            string[] valueString = formattedStr.Split (new char[] { '.' });
            string valueLeftString = valueString [0];
            string valueRightString = valueString [1];

            int validLength = 0;
            int validRightLength = 0;


            // Both counts must parse as int, so a format such as "x.2" fails here.
            retVal = int.TryParse (formatOfLeft, out validLength);
            if (!retVal) {
                _Log.Error (string.Format ("FloatFormatValidator::isValid: Failed to validate. Paring the value failed for the value{0}", valueStr), SOLRELIO.Util.LogType.Application);
                return retVal;
            }
            retVal = int.TryParse (formatOfRight, out validRightLength);
            if (!retVal) {
                _Log.Error (string.Format ("FloatFormatValidator::isValid: Failed to validate. Paring the value failed for the value{0}", valueStr), SOLRELIO.Util.LogType.Application);
                return retVal;
            }

            // Digits before the point are counted after a leading '-' is removed. With format
            // "3.2", the values 123 and -123 pass this step while 1234 fails. The right part is
            // then held to the right count in the same way.
            retVal = valueLeftString.TrimStart ('-').Count () > validLength ? false : true;
            if (!retVal) {
                return retVal;
            }

            retVal = valueRightString.Count () > validRightLength ? false : true;
            if (!retVal) {
                return retVal;
            }

            return retVal;
        }
    }
}
