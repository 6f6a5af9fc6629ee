/*
 * Converts the six update-period items between the device's raw tick count (1/32 ms per tick) and
 * seconds shown to the user. After a read, each listed item's device value is divided down to
 * seconds with three decimals and set on the widget, unless the item is marked hot. After a write,
 * each listed item's user value in seconds is multiplied back into ticks, and all of them go to
 * the device in one asynchronous write. Both hooks build the same fixed list of item names, so
 * adding a period item means editing both lists.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace Device4000BL
{
    /// <summary>
    /// Implements the TimeValueConverterMeditor.
    /// </summary>
    public class TimeValueConverterMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region  CONSTRUCTORS 

        /// <summary>
        /// Initializes a new instance of <see cref="TimeValueConverterMediator"/> class.
        /// </summary>
        /// <param name="name">Name of the Mediator.</param>
        /// <param name="configuration">The controller.</param>
        /// <param name="logger">Reference to the logger service.</param>
        public TimeValueConverterMediator(string name, IWidgetController configuration, ILogger logger)
            : base(name, configuration, logger)
        {
        }

        #endregion  CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Implementation of read hooks after
        /// </summary>
        /// <param name="source">Reference to the event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Without the widget controller nothing can be looked up or set, so the hook does
            // nothing.
            if (_WidgetController == null)
            {
                _Log.Error("TimeValueConverterMediator :: AfterReadItems : _WidgetController is null");
                return;
            }

            if ((eventArgs == null) || (eventArgs.Response == null))
            {
                _Log.Error("TimeValueConverterMediator :: AfterReadItems : eventArgs or eventArgs response is null");
                return;
            }

            string stringValue = string.Empty;
            List<string> ListOfwigets = new List<string>();
            ListOfwigets.Add("UpdatePeriod_1");
            ListOfwigets.Add("MaxUpdatePeriod_1");
            ListOfwigets.Add("UpdatePeriod_2");
            ListOfwigets.Add("MaxUpdatePeriod_2");
            ListOfwigets.Add("UpdatePeriod_3");
            ListOfwigets.Add("MaxUpdatePeriod_3");

            foreach (string name in ListOfwigets)
            {
                IDataItem updateRate = _WidgetController.GetItem(name);

                // Items with no current value are skipped silently. The Contains check also
                // requires the returned item's own name to be one of the listed names.
                if (updateRate != null && ListOfwigets.Contains(updateRate.Name) && updateRate.Value != null)
                {
                    double val = 0;

                    if (updateRate == null || updateRate.DeviceValue == null)
                    {
                        _Log.Error("TimeValueConverterMediator :: AfterReadItems : updateRate or DeviceValue is null");
                        continue;
                    }

                    // Parsing goes through ToString, so the device value may arrive as any type
                    // whose text is numeric. A failure skips only this item.
                    if (!double.TryParse(updateRate.DeviceValue.ToString(), out val))
                    {
                        _Log.Error("TimeValueConverterMediator :: AfterReadItems : Failed to convert user value of the Update Rate");
                        continue;
                    }

                    //Converting ticks (1 tick = 1/32 ms) to seconds
                    val = (val / 32)*1/1000;
                    // Worked example: 48000 ticks / 32 = 1500 ms, and / 1000 = 1.5 s. That value
                    // is rounded to three places and formatted as "1.500".
                    stringValue = string.Format("{0:0.000}", Math.Round(val,3));

                    // Hot items are not overwritten, so text the user is editing keeps its entry.
                    if ((_WidgetController != null) && (!updateRate.IsHot))
                    {
                        _WidgetController.SetValue(updateRate.Name, stringValue);
                    }
                }
            }
        }

        /// <summary>
        /// Performs any writes after writeItems operation.
        /// </summary>
        /// <param name="source">The object initiating the event.</param>
        /// <param name="eventArgs">Result of the write operation.</param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {            
            if ((_WidgetController == null) || (_WidgetController.Device == null))
            {
                _Log.Error("TimeValueConverterMediator :: AfterWriteItems : Controller or Controller.Device is null");
                return;
            }

            if ((eventArgs == null) || (eventArgs.ItemResultCollection == null))
            {
                _Log.Error("TimeValueConverterMediator :: AfterWriteItems : eventArgs or ItemResultCollection is null");
                return;
            }

            List<string> ListOfwigets = new List<string>();
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            ListOfwigets.Add("UpdatePeriod_1");
            ListOfwigets.Add("MaxUpdatePeriod_1");
            ListOfwigets.Add("UpdatePeriod_2");
            ListOfwigets.Add("MaxUpdatePeriod_2");
            ListOfwigets.Add("UpdatePeriod_3");
            ListOfwigets.Add("MaxUpdatePeriod_3");

            foreach (string name in ListOfwigets)
            {
                IDataItem updateRate = _WidgetController.GetItem(name);

                // Only items that carry a user value join the write. The others are left out of
                // the collection rather than written as zero.
                if (updateRate != null && ListOfwigets.Contains(updateRate.Name) && updateRate.UserValue != null)
                {
                    double val = 0;

                    if (updateRate == null || updateRate.UserValue == null)
                    {
                        _Log.Info("TimeValueConverterMediator :: AfterWriteItems : update0 or  update0.UserValue is Null.");
                        return;
                    }

                    // A parse failure returns from the whole hook, so nothing is written, not even
                    // the periods already converted.
                    if (!double.TryParse(updateRate.UserValue.ToString(), out val))
                    {
                        _Log.Error("TimeValueConverterMediator :: AfterWriteItems : Failed to convert user value of the Update Rate");
                        return;
                    }

                    // This is the inverse of the read conversion: 1.5 s * 1000 * 32 = 48000 ticks.
                    // The name from the list is used as the write key.
                    itemValueCollection.Add(new ItemValue(name, val *  1 * 1000 *  32));
                }
            }
            
            // The write goes through _Device, which is checked separately from the
            // _WidgetController.Device checked at the top.
            if (_Device == null)
            {
                _Log.Error("TimeValueConverterMediator :: AfterWriteItems : _Device is Null.");
                return;
            }

            // The collection can be empty if no item had a user value. The response handler only
            // logs a missing result and does nothing else.
            _Device.WriteAsync(new OperationContext(), itemValueCollection, (writeResponse) =>
            {
                if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                {
                    _Log.Info("TimeValueConverterMediator :: AfterWriteItems : writeResponse or  writeResponse.ResultCollection is Null.");
                    return;
                }
            });          
        }        

        #endregion METHODS

        #region IWidgetMediator

        /// <summary>
        /// Gets the name of this IWidgetMediator for identification.
        /// </summary>
        string IWidgetMediator.Name
        {
            // Both explicit interface members forward to the base class, so callers going through
            // IWidgetMediator or IDisposable get the base behaviour.
            get { return base.Name; }
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Disposes the mediator.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();   
        }
        #endregion IDisposable
    }
}
