/*
 * Name-keyed collection of read results with a check for whether a named result carries a value,
 * plus the same one-line-per-item text dump as ItemValueCollection; disposing only empties it.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace SOLRELIO.Data
{
    public class ItemValueResultCollection : KeyedCollection<string, ItemValueResult>, IDisposable
    {
        protected override string GetKeyForItem(ItemValueResult item)
        {
            return item.Name;
        }

        /// <summary>
        /// Returns true only when the name is present and both the stored result and its Value are
        /// non-null. A missing name returns false, while a null name makes Contains throw.
        /// </summary>
        public bool HasValidValue(string name)
        {
            if (this.Contains(name) && this[name] != null
                && this[name].Value != null)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (ItemValueResult itemValue in this)
            {
                builder.Append(itemValue.Name);
                builder.Append(" = ");
                if (itemValue.Value == null)
                {
                    builder.Append(" Null ");
                }
                else
                {
                    builder.Append(itemValue.Value.ToString());
                }
                builder.AppendLine();
            }
            return builder.ToString();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ClearItems removes the entries without disposing the results.
                this.ClearItems();
            }
        }
        #endregion
    }
}
