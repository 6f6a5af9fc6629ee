/*
 * Adds an outcome to an item value: a StatusCode, which starts at code 0 from its field
 * initializer, and optional diagnostic info. Constructors that take no status code leave that
 * initial code in place. IsSuccess reports whatever StatusCode.IsGood says about the current code.
 */
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Data{
    public class ItemValueResult : ItemValue
    {
        public StatusCode StatusCode {
            get { return m_StatusCode; } 
            set { m_StatusCode = value; }
        }

        public DiagnosticInfo DiagnosticInfo {
            get { return m_DiagnosticInfo;  }
            set { m_DiagnosticInfo = value; }
        }
    
        private StatusCode m_StatusCode = new StatusCode(0);
    
        private DiagnosticInfo m_DiagnosticInfo;

        public ItemValueResult() 
            : base() { StatusCode = 0; }

        public ItemValueResult(ItemIdentifier item)
            : base(item) { }

        public ItemValueResult(string name)
            : base (new ItemIdentifier(name)) { }

        public ItemValueResult(ItemValue item)
            : base(item) { }

        /// <summary>
        /// base(item) binds to the ItemValue copy constructor, so value, timestamp, unit and label
        /// are copied along with status and diagnostics.
        /// </summary>
        public ItemValueResult (ItemValueResult item) : base (item) {
            if (item != null) {
                StatusCode = item.StatusCode;
                DiagnosticInfo = item.DiagnosticInfo;
            }
        }

        /// <summary>
        /// The int code is assigned straight to the StatusCode property, which relies on a
        /// conversion from int to StatusCode.
        /// </summary>
        public ItemValueResult (string itemName, int statusCode) :base (itemName) {
            StatusCode = statusCode;
        }

        public ItemValueResult (string itemName, int statusCode, DiagnosticInfo diagnosticInfo) 
            :base (itemName) {
            StatusCode = statusCode;
            m_DiagnosticInfo = diagnosticInfo;
        }

        public ItemValueResult (ItemIdentifier item, int statusCode) :base (item) {
            StatusCode = statusCode;
        }

        public ItemValueResult (ItemIdentifier item, int statusCode, DiagnosticInfo diagnosticInfo) 
            :base (item) {
            StatusCode = statusCode;
            m_DiagnosticInfo = diagnosticInfo;
        }

        public bool IsSuccess() {
            if (StatusCode.IsGood(StatusCode)) { return true; }
            return false;
        }   

        public override string ToString() {
            // Unlike ItemValue.ToString, this puts " = " between name and value, giving "Temp =
            // 21".
            return Name + " = " + (Value == null ? "Null" : Value.ToString());
        }
    }
}
