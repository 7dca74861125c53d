using System;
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
                Assert.Equal(0, status.ServerStateV4 & 0xFF00);
                Assert.Equal("cam1", Assert.Single(status.Cameras).Id);

                LicenseInfo licence = new CCDiagnosticsClient("127.0.0.1").ExecuteWCF(client => client.GetLicenseInfo());
                Assert.False(licence.HasServerLicense);
                Assert.Equal(0, LicenseInfo.GetOptionValue(licence.GetOptions(), 91));

                using (var command = new CCCommandClient("127.0.0.1"))
                {
                    Assert.Equal(4, (int)((uint)command.GetServerVersion() >> 24));
                    command.DoCommandV4((int)CommandID.Protect, "cam1", new LoginData("admin", string.Empty), "note", 10, 20);
                }
                var received = Assert.Single(server.State.Commands);
                Assert.Equal((int)CommandID.Protect, received.CommandId);
                Assert.Equal("cam1", received.CameraId);
                Assert.Equal(10, received.Begin);
            }
        }

        [Fact]
        public void ExecuteWCF_GivesNullWhenNoServerAnswers()
        {
            CCStatus status = new CCDiagnosticsClient("127.0.0.1").ExecuteWCF(client => client.GetStatus());
            Assert.Null(status);
        }
    }
}
