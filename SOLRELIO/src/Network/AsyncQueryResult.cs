/*
 * IAsyncResult holder for a channel query. The completion flag, the synchronous-completion flag
 * and the response are plain settable state; the response starts as a new ChannelResponse and the
 * retry count starts at 1. AsyncWaitHandle returns null and AsyncState returns true, so completion
 * can only be seen by reading IsCompleted.
 */
using System;
using System.Threading;

using SOLRELIO.Client;

namespace SOLRELIO.Network
{
    public class AsyncQueryResult : IAsyncResult, IDisposable
    {
        private bool _CompletionStatus = false;
        private IChannelResponse _Response = new ChannelResponse();
        private bool _CompletedSynchronously = false;
        /// <summary>
        /// Starts at 1, and nothing in this class changes it; any counting is done by code that
        /// sets RetryCount.
        /// </summary>
        private int _RetryCount = 1;

        public IChannelResponse Response { get { return _Response; } set { _Response = value; } }

        /// <summary>
        /// IAsyncResult IsCompleted
        /// </summary>
        public bool IsCompleted { get { return _CompletionStatus; } set { _CompletionStatus = value; } }

        /// <summary>
        /// IAsyncResult AsynchWaitHandle
        /// </summary>
        public System.Threading.WaitHandle AsyncWaitHandle { get { return null; } }

        /// <summary>
        /// IAsyncResult AsyncState
        /// </summary>
        public Object AsyncState { get { return true; } }

        /// <summary>
        /// IAsyncResult CompletedSynchronously
        /// </summary>
        public bool CompletedSynchronously { get { return _CompletedSynchronously; } set { _CompletedSynchronously = value; } }
        /// <summary>
        /// get set Retry Count
        /// </summary>
        public int RetryCount { get { return _RetryCount; } set { _RetryCount = value; } }


        
        /// <summary>
        /// Releases nothing; the Response object is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
