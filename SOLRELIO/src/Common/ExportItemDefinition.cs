/*
 * Configuration element carrying a single id attribute, exposed as the string ID.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    public class ExportItemDefinition : ConfigurationElement
    {
        [ConfigXMLField("id")]
        public string ID { get; set; }

        public ExportItemDefinition()
        {

        }
    }
}
