using System.Runtime.InteropServices;
using Jigfdt.Fdt100;

namespace DPI.DTM
{
    /// <summary>
    /// The device DTM business object as its base (DeviceDTMBase) sees it.
    /// </summary>
    [ComVisible(true)]
    public interface IDeviceDtm
    {
        /// <summary>
        /// Passes a DTM event (DTMBOEvents names) to the open user interfaces.
        /// </summary>
        void NotifyDTMEventToUI(string eventName, string eventParameter);
    }

    /// <summary>
    /// A DTM user interface control as the DTM keeps it (RegisterActiveX).
    /// </summary>
    [ComVisible(true)]
    public interface IDeviceDTMActiveXControl : IDtmActiveXControl
    {
        void NotifyDTMBOEvent(string eventName, string eventParameter);
    }
}
