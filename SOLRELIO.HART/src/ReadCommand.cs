/*
 * Read-only HART command. For each requested item, it finds the configured transactions whose
 * reply defines a parameter of that name, runs each of those transactions once and reports the
 * decoded values. Transactions are gathered in _TransactionElements keyed by name, so a
 * transaction that serves several items runs only once. Each run reloads the inherited _Requests
 * and _Responses before ExecuteCommand. Write always fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRELIO.Core;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.HART
{
    public class ReadCommand : HartCommand
    {
        /// <summary>
        /// Transactions selected by Read, keyed by name. Read adds or replaces entries but never
        /// removes them, and only Dispose clears the dictionary, so entries gathered by one call
        /// are still there in later calls.
        /// </summary>
        Dictionary<string, ConfigurationElement> _TransactionElements;

        public ReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, ILogger logger
            ) : base(dataSource, tag, config, logger)
        {
            _TransactionElements = new Dictionary<string, ConfigurationElement>();
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            _Context = context;
            StatusCode status = StatusCode.Good; 
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ConfigurationElementCollection tCollection = GetTransactionCollection();

            // First pass: map items to transactions only; nothing is sent to the device yet.
            foreach (Item item in itemsToRead)
            {
                if (item == null)
                    continue;
                string itemName = item.Name;
                foreach (ConfigurationElement transaction in tCollection)
                {
                    if (transaction == null)
                        continue;

                    // _Responses is rebuilt for each candidate transaction only to test whether
                    // its reply has a parameter with the item's name.
                    _Responses = GetReplyParameters(transaction);
                    IParameter responseParameter = _Responses.Where(P => P.Name == itemName)
                                                           .FirstOrDefault();
                    if (responseParameter == null)
                        continue;

                    if (_TransactionElements.ContainsKey(transaction.Name))
                    {
                        _TransactionElements[transaction.Name] = transaction;
                    }
                    else
                    {
                        _TransactionElements.Add(transaction.Name, transaction);
                    }
                }
            }
            // Second pass: each selected transaction runs once, and its status applies to every
            // requested item found in its reply. The method returns the status of the last
            // transaction run, or Good if none matched. Items found in no reply get no result.
            foreach (ConfigurationElement transaction in _TransactionElements.Values)
            {
                if (transaction != null)
                {
                    status = ProcessTransaction(transaction);
                    foreach (Item item in itemsToRead)
                    {
                        ItemValueResult valueResult = new ItemValueResult();
                        if (_Responses == null)
                        {
                            _Log.Error("ReadCommand :: Read : Failed to read parameters. Response or Parameters is Null.");
                            status = StatusCode.Bad;
                            return status;
                        }
                        IParameter parameter = _Responses.Find(P => P.Name == item.Name);
                        if (parameter == null)
                            continue;
                       // On an error status the item is still reported, with a null value and that
                       // status.
                       if (StatusCode.IsError(status))
                        {
                            valueResult.Name = parameter.Name;
                            valueResult.Value = null;
                            valueResult.StatusCode = status;

                            values.Add(valueResult);
                            continue;
                        }
                        
                        // When a scaling factor is set, the computed value replaces the decoded
                        // value in place; a missing Operation or unparseable numbers make it null.
                        parameter.Value = IsParameterHasScalingFactor(parameter) ? CalculateScalingFactor(parameter) : parameter.Value;
                        valueResult.Name = parameter.Name;
                        valueResult.Value = parameter.Value;
                        valueResult.StatusCode = status;
                        values.Add(valueResult);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Loads one transaction's requests and replies into the inherited collections and runs it.
        /// When the transaction has no request parameters, _Requests keeps what the previous
        /// transaction or the constructor left.
        /// </summary>
        private StatusCode ProcessTransaction(ConfigurationElement transactionDefinition)
        {
            StatusCode status = StatusCode.Bad;
            if (transactionDefinition == null)
            {
                _Log.Debug(@"ReadCommand::ProcessTransaction:Transaction Defintion is null");
                return status;
            }
            RequestParameterCollection requestParamCollection = GetRequestParameters(transactionDefinition);
            if(requestParamCollection.Count >0)
            {
                CalculateDataToWrite(requestParamCollection);
            }
            _Responses = GetReplyParameters(transactionDefinition);

            status = ExecuteCommand();
            return status;
        }
        /// <summary>
        /// Every request value is overwritten before packing. Constant parameters get their
        /// configured Value parsed as an int; everything else, including a constant that does not
        /// parse, gets 0. Example: a constant with Value "7" packs 7, and a non-constant packs 0.
        /// </summary>
        private void CalculateDataToWrite(RequestParameterCollection requestCollection)
        {
            RequestParameterCollection calculatedCollection = new RequestParameterCollection();
            foreach (IParameter parameter in requestCollection)
            {
                if (parameter == null)
                    continue;
                int value = 0;
                if (parameter.IsConstantParam)
                {
                    if (parameter.Value != null)
                    {
                        bool success = int.TryParse(parameter.Value.ToString(), out value);
                        if (!success)
                        {
                            _Log.Error(string.Format(@"ReadCommand::CalculateDataToWrite:Failed to parse the request value for the parameter {0}", parameter.Name));
                        }
                    }
                }
                parameter.Value = value;
                calculatedCollection.Add(parameter);
            }
            _Requests = calculatedCollection;
        }

        /// <summary>
        /// Reads only: this command cannot write, so results stay null and the method logs the item
        /// names and returns Bad.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            results = null;
            diagnosticInfo = null;
            StringBuilder builder = new StringBuilder();
            foreach (ItemValue item in itemsToWrite)
            {
                // Names are appended with no separator between them.
                builder.Append(item.Name);
            }
            _Log.Error(string.Format("ReadCommand::Write:WriteCommand is not available for the parameters {0}", builder));

            return StatusCode.Bad;
        }

        /// <summary>
        /// Clears the selected transactions when disposing explicitly, then lets the base class
        /// release its own state.
        /// </summary>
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
    }
}
