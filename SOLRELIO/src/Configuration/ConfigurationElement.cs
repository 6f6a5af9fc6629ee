/*
 * Models one node of a named configuration tree. Each element carries string attributes, insertion
 * hints and a collection of child elements keyed by their Name. AddElement, InsertElement and
 * RemoveElement change that collection and set a dirty flag. GetChildren, and the Children
 * property through it, rebuild a cached read-only view only when that flag is set. Equality and
 * hashing use Name alone. Dispose releases both collections and nulls them, after which the
 * element count is 0 and add and remove calls return false.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.Configuration
{
    [Serializable]
    public class ConfigurationElement : IConfigurationElement, IDisposable
    {
        #region Declaration

        /// <summary>
        /// Set by each method here that changes _Children, so GetChildren knows the cached view is
        /// stale. It is not serialized, but a deserialized element also has a null cache, so the
        /// view is rebuilt on first use anyway.
        /// </summary>
        [NonSerialized()]
        private bool _ReadCollectionDirty = false;

        [NonSerialized()]
        private ReadOnlyObservableConfigurationElementCollection _ReadOnlyCollection = null;
              

        private string _Value = null;
        private string _Type = null;
        /// <summary>
        /// Serialized child elements; Contains, the indexer and Remove address them by element
        /// Name. AddElement can replace this reference with another element's collection, and
        /// Dispose sets it to null.
        /// </summary>
        private ConfigurationElementCollection _Children = null;
        [NonSerialized()]
        private IConfigurationElement _Parent = null;

        #endregion
        #region Accessors

        [ConfigXMLField("value")]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        [ConfigXMLField("name")]
        public string Name
        {
            get;
            set;
        }

        [ConfigXMLField("label")]
        public string Label
        {
            get;
            set;
        }

        public int Depth
        {
            get;
            set;
        }

        [ConfigXMLField("typeof")]
        public string TypeOf
        {
            get;
            set;
        }

        [ConfigXMLField("type")]
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        [ConfigXMLField("insertBefore")]
        public string InsertBefore
        {
            get;
            set;
        }

        [ConfigXMLField("insertAfter")]
        public string InsertAfter
        {
            get;
            set;
        }

        [ConfigXMLField("insertAtBeginning")]
        public bool InsertAtBeginning
        {
            get;
            set;
        }

        [ConfigXMLField("insertAtEnd")]
        public bool InsertAtEnd
        {
            get;
            set;
        }

        /// <summary>
        /// Goes through the virtual GetChildren, so a subclass override also changes what this
        /// property returns.
        /// </summary>
        public ReadOnlyObservableConfigurationElementCollection Children
        {
            get
            {
                return this.GetChildren();
            }
        }

        public IConfigurationElement Parent
        {
            get
            {
                return this._Parent;
            }
            set
            {
                this._Parent = value;
            }
        }
        #endregion

        #region Constructors

        public ConfigurationElement()
        {
            this.InsertAfter = string.Empty;
            this.InsertBefore = string.Empty;
            this.InsertAtBeginning = false;
            this.InsertAtEnd = false;
            // The child collection exists from construction, so the null checks in the methods
            // below only take effect after Dispose.
            this._Children = new ConfigurationElementCollection();

        }

        public ConfigurationElement(string elementName)
            : this()
        {
            // Name is the key for child lookup, for replacement in AddElement and for Equals and
            // GetHashCode, so it is checked before being stored.
            Guard.StringNotNullOrEmpty(elementName, "elementName");
            this.Name = elementName;
        }
        #endregion

        #region Methods


        public bool RemoveElement(int position)
        {
            bool result = false;
            if (_Children == null)
            {
                return result;
            }

            // Valid positions are 0 to Count - 1; for example, with three children, position 3 or
            // -1 returns false and removes nothing.
            if (position < 0 || _Children.Count <= position)
            {
                return result;
            }
            this._Children.RemoveAt(position);
            this._ReadCollectionDirty = true;
            return result = true;
        }

        /// <summary>
        /// Repeated calls return the same cached instance; a new one is built only on first use or
        /// after a change has set the dirty flag.
        /// </summary>
        public virtual ReadOnlyObservableConfigurationElementCollection GetChildren()
        {
            if (this._ReadCollectionDirty || this._ReadOnlyCollection == null)
            {
                this._ReadOnlyCollection = ReadOnlyObservableConfigurationElementCollection.ToReadOnlyCollection(this._Children);
                this._ReadCollectionDirty = false;
            }
            return this._ReadOnlyCollection;
        }

        /// <summary>
        /// Unlike GetChildren, this builds a new view on every call and neither reads nor updates
        /// the cache or the dirty flag.
        /// </summary>
        protected virtual ReadOnlyObservableConfigurationElementCollection GetOrderedChildrenCollection()
        {
            return ReadOnlyObservableConfigurationElementCollection.ToReadOnlyCollection(this._Children);
        }


        public IConfigurationElement GetElement(string elementName)
        {
            IConfigurationElement element = null;
            Guard.StringNotNullOrEmpty(elementName, "elementName");
            if (elementName == null)
                return element;

            // Yields null when no child has this name.
            if (this._Children != null && this._Children.Contains(elementName))
                element = this._Children[elementName];

            return element;
        }

        public bool ContainsElement(string elementName)
        {
            if (!string.IsNullOrEmpty(elementName))
            {
                Guard.StringNotNullOrEmpty(elementName, "elementName");
            }
            return this._Children != null && this._Children.Contains(elementName);
        }

        public bool RemoveElement(string elementName)
        {
            bool result = false;

            Guard.StringNotNullOrEmpty(elementName, "elementName");
            if (string.IsNullOrEmpty(elementName))
                return result;
            if (ContainsElement(elementName))
            {
                // The element is fetched only to hand it to the overload below, which removes by
                // the element's Name.
                IConfigurationElement element = _Children[elementName];
                if (element != null)
                    result = RemoveElement(element);
            }
            return result;
        }

        public bool RemoveElement(IConfigurationElement configurationElement)
        {
            bool result = false;

            Guard.ArgumentNotNull(configurationElement, "configurationElement");

            if (configurationElement == null)
                return result;

            // Removal is by name, so a different instance that merely shares a child's Name
            // removes that child.
            if (this.ContainsElement(configurationElement.Name) && _Children != null)
            {
                result = this._Children.Remove(configurationElement.Name);
                this._ReadCollectionDirty = true;
            }

            return result;
        }

        public int GetElementCount()
        {
            if (_Children == null)
            {
                return 0;
            }
            return _Children.Count;
        }

        public bool AddElement(IConfigurationElement configurationElement)
        {
            bool result = false;

            Guard.ArgumentNotNull(configurationElement, "configurationElement");
            if (configurationElement == null)
                return result;

            if (this._Children == null)
            {
                return result;
            }
            // A child with the same Name is replaced rather than duplicated. The old one is
            // removed first, and when both are ConfigurationElement the new element takes over the
            // old one's children.
            if (this._Children.Contains(configurationElement.Name))
            {
                IConfigurationElement oldElement = this._Children[configurationElement.Name];
                this.RemoveElement(configurationElement);
                if (configurationElement is ConfigurationElement && oldElement is ConfigurationElement)
                {
                    ConfigurationElement newElementAsConfigEle = configurationElement as ConfigurationElement;
                    ConfigurationElement oldElementAsConfigEle = oldElement as ConfigurationElement;
                    // A reference assignment: both elements now share one child collection object,
                    // and whatever children the new element held before are no longer reachable
                    // through it.
                    newElementAsConfigEle._Children = oldElementAsConfigEle._Children;
                }

            }

            this._Children.Add(configurationElement);
            // Marks the cache stale so the next GetChildren call builds a view that includes this
            // element.
            this._ReadCollectionDirty = true;
            return result = true;
        }


        public bool InsertElement(int index, IConfigurationElement configElement)
        {
            bool result = false;

            if (configElement == null)
                return result;

            // An index equal to Count is accepted and appends; with two children, index 2 inserts
            // last and index 3 returns false. Unlike AddElement, no check is made here for a child
            // with the same Name.
            if (index == -1 || this._Children.Count < index)
            {
                return result;
            }

            this._ReadCollectionDirty = true;
            this._Children.Insert(index, configElement);
            return result = true;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Hash and equality both depend only on Name, which keeps them consistent. An element with
        /// no Name hashes to 0 and is equal to nothing, not even itself.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Name == null)
                return 0;
            return Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (Name == null)
                return false;

            ConfigurationElement configElement = obj as ConfigurationElement;

            if (configElement == null)
                return false;

            return Name.Equals(((ConfigurationElement)obj).Name);
        }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void Initialize()
        {

        }
        #endregion

        #region Disposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The collections are released only when disposing is true. Afterwards _Children is null,
        /// so GetElementCount returns 0 and AddElement and RemoveElement return false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._Children != null)
                {
                    this._Children.Dispose();
                    this._Children = null;
                }
                if (this._ReadOnlyCollection != null)
                {
                    this._ReadOnlyCollection.Dispose();
                    this._ReadOnlyCollection = null;
                }
            }
        }
        #endregion
    }
}
