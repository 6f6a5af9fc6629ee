/*
 * Queues read and write requests by priority, serves them on a background worker thread, and keeps
 * a per-parameter value cache that is driven by variable definitions from the device
 * configuration. ReadAsync and WriteAsync wrap the items in a request, push it onto a lock-guarded
 * interval heap and return an async-result object. The worker loop repeatedly takes the first
 * request in Prio order, runs the abstract Read or the Write overload, and calls the request's
 * callback, sending a Bad default response when the request was cancelled. Cancellation either
 * flags the async result or removes queued entries by their heap handle and calls their callbacks
 * at once. Initialize must run before the cache and upload/download helpers can find variable
 * definitions.
 */
#region Directives
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Cache;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using C5;
using SOLRELIO.UI;
using SOLRELIO.Configuration;
using System.Diagnostics;
using Microsoft.Practices.Unity;
#endregion

namespace SOLRELIO.Network
{
    public abstract partial class DataSource : IDataSource, IDisposable
    {
        #region Private & Protected Members

        protected int _CommunicationStatus;
        /// <summary>
        /// Stop flag shared between callers and the worker thread; AsyncReadWrite checks it before
        /// each pass and exits its loop once it is true.
        /// </summary>
        protected bool _Isstopped = false;
        protected ILogger _Log;
        protected CachedParameterCollection _CacheMap;
        protected IDPIContainer _Container;
        protected ITypeLoader _TypeLoader;
        protected IDPIPackage _Package;
        /// <summary>
        /// Every read or change of _RequestQueue in this class goes through a lock on this object,
        /// because callers enqueue and cancel from their own threads while the worker dequeues.
        /// </summary>
        protected object _RequestQueueLock;
        /// <summary>
        /// Min-first interval heap; entries carry their own heap handle so that queued requests can
        /// later be removed from the middle of the heap, not only taken from the front.
        /// </summary>
        protected IPriorityQueue<Prio<Request>> _RequestQueue;
        /// <summary>
        /// Stays null until Initialize resolves it; until then GetVariableDefinition returns null,
        /// so every item counts as non-cacheable and is read from the device.
        /// </summary>
        protected FDADeviceConfiguration _FDAConfiguration;
        protected DataSourceDefinition _DataSourceDefinition;
        protected bool _IsSameHost;

        public bool IsSameHost
        {
            get { return _IsSameHost; }
            set { _IsSameHost = value; }
        }
        #endregion

        #region Abstract Members

        public abstract StatusCode Read(OperationContext context,
                             ItemCollection itemsToRead,
                         out  ItemValueResultCollection values,
                         out DiagnosticInfoCollection diagnosticInfoCollection);

        #endregion

        #region Constructor
        /// <summary>
        /// Start launches the worker thread inside the constructor, so the lock and queue are
        /// created first; the logger and cache map are assigned after the thread is already
        /// running.
        /// </summary>
        public DataSource(IDPIContainer container, ILogger logger)
        {
            _Container = container;
            _RequestQueueLock = new object();
            _RequestQueue = new IntervalHeap<Prio<Request>>();
            Start();
            _Log = logger;
            _CacheMap = new CachedParameterCollection();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the abstract Read synchronously on the worker thread, then checks the cancel flag
        /// again, because it may have been set while the read was in progress. In that case the
        /// callback gets the Bad default response instead of the real results. A null request or
        /// null item collection is only logged, and no callback is made.
        /// </summary>
        protected void ExecuteRequest(ReadRequest readRequest)
        {
            ItemValueResultCollection coll = null;
            DiagnosticInfoCollection info = null;
            // Starts as Bad but is always overwritten by Read's return value once the null checks
            // pass.
            SOLRELIO.Common.StatusCode code = SOLRELIO.Common.StatusCode.Bad;
            if (readRequest == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Read) : Failed to execute request, readRequest is null", LogType.Application);
                return;
            }
            if (readRequest.ItemsToRead == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Read) : Failed to execute request, itemsToRead Collection is empty", LogType.Application);
                return;
            }
            code = Read(readRequest.Context, readRequest.ItemsToRead, out coll, out info);
            ReadResponse response = null;
            if (!readRequest.AsyncResult.CancelRequest)
            {
                response = new ReadResponse(code, coll, info);
                readRequest.Callback(response);
            }
            else
            {
                response = GetDefaultReadResponse();
                readRequest.Callback(response);
            }
        }

        /// <summary>
        /// Write counterpart of the read ExecuteRequest: it runs the collection-based Write,
        /// re-checks cancellation afterwards and calls the callback with either the real or the Bad
        /// default response. Null input is logged and no callback is made.
        /// </summary>
        protected void ExecuteRequest(WriteRequest writeRequest)
        {
            ItemResultCollection coll = null;
            DiagnosticInfoCollection info = null;
            SOLRELIO.Common.StatusCode code = SOLRELIO.Common.StatusCode.Good;
            if (writeRequest == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Write) : Failed to execute request, writeRequest is null", LogType.Application);
                return;
            }
            if (writeRequest.ItemsToWrite == null)
            {
                _Log.Error("DataSource :: ExecuteRequest(Write) : Failed to execute request, ItemsToWrite Collection is empty", LogType.Application);
                return;
            }
            code = Write(writeRequest.Context, writeRequest.ItemsToWrite, out coll, out info);
            WriteResponse response = null;
            if (!writeRequest.AsyncResult.CancelRequest)
            {
                response = new WriteResponse(code, coll, info);
                writeRequest.Callback(response);
            }
            else
            {
                response = GetDefaultWriteResponse();
                writeRequest.Callback(response);
            }
        }

        #endregion

        #region IDataSource Implementation

        /// <summary>
        /// Adapts the array-based Write overload to collections. It passes pre-sized arrays with
        /// one slot per item, then copies every slot into the out collections, including slots left
        /// null. For 3 items, both arrays have length 3 and both collections get 3 entries. A null
        /// itemsToWrite returns Bad with both out collections empty.
        /// </summary>
        public virtual StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode status = StatusCode.Good;
                                    
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            resultCollection = new ItemResultCollection();
            
            //create an array
            if (itemsToWrite == null)
            {
                _Log.Error("DataSource :: Write : Failed to write items, itemsToWrite Collection is empty", LogType.Application);
                return StatusCode.Bad;
            }
            ItemResult[] results =  new ItemResult[itemsToWrite.Count];
            DiagnosticInfo[] infos =  new DiagnosticInfo[itemsToWrite.Count];

            //call the write operation
            status = Write(context, itemsToWrite, ref results,ref infos);

            //fill in the collection
            foreach (ItemResult result in results)
                resultCollection.Add(result);

            foreach (DiagnosticInfo info in infos)
                diagnosticInfoCollection.Add(info);

            return status;
        }

        /// <summary>
        /// Stores the definition and resolves the type loader, package and device configuration
        /// from the container; the cache and upload/download methods depend on the configuration
        /// resolved here.
        /// </summary>
        public virtual void Initialize(DataSourceDefinition definition)
        {
            _DataSourceDefinition = definition;
            _TypeLoader = _Container.Resolve<ITypeLoader>();
            _Package = _Container.Resolve<IDPIPackage>();
            _FDAConfiguration = _Container.Resolve<FDADeviceConfiguration>();
            
        }

        /// <summary>
        /// Clears the stop flag and starts a new worker thread with a GUID-based name, so each call
        /// starts one more thread reading from the same queue.
        /// </summary>
        public void Start()
        {
            _Isstopped = false;
            Thread thread = new Thread(new ThreadStart(AsyncReadWrite)) { Name = "ReadWriteThread:" +Guid.NewGuid().ToString()};
            thread.Start();
        }

        /// <summary>
        /// Sets the stop flag so the worker leaves its loop after the current pass, then removes
        /// every queued request, which calls each removed request's callback with a Bad default
        /// response.
        /// </summary>
        public void Stop()
        {
            _Isstopped = true;
            ClearRequestQueue();
        }

        #endregion

        #region RequestQueueOperations

        /// <summary>
        /// Takes the first entry in heap order under the queue lock, or returns null when the queue
        /// is empty, so the worker never blocks waiting for work.
        /// </summary>
        private Prio<Request> GetNextRequest()
        {
            Prio<Request> queueItem = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null && _RequestQueue.Count > 0)
                {
                    queueItem = _RequestQueue.DeleteMin();
                }       
            }
            return queueItem;
        }
        
        /// <summary>
        /// Worker loop. Each pass sleeps 5 ms and then handles at most one request, so it serves no
        /// more than about 200 requests per second, and fewer when Read or Write takes time.
        /// </summary>
        private void AsyncReadWrite()
        {
            while (!_Isstopped)
            {
                Thread.Sleep(5);
                Prio<Request> queueItem = GetNextRequest();
                if (queueItem != null)
                {
                    Request request = queueItem.data;
                    try
                    {
                    // A request without an async result is dequeued but neither executed nor
                    // answered.
                    if (request != null && request.AsyncResult != null)
                    {
                        // Cancelled before execution: the request is marked completed and answered
                        // with the Bad default response without touching the device.
                        if (request.AsyncResult.CancelRequest)
                        {
                            request.AsyncResult.IsCompleted = true;
                            if (request is ReadRequest)
                            {
                                ReadRequest readRequest = request as ReadRequest;
                                ReadResponse response = GetDefaultReadResponse();
                                readRequest.Callback(response);
                            }
                            else if (request is WriteRequest)
                            {
                                WriteRequest writeRequest = request as WriteRequest;
                                WriteResponse response = GetDefaultWriteResponse();
                                writeRequest.Callback(response);
                            }
                        }
                        else
                        {
                            // Not cancelled: the matching ExecuteRequest overload runs the device
                            // operation and calls the callback.
                            if (request is ReadRequest)
                            {
                                ReadRequest readRequest = request as ReadRequest;
                                ExecuteRequest(readRequest);

                            }
                            else if (request is WriteRequest)
                            {
                                WriteRequest writeRequest = request as WriteRequest;
                                ExecuteRequest(writeRequest);
                            }

                            // IsCompleted is set only after ExecuteRequest returns, so code inside
                            // the callback still sees the request as not completed.
                            if (request != null && request.AsyncResult != null)
                            {
                                request.AsyncResult.IsCompleted = true;
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // An exception from Read, Write or a callback is logged and the request is
                        // marked completed; the loop goes on with the next request instead of
                        // ending the worker thread.
                        _Log.Exception("DataSource :: AsyncReadWrite: Exception has occured", ex, LogType.Application);
                        if (request != null && request.AsyncResult != null)
                            request.AsyncResult.IsCompleted = true;
                    }



                }
            }
        }

        /// <summary>
        /// Only sets the stop flag; unlike Stop, it leaves queued requests in the heap with their
        /// callbacks uncalled.
        /// </summary>
        public virtual void Disconnect()
        {
            _Isstopped = true;
        }

        /// <summary>
        /// Adds under the lock. The C5 Add fills in the handle through the ref argument, and the
        /// handle is stored on the entry only when Add reports success; the returned handle is what
        /// ReadAsync and WriteAsync test to decide whether the request was queued.
        /// </summary>
        private IPriorityQueueHandle<Prio<Request>> AddRequest(Prio<Request> queueItem)
        {
            IPriorityQueueHandle<Prio<Request>> handle = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Add(ref handle, queueItem))
                    queueItem.Handle = handle;
            }
            return handle;
        }

        /// <summary>
        /// A null or empty collection returns an already completed, synchronously completed result,
        /// and the callback is never called. Otherwise the request is queued with the context's
        /// priority and the returned result is the same object that the worker and cancellation
        /// code later update.
        /// </summary>
        public virtual System.IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback)
        {
            DeviceReadWriteAsyncResult result = new DeviceReadWriteAsyncResult();
            if (itemsToRead == null || itemsToRead.Count() <= 0)
            {
                result.IsCompleted = true;
                result.CompletedSynchronously = true;
                return result;
            }

            ReadRequest readRequest = new ReadRequest(context,
                                                      itemsToRead,
                                                      deviceReadcallback,
                                                      result);
            IPriorityQueueHandle<Prio<Request>> handle = null;
            Prio<Request> queueItem = new Prio<Request>(readRequest, readRequest.Context.Priority);
            handle = AddRequest(queueItem);
            
            // A null handle means the request was not queued, so the callback is answered right
            // away with the Bad default response.
            if (handle == null)
            {
                ReadResponse response = GetDefaultReadResponse();
                deviceReadcallback(response);
            }
            return result;
        }

        /// <summary>
        /// Bad status with no values and no diagnostics; used for cancelled, removed or unqueued
        /// reads.
        /// </summary>
        private ReadResponse GetDefaultReadResponse()
        {
            return new ReadResponse(StatusCode.Bad, null, null);
        }

        #region Contextless Methods
        /// <summary>
        /// Single-item read built on the collection-based abstract Read. It wraps the item in a
        /// one-element collection and returns the first value and the first diagnostic, or null for
        /// either when the returned collection is null or empty. A null item or context returns Bad
        /// before any device call.
        /// </summary>
        public virtual StatusCode Read(OperationContext context,
                            Item itemToRead,
                        out ItemValueResult resultValue,
                        out DiagnosticInfo diagnosticInfo)
        {

            StatusCode code = StatusCode.Bad;
            resultValue = null;
            diagnosticInfo = null;
            if (itemToRead == null)
            {
                _Log.Error("DataSource::Read: Couldn't get any items to Read, itemsToRead Pointer is NULL, Returning Bad StatusCode", LogType.Application);
                return code;
            }
            if (context == null)
            {
                _Log.Error("DataSource::Read: context Pointer is NULL, Returning Bad StatusCode", LogType.Application);
                return code;
            }
            ItemValueResultCollection coll = null;
            DiagnosticInfoCollection info = null;

            ItemCollection collection = new ItemCollection();
            collection.Add(itemToRead);
                
              code = Read(context, collection, out coll, out info);
               if(coll != null)
                   resultValue =    (from coll1 in coll                            
                                   select coll1).FirstOrDefault();
               else
                   _Log.Error("DataSource::Read: Failed to intialize resultCollection, resultCollection Pointer is NULL", LogType.Application);

              if (info != null)
                  diagnosticInfo = (from info1 in info
                                    select info1).FirstOrDefault();
              else
                  _Log.Error("DataSource::Read: Failed to intialize diagnosticCollection, diagnosticCollection Pointer is NULL", LogType.Application);
            
            return code;
        }

        /// <summary>
        /// A null item still produces a one-element collection, so the request is queued rather
        /// than completing synchronously as an empty collection would.
        /// </summary>
        public virtual System.IAsyncResult ReadAsync(OperationContext context, Item itemToRead, DeviceReadCallback deviceReadcallback)
        {
            ItemCollection collection = new ItemCollection();
            collection.Add(itemToRead);
            return ReadAsync(context, collection, deviceReadcallback);
        }

        /// <summary>
        /// Single-item write. It passes null arrays by reference to the array-based Write overload
        /// and takes the first element of whatever it leaves there; if an array comes back null,
        /// the matching out value stays null and an error is logged. A null context or item returns
        /// Bad before any write.
        /// </summary>
        public virtual StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode code = StatusCode.Bad;
            result = null;
            diagnosticInfo = null;
            if (context == null)
            {
                _Log.Error("DataSource::Write: context Pointer is NULL,Returning Bad StatusCode", LogType.Application);
                return code;
            }

            if (itemToWrite == null)
            {
                _Log.Error("DataSource::Write: Couldn't get any items to Write, itemToWrite Pointer is NULL, Returning Bad StatusCode", LogType.Application);
                return code;
            }
            ItemValueCollection collection = new ItemValueCollection();
            collection.Add(itemToWrite);
            ItemResult[] results = null;
            DiagnosticInfo[] infos = null;
            code = Write(context, collection, ref results, ref infos);
            if (results != null)
                result = (from result1 in results
                          select result1).FirstOrDefault();
            else
                _Log.Error("DataSource::Write: Failed to intialize resultCollection, resultCollection Pointer is NULL", LogType.Application);

            if (infos != null)
                diagnosticInfo = (from info in infos
                                  select info).FirstOrDefault();
            else
                _Log.Error("DataSource::Write: Failed to intialize diagnosticCollection, diagnosticCollection Pointer is NULL", LogType.Application);
            
            return code;
        }
        #endregion

        #region Write Operations

        /// <summary>
        /// Same queuing flow as the collection ReadAsync. A null or empty collection completes
        /// synchronously with no callback, but when the request cannot be queued the callback
        /// receives null here rather than a default response.
        /// </summary>
        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceWritecallback)
        {
            DeviceReadWriteAsyncResult result = new DeviceReadWriteAsyncResult();
            if (itemsToWrite == null || itemsToWrite.Count <= 0)
            {
                result.IsCompleted = true;
                result.CompletedSynchronously = true;
                return result;
            }

            WriteRequest writeRequest = new WriteRequest(context,
                                                      itemsToWrite,
                                                      deviceWritecallback,
                                                      result);
            IPriorityQueueHandle<Prio<Request>> handle = null;
            Prio<Request> queueItem = new Prio<Request>(writeRequest, writeRequest.Context.Priority);
            handle = AddRequest(queueItem);
            if (handle == null)
            {
                deviceWritecallback(null);
            }
            return result;
        }

        /// <summary>
        /// Wraps a single value in a one-element collection; as with ReadAsync, a null value still
        /// gets queued as one entry.
        /// </summary>
        public System.IAsyncResult WriteAsync(OperationContext context, ItemValue itemToWrite, DeviceWriteCallback deviceReadcallback)
        {
            ItemValueCollection collection = new ItemValueCollection();
            collection.Add(itemToWrite);
            return WriteAsync(context, collection, deviceReadcallback);
        }

        /// <summary>
        /// Bad status with no results and no diagnostics; used for cancelled and removed writes.
        /// </summary>
        private WriteResponse GetDefaultWriteResponse()
        {
            return new WriteResponse(StatusCode.Bad, null, null);
        }
        #endregion
        #endregion

         #region Cancel Requests

        /// <summary>
        /// Only sets the cancel flag; the request stays queued until the worker takes it and
        /// answers with the default response. If the request is already running, ExecuteRequest's
        /// check after the device call replaces the real response with the default one. Results of
        /// any other IAsyncResult type are ignored.
        /// </summary>
        public void CancelRequest(IAsyncResult result)
        {
            DeviceReadWriteAsyncResult readWriteResult = result as DeviceReadWriteAsyncResult;
            if (readWriteResult != null)
                readWriteResult.CancelRequest = true;
        }
       
        /// <summary>
        /// Takes a snapshot under the lock of the queued requests whose context session ID matches,
        /// so the caller can delete entries without enumerating the heap while it changes. It
        /// returns null only when the queue itself is null.
        /// </summary>
        private List<Prio<Request>> GetRequests(string sessionID)
        {
            List<Prio<Request>> requests = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null)
                    requests = _RequestQueue.Where(R => R.data.Context.SessionID == sessionID).ToList();
            }
            return requests;
        }
        /// <summary>
        /// Snapshot of every queued request, taken under the lock; used by ClearRequestQueue.
        /// </summary>
        private List<Prio<Request>> GetRequests()
        {
            List<Prio<Request>> requests = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue != null)
                    requests = _RequestQueue.ToList();
            }
            return requests;
        }

        /// <summary>
        /// Removes one queued entry by its handle. Find is checked first, so a handle whose entry
        /// the worker has already dequeued is ignored instead of failing. A removed request is
        /// marked completed and cancelled, and its callback gets the Bad default response while the
        /// queue lock is still held, so other threads' enqueue and dequeue calls wait until that
        /// callback returns.
        /// </summary>
        private void DeleteRequest(IPriorityQueueHandle<Prio<Request>> handle)
        {
            lock (_RequestQueueLock)
            {
                try
                {
                    if (_RequestQueue != null && handle != null)
                    {
                        Prio<Request> request = null;
                        bool found = _RequestQueue.Find(handle, out request);
                        if (!found)
                            return;

                        _RequestQueue.Delete(handle);
                        if (request != null &&
                            request.data != null &&
                            request.data.AsyncResult != null)
                        {
                            DeviceReadWriteAsyncResult result = request.data.AsyncResult;
                            if (result != null)
                            {
                                result.IsCompleted = true;
                                result.CancelRequest = true;
                                if (request.data is ReadRequest)
                                    ((ReadRequest)request.data).Callback(GetDefaultReadResponse());
                                else if (request.data is WriteRequest)
                                    ((WriteRequest)request.data).Callback(GetDefaultWriteResponse());
                            }
                        }
                        request = null;
                    }
                }
                catch (Exception ex)
                {
                    _Log.Exception("DataSource :: DeleteRequest: Exception has occured", ex, LogType.Application);
                }
            }
            
        }

        /// <summary>
        /// By default only read requests are removed; write requests stay queued and still run
        /// unless ignoreWriteRequests is false. Example: a session with two queued reads and one
        /// queued write under the default gives two Bad read callbacks, and the write proceeds.
        /// Requests already taken by the worker are not affected.
        /// </summary>
        public virtual void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            List<Prio<Request>> requestList = GetRequests(sessionID) ;
            if (requestList != null)
            {
                foreach (var request in requestList)
                {
                    if (request != null && request.data != null)
                    {
                        if (!(request.data is WriteRequest) ||
                            !ignoreWriteRequests)
                            DeleteRequest(request.Handle);
                    }
                }
            }
        }

        #endregion
        #region IDisposable Implementation


        /// <summary>
        /// Standard dispose pattern: managed cleanup runs through Dispose(true), and finalization
        /// is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the worker loop, removes queued requests with their default callbacks, then
        /// disposes and drops the cache map; afterwards the cache getters treat every parameter as
        /// absent.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disconnect();
                ClearRequestQueue();
                
                if (_CacheMap != null)
                {
                    _CacheMap.Dispose();
                    _CacheMap.Clear();
                    _CacheMap = null;
                }
            }
        }

        /// <summary>
        /// Deletes from a snapshot rather than from the live heap, and each deletion takes the lock
        /// on its own; entries without a stored handle are skipped and stay in the heap.
        /// </summary>
        private void ClearRequestQueue()
        {
            List<Prio<Request>> requestList = GetRequests();
            if (requestList == null)
                return;

            foreach (var request in requestList)
            {
                if (request != null && 
                    request.Handle != null)
                {
                    DeleteRequest(request.Handle);
                }
            }
            requestList.Clear();

        }


        #endregion
        #region Cache Related Methods

       

        /// <summary>
        /// Looks up the configuration element with this name in the "variableSection" section. It
        /// returns null, with an error log, when the configuration is not yet resolved, the section
        /// is missing, or the element is missing or not a VariableDefinition.
        /// </summary>
        protected VariableDefinition GetVariableDefinition(string name)
        {
            Guard.StringNotNullOrEmpty(name, "name");
            
            if (_FDAConfiguration == null)
            {
                _Log.Error("DeviceBase :: GetVariableDefinition : Failed to get variable definition, FDADeviceConfiguration is null", LogType.Application);
                return null;
            }
            Section parameters = _FDAConfiguration.GetSection("variableSection");
            if (parameters == null)
            {
                _Log.Error(String.Format("DeviceBase :: GetVariableDefinition : Failed to get variable definition for variable {0}, dataItemSection is null or not in xml", name), LogType.Application);
                return null;
            }
            IConfigurationElement element = parameters.GetElement(name);
            if (element == null || !(element is VariableDefinition))
            {
                _Log.Error(String.Format("DeviceBase :: GetVariableDefinition : Failed to get variable definition for variable {0}, failed to create Configuration element", name), LogType.Application);
                return null;
            }
            return element as VariableDefinition;
        }


        /// <summary>
        /// Selects the items that must come from the device: those with no definition, those not
        /// cacheable, and cacheable ones whose cache entry is expired or absent. Null items are
        /// skipped. For non-null items it is the exact complement of GetCachedParameters; for
        /// example, with A not cacheable, B cacheable and fresh, and C cacheable but never cached,
        /// this returns {A, C}.
        /// </summary>
        protected ItemCollection GetNonCachedParameters(ItemCollection itemsToRead)
        {
            ItemCollection nonCachedParameters = new ItemCollection();

            if (itemsToRead == null)
                return nonCachedParameters;

            VariableDefinition variableDef = null;
            bool IsCachedParameterExpired = false;
            foreach (Item item in itemsToRead)
            {
                if (item != null)
                {
                    variableDef = GetVariableDefinition(item.Name);
                    //if variable definition is null , we may read it from the device
                    if (variableDef == null)
                    {
                        nonCachedParameters.Add(item);
                        continue;
                    }

                    //if this parameter is not cacheable, we should read it from the device
                    if (!variableDef.IsCacheable)
                    {
                        nonCachedParameters.Add(item);
                        continue;
                    }
                    
                    //if this parameter is cacheable, we need to check whether it is expired or not
                    IsCachedParameterExpired= this.IsCachedParameterExpired(item.Name);
                    if (IsCachedParameterExpired)
                    {
                        //if it is expired, then we need to get value for this parameter from the device
                        nonCachedParameters.Add(item);
                    }
                }
                    
            }
            return nonCachedParameters;
        }

        /// <summary>
        /// Selects the items that can be served from the cache: cacheable, defined and not expired.
        /// In the example with A, B and C this returns only {B}; null items and a null input give
        /// an empty collection.
        /// </summary>
        protected ItemCollection GetCachedParameters(ItemCollection itemsToRead)
        {
            ItemCollection cachedParameters = new ItemCollection();
            if (itemsToRead == null)
                return cachedParameters;

            VariableDefinition variableDef = null;
            
            bool IsCachedParameterExpired = false;
            foreach (Item item in itemsToRead)
            {
                if (item != null)
                {
                    variableDef = GetVariableDefinition(item.Name);
                    //if these parameters are non cacheable, we don't need to return it
                    if (variableDef == null || !variableDef.IsCacheable)
                    {

                        continue;
                    }
                    //if this parameter is cacheable, we need to check whether it is expired or not
                    IsCachedParameterExpired = this.IsCachedParameterExpired(item.Name);
                    if (!IsCachedParameterExpired)
                    {
                        //if it is not expired, then we need to take these parameters from the cached map
                        cachedParameters.Add(item);
                    }
                    
                }
             
            }
            return cachedParameters;
        }

        /// <summary>
        /// Returns the cache entry for the name, or null when the cache map has been disposed or
        /// holds no such entry.
        /// </summary>
        private ICachedParameter GetCacheParameter(string parameterName) {

            ICachedParameter parameter = null;
            if (_CacheMap == null)
                return parameter;

            if (!_CacheMap.Contains(parameterName))
                return parameter;

            parameter = _CacheMap[parameterName];
            return parameter;
        }

        /// <summary >
        /// A parameter that isn't in the cache is treated as expired, so that it is read from the device
        /// </summary>
        private bool IsCachedParameterExpired(string parameterName)
        {
            bool isExpired = true;
            ICachedParameter parameter = GetCacheParameter(parameterName);
            if (parameter != null)
            {
                isExpired = parameter.IsExpired;
            }
            return isExpired;
        }

        /// <summary>
        /// Returns the cached value, or null when there is no entry, so a missing entry and a
        /// cached null value look the same to the caller.
        /// </summary>
        protected object GetCachedParameterData(string parameterName)
        {
            Object value = null;
            ICachedParameter parameter = GetCacheParameter(parameterName);
            if (parameter != null)
            {
                value = parameter.Value ;
            }
            return value;
        }

        /// <summary>
        /// Creates a cache entry the first time only when the variable is defined and cacheable;
        /// values for other names are dropped silently. An existing entry is updated without
        /// looking up its definition again.
        /// </summary>
        public void SetCachedParameterData(string parameterName, object value)
        {
            ICachedParameter cachedParameter = GetCacheParameter(parameterName);
            if (cachedParameter == null)
            {
                VariableDefinition variableDefinition = GetVariableDefinition(parameterName);
                if (variableDefinition == null || !variableDefinition.IsCacheable)
                    return;

                cachedParameter = new CachedParameter(variableDefinition);
                _CacheMap.Add(cachedParameter);
                  
            }
            cachedParameter.Update(value);
        }
        
        /// <summary>
        /// Invalidates every cache entry except those whose definition has Source "Application";
        /// entries with no definition are invalidated too. It returns false only when the cache map
        /// is null.
        /// </summary>
        public bool ExpireCache()
        {
            if (_CacheMap == null)
            {
                _Log.Error("DataSource::ExpireCache:Unable to expire the cached parameters, CacheMap is null.", LogType.Application);
                return false;
            }

            VariableDefinition varDef = null;
            foreach (CachedParameter parameter in _CacheMap)
            {
                if (parameter != null)
                {
                    varDef = GetVariableDefinition(parameter.Name);
                    //if variable definition is null , we need to expire the parameters in the cache
                    //parameters from the Application are not expired
                    if (varDef == null || !(varDef.Source == "Application"))
                        parameter.InValidate();
                }
            }
            return true;
        }
        /// <summary>
        /// Like ExpireCache, but only for the named entries. Null or empty names and names not in
        /// the cache are skipped, and a null list returns false.
        /// </summary>
        public bool ExpireCacheParameters(List<string> parameters)
        {
            if (parameters == null)
                return false;

            ICachedParameter cachedParameter = null;
            VariableDefinition varDef = null;
            foreach (var parameter in parameters)
            {
                if (!String.IsNullOrEmpty(parameter))
                {
                    cachedParameter = _CacheMap.Where(C => C.Name == parameter).FirstOrDefault();
                    if (cachedParameter != null)
                    {

                        varDef = GetVariableDefinition(cachedParameter.Name);
                        //if variable definition is null , we need to expire the parameters in the cache
                        //parameters from the Application are not expired
                        if (varDef == null || !(varDef.Source == "Application"))
                        cachedParameter.InValidate();

                    }
                }
            }
            return true;
        }
        #endregion

        #region Up/Download Related Parameter Methods
        /// <summary>
        /// Groups the configured upload items with GroupVariablesByCommand for Read, and returns
        /// each group as one inner list in the dictionary's enumeration order. With the base
        /// grouping the dictionary is empty, so the result is an empty list; a missing
        /// configuration or item collection also yields an empty list.
        /// </summary>
        public List<List<string>> GetUploadItemsInChronologicalOrder()
        {
            List<List<string>> itemsToUpload = new List<List<string>>();

            if (_FDAConfiguration == null)
            {
                _Log.Error("DataSource::GetDownloadItemsInChronologicalOrder. Unable to get upload parameters. FDAConfiguartion object is null", LogType.Application);
                return itemsToUpload;
            }
            ItemCollection upload_itemCollection = _FDAConfiguration.GetUploadItemCollection();
            if (upload_itemCollection == null)
            {
                _Log.Debug("DataSource::GetUploadItemsInChronologicalOrder:No upload parameters are defined", LogType.Application);
                return itemsToUpload;
            }
            Dictionary<string, List<string>> itemsToUploadDict = GroupVariablesByCommand(upload_itemCollection, CommandType.Read);
            if (itemsToUploadDict != null &&
                itemsToUploadDict.Values != null &&
                itemsToUploadDict.Values.Count >= 0)
            {
                itemsToUpload = itemsToUploadDict.Values.ToList();
            }
            else
                _Log.Info("DataSource::GetUploadItemsInChronologicalOrder: Failed to group the Items to upload. Returning items without grouping.", LogType.Application);
            return itemsToUpload;

        }

        /// <summary>
        /// Download counterpart of the upload method, grouping the configured download items for
        /// Write. A null or empty item collection returns an empty list before any grouping is
        /// done.
        /// </summary>
        public List<List<string>> GetDownloadItemsInChronologicalOrder()
        {
           
            List<List<string>> itemsToDownload = new List<List<string>>();
            
            if (_FDAConfiguration == null)
            {
                _Log.Debug("DataSource::GetDownloadItemsInChronologicalOrder. Unable to get upload parameters. FDAConfiguartion object is null", LogType.Application);
                return itemsToDownload;
            }
            ItemCollection itemCollection = _FDAConfiguration.GetDownloadItemCollection();
            if(itemCollection == null || itemCollection.Count <= 0 )
            {
                _Log.Debug("DataSource::GetDownloadItemsInChronologicalOrder:No upload parameters are defined", LogType.Application);
                return itemsToDownload;
            }

            Dictionary<string, List<string>> itemsToDownloadDict = GroupVariablesByCommand(itemCollection, CommandType.Write);
            if (itemsToDownloadDict != null &&
                itemsToDownloadDict.Values != null &&
                itemsToDownloadDict.Values.Count >= 0)
            {
                itemsToDownload = itemsToDownloadDict.Values.ToList();
            }
            else
                _Log.Info("DataSource::GetDownloadItemsInChronologicalOrder: Failed to group the Items to download. Returning items without grouping.", LogType.Application);

            return itemsToDownload;
        }


        #endregion

        #region Abstract Methods

        /// <summary>
        /// The method GroupVariablesByCommand() will group the variables based on their 
        /// chronological order to send commands to FDA. This method is default implementation 
        /// which simply returns empty dictionary. The child classes should override this method
        /// based on their mechanism to group the variables
        /// </summary>
        /// <param name="itemCollection">The item collection whose variables are to be grouped</param>
        /// <param name="cmdType">The command type</param>
        public virtual Dictionary<string, List<string>> GroupVariablesByCommand(ItemCollection itemCollection, CommandType  cmdType)
        {
            Dictionary<string, List<string>> itemsToUploadDict = new Dictionary<string, List<string>>();
            //Child classes should implement this method based on their grouping mechanism. 
            return itemsToUploadDict;
        }

        /// <summary>
        /// The base returns null, so callers get no async result unless a subclass overrides this
        /// method.
        /// </summary>
        public virtual System.IAsyncResult ExecuteCommand(IChannelQuery query)
        {
            return null;
        }
        #endregion

    }
}
