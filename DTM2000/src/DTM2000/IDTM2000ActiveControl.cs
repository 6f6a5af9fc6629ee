/*
 * Declares the COM-visible dual interface for ActiveX controls. It combines both control
 * interfaces with IDisposable and adds a named DTM event notification.
 */
namespace DTM2000
{
    using DPI.DTM;
    using Jigfdt.Fdt100;
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), Guid("EDF3B291-9078-408C-8B93-750009871794")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDTM2000ActiveControl : IDeviceDTMActiveXControl, IDisposable, IDtmActiveXControl
    {
        void NotifyDTMBOEvent(string eventName, string eventParameter);
    }
}
