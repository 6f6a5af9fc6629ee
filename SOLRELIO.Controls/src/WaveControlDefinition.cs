/*
 * Adds nothing to ControlDefinition; several text, label and list definitions derive from it.
 */
namespace SOLRELIO.Controls
{
    using System;

    [Serializable]
    public class WaveControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        public WaveControlDefinition() : base() { }
    }
}
