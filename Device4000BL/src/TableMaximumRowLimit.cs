namespace Device4000BL
{
    /// <summary>
    /// Represents the maximum table row limits.
    /// </summary>
    public class TableMaximumRowLimit
    {
        public const int HART4000Device = 71;
        public const int HART4000DPDevice = 51;
    }
}
