namespace qualelia.OnvifLib.Rtsp.Sdes
{
    /// <summary>
    /// Picture size of a media section, read from its format parameters.
    /// </summary>
    internal interface IMediaDescription
    {
        int Width { get; }

        int Height { get; }
    }
}
