/*
 * Builds the 200 reply to SETUP: the base constructor copies CSeq and Session from the request,
 * this constructor overwrites Session with the new id and its timeout, and CreateMessage writes
 * the status line, the three known headers, the Transport line and the closing empty line.
 */
using System;
using System.Text;
using brisaRia.Abstracts;
using brisaRia.Interfaces;
using brisaRia.RtpSessions;

namespace brisaRia.Responses
{
    /// <summary>
    /// Reply to SETUP: the new session id with its timeout, and the Transport with the client's
    /// and the server's RTP/RTCP ports.
    /// </summary>
    public class RtspSetupResponse : RtspResponse
    {
        public RtspSetupResponse(IRtspRequest parentRequest, string sessionId) : base(parentRequest)
        {
            // Replaces the Session copied from the request; id abc gives abc;timeout= followed by
            // RtpSession.KEEP_ALIVE_TIMEOUT_SEC.
            Header["Session"] = String.Format("{0};timeout={1}", sessionId, RtpSession.KEEP_ALIVE_TIMEOUT_SEC);
        }

        protected override string CreateMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("{0} {1} {2}\r\n", RtspVersion, ((int)ReturnCode).ToString(), ReturnCode.ToString()));

            foreach (var item in Header)
            {
                // Only these three keys are written, in the dictionary's order, so any other
                // Header entry is left out of the reply.
                if (item.Key == "CSeq" || item.Key == "Session" || item.Key == "Server")
                {
                    sb.Append(item.Key + ": " + item.Value + "\r\n");
                }
            }

            var spec = ParentRequest.TransportSpec;
            // Needs TransportSpec and MediaSource on the request and two entries per port list;
            // SSRC 255 is written as 000000FF.
            sb.Append(String.Format("Transport: RTP/AVP;unicast;client_port={0}-{1};server_port={2}-{3};ssrc={4:X8}\r\n",
                spec.ClientPorts[0], spec.ClientPorts[1], spec.ServerPorts[0], spec.ServerPorts[1], ParentRequest.MediaSource.SSRC));

            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
