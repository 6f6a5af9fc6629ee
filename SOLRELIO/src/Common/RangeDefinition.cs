/*
 * Configuration element carrying the minValue and maxValue attributes as raw strings. No parsing
 * or ordering check is done here.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    #region RangeDefinition
    public class RangeDefinition : ConfigurationElement
    {
        [ConfigXMLField("minValue")]
        public string minValue { get; set; }

        [ConfigXMLField("maxValue")]
        public string maxValue { get; set; }
    }
    #endregion
}
