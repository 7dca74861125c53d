/*
 * Sends RTP packets through a UDP client created once from the base class's CreateSocket. SendData
 * sends the whole array to the endpoint and returns the byte count reported by UdpClient.Send.
 */
using brisaRia.Interfaces;
using System.Net.Sockets;
using System.Net;

namespace brisaRia.RtpSessions
{
    public class RtpUdpDataSocket : RtpUdpBaseSocket, IUdpDataSocket
    {
        private UdpClient _socket;

        public RtpUdpDataSocket(int port) : base(port)
        {
            _socket = CreateSocket();
        }

        public int SendData(byte[] data, IPEndPoint dest)
        {
            return _socket.Send(data, data.Length, dest);
        }
    }
}
