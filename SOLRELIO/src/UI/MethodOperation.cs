using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Method operation object dervided from IOperation.
    /// </summary>
    public class MethodOperation : OperationBase
    {
        private MethodOperationDefinition _Definition = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="definition">MethodOperationDefinition object.</param>
        /// <param name="widgetController">IWidgetController object.</param>
        /// <param name="logger">ILogger object.</param>
        public MethodOperation(MethodOperationDefinition definition, IWidgetController widgetController, ILogger logger)
            :base(definition, widgetController, logger)
        {
            _Definition = definition;
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <returns>true on success, else false.</returns>
        public override bool Execute()
        {
            if (_Definition == null || string.IsNullOrEmpty(_Definition.Widget))
            {
                _Log.Error("MethodOperation :: Execute : Failed to launch method. Definition or widget is null", LogType.Application);
                return false;
            }

            if (_Device == null)
            {
                _Log.Error(string.Format("MethodOperation :: Execute : Failed to launch method {0}. Device object is null.", _Definition.Widget), LogType.Application);
                return false;
            }

            //Deactivate the Widget which launching the Method as it may stop read asyn thread.
            if (_WidgetController != null)
            {
                _WidgetController.Deactivate();
            }

            _Device.LaunchMethod(_Definition.Widget);
            return true;
        }
    }
}
