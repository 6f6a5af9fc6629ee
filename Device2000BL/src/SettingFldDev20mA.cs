/*
 * Drives the device loop current to 20 mA before the gain trim. Enter swaps the abort target from
 * ReturnToNormalAbortPage to LeaveFixedCurrentLoopPage, so an abort from this point routes to
 * LeaveFixedCurrentLoopPage. OnNext writes 20.0 to LoopCurrent. The write callback queues
 * TrimLoopCurrentTo20mAPage on a good status, or hands an error to the wizard's abort and error
 * pages.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
   internal class SettingFldDev20mA : MethodPage
   {
      public SettingFldDev20mA(ILogger logger)
         : base(logger)
      {
      }

      public override void Enter()
      {
         // Removing first drops the target that ConnectReferenceMeter registered, before the new
         // target is added.
         Wizard.RemoveAbortMethod("ReturnToNormalAbortPage");
         Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
      }

      public override void OnNext(LoadNextCallback callback)
      {

         Wizard.SetActionButtonState(MethodPageButtonState.CancelDisable);
         Wizard.SetActionButtonState(MethodPageButtonState.FinishDisable);

         if (Controller == null || Controller.Device == null)
         {
            _Log.Error("SettingFldDev20mA :: OnNext : Controller is Null", LogType.FileOnly);
            return;
         }

         ItemValueCollection itemCollection = new ItemValueCollection();
         itemCollection.Add(new ItemValue("LoopCurrent", 20.0));

         // The write is asynchronous, so navigation happens only in DeviceWriteRecievedCallback.
         Controller.WriteAsync(new OperationContext(), itemCollection, DeviceWriteRecievedCallback);

         void DeviceWriteRecievedCallback(SOLRELIO.Client.WriteResponse writeResponse)
         {
            if (writeResponse == null || writeResponse.Status == null)
            {
               _Log.Error("SettingFldDev20mA :: OnNext : writeResponse or  writeResponse.Status is Null.", LogType.FileOnly);
               Wizard.AddMethodPage("MethodCancelledPage");
               callback.Invoke();
               return;
            }

            if (StatusCode.IsError(writeResponse.Status))
            {
               // Queued pages are cleared and the abort target is registered again before the
               // error helper runs, so an abort from the error page still goes through
               // LeaveFixedCurrentLoopPage.
               Wizard.RemoveAllPages();
               Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
               _Log.Error($"SettingFldDev20mA :: OnNext : Write is Failed, Response code : {writeResponse.Status.Code}", LogType.FileOnly);
               Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
               return;
            }

            if (StatusCode.IsGood(writeResponse.Status))
            {
               Wizard.AddMethodPage("TrimLoopCurrentTo20mAPage");
               callback.Invoke();
            }
            // Runs after every non-error response, including a good one that has already invoked
            // callback.
            Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
         }
      }
   }
}
