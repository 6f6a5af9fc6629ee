using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Network
{
    /// <summary>
    /// The write half of the data source: each source writes the items to its own store.
    /// </summary>
    public abstract partial class DataSource
    {
        /// <summary>
        /// Writes the items, one result and one diagnostic info for each item, in order.
        /// </summary>
        public abstract StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos);
    }
}
