/*
 * Holds fixed identifier strings and display names for three transmitter variants.
 * Zendazo4000DtmInformation picks one of the three IDs by variant, and the first equals
 * Device4000ConfigDTM's COM Guid apart from letter case.
 */
namespace DTM4000
{
    /// <summary>
    /// Defines the device type IDs supported by the ZENDAZO Transmitter DTM
    /// </summary>
    public class DtmDevTypeIDs
    {
        /// <summary>
        /// IDs
        /// </summary>
        public const string _DtmDevTypeID4000 = "6668e230-4b8b-4ecb-95c2-955d8c015803";
        public const string _DtmDevTypeIDTT = "76E19DC1-2E79-4E3D-A5DE-D8CA3C0516D1";
        public const string _DtmDevTypeIDDP = "B4233D74-8C67-44A8-873D-5C140B319BAD";

    }
    public class DtmNames
    {
        public const string _Dtm4000Name = "Zendazo Series 4000 HART";
        public const string _DtmTTName = "Zendazo Series TT-4000 HART";
        public const string _DtmDPName = "Zendazo Series DP-4000 HART";
    }
}
