namespace qualelia.CaptureCAM.Utility
{
    /// <summary>Error codes met when the player's COM control is created.</summary>
    public static class PlayerController
    {
        /// <summary>HRESULT of a COM class that is not registered (the player is not installed).</summary>
        public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
    }
}
