using System.Collections.Generic;
using brisaRia.Enums;

namespace brisaRia.Interfaces
{
    public interface IRtpTransportSpecification
    {
        /// <summary>RTP and RTCP port of the client.</summary>
        IList<int> ClientPorts { get; }
        /// <summary>RTP and RTCP port of the server; -1 where none was free.</summary>
        IList<int> ServerPorts { get; }
        LowerTransportType LowerTransportType { get; set; }
        RtpTransportMode Mode { get; set; }
        RtpTransmissionType TransmissionType { get; set; }
    }
}
