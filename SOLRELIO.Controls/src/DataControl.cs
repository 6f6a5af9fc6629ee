/*
 * Binds a UI control to one device data item and keeps the control's Text, Enabled and Visible in
 * step with it, with optional unit, label and lower/upper limit items alongside. Initialize
 * resolves each item by name through Controller.GetOrCreateBindableDataItem, subscribes to its
 * PropertyChanged, and subscribes to the resource provider's language change so labels are
 * re-read. Changes on the main item are moved onto the dispatcher thread before Text is rebuilt.
 * The formatter type and format string are chosen from the control definition first and then from
 * the item's own definition, and both are passed to Device.GetFormattedText. Helpers turn
 * definition strings into margin, alignment, tooltip and images from the device package, and
 * Dispose detaches every handler before disposing the items.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Media;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Localization;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// UI control that is used to Read/Write onto a Device Property
    /// </summary>
    public class DataControl : Control
    {
        #region Members

        #region Unit Properties

        /// <summary>
        /// Unit string shown beside the value; filled either from the unit data item's text or from
        /// a resource key via SetUnitLabel.
        /// </summary>
        private String _UnitText;
        /// <summary>
        /// Item whose value supplies the unit; it is subscribed in SetUnitDataItem and detached and
        /// disposed in Dispose.
        /// </summary>
        private DataItem _UnitDataItem;

        #endregion

        #region Limit Properties
        /// <summary>
        /// Items named by the main item's definition (LowerLimit/UpperLimit); resolved in
        /// Initialize only when those names are non-empty.
        /// </summary>
        private DataItem _LowerLimitDataItem;
        private DataItem _UpperLimitDataItem;
        /// <summary>
        /// Cached limit values, written only by the limit handlers on a "Value" change, so they
        /// stay null until the first such change after subscribing.
        /// </summary>
        private object _LowerLimitDataItemValue;
        private object _UpperLimitDataItemValue;

        #endregion

        /// <summary>
        /// Main bound item; its "Value", "Enabled" and "Visible" changes drive Text, Enabled and
        /// Visible.
        /// </summary>
        private DataItem _DataItem;
        private String _Text;
        private string _LabelText;
        /// <summary>
        /// Optional item whose value replaces LabelText whenever it changes; protected, unlike the
        /// other item fields.
        /// </summary>
        protected DataItem _LabelDataItem;

        #endregion

        #region Initialization

        /// <summary>
        /// Method called to Intiialize the Controller
        /// </summary>
        public override void Initialize()
        {
            //call to : Base Initialize method
            base.Initialize();
            // Must run first: the unit and limit steps below read this.DataItem.Definition, and
            // when Controller is null DataItem stays null so those steps are skipped.
            SetDataItem(Definition.DataItem);
            // Sets the static label from definitions; a label item attached below later overwrites
            // LabelText when its value changes.
            ApplyLabels();
            // Unit handling runs only when the control definition asks to show a unit.
            if (Definition.ShowUnit)
            {
                // A failure while resolving the unit is logged and does not stop the limit, label
                // and language setup that follows.
                try
                {
                    // Name choice: the control's UnitItem wins, else the main item's
                    // Definition.Unit, else empty. Example: UnitItem empty and Definition.Unit
                    // "U1" gives "U1".
                    string unitItem = string.IsNullOrEmpty(Definition.UnitItem) ? this.DataItem != null ? this.DataItem.Definition.Unit : string.Empty : Definition.UnitItem;

                    // An empty name means no unit item is attached and UnitText keeps its current
                    // value.
                    if (!string.IsNullOrEmpty(unitItem))
                    {
                        SetUnitDataItem(unitItem);
                    }
                }
                catch (Exception e)
                {
                    _Log.Exception(string.Format("Failed to set Unit in SOLRELIODataControl for the definition {0} Typeof {1}", Definition.Name, Definition.TypeOf), e);
                }
            }

            if (this.DataItem != null && !string.IsNullOrEmpty(this.DataItem.Definition.LowerLimit))
            {
                // Binds the item named by the definition's LowerLimit so its value is cached in
                // LowerLimitDataItemValue.
                SetLowerLimitItem(this.DataItem.Definition.LowerLimit);
            }

            if (this.DataItem != null && !string.IsNullOrEmpty(this.DataItem.Definition.UpperLimit))
            {
                // Same as the lower limit, for the upper limit value.
                SetUpperLimitItem(this.DataItem.Definition.UpperLimit);
            }

            if (!string.IsNullOrEmpty(Definition.LabelItem))
            {
                // Binds a label item only when the control definition names one.
                SetLabelDataItem(Definition.LabelItem);
            }

            // Dispose removes this handler with a new delegate for the same method and target,
            // which matches the one added here.
            if (this.Device != null && this.Device.ResourceProvider != null)
            {
                Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(OnLanguageChanged);
            }
        }

        private void OnLanguageChanged(string culture)
        {
            // Re-runs the whole label lookup so the resource key is resolved again for the new
            // language; text set through SetLabel or SetLabelText is replaced.
            ApplyLabels();
        }

        #endregion

        #region Unit Methods

        /// <summary>
        /// The formatted text of the item to display on the UI.
        /// </summary>
        public String UnitText
        {
            get
            {
                return _UnitText;
            }
            // Protected setter; raising "UnitText" lets bindings on the unit text refresh.
            protected set
            {
                _UnitText = value;
                OnPropertyChanged("UnitText");
            }
        }

        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>The data item.</value>
        public DataItem UnitDataItem
        {
            get
            {
                return _UnitDataItem;
            }
            // Raises "UnitDataItem" so bindings to the item itself are refreshed; the handler
            // wiring is done in SetUnitDataItem, not here.
            protected set
            {
                _UnitDataItem = value;
                OnPropertyChanged("UnitDataItem");
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the UnitDataItem control.
        /// </summary>
        /// <param name="sender">The unit item.</param>
        /// <param name="e">The event args.</param>
        protected virtual void _UnitDataItem_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to "DeviceValue", not "Value", so the unit follows the value read from
            // the device rather than user edits.
            string unitText = string.Empty;
            if (e.PropertyName == "DeviceValue")
            {
                DataItem unitItem = sender as DataItem;
                if (unitItem != null)
                {
                    // Returns "UnitFormatter" only when the main item's Unit variable is defined
                    // with that formatter, otherwise null, which selects the raw-text branch
                    // below.
                    string formatterType = GetUnitFormatterType();
                    // Refreshes the unit item's cached text from its Value; per
                    // DataItem.GetFormatedText a null Value leaves the previous text in place.
                    unitItem.GetFormatedText();
                    // Device formatting needs all three: a device, non-empty raw text and a unit
                    // formatter type; the format string passed is empty.
                    if (Device != null && !string.IsNullOrEmpty(unitItem.Text) && !string.IsNullOrEmpty(formatterType))
                    {
                        unitText = Device.GetFormattedText(formatterType, unitItem.Text,string.Empty);
                    }
                    else
                    {
                        // Fallback shows the unit item's raw text, or empty when it has none.
                        if (!string.IsNullOrEmpty(unitItem.Text))
                        {
                            unitText = unitItem.Text;
                        }
                        else
                        {
                            unitText = string.Empty;
                        }
                    }
                    // Pushed on every DeviceValue change, including empty, so an old unit is
                    // cleared rather than left showing.
                    SetUnitText(unitText);
                }

            }
        }

        /// <summary>
        /// Method to display the Unit on the UI.
        /// </summary>
        /// <param name="text">Unit to display .</param>
        public void SetUnitText(String text)
        {
            UnitText = text;
        }

        /// <summary>
        /// Method call to set the Displayed Unit . Retreives the string from the resource pack and sets the value
        /// </summary>
        /// <param name="stringLabel">The Label value like $ID_CURRENTLInit</param>
        public void SetUnitLabel(string stringLabel)
        {
            // Looks the key up through the Controller's resource provider, whereas labels use the
            // Device's provider.
            SetUnitText(Controller.ResourceProvider.GetString(stringLabel));
        }

        /// <summary>
        /// Sets the unit data item.
        /// </summary>
        /// <param name="unitName">Name of the unit item.</param>
        public void SetUnitDataItem(string unitName)
        {
            // Detaches from the previous unit item first so it no longer drives UnitText; a
            // failure here is logged and replacement still proceeds.
            if (_UnitDataItem != null)
            {
                try
                {
                    _UnitDataItem.PropertyChanged -= new PropertyChangedEventHandler(_UnitDataItem_PropertyChanged);
                }
                catch (Exception e)
                {
                    _Log.Exception("Exception Captured", e);
                }
            }

            // The as-cast yields null when the returned object is not a DataItem, which takes the
            // else branch and clears the unit.
            UnitDataItem = Controller.GetOrCreateBindableDataItem(unitName) as DataItem;

            if (_UnitDataItem != null)
            {
                _UnitDataItem.PropertyChanged += new PropertyChangedEventHandler(_UnitDataItem_PropertyChanged);

                // Shows the current text at once only when the item already has a Value; otherwise
                // the unit appears on the first DeviceValue change.
                if (_UnitDataItem.Value != null)
                {
                    SetUnitText(_UnitDataItem.Text);
                }
            }
            else
            {
                // No unit item resolved, so any earlier unit text is cleared.
                SetUnitText(string.Empty);
            }
        }

        #endregion

        #region Limits Methods
        /// <summary>
        /// Gets or sets the lower limits data item.
        /// </summary>
        /// <value>The lower limits data item.</value>
        public DataItem LowerLimitDataItem
        {
            get
            {
                return _LowerLimitDataItem;
            }
            protected set
            {
                _LowerLimitDataItem = value;
                OnPropertyChanged("LowerLimitDataItem");
            }
        }

        /// <summary>
        /// Gets or sets the upper limits data item.
        /// </summary>
        /// <value>The upper limits data item.</value>
        public DataItem UpperLimitDataItem
        {
            get
            {
                return _UpperLimitDataItem;
            }
            protected set
            {
                _UpperLimitDataItem = value;
                OnPropertyChanged("UpperLimitDataItem");
            }
        }

        /// <summary>
        /// Gets or sets lower limits data.
        /// </summary>
        /// <value>The lower limits .</value>
        public object LowerLimitDataItemValue
        {
            get
            {
                return _LowerLimitDataItemValue;
            }
            // Setter raises no change notification, unlike the item properties.
            protected set
            {
                _LowerLimitDataItemValue = value;
            }
        }

        /// <summary>
        /// Gets or sets upper limits data.
        /// </summary>
        /// <value>The upper limits .</value>
        public object UpperLimitDataItemValue
        {
            get
            {
                return _UpperLimitDataItemValue;
            }
            protected set
            {
                _UpperLimitDataItemValue = value;
            }
        }


        /// <summary>
        /// Sets the lower limit Data Items.
        /// </summary>
        /// <param name="lowerLimitName">Name of the limit item.</param>
        public void SetLowerLimitItem(string lowerLimitName)
        {
            // Detaches from the previous lower limit item before a new one is looked up.
            if (_LowerLimitDataItem != null)
            {
                _LowerLimitDataItem.PropertyChanged -= new PropertyChangedEventHandler(LowerLimitDataItemPropertyChanged);
            }

            // Without a Controller the field keeps the previous item, now with no handler
            // attached.
            if (Controller != null)
            {
                LowerLimitDataItem = Controller.GetOrCreateBindableDataItem(lowerLimitName) as DataItem;

                if (_LowerLimitDataItem != null)
                {
                    _LowerLimitDataItem.PropertyChanged += new PropertyChangedEventHandler(LowerLimitDataItemPropertyChanged);
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the LowerLimitDataItem control.
        /// </summary>
        /// <param name="sender">The Limit item.</param>
        /// <param name="e">The event args.</param>
        protected virtual void LowerLimitDataItemPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Limit handlers listen to "Value" and write the backing field directly, so no
            // PropertyChanged is raised for the cached value.
            if (e.PropertyName == "Value")
            {
                DataItem limitItem = sender as DataItem;
                if (limitItem != null)
                {
                    _LowerLimitDataItemValue = limitItem.Value;
                }
            }
        }

        /// <summary>
        /// Sets the upper limit Data Items.
        /// </summary>
        /// <param name="upperLimitName">Name of the upper limit.</param>
        public void SetUpperLimitItem(string upperLimitName)
        {
            // Same replace-and-resubscribe pattern as SetLowerLimitItem.
            if (_UpperLimitDataItem != null)
            {
                _UpperLimitDataItem.PropertyChanged -= new PropertyChangedEventHandler(UpperLimitDataItemPropertyChanged);
            }
            if (Controller != null)
            {
                UpperLimitDataItem = Controller.GetOrCreateBindableDataItem(upperLimitName) as DataItem;

                if (_UpperLimitDataItem != null)
                {
                    _UpperLimitDataItem.PropertyChanged += new PropertyChangedEventHandler(UpperLimitDataItemPropertyChanged);
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the UpperLimitDataItem control.
        /// </summary>
        /// <param name="sender">The Limit item.</param>
        /// <param name="e">The event args.</param>
        protected virtual void UpperLimitDataItemPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Mirrors the lower limit handler for the upper limit cache.
            if (e.PropertyName == "Value")
            {
                DataItem limitItem = sender as DataItem;
                if (limitItem != null)
                {
                    _UpperLimitDataItemValue = limitItem.Value;
                }
            }
        }
        #endregion

        #region DataItem & Text

        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>The data item.</value>
        public DataItem DataItem
        {
            get
            {
                return _DataItem;
            }
            // Only raises "DataItem"; subscribing to the item's own changes is done in
            // SetDataItem.
            protected set
            {
                _DataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        /// <summary>
        /// The formatted text of the item to display on the UI.
        /// </summary>
        public String Text
        {
            get
            {
                return _Text;
            }
            // Public setter; a value set from outside lasts only until the next "Value" change,
            // when UpdateText rebuilds Text.
            set
            {
                _Text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Extra processing when data item value property is changed.
        /// </summary>
        protected virtual void OnDataItemRead()
        {
        }

        /// <summary>
        /// Sets the data item.
        /// </summary>
        /// <param name="dataItemName">Name of the data item.</param>
        public void SetDataItem(string dataItemName)
        {
            // Unsubscribes the old item; when Controller is null the property keeps that old item
            // without a handler.
            if (this.DataItem != null)
            {
                this.DataItem.PropertyChanged -= new PropertyChangedEventHandler(DataItemPropertyChanged);
            }

            if (this.Controller != null)
            {
                // The as-cast gives null when the returned object is not a DataItem, leaving the
                // control unbound.
                this.DataItem = this.Controller.GetOrCreateBindableDataItem(dataItemName) as DataItem;
                if (this.DataItem != null)
                {
                    this.DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItemPropertyChanged);
                }
            }
        }

        protected virtual void DataItemPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // CheckAccess is true on the thread that owns this control; Text, Enabled and Visible
            // are UI state and must be set there.
            bool dispatcherExists = this.Dispatcher.CheckAccess();
            if (dispatcherExists)
            {
                ProcessPropertyChanged(sender, e);
            }
            else
            {
                // Invoke runs ProcessPropertyChanged synchronously on the dispatcher thread and
                // blocks the calling thread until it finishes.
                this.Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), new Object[] { sender, e });
            }
        }

        /// <summary>
        /// Rebuilds Text from the main item's Value using the formatter type and format string
        /// chosen below.
        /// </summary>
        protected void UpdateText()
        {
            // GetFormatterType never returns empty (it falls back to "Generic"), so device
            // formatting is used whenever Device and a non-null Value exist. Example: both
            // Formatter settings empty and DataType "Float" gives GetFormattedText("Float", value,
            // formatString).
            string formatterType = GetFormatterType();
            string formatString = GetFormatString();
            if (Device != null && DataItem !=null && DataItem.Value !=null && !string.IsNullOrEmpty(formatterType))
            {
                Text = Device.GetFormattedText(formatterType, DataItem.Value, formatString);
            }
            else
            {
                // Without a device or value, Text is the raw Value.ToString(), and a null Value
                // clears Text to empty.
                Text = DataItem!=null && DataItem.Value != null ? DataItem.Value.ToString() : String.Empty;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the DataItem control.
        /// </summary>
        /// <param name="sender">The data item.</param>
        /// <param name="e">The event args.</param>
        private void ProcessPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Non-DataItem senders are ignored, and the OnDataItemRead hook is not called for
            // them.
            DataItem dataItem = sender as DataItem;
            if (dataItem == null)
            {
                return;
            }
            // Enabled and Visible are copied from the item so the control follows the device's
            // state.
            if (e.PropertyName == "Enabled")
            {
                Enabled = dataItem.Enabled;
            }
            if (e.PropertyName == "Visible")
            {
                Visible = dataItem.Visible;
            }

            // Only a "Value" change reformats Text; other properties do not touch it.
            if (e.PropertyName == "Value")
            {
                UpdateText();
            }
            // The hook runs after every property change of the main item, not only value changes.
            OnDataItemRead();
        }



        /// <summary>
        /// Precedence: the item's DynamicPrecision returns at once, then the control's
        /// FormatString, then the item's FormatString, else empty. Example: DynamicPrecision empty
        /// and control FormatString "0.00" gives "0.00".
        /// </summary>
        public virtual string GetFormatString()
        {
            string formatString = string.Empty;

            if (Definition != null && !string.IsNullOrEmpty(this.DataItem.Definition.DynamicPrecision))
            {
                formatString = this.DataItem.Definition.DynamicPrecision;
                return formatString;
            }

            if (Definition != null && !string.IsNullOrEmpty(Definition.FormatString))
            {
                formatString = Definition.FormatString;
            }
            else if (this.DataItem != null && this.DataItem.Definition != null)
            {
                if (!string.IsNullOrEmpty(this.DataItem.Definition.FormatString))
                {
                    formatString = this.DataItem.Definition.FormatString;
                }
            }
            return formatString;
        }

        /// <summary>
        /// Method call to retreives the format string for the Unit based on the Text
        /// </summary>
        /// <example> "Current" : "($unit-amperes)" </example>
        /// <returns></returns>
        public virtual string GetUnitFormatterType()
        {
            // Reads the "Unit" element of the main item's definition, looks that variable up on
            // the Device, and returns its formatter only when it equals "UnitFormatter"; every
            // other case returns null.
            if (Definition != null && DataItem != null && DataItem.Definition != null)
            {
                PropertyDefinition defPropertyUnit = DataItem.Definition.GetElement("Unit") as PropertyDefinition;
                if (defPropertyUnit != null && defPropertyUnit.Value != null)
                {
                    VariableDefinition defVarUnit = Device.GetVariableDefinition(defPropertyUnit.Value);
                    if (defVarUnit != null && defVarUnit.Formatter != null)
                    {
                        if (defVarUnit.Formatter == "UnitFormatter")
                        {
                            return defVarUnit.Formatter;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Method call to retreives the formatter type based on the Control Definition. The default value is Generic
        /// </summary>
        /// <example> "Formatter": "BYTE, HEX " </example>
        /// <returns></returns>
        public string GetFormatterType()
        {
            // Precedence: control Formatter, then item Formatter, then item DataType, then
            // "Generic". Example: all empty except DataType "Int32" gives "Int32".
            string formatterType = string.Empty;
            if (Definition != null && !string.IsNullOrEmpty(Definition.Formatter))
            {
                formatterType = Definition.Formatter;
            }
            else if (this.DataItem != null && this.DataItem.Definition != null && !string.IsNullOrEmpty(this.DataItem.Definition.Formatter))
            {
                formatterType = this.DataItem.Definition.Formatter;
            }
            else if (this.DataItem != null && this.DataItem.Definition != null && !string.IsNullOrEmpty(this.DataItem.Definition.DataType))
            {
                formatterType = this.DataItem.Definition.DataType;
            }
            else
            {
                formatterType = "Generic";
            }
            return formatterType;
        }

        /// <summary>
        /// Get Image Source
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        protected System.Windows.Media.ImageSource GetImageSource(string resource)
        {
            // No device or package means no image source; callers receive null.
            if (Device == null || Device.Package == null)
            {
                return null;
            }

            // The using block disposes the stream on every path, including the null-stream logging
            // path.
            using (Stream stream = Device.Package.GetFileStream(resource))
            {
                if (stream != null)
                {
                    BitmapImage image = new BitmapImage();

                    image.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the bitmap stays usable
                    // after the stream is closed.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();

                    //image has been cached so we don't need hold this file open anymore
                    image.Freeze();

                    // Closing here ends file access before returning; the using block then
                    // disposes the already closed stream.
                    stream.Close();

                    return image;
                }

                // A null stream is logged with the resource name and null is returned.
                _Log.Error(string.Format("DataControl::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", resource));

                return null;
            }
        }

        #endregion

        #region Formatting

        #region Margins

        /// <summary>
        /// Sets the margin.
        /// </summary>
        /// <param name="ctrlDefinition"></param>
        protected void SetMargin(ControlDefinition ctrlDefinition)
        {
            // With no margin text the control gets a default of 5,5,0,0.
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Margin = new Thickness(5, 5, 0, 0);
                _Log.Debug("DataControl::SetMargin: Failed to set Margin. No Margin definitions found");
                return;
            }

            double left, top, right, bottom = 0;

            // Empty entries are dropped, so "1,,2" yields two parts and fails the count check
            // below.
            string[] margin = ctrlDefinition.Margin.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Fewer than four parts leaves Margin unchanged; parts after the fourth are ignored.
            // Example: "10,5,0,0" gives Thickness(10,5,0,0).
            if (margin.Count() < 4)
            {
                _Log.Debug(string.Format("DataControl::SetMargin: Failed to set Margin for Control Definition {0}. Margin definition is invalid", ctrlDefinition.Name));
                return;
            }

            // Parts are parsed in left, top, right, bottom order; the first part that fails is
            // logged and Margin is left unchanged.
            var check = Double.TryParse(margin[0], out left);
            if (!check)
            {
                _Log.Debug(string.Format("DataControl::SetMargin: Failed to set Margin for Control Definition {0}. Left margin data {1} is invalid", ctrlDefinition.Name, margin[0]));
                return;
            }

            check = Double.TryParse(margin[1], out top);
            if (!check)
            {
                _Log.Debug(string.Format("DataControl::SetMargin: Failed to set Margin for Control Definition {0}. Top margin data {1} is invalid", ctrlDefinition.Name, margin[1]));
                return;
            }

            check = Double.TryParse(margin[2], out right);
            if (!check)
            {
                _Log.Debug(string.Format("DataControl::SetMargin: Failed to set Margin for Control Definition {0}. Right margin data {1} is invalid", ctrlDefinition.Name, margin[2]));
                return;
            }

            check = Double.TryParse(margin[3], out bottom);
            if (!check)
            {
                _Log.Debug(string.Format("DataControl::SetMargin: Failed to set Margin for Control Definition {0}. Bottom margin data {1} is invalid", ctrlDefinition.Name, margin[3]));
                return;
            }

            // Margin is applied only after all four values have parsed.
            Margin = new Thickness(left, top, right, bottom);
        }

        #endregion

        #region Alignment

        /// <summary>
        /// Sets the horizontal alignment.
        /// </summary>
        /// <param name="hAlignment">The horizontal alignment.</param>
        protected void SetHorizontalAlignment(string hAlignment)
        {
            if (!string.IsNullOrEmpty(hAlignment))
            {

                // Matching is case-insensitive through ToLower; an unknown value leaves
                // HorizontalAlignment unchanged.
                switch (hAlignment.ToLower())
                {
                    case "left":
                        this.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case "right":
                        this.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    case "center":
                        this.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case "stretch":
                        this.HorizontalAlignment = HorizontalAlignment.Stretch;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the vertical alignment.
        /// </summary>
        /// <param name="vAlignment">The vertical alignment.</param>
        protected void SetVerticalAlignment(string vAlignment)
        {
            if (!string.IsNullOrEmpty(vAlignment))
            {
                // Case-insensitive like the horizontal setter; unknown values leave
                // VerticalAlignment unchanged.
                switch (vAlignment.ToLower())
                {
                    case "bottom":
                        this.VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    case "center":
                        this.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    case "stretch":
                        this.VerticalAlignment = VerticalAlignment.Stretch;
                        break;
                    case "top":
                        this.VerticalAlignment = VerticalAlignment.Top;
                        break;
                }
            }
        }

        #endregion

        #region ToolTip
        /// <summary>
        /// Precedence: the control's Description key, then the Description of the variable named
        /// like the control, both resolved through the Controller's resource provider.
        /// </summary>
        protected void SetToolTip()
        {
            if (Device == null)
            {
                _Log.Error(string.Format("DataControl :: SetToolTip : Failed to set tooltip for definition {0}. Device is Null", Definition));
                return;
            }

            if (Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error(string.Format("DataControl :: SetToolTip : Failed to set tooltip for definition {0}. Controller or ResourceProvider is Null", Definition));
                return;
            }

            // The variable definition is looked up by the control definition's Name, not by the
            // bound item's name.
            VariableDefinition variableDefinition = Device.GetVariableDefinition(Definition.Name);

            if (!string.IsNullOrEmpty(Definition.Description))
            {
                ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            }
            else if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Description))
            {
                ToolTip = Controller.ResourceProvider.GetString(variableDefinition.Description);
            }
            else
            {
                // With no description a collapsed ToolTip is assigned, so hovering shows nothing.
                ToolTip toolTip = new ToolTip();
                toolTip.Visibility = Visibility.Collapsed;
                ToolTip = toolTip;
            }
        }
        #endregion

        #region Label

        public string LabelText
        {
            get
            {
                return _LabelText;
            }
            set
            {
                // Raises "LabelText" so bound label elements refresh; set by ApplyLabels,
                // SetLabel, SetLabelText and the label item handler.
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        /// <summary>
        /// Method call to retreives the Label
        /// </summary>
        /// <example> "Current" : "$ID_CURRENT" </example>
        /// <returns></returns>
        protected virtual void ApplyLabels()
        {
            // Label key comes from the control's Label, else the Label of the variable named like
            // the control, else empty, and is resolved through the Device's resource provider.
            if (Device == null)
            {
                _Log.Error(string.Format("DataControl :: ApplyLabels : Failed to apply label for definition {0}. Device is Null", Definition));
                return;
            }
            string label = string.Empty;

            // Looked up before the key is chosen; it is only used when the control definition has
            // no Label.
            VariableDefinition variableDefinition = Device.GetVariableDefinition(Definition.Name);

            if (!string.IsNullOrEmpty(Definition.Label))
            {
                label = !string.IsNullOrEmpty(Definition.Label) ? Definition.Label : DataItem.Definition.Label;
            }
            else if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Label))
            {
                label = variableDefinition.Label;
            }

            // The provider is checked after the key is chosen; without one LabelText keeps its
            // previous value.
            if (Device.ResourceProvider == null)
            {
                _Log.Error(string.Format("DataControl :: ApplyLabels : Failed to apply label for definition {0}. Device ResourceProvider is Null", Definition));
                return;
            }

            // An empty key is passed on as well; what GetString returns for it decides the shown
            // label.
            LabelText = Device.ResourceProvider.GetString(label);
        }

        public virtual void SetLabel(string Label)
        {
            // Resolves a resource key through the Device's provider; the next language change
            // replaces it with the definition-based label.
            LabelText = Device.ResourceProvider.GetString(Label);
        }


        public void SetLabelText(string text)
        {
            // Sets text as given with no resource lookup; also replaced by ApplyLabels on a
            // language change.
            LabelText = text;
        }

        /// <summary>
        /// Gets or sets the label data item.
        /// </summary>
        /// <value>The label data item.</value>
        public DataItem LabelDataItem
        {
            get
            {
                return _LabelDataItem;
            }
            set
            {
                // Detaches from the old label item so it no longer writes LabelText; assigning
                // null just detaches.
                if (_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged -= new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                }

                // No PropertyChanged is raised for this property; only LabelText changes are
                // announced.
                _LabelDataItem = value;
                if (_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged += new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the LabelDataItem control.
        /// </summary>
        /// <param name="sender">The label item.</param>
        /// <param name="e">The event args.</param>
        protected virtual void _LabelDataItem_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // On a value change the label shows the item's Text, which DataItem builds from
            // Value.ToString().
            if (e.PropertyName == "Value")
            {
                DataItem labelItem = sender as DataItem;
                if (labelItem != null)
                {
                    LabelText = labelItem.Text;
                }
            }
        }

        /// <summary>
        /// Sets the label data item.
        /// </summary>
        /// <param name="labelItemName">Name of the label item.</param>
        public void SetLabelDataItem(string labelItemName)
        {
            // A null or non-DataItem result unsubscribes the previous label item and leaves none
            // attached.
            LabelDataItem = Controller.GetOrCreateBindableDataItem(labelItemName) as DataItem;
        }

        #endregion

        #endregion

        #region Dispose

        protected override void Dispose(bool disposable)
        {
            // Managed cleanup runs only on the explicit dispose path; base.Dispose is called in
            // both cases.
            if (disposable)
            {
                // Removes the language handler added in Initialize so the provider no longer calls
                // into this control.
                if (this.Device != null && this.Device.ResourceProvider != null)
                {
                    Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(OnLanguageChanged);
                }
                // Each item is detached first, then disposed, then set to null so a second Dispose
                // call skips it.
                if (_UnitDataItem != null)
                {
                    _UnitDataItem.PropertyChanged -= new PropertyChangedEventHandler(_UnitDataItem_PropertyChanged);
                    _UnitDataItem.Dispose();
                    _UnitDataItem = null;
                }
                if (_DataItem != null)
                {
                    _DataItem.PropertyChanged -= new PropertyChangedEventHandler(DataItemPropertyChanged);
                    if (_DataItem != null)
                        _DataItem.Dispose();
                    _DataItem = null;
                }

                if (_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged -= new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                    _LabelDataItem.Dispose();
                    _LabelDataItem = null;
                }

                // The cached limit values are not cleared here; only the limit items are released.
                if (_LowerLimitDataItem != null)
                {
                    _LowerLimitDataItem.PropertyChanged -= new PropertyChangedEventHandler(LowerLimitDataItemPropertyChanged);
                    _LowerLimitDataItem.Dispose();
                    _LowerLimitDataItem = null;
                }

                if (_UpperLimitDataItem != null)
                {
                    _UpperLimitDataItem.PropertyChanged -= new PropertyChangedEventHandler(UpperLimitDataItemPropertyChanged);
                    _UpperLimitDataItem.Dispose();
                    _UpperLimitDataItem = null;
                }
            }
            // Called last so the base class cleans up after all item handlers are gone.
            base.Dispose(disposable);
        }

        #endregion
    }
}
