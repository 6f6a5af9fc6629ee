namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a wave parameter control using Text read only using 'TextBlock'
    /// </summary>
    [Serializable]
    public class TextBlockDefinition : WaveControlDefinition
    {
        public TextBlockDefinition() : base() { }        
    }
}
