/*
 * Wraps a numeric status with an optional message, a device-specific error code and a
 * classification; code 0 means good and any other code means an error. Instances can be created
 * implicitly from an int, compared with unsigned values and ordered by code. The static IsGood and
 * IsError queries test the zero rule.
 */
using System;


namespace SOLRELIO.Common
{
    public class StatusCode
    {
        private int _Code;
        private string _Message;
        private int _SpecErrorCode;
        private string _Classification;

        public int Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        public int SpecErrorCode
        {
            get { return _SpecErrorCode; }
            set { _SpecErrorCode = value; }
        }
        public string Classification
        {
            get { return _Classification; }
            set { _Classification = value; }
        }

        public StatusCode()
        {

        }
        public StatusCode(int code)
        {
            _Code = code;
        }
        public StatusCode(int code, string message)
        {
            _Code = code;
            _Message = message;
        }
        /// <summary>
        /// Info-classified definitions map to the good code 0, so callers treat them as success,
        /// while SpecErrorCode keeps the definition's own code. For example, an Info entry with
        /// code 12 yields Code 0 and SpecErrorCode 12.
        /// </summary>
        public StatusCode(ErrorDefinition errDefn)
        {
            _Code = errDefn.Classification == "Info" ? StatusCode.Good.Code : errDefn.Code;
            _SpecErrorCode = errDefn.Code;
            this.Classification = errDefn.Classification;
            this.Message = errDefn.MessageID;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equality stays reference-based, so two instances with the same Code are not Equal;
        /// compare codes or use IsGood and IsError instead.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public static bool operator !=(StatusCode a, UInt32 b)
        {
            return a.Code != (Int64)b;
        }
        /// <summary>
        /// Only comparison against an unsigned value is overloaded; the int code is widened to
        /// Int64 so both sides compare without wrapping.
        /// </summary>
        public static bool operator ==(StatusCode a, UInt32 b)
        {
            return a.Code == (Int64)b;
        }
        public static bool operator <(StatusCode a, StatusCode b)
        {
            return a._Code < b._Code;
        }
        public static bool operator >(StatusCode a, StatusCode b)
        {
            return a._Code > b._Code;
        }
        #region Type Conversion Operators
        public static explicit operator UInt32(StatusCode code)
        {
            return (UInt32)code.Code;
        }
        /// <summary>
        /// Lets methods that return StatusCode return a bare int such as 5100.
        /// </summary>
        public static implicit operator StatusCode(int code)
        {
            return new StatusCode(code);
        }
        #endregion
        /// <summary>
        /// Good and Bad build a new instance on every access, so changing one does not affect later
        /// uses.
        /// </summary>
        public static StatusCode Good
        {
            get
            {
                return new StatusCode(0);
            }
        }

        public static StatusCode Bad
        {
            get
            {
                return new StatusCode(5100);
            }
        }

        /// <summary>
        /// HART response codes on which a method asks for the value again:
        /// passed parameter too large (3) and too small (4).
        /// </summary>
        public const int Request_Rejected = 3;
        public const int Device_Busy = 4;
        #region Status code query functions
        public static bool IsGood(StatusCode code)
        {
            return code.Code == 0;
        }
        public static bool IsGood(UInt32 code)
        {
            return code == 0;
        }

        public static bool IsError(StatusCode code)
        {
            return code.Code != 0;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("Status : {0}, {1}, {2} ", _Code, _SpecErrorCode, _Message);
        }
    }
}
