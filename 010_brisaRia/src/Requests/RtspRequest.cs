/*
 * Holds one parsed RTSP request as values fixed at construction, so handlers read method, URI,
 * headers, client and the parsed source, playback and transport parts without re-parsing.
 */
using System;
using System.Collections.Generic;
using brisaRia.Enums;
using brisaRia.Interfaces;

namespace brisaRia.Requests
{
    public class RtspRequest : IRtspRequest
    {
        /// <summary>
        /// Nothing is checked here: MediaSource, PlaybackParams and TransportSpec may come in null,
        /// and Header keeps the caller's dictionary instance, so later changes to it show through.
        /// </summary>
        public RtspRequest(Uri requestedUri, RtspMethod method, Dictionary<string, string> header, string rtspVersion,
            INetworkClient client, IMediaSource mediaSource, IPlaybackParams playbackParams, IRtpTransportSpecification transportSpec)
        {
            RequestedUri = requestedUri;
            Method = method;
            Header = header;
            RtspVersion = rtspVersion;
            Client = client;
            MediaSource = mediaSource;
            PlaybackParams = playbackParams;
            TransportSpec = transportSpec;
        }

        public Uri RequestedUri { get; }
        public RtspMethod Method { get; }
        public string RtspVersion { get; }
        public Dictionary<string, string> Header { get; }
        public INetworkClient Client { get; }
        public IMediaSource MediaSource { get; }
        public IPlaybackParams PlaybackParams { get; }
        public IRtpTransportSpecification TransportSpec { get; }
    }
}
