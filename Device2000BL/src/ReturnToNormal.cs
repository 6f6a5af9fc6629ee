/*
 * Final wizard step: Enter re-enables the widget and holds the page busy with Next disabled, and
 * OnNext queues MethodCompletePage and hands control back to the wizard.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
    public class ReturnToNormal : MethodPage
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="logger"></param>
        public ReturnToNormal(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Overriden Method Invoked by Framework.
        /// </summary>
        public override void Enter()
        {
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.ShowBusy);
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
        }

        /// <summary>
        /// Overriden Method Invoked by Framework.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // This step never writes to the device; it always ends the method on the completion
            // page.
            Wizard.AddMethodPage("MethodCompletePage");
            callback();
        }
    }
}
