using System.Collections.Generic;
using SOLRELIO.Data;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Carries the free tank table's state between the tank linearization method pages (read,
    /// insert, delete, clear) and the mediator of the page that shows the table, which applies
    /// the pending operation named by FreeTankTableMethodName when that page is activated again.
    /// </summary>
    public static class FreeTankTableHelper
    {
        /// <summary>
        /// Rows of the table, as published by the table when its page was left.
        /// </summary>
        public static List<FreeTankDataItem> FreeTankDataItem = new List<FreeTankDataItem>();

        /// <summary>
        /// Row selected in the table when its page was left; -1 for none.
        /// </summary>
        public static int SeletcedTableIndex = -1;

        /// <summary>
        /// The pending operation: "ReadMethod", "ClearMethod", "InsertRowMethod",
        /// "DeleteRowMethod", "WriteMethod" or empty.
        /// </summary>
        public static string FreeTankTableMethodName = string.Empty;

        /// <summary>
        /// Names of the X variables (key) and Y variables (value) read by the read method, in row
        /// order.
        /// </summary>
        public static Dictionary<List<string>, List<string>> FreeTankVariableList;

        /// <summary>
        /// Values read by the read or clear method.
        /// </summary>
        public static ItemValueResultCollection ReadItemValueList;
    }
}
