/*
 * Runs a configured HART command for both writes and reads. For each configured transaction
 * element, Write puts the caller's values into matching request parameters and reads any
 * parameters the caller did not supply from the data source first. It then collects the element's
 * reply parameters and executes the command. Read executes each element's command and copies reply
 * values whose names match the requested items. Both keep the first command status that is not
 * good, and both work through the base class's _Context, _Requests and _Responses fields.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.Util;
using IDataSource = SOLRELIO.Network.IDataSource;

namespace Device2000BL
{
    public class OperationCommand : HartCommand
    {
        #region Constructors

        /// <summary>
        /// OperationCommand CTOR
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="config"></param>
        public OperationCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// functions writes the data to device.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="resultCollection"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Stored in the shared field before ExecuteCommand runs below.
            _Context = context;
            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            foreach (ItemValue item in itemsToWrite)
            {
                // One result entry per item to write, holding only its name; nothing below updates
                // these entries, so they are returned as created.
                ItemResult temp = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(temp);
            }
            // Created once for the whole call, so names gathered for one transaction element stay
            // in it for the following elements.
            var additionalItemsCollection = new ItemCollection();
            foreach (ConfigurationElement element in GetTransactionCollection())
            {
                if (element != null)
                {
                    RequestParameterCollection requestsParameters = GetRequestParameters(element);
                    if (requestsParameters.Count > 0)
                    {
                        foreach (IParameter parameter in requestsParameters)
                        {
                            object writeValue = null;
                            // Example: with itemsToWrite holding only LoopCurrent, a request
                            // parameter named LoopCurrent takes the caller's value and every other
                            // parameter name is queued for a device read.
                            if (itemsToWrite.Contains(parameter.Name))
                            {
                                writeValue = itemsToWrite[parameter.Name].Value;
                            }
                            else
                            {
                                Item temp = new Item(new ItemIdentifier(parameter.Name));
                                additionalItemsCollection.Add(temp);
                            }

                            // If the caller supplies the name with a null value, the parameter
                            // keeps its existing value and is not queued for a read either.
                            if (writeValue != null)
                            {
                                parameter.Value = writeValue;
                            }
                            _Requests.Add(parameter);
                        }
                    }

                    if (additionalItemsCollection.Count > 0)
                    {
                        ItemValueResultCollection readResults = null;
                        DiagnosticInfoCollection readDiagnosticInfo = null;
                        // A failed read ends the call at once with the read status. Commands of
                        // earlier elements have already run, and the result entries stay as
                        // created.
                        StatusCode readStatus = _DataSource.Read(context, additionalItemsCollection, out readResults, out readDiagnosticInfo);
                        if (!StatusCode.IsGood(readStatus))
                        {
                            return readStatus;
                        }
                        if (StatusCode.IsGood(readStatus))
                        {
                            // Every request parameter whose name appears in the read results takes
                            // the read value, including parameters added for earlier elements.
                            foreach (IParameter parameter in _Requests)
                            {
                                IParameter myParameter = parameter as IParameter;
                                if (myParameter != null && readResults.Contains(myParameter.Name))
                                {
                                    myParameter.Value = readResults[myParameter.Name].Value;
                                }
                            }
                        }
                    }

                    foreach (IParameter parameter in GetReplyParameters(element))
                    {
                        if (parameter != null)
                        {
                            _Responses.Add(parameter);
                        }
                    }
                    // Example: element statuses Good, Bad, Good leave status Bad, because status
                    // is only replaced while it is still good.
                    StatusCode commandStatus = ExecuteCommand();
                    if (StatusCode.IsGood(status))
                    {
                        status = commandStatus;
                    }
                }
            }
            return status;
        }

        /// <summary>
        ///     Functon to Read property
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            _Context = context;
            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            // No diagnostics are produced, so callers get null rather than an empty collection.
            diagnosticInfo = null;
            foreach (ConfigurationElement element in GetTransactionCollection())
            {
                // Each element replaces the reply list, so only the current element's reply
                // parameters are searched.
                _Responses = GetReplyParameters(element);
                StatusCode commandStatus = ExecuteCommand();
                if (StatusCode.IsGood(status))
                {
                    status = commandStatus;
                }
                foreach (var item in itemsToRead)
                {
                    // Names are compared with case-sensitive Equals, and only the first match is
                    // taken. An item that appears in several elements' replies yields one result
                    // per element, and an item with no match yields none.
                    IParameter parameter = _Responses.Where(I => I.Name.Equals(item.Name)).FirstOrDefault();
                    if (parameter != null)
                    {
                        ItemValueResult tempResult = new ItemValueResult();
                        tempResult.Name = parameter.Name;
                        tempResult.Value = parameter.Value;
                        // Each value carries the status of its own element's command, not the
                        // combined status that is returned.
                        tempResult.StatusCode = commandStatus;
                        values.Add(tempResult);
                    }
                }
            }
            return status;
        }

        #endregion
    }
}
