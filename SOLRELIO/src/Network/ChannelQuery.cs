namespace SOLRELIO.Network
{
    using System;
    using SOLRELIO.Common;

    /// <summary>
    /// Represents a channel query
    /// </summary>
    public class ChannelQuery : IChannelQuery
    {
        /// <summary>
        /// Holds the content of the query
        /// </summary>
        private object _Data;

        /// <summary>
        /// Gets or sets the content of the query
        /// </summary>
        public object Data
        {
            get { return this._Data; }
            set { this._Data = value; }
        }

        /// <summary>
        /// Holds the async result
        /// </summary>
        private IAsyncResult _AsyncResult;

        /// <summary>
        /// Gets or sets the async result
        /// </summary>
        public IAsyncResult AsyncResult
        {
            get { return this._AsyncResult; }
            set { this._AsyncResult = value; }
        }

        /// <summary>
        /// Holds the operation context
        /// </summary>
        private OperationContext _Context;

        /// <summary>
        /// Gets or sets the operation context
        /// </summary>
        public OperationContext Context
        {
            get { return this._Context; }
            set { this._Context = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether
        /// it is a write request.
        /// </summary>
        public bool IsWriteRequest
        {
            get;
            set;
        }
    }
}
