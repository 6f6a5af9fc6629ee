/*
 * Serves device parameter reads and writes from an in-memory map of names to text instead of from
 * the instrument. The constructor resolves the device configuration from the container and then
 * seeds the map with each upload item's configured default by passing it through Write. Write
 * stores every value as its ToString() text. Read looks each name up through GetParameterValue,
 * which converts the stored text back to the type named in the item's VariableDefinition. The
 * configuration drives both seeding and every conversion, so without it the map starts empty and
 * every read of an item is Bad.
 */
namespace SOLRELIO.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SOLRELIO.Common;
    using SOLRELIO.Network;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Util;
    public class OfflineDataSource : DataSource
    {
        /// <summary>
        /// Members
        /// </summary>
        /// <remarks>no specific remarks</remarks>
        private Dictionary<string, string> _OfflineDataMap = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineDataSource"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="log">The log.</param>
        public OfflineDataSource(IDPIContainer container, ILogger log) : base(container, log)
        {
            // Order matters here: the map must exist and the configuration must be resolved before
            // LoadDefaultConfiguration runs, because it writes into the map and reads definitions
            // from the configuration.
            _OfflineDataMap = new Dictionary<string, string>();
            _FDAConfiguration = _Container.Resolve<FDADeviceConfiguration>();
            LoadDefaultConfiguration();
        }

        #region IDataSource Members
        
        /// <summary>
        /// Read the datasource
        /// </summary>
        /// <param name="context">Operation context object</param>
        /// <param name="itemsToRead">Items to Read</param>
        /// <param name="values">Results</param>
        /// <param name="diagnosticInfos">Diagnostic Information</param>
        /// <returns>Status</returns>
        /// <remarks>no specific remarks</remarks>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
         
            // A null request is logged but still returns Good, with empty value and diagnostic
            // collections.
            if (itemsToRead == null)
            {
                _Log.Error("OfflineDataSource:Read: No upload items found in FDA Configuration to read.", LogType.Application);
                return statusCode;
            }

            ItemValueResult ıvrItem;
            DiagnosticInfo diagInfo;
            
            // Null or unnamed items are skipped and get no entry. values and diagnosticInfos
            // therefore stay paired with each other, but they can be shorter than itemsToRead and
            // need not line up with it by index.
            foreach (Item item in itemsToRead)
            {
                if (item != null && !string.IsNullOrEmpty(item.Name))
                {
                    ıvrItem = new ItemValueResult() { Name = item.Name, StatusCode = (StatusCode)StatusCode.Good.Code };
                    diagInfo = new DiagnosticInfo { StatusCode = StatusCode.Good };
                    // Null means one of these: the name is not in the map, it has no definition,
                    // its type is unknown, or it held empty text for a type that needs a value. A
                    // failed parse instead returns a default such as false or 0, so that item
                    // stays Good.
                    ıvrItem.Value = GetParameterValue(item.Name);
                    if (ıvrItem.Value == null)
                    {
                        diagInfo.StatusCode = StatusCode.Bad;
                        diagInfo.AdditionalInfo = "Unable to find the offline data.";
                        ıvrItem.StatusCode = StatusCode.Bad;
                    }

                    values.Add(ıvrItem);
                    diagnosticInfos.Add(diagInfo);
                }
            }

            // The overall result is Bad when any single item is Bad. For example, three items with
            // one missing give Bad even though two values came back.
            statusCode = (values.Where(itemIRC => StatusCode.IsError(itemIRC.StatusCode)).FirstOrDefault() != null) ? StatusCode.Bad : StatusCode.Good;
            return statusCode;
        }

        /// <summary>
        /// Write the datasource
        /// </summary>
        /// <param name="context">Operation context object</param>
        /// <param name="itemsToWrite">Items to Write</param>
        /// <param name="results">Status</param>
        /// <param name="diagnosticInfos">Diagnostic Information</param>
        /// <returns>Results</returns>
        /// <remarks>no specific remarks</remarks>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos)
        {
            StatusCode statusCode = StatusCode.Good;
            // A null collection returns Good and leaves results and diagnosticInfos exactly as
            // they were passed in.
            if (itemsToWrite == null)
            {
                _Log.Error("OfflineDataSource::Write: No upload items found in FDA Configuration to write.", LogType.Application);
                return statusCode;
            }

            // Both arrays are sized to the input and filled in order through iIndex.
            results = new ItemResult[itemsToWrite.Count];
            diagnosticInfos = new DiagnosticInfo[itemsToWrite.Count];

            int iIndex = 0;

            ItemResult itmResult;
            DiagnosticInfo diagInfo;
            foreach (ItemValue ıv in itemsToWrite)
            {
                // A null or unnamed item stops the loop and the call returns Bad. This slot and
                // every later slot stay null, while the items before it are already stored.
                if (ıv == null || string.IsNullOrEmpty(ıv.Name))
                {
                    statusCode = StatusCode.Bad;
                    break;
                }

                itmResult = new ItemResult() { Name = ıv.Name, StatusCode = (StatusCode)StatusCode.Good.Code };
                
                // Set the results to the output results
                results.SetValue(itmResult, iIndex);

                diagInfo = new DiagnosticInfo() { StatusCode = StatusCode.Good };

                // Set the results to the output results
                diagnosticInfos.SetValue(diagInfo, iIndex);
                iIndex++;

                // A null value still gets a Bad result entry, the overall status becomes Bad, and
                // the loop goes on. The map is left unchanged for that name.
                if (ıv.Value == null)
                {
                    itmResult.StatusCode = StatusCode.Bad;
                    diagInfo.StatusCode = StatusCode.Bad;
                    statusCode = StatusCode.Bad;
                    continue;
                }

                string key = ıv.Name;
                // Values are kept as text and GetParameterValue parses them back by the
                // definition's DataType. Text that does not parse therefore reads back as that
                // type's default.
                string value = ıv.Value.ToString();

                // An existing name is overwritten, so the last write wins, including a write that
                // replaces a configured default.
                if (_OfflineDataMap.ContainsKey(key))
                {
                    _OfflineDataMap[key] = value;
                }
                else
                {
                    _OfflineDataMap.Add(key, value);
                }
            }

            return statusCode;
        }

        /// <summary>
        /// Gets the value of the parameter.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <returns>Returns the value in required data type</returns>
        /// <remarks>no specific remarks</remarks>
        private object GetParameterValue(string itemName)
        {
            // Stays null whenever no value can be produced, and Read turns a null into a Bad item.
            object value = null;
            if (_OfflineDataMap == null)
            {
                _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. OfflineDataMap is null.", itemName), LogType.Application);
                return value;
            }

            // Names never written, including upload items with no default, have no entry and read
            // as null.
            if (_OfflineDataMap.ContainsKey(itemName) == false)
            {
                return value;
            }

            string offlineDataValue = _OfflineDataMap[itemName];
            if (_FDAConfiguration == null)
            {
                _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. FDAConfiguration object is null.", itemName), LogType.Application);
                return value;
            }

            // The stored text alone is not enough: the definition's DataType picks the conversion
            // and, for Time, its FormatString picks the output text.
            VariableDefinition variableDef = _FDAConfiguration.GetVariableDefinition(itemName);
            if (variableDef == null)
            {
                return value;
            }

            bool bValue;
            byte byteValue;
            int intValue;
            uint uintValue;
            char[] charPackedValue;
            int i, j;
            uint packVal;
            int bitPos;
            byte packedChar;
            float floatValue;
            DateTime tValue;

            switch (variableDef.DataType)
            {
                case "Bool":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    // A device-style 0 or 1 is mapped to False or True first. bool.TryParse
                    // accepts True and False in any case but no other numbers, so "2" fails.
                    if (offlineDataValue == "0" || offlineDataValue == "1")
                    {
                        offlineDataValue = offlineDataValue == "0" ? "False" : "True";
                    }

                    bValue = false;
                    // On a failed parse the error is logged and false is returned, not null.
                    if (bool.TryParse(offlineDataValue, out bValue) == false)
                    {
                        _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. Value {1} is not able to convert to bool type.", itemName, offlineDataValue), LogType.Application);
                        return bValue;
                    }

                    value = bValue;
                    break;

                case "UInt8":
                case "Byte":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    // Only 0 to 255 parse, so "256" or "-1" is logged and returns 0.
                    if (byte.TryParse(offlineDataValue, out byteValue) == false)
                    {
                        _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. Value {1} is not able to convert to byte type.", itemName, offlineDataValue), LogType.Application);
                        return byteValue;
                    }

                    value = byteValue;
                    break;

                // All signed widths share int parsing, so the value is not checked against the
                // narrower range. For example, "200" is accepted for Int8.
                case "Int8":
                case "Int16":
                case "Int24":
                case "Int32":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    if (int.TryParse(offlineDataValue, out intValue) == false)
                    {
                        _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. Value {1} is not able to convert to integer type.", itemName, offlineDataValue), LogType.Application);
                        return intValue;
                    }

                    value = intValue;
                    break;

                case "UInt16":
                case "UInt24":
                case "UInt32":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    // Unsigned widths share uint parsing, so a leading minus fails, is logged and
                    // returns 0.
                    if (uint.TryParse(offlineDataValue, out uintValue) == false)
                    {
                        _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. Value {1} is not able to convert to unsigned integer type.", itemName, offlineDataValue), LogType.Application);
                        return uintValue;
                    }

                    value = uintValue;
                    break;

                case "String":
                    // The stored text is returned as is, including an empty string, so an empty
                    // String item still reads Good.
                    value = offlineDataValue;
                    break;

                case "Packed":
                    // Every three stored characters form 24 bits that are split into four 6-bit
                    // characters, so the output has (length + 2) / 3 * 4 slots. For example, 4
                    // stored characters give 8 output characters, with the last group padded by
                    // two '\0'. Empty text gives an empty string.
                    charPackedValue = new char[(offlineDataValue.Length + 2) / 3 * 4];
                    i = 0;
                    for (j = 0; j < offlineDataValue.Length;)
                    {
                        int groupEnd = j + 3;
                        packVal = 0;
                        for (; j < groupEnd; j++)
                        {
                            packVal = packVal << 8;
                            // Each stored character is shifted in as 8 bits, and positions past
                            // the end pad the group with '\0'.
                            packVal = packVal | (j < offlineDataValue.Length ? offlineDataValue[j] : '\0');
                        }

                        // The extra shift moves the 24 bits to the top of the 32-bit value, so the
                        // mask 0xFC000000 with a shift of 26 takes the highest six bits each
                        // round, and each << 6 brings up the next six.
                        packVal = packVal << 8;

                        for (bitPos = 0; bitPos < 4; bitPos++)
                        {
                            packedChar = (byte)((packVal & 0xFC000000) >> 26);
                            // Six-bit values with 0x20 set (0x20 to 0x3F) are kept as they are,
                            // and the others (0x00 to 0x1F) get 0x40 added. For example, 0x01
                            // becomes 0x41 'A' and 0x20 stays a space.
                            packedChar = ((packedChar & 0x20) == 32) ? packedChar : (byte)(packedChar | 0x40);
                            charPackedValue[i] = (char)packedChar;
                            packVal = packVal << 6;
                            i++;
                        }
                    }

                    // TrimEnd drops trailing whitespace, such as the spaces that come from the
                    // 6-bit value 0x20.
                    value = new string(charPackedValue).TrimEnd(); 
                    break;

                case "Float":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    // The literal NaN is returned as a string, not a float, so callers can get
                    // either type for a Float item.
                    if (offlineDataValue == "NaN")
                    {
                        value = offlineDataValue;
                        break;
                    }

                    floatValue = 0;
                    // float.TryParse uses the current culture, so the stored decimal separator
                    // must match it. A failure is logged and returns 0.
                    if (float.TryParse(offlineDataValue, out floatValue) == false)
                    {
                        _Log.Error(string.Format("OfflineDataSource:GetFormattedValue: Failed to get formatted value for the variable {0}. Value {1} is not able to convert to float type.", itemName, offlineDataValue), LogType.Application);
                        return floatValue;
                    }

                    value = floatValue;
                    break;

                case "Date":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    // Date text is not parsed; any non-empty text is returned unchanged.
                    value = offlineDataValue;
                    break;

                case "Time":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }

                    // The text is parsed with the current culture. A failure is logged and returns
                    // DateTime's default value, not null.
                    if (DateTime.TryParse(offlineDataValue, out tValue) == false)
                    {
                        _Log.Error(string.Format("OfflineDataSource :: GetFormattedValue : Failed to get formatted value for the variable {0} Value {1} is not able to convert to time type.", itemName, offlineDataValue), LogType.Application);
                        return tValue;
                    }

                    // Without a FormatString the parsed time is discarded and null is returned, so
                    // the item reads Bad.
                    if (string.IsNullOrEmpty(variableDef.FormatString))
                    {
                        break;
                    }

                    value = tValue.ToString(variableDef.FormatString);
                    break;
                case "HexDecimal":
                    if (string.IsNullOrEmpty(offlineDataValue))
                    {
                        break;
                    }
                    // HexDecimal text is returned unchanged when it is not empty.
                    value = offlineDataValue;
                    break;
                default:
                    // An unknown DataType gives null, so its items always read Bad.
                    value = null;
                    break;
            }

            return value;
        }

        #endregion

        /// <summary>
        /// Load the default values of upload parameter
        /// </summary>
        /// <remarks>no specific remarks</remarks>
        protected void LoadDefaultConfiguration()
        {
            // Runs from the constructor. With no configuration nothing is seeded, and every later
            // read of a name not yet written is Bad.
            if (_FDAConfiguration == null)
            {
                _Log.Error("OfflineDataSource::LoadDefaultConfiguration: Failed to Load default configuration. FDA Configuration object is null.", LogType.Application);
                return;
            }

            ItemCollection uploadItemCollection = _FDAConfiguration.GetUploadItemCollection();
            if (uploadItemCollection == null)
            {
                _Log.Info("OfflineDataSource::LoadDefaultConfiguration: No upload items found in FDA Configuration. No default data is updated for offline database", LogType.Application);
                return;
            }

            VariableDefinition variableDef;
            foreach (Item itm in uploadItemCollection)
            {
                // Only named items whose definition has a non-empty DefaultValue are seeded; all
                // other items stay absent from the map.
                if (itm != null && !string.IsNullOrEmpty(itm.Name))
                {
                    variableDef = GetVariableDefinition(itm.Name);
                    if (variableDef == null)
                    {
                        _Log.Error(string.Format("OfflineDataSource::LoadDefaultConfiguration: FDAVariable definition is not found for the item {0}", itm.Name), LogType.Application);
                        continue;
                    }

                    if (string.IsNullOrEmpty(variableDef.DefaultValue))
                    {
                        continue;
                    }

                    OperationContext context = new OperationContext();
                    ItemValue item = new ItemValue(itm.Name, variableDef.DefaultValue);
                    
                    ItemResult result = null;
                    DiagnosticInfo diagnosticInfo = null; 
                    // Defaults go through Write so they are stored as text in the same way as
                    // later writes.
                    StatusCode statusCode = Write(context, item, out result, out diagnosticInfo);

                    // A default that fails to write is logged and skipped, and the remaining items
                    // are still seeded.
                    if (StatusCode.IsError(statusCode))
                    {
                        _Log.Error(string.Format("OfflineDataSource::LoadDefaultConfiguration: Failed to write to Offline Database. Parameter {0} , Default Value {1}", itm.Name, variableDef.DefaultValue), LogType.Application);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        /// <remarks>no specific remarks</remarks>
        protected override void Dispose(bool disposing)
        {
            // Clearing and dropping the map means later reads log an error and return null values.
            // Base disposal runs whether or not the map was already gone.
            if (disposing && _OfflineDataMap != null)
            {
                _OfflineDataMap.Clear();
                _OfflineDataMap = null;
            }

            base.Dispose(disposing);
        }
    }
}
