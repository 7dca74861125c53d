namespace brisaRia.Enums
{
    /// <summary>
    /// RTSP methods (RFC 2326 section 10), named as they are written on the wire so that the
    /// request parser can read them with Enum.Parse.
    /// </summary>
    public enum RtspMethod
    {
        UNKNOWN = 0,
        OPTIONS,
        DESCRIBE,
        ANNOUNCE,
        SETUP,
        PLAY,
        PAUSE,
        RECORD,
        REDIRECT,
        TEARDOWN,
        GET_PARAMETER,
        SET_PARAMETER
    }
}
