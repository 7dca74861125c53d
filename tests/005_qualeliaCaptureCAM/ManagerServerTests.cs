using System.Threading.Tasks;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.ViewModel.LiveView;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    public class ManagerServerTests
    {
        /// <summary>
        /// Adds a server as the Manager's add-server command does (LiveConfig.AddServer with the typed
        /// address) and gives its camera entries once loading ends; the server is removed again.
        /// </summary>
        static CCCamera[] AddServer(string address, out bool loaded)
        {
            Task<bool> load = LiveConfig.Instance.AddServer(address);
            Assert.True(load.Wait(30000), "loading the server's cameras did not end");
            loaded = load.Result;
            CCServer server = LiveConfig.Instance.GetServerInfo(CCServer.QualeliaServerPrefix + address);
            Assert.NotNull(server);
            CCCamera[] cameras = server.Cameras.ToArray();
            LiveConfig.Instance.RemoveServer(server);
            return cameras;
        }

        /// <summary>
        /// The recording-server stand-in has a camera but no server licence: the server meets the licence
        /// check and shows the "no server licence" entry, with no cameras.
        /// </summary>
        [Fact]
        public void AddedServerWithoutLicenceShowsNoServerLicenceEntryAndNoCameras()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.State.Configuration.Cameras.Add(new CameraConfig { Id = "cam1", Name = "Camera 1", Enabled = true, CamType = CameraType.Onvif });
                server.Open();

                bool loaded;
                CCCamera entry = Assert.Single(AddServer("127.0.0.1", out loaded));
                Assert.False(loaded);
                Assert.True(entry.IsErrorCam);
                Assert.Equal(qualelia.CaptureCAM.Properties.Resources.License_Server_None, entry.ErrorMsg);
            }
        }

        /// <summary>
        /// An address where no server answers gives the "cannot connect" entry.
        /// </summary>
        [Fact]
        public void AddedServerThatDoesNotAnswerShowsCannotConnectEntry()
        {
            bool loaded;
            CCCamera entry = Assert.Single(AddServer("127.0.0.1", out loaded));
            Assert.False(loaded);
            Assert.Equal(qualelia.CaptureCAM.Properties.Resources.CCServer_CannotConnectToServer, entry.ErrorMsg);
        }
    }
}
