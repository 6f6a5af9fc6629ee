/*
 * Holds ItemResult objects keyed by Name, the result collection carried by WriteResponse. Adding a
 * duplicate name throws. ToString lists one name per line, ending with a line break, and ToArray
 * copies the results into an array.
 */
namespace SOLRELIO.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Dynamic;
    using System.Text;

    public class ItemResultCollection : KeyedCollection<string, ItemResult>
    {
        /// <summary>
        /// Gets the key for item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>key</returns>
        protected override string GetKeyForItem(ItemResult item) { return item.Name; }

        #region Override Methods

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ItemResult item in this)
            {
                sb.Append(item.Name);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        #endregion

        #region Array ToArray() Members

        /// <summary>
        /// Anyarray to array.
        /// </summary>
        /// <returns>Items</returns>
        public Item[] ToArray() 
        {
            // The array is created as ItemResult[] and returned as Item[], so storing a plain Item
            // in the returned array throws ArrayTypeMismatchException.
            ItemResult[] items = new ItemResult[this.Count];
            this.CopyTo(items, 0);
            return items;
        }

        #endregion
    }
}
