namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the static text that is displayed
    /// </summary>
    [Serializable]
    public class LabelDefinition : SOLRELIO.Common.ControlDefinition
    {
        public LabelDefinition() : base() { }        
    }
}
