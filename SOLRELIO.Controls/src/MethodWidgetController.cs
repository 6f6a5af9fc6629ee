namespace SOLRELIO.Controls
{
    using System.Linq;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class MethodWidgetController : WidgetController
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WidgetController" /> class
        /// </summary>
        /// <param name="device">The device that the widget belongs to.</param>
        /// <param name="logger">The logger.</param>
        public MethodWidgetController(IClientDevice device,  ILogger logger)
            :base(device, logger)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Gets a given control, searching by the control's name, in the widget
        /// <param name="name">The controls name</param>
        /// <returns>A control</returns>
        /// </summary>
        public override IControl GetControl(string name)
        {
            if (_ControlDictionary != null && _ControlDictionary.ContainsKey(name) && _ControlDictionary[name].Count > 0)
            {
                return _ControlDictionary[name].Last();
            }
           
            return null;
        }

        /// <summary>
        ///     Unsubscribes the widget and cancels the outstanding device requests of its session.
        /// </summary>
        public override void CancelRequests()
        {
            UnSubscribe();
            if (_Device != null)
            {
                _Device.CancelRequests(_SessionID, false);
            }
        }

        #endregion
    }
}
