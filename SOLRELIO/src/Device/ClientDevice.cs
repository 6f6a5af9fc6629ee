/*
 * Serves the client side of a device: it loads FDA and UI configuration, features, formatters,
 * validators, conditions and a control factory, then runs read and write requests and periodic
 * data subscriptions on background threads. ReadAsync and WriteAsync push requests into a priority
 * heap guarded by _RequestQueueLock. A dedicated loop thread takes the smallest item, calls the
 * abstract Read or Write, and hands the result to the request's callback. A second thread polls a
 * copy of the subscription collection every few milliseconds and executes active, expired
 * subscriptions, while a BackgroundWorker drains the change-notification queue. All three loops
 * share the volatile _Isstopped flag, so requests queued before Initialize wait until Start
 * launches the loop, and Stop or Dispose ends them.
 */
using C5;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Validators;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace SOLRELIO.Device
{
    /// <summary>
    /// Derived types supply Read and Write for the actual transport, plus the dialog, popup, method
    /// and audit hooks. The queuing, the threads that call Read and Write, subscriptions and
    /// configuration lifecycle all live in this class.
    /// </summary>
    public abstract class ClientDevice : DeviceBase, IClientDevice
    {

        #region Private Members

        /// <summary>
        /// Set from the client definition during Initialize and passed with the package to the
        /// control factory; it stays empty when Initialize returns early.
        /// </summary>
        private String _ResourceDictionary = String.Empty;
        /// <summary>
        /// Created lazily by whichever of InitializeValidators, GetValidator or
        /// IsValidatorInitialized runs first, so all three share one manager instance.
        /// </summary>
        private IValidatorManager _ValidatorManager;
        /// <summary>
        /// Turns true only from the manager's OnInitialized callback and is never reset to false
        /// afterwards.
        /// </summary>
        private bool _IsValidatorInitialized;
        /// <summary>
        /// Name-keyed store; AddVariable skips names already present, so each name maps to the
        /// first instance added.
        /// </summary>
        private VariableCollection _VariableCollection;
        private DeviceDataSubscriptionCollection _SubscriptionCollection;
        /// <summary>
        /// Guards every mutation and full enumeration of _SubscriptionCollection. The subscription
        /// thread works on copies taken under this lock, so Execute runs without holding it.
        /// </summary>
        private Object _SubscriptionLock = new Object();
        /// <summary>
        /// Drains _PublishChangeNotificationQueue. Its ProgressChanged handler runs on the
        /// synchronization context captured when RunWorkerAsync was called, which is where
        /// FireValueChanged is raised.
        /// </summary>
        protected BackgroundWorker _VariableChangeNotifyWorker;
        #endregion

        #region Protected Members

        protected string _DeviceConfigurationPath = String.Empty;
        protected UIConfiguration _UIConfiguration;
        /// <summary>
        /// Volatile because the read-write loop, the subscription thread and the notification
        /// worker each run on their own thread and must see Stop or Dispose setting it.
        /// InitializeSubscriptionThread and Start both reset it to false.
        /// </summary>
        protected volatile bool _Isstopped;
        protected DeviceWidgetCollection _WidgetCollection;
        protected IConfigChangeManager _ConfigChangeManager;
        /// <summary>
        /// Every access to _RequestQueue goes through this lock: adding, taking the next item,
        /// finding, deleting and enumerating by session.
        /// </summary>
        protected Object _RequestQueueLock;
        /// <summary>
        /// A C5 IntervalHeap, so the loop takes the item that compares smallest under Prio's
        /// ordering; the handle stored on each Prio lets a specific queued request be found and
        /// deleted later.
        /// </summary>
        protected IPriorityQueue<Prio<Request>> _RequestQueue;
        protected IControlFactory _ControlFactory;
        protected DeviceDefinition _DeviceDefinition;
        private IConditionManager _ConditionManager;
        protected string _DeviceName;
        protected int _UserLevel;
        /// <summary>
        /// Zero means online and any other value offline; the setter below turns changes into
        /// online notifications and subscription pause or resume.
        /// </summary>
        protected int _DeviceCommunicationStatus;
        /// <summary>
        /// Backing field for OnlineStateChangedEvent; the status setter reads it both to notify
        /// listeners and to decide whether subscriptions are paused or resumed.
        /// </summary>
        private OnlineStateChangeEventDelegate _OnlineStateChangedEvent;
        #endregion

        #region Public Members

        protected ShowOverlayDelegate _ShowOverlay;
        protected ShowMethodOverlayDelegate _ShowMethodOverlay;
        /// <summary>
        /// Producers enqueue variables whose value change must be announced. Queue&lt;T&gt; is not
        /// thread-safe, and both the notification worker and Dispose lock on this queue instance,
        /// so producers need to lock on the same instance when enqueueing.
        /// </summary>
        protected Queue<IVariable> _PublishChangeNotificationQueue;

        #endregion

        #region Abstract Method:

        public abstract bool IsObserver();
        public abstract void OnOverlayClosed(object sender);
        public abstract MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false);
        public abstract void LaunchPopup(string popupName);
        public abstract void LogAuditTrailVaraibleEvents(List<VariableAuditTrailData> auditTrailCollection);
        public abstract void LaunchMethod(string methodName);
        #endregion

        #region IDeviceBase Members

        public DeviceWidgetCollection WidgetCollection
        {
            get { return _WidgetCollection; }
        }

        public UIConfiguration UIConfiguration
        {
            get { return _UIConfiguration; }
        }

        public ILogger Logger
        {
            get { return _Log; }
        }

        public IControlFactory ControlFactory
        {
            get { return _ControlFactory; }
        }

        public DeviceDefinition DeviceDefinition
        {
            get { return _DeviceDefinition; }
        }

        public IConditionManager ConditionManager
        {
            get { return _ConditionManager; }
        }

        public string DeviceName
        {
            get { return _DeviceName; }
        }

        public int UserLevel
        {
            get { return _UserLevel; }
            set { _UserLevel = value; }
        }

        public int DeviceCommunicationStatus
        {
            get { return _DeviceCommunicationStatus; }

            set
            {
                _DeviceCommunicationStatus = value;
                OnPropertyChanged("DeviceCommunicationStatus");

                // The property change is raised first, then listeners get the online flag.
                // Example: setting 0 passes true and ResumeAllSubscription calls Subscribe on
                // every non-null subscription; setting 2 passes false and PauseAllSubscription
                // unsubscribes them while keeping them in the collection. With no listener
                // attached, neither pause nor resume happens.
                if (_OnlineStateChangedEvent != null)
                {
                    bool isOnline = _DeviceCommunicationStatus == 0;
                    _OnlineStateChangedEvent(isOnline);
                    if (isOnline == false)
                    {
                        PauseAllSubscription();
                    }
                    else
                    {
                        ResumeAllSubscription();
                    }
                }
            }
        }

        /// <summary>
        /// Event to track online state changes for the device
        /// </summary>
        public event OnlineStateChangeEventDelegate OnlineStateChangedEvent
        {
            add { _OnlineStateChangedEvent += value; }
            remove { _OnlineStateChangedEvent -= value; }
        }

        /// <summary>
        /// delegate to show the overlay
        /// </summary>
        public event ShowOverlayDelegate ShowOverlay
        {
            add { _ShowOverlay += value; }
            remove { _ShowOverlay -= value; }
        }

        /// <summary>
        /// delegate to show the overlay
        /// </summary>
        public event ShowMethodOverlayDelegate ShowMethodOverlay
        {
            add { _ShowMethodOverlay += value; }
            remove { _ShowMethodOverlay -= value; }
        }

        /// <summary>
        /// The setter swaps the queue the worker drains; the worker reads this property on every
        /// pass, so a replacement takes effect on its next iteration.
        /// </summary>
        public Queue<IVariable> PublishChangeNotificationQueue
        {
            get { return _PublishChangeNotificationQueue; }
            set { _PublishChangeNotificationQueue = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Builds empty collections and the request heap but starts no thread; the notification
        /// worker and both loop threads begin only inside Initialize.
        /// </summary>
        public ClientDevice(DeviceDefinition deviceDefinition, IDPIContainer container)
            : base(container)
        {
            _DeviceDefinition = deviceDefinition;
            _SubscriptionCollection = new DeviceDataSubscriptionCollection();
            _VariableCollection = new VariableCollection();
            _WidgetCollection = new DeviceWidgetCollection();
            _PublishChangeNotificationQueue = new Queue<IVariable>();
            //Prio Queue
            _RequestQueueLock = new Object();
            _RequestQueue = new IntervalHeap<Prio<Request>>();

            // The ResourceProvider resolved from the container is registered back under
            // IResourceProvider, so components resolving the interface from this container receive
            // this same instance.
            _ResourceProvider = _DPIContainer.Resolve<ResourceProvider>();
            _DPIContainer.RegisterInstanceWithLifetimeManager<IResourceProvider>(_ResourceProvider);
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Initialize the device
        /// </summary>
        /// <returns></returns>
        public override bool Initialize()
        {
            bool result = false;

            // Checks run in sequence: a missing definition, a missing path or resource dictionary,
            // or a failed FDA or UI configuration load returns false before any thread is started.
            if (_DeviceDefinition == null)
            {
                _Log.Error("ClientDevice::Initialize:Device Initialization Failed. Device Definition is Null.", LogType.Application);
                return false;
            }
            if (_DeviceDefinition.ClientDeviceDefinition == null)
            {
                _Log.Error("ClientDevice::Initialize: Device Initialization Failed. Client device definition not found in device registry.", LogType.Application);
                return false;
            }

            //Initialize FDAConfiguration
            if (_DeviceDefinition.ClientDeviceDefinition.FDAConfigurationPath == null)
            {
                _Log.Error("ClientDevice::Initialize: Device Initialization Failed. UI Configuration path not found in device registry.", LogType.Application);
                return false;
            }
            _FDADeviceConfigurationPath = _DeviceDefinition.ClientDeviceDefinition.FDAConfigurationPath;


            result = InitializeDeviceConfiguration();
            if (result == false)
            {
                _Log.Error("ClientDevice :: Initialize :Device Initialization Failed. Failed to initialize th FDA Configuration", LogType.Application);
                return false;
            }

            //Initialize UIConfiguration
            if (_DeviceDefinition.ClientDeviceDefinition.UIConfigurationPath == null)
            {
                _Log.Error("ClientDevice::Initialize: Device Initialization Failed. UI Configuration path not found in device registry.", LogType.Application);
                return false;
            }
            // InitializeUIConfiguration reads _DeviceConfigurationPath, so this assignment has to
            // come before the call below.
            _DeviceConfigurationPath = _DeviceDefinition.ClientDeviceDefinition.UIConfigurationPath;

            result = InitializeUIConfiguration();
            if (result == false)
            {
                _Log.Error("ClientDevice :: Initialize :Device Initialization Failed. Failed to initialize th UI Configuration", LogType.Application);
                return false;
            }

            if (_DeviceDefinition.ClientDeviceDefinition.ResourceDictionary == null)
            {
                _Log.Error("ClientDevice::Initialize: Device Initialization Failed. Resource Dictionary not found in device registry.", LogType.Application);
                return false;
            }
            _ResourceDictionary = _DeviceDefinition.ClientDeviceDefinition.ResourceDictionary;

            // From here on, failures are only logged: features, formatters and validators can fail
            // while Initialize still continues and may return true.
            result = InitializeFeatures();
            if (result == false)
            {
                _Log.Error("DeviceBase::InitializeFeatures:Failed to initialize the features", LogType.Application);
            }

            result = InitializeFormatters();
            if (result == false)// intializing the formatters.
            {
                _Log.Error("ClientDevice :: Initialize :: Failed to initialize the formatters", LogType.Application);
            }

            // start subscription worker
            InitializeSubscriptionThread();

            // The notification worker and subscription thread are already running at this point,
            // before validators, conditions and the control factory exist.
            result = InitializeValidators();
            if (result == false)
            {
                _Log.Error("ClientDevice :: Initialize : Failed to initialize Validators", LogType.Application);
            }

            //Initialize ConditionManager
            _ConditionManager = new ConditionManager(this, _Log);
            // The manager is built with this device; until this line runs, IsConditionValid
            // returns false and logs an error.
            _ConditionManager.InitializeConditions();

            //Initialize Control Factory
            _ControlFactory = new ControlFactory(_Log);
            // The overall return value comes only from control factory initialization; earlier
            // non-fatal failures do not change it.
            result = _ControlFactory.Initialize(_Package, _ResourceDictionary);

            //start read write operation loop thread
            Start();
            // Start has launched the read-write loop before this return, so even a false result
            // leaves all three loops running until Stop or Dispose.
            return result;
        }

        /// <summary>
        /// Returns false without loading when TypeLoader is null or _DeviceConfigurationPath is
        /// empty. Otherwise it replaces _UIConfiguration with a new instance and returns whatever
        /// Load reports for the path.
        /// </summary>
        public virtual bool InitializeUIConfiguration()
        {
            Boolean result = false;
            if (TypeLoader == null)
            {
                _Log.Error("ClientDevice :: InitializeUIConfiguration : Failed to create instance for DeviceConfiguration, Typeloader is null", LogType.Application);
                return result;
            }
            _UIConfiguration = new UIConfiguration(TypeLoader, _Log);

            if (_UIConfiguration == null)
            {
                _Log.Error("ClientDevice :: InitializeUIConfiguration : Failed to initialize UI configuration, Deviceconfiguration is null", LogType.Application);
                return result;
            }
            if (string.IsNullOrEmpty(_DeviceConfigurationPath))
            {
                _Log.Error("ClientDevice :: InitializeUIConfiguration : Failed to initialize UI configuration, Configuration path is null", LogType.Application);
                return result;
            }
            _Log.Info("ClientDevice :: InitializeUIConfiguration : Loading Device Configuration " + _DeviceConfigurationPath, LogType.Application);

            result = _UIConfiguration.Load(_DeviceConfigurationPath);
            return result;
        }

        /// <summary>
        /// Initialize the subscription thread 
        /// </summary>
        public virtual void InitializeSubscriptionThread()
        {
            // Reset so the loops below do not exit at once after an earlier Stop. Each call starts
            // a new worker and a new thread, so calling it twice without stopping leaves two of
            // each polling the same queue and collection.
            _Isstopped = false;

            // Background worker to track variable property chagnes.
            _VariableChangeNotifyWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
            _VariableChangeNotifyWorker.WorkerReportsProgress = true;
            // Handlers are attached before RunWorkerAsync so no report is raised without a
            // listener; Dispose detaches these same two handlers.
            _VariableChangeNotifyWorker.DoWork += new DoWorkEventHandler(_VariableChangeNotifyWorker_DoWork);
            _VariableChangeNotifyWorker.ProgressChanged += new ProgressChangedEventHandler(_VariableChangeNotifyWorker_ProgressChanged);
            _VariableChangeNotifyWorker.RunWorkerAsync();

            // A plain Thread is a foreground thread by default, so it keeps the process alive
            // until _Isstopped becomes true. The Guid suffix gives each device's thread a distinct
            // name in debuggers and logs.
            Thread subscriptionThread = new Thread(new ThreadStart(SubscriptionThread));

            subscriptionThread.Name = "Subscription Thread:" + Guid.NewGuid().ToString();
            subscriptionThread.Start();
        }


        #endregion

        /// <summary>
        /// Worker method to update the change notification for variable.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void _VariableChangeNotifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            HiPerfTimer perfTimer = new HiPerfTimer();
            int interval = 4000;
            perfTimer.Start(interval);

            //Check for the stop flag and iterate through the queue until empty.
            while (!_Isstopped)
            {
                // The property is read on every pass so a replaced queue is picked up, and a null
                // queue, which Dispose leaves behind, is treated like an empty one.
                Queue<IVariable> queue = PublishChangeNotificationQueue;
                // Count is checked outside the lock as a cheap hint and checked again inside it,
                // because another thread may empty the queue in between; only one item is taken
                // per lock.
                if (queue != null && queue.Count > 0)
                {
                    IVariable variable;
                    lock (queue)
                        variable = queue.Count > 0 ? queue.Dequeue() : null;
                    if (variable != null)
                        _VariableChangeNotifyWorker.ReportProgress(0, variable);

                    // Sleeps 1 ms after each item and 3 ms when idle, so a burst of 50 queued
                    // variables takes at least about 50 ms to drain.
                    Thread.Sleep(1);
                }
                else
                {
                    Thread.Sleep(3);
                }
            }
        }

        /// <summary>
        /// Track progress change to trigger the ValueChanged notification.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _VariableChangeNotifyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Any report whose UserState is not an IVariable is ignored; otherwise the dequeued
            // variable raises its own value-changed notification.
            if (e != null && e.UserState != null && e.UserState is IVariable)
            {
                IVariable variable = e.UserState as IVariable;
                if (variable == null)
                {
                    _Log.Error("ClientDevice :: _VariableChangeNotifyWorker_ProgressChanged : Variable is null", LogType.Application);
                    return;
                }
                variable.FireValueChanged();
            }
        }
        #region Variable
        /// <summary>
        /// Returns the stored variable when the name already exists. Otherwise it creates one bound
        /// to this device, calls Initialize on it before storing, and adds it to the collection.
        /// </summary>
        public IVariable GetOrCreateVariable(string name)
        {
            if (HasVariable(name))
                return GetVariable(name);

            IVariable variable = new Variable(name, this);
            variable.Initialize();
            AddVariable(variable);
            return variable;
        }
        /// <summary>
        /// A variable whose name already exists is ignored without logging, so the first instance
        /// stays.
        /// </summary>
        public void AddVariable(IVariable variable)
        {
            if (!HasVariable(variable.Name) && _VariableCollection != null)
            {
                _VariableCollection.Add(variable);
            }
        }
        /// <summary>
        /// A null or empty name logs a warning and returns null; an unknown name returns null
        /// without logging.
        /// </summary>
        public IVariable GetVariable(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _Log.Warning("DeviceBase :: GetVariable : Failed to get variable, Argument (variable name) is null", LogType.Application);
                return null;
            }
            if (this._VariableCollection != null && this._VariableCollection.Contains(name))
            {
                return this._VariableCollection[name];
            }
            return null;
        }
        /// <summary>
        /// Same guards as GetVariable: an empty name gives false with a warning, an unknown name
        /// gives false silently.
        /// </summary>
        public bool HasVariable(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _Log.Warning("DeviceBase :: HasVariable : Failed to check variable in variableCollection, variable name is null", LogType.Application);
                return false;
            }
            if (this._VariableCollection != null && this._VariableCollection.Contains(name))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Feature

        /// <summary>
        /// Checks if the feature is enabled or not
        /// </summary>
        /// <param name="name">FeatureName</param>
        /// <returns>TRUE if enabled, FALSE if not </returns>
        public override bool IsFeatureEnabled(string name)
        {
            // Returns false with an error log for an empty name or when _FeatureManager is absent;
            // otherwise the feature manager alone decides.
            if (String.IsNullOrEmpty(name))
            {
                _Log.Error("DeviceBase :: IsFeatureEnabled : Failed to check condition, argument is null", LogType.Application);
                return false;
            }

            if (null == _FeatureManager)
            {
                _Log.Error(String.Format("DeviceBase :: IsFeatureEnabled : Failed to check condition for {0} feature, Feature Manager is null", name), LogType.Application);
                return false;
            }

            return _FeatureManager.IsFeatureEnabled(name);
        }

        /// <summary>
        /// checks whether the featureSet expression is true or false
        /// </summary>
        /// <param name="expressionString"></param>
        /// <returns>true if true false if  false</returns>
        public override bool IsFeatureSetMatch(string expressionString)
        {
            // The expression string is handed unchanged to the feature manager for evaluation; the
            // same null guards as IsFeatureEnabled apply.
            if (String.IsNullOrEmpty(expressionString))
            {
                _Log.Error("DeviceBase :: IsFeatureSetMatch : Failed to match expression, argument is null", LogType.Application);
                return false;
            }

            if (null == _FeatureManager)
            {
                _Log.Error(String.Format("DeviceBase :: IsFeatureSetMatch : Failed to match expression, expressionString {0}, Feature Manager is null", expressionString), LogType.Application);
                return false;
            }

            return _FeatureManager.IsFeatureSetMatch(expressionString);
        }
        #endregion

        #region Formatter
        /// <summary>
        /// Returns an empty string when the formatter type is empty, the value is null, or no
        /// formatter manager exists. formatString is passed through unchecked and may be null.
        /// </summary>
        public override string GetFormattedText(string formatterType, object value, string formatString)
        {

            if (String.IsNullOrEmpty(formatterType) || value == null)
            {
                _Log.Debug("DeviceBase :: GetFormatterText : Error getting the formatted text, argument is null returning empty string", LogType.Application);
                return String.Empty;
            }

            if (null != _FormatterManager)
            {
                return _FormatterManager.GetFormattedText(formatterType, value, formatString);
            }
            else
            {
                _Log.Debug("DeviceBase :: GetFormatterText : Error getting the formatted text, Formatter Manager pointer is null", LogType.Application);
                return String.Empty;
            }
        }

        #endregion

        #region Validator

        /// <summary>
        /// Creates a new validator instance, and starts a request to host(device) to initialize validator collection.
        /// </summary>
        protected bool InitializeValidators()
        {
            // Reuses a manager already created lazily by GetValidator or IsValidatorInitialized.
            // Each call attaches another OnInitialized handler, and the return value is
            // InitializeValidator's own result, separate from the later callback that sets
            // _IsValidatorInitialized.
            if (this._ValidatorManager == null)
            {
                _ValidatorManager = new ValidatorManager(this, _Log);
            }
            this._ValidatorManager.OnInitialized += new ValidatorManagerInitializedDelegate(_ValidatorManager_ValidatorInitialized);
            return this._ValidatorManager.InitializeValidator();
        }
        /// <summary>
        /// Only success is recorded; a false result leaves the flag as it was.
        /// </summary>
        void _ValidatorManager_ValidatorInitialized(bool result)
        {
            if (result)
            {
                _IsValidatorInitialized = result;
            }
        }

        /// <summary>
        /// Get the validator based on the name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IValidator GetValidator(String name)
        {
            // Creates the manager on demand so a lookup before InitializeValidators does not hit
            // null; InitializeValidator has not been called on a manager created here.
            if (this._ValidatorManager == null)
            {
                _ValidatorManager = new ValidatorManager(this, _Log);
            }
            return _ValidatorManager.GetValidator(name);
        }

        /// <summary>
        /// check whether validator is initialized or not
        /// </summary>
        /// <returns></returns>
        public Boolean IsValidatorInitialized()
        {
            // Reports the manager's own IsInitialized, not the _IsValidatorInitialized field set
            // by the callback.
            if (this._ValidatorManager == null)
            {
                _ValidatorManager = new ValidatorManager(this, _Log);
            }
            return _ValidatorManager.IsInitialized;
        }
        #endregion

        #region Config Manager
        /// <summary>
        /// Initialize config change Manager
        /// </summary>
        /// <returns></returns>
        public virtual bool InitializeConfigChangeManager(IConfigChangeManager changeManager)
        {
            bool result = false;

            // A null argument leaves the current manager in place and returns false. A non-null
            // one replaces it, and the change handler is attached even when its Initialize fails,
            // so configuration changes are still handled.
            if (changeManager == null)
            {
                _Log.Info("ClientDevice :: InitializeConfigChangeManager : Failed to initialize Configuration Change Manager, ConfigChangeManager argument is null", LogType.Application);
                return result;
            }

            _ConfigChangeManager = changeManager;

            result = _ConfigChangeManager.Initialize();

            if (result == false)
            {
                _Log.Info("ClientDevice :: InitializeConfigChangeManager : Failed to initialize Configuration Change Manager", LogType.Application);
            }

            // Dispose removes this handler with a new but equal delegate; delegate removal matches
            // on target and method, so that removal succeeds.
            _ConfigChangeManager.DeviceConfigurtionChanged += new DeviceConfigurationChangeEventDelegate(OnDeviceConfigurationChanged);

            return result;
        }

        /// <summary>
        /// delegate method to invoke action on DeviceConfigurationChange
        /// </summary>
        /// <param name="counterParameter"></param>
        /// <returns></returns>
        private Boolean OnDeviceConfigurationChanged(String counterParameter)
        {
            bool result = false;

            if (_ConfigChangeManager != null)
            {
                // Asks the change manager which cached parameters belong to counterParameter. A
                // null list expires the whole cache; otherwise only the listed parameters expire.
                // Example: a counter that maps to [A, B] expires just A and B.
                List<string> expireList = _ConfigChangeManager.GetChangeCounterParameters(counterParameter);

                result = expireList == null ? ExpireCache() : ExpireCacheParameters(expireList);

                // A failed expiry returns false before any widget is notified.
                if (result == false)
                {
                    _Log.Error(String.Format("ClientDevice::OnDeviceConfigurationChanged:Failed to expire the cache data for the group {0},", counterParameter), LogType.Application);
                    return false;
                }
            }

            // Widgets are notified even when no change manager is set; in that case the method
            // still returns false because result was never set to true.
            if (_WidgetCollection != null)
            {
                foreach (IWidgetController widgetController in this._WidgetCollection)
                {
                    if (widgetController != null)
                        widgetController.OnDeviceConfigurationChanged();
                }
            }

            return result;
        }


        #endregion

        #region condition manager
        /// <summary>
        /// Evaluate the condition.
        /// </summary>
        public virtual bool IsConditionValid(string name)
        {
            // ConditionManager stays null until Initialize reaches condition setup, so calls made
            // earlier return false.
            if (ConditionManager == null)
            {
                _Log.Error("ClientDevice :: InitializeConfigChangeManager : ConditionManager is NULL and IsConditionValid called for Name : " + name, LogType.Application);
                return false;
            }

            return ConditionManager.IsConditionValid(name);
        }
        #endregion

        #region Subscription Handling

        /// <summary>
        /// create a new instance for the device data subscription
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sessionID"></param>
        /// <returns>
        /// IDeviceDataSubscription
        /// </returns>
        public IDeviceDataSubscription CreateSubscription(string name, string sessionID)
        {
            // Returns a new interval subscription without registering it; it must be passed to
            // AddSubscription before the subscription thread will run it. An empty name yields
            // null.
            if (string.IsNullOrEmpty(name))
            {
                _Log.Info("ClientDevice :: CreateSubscription : Failed to create subscription, Argument(subscription name) is null", LogType.Application);
                return null;
            }
            else
            {
                return new DeviceDataIntervalSubscription(name, this, sessionID);
            }
        }

        /// <summary>
        /// Add subscription to the subscription collection
        /// </summary>
        /// <param name="subscription"></param>
        public void AddSubscription(IDeviceDataSubscription subscription)
        {
            if (subscription == null)
            {
                _Log.Warning("ClientDevice :: AddSubscription : Failed to add subscrription, Argument(Subscription) is null", LogType.Application);
                return;
            }

            // The Contains check runs inside the lock, so the same instance is never added twice
            // even when two threads add it at once.
            lock (_SubscriptionLock)
            {
                if (_SubscriptionCollection != null && !_SubscriptionCollection.Contains(subscription))
                {
                    _SubscriptionCollection.Add(subscription);
                }
            }
        }

        /// <summary>
        /// returns the subscription based on the given subscription name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>IDeviceDataSubscription</returns>
        public IDeviceDataSubscription GetSubscription(string name)
        {
            // An empty name or an unknown name returns null.
            if (string.IsNullOrEmpty(name))
            {
                _Log.Info("ClientDevice :: GetSubscription : Failed to get subscription, Argument(subscription name) is null", LogType.Application);
                return null;
            }

            if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(name))
            {
                return _SubscriptionCollection[name];
            }

            return null;
        }

        /// <summary>
        /// removes the subscription from the subscription collection
        /// </summary>
        /// <param name="subscription"></param>
        public void RemoveSubscription(IDeviceDataSubscription subscription)
        {
            // Unsubscribe is called even when the subscription was not in the collection, so
            // passing an unregistered subscription still stops it.
            lock (_SubscriptionLock)
            {
                if (subscription == null)
                {
                    _Log.Error("ClientDevice :: RemoveSubscription : Failed to remove subscription, Subscription is null", LogType.Application);
                    return;
                }

                if (_SubscriptionCollection != null && _SubscriptionCollection.Contains(subscription))
                {
                    _SubscriptionCollection.Remove(subscription);
                }

                subscription.Unsubscribe();
            }
        }

        /// <summary>
        /// The id is resolved through GetSubscription, so it is matched against subscription names.
        /// </summary>
        public void RemoveSubscription(string subscriptionId)
        {
            if (subscriptionId == null)
            {
                _Log.Error("ClientDevice :: RemoveSubscription : Failed to remove subscription, argument (SubscriptionId) is null", LogType.Application);
            }

            IDeviceDataSubscription subscription = GetSubscription(subscriptionId);

            if (subscription != null)
            {
                RemoveSubscription(subscription);
            }
            else
            {
                _Log.Error("ClientDevice :: RemoveSubscription : Failed to remove subscription : Subscription is null", LogType.Application);
            }
        }

        /// <summary>
        /// Pausing only unsubscribes; the subscription stays in the collection, so
        /// ResumeAllSubscription can restart it. RemoveSubscription, by contrast, also drops it
        /// from the collection.
        /// </summary>
        public void PauseSubscription(IDeviceDataSubscription subscription)
        {
            if (subscription == null)
            {
                _Log.Error("ClientDevice :: PauseSubscription : Failed to pause subscription, subscription is null", LogType.Application);
                return;
            }

            subscription.Unsubscribe();
        }

        /// <summary>
        /// Same name lookup as RemoveSubscription(string), but the subscription stays registered.
        /// </summary>
        public void PauseSubscription(string subscriptionId)
        {
            if (subscriptionId == null)
            {
                _Log.Error("ClientDevice :: PauseSubscription : Failed to pause subscription, argument (SubscriptionId) is null", LogType.Application);
            }

            IDeviceDataSubscription subscription = GetSubscription(subscriptionId);

            if (subscription != null)
            {
                subscription.Unsubscribe();
            }
            else
            {
                _Log.Error("ClientDevice :: PauseSubscription : Failed to pause subscription : Subscription is null", LogType.Application);
            }
        }

        /// <summary>
        /// Works on the copy from GetSubscriptions because RemoveSubscription changes
        /// _SubscriptionCollection, and changing a collection while enumerating it directly would
        /// break the enumeration.
        /// </summary>
        public void RemoveAllSubscription()
        {
            DeviceDataSubscriptionCollection subscriptions = GetSubscriptions();

            if(subscriptions == null)
            {
                _Log.Error("ClientDevice::RemoveAllSubscription:Unable to remove all subscription, failed to get subscriptionCollections.", LogType.Application);
                return;
            }

            foreach (IDeviceDataSubscription subscription in GetSubscriptions())
            {
                if (subscription == null)
                {
                    _Log.Error("ClientDevice :: RemoveAllSubscription : Failed to remove subscription, subscription is null", LogType.Application);
                }
                else
                {
                    RemoveSubscription(subscription);
                }
            }
        }

        /// <summary>
        /// Holds _SubscriptionLock while unsubscribing every non-null entry, so concurrent adds and
        /// removes wait until the whole pass ends.
        /// </summary>
        public void PauseAllSubscription()
        {
            if (_SubscriptionCollection == null)
            {
                _Log.Error("ClientDevice :: ResumeAllSubscription : Could not pause all subscription, Subscription Collection is null", LogType.Application);
                return;
            }

            lock (_SubscriptionLock)
            {
                foreach (IDeviceDataSubscription subscription in _SubscriptionCollection)
                {
                    if (subscription == null)
                    {
                        _Log.Error("ClientDevice :: PauseAllSubscription : Failed to pause subscription, subscription is null", LogType.Application);
                    }
                    else
                    {
                        subscription.Unsubscribe();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of PauseAllSubscription, calling Subscribe on every non-null entry under the
        /// lock; the status setter triggers it when the communication status becomes 0.
        /// </summary>
        public void ResumeAllSubscription()
        {
            if (_SubscriptionCollection == null)
            {
                _Log.Error("ClientDevice :: ResumeAllSubscription : Could not resume all subscription, Subscription Collection is null", LogType.Application);
                return;
            }

            lock (_SubscriptionLock)
            {
                foreach (IDeviceDataSubscription subscription in _SubscriptionCollection)
                {
                    if (subscription == null)
                    {
                        _Log.Error("ClientDevice :: ResumeAllSubscription : Failed to resume subscription, subscription is null", LogType.Application);
                    }
                    else
                    {
                        subscription.Subscribe();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the live collection under the lock and drops null entries, so callers can iterate
        /// and then add or remove subscriptions without holding the lock. Returns null only when
        /// the collection itself is gone, as after Dispose.
        /// </summary>
        private DeviceDataSubscriptionCollection GetSubscriptions()
        {
            DeviceDataSubscriptionCollection subscriptions = new DeviceDataSubscriptionCollection();

            lock (_SubscriptionLock)
            {
                if (_SubscriptionCollection == null)
                {
                    _Log.Error("ClientDevice :: GetSubscriptions : Could not subscriptions, Subscription Collection is null", LogType.Application);
                    return null;
                }

                foreach (IDeviceDataSubscription subscription in _SubscriptionCollection)
                {
                    if (subscription == null)
                    {
                        _Log.Error("ClientDevice :: GetSubscriptions : Failed to get subscription, subscription is null", LogType.Application);
                    }
                    else
                    {
                        subscriptions.Add(subscription);
                    }
                }
            }

            return subscriptions;
        }

        /// <summary>
        /// Polls every 5 ms on its own thread. Each pass works on a fresh copy, so subscriptions
        /// added during a pass are picked up on the next one.
        /// </summary>
        private void SubscriptionThread()
        {
            while (_Isstopped == false)
            {
                DeviceDataSubscriptionCollection subscriptions = GetSubscriptions();

                if (subscriptions != null)
                {
                    foreach (IDeviceDataSubscription subscription in subscriptions)
                    {
                        if (subscription == null)
                        {
                            _Log.Error("ClientDevice :: SubscriptionThread : Failed to process the subscription, Subscription is null", LogType.Application);
                        }
                        else
                        {
                            // Subscriptions flagged isUpdateOnce are skipped once their
                            // UpdatedOnce flag is true.
                            if (subscription.isUpdateOnce == true && subscription.UpdatedOnce == true)
                                continue;

                            // Executes only subscriptions that are active and expired, and checks
                            // _Isstopped again per item so a Stop in the middle of a pass stops
                            // further executions. Execute runs outside _SubscriptionLock.
                            if (subscription.IsActive == true && subscription.IsExpired == true && _Isstopped == false)
                            {
                                subscription.Execute();
                            }
                        }
                    }
                }

                Thread.Sleep(5);
            }
        }
        #endregion

        #region Read Write
        /// <summary>
        /// A null or empty item list completes synchronously and never invokes the callback.
        /// Otherwise the request is stamped with the device's operation mode, queued with the
        /// context's priority, and answered later by the read-write loop.
        /// </summary>
        public override IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWriteCallback)
        {
            DeviceReadWriteAsyncResult asyncResult = new DeviceReadWriteAsyncResult();

            if (itemsToWrite == null || itemsToWrite.Count <= 0)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }


            // Overwrites OperationMode on the caller's context object with the device's
            // _OperationMode.
            context.OperationMode = _OperationMode;

            WriteRequest writeRequest = new WriteRequest(context, itemsToWrite, deviceWriteCallback, asyncResult);

            //Add to request queue.
            var handle = default(IPriorityQueueHandle<Prio<Request>>);
            var reqPrio = new Prio<Request>(writeRequest, writeRequest.Context.Priority);
            // AddRequest returns a null handle when the heap does not accept the item; the
            // callback then receives null instead of a WriteResponse.
            handle = AddRequest(reqPrio);
            if (handle == null)
            {
                deviceWriteCallback(null);
            }
            return asyncResult;
        }

        /// <summary>
        /// Remove widget from the device widget collection
        /// </summary>
        /// <param name="widget"></param>
        public void RemoveWidget(IWidgetController widget)
        {
            // Removal is by name, so whichever widget is stored under that name is removed, not
            // necessarily this instance.
            if (widget != null && widget.Name != null && _WidgetCollection.Contains(widget.Name))
            {
                _WidgetCollection.Remove(widget.Name);
            }
        }

        /// <summary>
        /// If any validations are required before writing then the device can implement this function to provide 
        /// additional validations. Eg : warmup related validations.
        /// </summary>
        /// <returns></returns>
        public virtual Boolean ValidateBeforeWrite()
        {
            // The base implementation permits every write; derived devices override it to add
            // their own checks.
            return true;
        }

        /// <summary>
        /// get the widget for the given name from the device widget collection
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IWidgetController GetWidget(string name)
        {
            IWidgetController widget = null;

            // An unknown name returns null.
            if (_WidgetCollection.Contains(name))
            {
                widget = _WidgetCollection[name];
            }

            return widget;
        }

        /// <summary>
        /// add the widget to the device widget collection
        /// </summary>
        /// <param name="widget"></param>
        public void AddWidget(IWidgetController widget)
        {
            // A widget whose name is already present is ignored, keeping the first one.
            if (widget != null && !_WidgetCollection.Contains(widget.Name))
            {
                _WidgetCollection.Add(widget);
            }
        }

        /// <summary>
        /// create a bindable data item based on the given item name.
        /// </summary>
        /// <param name="dataItemName"></param>
        /// <returns></returns>
        public IDataItem CreateBindableDataItem(string dataItemName)
        {
            // Maps the variable definition's TypeOf through the FDA configuration to a concrete
            // type, then constructs it by reflection. Each failing step logs and returns null.
            IDataItem resultItem = null;

            if (String.IsNullOrEmpty(dataItemName))
            {
                _Log.Error("ClientDevice::CreateBindableDataItem: Failed to Create DataItem. dataItemName is empty or Null", LogType.Application);
                return resultItem;
            }
            VariableDefinition variableDefinition = this.GetVariableDefinition(dataItemName);
            if (variableDefinition == null)
            {
                _Log.Error(String.Format("ClientDevice::CreateBindableDataItem: Failed to Create DataItem. Could not found data item definition for {0}", dataItemName), LogType.Application);
                return resultItem;
            }
            if (FDADeviceConfiguration == null)
            {
                _Log.Error("ClientDevice::CreateBindableDataItem:Failed to Create DataItem. FDADeviceConfiguration is Null", LogType.Application);
                return resultItem;
            }
            Type bindableItemType = FDADeviceConfiguration.GetConfigElementType(variableDefinition.TypeOf);
            if (bindableItemType == null)
            {
                _Log.Error("ClientDevice::CreateBindableDataItem:Failed to Create DataItem. bindableItemType is Null", LogType.Application);
                return resultItem;
            }
            if (_ResourceProvider == null)
            {
                _Log.Error("ClientDevice::CreateBindableDataItem:Failed to Create DataItem. ResourceProvider is Null", LogType.Application);
                return resultItem;
            }
            object bindableObject = null;
            try
            {
                // Activator needs a public constructor taking the definition, this device, the
                // resource provider and the logger; a missing constructor or one that throws lands
                // in the catch below.
                bindableObject = Activator.CreateInstance(bindableItemType, variableDefinition, this, _ResourceProvider, _Log);
            }
            catch (Exception exception)
            {
                _Log.Exception(String.Format("ClientDevice::CreateBindableDataItem: Failed to create data item instance for the type {0} and definition {1}", bindableItemType, variableDefinition.Name), exception, LogType.Application);
                return resultItem;
            }
            if (bindableObject == null)
            {
                _Log.Error(String.Format("ClientDevice::CreateBindableDataItem: Failed to Create Data Iteminstance for the type {0} and definition {1}", bindableItemType, variableDefinition.Name), LogType.Application);
                return resultItem;
            }
            // The as cast yields null when the constructed type does not implement IDataItem, so
            // callers must check for null even after construction succeeded.
            resultItem = bindableObject as IDataItem;
            return resultItem;
        }

        /// <summary>
        /// Remove all the widgets and clear the Device Widget Collection
        /// </summary>
        public void RemoveAllWidgets()
        {
            // Unlike Dispose(bool), the collection field keeps its instance and is only emptied.
            _WidgetCollection.Dispose();
            _WidgetCollection.Clear();
        }

        /// <summary>
        /// stop the thread and unsubscribe the subscription.
        /// </summary>
        public void Stop()
        {
            // Setting the shared flag ends all three loops at their next check;
            // RemoveAllSubscription then unsubscribes and removes every subscription.
            _Isstopped = true;
            RemoveAllSubscription();
        }

        /// <summary>
        /// update the widgets which are all in active state.
        /// </summary>
        public void RefreshWidgets()
        {
            if (_WidgetCollection == null)
            {
                _Log.Debug("ClientDevice::RefreshWidgets:Failed to refresh widgets, _WidgetCollection is null", LogType.Application);
                return;
            }
            // ToList takes a copy so a widget's refresh may add or remove widgets without breaking
            // the enumeration; null and inactive widgets are skipped.
            _WidgetCollection.ToList().ForEach(W =>
            {
                if (W != null && W.IsActive == true)
                {
                    W.RefreshControls();
                }
            });
        }

        /// <summary>
        /// update the formatted value for all the active widgets
        /// </summary>
        public void RefreshFormattedValue()
        {
            if (_WidgetCollection == null)
            {
                _Log.Debug("ClientDevice::RefreshFormattedValue:Failed to refresh widgets, _WidgetCollection is null", LogType.Application);
                return;
            }
            // Same copy-and-filter pattern as RefreshWidgets, calling RefreshFormattedValue on
            // each active widget.
            _WidgetCollection.ToList().ForEach(W =>
            {
                if (W != null && W.IsActive == true)
                {
                    W.RefreshFormattedValue();
                }
            });
        }

        /// <summary>
        /// Gets the label for the given item.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns>
        /// returns the label string based on the given item name
        /// </returns>
        public string GetLabelForItem(string itemName)
        {
            if (String.IsNullOrEmpty(itemName))
            {
                _Log.Info("ClientDevice :: GetlabelforItem : Failed to get label, itemName is null", LogType.Application);
                return String.Empty;
            }

            // Without a definition the item name is its own label, so "Temp" with no definition
            // returns "Temp". With one, the definition's Label is resolved as a resource key
            // through ResourceProvider.
            string label = itemName;

            VariableDefinition variableDefinition = this.GetVariableDefinition(itemName);

            if (variableDefinition != null)
            {
                label = ResourceProvider.GetString(variableDefinition.Label);
            }

            return label;
        }

        /// <summary>
        /// Same flow as WriteAsync, but when queuing fails the async result is marked complete and
        /// the callback receives a Bad ReadResponse.
        /// </summary>
        public override IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            DeviceReadWriteAsyncResult asyncResult = new DeviceReadWriteAsyncResult();
            if (itemsToRead == null || itemsToRead.Count() <= 0)
            {
                asyncResult.IsCompleted = true;
                asyncResult.CompletedSynchronously = true;
                return asyncResult;
            }

            context.OperationMode = _OperationMode;

            ReadRequest rr = new ReadRequest(context, itemsToRead, deviceReadcallback, asyncResult);

            //Add to request queue.
            var handle = default(IPriorityQueueHandle<Prio<Request>>);
            var reqPrio = new Prio<Request>(rr, rr.Context.Priority);
            handle = AddRequest(reqPrio);
            if (handle == null)
            {
                ReadResponse response = new ReadResponse(StatusCode.Bad, null, null);
                asyncResult.IsCompleted = true;
                deviceReadcallback(response);
            }

            return asyncResult;
        }

        /// <summary>
        /// Refresh the given features(reading and updating the collection)
        /// </summary>
        /// <param name="features"></param>
        public void RefreshFeatures(List<string> features)
        {
            // A null list only logs at debug level; otherwise the feature manager rereads exactly
            // the named features.
            if (features == null)
            {
                _Log.Debug("ClientDevice::RefreshFeatures:Unable to refresh the features, features argument is null", LogType.Application);
                return;
            }

            if (_FeatureManager == null)
            {
                _Log.Error("ClientDevice::RefreshFeatures:Failed to refresh the features, _FeatureManager is null", LogType.Application);
                return;
            }
            _FeatureManager.ReadFeatures(features);
        }
        /// <summary>
        /// Refresh the formatters.
        /// </summary>
        /// <param name="formatters"></param>
        public void RefreshFormatters(List<string> formatters)
        {
            // Mirror of RefreshFeatures: the formatter manager rereads exactly the named
            // formatters.
            if (formatters == null)
            {
                _Log.Debug("ClientDevice::RefreshFormatters:Unable to refresh the formatters, formatters argument is null", LogType.Application);
                return;
            }

            if (_FormatterManager == null)
            {
                _Log.Error("ClientDevice::RefreshFormatters:Failed to refresh the formatters, FormatterManager is null", LogType.Application);
                return;
            }
            _FormatterManager.ReadFormatters(formatters);
        }

        #region Read Write Operation Loop

        /// <summary>
        /// Add the request to the device heap based on the priority of the request.
        /// </summary>
        /// <param name="queueItem"></param>
        /// <returns></returns>
        private IPriorityQueueHandle<Prio<Request>> AddRequest(Prio<Request> queueItem)
        {
            // C5's Add fills handle when it accepts the item; storing it on the Prio is what lets
            // CancelRequests find and delete this exact request later. A rejected add leaves
            // handle at its default null.
            var handle = default(IPriorityQueueHandle<Prio<Request>>);
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Add(ref handle, queueItem))
                {
                    queueItem.Handle = handle;
                }
            }
            return handle;
        }

        /// <summary>
        /// Executes each request read.
        /// 1. convert request to read response and execute
        /// 2. trigger callback.
        /// </summary>
        /// <param name="readRequest"></param>
        private void ExecuteRequest(ReadRequest readRequest)
        {
            ItemValueResultCollection items = null;
            DiagnosticInfoCollection errors = null;
            // status starts Bad but is replaced by Read's result. If the request was cancelled
            // while Read ran, that result is discarded and the callback gets a Bad response
            // instead.
            StatusCode status = StatusCode.Bad;

            if (readRequest == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Read) : Failed to execute request, readRequest is null", LogType.Application);
                return;
            }

            // A null item list returns without calling the callback; the loop still marks the
            // request complete afterwards.
            if (readRequest.ItemsToRead == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Read) : Failed to execute request, itemsToRead Collection is empty", LogType.Application);
                return;
            }

            // Convert read request to device read data and get the status
            status = Read(readRequest.Context, readRequest.ItemsToRead, out items, out errors);

            ReadResponse response = null;
            if (readRequest.AsyncResult.CancelRequest == false)
            {
                response = new ReadResponse(status, items, errors);
                // Invoke callback method with response if async request.
                readRequest.Callback(response);
            }
            else
            {
                //Send bad status
                response = new ReadResponse(StatusCode.Bad, null, null);
                readRequest.Callback(response);
            }


        }

        /// <summary>
        /// Executes each request write.
        /// 1. convert request to write response and execute
        /// 2. trigger callback.
        /// </summary>
        /// <param name="writeRequest"></param>
        private void ExecuteRequest(WriteRequest writeRequest)
        {
            ItemResultCollection items = null;
            DiagnosticInfoCollection errors = null;
            // status starts Good and is replaced by Write's result; cancellation during Write is
            // handled the same way as in the read version.
            StatusCode status = StatusCode.Good;

            if (writeRequest == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Write) : Failed to execute request, writeRequest is null", LogType.Application);
                return;
            }

            if (writeRequest.ItemsToWrite == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Write) : Failed to execute request, ItemsToWrite Collection is empty", LogType.Application);
                return;
            }

            status = Write(writeRequest.Context, writeRequest.ItemsToWrite, out items, out errors);

            WriteResponse response = null;
            if (writeRequest.AsyncResult.CancelRequest == false)
            {
                response = new WriteResponse(status, items, errors);
                // Invoke callback method with response if async request.
                writeRequest.Callback(response);
            }
            else
            {
                //Send bad status
                response = new WriteResponse(StatusCode.Bad, null, null);
                writeRequest.Callback(response);
            }


        }


        /// <summary>
        /// Within this class, Read is called only from ExecuteRequest on the read-write loop
        /// thread; its status and out collections go straight into the ReadResponse.
        /// </summary>
        protected abstract StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection valueResultCollection, out DiagnosticInfoCollection diagnosticInfoCollection);

        /// <summary>
        /// Within this class, Write is called only from ExecuteRequest on the read-write loop
        /// thread; its status and out collections become the WriteResponse.
        /// </summary>
        protected abstract StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection);


        /// <summary>
        /// Start the aysnc read write thread
        /// </summary>
        private void Start()
        {
            // Like the subscription thread, this is a foreground thread named with a Guid, and it
            // runs until _Isstopped is set.
            _Isstopped = false;
            Thread readWriteLoopThrd = new Thread(new ThreadStart(AsyncReadWrite));
            readWriteLoopThrd.Name = "ReadWriteThread:" + Guid.NewGuid().ToString();
            readWriteLoopThrd.Start();
        }

        /// <summary>
        /// 1.process request queue.
        /// 2.get next heap request
        /// 3.execute the respective request.
        /// </summary>
        private void AsyncReadWrite()
        {
            while (_Isstopped == false)
            {
                // The 5 ms sleep comes before every dequeue, so requests run one at a time in
                // priority order, at most about 200 per second.
                Thread.Sleep(5);
                Prio<Request> itemPrio = GetNextRequest();

                if (itemPrio != null)
                {
                    Request baseReq = itemPrio.data;
                    try
                    {
                    // A request without an async result is dropped without any callback.
                    if (baseReq == null || baseReq.AsyncResult == null)
                    {
                        continue;
                    }
                    // A request cancelled while it waited gets a Bad response and is marked
                    // complete without touching the device.
                    if (baseReq.AsyncResult.CancelRequest)
                    {
                        if (baseReq is ReadRequest)
                        {
                            var readReq = baseReq as ReadRequest;
                            ReadResponse response = new ReadResponse(StatusCode.Bad, null, null);
                            readReq.Callback(response);
                        }
                        else if (baseReq is WriteRequest)
                        {
                            var writeReq = baseReq as WriteRequest;
                            WriteResponse response = new WriteResponse(StatusCode.Bad, null, null);
                            writeReq.Callback(response);
                        }                        
                        baseReq.AsyncResult.IsCompleted = true;
                        continue;
                    }


                    if (baseReq is ReadRequest)
                    {
                        var readReq = baseReq as ReadRequest;
                        ExecuteRequest(readReq);
                    }
                    else if (baseReq is WriteRequest)
                    {
                        var writeReq = baseReq as WriteRequest;
                        ExecuteRequest(writeReq);
                    }
                    // IsCompleted is set only after the callback has returned, so a caller polling
                    // IsCompleted sees completion once its callback has finished.
                    if (baseReq != null && baseReq.AsyncResult != null)
                    {
                        baseReq.AsyncResult.IsCompleted = true;					
                    }
                    }
                    catch (Exception ex)
                    {
                        // An exception from Read, Write or a callback is logged and the request
                        // marked complete, keeping the loop alive for the next request.
                        _Log.Exception("ClientDevice :: AsyncReadWrite: Exception has occured", ex, LogType.Application);
                        if (baseReq != null && baseReq.AsyncResult != null)
                            baseReq.AsyncResult.IsCompleted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Get the highest match prio from the heap.
        /// </summary>
        /// <returns></returns>
        private Prio<Request> GetNextRequest()
        {
            Prio<Request> itemPrio = null;

            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null && _RequestQueue.Count > 0)
                {
                    // DeleteMin removes the item that compares smallest under Prio's ordering; an
                    // empty heap yields null and the loop simply sleeps again.
                    itemPrio = _RequestQueue.DeleteMin();
                }
            }

            return itemPrio;
        }

        /// <summary>
        /// Deletes the request from the queue based on the handle and setting the IsCompleted flag to true.
        /// </summary>
        /// <param name="handle"></param>
        private void DeleteRequest(IPriorityQueueHandle<Prio<Request>> handle)
        {
            lock (_RequestQueueLock)
            {
                try
                {
                    if (_RequestQueue != null && handle != null)
                    {
                        Prio<Request> req = null;
                        // Find fails once the loop has already taken the request, and then nothing
                        // happens, so only requests still queued get the cancel response and no
                        // request is answered twice.
                        bool result = _RequestQueue.Find(handle, out req);
                        if (result == false)
                        {
                            return;
                        }
                        _RequestQueue.Delete(handle);
                        if (req != null && req.data != null && req.data.AsyncResult != null)
                        {
                            DeviceReadWriteAsyncResult result1 = req.data.AsyncResult;
                            if (result1 != null)
                            {
                                // The request is flagged completed and cancelled and answered with
                                // a Bad response while the queue lock is still held.
                                result1.IsCompleted = true;
                                result1.CancelRequest = true;
                                if (req.data is ReadRequest)
                                    ((ReadRequest)req.data).Callback(new ReadResponse(StatusCode.Bad, null, null));
                                else if (req.data is WriteRequest)
                                    ((WriteRequest)req.data).Callback(new WriteResponse(StatusCode.Bad, null, null));
                            }
                        }
                        req = null;
                    }
                }
                catch (Exception ex)
                {
                    _Log.Exception("DataSource :: DeleteRequest: Exception has occured", ex, LogType.Application);
                }
            }
        }

        public override void CancelRequests(String sessionID, bool ignoreWriteRequests = true)
        {
            // Requests are collected first and deleted one by one afterwards; a request the loop
            // takes in between is skipped by DeleteRequest's Find.
            List<Prio<Request>> requests = GetRequests(sessionID);

            if (requests != null)
            {
                foreach (Prio<Request> request in requests)
                {
                    if (request != null && request.data != null)
                    {
                        // Every read request of the session is deleted, and write requests only
                        // when ignoreWriteRequests is false. Example: with the default true, a
                        // session holding two reads and one write loses both reads while the write
                        // still runs.
                        if ((request.data is WriteRequest && ignoreWriteRequests) == false)
                        {
                            DeleteRequest(request.Handle);
                        }
                    }
                }
            }
        }

        private List<Prio<Request>> GetRequests(String sessionID)
        {
            List<Prio<Request>> requests = null;

            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null)
                {
                    // Enumerates the heap under the lock and copies matching items, so the caller
                    // can delete from the heap afterwards; session IDs are compared with string
                    // equality.
                    requests = _RequestQueue.Where(R => R.data.Context.SessionID == sessionID).ToList();
                }
            }

            return requests;
        }
        #endregion

        #endregion
        #region Disposable
        /// <summary>
        /// Stops the loops before the collections and managers they use are disposed, then detaches
        /// event handlers before disposing their sources.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // The flag is set here and again inside Stop, which also removes every
                // subscription while _SubscriptionCollection still exists.
                _Isstopped = true;
                this.Stop();
                _DPIContainer.Dispose();
                if (_ConfigChangeManager != null)
                {
                    // The handler is removed before disposal so the change manager keeps no
                    // reference back to this device.
                    _ConfigChangeManager.DeviceConfigurtionChanged -= new DeviceConfigurationChangeEventDelegate(OnDeviceConfigurationChanged);
                    _ConfigChangeManager.Dispose();
                    _ConfigChangeManager = null;
                }
                if (_SubscriptionCollection != null)
                {
                    _SubscriptionCollection.Dispose();
                    _SubscriptionCollection = null;
                }
                if (_WidgetCollection != null)
                {
                    _WidgetCollection.Dispose();
                    _WidgetCollection = null;
                }
                if (_VariableChangeNotifyWorker != null)
                {
                    // CancelAsync only sets CancellationPending, which DoWork never reads; the
                    // worker stops through _Isstopped, set above.
                    _VariableChangeNotifyWorker.CancelAsync();
                    _VariableChangeNotifyWorker.DoWork -= new DoWorkEventHandler(_VariableChangeNotifyWorker_DoWork);
                    _VariableChangeNotifyWorker.ProgressChanged -= new ProgressChangedEventHandler(_VariableChangeNotifyWorker_ProgressChanged);
                    _VariableChangeNotifyWorker.Dispose();
                    _VariableChangeNotifyWorker = null;
                }
                if (_PublishChangeNotificationQueue != null)
                {
                    // Locks the same queue object the worker locks, disposes each queued variable,
                    // then clears the queue; the worker treats the nulled property as empty.
                    lock (_PublishChangeNotificationQueue)
                    {
                        System.Collections.IEnumerator enumerator = _PublishChangeNotificationQueue.GetEnumerator();

                        if (enumerator != null)
                        {
                            while (enumerator.MoveNext())
                            {
                                IVariable variable = enumerator.Current as IVariable;

                                if (variable != null)
                                    variable.Dispose();
                            }
                        }
                        _PublishChangeNotificationQueue.Clear();
                        _PublishChangeNotificationQueue = null;
                    }
                }
                if (_UIConfiguration != null)
                {
                    _UIConfiguration.Dispose();
                    _UIConfiguration = null;
                }
                if (_ConditionManager != null)
                {
                    _ConditionManager.Dispose();
                    _ConditionManager = null;
                }
                if (_ValidatorManager != null)
                {
                    _ValidatorManager.OnInitialized -= new ValidatorManagerInitializedDelegate(_ValidatorManager_ValidatorInitialized);
                    _ValidatorManager.Dispose();
                    _ValidatorManager = null;
                }
                if (_FeatureManager != null)
                {
                    _FeatureManager.Dispose();
                    _FeatureManager = null;
                }
                _ControlFactory = null;
            }
            // Base disposal runs last, after every member owned here has been released.
            base.Dispose(disposable);
        }
        #endregion
    }
}
