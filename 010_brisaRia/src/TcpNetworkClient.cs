/*
 * Wraps an accepted TcpClient as an INetworkClient, exposing its stream, its remote endpoint and
 * an Id built from address and port. When the socket reports it is no longer connected,
 * IsConnected and GetStream open a new outgoing TcpClient to that same endpoint and use it from
 * then on.
 */
using brisaRia.Interfaces;
using System;
using System.Net;
using System.Net.Sockets;

namespace brisaRia
{
    public class TcpNetworkClient : INetworkClient, IDisposable
    {
        TcpClient _client;
        NetworkStream _stream;

        public TcpNetworkClient(TcpClient client)
        {
            _client = client;
            _stream = _client.GetStream();

            ClientEndPoint = _client.Client.RemoteEndPoint as IPEndPoint;
            Id = ClientEndPoint.Address.ToString() + "+" + ClientEndPoint.Port.ToString();
        }

        public string Id { get; }
        public IPEndPoint ClientEndPoint { get; }

        public bool IsConnected
        {
            get
            {
                Reconnect();
                return _client.Connected;
            }
        }

        void Reconnect()
        {
            if (_client.Connected)
                return;

            _client = new TcpClient();
            _client.Connect(ClientEndPoint);
        }

        public NetworkStream GetStream()
        {
            Reconnect();
            _stream = _client.GetStream();
            return _stream;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the current stream and closes the current client, which are the replacement
        /// objects if a reconnect has happened.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _stream?.Dispose();
            _client?.Close();
        }

        ~TcpNetworkClient()
        {
            Dispose(false);
        }
    }
}
