/*
 * Settings for a list-selection control: enumeration, property and list type names, kept as
 * strings that stay null unless configured.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class SelectFromListDefinition : ControlDefinition
    {
        #region PROPERTIES
        [ConfigXMLField("enumeration")]
        public string Enumeration { get; set; }
        [ConfigXMLField("property")]
        public string Property { get; set; }
        [ConfigXMLField("listType")]
        public string ListType { get; set; }
        #endregion
    }
}
