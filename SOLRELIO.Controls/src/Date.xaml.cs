/*
 * Shows and edits a device date through a DatePickerControl and keeps the bound data item's IsHot
 * flag, user value and IOStatus in step with what the user does. Initialize must run first: it
 * checks Definition and Controller, picks the layout from the definition's type, applies
 * background, width and tooltip, and only then subscribes to the data item's PropertyChanged.
 * Typing, deleting, pasting and picking a date go through OnDataChanged or
 * OnComboSelectionChanged, which set IsHot and record the user's text. The IsHot change returns
 * through DataItemPropertyChanged on the UI thread and turns the picker yellow or white. Dispose
 * removes the subscriptions, and DatePickerControl reaches the toolkit picker's inner text box by
 * reflection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for Date.xaml
    /// </summary>
    public partial class Date : DataControl
    {
        /// <summary>
        /// Enabled maps directly onto the picker's IsEnabled. The getter reads it on the calling
        /// thread, while the setter moves the write to the UI thread when needed.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return DateText.IsEnabled;
            }

            set
            {
                // WPF controls may only be written on their dispatcher thread, so a call from
                // another thread is handed to the dispatcher synchronously.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        DateText.IsEnabled = value;
                    }));

                    // Returning here keeps the property from being written a second time off the
                    // UI thread.
                    return;
                }

                DateText.IsEnabled = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Date class.
        /// </summary>
        public Date()
        {
            InitializeComponent();
        }

        #region Public Methods

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // If Definition, Controller or its ResourceProvider is null, none of the later setup
            // runs. That includes the PropertyChanged subscription, so the control would never
            // recolour on edits.
            if (Definition == null || Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error("Date:: Initialize : Failed to Initialize. Definition OR Controller is Null", LogType.Error);
                return;
            }

            if (this.DataItem != null)
            {
                // The status is set before layout and tooltip work. The item keeps Initializing
                // until a later event, such as a date selection, assigns another status.
                this.DataItem.Status = IOStatus.Initializing;
            }

            // ControlType has to be chosen here because ApplyControlState switches on it just
            // below.
            SetDefinitionType();

            SetBackGround();

            // A definition Width of -1 keeps the picker's own width. For example, Width 120 sets
            // the picker to 120, while -1 leaves it unchanged.
            DateText.Width = Definition.Width != -1 ? Definition.Width : DateText.Width;

            SetToolTip();

            ApplyControlState();

            // With the control as its own DataContext, any bindings inside it resolve against this
            // control's properties.
            this.DataContext = this;

            // The subscription is made last, after all setup, and Dispose removes it again.
            if (this.DataItem != null)
            {
                // Subscribes to the properties changed event
                this.DataItem.PropertyChanged += DataItemPropertyChanged;
            }
        }

        #region Private Methods

        /// <summary>
        /// The device's variable description wins. The definition's own Description is used only
        /// when no variable definition is found or it has no description. Either text is looked up
        /// through ResourceProvider.GetString before it is shown. If Device is null, no tooltip is
        /// set.
        /// </summary>
        private void SetToolTip()
        {
            if (this.Device == null)
            {
                _Log.Error(string.Format("Date :: SetToolTip : Failed to set tooltip for definition {0}. Device is Null", Definition), LogType.Error);
                return;
            }

            var variableDefinition = this.Device.GetVariableDefinition(Definition.Name);

            if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Description))
            {
                DateText.ToolTip = Controller.ResourceProvider.GetString(variableDefinition.Description);
            }
            else
            {
                // Description may be defined in the xml or device definition.
                if (!string.IsNullOrEmpty(Definition.Description))
                {
                    DateText.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
                }
            }
        }

        /// <summary>
        /// The specific definition types are tested before DateDefinition. A wave or line
        /// definition that also derives from DateDefinition therefore does not fall through to
        /// Plain. A definition of none of these types leaves ControlType unchanged.
        /// </summary>
        private void SetDefinitionType()
        {
            if (Definition is WaveDateDefinition)
            {
                ControlType = ControlStyle.Wave;
            }
            else if (Definition is LineDateDefinition)
            {
                ControlType = ControlStyle.Line;
            }
            else if (Definition is DateDefinition)
            {
                ControlType = ControlStyle.Plain;
            }
        }

        private void SetBackGround()
        {
            if (Definition != null && !string.IsNullOrEmpty(Definition.Background))
            {
                // BrushConverter accepts colour strings such as "#FFFF00" or colour names. A
                // string it cannot parse makes ConvertFrom throw.
                var converter = new BrushConverter();
                // Change the hexadecimal string to a brush
                Brush brush = (Brush)converter.ConvertFrom(Definition.Background);

                DateText.Background = brush;
            }
        }

        /// <summary>
        /// Apply the presentation to the Date Control based on the Control type.
        /// </summary>
        protected override void ApplyControlState()
        {
            // Any other ControlType leaves every element at the grid's default cell, row 0 and
            // column 0.
            switch (ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle();
                    break;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
            }
        }

        /// <summary>
        /// Setting IsHot turns the picker yellow through the PropertyChanged handler. When this
        /// runs from a preview event, DateText.Text still holds the text from before the pending
        /// keystroke or paste.
        /// </summary>
        private void OnDataChanged()
        {
            if (this.DataItem != null)
            {
                this.DataItem.IsHot = true;

                this.DataItem.SetUserChangedValue(DateText.Text);
            }
        }

        /// <summary>
        /// Close adds nothing of its own; the event cleanup happens in Dispose.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        private void SetWaveStyle()
        {
            // In wave layout the label spans columns 1–2 of row 0, and the icon and picker sit in
            // row 2 at columns 0 and 1, so row 1 stays empty.
            Label.Width = 180;
            Label.Margin = new Thickness(4, 0, 0, 0);
            Grid.SetColumn(Label, 1);
            Grid.SetRow(Label, 0);
            Grid.SetColumnSpan(Label, 2);

            if (StatusImage.Visibility == Visibility.Visible)
            {
                Grid.SetColumn(StatusImage, 0);
                Grid.SetRow(StatusImage, 2);
            }
            else
            {
                Grid.SetColumn(StatusImage, 0);
                Grid.SetRow(StatusImage, 2);
            }

            Grid.SetColumn(DateText, 1);
            Grid.SetRow(DateText, 2);
        }

        private void SetLineStyle()
        {
            // Line layout puts the label, icon and picker side by side in columns 0, 1 and 2 of
            // row 0.
            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);
            Grid.SetColumn(StatusImage, 1);
            Grid.SetRow(StatusImage, 0);
            Grid.SetColumn(DateText, 2);
            Grid.SetRow(DateText, 0);
        }

        private void SetPlainStyle()
        {
            // Plain layout hides the label and stacks the icon and picker in cell 0,0. The picker
            // spans all four columns and, being declared later, draws over the icon.
            Label.Visibility = Visibility.Collapsed;
            Grid.SetColumn(StatusImage, 0);
            Grid.SetRow(StatusImage, 0);
            Grid.SetColumn(DateText, 0);
            Grid.SetRow(DateText, 0);

            Grid.SetColumnSpan(DateText, 4);
        }

        /// <summary>
        /// Diposes the unmanaged resources
        /// </summary>
        /// <param name="disposable">specifies explicit call to dispose or from finalizer.</param>
        protected override void Dispose(bool disposable)
        {
            // Handlers are removed only on an explicit dispose. On the finalizer path, the other
            // managed objects may already be gone.
            if (disposable)
            {
                if (this.DataItem != null)
                {
                    // unsubscribes to the properties changed event
                    this.DataItem.PropertyChanged -= DataItemPropertyChanged;
                }

                DateText.PreviewTextInput -= OnDatePreviewTextInput;
                DateText.SelectedDateChanged -= OnComboSelectionChanged;
            }

            base.Dispose(disposable);
        }

        /// <summary>
        /// Dataitem properties changed event
        /// </summary>
        protected override void DataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Verify if the method invocation is required
            if (this.Dispatcher.CheckAccess())
            {
                // Method invoked directly without marshalling
                ProcessPropertyChanged(sender, e);
            }
            else
            {
                // Obtain dispatcher thread to access the object and invoke the method
                this.Dispatcher.Invoke(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
            }
        }

        /// <summary>
        /// Only IsHot changes are handled. When IsHot is true, both the picker and its inner text
        /// box turn yellow. When it is false, both turn white and the status drops to IDLE.
        /// </summary>
        private void ProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsHot")
            {
                if (this.DataItem.IsHot)
                {
                    DateText.Background = Brushes.Yellow;

                    // The background not changed when gets user edit on drop down 
                    // so set for text block 
                    if (DateText.TextBox != null)
                    {
                        // TextBox is only captured after the picker's first render. Before that,
                        // only the outer picker gets recoloured.
                        DateText.TextBox.Background = Brushes.Yellow;
                        DateText.TextBox.BorderBrush = Brushes.Yellow;
                    }
                }
                else
                {
                    DateText.Background = Brushes.White;

                    if (DateText.TextBox != null)
                    {
                        // The reset to IDLE sits inside the TextBox check, so before the first
                        // render clearing IsHot leaves the status as it was.
                        DateText.TextBox.BorderBrush = Brushes.White;
                        DateText.TextBox.Background = Brushes.White;

                        // Here user change the value and device not refreshed. 
                        // So reset the status as blue
                        this.DataItem.Status = IOStatus.IDLE;
                    }
                }
            }
        }

        /// <summary>
        /// PreviewTextInput fires before the character enters the text, so the recorded text lags
        /// by one keystroke.
        /// </summary>
        private void OnDatePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// Reconciles a newly selected date with the item's stored current date, user value and
        /// device value, then sets IOStatus. It returns early when there is no data item or the
        /// selection was cleared.
        /// </summary>
        private void OnComboSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DateTime? dateTime = (sender as DatePickerControl).SelectedDate;

            if (this.DataItem == null || !dateTime.HasValue)
            {
                return;
            }

            // DateTime.MinValue from GetCurrentDataItem is treated as "no current date". The else
            // branch below is reached when there is no current date or the selection equals it.
            DateTime currentValue = ((DateDataItem)this.DataItem).GetCurrentDataItem();

            // When Write (to device) Failed selectedDate and device datetime Changed as not Equal,
            // So user have to change the value later try to update device the value not updated and test failed.
            // So this update the selected datetime value as user value. 
            // Then try to write and device will update the value.  
            if (currentValue != DateTime.MinValue && currentValue != dateTime)
            {
                // This sets the user value when the device has no value yet, a user value exists
                // and the selection differs. With DeviceValue null, the check below then logs and
                // returns, so no status is set.
                if (this.DataItem.DeviceValue == null && this.DataItem.UserValue != null)
                {
                    if (dateTime != currentValue)
                    {
                        this.DataItem.SetUserValue(dateTime);
                    }
                }

                if (this.DataItem.Value == null || this.DataItem.DeviceValue == null)
                {
                    _Log.Error("Date :: OnComboSelectionChanged : Combo Selection changed event failed. Value or Device Value is Null", LogType.Error);
                    return;
                }

                DateTime dataItemValue;

                // On a failed parse, dataItemValue stays at DateTime.MinValue and processing
                // continues. Two unparsable values would both be MinValue and compare as equal.
                if (!DateTime.TryParse(this.DataItem.Value.ToString(), out dataItemValue))
                {
                    _Log.Error(string.Format("Date :: OnComboSelectionChanged : Combo Selection changed event failed. Failed to convert Date value {0} to DateTime format.", this.DataItem.Value), LogType.Error);
                }

                DateTime dataItemDeviceValue;

                if (!DateTime.TryParse(this.DataItem.DeviceValue.ToString(), out dataItemDeviceValue))
                {
                    _Log.Error(string.Format("Date :: OnComboSelectionChanged : Combo Selection changed event failed. Failed to convert Date device value {0} to DateTime format.", this.DataItem.DeviceValue), LogType.Error);
                }

                // When the item's value matches the device value again, the edit is cancelled:
                // IsHot is cleared, which turns the picker white, and the status becomes IDLE.
                if (dateTime.HasValue && dataItemValue == dataItemDeviceValue && this.DataItem.IsHot)
                {
                    this.DataItem.IsHot = false;
                    this.DataItem.Status = IOStatus.IDLE;
                }

                // This condition also added because,
                // When user editing the date picker the current data item gets reset.
                // Compare the date value with has value and then store the datetime stamp
                // So this will update the datetime stamp when the combo has user entered values.
                if (dateTime.HasValue && dateTime != currentValue)
                {
                    // Clearing IsHot here means the status step at the end takes the not-hot
                    // branch. For example, picking a date that differs from the current one ends
                    // in DynamicRead or IDLE, not UserEdit.
                    this.DataItem.IsHot = false;
                    this.DataItem.SetUserChangedValue(DateText.Text);
                }

                if (dataItemValue != dataItemDeviceValue)
                {
                    // Pushing the selection as the user value keeps a pending edit available to
                    // write while the item and device values disagree.
                    this.DataItem.SetUserValue(dateTime);
                }
            }
            else
            {
                if (currentValue == DateTime.MinValue)
                {
                    ((DateDataItem)this.DataItem).SetCurrentDataItem(dateTime.Value);
                }
            }

            // The data item updates above have already happened by this point, so they stand even
            // when no status can be set.
            if (this.Device == null)
            {
                _Log.Error(string.Format("Date :: OnComboSelectionChanged : Combo Selection changed event failed for definition {0}. Device is Null", Definition), LogType.Error);
                return;
            }

            var variableDefinition = this.Device.GetVariableDefinition(this.DataItem.Name);

            if (variableDefinition == null)
            {
                _Log.Error(string.Format("Date:: OnComboSelectionChanged : Combo Selection changed event failed for definition {0}. Failed to get variable definition for {1}", Definition, this.DataItem.Name), LogType.Error);
                return;
            }

            // The final status is UserEdit while the item is hot. Otherwise it is DynamicRead when
            // the variable's storage type is "Dynamic" and the definition is dynamic, and IDLE in
            // every other case.
            if (this.DataItem.IsHot)
            {
                this.DataItem.Status = IOStatus.UserEdit;
            }
            else
            {
                // This code to make control as dynamic from dynamic-red
                if (variableDefinition.StorageType == "Dynamic" && Definition.IsDynamic)
                {
                    this.DataItem.Status = IOStatus.DynamicRead;
                }
                else
                {
                    this.DataItem.Status = IOStatus.IDLE;
                }
            }
        }

        private void DateText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Back and Delete raise no text input, so they are caught here instead. The recorded
            // text is still the text from before the deletion.
            if (Key.Back == e.Key || Key.Delete == e.Key)
            {
                OnDataChanged();
                if (this.DataItem != null)
                    this.DataItem.SetUserChangedValue(DateText.Text);
            }
        }
        #endregion

        #region Events
        // This events for combo text when user modify the datetime and click anywhere as focus out(change the date)
        private void DateText_OnTextPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string clipboard data counts, and an empty string is not treated as an edit.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                var clipboard = e.DataObject.GetData(typeof(String)) as string;

                if (!string.IsNullOrEmpty(clipboard))
                {
                    OnDataChanged();
                    if (this.DataItem != null)
                        this.DataItem.SetUserChangedValue(DateText.Text);
                }
            }
        }

        /// <summary>
        /// If the text no longer parses as a date, for example after clearing it, the item reverts
        /// to the device value. The user value is replaced, the hot flag is cleared and the
        /// user-changed value is set to the device value.
        /// </summary>
        private void DateText_LostFocus(object sender, RoutedEventArgs e)
        {
            DateTime val;

            if (this.DataItem == null)
            {
                return;
            }

            // This condition is added for when the text is cleared
            if (!DateTime.TryParse(sender.ToString(), out val))
            {
                // Get the device value and set the hot status to false
                this.DataItem.SetUserValue(this.DataItem.DeviceValue);
                this.DataItem.IsHot = false;
                this.DataItem.SetUserChangedValue(this.DataItem.DeviceValue);
                return;
            }
            // This condition is added for when the user has modified the text and focus out without 
            // changing the value, write button does not gets activated to write back the original value.
            if (this.DataItem.DeviceValue != null && this.DataItem.UserValue != null
                && this.DataItem.DeviceValue.ToString() == this.DataItem.UserValue.ToString())
            {
                // When the user value's text equals the device value's text and a date is
                // selected, IsHot is cleared. The edit is then no longer treated as pending.
                if (DateText.SelectedDate != null)
                {
                    this.DataItem.IsHot = false;
                    this.DataItem.SetUserChangedValue(DateText.Text);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// class to overwrite the calender watermark text
    /// datepicker retrive the format date , So overwrite
    /// </summary>
    public class DatePickerControl : System.Windows.Controls.DatePicker
    {
        /// <summary>
        /// TextBox stays null until OnRender has run and found the picker's private text box.
        /// </summary>
        public System.Windows.Controls.Primitives.DatePickerTextBox TextBox;

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The private "_textBox" field is read by reflection. If it is not found, TextBox
            // stays null and only the outer picker is recoloured.
            System.Reflection.FieldInfo textBoxField = typeof(System.Windows.Controls.DatePicker).GetField("_textBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (textBoxField != null)
            {
                TextBox = (System.Windows.Controls.Primitives.DatePickerTextBox)textBoxField.GetValue(this);

                // Setting the non-public Watermark to an empty string removes the prompt text from
                // an empty box. This runs on every render, not only the first.
                System.Reflection.PropertyInfo watermarkProperty = typeof(System.Windows.Controls.Primitives.DatePickerTextBox).GetProperty("Watermark", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                if (watermarkProperty != null)
                {
                    watermarkProperty.SetValue(TextBox, string.Empty, null);
                }
            }
        }
    }
    #endregion
}
