/*
 * Hosts the parameter pages of a connected device in a WPF user control. A navigator tree picks a
 * menu, and LaunchWidget builds or reuses one ContentControlWidget per menu name, making it the
 * view model's SelectedLauncher. The Apply, Apply All and Close buttons, navigation away from
 * edited pages and PrepareToRelease all run the same validation helpers. These helpers list empty,
 * unparsable or invalid user entries in error dialogs, reset those entries to the device value,
 * and then write the remaining hot items through the widget controllers or the device. Overlays
 * and method overlays requested by device events are pushed onto _WidgetStack and disable the
 * parameter grid; their close handlers pop the stack and reselect whatever is left on top. A
 * working view needs the two-argument constructor followed by Initialize with a menu group name,
 * and Dispose unhooks every handler wired here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public partial class ParameterizeView : UserControl, IDisposable, IActiveXView, IComponentConnector, IStyleConnector
    {
        #region Delegates

        /// <summary>
        /// Signature of the MenuSelected event. The constructor subscribes
        /// OnNavigatorBarMenuSelected to it, and the tree handlers OnTreeViewSelected and
        /// OntvNavigationLoaded raise it with the chosen menu node.
        /// </summary>
        public delegate void OutlookBarTreeView_Selected(MenuDefinitionData menuSelected);

        #endregion

        #region Attributes 

        /// <summary>
        /// Menu whose launcher is on screen; LaunchWidget sets it as its last step. When the user
        /// answers No to the apply prompt, navigation uses it to restore the previous page and tree
        /// selection.
        /// </summary>
        private MenuDefinitionData _SelectedMenu = null;

        /// <summary>
        /// Cache of launchers looked up by menu name through Contains and the string indexer.
        /// Revisiting a menu reuses its launcher rather than building it again.
        /// OnOnlineStateChanged walks every cached launcher, not only the visible one.
        /// </summary>
        private ContentControlWidgetCollection _WidgetSetLauncherMap = null;

        /// <summary>
        /// Device supplied to the two-argument constructor; it provides resources, configuration,
        /// the widget factory, dialogs and writes, and Dispose sets it to null.
        /// </summary>
        private IClientDevice _Device = null;

        /// <summary>
        /// Logger supplied to the two-argument constructor and handed on to every overlay and
        /// launcher created by this view.
        /// </summary>
        protected ILogger _Log = null;
        
        /// <summary>
        /// Set at the start of Dispose. The write callback in WriteWidget checks it first, so a
        /// response arriving after teardown touches nothing.
        /// </summary>
        private bool _IsDisposed = false;

        /// <summary>
        /// Navigator tab index captured on every preview mouse-down before the click changes it; a
        /// No answer to the navigation prompt writes it back to navigatorBar.SelectedIndex.
        /// </summary>
        private int _SelectedIndex = 0;

        /// <summary>
        /// Set just before the navigation apply prompt and cleared on the next preview mouse-down.
        /// While it is true, OnTreeViewSelected and OnNavigatorBarSelectionChanged ignore selection
        /// changes, so restoring the previous tree node does not start another navigation.
        /// </summary>
        private bool _CheckNavigation = false;
       
        /// <summary>
        /// Package of the device, used only to open the theme file named in the client device
        /// definition.
        /// </summary>
        private IDPIPackage _Package = null;

        /// <summary>
        /// Tab index that SetFocusedTabItem applies to a tab-based launcher after a launch, a
        /// restore or a selection change.
        /// </summary>
        private int _TabSelectedIndex = 0;

        /// <summary>
        /// Set by a left mouse-button down. When the tree then selects a group node,
        /// OnTreeViewSelected consumes the flag and only moves the launcher mark to the group's
        /// first child instead of navigating there.
        /// </summary>
        private bool _CheckTreeNavigation = false;

        /// <summary>
        /// Last online state reported to OnOnlineStateChanged. LaunchWidget copies it into
        /// launchers that are built after that report.
        /// </summary>
        private bool _IsEnabled = true;

        /// <summary>
        /// Stays false until the first online-state report, so launchers built before any report
        /// keep their own default control state.
        /// </summary>
        private bool _IsOnlineStateChangeFired = false;

        /// <summary>
        /// Newest overlay created by ShowOverlay, held so Dispose can unhook its close handler;
        /// earlier overlays are reachable only through _WidgetStack.
        /// </summary>
        private Overlay _Overlay = null;

        /// <summary>
        /// Newest method overlay created by ShowMethodOverlay, held for the same unhooking in
        /// Dispose.
        /// </summary>
        private MethodOverlay _MethodOverlay = null;

        /// <summary>
        /// Shared list of items flagged IsInvalidData. IsInvalidHotItemsExist rebuilds it from all
        /// given widgets, and IsActiveWidgetValueExceddedItems replaces it with the active widget's
        /// items minus the parse failures. Callers pass it to ShowInvalidItems right after one of
        /// those checks, so the order of the check calls decides what gets reset.
        /// </summary>
        private List<IDataItem> _ExceddedValueItemsOfApply = null;

        /// <summary>
        /// Items that failed type parsing in the most recent IsValueExceddedItemsExist call.
        /// </summary>
        private List<IDataItem> _ExceddedValueItemsApplyAll = null;

        /// <summary>
        /// Subscribers of the Close event; OnCancel invokes them after its validation dialogs.
        /// </summary>
        private CloseEventDelegate _OnClose;

        /// <summary>
        /// This attribute is holding the reference of OutlookBarTreeView_Selected delegate
        /// </summary>
        private OutlookBarTreeView_Selected _MenuSelected;

        /// <summary>
        /// This attribute is containing viewmodel object for parameterize view
        /// </summary>
        private ParameterizeViewModel _ViewModel;

        /// <summary>
        /// Open Overlay and MethodOverlay instances, newest on top. Both close handlers pop it and
        /// peek at what remains to decide which overlay stays selected and whether the grid is
        /// enabled again. OnTreeViewSelected clears it on every tree selection.
        /// </summary>
        protected Stack _WidgetStack;
        #endregion

        #region Events

        /// <summary>
        /// Explicit accessors keep the subscribers in _OnClose, so OnCancel can test and invoke the
        /// delegate directly.
        /// </summary>
        public event CloseEventDelegate Close
        {
            add
            {
                _OnClose += value;
            }
            remove
            {
                _OnClose -= value;
            }
        }

        /// <summary>
        /// Explicit accessors keep the subscribers in _MenuSelected, so the tree handlers can
        /// invoke it directly with a menu node.
        /// </summary>
        public event OutlookBarTreeView_Selected MenuSelected
        {
            add
            {
                _MenuSelected += value;
            }
            remove
            {
                _MenuSelected -= value;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the viewmodel object.
        /// </summary>
        public ParameterizeViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                // A null value is ignored, so the previous view model and both data contexts stay
                // in place.
                if (value != null)
                {
                    _ViewModel = value;
                    this.DataContext = value;
                    // The control and the navigator bar are both bound to the same view model
                    // instance, so the tree and the page area share selection state.
                    navigatorBar.DataContext = value;
                }
            }
        }

        /// <summary>
        /// Gets IsDirty property for View
        /// </summary>
        private bool IsDirty
        {
            get
            {
                // Without a view model or a selected launcher there are no pending edits, so the
                // view counts as clean.
                if (ViewModel == null || ViewModel.SelectedLauncher == null)
                {
                    return false;
                }

                // The dirty state comes from the selected launcher viewed as IWidget.
                return (ViewModel.SelectedLauncher as IWidget).IsDirty;
            }
        }

        /// <summary>
        /// Represents the WidgetStack
        /// </summary>
        public Stack WidgetStack
        {
            // Exposes the overlay stack. Replacing it also replaces what the close handlers pop
            // and peek and what OnTreeViewSelected clears.
            get
            {
                return _WidgetStack;
            }
            set
            {
                _WidgetStack = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the XAML controls, an empty launcher cache and an empty overlay stack. It leaves
        /// device, logger and package unset, so the two-argument constructor is needed for any
        /// page, write or dialog.
        /// </summary>
        public ParameterizeView()
        {
            InitializeComponent();
            // Subscribing to its own event lets the tree handlers reach OnNavigatorBarMenuSelected
            // through _MenuSelected.
            this.MenuSelected += new OutlookBarTreeView_Selected(OnNavigatorBarMenuSelected);
            _WidgetSetLauncherMap = new ContentControlWidgetCollection();
            // Cycle keeps Tab focus inside this view and wraps from the last focusable element
            // back to the first.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            _WidgetStack = new Stack();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the XAML controls exist before the labels
        /// and theme are applied to them.
        /// </summary>
        public ParameterizeView(IClientDevice device, ILogger logger)
            : this()
        {
            _Log = logger;
            _Device = device;
            _Package = _Device.Package;

            // Without a resource provider the view gets no overlay handlers, no language tracking,
            // no button labels and no theme.
            if (_Device == null || _Device.ResourceProvider == null)
            {
                return;
            }
            // Device requests to show a popup or a method popup open an overlay on top of this
            // view.
            _Device.ShowOverlay += new ShowOverlayDelegate(this.ShowOverlay);
            _Device.ShowMethodOverlay += new ShowMethodOverlayDelegate(this.ShowMethodOverlay);
            // A language change only relabels the three action buttons; page content is left to
            // the widgets.
            _Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(OnLanguageChanged);

            // Labels are read through the resource provider checked just above.
            ApplyLabels();
            // Merges the device theme into this control's resources so the styles of the widgets
            // created later follow it.
            InitializeControlDictionary();
        }
        #endregion

        #region OverLay

        /// <summary>
        /// Close Overlay Widget Method
        /// </summary>
        /// <param name="sender"></param>
        private void OnOverlayClosed(object sender)
        {
            // Disposes the overlay the view model holds as SelectedMethodLanucher before it is
            // replaced.
            if(ViewModel != null && ViewModel.SelectedMethodLanucher != null)
            (ViewModel.SelectedMethodLanucher as Overlay).Dispose();

            // Pops the entry that ShowOverlay pushed most recently.
            if(_WidgetStack != null && _WidgetStack.Count > 0)
            _WidgetStack.Pop();

            // With nothing left on the stack, no overlay remains, so the method slot is cleared
            // and the parameter grid accepts input again. Otherwise the entry now on top becomes
            // selected. For example, with two overlays open, closing the second leaves the first
            // selected and the grid still disabled.
            if (_WidgetStack.Count == 0)
            {
                ViewModel.SelectedMethodLanucher = null;
                this.gdParameter.IsEnabled = true;
            }
            else
            {
                ViewModel.SelectedMethodLanucher = _WidgetStack.Peek();
            }

            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                return;
            }

            // Calls Activate on the controller of the widget that is visible again: the remaining
            // overlay's active widget if there is one, otherwise the main launcher's active
            // widget.
            if (ViewModel != null && ViewModel.SelectedMethodLanucher != null && ViewModel.SelectedMethodLanucher is Overlay &&
                (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher != null && (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.ActiveWidget != null &&
                (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.ActiveWidget.Controller != null)
            {
                (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.ActiveWidget.Controller.Activate();
            }

            else if (ViewModel.SelectedLauncher is ContentControlWidget && (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget != null &&
                (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget.Controller != null)
            {
                (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget.Controller.Activate();
            }
        }

        /// <summary>
        /// Launches the overlay for the given popup and disables the parameter area.
        /// </summary>
        /// <param name="popupName">popup name</param>
        private void ShowOverlay(string popupName)
        {
            // A new overlay is created for every request, so several can be stacked. Each gets its
            // own close subscription.
            _Overlay = new Overlay(_Device, _Log);
            _Overlay.Launch(popupName);
            _Overlay.CloseOverlayClicked += new CloseOverlayEventHandler(OnOverlayClosed);
            // The newest overlay becomes the method launcher shown by the view model and is pushed
            // so its close handler can find the one beneath it.
            ViewModel.SelectedMethodLanucher = _Overlay;
            _WidgetStack.Push(_Overlay);
            // The parameter grid stays disabled until the stack is empty again, so the main page
            // cannot be edited behind the overlay.
            this.gdParameter.IsEnabled = false;
        }

        /// <summary>
        /// Launches the method overlay for the given method popup and disables the parameter and popup areas.
        /// </summary>
        /// <param name="methodPopupName">method popup name</param>
        private void ShowMethodOverlay(string methodPopupName)
        {
            // All four device members are needed to build the method widget; if one is missing,
            // only a log entry is written and no overlay appears.
            if (_Device == null || _Device.ResourceProvider == null || _Device.UIConfiguration == null || _Device.ControlFactory == null)
            {
                _Log.Error(string.Format("ParameteriyeView :: ShowMethodOverlay : Failed to launch method widget for {0}. Device or Configuration is Null", methodPopupName), LogType.FileOnly);
                return;
            }

            _MethodOverlay = new MethodOverlay(_Device, _Log);
            _MethodOverlay.LaunchMethodWidget(methodPopupName);
            _MethodOverlay.CloseMethodOverlayClicked += new CloseMethodOverlayEventHandler(OnCloseMethodOverlayClicked);
            // Method overlays use the popup slot, separate from the method slot used by
            // ShowOverlay, so an Overlay and a MethodOverlay can be shown together.
            ViewModel.SelectedPopupLanucher = _MethodOverlay;
            _WidgetStack.Push(_MethodOverlay);
            // Disables the popup host as well as the grid, so an overlay underneath cannot be used
            // while the method overlay is open.
            this.gdParameter.IsEnabled = this.ctcPopup.IsEnabled = false;
        }
        #endregion

        #region Method
        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="menuName"></param>
        /// <returns>bool</returns>
        public bool Initialize(string menuName)
        {
            // Returns false and leaves the view model untouched when the device, its UI
            // configuration or the named menu group is missing. It returns true once the view
            // model is created and the header is loaded.
            bool result = false;
            if (_Device == null)
            {
                _Log.Error("ParameterizeView::Initialize: Failed to initialize the view. Device Pinter is null", LogType.FileOnly);
                return result;
            }

            if (_Device.UIConfiguration == null)
            {
                _Log.Error("ParameterizeView::Initialize: Failed to initialize the view. UI Configuration Pinter is null", LogType.FileOnly);
                return result;
            }

            // The menu group definition for menuName drives the view model, which builds the
            // navigator tree from it.
            MenuGroupDefinition menuGroupDefinition = _Device.UIConfiguration.GetMenuGroupDefinition(menuName);
            if (menuGroupDefinition == null)
            {
                _Log.Error(string.Format("ParameterizeView::Initialize: Failed to initialize the view. MenuGroupDefinition is not found for the menu {0}", menuName), LogType.FileOnly);
                return result;
            }
            result = true;
            // Assigning through the property also sets the DataContext of the control and of the
            // navigator bar.
            ViewModel = new ParameterizeViewModel(menuGroupDefinition,_Device,_Log);

            // The header is loaded after the view model exists. It depends only on the device
            // definition name, not on the menu group.
            LoadHeaderSection();
            return result;
        }


        /// <summary>
        /// This OnLanguageChanged method event fired when the language changes occur.
        /// It is used to update the labels to the current local configured in system.
        /// </summary>
        /// <param name="culture">culture</param>
        private void OnLanguageChanged(string culture)
        {
            // Relabels the buttons in the newly selected culture.
            this.ApplyLabels();
        }

        /// <summary>
        /// Refreshs the active widget.
        /// </summary>
        public void Refresh()
        {
            // Needs a selected launcher that is a ContentControlWidget with an active widget;
            // otherwise it logs an error and returns.
            if (ViewModel == null || ViewModel.SelectedLauncher == null || (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget == null)
            {
                _Log.Error("ParameterizeView::RefreshActiveWidget:Parameterize View Model is null", LogType.FileOnly);
                return;
            }
            // Only an active widget of the concrete Widget type with a controller is refreshed.
            var widget = (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget as Widget;
            if (widget == null || widget.Controller == null)
            {
                _Log.Error("ParameterizeView::RefreshActiveWidget:Parameterize Active Widget is null", LogType.FileOnly);
                return;
            }
            // The controller refresh is started without waiting for it; the device-wide
            // RefreshWidgets request follows straight away.
            widget.Controller.RefreshAsync();

            if (_Device != null)
            {
                // Asks the device to refresh its registered widgets as well, after the active
                // page's refresh has been started.
                _Device.RefreshWidgets();
            }
        }

        /// <summary>
        /// Apply Labels
        /// </summary>
        private void ApplyLabels()
        {
            // Button texts come from resource keys; the cancel button shows the Close text because
            // it raises the Close event.
            this.btnApply.Content = _Device.ResourceProvider.GetString("res_Apply");
            this.btnApplyAll.Content = _Device.ResourceProvider.GetString("res_ApplyAll");
            this.btnCancel.Content = _Device.ResourceProvider.GetString("res_Close");
        }

        /// <summary>
        /// Runs validation and asks about pending edits before the view is released. It returns
        /// true on every path, so release proceeds whatever the user answers. Validation dialogs
        /// run first, then a Yes/No prompt writes every dirty widget on Yes.
        /// </summary>
        public bool PrepareToRelease()
        {
            bool releaseResult = true;
            // A clean view needs no dialogs at all.
            if (!IsDirty)
            {
                return releaseResult;
            }

            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                _Log.Error("ParameterizeView :: PrepareToRelease : ViewModel Or ViewModel.SelectedLauncher is Null.", LogType.FileOnly);
                return releaseResult;
            }
            // The widget list is read once here and reused by the write loop further down.
            List<IWidget> widgets = (ViewModel.SelectedLauncher as IWidget).Widgets;

            if (ViewModel.SelectedLauncher is IWidget)
            {
                if ((ViewModel.SelectedLauncher as IWidget).IsDirty)
                {
                    // Display Empty Message for All Dirty Items
                    DisplayEmptyItemsMessage();

                    // The view model is checked again after the empty-value dialog, before it is
                    // used for the next check.
                    if (ViewModel == null || ViewModel.SelectedLauncher == null)
                    {
                        _Log.Error("ParameterizeView :: PrepareToRelease : ViewModel Or ViewModel.SelectedLauncher is Null.", LogType.FileOnly);
                        return releaseResult;
                    }
                    
					StringBuilder exceddValueItems = null;
                    List<IDataItem> invalidItems = null;
                    // Entries whose text does not parse for their data type are listed in one
                    // dialog and reset to the device value.
                    if (IsValueExceddedItemsExist((ViewModel.SelectedLauncher as IWidget).Widgets, out exceddValueItems, out invalidItems))
                    {
                        string dailogMessage = "res_Enteredvalueexceeds";
                        string invalidItemsMsg = exceddValueItems.ToString();
                        ShowInvalidItems(dailogMessage, invalidItemsMsg, invalidItems);
                    }

                    StringBuilder hotItems = null;
                    // This check refills _ExceddedValueItemsOfApply, and the following
                    // ShowInvalidItems resets exactly those items.
                    if (IsInvalidHotItemsExist((ViewModel.SelectedLauncher as IWidget).Widgets, out hotItems))
                    {
                        string invalidItemsString = hotItems.ToString();
                        string dailogMessage = "res_CharacterDoesNotMatchInputMask";
                        ShowInvalidItems(dailogMessage, invalidItemsString, _ExceddedValueItemsOfApply);
                    }
                }

                // The resets above unmark items as hot, so the launcher may no longer be dirty.
                // For example, if the only edit was an empty numeric field, nothing remains to
                // write and the prompt is skipped.
                if ((ViewModel.SelectedLauncher as IWidget).IsDirty)
                {
                    // The second button, No, is the default, so pressing Enter does not write.
                    var result = _Device.ShowUserDialog("res_ApplyMsgbox",
                        "res_ApplicationTitle", MessageButtons.YesNo, MessageType.Information,
                        MessageDefault.Second, false);

                    if (result == SOLRELIO.Common.MessageBoxResult.Yes)
                    {
                        foreach (IWidget item in widgets)
                        {
                            if (item != null)
                            {
                                if (item.IsDirty)
                                {
                                    // Each dirty widget's hot items are written through the device
                                    // at normal priority. The empty callback means the result is
                                    // not checked and the method does not wait for it.
                                    ItemValueCollection itemValueCollection = item.Controller.GetHotItems();
                                    OperationContext context = new OperationContext { OperationMode = _Device.OperationMode,
                                        Priority = Priorities.Normal };
                                    _Device.WriteAsync(context, itemValueCollection, writeResponse => { });
                                }
                            }
                        }
                    }
                }
            }

            return releaseResult;
        }

        

        /// <summary>
        /// This method is to enable/disable a group of objects. The style also changes to reflect this change.
        /// </summary>
        /// <param name="state">State can have one of two possible values-True or False.</param>
        public void OnOnlineStateChanged(bool state)
        {
            
            // Both flags are set before the dispatched work, so a launcher built in the meantime
            // by LaunchWidget already picks up the new state.
            _IsOnlineStateChangeFired = true;
            _IsEnabled = state;

            // All control updates are queued on this control's dispatcher, so the method may be
            // called from a thread other than the UI thread.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // Every cached launcher receives the state, including pages that are not on
                // screen.
                foreach (ContentControlWidget item in _WidgetSetLauncherMap)
                {
                    if(item != null)
                    item.SetControlState(state);
                }

                if (_Device != null && _Device.WidgetCollection != null)
                {
                    // Widgets registered with the device are switched too, through SetEnableState
                    // on each controller's widget.
                    foreach (IWidgetController widgetController in _Device.WidgetCollection)
                    {
                        if (widgetController != null && widgetController.Widget != null)
                        {
                            var widget = widgetController.Widget as IWidget;
                            if (widget == null)
                            {
                                // A controller whose widget is not an IWidget is logged and
                                // skipped, and the loop continues with the next controller.
                                _Log.Error("ParameterizeView::OnOnlineStateChanged: Failed to typecast widget as IWidget. Widget is Null", LogType.FileOnly);
                                continue;
                            }
                            
                           widget.SetEnableState(state);
                        }
                    }
                }

                // On going online the visible launcher's active widget is updated. An open
                // overlay's launcher is updated in both states, but only when the main launcher is
                // a ContentControlWidget.
                if (ViewModel.SelectedLauncher != null && ViewModel.SelectedLauncher is ContentControlWidget)
                {
                    if (state)
                    {
                        (ViewModel.SelectedLauncher as ContentControlWidget).UpdateActiveWidget();
                    }
                    
                    if (ViewModel.SelectedMethodLanucher != null && ViewModel.SelectedMethodLanucher is Overlay)
                    {
                        (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.UpdateActiveWidget();
                    }
                }
            }));
        }

        /// <summary>
        /// Performs the initialization of the controls based on themes
        /// </summary>
        private void InitializeControlDictionary()
        {
            // Without a device definition, a package or a client device definition, no theme is
            // merged and the control keeps its default styles.
            if (_Device == null || _Device.DeviceDefinition == null || _Package == null || _Device.DeviceDefinition.ClientDeviceDefinition == null)
            {
                return;
            }
            // The theme file named in the client device definition is opened from the device
            // package and closed at the end of the using block.
            using (Stream stream = _Package.GetFileStream(_Device.DeviceDefinition.ClientDeviceDefinition.Theme))
            {
                if (stream != null)
                {
                    // The stream is parsed as XAML into a ResourceDictionary and merged into this
                    // control's resources.
                    ResourceDictionary resourceDictionary = (ResourceDictionary)XamlReader.Load(stream);
                    Resources.MergedDictionaries.Add(resourceDictionary);
                    stream.Close();
                }
                else
                {
                    // A missing theme file is only logged; construction continues without it.
                    _Log.Error(string.Format("DeviceControlFactory:: InitializeControlDictionary : Failed to load Theme file."), LogType.FileOnly);
                }
            }
        }

        /// <summary>
        /// Loads the header section.
        /// </summary>
        private void LoadHeaderSection()
        {
            if (_Device != null)
            {
                ControlDefinition widgetDefn = null;

                // The header widget key is chosen by an exact match of the device definition name
                // against three fixed names, each with its own header key. Any other name leaves
                // widgetDefn null and no header is shown.
                if (_Device.DeviceDefinition.Name == "Zendazo Series 4000 HART")
                {
                    widgetDefn = _Device.UIConfiguration.GetWidgetDefinition("HeaderWidget4000") as WidgetDefinition;
                }
                else if (_Device.DeviceDefinition.Name == "Zendazo Series TT-4000 HART")
                {
                    widgetDefn = _Device.UIConfiguration.GetWidgetDefinition("HeaderWidget4000TT") as WidgetDefinition;
                }
                else if (_Device.DeviceDefinition.Name == "Zendazo Series DP-4000 HART")
                {
                    widgetDefn = _Device.UIConfiguration.GetWidgetDefinition("HeaderWidget4000DP") as WidgetDefinition;
                }

                if (widgetDefn == null)
                {
                    return;
                }

                // The header widget is built by the device's control factory, activated and placed
                // in headerSection. Dispose later disposes it if it is an IWidgetLauncher.
                IWidget widget = _Device.ControlFactory.CreateWidget(_Device, widgetDefn);
                if (widget != null)
                {
                    widget.ActivateWidget();
                    headerSection.Content = widget;
                }
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Method to handle the navigatorbar item selection event
        /// </summary>
        /// <param name="currentMenu">selected menu.</param>
        private void OnNavigatorBarMenuSelected(MenuDefinitionData currentMenu)
        {
            // A menu with children is a group, not a page, so nothing is launched. If the previous
            // selection was also a group, the launcher mark moves to the new group's first child
            // and off the previous group.
            if ((currentMenu != null) && (currentMenu.Children != null) && (currentMenu.Children.Count > 0))
            {
                if (_SelectedMenu != null && _SelectedMenu.Children != null && _SelectedMenu.Children.Count > 0)
                {
                    currentMenu.Children[0].IsLauncher = true;
                    _SelectedMenu.IsLauncher = false;
                }
                
                return;
            }

            this.SetTabItemIndex();

            try
            {
                // There are three paths. With no launcher yet, the menu is launched directly. A
                // clean launcher is emptied and the new menu is launched. A dirty launcher leads
                // to a deferred check with validation and a prompt.
                if (ViewModel.SelectedLauncher != null)
                {
                    if ((ViewModel.SelectedLauncher as ContentControlWidget).IsDirty)
                    {
                        // The dirty case is queued on the current dispatcher, so the dialogs run
                        // after the current selection event has finished. The launcher's dirty
                        // state is checked again inside, because the queued work runs later.
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                if ((ViewModel.SelectedLauncher as ContentControlWidget).IsDirty)
                                {
                                    // Display Empty Message for All Dirty Items
                                    DisplayEmptyItemsMessage();

                                    // The launcher's widget list is used for the linearization
                                    // special case below and for both validation checks.
                                    List<IWidget> widgets = (ViewModel.SelectedLauncher as ContentControlWidget).Widgets;

                                    if (widgets == null)
                                    {
                                        _Log.Debug("ParameterizeView :: NavigatorBar_MenuSelected : widgets is null", LogType.FileOnly);
                                        return;
                                    }
                                    
									foreach (IWidget wid in widgets)
                                    {
                                        if (wid != null)
                                        {
                                            // Special case for the widget whose definition
                                            // DataItem is "TankLinearizationWidget". With the
                                            // NoLinearization radio button checked, every item is
                                            // unmarked as hot. With FreeOption checked, every item
                                            // except the two units items is unmarked, so only
                                            // those two can still be written.
                                            if (wid.IsDirty && wid.Definition != null && wid.Definition.DataItem != null && wid.Controller != null && wid.Controller.BindableItemCollection != null && (wid.Definition.DataItem.Equals("TankLinearizationWidget")))
                                            {
                                                if (wid.Controller != null)
                                                {
                                                    IControl freeOptionControl = wid.Controller.GetControl("FreeOption");
                                                    IControl noLinearizationControl = wid.Controller.GetControl("NoLinearization");

                                                    if (freeOptionControl != null && noLinearizationControl != null)
                                                    {
                                                        RadioButton freeOption = freeOptionControl as RadioButton;
                                                        RadioButton noLinearization = noLinearizationControl as RadioButton;

                                                        if (noLinearization != null && noLinearization.IsChecked())
                                                        {
                                                            foreach (DataItem dataItem in wid.Controller.BindableItemCollection)
                                                            {
                                                                dataItem.IsHot = false;
                                                            }
                                                        }
                                                        else if (freeOption != null && freeOption.IsChecked())
                                                        {
                                                            foreach (DataItem dataItem in wid.Controller.BindableItemCollection)
                                                            {
                                                                if (!dataItem.Name.Equals("TankLinearizationUnits") && (!dataItem.Name.Equals("DPTankLinearizationUnits")))
                                                                {
                                                                    dataItem.IsHot = false;
                                                                }
                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }

									StringBuilder exceddValueItemsMap = null;
                                    List<IDataItem> hotItems = null;
                                    // First, entries that fail to parse for their data type are
                                    // reported and reset; then the remaining invalid-data entries
                                    // are reported and reset.
                                    if (IsValueExceddedItemsExist(widgets, out exceddValueItemsMap, out hotItems))
                                    {
                                        string dailogMessage = "res_Enteredvalueexceeds";
                                        string invalidItemsMsg = exceddValueItemsMap.ToString();
                                        ShowInvalidItems(dailogMessage, invalidItemsMsg, hotItems);
                                    }

                                    StringBuilder hotEmptyItemsMap = null;
                                    if (IsInvalidHotItemsExist(widgets, out hotEmptyItemsMap))
                                    {
                                        string invalidItemsMsg = hotEmptyItemsMap.ToString();
                                        string dailogMessage = "res_CharacterDoesNotMatchInputMask";
                                        ShowInvalidItems(dailogMessage, invalidItemsMsg, _ExceddedValueItemsOfApply);
                                    }
                                }
                                // Validation may have reset every pending edit; only a launcher
                                // that is still dirty leads to the Yes/No/Cancel prompt.
                                if ((ViewModel.SelectedLauncher as ContentControlWidget).IsDirty)
                                {
                                    // Set before the prompt, so selection changes made while
                                    // restoring the old node are ignored by the tree handlers.
                                    _CheckNavigation = true;
                                    var response = _Device.ShowUserDialog("res_ApplyMsgbox", "res_ApplicationTitle", MessageButtons.YesNoCancel, MessageType.Information,
                                                                          MessageDefault.Second, false);
                                    // A No answer cancels the navigation. The launcher marks are
                                    // swapped back, the navigator tab index and tree item are
                                    // restored, the previous menu's launcher is reloaded from the
                                    // cache, focus returns to the page host and the old tree node
                                    // is selected again.
                                    if (response == SOLRELIO.Common.MessageBoxResult.No)
                                    {
                                        currentMenu.IsLauncher = false;
                                        _SelectedMenu.IsLauncher = true;
                                        navigatorBar.SelectedIndex = _SelectedIndex;
                                        ViewModel.TreeSelectedItem = _SelectedMenu;
                                        (ViewModel.SelectedLauncher as ContentControlWidget).RemoveAll();
                                        LaunchWidget(_SelectedMenu);
                                        this.SetFocusedTabItem(_TabSelectedIndex);
                                        viewHost.Focus();
                                        this.OnCancelTreeviewSelection(_SelectedMenu);
                                        return;
                                    }
                                    else if (response == SOLRELIO.Common.MessageBoxResult.Yes)
                                    {
                                        WriteAllWidgetItems();
                                    }
                                    else
                                    {
                                        // Any other answer discards the pending edits through
                                        // ClearHotItems, and then the navigation continues as
                                        // well.
                                        ClearHotItems();
                                        ContentControlWidget ActiveLauncher = ViewModel.SelectedLauncher as ContentControlWidget;
                                        if (ActiveLauncher != null)
                                        {
                                            Boolean isDirty = ActiveLauncher.IsDirty;
                                        }
                                    }

                                    (ViewModel.SelectedLauncher as ContentControlWidget).RemoveAll();
                                    // Empties the current launcher and shows the newly chosen
                                    // menu, after a write or a discard.
                                    LaunchWidget(currentMenu);
                                }
                                else
                                {
                                    (ViewModel.SelectedLauncher as ContentControlWidget).RemoveAll();
                                    // The launcher became clean during validation, so the
                                    // navigation goes ahead with no prompt.
                                    LaunchWidget(currentMenu);
                                }
                            }));
                    }
                    else
                    {
                        (ViewModel.SelectedLauncher as ContentControlWidget).RemoveAll();
                        // Clean launcher: the current content is removed and the new menu is
                        // launched at once.
                        LaunchWidget(currentMenu);
                    }
                }
                else
                {
                    // First launch: there is no launcher to empty yet.
                    LaunchWidget(currentMenu);
                }
            }
            catch (Exception exp)
            {
                // Any exception ends the navigation and is logged as fatal, using the inner
                // exception's message when there is one.
                _Log.Fatal("ParameterizeView :: NavigatorBar_MenuSelected : Exception while navigating " + (exp.InnerException != null ? exp.InnerException.Message : exp.Message), LogType.FileOnly);
            }
        }

        /// <summary>
        /// Selects the tree node whose Name matches selectedMenu. It searches the generated
        /// containers up to three levels below the first root node; a container that is not
        /// generated comes back null and is skipped.
        /// </summary>
        private void OnCancelTreeviewSelection(MenuDefinitionData selectedMenu)
        {
            // The TreeView is found by name inside the navigator bar's template, so it is null
            // until that template is applied.
            TreeView tv = this.navigatorBar.Template.FindName("tvNavigation", this.navigatorBar) as TreeView;
            if (tv == null)
            {
                return;
            }

            // Only the first root node and its descendants are searched.
            TreeViewItem tvRoot = tv.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            if (tvRoot == null)
            {
                return;
            }

            foreach (var item in tvRoot.Items)
            {
                if ((item as MenuDefinitionData) != null)
                {
                    // A first-level match is selected directly; otherwise that node's children and
                    // grandchildren are searched.
                    if ((item as MenuDefinitionData).Name.Equals(selectedMenu.Name))
                    {
                        TreeViewItem tvItem = tvRoot.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                        if (tvItem == null)
                        {
                            continue;
                        }
                        tvItem.IsSelected = true;
                        break;
                    }
                    else
                    {
                        TreeViewItem tvTunning = tvRoot.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                        if (tvTunning != null && tvTunning.Items.Count > 0)
                        {   
                            foreach (var inItem in tvTunning.Items)
                            {
                                if ((inItem as MenuDefinitionData) != null)
                                {
                                    // A second-level match is selected; a non-matching node's own
                                    // children are searched next.
                                    if ((inItem as MenuDefinitionData).Name.Equals(selectedMenu.Name))
                                    {
                                        TreeViewItem tvFamily = tvTunning.ItemContainerGenerator.ContainerFromItem(inItem) as TreeViewItem;
                                        if (tvFamily == null)
                                        {
                                            continue;
                                        }
                                        tvFamily.IsSelected = true;
                                        break;
                                    }
                                    else
                                    {
                                        TreeViewItem tvConfigure = tvTunning.ItemContainerGenerator.ContainerFromItem(inItem) as TreeViewItem;
                                        if (tvConfigure != null && tvConfigure.Items.Count > 0)
                                        {   
                                            foreach (var configNameItem in tvConfigure.Items)
                                            {
                                                // Third-level nodes are compared by Name in the same
                                                // way as the levels above.
                                                if ((configNameItem as MenuDefinitionData).Name.Equals(selectedMenu.Name))
                                                {
                                                    TreeViewItem tvConfigureName = tvConfigure.ItemContainerGenerator.ContainerFromItem(configNameItem) as TreeViewItem;
                                                    if (tvConfigureName != null)
                                                    {
                                                        tvConfigureName.IsSelected = true; 
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }             
                            }           
                        }           
                    }           
                }
            }
        }

        /// <summary>
        /// This method is to set the index of the selected tabitem eg. To set diagnostics widget.
        /// </summary>
        private void SetTabItemIndex()
        {
        }
        /// <summary>
        /// This method is used to set the selected tab of a widget while the widget is launching
        /// </summary>
        /// <param name="tabSelectedIndex">widget tab selected index</param>
        private void SetFocusedTabItem(int tabSelectedIndex)
        {

            // Changes the tab only when the selected launcher is a TabControl with more than one
            // tab; a single-tab launcher keeps its selection.
            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                return;
            }
            TabControl tabLauncher = ViewModel.SelectedLauncher as TabControl;

            if (tabLauncher == null || tabLauncher.Items == null || tabLauncher.Items.Count <= 1)
            {
                return;
            }

            tabLauncher.SelectedIndex = tabSelectedIndex;
        }

        /// <summary>
        /// This Method is used to Clear the Hot items
        /// </summary>
        private void ClearHotItems()
        {
            // Calls ClearHotItems on every widget of the selected launcher, dropping all pending
            // edits. Write paths use it when device validation fails, and navigation uses it when
            // the prompt is cancelled.
            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                _Log.Error("ParameterizeView :: LaunchMethodWidget : ViewModel Or ViewModel.SelectedLauncher is Null", LogType.FileOnly);
                return;
            }

            UIWidgetCollection widgets = (ViewModel.SelectedLauncher as IWidget).Widgets;
            if (widgets != null)
            {
                foreach (IWidget item in widgets)
                {
                    if (item != null)
                    {
                        item.ClearHotItems();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Method to handle the method overlay close events
        /// </summary>
        /// <param name="sender">sender</param>
        private void OnCloseMethodOverlayClicked(object sender)
        {
            // Disposes the method overlay held in the popup slot before that slot is reassigned.
            if (ViewModel != null && ViewModel.SelectedPopupLanucher != null)
                (ViewModel.SelectedPopupLanucher as MethodOverlay).Dispose();

            // Pops the entry that ShowMethodOverlay pushed most recently.
            if (_WidgetStack != null && _WidgetStack.Count > 0)
                _WidgetStack.Pop();

            // If the stack is empty or an Overlay is now on top, no method overlay remains, so the
            // popup slot is cleared. For example, with the stack holding an Overlay under a
            // MethodOverlay, closing the method overlay leaves the Overlay on top and the popup
            // slot empty. Another method overlay on top is selected again instead.
            if (_WidgetStack.Count == 0 || _WidgetStack.Peek() is Overlay)
            {
                ViewModel.SelectedPopupLanucher = null;
                this.gdParameter.IsEnabled = true;
            }
            else
            {
                ViewModel.SelectedPopupLanucher = _WidgetStack.Peek();
            }
            
            // With no Overlay in the method slot, the grid is enabled even if it was left disabled
            // above.
            if (ViewModel.SelectedMethodLanucher == null)
            {
                this.gdParameter.IsEnabled = true;
            }

            if (_Device != null)
            {
                // The device is told the overlay closed, with the same sender the overlay passed
                // in.
                _Device.OnOverlayClosed(sender);
            }

            // The popup host is always enabled again, because ShowMethodOverlay disabled it.
            ctcPopup.IsEnabled = true;

            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                return;
            }
            // Calls Activate on the controller of the widget that is visible again: an open
            // Overlay's active widget if there is one, otherwise the main launcher's.
            if (ViewModel != null && ViewModel.SelectedMethodLanucher != null && ViewModel.SelectedMethodLanucher is Overlay && 
                (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher != null && (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.ActiveWidget != null && (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.ActiveWidget.Controller != null)
            {
                (ViewModel.SelectedMethodLanucher as Overlay).SelectedLauncher.ActiveWidget.Controller.Activate();
            }
            else if (ViewModel.SelectedLauncher is ContentControlWidget && (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget != null 
                && (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget.Controller != null)
            {
                (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget.Controller.Activate();
            }
        }

        /// <summary>
        /// Method to perform navigation launch with navigation bar.
        /// </summary>
        /// <param name="selectedMenu">Selected menu.</param>
        /// <returns></returns>
        private void LaunchWidget(MenuDefinitionData selectedMenu)
        {
            ContentControlWidget tabControlWidget = null;
            // On a cache hit, the launcher built earlier for this menu name is reused and only its
            // active widget is updated.
            if (_WidgetSetLauncherMap != null && _WidgetSetLauncherMap.Contains(selectedMenu.Name))
            {
                tabControlWidget = _WidgetSetLauncherMap[selectedMenu.Name] as ContentControlWidget;
                tabControlWidget.UpdateActiveWidget();
            }
            else
            {
                // On a cache miss, a launcher is built for the menu name. Logger and Device are
                // set before BuildWidget, which builds the launcher's widgets for that menu name.
                tabControlWidget = new ContentControlWidget();
                tabControlWidget.Logger = _Log;
                tabControlWidget.Device = _Device;
                tabControlWidget.BuildWidget(selectedMenu.Name);
                tabControlWidget.Name = selectedMenu.Name;
                // These subscriptions keep the Apply button in step with tab changes and with
                // widgets becoming hot or clean.
                tabControlWidget.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);
                tabControlWidget.WidgetHotStateChanged += new WidgetHotStateChangeDelegate(OnWidgetHotStateChanged);
                _WidgetSetLauncherMap.Add(tabControlWidget);

                // A launcher built after an online-state report receives that state at once,
                // because the earlier broadcast did not include it.
                if (_IsOnlineStateChangeFired)
                {
                    tabControlWidget.SetControlState(this._IsEnabled);
                }
            }

            // The launcher becomes the view model's selected launcher, which is the page that
            // validation, writes, PrepareToRelease and Refresh work on.
            ViewModel.SelectedLauncher = tabControlWidget;

            // Button state is recomputed for the newly shown launcher.
            this.SetActionAreaStatus();

            // _SelectedMenu is updated last, so until this point it still refers to the page being
            // left.
            _SelectedMenu = selectedMenu;
        }

        /// <summary>
        /// Method to handle the widget hot state changed event.
        /// </summary>
        private void OnWidgetHotStateChanged()
        {
            // A widget becoming hot or clean recomputes the Apply button.
            this.SetActionAreaStatus();
        }

        /// <summary>
        /// This is a method to set Apply and ApplyAll button state.
        /// </summary>
        private void SetActionAreaStatus()
        {
            // Both buttons are disabled first, so every early return leaves them disabled.
            btnApplyAll.IsEnabled = false;
            btnApply.IsEnabled = false;

            // A device in observer mode never enables Apply.
            if (_Device != null && _Device.IsObserver())
            {
                return;
            }

            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                return;
            }

            // The launcher's Content is the widget on screen; Apply needs that widget to be an
            // IWidget with a non-empty WidgetName.
            IWidget widget = (ViewModel.SelectedLauncher as ContentControl).Content as IWidget;

            if (widget == null || string.IsNullOrEmpty(widget.WidgetName))
            {
                return;
            }
            // Apply is enabled exactly when that visible widget has pending edits.
            btnApply.IsEnabled = widget.IsDirty;
        }
        #region eventhandler
        /// <summary>
        /// Method to handle the widget selection change event
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event data.</param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A tab change in the launcher recomputes the buttons and reapplies the stored tab
            // index.
            this.SetActionAreaStatus();
            this.SetTabItemIndex();
            this.SetFocusedTabItem(_TabSelectedIndex);
        }

        /// <summary>
        /// Method to handle the tree view item selected event
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event data.</param>
        private void OnTreeViewSelected(object sender, RoutedEventArgs e)
        {

            // Every tree selection drops all entries of the overlay stack, before any of the
            // checks below.
            _WidgetStack.Clear();
            if (_MenuSelected != null)
            {
                TreeView tv = sender as TreeView;

                // Selection changes are ignored while _CheckNavigation is set, which happens while
                // the navigation prompt restores the old node.
                if (tv != null && tv.SelectedItem != null && ViewModel != null && !_CheckNavigation)
                {
                    MenuDefinitionData data = tv.SelectedItem as MenuDefinitionData;
                    if (data != null)
                    {
                        // Menu items are launched through the MenuSelected event.
                        if (data.IsMenuItem)
                        {
                            this._MenuSelected(data);
                        }
                        else if (data.Children.Count > 0 && _CheckTreeNavigation)
                        {
                            _CheckTreeNavigation = false;
                            data.Children.ForEach(delegate(MenuDefinitionData C) { C.IsLauncher = false; });
                            data.Children[0].IsLauncher = true;
                            _SelectedMenu.IsLauncher = false;
                        }
                        else if (data.Children.Count > 0)
                        {
                            // A group node reached any other way, for example by keyboard,
                            // launches its first child.
                            this._MenuSelected(data.Children.FirstOrDefault());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event Handler for the Apply button
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event data.</param>
        private void OnApply(object sender, RoutedEventArgs e)
        {
            // Both buttons are disabled before writing, so another click cannot start a second
            // write; SetActionAreaStatus enables Apply again once the write callback runs.
            btnApply.IsEnabled = btnApplyAll.IsEnabled = false;
            WriteActiveWidgetItems();
        }

        /// <summary>
        /// Event Handler for the ApplyAll button
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event data.</param>
        private void OnApplyAll(object sender, RoutedEventArgs e)
        {

            // Both buttons are disabled for the same reason before all widgets are written.
            btnApply.IsEnabled = btnApplyAll.IsEnabled = false;

            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                _Log.Error("ParameterizeView :: OnApplyAll : ViewModel Or ViewModel.SelectedLauncher is Null.", LogType.FileOnly);
                return;
            }

            ContentControlWidget vmSelectedLauncher = ViewModel.SelectedLauncher as ContentControlWidget;

            // Empty entries in dirty widgets are counted and listed together in one dialog. For
            // example, a Float item whose UserValue is "" is counted, while an empty String item
            // is not, because text may be empty. WriteAllWidgetItems runs afterwards either way.
            if (vmSelectedLauncher != null && vmSelectedLauncher.IsDirty)
            {
                UIWidgetCollection widgetCollection = (ViewModel.SelectedLauncher as ContentControlWidget).Widgets;
                int emptyItemsCount = 0;
                StringBuilder emptyItemsMap = new StringBuilder();
                foreach (Widget widget in widgetCollection)
                {
                    if (widget != null && widget.Controller != null && widget.Controller.BindableItemCollection != null && widget.IsDirty)
                    {
                        foreach (DataItem item in widget.Controller.BindableItemCollection.Where(D => (D is DataItem) && ((D as DataItem).UserValue != null) 
                            && ((D as DataItem).UserValue.Equals(string.Empty))).ToList())
                        {
                            if(item != null && item.Definition != null && !string.IsNullOrEmpty(item.Definition.DataType) && item.Definition.DataType != "String")
                            {
                                emptyItemsCount++;
                                AppendParameters(emptyItemsMap, item);
                            }
                        }
                    }
                }
                if (emptyItemsCount > 0)
                {
                    this.DisplayEmptyValueItems(emptyItemsMap.ToString());
                }
            }
            WriteAllWidgetItems();
        }

        /// <summary>
        /// To check whether invalid Hot items are Available
        /// </summary>
        /// <param name="widgets">List values of Widgets</param>
        /// <param name="errorMsg">Error message</param>
        /// <returns></returns>
        private bool IsInvalidHotItemsExist(List<IWidget> widgets, out StringBuilder errorMsg)
        {
            // Returns true when any widget has an item flagged IsInvalidData, whether or not the
            // widget is dirty. It writes one line per item into errorMsg and replaces
            // _ExceddedValueItemsOfApply with all such items, which callers then pass to
            // ShowInvalidItems.
            bool result = false;
            errorMsg = new StringBuilder();
            _ExceddedValueItemsOfApply = new List<IDataItem>();

            if (widgets == null)
            {
                return result;
            }
            foreach (Widget widget in widgets)
            {
                if (widget != null && widget.Controller != null && widget.Controller.BindableItemCollection != null)
                {
                    // Only DataItem instances can be flagged; other item types never appear in the
                    // list.
                    List<IDataItem> isUserValueItems = widget.Controller.BindableItemCollection.Where(D => (D is DataItem) &&
                        (D as DataItem).IsInvalidData).ToList();
                    if (isUserValueItems != null)
                    {
                        _ExceddedValueItemsOfApply.AddRange(isUserValueItems);
                        foreach (DataItem emptyItem in isUserValueItems)
                        {
                            if (emptyItem != null)
                            {
                                string parameter = "res_Parameter";
                                // The label comes from the item definition, or the item name when
                                // there is none, and is then looked up as a resource key.
                                string label = emptyItem.Definition == null ? emptyItem.Name : emptyItem.Definition.Label;
                                if (_Device != null && _Device.ResourceProvider != null)
                                {
                                    parameter = _Device.ResourceProvider.GetString(parameter);
                                    label = _Device.ResourceProvider.GetString(label);
                                }
                                // Each line reads parameter text, colon, label text and a newline;
                                // the dialog shows the lines in the order the items were found.
                                errorMsg.Append(string.Format("{0} : {1} \n", parameter, label));

                                if (result == false)
                                {
                                    result = true;
                                }
                            }

                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Method to write all the hot items of all the widgets of the launcher
        /// </summary>
        private void WriteAllWidgetItems()
        {
            // The device validates first; on failure no dialogs appear and every pending edit of
            // the selected launcher is discarded.
            if (!_Device.ValidateBeforeWrite())
            {
                _Log.Error("ParameterizeView::WriteAllWidgetItems: Write operation failed. Validation before write is failed. ", LogType.FileOnly);
                ClearHotItems();
                return;
            }

            // The view model, its selected launcher and its widget list must all be present;
            // otherwise nothing is written and an info entry is logged.
            if (ViewModel == null || ViewModel.SelectedLauncher == null || (ViewModel.SelectedLauncher as ContentControlWidget).Widgets == null)
            {
                _Log.Info("ParameterizeView :: WriteAllWidgetItems : View Model object is null.", LogType.FileOnly);
                return;
            }
            List<IWidget> widgets = (ViewModel.SelectedLauncher as ContentControlWidget).Widgets;

			StringBuilder exceddedItemsMap = null;
            List<IDataItem> invalidItems = null;
            // Parse failures are reported and reset first, then the remaining invalid-data
            // entries, so neither kind is still hot when the writes start.
            if (IsValueExceddedItemsExist(widgets, out exceddedItemsMap, out invalidItems))
            {
                string dailogMessage = "res_Enteredvalueexceeds";
                string errorMsg = exceddedItemsMap.ToString();
                ShowInvalidItems(dailogMessage, errorMsg, invalidItems);
            }

            StringBuilder isUserValueItemsMap = null;
            if (IsInvalidHotItemsExist(widgets, out isUserValueItemsMap))
            {
                string dailogMessage = "res_CharacterDoesNotMatchInputMask";
                string errorMsg = isUserValueItemsMap.ToString();
                ShowInvalidItems(dailogMessage, errorMsg, _ExceddedValueItemsOfApply);
            }

            foreach (IWidget wid  in widgets)
            {
                if (wid != null && wid.Controller != null && wid.Controller.BindableItemCollection != null)
                {
                    // Empty entries of a non-String type are reset to the device value and
                    // unmarked, so an empty numeric field is never written.
                    foreach (DataItem emptyItem in wid.Controller.BindableItemCollection.Where(D => (D is DataItem) && (D as DataItem).UserValue != null 
                        && (D as DataItem).UserValue.Equals(string.Empty)).ToList())
                    {
                        if (emptyItem != null && emptyItem.Definition != null && string.IsNullOrEmpty(emptyItem.UserValue.ToString()) && !string.IsNullOrEmpty(emptyItem.Definition.DataType)
                            && emptyItem.Definition.DataType != "String")
                        {
                            // FormatString is placed into a composite format. For example,
                            // FormatString "0.00" and a numeric device value of 3.14159 give the
                            // format "{0:0.00}" and the text "3.14".
                            emptyItem.SetValue(string.Format("{0:" + emptyItem.Definition.FormatString + "}", emptyItem.DeviceValue));
                            emptyItem.IsHot = false;
                        }
                    }

                    IWidget widget = ViewModel.SelectedLauncher as IWidget;

                    isUserValueItemsMap = null;
                    // The invalid-item check runs again for all widgets before each write,
                    // refreshing _ExceddedValueItemsOfApply; its result is not used here.
                    IsInvalidHotItemsExist(widgets, out isUserValueItemsMap);
                    // WriteWidget returns at once for widgets without pending edits, so only dirty
                    // widgets are sent.
                    WriteWidget(wid);
                }
            }
        }

        /// <summary>
        /// Method to Display ExceddedValueItems
        /// </summary>
        private void ShowInvalidItems(string title, string exceddedValueItems, List<IDataItem> EmptyItems)
        {
            // Without a device, a resource provider or an item list, no dialog is shown and no
            // item is reset.
            if (_Device == null || _Device.ResourceProvider == null || EmptyItems == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyValueItems : _Device or _Device.ResourceProvider is Null.", LogType.FileOnly);
                return;
            }

            // The title argument is a resource key, looked up and followed by a blank line and the
            // item lines; the dialog has only an OK button.
            _Device.ShowUserDialog(string.Format("{0} \n\n{1}", _Device.ResourceProvider.GetString(title), exceddedValueItems),
        "res_ApplicationTitle", MessageButtons.OK, MessageType.Error, MessageDefault.Third, false);
            // Every listed item is reset to its formatted device value and unmarked as hot, so the
            // rejected input is dropped, not written.
            foreach (DataItem emptyItem in EmptyItems)
            {
                if (emptyItem != null)
                {
                    emptyItem.SetValue(string.Format("{0:" + emptyItem.Definition.FormatString + "}", emptyItem.DeviceValue));
                    emptyItem.IsHot = false;
                }
            }
            // Resets can leave the visible widget clean, so the Apply state is recomputed.
            this.SetActionAreaStatus();
        }

        /// <summary>
        /// Method to write active widget items.
        /// </summary>
        private void WriteActiveWidgetItems()
        {
            // Writes only the launcher's active widget, after the device validation passes.
            if (_Device.ValidateBeforeWrite())
            {
                if (ViewModel == null || ViewModel.SelectedLauncher == null)
                {
                    _Log.Error("ParameterizeView :: WriteActiveWidgetItems : ViewModel Or ViewModel.SelectedLauncher is Null.", LogType.FileOnly);
                    return;
                }

                List<IWidget> widgets = new List<IWidget>();

                IWidget widget = (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget;
                widgets.Add(widget);

                if (widget != null)
                {
                    // Validation comes before the write, so entries reset by the dialogs are no
                    // longer hot when WriteWidget collects hot items.
                    ValidateActiveWidget(widget);
                    WriteWidget(widget);
                }
            }
            else
            {
                // When device validation fails, the pending edits of every widget in the launcher
                // are discarded, not only those of the active widget.
                _Log.Error("ParameterizeView::WriteActiveWidgetItems: Write operation failed. Validation before write is failed. ", LogType.FileOnly);
                ClearHotItems();
            }
        }

        /// <summary>
        /// This method is used to validate activewidget
        /// </summary>
        /// <param name="activeWidget">activeWidget</param>
        private void ValidateActiveWidget(IWidget activeWidget)
        {
            // Runs three checks in a fixed order: empty visible entries, then entries that fail to
            // parse, then the rest of the invalid entries. The second check leaves in
            // _ExceddedValueItemsOfApply only the invalid items that did parse, which the third
            // check lists and resets.
            StringBuilder emptyItemsMap = null;
            if (IsActiveWidgetEmptyItems(activeWidget, out emptyItemsMap))
            {
                string emptyParams = emptyItemsMap.ToString();
               ShowEmptyValueItemsofActiveWidget(emptyParams, activeWidget);
            }

            StringBuilder exceddedItemsMap = null;
            List<IDataItem> invalidItems = null;
            if (IsActiveWidgetValueExceddedItems(out invalidItems, out exceddedItemsMap))
            {
                string dailogMessage = "res_Enteredvalueexceeds";
                string invalidItemsMsg = exceddedItemsMap.ToString();
                ShowInvalidItems(dailogMessage, invalidItemsMsg, invalidItems);
            }

            StringBuilder isUserValueMap = null;
            if (IsActiveWidgetInvalidHotItemsExist(_ExceddedValueItemsOfApply, out isUserValueMap))
            {
                string dailogMessage = "res_CharacterDoesNotMatchInputMask";
                string invalidItemsMsg = isUserValueMap.ToString();
                ShowInvalidItems(dailogMessage, invalidItemsMsg, _ExceddedValueItemsOfApply);
            }
        }

        /// <summary>
        /// Method To Display InvalidItems
        /// </summary>
        /// <param name="invalidItems">Invalid Items</param>
        private void ShowInvalidItems(string invalidItems)
        {
            // Falls back to the key text when no resource provider is present. Unlike the
            // three-argument overload, it resets no items.
            string dailogMessage = "res_CharacterDoesNotMatchInputMask";
            if (_Device != null && _Device.ResourceProvider != null)
            {
                dailogMessage = _Device.ResourceProvider.GetString("res_CharacterDoesNotMatchInputMask");
            }
            _Device.ShowUserDialog(string.Format("{0} \n\n {1}", dailogMessage, invalidItems), "res_ApplicationTitle",
                MessageButtons.OK, MessageType.Error, MessageDefault.Third, false);
            this.SetActionAreaStatus();
        }

        /// <summary>
        /// Method to Show Empty value of ActiveWidget Items
        /// </summary>
        /// <param name="invalidItems">items string</param>
        /// <param name="activeWidget"> activewidget</param>
        private void ShowEmptyValueItemsofActiveWidget(string invalidItems, IWidget activeWidget)
        {
            // Shows the empty-value dialog for the given lines and then resets the active widget's
            // visible empty entries of non-String types.
            string dailogMessage = "res_EmptyValueisNotAllowed";
            if (_Device == null || _Device.ResourceProvider == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyValueItems : _Device or _Device.ResourceProvider is Null.", LogType.FileOnly);
                return;
            }

            dailogMessage = _Device.ResourceProvider.GetString("res_EmptyValueisNotAllowed");
            _Device.ShowUserDialog(string.Format("{0} \n\n{1}", dailogMessage, invalidItems), "res_ApplicationTitle",
                        MessageButtons.OK, MessageType.Error, MessageDefault.Third, false);

            if (activeWidget == null || activeWidget.Controller == null || activeWidget.Controller.BindableItemCollection == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyValueItems : activeWidget Or activeWidget.Controller Or activeWidget.Controller.BindableItemCollection is Null.", LogType.FileOnly);
                return;
            }

            // Only visible items with an empty UserValue are reset; hidden items keep their empty
            // entry.
            foreach (DataItem emptyItem in activeWidget.Controller.BindableItemCollection.Where
                (D => (D is DataItem) && (D as DataItem).UserValue != null && (D as DataItem).UserValue.Equals(string.Empty)
                    && (D as DataItem).Visible).ToList())
            {
                if (emptyItem != null && emptyItem.Definition != null && !string.IsNullOrEmpty(emptyItem.Definition.DataType) && !emptyItem.Definition.DataType.Equals("String"))
                {
                    // Uses the same FormatString-based formatting of the device value as the other
                    // reset paths.
                    emptyItem.SetValue(string.Format("{0:" + emptyItem.Definition.FormatString + "}", emptyItem.DeviceValue));
                    emptyItem.IsHot = false;
                }
            }
            
            this.SetActionAreaStatus();
        }

        /// <summary>
        /// Method to write hot items of widget.
        /// </summary>
        /// <param name="widget">Widget.</param>
        private void WriteWidget(IWidget widget)
        {
            // Only a dirty Widget is written; any other IWidget type is skipped.
            Widget dtmWidget = widget as Widget;
            if (dtmWidget == null || !dtmWidget.IsDirty)
            {
                return;
            }

            if (dtmWidget.Controller != null)
            {
                if (dtmWidget == null || dtmWidget.Controller == null)
                {
                    _Log.Error("ParameterizeView::WriteWidget: dtmWidget Or dtmWidget.Controller is Null.", LogType.FileOnly);
                    return;
                }

                // Linearization special case before the write: with NoLinearization checked, every
                // item loses its hot mark and gets the device value back as its user value. With
                // FreeOption checked, every item except the two units items does, so only the
                // units can be written.
                if (dtmWidget.Definition != null && dtmWidget.Definition.DataItem != null && dtmWidget.Controller != null && dtmWidget.Controller.BindableItemCollection != null && (dtmWidget.Definition.DataItem.Equals("TankLinearizationWidget")))
                {
                    if ((widget as Widget).Controller != null)
                    {
                        IControl freeOptionControl = (widget as Widget).Controller.GetControl("FreeOption");
                        IControl noLinearizationControl = (widget as Widget).Controller.GetControl("NoLinearization");
                        
                        if (noLinearizationControl != null && freeOptionControl != null)
                        {
                            RadioButton freeOption = freeOptionControl as RadioButton;
                            RadioButton noLinearization = noLinearizationControl as RadioButton;


                            if (noLinearization != null && noLinearization.IsChecked())
                            {
                                foreach (DataItem dataItem in dtmWidget.Controller.BindableItemCollection)
                                {
                                    dataItem.IsHot = false;
                                    dataItem.SetUserValue(dataItem.DeviceValue);
                                }
                            }
                            else if (freeOption != null && freeOption.IsChecked())
                            {
                                foreach (IDataItem dataItem in dtmWidget.Controller.BindableItemCollection)
                                {
                                    if (!dataItem.Name.Equals("TankLinearizationUnits") && (!dataItem.Name.Equals("DPTankLinearizationUnits")))
                                    {
                                        dataItem.IsHot = false;
                                        dataItem.SetUserValue(dataItem.DeviceValue);
                                    }
                                }
                            }
                        
                        }
                    }
                }


                // The hot items are written at normal priority, and this method returns without
                // waiting. The callback runs when the write response arrives.
                dtmWidget.Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
                {
                    // If the view was disposed before the response arrived, the callback does
                    // nothing.
                    if (_IsDisposed)
                        return;

                    // A missing response or result collection leaves the hot marks untouched.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        return;
                    }

                    if (dtmWidget.Controller != null)
                    {
                        // The controller clears hot marks according to the per-item results of the
                        // write.
                        dtmWidget.Controller.ClearHotItems(writeResponse.ResultCollection);

                        // For the widget whose DataItem is "HumanInterfaceWidget", the Backlight
                        // item is always unmarked after a write, whatever its result.
                        if (dtmWidget.Definition != null && dtmWidget.Definition.DataItem != null && dtmWidget.Controller != null && dtmWidget.Controller.BindableItemCollection != null && (dtmWidget.Definition.DataItem.Equals("HumanInterfaceWidget")))
                        {
                            foreach (DataItem dataItem in dtmWidget.Controller.BindableItemCollection)
                            {
                                if (dataItem.Name.Equals("Backlight"))
                                {
                                    dataItem.IsHot = false;
                                }
                            }
                        }

                    }

                    // When HandleErrorWarningMessages returns false, the button update is queued
                    // on the dispatcher; otherwise it runs directly from the callback.
                    if (!dtmWidget.Controller.HandleErrorWarningMessages(writeResponse))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.SetActionAreaStatus();

                        }));

                        return;
                    }
                    this.SetActionAreaStatus();
                });
            }
        }

        /// <summary>
        /// Responsible for cancelling the changes made
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">event data.</param>
        private void OnCancel(object sender, RoutedEventArgs e)
        {

            // Runs the same validation dialogs as PrepareToRelease without asking to apply, then
            // raises Close. Valid pending edits are not written.
            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                _Log.Error("ParameterizeView :: OnCancel : ViewModel or SelectLauncher is null", LogType.FileOnly);
                return;
            }

            // Validation runs only when the launcher is an IWidget with pending edits; a clean
            // page closes without dialogs.
            if ((ViewModel.SelectedLauncher is IWidget) && (ViewModel.SelectedLauncher as IWidget).IsDirty)
            {
                DisplayEmptyItemsMessage();
                List<IWidget> widgets = (ViewModel.SelectedLauncher as IWidget).Widgets;

				StringBuilder exceddedItemsMap = null;
                List<IDataItem> invalidItems = null;
                if (IsValueExceddedItemsExist(widgets, out exceddedItemsMap, out invalidItems))
                {
                    string dailogMessage = "res_Enteredvalueexceeds";
                    string errorMsg = exceddedItemsMap.ToString();
                    ShowInvalidItems(dailogMessage, errorMsg, invalidItems);
                }

                StringBuilder isUserValueItemMap = null;
                if (IsInvalidHotItemsExist(widgets, out isUserValueItemMap))
                {
                    string dailogMessage = "res_CharacterDoesNotMatchInputMask";
                    string errorMsg = isUserValueItemMap.ToString();
                    ShowInvalidItems(dailogMessage, errorMsg, _ExceddedValueItemsOfApply);
                }
            }
            // Close is raised on every path past the null check, including when there are no
            // subscribers to the view model checks.
            if (_OnClose != null)
            {
                _OnClose();
            }
        }

        // Start Ctrl + Tab/Ctrl + Shift + Tab Handling

        /// <summary>
        /// Event Handler Definition for the PreviewMouseLeftButtonDown Event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Saves the navigator tab index before the click changes it, so a No answer to the
            // apply prompt can restore it.
            _SelectedIndex = this.navigatorBar.SelectedIndex;
            // For Ctrl + Tab/Ctrl + Arrow Navigation
            _CheckNavigation = false;
            // Clearing the flag here lets this handler and the selection handlers react again
            // after a restore.
            TabControl tab = e.Source as TabControl;
            if (tab != null && tab.SelectedContent != null && ViewModel != null && !_CheckNavigation)
            {
                MenuDefinitionData data = tab.SelectedContent as MenuDefinitionData;
                if (data != null)
                {
                    // The navigator tab's content is marked as a menu item on mouse-down;
                    // OnNavigatorBarSelectionChanged clears the mark again.
                    data.IsMenuItem = true;
                }
            }
        }

        

        /// <summary>
        /// Event Handler Definition for the MouseLeftButtonDown Event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the next tree selection as coming from a mouse click, which OnTreeViewSelected
            // treats differently for group nodes.
            _CheckTreeNavigation = true;
        }

        /// <summary>
        /// Event Handler Definition for the PreviewKeyDown Event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">KeyEventArgs</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Tab and Ctrl+Shift+Tab are swallowed, so the navigator bar cannot be switched
            // by keyboard. The modifiers must match exactly, so other combinations such as
            // Ctrl+Alt+Tab are not caught.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Tab)
            {
                e.Handled = true;
                return;
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// This event handler is invoked on navigatorBar selection changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event data</param>
        private void OnNavigatorBarSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // On a navigator selection change that is not a restore, the selected tab's content
            // loses its menu-item mark.
            TabControl tab = e.Source as TabControl;
            if (tab != null && tab.SelectedContent != null && ViewModel != null && !_CheckNavigation)
            {
                MenuDefinitionData data = tab.SelectedContent as MenuDefinitionData;
                if (data != null)
                {
                    data.IsMenuItem = false;
                }
            }
        }

        /// <summary>
        /// Runs once the navigation tree is loaded and acts on the second-level containers under
        /// the first root. Nodes marked IsFirstInGroup are selected and launched through
        /// MenuSelected. For one specific device name, a "TankLinearizationWidget" child of the
        /// other second-level nodes is collapsed.
        /// </summary>
        private void OntvNavigationLoaded(object sender, RoutedEventArgs e)
        {
            TreeView tv = this.navigatorBar.Template.FindName("tvNavigation", this.navigatorBar) as TreeView;
            if (tv == null)
            {
                return;
            }

            TreeViewItem tvRoot = tv.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;

            if (tvRoot == null)
            {
                return;
            }

            foreach (var item in tvRoot.Items)
            {
                TreeViewItem tvItem = tvRoot.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null && tvItem.Items.Count > 0)
                {
                    foreach (var inItem in tvItem.Items)
                    {
                        TreeViewItem tvSubItem = tvItem.ItemContainerGenerator.ContainerFromItem(inItem) as TreeViewItem;
                        if (tvSubItem != null)
                        {
                            if ((inItem as MenuDefinitionData).IsFirstInGroup)
                            {
                                tvSubItem.IsSelected = true;
                                // Each IsFirstInGroup node is selected and launched in turn, so
                                // when there are several, the last one stays on screen.
                                this._MenuSelected(inItem as MenuDefinitionData);
                            }
                            
                            else if (_Device.DeviceDefinition.Name.Equals("Zendazo Series TT-4000 HART"))
                            {
                                // The child is matched by Name among the sub-item's own items, and
                                // only its container is hidden; the menu data is not removed.
                                object configureTankLinearization = tvSubItem.Items.Cast<MenuDefinitionData>().Where(I => I.Name == "TankLinearizationWidget").FirstOrDefault();
                                
                                if (configureTankLinearization != null)
                                {
                                    (tvSubItem.ItemContainerGenerator.ContainerFromItem(configureTankLinearization) as TreeViewItem).Visibility = Visibility.Collapsed;
                                }
                            }
                        }                              
                    }
                }
            }
        }

        /// <summary>
        /// Method to Handle EmptyItems
        /// </summary>
        private void ShowEmptyItemsMessage()
        {
            List<IWidget> widgets = new List<IWidget>();
            if (ViewModel == null || ViewModel.SelectedLauncher == null || (ViewModel.SelectedLauncher as ContentControlWidget).Widgets == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyItemsMessage : ViewModel or SelectedLauncher or Widget is null", LogType.FileOnly);
                return;
            }
            
            foreach (IWidget widget in (ViewModel.SelectedLauncher as ContentControlWidget).Widgets)
            {
                if (widget != null && widget.IsDirty)
                {
                    widgets.Add(widget);
                }
            }

            // This variant needs at least two dirty widgets, while DisplayEmptyItemsMessage needs
            // only one.
            if (widgets != null && widgets.Count > 1)
            {
                StringBuilder emptyItemsMap = null;
                IsEmptyValueExist(widgets, out emptyItemsMap);
            }
        }

        /// <summary>
        /// Method to Show Empty Value Message
        /// </summary>
        private void ShowEmptyMessage(string emptyParams, IWidget activeWidget)
        {
            // Shows the empty-value dialog using the key "res_EmptyValueNotAllowed", then resets
            // the visible empty entries of dirty widgets to their formatted device value.
            string dailogMessage = "res_EmptyValueNotAllowed";

            if (_Device == null || _Device.ResourceProvider == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyMessage : _Device or ResourceProvider is null", LogType.FileOnly);
                return;
            }

            dailogMessage = _Device.ResourceProvider.GetString("res_EmptyValueNotAllowed");
            _Device.ShowUserDialog(string.Format("{0} \n\n {1}", dailogMessage, emptyParams), "res_ApplicationTitle",
                MessageButtons.OK, MessageType.Error, MessageDefault.Third, false);

            if (ViewModel != null && ViewModel.SelectedLauncher != null)
            {
                List<IWidget> widgets = (ViewModel.SelectedLauncher as ContentControlWidget).Widgets;

                ContentControlWidget vmSelectedLauncher = ViewModel.SelectedLauncher as ContentControlWidget;

                if (widgets == null || vmSelectedLauncher == null)
                {
                    _Log.Error("ParameterizeView :: ShowEmptyMessage : widgets or launcher is null", LogType.FileOnly);
                    return;
                }
                foreach (IWidget widget in widgets)
                {
                    if (widget != null && widget.Controller != null && widget.Controller.BindableItemCollection != null && widget.IsDirty)
                    {
                        foreach (DataItem emptyItem in widget.Controller.BindableItemCollection.Where
                            (D => (D is DataItem) && (D as DataItem).UserValue != null && (D as DataItem).UserValue.Equals(string.Empty) &&
                                (D as DataItem).Visible).ToList())
                        {
                            if (emptyItem != null && emptyItem.Definition != null && !string.IsNullOrEmpty(emptyItem.Definition.DataType) && !emptyItem.Definition.DataType.Equals("String"))
                            {
                                emptyItem.SetValue(string.Format("{0:" + emptyItem.Definition.FormatString + "}", emptyItem.DeviceValue));
                                emptyItem.IsHot = false;
                            }
                        }

                        StringBuilder emptyWithDefaultValueMap = null;
                        IsActiveWidgetEmptyItems(widget, out emptyWithDefaultValueMap);
                    }
                }
                this.SetActionAreaStatus();
            }
        }

        /// <summary>
        /// Method to show Empty Items Message
        /// </summary>
        private void DisplayEmptyItemsMessage()
        {
            // Collects the dirty widgets of the selected launcher and, if any of them has an empty
            // visible non-String entry without an IncludeIf condition, shows the dialog and resets
            // those entries.
            List<IWidget> widgets = new List<IWidget>();

            if (ViewModel == null || ViewModel.SelectedLauncher == null || (ViewModel.SelectedLauncher as ContentControlWidget).Widgets == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyMessage : View Model object is null.", LogType.FileOnly);
                return;
            }

            foreach (IWidget widget in (ViewModel.SelectedLauncher as ContentControlWidget).Widgets)
            {
                if (widget != null && widget.IsDirty)
                {
                    widgets.Add(widget);
                }
            }
            // One dirty widget is enough to run the empty-value check.
            if (widgets != null && widgets.Count >= 1)
            {
                StringBuilder emptyItemsMap = null;
                if (IsEmptyValueExist(widgets, out emptyItemsMap))
                {
                    string emptyParams = emptyItemsMap.ToString();
                    DisplayEmptyValueItems(emptyParams);
                }
            }
        }

        /// <summary>
        /// Method to DisplayEmptyValueItems
        /// </summary>
        private void DisplayEmptyValueItems(string invalidItems)
        {
            // Shows the empty-value dialog, then resets the visible empty non-String entries of
            // every dirty widget.
            string dialogMessage = "res_EmptyValueisNotAllowed";

            if (_Device == null || _Device.ResourceProvider == null)
            {
                _Log.Error("ParameterizeView :: ShowEmptyValueItems : _Device Or _Device.ResourceProvider is Null.", LogType.FileOnly);
                return;
            }

            dialogMessage = _Device.ResourceProvider.GetString("res_EmptyValueisNotAllowed");
            _Device.ShowUserDialog(string.Format("{0} \n\n{1}", dialogMessage, invalidItems), "res_ApplicationTitle",
                        MessageButtons.OK, MessageType.Error, MessageDefault.Third, false);

            if (ViewModel != null && ViewModel.SelectedLauncher != null)
            {
                List<IWidget> widgets = (ViewModel.SelectedLauncher as ContentControlWidget).Widgets;

                ContentControlWidget vmSelectedLauncher = ViewModel.SelectedLauncher as ContentControlWidget;

                if (widgets == null || vmSelectedLauncher == null)
                {
                    _Log.Error("ParameterizeView :: ShowEmptyValueItems : widgets Or tabLauncher is Null.", LogType.FileOnly);
                    return;
                }

                foreach (IWidget widget in widgets)
                {
                    if (widget != null && widget.Controller != null && widget.Controller.BindableItemCollection != null && widget.IsDirty)
                    {
                        foreach (DataItem emptyItem in widget.Controller.BindableItemCollection.Where
                            (D => (D is DataItem) && (D as DataItem).UserValue != null && (D as DataItem).UserValue.Equals(string.Empty) && (D as DataItem).Visible).ToList())
                        {
                            if (emptyItem != null && emptyItem.Definition != null && !string.IsNullOrEmpty(emptyItem.Definition.DataType) && !emptyItem.Definition.DataType.Equals("String"))
                            {
                                // Here the raw device value is passed to SetValue, while the other
                                // reset paths first format it with FormatString.
                                emptyItem.SetValue(emptyItem.DeviceValue);
                                emptyItem.IsHot = false;
                            }
                        }

                        StringBuilder isUserValueMap = null;
                        // Refreshes _ExceddedValueItemsOfApply from all widgets after each dirty
                        // widget is reset; the result is not used here.
                        IsInvalidHotItemsExist(widgets, out isUserValueMap);
                    }
                }
                this.SetActionAreaStatus();
            }
        }

        /// <summary>
        /// Method to Check Whether ExceddedValueItems Exist or not
        /// </summary>
        private bool IsValueExceddedItemsExist(List<IWidget> widgets, out StringBuilder exceddValueItems, out List<IDataItem> itemsList)
        {
            // Returns true when any dirty widget has an invalid-data entry whose text fails to
            // parse for its data type. These items are returned in itemsList, listed in
            // exceddValueItems, and stored in _ExceddedValueItemsApplyAll.
            bool errorItemsExist = false;
            exceddValueItems = new StringBuilder();
            itemsList = new List<IDataItem>();
            List<IDataItem> isUserValueItems = new List<IDataItem>();

            if (widgets == null)
            {
                return errorItemsExist;
            }
            foreach (Widget wid in widgets)
            {
                if (wid.IsDirty && wid != null && wid.Controller != null && wid.Controller.BindableItemCollection != null)
                {
                    // Only items already flagged IsInvalidData are checked; an entry that is
                    // simply out of range but not flagged is not examined here.
                    isUserValueItems = wid.Controller.BindableItemCollection.Where(D => (D is DataItem) &&
                        (D as DataItem).IsInvalidData).ToList();
                    if (isUserValueItems != null)
                    {
                        foreach (DataItem valueExceedItem in isUserValueItems)
                        {
                            // Empty entries are skipped here because the empty-value checks handle
                            // them.
                            if (valueExceedItem != null && valueExceedItem.UserValue != null
                                && !string.IsNullOrEmpty(valueExceedItem.UserValue.ToString())
                                && valueExceedItem.Definition != null)
                            {
                                ValidateExceddedValueItems(valueExceedItem, itemsList);
                            }
                        }
                    }
                }
            }
            // Each failing item adds one line, in the same parameter and label format used by
            // AppendParameters.
            foreach (DataItem invalidItem in itemsList)
            {
                if (invalidItem != null)
                {
                    AppendParameters(exceddValueItems, invalidItem);
                    if (errorItemsExist == false)
                    {
                        errorItemsExist = true;
                    }
                }

            }
            
            _ExceddedValueItemsApplyAll = itemsList;
            for (int i = 0; i < itemsList.Count; i++)
            {
                for (int j = 0; j < isUserValueItems.Count; j++)
                {
                    if (isUserValueItems[j].Name == itemsList[i].Name)
                    {
                        isUserValueItems.Remove(itemsList[i]);
                    }
                }
            }
            return errorItemsExist;
        }

         /// <summary>
        /// Method to Check Whether EmptyValue Exist or not
        /// </summary>
        private bool IsEmptyValueExist(List<IWidget> widgets, out StringBuilder errorMessage)
        {
            // Returns true when a dirty widget has a visible item whose UserValue is empty, whose
            // type is not String and whose definition has no IncludeIf condition; each such item
            // adds one line to errorMessage.
            bool result = false;
            errorMessage = new StringBuilder();

            if (widgets == null)
            {
                return result;
            }
            foreach (Widget widget in widgets)
            {
                if (widget != null && widget.Controller != null && widget.Controller.BindableItemCollection != null && widget.IsDirty)
                {
                    List<IDataItem> emptyItems = widget.Controller.BindableItemCollection.Where(D => (D is DataItem) &&
                        (D as DataItem).UserValue != null && (D as DataItem).UserValue.Equals(string.Empty)
                            && (D as DataItem).Visible).ToList();
                    if (emptyItems != null)
                    {
                        foreach (DataItem emptyItem in emptyItems)
                        {
                            // Items with an IncludeIf condition are left out, so conditional
                            // parameters may stay empty without a message.
                            if (emptyItem != null && emptyItem.Definition != null && !string.IsNullOrEmpty(emptyItem.Definition.DataType) && !emptyItem.Definition.DataType.Equals("String") && (emptyItem.Definition.IncludeIf == null))
                            {
                                AppendParameters(errorMessage, emptyItem);
                                if (result == false)
                                {
                                    result = true;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Method to validate ExceddedValueItems
        /// </summary>
        /// <param name="valueExceedItem">ValueExceedItem</param>
        /// <param name="Items">Invalid item</param>
        private void ValidateExceddedValueItems(DataItem valueExceedItem, List<IDataItem> Items)
        {
            // Adds the item to Items when its text fails to parse for its data type, using the
            // current culture. For example, a Byte entry "300" fails because Byte holds 0 to 255,
            // while "12" passes. Types other than the four cases below are never added.
            switch (valueExceedItem.Definition.DataType)
            {
                case "Byte":
                    {
                        byte val;
                        if (!byte.TryParse(valueExceedItem.UserValue.ToString(), out val))
                        {

                            Items.Add(valueExceedItem);
                        }
                    }

                    break;
                case "UInt32":
                    {
                        uint val;
                        // A UInt32 entry fails on a negative value, on anything above 4294967295,
                        // or on text that is not a whole number.
                        if (!uint.TryParse(valueExceedItem.UserValue.ToString(), out val))
                        {
                            Items.Add(valueExceedItem);
                        }
                    }
                    break;
                case "UInt24":
                    {
                        // UInt24 has no parse step; it is added whenever the item is flagged
                        // IsInvalidData.
                        if (valueExceedItem.IsInvalidData)
                        {
                            Items.Add(valueExceedItem);
                        }
                    }
                    break;
                case "Float" :
                    {
                        // A lone "-" or "." is treated as partial input and is not added; other
                        // text that does not parse as a float is added.
                        if (!valueExceedItem.UserValue.Equals("-") && !valueExceedItem.UserValue.Equals(".") )
                        {
                            float val;
                            if (!float.TryParse(valueExceedItem.UserValue.ToString(), out val))
                            {
                                Items.Add(valueExceedItem);
                            }
                        }
                    }
                    break;
            }
        }

       /// <summary>
        /// Method to Append Params
        /// </summary>
        /// <param name="errorMessage">ErrorMessage</param>
        /// <param name="emptyItem">EmptyItem</param>
        private void AppendParameters(StringBuilder errorMessage, DataItem emptyItem)
        {
            // Appends one line in the form "parameter text : label text" followed by a newline.
            // The label comes from the definition, or the item name without one, and is looked up
            // as a resource key when a resource provider exists.
            string parameter = "res_Parameter";
            string label = emptyItem.Definition == null ? emptyItem.Name : emptyItem.Definition.Label;
            if (_Device != null && _Device.ResourceProvider != null)
            {
                parameter = _Device.ResourceProvider.GetString("res_Parameter");
                label = _Device.ResourceProvider.GetString(label);
            }

            errorMessage.Append(string.Format("{0} : {1} \n", parameter, label));
        }

        /// <summary>
        /// Method to Check whether ActiveWidgetEmptyItems Exist or not
        /// </summary>
        /// <param name="activeWidget">ActiveWidget</param>
        /// <param name="emptyItemsMap">Empty ItemsMap</param>
        /// <returns></returns>
        private bool IsActiveWidgetEmptyItems(IWidget activeWidget, out StringBuilder emptyItemsMap)
        {
            // Returns true when the given widget has a visible item whose UserValue is empty,
            // whose type is not String and whose definition has no IncludeIf condition; each such
            // item adds one line to emptyItemsMap.
            bool emptyValueExist = false;
            emptyItemsMap = new StringBuilder();
            if (activeWidget == null)
            {
                return emptyValueExist;
            }
            
            if (activeWidget == null || activeWidget.Controller == null || activeWidget.Controller.BindableItemCollection == null)
            {
                return emptyValueExist;
            }
            
            List<IDataItem> emptyItems = activeWidget.Controller.BindableItemCollection.Where
                (D => (D is DataItem) && (D as DataItem).UserValue != null && (D as DataItem).UserValue.Equals(string.Empty)
                    && (D as DataItem).Visible).ToList();
            
            if (emptyItems == null)
            {
                return emptyValueExist;
            }

            foreach (DataItem emptyItem in emptyItems)
            {
                if (emptyItem != null && emptyItem.Definition != null && !string.IsNullOrEmpty(emptyItem.Definition.DataType) && !emptyItem.Definition.DataType.Equals("String") && (emptyItem.Definition.IncludeIf == null))
                {
                    AppendParameters(emptyItemsMap, emptyItem);
                    if (emptyValueExist == false)
                    {
                        emptyValueExist = true;
                    }
                }
            }
            return emptyValueExist;
        }

        /// <summary>
        /// Method to Check Whether ActiveWidgetExceddedValueItems Exist or not
        /// </summary>
        /// <param name="Items">Invalid Items</param>
        /// <param name="exceddedItemsMsg">Exceeded Values Items</param>
        /// <returns></returns>
        private bool IsActiveWidgetValueExceddedItems(out List<IDataItem> Items, out StringBuilder exceddedItemsMsg)
        {
            // Checks only the launcher's active widget. It sets _ExceddedValueItemsOfApply to that
            // widget's invalid-data items, moves those that fail to parse into Items and lists
            // them, and returns true when there is at least one.
            bool exceddedValueExist = false;

            exceddedItemsMsg = new StringBuilder();
            Items = new List<IDataItem>();
            if (ViewModel == null || ViewModel.SelectedLauncher == null)
            {
                return exceddedValueExist;
            }
            IWidget activeWidget = (ViewModel.SelectedLauncher as ContentControlWidget).ActiveWidget;
            if (activeWidget == null || activeWidget.Controller == null || activeWidget.Controller.BindableItemCollection == null)
            {
                return exceddedValueExist;
            }
            
            List<IDataItem> isUserValueItems = activeWidget.Controller.BindableItemCollection.Where
                (D => (D is DataItem) && (D as DataItem).UserValue != null  && (D as DataItem).IsInvalidData).ToList();
            // The shared list is the same object as isUserValueItems, so the removals below change
            // what ValidateActiveWidget passes to its third check.
            _ExceddedValueItemsOfApply = isUserValueItems;
            // With no invalid items the method returns false, and the shared list is left empty.
            if (isUserValueItems == null||isUserValueItems.Count==0)
            {
                return exceddedValueExist;
            }

            foreach (DataItem valueExceedItem in isUserValueItems)
            {
                if (valueExceedItem != null && valueExceedItem.UserValue != null && !string.IsNullOrEmpty(valueExceedItem.UserValue.ToString()) && valueExceedItem.Definition != null)
                {
                    ValidateExceddedValueItems(valueExceedItem, Items);
                }
            }

            foreach (DataItem invalidItem in Items)
            {
                if (invalidItem != null)
                {
                    AppendParameters(exceddedItemsMsg, invalidItem);
                    if (exceddedValueExist == false)
                    {
                        exceddedValueExist = true;
                    }
                }
            }
            // Removes every parse failure from the shared list by name. For example, with a Byte
            // item holding "300" and a String-type item flagged invalid, the first is reported as
            // exceeding and the second remains for the input-mask message.
            for (int i = 0; i < Items.Count; i++)
            {
                for (int j = 0; j < isUserValueItems.Count; j++)
                {
                    if (isUserValueItems[j].Name == Items[i].Name)
                    {
                        isUserValueItems.Remove(Items[i]);
                    }
                }
            }
            return exceddedValueExist;
        }
        /// <summary>
        /// Method to check whether ActiveWidgetInvalidItems Exist or not
        /// </summary>
        /// <param name="isUserValueItems">IsUserValueItems</param>
        /// <param name="errorMsg">ErrorMsg</param>
        /// <returns></returns>
        private bool IsActiveWidgetInvalidHotItemsExist(List<IDataItem> isUserValueItems, out StringBuilder errorMsg)
        {
            // Returns true when the given list holds any item, and writes one line per item into
            // errorMsg; it does not check the items again.
            bool invalidHotItemsExist = false;

            errorMsg = new StringBuilder();
            if (isUserValueItems == null)
            {
                return invalidHotItemsExist;
            }

            foreach (DataItem emptyItem in isUserValueItems)
            {
                if (emptyItem != null)
                {
                    AppendParameters(errorMsg, emptyItem);
                    if (invalidHotItemsExist == false)
                    {
                        invalidHotItemsExist = true;
                    }
                }
            }
            return invalidHotItemsExist;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Dispose ParameterizeView
        /// </summary>
        public void Dispose()
        {
            // Releases the view: unhooks handlers, disposes the view model, the selected menu, the
            // launcher cache and the header, and drops the device.
            this.Dispose(true);
        }

        /// <summary>
        /// dispoe ParameterizeView
        /// </summary>
        /// <param name="disposable">true for active objects, False for passive objects</param>
        private void Dispose(bool disposable)
        {
            // Set first, so write callbacks still pending return without touching the view.
            _IsDisposed = true;
            if (disposable)
            {
                if (this.navigatorBar != null)
                {
                    TreeView tv = this.navigatorBar.Template.FindName("tvNavigation", this.navigatorBar) as TreeView;
                    if (tv != null)
                    {
                        // Only the container of the tree's current item has its Selected handler
                        // removed.
                        TreeViewItem item = tv.ItemContainerGenerator.ContainerFromItem(tv.Items.CurrentItem) as TreeViewItem;
                        if (item != null)
                        {
                            item.Selected -= new RoutedEventHandler(OnTreeViewSelected);
                        }
                    }
                    this.MenuSelected -= new OutlookBarTreeView_Selected(OnNavigatorBarMenuSelected);
                    this.navigatorBar.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                    this.navigatorBar.PreviewKeyDown -= new KeyEventHandler(OnPreviewKeyDown);
                    if (tv != null)
                    {
                        tv.Loaded -= OntvNavigationLoaded;
                    }
                }

                // The selected launcher's SelectionChanged and WidgetHotStateChanged handlers are
                // removed before it is released.
                if (ViewModel != null && ViewModel.SelectedLauncher != null)
                {
                    (ViewModel.SelectedLauncher as ContentControlWidget).SelectionChanged -= new SelectionChangedEventHandler(OnSelectionChanged);
                    (ViewModel.SelectedLauncher as ContentControlWidget).WidgetHotStateChanged -= new WidgetHotStateChangeDelegate(OnWidgetHotStateChanged);
                    ViewModel.SelectedLauncher = null;
                }
                
                if (_Device != null)
                {
                    // Device and language handlers are removed, so later device events do not
                    // reach this view.
                    _Device.ShowOverlay -= new ShowOverlayDelegate(this.ShowOverlay);
                    _Device.ShowMethodOverlay -= new ShowMethodOverlayDelegate(this.ShowMethodOverlay);
                    if (_Device.ResourceProvider != null)
                    {
                        _Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(OnLanguageChanged);
                    }
                }
                // Only the newest overlay and method overlay are unhooked; older ones were
                // reachable only through the stack, which is cleared below.
                if (_Overlay != null)
                {
                    _Overlay.CloseOverlayClicked -= new CloseOverlayEventHandler(OnOverlayClosed);
                    _Overlay = null;
                }
                if (_MethodOverlay != null)
                {
                    _MethodOverlay.CloseMethodOverlayClicked -= new CloseMethodOverlayEventHandler(OnCloseMethodOverlayClicked);
                    _MethodOverlay = null;
                }
                if (ViewModel != null)
                {
                    ViewModel.Dispose();
                    ViewModel = null;
                }

                if (_SelectedMenu != null)
                {
                    _SelectedMenu.Dispose();
                    _SelectedMenu = null;
                }

                // Disposing the cache releases every launcher built for this view, including pages
                // not on screen.
                if (_WidgetSetLauncherMap != null)
                {
                    _WidgetSetLauncherMap.Dispose();
                    _WidgetSetLauncherMap = null;
                }

                // The header is disposed only when its content is an IWidgetLauncher; any other
                // content stays in place.
                IWidgetLauncher headerLauncher = headerSection.Content as IWidgetLauncher;
                if (headerLauncher != null)
                {
                    headerLauncher.Dispose();
                    headerLauncher = null;
                    headerSection.Content = null;
                }
                if (_WidgetStack != null)
                {
                    _WidgetStack.Clear();
                    _WidgetStack = null;
                }

                // Device and package are dropped last, after every step that reads them.
                _Device = null;
                _Package = null;
            }
        }
        #endregion
    }
}
