/*
 * Reads the "ResetConfigChangeCounter" item and chooses the next wizard page from the read status
 * alone; the returned value is never inspected. An error status goes through
 * LoadAbortOrErrorPageAfterReadFail. A status that is neither an error nor good cancels the
 * method, and a good status adds the reset success page.
 */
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
    class ResetConfigurationChangedFlag : SOLRELIO.Controls.MethodPage
    {
        public ResetConfigurationChangedFlag(ILogger logger)
            : base(logger)
        {
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Returns without calling the callback, so the wizard does not advance when there is
            // no controller or device.
            if (null == Controller || null == Controller.Device)
            {
                _Log.Error("ResetConfigurationChangedFlag :: OnNext : Controller is Null", LogType.FILE);
                return;
            }


            Wizard.SetActionButtonState(MethodPageButtonState.Wait);
            SOLRELIO.Data.ItemCollection itemsToRead = new SOLRELIO.Data.ItemCollection();
            itemsToRead.Add(new SOLRELIO.Data.Item("ResetConfigChangeCounter"));

            Controller.ReadAsync(new SOLRELIO.Common.OperationContext(), itemsToRead, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {

                // Only Status is checked because no result value is used afterwards.
                if (null == readResponse || null == readResponse.Status)
                {
                    _Log.Error("ResetConfigurationChangedFlag :: OnNext : readResponse or readResponse.ResultCollection is Null.", LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                    callback.Invoke();
                    return;
                }

                if (SOLRELIO.Common.StatusCode.IsError(readResponse.Status))
                {
                    _Log.Info(string.Format("ResetConfigurationChangedFlag :: OnNext : Failed to read , response code is {0}.",
                        readResponse.Status.Code), LogType.FILE);
                    Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, WizardDefs.MethodPage.MethodCompletePage, WizardDefs.MethodPage.ErrorPage, callback);
                    return;
                }


                // Only statuses that IsError let through reach this check. Any of those that
                // IsGood also rejects cancels the method instead of reporting success.
                if (!SOLRELIO.Common.StatusCode.IsGood(readResponse.Status))
                {
                    _Log.Info(string.Format("ResetConfigurationChangedFlag :: OnNext : Failed to read , response code is {0}.",
                        readResponse.Status.Code), LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                    callback.Invoke();
                    return;
                }

                Wizard.AddMethodPage(WizardDefs.MethodPage.ResetConfigurationSuccessPage);
                callback.Invoke();
            });
        }
    }
}
