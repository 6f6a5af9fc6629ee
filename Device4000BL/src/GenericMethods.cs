/*
 * Provides input checks shared by wizard pages that edit a device value. ValidateMessage tests the
 * user's entry against the item's declared data type. On failure it copies the device value back
 * and returns true. DisplayInvalidMessage shows a critical OK dialog naming the parameter and also
 * restores the device value. TrimLoopCurrentValueTo20mA.OnNext calls ValidateMessage first and
 * DisplayInvalidMessage when it returns true.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    public class GenericMethods
    {
        /// <summary>
        /// _Controller refer IWidget Controller 
        /// </summary>
        private IWidgetController _Controller;
        /// <summary>
        /// _Logger refer ILogger provider
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the GenericMethods class.
        /// </summary>
        /// <param name="_controller">non-static IWidgetController method</param>
        /// <param name="logger">logger</param>
        public GenericMethods(IWidgetController _controller, ILogger logger)
        {
            this._Controller = _controller;
            this._Logger = logger;
        }
        /// <summary>
        /// Display the Alert Message 
        /// </summary>
        /// <param name="message">Display Invalid Message</param>
        /// <param name="dataItem">dataItem passes on the DataItem</param>
        public void DisplayInvalidMessage(string message, DataItem dataItem)
        {
            // The message key and the item's definition label are both translated through the
            // device resource provider, giving "<message> \n\nParameter : <label>."; the title is
            // passed as the literal "res_ApplicationTitle".
            this._Controller.Device.ShowUserDialog(string.Format("{0} \n\nParameter : {1}.", this._Controller.Device.ResourceProvider.GetString(message), this._Controller.Device.ResourceProvider.GetString(dataItem.Definition.Label)), "res_ApplicationTitle", MessageButtons.OK, MessageType.Critical, MessageDefault.Button1,false);
            // The rejected entry is discarded by copying the device value back, so UserValue again
            // matches the device after the dialog.
            dataItem.SetUserValue(dataItem.DeviceValue);
        }
        /// <summary>
        /// Validate the Error
        /// </summary>
        /// <param name="dataItem">identify the dataItem</param>
        /// <returns>return true/false</returns>
        public bool ValidateMessage(DataItem dataItem)
        {
            #region Check DataType
            // Returns true when the entry is invalid, after restoring the device value; entries
            // that parse, and data types other than the four below, return false.
            string dataType = dataItem.Definition.DataType;
            switch (dataType)
            {
                case "Byte":
                    {
                        byte byteValue = 0;
                        // Byte accepts 0 to 255, so "256" or "-1" fails the parse and is rejected.
                        if (!byte.TryParse(dataItem.UserValue.ToString(), out byteValue))
                        {
                            dataItem.SetUserValue(dataItem.DeviceValue);
                            return true;
                        }
                        break;
                    }
                case "UInt32":
                    {
                        uint intValue = 0;
                        // The parse alone rejects negatives, fractions and values above 4294967295
                        // for UInt32.
                        if (!uint.TryParse(dataItem.UserValue.ToString(), out intValue))
                        {
                            dataItem.SetUserValue(dataItem.DeviceValue);
                            return true;
                        }

                        break;
                    }
                case "UInt24":
                    {
                        uint intValue = 0;
                        if (!uint.TryParse(dataItem.UserValue.ToString(), out intValue))
                        {
                            dataItem.SetUserValue(dataItem.DeviceValue);
                            return true;
                        }
                        // UInt24 also caps the parsed value at 0xFFFFFF (16777215); "16777216"
                        // passes the uint parse but is rejected here.
                        if (intValue > 0xFFFFFF)
                        {
                            dataItem.SetUserValue(dataItem.DeviceValue);
                            return true;
                        }
                        break;
                    }
                case "Float":
                    float flaotValue = 0;
                    // float.TryParse uses the current culture, so the decimal separator in the
                    // entry must match that culture.
                    if (!float.TryParse(dataItem.UserValue.ToString(), out flaotValue))
                    {
                        dataItem.SetUserValue(dataItem.DeviceValue);
                        return true;
                    }
                    break;
            }
            return false;
            #endregion Check DataType
        }
    }
}
