/*
 * Keeps a widget's input layout in step with the transfer function that the device reports. Widget
 * activation and the end of a write both queue one asynchronous read of the single item
 * "TransferFunction", in Demand mode at medium priority. The real work happens in the read
 * callback. It checks the controller, the response, the value and the status, parses the value as
 * an integer and makes exactly one of four layout controls visible. No state is kept between
 * calls, so each read starts fresh and the last callback to finish decides what is shown.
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
    /// Mediator with no fields of its own; _Device, _WidgetController and _Log used below come from
    /// WidgetMediatorBase.
    /// </summary>
    internal class TransferFunctionMediator : WidgetMediatorBase, SOLRELIO.UI.IWidgetMediator, IDisposable
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="configuration"></param>
        /// <param name="logger"></param>
        public TransferFunctionMediator(string name, SOLRELIO.UI.IWidgetController configuration, SOLRELIO.Util.ILogger logger)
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
            // Without a device there is nothing to read, so the refresh is skipped and the layouts
            // keep their current visibility.
            if (null == _Device)
            {
                _Log.Error("TransferFunctionMediator :: AfterWriteItems : _Device is null", LogType.Local);
                return;

            }

            // eventArgs is only checked for null and its results are never inspected, so any
            // completed write leads to a fresh read of the transfer function, whatever items it
            // touched.
            if (null == eventArgs || null == eventArgs.ItemResultCollection)
            {
                _Log.Error("TransferFunctionMediator :: AfterWriteItems : eventArgs or ItemResultCollection is null", LogType.Local);
                return;
            }
            // A one-item collection limits the read to the single value that selects the layout.
            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("TransferFunction"));

            // ReadAsync returns at once and everything below runs later in the callback, so the
            // layouts change only when the response arrives.
            _Device.ReadAsync(new OperationContext { Priority = Priorities.Medium, OperationMode = OperationMode.Demand }, itemCollection,
                readResponse =>
                {
                    // The controller is used only when the response arrives, so it is checked
                    // inside the callback rather than before the read is queued.
                    if (null == _WidgetController)
                    {
                        _Log.Error("TransferFunctionMediator :: AfterWriteItems : _WidgetController is null", LogType.Local);
                        return;
                    }

                    if (null == readResponse || null == readResponse.ResultCollection)
                    {
                        _Log.Error("TransferFunctionMediator :: AfterWriteItems : readResponse or readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }

                    // A null value is rejected here because ToString is called on it further down.
                    if (readResponse.ResultCollection.Contains("TransferFunction") && null == readResponse.ResultCollection["TransferFunction"].Value)
                    {
                        _Log.Error("TransferFunctionMediator :: AfterWriteItems : readResponse or  readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }

                    // A response whose status is not good is logged and dropped, so a failed read
                    // never changes which layout is shown.
                    if (!StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Error("TransferFunctionMediator :: AfterWriteItems : readResponse is Bad.", LogType.Local);
                        return;
                    }

                    // TryParse overwrites this start value in every case; if parsing fails, for
                    // example on a value whose text is "abc", the method logs and returns before
                    // the switch.
                    int transferFunctionValue = 0;
                    if (!int.TryParse(readResponse.ResultCollection["TransferFunction"].Value.ToString(), out transferFunctionValue))
                    {
                        _Log.Error("TransferFunctionMediator :: AfterWriteItems : transferFunctionValue is Null.", LogType.Local);
                        return;
                    }

                    // The four controls are looked up by fixed names, and the cases below change
                    // visibility only when all four lookups returned a control.
                    SOLRELIO.UI.IControl controlNormalLayout = _WidgetController.GetControl("NormalLayout");
                    SOLRELIO.UI.IControl controlCylindricalLayout = _WidgetController.GetControl("CylindricalLayout");
                    SOLRELIO.UI.IControl controlConeLayout = _WidgetController.GetControl("ConeLayout");
                    SOLRELIO.UI.IControl controlSphereLayout = _WidgetController.GetControl("SphereLayout");
                    // Exactly one layout ends up visible: cylinder, cone and sphere each have
                    // their own case, and every other parsed integer falls to the default and
                    // shows the normal layout.
                    switch (transferFunctionValue)
                    {
                        case (int)TransferFunctionValues.CylindricalTransferFunction:
                            // If any of the four controls is missing, none of them is touched, so
                            // a partial set of controls never gets a partial update.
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
                        // Any integer not matched above, including negative ones, lands here and
                        // shows only NormalLayout.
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
            // With no device, the widget opens with whatever layout visibility it already had.
            if (null == _Device)
            {
                _Log.Error("TransferFunctionMediator :: OnWidgetActivate : _Device is null", LogType.Local);
                return;

            }

            ItemCollection itemCollection = new ItemCollection();
            // The same key is used to look up the result in the callback below.
            itemCollection.Add(new Item("TransferFunction"));
            // Same Demand-mode, medium-priority read as after a write, so activation and a
            // completed write pass through the same checks to the same layout rules.
            _Device.ReadAsync(new OperationContext { Priority = Priorities.Medium, OperationMode = OperationMode.Demand }, itemCollection,
                readResponse =>
                {
                    // _WidgetController is read when the response arrives, so it is checked here
                    // rather than before the read is queued.
                    if (null == _WidgetController)
                    {
                        _Log.Error("TransferFunctionMediator :: OnWidgetActivate : _WidgetController is null", LogType.Local);
                        return;
                    }

                    // A missing response or result set ends the callback without touching any
                    // layout.
                    if (null == readResponse || null == readResponse.ResultCollection)
                    {
                        _Log.Error("TransferFunctionMediator :: OnWidgetActivate : readResponse or readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }

                    // Guards the ToString call in the parse step, which would throw on a null
                    // value.
                    if (readResponse.ResultCollection.Contains("TransferFunction") && null == readResponse.ResultCollection["TransferFunction"].Value)
                    {
                        _Log.Error("TransferFunctionMediator :: OnWidgetActivate : readResponse or  readResponse.ResultCollection is Null.", LogType.Local);
                        return;
                    }
                    // A status that is not good leaves the current layout in place rather than
                    // switching to the normal one.
                    if (!StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Error("TransferFunctionMediator :: OnWidgetActivate : readResponse is Bad.", LogType.Local);
                        return;
                    }

                    int transferFunctionValue = 0;
                    // A value whose text is not an integer is logged and ignored, and no layout
                    // changes.
                    if (!int.TryParse(readResponse.ResultCollection["TransferFunction"].Value.ToString(), out transferFunctionValue))
                    {
                        _Log.Error("TransferFunctionMediator :: OnWidgetActivate : transferFunctionValue is Null.", LogType.Local);
                        return;
                    }

                    // These names must match the controls defined for the widget, or the
                    // visibility update below is skipped entirely.
                    SOLRELIO.UI.IControl controlNormalLayout = _WidgetController.GetControl("NormalLayout");
                    SOLRELIO.UI.IControl controlCylindricalLayout = _WidgetController.GetControl("CylindricalLayout");
                    SOLRELIO.UI.IControl controlConeLayout = _WidgetController.GetControl("ConeLayout");
                    SOLRELIO.UI.IControl controlSphereLayout = _WidgetController.GetControl("SphereLayout");
                    // Example: a parsed value equal to the cylindrical member's integer hides
                    // NormalLayout, ConeLayout and SphereLayout and shows only CylindricalLayout.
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
                        // Every integer other than the three named members, the normal case among
                        // them, shows only NormalLayout, provided all four controls were found.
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
