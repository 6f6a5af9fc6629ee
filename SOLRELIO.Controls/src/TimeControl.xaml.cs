/*
 * Links a time spinner to a device data item in both directions. Initialize subscribes to the
 * item's property changes, and each change is passed to the UI thread. There a new Value is parsed
 * into TimeData, which the spinner's Value binding reads, and IsHot paints the spinner yellow or
 * white. User input goes the other way: key presses, typed text and +/- clicks mark the item hot,
 * then the text and value handlers push the spinner value with SetUserValue and set the item's
 * Status. The +/- handlers and OnTextChanged share _IsIncreseDecreaseValue, so a click must come
 * before the text change it affects.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using SOLRELIO.Util;

    public partial class TimeControl : DataControl
    {
        /// <summary>
        /// True only when the most recent key handled by OnKeyDown was Left or Right Ctrl; every
        /// other key resets it to false.
        /// </summary>
        public bool IsControlKeyDown { get; set; }  

        /// <summary>
        /// Set by either +/- repeat button and cleared by the next OnTextChanged that runs while
        /// the item is hot, which then writes the spinner value to the item.
        /// </summary>
        private bool _IsIncreseDecreaseValue;

        /// <summary>
        /// Gets or sets the time data.
        /// </summary>
        /// <value>
        /// The time data.
        /// </value>
        public DateTime TimeData
        {
            get
            {
                return _TimeData;
            }
            set
            {
                _TimeData = value;
                // There is no equality check, so assigning the same time still raises the change
                // that refreshes the dtTime binding.
                OnPropertyChanged("TimeData");
            }
        }
        private DateTime _TimeData;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeControl"/> class.
        /// </summary>
        public TimeControl()
        {
            // Must run first because it creates dtTime, which the next lines subscribe to.
            InitializeComponent();

            this.dtTime.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(OnPreviewTextInput);
            // Every spinner value change goes to OnTimeValueChanged, which writes it back to the
            // item once the item has a DeviceValue.
            this.dtTime.ValueChanged += new RoutedPropertyChangedEventHandler<object>(OnTimeValueChanged);
            this.dtTime.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(OnPreviewKeyDown);

        }
        
        /// <summary>
        /// Initializes the current instance of <see cref="TimeControl"/> class.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Set width based on definition
            if (Definition.Width != -1)
            {
                // A definition width of -1 leaves Width unset, so the control keeps its layout
                // size.
                this.Width = Definition.Width;
            }

            //// Set invalid data at inital time.
            if (DataItem != null)
            {
                // The item starts as Unsafe until OnTextChanged picks a status from the data the
                // spinner shows.
                DataItem.Status = SOLRELIO.Core.IOStatus.Unsafe;
            }

            // Set Margin
            if (String.IsNullOrEmpty(Definition.Margin))
            {
                // Without a margin in the definition the control gets a one-unit left gap only.
                this.Margin = new Thickness(1, 0, 0, 0);
            }
            else
            {
                SetMargin(Definition);
            }

            if (!String.IsNullOrEmpty(Definition.Description))
            {
                // SetToolTip below can replace this with the variable definition's description,
                // which takes precedence.
                dtTime.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            }

            if (!Definition.Enabled)
            {
                // Only a disabled definition is copied; an enabled one leaves the control's
                // current Enabled value untouched.
                this.Enabled = Definition.Enabled;
            }

            // Set tooltip
            SetToolTip();


            // The Value binding on dtTime names no source, so making this control the DataContext
            // points it at TimeData.
            this.DataContext = this;

            if (DataItem != null)
            {
                // Subscribed only after the binding source is set, so the first Value change can
                // already update the shown time; Dispose removes it again.
                DataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDataItemPropertyChanged);
            }
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        private void OnDataChanged()
        {
            // Marking the item hot makes ProcessPropertyChanged paint the spinner yellow and makes
            // OnTextChanged treat the shown value as a user edit.
            if (DataItem != null)
            {       
            	DataItem.IsHot = true;
            }
        }
                
        /// <summary>
        /// Sets the tooltip.
        /// </summary>
        private void SetToolTip()
        {
            // Without a device the variable definition can't be looked up, so the method logs and
            // leaves any tooltip set earlier.
            if (Device == null)
            {
                _Log.Error(String.Format("Time :: SetToolTip : Failed to set tooltip for definition {0}. Device is Null", Definition), LogType.FileOnly);
                return;
            }

            // Check in Variable Definition if the tooltip is set.
            SOLRELIO.Common.VariableDefinition def = Device.GetVariableDefinition(Definition.Name);

            // The variable's own description wins; the screen definition's description is only the
            // fallback.
            if (def != null && !String.IsNullOrEmpty(def.Description))
            {
                dtTime.ToolTip = Controller.ResourceProvider.GetString(def.Description);
                return;
            }

            // Check in 4000 definition if the tooltip is set.
            if (!String.IsNullOrEmpty(Definition.Description))
            {
                dtTime.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            }
        }

        protected override void Dispose(bool disposable)
        {
            // A new delegate to the same method on the same object compares equal, so each -=
            // detaches the handler added earlier.
            if (disposable)
            {
                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnDataItemPropertyChanged);
                }

                this.dtTime.PreviewTextInput -= new System.Windows.Input.TextCompositionEventHandler(OnPreviewTextInput);
                this.dtTime.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(OnTimeValueChanged);
            }

            base.Dispose(disposable);
        }

        /// <summary>
        /// Called when [data item property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Invoke runs ProcessPropertyChanged synchronously on the control's dispatcher so
                // it may touch dtTime even when the item raises the change on another thread; any
                // exception it throws is logged here rather than passed back to the raiser.
                this.Dispatcher.Invoke(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
            }
            catch (Exception ex)
            {
                Logger.Exception("Exception Captured", ex, LogType.FileOnly);
            }
        }

        /// <summary>
        /// Processes the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (DataItem == null)
            {
                _Log.Info(String.Format("DTMTimeControl :: ProcessPropertyChanged : DataItem is null."), LogType.FileOnly);
                return;
            }

            // Handle IsHot Property
            if (e.PropertyName == "IsHot")
            {
                if (DataItem.IsHot)
                {
                    // Yellow marks an edit not yet taken by the device data; white is restored
                    // when IsHot goes false.
                    dtTime.Background = Brushes.Yellow; 
                }
                else
                {
                    dtTime.Background = Brushes.White;
                }
            }

            // A null Value is ignored, so the spinner keeps its current time.
            if (e.PropertyName == "Value")
            {
                //// Check value is Null or not.
                if (DataItem.Value == null)
                {
                    //// The value will be null initially. Return without doing any process.
                    return;
                }

                DateTime dt;
                // The value is parsed from its string form, e.g. "14:30:00" gives today's date at
                // 14:30; text that won't parse is logged and the shown time is kept.
                if (!DateTime.TryParse(DataItem.Value.ToString(), out dt))
                {
                    _Log.Error(String.Format("DTMTimeControl :: ProcessPropertyChanged:Unable to Convert DataItem to Date Time Format for value {0}", DataItem.Value), LogType.FileOnly);
                    return;
                }

                //// Update the time data
                TimeData = dt;
            }
        }


        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Only an editable spinner counts: paste (V with Control held), cut (X with
            // Control as the sole modifier) and Backspace/Delete each mark the item hot.
            if ((sender as DateTimeUpDown).IsEditable)
            {
                if (System.Windows.Input.Key.V == e.Key && (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    OnDataChanged();
                }

                if (System.Windows.Input.Key.X == e.Key && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
                {
                    OnDataChanged();
                }

                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    OnDataChanged();
                }
            }
        }

        /// <summary>
        /// Called when [key down] Handles Enter, Control + X and Control + V Keys
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (System.Windows.Input.Key.LeftCtrl == e.Key || System.Windows.Input.Key.RightCtrl == e.Key)
            {
                IsControlKeyDown = true;
            }
            else
            {
                IsControlKeyDown = false;
            }

            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && System.Windows.Input.Key.V == e.Key)
            {
                OnDataChanged();
            }

            // Modifiers must equal Control exactly, so Ctrl+Shift+X does not mark the item hot.
            if (System.Windows.Input.Key.X == e.Key && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                OnDataChanged();
            }

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                OnDataChanged();
            }

            DateTimeUpDown dt = (DateTimeUpDown)sender;

            // This test comes after the hot checks above, so those apply even to a read-only or
            // disabled spinner; only later handling of the key is blocked by Handled.
            if (dt != null)
            {
                // If editable is false or enabled is false don't process
                if ((!dt.IsEditable) || (!dt.IsEnabled))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            //// Setting invalid data false if the timer is changed.
            DataItem.IsInvalidData = false;

            if (Device == null)
            {
                _Log.Error(String.Format("TimeControl :: OnTextChanged : OnText Changed event failed for DataItem {0}. Device is Null", DataItem), LogType.FileOnly);
                return;
            }

            // The variable definition is needed for its StorageType in the status branch below;
            // without it no status is set at all.
            SOLRELIO.Common.VariableDefinition def = Device.GetVariableDefinition(DataItem.Name);

            if (def == null)
            {
                _Log.Error(String.Format("TimeControl:: OnTextChanged : OnText Changed event failed for DataItem {0}. Failed to get variable definition for {1}", DataItem, DataItem.Name), LogType.FileOnly);
                return;
            }


            DateTimeUpDown datetime = sender as DateTimeUpDown;

            // For Editable Date Time Control, OnTextChanged event is deligating the OnDataChanged() method.
            if (datetime.IsEditable)
            {
                // Editable text changes mark the item hot, so the hot branch below always runs for
                // them.
                OnDataChanged();
            }

            // Hot means a user edit: the error is cleared, status becomes OK and the user-changed
            // value is reset. A non-hot change comes from device data and a status is chosen from
            // it.
            if (DataItem.IsHot)
            {
                DataItem.ValidationError = String.Empty;

                DataItem.Status = SOLRELIO.Core.IOStatus.OK;
                DataItem.SetUserChangedValue(null);

                // Handle Increase/Decrease Value
                if (_IsIncreseDecreaseValue == true)
                {

                    if (DataItem != null)
                    {                       
                        // Only after a +/- click does this method write the new spinner value;
                        // typed edits are not written here.
                        DataItem.SetUserValue(datetime.Value);
                    }

                    // Clearing the flag ties it to one text change per click; a held repeat button
                    // fires Click again and sets it each time.
                    _IsIncreseDecreaseValue = false;
                    return;
                }
            }
            else
            {
                //// Handle Status
                if (DataItem.Value == null)
                {
                    // With no device value yet the item stays Unsafe, matching its state after
                    // Initialize.
                    DataItem.Status = SOLRELIO.Core.IOStatus.Unsafe;
                    return;
                }

                // Dynamic needs both the variable stored as "Dynamic" and the screen definition
                // marked dynamic; e.g. StorageType "Dynamic" with IsDynamic false falls through to
                // SafeLastValue.
                if (def.StorageType == "Dynamic" && Definition.IsDynamic)
                {
                    DataItem.Status = SOLRELIO.Core.IOStatus.Dynamic;
                    DataItem.IsDynamicData = true;
                    return;
                }
               
                DataItem.Status = SOLRELIO.Core.IOStatus.SafeLastValue;
            }
        }

        /// <summary>
        /// Called when [increase button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnIncreaseButtonClick(object sender, RoutedEventArgs e)
        {
            // Only sets the flag, which the next OnTextChanged reads.
            _IsIncreseDecreaseValue = true;
        }

        /// <summary>
        /// Called when [decrease button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnDecreaseButtonClick(object sender, RoutedEventArgs e)
        {
            _IsIncreseDecreaseValue = true;
        }

        /// <summary>
        /// Called when [lost focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            DateTimeUpDown datetime = sender as DateTimeUpDown;
            if (DataItem == null || Device == null)
            {
                Logger.Error("TextControl :: OnLostFocus : OnLostFocus event failed. DataItem or Device is Null", LogType.FileOnly);
                return;
            }

            // Set Invalid data false
            DataItem.IsInvalidData = false;
            DataItem.ValidationError = String.Empty;

            if (DataItem.IsHot)
            {
                // A value is committed on leaving the spinner only when hot; the invalid-data and
                // validation flags are cleared either way.
                DataItem.SetUserValue(datetime.Value);
            }
        }

        private void OnTimeValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DateTimeUpDown datetime = sender as DateTimeUpDown;
            // Changes that happen before the item has its first DeviceValue are not sent back.
            if (DataItem != null && DataItem.DeviceValue != null)
            {
                DataItem.SetUserValue(datetime.Value);
            }
        }

        private void OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Preview input comes before the text changes, so the item is already hot when
            // OnTextChanged runs.
            if ((sender as DateTimeUpDown).IsEditable)
            {
                OnDataChanged();
            }
        }

        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (DataItem == null || Device == null)
            {
                Logger.Error("TimeControl :: OnPreviewKeyDown : OnPreviewKeyDown event failed. DataItem or Device is Null", LogType.FileOnly);
                return;
            }

            if (Device.GetVariableDefinition(DataItem.Name) == null)
            {
                Logger.Error(String.Format("TimeControl :: OnPreviewKeyDown : Failed to get variable definition for DataItem {0}. DataItem Definition is Null", DataItem.Name), LogType.FileOnly);
                return;
            }

            // Check user is selecting the value using space or back or delete
            if (Key.Space == e.Key || Key.Back == e.Key || Key.Delete == e.Key)
            {
                // Backspace and Delete change the text without raising text input, so they are
                // caught here to mark the item hot. Nothing is marked when the item, device or
                // variable definition is missing.
                OnDataChanged();
            }
        }
    }
}
