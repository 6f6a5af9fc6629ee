/*
 * Stands in for the FDT 1.x interop assembly (Jigfdt.Fdt100): the interfaces through which the
 * frame drives a device DTM business object and its user interface. Plain .NET interfaces with the
 * members called here; strings carry FDT XML documents.
 */
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Start-up, type information, functions, communication and release of a DTM.
    /// </summary>
    public interface IDtm
    {
        /// <summary>
        /// First call: the frame names the DTM instance and hands over its container.
        /// </summary>
        bool Environment(string systemTag, IFdtContainer container);

        /// <summary>
        /// Starts a new dataset for the device type named by deviceType (the DTM name).
        /// </summary>
        bool InitNew(string deviceType);

        /// <summary>
        /// Tells the DTM the level of the current user.
        /// </summary>
        bool Config(FDTUserLevel userLevel);

        /// <summary>
        /// Returns the DTM type information (FDT DtmInformation XML).
        /// </summary>
        string GetInformation();

        /// <summary>
        /// Returns the functions (user interfaces) the DTM offers as FDT XML.
        /// </summary>
        string GetFunctions();

        /// <summary>
        /// Hands the DTM the communication channel that reaches its device.
        /// </summary>
        bool SetCommunication(IFdtCommunication communication);

        /// <summary>
        /// Asks the DTM to stop its work before it is released.
        /// </summary>
        bool PrepareToRelease();

        /// <summary>
        /// Releases everything the DTM holds; the object is not used afterwards.
        /// </summary>
        bool ReleaseDtm();
    }

    /// <summary>
    /// Device identification for the frame's scan and device assignment.
    /// </summary>
    public interface IDtmInformation2
    {
        string GetDeviceIdentificationInformation(string request, string protocolId);
    }

    /// <summary>
    /// Access to the device: going online (connect), going offline, upload and download.
    /// Upload and download report their end through IDtmEvents.
    /// </summary>
    public interface IDtmOnlineParameter
    {
        bool GoOnline(string invokeId);
        bool GoOffline(string invokeId);
        bool UploadRequest(string invokeId);
        bool DownloadRequest(string invokeId);
    }

    /// <summary>
    /// Online compare of the dataset with the device.
    /// </summary>
    public interface IDtmOnlineDiagnosis
    {
        string Compare();
    }

    /// <summary>
    /// Documentation (print report) for a print function.
    /// </summary>
    public interface IDtmDocumentation
    {
        string GetDocumentation(string functionCall);
    }

    /// <summary>
    /// Which ActiveX control the frame creates for a function.
    /// </summary>
    public interface IDtmActiveXInformation
    {
        string GetActiveXProgId(string functionCall);
    }

    /// <summary>
    /// Saving and loading the dataset through an XML string.
    /// </summary>
    public interface IPersistXML
    {
        string Save();
        bool Load(string xmlDocument);
    }

    /// <summary>
    /// The DTM's user interface control, created by the frame from the ProgId.
    /// </summary>
    public interface IDtmActiveXControl
    {
        bool Init(string invokeId, string functionCall, IDtm dtm);
        bool PrepareToRelease();
    }
}
