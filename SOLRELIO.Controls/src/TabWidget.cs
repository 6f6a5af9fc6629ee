/*
 * Hosts one tab control inside a widget, built by the device's control factory from the first
 * child of the widget definition's view. Initialize requires a non-null Controller once the base
 * initialization has run, and then follows a fixed order: initialize the controller, build the
 * layout, then subscribe the controller. The built control becomes the widget's Content, and it is
 * disposed along with the widget if it implements IControl.
 */
using SOLRELIO.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Configuration;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for TabWidget.xaml
    /// </summary>
    public partial class TabWidget : WidgetControl
    {
        /// <summary>
        /// Gets or sets WidgetDefinition
        /// </summary>
        public TabWidgetDefinition WidgetDefinition
        {
            // Yields null whenever Definition holds something other than a TabWidgetDefinition, so
            // BuildLayout treats that case like a missing definition.
            get { return Definition as TabWidgetDefinition; }
            set { Definition = value; }
        }

        public TabWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Create appropriate controller
        /// </summary>
        /// <returns></returns>
        protected override IWidgetController CreateDeviceWidget()
        {           
            // Without a device no controller can be made, so null is returned.
            if (Device != null)
            {
                return new WidgetController(Device, Logger);
            }
            return null;
        }

        /// <summary>
        /// Intializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (Controller == null)
            {
                Logger.Error("TabWidget :: Initialize :  Failed to initialize. Controller is Null");
                return;
            }
            // The controller is initialized before the layout is built so that the controls
            // created from it receive an initialized controller.
            Controller.Initialize();
            BuildLayout();
            // Subscription comes last, once the controls built in BuildLayout are already in
            // place.
            Controller.Subscribe();
        }

        /// <summary>
        /// Constructs the UI that is specific to this widget.
        /// </summary>
        private void BuildLayout()
        {
            if ((WidgetDefinition != null) && (WidgetDefinition.View != null))
            {
                // Only the first child of the view is used, and any others are ignored; an empty
                // Children collection gives null and takes the error path below.
                TabControlDefinition tabControlDefinition = WidgetDefinition.View.Children.FirstOrDefault() as TabControlDefinition;
                if (tabControlDefinition == null)
                {
                    Logger.Error(string.Format("TabWidget:: BuildLayout : Failed to typecast Widget definition children {0} as TabControl Definition. TabControl Definition is Null", WidgetDefinition.View.Children.FirstOrDefault()));
                    return;
                }
                if ((Device == null) || (Device.ControlFactory == null) || (Controller == null))
                {
                    Logger.Error(string.Format("TabWidget:: BuildLayout : Failed to Build Layout for {0}. Device or Controller is Null", tabControlDefinition));
                    return;
                }
                IControl control = Device.ControlFactory.CreateControl(Controller, tabControlDefinition);

                // If the factory returns null, the previous Content is left as it was.
                if (control != null)
                    Content = control;
            }
        }

        protected override void Dispose(bool isDisposable)
        {
            if(isDisposable)
            {
                if (Content != null)
                {
                    // Only content that implements IControl is disposed here; any other kind of
                    // content is left alone.
                    IControl control = Content as IControl;
                    if (control != null)
                    {
                        control.Dispose(); control = null;
                    }
                }
            }
            // Base disposal runs for both true and false, after the hosted control has been
            // released.
            base.Dispose(isDisposable);
        }

        /// <summary>
        /// Called when Culture changed.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void OnCultureChanged(string culture)
        {
            
        }
    }
}
