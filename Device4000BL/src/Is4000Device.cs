/*
 * Tracks the device's software revision and answers feature queries from it. Read marks the
 * feature initialized and, for an IClientDevice, subscribes to changes of the SoftwareRevision
 * variable. Each integer value it receives is stored in the static
 * DTM4000DeviceFinder._SoftwareRevision. IsFeatureEnabled compares that value against
 * SoftwareRevision constants, and method pages such as ClearTankLinearizationTable read it to
 * choose item names.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Feature;
using SOLRELIO.Util;
using DTM4000;

namespace Device4000BL
{
    public class Is4000Device : FeatureBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Is4000Device(string name, string value, IDeviceBase device, ILogger log) : 
            base(name, device, log)
        {
        }
        public override void Read()
        {
            // Without a device, nothing is initialized and no handler is attached.
            if (_Device == null)
                return;

            IsInitialized = true;
            OnFeatureInitialized(_Name);

            // Only client devices get the revision subscription. Other devices are still marked
            // initialized but never update the shared revision.
            if (_Device != null && _Device is IClientDevice) // update features in WebCilent Mode
            {
                InitializeFeatureVariables();
            }
        }

        /// <summary>
        /// Initilize any data variables required for checking features here.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            IClientDevice clientDevice = _Device as SOLRELIO.Device.IClientDevice;
            
            IVariable DPRevison = clientDevice.GetOrCreateVariable("SoftwareRevision");
            if (DPRevison != null)
            {               
                DPRevison.ValueChanged += OnSoftwareRevisionChanged;
            }
        }

        /// <summary>
        /// Triggers a feature update when a software revison variable changed
        /// </summary>
        private void OnSoftwareRevisionChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                int revision;
                // A value whose text is not an integer is logged and ignored, so the previous
                // revision stays in place. Null arguments or values are skipped without logging.
                if (!int.TryParse(args.Value.ToString(), out revision))
                {
                    _Log.Error("Is4000Device :: OnSoftwareRevisionChanged : Failed to convert the revision parameter", LogType.INTERNAL);
                    return;
                }
                DTM4000DeviceFinder._SoftwareRevision = revision;
            }
        }

        /// <summary>
        /// This method returns whether the Feature is enabled or not
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            // Unknown feature names fall through the switch and report false. Each known name is
            // true only when the shared revision equals its constant.
            bool enabled = false;
            switch (name)
            {
                case "IsDevice4000":
                    enabled = DTM4000DeviceFinder._SoftwareRevision == SoftwareRevision.HART4000Device ? true : false;
                    break;
                case "IsDP4000Device":
                    enabled = DTM4000DeviceFinder._SoftwareRevision == SoftwareRevision.HART4000DPDevice ? true : false;
                    break;
                case "IsTT4000Device":
                    enabled = DTM4000DeviceFinder._SoftwareRevision == SoftwareRevision.HART4000TTDevice ? true : false;
                    break;
            }
            return enabled;
        }
        #endregion
    }
}//End of Device4000BL namespace
