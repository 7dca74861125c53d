/*
 * Builds the reply to PLAY. It always copies CSeq, Session and Server, and adds an RTP-Info header
 * with the source URI and the starting sequence number and RTP timestamp given by the caller.
 */
using brisaRia.Abstracts;
using brisaRia.Enums;
using brisaRia.Interfaces;
using System;
using System.Linq;
using System.Text;

namespace brisaRia.Responses
{
    public class RtspPlayResponse : RtspResponse
    {
        uint _seqNo, _rtpTime;

        public RtspPlayResponse(IRtspRequest parentRequest,uint seqNo, uint rtpTime) : base(parentRequest)
        {
            _seqNo = seqNo;
            _rtpTime = rtpTime;
        }

        protected override string CreateMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("{0} {1} {2}\r\n", RtspVersion, ((int)ReturnCode).ToString(), ReturnCode.ToString()));

            foreach (var item in Header)
            {
                if (item.Key == "CSeq" || item.Key == "Session" || item.Key == "Server")
                {
                    sb.Append(item.Key + ": " + item.Value + "\r\n");
                }
            }
            // The session passes the random initial sequence number and timestamp it chose when
            // playback started; its packets count up from these values.
            sb.Append(String.Format("{0}: url={1};seq={2};rtptime={3}\r\n", "RTP-Info", ParentRequest.MediaSource.Uri, _seqNo, _rtpTime));

            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
