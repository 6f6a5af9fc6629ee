namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;

    /// <summary>
    /// Defines the behavior of a line control associated with a select parameter control
    /// </summary>
    [Serializable]
    public class LineSelectDefinition : SelectDefinition
    {
        public LineSelectDefinition() : base() {       
            
        }

        [ConfigXMLField("labelMargin")]
        public string LabelMargin { get; set; }

        [ConfigXMLField("fontWeight")]
        public string FontWeight { get; set; }

        [ConfigXMLField("isEditable")]
        public bool IsEditable { get; set; }
    }
}
