/*
 * Holds Items keyed by their Name, so lookups by name go through the collection's internal
 * dictionary, and adding a second item with the same name makes Add throw ArgumentException.
 * Helpers build items from plain names, find a position by name, copy the items to an array and
 * print the names, and Dispose empties the collection.
 */
namespace SOLRELIO.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    
    /// <summary>
    /// Item Collection
    /// </summary>
    public class ItemCollection : KeyedCollection<string, Item>, IDisposable
    {
        /// <summary>
        /// get key for Item
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns>Item Name</returns>
        protected override string GetKeyForItem(Item item)
        {
            // An item whose Name is null is still stored, but it gets no dictionary entry and
            // cannot be found by key.
            return item.Name;
        }

        /// <summary>
        /// Produces a string from the keys
        /// </summary>
        /// <returns>A string</returns>
        public override string ToString()
        {
            return string.Join(", ", this.Select(item => item.Name));
        }

        /// <summary>
        /// Adds an set of items
        /// </summary>
        /// <param name="items">Items</param>
        public void AddItems(params string[] items)
        {
            // Each name becomes a new Item. A duplicate name throws partway through, and the names
            // before it stay added.
            foreach (string item in items)
            {
                this.Add(new Item(item));
            }
        }

        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>key index</returns>
        public int IndexOf(string name)
        {
            // Scans by position and compares names with ==, returning the first match or -1. For
            // example, with A and B stored, IndexOf("B") is 1 and IndexOf("b") is -1.
            for (int index = 0; index < this.Count; index++)
            {
                if (this[index].Name == name)
                {
                    return index;
                }
            }

            return -1;
        }

        #region Array ToArray() Members
        
        /// <summary>
        /// Anyarray to array.
        /// </summary>
        /// <returns>Array of Items</returns>
        public Item[] ToArray() 
        {
            // The array is a snapshot; later changes to the collection do not affect it.
            Item[] items = new Item[this.Count];
            this.CopyTo(items, 0);
            return items;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose Method
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected Dispose
        /// </summary>
        /// <param name="disposable">bool</param>
        private void Dispose(bool disposable)
        {
            // Only the items and the name index are cleared. The Items themselves are not
            // disposed, and the collection can still be used afterwards.
            if (disposable == false)
            {
                return;
            }

            // Clear the collection items.
            this.ClearItems();
        }

        #endregion
    }
}
