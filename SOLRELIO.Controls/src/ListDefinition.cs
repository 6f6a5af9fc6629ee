namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a widget associated with List 
    /// </summary>
    [Serializable]
    public class ListDefinition : SOLRELIO.Common.ControlDefinition
    {
        public ListDefinition() : base() { }
    }
}
