using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using DPI.DTM;
using SOLRELIO.Util;
using DTM4000;

namespace Device4000BL
{
    /// <summary>
    /// Common class for variables which shows help string
    /// instead of variable value in offline print
    /// </summary>
    public class HelpStringForPrintItem : SimplePrintItem
    {
        #region Constructor & Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpStringForPrintItem"/> class.
        /// </summary>
        public HelpStringForPrintItem(string name, DeviceDTMBase dtm, ILogger logger) :
            base(name, dtm, logger)
        {
        }

        /// <summary>
        /// Perform a device Read of all variables mapped to this
        /// print item.
        /// </summary>
        public override void Read(PrintItemReadDelegate callback)
        {
            if (_Dtm == null)
            {
                _Log.Error("HelpStringForPrintItem :: Read :  _Dtm  is Null", LogType.INTERNAL);
                return;
            }
            if (_Name == "PressureUnit")
            {
                _Description = _Dtm.GetLocalizedString("pressure_unit_tt_help");
            }
            if (Name == "PVDamping")
            {
                _Description = _Dtm.GetLocalizedString("damping_tt_help");
            }
            if (Name == "PVUpperSensorLimit")
            {
                _Description = _Dtm.GetLocalizedString("upper_sensor_limit_tt_help");
            }
            if (Name == "PVLowerSensorLimit")
            {
                _Description = _Dtm.GetLocalizedString("lower_sensor_limit_tt_help");
            }
            if (Name == "PVMinimumSpan")
            {
                _Description = _Dtm.GetLocalizedString("minimum_span_tt_help");
            }
            base.Read(callback);
        }

        #endregion
    }

}
