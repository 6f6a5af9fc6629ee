/*
 * The frame's side of the FDT interfaces: the container that the DTM reports to, and the HART
 * channel wired to the simulated transmitter. Every event is printed.
 */
using System;
using System.Threading;
using Jigfdt.Fdt100;
using HartTransmitter;

namespace Frame
{
    /// <summary>
    /// The frame container: receives the DTM's events and requests and prints them.
    /// </summary>
    public class FrameContainer : IFdtContainer, IDtmEvents, IFdtActiveX, IFdtDialog
    {
        /// <summary>
        /// Set when the DTM reports that an upload or download has finished.
        /// </summary>
        public readonly AutoResetEvent Finished = new AutoResetEvent(false);

        /// <summary>
        /// Called when the DTM asks the frame to save its dataset.
        /// </summary>
        public Action SaveHandler;

        /// <summary>
        /// The transmitter on the frame's channel; another master may write to it.
        /// </summary>
        public SimulatedTransmitter Transmitter;

        public bool SaveRequest(string systemTag)
        {
            Console.WriteLine("event: save request ({0})", systemTag);
            if (SaveHandler != null)
                SaveHandler();
            return true;
        }

        public string GetXmlSchemaPath(string systemTag)
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FrameSchemas") + System.IO.Path.DirectorySeparatorChar;
        }

        public void OnApplicationClosed(string invokeId) { Console.WriteLine("event: application closed ({0})", invokeId); }

        public void OnUploadFinished(string invokeId, bool success)
        {
            Console.WriteLine("event: upload finished ({0}): {1}", invokeId, success);
            Finished.Set();
        }

        public void OnDownloadFinished(string invokeId, bool success)
        {
            Console.WriteLine("event: download finished ({0}): {1}", invokeId, success);
            Finished.Set();
        }

        public void OnErrorMessage(string systemTag, string errorMessage) { Console.WriteLine("event: error: {0}", errorMessage); }

        public void OnStateChanged(string systemTag, int newState) { Console.WriteLine("event: state {0}", (DPI.DTM.DTMState)newState); }

        public void OnProgress(string systemTag, string title, int percentage, bool show) { }

        public void OnStartTransaction(string systemTag) { Console.WriteLine("event: audit sequence started"); }

        public void OnEndTransaction(string systemTag) { Console.WriteLine("event: audit sequence ended"); }

        public void OnAuditTrailEvent(string systemTag, string logEntry) { Console.WriteLine("event: audit trail: {0}", logEntry); }

        public bool CloseActiveXControlRequest(string invokeId) { Console.WriteLine("event: close control ({0})", invokeId); return true; }

        public string UserDialog(string messageType, string title, string message, string buttons, string defaultButton)
        {
            Console.WriteLine("dialog: {0}: {1}", title, message);
            return "Yes";
        }
    }

    /// <summary>
    /// The frame's HART channel: hands each transaction to the simulated transmitter and answers
    /// through the DTM's communication events.
    /// </summary>
    public class TransmitterChannel : IFdtCommunication
    {
        private readonly SimulatedTransmitter _Transmitter;
        private IFdtCommunicationEvents _Callback;

        public TransmitterChannel(SimulatedTransmitter transmitter)
        {
            _Transmitter = transmitter;
        }

        public bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId)
        {
            _Callback = callback;
            callback.OnConnectResponse(invokeId, true);
            return true;
        }

        public bool TransactionRequest(string invokeId, int commandNumber, byte[] requestData)
        {
            if (_Callback == null)
                return false;
            HartReply reply = _Transmitter.Transact(commandNumber, requestData);
            _Callback.OnTransactionResponse(invokeId, reply.ResponseCode, reply.Data);
            return true;
        }

        public bool DisconnectRequest(string invokeId)
        {
            IFdtCommunicationEvents callback = _Callback;
            _Callback = null;
            if (callback != null)
                callback.OnDisconnectResponse(invokeId);
            return true;
        }
    }
}
