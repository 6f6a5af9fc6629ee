/*
 * Shows the outcome of a request to insert a row into the free tank linearization table. Enter
 * picks a message from the selected row index in FreeTankTableHelper and compares the row count
 * with the limit for the detected software revision. On success it records "InsertRowMethod" in
 * the shared FreeTankTableHelper.FreeTankTableMethodName. OnNext always queues
 * "MethodCompletePage".
 */
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    public class InsertRowTankLinearizationTable : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the InsertRowTankLinearizationTable class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public InsertRowTankLinearizationTable(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// This API is called when the method page is entered
        /// </summary>
        public override void Enter()
        {
            this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
            StaticTextBlock insertRowMessage = this.Controller.GetControl("WarningMessage") as StaticTextBlock;
            // A negative SeletcedTableIndex gets the not-selected message in the else branch.
            if (FreeTankTableHelper.SeletcedTableIndex >= 0)
            {
                if (insertRowMessage!=null)
                {
                    // Index 0 is refused with its own message and records no method name.
                    if (FreeTankTableHelper.SeletcedTableIndex == 0)
                    {
                        insertRowMessage.SetLabelText(this.Controller.ResourceProvider.GetString("Zero_Row_Index_Selected_label"));

                        return;
                    }

                    // The table counts as full only when its row count equals the limit for the
                    // revision that matches DTM4000DeviceFinder._SoftwareRevision; a count at the
                    // HART4000DP limit on a HART4000 revision is not full.
                    if ((FreeTankTableHelper.FreeTankDataItem.Count == TableMaximumRowLimit.HART4000Device && DTM4000.DTM4000DeviceFinder._SoftwareRevision == SoftwareRevision.HART4000Device) || (FreeTankTableHelper.FreeTankDataItem.Count == TableMaximumRowLimit.HART4000DPDevice && DTM4000.DTM4000DeviceFinder._SoftwareRevision == SoftwareRevision.HART4000DPDevice))
                    {
                        insertRowMessage.SetLabelText(this.Controller.ResourceProvider.GetString("Table_Row_exceed_label"));

                        return;
                    }
                         // Only this branch sets the shared method name, and only when the warning
                         // control was found.
                         insertRowMessage.SetLabelText(this.Controller.ResourceProvider.GetString("Insert_Row_Successfully_label"));
                        FreeTankTableHelper.FreeTankTableMethodName = "InsertRowMethod";
                }
            }
            else
            {
                if (insertRowMessage != null)
                {
                    insertRowMessage.SetLabelText(this.Controller.ResourceProvider.GetString("Tabel_Row_not_selected__for_insert_label"));
                }
            }

        }

        /// <summary>
        /// This API is called when the finish button is pressed from previous page.
        /// </summary>
        /// <param name="callback">delegate callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Queued whichever message Enter showed, including the refusal messages.
            this.Wizard.AddMethodPage("MethodCompletePage");
            callback();
        }
    }
}
