/*
 * Lets a HART device DTM talk to its device over the channel given by SetCommunication. GoOnline
 * passes this object with ConnectRequest, so the answer arrives in OnConnectResponse, which
 * records the result and releases the thread blocked in GoOnline. Only after a successful connect
 * is the device validated and the status set to Connected. CloseChannel waits the same way for
 * OnDisconnectResponse. Transaction answers are handed to the data source made by
 * CreateOnlineDataSource.
 */
using System.Threading;
using DPI.DTM;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace DPI.HARTDTM
{
    /// <summary>
    /// Device DTM base for a HART device reached through the frame's communication channel: the
    /// online device's commands go out as channel transactions (FdtHartDataSource), going online
    /// connects the channel and validates the device, going offline disconnects it.
    /// </summary>
    public class HartDeviceDTMBase : DeviceDTMBase, IFdtCommunicationEvents
    {
        #region Members
        private IFdtCommunication _Communication;
        private FdtHartDataSource _HartDataSource;
        private ManualResetEvent _ConnectResponse = new ManualResetEvent(false);
        private ManualResetEvent _DisconnectResponse = new ManualResetEvent(false);
        /// <summary>
        /// Volatile so the result written in OnConnectResponse is seen by the thread that wakes in
        /// GoOnline.
        /// </summary>
        private volatile bool _IsChannelConnected;
        #endregion

        public HartDeviceDTMBase(ILogger logger, IDPIPackage package, string dtmDevTypeID, string activeXProgID)
            : base(logger, package, dtmDevTypeID, activeXProgID)
        {
        }

        protected override IDataSource CreateOnlineDataSource()
        {
            _HartDataSource = new FdtHartDataSource(_Container, _Log) { Communication = _Communication };
            return _HartDataSource;
        }

        public override bool SetCommunication(IFdtCommunication communication)
        {
            _Communication = communication;
            if (_HartDataSource != null)
            {
                _HartDataSource.Communication = communication;
            }
            return true;
        }

        public override bool GoOnline(string invokeId)
        {
            if (_ConnectionStatus == CommunicationStatus.Connected)
            {
                return true;
            }
            // InitState means no dataset is loaded yet; connecting needs both a dataset and a
            // channel.
            if (_DtmState == DTMState.InitState || _Communication == null)
            {
                ReportErrorToFrame("HartDeviceDTMBase :: GoOnline : No dataset or no communication channel.");
                return false;
            }

            // Both are cleared before the request, so an earlier signal cannot end the wait at
            // once and a timeout is not read as a success.
            _IsChannelConnected = false;
            _ConnectResponse.Reset();
            // Fails in three cases, tested in this order: the channel refuses the request, no
            // answer arrives within ConnectionTimeOut, or the answer reports failure.
            if (!_Communication.ConnectRequest(this, invokeId) || !_ConnectResponse.WaitOne(ConnectionTimeOut) || !_IsChannelConnected)
            {
                ReportErrorToFrame("HartDeviceDTMBase :: GoOnline : The connection to the device failed.");
                return false;
            }

            if (!ValidateDevice())
            {
                // The channel is open by now, so it is closed again rather than left connected
                // while the status stays unconnected.
                CloseChannel(invokeId);
                return false;
            }
            SetConnectionStatus(CommunicationStatus.Connected);
            return true;
        }

        public override bool GoOffline(string invokeId)
        {
            if (_ConnectionStatus == CommunicationStatus.Connected)
            {
                CloseChannel(invokeId);
                SetConnectionStatus(CommunicationStatus.NoConnection);
            }
            return true;
        }

        /// <summary>
        /// Disconnects the channel and forgets the values read from the device.
        /// </summary>
        private void CloseChannel(string invokeId)
        {
            _DisconnectResponse.Reset();
            // The wait happens only when the request was accepted; a timeout is logged, but the
            // device is still disconnected below.
            if (_Communication.DisconnectRequest(invokeId) && !_DisconnectResponse.WaitOne(DisConnectionTimeOut))
            {
                _Log.Error("HartDeviceDTMBase :: CloseChannel : No answer to the disconnect", LogType.Communication);
            }
            _OnlineDevice.Disconnect();
        }

        #region IFdtCommunicationEvents
        public void OnConnectResponse(string invokeId, bool success)
        {
            _IsChannelConnected = success;
            _ConnectResponse.Set();
        }

        public void OnTransactionResponse(string invokeId, byte responseCode, byte[] data)
        {
            if (_HartDataSource != null)
            {
                // Answers that arrive before CreateOnlineDataSource has run are dropped.
                _HartDataSource.OnTransactionResponse(invokeId, responseCode, data);
            }
        }

        public void OnDisconnectResponse(string invokeId)
        {
            _DisconnectResponse.Set();
        }
        #endregion
    }
}
