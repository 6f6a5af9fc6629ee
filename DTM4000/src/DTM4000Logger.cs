/*
 * Sends every log call to the DTM's Log method with a level tag (Debug, Info, Warning, Error,
 * Fatal, EnterBlock or LeaveBlock), so messages end up in the host's log; the LogType argument is
 * not passed on.
 */
using SOLRELIO.Util;
using System;

namespace DTM4000
{
    public class DTM4000Logger : ILogger
    {
        private I4000DeviceDTM _DtmBO;

        public DTM4000Logger(I4000DeviceDTM dtmBO)
        {
            _DtmBO = dtmBO;
        }

        public void Debug(string message, LogType type)
        {
            _DtmBO.Log("Debug", message);
        }

        public void Info(string message, LogType type)
        {
            _DtmBO.Log("Info", message);
        }

        public void Warning(string message, LogType type)
        {
            _DtmBO.Log("Warning", message);
        }

        public void Error(string message, LogType type)
        {
            _DtmBO.Log("Error", message);
        }

        public void Fatal(string message, LogType type)
        {
            _DtmBO.Log("Fatal", message);
        }

        public void Exception(string message, Exception ex, LogType type)
        {
           // Exceptions go out at the Error level, with the exception's text, stack trace
           // included, appended straight after the message.
           _DtmBO.Log("Error", message + ex);
        }

        public void EnterBlockMessage(string message, LogType type)
        {
            _DtmBO.Log("EnterBlock", message);
        }

        public void LeaveBlockMessage(string message, LogType type)
        {
            _DtmBO.Log("LeaveBlock", message);
        }
    }
}
