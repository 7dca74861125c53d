/*
 * Specializes the shared URI builder for RTSP: the base class parses the input and writes the
 * "rtsp" scheme from UriScheme into the result, falling back to port 554 when the input names
 * none.
 */
using System;

namespace qualelia.CaptureCAM.StreamUtilities.Rtsp
{
    /// <summary>
    /// 
    /// Builds valid rtsp Uri's
    /// 
    /// formats can be:
    ///     192.168.5.110
    ///     192.168.5.110/index.asp
    ///     rtsp://192.168.5.110
    ///     rtsp://192.168.5.110/index.asp
    ///     
    /// </summary>
    public class RtspUriBuilder : qualeliaUriBuilder
    {
        #region Constants
        public const int DefaultRtspPort = 554;

        private const string UriSchemeRtsp = "rtsp";
        #endregion

        #region Constructors
        public RtspUriBuilder(string hostname, int portNr)
            : this(hostname, portNr, string.Empty)
        {
        }

        public RtspUriBuilder(string hostname, int portNr, string uriQuery)
            : base(hostname, portNr, uriQuery)
        {
        }

        public RtspUriBuilder(string uristring)
            : base(uristring)
        {
        }

        #endregion

        #region Methods
        protected override string UriScheme
        {
            get { return UriSchemeRtsp; }
        }

        public override int DefaultPort
        {
            get { return DefaultRtspPort; }
        }
        #endregion
    }
}
