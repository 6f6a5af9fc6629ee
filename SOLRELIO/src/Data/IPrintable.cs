namespace SOLRELIO.Data
{
    /// <summary>
    /// interface contains properties for printing..
    /// </summary>
    public interface IPrintable
    {
        #region IPrintable Members

        /// <summary>
        /// property which returns true if printing is required, else false.
        /// </summary>
        bool IsPrintable { get; }

        /// <summary>
        /// receives printing title
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// returns the text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// returns the status string (can potentially be 'Normal', 'High', 'Low' , etc).
        /// </summary>
        string Status { get; }

        /// <summary>
        /// returns the item description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// property which recieves the item name.
        /// </summary>
        string ItemName { get; set; }

        /// <summary>
        /// returns the unit code for the item.
        /// </summary>
        int UnitCode { get; }

        /// <summary>
        /// returns the unit text.
        /// </summary>
        string UnitText { get; }

        /// <summary>
        /// returns the unit description.
        /// </summary>
        string UnitDescription { get; }

        #endregion

        }
}
