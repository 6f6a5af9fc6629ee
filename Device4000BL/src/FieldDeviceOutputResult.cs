/*
 * Reads the device's present "LoopCurrent" value and shows it in a text label as the result of a
 * fixed loop current step. Enter disables Finish and starts an asynchronous read at high priority.
 * The read's callback formats the value into a resource string and re-enables Finish once the
 * label control is found. OnNext clears the queued pages and returns to
 * "LoopSimulationSelectionPage" so another output can be chosen; OnCancel queues the cancelled
 * page.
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
    internal class FieldDeviceOutputResult : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the FieldDeviceOutputResult class.
        /// </summary>
        /// <param name="logger">Logger</param>
        public FieldDeviceOutputResult(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Method called to populate data in the Field Device Output page.
        /// </summary>
        public override void Enter()
        {
            // Without a controller the page returns silently, before any action button is changed.
            if (this.Controller == null)
            {
                return;
            }
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonDisabled);
            this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
            #region Invoke Read Request

            ItemCollection ItemCollection = new ItemCollection();
            ItemCollection.Add(new Item("LoopCurrent"));

            // The read runs in the controller's session in RunTime mode. Enter returns at once,
            // and the lambda runs when the response arrives.
            this.Controller.ReadAsync(new OperationContext { SessionID = this.Controller.SessionID, OperationMode = OperationMode.RunTime, Priority = Priorities.High }, ItemCollection, readResponse =>
            {
                // Checked again inside the lambda, since it runs later than the check at the top
                // of Enter.
                if (this.Controller == null)
                {
                    this._Log.Error("FieldDeviceOutputResult :: Enter : Controller is null.", LogType.FileOnly);
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    this._Log.Error("FieldDeviceOutputResult :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // An error status logs the response code and leaves Finish disabled, so only Abort
                // remains available.
                if (StatusCode.IsError(readResponse.Status))
                {
                    this._Log.Error(string.Format("FieldDeviceOutputResult :: Enter : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                    return;
                }
                // Takes the first result named "LoopCurrent"; any other entries in the response
                // are ignored.
                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "LoopCurrent").FirstOrDefault();
                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    this._Log.Error("FieldDeviceOutputResult :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                    return;
                }
                // The raw reading fills the {0} slot of the resource text; a value of 4.002
                // appears as that number in the label.
                string outputStringLabel = string.Format(this.Controller.ResourceProvider.GetString("loop_current_result_text_label"), itemValueResult.Value);
                IControl outputString = this.Controller.GetControl("CurrentOutputString");
                if (outputString == null)
                {
                    this._Log.Error("FieldDeviceOutputResult :: Enter : Failed to get the control mAOutputString ", LogType.FileOnly);
                    return;
                }
                StaticTextBlock outputStr = outputString as StaticTextBlock;
                // The label is set only for a StaticTextBlock with non-empty text, but Finish is
                // enabled below whenever the control lookup succeeded.
                if (outputStr != null && !string.IsNullOrEmpty(outputStringLabel))
                {
                    outputStr.SetLabelText(outputStringLabel);
                }
                this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);
            });
            #endregion Invoke Read Request
        }

        /// <summary>
        /// Method called on OnNext Event in the page.
        /// </summary>
        /// <param name="callback">it is a callback type</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                this._Log.Error("FieldDeviceOutputResult :: OnNext : Controller is null.", LogType.FileOnly);
                return;
            }
            // Clearing all queued pages before adding the selection page sends the wizard back to
            // the output choice instead of continuing any earlier queue.
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPage("LoopSimulationSelectionPage");
            callback();
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="callback">delegate callback</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            this.Wizard.AddMethodPage("MethodCancelledPage");
            callback();
        }
    }
}
