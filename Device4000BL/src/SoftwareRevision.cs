namespace Device4000BL
{
    /// <summary>
    /// Represents software revision of device4000.
    /// </summary>
    /// 
    public class SoftwareRevision
    {
        public const int HART4000Device = 40;
        public const int HART4000TTDevice = 45;
        public const int HART4000DPDevice = 50;
    }
}
