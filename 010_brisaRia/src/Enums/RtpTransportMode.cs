namespace brisaRia.Enums
{
    /// <summary>The mode parameter of the Transport header.</summary>
    public enum RtpTransportMode
    {
        PLAY,
        RECORD
    }
}
