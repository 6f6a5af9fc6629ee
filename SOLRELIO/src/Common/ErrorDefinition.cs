/*
 * Configuration element describing an error: an integer code plus classification and message-ID
 * strings, each mapped from the XML attribute named in its ConfigXMLField.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    public class ErrorDefinition : ConfigurationElement
    {
        [ConfigXMLField("code")]
        public int Code { get; set; }
        [ConfigXMLField("classification")]
        public string Classification { get; set; }
        [ConfigXMLField("messageID")]
        public string MessageID { get; set; }
    }
}
