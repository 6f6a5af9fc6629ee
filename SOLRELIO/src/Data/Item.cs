using System;

namespace SOLRELIO.Data
{
    /// <summary>
    /// An item identified by its name, as read from or written to a device.
    /// </summary>
    public class Item : ItemIdentifier
    {
        public Item() { }

        public Item(string itemName) : base(itemName) { }

        public Item(ItemIdentifier item) : base(item) { }
    }
}
