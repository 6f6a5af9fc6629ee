namespace DPI.DTM
{
    /// <summary>
    /// Constants of the FDT documents the DTM builds.
    /// </summary>
    public class DTMResource
    {
        /// <summary>
        /// Release number of the FDT 1.2 version the DTM works with: FDT 1.2.0 has no device type
        /// ids in DtmDeviceType, FDT 1.2.1 has them.
        /// </summary>
        public enum FdtReleaseVersion
        {
            FDT12 = 0,
            FDT121 = 1
        }
    }
}
