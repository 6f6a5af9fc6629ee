using System;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;

namespace SOLRELIO.Network
{
    public interface IDataSource : IDisposable
    {            
        /// <summary>
        /// This method is used to close the current device connection.
        /// </summary>
        void Disconnect();
        
        /// <summary>
        /// This interface method is used to initialize  a data source based on the 
        /// definitions provided.
        /// </summary>
        /// <param name="definition">The configuration object containing all the currently defined Channels.</param>
        void Initialize(DataSourceDefinition definition);     

        /// <summary>
        /// This method is used to read a data source synchronous( explicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemsToRead">The list of items that need read.</param>
        /// <param name="values">The list of item result from read operation.</param>
        /// <param name="diagnosticInfoCollection">Pointer to diagnostic information.</param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection);

        /// <summary>
        /// This method is used to read a data source asynchronous( implicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemsToRead">The list of items that need read.</param>
        /// <param name="deviceReadcallback">A pointer to the callback function defined by the method.</param>
        /// <returns></returns>
        IAsyncResult ReadAsync(OperationContext context, ItemCollection itemsToRead, DeviceReadCallback deviceReadcallback);

        /// <summary>
        /// This method is used to get the current item value coresponding to the 
        /// mementory cache.
        /// </summary>
        /// <param name="itemToRead">The Item that's to be read.</param>
        /// <param name="resultValue">The Value of the item from the Cache.</param>
        /// <param name="diagnosticInfo">Pointer to diagnostic information.</param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// This method is used to read a data source asynchronous( implicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemToRead">The Item that's to be read.</param>
        /// <param name="deviceReadcallback">A pointer to the callback function defined by the method.</param>
        /// <returns></returns>
        IAsyncResult ReadAsync(OperationContext context, Item itemToRead, DeviceReadCallback deviceReadcallback);
       
        /// <summary>
        /// This interface method is used to write a data source synchronous( explicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemsToWrite">The collection of items that need to be written.</param>
        /// <param name="results">The collection of item results after the write operation.</param>
        /// <param name="diagnosticInfos">Collection of diagnostic information.</param>
        /// <returns></returns>
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos);

        /// <summary>
        /// This interface method is used to write a data source synchronous( explicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemToWrite">The item that needs to be written.</param>
        /// <param name="result">The item result after the write operation.</param>
        /// <param name="diagnosticInfo">A pointer to the diagnostic information.</param>
        /// <returns></returns>
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo);
        
        /// <summary>
        /// This method is used to write a data source asynchronous( implicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemsToWrite">The collection of the items that need to be written.</param>
        /// <param name="deviceReadcallback">A pointer to the callback function defined by the method.</param>
        /// <returns></returns>
        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection itemsToWrite, DeviceWriteCallback deviceReadcallback);    
        

        /// <summary>
        /// This interface method is used to write a data source asynchronous( implicitly ).
        /// </summary>
        /// <param name="context">A pointer to the current message context.</param>
        /// <param name="itemToWrite">The item that needs to be written.</param>
        /// <param name="deviceReadcallback">A pointer to the callback function defined by the method.</param>
        /// <returns></returns>
        IAsyncResult WriteAsync(OperationContext context, ItemValue itemToWrite, DeviceWriteCallback deviceReadcallback);

        /// <summary>
        /// This interface method is used to abort the current read/write operation.
        /// </summary>
        /// <param name="result">The item that needs to be written.</param>
        void CancelRequest(IAsyncResult result);

        /// <summary>
        /// This interface method is used to abort the current read/write operation.
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="ignoreWriteRequests"></param>
        void CancelRequests(string sessionID, bool ignoreWriteRequests = true);

        
        /// <summary>
        /// Gets and sets a value for IsSameHost.
        /// </summary>
        /// <remarks>
        /// This component is responsible for maintaining the memory based cache for the device to store the value.This particular
        /// value indicates if the Channel stations built in this memory based cache is same or not    
        /// </remarks>
        bool IsSameHost { get; set; }

        /// <summary>
        /// This interface method is used to start communicating with the device
        /// </summary>
        void Start();

        /// <summary>
        /// This interface method stops the reading and/or writing pf the device.
        /// </summary>
        void Stop();

        /// <summary>
        /// This interface method is used to expire the cache.
        /// </summary>
        /// <returns></returns>
        bool ExpireCache();

        /// <summary>
        /// This interface method is used to expire the cached items
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        bool ExpireCacheParameters(List<string> parameters);    
        
        /// <summary>
        /// This interface method returns the list of upload items in chronological order
        /// </summary>
        /// <returns>List of upload lists</returns>
        List<List<string>> GetUploadItemsInChronologicalOrder();

        /// <summary>
        /// This interface method returns the list of download lists in chronological order
        /// </summary>
        /// <returns>List of download lists</returns>
        List<List<string>> GetDownloadItemsInChronologicalOrder();

        /// <summary>
        /// This is an interface method of DataSource that allows the commands to talk to
        /// the physical communication class directly. This commands can also be considered
        /// as  events that need to communicate to the device 
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        IAsyncResult ExecuteCommand(IChannelQuery query);
        void SetCachedParameterData(string parameterName, object value);
        Dictionary<string, List<string>> GroupVariablesByCommand(SOLRELIO.Data.ItemCollection itemCollection, CommandType cmdType);
    }
}
