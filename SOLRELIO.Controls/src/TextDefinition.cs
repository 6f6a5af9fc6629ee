namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a widget associated with Underline text parameter 
    /// </summary>
    [Serializable]
    public class TextDefinition : SOLRELIO.Common.ControlDefinition
    {
        public TextDefinition() : base() {this.TypeOf = "Text";}        
    }
}
