namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a widget associated with Select
    /// </summary>
    [Serializable]
    public class SelectDefinition : SOLRELIO.Common.ControlDefinition
    {
        public SelectDefinition() : base() { }        
    }
}
