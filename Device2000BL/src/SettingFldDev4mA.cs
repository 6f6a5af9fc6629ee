/*
 * Drives the device loop current to 4 mA before the zero trim. Enter enables Cancel. OnNext writes
 * 4.0 to LoopCurrent. The write callback queues TrimLoopCurrentTo4mAPage on a good status, or
 * passes an error to the wizard's abort and error pages.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
   internal class SettingFldDev4mA : MethodPage
   {
      public SettingFldDev4mA(ILogger logger)
         : base(logger)
      {
      }

      public override void Enter()
      {
         Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
      }

      public override void OnNext(LoadNextCallback callback)
      {
         if (Controller == null || Controller.Device == null)
         {
            _Log.Error("SettingFldDev4mA :: OnNext : Controller is null", LogType.FileOnly);
            return;
         }
         ItemValueCollection itemCollection = new ItemValueCollection();
         itemCollection.Add(new ItemValue("LoopCurrent", 4.0));

         // Asynchronous write; callback is invoked only from DeviceWriteRecievedCallback.
         Controller.WriteAsync(new OperationContext(), itemCollection, DeviceWriteRecievedCallback);

         void DeviceWriteRecievedCallback(SOLRELIO.Client.WriteResponse writeResponse)
         {
            if (writeResponse == null || writeResponse.Status == null)
            {
               _Log.Error("SettingFldDev4mA :: OnNext : writeResponse or  writeResponse.Status is Null.", LogType.FileOnly);
               Wizard.AddMethodPage("MethodCancelledPage");
               callback.Invoke();
               return;
            }
            // Unlike the 20 mA page, this does not clear pages or re-register an abort target;
            // whatever abort target is already registered stays in place.
            if (StatusCode.IsError(writeResponse.Status))
            {
               _Log.Error($"SettingFldDev4mA :: OnNext : Write is Failed, Response code : {writeResponse.Status.Code}", LogType.FileOnly);
               Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
               return;
            }
            // A status that is neither an error nor good leaves the user on this page with Cancel
            // enabled, and callback is not invoked.
            if (StatusCode.IsGood(writeResponse.Status))
            {
               Wizard.AddMethodPage("TrimLoopCurrentTo4mAPage");
               callback.Invoke();
            }
            else
            {
               Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
            }
         }
      }
   }
}
