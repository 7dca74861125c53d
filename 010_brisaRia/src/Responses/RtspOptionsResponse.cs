/*
 * Builds the reply to OPTIONS. It writes the status line, the inherited CSeq and Server headers,
 * Session only when enabled, and a Public header naming five methods.
 */
using System;
using System.Linq;
using System.Text;
using brisaRia.Abstracts;
using brisaRia.Enums;
using brisaRia.Interfaces;

namespace brisaRia.Responses
{
    public class RtspOptionsResponse : RtspResponse
    {
        bool _bIncludeSession;

        public RtspOptionsResponse(IRtspRequest parentRequest, bool includeSession = true) : base(parentRequest)
        {
            _bIncludeSession = includeSession;
        }

        protected override string CreateMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("{0} {1} {2}\r\n", RtspVersion, ((int)ReturnCode).ToString(), ReturnCode.ToString()));

            foreach (var item in Header)
            {
                if (item.Key == "CSeq" || item.Key == "Server" || (_bIncludeSession && (item.Key == "Session")) )
                {
                    sb.Append(item.Key + ": " + item.Value + "\r\n");
                }
            }
            // The Public list is fixed text and does not change with session state.
            sb.Append("Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n");
            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
