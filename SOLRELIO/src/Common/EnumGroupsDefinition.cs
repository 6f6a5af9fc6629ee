/*
 * Two configuration elements: EnumGroupsDefinition, which has no fields of its own, and
 * EnumGroupDefinition, whose condition attribute is kept as a raw string.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    public class EnumGroupsDefinition : ConfigurationElement
    {
        public EnumGroupsDefinition()
        {

        }
    }

    [Serializable]
    public class EnumGroupDefinition : ConfigurationElement
    {
        [ConfigXMLField("condition")]
        public string Condition { get; set; }
    }
}
