using System;
using System.Threading;
using SOLRELIO.Common;

namespace SOLRELIO.UI
{
    /// <summary>
    /// This interface represents a without its corresponding widget controller.
    /// This interface is used to model a page that is associated
    /// with method METH_Method.
    /// </summary>
    public interface IMethodPage : IDisposable
    {
        /// <summary>
        /// Called when this page is displayed.
        /// </summary>
        void Enter();

        /// <summary>
        /// Called when this page is no longer displayed.
        /// </summary>
        void Leave();

        /// <summary>
        /// Called when this page is reentered, without requiring any user input. Called 
        /// after an Enter-Leave-Enter sequence.
        /// </summary>
        void ReEnter();

        /// <summary>
        /// Called when the Next button is pushed.
        /// </summary>
        /// <param name="nextCallback">The callback to invoke when processing is complete.</param>
        void OnNext(LoadNextCallback nextCallback);

        /// <summary>
        /// Called when the Back button is pushed.
        /// </summary>
        void OnBack();

        /// <summary>
        /// Called when the Cancel button is pushed. This method is not executing on the UI Thread.
        /// </summary>
        /// <param name="nextCallback">The callback to invoke when processing is complete.</param>
        void OnCancel(LoadCancelCallback nextCallback);

        /// <summary>
        /// Called when the Finish button is pushed.
        /// </summary>
        void OnFinish();

        /// <summary>
        /// Called when the controls associated with this page are closing
        /// </summary>        
        void WidgetClosing();

        /// <summary>
        /// Files a call back that's used to send the name of the flow in which we're located.
        /// </summary>
        /// <param name="callback"></param>
        void GetFlow(GenericCallback callback);
        
        /// <summary>
        /// Gets/sets the wizard interface for this instance
        /// </summary>
        IWizard Wizard { get; set; }

        IWidgetController Controller { get; set; }

        LayoutDefinition PageDefinition { get; set; }
    }
}
