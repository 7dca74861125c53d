/*
 * Wraps a GigE camera, opened through the CVB driver library, as a frame grabber that feeds an
 * encoder. The constructor opens the device from its access token, checks that it supports
 * grabbing and image-rect access, and registers for disconnect and reconnect notifications.
 * InternalValidate reads the pixel format and image size into runningConfig and can apply a stored
 * property set. It then calls AllocBuffers, whose test grab decides whether frames must be copied
 * into a native buffer. Start runs RunAcquisition on its own thread until Stop sets bStop and
 * joins it. bufState, changed only through Interlocked, and two ManualResetEvents keep buffer
 * allocation and freeing from overlapping across threads.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.ExceptionServices;
using Cvb;
using System.Threading;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.Capture.Encoders;
using static GlobalFunctions;

namespace qualelia.Capture.GigE
{
    public unsafe partial class CCVBGrabber : CGigEGrabber
    {
        /// <summary>
        /// CVC error code that OnApplyPropsError compares with a failed node write to decide
        /// whether to look up and log that node's access mode.
        /// </summary>
        private const int ErrorAccessDenied = 45;

        /// <summary>
        /// Device access token. The constructor opens the camera with it through
        /// Image.LoadImageFile, and GetGigEStats hands it back in the returned stats.
        /// </summary>
        private string accessToken;

        /// <summary>
        /// CVB image handle that every driver call grabs into or queries. It stays null when the
        /// device could not be loaded, and CheckProperties replaces it with the image returned by
        /// IR_RESET.
        /// </summary>
        private SharedImg img;

        /// <summary>
        /// Receives ECamStates values as ints: CAM_ACQUIRING from Start and CAM_NOT_ACQUIRING when
        /// the acquisition thread exits.
        /// </summary>
        private Action<int> statusChanged;

        /// <summary>
        /// Starts as true. AllocBuffers clears it only for a single 8-bit plane laid out with pitch
        /// X of 1 and pitch Y equal to width, and then the encoder reads camera memory directly
        /// instead of copyBuffer.
        /// </summary>
        private bool bCopyRequired;
        /// <summary>
        /// Native buffer from malloc: width*height bytes for one band, or width*height*4 for three
        /// bands. FreeBuffers releases it, and it is left unallocated when no copy is needed.
        /// </summary>
        void* copyBuffer;

        /// <summary>
        /// Signalled whenever no free is in progress. Threads that find bufState already DEINIT
        /// wait on it.
        /// </summary>
        private ManualResetEvent evFreeBuffers;
        /// <summary>
        /// Signalled whenever no allocation is in progress. FreeBuffers waits on it when it
        /// interrupts an INIT_IN_PROGRESS state.
        /// </summary>
        private ManualResetEvent evInitBuffers;
        /// <summary>
        /// Holds an EBufStates value as an int so that Interlocked.CompareExchange and Exchange can
        /// change it atomically.
        /// </summary>
        private int bufState;

        /// <summary>
        /// acqLock serialises thread creation in Start with the join in Stop. bStop asks the loop
        /// to end, and bRunning stays true from Start until the thread's finally block clears it.
        /// </summary>
        private object acqLock;
        private bool bStop, bRunning;
        private Thread acqThread;

        /// <summary>
        /// Timestamp that GetGigEStats measures the frame-rate window from. The rate code treats
        /// 10,000,000 CHiResTimer units as one second.
        /// </summary>
        private ulong startTime;
        private uint processedFrames;

        /// <summary>
        /// Backs Available. It is true only after the device loaded with both required interfaces,
        /// and OnDisconnected and OnReconnect toggle it.
        /// </summary>
        private bool bConnected;
        /// <summary>
        /// Remembers whether acquisition was running when the device disconnected, so that
        /// OnReconnect knows whether to restart it. Stop clears it.
        /// </summary>
        private bool bReconnect;

        /// <summary>
        /// Registration handles returned by NORegister. UnregisterEvents needs them and skips any
        /// that are still IntPtr.Zero.
        /// </summary>
        private IntPtr disconnectCookie;
        private IntPtr reconnectCookie;

        /// <summary>
        /// The driver receives these delegates as callbacks. Keeping them in fields keeps them
        /// reachable for as long as they are registered.
        /// </summary>
        private Driver.INotify.NONOTIFYCALLBACK callbackDisconnected;
        private Driver.INotify.NONOTIFYCALLBACK callbackReconnect;

        /// <summary>
        /// Holds the node-error delegate only while NMLoadSet runs, so it stays reachable during
        /// that native call.
        /// </summary>
        private GenApi.TFNodeProc callbackApplyProps;

        /// <summary>
        /// A load failure or a missing interface is logged, leaves bConnected false and still sets
        /// success, so the object survives with Available returning false. Only an exception thrown
        /// here reaches the base disposal in the finally block.
        /// </summary>
        public CCVBGrabber(GigEStats device)
        {
            bool success = false;
            try
            {
                disconnectCookie = IntPtr.Zero;
                reconnectCookie = IntPtr.Zero;
                bReconnect = false;

                acqLock = new object();
                bCopyRequired = true;
                bufState = (int)EBufStates.NOT_INIT;
                evFreeBuffers = new ManualResetEvent(true);
                evInitBuffers = new ManualResetEvent(true);

                camModel = device.CameraModel;
                camVendor = device.CameraVendor;
                NICName = device.NetworkAdapter;
                camIPStr = device.IPAddress;
                camMACStr = device.MACAddress;
                camName = device.CameraUsername;
                accessToken = device.AccessToken;

                // Exact substring match against the token's JSON text. It only logs and has no
                // effect on how the device is opened.
                if (accessToken.Contains(",\"params\":[{\"name\":\"UseTurboDrive\",\"value\":\"1\"}]"))
                    qualeliaLogger.Log(Level.Info, "TurboDrive enabled");

                bConnected = false;
                img = null;
                // On failure, any partly created image is disposed and img is set to null.
                // RegisterEvents is never reached, so no callbacks are registered.
                if (!Image.LoadImageFile(device.AccessToken, out img))
                {
                    qualeliaLogger.LogFormat(Level.Exception, "Failed to load device {0}.", device.MACAddress);
                    img?.Dispose();
                    img = null;
                    success = true;
                    return;
                }
                // IGrab2 supplies grab, wait, freeze and status, and IImageRect supplies the
                // IR_RESET used by CheckProperties. Later code assumes both are present once
                // bConnected is true.
                if (!Driver.IGrab2.CanGrab2(img))
                {
                    qualeliaLogger.LogFormat(Level.Exception, "Device {0} does not support the grabbing interface.", device.MACAddress);
                    success = true;
                    return;
                }
                if (!Driver.IImageRect.CanImageRect(img))
                {
                    qualeliaLogger.LogFormat(Level.Exception, "Device {0} does not support the ImageRect interface.", device.MACAddress);
                    success = true;
                    return;
                }

                bConnected = true;
                // Starts the statistics window at connection time. RunAcquisition resets it again
                // when acquisition begins.
                ResetGigEStats();

                RegisterEvents();
                success = true;
            }
            finally
            {
                // Reached only when an exception left success false. The early returns above set
                // it to true first.
                if (!success)
                    base.Dispose(true);
            }
        }

        #region Destructor

        /// <summary>
        /// With disposing true, dtor tears down native state first, and the finally block still
        /// runs the base disposal if that throws. The finalizer path skips dtor.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    dtor();

                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        /// <summary>
        /// The order matters. Stop joins the acquisition thread before FreeBuffers releases
        /// copyBuffer, which the encoder may still be reading. Events are unregistered while img
        /// still exists, because unregistering needs it.
        /// </summary>
        private void dtor()
        {
            Stop();
            FreeBuffers();
            UnregisterEvents();

            evFreeBuffers?.Dispose();
            evFreeBuffers = null;
            evInitBuffers?.Dispose();
            evInitBuffers = null;
            if (img != null)
            {
                img?.Dispose();
                img = null;
            }
        }

        #endregion Destructor

        #region Properties

        /// <summary>
        /// Reports connection state only. It does not say whether acquisition is running.
        /// </summary>
        public override bool Available
        {
            get
            {
                return bConnected;
            }
        }

        #endregion Properties

        public event Action<int> StatusChanged
        {
            add { statusChanged += value; }
            remove { statusChanged -= value; }
        }

        /// <summary>
        /// Checks bRunning once without the lock and again inside it, so two concurrent calls
        /// create only one thread. bRunning is set before the thread starts. Every path returns
        /// true, and errorMsg is never written.
        /// </summary>
        public override bool Start(ref string errorMsg)
        {
            if (bRunning)
                return true;

            using (CLock guard = new CLock(acqLock))
            {
                if (bRunning)
                    return true;
                bRunning = true;
                bStop = false;
                acqThread = new Thread(RunAcquisition);
                acqThread.Priority = ThreadPriority.Normal;
                acqThread.ApartmentState = ApartmentState.MTA;
                acqThread.Name = "Acquisition thread for " + camMACStr;
                acqThread.Start();
                statusChanged?.Invoke((int)ECamStates.CAM_ACQUIRING);
            }
            return true;
        }

        public override void Stop()
        {
            // Set before taking the lock so that the running loop sees it and exits, letting the
            // Join below finish. Clearing bReconnect stops a later reconnect event from restarting
            // acquisition.
            bStop = true;
            bReconnect = false;
            if (bRunning)
            {
                using (CLock guard = new CLock(acqLock))
                {
                    // The Join waits for RunAcquisition's finally block, so the grab is frozen and
                    // the encoder flushed by the time Stop returns.
                    if (acqThread != null && acqThread.IsAlive)
                        acqThread.Join();
                    acqThread = null;
                }
            }
        }

        public override GigEStats GetGigEStats()
        {
            long aux = 0;
            // Refreshes camIPStr from the camera's integer GevCurrentIPAddress by parsing its
            // decimal text as an address. A parse failure is swallowed and the previous string is
            // kept.
            if (GetGenICamPropertyAsInt("GevCurrentIPAddress", ref aux) >= 0 && aux > 0)
            {
                try
                {
                    camIPStr = System.Net.IPAddress.Parse(aux.ToString()).ToString();
                }
                catch (Exception) { }
            }

            var s = base.GetGigEStats();
            s.AccessToken = accessToken;
            s.ProcessedFrames = processedFrames;

            double temp = 0;

            // A failed status query reports 0 corrupt frames rather than an error.
            if (Driver.IGrab2.G2GetGrabStatus(img, Driver.IGrab2.TGrabInfoCMD.CIC_BAD, out temp) >= 0)
                s.CorruptFrames = (uint)temp;
            else
                s.CorruptFrames = 0;

            temp = 0;
            // Negative values are clamped to 0, like a failed query.
            if (Driver.IGrab2.G2GetGrabStatus(img, Driver.IGrab2.TGrabInfoCMD.CIC_MISSED, out temp) < 0 || temp <= 0)
                s.MissedFrames = 0;
            else
                s.MissedFrames = (uint)temp;

            double grabDev = 0;
            // The zero set on failure is overwritten below whenever the elapsed time is non-zero.
            if (Driver.IGrab2.G2GetGrabStatus(img, Driver.IGrab2.TGrabInfoCMD.CIC_DEVICE, out grabDev) < 0)
                s.GrabFrameRate = 0;

            // The frame rate counts missed, device-reported and processed frames over the elapsed
            // time. For example, 2 + 10 + 488 = 500 frames over 50,000,000 units (5 s) gives 100.
            // The result is truncated to uint.
            ulong con = (ulong)CHiResTimer.GetCurrentTimestamp() - startTime;
            if (con != 0)
            {
                var drate = (s.MissedFrames + grabDev + processedFrames) / (con / 10000000.0);

                uint rate;
                if (drate <= 0)
                    rate = 0;
                else
                    rate = (uint)drate;

                s.GrabFrameRate = rate;
            }

            return s;
        }

        /// <summary>
        /// Restarts both the processed-frame count and the time window, so the rate in GetGigEStats
        /// covers only frames since this call.
        /// </summary>
        public override void ResetGigEStats()
        {
            base.ResetGigEStats();
            processedFrames = 0;
            startTime = (ulong)CHiResTimer.GetCurrentTimestamp();
        }

        #region Config/Validation

        /// <summary>
        /// Fails early when disconnected or when the properties cannot be read. A changed data
        /// format means freeing buffers, applying the new settings and reading them back. Applying
        /// settings can change the image size, so buffers are freed first and only reallocated when
        /// bInitialize is set. Either way, camConfig gets the width and height read from the
        /// camera.
        /// </summary>
        private bool InternalValidate(CGigECamSourceConfig camConfig, bool bInitialize)
        {
            HasError = false;

            if (!Available)
            {
                HasError = true;
                validationError = String.Format(Localizer.GetString("GigE_Error_CameraNotConnected"), camMACStr);
                return false;
            }

            captureCamName = camConfig.CameraName;
            if (!CheckProperties())
                return false;

            var dfChange = runningConfig.SettingsContentChanged(camConfig);
            if (dfChange || bInitialize)
            {
                // need to restart
                FreeBuffers();

                if (dfChange)
                {
                    runningConfig.Dataformat = camConfig.Dataformat;
                    runningConfig.UpdateDigitizerConfiguration();

                    if (!ApplyProperties())
                        return false;

                    if (!CheckProperties())
                        return false;
                }

                if (bInitialize)
                {
                    if (!AllocBuffers())
                        return false;
                }
            }

            camConfig.Height = runningConfig.Height;
            camConfig.Width = runningConfig.Width;

            // CheckProperties can set HasError after a failed IR_RESET and still return true, so
            // that case ends here.
            if (HasError)
                return false; //some stuff has changed

            if (bInitialize)
            {
                var cfg = runningConfig;
                // BandSize is set only for Bayer formats, so mono formats use 1 byte per pixel
                // here. For example, BayerRG12 at 1920x1080 gives 2 bytes per pixel and 4,147,200
                // bytes.
                int pixSize = (cfg.BandSize <= 8) ? 1 : 2;
                this.inputImageSize = cfg.Width * cfg.Height * pixSize;
            }

            //At this point we are sure we are ok.
            validationError = string.Empty;
            return true;
        }

        /// <summary>
        /// The CompareExchange lets allocation start only from NOT_INIT, so a second call fails
        /// until FreeBuffers runs. Once it succeeds, the finally block moves bufState to INIT and
        /// signals evInitBuffers, whether or not the checks pass. It also freezes the test grab if
        /// the driver reports it still active.
        /// </summary>
        private bool AllocBuffers()
        {
            evInitBuffers.Reset();
            try
            {
                if (Interlocked.CompareExchange(ref bufState, (int)EBufStates.INIT_IN_PROGRESS, (int)EBufStates.NOT_INIT) != (int)EBufStates.NOT_INIT)
                {
                    validationError = "Buffers are already initialized";
                    return false;
                }

                HasError = false;
                bCopyRequired = true;
                // The test grab fills img, so its real dimensions, bit depth and memory layout can
                // be inspected.
                var err = Driver.IGrab2.G2Grab(img);
                if (err < 0)
                {
                    HasError = true;
                    validationError = string.Format("Initial grab failed (error: {0})", Error.CVC_ERROR_FROM_HRES(err));
                    return false;
                }
                if (!Image.IsImage(img))
                {
                    HasError = true;
                    validationError = "The grabbed object is not a CVB image";
                    return false;
                }

                var width = Image.ImageWidth(img);
                var height = Image.ImageHeight(img);
                var numBands = Image.ImageDimension(img);
                if (!Image.IsAll8Bit(img))
                {
                    HasError = true;
                    validationError = "Only 8-bit planes are supported";
                    return false;
                }
                // Decides whether frames can be handed over directly. For example, 640x480 with
                // pitch X 1 and pitch Y 640 needs no copy. With pitch Y 656 it allocates 307,200
                // bytes instead. Three bands allocate 4 bytes per pixel, so 640x480 gives
                // 1,228,800 bytes.
                if (numBands == 1)
                {
                    IntPtr ptr = IntPtr.Zero;
                    long pitchY = -1, pitchX = -1;

                    Utilities.GetLinearAccess(img, 0, ref ptr, ref pitchX, ref pitchY);
                    if (pitchY == width && pitchX == 1)
                        bCopyRequired = false;
                    else
                        copyBuffer = malloc((uint)(height * width));
                }
                else if (numBands == 3)
                    copyBuffer = malloc((uint)(height * width * 4));
                else
                {
                    HasError = true;
                    validationError = "Unsupported image dimensions";
                    return false;
                }
            }
            finally
            {
                if (Driver.IGrab2.G2GetGrabStatus(img, Driver.IGrab2.TGrabInfoCMD.CIC_ACTIVE, out var active) >= 0 && active != 0)
                    Driver.IGrab2.G2Freeze(img, bWait: true);

                Interlocked.CompareExchange(ref bufState, (int)EBufStates.INIT, (int)EBufStates.INIT_IN_PROGRESS);
                evInitBuffers.Set();
            }
            return true;
        }

        /// <summary>
        /// Swaps bufState to DEINIT atomically. If it already was DEINIT, another thread is
        /// freeing, so this call waits up to 120 s for it to finish. If an allocation was in
        /// progress, it waits up to 10 s for it. Starting from NOT_INIT there is nothing to free,
        /// but the finally block still restores NOT_INIT and signals evFreeBuffers.
        /// </summary>
        private void FreeBuffers()
        {
            var othersState = Interlocked.Exchange(ref bufState, (int)EBufStates.DEINIT);
            if (othersState == (int)EBufStates.DEINIT)
                evFreeBuffers.WaitOne(120000);
            else
            {
                if (othersState == (int)EBufStates.INIT_IN_PROGRESS)
                    evInitBuffers.WaitOne(10000);
                try
                {
                    if (othersState == (int)EBufStates.NOT_INIT)
                        return;

                    evFreeBuffers.Reset();

                    if (copyBuffer != null)
                    {
                        free(copyBuffer);
                        copyBuffer = null;
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref bufState, (int)EBufStates.NOT_INIT);
                    evFreeBuffers?.Set();
                }
            }
        }

        /// <summary>
        /// Grabs for at least 2 seconds, freezes, and divides the driver's acquired-frame count by
        /// the elapsed timer units. For example, 60 frames over 20,000,000 units gives 30. A driver
        /// failure returns the negative error code as the result, so only the sign separates errors
        /// from rates.
        /// </summary>
        private double DetermineFramerate()
        {
            int err;
            var st = new System.Diagnostics.Stopwatch();
            double frameRate = 0;

            var ts0 = (ulong)CHiResTimer.GetCurrentTimestamp();
            st.Start();
            err = Driver.IGrab2.G2Grab(img);
            if (err < 0)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Grabber could not be started while determining framerate (error: {0}).", Error.CVC_ERROR_FROM_HRES(err));
                return err;
            }
            // grab at least 2 seconds
            if (st.Elapsed.TotalMilliseconds <= 2000)
            {
                do
                {
                    Driver.IGrab2.G2Wait(img);
                } while (st.Elapsed.TotalMilliseconds <= 2000);
            }

            err = Driver.IGrab2.G2Freeze(img, bWait: true);
            if (err < 0)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Grabber could not be stopped while determining framerate (error code: {0}).", Error.CVC_ERROR_FROM_HRES(err));
                return err;
            }
            var ts1 = (ulong)CHiResTimer.GetCurrentTimestamp();
            st.Stop();

            double grabDev = 0;
            err = Driver.IGrab2.G2GetGrabStatus(img, Driver.IGrab2.TGrabInfoCMD.CIC_ACQUIRED, out grabDev);
            if (err < 0)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Determining framerate failed (error code: {0}).", Error.CVC_ERROR_FROM_HRES(err));
                return err;
            }

            var pDelta = ts1 - ts0;
            if (pDelta != 0)
            {
                frameRate = grabDev / (pDelta / 10000000.0);
                if (frameRate < 0)
                    frameRate = 0;
            }
            return frameRate;
        }

        /// <summary>
        /// An empty Dataformat means there is nothing to apply, so it succeeds. Otherwise it needs
        /// a GenICam node map from the device and passes the Dataformat string to NMLoadSet.
        /// Failures on single nodes go to OnApplyPropsError, while an overall failure sets HasError
        /// and validationError.
        /// </summary>
        private bool ApplyProperties()
        {
            int ret;
            HasError = false;
            var df = runningConfig.Dataformat;

            if (string.IsNullOrEmpty(df))
                return true;

            if (!Driver.INodeMapHandle.CanNodeMapHandle(img))
            {
                HasError = true;
                validationError = string.Format("Device {0} does not support the node map handler interface", camMACStr);
                return false;
            }
            SharedNodeMap nodeMap = null;
            ret = Driver.INodeMapHandle.NMHGetNodeMap(img, ref nodeMap);
            if (ret < 0)
            {
                HasError = true;
                validationError = string.Format("Failed to acquire the node map from device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));
                return false;
            }
            if (!GenApi.IsNodeMap(nodeMap))
            {
                HasError = true;
                validationError = string.Format("Node map from device {0} is not a GenICam node map", camMACStr);
                return false;
            }

            GenApi.TFNodeProc cb = OnApplyPropsError;
            callbackApplyProps = cb;

            ret = GenApi.NMLoadSet(nodeMap, df, cb, IntPtr.Zero);
            if (ret < 0)
            {
                HasError = true;
                validationError = string.Format("An error occurred while applying the property values for device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));
                callbackApplyProps = null;
                return false;
            }

            callbackApplyProps = null;
            return true;
        }

        /// <summary>
        /// First resets the image rectangle and adopts the image the driver returns; a failure
        /// there sets HasError but does not stop the checks. It then maps PixelFormat onto
        /// runningConfig and reads the width and height. Unlisted formats leave MonoBits and
        /// BandSize at 0 and Bayer at NoBayer.
        /// </summary>
        private bool CheckProperties()
        {
            string pixelFmt = null;
            HasError = false;
            int ret;
            {
                int offsetX = 0, offsetY = 0;
                SharedImg newImg = null;
                ret = Driver.IImageRect.IRImageSize(img, Driver.IImageRect.TImageRectCMD.IR_RESET, ref offsetX, ref offsetY, ref newImg);
                if (ret < 0)
                {
                    HasError = true;
                    validationError = string.Format("Could not reset the image for device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));
                }
                else
                    img = newImg;
            }
            
            pixelFmt = string.Empty;
            ret = GetGenICamPropertyAsString("PixelFormat", ref pixelFmt);
            if (ret < 0)
            {
                HasError = true;
                validationError = string.Format("Could not read pixel format from device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));
                return false;
            }
            else
            {
                runningConfig.MonoBits = 0;
                runningConfig.BandSize = 0;
                runningConfig.EncConfig.BayerCtrlFlag = Encoders.BayerGrid.NoBayer;

                if (pixelFmt == "Mono8" || pixelFmt == "Mono8s" ||
                    pixelFmt == "Mono10" || pixelFmt == "Mono10Packed" ||
                    pixelFmt == "Mono12" || pixelFmt == "Mono12Packed" ||
                    pixelFmt == "Mono14" || pixelFmt == "Mono16")
                {
                    // Takes the first run of digits as the bit depth. Mono12Packed gives 12 and
                    // Mono8s gives 8.
                    var vstr = System.Text.RegularExpressions.Regex.Match(pixelFmt, @"\d+").Value;
                    runningConfig.MonoBits = int.Parse(vstr);
                }
                else if (pixelFmt == "BayerGR8" || pixelFmt == "BayerGR10" || pixelFmt == "BayerGR12" ||
                            pixelFmt == "BayerGR10Packed" || pixelFmt == "BayerGR12Packed" || pixelFmt == "BayerGR16")
                {
                    // The same digit extraction gives the Bayer band size. BayerGR10Packed gives
                    // 10 with the GR grid.
                    var vstr = System.Text.RegularExpressions.Regex.Match(pixelFmt, @"\d+").Value;
                    runningConfig.BandSize = int.Parse(vstr);
                    runningConfig.EncConfig.BayerCtrlFlag = Encoders.BayerGrid.GR;
                }
                else if (pixelFmt == "BayerRG8" || pixelFmt == "BayerRG10" || pixelFmt == "BayerRG12" ||
                            pixelFmt == "BayerRG10Packed" || pixelFmt == "BayerRG12Packed" || pixelFmt == "BayerRG16")
                {
                    var vstr = System.Text.RegularExpressions.Regex.Match(pixelFmt, @"\d+").Value;
                    runningConfig.BandSize = int.Parse(vstr);
                    runningConfig.EncConfig.BayerCtrlFlag = Encoders.BayerGrid.RG;
                }
                else if (pixelFmt == "BayerGB8" || pixelFmt == "BayerGB10" || pixelFmt == "BayerGB12" ||
                            pixelFmt == "BayerGB10Packed" || pixelFmt == "BayerGB12Packed" || pixelFmt == "BayerGB16")
                {
                    var vstr = System.Text.RegularExpressions.Regex.Match(pixelFmt, @"\d+").Value;
                    runningConfig.BandSize = int.Parse(vstr);
                    runningConfig.EncConfig.BayerCtrlFlag = Encoders.BayerGrid.GB;
                }
                else if (pixelFmt == "BayerBG8" || pixelFmt == "BayerBG10" || pixelFmt == "BayerBG12" ||
                            pixelFmt == "BayerBG10Packed" || pixelFmt == "BayerBG12Packed" || pixelFmt == "BayerBG16")
                {
                    var vstr = System.Text.RegularExpressions.Regex.Match(pixelFmt, @"\d+").Value;
                    runningConfig.BandSize = int.Parse(vstr);
                    runningConfig.EncConfig.BayerCtrlFlag = Encoders.BayerGrid.BG;
                }
            }

            long w = 0, h = 0;
            ret = GetGenICamPropertyAsInt("Width", ref w);
            if (ret < 0)
            {
                HasError = true;
                validationError = string.Format("Could not read width from device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));
                return false;
            }
            ret = GetGenICamPropertyAsInt("Height", ref h);
            if (ret < 0)
            {
                HasError = true;
                validationError = string.Format("Could not read height from device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));
                return false;
            }
            
            // The camera reports width and height as longs, and they are narrowed to int here.
            runningConfig.Width = (int)w;
            runningConfig.Height = (int)h;

            return true;
        }

        /// <summary>
        /// Logs the failing node's symbolic name and error code. For access-denied errors it also
        /// reads and logs the node's access mode. Every path returns true, so loading continues
        /// past the failed node.
        /// </summary>
        private bool OnApplyPropsError(IntPtr node, int res, IntPtr pPrivate)
        {
            string propName = null;
            propName = string.Empty;
            var ret = GenApi.NInfoAsString(node.ToInt64(), GenApi.TNodeInfo.NI_NAME_SYMBOLIC, ref propName);
            if (ret < 0)
                qualeliaLogger.LogFormat(Level.Exception, "Failed node name request for device {0} (error code: {1})", camMACStr, Error.CVC_ERROR_FROM_HRES(ret));

            qualeliaLogger.LogFormat(Level.Warning, "Applying value for property <<{0}>> on device {1} failed (error code: {2})",
                string.IsNullOrWhiteSpace(propName) ? string.Empty : propName, camMACStr, Error.CVC_ERROR_FROM_HRES(res));

            if (Error.CVC_ERROR_FROM_HRES(res) == ErrorAccessDenied)
            {
                long accessMode = 0;
                ret = GenApi.NInfoAsInteger(node.ToInt64(), GenApi.TNodeInfo.NI_ACCESS_MODE, ref accessMode);
                if (ret < 0)
                    return true; //continue

                var msg = new StringBuilder(string.Format("Access mode for property <<{0}>> on device {1}: ", 
                    string.IsNullOrWhiteSpace(propName) ? string.Empty : propName, camMACStr));
                switch ((GenApi.TNodeAccessMode)accessMode)
                {
                    case GenApi.TNodeAccessMode.NAM_NI:
                        msg.Append("node not implemented");
                        break;

                    case GenApi.TNodeAccessMode.NAM_NA:
                        msg.Append("not available");
                        break;

                    case GenApi.TNodeAccessMode.NAM_RO:
                        msg.Append("read-only");
                        break;

                    case GenApi.TNodeAccessMode.NAM_WO:
                        msg.Append("write-only");
                        break;

                    case GenApi.TNodeAccessMode.NAM_RW:
                        msg.Append("readable and writeable");
                        break;
                }
                qualeliaLogger.Log(Level.Warning, msg.ToString());
            }
            return true;
        }
        #endregion

        #region Acquisition thread
        /// <summary>
        /// Runs on the thread created by Start. G2Wait blocks for each frame, which is timestamped
        /// after the wait and passed to the encoder from either copyBuffer or the camera's own
        /// memory. A failed wait skips to the next check of bStop. Frames are counted before
        /// copying, so frames dropped by a failed copy still count as processed.
        /// </summary>
        private void RunAcquisition()
        {
            string flushResult = null;

            qualeliaLogger.LogFormat(Level.Info, "Entering acquisition thread for {0}", camMACStr);
            ResetGigEStats();

            Exception qualeliaErr = null;
            try
            {
                int err = Driver.IGrab2.G2Grab(img);
                if (err < 0)
                    throw new Exception(string.Format("Could not start image acquisition (error code {0})", Error.CVC_ERROR_FROM_HRES(err)));

                while (!bStop)
                {
                    if (Driver.IGrab2.G2Wait(img) < 0)
                        continue;

                    var ts = (ulong)CHiResTimer.GetCurrentTimestamp();
                    processedFrames++;

                    if (bCopyRequired && !CopyIMGToBuffer())
                        continue;

                    var res = false;
                    if (bCopyRequired)
                        res = encoder.EncodeFrame(copyBuffer, ts, null);
                    else
                    {
                        var intPtr = IntPtr.Zero;
                        long pitchY = -1, pitchX = -1;

                        // Fetches the plane pointer on every frame because the driver may deliver
                        // each frame at a different address.
                        Utilities.GetLinearAccess(img, 0, ref intPtr, ref pitchX, ref pitchY);
                        res = encoder.EncodeFrame(intPtr.ToPointer(), ts, null);
                    }

                    // A frame the encoder refuses is counted rather than retried.
                    if (!res)
                        EncRejectedFrames++;
                }
            }
            catch (Exception ex)
            {
                qualeliaErr = ex;
                qualeliaLogger.LogFormat(Level.Exception, "Exception occurred: {0}", qualeliaErr.Message);
            }
            finally
            {
                // Freezes the grab only when the driver reports it active. This also runs after a
                // failed start, where the status query decides.
                if (Driver.IGrab2.G2GetGrabStatus(img, Driver.IGrab2.TGrabInfoCMD.CIC_ACTIVE, out var active) >= 0 && active != 0)
                    Driver.IGrab2.G2Freeze(img, bWait: true);

                try
                {
                    if (encoder != null)
                    {
                        flushResult = string.Empty;
                        encoder.FlushBuffers(ref flushResult);
                    }

                }
                catch (Exception)
                {
                }
                // Cleared only after freezing and flushing, so a Start that follows a Stop never
                // overlaps this cleanup.
                bRunning = false;
                statusChanged?.Invoke((int)ECamStates.CAM_NOT_ACQUIRING);
                qualeliaLogger.LogFormat(Level.Info, "Exiting acquisition thread for {0}", camMACStr);
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// The four helpers look up a node on img by name and get or set it. A negative lookup code
        /// is returned unchanged, leaving value untouched.
        /// </summary>
        private int GetGenICamPropertyAsInt(string name, ref long value)
        {
            int ret;
            SharedNode node = null;
            ret = GetGenICamNode(img, name, ref node);
            if (ret < 0)
                return ret;

            ret = GenApi.NGetAsInteger(node, ref value);
            return ret;
        }

        private int GetGenICamPropertyAsString(string name, ref string value)
        {
            int ret;
            SharedNode node = null;
            ret = GetGenICamNode(img, name, ref node);
            if (ret < 0)
                return ret;

            ret = GenApi.NGetAsString(node, ref value);
            return ret;
        }

        private int SetGenICamPropertyAsInt(string name, long value)
        {
            int ret;
            SharedNode node = null;
            ret = GetGenICamNode(img, name, ref node);
            if (ret < 0)
                return ret;

            ret = GenApi.NSetAsInteger(node, value);
            return ret;
        }

        private int SetGenICamPropertyAsString(string name, string value)
        {
            int ret;
            SharedNode node = null;
            ret = GetGenICamNode(img, name, ref node);
            if (ret < 0)
                return ret;

            ret = GenApi.NSetAsString(node, value);
            return ret;
        }
        #endregion

        #region Events

        /// <summary>
        /// Each event is registered only if NOGetStatus with CVN_INFO_INTERNAL succeeds and gives a
        /// non-negative value. The reconnect event is tried only after the disconnect event
        /// registered. Every failure is logged and never thrown.
        /// </summary>
        private void RegisterEvents()
        {
            int err;
            if (img != null && Driver.INotify.CanNotify(img))
            {
                callbackDisconnected = OnDisconnected;
                callbackReconnect = OnReconnect;

                long valCon = 0;
                if ((err = Driver.INotify.NOGetStatus(img, Driver.INotify.CVNotifyEventID.CVN_EVT_DISCONNECTED, Driver.INotify.CVNotifyInfoCmd.CVN_INFO_INTERNAL, ref valCon)) >= 0 && valCon >= 0)
                {
                    if ((err = Driver.INotify.NORegister(img, Driver.INotify.CVNotifyEventID.CVN_EVT_DISCONNECTED, callbackDisconnected, IntPtr.Zero, ref disconnectCookie)) < 0)
                        qualeliaLogger.LogFormat(Level.Exception, "Failed to register event {0} for device {1} (error: {2}).", Driver.INotify.CVNotifyEventID.CVN_EVT_DISCONNECTED, camMACStr, Error.CVC_ERROR_FROM_HRES(err));
                    else
                    {
                        int err2;
                        if ((err2 = Driver.INotify.NOGetStatus(img, Driver.INotify.CVNotifyEventID.CVN_EVT_RECONNECTED, Driver.INotify.CVNotifyInfoCmd.CVN_INFO_INTERNAL, ref valCon)) >= 0 && valCon >= 0)
                        {
                            if ((err = Driver.INotify.NORegister(img, Driver.INotify.CVNotifyEventID.CVN_EVT_RECONNECTED, callbackReconnect, IntPtr.Zero, ref reconnectCookie)) < 0)
                                qualeliaLogger.LogFormat(Level.Exception, "Failed to register event {0} for device {1} (error: {2}).", Driver.INotify.CVNotifyEventID.CVN_EVT_RECONNECTED, camMACStr, Error.CVC_ERROR_FROM_HRES(err));
                        }
                        else
                            qualeliaLogger.LogFormat(Level.Exception, "Could not acquire information about event source {0} for device {1} (error: {2}).", Driver.INotify.CVNotifyEventID.CVN_EVT_RECONNECTED, camMACStr, Error.CVC_ERROR_FROM_HRES(err2));
                    }
                }
                else
                    qualeliaLogger.LogFormat(Level.Exception, "Could not acquire information about event source {0} for device {1} (error: {2}).", Driver.INotify.CVNotifyEventID.CVN_EVT_DISCONNECTED, camMACStr, Error.CVC_ERROR_FROM_HRES(err));
            }
            else if (img != null)
                qualeliaLogger.LogFormat(Level.Info, "Device {0} does not support the notifier interface.", camMACStr);
        }

        /// <summary>
        /// Repeats the status checks from registration and unregisters only cookies that were
        /// actually issued.
        /// </summary>
        private void UnregisterEvents()
        {
            long valCon = 0;
            if (img != null && Driver.INotify.CanNotify(img))
            {
                if (Driver.INotify.NOGetStatus(img, Driver.INotify.CVNotifyEventID.CVN_EVT_DISCONNECTED, Driver.INotify.CVNotifyInfoCmd.CVN_INFO_INTERNAL, ref valCon) >= 0 && valCon >= 0)
                {
                    if (disconnectCookie != IntPtr.Zero)
                        Driver.INotify.NOUnregister(img, disconnectCookie);
                }
                if (Driver.INotify.NOGetStatus(img, Driver.INotify.CVNotifyEventID.CVN_EVT_RECONNECTED, Driver.INotify.CVNotifyInfoCmd.CVN_INFO_INTERNAL, ref valCon) >= 0 && valCon >= 0)
                {
                    if (reconnectCookie != IntPtr.Zero)
                        Driver.INotify.NOUnregister(img, reconnectCookie);
                }
            }
        }

        private void OnDisconnected(Driver.INotify.CVNotifyEventID eventID, IntPtr pBuffer, int bufferSize, Driver.INotify.CVNotifyDataType bufferType, IntPtr pPrivate)
        {
            bool run;
            string resFlush = null;
            // Captured before Stop, because the acquisition thread's finally block clears
            // bRunning.
            run = bRunning;
            bConnected = false;
            bReconnect = false;
            Stop();
            if (encoder != null)
            {
                try
                {
                    resFlush = string.Empty;
                    encoder.FlushBuffers(ref resFlush);
                }
                catch (Exception) { }
            }
            // Set after Stop, which clears bReconnect. OnReconnect restarts acquisition only if it
            // was running at the moment of disconnection.
            bReconnect = run;
            qualeliaLogger.Log(Level.Exception, string.Format("Device {0} disconnected.", camMACStr));
        }

        /// <summary>
        /// Marks the device available again and restarts acquisition through Start if it had been
        /// running. Start's result and message are ignored.
        /// </summary>
        private void OnReconnect(Driver.INotify.CVNotifyEventID eventID, IntPtr pBuffer, int bufferSize, Driver.INotify.CVNotifyDataType bufferType, IntPtr pPrivate)
        {
            string valueX = null;
            bConnected = true;
            if (bReconnect)
            {
                valueX = string.Empty;
                Start(ref valueX);
            }
            qualeliaLogger.LogFormat(Level.Info, "Device {0} reconnected.", camMACStr);
        }
        #endregion
    }
}
