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
    /// Method page to implement Wuataing 20 mA Operaion page.
    /// </summary>
    internal class SettingOutputValueTo20mA : Controls.MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingOutputValueTo20mA"/> class
        /// </summary>
        /// <param name="logger">Reference to the logger.</param>
        public SettingOutputValueTo20mA(ILogger logger)
            : base(logger)
        {
        }

        #region METHODS

        /// <summary>
        /// Construction and setup of the initial page states when entered
        /// </summary>
        public override void Enter()
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Enable);          
        }

        /// <summary>
        /// Construction and setup of the page states when next button is clicked
        /// </summary>
        /// <param name="callback">Reference to the callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Disable);
            Wizard.SetActionButtonState(MethodPageButtonState.Hide);

            ItemValueCollection loopCollection = new ItemValueCollection();
            loopCollection.Add(new ItemValue("LoopCurrent", (double)20));
                       
            Controller.WriteAsync(new OperationContext(), loopCollection, (writeResponse) =>
            {
                if ((writeResponse == null) || (writeResponse.Status == null))
                {
                    _Log.Error("SettingOutputValueTo20mA :: OnNext : writeResponse or  writeResponse.Status is Null.");
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("SettingOutputValueTo20mA :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.RemoveAllPages();
                    Wizard.AddAbortMethod("LeaveFixedCurrentLoopPage", true);
                    Wizard.LoadAbortOrErrorPageAfterWriteFail(writeResponse, string.Empty, "AbortLastErrorPage", "ErrorPage",callback);
                    return;
                }

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    Wizard.AddMethodPage("TrimLoopCurrentTo20mAPage");
                    callback();
                }
            });
        }
        #endregion METHODS
    }
}
