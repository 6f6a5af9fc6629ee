/*
 * Connects one widget's configured subscriptions, mediators, controls and bindable data items to a
 * device. Initialize builds subscriptions and mediators from the widget's ControlDefinition, and
 * GetOrCreateBindableDataItem creates the named data items and hooks their change events. Activate
 * refreshes device features and formatters, reads the items that no configured subscription
 * covers, and starts the subscriptions. Incoming values go into _BindableItemCollection and the
 * related-item map, but subscription pushes skip items the user has edited ("hot"); mediators are
 * then notified. WriteHotItemsAsync sends the hot items, clears their hot flags on success,
 * updates device variables and records an audit trail, all tagged with this controller's
 * _SessionID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Localization;
using SOLRELIO.Configuration;
using System.Linq;
using SOLRELIO.Delegates;
using System.Windows.Threading;
using System.Windows;
using SOLRELIO.Feature;
namespace SOLRELIO.Controls
{
    /// <summary>
    /// Represents a widget controller.
    /// Implements an IWidgetController.
    /// </summary>
    public class WidgetController : IWidgetController, IDisposable
    {
        #region Private members
        /// <summary>
        /// Set by Activate and cleared by Deactivate; OnDeviceConfigurationChanged refreshes the
        /// device feature set only while this is true.
        /// </summary>
        private bool _IsActive = false;
        protected ILogger _Log = null;
        /// <summary>
        /// Captured by the Widget setter when the widget is a FrameworkElement; the write and read
        /// callbacks use it with BeginInvoke to post the caller's callback to that element's
        /// dispatcher thread.
        /// </summary>
        protected Dispatcher _Dispatcher = null;
        /// <summary>
        /// Maps a control definition name to every control registered under it, so several controls
        /// can share one name; GetControl returns the first one added.
        /// </summary>
        protected Dictionary<string, List<IControl>> _ControlDictionary = new Dictionary<string, List<IControl>>();
        /// <summary>
        /// The central store of bindable data items, looked up by item name through Contains and
        /// the name indexer; hot state, reads, writes and formatting all work from it.
        /// </summary>
        protected DataItemCollection _BindableItemCollection = new DataItemCollection();
        /// <summary>
        /// Free-form bag used only by SetObject and GetObject; a second SetObject with the same key
        /// replaces the earlier value.
        /// </summary>
        private Dictionary<string, object> _ObjectCollections = new Dictionary<string, object>();
        /// <summary>
        /// Maps a related item's name to the bindable items that depend on it; when a value with
        /// that name arrives, UpdateItemValueInternal calls UpdateRelatedItem on each listed item.
        /// </summary>
        public Dictionary<string, List<IDataItem>> _RelatedItemToBindableItemMap = new Dictionary<string, List<IDataItem>>();
        /// <summary>
        /// Fixed per controller instance; passed to every subscription and read or write context
        /// this controller creates, so CancelRequests can cancel this widget's outstanding requests
        /// as one group.
        /// </summary>
        protected string _SessionID = Guid.NewGuid().ToString();
        /// <summary>
        /// Feature identifiers parsed out of IncludeIf and EnableIf expressions by AddFeature;
        /// handed to the device's RefreshFeatures on Activate and on configuration changes.
        /// </summary>
        private List<string> _Features = null;
        /// <summary>
        /// Formatter names collected by AddDataItem, one entry per distinct name; handed to the
        /// device's RefreshFormatters when the widget is activated.
        /// </summary>
        private List<string> _Formatters = null;
        protected MediatorCollection _MediatorCollection = null;
        /// <summary>
        /// Backing delegate for WidgetHotStateChanged; raised whenever a bindable item reports a
        /// user change.
        /// </summary>
        private WidgetHotStateChangeDelegate _hotStateChanged = null;
        protected IWidget _Widget = null;
        /// <summary>
        /// Subscriptions built from the configuration by CreateSubscription; ResumeSubscription,
        /// PauseSubscription, UnSubscribe and Dispose act on all of them together.
        /// </summary>
        protected DeviceDataSubscriptionCollection _Subscriptions = null;
        protected IClientDevice _Device = null;
        private ControlDefinition _Definition = null;
        /// <summary>
        /// Holds the async result of the most recent RefreshAsync read; each new refresh overwrites
        /// it.
        /// </summary>
        protected IAsyncResult _RefreshAsyncResult = null;
        /// <summary>
        /// Backing delegates for HelpTextChanged and HelpLabelChanged; ShowControlHelp and
        /// ShowControlLabel invoke them only when something is attached.
        /// </summary>
        private HelpTextChangedDelegate _HelpTextChanged = null;
        private HelpLabelChangedDelegate _HelpLabelChanged = null;
        #endregion
        #region Public properties
        public bool IsActive
        {
            get { return _IsActive; }
        }
        public MediatorCollection MediatorCollection
        {
            get { return _MediatorCollection; }
            set { _MediatorCollection = value; }
        }
        public DataItemCollection BindableItemCollection
        {
            get { return _BindableItemCollection; }
        }
        public event WidgetHotStateChangeDelegate WidgetHotStateChanged
        {
            add { _hotStateChanged += value; }
            remove { _hotStateChanged -= value; }
        }

        /// <summary>
        /// Does the same as assigning ParentWindow directly.
        /// </summary>
        public void SetParentWindow(Window window)
        {
            this.ParentWindow = window;
        }

        /// <summary>
        /// For the active wirndow wpf hot keys and other window level functions
        /// </summary>
        public Window ParentWindow { get; set; }
        /// <summary>
        /// Gets/Sets the IsSubscribable flag.
        /// </summary>
        public bool IsSubscribable
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the widget object reference.
        /// </summary>
        public IWidget Widget
        {
            get
            {
                return _Widget;
            }
            set
            {
                // The dispatcher is only replaced when the new widget is a FrameworkElement; any
                // other widget keeps the previous dispatcher, which is null on a fresh controller.
                _Widget = value;
                if (value is FrameworkElement)
                {
                    _Dispatcher = (value as FrameworkElement).Dispatcher;
                }
            }
        }
        /// <summary>
        /// Gets the subscriptions of the widget.
        /// </summary>
        public DeviceDataSubscriptionCollection WidgetSubscriptions
        {
            get
            {
                return _Subscriptions;
            }
        }
        /// <summary>
        /// Gets the controller name.
        /// </summary>
        public string Name
        {
            get
            {
                // Without a definition the controller has no name, so callers get null rather than
                // an exception.
                if (Definition == null)
                {
                    return null;
                }

                return Definition.Name;
            }
        }
        /// <summary>
        /// Gets/Sets the device reference of the widget controller.
        /// </summary>
        public IClientDevice Device
        {
            get
            {
                return _Device;
            }
            set
            {
                _Device = value;
            }
        }
        /// <summary>
        /// Resource provider Object
        /// </summary>
        public IResourceProvider ResourceProvider
        {
            get
            {
                // Returns null both when there is no device and when the device has no provider;
                // the error and warning dialog builders check for null before using it.
                if ((_Device == null) || (_Device.ResourceProvider == null))
                {
                    return null;
                }
                return _Device.ResourceProvider;
            }
        }
        /// <summary>
        /// Gets/Sets the controller definition.
        /// </summary>
        public ControlDefinition Definition
        {
            get
            {
                return _Definition;
            }
            set
            {
                _Definition = value;
            }
        }

        /// <summary>
        /// Checks the controller contains any unwritten item
        /// </summary>
        public bool IsDirty
        {
            // True as soon as one bindable item is hot, meaning edited but not yet written; a null
            // or empty collection counts as clean.
            get
            {
                if (_BindableItemCollection == null)
                {
                    return false;
                }

                foreach (IDataItem item in _BindableItemCollection)
                {
                    if ((item != null) && (item.IsHot == true))
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Gets the session identifer of the widget controller.
        /// </summary>
        public string SessionID
        {
            get
            {
                return _SessionID;
            }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Only the mediator, subscription, feature and formatter collections are created here.
        /// Definition and Widget are assigned afterwards, and Initialize needs Definition to build
        /// anything.
        /// </summary>
        public WidgetController(IClientDevice device, ILogger logger)
        {
            _Log = logger;
            _Device = device;
            _MediatorCollection = new MediatorCollection();
            _Subscriptions = new DeviceDataSubscriptionCollection();
            _Features = new List<string>();
            _Formatters = new List<string>();

        }
        #endregion

        #region Public methods

        /// <summary>
        /// Invoked from DataItem_UserChangedDataItem, so listeners hear about every user edit
        /// before the mediators do.
        /// </summary>
        public void OnWidgetHotStateChanged()
        {
            if (_hotStateChanged != null)
            {
                _hotStateChanged.Invoke();
            }
        }

        /// <summary>
        /// Initializes the widget controller.
        /// </summary>
        /// <returns>
        /// Returns the operation status. True if the widget controller initialized successfully otherwise false.
        /// </returns>

        public virtual bool Initialize()
        {
            //Initialize subscriptions.
            if (!InitializeSubscriptions())
            {
                // A subscription failure is only logged; the method goes on to build the mediators
                // anyway.
                _Log.Debug("WidgetController :: Initialize : Failed to initialize the subscriptions", LogType.FILE);
            }
            // The return value reflects only the mediators. It is false when there is no
            // definition, no mediators element, or the mediator group's IncludeIf does not match
            // the device.
            bool isInitialized = InitializeMediators();
            if (!isInitialized)
            {
                _Log.Debug("WidgetController :: Initialize : Failed to initialize the mediators", LogType.FILE);
            }

            return isInitialized;
        }
        /// <summary>
        /// Create the Operation from Operation Definition
        /// </summary>
        /// <param name="definition">Operation definition to create the operation</param>
        /// <returns>Returns the Operation object, If there is any error the error returns null</returns>
        public IOperation CreateOperation(OperationDefinition definition)
        {
            // Every guard returns null after logging, so callers such as ExecuteEvent treat a null
            // operation as "nothing to run".
            IOperation op = null;
            if ((definition == null) || (String.IsNullOrEmpty(definition.Name)))
            {
                _Log.Error("WidgetController :: CreateOperation : Failed to create Operation, Operation definition or Name is null or Empty", LogType.FILE);
                return op;
            }
            if (_Device == null)
            {
                _Log.Error("WidgetController :: CreateOperation : Failed to create operation, Device object is null", LogType.FILE);
                return op;
            }
            if (_Device.TypeLoader == null)
            {
                _Log.Error("WidgetController :: CreateOperation : Failed to create operation, Device TypeLoader is null", LogType.FILE);
                return op;
            }

            if (String.IsNullOrEmpty(definition.Type))
            {
                _Log.Error("WidgetController :: CreateOperation : Failed to create operation, Defintion type not defined", LogType.FILE);
                return op;
            }
            // The definition's type string is resolved through the device's TypeLoader; a name it
            // cannot resolve gives null and is logged.
            Type type = _Device.TypeLoader.LoadType(definition.Type);
            if (type == null)
            {
                _Log.Error("WidgetController :: CreateOperation : Failed to create the operation, Operation Type is null", LogType.FILE);
                return op;
            }
            try
            {
                // The type must have a constructor taking the definition, this controller and the
                // logger. A missing constructor throws, which is logged, and the result is null; a
                // type that is not an IOperation also gives null through the as cast.
                op = Activator.CreateInstance(type, new object[] {definition, this, _Log }) as IOperation;

            }
            catch (Exception e)
            {
                _Log.Exception("WidgetController :: CreateOperation : Failed to create the operation", e, LogType.FILE);
            }
            return op;
        }


        /// <summary>
        /// Subscribe the item
        /// </summary>
        /// <param name="itemName">item name to subscribe</param>
        public void SubscribeItem(string itemName)
        {
            // Empty names are ignored without logging; any other name is wrapped in an Item and
            // goes through the device checks of the Item overload.
            if (String.IsNullOrEmpty(itemName))
            {
                return;
            }
            SubscribeItem(new Item(itemName));
        }
        /// <summary>
        /// Subscribe the device item
        /// </summary>
        /// <param name="item">Item to subscribe</param>
        public void SubscribeItem(Data.Item item)
        {
            if (_Device == null)
            {
                _Log.Error("WidgetController :: SubscribeItem : Failed to create subscription", LogType.FILE);
                return;
            }
            // A fresh subscription with its own identifier is created for this one item, under
            // this controller's session.
            IDeviceDataSubscription subscription = _Device.CreateSubscription(Guid.NewGuid().ToString(), _SessionID);
            // The filled subscription lives only in this method; it is not stored in
            // _Subscriptions, so ResumeSubscription, PauseSubscription and UnSubscribe do not act
            // on it.
            if (subscription != null)
            {
                SubscribeItem(item, ref subscription);
            }
        }
        /// <summary>
        /// Subscribe the subscription object
        /// </summary>
        /// <param name="subscription">Subscription object with the set of subscribing items</param>
        public void Subscribe(IDeviceDataSubscription subscription)
        {
            // The event handler is attached before the device registers and starts the
            // subscription, so the first notifications already reach
            // Subscription_DeviceSubscriptionEvent.
            if ((subscription != null) && (this.Device != null))
            {
                subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                this.Device.AddSubscription(subscription);
                subscription.Subscribe();
                // After the new subscription starts, every registered mediator gets
                // InitializeSubscription, just as Subscribe() does for the configured
                // subscriptions.
                foreach (IWidgetMediator mediator in MediatorCollection)
                {
                    mediator.InitializeSubscription();
                }

            }
        }
        /// <summary>
        /// UnSubscribe the subscription object
        /// </summary>
        /// <param name="subscription">Subscription object</param>
        public void UnSubscribe(IDeviceDataSubscription subscription)
        {
            // Detaches the handler and removes the subscription from the device; the
            // subscription's own Unsubscribe is not called here.
            if ((subscription != null) && (this.Device != null))
            {
                subscription.DeviceSubscriptionEvent -= Subscription_DeviceSubscriptionEvent;
                this.Device.RemoveSubscription(subscription);
            }
        }

        /// <summary>
        /// UnSubscribe the Item
        /// </summary>
        /// <param name="itemName">item name</param>
        public void UnsubscribeItem(string itemName)
        {
            // Passes the name to the local subscription collection's Remove; no device call is
            // made.
            if (_Subscriptions != null)
            {
                _Subscriptions.Remove(itemName);
            }
        }
        /// <summary>
        /// Create the Subscription Collection specified in the Widget configuration
        /// </summary>
        /// <returns>Returns false if initialization fails else returns true</returns>
        protected bool InitializeSubscriptions()
        {
            // Returns false only when there is no definition. A widget without a subscription
            // element still returns true with no subscriptions built.
            bool isInitialized = false;
            if (Definition == null)
            {
                _Log.Debug("WidgetController :: InitializeSubscriptions : WidgetConfiguration is null", LogType.FILE);
                return isInitialized;
            }
            isInitialized = true;
            // The child's runtime type must equal SubscriptionCollctionDefinition exactly, so
            // subclasses of it are not picked up; only the first such element is used.
            IConfigurationElement configCollection = Definition.Children.Where(C => C.GetType() == typeof(SubscriptionCollctionDefinition)).FirstOrDefault();
            if (configCollection != null)
            {
                SubscriptionCollctionDefinition subscriptionCollection = configCollection as SubscriptionCollctionDefinition;
                if (subscriptionCollection == null)
                {
                    _Log.Info(string.Format("WidgetController :: InitializeSubscriptions : Subscription is not available for {0} widget", Definition.Name), LogType.FILE);
                    return isInitialized;
                }
                foreach (IConfigurationElement config in subscriptionCollection.Children)
                {
                    // The direct cast throws InvalidCastException if a child is of another type;
                    // the null check after it only skips null children.
                    SubscriptionDefinition subscriptionDefinition = (SubscriptionDefinition)config;
                    if (subscriptionDefinition != null)
                    {
                        CreateSubscription(subscriptionDefinition);
                    }
                }
            }
            return isInitialized;
        }

        /// <summary>
        /// Create the Subscription object and Subscribe the Items defined in the SubscriptionDefinition
        /// </summary>
        /// <param name="subscriptionDefintion">SubscriptionDefinition</param>
        /// <returns>Returns Subscription object else null if fails</returns>
        public IDeviceDataSubscription CreateSubscription(SubscriptionDefinition subscriptionDefintion)
        {
            // Returns null when there is no device or no definition; the logged message does not
            // say which one.
            if (_Device == null || subscriptionDefintion == null)
            {
                _Log.Error("WidgetController :: CreateSubscription : Failed to create subscription, Device or subscriptionDefinition is null", LogType.FILE);
                return null;
            }
            // Each configured subscription gets its own GUID, while all of them share _SessionID.
            IDeviceDataSubscription subscription = _Device.CreateSubscription(Guid.NewGuid().ToString(), _SessionID);
            if (subscription != null)
            {

                // Each child is cast to SubscribeItemDefination and goes through the filtering
                // SubscribeItem overload, which can drop items or pull in related ones.
                foreach (IConfigurationElement config in subscriptionDefintion.Children)
                {
                    SubscribeItemDefination itemDefintion = (SubscribeItemDefination)config;
                    if (itemDefintion != null)
                    {
                        Item item = new Item(itemDefintion.Name);
                        SubscribeItem(item, ref subscription);
                    }
                }
                // Interval, update-once and priority are set after the items are added but before
                // the subscription is started by ResumeSubscription.
                subscription.SubscriptionInterval = subscriptionDefintion.PublishingInterval;
                subscription.isUpdateOnce = subscriptionDefintion.UpdateOnce;
                // Enum.Parse is case-sensitive here and throws if the configured priority text is
                // null or not a Priorities member name; the exception is not caught in this
                // method.
                subscription.Priority = (Priorities)Enum.Parse(typeof(Priorities), subscriptionDefintion.Priority);
                if (_Subscriptions != null)
                {
                    // Stored so that the group operations and IsIncludedInSubscription see it; it
                    // is also returned to the caller.
                    _Subscriptions.Add(subscription);
                }
            }
            return subscription;
        }
        /// <summary>
        /// Add the item to the subscription object if the item is not exists in the subscription
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="subscription">subscription object</param>
        protected void SubscribeItem(Data.Item item, ref IDeviceDataSubscription subscription)
        {
            // The membership check comes before AddItem and the recursion, so mutually related
            // items end the recursion. For example, A adds A, recurses to related B, adds B, then
            // recurses back to A and returns because A is already present.
            if (subscription.ContainsItem(item.Name))
            {
                return;
            }
            // Only a device-side variable definition decides whether the item is subscribed; the
            // checks below drop items that cannot change on the device.
            if (_Device == null)
            {
                _Log.Error("WidgetController :: SubscribeItem : Failed to get variable definition, Device is null", LogType.FILE);
                return;
            }

            // Items with no variable definition on the device are dropped without logging.
            VariableDefinition definition = _Device.GetVariableDefinition(item.Name);
            if (definition == null)
            {
                return;
            }
            // Fixed-unit definitions are dropped, so they are never part of a subscription.
            if (definition is FixedUnitVariableDefinition)
            {
                return;
            }
            // Items whose source is "Application" are dropped, so values kept by the application
            // are never requested from the device.
            if (definition.Source == "Application")
            {
                return;
            }
            subscription.AddItem(item);
            // Related items are followed only when a bindable item with this name already exists.
            // Whether related items are subscribed therefore depends on
            // GetOrCreateBindableDataItem having run first.
            IDataItem bindableDataItem = GetItem(item.Name);
            if (bindableDataItem != null)
            {
                foreach (Item relatedItem in bindableDataItem.GetRelatedDataItems())
                {
                    SubscribeItem(relatedItem, ref subscription);
                }
            }

        }

        /// <summary>
        /// Verify's widget can subscribe or not.
        /// </summary>
        /// <returns>Returns true if the widget is subscribable else returns false.</returns>
        public bool CanSubscribe()
        {
            // IsSubscribable is an auto-property that starts false, so Subscribe() does nothing
            // until a caller sets it to true.
            if (IsSubscribable == false)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Subscribes the widget subscriptions.
        /// </summary>
        public virtual void Subscribe()
        {
            if (CanSubscribe() == false)
            {
                return;
            }
            // The subscriptions are started before the mediators initialise their own subscription
            // state.
            ResumeSubscription();
            if (_MediatorCollection != null)
            {
                foreach (IWidgetMediator mediator in _MediatorCollection)
                {
                    if (mediator != null)
                    {
                        mediator.InitializeSubscription();
                    }

                }
            }

        }
        /// <summary>
        /// Resumes the widget subscriptions.
        /// </summary>
        public virtual void ResumeSubscription()
        {
            // Each pass first rebuilds the related-item map from every bindable item, then
            // attaches the handler, registers the subscription with the device and starts it; each
            // call attaches the handler once more.
            if (_Subscriptions != null)
            {
                foreach (IDeviceDataSubscription subscription in _Subscriptions)
                {
                    if (subscription != null)
                    {
                        // The map is refilled for every subscription in the loop; the Contains
                        // check below keeps the lists free of repeats.
                        foreach (IDataItem bindableDataItem in _BindableItemCollection)
                        {
                            foreach (Item relatedItem in bindableDataItem.GetRelatedDataItems())
                            {
                                List<IDataItem> bindableDataItemList = null;
                                if (_RelatedItemToBindableItemMap != null)
                                {
                                    if (_RelatedItemToBindableItemMap.ContainsKey(relatedItem.Name))
                                    {
                                        bindableDataItemList = _RelatedItemToBindableItemMap[relatedItem.Name];
                                    }
                                    else
                                    {
                                        bindableDataItemList = new List<IDataItem>();
                                        _RelatedItemToBindableItemMap[relatedItem.Name] = bindableDataItemList;
                                    }
                                }
                                // Keeps each bindable item once per related name. For example, if
                                // items X and Y both depend on "P", the map holds P → [X, Y] no
                                // matter how many subscriptions the loop visits.
                                if (!bindableDataItemList.Contains(bindableDataItem))
                                {
                                    bindableDataItemList.Add(bindableDataItem);
                                }
                            }
                        }
                        // The handler is attached before the device registration and start,
                        // matching the single-subscription Subscribe overload.
                        subscription.DeviceSubscriptionEvent += this.Subscription_DeviceSubscriptionEvent;
                        if (_Device != null)
                        {
                            _Device.AddSubscription(subscription);
                        }
                        subscription.Subscribe();

                    }
                }
            }
        }
        /// <summary>
        /// Pauses the widget subscriptions.
        /// </summary>
        public virtual void PauseSubscription()
        {
            // Stops each subscription and detaches the handler, but keeps it in _Subscriptions and
            // registered with the device, so ResumeSubscription can start it again.
            if (_Subscriptions != null)
            {
                foreach (IDeviceDataSubscription subscription in _Subscriptions)
                {
                    if (subscription != null)
                    {
                        // Unsubscribe comes before the handler is detached, so notifications
                        // already in flight can still be handled.
                        subscription.Unsubscribe();
                        subscription.DeviceSubscriptionEvent -= Subscription_DeviceSubscriptionEvent;
                    }
                }
            }
        }
        /// <summary>
        /// Unsubscribes the widget subscriptions.
        /// </summary>
        public virtual void UnSubscribe()
        {
            // Detaches the handler and removes each subscription from the device, but keeps it in
            // _Subscriptions; the subscription's own Unsubscribe is not called on this path.
            if (_Subscriptions != null)
            {
                foreach (IDeviceDataSubscription subscription in _Subscriptions)
                {
                    if (subscription != null)
                    {
                        subscription.DeviceSubscriptionEvent -= Subscription_DeviceSubscriptionEvent;
                        if (_Device != null)
                        {
                            _Device.RemoveSubscription(subscription);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles the device subscription event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="eventArgs">Event argument.</param>
        protected virtual void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
             // Events without a response, results or diagnostics are dropped whole, so none of
             // their values are applied.
             if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || eventArgs.Response.DiagnosticInfoColleciton == null)
            {
                return;
            }
             // Only items that are not hot are updated, so a value pushed by the device never
             // overwrites a user edit that has not been written yet.
             UpdateItemsValueIfNotChanged(eventArgs.Response.ResultCollection, eventArgs.Response.DiagnosticInfoColleciton);
             // Mediators run after the values are applied, so they see the new item values.
             OnSubscribe(eventArgs.Response);
             if (_Subscriptions == null)
            {
                return;
             }
             // The widget is enabled only once every subscription reports UpdatedOnce. For
             // example, with two subscriptions where only the first has delivered, FirstOrDefault
             // finds the second and the widget stays disabled.
             if (_Subscriptions.Where(S => S.UpdatedOnce == false).FirstOrDefault() == null)
             {
                 // Enabling also requires the device to be online; this undoes the disable done in
                 // GetOrCreateBindableDataItem.
                 if (this.Device.DeviceCommunicationStatus == CommunicationStatus.Online)
                 {
                     this.Widget.SetEnableState(true);
                 }
             }
        }

        /// <summary>
        /// Registers the widget mediator.
        /// </summary>
        /// <param name="mediator">Mediator object.</param>
        public virtual void RegisterMediator(IWidgetMediator mediator)
        {
            // Without a mediator collection, such as after Dispose, registration is refused and
            // logged.
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: RegisterMediator : Failed to register mediator, Mediator Collection is null", LogType.FILE);
                return;
            }
            // Mediators with an empty name are ignored, and for a duplicate name the first
            // registered mediator stays.
            if ((!String.IsNullOrEmpty(mediator.Name)) && (!_MediatorCollection.Contains(mediator.Name)))
            {
                _MediatorCollection.Add(mediator);
            }
        }

        /// <summary>
        /// Create and Register the widget mediator 
        /// </summary>
        /// <param name="mediatorDefinition">Mediator definition</param>
        /// <param name="logger">logger</param>
        /// <returns>Returns the Mediator object, if there any error returns null</returns>
        public IWidgetMediator RegisterMediator(WidgetMediatorDefinition mediatorDefinition, ILogger logger)
        {
            // The logger passed in replaces the controller's logger for all later logging, not
            // just for this call.
            _Log = logger;
            IWidgetMediator mediator = null;
            if (Definition == null)
            {
                _Log.Debug("WidgetController :: RegisterMediator : WidgetConfiguration is null ", LogType.FILE);
                return null;
            }
            if (mediatorDefinition == null)
            {
                _Log.Debug("WidgetController :: RegisterMediator : Failed to register the mediator, mediator definition is null", LogType.FILE);
                return null;
            }
            if (_Device == null)
            {
                _Log.Error("WidgetController :: RegisterMediator : Failed to register the mediator, Device is null", LogType.FILE);
                return null;
            }
            // A mediator whose IncludeIf does not match the device feature set is skipped silently
            // with a null result, which callers cannot tell apart from a failure.
            if (!string.IsNullOrEmpty(mediatorDefinition.IncludeIf) && !_Device.IsFeatureSetMatch(mediatorDefinition.IncludeIf))
            {
                return null;
            }
            // Mediator types are resolved by name through the device's TypeLoader, the same way as
            // operations.
            Type type = _Device.TypeLoader.LoadType(mediatorDefinition.Type);
            if (type == null)
            {
                _Log.Error(string.Format("WidgetController :: RegisterMediator : Unable to load the type {0} part of mediator element {1}", mediatorDefinition.Type, mediatorDefinition.Name), LogType.FILE);
                return null;
            }
            try
            {
                if (this != null)
                {
                    // The mediator type needs a constructor taking the mediator name, this
                    // controller and the logger.
                    mediator = Activator.CreateInstance(type, new object[] { mediatorDefinition.Name, this, _Log }) as IWidgetMediator;
                    // Initialize runs before registration. If registration is refused because of a
                    // duplicate name, the initialised mediator is still returned but not kept.
                    mediator.Initialize();
                    RegisterMediator(mediator);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception(string.Format("WidgetController :: RegisterMediator : Failed to register a mediator Instance for the Mediator {0}", mediatorDefinition.Name), ex, LogType.FILE);
            }
            // If the constructor throws, null is returned. If Initialize throws, the
            // already-created mediator is returned although it was not registered.
            return mediator;
        }

        /// <summary>
        /// Create and Register the mediator collections part of the mediatorscollections definition
        /// </summary>
        /// <param name="mediatorsDefinition">Mediators defition</param>
        /// <returns>Returns false if any error occurs, else true</returns>
        public bool RegisterMediators(WidgetMediatorsDefinition mediatorsDefinition)
        {
            // Returns false only when the group's IncludeIf does not match. Individual mediators
            // that fail or are skipped do not change the result.
            bool isRegistered = false;
            if (!string.IsNullOrEmpty(mediatorsDefinition.IncludeIf) && !_Device.IsFeatureSetMatch(mediatorsDefinition.IncludeIf))
            {
                return (isRegistered);
            }
            foreach (IConfigurationElement config in mediatorsDefinition.Children)
            {
                // The direct cast throws InvalidCastException for a child that is not a mediator
                // definition, and that exception leaves this method and Initialize.
                WidgetMediatorDefinition mediatorDefinition = (WidgetMediatorDefinition)config;
                RegisterMediator(mediatorDefinition, _Log);
            }
            return (isRegistered = true);
        }

        /// <summary>
        /// Unregisters the widget mediator.
        /// </summary>
        /// <param name="mediator">Mediator object.</param>
        public void UnRegisterMediator(IWidgetMediator mediator)
        {
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: UnRegisterMediator : Failed to register mediator, Mediator Collection is null", LogType.FILE);
                return;
            }
            // Presence is checked by the mediator's name, but removal is by the instance passed
            // in.
            if ((mediator != null) && (MediatorCollection.Count > 0) && (_MediatorCollection.Contains(mediator.Name)))
            {
                _MediatorCollection.Remove(mediator);
            }

        }
        /// <summary>
        /// Creates the widget mediators.
        /// </summary>
        /// <returns>Returns the operation status.</returns>
        protected bool InitializeMediators()
        {
            // Returns false when there is no definition, no children, or no mediators element, so
            // Initialize reports failure for a widget without mediators.
            bool isInitialized = false;
            if (Definition == null || Definition.Children == null)
            {
                _Log.Debug("WidgetController :: InitializeMediators : WidgetConfiguration is null ", LogType.FILE);
                return isInitialized;
            }
            // An exact runtime type match, as for the subscription element; only the first
            // mediators element is used.
            IConfigurationElement configCollection = Definition.Children.Where(M => M.GetType() == typeof(WidgetMediatorsDefinition)).FirstOrDefault();
            if (configCollection == null)
            {
                return (isInitialized);
            }
            WidgetMediatorsDefinition mediatorCollection = configCollection as WidgetMediatorsDefinition;
            if (mediatorCollection != null)
            {
                isInitialized = RegisterMediators(mediatorCollection);
            }
            return isInitialized;
        }

        /// <summary>
        /// Adds the child control and control Name to the control dictionary
        /// </summary>
        /// <param name="control">control</param>
        public void AddControl(IControl control)
        {
            // Null controls are ignored. Otherwise the control's visibility and enable expressions
            // are registered as features before the control is stored under its definition name.
            if (control == null)
            {
                return;
            }
            if (control.Definition != null)
            {
                // The whole expression string is compared with the stored ids here; AddFeature
                // then splits it into single feature ids and adds each only once.
                if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                {
                    if (!_Features.Contains(control.Definition.IncludeIf))
                    {
                        AddFeature(control.Definition.IncludeIf);
                    }
                }

                if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                {
                    if (!_Features.Contains(control.Definition.EnableIf))
                    {
                        AddFeature(control.Definition.EnableIf);
                    }
                }
            }
            // The control is stored under its definition name; several controls with the same name
            // share one list.
            if (_ControlDictionary != null)
            {
                List<IControl> controlList = null;
                if (_ControlDictionary.ContainsKey(control.Definition.Name))
                {
                    controlList = _ControlDictionary[control.Definition.Name];
                }
                else
                {
                    controlList = new List<IControl>();
                    _ControlDictionary[control.Definition.Name] = controlList;
                }
                // The same control instance added twice appears twice in its list.
                controlList.Add(control);
            }

        }
        /// <summary>
        /// Removes the child control from the control dictionary
        /// </summary>
        /// <param name="control">control</param>
        public void RemoveControl(IControl control)
        {
            // Besides unregistering the control, this also removes the bindable item with the same
            // name as the control's definition, so controls and data items are matched by that
            // name.
            if (control == null)
            {
                return;
            }
            if (_BindableItemCollection != null)
            {
                if (_BindableItemCollection.Contains(control.Definition.Name))
                {
                    _BindableItemCollection.Remove(control.Definition.Name);
                }
            }
            if (_ControlDictionary != null)
            {
                if (_ControlDictionary.ContainsKey(control.Definition.Name))
                {
                    _ControlDictionary[control.Definition.Name].Remove(control);
                    // An emptied list is removed, so a name with no controls left is no longer a
                    // key and GetControl returns null for it.
                    if (_ControlDictionary[control.Definition.Name].Count == 0)
                    {
                        _ControlDictionary.Remove(control.Definition.Name);
                    }
                }

            }

        }
        /// <summary>
        /// Get the control from the  name
        /// </summary>
        /// <param name="name">control definition name</param>
        /// <returns>Returns the IControl object, if not found returns null</returns>
        public virtual IControl GetControl(string name)
        {
            // Returns the first control registered under the name, or null for an empty name, an
            // unknown name or an empty list.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (_ControlDictionary != null)
            {
                if (_ControlDictionary.ContainsKey(name))
                {
                    if (_ControlDictionary[name].Count > 0)
                    {
                        return _ControlDictionary[name][0];
                    }

                }
            }


            return null;
        }
        /// <summary>
        /// Refresh all the controls defined in the control dictionary
        /// </summary>
        public void RefreshControls()
        {

            // Re-evaluates every control's EnableIf and IncludeIf against the current device
            // feature set, then repeats this on child widgets.
            if (_ControlDictionary == null)
            {
                _Log.Error("WidgetController :: RefreshControl :: _ControlDictionary is null, failed to refresh controls", LogType.FILE);
                return;
            }
            // The dictionary values are copied with ToList before the loop, so a change to the
            // dictionary during the loop does not break it.
            _ControlDictionary.Values.ToList().ForEach(LV =>
            {
                if ((LV != null) && (LV.Count > 0))
                {
                    foreach (IControl control in LV)
                    {
                        if ((control == null) || (control.Definition == null))
                        {
                            _Log.Error("WidgetController :: RefreshControl:: Failed to get control definition. control object or ControlDefintion is Null", LogType.FILE);
                            continue;
                        }
                        // Controls without an EnableIf keep their current Enabled state; only
                        // controls that have an expression are changed.
                        if (!string.IsNullOrEmpty(control.Definition.EnableIf))
                        {
                            control.Enabled = CanEnable(control.Definition.EnableIf);
                        }

                        // IncludeIf drives visibility. For example, an IncludeIf that no longer
                        // matches the feature set hides the control.
                        if (!string.IsNullOrEmpty(control.Definition.IncludeIf))
                        {
                            control.Visible = CanInclude(control.Definition.IncludeIf);
                        }
                    }
                }
            });

            // Child widgets are copied with ToList and refreshed through their own controllers, so
            // a whole widget tree is updated from its root.
            if ((_Widget != null) && (_Widget.Widgets != null))
            {
                foreach (IWidget widget in _Widget.Widgets.ToList())
                {
                    if ((widget != null) && (widget.Controller != null))
                    {
                        widget.Controller.RefreshControls();
                    }
                }
            }

        }
        /// <summary>
        /// Refresh formatted values 
        /// </summary>
        public void RefreshFormattedValue()
        {
            // Reformats every item that has a user value, using that user value, then does the
            // same for child widgets.
            if (_BindableItemCollection == null)
            {
                _Log.Error("WidgetController::RefreshFormattedValue::_BindableItemCollection is null, failed to refresh formatted values", LogType.FILE);
                return;
            }
            _BindableItemCollection.ToList().ForEach(dataItem =>
            {
                // Items without a user value are left as they are.
                if ((dataItem != null) && (dataItem.UserValue != null))
                {
                    dataItem.SetFormatedValue(dataItem.UserValue);
                }
            });
            if ((_Widget != null) && (_Widget.Widgets != null))
            {
                foreach (IWidget widget in _Widget.Widgets.ToList())
                {
                    if ((widget != null) && (widget.Controller != null))
                    {
                        widget.Controller.RefreshFormattedValue();
                    }
                }
            }

        }
        /// <summary>
        /// Enable the control given control name
        /// </summary>
        /// <param name="controlName">control name</param>
        public void EnableControl(string controlName)
        {
            // Empty names are ignored; a missing device is only logged here.
            if (string.IsNullOrEmpty(controlName))
            {
                return;
            }
            if (_Device == null)
            {
                _Log.Error("WidgetController :: EnableControl : _Device Pointer is null", LogType.FILE);
            }
            IControl control = GetControl(controlName);
            // Enabling is refused while the device is an observer, so in that mode the control
            // keeps its current state.
            if ((control != null)&&(!_Device.IsObserver()))
            {
                control.Enabled = true;

            }


        }
        /// <summary>
        /// Disable the control given control name
        /// </summary>
        /// <param name="controlName">control name</param>
        public void DisableControl(string controlName)
        {
            if (string.IsNullOrEmpty(controlName))
            {
                return;
            }
            // Disabling is not tied to the observer check that EnableControl uses.
            IControl control = GetControl(controlName);
            if (control != null)
            {
                control.Enabled = false;

            }
        }
        /// <summary>
        /// Show the control given control name
        /// </summary>
        /// <param name="controlName">control name</param>
        public void ShowControl(string controlName)
        {
            if (string.IsNullOrEmpty(controlName))
            {
                return;
            }
            IControl control = GetControl(controlName);
            if (control != null)
            {
                control.Visible = true;

            }
        }
        /// <summary>
        /// Hide the control given control name
        /// </summary>
        /// <param name="controlName">control name</param>
        public void HideControl(string controlName)
        {
            if (string.IsNullOrEmpty(controlName))
            {
                return;
            }
            IControl control = GetControl(controlName);
            if (control != null)
            {
                control.Visible = false;

            }
        }
        /// <summary>
        /// Enables the list of controls
        /// </summary>
        /// <param name="controls">controls list</param>
        public void EnableControls(string[] controls)
        {
            // A null array is ignored, and empty names inside the array are skipped one by one.
            if (controls == null)
            {
                return;
            }
            foreach (string controlName in controls)
            {
                if (!string.IsNullOrEmpty(controlName))
                {
                    EnableControl(controlName);
                }

            }
        }
        /// <summary>
        /// Disable the list of controls
        /// </summary>
        /// <param name="controls">control list</param>
        public void DisableControls(string[] controls)
        {
            if (controls == null)
            {
                return;
            }
            foreach (string controlName in controls)
            {
                if (!string.IsNullOrEmpty(controlName))
                {
                    DisableControl(controlName);
                }

            }
        }
        /// <summary>
        /// Show the list of controls
        /// </summary>
        /// <param name="controls">controls list</param>
        public void ShowControls(string[] controls)
        {
            if (controls == null)
            {
                return;
            }
            foreach (string controlName in controls)
            {
                if (!string.IsNullOrEmpty(controlName))
                {
                    ShowControl(controlName);
                }

            }
        }
        /// <summary>
        /// Hide the list of controls
        /// </summary>
        /// <param name="controls">controls list</param>
        public void HideControls(string[] controls)
        {
            if (controls == null)
            {
                return;
            }
            foreach (string controlName in controls)
            {
                if (!string.IsNullOrEmpty(controlName))
                {
                    HideControl(controlName);
                }

            }
        }



        #endregion
        #region Protected methods
        /// <summary>
        /// Called when device value changed
        /// </summary>
        /// <param name="dataItem">dataItem</param>
        protected void OnDeviceValueChanged(IDataItem dataItem)
        {
            // Null items are ignored; any other item is wrapped in event args for the mediator
            // fan-out.
            if (dataItem != null)
            {
                OnDeviceValueChanged(new DataItemEventArgs(dataItem));
            }
        }
        /// <summary>
        /// Called when device value changed
        /// </summary>
        /// <param name="eventArgs">event arguement</param>
        protected void OnDeviceValueChanged(DataItemEventArgs eventArgs)
        {

            // Each non-null mediator gets the change in registration order.
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: OnDeviceValueChanged : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.DeviceValueChanged(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Call the Select in IWidgetMediator.
        /// </summary>
        /// <param name="eventArgs">Event argument.</param>
        protected void OnUserSelect(EventArgs  eventArgs)
        {
            // Each mediator receives null as its third argument from this call.
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: BeforeUserSelect : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.OnUserSelect(this, eventArgs,null);
                }
            }
        }
        /// <summary>
        /// Call BeforeRead in IWidgetMediator collection
        /// </summary>
        /// <param name="itemsToRead">read items collection</param>
        public void OnBeforeRead(ItemCollection itemsToRead)
        {

            // Mediators receive the collection before the device read is sent; every read overload
            // calls this first.
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: OnBeforeRead : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.BeforeReadItems(itemsToRead);
                }
            }
        }
        /// <summary>
        /// Called when Subscribe
        /// </summary>
        /// <param name="response">Read Response </param>
        public void OnSubscribe(ReadResponse response)
        {
            // Null responses are ignored; any other response is wrapped in a SubscriptionEvent so
            // read results and pushed values reach the mediators through the same AfterSubscribe
            // call.
            if (response != null)
            {
                OnSubscribe(new SubscriptionEvent(response));
            }
        }
        /// <summary>
        /// Called when subscribe
        /// </summary>
        /// <param name="eventArgs">Event Args</param>
        public virtual void OnSubscribe(SubscriptionEvent eventArgs)
        {
            // Called from the subscription handler after values are applied, so the mediators see
            // updated items.
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: OnSubscribe : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            if (eventArgs == null)
            {
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.AfterSubscribe(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Called when the Read complete
        /// </summary>
        /// <param name="response">Read Response</param>
        public void OnAfterRead(ReadResponse response)
        {
            // Null responses are ignored; the private overload passes the wrapped response to each
            // mediator's AfterReadItems.
            if (response != null)
            {
                OnAfterRead(new ResultValueItemsEventArgs(response));
            }
        }
        /// <summary>
        /// Called when the Read complete
        /// </summary>
        /// <param name="eventArgs">Event argument</param>
        private void OnAfterRead(ResultValueItemsEventArgs eventArgs)
        {
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: OnAfterRead : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.AfterReadItems(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Called before write complete
        /// </summary>
        /// <param name="itemsToWriteCollection">Write Item collection</param>
        public void OnBeforeWrite(ItemValueCollection itemsToWriteCollection)
        {
            // Null collections are ignored; the private overload passes the items to each
            // mediator's BeforeWriteItems.
            if (itemsToWriteCollection != null)
            {
               
                OnBeforeWrite(new WriteItemsEventArgs(itemsToWriteCollection));
            }

        }
        /// <summary>
        /// Called before write complete
        /// </summary>
        /// <param name="eventArgs">Event arguement</param>
        private void OnBeforeWrite(WriteItemsEventArgs eventArgs)
        {

            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: OnBeforeWrite : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.BeforeWriteItems(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Called after write complete
        /// </summary>
        /// <param name="statusCode">status code</param>
        /// <param name="itemsToWrite">write item collection</param>
        /// <param name="itemResultCollection">item result collection</param>
        /// <param name="diagnosticInfoCollection">Diagnostic info collection</param>
        public void OnAfterWrite(StatusCode statusCode, ItemValueCollection itemsToWrite, ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Mediators are notified only when the status, the result collection and the
            // diagnostics are all present.
            if ((statusCode != null) && (itemResultCollection != null) && (diagnosticInfoCollection != null))
            {
                OnAfterWrite(new ResultItemsEventArgs(statusCode, itemResultCollection, diagnosticInfoCollection));
            }
        }
        /// <summary>
        /// Called after write complete
        /// </summary>
        /// <param name="eventArgs">Event arguement</param>
        private void OnAfterWrite(ResultItemsEventArgs eventArgs)
        {
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: OnAfterWrite : Failed to execute the event, Mediator Collection is null", LogType.FILE);
                return;
            }
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.AfterWriteItems(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Called before write data item collection
        /// </summary>
        /// <param name="dataItems">data Item</param>
        public void OnBeforeWriteDataItems(ItemValueCollection dataItems)
        {
            // Another entry point to the same before-write notification used by the write methods.
            if (dataItems != null)
            {
                OnBeforeWrite(dataItems);
            }

        }
        /// <summary>
        /// Add the data item to the bindable data item collection if not exists
        /// </summary>
        /// <param name="bindableDataItem">bindable dataitem object</param>
        protected void AddDataItem(IDataItem bindableDataItem)
        {
            // Null items or a missing collection are refused and logged.
            if ((bindableDataItem == null) || (_BindableItemCollection == null))
            {
                _Log.Error("WidgetController::AddDataItem:Failed to add dataItem, argument bindableDataItem or _BindableItemCollection is null", LogType.FILE);
                return;
            }
            // The first item stored under a name stays; a later item with the same name is not
            // added.
            if (!_BindableItemCollection.Contains(bindableDataItem.Name))
            {
                _BindableItemCollection.Add(bindableDataItem);
            }
            // Formatter collection needs the item's definition; when it is missing, the item has
            // still been stored above.
            if ((bindableDataItem == null) || (bindableDataItem.Definition == null))
            {
                _Log.Error("WidgetController::AddDataItem:Failed to add dataItem, argument bindableDataItem or bindableDataItem.Definition is null", LogType.FILE);
                return;
            }
            // An explicit formatter wins, otherwise the data type name is used. For example, an
            // empty Formatter with DataType "Float" records "Float"; with both empty, the empty
            // string is recorded.
            string formatter = string.Empty;
            if (!String.IsNullOrEmpty(bindableDataItem.Definition.Formatter))
            {
                formatter = bindableDataItem.Definition.Formatter;
            }
            else if (!String.IsNullOrEmpty(bindableDataItem.Definition.DataType))
            {
                formatter = bindableDataItem.Definition.DataType;
            }

            // Each formatter name is kept once and passed to RefreshFormatters on Activate.
            if (!_Formatters.Contains(formatter))
            {
                _Formatters.Add(formatter);
            }

        }
        /// <summary>
        /// Get the item to read from the Data Item Collection
        /// </summary>
        /// <returns>Returns valid item collection, if any error returns null</returns>
        public ItemCollection GetDeviceItemToReadCollection()
        {
            // Builds the read list for RefreshAsync from the bindable items no configured
            // subscription covers. For example, with items A and B where a subscription holds A,
            // only B's read item is returned.
            ItemCollection itemCollection = new ItemCollection();
            foreach (IDataItem dataItem in _BindableItemCollection)
            {
                if (dataItem != null)
                {
                    // Items that are already subscribed are skipped because the subscription
                    // delivers their values.
                    if (!IsIncludedInSubscription(dataItem.Name))
                    {
                        Item item = dataItem.GetItemToRead();
                        if (item != null)
                        {
                            itemCollection.Add(item);
                        }
                    }


                }
            }

            return itemCollection;
        }

        /// <summary>
        /// Check for the item already subscribed/not
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns True if it is subscribed else returns false</returns>
        private bool IsIncludedInSubscription(string itemName)
        {
            // An empty name counts as not subscribed and is logged as a warning.
            bool isIncluded = false;
            if (string.IsNullOrEmpty(itemName))
            {
                _Log.Warning("WidgetController :: IsIncludedInSubscription : Failed to check condition, itemName (argument) is null", LogType.FILE);
                return isIncluded;
            }
            // Stops at the first subscription that contains the name; null subscriptions are
            // skipped.
            foreach (IDeviceDataSubscription subscription in _Subscriptions)
            {
                if (subscription != null)
                {
                    isIncluded = subscription.ContainsItem(itemName);
                    if (isIncluded)
                    {
                        break;
                    }
                }
            }
            return isIncluded;
        }

        /// <summary>
        /// Update the list of item value
        /// </summary>
        /// <param name="valueResult">Item value result</param>
        /// <param name="diagnosticInfo">Daignostic info</param>
        private void UpdateItemValueInternal(ItemValueResult valueResult, DiagnosticInfo diagnosticInfo)
        {
            // A value for name N is first handed to every bindable item listed under N in the
            // related-item map, then set on the bindable item named N if one exists.
            if (valueResult != null)
            {
                IDataItem bindableItem = GetItem(valueResult.Name);
                // For example, if X and Y depend on "P", one result for "P" calls
                // UpdateRelatedItem on both, then SetDeviceValue on item "P".
                if (_RelatedItemToBindableItemMap != null)
                {
                    if (_RelatedItemToBindableItemMap.ContainsKey(valueResult.Name))
                    {
                        foreach (IDataItem dataItem in _RelatedItemToBindableItemMap[valueResult.Name])
                        {
                            dataItem.UpdateRelatedItem(valueResult);
                        }
                    }
                }
                // The item's own device value is set after its dependents have been updated.
                if (bindableItem != null)
                {
                    bindableItem.SetDeviceValue(valueResult);
                }

            }
        }
        /// <summary>
        /// Update the list of item value
        /// </summary>
        /// <param name="valueResultCollection">Item value result</param>
        /// <param name="diagnosticInfoCollection">Daignostic info</param>
        private void UpdateItemsValueInternal(ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Null results are skipped; each remaining result goes through the single-item update
            // with no diagnostic.
            if (valueResultCollection != null)
            {
                foreach (ItemValueResult valueResult in valueResultCollection)
                {
                    if (valueResult != null)
                    {
                        UpdateItemValueInternal(valueResult, null);
                    }
                }
            }
        }
        /// <summary>
        /// Update the item value if the item is not hot
        /// </summary>
        /// <param name="valueResult">Item value</param>
        /// <param name="diagnosticInfo">diagnostic info</param>
        private void UpdateItemValueIfNotChangedInternal(ItemValueResult valueResult, DiagnosticInfo diagnosticInfo)
        {
            // A hot item is skipped whole, including its related-item fan-out, so the user's
            // pending edit keeps its value.
            if ((valueResult != null) && (!IsItemHot(valueResult.Name)))
            {
                UpdateItemValueInternal(valueResult, diagnosticInfo);
            }
        }
        /// <summary>
        /// Update the  items value if the item is not hot
        /// </summary>
        /// <param name="valueResultCollection">Item value collection</param>
        /// <param name="diagnosticInfoCollection">diagnostic info collection</param>
        private void UpdateItemsValueIfNotChangedInternal(ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            if (valueResultCollection != null)
            {
                foreach (ItemValueResult valueResult in valueResultCollection)
                {
                    if (valueResult != null)
                    {
                        UpdateItemValueIfNotChangedInternal(valueResult, null);
                    }
                }
            }
        }
        /// <summary>
        /// Update the item value if the item is not hot
        /// </summary>
        /// <param name="valueResult">Item value</param>
        /// <param name="diagnosticInfo">diagnostic info</param>
        public void UpdateItemValueIfNotChanged(ItemValueResult valueResult, DiagnosticInfo diagnosticInfo)
        {
            // Public entry for a single pushed value; the hot-item check happens in the internal
            // method.
            if (valueResult != null)
            {
                UpdateItemValueIfNotChangedInternal(valueResult, diagnosticInfo);
            }
        }
        /// <summary>
        /// Update the  items value if the item is not hot
        /// </summary>
        /// <param name="valueResultCollection">Item value collection</param>
        /// <param name="diagnosticInfoCollection">diagnostic info collection</param>
        public void UpdateItemsValueIfNotChanged(ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Used by the subscription handler, so pushed values never overwrite user edits.
            if (valueResultCollection != null)
            {
                UpdateItemsValueIfNotChangedInternal(valueResultCollection, diagnosticInfoCollection);
            }
        }
        /// <summary>
        /// Update the list of item value
        /// </summary>
        /// <param name="valueResultCollection">Item value result</param>
        /// <param name="diagnosticInfoCollection">Daignostic info</param>
        public virtual void UpdateItemsValue(ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Unlike the IfNotChanged variants, this updates hot items too; the read callbacks in
            // RefreshAsync use it, so a refresh replaces pending edits with device values.
            if (valueResultCollection != null)
            {
                UpdateItemsValueInternal(valueResultCollection, diagnosticInfoCollection);
            }
        }
        /// <summary>
        /// Update the write result from the items result
        /// </summary>
        /// <param name="itemResult">item result</param>
        /// <param name="diagnosticInfo">diagnostic info</param>
        public void UpdateItemWriteResultInternal(ItemResult itemResult, DiagnosticInfo diagnosticInfo)
        {
            // A null result is logged and ignored.
            if (itemResult == null)
            {
                _Log.Error("WidgetController :: UpdateItemWriteResultInternal : Failed to update item write result, ItemResult is null", LogType.FILE);
                return;
            }
            // Only successful writes change local state; a failed write leaves the item hot with
            // the user's value.
            if (StatusCode.IsGood(itemResult.StatusCode))
            {
                IDataItem bindableItem = GetItem(itemResult.Name);
                if (bindableItem == null)
                {
                    return;
                }
                // Clearing the hot flag first means later subscription pushes update this item
                // again.
                ClearHotItem(itemResult);
                if (bindableItem != null)
                {
                    // The written user value becomes the item's device value without another read.
                    // For example, writing 7 over device value 5 leaves both at 7 and the item no
                    // longer hot.
                    bindableItem.SetDeviceValue(new ItemValueResult() { Name = itemResult.Name, Value = bindableItem.UserValue });
                }
            }
        }
        /// <summary>
        /// Updates the write results of the collection of items.
        /// </summary>
        /// <param name="itemResultCollection">Item result collection.</param>
        /// <param name="diagnosticInfoCollection">Diagnostic information collection.</param>
        public void UpdateItemsWriteResultInternal(ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            if (itemResultCollection != null)
            {
                foreach (ItemResult itemresult in itemResultCollection)
                {
                    if (itemresult != null)
                    {
                        UpdateItemWriteResultInternal(itemresult, null);
                    }
                }
            }
        }
        /// <summary>
        /// Updates the write results of the item.
        /// </summary>
        /// <param name="itemResult">Item result.</param>
        /// <param name="diagnosticInfo">Diagnostic information.</param>
        public void UpdateItemWriteResult(ItemResult itemResult, DiagnosticInfo diagnosticInfo)
        {
            if (itemResult != null)
            {
                UpdateItemWriteResultInternal(itemResult, diagnosticInfo);

            }
        }
        /// <summary>
        /// Updates the write results of the collection item.
        /// </summary>
        /// <param name="itemResultCollection">Item result collection.</param>
        /// <param name="diagnosticInfoCollection">Diagnostic information collection.</param>
        public void UpdateItemsWriteResult(ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            if (itemResultCollection != null)
            {
                UpdateItemsWriteResultInternal(itemResultCollection, diagnosticInfoCollection);
            }
        }
        /// <summary>
        /// Clear all child control and control name from the control dictionary
        /// </summary>
        public void ClearControlDictionary()
        {
            // Empties both the control dictionary and the bindable item collection, so names
            // registered before are no longer found.
            if (_ControlDictionary != null)
            {
                _ControlDictionary.Clear();
            }
            if (_BindableItemCollection != null)
            {
                _BindableItemCollection.Clear();
            }
        }
        /// <summary>
        /// Gets the hot items collection from the bindable item collection
        /// </summary>
        /// <returns>Returns valid item value collection, if any error returns null</returns>
        public ItemValueCollection GetHotItems()
        {
            // Collects the writable values of valid hot items, either device items or items whose
            // definition source is "Application"; this is the list WriteHotItemsAsync sends.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            foreach (IDataItem dataItem in _BindableItemCollection)
            {

                {
                    if (dataItem != null)
                    {
                        ItemValue itemValue = GetItemValue(dataItem);
                        // Hot items that failed validation are left out, so an invalid edit is
                        // never sent.
                        if ((dataItem.IsHot) && (dataItem.IsDeviceItem) && (dataItem.IsInvalidData == false) && (itemValue != null))
                        {
                            itemsToWrite.Add(itemValue);
                        }
                        // Items kept by the application are collected by their definition's source
                        // rather than by IsDeviceItem.
                        if ((dataItem.IsHot) && (dataItem.Definition.Source == "Application") && (dataItem.IsInvalidData == false) && (itemValue != null))
                        {
                            itemsToWrite.Add(itemValue);
                        }
                    }
                }
            }
            return itemsToWrite;
        }

        /// <summary>
        /// Check for Invalid hot items exists or not
        /// </summary>
        /// <returns>returns True if invalid items exists, False if invalid items dosn't exists</returns>
        public bool IsInValidHotItemsExist()
        {
            // Returns on the first item that is both hot and invalid; callers can use this before
            // a write to find edits that GetHotItems leaves out.
            bool isExists = false;
            foreach (IDataItem dataItem in _BindableItemCollection)
            {
                if ((dataItem != null) && (dataItem.IsHot == true) && (dataItem.IsInvalidData == true))
                {
                    isExists = true;
                    break;
                }
            }
            return isExists;
        }

        /// <summary>
        /// Gets the hot item by source
        /// </summary>
        /// <param name="source">Source type</param>
        /// <returns>Returns item value collection, if any error occured or no items return null</returns>
        public ItemValueCollection GetHotItemsBySource(string source)
        {
            // "Application" selects hot non-device items; any other source string selects hot
            // device items. Unlike GetHotItems, invalid data is not filtered out here.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            foreach (IDataItem dataItem in _BindableItemCollection)
            {

                {
                    if (dataItem != null)
                    {
                        ItemValue itemValue = GetItemValue(dataItem);
                        if (source == "Application")
                        {
                            if ((dataItem.IsDeviceItem == false) && (dataItem.IsHot) && (itemValue != null))
                            {
                                itemsToWrite.Add(itemValue);
                            }
                        }
                        else
                        {
                            if ((dataItem.IsHot) && (dataItem.IsDeviceItem) && (itemValue != null))
                            {
                                itemsToWrite.Add(itemValue);
                            }
                        }
                    }
                }
            }
            return itemsToWrite;
        }
        /// <summary>
        /// Gets the item value from bindable data item
        /// </summary>
        /// <param name="dataItem">bindable dataitem object</param>
        /// <returns>Returns valid item value, if not returns null</returns>
        public ItemValue GetItemValue(IDataItem dataItem)
        {
            // The writable value comes from the item itself through GetWritableValue.
            if (dataItem == null)
            {
                _Log.Error("WidgetController :: GetItemValue :Failed to get a ItemValue, dataItem (argument) is null", LogType.FILE);
                return null;
            }
            return dataItem.GetWritableValue();
        }
        /// <summary>
        ///  Gets the item value from bindable data
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns valid item value, if not returns null</returns>
        public ItemValue GetItemValue(string itemName)
        {
            // Unknown or empty names give null.
            if (!string.IsNullOrEmpty(itemName))
            {
                IDataItem bindableDataItem = GetItem(itemName);
                if (bindableDataItem != null)
                {
                    return GetItemValue(bindableDataItem);
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the item value from bindable data item
        /// </summary>
        /// <param name="item">Item object</param>
        /// <returns>Returns valid item value, if not returns null</returns>
        public ItemValue GetItemValue(Item item)
        {
            if (item == null)
            {
                _Log.Error("WidgetController :: GetItemValue : Failed to get item value, item is null", LogType.FILE);
            }
            return GetItemValue(item.Name);
        }
        /// <summary>
        /// Check for the item is hot/not
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns true if item is hot, False if item is not hot</returns>
        public bool IsItemHot(string itemName)
        {
            // Unknown or empty names count as not hot, so a value for them is never held back.
            if (!string.IsNullOrEmpty(itemName))
            {
                IDataItem bindableDataItem = GetItem(itemName);
                if (bindableDataItem != null)
                {
                    return bindableDataItem.IsHot;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the bindable data item from given item name
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns valid bindable data item, if any error occured returns null</returns>
        public IDataItem GetItem(string itemName)
        {
            // An exact-name lookup; names not in the collection give null instead of an exception
            // from the indexer.
            if (!string.IsNullOrEmpty(itemName))
            {
                if (_BindableItemCollection != null)
                {
                    if (!_BindableItemCollection.Contains(itemName))
                    {
                        return null;
                    }
                    return _BindableItemCollection[itemName];
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the writable item from the data item collection
        /// </summary>
        /// <param name="bindableItemCollection">data item collection</param>
        /// <returns>Returns valid item value collection, if any error occurs returns null </returns>
        public ItemValueCollection GetWritableItems(DataItemCollection bindableItemCollection)
        {
            // Unlike GetHotItems, every item's writable value is collected, whatever its hot or
            // validity state.
            if (bindableItemCollection == null)
            {
                _Log.Error("WidgetController :: GetWritableitems : Failed to get writable items, argument is null", LogType.FILE);
                return null;
            }
            ItemValueCollection writableItemCollection = new ItemValueCollection();
            foreach (IDataItem dataItem in bindableItemCollection)
            {
                writableItemCollection.Add(GetItemValue(dataItem));
            }
            return writableItemCollection;
        }
        /// <summary>
        /// To get the item to read from the data item collection
        /// </summary>
        /// <param name="itemsToRefresh">data item collection</param>
        /// <returns>Returns valid item collection, if any error occurs return null</returns>
        public ItemCollection GetItemsToReadFromBindableCollection(DataItemCollection itemsToRefresh)
        {
            // Every item's read item is collected, without the subscription filter
            // GetDeviceItemToReadCollection applies.
            if (itemsToRefresh == null)
            {
                _Log.Error("WidgetController :: GetItemsToReadFromBindableCollection : Failed to read item, argument is null", LogType.FILE);
                return null;
            }
            ItemCollection readItemCollection = new ItemCollection();
            foreach (IDataItem dataItem in itemsToRefresh)
            {
                readItemCollection.Add(dataItem.GetItemToRead());
            }
            return readItemCollection;
        }

        /// <summary>
        /// Check for item is exists in the collection
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns True, if item exists else returns false</returns>
        public bool IsItemExists(string itemName)
        {
            // Empty names count as not present.
            bool isExists = false;
            if (!string.IsNullOrEmpty(itemName))
            {
                isExists = _BindableItemCollection.Contains(itemName);
            }
            return isExists;
        }
        /// <summary>
        /// To check for the item is visible/not
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns True if visible, else returns False</returns>
        public bool IsItemVisible(string itemName)
        {
            // Visibility and enabled state are read from the data item's own flags, not from any
            // control registered under that name.
            if (string.IsNullOrEmpty(itemName))
            {
                _Log.Error("WidgetController :: IsItemVisible : Failed to check condition, argument is null", LogType.FILE);
                return false;
            }
            if ((_BindableItemCollection != null) && (_BindableItemCollection.Contains(itemName)))
            {
                IDataItem control = _BindableItemCollection[itemName];
                if (control != null)
                {
                    return control.Visible;
                }
            }
            return false;
        }
        /// <summary>
        /// To check for the item is enabled/not
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>Returns True if Enabled, else returns False</returns>
        public bool IsItemEnabled(string itemName)
        {
            if (string.IsNullOrEmpty(itemName))
            {
                _Log.Error("WidgetController :: IsItemEnabled : Failed to check condition, argument is null", LogType.FILE);
                return false;
            }
            if ((_BindableItemCollection != null) && (_BindableItemCollection.Contains(itemName)))
            {
                IDataItem control = _BindableItemCollection[itemName];
                if (control != null)
                {
                    return control.Enabled;
                }
            }
            return false;
        }
        /// <summary>
        /// Mark the bindable data item is hot 
        /// </summary>
        /// <param name="itemName">itemname</param>
        public void SetHotItem(string itemName)
        {
            // An empty name is logged as a warning; GetItem then returns null and nothing is
            // marked.
            if (string.IsNullOrEmpty(itemName))
            {
                _Log.Warning("WidgetController :: SetHotItem : Failed to set hot item, argument is null", LogType.FILE);
            }
            // Marking an item hot makes subscription pushes skip it and adds it to GetHotItems
            // until the hot flag is cleared.
            IDataItem item = GetItem(itemName);
            if (item != null)
            {
                item.IsHot = true;
            }
        }
        /// <summary>
        /// Mark the bindable data item is hot 
        /// </summary>
        /// <param name="item">item object</param>
        public void SetHotItem(Item item)
        {
            if (item != null)
            {
                SetHotItem(item.Name);
            }
        }
        /// <summary>
        /// Mark the bindable data item's is hot 
        /// </summary>
        /// <param name="itemCollection">item collection</param>
        public void SetHotItems(ItemCollection itemCollection)
        {
            if (itemCollection == null)
            {
                _Log.Error("WidgetController :: SetHotItems : Set Hot Items failed. itemCollection is Null", LogType.FILE);
                return;
            }
            foreach (Item item in itemCollection)
            {
                if (item != null)
                {
                    SetHotItem(item);

                }
            }
        }
        /// <summary>
        /// Mark the bindable data item's is not hot state
        /// </summary>
        /// <param name="itemName">itemName</param>
        public void ClearHotItem(string itemName)
        {
            // Unknown or empty names are ignored without logging.
            if (!string.IsNullOrEmpty(itemName))
            {
                IDataItem item = GetItem(itemName);
                if (item != null)
                {
                    item.IsHot = false;
                }
            }
        }
        /// <summary>
        /// Mark the bindable data item's is not hot state
        /// </summary>
        /// <param name="item">Item object</param>
        public void ClearHotItem(Item item)
        {
            if (item != null)
            {
                ClearHotItem(item.Name);
            }
        }
        /// <summary>
        /// Mark the bindable data item's is not hot state
        /// </summary>
        /// <param name="itemCollection">Item collection</param>
        public void ClearHotItems(ItemCollection itemCollection)
        {
            if (itemCollection == null)
            {
                _Log.Error("WidgetController :: ClearHotItems : Item collection is Null", LogType.FILE);
                return;
            }
            foreach (Item item in itemCollection)
            {
                if (item != null)
                {
                    ClearHotItem(item);
                }
            }
        }
        /// <summary>
        /// Clear all the hot items
        /// </summary>
        public void ClearAllHotItems()
        {
            // Clears the hot flag of valid items only; invalid hot items stay hot, so
            // IsInValidHotItemsExist still finds them.
            if (_BindableItemCollection == null)
            {
                _Log.Error("WidgetController :: ClearAllHotItems : Bindable Item collection is Null", LogType.FILE);
                return;
            }
            foreach (IDataItem dataItem in _BindableItemCollection)
            {
                if (dataItem != null)
                {
                    {
                        // For example, a hot item whose last edit failed validation keeps its hot
                        // state here; ClearInvalidHotItems is the call that resets those.
                        if ((dataItem.IsInvalidData == false) && (dataItem.IsHot))
                        {
                            dataItem.IsHot = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clear all the invalid items
        /// </summary>
        public void ClearInvalidHotItems()
        {
            // The counterpart of ClearAllHotItems: only invalid items are reset, losing both the
            // hot flag and the validation error, while valid hot items keep their pending edits.
            if (_BindableItemCollection == null)
            {
                _Log.Error("WidgetController :: ClearInvalidHotItems : Bindable Item collection is Null", LogType.FILE);
                return;
            }
            foreach (IDataItem dataItem in _BindableItemCollection)
            {
                if (dataItem != null)
                {
                    {
                        if (dataItem.IsInvalidData)
                        {
                            dataItem.IsHot = false;
                            dataItem.ValidationError = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Checks whether hot item exists or not in the widget
        /// </summary>
        public bool IsHot
        {
            // Same test as IsDirty: true when at least one bindable item is hot.
            get
            {
                if (_BindableItemCollection == null)
                {
                    return false;
                }

                foreach (IDataItem item in _BindableItemCollection)
                {
                    if ((item != null) && (item.IsHot == true))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Clear the hot items	by source
        /// </summary>
        /// <param name="source">source type</param>
        public void ClearHotItemsBySource(string source)
        {
            // Uses the same source split as GetHotItemsBySource, but invalid items keep their hot
            // flag.
            if (_BindableItemCollection == null)
            {
                return;
            }
            foreach (IDataItem dataItem in _BindableItemCollection)
            {
                if (dataItem != null)
                {
                    {
                        if (dataItem.IsInvalidData == false)
                        {
                            // "Application" clears hot non-device items; any other value clears
                            // hot device items.
                            if (source == "Application")
                            {
                                if ((dataItem.IsDeviceItem == false) && (dataItem.IsHot))
                                {
                                    dataItem.IsHot = false;
                                }
                            }
                            else
                            {
                                if ((dataItem.IsHot) && (dataItem.IsDeviceItem))
                                {
                                    dataItem.IsHot = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clear the hot item from the item result collection
        /// </summary>
        /// <param name="itemResult">item result</param>
        public void ClearHotItem(ItemResult itemResult)
        {
            // Only successful results clear the hot flag, so a rejected write keeps the edit
            // pending.
            if ((itemResult != null) && (StatusCode.IsGood(itemResult.StatusCode)))
            {
                ClearHotItem(itemResult.Name);
            }
        }
        /// <summary>
        /// Clear the hot item from the item result collection
        /// </summary>
        /// <param name="itemResultCollection">item result</param>
        public void ClearHotItems(ItemResultCollection itemResultCollection)
        {
            // Each result is checked on its own, so in a partly failed write only the accepted
            // items stop being hot.
            if (itemResultCollection != null)
            {
                foreach (ItemResult itemResult in itemResultCollection)
                {
                    ClearHotItem(itemResult);
                }
            }
        }
        /// <summary>
        /// Called when write complete
        /// </summary>
        /// <param name="writeResponse">Write response</param>
        public void OnWriteCompleted(WriteResponse writeResponse)
        {
            // Builds an audit entry for each successful result that has a bindable item, then
            // passes the list to the device's audit trail logging.
            if (writeResponse == null)
            {
                _Log.Error("WidgetController :: OnWriteComplete : Failed to get write response. writeResponse is null.", LogType.FILE);
                return;
            }
            // The list is built even when nothing succeeded, and an empty list is still passed to
            // the device.
            List<VariableAuditTrailData> variableAuditTrailDatas = new List<VariableAuditTrailData>();
            foreach (ItemResult itemResult in writeResponse.ResultCollection)
            {
                // Failed or null results get no audit entry.
                if ((itemResult != null) && (StatusCode.IsGood(itemResult.StatusCode)))
                {
                    IDataItem dataItem = GetItem(itemResult.Name);
                    if (dataItem != null)
                    {
                        // Null values are written as empty strings. For example, OldValue 5 and
                        // Value 7 give the pair ("7", "5").
                        string oldValue = (dataItem.OldValue == null) ? string.Empty : dataItem.OldValue.ToString();
                        string newValue = (dataItem.Value == null) ? string.Empty : dataItem.Value.ToString();
                        // The constructor takes the name, the new value and then the old value, in
                        // that order.
                        VariableAuditTrailData variableAuditTrailData = new VariableAuditTrailData( dataItem.Name, newValue, oldValue);
                        variableAuditTrailDatas.Add(variableAuditTrailData);
                    }
                    else
                    {
                        _Log.Error(string.Format("WidgetController:: OnWriteComplete: DataItem is not found for {0}", itemResult.Name), LogType.FILE);
                    }
                }
            }
            // Entries are collected before this check, so without a device they are built and
            // dropped.
            if (Device == null)
            {
                _Log.Error("WidgetController:: OnWriteComplete: device is null.", LogType.FILE);
                return;
            }
            Device.LogAuditTrailVaraibleEvents(variableAuditTrailDatas);
        }
        /// <summary>
        /// Write the hot items asynchronously
        /// </summary>
        /// <param name="priority">priority</param>
        /// <param name="callback">Write complete called back delgate</param>
        /// <returns>Returns Async result, if any error occured returns null</returns>
        public IAsyncResult WriteHotItemsAsync(Priorities priority, DeviceWriteCallback callback = null)
        {
            // Sends every valid hot item in one device write and returns the device's async
            // result; with nothing to write it returns an already completed result.
            DeviceReadWriteAsyncResult asyncResult = new DeviceReadWriteAsyncResult();
            ItemValueCollection valueCollection = GetHotItems();
            // With no hot items no device call is made: the result is marked complete and the
            // callback runs at once on the calling thread with a null response.
            if (valueCollection.Count == 0)
            {
                _Log.Debug("WidgetController :: WriteHotItemsAsync : Value collection is empty.", LogType.FILE);
                asyncResult.IsCompleted = true;
                if (callback != null)
                {
                    callback.Invoke(null);
                }
                return asyncResult;
            }

            // Mediators see the values before the device write is sent.
            OnBeforeWrite(valueCollection);
                // The result is cast to DeviceReadWriteAsyncResult, so the device's WriteAsync has
                // to return that type here.
                asyncResult = (DeviceReadWriteAsyncResult)_Device.WriteAsync(new OperationContext { Priority = priority,OperationMode =_Device.OperationMode }, valueCollection, delegate(WriteResponse writeResponse)
                {
                    if (writeResponse != null)
                    {
                        // Inside the callback, mediators hear about the results first, then local
                        // hot state and device values are updated.
                        OnAfterWrite(new ResultItemsEventArgs(writeResponse.Status, writeResponse.ResultCollection, writeResponse.DiagnosticInfoColleciton));
                        // Successful items stop being hot and take the written value as their
                        // device value.
                        UpdateItemsWriteResult(writeResponse.ResultCollection, writeResponse.DiagnosticInfoColleciton);
                        // Device variables take the written values for accepted items and fire
                        // their change notifications.
                        UpdateVariableCollection(valueCollection, writeResponse.ResultCollection);
                        if (callback != null)
                        {
                            {
                                // The caller's callback is posted to the widget's dispatcher
                                // rather than run here, so it runs later on that thread, after the
                                // audit logging below.
                                _Dispatcher.BeginInvoke(callback, writeResponse);
                            }
                        }
                        // Audit entries are written last, from the item values as they stand after
                        // the updates above.
                        OnWriteCompleted(writeResponse);
                    }
                });
                return asyncResult;
        }
        /// <summary>
        /// Write the item value asynchronously
        /// </summary>
        /// <param name="context">operation context</param>
        /// <param name="itemsToWrite">items to write</param>
        /// <param name="deviceWritecallback">Write complete callback delegate</param>
        /// <returns>Returns Async result, if any error occured returns null</returns>
        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWritecallback)
        {
            // Returns null without calling the device when the collection is null or empty.
            IAsyncResult asyncResult = null;
            if ((itemsToWrite == null) || (itemsToWrite.Count == 0))
            {
                return asyncResult;
            }
            // Mediators run before the write, as in WriteHotItemsAsync.
            OnBeforeWrite(itemsToWrite);
            // Checked again after the mediators have run, so a collection left empty sends no
            // write.
            if (itemsToWrite.Count > 0)
            {
                if (_Device == null)
                {
                    return asyncResult;
                }
                // The caller's context object is changed: its SessionID and OperationMode are
                // replaced, so CancelRequests covers this write too.
                context.SessionID = SessionID;
                context.OperationMode = _Device.OperationMode;
                // This callback does not run mediator AfterWrite or clear hot flags the way
                // WriteHotItemsAsync does; those are left to the caller's callback.
                asyncResult = _Device.WriteAsync(context, itemsToWrite, delegate(WriteResponse writeResponse)
                {
                    // Device variables are updated before the caller's callback is posted, so the
                    // callback sees the new variable values.
                    UpdateVariableCollection(itemsToWrite, writeResponse.ResultCollection);
                    // The caller's callback is posted to the widget dispatcher; audit logging
                    // below runs without waiting for it.
                    _Dispatcher.BeginInvoke(deviceWritecallback, writeResponse);
                    OnWriteCompleted(writeResponse); 
                });
            }
            return asyncResult;
        }

        /// <summary>
        /// Pushes successfully written values into the device's variables. For example, a good
        /// result for "T" with itemsToWrite["T"].Value = 20 updates variable T to 20 and fires its
        /// change notification.
        /// </summary>
        public void UpdateVariableCollection(ItemValueCollection itemsToWrite,ItemResultCollection resultCollection)
        {
            if ((resultCollection == null)||(_Device ==null))
            {
                _Log.Warning("WidgetController :: UpdateVariableCollection : Failed to update variable collection, argument(resultCollection) is null", LogType.FILE);
                return;
            }
            foreach (ItemResult writeResult in resultCollection)
            {
                // Failed results are skipped, so a rejected write leaves the device variable
                // untouched.
                if ((writeResult != null)&&(StatusCode.IsGood(writeResult.StatusCode)))
                {
                    // A result without a variable definition is logged and skipped before any
                    // variable is created.
                    if (_Device.GetVariableDefinition(writeResult.Name) == null)
                    {
                        _Log.Error(string.Format("WidgetController :: UpdateVariableCollection : Unable to update variable, variable definition is null for Parameter {0} ", writeResult.Name), LogType.FILE);
                        continue;
                    }
                    // The variable is created on first use, so a parameter that was written but
                    // never read still gets one.
                    IVariable variable = _Device.GetOrCreateVariable(writeResult.Name);
                    if (variable == null)
                    {
                        _Log.Error(string.Format("WidgetController :: UpdateVariableCollection : Failed to update variable, unable to get variable for Parameter {0} ", writeResult.Name), LogType.FILE);
                    }
                    else if ((itemsToWrite.Contains(writeResult.Name)) && (itemsToWrite[writeResult.Name].Value != null))
                    {
                        // The value comes from the collection that was written, not from the
                        // result; a null written value is skipped.
                        variable.UpdateValue(itemsToWrite[writeResult.Name].Value);
                        variable.FireValueChanged();                       
                    }
                }
            }
        }
        /// <summary>
        ///  ReadAsync
        /// </summary>
        /// <param name="itemsToRead">Item collection</param>
        private void RefreshAsync(ItemCollection itemsToRead)
        {

            // Returns early only for an empty collection; otherwise mediators see it, the
            // related-item map is refreshed, and a low-priority read is sent.
            if ((itemsToRead != null) && (itemsToRead.Count == 0))
            {
                return;
            }

            // Mediators are told about the read before the map is refreshed and the request goes
            // out.
            OnBeforeRead(itemsToRead);
            // The map is filled before the read so the response's values can reach the items that
            // depend on them.
            foreach (IDataItem bindableDataItem in _BindableItemCollection)
            {
                foreach (Item relatedItem in bindableDataItem.GetRelatedDataItems())
                {
                    List<IDataItem> bindableDataItemList = null;
                    if (_RelatedItemToBindableItemMap != null)
                    {
                        if (_RelatedItemToBindableItemMap.ContainsKey(relatedItem.Name))
                        {
                            bindableDataItemList = _RelatedItemToBindableItemMap[relatedItem.Name];
                        }
                        else
                        {
                            bindableDataItemList = new List<IDataItem>();
                            _RelatedItemToBindableItemMap[relatedItem.Name] = bindableDataItemList;
                        }
                    }
                    bindableDataItemList.Add(bindableDataItem);
                }
            }

            // Without a device the mediators have already run but no read is sent.
            if (_Device == null)
            {
                return;
            }
             // The read is tagged with the session so CancelRequests can stop it; the result is
             // kept in _RefreshAsyncResult.
             _RefreshAsyncResult = _Device.ReadAsync(new OperationContext { Priority = Priorities.Low, SessionID = _SessionID, OperationMode = _Device.OperationMode }, itemsToRead, delegate(ReadResponse response)
             {
                 if ((response != null)&&(response.ResultCollection !=null ))
                 {
                     // Device variables are updated first, then the bindable items, including hot
                     // ones, then the mediators.
                     UpdateVariableCollection(response.ResultCollection);
                     UpdateItemsValue(response.ResultCollection, new DiagnosticInfoCollection());
                     OnAfterRead(response);
                     // Widgets with no subscriptions are enabled here once the read completes and
                     // the device is online; for subscribed widgets the subscription handler does
                     // it instead.
                     if ((_Subscriptions != null) && (_Subscriptions.Count == 0) && (this.Device != null))
                     {
                         if (this.Device.DeviceCommunicationStatus == CommunicationStatus.Online)
                         {
                             this.Widget.SetEnableState(true);
                         }
                     }
                 }
             });

        }
        /// <summary>
        /// Read the list of items asynchronously
        /// </summary>
        public void RefreshAsync()
        {
            // Reads only the items no configured subscription covers, and sends nothing when that
            // set is empty.
            ItemCollection itemCollection = GetDeviceItemToReadCollection();
            if (itemCollection.Count > 0)
            {
                RefreshAsync(itemCollection);
            }
        }
        /// <summary>
        /// Read the list of items asynchronously
        /// </summary>
        /// <param name="priority">priority</param>
        /// <param name="itemsToRead">Read item collection</param>
        public void RefreshAsync(Priorities priority, ItemCollection itemsToRead)
        {

            // A caller-chosen priority and an explicit item list; unlike the private overload, its
            // callback does not enable the widget.
            if ((itemsToRead == null) || (itemsToRead.Count == 0))
            {
                return;
            }

            OnBeforeRead(itemsToRead);
            foreach (IDataItem bindableDataItem in _BindableItemCollection)
            {
                foreach (Item relatedItem in bindableDataItem.GetRelatedDataItems())
                {
                    List<IDataItem> bindableDataItemList = null;
                    if (_RelatedItemToBindableItemMap != null)
                    {
                        if (_RelatedItemToBindableItemMap.ContainsKey(relatedItem.Name))
                        {
                            bindableDataItemList = _RelatedItemToBindableItemMap[relatedItem.Name];
                        }
                        else
                        {
                            bindableDataItemList = new List<IDataItem>();
                            _RelatedItemToBindableItemMap[relatedItem.Name] = bindableDataItemList;
                        }
                    }
                    bindableDataItemList.Add(bindableDataItem);
                }
            }
            if (_Device == null)
            {
                return;
            }
            // The callback updates variables, items and mediators in the same order as the
            // low-priority refresh.
            _RefreshAsyncResult = _Device.ReadAsync(new OperationContext { Priority = priority, SessionID = _SessionID, OperationMode = _Device.OperationMode }, itemsToRead, delegate(ReadResponse response)
            {
                if ((response != null) && (response.ResultCollection != null))
                {
                    UpdateVariableCollection(response.ResultCollection);
                    UpdateItemsValue(response.ResultCollection, new DiagnosticInfoCollection());
                    OnAfterRead(response);
                }
            });

        }
        /// <summary>
        /// Read the items asynchronusly
        /// </summary>
        /// <param name="context">operation context</param>
        /// <param name="itemsToRead">read item collection</param>
        /// <param name="deviceReadcallback">read complete called back delegate</param>
        /// <returns>Returns valid async if success, else returns null</returns>
        public IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            // Returns null without calling the device for a null or empty list, or when there is
            // no device after the mediators ran.
            if ((itemsToRead == null) || (itemsToRead.Count == 0))
            {
                return null;
            }
            // Mediators get the list before the device read is sent, as in the other read paths.
            OnBeforeRead(itemsToRead);
            if (_Device == null)
            {
                return null;
            }
            // As in WriteAsync, the caller's context is changed to carry this controller's session
            // and the device's operation mode.
            context.SessionID = _SessionID;
            context.OperationMode = _Device.OperationMode;
            // Only device variables are updated before the caller's callback is posted to the
            // dispatcher; bindable items and mediator AfterRead are left to the caller.
            return _Device.ReadAsync(context, itemsToRead, delegate(ReadResponse readResponse)
            {
                UpdateVariableCollection(readResponse.ResultCollection);
                _Dispatcher.BeginInvoke(deviceReadcallback, readResponse);
            });
        }

        /// <summary>
        /// Copies read results into the device's variables, creating variables as needed; unlike
        /// the write overload it does not fire change notifications.
        /// </summary>
        protected void UpdateVariableCollection(ItemValueResultCollection resultCollection)
        {
            if (resultCollection != null)
            {
                foreach (ItemValueResult valueResult in resultCollection)
                {
                    if ((valueResult != null) && (_Device != null) && (valueResult != null) && (!String.IsNullOrEmpty(valueResult.Name)))
                    {
                        // Results without a name are skipped, so every variable touched has a
                        // name.
                        IVariable variable = _Device.GetOrCreateVariable(valueResult.Name);
                        if (variable != null)
                        {
                            variable.UpdateValue(valueResult);

                        }

                    }
                }
            }
        }
        #endregion
        #region protected methods
        /// <summary>
        /// Check for the expression against with the featur set
        /// </summary>
        /// <param name="expression">expression</param>
        /// <returns>Returns True if expression satisfied, false if expression not satisfied</returns>
        protected bool IsExpressionMatch(string expression)
        {
            // An empty expression counts as a match; anything else is decided by the device's
            // feature set.
            if (string.IsNullOrEmpty(expression))
            {
                return true;
            }
            if (_Device.IsFeatureSetMatch(expression))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Verifies the enable-if condition is valid.
        /// </summary>
        /// <param name="expression">Expression it should satisfy.</param>
        /// <returns>Returns true if expression is valid, otherwise false.</returns>
        protected bool CanEnable(string expression)
        {
            // Unlike IsExpressionMatch, an empty expression gives false here. RefreshControls only
            // calls this for non-empty EnableIf values, so controls without one keep their state.
            if ((string.IsNullOrEmpty(expression)) || (IsExpressionMatch(expression) == false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Verifies the enable-if condition is valid.
        /// </summary>
        /// <param name="controlState">Control definition holds the ExpressionMatch valid condition to satisfy.</param>
        /// <returns>Returns true if expression is valid, otherwise false.</returns>
        protected bool CanEnable(ControlDefinition controlState)
        {
            // A null definition or an EnableIf that does not match gives false.
            if ((controlState == null) || (CanEnable(controlState.EnableIf) == false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Verifies an expression is valid.
        /// </summary>
        /// <param name="expression">Expression to match.</param>
        /// <returns>Returns true if expression is valid, otherwise false.</returns>
        protected bool CanInclude(string expression)
        {
            // Same rule as CanEnable: an empty expression gives false, a non-empty one follows the
            // feature set.
            if ((string.IsNullOrEmpty(expression)) || (IsExpressionMatch(expression) == false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Verifies an expression is valid.
        /// </summary>
        /// <param name="controlDefintion">Control defintion holds the valid expression to match.</param>
        /// <returns>Returns true if expression is valid, otherwise false.</returns>
        protected bool CanInclude(ControlDefinition controlDefintion)
        {
            // A null definition or a non-matching IncludeIf means the control is not included.
            if ((controlDefintion == null) || (CanInclude(controlDefintion.IncludeIf) == false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets or Creates bindable data item object from the registered data source
        /// </summary>
        /// <param name="dataItemName">item name</param>
        /// <returns>Returns valid bindable data item, if cannot create or get the object returns null</returns>
        public IDataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            // Returns an existing item unchanged; otherwise asks the device to create it, hooks
            // its change events, stores it and disables the widget until data arrives.
            if (!string.IsNullOrEmpty(dataItemName) && (_BindableItemCollection != null))
            {
                IDataItem bindableDataItem = null;
                // An existing item is returned without touching the widget's enabled state or its
                // event hooks, so the handlers are attached only once per item.
                if (_BindableItemCollection.Contains(dataItemName))
                {
                    bindableDataItem = _BindableItemCollection[dataItemName];
                    return bindableDataItem;
                }
                if (_Device == null)
                {

                    _Log.Error(string.Format("WidgetController :: GetorCreateBindableDataItem : Failed to create bindable DataItem {0}, Device is null", dataItemName), LogType.FILE);
                    return null;
                }
                // The device builds the item by name; a null result is logged and nothing is
                // stored.
                bindableDataItem = _Device.CreateBindableDataItem(dataItemName);
                if (bindableDataItem == null)
                {
                    _Log.Error(string.Format("WidgetController :: GetorCreateBindableDataItem : Error while creating BindableDataItem {0}", dataItemName), LogType.FILE);

                    return null;
                }
                IDataItem dataItem = bindableDataItem as IDataItem;
                if (dataItem != null)
                {
                    // User changes drive the hot-state event and the mediators' UserValueChanged;
                    // device changes drive DeviceValueChanged. Dispose detaches both handlers.
                    dataItem.UserChangedDataItem += new DataItemEventArgs.DataItemValueChangedEventDelegate(DataItem_UserChangedDataItem);
                    dataItem.DeviceValueChanged += new DataItemEventArgs.DataItemValueChangedEventDelegate(DataItem_DeviceValueChanged);
                    // Stored in the collection and its formatter recorded for the next Activate.
                    AddDataItem(dataItem);
                }
                // Every newly created item disables the widget. Either the subscription handler,
                // once all subscriptions have updated, or the read callback of a widget without
                // subscriptions enables it again.
                this.Widget.SetEnableState(false);
                return bindableDataItem;
            }
            return null;
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
        }
        /// <summary>
        /// Called when Device item Value changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">event argument</param>
        private void DataItem_DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Passes device-side changes on to every mediator through OnDeviceValueChanged.
            OnDeviceValueChanged(eventArgs);
        }
        /// <summary>
        /// Called when user changed the data item
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs">event argument</param>
        private void DataItem_UserChangedDataItem(object sender, DataItemEventArgs eventArgs)
        {
            // The hot-state event is raised first, then each mediator gets the original sender and
            // event args.
            OnWidgetHotStateChanged();
            if (_MediatorCollection == null)
            {
                _Log.Error("WidgetController :: DataItem_UserChangedDataItem : Failed to execute mediator event, MediatorCollection is null", LogType.FILE);
                return;
            }
            // Without a mediator collection, such as after Dispose, the hot-state event has still
            // been raised before this logs and returns.
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.UserValueChanged(sender, eventArgs);
                }
            }
        }
       
        public event HelpTextChangedDelegate HelpTextChanged
        {
            add { _HelpTextChanged += value; }
            remove { _HelpTextChanged -= value; }
        }

        /// <summary>
        /// The text goes only to current HelpTextChanged subscribers; with none attached nothing
        /// happens.
        /// </summary>
        public void ShowControlHelp(string text)
        {
            if (_HelpTextChanged != null)
            {
                _HelpTextChanged.Invoke(text);
            }
        }

        public event HelpLabelChangedDelegate HelpLabelChanged
        {
            add { _HelpLabelChanged += value; }
            remove { _HelpLabelChanged-= value; }
        }

        /// <summary>
        /// The text goes only to current HelpLabelChanged subscribers; with none attached nothing
        /// happens.
        /// </summary>
        public void ShowControlLabel(string text)
        {
            if (_HelpLabelChanged != null)
            {
                _HelpLabelChanged.Invoke(text);
            }
        }


        /// <summary>
        /// Handles the warning and error messages caused by the write operation.
        /// </summary>
        /// <param name="writeResponse">Write Response</param>
        /// <returns>Returns true if handled any error, otherwise false.</returns>
        public bool HandleErrorWarningMessages(WriteResponse writeResponse)
        {
            // A response missing its results or status is treated as having nothing to report.
            if ((writeResponse == null) || (writeResponse.ResultCollection == null) || (writeResponse.Status == null))
            {
                return false;
            }
            return HandleErrorWarningMessages(writeResponse.Status, writeResponse.ResultCollection);
        }

        /// <summary>
        /// Handles the warning and error messages.
        /// </summary>
        /// <param name="eventArgs">Event argument.</param>
        /// <returns>Returns true if handled any error, otherwise false.</returns>
        public bool HandleErrorWarningMessages(ResultItemsEventArgs eventArgs)
        {
            // Event args missing the result collection or the status code are treated as having
            // nothing to report.
            if ((eventArgs == null) || (eventArgs.ItemResultCollection == null) || (eventArgs.StatusCode == null))
            {
                return false;
            }
            return HandleErrorWarningMessages(eventArgs.StatusCode, eventArgs.ItemResultCollection);
        }
        /// <summary>
        /// Collects one block per rejected item, split into errors and warnings, then shows at most
        /// one error dialog and one warning dialog; returns true if either was shown.
        /// </summary>
        private bool HandleErrorWarningMessages(StatusCode writeStatus, ItemResultCollection resultCollection)
        {
            bool isErrorDisplayed = false;
            StringBuilder errorMessages = new StringBuilder();
            StringBuilder warningMessages = new StringBuilder();
            if (resultCollection != null)
            {
                foreach (ItemResult result in resultCollection)
                {
                    // Results with an empty status message are skipped, so only items carrying a
                    // message produce text.
                    if ((result != null) && (string.IsNullOrEmpty(result.StatusCode.Message) == false) && (_Device != null))
                    {
                        // The device supplies the parameter label shown to the user instead of the
                        // raw item name.
                        string paramterLabel = _Device.GetLabelForItem(result.Name);
                        string errorClassfication = result.StatusCode.Classification;
                        // Only the classifications "Error" and "Warning" are reported; any other
                        // classification is dropped.
                        if (errorClassfication == "Error")
                        {
                            if (ResourceProvider != null)
                            {
                                // Each block starts with the rejected-by-device line, then a line
                                // built as "<Parameter> : <label>", a newline, and
                                // "<classification> : <localized message>", with the status
                                // message used as a resource key.
                                errorMessages.AppendLine(ResourceProvider.GetString("res_TransmitterRejected"));
                                errorMessages.AppendLine(ResourceProvider.GetString("res_Parameter") + " : " + paramterLabel + "\n" + errorClassfication + " : " + ResourceProvider.GetString(result.StatusCode.Message));
                            }
                        }
                        else if (errorClassfication == "Warning")
                        {
                            if (ResourceProvider != null)
                            {
                                warningMessages.AppendLine(ResourceProvider.GetString("res_TransmitterRejected"));
                                warningMessages.AppendLine(ResourceProvider.GetString("res_Parameter") + " : " + paramterLabel + "\n" + errorClassfication + " : " + ResourceProvider.GetString(result.StatusCode.Message));
                            }
                        }
                    }
                }
            }
            // Errors and warnings get separate dialogs, so a write with both shows two dialogs in
            // turn.
            if ((_Device != null) && (!string.IsNullOrEmpty(errorMessages.ToString())))
            {
                _Device.ShowUserDialog(errorMessages.ToString(), "res_ApplicationTitle", MessageButtons.Ok, MessageType.Error, MessageDefault.Second, true);
                isErrorDisplayed = true;
            }
            if ((_Device != null) && (!string.IsNullOrEmpty(warningMessages.ToString())))
            {
                _Device.ShowUserDialog(warningMessages.ToString(), "res_ApplicationTitle", MessageButtons.Ok, MessageType.Warning, MessageDefault.Second, true);
                isErrorDisplayed = true;
            }
            // True when at least one dialog was shown, whichever kind.
            return isErrorDisplayed;
        }
        /// <summary>
        /// Handles the warning and error messages.
        /// </summary>
        /// <param name="readResponse">Read Response</param>
        /// <returns>Returns true if handled any error, otherwise false.</returns>
        public bool HandleErrorWarningMessages(ReadResponse readResponse)
        {
            // The read version builds the same parameter and message lines but without the
            // rejected-by-device header line.
            if (readResponse == null)
            {
                _Log.Error("WidgetController :: HandleErrorWarningMessages : Error handling error messages, read response is null", LogType.FILE);
                return false;
            }
            bool isErrorDisplayed = false;
            StringBuilder errorMessages = new StringBuilder();
            StringBuilder warningMessages = new StringBuilder();
                // Each result with a message is turned into text only when a resource provider
                // exists; without one, nothing is collected.
                foreach (ItemValueResult result in readResponse.ResultCollection)
                {
                    if ((result != null) && (string.IsNullOrEmpty(result.StatusCode.Message) == false) && (_Device != null))
                    {
                        string paramterLabel = _Device.GetLabelForItem(result.Name);
                        string errorClassfication = result.StatusCode.Classification;
                        // Errors and warnings are again gathered apart so each kind gets its own
                        // dialog.
                        if (ResourceProvider != null)
                        {
                            if (errorClassfication == "Error")
                            {
                                errorMessages.AppendLine(ResourceProvider.GetString("res_Parameter") + " : " + paramterLabel + "\n" + errorClassfication + " : " + ResourceProvider.GetString(result.StatusCode.Message));
                            }
                            else if (errorClassfication == "Warning")
                            {
                                warningMessages.AppendLine(ResourceProvider.GetString("res_Parameter") + " : " + paramterLabel + "\n" + errorClassfication + " : " + ResourceProvider.GetString(result.StatusCode.Message));
                            }
                        }
                    }
                }
            // Errors are shown before warnings, as in the write version.
            if (!string.IsNullOrEmpty(errorMessages.ToString()))
            {
                _Device.ShowUserDialog(errorMessages.ToString(), "res_ApplicationTitle", MessageButtons.Ok, MessageType.Error, MessageDefault.Second, true);
                isErrorDisplayed = true;
            }
            if (!string.IsNullOrEmpty(warningMessages.ToString()))
            {
                _Device.ShowUserDialog(warningMessages.ToString(), "res_ApplicationTitle", MessageButtons.Ok, MessageType.Warning, MessageDefault.Second, true);
                isErrorDisplayed = true;
            }
            return isErrorDisplayed;
        }

        /// <summary>
        /// Adds this feature id to the device for subscription
        /// </summary>
        /// <param name="feature">feature id</param>
        public void AddFeature(string feature)
        {

            // The expression is parsed into feature ids; for example, an expression naming two
            // features adds both ids, each only once.
            ExpressionParser csp = new ExpressionParser(feature);
            if (csp.FeatureList == null)
            {
                return;
            }
            // Empty ids and ids already present are skipped, so _Features holds each id once.
            foreach (string item in csp.FeatureList)
            {
                if ((!string.IsNullOrEmpty(item)) && (!_Features.Contains(item)))
                {
                    _Features.Add(item);
                }
            }
        }

       
        /// <summary>
        /// Cancels the ongoing requests by the widget.
        /// </summary>
        public virtual void CancelRequests()
        {
            // Subscriptions are detached and removed from the device first, then every outstanding
            // request tagged with this session is cancelled.
            UnSubscribe();
            if (_Device != null)
            {
                // The session id groups the reads, writes and subscriptions this controller
                // issued.
                _Device.CancelRequests(_SessionID, true);
            }

        }
        /// <summary>
        /// Executes the event of controller identified by the name.
        /// </summary>
        /// <param name="eventName">Event Name to execute.</param>
        /// <returns>Returns false if there is an error during execution, otherwise returns true.</returns>
        public virtual bool ExecuteEvent(string eventName)
        {
            // Finds the EventSubscription element, then the named event, checks its IncludeIf, and
            // runs its operations in order. The first operation that returns false stops the run
            // and returns false.
            bool status = false;
            if (string.IsNullOrEmpty(eventName))
            {
                _Log.Error("WidgetController :: ExecuteEvent : Failed to execute the event, Event name is null or Empty", LogType.FILE);
                return status;
            }
            if (_Definition == null)
            {
                _Log.Error(string.Format("WidgetController :: ExecuteEvent : Failed to execute the event for {0}, Widget Definition is null", eventName), LogType.FILE);
                return status;
            }
            // Each missing or mismatched step in the lookup is logged and returns false.
            if (_Definition.ContainsElement("EventSubscription") == false)
            {
                _Log.Error(string.Format("WidgetController :: ExecuteEvent : Failed to execute the event for {0}, EventSubscription element not defined", eventName), LogType.FILE);
                return status;
            }

            // The element is fetched by name after the presence check above.
            IConfigurationElement configEventSubscription = _Definition.GetElement("EventSubscription");
            if (configEventSubscription == null)
            {
                _Log.Error(string.Format("WidgetController :: ExecuteEvent : Failed to typecast EventSubscription defintion as IConfigurationElement for event {0}, Event Subscription Definition is null", eventName), LogType.FILE);
                return status;
            }
            EventSubscriptionDefinition eventSubscriptionDef = null;
            // The as cast gives null when the element is not an EventSubscriptionDefinition.
            if (configEventSubscription is EventSubscriptionDefinition)
            {
                eventSubscriptionDef = configEventSubscription as EventSubscriptionDefinition;
            }
            // The event is looked up by its own name under the subscription element.
            IConfigurationElement configEvent = eventSubscriptionDef.GetElement(eventName);
            if (configEvent == null)
            {
                _Log.Error(string.Format("WidgetController :: ExecuteEvent :  Failed to typecast Event defintion as IConfigurationElement for event {0}, Event Definition is null", eventName), LogType.FILE);
                return status;
            }
            EventDefinition eventDef = null;
            if (configEvent is EventDefinition)
            {
                eventDef = configEvent as EventDefinition;
            }
            if (_Device == null)
            {
                _Log.Error(string.Format("WidgetController :: ExecuteEvent : Failed to execute the event for {0}, Device is null", eventName), LogType.FILE);
                return status;
            }
            // An event whose IncludeIf does not match the device returns false without running
            // anything.
            if (!string.IsNullOrEmpty(eventDef.IncludeIf) && !_Device.IsFeatureSetMatch(eventDef.IncludeIf))
            {
                return status;
            }

            // Starts as true, so an event with no runnable operations counts as a success.
            status = true;
            // Each child is cast directly to OperationDefinition, so a child of another type
            // throws InvalidCastException.
            foreach (IConfigurationElement operationElement in eventDef.Children)
            {
                OperationDefinition operationDef = (OperationDefinition)operationElement;
                if (operationDef != null)
                {
                    // Operations whose IncludeIf does not match are skipped, not counted as
                    // failures.
                    if ((string.IsNullOrEmpty(operationDef.IncludeIf) == true) || (_Device.IsFeatureSetMatch(operationDef.IncludeIf) == true))
                    {
                        // Each operation is created, executed and disposed before the next is
                        // created; a null from CreateOperation is skipped and leaves the status as
                        // it was.
                        using (IOperation operation = CreateOperation(operationDef))
                        {
                            if (operation != null)
                            {
                                // For example, with three operations where the second returns
                                // false, the third is never created and the event returns false.
                                status = operation.Execute();
                                if (status == false)
                                {
                                    _Log.Error(string.Format("WidgetController :: ExecuteEvent : Failed to execute the event for {0} and operation {1}", eventName, operationDef.Name), LogType.FILE);
                                    return status;
                                }
                            }
                        }
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// Sets the value of a widget specific data item.
        /// </summary> 
        /// <param name="itemName">Item Name of the widget data item.</param>
        /// <param name="value">Value to set.</param>
        public void SetUserValue(string itemName, object value)
        {
            // Null values and empty names are refused, so this cannot set an item to null.
            if ((string.IsNullOrEmpty(itemName)) || (value == null))
            {
                _Log.Error("WidgetController :: SetUserValue : Failed to set user value, arguments is null", LogType.FILE);
                return;
            }
            // Names not in the collection are ignored without logging.
            if ((_BindableItemCollection != null) && (_BindableItemCollection.Contains(itemName)))
            {
                IDataItem dataItem = _BindableItemCollection[itemName];
                if (dataItem != null)
                {
                    dataItem.SetUserValue(value);
                }
            }
        }
        /// <summary>
        /// Gets the value of a widget specific data item.
        /// </summary>
        /// <param name="itemName">Item Name of the widget data item.</param>
        /// <returns>Returns value of the data item.</returns>
        public object GetValue(string itemName)
        {
            // Only null is refused; an empty name just misses the lookup and gives null.
            if (itemName == null)
            {
                _Log.Error("WidgetController :: GetValue : Failed to get the value, argument is null", LogType.FILE);
                return null;
            }
            // Returns null for unknown names and for items whose value is null, so callers cannot
            // tell those cases apart.
            if ((_BindableItemCollection != null) && (_BindableItemCollection.Contains(itemName)))
            {
                IDataItem datItem = _BindableItemCollection[itemName];
                if ((datItem != null) && (datItem.Value != null))
                {
                    return datItem.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Sets the value of a widget specific data item.
        /// </summary>
        /// <param name="itemName">Item name of the widget data item.</param>
        /// <param name="value">Value to set.</param>
        public void SetValue(string itemName, object value)
        {
            // Same guards as SetUserValue; the difference is that the item's SetValue is called
            // instead of its SetUserValue.
            if ((string.IsNullOrEmpty(itemName)) || (value == null))
            {
                _Log.Error("WidgetController :: SetValue : Failed to set value, arguments is null", LogType.FILE);
                return;
            }
            if ((_BindableItemCollection != null) && (_BindableItemCollection.Contains(itemName)))
            {
                IDataItem dataItem = _BindableItemCollection[itemName];
                if (dataItem != null)
                {
                    dataItem.SetValue(value);
                }
            }
        }
        /// <summary>
        /// Stores an object under the given key.
        /// </summary>
        /// <param name="key">Key to identify the object.</param>
        /// <param name="value">Value to set.</param>
        public void SetObject(string key, object value)
        {

            // Assigning by indexer replaces any earlier value under the same key; Dictionary
            // throws ArgumentNullException for a null key.
            if (_ObjectCollections != null)
            {
                _ObjectCollections[key] = value;
            }
        }
        /// <summary>
        /// Gets the object stored under the given key.
        /// </summary>
        /// <param name="key">Key to identify the object.</param>
        /// <returns>Returns the value of the obejct.</returns>
        public object GetObject(string key)
        {
            // A missing key gives null rather than an exception.
            if (_ObjectCollections.ContainsKey(key))
            {
                return _ObjectCollections[key];
            }
            return null;
        }
        /// <summary>
        /// Close the Widget Controller
        /// </summary>
        public void Close()
        {
            // Without a mediator collection, such as after Dispose, nothing at all is done.
            if (_MediatorCollection == null)
            {
                return;
            }
            // Mediators are told before anything is torn down, so they can still use the
            // subscriptions and items.
            foreach (IWidgetMediator mediator in _MediatorCollection)
            {
                if (mediator != null)
                {
                    mediator.BeforeCloseWidget();
                }
            }
            // Subscriptions are detached and removed first; CancelRequests below runs UnSubscribe
            // again and then cancels the session's outstanding requests.
            UnSubscribe();
            ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            // Cancellation comes last so nothing issued under this session continues after the
            // close.
            CancelRequests();
        }

        /// <summary>
        /// Cancels all the changes in the widget.
        /// </summary>
        public void CancelChanges()
        {
            // Reverts each hot item to its device value and clears its hot flag; a hot item
            // without a device value stays hot with its edit.
            if (_BindableItemCollection != null)
            {
                foreach (IDataItem dataItem in _BindableItemCollection)
                {
                    // For example, an item with device value 5 edited to 7 goes back to 5 and is
                    // no longer hot.
                    if ((dataItem != null) && (dataItem.IsHot) && (dataItem.DeviceValue != null))
                    {
                        dataItem.SetValue(dataItem.DeviceValue);
                        dataItem.IsHot = false;
                    }
                }
            }
        }
        /// <summary>
        /// Handles device configuration changed scenario.
        /// </summary>
        public void OnDeviceConfigurationChanged()
        {
            // Only an active widget asks the device to refresh its features; the call is still
            // passed on to child widgets either way.
            if ((_IsActive == true) && (_Device != null))
            {
                _Device.RefreshFeatures(_Features);
            }
            // Child widgets are handled through their own controllers, so the whole widget tree
            // sees the change.
            if ((_Widget != null) && (_Widget.Widgets != null))
            {
                foreach (IWidget widget in _Widget.Widgets)
                {
                    if ((widget != null) && (widget.Controller != null))
                    {
                        widget.Controller.OnDeviceConfigurationChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Activates the widget to communicate with the device.
        /// </summary>
        public void Activate()
        {
            // Order matters: the widget is marked active, the device gets features and formatters,
            // values are read, subscriptions start, and mediators are told last.
            _IsActive = true;
            if (_Device != null)
            {
                // Features and formatters go to the device before any read is issued.
                _Device.RefreshFeatures(_Features);
                _Device.RefreshFormatters(_Formatters);
            }
            // Reads only items outside the configured subscriptions. Those subscriptions exist
            // from Initialize, so their items are not read here even when IsSubscribable is false
            // and Subscribe does nothing.
            RefreshAsync();
            // _Subscriptions is created in the constructor, so this is false only after Dispose.
            if (WidgetSubscriptions != null)
            {
                Subscribe();
            }
            // Mediators run OnWidgetActivate after data requests are already on their way.
            if (_MediatorCollection != null)
            {
                foreach (IWidgetMediator mediator in _MediatorCollection)
                {
                    if (mediator != null)
                    {
                        mediator.OnWidgetActivate();
                    }

                }
            }
        }
        /// <summary>
        /// Deactivates the widget to stop communicating with the device.
        /// </summary>
        public void Deactivate()
        {
            // Deactivation removes the subscriptions from the device through UnSubscribe rather
            // than pausing them, then tells the mediators.
            _IsActive = false;
            if (WidgetSubscriptions != null)
            {
                // The subscriptions stay in _Subscriptions, so a later Activate can start them
                // again through ResumeSubscription.
                UnSubscribe();
            }
            if (_MediatorCollection != null)
            {
                foreach (IWidgetMediator mediator in _MediatorCollection)
                {
                    if (mediator != null)
                    {
                        mediator.OnWidgetDeactivate();
                    }

                }
            }
        }
        /// <summary>
        /// Dispose the WidgetController objects 
        /// </summary> 
        public void Dispose()
        {
            // SuppressFinalize follows the standard dispose pattern.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose the objecs
        /// </summary>
        /// <param name="disposable">true, if need to dispose the objects else false</param>
        protected virtual void Dispose(bool disposable)
        {
            // Subscriptions are detached, removed from the device and disposed before requests are
            // cancelled, so no pushed value reaches the controller during teardown.
            if (disposable)
            {
                // _Device is used without a null check in this loop, so the device must still be
                // set while subscriptions remain.
                if (_Subscriptions != null)
                {
                    foreach (IDeviceDataSubscription item in _Subscriptions)
                    {
                        if (item != null)
                        {
                            item.DeviceSubscriptionEvent -= Subscription_DeviceSubscriptionEvent;
                            _Device.RemoveSubscription(item);
                        }
                    }
                    // _Subscriptions is set to null, so the UnSubscribe run by CancelRequests
                    // finds nothing, and only the device-side cancellation has work to do.
                    _Subscriptions.Dispose();
                    _Subscriptions = null;
                }
                // Needs _Device, which is why the device reference is cleared only at the end of
                // this method.
                CancelRequests();
                // The item event handlers are detached so the items no longer call back into this
                // controller once it is torn down.
                if (_BindableItemCollection != null)
                {
                    foreach (IDataItem item in _BindableItemCollection)
                    {
                        if ((item != null) && (item is IDataItem))
                        {
                            IDataItem deviceBindableItem = item as IDataItem;
                            if (deviceBindableItem != null)
                            {
                                deviceBindableItem.UserChangedDataItem -= DataItem_UserChangedDataItem;
                                deviceBindableItem.DeviceValueChanged -= DataItem_DeviceValueChanged;
                            }
                        }
                    }
                    _BindableItemCollection.Clear();
                    _BindableItemCollection = null;
                }
                // The related-item map and the other collections are cleared and set to null;
                // afterwards most methods take their null-collection paths.
                if (_RelatedItemToBindableItemMap != null)
                {
                    _RelatedItemToBindableItemMap.Clear();
                    _RelatedItemToBindableItemMap = null;
                }
                // The mediator collection is disposed as well as dropped, so each later mediator
                // fan-out logs and returns early.
                if (_MediatorCollection != null)
                {
                    _MediatorCollection.Dispose();
                    _MediatorCollection = null;
                }
                if (_Features != null)
                {
                    _Features.Clear();
                    _Features = null;
                }
                if (_ControlDictionary != null)
                {
                    _ControlDictionary.Clear();
                    _ControlDictionary = null;
                }
                // The device and the definition are dropped last, after every step above that
                // needed them.
                if (_Device != null)
                {
                    _Device = null;
                }
                if (_Definition != null)
                {
                    _Definition = null;
                }
            }
        }
        #endregion

    }
}
