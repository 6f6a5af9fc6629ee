/*
 * Drives the device reset step of a wizard method. OnNext shows the progress text and issues the
 * reset by reading the DeviceReset item. It then polls DeviceSpecificStatus0 and retries while the
 * status code is 32 or 8. The final status picks the next page: 32 or 8 leads to
 * DeviceStuckInDeviceResetPage, another error to the abort-or-error helper, and anything else to
 * DeviceResetOkayPage. ResetDevice and ReadDeviceStatus wrap Controller.ReadAsync and pass the
 * response to a ReadResultCallback.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using DTM4000;

namespace Device4000BL
{
    /// <summary>
    /// This is a custom method page used for Device Reset Method.
    /// </summary>
    class PerformingDeviceReset : SOLRELIO.Controls.MethodPage
    {

        /// <summary>
        /// Counts the status re-reads made by ReadDeviceStatus. It is only incremented in this
        /// class, so the limit of 10 covers all polling done by one page instance.
        /// </summary>
        private int _NumberofRetries;

        /// <summary>
        /// A data type declaration for a function to be called when a response handler has been hit
        /// </summary>
        public delegate void ReadResultCallback(ReadResponse readResponse);

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformingDeviceReset"/> class.
        /// </summary>
        /// <param name="logger">a​ logger instance</param>
        public PerformingDeviceReset(SOLRELIO.Util.ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Custom logic to handle on page entered.
        /// </summary>
        public override void Enter()
        {
            // ReturnToNormalAbortPage is registered through AddAbortMethod as soon as the page is
            // entered, before any reset is attempted.
            Wizard.AddAbortMethod("ReturnToNormalAbortPage", true);
        }

        /// <summary>
        /// Custom logic for Next button action on baseform.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // This guard and the ones below return without invoking callback. The wizard does not
            // advance when the controller, the text control, the resources or the label text are
            // missing.
            if (Controller == null)
            {
                _Log.Error("PerformingDeviceReset :: OnNext : Controller is Null", LogType.INTERNAL);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.NEXT);
            Wizard.SetActionButtonState(MethodPageButtonState.PROCEED);

            IControl textControl = Controller.GetControl("PerformDeviceReset");
            if (textControl == null)
            {
                _Log.Error("PerformingDeviceReset :: OnNext : Controller is Null", LogType.INTERNAL);
                return;
            }
            if (Controller.ResourceProvider == null)
            {
                _Log.Error("PerformingDeviceReset :: OnNext : ResourceProvider is Null", LogType.INTERNAL);
                return;
            }
            string strText = Controller.ResourceProvider.GetString("performing_device_reset_label");
            // The text is set only when the control is a StaticTextBlock. For any other control
            // type the label is skipped and the reset still goes ahead.
            if (textControl is StaticTextBlock)
            {
                if (!string.IsNullOrEmpty(strText) && ((StaticTextBlock)textControl).Definition != null)
                {
                    ((StaticTextBlock)textControl).Visible = true;
                    ((StaticTextBlock)textControl).txtStaticText.Text = strText;
                }
                else
                {
                    _Log.Error("PerformingDeviceReset :: OnNext : textControl string is Null", LogType.INTERNAL);
                    return;
                }
            }

            // The reset is triggered by reading the DeviceReset item. ResetDevice only forwards
            // the ReadAsync response.
            ItemCollection itmcoll = new ItemCollection();
            itmcoll.Add(new SOLRELIO.Data.Item("DeviceReset"));
            ResetDevice(itmcoll, readResponse =>
            {
                if (readResponse == null)
                {
                    _Log.Error("PerformingDeviceReset :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.INTERNAL);
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }
                // An error here sets the BACK button state and hands callback to the helper, with
                // AbortLastErrorPage as the abort choice.
                if (StatusCode.IsError(readResponse.Status))
                {
                    Wizard.SetActionButtonState(MethodPageButtonState.BACK);
                    _Log.Error(string.Format("PerformingDeviceReset :: OnNext : Write is Failed and Response status code is {0}", readResponse.Status.Code), LogType.INTERNAL);
                    Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
                    return;
                }

                ItemCollection statusItemCollection = new ItemCollection();
                statusItemCollection.Add(new SOLRELIO.Data.Item("DeviceSpecificStatus0"));

                ReadDeviceStatus(statusItemCollection, shownoresp =>
                {
                    if (shownoresp == null || shownoresp.ResultCollection == null)
                    {
                        _Log.Error("PerformingDeviceReset :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.INTERNAL);
                        Wizard.AddMethodPage("MethodCancelledPage");
                        callback();
                        return;
                    }
                    // Codes 32 and 8 arrive here only after ReadDeviceStatus has used up its
                    // retries, so they lead to the stuck-in-reset page rather than to the generic
                    // error handling.
                    if (shownoresp.Status.Code == 32 ||
                        shownoresp.Status.Code == 8)
                    {
                        Wizard.AddMethodPage("DeviceStuckInDeviceResetPage");
                        callback();
                    }
                    else if (SOLRELIO.Common.StatusCode.IsError((SOLRELIO.Common.StatusCode)shownoresp.Status.Code))
                    {
                        Wizard.SetActionButtonState(MethodPageButtonState.BACK);
                        _Log.Error(string.Format("PerformingDeviceReset :: OnNext : Write is Failed and Response status code is {0}", shownoresp), LogType.INTERNAL);
                        Wizard.LoadAbortOrErrorPageAfterReadFail(shownoresp, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
                        return;
                    }
                    else
                    {
                        // Any status that is not an error completes the reset through
                        // DeviceResetOkayPage.
                        Wizard.AddMethodPage("DeviceResetOkayPage");
                        callback();
                    }
                });
            });
        }

        /// <summary>
        /// Method to Perfrom Device Reset Function
        /// </summary>
        private void ResetDevice(ItemCollection itemcollection, ReadResultCallback readResult)
        {
            // With no controller or no items, readResult is never invoked, so the continuation in
            // OnNext does not run.
            if (Controller == null || itemcollection == null)
            {
                _Log.Error("PerformingDeviceReset :: ResetDevice : Controller or itemcollection is Null", LogType.INTERNAL);
                return;
            }
            Controller.ReadAsync(new OperationContext(), itemcollection, readResponse =>
            {
                readResult(readResponse);
            });

        }

        /// <summary>
        /// Method to Check Device Status after Device Reset
        /// </summary>
        private void ReadDeviceStatus(ItemCollection itemcollection, ReadResultCallback readResult)
        {
            // Same guard as in ResetDevice: readResult is not invoked when a value is missing.
            if (Controller == null || itemcollection == null)
            {
                _Log.Error("PerformingDeviceReset :: ReadDeviceStatus : Controller or Controller.Device is Null.", LogType.INTERNAL);
                return;
            }
            Controller.ReadAsync(new OperationContext(), itemcollection, response =>
            {
                // Status codes 32 and 8 trigger an immediate re-read from inside the completion
                // handler, with no delay, until 10 retries have been made. Example: if every read
                // returns 8 on a fresh instance, reads 1 to 10 raise the count from 1 to 10 and
                // each re-reads, and the 11th read is forwarded with the count at 10.
                if (response.Status.Code == 32 || response.Status.Code == 8)
                {
                    if (_NumberofRetries < 10)
                    {
                        _NumberofRetries++;
                        _Log.Error(string.Format("PerformingDeviceReset :: ReadDeviceStatus : Retry count number is {0}.", _NumberofRetries), LogType.INTERNAL);
                        ReadDeviceStatus(itemcollection, readResult);
                    }
                    else
                    {
                        _Log.Info(string.Format("PerformingDeviceReset :: ReadDeviceStatus : Retry count number is {0} and status code is {1}.", _NumberofRetries, response.Status.Code), LogType.INTERNAL);
                        readResult(response);
                    }

                }
                else
                {
                    // Any other code, whether success or error, is forwarded at once without a
                    // retry.
                    _Log.Info(string.Format("PerformingDeviceReset :: ReadDeviceStatus : Retry count number is {0} and status code is {1}.", _NumberofRetries, response.Status.Code), LogType.INTERNAL);
                    readResult(response);
                }
            });

        }

    }
}
