/*
 * Stands in for the FDT 1.x interop assembly (Jigfdt.Fdt100): the frame's side. The frame's
 * container object implements IFdtContainer and, on the same object, IDtmEvents, IFdtActiveX and
 * IFdtDialog; the DTM and its controls cast the container to reach them.
 */
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame container given to the DTM in IDtm.Environment.
    /// </summary>
    public interface IFdtContainer
    {
        /// <summary>
        /// Asks the frame to save the dataset of the DTM named by systemTag (the frame then calls
        /// IPersistXML.Save).
        /// </summary>
        bool SaveRequest(string systemTag);

        /// <summary>
        /// Folder of the frame's FDT XML schemas, ending with a separator.
        /// </summary>
        string GetXmlSchemaPath(string systemTag);
    }

    /// <summary>
    /// Events of the DTM to the frame.
    /// </summary>
    public interface IDtmEvents
    {
        void OnApplicationClosed(string invokeId);
        void OnUploadFinished(string invokeId, bool success);
        void OnDownloadFinished(string invokeId, bool success);
        void OnErrorMessage(string systemTag, string errorMessage);

        /// <summary>
        /// newState is the DTM's state as a number.
        /// </summary>
        void OnStateChanged(string systemTag, int newState);

        /// <summary>
        /// Progress of a running operation; show is false when it has ended.
        /// </summary>
        void OnProgress(string systemTag, string title, int percentage, bool show);

        /// <summary>
        /// Start and end of an audit trail transaction (one sequence of changes).
        /// </summary>
        void OnStartTransaction(string systemTag);
        void OnEndTransaction(string systemTag);

        /// <summary>
        /// One audit trail entry (FDT audit trail XML).
        /// </summary>
        void OnAuditTrailEvent(string systemTag, string logEntry);
    }

    /// <summary>
    /// Closing of a DTM user interface, asked by the control.
    /// </summary>
    public interface IFdtActiveX
    {
        bool CloseActiveXControlRequest(string invokeId);
    }

    /// <summary>
    /// A message box shown by the frame for the DTM. Returns the name of the button chosen
    /// (OK, Cancel, Yes, No ...).
    /// </summary>
    public interface IFdtDialog
    {
        string UserDialog(string messageType, string title, string message, string buttons, string defaultButton);
    }
}
