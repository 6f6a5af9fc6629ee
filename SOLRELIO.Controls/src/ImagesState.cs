/*
 * Shows one image chosen from the child ImageDefinitions of an ImageStateDefinition by the current
 * value of a bound data item. Initialize binds and subscribes to the data item and sizes and
 * places the icon, but loads no image itself; the picture first appears when
 * DataItemPropertyChanged finds a child whose Value equals the device value. The matching child's
 * NavigationEvent is kept in Tag along with the image. Dispose detaches the change handler so the
 * data item no longer calls into this control.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class ImagesState : DataControl
    {
        public Image _Icon = new Image();

        public ImagesState()
        {
            _Icon.Stretch = Stretch.Uniform;
            Content = _Icon;
        }

        protected override void ApplyControlState()
        {
            //Do nothing
        }

        public override void Initialize()
        {
            base.Initialize();
            if (Definition == null)
            {
                Logger.Error("ImagesState:: Initialize : Failed to initialize. Definition is null");
                return;
            }

            SetDataItem(Definition.DataItem);

            if (DataItem == null)
            {
                Logger.Error(String.Format("ImagesState:: Initialize : Failed to initialize for Definition. DataItem is null", Definition));
                return;
            }

            // Subscription happens before the definition type check, so the handler is attached
            // even if Initialize stops at the cast below.
            DataItem.PropertyChanged += DataItemPropertyChanged;

            ImageStateDefinition imagesDefinition = Definition as ImageStateDefinition;

            if (imagesDefinition == null || imagesDefinition.Type == null)
            {
                Logger.Error("ImagesState:: Initialize : Failed to typecast Control Definition as Image State Definition. Image State Definition is null");
                return;
            }

            // Size goes on the icon; -1 keeps the current value, e.g. Width 64 sets 64 while -1
            // keeps the existing Width.
            _Icon.Height = imagesDefinition.Height != -1 ? imagesDefinition.Height : _Icon.Height;
            _Icon.Width = imagesDefinition.Width != -1 ? imagesDefinition.Width : _Icon.Width;

            SetMargin(imagesDefinition);
            SetVerticalAlignment(imagesDefinition.VerticalAlignment);
            SetHorizontalAlignment(imagesDefinition.HorizontalAlignment);
            DataContext = this;
        }

        protected virtual void SetImageSource(string fileName)
        {
            if (Device == null || Device.Package == null)
            {
                _Log.Error(String.Format("ImageStateControl::GetImageSource:Failed to load Image Source {0}. Device is Null", fileName));
                return;
            }

            using (Stream imageStream = Device.Package.GetFileStream(fileName))
            {
                if (imageStream != null)
                {
                    // OnLoad decodes the image fully now, so disposing the stream afterwards keeps
                    // the picture. This method has no thread check of its own; the change handler
                    // below calls it on the UI thread.
                    _Icon.Source = BitmapFrame.Create(imageStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    imageStream.Close();
                }
                else
                {
                    _Log.Error(String.Format("ImageStateControl::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName));
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Unsubscribing stops the data item from calling DataItemPropertyChanged on a
                // disposed control.
                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= DataItemPropertyChanged;
                }

                if (Definition != null)
                {
                    Definition = null;
                }
            }

            base.Dispose(disposable);
        }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
        }

        #region Backend

        protected override void DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Definition != null && DataItem != null && DataItem.DeviceValue != null)
            {
                ImageStateDefinition imagesDefinition = Definition as ImageStateDefinition;

                if (imagesDefinition == null)
                {
                    Logger.Error("ImagesState:: DataItem_PropertyChanged : Failed to typecast Control Definition as Image State Definition. Image State Definition is null");
                    return;
                }

                // foreach casts each child to ImageDefinition, so every child must be of that
                // type; the loop does not break, so when several children match, the last one's
                // image and NavigationEvent remain.
                foreach (ImageDefinition imageDefinition in imagesDefinition.Children)
                {
                    // The match is exact and case-sensitive on the device value's string form:
                    // Value "1" matches device value 1, but "On" does not match "on". Children
                    // with an empty Value never match.
                    if (imageDefinition != null && !String.IsNullOrEmpty(imageDefinition.Value) && DataItem.DeviceValue.ToString() == imageDefinition.Value)
                    {
                        if (Dispatcher.CheckAccess())
                        {
                            if (!String.IsNullOrEmpty(imageDefinition.ImageSource))
                            {
                                SetImageSource(imageDefinition.ImageSource);
                                Tag = imageDefinition.NavigationEvent;
                            }
                        }
                        else
                        {
                            // Invoke blocks until the dispatcher has loaded the image and set Tag,
                            // so both updates happen on the UI thread before the loop moves on.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                if (!String.IsNullOrEmpty(imageDefinition.ImageSource))
                                {
                                    SetImageSource(imageDefinition.ImageSource);
                                    Tag = imageDefinition.NavigationEvent;
                                }
                            }), null);
                        }
                    }
                }
            }
        }

        #endregion backend
    }
}
