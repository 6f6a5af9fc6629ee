/*
 * Carries the settings for one HART parameter as properties, each tagged through ConfigXMLField
 * with the configuration attribute it is read from. Its members line up with the settable
 * properties of HartParameter, whose Pack and Unpack use the data type, length, bitmask, shifts,
 * bit position and process item name to choose an encoding and to merge bits into a shared process
 * value.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    public class HartParamDefinition : ConfigurationElement
    {
        #region Private Members
        private string _DataType = string.Empty;
        /// <summary>
        /// Index and Position start at -1 rather than 0, unlike the other numeric settings.
        /// </summary>
        private int _Index = -1;
        private int _Length = 0;
        private string _Group = string.Empty;
        /// <summary>
        /// HartParameter's Byte decoding masks and shifts only when its Bitmask is non-zero, so the
        /// default 0 leaves the received byte as read.
        /// </summary>
        private int _Bitmask = 0;
        private int _ShiftLeft = 0; //shiftLeft
        private int _ShiftRight = 0;
        private int _Position = -1;
        private bool _IsConstantParam = false;
        /// <summary>
        /// Zero-based bit index; HartParameter tests or sets the bit 1 &lt;&lt; BitPosition, so 3
        /// selects 0x08.
        /// </summary>
        private int _BitPosition = 0;
        private string _ProcessItemName = string.Empty;
        #endregion

        #region Public Members
        /// <summary>
        /// HartParameter switches on names such as Bit, Bool, Byte, Int8, Int16, UInt16, Int24,
        /// UInt24, Int32, UInt32, Float, Packed, String, Date, Time and HexDecimal; any other name
        /// makes its Unpack throw and its Pack log an error.
        /// </summary>
        [ConfigXMLField("dataType")]
        public virtual string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        [ConfigXMLField("index")]
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        [ConfigXMLField("position")]
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }


        [ConfigXMLField("length")]
        public int Length
        {
            get { return _Length; }
            set { _Length = value; }
        }

        [ConfigXMLField("group")]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }
        [ConfigXMLField("bitmask")]
        public int Bitmask
        {
            get { return _Bitmask; }
            set { _Bitmask = value; }
        }

        [ConfigXMLField("shiftLeft")]
        public int ShiftLeft
        {
            get { return _ShiftLeft; }
            set { _ShiftLeft = value; }
        }

        [ConfigXMLField("shiftRight")]
        public int ShiftRight
        {
            get { return _ShiftRight; }
            set { _ShiftRight = value; }
        }

        [ConfigXMLField("isConstantParam")]
        public bool IsConstantParam
        {
            get { return _IsConstantParam; }
            set { _IsConstantParam = value; }
        }

        [ConfigXMLField("bitPosition")]
        public int BitPosition
        {
            get { return _BitPosition; }
            set { _BitPosition = value; }
        }

        [ConfigXMLField("processItemName")]
        public virtual string ProcessItemName
        {
            get { return _ProcessItemName; }
            set { _ProcessItemName = value; }
        }

        /// <summary>
        /// Kept as text; HartParameter stores ScalingFactor and Operation, but neither its Pack nor
        /// its Unpack reads them.
        /// </summary>
        [ConfigXMLField("scalingFactor")]
        public string ScalingFactor
        {
            get { return _ScalingFactor; }
            set { _ScalingFactor = value; }
        }

        [ConfigXMLField("operation")]
        public string Operation
        {
            get { return _Operation; }
            set { _Operation = value; }
        }

        private string _ScalingFactor = string.Empty;
        private string _Operation = string.Empty;

        #endregion
    }
}
