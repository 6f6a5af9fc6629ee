using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Base class for all application windows.
    /// </summary>
    public class WindowControl : Window, IDisposable
    {
        protected ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowControl"></see> class.
        /// Sets the Initial Layouts, Strings and Window Properties.
        /// Activates the Application whenever it is opened
        /// </summary>
        public WindowControl(IClientDevice device)
        {
            _Logger = device.Logger;
            Application currentApplication = Application.Current;
            if (currentApplication != null)
            {
                object applicationIcon = currentApplication.TryFindResource("ApplicationIcon");
                if (applicationIcon == null)
                {
                    _Logger.Error("WindowControl :: Application could not find Application Icon");
                }
                else
                {
                    Icon = applicationIcon as ImageSource;
                }
                if (currentApplication.Windows != null && currentApplication.Windows.Count > 0)
                {
                    WindowControl ownerWindow = currentApplication.Windows[0] as WindowControl;
                    if (ownerWindow != this)
                    {
                        Owner = ownerWindow;
                    }
                }
                else
                {
                    _Logger.Error("WindowControl :: Failed to typecast Application Icon as ImageSource. Icon is Null.");
                }
            }
            ShowInTaskbar = true;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Loaded += WindowLoaded;
            Closing += new System.ComponentModel.CancelEventHandler(WindowClosing);
            Unloaded += WindowUnloaded;
            KeyDown += WindowKeyDown;
            Closed += new EventHandler(WindowClosed);

            this.Activate();
            this.Focus();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.Collect();
            GC.WaitForFullGCComplete();
        }

        protected virtual void Dispose(Boolean disposable)
        {
            if (disposable)
            {
                Loaded -= WindowLoaded;
                KeyDown -= WindowKeyDown;
                Closing -= new System.ComponentModel.CancelEventHandler(WindowClosing);
                Closed -= new EventHandler(WindowClosed);
                Unloaded -= WindowUnloaded;

            }
        }

        /// <summary>
        /// Handles the FrameworkElement.Loaded routed event raised when
        /// the window has been constructed and added to the object tree.
        /// </summary>
        /// <param name="sender">Window control loaded event publisher object</param>
        /// <param name="e">The event data</param>
        public virtual void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the KeyDown event of the window and closes
        /// the window when Escape is pressed
        /// </summary>
        /// <param name="sender">KeyDown event publisher object</param>
        /// <param name="e">The event data</param>
        public virtual void WindowKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        public virtual void WindowClosing(object sender, CancelEventArgs e)
        { 
        }

        public virtual void WindowClosed(object sender, EventArgs e)
        { 
        }

        /// <summary>
        /// Raises the FrameworkElement::Unloaded routed event when
        /// an element is no longer connected to the main object tree. 
        /// </summary>
        /// <param name="sender">Window control unloaded event publisher object</param>
        /// <param name="e">The event data</param>
        public virtual void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            Closing -= new System.ComponentModel.CancelEventHandler(WindowClosing);
            Unloaded -= WindowUnloaded;
            Closed -= new EventHandler(WindowClosed);
        }
    }
}
