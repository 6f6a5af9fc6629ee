/*
 * Holds one HART parameter's layout (name, data type, byte length, bit settings) and its current
 * Value, and converts between Value and a most-significant-first byte array with Pack and Unpack,
 * both chosen by the DataType string. Pack catches every failure inside its switch, logs it and
 * returns the array as far as it was filled, often all zero. Unpack has no such guard, so short
 * buffers, bad dates and unknown types throw to the caller. For Bit, and for Byte with a
 * ProcessItemName, Pack leaves the array untouched and merges into ProcessItemValue, which the
 * caller sets before and reads after.
 */
using System;
using System.Linq;
using System.Text;

namespace SOLRELIO.HART
{
    public class HartParameter : Core.IParameter
    {
        #region Private Members
        /// <summary>
        /// Name, DataType and Length are set only by the constructor; the other layout fields are
        /// assigned through properties afterwards.
        /// </summary>
        private string _Name = string.Empty;
        private string _DataType;
        private int _Length;
        private object _Value;
        private int _Position;
        /// <summary>
        /// Used on every Pack failure path, the catch block included, with no null check, so a null
        /// logger turns a logged failure into a NullReferenceException that escapes Pack.
        /// </summary>
        private SOLRELIO.Util.ILogger _Log = null;
        private string _Group = string.Empty;
        private int _Index = 0;
        private int _Bitmask = 0;
        private int _ShiftLeft; //shiftLeft
        private int _ShiftRight;
        private int _BitPosition = 0;
        /// <summary>
        /// Starts as a boxed 0, so a Bit pack with no earlier process value parses it as 0 and sets
        /// only the chosen bit.
        /// </summary>
        private object _ProcessItemValue = 0;
        private bool _IsConstantParam = false;
        private string _ProcessItemName;
        private string _ScalingFactor;
        private string _Operation;
        #endregion   

        #region IParameter Members
        public string Name {
            get
            {
                return _Name;
            }
        }

        public string DataType
        {
            get
            {
                return _DataType;
            }
        }

        public int Length
        {
            get
            {
                return _Length;
            }
        }

        /// <summary>
        /// Input to Pack, read through ToString and parsed per DataType, except that Bit needs a
        /// real bool; after Unpack it holds the decoded object, such as a bool, byte, int, uint,
        /// float, string or DateTime.
        /// </summary>
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
        public int Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
            }
        }

        public string Group
        {
            get { return _Group; }
            set { _Group = value; }
        }
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        /// <summary>
        /// Unpack masks the received Byte only when this is non-zero; Pack uses it to keep bits of
        /// the existing process value.
        /// </summary>
        public int Bitmask
        {
            get { return _Bitmask; }
            set { _Bitmask = value; }
        }
        public int BitPosition
        {
            get { return _BitPosition; }
            set { _BitPosition = value; }
        }
        /// <summary>
        /// Shared word that several Bit or Byte parameters can edit in turn: Pack reads it, changes
        /// its own bits and writes it back as an int.
        /// </summary>
        public object ProcessItemValue
        {
            get { return _ProcessItemValue; }
            set { _ProcessItemValue = value; }
        }
        public int ShiftLeft
        {
            get => _ShiftLeft;
            set => _ShiftLeft = value;
        }

        public int ShiftRight
        {
            get => _ShiftRight;
            set => _ShiftRight = value;
        }

        public bool IsConstantParam
        {
            get => _IsConstantParam;
            set => _IsConstantParam = value;
        }

        /// <summary>
        /// A non-empty name switches Byte packing from writing the array to merging into
        /// ProcessItemValue.
        /// </summary>
        public string ProcessItemName
        {
            get => _ProcessItemName;
            set => _ProcessItemName = value;
        }

        public string ScalingFactor
        {
            get => _ScalingFactor;
            set => _ScalingFactor = value;
        }

        public string Operation
        {
            get => _Operation;
            set => _Operation = value;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Pack allocates exactly length bytes, so length must fit the encoding that dataType
        /// selects.
        /// </summary>
        public HartParameter(string name, string dataType, int length,SOLRELIO.Util.ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _DataType = dataType;
            _Length = length;
        }
        #endregion

        #region IParameter Member

        /// <summary>
        /// Encodes Value into a new array of Length bytes, most significant byte first, according
        /// to DataType.
        /// </summary>
        public byte[] Pack()
        {

            byte[] data = new byte[_Length];
            // A null Value is logged and yields an all-zero array rather than an exception.
            if (_Value == null)
            {
                _Log.Error(string.Format("HartParameter:: Pack :Failed to pack the data. Value is null for the parameter {0}",_Name), Util.LogType.FILE);
                return data;
            }
            try
            {
                switch (_DataType)
                {
                    case "Bit":
                        // The cast throws if Value is not a boxed bool; the catch then logs it and
                        // the all-zero array is returned.
                        bool bitValue = (bool)_Value;
                        int param1 = bitValue ? 1 : 0;
                        int value = 0;
                        bool isParsed = Int32.TryParse(_ProcessItemValue.ToString(), out value);
                        if (!isParsed)
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to parse processItemValue for the Parameter {0}", _Name), Util.LogType.FILE);
                            break;
                        }
                        // Sets or clears one bit of the process value. Example: ProcessItemValue
                        // 0x05, BitPosition 3 and Value true give 0x0D; Value false on 0x0D gives
                        // 0x05 again.
                        int bitFlag = 1 << _BitPosition;
                        if (param1 == 1)
                        {
                            param1 = value | bitFlag;
                        }
                        else
                        {
                            param1 = value & (~bitFlag);
                        }
                        // The result goes only into ProcessItemValue; data stays all zero for a
                        // Bit parameter.
                        _ProcessItemValue = param1;
                        
                        break;
                    case "Bool":
                        bool boolValue = false;
                        if (!Boolean.TryParse(_Value.ToString(), out boolValue))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to bool type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data;
                        }
                        // Boolean.TryParse accepts True or False in any letter case; the flag
                        // lands in the first byte, so Length must be at least 1.
                        data[0] = boolValue ? (byte)1 : (byte)0;
                        break;
                    case "Byte":
                        byte tempByte = 0;
                        if (!byte.TryParse(_Value.ToString(), out tempByte))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data;
                        }
                        // With a process item the byte is merged into the shared process value
                        // instead of the array. Example: process value 0xF3, Bitmask 0x0F,
                        // ShiftLeft 4 and Value 5 give (0xF3 & 0x0F) | (5 << 4) = 0x53.
                        if (!string.IsNullOrEmpty(ProcessItemName) && _ProcessItemValue!= null)
                        {
                            value = 0;
                            isParsed = Int32.TryParse(_ProcessItemValue.ToString(), out value);
                            if (!isParsed)
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to parse processItemValue for the Parameter {0}", _Name), Util.LogType.FILE);
                                break;
                            }
                            int param = 0;
                            if (_Bitmask != 0)
                            {
                                param = (value & _Bitmask) | (tempByte << ShiftLeft);
                            }
                            _ProcessItemValue = param;
                        }
                        else
                        {
                            data[0] = tempByte;
                        }
                        break;
                    case "Int8":
                        sbyte tempSByte = 0;
                        if (!sbyte.TryParse(_Value.ToString(), out tempSByte))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Int8 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        // Widening to Int16 and reversing gives [high, low]; the low byte is the
                        // two's complement form of the sbyte, so -3 packs as 0xFD.
                        byte[] valueBytes = BitConverter.GetBytes((Int16)tempSByte);
                        Array.Reverse(valueBytes);
                        data[0] = valueBytes[1];
                        break;
                    case "Float":
                        float tempFloat = -1;
                        if (!float.TryParse(_Value.ToString(), out tempFloat))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Single type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        // Reversing the little-endian BitConverter output gives the IEEE 754 bytes
                        // most significant first; with Length 4, 1.0 packs as 3F 80 00 00.
                        byte[] tempFloatBuffer = BitConverter.GetBytes(tempFloat);
                        Array.Reverse(tempFloatBuffer);
                        Array.Copy(tempFloatBuffer, 0, data, 0, _Length);
                        break;
                    case "Int24":
                        Int32 tempInt24 = -1;
                        if (!Int32.TryParse(_Value.ToString(), out tempInt24))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        // The reversed four bytes are big-endian and the copy starts at index 1,
                        // dropping the top byte: 0x123456 packs as 12 34 56 and -1 as FF FF FF,
                        // with Length 3.
                        valueBytes = BitConverter.GetBytes(tempInt24);
                        Array.Reverse(valueBytes);
                        Array.Copy(valueBytes, 1, data, 0, _Length);
                        break;
                    case "UInt24":
                        uint tempUInt24 = 0;
                        if (!uint.TryParse(_Value.ToString(), out tempUInt24))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to UInt32 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        valueBytes = BitConverter.GetBytes(tempUInt24);
                        Array.Reverse(valueBytes);
                        Array.Copy(valueBytes, 1, data, 0, _Length);
                        break;
                    case "Int32":
                        Int32 tempInt32 = -1;
                        if (!Int32.TryParse(_Value.ToString(), out tempInt32))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        // For Int32, UInt32, Int16 and UInt16 the reversed bytes are copied from
                        // the start, so Length is expected to equal the type's size; 258 as Int16
                        // gives 01 02.
                        valueBytes = BitConverter.GetBytes(tempInt32);
                        Array.Reverse(valueBytes);
                        Array.Copy(valueBytes, 0, data, 0, _Length);
                        break;
                    case "UInt32":
                        uint tempUint32 = 0;
                        if (!uint.TryParse(_Value.ToString(), out tempUint32))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to UInt32 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        valueBytes = BitConverter.GetBytes(tempUint32);
                        Array.Reverse(valueBytes);
                        Array.Copy(valueBytes, 0, data, 0, _Length);
                        break;
                    case "Int16":
                        Int16 tempInt16 = -1;
                        if (!Int16.TryParse(_Value.ToString(), out tempInt16))
                        {
                            _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Int16 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                            return data; ;
                        }
                        valueBytes = BitConverter.GetBytes(tempInt16);
                        Array.Reverse(valueBytes);
                        Array.Copy(valueBytes, 0, data, 0, _Length);
                        break;
                    case "Packed":
                        {
                            int index = 0;
                            string temp = _Value == null ? string.Empty : _Value.ToString();
                            // Upper-casing matters because only the low 6 bits of each character
                            // are kept; a lowercase 'a' (0x61) would otherwise become 0x21.
                            temp = temp.ToUpper();

                            // Despite its name, bytesLeft counts 6-bit characters: Length 6 gives
                            // 48 / 6 = 8 characters, taken four per pass, each pass writing three
                            // bytes.
                            int bytesLeft = (_Length * 8) / 6;     // _Length * 8 - Numberof Bits in the actual data (01001101 100011001000101101110101)
                                                                   // Because we need to add 2 more zero bits to make them multiple of 6. (010011011000110010001011011101010000)
                                                                   // 6 Bits is required to map in ASCII.(both [A-Za-z]  //(_Length * 8) / 6 - Given output byte[] length, we will get number of ASCII characters, Each ASCII character in bits, [actually we 
                                                                   // need to append 2 more bits to 6 bits to map ASCII character. Because finally we need the 8 bits (0100101 and 1000110)

                            byte[] buf = new byte[temp.Length];
                            char[] chars = temp.ToCharArray();

                            for (int i = 0; i < temp.Length; i++)
                            {
                                buf[i] = (byte)(i < temp.Length ? chars[i] : (char)0x20);
                            }

                            int x = 0;
                            while (bytesLeft > 0)
                            {
                                // Example: "AB" gives codes 01 and 02 plus two 0x20 spaces, so r =
                                // 0x042820, written as 04 28 20. Input beyond the character count
                                // is not read.
                                uint r = 0;
                                //Assign 4 characters from the input at the same time
                                for (int j = 0; j < 4; j++)
                                {
                                    r <<= 6;
                                    if (x < temp.Length)
                                    {
                                        r |= (uint)(buf[x] & 0x3F);
                                    }
                                    else
                                    {
                                        // 0x20 is the 6-bit code of a space, so short input is
                                        // space-padded.
                                        r |= 0x20;
                                    }
                                    x++;
                                }

                                byte[] tbuf = System.BitConverter.GetBytes(r);
                                // Bytes 2, 1, 0 of the little-endian uint are its low 24 bits most
                                // significant first. Length must be a multiple of 3, or index runs
                                // past data and the catch logs it.
                                for (int j = 2; j >= 0; j--)
                                {
                                    data[index] = tbuf[j];
                                    index++;
                                }

                                bytesLeft -= 4;
                            }
                        }
                        break;
                    case "String":
                        {
                            // Each character's low 8 bits become one byte and the rest stays zero;
                            // a value longer than Length throws inside the loop, and the catch
                            // returns the bytes already written.
                            char[] tempCharBuffer = Convert.ToString(_Value).ToCharArray();
                            data = new byte[_Length];
                            for (int cnt = 0; cnt < tempCharBuffer.Length; cnt++)
                                data[cnt] = (byte)tempCharBuffer[cnt];
                        }
                        break;
                    case "Date":
                        {
                            if (Value == null)
                            {
                                _Log.Error("HartParameter:: Pack :Failed to pack the data value", Util.LogType.FILE);
                                return data;
                            }
                            DateTime date = new DateTime();
                            if (!DateTime.TryParse(_Value.ToString(), out date))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to DateTime type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                                return data;
                            }

                            // Three bytes: day, month, and year minus 1900. Example: 15 March 2024
                            // packs as 15, 3, 124. Years outside 1900 to 2155 fail the byte parse
                            // and return with only day and month written.
                            string temp1 = (date.Day).ToString();
                            byte d;
                            if (!byte.TryParse(temp1, out d))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), Util.LogType.FILE);
                                return data;
                            }
                            data[0] = d;
                            temp1 = (date.Month).ToString();
                            byte m;
                            if (!byte.TryParse(temp1, out m))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), Util.LogType.FILE);
                                return data;
                            }
                            data[1] = m;
                            int year = 0;
                            temp1 = date.Year.ToString();
                            if (!int.TryParse(temp1, out year))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", date.Year, _Name), Util.LogType.FILE);
                                return data;
                            }
                            int diffInYear = year - 1900;
                            byte y;
                            if (!byte.TryParse(diffInYear.ToString(), out y))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", diffInYear, _Name), Util.LogType.FILE);
                                return data;
                            }
                            data[2] = y;
                        }
                        break;
                    case "UInt16":
                        {
                            UInt16 tempUint16 = 0;
                            if (!UInt16.TryParse(_Value.ToString(), out tempUint16))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to UInt16 type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                                return data; ;
                            }
                            valueBytes = BitConverter.GetBytes(tempUint16);
                            Array.Reverse(valueBytes);
                            Array.Copy(valueBytes, 0, data, 0, _Length);
                        }
                        break;
                    case "HexDecimal":
                        {
                            // Always returns four bytes whatever Length is. The hex parse result
                            // is not checked, so unparsable text packs as zero; "1A2B" becomes 00
                            // 00 1A 2B, the low four of the eight big-endian Int64 bytes.
                            string temp = _Value.ToString();
                            data = new byte[4];
                            Int64 tempInt64;
                            Int64.TryParse(temp, System.Globalization.NumberStyles.HexNumber, null, out tempInt64);
                            valueBytes = BitConverter.GetBytes(tempInt64);
                            Array.Reverse(valueBytes);
                            Array.Copy(valueBytes, 4, data, 0, data.Length);
                        }
                        break;
                    case "Time":
                        {
                            DateTime date;
                            if (Value == null)
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to pack the data value of the parameter {0}", Name), Util.LogType.FILE);
                                return data;
                            }
                            if (!DateTime.TryParse(_Value.ToString(), out date))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to DateTime type for the parameter {1}", _Value, _Name), Util.LogType.FILE);
                                return data;
                            }

                            string temp = (date.Hour).ToString();
                            int hour;
                            if (!int.TryParse(temp, out hour))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), Util.LogType.FILE);
                                return data;
                            }
                            temp = (date.Minute).ToString();
                            int minute;
                            if (!int.TryParse(temp, out minute))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), Util.LogType.FILE);
                                return data;
                            }
                            temp = (date.Second).ToString();
                            int second = 0;
                                           
                            if (!int.TryParse(temp, out second))
                            {
                                _Log.Error(string.Format("HartParameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", date.Year, _Name), Util.LogType.FILE);
                                return data;
                            }
                            // The time of day is encoded as seconds since midnight times 32000.
                            // Example: 01:00:00 gives 3600 * 32000 = 115,200,000 = 0x06DDD000,
                            // written as 06 DD D0 00 with Length 4.
                            int tempTimeValue = (hour * 3600 + minute * 60 + second);
                            // Past 18:38:28 the product exceeds int.MaxValue; in an unchecked
                            // context it wraps, yet the low 32 bits written to data stay the same.
                            tempTimeValue *= 32000;
                            // Bytes are filled least significant first and then reversed, so data
                            // ends up big-endian for any Length up to 4.
                            for (int i = 0; i < data.Length; i++)
                                data[i] = (byte)((tempTimeValue >> (i * 8) & 0xff));
                            Array.Reverse(data);
                        }
                        break;
                    default:
                        // This throw is inside the try, so an unknown type is logged and an
                        // all-zero array is returned.
                        throw new NotImplementedException("Data Type not implemented");

                }
            }
            catch (Exception ex)
            {
                // Every failure inside the switch ends here, and data is returned as far as it was
                // filled.
                _Log.Exception("Parameter :: Pack : Exception has occured",ex, Util.LogType.FILE);
            }
            return data;
        }

        /// <summary>
        /// Decodes dataBuffer, read most significant byte first, into Value according to DataType,
        /// replacing whatever Value held; it catches no exceptions.
        /// </summary>
        public void Unpack(byte[] dataBuffer)
        {
            switch (_DataType)
            {
                case "Bit":
                    // The first Length bytes (1 to 4) are joined big-endian, then the bit at
                    // BitPosition becomes the bool result. Example: Length 2, bytes 01 20 and
                    // BitPosition 5 give 0x0120 >> 5 = 9, whose low bit is 1, so true.
                    if (_Length == 1)
                        _Value = dataBuffer[0];
                    else if (_Length == 2)
                    {
                        if (dataBuffer.Length >= 2)
                        {
                            UInt16 tempBitValue = 0;
                            tempBitValue = dataBuffer[0];
                            tempBitValue <<= 8;
                            tempBitValue |= dataBuffer[1];
                            _Value = tempBitValue;
                        }
                        else
                        {
                            // A two-byte parameter with a shorter buffer reads as false.
                            _Value = false;
                            return;
                        }
                    }
                    else if (_Length == 3)
                    {
                        if (dataBuffer.Length >= 3)
                        {
                            uint tempBitValue = 0;
                            for (int cnt = 0; cnt < _Length; cnt++)
                            {
                                tempBitValue <<= 8;
                                tempBitValue |= dataBuffer[cnt];
                                _Value = tempBitValue;
                            }
                        }
                    }
                    else if (_Length == 4)
                    {
                        if (dataBuffer.Length >= 4)
                        {
                            uint tempBitValue = 0;
                            for (int cnt = 0; cnt < _Length; cnt++)
                            {
                                tempBitValue <<= 8;
                                tempBitValue |= dataBuffer[cnt];
                                _Value = tempBitValue;
                            }
                        }
                    }
                    uint temp = 0;
                    bool isParsed = uint.TryParse(_Value.ToString(), out temp);
                    if (!isParsed)
                    {
                        _Value = false;
                        return;
                    }
                    if (((temp >> _BitPosition) & 0x1) == 1)
                        _Value = true;
                    else
                        _Value = false;
                    return;

                case "Bool":
                    // Only a byte of exactly 1 reads as true; 0, 2 or any other value gives false.
                    _Value = dataBuffer[0] != 1 ? false : true;
                    return;

                case "Byte":                   
                    byte tempByteValue = dataBuffer[0];
                    // If bit mask is -- 0x85 --> 1000 0101 , we should convert it into 0000 0101 --> 0x05 and shift it right 4 times to get 0000 0000 ,then left 4 times to get final output.
                    if (_Bitmask != 0)
                    {
                        // Example: byte 0x85 with Bitmask 0xF0, ShiftRight 4 and ShiftLeft 0 gives
                        // 0x80, then 0x08. The left shift is truncated back to 8 bits.
                        tempByteValue = (byte)(dataBuffer[0] & _Bitmask);
                        tempByteValue >>= ShiftRight;
                        tempByteValue <<= ShiftLeft;
                    }
                    _Value = tempByteValue;
                    return;

                case "Int24":
                    UInt32 tempInt24Value = 0;
                    int j = 0, k = 0;
                    for (; k < 3; k++)
                    {
                        tempInt24Value <<= 8;
                        tempInt24Value |= dataBuffer[j];
                        j++;
                    }
                    // Shifting the 24-bit value to the top of an int and back sign-extends bit 23,
                    // so FF FF FE gives -2.
                    _Value = ((int)tempInt24Value << 8) >> 8;
                    return;

                case "UInt24":
                    UInt32 tempUInt24Value = 0;
                    int x = 0, y = 0;
                    for (; y < 3; y++)
                    {
                        tempUInt24Value <<= 8;
                        tempUInt24Value |= dataBuffer[x];
                        x++;
                    }
                    // Stored as UInt32 without sign extension, so FF FF FE gives 16777214.
                    _Value =  tempUInt24Value ;
                    return;

                case "Int32":
                    UInt32 tempInt32Value = 0;
                    int l = 0, m = 0;
                    for (; m < 4; m++)
                    {
                        tempInt32Value <<= 8;
                        tempInt32Value |= dataBuffer[l];
                        l++;
                    }
                    // The cast reinterprets the four big-endian bytes as a signed int, so FF FF FF
                    // FF gives -1. A buffer shorter than four bytes throws
                    // IndexOutOfRangeException to the caller.
                    _Value = (int)tempInt32Value;
                    return;

                case "UInt32":
                    UInt32 tempUInt32Value = 0;
                    int p = 0, q = 0;
                    for (; q < 4; q++)
                    {
                        tempUInt32Value <<= 8;
                        tempUInt32Value |= dataBuffer[p];
                        p++;
                    }
                    _Value = tempUInt32Value;
                    return;

                case "Packed":
                    {
                        byte[] cData = new byte[_Length];
                        // Every three packed bytes hold four 6-bit characters; Length should be a
                        // multiple of 3, or the inner loop reads past cData and throws.
                        int unpackDataLength = (_Length * 4) / 3;
                         char[] newChar = new char[unpackDataLength];
                        Array.Copy(dataBuffer, 0, cData, 0, cData.Length);
                        int count = 0;
                        for (int i = 0; i < cData.Length;)
                        {
                            uint r = 0;
                            int end = i + (4 - 1);
                            for (; i < end; i++)
                            {
                                r <<= 8;
                                r |= cData[i];
                            }
                            // Moving the 24 bits to the top of r lets each character be taken from
                            // bits 31 to 26.
                            r <<= (8 * 1);
                            for (int c = 0; c < 4; c++)
                            {
                                byte tempValue = (byte)((r & 0xfc000000) >> 26);
                                // 6-bit codes with bit 0x20 set map to themselves (space, digits,
                                // punctuation); the others get 0x40 added, giving @, A to Z and
                                // similar. Example: 04 28 20 gives codes 01, 02, 20, 20, read as
                                // "AB  " and trimmed to "AB".
                                tempValue  =  (tempValue & 0x20) == 0x20 ? tempValue : (byte)(tempValue | 0x40);
                                newChar[count] = (char)(tempValue);
                                r <<= 6;
                                count++;
                            }
                        }
                        _Value = new string(newChar).TrimEnd();
                    }
                    return;
                case "String":
                    // Each byte becomes the character with that code, and leading and trailing
                    // spaces and NULs are trimmed.
                    char[] charBuffer = new char[dataBuffer.Length];
                    for (int cnt = 0; cnt < dataBuffer.Length; cnt++)
                        charBuffer[cnt] = (char)(dataBuffer[cnt]);
                    string temp1 = new string(charBuffer);
                    _Value = temp1.Trim(' ', '\0');
                    return;

                case "Date":
                    // The three bytes are day, month and a year code, each passed through the
                    // device formatter before the date is built; the DateTime constructor throws
                    // on an impossible combination.
                    var format = new Client.DeviceDateTimeFormatter();
                    var date = format.DayFormatter(dataBuffer[0]);
                    var month = format.MonthFormatter(dataBuffer[1]);
                    var year = format.YearFormatter(dataBuffer[2]);                    
                    _Value = new DateTime(year, month, date);
                    return;

                case "UInt16":
                    UInt16 tempValue1 = 0;
                    // Reverses the caller's buffer in place, so dataBuffer is left byte-swapped
                    // afterwards; the value comes from the first two bytes after reversal, so the
                    // buffer should be exactly two bytes long. Example: 01 02 gives 258.
                    Array.Reverse(dataBuffer);
                    tempValue1 = BitConverter.ToUInt16(dataBuffer, 0);
                    _Value = tempValue1;
                    return;

                case "Int16":
                    // Same in-place reversal as UInt16: FF FE gives -2.
                    Array.Reverse(dataBuffer);
                    Int16 tempInt16Value = BitConverter.ToInt16(dataBuffer, 0);
                    _Value = tempInt16Value;
                    return;

                case "Int8":
                    byte tempInt8 = dataBuffer[0];
                    // The byte is reinterpreted as signed, so 0xFD gives -3.
                    _Value = (sbyte)tempInt8;
                    return;

                case "Float":                    
                    // A reversed copy of the first four bytes is made, so unlike the 16-bit cases
                    // the caller's buffer is not changed; 3F 80 00 00 gives 1.0.
                    byte[] tempByteBuffer = new byte[4] { dataBuffer[3], dataBuffer[2], dataBuffer[1], dataBuffer[0] };
                    _Value = BitConverter.ToSingle(tempByteBuffer, 0);
                    return;

                case "HexDecimal":
                    // BitConverter.ToString gives uppercase pairs joined by dashes; removing them
                    // keeps leading zeros, so 00 00 1A 2B becomes "00001A2B".
                    var Value = BitConverter.ToString(dataBuffer);
                    _Value = Value.Replace("-", "");
                    return;

                case "Time":
                    DateTime currentDate = DateTime.Now;
                    // All bytes are joined big-endian and divided by 32000 into whole seconds,
                    // dropping the fraction; 06 DD D0 00 gives 3600, that is 01:00:00.
                    uint tempVal = dataBuffer[0];
                    for (int a = 1; a < dataBuffer.Length; a++)
                        tempVal = (tempVal << 8) + dataBuffer[a];

                    int dateSum = (int)(tempVal / 32000), hour, min, sec;
                    hour = dateSum / 3600;
                    dateSum = dateSum % 3600;
                    min = dateSum / 60;
                    dateSum = dateSum % 60;
                    sec = dateSum;
                    hour = hour < 0 ? 0 : hour;
                    min = min < 0 ? 0 : min;
                    sec = sec < 0 ? 0 : sec;
                    // The time is placed on today's local date; a count of 24 hours or more makes
                    // the DateTime constructor throw.
                    _Value = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, hour, min, sec);
                    return;

                default:
                    // Unlike Pack, an unknown data type reaches the caller as an exception.
                    throw new Exception("HartParameter::UnPack:Case not found Invalid or uncompleted data type " + DataType.ToString());
            }
        }
        #endregion
    }
}
