/*
 * Checks HartParameter encoding byte by byte, and the command path that sends packed requests.
 * Each data type is packed from a string value and compared with exact big-endian hex, then
 * unpacked from that hex and formatted back through Text. Bit and masked-byte parameters are read
 * out of a container and merged into a container value named by ProcessItemName. SendCommand
 * exposes ExecuteCommand, so a request that fails to pack can be shown never to reach the data
 * source.
 */
namespace SOLRELIO.Tests
{
    using System;
    using System.Globalization;
    using System.Threading;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.HART;
    using SOLRELIO.Network;
    using Xunit;

    public class HartTests
    {
        public HartTests()
        {
            // xUnit creates a new instance for each test, so every test runs in the invariant
            // culture, and "1.5" parses and prints with a dot on any machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        static byte[] Bytes(string hex)
        {
            // Two hex digits make one byte; an odd trailing digit is dropped by the integer
            // division.
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return result;
        }

        static string Text(object value, string dataType)
        {
            if (value is DateTime)
            {
                // Dates and times are compared as text: Time keeps only the clock part, and any
                // other DateTime keeps only the date.
                return ((DateTime)value).ToString(dataType == "Time" ? "HH:mm:ss" : "yyyy-MM-dd");
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Worked values: Int16 -2 is two's complement FFFE, high byte first. Packed "ab1" is
        /// upper-cased and padded with a space to the four 6-bit codes 000001 000010 110001 100000,
        /// giving 04 2C 60. Date 0F 03 7C is day 15, month 3, year 1900+124. Time counts 1/32 ms,
        /// so 10:20:30 is 37230 × 32000 = 0x4702B600. 20:00:00 gives 0x89544000, which is above
        /// Int32.MaxValue, so the count must round-trip as unsigned.
        /// </summary>
        [Theory]
        [InlineData("Float", 4, "1.5", "3FC00000", "1.5")]
        [InlineData("Int8", 1, "-2", "FE", "-2")]
        [InlineData("Int16", 2, "-2", "FFFE", "-2")]
        [InlineData("UInt16", 2, "65534", "FFFE", "65534")]
        [InlineData("Int24", 3, "-2", "FFFFFE", "-2")]
        [InlineData("UInt24", 3, "16777214", "FFFFFE", "16777214")]
        [InlineData("Int32", 4, "-2", "FFFFFFFE", "-2")]
        [InlineData("UInt32", 4, "4294967294", "FFFFFFFE", "4294967294")]
        [InlineData("Packed", 3, "ab1", "042C60", "AB1")]
        [InlineData("String", 4, "AB", "41420000", "AB")]
        [InlineData("Date", 3, "2024-03-15", "0F037C", "2024-03-15")]
        [InlineData("Time", 4, "10:20:30", "4702B600", "10:20:30")]
        [InlineData("Time", 4, "20:00:00", "89544000", "20:00:00")]
        [InlineData("HexDecimal", 4, "1A2B3C4D", "1A2B3C4D", "1A2B3C4D")]
        [InlineData("Bool", 1, "True", "01", "True")]
        [InlineData("Byte", 1, "200", "C8", "200")]
        public void Parameter_packs_exact_bytes_and_unpacks_the_value(string dataType, int length, string value, string hex, string back)
        {
            var parameter = new HartParameter("P", dataType, length, new CoreTests.Log()) { Value = value };
            // BitConverter.ToString joins bytes as "3F-C0-00-00"; removing the dashes gives the
            // upper-case hex used in the cases.
            Assert.Equal(hex, BitConverter.ToString(parameter.Pack()).Replace("-", ""));

            // Value is cleared first, so the check depends on Unpack alone and not on the value
            // left over from packing.
            parameter.Value = null;
            parameter.Unpack(Bytes(hex));
            Assert.Equal(back, Text(parameter.Value, dataType));
        }

        /// <summary>
        /// Containers are read high byte first. With length 2, bit 0 is the low bit of the last
        /// byte (0101) and bit 8 is the low bit of the first byte (0100); with length 4, bit 31 is
        /// the top bit of 0x80. The masked Byte takes A5 &amp; F0 = A0, then shifts it right by 4
        /// to 0x0A, which is 10.
        /// </summary>
        [Theory]
        [InlineData("Bit", 1, "08", 3, 0, 0, "True")]
        [InlineData("Bit", 1, "F7", 3, 0, 0, "False")]
        [InlineData("Bit", 2, "0101", 0, 0, 0, "True")]
        [InlineData("Bit", 2, "0100", 8, 0, 0, "True")]
        [InlineData("Bit", 3, "010000", 16, 0, 0, "True")]
        [InlineData("Bit", 4, "80000000", 31, 0, 0, "True")]
        [InlineData("Byte", 1, "A5", 0, 0xF0, 4, "10")]
        public void Bit_and_masked_Byte_are_read_from_their_container(string dataType, int length, string hex, int bitPosition, int bitmask, int shiftRight, string expected)
        {
            var parameter = new HartParameter("P", dataType, length, new CoreTests.Log()) { BitPosition = bitPosition, Bitmask = bitmask, ShiftRight = shiftRight };
            parameter.Unpack(Bytes(hex));
            Assert.Equal(expected, Text(parameter.Value, dataType));
        }

        /// <summary>
        /// Pack merges the value into ProcessItemValue. A true Bit sets bit 3 of 0x01, giving 0x09,
        /// and a false one clears it from 0x09, giving 0x01. Byte 10 shifted left by 4 is 0xA0,
        /// which joins the container's low nibble 0x05 to give 0xA5.
        /// </summary>
        [Theory]
        [InlineData("Bit", "True", 3, 0, 0, 0x01, 0x09)]
        [InlineData("Bit", "False", 3, 0, 0, 0x09, 0x01)]
        [InlineData("Byte", "10", 0, 0x0F, 4, 0x05, 0xA5)]
        public void Bit_and_masked_Byte_are_merged_into_their_container(string dataType, string value, int bitPosition, int bitmask, int shiftLeft, int container, int expected)
        {
            var parameter = new HartParameter("P", dataType, 1, new CoreTests.Log())
            {
                Value = dataType == "Bit" ? (object)bool.Parse(value) : value,
                BitPosition = bitPosition, Bitmask = bitmask, ShiftLeft = shiftLeft,
                ProcessItemName = "Container", ProcessItemValue = container
            };
            parameter.Pack();
            Assert.Equal(expected, Convert.ToInt32(parameter.ProcessItemValue));
        }
        /// <summary>Write command that sends the requests set on it.</summary>
        class SendCommand : HartCommand
        {
            /// <summary>
            /// The definition sets only Access to Write; the requests are whatever the test adds to
            /// Requests.
            /// </summary>
            public SendCommand(IDataSource dataSource) : base(dataSource, new HartCommandDefinition { Access = "Write" }, null, new CoreTests.Log()) { }
            public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) { throw new NotSupportedException(); }
            public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo) { throw new NotSupportedException(); }
            /// <summary>
            /// Read and Write are not used; Send exists only to run the protected ExecuteCommand.
            /// </summary>
            public StatusCode Send() { return ExecuteCommand(); }
        }

        [Fact]
        public void A_request_that_fails_to_pack_is_not_sent()
        {
            int sent = 0;
            // sent counts each call the fake data source passes to this handler; the handler's
            // completed result would finish any query at once.
            var command = new SendCommand(Device4000BLTests.Fake<IDataSource>.Of((member, args) => { sent++; return new AsyncQueryResult { IsCompleted = true }; }));
            // A flag of a status byte whose value is not known.
            command.Requests.Add(new HartParameter("Flags", "Byte", 1, new CoreTests.Log()));
            // Flag is a bit inside the container Flags, whose parameter has no value, so the bit
            // cannot be merged and packing fails. ExecuteCommand then returns a bad status before
            // anything reaches the data source.
            command.Requests.Add(new HartParameter("Flag", "Bit", 1, new CoreTests.Log()) { ProcessItemName = "Flags", Value = true });
            Assert.False(StatusCode.IsGood(command.Send()));
            Assert.Equal(0, sent);
        }
    }
}
