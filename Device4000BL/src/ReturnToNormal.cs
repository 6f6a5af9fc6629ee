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
    /// Method page shown when the loop is returned to normal operation.
    /// </summary>
    public class ReturnToNormal : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReturnToNormal"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public ReturnToNormal(ILogger logger)
            : base(logger)
        {
        }

       /// <summary>
       /// Construction and set up of the initial page states when entered
       /// </summary>
        public override void Enter()
        {
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Enable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);          
        } 

       /// <summary>
       /// Construction and set up of the initial page states when next button clicked.
       /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.AddMethodPage("MethodCompletePage"); 
            callback();
        }
    }              
}
