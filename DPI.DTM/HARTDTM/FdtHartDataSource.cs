using System;
using System.Collections.Generic;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace DPI.HARTDTM
{
    /// <summary>
    /// The HART data source whose commands leave through the frame's communication channel. A
    /// command's query holds [cmd] or [0x1F, hi, lo] and then the request bytes; it goes out as
    /// one transaction (command number, request bytes), and the transaction's response completes
    /// the command's AsyncQueryResult with the data bytes and the response code as status.
    /// </summary>
    public class FdtHartDataSource : HartDataSource
    {
        /// <summary>
        /// HART command 31: the next two bytes hold a command number above 255.
        /// </summary>
        private const byte ExtendedCommand = 0x1F;

        private Dictionary<string, AsyncQueryResult> _PendingTransactions = new Dictionary<string, AsyncQueryResult>();

        public FdtHartDataSource(IDPIContainer container, ILogger logger)
            : base(container, logger)
        {
        }

        /// <summary>
        /// The frame's channel; without one every command fails.
        /// </summary>
        public IFdtCommunication Communication { get; set; }

        public override IAsyncResult ExecuteCommand(IChannelQuery query)
        {
            AsyncQueryResult result = new AsyncQueryResult();
            byte[] request = query == null ? null : query.Data as byte[];
            IFdtCommunication communication = Communication;
            if (request == null || request.Length == 0 || communication == null)
            {
                _Log.Error("FdtHartDataSource :: ExecuteCommand : No request or no communication channel", LogType.Communication);
                return Complete(result, StatusCode.Bad, null);
            }

            int header = 1;
            int commandNumber = request[0];
            if (commandNumber == ExtendedCommand && request.Length >= 3)
            {
                header = 3;
                commandNumber = (request[1] << 8) | request[2];
            }
            byte[] requestData = new byte[request.Length - header];
            Array.Copy(request, header, requestData, 0, requestData.Length);

            string invokeId = Guid.NewGuid().ToString();
            lock (_PendingTransactions)
            {
                _PendingTransactions[invokeId] = result;
            }
            if (!communication.TransactionRequest(invokeId, commandNumber, requestData))
            {
                _Log.Error(string.Format("FdtHartDataSource :: ExecuteCommand : The channel refused command {0}", commandNumber), LogType.Communication);
                TakePending(invokeId);
                return Complete(result, StatusCode.Bad, null);
            }
            return result;
        }

        /// <summary>
        /// The channel's answer to a transaction.
        /// </summary>
        public void OnTransactionResponse(string invokeId, byte responseCode, byte[] data)
        {
            AsyncQueryResult result = TakePending(invokeId);
            if (result == null)
            {
                _Log.Error(string.Format("FdtHartDataSource :: OnTransactionResponse : No transaction {0}", invokeId), LogType.Communication);
                return;
            }
            Complete(result, new StatusCode(responseCode), data);
        }

        private AsyncQueryResult TakePending(string invokeId)
        {
            AsyncQueryResult result;
            lock (_PendingTransactions)
            {
                if (_PendingTransactions.TryGetValue(invokeId, out result))
                {
                    _PendingTransactions.Remove(invokeId);
                }
            }
            return result;
        }

        private static AsyncQueryResult Complete(AsyncQueryResult result, StatusCode status, byte[] data)
        {
            result.Response = new ChannelResponse { Data = data, StatusCode = status };
            result.IsCompleted = true;
            return result;
        }
    }
}
