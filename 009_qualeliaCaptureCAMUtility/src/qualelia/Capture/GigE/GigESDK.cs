namespace qualelia.Capture.GigE
{
    /// <summary>
    /// The GigE SDK a camera is grabbed with. The parts name the same three SDKs differently:
    /// eBUS (ceBus, iStudio, EBUS, eBUSPlayer, GigEeBUS_Pleora), CVB (MegaCamCare, GigECVB_DALSA)
    /// and MIL (Matrox, GigECVB_Matrox).
    /// </summary>
    public enum GigESDK
    {
        Undetermined = 0,
        SDK_UNKNOWN = Undetermined,
        eBUS = 1,
        ceBus = eBUS,
        iStudio = eBUS,
        EBUS = eBUS,
        eBUSPlayer = eBUS,
        GigEeBUS_Pleora = eBUS,
        CVB = 2,
        MegaCamCare = CVB,
        GigECVB_DALSA = CVB,
        MIL = 3,
        Matrox = MIL,
        GigECVB_Matrox = MIL,
    }
}
