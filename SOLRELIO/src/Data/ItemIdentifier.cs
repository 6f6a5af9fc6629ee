using System;
using System.Text;
using SOLRELIO.Util;
using System.ComponentModel;

namespace SOLRELIO.Data
{
    public class ItemIdentifier : ICloneable, INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// get/set the item name, name only (no path)
        /// Must begin with a alpha char.
        /// Item Name will forms the partial oo full qualified Unique name
        /// Unique name is an identifier used by the Client to communicate with DPI Server
        /// </summary>
        public string Name {
            get{ return m_ItemName; } 
            set { m_ItemName = value; }
        }

        /// <summary>
        /// get/set the item name, normally patch only
        /// the full qualified UniqueName = szItemPath + "." + szItemName
        /// </summary>
        public string ItemPath {
            get{ return m_ItemPath; } 
            set{ m_ItemPath = value; }
        }

        /// <summary>
        /// get/set the client handle.
        /// If available this handle will be return in all corresponding callbacks.
        /// Normally this handle is the SubscribedItem index
        /// </summary>
        public object ClientHandle {
            get{ return m_ClientHandle; } 
            set{ m_ClientHandle = value; }
        }

        /// <summary>
        /// get/set the returned server handle. 
        /// This handle must be unique within one subscription except =0,
        /// it identifies the item in all real data and write callbacks.
        /// if =0 (invalid) than this item is strored as an item invalid.
        /// Strored server items are returned within the refresh only.
        /// </summary>
        public object ServerHandle {
             get{ return m_ServerHandle; } 
            set{ m_ServerHandle = value; }
        }

        private string m_ItemName;
        private string m_ItemPath;
        private object m_ClientHandle;
        private object m_ServerHandle;

        /// <summary>
        ///  each item has a unique item identifier
        /// </summary>
        public string Key
        {
            get
            {
                StringBuilder key = new StringBuilder(64);   // item path + item name + data source (64 chars for default config)
                key.Append(Name == null ? "null" : Name).Append("\r\n");
                key.Append(ItemPath == null ? "null" : ItemPath);
                return key.ToString();
            }
        }

        /// <summary>
        ///  the default ItemIdentifier constructor  
        /// </summary>
        public ItemIdentifier() {}

        /// <summary>
        /// a user specified ItemIdentifier constructor
        /// </summary>
        /// <param name="itemName"></param>
        public ItemIdentifier(string itemName)
        {
            ItemPath = null;
            Name = itemName;
        }

        /// <summary>
        /// a user specified ItemIdentifier constructor
        /// </summary>
        /// <param name="itemPath"></param>
        /// <param name="itemName"></param>
        public ItemIdentifier(string itemPath, string itemName)
        {
            ItemPath = itemPath;
            Name = itemName;
        }

        public ItemIdentifier(ItemIdentifier itemID) 
        {
            if (itemID != null) {
                ItemPath = itemID.ItemPath;
                Name = itemID.Name;
                ClientHandle = itemID.ClientHandle;
                ServerHandle = itemID.ServerHandle;
            }
        }

        /// <summary>
        /// perform a clone operation on an ItemIdentifier object
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        protected PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                _PropertyChanged += value;
            }
            remove {
                _PropertyChanged -= value;
            }
        }

        protected void OnPropertyChanged (string info) {
            if (_PropertyChanged != null) {
                _PropertyChanged (this, new PropertyChangedEventArgs (info));
            }
        }

        public void Dispose () {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        protected virtual void Dispose (bool disposing) {}
    }
}
