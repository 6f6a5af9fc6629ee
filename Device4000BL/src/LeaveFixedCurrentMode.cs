/*
 * Drives a wizard page that writes a loop current of zero to the device and then sends the wizard
 * to a completion, cancellation or abort page. Enter issues the first write through
 * WriteOnEnterLoopCurrent and updates the LeaveFixedCurrentLoopAbort label once that write
 * succeeds. OnNext reads the status code those writes stored in _ResponceCode to decide whether to
 * finish or to write again through WriteLoopCurrent. Both write helpers record the device status,
 * turn known error codes into label text through SetResponseErrorMessage, and pass only non-error
 * responses on to their callers' continuations. OnNext must store its callback before writing,
 * because WriteLoopCurrent's unpack-failure branch invokes that stored callback.
 */
using System.Windows.Controls;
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
    /// Method page to implement leave fixed current mode.
    /// </summary>
    public class LeaveFixedCurrentMode : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LeaveFixedCurrentMode"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public LeaveFixedCurrentMode(ILogger logger)
            : base(logger)
        {
        }

        #region variables

        //Variable for storing the callback object.
        private LoadNextCallback _Callback;
        /// <summary>
        /// Last device status code, recorded by either write helper before any error filtering;
        /// OnNext branches on it, so it reflects whichever write completed most recently.
        /// </summary>
        private StatusCode _ResponceCode;
        /// <summary>
        /// Continuation shape for the write helpers; it is only invoked with responses whose status
        /// is neither an error nor the unpack-failure code.
        /// </summary>
        public delegate void WriteResultCallback(WriteResponse writeResponse);

        #endregion

        #region METHODS

        /// <summary>
        /// This is the first entry point to this method page.
        /// </summary>
        public override void Enter()
        {
            // Enable and then Hide are applied in sequence to the action button; when the label
            // control exists, the block below overrides them with Disable and then Hide until the
            // first write succeeds.
            Wizard.SetActionButtonState(MethodPageButtonState.Enable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);

            // The label is looked up once and captured by the write continuation below, so the
            // same control is updated after the asynchronous write returns; a missing control only
            // skips the label and button changes, not the write.
            Controls.StaticTextBlock sTextBox = Controller.GetControl("LeaveFixedCurrentLoopAbort") as Controls.StaticTextBlock;

            if (sTextBox != null)
            {
                sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_fld_dev_to_orig_otpt"));
                Wizard.SetActionButtonState(MethodPageButtonState.Disable);
                Wizard.SetActionButtonState(MethodPageButtonState.Hide);
            }

            // A single item, LoopCurrent, set to 0.0; the cast keeps the boxed value a double
            // rather than an int.
            ItemValueCollection loopCollection = new ItemValueCollection();
            loopCollection.Add(new ItemValue("LoopCurrent", (double)0));

            // Runs asynchronously, so Enter returns before this continuation executes; it is
            // reached only when WriteOnEnterLoopCurrent saw neither an unpack failure nor an error
            // status.
            WriteOnEnterLoopCurrent(loopCollection, (writeResponse) =>
                {
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("LeaveFixedCurrentMode :: OnNext : response or ResultCollection is null");
                            return;
                        }

                        // Stores the same code the helper already recorded, so OnNext sees the
                        // status of this write.
                        _ResponceCode = (StatusCode)writeResponse.Status.Code;

                        if (StatusCode.IsError(writeResponse.Status))
                        {
                            _Log.Error(string.Format("LeaveFixedCurrentMode :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                            return;
                        }

                        // After a successful write the action button is re-enabled and the label
                        // switches to the return-to-normal text.
                        if (sTextBox != null)
                        {
                            Wizard.SetActionButtonState(MethodPageButtonState.Enable);
                            Wizard.SetActionButtonState(MethodPageButtonState.Hide);

                            sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_to_normal_abort_label"));
                        }
                    });         
        }

        /// <summary>
        /// Perform the required action when next button is clicked.
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Kept in a field because WriteLoopCurrent's unpack-failure path calls it outside this
            // method's scope.
            _Callback = callback;

            // A zero code means the last write succeeded, so every page is removed, only the
            // completion page is queued, and the wizard continues; any other code repeats the
            // zero-current write.
            if (_ResponceCode == 0)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("MethodCompletePage");
                _Callback();
            }
            else
            {
                // Same label and button handling as Enter: show the return-to-original-output text
                // and disable the button while the write is pending.
                Controls.StaticTextBlock sTextBox = Controller.GetControl("LeaveFixedCurrentLoopAbort") as Controls.StaticTextBlock;

                if (sTextBox != null)
                {
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_fld_dev_to_orig_otpt"));
                    Wizard.SetActionButtonState(MethodPageButtonState.Disable);
                    Wizard.SetActionButtonState(MethodPageButtonState.Hide);
                }

                ItemValueCollection loopCollection = new ItemValueCollection();
                loopCollection.Add(new ItemValue("LoopCurrent", (double)0));

                WriteLoopCurrent(loopCollection, (writeResponse) =>
                {
                    // A null response or a null result set cancels the method: the cancelled page
                    // is added and the wizard is told to continue.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("LeaveFixedCurrentMode :: OnNext : response or ResultCollection is null");
                        Wizard.AddMethodPage("MethodCancelledPage");
                        callback();
                        return;
                    }                    

                    // On an error status this returns without invoking the callback, so no page is
                    // added.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("LeaveFixedCurrentMode :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                        return;
                    }

                    Wizard.SetActionButtonState(MethodPageButtonState.Disable);

                    if (sTextBox != null)
                    {
                        sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_to_normal_abort_label"));                        
                    }

                    // On success the abort page is appended rather than replacing the existing
                    // pages, as the zero-code path does, and the callback is invoked.
                    Wizard.AddMethodPage("ReturnToNormalAbortPage");
                    callback();                  
                });                
            }
        }

        /// <summary>
        /// Perform the required action when user cancels the record.
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
                // The cancelled page is added before the callback is invoked, the same order the
                // other branches use.
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
        }

        #region WriteMethods

        /// <summary>
        /// Writes the items and filters the response before the caller sees it. An unpack failure
        /// cancels the method through the stored _Callback, an error status shows a message and
        /// re-enables the button, and only other responses reach writeResult. A null Controller or
        /// item collection logs and returns without calling writeResult or any callback.
        /// </summary>
        private void WriteLoopCurrent(ItemValueCollection itemValueCollection,WriteResultCallback writeResult)
        {
            if (Controller == null || itemValueCollection == null)
            {
                _Log.Error("LeavFixedCurrentMode :: WriteLoopCurrent : Controller or itemCollection is null");
                return;
            }
            Controller.WriteAsync(new OperationContext(), itemValueCollection, (writeResponse) =>
            {
                // Recorded before any check, so a failed write also updates the code that OnNext
                // branches on.
                _ResponceCode = (StatusCode)writeResponse.Status.Code;

                // Unpack failure is handled before the general error check, so it adds the
                // cancelled page and advances instead of showing a message; this relies on OnNext
                // having set _Callback.
                if (writeResponse.Status.Code == ResponseCodes.UNPACKFAILED)
                {
                    Wizard.AddMethodPage("MethodCancelledPage");
                    ((LoadNextCallback)_Callback)();
                    return;
                }

                 // Known codes get a specific label text from SetResponseErrorMessage; the
                 // re-enabled button lets the user press Next again, and if the stored code is
                 // non-zero OnNext attempts the write again.
                 if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Debug(string.Format("LeaveFixedCurrentMode :: WriteLoopCurrent : Response code {0} is received.", writeResponse.Status.Code));
                    SetResponseErrorMessage(writeResponse.Status.Code);
                    Wizard.SetActionButtonState(MethodPageButtonState.Enable);
                    return;
                }
                writeResult(writeResponse);
            });
        }

        /// <summary>
        /// Same filtering as WriteLoopCurrent, except that an unpack failure is only logged and
        /// leaves the wizard untouched, because Enter has no callback to advance with.
        /// </summary>
        private void WriteOnEnterLoopCurrent(ItemValueCollection itemValueCollection, WriteResultCallback writeResult)
        {
            if (Controller == null || itemValueCollection == null)
            {
                _Log.Error("LeavFixedCurrentMode :: WriteOnEnterLoopCurrent : Controller or itemCollection is null");
                return;
            }
            Controller.WriteAsync(new OperationContext(), itemValueCollection, (writeResponse) =>
            {
                _ResponceCode = (StatusCode)writeResponse.Status.Code;

                if (writeResponse.Status.Code == ResponseCodes.UNPACKFAILED)
                {
                    _Log.Error("LeavFixedCurrentMode :: WriteOnEnterLoopCurrent : writeResponse status code is Bad");
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Debug(string.Format("LeaveFixedCurrentMode :: WriteOnEnterLoopCurrent : Response code {0} is received.", writeResponse.Status.Code));
                    SetResponseErrorMessage(writeResponse.Status.Code);
                    Wizard.SetActionButtonState(MethodPageButtonState.Enable);
                    return;
                }
                writeResult(writeResponse);
            });
        }

        #endregion WriteMethods

        #region HELPER

        /// <summary>
        /// Sets the error message based on write response received.
        /// </summary>
        /// <param name="code">Write response code.</param>
        private void SetResponseErrorMessage(int code)
        {
            // Looks up the same label control that Enter and OnNext use, so the error text
            // replaces whatever status text was shown; a missing label or resource provider logs
            // and returns.
            Controls.StaticTextBlock sTextBox = Controller.GetControl("LeaveFixedCurrentLoopAbort") as Controls.StaticTextBlock;

            if (sTextBox == null)
            {
                _Log.Error("LeaveFixedCurrentMode :: SetResponseErrorMessage : sTextBox is null");
                return;
            }

            if (Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error("LeaveFixedCurrrentMode :: SetResponseErrorMessage : Controller or ResourceProvider is null");
                return;
            }

            // Seven response codes map to resource keys; any other code falls through without
            // changing the label.
            switch (code)
            {
                //Passed_Parameter_Too_Small
                case ResponseCodes.VALUE_WAS_TOO_LOW:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("passed_parameter_too_small"));
                    break;
                //Passed_Parameter_Too_Large
                case ResponseCodes.VALUE_WAS_TOO_HIGH:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("passed_parameter_too_large"));
                    break;
                //Too_Few_Data_bytes_Received
                case ResponseCodes.TOO_FEW_BYTES_RECEIVED:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("too_few_data_bytes_recieved"));
                    break;
                //Xmtr_Specific_Command_Error
                case ResponseCodes.TRANSMITTER_SPECIFIC_COMMAND_ERROR:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("xmtr_specific_command_error"));
                    break;
                //In_Write_Protect_Mode
                case ResponseCodes.IN_WRITE_PROTECT_MODE:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("in_write_protect_mode"));
                    break;
                //In_Multidrop_Mode
                case ResponseCodes.IN_MULTIDROP_MODE:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("in_multidrop_mode"));
                    break;
                //Access_Restricted
                case ResponseCodes.ACCESS_RESTRICTED:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("access_restricted"));
                    break;
            }
        }
        #endregion HELPER
        #endregion METHODS
    }
}
