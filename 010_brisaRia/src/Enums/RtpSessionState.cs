namespace brisaRia.Enums
{
    /// <summary>RTSP session states (RFC 2326 appendix A.2).</summary>
    public enum RtpSessionState
    {
        Init,
        Ready,
        Playing,
        Disposed
    }
}
