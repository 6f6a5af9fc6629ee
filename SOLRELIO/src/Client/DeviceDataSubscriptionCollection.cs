using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.Client
{
    /// <summary>
    /// A class to hold the result value items in an event args
    /// </summary>
    public class ResultValueItemsEventArgs : EventArgs
    {
        /// <summary>
        /// The read response carried by the event
        /// </summary>
        private ReadResponse _Response;

        public ReadResponse Response { get { return _Response; } }

        public ResultValueItemsEventArgs(ReadResponse response)
        {
            _Response = response;
        }
    }

    /// <summary>
    /// Subscription event arguments declaration 
    /// </summary>
    public class SubscriptionEvent : ResultValueItemsEventArgs
    {
       
        ///<summary>
        ///Constructor accepting the read response of the subscription
        ///</summary>
        public SubscriptionEvent(ReadResponse response) : base(response)
        {
        }
       
    }

    /// <summary>
    /// A keyed collection for the device subscription collections
    /// </summary>
    public class DeviceDataSubscriptionCollection : KeyedCollection<string, IDeviceDataSubscription>, IDisposable
    {
        /// <summary>
        /// To extract the key for the SOLRELIO device subscription item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(IDeviceDataSubscription item)
        {
            return item.Name;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose pattern for implimentation
        /// </summary>
        /// <param name="disposing">True if being called from Dispose()</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDeviceDataSubscription subscription in this)
                {
                    if (subscription == null) continue;
                    subscription.Unsubscribe();
                    subscription.Dispose();
                }
                this.ClearItems();
            }
        }
    }
}
