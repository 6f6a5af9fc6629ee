/*
 * Resets the device's free tank linearization table to a simple default when the user presses
 * Next. OnNext takes the row list cached in FreeTankTableHelper and reads the device's maximum
 * measured value. It then writes every X point as 0 except X0 at 100, and every Y point as 0
 * except Y0 at that maximum, together with the linearization type and step count. After the write
 * it reads back the dummy and first-point X and Y items and stores them and the method name in
 * FreeTankTableHelper. Item names are chosen from DTM4000DeviceFinder._SoftwareRevision, which
 * Is4000Device keeps updated, and only revisions 40 and 50 have names here.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using DTM4000;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Device4000BL
{
    /// <summary>
    /// This is a custom method page used for ClearTankLinearizationTable Method.
    /// </summary>
    public class ClearTankLinearizationTable : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearTankLinearizationTable"/> class.
        /// </summary>
        /// <param name="logger">a​ logger instance</param>
        public ClearTankLinearizationTable(SOLRELIO.Util.ILogger logger) : base(logger)
        {

        }

        /// <summary>
        /// Custom logic to handle on page entered.
        /// </summary>
        public override void Enter()
        {
            //set expert hint labale text here
            StaticTextBlock control = Controller.GetControl("WarningMessage") as StaticTextBlock;
            // The prompt is set only when a StaticTextBlock named WarningMessage is found;
            // otherwise the page is entered without it.
            if (control != null)
                control.SetLabelText(Controller.ResourceProvider.GetString("click_next_to_clear_label"));
        }

        /// <summary>
        /// Custom logic for Next button action on baseform.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            StaticTextBlock control = Controller.GetControl("WarningMessage") as StaticTextBlock;
            if (control != null)
                control.SetLabelText(Controller.ResourceProvider.GetString("clearing_table_please_wait_label"));
            // From here the page waits on the asynchronous chain below, and it only moves on when
            // one of its branches invokes callback or hands callback to a wizard helper.
            Wizard.SetActionButtonState(MethodPageButtonState.PROCEED);

            // FreeTankDataItem is read through the helper type, so it is shared state rather than
            // page state. When it is null, nothing is read or written and the method ends at
            // MethodCancelledPage.
            List<FreeTankDataItem> AllTableValues = FreeTankTableHelper.FreeTankDataItem;
            if (AllTableValues == null)
            {
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }


            // Each row is split into its X item and its Y item. The write loops below choose
            // values by item name, not by position in these lists.
            List<TankDataItem> xValueList = AllTableValues.Select(lst => lst.XValueItem).ToList();
            List<TankDataItem> yValueList = AllTableValues.Select(lst => lst.YValueItem).ToList();


            ItemCollection itmcoll = new ItemCollection();
            // Only the item for the current revision is requested. For any revision other than 40
            // or 50 the collection stays empty, so if the read itself succeeds no value is found
            // and the page ends at MethodCancelledPage.
            if (DTM4000DeviceFinder._SoftwareRevision == 40)
            {
                itmcoll.Add(new SOLRELIO.Data.Item("TankLinMaxMeasuredValue"));
            }
            else if (DTM4000DeviceFinder._SoftwareRevision == 50)
            {
                itmcoll.Add(new SOLRELIO.Data.Item("DPTankLinMaxMeasuredValue"));
            }


            Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID }, itmcoll, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("ClearTankLinearizationTable :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.INTERNAL);
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }
                // An error status goes to the helper that chooses between MethodCancelledPage and
                // ErrorPage; callback is handed to it instead of being invoked here.
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("ClearTankLinearizationTable :: OnNext : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.INTERNAL);
                    Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, "MethodCancelledPage", "ErrorPage", callback);
                    return;
                }

                ItemValueResult readValue = null;
                // The value is looked up by the same revision-specific name that was requested.
                // FirstOrDefault yields null when that item is absent from the results.
                if (DTM4000DeviceFinder._SoftwareRevision == 40)
                {
                    readValue = readResponse.ResultCollection.Where(RC => RC.Name == "TankLinMaxMeasuredValue").FirstOrDefault();
                }
                else if (DTM4000DeviceFinder._SoftwareRevision == 50)
                {
                    readValue = readResponse.ResultCollection.Where(RC => RC.Name == "DPTankLinMaxMeasuredValue").FirstOrDefault();
                }

                if (readValue == null || readValue.Value == null)
                {
                    _Log.Error("ClearTankLinearizationTable :: OnNext : itemValueResult or  itemValueResult.Value is Null.", LogType.INTERNAL);
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }
                ItemValueCollection writeCollection = new ItemValueCollection();

                // Every X point becomes 0 except the first one, which becomes 100. Example: rows
                // X0, X1 and X2 are written as 100, 0 and 0.
                foreach (TankDataItem xitem in xValueList)
                {
                    if (xitem.DataItemName.Equals("FreeTankValuesX0") || xitem.DataItemName.Equals("DPFreeTankValuesX0"))
                    {
                        writeCollection.Add(new SOLRELIO.Data.ItemValue(xitem.DataItemName, 100.0));
                    }
                    else
                    {
                        writeCollection.Add(new SOLRELIO.Data.ItemValue(xitem.DataItemName, 0.0));
                    }
                }
                foreach (TankDataItem yitem in yValueList)
                {
                    // Y0 receives the maximum measured value read above, and every other Y point
                    // becomes 0. Example: a read value of 250.5 with three rows leaves the points
                    // (100, 250.5), (0, 0) and (0, 0). If the value's text does not parse as a
                    // double, Y0 is left out of the write entirely.
                    if (yitem.DataItemName.Equals("FreeTankValuesY0") || yitem.DataItemName.Equals("DPFreeTankValuesY0"))
                    {
                        double value = 0.0;
                        if (double.TryParse(readValue.Value.ToString(), out value))
                        {
                            writeCollection.Add(new SOLRELIO.Data.ItemValue(yitem.DataItemName, value));
                        }
                    }
                    else
                    {
                        writeCollection.Add(new SOLRELIO.Data.ItemValue(yitem.DataItemName, 0.0));
                    }
                }

                // TankLinType is written as 4 for both revisions. The step count of 2 uses a
                // revision-specific name, and for any other revision no step count is written.
                writeCollection.Add(new SOLRELIO.Data.ItemValue("TankLinType", Convert.ToInt32(4)));

                if (DTM4000DeviceFinder._SoftwareRevision == 40)
                {
                    writeCollection.Add(new SOLRELIO.Data.ItemValue("TankLinearizationSteps", Convert.ToInt32(2)));
                }
                else if (DTM4000DeviceFinder._SoftwareRevision == 50)
                {
                    writeCollection.Add(new SOLRELIO.Data.ItemValue("DPTankLinearizationSteps", Convert.ToInt32(2)));
                }

                Controller.WriteAsync(new OperationContext(), writeCollection, writeResponse =>
                {
                    if (writeResponse == null || writeResponse.Status == null)
                    {
                        _Log.Error("ClearTankLinearizationTable :: OnNext : writeResponse or  writeResponse.Status is Null.", LogType.INTERNAL);
                        Wizard.AddMethodPage("MethodCancelledPage");
                        callback();
                        return;
                    }

                    // A status equal to 0x13EC is let through like success, so that response still
                    // reaches the read-back below. Any other error status goes to the
                    // abort-or-error helper.
                    if (StatusCode.IsError(writeResponse.Status) && writeResponse.Status != 0x13EC)
                    {
                        _Log.Error(string.Format("ClearTankLinearizationTable :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.INTERNAL);
                        Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "MethodCancelledPage", "ErrorPage", callback);
                        return;
                    }

                    // Reads back the dummy entries and the first X and Y points. The dummy names
                    // are the same for both revisions, while the first-point names carry the DP
                    // prefix for revision 50.
                    ItemCollection linTableItemCollection = new ItemCollection();

                    if (DTM4000DeviceFinder._SoftwareRevision == 40)
                    {

                        linTableItemCollection.Add(new SOLRELIO.Data.Item("FreeTankValuesXDummy"));
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("FreeTankValuesX0"));
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("FreeTankValuesYDummy"));
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("FreeTankValuesY0"));
                    }
                    else if (DTM4000DeviceFinder._SoftwareRevision == 50)
                    {
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("FreeTankValuesXDummy"));
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("DPFreeTankValuesX0"));
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("FreeTankValuesYDummy"));
                        linTableItemCollection.Add(new SOLRELIO.Data.Item("DPFreeTankValuesY0"));
                    }

                    Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID }, linTableItemCollection, readVariablesResponse =>
                    {
                        if (readVariablesResponse == null || readVariablesResponse.ResultCollection == null)
                        {
                            _Log.Error("ClearTankLinearizationTable :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.INTERNAL);
                            Wizard.AddMethodPage("MethodCancelledPage");
                            callback();
                            return;
                        }
                        if (StatusCode.IsError(readVariablesResponse.Status))
                        {
                            _Log.Error(string.Format("ClearTankLinearizationTable :: OnNext : Read is Failed , Response code : {0}", readVariablesResponse.Status.Code), LogType.INTERNAL);
                            Wizard.LoadAbortOrErrorPageAfterReadFail(readVariablesResponse, string.Empty, "MethodCancelledPage", "ErrorPage", callback);
                            return;
                        }
                        // The method name and read-back results are stored before
                        // MethodCompletePage is added and callback is invoked, so they are already
                        // in place when the wizard moves on.
                        FreeTankTableHelper.FreeTankTableMethodName = "ClearMethod";
                        FreeTankTableHelper.ReadItemValueList = readVariablesResponse.ResultCollection;
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                        return;
                    });
                });
            });
        }
    }

}
