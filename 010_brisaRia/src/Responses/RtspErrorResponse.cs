/*
 * Builds an RTSP error reply with a chosen status code. It writes the status line, the inherited
 * CSeq and Server headers (plus Session unless suppressed), any caller-supplied extra headers in
 * list order and the closing blank line, with no body.
 */
using brisaRia.Abstracts;
using brisaRia.Enums;
using brisaRia.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace brisaRia.Responses
{
    class RtspErrorResponse : RtspResponse
    {
        /// <summary>
        /// Extra name/value header pairs, such as the Allow list sent with Method Not Valid In This
        /// State; null means none.
        /// </summary>
        List < Tuple<string, string> > _additionalHeaders;
        bool _bIncludeSession;

        public RtspErrorResponse(IRtspRequest request, RtspReturnCode code, List < Tuple<string, string> > additionalHeaders = null, bool includeSession = true) : base(request)
        {
            ReturnCode = code;
            _additionalHeaders = additionalHeaders;
            _bIncludeSession = includeSession;
        }

        protected override string CreateMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("{0} {1} {2}\r\n", RtspVersion, ((int)ReturnCode).ToString(), ReturnCode.ToString()));

            foreach (var item in Header)
            {
                if (item.Key == "CSeq" || (_bIncludeSession && item.Key == "Session") || item.Key == "Server")
                {
                    sb.Append(item.Key + ": " + item.Value + "\r\n");
                }
            }

            if (_additionalHeaders != null)
            {
                foreach (var item in _additionalHeaders)
                {
                    sb.Append(item.Item1 + ": " + item.Item2 + "\r\n");
                }
            }

            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
