/*
 * Binds a checkbox to a device data item in both directions. Initialize obtains the bindable
 * DataItem for the definition from the Controller and makes it the DataContext. It then sets the
 * label, width, tooltip, margin, visibility and enabled state, and subscribes to the item's
 * property changes and to language changes. Each change of the box state runs OnDataChanged, which
 * stores the user's value. When AutoWrite is off and the definition is not a default, it compares
 * that value with the device value to mark a pending change (yellow label, WARNING status);
 * otherwise it writes the value to the device asynchronously. Item notifications from any thread
 * are queued onto the dispatcher and reflected back into the box, and the public setters re-invoke
 * themselves on the UI thread when called from elsewhere.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SOLRELIO.Controls
{

    /// <summary>
    /// Implements the CheckBox control
    /// </summary>
    public partial class CheckBox : DataControl
    {

        #region private variables
        /// <summary>
        /// Defines the checkbox image 
        /// </summary>
        private ImageSource _Source = null;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets a value indicating whether enabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return this.CheckBoxGrid.IsEnabled;
            }
            // The setter may be called from any thread: off the UI thread it blocks on
            // Dispatcher.Invoke, so the grid is already updated when the call returns.
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { CheckBoxGrid.IsEnabled = value; }));
                    return;
                }
                this.CheckBoxGrid.IsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source of the image for the checkbox control
        /// </value>
        public ImageSource Source
        {
            get
            {
                return this._Source;
            }

            set
            {
                // Raising the change for "Source" lets bindings to the status image pick up the
                // new image source.
                this._Source = value;
                this.OnPropertyChanged("Source");
            }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBox"/> class.
        /// </summary>
        public CheckBox()
        {
            this.InitializeComponent();
            // Checked and Unchecked both lead to OnDataChanged, so every state change reaches the
            // data item and can start a device write. This includes programmatic changes from
            // CheckBoxChecked, SetDataItemChecked, Initialize and ProcessPropertyChanged.
            this.CheckBoxText.Checked += this.OnChecked;
            this.CheckBoxText.Unchecked += this.OnUnChecked;
            // Clicking the text label toggles the box, which then raises Checked or Unchecked just
            // like a direct click.
            this.txtblock.PreviewMouseLeftButtonDown += this.TextblockPreviewMouseLeftButtonDown;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Checkbox change when the textblock has been clicked
        /// </summary>
        /// <param name="sender">sender as an object</param>
        /// <param name="e">e as an object</param>
        private void TextblockPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The label click is ignored while the box itself is disabled; a null (indeterminate)
            // state counts as not checked and becomes checked.
            if (CheckBoxText.IsEnabled)
            {
                if (this.CheckBoxText.IsChecked == true)
                {
                    this.CheckBoxText.IsChecked = false;
                }
                else
                {
                    this.CheckBoxText.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Sets the DataItem checked based on the Definition.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void CheckBoxChecked(bool value)
        {
            // Nothing changes unless both Definition and DataItem are present.
            if (this.Definition == null || this.DataItem == null)
            {
                _Log.Error("CheckBox:: CheckBoxChecked : Check Box Checked event failed. Definition or DataItem is Null", LogType.FILE);
                return;
            }

            if (Dispatcher.CheckAccess())
            {
                if (value)
                {
                    // IsDefault is updated before IsChecked, so the OnDataChanged raised by the
                    // state change already sees the new IsDefault; for value true that selects the
                    // device-write branch.
                    this.Definition.IsDefault = true;
                    this.CheckBoxText.IsChecked = true;
                }
                else
                {
                    this.Definition.IsDefault = false;
                    this.CheckBoxText.IsChecked = false;
                }
                // Checked and Value are set after the box state, so they overwrite whatever
                // OnDataChanged stored for them.
                this.DataItem.Checked = value;
                this.DataItem.Value = value;

                return;
            }

            // From another thread the call re-enters itself on the UI thread and blocks until it
            // has finished.
            Dispatcher.Invoke(new Action(() => { this.CheckBoxChecked(value); }));
        }

        /// <summary>
        /// Check is the checkbox is checked
        /// </summary>
        /// <returns></returns>
        public bool IsChecked()
        {
            if (Dispatcher.CheckAccess())
            {
                // Same dispatcher pattern as the setters; Dispatcher.Invoke with a Func hands the
                // UI-thread result back to the calling thread.
                return (bool)this.CheckBoxText.IsChecked;
            }

            return Dispatcher.Invoke(new Func<bool>(() => this.IsChecked()));
        }

        /// <summary>
        /// Sets the checked data item.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetDataItemChecked(bool value)
        {
            // Requires a DataItem whose Value and DeviceValue are both already set; otherwise
            // nothing is changed.
            if (this.DataItem == null || this.DataItem.Value == null || this.DataItem.DeviceValue == null)
            {
                _Log.Error("CheckBox:: SetDataItemChecked : Failed to set DataItem checked. DataItem is Null", LogType.FILE);
                return;
            }

            if (Dispatcher.CheckAccess())
            {
                this.CheckBoxText.IsChecked = value;
                this.DataItem.Checked = value;
                this.DataItem.Value = value;
                // Setting DeviceValue along with Value records the new state as the device's own
                // value, unlike CheckBoxChecked, which leaves DeviceValue untouched.
                this.DataItem.DeviceValue = value;
                return;
            }

            Dispatcher.Invoke(new Action(() => { this.SetDataItemChecked(value); }));
        }

        /// <summary>
        /// Sets the data item enabled.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetDataItemEnabled(bool value)
        {
            if (this.DataItem == null)
            {
                _Log.Error("CheckBox:: SetDataItemChecked : Failed to set DataItem. DataItem is Null", LogType.FILE);
                return;
            }

            if (Dispatcher.CheckAccess())
            {
                // Only the inner box and the item's Enabled flag change; the label follows because
                // its click handler checks CheckBoxText.IsEnabled.
                this.CheckBoxText.IsEnabled = value;
                this.DataItem.Enabled = value;
                return;
            }

            Dispatcher.Invoke(new Action(() => { this.SetDataItemEnabled(value); }));
        }

        /// <summary>
        /// Set Background of textblock to empty
        /// </summary>
        public void SetBackgroundempty()
        {
            if (Dispatcher.CheckAccess())
            {
                // Removes the yellow pending-change highlight and resets the status to GOOD;
                // ProcessPropertyChanged calls this when IsHot drops to false.
                this.txtblock.Background = null;
                this.DataItem.Status = IOStatus.GOOD;
                return;
            }

            Dispatcher.Invoke(new Action(() => { this.SetBackgroundempty(); }));
        }

        /// <summary>
        /// Called when [un checked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnChecked(object sender, RoutedEventArgs e)
        {
            this.OnDataChanged();
        }

        /// <summary>
        /// Called when [checked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            this.OnDataChanged();
        }
        #endregion

        /// <summary>
        /// Checks for culture changes
        /// </summary>
        /// <param name="culture">The Culture.</param>
        public override void OnCultureChanged(string culture)
        {
            // Unlike Initialize, this handler always uses Definition.Label, with no fallback to
            // the variable's label.
            base.OnCultureChanged(culture);
            if (this.Device == null || Device.ResourceProvider == null || Definition == null)
            {
                _Log.Error(string.Format("CheckBox:: OnCultureChanged : Failed to get string {0} from resource provider. Device or Definition is Null", culture), LogType.FILE);
                return;
            }
            this.txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// Initializes the specified user control
        /// </summary>
        public override void Initialize()
        {
            // Device, with its Package and ResourceProvider, and Controller must all be present;
            // otherwise the control stays unbound and nothing else is set.
            if (this.Device == null || this.Device.Package == null || this.Device.ResourceProvider == null)
            {
                _Log.Error("CheckBox:: Initialize : Failed to intialize. Device is Null", LogType.FILE);
                return;
            }

            if (Controller == null || Controller.ResourceProvider == null || this.Definition == null)
            {
                _Log.Error("CheckBox:: Initialize : Failed to intialize. Controller or Definition is Null", LogType.FILE);
                return;
            }

            // The Controller supplies the item for the definition's DataItem key. It becomes the
            // DataContext for XAML bindings and the object every later update reads and writes.
            this.DataItem = Controller.GetOrCreateBindableDataItem(this.Definition.DataItem) as DataItem;
            this.DataContext = this.DataItem;
            // Status starts as UNKNOWN until a toggle or a write settles it.
            this.DataItem.Status = IOStatus.UNKNOWN;
            this.Source = this.DataItem.Source;

            var variableDefinition = Device.GetVariableDefinition(this.Definition.Name);

            // Label precedence here is the definition's Label first, then the variable's; if
            // neither has one, the text keeps its template value.
            if (!string.IsNullOrEmpty(this.Definition.Label))
            {
                this.txtblock.Text = Device.ResourceProvider.GetString(this.Definition.Label);
            }
            else if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Label))
            {
                this.txtblock.Text = Device.ResourceProvider.GetString(variableDefinition.Label);
            }

            this.CheckBoxText.IsEnabled = this.Definition.Enabled;
            // A default definition forces the box checked, otherwise the template state stays. The
            // resulting Checked event already runs OnDataChanged during initialization, and
            // because IsDefault is true it takes the write branch.
            this.CheckBoxText.IsChecked = this.Definition.IsDefault == true ? true : this.CheckBoxText.IsChecked;
            // -1 means no width was given; any other value, 0 included, sizes both the control and
            // its text.
            if (this.Definition.Width != -1)
            {
                this.Width = this.Definition.Width;
                this.txtblock.Width = this.Definition.Width;
            }

            var checkBoxDefinition = this.Definition as CheckBoxDefinition;
            this.SetToolTip();
            if (checkBoxDefinition != null)
            {
                // A definition that is not a CheckBoxDefinition keeps the template margin.
                this.SetMargin(checkBoxDefinition);
            }
            this.DataItem.PropertyChanged += this.DataItemPropertyChanged;

            this.CheckBoxText.Visibility = this.Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            this.txtblock.Visibility = this.Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            this.StatusImage.Visibility = this.Definition.Visible ? Visibility.Visible : Visibility.Collapsed;

            // A non-empty EnableIf that the device's feature set does not match disables the
            // control, the box and the text, whatever Definition.Enabled says.
            if (!string.IsNullOrEmpty(this.Definition.EnableIf) && !Device.IsFeatureSetMatch(this.Definition.EnableIf))
            {
                this.IsEnabled = false;
                this.CheckBoxText.IsEnabled = false;
                this.txtblock.IsEnabled = false;
            }
            // This replaces the StatusImage visibility set just above: the status icon shows only
            // when the definition is both visible and enabled.
            this.StatusImage.Visibility = this.Definition.Visible && this.Definition.Enabled ? Visibility.Visible : Visibility.Collapsed;

            // The same handler is removed again in Dispose.
            this.Device.ResourceProvider.LanguageChanged += new SOLRELIO.Localization.LanguageChangedDelegate(this.ResourceProviderLanguageChanged);
        }
        /// <summary>
        /// Uses the same label precedence as Initialize; a label that resolves to empty leaves the
        /// current text unchanged.
        /// </summary>
        private void ResourceProviderLanguageChanged(string culture)
        {
            if (this.Device == null || Device.ResourceProvider == null || Definition == null)
            {
                _Log.Error(string.Format("CheckBox:: ResourceProviderLanguageChanged : Failed to get string {0} from resource provider. Device or Definition is Null", culture), LogType.FILE);
                return;
            }
            var label = Definition.Label;
            if (string.IsNullOrEmpty(label))
            {
                var variableDefinition = Device.GetVariableDefinition(this.Definition.Name);
                label = variableDefinition != null ? variableDefinition.Label : label;
            }
            if (!string.IsNullOrEmpty(label))
            {
                this.txtblock.Text = Device.ResourceProvider.GetString(label);
            }
        }

        /// <summary>
        /// Handles the property changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the work on the UI thread without blocking the code that raised
            // the notification, so the change is applied later, in dispatcher order.
            this.Dispatcher.BeginInvoke(new PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
        }

        /// <summary>
        /// Processes the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dataItem = sender as DataItem;
            if (dataItem == null)
            {
                _Log.Error("CheckBox:: ProcessPropertyChanged : Failed to typecast sender as DataItem. DataItem is Null", LogType.FILE);
                return;
            }

            // Values "1" and "0" map to true and false; any other text must parse as a bool.
            // bool.TryParse sets its out argument to false on failure, so an unparsable value such
            // as "yes" unchecks the box, while "True" checks it.
            if (e.PropertyName == "Value")
            {
                if (this.DataItem.Value == null)
                {
                    _Log.Error("CheckBox:: ProcessPropertyChanged : Process Property changed failed. DataItem value is Null", LogType.FILE);
                    return;
                }
                bool convertedValue = true;
                var value = string.Empty;
                if (this.DataItem.Value.ToString() == "1" || this.DataItem.Value.ToString() == "0")
                {
                    value = this.DataItem.Value.ToString() == "1" ? "true" : "false";
                }
                else
                {
                    value = this.DataItem.Value.ToString();
                }

                if (!bool.TryParse(value, out convertedValue))
                {
                    _Log.Debug(string.Format("CheckBox:: ProcessPropertyChanged :Failed to get converted value. Value {0} is not able to convert to bool type", this.DataItem.Value), LogType.FILE);
                }

                this.DataItem.Checked = convertedValue;
                // Setting IsChecked raises Checked or Unchecked only when the state actually
                // changes. A device-side value that differs from the box therefore flows back
                // through OnDataChanged.
                this.CheckBoxText.IsChecked = this.DataItem.Checked;
            }

            // An IsHot change also copies the item's visibility and switches the yellow
            // pending-change highlight on or off.
            if (e.PropertyName == "IsHot")
            {
                this.Visible = dataItem.Visible;
                if (!this.DataItem.IsHot)
                {
                    this.SetBackgroundempty();
                }
                else
                {
                    this.txtblock.Background = new SolidColorBrush(Colors.Yellow);

                }
            }
        }

        /// <summary>
        /// Handles property changed event an applies changes
        /// </summary>
        private void OnDataChanged()
        {
            bool deviceValue;
            bool currValue;
            // OnDataChanged runs for every state change of the box. It reads the item through
            // DataContext and first stores the user's choice through SetUserValue and Checked.
            DataItem bindableDataItem = this.DataContext as DataItem;
            if (bindableDataItem == null)
            {
                _Log.Error("CheckBox:: OnDataChanged : Failed to typecast DataContext as DataItem. DataItem is Null", LogType.FILE);
                return;
            }
            bindableDataItem.SetUserValue((bool)this.CheckBoxText.IsChecked);
            bindableDataItem.Checked = this.CheckBoxText.IsChecked.Value;

            var checkBoxDefinition = this.Definition as CheckBoxDefinition;
            if (checkBoxDefinition == null)
            {
                _Log.Error(string.Format("CheckBox:: OnDataChanged : Failed to typecast Control definition {0} to CheckBox Definition. CheckBox Definition is Null", Definition), LogType.FILE);
                return;
            }
            // Without AutoWrite and for a non-default definition the change is only staged.
            // DeviceValue and Value are normalised the same way as in ProcessPropertyChanged and
            // then compared, and a failed parse leaves that side false.
            if (!checkBoxDefinition.AutoWrite && !Definition.IsDefault)
            {
                deviceValue = true;
                currValue = true;
                var value = string.Empty;
                var val = string.Empty;

                if (this.DataItem == null || this.DataItem.DeviceValue == null)
                {
                    _Log.Error(string.Format("CheckBox:: OnDataChanged : Data Changed event failed for Definition {0}. DataItem is Null", Definition), LogType.FILE);
                    return;
                }
                if (this.DataItem.DeviceValue.ToString() == "1" || this.DataItem.DeviceValue.ToString() == "0")
                {
                    value = this.DataItem.DeviceValue.ToString() == "1" ? "true" : "false";
                }
                else
                {
                    value = this.DataItem.DeviceValue.ToString();
                }
                if (this.DataItem.Value.ToString() == "1" || this.DataItem.Value.ToString() == "0")
                {
                    val = this.DataItem.Value.ToString() == "1" ? "true" : "false";
                }
                else
                {
                    val = this.DataItem.Value.ToString();
                }

                if (!bool.TryParse(value, out deviceValue))
                {
                    _Log.Debug(string.Format("CheckBox:: OnDataChanged :Failed to get converted value. Value {0} is not able to convert to bool type", this.DataItem.DeviceValue), LogType.FILE);
                }
                if (!bool.TryParse(val, out currValue))
                {
                    _Log.Debug(string.Format("CheckBox:: OnDataChanged :Failed to get converted value. Value {0} is not able to convert to bool type", this.DataItem.Value), LogType.FILE);
                }
                if (this.Device == null)
                {
                    _Log.Error(string.Format("CheckBox:: OnDataChanged : Data Changed event failed for Definition {0}. Device is Null", Definition), LogType.FILE);
                    return;
                }
                var varDef = Device.GetVariableDefinition(this.DataItem.Name);
                if (varDef == null)
                {
                    _Log.Error(string.Format("CheckBox:: OnDataChanged : Data Changed event failed for Definition {0}. Failed to get variable definition for {1}", Definition, this.DataItem.Name), LogType.FILE);
                    return;
                }

                // For example DeviceValue 0 with Value true compares false against true, so the
                // item is marked hot, the text turns yellow and the status becomes WARNING. Equal
                // values clear the highlight and set DYNAMIC for a "Dynamic" storage variable on a
                // dynamic definition, otherwise GOOD.
                if (deviceValue != currValue)
                {
                    bindableDataItem.IsHot = true;
                    this.DataItem.IsHot = true;
                    this.txtblock.Background = new SolidColorBrush(Colors.Yellow);
                    this.DataItem.Status = IOStatus.WARNING;
                }
                else
                {
                    if (varDef.StorageType == "Dynamic" && Definition.IsDynamic)
                    {
                        bindableDataItem.IsHot = false;
                        this.DataItem.IsHot = false;
                        this.txtblock.Background = null;
                        this.DataItem.Status = IOStatus.DYNAMIC;
                    }
                    else
                    {
                        bindableDataItem.IsHot = false;
                        this.DataItem.IsHot = false;
                        this.txtblock.Background = null;
                        if (varDef.StorageType == "Dynamic" && Definition.IsDynamic)
                        {
                            this.DataItem.Status = IOStatus.DYNAMIC;
                        }
                        else
                        {
                            this.DataItem.Status = IOStatus.GOOD;
                        }
                    }
                }
            }
            else
            {
                if (this.Device == null || this.DataItem == null)
                {
                    _Log.Error("CheckBox:: OnDataChanged : Process Property changed failed. Device or DataItem is Null", LogType.FILE);
                    return;
                }
                // With AutoWrite or a default definition, the current Value is written straight to
                // the device at high priority in the device's current operation mode.
                OperationContext operationContext = new OperationContext()
                {
                    OperationMode = this.Device.OperationMode,
                    Priority = Priorities.High
                };

                ItemValueCollection writeValues = new ItemValueCollection();
                // A single ItemValue, keyed by the item definition's name, carries the value to
                // write.
                writeValues.Add(new ItemValue(this.DataItem.Definition.Name, this.DataItem.Value));
                                
                this.Device.WriteAsync(operationContext, writeValues, ((writeResponse) =>
                {
                    // A null response is ignored. A bad status is only logged and leaves the
                    // highlight and status unchanged; only a good status clears the hot state and
                    // sets GOOD.
                    if (writeResponse == null)
                    {
                        return;
                    }

                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        bindableDataItem.IsHot = false;
                        this.DataItem.IsHot = false;
                        this.txtblock.Background = null;
                        this.DataItem.Status = IOStatus.GOOD;
                    }
                    else
                    {
                        _Log.Error(string.Format("CheckBox:: OnDataChanged : DataItem {0} not able to write. Status Code is Bad", this.DataItem.Name), LogType.FILE);
                    }
                }));
            }
        }

        protected override void Dispose(bool disposable)
        {
            // Detaches every handler attached in the constructor and Initialize before clearing
            // Definition and Controller. Removing a new delegate over the same method works
            // because delegates compare equal by target and method.
            if (disposable)
            {
                this.CheckBoxText.Checked -= this.OnChecked;
                this.CheckBoxText.Unchecked -= this.OnUnChecked;
                this.txtblock.PreviewMouseLeftButtonDown -= this.TextblockPreviewMouseLeftButtonDown;
                if (this.Device != null && this.Device.ResourceProvider != null)
                {
                    this.Device.ResourceProvider.LanguageChanged -= new SOLRELIO.Localization.LanguageChangedDelegate(this.ResourceProviderLanguageChanged);
                }
                if(this.DataItem != null)
                {
                    this.DataItem.PropertyChanged -= this.DataItemPropertyChanged;
                }
                Definition = null;
                Controller = null;
            }
            base.Dispose(disposable);
        }
    }
}
