/*
 * Groups named constants: three device name strings, two integer software revision values, and two
 * result codes for a trim method's passed parameter being too large or too small.
 */
namespace SOLRELIO.Controls
{
    public struct Device4000Series
    {
        public const string HART4000Device = "Zendazo Series 4000 HART";

        public const string HART4000TTDevice = "Zendazo Series TT-4000 HART";

        public const string HART4000DPDevice = "Zendazo Series DP-4000 HART";
    }

    public struct SoftwareRevisionNumber
    {
        public const int HART4000Device = 40;

        public const int HART4000DPDevice = 50;
    }

    public struct DATrimMethodConstants
    {
        public const int PassedParameterTooLarge = 3;
        public const int PassedParameterTooSmall = 4;
    }
}
