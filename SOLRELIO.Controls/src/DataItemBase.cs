/*
 * Holds the state of one variable shown in the UI: its definition, the device it belongs to, a
 * user value, a device value, and flags that drive a display status with a matching icon and
 * localized tooltip. The IsHot, IsInvalidData and IsDynamicData setters each pick an IOStatus from
 * the current flags. The Status setter then runs SetStatus, which resolves the tooltip through the
 * resource provider and loads the icon from the device package. Derived items override SetValue
 * and OnCultureChanged, and raise the three value events through the protected On* helpers. The
 * constructor subscribes to LanguageChanged and Dispose removes that subscription.
 */
using System;
using System.IO;

using SOLRELIO.Core;

namespace SOLRELIO.Controls
{
    using SOLRELIO.Data;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Device;
    using SOLRELIO.Util;
    using SOLRELIO.Configuration;
    using SOLRELIO.Localization;

    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public abstract class DataItemBase:SOLRELIOBase
    {
        #region Members

        protected IClientDevice _Device = null;
        protected bool _TextChangeNotify = false;
        protected IResourceProvider _ResourceProvider = null;
        protected VariableDefinition _Definition = null;

        /// <summary>
        /// Holds the last value assigned through DeviceValue, separately from _UserValue, which is
        /// what Value returns.
        /// </summary>
        protected object _DeviceValue;
        protected object _UserValue = null;
        protected bool _IsChecked = false;

        /// <summary>
        /// The property setters for these three flags recompute Status from all three; writing a
        /// field directly changes no Status, icon or tooltip.
        /// </summary>
        protected bool _IsHot = false;
        protected bool _IsInvalidData = false;
        protected bool _IsDynamicData = false;

        /// <summary>
        /// Starts at Virgin without SetStatus having run, so Source and StatusToolTip stay empty
        /// until Status is first assigned.
        /// </summary>
        private IOStatus _Status = IOStatus.Virgin;
        private string _StatusToolTip = string.Empty;

        private ImageSource _Source = null;

        protected bool _IsVisible = true;
        protected bool _IsEnabled = true;
        private string _Label = string.Empty;

        #endregion
        #region Properties

        protected IResourceProvider ResourceProvider
        {
            get { return _ResourceProvider; }
        }

        public VariableDefinition Definition
        {
            get { return _Definition; }
        }
        /// <summary>
        /// True when there is no definition, or when its Source is anything other than
        /// "Application", including a null or empty Source.
        /// </summary>
        public bool IsDeviceItem
        {
            get { return _Definition == null || 
                (_Definition.Source == "Device")|| 
                _Definition.Source != "Application"; }
        }
        
        /// <summary>
        /// Reads the definition, so a definition must be set; true only for StorageType "Static".
        /// </summary>
        public bool IsStaticItem
        {
            get { return _Definition.StorageType == "Static"; }
        }

        public object DeviceValue
        {
            get
            {
                return _DeviceValue;
            }
            set
            {
                _DeviceValue = value;
                OnPropertyChanged("DeviceValue");
            }
        }

        /// <summary>
        /// Because writes go through the virtual SetValue, an override may convert, reject or
        /// ignore the value, and the getter returns only what the override stored.
        /// </summary>
        public object Value
        {
            get
            {
                /* Dont return GetValue(), this is not a two way binding member */
                return _UserValue;
            }
            set
            {
                // setting the value is virtual.
                SetValue(value);
            }
        }

        public bool Checked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("Checked");
            }
        }

        public IOStatus Status
        {
            get { return _Status; }
            // The Status notification is raised before SetStatus runs, so listeners see the new
            // status before StatusToolTip changes, and Source changes later still, through the
            // dispatcher.
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
                SetStatus(_Status);
            }
        }

      public string StatusToolTip
      {
         get { return _StatusToolTip; }
         set
         {
            _StatusToolTip = value;
            OnPropertyChanged("StatusToolTip");
         }
      }

        public bool IsHot
        {
            get
            {
                return _IsHot;
            }
            // True gives Edit, or Warning when the data is invalid. False gives Online if the data
            // is dynamic and Virgin otherwise, whatever IsInvalidData is. Example: invalid and
            // dynamic data with IsHot set to false yields Online.
            set
            {
                _IsHot = value;
                OnPropertyChanged("IsHot");
                if (value == true)
                {
                    if (!_IsInvalidData)
                    {
                        Status = IOStatus.Edit;
                    }
                    else
                    {
                        Status = IOStatus.Warning;
                    }
                }
                else
                {
                    if (_IsDynamicData)
                    {
                        Status = IOStatus.Online;
                    }
                    else
                    {
                        Status = IOStatus.Virgin;
                    }
                }
            }
        }

        public bool IsInvalidData
        {
            get
            {
                return _IsInvalidData;
            }
            // True always yields Warning. False falls back by priority: hot gives Edit, then
            // dynamic gives Online, otherwise Virgin.
            set
            {
                _IsInvalidData = value;
                OnPropertyChanged("IsInvalidData");
                if (value == true)
                {
                    Status = IOStatus.Warning;
                }
                else
                {
                    if (_IsHot)
                    {
                        Status = IOStatus.Edit;
                    }
                    else if (_IsDynamicData)
                    {
                        Status = IOStatus.Online;
                    }
                    else
                    {
                        Status = IOStatus.Virgin;
                    }
                }

            }
        }

        public bool IsDynamicData
        {
            get
            {
                return _IsDynamicData;
            }
            // True gives Online, or ReadError when the data is also invalid. False always gives
            // Virgin, even while the item is hot or invalid.
            set
            {
                _IsDynamicData = value;
                OnPropertyChanged("IsDynamicData");
                if (value == true)
                {
                    if (!_IsInvalidData)
                    {
                        Status = IOStatus.Online;
                    }
                    else
                    {
                        Status = IOStatus.ReadError;
                    }
                }
                else
                {
                    Status = IOStatus.Virgin;
                }

            }
        }

        public bool Visible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                _IsVisible = value;
                OnPropertyChanged("Visible");
            }
        }

        public bool Enabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        
        /// <summary>
        /// Reads the definition, so it throws once the definition is null, as it is after Dispose.
        /// </summary>
        public string Name 
        {
            get
            {
                return _Definition.Name;
            }
        }

        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }

        public ImageSource Source
        {
            get { return _Source; }
            // The assignment is queued on the dispatcher of the calling thread, so the field and
            // its notification change only when that dispatcher runs the queued work. Reading
            // Source right after setting it still returns the earlier image.
            set
            {
                // this is causing delay while Initialization. Source is not UI element
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() =>
                        {
                            _Source = value;
                            OnPropertyChanged("Source");
                        }));
            }
        }

        #endregion 

        #region Constructor

        /// <summary>
        /// stringProvider is dereferenced when the constructor subscribes to it, so it must not be
        /// null.
        /// </summary>
        public DataItemBase(
            VariableDefinition dataItemDefinition, 
            IClientDevice device, 
            IResourceProvider stringProvider, 
            ILogger logger)
            : base(logger)
        {
            // Log
            _Log = logger;

            // Set Defination
            _Definition = dataItemDefinition;

            // Set Device
            _Device = device;

            // Populate Device UI Strings
            _ResourceProvider = stringProvider;
            // The event keeps a reference to this item on the provider until Dispose removes it.
            // Because OnCultureChanged is virtual, derived overrides run on each language change.
            _ResourceProvider.LanguageChanged += this.OnCultureChanged;
        }

        #endregion

        #region Populate Members from Device Configurations

        /// <summary>
        /// Empty in the base class; EnumDataItem overrides it to rebuild its localized entries.
        /// </summary>
        public virtual void OnCultureChanged(string culture)
        {

        }

        #endregion  

        #region IDataItem Members

        private DataItemEventArgs.DataItemValueChangedEventDelegate _UserChangedDataItem = null;
        /// <summary>
        /// Custom accessors keep handlers in private delegates, so derived classes raise these
        /// events only through the protected On* methods below.
        /// </summary>
        public event DataItemEventArgs.DataItemValueChangedEventDelegate UserChangedDataItem
        {
            add
            {
                _UserChangedDataItem += value;
            }
            remove
            {
                _UserChangedDataItem -= value;
            }
        }

        private DataItemEventArgs.DataItemValueChangedEventDelegate _DeviceValueChanged = null;
        public event DataItemEventArgs.DataItemValueChangedEventDelegate DeviceValueChanged
        {
            add
            {
                _DeviceValueChanged += value;
            }
            remove
            {
                _DeviceValueChanged -= value;
            }
        }

        private DataItemEventArgs.DataItemReadEventDelegate _ReadCompleted = null;
        public event DataItemEventArgs.DataItemReadEventDelegate ReadCompleted
        {
            add
            {
                _ReadCompleted += value;
            }
            remove
            {
                _ReadCompleted -= value;
            }
        }

        /// <summary>
        /// The sender argument is ignored and listeners always receive this item as sender; nothing
        /// happens when no handler is attached. The two methods below follow the same pattern.
        /// </summary>
        protected void OnDeviceValueChanged(object sender, DataItemEventArgs e)
        {
            if (_DeviceValueChanged != null)
            {
                _DeviceValueChanged(this, e);
            }
        }

        protected void OnReadCompleted(object sender, DataItemEventArgs e)
        {
            if (_ReadCompleted != null)
            {
                _ReadCompleted(this, e);
            }
        }

        protected void OnUserValueChanged(object sender, DataItemEventArgs e)
        {
            if (_UserChangedDataItem != null)
            {
                _UserChangedDataItem(this, e);
            }
        }

        /// <summary>
        /// The base class only stores the value and raises no notification; overrides such as
        /// EnumDataItem's map the value to an entry first.
        /// </summary>
        public virtual void SetValue(object value)
        {
            _UserValue = value;

        }

        /// <summary>
        /// Maps the status to an icon file name and a localized tooltip. Statuses without a case,
        /// such as Virgin, leave both empty, which clears Source. The icon is read from the device
        /// package, so without a device or package only the tooltip is set.
        /// </summary>
        private void SetStatus(IOStatus status)
        {
            string statusImage = string.Empty;
            string statusToolTip = string.Empty;
            BitmapImage source = null;
            switch (status)
            {
                case IOStatus.ReadError:
                    statusImage = "Error.ico"; // The resource name Error.ico should match to whats present in the resource file.
                    statusToolTip = ResourceProvider.GetString("res_Error");
                    break;
                case IOStatus.Edit:
                    statusImage = "Edit.ico"; // The resource name Edit.ico should match to whats present in the resource file.
                    statusToolTip = ResourceProvider.GetString("res_Value_Changed");
                    break;
                case IOStatus.DisconnectWarning:
                    statusImage = "onload.ico";  // The resource name onload.ico should match to whats present in the resource file.
                    statusToolTip = ResourceProvider.GetString("res_Insecure_Value");
                    break;
                case IOStatus.Online:
                    statusImage = "onread.ico";  // The resource name onread.ico should match to whats present in the resource file.
                    statusToolTip = ResourceProvider.GetString("res_Dynamic_Value");
                    break;
                case IOStatus.Warning:
                    statusImage = "Warning.ico";//The resource name Warning.ico should match to whats present in the resource file.
                    // For Warning, the tooltip comes from the first validator child with a
                    // non-empty ErrorDescription, used as a resource key, and the scan stops
                    // there. Any other child, or a validator without a description, sets the
                    // generic res_Warning text and the scan goes on. If Children holds only null
                    // entries, the tooltip stays empty.
                    if (_Definition != null
                        && _Definition.Children != null
                        && _Definition.Children.Count > 0)
                    {
                        foreach (IConfigurationElement element in _Definition.Children)
                        {
                            if (element != null)
                            {
                                // for sure it would be of this type.
                                if (element is ValidatorDefinition)
                                {
                                    ValidatorDefinition validationDefinition = element as ValidatorDefinition;
                                    if (validationDefinition == null || string.IsNullOrEmpty(validationDefinition.ErrorDescription))
                                    {
                                        statusToolTip = ResourceProvider.GetString("res_Warning");
                                        continue;
                                    }
                                    else
                                    {
                                        statusToolTip = ResourceProvider.GetString(validationDefinition.ErrorDescription);
                                        break;
                                    }
                                }
                                else
                                {
                                    statusToolTip = ResourceProvider.GetString("res_Warning");
                                }
                            }
                        }
                    }
                    else
                    {
                        statusToolTip = ResourceProvider.GetString("res_Warning");
                    }
                    break;
            }

            source = null;
            // An empty statusImage means the status has no icon; Source is set to null so the icon
            // of the previous status is removed.
            if (_Device == null || _Device.Package == null || string.IsNullOrEmpty(statusImage))
            {
                Source = null;
                StatusToolTip = statusToolTip;
                return;
            }

            using (Stream resourceStream = _Device.Package.GetFileStream(statusImage))
            {
                if (resourceStream != null)
                {
                    source = new BitmapImage();
                    source.BeginInit();
                    // OnLoad makes EndInit read the whole stream into memory, so the bitmap stays
                    // usable after the using block disposes the stream. Freeze makes it read-only
                    // so it can be used on another thread.
                    source.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    source.StreamSource = resourceStream;
                    source.EndInit();
                    source.Freeze();
                    resourceStream.Close();
                }
                else
                {
                    _Log.Error(string.Format("DataControl::SetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", statusImage));
                }
            }

            // When the resource stream was missing, source is still null here, so the icon is
            // cleared while the tooltip is still updated.
            Source = source;
            StatusToolTip = statusToolTip;
        }

        /// <summary>
        /// Method that returns DataItems that need to be displayed as related DataItems
        /// </summary>
        /// <returns></returns>
        public virtual ItemCollection GetRelatedDataItems()
        {
            ItemCollection identifiers = new ItemCollection();
            // Definition must be set. An empty collection, never null, is returned when there is
            // no RelatedItems element, when it is not a GroupDefinition, or when it has no
            // children.
            if (!Definition.ContainsElement("RelatedItems"))
            {
                return identifiers;
            }

            //Extract the collection containing the list of dataitems names
            var relatedItems = Definition.GetElement("RelatedItems") as GroupDefinition;
            if (relatedItems == null
                || relatedItems.Children == null)
            {
                return identifiers;
            }

            //populate the ItemCollection for the dataitemnames
            foreach (IConfigurationElement element in relatedItems.Children)
            {
                // Each child is cast directly, so a child that is not a GroupItemDefinition throws
                // InvalidCastException; only its name is copied into the new Item.
                GroupItemDefinition groupItem = (GroupItemDefinition)element;
                Item item = new Item();
                item.Name= groupItem.Name;
                identifiers.Add(item);
            }
            return identifiers;
        }

        /// <summary>
        /// A no-op in the base class, left for derived items to override.
        /// </summary>
        public virtual void UpdateRelatedItem(ItemValueResult valueResult)
        {
        }

        /// <summary>
        /// Unsubscribing before the provider reference is dropped removes the provider's reference
        /// to this item. After the references are cleared, members that read the definition, such
        /// as Name, throw.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ResourceProvider != null)
                {
                    _ResourceProvider.LanguageChanged -= this.OnCultureChanged;
                    _ResourceProvider = null;
                }

                if (_Source != null)
                {
                    _Source = null;
                }

                _Device = null;
                _Definition = null;
            }
            
            base.Dispose(disposing);
        }

        #endregion
    }
}
