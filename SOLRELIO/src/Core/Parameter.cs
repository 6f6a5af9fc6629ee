/*
 * Holds one named field of a device message and converts its value to and from a byte array
 * according to a data type string. Pack turns Value into a buffer of Length bytes, with the most
 * significant byte first. The Bit type, and the Byte type when a process item name is set, instead
 * merge the value into ProcessItemValue and leave the buffer zero. Unpack reads a buffer back into
 * Value as a typed object. Pack catches and logs its failures and returns the buffer as filled so
 * far, while Unpack lets its exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Text;
using global::SOLRELIO.Util;
using SOLRELIO.Client;
using DatatType = SOLRELIO.Util.DPIDataType;

using System.Globalization;

namespace SOLRELIO.Core
{
    public class Parameter : IParameter
    {
        #region Declarations

        private ILogger _Log = null;
        private string _Name = string.Empty;
        private string _Group = string.Empty;
        private string _DataType = string.Empty;
        private int _Length = 0;
        private object _Value = null;
        private int _Position = 0;

        private int _Index;
        /// <summary>
        /// In Pack's Byte case this selects which bits of the existing process item value are kept.
        /// In Unpack's Byte case it selects which bits of the incoming byte are kept, and zero
        /// turns that masking off.
        /// </summary>
        private int _Bitmask;
        /// <summary>
        /// Zero-based bit index used by the Bit type in both Pack and Unpack.
        /// </summary>
        private int _BitPosition;
        /// <summary>
        /// Integer into which Pack merges Bit values and masked Byte values instead of writing the
        /// output buffer. It starts as a boxed 0 and is read and replaced through ProcessItemValue.
        /// </summary>
        private object _ProcessItemValue = 0;

        #endregion

        /// <summary>
        /// Length fixes the size of every buffer Pack returns, except HexDecimal, which always
        /// returns four bytes.
        /// </summary>
        public Parameter(string name, string dataType, int length, ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _DataType = dataType;
            _Length = length;
        }
        #region Accessors

        public string Name
        {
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
            get
            {
                return _Group;
            }
            set
            {
                _Group = value;
            }
        }

        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        public int Bitmask
        {
            get
            {
                return _Bitmask;
            }
            set
            {
                _Bitmask = value;
            }
        }

        public int BitPosition
        {
            get
            {
                return _BitPosition;
            }
            set
            {
                _BitPosition = value;
            }
        }

        public object ProcessItemValue
        {
            get
            {
                return _ProcessItemValue;
            }
            set
            {
                _ProcessItemValue = value;
            }
        }

        /// <summary>
        /// Applied after masking by the Byte type in both Pack and Unpack; ShiftRight is used only
        /// by Unpack.
        /// </summary>
        public int ShiftLeft
        {
            get;
            set;
        }
        public int ShiftRight
        {
            get;
            set;
        }

        public bool IsConstantParam
        {
            get;
            set;
        }

        public string ProcessItemName
        {
            get;
            set;
        }
        public string ScalingFactor
        {
            get;
            set;
        }
        public string Operation
        {
            get;
            set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Method to convert Parameter's value to byte array
        /// </summary>
        /// <returns>Byte Array</returns>
        public byte[] Pack()
        {
            // Allocated before anything can fail, so every early return and the catch below hand
            // back this zero-filled or partly filled buffer.
            byte[] buffer = new byte[_Length];

            // A null value is logged and yields Length zero bytes without entering the switch.
            if (_Value == null)
            {
                _Log.Error(string.Format("Parameter:: Pack :Failed to pack the data. Value is null for the parameter {0}", _Name), LogType.Application);
                return buffer;
            }
            try
            {
                switch (_DataType)
                {
                    case DatatType.Bit:
                        // The value must be a boxed bool; any other type makes the cast throw, and
                        // the catch below logs it.
                        int bitvalue = ((bool)_Value) == true ? 1 : 0;

                        int processItemValue = 0;

                        bool isValidParse = Int32.TryParse(_ProcessItemValue.ToString(), out processItemValue);

                        if (!isValidParse)
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to parse processItemValue for the Parameter {0}", _Name), LogType.Application);
                            break;
                        }

                        // The bit at BitPosition is set or cleared in the process item value, and
                        // the buffer stays zero. For example, process item 5 with BitPosition 1
                        // and true gives 7; with BitPosition 0 and false it gives 4.
                        int mask = 1 << _BitPosition;
                        if (bitvalue == 1)
                        {
                            bitvalue = processItemValue | (mask);
                        }
                        else
                        {
                            bitvalue = (processItemValue & ~(mask));
                        }

                        _ProcessItemValue = bitvalue;

                        break;

                    case DatatType.Bool:

                        bool boolValue = false;
                        if (!Boolean.TryParse(_Value.ToString(), out boolValue))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to bool type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        // True becomes 1 and false 0 in the first byte; TryParse accepts the text
                        // of a boxed bool such as True.
                        buffer[0] = boolValue ? (byte)1 : (byte)0;
                        break;

                    case DatatType.Byte:


                        byte result = 0;
                        if (!Byte.TryParse(_Value.ToString(), out result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }
                        // With a process item name set, the byte is merged into the process item
                        // value and the buffer is left zero.
                        if (ProcessItemName != null && ProcessItemName != string.Empty && _ProcessItemValue != null)
                        {
                            int preVal = 0;
                            isValidParse = Int32.TryParse(_ProcessItemValue.ToString(), out preVal);
                            if (!isValidParse)
                            {
                                _Log.Error(string.Format("Parameter:: Pack :Failed to parse processItemValue for the Parameter {0}", _Name), LogType.Application);
                                break;
                            }

                            int newValue = 0;

                            if (Bitmask != 0)
                            {
                                // The bits of the old value selected by Bitmask are kept, and the
                                // shifted byte is ORed in. For example, old value 0xF3, Bitmask
                                // 0xF0, byte 5 and ShiftLeft 0 give 0xF5. With Bitmask 0, newValue
                                // stays 0, and that is what gets stored.
                                newValue = ((preVal & Bitmask) | ((int)result << ShiftLeft));
                            }

                            _ProcessItemValue = newValue;
                            break;
                        }
                        buffer[0] = result;
                        break;

                    case DatatType.Int8:
                        sbyte signedByteResult = 0;
                        if (!SByte.TryParse(_Value.ToString(), out signedByteResult))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Int8 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        // Widening to short and taking the low byte after the reversal yields the
                        // two's complement byte of the sbyte. For example, -2 becomes 0xFFFE,
                        // which reverses to FF FE, so the buffer gets 0xFE.
                        byte[] signedBytebuffer = BitConverter.GetBytes((short)signedByteResult);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(signedBytebuffer);
                        buffer[0] = signedBytebuffer[1];

                        break;

                    case DatatType.Float:

                        float FloatResult = -1;
                        if (!Single.TryParse(_Value.ToString(), out FloatResult))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Single type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        // BitConverter gives host order, which is little-endian on common
                        // platforms, so after the reversal the most significant byte comes first.
                        // The first Length bytes are then copied, so a Length of 4 carries the
                        // whole float.
                        byte[] floatbuffer = BitConverter.GetBytes(FloatResult);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(floatbuffer);
                        Array.Copy(floatbuffer, 0, buffer, 0, _Length);

                        break;

                    case DatatType.Int24:
                        int Int24Result = -1;
                        if (!Int32.TryParse(_Value.ToString(), out Int24Result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        byte[] Int24buffer = BitConverter.GetBytes(Int24Result);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(Int24buffer);
                        // Starting the copy at index 1 drops the top byte of the big-endian int
                        // and keeps the low 24 bits. For example, 0x00123456 gives 12 34 56, and
                        // -1 gives FF FF FF.
                        Array.Copy(Int24buffer, 1, buffer, 0, _Length);

                        break;

                    case DatatType.UInt24:
                        UInt32 UInt24Result = 0;
                        if (!UInt32.TryParse(_Value.ToString(), out UInt24Result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to UInt32 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        byte[] UInt24buffer = BitConverter.GetBytes(UInt24Result);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(UInt24buffer);
                        // The same drop of the top byte as Int24, so any value above 0xFFFFFF
                        // loses its high bits.
                        Array.Copy(UInt24buffer, 1, buffer, 0, _Length);

                        break;

                    case DatatType.Int32:
                        int Int32Result = -1;
                        if (!Int32.TryParse(_Value.ToString(), out Int32Result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        byte[] Int32buffer = BitConverter.GetBytes(Int32Result);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(Int32buffer);
                        // Copying from index 0 keeps the most significant bytes, so a Length
                        // smaller than the type's size cuts off the low-order end; the same holds
                        // for UInt32, Int16 and UInt16 below.
                        Array.Copy(Int32buffer, 0, buffer, 0, _Length);

                        break;

                    case DatatType.UInt32:
                        UInt32 UInt32Result = 0;
                        if (!UInt32.TryParse(_Value.ToString(), out UInt32Result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to UInt32 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        byte[] UInt32buffer = BitConverter.GetBytes(UInt32Result);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(UInt32buffer);
                        Array.Copy(UInt32buffer, 0, buffer, 0, _Length);

                        break;

                    case DatatType.Int16:
                        Int16 Int16Result = -1;
                        if (!Int16.TryParse(_Value.ToString(), out Int16Result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Int16 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        byte[] Int16buffer = BitConverter.GetBytes(Int16Result);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(Int16buffer);
                        Array.Copy(Int16buffer, 0, buffer, 0, _Length);

                        break;

                    case DatatType.Packed:
                        // Packed text is upper-cased and reduced to 6-bit codes, four characters
                        // per 3 bytes, most significant first.
                        string ParamValue = (_Value != null) ? _Value.ToString() : string.Empty;
                        ParamValue = ParamValue.ToUpper();

                        // This is how many 6-bit characters Length bytes can hold: Length 3 gives
                        // 4 and Length 6 gives 8. Characters past that count are not packed.
                        int charsLeft = (_Length * 8) / 6;
                        byte[] paramBytes = new byte[ParamValue.Length];
                        char[] paramChars = ParamValue.ToCharArray();
                        int paramCounter = 0;

                        for (int i = 0; i < ParamValue.Length; ++i)
                            paramBytes[i] = (i < ParamValue.Length) ? (byte)paramChars[i] : (byte)32;

                        int loadSubCounter = 0;
                        // Each pass packs four characters into 24 bits and emits 3 bytes;
                        // positions past the end of the text are filled with 0x20, the 6-bit code
                        // Unpack reads back as a space.
                        for (; charsLeft > 0; charsLeft -= 4)
                        {
                            uint loadInt = 0;
                            for (int charInGroup = 0; charInGroup < 4; charInGroup++)
                            {
                                loadInt <<= 6;
                                // Masking with 0x3F keeps the low 6 bits of the character code, so
                                // A (0x41) becomes 1 and the digit 0 (0x30) stays 0x30.
                                if (loadSubCounter < ParamValue.Length)
                                    loadInt |= (uint)(paramBytes[loadSubCounter] & 0x3F);
                                else
                                    loadInt |= 0x20;

                                loadSubCounter++;
                            }

                            byte[] loadByte = BitConverter.GetBytes(loadInt);

                            // On a little-endian host, bytes 2 down to 0 of BitConverter's output
                            // are the low 24 bits, most significant first. For example, AB with
                            // Length 3 packs codes 1, 2, 0x20 and 0x20 into 0x042820, giving 04 28
                            // 20.
                            for (int byteIndex = 2; byteIndex >= 0; byteIndex--)
                            {
                                buffer[paramCounter] = loadByte[byteIndex];
                                paramCounter++;
                            }

                        }

                        break;

                    case DatatType.String:
                        // Each character is cast to a byte, keeping its low 8 bits, and unused
                        // trailing bytes stay 0. A string longer than Length makes the indexer
                        // throw; the catch logs this and the bytes written so far are returned.
                        char[] chars = Convert.ToString(_Value).ToCharArray();

                        buffer = new byte[_Length];

                        for (int charCounter = 0; charCounter < chars.Length; charCounter++)
                        {
                            buffer[charCounter] = (byte)chars[charCounter];
                        }
                        break;

                    case DatatType.Date:
                        if (Value == null)
                        {
                            _Log.Error("Parameter:: Pack :Failed to pack the data value", LogType.Application);
                            break;
                        }

                        DateTime datevalue;
                        if (!DateTime.TryParse(_Value.ToString(), out datevalue))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to DateTime type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        // The layout is three bytes: day, month, then years since 1900. A year
                        // outside 1900 to 2155 does not fit a byte, so the TryParse below fails
                        // and the buffer returns with only day and month set.
                        DateTime date = (DateTime)datevalue;
                        byte day, month;

                        if (!Byte.TryParse(date.Day.ToString(), out day))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), LogType.Application);
                            return buffer;
                        }

                        buffer[0] = day;

                        if (!Byte.TryParse(date.Month.ToString(), out month))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", date.Day, _Name), LogType.Application);
                            return buffer;
                        }

                        buffer[1] = month;

                        int dt;
                        if (!Int32.TryParse(date.Year.ToString(), out dt))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", date.Year, _Name), LogType.Application);
                            return buffer;
                        }

                        int year = dt;

                        int dec = year - 1900;

                        byte dateByte;
                        if (!Byte.TryParse(dec.ToString(), out dateByte))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", dec, _Name), LogType.Application);
                            return buffer;
                        }

                        buffer[2] = dateByte;
                        break;

                    case DatatType.UInt16:

                        UInt16 UInt16Result = 0;

                        if (!UInt16.TryParse(_Value.ToString(), out UInt16Result))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to UInt16 type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        byte[] UInt16buffer = BitConverter.GetBytes(UInt16Result);

                        // Array Bytes must be reversed because of Byte ordering issues
                        Array.Reverse(UInt16buffer);
                        Array.Copy(UInt16buffer, 0, buffer, 0, _Length);

                        break;

                    case DatatType.HexDecimal:

                        // HexDecimal ignores Length and always returns four bytes, the low 32 bits
                        // of the parsed value in big-endian order; for example, 1A2B gives 00 00
                        // 1A 2B. Text that is not hexadecimal leaves longValue at 0, giving four
                        // zero bytes.
                        string hexTextValue = _Value.ToString();
                        buffer = new byte[4];
                        long longValue;
                        long.TryParse(hexTextValue, NumberStyles.HexNumber, null, out longValue);
                        byte[] longArray = BitConverter.GetBytes(longValue);
                        Array.Reverse(longArray);
                        Array.Copy(longArray, 4, buffer, 0, buffer.Length);
                        break;


                    case DatatType.Time:
                        if (Value == null)
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to pack the data value of the parameter {0}", Name), LogType.Application);
                            return buffer;
                        }
                        DateTime timeValue;
                        if (!DateTime.TryParse(_Value.ToString(), out timeValue))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to DateTime type for the parameter {1}", _Value, _Name), LogType.Application);
                            return buffer;
                        }

                        DateTime time = timeValue;
                        int hours, minutes, second;

                        if (!Int32.TryParse(time.Hour.ToString(), out hours))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", time.Day, _Name), LogType.Application);
                            return buffer;
                        }

                        if (!Int32.TryParse(time.Minute.ToString(), out minutes))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Byte type for the parameter {1}", time.Day, _Name), LogType.Application);
                            return buffer;
                        }

                        int sec = 0;
                        if (!Int32.TryParse(time.Second.ToString(), out sec))
                        {
                            _Log.Error(string.Format("Parameter:: Pack :Failed to convert value from {0} to Int32 type for the parameter {1}", time.Year, _Name), LogType.Application);
                            return buffer;
                        }

                        second = sec;

                        // Seconds since midnight, scaled by 32000 below. For example, 01:00:00
                        // gives 3600 * 32000 = 115200000 = 0x06DDD000, which a four-byte buffer
                        // holds as 06 DD D0 00.
                        int timeInSeconds = hours * 3600 + minutes * 60 + second;

                        // From 18:38:29 on, the product passes int.MaxValue and, in an unchecked
                        // context, wraps negative. Its low 32 bits still equal the unsigned
                        // product, so a four-byte buffer carries the same bytes.
                        timeInSeconds = timeInSeconds * 32000;

                        for (int counter = 0; counter < buffer.Length; counter++)
                        {
                            // Bytes are written least significant first and then reversed, so the
                            // result is big-endian.
                            buffer[counter] = (byte)((timeInSeconds >> (counter * 8)) & 0xFF);

                        }

                        Array.Reverse(buffer);
                        break;

                    default:

                        // The throw is inside the try, so an unknown data type is logged by the
                        // catch, and Pack still returns a zero buffer instead of throwing.
                        throw new NotImplementedException("Data Type not implemented");
                }
            }
            catch (Exception exp)
            {
                _Log.Exception("Parameter :: Pack : Exception has occured", exp, LogType.Application);
            }
            return buffer;
        }


        /// <summary>
        /// Method to convert byte array to parameter Value
        /// </summary>
        /// <param name="dataBuffer">Byte Array to be de-coded</param>
        public void Unpack(byte[] dataBuffer)
        {
            // Numeric types are read as big-endian bytes and stored as typed values. There is no
            // try block, so a buffer shorter than a case reads, or a failing conversion, throws to
            // the caller.
            switch (DataType)
            {
                case DatatType.Bit:

                    // Bit: the first Length bytes, 1 to 4, are read big-endian into an integer,
                    // and the bit at BitPosition then decides true or false. For example, 01 80
                    // with Length 2 gives 0x0180, so BitPosition 8 yields true and BitPosition 0
                    // yields false.
                    if (_Length == 1)
                    {
                        _Value = dataBuffer[0];
                    }
                    if (_Length == 2)
                    {
                        if (dataBuffer.Length >= 2)
                        {
                            ushort byteValue = 0x0000;

                            byteValue = dataBuffer[0];
                            byteValue <<= 8;
                            byteValue |= dataBuffer[1];
                            _Value = byteValue;
                        }
                        else
                        {
                            // A two-byte Bit with a short buffer is simply false. For Lengths 3
                            // and 4, a short buffer instead leaves the previous Value for the test
                            // below.
                            _Value = false;
                            return;
                        }
                    }
                    if (_Length == 3)
                    {
                        if (dataBuffer.Length >= 3)
                        {
                            uint byteValue = 0x00000000;

                            for (int counter = 0; counter < _Length; counter++)
                            {
                                byteValue <<= 8;
                                byteValue |= dataBuffer[counter];
                                _Value = byteValue;
                            }

                        }
                    }

                    if (_Length == 4)
                    {
                        if (dataBuffer.Length >= 4)
                        {
                            UInt32 byteValue = 0x00000000;

                            for (int counter = 0; counter < _Length; counter++)
                            {
                                byteValue <<= 8;
                                byteValue |= dataBuffer[counter];
                                _Value = byteValue;
                            }
                        }
                    }


                    // With a Length outside 1 to 4, no branch above runs and the test uses
                    // whatever Value held before. Text that is not an unsigned integer, such as an
                    // earlier bool, gives false.
                    UInt32 vals = 0;
                    bool isDataParsed = UInt32.TryParse(_Value.ToString(), out vals);
                    if (!isDataParsed)
                    {
                        _Value = false;
                        break;
                    }
                    if (((vals >> _BitPosition) & 1) == 1)
                        _Value = true;
                    else
                        _Value = false;

                    break;

                case DatatType.Bool:
                    // Only the byte 1 means true; any other value, such as 2, is false.
                    _Value = dataBuffer[0] == 1 ? true : false;
                    break;

                case DatatType.Byte:

                    byte result = dataBuffer[0];
                    // With a mask, the masked byte is shifted right and then left, each result cut
                    // back to a byte. For example, 0xB4 with Bitmask 0xF0, ShiftRight 4 and
                    // ShiftLeft 0 gives 0x0B. With Bitmask 0, neither shift is applied.
                    if (_Bitmask != 0)
                    {
                        result = (byte)(dataBuffer[0] & _Bitmask);
                        result >>= ShiftRight;
                        result <<= ShiftLeft;
                    }

                    _Value = result;

                    break;

                case DatatType.Int8:
                    byte bResult = dataBuffer[0];

                    // Reinterprets the byte as signed, so 0xFE becomes -2.
                    _Value = (sbyte)bResult;

                    break;

                case DatatType.Float:
                    // The first four bytes are reversed into a new array, which turns the
                    // big-endian float into the order BitConverter reads on a little-endian host.
                    // The caller's buffer is left untouched.
                    byte[] newArray = new byte[4];
                    newArray[0] = (dataBuffer[3]);
                    newArray[1] = (dataBuffer[2]);
                    newArray[2] = (dataBuffer[1]);
                    newArray[3] = (dataBuffer[0]);

                    _Value = BitConverter.ToSingle(newArray, 0);

                    break;

                case DatatType.Int16:
                    // Reverses the caller's array in place, so the caller sees it reversed
                    // afterwards. With a buffer longer than two bytes, the value comes from its
                    // last two bytes read big-endian.
                    Array.Reverse(dataBuffer);
                    _Value = BitConverter.ToInt16(dataBuffer, 0);

                    break;

                case DatatType.Int24:
                case DatatType.UInt24:
                    UInt32 resultUInt24Value = 0x0;
                    for (int counter = 0; counter < 3; counter++)
                    {
                        resultUInt24Value <<= 8;
                        resultUInt24Value |= dataBuffer[counter];
                    }

                    // Int24 is sign-extended by shifting the 24-bit value to the top of an int and
                    // arithmetically back. For example, FF FF FE gives -2 as Int24 but 16777214 as
                    // UInt24.
                    _Value = DataType == DatatType.Int24 ? (object)((int)(resultUInt24Value << 8) >> 8) : resultUInt24Value;

                    break;

                case DatatType.Int32:
                case DatatType.UInt32:
                    UInt32 resultUInt32Value = 0x0;

                    for (int counter = 0; counter < 4; counter++)
                    {
                        resultUInt32Value <<= 8;
                        resultUInt32Value |= dataBuffer[counter];
                    }

                    // The uint-to-int cast keeps the bits, so FF FF FF FF is -1 as Int32 and
                    // 4294967295 as UInt32.
                    _Value = DataType == DatatType.Int32 ? (object)(int)resultUInt32Value : resultUInt32Value;
                    break;

                case DatatType.Packed:
                    byte[] paramByte = new byte[_Length];
                    // Each pass of the loop below reads three bytes and writes four characters,
                    // matching Pack's grouping; Length 3 gives 4 characters.
                    int unPackCounter = _Length * 4 / 3;
                    char[] featureChar = new char[unPackCounter];
                    Array.Copy(dataBuffer, 0, paramByte, 0, paramByte.Length);
                    int featureCounter = 0;

                    for (int paramCounter = 0; paramCounter < paramByte.Length;)
                    {
                        uint paramTemp = 0;
                        int lastIndex = paramCounter + 3;

                        for (; paramCounter < lastIndex; paramCounter++)
                        {
                            paramTemp <<= 8;
                            paramTemp |= paramByte[paramCounter];
                        }

                        // Moving the 24 bits to the top of the 32-bit word lets each 6-bit code be
                        // taken from bits 26 to 31.
                        paramTemp <<= 8;

                        for (int tempCounter = 0; tempCounter < 4; tempCounter++)
                        {
                            byte featureByte = (byte)((paramTemp & 0xFC000000) >> 26);
                            // Codes with bit 0x20 set (0x20 to 0x3F) are already space, digits and
                            // punctuation in ASCII; the others get 0x40 added, which makes them @
                            // and A to _. For example, 04 28 20 decodes to codes 1, 2, 0x20 and
                            // 0x20, which is AB plus two spaces, trimmed to AB.
                            featureByte = ((featureByte & 0x20) == 0x20 ? featureByte : (byte)(featureByte | 0x40));

                            featureChar[featureCounter] = (char)featureByte;
                            paramTemp <<= 6;
                            featureCounter++;
                        }
                    }
                    _Value = new string(featureChar).TrimEnd();
                    break;

                case DatatType.String:

                    char[] array = new char[dataBuffer.Length];
                    for (int counter = 0; counter < dataBuffer.Length; counter++)
                    {
                        array[counter] = (char)dataBuffer[counter];
                    }

                    string finalString = new string(array);

                    // Spaces and NUL bytes are trimmed from both ends, so the zero padding Pack
                    // leaves after a short string disappears.
                    _Value = finalString.Trim(new Char[] { (char)0x20, (char)0x00 });

                    break;

                case DatatType.Date:
                    DeviceDateTimeFormatter formatter = new DeviceDateTimeFormatter();
                    // The day, month and year bytes pass through DeviceDateTimeFormatter before
                    // the DateTime is built; a combination that is not a valid date makes the
                    // DateTime constructor throw.
                    int day = formatter.DayFormatter(dataBuffer[0]);
                    int month = formatter.MonthFormatter(dataBuffer[1]);

                    int year = formatter.YearFormatter(dataBuffer[2]);
                    _Value = new DateTime(year, month, day);


                    break;

                case DatatType.UInt16:

                    // The same in-place reversal of the caller's array as Int16.
                    Array.Reverse(dataBuffer);
                    _Value = BitConverter.ToUInt16(dataBuffer, 0);
                    break;

                case DatatType.HexDecimal:
                    // Every byte of the buffer, whatever Length is, becomes two uppercase hex
                    // digits; for example, 00 00 1A 2B gives 00001A2B.
                    string exp = BitConverter.ToString(dataBuffer);
                    _Value = exp.Replace("-", string.Empty);
                    break;

                case DatatType.Time:
                    // All bytes are folded big-endian into a long. For four bytes, this recovers
                    // the unsigned product Pack wrote, so times past the int wrap still decode
                    // correctly.
                    long rawTime = dataBuffer[0];
                    int auxOffset = 1;

                    while (auxOffset < dataBuffer.Length)
                    {
                        rawTime = ((rawTime << 8) | dataBuffer[auxOffset]);
                        auxOffset++;
                    }

                    // Dividing by 32000 undoes Pack's scaling; for example, 06 DD D0 00 gives
                    // 115200000 / 32000 = 3600 seconds, which is 01:00:00.
                    int localtimeInSeconds = (int)(rawTime / 32000);

                    var currentDate = DateTime.Now;

                    int newtimeInSeconds = localtimeInSeconds;
                    int newhour = newtimeInSeconds / 3600;

                    newtimeInSeconds = newtimeInSeconds % 3600;

                    int newminutes = newtimeInSeconds / 60;

                    newtimeInSeconds = newtimeInSeconds % 60;

                    int newseconds = newtimeInSeconds;

                    // Clamping only replaces negative parts with 0; an hour count of 24 or more
                    // still makes the DateTime constructor throw.
                    newhour = newhour < 0 ? 0 : newhour;
                    newminutes = newminutes < 0 ? 0 : newminutes;
                    newseconds = newseconds < 0 ? 0 : newseconds;

                    // Only the time of day comes from the buffer; the date part is taken from the
                    // local clock at the moment of the call.
                    _Value = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, newhour, newminutes, newseconds);

                    break;

                default:
                    // Unlike Pack, Unpack lets an unknown data type throw to the caller.
                    throw new Exception("Case not found Invalid or uncompleted data type " + DataType.ToString());
            }
        }

        #endregion
    }
}
