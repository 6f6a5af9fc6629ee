/*
 * Event signature carrying a source object and WriteItemsEventArgs for item writes.
 */
using SOLRELIO.Client;

namespace SOLRELIO.Delegates
{
    public delegate void BeforeWriteItemsEventDelegate(object source, WriteItemsEventArgs eventArgs);   
}
