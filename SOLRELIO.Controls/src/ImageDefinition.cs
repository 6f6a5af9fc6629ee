namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class ImageDefinition : SOLRELIO.Common.ControlDefinition
    {
        public ImageDefinition()
            : base()
        {
            NavigationEvent = false;
        }

        /// <summary>
        /// Gets or Sets the BMP resource file 
        /// </summary>
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }
    }
}
