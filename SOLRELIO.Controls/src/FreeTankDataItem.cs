namespace SOLRELIO.Controls
{
    /// <summary>
    /// One row of the free tank linearization table: an X value and its Y value.
    /// </summary>
    public class FreeTankDataItem
    {
        public FreeTankDataItem(TankDataItem xValueItem, TankDataItem yValueItem)
        {
            XValueItem = xValueItem;
            YValueItem = yValueItem;
        }

        public TankDataItem XValueItem { get; set; }

        public TankDataItem YValueItem { get; set; }
    }
}
