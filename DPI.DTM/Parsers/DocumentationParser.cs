using System.Xml.Linq;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace DPI.DTM.Parsers
{
    /// <summary>
    /// The documentation (print report) document (GetDocumentation): a header naming the report
    /// and the DTM, then the print groups with the text of each print item.
    /// </summary>
    public class DocumentationParser : FdtXmlParser
    {
        private DeviceDTMBase _Dtm;

        public DocumentationParser(DeviceDTMBase dtm, ILogger logger)
            : base(dtm.FrameSchemaPath, dtm.Package, logger)
        {
            _Dtm = dtm;
        }

        public bool SetHeader(PrintDefinition printDefinition)
        {
            XElement header = GetElement("Header");
            if (header == null || printDefinition == null)
            {
                return false;
            }
            header.SetAttributeValue("id", printDefinition.ID ?? string.Empty);
            header.SetAttributeValue("title", _Dtm.GetLocalizedString(printDefinition.Label));
            header.SetAttributeValue("dtmName", _Dtm.DtmName ?? string.Empty);
            header.SetAttributeValue("systemTag", _Dtm.SystemTag ?? string.Empty);
            return true;
        }

        /// <summary>
        /// Adds the group tree with the items as they were read and returns the document.
        /// </summary>
        public string BuildReport(PrintGroup printGroup)
        {
            XElement report = GetElement("Report");
            if (report != null && printGroup != null)
            {
                AddGroup(report, printGroup);
            }
            return Build();
        }

        private void AddGroup(XElement parent, PrintGroup printGroup)
        {
            XElement group = AddChild(parent, "Group", "name", printGroup.Name, "label", printGroup.Label);
            foreach (IPrintItem item in printGroup.Items)
            {
                AddChild(group, "Item", "name", item.Name, "label", item.Label, "value", item.Value, "unit", item.Unit, "description", item.Description);
            }
            foreach (PrintGroup subGroup in printGroup.Groups)
            {
                AddGroup(group, subGroup);
            }
        }
    }
}
