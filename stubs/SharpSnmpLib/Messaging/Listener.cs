// Stands in for Lextm.SharpSnmpLib: the UDP listener of an agent - one socket per bound end point, each
// datagram parsed into a message and handed on through MessageReceived; answers go out of the same socket.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    public sealed class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(IPEndPoint sender, ISnmpMessage message, ListenerBinding binding)
        {
            Sender = sender;
            Message = message;
            Binding = binding;
        }

        public IPEndPoint Sender { get; }

        public ISnmpMessage Message { get; }

        internal ListenerBinding Binding { get; }
    }

    public sealed class ExceptionRaisedEventArgs : EventArgs
    {
        internal ExceptionRaisedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public sealed class PortInUseException : Exception
    {
        internal PortInUseException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public sealed class Listener : IDisposable
    {
        private readonly List<IPEndPoint> _endPoints = new List<IPEndPoint>();
        private readonly List<ListenerBinding> _bindings = new List<ListenerBinding>();
        private readonly object _lock = new object();

        public UserRegistry Users { get; set; } = new UserRegistry();

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public event EventHandler<ExceptionRaisedEventArgs> ExceptionRaised;

        public void AddBinding(IPEndPoint endpoint)
        {
            if (endpoint == null)
                throw new ArgumentNullException(nameof(endpoint));
            lock (_lock)
            {
                if (_bindings.Count > 0)
                    throw new InvalidOperationException("Cannot add a binding while the listener is active");
                _endPoints.Add(endpoint);
            }
        }

        /// <summary>Opens every binding; when one end point is taken, the ones already opened are closed again.</summary>
        internal void Start()
        {
            lock (_lock)
            {
                if (_bindings.Count > 0)
                    return;
                foreach (var endPoint in _endPoints)
                {
                    var binding = new ListenerBinding(this, endPoint);
                    try
                    {
                        binding.Open();
                    }
                    catch (SocketException ex)
                    {
                        StopBindings();
                        if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                            throw new PortInUseException($"Endpoint {endPoint} is already in use", ex);
                        throw;
                    }
                    _bindings.Add(binding);
                }
                foreach (var binding in _bindings)
                    binding.StartReceiving();
            }
        }

        /// <summary>
        /// Start and Stop are internal in this stub, while the library's Listener offers them as
        /// public methods.
        /// </summary>
        internal void Stop()
        {
            lock (_lock)
                StopBindings();
        }

        private void StopBindings()
        {
            foreach (var binding in _bindings)
                binding.Close();
            _bindings.Clear();
        }

        public void Dispose()
        {
            Stop();
        }

        internal void OnDatagram(ListenerBinding binding, byte[] datagram, IPEndPoint sender)
        {
            SnmpMessage message;
            try
            {
                message = SnmpMessage.Decode(datagram);
                if (message.Version == VersionCode.V3)
                    message.Privacy = Users?.Find(message.UserName) ?? DefaultPrivacyProvider.NoAuth;
            }
            catch (Exception ex)
            {
                OnException(ex);
                return;
            }
            MessageReceived?.Invoke(this, new MessageReceivedEventArgs(sender, message, binding));
        }

        internal void OnException(Exception ex)
        {
            ExceptionRaised?.Invoke(this, new ExceptionRaisedEventArgs(ex));
        }
    }

    /// <summary>One UDP socket of the listener with its receiving thread.</summary>
    internal sealed class ListenerBinding
    {
        private readonly Listener _listener;
        private Socket _socket;
        private volatile bool _closed;

        public ListenerBinding(Listener listener, IPEndPoint endPoint)
        {
            _listener = listener;
            EndPoint = endPoint;
        }

        public IPEndPoint EndPoint { get; }

        public void Open()
        {
            _socket = new Socket(EndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                if (EndPoint.AddressFamily == AddressFamily.InterNetworkV6)
                    _socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, true);
                _socket.Bind(EndPoint);
            }
            catch
            {
                _socket.Close();
                throw;
            }
        }

        public void StartReceiving()
        {
            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "SNMP listener " + EndPoint };
            thread.Start();
        }

        private void ReceiveLoop()
        {
            var buffer = new byte[65536];
            while (!_closed)
            {
                EndPoint remote = new IPEndPoint(EndPoint.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                int count;
                try
                {
                    count = _socket.ReceiveFrom(buffer, ref remote);
                }
                catch (Exception ex)
                {
                    if (_closed)
                        return;
                    if (ex is SocketException se && se.SocketErrorCode == SocketError.ConnectionReset)
                        continue;
                    _listener.OnException(ex);
                    return;
                }
                var datagram = new byte[count];
                Array.Copy(buffer, datagram, count);
                try
                {
                    _listener.OnDatagram(this, datagram, (IPEndPoint)remote);
                }
                catch (Exception ex)
                {
                    _listener.OnException(ex);
                }
            }
        }

        public void SendResponse(byte[] bytes, IPEndPoint receiver)
        {
            if (_closed)
                return;
            try
            {
                _socket.SendTo(bytes, receiver);
            }
            catch (ObjectDisposedException)
            {
                // closed meanwhile
            }
        }

        public void Close()
        {
            _closed = true;
            _socket?.Close();
        }
    }
}
