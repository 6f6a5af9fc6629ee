/*
 * Serves HART item reads and writes by mapping each item name to a HART command through the
 * configuration, grouping items that share a command, and running one command object per group.
 * Initialize must run first: it creates and loads the configuration that every Read, Write and
 * grouping call depends on, and Dispose releases it again. Read answers items the base class
 * reports as cached from that cache and sends only the rest to devices. Both Read and Write store
 * values from successful commands back into the cache, so later reads of those items can be served
 * without a device request.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.UI;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Implements the methods used by a Hart DataSource object.
    /// See Also <see cref="DataSource"/>
    /// </summary>
    public class HartDataSource : DataSource
    {
  
        #region Private Members
     
        #endregion

        #region Public Properties

        /// <summary>
        /// Created in Initialize and owned by this data source, which disposes and clears it in
        /// Dispose. While it is null (before Initialize, after a failed definition check, or after
        /// Dispose), Read, Write and grouping cannot map items to commands and return Bad or an
        /// empty result.
        /// </summary>
        protected HartConfiguration _Configuration;
        #endregion

        #region Public Methods

        /// <summary>
        /// A paramterized constructor for providing container and logging functionality.
        /// </summary>
        /// <param name="container">A <see cref="IDPIContainer"/> which represents the container associated with a <see cref="HartDataSource"/></param>
        /// <param name="logger">A <see cref="ILogger"/>, a log for trace output</param>
        public HartDataSource(IDPIContainer container, ILogger logger) : base(container, logger)
        {
            // Kept in this class's own log field as well as being passed to the base constructor,
            // so the log is available before Initialize runs.
            this._Log = logger;
            // Status starts as Initialising; nothing in this class changes it afterwards.
            this._CommunicationStatus = CommunicationStatus.Initialising;
        }
        /// <summary>
        /// Initializes the HartDataSource
        /// </summary>
        /// <param name="definition">A <see cref="DataSourceDefinition"/> to be initialized</param>
        public override void Initialize(DataSourceDefinition definition)
        {
            // The base call must come first because it sets _DataSourceDefinition, which is
            // checked on the next line.
            base.Initialize(definition);
            if (_DataSourceDefinition == null || _DataSourceDefinition.ConfigurationPath == null)
            {
                // On this early return _Configuration stays null, so every later Read or Write
                // that reaches a device returns Bad.
                _Log.Error("HartDataSource::Initialize: Failed to initialize HART DataSource. DataSourceDefinition or Configuration Path not found", LogType.Major);
                return;
            }
            // The configuration gets this data source, the base type loader and the log, so it can
            // build command objects when GetCommandByName is called later.
            this._Configuration = new HartConfiguration(this,_TypeLoader, _Log);
            bool Loaded = this._Configuration.Load(_DataSourceDefinition.ConfigurationPath);
            if (!Loaded)
            {
                // If loading fails the configuration object is kept, but its Initialize is not
                // called.
                this._Log.Error(string.Format("HartDataSource::Initialize:Failed to load the HartConfiguration from the path {0}", _DataSourceDefinition.ConfigurationPath), LogType.Major);
                return;
            }
            // Runs only after a successful Load, so the configuration is initialized from the data
            // read at the configured path.
            this._Configuration.Initialize();
            
        }
        /// <summary>
        /// Reads the value of Item(s) from a Hart device
        /// </summary>
        /// <param name="context">
        /// The context of the request.
        /// </param>
        /// <param name="itemsToRead">A collection of items to be read</param>
        /// <param name="values">The collection containing the values of the supplied items.</param>
        /// <param name="diagnosticInfo">A collection of programming diagnostics that are associated with the service response.
        /// </param>
        /// <returns>
        /// The status code from the service request.
        /// <para>If not <see cref="StatusCode.IsGood"/> then the operation failed. </para>
        /// </returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Holds the result of the last command group that returned an error; it stays Good
            // only if no group failed.
            StatusCode status = StatusCode.Good;

            diagnosticInfo = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();
            Dictionary<string, List<string>> commandGroupedItems = new Dictionary<string, List<string>>();

            Item item;
            ItemValueResult value;

            // One result is created for every requested item before any device access, so the
            // output lists all items even if their command is missing or fails.
            foreach (Item i in itemsToRead)
            {
                item = i;
                value = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(value);
            }

            // Items the base reports as cached get their value from the cache and a Good status,
            // with no device traffic.
            ItemCollection _readCachedItems = GetCachedParameters(itemsToRead);
            if (_readCachedItems != null)
            {
                foreach (Item i in _readCachedItems)
                {
                    if (i == null)
                        continue;
                    // Only cached items that were also added to the results are updated; null
                    // entries are skipped.
                    if (values.Contains(i.Name))
                    {
                        value = values[i.Name];
                        value.Value = GetCachedParameterData(i.Name);
                        value.StatusCode = StatusCode.Good;
                    }
                }
            }

            // Only the items not served from the cache are grouped by command and read from
            // devices.
            ItemCollection _nonCachedItems = GetNonCachedParameters(itemsToRead);

            foreach(Item i in _nonCachedItems)
            {
                item = i;

                // This check sits inside the loop, so a null configuration returns Bad only when
                // at least one item needs a device read; cached values already placed in the
                // results are still returned through the out parameter.
                if (_Configuration == null)
                {
                    return StatusCode.Bad;
                }

                if (item == null)
                    continue;

                // An item with no read command is logged and skipped, and its result keeps the
                // status it was created with.
                string _readCommandName = _Configuration.GetReadCommandNameForItem(item.Name);
                if (string.IsNullOrEmpty(_readCommandName))
                {
                    _Log.Error(string.Format("HartDataSource::Read: ReadCommand is not available for the item {0}", item.Name), LogType.Major);
                    continue;
                }

                // Example: items A and B mapped to command X and C mapped to Y give {X: [A, B], Y:
                // [C]}, so X is sent once for both A and B; a name requested twice is listed only
                // once.
                if (commandGroupedItems.ContainsKey(_readCommandName))
                {
                    if (!commandGroupedItems[_readCommandName].Contains(item.Name)) commandGroupedItems[_readCommandName].Add(item.Name);
                }
                else
                {
                    List<string> _items = new List<string>();
                    _items.Add(item.Name);
                    commandGroupedItems.Add(_readCommandName, _items);
                }
            }

            foreach (string _readCommandName in commandGroupedItems.Keys)
            {
                if (_Configuration == null)
                {
                    return StatusCode.Bad;
                }

                if (string.IsNullOrEmpty(_readCommandName)) continue;

                // A fresh command object is fetched for each group and disposed in the finally
                // block, even when its read fails or it is skipped.
                HartCommand _command = _Configuration.GetCommandByName(_readCommandName);
                try
                {
                    if (_command == null)
                    {
                        _Log.Error(string.Format("HartDataSource::Read:Unable to get HartCommand for the commandName {0}", _readCommandName), LogType.Major);
                        continue;
                    }
                    ItemCollection requestItems = new ItemCollection();
                    foreach (string itemName in commandGroupedItems[_readCommandName])
                    {
                        if (itemName == null) continue;
                        requestItems.Add(new Item(itemName));
                    }
                    ItemValueResultCollection requestValues;
                    DiagnosticInfoCollection cmdDiagInfo;
                    // Every item in the group is read by this one call, and its status code
                    // becomes the status of each item in the group.
                    StatusCode cmdResult = _command.Read(context, requestItems, out requestValues, out cmdDiagInfo);
                    if (cmdDiagInfo != null)
                    {
                        // Diagnostics from every command are appended to the single collection
                        // returned to the caller.
                        foreach (DiagnosticInfo d in cmdDiagInfo) diagnosticInfo.Add(d);
                    }
                    if (StatusCode.IsError(cmdResult))
                    {
                        status = cmdResult;
                    }
                    foreach (Item requestItem in requestItems)
                    {
                        item = requestItem;
                        if (item == null) continue;
                        value = (ItemValueResult)values[item.Name];
                        // A value is copied only when the command returned an entry for that item
                        // name; otherwise the item keeps its previous value but still takes the
                        // command status.
                        if (requestValues != null && requestValues.Contains(item.Name) && requestValues[item.Name] != null && value != null)
                        {
                            value.Value = requestValues[item.Name].Value;
                            if (StatusCode.IsGood(cmdResult))
                            {
                                // The cache is refreshed only on a Good command result, so a
                                // failed or uncertain read leaves the earlier cached value in
                                // place.
                                SetCachedParameterData(item.Name, value.Value);
                            }
                        }
                        value.StatusCode = cmdResult;
                    }
                }
                finally
                {
                    // Runs whether the group completed, was skipped by continue, or threw.
                    if (_command != null) _command.Dispose();
                }
            }
            return status;
        }

        /// <summary>
        /// Writes the values into to one or more Hart. 
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="itemsToWrite">A collection of items to write.</param>
        /// <param name="results">A collection of status codes.</param>
        /// <param name="diagnosticInfo">A collection of programming diagnostics that are associated with the service response.</param>
        /// <returns>Write Command Status - The status of the write command read from the <see cref="DPI.Common.StatusCode"/></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // As in Read, this ends up holding the last failing command's status, or Good if none
            // failed.
            StatusCode status = StatusCode.Good;
            // No diagnostics are gathered by this overload; the out parameter is returned as null.
            diagnosticInfo = null;
            results = new ItemResultCollection();
            Dictionary<string, List<string>> commandGroupedItems = new Dictionary<string, List<string>>();

            ItemValue value;
            ItemResult result;

            foreach (ItemValue v in itemsToWrite)
            {
                value = v;
                result = new ItemResult();
                ((ItemIdentifier)result).Name = ((ItemIdentifier)value).Name;
                // Every item starts as Bad_OperationInProgress, so an item whose command group is
                // skipped keeps that status in the results.
                result.StatusCode = QualityBits.Bad_OperationInProgress;
                results.Add(result);
            }

            foreach (ItemValue v in itemsToWrite)
            {
                value = v;

                if (_Configuration == null)
                {
                    return StatusCode.Bad;
                }

                // Unlike Read, one item with no write command aborts the whole call with Bad
                // before any command is sent.
                string _writeCommandName = _Configuration.GetWriteCommandNameForItem(value.Name);
                if (string.IsNullOrEmpty(_writeCommandName))
                {
                    _Log.Error(string.Format("HartDataSource::Write: Item not available {0}", value.Name), LogType.Major);
                    return StatusCode.Bad;
                }

                if (commandGroupedItems.ContainsKey(_writeCommandName))
                {
                    if (!commandGroupedItems[_writeCommandName].Contains(value.Name)) commandGroupedItems[_writeCommandName].Add(value.Name);
                }
                else
                {
                    List<string> _items = new List<string>();
                    _items.Add(value.Name);
                    commandGroupedItems.Add(_writeCommandName, _items);
                }
            }

            // Every key here is a non-empty command name, because empty names returned Bad in the
            // loop above.
            foreach (string _writeCommandName in commandGroupedItems.Keys)
            {
                if (_Configuration == null)
                {
                    return StatusCode.Bad;
                }

                if (string.IsNullOrEmpty(_writeCommandName)) continue;

                HartCommand _command = _Configuration.GetCommandByName(_writeCommandName);
                try
                {
                    if (_command == null)
                    {
                        _Log.Error(string.Format("HartDataSource::Write:Unable to get HartCommand for the commandName {0}", _writeCommandName), LogType.Major);
                        continue;
                    }
                    ItemValueCollection requestItems = new ItemValueCollection();
                    foreach (string item in commandGroupedItems[_writeCommandName])
                    {
                        // Items are looked up by name in the original collection, so if a name
                        // appears twice only the entry that lookup returns is sent.
                        requestItems.Add(itemsToWrite[item]);
                    }
                    ItemResultCollection requestResult = null;
                    DiagnosticInfoCollection resDiagInfo = null;
                    // One write per command group; the returned per-item results and diagnostics
                    // are not used, and every item in the group takes the command's overall
                    // status.
                    StatusCode cmdResult = _command.Write(context, requestItems, out requestResult, out resDiagInfo);
                    // Set after each command write, whatever the command's result.
                    base.IsSameHost = true;
                    foreach (ItemValue _value in requestItems)
                    {
                        result = ((ItemResult)results[_value.Name]);
                        result.StatusCode = cmdResult;
                        if (StatusCode.IsGood(cmdResult))
                        {
                            // On success the cache takes the value that was written, so a later
                            // Read of that item can answer from the cache without a device
                            // request.
                            SetCachedParameterData(_value.Name, _value.Value);
                        }
                    }
                    if (StatusCode.IsError(cmdResult))
                    {
                        status = cmdResult;
                    }
                }
                finally
                {
                    if (_command != null) _command.Dispose();
                }
            }
            return status;
        }


        /// <summary>
        /// Writes the values into to one or more Hart. 
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="itemsToWrite">A collection of items to write.</param>
        /// <param name="results">A collection of status codes.</param>
        /// <param name="diagnosticInfos">A collection of programming diagnostics that are associated with the service response.</param>
        /// <returns>Write Command Status - The status of the write command read from the <see cref="DPI.Common.StatusCode"/></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos)
        {
            // This overload fills the caller's array by position in itemsToWrite instead of
            // building a named result collection, and leaves diagnosticInfos untouched.
            StatusCode status = StatusCode.Good;
            Dictionary<string, List<string>> commandGroupedItems = new Dictionary<string, List<string>>();

            ItemValue value;
            int index;
            ItemResult result;

            foreach (ItemValue v in itemsToWrite)
            {
                value = v;
                index = itemsToWrite.IndexOf(value);
                // A result is only placed where the array is non-null and long enough; items
                // beyond its length get no result.
                if (results != null && index < results.Length)
                {
                    result = new ItemResult();
                    ((ItemIdentifier)result).Name = ((ItemIdentifier)value).Name;
                    // The pending status remains for any item whose command group is skipped or
                    // never reached.
                    result.StatusCode = QualityBits.Bad_OperationInProgress;
                    results[index] = result;
                }
            }

            foreach (ItemValue v in itemsToWrite)
            {
                value = v;

                if (_Configuration == null)
                {
                    return StatusCode.Bad;
                }

                string _writeCommandName = _Configuration.GetWriteCommandNameForItem(value.Name);
                if (string.IsNullOrEmpty(_writeCommandName))
                {
                    _Log.Error(string.Format("HartDataSource::Write: Item not available {0}", value.Name), LogType.Major);
                    return StatusCode.Bad;
                }

                if (commandGroupedItems.ContainsKey(_writeCommandName))
                {
                    if (!commandGroupedItems[_writeCommandName].Contains(value.Name)) commandGroupedItems[_writeCommandName].Add(value.Name);
                }
                else
                {
                    List<string> _items = new List<string>();
                    _items.Add(value.Name);
                    commandGroupedItems.Add(_writeCommandName, _items);
                }
            }

            foreach (string _writeCommandName in commandGroupedItems.Keys)
            {
                if (_Configuration == null)
                {
                    return StatusCode.Bad;
                }

                // No empty-name check is needed here because empty command names already returned
                // Bad while grouping.
                HartCommand _command = _Configuration.GetCommandByName(_writeCommandName);
                try
                {
                    if (_command == null)
                    {
                        _Log.Error(string.Format("HartDataSource::Write:Unable to get HartCommand for the commandName {0}", _writeCommandName), LogType.Major);
                        continue;
                    }
                    ItemValueCollection requestItems = new ItemValueCollection();
                    foreach (string item in commandGroupedItems[_writeCommandName])
                    {
                        requestItems.Add(itemsToWrite[item]);
                    }
                    ItemResultCollection requestResult = null;
                    DiagnosticInfoCollection resDiagInfo = null;
                    StatusCode cmdResult = _command.Write(context, requestItems, out requestResult, out resDiagInfo);
                    base.IsSameHost = true;
                    // Only for command number 139, every response held by the command object is
                    // copied into the cache under its name, whatever the command's result, before
                    // the written values themselves are cached below.
                    if (_command.CommandNumber == 139)
                    {
                        foreach (var response in _command.Responses)
                        {
                            SetCachedParameterData(response.Name, response.Value);
                        }
                    }
                    foreach (var _value in requestItems)
                    {
                        // The item is found again in the original collection so its position can
                        // be used as the index into the caller's results array.
                        value = itemsToWrite[_value.Name];
                        if(value != null)
                        {
                            index = itemsToWrite.IndexOf(value);
                            // Items not found, or whose position lies beyond the array, are
                            // skipped, and so are their cache updates.
                            if (index != -1 && results != null && index < results.Length)
                            {
                                result = results[index];
                                result.StatusCode = cmdResult;
                                if (StatusCode.IsGood(cmdResult))
                                {
                                    // Caching happens only for items that also received a result
                                    // slot, and only on a Good command result.
                                    SetCachedParameterData(_value.Name, _value.Value);
                                }
                            }
                        }
                    }
                    if (StatusCode.IsError(cmdResult))
                    {
                        status = cmdResult;
                    }
                }
                finally
                {
                    // The command is disposed here even when it was skipped or the write threw.
                    if (_command != null) _command.Dispose();
                }
            }
            return status;

        }

        /// <summary>
        /// Groups the variables in the item collection based on their HartCommand.
        /// </summary>
        /// <param name="itemCollection">The variable Items to group</param>
        /// <param name="cmdType">Indicates a read/write operation</param>
        /// <returns>A Dictionary of Items grouped under their HART command names</returns>
        public override Dictionary<string, List<string>> GroupVariablesByCommand(ItemCollection itemCollection, CommandType cmdType)
        {
            // Applies the same grouping as Read and Write, but as a separate call that sends no
            // command; the caller picks read or write mapping through cmdType.
            Dictionary<string, List<string>> collGroupedItems = new Dictionary<string, List<string>>();

            // A null collection or a missing configuration yields an empty dictionary instead of
            // an error.
            if (itemCollection == null) return collGroupedItems;

            foreach (Item item in itemCollection)
            {
                if (_Configuration == null)
                {
                    return collGroupedItems;
                }
                // Any cmdType other than Read is treated as a write and uses the write command
                // mapping.
                string commandName =
                    cmdType.Equals(CommandType.Read) ?
                    _Configuration.GetReadCommandNameForItem(item.Name) :
                    _Configuration.GetWriteCommandNameForItem(item.Name);
                // Items with no command are logged and left out of the result rather than failing
                // the whole grouping.
                if (string.IsNullOrEmpty(commandName))
                {
                    _Log.Error(string.Format("HartDataSource::GroupItemsByCommand:Command is not available for the item {0}", item.Name), LogType.Major);
                    continue;
                }
                if (collGroupedItems.ContainsKey(commandName))
                {
                    // Example: items A, A and B all mapped to command X give {X: [A, B]}, with a
                    // repeated name kept only once.
                    if (!collGroupedItems[commandName].Contains(item.Name)) collGroupedItems[commandName].Add(item.Name);
                }
                else
                {
                    List<string> items = new List<string>();
                    items.Add(item.Name);
                    collGroupedItems.Add(commandName, items);
                }
            }
            return collGroupedItems;
        }


        #endregion

        #region protected Methods
        /// <summary>
        /// Releases the unmanaged resources used by the Hart DataSource and optionally releases the
        /// managed resources 
        /// </summary>
        /// <param name="disposing">Indicates if managed resources are to be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the field after disposing it makes later Read or Write calls return Bad
                // instead of using a disposed configuration.
                if (_Configuration != null)
                {
                    _Configuration.Dispose();
                    _Configuration = null;
                }
            }
            // The base class is disposed after the configuration, whether or not managed resources
            // are being released.
            base.Dispose(disposing);
        }
        #endregion
    }
}
