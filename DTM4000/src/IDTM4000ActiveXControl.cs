using System.Runtime.InteropServices;
using SOLRELIO.Core;
using DPI.DTM;

namespace DTM4000
{
    /// <summary>
    /// ActiveX control interface for DTM's user interface control.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("5754B2EF-A308-48D0-8839-027CC648BA66")]
    public interface IDTM4000ActiveXControl : IDeviceDTMActiveXControl
    {
        /// <summary>
        /// Notification from scripting engine about data binding events
        /// </summary>
        /// <param name="eventName">String parameter that identifies the DataBinding event example "Logger_Props".</param>
        /// <param name="eventParameter">Event Parameter string specific to data binding event.</param>
        void NotifyDTMBOEvent(string eventName, string eventParameter);
    }
}
