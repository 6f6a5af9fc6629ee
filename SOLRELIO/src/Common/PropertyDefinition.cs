/*
 * Configuration element holding one string, read from the value attribute and stored in a backing
 * field.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    public class PropertyDefinition : ConfigurationElement
    {
      private string _Value;

        [ConfigXMLField("value")]
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }
}
