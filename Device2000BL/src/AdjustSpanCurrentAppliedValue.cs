/*
 * Shows the current applied pressure on a wizard page and, when Next is pressed, either reads the
 * upper range set item or refreshes the shown pressure. Enter and one branch of OnNext do the same
 * work: a cached read of the pressure units and pressure value, a localized unit label, and the
 * applied-value text written into the ApplidPresureValue text block. OnNext picks its path from
 * the SetValue item's user value and the ReadNewValue item's checked state. The true path chains
 * two asynchronous reads before queuing the return abort page. Both action buttons are disabled at
 * the start of each handler, and only the read callbacks re-enable Done.
 */
using System;
using System.Linq;
using System.Text;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Device2000BL
{
    /// <summary>
    /// Wizard page driven by its three overrides. All device reads and control lookups go through
    /// Controller, and all page navigation goes through Wizard.
    /// </summary>
    class AdjustSpanCurrentAppliedValue : MethodPage
    {
        /// <summary>
        /// Only hands the logger to MethodPage; the handlers log through the inherited _Log.
        /// </summary>
        public AdjustSpanCurrentAppliedValue(ILogger logger) : base(logger)
        {

        }

        /// <summary>
        /// Queues one read and returns at once. The label text and the Done button are updated
        /// later, inside the read callback.
        /// </summary>
        public override void Enter()
        {
            // Done and NextDown start disabled, so the page can't be finished or advanced while
            // the pressure is still loading.
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.DoneDisabled);
            Wizard.SetActionButtonState(MethodPageButtonState.NextDownDisabled);
            // Without a Controller or Device nothing is read, and both buttons stay disabled.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : Controller is Null", LogType.FileAndServer);
                return;
            }

            // Read the Pressure Values
            ItemCollection readCollection = new ItemCollection();
            // Both items go in one request, so the units and the value come back in the same
            // response.
            readCollection.Add(new Item(Device2000Common.PRESSURE_UNITS));
            readCollection.Add(new Item(Device2000Common.PRESSURE_VALUE));

            // Cached mode with user-initiated priority. The lambda runs when the read completes,
            // after Enter has already returned.
            Controller.ReadAsync(new OperationContext() { OperationMode = OperationMode.Cached, Priority = Priorities.UserInitiated }, readCollection, (readResponse) =>
            {
                // The callback checks Controller and Device again because it runs after Enter has
                // returned.
                if ((Controller == null) || Controller.Device == null)
                {
                    _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : Controller is null." , LogType.FileAndServer);
                    return;
                }

                // On a missing response, Done is still re-enabled so the page can be left, and the
                // label keeps its previous text.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.FileAndServer);
                    Wizard.SetActionButtonState(MethodPageButtonState.DoneEnabled);
                    return;
                }
                // A read error status is handled the same way: it is logged, Done is re-enabled,
                // and the label is left as it was.
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("AdjustSpanCurrentAppliedValue :: Enter : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileAndServer);
                    Wizard.SetActionButtonState(MethodPageButtonState.DoneEnabled);
                    return;
                }
                // Get the pressure value
                ItemValueResult pressureValue = readResponse.ResultCollection.Where(r => r.Name.Equals(Device2000Common.PRESSURE_UNITS)).FirstOrDefault();
                // Returning here, or at any of the checks below, leaves Done disabled.
                if (pressureValue == null || pressureValue.Value == null)
                {
                    _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileAndServer);
                    return;
                }

                // Format the value
                double pressure;
                // The number is fetched with the collection indexer. The TryParse result is
                // ignored, so text that doesn't parse leaves pressure at 0 and "0" is formatted.
                // "12.5", for example, gives 12.5.
                double.TryParse(readResponse.ResultCollection[Device2000Common.PRESSURE_VALUE].Value.ToString(), out pressure);
                // Applies the shared display precision pattern. A pattern such as "{0:F2}" would
                // turn 12.5 into "12.50".
                object convertedPressure = String.Format(DisplayPrecisionFormatter.StringFormat, pressure);

                if (convertedPressure == null)
                {
                    _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : object  is Null.", LogType.FileAndServer);
                    return;
                }

                // Get the Localized string for the Units
                if (Controller.ResourceProvider == null)
                {
                    _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : ResourceProvider is null.", LogType.FileAndServer);
                    return;
                }
                if (Controller.Device.FDADeviceConfiguration == null)
                {
                    _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : FDADeviceConfiguration is null.", LogType.FileAndServer);
                    return;
                }
                string presssureUnit = string.Empty;
                // The raw units value is mapped to a label key through the device configuration,
                // and that key is then localized, so the unit text follows the UI language.
                presssureUnit = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(pressureValue.Name, pressureValue.Value.ToString()));

                // The localized template receives the formatted pressure as argument 0 and the
                // unit text as argument 1.
                string appliedValue = String.Format(Controller.ResourceProvider.GetString("current_applied_process_val_label"), convertedPressure, presssureUnit);
                // The as-cast yields null if the control is missing or of another type; the label
                // is then skipped, but Done is still enabled.
                StaticTextBlock descriptionLabel = Controller.GetControl(Device2000Common.ApplidPresureValue) as StaticTextBlock;
                if (descriptionLabel != null && !string.IsNullOrEmpty(appliedValue))
                {
                    descriptionLabel.SetLabelText(appliedValue);
                }
                // Only Done is restored; NextDown stays disabled on this page.
                Wizard.SetActionButtonState(MethodPageButtonState.DoneEnabled);

            });
        }


        /// <summary>
        /// Every path that leaves the page queues a page and then invokes callback. On the set path
        /// this happens only after two nested reads complete, and on the re-read path callback is
        /// never invoked.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Disabling both buttons first keeps a second Done or Next from starting while the
            // reads below are in flight.
            Wizard.SetActionButtonState(MethodPageButtonState.DoneDisabled);
            Wizard.SetActionButtonState(MethodPageButtonState.NextDownDisabled);
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("AdjustSpanCurrentAppliedValue :: OnNext : Controller is Null", LogType.FileAndServer);
                return;
            }

            // Check the selected Items
            DataItem selectedItem = Controller.GetItem(Device2000Common.SetValuewItemName) as DataItem;

            // With no choice available, the cancelled page is queued and the wizard proceeds at
            // once.
            if ((selectedItem == null) || (selectedItem.UserValue == null))
            {
                _Log.Error("AdjustSpanCurrentAppliedValue :: OnNext : selectedItem or  selectedItem.UserValue is Null.", LogType.FileAndServer);
                Wizard.AddMethodPage(Device2000Common.MethodCancelledPage);
                callback.Invoke();
                return;
            }

            bool readValue = false;
            // bool.TryParse accepts only "True" or "False" in any letter case. For example, "true"
            // gives true, while "1" fails; a failure clears all queued pages before the cancelled
            // page is added.
            if (!(bool.TryParse(selectedItem.UserValue.ToString(), out readValue)))
            {
                _Log.Error(string.Format("AdjustSpanCurrentAppliedValue :: OnNext : Failed to TryParse the object {0}.", selectedItem.UserValue), LogType.FileAndServer);
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage(Device2000Common.MethodCancelledPage);
                callback.Invoke();
                return;
            }
            // Write the new value 
            if (readValue)
            {
                ItemCollection itemCollection = new ItemCollection();
                // Reads the upper range set item. The rest of this path runs only if that read
                // succeeds.
                itemCollection.Add(new Item(Device2000Common.iSetPvUpperRangeValueIdentifier));
                Controller.ReadAsync(new OperationContext() { OperationMode = OperationMode.Cached, Priority = Priorities.UserInitiated }, itemCollection, (readResponse) =>
                {
                    if (Controller == null)
                    {
                        _Log.Error("AdjustSpanCurrentAppliedValue :: OnNext : Controller is null.", LogType.FileAndServer);
                        return;
                    }

                    // A missing response clears the queued pages and ends the method on the
                    // cancelled page.
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("AdjustSpanCurrentAppliedValue :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.FileAndServer);
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPage(Device2000Common.MethodCancelledPage);
                        callback.Invoke();
                        return;
                    }
                    // On an error status, queued pages are cleared, and
                    // LoadAbortOrErrorPageAfterReadFail is given this page and the loop error page
                    // as targets, along with the callback, so it drives the navigation from here.
                    if (StatusCode.IsError(readResponse.Status))
                    {
                        Wizard.RemoveAllPages();
                        _Log.Error(string.Format("AdjustSpanCurrentAppliedValue :: OnNext : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileAndServer);
                        Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, Device2000Common.AdjustCurrentAppliedProcessValPage, Device2000Common.ErroPageReLoopPage, callback);
                        return;
                    }
                    // Refresh update the values on Abort page
                    ItemCollection itemCollectionForAbortPage = new ItemCollection();
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.LoopCurrentModeIdentifier));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.iCaptionTransferFunction));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.PRESSURE_UNITS));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.PVURValueIdentifier));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.PVLRValueIdentifier));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.PVDampingValueIdentifier));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.WriteProtectIdentifier));
                    itemCollectionForAbortPage.Add(new Item(Device2000Common.DistributorValueIdentifier));

                    // Nested in the first callback, so it starts only after the upper range read
                    // has succeeded.
                    Controller.ReadAsync(new OperationContext() { OperationMode = OperationMode.Cached, Priority = Priorities.UserInitiated }, itemCollectionForAbortPage, (itemReadResponse) =>
                    {
                        if (Controller == null)
                        {
                            _Log.Error("AdjustSpanCurrentAppliedValue :: OnNext : Controller is null.", LogType.FileAndServer);
                            return;
                        }

                        if (itemReadResponse == null || itemReadResponse.ResultCollection == null)
                        {
                            _Log.Error("AdjustSpanCurrentAppliedValue :: OnNext : readResponse or  readResponse.ResultCollection is Null.", LogType.FileAndServer);
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPage(Device2000Common.MethodCancelledPage);
                            callback.Invoke();
                            return;
                        }
                        // Here the failure routes to the return abort page or the general error
                        // page instead of back to this page.
                        if (StatusCode.IsError(itemReadResponse.Status))
                        {
                            _Log.Error(string.Format("AdjustSpanCurrentAppliedValue :: Enter : Read is Failed , Response code : {0}", itemReadResponse.Status.Code), LogType.FileAndServer);
                            Wizard.LoadAbortOrErrorPageAfterReadFail(itemReadResponse, string.Empty, Device2000Common.ReturnToMantRvpAbortPage, Device2000Common.ErrorPage, callback);
                            return;
                        }
                        // Both reads succeeded: the return abort page is queued and the wizard
                        // moves on.
                        Wizard.AddMethodPage(Device2000Common.ReturnToMantRvpAbortPage);
                        callback.Invoke();
                        return;
                    });
                });
            }
            else
            {
                // SetValue was false: the ReadNewValue item's Checked state decides between
                // re-reading the pressure and leaving.
                DataItem ReadValueItem = Controller.GetItem(Device2000Common.iReadNewValueliteral) as DataItem;
                //Write Mode
                if (ReadValueItem.Checked)
                {
                    // The read radio button is cleared at once. Once the new pressure is shown,
                    // the selection is moved to SetValue.
                    IControl readValueIcontrol = Controller.GetControl(Device2000Common.iReadNewValueliteral);
                    if (readValueIcontrol != null)
                    {
                        (readValueIcontrol as RadioButton).SetDataItemChecked(false);
                    }

                    // Read the Pressure Values
                    ItemCollection readCollection1 = new ItemCollection();
                    readCollection1.Add(new Item(Device2000Common.PRESSURE_UNITS));
                    readCollection1.Add(new Item(Device2000Common.PRESSURE_VALUE));
                    // Same read and formatting as in Enter, except that a missing response cancels
                    // the method and an error status routes to the abort or error page, instead of
                    // re-enabling Done.
                    Controller.ReadAsync(new OperationContext() { OperationMode = OperationMode.Cached, Priority = Priorities.UserInitiated }, readCollection1,
                        (readResponse) =>
                        {
                            if ((Controller == null))
                            {
                                _Log.Error("AdjustZeroCurrentAppliedValue :: Enter : Controller is null.", LogType.FileAndServer);
                                return;
                            }

                            if (readResponse == null || readResponse.ResultCollection == null)
                            {
                                _Log.Error("AdjustZeroCurrentAppliedValue :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.FileAndServer);
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPage(Device2000Common.MethodCancelledPage);
                                callback.Invoke();
                                return;
                            }
                            if (StatusCode.IsError(readResponse.Status))
                            {
                                _Log.Error(string.Format("AdjustZeroCurrentAppliedValue :: Enter : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileAndServer);
                                Wizard.LoadAbortOrErrorPageAfterReadFail(readResponse, string.Empty, Device2000Common.ReturnToMantRvpAbortPage, Device2000Common.ErrorPage, callback);
                                return;
                            }
                            // Get the pressure value
                            ItemValueResult pressureValue = readResponse.ResultCollection.Where(r => r.Name.Equals(Device2000Common.PRESSURE_UNITS)).FirstOrDefault();
                            // Returning here or at the checks below leaves Done disabled and the
                            // callback uninvoked.
                            if (pressureValue == null || pressureValue.Value == null)
                            {
                                _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileAndServer);
                                return;
                            }

                            // Format the value
                            double pressure;
                            // As in Enter, an unparsable value displays as 0.
                            double.TryParse(readResponse.ResultCollection[Device2000Common.PRESSURE_VALUE].Value.ToString(), out pressure);
                            object convertedPressure = String.Format(DisplayPrecisionFormatter.StringFormat, pressure);

                            if (convertedPressure == null)
                            {
                                _Log.Error("AdjustSpanCurrentAppliedValue :: Enter : object  is Null.", LogType.FileAndServer);
                                return;
                            }

                            // Get the Localized string for the Units
                            if (Controller.ResourceProvider == null)
                            {
                                _Log.Error("AdjustZeroCurrentAppliedValue :: Enter : ResourceProvider is null.", LogType.FileAndServer);
                                return;
                            }
                            if (Controller.Device.FDADeviceConfiguration == null)
                            {
                                _Log.Error("AdjustZeroCurrentAppliedValue :: Enter : FDADeviceConfiguration is null.", LogType.FileAndServer);
                                return;
                            }
                            string presssureUnit = string.Empty;
                            presssureUnit = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(pressureValue.Name, pressureValue.Value.ToString()));

                            string appliedValue = String.Format(Controller.ResourceProvider.GetString("current_applied_process_val_label"), convertedPressure, presssureUnit);
                            StaticTextBlock descriptionLabel = Controller.GetControl(Device2000Common.ApplidPresureValue) as StaticTextBlock;
                            if (descriptionLabel != null && !string.IsNullOrEmpty(appliedValue))
                            {
                                descriptionLabel.SetLabelText(appliedValue);
                            }

                            // After the label update, the data item is unchecked and the SetValue
                            // radio button is checked, so SetValue becomes the selected option for
                            // the next press of Next.
                            ReadValueItem.Checked = false;
                            IControl setValueIcontrol = Controller.GetControl(Device2000Common.SetValuewItemName);
                            if (setValueIcontrol != null)
                            {
                                (setValueIcontrol as RadioButton).SetDataItemChecked(true);
                            }
                            // The callback is not invoked on this path, so no next page is
                            // requested and only Done is re-enabled.
                            Wizard.SetActionButtonState(MethodPageButtonState.DoneEnabled);
                        });
                }
                else
                {
                    // Neither option is set: the return abort page is queued directly.
                    Wizard.AddMethodPage(Device2000Common.ReturnToMantRvpAbortPage);
                    callback.Invoke();
                    return;
                }
            }
        }

        /// <summary>
        /// Cancel always queues the return abort page and proceeds, without any device read.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.AddMethodPage(Device2000Common.ReturnToMantRvpAbortPage);
            callback.Invoke();
        }
    }
}
