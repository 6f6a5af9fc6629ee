namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a widget associated with date parameter
    /// </summary>
    [Serializable]
    public class DateDefinition : SOLRELIO.Common.ControlDefinition
    {
        public DateDefinition() : base() { this.TypeOf = "Date";}        
    }
}
