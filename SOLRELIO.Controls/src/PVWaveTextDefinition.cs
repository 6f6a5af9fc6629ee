namespace SOLRELIO.Controls
{
    using System;

    /// <summary>
    /// Defines the behavior of a PV wave parameter control using Text Box
    /// </summary>
    [Serializable]
    public class PVWaveTextDefinition : WaveControlDefinition
    {
        public PVWaveTextDefinition() : base() { this.ShowUnit = true; }        
    }
}
