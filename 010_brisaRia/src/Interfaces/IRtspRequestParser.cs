namespace brisaRia.Interfaces
{
    public interface IRtspRequestParser
    {
        /// <summary>Reads the start line and headers of one request; null when they are not RTSP.</summary>
        IRtspRequest TryParseRequest(INetworkClient client, string[] messageLines);
    }
}
