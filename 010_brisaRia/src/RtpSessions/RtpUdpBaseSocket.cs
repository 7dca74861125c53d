/*
 * Base for the RTP and RTCP UDP sockets. Each instance lazily opens one UdpClient bound to
 * LocalAddress and its port with fixed buffer sizes; Close, Dispose and the finalizer all release
 * it. A static, lock-guarded allocator hands out server ports by scanning a 1000-port window from
 * a rolling cursor that starts at 50000, skipping ports that have an active UDP listener.
 */
using qualelia.CaptureCAM.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace brisaRia.RtpSessions
{
    /// <summary>
    /// Wraps UdpClient.
    /// </summary>
    public abstract class RtpUdpBaseSocket : IDisposable
    {
        public const int FIRST_UDP_PORT = 50000;
        public const int MAX_UDP_PORT_PLUS_ONE = 65536;
        public const int UDP_PORTS_RANGE_SIZE = 1000;
        public const int RECEIVE_BUFF_SIZE = 100 * 1024; 
        public const int SEND_BUFF_SIZE = 64 * 1024;
        /// <summary>
        /// Rolling cursor shared by all callers; it is read and written only inside _lockPort.
        /// </summary>
        private static int _currFirstPort = FIRST_UDP_PORT;
        private UdpClient _rtpSocket;
        private static readonly object _lockPort = new object();

        protected RtpUdpBaseSocket(int port)
        {
            Port = port;
        }

        public int Port { get;}

        /// <summary>Address the sockets are bound to; any address unless the server sets it.</summary>
        public static IPAddress LocalAddress { get; set; } = IPAddress.Any;

        protected UdpClient CreateSocket()
        {
            // The socket is created on the first call and reused afterwards, so later calls return
            // the same client.
            if (_rtpSocket == null)
            {
                _rtpSocket = new UdpClient(new IPEndPoint(LocalAddress, Port));
                RtspLogger.Log(qualelia.Logging.Level.Debug, $"RtpUdpBaseSocket.CreateSocket(): UDP socket on port {Port} is opened.");
                _rtpSocket.Client.ReceiveBufferSize = RECEIVE_BUFF_SIZE;
                _rtpSocket.Client.SendBufferSize = SEND_BUFF_SIZE;
            }
            return _rtpSocket;
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Setting the client to null makes a second Close or Dispose do nothing.
            if (_rtpSocket != null)
            {
                _rtpSocket.Close();
                _rtpSocket = null;
                RtspLogger.Log(qualelia.Logging.Level.Debug, $"RtpUdpBaseSocket.CloseSocket(): UDP socket on port {Port} is closed.");
            }
        }

        ~RtpUdpBaseSocket()
        {
            Dispose(false);
        }

        public static int GetFirstAvailablePortNum()
        {
            int port;

            lock (_lockPort)
            {
                // collect the ports of active udp listeners
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

                // Only ports with a listener at this moment count as used, so a port handed out
                // but not yet bound can be returned again once the cursor wraps.
                IPEndPoint[] udpEndPoints = ipGlobalProperties.GetActiveUdpListeners();

                var usedPorts = new HashSet<int>();

                foreach (IPEndPoint endPoint in udpEndPoints)
                {
                    usedPorts.Add(endPoint.Port);
                }

                for (int i = _currFirstPort; i < _currFirstPort + UDP_PORTS_RANGE_SIZE; i++)
                {
                    // Indexes past 65535 wrap back into the range starting at 50000. For example,
                    // with the cursor at 65000, i = 65600 maps to 65600 % 65536 + 50000 = 50064.
                    int actualPort = (i < MAX_UDP_PORT_PLUS_ONE) ? i : i % MAX_UDP_PORT_PLUS_ONE + FIRST_UDP_PORT;
                    if (!usedPorts.Contains(actualPort))
                    {
                        _currFirstPort = actualPort + 1;
                        return actualPort;
                    }
                }

                // When all 1000 candidates are taken, the cursor moves a full window ahead,
                // wrapping the same way, and -1 is returned.
                _currFirstPort += UDP_PORTS_RANGE_SIZE;
                if (_currFirstPort >= MAX_UDP_PORT_PLUS_ONE)
                {
                    _currFirstPort = _currFirstPort % MAX_UDP_PORT_PLUS_ONE + FIRST_UDP_PORT;
                }
                port = -1;
            }

            return port;
        }
    }
}
