/*
 * Shows the input layout that matches the transfer function held in the stored offline data rather
 * than on a live device. Widget activation and the end of a write each queue one asynchronous read
 * of "TransferFunction" with OperationMode.Cache at medium priority. The read callback checks the
 * controller, the response, the value and the status, and parses the value as an integer. It then
 * makes exactly one of the normal, cylinder, cone and sphere layouts visible. Nothing is stored
 * between calls, and a callback that fails any check leaves the current visibility as it is.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;

namespace Device2000BL
{
    /// <summary>
    /// This Mediator Class is Activated when the Widget is Selected in the TreeView and Offline Database is Opened.
    /// This Mediator works on Offline Data.
    /// </summary>
    internal class OfflineTransferFunctionMediator : WidgetMediatorBase, SOLRELIO.UI.IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="configuration"></param>
        /// <param name="logger"></param>
        public OfflineTransferFunctionMediator(string name, SOLRELIO.UI.IWidgetController configuration, SOLRELIO.Util.ILogger logger)
            : base(name, configuration, logger)
        {

        }

        /// <summary>
        /// This method is called once a write operation completes. this method refreshes all the displayed values
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // An offline session without a device object skips the refresh, leaving the visible
            // layout as it was.
            if (null == _Device)
            {
                _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : _Device is null", LogType.Local);
                return;

            }

            // Only the presence of results is checked; which items the write changed is never
            // examined, so every completed write leads to a re-read of the transfer function.
            if (null == eventArgs || null == eventArgs.ItemResultCollection)
            {
                _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : eventArgs or ItemResultCollection is null", LogType.Local);
                return;

            }

            // A single-item collection, so the cached read returns only the value that decides the
            // layout.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("TransferFunction"));
            // Cache mode is what separates this read from a Demand-mode read; the call returns
            // immediately and the callback below does the rest.
            _Device.ReadAsync(new OperationContext { Priority = Priorities.Medium, OperationMode = OperationMode.Cache }, itemCollection,
                readResponse =>
                {
                    // The controller is needed only once the response arrives, so it is checked
                    // inside the callback.
                    if (null == _WidgetController)
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : _WidgetController is null", LogType.Local);
                        return;
                    }

                    // A missing response or result set ends the callback with no visibility
                    // change.
                    if (null == readResponse || null == readResponse.ResultCollection)
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : readResponse or readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }

                    // Guards the ToString call below, which would otherwise throw on a stored null
                    // value.
                    if (readResponse.ResultCollection.Contains("TransferFunction") && null == readResponse.ResultCollection["TransferFunction"].Value)
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : readResponse or  readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }
                    // A response whose status is not good is logged and ignored, so the layout
                    // shown before the write remains.
                    if (!StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : readResponse is Bad.", LogType.Local);
                        return;
                    }

                    // The -1 start value never reaches the switch: TryParse sets the variable
                    // whether or not it succeeds, and a failed parse returns first.
                    int transferFunctionValue = -1;
                    if (!int.TryParse(readResponse.ResultCollection["TransferFunction"].Value.ToString(), out transferFunctionValue))
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: AfterWriteItems : transferFunctionValue is Null.", LogType.Local);
                        return;
                    }

                    // Lookups by fixed names; if the widget lacks any one of these controls, the
                    // visibility update below is skipped.
                    SOLRELIO.UI.IControl controlNormalLayout = _WidgetController.GetControl("NormalLayout");
                    SOLRELIO.UI.IControl controlCylindricalLayout = _WidgetController.GetControl("CylindricalLayout");
                    SOLRELIO.UI.IControl controlConeLayout = _WidgetController.GetControl("ConeLayout");
                    SOLRELIO.UI.IControl controlSphereLayout = _WidgetController.GetControl("SphereLayout");
                    // Example: a stored value that parses to the cone member's integer hides the
                    // other three layouts and shows only ConeLayout, while any integer that is
                    // none of the three members shows only NormalLayout.
                    switch (transferFunctionValue)
                    {
                        case (int)TransferFunctionValues.CylindricalTransferFunction:
                            // All four controls must exist before any visibility is set, so a
                            // missing control never leaves a half-switched page.
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = false;
                                controlCylindricalLayout.Visible = true;
                                controlConeLayout.Visible = false;
                                controlSphereLayout.Visible = false;
                            }
                            break;
                        case (int)TransferFunctionValues.ConeTransferFunction:      // CONE
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = false;
                                controlCylindricalLayout.Visible = false;
                                controlConeLayout.Visible = true;
                                controlSphereLayout.Visible = false;
                            }
                            break;
                        case (int)TransferFunctionValues.SphereTransferFunction:  // Sphere
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = false;
                                controlCylindricalLayout.Visible = false;
                                controlConeLayout.Visible = false;
                                controlSphereLayout.Visible = true;
                            }
                            break;
                        // Values outside the three named members, including unexpected numbers in
                        // the stored data, still produce the normal layout when all four controls
                        // exist.
                        default:
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = true;
                                controlCylindricalLayout.Visible = false;
                                controlConeLayout.Visible = false;
                                controlSphereLayout.Visible = false;
                            }
                            break;
                    }
                });
        }

        /// <summary>
        /// Method Invoked on by the Framework when the widget is activated/selected from the device navigator Tree.
        /// TransferFunction is Read from the Device is called and Visibility of the Layout is Handled.
        /// </summary>
        public override void OnWidgetActivate()
        {
            // Same device guard as after a write: activation without a device logs and changes
            // nothing.
            if (null == _Device)
            {
                _Log.Error("OfflineTransferFunctionMediator :: OnWidgetActivate : _Device is null", LogType.Local);
                return;

            }

            // Reads only the one item needed to pick a layout.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("TransferFunction"));

            // Activation and write completion issue the identical cached read, so both entry
            // points end in the same layout rules.
            _Device.ReadAsync(new OperationContext { Priority = Priorities.Medium, OperationMode = OperationMode.Cache }, itemCollection,
                readResponse =>
                {
                    // Checked when the response arrives, because the controller is first used at
                    // that point.
                    if (null == _WidgetController)
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: OnWidgetActivate : Controller is null", LogType.Local);
                        return;
                    }

                    // No response or no result set means nothing to show, so the callback returns.
                    if (null == readResponse || null == readResponse.ResultCollection)
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: OnWidgetActivate : readResponse or readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }
                    // A stored entry with a null value is rejected before ToString is called on
                    // it.
                    if (readResponse.ResultCollection.Contains("TransferFunction") && null == readResponse.ResultCollection["TransferFunction"].Value)
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }


                    // Only a good status lets the stored value change the layout.
                    if (!StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: OnWidgetActivate : readResponse is Bad.", LogType.Local);
                        return;
                    }

                    // Replaced by TryParse before use; a value that does not parse as an integer
                    // returns here with the layouts untouched.
                    int transferFunctionValue = -1;
                    if (!int.TryParse(readResponse.ResultCollection["TransferFunction"].Value.ToString(), out transferFunctionValue))
                    {
                        _Log.Error("OfflineTransferFunctionMediator :: OnWidgetActivate : transferFunctionValue is Null.", LogType.Local);
                        return;
                    }

                    // Each layout is fetched by name on every callback, so the controls in use are
                    // always those the controller holds when the response arrives.
                    SOLRELIO.UI.IControl controlNormalLayout = _WidgetController.GetControl("NormalLayout");
                    SOLRELIO.UI.IControl controlCylindricalLayout = _WidgetController.GetControl("CylindricalLayout");
                    SOLRELIO.UI.IControl controlConeLayout = _WidgetController.GetControl("ConeLayout");
                    SOLRELIO.UI.IControl controlSphereLayout = _WidgetController.GetControl("SphereLayout");
                    // Cylinder, cone and sphere each show their own layout; every other integer
                    // falls to the default.
                    switch (transferFunctionValue)
                    {
                        case (int)TransferFunctionValues.CylindricalTransferFunction:
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = false;
                                controlCylindricalLayout.Visible = true;
                                controlConeLayout.Visible = false;
                                controlSphereLayout.Visible = false;
                            }
                            break;
                        case (int)TransferFunctionValues.ConeTransferFunction:      // CONE
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = false;
                                controlCylindricalLayout.Visible = false;
                                controlConeLayout.Visible = true;
                                controlSphereLayout.Visible = false;
                            }
                            break;
                        case (int)TransferFunctionValues.SphereTransferFunction:  // Sphere
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = false;
                                controlCylindricalLayout.Visible = false;
                                controlConeLayout.Visible = false;
                                controlSphereLayout.Visible = true;
                            }
                            break;
                        // The fallback shows the normal layout for every unmatched integer,
                        // provided all four controls were found.
                        default:
                            if (controlCylindricalLayout != null && controlNormalLayout != null && controlConeLayout != null && controlSphereLayout != null)
                            {
                                controlNormalLayout.Visible = true;
                                controlCylindricalLayout.Visible = false;
                                controlConeLayout.Visible = false;
                                controlSphereLayout.Visible = false;
                            }
                            break;
                    }
                });
        }
    }
}
