// The native half of the NVIDIA encoder (the NVENC session glue of the mixed-mode original):
// the session, its configuration and the local/shared memory output objects, backed by the
// hardware encoder stand-in (stubs/HwEncoders).
using System;
using HwEncoders;
using qualelia.Logging;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Status codes of the session functions: zero is success and every error is positive.
    /// </summary>
    enum _NVENCSTATUS
    {
        NV_ENC_SUCCESS = 0,
        NV_ENC_ERR_NO_ENCODE_DEVICE = 1,
        NV_ENC_ERR_UNSUPPORTED_DEVICE = 2,
        NV_ENC_ERR_INVALID_ENCODERDEVICE = 3,
        NV_ENC_ERR_INVALID_DEVICE = 4,
        NV_ENC_ERR_DEVICE_NOT_EXIST = 5,
        NV_ENC_ERR_INVALID_PTR = 6,
        NV_ENC_ERR_INVALID_EVENT = 7,
        NV_ENC_ERR_INVALID_PARAM = 8,
        NV_ENC_ERR_INVALID_CALL = 9,
        NV_ENC_ERR_OUT_OF_MEMORY = 10,
        NV_ENC_ERR_ENCODER_NOT_INITIALIZED = 11,
        NV_ENC_ERR_UNSUPPORTED_PARAM = 12,
        NV_ENC_ERR_LOCK_BUSY = 13,
        NV_ENC_ERR_NOT_ENOUGH_BUFFER = 14,
        NV_ENC_ERR_INVALID_VERSION = 15,
        NV_ENC_ERR_MAP_FAILED = 16,
        NV_ENC_ERR_NEED_MORE_INPUT = 17,
        NV_ENC_ERR_ENCODER_BUSY = 18,
        NV_ENC_ERR_EVENT_NOT_REGISTERD = 19,
        NV_ENC_ERR_GENERIC = 20,
    }

    /// <summary>
    /// Filled by Initialize from the EncoderConfig. _EncodeOpen passes only width, height, fourCC
    /// and gopSize on to the device.
    /// </summary>
    struct _EncodeConfig
    {
        public int width;
        public int height;
        public int fourCC;
        public int bitrate;
        public int maxBitrate;
        public int rateControl;
        public int preset;
        public int framerate;
        public int gopSize;
        public int deviceId;
    }

    /// <summary>
    /// Both fields are GCHandle values from NativeHeap.Pin. device is set in the constructor; sink
    /// is copied from the output object when the session opens.
    /// </summary>
    struct CNvEncoder { public IntPtr device; public IntPtr sink; }
    /// <summary>
    /// The two output objects and both interface views each hold a single sink handle at the same
    /// offset. Initialize can therefore cast the chosen output object to INvBufferAllocator and
    /// INvFrameSink, and _EncodeOpen can read sink through either view.
    /// </summary>
    struct CUnsafeLocalMemNvEncoder { public IntPtr sink; }
    struct CUnsafeSharedMemNvEncoder { public IntPtr sink; }
    struct INvBufferAllocator { public IntPtr sink; }
    struct INvFrameSink { public IntPtr sink; }
    struct CNvidiaLogger { public int level; }

    /// <summary>
    /// Version of the NVIDIA encoder API found on this machine (major above bit 4, minor in bits 0-3).
    /// </summary>
    static class NvUtil
    {
        /// <summary>
        /// Read from the hardware device class on every access; nothing is cached here.
        /// </summary>
        public static int Version { get { return EncoderDevice.NvApiVersion; } }
    }

    unsafe partial class CNvidiaEncoder
    {
        /// <summary>
        /// Allocates zero-filled blocks sized to each struct and gives the encoder a new
        /// EncoderDevice. state stays 0 and no output object exists until Initialize runs.
        /// </summary>
        public CNvidiaEncoder(IEncOutputDevice ccam)
            : base(ccam)
        {
            state = 0;
            pInputParams = (_EncodeConfig*)NativeHeap.Alloc((uint)sizeof(_EncodeConfig));
            pNvEncoder = (CNvEncoder*)NativeHeap.Alloc((uint)sizeof(CNvEncoder));
            pNvEncoder->device = NativeHeap.Pin(new EncoderDevice());
            pNvLogger = (CNvidiaLogger*)NativeHeap.Alloc((uint)sizeof(CNvidiaLogger));
        }

        /// <summary>
        /// Opens the session for the configuration; output goes to the device by pointer when it
        /// is a local consumer and shared memory is not asked for, otherwise through shared memory.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Initialize(EncoderConfig encConfig, IWCFValidationCallback cb)
        {
            // Deinitialize is called before the parameters and the output object are replaced, so
            // a repeated Initialize starts from a torn-down session.
            Deinitialize();
            config = new EncoderConfig(encConfig);

            pInputParams->width = config.Width;
            pInputParams->height = config.Height;
            pInputParams->fourCC = (int)config.InputFourCC;
            pInputParams->bitrate = config.Bitrate;
            pInputParams->maxBitrate = config.NvidiaMaxBitrate;
            pInputParams->rateControl = (int)config.BitrateControl;
            pInputParams->preset = (int)config.NvidiaPreset;
            pInputParams->framerate = config.Framerate;
            pInputParams->gopSize = config.GopSize;
            pInputParams->deviceId = config.NvidiaDeviceId;

            // Frees any previous output object and its sink handle before a new one is made, so
            // repeated Initialize calls do not pile them up.
            ReleaseOutput();
            ILocalEncOutputDevice lout = outputDevice as ILocalEncOutputDevice;
            // Example: UseSharedMemory false with a device that implements ILocalEncOutputDevice
            // takes the local path. UseSharedMemory false with any other device logs and reports a
            // warning, then uses shared memory. UseSharedMemory true uses shared memory with no
            // warning.
            if (!config.UseSharedMemory && lout != null)
            {
                pUnsafeLocal = (CUnsafeLocalMemNvEncoder*)NativeHeap.Alloc((uint)sizeof(CUnsafeLocalMemNvEncoder));
                pUnsafeLocal->sink = NativeHeap.Pin(new EncodedFrameSink(lout, true));
                pUnmanagedEnc = (INvBufferAllocator*)pUnsafeLocal;
            }
            else
            {
                if (!config.UseSharedMemory)
                {
                    string s = "The output device object does not implement ILocalEncOutputDevice: shared memory is used";
                    qualeliaLogger.Log(Level.Warning, s);
                    ReportSafe(cb, WCFValidationMessageType.Warning, s);
                }
                pUnsafeShared = (CUnsafeSharedMemNvEncoder*)NativeHeap.Alloc((uint)sizeof(CUnsafeSharedMemNvEncoder));
                pUnsafeShared->sink = NativeHeap.Pin(new EncodedFrameSink(outputDevice, false));
                pUnmanagedEnc = (INvBufferAllocator*)pUnsafeShared;
            }
            // The same object serves as both allocator and frame sink, since both views read the
            // sink handle from the same place.
            pSink = (INvFrameSink*)pUnmanagedEnc;

            // On failure the error text is logged and reported and state is left unchanged. The
            // output object stays allocated until the next Initialize or ReleaseEncoder frees it.
            _NVENCSTATUS status = _EncodeOpen(pNvEncoder, pInputParams, pUnmanagedEnc, pSink);
            if (status != _NVENCSTATUS.NV_ENC_SUCCESS)
            {
                string s = NvStatusToString((int)status);
                qualeliaLogger.DebugFormat("Initialize NVIDIA encoder FAILED: {0}", s);
                ReportSafe(cb, WCFValidationMessageType.Error, s);
                return false;
            }
            // State 2 marks an open session; it is written atomically with Interlocked.
            System.Threading.Interlocked.Exchange(ref state, 2);
            return true;
        }

        /// <summary>
        /// Each pointer is nulled after it is freed, so calling this again does nothing.
        /// </summary>
        void ReleaseOutput()
        {
            if (pUnsafeLocal != null)
            {
                NativeHeap.Unpin(ref pUnsafeLocal->sink);
                NativeHeap.Free(pUnsafeLocal);
                pUnsafeLocal = null;
            }
            if (pUnsafeShared != null)
            {
                NativeHeap.Unpin(ref pUnsafeShared->sink);
                NativeHeap.Free(pUnsafeShared);
                pUnsafeShared = null;
            }
            pUnmanagedEnc = null;
            pSink = null;
        }

        /// <summary>
        /// The Interlocked exchange on iDisposed lets only the first caller through. Order matters:
        /// Deinitialize runs while the device and sink handles still resolve, and only then are the
        /// output object, the device handle and the native blocks freed.
        /// </summary>
        void ReleaseEncoder()
        {
            if (System.Threading.Interlocked.Exchange(ref iDisposed, 1) != 0)
                return;
            Deinitialize();
            ReleaseOutput();
            if (pNvEncoder != null)
            {
                NativeHeap.Unpin(ref pNvEncoder->device);
                NativeHeap.Free(pNvEncoder);
                pNvEncoder = null;
            }
            NativeHeap.Free(pInputParams);
            pInputParams = null;
            NativeHeap.Free(pNvLogger);
            pNvLogger = null;
        }

        /// <summary>
        /// Five device statuses have a matching code; any other status becomes NV_ENC_ERR_GENERIC.
        /// </summary>
        static _NVENCSTATUS ToNv(DeviceStatus s)
        {
            switch (s)
            {
                case DeviceStatus.Ok: return _NVENCSTATUS.NV_ENC_SUCCESS;
                case DeviceStatus.NotInitialized: return _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED;
                case DeviceStatus.InvalidParam: return _NVENCSTATUS.NV_ENC_ERR_INVALID_PARAM;
                case DeviceStatus.Unsupported: return _NVENCSTATUS.NV_ENC_ERR_UNSUPPORTED_PARAM;
                case DeviceStatus.NullPointer: return _NVENCSTATUS.NV_ENC_ERR_INVALID_PTR;
            }
            return _NVENCSTATUS.NV_ENC_ERR_GENERIC;
        }

        /// <summary>
        /// Checks every pointer, then resolves the handles; a missing device gives
        /// NV_ENC_ERR_NO_ENCODE_DEVICE. The sink handle is stored in the encoder so that
        /// _EncodeClose can find it, and the device opens with the sink's OnFrame as its callback.
        /// </summary>
        static _NVENCSTATUS _EncodeOpen(CNvEncoder* enc, _EncodeConfig* cfg, INvBufferAllocator* alloc, INvFrameSink* sink)
        {
            if (enc == null || cfg == null || alloc == null || sink == null)
                return _NVENCSTATUS.NV_ENC_ERR_INVALID_PTR;
            EncoderDevice device = NativeHeap.Get<EncoderDevice>(enc->device);
            EncodedFrameSink frameSink = NativeHeap.Get<EncodedFrameSink>(sink->sink);
            if (device == null)
                return _NVENCSTATUS.NV_ENC_ERR_NO_ENCODE_DEVICE;
            enc->sink = sink->sink;
            return ToNv(device.Open(cfg->width, cfg->height, cfg->fourCC, cfg->gopSize, frameSink.OnFrame));
        }

        /// <summary>
        /// No second plane is passed. A null encoder or a freed device gives
        /// NV_ENC_ERR_ENCODER_NOT_INITIALIZED.
        /// </summary>
        static _NVENCSTATUS _EncodeProcessFrame(CNvEncoder* enc, void* pBuffer, ulong timeStamp)
        {
            EncoderDevice device = enc == null ? null : NativeHeap.Get<EncoderDevice>(enc->device);
            if (device == null)
                return _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED;
            return ToNv(device.Encode((byte*)pBuffer, timeStamp, null));
        }

        /// <summary>
        /// Needs an open device. It asks for a key frame and then flushes, returning the status of
        /// the flush.
        /// </summary>
        static _NVENCSTATUS _EncodeForceIDR(CNvEncoder* enc)
        {
            EncoderDevice device = enc == null ? null : NativeHeap.Get<EncoderDevice>(enc->device);
            if (device == null || !device.IsOpen)
                return _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED;
            device.ForceKeyFrame();
            return ToNv(device.Flush());
        }

        /// <summary>
        /// The sink is closed, which unmaps and deletes its task buffers, only when the device
        /// closed successfully.
        /// </summary>
        static _NVENCSTATUS _EncodeClose(CNvEncoder* enc)
        {
            EncoderDevice device = enc == null ? null : NativeHeap.Get<EncoderDevice>(enc->device);
            if (device == null)
                return _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED;
            _NVENCSTATUS status = ToNv(device.Close());
            EncodedFrameSink frameSink = NativeHeap.Get<EncodedFrameSink>(enc->sink);
            if (status == _NVENCSTATUS.NV_ENC_SUCCESS && frameSink != null)
                frameSink.Close();
            return status;
        }
    }
}
