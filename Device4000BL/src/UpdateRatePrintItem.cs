/*
 * Fills one print item from a group of six update-period variables read in a single low-priority
 * asynchronous request. The response entry whose name equals this item's _Name is parsed, divided
 * by 32000 and stored as the printed value. If the unit variable has a fixed-unit definition, its
 * label becomes the unit. The response status is then stored and passed to the callback, and a
 * response missing any of the six values reports StatusCode.Bad instead.
 */
namespace Device4000BL
{
    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using DPI.DTM;
    using SOLRELIO.Util;

    /// <summary>
    /// Provides methods and properties to read the update rates and display the update rates in 
    /// HART update period
    /// </summary>
    public class UpdateRatePrintItem : PrintItem
    {
        #region Constructor

        /// <summary>
        /// Passes everything to PrintItem; there is no setup of its own.
        /// </summary>
        public UpdateRatePrintItem(string name, DeviceDTMBase dtm, ILogger logger) : base(name, dtm, logger) 
        { 

        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reads the configured item into Print Item
        /// </summary>
        /// <param name="callback"> Callback that is called at the end of execution </param>
        public override void Read(PrintItemReadDelegate callback)
        {
            // All six periods are requested, even though only one is printed, because the presence
            // check below needs all six.
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("UpdatePeriod_1"));
            itemsToRead.Add(new Item("MaxUpdatePeriod_1"));
            itemsToRead.Add(new Item("UpdatePeriod_2"));
            itemsToRead.Add(new Item("MaxUpdatePeriod_2"));
            itemsToRead.Add(new Item("UpdatePeriod_3"));
            itemsToRead.Add(new Item("MaxUpdatePeriod_3"));
            _Dtm.ReadAsync(new OperationContext
            {
                Priority = Priorities.Low,
                OperationMode = OperationMode.UpdateDeviceValues
            }, itemsToRead, (ReadResponse readResponse) =>
                {
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("UpdateRatePrintItem :: Read :  readResponse or readResponse.ResultCollection is Null", LogType.Both);
                        // A missing response reports Bad without changing _Status.
                        callback(StatusCode.Bad);
                        return;
                    }
                    // All six entries must be present and non-null. One missing value fails the
                    // whole item, even when it is not the one this item prints.
                    if (readResponse.ResultCollection.Contains("UpdatePeriod_1") && readResponse.ResultCollection["UpdatePeriod_1"].Value != null &&
                    readResponse.ResultCollection.Contains("MaxUpdatePeriod_1") && readResponse.ResultCollection["MaxUpdatePeriod_1"].Value != null &&
                    readResponse.ResultCollection.Contains("UpdatePeriod_2") && readResponse.ResultCollection["UpdatePeriod_2"].Value != null &&
                    readResponse.ResultCollection.Contains("MaxUpdatePeriod_2") && readResponse.ResultCollection["MaxUpdatePeriod_2"].Value != null &&
                    readResponse.ResultCollection.Contains("UpdatePeriod_3") && readResponse.ResultCollection["UpdatePeriod_3"].Value != null &&
                    readResponse.ResultCollection.Contains("MaxUpdatePeriod_3") && readResponse.ResultCollection["MaxUpdatePeriod_3"].Value != null)
                    {
                        // Picks the branch whose entry name matches _Name. For example, a raw
                        // value of 16000 gives 16000 / 32000.0 = 0.5, so "0.5" is stored. A value
                        // that fails to parse, or a _Name matching none of the six, leaves the
                        // value unset while the response status is still reported.
                        if (readResponse.ResultCollection["UpdatePeriod_1"].Name == _Name)
                        {
                            // Scans the result entries for UpdatePeriod_1 and stops at the first
                            // match.
                            for (int i = 0; i < readResponse.ResultCollection.Count; i++)
                            {
                                if (readResponse.ResultCollection[i].Name == "UpdatePeriod_1")
                                {
                                    double value = 0;
                                    if (Double.TryParse(readResponse.ResultCollection[i].Value.ToString(), out value))
                                    {
                                        base.SetValue((value / 32000.0).ToString());
                                    }

                                    break;
                                }
                            }
                        }
                        else if (readResponse.ResultCollection["MaxUpdatePeriod_1"].Name == _Name)
                        {
                            for (int i = 0; i < readResponse.ResultCollection.Count; i++)
                            {
                                if (readResponse.ResultCollection[i].Name == "MaxUpdatePeriod_1")
                                {
                                    double value = 0;
                                    if (Double.TryParse(readResponse.ResultCollection[i].Value.ToString(), out value))
                                    {
                                        base.SetValue((value / 32000.0).ToString());
                                    }
                                    break;
                                }
                            }
                        }
                        else if (readResponse.ResultCollection["UpdatePeriod_2"].Name == _Name)
                        {
                            double value = 0;
                            if (Double.TryParse(readResponse.ResultCollection["UpdatePeriod_2"].Value.ToString(), out value))
                            {
                                base.SetValue((value / 32000.0).ToString());
                            }
                        }
                        else if (readResponse.ResultCollection["MaxUpdatePeriod_2"].Name == _Name)
                        {
                            double value = 0;
                            if (Double.TryParse(readResponse.ResultCollection["MaxUpdatePeriod_2"].Value.ToString(), out value))
                            {
                                base.SetValue((value / 32000.0).ToString());
                            }
                        }
                        else if (readResponse.ResultCollection["UpdatePeriod_3"].Name == _Name)
                        {
                            double value = 0;
                            if (Double.TryParse(readResponse.ResultCollection["UpdatePeriod_3"].Value.ToString(), out value))
                            {
                                base.SetValue((value / 32000.0).ToString());
                            }
                        }
                        else if (readResponse.ResultCollection["MaxUpdatePeriod_3"].Name == _Name)
                        {
                            double value = 0;
                            if (Double.TryParse(readResponse.ResultCollection["MaxUpdatePeriod_3"].Value.ToString(), out value))
                            {
                                base.SetValue((value / 32000.0).ToString());
                            }
                        }
                    }
                    else
                    {
                        // Reports Bad when any of the six values is absent, without setting a
                        // value, unit or _Status.
                        _Log.Error("OfflineUpdateRateMediator :: Read : eventArgs does not have max update rate and update rate items", LogType.Both);
                        callback(StatusCode.Bad);
                        return;
                    }

                    // Looks up the definition named by this item's Unit field. Only a
                    // FixedUnitVariableDefinition supplies the unit label; otherwise the unit is
                    // left as it was.
                    VariableDefinition vd = _Dtm.GetVariableDefinition(_VariableDefinition.Unit);
                    if (vd != null && vd is FixedUnitVariableDefinition)
                    {
                        base.SetUnit(vd.Label);
                    }

                    // The status is not checked earlier, so a response carrying an error status
                    // still reaches here and is stored and reported as is.
                    _Status = readResponse.Status;
                    callback(readResponse.Status);
                });
        }

        #endregion
    }
}
