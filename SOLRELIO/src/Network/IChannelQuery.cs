/*
 * Contract for a channel request bundling data, operation context, async result and a write flag.
 */
using SOLRELIO.Common;
using System;
namespace SOLRELIO.Network
{
    public interface IChannelQuery
    {
        object Data { get; set; }
        IAsyncResult AsyncResult { get; set; }
        OperationContext Context { get; set; }
        bool IsWriteRequest { get; set; }
    }
}
