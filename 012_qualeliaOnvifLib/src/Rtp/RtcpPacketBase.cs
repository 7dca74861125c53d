/*
 * Shared base of the RTCP packet classes: subclasses fill in the raw bytes and the sender SSRC,
 * and SendPacket writes those bytes to a UDP endpoint.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace qualelia.OnvifLib.Rtp
{
    class RtcpPacketBase
    {
        protected byte[] bytes;
        protected uint ssrcSender;

        /// <summary>
        /// Returns the number of bytes sent. It returns 0 when the client is null or the send
        /// throws, and in that case the exception is only logged.
        /// </summary>
        public int SendPacket(UdpClient client, IPEndPoint endPoint)
        {
            try
            {
                if (client != null)
                    return client.Send(bytes, bytes.Length, endPoint);
            }
            catch (Exception exc)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("Exception thrown @ RTCP SendPacket: {0}\r\n{1}", exc.Message, exc.StackTrace);
            }

            return 0;
        }

        public uint SSRC
        {
            get { return ssrcSender; }
        }

        public uint PacketSize
        {
            get { return (uint)bytes.Length; }
        }

        public byte[] Packet
        {
            get { return bytes; }
        }
    }
}
