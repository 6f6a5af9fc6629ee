/*
 * Asks whether the device output matches a reference meter at the 20 mA point, then picks the next
 * page from the answer. Enter fills the prompt with the "LoopCurrent20mA" object, which
 * TrimLoopCurrentTo20mA stores after reading LoopCurrent. OnNext reads the "Yes" item as a bool. A
 * "no" goes back to TrimLoopCurrentTo20mAPage for another trim. A "yes" starts a device read of
 * SoftwareRevision, and the read callback chooses SettingFldDev4mAPage or
 * LeaveFixedCurrentLoopPage. Bad or missing values route to MethodCancelledPage or to the wizard's
 * abort and error pages.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Text;

namespace Device2000BL
{
   internal class DeviceOtputReferenceMeter : MethodPage
   {
      public DeviceOtputReferenceMeter(ILogger logger)
         : base(logger)
      {
      }

      public override void Enter()
      {
         // Enables the answer widget and Cancel so the user can respond or back out on this page.
         Wizard.IsWidgetEnabled = true;
         Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
         // Shared controller object written by TrimLoopCurrentTo20mA's read callback; if that read
         // failed, the object is absent and the prompt is never shown.
         var loopCurrentValue = Controller.GetObject("LoopCurrent20mA");
         if (loopCurrentValue == null)
         {
            _Log.Error("DeviceOtputReferenceMeter :: Enter : Failed to get the object LoopCurrent20mA value.", LogType.FileOnly);
            return;
         }
         var textControl = Controller.GetControl("FldDevOtptEequalRefMeter");

         if (textControl == null)
         {
            _Log.Error("DeviceOtputReferenceMeter :: Enter : Controller is Null", LogType.FileOnly);
            return;
         }
         if (Controller.ResourceProvider == null)
         {
            _Log.Error("DeviceOtputReferenceMeter :: Enter : ResourceProvider is Null", LogType.FileOnly);
            return;
         }
         string text = Controller.ResourceProvider.GetString("fld_dev_otpt_equal_ref_meter_label");
         // Only a StaticTextBlock can show the text; any other control type is left untouched and
         // nothing is logged.
         if (textControl is StaticTextBlock staticText)
         {
            // string.Format puts the reading into the resource text's {0} placeholder, so a stored
            // 20.03 appears as that figure in the prompt; text without a placeholder is shown
            // unchanged.
            text = string.Format(text, loopCurrentValue);
            if (!string.IsNullOrEmpty(text) && staticText.Definition != null)
            {
               staticText.Visible = true;
               staticText.txtStaticText.Text = text;
            }
            else
            {
               _Log.Error("DeviceOtputReferenceMeter :: textControl string is Null", LogType.FileOnly);
            }
         }
      }

      public override void OnNext(LoadNextCallback callback)
      {
         // Both buttons stay off while the answer is processed and a device read may be pending.
         Wizard.SetActionButtonState(MethodPageButtonState.CancelDisable);
         Wizard.SetActionButtonState(MethodPageButtonState.FinishDisable);
         if (Controller == null || Controller.Device == null)
         {
            _Log.Error("DeviceOtputReferenceMeter :: OnNext : Controller is Null", LogType.FileOnly);
            return;
         }

         // The "Yes" item carries the user's answer, which must parse as a bool.
         DataItem selecteditem = Controller.GetItem("Yes") as DataItem;
         if (selecteditem == null || selecteditem.UserValue == null)
         {
            _Log.Error("DeviceOtputReferenceMeter :: OnNext : selectedItem or  selectedItem.UserValue is Null.", LogType.FileOnly);
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         bool equalToValue = false;

         // bool.TryParse accepts only "True" or "False", ignoring case and surrounding whitespace,
         // so a value such as "1" ends here. Unlike the null case above, this branch clears the
         // queued pages before cancelling.
         if (!bool.TryParse(selecteditem.UserValue.ToString(), out equalToValue))
         {
            _Log.Error($"DeviceOtputReferenceMeter :: OnNext : Failed to TryParse the object {selecteditem.UserValue}.", LogType.FileOnly);
            Wizard.RemoveAllPages();
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         if (equalToValue)
         {
            var softwareRevisionItem = new ItemCollection();
            softwareRevisionItem.Add(new Item("SoftwareRevision"));
            // The read runs asynchronously in physical mode at current-user priority, so callback
            // is invoked from ReadCallBack rather than from OnNext.
            Controller.ReadAsync(new OperationContext()
            {
               OperationMode = OperationMode.Physical,
               Priority = Priorities.CurrentUserRequest
            }, softwareRevisionItem, ReadCallBack);

            void ReadCallBack(SOLRELIO.Client.ReadResponse readResponse)
            {
               // The callback runs later, so the controller is checked again.
               if (Controller == null || Controller.Device == null)
               {
                  _Log.Error("DeviceOtputReferenceMeter :: OnNext : Controller is null.", LogType.FileOnly);
                  return;
               }

               if (readResponse == null || readResponse.ResultCollection == null)
               {
                  _Log.Error("DeviceOtputReferenceMeter :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
                  Wizard.AddMethodPage("MethodCancelledPage");
                  callback.Invoke();
                  return;
               }
               if (StatusCode.IsError(readResponse.Status))
               {
                  _Log.Error($"DeviceOtputReferenceMeter :: OnNext : Read is Failed , Response code : {readResponse.Status.Code}", LogType.FileOnly);
                  // The wizard helper gets the read response, the abort and error page names and
                  // the callback; it picks the page and advances.
                  Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, "AbortLastErrorPage", "ErrorPage", callback);
                  return;
               }
               // Takes the first result whose name equals "SoftwareRevision" exactly, using a
               // case-sensitive comparison.
               var softwarevlaueresult = readResponse.ResultCollection.Where(r => r.Name.Equals("SoftwareRevision")).FirstOrDefault();

               if (softwarevlaueresult == null || softwarevlaueresult.Value == null)
               {
                  _Log.Error("DeviceOtputReferenceMeter :: OnNext : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                  Wizard.AddMethodPage("MethodCancelledPage");
                  callback.Invoke();
                  return;
               }

               // Only whole numbers parse; for example "5" gives 5, while "5.0" fails and cancels
               // the method.
               var result = int.TryParse(softwarevlaueresult.Value.ToString(), out int softwarevalue);
               if (!result)
               {
                  _Log.Error($"DeviceOtputReferenceMeter :: OnNext : Failed to TryParse the object {softwarevlaueresult.Value}.", LogType.FileOnly);
                  Wizard.AddMethodPage("MethodCancelledPage");
                  callback.Invoke();
                  return;
               }

               // A revision of 5 or higher continues with the 4 mA step; for example, 4 or lower
               // skips it and goes straight to LeaveFixedCurrentLoopPage.
               if (softwarevalue > 4)
               {
                  Wizard.AddMethodPage("SettingFldDev4mAPage");
                  callback.Invoke();
                  return;
               }
               Wizard.AddMethodPage("LeaveFixedCurrentLoopPage");
               callback.Invoke();
            }

         }
         else
         {
            // The user saw a mismatch, so the 20 mA trim page is queued again; this loop repeats
            // until the user confirms a match.
            Wizard.AddMethodPage("TrimLoopCurrentTo20mAPage");
            callback.Invoke();

         }
      }
   }
}
