using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Provide the implementation to display the popup. It implements the interface IOperation to be consistent with other operation required by the Device.
    /// </summary>
    public class PopupOperation : OperationBase
    {
        /// <summary>
        /// Defines the Popup Operation Definition
        /// </summary>
        PopUpOperationDefinition _Definition;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="definition">PopUpOperationDefinition</param>
        /// <param name="widgetController">WidgetController</param>
        /// <param name="logger">ILogger</param>
        public PopupOperation(PopUpOperationDefinition definition, IWidgetController widgetController, ILogger logger)
            : base(definition, widgetController, logger)
        {
            // remember the definition for later
            _Definition = definition;
        }

        /// <summary>
        /// Method call to execute the popup operation;
        /// </summary>
        /// <returns>Returns whether the execution succeed</returns>
        public override bool Execute()
        {
            // first have a duplicate guard
            if (_Definition == null || string.IsNullOrEmpty(_Definition.Widget))
            {
                _Log.Error("PopupOperation :: Execute : Failed to launch popup. Definition or widget is null", LogType.Application);
                return false;
            }

            // next take care of the null device object
            if (_Device == null)
            {
                _Log.Error(string.Format("PopupOperation :: Execute : Failed to launch popup {0}. Device object is null.", _Definition.Widget), LogType.Application);
                return false;
            }

            // next deactive the widget controller, this allow to widget to have controller that can be deactivated and reactivated
            if (_WidgetController != null)
            {
                _WidgetController.Deactivate();
            }

            _Device.LaunchPopup(_Definition.Widget);

            return true;
        }
    }
}
