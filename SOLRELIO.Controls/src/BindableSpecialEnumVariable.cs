/*
 * Builds the selectable items of an enumerated device variable, where some item texts are read
 * live from the device instead of coming from localized labels. RefreshEnumItems first reads the
 * definition's RememberableItem at high priority and writes the value it got straight back. Only
 * inside that read's callback are the definition's children filtered and added as items. Children
 * with a SpecialEnumName trigger a further device read each, and they are added only when that
 * read returns text. Items therefore arrive asynchronously, after RefreshEnumItems has returned.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Linq;
    using System.Windows;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Enum data item whose item list is rebuilt from device reads rather than only from static
    /// labels.
    /// </summary>
    public class BindableSpecialEnumVariable : EnumDataItem
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="BindableSpecialEnumVariable" /> class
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
        public BindableSpecialEnumVariable(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // Kept for the read callbacks, which log failures to file only.
            _Log = logger;
        }

        /// <summary>
        ///     Get the list of enumerations appropriate to the model.
        /// </summary>
        public override void RefreshEnumItems()
        {
            // Captured by the read callback. It stays null when the response has no result, and
            // that null is then written back to the device.
            object pushButtonItemValue = null;
            // Shared by every special-name read issued in this refresh. Each callback scans it for
            // its own name only.
            var specialNames = new ItemCollection();


            if (_EnumerationDefinition == null || _Device == null)
            {
                return;
            }


            // With no RememberableItem no read is made, so no items are added at all; only the
            // check at the end runs.
            if (!String.IsNullOrEmpty(_EnumerationDefinition.RememberableItem))
            {
                ItemCollection itemsToRead = new ItemCollection();
                itemsToRead.Add(new Item(_EnumerationDefinition.RememberableItem));

                // All item building happens in this callback, so nothing is added until the first
                // read responds.
                _Device.ReadAsync(new OperationContext { Priority = Core.Priorities.High, OperationMode = _Device.OperationMode }, itemsToRead, delegate(ReadResponse readResponse)
                {
                    if (readResponse != null && readResponse.ResultCollection != null)
                    {
                        var itemValueResult = readResponse.ResultCollection.FirstOrDefault();
                        if (itemValueResult != null)
                        {
                            pushButtonItemValue = itemValueResult.Value;
                        }
                    }

                    // The field is read again when the response arrives, so it is checked again
                    // here.
                    if (_EnumerationDefinition != null && !String.IsNullOrEmpty(_EnumerationDefinition.RememberableItem))
                    {
                        ItemValueCollection itemsValueWrite = new ItemValueCollection();
                        itemsValueWrite.Add(new ItemValue(_EnumerationDefinition.RememberableItem, pushButtonItemValue));

                        // Writes back the value just read. The empty callback means the outcome of
                        // the write is not observed.
                        _Device.WriteAsync(new OperationContext { OperationMode = _Device.OperationMode }, itemsValueWrite, delegate { });
                    }

                    if (_EnumerationDefinition != null)
                    {
                        foreach (var configurationElement in _EnumerationDefinition.Children)
                        {
                            // A direct cast throws on a child of another type. The null check
                            // below only skips null children.
                            var enumItemDefinition = (EnumItemDefinition)configurationElement;

                            if (enumItemDefinition != null)
                            {
                                // A child without IncludeIf is always included. Otherwise it is
                                // included only when the device's feature set matches.
                                if (String.IsNullOrEmpty(enumItemDefinition.IncludeIf) || _Device.IsFeatureSetMatch(enumItemDefinition.IncludeIf))
                                {
                                    if (_Definition != null)
                                    {
                                        object unitValue = enumItemDefinition.Value;
                                        // The out argument replaces the raw Value with one
                                        // converted for the variable's data type.
                                        SetUnitValue(_Definition.DataType, enumItemDefinition.Value, out unitValue);

                                        string displayText = String.Empty;

                                        if (!String.IsNullOrEmpty(enumItemDefinition.SpecialEnumName))
                                        {
                                            // Read the special name and add it to the items to read
                                            itemsToRead.Add(new Item(enumItemDefinition.SpecialEnumName));
                                            specialNames.Add(new Item(enumItemDefinition.SpecialEnumName));

                                            // itemsToRead keeps growing, so each read repeats the
                                            // earlier names. With RememberableItem R and special
                                            // names A then B, the first read asks for R,A and the
                                            // second for R,A,B.
                                            _Device.ReadAsync(new OperationContext(), itemsToRead, delegate(ReadResponse readCompleted)
                                            {
                                                if (_Device != null && readCompleted != null && readCompleted.ResultCollection != null)
                                                {
                                                    // The loop variable is per iteration, so the name
                                                    // check below makes each callback handle only its
                                                    // own definition. This holds even if later names
                                                    // have been added to specialNames by then.
                                                    foreach (Item item in specialNames)
                                                    {
                                                        if (item.Name != enumItemDefinition.SpecialEnumName)
                                                        {
                                                            continue;
                                                        }

                                                        if (_EnumerationDefinition == null)
                                                        {
                                                            _Log.Error("BindableSpecialEnumVariable :: ReadAsync : EnumerationDefinition is Null", LogType.FileOnly);
                                                            return;
                                                        }

                                                        // If no definition matches, the whole callback ends
                                                        // and nothing is added for this read.
                                                        EnumItemDefinition itemMatchingName = _EnumerationDefinition.GetItemMatchingName(item.Name);
                                                        if (itemMatchingName == null)
                                                        {
                                                            return;
                                                        }
                                                        
                                                        // The item is added only when the response holds the
                                                        // special name with a non-null value. Otherwise it
                                                        // is left out silently, apart from the null-value
                                                        // log entry.
                                                        if (readCompleted.ResultCollection.Contains(itemMatchingName.SpecialEnumName))
                                                        {
                                                            var specialText = readCompleted.ResultCollection[itemMatchingName.SpecialEnumName].Value;
                                                            if (readCompleted.ResultCollection[itemMatchingName.SpecialEnumName].Value == null)
                                                            {
                                                                _Log.Error("BindableSpecialEnumVariable :: ReadAsync : Read Response Resultcollection value is Null", LogType.FileOnly);
                                                                return;
                                                            }

                                                            if (specialText != null)
                                                            {
                                                                displayText = specialText.ToString();

                                                                if (itemMatchingName != null && !String.IsNullOrEmpty(itemMatchingName.PrefixLabel))
                                                                {
                                                                    // PrefixLabel is used as it stands, not localized.
                                                                    // PrefixLabel "Tank" with read text "Left" gives
                                                                    // "Tank Left".
                                                                    displayText = string.Format("{0} {1}", itemMatchingName.PrefixLabel, displayText);
                                                                }

                                                                // The item takes the definition's Name and this
                                                                // iteration's converted unitValue, with the device
                                                                // text as its display text.
                                                                var enumItem = new EnumItem(itemMatchingName.Name, unitValue, displayText, _Log);
                                                                AddEnumItem(enumItem);
                                                            }
                                                        }
                                                    }
                                                }
                                            });
                                        }
                                        else
                                        {
                                            // This return leaves the whole read callback, so no
                                            // remaining children are added either.
                                            if (_ResourceProvider == null)
                                            {
                                                _Log.Error("BindableSpecialEnumVariable :: Resource Provider is Null", LogType.FileOnly);
                                                return;
                                            }

                                            // The label goes through the resource provider, but
                                            // the prefix below is joined unchanged, in the same
                                            // way as for special names.
                                            displayText = _ResourceProvider.GetString(enumItemDefinition.Label);

                                            if (!String.IsNullOrEmpty(enumItemDefinition.PrefixLabel))
                                            {
                                                displayText = string.Format("{0} {1}", enumItemDefinition.PrefixLabel, displayText);
                                            }
                                            
                                            var enumItem = new EnumItem(enumItemDefinition.Name, unitValue, displayText, _Log);
                                            AddEnumItem(enumItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            }

            // This runs once the reads are issued, without waiting for their callbacks. It checks
            // the enumeration as it stands at that moment and clears a current value that is not
            // in it.
            if (CurrentEnumDataValue != null && !Enumeration.Contains(CurrentEnumDataValue))
            {
                CurrentEnumDataValue = null;
            }
        }
    }
}
