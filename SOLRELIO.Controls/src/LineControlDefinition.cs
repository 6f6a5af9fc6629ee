namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a line parameter control
    /// </summary>
    [Serializable]
    public class LineControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        public LineControlDefinition() : base() {this.TypeOf = "LineControl"; }        
    }
}
