/*
 * Reads the SetPvLowerRangeValue item at override priority and chooses the next wizard page from
 * the read status alone. An error status goes through LoadAbortOrErrorPageAfterReadFail; otherwise
 * the LRV success page is added.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using DTM4000;
using SOLRELIO.Core;

namespace Device4000BL
{
    class SetCurrentPressureAsLRV : SOLRELIO.Controls.MethodPage
    {
        

        public SetCurrentPressureAsLRV(ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Normal);           
        }

        /// <summary>
        /// With no controller or device, this returns without calling the callback, so the wizard
        /// stays on this page.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (null == Controller || null == Controller.Device)
            {
                _Log.Error("SetCurrentPressureAsLRV :: OnNext : Controller is Null", LogType.FILE);
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Wait);
            SOLRELIO.Data.ItemCollection itemsToRead = new SOLRELIO.Data.ItemCollection();
            itemsToRead.Add(new SOLRELIO.Data.Item(WizardDefs.ReadItem.SetPvLowerRangeValue));
            // Override priority is set here, unlike the default OperationContext used by the reset
            // and mounting pages.
            Controller.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = Priorities.Override },
            itemsToRead,
            delegate(SOLRELIO.Client.ReadResponse readResponse)
            {

                if (null == readResponse || null == readResponse.ResultCollection)
                {
                    _Log.Error("SetCurrentPressureAsLRV :: OnNext : readResponse or readResponse.ResultCollection is Null.", LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                    callback.Invoke();
                    return;
                }

                // Only IsError is tested, so any non-error status, good or not, leads to the
                // success page.
                if (SOLRELIO.Common.StatusCode.IsError(readResponse.Status))
                {
                    _Log.Info(string.Format("SetCurrentPressureAsLRV :: OnNext : Failed to read , response code is {0}.",
                        readResponse.Status.Code), LogType.FILE);
                    Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, WizardDefs.MethodPage.MethodCompletePage, WizardDefs.MethodPage.ErrorPage, callback);
                    return;
                }

                Wizard.AddMethodPage(WizardDefs.MethodPage.SetCurrentPressureAsLRVSuccessPage);
                callback.Invoke();
            });
        }
    }
}
