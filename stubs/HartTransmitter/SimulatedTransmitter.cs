/*
 * Stands in for a real HART transmitter of the 2000 or 4000 series. It keeps its own parameter
 * values, loaded from a data file (Device4000.xml) that also lists, per command number, the reply
 * fields and the request fields a write stores. Transact decodes a request by its command number,
 * stores what is written and answers from its state; a write's reply echoes the stored fields. The
 * encodings are those of SOLRELIO.HART.HartParameter, all big-endian. Each write increments the
 * configuration change counter (ConfigChangeCounter). A command answered in chunks (indexAt) takes
 * the chunk whose index is the request byte at that position. An unknown command is answered with
 * response code 64, an unknown chunk with 2, a request too short for any field it stores with 5.
 * The identity (manufacturer, device type, revision) is data too, so another data file simulates
 * another device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace HartTransmitter
{
    /// <summary>
    /// A transmitter's answer: response code and the data field (for command numbers above 255 it
    /// starts with the 2-byte big-endian command number).
    /// </summary>
    public class HartReply
    {
        public byte ResponseCode;
        public byte[] Data;
    }

    /// <summary>
    /// Simulated transmitter driven by its data file.
    /// </summary>
    public class SimulatedTransmitter
    {
        private static readonly CultureInfo _Invariant = CultureInfo.InvariantCulture;

        private Dictionary<string, string> _Values = new Dictionary<string, string>();
        private Dictionary<int, XElement> _Commands = new Dictionary<int, XElement>();

        /// <summary>
        /// Loads the values and commands of a transmitter from its data file.
        /// </summary>
        public static SimulatedTransmitter Load(string dataFile)
        {
            XElement root = XElement.Load(dataFile);
            SimulatedTransmitter transmitter = new SimulatedTransmitter();
            foreach (XElement value in root.Element("values").Elements("value"))
            {
                transmitter._Values[(string)value.Attribute("name")] = (string)value.Attribute("value");
            }
            foreach (XElement command in root.Elements("command"))
            {
                transmitter._Commands[(int)command.Attribute("number")] = command;
            }
            return transmitter;
        }

        /// <summary>
        /// Answers one request; requestData is the request's data field without the command number.
        /// </summary>
        public HartReply Transact(int command, byte[] requestData)
        {
            HartReply reply = new HartReply { Data = new byte[0] };
            XElement definition;
            if (!_Commands.TryGetValue(command, out definition))
            {
                reply.ResponseCode = 64;
                return reply;
            }
            XAttribute indexAt = definition.Attribute("indexAt");
            if (indexAt != null)
            {
                int at = (int)indexAt;
                definition = definition.Elements("chunk").FirstOrDefault(c => at < requestData.Length && (int)c.Attribute("index") == requestData[at]);
                if (definition == null)
                {
                    reply.ResponseCode = 2;
                    return reply;
                }
            }

            XElement request = definition.Element("request");
            if (request != null)
            {
                List<XElement> stored = request.Elements("field").Where(f => End(f) <= requestData.Length).ToList();
                if (stored.Count == 0)
                {
                    reply.ResponseCode = 5;
                    return reply;
                }
                foreach (XElement field in stored)
                {
                    _Values[(string)field.Attribute("name")] = Decode(field, requestData);
                }
                _Values["ConfigChangeCounter"] = ((ushort)(Number("ConfigChangeCounter") + 1)).ToString(_Invariant);
            }

            List<XElement> fields = (definition.Element("reply") ?? request).Elements("field").ToList();
            byte[] data = new byte[fields.Count == 0 ? 0 : fields.Max(f => End(f))];
            foreach (XElement field in fields)
            {
                Encode(field, data);
            }
            if (command > 255)
            {
                data = new byte[] { (byte)(command >> 8), (byte)command }.Concat(data).ToArray();
            }
            reply.Data = data;
            return reply;
        }

        /// <summary>
        /// A write by another master: stores the value and counts the configuration change.
        /// </summary>
        public void Write(string name, string value)
        {
            _Values[name] = value;
            _Values["ConfigChangeCounter"] = ((ushort)(Number("ConfigChangeCounter") + 1)).ToString(_Invariant);
        }

        private static int Position(XElement field)
        {
            return (int)field.Attribute("position");
        }

        private static int End(XElement field)
        {
            return Position(field) + (int)field.Attribute("length");
        }

        private string Text(string name)
        {
            string value;
            return _Values.TryGetValue(name, out value) ? value : "0";
        }

        private long Number(string name)
        {
            return (long)decimal.Parse(Text(name), _Invariant);
        }

        /// <summary>
        /// Writes the field's value into its bytes of data (OR-ed, so fields may share a byte).
        /// </summary>
        private void Encode(XElement field, byte[] data)
        {
            string name = (string)field.Attribute("name");
            string type = (string)field.Attribute("type");
            int position = Position(field);
            int length = (int)field.Attribute("length");
            string text = Text(name);
            switch (type)
            {
                case "Float":
                    byte[] bytes = BitConverter.GetBytes(float.Parse(text, _Invariant));
                    Array.Reverse(bytes);
                    Array.Copy(bytes, 0, data, position, 4);
                    break;
                case "Bool":
                    data[position] = (byte)(bool.Parse(text) ? 1 : 0);
                    break;
                case "Bit":
                    int bit = (int)field.Attribute("bit");
                    if (bool.Parse(text))
                    {
                        data[position + length - 1 - bit / 8] |= (byte)(1 << (bit % 8));
                    }
                    break;
                case "Byte":
                    int mask = (int?)field.Attribute("mask") ?? 0xFF;
                    data[position] |= (byte)((Number(name) << Shift(mask)) & mask);
                    break;
                case "Packed":
                    string packed = text.ToUpperInvariant().PadRight(length * 4 / 3).Substring(0, length * 4 / 3);
                    for (int i = 0; i < packed.Length; i += 4)
                    {
                        int group = 0;
                        for (int j = 0; j < 4; j++)
                        {
                            group = (group << 6) | (packed[i + j] & 0x3F);
                        }
                        data[position + i / 4 * 3] = (byte)(group >> 16);
                        data[position + i / 4 * 3 + 1] = (byte)(group >> 8);
                        data[position + i / 4 * 3 + 2] = (byte)group;
                    }
                    break;
                case "String":
                    for (int i = 0; i < Math.Min(length, text.Length); i++)
                    {
                        data[position + i] = (byte)text[i];
                    }
                    break;
                case "Date":
                    DateTime date = DateTime.ParseExact(text, "yyyy-MM-dd", _Invariant);
                    data[position] = (byte)date.Day;
                    data[position + 1] = (byte)date.Month;
                    data[position + 2] = (byte)(date.Year - 1900);
                    break;
                case "Time":
                    PutInteger((long)TimeSpan.Parse(text, _Invariant).TotalMilliseconds * 32, data, position, length);
                    break;
                case "HexDecimal":
                    PutInteger(long.Parse(text, NumberStyles.HexNumber, _Invariant), data, position, length);
                    break;
                default:
                    PutInteger(Number(name), data, position, length);
                    break;
            }
        }

        /// <summary>
        /// Reads the field's value from its bytes of data, as the text the data file uses.
        /// </summary>
        private static string Decode(XElement field, byte[] data)
        {
            string type = (string)field.Attribute("type");
            int position = Position(field);
            int length = (int)field.Attribute("length");
            long unsigned = 0;
            for (int i = 0; i < Math.Min(length, 8); i++)
            {
                unsigned = (unsigned << 8) | data[position + i];
            }
            switch (type)
            {
                case "Float":
                    byte[] bytes = data.Skip(position).Take(4).Reverse().ToArray();
                    return BitConverter.ToSingle(bytes, 0).ToString("R", _Invariant);
                case "Bool":
                    return (data[position] == 1).ToString();
                case "Bit":
                    return (((unsigned >> (int)field.Attribute("bit")) & 1) == 1).ToString();
                case "Byte":
                    int mask = (int?)field.Attribute("mask") ?? 0xFF;
                    return ((data[position] & mask) >> Shift(mask)).ToString(_Invariant);
                case "Int8":
                case "Int16":
                case "Int24":
                case "Int32":
                    long sign = 1L << (8 * length - 1);
                    return ((unsigned ^ sign) - sign).ToString(_Invariant);
                case "Packed":
                    char[] chars = new char[length * 4 / 3];
                    for (int i = 0; i < chars.Length; i++)
                    {
                        int offset = position + i / 4 * 3;
                        int group = (data[offset] << 16) | (data[offset + 1] << 8) | data[offset + 2];
                        int code = (group >> (6 * (3 - i % 4))) & 0x3F;
                        chars[i] = (char)((code & 0x20) == 0x20 ? code : code | 0x40);
                    }
                    return new string(chars).TrimEnd();
                case "String":
                    return new string(data.Skip(position).Take(length).Select(b => (char)b).ToArray()).Trim(' ', '\0');
                case "Date":
                    return new DateTime(data[position + 2] + 1900, data[position + 1], data[position]).ToString("yyyy-MM-dd", _Invariant);
                case "Time":
                    return TimeSpan.FromMilliseconds(unsigned / 32).ToString("c", _Invariant);
                case "HexDecimal":
                    return unsigned.ToString("X" + (2 * length), _Invariant);
                default:
                    return unsigned.ToString(_Invariant);
            }
        }

        private static void PutInteger(long value, byte[] data, int position, int length)
        {
            for (int i = 0; i < length; i++)
            {
                data[position + i] = (byte)(value >> (8 * (length - 1 - i)));
            }
        }

        private static int Shift(int mask)
        {
            int shift = 0;
            while (mask != 0 && (mask & 1) == 0)
            {
                mask >>= 1;
                shift++;
            }
            return shift;
        }
    }
}
