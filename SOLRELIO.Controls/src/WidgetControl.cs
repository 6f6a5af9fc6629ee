namespace SOLRELIO.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    using SOLRELIO;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Device;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    ///     Represents a widget which is a container for data items and actions; used to create a functional area layout in a
    ///     view.
    /// </summary>
    public class WidgetControl : System.Windows.Controls.UserControl, IWidget, IDisposable
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WidgetControl" /> class.
        /// </summary>
        public WidgetControl()
        {
        }

        #endregion

        #region events

        /// <summary>
        /// To notify for the SelectionChanged properties.
        /// </summary>
        public event System.Windows.Controls.SelectionChangedEventHandler SelectionChanged;
        #endregion

        #region fields

        private bool _Closed;

        /// <summary>
        ///     Handlers attached to <see cref="PropertyChanged" />.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether the <see cref="IWidget" /> has unsaved changes.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the widget is dirty; otherwise, <c>false</c>.
        /// </value>
        public bool IsDirty
        {
            get { return Controller.IsDirty; }
        }

        /// <summary>
        ///     Gets or sets a list of widgets in this widget. This is used to support nested widgets.
        /// </summary>
        /// <value>
        ///     The widgets.
        /// </value>
        public UIWidgetCollection Widgets { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [enable close widget].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [enable close widget]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool EnableCloseWidget{get;set;}
        #endregion

        #region Events

        /// <summary>
        ///     Occurs when one of the children widgets becomes dirty or is no longer dirty.
        /// </summary>
        public event WidgetHotStateChangeDelegate WidgetHotStateChanged;

        #endregion

        public ILogger Logger
        {
            get;
            set;
        }
        #region IWidget Members

        #region IWidget Members

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }


        /// <summary>
        ///     Called when [property changed].
        /// </summary>
        /// <param name="info">The info.</param>
        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion IWidget Members

        public SOLRELIO.Common.ControlDefinition Definition { get; set; }

        /// <summary>
        ///     Gets or sets the widget controller.
        /// </summary>
        /// <value>
        ///     The controller.
        /// </value>
        public IWidgetController Controller { get; set; }

        /// <summary>
        ///     Gets or sets the device.
        /// </summary>
        /// <value>
        ///     The device.
        /// </value>
        public IClientDevice Device { get; set; }

        public bool _Enabled;

        /// <summary>
        ///     Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;

                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(delegate { IsEnabled = _Enabled; }));
                    return;
                }

                IsEnabled = _Enabled;

                
            }
        }

        public bool _Visible;


        /// <summary>
        ///     Gets a value indicating whether this instance is shown.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is shown; otherwise, <c>false</c>.
        /// </value>
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;

                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(delegate { this.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed; }));
                    return;
                }

                this.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
                
            }
        }

        /// <summary>
        ///     Gets or sets the Widget Name property.
        ///     This property is used to locate this widget for hiding and showing purposes.
        ///     It can also be used to de-deuplicate widgets - only widgets that must be exclusive on a view should 
        ///     use this property.
        /// </summary>
        /// <value>
        ///     The Widget Name.
        /// </value>
        public string WidgetName { get; set; }

        /// <summary>
        ///     Creates the device widget.
        /// </summary>
        /// <returns></returns>
        protected virtual IWidgetController CreateDeviceWidget()
        {
            if (Device == null)
            {
                return null;
            }

            return new WidgetController(Device, Device.Logger);
        }

        /// <summary>
        ///     Creates the widget controller and connects it to this widget.
        /// </summary>
        public virtual void Initialize()
        {
            Controller = CreateDeviceWidget();
            if (Controller != null)
            {
                Controller.WidgetHotStateChanged += OnWidgetHotStateChanged;
            }

            if (Controller != null && Device != null)
            {
                Controller.Definition = (this.Definition as WidgetDefinition);
                Controller.IsSubscribable = (this.Definition as WidgetDefinition).CanSubscribe;
                Controller.Device = Device;
                Controller.Widget = this;
            }
        }
        /// <summary>
        ///     Called when [hot state changed].
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="ev">The <see cref="EventArgs" /> instance containing the event data.</param>
        void OnWidgetHotStateChanged(object source, EventArgs ev)
        {
            if (WidgetHotStateChanged != null)
            {
                WidgetHotStateChanged();
            }
        }

        /// <summary>
        ///     Activates the widget controller.
        /// </summary>
        public virtual void ActivateWidget()
        {
            _Closed = false;
            if (Controller != null)
            {
                Controller.Activate();
            }
        }

       
        public virtual void DeactivateWidget()
        {
            if (Controller != null)
            {
                Controller.Deactivate();
            }
        }
        
        #region IWidget Members

        /// <summary>
        ///     Requests the widget to revert any changes it contains, reverting to the last confirmed state.
        /// </summary>
        public void CancelChanges()
        {
            if (Controller != null)
            {
                Controller.CancelChanges();
            }
        }

        /// <summary>
        ///     Called when [culture changed].
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void OnCultureChanged(string culture)
        {
        }

        #endregion

        /// <summary>
        ///     Method for firing the WidgetHotStateChanged event.
        /// </summary>
        public void OnWidgetHotStateChanged()
        {
            if (WidgetHotStateChanged != null)
            {
                WidgetHotStateChanged();
            }
        }

        /// <summary>
        ///     Closes this instance.
        /// </summary>
        public virtual void Close()
        {
            if (_Closed)
            {
                return;
            }

            if (Device != null)
            {
                Device.RemoveWidget(Controller);
            }

            if (Controller != null)
            {
                Controller.Close();
            }

            _Closed = true;
        }

        public override string ToString()
        {
            string result = string.Empty;
            if ((object)Definition != null && Definition.Name != null)
            {
                result += Definition.Name;
            }
            return result;
        }

        /// <summary>
        /// Sets the header label.
        /// </summary>
        /// <param name="str">The STR.</param>
        public void SetHeaderLabel(string str)
        {
            
        }

        /// <summary>
        /// Sets the state of the enable.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        public virtual void SetEnableState(bool state)
        {
            
        }

        /// <summary>
        /// Clears the hot items.
        /// </summary>
        public void ClearHotItems()
        {
            
        }

        /// <summary>
        /// Removes the specified widget name.
        /// </summary>
        /// <param name="widgetName">Name of the widget.</param>
        public void Remove(string widgetName)
        {
            
        }

        /// <summary>
        /// Removes all.
        /// </summary>
        public void RemoveAll()
        {
            
        }

        #endregion

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(isDisposable: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="isDisposable">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (Device != null)
            {
                Device = null;
            }

            if (Controller != null)
            {
                Controller.WidgetHotStateChanged -= OnWidgetHotStateChanged;
                Controller.Dispose();
                Controller = null;
            }

            Definition = null;
        }
    }
}
