namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a wave parameter control using Text Box
    /// </summary>
    [Serializable]
    public class WaveListBoxDefinition : WaveControlDefinition
    {
        public WaveListBoxDefinition() : base() { }
    }
}
