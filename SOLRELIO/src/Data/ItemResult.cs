/*
 * Extends Item with a status code, a diagnostic text and a Result value that raises a change
 * notification when set. The constructors copy from an identifier, an item or another ItemResult,
 * and some take the status as an integer.
 */
using System;

namespace SOLRELIO.Data
{
    public class ItemResult : Item
    {
        public ItemResult() { }
        public ItemResult(ItemIdentifier item) : base(item) { }

        public ItemResult(ItemIdentifier item, Int32 statusCode) : base(item)
        {
            // The integer is cast straight to StatusCode, with no range check here.
            StatusCode = (SOLRELIO.Common.StatusCode)statusCode;
        }
        
        public ItemResult(Item item) : base(item) { }

        public ItemResult(Item item, Int32 statusCode): base(item)
        {
            StatusCode = (SOLRELIO.Common.StatusCode)statusCode;
        }

        public ItemResult(ItemResult item): base(item)
        {
            // A null source leaves the status and diagnostic text at their defaults. Result is
            // never copied from the source.
            if (item != null)
            {
                m_StatusCode = item.StatusCode;
                DiagnosticInfo = item.DiagnosticInfo;
            }
        }

        public object Result
        {
            get { return _result; }
            set 
            { 
                _result = value;
                // Only Result raises OnPropertyChanged; setting StatusCode or DiagnosticInfo sends
                // no notification.
                OnPropertyChanged("Result");
            }
        }

        private object _result; //Stores the values
        private String m_DiagnosticInfo; //Dignostic Information
        private SOLRELIO.Common.StatusCode m_StatusCode; 

        public string DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set { m_DiagnosticInfo = value; }
        }

        public SOLRELIO.Common.StatusCode StatusCode
        {
            get { return m_StatusCode; }
            set { m_StatusCode = value; }
        }
    }
}
