using System;
using System.Runtime.InteropServices;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Represents the diagnostic info property for a property in OPC UA
    /// Refer DotNetReferenceStack, Opc.Ua.ServiceResult
    /// </summary>
    public class DiagnosticInfo : IFormattable
    {
        #region member fields

        private Object _Data;
        #endregion
        
        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DiagnosticInfo()
        {
            UID = Guid.NewGuid();
            StatusCode = SOLRELIO.Common.StatusCode.Good;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="statusCode">Status Code</param>
        /// <param name="nameSpaceUri">NameSpaceUri</param>
        /// <param name="symbolicId">SymbolicId</param>
        public DiagnosticInfo(StatusCode statusCode, int nameSpaceUri, int symbolicId)
        {
            StatusCode = statusCode; 
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="statusCode">Status Code</param>
        /// <param name="nameSpaceUri">NameSpaceUri</param>
        /// <param name="symbolicId">SymbolicId</param>
        /// <param name="addtionalInfo">AdditionalInfo</param>
        public DiagnosticInfo(StatusCode statusCode, int nameSpaceUri, int symbolicId, string addtionalInfo)
        {
            AdditionalInfo = addtionalInfo;
            StatusCode = statusCode; 
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="statusCode">Status Code</param>
        /// <param name="nameSpaceUri">NameSpaceUri</param>
        /// <param name="symbolicId">SymbolicId</param>
        public DiagnosticInfo(int statusCode, int nameSpaceUri, int symbolicId)
        {
            StatusCode = new StatusCode(statusCode); 
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="statusCode">Status Code</param>
        /// <param name="nameSpaceUri">NameSpaceUri</param>
        /// <param name="symbolicId">SymbolicId</param>
        /// <param name="addtionalInfo">AdditionalInfo</param>
        public DiagnosticInfo(int statusCode, int nameSpaceUri, int symbolicId, string addtionalInfo)
        {
            StatusCode = new StatusCode(statusCode);
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            AdditionalInfo = addtionalInfo;
            UID = Guid.NewGuid();
        }

        public DiagnosticInfo(StatusCode statusCode)
        {
            StatusCode = statusCode;
            if (SOLRELIO.Common.StatusCode.IsError(statusCode))
            {
                AdditionalInfo = "AppErrorCode : " + statusCode.Code + "Classification : " + statusCode.Classification + "Message" + statusCode.Message + "SpecErrorCode" + statusCode.SpecErrorCode;
            }
            UID = Guid.NewGuid();
        }

        public DiagnosticInfo(int statusCode)
        {
            StatusCode = new StatusCode(statusCode);
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DiagnosticInfo(StatusCode statusCode, string additionalInfo)
        {
            StatusCode = statusCode;
            AdditionalInfo = additionalInfo;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DiagnosticInfo(int statusCode, string additionalInfo)
        {
            StatusCode = new StatusCode(statusCode);
            AdditionalInfo = additionalInfo;
            UID = Guid.NewGuid();
        }

        #endregion

        #region Public Properties 

        /// <summary>
        /// UID
        /// </summary>
        private Guid UID { get; set; }

        public string PropertyString { get; set; }

        /// <summary>
        /// AdditionalInfo
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// InnerDiagnosticInfo
        /// </summary>
        public DiagnosticInfo InnerDiagnosticInfo { get; set; }

        /// <summary>
        /// StatusCode
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// NamespaceUri
        /// </summary>
        public int NamespaceUri {get;set;}

        /// <summary>
        /// SymbolicId
        /// </summary>
        public int SymbolicId { get; set; }

        /// <summary>
        /// LocalizedText
        /// </summary>
        public int LocalizedText { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        public object Data 
        {
            get
            {
                return _Data;
            }

            set
            {
                _Data = value;
            }
        }

        /// <summary>
        /// Gets or sets the last error information.
        /// </summary>
        public string ErrorInfo { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Generates a human readable string for the object.
        /// </summary>
        /// <param name="format">
        /// The format string. The only valid value is "C" for a compact string.
        /// </param>
        /// <param name="formatProvider">
        /// A localized format provided. This parameter is ignored.
        /// </param>
        /// <returns>A human readable string that describes the validation results.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            Util.Guard.StringNotNullOrEmpty(format,"format");

            if (format != "C")
            {
                throw new FormatException("Invalid format string");
            }

            return String.Format("{0}:{1:C}", AdditionalInfo, InnerDiagnosticInfo);           
        }
        #endregion
        
    }//DiagnosticInfo
}
