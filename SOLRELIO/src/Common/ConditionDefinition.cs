/*
 * Configuration element that pairs a variable name with an includeIf string, each read from the
 * XML attribute named in its ConfigXMLField.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    #region ConditionDefinition
    [Serializable]
    public class ConditionDefinition : ConfigurationElement
    {
        [ConfigXMLField("variableName")]
        public string variableName { get; set; }

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }
    }
    #endregion
}
