/*
 * Binds one enumerated device variable to a group of child radio buttons, one per enumeration
 * item, matched by item name. Initialize reads the variable once and marks the matching button
 * definition as the default. Later value changes re-attach the button handlers and clear a checked
 * button's background once the device agrees with it. Checking a button either writes the item's
 * value to the device or stores it as an unsent user value. The shared EnumdataItem field is
 * looked up again before each use and disposed in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Implements ControlSet for the RadioButton control
    /// </summary>
    public partial class WaveRadioButtonOptionSet : DataControl
    {
        /// <summary>
        /// Enumeration bound to this control's variable; GetEnumDataItem reassigns it before each
        /// use (it may be null) and Dispose releases it.
        /// </summary>
        private EnumerationDefinition EnumdataItem = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="WaveRadioButtonOptionSet"></see> class. 
        /// Initialize all the Controls Defined on the XAML
        /// </summary>
        public WaveRadioButtonOptionSet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by the control framework to allow the control to perform initialization steps. 
        /// Enumdata item is retrieved based on the Definiton Name and the stringlistchild collection of stringlistobject
        /// is compared with enumItemDefinition and based on Enumdata.GetItemValue item value is retrieved.
        /// IS ITEM DEFAULT pass Radiobutton Definition as true or false.
        /// The command responsible to read enum from fda is responded with proper data
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs first, so DataItem, Definition and Device can be
            // checked here.
            base.Initialize();
            if (DataItem == null || Definition == null || Device == null)
            {
                Logger.Error("WaveRadioButtonOptionSet:: Initialize : Failed to initialize. DataItem or Definition or Device is Null");
                return;
            }
            // Value changes of the data item start the background and status updates, which is
            // also the first point where the button handlers are attached.
            DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItemPropertyChanged);
            // The initial read is skipped when the data item has no definition or value yet; the
            // PropertyChanged subscription above stays in place either way.
            if (Definition == null || DataItem.Definition == null || DataItem.Value == null)
            {
                _Log.Error("WaveRadioButtonOptionSet:: Initialize : Definition is null");
                return;
            }
            if (!string.IsNullOrEmpty(Definition.Name))
            {
                // The read asks only for this control's own variable, keyed by the definition
                // name, and the same name later picks the result out of ResultCollection.
                SOLRELIO.Data.ItemCollection itemCollection = new SOLRELIO.Data.ItemCollection { new Item(Definition.Name) };

                if (Definition == null)
                {
                    _Log.Error("WaveRadioButtonOptionSet:: Initialize : Failed to initialize. DataItem or Definition or Device is Null");

                    return;
                }

                // The read runs at monitor priority in the device's current operation mode;
                // everything below runs later, in the response delegate, so the IsDefault flags
                // are not yet set when Initialize returns.
                Device.ReadAsync(new SOLRELIO.Common.OperationContext {Priority = Priorities.Monitor, OperationMode = Device.OperationMode}, itemCollection,
                                  delegate(ReadResponse readResponse)
                                  {
                                      if (readResponse != null && readResponse.ResultCollection != null)
                                      {
                                          // -1 is only a placeholder; every path that fails to
                                          // parse returns before the comparison uses it.
                                          short rcValue = -1;

                                          // The state is checked again inside the callback because
                                          // the response can arrive after the definition or data
                                          // item has changed.
                                          if (Definition == null || Definition.Name == null || DataItem.Value == null || DataItem.Definition.Value == null)
                                          {
                                              _Log.Error("WaveRadioButtonOptionSet:: Initialize : Definition or Name or Value is null");
                                              return;
                                          }
                                          if (readResponse.ResultCollection[Definition.Name].Value == null)
                                          {
                                              Logger.Error("WaveRadioButtonOptionSet:: Initialize :Data Item value is Null");
                                              return;
                                          }
                                          // The value is parsed as a 16-bit integer, so for
                                          // example "3" gives 3, while "70000" or "On" fails, is
                                          // logged, and leaves every IsDefault flag as it was.
                                          if (!Int16.TryParse(readResponse.ResultCollection[Definition.Name].Value.ToString(), out rcValue))
                                          {
                                              _Log.Error(string.Format("WaveRadioButtonOptionSet :: Initialize : Failed to initialize. Value {0} is not able to convert to integer type",readResponse.ResultCollection[Definition.Name].Value));
                                              return;
                                          }

                                          // The enumeration is fetched here, when the response
                                          // arrives, rather than when the read starts.
                                          EnumdataItem = GetEnumDataItem();
                                          if(EnumdataItem != null)
                                          {
                                              // Each enumeration item is matched to a radio button
                                              // definition of the same name; items with no such
                                              // child definition are skipped.
                                              foreach (IConfigurationElement ipmEnumItemDefintion in EnumdataItem.Children)
                                              {
                                                  // A direct cast is used, so a child that is not an
                                                  // EnumItemDefinition throws instead of reaching the
                                                  // null check.
                                                  EnumItemDefinition definition = (EnumItemDefinition)ipmEnumItemDefintion;
                                                  if(definition == null)
                                                  {
                                                      _Log.Error(string.Format("WaveRadioButtonOptionSet :: Initialize : Failed to get element from EnumDataItem {0} Childrens. EnumItem Definition is Null", EnumdataItem.Name));
                                                      continue;
                                                  }
                                                  // The button definition is found by the enumeration
                                                  // item's name, so the name passed to GetItemValue
                                                  // below is that item's name as well.
                                                  RadioButtonDefinition radiobuttonDefintion = Definition.GetElement(definition.Name) as RadioButtonDefinition;
                                                  if (radiobuttonDefintion != null)
                                                  {
                                                      int enumvalue = EnumdataItem.GetItemValue(radiobuttonDefintion.Name);
                                                      // Exactly the button whose item value equals the
                                                      // device value becomes the default: with item values
                                                      // 1, 2 and 3 and a device value of 2, only the
                                                      // second gets IsDefault true and the others are set
                                                      // to false.
                                                      if (rcValue == enumvalue)
                                                      {
                                                          radiobuttonDefintion.IsDefault = true;
                                                      }
                                                      else
                                                      {
                                                          radiobuttonDefintion.IsDefault = false;
                                                      }
                                                  }
                                              }
                                          }

                                      }
                                  });
            }

        }

        /// <summary>
        /// Gets the enumeration definition of the variable bound to this control.
        /// </summary>
        /// <returns>Returns enumDataItem</returns>
        private EnumerationDefinition GetEnumDataItem()
        {
            // Follows the chain from the controller's device configuration to the variable
            // definition of this control's name, then to the enumeration that variable names; a
            // missing link anywhere returns null.
            if (Controller != null && Controller.Device != null && Controller.Device.FDADeviceConfiguration != null && Definition != null)
            {
                VariableDefinition variableDefinition = Controller.Device.GetVariableDefinition(Definition.Name);
                if (variableDefinition != null)
                {
                    // The variable's Enum property holds the name under which the enumeration is
                    // looked up in the device configuration.
                    EnumerationDefinition enumDataItem = Controller.Device.FDADeviceConfiguration.GetEnumeration(variableDefinition.Enum);
                    if (enumDataItem != null)
                    {
                        return enumDataItem;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Closes the data control
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Handlers are removed from the child buttons before the enumeration is disposed, because
        /// the loop needs the enumeration's children to find those buttons.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (DataItem != null)
                {
                    // A new delegate of the same method and target compares equal, so this removes
                    // the handler added in Initialize.
                    DataItem.PropertyChanged -= new PropertyChangedEventHandler(DataItemPropertyChanged);
                }
                if(EnumdataItem != null && Controller != null)
                {
                    // Each enumeration item name is used to look up the matching child control,
                    // repeating the lookup used when the handlers were attached.
                    foreach (IConfigurationElement ipmEnumItemDefintion in EnumdataItem.Children)
                    {
                        EnumItemDefinition enumDefinition = (EnumItemDefinition)ipmEnumItemDefintion;

                        IControl control = Controller.GetControl(enumDefinition.Name);
                        if (control != null)
                        {
                            RadioButton radioButton = control as RadioButton;
                            if (radioButton != null)
                            {
                                radioButton.radiobutton.Checked -= new RoutedEventHandler(RadioButtonChecked);
                                radioButton.radiobutton.Unchecked -= new RoutedEventHandler(RadioButtonUnchecked);
                                radioButton.image.MouseUp -= new MouseButtonEventHandler(ImageMouseUp);
                            }
                            radioButton = null;
                        }
                        control = null;
                    }
                }
                
                // The enumeration is disposed and the field cleared, so a handler running later
                // finds null here unless GetEnumDataItem fetches it again.
                if (EnumdataItem != null)
                {
                    EnumdataItem.Dispose();
                    EnumdataItem = null;
                }
            }
            // Base disposal runs last, after the handlers that depend on this control's state are
            // removed.
            base.Dispose(disposable);
        }

        /// <summary>
        /// Called when a property of the dataitem changes. When the DataItem's Value has changed, 
        /// check whether the UI needs to be updated and updates the background of the radiobuttons.
        /// </summary>
        /// <param name="sender">Data item that has notified the property change</param>
        /// <param name="e">Property change event data</param>
        protected override void DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value trigger an update; other properties of the data item, such as
            // Status or IsHot, are ignored.
            if (e.PropertyName == "Value")
            {
                UpdateBackGroudandStatusonValueChanged();
            }
        }

        /// <summary>
        /// Mouses up on image.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void ImageMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click on a button's image triggers the same update as a change of the device
            // value.
            UpdateBackGroudandStatusonValueChanged();
        }

        /// <summary>
        /// Updates the background and status on value changed.
        /// </summary>
        private void UpdateBackGroudandStatusonValueChanged()
        {
            // The enumeration is fetched again on every call, replacing whatever the field held
            // before.
            EnumdataItem = GetEnumDataItem();
            if(EnumdataItem != null && Controller != null)
            {
                foreach (IConfigurationElement ipmEnumItemDefintion in EnumdataItem.Children)
                {
                    EnumItemDefinition enumDefinition = (EnumItemDefinition)ipmEnumItemDefintion;

                    IControl control = Controller.GetControl(enumDefinition.Name);
                    if (control != null)
                    {
                        RadioButton radioButton = control as RadioButton;
                        if (radioButton != null)
                        {
                            // Removing each handler before adding it keeps exactly one
                            // subscription per button, however often this method runs; removing a
                            // handler that is not attached has no effect.
                            radioButton.radiobutton.Checked -= new RoutedEventHandler(RadioButtonChecked);
                            radioButton.radiobutton.Unchecked -= new RoutedEventHandler(RadioButtonUnchecked);
                            radioButton.image.MouseUp -= new MouseButtonEventHandler(ImageMouseUp);

                            radioButton.radiobutton.Checked += new RoutedEventHandler(RadioButtonChecked);
                            radioButton.radiobutton.Unchecked += new RoutedEventHandler(RadioButtonUnchecked);
                            radioButton.image.MouseUp += new MouseButtonEventHandler(ImageMouseUp);

                            // Each button's item value comes from its definition name, which is
                            // also the name of the enumeration item that found this control.
                            int enumValue = EnumdataItem.GetItemValue(radioButton.Definition.Name);
                            int value = -1;
                            // With no device value yet, handlers are still attached but no
                            // background or status changes.
                            if (DataItem.DeviceValue != null)
                            {
                                // A parse failure returns from the whole method, so buttons later
                                // in the loop keep their handlers and background as they were.
                                if (!Int32.TryParse(DataItem.DeviceValue.ToString(), out value))
                                {
                                    _Log.Error(string.Format("WaveRadioButtonOptionSet :: UpdateBackGroudandStatusonValueChanged : Failed to update background status. Value {0} is not able to convert to integer type", DataItem.DeviceValue));
                                    return;
                                }
                                // Only a checked button whose item value equals the device value
                                // is confirmed: with a device value of 1, the checked button for
                                // item value 1 has its background cleared and the status becomes
                                // Complete.
                                if (value == enumValue && radioButton.IsChecked())
                                {
                                    radioButton.SetBackgroundempty();
                                    DataItem.Status = IOStatus.Complete;
                                }
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Unchecked event of the Radiobutton control. Clears the checked state of the radio button
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event data</param>
        private void RadioButtonUnchecked(object sender, RoutedEventArgs e)
        {
            // The event's sender is cast to this assembly's RadioButton type, and its Name is used
            // to find the registered control.
            RadioButton radiobutton = sender as RadioButton;
            if (radiobutton != null)
            {
                IControl control = Controller.GetControl(radiobutton.Name);

                if (control != null)
                {
                    RadioButton radiobuttonset = control as RadioButton;
                    if (radiobuttonset != null)
                    {
                        // Clears the checked state of the button found by name and marks the
                        // item's I/O as complete.
                        radiobuttonset.RadioButtonChecked(false);
                        DataItem.Status = IOStatus.Complete;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Checked event of the Radiobutton control. Stores the value in daraitem
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event data</param>
        private void RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            RadioButton checkRadioButton = sender as RadioButton;
            // The whole handler is skipped when the sender is not a RadioButton or the option set
            // has no definition.
            if (checkRadioButton == null || Definition == null) 
            {
                Logger.Error("WaveRadioButtonOptionSet :: RadioButtonChecked: Radiobutton_Checked event failed. RadioButton or Defintiion is Null");
                return;
            }
            IControl control = Controller.GetControl(checkRadioButton.Name);
            if (control != null)
            {
                RadioButton radioButton = control as RadioButton;
                // The enumeration is fetched again because Dispose or an earlier call may have
                // replaced or cleared the field.
                EnumdataItem = GetEnumDataItem();
                if (EnumdataItem == null || radioButton == null)
                {
                    Logger.Error("WaveRadioButtonOptionSet :: RadioButtonChecked: Failed to get EnumDataItem. EnumDataItem or RadioButton is Null");
                    return;
                }
                int enumvalue = -1;
                // The button's definition name gives the item value that checking this button
                // selects.
                enumvalue = EnumdataItem.GetItemValue(radioButton.Definition.Name);
                int dataValue = -1;
                // The current device value is compared as an integer with the selected item value.
                if (!Int32.TryParse(DataItem.DeviceValue.ToString(), out dataValue))
                {
                    _Log.Error(string.Format("WaveRadioButtonOptionSet :: RadioButtonChecked : Radiobutton_Checked event failed. Value {0} is not able to convert to integer type", DataItem.DeviceValue));
                    return;
                }
                // A different value means the user picked a new option, so a write or a pending
                // edit follows; an equal value means the device already holds this option.
                if (dataValue != enumvalue)
                {
                    // AutoWrite on either the button or the whole option set sends the value
                    // straight away; without it the value is kept as a pending user value.
                    if ((radioButton.Definition.AutoWrite) || (Definition.AutoWrite))
                    {
                        ItemValueCollection collection = new ItemValueCollection();
                        // The write is keyed by the option set's variable name and carries the
                        // selected item's value, for example 2 when the second option is checked.
                        collection.Add(new ItemValue(Definition.Name, enumvalue));
                        if (Controller != null)
                        {
                            Controller.WriteAsync(new SOLRELIO.Common.OperationContext(), collection, delegate(WriteResponse writeResponse)
                             {
                                 if(writeResponse != null)
                                 {
                                     StatusCode.IsGood(writeResponse.Status);
                                 }
                             });
                        }
                    }
                    else
                    {
                        // Stores the choice without writing it and marks the item hot, so it
                        // counts as edited but not yet sent.
                        DataItem.SetUserValue(enumvalue);
                        DataItem.IsHot = true;
                        radioButton.SetDataItemChecked(true);
                    }
                    // In both branches the status stays InProgress until a later value update
                    // finds the device value equal to a checked button's value and sets it to
                    // Complete.
                    DataItem.Status = IOStatus.InProgress;
                }
                else
                {
                    // The device already holds this value, so the user value is aligned with it
                    // and the hot flags of both the button's data item and the set's data item are
                    // cleared.
                    DataItem.SetUserValue(enumvalue);
                    radioButton.SetBackgroundempty();
                    radioButton.DataItem.IsHot = false;
                    DataItem.IsHot = false;
                    DataItem.Status = IOStatus.Complete;
                }
            }
        }
    }
}
