using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.Client.View;
using qualelia.View.velveNor;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>The PTZ of a viewer tile: presets, goto and mouse moves reach the camera's PTZ on the server.</summary>
    public class PtzTests : IClassFixture<ViewerServerFixture>
    {
        const string Cam1 = "qualelia\\127.0.0.1|cam1";

        readonly RecordingServerHost server;

        public PtzTests(ViewerServerFixture fixture)
        {
            server = fixture.Server;
        }

        static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        PanTiltZoomVector Position()
        {
            lock (server.State.Lock)
                return server.State.Ptz["cam1"].Position;
        }

        [Fact]
        public void TilePresetsGotoAndMouseMoveReachTheCamera()
        {
            // cam1's source settings leave PTZ on, so the server reports it PTZ capable; it has one preset
            var ptz = new CameraPtzState();
            ptz.Presets.Add(new PTZPreset { token = "p1", Name = "door", Number = 1, position = new PanTiltZoomVector { x = 0.5f, y = -0.25f, z = 0.5f } });
            lock (server.State.Lock)
            {
                server.State.Configuration.Cameras.First(c => c.Id == "cam1").Source = new OnvifSourceConfig();
                server.State.Ptz["cam1"] = ptz;
            }

            var plugin = new CamViewPlugin("MANAGER");
            plugin.SetHost(new ViewerTestHost());
            var view = (ICamView3)plugin.CreateView("CamView");
            using (var form = new Form { Size = new Size(800, 600) })
            {
                view.MainControl.Dock = DockStyle.Fill;
                form.Controls.Add(view.MainControl);
                form.Show();
                view.AddChannel(Cam1);
                var cams = (System.Collections.ObjectModel.ObservableCollection<CamControl>)view.GetType()
                    .GetField("cams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
                Assert.True(PlayerTestHelper.Until(() => cams.Count == 1, 5000), "no tile");
                Call(view, "ChangeLiveAll", true);
                CamControl cam = cams[0];
                Assert.True(PlayerTestHelper.Until(() => cam.IsLiveMode && cam.PtzSupported, 15000), "cam1 not live with PTZ");

                Assert.Equal(new[] { "p1" }, cam.PtzGetPresets(-1).Select(p => p.token).ToArray());
                cam.PtzGotoPreset("p1");
                Assert.Equal(new[] { 0.5f, -0.25f, 0.5f }, new[] { Position().x, Position().y, Position().z });
                Assert.Equal(0.5f, cam.PtzGetStatus().position.x);

                // a preset the camera doesn't have: the server refuses, the view goes on, the camera stays
                cam.PtzGotoPreset("none");
                Assert.Equal(0.5f, Position().x);

                // PTZ mode (wheel button), then a click right of the centre pans right from the current position
                cam.PtzMode = true;
                Assert.True(cam.PtzMode, "no PTZ mode");
                Rectangle r = cam.ClientRectangle;
                var right = new MouseEventArgs(MouseButtons.Left, 1, r.Right - 1, r.Top + r.Height / 2, 0);
                Call(cam, "player_MouseDown", null, right);
                Call(cam, "player_MouseUp", null, right);
                Assert.True(Position().x > 0.5f, "no pan: " + Position().x);
                Assert.Equal(-0.25f, Position().y);
                lock (server.State.Lock)
                    Assert.Equal(2, ptz.Moves.Count);

                // home: no home preset, so the origin
                cam.PtzGotoHome();
                Assert.Equal(new[] { 0f, 0f, 0f }, new[] { Position().x, Position().y, Position().z });
                view.Dispose();
            }
        }
    }
}
