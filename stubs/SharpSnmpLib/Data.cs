// Stands in for Lextm.SharpSnmpLib: SNMP data types and their BER encoding (X.690, RFC 3416).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>SNMP versions as they appear in the version field of a message.</summary>
    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V2U = 2,
        V3 = 3
    }

    /// <summary>Generic trap codes of an SNMPv1 trap.</summary>
    public enum GenericCode
    {
        ColdStart = 0,
        WarmStart = 1,
        LinkDown = 2,
        LinkUp = 3,
        AuthenticationFailure = 4,
        EgpNeighborLoss = 5,
        EnterpriseSpecific = 6
    }

    /// <summary>BER tags of SNMP data and PDUs.</summary>
    public enum SnmpType
    {
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 0x30,
        IPAddress = 0x40,
        Counter32 = 0x41,
        Gauge32 = 0x42,
        TimeTicks = 0x43,
        Opaque = 0x44,
        Counter64 = 0x46,
        NoSuchObject = 0x80,
        NoSuchInstance = 0x81,
        EndOfMibView = 0x82,
        GetRequestPdu = 0xA0,
        GetNextRequestPdu = 0xA1,
        ResponsePdu = 0xA2,
        SetRequestPdu = 0xA3,
        TrapV1Pdu = 0xA4,
        GetBulkRequestPdu = 0xA5,
        InformRequestPdu = 0xA6,
        TrapV2Pdu = 0xA7,
        ReportPdu = 0xA8
    }

    /// <summary>A value that can be BER encoded.</summary>
    public interface ISnmpData
    {
        SnmpType TypeCode { get; }

        void AppendBytesTo(Stream stream);
    }

    public sealed class OctetString : ISnmpData, IEquatable<OctetString>
    {
        private readonly byte[] _raw;

        /// <summary>Encoding used to turn strings into bytes and back.</summary>
        public static Encoding DefaultEncoding { get; set; } = Encoding.ASCII;

        public OctetString(string content) : this(DefaultEncoding.GetBytes(content ?? string.Empty))
        {
        }

        public OctetString(byte[] raw)
        {
            _raw = raw == null ? new byte[0] : (byte[])raw.Clone();
        }

        internal static readonly OctetString Empty = new OctetString(new byte[0]);

        public SnmpType TypeCode => SnmpType.OctetString;

        public byte[] GetRaw()
        {
            return (byte[])_raw.Clone();
        }

        internal int Length => _raw.Length;

        public void AppendBytesTo(Stream stream)
        {
            Ber.WriteTlv(stream, (byte)SnmpType.OctetString, _raw);
        }

        public bool Equals(OctetString other)
        {
            return other != null && _raw.SequenceEqual(other._raw);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as OctetString);
        }

        public override int GetHashCode()
        {
            return _raw.Aggregate(17, (h, b) => h * 31 + b);
        }

        public override string ToString()
        {
            return DefaultEncoding.GetString(_raw);
        }
    }

    public sealed class Integer32 : ISnmpData
    {
        public Integer32(int value)
        {
            ToInt32Value = value;
        }

        /// <summary>
        /// The value is readable only inside this assembly here, through an internal property; in
        /// SharpSnmpLib, Integer32 exposes it through the public method ToInt32().
        /// </summary>
        internal int ToInt32Value { get; }

        public SnmpType TypeCode => SnmpType.Integer32;

        public void AppendBytesTo(Stream stream)
        {
            Ber.WriteTlv(stream, (byte)SnmpType.Integer32, Ber.EncodeInteger(ToInt32Value));
        }

        public override string ToString()
        {
            return ToInt32Value.ToString();
        }
    }

    /// <summary>Base of the unsigned 32-bit application types.</summary>
    public abstract class Unsigned32Data : ISnmpData
    {
        protected Unsigned32Data(uint value)
        {
            Value = value;
        }

        internal uint Value { get; }

        public abstract SnmpType TypeCode { get; }

        public void AppendBytesTo(Stream stream)
        {
            Ber.WriteTlv(stream, (byte)TypeCode, Ber.EncodeUnsigned(Value));
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public sealed class Gauge32 : Unsigned32Data
    {
        public Gauge32(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.Gauge32;
    }

    public sealed class TimeTicks : Unsigned32Data
    {
        public TimeTicks(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.TimeTicks;
    }

    /// <summary>
    /// Counter32 is internal here, so outside code cannot build one, unlike SharpSnmpLib, where
    /// Counter32 is a public class.
    /// </summary>
    internal sealed class Counter32 : Unsigned32Data
    {
        public Counter32(uint value) : base(value)
        {
        }

        public override SnmpType TypeCode => SnmpType.Counter32;
    }

    public sealed class Null : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.Null;

        public void AppendBytesTo(Stream stream)
        {
            Ber.WriteTlv(stream, (byte)SnmpType.Null, new byte[0]);
        }

        public override string ToString()
        {
            return "Null";
        }
    }

    /// <summary>Any other value (IpAddress, Counter64, Opaque, noSuchObject...), kept as its raw content.</summary>
    internal sealed class RawData : ISnmpData
    {
        private readonly byte[] _content;

        public RawData(SnmpType type, byte[] content)
        {
            TypeCode = type;
            _content = content ?? new byte[0];
        }

        public SnmpType TypeCode { get; }

        public byte[] Content => _content;

        public void AppendBytesTo(Stream stream)
        {
            Ber.WriteTlv(stream, (byte)TypeCode, _content);
        }

        public override string ToString()
        {
            return TypeCode.ToString();
        }
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>
    {
        private readonly uint[] _ids;

        public ObjectIdentifier(uint[] id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            if (id.Length < 2)
                throw new ArgumentException("The length must be at least 2", nameof(id));
            if (id[0] > 2 || (id[0] < 2 && id[1] > 39))
                throw new ArgumentException("The first two sub-identifiers are out of range", nameof(id));
            _ids = (uint[])id.Clone();
        }

        /// <summary>
        /// Building an identifier from its dotted string is internal here, while SharpSnmpLib's
        /// string constructor is public.
        /// </summary>
        internal ObjectIdentifier(string dotted) : this(dotted.Split('.').Select(uint.Parse).ToArray())
        {
        }

        public SnmpType TypeCode => SnmpType.ObjectIdentifier;

        public uint[] ToNumerical()
        {
            return (uint[])_ids.Clone();
        }

        public void AppendBytesTo(Stream stream)
        {
            var content = new MemoryStream();
            Ber.WriteBase128(content, _ids[0] * 40 + _ids[1]);
            for (var i = 2; i < _ids.Length; i++)
            {
                Ber.WriteBase128(content, _ids[i]);
            }
            Ber.WriteTlv(stream, (byte)SnmpType.ObjectIdentifier, content.ToArray());
        }

        internal static ObjectIdentifier Decode(byte[] buffer, int start, int length)
        {
            var ids = new List<uint>();
            var pos = start;
            var end = start + length;
            var first = true;
            while (pos < end)
            {
                ulong value = 0;
                byte b;
                do
                {
                    if (pos >= end)
                        throw new SnmpException("Truncated object identifier");
                    b = buffer[pos++];
                    value = (value << 7) | (uint)(b & 0x7F);
                    if (value > uint.MaxValue)
                        throw new SnmpException("Object identifier sub-identifier too large");
                } while ((b & 0x80) != 0);
                if (first)
                {
                    var x = value < 40 ? 0u : value < 80 ? 1u : 2u;
                    ids.Add(x);
                    ids.Add((uint)(value - x * 40));
                    first = false;
                }
                else
                {
                    ids.Add((uint)value);
                }
            }
            if (ids.Count < 2)
                throw new SnmpException("Empty object identifier");
            return new ObjectIdentifier(ids.ToArray());
        }

        public bool Equals(ObjectIdentifier other)
        {
            return other != null && _ids.SequenceEqual(other._ids);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObjectIdentifier);
        }

        public override int GetHashCode()
        {
            return _ids.Aggregate(17, (h, i) => h * 31 + (int)i);
        }

        public override string ToString()
        {
            return string.Join(".", _ids);
        }
    }

    /// <summary>A variable binding: object identifier and value.</summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Data = data ?? new Null();
        }

        /// <summary>
        /// The constructor that takes only an identifier and gives it a Null value is internal
        /// here; in SharpSnmpLib it is public.
        /// </summary>
        internal Variable(ObjectIdentifier id) : this(id, new Null())
        {
        }

        /// <summary>
        /// The identifier is internal here, so callers outside this assembly cannot read it back,
        /// unlike SharpSnmpLib, where Variable.Id is public.
        /// </summary>
        internal ObjectIdentifier Id { get; }

        /// <summary>
        /// The value is internal here, while SharpSnmpLib's Variable.Data is public.
        /// </summary>
        internal ISnmpData Data { get; }

        public override string ToString()
        {
            return $"{Id}: {Data.TypeCode}: {Data}";
        }
    }

    public class SnmpException : Exception
    {
        public SnmpException(string message) : base(message)
        {
        }

        public SnmpException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>BER (definite length) encoding helpers.</summary>
    internal static class Ber
    {
        public static void WriteLength(Stream stream, int length)
        {
            if (length < 0x80)
            {
                stream.WriteByte((byte)length);
                return;
            }
            var bytes = new List<byte>();
            while (length > 0)
            {
                bytes.Insert(0, (byte)(length & 0xFF));
                length >>= 8;
            }
            stream.WriteByte((byte)(0x80 | bytes.Count));
            foreach (var b in bytes)
                stream.WriteByte(b);
        }

        public static void WriteTlv(Stream stream, byte tag, byte[] content)
        {
            stream.WriteByte(tag);
            WriteLength(stream, content.Length);
            stream.Write(content, 0, content.Length);
        }

        public static byte[] Tlv(byte tag, byte[] content)
        {
            var ms = new MemoryStream();
            WriteTlv(ms, tag, content);
            return ms.ToArray();
        }

        public static byte[] Sequence(byte tag, params ISnmpData[] items)
        {
            var ms = new MemoryStream();
            foreach (var item in items)
                item.AppendBytesTo(ms);
            return Tlv(tag, ms.ToArray());
        }

        public static byte[] EncodeInteger(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            } while (!(value == 0 && (bytes[0] & 0x80) == 0) && !(value == -1 && (bytes[0] & 0x80) != 0));
            return bytes.ToArray();
        }

        public static byte[] EncodeUnsigned(uint value)
        {
            return EncodeInteger(value);
        }

        public static long DecodeInteger(byte[] buffer, int start, int length)
        {
            if (length < 1 || length > 9)
                throw new SnmpException("Bad integer length");
            long value = (buffer[start] & 0x80) != 0 ? -1 : 0;
            for (var i = 0; i < length; i++)
                value = (value << 8) | buffer[start + i];
            return value;
        }

        public static void WriteBase128(Stream stream, uint value)
        {
            var bytes = new List<byte> { (byte)(value & 0x7F) };
            value >>= 7;
            while (value > 0)
            {
                bytes.Insert(0, (byte)(0x80 | (value & 0x7F)));
                value >>= 7;
            }
            foreach (var b in bytes)
                stream.WriteByte(b);
        }

        public static ISnmpData DecodeData(Tlv tlv)
        {
            switch ((SnmpType)tlv.Tag)
            {
                case SnmpType.Integer32:
                    return new Integer32((int)tlv.ToInteger());
                case SnmpType.OctetString:
                    return new OctetString(tlv.Content());
                case SnmpType.Null:
                    return new Null();
                case SnmpType.ObjectIdentifier:
                    return ObjectIdentifier.Decode(tlv.Buffer, tlv.Start, tlv.Length);
                case SnmpType.Gauge32:
                    return new Gauge32((uint)tlv.ToInteger());
                case SnmpType.TimeTicks:
                    return new TimeTicks((uint)tlv.ToInteger());
                case SnmpType.Counter32:
                    return new Counter32((uint)tlv.ToInteger());
                default:
                    // Any tag besides the seven handled above decodes to a RawData that holds only
                    // its tag and content bytes. This includes IP address, Counter64, Opaque,
                    // noSuchObject, noSuchInstance and endOfMibView. SharpSnmpLib instead decodes
                    // each of these to its own class.
                    return new RawData((SnmpType)tlv.Tag, tlv.Content());
            }
        }
    }

    /// <summary>One tag-length-value item inside a buffer.</summary>
    internal struct Tlv
    {
        public byte Tag;
        public byte[] Buffer;
        public int Start;
        public int Length;

        public byte[] Content()
        {
            var content = new byte[Length];
            Array.Copy(Buffer, Start, content, 0, Length);
            return content;
        }

        public long ToInteger()
        {
            return Ber.DecodeInteger(Buffer, Start, Length);
        }

        public BerReader Children()
        {
            return new BerReader(Buffer, Start, Start + Length);
        }

        public Tlv Expect(byte tag)
        {
            if (Tag != tag)
                throw new SnmpException($"Expected tag 0x{tag:X2}, got 0x{Tag:X2}");
            return this;
        }
    }

    /// <summary>Reads the items of a BER sequence one after the other.</summary>
    internal sealed class BerReader
    {
        private readonly byte[] _buffer;
        private readonly int _end;
        private int _pos;

        public BerReader(byte[] buffer, int start, int end)
        {
            _buffer = buffer;
            _pos = start;
            _end = end;
        }

        public bool HasMore => _pos < _end;

        public Tlv Read()
        {
            if (_pos + 2 > _end)
                throw new SnmpException("Truncated BER item");
            var tag = _buffer[_pos++];
            int length = _buffer[_pos++];
            if ((length & 0x80) != 0)
            {
                var count = length & 0x7F;
                if (count == 0 || count > 4 || _pos + count > _end)
                    throw new SnmpException("Bad BER length");
                length = 0;
                for (var i = 0; i < count; i++)
                    length = (length << 8) | _buffer[_pos++];
            }
            if (length < 0 || _pos + length > _end)
                throw new SnmpException("BER length beyond the end of data");
            var tlv = new Tlv { Tag = tag, Buffer = _buffer, Start = _pos, Length = length };
            _pos += length;
            return tlv;
        }

        public Tlv Read(byte tag)
        {
            return Read().Expect(tag);
        }
    }
}
