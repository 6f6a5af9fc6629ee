/*
 * Hosts the view of a method page as a single WPF content control. After Definition, Controller,
 * Device and Logger are set, Initialize requires a method page layout definition. It takes the
 * first child of its View as a layout definition and has the device's control factory create a
 * control for it, which becomes Content. The Enabled and Visible setters marshal to the UI thread
 * and raise PropertyChanged. Dispose disposes the hosted control and clears the references.
 */
#region Namespace
    using SOLRELIO.Client;
    using SOLRELIO.UI;

    using System;
    using System.Linq;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;

    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using SOLRELIO.Device;
    using SOLRELIO.Configuration;

    using WinControl = System.Windows.Controls;
#endregion

namespace SOLRELIO.Controls
{
    public class MethodPageLayout : ContentControl, IControl
    {
    #region Properties

        public ControlDefinition    Definition  { get; set; }
        public IWidgetController    Controller  { get; set; }
        public IClientDevice        Device      { get; set; }
        public ILogger              Logger      { get; set; }

        /// <summary>
        /// Starts false and changes only through Enabled; Initialize never sets IsEnabled, so the
        /// control keeps the WPF default until Enabled is written.
        /// </summary>
        public bool _Enabled;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                // WPF element properties must be set on the dispatcher thread; Invoke blocks until
                // the UI thread has applied the value.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.Invoke(new Action(() => this.IsEnabled = _Enabled));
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
                // False collapses the page, so it frees its layout slot.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.Invoke(new Action(() => this.Visibility = value ? Visibility.Visible : Visibility.Collapsed));
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged("Visible");
            }
        }

    #endregion

    #region Constructor

        public MethodPageLayout()
        {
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
            PropertyChangedEventHandler changed = _PropertyChanged;
            if (changed != null)
                changed.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public void Initialize()
        {
            if (Definition == null)
            {
                Logger.Error("MethodPageLayout::Initialize: Failed to Initialize MethodPage Layout. Definition is null");
                return;
            }

            // Only a MethodPageLayoutDefinition has the View that BuildLayout reads; any other
            // type stops with an error.
            MethodPageLayoutDefinition methodPageDefinition = Definition as MethodPageLayoutDefinition;
            if (methodPageDefinition == null)
            {
                Logger.Error("MethodPageLayout::Initialize: Failed to Initialize MethodPage Layout. Unable to typecast Definition to MethodPageDefinition");
                return;
            }

            BuildLayout(methodPageDefinition);
        }

        private void BuildLayout(MethodPageLayoutDefinition layout)
        {
            if (layout == null)
            {
                Logger.Error("MethodPageLayout::BuildLayout: Failed to build MethodPage Layout. Layout Definition is null");
                return;
            }

            // Children must be present even though only View.Children is used to build; a missing
            // list at any of the three levels stops the build.
            if (layout.Children == null || layout.View == null || layout.View.Children == null)
            {
                Logger.Error("MethodPageLayout::BuildLayout: Failed to build MethodPage Layout. Children control definition is null ");
                return;
            }

            // Only the first child of View is used, and it must be a LayoutDefinition; an empty
            // View or another type leaves the page empty.
            LayoutDefinition containerDefinition = layout.View.Children.FirstOrDefault() as LayoutDefinition;
            if (containerDefinition == null)
            {
                Logger.Error("MethodPageLayout::BuildLayout: Failed to build MethodPage Layout. Children control definition is null ");
                return;
            }

            // Dependencies are checked only after the definition has been validated, so definition
            // errors are reported first.
            if (Device == null || Device.ControlFactory == null || Controller == null)
            {
                Logger.Error("MethodPageLayout::BuildLayout: Failed to build MethodPage Layout. Device or ControlFactory or Controller object is null");
                return;
            }

            // The root control gets the same Controller, so whatever the factory builds beneath it
            // works against one widget controller.
            IControl control = Device.ControlFactory.CreateControl(Controller, containerDefinition);
            if (control == null)
            {
                Logger.Error(string.Format("MethodPageLayout::BuildLayout: Failed to build MethodPage Layout. Failed to create control for the definition {0} ", containerDefinition.Name));
                return;
            }

            // The page shows exactly one root control; any further layout is built by that
            // control.
            Content = control;
        }

        public void Close()
        {
            if (Device == null)
            {
                Logger.Error("MethodPageLayout::Close: Failed to Remove Control. Device object is null");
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
            Dispose(true);

            // suppress finalization since Dispose was called
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean-up; called by Dispose().
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> resources will be cleaned.</param>
        private void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                // Disposing the root control passes clean-up down through its own Dispose; Content
                // that is not an IControl is left alone.
                if (Content != null)
                {
                    IControl ctrl = Content as IControl;
                    if (ctrl != null)
                    {
                        ctrl.Dispose();
                        ctrl = null;
                    }
                }

                // No language handler is attached in this class, so Device can be cleared without
                // unsubscribing first.
                if (Device != null)
                {
                    Device = null;
                }

                Controller = null;
                Definition = null;
            }
        }

    #endregion
    }
}
