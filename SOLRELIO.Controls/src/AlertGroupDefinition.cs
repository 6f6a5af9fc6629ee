/*
 * Adds to the widget definition two string settings, read from the activeImageSource and
 * inActiveImageSource attributes, which are null until set.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [System.Serializable]
    public class AlertGroupDefinition : WidgetDefinition
    {
        [ConfigXMLField("activeImageSource")]
        public string ActiveImageSource
        {
            get;
            set;
        }

        [ConfigXMLField("inActiveImageSource")]
        public string InActiveImageSource
        {
            get;
            set;
        }

        public AlertGroupDefinition()
        {
        }
    }
}
