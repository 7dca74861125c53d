/*
 * Tests the WCF clients against an in-process RecordingServerHost, which each test opens and
 * disposes. The tests cover status, version and licence reads; a command that reaches the server;
 * duplex configuration sessions and capture management; diagnose requests through CCServer; and
 * ExecuteWCF when nothing listens.
 */
using System;
using System.Linq;
using qualelia.CaptureCAM;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    public class RecordingServerClientTests
    {
        [Fact]
        public void DiagnosticsClient_ReadsStatusVersionAndNoLicence_AndCommandReachesServer()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.State.Configuration.Cameras.Add(new CameraConfig { Id = "cam1", Name = "Camera 1", Enabled = true, CamType = CameraType.Onvif });
                server.Open();

                CCStatus status = new CCDiagnosticsClient("127.0.0.1").ExecuteWCF(client => client.GetStatus());
                Assert.NotNull(status);
                Assert.True(status.CheckRunStatus(ServerRunState.CCServiceRunning, true));
                // Bits 8 to 15 of ServerStateV4 must all be zero.
                Assert.Equal(0, status.ServerStateV4 & 0xFF00);
                Assert.Equal("cam1", Assert.Single(status.Cameras).Id);

                LicenseInfo licence = new CCDiagnosticsClient("127.0.0.1").ExecuteWCF(client => client.GetLicenseInfo());
                Assert.False(licence.HasServerLicense);
                Assert.Equal(0, LicenseInfo.GetOptionValue(licence.GetOptions(), 91));

                using (var command = new CCCommandClient("127.0.0.1"))
                {
                    // The cast to uint makes the shift logical, so the top byte comes out whole: a
                    // version like 0x04xxxxxx gives 4.
                    Assert.Equal(4, (int)((uint)command.GetServerVersion() >> 24));
                    command.DoCommandV4((int)CommandID.Protect, "cam1", new LoginData("admin", string.Empty), "note", 10, 20);
                }
                // The server records each received command in State.Commands, so exactly one entry
                // shows that DoCommandV4 arrived once.
                var received = Assert.Single(server.State.Commands);
                Assert.Equal((int)CommandID.Protect, received.CommandId);
                Assert.Equal("cam1", received.CameraId);
                Assert.Equal(10, received.Begin);
            }
        }

        /// <summary>
        /// One callback type serves both duplex contracts. Only the apply's callback sets Finished,
        /// which OperationFinished calls.
        /// </summary>
        private class Callback : ICCConfigSessionCallback, ICCManagementCallback
        {
            public Action Finished;
            public void RegisterSession() { }
            public Guid KeepSessionAlive() { return Guid.Empty; }
            public void OperationFinished(int id) { Finished(); }
            public void Report(int id, ValidationMessage[] messages) { }
            public byte[] GetFileContent(string filepath) { return null; }
        }

        /// <summary>
        /// As the Manager's configuration does: stop and start capture, and an apply whose end is reported
        /// back, each letting go of its duplex client at once (the apply's client from its own callback);
        /// the stand-in holds the stopped state, the applied configuration and runs the SNMP agent it sets.
        /// </summary>
        [Fact]
        public void ConfigSession_StopStartAndApply_ReturnPromptly()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.Open();
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // The configuration session is opened first, and its id authorises each management
                // call below.
                Guid sessionClient = DuplexClientFactory.InitCCConfigSessionClient("127.0.0.1", new Callback());
                Guid session = CCConfigSessionDuplexClientFactory.OpenSession(sessionClient, "admin").SessionId;
                string error;
                foreach (var command in new[] { CaptureServiceManagementCommand.Stop, CaptureServiceManagementCommand.Start })
                {
                    Guid client = DuplexClientFactory.InitCCManagementClient("127.0.0.1", new Callback());
                    Assert.True(CCManagementDuplexClientFactory.ManageCaptureService(client, session, command, out error));
                    // Each management client is cleared right after its call, as the Manager does,
                    // before the run state is checked.
                    DuplexClientFactory.ClearClient(client);
                    // Stop leaves the server WaitingForTrigger; Start brings it back to
                    // ServerRunning.
                    Assert.Equal(command == CaptureServiceManagementCommand.Stop ? ServerRunState.WaitingForTrigger : ServerRunState.ServerRunning, server.State.RunState);
                }
                var finished = new System.Threading.ManualResetEvent(false);
                var callback = new Callback();
                Guid applyClient = DuplexClientFactory.InitCCManagementClient("127.0.0.1", callback);
                // Finished is assigned after InitCCManagementClient because it needs applyClient:
                // the callback clears its own client and then signals the test.
                callback.Finished = () => { DuplexClientFactory.ClearClient(applyClient); finished.Set(); };
                var configuration = VideoServerConfiguration.CreateDefaultConfiguration(true);
                // A distinct SNMP port lets the test tell the applied configuration from the
                // server's earlier one.
                configuration.Snmp = new SNMPConfig { Enabled = true, PortNr = 16261 };
                CCManagementDuplexClientFactory.ApplyConfig(applyClient, session, configuration, true);
                Assert.True(finished.WaitOne(10000));
                Assert.Equal(16261, server.State.Configuration.Snmp.PortNr);
                var snmp = (CCSnmpDiag)server.State.Snmp.Diagnose(new DiagnoseRequest(CCDiagnoseType.SnmpDiag));
                Assert.True(snmp.IsRunning);
                CCConfigSessionDuplexClientFactory.CloseSession(sessionClient);
                DuplexClientFactory.ClearClient(sessionClient);
                // The whole sequence must finish within 20 s, so a call that hangs on client
                // shutdown fails the test.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "took " + watch.Elapsed);
            }
        }

        /// <summary>The configuration session of a caller that went away is let go; a live one is kept.</summary>
        [Fact]
        public void ConfigSession_OfCallerGoneIsLetGo()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.Open();
                Guid first = DuplexClientFactory.InitCCConfigSessionClient("127.0.0.1", new Callback());
                Guid second = DuplexClientFactory.InitCCConfigSessionClient("127.0.0.1", new Callback());
                Assert.True(CCConfigSessionDuplexClientFactory.OpenSession(first, "first").IsSuccess);
                // While the first caller holds the session, a second OpenSession fails, and its
                // Message gives the holder's name, "first".
                CCConfigSessionData locked = CCConfigSessionDuplexClientFactory.OpenSession(second, "second");
                Assert.False(locked.IsSuccess);
                Assert.Equal("first", locked.Message);
                // Clearing the first client counts as its caller going away, which frees the
                // session for the second caller.
                DuplexClientFactory.ClearClient(first);
                Assert.True(CCConfigSessionDuplexClientFactory.OpenSession(second, "second").IsSuccess);
                DuplexClientFactory.ClearClient(second);
            }
        }

        /// <summary>
        /// The SNMP, RTSP server and time synchronisation pages' requests (CCServer.DoRequest): the server
        /// reports their capabilities, its SNMP agent's state and objects, its RTSP server and adapters.
        /// </summary>
        [Fact]
        public void DiagnoseProvider_AnswersSnmpRtspAndTimeSyncPages()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.Open();
                // Enabling SNMP directly on the server state lets the SnmpDiag answer be checked
                // against port 16262.
                server.State.Snmp.Apply(new SNMPConfig { Enabled = true, PortNr = 16262 });
                var ccServer = new qualelia.CaptureCAM.ViewModel.LiveView.CCServer(qualelia.CaptureCAM.ViewModel.LiveView.CCServer.QualeliaServerPrefix + "127.0.0.1", true);
                // Every request is expected to give exactly one result, which Single unwraps and
                // the caller casts to the type it expects.
                Func<CCDiagnoseType, string, object> ask = (type, extra) => ccServer.DoRequest(new DiagnoseRequest(type) { Extra = extra }).Result.Single();
                var caps = (bool[])ask(CCDiagnoseType.GetCaps, null);
                // Only indices 0, 1 and 3 of the capabilities array are checked.
                Assert.True(caps[0] && caps[1] && caps[3]);
                var snmp = (CCSnmpDiag)ask(CCDiagnoseType.SnmpDiag, null);
                Assert.True(snmp.IsRunning);
                Assert.Equal(16262, snmp.PortNr);
                var name = (RenviMex.QualeliaSnmpObjectInfo)ask(CCDiagnoseType.SnmpObjectInfo, "1.3.6.1.4.1.45120.0.1");
                Assert.Equal("renviMexName", name.MibName);
                Assert.Equal(RTSPStatus.Disabled, ((RTSPServerDiag)ask(CCDiagnoseType.RTSPServerStatus, null)).Status);
                Assert.Contains("lo", ((NdisAdaptersList)ask(CCDiagnoseType.CC_DIAG_GET_ADAPTERS, null)).Names);
                Assert.Null(((TimeSyncInfo)ask(CCDiagnoseType.CC_DIAG_TIMESYNC, null)).SourceDiag);
            }
        }

        /// <summary>
        /// This test opens no host, so nothing answers and ExecuteWCF is expected to give null
        /// rather than throw.
        /// </summary>
        [Fact]
        public void ExecuteWCF_GivesNullWhenNoServerAnswers()
        {
            CCStatus status = new CCDiagnosticsClient("127.0.0.1").ExecuteWCF(client => client.GetStatus());
            Assert.Null(status);
        }
    }
}
