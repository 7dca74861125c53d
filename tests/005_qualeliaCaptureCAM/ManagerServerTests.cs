using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.LiveView.Channel;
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

        /// <summary>
        /// A server search that fails (the Search button's search task faults) ends the search: the
        /// failure message shows and Search can be pressed again.
        /// </summary>
        [Fact]
        public void FailedServerSearchSaysSoAndCanBeRepeated()
        {
            using (var form = new qualelia.CaptureCAM.Forms.ServerBrowseForm())
            {
                form.Show();
                form.IsSearchingServers = true;
                var failed = Task.FromException<List<CCDiscoverdServer>>(new System.TimeoutException());
                form.GetType().GetMethod("SearchServersFinished", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { failed });
                Assert.False(form.IsSearchingServers);
                Assert.Equal(qualelia.CaptureCAM.Properties.Resources.DiscoverServer_Loading_Error, form.FeedbackSearchServers);
                Assert.True(((Control)form.GetType().GetField("btnSearch", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Enabled);
            }
        }

        /// <summary>
        /// Behind the licence check (the cameras handed to the server as its camera load does past
        /// it): a camera dragged from the Manager's server tree and dropped into the Manager's view,
        /// and one double-clicked (added), become tiles that play.
        /// </summary>
        [Fact]
        public void CameraDroppedOrDoubleClickedIntoTheViewPlays()
        {
            using (new ViewerServerFixture())
            {
                Assert.True(LiveConfig.Instance.AddServer("127.0.0.1").Wait(30000));
                CCServer server = LiveConfig.Instance.GetServerInfo(CCServer.QualeliaServerPrefix + "127.0.0.1");
                server.Cameras.Clear();
                server.Cameras.AddRange(new[] { "cam1", "cam2" }.Select(id => new CCCamera(server.Name, id, id, true, server)));
                var views = new CamViewManager((qualelia.View.velveNor.DevExpressRibbonProvider)null);
                var form = new Form { Size = new Size(800, 600) };
                try
                {
                    views.CamViewControl.Dock = DockStyle.Fill;
                    form.Controls.Add(views.CamViewControl);
                    form.Show();
                    // the drop, as LiveViewControl's drag hands it over
                    Control tree = (Control)views.CamViewControl.GetType().GetField("aaTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(views.CamViewControl);
                    var drag = new DragEventArgs(new DataObject(new DraggedTreeNode(server.Cameras[0].ChannelId, new List<IDraggableObject> { server.Cameras[0] }, Point.Empty, null)), 0, 100, 100, DragDropEffects.Copy, DragDropEffects.None);
                    foreach (string raise in new[] { "OnDragEnter", "OnDragDrop" })
                        tree.GetType().GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { drag });
                    Assert.Equal(DragDropEffects.Copy, drag.Effect);
                    var cams = (IEnumerable<qualelia.View.velveNor.CamControl>)views.CamViewControl.GetType().GetField("cams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(views.CamViewControl);
                    Assert.True(PlayerTestHelper.Until(() => cams.Count() == 1, 5000), "the dropped camera is no tile");
                    // the view's Live button, then a double-click on the second camera
                    views.CamViewControl.GetType().GetMethod("ChangeLiveAll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(views.CamViewControl, new object[] { true });
                    views.AddCamera(server.Cameras[1].ChannelId);
                    Assert.True(PlayerTestHelper.Until(() => cams.Count() == 2 && cams.All(c => c.IsLiveMode && c.CamPlayer.VideoOk), 15000), "no two playing tiles");
                    Assert.Equal(new[] { "cam1", "cam2" }, cams.Select(c => c.GetCameraName()).ToArray());
                }
                finally
                {
                    form.Close();
                    views.Dispose();
                    LiveConfig.Instance.RemoveServer(server);
                }
            }
        }
    }
}
