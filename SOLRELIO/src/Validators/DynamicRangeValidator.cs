/*
 * Validates a numeric value against a range whose limits depend on the current value of another
 * device variable. InitializeValidator reads the dynamic range section of the device configuration
 * into two lookup tables. One is keyed by definition name, for definitions that name their
 * variable directly; the other is keyed by condition name, for definitions that pick a variable
 * through feature-set conditions. It then reads every referenced variable from the device before
 * reporting itself initialized. isValid follows the definition named by dependsOn, resolves which
 * variable applies, uses that variable's current value as the name of a range, and checks the
 * input against that range's limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.Client;

namespace SOLRELIO.Validators
{
    /// <summary>
    /// Validator to check the Dynamic range check in the configuration diferent flow rates and id.
    /// </summary>
    public class DynamicRangeValidator : Validator
    {
        /// <summary>
        /// The Dynamic range section stored in the _FDADeviceConfiguration configuration.
        /// </summary>
        private Section _DynamicRangeSection;
        /// <summary>
        /// Range definitions keyed by the dynamic range name.
        /// </summary>
        private Dictionary<string, List<RangeDefinition>> _DynamicRangeMap;
        /// <summary>
        /// Unique Dynamic range map using Condition Name
        /// </summary>
        private Dictionary<string, List<RangeDefinition>> _ConditionalDynamicRangeMap;
        /// <summary>
        /// Validator defintion of _DynamicRangeValidator.
        /// </summary>
        private DynamicRangeValidatorDefinition _DynamicRangeValidatorDefn;

        /// <summary>
        /// Name of the Dynamic section.
        /// </summary>
        private string _DynamicRangeSectionName = "dynamicRangeSection";

        /// <summary>
        /// Initializes a new instance of the DynamicRangeValidator class.
        /// </summary>
        /// <param name="device">Device whose feature has to be valided</param>
        /// <param name="logger">Logger instance</param>
        public DynamicRangeValidator(IClientDevice device,ILogger logger):base(device,logger)
        {
        }

        /// <summary>
        /// Sets the dynamic range validator definition.
        /// </summary>
        public override ValidatorDefinition Definition
        {
            // A definition of any other type becomes null through the as cast, and isValid then
            // returns false for every value.
            set
            {
                _DynamicRangeValidatorDefn = value as DynamicRangeValidatorDefinition;
            }
        }

        /// <summary>
        /// Intialize on all the required dependent variable before validation.
        /// </summary>
        public override void InitializeValidator()
        {
            // Both maps are rebuilt on every call, so repeating initialization discards earlier
            // entries before the section is read again.
            _DynamicRangeMap = new Dictionary<string, List<RangeDefinition>>();
            _ConditionalDynamicRangeMap = new Dictionary<string, List<RangeDefinition>>();
            if (_Device == null || _Device.FDADeviceConfiguration == null)
            {
                _Log.Error("DynamicRangeValidator::InitializeValidator: Failed to initialize validator. Device or FDADeviceConfiguration is Null", LogType.Application);
                // Initialization is still signalled as complete with true, so waiting code is not
                // blocked; with no section loaded, isValid later returns false.
                _IsInitialized = true;
                OnValidatorInitialized(true);
                return;
            }
            _DynamicRangeSection = _Device.FDADeviceConfiguration.GetSection(_DynamicRangeSectionName);
            if (_DynamicRangeSection == null)
            {
                _Log.Error("DynamicRangeValidator::InitializeValidator: Failed to initialize validator. Dynamic range section is Null", LogType.Application);
                _IsInitialized = true;
                OnValidatorInitialized(true);
                return;
            }
            ItemCollection dependentVariables = new ItemCollection();

            // The foreach casts each child to DynamicRangeDefinition, so the section must contain
            // only that type; null children are logged and skipped.
            foreach (DynamicRangeDefinition dynamicRange in _DynamicRangeSection.Children)
            {
                if (dynamicRange == null)
                {
                    _Log.Error("DynamicRangeValidator::InitializeValidator: Failed to initialize validator. Failed to get Dynamic Range definition in Dynamic range section", LogType.Application);
                    continue;
                }

                // If variableName is not defined, fetch variable which meets IncludeIf criteria from children (condition definition)
                if (string.IsNullOrEmpty(dynamicRange.variableName))
                {
                    // With no variable on the definition, each condition child supplies its own
                    // variable and range list, and every condition's variable is read, not only
                    // the one whose IncludeIf currently matches.
                    foreach (ConditionDefinition condition in dynamicRange.Children)
                    {
                        if (condition == null)
                        {
                            _Log.Error(string.Format("DynamicRangeValidator::InitializeValidator: Failed to initialize validator. Failed to get Condition Definition in Dynamic range definition for variable {0}", dynamicRange.variableName), LogType.Application);
                            continue;
                        }

                        // Add variableName to the Collection
                        if (!string.IsNullOrEmpty(condition.variableName) && !dependentVariables.Contains(condition.variableName))
                        {
                            // Each variable name is collected once, so a variable shared by
                            // several definitions is read a single time.
                            dependentVariables.Add(new Item(condition.variableName));
                        }

                        List<RangeDefinition> tempRangeDefinitions = new List<RangeDefinition>();
                        foreach (RangeDefinition range in condition.Children)
                        {
                            if (range == null)
                            {
                                _Log.Error(string.Format("DynamicRangeValidator::InitializeValidator: Failed to initialize validator. Failed to get Range Definition in Condition definition for variable {0}", dynamicRange.variableName), LogType.Application);
                                continue;
                            }
                            tempRangeDefinitions.Add(range);
                        }

                        // create map for each condition
                        // (key, value) | (condition, List<RangeDefinition>)
                        if (!_ConditionalDynamicRangeMap.ContainsKey(condition.Name))
                        {
                            // The conditional map is keyed by condition name alone across all
                            // definitions, so the first condition with a given name keeps its
                            // ranges, and a later condition "c1" under another definition is
                            // ignored.
                            _ConditionalDynamicRangeMap[condition.Name] = tempRangeDefinitions;
                        }
                    }
                }
                else 
                {
                    // Direct definitions take their ranges straight from their own children.
                    List<RangeDefinition> tempRangeDefinitions = new List<RangeDefinition>();
                    // Add variableName to the Collection
                    if (!dependentVariables.Contains(dynamicRange.variableName))
                    {
                        dependentVariables.Add(new Item(dynamicRange.variableName));
                    }

                    foreach (RangeDefinition range in dynamicRange.Children)
                    {
                        if (range == null)
                        {
                            _Log.Error(string.Format("DynamicRangeValidator::InitializeValidator: Failed to initialize validator. Failed to get Range Definition in Condition definition for variable {0}", dynamicRange.variableName), LogType.Application);
                            continue;
                        }
                        tempRangeDefinitions.Add(range);
                    }

                    // create map for each dynamicRange
                    // (key, value) | (DynamicRangeDefinition, List<RangeDefinition>)
                    if (!_DynamicRangeMap.ContainsKey(dynamicRange.Name))
                    {
                        // The map is keyed by definition name, which isValid later looks up
                        // through dependsOn; a repeated name keeps the first definition's ranges.
                        _DynamicRangeMap[dynamicRange.Name] = tempRangeDefinitions;
                    }
                }
            }

            if (dependentVariables.Count > 0)
            {
                // Reading the dependent variables at high priority fills their values on the
                // device so isValid can use them; initialization is only signalled from the
                // callback, after the read finishes.
                _Device.ReadAsync(new OperationContext() { Priority = Priorities.High, OperationMode = _Device.OperationMode }, dependentVariables,
                                    delegate(ReadResponse readResponse)
                                    {
                                        // An error status is only logged and initialization is
                                        // still marked complete; a null response is treated as
                                        // success.
                                        if (readResponse != null && StatusCode.IsError(readResponse.Status))
                                        {
                                            _Log.Error("DynamicRangeValidator :: InitializeValidators : Failed to initialize validators, error while reading items", LogType.Application);
                                        }
                                        _IsInitialized = true;
                                        OnValidatorInitialized(true);
                                    });
            }
            else
            {
                // With no variables to read, completion is signalled at once.
                _IsInitialized = true;
                OnValidatorInitialized(true);
            }
        }

        /// <summary>
        /// Provides the device feature validation functionality for the DynamicRange Validation
        /// </summary>
        /// <param name="value">value to validate against the dynamic range.</param>
        /// <returns>true if value in range, false otherwise.</returns>
        public override bool isValid(object value)
        {
            bool isValid = false;
            // Every early failure up to the variable lookup returns false, rejecting the value.
            if (value == null || _Device == null)
            {
                _Log.Error("DynamicRangeValidator::isValid: Failed to validate. value or Device is Null", LogType.Application);
                return isValid;
            }

            if (_DynamicRangeValidatorDefn == null)
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate. Dynamic range validator definition is Null for value {0}", value.ToString()), LogType.Application);
                return isValid;
            }

            string dependsOn = _DynamicRangeValidatorDefn.dependsOn;
            if (string.IsNullOrEmpty(dependsOn))
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate. dependsOn attribute is null or empty for value {0}", value.ToString()), LogType.Application);
                return isValid;
            }

            if (_DynamicRangeSection == null)
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate. Dynamic Range Section is Null for value {0}", value.ToString()), LogType.Application);
                return isValid;
            }

            bool isConditional = false;
            object rangeValue = null;
            // The definition is fetched by its dependsOn name from the section itself, not from
            // the maps built during initialization.
            DynamicRangeDefinition dynamicRange = _DynamicRangeSection.GetElement(dependsOn) as DynamicRangeDefinition;
            if (dynamicRange == null)
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate. Failed to typecast Dynamic range section element to Dynamic range defintion for value {0}", value.ToString()), LogType.Application);
                return isValid;
            }

            string id = dynamicRange.variableName;
            string conditionName = string.Empty;
            // need to fetch id using IncludeIf
            if (string.IsNullOrEmpty(id))
            {
                // The first condition, in configuration order, whose IncludeIf matches the device
                // feature set decides the variable; later matches are ignored.
                isConditional = true;
                foreach (ConditionDefinition condition in dynamicRange.Children)
                {
                    if (condition == null)
                    {
                        _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate. Failed to get Condition Definition in Dynamic range definition for variable {0}", id), LogType.Application);
                        continue;
                    }
                    else if (_Device.IsFeatureSetMatch(condition.IncludeIf))
                    {
                        id = condition.variableName;
                        conditionName = condition.Name;
                        break;
                    }
                }
            }
            
            // A variable that the device cannot supply rejects the value.
            IVariable rangeVariable = _Device.GetVariable(id);
            if (rangeVariable != null)
            {
                rangeValue = rangeVariable.Value;
            }
            else
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate, variable is null for variableName {0}", id), LogType.Application);
                return false;
            }

            if (rangeValue == null)
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate.Range value is Null for variable {0}", id), LogType.Application);
                // isValid is still false here, so !isValid returns true and the value is accepted
                // when the controlling variable has no value yet; the two lookups below behave the
                // same way.
                return !isValid;
            }
            
            List<RangeDefinition> rangeDefinitions = null;
            // A conditional definition whose conditions all failed to match leaves conditionName
            // empty, so the lookup falls to the map keyed by dependsOn, which holds no entry for
            // such a definition.
            if (isConditional && !string.IsNullOrEmpty(conditionName))
            {
                if (_ConditionalDynamicRangeMap != null && _ConditionalDynamicRangeMap.ContainsKey(conditionName))
                {
                    rangeDefinitions = _ConditionalDynamicRangeMap[conditionName];
                }
            }
            else
            {
                if (_DynamicRangeMap != null && _DynamicRangeMap.ContainsKey(dependsOn))
                {
                    rangeDefinitions = _DynamicRangeMap[dependsOn];
                }
            }

            if (rangeDefinitions == null)
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate.Range Definition is Null for Condition Name {0} and Variable Name {1}", conditionName, id), LogType.Application);
                return !isValid;
            }
            
            // The range is chosen by an ordinal comparison of its Name with the controlling
            // variable's value as text; for example, a value of 2 selects the range named "2",
            // while a range named "02" would not match.
            RangeDefinition rangeDefinition = rangeDefinitions.Where(p=> string.Equals(p.Name, rangeValue.ToString())).FirstOrDefault();
            if (rangeDefinition == null)
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate.Failed to typecast as range definition for Condition Name {0} and Variable Name {1}", conditionName, id), LogType.Application);
                return !isValid;
            }

            float valueToValidate = 0.0f;
            // float.TryParse uses the current culture, so "12.5" parses where the decimal
            // separator is a point, and text that cannot be parsed is rejected.
            if (!float.TryParse(value.ToString(), out valueToValidate))
            {
                _Log.Error(string.Format("DynamicRangeValidator::isValid: Failed to validate. Value {0} is not able to convert to float type", value.ToString()),LogType.Application);
                return isValid;
            }

            // The selected range depends on the variable value read at this moment, so the same
            // input can pass or fail as the device state changes.
            isValid = ValueComparer.IsValueWithInRange<float>(valueToValidate, rangeDefinition.minValue, rangeDefinition.maxValue);
            return isValid;
        }
    }
}
