/*
 * Layout definition that reads orientation, vertical alignment and horizontal alignment strings.
 * It has the same three settings as the stack layout, but its defaults are "Horizontal", "Top" and
 * "Left".
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class WrapLayoutDefinition : SOLRELIO.Common.LayoutDefinition
    {
        public WrapLayoutDefinition()
            : base()
        {
            this.Orientation = "Horizontal";
            this.VerticalAlignment = "Top";
            this.HorizontalAlignment = "Left";
        }        

        [ConfigXMLField("orientation")]
        public string Orientation { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment { get; set; }
    }
}
