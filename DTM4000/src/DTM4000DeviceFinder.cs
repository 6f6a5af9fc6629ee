/*
 * Reads a device's manufacturer, device type and software revision in one offline read and turns
 * them into a DeviceIdentity for the device validation in Device4000ConfigDTM. A finder is bound
 * to one device and logger at construction, and each Find call performs a fresh read. The parsed
 * revision is also copied to the public static _SoftwareRevision, which all finders share, so the
 * last successful parse anywhere overwrites it.
 */
using SOLRELIO.Data;
using SOLRELIO.Common;
using System.Linq;
using SOLRELIO.Util;
using SOLRELIO.Device;

namespace DTM4000
{
    /// <summary>
    /// Definition for DTM Device Finder class
    /// </summary>
    public class DTM4000DeviceFinder
    {
        #region Members
        /// <summary>
        /// logger
        /// </summary>
        protected ILogger _Log;
       
        /// <summary>
        /// Variable to store device
        /// </summary>
        private IServerDevice _Device;

        /// <summary>
        /// Soft Revision
        /// </summary>
        public static int _SoftwareRevision;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DTM4000DeviceFinder"/> class.
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="log">logger instance</param>
        public DTM4000DeviceFinder(IServerDevice device, ILogger log)
        {
            this._Log = log;
            this._Device = device;
            
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Find the Device Identity
        /// </summary>
        /// <returns></returns>
        public DeviceIdentity Find()
        {
            DeviceIdentity identity = null;
            
            // A finder built without a device returns null.
            if (this._Device == null)
            {
                return identity;
            }

            ItemValueResultCollection values = null;
            DiagnosticInfoCollection di = null;

            //Create item collection to be read
            ItemCollection items = new ItemCollection();
            // Results are looked up by these item names later, so their order here does not
            // matter.
            items.Add(new Item("SoftwareRevision"));
            items.Add(new Item("Manufacturer"));
            items.Add(new Item("DeviceType"));

            OperationContext context = new OperationContext()
            {
                OperationMode = OperationMode.OFFLINE
            };

            // Only a good read status creates an identity; otherwise null is returned.
            if (SOLRELIO.Common.StatusCode.IsGood(_Device.Read(context, items, out values, out di)))
            {
                // These fallbacks remain for any item that is missing or not numeric. The codes
                // stay -1 and then fail the vendor and type match. The revision stays 1 and is
                // still range-checked as revision 1.
                identity = new DeviceIdentity()
                {
                    VendorCode = -1,
                    DeviceTypeCode = -1,
                    SoftwareRevision = 1,
                    BoardType = -1

                };

                // A good read with no values still returns the all-fallback identity rather than
                // null.
                if (values == null)
                {
                    return identity;
                }
               
                // FirstOrDefault takes the first result with a matching name, so a later duplicate
                // is ignored.
                ItemValueResult value = values.Where(I => I.Name == "Manufacturer").FirstOrDefault();
                if (value != null)
                {
                    int manufacturerId = -1;
                    // Only plain decimal text parses. "38" gives 38, while text such as "0x26" or
                    // an empty value fails and leaves the -1 fallback.
                    if (int.TryParse(value.Value.ToString(), out manufacturerId))
                    {
                        identity.VendorCode = manufacturerId;
                    }
                    else
                    {
                        _Log.Error("DTM4000DeviceFinder :: Find : Failed to convert the vendor code value {0}" + value.Value.ToString(), LogType.ERROR);
                    }
                }
                else
                {
                    _Log.Error("DTM4000DeviceFinder :: Find : Failed to read the Vendor code value.", LogType.ERROR);
                }

                value = values.Where(D => D.Name == "DeviceType").FirstOrDefault();
                if (value != null)
                {
                    int deviceTypeCode = -1;
                    if (int.TryParse(value.Value.ToString(), out deviceTypeCode))
                    {
                        identity.DeviceTypeCode = deviceTypeCode;
                    }
                    else
                    {
                        _Log.Error("DTM4000DeviceFinder :: Find : Failed to convert the Device Type Code value {0}" + value.Value.ToString(), LogType.ERROR);
                    }
                }
                else
                {
                    _Log.Error("DTM4000DeviceFinder :: Find : Failed to read the Device Type code value.", LogType.ERROR);
                }

                value = values.Where(S => S.Name == "SoftwareRevision").FirstOrDefault();
                if (value != null)
                {
                    int softwareRevision = -1;
                    if (int.TryParse(value.Value.ToString(), out softwareRevision))
                    {
                        // The chained assignment stores the revision in this identity and in the
                        // shared static field; a failed parse changes neither.
                        _SoftwareRevision = identity.SoftwareRevision = softwareRevision;
                    }
                    else
                    {
                        _Log.Error("DTM4000DeviceFinder :: Find : Failed to convert the Software Revision value {0}" + value.Value.ToString(), LogType.ERROR);
                    }
                }
                else
                {
                    _Log.Error("DTM4000DeviceFinder :: Find : Failed to read the software revision value.", LogType.ERROR);
                }
            }

            return identity;
        }
        #endregion
    }
}
