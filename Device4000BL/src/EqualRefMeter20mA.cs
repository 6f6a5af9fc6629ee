/*
 * Shows the loop current stored under "LoopCurrent20mA" in a text control, then branches on the
 * operator's Yes answer. TrimLoopCurrentValueTo20mA.Enter saves that value after reading
 * "LoopCurrent" from the device, and Enter here formats it into a resource string. OnNext reads
 * the "Yes" item as a boolean and queues either "TrimLoopCurrentTo20mAPage" again or
 * "LeaveFixedCurrentLoopPage". It then invokes the callback so the wizard loads the queued page.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    internal class EqualRefMeter20mA : MethodPage
    {
        /// <summary>
        /// Initializing an instance of class EqualRefMeter20mA.
        /// </summary>
        /// <param name="logger">Logger</param>
        public EqualRefMeter20mA(ILogger logger)
            : base(logger)
        {
        }
        /// <summary>
        /// Method called to populate data in the Equal Ref Meter 20mA page.
        /// </summary>
        public override void Enter()
        {
            // Finish is enabled before any lookup, so the operator can still answer when a lookup
            // below fails and the text stays unset.
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);

            // Each lookup below logs to file and returns on null, leaving the page without the
            // message.
            object currentLoopCurrent4mA = this.Controller.GetObject("LoopCurrent20mA");
            if (currentLoopCurrent4mA == null)
            {
                this._Log.Error("EqualRefMeter20mA :: OnNext : Failed to get the object LoopCurrent20mA value.", LogType.FileOnly);
                return;
            }
            IControl control = this.Controller.GetControl("EqualRefMeter20Selectoption");
            if (control == null)
            {
                this._Log.Error("EqualRefMeter20mA :: Enter : Controller is Null", LogType.FileOnly);
                return;
            }

            if (this.Controller.ResourceProvider == null)
            {
                this._Log.Error("EqualRefMeter20mA :: Enter : ResourceProvider is Null", LogType.FileOnly);
                return;
            }

            string displayMessage = this.Controller.ResourceProvider.GetString("fld_dev_otpt_equal_ref_meter");
            StaticTextBlock textControl = control as StaticTextBlock;
            if (textControl != null)
            {
                // The stored reading fills any {0} placeholder of the resource text; a stored
                // 20.013 appears as 20.013 in that slot.
                displayMessage = string.Format(displayMessage, currentLoopCurrent4mA);
                // The text is shown only when the formatted message is non-empty and the control
                // has a definition; otherwise the control keeps its previous visibility and the
                // failure is logged.
                if (!string.IsNullOrEmpty(displayMessage) && textControl.Definition != null)
                {
                    textControl.Visible = true;
                    textControl.txtStaticText.Text = displayMessage;
                }
                else
                {
                    this._Log.Error("EqualRefMeter20mA :: Enter : textControl string is Null", LogType.FileOnly);
                }
            }
        }
        /// <summary>
        /// Method called on OnNext Event in the page.
        /// </summary>
        /// <param name="callback">it is a callback type</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Finish is switched off and Abort on before any check, so even the controller-null
            // return leaves Finish off.
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonDisabled);
            this.Wizard.SetActionButtonState(MethodPageButtonState.AbortButtonEnabled);
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("EqualRefMeter20mA :: OnNext : Controller is Null", LogType.FileOnly);
                return;
            }

            // A missing "Yes" item or a null value cancels the method without clearing the already
            // queued pages.
            DataItem selectedItem = this.Controller.GetItem("Yes") as DataItem;
            if (selectedItem == null || selectedItem.UserValue == null)
            {
                this._Log.Error("EqualRefMeter20mA :: OnNext : selectedItem or  selectedItem.UserValue is Null.", LogType.FileOnly);
                this.Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }

            bool status = false;
            // bool.TryParse accepts "True" or "false" in any letter case, with surrounding spaces.
            // Any other text clears all queued pages before the cancelled page is added.
            if (!bool.TryParse(selectedItem.UserValue.ToString(), out status))
            {
                this._Log.Error(string.Format("EqualRefMeter20mA :: OnNext : Failed to TryParse the object {0}.", selectedItem.UserValue), LogType.FileOnly);
                this.Wizard.RemoveAllPages();
                this.Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }

            // A false answer queues the 20 mA trim page again for another attempt; true queues the
            // page that leaves the fixed current loop.
            if (!status)
            {
                this.Wizard.AddMethodPage("TrimLoopCurrentTo20mAPage");
                callback();
            }
            else
            {
                this.Wizard.AddMethodPage("LeaveFixedCurrentLoopPage");
                callback();
            }
        }
    }
}
