/*
 * Builds a WPF stack panel from a StackLayoutDefinition and fills it with child controls that the
 * device's control factory creates. A caller sets Definition, Device, Controller and Logger first,
 * then calls Initialize. Initialize applies orientation, alignment, size, children and margin in
 * that order. Each child definition goes through AddControl, which wraps the new control in a
 * ScrollViewer when the definition asks to scroll; the options of a WaveOptionSet are added as
 * further siblings in the same panel. Enabled and Visible push their change onto the UI thread and
 * raise PropertyChanged. Dispose disposes every IControl found directly in Children or inside a
 * ScrollViewer, then clears the children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;

using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Acts both as an IControl that a parent can dispose and as a host whose own children are
    /// IControls.
    /// </summary>
    public class StackLayout : StackPanel, IControl, IDisposable
    {
        #region Public Properties

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IClientDevice Device { get; set; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// Backing value for Enabled. It starts false, and Initialize writes IsEnabled directly
        /// without touching it, so after Initialize it can differ from the panel's actual
        /// IsEnabled.
        /// </summary>
        public bool _Enabled = false;
        public bool Enabled {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;

                // Dispatcher.Invoke is synchronous, so a setter called off the UI thread blocks
                // until IsEnabled has been applied there. PropertyChanged is then raised on the
                // caller's thread, not on the UI thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(() => { IsEnabled = _Enabled; });

                }
                else
                {
                    IsEnabled = _Enabled;
                }

                OnPropertyChanged("Enabled");
            }

        }

        /// <summary>
        /// Backing value for Visible. Like _Enabled it starts false even though the panel is
        /// visible by default, and nothing in Initialize updates it.
        /// </summary>
        public bool _Visible = false;
        public bool Visible {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;

                if (!this.Dispatcher.CheckAccess())
                {
                    // False maps to Collapsed rather than Hidden, so a hidden layout also gives up
                    // its space in its parent.
                    this.Dispatcher.Invoke(() => { Visibility = (value) ? Visibility.Visible : Visibility.Collapsed; });

                }
                else
                {
                    Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
                }

                OnPropertyChanged("Visible");
            }
        }

        #endregion Public Properties 

        #region Protected Variables

        /// <summary>
        /// Holds the PropertyChanged subscribers behind the explicit add and remove accessors;
        /// derived classes raise the event through OnPropertyChanged.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        #endregion Protected Variables

        #region Public- Contructor

        public StackLayout()
        {
            this.SizeChanged += StackLayout_SizeChanged;
            ScrollViewer s = new ScrollViewer();
            s.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            s.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        #endregion Public- Contructor

        #region Public- Events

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

        #endregion Public- Events

        #region Protected- OnPropertyChanged

        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// subscribed.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion Protected- OnPropertyChanged

        #region Private- Area Size Changed 

        private void StackLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.NewSize.IsEmpty)
            {
                double height = ActualHeight;
            }
        }
        #endregion Private- Area Size Changed

        #region Public- Initialize

        /// <summary>
        /// Requires Definition to be a StackLayoutDefinition and Logger to be set. On a missing or
        /// wrong-typed definition it logs and returns, leaving the panel untouched. Sizes are set
        /// before BuildLayout runs, so a WaveOptionSet child with its own height overwrites the
        /// layout's Height.
        /// </summary>
        public void Initialize()
        {
            if (this.Definition == null)
            {
                this.Logger.Error("StackLayout::Initialize: Failed to Initialize Stack Layout. Definition is null", LogType.FileAndConsole);
                return;
            }
            StackLayoutDefinition layout = this.Definition as StackLayoutDefinition;
            if (layout == null)
            {
                this.Logger.Error("StackLayout::Initialize: Failed to Initialize Stack Layout. Unable to typecast Definition to StackLayoutDefinition", LogType.FileAndConsole);
                return;
            }
            SetOrientation(layout);
            SetAlignments(layout);
            // A value of -1 in the definition means keep the current value. For example, Height -1
            // with Width 300 leaves Height as it was (NaN, meaning auto, on a fresh panel) and
            // fixes Width at 300.
            Height = (layout.Height != -1 ? layout.Height : Height);
            MinWidth = (layout.MinWidth != -1) ? layout.MinWidth : MinWidth;
            Width = (layout.Width != -1) ? layout.Width : Width;
            BuildLayout(layout);
            SetMargin(layout);
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);

            // Writes IsEnabled directly rather than through Enabled, so _Enabled is not updated
            // and no PropertyChanged is raised here.
            IsEnabled = Definition.Enabled;
        }

        #endregion Public- Initialize

        #region Private- Set Alignments

        /// <summary>
        /// Matching is case-insensitive. For vertical alignment, "center" and "bottom" apply, and
        /// anything else, such as "Top", leaves the current VerticalAlignment (Stretch by default).
        /// For horizontal alignment, "right" and "left" apply, and any other value, including
        /// "stretch", becomes Center.
        /// </summary>
        private void SetAlignments(StackLayoutDefinition stackLayout)
        {
            if (stackLayout.VerticalAlignment.ToLower() == "center")
            {
                this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else if (stackLayout.VerticalAlignment.ToLower() == "bottom")
            {
                this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            }
            if (stackLayout.HorizontalAlignment.ToLower() == "right")
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else if (stackLayout.HorizontalAlignment.ToLower() == "left")
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
        }

        #endregion Private- Set Alignments

        #region Private- Set Orientation

        /// <summary>
        /// Unlike the alignments, this comparison is case-sensitive. Only exactly "Horizontal"
        /// gives a horizontal stack; "horizontal" or any other value gives Vertical.
        /// </summary>
        private void SetOrientation(StackLayoutDefinition layout)
        {
            if (layout.Orientation == "Horizontal")
            {
                this.Orientation = Orientation.Horizontal;
            }
            else
            {
                this.Orientation = Orientation.Vertical;
            }
        }

        #endregion Private- Set Orientation

        #region Private- Set Margin

        /// <summary>
        /// Expects "left,top,right,bottom" separated by commas, so "10,5,10,0" becomes
        /// Thickness(10,5,10,0). The first part that fails to parse aborts the method, so the
        /// margin is either fully set or left as it was.
        /// </summary>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                this.Logger.Debug("StackLayout::SetMargin: Failed to set Margin. No Margin definitions found", LogType.FileAndConsole);
                return;
            }
            double lMargin, tMargin, rMargin, bMargin = 0;
            // Empty entries are dropped before counting, so "10,,5,10,0" still yields four values.
            // Entries beyond the fourth are ignored.
            string[] splitMargin = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (splitMargin.Count() < 4)
            {
                this.Logger.Debug("StackLayout::SetMargin: Failed to set Margin. Margin definition is invalid", LogType.FileAndConsole);
                return;
            }
            // double.TryParse reads each part using the current culture's number format.
            if (!double.TryParse(splitMargin[0], out lMargin))
            {
                this.Logger.Debug(string.Format("StackLayout::SetMargin: Failed to set Margin. Left margin data {0} is invalid", splitMargin[0]), LogType.FileAndConsole);
                return;
            }
            if (!double.TryParse(splitMargin[1], out tMargin))
            {
                this.Logger.Debug(string.Format("StackLayout::SetMargin: Failed to set Margin. Top margin data {0} is invalid", splitMargin[1]), LogType.FileAndConsole);
                return;
            }
            if (!double.TryParse(splitMargin[2], out rMargin))
            {
                this.Logger.Debug(string.Format("StackLayout::SetMargin: Failed to set Margin. Right margin data {0} is invalid", splitMargin[2]), LogType.FileAndConsole);
                return;
            }

            if (!double.TryParse(splitMargin[3], out bMargin))
            {
                this.Logger.Debug(string.Format("StackLayout::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", splitMargin[3]), LogType.FileAndConsole);
                return;
            }

            this.Margin = new System.Windows.Thickness(lMargin, tMargin, rMargin, bMargin);
        }

        #endregion Private- Set Margin

        #region Private- Add Layout

        /// <summary>
        /// Needs Device to be set; Controller and Device.ControlFactory are checked later, per
        /// child, in AddControl. Children are added in definition order. A null entry stops the
        /// loop, keeping the controls already added and skipping the rest.
        /// </summary>
        private void BuildLayout(LayoutDefinition layout)
        {
            if (layout == null)
            {
                this.Logger.Error("StackLayout::BuildLayout: Failed to build Stack Layout. Layout Definition is null", LogType.FileAndConsole);
                return;
            }
            if (layout.Children == null)
            {
                this.Logger.Error("StackLayout::BuildLayout: Failed to build Stack Layout. Children control definition is null ", LogType.FileAndConsole);
                return;
            }

            if (this.Device == null)
            {
                this.Logger.Error("StackLayout::BuildLayout: Failed to build Stack Layout. Device object is null", LogType.FileAndConsole);
                return;
            }
            foreach (ControlDefinition child in layout.Children)
            {
                if (child == null)
                {
                    this.Logger.Error("StackLayout::BuildLayout: Failed to build Stack Layout. Children control definition is null", LogType.FileAndConsole);
                    return;
                }
                AddControl(child);

                // A WaveOptionSet with options is flattened. The set's own control is added first,
                // then each option is added as a sibling directly in this panel, not inside the
                // set's control. If several sets give a height, the last one processed sets the
                // panel's Height.
                if (child.TypeOf == "WaveOptionSet" && child.Children.Count > 0)
                {
                    WaveOptionSetDefinition waveOptionSet = child as WaveOptionSetDefinition;
                    if (waveOptionSet != null && waveOptionSet.Height != -1)
                    {
                        Height = waveOptionSet.Height;
                    }
                    foreach (ControlDefinition option in child.Children)
                    {
                        AddControl(option);
                    }
                }
            }
        }
        #endregion Private- Add Layout

        #region Public-  Add Control

        /// <summary>
        /// Public, so further controls can be appended after Initialize. If Device, ControlFactory
        /// or Controller is missing, or the factory returns null, it logs and adds nothing.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
            if (this.Device == null || this.Device.ControlFactory == null || Controller == null)
            {
                this.Logger.Error(string.Format("StackLayout::AddControl: Failed to create control for the definition {0}. Device or ControlFactory or Controller object is null", controlDefinition.Name), LogType.FileAndConsole);
                return;
            }
            IControl control = this.Device.ControlFactory.CreateControl(Controller, controlDefinition);
            if (control == null)
            {
                this.Logger.Error(string.Format("StackLayout::AddControl: Failed to create control for the definition {0} ", controlDefinition.Name), LogType.FileAndConsole);
                return;
            }

            // A scrolling child sits inside a new ScrollViewer with an always-visible vertical
            // bar. CanContentScroll lets content that implements IScrollInfo scroll by items
            // instead of pixels. Dispose looks inside such viewers to find the control.
            if (controlDefinition.Scroll == true)
            {
                ScrollViewer scrollviwer = new ScrollViewer();
                scrollviwer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                scrollviwer.CanContentScroll = true;
                scrollviwer.Content = control;
                this.Children.Add(scrollviwer);
            }
            else
            {
                this.Children.Add(control as UIElement);
            }
        }

        #endregion Public-  Add Control

        #region Public- Close

        public void Close()
        {
            if (this.Device == null)
            {
                this.Logger.Error("StackLayout::Close: Failed to Remove Control. Device object is null", LogType.FileAndConsole);
                return;
            }
        }
        #endregion Public- Close

        #region Culture Changed- IControl

        public void OnCultureChanged(string culture)
        {
        }

        #endregion Culture Changed- IControl

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Work is done only when called with true, as Dispose() does. Children are disposed first
        /// through IControl.Dispose, which lets nested layouts release their own children, before
        /// the collection is cleared. Logger is not cleared.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                SizeChanged -= StackLayout_SizeChanged;
                if (Children != null)
                {
                    foreach (UIElement element in Children)
                    {
                        if (element != null)
                        {
                            IControl iReference = null;
                            // Finds only direct IControl children and IControl content of a
                            // ScrollViewer, the two shapes AddControl produces; any other element
                            // is simply removed by Children.Clear.
                            if (element is IControl)
                            {
                                iReference = element as IControl;
                            }
                            else if (element is ScrollViewer)
                            {
                                ScrollViewer scrollViwer = element as ScrollViewer;
                                if (scrollViwer != null)
                                {
                                    iReference = scrollViwer.Content as IControl;
                                }
                            }
                            
                            if (iReference != null)
                            {
                                iReference.Dispose();
                                iReference = null;
                            }

                        }
                    }

                    // Clearing changes the visual tree, so it runs on the UI thread, and Invoke
                    // waits until it has finished.
                    if (Dispatcher.CheckAccess())
                    { Children.Clear(); }
                    else
                    { Dispatcher.Invoke(() => { Children.Clear(); }); } 
                }

                if (Device != null)
                {
                    Device = null;
                }
                // After these references are dropped, Initialize and AddControl only log errors,
                // because their null checks fail.
                Controller = null;
                Definition = null;
            }
        }

        #endregion Dispose
    }
}
