using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace DPI.DTM.Parsers
{
    /// <summary>
    /// Loads an FDT XML document from the DTM's package, lets the DTM fill it in and builds the
    /// XML text returned to the frame. Elements are found by local name; a prefix such as "fdt:"
    /// in a name is ignored.
    /// </summary>
    public class FdtXmlParser
    {
        #region Members
        protected ILogger _Log;
        protected IDPIPackage _Package;

        /// <summary>
        /// When set, Build writes it into the protocolId attribute of the document's first element.
        /// </summary>
        protected string _ProtocolId;

        protected XDocument _Document;
        #endregion

        #region Constructors
        public FdtXmlParser(string schemaPath, IDPIPackage package, ILogger logger)
            : this(schemaPath, null, package, logger)
        {
        }

        public FdtXmlParser(string schemaPath, string protocolId, IDPIPackage package, ILogger logger)
        {
            _ProtocolId = protocolId;
            _Package = package;
            _Log = logger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the document named fileName from the package.
        /// </summary>
        public bool LoadFromFile(string fileName)
        {
            string content = string.IsNullOrEmpty(fileName) ? string.Empty : _Package.GetFileContent(fileName);
            if (string.IsNullOrEmpty(content))
            {
                _Log.Error(string.Format("FdtXmlParser :: LoadFromFile : The document {0} is not in the package", fileName), LogType.FILE);
                return false;
            }

            try
            {
                _Document = XDocument.Parse(content);
            }
            catch (XmlException ex)
            {
                _Log.Error(string.Format("FdtXmlParser :: LoadFromFile : The document {0} is not valid XML: {1}", fileName, ex.Message), LogType.FILE);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the document as XML text, or an empty string when nothing is loaded.
        /// </summary>
        public virtual string Build()
        {
            if (_Document == null)
            {
                return string.Empty;
            }

            XElement first = _Document.Root.Elements().FirstOrDefault();
            if (!string.IsNullOrEmpty(_ProtocolId) && first != null)
            {
                first.SetAttributeValue("protocolId", _ProtocolId);
            }
            return _Document.ToString();
        }

        /// <summary>
        /// First element of the document with the given name.
        /// </summary>
        public XElement GetElement(string name)
        {
            return _Document == null ? null : GetElement(name, _Document.Root);
        }

        /// <summary>
        /// The element itself or its first descendant with the given name.
        /// </summary>
        public XElement GetElement(string name, XElement parent)
        {
            if (parent == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            string localName = name.Substring(name.IndexOf(':') + 1);
            return parent.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        public string GetAttribute(string name, XElement element)
        {
            XAttribute attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Sets the attribute, adding it when missing.
        /// </summary>
        public bool AddAttribute(string name, string value, XElement element)
        {
            if (element == null || value == null)
            {
                return false;
            }
            element.SetAttributeValue(name, value);
            return true;
        }

        /// <summary>
        /// Sets an attribute the document already has; false when it has none of that name.
        /// </summary>
        public bool UpdateAttribute(string name, string value, XElement element)
        {
            if (element == null || value == null || element.Attribute(name) == null)
            {
                return false;
            }
            element.SetAttributeValue(name, value);
            return true;
        }

        /// <summary>
        /// Adds a child element in the parent's namespace with the given attributes (name, value
        /// pairs).
        /// </summary>
        protected XElement AddChild(XElement parent, string name, params string[] attributes)
        {
            XElement child = new XElement(parent.Name.Namespace + name);
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                child.SetAttributeValue(attributes[i], attributes[i + 1] ?? string.Empty);
            }
            parent.Add(child);
            return child;
        }
        #endregion
    }
}
