/*
 * Builds one WPF tab from a TabItemDefinition. The first control of its "Header" element becomes
 * the tab header, and the first control of its "Body" element becomes the tab content; the
 * device's control factory creates both. Initialize needs Definition, Device, Controller and
 * Logger set first, and also applies MaxWidth, margin, enabled state and visibility from the
 * definition. Enabled and Visible push their changes to the UI thread and raise PropertyChanged.
 * Dispose disposes the header and content when they are IControls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;

using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    public class TabItemControl : TabItem, IControl, IDisposable
    {
        #region Public Properties

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IClientDevice Device { get; set; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// Backing value for Enabled. Initialize writes IsEnabled directly, so this can differ from
        /// the tab's real state.
        /// </summary>
        public bool _Enabled = false;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;

                // A call from another thread waits in Invoke until the UI thread has applied the
                // change.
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
        /// Backing value for Visible. Initialize sets Visibility from the definition without
        /// touching this field, so it can read false for a visible tab.
        /// </summary>
        public bool _Visible = false;
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;

                if (!this.Dispatcher.CheckAccess())
                {
                    // False collapses the tab, so its header takes no space in the strip.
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
        /// Subscriber list behind the explicit PropertyChanged accessors.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        #endregion Protected Variables

        #region Public- Contructor

        public TabItemControl()
        {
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
        /// Raises PropertyChanged only when at least one handler is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion Protected- OnPropertyChanged

        #region Public- Initialize

        /// <summary>
        /// Being virtual, it can be overridden by a derived tab. It requires a TabItemDefinition;
        /// otherwise it logs and returns. Unlike the other layouts it also applies
        /// Definition.Visible, writing Visibility directly, so the Visible property is not updated
        /// and no event is raised.
        /// </summary>
        public virtual void Initialize()
        {
            if (this.Definition == null)
            {
                this.Logger.Error("TabItemControl::Initialize: Failed to Initialize TabItemControl. Definition is null", LogType.FileAndConsole);
                return;
            }
            TabItemDefinition layout = this.Definition as TabItemDefinition;
            if (layout == null)
            {
                this.Logger.Error("TabItemControl::Initialize: Failed to Initialize TabItemControl. Unable to typecast Definition to TabItemDefinition", LogType.FileAndConsole);
                return;
            }
            // Only a value greater than 0 applies; 0 or -1 keeps the current MaxWidth.
            MaxWidth = Definition.MaxWidth > 0 ? Definition.MaxWidth : MaxWidth;
            BuildLayout(layout);
            SetMargin(layout);

            IsEnabled = Definition.Enabled;
            Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion Public- Initialize

        #region Private- Set Margin

        /// <summary>
        /// Four comma-separated numbers in the order left, top, right, bottom. Any missing or
        /// unparsable part leaves Margin unchanged.
        /// </summary>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                this.Logger.Debug("TabItemControl::SetMargin: Failed to set Margin. No Margin definitions found", LogType.FileAndConsole);
                return;
            }
            double lMargin, tMargin, rMargin, bMargin = 0;
            string[] splitMargin = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (splitMargin.Count() < 4)
            {
                this.Logger.Debug("TabItemControl::SetMargin: Failed to set Margin. Margin definition is invalid", LogType.FileAndConsole);
                return;
            }
            if (!double.TryParse(splitMargin[0], out lMargin))
            {
                this.Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Left margin data {0} is invalid", splitMargin[0]), LogType.FileAndConsole);
                return;
            }
            if (!double.TryParse(splitMargin[1], out tMargin))
            {
                this.Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Top margin data {0} is invalid", splitMargin[1]), LogType.FileAndConsole);
                return;
            }
            if (!double.TryParse(splitMargin[2], out rMargin))
            {
                this.Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Right margin data {0} is invalid", splitMargin[2]), LogType.FileAndConsole);
                return;
            }

            if (!double.TryParse(splitMargin[3], out bMargin))
            {
                this.Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", splitMargin[3]), LogType.FileAndConsole);
                return;
            }
            this.Margin = new System.Windows.Thickness(lMargin, tMargin, rMargin, bMargin);
        }

        #endregion Private- Set Margin

        #region Private- Add Layout

        /// <summary>
        /// Header is built before Body. A missing or wrong-typed Header element returns early, so
        /// the body is then never built. Only the first child of each element is used, because each
        /// loop breaks after one pass; an element with no children leaves Header or Content
        /// unchanged. A null result from the factory is assigned as it is, clearing that slot.
        /// </summary>
        private void BuildLayout(TabItemDefinition layout)
        {
            if (layout == null)
            {
                this.Logger.Error("TabItemControl::BuildLayout: Failed to build TabItemControl. Layout Definition is null", LogType.FileAndConsole);
                return;
            }

            if (this.Device == null || this.Device.ControlFactory == null || Controller == null)
            {
                this.Logger.Error("TabItemControl::BuildLayout: Failed to build TabItemControl. Device or ControlFactory or Controller object is null", LogType.FileAndConsole);
                return;
            }

            // The element is looked up by name. If the result is not a TabHeaderDefinition, it is
            // treated the same as a missing element.
            TabHeaderDefinition header = layout.GetElement("Header") as TabHeaderDefinition;
            if(header == null)
            {
                this.Logger.Error("TabItemControl::BuildLayout: Failed to Get Element Header. Unable to typeCast Header to TabHeaderDefinition", LogType.FileAndConsole);
                return;
            }

            foreach (ControlDefinition child in header.Children)
            {
                this.Header = this.Device.ControlFactory.CreateControl(Controller, child);
                break;
            }

            TabBodyDefinition body = layout.GetElement("Body") as TabBodyDefinition;
            if (body == null)
            {
                this.Logger.Error("TabItemControl::BuildLayout: Failed to Get Element Body. Unable to typeCast Body to TabBodyDefinition", LogType.FileAndConsole);
                return;
            }

            foreach (ControlDefinition child in body.Children)
            {
                this.Content = this.Device.ControlFactory.CreateControl(Controller, child);
                break;
            }
        }
        #endregion Private- Add Layout

        #region Public- Close

        public void Close()
        {
            if (this.Device == null)
            {
                this.Logger.Error("TabItemControl::Close: Failed to Remove Control. Device object is null", LogType.FileAndConsole);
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
        /// Work is done only when called with true. Header and Content are disposed only when they
        /// are IControls; plain values such as a text header are left alone.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                IControl iReference = Header as IControl;
                if (iReference != null)
                {
                    iReference.Dispose();
                    iReference = null;
                }
                iReference = Content as IControl;
                if (iReference != null)
                {
                    iReference.Dispose();
                    iReference = null;
                }
                // Dropping these references makes a later Initialize stop at its null Definition
                // check.
                if (Device != null)
                {
                    Device = null;
                }
                Controller = null;
                Definition = null;
            }
        }

        #endregion Dispose

    }
}
