/*
 * The free tank linearization table (FreeTankTableDefinition). Each row pairs an X value with a Y
 * value, held in the device variables FreeTankValuesX{n}/FreeTankValuesY{n} (DPFreeTankValues...
 * on revision 5 devices). The last row is the fixed end point FreeTankValuesXDummy/YDummy, and the
 * row count, end point included, is the device's TankLinearizationSteps. The table publishes its
 * rows to the controller as "FreeTankDataItem". The tank linearization mediator fills it from the
 * values its methods read, and has it insert or delete a row, or write it back to the device; a
 * committed edit of a row leaves that write pending and activates the page again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class FreeTankTable : DataGrid, IControl
    {
        private const string _XDummyName = "FreeTankValuesXDummy";
        private const string _YDummyName = "FreeTankValuesYDummy";

        private List<FreeTankDataItem> _Rows = new List<FreeTankDataItem>();
        private bool _Enabled = true;
        private bool _Visible = true;

        public FreeTankTable()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            SelectionMode = DataGridSelectionMode.Single;
            Columns.Add(new DataGridTextColumn { Header = "X", Binding = new Binding("XValueItem.Value") });
            Columns.Add(new DataGridTextColumn { Header = "Y", Binding = new Binding("YValueItem.Value") });
            ItemsSource = _Rows;
            RowEditEnding += OnRowEditEnding;
        }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IClientDevice Device { get; set; }

        public ILogger Logger { get; set; }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                InvokeOnUI(() => IsEnabled = value);
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                InvokeOnUI(() => Visibility = value ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Gets the index of the selected row; -1 for none.
        /// </summary>
        public int SelectedTableIndex
        {
            get { return SelectedIndex; }
        }

        public void Initialize()
        {
            if (Controller == null)
            {
                Logger.Error("FreeTankTable :: Initialize : Controller is null", LogType.FileOnly);
                return;
            }

            Controller.SetObject("FreeTankDataItem", _Rows);
        }

        /// <summary>
        /// Shows the values read by the read method, in the row order of
        /// FreeTankTableHelper.FreeTankVariableList, followed by the end point.
        /// </summary>
        public void UpdateTankVariableCollection(ItemValueResultCollection values)
        {
            if (values == null || FreeTankTableHelper.FreeTankVariableList == null || FreeTankTableHelper.FreeTankVariableList.Count == 0)
            {
                Logger.Error("FreeTankTable :: UpdateTankVariableCollection : values or variable list is null", LogType.FileOnly);
                return;
            }

            KeyValuePair<List<string>, List<string>> names = FreeTankTableHelper.FreeTankVariableList.First();
            FillRows(names.Key, names.Value, values);
        }

        /// <summary>
        /// Shows the table left by the clear method: its first point followed by the end point.
        /// </summary>
        public void ClearTankVariableCollection(ItemValueResultCollection values)
        {
            if (values == null)
            {
                Logger.Error("FreeTankTable :: ClearTankVariableCollection : values is null", LogType.FileOnly);
                return;
            }

            List<string> xNames = values.Where(V => V.Name.EndsWith("X0")).Select(V => V.Name).ToList();
            List<string> yNames = values.Where(V => V.Name.EndsWith("Y0")).Select(V => V.Name).ToList();
            FillRows(xNames, yNames, values);
        }

        /// <summary>
        /// Inserts a row before the row at index, halfway between it and the row above, and writes
        /// the table to the device.
        /// </summary>
        public void InsertRowToTable(int index)
        {
            if (index <= 0 || index >= _Rows.Count)
            {
                Logger.Error(string.Format("FreeTankTable :: InsertRowToTable : index {0} is out of range", index), LogType.FileOnly);
                return;
            }

            FreeTankDataItem above = _Rows[index - 1];
            FreeTankDataItem below = _Rows[index];
            _Rows.Insert(index, new FreeTankDataItem(
                new TankDataItem(string.Empty, (above.XValueItem.Value + below.XValueItem.Value) / 2),
                new TankDataItem(string.Empty, (above.YValueItem.Value + below.YValueItem.Value) / 2)));
            RenameRows();
            RefreshRows();
            WriteTableVariables();
        }

        /// <summary>
        /// Deletes the row at index, except the end point, and writes the table to the device.
        /// </summary>
        public void DeleteRowToTable(int index)
        {
            if (index < 0 || index >= _Rows.Count - 1)
            {
                Logger.Error(string.Format("FreeTankTable :: DeleteRowToTable : index {0} is out of range", index), LogType.FileOnly);
                return;
            }

            _Rows.RemoveAt(index);
            RenameRows();
            RefreshRows();
            WriteTableVariables();
        }

        /// <summary>
        /// Writes every row but the end point, and the row count as the number of steps.
        /// </summary>
        public void WriteTableVariables()
        {
            if (Controller == null || _Rows.Count == 0)
            {
                Logger.Error("FreeTankTable :: WriteTableVariables : Controller is null or the table is empty", LogType.FileOnly);
                return;
            }

            ItemValueCollection items = new ItemValueCollection();
            for (int i = 0; i < _Rows.Count - 1; i++)
            {
                items.Add(new ItemValue(_Rows[i].XValueItem.DataItemName, _Rows[i].XValueItem.Value));
                items.Add(new ItemValue(_Rows[i].YValueItem.DataItemName, _Rows[i].YValueItem.Value));
            }
            string stepsName = _Rows[0].XValueItem.DataItemName.StartsWith("DP") ? "DPTankLinearizationSteps" : "TankLinearizationSteps";
            items.Add(new ItemValue(stepsName, _Rows.Count));

            Controller.WriteAsync(new OperationContext(), items, writeResponse =>
            {
                if (writeResponse == null || writeResponse.Status == null || StatusCode.IsError(writeResponse.Status))
                {
                    Logger.Error("FreeTankTable :: WriteTableVariables : Write failed", LogType.FileOnly);
                }
            });
        }

        public void Close()
        {
        }

        public void OnCultureChanged(string culture)
        {
        }

        public void Dispose()
        {
            Controller = null;
            Device = null;
        }

        /// <summary>
        /// Leaves the write of the table pending and, once the row's values are committed, activates
        /// the page again as ContentControlWidget.UpdateActiveWidget does, so that the mediator
        /// writes them.
        /// </summary>
        private void OnRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit && Controller != null)
            {
                FreeTankTableHelper.FreeTankTableMethodName = "WriteMethod";
                IWidgetController controller = Controller;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    controller.Deactivate();
                    controller.Activate();
                }));
            }
        }

        private void FillRows(List<string> xNames, List<string> yNames, ItemValueResultCollection values)
        {
            _Rows.Clear();
            for (int i = 0; xNames != null && yNames != null && i < Math.Min(xNames.Count, yNames.Count); i++)
            {
                _Rows.Add(new FreeTankDataItem(new TankDataItem(xNames[i], GetValue(values, xNames[i])), new TankDataItem(yNames[i], GetValue(values, yNames[i]))));
            }
            _Rows.Add(new FreeTankDataItem(new TankDataItem(_XDummyName, GetValue(values, _XDummyName)), new TankDataItem(_YDummyName, GetValue(values, _YDummyName))));
            RefreshRows();
        }

        private double GetValue(ItemValueResultCollection values, string name)
        {
            double value = 0;
            if (values.Contains(name) && values[name].Value != null)
            {
                double.TryParse(values[name].Value.ToString(), out value);
            }
            return value;
        }

        /// <summary>
        /// Gives the rows before the end point the variable names of their positions.
        /// </summary>
        private void RenameRows()
        {
            char[] digits = "0123456789".ToCharArray();
            string xBase = _Rows[0].XValueItem.DataItemName.TrimEnd(digits);
            string yBase = _Rows[0].YValueItem.DataItemName.TrimEnd(digits);
            for (int i = 0; i < _Rows.Count - 1; i++)
            {
                _Rows[i].XValueItem.DataItemName = xBase + i;
                _Rows[i].YValueItem.DataItemName = yBase + i;
            }
        }

        private void RefreshRows()
        {
            InvokeOnUI(() =>
            {
                CommitEdit(DataGridEditingUnit.Row, true);
                Items.Refresh();
            });
        }

        private void InvokeOnUI(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }
    }
}
