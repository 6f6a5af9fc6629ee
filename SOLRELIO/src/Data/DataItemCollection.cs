/*
 * Keyed list of data items looked up by name; when disposed, it disposes every item it holds and
 * then empties itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
    public class DataItemCollection : KeyedCollection<string, IDataItem>, IDisposable
    {
        protected override string GetKeyForItem(IDataItem item)
        {
            // A null item gets the empty-string key, so adding a second null item, or an item
            // whose name is empty, collides with it and Add throws.
            if (item == null)
            {
                return string.Empty;
            }
            return item.Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                IEnumerator<IDataItem> enumerator = this.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IDataItem item = enumerator.Current;
                    if (item != null)
                    {
                        item.Dispose();
                        item = null;
                    }
                }

                this.Clear();
            }
        }
    }
}
