/*
 * Configuration element that carries a target Type alongside the base element's data.
 */
using System;
using System.Xml.Serialization;

namespace SOLRELIO.Configuration
{
    [Serializable]
    public class ElementTypeDefinition : ConfigurationElement
    {
        public ElementTypeDefinition()
        {
        }
        public Type TargetType { get; set; }
    }
}
