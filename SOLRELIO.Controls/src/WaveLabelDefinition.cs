namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a wave parameter label
    /// </summary>
    [Serializable]
    public class WaveLabelDefinition : WaveControlDefinition
    {
        public WaveLabelDefinition() : base() { this.ShowUnit = true; }        
    }
}
