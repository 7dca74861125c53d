/*
 * Runs one digitizer allocated from a MIL system as a GigE grabber, in the order
 * AllocDigitResources, Initialize, Start. AllocDigitResources fixes the frame size and MAC that
 * every later step uses. Initialize builds the running encoder, an unmanaged gray frame buffer and
 * the shared memory link, which Start needs before it launches a background thread. That thread
 * grabs into the buffer and passes each frame, stamped with the Stopwatch counter, to the encoder
 * until Stop sets bStop and joins. FreeDigitResources undoes all of this, stopping the thread
 * first.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using qualelia.Capture.Encoders;
using qualelia.CaptureCAM;
using qualelia.Logging;
using MIL;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Grabber of one MIL digitizer (a GigE camera on the MIL system): grabs 8-bit gray frames on
    /// its own thread and hands them to its encoder, whose output goes to the shared memory link.
    /// </summary>
    public class CMILGrabber : CGigEGrabber
    {
        /// <summary>
        /// Zero means no digitizer is allocated, or it has been freed, and Available reads exactly
        /// that.
        /// </summary>
        int milDigitizer;
        int width, height;
        /// <summary>
        /// Unmanaged buffer of width*height bytes, one byte per pixel, kept across Initialize calls
        /// until FreeDigitResources releases it.
        /// </summary>
        IntPtr frameBuffer;
        Thread grabThread;
        /// <summary>
        /// Volatile so the acquisition thread sees Stop's write on its next loop check.
        /// </summary>
        volatile bool bStop;
        int frameNr;
        /// <summary>
        /// Frames grabbed since the last ResetGigEStats; only the acquisition thread increments it.
        /// </summary>
        uint processedFrames;

        public ulong CameraMAC { get; private set; }

        public override bool Available { get { return milDigitizer != 0; } }

        /// <summary>
        /// Allocates the digitizer at index on the system and reads its size and MAC address.
        /// </summary>
        public bool AllocDigitResources(int milSystem, int index)
        {
            // On failure milDigitizer stays 0, so Available is false and HasError is set.
            milDigitizer = MilRuntime.MdigAlloc(milSystem, index);
            if (milDigitizer == 0)
            {
                validationError = string.Format("Digitizer {0} could not be allocated", index);
                HasError = true;
                return false;
            }
            // Read once here; the encoder settings and the buffer size derive from these, e.g.
            // 640x480 gives a 307200-byte buffer.
            width = (int)MilRuntime.MdigInquire(milDigitizer, MilRuntime.M_SIZE_X);
            height = (int)MilRuntime.MdigInquire(milDigitizer, MilRuntime.M_SIZE_Y);
            CameraMAC = (ulong)MilRuntime.MdigInquire(milDigitizer, MilRuntime.M_GC_MAC_ADDRESS);
            camMACStr = MacAddressHelper.Int64ToMACString((long)CameraMAC);
            camVendor = "Matrox";
            camModel = "GigE digitizer";
            HasError = false;
            return true;
        }

        public void FreeDigitResources(bool bFreeEncoder)
        {
            // The thread is stopped first so it no longer uses the encoder or the buffer when they
            // are released.
            Stop();
            if (bFreeEncoder)
                DeleteEncoder();
            DeinitSharedResources();
            if (frameBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frameBuffer);
                frameBuffer = IntPtr.Zero;
            }
            if (milDigitizer != 0)
            {
                MilRuntime.MdigFree(milDigitizer);
                milDigitizer = 0;
            }
        }

        /// <summary>
        /// Copies the requested encoder settings, then forces the digitizer's size, gray NV12
        /// input, the configured GOP size and shared memory output.
        /// </summary>
        EncoderConfig EncoderConfigFor(CGigECamSourceConfig camConfig)
        {
            EncoderConfig encConfig = new EncoderConfig(camConfig.EncConfig);
            encConfig.Width = width;
            encConfig.Height = height;
            encConfig.Color = false;
            encConfig.InputFourCC = FourCC.NV12;
            encConfig.GopSize = camConfig.GopSize;
            encConfig.UseSharedMemory = true;
            return encConfig;
        }

        public bool Validate(CGigECamSourceConfig camConfig, IWCFValidationCallback cb)
        {
            if (!Available)
            {
                validationError = string.Format(qualelia.CaptureCAM.Utility.Localizer.GetString("GigE_Error_CameraNotConnected"), camMACStr);
                return false;
            }
            // Writes the digitizer's real size back into the caller's configuration.
            captureCamName = camConfig.CameraName;
            camConfig.Width = width;
            camConfig.Height = height;
            string errorMsg = string.Empty;
            // A throwaway encoder used only for this check; the finally deletes it whether
            // validation passes, fails or throws.
            CEncoder enc = CEncoderManager.Instance.CreateEncoder(camConfig.EncConfig.EncType, this, ref errorMsg);
            if (enc == null)
            {
                validationError = errorMsg;
                return false;
            }
            try
            {
                if (!enc.Validate(EncoderConfigFor(camConfig), cb, ref errorMsg))
                {
                    validationError = errorMsg;
                    return false;
                }
            }
            finally
            {
                CEncoderManager.Instance.DeleteEncoder(enc);
            }
            validationError = string.Empty;
            return true;
        }

        public bool Initialize(CGigECamSourceConfig camConfig, IWCFValidationCallback cb)
        {
            // Any running acquisition, encoder and link are torn down before new ones are built,
            // with the thread stopped before its encoder goes away.
            Stop();
            DeleteEncoder();
            DeinitSharedResources();
            string errorMsg = string.Empty;
            EncoderConfig encConfig = EncoderConfigFor(camConfig);
            encoder = CEncoderManager.Instance.CreateEncoder(encConfig.EncType, this, ref errorMsg);
            // Validate runs before Initialize; any failure deletes the encoder, so Start then
            // refuses to run.
            if (encoder == null || !encoder.Validate(encConfig, cb, ref errorMsg) || !encoder.Initialize(encConfig, cb))
            {
                validationError = errorMsg;
                DeleteEncoder();
                return false;
            }
            runningConfig = camConfig;
            runningConfig.EncConfig = encConfig;
            // Allocated only on the first Initialize and reused afterwards.
            if (frameBuffer == IntPtr.Zero)
                frameBuffer = Marshal.AllocHGlobal(width * height);
            inputImageSize = width * height;
            if (!InitSharedResources())
            {
                DeleteEncoder();
                return false;
            }
            return true;
        }

        public override bool Start(ref string errorMsg)
        {
            errorMsg = string.Empty;
            // A second Start while a thread exists starts nothing and reports success.
            if (grabThread != null)
                return true;
            if (encoder == null || frameBuffer == IntPtr.Zero)
            {
                errorMsg = string.Format("MIL grabber {0} is not initialized", camMACStr);
                return false;
            }
            bStop = false;
            grabThread = new Thread(RunAcquisition) { IsBackground = true, Name = "MIL acquisition thread for " + camMACStr };
            grabThread.Start();
            return true;
        }

        public override void Stop()
        {
            // With no thread, Stop returns at once; otherwise Join waits for the loop to end and
            // flush, and clearing grabThread lets Start run again.
            Thread t = grabThread;
            if (t == null)
                return;
            bStop = true;
            t.Join();
            grabThread = null;
        }

        unsafe void RunAcquisition()
        {
            qualeliaLogger.LogFormat(Level.Info, "Entering acquisition thread for {0}", camMACStr);
            while (!bStop)
            {
                // A failed grab ends the loop just as Stop does.
                if (!MilRuntime.MdigGrab(milDigitizer, (byte*)frameBuffer, width, height, ref frameNr))
                    break;
                ++processedFrames;
                ulong ts = (ulong)qualelia.CaptureCAM.CHiResTimer.GetCurrentTimestamp();
                // The encoder reference is read once per frame and checked for null before use.
                CEncoder enc = encoder;
                if (enc != null && !enc.EncodeFrame(frameBuffer.ToPointer(), ts, null))
                    EncRejectedFrames++;
            }
            string s = string.Empty;
            // Encoded data still buffered is flushed once the loop has ended.
            if (encoder != null)
                encoder.FlushBuffers(ref s);
            qualeliaLogger.LogFormat(Level.Info, "Exiting acquisition thread for {0}", camMACStr);
        }

        public override GigEStats GetGigEStats()
        {
            GigEStats stats = base.GetGigEStats();
            stats.ProcessedFrames = processedFrames;
            return stats;
        }

        public override void ResetGigEStats()
        {
            base.ResetGigEStats();
            processedFrames = 0;
        }

        /// <summary>
        /// Temperature readings of a FLIR AX5 camera; the digitizers of this system report none.
        /// </summary>
        public FlirAx5MeasurementData GetAx5MeaurementData()
        {
            return new FlirAx5MeasurementData();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing also frees the encoder, since FreeDigitResources gets true.
            if (disposing)
                FreeDigitResources(true);
            base.Dispose(disposing);
        }
    }
}
