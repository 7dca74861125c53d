namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Rate control of an encoder; Cbr/ConstBitrate and Vbr/VBR name the same modes.
    /// </summary>
    public enum BitrateControlType
    {
        SystemDefault = 0,
        DontCare = SystemDefault,
        ConstBitrate = 1,
        Cbr = ConstBitrate,
        VBR = 2,
        Vbr = VBR,
        VBR_MINQP = 3,
        ConstQPMode = 4,
        NotConfigured = 5,
    }
}
