/*
 * Keeps the tank-shape radio buttons of a widget in step with the device variable TankLinType and
 * shows the matching tank-dimension control. Initialize reads TankLinType asynchronously and
 * checks the button for that value. UserValueChanged reacts to button toggles: it enables or
 * disables the shape sub-groups, shows or hides the dimension controls, and sends a new value
 * through WriteTankLinTypeValue. _TankLinTypeDeviceValue holds the last known device value; writes
 * compare against it and it changes only on a good write response. Free-table operations cross
 * widget deactivation and activation through static fields of FreeTankTableHelper, and
 * AfterReadItems formats tank dimension and level values for display.
 */
namespace Device4000BL
{
    using System;
    using System.Collections.Generic;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using DPI.DTM;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    using DTM4000;

    /// <summary>
    /// This mediator handles the Tank shape linearization, Free tank linear arrangement functionality
    /// </summary>
    public class TankLinearizationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Private Variables

        /// <summary>
        /// Names of the radio-button items this mediator handles. SetNonHotItem clears the hot flag
        /// only for senders whose definition name appears here, and since the list is only searched
        /// with Contains, the order of entries has no effect.
        /// </summary>
        private List<string> RadioButtonItems;

        /// <summary>
        /// Definition name of the dimension control shown last. The Round, Elips, Cone, Sphere and
        /// Trunc cases set it when their option becomes checked, and the NoLinearization and
        /// FreeOption cases use it to hide that control again. It stays empty until a shape is
        /// first chosen.
        /// </summary>
        private string _SelectedControlName = string.Empty;
        /// <summary>
        /// Last TankLinType value read from the device or written to it successfully. The starting
        /// value -1 lies outside the 0 to 5 range used below, so the first write is never skipped
        /// as a duplicate.
        /// </summary>
        private int _TankLinTypeDeviceValue = -1;
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the TankLinearizationMediator class.
        /// </summary>
        /// <param name="name">The name of the Widget.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="logger">The configured logger instance.</param>
        public TankLinearizationMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            if (this._WidgetController != null)
            {
                // Stores the software revision in the widget controller's object store under this
                // key, so code holding the controller can fetch it by name.
                _WidgetController.SetObject("SoftawreRevisionNumber", DTM4000DeviceFinder._SoftwareRevision);
            }
            RadioButtonItems = new List<string>();
            RadioButtonItems.Add("NoLinearization");
            RadioButtonItems.Add("Horizontal");
            RadioButtonItems.Add("RoundOption");
            RadioButtonItems.Add("ElipsOption");
            RadioButtonItems.Add("Vertical");
            RadioButtonItems.Add("ConeOption");
            RadioButtonItems.Add("SphereOption");
            RadioButtonItems.Add("TruncOption");
            RadioButtonItems.Add("FreeOption");
        }

        /// <summary>
        /// update tank linearization based on the tank lin type
        /// </summary>
        public override void Initialize()
        {
            // Without a device nothing is read, and the static free-table state below is not reset
            // either.
            if (_Device == null)
            {
                _Log.Error("TankLinearizationMediator :: Initialize : _Device is null.", LogType.Both);
                return;
            }
            // Drops any queued free-table operation and stored row index, so the next
            // OnWidgetActivate applies nothing until a new operation name is set.
            FreeTankTableHelper.FreeTankTableMethodName = string.Empty;
            FreeTankTableHelper.SeletcedTableIndex = -1;
            ItemCollection read = new ItemCollection();
            read.Add(new Item("TankLinType"));

            // The read is asynchronous, so Initialize returns before any button changes. All UI
            // updates happen in the callback when the response arrives.
            _Device.ReadAsync(new OperationContext
            {
                OperationMode = OperationMode.UpdateDeviceValues,

            }, read, (ReadResponse readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("TankLinearizationMediator :: Initialize : readResponse or  readResponse.ResultCollection is Null.", LogType.Both);
                    return;
                }
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(String.Format("TankLinearizationMediator :: Initialize : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.Both);
                    return;
                }
                // If the item is absent or its value is null, no button is checked and no error is
                // logged.
                if (readResponse.ResultCollection.Contains("TankLinType"))
                {
                    if (readResponse.ResultCollection["TankLinType"].Value != null)
                    {
                        //For zero DeSelect All Shar
                        //For one Horizontal -> Round, Ellipse
                        //For two Vertical -> Cylendrical (Cone)
                        //For three Vertical -> Cylendrical -> Sphere
                        //For four Free Arrangment
                        //For five Vertical-> Truncated 

                        if (!int.TryParse(readResponse.ResultCollection["TankLinType"].Value.ToString(), out _TankLinTypeDeviceValue))
                        {
                            _Log.Error("TankLinearizationMediator :: Initialize : TankLinType value conversion is failed", LogType.Both);
                            return;
                        }
                        IControl radioButton = null;
                        // Maps the device value to buttons: 0 NoLinearization, 1 Horizontal, 2
                        // Cone, 3 Sphere, 4 Free, 5 Trunc. For 2, 3 and 5 the Vertical parent
                        // button is checked first and then the shape inside it. For example, a
                        // value of 3 checks Vertical, then SphereOption. Values outside 0 to 5
                        // match no case and leave every button as it was.
                        switch (_TankLinTypeDeviceValue)
                        {
                            case 0:
                                radioButton = _WidgetController.GetControl("NoLinearization");
                                if (radioButton == null)
                                {
                                    // A missing control ends the callback quietly, without a log
                                    // entry.
                                    return;
                                }
                                ((SOLRELIO.Controls.RadioButton)radioButton).SetRadioButtonChecked(true);
                                break;
                            case 1:
                                radioButton = _WidgetController.GetControl("Horizontal");
                                if (radioButton == null)
                                {
                                    return;
                                }
                                ((SOLRELIO.Controls.RadioButton)radioButton).SetRadioButtonChecked(true);
                                break;
                            case 2:
                                // Checks the Vertical parent button before the specific vertical
                                // shape.
                                SetVerticalRadioButtonChecked();
                                radioButton = _WidgetController.GetControl("ConeOption");
                                if (radioButton == null)
                                {
                                    return;
                                }
                                ((SOLRELIO.Controls.RadioButton)radioButton).SetRadioButtonChecked(true);
                                break;
                            case 3:
                                SetVerticalRadioButtonChecked();
                                radioButton = _WidgetController.GetControl("SphereOption");
                                if (radioButton == null)
                                {
                                    return;
                                }
                                ((SOLRELIO.Controls.RadioButton)radioButton).SetRadioButtonChecked(true);
                                break;
                            case 4:
                                radioButton = _WidgetController.GetControl("FreeOption");
                                if (radioButton == null)
                                {
                                    return;
                                }
                                ((SOLRELIO.Controls.RadioButton)radioButton).SetRadioButtonChecked(true);
                                break;
                            case 5:
                                SetVerticalRadioButtonChecked();
                                radioButton = _WidgetController.GetControl("TruncOption");
                                if (radioButton == null)
                                {
                                    return;
                                }
                                ((SOLRELIO.Controls.RadioButton)radioButton).SetRadioButtonChecked(true);
                                break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Set the VerticalRadioButton Checked to True
        /// </summary>
        private void SetVerticalRadioButtonChecked()
        {
            // Returns quietly if the widget has no Vertical control. Otherwise it casts the
            // control to RadioButton and checks it.
            IControl shapeVerticalRBGroup = null;
            shapeVerticalRBGroup = _WidgetController.GetControl("Vertical");
            if (shapeVerticalRBGroup == null)
            {
                return;
            }
            RadioButton shapeVRB = (RadioButton)shapeVerticalRBGroup;
            shapeVRB.SetRadioButtonChecked(true);
        }

        /// <summary>
        /// Handle the UI user value changes
        /// </summary>
        /// <param name="sender">sender item</param>
        /// <param name="eventArgs">user value</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            IControl shapeControl = null;
            // Dispatches on the name of the changed item. A Text of "True" counts as checked, and
            // any other text counts as unchecked. Whatever the name, including names with no case
            // here, SetNonHotItem runs after the switch.
            switch (eventArgs.Item.Name)
            {
                case "NoLinearization":
                    // The value 0 is written only when the option becomes checked. The last shown
                    // shape control is hidden in both directions.
                    if (eventArgs.Item.Text == "True")
                    {
                        WriteTankLinTypeValue(0);
                    }
                    shapeControl = _WidgetController.GetControl(_SelectedControlName);
                    if (shapeControl == null)
                    {
                        break;
                    }
                    shapeControl.Visible = false;
                    break;
                case "Horizontal":
                    // When checked, Horizontal enables the ShapeConeGroup container and defaults
                    // the selection to RoundOption. When unchecked, it disables the container and
                    // unchecks both Round and Elips.
                    shapeControl = _WidgetController.GetControl("ShapeConeGroup");
                    if (eventArgs.Item.Text == "True")
                    {
                        shapeControl.Enabled = true;
                        shapeControl = _WidgetController.GetControl("RoundOption");
                        if (shapeControl == null)
                        {
                            break;
                        }
                        ((SOLRELIO.Controls.RadioButton)shapeControl).SetRadioButtonChecked(true);
                    }
                    else
                    {
                        shapeControl.Enabled = false;
                        IControl shapeRoundRadioButton = _WidgetController.GetControl("RoundOption");
                        IControl shapeEllipsRadioButton = _WidgetController.GetControl("ElipsOption");
                        // If either button is missing, neither one is unchecked, although the
                        // group has already been disabled.
                        if (shapeEllipsRadioButton == null || shapeRoundRadioButton == null)
                        {
                            break;
                        }
                        RadioButton roundButton = (RadioButton)shapeRoundRadioButton;
                        RadioButton elipsButton = (RadioButton)shapeEllipsRadioButton;
                        roundButton.SetRadioButtonChecked(false);
                        elipsButton.SetRadioButtonChecked(false);
                    }
                    break;
                case "Vertical":
                    // Vertical follows the same pattern as Horizontal, using ShapeButtonGroup and
                    // defaulting to ConeOption. Unchecking clears Cone, Sphere and Trunc, but only
                    // if all three controls exist.
                    shapeControl = _WidgetController.GetControl("ShapeButtonGroup");
                    if (eventArgs.Item.Text == "True")
                    {
                        shapeControl.Enabled = true;
                        shapeControl = _WidgetController.GetControl("ConeOption");
                        if (shapeControl == null)
                        {
                            break;
                        }
                        ((SOLRELIO.Controls.RadioButton)shapeControl).SetRadioButtonChecked(true);
                    }
                    else
                    {
                        shapeControl.Enabled = false;
                        IControl shapeConeRadioButton = _WidgetController.GetControl("ConeOption");
                        IControl shapeSphereRadioButton = _WidgetController.GetControl("SphereOption");
                        IControl shapeTruncRadioButton = _WidgetController.GetControl("TruncOption");
                        if (shapeSphereRadioButton == null || shapeConeRadioButton == null || shapeTruncRadioButton == null)
                        {
                            break;
                        }
                        RadioButton coneButton = (RadioButton)shapeConeRadioButton;
                        RadioButton sphereButton = (RadioButton)shapeSphereRadioButton;
                        RadioButton truncButton = (RadioButton)shapeTruncRadioButton;
                        coneButton.SetRadioButtonChecked(false);
                        sphereButton.SetRadioButtonChecked(false);
                        truncButton.SetRadioButtonChecked(false);
                    }
                    break;

                case "RoundOption":
                    // Round and Elips both use HorizontalTankLinearizationControl. They differ
                    // only in drawing height (200 versus 150) and image, and both write type 1.
                    // Once 1 is stored, switching between them sends no further write.
                    shapeControl = _WidgetController.GetControl("Round");
                    if (shapeControl == null)
                    {
                        break;
                    }
                    HorizontalTankLinearizationControl horiRoundTank = (HorizontalTankLinearizationControl)shapeControl;
                    if (eventArgs.Item.Text == "True")
                    {
                        // Recording the control's name lets a later NoLinearization or FreeOption
                        // selection hide it.
                        _SelectedControlName = horiRoundTank.Definition.Name;
                        horiRoundTank.Visible = true;
                        horiRoundTank.dlTank.Height = 200;
                        horiRoundTank.SetTankShapeImage("Tank_round.png");
                        WriteTankLinTypeValue(1);
                    }
                    else
                    {
                        horiRoundTank.Visible = false;
                    }
                    break;
                case "ElipsOption":
                    shapeControl = _WidgetController.GetControl("Elips");
                    if (shapeControl == null)
                    {
                        break;
                    }
                    HorizontalTankLinearizationControl horiElipsTank = (HorizontalTankLinearizationControl)shapeControl;
                    if (eventArgs.Item.Text == "True")
                    {
                        _SelectedControlName = horiElipsTank.Definition.Name;
                        horiElipsTank.Visible = true;
                        horiElipsTank.dlTank.Height = 150;
                        horiElipsTank.SetTankShapeImage("Tank_ellips.png");
                        WriteTankLinTypeValue(1);
                    }
                    else
                    {
                        horiElipsTank.Visible = false;
                    }
                    break;
                case "ConeOption":
                    shapeControl = _WidgetController.GetControl("Cone");
                    if (shapeControl == null)
                    {
                        break;
                    }
                    // Cone, Sphere and Trunc each use VerticalTankLinearizationControl and write
                    // their own type: 2, 3 and 5 respectively.
                    VerticalTankLinearizationControl verticalConeTank = (VerticalTankLinearizationControl)shapeControl;
                    if (eventArgs.Item.Text == "True")
                    {
                        _SelectedControlName = verticalConeTank.Definition.Name;
                        verticalConeTank.Visible = true;
                        verticalConeTank.SetTankImage("Tank_vertical_cone.png");
                        WriteTankLinTypeValue(2);
                    }
                    else
                    {
                        verticalConeTank.Visible = false;
                    }
                    break;
                case "SphereOption":
                    shapeControl = _WidgetController.GetControl("Sphere");
                    if (shapeControl == null)
                    {
                        break;
                    }
                    VerticalTankLinearizationControl verticalSphereTank = (VerticalTankLinearizationControl)shapeControl;
                    if (eventArgs.Item.Text == "True")
                    {
                        _SelectedControlName = verticalSphereTank.Definition.Name;
                        verticalSphereTank.Visible = true;
                        verticalSphereTank.SetTankImage("Tank_vertical_sphere.png");
                        WriteTankLinTypeValue(3);
                    }
                    else
                    {
                        verticalSphereTank.Visible = false;
                    }
                    break;

                case "TruncOption":
                    shapeControl = _WidgetController.GetControl("Trunc");
                    if (shapeControl == null)
                    {
                        break;
                    }
                    VerticalTankLinearizationControl verticalTruncTank = (VerticalTankLinearizationControl)shapeControl;
                    if (eventArgs.Item.Text == "True")
                    {
                        _SelectedControlName = verticalTruncTank.Definition.Name;
                        verticalTruncTank.Visible = true;
                        // Trunc hides the stkH4 panel and shows stkD2. The unchecked branch
                        // restores stkH4 visible and stkD2 collapsed before hiding the control.
                        verticalTruncTank.stkH4.Visibility = System.Windows.Visibility.Collapsed;
                        verticalTruncTank.stkD2.Visibility = System.Windows.Visibility.Visible;
                        verticalTruncTank.SetTankImage("Tank_vertical_trunc.png");
                        WriteTankLinTypeValue(5);
                    }
                    else
                    {
                        verticalTruncTank.stkH4.Visibility = System.Windows.Visibility.Visible;
                        verticalTruncTank.stkD2.Visibility = System.Windows.Visibility.Collapsed;
                        verticalTruncTank.Visible = false;
                    }
                    break;
                case "FreeOption":
                    // The value 4 is written before the table layout is shown. Checked or
                    // unchecked, the last shape control is hidden afterwards, so the free table
                    // never appears alongside a dimension control.
                    IControl freeTankTableWidget = _WidgetController.GetControl("FreeTankTableLayout");
                    if (eventArgs.Item.Text == "True")
                    {
                        WriteTankLinTypeValue(4);
                        if (freeTankTableWidget != null)
                        {
                            freeTankTableWidget.Visible = true;
                        }
                    }
                    else
                    {
                        if (freeTankTableWidget != null)
                        {
                            freeTankTableWidget.Visible = false;
                        }
                    }
                    shapeControl = _WidgetController.GetControl(_SelectedControlName);
                    if (shapeControl != null)
                    {
                        shapeControl.Visible = false;
                    }
                    break;
            }
            SetNonHotItem(sender);
        }

        /// <summary>
        /// Set the isHot as false using radio button control
        /// </summary>
        /// <param name="item"> Radio button control</param>
        private void SetNonHotItem(object item)
        {
            // A sender that is not a DataItem is ignored. Only listed radio items that are
            // currently hot lose the hot flag and the user-changed mark; all other items keep
            // theirs.
            DataItem dataItem = item as DataItem;
            if (dataItem == null)
            {
                return;
            }
            if(dataItem.IsHot == true && RadioButtonItems.Contains(dataItem.Definition.Name))
            {
                dataItem.IsHot = false;
                dataItem.SetUserChangedValue(false);
            }
        }

        /// <summary>
        /// Written the device variables to device while selecting different type of tank
        /// For zero  - DeSelect All Shar
        /// For one   - Horizontal -> Round, Ellipse
        /// For two   - Vertical -> Cylendrical (Cone)
        /// For three - Vertical -> Cylendrical -> Sphere
        /// For four  - Free Arrangement
        /// For five  - Vertical-> Truncated 
        /// </summary>
        /// <param name="selectedValue">device variable value</param>
        private void WriteTankLinTypeValue(int selectedValue)
        {
            // Skips the write when the value equals the last known one. The field changes only
            // inside the write callback, so a second call made before the first response still
            // compares against the older value.
            if (_TankLinTypeDeviceValue == selectedValue)
            {
                return;
            }
            if (_Device == null)
            {
                _Log.Error("TankLinearizationMediator :: WriteTankLinTypeValue : _Device is null.", LogType.Both);
                return;
            }
            // Sends TankLinType alone, as a single-item write.
            ItemValueCollection _ItemValueCollection = new ItemValueCollection();
            _ItemValueCollection.Add(new ItemValue("TankLinType", selectedValue));
            _Device.WriteAsync(new OperationContext(), _ItemValueCollection, WriteResponse =>
            {
                if (WriteResponse == null || WriteResponse.Status == null)
                {
                    _Log.Error("TankLinearizationMediator :: WriteTankLinTypeValue : WriteResponse is Null.", LogType.Both);
                    return;
                }
                if (StatusCode.IsError(WriteResponse.Status))
                {
                    _Log.Error(String.Format("TankLinearizationMediator :: WriteTankLinTypeValue : WriteResponse is Failed , Response code : {0}", WriteResponse.Status.Code), LogType.Both);
                    return;
                }
                // Only a good status records the new value. A status that is neither error nor
                // good leaves the field unchanged, so a later identical selection will try the
                // write again.
                if (StatusCode.IsGood(WriteResponse.Status))
                {
                    _TankLinTypeDeviceValue = selectedValue;
                }
            });

        }

        /// <summary>
        /// Apply the pending free tank table operation to the table control
        /// </summary>
        public override void OnWidgetActivate()
        {
            // Applies the free-table operation named in
            // FreeTankTableHelper.FreeTankTableMethodName to the table control. Read and Clear
            // pass ReadItemValueList. Insert and Delete use the row index saved at deactivation
            // and then reset it to -1. Write writes the table variables. An empty or unknown name
            // does nothing.
            IControl widget = _WidgetController.GetControl("TankLinearizationTable");
            if (widget != null)
            {
                FreeTankTable tankTableGrid = widget as FreeTankTable;
                if (tankTableGrid != null)
                {
                    if (FreeTankTableHelper.FreeTankTableMethodName.Equals("ReadMethod"))
                    {
                        tankTableGrid.UpdateTankVariableCollection(FreeTankTableHelper.ReadItemValueList);
                    }
                    else if (FreeTankTableHelper.FreeTankTableMethodName.Equals("ClearMethod"))
                    {
                        tankTableGrid.ClearTankVariableCollection(FreeTankTableHelper.ReadItemValueList);
                    }
                    else if (FreeTankTableHelper.FreeTankTableMethodName.Equals("InsertRowMethod"))
                    {
                        tankTableGrid.InsertRowToTable(FreeTankTableHelper.SeletcedTableIndex);
                        FreeTankTableHelper.SeletcedTableIndex = -1;
                    }
                    else if (FreeTankTableHelper.FreeTankTableMethodName.Equals("DeleteRowMethod"))
                    {
                        tankTableGrid.DeleteRowToTable(FreeTankTableHelper.SeletcedTableIndex);
                        FreeTankTableHelper.SeletcedTableIndex = -1;
                    }
                    else if (FreeTankTableHelper.FreeTankTableMethodName.Equals("WriteMethod"))
                    {
                        tankTableGrid.WriteTableVariables();
                    }
                }
            }
            // Clears the operation name even when the table control is missing or of another type,
            // so a queued operation is tried at most once.
            FreeTankTableHelper.FreeTankTableMethodName = string.Empty;
            base.OnWidgetActivate();
        }

        /// <summary>
        /// store the selected table index and the free tank data items
        /// </summary>
        public override void OnWidgetDeactivate()
        {
            IControl widget = _WidgetController.GetControl("TankLinearizationTable");
            if (widget != null)
            {
                FreeTankTable tankTableGrid = widget as FreeTankTable;
                if (tankTableGrid != null)
                {
                    // Saves the table's selected row so that a queued InsertRowMethod or
                    // DeleteRowMethod acts on that row at the next activation.
                    FreeTankTableHelper.SeletcedTableIndex = tankTableGrid.SelectedTableIndex;
                }
            }
            // With the as cast, a missing object or one of a different type stores null, replacing
            // any list saved earlier.
            FreeTankTableHelper.FreeTankDataItem = _WidgetController.GetObject("FreeTankDataItem") as List<FreeTankDataItem>;
            base.OnWidgetDeactivate();
        }

        /// <summary>
        /// Refreshes six display values after a read: four tank heights, the diameter and the
        /// level. Values come from the widget controller's items; the response is only
        /// null-checked. LevelPercent keeps one decimal and the rest keep three, so 12.34567
        /// becomes "12.346" and a level of 45.66 becomes "45.7". Items flagged IsHot keep their
        /// displayed value.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            if (_WidgetController == null)
            {
                _Log.Error("TankLinearizationMediator :: AfterReadItems : _WidgetController is null", LogType.Both);
                return;
            }
            if (eventArgs == null || eventArgs.Response == null)
            {
                _Log.Error("TankLinearizationMediator :: AfterReadItems : eventArgs or eventArgs response is null", LogType.Both);
                return;
            }
            string value = string.Empty; ;
            List<string> tankHeightsAndLevel = new List<string>();
            tankHeightsAndLevel.Add("TANK_H1");
            tankHeightsAndLevel.Add("TANK_H2");
            tankHeightsAndLevel.Add("TANK_H3");
            tankHeightsAndLevel.Add("TANK_H4");
            tankHeightsAndLevel.Add("TANK_D");
            tankHeightsAndLevel.Add("LevelPercent");
            foreach (string itemName in tankHeightsAndLevel)
            {
                IDataItem resultedItem = _WidgetController.GetItem(itemName);
                if (resultedItem != null && tankHeightsAndLevel.Contains(resultedItem.Name))
                {
                    // Items with a null Value are skipped without logging. It is DeviceValue, not
                    // Value, that gets parsed.
                    if (resultedItem.Value == null)
                    {
                        continue;
                    }
                    double tankHeightvalue = 0;
                    if (resultedItem == null || resultedItem.DeviceValue == null)
                    {
                        _Log.Error("TankLinearizationMediator :: AfterReadItems : Table value or DeviceValue is null", LogType.Both);
                        continue;
                    }
                    if (!double.TryParse(resultedItem.DeviceValue.ToString(), out tankHeightvalue))
                    {
                        _Log.Error("TankLinearizationMediator :: AfterReadItems : Failed to convert user value of the Table value", LogType.Both);
                        continue;
                    }
                    if (resultedItem.Name.Equals("LevelPercent"))
                    {
                        // Math.Round rounds halves to even by default, so 2.25 becomes 2.2. The
                        // format string then uses the current culture's decimal separator.
                        value = String.Format("{0:0.0}", Math.Round(tankHeightvalue, 1));
                    }
                    else
                    {
                        value = String.Format("{0:0.000}", Math.Round(tankHeightvalue, 3));
                    }

                    if (_WidgetController != null && resultedItem.IsHot == false)
                    {
                        _WidgetController.SetValue(resultedItem.Name, value);

                    }
                }
            }
        }

        /// <summary>
        /// Reset the selected control name and the tank lin type value
        /// </summary>
        /// <param name="disposable">disposable</param>
        protected override void Dispose(bool disposable)
        {
            // When disposing, the selected name becomes null rather than empty and the device
            // value returns to -1, the same unknown marker it started with.
            if (disposable)
            {
                _SelectedControlName = null;
                _TankLinTypeDeviceValue = -1;
            }
            base.Dispose(disposable);
        }
        #endregion
        #region IWidgetMediator Members

        /// <summary>
        /// Explicit interface implementation that returns the base class's Name.
        /// </summary>
        string IWidgetMediator.Name
        {
            get
            {
                return base.Name;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting
        /// unmanaged resources.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Explicit interface implementation that forwards to the base class's parameterless
            // Dispose.
            base.Dispose();
        }
        #endregion

    }
}
