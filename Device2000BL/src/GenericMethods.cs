using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
    /// <summary>
    /// Input checks and the error dialog of the trim method pages
    /// </summary>
    internal class GenericMethods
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
        /// <param name="controller">widget controller of the method page</param>
        /// <param name="logger">logger</param>
        public GenericMethods(IWidgetController controller, ILogger logger)
        {
            _Controller = controller;
            _Logger = logger;
        }

        /// <summary>
        /// Shows the message for the parameter and puts the device value back
        /// </summary>
        /// <param name="message">resource key of the message</param>
        /// <param name="dataItem">the parameter entered</param>
        public void DisplayInvalidMessage(string message, DataItem dataItem)
        {
            _Controller.Device.ShowUserDialog(string.Format("{0} \n\nParameter : {1}.", _Controller.Device.ResourceProvider.GetString(message), _Controller.Device.ResourceProvider.GetString(dataItem.Definition.Label)), "res_ApplicationTitle", MessageButtons.OK, MessageType.Critical, MessageDefault.Button1, false);
            dataItem.SetUserValue(dataItem.DeviceValue);
        }

        /// <summary>
        /// Checks that the entered value fits the parameter's data type
        /// </summary>
        /// <param name="dataItem">the parameter entered</param>
        /// <returns>true when the value is not valid</returns>
        public bool ValidateMessage(DataItem dataItem)
        {
            float floatValue;
            if (dataItem.Definition.DataType == "Float" && !float.TryParse(dataItem.UserValue.ToString(), out floatValue))
            {
                dataItem.SetUserValue(dataItem.DeviceValue);
                return true;
            }
            return false;
        }
    }
}
