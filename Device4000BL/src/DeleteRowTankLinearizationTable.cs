using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using DTM4000;
using System;
using System.Linq;

namespace Device4000BL
{
    /// <summary>
    /// This is a custom method page used for DeleteRowBaseForm Method.
    /// </summary>
    public class DeleteRowTankLinearizationTable : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteRowTankLinearizationTable"/> class.
        /// </summary>
        /// <param name="logger">a​ logger instance</param>
        public DeleteRowTankLinearizationTable(SOLRELIO.Util.ILogger logger) : base(logger)
        {

        }

        /// <summary>
        /// Custom logic to handle on page entered.
        /// </summary>
        public override void Enter()
        {
            Wizard.SetActionButtonState(MethodPageButtonState.PROCEED);
            //set expert hint labale text here
            StaticTextBlock control = Controller.GetControl("WarningMessage") as StaticTextBlock;

            if(FreeTankTableHelper.FreeTankDataItem.Count < 3 && FreeTankTableHelper.SeletcedTableIndex >= 0)
            {
                if (control != null)
                    control.SetLabelText(Controller.ResourceProvider.GetString("Selected_Row_Cannot_be_Deleted_label"));
            }
            else if(FreeTankTableHelper.SeletcedTableIndex >= 0)
            {
                if (control != null)
                {
                    control.SetLabelText(Controller.ResourceProvider.GetString("Deleted_Row_Successfully_label"));
                    FreeTankTableHelper.FreeTankTableMethodName = "DeleteRowMethod";
                }
            }
            else
            {
                if (control != null)
                    control.SetLabelText(Controller.ResourceProvider.GetString("Tabel_Row_not_selected_for_delete_label"));
            }

        }
        /// <summary>
        /// Custom logic for Next button action on baseform.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.AddMethodPage("MethodCompletePage");
            callback();
        }

    }

}
