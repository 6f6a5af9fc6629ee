/*
 * Presents a group of child controls as an expandable tree view node whose header is a localized
 * label. Once Definition, Controller, Device and Logger are set, Initialize subscribes to language
 * changes and sets the header through ApplyLabels. It then adds one control per child definition,
 * made by the device's control factory, to Items. ApplyLabels runs again on each language change
 * or OnCultureChanged call. Dispose disposes the items, clears the list on the UI thread, detaches
 * the language handler and drops the references.
 */
#region Namespace
    using SOLRELIO.Client;
    using SOLRELIO.UI;

    using System;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Controls;

    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using SOLRELIO.Device;
    using SOLRELIO.Configuration;
    using SOLRELIO.Localization;

    using WinControl = System.Windows.Controls;
#endregion

namespace SOLRELIO.Controls
{
    public class GroupLayout : TreeViewItem, IControl
    {
    #region Properties

        
        public ILogger              Logger      { get; set; }
        public ControlDefinition    Definition  { get; set; }
        public IWidgetController    Controller  { get; set; }
        public IClientDevice        Device      { get; set; }

        /// <summary>
        /// Starts true, while _Visible starts false; neither default touches IsEnabled or
        /// Visibility until the setter runs.
        /// </summary>
        public bool _Enabled = true;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                // Marshalled to the dispatcher thread because WPF element properties must be set
                // there; the call blocks until applied.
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
                // False collapses the node, so sibling tree items close the gap.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.Invoke(new Action(() => this.Visibility = value ? Visibility.Visible : Visibility.Collapsed));
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged("Visible");
            }
        }

    #endregion

    #region Constructor

        public GroupLayout()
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

        protected void OnPropertyChanged( string info )
        {           
            PropertyChangedEventHandler changed = _PropertyChanged;
            if (changed != null)
                changed.Invoke( this, new PropertyChangedEventArgs( info ) );
        }

        public void Initialize()
        {
            // Device is checked first because both the language subscription and the child factory
            // go through it.
            if (Device == null)
            {
                Logger.Error("GroupLayout::Initialize: Failed to Initialize Group Layout. Device object is null");
                return;
            }

            // A definition without a Children list stops here, before anything is subscribed, so
            // the node gets no header.
            if (Definition == null || Definition.Children == null)
            {
                Logger.Error("GroupLayout::Initialize: Failed to Initialize Group Layout. Definition is null");
                return;
            }

            // Subscribing before ApplyLabels means the header is set now and again on every
            // language change until Dispose unsubscribes.
            Device.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            ApplyLabels();

            // The loop variable type casts each child to ControlDefinition; null entries are
            // logged and skipped, and the rest become nodes in definition order.
            foreach (ControlDefinition ctrlDefinition in Definition.Children)
            {
                if (ctrlDefinition == null)
                    Logger.Debug("GroupLayout::Initialize: Failed to Initialize Group Layout. Children control definition is null");
                else
                    AddControl(ctrlDefinition);
            }

            // Expanded after the children are added, so they show without a click.
            IsExpanded = true;

            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);

            // Set directly, so _Enabled and PropertyChanged are not updated here.
            IsEnabled = Definition.Enabled;
        }

        private void ResourceProvider_LanguageChanged( string culture )
        {
            ApplyLabels();
        }

        private void AddControl(ControlDefinition controlDefinition)
        {
            // A failed check or factory call only logs and returns, so one bad child does not stop
            // the others from being added.
            if (Device == null || Device.ControlFactory == null || Controller == null)
            {
                Logger.Error(string.Format(
                    "GroupLayout::AddControl: Failed to create control for the definition {0}. Device or ControlFactory or Controller object is null", controlDefinition.Name));
                return;
            }

            IControl    control = Device.ControlFactory.CreateControl(Controller, controlDefinition);
            if (control == null)
            {
                Logger.Error(string.Format("GroupLayout::AddControl: Failed to create control for the definition {0} ", controlDefinition.Name));
                return;
            }

            // Items of a TreeViewItem appear as child nodes; Dispose later walks this same list as
            // IControl.
            Items.Add( control );   // Visual Children
        }

        private void ApplyLabels()
        {
            if (Device == null || Device.ResourceProvider == null)
            {
                Logger.Error("GroupLayout::ApplyLabels: Failed to Get Resource String. Device object is null");
                return;
            }

            if (Definition == null)
            {
                Logger.Error("GroupLayout::ApplyLabels: Failed to Get Resource String. Definition is null");
                return;
            }
           
            // Label is used as a resource key, and the returned string becomes the header as plain
            // text rather than a TextBlock.
            Header = Device.ResourceProvider.GetString( Definition.Label );
        }

        public void Close()
        {
            if (Device == null)
            {
                Logger.Error( "GroupLayout::Close: Failed to Remove Control. Device object is null" );
                return;
            }
        }

        public void OnCultureChanged(string culture)
        {
            // Has the same effect as a language change event: the header is reloaded from the
            // current resources.
            ApplyLabels();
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
        public virtual void Dispose(bool disposable)
        {
            if (disposable ==true)
            {
                if (Items != null)
                {
                    // Each item is taken as IControl, the type AddControl adds.
                    foreach (IControl control in Items)
                    {
                        if (control != null)
                            control.Dispose();
                    }

                    // Items belongs to the UI thread, so clearing it from another thread is
                    // marshalled; the disposal loop above is not.
                    if (Dispatcher.CheckAccess())
                        Items.Clear();
                    else
                        Dispatcher.Invoke(new Action(() => Items.Clear()));
                }

                if (Device != null)
                {
                    // Unsubscribed while Device is still set; after this, ApplyLabels would find
                    // no Device and only log.
                    Device.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    Device = null;
                }

                Controller  = null;
                Definition  = null;
            }
        }

    #endregion
    }
}
