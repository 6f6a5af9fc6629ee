namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a line control associated with list parameter control
    /// </summary>
    [Serializable]
    public class LineListDefinition : LineControlDefinition
    {
        public LineListDefinition() : base() { }        
    }
}
