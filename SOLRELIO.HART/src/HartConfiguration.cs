/*
 * Turns the loaded HART configuration into lookup tables and builds command objects from them.
 * Initialize walks commandSection. For each HartCommandDefinition, children with a Request element
 * supply write parameters, children with a Reply element supply read parameters, and other
 * children supply error definitions keyed by code. Each parameter is mapped to its command name,
 * so an item name resolves to a command. GetCommandByName then loads that command's class through
 * typeSection and constructs it with the data source, its definition, this configuration and the
 * logger. Initialize must run before any lookup, and Dispose empties and drops the tables.
 */
#region Using Directives

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using System.Collections.Generic;

#endregion

namespace SOLRELIO.HART
{
    /// <summary>
    /// Hart configuration class
    /// </summary>
    public class HartConfiguration : Configuration.Configuration
    { 
        #region Variables

        /// <summary>
        /// Datasource
        /// </summary>
        protected HartDataSource _DataSource = null;
        /// <summary>
        /// CommandDictionary which holds read commands
        /// </summary>
        private Core.CommandDictionary _ReadCommandDictionary = new Core.CommandDictionary();
        /// <summary>
        /// CommandDictionary which holds write commands
        /// </summary>
        private Core.CommandDictionary _WriteCommandDictionary = new Core.CommandDictionary();

        /// <summary>
        /// ParameterCollection which holds the parameter as a key and commandName as an associated value
        /// </summary>
        private Core.ParameterCollection _ReadParamCmdMap = new Core.ParameterCollection();
        /// <summary>
        /// ParameterCollection which holds the parameter as a key and commandName as an associated value
        /// </summary>
        private Core.ParameterCollection _WriteParamCmdMap = new Core.ParameterCollection();
        /// <summary>
        /// Dictionary which holds the command tag along with the corresponding commandDefinition object
        /// </summary>
        private Dictionary<string, HartCommandDefinition> _CommandTagCollection = new Dictionary<string, HartCommandDefinition>();

        #endregion

        #region C'tor

        /// <summary>
        /// Constructor for initiating Hart configuration, takes datasource, type and logger object
        /// as arguments
        /// </summary>
        /// <param name="dataSource">Hart Datasource object</param>
        /// <param name="typeLoader">Interface which helps in dynamically load the assembly</param>
        /// <param name="logger">Logger object which helps in logging purpose across the server</param>
        public HartConfiguration(HartDataSource dataSource, ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
            // The data source is not used by this class itself; it is only handed to each command
            // that GetCommandByName constructs.
            _DataSource = dataSource;
        }

        #endregion

        #region Overrides methods

        /// <summary>
        /// Overrides method from the base class which is called after loading the configuration file 
        /// Reads the 'Commands' section from the Hart configuration and updates data structures with command details
        /// </summary>
        public override void Initialize()
        {
            // If commandSection is missing or has no children, an error is logged and every table
            // stays empty, so later name lookups return an empty string and GetCommandByName
            // returns null.
            IConfigurationElement commandSection = base.GetElement("commandSection");
            if ((commandSection == null) || (commandSection.Children.Count == 0))
            {
                _Log.Error("HartConfiguration::Initialize: Command section is not defined in HART Configiuration Xml.");
                return;
            }
            foreach (IConfigurationElement element in commandSection.Children)
            {
                // Null children are skipped; every other element goes to AddCommandTag, which logs
                // and ignores any that is not a HartCommandDefinition.
                if (element == null)
                    continue;
                AddCommandTag(element);
            }
        }

        #region HartCommand Helper

        /// <summary>
        /// Adds the commands to either commandCollection or ErroCollection
        /// </summary>
        /// <param name="commandDefinition">Command element</param>
        private void AddCommandTag(IConfigurationElement commandDefinition)
        {
            if (commandDefinition == null)
            {
                _Log.Error("HartConfiguration::AddCommandTag:HART Command Definition is null");
                return;
            }
            // Only HartCommandDefinition elements are registered; elements of other types are
            // logged and dropped without touching any table.
            if (!(commandDefinition is HartCommandDefinition))
            {
                _Log.Error("HartConfiguration::AddCommandTag:Definition " + commandDefinition.Name + " is not HartCommandDefinition type");
                return;
            }
            HartCommandDefinition commandDefn = commandDefinition as HartCommandDefinition;
            foreach (ConfigurationElement element in commandDefn.Children)
            {
                if (element == null)
                    continue;
                // A child with both Request and Reply is registered in both directions; a child
                // with neither is treated as a list of status definitions.
                if (element.ContainsElement("Request") || element.ContainsElement("Reply"))
                {
                    ConfigurationElement writeElement = element.GetElement("Request") as ConfigurationElement;
                    if (writeElement != null)
                    {
                        // If one command has several children with Request, each call replaces the
                        // earlier parameter list in the write dictionary, though every parameter
                        // stays in the write map.
                        AddWriteCommandToDictionary(writeElement.Children, commandDefn);
                    }
                    ConfigurationElement readElement = element.GetElement("Reply") as ConfigurationElement;
                    if (readElement != null)
                    {
                        AddReadCommandToDictionary(readElement.Children, commandDefn);
                    }
                }
                else
                {
                    // The direct cast throws InvalidCastException for a child that is not an
                    // ErrorDefinition; the null test below only catches null entries.
                    foreach (IConfigurationElement statusElement in element.Children)
                    {
                        ErrorDefinition errorDef = (ErrorDefinition)statusElement;
                        if (errorDef == null)
                            continue;
                        // Keyed by numeric code so a definition can be fetched by its code; a
                        // repeated code makes Dictionary.Add throw ArgumentException.
                        commandDefn.CommandStatus.Add(errorDef.Code, errorDef);
                    }
                }
            }
            // Registered only after all children are processed, so its parameters are already
            // mapped; a repeated command name makes Dictionary.Add throw ArgumentException here,
            // and that exception leaves Initialize uncaught.
            _CommandTagCollection.Add(commandDefn.Name, commandDefn);
        }
        /// <summary>
        /// Add the commands, which can be performed, to the CommandDictionary
        /// </summary>
        /// <param name="elementCollection">childs of the command element i.e all parameters</param>
        /// <param name="commandDefintion">Command definition object</param>
        private void AddReadCommandToDictionary(ReadOnlyObservableConfigurationElementCollection elementCollection, HartCommandDefinition commandDefintion)
        {
            // The list is built fresh per call and becomes the command's entry, so the dictionary
            // holds the parameters of the last Reply seen for that command.
            List<Core.IParameter> paramCollection = new List<Core.IParameter>();
            if (elementCollection == null || commandDefintion == null)
            {
                _Log.Error("HartConfiguration::AddReadCommandToDictionary:Argument elementCollection is null or commandDefintion is null, failed to add command to Dictionary");
                return;
            }
            foreach (ConfigurationElement argElement in elementCollection)
            {
                if (argElement == null)
                    continue;
                // Children that are not HartParamDefinition are skipped silently, with no log
                // entry.
                HartParamDefinition paramDefinition = argElement as HartParamDefinition;
                if (paramDefinition == null)
                    continue;
                // Copies each layout field of the definition into a runtime HartParameter; name,
                // data type and length go through the constructor, and the logger is shared.
                Core.IParameter param = new HartParameter(paramDefinition.Name,paramDefinition.DataType,paramDefinition.Length,_Log)
                {
                    Index = paramDefinition.Index,
                    Bitmask = paramDefinition.Bitmask,
                    ShiftLeft = paramDefinition.ShiftLeft,
                    ShiftRight = paramDefinition.ShiftRight,
                    Value = paramDefinition.Value,
                    Group=paramDefinition.Group,
                    Position=paramDefinition.Position,
                    IsConstantParam=paramDefinition.IsConstantParam,
                    BitPosition=paramDefinition.BitPosition,
                    ProcessItemName = paramDefinition.ProcessItemName
                };
                paramCollection.Add(param);
                // Each parameter is mapped to its command name even when the command is left out
                // of the read dictionary below.
                _ReadParamCmdMap.Add(param, commandDefintion.Name);
            }
            // Commands whose Access is exactly "ReadWrite" (case-sensitive) keep their parameters
            // in the read map but get no read dictionary entry; a null Access does not equal
            // "ReadWrite", so that command is added.
            if (commandDefintion.Access != "ReadWrite")
            {
                // An existing entry is overwritten instead of added, so repeated Reply blocks for
                // one command do not throw.
                if (_ReadCommandDictionary.ContainsKey(commandDefintion.Name))
                {
                    _ReadCommandDictionary[commandDefintion.Name] = paramCollection;
                }
                else
                {
                    _ReadCommandDictionary.Add(commandDefintion.Name, paramCollection);
                } 
            }
        }
        /// <summary>
        /// Add the commands, which can be performed, to the CommandDictionary
        /// </summary>
        /// <param name="elementCollection">childs of the command element i.e all parameters</param>
        /// <param name="commandDefintion">Command definition object</param>
        private void AddWriteCommandToDictionary(ReadOnlyObservableConfigurationElementCollection elementCollection, HartCommandDefinition commandDefintion)
        {
            List<Core.IParameter> paramCollection = new List<Core.IParameter>();
            if ((elementCollection == null) || (commandDefintion == null))
            {
                _Log.Error("HartConfiguration::AddWriteCommandToDictionary:Argument elementCollection is null or commandDefinition is null, failed to add command to Dictionary");
                return;
            }
            foreach (ConfigurationElement argElement in elementCollection)
            {
                if (argElement == null)
                    continue;
                HartParamDefinition paramDefinition = argElement as HartParamDefinition;
                if (paramDefinition == null)
                    continue;
                Core.IParameter param = new HartParameter(paramDefinition.Name,paramDefinition.DataType,paramDefinition.Length,_Log )
                {
                    Index = paramDefinition.Index,
                    Bitmask = paramDefinition.Bitmask,
                    ShiftLeft = paramDefinition.ShiftLeft,
                    ShiftRight = paramDefinition.ShiftRight,
                    Value = paramDefinition.Value,
                    Group=paramDefinition.Group,
                    Position=paramDefinition.Position,
                    IsConstantParam=paramDefinition.IsConstantParam,
                    BitPosition=paramDefinition.BitPosition,
                    ProcessItemName = paramDefinition.ProcessItemName
                };
                paramCollection.Add(param);
                _WriteParamCmdMap.Add(param, commandDefintion.Name);
            }
            // Unlike the read side there is no Access filter: each command with a Request block
            // gets a write dictionary entry, replacing any earlier one.
            if (_WriteCommandDictionary.ContainsKey(commandDefintion.Name))
            {
                _WriteCommandDictionary[commandDefintion.Name] = paramCollection;
            }
            else
            {
                _WriteCommandDictionary.Add(commandDefintion.Name, paramCollection);
            }
        }

        #endregion

        /// <summary>
        /// Hart Command Factory
        /// </summary>
        /// <param name="commandTypeName">Command type</param>
        /// <returns>Type</returns>
        private System.Type GetCommandType(string commandTypeName)
        {
            System.Type commandType = null;
            // Returns null after logging in each failure case: no typeSection, no entry for the
            // name, or an entry without a Type string.
            Section typeSection = base.GetSection("typeSection");
            if (typeSection == null)
            {
                _Log.Error("HartConfiguration::GetCommandType:Failed to get CommandType, unable to retain type for command " + commandTypeName);
                return commandType;
            }
            if (typeSection.ContainsElement(commandTypeName))
            {
                // The type name in the command definition is a key into typeSection, whose entry
                // holds the type string handed to the loader.
                TypeDefinition typeDefinition = typeSection.GetElement(commandTypeName) as TypeDefinition;
                if (typeDefinition == null || typeDefinition.Type == null)
                {
                    _Log.Error("HartConfiguration::GetCommandType:Failed to get CommandType, typeDefintion is empty for command " + commandTypeName);
                    return commandType;
                }
                // Whatever the loader returns is passed back unchecked, and the caller handles a
                // null result.
                commandType = _TypeLoader.LoadType(typeDefinition.Type);
            }
            else
            {
                _Log.Error("HartConfiguration::GetCommandType:Typesections doesn\'t have the command type : " +
                          commandTypeName + " ");
            }
            return commandType;
        }

        #endregion

        /// <summary>
        /// Retrieve Command by name
        /// </summary>
        /// <param name="commandName">Command Name</param>
        /// <returns>HartCommand</returns>
        public HartCommand GetCommandByName(string commandName)
        {
            HartCommand retVal = null;
            // Lookup is by the exact command name registered from each definition's Name during
            // Initialize.
            if (_CommandTagCollection.ContainsKey(commandName))
            {
                HartCommandDefinition commandDefintion = _CommandTagCollection[commandName];
                if (string.IsNullOrEmpty(commandDefintion.Type))
                {
                    _Log.Error("HartConfiguration::GetCommandByName:Command Type Value is not defined for the command " + commandName);

                    return retVal;
                }
                // Resolution takes two steps: the definition's Type names a typeSection entry, and
                // that entry names the class to load.
                System.Type commandType = GetCommandType(commandDefintion.Type);
                if (commandType == null)
                {
                    _Log.Error("HartConfiguration::GetCommandByName: Command Type is null for command " + commandName);
                    return retVal;
                }
                try
                {
                    // A new command is built on every call. The four arguments select a public
                    // constructor taking data source, definition, configuration and logger, as
                    // DeviceStatusReadCommand has, and a class without one throws
                    // MissingMethodException, which is caught below.
                    object obj = System.Activator.CreateInstance(commandType, _DataSource, commandDefintion, this,_Log);
                    if (obj != null && obj is HartCommand)
                    {
                        retVal = obj as HartCommand;
                        // A command whose Initialize returns false is discarded, and null is
                        // returned.
                        bool result = retVal.Initialize();
                        if (!result)
                        {
                            _Log.Error("HartConfiguration::GetCommandByName:Failed to initialize the command " + commandName);
                            return null;
                        }
                    }
                    else
                        _Log.Error("HartConfiguration::GetCommandByName:Created command instance of command " + commandName + " is not a HartCommmand");
                }
                catch (System.Exception ex)
                {
                    // An exception from loading, constructing or initializing is logged and not
                    // rethrown.
                    _Log.Exception("HartConfiguration::GetCommandByName:Failed to create instance for Command " + commandName, ex);
                }
            }
            else
            {
                _Log.Error("HartConfiguration::GetCommandByName:Command " + commandName + " is not defined or not available in CommanDictionary");
            }
            return retVal;
        }

        /// <summary>
        /// Retrieve the command name based on the parameter name to read
        /// </summary>
        /// <param name="itemName">Item name to read</param>
        /// <returns>Command Tag</returns>
        public string GetReadCommandNameForItem(string itemName)
        {
            string retVal = string.Empty;
            // Scans all mapped read parameters linearly, comparing names case-sensitively; the
            // first match whose command is in the read dictionary wins.
            foreach (Core.IParameter param in _ReadParamCmdMap.Keys)
            {
                if (param == null)
                    continue;
                if (!param.Name.Equals(itemName))
                    continue;
                retVal = _ReadParamCmdMap[param];
                // A match whose command has no read entry (a ReadWrite command) is kept but the
                // scan goes on. If item PV maps first to ReadWrite command 3 and later to command
                // 1, the result is 1; if only command 3 matches, 3 is returned; no match gives an
                // empty string.
                if (_ReadCommandDictionary.ContainsKey(retVal))
                {
                    break;
                }
            }
            return retVal;

        }

        /// <summary>
        /// Retrieve the command name based on the parameter name to write
        /// </summary>
        /// <param name="itemName">Item name to write</param>
        /// <returns>Command Tag</returns>
        public string GetWriteCommandNameForItem(string itemName)
        {
            // The same scan for writes; each command in the write map also has a write dictionary
            // entry, so the first matching parameter decides, and no match gives an empty string.
            string retVal = string.Empty;
            foreach (Core.IParameter param in _WriteParamCmdMap.Keys)
            {
                if (param == null) continue;
                if (!param.Name.Equals(itemName))
                    continue;
                retVal = _WriteParamCmdMap[param];
                if (_WriteCommandDictionary.ContainsKey(retVal))
                {
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Dispose the managed and Unmanaged resources used
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The tables are released only when disposing; after that they are null, so the
            // instance must not be used for lookups.
            if (disposing)
            {
                // The data source reference is dropped but not disposed, so its lifetime stays
                // with whoever created it.
                if (_DataSource != null)
                {
                    _DataSource = null;
                }
                if (_CommandTagCollection != null)
                {
                    _CommandTagCollection.Clear();
                    _CommandTagCollection = null;
                }
                if (_ReadParamCmdMap != null)
                {

                    // The parameter maps and command dictionaries are disposed as well as nulled,
                    // while the command tag dictionary is only cleared.
                    _ReadParamCmdMap.Dispose();
                    _ReadParamCmdMap = null;
                }
                if (_WriteParamCmdMap != null)
                {
                    _WriteParamCmdMap.Dispose();
                    _WriteParamCmdMap = null;
                }

                if (_ReadCommandDictionary != null)
                {

                    _ReadCommandDictionary.Dispose();
                    _ReadCommandDictionary = null;
                }
                if (_WriteCommandDictionary != null)
                {
                    _WriteCommandDictionary.Dispose();
                    _WriteCommandDictionary = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
