/*
 * Observable collection of EnumItem objects that can look up an item by name and disposes its
 * items when it is disposed.
 */
using System;

using SOLRELIO.Util;

namespace SOLRELIO.Client
{
    public class Enumeration : ObservableCollectionEx<EnumItem>, IDisposable
    {
        /// <summary>
        /// Scans the items in order and compares Name with ordinal string equality; the first match
        /// is returned, or null when nothing matches, including on an empty collection.
        /// </summary>
        public EnumItem GetEnumItem(String name)
        {
            foreach (EnumItem item in this)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Each non-null item is disposed before ClearItems empties the list, so listeners
                // get the reset notification after the items are already disposed.
                foreach (EnumItem item in this)
                {
                    if (item == null) continue;
                    item.Dispose();
                }
                this.ClearItems();
            }
        }
    }
}
