/*
 * Runs a combo box that shows and edits one enumerated data item, and lays out its label, status
 * image and combo in one of three grid arrangements. Initialize checks the definition, data item,
 * device and controller, then sets the tooltip, width and item style selector, and subscribes to
 * data item and language changes. Data item changes come in on any thread and are marshalled to
 * the UI thread. There they refresh the selected item, visibility or enabled state. A user
 * selection works the other way: it writes a user value back to the data item, sets its status to
 * Dynamic, Hot or Valid, recolours the items and raises SelectionChanged. Dispose detaches the
 * same handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using System.ComponentModel;
using SOLRELIO.Common;
using System.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for SelectControl.xaml
    /// </summary>
    public partial class SelectControl : DataControl
    {
        /// <summary>
        /// The SelectionChanged event.
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;

        /// <summary>
        /// Gets the currently SelectedItem.
        /// </summary>
        /// <value>The selected item.</value>
        public object SelectedItem
        {
            get
            {
                return Combo.SelectedItem;
            }
        }

        /// <summary>
        /// Gets the enabled.
        /// </summary>
        /// <value>The enabled.</value>
        public override bool Enabled
        {
            get
            {
                return ComboGrid.IsEnabled;
            }

            set
            {
                // WPF elements may only be touched on their owning thread, so calls from other
                // threads are sent through the dispatcher, which blocks until the assignment has
                // run.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(() => ComboGrid.IsEnabled = value);
                    // Returns so the assignment below does not also run on the calling thread,
                    // where it would throw.
                    return;
                }
                ComboGrid.IsEnabled = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectControl" /> class.
        /// </summary>
        public SelectControl()
        {
            InitializeComponent();
            // Plain is only the starting style; Initialize later calls SetDefinitionType, which
            // may switch it to Wave or Line to match the definition's type.
            ControlType = ControlStyle.Plain;
        }

        /// <summary>
        /// Occurs when culture changed.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // The label text is resolved through the resource provider, so it has to be rebuilt
            // for the new culture.
            ApplyLabels();
        }

        /// <summary>
        /// The style selector applied to the combo box items.
        /// </summary>
        private ComboBoxItemStyleSelector _TempStyleSelector = new ComboBoxItemStyleSelector();

        /// <summary>
        /// Sets the style based on hot status of DataItem
        /// </summary>
        protected void SetStyleSelector()
        {

           // A fresh selector object is built each time so that ItemContainerStyleSelector gets a
           // new value rather than the same instance.
           _TempStyleSelector = new ComboBoxItemStyleSelector();
           // The selector reads IsHot from the data item and looks up its item styles from the
           // combo, so both must be set before it is assigned.
           _TempStyleSelector.DataItem = DataItem as EnumDataItem;
           _TempStyleSelector.Combo= Combo;
           Combo.ItemContainerStyleSelector = _TempStyleSelector;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Keeps the definition's name in step with the element's Name property, but only once
            // a definition is attached.
            if (e.Property.Name == "Name" && Definition != null)
            {
                Definition.Name = (System.String)e.NewValue;
            }

            // The new style is compared by its enum name. Each branch narrows Definition to the
            // type for that style: Plain to SelectDefinition, Wave to WaveSelectDefinition, Line
            // to LineSelectDefinition.
            if (e.NewValue != null && e.Property.Name == "ControlType")
            {
                if (e.NewValue.ToString() == ControlStyle.Plain.ToString())
                {
                    Definition = Definition as SelectDefinition;
                }
                if (e.NewValue.ToString() == ControlStyle.Wave.ToString())
                {
                    Definition = Definition as WaveSelectDefinition;
                }
                if (e.NewValue.ToString() == ControlStyle.Line.ToString())
                {
                    Definition = Definition as LineSelectDefinition;
                }
            }
        }

        /// <summary>
        /// Sets control state ie,.plain/wave/line style
        /// </summary>
        protected override void ApplyControlState()
        {
            // Only Line, Wave and Plain move elements in the grid; TextUnit and any other value
            // leave the current layout as it is.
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
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the width.
        /// </summary>
        /// <param name="width">The width.</param>
        public void SetWidth(int width)
        {
            // On the UI thread it sets the combo width and also collapses the status image. From
            // another thread it calls itself again through the dispatcher, and that second call
            // takes this branch.
            if (Dispatcher.CheckAccess())
            {
                Combo.Width = width;
                StatusImage.Visibility = Visibility.Collapsed;
                return;
            }
            Dispatcher.Invoke(() => SetWidth(width));
        }

        /// <summary>
        /// Status the icon visibility.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
        public void StatusIconVisibility(Visibility visibility)
        {
            // Same thread pattern as SetWidth: run directly on the UI thread, otherwise re-enter
            // through a blocking dispatcher call.
            if (Dispatcher.CheckAccess())
            {
                StatusImage.Visibility = visibility;
                return;
            }
            Dispatcher.Invoke(() => StatusIconVisibility(visibility));

        }

        /// <summary>
        /// Combotexts the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void Combotext(string text)
        {
            // Writes the combo's text directly, so in an editable combo it can show text that
            // matches no item.
            if (Dispatcher.CheckAccess())
            {
                Combo.Text = text;
                return;
            }
            Dispatcher.Invoke(() => Combotext(text));
        }

        /// <summary>
        /// Sets the read-only state of the combo box.
        /// </summary>
        /// <param name="IsEditable">The value assigned to the combo box's read-only state.</param>
        public void SetEditable(Boolean IsEditable)
        {
            if (Dispatcher.CheckAccess())
            {
                // The argument is written to IsReadOnly as it is, so passing true makes the
                // combo's text read-only.
                Combo.IsReadOnly = IsEditable;
                return;
            }
            Dispatcher.Invoke(() => SetEditable(IsEditable));
        }
        /// <summary>
        /// Initializes this instance. Establishes the intial conditions prior to updates and displaying
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Without a definition none of the setup below can run; the error is logged and the
            // control keeps only what base.Initialize set.
            if (Definition == null)
            {
                _Log.Error(string.Format("SelectControl:: Initialize : Failed to initialize for Definition {0}. Definition is Null",Definition), LogType.ErrorLog);
                return;
            }
            // Both the hosting grid, through the Enabled setter, and the combo itself take their
            // enabled state from the definition.
            Enabled = Definition.Enabled;
            Combo.IsEnabled = Definition.Enabled;

            // Everything below needs the data item, device, control factory and controller. If any
            // is missing, the control keeps the enabled state above but gets no handlers, tooltip
            // or width.
            if (DataItem == null || Device == null || Device.ControlFactory == null || Controller == null)
            {
                _Log.Error(string.Format("SelectControl:: Initialize : Failed to initialize for Definition {0}. DataItem or Device or Controller is Null",Definition), LogType.ErrorLog);

                return;
            }
            if (DataItem != null)
            DataItem.Status = IOStatus.Initial;
            // The data item must be known here, because the selector reads its IsHot state for
            // every item.
            SetStyleSelector();
            SetTooltip();

            // Dispose detaches this handler; without that, the data item would keep this control
            // alive and keep calling it.
            DataItem.PropertyChanged += DataItemPropertyChanged;
            SetMargin(Definition);
            // This must come before the width lines, because the Plain fallback width depends on
            // ControlType.
            SetDefinitionType();
            // With a width of -1 meaning "not set": a Plain control gets 110, any other style gets
            // 200, and an explicit width such as 150 is used for every style.
            Combo.Width = Definition.Width != -1 ? Definition.Width : 200;
            Combo.Width = ControlType == ControlStyle.Plain && Definition.Width == -1 ? 110 : Combo.Width;
            // With the control as its own data context, bindings that name no source resolve
            // against the control's properties.
            DataContext = this;
            Combo.IsTabStop = true;

            //Attach separate event handler for language setting
            if (Device != null && Device.ResourceProvider != null)
            {
                // Language changes from the device's resource provider rebuild the label; Dispose
                // detaches this with the same null checks.
                Device.ResourceProvider.LanguageChanged += this.OnLanguageChanged;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:LanguageChanged" /> event.
        /// </summary>
        /// <param name="culture">The culture.</param>
        private void OnLanguageChanged(string culture)
        {
            // Takes the same path as OnCultureChanged minus the base call: it only rebuilds the
            // label text.
            ApplyLabels();
        }

        /// <summary>
        /// Sets the tooltip.
        /// </summary>
        private void SetTooltip()
        {
            if (Device == null)
            {
                _Log.Error(string.Format("SelectControl :: SetTooltip : Failed to set tooltip for definition {0}. Device is Null", Definition), LogType.ErrorLog);
                return;
            }
            // The variable definition may be null; it is only used in the second branch below.
            VariableDefinition variableDefinition = Device.GetVariableDefinition(Definition.Name);

            // * If user has supplied the description for definition, consider that as ttool tip
            // * Else, Search in device configuration and use the description for initialization
            // * If none are available, disable the tooltip
            if (!string.IsNullOrEmpty(Definition.Description))
            {
                // Text is looked up through the controller's resource provider. Initialize calls
                // this only after checking that Controller is set.
                Combo.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            }
            else if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Description))
            {

                Combo.ToolTip = Controller.ResourceProvider.GetString(variableDefinition.Description);
            }
            else
            {
                // A collapsed tooltip is assigned instead of none, so nothing shows when there is
                // no description.
                ToolTip toolTip = new ToolTip();
                toolTip.Visibility = Visibility.Collapsed;
                Combo.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Sets the type of the definition.
        /// This should rever to ControlStyle.Plain for SelectControl and is a tunnel for derived classes
        /// </summary>
        private void SetDefinitionType()
        {
            // Wave and Line are tested first and the first match wins. A definition of none of the
            // three types leaves ControlType unchanged.
            if (Definition is WaveSelectDefinition)
            {
                ControlType = ControlStyle.Wave;
                return;
            }

            if (Definition is LineSelectDefinition)
            {
                ControlType = ControlStyle.Line;
                return;
            }

            if (Definition is SelectDefinition)
            {
                ControlType = ControlStyle.Plain;
            }
        }

        /// <summary>
        /// Applies the labels.
        /// </summary>
        protected override void ApplyLabels()
        {
            if (Definition == null || Device == null || DataItem == null)
            {
                _Log.Error("SelectControl:: ApplyLabels : Failed to apply label. Definition or Device or DataItem is Null", LogType.ErrorLog);

                return;
            }

            if (Device == null)
            {
                _Log.Error(string.Format("SelectControl :: ApplyLabels : Failed to apply label for definition {0}. Device is Null", Definition), LogType.ErrorLog);
                return;
            }
            string label = string.Empty;

            VariableDefinition variableDefinition = Device.GetVariableDefinition(Definition.Name);

            if (Definition != null)
            {
                // The control definition's own label takes priority, with the data item's
                // definition label as the fallback.
                label = !string.IsNullOrEmpty(Definition.Label) ? Definition.Label : DataItem.Definition.Label;
            }
            else if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Label))
            {
                label = variableDefinition.Label;
            }

            string controlLabel = string.Empty;

            if (Device.ResourceProvider == null)
            {
                _Log.Error(string.Format("SelectControl :: ApplyLabels : Failed to apply label for definition {0}. Device ResourceProvider is Null", Definition), LogType.ErrorLog);
                return;
            }
            // For example, a prefix key "P", delimiter ":" and label key "L" give GetString("P") +
            // ":" + GetString("L"). The delimiter is not translated, and with no prefix only the
            // label is shown.
            if (!string.IsNullOrEmpty(Definition.PrefixLabel))
            {
                controlLabel += Device.ResourceProvider.GetString(Definition.PrefixLabel);

                controlLabel += Definition.Delimiter;
            }

            controlLabel += Device.ResourceProvider.GetString(label);

            // The localized text goes through the base class's label setter.
            SetLabelText(controlLabel);
        }

        /// <summary>
        /// Sets the status visibility.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
        public void SetStatusVisibility(Visibility visibility)
        {
            // Does the same as StatusIconVisibility, with the same thread handling.
            if (Dispatcher.CheckAccess())
            {
                StatusImage.Visibility = visibility;
                return;
            }
            Dispatcher.Invoke(() => SetStatusVisibility(visibility));
        }

        /// <summary>
        /// <see cref="DataControl.Close"/>
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        #region Style setter methods

        /// <summary>
        /// Sets the wave style.
        /// </summary>
        private void SetWaveStyle()
        {
            // Wave layout uses two rows: the label, 180 wide and spanning two columns, on top in
            // row 0, with the status image in column 0 and the combo in column 1 of row 2.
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
            Grid.SetColumn(Combo, 1);
            Grid.SetRow(Combo, 2);

        }

        /// <summary>
        /// Sets the line style.
        /// </summary>
        private void SetLineStyle()
        {
            // Line layout puts all three elements in row 0 side by side: label in column 0, status
            // image in column 1, combo in column 2.
            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);
            Grid.SetColumn(StatusImage, 1);
            Grid.SetRow(StatusImage, 0);
            Grid.SetColumn(Combo, 2);
            Grid.SetRow(Combo, 0);
        }

        /// <summary>
        /// Sets the plain style.
        /// </summary>
        private void SetPlainStyle()
        {
            // Plain layout hides the label. It puts the status image in column 0 with no margin
            // and lets the combo span three columns from column 1.
            Label.Visibility = Visibility.Collapsed;

            StatusImage.Margin = new Thickness(0, 0, 0, 0);
            Grid.SetColumn(Combo, 1);
            Grid.SetRow(Combo, 0);
            Grid.SetColumn(StatusImage, 0);
            Grid.SetRow(StatusImage, 0);
            Grid.SetColumnSpan(Combo, 3);
            Grid.SetRow(Combo, 0);
        }
        #endregion

        /// <summary>
        /// Refreshes the enum items.
        /// </summary>
        public void RefereshEnumItems()
        {
            // Always goes through a blocking dispatcher call, so the enumeration is rebuilt on the
            // UI thread even when this is called from elsewhere.
            Dispatcher.Invoke(() =>
                              {
                                  EnumDataItem m_DataItem = DataItem as EnumDataItem;
                                  if (m_DataItem != null)
                                  {
                                      // Clears and rebuilds the item list, then picks the first
                                      // rebuilt item's value as the manual value, with false as
                                      // the second argument. The rebuilt enumeration must hold at
                                      // least one item.
                                      m_DataItem.RemoveAllEnumItems();
                                      m_DataItem.RefreshEnumItems();                                      
                                      m_DataItem.SetManualValue(m_DataItem.Enumeration[0].Value, false);
                                  }
                              });

        }

        #region Combo item updates

        /// <summary>
        /// Updates the combo items.
        /// </summary>
        protected void UpdateComboItems()
        {
            // Any exception while recolouring is logged and swallowed, so the caller's selection
            // or drop-down handling carries on.
            try
            {
                if (Combo !=null && Combo.Items !=null)
                {
                    // Each item is cast to EnumItem, so the combo's items must be EnumItem
                    // instances.
                    foreach (EnumItem eItem in Combo.Items)
                    {

                        if (eItem != null)
                        {
                            // Containers only exist for items that have been generated, for
                            // example once the drop-down has opened; items without one are
                            // skipped.
                            ComboBoxItem lbi = (ComboBoxItem)Combo.ItemContainerGenerator.
                                ContainerFromItem(eItem);
                            if (lbi != null)
                            {
                                if (DataItem.DeviceValue != null)
                                {
                                    // The boolean path is used when the data type is "bool" or the
                                    // device value reads as true/false. Both text and 0/1 forms
                                    // then count as equal.
                                    if (DataItem.Definition.DataType.ToLower() == "bool" || DataItem.DeviceValue.ToString().ToLower() == "true" || DataItem.DeviceValue.ToString().ToLower() == "false")
                                    {
                                        string compareStr = "false";
                                        short compareVal = 0;
                                        // The device value is reduced to a pair: "1" or "true"
                                        // gives ("true", 1), and anything else, such as "0",
                                        // "false" or "2", gives ("false", 0).
                                        if (DataItem.DeviceValue.ToString().ToLower() == "1" || DataItem.DeviceValue.ToString().ToLower() == "true")
                                        {
                                            compareStr = "true";
                                            compareVal = 1;
                                        }
                                        // An item matches if its value text equals either form.
                                        // For example, with device value "1", an item "True" turns
                                        // white and an item "False" turns yellow.
                                        if (eItem.Value.ToString().ToLower() == compareStr.ToLower() || eItem.Value.ToString().ToLower() == compareVal.ToString().ToLower())
                                        {
                                            lbi.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                                            // These checks run only for the matching item. A
                                            // missing device or variable definition returns from
                                            // the whole method, leaving later items uncoloured.
                                            if (Device == null)
                                            {
                                                _Log.Error(string.Format("SelectControl :: UpdateComboItems : Updating combo items failed for definition {0}. Device is Null",  Definition), LogType.ErrorLog);
                                                return;
                                            }
                                            var vdef = Device.GetVariableDefinition(DataItem.Name);
                                            if (vdef == null)
                                            {
                                                _Log.Error(string.Format("SelectControl:: UpdateComboItems : Updating combo items failed for definition {0}. Failed to get variable definition for {1}",Definition, DataItem.Name), LogType.ErrorLog);
                                                return;
                                            }
                                            // The status becomes Dynamic only when both the
                                            // device's storage type and the control definition
                                            // agree that the value is dynamic.
                                            if (vdef.StorageType == "Dynamic" && Definition.IsDynamic)
                                            {
                                                DataItem.Status = IOStatus.Dynamic;
                                            }
                                        }
                                        else
                                        {
                                            lbi.Background = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                                        }
                                    }
                                    else 
                                        {
                                    // Non-boolean values are compared as exact, case-sensitive
                                    // strings, so "3" and "03" count as different.
                                    if (eItem.Value.ToString() ==
                                        DataItem.DeviceValue.ToString())
                                    {
                                        lbi.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                                    }
                                    else
                                    {
                                        lbi.Background = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                                    }
                                }
                                }
                                else if (DataItem.DeviceValue == null && DataItem.UserValue != null)
                                {
                                    // With no device value, items are compared against the user
                                    // value instead. With neither value set, no colours change.
                                    if (eItem.Value.ToString() ==
                                       DataItem.UserValue.ToString())
                                    {
                                        lbi.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                                    }
                                    else
                                    {
                                        lbi.Background = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex){
                _Log.Exception("SelectControl :: UpdateComboItems : Failed to Update ComboBox",ex,LogType.ErrorLog);
            }
         }


        /// <summary>
        /// Updates the combo item source.
        /// </summary>
        private void UpdateComboItemSource()
        {            
            // The hot check below compares against the device value, so nothing is done without
            // one.
            if (DataItem == null || DataItem.DeviceValue == null)
            {
                _Log.Error("SelectControl:: UpdateComboItemSource : Failed to Update Combo box items.DataItem is Null", LogType.ErrorLog);
                return;
            }

            // The typed text is captured first, because replacing ItemsSource below can change the
            // combo's text and selection; it is written back afterwards.
            string systemText = Combo.Text;
           
            // The text is trimmed on both sides, so device value "5" and typed " 5 " are not hot,
            // while "6" against "5" is.
            if (DataItem.DeviceValue.ToString().Trim() == Combo.Text.Trim())
            {
                DataItem.IsHot = false;
            }
            else
            {
                DataItem.IsHot = true;
            }
            
            Combo.ForceCursor = true;
            EnumDataItem m_DataItem = DataItem as EnumDataItem;
            if (m_DataItem != null)
            {
                // The typed text is pushed into the data item before the item list is rebuilt from
                // its enumeration.
                m_DataItem.SetDataItemValue(systemText);
                // Only items whose definition is marked visible are offered; ToList takes a
                // snapshot, so later enumeration changes need another call.
                Combo.ItemsSource = m_DataItem.Enumeration.Where(EI => EI.EnumItemDefinition.Visible == true).ToList();
                Combo.Text = systemText;
                Combo.ForceCursor = true;
            }
        }

        /// <summary>
        /// Sets the current enum item.
        /// </summary>
        /// <param name="enumItem">The enum item.</param>
        public void SetCurrentEnumItem(EnumItem enumItem)
        {
            if (Dispatcher.CheckAccess())
            {
                // The selected item is set on the UI thread; calls from other threads are
                // re-entered through the dispatcher.
                Combo.SelectedItem = enumItem;
                return;
            }
            Dispatcher.Invoke(() => SetCurrentEnumItem(enumItem));
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposable">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposable)
        {
            // Handlers are detached only on an explicit dispose, but the base dispose runs in both
            // cases.
            if (disposable)
            {
                if (DataItem != null)
                {
                    // This detaches the same handler Initialize attached, so the data item no
                    // longer calls back into a disposed control.
                    DataItem.PropertyChanged -= DataItemPropertyChanged;
                }
                if (Device != null && Device.ResourceProvider != null)
                {
                    Device.ResourceProvider.LanguageChanged -= this.OnLanguageChanged;
                }
                Combo.DropDownOpened -= OnComboDropDownOpened;
                Combo.DataContextChanged -= OnComboDataContextChanged;
                Combo.SelectionChanged -= OnComboSelectionChanged;
            }

            base.Dispose(disposable);
        }
        #endregion

        /// <summary>
        /// Processes the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender must be an EnumDataItem usable as a DataItem; if either cast fails, the
            // change is logged and ignored.
            DataItem m_DataItem = sender as DataItem;
            EnumDataItem m_EnumDataItem = sender as EnumDataItem;
            if (m_DataItem == null)
            {
                _Log.Error("SelectControl:: ProcessPropertyChanged : Failed to typecast as sender as dataItem or EnumDataItem. DataItem or EnumDataItem is Null", LogType.ErrorLog);
                return;
            }
            if (m_EnumDataItem == null)
            {
                _Log.Error("SelectControl:: ProcessPropertyChanged : Failed to typecast as sender as dataItem or EnumDataItem. DataItem or EnumDataItem is Null", LogType.ErrorLog);
                return;
            }

            if (m_DataItem == null || Definition == null)
            {
                _Log.Error("SelectControl:: ProcessPropertyChanged : Failed to typecast as sender as dataItem or EnumDataItem. DataItem or EnumDataItem is Null", LogType.ErrorLog);
                return;
            }
            
            // If nothing is selected and the definition asks for a default, the first item is
            // selected and the data item is marked as not hot.
            if (Combo != null && Combo.SelectedIndex < 0 && Definition.IsDefault)
            {
                Combo.SelectedIndex = 0;
                m_DataItem.IsHot = false;
            }
            // Enumeration and Value changes rebuild the style selector and re-select the current
            // enum value. Visible and Enabled are copied onto the control. Any other property,
            // such as IsHot, only rebuilds the item styles.
            switch (e.PropertyName)
                {
                case "Enumeration":
                case "Value":
                        SetStyleSelector();
                        SetCurrentEnumItem(m_EnumDataItem.CurrentEnumDataValue);
                        break;
                case "Visible":
                    Visible = m_DataItem.Visible;
                        break;
                case "Enabled":
                    Enabled = m_DataItem.Enabled;
                        break;
                default:
                        SetStyleSelector();
                        break;
                }
        }
        /// <summary>
        /// Sets the "ComboBox.SelectedItem" when the "DataItem.Enumeration" changes.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        protected override void DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Data item changes may be raised on any thread; processing always runs on the UI
            // thread, with the dispatcher blocking the raising thread until it is done.
            if (Dispatcher.CheckAccess())
            {
                ProcessPropertyChanged(sender, e);
                return;
            }
            Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
        }

        /// <summary>
        /// Called when [combo selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var m_ComboBox = sender as ComboBox;
            // No selection, no data item or a non-ComboBox sender ends handling here, so neither
            // status nor colours are updated.
            if (m_ComboBox == null || m_ComboBox.SelectedItem == null || DataItem == null)
            {
                _Log.Error("SelectControl:: OnComboSelectionChanged : Failed to typecast as sender as ComboBox. ComboBox is Null", LogType.ErrorLog);
                return;
            }
            EnumItem currentEnumItem = ((ComboBox)sender).SelectedItem as EnumItem;

            if (currentEnumItem != null)
            {
                // DataItem is cast directly to EnumDataItem here, so this handler requires an
                // enumerated data item.
                EnumItem lastEnumItem = ((EnumDataItem) DataItem).GetCurrentDataItem();
                // The user value is written only when the selection differs from the data item's
                // current item. A selection made from the data item, such as through
                // SetCurrentEnumItem, does not write its own value back.
                if (currentEnumItem != null && (currentEnumItem != lastEnumItem))
                {
                    DataItem.SetUserValue(currentEnumItem);
                }

                // Picking the item that matches the device value clears the hot flag. For example,
                // with device value "2", choosing the item with value "2" sets IsHot to false.
                if(currentEnumItem != null && DataItem.DeviceValue !=null && DataItem.DeviceValue.ToString().Equals(currentEnumItem.Value.ToString()) && DataItem.IsHot)
                {
                            DataItem.IsHot = false;
                        
                }
            }

            if (Device == null)
            {
                _Log.Error(string.Format("SelectControl :: OnComboSelectionChanged : OnComboSelectionChanged event failed for definition {0}. Device is Null", Definition), LogType.ErrorLog);
                return;
            }
            VariableDefinition variableDefinition = Device.GetVariableDefinition(DataItem.Name);
            if (variableDefinition == null)
            {
                _Log.Error(string.Format("SelectControl:: OnComboSelectionChanged : OnComboSelectionChanged event failed for definition {0}. Failed to get variable definition for {1}", Definition, DataItem.Name), LogType.ErrorLog);
                return;
            }
            // The status is chosen in priority order: Dynamic when storage and definition both say
            // dynamic, otherwise Hot if the value differs, otherwise Valid.
            if (variableDefinition.StorageType == "Dynamic" && Definition.IsDynamic)
            {
                DataItem.Status = IOStatus.Dynamic;
                DataItem.IsDynamicData = true;
            }
            else if (DataItem.IsHot)
            {
                DataItem.Status = IOStatus.Hot;
            }
            else
            {
                DataItem.Status = IOStatus.Valid;
            }
            
            // Update colors based on device value
            UpdateComboItems();

            // With AutoWrite set, every selection change starts a controller refresh without
            // waiting for it.
            if (Controller != null && Definition != null && Definition.AutoWrite && DataItem != null)
            {
                Controller.RefreshAsync();
            }

            // Subscribers are notified only after the data item's value, status and item colours
            // have been updated.
            if (SelectionChanged != null)
            {
                SelectionChanged(sender,e);
            }

        }

        /// <summary>
        /// Refreshes the item colors when the combo box data context changes.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnComboDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new data context can change what the items compare against, so their colours are
            // recalculated.
            UpdateComboItems();
        }

        /// <summary>
        /// Handles the DropDownOpened event of the Combo control.
        /// Syncs the device value and refreshes the item styles when the drop down opens.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnComboDropDownOpened(object sender, EventArgs e)
        {
            if (this.DataItem != null)
            {
                // For an item that is neither hot nor a device item, the current value is copied
                // into DeviceValue, so the colours compare against it. The selector is then
                // rebuilt.
                if (!this.DataItem.IsHot && !this.DataItem.IsDeviceItem)
                {
                    this.DataItem.DeviceValue = this.DataItem.Value;
                    SetStyleSelector();
                }
                // Recolouring here works because opening the drop-down is when item containers
                // exist for ContainerFromItem to find.
                UpdateComboItems();
                            if (this.DataItem.Definition.IsEditable)
                        {
                    // Editable combos also push their typed text into the data item and reload the
                    // visible items; this needs a device value, so it follows the copy above.
                    UpdateComboItemSource();
                }
            }
        }        
    }

    /// <summary>
    /// Selects the combo box item style based on the hot state of the data item.
    /// </summary>
    public class ComboBoxItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Select value for Default Style
        /// </summary>
        public Style DefaultStyle { get; set; }
        /// <summary>
        /// Select value for Device Item Style
        /// </summary>
        private Style CurrentDeviceItemStyle { get; set; }

        /// <summary>
        /// Associated Enum DataItem
        /// </summary>
        /// <value>The enum data item.</value>
        public EnumDataItem DataItem { get; set; }

        /// <summary>
        /// The Associated ComboBox
        /// </summary>
        public ComboBox Combo { get; set; }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.Style"/> based on custom logic.
        /// </summary>
        /// <param name="item">The content.</param>
        /// <param name="container">The element to which the style will be applied.</param>
        /// <returns>
        /// Returns an application-specific style to apply; otherwise, null.
        /// </returns>
        public override Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            // The item and container are not used, so every item in the combo gets the same style.
            // "DefaultItemStyle" is used when the data item is not hot and "ComboBoxItemStyle"
            // when it is. Both keys must be resolvable from the combo, since FindResource throws
            // for a missing key.
            if (!DataItem.IsHot)
            {
                DefaultStyle =
                    Combo.FindResource("DefaultItemStyle") as Style;
                return DefaultStyle;
            }
            CurrentDeviceItemStyle =
                Combo.FindResource
                ("ComboBoxItemStyle") as Style;
            return CurrentDeviceItemStyle;
        }
    }
}
