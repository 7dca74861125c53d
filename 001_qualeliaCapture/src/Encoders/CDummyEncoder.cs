/*
 * Acts as an encoder that does no encoding. Every validation, initialization, frame and flush call
 * reports success without touching its inputs, and Deinitialize does nothing. Only Initialize has
 * an effect: it replaces the stored config.
 */
using System;
using System.Runtime.InteropServices;
using qualelia.Capture;
using System.Security.Permissions;

using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

namespace qualelia.Capture.Encoders
{
    class CDummyEncoder : CEncoder
    {
        public CDummyEncoder(IEncOutputDevice ccam)
            : base(ccam)
        {
        }

        public override bool IsHWEncoder { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Validate(EncoderConfig encConfig, IWCFValidationCallback cb, ref string errormsg)
        {
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Initialize(EncoderConfig encConfig, IWCFValidationCallback cb)
        {
            // Building a new EncoderConfig from the argument makes the base EncType and Config
            // properties reflect the last Initialize call.
            config = new EncoderConfig(encConfig);
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool EncodeFrame(void* pBuffer, UInt64 timeStamp, void* pNV12BufferUV)
        {
            // The frame is neither read nor forwarded to the output device.
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool FlushBuffers(ref string errorMsg)
        {
            return true;
        }

        public override void Deinitialize() { }
    }
}
