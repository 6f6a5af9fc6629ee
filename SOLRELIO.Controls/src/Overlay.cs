using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using MSG = System.Windows.MessageBox;

namespace SOLRELIO.Controls
{
    #region Event args

    #endregion

    /// <summary>
    /// Represents a control that wraps a control in a popup window
    /// </summary>
    public partial class Overlay : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Events 

        /// <summary>
        /// Event to notify that  close button is clicked
        /// </summary>
        public event CloseOverlayEventHandler CloseOverlayClicked
        {
            add
            {
                _CloseOverlayClicked += value;
            }
            remove
            {
                _CloseOverlayClicked -= value;
            }
        }

        #endregion

        #region Delegates

        public delegate void CloseOverlayDelegate();

        #endregion

        #region Fields 

        private CloseOverlayEventHandler _CloseOverlayClicked;       
        private String _ApplyLabel = String.Empty;
        private String _ApplyAllLabel = String.Empty;
        private String _CloseLabel = String.Empty;
        private bool _IsApplyButtonEnabled;
        private bool _IsApplyAllButtonEnabled;
        private String _Title = String.Empty;
        private BitmapFrame _Icon;
        private ILogger _Log;
        private IClientDevice _Device;
        private ContentControlWidget _SelectedLauncher;

        #region Write Parameters

        private int _NoOfWidgetsBeingWritten;
        private bool _IsCloseRequestFired;

        #endregion

        #region Property fields

        protected PropertyChangedEventHandler _PropertyChanged;
        private CloseOverlayDelegate _CloseOverlay;

        #endregion

        #endregion

        #region Properties 

        /// <summary>
        /// Gets the localized string for Apply 
        /// </summary>
        public String ApplyLabel
        {
            get
            {
                if (_Device != null && _Device.ResourceProvider != null)
                    _ApplyLabel = _Device.ResourceProvider.GetString("res_Apply");
                return _ApplyLabel;
            }
        }

        /// <summary>
        /// Gets the localized string for ApplyAll 
        /// </summary>
        public String ApplyAllLabel
        {
            get
            {
                if (_Device != null && _Device.ResourceProvider != null)
                    _ApplyAllLabel = _Device.ResourceProvider.GetString("res_ApplyAll");
                return _ApplyAllLabel;
            }
        }


        /// <summary>
        /// Gets the localized string for Close 
        /// </summary>
        public String CloseLabel
        {
            get
            {
                if (_Device != null && _Device.ResourceProvider != null)
                    _CloseLabel = _Device.ResourceProvider.GetString("res_Close");
                return _CloseLabel;
            }
        }

        /// <summary>
        /// Gets and Sets the isApplyButtonEnabled property value
        /// </summary>
        public bool IsApplyButtonEnabled
        {
            get
            {
                return _IsApplyButtonEnabled;
            }
            set
            {
                _IsApplyButtonEnabled = value;
                OnPropertyChanged("IsApplyButtonEnabled");
            }
        }

        /// <summary>
        /// Gets and Sets the IsApplyAllButtonEnabled property value
        /// </summary>
        public bool IsApplyAllButtonEnabled
        {
            get
            {
                return _IsApplyAllButtonEnabled;
            }
            set
            {
                _IsApplyAllButtonEnabled = value;
                OnPropertyChanged("IsApplyAllButtonEnabled");
            }
        }

        /// <summary>
        /// Title of the popup (read  from resources)
        /// </summary>
        public String Title
        {
            get { return _Title; }
        }

        /// <summary>
        /// Bitmap Icon of the overlay.
        /// The icon is selected by the device type
        /// </summary>
        public BitmapFrame Icon
        {
            get { return _Icon; }
        }

        /// <summary>
        /// Display element being shown in the overlay.
        /// </summary>
        public FrameworkElement Launcher
        {
            get { return _SelectedLauncher; }
        }

        /// <summary>
        /// Gets/Sets the selected launcher
        /// </summary>
        public ContentControlWidget SelectedLauncher
        {
            get { return _SelectedLauncher; }
            set { _SelectedLauncher = value; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Overlay class       
        /// </summary>
        ///<param name="device">device object</param> 
        /// <param name="log">Logger object</param>
        public Overlay(IClientDevice device, ILogger log)
        {
            InitializeComponent();
            _Log = log;
            _Device = device;
            svOverlay.PreviewMouseWheel += OnPreviewMouseWheel;
            _Device.ResourceProvider.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// Updates the localized labels when the language changes
        /// </summary>       
        private void OnLanguageChanged(String culture)
        {
            _ApplyLabel = _Device.ResourceProvider.GetString("res_Apply");
            _ApplyAllLabel = _Device.ResourceProvider.GetString("res_ApplyAll");
            _CloseLabel = _Device.ResourceProvider.GetString("res_Close");
            OnPropertyChanged("ApplyLabel");
            OnPropertyChanged("ApplyAllLabel");
            OnPropertyChanged("CloseLabel");
        }


        /// <summary>
        /// Event Occurs when mouse wheel is scrolled over the scroll viewer
        /// Handles the mouse scroll when the combo box has captured the mouse event      
        /// </summary>
        /// <param name="sender">Represents Scroll Viewer object</param>
        /// <param name="e">PreviewMouseWheel event argument object</param>      
        private void OnPreviewMouseWheel(Object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (e.MouseDevice != null && e.MouseDevice.Captured != null)
            {
                Type captureType = e.MouseDevice.Captured.GetType();
                //if the mouse is captured by an element other than a combobox, raise wheel event for scroll viewer
                if (captureType != null && (!captureType.Equals(typeof(ComboBox))))
                {
                    e.Handled = true;
                    //raise wheel event for scroll viewer               
                    MouseWheelEventArgs mouseWheelEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    mouseWheelEvent.RoutedEvent = MouseWheelEvent;
                    svOverlay.RaiseEvent(mouseWheelEvent);
                }
            }
        }

        #endregion

        #region OnApply & OnApplyAll       

        /// <summary>
        /// Event fires when user clicks the apply button in popup window.
        /// </summary>
        /// <param name="sender">The source of the event, button</param> 
        /// <param name="e">The routed event</param>
        void OnApply(Object sender, RoutedEventArgs e)
        {
            _NoOfWidgetsBeingWritten = 0;
            if (_SelectedLauncher == null)
            {
                _Log.Error("Overlay::OnApply: Failed to write widget items. Select launcher is Null", LogType.FILE);
                return;
            }
            if (_SelectedLauncher.ActiveWidget == null)
            {
                _Log.Error("Overlay::OnApply: Failed to write widget items. Active Widget is Null", LogType.FILE);
                return;
            }

            // Get the hotitem and write
            List<IWidget> widget = new List<IWidget>();
            widget.Add(_SelectedLauncher.ActiveWidget);

            StringBuilder result = null;
            if (IsInvalidHotItemsExist(widget,out result))
            {
                String invalidItems = result.ToString();
                ShowInvalidItems(invalidItems);         
            }           

            WriteWidgetItem(_SelectedLauncher.ActiveWidget);
        }

        /// <summary>
        /// Event fires when user clicks the apply all button in popup window.
        /// </summary>
        /// <param name="sender">The source of the event, button</param> 
        /// <param name="e">The routed event</param>
        void OnApplyAll(Object sender, RoutedEventArgs e)
        {
            OnApplyAll();
        }

        /// <summary>       
        /// This event will be raised when user clicks to close the popup window.
        /// </summary>      
        /// <param name="sender">The source of the event, button</param>        
        void OnCancel(Object sender, RoutedEventArgs e)
        {
            if (_SelectedLauncher == null)
            {
                _Log.Error("PopupWindow::OnCancel: Failed to close popup window. Select launcher is Null", LogType.FILE);
                return;
            }
            //flag to check the widget items written completed in the case of cancel write to device request            
            _IsCloseRequestFired = true;

            //check the active widget if it is dirty. it will prompt the user to decide whether to write or cancel
            if (_SelectedLauncher.IsDirty == true)
            {
                SOLRELIO.Common.MessageBoxResult result = _Device.ShowUserDialog("res_ApplyMsgbox", "res_ApplicationTitle", MessageButtons.YESNOCANCEL, MessageType.EXCLAMATION, MessageDefault.CANCEL, false);
                if (result == SOLRELIO.Common.MessageBoxResult.YES)
                {
                    //When user selects write to device option, active widget apply will be called all the overlay launchers apply all method will be called
                    OnApplyAll();

                    //check the overlay active widget is modified. If after write complete the dirty flag is false, the user has selected write to device option
                    if (_SelectedLauncher.IsDirty == false)
                    {
                        if (_CloseOverlay != null)
                        {
                            _CloseOverlay();
                        }
                    }
                }
                else if (result == SOLRELIO.Common.MessageBoxResult.CANCEL)
                {
                    //keep the overlay open
                    _IsCloseRequestFired = false;
                }
                else
                {
                    //close the overlay without prompting for save
                    if (_CloseOverlay != null)
                    {
                        _CloseOverlay();
                    }
                }
            }
            else
            {
                if (_CloseOverlay != null)
                {
                    _CloseOverlay();
                }
            }
        }

        #endregion     

        #region Methods


        /// <summary>
        /// Launches the widget in the overlay
        /// </summary>
        /// <param name="widgetName">widget name</param> 
        public void Launch(String widgetName)
        {
            if (String.IsNullOrEmpty(widgetName))
            {
                _Log.Error("OverLayPopup::Launch :Failed to launch widget, Widget name is Null or Empty", LogType.FILE);
                return;
            }
            this.DataContext = this;
            //initialize title icon
            InitializeIcon();
            if (String.IsNullOrEmpty(widgetName))
            {
                _Log.Error("Overlay :: Launch : Failed to launch widget. Widget name is null or Empty.", LogType.FILE);
                return;
            }
            if (_Device == null)
            {
                _Log.Error("Overlay :: Launch : Failed to launch widget. Device object is null.", LogType.FILE);
                return;
            }
            if (_Device.UIConfiguration == null)
            {
                _Log.Error("Overlay :: Launch : Failed to launch widget. UI Configuration is null.", LogType.FILE);
                return;
            }

            WidgetDefinition widgetDefinition = _Device.UIConfiguration.GetWidgetDefinition(widgetName) as WidgetDefinition;
            if (widgetDefinition == null)
            {
                _Log.Error("Overlay :: Launch : Failed to get widget definition. WidgetDefinition is null.", LogType.FILE);
                return;
            }
            IWidget widget = _Device.ControlFactory.CreateWidget(_Device,widgetDefinition) as IWidget;
            if (widget == null)
            {
                _Log.Error("Overlay :: Launch : Failed to Create widget. widget is null.", LogType.FILE);
                return;
            }
            widget.Logger = _Log;
            if (widget is ContentControlWidget)
            {
                _SelectedLauncher = widget as ContentControlWidget;
                _SelectedLauncher.BuildWidget(widgetName);
            }
            else
            {
                _SelectedLauncher = new ContentControlWidget() { Device = _Device };
                _SelectedLauncher.AddWidget(widget);
            }
            _SelectedLauncher.SelectionChanged += OnWidgetSelectionChanged;
            _SelectedLauncher.WidgetHotStateChanged += OnWidgetHotStateChanged;

            InitializeTitle(widgetDefinition.Label);
            SetButtonEnableStatus();
            txtTitle.Text = Title;
            CloseOverlay += new CloseOverlayDelegate(OnCloseWindow);
        }

        /// <summary>
        /// Initializes the icon.
        /// </summary>
        private void InitializeIcon()
        {
            // start with nothing
            _Icon = null;


            //// validate that we have the expected objects
            if (_Device == null)
            {
                _Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Device object is Null", LogType.FILE);
                return;
            }
            if (_Device.Package == null)
            {
                _Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Package object is Null", LogType.FILE);
                return;
            }

            string icoPath ;
            string selectedDevice = _Device.DeviceDefinition.Name;
            //Specify icon path based on sensor type
            switch (selectedDevice)
            {
                case "Zendazo Series 4000 HART":
                    icoPath = "device4000small.ico";
                    break;

                case "Zendazo Series DP-4000 HART":
                    icoPath = "device4000DPsmall.ico";
                    break;

                case "Zendazo Series TT-4000 HART":
                    icoPath = "device4000TTsmall.ico";
                    break;

                default:
                    icoPath = "device4000small.ico";
                    break;
            } 

            // load the icon from the resource stream
            using (Stream resourceStream = _Device.Package.GetFileStream(icoPath))
            {
                // create the icon from the resource stream
                if (resourceStream != null)
                {
                    _Icon = BitmapFrame.Create(resourceStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    resourceStream.Close();
                }
                else
                {
                    // unable to load stream, so log it
                    _Log.Error(String.Format("Overlay::InitializeIcon:Failed to load Image Source. Unable to get stream object for the resource {0}", icoPath), LogType.FILE);
                }
            }
        }

        /// <summary>
        /// Initializes the title.
        /// </summary>
        /// <param name="windowName">Name of the window.</param>
        private void InitializeTitle(String windowName)
        {
            //// use the resource provider to get the correct window title text
            _Title = (_Device == null || _Device.ResourceProvider == null ? windowName : _Device.ResourceProvider.GetString(windowName));
            //// prepend the associated device name
            if (_Device != null && !String.IsNullOrEmpty(_Device.DeviceName))
            {
                _Title = string.Format("{0} - {1}", _Device.DeviceName, _Title);
            }
        }

        #region Write Parameters

        /// <summary>
        /// Write all dirty hot items
        /// </summary>
        public virtual void OnApplyAll()
        {
            bool isInvalidItemExist = false;
            if (_SelectedLauncher == null)
            {
                _Log.Error("Overlay::OnApplyAll: Failed to write all widget items. Select launcher is Null", LogType.FILE);
                return;
            }
            if (_SelectedLauncher.Widgets == null)
            {
                _Log.Error("Overlay::OnApplyAll: Failed to write all widget items. Widgets is Null", LogType.FILE);
                return;
            }
            
            List<IWidget> widgets = _SelectedLauncher.Widgets;
            StringBuilder invalidItems = null;
           
            _NoOfWidgetsBeingWritten = 0;

            if (widgets != null)
            {
                isInvalidItemExist = IsInvalidHotItemsExist(widgets, out invalidItems);
            }

            if (isInvalidItemExist)
            {
                String items =  invalidItems.ToString();
                ShowInvalidItems(items);
            }
            
            //// Write all hot items in all the widgets into the device
            foreach (IWidget widget in widgets)
            {
                if (widget == null)
                {
                    _Log.Error("Overlay::OnApplyAll: Failed to get widget from widgetSet. Widget is Null", LogType.FILE);
                    continue;
                }

                WriteWidgetItem(widget);
            }
        }

        /// <summary>
        /// Write hot item of the widget
        /// </summary>      
        private void WriteWidgetItem(IWidget widget)
        {
            if (widget == null)
            {
                _Log.Error("Overlay::WriteWidgetItem: Failed to write the parameters. Widget object is Null", LogType.FILE);
                return;
            }
            if(widget.IsDirty == false)
            {                
                return;
            }

            if (widget.Controller == null)
            {
                _Log.Error("Overlay::WriteWidgetItem: Failed to write the parameters. Widget Controller object is Null", LogType.FILE);
                return;
            }
            if (_Device == null)
            {
                _Log.Error("Overlay::WriteWidgetItem: Failed to write the parameters. Device object is Null", LogType.FILE);
                return;
            }

            _NoOfWidgetsBeingWritten++;

            //write the hot items of the widget to the device            
            widget.Controller.WriteHotItemsAsync(SOLRELIO.Core.Priorities.Normal, delegate(WriteResponse writeResponse)
            {
               if (widget == null || widget.Controller == null)
                {
                    _Log.Error(String.Format("Overlay::WriteWidgetItem: Failed to write widget items. Write response is Null"), LogType.FILE);
                    return;
                }
               if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error(String.Format("Overlay::WriteWidgetItem: Failed to write widget items for {0}. Write response is Null", widget), LogType.FILE);
                    _NoOfWidgetsBeingWritten--;
                    if (_IsCloseRequestFired == true && _NoOfWidgetsBeingWritten == 0 && _CloseOverlay != null)
                    {
                        this.Dispatcher.BeginInvoke(_CloseOverlay);
                    }
                    return;
                }

                _NoOfWidgetsBeingWritten--;
                                
                //// validate the write operation was properly performed by the comError handler                
                widget.Controller.HandleErrorWarningMessages(writeResponse);

                if (this.Dispatcher.CheckAccess() == true)
                {
                    if (widget.IsDirty == false)
                    {
                        if (_SelectedLauncher != null)//launcher is null once the widget is disposed
                        {
                            SetButtonEnableStatus();
                        }
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(
                    delegate()
                    {
                        if (widget.IsDirty == false)
                        {
                            if (_SelectedLauncher != null)//launcher is null once the widget is disposed
                            {
                                SetButtonEnableStatus();
                            }
                        }
                    }));
                    
                }

                //close the overlay once all pending writes have completed
                if (_IsCloseRequestFired == true && _NoOfWidgetsBeingWritten == 0)
                {
                    if (_CloseOverlay != null)
                    {
                        this.Dispatcher.BeginInvoke(_CloseOverlay);
                    }
                }                

                //clear the hot items that were written
                if (widget != null && widget.Controller != null)
                {
                    widget.Controller.ClearHotItems(writeResponse.ResultCollection);
                }
            });
        }
        #endregion
        #region Utilities

        /// <summary>
        /// Checks for the invalid hot items in the widgets
        /// </summary>
        /// <param name="widgets">widgets to validate</param>
        /// <param name="errorMsg">list of the invalid items</param>
        private bool IsInvalidHotItemsExist(List<IWidget> widgets,out StringBuilder errorMsg)
        {
            bool IsInvalidItemExist = false ;
            errorMsg = new StringBuilder();
            if (widgets == null)
            {
                return IsInvalidItemExist;
            }

            foreach (Widget widget in widgets)
            {
                if (widget == null || widget.Controller == null || widget.Controller.BindableItemCollection == null)
                {
                    _Log.Error("Overlay::IsInvalidHotItemsExist: Failed to get widget from widgetSet. Widget is Null", LogType.FILE);
                    continue;
                }

                List<IDataItem> ListInvalidItems = (widget.Controller.BindableItemCollection.Where(D => D is DataItem && ((D as DataItem)).IsInvalidData)).ToList();             
                
                if (ListInvalidItems == null)
                {
                    _Log.Error(String.Format("Overlay::IsInvalidHotItemsExist: Failed to get invalid items from widget {0}. Invalid Items is Null",widget), LogType.FILE);
                    continue;
                }

                foreach (DataItem item in ListInvalidItems)
                {
                    if (item == null)
                    {
                        _Log.Error(String.Format("Overlay::IsInvalidHotItemsExist: Failed to get invalid item from invalid items for widget {0}. Invalid Item is Null", widget), LogType.FILE);
                        continue;
                    }
                    String parameterlabel = "res_Parameter";
                    String itemLabel = (item.Definition != null) ? item.Definition.Label : item.Name;
                    if (_Device != null && _Device.ResourceProvider != null)
                    {
                        parameterlabel = _Device.ResourceProvider.GetString(parameterlabel);
                        itemLabel = _Device.ResourceProvider.GetString(itemLabel);
                    }

                    errorMsg.Append(String.Format("{0} : {1} \n", parameterlabel, itemLabel));
                    if (!IsInvalidItemExist)
                    {
                        IsInvalidItemExist = true;
                    }

                    if (_IsCloseRequestFired == true)
                    {
                        if (item.DeviceValue != null)
                        {
                            item.Value = item.DeviceValue;
                        }
                        item.IsHot = false;
                        item.ValidationError = null;
                    }
                }
            }
            return IsInvalidItemExist;
        }

        /// <summary>
        /// Shows the message box with the invalid items details
        /// </summary>
        /// <param name="invalidItems">Invalid items</param>
        private void ShowInvalidItems(String invalidItems)
        {
            String msgLabel = "res_CharacterDoesNotMatchInputMask";

            //translate string
            if (_Device != null && _Device.ResourceProvider != null)
            {
                msgLabel = _Device.ResourceProvider.GetString("res_CharacterDoesNotMatchInputMask");
                _Device.ShowUserDialog(String.Format("{0} \n\n {1}", msgLabel, invalidItems), "res_ApplicationTitle", MessageButtons.OK, MessageType.INFO, MessageDefault.YES, false);
            }
        }

        /// <summary>
        /// Set apply and applyAll button enable status based on the active widget.
        /// </summary>
        private void SetButtonEnableStatus()
        {
            IsApplyButtonEnabled = false;
            IsApplyAllButtonEnabled = false;
           
            //return if the device is an observer
            if (_Device != null && _Device.IsObserver() == true)
            {
                return;
            }           

            if (this.Dispatcher.CheckAccess() == true)
            {
                if (_SelectedLauncher != null && _SelectedLauncher.ActiveWidget != null)
                {
                    IWidget selectedWidget = _SelectedLauncher.ActiveWidget ;
                    if (selectedWidget != null || !String.IsNullOrEmpty(selectedWidget.WidgetName))
                    {
                        //apply button should be enabled only when widget is dirty
                        IsApplyButtonEnabled = selectedWidget.IsDirty;
                        IsApplyAllButtonEnabled = _SelectedLauncher.IsDirty;
                        return;
                    }
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(
                    delegate()
                    {
                        SetButtonEnableStatus();
                    }));
            }
        }

        /// <summary>
        /// Widget hot state changed event notify button enable status set method
        /// </summary>
        private void OnWidgetHotStateChanged()
        {
            SetButtonEnableStatus();
        }

        /// <summary>
        /// Widget select index changed event notify button enable status set method
        /// </summary>
        private void OnWidgetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetButtonEnableStatus();
        }

        #endregion

        /// <summary>
        /// Dispose the selected tab control widget object
        /// </summary>
        public void DisposeTabControlWidget()
        {
            //if property fields is not null                     
            if (_SelectedLauncher != null)
            {
                _SelectedLauncher.SelectionChanged -= new SelectionChangedEventHandler(OnWidgetSelectionChanged);
                _SelectedLauncher.WidgetHotStateChanged -= new WidgetHotStateChangeDelegate(OnWidgetHotStateChanged);
                _SelectedLauncher.Dispose();
                _SelectedLauncher = null;
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Public Dispose method
        /// </summary>
        public void Dispose()
        {
            // invoke the actual dispose method
            Dispose(true);

            // attempt to cleanup resources
            GC.Collect();
            GC.WaitForFullGCComplete();
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="isDisposable">is disposable boolean</param>
        private void Dispose(Boolean isDisposable)
        {
            if (isDisposable == true)
            {
                if (svOverlay != null)
                {
                    svOverlay.PreviewMouseWheel -= new MouseWheelEventHandler(OnPreviewMouseWheel);
                }

                CloseOverlay -= new CloseOverlayDelegate(OnCloseWindow);
                DisposeTabControlWidget();

                // we need to remove the event registered with the label provider
                if (_Device != null && _Device.ResourceProvider != null)
                {
                    _Device.ResourceProvider.LanguageChanged -= new SOLRELIO.Localization.LanguageChangedDelegate(OnLanguageChanged);
                }

                if (popupContent != null)
                {
                    // set the widget as popup content to null
                    popupContent.Content = null;
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event for notifying changes to a property value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Method for raising the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">name of property that is changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            //// ensure we have something to raise the event.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Event occurs when user clicks to close popup window from the title bar
        /// </summary>        
        private void OnCloseWindow()
        {
            if (_CloseOverlayClicked != null)
            {
                _CloseOverlayClicked(this);
            }
        }


        /// <summary>
        /// Event to close the overlay
        /// </summary>
        public event CloseOverlayDelegate CloseOverlay
        {
            add
            {
                _CloseOverlay += value;
            }
            remove
            {
                _CloseOverlay -= value;
            }
        }
       
        #endregion
    }
}
