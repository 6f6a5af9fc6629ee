/*
 * The constructor switches on the inherited ShowUnit and sets TypeOf to "WaveDate" for every
 * instance.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class WaveDateDefinition : WaveControlDefinition
    {
        public WaveDateDefinition()
        {
            base.ShowUnit = true;

             TypeOf  = "WaveDate";
        }
    }
}
