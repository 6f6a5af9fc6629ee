/*
 * Base for value validators: it keeps the device and logger, leaves the definition, initialization
 * and isValid check to subclasses, and raises ValidatorInitialized with a result flag when a
 * subclass calls OnValidatorInitialized.
 */
using SOLRELIO.Util;

namespace SOLRELIO.Validators
{
    public abstract class Validator : IValidator
    {
        protected bool _IsInitialized;
        protected ILogger _Log;
        protected Device.IClientDevice _Device;

        private ValidatorInitializedDelegate _ValidatorInitialized;

        public abstract void InitializeValidator();
        public abstract SOLRELIO.Common.ValidatorDefinition Definition { set; }

        public bool IsInitialized
        {
            get { return _IsInitialized; }
        }

        public event ValidatorInitializedDelegate ValidatorInitialized
        {
            add { _ValidatorInitialized += value; }
            remove { _ValidatorInitialized -= value; }
        }

        public Validator(Device.IClientDevice device, ILogger logger)
        {
            _Device = device;
            _Log = logger;
        }

        public abstract bool isValid(object value);

        /// <summary>
        /// Listeners are called only when at least one is attached, and they receive the result
        /// flag unchanged.
        /// </summary>
        protected void OnValidatorInitialized(bool result)
        {
            if (_ValidatorInitialized != null)
            {
                _ValidatorInitialized(result);
            }
        }
    }
}
