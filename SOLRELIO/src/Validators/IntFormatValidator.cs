/*
 * Checks that a value is an integer whose digit count does not exceed the width in the validator
 * definition's format, such as "5d" or "5u".
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Validators
{
    public class IntFormatValidator:Validator
    {
        private FormatValidatorDefinition _FormatValidatorDefn;

        #region override properties

        public override ValidatorDefinition Definition
        {
            // Only a FormatValidatorDefinition is kept; any other definition type leaves the field
            // null.
            set { _FormatValidatorDefn = value as FormatValidatorDefinition; }
        }

        #endregion

        public IntFormatValidator(IClientDevice device, ILogger logger)
            :base(device,logger)
        {
        }

        /// <summary>
        ///this method is called when all other initialization is complete.
        /// </summary>
        /// <remarks>derived classes may override this method to perform there own initialization
        /// and derived class must call this base class method
        /// </remarks> 
        public override void InitializeValidator()
        {
            // Nothing needs loading, so initialization completes immediately and reports success.
            _IsInitialized = true;
            OnValidatorInitialized(true);
        }

        public override bool isValid(object value)
        {
            Boolean retValue = false;

            if (value == null)
            {
                _Log.Error("IntFormatValidator::isValid: Failed to validate. value is Null",LogType.Application);
                return retValue;
            }

            int convertedValue = -1;
            // Text that is not a valid Int32 fails before any length check.
            if (!Int32.TryParse(value.ToString(), out convertedValue))
            {
                _Log.Error(String.Format("IntFormatValidator::isValid: Failed to validate. Value {0} is not able to convert to integer type",value.ToString()),LogType.Application);
                return retValue;
            }

            // Leading signs are removed so they do not count toward the length; "-1234" has length
            // 4.
            String strValue = value.ToString().TrimStart(new char[] { '+', '-' });
            int valueLength = strValue.ToString().Length;

            if (!String.IsNullOrEmpty(_FormatValidatorDefn.format))
            {
                // Strips 'd' and 'u' from both ends of the format, so "4d" becomes "4"; a
                // remainder that is not a number fails validation.
                String trimmedData = _FormatValidatorDefn.format.Trim(new char[] { 'd', 'u' });
                int parsedSize = -1;

                if (!Int32.TryParse(trimmedData, out parsedSize))
                {
                    _Log.Error(String.Format("IntFormatValidator::isValid: Failed to validate. Value {0} is not able to convert to integer type",trimmedData),LogType.Application);
                    return retValue;
                }
                // The length may equal the limit: "-1234" against "4d" passes, "12345" fails. With
                // an empty format this branch is skipped and false is returned.
                retValue = valueLength > parsedSize ? false : true;
            }

            return retValue;
        }
    }
}
