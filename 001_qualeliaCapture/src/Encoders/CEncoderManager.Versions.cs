using System;
using HwEncoders;

namespace qualelia.Capture.Encoders
{
    public partial class CEncoderManager
    {
        /// <summary>
        /// Version of the Intel media SDK the encoders run on (major in bits 16-23, minor in 0-7).
        /// </summary>
        public int GetIntelSDKVersion()
        {
            return EncoderDevice.IntelApiVersion;
        }
    }
}
