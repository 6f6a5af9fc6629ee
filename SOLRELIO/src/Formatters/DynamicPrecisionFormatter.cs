/*
 * Formats values with a number of decimal places read at runtime from another device variable.
 * InitializeFormatter finds, in the device configuration, the variable definition bound to this
 * formatter, takes the name of its dynamic precision variable and reads that variable once
 * asynchronously; on client devices it also subscribes to later changes. The integer precision
 * lives in _PrecisionVariableValue, which the read callback, the change handler and Format all
 * write. Format turns that number into a pattern through GetPrecision and hands it to
 * SOLRELIOUtility.FormatFloat, returning plain value.ToString() on each failure path after the
 * null check.
 */
namespace SOLRELIO.Formatters
{
    using System;
    using System.Linq;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using SOLRELIO.Util;
    public class DynamicPrecisionFormatter : FormatterBase
    {
        #region Fields

        private IVariable _PrecisionVariable;

        /// <summary>
        /// -1 means no precision has been read yet; GetPrecision rejects it, so Format then returns
        /// the unformatted string.
        /// </summary>
        private int _PrecisionVariableValue = -1;

        /// <summary>
        /// Name of the configuration section searched for the variable definition that uses this
        /// formatter.
        /// </summary>
        public string _VariableSection = "variableSection";

        #endregion

        #region Constructor

        public DynamicPrecisionFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {

        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Initialize Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            // This and the next three early returns leave _IsInitialized false and raise no
            // OnFormatterInitialized.
            if (this._Device == null || this._Device.FDADeviceConfiguration == null)
            {
                this._Log.Error("PrecisionFormatter::Initialize: Failed to initialize Precsion Formatter. Device or FDA Configuration object is Null", LogType.Application);
                return;
            }

            ItemCollection itemCollection = new ItemCollection();

            Section varSection = this._Device.FDADeviceConfiguration.GetSection(this._VariableSection);

            if (varSection == null)
            {
                this._Log.Error("FDADeviceConfiguration :: GetPrecisionVariables : Variable Section is null", LogType.Application);
                return;
            }

            // Takes the first VariableDefinition whose Formatter equals this definition's name;
            // children of other types are skipped by the ternary.
            IConfigurationElement configurationElement = varSection.Children.Where(V => (V is VariableDefinition) ? (V as VariableDefinition).Formatter.Equals(this._Definition.Name) : false).FirstOrDefault();

            if (configurationElement == null)
            {
                this._Log.Error(string.Format("FDADeviceConfiguration::GetPrecisionVariables:Unable to get the variable definition for the formatter Item {0} ", this._Definition.Name), LogType.Application);
                return;
            }

            VariableDefinition varDefinition = configurationElement as VariableDefinition;

            if (varDefinition == null)
            {
                this._Log.Error("PrecisionFormatter::InitializeFormatter:Failed to initialize the formatter, ConfigurationElement is not a VariableDefintion", LogType.Application);
                return;
            }

            string precisionVariable = varDefinition.DynamicPrecision;
            // With no precision variable configured the formatter still counts as initialized,
            // keeping -1, so Format returns value.ToString().
            if (string.IsNullOrEmpty(precisionVariable))
            {
                this._IsInitialized = true;
                this.OnFormatterInitialized();
                return;
            }

            itemCollection.Add(new Item(precisionVariable));

            // The callback runs after this method returns, so a Format call made before it
            // completes still sees -1 and returns the plain string.
            this._Device.ReadAsync(new OperationContext() { Priority = Core.Priorities.High, OperationMode = this._Device.OperationMode }, itemCollection, delegate(ReadResponse readResponse)
            {
                // Each exit from the callback marks the formatter initialized and raises the
                // event, even on failure, so listeners are never left waiting once the read
                // answers.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    this._Log.Error("PrecisionFormatter::InitializeFormatter:Failed to initialize the formatter, readResponse or resultCollection is null", LogType.Application);
                    this._IsInitialized = true;
                    this.OnFormatterInitialized();
                    return;
                }

                if (!readResponse.ResultCollection.Contains(precisionVariable) || readResponse.ResultCollection[precisionVariable].Value == null)
                {
                    this._Log.Error(string.Format("PrecisionFormatter::InitializeFormatter:Failed to initialize the formatter, response collection doesn't have the precisionVariable {0}", precisionVariable), LogType.Application);
                    this._IsInitialized = true;
                    this.OnFormatterInitialized();
                    return;
                }

                // The result is parsed via its string form, e.g. a value of 3 gives "3" and then
                // 3; when parsing fails, int.TryParse writes 0 into the field.
                if (!int.TryParse(readResponse.ResultCollection[precisionVariable].Value.ToString(), out this._PrecisionVariableValue))
                {
                    this._Log.Error("PrecisionFormatter::InitializeFormatter: Precision Value is not able to convert to integer type", LogType.Application);
                    this._IsInitialized = true;
                    this.OnFormatterInitialized();
                    return;
                }

                // Only client devices get a variable object and change notifications; other
                // devices keep the value from this single read.
                if (this._Device is IClientDevice)
                {
                    this._PrecisionVariable = (this._Device as IClientDevice).GetOrCreateVariable(precisionVariable);
                    if (this._PrecisionVariable == null)
                    {
                        this._Log.Error(string.Format("PrecisionFormatter::InitializeFormatter:Unable to get Variable item for precisionVariable {0}", precisionVariable), LogType.Application);
                        this._IsInitialized = true;
                        this.OnFormatterInitialized();
                        return;
                    }

                    // Keeps _PrecisionVariableValue current when the precision variable changes
                    // after initialization.
                    this._PrecisionVariable.ValueChanged += new ValueChangedDelegate(this.Variable_ValueChanged);
                }

                this._IsInitialized = true;
                this.OnFormatterInitialized();
                return;
            });
        }

        /// <summary>
        /// On precision variable value change, stores the new precision value.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="args">ValueChangedEventArgs</param>
        private void Variable_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args == null || args.Value == null)
            {
                this._Log.Error("PrecisionFormatter::Variable_ValueChanged:EventArgs or Value is null", LogType.Application);
                return;
            }

            // As with any int.TryParse, a non-numeric value sets the field to 0, so the previous
            // precision is not kept.
            bool ret = int.TryParse(args.Value.ToString(), out this._PrecisionVariableValue);

            if (!ret)
            {
                this._Log.Error("PrecisionFormatter::InitializeFormatter: Precision Value is not able to convert to integer type", LogType.Application);
                return;
            }
        }

        /// <summary>
        /// precisionVariable is used only for the emptiness check and log text; the precision
        /// actually applied comes from the stored field or _PrecisionVariable.
        /// </summary>
        public override string Format(object value, string precisionVariable)
        {
            string formattedValue = string.Empty;
            if (value == null)
            {
                this._Log.Error(string.Format("PrecisionFormatter::Format:Failed to format dynamic precision variable. PrecisionVariable {0} value is Null", precisionVariable), LogType.Application);
                return formattedValue;
            }

            // From here on each failure returns this plain string form rather than an empty one.
            formattedValue = value.ToString();

            if (string.IsNullOrEmpty(precisionVariable))
            {
                this._Log.Debug(string.Format("PrecisionFormatter::Format: Failed to format dynamic precision variable. PrecisionVariable {0} is Null or Empty", precisionVariable), LogType.Application);
                return formattedValue;
            }

            if (this._Device == null)
            {
                this._Log.Error(string.Format("PrecisionFormatter::Format: Failed to format dynamic precision variable. Device object for variable {0} is Null", precisionVariable), LogType.Application);
                return formattedValue;
            }

            // On client devices the current Value of the subscribed variable is re-parsed on every
            // call, so a variable that could not be obtained during initialization stops
            // formatting here.
            if (this._Device is IClientDevice)
            {
                if (this._PrecisionVariable == null || this._PrecisionVariable.Value == null)
                {
                    this._Log.Error("PrecisionFormatter::Format: Failed to format. Unable to get the precisionVariable and value", LogType.Application);
                    return formattedValue;
                }

                if (!int.TryParse(this._PrecisionVariable.Value.ToString(), out this._PrecisionVariableValue))
                {
                    this._Log.Error(string.Format("PrecisionFormatter::Format: Failed to format. Value {0} is not able to convert to integer type", this._PrecisionVariable.Value.ToString()), LogType.Application);
                    return formattedValue;
                }
            }

            // For example a stored precision of 3 yields the pattern "0.000" passed to
            // FormatFloat.
            string precision = this.GetPrecision(this._PrecisionVariableValue);
            if (string.IsNullOrEmpty(precision))
            {
                this._Log.Error(string.Format("PrecisionFormatter::Format: Failed to to format dynamic precision variable. Format string for variable is Null or Empty"), LogType.Application);
                return formattedValue;
            }

            formattedValue = SOLRELIOUtility.FormatFloat(value, precision, this._Log);
            // The unformatted string was overwritten above, so on this path the empty result from
            // FormatFloat is what the caller gets.
            if (string.IsNullOrEmpty(formattedValue))
            {
                string variableName = this._PrecisionVariable != null ? this._PrecisionVariable.Name : precisionVariable;
                this._Log.Error(string.Format("PrecisionFormatter::Format: Failed to to format dynamic precision variable. Unable to format dynamic precision value for variable {0}", variableName), LogType.Application);
                return formattedValue;
            }

            return formattedValue;
        }

        #endregion

        #region  Private Functions

        /// <summary>
        /// Gets the Precision
        /// </summary>
        /// <param name="precisionValue">Int Value</param>
        /// <returns>Precision format string</returns>
        private string GetPrecision(int precisionValue)
        {
            // Rejects the "not yet read" marker so Format falls back to the plain string.
            if (precisionValue == -1)
            {
                _Log.Error("PrecisionFormatter::GetPrecision: Dynamic Precision value is not valid", LogType.Application);
                return string.Empty;
            }

            // Values 0 to 4 map to a pattern with that many zeros after the point (0 gives "0", 2
            // gives "0.00"); any other value, such as 7 or -2, gets five decimals.
            string result = "0.00000";

            if (precisionValue == 0)
            {
                result = "0";
            }
            else if (precisionValue == 1)
            {
                result = "0.0";
            }
            else if (precisionValue == 2)
            {
                result = "0.00";
            }
            else if (precisionValue == 3)
            {
                result = "0.000";
            }
            else if (precisionValue == 4)
            {
                result = "0.0000";
            }
            else
            {
                result = "0.00000";
            }

            return result;
        }
        #endregion
    }
}
