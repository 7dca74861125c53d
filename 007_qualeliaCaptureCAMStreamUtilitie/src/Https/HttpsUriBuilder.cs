/*
 * Specializes the shared URI builder for https, supplying the scheme written into the built URI
 * and port 443 for input that names no port.
 */
using System;

namespace qualelia.CaptureCAM.StreamUtilities.Https
{
    /// <summary>
    /// 
    /// Builds valid https Uri's
    /// 
    /// formats can be:
    ///     192.168.5.110
    ///     192.168.5.110/index.htm
    ///     https://192.168.5.110
    ///     https://192.168.5.110/index.htm
    ///     
    /// </summary>
    public class HttpsUriBuilder : qualeliaUriBuilder
    {
        public const int DefaultHttpsPort = 443;

        public HttpsUriBuilder(string hostname, int portNr)
            : this(hostname, portNr, string.Empty)
        {
        }

        /// <summary>
        /// A positive portNr overrides any port in hostname. For example, ("cam", 443) still ends
        /// with UsePortNr false, because the final parse sets that flag only when the port differs
        /// from 443.
        /// </summary>
        public HttpsUriBuilder(string hostname, int portNr, string uriQuery)
            : base(hostname, portNr, uriQuery)
        {
        }

        public HttpsUriBuilder(string hostname)
            : base(hostname)
        {
        }

        protected override string UriScheme
        {
            get { return Uri.UriSchemeHttps; }
        }

        public override int DefaultPort
        {
            get { return DefaultHttpsPort; }
        }
    }
}
