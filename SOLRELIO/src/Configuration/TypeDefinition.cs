/*
 * Serializable configuration element that adds nothing to its base class.
 */
using System;
using System.Xml.Serialization;


namespace SOLRELIO.Configuration
{
    [Serializable]
    public class TypeDefinition : ConfigurationElement
    {
        public TypeDefinition()
        {
        }
    }
}
