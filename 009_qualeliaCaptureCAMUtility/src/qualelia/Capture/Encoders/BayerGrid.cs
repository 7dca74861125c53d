namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Bayer pattern of the encoder input; NoBayer (0) for frames that need no demosaicing.
    /// </summary>
    public enum BayerGrid
    {
        NoBayer = 0,
        GR = 1,
        RG = 2,
        GB = 3,
        BG = 4,
    }
}
