/*
 * Validator that accepts a value when its text parses as a float lying within the minValue and
 * maxValue strings of a RangeValidatorDefinition. It needs no other setup, so initialization
 * completes as soon as it is requested.
 */
using System;


using System.Windows;

using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Core;

using log4net;


namespace SOLRELIO.Validators
{
    public class FloatRangeValidator : Validator
    {
        RangeValidatorDefinition _RangeValidatorDefn;
        public override ValidatorDefinition Definition
        {
            set
            {
                // The as-cast stores null for any definition that is not a
                // RangeValidatorDefinition; isValid reads the bounds from it, so a range
                // definition must be set before validating.
                _RangeValidatorDefn = value as RangeValidatorDefinition;
            }
        }

        #region Publics

        public FloatRangeValidator(IClientDevice device, ILogger logger)
            : base(device, logger)
        {

        }

        public override void InitializeValidator()
        {
            // The flag is set before the notification is raised, so listeners already see the
            // validator as initialized.
            _IsInitialized = true;
            OnValidatorInitialized(true);
        }

        public override bool isValid(object value)
        {
            #region EntryPoint

            bool result = false;

            // A null value is logged and rejected with false before any parsing.
            if (value == null)
            {
                _Log.Error("StringFormatValidator::isValid: Failed to validate. value is Null", LogType.Application);
                return result;
            }

            float val = 0.0f;

            // Parses ToString() with float.TryParse, which follows the current culture; for
            // example, 12.5 parses to 12.5f, while "abc" is logged and rejected with false.
            if (float.TryParse(value.ToString(), out val) == false)
            {
                _Log.Error(String.Format("StringFormatValidator::isValid: Failed to validate. Value {0} is not able to convert to float type", value.ToString()), LogType.Application);
                return result;
            }

            result = ValueComparer.IsValueWithInRange<float>(val, _RangeValidatorDefn.minValue, _RangeValidatorDefn.maxValue);

            return result;
            #endregion

        }


        #endregion
    }
}
