namespace brisaRia.Enums
{
    /// <summary>
    /// RTSP status codes (RFC 2326 section 7.1.1); the name is sent as the reason phrase.
    /// </summary>
    public enum RtspReturnCode
    {
        OK = 200,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        MethodNotAllowed = 405,
        SessionNotFound = 454,
        MethodNotValidInThisState = 455,
        HeaderFieldNotValidForResource = 456,
        UnsupportedTransport = 461,
        NotImplemented = 501,
        /// <summary>No live session slot is free.</summary>
        NoLicenseAvailable = 503,
        RTSPVersionNotSupported = 505
    }
}
