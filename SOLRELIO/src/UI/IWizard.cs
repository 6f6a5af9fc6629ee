using System.Collections.Generic;
using SOLRELIO.Client;


namespace SOLRELIO.UI
{
    /// <summary>
    /// The Wizard is responsible for browsing through and callBack provided  
    /// methodPages that have been entered by a Wizard providers. These 
    /// methodPage are intended to perform an operation and return a result
    /// back from a bilateral Transaction Server to the DPI platform. 
    /// The Wizard will also handle timeouts from a response. The user
    /// is prevented from navigating back to previous pages and the ability
    /// to cancel is handled by a callBacks passed through from each page.
    /// </summary>
    public delegate void LoadNextCallback();

    /// <summary>
    /// Use this to load the next page by calling 
    /// IWizard.NavigateBack().
    /// </summary>
    public delegate void LoadCancelCallback();

    /// <summary>
    /// Wizard Interface
    /// </summary>
    /// 
    public interface IWizard
    {
        /// <summary>
        /// Add a methodpage to the flow.
        /// </summary>
        void AddMethodPage(string pageName);

        /// <summary>
        /// Add a page after a current page being viewed in the flow.
        /// </summary>
        /// <param name="after">Current page being view</param>
        /// <param name="pageName">next page to AddPage</param>
        void AddPageAfter(string after, string pageName);

        /// <summary>
        /// Add a page before a current page being viewed in the flow.
        /// </summary>
        /// <param name="beforePage">current page being viewed</param>
        /// <param name="pageName">next page to AddPage</param>
        void AddPageBefore(string beforePage, string pageName);

        /// <summary>
        /// Remove a page from the flow.
        /// </summary>
        /// <param name="pageName">page to be removed.</param>
        void RemovePage(string pageName);

        /// <summary>
        /// Remove all pages from the flow.
        /// </summary>
        void RemoveAllPages();

        /// <summary>
        /// Navigate back to a previous page
        /// </summary>
        void NavigateBack();

        /// <summary>
        /// Set the action button state
        /// </summary>
        /// <param name="state">ProgressBar buttonstate: (Initial, InProgress, Intermediate, MethodComplete, CancelDisable)</param>
        void SetActionButtonState(MethodPageButtonState state);

        /// <summary>
        /// Loads the Abort or Error Page when a read request or read callback Hard fails
        /// </summary>
        /// <param name="readResponse">Repsonse initialized from the callback</param>
        /// <param name="customErrorMsg">Custom error message supplied to change errorCode</param>
        /// <param name="abortPage">Pass the Name of the abortPage loaded from a WizardProvider</param>
        /// <param name="errorPage">Pass the Name of the errorPage loaded from a WizardProvider</param>
        /// <param name="resultCallback">Callback supplied from a WizardProvider</param>
        void LoadAbortOrErrorPageAfterReadFail(ReadResponse readResponse, string customErrorMsg, string abortPage, string errorPage, LoadNextCallback resultCallback);

        /// <summary>
        /// Loads the Abort or Error Page when a write request or write callback Hard fails
        /// </summary>
        /// <param name="writeResponse">Repsonse initialized from the callback</param>
        /// <param name="customErrorMsg">Custom error message supplied to change errorCode</param>
        /// <param name="abortPage">Pass the Name of the abortPage loaded from a WizardProvider</param>
        /// <param name="errorPage">Pass the Name of the errorPage loaded from a WizardProvider</param>
        /// <param name="resultCallback">Callback supplied from a WizardProvider</param>
        void LoadAbortOrErrorPageAfterWriteFail(WriteResponse writeResponse, string customErrorMsg, string abortPage, string errorPage, LoadNextCallback resultCallback);

        /// <summary>
        /// Loads the Error Page when a request is made and  error returns from callback
        /// </summary>
        /// <param name="errorMsg">Error Message supplied by the calling class</param>
        /// <param name="errorPage">Name of the Error page being loaded from the connectTransact Wizard Provider</param>
        /// <param name="resultCallback">Callback to show methodpage</param>
        void LoadErrorPage(string errorMsg, string errorPage, LoadNextCallback resultCallback);

        /// <summary>
        /// Property to determine if the widget is in browse or not.
        /// </summary>
        bool IsWidgetEnabled { set; }

        /// <summary>
        /// Add an abort method
        /// </summary>
        /// <param name="methodName">Method Name to Abort with</param>
        /// <param name="hasGUI">Has own GUI tool to confirm Abort method Process</param>
        void AddAbortMethod(string methodName, bool hasGUI);
        /// <summary>
        /// Remove an abort method
        /// </summary>
        /// <param name="methodName">Name to remove from list</param>
        void RemoveAbortMethod(string methodName);
        
        /// <summary>
        /// Retrieve the list of Abort methods.
        /// </summary>
        /// <returns>List of Abort methods and if has GUI Tool.</returns>
        Dictionary<string, bool> GetAbortMethodList();

        /// <summary>
        /// Wizard handles the abort methods by passing a callback to the
        /// wizard provider to handle the abort methods.
        /// </summary>
        /// <param name="methodCallback">Callback to handle the abort methods.</param>
        void ProcessAbortMethods(AbortMethodCallback methodCallback);

        /// <summary>
        /// Wizard handles an abort method by passing a callback to the
        /// wizard provider to handle the abort method.
        /// </summary>
        /// <param name="methodName">MethodName to be aborted.</param>
        /// <param name="hasGUI">True if has own GUI or False.</param>
        /// <param name="methodCallback">Callback from the wizard provider to abort method.</param>
        void ProcessAbortMethod(string methodName, bool hasGUI, AbortMethodCallback methodCallback);
    }
}
