/*
 * Turns the lines of one RTSP request into an IRtspRequest. The start line supplies the method,
 * URI and protocol version, and the remaining lines become a header dictionary. The URI and the
 * Transport header go to injected parsers, which build the media source, the playback parameters
 * and the transport spec. Any failure is logged and yields null, and RtspServer.ProcessRequest
 * closes the connection on a null result.
 */
using brisaRia.Enums;
using brisaRia.Interfaces;
using brisaRia.Requests;
using qualelia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace brisaRia
{
    // See RFC section 6
    // http://www.iana.org/assignments/rtsp-parameters/rtsp-parameters.xml
    public class RtspRequestParser : IRtspRequestParser
    {
        readonly IVideoSourceUriParser _videoSourceUriParser;
        readonly IRtpTransportSpecParser _rtpTransportSpecParser;

        public RtspRequestParser(IVideoSourceUriParser videoSourceUriParser, IRtpTransportSpecParser rtpTransportSpecParser, IRtpSessionController rtpSessionController)
        {
            _videoSourceUriParser = videoSourceUriParser;
            _rtpTransportSpecParser = rtpTransportSpecParser;
        }

        public IRtspRequest TryParseRequest(INetworkClient client, string[] messageLines)
        {
            IRtspRequest request = null;
            try
            {
                string[] parts = messageLines[0].Split(' ');
                var pattern = new Regex(@"^RTSP\/(\d\.\d)", RegexOptions.Compiled);
                var match = pattern.Match(parts[2]);
                if (parts.Length < 3 || !match.Success)
                {
                    RtspLogger.Log(Level.Exception, String.Format("Start-line is not in correct format!"));
                    return null;
                }

                // Groups[0] is the whole match, so rtspVersion holds, for example, "RTSP/1.0"
                // rather than just "1.0".
                string rtspVersion = match.Groups[0].Value;

                // Matching ignores case. A name that is not in RtspMethod makes Enum.Parse throw
                // ArgumentException, which is caught below, rather than mapping to UNKNOWN.
                var method = (RtspMethod)Enum.Parse(typeof(RtspMethod), parts[0], true);
                if (method == RtspMethod.UNKNOWN)
                {
                    RtspLogger.Log(Level.Exception, String.Format("Unknown RTSP-method!"));
                    return null;
                }

                // Skip(1) passes only the header lines. The caller has already left out the blank
                // line that ends the request.
                if (!ParseHeaders(messageLines.Skip(1), out var headers))
                {
                    RtspLogger.Log(Level.Exception, String.Format("Request header isn't in correct format!"));
                    return null;
                }

                // Percent-escapes are decoded before parsing, and a URI that is not absolute
                // throws UriFormatException.
                var uri = new Uri(Uri.UnescapeDataString(parts[1]), UriKind.Absolute);


                var playbackParams = _videoSourceUriParser.TryExtractPlaybackParams(uri);
                // The transport spec is parsed only when a "Transport" header exists and is null
                // otherwise. The lookup is case-sensitive, so a lowercase "transport" key would
                // not match.
                request = new RtspRequest(uri, method, headers, rtspVersion, client,
                    _videoSourceUriParser.CreateMediaSourceFor(uri, playbackParams), playbackParams,
                    headers.ContainsKey("Transport") ?  _rtpTransportSpecParser.ParseV1(headers["Transport"]) : null);
            }
            catch (Exception ex)
            {
                RtspLogger.Log(Level.Exception, "RtspRequestParser.TryParseRequest(): " + ex.Message);
                return request;
            }
            return request;
        }

        /// <summary>
        /// Splits each line at its first colon into a trimmed key and value, and the method always
        /// returns true. For example, "CSeq: 2" gives key "CSeq" and value "2", while "Session:" is
        /// dropped because nothing follows the colon. Lines with no colon, or with a colon first,
        /// are also skipped. A repeated header name makes Add throw, and TryParseRequest catches
        /// that.
        /// </summary>
        private bool ParseHeaders(IEnumerable<string> messageLines, out Dictionary<string, string> header)
        {
            header = null;
            // With no header lines, header stays null even though the result is true.
            if (messageLines.Count() <= 0)
                return true;

            header = new Dictionary<string, string>();
            foreach (var line in messageLines)
            {
                var seperator = line.IndexOf(':');
                if (seperator > 0 && seperator + 1 < line.Length)
                {
                    var key = line.Substring(0, seperator);
                    var value = line.Substring(seperator + 1);
                    header.Add(key.Trim(), value.Trim());
                }
            }
            return true;
        }
    }
}
