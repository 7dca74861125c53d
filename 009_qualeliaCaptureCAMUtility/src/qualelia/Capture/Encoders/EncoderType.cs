namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// The encoder back-end of a GigE camera (CEncoderManager.CreateEncoder). The configuration
    /// screens name the same values IntelHardware, NvidiaHardware, NVIDIA_NvEnc and DummyNoEnc.
    /// </summary>
    public enum EncoderType
    {
        None = 0,
        Dummy = 1,
        DummyNoEnc = Dummy,
        Intel = 2,
        IntelHardware = Intel,
        Nvidia = 3,
        NvidiaHardware = Nvidia,
        NVIDIA_NvEnc = Nvidia,
        CPU_HEVC = 4,
    }
}
