/*
 * Builds the reply to a DESCRIBE request. A factory accepts only requests whose media source is an
 * H264 video source and that carry playback parameters; any other request gets an error reply.
 * CreateMessage writes the status line, a filtered subset of the inherited headers and the content
 * headers. CreateDataChars writes the SDP body from the source's URI, codec, frame rate, clock
 * rate and parameter sets. Content-Length comes from GetDataBytes, so the header reflects the
 * body.
 */
using System;
using System.Linq;
using System.Text;
using brisaRia.Abstracts;
using brisaRia.Enums;
using brisaRia.Interfaces;
using System.Globalization;

namespace brisaRia.Responses
{
    public class RtspDescribeResponse : RtspResponse
    {
        /// <summary>
        /// When false, the Session header is left out; the session passes false once it is
        /// disposed.
        /// </summary>
        bool _bIncludeSession;

        private RtspDescribeResponse(IRtspRequest parentRequest, bool includeSession) : base(parentRequest)
        {
            _bIncludeSession = includeSession;
        }

        public static IRtspResponse TryCreateDescribeResponse(IRtspRequest request, bool includeSession = true)
        {
            // A missing source, a non-video source or any codec other than H264 all give Not
            // Found.
            if (request.MediaSource == null || !(request.MediaSource is IVideoSource) || (request.MediaSource as IVideoSource).MediaType != VideoType.H264)
            {
                return new RtspErrorResponse(request, RtspReturnCode.NotFound, null, includeSession);
            }
            if (request.PlaybackParams == null)
            {
                return new RtspErrorResponse(request, RtspReturnCode.BadRequest, null, includeSession);
            }

            return new RtspDescribeResponse(request, includeSession);
        }

        protected override string CreateMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("{0} {1} {2}\r\n", RtspVersion, ((int)ReturnCode).ToString(), ReturnCode.ToString()));
            foreach (var item in Header)
            {
                // Only CSeq, Server and, when enabled, Session are copied from the inherited
                // headers; every other key is dropped.
                if (item.Key == "CSeq" || ((_bIncludeSession && item.Key == "Session") || item.Key == "Server" ))
                {
                    sb.Append(item.Key + ": " + item.Value + "\r\n");
                }
            }

            sb.Append("Content-Base: " + ParentRequest?.MediaSource?.Uri + "\r\n");
            sb.Append("Content-Type: application/sdp\r\n");
            sb.Append(String.Format("{0}: {1}\r\n", "Content-Length", Math.Max(0, GetDataBytes().Length)));
            sb.Append("\r\n");

            return sb.ToString();
        }

        protected override char[] CreateDataChars()
        {
            StringBuilder sb = new StringBuilder();
            IVideoSource mediaSource = ParentRequest.MediaSource as IVideoSource;

            sb.Append("v=0\n");
            // Keeps only the host part of the source URI authority, so authority "host:554" gives
            // "host".
            string addr = new Uri(ParentRequest.MediaSource.Uri).Authority.Split(':')[0];
            sb.Append("c=IN IP4 " + addr + "\n");
            sb.Append(string.Format("m=video 0 RTP/AVP {0}\n", (int)mediaSource?.MediaType));
            // The control value is the requested path with the lower-cased, URI-escaped source
            // name removed. A source named "Cam 1" and path "/Cam%201/trackID=1" leave
            // "/trackid=1", which becomes "trackid=1". A path of just "/Cam%201" leaves an empty
            // string, which becomes "live".
            string liveControl = ParentRequest.RequestedUri.PathAndQuery.ToLower().Replace("/"+Uri.EscapeDataString(ParentRequest.MediaSource.Name).ToLower(), string.Empty);
            if (liveControl != null && liveControl.StartsWith("/")) liveControl = liveControl.Substring(1);
            liveControl = string.IsNullOrEmpty(liveControl) ? "live" : liveControl;
            sb.Append("a=control:"+liveControl+"\n");
            // The advertised frame rate is scaled by playback speed, so 25 fps at speed 2 gives
            // 50.000000.
            sb.Append("a=framerate:" + (mediaSource.Fps * ParentRequest.PlaybackParams.Speed).ToString(".000000", CultureInfo.InvariantCulture) + "\n");
            sb.Append(string.Format("a=rtpmap:{0} ", (int)mediaSource.MediaType));
            sb.Append(string.Format("{0}/",  mediaSource.MediaType));
            sb.Append(string.Format("{0}\n", mediaSource.FrequencyKHz * 1000));
            // The fmtp line is written only when both parameter sets are known; if either is
            // missing, the SDP has no sprop-parameter-sets.
            if (mediaSource.SPS != null && mediaSource.PPS != null)
            {
                sb.Append(string.Format("a=fmtp:{0} packetization-mode=1;profile-level-id={1};", (int)mediaSource.MediaType, mediaSource.SPS.ProfileLevelId));
                sb.Append("sprop-parameter-sets=" + mediaSource.SPS.ToBase64EncodedString() + "," +
                    mediaSource.PPS.ToBase64EncodedString() + "\n");
            }

            return sb.ToString().ToCharArray();
        }
    }

}
