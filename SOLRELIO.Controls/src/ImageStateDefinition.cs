/*
 * Control definition that reads defaultState and windowType settings. Construction starts
 * DefaultState at "Active" and sets the inherited Type to "image".
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;

    [Serializable]
    public class ImageStateDefinition : SOLRELIO.Common.ControlDefinition
    {
        [ConfigXMLField("defaultState")]
        public string DefaultState { get; set; }

        [ConfigXMLField("windowType")]
        public string WindowType { get; set; }
        
        public ImageStateDefinition()
            : base()
        {
            DefaultState = "Active";
            this.Type = "image";
        }
    }
}
