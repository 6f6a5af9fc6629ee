/*
 * Collects shared text keys and labels as compile-time constants in four holder classes: setting,
 * device, feature and preference keys in Constants, data type names in DataType, icon file names
 * in StatusImages and event names in DTMBOEvents. Every member is const, so callers read them
 * through the type name. Const values are copied into calling code when it is built, so changing
 * one here means rebuilding whatever uses it. None of the classes holds state or logic.
 */
#region Using Directives
using System;

#endregion

namespace SOLRELIO.Common
{
    /// <summary>
    /// Several key names differ from their text (VENDOR_CODE is "VENDOR", DEVICE_ID is "DeviceID"),
    /// so any comparison sees the value, not the constant's name.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// A relative file name with no folder; it resolves against whatever base path the caller
        /// combines it with, or against the current directory if used as is.
        /// </summary>
        public const string PreferenceFileName = @"PreferenceSetting.xml";
        /// <summary>
        /// Does nothing; since every member is const, an instance gives access to nothing the type
        /// name doesn't.
        /// </summary>
        public Constants()
        {

        }
        #region Device Address Constants
        public const string PORT = "PORT";
        public const string TYPE = "TYPE";
        public const string STOP_BITS = "STOP_BITS";
        public const string PARITY = "PARITY";
        public const string BAUD_RATE = "BAUDRATE";
        public const string ADDRESS = "ADDRESS";
        public const string IPADDRESS = "IPADDRESS";
        public const string START_IPADDRESS = "START_IPADDRESS";
        public const string END_IPADDRESS = "END_IPADDRESS";
        /// <summary>
        /// Holds the same text as PORT, so the two keys are equal as strings and can't be told
        /// apart by value.
        /// </summary>
        public const string TCP_PORT = "PORT";
        public const string ADDRESS_SET = "ADDRESS_SET";
        public const string TOGGLES_RTS = "TOGGLES_RTS";
        public const string MASTER_TYPE = "MASTER_TYPE";
        public const string CONNECTION_TYPE = "CONNECTION_TYPE";
        public const string HOST = "HOST";
        #endregion
        #region Device Constants
        public const string DEVICE_TAG = "DEVICE_TAG";
        public const string VENDOR_CODE = "VENDOR";
        public const string VERSION = "VERSION";
        public const string MAJORVERSION = "MAJORVERSION";
        public const string MINORVERSION = "MINORVERSION";
        public const string DEVICE_TYPE_CODE = "DEVICE_TYPE_CODE";
        public const string MAX_TIMEOUT = "MAX_TIMEOUT";
        public const string ESTIMATED_TIME = "ESTIMATED_TIME";
        /// <summary>
        /// Unlike most keys here this text is mixed case, and default ordinal string equality would
        /// not match "DEVICEID".
        /// </summary>
        public const string DEVICE_ID = "DeviceID";
        public const string DEVICE_NAME = "DEVICE_NAME";
        public const string VENDOR_NAME = "VENDOR_NAME";
        public const string VERSION_TEXT = "VERSION_TEXT";
        #endregion
        #region Feature Constants
        public const string FEATURE_KEY = "FEATURE_KEY";
        public const string NAME = "NAME";
        #endregion
        #region Database
 
        public const string MODE = "MODE";
        #endregion
        #region Device files paths
        public const string BTDeviceName = "BT_DEVICE_NAME";
        public const string BTDeviceAddress = "BT_DEVICE_ADDRESS";
        #endregion
        #region Validation Constants
        public const string DELAY = "DELAY";
        public const string ISSUPPORTED = "ISSUPPORTED";
        #endregion
        public const string LANGUAGE = "Language";
        public const string INDICATORTYPE = "IndicatorType";
        public const string NETWORKTREESTATE = "NetworkTreeState";
        public const string SHOWONLYVENDERSUPPORTEDDEVICES = "ShowOnlyVendorSupportedDevices";
        public const string ISSERVICERUNNING = "IsServiceRunning";
        public const string PREFERENCESETTING = "PreferenceSetting";
        public const string PLACEHOLDERICON = "PlaceHolderIcon";
        public const int ENGLISH = 1033;
        public const string INVALID_DATA = "Character does not match input mask.";
        public const string NAN = "NaN";
        public const string ReadWrite = "ReadWrite";
        public const string Application = "Application";
        public const string Device = "Device";
        public const string Addition = "Addition";
        public const string Subtraction = "Subtraction";
        public const string Multiplication = "Multiplication";
        public const string Division = "Division";
    }

    /// <summary>
    /// Each value equals its constant name, and "Int" and "Int32" are separate entries, so matching
    /// code must treat them as distinct strings.
    /// </summary>
    public class DataType
    {
        public const string Bool = "Bool";
        public const string Byte = "Byte";
        public const string Int16 = "Int16";
        public const string Int24 = "Int24";
        public const string Int = "Int";
        public const string Int8 = "Int8";
        public const string Int32 = "Int32";
        public const string Float = "Float";
        public const string Packed = "Packed";
        public const string String = "String";
        public const string Date = "Date";
        public const string UInt8 = "UInt8";
        public const string UInt16 = "UInt16";
        public const string UInt24 = "UInt24";
        public const string UInt32 = "UInt32";
        public const string Double = "Double";
        public const string Int64 = "Int64";
        public const string UInt64 = "UInt64";
        public const string Time = "Time";
        public const string HexDecimal = "HexDecimal";
        public const string Bit = "Bit";
        public const string VisibleString = "VisibleString";
    }
    /// <summary>
    /// File names only, with no folder; case differs between entries (Error.ico versus onload.ico),
    /// which matters on case-sensitive file systems.
    /// </summary>
    public class StatusImages
    {
        public const string Error = "Error.ico";
        public const string Warning = "Warning.ico";
        public const string Edit = "Edit.ico";
        public const string Onload = "onload.ico";
        public const string Onread = "onread.ico";
    }

    /// <summary>
    /// Event names as text, each equal to its constant name.
    /// </summary>
    public class DTMBOEvents
    {
        public const string LanguageChanged = "LanguageChanged";
        public const string OnlineStateChanged = "OnlineStateChanged";
        public const string UploadFinished = "UploadFinished";
    }
}
