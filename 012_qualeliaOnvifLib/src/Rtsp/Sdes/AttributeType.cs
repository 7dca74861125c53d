namespace qualelia.OnvifLib.Rtsp.Sdes
{
    /// <summary>
    /// SDP attribute names (a=&lt;attribute&gt;), http://tools.ietf.org/html/rfc4566#section-6;
    /// Invalid for a name not listed here.
    /// </summary>
    internal enum AttributeType
    {
        Invalid,
        fmtp,
        rtpmap,
        framerate,
        recvonly,
        sendrecv,
        sendonly,
        control,
        cat,
        keywds,
        tool,
        ptime,
        orient,
        type,
        charset,
        sdplang,
        lang,
        quality,
        range,
        etag,
    }
}
