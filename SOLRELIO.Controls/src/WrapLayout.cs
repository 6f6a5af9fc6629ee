/*
 * Builds a WrapPanel from a WrapLayoutDefinition configuration object. Initialize reads
 * orientation, alignment, width limits and margin from the definition, then asks the device's
 * control factory to create a control for each child definition and adds each one to the panel,
 * wrapped in a vertical ScrollViewer when the child asks to scroll. Definition, Device, Controller
 * and Logger are assigned from outside and must be set before Initialize, since Logger is called
 * on its failure paths. The Enabled and Visible setters marshal their UI changes to the dispatcher
 * thread and then raise PropertyChanged. Dispose disposes the created child controls, clears the
 * panel and detaches its event handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows.Controls;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    public class WrapLayout : WrapPanel, IControl
    {
        #region Variables
        /// <summary>
        /// Backing value for Enabled; the setter, not this field, pushes the value into IsEnabled
        /// and raises PropertyChanged.
        /// </summary>
        public bool _Enabled;
        public bool _Visible;
        /// <summary>
        /// Holds the listeners added through the explicit PropertyChanged accessors; it is
        /// protected so derived classes can raise the event too.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        #endregion

        #region Properties
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get; set; }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise it passes this panel as sender with
        /// the given property name.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            // Stores the value first, so the getter reflects it even before the UI thread has
            // applied IsEnabled.
            set
            {
                _Enabled = value;

                // WPF dependency properties may only be set on the thread that owns the object, so
                // a call from another thread runs the assignment synchronously through
                // Dispatcher.Invoke.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        IsEnabled = _Enabled;
                    }), new object[0]);
                }
                else
                {
                    IsEnabled = _Enabled;
                }

                OnPropertyChanged("Enabled");
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            // False maps to Collapsed rather than Hidden, so a hidden panel takes no space in its
            // parent's layout.
            set
            {
                _Visible = value;

                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }), new object[0]);
                }
                else
                {
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }

                OnPropertyChanged("Visible");
            }
        }
        #endregion


        #region Constructor
        /// <summary>
        /// Only hooks the two handlers here; Dispose(true) detaches the same two.
        /// </summary>
        public WrapLayout()
        {
            this.DataContextChanged += WrapLayout_DataContextChanged;
            this.SizeChanged += WrapLayout_SizeChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invoked when the controller calls the initialize method
        /// </summary>
        public void Initialize()
        {
            // Definition must be a WrapLayoutDefinition; a null or differently typed definition is
            // logged and the panel stays empty with its default settings.
            if (Definition == null)
            {
                Logger.Error("WrapLayout::Initialize: Failed to Initialize Wrap Layout. Definition is null");
                return;
            }

            WrapLayoutDefinition layoutDefinition = Definition as WrapLayoutDefinition;
            if (layoutDefinition == null)
            {
                Logger.Error("WrapLayout::Initialize: Failed to Initialize Wrap Layout. Unable to typecast Definition to WrapLayoutDefinition");
                return;
            }

            // Orientation, alignment and size are applied before the children are created, then
            // the margin, tab navigation and enabled state.
            SetOrientation(layoutDefinition);

            SetAlignments(layoutDefinition);

            // For Width and MinWidth, -1 means keep the current value: a Width of 300 sets 300,
            // while -1 leaves WPF's default of NaN (automatic). For MaxWidth the keep-current
            // value is 0, which leaves MaxWidth at its default of positive infinity.
            this.Width = layoutDefinition.Width != -1 ? layoutDefinition.Width : this.Width;
            this.MinWidth = layoutDefinition.MinWidth != -1 ? layoutDefinition.MinWidth : this.MinWidth;
            this.MaxWidth = layoutDefinition.MaxWidth != 0 ? layoutDefinition.MaxWidth : this.MaxWidth;

            this.BuildLayout(layoutDefinition);

            this.SetMargin(layoutDefinition);

            // Continue lets Tab move through each child in turn and then leave the panel for the
            // next element instead of cycling inside it.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);

            // Sets IsEnabled directly, so the Enabled property keeps its previous value and no
            // PropertyChanged event is raised here.
            IsEnabled = Definition.Enabled;
        }


        /// <summary>
        /// Sets the panel orientation
        /// </summary>
        /// <param name="wrapLayout">Definition for the wrap layout</param>
        private void SetOrientation(WrapLayoutDefinition wrapLayout)
        {
            // The match is exact and case-sensitive: only "Vertical" gives Vertical, and any other
            // value, including "vertical" or null, gives Horizontal.
            if (wrapLayout.Orientation == "Vertical")
            {
                this.Orientation = Orientation.Vertical;
            }
            else
            {
                this.Orientation = Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Sets the alignments
        /// </summary>
        /// <param name="layout">Definition for the panel layout</param>
        private void SetAlignments(WrapLayoutDefinition layout)
        {
            // Both alignment strings must be non-null because ToLower is called on them. Vertical
            // values other than "center" and "bottom" leave the panel's current VerticalAlignment
            // unchanged.
            if (layout.VerticalAlignment.ToLower() == "center")
            {
                this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if (layout.VerticalAlignment.ToLower() == "bottom")
            {
                this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            }

            // Any horizontal value other than "right" or "left" falls back to Center.
            if (layout.HorizontalAlignment.ToLower() == "right")
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else if (layout.HorizontalAlignment.ToLower() == "left")
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Sets the margins
        /// </summary>
        /// <param name="ctrlDefinition">Definition for the panel layout</param>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            // Margin is expected as "left,top,right,bottom": "5,10,5,0" becomes Thickness(5, 10,
            // 5, 0). An empty, short or unparsable value is only logged at debug level and the
            // current Margin is kept.
            if (String.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. No Margin definitions found");
                return;
            }

            double marginLeft, marginTop, marginRight, marginBottom = 0;

            // Empty entries are dropped, so "5,,10,5,0" still yields four values 5, 10, 5, 0;
            // entries beyond the fourth are ignored.
            string[] margins = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (margins.Count() < 4)
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. Margin definition is invalid");
                return;
            }

            // Each value is parsed with the current culture's number format; the first value that
            // fails stops the method before anything is applied.
            if (!Double.TryParse(margins[0], out marginLeft))
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. Left margin data " + margins[0] + " is invalid");
                return;
            }

            if (!Double.TryParse(margins[1], out marginTop))
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. Top margin data " + margins[1] + " is invalid");
                return;
            }

            if (!Double.TryParse(margins[2], out marginRight))
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. Right margin data " + margins[2] + " is invalid");
                return;
            }

            if (!Double.TryParse(margins[3], out marginBottom))
            {
                Logger.Debug("WrapLayout::SetMargin: Failed to set Margin. Bottom margin data " + margins[3] + " is invalid");
                return;
            }

            this.Margin = new Thickness(marginLeft, marginTop, marginRight, marginBottom);
        }

        /// <summary>
        /// Invoked when the data context has changed
        /// </summary>
        private void WrapLayout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Builds the layout
        /// </summary>
        /// <param name="layout">Layout definition used to build the layout</param>
        private void BuildLayout(LayoutDefinition layout)
        {
            // Takes the base LayoutDefinition so only Children is needed here; a null definition,
            // a null Children collection or a missing Device is logged and no child is added.
            if (layout == null)
            {
                Logger.Error("WrapLayout::BuildLayout: Failed to build Wrap Layout. Layout Definition is null");
                return;
            }

            if (layout.Children == null)
            {
                Logger.Error("WrapLayout::BuildLayout: Failed to build Wrap Layout. Children control definition is null ");
                return;
            }

            if (Device == null)
            {
                Logger.Error("WrapLayout::BuildLayout: Failed to build Wrap Layout. Device object is null");
                return;
            }

            //Traverse through all its children
            foreach (IConfigurationElement controlDefinition in layout.Children)
            {
                // A direct cast, so an element that is not a ControlDefinition throws
                // InvalidCastException, while a null element is logged and ends the loop, keeping
                // the children already added.
                ControlDefinition child = (ControlDefinition)controlDefinition;
                if (child == null)
                {
                    Logger.Error("WrapLayout::BuildLayout: Failed to build Wrap Layout. Children control definition is null");
                    return;
                }
                AddControl(child);

                // The WaveOptionSet control is added first, then each of its own child definitions
                // is added to this same panel as a sibling. A Height other than -1 on the set also
                // fixes this panel's Height.
                if (child.TypeOf == "WaveOptionSet" && child.Children.Count > 0)
                {
                    WaveOptionSetDefinition waveOptionSetDefinition = child as WaveOptionSetDefinition;
                    if (waveOptionSetDefinition != null)
                    {
                        if (waveOptionSetDefinition.Height != -1)
                        {
                            Height = waveOptionSetDefinition.Height;
                        }
                    }
                    foreach (IConfigurationElement definition in child.Children)
                    {
                        ControlDefinition childControl = (ControlDefinition)definition;
                        AddControl(childControl);
                    }
                }
            }
        }

        /// <summary>
        /// Adds new control
        /// </summary>
        /// <param name="controlDefinition">Control definition to be added</param>
        private void AddControl(ControlDefinition controlDefinition)
        {
            // Device, its ControlFactory and Controller are all needed to create a control; if any
            // is missing the child is skipped with an error, and the loop in BuildLayout
            // continues.
            if (Device == null ||
                Device.ControlFactory == null ||
                Controller == null)
            {
                Logger.Error(String.Format("WrapLayout::AddControl: Failed to create control for the definition {0}. Device or ControlFactory or Controller object is null", controlDefinition.Name));
                return;
            }

            IControl child = Device.ControlFactory.CreateControl(Controller, controlDefinition);
            if (child == null)
            {
                Logger.Error(String.Format("WrapLayout::AddControl: Failed to create control for the definition {0} ", controlDefinition.Name));
                return;
            }

            // A scrolling child becomes the Content of a new ScrollViewer whose vertical bar is
            // always shown; CanContentScroll lets content that implements IScrollInfo scroll by
            // item instead of by pixel.
            if (controlDefinition.Scroll)
            {
                ScrollViewer scroll = new ScrollViewer();
                scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                scroll.CanContentScroll = true;
                scroll.Content = child;
                Children.Add(scroll);

            }
            else
            {
                this.Children.Add(child as UIElement);
            }

        }

        /// <summary>
        /// Triggerd when the Wrap layout size changes
        /// </summary>
        private void WrapLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.IsEmpty == false)
            {
                double height = this.ActualHeight;
            }
        }

        /// <summary>
        /// Closes the control.
        /// </summary>
        public void Close()
        {
            if (Device == null)
            {
                Logger.Error("WrapLayout::Close: Failed to Remove Control. Device object is null");
                return;
            }
        }


        /// <summary>
        /// Invokes when the culture has changed
        /// </summary>
        /// <param name="culture">Culture code</param>
        public void OnCultureChanged(string culture)
        {
        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Standard dispose pattern; the finalizer call is suppressed because Dispose(true) has
            // already released the children.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes each child that is an IControl, and for the ScrollViewer wrappers created in
        /// AddControl disposes their Content instead. Other elements are not disposed but are
        /// removed by Clear.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this.Children != null)
                {
                    foreach (UIElement child in this.Children)
                    {
                        if (child != null)
                        {
                            IControl control = null;
                            if (child is IControl)
                            {
                                control = child as IControl;
                            }
                            else if (child is ScrollViewer)
                            {
                                ScrollViewer scrollView = child as ScrollViewer;
                                if (scrollView != null)
                                {
                                    control = scrollView.Content as IControl;
                                }
                            }
                            if (control != null)
                            {
                                control.Dispose();
                                control = null;
                            }
                        }
                    }
                    // Cleared only after the loop, because changing the collection during the
                    // foreach would throw.
                    this.Children.Clear();
                }

                this.DataContextChanged -= WrapLayout_DataContextChanged;
                this.SizeChanged -= WrapLayout_SizeChanged;

                // Once Device is null, a later BuildLayout call is logged and adds nothing.
                if (Device != null)
                {
                    Device = null;
                }

            }
        }



        #endregion
    }
}
