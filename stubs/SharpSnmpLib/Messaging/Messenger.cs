// Stands in for Lextm.SharpSnmpLib: the manager side used by RenviMex - request IDs, v2c traps,
// v2c/v3 informs (acknowledged) and SNMPv3 engine discovery (RFC 3414 section 4).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    public static class Messenger
    {
        private static int _requestId = new Random().Next(1, int.MaxValue / 2);
        private static int _messageId = new Random().Next(1, int.MaxValue / 2);

        public static int NextRequestId => Interlocked.Increment(ref _requestId);

        /// <summary>
        /// This counter is internal in this stub, while the library's Messenger exposes
        /// NextMessageId publicly.
        /// </summary>
        internal static int NextMessageId => Interlocked.Increment(ref _messageId);

        /// <summary>Sends a v2c trap (snmpTrapOID.0 = enterprise).</summary>
        public static Task SendTrapV2Async(int requestId, VersionCode version, IPEndPoint receiver, OctetString community,
            ObjectIdentifier enterprise, uint timestamp, IList<Variable> variables)
        {
            if (version != VersionCode.V2)
                throw new NotSupportedException("Only SNMP v2c is supported");
            return new TrapV2Message(requestId, version, community, enterprise, timestamp, variables).SendAsync(receiver);
        }

        /// <summary>
        /// Sends an inform and waits for the receiver's response. For v3 the community is the user name, and
        /// the report of a discovery gives the receiver's engine ID, boots and time.
        /// </summary>
        public static async Task<IList<Variable>> SendInformAsync(int requestId, VersionCode version, IPEndPoint receiver,
            OctetString community, ObjectIdentifier enterprise, uint timestamp, IList<Variable> variables,
            IPrivacyProvider privacy, ISnmpMessage report)
        {
            if (receiver == null)
                throw new ArgumentNullException(nameof(receiver));
            var pdu = Pdu.Notification(SnmpType.InformRequestPdu, requestId, enterprise, timestamp, variables);
            SnmpMessage message;
            switch (version)
            {
                case VersionCode.V2:
                    message = new SnmpMessage { Version = version, Community = community, Pdu = pdu };
                    break;
                case VersionCode.V3:
                    var discovered = SnmpMessageExtension.Unwrap(report)
                                     ?? throw new ArgumentException("A discovery report is needed for v3", nameof(report));
                    message = new SnmpMessage
                    {
                        Version = version,
                        MessageId = NextMessageId,
                        Flags = SnmpMessage.ReportableFlag,
                        UserName = community,
                        Privacy = privacy ?? throw new ArgumentNullException(nameof(privacy)),
                        EngineId = discovered.EngineId,
                        EngineBoots = discovered.EngineBoots,
                        EngineTime = discovered.EngineTime,
                        ContextEngineId = discovered.EngineId,
                        Pdu = pdu
                    };
                    break;
                default:
                    throw new NotSupportedException("Informs need SNMP v2c or v3");
            }

            var response = await ExchangeAsync(message, receiver, privacy).ConfigureAwait(false);
            if (response.Pdu.Type == SnmpType.ReportPdu)
            {
                var first = response.Pdu.Variables.Count > 0 ? response.Pdu.Variables[0].Id.ToString() : "";
                throw new SnmpException($"The receiver answered with a report {first}");
            }
            if (response.Pdu.ErrorStatus != 0)
                throw new SnmpException($"The receiver answered with error status {response.Pdu.ErrorStatus}");
            return response.Pdu.Variables;
        }

        public static Discovery GetNextDiscovery(SnmpType type)
        {
            return new Discovery(NextMessageId, NextRequestId, type);
        }

        /// <summary>Sends one message and waits for the answer that carries its message (or request) ID.</summary>
        internal static async Task<SnmpMessage> ExchangeAsync(SnmpMessage request, IPEndPoint receiver, IPrivacyProvider privacy)
        {
            var bytes = request.ToBytes();
            using (var udp = new UdpClient(receiver.AddressFamily))
            {
                await udp.SendAsync(bytes, bytes.Length, receiver).ConfigureAwait(false);
                while (true)
                {
                    var result = await udp.ReceiveAsync().ConfigureAwait(false);
                    SnmpMessage answer;
                    try
                    {
                        answer = SnmpMessage.Decode(result.Buffer);
                        if (answer.Version != request.Version)
                            continue;
                        if (answer.Version == VersionCode.V3)
                        {
                            if (answer.MessageId != request.MessageId)
                                continue;
                            if (answer.IsAuthenticated && privacy?.AuthenticationProvider != null &&
                                !answer.VerifyDigest(privacy.AuthenticationProvider, answer.EngineId.GetRaw()))
                                continue;
                            if (answer.IsPrivate)
                            {
                                if (privacy == null)
                                    continue;
                                answer.Decrypt(privacy);
                            }
                        }
                        else if (answer.Pdu.RequestId != request.Pdu.RequestId)
                        {
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (answer.Pdu.Type == SnmpType.ResponsePdu || answer.Pdu.Type == SnmpType.ReportPdu)
                        return answer;
                }
            }
        }
    }

    /// <summary>SNMPv3 discovery: an unauthenticated, reportable message that the receiver answers with a report
    /// carrying its engine ID, boots and time.</summary>
    public sealed class Discovery
    {
        private readonly SnmpMessage _message;

        internal Discovery(int messageId, int requestId, SnmpType type)
        {
            _message = new SnmpMessage
            {
                Version = VersionCode.V3,
                MessageId = messageId,
                Flags = SnmpMessage.ReportableFlag,
                Pdu = new Pdu { Type = type, RequestId = requestId }
            };
        }

        public async Task<ISnmpMessage> GetResponseAsync(IPEndPoint receiver)
        {
            if (receiver == null)
                throw new ArgumentNullException(nameof(receiver));
            var answer = await Messenger.ExchangeAsync(_message, receiver, null).ConfigureAwait(false);
            if (answer.Pdu.Type != SnmpType.ReportPdu)
                throw new SnmpException("Discovery was not answered with a report");
            return answer;
        }
    }
}
