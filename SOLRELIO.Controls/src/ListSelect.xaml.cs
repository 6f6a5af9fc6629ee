/*
 * ListSelect is a data control that shows an enumeration data item's values in a ListBox.
 * Initialize checks the device and definition, picks a layout type from the definition's class,
 * and arranges the grid with ApplyControlState. While that runs, the data item's status is held at
 * Uninitialized. A user selection is written back as a user value, and then every item container
 * is recolored: white if it matches the device value, yellow otherwise. Setters called off the UI
 * thread run their work synchronously through Dispatcher.Invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Configuration;
using System.Linq;

namespace SOLRELIO.Controls
{
	/// <summary>
	/// Interaction logic for ListSelect.xaml
	/// </summary>
	public partial class ListSelect : DataControl
	{
		public override bool Enabled
		{
			get
			{
				return ListGrid.IsEnabled;
			}

			set
			{
				if (!Dispatcher.CheckAccess())
				{
					Dispatcher.Invoke(new Action(() =>
					{
						ListGrid.IsEnabled = value;
					}), null);

				}
				else
				{
					ListGrid.IsEnabled = value;
				}
			}
		}

		public object SelectedItem
		{
			get
			{
				return Listbox.SelectedItem;
			}
		}

		public ListSelect()
		{
			InitializeComponent();
		}

		public override void Initialize()
		{
			base.Initialize();

			// An early return leaves the size, layout and DataContext unset and the data item's
			// status unchanged.
			if (Device == null || Device.Package == null || Definition == null)
			{
				_Log.Error("ListSelect :: Initialize: Failed to initialize. Device or Definition is Null");

				return;
			}

			// The status is set back to Enabled at the end of Initialize, once setup is done.
			if (DataItem != null)
				DataItem.Status = IOStatus.Uninitialized;

			Enabled = Definition.Enabled;
			Listbox.IsEnabled = Definition.Enabled;

			// ShowUnit true keeps the label's current visibility rather than forcing it to
			// Visible.
			UnitLabel.Visibility = Definition.ShowUnit ? UnitLabel.Visibility : Visibility.Collapsed;

			// This must run before ApplyControlState, which switches on the ControlType set here.
			SetDefinitionType();

			// A value of -1 keeps the XAML size: Width 200 sets 200, while -1 leaves the existing
			// width.
			Listbox.Width = Definition.Width != -1 ? Definition.Width : Listbox.Width;
			Listbox.Height = Definition.Height != -1 ? Definition.Height : Listbox.Height;

			SetToolTip();
			SetMargin(Definition);

			ApplyControlState();

			// The control is its own DataContext, so XAML bindings resolve against its properties.
			this.DataContext = this;

			if (DataItem != null)
				DataItem.Status = IOStatus.Enabled;
			Listbox.IsTabStop = true;
		}

		#region Private variables

		private ListBoxItemStyleSelector TempStyleSelector = new ListBoxItemStyleSelector();

		#endregion

		#region Private methods

		/// <summary>
		/// The first matching type check wins, and a definition of none of the three list-box types
		/// gets the TextUnit layout.
		/// </summary>
		private void SetDefinitionType()
		{
			if (Definition is WaveListBoxDefinition)
			{
				ControlType = ControlStyle.Wave;
			}
			else if (Definition is LineListBoxDefinition)
			{
				ControlType = ControlStyle.Line;
			}
			else if (Definition is ListBoxDefinition)
			{
				ControlType = ControlStyle.Plain;
			}
			else
			{
				ControlType = ControlStyle.TextUnit;
			}
		}

		/// <summary>
		/// A new selector is built on every call. If DataItem is not an EnumDataItem, the cast
		/// gives null and the selector always returns ComboBoxItemStyle.
		/// </summary>
		protected void SetStyleSelector()
		{
			TempStyleSelector = new ListBoxItemStyleSelector();
			if (DataItem != null)
				TempStyleSelector.DataItem = DataItem as EnumDataItem;
			TempStyleSelector.list = Listbox;
			if (Listbox.SelectedItem != null)
				Listbox.ToolTip = Listbox.SelectedItem.ToString();

			Listbox.ItemContainerStyleSelector = TempStyleSelector;
		}

		/// <summary>
		/// Apply styling and layout based on Control Type
		/// </summary>
		protected override void ApplyControlState()
		{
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

				// An unknown ControlType leaves the layout defined in the XAML untouched.
				default:
					return;
			}
		}

		/// <summary>
		/// The label spans columns 1 to 3 of row 0, above the list box in row 2, with the status
		/// image to its left and the unit below it in row 3.
		/// </summary>
		private void SetWaveStyle()
		{
			Label.Width = 180;
			Label.Margin = new Thickness(4, 0, 0, 0);

			Grid.SetColumn(Label, 1);
			Grid.SetRow(Label, 0);
			Grid.SetColumnSpan(Label, 3);

			Grid.SetColumn(StatusImage, 0);
			Grid.SetRow(StatusImage, 2);

			Grid.SetColumn(Listbox, 1);
			Grid.SetRow(Listbox, 2);

			Grid.SetColumn(UnitLabel, 2);
			Grid.SetRow(UnitLabel, 3);
		}

		/// <summary>
		/// Only the list box and unit label stay visible, both in row 0.
		/// </summary>
		private void SetTextUnitStyle()
		{
			Label.Visibility = Visibility.Collapsed;
			StatusImage.Visibility = Visibility.Collapsed;

			Grid.SetColumn(Listbox, 0);
			Grid.SetRow(Listbox, 0);

			Grid.SetColumn(UnitLabel, 2);
			Grid.SetRow(UnitLabel, 0);
		}

		/// <summary>
		/// The status image keeps its grid position and only gains a left margin.
		/// </summary>
		private void SetPlainStyle()
		{
			Label.Visibility = Visibility.Collapsed;
			StatusImage.Margin = new Thickness(10, 0, 0, 0);

			Grid.SetColumn(Listbox, 0);
			Grid.SetRow(Listbox, 0);
			Grid.SetColumnSpan(Listbox, 4);
		}

		/// <summary>
		/// Label, status image, list box and unit sit side by side in row 0, columns 0 to 3.
		/// </summary>
		private void SetLineStyle()
		{
			Label.Width = 230;

			Grid.SetColumn(Label, 0);
			Grid.SetRow(Label, 0);

			Grid.SetColumn(StatusImage, 1);
			Grid.SetRow(StatusImage, 0);

			Grid.SetColumn(Listbox, 2);
			Grid.SetRow(Listbox, 0);

			Grid.SetColumn(UnitLabel, 3);
			Grid.SetRow(UnitLabel, 0);
		}

		protected override void ApplyLabels()
		{
			if (Definition == null || Device == null)
			{
				_Log.Error("ListSelect :: ApplyLabels: Failed to apply label. Definition or Device is Null");

				return;
			}

			string label = string.Empty;
			string fullLabel = string.Empty;

			if (Device == null)
			{
				_Log.Error(string.Format("ListSelect :: ApplyLabels : Failed to apply label for definition {0}. Device is Null", Definition));
				return;
			}

			// The device's own definition for this variable name is used only if no label comes
			// from Definition or DataItem.
			var definition = Device.GetVariableDefinition(Definition.Name);

			// An explicit Definition.Label wins. Otherwise a non-null DataItem supplies its
			// definition's label, even if that label is empty.
			if (Definition != null && (!string.IsNullOrEmpty(Definition.Label) || DataItem != null))
			{
				label = !string.IsNullOrEmpty(Definition.Label) ? Definition.Label : DataItem.Definition.Label;
			}
			else if (definition != null && !string.IsNullOrEmpty(definition.Label))
			{
				label = definition.Label;
			}

			if (Device.ResourceProvider == null)
			{
				_Log.Error(string.Format("ListSelect :: ApplyLabels : Failed to apply label for definition {0}. Device ResourceProvider is Null", Definition));
				return;
			}

			//Add Prefix/Suffix
			if (!string.IsNullOrEmpty(Definition.PrefixLabel))
			{
				fullLabel = Device.ResourceProvider.GetString(Definition.PrefixLabel);
				fullLabel += Definition.Delimiter;
			}

			fullLabel += Device.ResourceProvider.GetString(label);
			SetLabelText(fullLabel);
		}
		#endregion

		#region public methods
		/// <summary>
		/// The rebuild runs synchronously on the UI thread: it clears the enum items, reloads them,
		/// and then sets the first enumeration entry as the manual value.
		/// </summary>
		public void RefereshEnumItems()
		{

			Dispatcher.Invoke(new Action(() =>
			{
				var item = DataItem as EnumDataItem;
				if(item == null)
				{
					_Log.Error(string.Format("ListSelect :: RefereshEnumItems: Failed to typecast DataItem {0} as EnumDataItem. EnumDataItem is Null", DataItem));
					return;
				}
				item.RemoveAllEnumItems();
				item.RefreshEnumItems();
				item.SetManualValue(item.Enumeration.FirstOrDefault().Value, false);
			}), null);
		}

		/// <summary>
		/// Recolors each generated container against DataItem.DeviceValue. Items with no generated
		/// container are logged and skipped, while a missing DataItem or DeviceValue ends the whole
		/// pass.
		/// </summary>
		protected void UpdateListItems()
		{
			foreach (EnumItem listItem in Listbox.Items)
			{
				if (listItem != null && listItem.Value != null)
				{
					var EnumItemName = listItem.Name;

					//Select the ListBoxItems container, so that we can apply the style to only the corresponding element
					var listBoxItem = (ListBoxItem)Listbox.ItemContainerGenerator.ContainerFromItem(listItem);
					if (listBoxItem == null)
					{
						_Log.Error(string.Format("ListSelect :: UpdateListItems: Failed to get EnumItem {0} item from listbox. ListBox item is Null", EnumItemName));
						continue;
					}

					if (DataItem == null || DataItem.DeviceValue == null)
					{
						_Log.Error(string.Format("ListSelect :: UpdateListItems: Failed to update listbox items for EnumItem {0}. DataItem item is Null", EnumItemName));
						return;
					}

					// The bool path is taken when the data type is "bool" or the device value
					// reads as true or false, ignoring case.
					if (DataItem.Definition.DataType.ToLower() == "bool" || DataItem.DeviceValue.ToString().ToLower() == "true" || DataItem.DeviceValue.ToString().ToLower() == "false")
					{
						//Handles "bool" datatype
						var compareStr = "false";
						short compareVal = 0;

						// Device value "True" or "1" matches items whose value is "true" or "1",
						// and anything else matches "false" or "0". For example, with DeviceValue
						// "True", an item with value "1" turns white and one with "0" turns
						// yellow.
						if (DataItem.DeviceValue.ToString().ToLower() == "1" || DataItem.DeviceValue.ToString().ToLower() == "true")
						{
							compareStr = "true";
							compareVal = 1;
						}

						if (listItem.Value.ToString().ToLower() == compareStr.ToLower() || listItem.Value.ToString().ToLower() == compareVal.ToString().ToLower())
						{
							listBoxItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
						}
						else
						{
							listBoxItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
						}
					}
					else
					{
						// Outside the bool path, the comparison is an exact, case-sensitive string
						// match.
						if (listItem.Value.ToString() == DataItem.DeviceValue.ToString())   //Highlights EnumItem which matches DataItem.DeviceValue)
						{
							listBoxItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
						}
						else
						{
							listBoxItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
						}
					}
				}
			}
		}
		#endregion

		#region public overrides

		public override void OnCultureChanged(string culture)
		{
			base.OnCultureChanged(culture);

			// Labels are re-resolved so the resource strings follow the new culture.
			ApplyLabels();
		}

		#endregion
		/// <summary>
		/// Setting the width also collapses the status image. Off the UI thread, the method
		/// re-invokes itself through the Dispatcher.
		/// </summary>
		public void SetWidth(int width)
		{
			if (Dispatcher.CheckAccess())
			{
				this.Listbox.Width = width;
				this.StatusImage.Visibility = Visibility.Collapsed;
			}
			else
			{
				Dispatcher.Invoke(new Action(() =>
				{
					SetWidth(width);
				}), null);
			}
		}

		public void SetStatusVisibility(Visibility visibility)
		{
			if (Dispatcher.CheckAccess())
			{
				this.StatusImage.Visibility = visibility;
			}
			else
			{
				Dispatcher.Invoke(new Action(() =>
				{
					SetStatusVisibility(visibility);
				}), null);
			}
		}

		public override void Close()
		{
			base.Close();
		}

		#region Event Handlers
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Renaming the control also renames Definition.Name, which ApplyLabels uses to look up
			// the device's variable definition.
			if (e.Property.Name == "Name")
			{
				if (Definition != null)
				{
					Definition.Name = e.NewValue as string;
				}
			}
		}

		private void ListBoxDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateListItems();
		}

		private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The sender must be a ListBox, and a selection that is not an EnumItem is ignored for
			// write-back.
			var item = (sender as System.Windows.Controls.ListBox).SelectedItem as EnumItem;

			if (DataItem != null && item != null)
			{
				// This cast throws if DataItem is not an EnumDataItem. Reselecting the current
				// item issues no user write.
				var selectedEnumDataItem = ((EnumDataItem)DataItem).GetCurrentDataItem();
				if (item != selectedEnumDataItem)
					DataItem.SetUserValue(item);

			}

			//Update the Color Styles
			UpdateListItems();

			// By this point the selection has already been written and the items recolored, so
			// this check only logs.
			if (Definition == null || Controller == null)
			{
				_Log.Error(string.Format("ListSelect :: Listbox_SelectionChanged: Selection changed event failed for DataItem {0}. Definition or Controller is Null", DataItem != null ? DataItem.Name : null));
				return;
			}
		}
		#endregion
	}
}
