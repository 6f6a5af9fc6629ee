namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a wave parameter control using Text Box
    /// </summary>
    [Serializable]
    public class WaveTextDefinition : WaveControlDefinition
    {
        public WaveTextDefinition() : base() {this.TypeOf = "Text"; this.ShowUnit = true; }        
    }

    /// <summary>
    /// Defines the behavior of a wave parameter control using Text Box
    /// </summary>
    [Serializable]
    public class WaveSelectDefinition : WaveControlDefinition
    {
        public WaveSelectDefinition() : base() { this.TypeOf = "WaveSelect"; }
    }
}
