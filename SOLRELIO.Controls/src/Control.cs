/*
 * Base user control for device controls. It keeps the control's definition, controller, device and
 * logger, and mirrors Enabled and Visible onto the WPF IsEnabled and Visibility properties on the
 * dispatcher thread. Initialize subscribes OnCultureChanged to the device's
 * ResourceProvider.LanguageChanged event and Dispose unsubscribes it, so Device must be set before
 * Initialize. ApplyControlState is the hook derived controls override; it runs on every Loaded
 * event and, for LabelControl instances, whenever the ControlType dependency property changes.
 * OnPropertyChanged raises PropertyChanged for bindings.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class Control : UserControl, IControl, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Control Dependancy Property

        /// <summary>
        /// Registered with Wave as its default; the callback fires only when the value actually
        /// changes, not for the default itself.
        /// </summary>
        public static readonly DependencyProperty ControlTypeProperty =
            DependencyProperty.Register("ControlType", typeof(ControlStyle), typeof(Control),
                new UIPropertyMetadata(ControlStyle.Wave, ControlStyleChangedCallback));


        public ControlStyle ControlType
        {
            set
            {
                SetValue(ControlTypeProperty, value);
            }
            get
            {
                return (ControlStyle)GetValue(ControlTypeProperty);
            }
        }

        #endregion

        #region Protected Member Variables

        /// <summary>
        /// Backing field for Logger, readable by derived controls.
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// Backing field for Enabled; writing it directly skips the IsEnabled update.
        /// </summary>
        public bool _Enabled;

        public bool _Visible;

        #endregion

        #region *** CONTRUCTORS ***

        public Control()
        {
            // Loaded can fire more than once, for example after the control is removed from the
            // tree and added again, so ApplyControlState must tolerate repeated calls.
            this.Loaded += new RoutedEventHandler(OnControlLoaded);
        }

        #endregion

        #region *** IDispose Interface ***

        public void Dispose()
        {
            // Cleanup always runs on the dispatcher thread; callers on other threads block in
            // Invoke until it finishes.
            if (Dispatcher.CheckAccess())
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                return;
            }

            this.Dispatcher.Invoke((Action)(() => { Dispose(true); GC.SuppressFinalize(this); }));
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                this.Loaded -= new RoutedEventHandler(OnControlLoaded);
                // Device is cleared only inside this branch, so a Device without a
                // ResourceProvider stays referenced after disposal.
                if (Device != null && Device.ResourceProvider != null)
                {
                    Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(OnCultureChanged);
                    Device = null;
                }

                Definition = null;
                Controller = null;
            }
        }
        #endregion

        #region *** ROUTED EVENT HANDLERS ***

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            ApplyControlState();
        }

        #endregion

        #region IControl implementation

        /// <summary>
        /// Called when [language changed].
        /// </summary>
        /// <param name="culture">The Culture.</param>
        public virtual void OnCultureChanged(string culture)
        {

        }

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public IWidgetController Controller { get; set; }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public SOLRELIO.Device.IClientDevice Device { get; set; }

        public ILogger Logger
        {
            get { return _Log; }
            set { _Log = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Control"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public virtual bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;

                if (!Dispatcher.CheckAccess())
                {
                    // Captures value rather than rereading _Enabled, so the UI gets exactly the
                    // value this call stored.
                    this.Dispatcher.Invoke((Action)(() => this.IsEnabled = value));

                    return;
                }

                this.IsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Control"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public virtual bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;

                if (!Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke((Action)(() => this.Visibility = value ? Visibility.Visible : Visibility.Collapsed));

                    return;
                }

                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the write status.
        /// </summary>
        /// <param name="result">The result.</param>
        public virtual void SetWriteStatus(SOLRELIO.Data.ItemResult result)
        {

        }

        /// <summary>
        /// Sets the write status.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        public virtual void SetWriteStatus(SOLRELIO.Common.StatusCode statusCode)
        {

        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public virtual void Initialize()
        {
            // Requires Device and its ResourceProvider to be set. Each call adds another
            // subscription, so calling it twice delivers OnCultureChanged twice per language
            // change.
            Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(OnCultureChanged);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public virtual void Close()
        {
        }

        #endregion

        #region Control Style

        public static void ControlStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only LabelControl instances react; for other Control subclasses a ControlType change
            // updates the property but does not reapply state.
            LabelControl control = d as LabelControl;
            if (control != null)
            {
                control.ApplyControlState();
            }
        }

        /// <summary>
        /// Empty by default; derived controls override it to apply ControlType and other visual
        /// state.
        /// </summary>
        protected virtual void ApplyControlState()
        {

        }

        #endregion

        /// <summary>
        /// Raises PropertyChanged with this control as sender; does nothing when nothing is
        /// subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }
}
