using System;
using SOLRELIO.Core;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Delegate that is triggered when devices are expired.
    /// </summary>
    public delegate void DeviceSubscriptionEventDelegate(object sender, SubscriptionEvent eventArgs);

    /// <summary>
    /// IDeviceDataSubscription interface.
    /// </summary>
    public interface IDeviceDataSubscription : IDisposable
    {
        /// <summary>
        /// Orchestration Session id
        /// </summary>
        string SessionId { get; }

        /// <summary>
        /// Name assigned to the Subscription Object..
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The interval at which polling data should get refreshed.
        /// </summary>
        int SubscriptionInterval { get; set; }

        /// <summary>
        ///  Determines if the orchestation session that has 
        ///  subscriptions need to pause the  subscriptions that 
        ///  doesnot  needed to be updated , after the a refresh      
        ///  data operation .
        ///  if the flag is set this flag, the Subscription  
        ///  will process request immediatly .
        /// </summary>
        bool isUpdateOnce { get; set; }
        /// <summary>
        /// This propery tells the client that this subscription has read its 
        /// data once.
        /// </summary>

        bool UpdatedOnce { get; set; }

        /// <summary>
        /// Determines if the time lapsed since last polling has 
        /// exceeded the specifed subscription interval
        /// </summary>
        bool IsExpired { get; }

        /// <summary>
        /// Determines if the subscription needs to be updated at the current instance
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// The Priority of the items held in the given subscription 
        /// </summary>
        Priorities Priority { get; set; }

        /// <summary>
        /// Opens a subscriptions to the defined items.
        /// </summary>
        void Subscribe();

        /// <summary>
        /// Closes the subscription for the defined items.
        /// </summary>
        void Unsubscribe();

        /// <summary>
        /// Adds an item to the subscription
        /// Adding an Item, can only be done when subscription has not been created.
        /// </summary>
        /// <param name="item">The item to be added</param>
        void AddItem(Item item);

        /// <summary>
        /// Adds an ItemCollection to the subscription
        /// Adding an Item, can only be done when subscription has not been created.
        /// </summary>
        /// <param name="items">The Collection to be added</param>
        void AddItems(ItemCollection items);

        /// <summary>
        /// Removes an item from the subscription.
        /// Removing an Item, can only be done when subscription has not been created.
        /// </summary>
        /// <param name="itemName">Item to be removed.</param>
        void RemoveItem(string itemName);

        /// <summary>
        /// Determines if the item is part of this subscription
        /// </summary>
        /// <param name="itemName">The item to be searched in the subscription</param>
        /// <returns>True, if the item is present</returns>
        bool ContainsItem(string itemName);

        /// <summary>
        /// Event Meant to notify interested objects an when
        /// Subscription is expired.
        /// </summary>
        event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent;

        /// <summary>
        /// It invokes the Execute method of the subscription based on the configured time interval..
        /// </summary>
        void Execute();

        /// <summary>
        /// Returns a string representation of all the items with their corresponding values.
        /// </summary>
        /// <returns>The string representation of the items</returns>
        string ToString();

        /// <summary>
        /// This method returns device itemcollection.
        /// </summary>
        /// <returns></returns>
        ItemCollection GetItems();
    }
}
