/*
 * Declares the COM-visible dual interface through which the FDT frame and the scripting engine
 * reach the 4000 device DTM. It extends IDeviceDtm with ActiveX registration, string-based item
 * read and write, dialogs, DTM and channel data, auditing, logging, request cancellation and cache
 * expiry.
 */
using System.Runtime.InteropServices;

using Jigfdt.Fdt100;

using DPI.DTM;

namespace DTM4000
{
    /// <summary>
    /// Interface of the 4000 Device DTM for scripting engine and FDT Application (Frame).
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("5A7F5713-AB31-4337-92EC-960ADED5FDD7")]
    public interface I4000DeviceDTM : IDeviceDtm
    {
        void RegisterActiveX(string invokeID, IDeviceDTMActiveXControl activeXCtrl);
        void UnRegisterActiveX(string invokeID);
        /// <summary>
        /// The context and the items cross COM as strings, and the results and diagnostics come
        /// back through the two out strings.
        /// </summary>
        int Read(string context, string itemsToRead, out string result, out string diagInfo);
        int Write(string context, string itemsToWrite, out string results, out string diagInfo);
        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);
        string GetDTMData(string parameterName, string extendedData = "");
        void SetDTMData(string parameterName, string value);
        string GetChannelData(string parameterPath, string protocolId, string channelName);
        bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML);
        IFdtContainer GetFrameContainer();
        bool StartAuditSequence();
        bool EndAuditSequence();
        void AuditTrailEvent(string logEntry);
        void Log(string logType, string message);
        /// <summary>
        /// ignoreWriteRequests is true when the caller leaves it out.
        /// </summary>
        void CancelRequests(string sessionID, bool ignoreWriteRequests = true);
        bool ExpireCache();
        bool ExpireCacheParameters(string parameters);
    }
}
