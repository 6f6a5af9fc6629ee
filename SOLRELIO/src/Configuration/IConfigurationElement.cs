/*
 * Contract for a node in a configuration tree: each element has a name, a parent, a depth and a
 * read-only view of its children, and can add, insert, count, look up and remove child elements.
 */
using System;

namespace SOLRELIO.Configuration
{
    public interface IConfigurationElement : IDisposable
    {
        string Name { get; }
        ReadOnlyObservableConfigurationElementCollection Children { get; }
        IConfigurationElement Parent { get; set; }
        int Depth { get; set; }
        string TypeOf { get; set; }
        /// <summary>
        /// InsertBefore, InsertAfter, InsertAtBeginning and InsertAtEnd hold placement hints for
        /// the element among its siblings.
        /// </summary>
        string InsertBefore { get; set; }
        string InsertAfter { get; set; }
        bool InsertAtBeginning { get; set; }
        bool InsertAtEnd { get; set; }

        IConfigurationElement GetElement(string elementName);
        bool ContainsElement(string elementName);
        bool RemoveElement(string elementName);
        bool RemoveElement(IConfigurationElement configElement);
        bool AddElement(IConfigurationElement configElement);
        bool InsertElement(int index, IConfigurationElement configElement);
        /// <summary>
        /// Removes by position; the other RemoveElement overloads take a name or an element
        /// reference.
        /// </summary>
        bool RemoveElement(int position);
        int GetElementCount();
    }
}
