namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a line control associated with date parameter
    /// </summary>
    [Serializable]
    public class LineDateDefinition : LineControlDefinition
    {
        public LineDateDefinition() : base() { this.ShowUnit = false; this.TypeOf = "LineDate";}        
    }
}
