/*
 * A WPF text-entry control edits one device variable through a bound DataItem. Keystroke and
 * text-input handlers pre-filter input by the variable's data type, and any accepted edit marks
 * the item hot through OnDataChanged. OnTextChanged then runs the variable's configured validators
 * on the new text, and OnLostFocus validates again and commits the text as a typed user value.
 * Initialize must run before editing: it checks Device and Definition, subscribes to DataItem
 * changes, sets tooltips and alignment, and picks a layout style. Dispose removes every
 * subscription that the constructor and Initialize add.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Validators;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// TextControl
    /// </summary>
    public partial class TextControl
    {
        private delegate void SetStatusVisibilityDelegate(Visibility visibility);

        /// <summary>
        /// Tooltip created collapsed in Initialize. It is assigned as a placeholder so that an
        /// element without a description string shows no popup.
        /// </summary>
        private ToolTip _ToolTip;

        /// <summary>
        /// Set on every PreviewKeyDown, and true only when Shift is the sole modifier, so
        /// Ctrl+Shift gives false. It gates the OEM-key filtering for packedascii validators.
        /// </summary>
        private bool IsShiftKey { get; set; }

        /// <summary>
        /// Enabled
        /// </summary>
        public override bool Enabled
        {
            get { return TextGrid.IsEnabled; }
            // The grid may only be touched on its dispatcher thread, so a call from another thread
            // is marshalled synchronously through Dispatcher.Invoke and returns once the UI thread
            // has applied the value.
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => TextGrid.IsEnabled = value), null);
                    return;
                }
                TextGrid.IsEnabled = value;
            }
        }

        /// <summary>
        /// Checks if control key is pressed
        /// </summary>
        public bool IsControlKeyDown
        {
            // Written only by OnKeyDown. It is true when the most recent key pressed was LeftCtrl
            // or RightCtrl itself, and any other key clears it.
            get;
            set;
        }

        /// <summary>
        /// TextControl
        /// </summary>
        public TextControl()
        {
            InitializeComponent();
            // The handlers wired here are the same seven that Dispose removes, so the two lists
            // must be kept in step.
            Text.KeyUp += OnKeyUp;
            Text.KeyDown += OnKeyDown;
            Text.PreviewTextInput += OnPreviewTextInput;
            Text.PreviewMouseDown += OnPreviewMouseDown;
            Text.TextChanged += OnTextChanged;
            Text.LostFocus += OnLostFocus;
            Text.PreviewKeyDown += OnPreviewKeyDown;
        }

        /// <summary>
        /// OnCultureChanged:
        /// </summary>
        /// <param name="culture"></param>
        public override void OnCultureChanged(string culture)
        {
            // The base class handles the culture switch first, then the labels are applied again
            // so the new culture's text is shown.
            base.OnCultureChanged(culture);
            ApplyLabels();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // A read-only box ignores key releases. Otherwise paste, cut, Backspace or Delete mark
            // the DataItem hot so that the next TextChanged validates the edit.
            if (!((TextBox) sender).IsReadOnly)
            {
                if (Key.V == e.Key && IsControlKeyDown)
                {
                    OnDataChanged();
                }
                if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    OnDataChanged();
                }

                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    OnDataChanged();
                }
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any key other than Ctrl sets the flag back to false, so it reflects only the last
            // key pressed, not whether Ctrl is still held.
            if (Key.LeftCtrl == e.Key || Key.RightCtrl == e.Key)
            {
                IsControlKeyDown = true;
            }
            else
            {
                IsControlKeyDown = false;
            }

            if (IsControlKeyDown && Key.V == e.Key)
            {
                OnDataChanged();
            }

            if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                OnDataChanged();
            }

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                OnDataChanged();
            }

            // The hot-marking above runs before this read-only or disabled check. Setting Handled
            // then stops the key from reaching the box, but the item may already be flagged hot.
            var txtBox = (TextBox) sender;
            if (txtBox != null)
            {
                if (txtBox.IsReadOnly || !txtBox.IsEnabled)
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textbox = sender as TextBox;
            // ValidateControlInput returns true when the text should be rejected, and that result
            // becomes e.Handled, which cancels the input. Any selection that contains a minus sign
            // is always let through, so typing over a negative sign still works.
            if (!textbox.IsReadOnly)
            {
                bool isHandle = ValidateControlInput(e.Text);
                e.Handled = textbox.SelectedText.Contains("-") ? false : isHandle;
                if (e.Handled) return;

                // When the item's text already has MaxLength characters, the edit is marked hot
                // only if it replaces something. For example, with MaxLength 4 and "1234" fully
                // selected the first branch fires. With one character selected, 4 - 1 = 3 differs
                // from 4 and the second branch fires. With no selection, 4 - 0 = 4, so nothing is
                // marked.
                if (textbox.MaxLength == DataItem.Text.Length)
                {
                    if (textbox.SelectionLength == textbox.MaxLength)
                    {
                        OnDataChanged();
                        return;
                    }
                    if ((textbox.Text.Length - textbox.SelectionLength) != textbox.MaxLength)
                    {
                        OnDataChanged();
                        return;
                    }
                }
                else
                {
                    OnDataChanged();
                }
            }
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount is 3 or more only on a triple click, which selects the whole text and
            // focuses the box. Single and double clicks keep the standard TextBox behaviour.
            if (e.ClickCount > 2)
            {
                Text.SelectAll();
                Text.Focus();
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            #region Validation

            if (DataItem == null || Device == null)
            {
                Logger.Error("TextControl :: OnTextChanged : OnText Changed event failed. DataItem or Device is Null");
                return;
            }
            // The invalid flag is cleared before validation, so each change starts clean and is
            // flagged again only if a validator fails below.
            DataItem.IsInvalidData = false;
            
            if (Device == null)
            {
                _Log.Error(String.Format("TextControl :: OnTextChanged : OnText Changed event failed for definition {0}. Device is Null", Definition));
                return;
            }

            // The variable is looked up by the DataItem's name. If it is not found, no status is
            // set at all for this change.
            VariableDefinition definition = Device.GetVariableDefinition(DataItem.Name);
            if (definition == null)
            {
                _Log.Error(String.Format("TextControl:: OnTextChanged : OnText Changed event failed for definition {0}. Failed to get variable definition for {1}", Definition, DataItem.Name));
                return;
            }

            // Only a hot item, meaning one the user edited through one of the handlers that call
            // OnDataChanged, is validated here. Other changes, such as values coming from the
            // device, fall through to the status selection below.
            if (DataItem.IsHot)
            {
                bool isValid = true;
                var textbox = sender as TextBox;
                if (textbox == null)
                {
                    Logger.Error(String.Format("TextControl :: OnTextChanged : Failed to typecast sender as TextBox for dataItem {0}. TextBox is Null", DataItem.Name));
                    return;
                }
                DataItem.ValidationError = String.Empty;
                // Before validation start, IOStatus set as None
                DataItem.Status = IOStatus.None;

                // Validation complete, now the property is validated as HOT, so send the data to device
                List<ValidatorDefinition> validators = GetValidators(); //Get  validators
                // The raw text is recorded as the user's changed value before the validators run,
                // so even text that fails validation below is stored.
                DataItem.SetUserChangedValue(textbox.Text);
                if (validators != null && validators.Count > 0)
                {
                    foreach (ValidatorDefinition vDefinition in validators)
                    {
                        if (vDefinition == null)
                        {
                            Logger.Error(String.Format("TextControl :: OnTextChanged : Failed to get Validator definition from validators for dataItem {0}. TextBox is Null", DataItem.Name));
                            continue;
                        }

                        // The device's factory supplies the validator, and its definition is
                        // assigned before isValid is called, because the validator reads its rules
                        // from that definition.
                        IValidator validator = Device.GetValidator(vDefinition.Type); //gets Validator definition from the factory.
                        if (validator != null)
                        {
                            validator.Definition = vDefinition; //Set validator definition to type validator class
                            isValid = validator.isValid(textbox.Text); //Check for valid value
                            // Length is also enforced here. With MaxLength 5, a six-character text
                            // fails even when the validator itself accepts it.
                            if ((!isValid) || (Definition.MaxLength > 0 && Text.Text.Length > Definition.MaxLength))
                            // Condition is to avoid latest input to control also(like characters when input mask set to integer type)
                            {
                                // A failing FloatFormatValidator neither flags the item nor stops
                                // the loop, so later validators still run on the same text.
                                if (vDefinition.Type != "FloatFormatValidator")
                                {
                                    DataItem.ValidationError = "Character does not match input mask.";
                                    DataItem.IsInvalidData = true;
                                    if (!string.IsNullOrEmpty(vDefinition.ErrorDescription))
                                        StatusImage.ToolTip = Device.ResourceProvider.GetString(vDefinition.ErrorDescription);
                                    break;
                                }
                            }
                            // For a packedascii format the text is forced to upper case. Replacing
                            // TextBox.Text resets the caret, so the caret is moved back to the end
                            // so that typing continues in place.
                            if (vDefinition is FormatValidatorDefinition &&
                                !string.IsNullOrEmpty((vDefinition as FormatValidatorDefinition).format) &&
                                (vDefinition as FormatValidatorDefinition).format == "packedascii")
                            {
                                Text.Text = Text.Text.ToUpper();
                                Text.CaretIndex = Text.Text.Length;
                            }
                            // A validator that does not break the loop leaves the item marked
                            // valid, including after a FloatFormatValidator failure.
                            DataItem.IsInvalidData = false;
                        }
                    }
                }

                // isValid holds the result of the last validator evaluated, which is the failing
                // one when the loop broke early. With no validators it stays true.
                e.Handled = !isValid;
            }
            else if (DataItem.Value == null)
            {
                // A non-hot item with no value is shown as disabled.
                DataItem.Status = IOStatus.Disable;
            }
            else
            {
                // Dynamic status needs both the variable's storage type "Dynamic" and the control
                // definition's IsDynamic flag. Otherwise the item is marked for writing.
                if (definition.StorageType == "Dynamic" && Definition.IsDynamic)
                {
                    DataItem.Status = IOStatus.Dynamic;
                    DataItem.IsDynamicData = true;
                }
                else
                {
                    DataItem.Status = IOStatus.Write;
                }
            }

            #endregion
        }

        /// <summary>
        /// Never returns null: a missing Definition, Device or variable gives an empty list. The
        /// variable is looked up by Definition.Name, whereas the event handlers look it up by
        /// DataItem.Name.
        /// </summary>
        private List<ValidatorDefinition> GetValidators()
        {
            List<ValidatorDefinition> validators = new List<ValidatorDefinition>();
            if (Definition == null)
            {
                _Log.Error(String.Format("TextControl :: GetValidators : Failed to get Validators. Control definition is Null"));
                return validators;
            }
            if (Device == null)
            {
                _Log.Error(String.Format("TextControl :: GetValidators : Failed to get Validators. Device is Null"));
                return validators;
            }
            VariableDefinition variableDefinition = Device.GetVariableDefinition(Definition.Name);
            if (variableDefinition == null)
            {
                _Log.Error(String.Format("TextControl :: GetValidators : Failed to get Validators for definition {0}. variable definition is Null", Definition));
                return validators;
            }
            foreach (IConfigurationElement configElement in variableDefinition.Children)
            {
                // Only children that are ValidatorDefinition instances are kept, in their
                // configured order, which sets the order in which validators run and which failure
                // stops the loop first.
                if (configElement != null && configElement is ValidatorDefinition)
                {
                    ValidatorDefinition validatorDefinition = configElement as ValidatorDefinition;
                    validators.Add(validatorDefinition);
                }
            }
            return validators;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            #region Validation

            if (DataItem == null || Device == null)
            {
                Logger.Error("TextControl :: OnLostFocus : OnLostFocus event failed. DataItem or Device is Null");
                return;
            }

            // Both the invalid flag and the error text are reset on each focus loss, so a previous
            // error disappears unless validation fails again.
            DataItem.IsInvalidData = false;
            DataItem.ValidationError = String.Empty;

            if (Device == null)
            {
                _Log.Error(String.Format("TextControl :: OnLostFocus : OnLostFocus event failed for definition {0}. Device is Null", Definition));
                return;
            }

            VariableDefinition definition = Device.GetVariableDefinition(DataItem.Name);
            if (definition == null)
            {
                _Log.Error(String.Format("TextControl:: OnLostFocus : OnLostFocus event failed for definition {0}. Failed to get variable definition for {1}", Definition, DataItem.Name));
                return;
            }

            // A hot item is validated and committed. A non-hot item only has its status refreshed
            // in the else branch below.
            if (DataItem.IsHot)
            {
                var validators = GetValidators();
                if (validators != null && validators.Count > 0)
                {
                    foreach (ValidatorDefinition vDefinition in validators)
                    {
                        if (vDefinition == null)
                        {
                            Logger.Error(String.Format("TextControl :: OnLostFocus : Failed to get Validator definition from validators for dataItem {0}. TextBox is Null", DataItem.Name));
                            continue;
                        }
                        // A non-empty text is run through each validator. An empty text is instead
                        // stored directly: as a user value for String variables, so an empty
                        // string can be sent, and through SetValue for other types. These stores
                        // repeat once for every validator in the list.
                        if (!string.IsNullOrEmpty(Text.Text) && vDefinition != null && vDefinition.Type != null)
                        {
                            IValidator validator = Device.GetValidator(vDefinition.Type);
                            if (validator != null)
                            {
                                validator.Definition = vDefinition;
                                if (!validator.isValid(Text.Text))
                                {
                                    // As in OnTextChanged, a FloatFormatValidator failure is not
                                    // flagged here. Any other failure sets the mask error and
                                    // stops the loop.
                                    if (vDefinition.Type != "FloatFormatValidator")
                                    {
                                        DataItem.ValidationError = "Character does not match input mask.";
                                        DataItem.IsInvalidData = true;
                                        if (!string.IsNullOrEmpty(vDefinition.ErrorDescription))
                                            StatusImage.ToolTip = Device.ResourceProvider.GetString(vDefinition.ErrorDescription);
                                        break;
                                    }
                                }
                            }
                        }
                        else if (string.IsNullOrEmpty(Text.Text) && DataItem.Definition.DataType == "String")
                        {
                            DataItem.SetUserValue(Text.Text);
                        }
                        else if (string.IsNullOrEmpty(Text.Text))
                        {
                            DataItem.SetValue(Text.Text);
                        }
                    }
                }
                else if (string.IsNullOrEmpty(Text.Text))
                {
                    DataItem.SetValue(Text.Text);
                }
                // Conversion runs after the validator loop, including after a validator has broken
                // out of it. It is skipped while the item has no device value. A text that cannot
                // be parsed as the variable's type flags the mask error and leaves the user value
                // unchanged.
                if (!string.IsNullOrEmpty(Text.Text) && DataItem.DeviceValue != null)
                {
                    object value = null;
                    if (ConvertValueToNativeType(DataItem.Definition.DataType, Text.Text, out value))
                    {
                        DataItem.SetUserValue(value);
                    }
                    else
                    {
                        DataItem.ValidationError = "Character does not match input mask.";
                        DataItem.IsInvalidData = true;
                        return;
                    }
                }

            }

            #endregion
            else
            {
                // A missing value, or an empty one on a non-String variable, disables the item. A
                // String variable may hold an empty string and still be written.
                if (DataItem.Value == null || (string.IsNullOrEmpty(DataItem.Value.ToString()) && DataItem.Definition.DataType != "String"))
                {
                    DataItem.Status = IOStatus.Disable;
                }
                else
                {
                    if (definition.StorageType == "Dynamic" && Definition.IsDynamic)
                    {
                        DataItem.Status = IOStatus.Dynamic;
                        DataItem.IsDynamicData = true;
                    }
                    else
                    {
                        // A non-hot item is written back with the value last read from the device.
                        DataItem.SetUserValue(DataItem.DeviceValue);
                        DataItem.Status = IOStatus.Write;
                    }
                }
            }

        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The modifiers are sampled before the null checks, so IsShiftKey is current even when
            // the rest of this handler returns early.
            IsShiftKey = Keyboard.Modifiers == ModifierKeys.Shift;

            if (DataItem == null || Device == null)
            {
                Logger.Error("TextControl :: OnPreviewKeyDown : OnPreviewKeyDown event failed. DataItem or Device is Null");
                return;
            }

            VariableDefinition definition = Device.GetVariableDefinition(DataItem.Name);
            if (definition == null)
            {
                Logger.Error(String.Format("TextControl :: OnPreviewKeyDown : Failed to get variable definition for DataItem {0}. DataItem Definition is Null", DataItem.Name));
                return;
            }
            // Backspace and Delete on any type, or Space on a String variable, mark the item hot.
            // The user-changed value is then cleared, as the existing comment explains.
            if ((definition.DataType == "String" && Key.Space == e.Key) ||
                Key.Back == e.Key ||
                Key.Delete == e.Key)
            {
                OnDataChanged();
                // Setting UserChangedValue to null to avoid mis-intrepreting existing value as hot
                DataItem.SetUserChangedValue(null);
            }
            else if (definition.DataType != "String" && Key.Space == e.Key)
            {
                e.Handled = true;
            }
            var validators = GetValidators();
            if (validators != null && validators.Count > 0)
            {
                foreach (ValidatorDefinition vDefinition in validators)
                {
                    if (vDefinition == null)
                    {
                        Logger.Error(String.Format("TextControl :: OnPreviewKeyDown : Failed to get Validator definition from validators for dataItem {0}. TextBox is Null", DataItem.Name));
                        continue;
                    }
                    // For packedascii validators these OEM keys are swallowed: Oem3 with any
                    // modifiers, and Oem4, Oem5 or Oem6 only when Shift is held.
                    if (Key.Oem3 == e.Key || ((IsShiftKey && Key.Oem4 == e.Key) || (IsShiftKey && Key.Oem6 == e.Key) ||
                                              (IsShiftKey && Key.Oem5 == e.Key)))
                    {
                        if (vDefinition is FormatValidatorDefinition &&
                            (vDefinition as FormatValidatorDefinition).format == "packedascii")
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    if (definition != null && definition.DataType != null && Key.Space == e.Key &&
                        definition.DataType != "String")
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same type filter as OnPreviewTextInput to the whole pasted string. A
        /// rejected paste has its command cancelled so that nothing is inserted. An accepted paste,
        /// or any paste into a read-only box, marks the item hot.
        /// </summary>
        private void OnTextPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string pasteText = e.DataObject.GetData(typeof(String)) as string;

                if (!String.IsNullOrEmpty(pasteText))
                {

                    var textbox = sender as TextBox;
                    if (!textbox.IsReadOnly)
                    {
                        bool isHandle = ValidateControlInput(pasteText);
                        e.Handled = textbox.SelectedText.Contains("-") ? false : isHandle;
                        if (e.Handled)
                        {
                            e.CancelCommand();
                            return;
                        }
                    }
                    OnDataChanged();
                }
            }
        }

        protected override void ApplyControlState()
        {

            // ControlType must already be set by SetDefinitionType. A value outside these four
            // cases leaves the grid placement from the XAML as it is.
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
                case ControlStyle.TextUnit:
                    SetTextUnitStyle();
                    break;
            }
            
        }
        /// <summary>
        /// Stacked layout: the label sits on row 0 spanning three columns, with the status image
        /// and text on row 2. A positive MaxLength or MaxWidth from the definition overrides the
        /// box's length limit or the label's width. Zero or negative values keep the current ones.
        /// </summary>
        private void SetWaveStyle()
        {
            Label.Margin = new Thickness(4, 0, 0, 0);
            Grid.SetColumn(Label,1);
            Grid.SetRow(Label,0);
            Grid.SetColumnSpan(Label,3);

            Grid.SetColumn(StatusImage, 0);
            Grid.SetRow(StatusImage, 2);

            Grid.SetColumn(Text,1);
            Grid.SetRow(Text,2);

            Grid.SetColumn(UnitLabel,2);
            Grid.SetRow(UnitLabel,3);

            
            Text.MaxLength = Definition.MaxLength > 0 ? Definition.MaxLength : Text.MaxLength;

            Label.Width = Definition.MaxWidth > 0 ? Definition.MaxWidth : Label.Width;

        }
        /// <summary>
        /// Single-row layout: label, status image, text and unit sit side by side in columns 0 to
        /// 3, with the label fixed at 230 wide.
        /// </summary>
        private void SetLineStyle()
        {
            Label.Width = 230;
            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);
            Grid.SetColumn(StatusImage, 1);
            Grid.SetRow(StatusImage, 0);
            Grid.SetColumn(Text, 2);
            Grid.SetRow(Text, 0);
            Grid.SetColumn(UnitLabel, 3);
            Grid.SetRow(UnitLabel, 0);
        }

        /// <summary>
        /// Shows only the text and its unit on row 0, with the label and status image collapsed.
        /// </summary>
        private void SetTextUnitStyle()
        {
            Label.Visibility = Visibility.Collapsed;
            StatusImage.Visibility = Visibility.Collapsed;
            Grid.SetColumn(Text, 0);
            Grid.SetRow(Text, 0);
            Grid.SetColumn(UnitLabel, 2);
            Grid.SetRow(UnitLabel, 0);
        }

        /// <summary>
        /// Hides the label and places the status image in column 0 beside the text in column 1. The
        /// unit label's placement is left unchanged.
        /// </summary>
        private void SetPlainStyle()
        {
            Label.Visibility = Visibility.Collapsed;
            StatusImage.Margin = new Thickness(10,0,0,0);
            Grid.SetColumn(Text, 1);
            Grid.SetRow(Text, 0);
            Grid.SetColumn(StatusImage, 0);
            Grid.SetRow(StatusImage, 0);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Without a device, its package or a definition, the control stays uninitialised: no
            // DataItem subscription and no layout.
            if (Device == null || Device.Package == null || Definition == null)
            {
                Logger.Error("TextControl :: Initialize : Failed to initialize. Device or Definition is Null");
                return;
            }
            
            if (DataItem != null)
            {
                // Each item starts disabled, and OnTextChanged or OnLostFocus set its real status
                // once text arrives.
                DataItem.Status = IOStatus.Disable;
                DataItem.PropertyChanged += OnDataItemPropertyChanged;
            }
            
            // UI related initializations
            Enabled = Definition.Enabled;
            Text.IsEnabled = Definition.Enabled;
            _ToolTip = new ToolTip { Visibility = Visibility.Collapsed };

            VariableDefinition variableDefinition = Device.GetVariableDefinition(Definition.Name);
            // Tooltip priority: first the control's own description, then the variable's
            // description. If neither can be resolved, an empty description gets the collapsed
            // placeholder. The last branch is reached only when a description exists but no
            // resource provider is available, and then it silences the status image instead, if no
            // error description is set.
            if (Controller != null && Controller.ResourceProvider != null && !string.IsNullOrEmpty(Definition.Description))
            {
                Text.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            }
            else if (Controller != null && Controller.ResourceProvider != null && variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Description))
            {
                Text.ToolTip = Controller.ResourceProvider.GetString(variableDefinition.Description);
            }
            else if (string.IsNullOrEmpty(Definition.Description))
            {
                Text.ToolTip = _ToolTip;
            }
            else if (string.IsNullOrEmpty(Definition.ErrorDescription))
            {
                StatusImage.ToolTip = _ToolTip;
            }

            SetTextAlignment();

            SetHorizontalAlignment();

            // The unit label keeps its XAML visibility only when the definition asks for units.
            UnitLabel.Visibility = Definition.ShowUnit ? UnitLabel.Visibility : Visibility.Collapsed;
            
            // SetDefinitionType must run before ApplyControlState below, because the layout switch
            // reads the ControlType set here.
            SetDefinitionType();

            SetBackGround();

            // A width of -1 means the box keeps its current width.
            Text.Width = Definition.Width != -1 ? Definition.Width : Text.Width;
            SetMargin(Definition);

            // Decorates the control based on type
            ApplyControlState();
            
            // Binding Data
            DataContext = this;
            // Enabling Tab stop for the textbox after all loading Values
            Text.IsTabStop = true;

        }

        /// <summary>
        /// PropertyChanged can be raised on a non-UI thread, so processing is marshalled
        /// synchronously onto the dispatcher before it touches the DataItem status.
        /// </summary>
        private void OnDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                ProcessPropertyChanged(sender, e);
            }
            else
            {
                Dispatcher.Invoke(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged), new object[] { sender, e });
            }
        }

        private void ProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DataItem dataItem = sender as DataItem;
            if (dataItem == null)
            {
                return;
            }
            // When a String variable's user value becomes an empty string, the status is forced to
            // Write so that a blank value still reaches the device. Non-empty values and other
            // types leave the status alone.
            if (e.PropertyName == "UserValue" && dataItem.UserValue != null && dataItem.Definition.DataType == "String" &&
                dataItem.UserValue.ToString() == string.Empty)
            {
                //force to write blank value to device
                DataItem.Status = IOStatus.Write;
            }
        }

        private void SetTextAlignment()
        {
            // With no alignment configured, String variables align left and all other types align
            // right. An explicit value aligns left only for the exact string "Left", and any other
            // value aligns right.
            if (string.IsNullOrEmpty(Definition.TextAlignment))
            {
                if (DataItem != null && DataItem.Definition.DataType == "String")
                {
                    Text.TextAlignment = TextAlignment.Left;
                }
                else
                {
                    Text.TextAlignment = TextAlignment.Right;
                }
            }
            else
            {
                if (Definition.TextAlignment == "Left")
                {
                    Text.TextAlignment = TextAlignment.Left;
                }
                else
                {
                    Text.TextAlignment = TextAlignment.Right;
                }
            }
        }

        private void SetHorizontalAlignment()
        {
            // Matching is case-sensitive on "left" and "right". Any other value, including null,
            // falls back to left.
            switch (Definition.HorizontalAlignment)
            {
                case "left":
                    Text.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case "right":
                    Text.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                default:
                    Text.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
            }
        }

        private void SetDefinitionType()
        {
            // The checks run in order, so a definition that matches several of these types gets
            // the first style listed. Anything that is not one of them gets TextUnit.
            if (Definition is WaveTextDefinition)
            {
                ControlType = ControlStyle.Wave;
            }
            else if (Definition is LineTextDefinition)
            {
                ControlType = ControlStyle.Line;
            }
            else if (Definition is TextDefinition)
            {
                ControlType = ControlStyle.Plain;
            }
            else
            {
                ControlType = ControlStyle.TextUnit;
            }

        }
        private void SetBackGround()
        {
            // BrushConverter parses colour strings such as "Red" or "#FF0000". Without a
            // configured background, the XAML background stays in place.
            if (Definition != null && !string.IsNullOrEmpty(Definition.Background))
            {
                BrushConverter converter = new BrushConverter();
                Brush customColor = (Brush)converter.ConvertFrom(Definition.Background);
                Text.Background = customColor;
            }
        }
        private void OnDataChanged()
        {
            if (DataItem != null)
            {
                // Marking the item hot is what makes OnTextChanged and OnLostFocus validate and
                // commit the text instead of only refreshing the status.
                DataItem.IsHot = true;
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public void SetStatusVisibility(Visibility visibility)
        {
            // A call from another thread re-enters this method through Dispatcher.Invoke. It then
            // runs on the UI thread and takes the first branch.
            if (Dispatcher.CheckAccess())
            {
                StatusImage.Visibility = visibility;
            }
            else
            {
                Dispatcher.Invoke(new Action(() => SetStatusVisibility(visibility)), null);
            }
            
        }

        /// <summary>
        /// Returns true when the text must be rejected, which callers assign to Handled. Without a
        /// DataItem, Device or variable type it returns false, so input is allowed. Int, Byte,
        /// UInt16, UInt32 and any other unlisted type use the digit-only integer rule.
        /// </summary>
        private bool ValidateControlInput(string text)
        {
            bool isValidData = false;
            if (DataItem == null || Device == null)
            {
                Logger.Error("TextControl :: ValidateControlInput : Failed to validate control input. DataItem or Device is Null");
                return isValidData;
            }

            var varDef = Device.GetVariableDefinition(DataItem.Name);
            if (varDef != null && varDef.DataType != null)
            {
                switch (varDef.DataType)
                {
                    case "Int":
                    case "Byte":
                    case "UInt16":
                    case "UInt32":
                        isValidData = ValidateIntegerType(text);
                        break;
                    case "Float":
                    case "Double":
                        isValidData = ValidateFloatType(text);
                        break;
                    case "String":
                        isValidData = ValidateStringType(text);
                        break;
                    default:
                        isValidData = ValidateIntegerType(text);
                        break;
                }
            }
            return isValidData;
        }

        private bool ValidateStringType(string text)
        {
            // The text starts as rejected. Purely alphanumeric text is accepted. For example "ab1"
            // passes, while "a-b" passes only through an ascii or packedascii validator below.
            bool isHandle = true;

            // Ensure that only Alpha numeric characters are allowed
            Regex NotAllowedRegex = new Regex("^[A-Za-z0-9]+$");

            if (NotAllowedRegex.IsMatch(text))
            {
                isHandle = false;
            }

            var validators = GetValidators();
            if (validators != null && validators.Count > 0)
            {
                foreach (ValidatorDefinition vDefinition in validators)
                {
                    if (vDefinition == null)
                    {
                        Logger.Error(String.Format("TextControl :: ValidateStringType : Failed to get Validator definition from validators for text {0}. TextBox is Null", text));
                        continue;
                    }
                    if (vDefinition is FormatValidatorDefinition)
                    {
                        // An ascii or packedascii format widens the allowed set to letters,
                        // digits, underscore, whitespace, dots and non-word characters. An empty
                        // string also matches, because of the * quantifier.
                        if ((vDefinition as FormatValidatorDefinition).format == "packedascii" || (vDefinition as FormatValidatorDefinition).format == "ascii")
                        {
                            Regex AllowedRegex = new Regex("^[a-zA-Z0-9_\\s\\.\\W+]*$");
                            if (AllowedRegex.IsMatch(text))
                            {
                                isHandle = false;
                            }
                        }
                    }
                }
            }

            return isHandle;
         }

        private bool ValidateFloatType(string text)
        {
            bool isHandle = true;
            // The decimal separator comes from the current culture, so "1,5" is accepted under a
            // culture that uses commas and rejected under one that uses dots.
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;


            // With a minus involved, the input is accepted if it forms a valid negative number
            // when placed either before or after the existing text. For example, typing "-" into
            // "3" gives "-3", which matches.
            if ((text.StartsWith("-") || Text.Text.StartsWith("-")))
            {
                Regex allowedRegex =
                  new Regex(String.Format("^-[0-9]*(?:\\{0}[0-9]*)?$", separator));

                isHandle = (text.StartsWith("-") && allowedRegex.IsMatch(text + Text.Text)) ? false : isHandle;
                isHandle = allowedRegex.IsMatch(Text.Text + text) ? false : isHandle;
            }
            else
            {
                Regex allowedRegex =
                   new Regex(String.Format("^[0-9]*(?:\\{0}[0-9]*)?$", separator));
                // The input is accepted if appending it, or replacing the current selection with
                // it, gives digits with at most one separator. For example, with "1.5" fully
                // selected, typing "." gives ".", which matches.
                isHandle = (allowedRegex.IsMatch(Text.Text + text) || allowedRegex.IsMatch(Text.Text.Remove(Text.SelectionStart, Text.SelectionLength).Insert(Text.SelectionStart, text))) ? false : isHandle;
            }
            return isHandle;
        }

        private bool ValidateIntegerType(string text)
        {
            bool isHandle = true;
            // Digits are accepted anywhere.
            Regex allowedRegexForInt = new Regex("^[0-9]*$");
            isHandle = allowedRegexForInt.IsMatch(text) ? false : isHandle;
            VariableDefinition varDef = Device.GetVariableDefinition(DataItem.Name);
            bool isSigned = varDef != null && varDef.DataType != null && varDef.DataType.StartsWith("Int");
            // A minus is accepted only for types whose name starts with "Int", only at caret
            // position 0, and only if it forms "-digits" with the existing text. For example,
            // typing "-" before "42" gives "-42", which is accepted.
            isHandle = (isSigned && text.StartsWith("-") && Text.CaretIndex == 0 && new Regex("^-[0-9]*$").IsMatch(text + Text.Text)) ? false : isHandle;
            return isHandle;
        }

        private bool ConvertValueToNativeType(string dataType, object sourceData, out object value)
        {
            bool isConverted = true;

            // value starts as the source, so an unlisted type, Date or a failed parse returns the
            // original object. isConverted stays true for unlisted types. sourceData must be
            // non-null because every branch calls ToString.
            value = sourceData;
            switch (dataType)
            {
                case "Bool":
                    // "0" and "1" map to false and true. Other text goes through bool.TryParse,
                    // which accepts "True" or "false" in any letter case.
                    if (sourceData.ToString() == "0" || sourceData.ToString() == "1")
                    {
                        value = sourceData.ToString() == "0" ? false : true;
                    }
                    else
                    {
                        bool res = false;
                        isConverted = bool.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                    }
                    break;

                case "String":
                    {
                        value = sourceData.ToString();
                        break;
                    }
                case "Byte":
                    {
                        Byte res;
                        // TryParse applies the type's range, so "300" fails for Byte and the
                        // caller then flags the mask error.
                        isConverted = Byte.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        break;
                    }

                case "Double":
                    {
                        Double res;
                        // TryParse without a culture uses the current culture's number format,
                        // matching the separator that ValidateFloatType allows.
                        isConverted = Double.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        else
                        {
                            _Log.Info("TextControl :: ConvertValueToNativeType : Value is not converted to double formate.");
                        }
                        break;
                    }
                case "Float":
                    {
                        float res;
                        isConverted = float.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        else
                        {
                            _Log.Info("TextControl :: ConvertValueToNativeType : Value is not converted to float formate.");
                        }
                        break;
                    }
                case "Int16":
                    {
                        Int16 res;
                        isConverted = Int16.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        else
                        {
                            _Log.Info("TextControl :: ConvertValueToNativeType : Value is not converted to Integer formate.");
                        }
                        break;
                    }
                case "Int24":
                case "Int":
                case "Int32":
                    {
                        int res;
                        isConverted = Int32.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        else
                        {
                            _Log.Info("TextControl :: ConvertValueToNativeType : Value is not converted to Integer formate.");
                        }
                        break;
                    }
                case "Int64":
                    {
                        Int64 res;
                        isConverted = Int64.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        else
                        {
                            _Log.Info("TextControl :: ConvertValueToNativeType : Value is not converted to Integer formate.");
                        }
                        break;
                    }
                case "UInt16":
                    {
                        UInt16 res;
                        isConverted = UInt16.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        else
                        {
                            _Log.Info("TextControl :: ConvertValueToNativeType : Value is not converted to Integer formate.");
                        }
                        break;
                    }
                case "UInt24":
                case "UInt32":
                    {
                        UInt32 res;
                        isConverted = UInt32.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        break;
                    }
                case "UInt64":
                    {
                        UInt64 res;
                        isConverted = UInt64.TryParse(sourceData.ToString(), out res);
                        if (isConverted)
                        {
                            value = res;
                        }
                        break;
                    }
                case "Date":
                    {
                        value = sourceData;
                        break;
                    }
            }

            return isConverted;
        }

        /// <summary>
        /// Dispose(bool disposable)
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            // Only an explicit dispose unhooks the text box handlers, the Text binding and the
            // DataItem subscription. The base class is always called last.
            if (disposable)
            {
                // Remove subscriptions
                Text.LostFocus -= OnLostFocus;
                Text.PreviewKeyDown -= OnPreviewKeyDown;
                Text.KeyUp -= OnKeyUp;
                Text.KeyDown -= OnKeyDown;
                Text.PreviewTextInput -= OnPreviewTextInput;
                Text.PreviewMouseDown -= OnPreviewMouseDown;
                Text.TextChanged -= OnTextChanged;

                // Clearing the binding detaches the box's Text from its source, so a later text
                // change is not pushed back into the data.
                System.Windows.Data.BindingOperations.ClearBinding(Text, TextBox.TextProperty);

                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= OnDataItemPropertyChanged;
                }
            }
            base.Dispose(disposable);
        }
        
    }
}
