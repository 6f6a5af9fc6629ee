namespace SOLRELIO.Common
{
    /// <summary>
    /// MessageButton is an enumeration which specifies which buttons appear on
    /// the MessageBox.
    /// </summary>
    public enum MessageButtons
    {
        /// <summary>
        /// Abort, Retry and Ignore buttons
        /// </summary>
        buttonsAbortRetryIgnore = 0,

        /// <summary>
        /// Ok button
        /// </summary>
        buttonsOk = 1,

        /// <summary>
        /// Ok and Cancel buttons
        /// </summary>
        buttonsOkCancel = 2,

        /// <summary>
        /// Retry and Cancel buttons
        /// </summary>
        buttonsRetryCancel = 3,

        /// <summary>
        /// Yes and No buttons
        /// </summary>
        buttonsYesNo = 4,

        /// <summary>
        /// Yes, No and Cancel buttons
        /// </summary>
        buttonsYesNoCancel = 5,

        OK = buttonsOk,

        Ok = buttonsOk,

        YesNo = buttonsYesNo,

        YesNoCancel = buttonsYesNoCancel,

        YESNOCANCEL = buttonsYesNoCancel
    };
}
