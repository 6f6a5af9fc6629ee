/*
 * Stands in for the FDT 1.x interop assembly (Jigfdt.Fdt100): the HART communication channel the
 * frame hands the DTM (IDtm.SetCommunication), and the events through which the channel answers.
 * A channel may answer inside the request call or later from another thread.
 */
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame's communication channel to one HART device.
    /// </summary>
    public interface IFdtCommunication
    {
        /// <summary>
        /// Opens the connection; the answer comes through callback.OnConnectResponse, and every
        /// later answer of the channel through the same callback.
        /// </summary>
        bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId);

        /// <summary>
        /// Sends one HART command: its number and the request data bytes.
        /// </summary>
        bool TransactionRequest(string invokeId, int commandNumber, byte[] requestData);

        /// <summary>
        /// Closes the connection; the answer comes through OnDisconnectResponse.
        /// </summary>
        bool DisconnectRequest(string invokeId);
    }

    /// <summary>
    /// Answers of the communication channel.
    /// </summary>
    public interface IFdtCommunicationEvents
    {
        void OnConnectResponse(string invokeId, bool success);

        /// <summary>
        /// The device's answer to a transaction: HART response code and the data bytes (for
        /// commands above 255 starting with the two-byte command echo).
        /// </summary>
        void OnTransactionResponse(string invokeId, byte responseCode, byte[] data);

        void OnDisconnectResponse(string invokeId);
    }
}
