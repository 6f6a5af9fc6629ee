/*
 * Lets the user enter a loop current value, writes it to the device and routes the wizard by the
 * write status. Enter reads "LoopCurrent", shows it to three decimals and then re-enables the
 * page. OnNext validates the entry, stores it as the controller object "UserLoopCurrentValue",
 * disables the widgets and writes it. Enter later compares that stored object with a fresh
 * reading. The controller object "use_abort_method" records whether a first successful write has
 * already swapped the wizard's abort method, and OnCancel picks its abort page from
 * "IsReturnToNormalAbortRemoved".
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Common.Enums;
namespace Device4000BL
{
    class EnterLoopCurrentValue : SOLRELIO.Controls.MethodPage
    {

        #region MethodPage Overrides


        public EnterLoopCurrentValue(ILogger logger):base(logger)
        {
        }

        /// <summary>
        /// Shows the device's loop value, or the user's earlier entry when it differs from the
        /// reading, once the asynchronous read returns. The action button and widgets are switched
        /// back to normal only at the end of a read that passes the null and error checks.
        /// </summary>
        public override void Enter()
        {

            if (null == Controller)
            {
                _Log.Error("EnterLoopCurrentValue :: Enter : Controller is null", LogType.FILE);
                return;
            }


            SOLRELIO.Data.ItemCollection itemsToRead = new SOLRELIO.Data.ItemCollection();
            itemsToRead.Add(new SOLRELIO.Data.Item("LoopCurrent"));

            Controller.ReadAsync(new SOLRELIO.Common.OperationContext()
            {
                SessionID = this.Controller.SessionID,
                OperationMode = OperationMode.Active,
                Priority = SOLRELIO.Core.Priorities.Normal
            },
            itemsToRead,
            delegate(SOLRELIO.Client.ReadResponse readResponse)
            {


                // Controller is tested again inside the callback because the callback runs after
                // ReadAsync has returned, not during this call.
                if (null == Controller)
                {
                    _Log.Error("EnterLoopCurrentValue :: Enter : Controller is null.", LogType.FILE);
                    return;
                }
                if (null == readResponse || null == readResponse.ResultCollection)
                {
                    _Log.Error("EnterLoopCurrentValue :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.FILE);
                    return;
                }
                if (SOLRELIO.Common.StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("EnterLoopCurrentValue :: Enter : Read is Failed , Response code : {0}",
                                            readResponse.Status.Code), LogType.FILE);
                    return;
                }

                // A missing or null "LoopCurrent" result skips the display update but still
                // re-enables the page below.
                if (readResponse.ResultCollection.Contains("LoopCurrent") && (readResponse.ResultCollection["LoopCurrent"].Value != null))
                {
                    double readValue;
                    SOLRELIO.Data.IDataItem loopCurrentObject = (SOLRELIO.Data.IDataItem)Controller.GetItem("LoopCurrent");

                    bool Result = double.TryParse(((SOLRELIO.Data.ItemValue)readResponse.ResultCollection["LoopCurrent"]).Value.ToString(), out readValue);
                    // Both strings carry three decimals: a reading of 12.3456 gives "12.346" and
                    // 4.0004 gives "4.000". They are compared with the stored entry through object
                    // Equals, so only a string with the same text matches.
                    object roundReadValue = string.Format("{0:0.000}", Math.Round(readValue, 3));
                    object TruncatedReadValue  = string.Format("{0:0.000}", readValue);

                    if (!Result)
                    {
                        _Log.Error("EnterLoopCurrentValue :: Enter : Loop Current value conversion is failed", LogType.FILE);
                        return;
                    }

                    // OnNext stores this before each write attempt; null means no entry has been
                    // stored yet.
                    object userValue = Controller.GetObject("UserLoopCurrentValue");

                    if (null == userValue)
                    {
                    loopCurrentObject.SetValue(roundReadValue);

                    }
                    else if (roundReadValue.Equals(userValue) || TruncatedReadValue.Equals(userValue))
                    {
                        loopCurrentObject.SetValue(roundReadValue);
                    }
                    else
                    {
                        // The entry differs from the reading, so the user's own value is shown
                        // again to three decimals and marked hot. An entry that does not parse
                        // becomes 0 and shows as "0.000".
                        double userValueParsed;
                        double.TryParse(userValue.ToString(), out userValueParsed);
                        loopCurrentObject.SetValue(String.Format("{0:0.000}", Math.Round(userValueParsed, 3)));
                        loopCurrentObject.IsHot = true;
                    }
                }
                Wizard.SetActionButtonState(MethodPageButtonState.Normal);
                Wizard.IsWidgetEnabled = true;
            });
        }

        /// <summary>
        /// Failed validation keeps the page open: the Normal button state is restored and the
        /// callback is not called. Parse failures and write results move the wizard on by adding a
        /// page and then invoking the callback.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Wait);

            if (null == Controller)
            {
                _Log.Error("EnterLoopCurrentValue :: OnNext : Controller is null", LogType.FILE);
                return;
            }

            GenericMethods _GenericMethods= new GenericMethods(Controller, _Log);
            SOLRELIO.Data.DataItemCollection dataItemCollection = Controller.BindableItemCollection;
            if (null == dataItemCollection)
            {
                _Log.Error("EnterLoopCurrentValue :: OnNext : DataCollection is Null", LogType.FILE);
                return;
            }

            SOLRELIO.Controls.DataItem loopCurrentObject = dataItemCollection["LoopCurrent"] as SOLRELIO.Controls.DataItem;

            // Either Value or UserValue being null cancels the method instead of staying on the
            // page.
            if (loopCurrentObject.Value == null || loopCurrentObject.UserValue == null)
            {
                _Log.Error("EnterLoopCurrentValue :: OnNext : LoopCurrent.UserValue is Null", LogType.FILE);
                Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                callback.Invoke();
                return;

            }
            // This is stored before validation, so even a rejected entry is what Enter compares
            // against on its next read.
            Controller.SetObject("UserLoopCurrentValue", loopCurrentObject.UserValue);

            // An empty entry and a lone "-" or "." each get their own message and leave the page
            // waiting for a new entry.
            if (loopCurrentObject.UserValue.Equals(String.Empty) ||
                loopCurrentObject.UserValue.Equals("-") ||
                loopCurrentObject.UserValue.Equals("."))
            {
                if (loopCurrentObject.UserValue.Equals(String.Empty))
                {
                   
                    _GenericMethods.DisplayInvalidMessage(WizardDefs.Labels.EmptyValueNotAllowedLabel, (DataItem)loopCurrentObject);
                }
                if (loopCurrentObject.UserValue.Equals("-") || loopCurrentObject.UserValue.Equals("."))
                {
                    _GenericMethods.DisplayInvalidMessage(WizardDefs.Labels.ResCharacterDoesNotMatchInputMask,(DataItem)loopCurrentObject);

                }
                Wizard.SetActionButtonState(MethodPageButtonState.Normal);
                return;

            }
            //For Validation Message  
            
            if (_GenericMethods.ValidateMessage(loopCurrentObject))
            {
                _GenericMethods.DisplayInvalidMessage(WizardDefs.Labels.ResEnteredvalueExceeds, (DataItem)loopCurrentObject);
                Wizard.SetActionButtonState(MethodPageButtonState.Normal);
                return;
            }

            float loopCurrent;
            // The parse only confirms the text is numeric; the original UserValue, not the float,
            // is what gets written.
            if (!float.TryParse(loopCurrentObject.UserValue.ToString(), out loopCurrent))
            {
                _Log.Error(String.Format("EntermAoutputValue :: OnNext : Failed to TryParse the object {0}", loopCurrentObject.UserValue.ToString()), LogType.FILE);
                Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                callback.Invoke();
                return;
            }

            // The widgets stay disabled here; only a later Enter whose read succeeds re-enables
            // them.
            Wizard.IsWidgetEnabled = false;

            SOLRELIO.Data.ItemValueCollection itemsToWrite = new SOLRELIO.Data.ItemValueCollection();
            itemsToWrite.Add(new SOLRELIO.Data.ItemValue("LoopCurrent", loopCurrentObject.UserValue));

            Controller.WriteAsync(new OperationContext()
            {
                OperationMode = OperationMode.Active,
                SessionID = this.Controller.SessionID,

            }, itemsToWrite, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {

                if (null == Controller)
                {
                    _Log.Error("EnterLoopCurrentValue :: OnNext : Controller is null", LogType.FILE);
                    return;
                }

                if (null == writeResponse || null == writeResponse.ResultCollection)
                {
                    _Log.Error("EnterLoopCurrentValue :: OnNext : writeResponse or writeResponse.ResultCollection is Null.", LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                    callback.Invoke();
                    return;
                }

                // A value equal to 0 marks the first write on this path. Once it has been set to
                // 1, this block is skipped and only the general error check below applies.
                if ((Controller.GetObject("use_abort_method")).Equals(0))
                {
                    // On the first write, any status other than Success, WarningConfigChanged or
                    // ErrorDataEntryNotAccepted goes to the AbortLastReturnErrorPage and ErrorPage
                    // pair.
                    if (writeResponse.Status.Code != StatusCodes.Success && writeResponse.Status.Code != StatusCodes.WarningConfigChanged &&
                        writeResponse.Status.Code != StatusCodes.ErrorDataEntryNotAccepted)
                    {
                        _Log.Error(string.Format("LoopSimulationSelection :: OnNext : Write is Failed, Response code : {0}",
                    writeResponse.Status.Code), LogType.FILE);

                        Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, WizardDefs.MethodPage.AbortLastReturnErrorPage, WizardDefs.MethodPage.ErrorPage, callback);

                        return;
                    }
                    // After the first successful write, the ReturnToNormalAbortPage abort method
                    // is replaced with LeaveFixedCurrentLoopPage. Setting the flag to 1 stops this
                    // swap from repeating on later writes.
                    if (writeResponse.Status.Code == StatusCodes.Success)
                    {
                        Wizard.RemoveAbortMethod(WizardDefs.MethodPage.ReturnToNormalAbortPage);
                        Wizard.AddAbortMethod(WizardDefs.MethodPage.LeaveFixedCurrentLoopPage, true);

                        Controller.SetObject("use_abort_method", 1);
                    }
                }

                // If IsError counts WarningConfigChanged or ErrorDataEntryNotAccepted as errors,
                // all pages are cleared and the wizard returns to LoopSimulationSelectionPage or
                // ErrorPageLowHigh. Every other error goes to the leave-fixed-current abort and
                // error pages.
                if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
                {
                    if (writeResponse.Status.Code != StatusCodes.WarningConfigChanged &&
                        writeResponse.Status.Code != StatusCodes.ErrorDataEntryNotAccepted)
                    {
                        _Log.Error(string.Format("EnterLoopCurrentValue :: OnNext : Write is Failed, Response code : {0}",
                                                   writeResponse.Status.Code), LogType.FILE);

                        Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, WizardDefs.MethodPage.AbortLeaveErrorPage, WizardDefs.MethodPage.ErrorPageLeave, callback);

                        return;
                    }
                    else
                    {
                        _Log.Error(string.Format("EnterLoopCurrentValue :: OnNext : Write is Failed, Response code : {0}",
                                                  writeResponse.Status.Code), LogType.FILE);
                        Wizard.RemoveAllPages();
                        Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, WizardDefs.MethodPage.LoopSimulationSelectionPage, WizardDefs.MethodPage.ErrorPageLowHigh, callback);
                        return;

                    }
                }

                // Any status that IsError does not flag continues to the field device output
                // result page.
                Wizard.AddMethodPage(WizardDefs.MethodPage.FieldDeviceOutputResultPage);
                callback.Invoke();
            });
        }

        /// <summary>
        /// If "IsReturnToNormalAbortRemoved" is unset, or does not parse as true, the
        /// ReturnToNormalAbortPage is added. Only text that parses as true, such as "True", adds
        /// LeaveFixedCurrentLoopPage. "yes" fails TryParse and leaves retFlag false.
        /// </summary>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            object value = Controller.GetObject("IsReturnToNormalAbortRemoved");
            if (value == null)
            {
                Wizard.AddMethodPage(WizardDefs.MethodPage.ReturnToNormalAbortPage);
                callback.Invoke();
            }
            else
            {
                bool retFlag;
                Boolean.TryParse(value.ToString(), out retFlag);
                if (retFlag == true)
                {
                    Wizard.AddMethodPage(WizardDefs.MethodPage.LeaveFixedCurrentLoopPage);
                    callback.Invoke();
                    return;
                }
                Wizard.AddMethodPage(WizardDefs.MethodPage.ReturnToNormalAbortPage);
                callback.Invoke();
            }

        }

        #endregion
    }
}
