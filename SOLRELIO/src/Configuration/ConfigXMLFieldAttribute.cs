/*
 * Attribute that may be placed only on properties and records a name, given to the constructor and
 * changeable through Name.
 */
using System;
using System.Windows;

namespace SOLRELIO.Configuration
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigXMLFieldAttribute : System.Attribute
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public ConfigXMLFieldAttribute(string name)
        {
            _Name = name;
        }

    }
}
