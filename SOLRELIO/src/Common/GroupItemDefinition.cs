/*
 * Configuration element holding nine priority values, pv1Priority through pv9Priority. Each is
 * bound to the XML attribute of the same name and kept as an unparsed string.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    public class GroupItemDefinition : ConfigurationElement
    {
        /// <summary>
        /// All nine priorities share this pattern, so adding another one means a new property plus
        /// a matching ConfigXMLField name.
        /// </summary>
        [ConfigXMLField("pv1Priority")]
        public string pv1Priority { get; set; }

        [ConfigXMLField("pv2Priority")]
        public string pv2Priority { get; set; }

        [ConfigXMLField("pv3Priority")]
        public string pv3Priority { get; set; }

        [ConfigXMLField("pv4Priority")]
        public string pv4Priority { get; set; }

        [ConfigXMLField("pv5Priority")]
        public string pv5Priority { get; set; }

        [ConfigXMLField("pv6Priority")]
        public string pv6Priority { get; set; }

        [ConfigXMLField("pv7Priority")]
        public string pv7Priority { get; set; }

        [ConfigXMLField("pv8Priority")]
        public string pv8Priority { get; set; }

        [ConfigXMLField("pv9Priority")]
        public string pv9Priority { get; set; }
    }
}
