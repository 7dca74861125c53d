// The native half of the Intel encoder (the media pipeline glue of the mixed-mode original):
// the pipeline, its input parameters and the local/shared memory output objects, backed by the
// hardware encoder stand-in (stubs/HwEncoders).
using System;
using HwEncoders;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Status codes returned by the pipeline functions below: zero is success and every error is
    /// negative.
    /// </summary>
    enum mfxStatus
    {
        MFX_ERR_NONE = 0,
        MFX_ERR_UNKNOWN = -1,
        MFX_ERR_NULL_PTR = -2,
        MFX_ERR_UNSUPPORTED = -3,
        MFX_ERR_MEMORY_ALLOC = -4,
        MFX_ERR_NOT_ENOUGH_BUFFER = -5,
        MFX_ERR_INVALID_HANDLE = -6,
        MFX_ERR_LOCK_MEMORY = -7,
        MFX_ERR_NOT_INITIALIZED = -8,
        MFX_ERR_NOT_FOUND = -9,
        MFX_ERR_MORE_DATA = -10,
        MFX_ERR_MORE_SURFACE = -11,
        MFX_ERR_ABORTED = -12,
        MFX_ERR_DEVICE_LOST = -13,
        MFX_ERR_INCOMPATIBLE_VIDEO_PARAM = -14,
        MFX_ERR_INVALID_VIDEO_PARAM = -15,
        MFX_ERR_UNDEFINED_BEHAVIOR = -16,
        MFX_ERR_DEVICE_FAILED = -17,
    }

    /// <summary>
    /// Filled field by field from an EncoderConfig by ConfigToIntelParams. SetupCoding passes only
    /// width, height, fourCC and gopSize on to the device.
    /// </summary>
    struct sInputParams
    {
        public int width;
        public int height;
        public int fourCC;
        public int bitrate;
        public int rateControl;
        public int framerate;
        public int gopSize;
        public int targetUsage;
        public int asyncDepth;
        public int impl;
        public int color;
    }

    /// <summary>
    /// Both fields are GCHandle values from NativeHeap.Pin, which NativeHeap.Get turns back into
    /// objects. device is set in the constructor; sink is copied from the output object in Init.
    /// </summary>
    struct CEncodingPipeline
    {
        public IntPtr device;   // HwEncoders.EncoderDevice
        public IntPtr sink;     // EncodedFrameSink of the open session
    }

    /// <summary>
    /// The three output object layouts share one field order. This lets Init read sink through an
    /// IUnsafeIntelEncoderBase pointer whichever concrete object it was given.
    /// </summary>
    struct IUnsafeIntelEncoderBase { public int vtbl; public int sinkVtbl; public IntPtr sink; }
    struct CUnsafeSharedMemIntelEncoder { public int vtbl; public int sinkVtbl; public IntPtr sink; }
    struct CUnsafeLocalMemIntelEncoder { public int vtbl; public int sinkVtbl; public IntPtr sink; }
    struct IFrameSink { public int vtbl; }
    struct IBufferAllocator { public int vtbl; }

    unsafe partial class CIntelEncoder
    {
        /// <summary>
        /// Allocates zero-filled native blocks for the parameters and the pipeline and gives the
        /// pipeline a new EncoderDevice. No sink handle is set yet, so SetupCoding returns
        /// MFX_ERR_NOT_INITIALIZED until Init has copied one in.
        /// </summary>
        public CIntelEncoder(IEncOutputDevice ccam)
            : base(ccam)
        {
            pIntelInputParams = (sInputParams*)@new(48u);
            pIntelPipeline = (CEncodingPipeline*)@new(528u);
            pIntelPipeline->device = NativeHeap.Pin(new EncoderDevice());
            pUnmanagedEnc = null;
        }

        static void* @new(uint size) { return NativeHeap.Alloc(size); }
        static void delete(void* p, uint size) { NativeHeap.Free(p); }

        /// <summary>
        /// Copies every field of the configuration: enums are stored as their int values, and the
        /// Color flag as 1 or 0.
        /// </summary>
        static void ConfigToIntelParams(EncoderConfig encConfig, sInputParams* p)
        {
            p->width = encConfig.Width;
            p->height = encConfig.Height;
            p->fourCC = (int)encConfig.InputFourCC;
            p->bitrate = encConfig.Bitrate;
            p->rateControl = (int)encConfig.BitrateControl;
            p->framerate = encConfig.Framerate;
            p->gopSize = encConfig.GopSize;
            p->targetUsage = encConfig.TargetUsage;
            p->asyncDepth = encConfig.AsyncDepth;
            p->impl = (int)encConfig.Impl;
            p->color = encConfig.Color ? 1 : 0;
        }

        /// <summary>
        /// The shared memory object's sink uses local false, so frames go through named task
        /// buffers. The local object's sink uses local true, so frames go to the device by pointer.
        /// </summary>
        static void qualelia_x_CUnsafeSharedMemIntelEncoder_ctor(CUnsafeSharedMemIntelEncoder* p, IEncOutputDevice device)
        {
            p->sink = NativeHeap.Pin(new EncodedFrameSink(device, false));
        }

        static void qualelia_x_CUnsafeLocalMemIntelEncoder_ctor(CUnsafeLocalMemIntelEncoder* p, ILocalEncOutputDevice device)
        {
            p->sink = NativeHeap.Pin(new EncodedFrameSink(device, true));
        }

        /// <summary>
        /// Closes the session first, while the device handle still resolves, then frees that handle
        /// and zeroes it. A second call therefore finds no device and does nothing more.
        /// </summary>
        static void qualelia_x_CEncodingPipeline_sdtor(CEncodingPipeline* p)
        {
            qualelia_x_CEncodingPipeline_CloseCoding(p);
            NativeHeap.Unpin(ref p->device);
        }

        /// <summary>
        /// True once the constructor has set a device handle; false for a null pipeline or after
        /// the destructor has zeroed the handle.
        /// </summary>
        static bool qualelia_x_CEncodingPipeline_IsHWEncoder(CEncodingPipeline* p)
        {
            return p != null && p->device != IntPtr.Zero;
        }

        /// <summary>
        /// Five device statuses have a matching code; any other status becomes MFX_ERR_UNKNOWN.
        /// </summary>
        static mfxStatus ToMfx(DeviceStatus s)
        {
            switch (s)
            {
                case DeviceStatus.Ok: return mfxStatus.MFX_ERR_NONE;
                case DeviceStatus.NotInitialized: return mfxStatus.MFX_ERR_NOT_INITIALIZED;
                case DeviceStatus.InvalidParam: return mfxStatus.MFX_ERR_INVALID_VIDEO_PARAM;
                case DeviceStatus.Unsupported: return mfxStatus.MFX_ERR_UNSUPPORTED;
                case DeviceStatus.NullPointer: return mfxStatus.MFX_ERR_NULL_PTR;
            }
            return mfxStatus.MFX_ERR_UNKNOWN;
        }

        /// <summary>
        /// Rejects any null pointer with MFX_ERR_NULL_PTR. It then takes the sink handle from the
        /// allocator object through the shared layout and opens the device; pSink is checked but
        /// never read.
        /// </summary>
        static mfxStatus qualelia_x_CEncodingPipeline_Init(CEncodingPipeline* p, sInputParams* pParams, IBufferAllocator* pAllocator, IFrameSink* pSink)
        {
            if (p == null || pParams == null || pAllocator == null || pSink == null)
                return mfxStatus.MFX_ERR_NULL_PTR;
            p->sink = ((IUnsafeIntelEncoderBase*)pAllocator)->sink;
            return qualelia_x_CEncodingPipeline_SetupCoding(p, pParams);
        }

        /// <summary>
        /// Fails with MFX_ERR_NOT_INITIALIZED when either handle does not resolve. Otherwise the
        /// device opens with the sink's OnFrame as the callback for encoded frames.
        /// </summary>
        static mfxStatus qualelia_x_CEncodingPipeline_SetupCoding(CEncodingPipeline* p, sInputParams* pParams)
        {
            EncoderDevice device = NativeHeap.Get<EncoderDevice>(p->device);
            EncodedFrameSink sink = NativeHeap.Get<EncodedFrameSink>(p->sink);
            if (device == null || sink == null)
                return mfxStatus.MFX_ERR_NOT_INITIALIZED;
            return ToMfx(device.Open(pParams->width, pParams->height, pParams->fourCC, pParams->gopSize, sink.OnFrame));
        }

        /// <summary>
        /// pUV is passed through unchanged. A null pipeline or a freed device gives
        /// MFX_ERR_NOT_INITIALIZED.
        /// </summary>
        static mfxStatus qualelia_x_CEncodingPipeline_EncodeFrame(CEncodingPipeline* p, byte* pBuffer, ulong timeStamp, byte* pUV)
        {
            EncoderDevice device = p == null ? null : NativeHeap.Get<EncoderDevice>(p->device);
            if (device == null)
                return mfxStatus.MFX_ERR_NOT_INITIALIZED;
            return ToMfx(device.Encode(pBuffer, timeStamp, pUV));
        }

        static mfxStatus qualelia_x_CEncodingPipeline_Flush(CEncodingPipeline* p)
        {
            EncoderDevice device = p == null ? null : NativeHeap.Get<EncoderDevice>(p->device);
            if (device == null)
                return mfxStatus.MFX_ERR_NOT_INITIALIZED;
            return ToMfx(device.Flush());
        }

        /// <summary>
        /// The sink is closed, which unmaps and deletes its task buffers, only when the device
        /// closed successfully and a sink handle exists.
        /// </summary>
        static mfxStatus qualelia_x_CEncodingPipeline_CloseCoding(CEncodingPipeline* p)
        {
            EncoderDevice device = p == null ? null : NativeHeap.Get<EncoderDevice>(p->device);
            if (device == null)
                return mfxStatus.MFX_ERR_NOT_INITIALIZED;
            mfxStatus status = ToMfx(device.Close());
            EncodedFrameSink sink = NativeHeap.Get<EncodedFrameSink>(p->sink);
            if (status == mfxStatus.MFX_ERR_NONE && sink != null)
                sink.Close();
            return status;
        }
    }
}
