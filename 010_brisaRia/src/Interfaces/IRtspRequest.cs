using System;
using System.Collections.Generic;
using brisaRia.Enums;

namespace brisaRia.Interfaces
{
    public interface IRtspRequest
    {
        Uri RequestedUri { get; }
        RtspMethod Method { get; }
        string RtspVersion { get; }
        Dictionary<string, string> Header { get; }
        INetworkClient Client { get; }
        /// <summary>The camera named by the URI; null when there is none of that name.</summary>
        IMediaSource MediaSource { get; }
        /// <summary>Live or replay with its time range and speed; null when the URI has fewer than two path segments.</summary>
        IPlaybackParams PlaybackParams { get; }
        /// <summary>The parsed Transport header; null when the request has none.</summary>
        IRtpTransportSpecification TransportSpec { get; }
    }
}
