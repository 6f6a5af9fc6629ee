/*
 * Holds per-operation settings for a device request: retry limit and retry count, priority,
 * operation mode, a session ID and a unique ID. Every property except ID can be changed after
 * construction.
 */
using System;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    public class OperationContext
    {
        /// <summary>
        /// Defaults to 3; the setter does no range check, so zero or negative values are stored as
        /// given.
        /// </summary>
        private int _NumberOfRetry = 3;

        public int NumberOfRetry
        {
            get { return _NumberOfRetry; }
            set { _NumberOfRetry = value; }
        }

        private Priorities _priority = Priorities.Medium;

        public SOLRELIO.Core.Priorities Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        
        /// <summary>
        /// A new GUID string is made for each instance and exposed only through the read-only ID
        /// property, so each context carries its own identifier.
        /// </summary>
        private string _ID = System.Guid.NewGuid().ToString();
        
        public string SessionID { get;set;}

        private OperationMode _OperationMode;

        public OperationMode OperationMode
        {
            get { return _OperationMode; }
            set { _OperationMode = value; }
        }

        private int _RetryAttempted;

        public int RetryAttempted
        {
            get { return _RetryAttempted; }
            set { _RetryAttempted = value; }
        }

        public string ID
        {
            get { return _ID; }
        }

        public OperationContext()
        {
            
        }
    }
}
