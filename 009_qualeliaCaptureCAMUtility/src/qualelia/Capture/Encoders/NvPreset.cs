namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// NVIDIA encoder preset; LowLatencyHP/LOW_LATENCY_HP/LOW_LATENCY_HIGH_PERFORMANCE and
    /// LowLatencyHQ/LOW_LATENCY_HQ name the same presets.
    /// </summary>
    public enum NvPreset
    {
        Default = 0,
        HP = 1,
        HQ = 2,
        Lossless = 3,
        LOW_LATENCY_HP = 4,
        LowLatencyHP = LOW_LATENCY_HP,
        LOW_LATENCY_HIGH_PERFORMANCE = LOW_LATENCY_HP,
        LOW_LATENCY_HQ = 5,
        LowLatencyHQ = LOW_LATENCY_HQ,
        Custom = 6,
        NotConfigured = 7,
    }
}
