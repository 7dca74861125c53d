using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.velveNor;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>
    /// A host of the viewer as the Manager's is: it hands out camera channels of the recording
    /// server "qualelia\127.0.0.1" by id ("server|camera") through IDataProvider2.
    /// </summary>
    class ViewerTestHost : IViewHost3, IDataProvider2, IChannelIdParser, IChannelPropertiesProvider
    {
        class CameraInfo : IChannelInfo2, IChannel, ICameraChannel
        {
            public CameraInfo(string id) { Id = id; }
            public string Id { get; private set; }
            public bool Valid { get { return true; } }
            public IChannel Channel { get { return this; } }
            public IChannelData Data { get { return null; } }
            public IChannelData CloneData() { return null; }
            public int ProviderId { get { return 0; } }
            public string IdString { get { return Id; } }
            public string Name { get { return Camera; } }
            public int Timebase { get { return 1000000; } }
            public string Camera { get { return Id.Split('|')[1]; } }
            public string VideoServer { get { return Id.Split('|')[0]; } }
        }

        public IDataProvider DataProvider { get { return this; } }
        public string GetChannelIdFromClipboard(IDataObject dataObject) { return null; }
        public IChannelTree CreateChannelTree() { return null; }
        public object GetService(Type type) { return type.IsInstanceOfType(this) ? this : null; }

        public IChannelInfo[] AddReferences(string[] ids) { return ids.Select(id => (IChannelInfo)new CameraInfo(id)).ToArray(); }
        public void RemoveReferences(string[] ids) { }
        public bool AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            infos = ids.Select(id => (IChannelInfo2)new CameraInfo(id)).ToArray();
            return true;
        }

        public ChannelType GetChannelType(string id) { return id.Contains("|") ? ChannelType.Camera : ChannelType.Unknown; }
        public string GetDisplayName(string id) { return id.Split('|').Last(); }
        public bool IsDigital(string id) { return false; }
        public int GetChannelDimension(string id) { return 1; }
        public Image GetImage(string id) { return null; }
        public ImageList GetChannelImageList() { return null; }
        public IChannel GetChannel(string id) { return new CameraInfo(id); }
    }

    /// <summary>
    /// The recording server stand-in on 127.0.0.1 with cameras cam1 and cam2 (user admin, no
    /// password), each with a minute of recording from two minutes ago; live sessions are let
    /// through behind the licence check.
    /// </summary>
    public class ViewerServerFixture : IDisposable
    {
        public readonly RecordingServerHost Server;

        public ViewerServerFixture()
        {
            CCPlayer.Initialize(false, Path.Combine(Path.GetTempPath(), "qualelia-viewer-tests"), true, "4.0.4");
            Server = new RecordingServerHost("127.0.0.1");
            long begin = CCTimeConverter.ConvertToTimestamp(DateTime.Now.AddMinutes(-2));
            int port = 19270;
            foreach (string cam in new[] { "cam1", "cam2" })
            {
                Server.State.Configuration.Cameras.Add(new CameraConfig { Id = cam, Name = cam, Enabled = true, CamType = CameraType.Onvif });
                Server.State.Streams.Recordings[cam] = new Recording { Begin = begin, End = begin + 60 * 10000000L, StreamPortNr = port++ };
            }
            Server.State.Users["admin"] = "";
            Server.State.Streams.LiveRegistrator = cameraId => true;
            Server.Open();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class CamViewTests : IClassFixture<ViewerServerFixture>
    {
        const string Cam1 = "qualelia\\127.0.0.1|cam1";
        const string Cam2 = "qualelia\\127.0.0.1|cam2";

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>
        /// Runs open (which shows a modal dialog); once the dialog is up, act gets it and closes it.
        /// </summary>
        static void WithModal<TForm>(Action open, Action<TForm> act) where TForm : Form
        {
            Exception failure = null;
            bool seen = false;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                TForm dialog = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                seen = true;
                try { act(dialog); }
                catch (Exception ex) { failure = ex; }
                if (dialog.Visible)
                    dialog.Close();
            };
            timer.Start();
            open();
            timer.Stop();
            timer.Dispose();
            Assert.True(seen, typeof(TForm).Name + " was not shown");
            if (failure != null)
                throw new Exception(typeof(TForm).Name + ": " + failure.Message, failure);
        }

        static Form CreateViewer(out ICamView3 view)
        {
            var plugin = new CamViewPlugin("MANAGER");
            plugin.SetHost(new ViewerTestHost());
            view = plugin.CreateView("CamView") as ICamView3;
            Assert.NotNull(view);
            var form = new Form { Size = new Size(800, 600) };
            view.MainControl.Dock = DockStyle.Fill;
            form.Controls.Add(view.MainControl);
            form.Show();
            view.AddChannel(Cam1);
            view.AddChannel(Cam2);
            return form;
        }

        [Fact]
        public void CamViewShowsTwoCamerasLiveThenReplay()
        {
            ICamView3 view;
            using (Form form = CreateViewer(out view))
            {
                var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
                Assert.True(PlayerTestHelper.Until(() => cams.Count == 2 && cams.All(c => c.IsLiveMode && c.Visible), 15000), "no two live tiles");
                Assert.Equal(new[] { "cam1", "cam2" }, cams.Select(c => c.GetCameraName()).ToArray());
                Assert.True(cams.All(c => c.Bounds.Width > 0 && c.Parent != null));

                var timeLine = Field<Control>(view, "timeLine");
                Assert.True(timeLine.Visible && timeLine.Height > 0, "no timeline");

                DateTime replayAt = DateTime.Now.AddMinutes(-1.5);
                foreach (CamControl cam in cams)
                    cam.JumpTo(replayAt, false);
                Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsReplayMode), 15000), "not in replay");

                using (Bitmap shot = new Bitmap(form.Width, form.Height))
                {
                    form.DrawToBitmap(shot, new Rectangle(Point.Empty, form.Size));
                    shot.Save(Path.Combine(Path.GetTempPath(), "h3-camview.png"));
                }

                Call(view, "ChangeLiveAll", true);
                Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsLiveMode), 15000), "not back live");
                view.Dispose();
            }
        }
    }
}
