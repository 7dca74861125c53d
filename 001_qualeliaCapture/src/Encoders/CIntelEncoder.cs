/*
 * Wraps a native encoding pipeline behind the CEncoder contract and holds three raw unmanaged
 * blocks: the pipeline, its input parameters, and an unmanaged encoder object that serves as both
 * buffer allocator and frame sink. Validate checks a config and adjusts its bitrate. Initialize
 * tears down any previous session, converts the config, picks a shared- or local-memory encoder
 * object and starts the pipeline. EncodeFrame feeds frames and rebuilds the session once if the
 * device is lost or fails. Deinitialize flushes and closes coding but keeps the memory, which
 * Release frees only through Dispose.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.ServiceModel;

using qualelia.Capture;
using qualelia.Capture.Utility;
using qualelia.Logging;
using System.Security.Permissions;

namespace qualelia.Capture.Encoders
{
    partial class CIntelEncoder : CEncoder, IDisposable
    {
        /// <summary>
        /// Parameter block handed to pipeline Init, and again to SetupCoding when EncodeFrame
        /// rebuilds the session after a device loss.
        /// </summary>
        unsafe sInputParams* pIntelInputParams;
        /// <summary>
        /// Native pipeline. Every pipeline call in this class receives this pointer, and Release
        /// runs its destructor before freeing it.
        /// </summary>
        unsafe CEncodingPipeline* pIntelPipeline;
        /// <summary>
        /// Encoder object chosen in Initialize. Its start is passed as the buffer allocator, and
        /// the address 4 bytes further on is passed as the frame sink.
        /// </summary>
        unsafe IUnsafeIntelEncoderBase* pUnmanagedEnc;

        /// <summary>
        /// Closes any running session first so the pipeline is idle when destroyed. It then frees
        /// the pipeline, the encoder object and the parameter block, nulling each pointer so a
        /// second call skips them.
        /// </summary>
        private unsafe void Release()
        {
            Deinitialize();
            
            if (pIntelPipeline != null)
            {
                CEncodingPipeline* ptr = pIntelPipeline;
                unsafe
                {
                    qualelia_x_CEncodingPipeline_sdtor(ptr);
                    delete(ptr, 528u);
                    pIntelPipeline = null;
                }
            }
            if (pUnmanagedEnc != null)
            {
                unsafe
                {
                    delete(pUnmanagedEnc, 8u);
                    pUnmanagedEnc = null;
                }
            }
            if (pIntelInputParams != null)
            {
                unsafe
                {
                    delete(pIntelInputParams, 48u);
                    pIntelInputParams = null;
                }
            }
        }

        public override unsafe bool IsHWEncoder
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return qualelia_x_CEncodingPipeline_IsHWEncoder(pIntelPipeline); }
        }
  
        /// <summary>
        /// Checks the config in this order: input FourCC, width, height, bitrate range, bitrate
        /// control. The first failure sets errormsg, reports it through ReportSafe and returns
        /// false; on success errormsg stays empty.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Validate(EncoderConfig encConfig, IWCFValidationCallback cb, ref string errormsg)
        {
            errormsg = String.Empty;
            // Only three FourCC codes are accepted, and any other input format fails before the
            // dimensions are looked at.
            if (((int)encConfig.InputFourCC != 842094158)
                && ((int)encConfig.InputFourCC != 844715353)
                && ((int)encConfig.InputFourCC != 1094862674))
            {
                string s = Localizer.GetString("Enc_Err_InvalidInputFourCC");
                errormsg = s;
                CEncoder.ReportSafe(cb, WCFValidationMessageType.Error, s);
                return false;
            }
            int width = encConfig.Width;

            // Width must be non-zero and a multiple of 16, because masking off the low four bits
            // must leave it unchanged. So 1920 passes, while 1000 becomes 992 and fails.
            if ((width == 0) || ((width & ~0x0f) != width))
            {
                string s = Localizer.Format("Enc_Error_InvalidWidth", width);
                errormsg = s;
                CEncoder.ReportSafe(cb, WCFValidationMessageType.Error, s);
                return false;
            }
            int height = encConfig.Height;
            if ((height == 0) || ((height & ~0x0f) != height))
            {
                string s = Localizer.Format("Enc_Error_InvalidHeight", height);
                errormsg = s;
                CEncoder.ReportSafe(cb, WCFValidationMessageType.Error, s);
                return false;
            }

            UInt64 res = (UInt64)(height * width);
            // Clamps the requested bitrate between bounds scaled by pixel count and writes it back
            // into the caller's config, even if a later check fails. For 640x480, res is 307200:
            // the upper bound is 307200*6000/1000 = 1843200 and the lower is 307200*12/500/1000 =
            // 7, so a request of 4 becomes 7.
            encConfig.Bitrate = Math.Min((int)(res * 6000 / 1000), Math.Max((int)(res * 12 / 500 / 1000), encConfig.Bitrate));

            // SystemDefault bitrate control is rejected, but only after the bitrate has already
            // been clamped.
            if (encConfig.BitrateControl == BitrateControlType.SystemDefault)
            {
                string s = Localizer.GetString("Enc_Error_InvalidEncType");
                errormsg = s;
                CEncoder.ReportSafe(cb, WCFValidationMessageType.Error, s);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each call first runs Deinitialize, so calling Initialize again reconfigures the
        /// pipeline. It returns false and reports through cb when pipeline Init does not return
        /// MFX_ERR_NONE.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool Initialize(EncoderConfig encConfig, IWCFValidationCallback cb)
        {
            Deinitialize();
            
            // Converts encConfig into the parameter block before config is replaced. The same
            // block is reused by SetupCoding in EncodeFrame.
            ConfigToIntelParams(encConfig, pIntelInputParams);

            config = new EncoderConfig(encConfig);
            qualeliaLogger.DebugFormat("Initializing Intel Quick Sync encoder: resolution ({0}x{1}), bitrate {2} kbps ({3}), frame rate {4} fps, {5}",
                config.Width, config.Height, config.Bitrate, config.BitrateControl, config.Framerate, config.Color ? "color" : "monochrome");

            //alloc output using internal encoder
            if (encConfig.UseSharedMemory)
            {
                // Shared-memory encoder object, built on the generic output device. If its
                // constructor throws, the 24 bytes are freed and the exception is rethrown, so no
                // half-built object is kept.
                CUnsafeSharedMemIntelEncoder* pEnc = null;
                try
                {
                    pEnc = (CUnsafeSharedMemIntelEncoder*)@new(24u);
                    if (pEnc != null)
                    {
                        qualelia_x_CUnsafeSharedMemIntelEncoder_ctor(pEnc, outputDevice);
                        pUnmanagedEnc = (IUnsafeIntelEncoderBase*)pEnc;
                    }
                    else
                    {
                        // If allocation yields null, Init below receives null for both the
                        // allocator and the sink.
                        pUnmanagedEnc = null;
                    }
                }
                catch (Exception)
                {
                    if (pEnc != null)
                    {
                        delete(pEnc, 24u);
                    }
                    throw;
                }
            }
            else
            {
                // Local memory needs the ILocalEncOutputDevice interface, and any other device
                // falls back to shared memory with a warning.
                ILocalEncOutputDevice lout = outputDevice as ILocalEncOutputDevice;
                if (lout == null)
                {
                    string s = "The output device object does not implement ILocalEncOutputDevice: shared memory is used";
                    qualeliaLogger.Log(Level.Warning, s);
                    CEncoder.ReportSafe(cb, WCFValidationMessageType.Warning, s);
                    
                    CUnsafeSharedMemIntelEncoder* pEnc = null;
                    try
                    {
                        pEnc = (CUnsafeSharedMemIntelEncoder*)@new(24u);
                        if (pEnc != null)
                        {
                            qualelia_x_CUnsafeSharedMemIntelEncoder_ctor(pEnc, outputDevice);
                            pUnmanagedEnc = (IUnsafeIntelEncoderBase*)pEnc;
                        }
                        else
                        {
                            pUnmanagedEnc = null;
                        }
                    }
                    catch (Exception)
                    {
                        if (pEnc != null)
                        {
                            delete(pEnc, 24u);
                        }
                        throw;
                    }
                }
                else
                {
                    // Local-memory encoder object built on the cast device. It is allocated and
                    // cleaned up like the shared variant but is 16 bytes in size.
                    CUnsafeLocalMemIntelEncoder* pEnc = null;
                    try
                    {
                        pEnc = (CUnsafeLocalMemIntelEncoder*)@new(16u);
                        if (pEnc != null)
                        {
                            qualelia_x_CUnsafeLocalMemIntelEncoder_ctor(pEnc, lout);
                            pUnmanagedEnc = (IUnsafeIntelEncoderBase*)pEnc;
                        }
                        else
                        {
                            pUnmanagedEnc = null;
                        }
                    }
                    catch (Exception)
                    {
                        if (pEnc != null)
                        {
                            delete(pEnc, 16u);
                        }
                        throw;
                    }
                }
            }

            IFrameSink* pSink = null;
            if (pUnmanagedEnc != null)
            {
                // The frame sink is the same encoder object viewed 4 bytes past its start. pSink
                // stays null when no encoder object was created.
                pSink = (IFrameSink*)((byte*)pUnmanagedEnc + 4);
            }

            mfxStatus mfx_status = qualelia_x_CEncodingPipeline_Init(
                pIntelPipeline,
                pIntelInputParams,
                (IBufferAllocator*)pUnmanagedEnc,
                pSink);
            
            // Failure is logged at debug level and reported through cb, and the encoder object
            // stays allocated until Release.
            if (mfx_status != mfxStatus.MFX_ERR_NONE)
            {
                string sss = MFXStatusToString((int)mfx_status);
                qualeliaLogger.DebugFormat("Initialize Intel Quick Sync encoder FAILED: {0}", sss);
                CEncoder.ReportSafe(cb, WCFValidationMessageType.Error, sss);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true only when the frame, or its one retry, encodes with MFX_ERR_NONE. Warnings
        /// and errors during recovery go to the output device rather than to a callback.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool EncodeFrame(void* pBuffer, UInt64 timeStamp, void* pNV12BufferUV)
        {
            mfxStatus mfx_status = qualelia_x_CEncodingPipeline_EncodeFrame(
                pIntelPipeline, (byte*)pBuffer, timeStamp, (byte*)pNV12BufferUV);

            // A lost or failed device triggers one recovery: close coding, set it up again from
            // pIntelInputParams, and resubmit the same frame. If the resubmitted frame also fails,
            // false is returned without another retry.
            if (mfx_status == mfxStatus.MFX_ERR_DEVICE_LOST
                || mfx_status == mfxStatus.MFX_ERR_DEVICE_FAILED)
            {// reinit pipline and pass the frame again
                outputDevice.OnEncoderWarning(MFXStatusToString((int)mfx_status));

                mfx_status = qualelia_x_CEncodingPipeline_CloseCoding(pIntelPipeline);

                if (mfx_status != mfxStatus.MFX_ERR_NONE)
                {
                    outputDevice.OnEncoderError(MFXStatusToString((int)mfx_status));
                    return false;
                }

                mfx_status = qualelia_x_CEncodingPipeline_SetupCoding(pIntelPipeline, pIntelInputParams);

                if (mfx_status != mfxStatus.MFX_ERR_NONE)
                {
                    outputDevice.OnEncoderError(MFXStatusToString((int)mfx_status));
                    return false;
                }
                mfx_status = qualelia_x_CEncodingPipeline_EncodeFrame(
                pIntelPipeline, (byte*)pBuffer, timeStamp, (byte*)pNV12BufferUV);
            }
            
            return  mfx_status == mfxStatus.MFX_ERR_NONE;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool FlushBuffers(ref string errorMsg)
        {
            // errorMsg is cleared first so callers see an empty string on success.
            errorMsg = "";
            mfxStatus stat = qualelia_x_CEncodingPipeline_Flush(pIntelPipeline);

            // MFX_ERR_NOT_INITIALIZED is treated as success, so a pipeline with no open session
            // does not make the flush fail.
            if (stat != mfxStatus.MFX_ERR_NONE && stat != mfxStatus.MFX_ERR_NOT_INITIALIZED)
            {
                errorMsg = MFXStatusToString((int)stat);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flushes and then closes coding, only logging failures, so it never reports an error and
        /// can run before the first Initialize or more than once. Unmanaged memory is kept for
        /// reuse.
        /// </summary>
        public override unsafe void Deinitialize()
        {
            string s = "";
            if (!FlushBuffers(ref s))
            {
                qualeliaLogger.DebugFormat("Error flushing Intel encoder pipeline: {0}", s);
            }

            // Closing runs even if the flush failed.
            mfxStatus mfx_status = qualelia_x_CEncodingPipeline_CloseCoding(pIntelPipeline);
            if (mfx_status != mfxStatus.MFX_ERR_NOT_INITIALIZED && mfx_status != mfxStatus.MFX_ERR_NONE)
            {
                qualeliaLogger.DebugFormat("Error closing Intel encoder pipeline: {0}", MFXStatusToString((int)mfx_status));
            }
        }

        /* Converts the input mfxStatus to a readable string. The status is returned by the Intel encoder */
        public static string MFXStatusToString(int status)
        {
            // Each listed status goes through the Enc_MFX_Prefix format with its own localized
            // text. Any other code falls to default, which embeds the numeric value instead.
            switch (status)
            {
                case (int)mfxStatus.MFX_ERR_DEVICE_FAILED:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_DeviceFailed"));
                case (int)mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_UndefinedBehavior"));
                case (int)mfxStatus.MFX_ERR_INVALID_VIDEO_PARAM:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_InvalidVideoParam"));
                case (int)mfxStatus.MFX_ERR_INCOMPATIBLE_VIDEO_PARAM:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_IncompatibleVideoParam"));
                case (int)mfxStatus.MFX_ERR_DEVICE_LOST:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_DeviceLost"));
                case (int)mfxStatus.MFX_ERR_ABORTED:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_Aborted"));
                case (int)mfxStatus.MFX_ERR_MORE_SURFACE:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_MoreSurface"));
                case (int)mfxStatus.MFX_ERR_MORE_DATA:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_MoreData"));
                case (int)mfxStatus.MFX_ERR_NOT_FOUND:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_NotFound"));
                case (int)mfxStatus.MFX_ERR_NOT_INITIALIZED:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_NotInitialized"));
                case (int)mfxStatus.MFX_ERR_LOCK_MEMORY:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_LockMemory"));
                case (int)mfxStatus.MFX_ERR_INVALID_HANDLE:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_InvalidHandle"));
                case (int)mfxStatus.MFX_ERR_NOT_ENOUGH_BUFFER:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_NotEnoughBuffer"));
                case (int)mfxStatus.MFX_ERR_MEMORY_ALLOC:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_MemoryAlloc"));
                case (int)mfxStatus.MFX_ERR_UNSUPPORTED:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_Unsupported"));
                case (int)mfxStatus.MFX_ERR_NULL_PTR:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_NullPtr"));
                case (int)mfxStatus.MFX_ERR_UNKNOWN:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.GetString("Enc_MFX_Err_Unknown"));

                default:
                    return Localizer.Format("Enc_MFX_Prefix", Localizer.Format("Enc_MFX_Unknown", status));
            }
        }

        /// <summary>
        /// Only Dispose(true) frees unmanaged memory; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
