/*
 * Turns a TableLayoutDefinition into a read-only WPF DataGrid whose cells are controls made by the
 * device's control factory. Initialize needs Definition, Logger, Device and Controller to be set
 * first. It applies size, margin and alignment, then builds template columns from the "Header"
 * element and rows of UIElements from the "Body" element. Each row is a list of elements, and the
 * column at position n binds to index n of that list, so the order of the elements decides which
 * column shows each one. The Enabled, Visible and RefreshLayout members hand their UI updates to
 * the control's Dispatcher when they are called from another thread.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using DataGridLength = System.Windows.Controls.DataGridLength;
using DataGridLengthUnitType = System.Windows.Controls.DataGridLengthUnitType;
using DataGridTemplateColumn = System.Windows.Controls.DataGridTemplateColumn;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for Table.xaml
    /// </summary>
    public partial class Table : DataGrid, IControl
    {
        /// <summary>
        /// Backing field for Enabled
        /// </summary>
        public bool _Enabled = true;

        /// <summary>
        /// Backing field for Visible
        /// </summary>
        public bool _Visible = true;

        /// <summary>
        /// Control description
        /// </summary>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Property change event
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Controller of this control
        /// </summary>
        public IWidgetController Controller { get; set; }

        /// <summary>
        /// Reference to client device
        /// </summary>
        public IClientDevice Device { get; set; }

        /// <summary>
        /// Reference to logger
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Gets or sets Enabled
        /// </summary>
        public bool Enabled
        {
            // Returns the backing field, which the Enabled setter keeps in step with IsEnabled.
            get { return _Enabled; }

            set
            {
                // Dispatcher.Invoke runs synchronously, so both values are updated by the time the
                // setter returns on a background thread.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { _Enabled = value; IsEnabled = value; }));
                }
                else
                {
                    _Enabled = value;
                    IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets Visible
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }

            set
            {
                // The field is updated on the caller's thread at once, while Visibility changes on
                // the dispatcher thread.
                _Visible = value;
                if (!Dispatcher.CheckAccess())
                {
                    // Collapsed is used instead of Hidden, so a table that is not visible takes up
                    // no layout space.
                    Dispatcher.Invoke(new Action(() => { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
                }
                else
                {
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Event to notify propert change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are stored in the protected _PropertyChanged field, which OnPropertyChanged
            // invokes.
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        /// <summary>
        /// Method handle property change event
        /// </summary>
        /// <param name="info">Name of Property</param>
        protected void OnPropertyChanged(string info)
        {
            // With no subscribers the delegate is null and nothing is raised.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// One inner collection per body row, holding that row's cell controls in column order; it
        /// becomes the ItemsSource once it has at least one row.
        /// </summary>
        private ObservableCollection<ObservableCollection<UIElement>> CustomRows = new ObservableCollection<ObservableCollection<UIElement>>();

        public Table()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Intializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Logger is used without a null check, so it must be set before this method is called.
            if (Definition == null)
            {
                Logger.Error("Table:: Initialize : Failed to initialize. Definition is Null");
                return;
            }
            TableLayoutDefinition tableLayout = Definition as TableLayoutDefinition;
            if (tableLayout == null)
            {
                Logger.Error(string.Format("Table:: Initialize : Failed to typecast Control definition {0} to Table Layout definition. Table Layout Definition is Null",Definition));                               
                return;
            }
            // Only positive sizes are applied, so zero or a negative value keeps the current Width
            // or Height.
            this.Width = (tableLayout.Width > 0)  ? tableLayout.Width :  this.Width;
            this.Height = (tableLayout.Height > 0) ?  tableLayout.Height : this.Height ;            
            SetMargin(tableLayout);
            SetVerticalAlignment(tableLayout.VerticalAlignment);
            SetHorizontalAlignment(tableLayout.HorizontalAlignment);
            // Columns and rows are built before ItemsSource is assigned, so the bindings find
            // every column and row already in place.
            BuildLayout(tableLayout);
            // Both resizing and reordering of columns follow the single CanUserReorderColumns
            // flag.
            CanUserResizeColumns = CanUserReorderColumns = tableLayout.CanUserReorderColumns;
            // ItemsSource is left unset when the body produced no non-empty rows.
            if((CustomRows != null)&& (CustomRows.Count > 0))
            {
                ItemsSource = CustomRows;
            }
            IsEnabled = tableLayout.Enabled;            
        }

        /// <summary>
        /// Sets the Margin
        /// </summary>
        /// <param name="ctrlDefinition">Control Definition.</param>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            // A missing or empty margin string leaves the default margin in place and is only
            // logged at debug level.
            if ((ctrlDefinition == null) || (string.IsNullOrEmpty(ctrlDefinition.Margin)))
            {
                Logger.Debug("Table::SetMargin: Failed to set Margin. No Margin definitions found");
                return;
            }
            double leftMargin , topMargin , rightMargin  , bottomMargin  = 0;
            // Empty entries are dropped, so "5,,10,5,10" still yields four values; anything past
            // the fourth value is ignored, for example "1,2,3,4,9" gives a left margin of 1 and a
            // bottom margin of 4.
            var margins = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (margins.Count() < 4)
            {
                Logger.Debug("Table::SetMargin: Failed to set Margin. Margin definition is invalid");
                return;
            }
            else
            {
                // The values are parsed in order, and the first one that does not parse stops the
                // method before Margin is changed, so a partly valid string never gets applied.
                if (!double.TryParse(margins[0], out leftMargin))
                {
                    Logger.Debug(string.Format("Table::SetMargin: Failed to set Margin. Left margin data {0} is invalid", margins[0]));
                    return;
                }
                if (!double.TryParse(margins[1], out topMargin))
                {
                    Logger.Debug(string.Format("Table::SetMargin: Failed to set Margin. Top margin data {0} is invalid", margins[1]));
                    return;
                }
                if (!double.TryParse(margins[2], out rightMargin))
                {
                    Logger.Debug(string.Format("Table::SetMargin: Failed to set Margin. Right margin data {0} is invalid", margins[2]));
                    return;
                }
                if (!double.TryParse(margins[3], out bottomMargin))
                {
                    Logger.Debug(string.Format("Table::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", margins[3]));
                    return;
                }
            }
            // The four values map to left, top, right and bottom, so "5,10,5,10" gives a Thickness
            // of 5 horizontally and 10 vertically.
            Margin = new Thickness(leftMargin, topMargin, rightMargin, bottomMargin);
        }

        /// <summary>
        /// Sets the horizontal alignment of control
        /// </summary>
        /// <param name="hAlignment">horizontal alignment to be set.</param>
        private void SetHorizontalAlignment(string hAlignment)
        {
            if (!string.IsNullOrEmpty(hAlignment))
            {
                // The match ignores case; an unrecognized value leaves the current alignment
                // unchanged.
                switch (hAlignment.ToLower())
                {
                    case "left":
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case "right":
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    case "center":
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case "stretch":
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the vertical alignment of control
        /// </summary>
        /// <param name="vAlignment">vertical alignment to be set.</param>
        private void SetVerticalAlignment(string vAlignment)
        {
            if (!string.IsNullOrEmpty(vAlignment))
            {
                // As with the horizontal alignment, matching ignores case, and an unknown value or
                // an empty string changes nothing.
                switch (vAlignment.ToLower())
                {
                    case "top":
                        VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                    case "bottom":
                        VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    case "center":
                        VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                    case "stretch":
                        VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the layout.
        /// </summary>
        /// <param name="layout">The layout.</param>
        private void BuildLayout(TableLayoutDefinition layout)
        {
            // Counts only TableColumnDefinition children of the header. For header children
            // [column A, label, column B], A binds to index 0 and B to index 1.
            int columnIndex = 0;
            TableHeaderDefinition headerDefinition = layout.GetElement("Header") as TableHeaderDefinition;
            // Without a header the body is never read either, so the table ends up with no columns
            // and no rows.
            if (headerDefinition == null)
            {
                Logger.Error(string.Format("Table:: BuildLayout : Failed to typecast Table Header {0} to Table Header definition. Table Header is Null", layout.GetElement("Header")));
                return;
            }
            foreach (ControlDefinition ctrlDefintion in headerDefinition.Children)
            {
                if (ctrlDefintion == null)
                {
                    Logger.Error(string.Format("Table:: BuildLayout : Failed to get Control definition from table header {0} children. Control Definition is Null", headerDefinition.Name));
                }
                else if (ctrlDefintion is TableColumnDefinition)
                {
                    // The index moves only after a column definition, so children of any other
                    // type leave the numbering unchanged.
                    AddColumn(ctrlDefintion as TableColumnDefinition, columnIndex);
                    columnIndex++;
                }
            }
            TableBodyDefinition bodyDefinition = layout.GetElement("Body") as TableBodyDefinition;
            if (bodyDefinition == null)
            {
                Logger.Error(string.Format("Table:: BuildLayout : Failed to typecast body {0} to Table Body definition. Table Body is Null", layout.GetElement("Body")));
                return;
            }
            // Body children that are not TableRowDefinition are skipped without logging.
            foreach (ControlDefinition dataGridRow in bodyDefinition.Children)
            {
                if (dataGridRow == null)
                {
                    Logger.Error(string.Format("Table:: BuildLayout : Failed to get Control definition from table body {0} children. Control Definition is Null", bodyDefinition.Name));
                }
                else if (dataGridRow is TableRowDefinition)
                {
                    AddRow(dataGridRow as TableRowDefinition);
                }
            }
        }

        /// <summary>
        /// Adds a column.
        /// </summary>
        /// <param name="tableColumnDefinition">The table column definition.</param>
        /// <param name="columnIndex">The column index.</param>
        private void AddColumn(TableColumnDefinition tableColumnDefinition, int columnIndex)
        {
            // One grid column is created for each non-null child, and all of them use the same
            // columnIndex, so a header column with two children produces two grid columns showing
            // the same cell index.
            foreach (ControlDefinition dataGridColumnDefinition in tableColumnDefinition.Children)
            {
                if (dataGridColumnDefinition != null)
                {
                    DataGridTemplateColumn dataGridcolumn = GetDataGridTemplateColumn(columnIndex);
                    if (dataGridcolumn == null)
                    {
                        Logger.Error(string.Format("Table:: AddColumn : Failed to get DataGrid Template column from ColumnIndex {0}. Column Template is Null", columnIndex));
                        return;
                    }
                    // This check comes after the template column has been created, so a failure
                    // here discards that column and skips any remaining children of this header
                    // column.
                    if((Device == null) || (Device.ControlFactory == null) || (Controller == null))
                    {
                        Logger.Error(string.Format("Table:: AddColumn : Failed to Add Column for Column template {0}. Device or Controller is Null",dataGridcolumn));
                        return;
                    }
                    // The created control serves only as the column header; the cells come from
                    // the body rows.
                    IControl column = Device.ControlFactory.CreateControl(Controller, dataGridColumnDefinition);
                    if (column != null)
                    {
                        // With NoTitle set, the header stays empty even though the control was
                        // created.
                        if (!tableColumnDefinition.NoTitle)
                        {
                            dataGridcolumn.Header = column;
                        }
                        // The comparison is case-sensitive. For example, WidthType "star" with
                        // Width 2 gives 2*, which shares the remaining space in proportion with
                        // the other star columns.
                        if (tableColumnDefinition.WidthType == "star" && tableColumnDefinition.Width != -1)
                        {
                            dataGridcolumn.Width = new DataGridLength(tableColumnDefinition.Width, DataGridLengthUnitType.Star);
                        }
                        else
                        {
                            // A width of -1 falls back to 150; any other value, zero included, is
                            // used as a fixed pixel width.
                            dataGridcolumn.Width = (tableColumnDefinition.Width != -1) ?
                                tableColumnDefinition.Width : dataGridcolumn.Width = 150;
                        }
                        dataGridcolumn.IsReadOnly = true;
                        if (!string.IsNullOrEmpty(tableColumnDefinition.Style))
                        {
                            // FindResource throws when the key cannot be found, so the style name
                            // must exist in the resources this table can reach.
                            dataGridcolumn.CellStyle = FindResource(tableColumnDefinition.Style) as Style;
                        }
                        Columns.Add(dataGridcolumn);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a row.
        /// </summary>
        /// <param name="dataGridRowDefinition">The data grid row definition.</param>
        private void AddRow(TableRowDefinition dataGridRowDefinition)
        {
            ObservableCollection<UIElement> columnData = new ObservableCollection<UIElement>();
            // The children of every body column are flattened into one list in order, so an
            // element's position in the list, not the column it came from, decides which grid
            // column shows it.
            foreach (ControlDefinition dataGridcolumnDefinition in dataGridRowDefinition.Children)
            {
                TableColumnDefinition tableColumnDefinition = dataGridcolumnDefinition as TableColumnDefinition;
                if (tableColumnDefinition == null)
                {
                    // A child that is not a column definition is logged and skipped, and its cells
                    // contribute nothing to the row.
                    Logger.Error(string.Format("Table:: AddRow : Failed to get table Column definition from datagrid row definition {0} children. Table Column definition is Null", dataGridRowDefinition.Name));
                }
                else
                {
                    foreach (ControlDefinition tableColumnDefinitionChild in tableColumnDefinition.Children)
                    {
                        if (tableColumnDefinitionChild == null)
                        {
                            Logger.Error(string.Format("Table:: AddRow : Failed to get Control definition from table column definition {0} children. Control definition is Null", tableColumnDefinition.Name));
                        }
                        else
                        {
                            // Device and Controller are used here without the null checks that
                            // AddColumn makes, so they must already be set.
                            UIElement uiElementChild = Device.ControlFactory.CreateControl(Controller,
                                tableColumnDefinitionChild) as UIElement;
                            // Null results and results that are not UIElements are dropped, which
                            // moves every later element in the row one column to the left.
                            if (uiElementChild != null)
                            {
                                columnData.Add(uiElementChild);
                            }
                        }
                    }
                }
            }
            // Rows with no elements are not added, so an empty body leaves CustomRows empty and
            // ItemsSource unset.
            if ((columnData != null) && (columnData.Count > 0))
            {
                CustomRows.Add(columnData);
            }
        }

        /// <summary>
        /// Adds a new control
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        public void AddControl(ControlDefinition controlDefinition)
        {

        }

        /// <summary>
        /// Removes a control
        /// </summary>
        /// <param name="name">Name of control</param>
        public void RemoveControl(string name)
        {

        }

        /// <summary>
        /// Close all of the controls
        /// </summary>
        public void Close()
        {

        }

        /// <summary>
        /// Use this method to request UI refresh
        /// </summary>
        public void RefreshLayout(UIElement uiElement)
        {
            // Looks through every row for the first element equal to uiElement and collapses only
            // that one; the search stops at the first match, and no other layout work takes place.
            if(CustomRows!= null)
            {
                foreach(var row in CustomRows)
                {
                    var uiControl = row.Where(UI => UI.Equals(uiElement)).FirstOrDefault();
                    if(uiControl != null)
                    {
                        if(Dispatcher.CheckAccess())
                        {
                            uiControl.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // Invoke waits until the dispatcher thread has applied the change.
                            Dispatcher.Invoke(new Action(() => { uiControl.Visibility = Visibility.Collapsed; }));
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data grid template column.
        /// </summary>
        /// <param name="columnIndex">The column index.</param>
        /// <returns></returns>
        private DataGridTemplateColumn GetDataGridTemplateColumn(int columnIndex)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            // A binding path such as "[2]" indexes into the row's ObservableCollection, so this
            // column shows the row's third element.
            Binding b = new Binding("[" + columnIndex + "]");
            b.Mode = BindingMode.OneWay;
            // A ContentControl hosts the UIElement taken from the row and centers it vertically in
            // the cell.
            FrameworkElementFactory ctc = new FrameworkElementFactory(typeof(ContentControl));
            ctc.SetBinding(ContentControl.ContentProperty, b);
            ctc.SetValue(ContentControl.VerticalAlignmentProperty, VerticalAlignment.Center);
            ctc.SetValue(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center);           
            DataTemplate tmpl = new DataTemplate();
            tmpl.VisualTree = ctc;
            // The column is marked read-only here, and AddColumn sets IsReadOnly again on the same
            // column.
            column.SetValue(DataGridColumn.IsReadOnlyProperty, true); ;
            column.CellTemplate = tmpl;

            return column;
        }

        /// <summary>
        /// Releases the resources of this instance.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: managed cleanup runs, then finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposable">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Disposal only drops the Device reference; the cell controls in CustomRows are
                // not disposed here.
                if (Device != null)
                {
                    Device = null;
                }
            }
        }

        /// <summary>
        /// Called when Culture changed.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void OnCultureChanged(string culture)
        {
            
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Every scroll change sets a new FontFamily on the whole table.
            this.FontFamily = new System.Windows.Media.FontFamily("Times New Roman");
        }
    }
}   
