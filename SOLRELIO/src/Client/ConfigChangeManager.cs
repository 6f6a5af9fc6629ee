/*
 * Watches a device for configuration changes by polling a set of integer change counters and
 * raising an event when one of them moves. The constructor ties the manager to the device's online
 * state. Initialize asks the subclass for the counter names, builds one interval subscription for
 * them, and then loads a counter-to-parameter map from the device configuration. Each poll result
 * is compared with the last acknowledged value kept for that counter, and the stored value only
 * advances when an event handler reports the change as handled. That acknowledged state can be
 * exported and restored as XML text through GetConfigurationData and SetConfigurationData, and
 * Dispose detaches from the device and drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using SOLRELIO.Configuration;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Manager for all Configuration parameter
    /// </summary>
    public abstract class ConfigChangeManager : IConfigChangeManager, IDisposable
    {
        /// <summary>
        /// Maps each child element name of the change counter section to the names of its own child
        /// elements; LoadCounterParmeterMap fills it once monitoring has started.
        /// </summary>
        private Dictionary<string, List<string>> _ConfigCounterParameters;
        private IClientDevice _Device;
        /// <summary>
        /// Last acknowledged integer value per counter name, with at most one entry per name,
        /// because every add is preceded by a lookup by name.
        /// </summary>
        private List<ConfigCounterParameter> _ChangeCounterMap;
        /// <summary>
        /// The single polling subscription, which stays null until StartConfigChangeMonitor creates
        /// it and is set back to null by Dispose; the online-state handler checks for that null.
        /// </summary>
        private IDeviceDataSubscription _ConfigChangeSubscription;
        private ILogger _Log;
        /// <summary>
        /// The constructor always overwrites this default with its monitorInterval argument, and
        /// the value becomes the subscription's SubscriptionInterval.
        /// </summary>
        private int _MonitorInterval = 15;
        /// <summary>
        /// Name of the device configuration element read by LoadCounterParmeterMap; it can be
        /// changed, but only a value set before Initialize takes effect.
        /// </summary>
        public string _CounterSection = "changeCounterConfigurationSection";

        /// <summary>
        /// Constructor
        /// Initializes a new instance of the ConfigChangeManager class.
        /// </summary>
        /// <param name="device">IClientDevice</param>
        /// <param name="monitorInterval">int</param>
        public ConfigChangeManager(IClientDevice device, int monitorInterval)
        {
            _Device = device;
            _Log = device.Logger;
            _MonitorInterval = monitorInterval;
            _ChangeCounterMap = new List<ConfigCounterParameter>();
            // The handler is hooked at construction, before any subscription exists, so
            // online-state events that arrive before Initialize do nothing; Dispose removes the
            // hook.
            _Device.OnlineStateChangedEvent += new OnlineStateChangeEventDelegate(OnOnlineStateChanged);
            _ConfigCounterParameters = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Called when OnlineState Changed.
        /// </summary>
        /// <param name="state">The new online state</param>
        private void OnOnlineStateChanged(bool state)
        {
            // There is nothing to pause or resume until StartConfigChangeMonitor has built the
            // subscription, and nothing after Dispose has cleared it.
            if (_ConfigChangeSubscription == null) return;

            // Going offline stops polling and coming back online starts it again on the same
            // subscription object, so the items and result handler attached at start stay in
            // place.
            if (!state)
            { // offline
                _Log.Debug("OnOnlineStateChanged : Offline", LogType.Application);
                // Unsubscribe Subscription
                _ConfigChangeSubscription.Unsubscribe();
            }
            else
            {
                _Log.Debug("OnOnlineStateChanged : Online", LogType.Application);
                // Re-Subscribe to Subscription
                _ConfigChangeSubscription.Subscribe();
            }
        }

        /// <summary>
        /// Intializes the Config Change Manager.
        /// </summary>
        /// <returns>Status of the operation.</returns>
        public bool Initialize()
        {
            bool isSuccess = false;
            // All the work happens in StartConfigChangeMonitor; a false result means polling was
            // not started, and only a warning is logged.
            isSuccess = StartConfigChangeMonitor();

            if (!isSuccess)
            {
                _Log.Warning("ConfigChangeManager :: Initialize : Failed to start Configuration change monitor", LogType.Application);
            }
            return isSuccess;
        }

        #region DeviceConfigurationChangeEvent

        /// <summary>
        /// Internal Configuration Change Event
        /// </summary>
        protected event DeviceConfigurationChangeEventDelegate _OnDeviceConfigurtionChanged;

        /// <summary>
        /// Event when the Configuration changes
        /// </summary>
        public event DeviceConfigurationChangeEventDelegate DeviceConfigurtionChanged
        {
            // Handlers are stored on the protected field that OnConfigChangeSubscription reads to
            // raise the event; the delegate returns bool, and that result decides whether a
            // detected change is acknowledged.
            add { this._OnDeviceConfigurtionChanged += value; }
            remove { this._OnDeviceConfigurtionChanged -= value; }
        }

        #endregion


        #region ChangeMonitor

        /// <summary>
        /// Starts the ConfigChange Monitor.
        /// </summary>
        /// <returns>Status of the operation.</returns>
        private bool StartConfigChangeMonitor()
        {
            bool isSuccess = false;
            // Get all the ConfigParameters
            List<string> configColl = GetConfigParameters();

            // configColl and _Device is not null
            if (configColl == null || _Device == null)
            {
                // GetConfigParameters is the subclass hook; a null list aborts before any
                // subscription is created, leaving _ConfigChangeSubscription null.
                _Log.Warning("ConfigChangeManager :: StartConfigChangeMonitor : Either Configuration Parameter Collection is null or Device is null", LogType.Application);
                return isSuccess;
            }

            // Each call generates a fresh Guid, so the subscription name differs for every manager
            // instance.
            _ConfigChangeSubscription = new DeviceDataIntervalSubscription("ConfigChangeSubscription" + Guid.NewGuid().ToString(), _Device, Guid.NewGuid().ToString());
            _ConfigChangeSubscription.SubscriptionInterval = _MonitorInterval;
            _ConfigChangeSubscription.isUpdateOnce = false;

            foreach (var configParam in configColl)
            {
                // A name listed twice is added to the subscription only once.
                if (!_ConfigChangeSubscription.ContainsItem(configParam))
                {
                    _ConfigChangeSubscription.AddItem(new Data.Item(configParam));
                }
            }

            // An empty parameter list leaves the subscription without items, so it is neither
            // attached to the device nor subscribed, and Initialize reports false.
            if (_ConfigChangeSubscription.GetItems().Count <= 0)
            {
                _Log.Warning("ConfigChangeManager :: StartConfigChangeMonitor : Subscription item list is empty.", LogType.Application);
                return false;
            }

            // Register to subscription data result event
            _ConfigChangeSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(OnConfigChangeSubscription);

            // Start subscription
            _Device.AddSubscription(_ConfigChangeSubscription);
            // The result handler and the device registration are put in place before Subscribe, so
            // the results of the first poll reach OnConfigChangeSubscription.
            _ConfigChangeSubscription.Subscribe();

            _Log.Debug("ConfigChangeManager :: StartConfigChangeMonitor : _ConfigChangeSubscription started subscribe", LogType.Application);
            // The counter parameter map is only loaded on this success path, so
            // GetChangeCounterParameters finds no counters if Initialize failed.
            LoadCounterParmeterMap();
            return isSuccess = true;
        }

        /// <summary>
        /// Event to Consume Subscription Update of the configuration change counters
        /// </summary>
        /// <param name="eventArgs">SubscriptionEvent</param>
        private void OnConfigChangeSubscription(object sender, SubscriptionEvent eventArgs)
        {
            // Responses without a result collection are dropped without logging.
            if (_Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }

            foreach (ItemValueResult itemResult in eventArgs.Response.ResultCollection)
            {
                // Null results are skipped here; values whose text is not an integer, such as
                // "3.5" or an empty string, fail TryParse below and are skipped as well.
                if (itemResult == null || itemResult.Value == null) continue;

                int currentConfigValue = -1;
                // Parsing to int value
                if (int.TryParse(itemResult.Value.ToString(), out currentConfigValue))
                {
                    // Counters are matched by exact, case-sensitive name.
                    ConfigCounterParameter configCounter = _ChangeCounterMap.Where(C => C.Name == itemResult.Name).FirstOrDefault();

                    if (configCounter == null)
                    {
                        // The first value seen for an unknown counter becomes its baseline, so it
                        // cannot trigger an event on that poll; a change is only reported when a
                        // later poll differs.
                        configCounter = new ConfigCounterParameter() { Name = itemResult.Name, Value = currentConfigValue };
                        _ChangeCounterMap.Add(configCounter);
                    }

                    int prevConfigValue = configCounter.Value;

                    // Something has changed
                    if (prevConfigValue != currentConfigValue)
                    {
                        _Log.Warning("ConfigChangeManager :: Change Detected for " + itemResult.Name
                                    + " Prev Value : " + prevConfigValue + " Current Value = " + currentConfigValue, LogType.Application);

                        // Send event to UI and let the UI update the Config Counter
                        DeviceConfigurationChangeEventDelegate handler = _OnDeviceConfigurtionChanged;
                        // The delegate is copied to a local so the null check and the call use the
                        // same instance; with several subscribers, a multicast delegate returns
                        // only the last handler's result, so that handler alone decides
                        // acknowledgement.
                        bool isHandled = handler != null && handler(itemResult.Name);
                        if (isHandled)
                        {
                            // With a stored value of 4 and a polled value of 5, handlers get the
                            // counter name; if none returns true the stored value stays 4, so the
                            // same change is reported again on every poll until a handler accepts
                            // it.
                            configCounter.Value = currentConfigValue;
                        }
                    }
                }
            }
        }

        #endregion

        #region IConfigChangeManager

        /// <summary>
        /// Get the serialized data of the ConfigChangeManager such as config counter change map.
        /// </summary>
        /// <returns>Serialized data or string.empty</returns>
        public string GetConfigurationData()
        {
            // Returns an empty string once Dispose has nulled the map; otherwise it returns the
            // XML from Serializer, which is also empty when serialization throws.
            string serializedData = string.Empty;
            if (_ChangeCounterMap != null)
            {
                serializedData = Serializer<List<ConfigCounterParameter>>.Serialize(_ChangeCounterMap);
            }

            return serializedData;
        }

        /// <summary>
        /// Sets the serialized data of ConfigChangeManager such as config counter change map.
        /// </summary>
        /// <param name="data">Previously serialized data using GetConfigurationData</param>
        public void SetConfigurationData(string data)
        {
            // Null or empty input leaves the map as it is.
            if (string.IsNullOrEmpty(data)) return;

            // Deserialize the data to List<ConfigCounterParameter>
            List<ConfigCounterParameter> configCounterParameters = Serializer<List<ConfigCounterParameter>>.Deserialize(data);

            // Deserialize returns null for malformed XML because Serializer catches the exception,
            // so bad input is ignored here.
            if (configCounterParameters != null)
            {
                foreach (var previous in configCounterParameters)
                {
                    if (previous == null) continue;

                    // Attempt to Get Config Counter from Change Counter Map
                    ConfigCounterParameter current = _ChangeCounterMap.Where(C => C.Name == previous.Name).FirstOrDefault();
                    if (current == null)
                    {
                        // Config counter addition will result in config change update event when subscription is called
                        _ChangeCounterMap.Add(previous);
                    }
                    else
                    {
                        // Restored values overwrite the in-memory baselines, so a counter that
                        // moved since the data was saved is reported on the next poll; for
                        // example, a restored 7 against a device now at 9 raises the event once 9
                        // is polled.
                        current.Value = previous.Value;
                    }
                }
            }
        }

        /// <summary>
        /// When implemented, gets the collection of parameter to monitor when changed.
        /// </summary>
        /// <returns>Collection of monitor parameter</returns>
        public abstract List<String> GetConfigParameters();

        #endregion

        /// <summary>
        /// Initializes the  _ConfigCounterParameters
        /// </summary>
        private void LoadCounterParmeterMap()
        {
            //Check _CounterSection Element is present
            if (!_Device.FDADeviceConfiguration.ContainsElement(_CounterSection))
            {
                // A missing section only logs at debug level, and the map is left unchanged.
                _Log.Debug("ConfigChangeManager::InitializeCounterParmeterMap:BlockSection is not implement in FDAConfigurations.", LogType.Application);
                return;
            }

            //Get Counter block Section Element from FDAConfigurations.
            IConfigurationElement blockSection = _Device.FDADeviceConfiguration.GetElement(_CounterSection);
            if (blockSection == null)
            {
                _Log.Error("ConfigChangeManager::InitializeCounterParmeterMap:Failed to get blockSection from the FDA Configuration xml.", LogType.Application);
                return;
            }

            //Converted IConfigurationElement to ConfigurationElement
            ConfigurationElement changeCounterConfigElement = blockSection as ConfigurationElement;
            // The children are read through the concrete ConfigurationElement type, so any other
            // IConfigurationElement implementation aborts the load.
            if (changeCounterConfigElement == null)
            {
                _Log.Error("ConfigChangeManager::InitializeCounterParmeterMap:Failed to expire the cache data, unable to type IConfigurationElement to configurationElement", LogType.Application);
                return;
            }

            List<string> configCounterParameters;

            // Each child of the section names a counter and each of its children names one
            // parameter; for example, a child "blockA" holding "p1" and "p2" maps blockA to [p1,
            // p2].
            foreach (IConfigurationElement changeCounterElement in changeCounterConfigElement.Children)
            {
                if (changeCounterElement == null) continue;
                // Get the Configuration Parameters
                configCounterParameters = new List<string>();
                foreach (IConfigurationElement changeCounterParameterElement in changeCounterElement.Children)
                {
                    if (changeCounterParameterElement == null) continue;
                    configCounterParameters.Add(changeCounterParameterElement.Name);
                }

                // Add it to the Dictionary
                if (!_ConfigCounterParameters.ContainsKey(changeCounterElement.Name))
                {
                    _ConfigCounterParameters.Add(changeCounterElement.Name, configCounterParameters);
                }
                else
                {
                    // A counter name that appears again replaces the earlier list, so the last
                    // occurrence wins, including on a repeated Initialize.
                    _ConfigCounterParameters[changeCounterElement.Name] = configCounterParameters;
                }
            }
        }

        /// <summary>
        /// Get the Change Counter Parameters of CounterName.
        /// </summary>
        /// <param name="counterName"></param>
        /// <returns>Collection of Change Counter Parameters of CounterName</returns>
        public List<string> GetChangeCounterParameters(string counterName)
        {
            // Both failure cases return null rather than an empty list, so callers must check for
            // null.
            if (_ConfigCounterParameters == null || string.IsNullOrEmpty(counterName))
            {
                _Log.Error(string.Format("ConfigChangeManager::GetChangeCounterParameters:Failed to get the change counter parameters for the block counter {0}, Dictionary is empty or argument is null", counterName), LogType.Application);
                return null;
            }

            // Chek if Counter available
            if (!_ConfigCounterParameters.Keys.Contains(counterName))
            {
                _Log.Error(string.Format("ConfigChangeManager::GetChangeCounterParameters:Unableto get the change counter parameters for the block counter {0}, BlockGroup is not defined in FDA Configurations", counterName), LogType.Application);
                return null;
            }
            // The stored list itself is returned, not a copy, so a caller that modifies it changes
            // the map.
            return _ConfigCounterParameters[counterName];

        }

        /// <summary>
        /// Clean up events and objects
        /// </summary>
        public void Dispose()
        {
            // Only the managed cleanup path exists, and it is always taken from here.
            Dispose(true);
        }

        /// <summary>
        /// Dispose clean up implementation
        /// </summary>
        /// <param name="disposable">true or false</param>
        protected void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_ConfigChangeSubscription != null)
                {
                    // Polling is stopped before the subscription is removed from the device and
                    // its handler is detached; the field is then nulled so a late online-state
                    // event finds nothing to resubscribe.
                    _ConfigChangeSubscription.Unsubscribe();

                    if (_Device != null)
                        _Device.RemoveSubscription(_ConfigChangeSubscription);
                    // A new delegate instance removes the earlier handler because delegates
                    // compare equal by target and method.
                    _ConfigChangeSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(OnConfigChangeSubscription);
                    _ConfigChangeSubscription = null;
                }

                if (_Device != null)
                    _Device.OnlineStateChangedEvent -= new OnlineStateChangeEventDelegate(OnOnlineStateChanged);

                if (_ConfigCounterParameters != null)
                {
                    System.Collections.IEnumerator dictionaryEnumerator = _ConfigCounterParameters.GetEnumerator();

                    if (dictionaryEnumerator != null)
                    {
                        while (dictionaryEnumerator.MoveNext())
                        {
                            ItemCollection itemCollection = dictionaryEnumerator.Current as ItemCollection;
                            if (itemCollection != null)
                            {
                                itemCollection.Dispose();
                                itemCollection = null;
                            }
                        }
                    }
                }

                // Clearing and nulling the map makes GetConfigurationData return an empty string
                // after disposal.
                if (_ChangeCounterMap != null)
                {
                    _ChangeCounterMap.Clear();
                    _ChangeCounterMap = null;
                }


            }
        }
    }
}
