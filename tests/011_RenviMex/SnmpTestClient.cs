using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using RenviMex;
using VersionCode = Lextm.SharpSnmpLib.VersionCode;

namespace qualelia.Tests
{
	/// <summary>A small SNMP manager for the tests: sends one request to the agent on 127.0.0.1 and waits for one answer.</summary>
	internal static class SnmpTestClient
	{
		public static QualeliaSnmp StartAgent(int port, System.Action<QualeliaSnmp> setup = null)
		{
			var snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix);
			snmp.EndPointsToListen = new List<IPEndPoint> { new IPEndPoint(IPAddress.Loopback, port) };
			// The callback runs after the endpoint list is set and before Start, so a test can
			// change the agent's configuration before it begins listening.
			setup?.Invoke(snmp);
			snmp.Start();
			return snmp;
		}

		public static SnmpMessage Exchange(SnmpMessage request, int port, int timeoutMs = 2000)
		{
			var bytes = request.ToBytes();
			// Port 0 lets the system pick a free local port, and the agent replies to that source
			// endpoint.
			using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				// With a receive timeout, Receive throws a SocketException instead of blocking
				// forever. The catch turns that into null, so a test can assert that the agent
				// gave no answer.
				udp.Client.ReceiveTimeout = timeoutMs;
				udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port));
				var remote = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					return SnmpMessage.Decode(udp.Receive(ref remote));
				}
				catch (SocketException)
				{
					return null;
				}
			}
		}

		public static SnmpMessage Community(VersionCode version, string community, SnmpType type, params object[] oids)
		{
			return new SnmpMessage
			{
				Version = version,
				Community = new OctetString(community),
				Pdu = Request(type, oids)
			};
		}

		/// <summary>
		/// Each object becomes an OID through its ToString. With no OIDs the PDU has an empty
		/// variable list, which is what Discover sends.
		/// </summary>
		public static Pdu Request(SnmpType type, params object[] oids)
		{
			return new Pdu
			{
				Type = type,
				RequestId = Messenger.NextRequestId,
				Variables = oids.Select(oid => new Variable(new ObjectIdentifier(oid.ToString()))).ToList()
			};
		}

		/// <summary>The discovery report of the agent: its engine ID, boots and time.</summary>
		public static SnmpMessage Discover(int port)
		{
			// A version 3 GetRequest with the reportable flag and no user or engine values. Under
			// the SNMPv3 discovery rules the agent answers with a report carrying its engine ID,
			// boots and time.
			return Exchange(new SnmpMessage
			{
				Version = VersionCode.V3,
				MessageId = Messenger.NextMessageId,
				Flags = SnmpMessage.ReportableFlag,
				Pdu = Request(SnmpType.GetRequestPdu)
			}, port);
		}

		public static SnmpMessage V3(SnmpMessage report, string user, IPrivacyProvider privacy, Pdu pdu)
		{
			// The report must come from Discover against the same agent. Its engine ID serves as
			// both the authoritative and the context engine, and its boots and time put the
			// request inside the agent's time window.
			return new SnmpMessage
			{
				Version = VersionCode.V3,
				MessageId = Messenger.NextMessageId,
				Flags = SnmpMessage.ReportableFlag,
				UserName = new OctetString(user),
				Privacy = privacy,
				EngineId = report.EngineId,
				EngineBoots = report.EngineBoots,
				EngineTime = report.EngineTime,
				ContextEngineId = report.EngineId,
				Pdu = pdu
			};
		}

		public static IList<string> Values(SnmpMessage response)
		{
			// Expects a non-null response, so a timeout from Exchange has to be checked before
			// calling this.
			return response.Pdu.Variables.Select(v => v.Data.ToString()).ToList();
		}
	}
}
