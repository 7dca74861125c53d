using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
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
            /// <summary>
            /// The id is kept exactly as given, and IdString hands back that same string.
            /// </summary>
            public CameraInfo(string id) { Id = id; }
            public string Id { get; private set; }
            /// <summary>
            /// Every channel reports itself valid but has no data: Data and CloneData both return
            /// null.
            /// </summary>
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

        /// <summary>
        /// The host is its own data provider, so the plugin's IDataProvider2 calls land on the
        /// methods further down this class.
        /// </summary>
        public IDataProvider DataProvider { get { return this; } }
        public string GetChannelIdFromClipboard(IDataObject dataObject) { return null; }
        /// <summary>
        /// Each call builds a new tree with its own TreeView, so selections in one channel combo
        /// never reach another.
        /// </summary>
        public IChannelTree CreateChannelTree() { return new ChannelTree(); }

        /// <summary>The host's channel tree: one node per camera.</summary>
        class ChannelTree : IChannelTree
        {
            /// <summary>
            /// The TreeView is the control the plugin embeds (Control), and its node keys carry the
            /// channel ids.
            /// </summary>
            readonly TreeView tree = new TreeView();
            public ChannelTree()
            {
                // Nodes.Add(key, text) stores the full channel id as the node's Name and the
                // camera name as its text. SelectedChannel and DoubleClick report that Name.
                tree.Nodes.Add("qualelia\\127.0.0.1|cam1", "cam1");
                tree.Nodes.Add("qualelia\\127.0.0.1|cam2", "cam2");
                // Bridges the TreeView's events to the IChannelTree events. A double click passes
                // the clicked node's Name, which is its channel id.
                tree.AfterSelect += (s, e) => AfterSelectionChanged?.Invoke(this, EventArgs.Empty);
                tree.NodeMouseDoubleClick += (s, e) => DoubleClick?.Invoke(this, e.Node.Name);
            }
            public Control Control { get { return tree; } }
            public ChannelTreeFilter Filter { get; set; }
            public bool MultiSelect { get; set; }
            public bool AllowDrag { get; set; }
            public string SelectedChannel
            {
                get { return tree.SelectedNode == null ? null : tree.SelectedNode.Name; }
                // FirstOrDefault gives null for an id that is not in the tree, so setting an
                // unknown id (or null) clears the selection.
                set { tree.SelectedNode = tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == value); }
            }
            public event EventHandler AfterSelectionChanged;
            public event ChannelTreeDoubleClickHandler DoubleClick;
        }
        /// <summary>
        /// Returns the host for any service type it implements, such as IChannelIdParser or
        /// IChannelPropertiesProvider, and null for any other type.
        /// </summary>
        public object GetService(Type type) { return type.IsInstanceOfType(this) ? this : null; }

        // An id naming no camera gets no channel (null), as the Manager's host does.
        public IChannelInfo[] AddReferences(string[] ids) { return ids.Select(id => id != null && id.Contains("|") ? (IChannelInfo)new CameraInfo(id) : null).ToArray(); }
        public void RemoveReferences(string[] ids) { }
        /// <summary>
        /// Uses the same rule as AddReferences, giving a null entry for each id without '|'. It
        /// returns true even when entries are null, so callers must check each entry.
        /// </summary>
        public bool AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            infos = ids.Select(id => id != null && id.Contains("|") ? (IChannelInfo2)new CameraInfo(id) : null).ToArray();
            return true;
        }

        /// <summary>
        /// Only ids that contain '|' count as cameras; the test host knows no other channel type.
        /// </summary>
        public ChannelType GetChannelType(string id) { return id.Contains("|") ? ChannelType.Camera : ChannelType.Unknown; }
        public string GetDisplayName(string id) { return id.Split('|').Last(); }
        public bool IsDigital(string id) { return false; }
        public int GetChannelDimension(string id) { return 1; }
        public Image GetImage(string id) { return null; }
        public ImageList GetChannelImageList() { return null; }
        /// <summary>
        /// Builds a fresh CameraInfo on each call without checking the id, so two calls never
        /// return the same object.
        /// </summary>
        public IChannel GetChannel(string id) { return new CameraInfo(id); }
    }

    /// <summary>
    /// The recording server stand-in on 127.0.0.1 with cameras cam1 and cam2 (user admin, no
    /// password), each with a minute of recording from two minutes ago; live sessions are let
    /// through behind the licence check.
    /// </summary>
    public class ViewerServerFixture : IDisposable
    {
        /// <summary>
        /// Public so that tests can reach the server's State (recordings, users, commands, live
        /// registration) while it runs.
        /// </summary>
        public RecordingServerHost Server;

        /// <summary>
        /// Through IClassFixture, xUnit builds this once before the first CamViewTests test and
        /// disposes it after the last, so every test sees the same server.
        /// </summary>
        public ViewerServerFixture()
        {
            // Sets up the player library, with a working folder under the temp path, before any
            // server or view exists.
            CCPlayer.Initialize(false, Path.Combine(Path.GetTempPath(), "qualelia-viewer-tests"), true, "4.0.4");
            // The server runs in this process, and Mono's net.tcp holds a pool thread for each open session
            // and each opening client; past its minimum the pool adds threads slowly, so late in a full run
            // the players' streams and exports waited seconds for one. The run gets its threads at once.
            ThreadPool.SetMinThreads(64, 64);
            // The server's port is shared with other test runs on this machine: wait (bounded) for it.
            for (int attempt = 0; ; attempt++)
            {
                // A SocketException while opening means the port is taken. The half-built host is
                // disposed and the next try comes 2 s later. Attempts 0 to 59 are caught, about
                // two minutes in all; at attempt 60 the filter is false and the exception leaves
                // the constructor.
                try { Open(); return; }
                catch (System.Net.Sockets.SocketException) when (attempt < 60) { Server.Dispose(); Thread.Sleep(2000); }
            }
        }

        /// <summary>
        /// Builds a new host on each call, so a retry never reuses the host that an earlier failed
        /// attempt disposed.
        /// </summary>
        private void Open()
        {
            Server = new RecordingServerHost("127.0.0.1");
            // Recordings start two minutes before now. End lies 600000000 timestamp units after
            // Begin, which is the one minute of recording the fixture describes; the tests' replay
            // and export times fall inside it.
            long begin = CCTimeConverter.ConvertToTimestamp(DateTime.Now.AddMinutes(-2));
            // Stream ports are handed out in camera order: cam1 gets 19270 and cam2 gets 19271.
            int port = 19270;
            foreach (string cam in new[] { "cam1", "cam2" })
            {
                Server.State.Configuration.Cameras.Add(new CameraConfig { Id = cam, Name = cam, Enabled = true, CamType = CameraType.Onvif });
                Server.State.Streams.Recordings[cam] = new Recording { Begin = begin, End = begin + 60 * 10000000L, StreamPortNr = port++ };
            }
            // Registers the user admin with an empty password.
            Server.State.Users["admin"] = "";
            // Admits every live session. TilesWithoutVideoOpenTheAllCamerasExportOnTheLastMinute
            // switches this to refuse and restores it in its finally.
            Server.State.Streams.LiveRegistrator = cameraId => true;
            Server.Open();
        }

        /// <summary>
        /// Runs once, after the last test of the class.
        /// </summary>
        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Every test here shares the one fixture's server, so a test must not leave that server's
    /// state changed.
    /// </summary>
    public class CamViewTests : IClassFixture<ViewerServerFixture>
    {
        /// <summary>
        /// Channel ids in the host's "server|camera" form; the server part matches the fixture's
        /// host 127.0.0.1.
        /// </summary>
        const string Cam1 = "qualelia\\127.0.0.1|cam1";
        const string Cam2 = "qualelia\\127.0.0.1|cam2";
        readonly ViewerServerFixture server;

        public CamViewTests(ViewerServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Looks only at fields declared on the object's runtime type, public or not. A name that
        /// is not found gives null from GetField, and the call then throws.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>
        /// Invokes by name. An overloaded name makes GetMethod throw AmbiguousMatchException, and
        /// an exception from the method arrives wrapped in TargetInvocationException.
        /// </summary>
        static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>
        /// Runs open (which shows a modal dialog); once the dialog is up, act gets it and closes it.
        /// </summary>
        static void WithModal<TForm>(Action open, Action<TForm> act) where TForm : Form
        {
            // An exception from act is raised inside a timer tick in the dialog's message loop,
            // where the test could not catch it. It is kept here and rethrown once open has
            // returned.
            Exception failure = null;
            bool seen = false;
            TForm dialog = null;
            bool acting = false;
            // Snapshot of the forms already visible. Without it, WithModal<Form> would match the
            // viewer's own form instead of the new dialog.
            var before = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
            int closeTries = 0;
            // A WinForms timer ticks on the UI thread. While open blocks in the modal dialog, the
            // ticks arrive through that dialog's message loop, every 50 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // act may pump messages itself (PerformClick, polling), and a nested tick then
                // returns at once, so act never runs twice and the dialog is not closed halfway
                // through act.
                if (acting)
                    return;
                // Once act has run, each tick asks the dialog to close. With ++closeTries < 200
                // there are 199 tries, about 10 s at 50 ms, before a dialog that is still visible
                // is disposed.
                if (dialog != null)
                {
                    // a dialog may refuse to close while it still works (e.g. an export): asked again, bounded
                    if (dialog.Visible && ++closeTries < 200)
                        dialog.Close();
                    else if (dialog.Visible)
                        dialog.Dispose();
                    return;
                }
                // Takes the first visible TForm that was not shown before open ran; until one
                // appears, the tick does nothing.
                dialog = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible && !before.Contains(f));
                if (dialog == null)
                    return;
                // seen records that act ran. If open returns without a matching dialog ever
                // appearing, the assertion below fails with the form type's name.
                seen = true;
                acting = true;
                // act usually ends the dialog by setting DialogResult or clicking a button; a
                // dialog it leaves open is closed by the following ticks.
                try { act(dialog); }
                catch (Exception ex) { failure = ex; }
                acting = false;
            };
            timer.Start();
            // Returns once the modal dialog has closed, so the timer is stopped only after act and
            // the closing are done.
            open();
            timer.Stop();
            timer.Dispose();
            Assert.True(seen, typeof(TForm).Name + " was not shown");
            // Rethrows act's failure with the dialog type's name in the message and the original
            // exception as the inner one.
            if (failure != null)
                throw new Exception(typeof(TForm).Name + ": " + failure.Message, failure);
        }

        /// <summary>
        /// Builds the view through the plugin with a ViewerTestHost, as the Manager does, and docks
        /// it in a shown 800x600 form with Cam1 and Cam2 added. The tiles can appear later, so
        /// callers wait on cams. The caller owns and disposes the form.
        /// </summary>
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

        /// <summary>
        /// Depth-first in pre-order: each child comes before its own children, and the recursion
        /// covers the whole control tree.
        /// </summary>
        static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control c in Descendants(child))
                    yield return c;
            }
        }

        /// <summary>
        /// Waits up to 5 s for both tiles, switches all of them to live through the private
        /// ChangeLiveAll, then waits up to 15 s until every tile is live. It returns the view's own
        /// collection, so later changes show in it.
        /// </summary>
        static System.Collections.ObjectModel.ObservableCollection<CamControl> LiveCams(ICamView3 view)
        {
            var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
            Assert.True(PlayerTestHelper.Until(() => cams.Count == 2, 5000), "no two tiles");
            Call(view, "ChangeLiveAll", true);
            Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsLiveMode), 15000), "not live");
            return cams;
        }

        [Fact]
        public void DialogsOpenFromTheViewAndKeepWhatIsEntered()
        {
            // The view comes out through CreateViewer; the using owns only the form.
            ICamView3 view;
            using (Form form = CreateViewer(out view))
            {
                var cams = LiveCams(view);
                var camView = (CamView)view;
                CamControl cam = cams[0];
                // The camera menu handlers act on the tile stored in sendCam. Setting it to the
                // first tile stands for having opened that tile's menu.
                camView.GetType().GetField("sendCam", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(camView, cam);

                // properties: the general page's "select all" choice reaches the view's settings
                bool selectAll = Field<CamViewSettings>(view, "settings").selectAll;
                // ShowProperties runs modally with the viewer form as owner. Setting DialogResult
                // to OK inside act ends the dialog as the OK button would.
                WithModal<ViewPropertiesForm>(() => camView.ShowProperties(form), dialog =>
                {
                    ControlGeneral page = Descendants(dialog).OfType<ControlGeneral>().Single();
                    // Inverts the starting value, so the assertion after the dialog proves a
                    // change whichever value the settings held before.
                    Field<CheckBox>(page, "checkSelectAll").Checked = !selectAll;
                    dialog.DialogResult = DialogResult.OK;
                });
                Assert.Equal(!selectAll, Field<CamViewSettings>(view, "settings").selectAll);

                // overlay text: colour and alignment chosen are the tile's
                WithModal<qualelia.View.velveNor.Dialogs.FormOverlay>(() => cam.OnOverlaySettings(null, EventArgs.Empty), dialog =>
                {
                    // The colour and the alignment are set on the dialog, then confirmed with
                    // btnOk; the assertions read them back from the tile's own fields.
                    dialog.Fore = Color.Lime;
                    dialog.SetAlign(StringAlignment.Far, StringAlignment.Far);
                    Field<Button>(dialog, "btnOk").PerformClick();
                });
                Assert.Equal(Color.Lime.ToArgb(), Field<Color>(cam, "overlayFore").ToArgb());
                Assert.Equal(StringAlignment.Far, Field<StringAlignment>(cam, "overlayAlignX"));

                // mouse PTZ: the pan dead zone entered is the camera's
                WithModal<MousePTZConfigurationForm>(() => Call(camView, "miMousePTZCfg_Click", null, EventArgs.Empty), dialog =>
                {
                    // 17 goes into the pan dead zone box, and the camera's MousePTZConfiguration
                    // then holds it as xDeadZone.
                    Field<NumericUpDown>(dialog, "spPanDeadZone").Value = 17;
                    Field<Button>(dialog, "btnOK").PerformClick();
                });
                Assert.Equal(17, cam.MousePTZConfiguration.xDeadZone);

                // joystick hotkeys: the dead zone entered for the first axis is the camera's
                WithModal<JoystickHotkeysForm>(() => Call(camView, "miJoystickHotKeys_Click", null, EventArgs.Empty), dialog =>
                {
                    // The dialog's axis list must hold at least one axis, because its first entry
                    // is changed and read back from the camera.
                    var axes = Field<System.ComponentModel.BindingList<AxisConfigurationClassPresenter>>(dialog, "dataJoystickAxisCfg");
                    Assert.NotEmpty(axes);
                    // 23 goes into the first axis's DeadZone, and after OK the camera's first
                    // joystick axis must report it.
                    axes[0].DeadZone = 23;
                    var tabs = Field<TabControl>(dialog, "tabControl1");
                    tabs.SelectedTab = Field<TabPage>(dialog, "tabPage2");
                    Field<Button>(dialog, "btnOk1").PerformClick();
                });
                Assert.Equal(23, cam.JoystickAxisConfiguration[0].DeadZone);

                // the scenario log opens with its rules and log
                WithModal<Form>(() => Call(camView, "OnShowScenarioLog", null, EventArgs.Empty), dialog => Assert.Single(Descendants(dialog).OfType<ControlRules>()));

                // the Axis control board opens from the camera's menu
                WithModal<qualelia.View.velveNor.Dialogs.AxisControlBoardConfigWindow>(() => Call(camView, "miAxisControlBoardConfigClick", null, EventArgs.Empty), dialog => { });
                // Disposed inside the using, so the view goes before the form that holds its
                // control.
                view.Dispose();
            }
        }

        /// <summary>
        /// The export dialog of one camera (camera menu) and of all cameras (ribbon / timeline)
        /// export two seconds of the recording through the players into files of the chosen folder.
        /// </summary>
        [Fact]
        public void ExportOfOneCameraAndOfAllCamerasWritesFiles()
        {
            // A unique folder per run keeps runs apart. The finally deletes it with everything
            // inside, even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "qualelia-viewer-export-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            ICamView3 view;
            try
            {
                using (Form form = CreateViewer(out view))
                {
                    var cams = LiveCams(view);
                    var camView = (CamView)view;
                    // Starts 30 s into cam1's recording and lasts 2 s. With the recording running
                    // from now-120 s to now-60 s, that is now-90 s to now-88 s, inside the
                    // recording.
                    DateTime from = CCTimeConverter.ConvertToLocal(server.Server.State.Streams.Recordings["cam1"].Begin).AddSeconds(30), to = from.AddSeconds(2);

                    // one camera: folder and name entered, Export pressed, the dialog closes once done
                    camView.GetType().GetField("sendCam", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(camView, cams[0]);
                    // OnExportVideo opens ExportForm for the tile in sendCam. The whole export
                    // runs inside act, before the dialog is closed.
                    WithModal<ExportForm>(() => Call(camView, "OnExportVideo", null, EventArgs.Empty), dialog =>
                    {
                        Field<RippleDateTimePicker>(dialog, "startPicker").Value = from;
                        Field<RippleDateTimePicker>(dialog, "stopPicker").Value = to;
                        Field<FolderBrowserControl>(dialog, "exportPathControl").SelectedPath = folder;
                        Field<TextBox>(dialog, "txtFileName").Text = "single";
                        Field<Button>(dialog, "btnOk").PerformClick();
                        // Waits up to 15 s for either final state, so a failed export ends the
                        // wait early and the next assertion reports the state.
                        Assert.True(PlayerTestHelper.Until(() => dialog.ExportState == ExportFeedbackControl.ExportStates.FinishedSuccess
                            || dialog.ExportState == ExportFeedbackControl.ExportStates.FinishedError, 15000), "the export did not finish: " + dialog.ExportState);
                        Assert.Equal(ExportFeedbackControl.ExportStates.FinishedSuccess, dialog.ExportState);
                    });
                    // The single export's file is named from the text box plus ".mp4", in the
                    // chosen folder.
                    Assert.True(new FileInfo(Path.Combine(folder, "single.mp4")).Length > 0, "no single export file");

                    // all cameras: one folder per camera, both exported at once
                    camView.SelectAll_Click(null, EventArgs.Empty);
                    // With all tiles selected, this export lists every camera.
                    // CreateExportDirectoryForeachCam puts each camera's file in a subfolder named
                    // after the camera.
                    WithModal<MultiExportForm>(() => camView.OnExportVideoAllCams(null, EventArgs.Empty), dialog =>
                    {
                        Field<RippleDateTimePicker>(dialog, "dpStart").Value = from;
                        Field<RippleDateTimePicker>(dialog, "dpStop").Value = to;
                        Field<FolderBrowserControl>(dialog, "exportPathControl").SelectedPath = folder;
                        dialog.CreateExportDirectoryForeachCam = true;
                        Field<TextBox>(dialog, "txtExportFileName").Text = "all";
                        Assert.True(dialog.CanExport, "export not enabled");
                        // Export is started through the click handler, only after CanExport has
                        // confirmed that the entries allow it.
                        Call(dialog, "btnExport_Click", null, EventArgs.Empty);
                        var data = Field<ExportCamControlDataCollection>(dialog, "data");
                        // Counts every state at or above FinishedSuccess as finished, so the wait
                        // relies on the finished states coming last in ExportStates.
                        Assert.True(PlayerTestHelper.Until(() => data.ExportData.All(d => d.FeedbackControl.ExportState >= ExportFeedbackControl.ExportStates.FinishedSuccess), 15000),
                            "the exports did not finish: " + string.Join(", ", data.ExportData.Select(d => d.FeedbackControl.ExportState)));
                        Assert.All(data.ExportData, d => Assert.Equal(ExportFeedbackControl.ExportStates.FinishedSuccess, d.FeedbackControl.ExportState));
                    });
                    // Expects folder/cam1/all.mp4 and folder/cam2/all.mp4, one subfolder per
                    // camera.
                    foreach (string cam in new[] { "cam1", "cam2" })
                        Assert.True(new FileInfo(Path.Combine(folder, cam, "all.mp4")).Length > 0, "no export file of " + cam);
                    view.Dispose();
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Tiles with no video (live refused: no licence) have no time yet: the all-cameras export
        /// dialog lists both cameras with the last minute as its range.
        /// </summary>
        [Fact]
        public void TilesWithoutVideoOpenTheAllCamerasExportOnTheLastMinute()
        {
            // Refuses every live session on the shared server. The finally restores the fixture's
            // admit-all registrator for the tests that follow.
            server.Server.State.Streams.LiveRegistrator = cameraId => false;
            ICamView3 view;
            try
            {
                using (Form form = CreateViewer(out view))
                {
                    var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
                    Assert.True(PlayerTestHelper.Until(() => cams.Count == 2, 5000), "no two tiles");
                    Call(view, "ChangeLiveAll", true);
                    // The condition is never true, so this always waits the full second, giving
                    // the refused live attempts time to settle.
                    PlayerTestHelper.Until(() => false, 1000);
                    // DateTime.MinValue is the time of a tile that has shown no video yet.
                    Assert.All(cams, c => Assert.Equal(DateTime.MinValue, c.CurrentTime));
                    var camView = (CamView)view;
                    camView.SelectAll_Click(null, EventArgs.Empty);
                    WithModal<MultiExportForm>(() => camView.OnExportVideoAllCams(null, EventArgs.Empty), dialog =>
                    {
                        Assert.Equal(2, Field<ExportCamControlDataCollection>(dialog, "data").ExportData.Count);
                        DateTime stop = Field<RippleDateTimePicker>(dialog, "dpStop").Value;
                        // The range must end within 60 s of now and begin exactly one minute
                        // before its end.
                        Assert.True(Math.Abs((DateTime.Now - stop).TotalSeconds) < 60, "range ends at " + stop);
                        Assert.Equal(stop.AddMinutes(-1), Field<RippleDateTimePicker>(dialog, "dpStart").Value);
                    });
                    view.Dispose();
                }
            }
            finally
            {
                // Restores the registrator the fixture set up.
                server.Server.State.Streams.LiveRegistrator = cameraId => true;
            }
        }

        [Fact]
        public void CamViewShowsTwoCamerasLiveThenReplay()
        {
            ICamView3 view;
            using (Form form = CreateViewer(out view))
            {
                var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
                Assert.True(PlayerTestHelper.Until(() => cams.Count == 2, 5000), "no two tiles");
                Call(view, "ChangeLiveAll", true);
                // On timeout, the message lists each tile's live flag, visibility and player
                // state, to show which tile failed.
                Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsLiveMode && c.Visible), 15000), "no two live tiles: " + string.Join("; ", cams.Select(c => c.GetCameraName() + " live=" + c.IsLiveMode + " visible=" + c.Visible + " player=" + (c.CamPlayer == null ? "none" : c.CamPlayer.GetType().Name + " " + c.CamPlayer.Server + " ok=" + c.CamPlayer.VideoOk))) + " of " + cams.Count);
                Assert.Equal(new[] { "cam1", "cam2" }, cams.Select(c => c.GetCameraName()).ToArray());
                Assert.True(cams.All(c => c.Bounds.Width > 0 && c.Parent != null));

                // The dock button shows the time line under the tiles (the choice is kept in the profile).
                var timeLine = Field<TimeLine>(view, "timeLine");
                // The handler runs only while the time line is hidden, so a time line that the
                // profile already shows is left alone.
                if (!timeLine.IsVisible)
                    ((CamView)view).OnLineDockChanged(null, EventArgs.Empty);
                Assert.True(PlayerTestHelper.Until(() => timeLine.IsVisible && timeLine.Visible && timeLine.Height > 0, 3000), "no timeline");

                // 1.5 minutes ago lies in the middle of the recordings, which run from two minutes
                // ago to one minute ago (for example now-90 s inside now-120 s to now-60 s).
                DateTime replayAt = DateTime.Now.AddMinutes(-1.5);
                foreach (CamControl cam in cams)
                    cam.JumpTo(replayAt, false);
                Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsReplayMode), 15000), "not in replay");


                // Switching all tiles to live again must bring every tile back from replay within
                // 15 s.
                Call(view, "ChangeLiveAll", true);
                Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsLiveMode), 15000), "not back live");
                view.Dispose();
            }
        }

        /// <summary>Each shown control of the form's own (named) stands inside its parent and apart from its shown siblings.</summary>
        static void AssertApart(Control parent)
        {
            // Checks only visible controls that have a Name. Bounds are in the parent's client
            // coordinates, and IntersectsWith is false for rectangles that only share an edge, so
            // touching controls pass.
            var shown = parent.Controls.Cast<Control>().Where(c => c.Visible && !string.IsNullOrEmpty(c.Name)).ToList();
            foreach (Control c in shown)
            {
                Assert.True(parent.ClientRectangle.Contains(c.Bounds), c.Name + " outside " + parent.Name + ": " + c.Bounds);
                Control other = shown.FirstOrDefault(o => o != c && o.Bounds.IntersectsWith(c.Bounds));
                Assert.True(other == null, c.Name + " on " + (other == null ? "" : other.Name) + " in " + parent.Name);
                AssertApart(c);
            }
        }

        /// <summary>The viewer's dialogs laid out by their resources show their controls apart.</summary>
        [Fact]
        public void DialogsLaidOutShowEachControlApart()
        {
            // One host serves both FormAction and FormOverlay, which take a host in their
            // constructors.
            var host = new ViewerTestHost();
            // ControlGeneral is checked inside a form of fixed client size, filling it, as a page
            // of a dialog.
            var general = new Form { ClientSize = new Size(612, 584) };
            general.Controls.Add(new ControlGeneral(new CamViewSettings(), false, true) { Dock = DockStyle.Fill });
            var dialogs = new Form[]
            {
                general, new MousePTZConfigurationForm(), new JoystickHotkeysForm(), new FormAction(host),
                new qualelia.View.velveNor.Dialogs.FormOverlay(host),
                new qualelia.View.velveNor.Dialogs.SwitchLayoutForm(new Dictionary<Guid, string> { { Guid.NewGuid(), "layout" } }, "device", "button"),
                new qualelia.View.velveNor.Dialogs.ConfigureTriggerForm(null, "device", "button", null),
            };
            // Each dialog is shown without a modal loop, laid out, checked and then disposed by
            // its using.
            foreach (Form dialog in dialogs)
                using (dialog)
                {
                    // DoEvents lets pending layout and paint messages run before the controls'
                    // bounds are read.
                    dialog.Show();
                    Application.DoEvents();
                    AssertApart(dialog);
                }
        }

        /// <summary>
        /// Settings whose jog dial button holds a null parameter entry save to XML and load back: the
        /// button's other parameter, the keypad's button and the view's next element keep their places.
        /// </summary>
        [Fact]
        public void SettingsWithANullButtonParameterLoadBack()
        {
            var settings = new CamViewSettings();
            // A jog dial Next button with a parameter of index 1 and then a null entry in its
            // ParList: the case whose save and load this test covers.
            var jog = settings.AxisButtonActionConfigSetting.AddSetting(AxisDevices.JogDial, (int)JogDialButton.Next, 1);
            jog.AddPar(1, null, (int)AxisButtonActionParameterTypes.NoWriterActionData, null);
            jog.ParList.Add(null);
            // A keypad button added after the jog dial, to check that the entries after it also
            // load back.
            settings.AxisButtonActionConfigSetting.AddSetting(AxisDevices.Keypad, (int)KeyPadButton.One, 1);
            var text = new StringWriter();
            using (var xmlOut = new System.Xml.XmlTextWriter(text))
            {
                // SaveToXml writes inside a CamView root, and a TimeLine element follows it.
                // Finding TimeLine as a child of the root shows that the settings closed all the
                // elements they opened.
                xmlOut.WriteStartElement("CamView");
                settings.SaveToXml(xmlOut);
                xmlOut.WriteElementString("TimeLine", "");
                xmlOut.WriteEndElement();
            }
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(text.ToString());
            Assert.NotNull(doc.DocumentElement["TimeLine"]);
            var loaded = new CamViewSettings();
            // Loads from the root element; the second argument is null here.
            loaded.LoadFromXml(doc.DocumentElement, null);
            var jogLoaded = Assert.Single(loaded.AxisButtonActionConfigSetting.JogDialSettings);
            // Only the index-1 parameter comes back; the null entry does not reappear as a
            // parameter.
            Assert.Equal(new[] { 1 }, jogLoaded.ParList.Select(par => par.ParIndex).ToArray());
            // The keypad setting keeps its button index after the jog dial setting with the null
            // entry.
            Assert.Equal((int)KeyPadButton.One, Assert.Single(loaded.AxisButtonActionConfigSetting.KeyPadSettings).ButtonIndex);
        }

        /// <summary>
        /// Clearing the selection (as the scenario's start does) clears it on the tiles too; with no tile
        /// the next-camera command does nothing.
        /// </summary>
        [Fact]
        public void SelectionClearedOnTheTilesAndNextCameraWithoutTiles()
        {
            ICamView3 view;
            using (Form form = CreateViewer(out view))
            {
                LiveCams(view);
                // The selection lives on the tree's leaves, one leaf per tile; UnSelectAll must
                // clear every one of them.
                var tree = Field<AATreeControl>(view, "aaTree");
                tree.SelectAll();
                tree.UnSelectAll();
                Assert.All(Field<List<AALeaf>>(tree, "leafs"), leaf => Assert.False(leaf.Selected));
                view.Dispose();
            }
            // A second view with no channel added, so its tree has no leaves.
            var plugin = new CamViewPlugin("MANAGER");
            plugin.SetHost(new ViewerTestHost());
            var empty = (CamView)plugin.CreateView("CamView");
            using (var form = new Form { Size = new Size(800, 600) })
            {
                empty.MainControl.Dock = DockStyle.Fill;
                form.Controls.Add(empty.MainControl);
                form.Show();
                Assert.Empty(Field<List<AALeaf>>(Field<AATreeControl>(empty, "aaTree"), "leafs"));
                // Next and previous camera on a view without tiles must return without throwing.
                empty.SelectNextCameraHandler();
                empty.SelectPrevCameraHandler();
                empty.Dispose();
            }
        }

        /// <summary>
        /// Three tiles' recordings grouped into the time line's ranges: the second tile's recording, overlapping
        /// the first's, is kept whole also when the third tile's recording is older.
        /// </summary>
        [Fact]
        public void GroupedRecordingsKeepAMergedTilesRecording()
        {
            ICamView3 view;
            using (Form form = CreateViewer(out view))
            {
                // Adding Cam1 a second time makes a third tile for the same channel.
                view.AddChannel(Cam1);
                var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
                Assert.True(PlayerTestHelper.Until(() => cams.Count == 3, 5000), "no three tiles");
                Field<AATreeControl>(view, "aaTree").SelectAll();
                // t0 is an hour ago. recorded(from, to) makes one used segment from t0+from to
                // t0+to minutes: tile 1 gets 2-3, tile 2 gets 2.5-4 (overlapping tile 1), and tile
                // 3 gets the older 0-1.
                DateTime t0 = DateTime.Now.AddHours(-1);
                Func<double, double, CCSegment[]> recorded = (from, to) => new[] { new CCSegment { Used = true,
                    Begin = CCTimeConverter.ConvertToTimestamp(t0.AddMinutes(from)), End = CCTimeConverter.ConvertToTimestamp(t0.AddMinutes(to)) } };
                var helper = new VideoSegmentsHelper((CamView)view);
                helper.UpdateVideoSegments(cams[0].CamPlayer, recorded(2, 3), true);
                helper.UpdateVideoSegments(cams[1].CamPlayer, recorded(2.5, 4), true);
                helper.UpdateVideoSegments(cams[2].CamPlayer, recorded(0, 1), true);
                var grouped = new ManualResetEventSlim();
                // Grouping runs asynchronously; the callback sets the event, and the test waits up
                // to 5 s for it.
                helper.UpdateSelections(() => grouped.Set());
                Assert.True(grouped.Wait(5000), "not grouped");
                GroupedLineData selected, unselected;
                helper.GetGroupedVideoSegments(out selected, out unselected);
                // Keeping only ranges that end after t0+1 drops tile 3's range. Exactly one range
                // is left, ending at t0+4: tile 1's and tile 2's recordings merged, with tile 2's
                // end kept.
                Assert.Equal(new[] { t0.AddMinutes(4) }, selected.Ranges.Select(r => r.End).Where(end => end > t0.AddMinutes(1)).ToArray());
                view.Dispose();
            }
        }

        /// <summary>
        /// Panic (control board button) pressed while the view holds no camera does nothing, and a
        /// later press with a camera reaches its server.
        /// </summary>
        [Fact]
        public void PanicWithoutCamerasLeavesLaterPanicWorking()
        {
            var plugin = new CamViewPlugin("MANAGER");
            plugin.SetHost(new ViewerTestHost());
            var view = (CamView)plugin.CreateView("CamView");
            using (var form = new Form { Size = new Size(800, 600) })
            {
                try
                {
                    view.MainControl.Dock = DockStyle.Fill;
                    form.Controls.Add(view.MainControl);
                    form.Show();
                    // The first press, with no tile, must return without throwing.
                    view.PanicModeOnHandler();

                    view.AddChannel(Cam1);
                    var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
                    Assert.True(PlayerTestHelper.Until(() => cams.Count == 1, 5000), "no tile");
                    // Clears the server's command list under its lock, so only commands from the
                    // press below are counted.
                    lock (server.Server.State.Lock)
                        server.Server.State.Commands.Clear();
                    view.PanicModeOnHandler();
                    // Polls the command list under the same lock for up to 15 s, until a PanicMode
                    // command shows up.
                    Assert.True(PlayerTestHelper.Until(() => { lock (server.Server.State.Lock) return server.Server.State.Commands.Any(c => c.CommandId == (int)CommandID.PanicMode); }, 15000), "no panic command reached the server");
                }
                finally
                {
                    view.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Checks DialogForm on its own, without the viewer or the server fixture.
    /// </summary>
    public class DialogFormTests
    {
        /// <summary>A yes/no question with a short text (the language switch's restart question) shows both
        /// its buttons inside the dialog, and its Yes answers yes.</summary>
        [Fact]
        public void ShortYesNoQuestionShowsItsButtonsAndYesAnswers()
        {
            // An owner form is shown, and a 200 ms timer looks for the dialog while ShowYesNo
            // blocks in its modal loop.
            using (var owner = new Form())
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                owner.Show();
                bool inside = false;
                timer.Tick += (s, e) =>
                {
                    // Stopping the timer as soon as the dialog is found makes the checks and the
                    // Yes click run only once.
                    Form dialog = Application.OpenForms.OfType<qualelia.CaptureCAM.Utility.Forms.DialogForm>().FirstOrDefault();
                    if (dialog == null) return;
                    timer.Stop();
                    Func<Control, IEnumerable<Control>> all = null;
                    // The recursive lambda is first declared as null so that its body can call
                    // itself.
                    all = c => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(all(k)));
                    Button[] buttons = all(dialog).OfType<Button>().ToArray();
                    // Each button's client rectangle goes to screen coordinates and then into the
                    // dialog's client coordinates. inside is true only for exactly two buttons,
                    // both fully within the dialog.
                    inside = buttons.Length == 2 && buttons.All(b => dialog.ClientRectangle.Contains(dialog.RectangleToClient(b.RectangleToScreen(b.ClientRectangle))));
                    buttons.Single(b => b.DialogResult == DialogResult.Yes).PerformClick();
                };
                timer.Start();
                // Clicking Yes closes the dialog, and ShowYesNo must then return
                // ExtendedDialogResult.Yes.
                Assert.Equal(qualelia.CaptureCAM.Utility.Forms.ExtendedDialogResult.Yes, qualelia.CaptureCAM.Utility.Forms.DialogForm.ShowYesNo(owner, "Restart?", false));
                Assert.True(inside);
            }
        }
    }
}
