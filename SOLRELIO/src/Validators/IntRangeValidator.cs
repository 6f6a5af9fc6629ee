using System;
using System.Linq;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Core;

namespace SOLRELIO.Validators
{
    /// <summary>
    /// Validator to check the range in the configuration.
    /// </summary>
    public class IntRangeValidator : Validator
    {
        /// <summary>
        /// The range definition of the validator from the URI configuration.
        /// </summary>
        private RangeValidatorDefinition _RangeValidatorDefn;

        /// <summary>
        /// Sets the range validator definition.
        /// </summary>
        public override ValidatorDefinition Definition
        {
            set
            {
                _RangeValidatorDefn = value as RangeValidatorDefinition;
            }
        }

        /// <summary>
        /// Initializes a new instance of the IntRangeValidator class.
        /// </summary>
        /// <param name="device">device whose feature has to be valided</param>
        /// <param name="logger">Logger instance</param>
        public IntRangeValidator(IClientDevice device, ILogger logger): base(device,logger)
        {
        }
        
        /// <summary>
        /// Initializes the validator object.
        /// </summary>
        public override void InitializeValidator()
        {
            _IsInitialized = true;
            OnValidatorInitialized(true);
        }

        /// <summary>
        /// Provides the device feature validation functionality for the Range Validation
        /// </summary>
        /// <param name="value">value to validate against the configured range.</param>
        /// <returns>true if value in range, false otherwise.</returns>
        public override bool isValid(object value)
        {
            bool isValid = false;

            if (value == null)
            {
                _Log.Error("IntRangeValidator::isValid: Failed to validate. value is Null", LogType.Application);
                return isValid;
            }

            int valueToValidate = -1;
            if (!int.TryParse(value.ToString(), out valueToValidate))
            {
                _Log.Error(string.Format("IntRangeValidator::isValid: Failed to validate. Value {0} is not able to convert to integer type", value.ToString()), LogType.Application);
                return isValid;
            }
            
            isValid = ValueComparer.IsValueWithInRange<Int64>(valueToValidate, _RangeValidatorDefn.minValue, _RangeValidatorDefn.maxValue);
            return isValid;
            
        }
    }
}
