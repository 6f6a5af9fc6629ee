/*
 * Derives one device-status text from several boolean items configured under ExpressionSection,
 * and refuses every write. Read takes the expression definition named by the first requested item
 * and gathers the items of each state definition under it. It reads them all in one synchronous
 * data source call, then walks the states by ascending Priority and reports the Value of the first
 * state with an item reading true. When no state is active the text stays "Good". The status code
 * returned and stored on the result is the data source read's status, or Bad when a configuration
 * lookup fails.
 */
#region Using Directives

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace SOLRELIO.HART
{
    /// <summary>
    /// Device Status Command type, responsible for performing device status operations
    /// </summary>
    public class DeviceStatusReadCommand : HartCommand
    {
        /// <summary>
        /// Hart config object
        /// </summary>
        private HartConfiguration _Config = null;
        /// <summary>
        /// Constructor for initializing device status reader command, takes database source, command definition, config and logger as 
        /// arguments
        /// </summary>
        /// <param name="dataSource">Hart database source</param>
        /// <param name="commandDefinition">Hart command definition</param>
        /// <param name="config">Hart configuration</param>
        /// <param name="logger">Logger object</param>
        public DeviceStatusReadCommand(
          IDataSource dataSource,
          HartCommandDefinition commandDefinition,
          HartConfiguration config,
          ILogger logger) : base(dataSource, 
            commandDefinition, config, logger)
        {
            // Kept as the concrete HartConfiguration, which Read needs for GetSection; the base
            // constructor receives the same object.
            _Config = config;
        }

        /// <summary>
        /// Read the operational status of the device from ExpressionSection
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead">Items to read</param>
        /// <param name="values">Values to read</param>
        /// <param name="diagnosticInfo">Diagnostic information</param>
        /// <returns>StatusCode</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Stores the caller's context in the inherited field; the data source read below uses
            // its own new synchronous context instead.
            _Context = context;
            StatusCode retVal = StatusCode.Bad; 
            // Only the first requested item is handled, and its name selects both the result entry
            // and the expression definition.
            string fullPath = itemsToRead.FirstOrDefault().Name;
            values = new ItemValueResultCollection();
            // The result starts as the text "Good" with status Bad and is added before any lookup,
            // so each early return still hands back exactly one entry carrying Bad.
            ItemValueResult value = new ItemValueResult(fullPath) { Value = "Good", StatusCode = StatusCode.Bad } ;
            if (value != null)
            {
                values.Add(value);
            }
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection itemCollection = new ItemCollection();
            // The section name is fixed; a configuration without ExpressionSection makes every
            // read end with Bad.
            Section stateSection = _Config.GetSection("ExpressionSection");
            if (stateSection == null)
            {
                _Log.Error("DeviceStatusReadCommand::Read:ExpressionSection is not defined in Hart Configuration xml");
                return StatusCode.Bad;
            }

            // Elements in the section are keyed by the full item path; a missing element and an
            // element of another type both give null here.
            ExprCommandDefinition expressionCommandDefinition =
                    stateSection.GetElement(fullPath) as ExprCommandDefinition;
            if (expressionCommandDefinition == null)
            {
                _Log.Error(string.Format(
                    "DeviceStatusReadCommand::Read:Unable to get expressionCommandDefinition for the item {0}",
                    fullPath));
                return StatusCode.Bad;
            }
            // Cast is lazy, so a child that is not a DeviceStateDefinition throws
            // InvalidCastException when the loops below enumerate, not on this line.
            IEnumerable<DeviceStateDefinition> stateDefinitionCollection = expressionCommandDefinition.GetChildren().Cast<DeviceStateDefinition>();
            if (stateDefinitionCollection != null)
            {
                // Gathers the item names of all states into one request so the device is read once
                // rather than once per state; an item listed under several states is requested
                // once per listing.
                foreach (DeviceStateDefinition stateDefinition in stateDefinitionCollection.OrderBy(p => p.Priority))
                {
                    if (stateDefinition == null)
                        continue;
                    foreach (ItemDefinition itemDef in stateDefinition.GetChildren())
                    {
                        if (itemDef == null)
                            continue;
                        Item item = new Item(itemDef.Name);
                        itemCollection.Add(item);
                    }
                }
                // With no items configured the read is skipped, and the method returns Bad with
                // the text still "Good".
                if (itemCollection.Count > 0)
                {
                    ItemValueResultCollection itemValueResultCollection = new ItemValueResultCollection();
                    // A fresh context in Sync mode is used so the results are filled in when Read
                    // returns; diagnosticInfo is replaced by the data source's collection.
                    retVal = _DataSource.Read(new OperationContext() { OperationMode = OperationMode.Sync }, itemCollection, out itemValueResultCollection, out diagnosticInfo);
                    // The data source status becomes the result status even when no state matches,
                    // so a failed read can report the text "Good" with a Bad code.
                    value.StatusCode = retVal;
                    // The lowest Priority number wins: with Fault at 1 and Warning at 2 both
                    // active, the result text is Fault's Value and Warning is never checked.
                    foreach (DeviceStateDefinition stateDefinition in stateDefinitionCollection.OrderBy(p => p.Priority))
                    {
                        if (stateDefinition == null)
                            continue;
                        bool isAlert = IsAlertActive(stateDefinition, itemValueResultCollection);
                        if (isAlert==true)
                        {
                            value.Value = stateDefinition.Value;
                            value.StatusCode = retVal;
                            break;
                        }
                    }
                }
            }
            // Returns the data source status, not whether any state matched.
            return retVal;
        }
        /// <summary>
        /// Checks if alert is active
        /// </summary>
        /// <param name="stateDefinition"></param>
        /// <param name="valueResultCollection"></param>
        /// <returns></returns>
        private bool IsAlertActive(DeviceStateDefinition stateDefinition, ItemValueResultCollection valueResultCollection)
        {
            bool retVal=false;
           
            // A state with no children list logs an error and counts as inactive.
            ReadOnlyObservableConfigurationElementCollection childCollection = stateDefinition.GetChildren();
            if (childCollection == null)
            {
                _Log.Error(string.Format("DeviceStatusReadCommand:IsAlertActive:Unable to check alert condition, Items are not present in {0} state",stateDefinition.Name));
                return retVal;
            }
            foreach (ItemDefinition itemDef in stateDefinition.GetChildren())
            {
                if (itemDef == null)
                    continue;
                // Results are matched to items by exact, case-sensitive name, and the first result
                // with that name is used.
                ItemValueResult itemValueRes = valueResultCollection.Where(IV => IV.Name.Equals(itemDef.Name)).FirstOrDefault();
                // Items missing from the results or holding a null value are skipped and do not
                // change the outcome.
                if (itemValueRes == null || itemValueRes.Value == null)
                {
                    continue;
                }
                // TryParse overwrites retVal on each item: "True" or " true " gives true and ends
                // the scan, while "1", "yes" or other non-boolean text gives false, so a state is
                // active only if some item reads as a boolean true.
                bool.TryParse(itemValueRes.Value.ToString(), out retVal);
                if (retVal)
                    break;
            }
            return retVal;

        }

        /// <summary>
        /// The device status is derived from other items and can not be written
        /// </summary>
        /// <returns>StatusCode.Bad</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Both out collections are null rather than empty, so callers must check them before
            // use.
            results = null;
            diagnosticInfo = null;
            _Log.Error("DeviceStatusReadCommand::Write: The device status can not be written");
            return StatusCode.Bad;
        }

    }
}
