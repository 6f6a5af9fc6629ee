/*
 * Shows or hides five stack layouts on widget activation, based on the device definition's name.
 * All five layouts must be found by their control names; if any is missing, the method logs and
 * returns before changing any visibility. Three exact names are recognised, each with its own
 * pattern of visible layouts, and any other name leaves every layout as it was.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Configuration;
namespace Device4000BL
{
    public class OffLineUIMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public OffLineUIMediator(string name, IWidgetController configuration, ILogger logger)
            : base(name, configuration, logger)
        {

        }

        public override void OnWidgetActivate()
        {
            if (_WidgetController == null)
            {
                _Log.Error("OffLineUIMediator :: OnWidgetActivate : _WidgetController is Null");
                return;
            }
            StackLayout isTTLayOut = _WidgetController.GetControl("TTLayOut") as StackLayout;
            if (isTTLayOut==null)
            {
                _Log.Error("OffLineUIMediator :: OnWidgetActivate : StackLayout is Null");
                return;
            }
            StackLayout notTTLayOut = _WidgetController.GetControl("NotTTLayOut") as StackLayout;
            if (notTTLayOut == null)
            {
                _Log.Error("OffLineUIMediator :: OnWidgetActivate : StackLayout is Null");
                return;
            }
            StackLayout isPressureLayOut = _WidgetController.GetControl("IsPressureLayOut") as StackLayout;
            if (isPressureLayOut == null)
            {
                _Log.Error("OffLineUIMediator :: OnWidgetActivate : StackLayout is Null");
                return;
            }
            // The control named "IsTTLayOut2" is held in isTemparatureLayOut and shown only
            // together with the TTLayOut layout.
            StackLayout isTemparatureLayOut = _WidgetController.GetControl("IsTTLayOut2") as StackLayout;
            if (isTemparatureLayOut == null)
            {
                _Log.Error("OffLineUIMediator :: OnWidgetActivate : StackLayout is Null");
                return;
            }

            StackLayout DPLayOut = _WidgetController.GetControl("DPLayOut") as StackLayout;
            if (DPLayOut == null)
            {
                _Log.Error("OffLineUIMediator :: OnWidgetActivate : StackLayout is Null");
                return;
            }

            // string.Equals compares the whole name ordinally and case-sensitively, so a name that
            // differs in case or spacing matches none of the three blocks. The three names are
            // distinct, so at most one block applies.
            if (_Device.DeviceDefinition.Name.Equals("Zendazo Series DP-4000 HART"))
            {
                // For the first recognised name, NotTTLayOut and DPLayOut are shown and the other
                // three are hidden.
                isTTLayOut.Visible = false;
                notTTLayOut.Visible = true;
                isPressureLayOut.Visible = false;
                isTemparatureLayOut.Visible = false;
                DPLayOut.Visible = true;
            }
            if (_Device.DeviceDefinition.Name.Equals("Zendazo Series TT-4000 HART"))
            {
                // For the second name, TTLayOut and IsTTLayOut2 are shown and the other three are
                // hidden.
                isTTLayOut.Visible = true;
                notTTLayOut.Visible = false;
                isPressureLayOut.Visible = false;
                isTemparatureLayOut.Visible = true;
                DPLayOut.Visible = false;
            }
            if (_Device.DeviceDefinition.Name.Equals("Zendazo Series 4000 HART"))
            {
                // For the third name, NotTTLayOut and IsPressureLayOut are shown, while both TT
                // layouts and DPLayOut are hidden.
                isTTLayOut.Visible = false;
                notTTLayOut.Visible = true;
                isPressureLayOut.Visible = true;
                isTemparatureLayOut.Visible = false;
                DPLayOut.Visible = false;
            }
        }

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
