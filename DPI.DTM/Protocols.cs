using System.ComponentModel;

namespace DPI.DTM
{
    /// <summary>
    /// Protocols the DTM serves; the description is the FDT protocol identifier the frame uses.
    /// </summary>
    public enum Protocols
    {
        /// <summary>
        /// HART; the description is the FDT HART protocol category.
        /// </summary>
        [Description("{036D1498-387B-11D4-86E1-00E0987270B9}")]
        HART,

        /// <summary>
        /// Identification without HART (the wireless identification document).
        /// </summary>
        [Description("NoHart")]
        NoHart
    }
}
