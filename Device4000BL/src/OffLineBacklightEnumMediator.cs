/*
 * Maps one three-choice Backlight widget item onto two device variables, Backlightmode and
 * BacklightTimeout. After the widget's items are written, AfterWriteItems turns the Backlight
 * choice into that pair and writes both to the device. After a read, AfterReadItems reads the pair
 * back and sets Backlight from it. Both device calls use Driver priority and Synchronous operation
 * mode. On the write side, choice 0 gives mode 1 and timeout 0, choice 1 gives mode 1 and timeout
 * 1, and choice 2 gives mode 0 and timeout 0.
 */
using System;

using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device4000BL
{
    public class OffLineBacklightEnumMediator : WidgetMediatorBase, IWidgetMediator,IDisposable
    {
        public OffLineBacklightEnumMediator(string name, IWidgetController configuration, ILogger logger)
          : base(name, configuration, logger)
        {

        }

        /// <summary>
        /// Only the presence of eventArgs and its result collection is checked. The values written
        /// come from the widget's Backlight item, not from eventArgs.
        /// </summary>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            if (_Device == null)
            {
                _Log.Error("OffLineBacklightEnumMediator :: AfterWriteItems : _Device is Null.");
                return;
            }
            if (eventArgs == null || eventArgs.ItemResultCollection==null)
            {
                _Log.Error("OffLineBacklightEnumMediator :: AfterWriteItems : eventArgs or ItemResultCollection is null");
                return;
            }
            if (_WidgetController == null)
            {
                _Log.Error("OffLineBacklightEnumMediator :: AfterWriteItems : _WidgetController is Null.");
                return;
            }
            EnumDataItem backlgtValueDataItem = _WidgetController.GetItem("Backlight") as EnumDataItem;
            if (backlgtValueDataItem == null || backlgtValueDataItem.Value == null)
            {
                _Log.Error("OffLineBacklightEnumMediator :: AfterWriteItems : Backlight is Null.");
                return;
            }
            int currentValue = -1;
            // The item's value is parsed from its string form; a value that is not integer text
            // stops the method before anything is written.
            if (!Int32.TryParse(backlgtValueDataItem.Value.ToString(), out currentValue))
            {
                _Log.Error("OffLineBacklightEnumMediator :: UserValueChanged : backlgtValue value conversion is failed");
                return;
            }
            // Both variables default to -1, and a Backlight value outside 0 to 2 matches no case.
            // For example, a value of 5 writes -1 to both Backlightmode and BacklightTimeout.
            int backlightmodeValue = -1;
            int backlightTimeoutValue = -1;
            switch(currentValue)
            {
                 case 0: backlightmodeValue = 1;
                         backlightTimeoutValue = 0;
                            break;
                 case 1: backlightmodeValue = 1;
                         backlightTimeoutValue = 1;
                         
                            break;
                 case 2: backlightmodeValue = 0; 
                         backlightTimeoutValue = 0;
                             break;
         }
            // Both variables are sent in a single write request.
            ItemValueCollection itemValCol = new ItemValueCollection();
            itemValCol.Add(new ItemValue("Backlightmode", backlightmodeValue));
            itemValCol.Add(new ItemValue("BacklightTimeout", backlightTimeoutValue));

            _Device.WriteAsync(new SOLRELIO.Common.OperationContext
                {
                    Priority = SOLRELIO.Core.Priorities.Driver,
                    OperationMode = SOLRELIO.Common.OperationMode.Synchronous
                }, 
                itemValCol, writeResponse =>
                {
                    // A missing response is logged at Info level and a failed status at Error. In
                    // both cases the widget is not updated and nothing else is undone.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Info("OffLineBacklightEnumMediator :: AfterWriteItems : writeResponse or  writeResponse.ResultCollection is Null.");
                        return;
                    }
                    if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: AfterWriteItems : writeResponse is Failed , Response code : " + writeResponse.Status.Code);
                        return;
                    }

                });
            
        }

        /// <summary>
        /// source and eventArgs are not used. Each time this runs, it issues its own read of the
        /// two device variables and derives the Backlight choice from them.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            if (_Device == null)
            {
                _Log.Error("BacklightEnumMediator :: OnWidgetActivate : _Device is Null.");
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("Backlightmode"));
            itemCollection.Add(new Item("BacklightTimeout"));

            _Device.ReadAsync(new SOLRELIO.Common.OperationContext
                {
                    Priority = SOLRELIO.Core.Priorities.Driver,
                    OperationMode = SOLRELIO.Common.OperationMode.Synchronous
                }, itemCollection, readResponse =>
                {
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate : readResponse or readResponse.ResultCollection is Null.");
                        return;
                    }

                    // Only a variable that is present with a null value stops processing here. The
                    // parsing below indexes both names directly.
                    if (readResponse.ResultCollection.Contains("Backlightmode") && readResponse.ResultCollection["Backlightmode"].Value == null)
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.");
                        return;
                      }

                    if (readResponse.ResultCollection.Contains("BacklightTimeout") && readResponse.ResultCollection["BacklightTimeout"].Value == null)
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.");
                        return;
                    }
                    // The status is checked only after the value checks, so a null value is logged
                    // before a failed status would be.
                    if (SOLRELIO.Common.StatusCode.IsError(readResponse.Status))
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate : Read is Failed , Response code : " + readResponse.Status.Code);
                        return;
                    }
                    // Both values must parse as integers. If either fails, Backlight keeps its
                    // previous value.
                    int backlit = 0;
                    if (!Int32.TryParse((readResponse.ResultCollection["Backlightmode"].Value).ToString(), out backlit))
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate :Failed to TryParse the object Backlightmode");
                        return;
                    }
                    int backlightTimeout = 0;
                    if (!Int32.TryParse((readResponse.ResultCollection["BacklightTimeout"].Value).ToString(), out backlightTimeout))
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate :Failed to TryParse the object BacklightTimeout");
                        return;
                    }

                    if (_WidgetController == null)
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate : _WidgetController is Null.");
                        return;
                    }

                    EnumDataItem backlight = _WidgetController.GetItem("Backlight") as EnumDataItem;
                    if (backlight ==null)
                    {
                        _Log.Error("OffLineBacklightEnumMediator :: OnWidgetActivate : Backlight value is null");
                        return;
                    }
                    // The reverse mapping checks the timeout first. Timeout 1 gives choice 1
                    // whatever the mode; otherwise mode 1 gives 0 and any other mode gives 2. For
                    // example, mode 0 with timeout 1 gives 1, mode 1 with timeout 0 gives 0, and
                    // mode 0 with timeout 0 gives 2.
                    if (backlightTimeout == 1)
                    { 
                       backlight.SetValue(1); 
                    }
                    else
                    {
                        if (backlit == 1)
                        {
                            backlight.SetValue(0);
                        }
                        else
                        {
                            backlight.SetValue(2);
                        }
                    }


                });
            
        }
        /// <summary>
        /// The explicit interface members forward to the base class Name and Dispose.
        /// </summary>
        string IWidgetMediator.Name
        {
            get { return base.Name; }
        }

        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }

}
