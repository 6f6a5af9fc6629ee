/*
 * Control definition that adds minimum, maximum and foreground settings. Both bounds start at 0,
 * and nothing here requires minimum to be below maximum.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class ProgressBarDefinition : SOLRELIO.Common.ControlDefinition
    {
        #region Constructors
        public ProgressBarDefinition() : base() { }        
        #endregion

        #region Properties
        [ConfigXMLField("minimum")]
        public int Minimum { get; set; }

        [ConfigXMLField("maximum")]
        public int Maximum { get; set; }

        [ConfigXMLField("foreground")]
        public string Foreground { get; set; }
        #endregion
    }
}
