using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace DPI.DTM.Parsers
{
    /// <summary>
    /// The DTM type information document (GetInformation).
    /// </summary>
    public class DtmInformation : FdtXmlParser
    {
        /// <summary>
        /// fdtReleaseVersion is the FDT release the document is built for
        /// (DTMResource.FdtReleaseVersion); subclasses use it when adding device types.
        /// </summary>
        public DtmInformation(string schemaPath, int fdtReleaseVersion, IDPIPackage package, ILogger logger)
            : base(schemaPath, package, logger)
        {
        }

        /// <summary>
        /// Writes the FDT version into the FDTVersion element.
        /// </summary>
        public bool UpdateFDTVersion(int major, int minor, int release, int build)
        {
            XElement version = GetElement("FDTVersion");
            return UpdateAttribute("major", major.ToString(), version) &&
                   UpdateAttribute("minor", minor.ToString(), version) &&
                   UpdateAttribute("release", release.ToString(), version) &&
                   UpdateAttribute("build", build.ToString(), version);
        }
    }
}
