using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using Controls = SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Delegates;


namespace Device4000BL
{
    /// <summary>
    /// This method allow us to go to any method page when we are in abortflow path.
    /// </summary>
    internal class SecondPageAbortFlow : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondPageAbortFlow"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public SecondPageAbortFlow(ILogger logger)
            : base(logger)
        {
        }

        #region METHODS

        /// <summary>
        /// Initializes all controls/widgets when page is entered
        /// </summary>
        public override void Enter()
        {
            //Adding all abort method pages's which is need to be load in the Abort Seconde page flow.
            Wizard.AddAbortMethod("ReturnToNormalAbortPage", true);
        }

        /// <summary>
        /// Construction and setup of the page sates when next button is clicked
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.AddMethodPage("Setting4mAOutputPage");
            callback();
        }

        #endregion METHODS
    }
}
