/*
 * Acts as the COM-visible back-end object for one device family. Initialize builds a HART base
 * object from a package description and a log. It then hooks DtmBase_ValidateDevice so the base
 * can check a connected device against the device definition. NotifyDTMEventToUI passes back-end
 * events to every open DTM2000ActiveXControl. InitializeLogger has to run before Initialize,
 * because Initialize hands _Log to the package and the base. The static register and unregister
 * functions add and remove the category keys that COM clients look for.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using DPI.DTM;
using DPI.HARTDTM;

namespace DTM2000
{
    /// <summary>
    /// The core backend Device DTM of the 2000 classic. It will implement the
    /// IDtm2, IDtmInformation2, IDtmSingleDeviceDataAccess, IDtmSingleInstanceDataAccess
    /// and IFdtCommunicationEvents2. These interfaces will be implemented by the base class
    /// HARTDeviceDTMBase class. 
    /// </summary>
    [Guid("FBAF1CD5-ACF1-4449-A755-0F0E74E5FA5D")]
    [ProgId("ZENDAZO.DTM2000.BO.V1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Device2000ConfigDTM : GenericDeviceDTM2, I2000DeviceDTM
    {
        public Device2000ConfigDTM()
        {
            _DTMPath = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

            if( _DTMPath.Contains("file:\\") )
            {
                _DTMPath = _DTMPath.Replace( "file:\\","" );
            }
        }


        /// <summary>
        /// If the base reports failure, or anything in the try block throws, status stays false.
        /// The finally block then disposes any partly built base and throws. The caller therefore
        /// always gets this exception and never a half-initialized object.
        /// </summary>
        protected override void Initialize()
        {
            bool status = false;
            try
            {
                SOLRELIO.Core.AssemblyPackageInformation pckInfo = GetPackageAssemblyInfo();

                string deviceDTMGuid = typeof( Device2000ConfigDTM ).GUID.ToString();
                // This is the same ProgId that DTM2000ActiveXControl declares, so the base can
                // create that control when a screen is opened.
                string uiApplicationID = "ZENDAZO.DTM2000.UI.V1";
                SOLRELIO.Core.IDPIPackage pck = new SOLRELIO.Core.DPIPackage( pckInfo, _Log );

                _DtmBase = new HartDeviceDTMBase( _Log, pck, deviceDTMGuid, uiApplicationID );

                status = _DtmBase.Initialize( this );

                if( status )
                {
                    // The validation handler and both timeouts, each set to 10000, are wired only
                    // after the base has initialized successfully.
                    _DtmBase.DeviceValidate += new SOLRELIO.Delegates.DeviceValidationDelegate( DtmBase_ValidateDevice );
                    _DtmBase.ConnectionTimeOut = 10000;
                    _DtmBase.DisConnectionTimeOut = 10000;
                }
            }
            finally
            {
                if( !status )
                {
                    if( _DtmBase != null )
                    {
                        _DtmBase.Dispose();
                        _DtmBase = null;
                    }
                    throw new Exception("Device2000ConfigDTM :: Initialize : Initialization is failed.");
                }
            }
        }


        /// <summary>
        /// Returns null if the base, the online device or the resource provider is missing. It
        /// returns Warning if the identity could not be read or the vendor or type codes differ. It
        /// returns Valid only when both codes match and the software revision lies inside the
        /// definition's range.
        /// </summary>
        SOLRELIO.Device.DeviceValidationResult DtmBase_ValidateDevice()
        {
            SOLRELIO.Device.DeviceValidationResult deviceValid = null;
            string errorMessage = string.Empty;
            SOLRELIO.Device.DeviceValidity validity = SOLRELIO.Device.DeviceValidity.Warning;

            if( _DtmBase == null || _DtmBase.OnlineDevice == null )
            {
                _Log.Error( "Device2000ConfigDTM :: DtmBase_ValidateDevice : _DtmBase or OnlineDevice is null", SOLRELIO.Util.LogType.FILE );
                return deviceValid;
            }

            // Reads the manufacturer, device type and software revision from the device itself;
            // see DTM2000DeviceFinder.Find.
            DTM2000DeviceFinder finder = new DTM2000DeviceFinder( _DtmBase.OnlineDevice, _Log );
            SOLRELIO.Common.DeviceIdentity identity = finder.Find();

            if( _DtmBase.ResourceProvider == null )
            {
                return deviceValid;
            }

            // A null identity means the online read did not return a good status, so the device is
            // reported with the same manufacturer warning as a code mismatch.
            if( _DtmBase.DeviceDefinition == null || identity == null )
            {
                validity = SOLRELIO.Device.DeviceValidity.Warning;

				_Log.Debug( "Device2000ConfigDTM :: DtmBase_ValidateDevice : Invalid Manufacturer or Device Type code is connected.", SOLRELIO.Util.LogType.FILE );
				errorMessage = string.Format( _DtmBase.OnlineDevice.ResourceProvider.GetString("res_Invalid_Device_Manufacturer" ) );

                deviceValid = new SOLRELIO.Device.DeviceValidationResult( validity, errorMessage );
                return deviceValid;
            }

            // The codes are compared as strings. An identity VendorCode of 38 becomes "38" and
            // matches only a definition value of exactly "38", so "038" would not match.
            if( identity.VendorCode.ToString().Equals( _DtmBase.DeviceDefinition.VendorCode ) && 
                identity.DeviceTypeCode.ToString().Equals( _DtmBase.DeviceDefinition.DeviceTypeCode ) )
            {
                validity = SOLRELIO.Device.DeviceValidity.Valid;
                errorMessage = string.Empty;
            }

            else
            {
                validity = SOLRELIO.Device.DeviceValidity.Warning;

				_Log.Debug( "Device2000ConfigDTM :: DtmBase_ValidateDevice : Invalid Manufacturer or Device Type code is connected.", SOLRELIO.Util.LogType.FILE );
				errorMessage = string.Format( _DtmBase.OnlineDevice.ResourceProvider.GetString( "res_Invalid_Device_Manufacturer" ) );
            }

            if( _DtmBase.OnlineDevice == null || _DtmBase.ResourceProvider == null )
            {
                return deviceValid;
            }

            // The range check is inclusive at both ends. With MinVersion 2 and MaxVersion 4,
            // revisions 2 to 4 are Valid, while revision 5 gives a Warning whose message is
            // formatted with 5.
            if( validity == SOLRELIO.Device.DeviceValidity.Valid )
            {
                if( identity.SoftwareRevision >= _DtmBase.DeviceDefinition.MinVersion && 
                    identity.SoftwareRevision <= _DtmBase.DeviceDefinition.MaxVersion )
                {
                    validity = SOLRELIO.Device.DeviceValidity.Valid;
                    errorMessage = string.Empty;
                    _Log.Debug( "Device2000ConfigDTM :: DtmBase_ValidateDevice : Valid Device", SOLRELIO.Util.LogType.FILE );
                }

                else
                {
                    validity = SOLRELIO.Device.DeviceValidity.Warning;
					_Log.Debug( "Device2000ConfigDTM :: DtmBase_ValidateDevice : Valid device with different version.", SOLRELIO.Util.LogType.FILE );
					errorMessage = string.Format( _DtmBase.OnlineDevice.ResourceProvider.GetString( "Invalid_Transmitter_Revision" ), identity.SoftwareRevision );

                }
            }

            deviceValid = new SOLRELIO.Device.DeviceValidationResult( validity, errorMessage );
            return deviceValid;
        }


        /// <summary>
        /// Returns the same name, version, token and folder as
        /// DTM2000ActiveXControl.GetPackageAssemblyInfo, so both sides describe one package.
        /// </summary>
        protected override SOLRELIO.Core.AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new SOLRELIO.Core.AssemblyPackageInformation( "Device2000Package", "1.0.1", "5e5db293d40fc81e", _DTMPath );
        }


        /// <summary>
        /// Log files are written under the user's local application data folder. The logger's
        /// configuration file, logConfig.xml, is read from the assembly's own folder, which is
        /// found the same way as in the constructor.
        /// </summary>
        protected override void InitializeLogger()
        {
            string absoluteDTMPath = System.IO.Path.GetDirectoryName( new Uri( System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase ).LocalPath );

            if( absoluteDTMPath.Contains( "file:\\" ) )
            {
                absoluteDTMPath = absoluteDTMPath.Replace( "file:\\", "" );
            }
            string logPath = System.IO.Path.Combine( System.IO.Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "Zendazo Instruments" ), "Zendazo Series 2000 HART" );
            string logFile = System.IO.Path.Combine( absoluteDTMPath, "logConfig.xml" );

            _Log = new SOLRELIO.Util.Logger( logPath, logFile, SOLRELIO.Util.LogType.FILE, SOLRELIO.Util.LogType.CONSOLE );
        }


        /// <summary>
        /// Quietly does nothing when there is no base or control map. Entries that are null, or
        /// that are not IDTM2000ActiveControl, are skipped, so only this family's controls get the
        /// event.
        /// </summary>
        public override void NotifyDTMEventToUI( string eventName, string eventParameter )
        {
            if( _DtmBase == null || _DtmBase.ActiveXControlMap == null )
            {
                return;
            }
            foreach( IDeviceDTMActiveXControl control in _DtmBase.ActiveXControlMap.Values )
            {
                if( control == null )
                {
                    continue;
                }

                IDTM2000ActiveControl DTM2000ActiveXControl = control as IDTM2000ActiveControl;
                if( DTM2000ActiveXControl != null )
                {
                    DTM2000ActiveXControl.NotifyDTMBOEvent( eventName, eventParameter );
                    continue;
                }
            }
        }


        #region ComRegister

        /// <summary>
        /// Needed to be overriden because some clients are using this to create instance of the device DTM
        /// </summary>
        [ComRegisterFunction]
        public static void ComRegister(String key)
        {
            // The key arrives with its hive prefix, for example "HKEY_CLASSES_ROOT\CLSID\{...}".
            // The prefix is removed because the key is then opened relative to ClassesRoot.
            StringBuilder keyName = new StringBuilder(key);
            keyName.Replace("HKEY_CLASSES_ROOT\\", "");

            // The Implemented Categories subkey must already exist under the class key, because it
            // is only opened here, not created.
            Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName.ToString() + "\\Implemented Categories", true);

            // Adds two category subkeys whose default values are "FDT DTM" and "FDT DTM Device".
            // CreateSubKey also opens an existing subkey, so registering again does not fail.
            Microsoft.Win32.RegistryKey fdtDTMKey = rootKey.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            fdtDTMKey.SetValue("", "FDT DTM");
            fdtDTMKey.Close();

            Microsoft.Win32.RegistryKey deviceDTMKey = rootKey.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            deviceDTMKey.SetValue("", "FDT DTM Device");
            deviceDTMKey.Close();

            // The protocol category key is named after the description attribute of the HART enum
            // value, and its default value is the enum member's name.
            string progId = SOLRELIO.Util.EnumUtility.GetEnumDescription(Protocols.HART);
            Microsoft.Win32.RegistryKey HARTKey = rootKey.CreateSubKey(progId, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            HARTKey.SetValue("", Protocols.HART.ToString() );
            HARTKey.Close();
            rootKey.Close();
        }

        [ComUnregisterFunction]
        public static void ComUnregister(String key)
        {
            // Deletes the whole class key tree, which also removes the category subkeys that
            // ComRegister added.
            StringBuilder keyName = new StringBuilder(key);
            keyName.Replace("HKEY_CLASSES_ROOT\\", "");

            Microsoft.Win32.RegistryKey classKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName.ToString(), true);
            if (classKey != null)
            {
                classKey.Close();
            }
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(keyName.ToString());
        }

        #endregion
    }
}
