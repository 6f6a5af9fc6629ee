/*
 * Lets the operator fix the device's loop current at 4 mA, 20 mA or an entered value, or end the
 * simulation, and manages which abort page applies. OnNext saves its callback and reads the three
 * option items in order. It then writes a fixed "LoopCurrent" value, routes to
 * "CurrentOutputEditPage", or queues an exit page chosen by "IsLoopCurrentModified". The write
 * lambda uses "use_abort_method", set to 0 by LoopSimulation.Enter, to swap the abort page to
 * "LeaveFixedCurrentLoopPage" after the first good write. That swap is recorded in
 * "IsReturnToNormalAbortRemoved", which OnCancel reads.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    internal class LoopSimulationSelection : MethodPage
    {
        /// <summary>
        /// Set at the start of OnNext and invoked by FixOutputValue and by the write lambda, which
        /// runs after OnNext has returned.
        /// </summary>
        LoadNextCallback _Callback;


        /// <summary>
        /// Initializes a new instance of the LoopSimulationSelection class.
        /// </summary>
        /// <param name="logger">Logger</param>
        public LoopSimulationSelection(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Method called to populate data in the Loop Selection page.
        /// </summary>
        public override void Enter()
        {
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);
            // Makes return-to-normal the abort target until a good write swaps it; each Enter
            // registers it again.
            this.Wizard.AddAbortMethod("ReturnToNormalAbortPage", true);
        }

        /// <summary>
        /// Method called on OnNext Event in the page.
        /// </summary>
        /// <param name="callback">it is a callback type</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Stored first so the asynchronous write path can load the next page.
            this._Callback = callback;
            this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }

            // For the 4 mA and 20 mA choices the callback is invoked later from the write lambda,
            // not here.
            int selectedOption = SelectCurrentOutput();
            switch (selectedOption)
            {
                case LoopTestConstants.Fix4mAOption:
                    this.FixOutputValue("4.0");
                    break;
                case LoopTestConstants.Fix20mAOption:
                    this.FixOutputValue("20.0");
                    break;
                case LoopTestConstants.OtherOption:
                    this.FixOutputValue("EnterCurrentOutput");
                    break;
                case LoopTestConstants.EndOption:
                    {
                        bool status;
                        // IsLoopCurrentModified is set to true by FixOutputValue before any write
                        // or edit page. If it is false, or fails to parse, the operator goes
                        // straight to "ReturnToNormalAbortPage".
                        bool.TryParse(this.Controller.GetObject("IsLoopCurrentModified").ToString(), out status);
                        if (status)
                        {
                            this.Wizard.AddMethodPage("LeaveFixedCurrentLoopPage");
                            this._Callback();
                            break;
                        }
                        else
                        {
                            this.Wizard.AddMethodPage("ReturnToNormalAbortPage");
                            this._Callback();
                            break;
                        }
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the chosen fixed current, e.g. "20.0" for the 20 mA choice, to "LoopCurrent". For
        /// the "EnterCurrentOutput" marker it queues the edit page instead of writing. In both
        /// cases "IsLoopCurrentModified" is set to true first.
        /// </summary>
        private void FixOutputValue(string fixedOutputValue)
        {
            if (string.IsNullOrEmpty(fixedOutputValue))
            {
                this._Log.Error("LoopSimulationSelection :: mAOutputLoopValue : maFixedCurrent string is Null", LogType.FileOnly);
                return;
            }
            if (fixedOutputValue == "EnterCurrentOutput")
            {
                this.Controller.SetObject("IsLoopCurrentModified", true);
                this.Wizard.AddMethodPage("CurrentOutputEditPage");
                this._Callback();
                return;
            }

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // Set before the write completes, so a later End choice treats the loop as modified
            // even if this write fails.
            this.Controller.SetObject("IsLoopCurrentModified", true);
            itemValueCollection.Add(new ItemValue("LoopCurrent", fixedOutputValue));
            this.Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.RunTime, Priority = Priorities.Normal }, itemValueCollection, writeResponse =>
            {
                if (this.Controller == null)
                {
                    this._Log.Error("LoopSimulationSelection: OnNext: Controller is Null.", LogType.FileOnly);
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    this._Log.Error("LoopSimulationSelection: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // use_abort_method stays 0 until the first good write; Equals(0) matches only a
                // boxed int 0, as stored by LoopSimulation.Enter.
                if (this.Controller.GetObject("use_abort_method").Equals(0))
                {
                    // Before any good write, a status other than Good, rejected or busy clears the
                    // queue and keeps return-to-normal as the abort target. It then passes
                    // "AbortLastReturnErrorPage" and "ErrorPage" to the error loader and stops.
                    if (writeResponse.Status.Code != StatusCode.Good.Code && writeResponse.Status.Code != StatusCode.Request_Rejected && writeResponse.Status.Code != StatusCode.Device_Busy)
                    {
                        this._Log.Error(string.Format("LoopSimulationSelection :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddAbortMethod("ReturnToNormalAbortPage", true);
                        this.Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastReturnErrorPage", "ErrorPage", this._Callback);
                        return;
                    }
                    else if (writeResponse.Status.Code == StatusCode.Good.Code)
                    {
                        // On the first good write the abort target becomes
                        // "LeaveFixedCurrentLoopPage" and IsReturnToNormalAbortRemoved records the
                        // swap for OnCancel. Setting the flag to 1 makes later writes skip this
                        // whole block.
                        this.Wizard.RemoveAbortMethod("ReturnToNormalAbortPage");
                        this.Controller.SetObject("IsReturnToNormalAbortRemoved", true);
                        this.Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
                        this.Controller.SetObject("use_abort_method", 1);
                    }
                }
                // Runs for every response that gets past the block above; failures other than
                // rejected or busy pass the leave-fixed-current pages "AbortLeaveErrorPage" and
                // "ErrorPageLeave".
                if (StatusCode.IsError(writeResponse.Status))
                {
                    if (writeResponse.Status.Code != StatusCode.Request_Rejected && writeResponse.Status.Code != StatusCode.Device_Busy)
                    {
                        this._Log.Error(string.Format("LoopSimulationSelection :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                        this.Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLeaveErrorPage", "ErrorPageLeave", this._Callback);
                        this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
                    }
                    else
                    {
                        this._Log.Error(string.Format("EnterLoopCurrentValue :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                        // Rejected or busy clears the queue and passes
                        // "LoopSimulationSelectionPage" with "ErrorPageLowHigh" instead of the
                        // leave pages.
                        this.Wizard.RemoveAllPages();
                        this.Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "LoopSimulationSelectionPage", "ErrorPageLowHigh", this._Callback);
                    }
                }
                else
                {
                    // A non-error status queues "FieldDeviceOutputResultPage" and loads it through
                    // the saved callback.
                    this.Wizard.AddMethodPage("FieldDeviceOutputResultPage");
                    this._Callback();
                }
            });
        }

        /// <summary>
        /// Checks the 4 mA, 20 mA and other items in that order and returns the first whose value
        /// prints exactly "True". A missing item, null value or other text such as "true" falls
        /// through, and no match yields EndOption. If two items read "True", the earlier one wins.
        /// </summary>
        private int SelectCurrentOutput()
        {
            DataItem selectedItem = this.Controller.GetItem("Current4mAOption") as DataItem;
            if (selectedItem != null && selectedItem.UserValue != null)
            {
                if (selectedItem.UserValue.ToString() == "True")
                    return LoopTestConstants.Fix4mAOption;
            }

            selectedItem = this.Controller.GetItem("Current20mAOption") as DataItem;
            if (selectedItem != null && selectedItem.UserValue != null)
            {
                if (selectedItem.UserValue.ToString() == "True")
                    return LoopTestConstants.Fix20mAOption;
            }

            selectedItem = this.Controller.GetItem("OtherOption") as DataItem;
            if (selectedItem != null && selectedItem.UserValue != null)
            {
                if (selectedItem.UserValue.ToString() == "True")
                    return LoopTestConstants.OtherOption;
            }

            return LoopTestConstants.EndOption;
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="callback">delegate callback</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The object is null until the first good write sets it, so cancelling before then
            // returns to normal; true sends the cancel through "LeaveFixedCurrentLoopPage".
            object retNorm = this.Controller.GetObject("IsReturnToNormalAbortRemoved");
            if (retNorm == null)
            {
                this.Wizard.AddMethodPage("ReturnToNormalAbortPage");
                callback();
                return;
            }

            bool currentModified;
            // A value that fails to parse leaves currentModified false and takes the
            // return-to-normal path.
            bool.TryParse(retNorm.ToString(), out currentModified);
            if (currentModified)
            {
                this.Wizard.AddMethodPage("LeaveFixedCurrentLoopPage");
                callback();
            }
            else
            {
                this.Wizard.AddMethodPage("ReturnToNormalAbortPage");
                callback();
            }

        }

    }
}
