using DPI.DTM;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace Device2000BL
{
    /// <summary>
    /// Class LabelForTankLinPrintItem definition
    /// </summary>
    public class LabelForTankLinPrintItem : SimplePrintItem
    {
        #region Constructors

        /// <summary>
        /// Constructor for initializing primary attributes.
        /// </summary>
        /// <param name="name">variable name</param>
        /// <param name="dtm">An instance of the current node's DTM</param>       
        public LabelForTankLinPrintItem(string name, DeviceDTMBase dtm, ILogger logger)
            : base(name, dtm, logger)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Function to Read the variable.
        /// </summary>
        /// <param name="callback">PrintItemReadDelegate</param>
        public override void Read(PrintItemReadDelegate callback)
        {
            if (_Dtm == null)
            {
                _Log.Error("LabelForTankLinPrintItem :: Read :  _Dtm  is Null");
                return;
            }
            if (_Name == "TANK_H1")
            {
                _Label = _Dtm.GetLocalizedString("TANK_H1_Cone_label");
            }
            if (base.Name == "TANK_H2_D")
            {
                _Label = _Dtm.GetLocalizedString("TANK_H2_Cone_label");
            }
            if (base.Name == "TANK_H2_L")
            {
                _Label = _Dtm.GetLocalizedString("TANK_H2L_cone_label");
            }

            base.Read(callback);
        }
        #endregion
    }
   
        /// <summary>
    /// Display the Sensor tank height column label name when the transfer function is Sphere
    /// </summary>
     public class LabelForTankLinSpherePrintItem : SimplePrintItem
     {
        #region Constructors

         /// <summary>
         /// Constructor for initializing primary attributes.
         /// </summary>
         /// <param name="name">variable name</param>
         /// <param name="dtm">An instance of the current node's DTM</param>       
         public LabelForTankLinSpherePrintItem(string name, DeviceDTMBase dtm, ILogger logger)
             : base(name, dtm, logger)
         {
         }

         #endregion

         #region Methods

         /// <summary>
         /// Function to Read the variable.
         /// </summary>
         /// <param name="callback">PrintItemReadDelegate</param>
         public override void Read(PrintItemReadDelegate callback)
         {
             if (_Dtm == null)
             {
                 _Log.Error("LabelForTankLinSpherePrintItem :: Read :  _Dtm  is Null");
                 return;
             }
             if (base.Name == "TANK_H2_L")
             {
                 _Label = _Dtm.GetLocalizedString("TANK_H2L_Sphere_label");
             }

             base.Read(callback);
         }
         #endregion
     }
    
    }
