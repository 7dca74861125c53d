namespace brisaRia.Enums
{
    /// <summary>
    /// Video codings served; the value is the dynamic RTP payload type and the name the encoding
    /// name of the SDP rtpmap line.
    /// </summary>
    public enum VideoType
    {
        H264 = 96,
        H265 = 97
    }
}
