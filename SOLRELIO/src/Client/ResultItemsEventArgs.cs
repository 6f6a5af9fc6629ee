using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Result items event argument.
    /// </summary>
    public class ResultItemsEventArgs
    {
        #region Constructors & Destructors

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="statusCode">Status code</param>
        /// <param name="results">Read result values.</param>
        /// <param name="diagnosticInfoColleciton">Diagnostic Information</param>
        public ResultItemsEventArgs(StatusCode statusCode, ItemResultCollection results,
            DiagnosticInfoCollection diagnosticInfoColleciton)
        {
            _StatusCode = statusCode;
            _itemResultCollection = results;
            _diagnosticInfoColleciton = diagnosticInfoColleciton;
        }

        #endregion Constructors & Destructors

        #region Getter Setters

        /// <summary>
        /// Holds the status code.
        /// </summary>
        public StatusCode StatusCode
        {
            get
            {
                return _StatusCode;
            }
        }

        /// <summary>
        /// Read result values.
        /// </summary>
        public ItemResultCollection ItemResultCollection
        {
            get
            {
                return _itemResultCollection;
            }
        }

        /// <summary>
        /// Diagnostic information.
        /// </summary>
        public DiagnosticInfoCollection DiagnosticInfoColleciton
        {
            get
            {
                return _diagnosticInfoColleciton;
            }
        }

        #endregion Getter Setters

        #region Private Data Members

        /// <summary>
        /// Status code.
        /// </summary>
        private StatusCode _StatusCode;

        /// <summary>
        /// Item result.
        /// </summary>
        private ItemResultCollection _itemResultCollection;

        /// <summary>
        /// Abstraction for a collection of <see cref="DiagnosticInfo"/> objects.
        /// </summary>
        private DiagnosticInfoCollection _diagnosticInfoColleciton;

        #endregion Private Data Members
    }
}
