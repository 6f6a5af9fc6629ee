/*
 * Shows one child control inside a gray-bordered WPF group box with a localized header. Once the
 * host sets Definition, Controller, Device and Logger, Initialize requires a group layout
 * definition. It builds the header text and asks the device's control factory for a control made
 * from the first child definition. It then applies width, minimum width and a comma-separated
 * margin, and subscribes to the resource provider's language change so the header follows the
 * language. The Enabled and Visible setters marshal to the UI thread before raising
 * PropertyChanged, and Dispose detaches handlers, disposes the child and drops the references.
 */
#region Namespace
    using SOLRELIO.Client;

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Controls;

    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using SOLRELIO.Device;
    using SOLRELIO.Configuration;
    using SOLRELIO.Localization;

    using WinControl = System.Windows.Controls;
#endregion

namespace SOLRELIO.Controls
{
    public class GroupBoxLayout : GroupBox, IControl
    {
    #region Properties

        /// <summary>
        /// Must be a GroupLayoutDefinition for Initialize to build anything; its Width, MinWidth,
        /// Margin, Label and Enabled values are all read during Initialize.
        /// </summary>
        public ControlDefinition    Definition  { get; set; }
        public IWidgetController    Controller  { get; set; }
        /// <summary>
        /// Supplies both the control factory that creates the child and the resource provider that
        /// turns label keys into header text.
        /// </summary>
        public IClientDevice        Device      { get; set; }
        /// <summary>
        /// Every failure path writes here, and none of them check it for null, so it has to be set
        /// before Initialize or any handler runs.
        /// </summary>
        public ILogger              Logger      { get; set; }

        /// <summary>
        /// Backing value for Enabled; writing it directly changes neither IsEnabled nor raises
        /// PropertyChanged.
        /// </summary>
        public bool _Enabled;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // The field is stored before marshalling because the lambda reads _Enabled when it
                // runs on the UI thread.
                _Enabled = value;
                // WPF element properties may only be set on the dispatcher thread; Invoke blocks
                // the caller until the UI thread has applied the value, so PropertyChanged fires
                // after the control is updated.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.Invoke(new Action( () => this.IsEnabled = _Enabled));
                else
                    this.IsEnabled = _Enabled;
                OnPropertyChanged("Enabled");
            }
        }

        public bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                // Same thread marshalling as Enabled; false maps to Collapsed rather than Hidden,
                // so the box gives up its layout space.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.Invoke(new Action(() => this.Visibility = value ? Visibility.Visible : Visibility.Collapsed));
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged("Visible");
            }
        }

    #endregion

    #region Constructor

        public GroupBoxLayout()
        {
            // The handler has no body; Dispose removes this subscription again.
            DataContextChanged += GroupBoxLayout_DataContextChanged;
        }

    #endregion

    #region Fields, Delegates, Events

        protected PropertyChangedEventHandler _PropertyChanged;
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

    #endregion

    #region Methods

        protected void OnPropertyChanged(string info)
        {           
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler changed = _PropertyChanged;
            if (changed != null)
                changed.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public void Initialize()
        {
            // The border is applied before any check, so even a box that fails to initialize is
            // drawn with a gray one-pixel border.
            BorderBrush = new SolidColorBrush(Colors.Gray);
            BorderThickness = new Thickness(1);

            if (Definition == null)
            {
                Logger.Error("GroupBoxLayout::Initialize: Failed to Initialize GroupBox Layout. Definition is null");
                return;
            }

            // Only a GroupLayoutDefinition carries the Children list BuildLayout needs; any other
            // definition type stops initialization with an error.
            GroupLayoutDefinition layout = Definition as GroupLayoutDefinition;
            if (layout == null)
            {
                Logger.Error("GroupBoxLayout::Initialize: Failed to Initialize GroupBox Layout. Unable to typecast Definition to GroupLayoutDefinition");
                return;
            }

            // A failed build only logs, so the sizing and margin steps below still run on an empty
            // box.
            BuildLayout(layout);

            // -1 means unset: a definition Width of 250 sets 250, while -1 keeps the current
            // Width, which by WPF default is NaN, meaning automatic sizing.
            Width           = Definition.Width != -1    ? Definition.Width      : Width;
            MinWidth        = Definition.MinWidth != -1 ? Definition.MinWidth   : MinWidth;
            SetMargin(layout);
            // Local mode orders Tab stops by TabIndex within this box only, apart from the rest of
            // the page.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);

            // Subscribed only when the definition cast succeeded; Dispose removes this handler
            // while Device is still set.
            Device.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

            // Set directly rather than through Enabled, so _Enabled stays false and no
            // PropertyChanged is raised here.
            IsEnabled = Definition.Enabled;
        }

        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (String.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("GroupBoxLayout::SetMargin: Failed to set Margin. No Margin definitions found");
                return;
            }

            double left          = 0.0,
                   top           = 0.0,
                   right         = 0.0,
                   bottom        = 0.0;

            // Margin is left, top, right, bottom. For "4,2,4,8" the margin becomes 4, 2, 4, 8.
            // Empty entries are dropped, so "5,,5,5" yields three parts and is rejected, and parts
            // beyond the fourth are ignored.
            string[] data = ctrlDefinition.Margin.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
            if (data.Count() < 4)
            {
                Logger.Debug("GroupBoxLayout::SetMargin: Failed to set Margin. Margin definition is invalid");
                return;
            }

            // Parts are parsed in order with the current culture's number format; the first
            // failure returns and leaves Margin unchanged.
            if (!Double.TryParse(data[0], out left))
            {
                Logger.Debug(string.Format("GroupBoxLayout::SetMargin: Failed to set Margin. Left margin data {0} is invalid", data[0]));
                return;
            }

            if (!Double.TryParse(data[1], out top))
            {
                Logger.Debug(string.Format("GroupBoxLayout::SetMargin: Failed to set Margin. Top margin data {0} is invalid", data[1]));
                return;
            }

            if (!Double.TryParse(data[2], out right))
            {
                Logger.Debug(string.Format("GroupBoxLayout::SetMargin: Failed to set Margin. Right margin data {0} is invalid", data[2]));
                return;
            }

            if (!Double.TryParse(data[3], out bottom))
            {
                Logger.Debug(string.Format("GroupBoxLayout::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", data[3]));
                return;
            }

            this.Margin = new Thickness(left, top, right, bottom);
        }

        /// <summary>
        /// Rebuilds the header as a new black TextBlock from the same label key, so it shows the
        /// string for the newly selected culture.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            if (Device == null || Device.ResourceProvider == null)
            {
                Logger.Error("GroupBoxLayout::ResourceProvider_LanguageChanged: Failed to Get Resource String. Device object is null");
            }

            // Only a non-empty label replaces the header; with no label the existing header is
            // kept.
            if (Definition != null && !String.IsNullOrEmpty(Definition.Label))
            {
                TextBlock textBlock = new TextBlock()
                {
                    Text            = Device.ResourceProvider.GetString(Definition.Label),
                    Foreground      = System.Windows.Media.Brushes.Black,
                };

                this.Header = textBlock;
            }
        }

        private void GroupBoxLayout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void BuildLayout(GroupLayoutDefinition layout)
        {
            if (layout == null)
            {
                Logger.Error("GroupBoxLayout::BuildLayout: Failed to build GroupBox Layout. Layout Definition is null");
                return;
            }
                
            if (layout.Children == null)
            {
                Logger.Error("GroupBoxLayout::BuildLayout: Failed to build GroupBox Layout. Children control definition is null ");
                return;
            }

            if (Device == null || Device.ControlFactory == null || Controller == null)
            {
                Logger.Error("GroupBoxLayout::BuildLayout: Failed to build GroupBox Layout. Device or ControlFactory or Controller object is null");
                return;
            }

            // The header is a TextBlock with an explicit black Foreground, so the label color does
            // not follow the group box's own foreground.
            if (!String.IsNullOrEmpty(layout.Label))
            {
                TextBlock textBlock = new TextBlock()
                {
                    Text            = Device.ResourceProvider.GetString(layout.Label),
                    Foreground      = System.Windows.Media.Brushes.Black,
                };

                this.Header = textBlock;
            }

            // A GroupBox holds one Content, so only the first child definition is used and later
            // ones are ignored; an empty list or a first child that is not a ControlDefinition
            // gives null and an error.
            ControlDefinition ctrlDefinition = layout.Children.FirstOrDefault() as ControlDefinition;
            if (ctrlDefinition == null)
            {
                Logger.Error("GroupBoxLayout::BuildLayout: Failed to build GroupBox Layout. Children control definition is null");
                return;
            }
            
            // The child gets the same Controller as this box, so both work against one widget
            // controller.
            IControl control = Device.ControlFactory.CreateControl(Controller, ctrlDefinition);
            if (control == null)
            {
                Logger.Error(string.Format("GroupBoxLayout::BuildLayout: Failed to build GroupBox Layout. Failed to create control for the definition {0} ", ctrlDefinition.Name));
                return;
            }

            // Stored as Content through IControl; Dispose reads it back the same way to dispose
            // it.
            Content = control;
        }

        public void Close()
        {
            if (Device == null)
            {
                Logger.Error("GroupBoxLayout::Close: Failed to Remove Control. Device object is null");
                return;
            }
        }

        public void OnCultureChanged(string culture)
        {
            
        }

    #endregion

    #region IDisposable Implementation

        /// <summary>
		/// Controlled clean-up
		/// </summary>
		public void Dispose()
		{
            Dispose( true );

            // suppress finalization since Dispose was called
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Clean-up; called by Dispose().
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> resources will be cleaned.</param>
        public virtual void Dispose( bool disposable )
        {
            // Dispose(false) does nothing; all clean-up is on the true path.
            if (disposable ==true)
            {
                DataContextChanged -= GroupBoxLayout_DataContextChanged;

                if (Content != null)
                {
                    // Content that is not an IControl is left undisposed, and nulling the local
                    // leaves Content itself still pointing at the disposed child.
                    IControl ctrl = Content as IControl;
                    if (ctrl != null)
                    {
                        ctrl.Dispose();
                        ctrl = null;
                    }
                }

                if (Device != null)
                {
                    // Unsubscribing before Device is cleared stops the resource provider from
                    // keeping a reference to this box.
                    Device.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    Device = null;
                }

                Header      = null;
                Controller  = null;
                Definition  = null;
            }
        }

    #endregion
    }
}
