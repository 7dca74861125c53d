namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// The implementation of the Intel media SDK the Intel encoder runs on (EncoderConfig.Impl,
    /// handed to the encoding pipeline as its number); EncoderLibDc (0) is the configuration
    /// screens' default.
    /// </summary>
    public enum SdkImplementation
    {
        EncoderLibDc = 0,
    }
}
