/*
 * Drives StatusViewModel and the GigE manager end to end: the tray model's start, stop and
 * restart, the recording server's report of the GigE diagnostics port, and the manager launching
 * this program's assembly as a camera's grabber process. Each test first points the PortNr
 * registry value at its own port through WithPortSetting. It then waits for asynchronous status
 * with PumpUntil, which keeps the forms message loop running, and reads private tray fields by
 * reflection. Finally blocks end the view model's thread, clear the manager singleton, kill
 * leftover grabber processes found under /proc, and restore the static executable path and port
 * settings that all tests share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using qualelia.Capture;
using qualelia.Capture.Encoders;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>
    /// The encoder status program (002): its tray model starting, stopping and restarting the GigE
    /// manager, and the manager starting this program as the grabber process of the stand-in camera.
    /// </summary>
    public class EncoderStatusTests
    {
        /// <summary>
        /// The MAC address the test camera reports. Tests look it up in camera lists and turn it
        /// into a numeric id.
        /// </summary>
        const string CameraMac = "00:11:1C:F0:00:01";
        /// <summary>
        /// The registry key under the current user whose PortNr value sets the port the status
        /// program uses.
        /// </summary>
        const string PortKey = @"Software\qualelia\garreNix-CAM\qualeliaCapEncoder";

        /// <summary>Runs the test with the status program's port setting pointing at port.</summary>
        static void WithPortSetting(int port, Action test)
        {
            // CreateSubKey opens the key, or makes it when absent, so the helper also works on a
            // profile without it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PortKey))
            {
                // The old value is kept so the finally block can put it back, or delete PortNr if
                // there was none. This leaves the registry as found even when the test throws.
                object before = key.GetValue("PortNr");
                key.SetValue("PortNr", port);
                try
                {
                    test();
                }
                finally
                {
                    if (before != null)
                        key.SetValue("PortNr", before);
                    else
                        key.DeleteValue("PortNr", false);
                }
            }
        }

        /// <summary>Pumps the window messages until the condition holds (at most timeoutMs).</summary>
        static bool PumpUntil(Func<bool> condition, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before each wait, so one that already holds returns true at
            // once without pumping.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                // DoEvents runs pending window messages so status changes posted to this thread
                // get handled. The 20 ms sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        static string TrayText(StatusViewModel vm)
        {
            // The tray icon and menu items are private fields, so they are read by reflection. If
            // a field is renamed, GetField returns null and the cast or property access throws.
            var icon = (NotifyIcon)typeof(StatusViewModel).GetField("notifyIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm);
            return icon.Text;
        }

        static bool MenuEnabled(StatusViewModel vm, string name)
        {
            return ((ToolStripMenuItem)typeof(StatusViewModel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm)).Enabled;
        }

        [Fact]
        public void TrayStartStopAndRestartChangeTheStatusShown()
        {
            // Walks the full cycle: unloaded, start to Ready, stop to Unloaded, start again, then
            // restart. At each step it checks the tray text and which menu items are enabled.
            WithPortSetting(19864, () =>
            {
                var vm = new StatusViewModel();
                try
                {
                    Assert.False(vm.Exited);
                    Assert.Equal(GlobalStatus.Unloaded, vm.Status);
                    Assert.True(MenuEnabled(vm, "menuStart"));
                    Assert.False(MenuEnabled(vm, "menuStop"));

                    vm.StartManager();
                    Assert.True(PumpUntil(() => vm.Status == GlobalStatus.Ready, 30000), "not ready: " + vm.Status);
                    Assert.Equal("Ready", TrayText(vm));
                    Assert.False(MenuEnabled(vm, "menuStart"));
                    Assert.True(MenuEnabled(vm, "menuStop"));
                    Assert.True(MenuEnabled(vm, "menuRestart"));
                    Assert.Equal(GigESDK.eBUS, vm.GetGigESDK());
                    // The camera list may be null until discovery finishes, so null is replaced by
                    // an empty list and the list is polled.
                    Assert.True(PumpUntil(() => (vm.GetAllMILGrabbers() ?? new List<Tuple<int, GigEStats>>()).Any(c => c.Item2.MACAddress == CameraMac), 10000), "camera not found");

                    vm.StopManager(true);
                    Assert.True(PumpUntil(() => vm.Status == GlobalStatus.Unloaded, 10000), "not stopped: " + vm.Status);
                    Assert.Equal("Stopped", TrayText(vm));
                    Assert.True(MenuEnabled(vm, "menuStart"));

                    vm.StartManager();
                    Assert.True(PumpUntil(() => vm.Status == GlobalStatus.Ready, 30000), "not ready again: " + vm.Status);
                    // A restart must produce a new manager instance. Keeping the old one lets the
                    // wait tell a real restart from a status that simply stayed Ready.
                    CGigEManager before = CGigEManager.Instance;
                    vm.RestartManager();
                    Assert.True(PumpUntil(() => CGigEManager.Instance != before && vm.Status == GlobalStatus.Ready, 15000), "not restarted: " + vm.Status);
                    Assert.Equal("Ready", TrayText(vm));
                }
                finally
                {
                    vm.ExitThread();
                    // ClearManager drops the singleton so the next test starts with no manager
                    // loaded.
                    CGigEManager.ClearManager();
                }
                // Exited only becomes true once ExitThread has run in the finally block.
                Assert.True(vm.Exited);
            });
        }

        /// <summary>
        /// The Manager's GigE page: the recording server reports the port of the encoder program's GigE
        /// manager (its port setting), where the diagnostics service lists the GigE camera.
        /// </summary>
        [Fact]
        public void RecordingServerReportsTheGigEManagersPortWhereTheCameraIsListed()
        {
            WithPortSetting(19867, () =>
            {
                var vm = new StatusViewModel();
                // The server is opened before the manager starts, and the using block closes it
                // after the finally block has stopped the manager.
                using (var server = new RecordingServer.RecordingServerHost("127.0.0.1"))
                {
                    try
                    {
                        server.Open();
                        vm.StartManager();
                        Assert.True(PumpUntil(() => vm.Status == GlobalStatus.Ready, 30000), "not ready: " + vm.Status);
                        // A management client is made only to ask for the port and is cleared
                        // straight after.
                        Guid id = DuplexClientFactory.InitCCManagementClient("127.0.0.1", new qualelia.CaptureCAM.ViewModel.ServerConfig.EmptyServerManagementCallback());
                        int port = CCManagementDuplexClientFactory.GetGigEDiagnosticsPort(id);
                        DuplexClientFactory.ClearClient(id);
                        // The port the server reports must be the one WithPortSetting wrote into
                        // PortNr.
                        Assert.Equal(19867, port);
                        List<GigECamera> cams = null;
                        using (var client = new GigEDiagClient("127.0.0.1", port))
                            Assert.True(PumpUntil(() => (cams = client.GetGigECams()) != null && cams.Count > 0, 10000), "no camera listed");
                        Assert.Equal(CameraMac, Assert.Single(cams).DeviceData.MACAddress);
                    }
                    finally
                    {
                        vm.ExitThread();
                        CGigEManager.ClearManager();
                    }
                }
            });
        }

        /// <summary>
        /// Keeps only the message text. Writes lock the list because reports can arrive on a
        /// service thread, and readers lock it as well.
        /// </summary>
        sealed class ValidationMessages : IWCFValidationCallback
        {
            public readonly List<string> Messages = new List<string>();
            public void Report(WCFValidationMessageType level, string message) { lock (Messages) Messages.Add(message); }
            public void EnterContext(bool bShowAlways, string msg, int imageIndex) { }
            public void LeaveContext() { }
        }

        /// <summary>
        /// Finds one camera's grabber processes by scanning /proc. Each numeric directory is a
        /// process id, and its cmdline file holds the arguments separated by NUL bytes. Those bytes
        /// are turned into spaces before matching the program name and /ID: followed by the decimal
        /// mac id.
        /// </summary>
        internal static int[] GrabberProcesses(ulong macId)
        {
            var found = new List<int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                // A process can end between the directory listing and the read of cmdline. Any
                // such read error just skips that process.
                try
                {
                    string cmd = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ');
                    if (cmd.Contains("garreNixEncoderStatus.exe") && cmd.Contains("/ID:" + macId))
                        found.Add(pid);
                }
                catch (Exception)
                {
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The GigE manager's control service validates a camera: the manager starts this program
        /// as the camera's grabber process (/ID:&lt;mac&gt; /SDK:1), whose eBUS grabber and encoder
        /// check the configuration and report back; unloading ends the process.
        /// </summary>
        [Fact]
        public void ManagerStartsTheGrabberProcessWhichValidatesTheCamera()
        {
            const int port = 19866;
            // The MAC string becomes the numeric id the grabber process receives after /ID:, which
            // is also what GrabberProcesses searches for.
            ulong macId = (ulong)MacAddressHelper.MACStringToInt64(CameraMac);
            string exe = CGrabberWrapper.GrabberExecutable;
            // The static port settings are saved so the finally block can restore them for other
            // tests.
            int basePort = GrabberCoreToProcessParams.GrabberC2PControlBasePort, range = GrabberCoreToProcessParams.GrabberC2PControlPortRange;
            // The manager launches whatever GrabberExecutable names, so pointing it at this
            // assembly makes the status program the grabber process.
            CGrabberWrapper.GrabberExecutable = typeof(StatusViewModel).Assembly.Location;
            GrabberCoreToProcessParams.GrabberC2PControlBasePort = 19000;   // the grabber process's own
            GrabberCoreToProcessParams.GrabberC2PControlPortRange = 500;
            try
            {
                Assert.True(CWcfManager.Initialize(port));
                Assert.True(CGigEManager.Instance.LoadMILAsync().Success);
                Assert.True(PumpUntil(() => (CGigEManager.Instance.GetAllGigECameras() ?? new List<Tuple<int, GigEStats>>()).Any(c => c.Item2.MACAddress == CameraMac), 10000), "camera not found");

                var config = new CGigECamSourceConfig();
                config.ActiveGigESDK = GigESDK.eBUS;
                config.CameraMAC = macId;
                config.CameraName = "Cam 1";
                config.Dataformat = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pvcfg");
                // A width of 1000 in the camera settings makes the encoder's width check fail
                // inside the grabber process.
                File.WriteAllText(config.Dataformat, "<configuration><parameter name=\"Width\">1000</parameter><parameter name=\"PixelFormat\">Mono8</parameter></configuration>");
                config.UpdateDigitizerConfiguration();
                config.EncConfig = new EncoderConfig { EncType = EncoderType.Intel, BitrateControl = BitrateControlType.ConstBitrate, Bitrate = 2000 };

                var messages = new ValidationMessages();
                using (var client = new GigEClient(messages, port))
                {
                    Assert.True(client.ChannelIsOpen);
                    GigEValidationReply reply = client.Validate(config, 11);
                    Assert.Equal(GigEValidationStatus.ConfigError, reply.Status);
                    // The error arrives through the callback on another thread, so it is polled
                    // under the list's lock.
                    Assert.True(PumpUntil(() => { lock (messages.Messages) return messages.Messages.Contains("Enc_Error_InvalidWidth 1000"); }, 5000),
                        "no width error from the grabber process: " + string.Join("; ", messages.Messages));
                }
                // Validation leaves exactly one grabber process running for this camera.
                Assert.Single(GrabberProcesses(macId));

                Assert.True(CGigEManager.Instance.UnloadMIL(false).Success);
                // Unloading ends the process asynchronously, hence the poll.
                Assert.True(PumpUntil(() => GrabberProcesses(macId).Length == 0, 15000), "grabber process still running");
            }
            finally
            {
                CWcfManager.Uninitialize();
                CGigEManager.ClearManager();
                // A grabber process still alive after a failure is killed, so later tests do not
                // find two.
                foreach (int pid in GrabberProcesses(macId))
                    try { Process.GetProcessById(pid).Kill(); } catch (Exception) { }
                CGrabberWrapper.GrabberExecutable = exe;
                GrabberCoreToProcessParams.GrabberC2PControlBasePort = basePort;
                GrabberCoreToProcessParams.GrabberC2PControlPortRange = range;
            }
        }
    }
}
