/*
 * Shows the operator the 4 mA loop current read earlier, then routes the wizard on their yes/no
 * answer about whether the reference meter matches it. Enter takes the value that
 * TrimLoopCurrentValueTo4mA stored under the controller object key "LoopCurrent4mA", formats it
 * into a localized prompt and puts it in a static text control. If the object, the control or the
 * resource provider is missing, Enter logs the problem and leaves the page as it is. OnNext parses
 * the "Yes" item as a boolean: false queues the 4 mA trim page again, true moves on to the 20 mA
 * output step, and a missing or unparsable answer clears the queue and cancels.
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
    /// Method Phase to implement the EqualReferenceMeterAt4mAPhase.
    /// </summary>
    internal class EqualRefMeter4mA : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EqualRefMeter4mA"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public EqualRefMeter4mA(ILogger logger)
            : base(logger)
        {
        }

        #region METHODS

        /// <summary>
        /// Construction and setup of the initial page states when entered
        /// </summary>
        public override void Enter()
        {
            // Widgets and the action button are enabled before any lookup, so they stay enabled
            // even when an early return below skips filling in the text.
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Enable);

            // Get the calibrated value of 4mA setting.
            object value = Controller.GetObject("LoopCurrent4mA");

            // TrimLoopCurrentValueTo4mA sets this object after its loop current read completes. If
            // it is absent, the prompt keeps its default content.
            if (value == null)
            {
                _Log.Error("EqualRefMeter4mA :: Enter : Failed to get the object LoopCurrent4mA value.");
                return;
            }

            IControl localControl = Controller.GetControl("EqualRefMeter4Selectoption");

            if (localControl == null)
            {
                _Log.Error("EqualRefMeter4mA :: Enter : Controller is Null");
                return;
            }

            if (Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error("EqualRefMeter4mA :: Enter : ResourceProvider is Null");
                return;
            }

              string input = Controller.ResourceProvider.GetString("fld_dev_otpt_equal_ref_meter");

              Controls.StaticTextBlock midText = localControl as Controls.StaticTextBlock;
              if (midText != null)
              {
                // Any {0} placeholder in the resource string receives the stored current. For
                // example, a stored 4.012 appears in the prompt as that number.
                input = string.Format(input, value);

                if (!string.IsNullOrEmpty(input) && midText.Definition != null)
                {
                    midText.Visible = true;
                    midText.txtStaticText.Text = input;
                }
                else
                {
                    _Log.Error("EqualRefMeter4mA :: Enter : textControl string is Null");
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// Performs the actions needed to finish the method upon exit.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Disable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);           

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("EqualRefMeter4mA :: OnNext : Controller is Null");
                return;
            }

            // Retrieve the selected radio button it may be eiter Yes or No
            Controls.DataItem equalValueItem = Controller.GetItem("Yes") as Controls.DataItem;

            if ((equalValueItem == null) || (equalValueItem.UserValue == null))
            {
                _Log.Error("EqualRefMeter4mA :: OnNext : selectedItem or  selectedItem.UserValue is Null.");
                // Clearing all queued pages first makes the cancelled page the only one loaded
                // next.
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }

            bool flag = false;

            // UserValue is parsed through its text form, so only "True" or "False" in any casing
            // succeed. Any other text cancels the method.
            if (!bool.TryParse(equalValueItem.UserValue.ToString(), out flag))
            {
                _Log.Error(string.Format("EqualRefMeter4mA :: OnNext : Failed to TryParse the object {0}.",equalValueItem.UserValue));
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }

            // A false answer queues the 4 mA trim page for another pass. Pages already queued are
            // not removed here.
            if (!flag)
            {
                Wizard.AddMethodPage("TrimLoopCurrentTo4mAPage");
                callback();
                return;
            }

            // A true answer accepts the 4 mA point and continues to the 20 mA output step.
            Wizard.AddMethodPage("Setting20mAOutputPage");
            callback();
        }
        #endregion METHODS
    }
}
