using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    internal class LoopSimulation : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the LoopSimulation class.
        /// </summary>
        /// <param name="logger">Logger</param>
        public LoopSimulation(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Method called to populate data in the Loop Simulation page.
        /// </summary>
        public override void Enter()
        {
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.FinishButtonEnabled);
            this.Controller.SetObject("use_abort_method", 0);
            this.Controller.SetObject("IsLoopCurrentModified", false);
        }

        /// <summary>
        /// Method called on OnNext Event in the page.
        /// </summary>
        /// <param name="callback">it is a callback type</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                this._Log.Error("LoopSimulation :: OnNext : Controller is null", LogType.FileOnly);
                return;
            }
            this.Wizard.AddMethodPage("LoopSimulationSelectionPage");
            callback();
        }
    }
}
