/*
 * Shows, for a process variable whose values form an enumeration, the unit that belongs to the
 * current enum entry. UpdateRelatedItem finds the enum entry matching an incoming value, follows
 * that entry's variable definition to its Unit definition and turns the unit into this item's
 * Value. A fixed unit is taken from a cached bindable item's text. Any other unit is read
 * asynchronously from the device and fed back through SetValue. SetValue maps raw values onto enum
 * entries, and the cache of unit items lives until Dispose.
 */
namespace SOLRELIO.Controls
{
    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    ///     This class should only be used when ProcessVariable's are marked as "Read only" in the configuration.
    ///     This class supposes when ever a process variable's "Value" is set, the "Text" property is retrieved from the device.
    /// </summary>
    public class BindablePVUnitDataItem : EnumDataItem
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DataItem" /> class
        ///     which will use the supplied <see cref="IClientDevice" /> and
        ///     <see cref="IResourceProvider" />
        /// </summary>
        /// <param name="dataItemDefinition">
        /// Contains properties that are used
        /// to describe a data item.
        /// </param>
        /// <param name="device">
        /// the device that this DataItem
        /// belongs to.
        /// </param>
        /// <param name="stringProvider">the string provider</param>
        /// <param name="logger">logger instance</param>
        public BindablePVUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
            // The unit cache starts empty; GetOrCreateBindableDataItem fills it one unit name at a
            // time.
            _BindableItemCollection = new DataItemCollection();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the cached data item for a unit name, or asks the device to create one and
        /// caches it so later calls reuse that instance. The collection is recreated when null, as
        /// it is after Dispose. With no device nothing is created or cached and null is returned,
        /// which UpdateRelatedItem treats as a missing unit.
        /// </summary>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            DataItem bindableDataItem = null;

            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }

            if (_BindableItemCollection.Contains(dataItemName))
            {
                bindableDataItem = _BindableItemCollection[dataItemName] as DataItem;
            }
            else
            {
                if (_Device == null)
                {
                    return bindableDataItem;
                }

                bindableDataItem = _Device.CreateBindableDataItem(dataItemName) as DataItem;
                _BindableItemCollection.Add(bindableDataItem);
            }

            return bindableDataItem;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the base handling first, then tries to resolve the value to one of the enumeration
        /// entries so that CurrentEnumDataValue and _UserValue agree with it, and finally raises
        /// change notifications for Value and Text.
        /// </summary>
        public override void SetValue(object value)
        {
            base.SetValue(value);

            bool evalueSuccess = false;

            try
            {
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    // Without an enumeration the method returns here, before the Value and Text
                    // notifications at the end are raised.
                    if (Enumeration == null)
                    {
                        return;
                    }

                    // Matching compares string forms, so an int 2 matches an entry whose value is
                    // the string "2"; a null value never matches.
                    foreach (EnumItem item in Enumeration)
                    {
                        if (value != null && item.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = item;
                            _UserValue = CurrentEnumDataValue.Value;
                            evalueSuccess = true;
                            break;
                        }
                    }

                    // Boolean variables get a second try: the string "1" becomes "True" and any
                    // other value becomes "False", then the enumeration is searched again. For
                    // example 1 with entries True and False selects True, while 0 or 5 selects
                    // False.
                    if (!evalueSuccess && value != null && Definition != null && Definition.DataType == "Bool")
                    {
                        try
                        {
                            string convertedValue = "False";

                            if (value.ToString() == "1")
                            {
                                convertedValue = "True";
                            }

                            foreach (EnumItem item in Enumeration)
                            {
                                if (item != null && item.Value != null && item.Value.ToString() == convertedValue.ToString())
                                {
                                    CurrentEnumDataValue = item;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    evalueSuccess = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _Log.Exception("SetValue Exception occured", e, LogType.FileOnly);
                        }
                    }

                    // When nothing matched, the raw value is kept and no enum entry is selected.
                    if (!evalueSuccess)
                    {
                        _UserValue = value;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception e)
            {
                _Log.Exception("Error in SetValue ", e, LogType.FileOnly);
            }
            
            // These notifications also run after a caught exception, so bindings refresh with
            // whatever state was reached.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Turns the value in itemValueResult into a unit and stores it as this item's Value. After
        /// logging an error, scanning stops at the first enum entry with a null value, or at once
        /// if the result's value is null.
        /// </summary>
        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

            if (Enumeration == null)
            {
                return;
            }

            foreach (EnumItem enumItem in Enumeration)
            {
                if (enumItem.Value == null || itemValueResult.Value == null)
                {
                    _Log.Error("Enumeration item value missing", LogType.FileOnly);
                    return;
                }
                
                // The matching entry's Name is used as a variable name, and that variable's Unit
                // names the definition describing the unit.
                if (enumItem.Value.ToString() == itemValueResult.Value.ToString())
                {
                    VariableDefinition def = _Device.GetVariableDefinition(enumItem.Name);
                    if (def == null)
                    {
                        _Log.Error("Not able to find the unit tag", LogType.FileOnly);
                        return;
                    }

                    if (!String.IsNullOrEmpty(def.Unit))
                    {
                        VariableDefinition unitDefinition = _Device.GetVariableDefinition(def.Unit);

                        if (unitDefinition != null)
                        {
                            // For a fixed unit, the cached item's Text is used as a resource key
                            // and its translation becomes Value; with no item or no text, the unit
                            // definition's name is shown instead.
                            if (unitDefinition.TypeOf == "FixedUnitVariable")
                            {
                                var bindableDataItem = GetOrCreateBindableDataItem(unitDefinition.Name);

                                if (bindableDataItem == null || String.IsNullOrEmpty(bindableDataItem.Text))
                                {
                                    Value = unitDefinition.Name;
                                    return;
                                }

                                Value = _ResourceProvider.GetString(bindableDataItem.Text);
                                return;
                            }

                            // Any other unit type is read from the device. The callback runs
                            // later, sets the unit item's Value from the response and passes the
                            // unit item's resulting Text to SetValue, so this item changes only
                            // once the read completes; a missing or null result leaves it
                            // unchanged.
                            var unitDataItem = GetOrCreateBindableDataItem(unitDefinition.Name);
                            if (unitDataItem != null)
                            {
                                var itemsToRead = new ItemCollection();
                                itemsToRead.Add(new Item(unitDataItem.Name));
                                _Device.ReadAsync(new OperationContext { OperationMode = _Device.OperationMode }, itemsToRead, delegate(ReadResponse responseResponse)
                                {
                                    if (_Device != null && responseResponse != null)
                                    {
                                        ItemValueResultCollection responseCollection = responseResponse.ResultCollection;
                                        if (unitDataItem != null && responseCollection != null
                                            && responseCollection.Contains(unitDataItem.Name)
                                            && responseCollection[unitDataItem.Name].Value != null)
                                        {
                                            unitDataItem.Value = responseCollection[unitDataItem.Name].Value;
                                            SetValue(unitDataItem.Text);
                                        }
                                    }
                                });

                                return;
                            }

                            // If no unit item could be obtained, the value is cleared to an empty
                            // string.
                            SetValue("");
                        }
                    }
                }
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes the cached unit items only on an explicit dispose and clears the reference, so
        /// a later lookup starts a new cache.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _BindableItemCollection != null)
            {
                _BindableItemCollection.Dispose();
                _BindableItemCollection = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Cache of unit data items keyed by name, owned and disposed by this instance.
        /// </summary>
        private DataItemCollection _BindableItemCollection;
    }
}
