/*
 * Hosts device widgets inside a single ContentControl. BuildWidget reads a widget definition from
 * the device's UI configuration, registers a WidgetController with the device, asks the device's
 * ControlFactory for the widget and passes it to AddWidget. AddWidget subscribes to the widget's
 * hot-state event, records it in _WidgetStack and makes it the Content. UpdateActiveWidget then
 * deactivates the previous active widget and activates the new one. The host forwards hot-state
 * changes through its own event, reports dirty when any stacked widget is dirty, and pushes enable
 * state to every stacked widget on the UI thread, while Dispose unhooks the widgets and releases
 * the stack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for ContentControlWidget.xaml
    /// </summary>
    public partial class ContentControlWidget : ContentControl, IWidget
    {

        #region Events

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Parses colour strings for GetBrush; created in the constructor.
        /// </summary>
        private BrushConverter _BrushConverter = null;

        /// <summary>
        /// Backing delegate for the explicit WidgetHotStateChanged accessors;
        /// OnWidgetHotStateChanged invokes it whenever any stacked widget reports a hot-state
        /// change.
        /// </summary>
        private WidgetHotStateChangeDelegate _WidgetHotStateChanged;
        public event SOLRELIO.UI.WidgetHotStateChangeDelegate WidgetHotStateChanged
        {
            add
            {
                _WidgetHotStateChanged += value;
            }
            remove
            {
                _WidgetHotStateChanged -= value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only by UpdateActiveWidget, to the current Content when that is an IWidget, and
        /// cleared by Dispose.
        /// </summary>
        private IWidget _ActiveWidget = null;

        /// <summary>
        /// Backing field for Enabled; writing it directly changes the reported value without
        /// updating IsEnabled.
        /// </summary>
        public bool _Enabled = false;

        public bool _Visible = false;

        /// <summary>
        /// Every widget added through AddWidget, each subscribed to OnWidgetHotStateChanged; null
        /// after Dispose.
        /// </summary>
        private SOLRELIO.UI.UIWidgetCollection _WidgetStack;

        public bool IsDirty
        {
            get
            {
                // After Dispose the stack is null, so the host reports not dirty.
                if (_WidgetStack != null)
                {
                    // True as soon as any stacked widget is dirty. With three widgets where only
                    // the second is dirty, FirstOrDefault returns that widget and the result is
                    // true; an empty stack gives false.
                    return
                        (_WidgetStack.Where(W => W.IsDirty == true)).FirstOrDefault() == null
                        ? false
                        : true;
                }

                return false;

            }
        }

        public virtual bool EnableCloseWidget
        {
            get;
            set;
        }

        public string WidgetName
        {
            get;
            set;
        }

        public ControlDefinition Definition
        {
            get;
            set;
        }

        public IWidgetController Controller
        {
            get;
            set;
        }

        public SOLRELIO.Device.IClientDevice Device
        {
            get;
            set;
        }

        public ILogger Logger
        {
            get;
            set;
        }

        private Window ParentWindow
        {
            get;
            set;
        }
        public IWidget ActiveWidget
        {
            get { return _ActiveWidget; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ContentControlWidget"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // The field is stored first, so the getter reflects the new value even before the
                // UI thread applies it.
                _Enabled = value;

                // IsEnabled is a dependency property and may only be set on the dispatcher thread,
                // so callers on other threads block in Invoke until it is applied.
                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke((Action)(() => this.IsEnabled = _Enabled));

                    return;
                }

                this.IsEnabled = _Enabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ContentControlWidget"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;

                // Same thread rule as Enabled. False maps to Collapsed, which also frees the
                // layout space, rather than to Hidden.
                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke((Action)(() => this.Visibility = value ? Visibility.Visible : Visibility.Collapsed));

                    return;
                }

                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the widget definition.
        /// </summary>
        /// <value>The widget definition.</value>
        public WidgetDefinition WidgetDefinition
        {
            // Null when Definition holds a ControlDefinition that is not a WidgetDefinition.
            get { return Definition as WidgetDefinition; }
            set { Definition = value; }
        }

        /// <summary>
        /// Gets the widgets.
        /// </summary>
        public UIWidgetCollection Widgets
        {
            // Returns the live stack, not a copy; null after Dispose.
            get { return _WidgetStack; }
        }

        #endregion

        #region Constructors
        public ContentControlWidget()
        {
            InitializeComponent();

            // AddWidget adds to this collection without a null check, so it must exist from
            // construction on.
            _WidgetStack = new SOLRELIO.UI.UIWidgetCollection();
            _BrushConverter = new System.Windows.Media.BrushConverter();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Plain auto-property that hides FrameworkElement.Name, so values set here are separate
        /// from the WPF Name used by x:Name and FindName.
        /// </summary>
        public string Name { get; set; }

        public void SetHeaderLabel(string str)
        {

        }

        /// <summary>
        /// Cancels the changes.
        /// </summary>
        public void CancelChanges()
        {

        }

        /// <summary>
        /// Sets the Widget to Active State.
        /// </summary>
        public void ActivateWidget()
        {

        }

        /// <summary>
        /// Sets the Widget to Inactive State.
        /// </summary>
        public void DeactivateWidget()
        {

        }

        /// <summary>
        /// Clears the hot items.
        /// </summary>
        public void ClearHotItems()
        {

        }

        /// <summary>
        /// Sets the enable state.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        public void SetEnableState(bool state)
        {

        }

        /// <summary>
        /// Remove a Widget from TabItem.
        /// </summary>
        /// <param name="widgetName">widget name.</param>
        public void Remove(string widgetName)
        {
            // Acts on the current active widget, deactivating it before closing it; an active
            // widget must exist or the call throws.
            _ActiveWidget.DeactivateWidget();
            _ActiveWidget.Close();

        }

        /// <summary>
        /// Removes all widgets for TabItem.
        /// </summary>
        public void RemoveAll()
        {
            if (_WidgetStack != null)
            {
                // Each item is cast to WidgetControl as the loop enumerates it. Widgets are
                // deactivated and closed but stay in the stack and stay subscribed; only Dispose
                // unhooks and empties it.
                foreach (WidgetControl widget in _WidgetStack)
                {
                    if (widget != null)
                    {
                        widget.DeactivateWidget();
                        widget.Close();
                    }
                }
            }
        }

        public void RefreshTabItems()
        {
            if (_WidgetStack == null)
            {
                Logger.Error("ContentControlWidget :: RefreshTabItems: Failed to Refresh Tab Items. WidgetStack is Null", Util.LogType.System);
                return;
            }

            foreach (var item in _WidgetStack)
            {
                // Null entries, and entries whose Definition is not a WidgetDefinition, are logged
                // and skipped so the rest of the stack is still visited.
                if (item == null)
                {
                    Logger.Error("ContentControlWidget :: RefreshTabItems: Failed to get Widget from UI Widget Collection. Widget is Null", Util.LogType.System);
                    continue;
                }

                var widgetCntrl = ((item.Definition as WidgetDefinition) as WidgetDefinition);

                if (widgetCntrl == null)
                {
                    Logger.Error(string.Format("ContentControlWidget :: RefreshTabItems: Failed to typecast Widget {0} as Widget Definition. Widget Definition is Null", item.Definition), Util.LogType.System);
                    continue;
                }

                // Feature-set matching runs only for widgets whose definition carries an IncludeIf
                // expression.
                if (!String.IsNullOrEmpty(widgetCntrl.IncludeIf))
                    Device.IsFeatureSetMatch(widgetCntrl.IncludeIf);

            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {

        }

        public void BuildWidget(string widgetName)
        {
            // Each early return logs and leaves Content, Controller and the stack untouched.
            if (Device == null || Device.UIConfiguration == null)
            {
                Logger.Error("ContentControlWidget :: BuildWidget : Device is Null.", Util.LogType.System);
                return;
            }

            // Widget definitions are looked up by name in the widgetSection section of the
            // device's UI configuration.
            var section = Device.UIConfiguration.GetSection("widgetSection");

            if (section == null)
            {
                Logger.Error("ContentControlWidget :: BuildWidget : Section is Null.", Util.LogType.System);
                return;
            }

            var widgetDef = section.GetElement(widgetName) as WidgetDefinition;
            if (widgetDef == null)
            {
                // An unknown widget name is logged at Info level, not Error, and stops before any
                // controller is created.
                Logger.Info("ContentControlWidget :: BuildWidget : WidgetDefinition is Null.", Util.LogType.System);
                return;
            }

            // Device was checked above, so a new controller is created on every call. Initialize
            // runs before Definition and Widget are assigned, so during it only Device is set. The
            // controller's Widget is this host, not the widget the factory returns.
            Controller = Device != null ? new WidgetController(Device, Device.Logger) : null;

            if (Controller != null)
            {
                Controller.Device = Device;
                Controller.Initialize();
                Controller.Definition = widgetDef;
                Controller.Widget = this;
            }

            // The controller is registered with the device before the factory is checked, so a
            // null ControlFactory leaves a registered controller with no widget shown.
            Device.AddWidget(Controller);

            if (Device.ControlFactory == null)
            {
                Logger.Info("ContentControlWidget :: BuildWidget : Device.ControlFactory is Null.", Util.LogType.System);
                return;
            }

            var widget = Device.ControlFactory.CreateWidget(Device, widgetDef);

            if (widget == null)
            {
                Logger.Error("ContentControlWidget :: BuildWidget : widget is not loading.", Util.LogType.System);
                return;
            }

            // Continue lets Tab move out of the widget into the surrounding elements once focus
            // passes its last stop, instead of cycling inside it.
            KeyboardNavigation.SetTabNavigation(widget as UIElement, KeyboardNavigationMode.Continue);
            widget.WidgetName = widgetName;
            widget.EnableCloseWidget = true;

            // Content is set here and again by AddWidget, which then makes the widget active.
            this.Content = widget;
            AddWidget((IWidget)widget);
        }

        private Brush GetBrush()
        {
            Brush brush;
            // Frozen so the brush is immutable and can be shared across threads.
            brush = (Brush)_BrushConverter.ConvertFrom((Object)"#d4d0c8");
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Adds the Widget.
        /// </summary>
        /// <param name="widget">The widget.</param>
        public void AddWidget(IWidget widget)
        {
            if (widget == null)
            {
                Logger.Error("ContentControlWidget :: AddWidget : Widget is Null.", Util.LogType.System);
                return;
            }

            // A widget must also be an IControl with a Definition, and the host needs a Device;
            // otherwise the widget is logged and not added.
            var widgetControl = widget as IControl;

            if (widgetControl == null || widgetControl.Definition == null || Device == null)
            {
                Logger.Error("ContentControlWidget :: AddWidget : widgetControl loading failed.", Util.LogType.System);
                return;
            }

            if (!String.IsNullOrEmpty(widget.Definition.IncludeIf))
                Device.IsFeatureSetMatch(widget.Definition.IncludeIf);

            // Adding the same widget twice subscribes twice, so each of its hot-state changes
            // would then be forwarded twice.
            widget.WidgetHotStateChanged += new WidgetHotStateChangeDelegate(OnWidgetHotStateChanged);
            _WidgetStack.Add(widget);
            Content = widget;
            // Switches the active widget to the one just placed in Content.
            UpdateActiveWidget();
        }

        public void UpdateActiveWidget()
        {
            if (_ActiveWidget != null)
            {
                // this is to handle the case where the widget is in an edit state against a widget item.
                _ActiveWidget.DeactivateWidget();
            }

            if (this.Content == null)
            {
                Logger.Info("ContentControlWidget :: UpdateActiveWidget : Tab control Selected item is null.", Util.LogType.System);
                return;
            }

            // If Content is not an IWidget, the active widget becomes null and the previous one
            // stays deactivated.
            _ActiveWidget = Content as IWidget;

            if (_ActiveWidget == null)
            {
                Logger.Info("ContentControlWidget :: UpdateActiveWidget : ActiveWidget is null.", Util.LogType.System);
                return;
            }

            _ActiveWidget.ActivateWidget();

            // Without a Device the widget is activated but the device widgets are not refreshed
            // and observer mode is not applied.
            if (Device == null)
            {
                Logger.Debug("ContentControlWidget :: UpdateActiveWidget : Device is null", Util.LogType.System);
                return;
            }

            Device.RefreshWidgets();

            // In observer mode the newly active widget is disabled after every activation, so it
            // cannot be edited.
            if (Device.IsObserver() == true)
                _ActiveWidget.SetEnableState(false);

        }

        /// <summary>
        /// Sets the state of the Control.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        public void SetControlState(bool state)
        {
            // On the UI thread the state is applied synchronously to every stacked widget. From
            // another thread the call re-queues itself with BeginInvoke and returns at once,
            // unlike Enabled, which waits.
            if (Dispatcher.CheckAccess())
            {
                if (_WidgetStack == null)
                    return;

                foreach (IWidget widget in _WidgetStack)
                {
                    if (widget == null)
                    {
                        Logger.Error("ContentControlWidget :: SetControlState :Failed to get widget from UI Widget Collection. Widget is Null", Util.LogType.System);
                        continue;
                    }

                    widget.SetEnableState(state);
                }
                return;
            }
            else
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => SetControlState(state)));
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {

        }

        /// <summary>
        /// Called when [language changed].
        /// </summary>
        /// <param name="culture">The Culture.</param>
        public void OnCultureChanged(string culture)
        {

        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            if (_WidgetStack != null)
            {
                foreach (IWidget widget in _WidgetStack)
                {
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so this unhooks the handler AddWidget attached.
                    widget.WidgetHotStateChanged -= new WidgetHotStateChangeDelegate(OnWidgetHotStateChanged);
                }

                // After this, IsDirty reports false and Widgets returns null.
                _WidgetStack.Dispose();
                _WidgetStack = null;
            }

            if (_ActiveWidget != null)
                _ActiveWidget = null;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Relays the hot-state change without arguments; nothing happens when no one has
        /// subscribed.
        /// </summary>
        private void OnWidgetHotStateChanged()
        {
            if (_WidgetHotStateChanged != null)
            {
                 _WidgetHotStateChanged();
            }
        }
        #endregion

    }
}
