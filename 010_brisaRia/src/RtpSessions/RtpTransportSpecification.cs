/*
 * Describes a session's RTP transport. The constructor reserves two server ports, RTP then RTCP,
 * and sets the mode to PLAY; the address and client-port lists start empty.
 */
using brisaRia.Enums;
using brisaRia.Interfaces;
using System.Collections.Generic;
using System.Net;

namespace brisaRia.RtpSessions
{
    public class RtpTransportSpecification : IRtpTransportSpecification
    {
        public IList<IPAddress> SrcAddresses { get; } = new List<IPAddress>();
        public IList<int> ServerPorts { get; } = new List<int>();
        public IList<IPAddress> DestAddresses { get; } = new List<IPAddress>();
        public IList<int> ClientPorts { get; } = new List<int>();

        public RtpTransportSpecification()
        {
            //allocate rtp port
            int rtpPort = RtpUdpBaseSocket.GetFirstAvailablePortNum();
            // The allocator moves past each port it hands out, so this second call returns a
            // different port, or -1 when none is free, which SETUP then rejects.
            int rtcpPort = RtpUdpBaseSocket.GetFirstAvailablePortNum();

            ServerPorts.Add(rtpPort);
            ServerPorts.Add(rtcpPort);
            Mode = RtpTransportMode.PLAY;
        }
        public LowerTransportType LowerTransportType { get; set; }
        public RtpTransportMode Mode { get; set; }
        public RtpTransmissionType TransmissionType { get; set; }
    }
}
