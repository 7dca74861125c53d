using System.Collections.Generic;
using System.Text;
using brisaRia.Enums;
using brisaRia.Interfaces;

namespace brisaRia.Abstracts
{
    /// <summary>
    /// Base of every reply: the status code (OK unless set) and the headers taken over from the
    /// request (CSeq, Session) plus Server. The message and body are built once, on first use.
    /// </summary>
    public abstract class RtspResponse : IRtspResponse
    {
        string _message;
        char[] _dataChars;

        protected RtspResponse(IRtspRequest parentRequest)
        {
            ParentRequest = parentRequest;
            ReturnCode = RtspReturnCode.OK;
            RtspVersion = "RTSP/1.0";

            Header = new Dictionary<string, string>();
            string value;
            if (parentRequest?.Header != null && parentRequest.Header.TryGetValue("CSeq", out value))
                Header["CSeq"] = value;
            if (parentRequest?.Header != null && parentRequest.Header.TryGetValue("Session", out value))
                Header["Session"] = value;
            Header["Server"] = "brisaRia/" + AppInfo.GetVersion();
        }

        public IRtspRequest ParentRequest { get; }

        public RtspReturnCode ReturnCode { get; protected set; }

        public string RtspVersion { get; }

        public Dictionary<string, string> Header { get; }

        protected abstract string CreateMessage();

        protected virtual char[] CreateDataChars()
        {
            return new char[0];
        }

        public string GetMessage()
        {
            if (_message == null)
                _message = CreateMessage();
            return _message;
        }

        public char[] GetDataChars()
        {
            if (_dataChars == null)
                _dataChars = CreateDataChars() ?? new char[0];
            return _dataChars;
        }

        /// <summary>The body as it is sent (UTF-8).</summary>
        public byte[] GetDataBytes()
        {
            return Encoding.UTF8.GetBytes(GetDataChars());
        }
    }
}
