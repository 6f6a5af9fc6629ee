namespace SOLRELIO.Common
{
    /// <summary>
    /// MessageBoxResult indicates the user's response to the messagebox.
    /// </summary>
    public enum MessageBoxResult
    {
        /// <summary>
        /// Response is Abort.
        /// </summary>
        buttonAbort = 0,

        /// <summary>
        /// Response is Retry.
        /// </summary>
        buttonRetry = 1,

        /// <summary>
        /// Response is Ignore.
        /// </summary>
        buttonIgnore = 2,

        /// <summary>
        /// Response is OK.
        /// </summary>
        buttonOk = 3,

        /// <summary>
        /// Response is Cancel.
        /// </summary>
        buttonCancel = 4,

        /// <summary>
        /// Response is Yes.
        /// </summary>
        buttonYes = 5,

        /// <summary>
        /// Response is No.
        /// </summary>
        buttonNo = 6,

        Yes = buttonYes,

        YES = buttonYes,

        No = buttonNo,

        CANCEL = buttonCancel
    }
}
