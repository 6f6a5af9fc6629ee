/*
 * Builds a tree of configuration elements from an XML section. Process registers this section with
 * the configuration, or reuses one already registered under the same name, then hands the reader
 * to Parse. Parse walks each start element and attaches it under the nearest shallower ancestor,
 * found by comparing XML depth with each element's Depth. Elements are created from typeof keys
 * looked up in the configurationElementTypeSection section, their XML attributes are copied onto
 * properties marked with ConfigXMLField, and AddElementToParent places them by their insert
 * settings. The tags add, refine, remove and insert edit the tree; any other tag is itself used as
 * a typeof key.
 */
namespace SOLRELIO.Configuration
{
    using SOLRELIO.Common;
    using SOLRELIO.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// An implementation of Configuration Section that has the capability of Smartly parsing the xml section to create configuration elements
    /// </summary>
    public class SmartParserSection : Section
    {
        #region Member Variables

        /// <summary>
        /// Property Dictionary that hold cache of Type and dictionary of properties
        ///     Outer Dictionary : Contains type as Key and Inner Dictionary as Value
        ///     Inner Dictionary : Contains property name as key and PropertyInfo as value
        /// </summary>
        protected Dictionary<Type, Dictionary<string, PropertyInfo>> _TypePropertyDictionary;

        /// <summary>
        /// Logger
        /// </summary>
        protected ILogger _Log;

        #endregion Member Variables
 
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name of the section</param>
        /// <param name="configuration">Iconfiguration object</param>
        public SmartParserSection(string name, IConfiguration configuration, ILogger logger):
            base(name, configuration, logger)
        {
            this._Log = logger;
            // The cache starts empty and is filled by ExtractElementDefinition as attribute names
            // are matched to properties. It lives as long as this section, so a matched name is
            // looked up by reflection only once per element type.
            _TypePropertyDictionary = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
        }

        #region Functions

        /// <summary>
        /// Function to Create the Element Definition for the section element
        /// </summary>
        /// <param name="typeOf">type of the element to create</param>
        /// <returns>instance of the configuration element</returns>
        private IConfigurationElement CreateElementDefinition(string typeOf)
        {
            // Every failure path returns this null, so callers treat null as a signal to skip the
            // XML node; the reason appears only in the log.
            IConfigurationElement element = null;

            Guard.StringNotNullOrEmpty(typeOf, "typeOf");
            if (string.IsNullOrEmpty(typeOf))
            {
                this._Log.Error("SmartParserSection :: CreateElementDefinition : Failed to create Element Definition, Argument is null", LogType.Application);
                return element;
            }

            //get the ElementTypeSection
            Section elementTypeSection = _Configuration.GetSection("configurationElementTypeSection");
            // Element types come from the section registered as configurationElementTypeSection,
            // so that section must already be in the configuration before any element section is
            // parsed; without it every element creation fails here.
            if (elementTypeSection == null)
            {
                this._Log.Error(string.Format("SmartParserSection :: CreateElementDefinition : Could not find configurationElementTypeSection section in the configuration file for the type {0}", typeOf), LogType.Application);
                return element;
            }

            //check if the element type is in the section
            if (!elementTypeSection.ContainsElement(typeOf))
            {
                this._Log.Error(string.Format("SmartParserSection :: CreateElementDefinition : Could not find typeof attribute definition for the {0} element", typeOf), LogType.Application);
                return element;
            }

            //grab the element type definition
            ElementTypeDefinition basicElementDefinition = elementTypeSection.GetElement(typeOf) as ElementTypeDefinition;
            // The entry must be an ElementTypeDefinition; any other element stored under the same
            // key makes the cast null and is logged as a missing definition.
            if (basicElementDefinition == null)
            {
                this._Log.Error(string.Format("SmartParserSection :: CreateElementDefinition : Could not find element definition for the {0} element", typeOf), LogType.Application);
                return element;
            }

            if (basicElementDefinition.TargetType == null)
            {
                this._Log.Error(string.Format("SmartParserSection :: CreateElementDefinition : Could not find class definition for the {0} element", typeOf), LogType.Application);
                return element;
            }
         
            // TargetType is built with its parameterless constructor. A type without one throws,
            // and the exception is logged; a type that is not an IConfigurationElement becomes
            // null through the cast. Either way the method returns null.
            try
            {
                //get the instance of the class
                element = Activator.CreateInstance(basicElementDefinition.TargetType) as IConfigurationElement;
            }
            catch (Exception e)
            {
                this._Log.Exception("SmartParserSection :: CreateElementDefinition : Failed to create Configuration Element", e, LogType.Application);
            }
            
            return element;
        }
    
        /// <summary>
        /// Function to populate the configuration element from the xml file
        /// </summary>
        /// <param name="configXmlReader">ConfigXmlReader</param>
        /// <param name="configurationElement">configuration element that need population</param>
        private void ExtractElementDefinition(ConfigXmlReader configXmlReader, IConfigurationElement configurationElement)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");
            Guard.ArgumentNotNull(configurationElement, "configurationElement");

            if (configXmlReader == null || configurationElement == null)
            {
                this._Log.Error("SmartParserSection :: ExtractElementDefinition : Failed to extract element definition, Argument is null", LogType.Application);
                return;
            }

            Type type = configurationElement.GetType();
            if (type == null)
            {
                this._Log.Error("SmartParserSection :: ExtractElementDefinition : Failed to retrieve the Type for configuration element " + configurationElement.Name, LogType.Application);
                return;
            }

            // Walks the node's attributes in document order and maps each attribute name to a
            // property through the cache. For example, access="admin" on an element whose class is
            // CommandDefinition finds Access, which carries ConfigXMLField("access"), caches it
            // under access and sets it to admin. Attributes with no matching property are ignored.
            if (configXmlReader.MoveToFirstAttribute())
            {
                do
                {
                    //get the inner dictionary
                    if (_TypePropertyDictionary.ContainsKey(type) == false)
                    {
                        // Each element type gets its own inner dictionary, so two types can map
                        // the same attribute name to different properties.
                        _TypePropertyDictionary[type] = new Dictionary<string, PropertyInfo>();
                    }

                    Dictionary<string, PropertyInfo> propertyDictionary = _TypePropertyDictionary[type];

                    //retrieve our property name
                    string propertyName = configXmlReader.Name;

                    // Only names that matched are cached, so an attribute with no matching
                    // property causes a scan of all public properties again each time it appears.
                    if (propertyDictionary.ContainsKey(propertyName) == false)
                    {
                        //get all the property attribute to find the specific one
                        PropertyInfo[] propertyInfos = type.GetProperties();
                        foreach (PropertyInfo propertyInfo in propertyInfos)
                        {
                            if (propertyInfo == null)
                            {
                                this._Log.Error("SmartParserSection :: ExtractElementDefinition : Failed to get properties for the Type " + type.ToString(), LogType.Application);
                                continue;
                            }

                            ConfigXMLFieldAttribute[] attributes = (propertyInfo.GetCustomAttributes(typeof(ConfigXMLFieldAttribute), false) as ConfigXMLFieldAttribute[]);
                            // Only the first ConfigXMLField on each property is compared, and the
                            // string comparison is exact and case-sensitive; the first property
                            // found with that name is cached.
                            if (attributes != null && attributes.Length > 0)
                            {
                                //we found the property, stuff it inside
                                if (propertyName == attributes[0].Name)
                                {
                                    propertyDictionary[propertyName] = propertyInfo;
                                    break;
                                }
                            }
                        }
                    }

                    if (propertyDictionary.ContainsKey(propertyName) == true)
                    {
                        //first get the property info
                        PropertyInfo propertyInfo = propertyDictionary[propertyName];
                        if (propertyInfo == null)
                        {
                            this._Log.Info("SmartParserSection :: ExtractElementDefinition : PropertyInfo is null for the property " + propertyName, LogType.Application);
                            // Inside the do-while, continue jumps to the MoveToNextAttribute test,
                            // so the remaining attributes are still read.
                            continue;
                        }

                        //if not assign the value to the element
                        if (propertyInfo.PropertyType.Equals(typeof(int)))
                        {
                            // Text that does not parse as an int sets the property to 0 instead of
                            // keeping its earlier value; for example, count="abc" gives 0.
                            int n = 0;
                            Int32.TryParse(configXmlReader.Value, out n);

                            propertyInfo.SetValue(configurationElement, n, null);
                            continue;
                        }
                        else if (propertyInfo.PropertyType.Equals(typeof(Boolean)))
                        {
                            // Convert.ToBoolean accepts only true or false text, in any letter
                            // case; other text such as 1 or yes throws FormatException, which this
                            // method does not catch.
                            bool b = Convert.ToBoolean(configXmlReader.Value);
                            propertyInfo.SetValue(configurationElement, b, null);
                            continue;
                        }
                        else if (propertyInfo.PropertyType.Equals(typeof(float)))
                        {
                            // As with int, unparseable text sets 0; parsing follows the current
                            // culture, so the expected decimal separator depends on it.
                            float f = 0.0f;
                            float.TryParse(configXmlReader.Value, out f);
                            propertyInfo.SetValue(configurationElement, f, null);
                        }
                        else
                        {
                            // Any other property type receives the raw string, so such properties
                            // must be assignable from a string for SetValue to succeed.
                            propertyInfo.SetValue(configurationElement, configXmlReader.Value, null);
                        }
                    }
                }
                while (configXmlReader.MoveToNextAttribute() == true);

                // Moves the reader back from the last attribute to the element node, so that
                // Parse's later Depth, Name and Read calls act on the element rather than on an
                // attribute.
                configXmlReader.MoveToElement();
            }
        }

        /// <summary>
        /// Function to populate the configuration element from the xml file (simply load attributes required by the instance)
        /// </summary>
        /// <param name="configXmlReader"></param>
        /// <param name="configurationElement"></param>
        private void ExtractElementDefinition2(ConfigXmlReader configXmlReader, IConfigurationElement configurationElement)
        {
            if (configXmlReader == null || configurationElement == null)
            {
                this._Log.Error("SmartParserSection :: ExtractElementDefinition2 : Failed to extract the element definition, Argument is null", LogType.Application);
                return;
            }

            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");
            Guard.ArgumentNotNull(configurationElement, "configurationElement");

            Type type = configurationElement.GetType();
            if (type == null)
            {
                this._Log.Error("SmartParserSection :: ExtractElementDefinition2 : Failed to retrieve the Type for configuration element " + configurationElement.Name, LogType.Application);
                return;
            }

            //get all the property attribute to find the specific one
            PropertyInfo[] propertyInfos = type.GetProperties();
            if (propertyInfos == null)
            {
                this._Log.Error("SmartParserSection :: ExtractElementDefinition2 : Failed to get properties for the Type " + type.ToString(), LogType.Application);
                return;
            }

            // Works from the other side: for each public property with a ConfigXMLField, it asks
            // the reader for that attribute. Attributes that name no property are therefore never
            // looked at, and nothing is cached. A missing or empty attribute leaves the property
            // unchanged; for example, a property bound to access keeps its value when the node has
            // no access attribute.
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                if (propertyInfo == null)
                {
                    this._Log.Error((string.Format("SmartParserSection :: ExtractElementDefinition2 : Failed to retrieve Properties for the configuration Element, PropertyInfo is null", configurationElement.Name)), LogType.Application);
                    continue;
                }

                object[] attributeObjects = propertyInfo.GetCustomAttributes(typeof(ConfigXMLFieldAttribute), false);

                if (attributeObjects == null)
                {
                    this._Log.Error("SmartParserSection :: ExtractElementDefinition2 : Failed to get Custom attributes from the property attribute", LogType.Application);
                    continue;
                }

                ConfigXMLFieldAttribute[] attributes = (attributeObjects as ConfigXMLFieldAttribute[]);
                if (attributes != null && attributes.Length > 0)
                {
                    string name = attributes[0].Name;
                    string value = configXmlReader.GetAttribute(name);
                    if (string.IsNullOrEmpty(value) == false)
                    {
                        Type propertyType = propertyInfo.PropertyType;
                        // These are the same conversions as in ExtractElementDefinition: a failed
                        // int or float parse gives 0, non-boolean text throws from
                        // Convert.ToBoolean, and every other type gets the string.
                        if (propertyType.Equals(typeof(int)))
                        {
                            int n = 0;
                            Int32.TryParse(value, out n);
                            propertyInfo.SetValue(configurationElement, n, null);
                            continue;
                        }
                        else if (propertyType.Equals(typeof(Boolean)))
                        {
                            bool b = Convert.ToBoolean(value);
                            propertyInfo.SetValue(configurationElement, b, null);
                            continue;
                        }
                        else if (propertyType.Equals(typeof(float)))
                        {
                            float f = 0.0f;
                            float.TryParse(value, out f);
                            propertyInfo.SetValue(configurationElement, f, null);
                        }
                        else
                        {
                            propertyInfo.SetValue(configurationElement, value, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Function to add the configuration element to the parent element
        /// </summary>
        /// <param name="parentConfigurationElement">configuration element needs to be added to</param>
        /// <param name="configurationElement">configuration element needs to be added</param>
        protected void AddElementToParent(IConfigurationElement parentConfigurationElement, IConfigurationElement configurationElement)
        {
            if (parentConfigurationElement == null || configurationElement == null)
            {
                this._Log.Error("SmartParserSection :: AddElementToParent : Failed to add element to Parent, Argument is null", LogType.Application);
                return;
            }

            // count starts as the current child count and serves as the fallback index, so an
            // InsertAfter target that IndexOf cannot find in Children puts the element at the end.
            int count = parentConfigurationElement.GetElementCount();

            // The placement rules are tried in the order InsertAtBeginning, InsertAtEnd,
            // InsertAfter, InsertBefore, and the first that applies wins; an element with both
            // InsertAtBeginning and InsertAfter set goes first.
            if (configurationElement.InsertAtBeginning == true)
            {
                //insert it at the beginning
                parentConfigurationElement.InsertElement(0, configurationElement);
                return;
            }
            else if (configurationElement.InsertAtEnd == true)
            {
                //insert it at the end
                parentConfigurationElement.InsertElement(parentConfigurationElement.GetElementCount(), configurationElement);
                return;
            }
            else if (String.IsNullOrEmpty(configurationElement.InsertAfter) == false)
            {
                //if parentConfigurationElement do not have a the element with configurationElement.InsertAfter, go on with the next check
                if (parentConfigurationElement.ContainsElement(configurationElement.InsertAfter))
                {
                    //otherwise insert it after the matched insert point
                    IConfigurationElement afterElement = parentConfigurationElement.GetElement(configurationElement.InsertAfter);
                    if (afterElement != null)
                    {
                        int parentNodeIndex = parentConfigurationElement.Children.IndexOf(afterElement);
                        if (parentNodeIndex >= 0)
                        {
                            // For example, with children A, B, C and InsertAfter set to B,
                            // IndexOf(B) is 1, count becomes 2, and the element lands between B
                            // and C.
                            count = parentNodeIndex + 1;
                        }
                    }

                    //insert at this index
                    parentConfigurationElement.InsertElement(count, configurationElement);
                    return;
                }
            }

            // This check is also reached when InsertAfter names a child the parent lacks, so
            // InsertBefore acts as the next choice; if neither applies, the element is appended
            // with AddElement.
            if (String.IsNullOrEmpty(configurationElement.InsertBefore) == false)
            {
                //if parentConfigurationElement do not have a the element with configurationElement.InsertBefore, hop to the end of this function
                if (parentConfigurationElement.ContainsElement(configurationElement.InsertBefore))
                {
                    IConfigurationElement beforeElement = parentConfigurationElement.GetElement(configurationElement.InsertBefore);

                    //insert it before the matched insert point
                    if (beforeElement != null)
                    {
                        int parentNodeIndex = parentConfigurationElement.Children.IndexOf(beforeElement);
                        // A not-found index of -1 maps to 0. For example, with children A, B, C
                        // and InsertBefore set to B, the index is 1 and the element goes between A
                        // and B. If GetElement returns null, count stays at the child count and
                        // the element goes at the end.
                        count = (parentNodeIndex > 0) ? parentNodeIndex : 0;
                    }

                    //insert at this index
                    parentConfigurationElement.InsertElement(count, configurationElement);
                    return;
                }
            }

            //we are here meaning everything till now failed, so simply add it to the parent.
            parentConfigurationElement.AddElement(configurationElement);
        }

        /// <summary>
        /// Function to assign parent to the element and all its children
        /// </summary>
        /// <param name="parent">parent element</param>
        /// <param name="element">child element</param>
        protected void AssignParent(IConfigurationElement parent, IConfigurationElement element)
        {
            if (parent == null || element == null)
            {
                this._Log.Error("SmartParserSection :: AssignParent : Failed to assign element to Parent, Argument is null", LogType.Application);
                return;
            }

            // Sets the parent first, then recurses into each child with this element as its
            // parent, so the whole subtree is relinked depth first; the recursion goes as deep as
            // the subtree does.
            element.Parent = parent;
            if (element.Children.Count > 0)
            {
                foreach (IConfigurationElement childElement in element.Children)
                {
                    this.AssignParent(element, childElement);
                }
            }
        }

        /// <summary>
        /// Function to insert the configuration element from the template section
        /// </summary>
        /// <param name="parent">parent to the template element</param>
        /// <param name="templateElement">template element</param>
        protected void InsertFromTemplate(IConfigurationElement parent, ConfigurationElement templateElement)
        {
            // After cloning, the copy's Parent is set to parent and each descendant's Parent to
            // its holder within the copy; the copy is then placed by its insert settings like any
            // parsed element.
            if (parent == null || templateElement == null)
            {
                this._Log.Error("SmartParserSection :: AssignParent : Argument is null", LogType.Application);
                return;
            }

            //get a deep copy of the template
            ConfigurationElement element = ObjectCopier.Clone(templateElement);

            //assign parent
            this.AssignParent(parent, element);

            //insert td the assigned parent
            this.AddElementToParent(parent, element);
        }

        /// <summary>
        /// Parse the configuration element
        /// </summary>
        /// <param name="rootConfigurationElement">IConfigurationElement from where the parsing start</param>
        /// <param name="configXmlReader">ConfigXmlReader doing the parsing</param>
        private void Parse(IConfigurationElement rootConfigurationElement, ConfigXmlReader configXmlReader)
        {
            Guard.ArgumentNotNull(rootConfigurationElement, "rootConfigurationElement");
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

            if (rootConfigurationElement == null || configXmlReader == null)
            {
                this._Log.Error("SmartParserSection :: Parse : Failed to parse the Configuration Element, Argument is null", LogType.Application);
                return;
            }

            // currentConfigurationElement is the node that new elements attach to.
            // currentParsingConfigurationElement is the element most recently created or refined,
            // and it is the starting point for finding the next parent. They start as the root and
            // null.
            IConfigurationElement currentConfigurationElement = rootConfigurationElement;
            IConfigurationElement currentParsingConfigurationElement = null;

            // Runs until Read returns false; only start elements are handled, and end tags and
            // text nodes are skipped.
            while (configXmlReader.Read())
            {
                if (configXmlReader.IsStartElement())
                {
                    string typeOf = configXmlReader.GetAttribute("typeof");
                    string name = configXmlReader.GetAttribute("name");
                    string elementName = configXmlReader.Name;

                    //all the nodes represent configuration element expect these 3, that are used to modify the existing config node.
                    if (elementName == "add" || elementName == "refine" || elementName == "remove")
                    {
                        if (string.IsNullOrEmpty(typeOf) == true)
                        {
                            this._Log.Error(string.Format("SmartParserSection :: Parse : Element {0}'s typeof attribute is missing {1}", name, string.Format("File : {0} Line {1}", configXmlReader.Filename, configXmlReader.LineNumber)), LogType.Application);
                        }
                    }

                    if (currentParsingConfigurationElement != null)
                    {
                        int currentElementDepth = configXmlReader.Depth;

                        //reposition the current configuration element, based on the current xml configXmlReader depth
                        currentConfigurationElement = currentParsingConfigurationElement;
                        // Climbs from the last parsed element until it reaches one shallower than
                        // the reader, which gives the XML parent. For example, with the root at
                        // depth 1, an add at depth 2 and a nested add at depth 3, a following add
                        // back at depth 2 climbs from 3 to 2 to 1 and attaches to the root.
                        while (currentConfigurationElement != null && currentConfigurationElement.Depth >= configXmlReader.Depth)
                        {
                            currentConfigurationElement = currentConfigurationElement.Parent;
                        }

                        //if the parent is still null throw message
                        if (currentConfigurationElement == null)
                        {
                            // When the climb runs out of parents, this is logged and
                            // currentConfigurationElement stays null for this node.
                            this._Log.Error("SmartParserSection :: Parse : Failed to Parse, Parent Configuration Element is null", LogType.Application);
                        }
                    }

                    // Every handled tag ends with continue, so only tags that fall through to
                    // default reach the generic creation after the switch.
                    switch (configXmlReader.Name)
                    {
                        // <parent>
                        //      <insert name="templateToInsert" />
                        // </parent>
                        // in the above scenario name should hold the template name that need insertion. we pull the template, add the children node(spinning off a new branch), 
                        case "insert":
                            {
                                // grab the template from section
                                ConfigurationElement templateConfigurationElement = currentParsingConfigurationElement as ConfigurationElement;
                                // The insert tag needs some element to have been parsed before it;
                                // as the first node, or when that element is not a
                                // ConfigurationElement, it is skipped without a log.
                                if (templateConfigurationElement == null)
                                {
                                    continue;
                                }

                                // get template section
                                Section templateSection = _Configuration.GetSection("templateSection");
                                // Templates come from the section registered as templateSection
                                // and are found by the insert tag's name attribute; a missing
                                // section or template skips the node without a log.
                                if (templateSection == null)
                                {
                                    continue;
                                }

                                // get the template from the template section
                                ConfigurationElement newTemplateConfigurationElement = templateSection.GetElement(name) as ConfigurationElement;
                                if (newTemplateConfigurationElement == null)
                                {
                                    continue;
                                }

                                //insert from template
                                this.InsertFromTemplate(currentConfigurationElement, newTemplateConfigurationElement);
                            }
                            // Insert does not change currentParsingConfigurationElement, so the
                            // next node's parent is still found from the element parsed before the
                            // insert.
                            continue;

                        //new configuration branch
                        case "add":
                            {
                                IConfigurationElement addedElement = string.IsNullOrEmpty(typeOf) ? null : CreateElementDefinition(typeOf);
                                if (addedElement == null)
                                {
                                    continue;
                                }
                                currentParsingConfigurationElement = addedElement;
                                // Parent and Depth are set before attributes are read and before
                                // placement, so the climb on later nodes can pass through this
                                // element.
                                currentParsingConfigurationElement.Parent = currentConfigurationElement;
                                currentParsingConfigurationElement.Depth = configXmlReader.Depth;

                                ExtractElementDefinition(configXmlReader, currentParsingConfigurationElement);

                                // A name already present under the parent is only logged at Debug
                                // level; the element is still added, so the parent can hold two
                                // children with the same name.
                                if (currentConfigurationElement.ContainsElement(currentParsingConfigurationElement.Name))
                                {
                                    this._Log.Debug(string.Format("SmartParserSection :: Parse : Element {0} is already part of configuration but added again in {1} at {2}", name, configXmlReader.Filename, configXmlReader.LineNumber), LogType.Application);
                                }

                                //add it to the parent node
                                AddElementToParent(currentConfigurationElement, currentParsingConfigurationElement);
                                // The new element becomes the attach point, so nested XML nodes
                                // become its children.
                                currentConfigurationElement = currentParsingConfigurationElement;
                                continue;
                            }

                        //extend an old configuration branch
                        case "refine":
                            {
                                // Refine looks only among the current parent's children, matched
                                // by the name attribute. Attributes present on the tag overwrite
                                // the matching properties, and all other properties keep their
                                // values.
                                if (currentConfigurationElement.ContainsElement(name))
                                {
                                    currentParsingConfigurationElement = currentConfigurationElement.GetElement(name);
                                    ExtractElementDefinition(configXmlReader, currentParsingConfigurationElement);

                                    // The refined element becomes the attach point, so tags nested
                                    // under refine add to its existing children.
                                    currentConfigurationElement = currentParsingConfigurationElement;
                                    continue;
                                }
                                else
                                {
                                    this._Log.Debug(string.Format("SmartParserSection :: Parse : Element {0} is not defined before but refined in {1} at {2}", name, configXmlReader.Filename, configXmlReader.LineNumber), LogType.Application);

                                    // A refine of an unknown name falls back to creating the
                                    // element from typeof, but appends it with AddElement
                                    // directly, so its insert settings are not applied as they are
                                    // for add.
                                    IConfigurationElement refinedElement = string.IsNullOrEmpty(typeOf) ? null : CreateElementDefinition(typeOf);
                                    if (refinedElement == null)
                                    {
                                        continue;
                                    }
                                    currentParsingConfigurationElement = refinedElement;
                                    currentParsingConfigurationElement.Parent = currentConfigurationElement;
                                    currentParsingConfigurationElement.Depth = configXmlReader.Depth;

                                    ExtractElementDefinition(configXmlReader, currentParsingConfigurationElement);

                                    currentConfigurationElement.AddElement(currentParsingConfigurationElement);
                                    currentConfigurationElement = currentParsingConfigurationElement;
                                    continue;
                                }
                            }

                        //remove an configuration branch
                        case "remove":
                            {
                                // Remove acts only on children of the current parent, matched by
                                // the name attribute, and it moves neither the attach point nor
                                // the last parsed element.
                                if (currentConfigurationElement.ContainsElement(name))
                                {
                                    currentConfigurationElement.RemoveElement(name);
                                    continue;
                                }
                                else
                                {
                                    this._Log.Debug(string.Format("SmartParserSection :: Parse : Element {0} is not defined before but removed in {1} at {2}", name, configXmlReader.Filename, configXmlReader.LineNumber), LogType.Application);
                                    continue;
                                }
                            }
                        default:
                            break;
                    }

                    // Any other tag is looked up as a typeof key by its own tag name; for example,
                    // a tag named foo needs a foo entry in configurationElementTypeSection,
                    // otherwise CreateElementDefinition logs and the node is skipped.
                    IConfigurationElement createdElement = CreateElementDefinition(configXmlReader.Name);
                    if (createdElement == null)
                    {
                        continue;
                    }
                    currentParsingConfigurationElement = createdElement;
                    currentParsingConfigurationElement.Parent = currentConfigurationElement;
                    currentParsingConfigurationElement.Depth = configXmlReader.Depth;

                    ExtractElementDefinition(configXmlReader, currentParsingConfigurationElement);

                    if (currentConfigurationElement.ContainsElement(currentParsingConfigurationElement.Name))
                    {
                        this._Log.Debug(string.Format("SmartParserSection :: Parse : Element {0} is already part of configuration but added again in {1} at {2}", name, configXmlReader.Filename, configXmlReader.LineNumber), LogType.Application);
                    }

                    AddElementToParent(currentConfigurationElement, currentParsingConfigurationElement);

                    //we make a special node that get added as a part of the tree structure but does not participate in configuration parsing
                    ConfigurationElement configurationElement = currentParsingConfigurationElement as ConfigurationElement;
                    if (configurationElement != null)
                    {
                        // Only elements named by their tag get TypeOf set from the tag here;
                        // elements from add or refine are not given a TypeOf by this method.
                        configurationElement.TypeOf = configXmlReader.Name;
                    }

                    currentConfigurationElement = currentParsingConfigurationElement;
                }
            }
        }

        #endregion Functions

        #region Overrides

        /// <summary>
        /// Process the configuration section 
        /// </summary>
        /// <param name="configXmlReader">config xml reader instance</param>
        public override void Process(ConfigXmlReader configXmlReader)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

            if (configXmlReader == null)
            {
                this._Log.Error("SmartParserSection :: Process : Failed to Process the Element, Argument is null", LogType.Application);
                return;
            }

            Section newSection = null;

            // Reusing a section already registered under this name lets a later XML section of the
            // same name add to, refine or remove from the tree built earlier, instead of starting
            // a new tree.
            if (_Configuration.HasSection(this.Name))
            {
                newSection = _Configuration.GetSection(this.Name);
            }
            else
            {
                newSection = this;
                bool addSection = _Configuration.AddSection(newSection);
                if (addSection == false)
                {
                    this._Log.Error(string.Format("SmartParserSection :: Process : Failed to add section {0} to configuration", newSection.Name), LogType.Application);
                }
            }

            // Records the reader's depth at the section tag on this instance; Parse compares
            // element Depth values against the reader's depth, so the root has to be shallower
            // than its children.
            Depth = configXmlReader.Depth;

            // Moves past the section tag so Parse starts at its first content node; if nothing can
            // be read, the file name is logged and no parsing happens.
            bool configRead = configXmlReader.Read();

            if (configRead == false)
            {
                this._Log.Error(string.Format("SmartParserSection :: Process : Failed to read the Configuration XML for the file {0}", configXmlReader.Filename), LogType.Application);
                return;
            }

            this.Parse(newSection, configXmlReader);
        }

        /// <summary>
        /// Function to dispose the section and all of its children
        /// </summary>
        /// <param name="disposing">flag to indicate dispose</param>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose empties the cache; base.Dispose runs in both cases.
            if (disposing)
            {
                //clear all the dictionary hold on to reflected type / propertyinfo
                if (_TypePropertyDictionary != null)
                {
                    Dictionary<Type, Dictionary<string, PropertyInfo>>.Enumerator propertyEnumerator = _TypePropertyDictionary.GetEnumerator();
                    while (propertyEnumerator.MoveNext() == true)
                    {
                        Dictionary<string, PropertyInfo> propertyInfos = propertyEnumerator.Current.Value;
                        if (propertyInfos != null)
                        {
                            Dictionary<string, PropertyInfo>.Enumerator innerPropertyInfoEnum = propertyInfos.GetEnumerator();
                            while (innerPropertyInfoEnum.MoveNext())
                            {
                                PropertyInfo propertyInfo = innerPropertyInfoEnum.Current.Value;
                                if (propertyInfo != null)
                                {
                                    propertyInfo = null;
                                }
                            }

                            propertyInfos.Clear();
                            propertyInfos = null;
                        }
                    }

                    _TypePropertyDictionary.Clear();
                    // ExtractElementDefinition would meet a null cache after this, so dispose only
                    // after all parsing is done.
                    _TypePropertyDictionary = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion Overrides
    }
}
