using System;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Mediators incapsulate controller behaviors and leaves the Controller decoupled.
    /// </summary>
    public interface IWidgetMediator : IDisposable
    {
        string Name { get; }
        void Initialize();
        void InitializeSubscription();
        void BeforeCloseWidget();
        void OnWidgetActivate();
        void OnWidgetDeactivate();
        void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs);
        void AfterSubscribe(object sender, SubscriptionEvent eventArgs);
        void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs);
        /// <summary>
        /// If you can set the values before the read request goes out, use this event.
        /// </summary>
        /// <param name="itemsToReadCollection">The cached prepare items.</param>
        void BeforeReadItems(ItemCollection itemsToReadCollection);

        /// <summary>
        /// This event occurs after the items have been written.
        /// If you need to set values from the results that came back, use this event.
        /// </summary>
        /// <param name="source">source of the widget</param>
        /// <param name="eventArgs">see {@link ResultItemsEventArgs}</param>
        void AfterWriteItems(object source, ResultItemsEventArgs eventArgs);

        /// <summary>
        /// User value on data item changed
        /// </summary>
        /// <param name="sender">send from here</param>
        /// <param name="eventArgs">argument related with event</param>
        void UserValueChanged(object sender, DataItemEventArgs eventArgs);

        /// <summary>
        /// Device value on data item changed
        /// </summary>
        /// <param name="sender">send from here</param>
        /// <param name="eventArgs">argument related with event</param>
        void DeviceValueChanged(object sender, DataItemEventArgs eventArgs);
        void OnUserSelect(object sender, EventArgs eventArgs, IDataItem dataItem);
    }
}
