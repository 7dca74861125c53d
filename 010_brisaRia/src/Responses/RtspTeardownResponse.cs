/*
 * Builds the reply to TEARDOWN: the status line, then CSeq, Session and Server as the base
 * constructor copied or set them, then the empty line.
 */
using System;
using System.Text;
using brisaRia.Abstracts;
using brisaRia.Interfaces;

namespace brisaRia.Responses
{
    public class RtspTeardownResponse : RtspResponse
    {
        public RtspTeardownResponse(IRtspRequest parentRequest) : base(parentRequest)
        {
        }

        protected override string CreateMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("{0} {1} {2}\r\n", RtspVersion, ((int)ReturnCode).ToString(), ReturnCode.ToString()));

            foreach (var item in Header)
            {
                // Other Header entries are not sent; keys are written in the dictionary's
                // enumeration order.
                if (item.Key == "CSeq" || item.Key == "Session" || item.Key == "Server")
                {
                    sb.Append(item.Key + ": " + item.Value + "\r\n");
                }
            }
            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
