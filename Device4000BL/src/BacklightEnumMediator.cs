/*
 * Keeps the widget's three-choice Backlight enum in step with two device values, Backlightmode and
 * BacklightTimeout. When the widget activates, both device values are read at high priority and
 * folded into the enum. After the widget writes items, the enum's current value is split back into
 * the two device values and written. Write and read results are only logged. The enum is set only
 * when the read succeeds and both values parse as integers.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;

namespace Device4000BL
{
    /// <summary>
    /// Mediator for Backlight Enum values .
    /// </summary>
    public class BacklightEnumMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the BacklightEnumMediator class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="logger">The logger.</param>
        public BacklightEnumMediator(string name, IWidgetController configuration, ILogger logger)
            : base(name, configuration, logger)
        {
        }
        #endregion
        #region WidgetMediatorBase Methods


        /// <summary>
        /// Implementation of the AfterWriteItems abstract method.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventArgs">Contains result items arguments.</param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // Each guard logs and returns without writing, so a missing device, event data or
            // controller leaves the device settings as they were.
            if (_Device == null)
            {
                _Log.Error("BacklightEnumMediator :: AfterWriteItems : _Device is Null.", LogType.FILE);
                return;
            }

            // The result collection is only checked for null and its entries are not examined, so
            // the split write follows any write the widget reports.
            if (eventArgs == null || eventArgs.ItemResultCollection == null)
            {
                _Log.Error("BacklightEnumMediator :: AfterWriteItems : eventArgs or ItemResultCollection is null", LogType.FILE);
                return;
            }

            if (_WidgetController == null)
            {
                _Log.Error("BacklightEnumMediator :: AfterWriteItems : _WidgetController is Null.", LogType.FILE);
                return;
            }

            // The as cast yields null when the item is not an EnumDataItem, and this guard treats
            // that like a missing item.
            EnumDataItem backlightEnumValue = _WidgetController.GetItem("Backlight") as EnumDataItem;
            if (backlightEnumValue == null || backlightEnumValue.Value == null)
            {
                _Log.Error("BacklightEnumMediator :: AfterWriteItems : Backlight is Null.", LogType.FILE);
                return;
            }

            int backlstValue = -1;
            // The enum value is parsed from its string form, so a boxed 2 and the string "2" both
            // give 2.
            if (!int.TryParse(backlightEnumValue.Value.ToString(), out backlstValue))
            {
                _Log.Error("BacklightEnumMediator :: UserValueChanged : backlgtValue value conversion is failed", LogType.FILE);
                return;
            }
            int backlightModeValue = -1;
            int backlightTimeout = -1;

            // Mapping: 0 gives mode 1 with timeout 0, 1 gives mode 1 with timeout 1, and 2 gives
            // mode 0 with timeout 0. OnWidgetActivate reverses this mapping.
            switch (backlstValue)
            {
                case 0:
                    backlightModeValue = 1;
                    backlightTimeout = 0;
                    break;
                case 1:
                    backlightModeValue = 1;
                    backlightTimeout = 1;
                    break;
                case 2:
                    backlightModeValue = 0;
                    backlightTimeout = 0;
                    break;
              
            }
            
            // Both values go into one collection and are sent in a single write request.
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("Backlightmode", backlightModeValue));
            itemValueCollection.Add(new ItemValue("BacklightTimeout", backlightTimeout));
            _Device.WriteAsync(new OperationContext(), itemValueCollection, delegate(WriteResponse writeResponse)
            {
                // The callback only logs, so a failed write neither changes the enum nor retries.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Info("BacklightEnumMediator :: AfterWriteItems : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FILE);
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("BacklightEnumMediator :: AfterWriteItems : writeResponse is Failed , Response code : {0}", writeResponse.Status.Code), LogType.FILE);
                    return;
                }
            });
        }

        /// <summary>
        /// Implementation of the OnWidgetActivate abstract method.
        /// </summary>
        public override void OnWidgetActivate()
        {
            if (_Device == null)
            {
                _Log.Error("BacklightEnumMediator :: OnWidgetActivate : _Device is Null.", LogType.FILE);
                return;
            }

            // Both device values are requested in one read, since the enum depends on the pair.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("Backlightmode"));
            items.Add(new Item("BacklightTimeout"));
            _Device.ReadAsync(new OperationContext() { Priority = SOLRELIO.Core.Priorities.HIGH }, items, delegate(ReadResponse readResponse)
               {
                   if (readResponse == null || readResponse.ResultCollection == null)
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate : readResponse or readResponse.ResultCollection is Null.", LogType.FILE);
                       return;
                   }
                   // A value that is present but null stops the update. These checks do not stop a
                   // response that lacks the name altogether.
                   if (readResponse.ResultCollection.Contains("Backlightmode") && readResponse.ResultCollection["Backlightmode"].Value == null)
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.FILE);
                       return;
                   }
                   if (readResponse.ResultCollection.Contains("BacklightTimeout") && readResponse.ResultCollection["BacklightTimeout"].Value == null)
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.FILE);
                       return;
                   }
                   // The status is checked only after the value checks, so a failed read with null
                   // values logs the null message instead.
                   if (StatusCode.IsError(readResponse.Status))
                   {
                       _Log.Error(string.Format("BacklightEnumMediator :: OnWidgetActivate : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FILE);
                       return;
                   }
                   int valueModeType = 0;
                   // Both values are parsed from their string forms, as in AfterWriteItems.
                   if (!int.TryParse(readResponse.ResultCollection["Backlightmode"].Value.ToString(), out valueModeType))
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate :Failed to TryParse the object Backlightmode", LogType.FILE);
                       return;
                   }
                   int timeoutType = 0;
                   if (!int.TryParse(readResponse.ResultCollection["BacklightTimeout"].Value.ToString(), out timeoutType))
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate :Failed to TryParse the object BacklightTimeout", LogType.FILE);
                       return;
                   }
                   // The controller is checked inside the callback, so this guard runs only after
                   // the read has completed.
                   if (_WidgetController == null)
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate : _WidgetController is Null.", LogType.FILE);
                       return;
                   }
                   EnumDataItem backlightEnumValue = _WidgetController.GetItem("Backlight") as EnumDataItem;
                   if (backlightEnumValue == null)
                   {
                       _Log.Error("BacklightEnumMediator :: OnWidgetActivate : Backlight value is null", LogType.FILE);
                       return;
                   }
                   // Timeout 1 takes precedence over mode: mode 0 with timeout 1 still gives enum
                   // 1, mode 1 with timeout 0 gives 0, and any other pair gives 2. Each of the
                   // three pairs that AfterWriteItems writes therefore maps back to the enum value
                   // it came from.
                   if (timeoutType == 1)
                   {
                       backlightEnumValue.SetValue(1);
                   }
                   else if (valueModeType == 1)
                   {
                       backlightEnumValue.SetValue(0);
                   }
                   else
                   {
                       backlightEnumValue.SetValue(2);
                   }
               });
        }
        #endregion

        #region IWidgetMediator Members

        /// <summary>
        /// Gets the nameof the widget mediator.
        /// </summary>
        /// <value>The name will be returned.</value>
        string IWidgetMediator.Name
        {
            // Exposes the inherited Name through the interface.
            get { return Name; }
        }

        #endregion

        #region IDisposable Member

        /// <summary>
        /// Releases all managed and/or unmanaged resources
        /// used by the BacklightEnumMediator class.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Calls the inherited Dispose. An explicit interface implementation cannot be called
            // by its simple name, so this call does not recurse.
            Dispose();
        }

        #endregion
    }
}
