namespace SOLRELIO.Common
{
    /// <summary>
    /// MessageDefault specifies the default command button within a MessageBox.
    /// </summary>
    public enum MessageDefault
    {
        /// <summary>
        /// Abort is the default command button.
        /// </summary>
        buttonAbort = 0,

        /// <summary>
        /// Retry is the default command button.
        /// </summary>
        buttonRetry = 1,

        /// <summary>
        /// Ignore is the default command button.
        /// </summary>
        buttonIgnore = 2,

        /// <summary>
        /// Ok is the default command button.
        /// </summary>
        buttonOk = 3,

        /// <summary>
        /// Cancel is the default command button.
        /// </summary>
        buttonCancel = 4,

        /// <summary>
        /// Yes is the default command button.
        /// </summary>
        buttonYes = 5,

        /// <summary>
        /// No is the default command button.
        /// </summary>
        buttonNo = 6,

        One = 7,

        Second = 8,

        Third = 9,

        Button1 = One,

        YES = buttonYes,

        CANCEL = buttonCancel
    };
}
