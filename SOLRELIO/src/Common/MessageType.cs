namespace SOLRELIO.Common
{
    /// <summary>
    /// MessageType specifies the type of information being displayed.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Exclamation message
        /// </summary>
        messageExclamation = 0,

        /// <summary>
        /// The Message contains informative data.
        /// </summary>
        messageInformation = 1,

        /// <summary>
        /// The Message contains questionable data.
        /// </summary>
        messageQuestion = 2,

        /// <summary>
        /// The Message contains cristical data, requiring user action
        /// </summary>
        messageStop = 3,

        Error = messageStop,

        Critical = messageStop,

        Warning = messageExclamation,

        EXCLAMATION = messageExclamation,

        Information = messageInformation,

        INFO = messageInformation
    };
}
