/*
 * Hosts one method widget inside an overlay that shows a device-specific icon and a localized
 * title. The constructor builds the XAML tree, loads the icon from the device package and
 * subscribes to language changes. LaunchMethodWidget resolves a MethodWidgetDefinition by name and
 * asks the device's ControlFactory to create the widget. It places the widget in popupContent,
 * launches it and forwards its finish event as CloseMethodOverlayClicked. Dispose reverses these
 * subscriptions, disposes the hosted widget when it has a controller, clears the content and
 * forces a garbage collection.
 */
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;


namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for MethodOverlay.xaml
    /// </summary>
    public partial class MethodOverlay : UserControl,IDisposable, IComponentConnector
    {
        #region Data Members

        /// <summary>
        /// This is the backing delegate for the CloseMethodOverlayClicked event, and OnMethodFinish
        /// raises the event through it.
        /// </summary>
        CloseMethodOverlayEventHandler _CloseMethodOverlayClicked;
        IClientDevice _Device;
        ILogger Logger;

        #endregion

        #region Public Event
        public event CloseMethodOverlayEventHandler CloseMethodOverlayClicked
        {
            add { _CloseMethodOverlayClicked += value; }
            remove { _CloseMethodOverlayClicked -= value; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// This restores the parent's container (Workspace) to this overlay. Parent container is 
        /// essential to communicate with other controls in the Workspace.
        /// </summary>
        public IDPIContainer _Container { get; set; }
        #endregion

        #region Methods & Functions

        /// <summary>
        /// Constructor for MethodOverlay
        /// </summary>
        /// <param name="device">Device</param>
        public MethodOverlay(IClientDevice device,ILogger log)
        {
            #region Initialize Fields

            // This call must come before SetIcon, because imgIcon and txtTitle are created by the
            // XAML load.
            this.InitializeComponent();
            _Device = device;
            this.Logger = log;

            // The name must match exactly. Any other device name, such as "Zendazo Series 4000"
            // without "HART", falls back to device4000small.ico.
            switch (_Device.DeviceDefinition.Name)
            {
                case "Zendazo Series 4000 HART":
                    SetIcon("device4000small.ico");
                    break;
                case "Zendazo Series TT-4000 HART":
                    SetIcon("device4000TTsmall.ico");
                    break;
                case "Zendazo Series DP-4000 HART":
                    SetIcon("device4000DPsmall.ico");
                    break;
                default:
                    SetIcon("device4000small.ico");
                    break;
            }

            // The handler is currently empty. The subscription is removed again in Dispose(bool).
            _Device.ResourceProvider.LanguageChanged += new Localization.LanguageChangedDelegate(OnLanguageChanged);

            #endregion
        }

       
        /// <summary>
        /// On Language Changed
        /// </summary>
        /// <param name="culture"></param>
        private void OnLanguageChanged(string culture)
        {
            
        }

        /// <summary>
        /// Loads the named file from the device package into imgIcon. A missing device, a missing
        /// package or a missing stream is only logged, and the previous icon stays.
        /// </summary>
        protected void SetIcon(string fileName)
        {
            if (_Device == null ||_Device.Package == null)
            {
                Logger.Error(string.Format("OverlayPopup :: GetImageSource : Failed to load Image Source {0}. Device is Null", fileName));
                return;
            }

            using (System.IO.Stream resource = _Device.Package.GetFileStream(fileName))
            {
                if (resource != null)
                {
                    // BitmapCacheOption.OnLoad decodes the whole image immediately, so the bitmap
                    // stays usable after the using block disposes the stream.
                    imgIcon.Source = System.Windows.Media.Imaging.BitmapFrame.Create(resource, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    resource.Close();
                }
                else
                {
                    Logger.Error(string.Format("OverlayPopup::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName));
                }
            }
        }


        
        /// <summary>
        /// Launch method widget
        /// </summary>
        /// <param name="widgetName"></param>
        public void LaunchMethodWidget(string widgetName)
        {
            // All four services are used below: UIConfiguration and ControlFactory directly, and
            // ResourceProvider through SetTitle.
            if (this._Device == null || 
                this._Device.ResourceProvider == null ||
                this._Device.UIConfiguration == null ||
                this._Device.ControlFactory == null)
            {
                Logger.Error(string.Format("MethodOverlayWidget :: LaunchMethodWidget : Failed to launch method widget for {0}. Device or Configuration is Null", widgetName));
                return;
            }

            // The as-cast yields null both for an unknown name and for a definition of another
            // type, and both cases log the same error.
            var methodWidgetDefinition = this._Device.UIConfiguration.GetWidgetDefinition(widgetName) as MethodWidgetDefinition;

            if (methodWidgetDefinition == null)
            {
                Logger.Error("MethodOverlayWidget :: LaunchMethodWidget : Failed to create MethodWidgetDefinition.");
                return;
            }
            else
            {
                // The factory result must be a MethodWidget; any other control is rejected.
                var methodWidget = this._Device.ControlFactory.CreateWidget(_Device, methodWidgetDefinition) as MethodWidget;
                if (methodWidget == null)
                {
                    Logger.Error("MethodOverlayWidget :: LaunchMethodWidget : Failed to create method widget.");
                    return;
                }
                else
                {

                    // A new delegate instance is removed in Dispose(bool). This works because
                    // delegates compare equal by target and method.
                    methodWidget.FinishMethodClicked += new OverlayFinishMethodEventHandler(OnMethodFinish);
                    methodWidget.Logger = Logger;
                    methodWidget.WidgetName = widgetName;
                    methodWidget.EnableCloseWidget = true;
                    // The widget is placed in the visual tree before Launch is called.
                    popupContent.Content = methodWidget;

                    methodWidget.Launch();

                    // The title is only set after a successful launch. The label is passed as a
                    // resource key and is localized in SetTitle.
                    SetTitle(methodWidgetDefinition.Label);
                }
            }
        }
        /// <summary>
        /// Set title for popup
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        {
            if (this._Device != null &&
                this._Device.ResourceProvider != null)
            {
                // The text is used as a key into the device's string resources.
                txtTitle.Text = this._Device.ResourceProvider.GetString(title);
            }
            else
            {
                // Without a resource provider, the raw text is shown unchanged.
                txtTitle.Text = title;
            }
        }

        /// <summary>
        /// Fires the event when the Close Method is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="currentPage"></param>
        private void OnMethodFinish(object sender, IMethodPage currentPage)
        {
            // The current page is ignored; only the sender is forwarded. Nothing happens when
            // there are no subscribers.
            if (_CloseMethodOverlayClicked != null)
            {
                _CloseMethodOverlayClicked(sender);
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // A full collection is forced right after the hosted widget has been released.
            GC.Collect(); 
            GC.WaitForFullGCComplete();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="isDisposable"></param>
        private void Dispose(bool isDisposable)
        {
            // A false argument does no cleanup at all.
            if (!isDisposable)
            {
                return;
            }

            if (popupContent.Content is MethodWidget)
            {
                var methodWidget = popupContent.Content as MethodWidget;
                if (methodWidget != null)
                {
                    methodWidget.FinishMethodClicked -= new OverlayFinishMethodEventHandler(OnMethodFinish);
                    // The widget is disposed only when it has a controller. Otherwise it is just
                    // unsubscribed and then dropped when the content is cleared.
                    if (methodWidget.Controller != null)
                    {
                        //To unregister for IconChangedEvent,LanguageChanged and PropertyChanged Events
                        methodWidget.Dispose();
                        methodWidget = null;
                    }
                }
            }

            if (_Device != null && _Device.ResourceProvider != null)
            {
                _Device.ResourceProvider.LanguageChanged -= new Localization.LanguageChangedDelegate(OnLanguageChanged);
            }

            if (popupContent != null)
            {
                // Clearing the content removes the overlay's reference to the widget and takes it
                // out of the visual tree.
                popupContent.Content = null;
            }
        }
        #endregion
    }
}
