using System.Net;

namespace brisaRia.Interfaces
{
    public interface INetworkClient
    {
        /// <summary>"address+port" of the client's RTSP connection.</summary>
        string Id { get; }
        IPEndPoint ClientEndPoint { get; }
    }
}
