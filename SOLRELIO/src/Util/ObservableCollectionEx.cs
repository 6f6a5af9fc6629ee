using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

using SOLRELIO.Util; 

namespace SOLRELIO.Util   
{
    /// <summary>
    /// Observable collection that delivers change notifications on each subscriber's own dispatcher
    /// thread when needed, so WPF-bound handlers are not called from another thread.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Redeclares the event with its own backing delegate; OnCollectionChanged below reads this
        /// one, so subscribers are reached only through it.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                var eh = CollectionChanged;
                if (eh != null)
                {

                    // The invocation list is walked so that each handler can be routed to its own
                    // thread separately.
                    Delegate[] dels = eh.GetInvocationList();
                    foreach (NotifyCollectionChangedEventHandler del in dels)
                    {
                        DispatcherObject dispObj = del.Target as DispatcherObject;
                        if (dispObj != null && !dispObj.CheckAccess())
                        {
                            // The target belongs to another thread, so Invoke runs the handler on
                            // that dispatcher at DataBind priority and blocks this thread until it
                            // returns.
                            dispObj.Dispatcher.Invoke(DispatcherPriority.DataBind, del, this, new object[] { e });
                        }
                        else
                        {
                            // Handlers whose target is not a DispatcherObject, including static
                            // methods with no target, run directly on the calling thread.
                            del(this, e);
                        }
                    }
                }
            }
        }
    }
}
