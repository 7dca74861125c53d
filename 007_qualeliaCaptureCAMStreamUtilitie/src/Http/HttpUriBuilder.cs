/*
 * Specializes the shared URI builder for http: the base class parses host, port and path, writes
 * the scheme from UriScheme into the built URI, and uses DefaultPort when the input names no port.
 */
using System;

namespace qualelia.CaptureCAM.StreamUtilities.Http
{
    /// <summary>
    /// 
    /// Builds valid http Uri's
    /// 
    /// formats can be:
    ///     192.168.5.110
    ///     192.168.5.110/index.htm
    ///     http://192.168.5.110
    ///     http://192.168.5.110/index.htm
    ///     
    /// </summary>
    public class HttpUriBuilder : qualeliaUriBuilder
    {
        public const int DefaultHttpPort = 80;

        /// <summary>
        /// Passes an empty query, so any path written after the host in hostname is used instead.
        /// </summary>
        public HttpUriBuilder(string hostname, int portNr)
            : this(hostname, portNr, string.Empty)
        {
        }

        public HttpUriBuilder(string hostname, int portNr, string uriQuery)
            : base(hostname, portNr, uriQuery)
        {
        }

        public HttpUriBuilder(string hostname)
            : base(hostname)
        {
        }

        protected override string UriScheme
        {
            get { return Uri.UriSchemeHttp; }
        }

        public override int DefaultPort
        {
            get { return DefaultHttpPort; }
        }
    }
}
