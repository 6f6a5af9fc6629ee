using System;
using SOLRELIO.Common;


namespace SOLRELIO.Print
{
    /// <summary>
    /// This Interface represents a device reprot
    /// </summary>
    public interface IDeviceReport : IDisposable
    {
        /// <summary>
        /// This Interface method is used to provide the resources required by report
        /// </summary>
        /// <returns></returns>
        bool Initialize(string templatePath);
        /// <summary>
        /// This Interface method Builds the device report data based on the print
        /// definition
        /// </summary>
        /// <param name="printGroup"> Print Definition</param>
        /// <returns>Report</returns>
        string Build(PrintDefinition printGroup);
    }
}
