using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Device;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Validators
{
    public class ValidatorManager : IValidatorManager, IDisposable
    {
        #region Member variables

        /// <summary>
        /// Device instance
        /// </summary>
        private IClientDevice _Device;

        /// <summary>
        /// Client logger instance
        /// </summary>
        private ILogger _Log;

        /// <summary>
        /// Dictionary of validators in the device
        /// </summary>
        private Dictionary<string, IValidator> _ValidatorDictionary;

        /// <summary>
        /// Flag to indicate whether all the validators of the device got initialized or not
        /// </summary>
        private bool _IsAllValidatorInitialized = false;

        /// <summary>
        /// Event gets triggered when all the validators of the device gets initialized
        /// </summary>
        private ValidatorManagerInitializedDelegate _OnInitialized;

        /// <summary>
        /// Flag to indicate that the validators of the device are still being created and loaded
        /// </summary>
        private bool _IsLoadingValidators = false;

        /// <summary>
        /// Flag to indicate that a validator got initialized while the validators were still being loaded
        /// </summary>
        private bool _IsInitializedPending = false;

        #endregion

        #region Events

        public event ValidatorManagerInitializedDelegate OnInitialized
        {
            add { this._OnInitialized += value; }
            remove { this._OnInitialized -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Property describes whether the validators are completely loaded and initialized or not
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return _IsAllValidatorInitialized;
            }
        }

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Validator Manager Parameterised Constructor
        /// </summary>
        /// <param name="device">Client Device to which the validators needs to be initialized</param>
        /// <param name="logger">ILogger instance</param>
        public ValidatorManager( IClientDevice device, ILogger logger )
        {
            _Device = device;
            _Log = logger;
            _ValidatorDictionary = new Dictionary<string, IValidator>();
        }

        public void Dispose()
        {
            Dispose( true );

            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposable )
        {
            if( disposable )
            {
                if( _ValidatorDictionary != null )
                {
                    foreach( KeyValuePair<string, IValidator> kvp in _ValidatorDictionary )
                    {
                        // Validator to whose ValidatorInitialized event has subscribed will be there in the Validator dictionary
                        // Unsubscribing all the handlers registered
                        IValidator validator = kvp.Value;

                        if( validator != null )
                        {
                            validator.ValidatorInitialized -= Validator_ValidatorInitialized;
                            validator = null;
                        }
                    }

                    // Clearing the dictionary of Validator
                    _ValidatorDictionary.Clear();
                    _ValidatorDictionary = null;
                }

                if( _Device != null )
                {
                    _Device = null;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the validator objects associated with a device
        /// </summary>
        /// <returns></returns>
        public bool InitializeValidator()
        {
            bool result = false;
            Section validatorSection = null;
            IValidator validator = null;

            // If the Client Device itself is null OR DeviceConfiguration associated with the device is Null
            // then logging and not proceeding forward
            if( _Device == null
                || _Device.FDADeviceConfiguration == null )
            {
                _Log.Error( "ValidatoManager :: InitializeValidators : Failed to initialize validators, FDADeviceConfiguration is null", LogType.Application );
                return result;
            }
            // Getting the validator configuration from the device configuration. If not found logging and not proceeding forward
            validatorSection = _Device.FDADeviceConfiguration.GetSection( "validatorSection" );

            if( validatorSection == null )
            {
                _Log.Error( "ValidatoManager :: InitializeValidators : Failed to initialize Validators, validator section is null or not present in xml", LogType.Application );
                return result;
            }

            // Loop thru all the validators declared in the device configuration xml
            _IsLoadingValidators = true;
            foreach( ValidatorDefinition validatorDefinition in validatorSection.Children )
            {
                if( validatorDefinition != null
                    && !_ValidatorDictionary.ContainsKey( validatorDefinition.Name ) )
                {
                    // If the typeloader is null, logging and not proceeding forward
                    if( ( _Device == null ) || ( _Device.TypeLoader == null ) )
                    {
                        _Log.Error( string.Format( "ValidatorManager :: InitializeValidators : Failed to initialize validator - {0}, Typeloader is null", validatorDefinition.Name ), LogType.Application );
                        _IsLoadingValidators = false;
                        return result;
                    }
                    // Using Type loader, load the type based upon the Name declared in the Device configuration
                    Type validatorType = _Device.TypeLoader.LoadType( validatorDefinition.Type );

                    // if cannot load the type, then log and dont proceed with that validator
                    if( validatorType == null )
                    {
                        _Log.Error( string.Format( "ValidatorManager :: InitializeValidators : Failed to initialize validator - {0}, failed to load validator type {1}", validatorDefinition.Name, validatorDefinition.Type ), LogType.Application );
                        continue;
                    }

                    // Instantiate a validator type and put it in the dictionary
                    try
                    {
                        validator = Activator.CreateInstance( validatorType, new Object[] { _Device, _Log } ) as IValidator;
                    }
                    catch( Exception exc )
                    {
                        _Log.Exception( string.Format( "ValidatorManager :: InitializeValidators : Failed to create Validator Type instance for the type {0}", validatorType ), exc, LogType.Application );
                        _IsLoadingValidators = false;
                        return result;
                    }

                    // If cannot create instance of type, then return back for further attempts
                    if( validator == null )
                    {
                        _Log.Error( string.Format( "ValidatorManager :: InitializeValidators : Failed to create Validator Type instance for the type {0}", validatorType ), LogType.Application );
                        _IsLoadingValidators = false;
                        return result;
                    }

                    if( validator != null )
                    {
                        validator.ValidatorInitialized += Validator_ValidatorInitialized;
                        _ValidatorDictionary[ validatorDefinition.Name ] = validator;
                        validator.InitializeValidator();
                    }
                }
            }

            _IsLoadingValidators = false;
            if( _IsInitializedPending )
            {
                _IsInitializedPending = false;
                Validator_ValidatorInitialized( true );
            }

            return ( result = true );
        }

        /// <summary>
        /// Event handler registered as a handler to Validator.OnInitialized event. This method gets called 
        /// when ever a validator gets initialized. Based upon the status of the validator initialization
        /// subsequent flags get set here
        /// </summary>
        /// <param name="result">Flag describes whether a Validator got initialized or not</param>
        public void Validator_ValidatorInitialized( bool result )
        {
            if( _ValidatorDictionary != null
                && _ValidatorDictionary.Values != null )
            {
                //  If the result is true for a OnInitialized event of an validator, then look for a validator
                // with _IsInitialized property is set to false. If validator found in the collection, then it
                // means that all validators in the Device are not initialized yet
                if( result )
                {
                    if( _IsLoadingValidators )
                    {
                        _IsInitializedPending = true;
                        return;
                    }

                    _IsAllValidatorInitialized = ( _ValidatorDictionary.Values.Where( V => !V.IsInitialized ).FirstOrDefault() == null );

                    // If all validators are initialized, then let this class raise the OnInitialized event
                    if( _IsAllValidatorInitialized && _OnInitialized != null )
                    {
                        _OnInitialized( true );
                    }
                }
            }
        }

        /// <summary>
        /// Gets the initialized validator instance based upon a name given as parameter
        /// </summary>
        /// <param name="name">Validator name</param>
        /// <returns></returns>
        public IValidator GetValidator( string name )
        {
            if( string.IsNullOrEmpty( name ) )
            {
                _Log.Info( "ValidatoManager :: GetValidator : Failed to get validator, validator name is null", LogType.Application );
                return null;
            }

            if( _ValidatorDictionary != null
                && _ValidatorDictionary.ContainsKey( name ) )
            {
                return _ValidatorDictionary[ name ];
            }

            _Log.Info( string.Format( "ValidatoManager :: GetValidator : Failed to get validator, either Validator collection is null or validator => {0} is not present in Collection", name ), LogType.Application );
            return null;
        }
        #endregion
    }
}
