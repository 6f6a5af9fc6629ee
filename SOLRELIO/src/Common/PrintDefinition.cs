/*
 * Print configuration elements: PrintDefinition carries an id, PrintGroupDefinition carries an
 * includeIf string, and PrintItemDefinition declares no fields.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    public class PrintDefinition : ConfigurationElement
    {
        [ConfigXMLField("id")]
        public string ID { get; set; }

        public PrintDefinition()
        {

        }
    }

    [Serializable]
    public class PrintGroupDefinition : ConfigurationElement
    {
        /// <summary>
        /// Kept as raw text; nothing here evaluates the inclusion condition.
        /// </summary>
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        public PrintGroupDefinition()
        {

        }
    }

    [Serializable]
    public class PrintItemDefinition : ConfigurationElement
    {

        public PrintItemDefinition()
        {

        }
    }
}
