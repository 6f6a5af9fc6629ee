/*
 * Builds the list of selectable enum entries from groups in the enumeration definition, each group
 * guarded by a condition that the device evaluates. RefreshEnumItems collects each group's
 * condition in order and asks the device which one holds. It then loads the entries of the first
 * group whose condition holds and can be found, filtering them by feature set and giving each a
 * translated display text. GetEnumGroup maps a condition name back to its group.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    ///     This is a special class used to display EnumItems wich have other enumitem s as children.
    /// </summary>
    public class ConditionalEnumDataItem : EnumDataItem
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DataItem" /> class
        ///     which will use the supplied <see cref="IClientDevice" /> and
        ///     <see cref="IResourceProvider" />
        /// </summary>
        /// <param name="dataItemDefinition">
        ///     Contains properties that are used
        ///     to describe a data item.
        /// </param>
        /// <param name="device">
        ///     the device that this DataItem
        ///     belongs to.
        /// </param>
        /// <param name="stringProvider">the string provider</param>
        /// <param name="logger">logger instance</param>
        public ConditionalEnumDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Get the list of enumerations appropriate to the model.
        /// </summary>
        public override void RefreshEnumItems()
        {
            // Conditions are gathered in the order of the definition's children, so that order
            // decides which group wins when several conditions hold.
            List<string> conditions = new List<string>();

            if (_EnumerationDefinition == null)
            {
                return;
            }

            if (_EnumerationDefinition != null && _EnumerationDefinition.Children != null && _EnumerationDefinition.Children.Count > 0)
            {
                foreach (IConfigurationElement item in _EnumerationDefinition.Children)
                {
                    // The cast assumes every child is an EnumGroupDefinition; any other child type
                    // makes it throw InvalidCastException.
                    EnumGroupDefinition groupDefinition = (EnumGroupDefinition)item;
                    if (groupDefinition != null)
                    {
                        conditions.Add(groupDefinition.Condition);
                    }
                }
            }

            if (_Device == null)
            {
                return;
            }

            foreach (string conditionName in conditions)
            {
                // Conditions are tried in order; the first one that is valid and has a group is
                // used, and the break below ends the loop, so entries from later groups are not
                // added.
                if (_Device.IsConditionValid(conditionName))
                {
                    EnumGroupDefinition dataEnum = GetEnumGroup(conditionName);
                    if (dataEnum != null)
                    {
                        foreach (IConfigurationElement item in dataEnum.Children)
                        {
                            EnumItemDefinition enumItem = (EnumItemDefinition)item;
                            if (enumItem != null)
                            {
                                // An entry with an empty IncludeIf is always included; otherwise
                                // the device's feature set must match it.
                                if (String.IsNullOrEmpty(enumItem.IncludeIf) || _Device.IsFeatureSetMatch(enumItem.IncludeIf))
                                {
                                    if (_Definition != null)
                                    {
                                        object unitValue = enumItem.Value;
                                        // SetUnitValue converts the configured value to the
                                        // variable's data type before it is stored in the entry.
                                        SetUnitValue(_Definition.DataType, enumItem.Value, out unitValue);

                                        string displayText = String.Empty;

                                        // The display text is the translated prefix, the delimiter
                                        // and the translated label joined as they are; for example
                                        // a prefix translating to "Flow", delimiter " - " and a
                                        // label translating to "Max" give "Flow - Max".
                                        if (!String.IsNullOrEmpty(enumItem.PrefixLabel))
                                        {
                                            displayText += _ResourceProvider.GetString(enumItem.PrefixLabel);
                                            displayText += enumItem.Delimiter;
                                        }

                                        displayText += _ResourceProvider.GetString(enumItem.Label);

                                        var dataItem = new EnumItem(enumItem.Name, unitValue, displayText, _Log);
                                        dataItem.EnumItemDefinition = enumItem;
                                        AddEnumItem(dataItem);
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the first group whose Condition equals the name exactly, compared
        /// case-sensitively, or null when none does or there is no enumeration definition.
        /// </summary>
        private EnumGroupDefinition GetEnumGroup(string conditionName)
        {
            if (_EnumerationDefinition == null)
            {
                return null;
            }

            foreach (IConfigurationElement item in _EnumerationDefinition.Children)
            {
                EnumGroupDefinition dataItemDefinition = (EnumGroupDefinition) item;
                if (dataItemDefinition != null)
                {
                    if (dataItemDefinition.Condition.Equals(conditionName))
                    {
                        return dataItemDefinition;
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
