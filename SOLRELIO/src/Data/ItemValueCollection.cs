/*
 * Name-keyed collection of item values with a one-line-per-item text dump; disposing only empties
 * the collection and leaves the values themselves untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace SOLRELIO.Data
{
    public class ItemValueCollection : KeyedCollection<string, ItemValue>, IDisposable
    {
        /// <summary>
        /// Keys come straight from Name, so adding a null item throws.
        /// </summary>
        protected override string GetKeyForItem(ItemValue item)
        {
            return item.Name;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (ItemValue itemValue in this)
            {
                builder.Append(itemValue.Name);
                builder.Append(" = ");
                // Null values print as " Null ", as in "Speed =  Null ", so a missing value is
                // visible in the dump.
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
                this.ClearItems();
            }
        }
        #endregion
    }
}
