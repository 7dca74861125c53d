/*
 * Drives the viewer's server-facing parts against a recording server whose State the tests read
 * and change directly, shared through ViewerServerFixture. ServerMonitor registers with the
 * CamDiagnosticsHelper from GetOrCreate and keeps whatever status, licence, statistics and
 * segments the helper hands it. The tests compare these with the server's own state. The protect
 * test builds a camera view with two live tiles, selects both, and answers the modal protect
 * dialog from a WinForms timer. It then reads the commands the server recorded. ServerCommandTests
 * waits until nothing answers on the server port, then expects the not-connected message from a
 * command sent there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.Client.View;
using qualelia.View.velveNor;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>The viewer's server side: status/licence polling and the protect command.</summary>
    public class ServerTests : IClassFixture<ViewerServerFixture>
    {
        /// <summary>
        /// The host whose State the tests read and change under State.Lock.
        /// </summary>
        readonly RecordingServerHost server;

        public ServerTests(ViewerServerFixture fixture)
        {
            server = fixture.Server;
        }

        /// <summary>
        /// A monitor of the whole server and its licence, as the Manager's server entry is; with requests, also
        /// of cam1's statistics and recorded segments, as the camera overview's tabs are.
        /// </summary>
        class ServerMonitor : ICamDiagnosticsMonitor, IVideoSegmentMonitor
        {
            /// <summary>
            /// Each callback overwrites these, so they always hold the latest values handed over.
            /// </summary>
            public CCStatus Status;
            public LicenseInfo License;
            /// <summary>
            /// Set on the first licence callback, so a test can block until the helper has reported
            /// at least once.
            /// </summary>
            public readonly ManualResetEventSlim GotLicense = new ManualResetEventSlim();
            /// <summary>
            /// Null switches statistics monitoring off through MonitorCameraStatistics. Otherwise
            /// the helper is handed these requests.
            /// </summary>
            public List<DiagnoseRequest> Requests;
            public List<byte[]> Statistics;
            public CCSegment[] Segments;

            /// <summary>
            /// A flag the helper reads; the first test sets it and the second leaves it false.
            /// </summary>
            public bool ForceUpdate { get; set; }
            public bool MonitorCameraStatus { get { return true; } }
            public bool MonitorCameraStatusOnly { get { return false; } }
            public bool MonitorCameraStatistics { get { return Requests != null; } }
            public bool MonitorLicense { get { return true; } }
            public bool MonitorClientsInfo { get { return false; } }
            public string CameraIdToMonitor { get { return null; } }
            /// <summary>
            /// Only the status, licence, statistics and segment callbacks are kept; camera status,
            /// client info and lost connections are ignored.
            /// </summary>
            public void UpdateStatus(string servername, CCStatus status) { Status = status; }
            public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly) { }
            public void SetLicenseInfo(string servername, LicenseInfo licenseInfo) { License = licenseInfo; GotLicense.Set(); }
            public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo) { }
            public void ConnectionLost(string servername) { }
            public List<DiagnoseRequest> GetCameraStatisticsRequests() { return Requests; }
            public void UpdateCameraStatistics(List<byte[]> diagnostics) { Statistics = diagnostics; }
            /// <summary>
            /// As a segment monitor, this names the server and camera whose recorded segments are
            /// wanted.
            /// </summary>
            public string Server { get { return "127.0.0.1"; } }
            public string CameraId { get { return "cam1"; } }
            public void UpdateVideoSegments(CCSegment[] segments) { Segments = segments; }
        }

        [Fact]
        public void DiagnosticsHelperHandsServerStatusAndNoLicenceToItsMonitor()
        {
            var monitor = new ServerMonitor { ForceUpdate = true };
            CamDiagnosticsHelper helper = CamDiagnosticsHelper.GetOrCreate();
            Assert.NotNull(helper);
            helper.AddMonitor(monitor, "127.0.0.1");
            try
            {
                // The licence event is the only thing waited for. Status is checked without
                // waiting, so it must already be set by the first licence callback.
                Assert.True(monitor.GotLicense.Wait(15000), "no licence info reached the monitor");
                Assert.NotNull(monitor.Status);
                Assert.True(monitor.Status.CheckRunStatus(ServerRunState.CCServiceRunning, true));
                // No bit under the mask 0xFF00 may be set.
                Assert.Equal(0, monitor.Status.ServerStateV4 & 0xFF00);
                // The server reports exactly its two configured cameras, in this order.
                Assert.Equal(new[] { "cam1", "cam2" }, monitor.Status.Cameras.Select(c => c.Id).ToArray());
                // The test server has no server licence.
                Assert.False(monitor.License.HasServerLicense);
            }
            finally
            {
                helper.RemoveMonitor(monitor, "127.0.0.1");
                helper.Dispose();
            }
        }

        [Fact]
        public void DiagnosticsHelperHandsTheCamerasStatisticsAndRecordedRangeToTheOverview()
        {
            var monitor = new ServerMonitor { Requests = new List<DiagnoseRequest> { new DiagnoseRequest { Type = CCDiagnoseType.CameraStatistics, CameraId = "cam1" } } };
            CamDiagnosticsHelper helper = CamDiagnosticsHelper.GetOrCreate();
            helper.AddMonitor(monitor, "127.0.0.1");
            // The same object is registered twice: as a monitor for the statistics requests and as
            // a player for recorded segments.
            helper.AddPlayer(monitor);
            try
            {
                // Statistics and segments arrive through separate callbacks, so the test polls
                // until both are in.
                Assert.True(PlayerTestHelper.Until(() => monitor.Statistics != null && monitor.Segments != null, 15000), "no statistics or segments");
                Recording recording = server.State.Streams.Recordings["cam1"];
                CCSegment segment = Assert.Single(monitor.Segments);
                // The single segment must cover exactly the server's recording of cam1.
                Assert.True(segment.Used && segment.Begin == recording.Begin && segment.End == recording.End);
                // frame rate current, average, max, min (25 fps), bit rate, then a bit rate per second
                var reader = new System.IO.BinaryReader(new System.IO.MemoryStream(Assert.Single(monitor.Statistics)));
                Assert.Equal(new[] { 25f, 25f, 25f, 25f }, Enumerable.Range(0, 4).Select(i => reader.ReadSingle()).ToArray());
                Assert.True(reader.ReadSingle() > 0);
                // The length is eight leading floats plus one per history second, at four bytes
                // each.
                Assert.Equal((8 + RecordingStreams.HistorySeconds) * 4, monitor.Statistics[0].Length);
            }
            finally
            {
                helper.RemovePlayer(monitor);
                helper.RemoveMonitor(monitor, "127.0.0.1");
                helper.Dispose();
            }
        }

        /// <summary>
        /// Reads a private instance field by name. If the field is missing, GetField returns null
        /// and the test fails with a null reference.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        [Fact]
        public void ProtectFromTheViewReachesTheServerForTheSelectedCameras()
        {
            var plugin = new CamViewPlugin("MANAGER");
            plugin.SetHost(new ViewerTestHost());
            // The cast is to the concrete CamView because the test calls OnMarkerProtectClicked on
            // it.
            var view = (CamView)plugin.CreateView("CamView");
            using (var form = new Form { Size = new Size(800, 600) })
            {
                try
                {
                    view.MainControl.Dock = DockStyle.Fill;
                    form.Controls.Add(view.MainControl);
                    // Showing the form creates the control handles the view needs before channels
                    // are added.
                    form.Show();
                    view.AddChannel("qualelia\\127.0.0.1|cam1");
                    view.AddChannel("qualelia\\127.0.0.1|cam2");
                    var cams = Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "cams");
                    Assert.True(PlayerTestHelper.Until(() => cams.Count == 2, 5000), "no two tiles");
                    // the cameras play live, so the range ends at their time
                    view.GetType().GetMethod("ChangeLiveAll", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(view, new object[] { true });
                    // A year after 2000 means each tile has a real camera time, which the protect
                    // range is computed from.
                    Assert.True(PlayerTestHelper.Until(() => cams.All(c => c.IsLiveMode && c.CurrentTime.Year > 2000), 15000), "not live");
                    // Selecting everything in the tree selects both tiles, which are the cameras
                    // the command goes to.
                    Field<AATreeControl>(view, "aaTree").SelectAll();
                    Assert.Equal(2, Field<System.Collections.ObjectModel.ObservableCollection<CamControl>>(view, "selectedCams").Count);
                    // Clearing earlier commands under the lock leaves only this test's commands to
                    // check.
                    lock (server.State.Lock)
                        server.State.Commands.Clear();

                    // the protect dialog opens modal; OK sends the command, then the results are awaited (bounded)
                    bool seen = false, sent = false;
                    string results = null;
                    DateTime until = DateTime.UtcNow.AddSeconds(20);
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    // The dialog is modal, so OnMarkerProtectClicked blocks. This timer ticks on
                    // the same UI thread inside the dialog's message loop, which is how the test
                    // answers the dialog.
                    timer.Tick += (s, e) =>
                    {
                        FormProtectLock dialog = Application.OpenForms.OfType<FormProtectLock>().FirstOrDefault(f => f.Visible);
                        if (dialog == null)
                            return;
                        seen = true;
                        // On the first tick that finds the dialog, the test fills in the comment
                        // and presses OK once. Later ticks wait until OK is enabled again or the
                        // 20-second deadline passes, then record the result rows and close the
                        // dialog.
                        if (!sent)
                        {
                            dialog.Comment = "kept";
                            dialog.OkButton.PerformClick();
                            sent = true;
                        }
                        else if (dialog.OkButton.Enabled || DateTime.UtcNow > until)
                        {
                            results = string.Join("; ", dialog.Results.Items.Cast<ListViewItem>().Select(item => item.SubItems[0].Text + ": " + item.SubItems[1].Text));
                            dialog.Close();
                        }
                    };
                    timer.Start();
                    // Returns only after the timer has closed the dialog.
                    view.OnMarkerProtectClicked(null, EventArgs.Empty);
                    timer.Stop();
                    timer.Dispose();
                    Assert.True(seen, "the protect dialog was not shown");

                    ReceivedCommand[] received;
                    lock (server.State.Lock)
                        received = server.State.Commands.OrderBy(c => c.CameraId).ToArray();
                    // Sorting by camera ID makes the check independent of the order the commands
                    // arrived. The dialog's result rows go into the failure message.
                    Assert.True(received.Select(c => c.CameraId).SequenceEqual(new[] { "cam1", "cam2" }), "received: " + string.Join(", ", received.Select(c => c.CameraId)) + "; dialog: " + results);
                    foreach (ReceivedCommand command in received)
                    {
                        Assert.Equal((int)CommandID.Protect, command.CommandId);
                        Assert.Equal("admin", command.UserName);
                        Assert.Equal("kept", command.Argument);
                        // one minute back from the cameras' time
                        Assert.Equal(60 * 10000000L, command.End - command.Begin);
                        // Begin and End count 100-nanosecond units, so the minute asserted above
                        // is 60 * 10^7. The range must end no later than the present.
                        Assert.True(command.End <= CCTimeConverter.ConvertToTimestamp(DateTime.Now));
                    }
                }
                finally
                {
                    // Runs before the using block disposes the form.
                    view.Dispose();
                }
            }
        }
    }

    public class ServerCommandTests
    {
        static bool Answers(int port)
        {
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                    client.Connect("127.0.0.1", port);
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void ServerCommandToAnAddressThatDoesNotAnswerReportsNotConnected()
        {
            // other test runs on this machine share the server's port: wait (bounded) until none answers there
            for (int i = 0; i < 120 && Answers(CCServiceEndpoints.PortNr); i++)
                Thread.Sleep(500);
            // the panic command goes once to the whole server (no cameras)
            var command = new ServerCommand("127.0.0.1", 4, "admin", string.Empty, string.Empty, 0, 0, true);
            // .Result blocks the test thread until the command ends, and the result must be the
            // index 3 that was passed in.
            int index = command.ExecuteAsync(CancellationToken.None, 3, null).Result;
            Assert.Equal(3, index);
            // The error text is the viewer's own not-connected resource string, read in the
            // current UI culture.
            Assert.Equal(qualelia.View.velveNor.Properties.Resources.StatusForm_Error_NotConnected, command.ErrorMessage);
        }
    }
}
