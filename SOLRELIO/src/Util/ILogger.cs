using System;

namespace SOLRELIO.Util
{
    public interface ILogger
    {
        /// <summary>
        /// Adds debug message to the log queue.
        /// </summary>
        /// <param name="message">debug message</param>
        /// <param name="type">log type of the message</param>
        void Debug(string message, LogType type = LogType.Application);

        /// <summary>
        /// Adds info message to the log queue.
        /// </summary>
        /// <param name="message">info message</param>
        /// <param name="type">log type of the message</param>
        void Info(string message, LogType type = LogType.Application);

        /// <summary>
        /// Adds warning message to the log queue.
        /// </summary>
        /// <param name="message">warning message</param>
        /// <param name="type">log type of the message</param>
        void Warning(string message, LogType type = LogType.Application);

        /// <summary>
        /// Adds error message to the log queue.
        /// </summary>
        /// <param name="message">error message</param>
        /// <param name="type">log type of the message</param>
        void Error(string message, LogType type = LogType.Application);

        /// <summary>
        /// Adds fatal message to the log queue.
        /// </summary>
        /// <param name="message">fatal message</param>
        /// <param name="type">log type of the message</param>
        void Fatal(string message, LogType type = LogType.Application);

        void Exception(string message, Exception ex, LogType type = LogType.Application);

        /// <summary>
        /// Writes the block enter message to the log and adds a quick indentation for it.
        /// </summary>
        /// <param name="message">block enter message.</param>
        /// <param name="type">log type of the message</param>
        void EnterBlockMessage(string message, LogType type = LogType.Application);

        /// <summary>
        /// Writes the block leave message to the log and reverse the indentation for it.
        /// </summary>
        /// <param name="message">block leave message.</param>
        /// <param name="type">log type of the message</param>
        void LeaveBlockMessage(string message, LogType type = LogType.Application);


    }
}
