namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a widget associated with CheckBox 
    /// </summary>
    [Serializable]
    public class CheckBoxDefinition : SOLRELIO.Common.ControlDefinition
    {
        public CheckBoxDefinition() : base() { }        
    }
}
