using System;
using SOLRELIO.Core;

namespace SOLRELIO.Validators
{
    /// <summary>
    /// This delegate will alert the user when the ValidatorManager is finished with initialization.
    /// </summary>
    /// <param name="result">True if successfully initialized otherwise false</param>
    public delegate void ValidatorManagerInitializedDelegate(bool result);

    /// <summary>
    /// This interface Validates reads the forms.xml for the validation for the application.  It then updates the forms
    /// with the correct controls containing an instance of a IValidator.
    /// </summary>
    public interface IValidatorManager : IDisposable
    {
        /// <summary>
        /// This method should be called when the application starts up.
        /// </summary>
        /// <returns>Is true if Initializing, or is false if already initialized</returns>
        bool InitializeValidator();

        /// <summary>
        /// This value will tell if Validator is finished with validation methods.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// This method will return a IValidator object for a given name.
        /// </summary>
        /// <param name="name">Name of the validator always called DataItemName.</param>
        /// <returns>Null if not found else IValidator</returns>
        IValidator GetValidator(string name);

        /// <summary>
        /// Event when ValidatorManager is completely initialized meaning all validators are loaded.
        /// </summary>
        event ValidatorManagerInitializedDelegate OnInitialized;
    }
}
