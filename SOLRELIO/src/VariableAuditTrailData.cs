namespace SOLRELIO
{
    using SOLRELIO;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using SOLRELIO.Util;

    public class VariableAuditTrailData
    {
        private object _OldValue;
        /// <summary>
        /// Get the old Value 
        /// </summary>
        public object OldValue
        {
            get
            {
                return this._OldValue;
            }
        }

        private object _NewValue;
        /// <summary>
        /// Get the new value
        /// </summary>
        public object NewValue
        {
            get
            {
                return this._NewValue;
            }
        }

        /// <summary>
        /// Gets the variable name
        /// </summary>
        public string VariableName
        {
            get
            {
                return this._VariableName;
            }
        }
        private string _VariableName = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="variableName">Variable name</param>
        /// <param name="newValue">New value of the Variable</param>
        /// <param name="oldValue">Old value of the variable</param>
        public VariableAuditTrailData(string variableName, object newValue, object oldValue)
        {
            this._VariableName = variableName;
            this._NewValue=newValue;
            this._OldValue = oldValue;

        }
    }
}
