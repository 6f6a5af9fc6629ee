using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Windows.Threading;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Delegates;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Represents the Widget Control
    /// </summary>
    public partial class Widget : WidgetControl, IWidget
    {
        #region Private Fields

        //Converter to convert the brush from string
        private System.Windows.Media.BrushConverter _BrushConverter;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the widget definition.
        /// </summary>
        /// <value>The widget definition.</value>
        public WidgetDefinition WidgetDefinition
        {
            get
            {
                return Definition as WidgetDefinition;
            }
            set
            {
                Definition = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Widget"/> class.
        /// </summary>
        public Widget()
        {
            InitializeComponent();

            _BrushConverter = new System.Windows.Media.BrushConverter();
        }

        #endregion

        #region Other Public methods

        /// <summary>
        /// Builds the layout.
        /// </summary>
        private void BuildLayout()
        {
            if(WidgetDefinition == null || WidgetDefinition.View == null)
            {
                Logger.Error("Widget::BuildLayout: Failed to build Widget. Widget Definition is null");
                return;
            }
            ViewDefinition viewDefinition = WidgetDefinition.View;
            if (viewDefinition == null || viewDefinition.Children == null)
            {
                Logger.Error("Widget::BuildLayout: Failed to build Widget. Widget View Definition is null");
                return;
            }
            LayoutDefinition layout = viewDefinition.Children.FirstOrDefault() as LayoutDefinition;

            if (layout == null)
            {
                Logger.Error(string.Format("Widget::BuildLayout: Failed to build Widget. Unable to typecast View Definition Children for widget definition {0} to LayoutDefinition",WidgetDefinition.Name));
                return;
            }

            if (Device == null || Device.ControlFactory == null || Controller == null)
            {
                Logger.Error(string.Format("Widget::BuildLayout: Failed to build Widget control for the definition {0}. Device or ControlFactory or Controller object is null", layout.Name));
                return;
            }

            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);
            
            IControl topLayoutControl = Device.ControlFactory.CreateControl(Controller, layout);
            if (topLayoutControl == null)
            {
                Logger.Error(string.Format("Widget::BuildLayout: Failed to build Widget control for the definition {0} ", layout.Name));
                return;
            }

            WidgetGroupInner.Content = topLayoutControl;
        }

        
        /// <summary>
        /// Called by the control framework to allow the control to perform initialization steps. 
        /// Logs an error when the widget controller object is null
        /// Build Layout
        /// on language changed event called
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (Controller == null)
            {
                Logger.Error("Widget::Initialize: Failed to Initialize Widget. Controller object is null");
                return;
            }
            Controller.Initialize();
            BuildLayout();
            Controller.ResourceProvider.LanguageChanged += new SOLRELIO.Localization.LanguageChangedDelegate(OnLanguageChanged);
        }

        /// <summary>
        /// Called when the language changes.
        /// </summary>
        /// <param name="culture">The culture.</param>
        private void OnLanguageChanged(string culture)
        {
            //This control relies on the StringResourceConverter to convert strings. Due to the binding between the converter and the resource provider object, we do not need to do anything here.
            //We still have this event handler to show that in cases where a language change requires extra control over a XAML object, it can be done here.
            
        }

        /// <summary>
        /// Sets the enable state.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        public void SetEnableState(bool state)
        {
            if (Dispatcher.CheckAccess() == true)
            {
                if (WidgetGroupInner != null)
                {
                    WidgetGroupInner.IsEnabled = state;
                }
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SetEnableState(state);
                }));
            }
        }

        /// <summary>
        /// Notifies the Widget that the application culture has changed.
        /// </summary>
        /// <param name="culture">String name of the new culture</param>
        public void OnCultureChanged(string culture) 
        {
            //This control relies on the StringResourceConverter to convert strings. Due to the binding between the converter and the resource provider object, we do not need to do anything here.
            //We still have this event handler to show that in cases where a language change requires extra control over a XAML object, it can be done here.
        }
        
        /// <summary>
        /// Clears the hot items by calling IsHot property it generally call begin edit of data item.
        /// </summary>
        public void ClearHotItems()
        {
            if (Controller != null)
            {
                if (Controller.IsDirty)
                {
                    foreach (DataItem dataItem in Controller.BindableItemCollection)
                    {
                        if(dataItem == null)
                        {
                            Logger.Debug(string.Format("Widget::ClearHotItems: Failed to get DataItem from Bindable ItemCollecction for Widget Controller {0}. DataItem is Null",Controller.Name));
                            continue;
                        }
                        if (dataItem.IsHot)
                        {
                            //This event is generally called before the current data is read.  So, I need to set 
                            //the data item back to the device value and clear the IsHot.  Then, when the data come back, the 
                            //UpdateUI function will update the control.
                            if (dataItem.DeviceValue != null)
                            {
                                dataItem.Value = dataItem.DeviceValue;
                            }
                            dataItem.IsHot = false; 
                            dataItem.ValidationError = null;//This is intentionally set to null when IsHot is set to false. This is only allowed intenetionally here.
                        }
                    }
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        /// <param name="isDisposable">if set to <c>true</c> [disposable].</param>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (WidgetGroupInner != null && WidgetGroupInner.Content != null)
                {
                    IControl child = WidgetGroupInner.Content as IControl;
                    if (child != null)
                    {
                        child.Dispose();
                        child = null;
                    }
                }
                if (Controller != null && Controller.ResourceProvider != null)
                {
                    Controller.ResourceProvider.LanguageChanged -= new SOLRELIO.Localization.LanguageChangedDelegate(OnLanguageChanged);
                }
                this.WidgetDefinition = null;
            }
            base.Dispose(isDisposable);
        }

        #endregion

    }
}
