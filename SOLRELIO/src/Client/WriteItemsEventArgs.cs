/*
 * Passes a write's item value collection to handlers; it keeps the reference it was given and
 * exposes it read-only.
 */
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    public class WriteItemsEventArgs
    {
        private SOLRELIO.Data.ItemValueCollection _itemValueCollection;

        public SOLRELIO.Data.ItemValueCollection ItemValueCollection
        {
            get { return _itemValueCollection; }
        }

        public WriteItemsEventArgs(ItemValueCollection itemValueCollection)
        {
            _itemValueCollection = itemValueCollection;
        }
    }
}
