/*
 * Receives RTCP datagrams on a port and raises RtcpMessage with each payload. The receive loop
 * starts in the constructor, on a socket from the base class's CreateSocket, and repeats until an
 * exception ends it. ObjectDisposedException is ignored and anything else is logged. Dispose runs
 * the base disposal first and then waits for the loop task to finish.
 */
using System;
using System.Linq;
using qualelia.Logging;
using brisaRia.Interfaces;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net;

namespace brisaRia.RtpSessions
{
    public class RtpUdpControlSocket : RtpUdpBaseSocket, IUdpControlSocket
    {
        private Task _listening;
        public event EventHandler<byte[]> RtcpMessage;

        public RtpUdpControlSocket(int port) : base(port)
        {
            _listening = Listening();
        }

        private async Task Listening()
        {
            var localEP = new IPEndPoint(IPAddress.Any, this.Port);

            try
            {
                var socket = CreateSocket();
                while (true)
                {
                    // Subscribers get the raw datagram buffer before the debug line is logged.
                    UdpReceiveResult message = await socket.ReceiveAsync();

                    RtcpMessage?.Invoke(this, message.Buffer);

                    RtspLogger.Log(Level.Debug, string.Format("RtpUdpControlSocket.Listening(): Got RTCP message on port {0}", this.Port));
                }
            }
            catch (ObjectDisposedException)
            {
                // This exception is expected due to stopping the udpclient.
            }
            catch (Exception ex)
            {
                RtspLogger.Log(Level.Exception, "RtpUdpControlSocket.Listening(): " + ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The wait returns only once the loop has left through one of its catch blocks.
            if (disposing && _listening != null)
            {
                _listening.Wait();
                _listening.Dispose();
                _listening = null;
            }
        }
    }

}
