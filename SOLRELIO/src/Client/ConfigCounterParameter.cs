namespace SOLRELIO.Client
{
    /// <summary>
    /// Parameter for Config Counter Transaction.
    /// </summary>
    public class ConfigCounterParameter
    {
        /// <summary>
        /// Parameter Name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Current Value
        /// </summary>
        public int Value
        {
            get;
            set;
        }
    }
}
