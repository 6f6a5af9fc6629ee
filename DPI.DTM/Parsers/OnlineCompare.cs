using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace DPI.DTM.Parsers
{
    /// <summary>
    /// The online compare result document (GetOnlineCompare): the compare result flag, one status
    /// entry per difference, or a communication error.
    /// </summary>
    public class OnlineCompare : FdtXmlParser
    {
        public OnlineCompare(string schemaPath, IDPIPackage package, ILogger logger)
            : base(schemaPath, package, logger)
        {
        }

        /// <summary>
        /// Adds a difference: the variable and its two values as text.
        /// </summary>
        public bool SetStatusEntry(int index, string name, string values)
        {
            XElement entries = GetElement("StatusEntries");
            if (entries == null)
            {
                return false;
            }
            AddChild(entries, "StatusEntry", "index", index.ToString(), "name", name, "values", values);
            return true;
        }

        /// <summary>
        /// Records why the compare could not be done (unknownError, noConnection, abort).
        /// </summary>
        public bool SetCommunicationError(string reason, string description)
        {
            XElement compare = GetElement("OnlineCompare");
            if (compare == null)
            {
                return false;
            }
            AddChild(compare, "CommunicationError", "reason", reason, "description", description);
            return true;
        }

        /// <summary>
        /// Sets the compare result flag ("equal").
        /// </summary>
        public bool SetStatusFlag(string flag)
        {
            return UpdateAttribute("compareResult", flag, GetElement("OnlineCompare"));
        }
    }
}
