namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a line parameter text box control
    /// </summary>
    [Serializable]
    public class LineTextDefinition : LineControlDefinition
    {
        public LineTextDefinition() : base() { this.ShowUnit = true; }        
    }
}
