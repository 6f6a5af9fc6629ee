namespace SOLRELIO.Util
{
	public abstract class DPIDataType
	{
        public const string Bit = "Bit";                        // one bit of a byte
        public const string Bool = "Bool";                      // boolean
        public const string Byte = "Byte";                      // 1 byte unsigned integer
        public const string Int8 = "Int8";                      // 1 byte signed integer
        public const string Int16 = "Int16";                    // 2 byte signed integer
        public const string Int24 = "Int24";                    // 3 byte signed integer
        public const string Int32 = "Int32";                    // 4 byte signed integer
        public const string Float = "Float";                    // 4 byte real
        public const string Packed = "Packed";                  // 5 byte packed format
        public const string String = "String";                  // a 32 character, null padded string
        public const string UInt16 = "UInt16";                  // 2 byte unsigned integer
        public const string UInt24 = "UInt24";                  // 3 byte unsigned integer
        public const string UInt32 = "UInt32";                  // 4 byte unsigned integer
        public const string Date = "Date";                      // time
        public const string Time = "Time";                      // 4 byte time of day in 1/32 ms
        public const string HexDecimal = "HexDecimal";          // 4 byte hexadecimal
        public const string Double = "Double";                  // 8 byte real
        public const string Int = "Int";                        // Same as Int32
        public const string Real = "Real";                      // Same as Float
        public const string ULong = "ULong";                    // Same as UInt32
	}
}
