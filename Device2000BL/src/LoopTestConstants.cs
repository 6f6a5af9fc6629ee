/*
 * Integer option codes for a loop test: fixed 4 mA, fixed 20 mA, another value, and ending the
 * test.
 */
namespace Device2000BL
{
    public class LoopTestConstants
    {
        #region Constants

        public const  int Fix4mAOption = 0;
        public const  int Fix20mAOption = 1;
        public const  int OtherOption = 2;
        public const  int EndOption = 3;
        #endregion
    }
}
