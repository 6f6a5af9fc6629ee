/*
 * Applies the mounting position correction once the user confirms. It works like
 * ResetMountingCorrection but writes 1 instead of 0 to SetCancelMountingPosition. OnNext reads the
 * Continue widget's value as a boolean, cancels on false and writes on true. The write status then
 * picks the abort or error page, the cancel page or the success page.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace Device4000BL
{
    class SetMountingCorrection : SOLRELIO.Controls.MethodPage
    {
        public SetMountingCorrection(ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Normal);
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Here the controller check comes before the button goes to Wait, so an early return
            // leaves the button in the state Enter gave it.
            if (null == Controller || null == Controller.Device)
            {
                _Log.Error("SetMountingCorrection :: OnNext : Controller is Null", LogType.FILE);
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.Wait);


            // The Continue item holds the confirmation; a missing item or unset value cancels the
            // method.
            DataItem selectedItem = Controller.GetItem(WizardDefs.WidgetBinding.Continue) as DataItem;
            if (null == selectedItem || null == selectedItem.UserValue)
            {
                _Log.Error("SetMountingCorrection :: OnNext : selectedItem or selectedItem.UserValue is Null.", LogType.FILE);
                Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                callback.Invoke();
                return;
            }

            bool continueValue = false;

            // Text that does not parse as a boolean is logged, and the method returns without
            // calling the callback, leaving the button in Wait.
            if (!Boolean.TryParse(selectedItem.UserValue.ToString(), out continueValue))
            {
                _Log.Error(string.Format("SetMountingCorrection :: OnNext : Failed to TryParse the object {0}.",
                    selectedItem.UserValue), LogType.FILE);
                return;

            }
            if (!continueValue)
            {
                Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                callback.Invoke();
                return;
            }

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            // 1 is written here, where ResetMountingCorrection writes 0 to the same item.
            itemsToWrite.Add(new ItemValue(WizardDefs.ReadItem.SetCancelMountingPosition, 1));

            Controller.WriteAsync(new OperationContext(), itemsToWrite, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {

                if (null == writeResponse || null == writeResponse.Status)
                {
                    _Log.Error("SetMountingCorrection :: OnNext : writeResponse or  writeResponse.Status is Null.", LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                    callback.Invoke();
                    return;
                }

                // Error statuses go through LoadAbortOrErrorPageAfterWriteFail, with
                // MethodCompletePage and ErrorPage as the candidate pages.
                if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("SetMountingCorrection :: OnNext : Write is Failed, Response code : {0}",
                                               writeResponse.Status.Code), LogType.FILE);
                    Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, WizardDefs.MethodPage.MethodCompletePage, WizardDefs.MethodPage.ErrorPage, callback);
                    return;
                }

               

                // A status that is neither an error nor good cancels the method instead of
                // reporting success.
                if (!SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Info(string.Format("SetMountingCorrection :: OnNext : Failed to read , response code is {0}.",
                        writeResponse.Status.Code), LogType.FILE);
                    Wizard.AddMethodPage(WizardDefs.MethodPage.MethodCancelledPage);
                    callback.Invoke();
                    return;
                }

                Wizard.AddMethodPage(WizardDefs.MethodPage.SetMountingPostionCorrectionSuccessPage);
                callback.Invoke();
            });
        }   
       
     }
}
