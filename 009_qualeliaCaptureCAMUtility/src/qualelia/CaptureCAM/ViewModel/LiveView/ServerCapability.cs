namespace qualelia.CaptureCAM.ViewModel.LiveView
{
    /// <summary>
    /// Positions in the capability array (bool[]) a recording server answers to
    /// CCDiagnoseType.GetCaps; a position past the end of the answer counts as not supported.
    /// Read by number elsewhere: 0 generating MIB files (the SNMP server), 11 licence option 8.
    /// </summary>
    public enum ServerCapability
    {
        SnmpServer = 0,
        RtspServer = 1,
        LivePriority = 2,
        TimeSync = 3,
        GlobalCameraSettings = 4,
        CanChangeDefaultStorageDir = 5,
        RetrieveFile = 6,
        GeneralServerSettings = 7,
        AcceptingDisplaySettings = 8,
        SAC_IN_SIGNALS = 9,
        CtStorage = 10,
        ServercapQuery = 12,
        Count = 13
    }
}
