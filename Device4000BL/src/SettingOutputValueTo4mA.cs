/*
 * Drives the loop output to a fixed 4 mA when Next is pressed and picks the next wizard page from
 * the device's write status. The write is asynchronous, so every page change and the callback
 * happen inside the response handler, after OnNext has returned. A good status removes the
 * "ReturnToNormalAbortPage" abort step and queues the 4 mA trim page. An error status clears the
 * queue, registers that abort step again and hands off to the wizard's write-failure handling.
 */
using System.Windows;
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
    /// Method phase to implement the Waiting Operation Completion page.
    /// </summary>
    public class SettingOutputValueTo4mA : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingOutputValueTo4mA"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public SettingOutputValueTo4mA(ILogger logger)
            : base(logger)
        {
        }

        #region METHODS

        /// <summary>
        /// Construction and setup of the page states when the next button is clicked
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // The action button is disabled and hidden while the write is pending, so Next can't
            // start a second write.
            Wizard.SetActionButtonState(MethodPageButtonState.Disable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);

            if (Controller == null)
            {
                _Log.Error("SettingOutputValueTo4mA :: OnNext : Controller is Null");
                return;
            }

            ItemValueCollection loopCollection = new ItemValueCollection();
            // The value is passed as the double 4.0.
            loopCollection.Add(new ItemValue("LoopCurrent", (double)4));

            Controller.WriteAsync(new OperationContext(), loopCollection, (writeResponse) =>
            {
                if ((writeResponse == null) || (writeResponse.Status == null))
                {
                    _Log.Error("SettingOutputValueTo4mA :: OnNext : writeResponse or  writeResponse.Status is Null.");
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("SettingOutputValueTo4mA :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.RemoveAllPages();
                    Wizard.AddAbortMethod("ReturnToNormalAbortPage", true);
                    Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorReturnLoopPage", "ErrorAbortLastErrorReturnLoopPage",callback);
                    return;
                }

                // A status that is neither an error nor good falls through without adding a page
                // or calling the callback.
                if (StatusCode.IsGood(writeResponse.Status))
                {
                    Wizard.RemoveAbortMethod("ReturnToNormalAbortPage");
                    Wizard.AddMethodPage("TrimLoopCurrentTo4mAPage");
                    callback();
                }
            });
        }

        #endregion METHODS
    }
}
