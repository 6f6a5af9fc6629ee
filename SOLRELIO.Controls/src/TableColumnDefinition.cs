/*
 * Control definition that adds style and widthType strings. Both are null until assigned, since
 * the constructor sets nothing.
 */
namespace SOLRELIO.Controls
{
    using System;
    using SOLRELIO.Configuration;
using SOLRELIO.Common;

    [Serializable]
    public class TableColumnDefinition : ControlDefinition
    {
        public TableColumnDefinition()
        {           
        }

        [ConfigXMLField("style")]
        public string Style { get; set; }


        [ConfigXMLField("widthType")]
        public string WidthType { get; set; }
    }
}
