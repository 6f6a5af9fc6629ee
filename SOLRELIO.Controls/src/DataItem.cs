using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;
using ItemValue = SOLRELIO.Data.ItemValue;

namespace SOLRELIO.Controls
{ 
   /// <summary>
   /// A generic DataItem class for management of ServerItems. Represents a Representation of a ServerItem
   /// </summary>
   [Serializable]
   public class DataItem : DataItemBase, IDataItem, IDisposable
   {
      public event DataItemEventArgs.DataItemHiddenEventDelegate DataItemHidden;
      public event DataItemEventArgs.DataItemVisibleEventDelegate DataItemVisible;
      public event DataItemEventArgs.DataItemEnabledEventDelegate DataItemEnabled;
      public event DataItemEventArgs.DataItemDisabledEventDelegate DataItemDisabled;

      protected String _Text = String.Empty;

      public DataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider,ILogger logger)
          : base(dataItemDefinition,device,stringProvider,logger)
      {
          _Log = logger;
      }

        /// <summary>
        /// Get and set the Formatted Text from the Value
        /// </summary>
        public virtual string Text
        {
            get
            {
                GetFormatedText();
                return this._Text;
            }
            set
            {
                if (_TextChangeNotify)
                    this.SetUserValue(value);
            }
        }

        /// <summary>
        /// Gets or sets user value. To modify the Value for this link.
        /// </summary>
        public object UserValue
        {
            get
            {
                return base.Value;
            }
            set
            {
                this.SetUserValue(value);
            }

        }
      /// <summary>
      /// OldValue is used to store the last Value stored before the User modifies any vauled
    /// Get and set the old value
    /// </summary>
    public object OldValue
    {
        get;
        set;
    }

    /// <summary>
    /// Get and set Validation Error
    /// </summary>
    public string ValidationError
    {
        get;
        set;
    }

    /// <summary>
    /// Converts the Value to Formated Text for Display
    /// </summary>
    public virtual void GetFormatedText()
    {
        if (this.Value == null)
            return;
        this._Text = this.Value.ToString();
    }

    /// <summary>
    /// Method to set the User value that needs to written to the Device.
    /// </summary>
    /// <param name="value"> The User value</param>
        public virtual void SetUserValue(object value)
        {
            if (this._Definition == null)
            {
                _Log.Error("DataItem :: SetUserValue : Definition is Null.");
                return;
            }
            if (value == null || String.IsNullOrEmpty(value.ToString()))
            {
                if (_Definition.DataType != "String")
                {
                    _Log.Error("DataItem :: SetUserValue : UserValue is Null");
                    return;
                }
            }

            this.OldValue = this._DeviceValue;
            this.SetFormatedValue(value);

            if (new ValueComparer(this._Definition.DataType, this._Log).Comapre(this._DeviceValue, base.Value) == 0)
            {
                IsHot = false;
            }
            else
            {
                IsHot = true;
            }
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }

        /// <summary>
        /// Raises the user value changed notification without modifying the old value.
        /// </summary>
        /// <param name="value">the userValue after the modification</param>
        public virtual void SetUserChangedValue(object value)
        {
            this.OnUserValueChanged(this, new DataItemEventArgs(this));
        }
        
        /// <summary>
    /// Process User Value & set the formatted value
    /// </summary>
    /// <param name="userValue"></param>
    public void SetFormatedValue(object userValue)
    {
        if (this._Definition == null || this._Device == null)
        {
            return;
        }
        if (!String.IsNullOrEmpty(this._Definition.FormatString))
        {
            this.Value = this._Device.GetFormattedText(this._Definition.Formatter, userValue, this._Definition.FormatString);
            return;
        }
        if (!String.IsNullOrEmpty(this._Definition.DynamicPrecision))
        {
            this.Value = this._Device.GetFormattedText(this._Definition.Formatter, userValue, this._Definition.DynamicPrecision);
            return;
        }
        this.Value = userValue;
    }

        /// <summary>
    /// Notifies when the DataItem visiblity is hidden
    /// </summary>
    protected void OnDataItemHidden()
    {
        if (this.DataItemHidden != null)
            this.DataItemHidden(this, new DataItemEventArgs(this));
    }

    /// <summary>
    /// Notifies when the DataItem visiblity is set to visible
    /// </summary>
    protected void OnDataItemVisible()
    {

        if (this.DataItemVisible != null)
            this.DataItemVisible(this, new DataItemEventArgs(this));
    }
    /// <summary>
    /// Notifies when the DataItem is enabled
    /// </summary>
    protected void OnDataItemEnabled()
    {
        if (this.DataItemEnabled != null)
            this.DataItemEnabled(this, new DataItemEventArgs(this));
    }
    /// <summary>
    /// Notifies when the DataItem is disabled
    /// </summary>
    protected void OnDataItemDisabled()
    {
        if (DataItemDisabled != null)
            this.DataItemDisabled(this, new DataItemEventArgs(this));
    }

        /// <summary>
        /// Sets the Value in the DataItem
        /// </summary>
        /// <param name="value">The value to be set in the dataitem</param>
        public override void SetValue(object value)
        {
            if (value == null)
                return;

            _TextChangeNotify = false;

            _UserValue = value;

            base.OnPropertyChanged("Value");
            base.OnPropertyChanged("Text");
            base.OnPropertyChanged("UserValue");

            _TextChangeNotify = true;
        }

        /// <summary>
        /// Converts the string Name androdmatted Text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("{0} = {1}", Name, Text);
        }

     /// <summary>
     /// Gets Text for the Current Value
     /// </summary>
     /// <param name="itemValueResult"></param>
     public virtual void SetDeviceValue(ItemValueResult itemValueResult)
     {
          if (itemValueResult == null)
          {
              _Log.Error("DataItem :: SetDeviceValue : ItemValueResult is Null.");
              return;
          }
          this.SetDeviceValueInternal(itemValueResult.Value);
          if (this.IsHot) //if value is User modified not to add new link written to the server.
              return;
          this.Value = itemValueResult.Value;
          this.SetFormatedValue(this.Value);
     }

        /// <summary>
        ///  Method to set the Read value. Processes the OnDeviceValueChanged and
        /// OnReadComplete event
        /// </summary>
        /// <param name="value"></param>
    protected void SetDeviceValueInternal(object value)
    {
        if (this._Definition == null)
        {
            _Log.Debug("DataItem :: SetDeviceValueInternal : Defination is Null.");
            return;
        }
        if (new ValueComparer(this._Definition.DataType, this._Log).Comapre(this._DeviceValue, value) != 0)
        {
            this.DeviceValue = value;
            this.OnDeviceValueChanged(this, new DataItemEventArgs(this));
        }
        this.OnReadCompleted(this, new DataItemEventArgs(this));
    }

        /// <summary>
    /// gets the value from ItemValue Result and set it in Formatted text
    /// </summary>
    /// <param name="itemValueResult"></param>
    public virtual void ForceSetDeviceValue(ItemValueResult itemValueResult)
    {
        if (itemValueResult == null)
        {
            _Log.Error("DataItem :: ForceSetDeviceValue : ItemValueResult is Null.");
            return;
        }

        this.Value = itemValueResult.Value;
        this.SetDeviceValueInternal(this.Value);
    }

        /// <summary>
        /// Getsthe Value & the Text and stores them in the Dataitem
        /// </summary>
        /// <param name="itemValueResult"></param>
    public virtual void ForceSetDeviceValue(object itemValueResult)
    {
        if (itemValueResult == null)
        {
            _Log.Debug("DataItem :: ForceSetDeviceValue : Error to load itemValue Result.");
            return;
        }
        this.Value = itemValueResult;
         SetDeviceValueInternal(this.Value);

    }

        /// <summary>
        /// Modifies the Value in the Itemvalue to the Current Value in the Dataitem
        /// For writing the Value in the dataitem to the Server.
        /// </summary>
        public virtual ItemValue GetWritableValue()
    {
          if (_Definition == null)
          {
              _Log.Info("DataItem :: GetWritableValue : Defination is Null.");
              return null;
          }
          return new ItemValue(new ItemIdentifier(_Definition.Name)) { Value = Value };
    }

    /// <summary>
    ///  Gets the ServerItem value (E.g. DeviceClassName1.LOW_LIMIT_SETTING) based on Definition 
    ///  which will be used in reading the device value.
    /// </summary>
    public virtual Item GetItemToRead()
    {
        if (_Definition == null)
        {
           _Log.Info("DataItem :: GetWritableValue : Defination is Null.");
           return null; 
        }
        return new Item(new ItemIdentifier(_Definition.Name));
    }
   }
}
