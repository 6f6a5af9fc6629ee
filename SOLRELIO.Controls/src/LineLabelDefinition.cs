namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a line label control
    /// </summary>
    [Serializable]
    public class LineLabelDefinition : LineControlDefinition
    {
        public LineLabelDefinition() : base() { this.ShowUnit = true; this.TypeOf = "LineLabel"; }        
    }
}
