/*
 * Declares the dual COM interface through which the UI device reaches the hosting DTM component.
 * Every structured value crosses it as a string. Callers serialize operation contexts, item lists
 * and parameter lists to text. The DTM replies with serialized result collections,
 * MessageBoxResult names, or integer codes that the caller casts to StatusCode. DTM2000UIDevice
 * uses Read, Write, GetDTMData, SetDTMData, ShowUserDialog, AuditTrailEvent, CancelRequests and
 * both cache methods. The other members serve registered ActiveX controls, channel data and audit
 * sequences.
 */
using DPI.DTM;
using Jigfdt.Fdt100;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DTM2000
{
    /// <summary>
    /// The interface is dual and has a fixed GUID, so COM clients can bind to it by interface ID or
    /// call its members by name through IDispatch. Changing the GUID or the member order breaks
    /// clients that were built against the existing layout.
    /// </summary>
    [ComVisible(true), Guid("A7C67B2B-B269-405D-B4E7-EF8F26ADA130"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface I2000DeviceDTM : IDeviceDtm
    {
        /// <summary>
        /// Registers the Active X
        /// </summary>
        /// <param name="invokeID">Invoke ID</param>
        /// <param name="activeXCtrl">ActiveX Control may be Frame or Span or MethodButton</param>
        void RegisterActiveX(string invokeID, IDeviceDTMActiveXControl activeXCtrl);

        /// <summary>
        /// UnRegisters the Active X
        /// </summary>
        /// <param name="invokeID">Invoke ID</param>
        void UnRegisterActiveX(string invokeID);

        /// <summary>
        /// Read Function for the Client Device
        /// </summary>
        /// <param name="context">contains operation Context</param>
        /// <param name="itemsToRead">ItemsToRead for reading</param>
        /// <param name="result">Result of the Read</param>
        /// <param name="diagInfo">Diagnostic Information</param>
        /// <returns>Return the StatusCode</returns>
        Int32 Read(string context, string itemsToRead, out string result, out string diagInfo);

        /// <summary>
        /// Write Function for the Client Device
        /// </summary>
        /// <param name="context">contains operation Context</param>
        /// <param name="itemsToWrite">List of ItemsToWrite</param>
        /// <param name="results">Results</param>
        /// <param name="diagInfo">Diagnostic Information</param>
        Int32 Write(string context, string itemsToWrite, out string results, out string diagInfo);

        /// <summary>
        /// ShowUserDialog.show the Dialog Message
        /// </summary>
        /// <param name="msgType">message type</param>
        /// <param name="title">title of the dialog</param>
        /// <param name="msgContent">content of the message</param>
        /// <param name="msgButtons">message button</param>
        /// <param name="msgDefaultButton">default button</param>
        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);

        /// <summary>
        /// Get Device data as and when is required, without the need to access the device physically.
        /// </summary>
        /// <param name="parameterName">Parameter Name</param>
        /// <param name="extendedData">Optional Parameters for getting the parameters</param>
        /// <returns>Returns the device data as string</returns>
        string GetDTMData(string parameterName, string extendedData = "");

        /// <summary>
        /// Set the DTM Data to the UI DLL
        /// </summary>
        /// <param name="parameterName">Parameter Name</param>
        /// <param name="value">Value to be set</param>
        void SetDTMData(string parameterName, string value);
		
        /// <summary>
        /// Channel data is addressed by parameter path, protocol id and channel name, and is
        /// returned as a single string.
        /// </summary>
        string GetChannelData(string parameterPath, string protocolId, string channelName);
		
        /// <summary>
        /// Channel parameters are passed in as XML text, and the call reports its outcome as a
        /// boolean.
        /// </summary>
        bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML);
		
		/// <summary>
		///  get the abstruct gui for the specified device
		/// </summary>
        IFdtContainer GetFrameContainer();

        /// <summary>
        /// Used to begin a variable audit trail sequence. 
        /// </summary>
        /// <returns>true if Begin is successful else fasle</returns>
        bool StartAuditSequence();
        
        /// <summary>
        /// Used to end the variable audit trail sequence. 
        /// </summary>
        /// <returns>true if End is successful else false</returns>
        bool EndAuditSequence();

        /// <summary>
        /// To log Audit event
        /// </summary>
        /// <param name="logEntry">Audit trail entry to log</param>
        void AuditTrailEvent(string logEntry);
        
        /// <summary>
        /// Log the message in log file.
        /// </summary>
        /// <param name="logType">Type of message</param>
        /// <param name="message">Message to Log</param>
        void Log(string logType, string message);
        
        /// <summary>
        /// To cancel all the device communication.
        /// </summary>
        /// <param name="sessionID">UserSession ID</param>
        /// <param name="ignoreWriteRequests">Flag to ignore write requests</param>
        void CancelRequests(string sessionID, bool ignoreWriteRequests = true);

        /// <summary>
        /// Expires every cached value. DTM2000UIDevice.ExpireCache returns this result directly to
        /// its own caller.
        /// </summary>
        bool ExpireCache();

        /// <summary>
        /// Takes the parameter names as one serialized List&lt;string&gt;, in the form that
        /// DTM2000UIDevice.ExpireCacheParameters produces.
        /// </summary>
        bool ExpireCacheParameters(string parameters);

    }
}
