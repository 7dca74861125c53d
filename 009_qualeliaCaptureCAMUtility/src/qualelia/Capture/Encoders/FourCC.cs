namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Encoder input pixel layouts as four-character codes (first character in the low byte).
    /// </summary>
    public enum FourCC
    {
        Unknown = 0,
        NV12 = 0x3231564E,
        YUY2 = 0x32595559,
        RGBA = 0x41424752,
        I444 = 0x34343449,
    }
}
