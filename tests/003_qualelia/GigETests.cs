/*
 * Tests the grabber side of GigE capture in three ways: grabber contexts and wrappers run inside
 * the test process, the GigE manager launches this program's assembly as a grabber process, and
 * the manager's control and diagnostics services are called over their ports. Encoded frames come
 * back through shared memory and are read by Consumer. It waits on a request event, reads a
 * message id, buffer index, size and key flag from the shared view, maps the named task buffers,
 * and answers on a reply event. The static constructor sets the grabber control ports for this
 * class. Tests that launch a grabber process switch those ports temporarily and restore them in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using qualelia.Capture;
using qualelia.Capture.Encoders;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>
    /// The grabber side of the GigE capture: the eBUS grabber process's control service (hosted
    /// in-process as the grabber process hosts it), driven by the grabber wrapper, and the GigE
    /// manager's services. The camera is the eBUS stand-in's test camera.
    /// </summary>
    public class GigETests
    {
        const string CameraMac = "00:11:1C:F0:00:01";

        static GigETests()
        {
            // Runs before this class's tests use it: in-process grabbers take control ports from
            // base 19850 with a range of 40.
            GrabberCoreToProcessParams.GrabberC2PControlBasePort = 19850;
            GrabberCoreToProcessParams.GrabberC2PControlPortRange = 40;
        }

        /// <summary>
        /// The grabber process's context, made without installing a forms synchronization context
        /// on the test thread (the process runs its message loop; the test thread does not).
        /// </summary>
        static eBUSContext NewContext(ulong macId)
        {
            // The previous AutoInstall value is restored in finally, so a throwing constructor
            // still leaves the global setting as it was.
            bool autoInstall = System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall;
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            try
            {
                return new eBUSContext(macId);
            }
            finally
            {
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
            }
        }

        /// <summary>The capture consumer's end of the shared memory link of one communication id.</summary>
        sealed class Consumer : IDisposable
        {
            readonly int commId;
            readonly MemoryMappedFile memory;
            readonly MemoryMappedViewAccessor view;
            /// <summary>
            /// The other side sets request when a message is in the shared view. This consumer sets
            /// reply once it has handled the message.
            /// </summary>
            readonly EncSharedEvent request, reply;
            readonly Thread thread;
            /// <summary>
            /// Marked volatile so the loop in Run sees the flag Dispose sets.
            /// </summary>
            volatile bool stop;
            /// <summary>
            /// Each frame's bytes and key flag. Run fills the list on its own thread, so every
            /// access locks the list itself.
            /// </summary>
            public readonly List<Tuple<byte[], bool>> Frames = new List<Tuple<byte[], bool>>();
            /// <summary>
            /// Set once three frames have arrived, so tests can wait with a timeout instead of
            /// polling.
            /// </summary>
            public readonly ManualResetEvent ThreeFrames = new ManualResetEvent(false);

            public Consumer(int commId)
            {
                this.commId = commId;
                // The consumer makes or opens the shared memory and both events before any grabber
                // is started, so they exist when frames are sent.
                memory = EncSharedFiles.CreateOrOpen(EncSharedMemoryNames.Memory(commId), EncSharedMemoryNames.Size);
                view = memory.CreateViewAccessor(0, EncSharedMemoryNames.Size);
                request = EncSharedEvent.Create(EncSharedMemoryNames.RequestEvent(commId));
                reply = EncSharedEvent.Create(EncSharedMemoryNames.ReplyEvent(commId));
                // A background thread cannot keep the test process alive if Dispose is never
                // reached.
                thread = new Thread(Run) { IsBackground = true };
                thread.Start();
            }

            void Run()
            {
                // Task buffers opened so far, keyed by buffer index. Only frames in a mapped
                // buffer are read.
                var buffers = new Dictionary<int, MemoryMappedFile>();
                while (!stop)
                {
                    // The 100 ms timeout lets the loop check stop regularly even when no message
                    // comes.
                    if (!request.WaitOne(100))
                        continue;
                    // The view is read with the message id at offset 0, buffer index at 8, frame
                    // size at 12 and key flag at 24.
                    int message = view.ReadInt32(0);
                    int index = view.ReadInt32(8);
                    if (message == (int)MessageId.MAP_BUFFER)
                    {
                        try { buffers[index] = EncSharedFiles.OpenExisting(EncSharedBuffers.BufferName(commId, index)); }
                        catch (IOException) { }   // a buffer this process cannot see: its frames never arrive
                    }
                    else if (message == (int)MessageId.UNMAP_BUFFER && buffers.ContainsKey(index))
                    {
                        buffers[index].Dispose();
                        buffers.Remove(index);
                    }
                    else if (message == (int)MessageId.ENCODED_FRAME && buffers.ContainsKey(index))
                    {
                        int size = view.ReadInt32(12);
                        bool key = view.ReadBoolean(24);
                        // Copying the data out keeps it valid after the buffer is unmapped or
                        // reused.
                        byte[] data = new byte[size];
                        using (var v = buffers[index].CreateViewAccessor(0, size))
                            v.ReadArray(0, data, 0, size);
                        lock (Frames)
                        {
                            Frames.Add(Tuple.Create(data, key));
                            if (Frames.Count >= 3)
                                ThreeFrames.Set();
                        }
                    }
                    // Reply is set after every message, including unknown ids and frames for
                    // unmapped buffers, so the sender is answered each time.
                    reply.Set();
                }
                foreach (var buffer in buffers)   // the grabber process may end without closing its encoder
                {
                    buffer.Value.Dispose();
                    // The buffer name is deleted as well, so no named buffer of this id remains
                    // after the test.
                    EncSharedFiles.Delete(EncSharedBuffers.BufferName(commId, buffer.Key));
                }
            }

            public void Dispose()
            {
                // Setting stop and joining before the view is disposed ensures Run no longer reads
                // it. Run notices the flag within about 100 ms.
                stop = true;
                thread.Join();
                view.Dispose();
                memory.Dispose();
                // The memory name is deleted only after the view and the file are disposed.
                EncSharedFiles.Delete(EncSharedMemoryNames.Memory(commId));
                request.Close();
                reply.Close();
            }
        }

        static string CameraSettingsFile(int width)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pvcfg");
            // A settings file holding a chosen width and Mono8 pixels. The width decides whether
            // the encoder accepts the configuration.
            File.WriteAllText(file, "<configuration><parameter name=\"Width\">" + width + "</parameter><parameter name=\"PixelFormat\">Mono8</parameter></configuration>");
            return file;
        }

        /// <summary>
        /// An eBUS config for the test camera at the given width, encoded with EncoderType.Intel at
        /// a constant bitrate of 2000.
        /// </summary>
        static CGigECamSourceConfig CameraConfig(int width)
        {
            var config = new CGigECamSourceConfig();
            config.ActiveGigESDK = GigESDK.eBUS;
            config.CameraMAC = (ulong)MacAddressHelper.MACStringToInt64(CameraMac);
            config.CameraName = "Cam 1";
            config.Dataformat = CameraSettingsFile(width);
            config.UpdateDigitizerConfiguration();
            config.EncConfig = new EncoderConfig { EncType = EncoderType.Intel, BitrateControl = BitrateControlType.ConstBitrate, Bitrate = 2000 };
            return config;
        }

        static GigEStats CameraData()
        {
            // The camera data that the in-process contexts and wrappers are built from.
            return new GigEStats { MACAddress = CameraMac, IPAddress = "127.0.0.1", CameraVendor = "Stand-in", CameraModel = "GEV Test Pattern" };
        }

        sealed class ValidationMessages : IWCFValidationCallback
        {
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// Reports can come from service threads, so the list is locked on write and on read.
            /// </summary>
            public void Report(WCFValidationMessageType level, string message) { lock (Messages) Messages.Add(message); }
            public void EnterContext(bool bShowAlways, string msg, int imageIndex) { }
            public void LeaveContext() { }
        }

        /// <summary>
        /// The GigE manager (as the capture server drives it through its control service) starts
        /// the encoder status program as the stand-in camera's grabber process, which opens the
        /// shared memory this test made as the consumer of communication id 12, grabs, encodes and
        /// hands the encoded frames over through the shared task buffers.
        /// </summary>
        [Fact]
        public void ManagerStartsAGrabberProcessThatDeliversEncodedFramesToSharedMemory()
        {
            const int port = 19862;
            ulong macId = (ulong)MacAddressHelper.MACStringToInt64(CameraMac);
            string exe = CGrabberWrapper.GrabberExecutable;
            // The executable path and ports are saved here and restored in finally, because the
            // grabber process needs its own port settings.
            int basePort = GrabberCoreToProcessParams.GrabberC2PControlBasePort, range = GrabberCoreToProcessParams.GrabberC2PControlPortRange;
            CGrabberWrapper.GrabberExecutable = typeof(StatusViewModel).Assembly.Location;
            GrabberCoreToProcessParams.GrabberC2PControlBasePort = 19000;   // the grabber process's own
            GrabberCoreToProcessParams.GrabberC2PControlPortRange = 500;
            try
            {
                // The consumer of id 12 exists before the grabber process starts, so its shared
                // memory and events are ready when validation passes 12.
                using (var consumer = new Consumer(12))
                {
                    Assert.True(CWcfManager.Initialize(port));
                    Assert.True(CGigEManager.Instance.LoadMILAsync().Success);
                    Tuple<int, GigEStats> camera = null;
                    // Polls up to 100 times at 100 ms, about ten seconds, until discovery lists
                    // the camera.
                    for (int i = 0; i < 100 && camera == null; i++)
                    {
                        camera = (CGigEManager.Instance.GetAllGigECameras() ?? new List<Tuple<int, GigEStats>>()).FirstOrDefault(c => c.Item2.MACAddress == CameraMac);
                        if (camera == null)
                            Thread.Sleep(100);
                    }
                    Assert.NotNull(camera);

                    var messages = new ValidationMessages();
                    using (var client = new GigEClient(messages, port))
                    {
                        // A width of 640 passes the encoder's check, unlike 1000 in the other
                        // tests.
                        GigEValidationReply reply = client.Validate(CameraConfig(640), 12);
                        Assert.True(reply.Status == GigEValidationStatus.Ok, reply.Status + ": " + string.Join("; ", messages.Messages));
                        Assert.Equal(640, reply.Config.Width);
                        // The settings file sets only the width, so the 480 height comes from the
                        // camera.
                        Assert.Equal(480, reply.Config.Height);
                        Assert.Single(EncoderStatusTests.GrabberProcesses(macId));

                        // Acquisition is started by the camera's index in the manager's list.
                        Assert.True(client.StartAcquisition(camera.Item1));
                        Assert.True(consumer.ThreeFrames.WaitOne(15000), "no encoded frames arrived");
                        Assert.True(client.StopAcquisition(camera.Item1));
                    }

                    // Frame layout checked below: 13 header bytes, then 640/16 x 480/16 = 40 x 30
                    // = 1200 block values, 1213 bytes in all.
                    lock (consumer.Frames)
                    {
                        byte[] first = consumer.Frames[0].Item1;
                        Assert.True(consumer.Frames[0].Item2);                       // starts with a key frame
                        Assert.Equal(new byte[] { 0, 0, 0, 1, 0x65 }, first.Take(5)); // start code, key frame header
                        Assert.Equal(13 + 40 * 30, first.Length);                      // one value per 16x16 block of 640x480
                        Assert.NotEqual(consumer.Frames[1].Item1.Skip(13), consumer.Frames[2].Item1.Skip(13)); // the pattern moves
                    }
                    // The unload runs before the consumer is disposed, so the consumer thread
                    // still answers requests while the grabber process shuts down.
                    Assert.True(CGigEManager.Instance.UnloadMIL(false).Success);
                }
            }
            finally
            {
                CWcfManager.Uninitialize();
                CGigEManager.ClearManager();
                // Uses the /proc scan from EncoderStatusTests to kill any grabber process a
                // failure left behind.
                foreach (int pid in EncoderStatusTests.GrabberProcesses(macId))
                    try { System.Diagnostics.Process.GetProcessById(pid).Kill(); } catch (Exception) { }
                CGrabberWrapper.GrabberExecutable = exe;
                GrabberCoreToProcessParams.GrabberC2PControlBasePort = basePort;
                GrabberCoreToProcessParams.GrabberC2PControlPortRange = range;
            }
        }

        [Fact]
        public void GrabberValidationReportsAWidthTheEncoderRefuses()
        {
            ulong macId = (ulong)MacAddressHelper.MACStringToInt64(CameraMac);
            using (var context = NewContext(macId))
            using (var wrapper = new CeBUSGrabberWrapper(CameraData(), 0))
            {
                // The context must be initialized with the camera before the wrapper can validate.
                context.Initialize(CameraData());
                // Width 1000 is refused by the encoder, yet the reported config still carries the
                // requested width.
                var result = wrapper.Validate(CameraConfig(1000), 8, null, null);
                Assert.False(result.Success);
                Assert.Contains(result.Messages, m => m.Item1 == WCFValidationMessageType.Error && m.Item2 == "Enc_Error_InvalidWidth 1000");
                Assert.Equal(1000, result.Config.Width);
                string err = null;
                Assert.False(wrapper.Start(ref err));   // not valid: not started
            }
        }

        /// <summary>
        /// The CVB grabber process: the camera (the Cvb stand-in's, in RGB8 by its settings file,
        /// which also names a read-only feature the camera refuses) grabbed through IGrab2, each
        /// image copied as B, G, R, A pixels and encoded into shared memory.
        /// </summary>
        [Fact]
        public void CVBGrabberServiceValidatesStartsAndDeliversEncodedFramesToSharedMemory()
        {
            const string cvbMac = "00:01:0D:C0:00:03";
            var camera = new GigEStats { MACAddress = cvbMac, IPAddress = "127.0.0.1", CameraVendor = "Stand-in", CameraModel = "GEV Test Pattern",
                AccessToken = "{\"mac\":\"" + cvbMac + "\",\"ip\":\"127.0.0.1\"}" };
            string settings = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".gcs");
            // Tab-separated name and value lines: RGB8 pixels, width 320 and a feature the camera
            // refuses. Validation must still succeed despite that last line.
            File.WriteAllText(settings, "# GenApi persistence file\nPixelFormat\tRGB8\nWidth\t320\nGevCurrentIPAddress\t1\n");
            var config = CameraConfig(320);
            config.ActiveGigESDK = GigESDK.CVB;
            config.CameraMAC = (ulong)MacAddressHelper.MACStringToInt64(cvbMac);
            // Dataformat now names the CVB settings file, and UpdateDigitizerConfiguration is
            // called again after the change.
            config.Dataformat = settings;
            config.UpdateDigitizerConfiguration();

            ulong macId = (ulong)MacAddressHelper.MACStringToInt64(cvbMac);
            bool autoInstall = System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall;
            // The same AutoInstall guard as NewContext, applied to the CVB context.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            CVBContext newContext;
            try { newContext = new CVBContext(macId); }
            finally { System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = autoInstall; }

            // Consumer id 9 matches the id passed to Validate below.
            using (var consumer = new Consumer(9))
            using (var context = newContext)
            using (var wrapper = new CCVBGrabberWrapper(camera, 0, false))
            {
                context.Initialize(camera);
                var result = wrapper.Validate(config, 9, null, null);
                Assert.True(result.Success, string.Join("; ", result.Messages.Select(m => m.Item2)));
                Assert.Equal(320, result.Config.Width);
                Assert.Equal(480, result.Config.Height);

                string err = null;
                Assert.True(wrapper.Start(ref err), err);
                Assert.True(consumer.ThreeFrames.WaitOne(10000), "no encoded frames arrived");
                Assert.True(wrapper.Stop());

                lock (consumer.Frames)
                {
                    Assert.True(consumer.Frames[0].Item2);
                    // 320/16 x 480/16 = 20 x 30 = 600 block values after the 13 header bytes.
                    Assert.Equal(13 + 20 * 30, consumer.Frames[0].Item1.Length);  // one value per 16x16 block of 320x480
                    Assert.NotEqual(consumer.Frames[1].Item1.Skip(13), consumer.Frames[2].Item1.Skip(13));
                }
                // The wrapper's own frame count must cover at least the three frames the consumer
                // saw.
                Assert.True(wrapper.GetGigEStats().EncFrames >= 3);
            }
        }

        /// <summary>
        /// Without the eBUS runtime (the program's assemblies less PvDotNet.dll, in a domain of
        /// their own) the GigE manager's SDK choice falls through to the next installed one, CVB.
        /// </summary>
        [Fact]
        public void PreferredModeFallsThroughToCVBWithoutTheEBUSRuntime()
        {
            // Every DLL beside the manager's assembly except PvDotNet.dll is copied into a
            // temporary folder. That folder becomes a new AppDomain's base, so the eBUS runtime
            // cannot load there.
            string bin = Path.GetDirectoryName(typeof(CGigEManager).Assembly.Location);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            AppDomain domain = null;
            try
            {
                foreach (string file in Directory.GetFiles(bin, "*.dll").Where(f => Path.GetFileName(f) != "PvDotNet.dll"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                domain = AppDomain.CreateDomain("no eBUS", null, new AppDomainSetup { ApplicationBase = dir });
                // PreferredMode runs inside the new domain. Its result comes back through domain
                // data because the lambda runs in that domain.
                domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("mode", CGigEManager.PreferredMode()));
                Assert.Equal(GigESDK.CVB, domain.GetData("mode"));
            }
            finally
            {
                // The domain is unloaded before its folder is deleted, so the copied DLLs are no
                // longer in use.
                if (domain != null)
                    AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Every subscriber to the GigE manager's status changes (the status program and others)
        /// hears the vendor manager's load.
        /// </summary>
        [Fact]
        public void EveryStatusSubscriberHearsTheManagerLoad()
        {
            var first = new ManualResetEvent(false);
            var second = new ManualResetEvent(false);
            // Each handler sets its own event only on Loaded. Both events must fire, which shows
            // every subscriber hears the load.
            EventHandler<CGigEStatusEventArgs> a = (s, e) => { if (e.State == ManagerStatus.Loaded) first.Set(); };
            EventHandler<CGigEStatusEventArgs> b = (s, e) => { if (e.State == ManagerStatus.Loaded) second.Set(); };
            CGigEManager.Instance.GigEStatusChanged += a;
            CGigEManager.Instance.GigEStatusChanged += b;
            try
            {
                Assert.True(CGigEManager.Instance.LoadMILAsync().Success);
                Assert.True(first.WaitOne(5000));
                Assert.True(second.WaitOne(5000));
            }
            finally
            {
                // The handlers are removed and the singleton cleared, so later tests trigger no
                // calls into these handlers.
                CGigEManager.Instance.GigEStatusChanged -= a;
                CGigEManager.Instance.GigEStatusChanged -= b;
                CGigEManager.ClearManager();
            }
        }

        /// <summary>
        /// The MIL manager loads while the vendor's GigE service (a process of its name) runs; when
        /// the service exits, the manager frees the library and reports an error.
        /// </summary>
        [Fact]
        public void MILManagerReportsAnErrorWhenTheVendorServiceExits()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // A copy of /bin/sleep run with "infinity" gives a process of that name which stays up
            // until killed.
            string exe = Path.Combine(dir, "MtxGigeService");
            File.Copy("/bin/sleep", exe);
            var service = System.Diagnostics.Process.Start(exe, "infinity");
            var loaded = new ManualResetEvent(false);
            var error = new ManualResetEvent(false);
            try
            {
                using (var manager = new CMILManager())
                {
                    // Loaded and Error set separate events, so the test can wait for each in turn.
                    manager.GigEStatusChanged += (s, e) => { if (e.State == ManagerStatus.Loaded) loaded.Set(); else if (e.State == ManagerStatus.Error) error.Set(); };
                    Assert.True(manager.LoadMILAsync().Success);
                    Assert.True(loaded.WaitOne(15000), "not loaded");
                    // The test waits for the exit before expecting the manager's error.
                    service.Kill();
                    service.WaitForExit();
                    Assert.True(error.WaitOne(15000), "no error after the service exited");
                    Assert.Equal(ManagerStatus.Error, manager.Status);
                }
            }
            finally
            {
                // The process is killed here if the test failed before killing it.
                if (!service.HasExited)
                    service.Kill();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GigEManagerServiceListsTheCamerasAndAnswersPing()
        {
            const int port = 19860;
            Assert.True(CWcfManager.Initialize(port));
            try
            {
                Assert.True(CGigEManager.Instance.LoadMILAsync().Success);
                // With the eBUS runtime present, the manager's mode is eBUS.
                Assert.Equal(GigESDK.eBUS, CGigEManager.Instance.Mode);

                List<GigECamera> cams = null;
                var client = new GigEDiagClient("127.0.0.1", port);
                try
                {
                    // Up to 50 tries 100 ms apart, about five seconds, until the list is
                    // non-empty.
                    for (int i = 0; i < 50 && (cams == null || cams.Count == 0); i++)
                    {
                        cams = client.GetGigECams();
                        if (cams == null || cams.Count == 0)
                            Thread.Sleep(100);
                    }
                }
                finally
                {
                    // SafeClose closes the diagnostics client in finally, since it is not in a
                    // using block.
                    qualelia.CaptureCAM.Utility.SafeCloseExtension.SafeClose(client);
                }
                Assert.NotNull(cams);
                var cam = Assert.Single(cams);
                Assert.Equal(CameraMac, cam.DeviceData.MACAddress);
                Assert.Equal("127.0.0.1", cam.DeviceData.IPAddress);

                // A null callback, since this client only calls the query methods below.
                using (var control = new GigEClient(null, port))
                {
                    Assert.True(control.ChannelIsOpen);
                    Assert.True(control.IsMILLoaded());
                    // The control service must report the port the diagnostics client used.
                    Assert.Equal(port, control.GetDiagnosticsPort());
                }
            }
            finally
            {
                CWcfManager.Uninitialize();
                CGigEManager.ClearManager();
            }
        }
    }
}
