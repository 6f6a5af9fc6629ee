/*
 * Checks a value by the length of its string form against the minimum and maximum lengths taken
 * from a length validator definition.
 */
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Core;

namespace SOLRELIO.Validators
{
    public class StringLengthValidator : Validator
    {
        LengthValidatorDefinition _LengthValidatorDefn;

        public StringLengthValidator(IClientDevice device, ILogger logger)
            : base(device, logger)
        {
        }

        public override SOLRELIO.Common.ValidatorDefinition Definition
        {
            set
            {
                // A definition that is not a LengthValidatorDefinition leaves the stored
                // definition null.
                _LengthValidatorDefn = value as LengthValidatorDefinition;
            }
        }

        public override void InitializeValidator()
        {
            _IsInitialized = true;
            OnValidatorInitialized(true);
        }

        public override bool isValid(object value)
        {
            bool result = false;
            if (value == null)
            {
                _Log.Error("StringLengthValidator::isValid: Failed to validate. value is Null", LogType.Application);
                return result;
            }
            // The length comes from ToString, so 12345 counts as 5 characters before the range
            // check; a null value is logged and rejected.
            int length = value.ToString().Length;
            result = ValueComparer.IsValueWithInRange(length, _LengthValidatorDefn.minLength, _LengthValidatorDefn.maxLength);
            return result;
        }
    }
}
