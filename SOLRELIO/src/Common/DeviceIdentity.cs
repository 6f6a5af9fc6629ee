/*
 * Keeps a device's parameters as string key/value pairs in the inherited NamedProperties
 * dictionary and exposes typed properties that read and write fixed keys such as PORT, ADDRESS and
 * VENDOR. Every value is stored as text: integer and boolean setters write Convert.ToString
 * output, and getters parse it back, giving -1 for unparsable integers and Guid.Empty for
 * malformed UIDs. Both constructors make sure a HOST and a non-empty UID are present. The static
 * ToString writes entries in the same Key=Value; form that Split reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Device Identity Holds all the Device Parameters
    /// </summary>
    [Serializable]
    public class DeviceIdentity : NamedProperties
    {
        /// <summary>
        /// Builds an identity from text such as "PORT=COM1;ADDRESS=5;X": the text is split on ';'
        /// and each part on its first '=', so PORT gets "COM1", ADDRESS gets "5", and "X", having
        /// no '=', is dropped.
        /// </summary>
        public static DeviceIdentity Split( string connectionString )
        {
            Guard.ArgumentNotNullOrEmptyString( connectionString, "connectionString" );

            string[] strCollection = connectionString.Split( ';' );
            // The parameterless constructor has already set HOST and UID here, so HOST= or UID=
            // entries in the string replace the generated values.
            DeviceIdentity deviceParam = new DeviceIdentity();
            foreach( string each in strCollection )
            {
                // Splitting into at most two parts keeps any later '=' inside the value, so
                // "KEY=a=b" stores "a=b".
                string[] strPair = each.Split( new[] { '=' }, 2 );
                if( ( strPair != null ) && ( strPair.Length > 1 ) )
                {
                    // Assigning through the indexer means a repeated key keeps its last value.
                    deviceParam[ strPair[ 0 ] ] = strPair[ 1 ];
                }
            }

            return deviceParam;
        }

        #region Constructors

        /// <summary>
        /// Parameter-less constructor
        /// generates UID and hostname
        /// </summary>
        public DeviceIdentity()
        {
            Initialize();
        }

        /// <summary>
        /// Runs on each parameterless construction, so every new identity gets the local machine's
        /// host name and a fresh random UID.
        /// </summary>
        private void Initialize()
        {
            HostName = System.Net.Dns.GetHostName();
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="dictionary"></param>
        public DeviceIdentity( IDictionary<string, string> dictionary )
            : base( dictionary )
        {
            // HOST is filled only when it is absent or empty, so a host name from the passed
            // dictionary is kept.
            if( !ContainsKey( "HOST" ) || string.IsNullOrEmpty( this[ "HOST" ] ) )
                HostName = System.Net.Dns.GetHostName();
            // GetValueAsGuid gives Guid.Empty for a missing or malformed UID, so such an entry is
            // replaced by a new one.
            if( UID == Guid.Empty )
                UID = Guid.NewGuid();
        }

        #endregion

        #region Properties

        ///<summary>
        ///Unique ID for each device
        ///</summary>
        public Guid UID
        {
            get { return GetValueAsGuid( "UID" ); }
            // Stored with Guid.ToString, the 36-character hyphenated form, which is the only
            // length GetValueAsGuid will parse back.
            set { this[ "UID" ] = value.ToString(); }
        }

        /// <summary>
        /// Represents the Device ID in the Server Engine Database
        /// </summary>
        public string DeviceID
        {
            // GetFailSafeString returns an empty string when the key is absent, so this getter
            // does not fail on a missing entry.
            get { return GetFailSafeString( "DeviceID" ); }
            set { this[ "DeviceID" ] = value; }
        }

        /// <summary>
        /// Represents the port id to which this device instance is
        /// talking to in the Server Engine
        /// </summary>
        public string Port
        {
            get { return GetFailSafeString( "PORT" ); }
            set { this[ "PORT" ] = value; }
        }

        public string HostName
        {
            // Reads through this class's GetValueAsString, which indexes the key directly instead
            // of substituting an empty string the way GetFailSafeString does.
            get { return GetValueAsString( "HOST" ); }
            set { this[ "HOST" ] = value; }
        }

        /// <summary>
        /// Represents the Vendor ID of the device
        /// </summary>
        public int VendorCode
        {
            get { return GetValueAsInteger( "VENDOR" ); }
            set { this[ "VENDOR" ] = Convert.ToString( value ); }
        }

        /// <summary>
        /// Property to Get/Set the display name of the device
        /// </summary>
        public string DisplayName
        {
            get { return GetValueAsString( "DisplayName" ); }
            set { this[ "DisplayName" ] = value; }
        }


        public string DeviceName
        {
            get { return GetFailSafeString( "DEVICE_NAME" ); }
            set { this[ "DEVICE_NAME" ] = value; }
        }

        public string VendorName
        {
            get { return GetValueAsString( "VENDOR_NAME" ); }
            set { this[ "VENDOR_NAME" ] = value; }
        }

        /// <summary>
        /// Represents the Device Type ID of the device
        /// </summary>
        public int DeviceTypeCode
        {
            get { return GetValueAsInteger( "DEVICE_TYPE_CODE" ); }
            set { this[ "DEVICE_TYPE_CODE" ] = Convert.ToString( value ); }
        }
        
        public string DeviceTag
        {
            get { return GetFailSafeString( "DEVICE_TAG" ); }
            set { this[ "DEVICE_TAG" ] = value; }
        }

        public int SoftwareRevision
        {
            get { return GetValueAsInteger( "VERSION" ); }
            set { this[ "VERSION" ] = Convert.ToString( value ); }
        }

        public int MajorVersion
        {
            get { return GetValueAsInteger( "MAJORVERSION" ); }
            set { this[ "MAJORVERSION" ] = Convert.ToString( value ); }
        }

        public int MinorVersion
        {
            get { return GetValueAsInteger( "MINORVERSION" ); }
            set { this[ "MINORVERSION" ] = Convert.ToString( value ); }
        }

        public string VersionText
        {
            get { return GetFailSafeString( "VERSION_TEXT" ); }
            set { this[ "VERSION_TEXT" ] = value; }
        }

        public int BoardType
        {
            get { return GetValueAsInteger( "BoardType" ); }
            set { this[ "BoardType" ] = Convert.ToString( value ); }
        }

        public int Address
        {
            get { return GetValueAsInteger( "ADDRESS" ); }
            set { this[ "ADDRESS" ] = Convert.ToString( value ); }
        }

        public string ConnectionType
        {
            get { return GetFailSafeString( "CONNECTION_TYPE" ); }
            set { this[ "CONNECTION_TYPE" ] = value; }
        }

        public string DeviceModel
        {
            get { return GetFailSafeString( "DeviceModel" ); }
            set { this[ "DeviceModel" ] = value; }
        }

        public string DeviceType
        {
            get { return GetFailSafeString( "DeviceType" ); }
            set { this[ "DeviceType" ] = value; }
        }

        /// <summary>
        /// Represents the Device Information in a single text
        /// </summary>
        public string Text
        {
            get
            {
                String text = "";
                // Traced with ADDRESS "7", DEVICE_TAG "PUMP", DEVICE_TYPE_CODE "12" and
                // DeviceModel "X": the pieces are "007: ", "PUMP", ", 12" and " (X)", giving "007:
                // PUMP, 12 (X)"; an address or type code of -1 drops its piece and separator.
                text += Address == -1 ? "" : Address.ToString( "000" );
                text += Address == -1 ? "" : ": ";

                text += DeviceTag.ToString();
                text += DeviceTypeCode == -1 ? "" : ", ";
                text += DeviceTypeCode == -1 ? "" : DeviceTypeCode.ToString();

                // DeviceModel comes from GetFailSafeString, so the model suffix appears only when
                // that entry exists and is non-empty.
                if( ( DeviceModel != null ) && ( DeviceModel.Length > 0 ) )
                {
                    text = text + " (" + DeviceModel.ToString() + ")";
                }

                return text;
            }
        }


        public bool IsSupported
        {
            get { return ( GetValueAsBoolean( "ISSUPPORTED" ) ); }
            // Convert.ToString of a bool writes "True" or "False", which GetValueAsBoolean parses
            // back.
            set { this[ "ISSUPPORTED" ] = Convert.ToString( value ); }
        }
        #endregion

        /// <summary>
        /// Utility function returns a string representation of the IDictionary&lt;string,string&gt; using the Key=Value
        /// for all the elements of the collection
        /// </summary>
        /// <param name="namedProperties">DeviceIdentity</param>
        /// <returns>string</returns>
        public static string ToString( DeviceIdentity namedProperties )
        {
            Guard.CollectionNotNullOrEmpty( namedProperties, "namedProperties" );

            StringBuilder sb = new StringBuilder();
            // Each entry becomes Key=Value followed by ';', the last one included, so the result
            // can be read back by Split.
            foreach( KeyValuePair<string, string> each in namedProperties )
            {
                sb.Append( each.Key );
                sb.Append( "=" );
                sb.Append( each.Value );
                sb.Append( ";" );
            }

            return sb.ToString();
        }
        /// <summary>
        /// Converts the Key Value pair's value into Integer
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetValueAsInteger( string key )
        {
            int val;
            // Any text int.TryParse rejects, such as "" or "abc", yields -1, which Text treats as
            // no value.
            if( int.TryParse( this[ key ].ToString(), out val ) )
                return val;
            else
                return -1;
        }

        public bool GetValueAsBoolean( string key )
        {
            bool val = false;
            // bool.TryParse accepts "true" or "false" in any letter case; otherwise only the exact
            // text "1" counts as true, so "0", "yes" or "" give false.
            if( bool.TryParse( this[ key ].ToString(), out val ) )
                return val;
            else
                return this[ key ] == "1";
        }

        public string GetValueAsString( string key )
        {
            return Convert.ToString( this[ key ] );
        }

        public Guid GetValueAsGuid( string key )
        {
            Guid uid = Guid.Empty;
            // A null or empty key, or one not present, leaves value null and the result
            // Guid.Empty.
            string value = ( !string.IsNullOrEmpty( key ) && ContainsKey( key ) ) ? this[ key ] : null;
            // Only text as long as Guid.Empty.ToString(), 36 characters, is parsed; a parse
            // failure leaves uid as Guid.Empty.
            if( !string.IsNullOrEmpty( value ) && ( uid.ToString().Length == value.Length ) )
            {
                Guid.TryParse( value, out uid );
            }

            return uid;
        }
    }
}
