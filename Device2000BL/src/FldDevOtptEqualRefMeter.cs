/*
 * Asks whether the device output matches the reference meter at the 4 mA point. Enter shows the
 * same label as the 20 mA question, filled with the "LoopCurrent4mA" object that
 * TrimLoopCurrentTo4mA stores after reading LoopCurrent. OnNext parses the "Yes" item as a bool.
 * False queues TrimLoopCurrentTo4mAPage for another zero trim, and true queues
 * LeaveFixedCurrentLoopPage. A missing controller, item or value, or an unparsable value, queues
 * MethodCancelledPage, and callback is still invoked.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Text;

namespace Device2000BL
{
   internal class FldDevOtptEqualRefMeter : MethodPage
   {
      public FldDevOtptEqualRefMeter(ILogger logger)
         : base(logger)
      {
      }

      public override void Enter()
      {
         Wizard.IsWidgetEnabled = true;
         Wizard.SetActionButtonState(MethodPageButtonState.CancelEnable);
         // If TrimLoopCurrentTo4mA's read failed, this object is missing and the prompt stays
         // hidden.
         var loopCurrentValue = Controller.GetObject("LoopCurrent4mA");
         if (loopCurrentValue == null)
         {
            _Log.Error("FldDevOtptEqualRefMeter :: Enter : Failed to get the object LoopCurrent20mA value.", LogType.FileOnly);
            return;
         }
         // Same control id and resource key as DeviceOtputReferenceMeter; only the value formatted
         // into the text differs.
         var textControl = Controller.GetControl("FldDevOtptEequalRefMeter");

         if (textControl == null)
         {
            _Log.Error("FldDevOtptEqualRefMeter :: Enter : Controller is Null", LogType.FileOnly);
            return;
         }
         if (Controller.ResourceProvider == null)
         {
            _Log.Error("FldDevOtptEqualRefMeter :: Enter : ResourceProvider is Null", LogType.FileOnly);
            return;
         }
         string text = Controller.ResourceProvider.GetString("fld_dev_otpt_equal_ref_meter_label");
         if (textControl is StaticTextBlock staticText)
         {
            // The 4 mA reading replaces the resource text's {0} placeholder.
            text = string.Format(text, loopCurrentValue);
            if (!string.IsNullOrEmpty(text) && staticText.Definition != null)
            {
               staticText.Visible = true;
               staticText.txtStaticText.Text = text;
            }
            else
            {
               _Log.Error("FldDevOtptEqualRefMeter :: textControl string is Null", LogType.FileOnly);
            }
         }
      }

      public override void OnNext(LoadNextCallback callback)
      {
         Wizard.SetActionButtonState(MethodPageButtonState.CancelDisable);
         Wizard.SetActionButtonState(MethodPageButtonState.FinishDisable);
         // Here a missing controller cancels the method and still invokes callback, so the wizard
         // moves on.
         if (Controller == null || Controller.Device == null)
         {
            _Log.Error("FldDevOtptEqualRefMeter :: OnNext : Controller is Null", LogType.FileOnly);
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         DataItem yesitem = Controller.GetItem("Yes") as DataItem;
         if (yesitem == null || yesitem.UserValue == null)
         {
            _Log.Error("FldDevOtptEqualRefMeter :: OnNext : selectedItem or  selectedItem.UserValue is Null.", LogType.FileOnly);
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         bool equalToValue = false;

         // Unlike DeviceOtputReferenceMeter, a parse failure here cancels without clearing the
         // queued pages first.
         if (!bool.TryParse(yesitem.UserValue.ToString(), out equalToValue))
         {
            _Log.Error($"FldDevOtptEqualRefMeter :: OnNext : Failed to TryParse the object {yesitem.UserValue}.", LogType.FileOnly);
            Wizard.AddMethodPage("MethodCancelledPage");
            callback.Invoke();
            return;
         }

         // False means the output differed from the meter, so the zero trim is repeated; true
         // moves on to leave fixed current mode.
         if (!equalToValue)
         {
            Wizard.AddMethodPage("TrimLoopCurrentTo4mAPage");
            callback.Invoke();
         }
         else
         {
            Wizard.AddMethodPage("LeaveFixedCurrentLoopPage");
            callback.Invoke();
         }
      }
   }
}
