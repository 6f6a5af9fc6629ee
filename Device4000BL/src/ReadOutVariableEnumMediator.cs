/*
 * Sets up the ReadOut enumeration widget when it is activated, using an online read of TankLinType
 * and ReadOut. The device callback checks the response and parses both values as integers. It then
 * attaches ReadOutEnumNoLin when TankLinType is 0, or ReadOutEnum otherwise, to the widget's
 * ReadOut item and sets the item's value. Any failed check logs to file only and leaves the widget
 * as it was.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

using System;
using System.Windows;

namespace Device4000BL
{
    public class ReadOutVariableEnumMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ReadOutVariableEnumMediator(string name, IWidgetController configuration, ILogger logger)
                      : base(name, configuration, logger)
        {
        }
       
        /// <summary>
        /// Activation only starts the read; the widget is updated later from the callback, and if
        /// _Device is null nothing is requested.
        /// </summary>
        public override void OnWidgetActivate()
        {
            if (null == _Device)
            {
                _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : _Device is null", LogType.FileOnly);
                return;
            }
           
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("TankLinType"));
            itemsToRead.Add(new Item("ReadOut"));

            OperationContext context = new OperationContext();
            // Online mode, unlike the Offline mode OfflineReadOutVariableEnumMediator uses for the
            // same two items.
            context.OperationMode = OperationMode.Online;

            _Device.ReadAsync(context, itemsToRead, new DeviceReadCallback((ReadResponse readResponse) =>
            {

                if (null == readResponse || null == readResponse.ResultCollection)
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }


                // Rejects only an entry that is present with a null Value; an absent entry passes
                // this test.
                if (readResponse.ResultCollection.Contains("TankLinType") && null == readResponse.ResultCollection["TankLinType"].Value)
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }

                if (readResponse.ResultCollection.Contains("ReadOut") && null == readResponse.ResultCollection["ReadOut"].Value)
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // Status is checked after the value checks, so any error status ends the callback
                // even when both values are present.
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("ReadOutVariableEnumMediator :: OnWidgetActivate : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                    return;
                }

                int readOutValue = 0;

                // A ReadOut value whose text is "7" parses to 7; non-integer text ends the
                // callback before the widget is touched.
                if (!int.TryParse(readResponse.ResultCollection["ReadOut"].Value.ToString(), out readOutValue))
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : TankLinType value conversion is failed", LogType.FileOnly);
                    return;
                }

                int tankLinTypeValue = 0;

                if (!int.TryParse(readResponse.ResultCollection["TankLinType"].Value.ToString(), out tankLinTypeValue))
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : TankLinType value conversion is failed", LogType.FileOnly);
                    return;
                }

                if (null == _WidgetController)
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : _WidgetController is Null.", LogType.FileOnly);
                    return;
                }

                // The as cast yields null unless the widget's ReadOut item is an EnumDataItem, and
                // that case ends the callback.
                EnumDataItem readDataItem = _WidgetController.GetItem("ReadOut") as EnumDataItem;
                if (null == readDataItem)
                {
                    _Log.Error("ReadOutVariableEnumMediator :: OnWidgetActivate : ReadOut is null", LogType.FileOnly);

                    return;
                }

                // Runs synchronously through Dispatcher.CurrentDispatcher. TankLinType 0 picks
                // ReadOutEnumNoLin and a value such as 1 picks ReadOutEnum; in both cases the
                // entries are replaced before SetValue.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    if (0 == tankLinTypeValue)
                    {
                        EnumerationDefinition enumDef = _Device.FDADeviceConfiguration.GetEnumeration("ReadOutEnumNoLin");
                        // A missing enumeration definition leaves the item unchanged and writes no
                        // log entry.
                        if (null != readDataItem && null != enumDef)
                        {
                            readDataItem.RemoveAllEnumItems();
                            readDataItem.AttachEnumeration(enumDef);
                            readDataItem.SetValue(readOutValue);

                        }
                    }
                    else 
                    {
                        EnumerationDefinition enumDef = _Device.FDADeviceConfiguration.GetEnumeration("ReadOutEnum");
                        if (null != readDataItem && null != enumDef)
                        {
                            readDataItem.RemoveAllEnumItems();
                            readDataItem.AttachEnumeration(enumDef);
                            readDataItem.SetValue(readOutValue);

                        }
                    }
                }));

            }));
        }

        #region Members

        string IWidgetMediator.Name
        {
            get
            {
                return base.Name;
            }
        }

        #endregion

        /// <summary>
        /// Explicit Dispose forwards to the base; nothing else is held here.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }
}
