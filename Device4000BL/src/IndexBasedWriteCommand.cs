using System;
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
    /// Represents IndexBasedWriteCommand class.
    /// </summary>
    public class IndexBasedWriteCommand : HartCommand
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the IndexBasedWriteCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="config">The configuration.</param>
        public IndexBasedWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
        }

        #endregion

        #region HartCommand Members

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
            _Context = context;
            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var item in itemsToWrite)
            {
                var itemResult = new ItemResult(new ItemIdentifier(item.Name));
                results.Add(itemResult);
            }
            var collection = GetTransactionCollection();
            if (collection.Count > 0)
            {
                foreach (var transaction in collection)
                {
                    var transactionDefinition = transaction as ConfigurationElement;
                    if (transactionDefinition == null) continue;

                    int linearizationNumber;
                    var requestCollection = GetRequestParameters(transactionDefinition);

                    ItemCollection itemsToRead;
                    if (IsValidTransaction(itemsToWrite, requestCollection, out itemsToRead))
                    {
                        if (itemsToRead.Count > 0)
                        {
                            ItemValueResultCollection readValues = null;
                            DiagnosticInfoCollection dia = null;
                            var readResult = _DataSource.Read(context, itemsToRead, out readValues, out dia);
                            if (readResult.Code == (uint)ResponseCodes.UNPACKFAILED)//Internal status code which comes when COMM_RESP_CODE is '0'(Success)
                            {
                                readResult = StatusCode.Good;
                            }
                            if (readResult.Code != StatusCode.Good.Code) return readResult;
                            if (requestCollection[0].Value == null)
                            {
                                _Log.Error("IndexBasedWriteCommand :: Write : Linearization step parameter value is null", LogType.FILE);
                                return StatusCode.Bad;
                            }
                            if (!int.TryParse(requestCollection[0].Value.ToString(), out linearizationNumber))
                            {
                                _Log.Error("IndexBasedWriteCommand :: Write : Linearization step parameter value is invalid", LogType.FILE);
                                return StatusCode.Bad;
                            }
                            int indexOfLinearization;
                            indexOfLinearization = (linearizationNumber * 2) + 4;
                            for (int i = requestCollection.Count - 1; i >= indexOfLinearization; i--)
                            {
                                requestCollection.RemoveAt(i);
                            }
                            foreach (var requestParameter in requestCollection)
                            {
                                if (readValues.Contains(requestParameter.Name))
                                {
                                    requestParameter.Value = readValues[requestParameter.Name].Value;
                                }
                            }
                        }
                        _Requests = requestCollection;
                        var commandResult = ExecuteCommand();
                        if (result.Code == StatusCode.Good.Code) result = commandResult;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Verify whether transaction is valid for write item
        /// If transaction is valid for write item , fill value to request parameters
        /// If transaction is valid AND  Scaling Factors is required , fill extra tobe-read items to items to read collection                     
        /// </summary>
        /// <param name="itemsToWrite">item go to write</param>
        /// <param name="requestParameter">request parameters</param>
        /// <param name="itemsToRead">additional  of  items to read</param>
        /// <returns>whether a transaction is valid for write item</returns>
        private bool IsValidTransaction(ItemValueCollection itemsToWrite, RequestParameterCollection requestParameter, out ItemCollection itemsToRead)
        {
            bool result = false;
            itemsToRead = new ItemCollection();

            if (requestParameter == null)
            {
                return result;
            }

            foreach (var parameter in requestParameter)
            {
                if (parameter != null)
                {
                    string itemToTest = parameter.Name;
                    foreach (ItemValue iv in itemsToWrite)
                    {
                        if (iv != null)
                        {
                            if (iv.Name == itemToTest)
                            {
                               parameter.Value = iv.Value;
                               parameter.Value = IsParameterHasScalingFactor(parameter) ?
                                                    CalculateScalingFactor(parameter) :
                                                    iv.Value;                              
                               result = true;
                               break;
                            }
                            else if (!parameter.IsConstantParam && !itemsToWrite.Contains(itemToTest) && !itemsToRead.Contains(itemToTest))
                            {
                                itemsToRead.Add(new Item(itemToTest));
                            }
                        }
                      
                    }
                }
            }
            return result;
        }
       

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
            values = null;
            diagnosticInfo = null;
            StringBuilder items = new StringBuilder();
            foreach (Item item in itemsToRead)
            {
                items.Append(item.Name);
            }
            _Log.Error(string.Format("IndexBasedWriteCommand :: Read : ReadCommand is not available for the parameters {0}", items), LogType.FILE);
            return StatusCode.Bad;
        }

        #endregion
    }
}
