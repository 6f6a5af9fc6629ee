/*
 * Wizard step that writes 0 to "LoopCurrent" to take the device out of fixed-current mode, shows
 * the outcome in the "LeaveFixedCurrentLoopAbort" text block and chooses the next page. Enter
 * performs a first write, and the status code of every completed write is kept in _ResponceCode.
 * OnNext reads that code to either finish at once or write again and then queue
 * ReturnToNormalAbortPage. Both writes go through WriteLoopCurrent, which handles the abort and
 * error codes itself and passes only the remaining responses to the caller's delegate. The abort
 * branch continues the wizard through _Callback, which OnNext stores.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
    public class LeaveFixedCurrentMode : MethodPage
    {
        /// <summary>
        /// Signature of the continuation that WriteLoopCurrent calls for a write that was neither
        /// aborted nor in error.
        /// </summary>
        public delegate void WriteResultCallback(WriteResponse writeResponse);

        /// <summary>
        /// Set at the start of OnNext; the abort branch in WriteLoopCurrent calls it to move the
        /// wizard on.
        /// </summary>
        private LoadNextCallback _Callback;
        /// <summary>
        /// Status code of the latest completed write; OnNext compares it with 0 to decide whether a
        /// second write is needed.
        /// </summary>
        private StatusCode _ResponceCode;

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="logger"></param>
        public LeaveFixedCurrentMode (ILogger logger) : base(logger)
        {

        }

        /// <summary>
        /// Overriden Method Invoked by Framework.
        /// </summary>
        public override void Enter()
        {
            // The page starts busy with Next disabled while the first write is outstanding.
            Wizard.SetActionButtonState(MethodPageButtonState.ShowBusy);
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);

            // Every later use of sTextBox is guarded, so the write still runs on a widget that has
            // no such text block.
            StaticTextBlock sTextBox = Controller.GetControl("LeaveFixedCurrentLoopAbort") as StaticTextBlock;
            if (null != sTextBox)
            {
                // Default message in Case Write is not Performed.
                sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_fld_dev_to_orig_otpt"));
                Wizard.SetActionButtonState(MethodPageButtonState.NextEnabled);
                Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
            }

            //Write to LoopCurrent
            ItemValueCollection valueCollection = new ItemValueCollection();
            // The value is boxed as a double, so the write carries 0.0 rather than an integer
            // zero.
            valueCollection.Add(new ItemValue("LoopCurrent", (double)0));
            // This lambda runs only for responses that WriteLoopCurrent passes on, after it has
            // already handled the abort and error codes.
            WriteLoopCurrent(valueCollection, writeResponse =>
            {              
                if(null == writeResponse || null==writeResponse.ResultCollection)
                {
                    _Log.Error("LeaveFixedCurrentMode :: OnNext : response or ResultCollection is null", SOLRELIO.Util.LogType.Local);
                    return;
                }

                // Stored again here, so OnNext sees the code of this first write when it decides
                // whether to finish at once.
                _ResponceCode = (StatusCode)writeResponse.Status.Code;
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("LeaveFixedCurrentMode :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.Local);
                    return;
                }
                // On success the label switches to the return-to-normal message while the page
                // stays busy with Next disabled.
                if (null != sTextBox)
                {
                    Wizard.SetActionButtonState(MethodPageButtonState.ShowBusy);
                    Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
                    // Setting Response Message
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_to_normal_abort_label"));
                }
            });
        }

        /// <summary>
        /// Overriden Method Invoked by Framework.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {            
            // Stored so that an abort code reported by the write below can still resume the
            // wizard.
            _Callback = callback;            
            // Example: if the write made in Enter finished with code 0, the remaining pages are
            // replaced by MethodCompletePage and the wizard continues without writing again.
            if (_ResponceCode == 0u)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("MethodCompletePage");              
                _Callback();               
                return;
            }

            // For any other code the label is reset to its default message and the write is
            // repeated before the wizard moves on.
            StaticTextBlock sTextBox = Controller.GetControl("LeaveFixedCurrentLoopAbort") as StaticTextBlock;
            if (null != sTextBox)
            {
                // Default message in Case Write is not Performed.
                sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_fld_dev_to_orig_otpt"));
                Wizard.SetActionButtonState(MethodPageButtonState.NextEnabled);
                Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
            }

            //Write to LoopCurrent
            ItemValueCollection valueCollection = new ItemValueCollection();
            valueCollection.Add(new ItemValue("LoopCurrent", (double)0));
            WriteLoopCurrent(valueCollection, writeResponse =>
            {
                // With no response, the method ends on the cancelled page and the wizard
                // continues.
                if (null == writeResponse || null==writeResponse.ResultCollection)
                {
                    _Log.Error("LeaveFixedCurrentMode :: OnNext : response or ResultCollection is null", SOLRELIO.Util.LogType.Local);                  
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("LeaveFixedCurrentMode :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.Local);
                    return;
                }
                
                // After a successful second write, Next is enabled, the label is updated and
                // ReturnToNormalAbortPage is queued before the wizard continues.
                Wizard.SetActionButtonState(MethodPageButtonState.NextEnabled);
                if (null != sTextBox)
                {
                    // Setting Response Message
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("return_to_normal_abort_label"));
                }
                Wizard.AddMethodPage("ReturnToNormalAbortPage");
                callback();
            });
        }

        /// <summary>
        /// Overriden Method Invoked by Framework.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancelling never writes to the device; the cancelled page is queued and the wizard
            // continues at once.
            Wizard.AddMethodPage("MethodCancelledPage");
            callback();            
        }

        /// <summary>
        /// This Method is Called WriteItem to perform Write Operation on Lopp Current Value.
        /// </summary>
        /// <param name="itemValueCollection"></param>
        /// <param name="writeResult"></param>
        private void WriteLoopCurrent(ItemValueCollection itemValueCollection, WriteResultCallback writeResult)
        {
            // Without a controller or values no write is sent and neither continuation runs, so
            // the caller's delegate is never called.
            if (null == Controller || null == itemValueCollection)
            {
                _Log.Error("LeavFixedCurrentMode :: WriteLoopCurrent : Controller or itemCollection is null", LogType.Local);
                return;
            }            

            Controller.WriteAsync(new OperationContext(), itemValueCollection, writeResponse =>
            {
                // The code is stored before any branch, so _ResponceCode reflects every completed
                // write, including aborted and failed ones.
                _ResponceCode = (StatusCode)writeResponse.Status.Code;

                // In case abort is pressed while command execution
                if (writeResponse.Status.Code == 5100)
                {
                    if (null != _Callback)
                    {
                        Wizard.AddMethodPage("MethodCancelledPage");
                        _Callback();
                    }
                    return;
                }

                // An error code is shown on the label and the page is set busy; the caller's
                // delegate is not called, so the wizard does not advance from here.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Debug(string.Format("LeaveFixedCurrentMode :: WriteLoopCurrent : Response code {0} is received.", writeResponse.Status.Code), LogType.Local);

                    // Setting error 
                    SetResponseErrorMessage(writeResponse.Status.Code);

                    Wizard.SetActionButtonState(MethodPageButtonState.ShowBusy);

                    return;
                }

                // Successfully Performed Write Operation 
                writeResult(writeResponse);               
            });
        }

        /// <summary>
        /// This Method Sets the Error Message on the Screen/View.
        /// </summary>
        private void SetResponseErrorMessage(int code)
        {
            // The text block is fetched again on each call, so the message goes to whatever
            // control the controller holds at that moment.
            StaticTextBlock sTextBox = Controller.GetControl("LeaveFixedCurrentLoopAbort") as StaticTextBlock;
            if (null == sTextBox)
            {
                _Log.Error("LeaveFixedCurrentMode :: SetResponseErrorMessage : sTextBox is null", LogType.Local);
                return;
            }

            if (null == Controller || null == Controller.ResourceProvider)
            {
                _Log.Error("LeaveFixedCurrrentMode :: SetResponseErrorMessage : Controller or ResourceProvider is null", LogType.Local);
                return;
            }

            // Only codes 3, 4, 5, 7 and 11 have messages; any other error code leaves the label
            // text as it was.
            switch (code)
            {
                case 4:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("passed_parameter_too_small"));
                    break;

                case 3:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("passed_parameter_too_large"));
                    break;

                case 5:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("too_few_data_bytes_recieved"));
                    break;

                case 7:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("in_write_protect_mode"));
                    break;

                case 11:
                    sTextBox.SetLabelText(Controller.ResourceProvider.GetString("in_multidrop_mode"));
                    break;
            }
        }
    }
}
