/*
 * Reads the device's identity over the online connection. It asks for three named items in one
 * read, then builds a DeviceIdentity by parsing each returned value as an integer. Anything it
 * cannot parse keeps a placeholder default. If there is no device or the read fails, it returns
 * null. The last successfully parsed software revision is also kept in a static field that all
 * instances share.
 */
using System;
using System.Linq;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
   
namespace DTM2000
{
    public class DTM2000DeviceFinder
    {
        protected SOLRELIO.Util.ILogger _Log;

        private SOLRELIO.Device.IServerDevice _Device;

        /// <summary>
        /// Shared by every instance and every thread. It changes only when a revision is parsed
        /// successfully, and otherwise keeps the value from an earlier read.
        /// </summary>
        public static int _SoftwareRevision;

        public DTM2000DeviceFinder( SOLRELIO.Device.IServerDevice device, SOLRELIO.Util.ILogger log )
        {
            _Log = log;
            _Device = device;
        }


        /// <summary>
        /// Returns null when no device was given or when the read status is not good. Otherwise it
        /// returns an identity, which may still hold placeholder values.
        /// </summary>
        public SOLRELIO.Common.DeviceIdentity Find()
        {
            SOLRELIO.Common.DeviceIdentity identity = null;

            if( _Device == null )
            {
                return identity;
            }

            ItemValueResultCollection itemValues = null;
            DiagnosticInfoCollection diagInfo = null;

            // These item names have to match the names searched for in the results below. A result
            // whose name differs is treated as not read.
            ItemCollection argItems = new ItemCollection();
            argItems.Add( new Item( "Manufacturer" ) );
            argItems.Add( new Item( "DeviceType" ) );
            argItems.Add( new Item( "SoftwareRevision" ) );

            OperationContext ctx = new OperationContext
            {
                OperationMode = OperationMode.Online
            };

            // All three items are requested in online mode in a single read, and the result is
            // used only if StatusCode.IsGood accepts the status.
            if( StatusCode.IsGood( _Device.Read( ctx, argItems, out itemValues, out diagInfo ) ) )
            {
                // Placeholders stay in place for any item that is missing or cannot be parsed. A
                // read that returns no values therefore gives vendor -1, type -1 and revision 1.
                identity = new DeviceIdentity { VendorCode = -1, DeviceTypeCode = -1, SoftwareRevision = 1, BoardType = -1 };

                if( itemValues == null )
                {
                    return identity;
                }

                //ManufacturerCode..................
                ItemValueResult itemValue = itemValues.Where( I => I.Name == "Manufacturer" ).FirstOrDefault();

                if( itemValue != null )
                {
                    // Parse infomation.
                    int code = -1;
                    // The value's text must be a decimal integer. For example, "38" gives 38,
                    // while "abc" fails the parse and leaves the vendor code at -1.
                    if( Int32.TryParse( itemValue.Value.ToString(), out code ) )
                    {
                        identity.VendorCode = code;
                    }
                    else
                    {
                        _Log.Error( "DTM2000DeviceFinder :: Find : Failed to convert the vendor code value {0}" + itemValue.Value.ToString(), SOLRELIO.Util.LogType.FILE );
                    }
                }
                else
                {
                    _Log.Error( "DTM2000DeviceFinder :: Find : Failed to read the Vendor code value.", SOLRELIO.Util.LogType.FILE );
                }
               
                //DeviceType........
                itemValue = itemValues.Where( D => D.Name == "DeviceType" ).FirstOrDefault();

                if( itemValue != null )
                {
                    int code = -1;
                    if( Int32.TryParse( itemValue.Value.ToString(), out code ) )
                    {
                        identity.DeviceTypeCode = code;
                    }
                    else
                    {
                        _Log.Error( "DTM2000DeviceFinder :: Find : Failed to convert the Device Type Code value {0}" + itemValue.Value.ToString(), SOLRELIO.Util.LogType.FILE );
                    }
                }
                else
                {
                    _Log.Error( "DTM2000DeviceFinder :: Find : Failed to read the Device Type code value.", SOLRELIO.Util.LogType.FILE );
                }

                //Software Version.........
                itemValue = itemValues.Where( S => S.Name == "SoftwareRevision" ).FirstOrDefault();

                if( itemValue != null )
                {
                    // Parse infomation.
                    int version = -1;
                    if( Int32.TryParse( itemValue.Value.ToString(), out version ) )
                    {
                        // One parsed value updates both the returned identity and the shared
                        // static revision.
                        _SoftwareRevision = identity.SoftwareRevision = version;
                    }
                    else
                    {
                        _Log.Error( "DTM2000DeviceFinder :: Find : Failed to convert the Software Revision value {0}" + itemValue.Value.ToString(), SOLRELIO.Util.LogType.FILE );
                    }
                }
                else
                {
                    _Log.Error( "DTM2000DeviceFinder :: Find : Failed to read the software revision value.", SOLRELIO.Util.LogType.FILE );
                }
            }
            return identity;
        }
    }
}
