/*
 * Tests the SNMP agent end to end over loopback UDP, with SharpSnmpLib messages built by the
 * SnmpTestClient helpers. The tests cover values, tables and enums the host creates, community and
 * USM security for v1, v2c and v3, the engine ID, traps and informs, MIB file generation, flood
 * protection, licence values taken from events, and the list of clients. Each agent test uses its
 * own port and disposes the agent at the end of its using block. A null exchange result is
 * asserted where the agent must stay silent, and WaitFor polls where the agent's state is expected
 * to change after the replies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using RenviMex;
using VersionCode = Lextm.SharpSnmpLib.VersionCode;
using Xunit;
using static qualelia.Tests.SnmpTestClient;

namespace qualelia.Tests
{
	public class RenviMexTests
	{
		/// <summary>
		/// Checks the condition first, then again every 20 ms, until it holds or more than
		/// timeoutMs have passed. A 1000 ms timeout allows about 50 checks, and a condition already
		/// true returns at once without sleeping.
		/// </summary>
		private static bool WaitFor(Func<bool> condition, int timeoutMs)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > timeoutMs)
					return false;
				Thread.Sleep(20);
			}
			return true;
		}

		[Fact]
		public void V2cGetGetNextAndGetBulkServeTheValuesTheAgentCreated()
		{
			const int port = 16110;
			using (var snmp = StartAgent(port, s =>
			{
				s.CreateUserValue("1", "hello", "testText");
				s.CreateUserValue("2", 42, "testNumber");
				s.CreateTable("3", "testTable", "A table");
				s.CreateTableColumn("3", 1, QualeliaSnmpValueType.String, "testRowName", "Name");
				s.CreateTableRow("3", 7, new object[] { "row seven" });
			}))
			{
				// Created values live under this prefix. The value created as "1" is read at
				// p.1.0, where .0 marks the scalar instance.
				var p = snmp.OidQualeliaProductSpecific.ToString();

				var get = Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, p + ".1.0", p + ".2.0"), port);
				Assert.Equal(new[] { "hello", "42" }, Values(get));

				// GetNext from the first value returns the next object in OID order, which is the
				// second value.
				var next = Exchange(Community(VersionCode.V2, "public", SnmpType.GetNextRequestPdu, p + ".1.0"), port);
				Assert.Equal(p + ".2.0", next.Pdu.Variables[0].Id.ToString());
				Assert.Equal("42", next.Pdu.Variables[0].Data.ToString());

				var bulkRequest = Community(VersionCode.V2, "public", SnmpType.GetBulkRequestPdu, p + ".2.0");
				bulkRequest.Pdu.ErrorIndex = 5; // max-repetitions
				var bulk = Exchange(bulkRequest, port);
				Assert.Equal(new[] { p + ".3.1.0.7", p + ".3.1.1.7", p + ".3.1.1.7" },
					bulk.Pdu.Variables.Select(v => v.Id.ToString()));
				Assert.Equal(new[] { "7", "row seven", "EndOfMibView" }, Values(bulk));
			}
		}

		[Fact]
		public void WrongCommunityGetsNoAnswer()
		{
			const int port = 16111;
			// Once this community list is set, "public" gets silence in both v1 and v2c, while the
			// listed community is answered with the system name, which is the machine name.
			using (var snmp = StartAgent(port, s => s.SetSecurityForV1AndV2(new List<string> { "secretCommunity" })))
			{
				var oid = snmp.OidMib2SystemName + "0";
				Assert.Null(Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, oid), port, 500));
				Assert.Null(Exchange(Community(VersionCode.V1, "public", SnmpType.GetRequestPdu, oid), port, 500));
				var answer = Exchange(Community(VersionCode.V2, "secretCommunity", SnmpType.GetRequestPdu, oid), port);
				Assert.Equal(new[] { Environment.MachineName }, Values(answer));
			}
		}

		[Fact]
		public void MissingObjectsAreNoSuchNameInV1AndNoSuchObjectOrEndOfMibViewInV2()
		{
			const int port = 16112;
			using (var snmp = StartAgent(port, s => s.CreateUserValue("1", "last", "testLast")))
			{
				var name = snmp.OidMib2SystemName + "0";
				var missing = snmp.OidQualeliaProductSpecific + "9.0";
				var last = snmp.OidQualeliaProductSpecific + "1.0";

				// In v1 one missing object fails the whole request with error status 2. The error
				// index 2 is the 1-based position of the missing binding.
				var v1 = Exchange(Community(VersionCode.V1, "public", SnmpType.GetRequestPdu, name, missing), port);
				Assert.Equal(2, v1.Pdu.ErrorStatus); // noSuchName
				Assert.Equal(2, v1.Pdu.ErrorIndex);

				// In v2c the request succeeds, and only the missing binding carries NoSuchObject.
				var v2 = Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, name, missing), port);
				Assert.Equal(0, v2.Pdu.ErrorStatus);
				Assert.Equal(new[] { Environment.MachineName, "NoSuchObject" }, Values(v2));

				// The value created as "1" is the last object in the agent's tree, so GetNext past
				// it gives EndOfMibView in v2c and error status 2 in v1.
				var end = Exchange(Community(VersionCode.V2, "public", SnmpType.GetNextRequestPdu, last), port);
				Assert.Equal(new[] { "EndOfMibView" }, Values(end));

				var endV1 = Exchange(Community(VersionCode.V1, "public", SnmpType.GetNextRequestPdu, last), port);
				Assert.Equal(2, endV1.Pdu.ErrorStatus);
			}
		}

		/// <summary>
		/// Maps the agent's algorithm choices to SharpSnmpLib providers. Any value other than Sha
		/// gives MD5, and any value other than Aes128 gives DES.
		/// </summary>
		private static IPrivacyProvider Privacy(QualeliaSnmpAuthenticationAlgorithm auth, QualeliaSnmpEncryptionAlgorithm encr,
			string authPassword, string privPassword)
		{
			IAuthenticationProvider authentication = auth == QualeliaSnmpAuthenticationAlgorithm.Sha
				? (IAuthenticationProvider)new SHA1AuthenticationProvider(new OctetString(authPassword))
				: new MD5AuthenticationProvider(new OctetString(authPassword));
			return encr == QualeliaSnmpEncryptionAlgorithm.Aes128
				? (IPrivacyProvider)new AESPrivacyProvider(new OctetString(privPassword), authentication)
				: new DESPrivacyProvider(new OctetString(privPassword), authentication);
		}

		/// <summary>
		/// Each row runs on its own port with one v3 user. After discovery, each later GET changes
		/// one thing from the good request: the authentication key, the engine boots or the user
		/// name.
		/// </summary>
		[Theory]
		[InlineData(16113, QualeliaSnmpAuthenticationAlgorithm.Sha, QualeliaSnmpEncryptionAlgorithm.Aes128)]
		[InlineData(16114, QualeliaSnmpAuthenticationAlgorithm.Md5, QualeliaSnmpEncryptionAlgorithm.Des)]
		public void V3AuthPrivGetIsAnsweredOnlyWithTheUsersKeys(int port, QualeliaSnmpAuthenticationAlgorithm auth,
			QualeliaSnmpEncryptionAlgorithm encr)
		{
			using (var snmp = StartAgent(port, s =>
			{
				s.SetSecurityForV3(new List<QualeliaSnmpUserAccount>
				{
					new QualeliaSnmpUserAccount("tester", "authSecret1", auth, "privSecret1", encr)
				});
				s.CreateUserValue("1", "secret value", "testSecret");
			}))
			{
				var oid = snmp.OidQualeliaProductSpecific + "1.0";
				// The discovery report carries the engine ID that the digests below are checked
				// against.
				var report = Discover(port);
				Assert.Equal(SnmpType.ReportPdu, report.Pdu.Type);

				var privacy = Privacy(auth, encr, "authSecret1", "privSecret1");
				var answer = Exchange(V3(report, "tester", privacy, Request(SnmpType.GetRequestPdu, oid)), port);
				// The answer must come back encrypted and signed with the user's key for this
				// engine ID, and only then is it decrypted and read.
				Assert.True(answer.IsPrivate);
				Assert.True(answer.VerifyDigest(privacy.AuthenticationProvider, report.EngineId.GetRaw()));
				answer.Decrypt(privacy);
				Assert.Equal(new[] { "secret value" }, Values(answer));

				var wrongKey = Privacy(auth, encr, "wrongSecret", "privSecret1");
				var refused = Exchange(V3(report, "tester", wrongKey, Request(SnmpType.GetRequestPdu, oid)), port);
				Assert.Equal(SnmpType.ReportPdu, refused.Pdu.Type);
				Assert.Equal("1.3.6.1.6.3.15.1.1.5.0", refused.Pdu.Variables[0].Id.ToString()); // usmStatsWrongDigests

				var stale = V3(report, "tester", privacy, Request(SnmpType.GetRequestPdu, oid));
				// One more boot than the agent counts puts the request outside its time window.
				// The report that answers it is still signed with the user's key.
				stale.EngineBoots++;
				var late = Exchange(stale, port);
				Assert.Equal("1.3.6.1.6.3.15.1.1.2.0", late.Pdu.Variables[0].Id.ToString()); // usmStatsNotInTimeWindows
				Assert.True(late.IsAuthenticated && late.VerifyDigest(privacy.AuthenticationProvider, report.EngineId.GetRaw()));

				// The keys are right, but the user name is unknown to the agent.
				var unknownUser = Exchange(V3(report, "nobody", privacy, Request(SnmpType.GetRequestPdu, oid)), port);
				Assert.Equal("1.3.6.1.6.3.15.1.1.3.0", unknownUser.Pdu.Variables[0].Id.ToString()); // usmStatsUnknownUserNames
			}
		}

		[Fact]
		public void EngineIdSetByTheHostIsTheOneTheAgentAnnounces()
		{
			const int port = 16115;
			var first = new byte[] { 0x00, 0x00, 0xB0, 0x40, 1, 2, 3, 4, 5, 6, 7, 8 };
			var second = new byte[] { 0x00, 0x00, 0xB0, 0x40, 8, 7, 6, 5, 4, 3, 2, 1 };
			// The host sets the engine ID before start and again while the agent runs, and
			// discovery must show each one without a restart.
			using (var snmp = StartAgent(port, s => s.EngineId = first))
			{
				Assert.Equal(first, Discover(port).EngineId.GetRaw());
				snmp.EngineId = second;
				Assert.Equal(second, Discover(port).EngineId.GetRaw());
			}
		}

		[Fact]
		public void TrapIsSentAndInformIsAcknowledged()
		{
			// No agent is started here. Traps and informs go from the QualeliaSnmp object to a
			// receiver bound on loopback, and local port 0 leaves the source port to the system.
			using (var snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix))
			using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 16116)))
			{
				receiver.Client.ReceiveTimeout = 3000;
				var receiverEndPoint = new IPEndPoint(IPAddress.Loopback, 16116);
				var local = new IPEndPoint(IPAddress.Loopback, 0);
				var oid = snmp.GetFullOidForUserOidSuffix("5");
				var remote = new IPEndPoint(IPAddress.Any, 0);

				var trap = new QualeliaSnmpTrap(snmp);
				trap.ConfigV2(receiverEndPoint, "public", local);
				var trapSent = trap.SendAsync(oid, "camera lost");
				// The datagram is read before Result is awaited, so the send's task is checked
				// only after the trap has arrived.
				var trapMessage = SnmpMessage.Decode(receiver.Receive(ref remote));
				Assert.True(trapSent.Result.Success);
				Assert.Equal(SnmpType.TrapV2Pdu, trapMessage.Pdu.Type);
				Assert.Equal("public", trapMessage.Community.ToString());
				// The trap's OID and text travel as the second and third bindings, after the
				// uptime binding.
				Assert.Equal(oid.ToString(), trapMessage.Pdu.Variables[1].Data.ToString()); // snmpTrapOID.0
				Assert.Equal("camera lost", trapMessage.Pdu.Variables[2].Data.ToString());

				trap.ConfigV1(receiverEndPoint, "public", local);
				Assert.True(trap.SendAsync(oid, "camera lost").Result.Success);
				var trapV1 = SnmpMessage.Decode(receiver.Receive(ref remote));
				Assert.Equal(SnmpType.TrapV1Pdu, trapV1.Pdu.Type);
				Assert.Equal(local.Address.GetAddressBytes(), trapV1.Pdu.AgentAddress); // the given local end point

				var inform = new QualeliaSnmpInform(snmp);
				inform.ConfigV2(receiverEndPoint, "public", local);
				var informSent = inform.SendAsync(oid, "camera back");
				var informMessage = SnmpMessage.Decode(receiver.Receive(ref remote));
				Assert.Equal(SnmpType.InformRequestPdu, informMessage.Pdu.Type);
				Assert.Equal("camera back", informMessage.Pdu.Variables[2].Data.ToString());
				// The test answers the inform as a manager would: a Response PDU with the same
				// request ID and bindings, sent back to the address and port the inform came from.
				// Result is read only after this response goes out.
				var response = new SnmpMessage
				{
					Version = VersionCode.V2,
					Community = informMessage.Community,
					Pdu = new Pdu { Type = SnmpType.ResponsePdu, RequestId = informMessage.Pdu.RequestId, Variables = informMessage.Pdu.Variables }
				}.ToBytes();
				receiver.Send(response, response.Length, remote);
				var result = informSent.Result;
				Assert.True(result.Success, result.Exception?.ToString());
				Assert.Equal(informMessage.Pdu.RequestId, result.RequestId);
			}
		}

		[Fact]
		public void MibGeneratorWritesFilesWithTheCreatedObjects()
		{
			using (var snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix))
			{
				// Creates a scalar, an enum type with a value of it, and a table with one column,
				// each under a name the MIB text must contain.
				snmp.CreateUserValue("1", 5, "cameraCount", "Number of cameras");
				var level = snmp.RegisterEnumDataType("AlarmLevel", "Alarm level", new Dictionary<int, string> { { 1, "low" }, { 2, "high" } });
				snmp.CreateEnumUserValue("2", level, 1, "alarmLevel", "Current alarm level");
				snmp.CreateTable("3", "cameraTable", "Cameras");
				snmp.CreateTableColumn("3", 1, QualeliaSnmpValueType.String, "cameraName", "Camera name");

				// The output goes to a new random directory under the temp path, deleted at the
				// end.
				var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				var generator = new QualeliaSnmpMibGenerator(snmp);
				generator.Generate();
				generator.SaveToFile(dir);

				var product = File.ReadAllText(Path.Combine(dir, generator.ProductMibFilename));
				Assert.Contains("cameraCount OBJECT-TYPE", product);
				Assert.Contains("alarmLevel OBJECT-TYPE", product);
				// The enum type appears under its name with a QualeliaEnum prefix, and its members
				// appear in name(number) form, as in "low(1)".
				Assert.Contains("QualeliaEnumAlarmLevel", product);
				Assert.Contains("low(1)", product);
				Assert.Contains("cameraTable OBJECT-TYPE", product);
				Assert.Contains("cameraName OBJECT-TYPE", product);
				var general = File.ReadAllText(Path.Combine(dir, generator.GeneralMibFilename));
				Assert.Contains("renviMexName OBJECT-TYPE", general);
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void MibGeneratorWritesAnObjectCreatedWithoutDescription()
		{
			using (var snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix))
			{
				// Only the suffix, value and name are given, with no description.
				snmp.CreateUserValue("4", 7, "doorCount");

				var generator = new QualeliaSnmpMibGenerator(snmp);
				generator.Generate();
				var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				generator.SaveToFile(dir);

				Assert.Contains("doorCount OBJECT-TYPE", File.ReadAllText(Path.Combine(dir, generator.ProductMibFilename)));
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void FloodBansTheAgentUntilTheBanEnds()
		{
			const int port = 16117;
			using (var snmp = StartAgent(port))
			{
				// After these five requests, sent close together, the agent must stop itself,
				// refuse Start while banned and give no answer. It must then start again on its
				// own, and WaitFor allows 2 s for the stop and 3 s for the restart.
				snmp.DosProtectionExternal.Config(5, TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(1000));
				var oid = snmp.OidMib2SystemName + "0";
				for (var i = 0; i < 5; i++)
					Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, oid), port, 300);

				Assert.True(WaitFor(() => !snmp.IsStarted, 2000));
				Assert.Throws<QualeliaSnmpIsBannedException>(() => snmp.Start());
				Assert.Null(Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, oid), port, 200));

				Assert.True(WaitFor(() => snmp.IsStarted, 3000));
				Assert.NotNull(Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, oid), port));
			}
		}

		[Fact]
		public void LicenceValuesArePublishedFromTheRequestedEvents()
		{
			const int port = 16118;
			using (var snmp = StartAgent(port, s =>
			{
				// The handlers fill in a value each time it is asked for. IsValid true is
				// published as "1", and the serial number, which has no handler, comes back as
				// Null.
				s.LicensingIsValidRequested += (o, e) => e.Value = true;
				s.LicensingCustomerRequested += (o, e) => e.Value = "Customer A";
			}))
			{
				var answer = Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu,
					snmp.OidQualeliaProductGeneralLicensingIsValid + "0", snmp.OidQualeliaProductGeneralLicensingCustomer + "0",
					snmp.OidQualeliaProductGeneralLicensingSn + "0"), port);
				Assert.Equal(new[] { "1", "Customer A", "Null" }, Values(answer));
			}
		}

		[Fact]
		public void GetClientsListsTheStationsThatAsked()
		{
			const int port = 16119;
			using (var snmp = StartAgent(port))
			{
				var oid = snmp.OidMib2SystemName + "0";
				// One v1 and one v2c request from the same address must make a single client with
				// two messages and both version flags set. WaitFor gives the count up to 1 s to
				// reach two.
				Exchange(Community(VersionCode.V1, "public", SnmpType.GetRequestPdu, oid), port);
				Exchange(Community(VersionCode.V2, "public", SnmpType.GetRequestPdu, oid), port);

				Assert.True(WaitFor(() => snmp.GetClients().Sum(c => c.MessageCount) == 2, 1000));
				var client = Assert.Single(snmp.GetClients());
				Assert.Equal("127.0.0.1", client.Address);
				Assert.Equal(QualeliaSnmpProtocolVersions.V1 | QualeliaSnmpProtocolVersions.V2c, client.Version);
			}
		}
	}
}
