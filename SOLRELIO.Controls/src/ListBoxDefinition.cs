namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a widget associated with ListBox
    /// </summary>
    [Serializable]
    public class ListBoxDefinition : SOLRELIO.Common.ControlDefinition
    {
        public ListBoxDefinition() : base(){ }        
    }
}
