using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Localization;
namespace SOLRELIO.UI
{
    /// <summary>
    /// This is the {@link Widget} controller interface.  It can be used to create a different
    /// Controller for a different Widget if the widget meets this API.  
    /// The {@link WidgetController} is an implementation of this controller.
    /// </summary>
    public interface IWidgetController : IDisposable
    {
        string SessionID { get; }

        bool IsActive { get; }
        IWidget Widget { get; set; }

        bool IsDirty { get; }

        string Name { get; }

        ControlDefinition Definition { get; set; }
        DataItemCollection BindableItemCollection { get; }

        bool IsSubscribable { get; set; }

        bool Initialize();

        event WidgetHotStateChangeDelegate WidgetHotStateChanged;
        event HelpLabelChangedDelegate HelpLabelChanged;
        event HelpTextChangedDelegate HelpTextChanged;

        MediatorCollection MediatorCollection { get; }
        IClientDevice Device { get; set; }

        IResourceProvider ResourceProvider { get; }

        DeviceDataSubscriptionCollection WidgetSubscriptions { get; }

        /// <summary>
        /// This operation checks constraints to see can we subscribe to all the items.
        /// If an item is not supported or allowed we do not subscribe to any items.
        /// </summary>
        /// <returns>true if we can subscribe otherwise false.</returns>
        bool CanSubscribe();

        /// <summary>
        /// This operation will subscribe to all items.
        /// </summary>
        void Subscribe();

        /// <summary>
        /// This operation will unsubscribe to all items.
        /// </summary>
        void UnSubscribe();

        IDeviceDataSubscription CreateSubscription(SubscriptionDefinition subscriptionDefintion);


        void SubscribeItem(string itemName);
        void SubscribeItem(Item item);

        void Subscribe(IDeviceDataSubscription subscription);
        void UnSubscribe(IDeviceDataSubscription subscription);

        void UnsubscribeItem(string itemName);

        bool ExecuteEvent(string eventName);

        void AddControl(IControl control);
        void AddFeature(string feature);

        void RemoveControl(IControl control);

        IControl GetControl(string name);

        void RefreshControls();
        void RefreshFormattedValue();
        void SetHotItem(Item item);
        void SetHotItem(string itemName);
        void SetHotItems(ItemCollection itemCollection);
        void ClearHotItem(Item item);
        void ClearHotItem(string itemName);
        void ClearHotItems(ItemCollection itemResultCollection);
        void ClearAllHotItems();
        void ClearInvalidHotItems();
        void ClearHotItemsBySource(string source);
        void ClearHotItem(ItemResult itemResult);
        void ClearHotItems(ItemResultCollection itemResultCollection);
        ItemValue GetItemValue(string itemName);
        ItemValue GetItemValue(Item item);
        IDataItem GetItem(string itemName);
        void ClearControlDictionary();
        ItemValueCollection GetHotItems();
        bool IsInValidHotItemsExist();
        ItemValueCollection GetHotItemsBySource(string source);
        void RefreshAsync();
        void RefreshAsync(Priorities priority, ItemCollection itemsToRead);
        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceReadcallback);
        IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback);
        IAsyncResult WriteHotItemsAsync(Priorities priority, DeviceWriteCallback callback = null);

        /// <summary>
        /// Gets the value associated with the specified key from Items dictionary.
        /// </summary>
        /// <param name="itemName">The key of the value to get</param>
        /// <returns>The value of the key, or null if key could not be found in Items</returns>
        object GetValue(string itemName);

        /// <summary>
        /// Sets a value on the IDataItem with dataItemName in the found in the FindControl dictionary 
        /// using the name as the key, or if the IDataItem is not found, set the widget's Item Dictionary.
        /// </summary>
        /// <param name="name">data item name or dictionary key in Items</param>
        /// <param name="value">any object type</param>        
        void SetValue(string name, object value);

        /// <summary>
        /// Sets a value on the IDataItem with dataItemName in the found in the FindControl dictionary 
        /// using the name as the key, or if the IDataItem is not found, set the widget's Item Dictionary
        /// and set the isUserOperation flag to true.
        /// </summary>
        /// <param name="name">data item name or dictionary key in Items</param>
        /// <param name="value">any object type</param>   
        void SetUserValue(string name, object value);

        /// <summary>
        /// Gets the first data item in control dictionary using "DataItemName" as the key.
        /// If the item is not found, create it and add to the list.
        /// </summary>
        /// <param name="dataItemName">name of control DataItemName</param>
        /// <returns>null if not found else IDataItem</returns>
        IDataItem GetOrCreateBindableDataItem(string dataItemName);

        /// <summary>
        /// Checks to see if item exists in the IDataItems in the ControlDictionary.
        /// </summary>
        /// <param name="itemName">DataItemName to search for</param>
        /// <returns>true if we found the item otherwise false.</returns>
        bool IsItemExists(string itemName);

        /// <summary>
        /// Sets an object in the Items dictionary.
        /// </summary>
        /// <param name="key">key of item in the Items dictionary</param>
        /// <param name="value">any value object</param>
        void SetObject(string key, object value);

        /// <summary>
        /// Gets an object in the Items dictionary.
        /// </summary>
        /// <param name="key">The key or name for this object</param>
        /// <returns>An object.</returns>
        object GetObject(string key);

        /// <summary>
        /// This operation event will trigger if the help text is changed with the control in the widget
        /// has focus changes.
        /// </summary>
        /// <param name="text">The text to display</param>
        void ShowControlHelp(string text);

        /// <summary>
        /// This operation event will trigger if the help label is changed with the control in the widget
        /// has focus changes.
        /// </summary>
        /// <param name="text">The text to display</param>
        void ShowControlLabel(string text);

        void Close();
        void CancelRequests();
        bool HandleErrorWarningMessages(WriteResponse writeResponse);
        bool HandleErrorWarningMessages(ResultItemsEventArgs eventArgs);
        void CancelChanges();
        bool HandleErrorWarningMessages(ReadResponse readResponse);
        void Activate();
        void Deactivate();

        void OnWidgetHotStateChanged();

        void OnDeviceConfigurationChanged();

        void RegisterMediator(IWidgetMediator mediator);
        void UnRegisterMediator(IWidgetMediator mediator);

        void EnableControl(string controlName);
        void DisableControl(string controlName);
        void ShowControl(string controlName);

        void HideControl(string controlName);

        void EnableControls(string[] controls);
        void DisableControls(string[] controls);
        void ShowControls(string[] controls);
        void HideControls(string[] controls);
    }

    public delegate void WidgetHotStateChangeDelegate();
}
