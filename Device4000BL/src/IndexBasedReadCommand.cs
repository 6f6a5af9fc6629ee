using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace Device4000BL
{
    /// <summary>
    /// Represents IndexBasedReadCommand class.
    /// </summary>
    public class IndexBasedReadCommand : HartCommand
    {
        #region Variables

        /// <summary>
        /// The transaction elements to execute, keyed by transaction name.
        /// </summary>
        private Dictionary<string, ConfigurationElement> _TransactionElements;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the IndexBasedReadCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="config">The configuration.</param>
        public IndexBasedReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            _TransactionElements = new Dictionary<string, ConfigurationElement>();
        }

        #endregion

        #region HartCommand Members

        /// <summary>
        /// Implementation of the Read abstract method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The item values to read.</param>
        /// <param name="values">The value.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>The status of the operation.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {
            _Context = context;
            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            _TransactionElements.Clear();

            var collection = GetTransactionCollection();
            foreach (var item in itemsToRead)
            {
                if (item == null) continue;

                var itemName = item.Name;
                foreach (var transaction in collection)
                {
                    var transactionDefinition = transaction as ConfigurationElement;
                    if (transactionDefinition == null) continue;

                    _Responses = GetReplyParameters(transactionDefinition);
                    if (_Responses == null)
                    {
                        _Log.Error("ReadCommandWithDynamicResponse :: Read : Failed to read parameters. Response or Parameters is Null.", LogType.FILE);
                        return StatusCode.Bad;
                    }

                    var reply = _Responses.Where(P => P.Name == itemName).FirstOrDefault();
                    if (reply != null)
                    {
                        if (_TransactionElements.ContainsKey(transactionDefinition.Name))
                        {
                            _TransactionElements[transactionDefinition.Name] = transactionDefinition;
                        }
                        else
                        {
                            _TransactionElements.Add(transactionDefinition.Name, transactionDefinition);
                        }
                    }
                }
            }

            foreach (ConfigurationElement transactionDefinition in _TransactionElements.Values)
            {
                if (transactionDefinition != null)
                {
                    StatusCode transactionResult = ProcessTransaction(transactionDefinition);

                    if (transactionResult.Code == (uint)ResponseCodes.UNPACKFAILED)//Internal status code which comes when COMM_RESP_CODE is '0'(Success)
                    {
                        transactionResult = StatusCode.Good;
                    }

                    if (transactionResult.Code != StatusCode.Good.Code)
                    {
                        result = transactionResult;
                    }
                    foreach (Item item in itemsToRead)
                    {
                        var reply = _Responses.Find(p => p.Name == item.Name);
                        if (reply != null)
                        {
                            var iv = new ItemValueResult {Name = reply.Name};
                            if (reply.Value == null)
                            {
                                iv.Value = 0.0;
                            }
                            else
                            {
                                iv.Value = reply.Value;
                            }
                            iv.StatusCode = transactionResult;
                            values.Add(iv);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Process Transaction
        /// </summary>
        /// <param name="transactionDefinition">transaction Definition</param>
        /// <returns>status of the operation</returns>
        private StatusCode ProcessTransaction(ConfigurationElement transactionDefinition)
        {
            StatusCode result = StatusCode.Bad;
            if (transactionDefinition == null)
            {
                _Log.Debug("ReadCommandWithDynamicResponse :: ProcessTransaction : Transaction Defintion is null", LogType.FILE);
                return result;
            }
            RequestParameterCollection requestCollection = base.GetRequestParameters(transactionDefinition);
            if (requestCollection.Count > 0)
            {
                CalculateDataToWrite(requestCollection);
            }
           _Responses = GetReplyParameters(transactionDefinition);
            result = ExecuteCommand();
            return result;
        }

        /// <summary>
        /// Calculate value to destination
        /// </summary>
        /// <param name="requestCollection">Request Collection.</param>
        private void CalculateDataToWrite(RequestParameterCollection requestCollection)
        {
            RequestParameterCollection requests = new RequestParameterCollection();
            foreach (var req in requestCollection)
            {
                if (req == null)
                {
                    continue;//List Index is Null
                }
                int paraValue = 0;
                if (req.IsConstantParam && req.Value != null && !int.TryParse(req.Value.ToString(), out paraValue))
                {
                    _Log.Error(string.Format("ReadCommandWithDynamicResponse :: CalculateDataToWrite : Failed to parse the request value for the parameter {0}", req.Name), LogType.FILE);
                }
                req.Value = paraValue;
                requests.Add(req);
            }
            _Requests = requests;
        }

        /// <summary>
        /// Implementation of the Write abstract method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The item values to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>The status of the operation.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            results = null;
            diagnosticInfo = null;
            StringBuilder items = new StringBuilder();
            foreach (var item in itemsToWrite)
            {
                items.Append(item.Name);
            }
            _Log.Error(string.Format("ReadCommandWithDynamicResponse :: Write : WriteCommand is not available for the parameters {0}", items), LogType.FILE);
            return StatusCode.Bad;
        }

        /// <summary>
        /// Releases all managed and/or unmanaged resources in IndexBasedReadCommand class.
        /// </summary>
        /// <param name="disposable">
        /// Indicates whether the method called from Dispose(), or from the finalizer.
        /// <value>
        /// true - indicates the method is called from Dispose() method.
        /// false - indicates the method is called from finalizer.
        /// </value></param>
        public override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_TransactionElements != null)
                {
                    _TransactionElements.Clear();
                    _TransactionElements = null;
                }
            }
            base.Dispose(disposable);
        }

        #endregion
    }
}
