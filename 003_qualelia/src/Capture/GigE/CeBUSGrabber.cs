/*
 * Grabs frames from a GigE Vision camera through the PvDotNet SDK and passes each image to the
 * inherited encoder. When bIsSlave is false the grabber controls the camera; when it is true it
 * joins a multicast stream as a receiver. InternalValidate reads the device's pixel format and
 * size and may apply a configuration file; on initialization it also opens a stream, a pipeline
 * and a set of image buffers, which FreeBuffers tears down again. Start runs RunAcquisition on its
 * own thread, which pulls buffers until Stop sets bStop, aborts the queued buffers and joins the
 * thread. iStatus and bufState are small integer state machines changed with Interlocked calls to
 * coordinate starting, stopping, allocating and freeing across threads, and per-code failure
 * counts are shared with a log timer under statsLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading;
using qualelia.Capture;
using qualelia.Capture.Encoders;

using qualelia.Logging;
using qualelia.Utility;
using PvDotNet;
using static GlobalFunctions;

namespace qualelia.Capture.GigE
{
    public partial class CeBUSGrabber : CGigEGrabber
    {
        /// <summary>
        /// In minutes. This is the longest gap OnLogTimerTick reaches between statistics log
        /// entries, after the 1 and 5 minute steps.
        /// </summary>
        private double maxStatsLogInterval = 30;

        /// <summary>
        /// When true the stream is opened as a multicast receiver, and RunAcquisition skips
        /// StreamEnable, AcquisitionStart, AcquisitionStop and StreamDisable on the device.
        /// </summary>
        private bool bIsSlave;
        private PvDeviceGEV device;
        private PvStreamGEV stream;
        private PvPipeline pipeline;
        private Action<int> statusChanged;
        private Action onDisconnected;
        /// <summary>
        /// Signalled when FreeBuffers finishes; a second FreeBuffers that finds one already running
        /// waits on it.
        /// </summary>
        private ManualResetEvent evFreeBuffers;
        /// <summary>
        /// Reset at the start of AllocBuffers and set in its finally, so FreeBuffers can wait out
        /// an allocation in progress.
        /// </summary>
        private ManualResetEvent evInitBuffers;
        /// <summary>
        /// Buffer lifecycle state: 0 none, 1 allocating, 2 allocated (also left after a failed
        /// allocation), 3 freeing.
        /// </summary>
        private int bufState = 0;
        private PvBuffer[] buffers;
        /// <summary>
        /// Target image for the converter when the device format needs conversion; allocated in
        /// AllocBuffers with the device's width and height.
        /// </summary>
        private PvBuffer convertBuffer;
        private PvBufferConverter converter;
        /// <summary>
        /// default(PvPixelType) means frames go to the encoder straight from the pipeline buffer;
        /// any other value is the format CheckProperties chose to convert into.
        /// </summary>
        private PvPixelType conversionType;
        /// <summary>
        /// Holds a Status value as an int so Start and Stop can swap it with
        /// Interlocked.CompareExchange.
        /// </summary>
        private int iStatus = (int)Status.Stopped;
        /// <summary>
        /// Polled by RunAcquisition between startup steps and on each loop pass; Stop sets it
        /// before aborting the queued buffers.
        /// </summary>
        private bool bStop;
        private Thread acqThread;
        /// <summary>
        /// Frames per second read by QueryFrameRate. It sizes the buffer ring and feeds the
        /// missed-frame estimate, and is 0 when unknown.
        /// </summary>
        private double frameRate;
        private uint processedFrames;
        private uint corruptFrames;
        private Object statsLock = new Object();
        /// <summary>
        /// Maps a failed RetrieveNextBuffer result code to how often it occurred; replaced by
        /// ResetGigEStats and accessed under statsLock.
        /// </summary>
        private Dictionary<int, uint> bufferFailures;
        /// <summary>
        /// Maps a non-OK operational result code of a retrieved buffer to its count; locked the
        /// same way as bufferFailures.
        /// </summary>
        private Dictionary<int, uint> operationalResults;
        /// <summary>
        /// Current log timer period in minutes, stepped from 1 to 5 and then to
        /// maxStatsLogInterval.
        /// </summary>
        private double logInterval;

        private Timer logTimer;
        /// <summary>
        /// Backs Available; OnLinkDisconnected clears it.
        /// </summary>
        private bool bConnected;

        /// <summary>
        /// An explicit dispose runs the private cleanup and then the base dispose in a finally, so
        /// the base dispose still runs if cleanup throws. The finalizer path skips the private
        /// cleanup and calls only the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        override protected void Dispose( [MarshalAs(UnmanagedType.U1)] bool bDisposing )
        {
            if (bDisposing)
            {
                try
                {
                    Dispose();
                }
                finally
                {
                    base.Dispose(bDisposing);
                }
            }
            else
            {
                base.Dispose(bDisposing);
            }
        }

        private void Dispose()
        {
            // Stop(false) returns false while a start or another stop is in progress, so this loop
            // spins until the acquisition thread has been joined and iStatus is Stopped.
            while (!Stop(false))
            {
                // Wait until acquisition thread has finished
            }

            // Buffers are freed before the events are disposed, because FreeBuffers waits on and
            // signals evInitBuffers and evFreeBuffers.
            FreeBuffers();

            if (device != null)
            {
                // Unhooked before disconnecting, so OnLinkDisconnected is no longer wired to this
                // grabber while it tears down.
                device.OnLinkDisconnected -= this.OnLinkDisconnected;
                if (device.IsConnected)
                {
                    device.Disconnect();
                }
                if (device != null)
                {
                    device.Dispose();
                }
                device = null;
            }

            if (evFreeBuffers != null)
            {
                evFreeBuffers.Dispose();
                evFreeBuffers = null;
            }

            if (evInitBuffers != null)
            {
                evInitBuffers.Dispose();
                evInitBuffers = null;
            }

            if (converter != null)
            {
                converter.Dispose();
                converter = null;
            }
        }

        /// <summary>
        /// Tries the float features AcquisitionFrameRate and then AcquisitionFrameRateAbs, stopping
        /// at the first one that reads without throwing even if it yields zero. If the result is
        /// still not positive, it falls back to the integer FrameRate. Returns true only for a
        /// positive rate; frameRate holds the last value read, or 0. Example: a camera exposing
        /// only FrameRate = 25 fails both float reads, then yields 25 and true.
        /// </summary>
        private static bool QueryFrameRate(PvGenParameterArray device, ref double frameRate)
        {
            frameRate = 0;
            string[] frNames = new string[] { "AcquisitionFrameRate", "AcquisitionFrameRateAbs" };
            string[] countNames = new string[] { "FrameRate" };

            try
            {
                foreach (string str in frNames)
                {
                    try
                    {
                        frameRate = device.GetFloatValue(str);
                        break;
                    }
                    catch (Exception) { }
                }
                if (frameRate <= 0)
                {
                    foreach (string str in countNames)
                    {
                        try
                        {
                            frameRate = device.GetIntegerValue(str);
                            break;
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return (frameRate > 0) ? true : false;
        }

        /// <summary>
        /// True while the link is up as tracked by bConnected; InternalValidate refuses to go on
        /// when this is false.
        /// </summary>
        public override bool Available
        {
            get
            {
                return bConnected;
            }
        }

        /// <summary>
        /// Raised with (int)Status.StartedChanged from Start on the caller's thread, and with
        /// (int)Status.StoppedChanged from the acquisition thread as it exits.
        /// </summary>
        public virtual event Action<int> StatusChanged
        {
            add { statusChanged += value; }
            remove { statusChanged -= value; }
        }

        /// <summary>
        /// Raised from OnLinkDisconnected after acquisition has stopped and the encoder has been
        /// flushed.
        /// </summary>
        public virtual event Action Disconnected
        {
            add { onDisconnected += value; }
            remove { onDisconnected -= value; }
        }


        /// <summary>
        /// Brings the device and buffers in line with camConfig and reports failure through
        /// HasError and validationError. The first CheckProperties call reads format and size. If
        /// the config content differs from runningConfig, the buffers are dropped, the new
        /// Dataformat file is applied and the format is read again, since applying it can change
        /// pixel format and size. With bInitialize the stream, pipeline and buffers are rebuilt.
        /// </summary>
        private bool InternalValidate(CaptureCAM.CGigECamSourceConfig camConfig, bool bInitialize)
        {
            HasError = false;
            if (!Available)
            {
                HasError = true;
                validationError = string.Format(CaptureCAM.Utility.Localizer.GetString("GigE_Error_CameraNotConnected"), camMACStr);
                return (false);
            }

            captureCamName = camConfig.CameraName;

            PvPixelType fmtDevice = default(PvPixelType);
            if (!CheckProperties(camConfig.EncConfig.EncType, ref fmtDevice))
            {
                return (false);
            }

            bool bChanged = runningConfig.SettingsContentChanged(camConfig);

            if (bChanged || bInitialize)
            {
                // Freed before properties change or reallocation; if settings changed but
                // bInitialize is false, buffers stay freed until a later initializing call.
                FreeBuffers();
                if (bChanged)
                {
                    runningConfig.Dataformat = camConfig.Dataformat;
                    runningConfig.UpdateDigitizerConfiguration();
                    if (!ApplyProperties())
                    {
                        return (false);
                    }

                    if (!CheckProperties(camConfig.EncConfig.EncType, ref fmtDevice))
                    {
                        return (false);
                    }
                }

                if (bInitialize)
                {
                    // AllocBuffers needs bufState 0, which the FreeBuffers call above restores.
                    if (!AllocBuffers())
                    {
                        return (false);
                    }

                    // conversionType was just set by the latest CheckProperties call; the default
                    // value means there is no conversion to log.
                    PvPixelType fmtOut = conversionType;
                    if (fmtOut != default(PvPixelType))
                    {
                        qualeliaLogger.LogFormat(Level.Info, "Conversion: {0} => {1}", fmtDevice.ToString(), fmtOut.ToString());
                    }
                }
            }

            // Hands the size read from the device back to the caller's config.
            camConfig.Height = runningConfig.Height;
            camConfig.Width = runningConfig.Width;
            if ((HasError))
            {
                return (false);
            }

            if (bInitialize)
            {
                CaptureCAM.CGigECamSourceConfig camSourceConf = runningConfig;
                // Bytes per frame: one per pixel when BandSize is 0 or 1, two otherwise. Example:
                // 1280x1024 Mono12 leaves BandSize at 0 and gives 1,310,720; BayerRG8 sets
                // BandSize to 8 and gives 2,621,440.
                inputImageSize = camSourceConf.Width * camSourceConf.Height * ((camSourceConf.BandSize <= 1) ? 1 : 2);
            }

            validationError = string.Empty;

            return (true);
        }

        public override bool Start(ref string errorMsg)
        {
            errorMsg = string.Empty;
            // Only a Stopped grabber moves to Starting; the value seen before the swap decides
            // what happens next.
            int oldState = Interlocked.CompareExchange(ref iStatus, (int)Status.Starting, (int)Status.Stopped);
            switch (oldState)
            {
                // Already starting or running counts as success, and no second thread is created.
                case (int)Status.Starting:
                case (int)Status.Running:
                    return (true);

                // A stop in progress must finish before a new start can begin.
                case (int)Status.Stopping:
                    return (false);
            }

            // Cleared before the thread starts, so RunAcquisition does not leave at once on the
            // flag set by the last Stop.
            bStop = false;
            acqThread = new Thread(new ThreadStart(this.RunAcquisition));
            acqThread.Priority = ThreadPriority.Normal;
            acqThread.ApartmentState = ApartmentState.MTA;
            acqThread.Name = "Acquisition thread for " + camMACStr;
            acqThread.Start();
            // Copied to a local so the null check and the call use the same delegate even if a
            // handler is removed in between.
            Action<int> handler = statusChanged;
            if (handler != null)
            {
                handler((int)Status.StartedChanged);
            }
            // Running is set only after the handler returns; a Stop during that window sees
            // Starting and returns false.
            iStatus = (int)Status.Running;

            return (true);
        }

        /// <summary>
        /// Returns true once a stop has completed, or, with bAsync, when a stop is already under
        /// way or done. Returns false while a start is in progress, or, without bAsync, while
        /// another stop is running. The thread join below happens whatever bAsync is.
        /// </summary>
        public bool Stop([MarshalAs(UnmanagedType.U1)] bool bAsync)
        {
            // Only Running moves to Stopping; Starting, Stopping and Stopped keep their value.
            int oldState = Interlocked.CompareExchange(ref iStatus, (int)Status.Stopping, (int)Status.Running);
            switch (oldState)
            {
                case (int)Status.Stopping:
                case (int)Status.Stopped:
                    return (bAsync ? true : oldState == (int)Status.Stopped);
            }

            // The swap did not happen and the state is Starting, so Start still owns the thread
            // launch.
            if (iStatus == (int)Status.Starting)
            {
                return (false);
            }

            // Set before the abort so RunAcquisition, on its next loop check, leaves the loop
            // instead of retrieving again.
            bStop = true;
            try
            {
                // Read once into a local so the null check and the abort call use the same
                // instance.
                PvStreamGEV str = stream;
                if (str != null)
                {
                    str.AbortQueuedBuffers();
                }
            }
            catch (Exception)
            {
            }

            // Blocks until the acquisition thread's finally has stopped the device and pipeline,
            // flushed the encoder and raised StoppedChanged.
            if (acqThread != null && acqThread.IsAlive)
            {
                acqThread.Join();
            }
            acqThread = null;
            iStatus = (int)Status.Stopped;
            return (true);
        }

        public override void Stop()
        {
            // Passes bAsync true and discards the result; it still joins a running acquisition
            // thread.
            Stop(true);
        }

        /// <summary>
        /// Adds this grabber's counters to the base statistics and reads live values from the
        /// stream. Each stream read is guarded, so a failing feature leaves that field as the base
        /// call set it.
        /// </summary>
        public override GigEStats GetGigEStats()
        {
            GigEStats stats = base.GetGigEStats();
            stats.IsSlave = bIsSlave;
            stats.ProcessedFrames = processedFrames;
            stats.CorruptFrames = corruptFrames;

            if (stream != null)
            {
                try
                {
                    // Convert.ToUInt32 rounds to the nearest whole number, so 29.6 frames per
                    // second reports 30.
                    stats.GrabFrameRate = Convert.ToUInt32(stream.Parameters.GetFloatValue("AcquisitionRateAverage"));
                }
                catch (Exception) { }

                try
                {
                    // Expected frames are frameRate times this value divided by 1000, minus the
                    // frames seen. Example: frameRate 25 and 4000 give 100 expected; 90 processed
                    // plus 3 corrupt report 7 missed, with a floor of 0.
                    long imageSizeBytes = stream.Parameters.GetIntegerValue("SamplingTime");
                    double buffer_count = frameRate * (imageSizeBytes / 1000.0);
                    stats.MissedFrames = (uint)Math.Max(0, Convert.ToInt64(buffer_count) - Convert.ToInt64(corruptFrames + processedFrames));
                }
                catch (Exception) { }
            }

            return (stats);
        }

        /// <summary>
        /// Zeroes the counters, executes the stream's Reset command when the stream is open, and
        /// swaps in empty failure maps under statsLock. RunAcquisition calls it before its loop,
        /// which creates the maps that the loop updates.
        /// </summary>
        public override void ResetGigEStats()
        {
            CLock lk = null;

            base.ResetGigEStats();
            processedFrames = 0;
            corruptFrames = 0;

            PvStreamGEV str = stream;
            if (str != null && str.IsOpen)
            {
                try
                {
                    // Failures are ignored, so a stream without a usable Reset command still gets
                    // its local counters cleared.
                    stream.Parameters.GetCommand("Reset").Execute();
                }
                catch (Exception) { }
            }
            // The maps are replaced under statsLock, so the acquisition thread and log timer,
            // which take the same lock, do not see them mid-change.
            using (lk = new CLock(statsLock))
            {
                operationalResults = new Dictionary<int, uint>();
                bufferFailures = new Dictionary<int, uint>();
                lk.Unlock();
            }
        }


        /// <summary>
        /// Opens the stream, builds the pipeline, and allocates the image ring plus an optional
        /// conversion buffer, reporting errors through validationError and HasError. bufState must
        /// be 0 on entry and is 1 while this runs. The finally moves it to 2 and sets evInitBuffers
        /// whether or not allocation succeeded, so a waiting FreeBuffers resumes. On an exception,
        /// everything opened so far is disposed and the fields are nulled.
        /// </summary>
        private bool AllocBuffers()
        {
            PvStream str = null;
            PvStreamGEV stGev = null;
            string hostIP = null;
            IPAddress multiIP = null;
            Exception ex = null;
            PvGenBoolean boolMissingPackets = null;
            IPAddress ipAddr = null;
            PvBuffer buf = null;
            PvBuffer buffer = null;

            // Reset before the state check, so a FreeBuffers that sees state 1 blocks until the
            // finally sets the event again.
            evInitBuffers.Reset();
            try
            {
                if ((Interlocked.CompareExchange(ref bufState, 1, 0) != 0))
                {
                    validationError = CaptureCAM.Utility.Localizer.GetString("GigE_Error_BuffersAlreadyInitialized");
                    return (false);
                }

                HasError = false;

                // Multicast receiver path: the destination address and port come from
                // runningConfig, or, with dynamic settings, from the camera's GevSCDA and
                // GevSCPHostPort features.
                if (bIsSlave)
                {
                    bool bDynamicSettings = runningConfig.UseDynamicMulticastSettings;
                    multiIP = null;
                    try
                    {
                        hostIP = runningConfig.MulticastIPAddress;
                        if (bDynamicSettings)
                        {
                            // The feature's integer value is rendered as decimal text and passed
                            // to IPAddress.TryParse.
                            long host_ip = device.Parameters.GetIntegerValue("GevSCDA");
                            hostIP = host_ip.ToString();
                        }

                        if (!IPAddress.TryParse(hostIP, out multiIP))
                        {
                            throw new Exception("Parsing failed");
                        }
                    }
                    catch (Exception e)
                    {
                        ex = e;
                        validationError = CaptureCAM.Utility.Localizer.GetString("GigE_Error_MulticastAddress");
                        qualeliaLogger.Log(Level.Exception, validationError + ": " + GetExceptionMessage(ex));
                        HasError = true;
                        return (false);
                    }

                    int port = runningConfig.MulticastPort;
                    if (bDynamicSettings)
                    {
                        try
                        {
                            port = (int)device.Parameters.GetIntegerValue("GevSCPHostPort");
                        }
                        catch (Exception e)
                        {
                            ex = e;
                            validationError = CaptureCAM.Utility.Localizer.GetString("GigE_Error_MulticastPort");
                            qualeliaLogger.Log(Level.Exception, validationError + ": " + GetExceptionMessage(ex));
                            HasError = true;
                            return (false);
                        }
                    }

                    stGev = new PvStreamGEV();
                    str = stGev;
                    // Opened against the camera's IP, with the multicast address and port as the
                    // receive endpoint.
                    stGev.Open(camIPStr, multiIP.ToString(), (UInt16)port);
                    stream = stGev;

                    // Resend requests are switched off for the multicast stream, but only when the
                    // feature exists and its value can be read.
                    boolMissingPackets = stream.Parameters.GetBoolean("RequestMissingPackets");
                    if (boolMissingPackets != null)
                    {
                        bool bAv = true;
                        PvResult res = boolMissingPackets.TryGetValue(ref bAv);
                        if (res.IsOK)
                        {
                            boolMissingPackets.Value = false;
                        }
                    }

                    QueryFrameRate(device.Parameters, ref frameRate);
                }
                else
                {
                    // Controller path: the camera's current IP from GevCurrentIPAddress is
                    // preferred, with camIPStr as the fallback if reading or parsing fails.
                    ipAddr = null;
                    long currIP;
                    try
                    {
                        currIP = device.Parameters.GetIntegerValue("GevCurrentIPAddress");
                        if (!IPAddress.TryParse(currIP.ToString(), out ipAddr))
                        {
                            throw new Exception("Parsing failed");
                        }
                    }
                    catch (Exception e)
                    {
                        ex = e;
                        qualeliaLogger.LogFormat(Level.Warning, "Failed retrieving the current IP address; using {0} instead: {1}", camIPStr, GetExceptionMessage(ex));
                    }

                    string addr = (ipAddr != null) ? ipAddr.ToString() : camIPStr;
                    str = PvStream.CreateAndOpen(addr);
                    stGev = str as PvStreamGEV;
                    this.stream = stGev;
                    // A stream that is not GEV ends up in the catch, which closes and disposes it
                    // through str.
                    if (stGev == null)
                    {
                        throw new Exception("Opened stream does not support GEV");
                    }

                    QueryFrameRate(device.Parameters, ref frameRate);
                }

                // One second of frames, capped at the stream's queue maximum. Example: 29.97 fps
                // with a maximum of 64 gives 30 buffers; an unknown rate gives 64.
                uint bufCount = (frameRate > 0) ? Math.Min(stream.QueuedBufferMaximum, Convert.ToUInt32(frameRate)) : stream.QueuedBufferMaximum;  // one second buffering or maximum buffer count
                if (frameRate <= 0)
                {
                    qualeliaLogger.LogFormat(Level.Warning, "Failed retrieving the frame rate; buffer count set to {0}", bufCount);
                }

                pipeline = new PvPipeline(stream);
                // Width, height and format are read from the device now, so every buffer matches
                // its current image layout.
                uint width = Convert.ToUInt32(device.Parameters.GetIntegerValue("Width"));
                uint height = Convert.ToUInt32(device.Parameters.GetIntegerValue("Height"));
                PvPixelType pixeltype = (PvPixelType)device.Parameters.GetEnumValueAsInt("PixelFormat");

                buffers = new PvBuffer[bufCount];
                for (uint i = 0; i < bufCount; ++i)
                {
                    buffer = new PvBuffer();
                    buffer.Reset(PvPayloadType.Image);
                    buffer.Image.Alloc(width, height, pixeltype);
                    buffers[i] = buffer;
                }

                pipeline.BufferCount = bufCount;
                // A multicast receiver does not preset the buffer size from the device payload;
                // OnBufferTooSmall asks for reallocation when an incoming frame does not fit.
                if (bIsSlave)
                {
                    pipeline.OnBufferTooSmall += new OnBufferTooSmall(this.OnBufferTooSmall);
                }
                else
                {
                    pipeline.BufferSize = device.PayloadSize;
                }

                // Each buffer is queued on the stream; the returned result is not checked.
                foreach (PvBuffer buf2 in buffers)
                {
                    PvResult res = stream.QueueBuffer(buf2);
                }

                // Allocated only when CheckProperties picked a target format; it holds one
                // converted frame at a time for the encoder.
                if (conversionType != default(PvPixelType))
                {
                    buf = new PvBuffer();
                    convertBuffer = buf;
                    buf.Reset(PvPayloadType.Image);
                    convertBuffer.Image.Alloc(width, height, conversionType);
                }
            }
            catch (Exception e)
            {
                ex = e;
                // The field is cleared before Dispose so it never refers to a disposed pipeline.
                PvPipeline pp = pipeline;
                if (pp != null)
                {
                    pipeline = null;
                    pp.Dispose();
                }
                if (str != null)
                {
                    try
                    {
                        if (str.IsOpen)
                        {
                            str.Close();
                        }
                    }
                    catch (Exception) { }
                    stream = null;
                    str.Dispose();
                }

                // Each buffer is freed in its own try, so one failure does not stop the rest; a
                // null slot left by a throw during allocation also lands in that catch.
                if (buffers != null)
                {
                    foreach (PvBuffer buf2 in buffers)
                    {
                        try
                        {
                            buf2.Image.Free();
                            buf2.Free();
                        }
                        catch (Exception) { }
                    }
                    buffers = null;
                }

                if (convertBuffer != null)
                {
                    try
                    {
                        convertBuffer.Image.Free();
                        convertBuffer.Free();
                    }
                    catch (Exception) { }
                    convertBuffer = null;
                }

                validationError = string.Format(CaptureCAM.Utility.Localizer.GetString("GigE_Error_AllocBuffers"), GetExceptionMessage(ex));
                HasError = true;
                return (false);
            }
            finally
            {
                // Advances only from 1, so a FreeBuffers that has already switched the state to 3
                // is not overwritten.
                Interlocked.CompareExchange(ref bufState, 2, 1);
                evInitBuffers.Set();
            }

            return (true);
        }

        /// <summary>
        /// Tears down what AllocBuffers built, with the path chosen by swapping bufState to 3. Old
        /// state 3 means another free is running: this call waits up to two minutes for it and
        /// returns. Old state 1 means an allocation is in progress: it waits up to ten seconds for
        /// evInitBuffers and then frees. Old state 0 has nothing to free, and 2 frees at once.
        /// Every case except 3 ends in the finally, which resets the state to 0 and sets
        /// evFreeBuffers.
        /// </summary>
        private void FreeBuffers()
        {
            PvBuffer buffer = null;

            int oldState = Interlocked.Exchange(ref bufState, 3);
            switch (oldState)
            {
                case 3:
                    evFreeBuffers.WaitOne(120000);
                    // This return is outside the try, so the state stays 3 and the event is
                    // untouched; the free that is running finishes both.
                    return;

                case 1:
                    evInitBuffers.WaitOne(10000);
                    break;
            }

            try
            {
                // Inside the try, so the finally still resets the state and signals evFreeBuffers.
                if (oldState == 0)
                {
                    return;
                }
                evFreeBuffers.Reset();
                PvPipeline pipe = pipeline;
                if (pipe != null && stream != null)
                {
                    try
                    {
                        // Queued buffers are aborted and then retrieved once for each buffer
                        // QueuedBufferCount reports, before the pipeline is disposed; the results
                        // are ignored.
                        stream.AbortQueuedBuffers();
                        uint numQueued = stream.QueuedBufferCount;
                        for (uint i = 0; i < numQueued; ++i)
                        {
                            PvResult res;
                            buffer = null;
                            pipe = pipeline;
                            res = pipe.RetrieveNextBuffer(ref buffer);
                        }
                    }
                    catch (Exception) { }
                }

                // Disposal order is pipeline, then stream, then the image memory the stream was
                // filling.
                if (pipeline != null)
                {
                    PvPipeline p = pipeline;
                    pipeline = null;
                    p.Dispose();
                }

                if (stream != null)
                {
                    try
                    {
                        if (stream.IsOpen)
                        {
                            stream.Close();
                        }
                    }
                    catch (Exception) { }

                    PvStreamGEV str = stream;
                    stream = null;
                    if (str != null)
                    {
                        str.Dispose();
                    }
                }

                if (buffers != null)
                {
                    foreach (PvBuffer buf in buffers)
                    {
                        try
                        {
                            buf.Image.Free();
                            buf.Free();
                        }
                        catch (Exception) { }
                    }
                    buffers = null;
                }

                if (convertBuffer != null)
                {
                    try
                    {
                        convertBuffer.Image.Free();
                        convertBuffer.Free();
                    }
                    catch (Exception) { }
                    convertBuffer = null;
                }
            }
            finally
            {
                // Back to 0 so AllocBuffers can run again, and waiters on evFreeBuffers are
                // released.
                Interlocked.Exchange(ref bufState, 0);
                // Read into a local and checked, because Dispose nulls this field.
                ManualResetEvent ev = evFreeBuffers;
                if (ev != null)
                {
                    ev.Set();
                }
            }
        }

        /// <summary>
        /// Measures the delivered frame rate: it resets the statistics, enables the stream, runs
        /// acquisition for about two seconds, then reads the stream's AcquisitionRateAverage. Each
        /// failure is logged and yields 0, as does a negative rate. It needs device, stream and
        /// pipeline to exist, so it fits after AllocBuffers and while the acquisition thread is not
        /// running.
        /// </summary>
        private double DetermineFramerate()
        {
            PvResult res;
            Exception ex1;
            Exception exStart = null;
            Exception exAcqStop = null;
            Exception exRetrieve = null;
            Exception exRequeue = null;
            PvBuffer buf = null;
            uint numQueued;
            double rate = 0;
            PvGenCommand cmdStop = null;
            PvGenCommand cmdStart = null;

            // Clears the counters and runs the stream's Reset command before measuring.
            ResetGigEStats();

            try
            {
                cmdStart = device.Parameters.GetCommand("AcquisitionStart");
                cmdStop = device.Parameters.GetCommand("AcquisitionStop");

                pipeline.Start();
                res = device.StreamEnable();
            }
            catch (Exception ex)
            {
                ex1 = ex;
                try
                {
                    res = device.StreamDisable();
                    if (pipeline.IsStarted)
                    {
                        pipeline.Stop();
                    }
                }
                catch (Exception) { }
                qualeliaLogger.LogFormat(Level.Exception, "Error while enabling the stream: {0}", GetExceptionMessage(ex1));
                return 0;
            }
            Stopwatch w = new Stopwatch();
            w.Start();
            try
            {
                cmdStart.Execute();  // is ok because thread is not yet running
            }
            catch (Exception ex)
            {
                exStart = ex;
                try
                {
                    // After a failed start command, the stream is disabled only for a slave; the
                    // pipeline is stopped in both cases.
                    if (bIsSlave)
                    {
                        res = device.StreamDisable();
                    }

                    if (pipeline.IsStarted)
                    {
                        pipeline.Stop();
                    }
                }
                catch (Exception) { }
                qualeliaLogger.LogFormat(Level.Exception, "Error executing the start command: {0}", GetExceptionMessage(exStart));
                return 0;
            }

            // Busy loop on the stopwatch: the thread spins for about 2000 ms while frames arrive.
            while (w.Elapsed.TotalMilliseconds <= 2000)
            {
                // Wait for approx. 2 seconds
            }

            try
            {
                // AcquisitionStop and StreamDisable are sent here only for a slave; for a
                // controlling host only the pipeline is stopped.
                if (bIsSlave)
                {
                    cmdStop.Execute();  // is ok because thread is not yet running
                    res = device.StreamDisable();
                }

                if (pipeline.IsStarted)
                {
                    pipeline.Stop();
                }
            }
            catch (Exception ex)
            {
                exAcqStop = ex;
                qualeliaLogger.LogFormat(Level.Exception, "Error stopping the stream: {0}", GetExceptionMessage(exAcqStop));
                return 0;
            }

            w.Stop();

            try
            {
                // Each aborted buffer, counted by QueuedBufferCount, is retrieved from the
                // pipeline and queued on the stream again.
                stream.AbortQueuedBuffers();
                numQueued = stream.QueuedBufferCount;
                for (uint i = 0; i < numQueued; ++i)
                {
                    buf = null;
                    res = pipeline.RetrieveNextBuffer(ref buf);
                    res = stream.QueueBuffer(buf);
                }
            }
            catch (Exception ex)
            {
                exRetrieve = ex;
                qualeliaLogger.LogFormat(Level.Exception, "Error resetting the stream: {0}", GetExceptionMessage(exRetrieve));
                return 0;
            }

            try
            {
                rate = stream.Parameters.GetFloatValue("AcquisitionRateAverage");
            }
            catch (Exception ex)
            {
                exRequeue = ex;
                qualeliaLogger.LogFormat(Level.Exception, "Error querying the average acquisition rate: {0}", GetExceptionMessage(exRequeue));
                return 0;
            }

            // Negative averages are clamped to 0, the same value the error paths return.
            return (rate < 0) ? 0 : rate;
        }

        /// <summary>
        /// Joins the entries as "prefix:(code =&gt; count), ..." or returns an empty string when
        /// there are none. Example: prefix "Buffer failures" with {5: 2, 7: 1} gives "Buffer
        /// failures:(5 =&gt; 2), (7 =&gt; 1)". Entry order follows the dictionary's enumeration.
        /// </summary>
        private static string ResultsToString(IEnumerable<KeyValuePair<int, uint>> results, string strPrefix)
        {
            string strResult = strPrefix + ":";
            int count = 0;

            foreach (KeyValuePair<int, uint> kvp in results)
            {
                ++count;
                if (count > 1)
                {
                    strResult += ", ";
                }
                strResult += string.Format("({0} => {1})", kvp.Key, kvp.Value);
            }

            return ((count > 0) ? strResult : string.Empty);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It logs both failure maps, lengthens the
        /// interval, and schedules itself once more while the grabber is Running.
        /// </summary>
        private void OnLogTimerTick(object state)
        {
            CLock lk = null;

            if (iStatus == (int)Status.Running)
            {
                using (lk = new CLock(statsLock))
                {
                    // Copies are taken under statsLock and the lock is released before formatting,
                    // so the acquisition thread waits only for the copy.
                    Dictionary<int, uint> bufferFailures = new Dictionary<int, uint>(this.bufferFailures);
                    Dictionary<int, uint> operationalResults = new Dictionary<int, uint>(this.operationalResults);
                    lk.Unlock();
                    string strBufFailures = ResultsToString(bufferFailures, "Buffer failures");
                    string strResFailures = ResultsToString(operationalResults, "Non OK operational results");

                    // ResultsToString returns an empty string for an empty map, so quiet periods
                    // log nothing.
                    if (!string.IsNullOrWhiteSpace(strBufFailures))
                    {
                        qualeliaLogger.Log(Level.Info, strBufFailures);
                    }
                    if (!string.IsNullOrWhiteSpace(strResFailures))
                    {
                        qualeliaLogger.Log(Level.Info, strResFailures);
                    }

                    // Adapt timer interval
                    switch ((int)logInterval)
                    {
                        // A 1 minute wait becomes 5 and a 5 minute wait becomes
                        // maxStatsLogInterval; at 30 no case matches and it stays. With the
                        // defaults, ticks come at 1, 6, 36 and 66 minutes after start.
                        case 1:
                            logInterval = 5;
                            break;
                        case 5:
                            logInterval = maxStatsLogInterval;
                            break;
                    }

                    // Recreate timer; one-time-triggered since initial due-time is set
                    if (iStatus == (int)Status.Running)
                    {
                        // A fresh one-shot timer is stored in logTimer each tick; RunAcquisition
                        // disposes the stored one when it exits.
                        TimeSpan interval = TimeSpan.FromMinutes(logInterval);
                        logTimer = new Timer(OnLogTimerTick, null, interval, Timeout.InfiniteTimeSpan);
                    }
                }
            }
        }


        /// <summary>
        /// Applies the configuration file named by runningConfig.Dataformat to the device; an empty
        /// name means nothing to apply and counts as success. A Load or Restore exception fails
        /// with validationError set, while messages gathered in the list given to SetErrorList are
        /// only logged as warnings. The reader is disposed on each path.
        /// </summary>
        private bool ApplyProperties()
        {
            PvConfigurationReader reader = null;
            Exception ex5 = null;
            Exception ex1 = null;
            List<string> listMessage;

            HasError = false;
            string strPath = runningConfig.Dataformat;
            if (string.IsNullOrEmpty(strPath))
            {
                return (true);
            }

            reader = new PvConfigurationReader();
            try
            {
                reader.Load(strPath);
            }
            catch (Exception ex)
            {
                ex5 = ex;
                if (reader != null)
                {
                    reader.Dispose();
                }
                validationError = string.Format("Error opening the configuration file for device {0}: {1}", this.camMACStr, GetExceptionMessage(ex5));
                HasError = true;
                return (false);
            }

            listMessage = new List<string>();
            try
            {
                reader.SetErrorList(listMessage, "Applying property failed: ");
                reader.Restore(string.Empty, device);
            }
            catch (Exception ex)
            {
                ex1 = ex;
                if (reader != null)
                {
                    reader.Dispose();
                }
                validationError = string.Format("Error applying the properties for device {0}: {1}", this.camMACStr, GetExceptionMessage(ex1));
                HasError = true;
                return (false);
            }

            if (reader != null)
            {
                reader.Dispose();
            }

            foreach (string strMessage in listMessage)
            {
                qualeliaLogger.Log(Level.Warning, strMessage);
            }

            return (true);
        }

        /// <summary>
        /// Reads the device's PixelFormat both as a name and as a value, picks a conversion target,
        /// and stores bit depth and size in runningConfig. Mono formats other than Mono8 convert to
        /// Mono8 and set MonoBits. Bayer formats convert to BGRa8 and set BandSize. The listed RGB
        /// and BGR formats other than BGRa8 convert to BGRa8 and set BandSize. A format outside
        /// these lists, or a conversion PvBufferConverter does not support, fails.
        /// </summary>
        private bool CheckProperties(EncoderType encType, ref PvPixelType pixelType)
        {
            string strFormat = null;
            Exception ex2 = null;
            long width;
            long height;
            Exception ex3 = null;
            Exception ex4 = null;

            HasError = false;
            // Reset on each call, so a conversion chosen for an earlier format does not carry
            // over.
            conversionType = default(PvPixelType);
            strFormat = string.Empty;
            pixelType = default(PvPixelType);

            try
            {
                strFormat = device.Parameters.GetEnumValueAsString("PixelFormat");
                pixelType = (PvPixelType)device.Parameters.GetEnumValueAsInt("PixelFormat");
            }
            catch (Exception ex)
            {
                ex2 = ex;
                validationError = string.Format("Could not read pixel format from device {0} (error: {1})", camMACStr, GetExceptionMessage(ex2));
                HasError = true;
                return (false);
            }

            // Cleared first; each format family below sets only MonoBits or BandSize, and
            // BayerCtrlFlag is not set again here.
            runningConfig.MonoBits = 0;
            runningConfig.BandSize = 0;
            runningConfig.EncConfig.BayerCtrlFlag = 0;

            if (strFormat == "Mono8"
            || strFormat == "Mono8s"
            || strFormat == "Mono10"
            || strFormat == "Mono10Packed"
            || strFormat == "Mono12"
            || strFormat == "Mono12Packed"
            || strFormat == "Mono14"
            || strFormat == "Mono16")
            {
                if (pixelType != PvPixelType.Mono8)
                {
                    if (PvBufferConverter.IsConversionSupported(pixelType, PvPixelType.Mono8))
                    {
                        conversionType = PvPixelType.Mono8;
                    }
                    else
                    {
                        validationError = string.Format("Pixel format {0} not supported", strFormat);
                        HasError = true;
                        return (false);
                    }
                }

                // The first run of digits is the bit depth: Mono12Packed gives 12, Mono8s gives 8.
                string strNum = Regex.Match(strFormat, @"\d+").Value;
                int nnn = int.Parse(strNum);
                runningConfig.MonoBits = nnn;
            }
            else if (strFormat == "BayerGR8"
               || strFormat == "BayerGR10"
               || strFormat == "BayerGR12"
               || strFormat == "BayerGR10Packed"
               || strFormat == "BayerGR12Packed"
               || strFormat == "BayerGR16")
            {
                // Same digit extraction, so BayerGR10Packed gives 10; unlike the mono branch, a
                // Bayer source is converted even at 8 bits.
                int nnn = int.Parse(Regex.Match(strFormat, @"\d+").Value);
                if (PvBufferConverter.IsConversionSupported(pixelType, PvPixelType.BGRa8))
                {
                    conversionType = PvPixelType.BGRa8;
                    runningConfig.BandSize = nnn;
                }
                else
                {
                    validationError = string.Format("Pixel format {0} not supported", strFormat);
                    HasError = true;
                    return (false);
                }
            }
            else if (strFormat == "BayerRG8"
               || strFormat == "BayerRG10"
               || strFormat == "BayerRG12"
               || strFormat == "BayerRG10Packed"
               || strFormat == "BayerRG12Packed"
               || strFormat == "BayerRG16")
            {
                int nnn = int.Parse(Regex.Match(strFormat, @"\d+").Value);
                if (PvBufferConverter.IsConversionSupported(pixelType, PvPixelType.BGRa8))
                {
                    conversionType = PvPixelType.BGRa8;
                    runningConfig.BandSize = nnn;
                }
                else
                {
                    validationError = string.Format("Pixel format {0} not supported", strFormat);
                    HasError = true;
                    return (false);
                }
            }
            else if (strFormat == "BayerGB8"
               || strFormat == "BayerGB10"
               || strFormat == "BayerGB12"
               || strFormat == "BayerGB10Packed"
               || strFormat == "BayerGB12Packed"
               || strFormat == "BayerGB16")
            {
                int nnn = int.Parse(Regex.Match(strFormat, @"\d+").Value);
                if (PvBufferConverter.IsConversionSupported(pixelType, PvPixelType.BGRa8))
                {
                    conversionType = PvPixelType.BGRa8;
                    runningConfig.BandSize = nnn;
                }
                else
                {
                    validationError = string.Format("Pixel format {0} not supported", strFormat);
                    HasError = true;
                    return (false);
                }
            }
            else if (strFormat == "BayerBG8"
               || strFormat == "BayerBG10"
               || strFormat == "BayerBG12"
               || strFormat == "BayerBG10Packed"
               || strFormat == "BayerBG12Packed"
               || strFormat == "BayerBG16")
            {
                int nnn = int.Parse(Regex.Match(strFormat, @"\d+").Value);
                if (PvBufferConverter.IsConversionSupported(pixelType, PvPixelType.BGRa8))
                {
                    conversionType = PvPixelType.BGRa8;
                    runningConfig.BandSize = nnn;
                }
                else
                {
                    validationError = string.Format("Pixel format {0} not supported", strFormat);
                    HasError = true;
                    return (false);
                }
            }
            else if (strFormat == "RGBa8"
               || strFormat == "RGB8"
               || strFormat == "BGR8"
               || strFormat == "BGRa8"
               || strFormat == "RGB10"
               || strFormat == "BGR10"
               || strFormat == "RGB12"
               || strFormat == "BGR12"
               || strFormat == "RGB16"
               || strFormat == "RGB8_Planar"
               || strFormat == "RGB10_Planar"
               || strFormat == "RGB16_Planar")
            {
                if (pixelType != PvPixelType.BGRa8)
                {
                    if (PvBufferConverter.IsConversionSupported(pixelType, PvPixelType.BGRa8))
                    {
                        conversionType = PvPixelType.BGRa8;
                    }
                    else
                    {
                        validationError = string.Format("Pixel format {0} not supported", strFormat);
                        HasError = true;
                        return (false);
                    }
                }

                // RGB8_Planar gives 8 and BGR12 gives 12; BGRa8 needs no conversion but still
                // records 8.
                string strNum = Regex.Match(strFormat, @"\d+").Value;
                runningConfig.BandSize = int.Parse(strNum);	// 8, 10, 12, or 16
            }
            else
            {
                validationError = string.Format("Pixel format {0} not supported", strFormat);
                HasError = true;
                return (false);
            }

            // Size is read after the format checks; if either read fails, runningConfig keeps its
            // previous size.
            width = 0;
            height = 0;
            try
            {
                width = device.Parameters.GetIntegerValue("Width");
            }
            catch (Exception ex)
            {
                ex3 = ex;
                validationError = string.Format("Could not read width from device {0} (error: {1})", camMACStr, GetExceptionMessage(ex3));
                HasError = true;
                return (false);
            }

            try
            {
                height = device.Parameters.GetIntegerValue("Height");
            }
            catch (Exception ex)
            {
                ex4 = ex;
                validationError = string.Format("Could not read height from device {0} (error: {1})", camMACStr, GetExceptionMessage(ex4));
                HasError = true;
                return (false);
            }
            // Narrowed to int for the config fields.
            runningConfig.Width = (int)width;
            runningConfig.Height = (int)height;

            return (true);
        }

        /// <summary>
        /// Acquisition thread body started by Start. It resets statistics, arms the log timer,
        /// starts the pipeline and, for a controlling host, enables the stream and sends
        /// AcquisitionStart, checking bStop between steps. It then loops until bStop, encoding each
        /// image buffer and tallying failures. The finally undoes the startup steps, flushes the
        /// encoder, disposes the timer and raises StoppedChanged. An exception is logged and ends
        /// the loop.
        /// </summary>
        private void RunAcquisition()
        {
            Exception ex = null;
            PvBuffer buffer = null;
            PvResult res;
            PvResult res2;
            PvResult res3;
            int op;
            uint opNonOK;
            CLock lk = null;
            CLock lk2 = null;
            string strWarning = null;

            qualeliaLogger.LogFormat(Level.Info, "Entering acquisition thread for {0}", camMACStr);
            ResetGigEStats();

            // The first statistics log comes one minute after start; OnLogTimerTick lengthens the
            // later waits.
            logInterval = 1;
            TimeSpan interval = TimeSpan.FromMinutes(logInterval);
            logTimer = new Timer(OnLogTimerTick, null, interval, Timeout.InfiniteTimeSpan);

            try
            {
                // An early return still runs the finally, so stop commands, the encoder flush and
                // StoppedChanged happen even when startup is cut short.
                if (bStop)
                {
                    return;
                }

                pipeline.Start();
                if (bStop)
                {
                    return;
                }

                if (!bIsSlave)
                {
                    res = device.StreamEnable();
                    if (bStop)
                    {
                        return;
                    }
                    device.Parameters.GetCommand("AcquisitionStart").Execute();
                }

                while (!bStop)
                {
                    buffer = null;
                    res2 = new PvResult();
                    // Waits up to 1000 ms, so bStop is re-checked about once a second even when no
                    // frames arrive. res is the retrieval result and res2 the frame's operational
                    // result.
                    res = pipeline.RetrieveNextBuffer(ref buffer, 1000, ref res2);
                    if (res.IsOK)
                    {
                        if (res2.IsOK)
                        {
                            // Buffers whose payload is not an image are neither counted nor
                            // encoded, but are still released below.
                            if (buffer.PayloadType == PvPayloadType.Image)
                            {
                                unsafe
                                {
                                    ulong imgTS = (ulong)CaptureCAM.CHiResTimer.GetCurrentTimestamp();      //cycle count of actually frame (High-Resolution-Timer)

                                    // Counted before encoding, so a frame the encoder rejects is
                                    // in both processedFrames and EncRejectedFrames.
                                    ++processedFrames;
                                    if (conversionType != default(PvPixelType))
                                    {
                                        // Each converted frame reuses convertBuffer, and the
                                        // encoder gets a pointer into that image.
                                        converter.Convert(buffer, convertBuffer, true);
                                        if (!encoder.EncodeFrame(convertBuffer.Image.DataPointer.ToPointer(), imgTS, null))
                                        {
                                            EncRejectedFrames++;
                                        }
                                    }
                                    else
                                    {
                                        // Without conversion the encoder reads straight from the
                                        // pipeline buffer, which stays held until ReleaseBuffer
                                        // below.
                                        if (!encoder.EncodeFrame(buffer.Image.DataPointer.ToPointer(), imgTS, null))
                                        {
                                            EncRejectedFrames++;
                                        }
                                    }
                                }  // unsafe{}
                            }
                        }
                        else
                        {
                            // A retrieved buffer with a non-OK result counts as corrupt and its
                            // code is tallied; two frames with the same code leave an entry of 2.
                            using (lk = new CLock(statsLock))
                            {
                                op = (int)(res2.Code);
                                if (operationalResults.ContainsKey(op))
                                {
                                    opNonOK = operationalResults[op];
                                    opNonOK = (uint)(opNonOK + 1);
                                    operationalResults[op] = opNonOK;
                                }
                                else
                                {
                                    operationalResults[op] = 1;
                                }
                                lk.Unlock();
                            }
                            corruptFrames++;
                        }

                        // Every retrieved buffer goes back to the pipeline, whatever its payload
                        // or operational result.
                        res3 = pipeline.ReleaseBuffer(buffer);
                    }
                    else
                    {
                        // No buffer was obtained, so nothing is released; the retrieval code is
                        // tallied in bufferFailures.
                        using (lk2 = new CLock(statsLock))
                        {
                            op = (int)(res.Code);
                            if (bufferFailures.ContainsKey(op))
                            {
                                opNonOK = bufferFailures[op];
                                opNonOK = (uint)(opNonOK + 1);
                                bufferFailures[op] = opNonOK;
                            }
                            else
                            {
                                bufferFailures[op] = 1;
                            }
                            lk2.Unlock();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ex = e;
                qualeliaLogger.LogFormat(Level.Exception, "Exception occurred: {0}", GetExceptionMessage(ex));
            }
            finally
            {
                try
                {
                    // Reverses the startup steps; each step has its own try, so a failed command
                    // does not skip stopping the pipeline or flushing the encoder.
                    if (device != null && !bIsSlave)
                    {
                        device.Parameters.GetCommand("AcquisitionStop").Execute();
                    }
                }
                catch (Exception) { }
                try
                {
                    if (device != null && !bIsSlave)
                    {
                        res2 = device.StreamDisable();
                    }
                    if (pipeline != null && pipeline.IsStarted)
                    {
                        pipeline.Stop();
                    }
                }
                catch (Exception) { }
                try
                {
                    if (encoder != null)
                    {
                        strWarning = string.Empty;
                        encoder.FlushBuffers(ref strWarning);
                    }
                }
                catch (Exception) { }

                // Disposing here drops the pending one-shot tick; OnLogTimerTick also does not
                // re-arm once iStatus leaves Running.
                if (logTimer != null)
                {
                    logTimer.Dispose();
                    logTimer = null;
                }

                {
                    // Raised before Stop sets iStatus to Stopped, so handlers called during a Stop
                    // can still see Stopping.
                    Action<int> handler = statusChanged;
                    if (handler != null)
                    {
                        handler((int)Status.StoppedChanged);
                    }
                }
                qualeliaLogger.LogFormat(Level.Info, "Exiting acquisition thread for {0}", camMACStr);
            }
        }

        /// <summary>
        /// Link-loss callback from the device: marks the grabber unavailable, waits until
        /// acquisition has stopped, flushes the encoder, logs, and raises Disconnected.
        /// </summary>
        private void OnLinkDisconnected(PvDevice aDevice)
        {
            string strWarning = null;
            Action handler;
            bConnected = false;

            // Stop(false) keeps returning false while a start or another stop is in progress, so
            // this loops until the acquisition thread has been joined.
            while (!Stop(false))
            {
                // Wait until acquisition thread has finished
            }

            // Flushed again after the acquisition thread's own flush; failures are ignored.
            if (encoder != null)
            {
                try
                {
                    strWarning = string.Empty;
                    encoder.FlushBuffers(ref strWarning);
                }
                catch (Exception) { }
            }

            qualeliaLogger.Log(Level.Exception, string.Format("Device {0} disconnected.", camMACStr));

            handler = onDisconnected;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Registered only for multicast receivers, where BufferSize is not preset. It asks the
        /// pipeline to reallocate every buffer and reset its statistics.
        /// </summary>
        private void OnBufferTooSmall(PvPipeline aPipeline, ref bool aReallocAll, ref bool aResetStats)
        {
            aReallocAll = true;
            aResetStats = true;
            qualeliaLogger.Log(Level.Info, "Buffers too small; reallocating buffers");
        }
    }
}
