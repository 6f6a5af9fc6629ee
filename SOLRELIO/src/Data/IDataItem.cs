using System;

using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.Data
{
    public interface IDataItem : IDisposable
    {
        /// <summary>
        /// This method returns the name of the DataItem.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// This method returns the formatted value of the DataItem.
        /// </summary>
        string Text { get; }

        object UserValue { get; set; }      

        bool IsDeviceItem { get; }

        object DeviceValue { get; set; }

        /// <summary>
        /// Gets or sets the device value.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// This method returns a bool value to determine if the data item is hot or not.
        /// </summary>
        bool IsHot { get; set; }

        /// <summary>
        /// This method returns a bool value to determine if the data item is enabled or not.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// This method returns a bool value to determine if the data item is visible or not.
        /// </summary>
        bool Visible { get; set; }

        object OldValue { get; set; }

        VariableDefinition Definition { get; }

        /// <summary>
        /// Indicates if the data is invalid.
        /// </summary>
        bool IsInvalidData { get; set; }

        /// <summary>
        /// Gets and sets the string containing a set of invalid data error values.
        /// </summary>
        string ValidationError { get; set; }

        void SetUserValue(object value);

        void SetDeviceValue(ItemValueResult itemValueResult);

        void ForceSetDeviceValue(ItemValueResult itemValueResult);

        void GetFormatedText();

        /// <summary>
        /// This method returns an ItemValue from the given DataItem inorder to perform the write operation.
        /// </summary>
        /// <returns>An instance of ItemValue</returns>
        ItemValue GetWritableValue();

        /// <summary>
        /// This method returns an Item from the given DataItem inorder to perform the read operation.
        /// </summary>
        /// <returns>An instance of Item</returns>
        Item GetItemToRead();

        /// <summary>
        /// This method assigns the formatted value for the user to display
        /// </summary>
        /// <param name="userValue">Formatted Value</param>
        void SetFormatedValue(object userValue);

        /// <summary>
        /// This method updates the user and device value of the related item in the same device.
        /// </summary>
        ///<param name="valueResult"> The DataItem according to the definition</param>
        void UpdateRelatedItem(ItemValueResult valueResult);

        ///<summary>
        /// This method sets the device value of an item.
        ///</summary>
        ///<param name="value"></param>
        void SetValue(object value);

        ///<summary>
        /// This method Gets the A DataItem and its related Items.
        ///</summary>
        ///<returns></returns>
        ItemCollection GetRelatedDataItems();

        /// <summary>
        /// DataItemValueChanged is fired when the user value of DataItem is changed
        /// </summary>
        event DataItemEventArgs.DataItemValueChangedEventDelegate UserChangedDataItem;

        event DataItemEventArgs.DataItemValueChangedEventDelegate DeviceValueChanged;       
    }
}
