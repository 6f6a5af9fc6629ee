/*
 * Gain trim at the 20 mA point. Enter reads LoopCurrent from the device. It stores the reading as
 * a float in the "LoopCurrent20mA" object, which the next page uses for its prompt, and pre-fills
 * AnalogValueDacGain with the reading rounded for display. OnNext checks the user's edit,
 * rejecting an empty value, a lone "-" or ".", and anything GenericMethods flags as out of range.
 * It then writes the value to AnalogValueDacGain. A good write queues
 * DeviceOtputReferenceMeterPage, which may send the user back here. Too-low or too-high responses
 * return to this page through ErrorPageOne, and other errors go to the abort page.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace Device2000BL
{
   internal class TrimLoopCurrentTo20mA : MethodPage
   {
      public TrimLoopCurrentTo20mA(ILogger logger)
         : base(logger)
      {
      }

      public override void Enter()
      {
         Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);

         if (Controller == null || Controller.Device == null)
         {
            _Log.Error("TrimLoopCurrentTo20mA :: Enter : Controller is null", LogType.FileOnly);
            return;
         }

         IDataItem analogvaluedacgainitem = Controller.GetItem("AnalogValueDacGain");
         if (analogvaluedacgainitem == null)
         {
            _Log.Error("TrimLoopCurrentValueto4mA :: Enter : dataItem is null ", LogType.FileOnly);
            return;
         }
         // IsHot is cleared on the item before the read callback sets its value.
         analogvaluedacgainitem.IsHot = false;

         var loopCurrentItem = new ItemCollection();
         loopCurrentItem.Add(new Item("LoopCurrent"));
         // The read uses a default OperationContext. The widget is enabled only at the end of the
         // callback's success path, so any failure above leaves it as it was.
         Controller.ReadAsync(new OperationContext(), loopCurrentItem, DeviceLoopCurrentReadCallback);

         void DeviceLoopCurrentReadCallback(SOLRELIO.Client.ReadResponse readResponse)
         {

            if (readResponse == null || readResponse.ResultCollection == null)
            {
               _Log.Error("TrimLoopCurrentTo20mA :: Enter : readResponse Or readResponse.ResultCollection is Null.", LogType.FileOnly);
               return;
            }

            if (!readResponse.ResultCollection.Contains("LoopCurrent") || readResponse.ResultCollection["LoopCurrent"].Value == null)
            {
               _Log.Error("TrimLoopCurrentTo20mA :: Enter : readResponse Or readResponse.ResultCollection is Null.", LogType.FileOnly);
               return;
            }

            // Parsed as a float for the shared object; the same text is parsed again as a double
            // below for the field value.
            bool resultloop = float.TryParse(readResponse.ResultCollection["LoopCurrent"].Value.ToString(), out float loop20mAValue);

            if (!resultloop)
            {
               _Log.Error("TrimLoopCurrentTo20mA :: Enter : readResponse Or readResponse.ResultCollection is Null.", LogType.FileOnly);
               return;
            }

            // Stored before the field is filled, so the next page's prompt has the reading even if
            // a later step in this callback fails.
            Controller.SetObject("LoopCurrent20mA", loop20mAValue);
            var analogvaluedacgainitem = Controller.GetItem("AnalogValueDacGain");
            if (analogvaluedacgainitem == null)
            {
               _Log.Error("TrimLoopCurrentTo20mA :: Enter : Controller is null", LogType.FileOnly);
               return;
            }

            bool result = double.TryParse(readResponse.ResultCollection["LoopCurrent"].Value.ToString(), out double loopcurrentvalue);

            if (!result)
            {
               _Log.Error("TrimLoopCurrentTo20mA :: Enter : Loop Current value conversion is failed", LogType.FileOnly);
               return;
            }

            // Rounds to three decimals, then formats with two decimals in the current culture; for
            // example, 20.0463 becomes 20.046 and is shown as "20.05".
            analogvaluedacgainitem.SetValue(string.Format("{0:0.00}", Math.Round(loopcurrentvalue, 3)));
            Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
            Wizard.IsWidgetEnabled = true;
         }


      }

      public override void OnNext(LoadNextCallback callback)
      {
         Wizard.SetActionButtonState(MethodPageButtonState.CancelDisable);
         Wizard.SetActionButtonState(MethodPageButtonState.FinishDisable);
         // Helper built from the controller and log, used below for the validation message and the
         // range check.
         GenericMethods genericMethods = new GenericMethods(Controller, _Log);
         var dataItemCollection = Controller.BindableItemCollection;
         if (dataItemCollection == null)
         {
            _Log.Error("TrimLoopCurrentValueTo4mA :: OnNext : DataCollection is Null", LogType.FileOnly);
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         // Reads the user's edit from the bound item collection rather than from the value written
         // in Enter.
         DataItem selecteditem = dataItemCollection["AnalogValueDacGain"] as DataItem;
         if (selecteditem.Value == null || selecteditem.UserValue == null)
         {
            _Log.Error("TrimLoopCurrentValueTo4mA :: OnNext : TotalizedVolumeValue or TotalizedVolumeValue.UserValue is Null", LogType.FileOnly);
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         // Catches entries that cannot be numbers. An empty value gets the empty-value message; a
         // lone "-" or "." gets the input-mask message. The page stays open with Cancel enabled,
         // and callback is not invoked.
         if (selecteditem.UserValue.Equals(string.Empty) || selecteditem.UserValue.Equals("-") || selecteditem.UserValue.Equals("."))
         {
            if (selecteditem.UserValue.Equals(string.Empty))
            {
               genericMethods.DisplayInvalidMessage("empty_value_not_allowed_label", selecteditem);
            }
            if (selecteditem.UserValue.Equals("-") || selecteditem.UserValue.Equals("."))
            {
               genericMethods.DisplayInvalidMessage("res_CharacterDoesNotMatchInputMask", selecteditem);
            }
            Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
            return;
         }
         else
         {
            // A true result is treated as out of range and keeps the user on the page.
            bool finalvalue = genericMethods.ValidateMessage(selecteditem);
            if (finalvalue == true)
            {
               genericMethods.DisplayInvalidMessage("res_Enteredvalueexceeds", selecteditem);
               Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
               return;
            }
         }

         ItemValueCollection itemCollection = new ItemValueCollection();
         // The edited text is written exactly as the user entered it.
         itemCollection.Add(new ItemValue("AnalogValueDacGain", selecteditem.UserValue));
         Controller.WriteAsync(new OperationContext(), itemCollection, DeviceWriteRecievedCallback);

         void DeviceWriteRecievedCallback(SOLRELIO.Client.WriteResponse writeResponse)
         {
            if (writeResponse == null || writeResponse.Status == null)
            {
               _Log.Error("TrimLoopCurrentTo20mA :: OnNext : writeResponse or  writeResponse.Status is Null.", LogType.FileOnly);
               Wizard.AddMethodPage("MethodCancelledPage");
               callback.Invoke();
               return;
            }

            // Checked before the general error test, so a rejected value goes to this page's retry
            // route with ErrorPageOne instead of the abort page. Pages are cleared and the abort
            // target is registered again first.
            if ((writeResponse.Status.Code == ResponseCodes.VALUE_WAS_TOO_LOW) || (writeResponse.Status.Code == ResponseCodes.VALUE_WAS_TOO_HIGH))
            {
               Wizard.RemoveAllPages();
               Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
               Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "TrimLoopCurrentTo20mAPage", "ErrorPageOne", callback);
               return;
            }
            if (StatusCode.IsError(writeResponse.Status))
            {
               Wizard.RemoveAllPages();
               Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
               _Log.Error($"TrimLoopCurrentTo20mA :: OnNext : Write is Failed, Response code : {writeResponse.Status.Code}", LogType.FileOnly);
               Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
               return;
            }

            // Only a good status advances; a status that is neither good nor an error leaves the
            // page unchanged, and callback is not invoked.
            if (StatusCode.IsGood(writeResponse.Status))
            {
               Wizard.AddMethodPage("DeviceOtputReferenceMeterPage");
               callback.Invoke();
            }
         }
      }

      /// <summary>
      /// Cancel queues MethodCancelledPage, then lets the wizard continue.
      /// </summary>
      public override void OnCancel(LoadCancelCallback callback)
      {
         Wizard.AddMethodPage("MethodCancelledPage");
         callback();
      }
   }
}
