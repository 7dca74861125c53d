/*
 * Drives the CCPlayer control against an in-process RecordingServerHost on loopback and checks
 * what it shows. PlayerServerFixture configures and opens one server per test class: one camera,
 * one user and a one-minute recording that ended a minute ago. Time codes count 10,000,000 units
 * per second. Each test puts players on a Form through PlayerTestHelper.Open, sets commands or
 * properties, then polls with Until, which pumps the form's messages while it waits. The tests
 * cover live and replay, pause, seek, goto, speed, master/slave synchronisation, export through
 * ExportProgress, a refused login, and a server that never answers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>
    /// The recording server stand-in on 127.0.0.1 with camera cam1, user admin (password "pw") and a
    /// recording of cam1 of one minute, from two minutes ago, on replay stream port 19250.
    /// Live sessions start past the licence check: the test gives them their slot.
    /// </summary>
    public class PlayerServerFixture : IDisposable
    {
        /// <summary>
        /// The replay port is put into the recording's StreamPortNr, so the server hands it out for
        /// replay of cam1.
        /// </summary>
        public const int ReplayPort = 19250;
        public readonly RecordingServerHost Server;
        public readonly Recording Recording;

        public PlayerServerFixture()
        {
            // Initialize runs before any CCPlayer is created; PlayerWithoutServerTests repeats
            // this call because it has no fixture.
            CCPlayer.Initialize(false, Path.Combine(Path.GetTempPath(), "qualelia-player-tests"), true, "4.0.4");
            ThreadPool.SetMinThreads(64, 64); // the server's sessions in this process hold pool threads (ViewerServerFixture)
            Server = new RecordingServerHost("127.0.0.1");
            Server.State.Configuration.Cameras.Add(new CameraConfig { Id = "cam1", Name = "Camera 1", Enabled = true, CamType = CameraType.Onvif });
            Server.State.Users["admin"] = "pw";
            // Starting two minutes back with a one-minute length puts the recording's End a minute
            // before now, so any live time code lies past End; the live test relies on that.
            long begin = CCTimeConverter.ConvertToTimestamp(DateTime.Now.AddMinutes(-2));
            // End = Begin + 60 × 10,000,000 = Begin + 600,000,000, one minute of recording.
            Recording = new Recording { Begin = begin, End = begin + 60 * 10000000L, StreamPortNr = ReplayPort };
            Server.State.Streams.Recordings["cam1"] = Recording;
            // The lambda ignores the camera id and returns true for every request.
            Server.State.Streams.LiveRegistrator = cameraId => true;
            // The server opens only after cameras, users, recordings and the registrator are set,
            // so the first session already sees them.
            Server.Open();
        }

        public void Dispose()
        {
            // xUnit disposes the class fixture once, after every test of PlayerTests has run.
            Server.Dispose();
        }
    }

    static class PlayerTestHelper
    {
        /// <summary>Runs the window's messages until cond holds or the time is up.</summary>
        public static bool Until(Func<bool> cond, int timeoutMs)
        {
            // The deadline uses UtcNow, so a local clock change during the wait does not stretch
            // or cut it.
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                // The tests run on the thread that owns the form, so without DoEvents the form's
                // queued messages would not be handled while the loop waits. Until(() => false,
                // ms) is used elsewhere as a message-pumping pause that always returns false.
                Application.DoEvents();
                if (cond())
                    return true;
                Thread.Sleep(10);
            }
            // One last check after the deadline, so a condition that turned true during the final
            // 10 ms sleep still counts as met.
            return cond();
        }

        /// <summary>
        /// Returns a 320×240 player bound to cam1 as admin with the given password, without sending
        /// any command. The form is shown only if it is not yet visible, so two players can be
        /// added to one form.
        /// </summary>
        public static CCPlayer Open(Form form, string password)
        {
            CCPlayer player = new CCPlayer();
            player.Size = new Size(320, 240);
            form.Controls.Add(player);
            if (!form.Visible)
                form.Show();
            player.ServerAddress = "127.0.0.1";
            player.SourceName = "cam1";
            player.SetLogin("admin", password);
            return player;
        }

        public static string ErrorText(CCPlayer player)
        {
            Image image = null;
            string text = null;
            // Both values come back through ref parameters; the image is dropped and only the text
            // is returned.
            player.GetErrorImageAndText(ref image, ref text);
            return text;
        }
    }

    /// <summary>
    /// Records an export's callbacks for a test. Progress keeps only the latest time code. Finished
    /// stores the result and then sets Done, so a test that waits on Done reads Success and Error
    /// after they are written.
    /// </summary>
    class ExportProgress : ICCExportProgress
    {
        /// <summary>
        /// A ManualResetEvent stays set, so WaitOne returns at once even if Finished ran before the
        /// wait began.
        /// </summary>
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public long LastTimeCode;
        public bool Success;
        public string Error;

        public void Progress(long timeCode) { LastTimeCode = timeCode; }

        public void Finished(bool bSuccess, string error)
        {
            Success = bSuccess;
            Error = error;
            Done.Set();
        }
    }

    public class PlayerTests : IClassFixture<PlayerServerFixture>
    {
        /// <summary>
        /// Holds the fixture's Recording, not the host; Begin and End bound the recorded time.
        /// </summary>
        readonly Recording server;

        public PlayerTests(PlayerServerFixture fixture)
        {
            server = fixture.Recording;
        }

        [Fact]
        public void PlayerShowsLiveThenRecordedFramesSeeksAndChangesSpeed()
        {
            using (Form form = new Form())
            using (CCPlayer player = PlayerTestHelper.Open(form, "pw"))
            {
                // Live first: the wait needs Playing and a time code past the recording's End,
                // which only live frames have. The captured frame is then expected to be 64×48.
                player.Command = CCPlayerCommand.Live;
                Assert.True(PlayerTestHelper.Until(() => player.Status == CCPlayerStatus.Playing && player.CurrentTimeCode > server.End, 10000), "no live video: " + PlayerTestHelper.ErrorText(player));
                using (Bitmap live = player.GetCurrentImage())
                    Assert.Equal(new Size(64, 48), live.Size);

                // 20 × 10,000,000 puts the goto point 20 s into the recording; the first replayed
                // frame must fall within 3 s (30,000,000) after it.
                long from = server.Begin + 20 * 10000000L;
                player.GotoTimeCode = from;
                player.Command = CCPlayerCommand.Replay;
                Assert.True(PlayerTestHelper.Until(() => player.Status == CCPlayerStatus.Playing && player.CurrentTimeCode >= from && player.CurrentTimeCode < from + 30000000L, 10000),
                    "no recorded video at the goto time: " + player.Status + " " + player.CurrentTimeCode);
                Assert.True(player.WaitGotoComplete(5000));

                // Speed 0 pauses. The first 300 ms pause lets a frame already in flight arrive;
                // the time code is then sampled and must not change over the next 500 ms.
                player.ReplaySpeed = 0;
                PlayerTestHelper.Until(() => false, 300);
                long paused = player.CurrentTimeCode;
                PlayerTestHelper.Until(() => false, 500);
                Assert.Equal(paused, player.CurrentTimeCode);

                // Seek(5) while paused steps exactly five frames: the time code must equal paused
                // + 5 × FrameDuration.
                player.Seek(5);
                Assert.True(PlayerTestHelper.Until(() => player.CurrentTimeCode == paused + 5 * RecordingStreams.FrameDuration, 5000), "seek by 5 frames: " + (player.CurrentTimeCode - paused));

                // A goto while paused must land exactly on from + 10 s (100,000,000), not merely
                // near it.
                player.GotoTimeCode = from + 100000000L;
                Assert.True(PlayerTestHelper.Until(() => player.CurrentTimeCode == from + 100000000L, 5000), "goto did not show the frame at the time");

                // At speed 400, advancing 2 s of recording (20,000,000) must take under 1900 ms;
                // four times real speed would need about 500 ms.
                player.ReplaySpeed = 400;
                long start = player.CurrentTimeCode;
                DateTime t0 = DateTime.UtcNow;
                Assert.True(PlayerTestHelper.Until(() => player.CurrentTimeCode - start > 20000000L, 5000), "fast replay did not advance");
                Assert.True((DateTime.UtcNow - t0).TotalMilliseconds < 1900, "replay at 400% is not faster than real time");
                player.Command = CCPlayerCommand.Stop;
            }
        }

        [Fact]
        public void PlayersOfOneSyncGroupFollowTheirMaster()
        {
            using (Form form = new Form())
            using (CCPlayer master = PlayerTestHelper.Open(form, "pw"))
            using (CCPlayer slave = PlayerTestHelper.Open(form, "pw"))
            {
                slave.Location = new Point(320, 0);
                // Both players name the master's Id as preferred master, which forms the group;
                // only the master receives commands afterwards.
                master.PreferredSynchronizationMaster = master.Id;
                slave.PreferredSynchronizationMaster = master.Id;

                long from = server.Begin + 10 * 10000000L;
                master.GotoTimeCode = from;
                master.Command = CCPlayerCommand.Replay;
                Assert.True(PlayerTestHelper.Until(() => slave.Command == CCPlayerCommand.Replay && slave.Status == CCPlayerStatus.Playing
                    && master.Status == CCPlayerStatus.Playing, 10000), "the slave did not replay with its master");
                // The master role is checked only once replay runs, since the wait above does not
                // require it.
                Assert.True(PlayerTestHelper.Until(() => master.IsSynchronizationMaster, 5000));

                master.ReplaySpeed = 200;
                Assert.True(PlayerTestHelper.Until(() => slave.ReplaySpeed == 200, 5000), "the slave did not take the master's speed");
                // The slave must stay within 1 s (10,000,000) of the master and be past from + 1
                // s, which shows it advanced with the master rather than sat at the goto point.
                Assert.True(PlayerTestHelper.Until(() => Math.Abs(slave.CurrentTimeCode - master.CurrentTimeCode) < 10000000L
                    && slave.CurrentTimeCode > from + 10000000L, 8000), "the slave does not follow the master's time");
                // Setting Guid.Empty leaves the group before the players are disposed.
                master.PreferredSynchronizationMaster = Guid.Empty;
                slave.PreferredSynchronizationMaster = Guid.Empty;
            }
        }

        [Fact]
        public void PausedSlaveFollowsItsMastersStepBackAndStays()
        {
            using (Form form = new Form())
            using (CCPlayer master = PlayerTestHelper.Open(form, "pw"))
            using (CCPlayer slave = PlayerTestHelper.Open(form, "pw"))
            {
                slave.Location = new Point(320, 0);
                master.PreferredSynchronizationMaster = master.Id;
                slave.PreferredSynchronizationMaster = master.Id;
                // back is one frame before at, the frame Seek(-1) must show.
                long at = server.Begin + 10 * 10000000L, back = at - RecordingStreams.FrameDuration;
                // Speed 0 is set before the goto, so both players are expected to stop on exactly
                // the frame at.
                master.ReplaySpeed = 0;
                master.GotoTimeCode = at;
                master.Command = CCPlayerCommand.Replay;
                Assert.True(PlayerTestHelper.Until(() => master.IsSynchronizationMaster && master.CurrentTimeCode == at && slave.CurrentTimeCode == at, 10000), "the slave does not show its paused master's frame");

                master.Seek(-1);
                Assert.True(PlayerTestHelper.Until(() => master.CurrentTimeCode == back && slave.CurrentTimeCode == back, 5000),
                    "a step back: master " + (master.CurrentTimeCode - at) + ", slave " + (slave.CurrentTimeCode - at));
                // Pumping messages for another second, then checking again, shows that the paused
                // slave stays on the stepped-back frame and does not drift forward.
                PlayerTestHelper.Until(() => false, 1000);
                Assert.Equal(back, slave.CurrentTimeCode);
                master.PreferredSynchronizationMaster = Guid.Empty;
                slave.PreferredSynchronizationMaster = Guid.Empty;
            }
        }

        [Fact]
        public void ExportWritesTheTimeRangeToAFile()
        {
            // A fresh Guid in the name means no file from an earlier run can satisfy the checks
            // below.
            string file = Path.Combine(Path.GetTempPath(), "qualelia-export-" + Guid.NewGuid() + ".mp4");
            using (Form form = new Form())
            using (CCPlayer player = PlayerTestHelper.Open(form, "pw"))
            {
                long begin = server.Begin + 5 * 10000000L;
                var progress = new ExportProgress();
                // Export returns true once the export has started; the result arrives later
                // through Finished.
                Assert.True(player.Export(file, begin, begin + 10000000L, progress));
                Assert.True(progress.Done.WaitOne(10000), "export did not finish");
                Assert.True(progress.Success, progress.Error);
                Assert.True(new FileInfo(file).Length > 0);
                // For a 1 s range the last reported frame must lie between 0.9 s (9,000,000) and
                // 1.0 s after begin.
                Assert.True(progress.LastTimeCode >= begin + 9000000L && progress.LastTimeCode <= begin + 10000000L, "last exported frame at " + (progress.LastTimeCode - begin));
                // Deleting the file lets the same path show that the second export creates
                // nothing.
                File.Delete(file);

                var none = new ExportProgress();
                // A range from 2 s to 1 s before the recording holds no frames: Export still
                // returns true, but Finished reports failure and no file is written.
                Assert.True(player.Export(file, server.Begin - 20000000L, server.Begin - 10000000L, none));
                Assert.True(none.Done.WaitOne(10000), "export of no records did not finish");
                Assert.False(none.Success);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void RefusedLoginShowsAccessDenied()
        {
            using (Form form = new Form())
            using (CCPlayer player = PlayerTestHelper.Open(form, "wrong"))
            {
                // The password "wrong" does not match the configured user, so both live and replay
                // must end in AccessDenied.
                player.Command = CCPlayerCommand.Live;
                Assert.True(PlayerTestHelper.Until(() => player.Status == CCPlayerStatus.AccessDenied, 10000), "live: " + player.Status);
                // The error text may appear after the status changes, so it gets its own 2 s wait.
                Assert.True(PlayerTestHelper.Until(() => PlayerTestHelper.ErrorText(player) == "AccessDenied", 2000));

                player.GotoTimeCode = server.Begin + 10000000L;
                player.Command = CCPlayerCommand.Replay;
                Assert.True(PlayerTestHelper.Until(() => player.Status == CCPlayerStatus.AccessDenied, 10000), "replay: " + player.Status);
            }
        }
    }

    public class PlayerWithoutServerTests
    {
        [Fact]
        public void ServerThatDoesNotAnswerShowsNoConnection()
        {
            CCPlayer.Initialize(false, Path.Combine(Path.GetTempPath(), "qualelia-player-tests"), true, "4.0.4");
            using (Form form = new Form())
            using (CCPlayer player = PlayerTestHelper.Open(form, "pw"))
            {
                player.Command = CCPlayerCommand.Live;
                // The 15 s limit leaves time for the player's connection attempt to fail before
                // NotConnected is expected.
                Assert.True(PlayerTestHelper.Until(() => player.Status == CCPlayerStatus.NotConnected, 15000), "status " + player.Status);
                Assert.Equal("NoConnection", PlayerTestHelper.ErrorText(player));
            }
        }
    }
}
