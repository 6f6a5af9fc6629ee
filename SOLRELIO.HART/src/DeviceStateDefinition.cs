/*
 * Holds a single integer priority that the configuration layer fills from the "priority" field
 * named in the ConfigXMLField attribute.
 */
using System.Xml.Serialization;
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    public class DeviceStateDefinition : ConfigurationElement
    {
        private int priority;

        [ConfigXMLFieldAttribute("priority")]
        public int Priority
        {
            get
            {
                return priority;
            }
            set
            {
                priority = value;
            }
        }
    }

}
