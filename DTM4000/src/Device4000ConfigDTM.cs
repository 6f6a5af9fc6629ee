/*
 * Implements the COM-registered device DTM object that the host creates for this transmitter
 * series. The constructor resolves the assembly directory for GetPackageAssemblyInfo. Initialize
 * builds the HART device base in _DtmBase, so the other members depend on it having succeeded. The
 * base raises DeviceValidate, which DtmBase_ValidateDevice answers by reading the device identity
 * through DTM4000DeviceFinder and checking it against DeviceDefinition. Identification requests
 * are served only in accepted states, UI events go to the registered controls, and the static
 * registrar methods add or remove registry categories during COM registration.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using DPI.DTM;
using SOLRELIO.Core;
using SOLRELIO.Util;
using System.IO;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Common;

namespace DTM4000
{
    /// <summary>
    /// Definition for Device4000 Config DTM class
    /// </summary>
    [ComVisible(true)]
    [Guid("6668E230-4B8B-4ecb-95C2-955D8C015803")]
    [ProgId("ZENDAZO.DTM4000.BO.V1")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Device4000ConfigDTM : GenericDeviceDTM2, IDtmInformation2, I4000DeviceDTM
    {
        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public Device4000ConfigDTM()
        {
            _DTMPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            if (_DTMPath.Contains("file:\\"))
            {
                _DTMPath = _DTMPath.Replace("file:\\", "");
            }
        }
        #endregion

        /// <summary>
        /// This function gets called when initializing the DTM. It instantiates a Zendazo4000HartDeviceDTMBase instance and 
        /// use the services provided by it to implement DTM interface.
        /// </summary>
        protected override void Initialize()
        {
            // success stays false unless _DtmBase.Initialize returns true. The finally block uses
            // it to tear down a half-built base, both on a false return and on any exception
            // thrown in the try block.
            bool success = false;
            try
            {
                AssemblyPackageInformation packageAssemblyInfo = GetPackageAssemblyInfo();
                // Guid.ToString gives the class's COM Guid in lowercase, which is the same text as
                // _DtmDevTypeID4000.
                string dtmId = typeof(Device4000ConfigDTM).GUID.ToString();
                string uiId = "ZENDAZO.DTM4000.UI.V1";
                IDPIPackage dtmPackage = new DPIPackage(packageAssemblyInfo, _Log);
                _DtmBase = new Zendazo4000HartDeviceDTMBase(_Log, dtmPackage, dtmId, uiId);
                success = _DtmBase.Initialize(this as IDeviceDtm);
                if (success)
                {
                    // The validation handler and both timeouts are set only after a successful
                    // base initialization.
                    _DtmBase.DeviceValidate += new DeviceValidationDelegate(DtmBase_ValidateDevice);
                    _DtmBase.ConnectionTimeOut = 10000;
                    _DtmBase.DisConnectionTimeOut = 10000;
                }
            }
            finally
            {
                // Because this throw runs inside finally, an exception already propagating from
                // the try block is replaced by this generic one.
                if (!success)
                {
                    if (_DtmBase != null)
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }
                    throw new Exception("Device4000ConfigDTM :: Initialize : Initialization is failed.");
                }
            }
        }

        /// <summary>
        /// Invokes the IDtm2 GetDeviceIdentificationInformation interface implementation 
        /// </summary>
        /// <param name="request">Request parameters</param>
        /// <param name="protocolId">ProtocolID for the corresponding request</param>       
        /// <returns></returns>
        string IDtmInformation2.GetDeviceIdentificationInformation(string request, string protocolId)
        {
            // Explicit interface member that forwards to the public method, so both call paths
            // share one state check.
            return this.IDtmInformation2_GetDeviceIdentificationInformation(request, protocolId);
        }

        /// <summary>
        /// Retrieves Device Identification Info
        /// </summary>
        /// <param name="request">Request parameters</param>
        /// <param name="protocolId">ProtocolID for the corresponding request</param>
        /// <returns></returns>
        public string IDtmInformation2_GetDeviceIdentificationInformation(string request, string protocolId)
        {
            // Returns string.empty when the DTM is not in a supported state.
            string deviceInfo = string.Empty;
            // Identification is served in the online and offline states and in five online
            // sub-states. In any other state the state is logged and an empty string is returned
            // without querying the base.
            if (DTMState.DTM_STATE_ONLINE != _DtmBase.DtmState && DTMState.DTM_STATE_OFFLINE != _DtmBase.DtmState &&
               DTMState.DTM_STATE_ONLINE_DIAG != _DtmBase.DtmState && DTMState.DTM_STATE_ONLINE_PROCESSVIEW != _DtmBase.DtmState &&
               DTMState.DTM_STATE_ONLINE_TROUBLESHOOT != _DtmBase.DtmState && DTMState.DTM_STATE_ONLINE_RETRIEVEDATA != _DtmBase.DtmState &&
               DTMState.DTM_STATE_ONLINE_APPLYDATA != _DtmBase.DtmState)
            {
                _Log.Error("Device4000ConfigDTM::IDtmInformation2_GetDeviceIdentificationInformation: State machine failed, DTMState = " + _DtmBase.DtmState, LogType.ERROR);
                return deviceInfo;
            }

            deviceInfo=(_DtmBase as Zendazo4000HartDeviceDTMBase).HandleDeviceIdentificationInfo(request, protocolId);
            return deviceInfo;
        }

        /// <summary>
        /// Handles the device validation
        /// </summary>
        /// <returns>Device Validation result</returns>
        private DeviceValidationResult DtmBase_ValidateDevice()
        {
            // validationResult stays null on the early exits, so a missing base, online device or
            // resource provider yields null rather than INVALID. deviceValidity becomes VALID only
            // when both checks pass.
            DeviceValidationResult validationResult = null;
            string validationMessage = string.Empty;
            DeviceValidity deviceValidity = DeviceValidity.INVALID;


            if(_DtmBase==null || _DtmBase.OnlineDevice==null)
            {
                _Log.Error("Device4000ConfigDTM :: DtmBase_ValidateDevice : _DtmBase or OnlineDevice is null", LogType.ERROR);
                return validationResult;
            }

            // check Transmitter type (Manufacturer ID & Device Type).
            // if invalid, need not perform any further validations.

            #region Validate Manufacturer and Device Type

            //Determine the HART Device Type (Manufacturer Id/ Device Type)
            DTM4000DeviceFinder finder = new DTM4000DeviceFinder(_DtmBase.OnlineDevice, _Log);
            // identity is null when the device read fails; otherwise it holds -1 for any code that
            // could not be read or parsed.
            DeviceIdentity identity = finder.Find();
            if (_DtmBase.ResourceProvider == null)
            {
                return validationResult;
            }
            else if (_DtmBase.DeviceDefinition == null || identity == null)
            {
                deviceValidity = DeviceValidity.INVALID;
                _Log.Debug("Device4000ConfigDTM :: DtmBase_ValidateDevice : Invalid Manufacturer and Device Type code is connected.", LogType.ERROR);
                // The message text comes from the online device's resource provider under a fixed
                // resource key.
                validationMessage = string.Format(_DtmBase.OnlineDevice.ResourceProvider.GetString("Invalid_Vendor_DeviceType_Label"));
                validationResult = new DeviceValidationResult(deviceValidity, validationMessage);
                return validationResult;
            }
            else if ((identity.VendorCode.ToString().Equals(_DtmBase.DeviceDefinition.VendorCode)) &&
                (identity.DeviceTypeCode.ToString().Equals(_DtmBase.DeviceDefinition.DeviceTypeCode)))
            {
                // The read integers are turned into decimal strings before the Equals comparison
                // with the definition's codes, so a code left at -1 fails the match.
                deviceValidity = DeviceValidity.VALID;
                validationMessage = string.Empty;
            }
            else
            {
                deviceValidity = DeviceValidity.INVALID;
                _Log.Debug("Device4000ConfigDTM :: DtmBase_ValidateDevice : Invalid Manufacturer and Device Type code is connected.", LogType.ERROR);
                validationMessage = string.Format(_DtmBase.OnlineDevice.ResourceProvider.GetString("Invalid_Vendor_DeviceType_Label"));
            }
            #endregion

            // check Transmitter Variant
            if (_DtmBase.OnlineDevice == null || _DtmBase.ResourceProvider == null)
            {
                return validationResult;
            }
            // The revision range is checked only after vendor and type matched, so a wrong device
            // gets the vendor/type message rather than a revision message. Both bounds are
            // inclusive: with a range of 2 to 5, revision 5 passes and revision 6 is INVALID.
            if (deviceValidity == DeviceValidity.VALID)
            {
                //validate device type description and Versions/Revisions
                if ((identity.SoftwareRevision >= _DtmBase.DeviceDefinition.MinVersion) &&
                     (identity.SoftwareRevision <= _DtmBase.DeviceDefinition.MaxVersion))
                {
                    deviceValidity = DeviceValidity.VALID;
                    validationMessage = string.Empty;

                    _Log.Debug("Device4000ConfigDTM :: DtmBase_ValidateDevice : Valid Device", LogType.ERROR);
                }
                else
                {
                    deviceValidity = DeviceValidity.INVALID;
                    _Log.Debug("Device4000ConfigDTM :: DtmBase_ValidateDevice : Valid device with different version.", LogType.ERROR);
                    // The resource string is used as a format template with the read revision as
                    // its argument.
                    validationMessage = string.Format(_DtmBase.OnlineDevice.ResourceProvider.GetString("Invalid_Transmitter_Revision"), identity.SoftwareRevision);
                }

            }
            // Every path reaching here returns non-null: VALID with an empty message, or INVALID
            // with the last message set.
            validationResult = new DeviceValidationResult(deviceValidity, validationMessage);
            return validationResult;
        }


        /// <summary>
        /// Gets the information on DTM Embedded files
        /// </summary>
        /// <returns></returns>
        protected override AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new AssemblyPackageInformation("Device4000Package", "1.0.2", "1c16dc678a8257c3", _DTMPath);
        }

        /// <summary>
        /// Initialize logger
        /// </summary>
        protected override void InitializeLogger()
        {
            //To resolve locked log file issue when multiple instances of dtm is used.
            string dtmPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            // The directory is resolved the same way as in the constructor, and logConfig.xml is
            // read from it.
            if (dtmPath.Contains("file:\\"))
            {
                dtmPath = dtmPath.Replace("file:\\", "");
            }

            // Log files go to a fixed two-level folder under the current user's local application
            // data folder, apart from the configuration file that sits beside the assembly.
            string logFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zendazo Instruments"),
                                                           "Zendazo Series 4000 HART");
            string logConfigPath = Path.Combine(dtmPath, "logConfig.xml");
            _Log = new Logger(logFilePath, logConfigPath, LogType.ERROR, LogType.FATAL);
        }

        /// <summary>
        /// notify the events to UI.
        /// </summary>
        /// <param name="eventName">eventName</param>
        /// <param name="eventParameter">eventParameter</param>
        public override void NotifyDTMEventToUI(string eventName, string eventParameter)
        {
            // Does nothing before Initialize or after a failed one, since _DtmBase is then null.
            if (_DtmBase != null && _DtmBase.ActiveXControlMap != null)
            {
                foreach (IDeviceDTMActiveXControl activeXControl in _DtmBase.ActiveXControlMap.Values)
                {
                    if (activeXControl != null)
                    {
                        // Null entries and controls not implementing IDTM4000ActiveXControl are
                        // skipped; every other control gets the same event name and parameter.
                        IDTM4000ActiveXControl dtm4000ActiveXControl = activeXControl as IDTM4000ActiveXControl;
                        if (dtm4000ActiveXControl != null)
                        {
                            dtm4000ActiveXControl.NotifyDTMBOEvent(eventName, eventParameter);
                        }
                    }
                }
            }
        }

        #region Registrar methods

        /// <summary>
        /// COM register function
        /// </summary>
        /// <param name="key"></param>
        [ComRegisterFunction]
        public static void ComRegister(string key)
        {

            // key arrives as a full path such as HKEY_CLASSES_ROOT\CLSID\{guid}; dropping the hive
            // prefix makes it relative to Registry.ClassesRoot.
            System.Text.StringBuilder keyBuilder = new System.Text.StringBuilder(key);
            keyBuilder.Replace(@"HKEY_CLASSES_ROOT\", "");

            // The Implemented Categories key under the class key is opened for writing, and each
            // category subkey is created below it.
            Microsoft.Win32.RegistryKey regkeyAx = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyBuilder + "\\Implemented Categories", true);

            // Each category subkey gets its label, FDT DTM or FDT DTM Device, as its default value
            // and is closed after writing.
            Microsoft.Win32.RegistryKey regkey = regkeyAx.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);

            regkey.SetValue("", "FDT DTM");
            regkey.Close();

            regkey = regkeyAx.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            regkey.SetValue("", "FDT DTM Device");
            regkey.Close();

            // The HART protocol's enum description names the subkey, and its enum name is stored
            // as the default value.
            string HARTProtocol = EnumUtility.GetEnumDescription(Protocols.HART);
            regkey = regkeyAx.CreateSubKey(HARTProtocol, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            regkey.SetValue("", Protocols.HART.ToString());
            regkey.Close();
            regkeyAx.Close();
        }

        /// <summary>
        /// COM unregister function
        /// </summary>
        /// <param name="key"></param>
        [ComUnregisterFunction]
        public static void ComUnregister(string key)
        {
            System.Text.StringBuilder keyBuilder = new System.Text.StringBuilder(key);
            keyBuilder.Replace(@"HKEY_CLASSES_ROOT\", "");

            Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyBuilder.ToString(), true);
            if (regkey != null)
            {
                regkey.Close();
            }

            // Deleting the whole class key tree also removes the category subkeys that ComRegister
            // created under it.
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(keyBuilder.ToString());
        }
        #endregion 
    }
}
