/*
 * Hosts a single image whose picture, size, margin and alignment come from an ImageDefinition,
 * with the bitmap read from the device's package. Logger, Definition and Device must be assigned
 * before Initialize, which loads the image first and then stores the definition and applies
 * layout. Margin and alignment arrive as strings and are parsed here; a bad value is logged and
 * leaves that property as it was. Enabled and Visible can be set from any thread because their
 * setters marshal onto the control's dispatcher. Dispose only drops references so the definition,
 * device and bitmap can be collected.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    #region Image

    /// <summary>
    /// ImageControl
    /// </summary>
    public class ImageControl : Image, IControl, IDisposable
    {
        /// <summary>
        /// Backing dependency property for CurrentStateDefinition, registered with default
        /// metadata, so its value is null until Initialize assigns the definition.
        /// </summary>
        public static readonly DependencyProperty CurrentStateDefinitionProperty =
                    DependencyProperty.Register("CurrentStateDefinition", typeof(ImageDefinition),
                            typeof(ImageControl), new UIPropertyMetadata());

        /// <summary>
        /// Backing fields for Enabled and Visible; they are public, so writing them directly skips
        /// the dispatcher marshalling and, for _Visible, the Visibility update.
        /// </summary>
        public bool _Enabled;
        public bool _Visible;
        /// <summary>
        /// Holds the subscriber list for the explicit PropertyChanged accessors below.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        public ILogger Logger { get; set; }
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }

        /// <summary>
        /// Current State definition
        /// </summary>
        public ImageDefinition CurrentStateDefinition
        {
            get { return (ImageDefinition)GetValue(CurrentStateDefinitionProperty); }
            set { SetValue(CurrentStateDefinitionProperty, value); }
        }

        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }

            set
            {

                // Invoke is synchronous, so when called off the UI thread the setter returns only
                // after the field has been written on the dispatcher thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        _Enabled = value;
                    }), null);
                }
                else
                {
                    _Enabled = value;
                }
            }
        }

        /// <summary>
        /// Visible
        /// </summary>
        public bool Visible
        {
            get
            {
                return _Visible;
            }

            set
            {
                // The field is written at once on the calling thread, while Visibility, a
                // dependency property, is only touched on the dispatcher thread. False maps to
                // Collapsed, so the image also gives up its layout space.
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                        }), null);
                }
                else
                {
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Delegate.Combine and Delegate.Remove return new delegate instances, so the field
                // is replaced rather than mutated; removing a handler that was never added leaves
                // it unchanged.
                _PropertyChanged = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(_PropertyChanged, value);
            }
            remove
            {
                _PropertyChanged = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(_PropertyChanged, value);
            }
        }

        protected void OnPropertyChanged(string info)
        {
            // With no subscribers the field is null, so the check skips raising the event.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        public void Initialize()
        {
            // Logger is dereferenced on these failure paths, so it must be set before Initialize
            // is called.
            if (Definition == null)
            {
                Logger.Error("ImageControl:: Initialize : Failed to initialize. Definition is null");
                return;
            }

            ImageDefinition imageDefinition = Definition as ImageDefinition;

            if (imageDefinition == null)
            {
                Logger.Error("ImageControl:: Initialize : Failed to typecast Control Definition as Image Definition. Image Definition is null");
                return;
            }

            // The image is loaded before CurrentStateDefinition is stored; a failed load only
            // logs, and the rest of the layout is still applied.
            SetImageSource(imageDefinition.ImageSource);
            CurrentStateDefinition = imageDefinition;
            SetMargin(imageDefinition);

            // -1 means not specified: a Height of 40 sets 40, while -1 keeps whatever Height the
            // control already has.
            this.Height = imageDefinition.Height != -1 ? imageDefinition.Height : this.Height;
            this.Width = imageDefinition.Width != -1 ? imageDefinition.Width : this.Width;
            SetVerticalAlignment(imageDefinition.VerticalAlignment);
            SetHorizontalAlignment(imageDefinition.HorizontalAlignment);
            // Bindings on this control resolve against the control itself, including
            // CurrentStateDefinition.
            DataContext = this;
        }

        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            // A null or empty Margin string is treated as no margin and logged at Debug level
            // rather than as an error.
            if (String.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("ImageControl::SetMargin: Failed to set Margin. No Margin definitions found");
                return;
            }

            double left, top, right, bottom = 0;

            // Empty entries are dropped, so "5,,10,5,10" still yields four values; only the first
            // four are used, and "5,10,5" fails the count check below. Each value is parsed with
            // double.TryParse under the current culture.
            string[] marginData = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            if (marginData.Count() < 4)
            {
                Logger.Debug("ImageControl::SetMargin: Failed to set Margin. Margin definition is invalid");
                return;
            }

            if (!double.TryParse(marginData[0], out left))
            {
                Logger.Debug(String.Format("ImageControl::SetMargin: Failed to set Margin. Left margin data {0} is invalid", marginData[0]));
                return;
            }

            if (!double.TryParse(marginData[1], out top))
            {
                Logger.Debug(String.Format("ImageControl::SetMargin: Failed to set Margin. Top margin data {0} is invalid", marginData[1]));
                return;
            }

            if (!double.TryParse(marginData[2], out right))
            {
                Logger.Debug(String.Format("ImageControl::SetMargin: Failed to set Margin. Right margin data {0} is invalid", marginData[2]));
                return;
            }

            if (!double.TryParse(marginData[3], out bottom))
            {
                Logger.Debug(String.Format("ImageControl::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", marginData[3]));
                return;
            }

            // Reached only when all four values parsed, e.g. "5,10,5,10" gives left 5, top 10,
            // right 5, bottom 10; any single bad value leaves the existing Margin untouched.
            Margin = new Thickness(left, top, right, bottom);
        }

        private void SetHorizontalAlignment(string hAlignment)
        {
            if (!String.IsNullOrEmpty(hAlignment))
            {
                // Matching is case-insensitive through ToLower, so "Left" and "LEFT" both work; an
                // unknown word such as "middle" matches no case and keeps the current alignment.
                switch (hAlignment.ToLower())
                {
                    case "left":
                        HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case "right":
                        HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    case "center":
                        HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case "stretch":
                        HorizontalAlignment = HorizontalAlignment.Stretch;
                        break;
                }
            }
        }

        private void SetVerticalAlignment(string vAlignment)
        {
            if (!String.IsNullOrEmpty(vAlignment))
            {
                // Same rules as the horizontal version: case-insensitive, and unrecognised values
                // leave VerticalAlignment unchanged.
                switch (vAlignment.ToLower())
                {
                    case "top":
                        VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case "bottom":
                        VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    case "center":
                        VerticalAlignment = VerticalAlignment.Center;
                        break;
                    case "stretch":
                        VerticalAlignment = VerticalAlignment.Stretch;
                        break;
                }
            }
        }

        private void SetImageSource(string imageSource)
        {
            // Without a device package there is nowhere to read the file from, so the image stays
            // as it was.
            if (Device == null || Device.Package == null)
            {
                Logger.Error(String.Format("ImageControl::SetImageSource:Failed to set Image Source {0}. Device is Null", imageSource));
                return;
            }
            using (Stream imageSourceStream = Device.Package.GetFileStream(imageSource))
            {
                if (imageSourceStream != null)
                {
                    // BitmapCacheOption.OnLoad decodes the whole image into memory now, which lets
                    // the stream be closed and disposed right after without losing the picture.
                    Source = BitmapFrame.Create(imageSourceStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    imageSourceStream.Close();
                }
                else
                {
                    Logger.Error(String.Format("ImageControl::SetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", imageSource));
                }
            }
        }

        /// <summary>
        /// The image stream is already disposed once the bitmap is created, so there is nothing
        /// left open to close.
        /// </summary>
        public void Close()
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path does work: it clears the bitmap and drops the references to the
        /// definitions, device and controller; the false path does nothing.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Source != null)
                {
                    Source = null;
                }

                if (Definition != null)
                {
                    Definition = null;
                }

                if (CurrentStateDefinition != null)
                {
                    // Assigning null stores a local null value in the CurrentStateDefinition
                    // dependency property.
                    CurrentStateDefinition = null;
                }

                if (Device != null)
                {
                    Device = null;
                }

                if (Controller != null)
                {
                    Controller = null;
                }
            }
        }

        #endregion

        #region ICultureContext

        /// <summary>
        /// Culture changes leave the image and layout unchanged.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }

        #endregion
    }

    #endregion Image
}
