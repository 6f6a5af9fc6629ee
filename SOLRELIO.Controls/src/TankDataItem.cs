namespace SOLRELIO.Controls
{
    /// <summary>
    /// One value of the free tank linearization table: the device variable it belongs to and its
    /// value.
    /// </summary>
    public class TankDataItem
    {
        public TankDataItem(string dataItemName, double value)
        {
            DataItemName = dataItemName;
            Value = value;
        }

        /// <summary>
        /// Name of the device variable, e.g. FreeTankValuesX3.
        /// </summary>
        public string DataItemName { get; set; }

        public double Value { get; set; }
    }
}
