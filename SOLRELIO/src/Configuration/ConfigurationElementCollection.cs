/*
 * Holds configuration elements in a keyed collection so they can be looked up by Name as well as
 * by position. The key comes from GetKeyForItem, ToArray returns the items typed as
 * ConfigurationElement, and Dispose disposes every item before emptying the collection.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Collection class for any type of ConfigurationElement item
    /// </summary>
    [Serializable]
    public class ConfigurationElementCollection : KeyedCollection<String, IConfigurationElement>, IDisposable
    {
        public ConfigurationElementCollection()
        {
        }

        /// <summary>
        /// A null item is keyed by the empty string; KeyedCollection rejects a second item with an
        /// existing key, so duplicate names throw on add.
        /// </summary>
        protected override String GetKeyForItem(IConfigurationElement item)
        {
            if (item == null)
            {
                return String.Empty;
            }

            return item.Name;
        }

        public ConfigurationElement[] ToArray()
        {
            ConfigurationElement[] arrayConfigurationElements = new ConfigurationElement[Count];
            for (int i = 0; i < Count; i++)
            {
                // Items that are not ConfigurationElement become null entries, keeping indexes
                // aligned.
                arrayConfigurationElements[i] = this.Items[i] as ConfigurationElement;
            }

            return arrayConfigurationElements;
        }
               

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Dispose method as specified in DisposePattern
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                IEnumerator ienum = this.GetEnumerator();

                if (ienum != null)
                {
                    while (ienum.MoveNext())
                    {
                        IConfigurationElement ConfigItem = ienum.Current as IConfigurationElement;
                        if (ConfigItem != null)
                        {
                            ConfigItem.Dispose();
                            ConfigItem = null;
                        }
                    }//while
                }
                // Emptied after disposing so the collection no longer hands out disposed elements.
                this.ClearItems();
            }
        }
        #endregion
    }
}
