/*
 * Wraps a native NVIDIA encoder behind the CEncoder contract, using raw pointers to the native
 * encoder, its config, its buffer allocator and its frame sink. Validate screens an EncoderConfig,
 * EncodeFrame pushes frames and recovers once from a lost device by reopening with the same
 * pointers, and FlushBuffers forces an IDR frame. An integer state guards teardown: Deinitialize
 * proceeds only from state 2 or 4, passes through 3 while flushing and closing, and ends at 0.
 * NvStatusToString turns native status codes into localized text for logs and output device
 * callbacks.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using qualelia.Capture.Utility;
using qualelia.Logging;

#pragma warning disable 169
namespace qualelia.Capture.Encoders
{
    unsafe partial class CNvidiaEncoder : CEncoder, IDisposable
    {
        /// <summary>
        /// Changed with Interlocked so that concurrent Deinitialize calls cannot both tear down.
        /// The values 0 and 4 make FlushBuffers a no-op.
        /// </summary>
        private int state; // 0 is uninitialized
        private int iDisposed;
        
        /// <summary>
        /// Kept after opening so that EncodeFrame can reopen the encoder with the same config,
        /// allocator and sink.
        /// </summary>
        private _EncodeConfig * pInputParams;
        private CUnsafeLocalMemNvEncoder * pUnsafeLocal;
        private CUnsafeSharedMemNvEncoder * pUnsafeShared;
        
        private INvBufferAllocator * pUnmanagedEnc;
        private INvFrameSink * pSink;
        private CNvEncoder * pNvEncoder;

        private CNvidiaLogger * pNvLogger;

        /// <summary>
        /// Codes 1 to 25 each pick their own localized message, wrapped in the Enc_NV_Prefix
        /// format. Any other code, including 0, falls back to the generic message.
        /// </summary>
        public static string NvStatusToString(int status)
        {
            switch (status)
            {
                case 1:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_NoDevice"));
                case 2:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_UnsupportedDevice"));
                case 3:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidEncDevice"));
                case 4:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidDevice"));
                case 5:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_NotExist"));
                case 6:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidPtr"));
                case 7:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidEvent"));
                case 8:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidParam"));
                case 9:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidCall"));
                case 10:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_OutOfMemory"));
                case 11:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_NotInitialized"));
                case 12:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_UnsupportedParam"));
                case 13:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_LockBusy"));
                case 14:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_NotEnoughBuffer"));
                case 15:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_InvalidVersion"));
                case 16:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_MapFailed"));
                case 17:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_NeedMoreInput"));
                case 18:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_EncBusy"));
                case 19:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_EventNotRegistered"));
                case 20:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_Generic"));
                case 21:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_IncompClientKey"));
                case 22:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_Unimplemented"));
                case 23:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_ResRegistrationFailed"));
                case 24:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_ResNotRegistered"));
                case 25:
                    return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_ResNotMapped"));
            }
            return Localizer.Format("Enc_NV_Prefix", Localizer.GetString("Enc_NV_Err_Generic"));
        }

        public override bool IsHWEncoder
        {
            // The MarshalAs U1 attributes in this class marshal bool as a single byte for native
            // callers.
            [return: MarshalAs(UnmanagedType.U1)] 
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which sets errormsg and is reported
        /// to cb through ReportSafe. errormsg is emptied first, so a config that passes leaves it
        /// empty.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        public override bool Validate(EncoderConfig encConfig, IWCFValidationCallback cb, ref string errormsg)
        {
            errormsg = String.Empty;
            // Only NV12, RGBA and I444 input is accepted.
            if ((int)encConfig.InputFourCC != (int) (FourCC.NV12) &&
                (int)encConfig.InputFourCC != (int) (FourCC.RGBA) &&
                (int)encConfig.InputFourCC != (int) (FourCC.I444))
            {
                string sError = Localizer.GetString("Enc_Err_InvalidInputFourCC");
                errormsg = sError;
                ReportSafe(cb, WCFValidationMessageType.Error, sError);
                return false;
            }
            if (encConfig.Width == 0)
            {
                string sError = Localizer.Format("Enc_Error_ZeroWidth", (UInt16)0);
                errormsg = sError;
                ReportSafe(cb, WCFValidationMessageType.Error, sError);
                return false;
            }
            if (encConfig.Height == 0)
            {
                string sError = Localizer.Format("Enc_Error_ZeroHeight", (UInt16)0);
                errormsg = sError;
                ReportSafe(cb, WCFValidationMessageType.Error, sError);
                return false;
            }

            // Both low-latency presets are rejected whatever the other settings are.
            if (encConfig.NvidiaPreset == NvPreset.LOW_LATENCY_HQ ||
                encConfig.NvidiaPreset == NvPreset.LOW_LATENCY_HP)
            {
                string sError = Localizer.GetString("Enc_Error_UnsupportedPreset");
                errormsg = sError;
                ReportSafe(cb, WCFValidationMessageType.Error, sError);
                return false;
            }

            // Bitrates are compared only for a customized preset under VBR_MINQP. For example,
            // Bitrate 8000 with NvidiaMaxBitrate 6000 fails, while equal values pass.
            if (encConfig.NvidiaCustomizedPreset)
            {
                if (encConfig.BitrateControl == BitrateControlType.VBR_MINQP &&
                    encConfig.Bitrate > encConfig.NvidiaMaxBitrate)
                {
                    string sError = Localizer.GetString("Enc_Error_InvalidBitrates");
                    errormsg = sError;
                    ReportSafe(cb, WCFValidationMessageType.Error, sError);
                    return false;
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)] 
        public override bool EncodeFrame(void * pBuffer, UInt64 timeStamp, void * pNV12BufferUV)
        {
            // The first attempt goes straight to the native encoder. Only
            // NV_ENC_ERR_DEVICE_NOT_EXIST starts recovery; any other failure just returns false.
            _NVENCSTATUS enc_status = _EncodeProcessFrame(pNvEncoder, pBuffer, timeStamp);
            if (enc_status == _NVENCSTATUS.NV_ENC_ERR_DEVICE_NOT_EXIST)
            {
                outputDevice.OnEncoderWarning(NvStatusToString((int)enc_status));
                // After warning the output device, the encoder is closed and reopened from the
                // stored config, allocator and sink pointers.
                _EncodeForceIDR(pNvEncoder);
                _EncodeClose(pNvEncoder);
                enc_status = _EncodeOpen(pNvEncoder, pInputParams, pUnmanagedEnc, pSink);
                if (enc_status != _NVENCSTATUS.NV_ENC_SUCCESS)
                {
                    // A failed reopen is reported as an error and the frame is dropped.
                    outputDevice.OnEncoderError(NvStatusToString((int)enc_status));
                    return false;
                }
                // The frame is retried once. If this also fails, the method returns false with no
                // further callback.
                enc_status = _EncodeProcessFrame(pNvEncoder, pBuffer, timeStamp);
            }
            return enc_status == _NVENCSTATUS.NV_ENC_SUCCESS;
        }

        [return: MarshalAs(UnmanagedType.U1)] 
        public override bool FlushBuffers(ref string errorMsg)
        {
            errorMsg = "";
            if (pNvEncoder != null)
            {
                // States 0 and 4 skip flushing and count as success.
                switch (state)
                {
                    case 0:
                    case 4:
                        break;
                    default:
                    {
                        _NVENCSTATUS status = _EncodeForceIDR(pNvEncoder);
                        switch (status)
                        {
                            case _NVENCSTATUS.NV_ENC_SUCCESS:
                            // An encoder that reports itself not initialized has nothing to flush,
                            // so this is treated as success too.
                            case _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED:
                                return true;
                            default:
                                errorMsg = NvStatusToString((int)status);
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        public override void Deinitialize()
        {
            // Only one caller can move state from 2 or from 4 to 3. Any other state, including a
            // teardown already running at 3, makes this a no-op. Because state is 3 during the
            // flush, FlushBuffers does force an IDR even when the encoder came from state 4.
            if (Interlocked.CompareExchange(ref state, 3, 2) == 2 ||
                Interlocked.CompareExchange(ref state, 3, 4) == 4)
            {
                string errorFlush = "";
                // Flush and close failures are logged rather than thrown, so teardown goes on to
                // close the encoder and reset state to 0.
                if (!FlushBuffers(ref errorFlush))
                {
                    qualeliaLogger.LogFormat(Level.Exception, "Error flushing NVIDIA encoder: {0}", errorFlush);
                }
                _NVENCSTATUS status = _EncodeClose(pNvEncoder);
                // A not-initialized result from close counts as a clean outcome, like success.
                if (status != _NVENCSTATUS.NV_ENC_ERR_ENCODER_NOT_INITIALIZED &&
                    status != _NVENCSTATUS.NV_ENC_SUCCESS)
                {
                    qualeliaLogger.LogFormat(Level.Exception, "Error closing NVIDIA encoder: {0}", NvStatusToString((int)status));
                }
                Interlocked.Exchange(ref state, 0); 
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // ReleaseEncoder runs only on the disposing path, not from a finalizer.
            if (disposing)
            {
                ReleaseEncoder();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
#pragma warning restore 169
