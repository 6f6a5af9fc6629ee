/*
 * Reads six update-period values from the device in one asynchronous request and sets this print
 * item's value from the result whose name matches the item's own name, divided by 32000. The unit
 * label comes from the variable definition referenced by the item's unit, but only when that
 * definition is a fixed-unit one. The response status is stored in _Status and passed to the
 * caller's callback. When the response or its result set is missing, the stored status, value and
 * unit are left as they were.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using DPI.DTM;
using SOLRELIO.Util;
using DTM4000;
using System;
using System.Linq;
using System.Windows;

namespace Device4000BL
{
    /// <summary>
    /// Principal class to read variables for offline print
    /// </summary>
    public class OfflineUpdateRatePrintItem : PrintItem
    {
        #region Constructor & Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineUpdateRatePrintItem"/> class.
        /// </summary>
        public OfflineUpdateRatePrintItem(string name, DeviceDTMBase dtm, ILogger logger) :
            base(name, dtm, logger)
        {
        }

        /// <summary>
        /// Perform a device Read of all variables mapped to this
        /// print item.
        /// </summary>
        public override void Read(PrintItemReadDelegate callback)
        {
            //Read requested variables from device
            ItemCollection itemCollection = new ItemCollection();
            // The same six items are requested whatever this item's name is; the name only decides
            // which result becomes the value.
            itemCollection.Add(new SOLRELIO.Data.Item("UpdatePeriod_1"));
            itemCollection.Add(new SOLRELIO.Data.Item("MaxUpdatePeriod_1"));
            itemCollection.Add(new SOLRELIO.Data.Item("UpdatePeriod_2"));
            itemCollection.Add(new SOLRELIO.Data.Item("MaxUpdatePeriod_2"));
            itemCollection.Add(new SOLRELIO.Data.Item("UpdatePeriod_3"));
            itemCollection.Add(new SOLRELIO.Data.Item("MaxUpdatePeriod_3"));
            // Runs at normal priority; Read returns at once, and the callback is invoked from the
            // response handler.
            _Dtm.ReadAsync(new OperationContext()
            {
                Priority = Priorities.NORMAL
            }, itemCollection, (readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("OfflineUpdateRatePrintItem :: Read :  readResponse or readResponse.ResultCollection is Null", LogType.INTERNAL);
                    // With no response the previously stored _Status is reported instead.
                    callback(readResponse != null ? readResponse.Status : _Status);
                    return;
                }

                VariableDefinition variableDefinition;
                // All six results must exist and be non-null before any value is set; if one is
                // missing, no value is set, but the unit and status below are still updated.
                if (readResponse.ResultCollection.Contains("UpdatePeriod_1") && readResponse.ResultCollection["UpdatePeriod_1"].Value != null &&
                    readResponse.ResultCollection.Contains("MaxUpdatePeriod_1") && readResponse.ResultCollection["MaxUpdatePeriod_1"].Value != null &&
                    readResponse.ResultCollection.Contains("UpdatePeriod_2") && readResponse.ResultCollection["UpdatePeriod_2"].Value != null &&
                    readResponse.ResultCollection.Contains("MaxUpdatePeriod_2") && readResponse.ResultCollection["MaxUpdatePeriod_2"].Value != null &&
                    readResponse.ResultCollection.Contains("UpdatePeriod_3") && readResponse.ResultCollection["UpdatePeriod_3"].Value != null &&
                    readResponse.ResultCollection.Contains("MaxUpdatePeriod_3") && readResponse.ResultCollection["MaxUpdatePeriod_3"].Value != null)
                {
                    // Each block compares one result's Name with this item's name and skips it
                    // when they differ; a parse failure leaves the previous value in place.
                    if(readResponse.ResultCollection["UpdatePeriod_1"].Name == _Name)
                    {
                        double fileUpdateRate = 0;
                        if (Double.TryParse(readResponse.ResultCollection["UpdatePeriod_1"].Value.ToString(), out fileUpdateRate))
                        {
                            // The raw value is divided by 32000.0 and formatted with ToString; for
                            // example, a raw 64000 becomes "2" and 16000 becomes "0.5".
                            SetValue((fileUpdateRate / 32000.0).ToString());
                        }

                        
                    }

                    if (readResponse.ResultCollection["MaxUpdatePeriod_1"].Name == _Name)
                    {
                        double pressureMaxUpdatePeriod = 0;
                        if (Double.TryParse(readResponse.ResultCollection["MaxUpdatePeriod_1"].Value.ToString(), out pressureMaxUpdatePeriod))
                        {
                            SetValue((pressureMaxUpdatePeriod / 32000.0).ToString());
                        }
                    }

                    if (readResponse.ResultCollection["UpdatePeriod_2"].Name == _Name)
                    {
                        double filletUpdaterate = 0;
                        if (Double.TryParse(readResponse.ResultCollection["UpdatePeriod_2"].Value.ToString(), out filletUpdaterate))
                        {
                            SetValue((filletUpdaterate / 32000.0).ToString());
                        }

                    }

                    if (readResponse.ResultCollection["MaxUpdatePeriod_2"].Name == _Name)
                    {
                        double filletmaxupdaterate = 0;
                        if (Double.TryParse(readResponse.ResultCollection["MaxUpdatePeriod_2"].Value.ToString(),out filletmaxupdaterate))
                        {
                            SetValue((filletmaxupdaterate / 32000.0).ToString());
                        }
                    }

                    if (readResponse.ResultCollection["UpdatePeriod_3"].Name == _Name)
                    {
                        double aeupdaterate = 0;
                        if (Double.TryParse(readResponse.ResultCollection["UpdatePeriod_3"].Value.ToString(), out aeupdaterate))
                        {
                            SetValue((aeupdaterate / 32000.0).ToString());
                        }
                    }

                    if (readResponse.ResultCollection["MaxUpdatePeriod_3"].Name == _Name)
                    {
                        double aemaxupdaterate = 0;
                        if (Double.TryParse(readResponse.ResultCollection["MaxUpdatePeriod_3"].Value.ToString(), out aemaxupdaterate))
                        {
                            SetValue((aemaxupdaterate / 32000.0).ToString());
                        }
                    }
                }
                
                // Runs whether or not a value was set; definitions of other types leave the unit
                // unchanged.
                variableDefinition = _Dtm.GetVariableDefinition(_VariableDefinition.Unit);
                if (variableDefinition != null && variableDefinition is FixedUnitVariableDefinition)
                {
                    // copy the unit string out of the variable definition
                    SetUnit(variableDefinition.Label);
                }

                // copy the response.Status to our private status
                _Status = readResponse.Status;
                // The callback gets the same status that was just stored in _Status.
                callback(readResponse.Status);
            });
        }

        #endregion
    }
}
