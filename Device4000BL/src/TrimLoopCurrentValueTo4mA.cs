/*
 * Lets the user trim the 4 mA point. Enter reads the live loop current and prefills the
 * "AnalogValueDacZero" item with it; OnNext validates the user's edited value and writes it to the
 * device. The read also stores the current under the controller object key "LoopCurrent4mA", which
 * EqualRefMeter4mA shows in its prompt. Both the read and the write are asynchronous: the action
 * button stays disabled until the read handler enables it, and the next page is chosen inside the
 * write handler. "LeaveFixedCurrentLoopPage" is registered as an abort step on entry, and write
 * failures clear the queue and route through the wizard's write-failure handling.
 */
using System;
using System.Linq;
using System.Windows;
using Controls = SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Delegates;

namespace Device4000BL
{
    /// <summary>
    /// Method phase to implement the Trim Loop current to 4mA page.
    /// </summary>
    internal class TrimLoopCurrentValueTo4mA : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrimLoopCurrentValueTo4mA"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public TrimLoopCurrentValueTo4mA(ILogger logger)
            : base(logger)
        {
        }

        #region METHODS

        /// <summary>
        /// Construction and setup of the initial page states when entered
        /// </summary>
        public override void Enter()
        {
            // The button stays disabled until the read handler finishes. If any check in that
            // handler fails, the button is never enabled again.
            Wizard.SetActionButtonState(MethodPageButtonState.Disable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);

           if (Controller == null)
            {
                  _Log.Error("TrimLoopCurrentValueto4mA :: Enter : Controller is null ");
                  return;
            }

            IDataItem analogValueDacZeroItem = Controller.GetItem("AnalogValueDacZero");

            if (analogValueDacZeroItem == null)
            {
                _Log.Error("TrimLoopCurrentValueto4mA :: Enter : dataItem is null ");
                return;
            }

            analogValueDacZeroItem.IsHot = false;

            // The abort step is registered before the read starts, so it is in place even when the
            // read fails.
            Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("LoopCurrent"));//Current of a transmitter or data values in 4 to 20 mA range

            Controller.ReadAsync(new OperationContext(), itemCollection, (readResponse) =>
            {
                if ((readResponse == null) || (readResponse.ResultCollection == null))
                {
                    _Log.Error("TrimLoopCurrentValueTo4mA :: Enter : readResponse Or readResponse.ResultCollection is Null.");
                    return;
                }

                // ResultCollection is indexed by item name. A missing entry and a null value both
                // end the handler with the button still disabled.
                if (!readResponse.ResultCollection.Contains("LoopCurrent") || readResponse.ResultCollection["LoopCurrent"].Value == null)
                {
                    _Log.Error("TrimLoopCurrentValueTo4mA :: Enter : readResponse Or readResponse.ResultCollection is Null.");
                    return;
                }

                float loopCurrentValue;

                if (!float.TryParse(readResponse.ResultCollection["LoopCurrent"].Value.ToString(), out loopCurrentValue))
                {
                    _Log.Error("TrimLoopCurrentValueTo4mA ::Failed to TryParse the object loopCurrentValue");
                    return;
                }

                if (Controller == null)
                {
                    _Log.Error("TrimLoopCurrentValueTo4mA :: Enter : Controller is null");
                    return;
                }

                // The value is stored as a float, and EqualRefMeter4mA formats this object into
                // its prompt.
                Controller.SetObject("LoopCurrent4mA", loopCurrentValue);

                double val;

                IDataItem dataItem = Controller.GetItem("AnalogValueDacZero");

                // The same text is parsed again as a double for display, separately from the float
                // stored above.
                if (!double.TryParse(readResponse.ResultCollection["LoopCurrent"].Value.ToString(), out val))
                {
                    _Log.Error("EnterLoopCurrentValue :: Enter : Loop Current value conversion is failed");
                    return;
                }

                // Example: a read value of 4.0127 becomes "4.013", which is the prefilled text the
                // user can then adjust.
                dataItem.SetValue(string.Format("{0:0.000}", Math.Round(val, 3)));
                   
                Wizard.SetActionButtonState(MethodPageButtonState.Enable);
                Wizard.IsWidgetEnabled = true;
            });
        }

        /// <summary>
        /// Construction and setup of the page sates when next button is clicked
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Disable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("TrimLoopCurrentValueTo4mA :: Enter : Controller is null");
                return;
            }

            GenericMethods genericMethod = new GenericMethods(Controller, _Log);
            DataItemCollection dataCollection = Controller.BindableItemCollection;

            if (dataCollection == null)
            {
                _Log.Error("TrimLoopCurrentValueTo4mA :: OnNext : DataCollection is Null");
                return;
            }

            Controls.DataItem analogValueDacZeroItem = dataCollection["AnalogValueDacZero"] as Controls.DataItem;

            // Value and UserValue must both be present. Otherwise the flow goes to the cancelled
            // page without clearing queued pages.
            if ((analogValueDacZeroItem == null) || (analogValueDacZeroItem.Value == null) || (analogValueDacZeroItem.UserValue == null))
            {
                _Log.Error("TrimLoopCurrentValueTo4mA :: OnNext : TotalizedVolumeValue or TotalizedVolumeValue.UserValue is Null");
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }
			
			// Empty text, a lone "-" or a lone "." are not yet a number and are rejected before
			// range validation. The page stays where it is, with Next enabled again so the user
			// can correct the entry.
			if (analogValueDacZeroItem.UserValue.Equals(string.Empty) || analogValueDacZeroItem.UserValue.Equals("-") || analogValueDacZeroItem.UserValue.Equals("."))
                {
                    if (analogValueDacZeroItem.UserValue.Equals(string.Empty))
                    {
                        genericMethod.DisplayInvalidMessage("empty_value_not_allowed_label", analogValueDacZeroItem);
                    }

                    if (analogValueDacZeroItem.UserValue.Equals("-") || analogValueDacZeroItem.UserValue.Equals("."))
                    {
                        genericMethod.DisplayInvalidMessage("res_CharacterDoesNotMatchInputMask", analogValueDacZeroItem);
                    }

                    Wizard.SetActionButtonState(MethodPageButtonState.Enable);
                    return;
                }

                // A true result from ValidateMessage is treated as out of range and shows the
                // exceeds message, again keeping the user on this page.
                if (genericMethod.ValidateMessage(analogValueDacZeroItem))
                {
                    genericMethod.DisplayInvalidMessage("res_Enteredvalueexceeds", analogValueDacZeroItem);
                    Wizard.SetActionButtonState(MethodPageButtonState.Enable);
                    return;
                }

            ItemValueCollection loopCollection = new ItemValueCollection();
            // UserValue is sent as entered, without being parsed to a number here. The device
            // reports a range rejection through the status code.
            loopCollection.Add(new ItemValue("AnalogValueDacZero", analogValueDacZeroItem.UserValue));
            Controller.WriteAsync(new OperationContext(), loopCollection, (writeResponse) =>
            {
                if ((writeResponse == null) || (writeResponse.Status == null))
                {
                    _Log.Error("TrimLoopCurrentValueTo4mA :: OnNext : writeResponse or  writeResponse.Status is Null.");
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }

                //Passed parameter too large (3) or too small (4)
                if (writeResponse.Status.Code == ResponseCodes.VALUE_WAS_TOO_HIGH || writeResponse.Status.Code == ResponseCodes.VALUE_WAS_TOO_LOW)
                {
                    // The range rejections are checked before IsError so that they load the
                    // "TrimLoopCurrentTo4mAPage" and "ResponseFor4mAPage" pair instead of the
                    // generic error pages.
                    Wizard.RemoveAllPages();
                    Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
                    Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "TrimLoopCurrentTo4mAPage", "ResponseFor4mAPage", callback);
                    return;
                }

                // Any other error clears the queue, keeps the leave-fixed-current abort step and
                // uses the generic abort or error pages.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
                    _Log.Error(string.Format("TrimLoopCurrentValueTo4mA :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorPage", "ErrorPage",callback);
                    return;
                }

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    // After a successful write, the reference-meter comparison page comes next.
                    Wizard.AddMethodPage("EqualRefMeter4mAPage");
                    callback();
                }
            });
        }

        /// <summary>
        /// Construction and set up of the page states when user clicks the cancel button.
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
                    // Cancel queues the cancelled page without clearing the pages already queued.
                    Wizard.AddMethodPage("MethodCancelledPage");
                callback();
           
        }
        #endregion METHODS  
    }
}
