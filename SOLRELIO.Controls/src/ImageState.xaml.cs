/*
 * Shows a device state as an image with a clickable hotspot over part of it. Initialize binds the
 * definition's data item, subscribes to its changes and can show a default-state image; the item's
 * enumeration maps each device value to an EnumItemDefinition with an ImageSource and optionally a
 * NavigationWidget. On each data change, DataItemPropertyChanged loads the image of the item whose
 * Value equals the device value; a click looks up the matching item the same way and opens its
 * navigation widget. Image loads go through SetImageSource, which moves itself onto the UI thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for ImageState.xaml
    /// </summary>
    public partial class ImageState : DataControl
    {
        /// <summary>
        /// The icon and the hotspot button share one Canvas, which becomes the control's Content in
        /// the constructor.
        /// </summary>
        private Image _Icon = new Image();
        private Canvas _Canvas = new Canvas();
        private Button _ImageButton = new Button();

        public ImageState()
        {
            InitializeComponent();

            _Icon.Stretch = Stretch.Uniform;

            // With opacity 0 the button is an invisible 90 by 20 hotspot placed at 88,45 on the
            // canvas; its ZIndex of 1 puts it above the icon, which keeps the default of 0, so
            // clicks in that area reach the button.
            _ImageButton.Width = 90;
            _ImageButton.Height = 20;
            _ImageButton.Opacity = 0;
            _ImageButton.Click += OnClick;
            Canvas.SetLeft(_ImageButton, 88);
            Canvas.SetTop(_ImageButton, 45);
            Panel.SetZIndex(_ImageButton, 1);

            _Canvas.Children.Add(_Icon);
            _Canvas.Children.Add(_ImageButton);
            Content = _Canvas;
        }

        /// <summary>
        /// The image follows data item changes alone, so there is no separate control state to
        /// apply.
        /// </summary>
        protected override void ApplyControlState()
        {
            //Do nothing
        }

        public override void Initialize()
        {
            base.Initialize();
            if (Definition == null)
            {
                _Log.Error("ImageState:: Initialize : Failed to initialize. Definition is null");
                return;
            }

            // If DataItem is still null after SetDataItem, initialization stops before any
            // subscription or layout is done.
            SetDataItem(Definition.DataItem);

            if (DataItem == null)
            {
                _Log.Error(String.Format("ImageState:: Initialize : Failed to initialize for Definition. DataItem is null", Definition));
                return;
            }

            // The change handler is attached before the definition type is checked, so it stays
            // subscribed even when the cast below fails and Initialize returns early.
            DataItem.PropertyChanged += DataItemPropertyChanged;

            ImageStateDefinition imageState = Definition as ImageStateDefinition;

            // A definition of another type, or one with a null Type, stops initialization here,
            // leaving canvas size, margin and alignment unset.
            if (imageState == null || imageState.Type == null)
            {
                _Log.Error("ImageState:: Initialize : Failed to typecast Control Definition as Image State Definition. Image State Definition is null");
                return;
            }

            // -1 means not specified and keeps the canvas's current size; the size is applied to
            // the canvas, the space the hotspot coordinates are measured in.
            _Canvas.Height = imageState.Height != -1 ? imageState.Height : _Canvas.Height;
            _Canvas.Width = imageState.Width != -1 ? imageState.Width : _Canvas.Width;

            SetMargin(imageState);
            // Center is assigned first, so the definition's alignment applied next takes
            // precedence, and Center remains if that call sets none.
            HorizontalAlignment = HorizontalAlignment.Center;
            SetHorizontalAlignment(imageState.HorizontalAlignment);
            VerticalAlignment = VerticalAlignment.Center;
            SetVerticalAlignment(imageState.VerticalAlignment);

            DataContext = this;

            // A default image is shown only when a DefaultState is configured and the data item's
            // definition names an enumeration; otherwise the icon stays empty until the first data
            // change.
            if (imageState != null && !String.IsNullOrEmpty(imageState.DefaultState) && Device != null && DataItem != null && DataItem.Definition != null && !String.IsNullOrEmpty(DataItem.Definition.Enum))
            {
                EnumerationDefinition enumDefinition = Device.GetEnumeration(DataItem.Definition.Enum);

                if (enumDefinition == null)
                {
                    _Log.Error(String.Format("ImageState:: Initialize : Unable to initialize default image state, EnumItemDefinition is null for the DataItem {0}", DataItem.Definition.Name));
                    return;
                }

                // The default state is matched against each enum item's Name with case-sensitive
                // Equals, e.g. DefaultState "Off" finds the child named "Off" but not "off"; only
                // the first match is used.
                IConfigurationElement configEnumDefinition = enumDefinition.Children.Where((EI) => EI.Name.Equals(imageState.DefaultState)).FirstOrDefault();

                if (configEnumDefinition == null)
                {
                    _Log.Error(String.Format("ImageState:: Initialize : Failed to initialize default image state, Unable to get the defaultState from the Enumeration of DataItem {0}", DataItem.Definition.Name));
                    return;
                }

                EnumItemDefinition enumItem = configEnumDefinition as EnumItemDefinition;

                if (enumItem == null || String.IsNullOrEmpty(enumItem.ImageSource))
                {
                    _Log.Error(String.Format("ImageState:: Initialize : Failed to initialize default image state, Typecasting failed from IConfigurationElement to EnumItemDefinition for the dataItem {0}", DataItem.Definition.Name));
                    return;
                }

                SetImageSource(enumItem.ImageSource);
            }
        }

        protected void SetImageSource(string fileName)
        {
            if (Device == null || Device.Package == null)
            {
                _Log.Error(String.Format("ImageState::GetImageSource:Failed to load Image Source {0}. Device is Null", fileName));
                return;
            }

            // Off the UI thread the call re-queues itself with BeginInvoke and returns at once, so
            // the caller does not wait and the image appears later; on the UI thread it loads
            // immediately.
            if (Dispatcher.CheckAccess())
            {
                using (Stream imageStream = Device.Package.GetFileStream(fileName))
                {
                    if (imageStream == null)
                    {
                        _Log.Error(String.Format("ImageState::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName));
                        return;
                    }
                    // BitmapCacheOption.OnLoad reads the full image into memory, so the stream can
                    // be disposed straight after.
                    _Icon.Source = BitmapFrame.Create(imageStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    imageStream.Close();
                }
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SetImageSource(fileName);
                }));
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
        }

        #region Backend

        protected override void DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler ignores which property changed and re-evaluates on every notification; a
            // missing device value, definition or enumeration name only logs.
            if (DataItem == null || DataItem.DeviceValue == null || DataItem.Definition == null || DataItem.Definition.Enum == null)
            {
                _Log.Error("ImageState:: Initialize : Failed to initialize image state, DataItem or DataItem.Definition is null");
                return;
            }

            EnumerationDefinition enumDefinition = Device.GetEnumeration(DataItem.Definition.Enum);

            if (enumDefinition == null)
            {
                _Log.Error(String.Format("ImageState:: Initialize : Failed to initialize image state, EnumItemDefinition is null for the DataItem {0}", DataItem.Definition.Name));
                return;
            }

            // Every enum item is checked; the return inside the lambda only skips the current
            // item, so an item without an ImageSource does not stop the search.
            enumDefinition.Children.ToList().ForEach(EI =>
            {
                if (EI != null && EI is EnumItemDefinition)
                {
                    EnumItemDefinition enumItem = EI as EnumItemDefinition;

                    if (enumItem == null || String.IsNullOrEmpty(enumItem.ImageSource))
                    {
                        _Log.Error(String.Format("ImageState:: Initialize : Failed to initialize image state, Typecasting failed from IConfigurationElement to EnumItemDefinition for the dataItem {0}", DataItem.Definition.Name));
                        return;
                    }

                    // Both sides are lowered first, so enum Value "ON" matches device value "on";
                    // if several items match, each loads in turn and the last one's image stays.
                    if (enumItem.Value.ToLower().Equals(DataItem.DeviceValue.ToString().ToLower()))
                    {
                        SetImageSource(enumItem.ImageSource);
                    }
                }
            });
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // The button is disabled while the handler runs and re-enabled on every exit path,
            // including the early returns below.
            _ImageButton.IsEnabled = false;

            if (Device == null || Controller == null || Controller.Device == null || Definition == null || DataItem == null || DataItem.Definition == null)
            {
                Logger.Error(String.Format("ImageState::OnClick:Image Button Click event failed. Device or Controller is null"));
                _ImageButton.IsEnabled = true;
                return;
            }

            EnumerationDefinition enumDefinition = Device.GetEnumeration(DataItem.Definition.Enum);

            if (enumDefinition == null)
            {
                _Log.Error(String.Format("ImageState::OnClick:Unable to initialize default image state, EnumItemDefinition is null for the DataItem {0}", DataItem.Definition.Name));
                _ImageButton.IsEnabled = true;
                return;
            }

            foreach (var EI in enumDefinition.Children)
            {
                if (EI != null && EI is EnumItemDefinition)
                {
                    EnumItemDefinition enumItem = EI as EnumItemDefinition;

                    if (enumItem == null || String.IsNullOrEmpty(enumItem.NavigationWidget) || String.IsNullOrEmpty(enumItem.Value))
                    {
                        _Log.Debug(String.Format("ImageState::OnClick:Failed to initialize default image state, Typecasting failed from IConfigurationElement to EnumItemDefinition for the dataItem {0}", DataItem.Definition.Name));
                        continue;
                    }

                    // Unlike DataItemPropertyChanged, this match is exact and case-sensitive on
                    // the device value's string form, so "On" does not match "on". The first
                    // matching item wins because both branches break.
                    if (DataItem != null && DataItem.DeviceValue != null && DataItem.DeviceValue.ToString() == enumItem.Value)
                    {
                        // The widget definition's type decides the route: a MethodWidgetDefinition
                        // opens as a method widget, and any other result, null included, opens as
                        // a popup.
                        if (Device.UIConfiguration.GetWidgetDefinition(enumItem.NavigationWidget) is MethodWidgetDefinition)
                        {
                            LaunchMethod(enumItem.NavigationWidget);
                            break;
                        }
                        else
                        {
                            LaunchPopup(enumItem.NavigationWidget);
                            break;
                        }
                    }
                }
            }

            _ImageButton.IsEnabled = true;
        }

        private void LaunchPopup(string navigationWidget)
        {
            if (Controller == null || Device == null)
            {
                _Log.Debug(String.Format("ImageState::LaunchPopup:Unable to launch popup {0}, Controller or Device is null", navigationWidget));
                return;
            }
            // Both launch helpers deactivate the current controller first, then ask the device to
            // open the named widget.
            Controller.Deactivate();
            Device.LaunchPopup(navigationWidget);
        }

        private void LaunchMethod(string navigationWidget)
        {
            if (Controller == null || Device == null)
            {
                _Log.Debug(String.Format("ImageState::LaunchMethod:Unable to launch method widget {0}, Controller or Device is null", navigationWidget));
                return;
            }
            Controller.Deactivate();
            Device.LaunchMethod(navigationWidget);
        }


        /// <summary>
        /// Detaches the hotspot click handler and clears the icon before base disposal runs.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (_ImageButton != null)
                {
                    _ImageButton.Click -= OnClick;
                }

                if (_Icon != null)
                {
                    _Icon.Source = null;
                }
            }

            base.Dispose(isDisposable);
        }



        #endregion backend
    }
}
