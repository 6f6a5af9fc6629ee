/*
 * Adapts the ILogger interface to the back-end object. Each call forwards the message to its Log
 * method with a fixed level name, and the LogType argument is ignored. The back-end object must
 * not be null, because no method checks it.
 */
using DPI.DTM;
using SOLRELIO.Util;
using SOLRELIO.Common;
using System;


namespace DTM2000
{
    class DTM2000Logger : ILogger
    {
        private I2000DeviceDTM _DtmBO;
        public DTM2000Logger( I2000DeviceDTM dtmBO )
        {
            _DtmBO = dtmBO;
        }


        public void Debug( string message, LogType type )
        {
            _DtmBO.Log( "Debug", message );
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


        /// <summary>
        /// Exceptions are logged at the "Error" level, with the exception's text added directly
        /// after the message.
        /// </summary>
        public void Exception(string message, Exception ex, LogType type)
        {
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
