/*
 * Configuration element naming one variable, read from the variableName attribute and kept as a
 * string.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    #region DynamicRangeDefinition
    [Serializable]
    public class DynamicRangeDefinition : ConfigurationElement
    {
        [ConfigXMLField("variableName")]
        public string variableName { get; set; }
    }
    #endregion
}
