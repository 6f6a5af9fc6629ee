/*
 * Runs a HART command's transactions for writes and reads. Write fills each transaction's request
 * parameters from the written items and reads any remaining ones from the data source. It then
 * attaches the reply parameters and executes the command, stopping at the first non-good status.
 * Read executes every transaction and copies the values of reply parameters whose names match the
 * requested items into the result, each tagged with that transaction's status. Write appends to
 * _Requests and _Responses, while Read replaces _Responses for each transaction.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Util;
using System.Linq;


namespace Device4000BL
{
    /// <summary>
    /// Represents OperationCommand class.
    /// </summary>
    public class OperationCommand : HartCommand
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the OperationCommand class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="config">The configuration.</param>
        public OperationCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, ILogger logger)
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
        /// <param name="resultCollection">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>The status of the operation.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            _Context = context;
            StatusCode result = StatusCode.Good;
            // Each written item gets an empty result entry up front; nothing in this method sets a
            // status on those entries, so the returned StatusCode is the only outcome.
            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var item in itemsToWrite)
            {
                var itemResult = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(itemResult);
            }

            // Created once, outside the transaction loop, so names queued for an earlier
            // transaction stay in it for later ones.
            var itemsToRead = new ItemCollection();
            foreach (var transaction in GetTransactionCollection())
            {
                var transactionDefinition = transaction as ConfigurationElement;
                if (transactionDefinition == null) continue;

                RequestParameterCollection requestCollection = GetRequestParameters(transactionDefinition);

                if (requestCollection.Count > 0)
                {
                    foreach (var req in requestCollection)
                    {
                       object value = null;
                        // A parameter named among the written items takes that value; any other
                        // parameter is queued for a device read and keeps its current value until
                        // that read fills it.
                        if (itemsToWrite.Contains(req.Name))
                        {
                            value = itemsToWrite[req.Name].Value;
                        }
                        else
                        {
                            var readItem = new Item(new ItemIdentifier(req.Name));
                            itemsToRead.Add(readItem);
                        }
                       
                        // A written item with a null value leaves the parameter's existing value
                        // in place.
                        if (value != null)
                        {
                            req.Value = value;
                        }
                        _Requests.Add(req);
                    }
                }

                if (itemsToRead.Count > 0)
                {
                    ItemValueResultCollection readValues = null;
                    DiagnosticInfoCollection dia = null;
                    // A non-good read status ends Write at once with that status, before the
                    // command is executed.
                    result = _DataSource.Read(context, itemsToRead, out readValues, out dia);
                    if (!StatusCode.IsGood(result)) return result;
                    if (StatusCode.IsGood(result))
                    {
                        // Every request gathered so far whose name was read gets the read value,
                        // including requests from earlier transactions.
                        foreach (var item in _Requests)
                        {
                            var parameter = item as IParameter;
                            if (parameter != null && readValues.Contains(parameter.Name))
                            {
                                parameter.Value = readValues[parameter.Name].Value;
                            }
                        }
                    }
                }

                foreach (var replyParameter in GetReplyParameters(transactionDefinition))
                {
                    if (replyParameter != null)
                    {
                        _Responses.Add(replyParameter);
                    }
                }
                // Executes once per transaction, after its requests and replies are attached; the
                // first non-good result is returned and later transactions are skipped. With no
                // transactions, Write returns Good.
                result = ExecuteCommand();
                if (!StatusCode.IsGood(result)) return result;
                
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
            _Context = context;
            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            // Unlike Write, this returns diagnostic info as null, so callers need a null check
            // before enumerating it.
            diagnosticInfo = null;

            foreach (var transaction in GetTransactionCollection())
            {
                var transactionDefinition = transaction as ConfigurationElement;
                // Replies are replaced for each transaction, so the lookup below sees only the
                // current transaction's parameters.
                _Responses = GetReplyParameters(transactionDefinition);
                // The status is not checked here: every transaction runs, values are copied even
                // after a failure, and the status of the last transaction is returned.
                result = ExecuteCommand();
                foreach (var item in itemsToRead)
                {
                    // A requested item with no reply of the same name produces no entry, and a
                    // name replied by two transactions produces two entries.
                    var param = _Responses.Where(I => I.Name.Equals(item.Name)).FirstOrDefault();
                    if (param != null)
                    {
                        var iv = new ItemValueResult();
                        iv.Name = param.Name;
                        iv.Value = param.Value;
                        iv.StatusCode = result;
                        values.Add(iv);
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
