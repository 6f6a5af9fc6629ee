namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a value text parameter control
    /// </summary>
    [Serializable]
    public class ValueTextDefinition : SOLRELIO.Common.ControlDefinition
    {
        public ValueTextDefinition() : base() { this.TypeOf = "Text"; }        
    }
}
