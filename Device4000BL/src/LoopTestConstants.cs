namespace Device4000BL
{
    /// <summary>
    /// Represent all constants used for LoopTestCoda
    /// </summary>
    public class LoopTestConstants
    {
        /// <summary>
        /// Signal 4ma option for loopTest
        /// </summary>
        public const int Fix4mAOption = 0;
        /// <summary>
        /// Signal 20ma option for loopTest
        /// </summary>
        public const int Fix20mAOption = 1;
        /// <summary>
        /// Signal Other option for loopTest
        /// </summary>
        public const int OtherOption = 2;
        /// <summary>
        /// Signal End option for loopTest
        /// </summary>
        public const int EndOption = 3;

    }
}
