namespace brisaRia.Enums
{
    /// <summary>The lower transport of the Transport header (RTP/AVP/UDP or RTP/AVP/TCP).</summary>
    public enum LowerTransportType
    {
        UDP,
        TCP
    }
}
