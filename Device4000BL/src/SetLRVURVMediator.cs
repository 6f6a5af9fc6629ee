/*
 * Relabels the set-LRV and set-URV method widgets to match the detected 4000 device variant.
 * Initialize reads the static software revision from DTM4000.DTM4000DeviceFinder. For each widget
 * definition, it picks a pressure, process temperature or delta pressure label from the device's
 * resource strings.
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
    internal class SetLRVURVMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public SetLRVURVMediator(string name, IWidgetController dataConfiguration, ILogger logger)
                      : base(name, dataConfiguration, logger)
        {
        }

        /// <summary>
        /// _Device must be set before this is called, as it is dereferenced without a check. If the
        /// LRV widget is not found, the method returns before the URV widget is looked up, so
        /// neither label changes.
        /// </summary>
        public void Initialize()
        {
            MethodWidgetDefinition setCurrentPressureLRV = _Device.UIConfiguration.GetWidgetDefinition("SetCurrentPressureLRVMethodWidget")
                                                                            as MethodWidgetDefinition;
            if (null == setCurrentPressureLRV)
            {
                return;
            }
            // Revisions other than these three match no case and leave the label as configured.
            switch (DTM4000.DTM4000DeviceFinder._SoftwareRevision)
            {
                case SoftwareRevision.HART4000Device:
                    setCurrentPressureLRV.Label = _Device.ResourceProvider.GetString("set_current_pressure_lrv_label");
                    break;
                case SoftwareRevision.HART4000TTDevice:
                    setCurrentPressureLRV.Label = _Device.ResourceProvider.GetString("set_current_process_temp_lrv_label");
                    break;
                case SoftwareRevision.HART4000DPDevice:
                    setCurrentPressureLRV.Label = _Device.ResourceProvider.GetString("set_current__Delta_pressure_lrv_label");
                    break;
            }

            // A missing URV widget returns here, leaving the LRV label already applied in place.
            MethodWidgetDefinition setCurrentPressureURV = _Device.UIConfiguration.GetWidgetDefinition("SetCurrentPressureURVMethodWidget")
                                                                           as MethodWidgetDefinition;
            if (null == setCurrentPressureURV)
            {
                return;
            }
            // Same revision-to-label mapping as above, using the URV resource keys.
            switch (DTM4000.DTM4000DeviceFinder._SoftwareRevision)
            {
                case SoftwareRevision.HART4000Device:
                    setCurrentPressureURV.Label = _Device.ResourceProvider.GetString("set_current_pressure_urv_label");
                    break;
                case SoftwareRevision.HART4000TTDevice:
                    setCurrentPressureURV.Label = _Device.ResourceProvider.GetString("set_current_process_temp_urv_label");
                    break;
                case SoftwareRevision.HART4000DPDevice:
                    setCurrentPressureURV.Label = _Device.ResourceProvider.GetString("set_current_Delta_pressure_urv_label");
                    break;
            }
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
        /// Explicit Dispose forwards to the base.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }

    }
}
