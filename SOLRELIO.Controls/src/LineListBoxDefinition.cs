namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a line control associated with list parameter control
    /// </summary>
    [Serializable]
    public class LineListBoxDefinition : LineControlDefinition
    {
        public LineListBoxDefinition() : base() { }
    }
}
