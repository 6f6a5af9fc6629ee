/*
 * Fills the audit trail document: each AddVariableEvent appends one entry under the loaded
 * VariableEvents element.
 */
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace DPI.DTM.Parsers
{
    /// <summary>
    /// The audit trail entry of changed variables (GetVariableAuditTrail).
    /// </summary>
    public class VariableAuditTrail : FdtXmlParser
    {
        public VariableAuditTrail(string schemaPath, IDPIPackage package, ILogger logger)
            : base(schemaPath, package, logger)
        {
        }

        public bool AddVariableEvent(string name, string oldValue, string newValue)
        {
            XElement events = GetElement("VariableEvents");
            if (events == null)
            {
                return false;
            }
            // Missing values are written as empty attributes by AddChild, so every entry has all
            // three.
            AddChild(events, "VariableEvent", "name", name, "oldValue", oldValue, "newValue", newValue);
            return true;
        }
    }
}
