/*
 * Types used to queue and answer device reads and writes. Prio pairs a request with a priority and
 * a C5 priority-queue handle, so the queued entry can be reached again through that handle.
 * ReadRequest and WriteRequest bundle an operation context, an item collection, a completion
 * callback and a shared DeviceReadWriteAsyncResult. Disposing a request disposes its items and
 * marks that async result completed and cancelled, which releases anyone waiting on its handle.
 * ReadResponse and WriteResponse are read-only holders of an overall status with per-item results
 * and diagnostics.
 */
namespace SOLRELIO.Client
{
    using System;
    using System.Dynamic;
    using System.Threading;
    using C5;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Delegates;
    using SOLRELIO.Core;
    
    public class Prio<D> : IComparable<Prio<D>> where D : class
    {
        /// <summary>
        /// Assigned when this entry is placed in a C5 priority queue. A copy made by + or - starts
        /// with no handle.
        /// </summary>
        private IPriorityQueueHandle<Prio<D>> _Handle;
        public IPriorityQueueHandle<Prio<D>> Handle { 
            get{
                return _Handle;
            }
            set
            { 
                _Handle = value;
            }
        }

        /// <summary>
        /// The wrapped request. It is readonly, so changing the priority means creating a new Prio.
        /// </summary>
        public readonly D data;

        /// <summary>
        /// Public and mutable, unlike data.
        /// </summary>
        public Priorities _Priority;

        /// <summary>
        /// Initializes a new instance of the <see cref="Prio&lt;D&gt;" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="priority">The priority.</param>
        public Prio(D data, Priorities priority)
        {
            this.data = data;
            this._Priority = priority;
        }

        /// <summary>
        /// Compares the specified that.
        /// </summary>
        /// <param name="that">The that.</param>
        /// <returns>Returns the value </returns>
        public int CompareTo(Prio<D> that)
        {
            if (that == null)
                return 4;
            else
                return ((int)this._Priority).CompareTo((int)that._Priority);
        }
        /// <summary>
        /// Equalses the specified that.
        /// </summary>
        /// <param name="that">The that.</param>
        /// <returns>Returns true if the values are equal, otherwise false</returns>
        public bool Equals(Prio<D> that)
        {
            return this._Priority == that._Priority;
        }
        /// <summary>
        /// Operator ():
        /// Implements the operator +.
        /// </summary>
        /// <param name="tp">The TP.</param>
        /// <param name="delta">The delta.</param>
        /// <returns>Returns key during an addition operation</returns>
        public static Prio<D> operator +(Prio<D> tp, int delta)
        {
            // Adds delta to the enum value, which can produce a number with no named Priorities
            // member. The same data object is reused in a new entry.
            return new Prio<D>(tp.data, tp._Priority + delta);
        }
        /// <summary>
        /// Operator ():
        /// Implements the operator -.
        /// </summary>
        /// <param name="tp">The TP.</param>
        /// <param name="delta">The delta.</param>
        /// <returns>Returns key during an substraction</returns>
        public static Prio<D> operator -(Prio<D> tp, int delta)
        {
            // For example, a Prio whose priority value is 2, minus 1, gives a new Prio for the
            // same data with value 1.
            return new Prio<D>(tp.data, tp._Priority - delta);
        }
        
        /// <summary>
        /// Produces a <see cref="T:System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Uses the data's own ToString, followed by the priority in square brackets.
            return string.Format("{0}[{1}]", this.data, this._Priority);
        }
    }

    /// <summary>
    /// Device Request
    /// </summary>
    public class Request : IDisposable
    {
        private OperationContext _Context;
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        /// <remarks>no specific remarks</remarks>
        public OperationContext Context
        {
            get
            {
                return _Context;
            }
            set
            {
                _Context = value;
            }
        }

        private DeviceReadWriteAsyncResult _AsyncResult;
        /// <summary>
        /// Gets or sets the async result.
        /// </summary>
        /// <value>The async result.</value>
        /// <remarks>no specific remarks</remarks>
        public DeviceReadWriteAsyncResult AsyncResult
        {
            get
            {
                return _AsyncResult;
            }
            set
            {
                _AsyncResult = value;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <remarks>no specific remarks</remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> [disposable].</param>
        /// <remarks>no specific remarks</remarks>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable == false)
            {
                return;
            }

            // Setting IsCompleted signals and closes any wait handle already handed out, so
            // waiters return. CancelRequest is then set to true on the same shared object.
            if (_AsyncResult != null)
            {
                _AsyncResult.IsCompleted = true;
                _AsyncResult.CancelRequest = true;
            }
        }
    }

    public class WriteRequest : Request
    {
        private ItemValueCollection _ItemsToWrite;
        /// <summary>
        /// Gets or sets the items to write.
        /// </summary>
        /// <value>The items to write.</value>
        /// <remarks>no specific remarks</remarks>
        public ItemValueCollection ItemsToWrite
        {
            get
            {
                return _ItemsToWrite;
            }
            set
            {
                _ItemsToWrite = value;
            }
        }

        private DeviceWriteCallback _Callback;
        /// <summary>
        /// Gets or sets the callback.
        /// </summary>
        /// <value>The callback.</value>
        /// <remarks>no specific remarks</remarks>
        public DeviceWriteCallback Callback
        {
            get
            {
                return _Callback;
            }
            set 
            {
                _Callback = value;
            }
        }

        /// <summary>
        /// The request keeps the collection passed in and disposes it in Dispose, so the caller
        /// must not use that collection after disposing the request.
        /// </summary>
        public WriteRequest(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWritecallback, DeviceReadWriteAsyncResult asyncResult)
        {
            this.Context = context;
            this.ItemsToWrite = itemsToWrite;
            this.Callback = deviceWritecallback;
            this.AsyncResult = asyncResult;
        }

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> [disposable].</param>
        protected override void Dispose(bool disposable)
        {
            if (disposable == false)
            {
                return;
            }

            // The items are disposed before the base marks the async result completed and
            // cancelled.
            if (_ItemsToWrite != null)
            {
                _ItemsToWrite.Dispose();
                _ItemsToWrite = null;
            }

            base.Dispose(disposable);
        }
    }

    /// <summary>
    /// Read Request
    /// </summary>
    public class ReadRequest : Request
    {
        private ItemCollection _ItemsToRead;
        /// <summary>
        /// Gets or sets the items to read.
        /// </summary>
        /// <value>The items to read.</value>
        /// <remarks>no specific remarks</remarks>
        public ItemCollection ItemsToRead
        {
            get
            {
                return _ItemsToRead;
            }
            set
            {
                _ItemsToRead = value;
            }
        }    

        private DeviceReadCallback _Callback;
        /// <summary>
        /// Gets or sets the callback.
        /// </summary>
        /// <value>The callback.</value>
        /// <remarks>no specific remarks</remarks>
        public DeviceReadCallback Callback
        {
            get
            {
                return _Callback;
            }
            set 
            {
                _Callback = value;
            }
        }

        public ReadRequest(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback, DeviceReadWriteAsyncResult asyncResult)
        {
            this.Context = context;
            this.ItemsToRead = itemsToRead;
            this.Callback = deviceReadcallback;
            this.AsyncResult = asyncResult;
        }

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> [disposable].</param>
        protected override void Dispose(bool disposable)
        {
            if (disposable == false)
            {
                return;
            }

            // This clears the caller's collection. For example, a ReadRequest built on five items
            // leaves that collection with zero items after Dispose.
            if (_ItemsToRead != null)
            {
                _ItemsToRead.Dispose();
                _ItemsToRead = null;
            }

            base.Dispose(disposable);
        }
    }

    /// <summary>
    /// Read Response
    /// </summary>
    public class ReadResponse
    {
        /// <summary>
        /// All three values are set once by the constructor and exposed read-only. The collections
        /// are stored by reference, so changes made through them are shared.
        /// </summary>
        private StatusCode _StatusCode;
        private SOLRELIO.Data.ItemValueResultCollection _ValueResultCollection;
        private DiagnosticInfoCollection _DiagnosticInfoColleciton;

        public StatusCode Status
        {
            get
            {
                return _StatusCode;
            }
        }

        public ItemValueResultCollection ResultCollection
        {
            get
            {
                return _ValueResultCollection;
            }
        }

        public DiagnosticInfoCollection DiagnosticInfoColleciton
        {
            get
            {
                return _DiagnosticInfoColleciton;
            }
        }

        public ReadResponse(StatusCode statusCode, ItemValueResultCollection valueResultCollection, DiagnosticInfoCollection diagnosticInfoColleciton)
        {
            this._StatusCode = statusCode;
            this._ValueResultCollection = valueResultCollection;
            this._DiagnosticInfoColleciton = diagnosticInfoColleciton;
        }
    }

    /// <summary>
    /// Write response
    /// </summary>
    public class WriteResponse
    {
        /// <summary>
        /// As with ReadResponse, the status and both collections are fixed at construction, and the
        /// collections are held by reference.
        /// </summary>
        private StatusCode _StatusCode;
        private ItemResultCollection _ResultCollection;
        private DiagnosticInfoCollection _DiagnosticInfoColleciton;

        public StatusCode Status
        {
            get
            {
                return _StatusCode;
            }
        }

        public ItemResultCollection ResultCollection
        {
            get
            {
                return _ResultCollection;
            }
        }

        public DiagnosticInfoCollection DiagnosticInfoColleciton
        {
            get
            {
                return _DiagnosticInfoColleciton;
            }
        }

        public WriteResponse(StatusCode statusCode, ItemResultCollection results, DiagnosticInfoCollection diagnosticInfoColleciton)
        {
            this._StatusCode = statusCode;
            this._ResultCollection = results;
            this._DiagnosticInfoColleciton = diagnosticInfoColleciton;
        }
    }

    /// <summary>
    /// Device operations async result
    /// </summary>
    public class DeviceReadWriteAsyncResult : IAsyncResult, IDisposable
    {
        /// <summary>
        /// Created lazily by AsyncWaitHandle; closed and dropped each time IsCompleted is set.
        /// </summary>
        private ManualResetEvent _ManualResetEvent;
        private bool _CompletedSynchronously;
        private bool _CompletionStatus;

        /// <summary>
        /// Gets or sets a value indicating whether [cancel request].
        /// </summary>
        /// <value><c>true</c> if [cancel request]; otherwise, <c>false</c>.</value>
        /// <remarks>no specific remarks</remarks>
        public bool CancelRequest { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReadWriteAsyncResult"/> class.
        /// </summary>
        public DeviceReadWriteAsyncResult()
        {
            // Starts false; Request.Dispose sets it to true.
            CancelRequest = false;
        }

        #region IAsyncResult implementation

        /// <summary>
        /// Gets the async state.
        /// </summary>
        /// <value>The async state.</value>
        /// <remarks>no specific remarks</remarks>
        public object AsyncState
        {
            get
            {
                // Always returns a boxed true, never caller-supplied state.
                return true;
            }
        }

        /// <summary>
        /// Gets the async wait handle.
        /// </summary>
        /// <value>The async wait handle.</value>
        /// <remarks>no specific remarks</remarks>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (_ManualResetEvent != null)
                {
                    if (!this.IsCompleted)
                        _ManualResetEvent.Reset();
                    return this._ManualResetEvent;
                }

                // A new event starts signaled if the operation is already complete, so a wait on
                // it returns at once.
                _ManualResetEvent = new ManualResetEvent(this.IsCompleted);
                return _ManualResetEvent;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [completed synchronously].
        /// </summary>
        /// <value><c>true</c> if [completed synchronously]; otherwise, <c>false</c>.</value>
        /// <remarks>no specific remarks</remarks>
        public bool CompletedSynchronously
        {
            get
            {
                return _CompletedSynchronously;
            }

            set
            {
                _CompletedSynchronously = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indiacting whether the task is completed.
        /// </summary>
        /// <value><c>true</c> if task is completed; otherwise <c>false</c>.</value>
        public bool IsCompleted
        {
            get 
            {
                return _CompletionStatus; 
            }
            set
            {
                // Any assignment, even false, signals, closes and drops the current event. The
                // next read of AsyncWaitHandle then creates a new event from the new value.
                _CompletionStatus = value;

                if (this._ManualResetEvent != null)
                {
                    _ManualResetEvent.Set();
                    _ManualResetEvent.Close();
                    _ManualResetEvent = null;
                }
            }
        }
        #endregion

        #region IDisposable Members 

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <remarks>no specific remarks</remarks>
        public void Dispose()
        {
            // Closes and drops any wait handle that was handed out.
            if (this._ManualResetEvent != null)
            {
                _ManualResetEvent.Close();
                _ManualResetEvent = null;
            }
        }

        #endregion

    }
}
