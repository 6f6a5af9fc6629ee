/*
 * Extends DtmInformation to fill in the DtmDeviceType element for one device definition.
 * GetDtmDeviceType finds the element whose deviceTypeId and subDeviceType attributes equal the
 * definition's DeviceTypeCode and SerialNumber. Unless the stored FDT release is FDT 1.2,
 * AddDeviceDtmType writes dtmDevTypeID chosen by variant and dtmDevTypeIDVersion taken from
 * DeviceType. It then updates the path attribute of the element's DeviceIcon child.
 */
using SOLRELIO.Core;
using DPI.DTM.Parsers;
using SOLRELIO.Util;
using System.IO;
using System.Xml.Linq;
using SOLRELIO.Common;
using DTM4000;

namespace DTM4000
{
    public class Zendazo4000DtmInformation : DtmInformation
    {
        #region Member variables
        /// <summary>
        /// Kept so AddDeviceDtmType can decide whether to write the device type ID attributes.
        /// </summary>
        private int _FdtReleaseVersion;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for Zendazo4000DtmInformation
        /// </summary>
        /// <param name="schemaPath">Path for the FDT schema</param>
        /// <param name="fdtReleaseVersion">FDT Release Version</param>
        /// <param name="package">Instance of DPIPackage</param>
        /// <param name="logger">Instance of ILogger</param>
        public Zendazo4000DtmInformation(string schemaPath, int fdtReleaseVersion, IDPIPackage package, ILogger logger)
            : base(schemaPath, fdtReleaseVersion, package, logger)
        {
            _FdtReleaseVersion = fdtReleaseVersion;
        }
        #endregion

        #region Methods
        /// <summary>
        /// To add Device DTM type
        /// </summary>
        /// <param name="deviceDefinition">Device definition</param>
        /// <param name="deviceIconPath">Device icon path</param>
        /// <param name="dtmDevTypeID">DTM device type id</param>
        /// <param name="deviceTypeInfo">Device type info</param>
        /// <param name="deviceTypeInfoPath">Device type info path</param>
        /// <returns>true if success</returns>
        public bool AddDeviceDtmType(DeviceDefinition deviceDefinition,
                                               string deviceIconPath,
                                                string dtmDevTypeID,
                                                string deviceTypeInfo = null,
                                                string deviceTypeInfoPath = null)
        {
            bool success = false;

            // A null definition returns false before any XML is touched.
            if (deviceDefinition == null)
            {
                _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType: Failed to Add Device DTM types. DTM Device definition is Null.", LogType.ERROR);
                return success;
            }

            // SerialNumber is matched against the subDeviceType attribute, so it selects the
            // variant entry.
            XElement dtmDeviceType = GetDtmDeviceType(deviceDefinition.DeviceTypeCode, deviceDefinition.SerialNumber);
            if (dtmDeviceType == null)
            {
                _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType: Failed to Add Device DTM types. DTM Device definition is Null.", LogType.ERROR);
                return success;
            }

            // Under FDT 1.2 neither ID attribute is written, and success is still false when the
            // icon step runs.
            if (_FdtReleaseVersion != (int)DPI.DTM.DTMResource.FdtReleaseVersion.FDT12)
            {
                // SerialNumber picks the ID: "40" maps to _DtmDevTypeID4000 and "45" to
                // _DtmDevTypeIDTT. Any other value, including null, maps to _DtmDevTypeIDDP.
                if (deviceDefinition.SerialNumber == "40")
                {
                    success = base.AddAttribute("dtmDevTypeID", DtmDevTypeIDs._DtmDevTypeID4000, dtmDeviceType);
                }
                else if (deviceDefinition.SerialNumber == "45")
                {
                    success = base.AddAttribute("dtmDevTypeID", DtmDevTypeIDs._DtmDevTypeIDTT, dtmDeviceType);
                }
                else
                {
                    success = base.AddAttribute("dtmDevTypeID", DtmDevTypeIDs._DtmDevTypeIDDP, dtmDeviceType);
                }

                // A failed attribute is only logged. Each later step overwrites success, so the
                // return value reflects the last step that ran, not all of them.
                if (!success)
                {            
                    _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType: Failed to Add the dtmDevTypeID attribute", LogType.ERROR);
                }

                // An empty DeviceType stops here and returns the dtmDevTypeID result, leaving the
                // icon path unchanged.
                if (string.IsNullOrEmpty(deviceDefinition.DeviceType))
                {
                    _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType: Failed to Add Device DTM type. DeviceType attribute not found in device registry.", LogType.ERROR);
                    return success;
                }

                success = base.AddAttribute("dtmDevTypeIDVersion", deviceDefinition.DeviceType, dtmDeviceType);
                if (!success)
                {
                    _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType : Failed to Add the dtmDevTypeIDVersion attribute", LogType.ERROR);
                }
            }

            // A missing DeviceIcon child returns whatever the previous step left. Under FDT 1.2
            // that is false; otherwise it is the dtmDevTypeIDVersion result, which may be true.
            XElement deviceIcon = base.GetElement("fdt:DeviceIcon", dtmDeviceType);
            if (deviceIcon == null)
            {
                _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType : Failed to Create the fdt:DeviceIcon attribute, Returning False", LogType.ERROR);
                return success;
            }

            // The path attribute is updated rather than added, and this result becomes the
            // method's return value.
            success = base.UpdateAttribute("path", deviceIconPath, deviceIcon);
            if (!success)
            {
                _Log.Error("Zendazo4000DtmInformation :: AddDeviceDtmType : Failed to Add path attribute", LogType.ERROR);
            }

            return success;
        }

        /// <summary>
        /// Method to get Dtm Device Type
        /// </summary>
        /// <param name="deviceTypeCode">string with device type code</param>
        /// <param name="subDeviceTypeCode">string with sub device type code</param>
        /// <returns>XElement</returns>
        public XElement GetDtmDeviceType(string deviceTypeCode, string subDeviceTypeCode)
        {
            // Returns null when the information has no DtmDeviceTypes element.
            XElement dtmDeviceTypes = base.GetElement("DtmDeviceTypes");
            if (dtmDeviceTypes == null)
            {
                return null;
            }
            XElement dtmDeviceType = null;

            //Find the corresponding DtmDeviceType instance from the collection.
            foreach (XElement item in dtmDeviceTypes.Elements())
            {
                string deviceTypeId = base.GetAttribute("deviceTypeId", item);
                string subDeviceType = base.GetAttribute("subDeviceType", item);

                // A child missing either attribute ends the whole search with null, even if a
                // later child would match.
                if (string.IsNullOrEmpty(deviceTypeId) || string.IsNullOrEmpty(subDeviceType))
                {
                    _Log.Error("Zendazo4000DtmInformation :: GetDtmDeviceType : Failed to get DtmDeviceTypeID, unable to retrieve device TypeID attribute", LogType.ERROR);
                    return null;
                }
                // String.Equals is ordinal and case-sensitive, and the first matching child wins.
                // A null code never matches, so the search then returns null.
                if (deviceTypeId.Equals(deviceTypeCode) && subDeviceType.Equals(subDeviceTypeCode))
                {
                    dtmDeviceType = item;
                    break;
                }
            }

            return dtmDeviceType;
        }
        #endregion
    }
}
