using SOLRELIO.Common;

namespace SOLRELIO.Validators
{
    /// <summary>
    /// This delegate callback is called once the IValidator is finished initializing the validator.
    /// </summary>
    /// <param name="result">Result is true if initialized or false if not.</param>
    public delegate void ValidatorInitializedDelegate(bool result);

    /// <summary>
    /// Turns a component into an XML IValidator
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// This property sets a Definition object.  The Definition object holds all validator
        /// agent properties definitions for this Validator.
        /// </summary>
        ValidatorDefinition Definition { set; }

        void InitializeValidator();

        /// <summary>
        /// This method validates the value against the business rules of this validator.
        /// usage:  
        ///  if( isValid( item.ItemValue ) {
        ///        Do Something
        ///  }
        /// </summary>
        /// <param name="value">Any input value to this business rules.</param>
        /// <returns>the result back from all the business rules being passed.</returns>
        bool isValid(object value);

        /// <summary>
        /// This boolean flag indicates that it has successfully completed
        /// initializing the validator.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// This event gives callback when the Validator has finished initializing.
        /// </summary>
        event ValidatorInitializedDelegate ValidatorInitialized;
    }
}
