/*
 * Layout definition that reads orientation, vertical alignment and horizontal alignment strings.
 * The defaults are "Vertical", "Top" and "Left", and values are not checked against any set of
 * allowed words.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    [Serializable]
    public class StackLayoutDefinition : SOLRELIO.Common.LayoutDefinition
    {
        public StackLayoutDefinition()
            : base()
        {
            this.Orientation = "Vertical";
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
