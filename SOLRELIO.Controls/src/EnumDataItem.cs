/*
 * A data item whose value is one of a list of enumeration entries. AttachEnumeration clears the
 * Enumeration collection and RefreshEnumItems refills it from an EnumerationDefinition. The refill
 * skips entries the device's feature set excludes, converts each entry value to the definition's
 * DataType and localizes its label, and a culture change re-runs it. Values arriving from the
 * device, the user or code are matched to an entry, by the string form of the value or, in
 * SetUserValue, by text or name. The match becomes CurrentEnumDataValue and its Value becomes the
 * user value, with notifications for Value, Text and Enumeration keeping bound views current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class EnumDataItem : DataItem
    {
        #region MemberVariables

        protected EnumerationDefinition _EnumerationDefinition = null;
        /// <summary>
        /// The current entry, usually one of the Enumeration items; SetDataItemValue instead stores
        /// a newly built entry that is not in the list.
        /// </summary>
        public Client.EnumItem _CurrentEnumDataValue = null;

        #endregion MemberVariables

        #region Properties

        public Client.EnumItem CurrentEnumDataValue
        {
            get { return _CurrentEnumDataValue; }
            set
            {
                _CurrentEnumDataValue = value;
            }
        }

        public Client.Enumeration Enumeration
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public EnumDataItem(Common.VariableDefinition dataItemDefinition,
            IClientDevice device,
            IResourceProvider stringProvider,
            ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // Set Log
            _Log = logger;

            // Created before the early return, so the collection exists even when no enumeration
            // gets attached.
            Enumeration = new Client.Enumeration();

            if (_Definition == null || _Device == null || _Device.FDADeviceConfiguration == null)
            {
                _Log.Debug("EnumDataItem :: Device Defination is Null");
                return;
            }

            // The definition's Enum name selects the EnumerationDefinition from the device
            // configuration.
            if (!string.IsNullOrEmpty(_Definition.Enum))
            {
                AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration(_Definition.Enum));
            }
        }
        #endregion

        /// <summary>
        /// Each entry's Visible relay handler is removed before the entry is disposed; then the
        /// collection and the current entry are disposed and released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Enumeration != null)
                {
                    foreach (Client.EnumItem enumItem in Enumeration)
                    {
                        if (enumItem != null)
                        {
                            enumItem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(dataValue_PropertyChanged);
                            enumItem.Dispose();
                        }
                    }
                    Enumeration.Dispose();
                    Enumeration = null;
                }

                if (CurrentEnumDataValue != null)
                {
                    CurrentEnumDataValue.Dispose();
                    CurrentEnumDataValue = null;
                }

                _EnumerationDefinition = null;
            }

            base.Dispose(disposing);
        }

        #region Protected Methods

        /// <summary>
        /// Order matters here. Old entries are cleared first because RefreshEnumItems only appends,
        /// and the Enumeration notification follows the refill so views see the complete list.
        /// </summary>
        public virtual void AttachEnumeration(
            EnumerationDefinition enumerationDefinition)
        {
            RemoveAllEnumItems();
            _EnumerationDefinition = enumerationDefinition;
            RefreshEnumItems();

            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// Re-attaching the same definition rebuilds every entry, so labels are looked up again in
        /// the new language; the current entry is cleared along the way by RemoveAllEnumItems.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            AttachEnumeration(_EnumerationDefinition);
        }

        public override void GetFormatedText()
        {
            // Matching is by string form, so an int 2 and the text "2" both select the entry whose
            // Value prints as "2". With no match, the raw value text is shown.
            if (Enumeration == null || Value == null)
            {
                return;
            }

            // Get the type to value relationship
            Client.EnumItem typeValue =
                (from E in Enumeration
                 where E.Value != null && E.Value.ToString().Equals(Value.ToString())
                 select E).FirstOrDefault();

            _Text = typeValue == null ? Value.ToString() : typeValue.Text;
        }

        // Sets only user value
        // The [DisplayStringName value comes from EditUserControl...
        public override void SetValue(object value)
        {
            // If value is Null return.
            if (value == null || _Definition == null)
            {
                return;
            }

            // An EnumItem becomes the current entry directly; anything else is converted and then
            // matched by string form.
            if (value is Client.EnumItem)
            {
                CurrentEnumDataValue = (Client.EnumItem)value;
            }

            // If value is not of EnumItem type then convert it
            if (!(value is Client.EnumItem))
            {
                // Take care of Type conversion
                if (_Definition.DataType == "Bool")
                {
                    // For Bool definitions, "1" and "0" become true and false, and other text goes
                    // through bool.TryParse, with false on failure. Example: "1" becomes true,
                    // whose text "True" matches an entry whose value SetUnitValue converted to
                    // bool.
                    if (value.ToString() == "1" || value.ToString() == "0")
                    {
                        value = value.ToString() == "1" ? true : false;
                    }
                    else
                    {
                        // at this point we know it cannot be converted in to value bool..so lets
                        // play smart...
                        bool boolean = false;
                        if (!bool.TryParse(value.ToString(), out boolean))
                        {
                            _Log.Error(string.Format("BindableEnumDataItem:: SetValue :Failed to get converted value. Value {0} is not able to convert to bool type", value));
                        }

                        value = boolean;
                    }
                }

                // Get the value to display string relationship
                CurrentEnumDataValue =
                    (from E in Enumeration
                     where E.Value.ToString().Equals(value.ToString())
                     select E).FirstOrDefault();


            }

            // A failed match leaves CurrentEnumDataValue null and the user value unchanged, and
            // raises no notification.
            if (this.CurrentEnumDataValue == null)
            {
                return;
            }

            // The entry's own typed Value is stored, not the incoming one, so "2" given for an int
            // entry is stored as the int 2.
            _UserValue = CurrentEnumDataValue.Value;
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        public void SetManualValue(object value, bool setHot)
        {
            // If value is Null return.
            if (value == null)
            {
                _Log.Info("EnumDataItem :: SetManualValue : value is Null.");
                return;
            }

            // Unlike SetValue, there is no Bool conversion here; a non-EnumItem value is matched
            // by string form only.
            if (value is Client.EnumItem)
            {
                CurrentEnumDataValue = (Client.EnumItem)value;
            }

            // If value is not of EnumItem type then convert it
            if (!(value is Client.EnumItem))
            {
                // Get the value to display string relationship

                CurrentEnumDataValue =
                    (from E in Enumeration
                     where E.Value.ToString().Equals(value.ToString())
                     select E).FirstOrDefault();

            }

            if (CurrentEnumDataValue == null)
            {
                _Log.Error("EnumDataItem :: SetManualValue : CurrentEnumDataValue is NUll.");
                return;
            }
            // OldValue keeps the previous user value. Assigning Value runs the virtual SetValue
            // again, which re-matches the entry and raises Value and Text; IsHot is set last so
            // Status is recomputed from setHot.
            OldValue = _UserValue;
            Value = CurrentEnumDataValue.Value;
            IsHot = setHot;
        }

        public override void SetUserValue(object value)
        {
            // Set the Current Value
            if (value == null || Enumeration == null)
            {
                return;
            }

            CurrentEnumDataValue = value as Client.EnumItem;

            if (!(value is Client.EnumItem))
            {

                // Here the match is by display Text or Name rather than by value, and the first
                // entry matching either is taken.
                CurrentEnumDataValue =
                    (from E in Enumeration
                     where E.Text.Equals(value.ToString())
                     || E.Name.Equals(value.ToString())
                     select E).FirstOrDefault();

            }

            if (CurrentEnumDataValue == null)
            {
                _Log.Error("EnumDataItem :: SetUserValue : CurrentEnumDataValue is Null.");
                return;
            }

            // The entry's typed Value, not the text, goes to the base SetUserValue.
            OldValue = _UserValue;
            base.SetUserValue(CurrentEnumDataValue.Value);
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        public void SetDataItemValue(object value)
        {
            if (value == null)
            {
                return;
            }

            // Stores the value as it is, without matching, and builds a new entry named after its
            // string form that is not part of Enumeration; only Value is notified.
            _UserValue = value;
            CurrentEnumDataValue = new Client.EnumItem(value.ToString(), value, _Log);

            OnPropertyChanged("Value");
        }

        public override void SetDeviceValue(ItemValueResult itemValueResult)
        {
            // While IsHot, device results are dropped so they do not replace the value being
            // edited; ForceSetDeviceValue skips this check.
            if (itemValueResult == null
                || IsHot)
            {
                return;
            }

            ForceSetDeviceValue(itemValueResult);
        }

        /// <summary>
        /// Updates the current dataitem which would be populated in the GUI
        /// </summary>
        public void SetCurrentEnumItem()
        {
            if (Value == null
                || Enumeration == null)
            {
                return;
            }

            //Find the Enumitem that matches the value from the device
            Client.EnumItem typeValue =
                (from E in Enumeration
                 where E.Value.ToString().Equals(Value.ToString())
                 select E).FirstOrDefault();

            //Update the enumitem only if it is valid 
            if (typeValue != null)
            {
                SetCurrentDataItem(typeValue);
            }
        }

        public override void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            if ((itemValueResult == null)
                || (itemValueResult.Value == null))
            {
                return;
            }

            // SetValue maps the raw device value to an entry and stores its typed value before the
            // base records the device value; SetCurrentEnumItem then re-selects the entry from
            // that stored Value.
            SetValue(itemValueResult.Value);

            SetDeviceValueInternal(itemValueResult.Value);

            //Hack to get latest current
            SetCurrentEnumItem();

            //updates the GUI control with appropriate values
            OnPropertyChanged("Value");
        }

        public override ItemValue GetWritableValue()
        {
            // The write uses the item Name as its identifier and the current user value, which is
            // the matched entry's typed Value.
            return new ItemValue(new ItemIdentifier(Name))
            {
                Value = this.Value
            };
        }

        public override Item GetItemToRead()
        {
            return new Item(new ItemIdentifier(Name));
        }

        /// <summary>
        /// Converts entry text to the type named by dataType; empty text, and the "String" type,
        /// keep the text itself. Parse failures give false or 0, so "abc" for "Int" becomes 0.
        /// Byte, UInt16 and Int all become int, and UInt32 becomes uint only when the text does not
        /// fit int, as with "4294967295". Unknown types are parsed as int.
        /// </summary>
        protected void SetUnitValue(string dataType, string elementValue, out Object unitValue)
        {
            unitValue = elementValue;
            switch (dataType)
            {
                case "Bool":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    bool boolValue = false;
                    bool.TryParse(elementValue, out boolValue);
                    unitValue = boolValue;
                    break;
                case "Int":
                case "Int32":
                case "Byte":
                case "UInt16":
                case "UInt32":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    int intValue = 0;
                    uint uintValue = 0;
                    if (!int.TryParse(elementValue, out intValue)
                        && dataType == "UInt32"
                        && uint.TryParse(elementValue, out uintValue))
                    {
                        unitValue = uintValue;
                        break;
                    }
                    unitValue = intValue;
                    break;
                case "String":
                    unitValue = elementValue;
                    break;
                case "Float":
                    if (string.IsNullOrEmpty(elementValue))
                    {
                        break;
                    }
                    float floatValue = 0;
                    float.TryParse(elementValue, out floatValue);
                    unitValue = floatValue;
                    break;
                default:
                    if (!string.IsNullOrEmpty(elementValue))
                    {
                        int defactoIntValue = 0;
                        int.TryParse(elementValue, out defactoIntValue);
                        unitValue = defactoIntValue;
                    }
                    break;
            }
        }

        #endregion Protected Methods

        #region Pulic Methods

        public virtual void RefreshEnumItems()
        {
            #region Validation
            if (_EnumerationDefinition == null)
            {
                _Log.Debug("EnumDataItem :: RefreshEnumItems : EnumerationDefination is Null.");
                return;
            }
            #endregion

            foreach (IConfigurationElement configurationElement
                in _EnumerationDefinition.Children)
            {
                // Children are cast directly, so a child of another type throws
                // InvalidCastException; a null child is skipped.
                EnumItemDefinition enumItemDefinition = (EnumItemDefinition)configurationElement;
                if (_Device == null)
                {
                    _Log.Debug("EnumDataItem :: RefreshEnumItems : Device is Null");
                    return;
                }

                #region Validation
                if (enumItemDefinition == null)
                {
                    continue;
                }

                // An entry with IncludeIf is kept only when the device matches that feature
                // expression.
                if (!string.IsNullOrEmpty(enumItemDefinition.IncludeIf))
                {
                    if (!_Device.IsFeatureSetMatch(enumItemDefinition.IncludeIf))
                    {
                        continue;
                    }
                }
                #endregion
                if (_Definition == null)
                {
                    return;
                }
                object unitValue = enumItemDefinition.Value;
                SetUnitValue(_Definition.DataType, enumItemDefinition.Value, out unitValue);

                // The label is the localized PrefixLabel, then Delimiter, then the localized
                // Label; without a prefix, only the localized Label is used.
                string label = string.Empty; 
                if (!String.IsNullOrEmpty(enumItemDefinition.PrefixLabel))
                {
                    label += _ResourceProvider.GetString(enumItemDefinition.PrefixLabel);
                    label += enumItemDefinition.Delimiter;
                }
                label += _ResourceProvider.GetString(enumItemDefinition.Label);

                Client.EnumItem enumItem = new Client.EnumItem(enumItemDefinition.Name, unitValue, label, _Log)
                {
                    EnumItemDefinition = enumItemDefinition,
                };

                // AddEnumItem also hooks the entry's PropertyChanged, so Visible changes reach
                // views.
                AddEnumItem(enumItem);
            }

            #region Validation
            if (Enumeration == null)
            {
                return;
            }

            // A current entry that is not in the refilled list is dropped.
            if (CurrentEnumDataValue != null
                && !Enumeration.Contains(CurrentEnumDataValue))
            {
                CurrentEnumDataValue = null;
            }
            #endregion
            if (_Definition == null)
            {
                return;
            }
            if (_Definition.IsSort)
            {
                // OrderBy reads and sorts all entries before yielding the first, so moving each
                // one to the end in that order leaves the list sorted by Text. Example: C, A, B
                // becomes C, B, A, then C, A, B, then A, B, C.
                foreach (Client.EnumItem variable in Enumeration.OrderBy(variable => variable.Text))
                {
                    Enumeration.Remove(variable);
                    Enumeration.Add(variable);
                }
            }
        }

        public void AddEnumItem(
            string Item)
        {
            // The name is resolved through GetEnumItem(string) against the current Enumeration;
            // when no entry has that name, nothing is added.
            Client.EnumItem enumItem = GetEnumItem(Item);
            if (enumItem == null)
            {
                return;
            }

            Enumeration.Add(enumItem);
            enumItem.PropertyChanged += this.dataValue_PropertyChanged;
        }

        public void AddEnumItem(
            Client.EnumItem dataValue)
        {
            if (dataValue == null || Enumeration == null)
            {
                return;
            }

            Enumeration.Add(dataValue);
            dataValue.PropertyChanged += this.dataValue_PropertyChanged;
        }

        private void dataValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Visible changes are relayed, as an Enumeration notification, so bound lists
            // re-read the entries after ShowItem or HideItem.
            if (e.PropertyName == "Visible")
            {
                OnPropertyChanged("Enumeration");
            }
        }

        public Client.EnumItem GetCurrentDataItem()
        {
            return this.CurrentEnumDataValue;
        }

        public void SetCurrentDataItem(
            Client.EnumItem selectedDataItem)
        {
            if (selectedDataItem == null)
            {
                return;
            }

            this.CurrentEnumDataValue = selectedDataItem;
            // Assigning Value runs SetValue, which matches again by string form; when several
            // entries share the same value text, the first of them becomes current.
            this.Value = selectedDataItem.Value;

            OnPropertyChanged("Value");
        }

        public void SetCurrentDataItem(
            int index)
        {
            Client.EnumItem enumItem = GetEnumItem(index);
            SetCurrentDataItem(enumItem);
        }

        public void SetCurrentDataItem(
            string name)
        {
            Client.EnumItem enumItem = GetEnumItem(name);
            SetCurrentDataItem(enumItem);
        }

        public void SetEnumCurrentDataItem(
            string value)
        {
            if (_EnumerationDefinition == null)
            {
                return;
            }

            //Get the EnumItemDefinition that has a value associated with it matching this value
            EnumItemDefinition enumItem = _EnumerationDefinition.GetItemMatchingValue(value);
            if (enumItem == null)
            {
                return;
            }

            //Use that EnumItemDefinitions name to set the current dataitem in the enumeration
            SetCurrentDataItem(enumItem.Name);
        }

        public Client.EnumItem GetEnumItem(int index)
        {
            if (Enumeration == null)
            {
                return null;
            }

            // The index follows the collection's current order, which RefreshEnumItems sorts by
            // Text when the definition sets IsSort.
            return Enumeration[index];
        }

        public void RemoveEnumItem(
            int index)
        {
            if (Enumeration == null)
            {
                return;
            }

            Client.EnumItem enumItem = Enumeration[index];
            this.RemoveEnumItem(enumItem);
        }

        public void RemoveAllEnumItems()
        {
            if (Enumeration != null)
            {
                // No property notification is raised here; AttachEnumeration raises Enumeration
                // after refilling.
                this.Enumeration.Clear();
                this._CurrentEnumDataValue = null;
            }
        }

        public void RemoveEnumItem(
            Client.EnumItem enumItem)
        {
            if ((enumItem == null)
                || (Enumeration == null))
            {
                return;
            }

            // The current entry is left as it is, even when it is the entry being removed.
            Enumeration.Remove(enumItem);

            OnPropertyChanged("Enumeration");
        }

        public void RemoveEnumItem(
            string name)
        {
            Client.EnumItem enumItem = GetEnumItem(name);
            if (enumItem != null)
            {
                RemoveEnumItem(enumItem);
            }
        }

        public void ShowItem(
            int index)
        {
            Client.EnumItem enumItem = GetEnumItem(index);
            ShowItem(enumItem);
        }

        public void ShowItem(
            string name)
        {
            Client.EnumItem enumItem = GetEnumItem(name);
            ShowItem(enumItem);
        }

        public void ShowItem(
            Client.EnumItem enumItem)
        {
            if (enumItem == null)
            {
                return;
            }

            // If the entry raises PropertyChanged for Visible, dataValue_PropertyChanged turns it
            // into an Enumeration notification.
            enumItem.Visible = true;
        }

        public void HideItem(
            int index)
        {
            Client.EnumItem enumItem = GetEnumItem(index);
            HideItem(enumItem);
        }

        public void HideItem(
            string name)
        {
            Client.EnumItem enumItem = GetEnumItem(name);
            HideItem(enumItem);
        }

        public void HideItem(
            Client.EnumItem enumItem)
        {
            if (enumItem == null)
            {
                return;
            }

            enumItem.Visible = false;
        }

        public Client.EnumItem GetEnumItem(
            string name)
        {
            if (Enumeration == null)
            {
                return null;
            }

            return Enumeration.GetEnumItem(name);
        }

        public void Refresh()
        {
            // Makes bound views re-read the entries without changing any of them.
            this.OnPropertyChanged("Enumeration");
        }

        #endregion Public Methods

    }
}
