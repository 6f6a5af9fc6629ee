/*
 * Reads the device's tank linearization table in two asynchronous reads and passes the result to
 * FreeTankTableHelper. The first read fetches the step count, using plain item names for REV4 and
 * "DP" prefixed names for REV5. The count is capped and turned into lists of X and Y item names.
 * The second read requests those names plus the maximum measured value. Both name lists and the
 * second read's results go into static FreeTankTableHelper properties before the method-complete
 * page is added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using DTM4000;
using SOLRELIO.Common.Enums;

namespace Device4000BL
{
    public class ReadLinearizationTableMethod : SOLRELIO.Controls.MethodPage
    {

        /// <summary>
        /// Holds the step count from the most recent first-stage read on the instance.
        /// UInt16.TryParse sets it to 0 when the value does not parse.
        /// </summary>
        private ushort _NumberOfLineSteps = 0;

        public ReadLinearizationTableMethod(ILogger logger)
            : base(logger)
        { }

        
        /// <summary>
        /// Only sets the prompt text; no device access happens until OnNext.
        /// </summary>
        public override void Enter()
        {
            StaticTextBlock warningLabel = Controller.GetControl(WizardDefs.WidgetBinding.WarningMessage) as StaticTextBlock;
            if (warningLabel != null)
            {
                warningLabel.SetLabelText(Controller.ResourceProvider.GetString("click_next_to_read_label"));
            }
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {

            StaticTextBlock warningLabel = Controller.GetControl(WizardDefs.WidgetBinding.WarningMessage) as StaticTextBlock;
            if (warningLabel != null)
            {
                warningLabel.SetLabelText(Controller.ResourceProvider.GetString("reading_table_please_wait_label"));
            }
            // Wait is set last, so the button ends in the Wait state while the reads run.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.Wait);
            // These lists are local and captured by both callbacks, so the second callback sees
            // what the first one filled in.
            string _XDataItem = string.Empty;
            string _YDataItem = string.Empty;
            List<string> _xValueCollection = new List<string>();
            List<string> _yValueCollection = new List<string>();

            if (null == Controller)
            {
                _Log.Error("ReadLineariztionTableMethod :: OnNext : Controller is null", LogType.FILE);
                return;
            }

            SOLRELIO.Data.ItemCollection itemsToRead = new SOLRELIO.Data.ItemCollection();
            // Only REV4 and REV5 add a step-count item. The same revision test chooses the item
            // names in both callbacks.
            if (DTM4000DeviceFinder._SoftwareRevision == StdDevRevision.STD4000_REV4)
            {
            itemsToRead.Add(new SOLRELIO.Data.Item("TankLinearizationSteps"));
            }
            else if (DTM4000DeviceFinder._SoftwareRevision == StdDevRevision.STD4000_REV5)
            {
                itemsToRead.Add(new SOLRELIO.Data.Item("DPTankLinearizationSteps"));
            }
            Controller.ReadAsync(new SOLRELIO.Common.OperationContext(),
            itemsToRead,
            delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                if (null == readResponse || null == readResponse.ResultCollection)
                {
                    _Log.Error("ReadLinearizationTableMethod :: OnNext : readResponse or ResultCollection is null", LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.ErrorPage);
                    callback.Invoke();
                    return;
                }
                if (SOLRELIO.Common.StatusCode.IsError(readResponse.Status))
                {
                    _Log.Debug(String.Format("ReadLinearizationTableMethod :: OnNext : Read response failed. Response code {0} is received", readResponse.Status.Code), LogType.FILE);
                    Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, WizardDefs.MethodPage.MethodCancelledPage, WizardDefs.MethodPage.ErrorPage, callback);
                    return;
                }

                if (DTM4000DeviceFinder._SoftwareRevision == StdDevRevision.STD4000_REV4)
                {
                // A null step value leaves both name lists empty, so the second read requests only
                // the maximum measured value.
                if (null != ((ItemValue)readResponse.ResultCollection["TankLinearizationSteps"]).Value)
                {
                    UInt16.TryParse(((ItemValue)readResponse.ResultCollection["TankLinearizationSteps"]).Value.ToString(),
                         out _NumberOfLineSteps);

                    int index = 1;
                    // The row count is capped at the revision's table row limit.
                    if (_NumberOfLineSteps > TableMaximumRowLimit.HART4000Device)
                    {
                        index = TableMaximumRowLimit.HART4000Device;
                    }
                    else
                    {
                        index = _NumberOfLineSteps;
                    }

                    // Names run from index 0 to index - 2. For example, 5 steps give
                    // "FreeTankValuesX0" to "FreeTankValuesX3" and the matching Y names, while a
                    // count of 0 or 1 adds none.
                    for (int i = 0; i < index - 1; i++ )
                    {
                        _XDataItem = string.Format("{0}{1}", "FreeTankValuesX", i);
                        _YDataItem = string.Format("{0}{1}", "FreeTankValuesY", i);
                        _xValueCollection.Add(_XDataItem);
                        _yValueCollection.Add(_YDataItem);
                    }

                }
                }
                else if (DTM4000DeviceFinder._SoftwareRevision == StdDevRevision.STD4000_REV5)
                {
                    if (null != ((ItemValue)readResponse.ResultCollection["DPTankLinearizationSteps"]).Value)
                    {
                        UInt16.TryParse(((ItemValue)readResponse.ResultCollection["DPTankLinearizationSteps"]).Value.ToString(),
                             out _NumberOfLineSteps);

                        int index = 1;
                        if (_NumberOfLineSteps > TableMaximumRowLimit.HART4000DPDevice)
                        {
                            index = TableMaximumRowLimit.HART4000DPDevice;
                        }
                        else
                        {
                            index = _NumberOfLineSteps;
                        }

                        // Same naming as REV4 but with the "DP" prefix and the DP row limit.
                        for (int i = 0; i < index - 1; i++)
                        {
                        _XDataItem = string.Format("{0}{1}", "DPFreeTankValuesX", i);
                        _YDataItem = string.Format("{0}{1}", "DPFreeTankValuesY", i);
                        _xValueCollection.Add(_XDataItem);
                        _yValueCollection.Add(_YDataItem);
                    }

                }
                }

                // The same collection is reused: the step-count item is cleared, then all X names,
                // all Y names and the revision's maximum value item are added, in that order.
                itemsToRead.Clear();
                itemsToRead.AddItems(_xValueCollection.ToArray());
                itemsToRead.AddItems(_yValueCollection.ToArray());
                if (DTM4000DeviceFinder._SoftwareRevision == StdDevRevision.STD4000_REV4)
                {
                    itemsToRead.Add(new SOLRELIO.Data.Item("TankLinMaxMeasuredValue"));
                }
                else if (DTM4000DeviceFinder._SoftwareRevision == StdDevRevision.STD4000_REV5)
                {
                    itemsToRead.Add(new SOLRELIO.Data.Item("DPTankLinMaxMeasuredValue"));
                }
                Controller.ReadAsync(new SOLRELIO.Common.OperationContext(),
                itemsToRead,
                delegate(SOLRELIO.Client.ReadResponse readVariablesResponse)
                {
                    // Failures are handled as in the first read: a null response goes to
                    // ErrorPage, and an error status goes through
                    // LoadAbortOrErrorPageAfterReadFail.
                    if (null == readVariablesResponse || null == readVariablesResponse.ResultCollection)
                    {
                        _Log.Error("ReadLinearizationTableMethod :: OnNext : readVariablesResponse or ResultCollection is null", LogType.FILE);
                        Wizard.AddMethodPage(WizardDefs.MethodPage.ErrorPage);
                        callback.Invoke();
                        return;
                    }
                    if (SOLRELIO.Common.StatusCode.IsError(readVariablesResponse.Status))
                    {
                        _Log.Debug(String.Format("ReadLinearizationTableMethod :: OnNext : Read response failed. Response code {0} is received", readVariablesResponse.Status.Code), LogType.FILE);
                        Wizard.LoadAbortOrErrorPageAfterReadFail(readVariablesResponse, string.Empty, WizardDefs.MethodPage.MethodCancelledPage, WizardDefs.MethodPage.ErrorPage, callback);
                        return;
                    }
                    // A one-entry dictionary keyed by the X name list, with the Y list as its
                    // value. These static properties keep the data after this page is gone.
                    FreeTankTableHelper.FreeTankVariableList = new Dictionary<List<string>, List<string>> { { _xValueCollection, _yValueCollection } };
                    FreeTankTableHelper.FreeTankTableMethodName = WizardDefs.MethodPage.ReadMethod;
                    FreeTankTableHelper.ReadItemValueList = readVariablesResponse.ResultCollection;
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCompletePage);
                    callback.Invoke();

                });
        });
        }
    }
}
