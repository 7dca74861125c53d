// Stands in for Lextm.SharpSnmpLib: SNMP messages (v1/v2c community messages, v3 USM messages,
// RFC 3412/3414/3416) with their PDUs, and the SNMPv1/v2 trap messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Only Version, Privacy and ToBytes are offered here, while the library's ISnmpMessage also
    /// exposes the header, the security parameters and the scope of a message.
    /// </summary>
    public interface ISnmpMessage
    {
        VersionCode Version { get; }

        IPrivacyProvider Privacy { get; }

        byte[] ToBytes();
    }

    /// <summary>
    /// Only MessageId and SendAsync are offered here, while the library's SnmpMessageExtension also
    /// has others, such as RequestId, TypeCode, Pdu and Variables.
    /// </summary>
    public static class SnmpMessageExtension
    {
        /// <summary>The message ID of a v3 message, the request ID of a v1/v2c message.</summary>
        public static int MessageId(this ISnmpMessage message)
        {
            var inner = Unwrap(message);
            // A message of any class other than SnmpMessage, TrapV1Message or TrapV2Message gives
            // 0 in this stub, while the library reads the ID from the header or PDU of any
            // message.
            if (inner == null)
                return 0;
            return inner.Version == VersionCode.V3 ? inner.MessageId : inner.Pdu?.RequestId ?? 0;
        }

        /// <summary>Sends the message in one datagram; no answer is awaited.</summary>
        public static async Task SendAsync(this ISnmpMessage message, EndPoint receiver)
        {
            if (receiver == null)
                throw new ArgumentNullException(nameof(receiver));
            var bytes = message.ToBytes();
            using (var socket = new Socket(receiver.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                await Task.Factory.FromAsync(
                    (callback, state) => socket.BeginSendTo(bytes, 0, bytes.Length, SocketFlags.None, receiver, callback, state),
                    socket.EndSendTo, null).ConfigureAwait(false);
            }
        }

        internal static SnmpMessage Unwrap(ISnmpMessage message)
        {
            switch (message)
            {
                case SnmpMessage m:
                    return m;
                case TrapV1Message t1:
                    return t1.Inner;
                case TrapV2Message t2:
                    return t2.Inner;
                default:
                    return null;
            }
        }
    }

    /// <summary>SNMPv1 trap (RFC 1157).</summary>
    public sealed class TrapV1Message : ISnmpMessage
    {
        internal SnmpMessage Inner { get; }

        public TrapV1Message(VersionCode version, IPAddress agent, OctetString community, ObjectIdentifier enterprise,
            GenericCode generic, int specific, uint time, IList<Variable> variables)
        {
            if (version != VersionCode.V1)
                throw new ArgumentException("Only SNMP v1 is supported", nameof(version));
            var agentBytes = (agent ?? IPAddress.Any).GetAddressBytes();
            if (agentBytes.Length != 4)
                throw new ArgumentException("The agent address must be an IPv4 address", nameof(agent));
            Inner = new SnmpMessage
            {
                Version = version,
                Community = community ?? throw new ArgumentNullException(nameof(community)),
                Pdu = new Pdu
                {
                    Type = SnmpType.TrapV1Pdu,
                    Enterprise = enterprise ?? throw new ArgumentNullException(nameof(enterprise)),
                    AgentAddress = agentBytes,
                    Generic = (int)generic,
                    Specific = specific,
                    TimeStamp = time,
                    Variables = new List<Variable>(variables ?? new List<Variable>())
                }
            };
        }

        public VersionCode Version => Inner.Version;

        public IPrivacyProvider Privacy => Inner.Privacy;

        public byte[] ToBytes()
        {
            return Inner.ToBytes();
        }
    }

    /// <summary>SNMPv2 trap (RFC 3416): sysUpTime.0 and snmpTrapOID.0 come first, then the variables.</summary>
    public sealed class TrapV2Message : ISnmpMessage
    {
        internal SnmpMessage Inner { get; }

        /// <summary>A v3 trap, sent with the given engine ID, boots and time (the sender is authoritative).</summary>
        public TrapV2Message(VersionCode version, int messageId, int requestId, OctetString userName,
            ObjectIdentifier enterprise, uint time, IList<Variable> variables, IPrivacyProvider privacy,
            int maxMessageSize, OctetString engineId, int engineBoots, int engineTime)
        {
            if (version != VersionCode.V3)
                throw new ArgumentException("Only SNMP v3 is supported by this constructor", nameof(version));
            Inner = new SnmpMessage
            {
                Version = version,
                MessageId = messageId,
                MaxSize = maxMessageSize,
                UserName = userName ?? throw new ArgumentNullException(nameof(userName)),
                Privacy = privacy ?? throw new ArgumentNullException(nameof(privacy)),
                EngineId = engineId ?? throw new ArgumentNullException(nameof(engineId)),
                EngineBoots = engineBoots,
                EngineTime = engineTime,
                ContextEngineId = engineId,
                Pdu = Pdu.Notification(SnmpType.TrapV2Pdu, requestId, enterprise, time, variables)
            };
        }

        /// <summary>A v2c trap.</summary>
        internal TrapV2Message(int requestId, VersionCode version, OctetString community, ObjectIdentifier enterprise,
            uint time, IList<Variable> variables)
        {
            Inner = new SnmpMessage
            {
                Version = version,
                Community = community ?? throw new ArgumentNullException(nameof(community)),
                Pdu = Pdu.Notification(SnmpType.TrapV2Pdu, requestId, enterprise, time, variables)
            };
        }

        public VersionCode Version => Inner.Version;

        public IPrivacyProvider Privacy => Inner.Privacy;

        public byte[] ToBytes()
        {
            return Inner.ToBytes();
        }
    }

    internal static class WellKnownIds
    {
        public static readonly ObjectIdentifier SysUpTime = new ObjectIdentifier("1.3.6.1.2.1.1.3.0");
        public static readonly ObjectIdentifier SnmpTrapOid = new ObjectIdentifier("1.3.6.1.6.3.1.1.4.1.0");
        public static readonly ObjectIdentifier UnsupportedSecLevels = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.1.0");
        public static readonly ObjectIdentifier NotInTimeWindows = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.2.0");
        public static readonly ObjectIdentifier UnknownUserNames = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.3.0");
        public static readonly ObjectIdentifier UnknownEngineIds = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.4.0");
        public static readonly ObjectIdentifier WrongDigests = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.5.0");
        public static readonly ObjectIdentifier DecryptionErrors = new ObjectIdentifier("1.3.6.1.6.3.15.1.1.6.0");
    }

    /// <summary>
    /// Only four error statuses are named here, while the library's public ErrorCode enum names
    /// every RFC 3416 status, such as badValue, readOnly and noAccess.
    /// </summary>
    internal enum ErrorCode
    {
        NoError = 0,
        TooBig = 1,
        NoSuchName = 2,
        GenError = 5
    }

    /// <summary>A PDU: request/response/bulk/notification/report, or the SNMPv1 trap PDU.</summary>
    internal sealed class Pdu
    {
        public SnmpType Type;
        public int RequestId;
        public int ErrorStatus;     // non-repeaters in GetBulk
        public int ErrorIndex;      // max-repetitions in GetBulk
        public IList<Variable> Variables = new List<Variable>();

        public ObjectIdentifier Enterprise;
        public byte[] AgentAddress;
        public int Generic;
        public int Specific;
        public uint TimeStamp;

        public static Pdu Notification(SnmpType type, int requestId, ObjectIdentifier trapOid, uint time, IList<Variable> variables)
        {
            var all = new List<Variable>
            {
                new Variable(WellKnownIds.SysUpTime, new TimeTicks(time)),
                new Variable(WellKnownIds.SnmpTrapOid, trapOid ?? throw new ArgumentNullException(nameof(trapOid)))
            };
            if (variables != null)
                all.AddRange(variables);
            return new Pdu { Type = type, RequestId = requestId, Variables = all };
        }

        public byte[] ToBytes()
        {
            var ms = new MemoryStream();
            if (Type == SnmpType.TrapV1Pdu)
            {
                Enterprise.AppendBytesTo(ms);
                Ber.WriteTlv(ms, (byte)SnmpType.IPAddress, AgentAddress);
                new Integer32(Generic).AppendBytesTo(ms);
                new Integer32(Specific).AppendBytesTo(ms);
                new TimeTicks(TimeStamp).AppendBytesTo(ms);
            }
            else
            {
                new Integer32(RequestId).AppendBytesTo(ms);
                new Integer32(ErrorStatus).AppendBytesTo(ms);
                new Integer32(ErrorIndex).AppendBytesTo(ms);
            }
            var list = new MemoryStream();
            foreach (var variable in Variables)
            {
                var vb = new MemoryStream();
                variable.Id.AppendBytesTo(vb);
                variable.Data.AppendBytesTo(vb);
                Ber.WriteTlv(list, (byte)SnmpType.Sequence, vb.ToArray());
            }
            Ber.WriteTlv(ms, (byte)SnmpType.Sequence, list.ToArray());
            return Ber.Tlv((byte)Type, ms.ToArray());
        }

        public static Pdu Decode(Tlv tlv)
        {
            var pdu = new Pdu { Type = (SnmpType)tlv.Tag };
            var r = tlv.Children();
            switch (pdu.Type)
            {
                case SnmpType.TrapV1Pdu:
                    pdu.Enterprise = (ObjectIdentifier)Ber.DecodeData(r.Read((byte)SnmpType.ObjectIdentifier));
                    pdu.AgentAddress = r.Read((byte)SnmpType.IPAddress).Content();
                    pdu.Generic = (int)r.Read((byte)SnmpType.Integer32).ToInteger();
                    pdu.Specific = (int)r.Read((byte)SnmpType.Integer32).ToInteger();
                    pdu.TimeStamp = (uint)r.Read((byte)SnmpType.TimeTicks).ToInteger();
                    break;
                case SnmpType.GetRequestPdu:
                case SnmpType.GetNextRequestPdu:
                case SnmpType.ResponsePdu:
                case SnmpType.SetRequestPdu:
                case SnmpType.GetBulkRequestPdu:
                case SnmpType.InformRequestPdu:
                case SnmpType.TrapV2Pdu:
                case SnmpType.ReportPdu:
                    pdu.RequestId = (int)r.Read((byte)SnmpType.Integer32).ToInteger();
                    pdu.ErrorStatus = (int)r.Read((byte)SnmpType.Integer32).ToInteger();
                    pdu.ErrorIndex = (int)r.Read((byte)SnmpType.Integer32).ToInteger();
                    break;
                default:
                    throw new SnmpException($"Unknown PDU type 0x{tlv.Tag:X2}");
            }
            var list = r.Read((byte)SnmpType.Sequence).Children();
            while (list.HasMore)
            {
                var vb = list.Read((byte)SnmpType.Sequence).Children();
                var id = (ObjectIdentifier)Ber.DecodeData(vb.Read((byte)SnmpType.ObjectIdentifier));
                pdu.Variables.Add(new Variable(id, Ber.DecodeData(vb.Read())));
            }
            return pdu;
        }
    }

    /// <summary>A whole SNMP message of any version, as sent or received.</summary>
    internal sealed class SnmpMessage : ISnmpMessage
    {
        public const int AuthFlag = 1;
        public const int PrivFlag = 2;
        public const int ReportableFlag = 4;

        public VersionCode Version { get; set; }
        public IPrivacyProvider Privacy { get; set; } = DefaultPrivacyProvider.NoAuth;

        // v1/v2c
        public OctetString Community;

        // v3 (RFC 3412 header, RFC 3414 security parameters, scoped PDU)
        public int MessageId;
        public int MaxSize = 65507;
        public byte Flags;
        public OctetString EngineId = OctetString.Empty;
        public int EngineBoots;
        public int EngineTime;
        public OctetString UserName = OctetString.Empty;
        public byte[] AuthParameters = new byte[0];
        public byte[] PrivParameters = new byte[0];
        public OctetString ContextEngineId = OctetString.Empty;
        public OctetString ContextName = OctetString.Empty;
        public byte[] EncryptedScopedPdu;

        public Pdu Pdu;

        // as received
        public byte[] Raw;
        public int AuthParametersOffset = -1;

        public bool IsAuthenticated => (Flags & AuthFlag) != 0;
        public bool IsPrivate => (Flags & PrivFlag) != 0;
        public bool IsReportable => (Flags & ReportableFlag) != 0;

        public byte[] ToBytes()
        {
            var ms = new MemoryStream();
            new Integer32((int)Version).AppendBytesTo(ms);
            if (Version != VersionCode.V3)
            {
                Community.AppendBytesTo(ms);
                var pdu = Pdu.ToBytes();
                ms.Write(pdu, 0, pdu.Length);
                return Ber.Tlv((byte)SnmpType.Sequence, ms.ToArray());
            }

            var auth = Privacy.AuthenticationProvider;
            var priv = !(Privacy is DefaultPrivacyProvider);
            if (priv && auth == null)
                throw new SnmpException("Privacy needs authentication");
            Flags = (byte)((Flags & ReportableFlag) | (auth != null ? AuthFlag : 0) | (priv ? PrivFlag : 0));

            var scopedContent = new MemoryStream();
            ContextEngineId.AppendBytesTo(scopedContent);
            ContextName.AppendBytesTo(scopedContent);
            var pduBytes = Pdu.ToBytes();
            scopedContent.Write(pduBytes, 0, pduBytes.Length);
            var scoped = Ber.Tlv((byte)SnmpType.Sequence, scopedContent.ToArray());

            byte[] msgData;
            if (priv)
            {
                var encrypted = Privacy.Encrypt(scoped, EngineId.GetRaw(), EngineBoots, EngineTime, out var privParameters);
                PrivParameters = privParameters;
                msgData = Ber.Tlv((byte)SnmpType.OctetString, encrypted);
            }
            else
            {
                PrivParameters = new byte[0];
                msgData = scoped;
            }
            AuthParameters = auth != null ? new byte[auth.DigestLength] : new byte[0];

            var header = new MemoryStream();
            new Integer32(MessageId).AppendBytesTo(header);
            new Integer32(MaxSize).AppendBytesTo(header);
            Ber.WriteTlv(header, (byte)SnmpType.OctetString, new[] { Flags });
            new Integer32(3).AppendBytesTo(header);
            Ber.WriteTlv(ms, (byte)SnmpType.Sequence, header.ToArray());

            var sp = new MemoryStream();
            EngineId.AppendBytesTo(sp);
            new Integer32(EngineBoots).AppendBytesTo(sp);
            new Integer32(EngineTime).AppendBytesTo(sp);
            UserName.AppendBytesTo(sp);
            var authInSp = (int)sp.Position + 2;
            Ber.WriteTlv(sp, (byte)SnmpType.OctetString, AuthParameters);
            Ber.WriteTlv(sp, (byte)SnmpType.OctetString, PrivParameters);
            var spSeq = Ber.Tlv((byte)SnmpType.Sequence, sp.ToArray());
            var spOctet = Ber.Tlv((byte)SnmpType.OctetString, spSeq);
            var authInContent = (int)ms.Position + (spOctet.Length - spSeq.Length) + (spSeq.Length - (int)sp.Length) + authInSp;
            ms.Write(spOctet, 0, spOctet.Length);
            ms.Write(msgData, 0, msgData.Length);

            var content = ms.ToArray();
            var whole = Ber.Tlv((byte)SnmpType.Sequence, content);
            if (auth != null)
            {
                var offset = whole.Length - content.Length + authInContent;
                AuthParameters = auth.ComputeHash(whole, EngineId.GetRaw());
                Array.Copy(AuthParameters, 0, whole, offset, AuthParameters.Length);
            }
            return whole;
        }

        /// <summary>Parses a message; a v3 message with privacy keeps its scoped PDU encrypted.</summary>
        public static SnmpMessage Decode(byte[] raw)
        {
            var message = new SnmpMessage { Raw = raw };
            var r = new BerReader(raw, 0, raw.Length).Read((byte)SnmpType.Sequence).Children();
            var version = r.Read((byte)SnmpType.Integer32).ToInteger();
            if (version != 0 && version != 1 && version != 3)
                throw new SnmpException($"Unsupported SNMP version {version}");
            message.Version = (VersionCode)version;
            if (message.Version != VersionCode.V3)
            {
                message.Community = new OctetString(r.Read((byte)SnmpType.OctetString).Content());
                message.Pdu = Pdu.Decode(r.Read());
                return message;
            }

            var header = r.Read((byte)SnmpType.Sequence).Children();
            message.MessageId = (int)header.Read((byte)SnmpType.Integer32).ToInteger();
            message.MaxSize = (int)header.Read((byte)SnmpType.Integer32).ToInteger();
            var flags = header.Read((byte)SnmpType.OctetString);
            if (flags.Length != 1)
                throw new SnmpException("Bad msgFlags");
            message.Flags = flags.Buffer[flags.Start];
            if (header.Read((byte)SnmpType.Integer32).ToInteger() != 3)
                throw new SnmpException("Unsupported security model");
            if (message.IsPrivate && !message.IsAuthenticated)
                throw new SnmpException("Privacy without authentication");

            var sp = r.Read((byte)SnmpType.OctetString).Children().Read((byte)SnmpType.Sequence).Children();
            message.EngineId = new OctetString(sp.Read((byte)SnmpType.OctetString).Content());
            message.EngineBoots = (int)sp.Read((byte)SnmpType.Integer32).ToInteger();
            message.EngineTime = (int)sp.Read((byte)SnmpType.Integer32).ToInteger();
            message.UserName = new OctetString(sp.Read((byte)SnmpType.OctetString).Content());
            var authParameters = sp.Read((byte)SnmpType.OctetString);
            message.AuthParameters = authParameters.Content();
            message.AuthParametersOffset = authParameters.Start;
            message.PrivParameters = sp.Read((byte)SnmpType.OctetString).Content();

            var data = r.Read();
            if (message.IsPrivate)
            {
                message.EncryptedScopedPdu = data.Expect((byte)SnmpType.OctetString).Content();
            }
            else
            {
                message.DecodeScopedPdu(data.Expect((byte)SnmpType.Sequence));
            }
            return message;
        }

        private void DecodeScopedPdu(Tlv scoped)
        {
            var r = scoped.Children();
            ContextEngineId = new OctetString(r.Read((byte)SnmpType.OctetString).Content());
            ContextName = new OctetString(r.Read((byte)SnmpType.OctetString).Content());
            Pdu = Pdu.Decode(r.Read());
        }

        /// <summary>Checks the HMAC of a received message with the user's key for the given engine.</summary>
        public bool VerifyDigest(IAuthenticationProvider auth, byte[] engineId)
        {
            if (AuthParametersOffset < 0 || AuthParameters.Length != auth.DigestLength)
                return false;
            var copy = (byte[])Raw.Clone();
            for (var i = 0; i < AuthParameters.Length; i++)
                copy[AuthParametersOffset + i] = 0;
            var expected = auth.ComputeHash(copy, engineId);
            return expected.SequenceEqual(AuthParameters);
        }

        /// <summary>Decrypts the scoped PDU of a received message with privacy.</summary>
        public void Decrypt(IPrivacyProvider privacy)
        {
            if (EncryptedScopedPdu == null)
                return;
            var plain = privacy.Decrypt(EncryptedScopedPdu, EngineId.GetRaw(), EngineBoots, EngineTime, PrivParameters);
            DecodeScopedPdu(new BerReader(plain, 0, plain.Length).Read((byte)SnmpType.Sequence));
            EncryptedScopedPdu = null;
        }
    }
}
