using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using System;
using System.Linq;
using System.Text;

namespace qualelia.CaptureCAM.StreamUtilities
{
    /// <summary>
    /// base class to build valid Uri
    /// </summary>
    public abstract class qualeliaUriBuilder
    {
        #region Constants
        /// <summary>
        /// Used only to cut a port part like "8080/stream" down to its leading digits; a '-' or '+'
        /// sign is not accepted.
        /// </summary>
        private const string CheckForNumbersString = "0123456789";
        /// <summary>
        /// Temporary scheme put in front so Uri.TryCreate sees an absolute uri; it is swapped for
        /// the real scheme once parsing is done.
        /// </summary>
        private const string FakeScheme = "donotunescape";
        #endregion

        #region Fields
        private Uri uri;
        private string dnsSafeUri;
        #endregion

        #region Abstract Members
        /// <summary>
        /// Scheme used for the final uri, such as "rtsp" or "http"; the fake scheme is replaced by
        /// this value.
        /// </summary>
        protected abstract string UriScheme { get; }
        /// <summary>
        /// Port used when the input has none or a zero or negative one, e.g. 554 for rtsp and 80
        /// for http.
        /// </summary>
        public abstract int DefaultPort { get; }
        #endregion

        #region Constructor(s)
        protected qualeliaUriBuilder()
        {
            uri = null;
        }

        protected qualeliaUriBuilder(string hostname, int portNr, string uriQuery)
        {
            // Set before BuildUri so an explicit port wins over one found in the hostname; zero or
            // negative lets a port in the hostname apply, else DefaultPort is used.
            PortNr = portNr > 0 ? portNr : 0;

            // Any failure inside is logged and leaves the builder invalid instead of throwing.
            BuildUri(hostname, uriQuery);
        }

        protected qualeliaUriBuilder(string uriString)
        {
            // The string may or may not carry a scheme; any failure leaves IsValid false.
            BuildUri(uriString);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Host name or IP address of the device
        /// </summary>
        public string Host { get; private set; }

        /// <summary>
        /// Port nr of the device
        /// </summary>
        public int PortNr { get; private set; }

        /// <summary>
        /// Specify whether the port number was actually in the Uri string
        /// </summary>
        public bool UsePortNr { get; private set; }

        /// <summary>
        /// Path part of the Uri
        /// </summary>
        public string QueryPath { get; private set; }

        /// <summary>
        /// Full Uri including scheme, authority and query path
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                return uri;
            }
        }

        /// <summary>
        /// Uri built from the DNS safe host and the path and query of the constructed uri
        /// </summary>
        public string DnsSafeUri
        {
            get
            {
                // Built on first read and cached; while the build keeps failing the property stays
                // null and the build is retried on each read.
                if (dnsSafeUri == null)
                {
                    BuildDnsSafeUri();
                }
                return dnsSafeUri;
            }
        }

        public bool IsValid
        {
            // The only validity flag: every failed build sets uri back to null.
            get { return uri != null; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Combines a hostname, which may itself hold a scheme, port and path, with an optional
        /// query into one string and parses it with the string overload.
        /// </summary>
        private void BuildUri(string hostname, string uriQuery)
        {
            try
            {
                // remove whitespaces
                hostname = (hostname ?? string.Empty).Trim();
                // Null inputs are treated as empty so that the later string calls cannot throw.
                uriQuery = (uriQuery ?? string.Empty).Trim();

                // invalidate the uri if hostname is empty
                if (string.IsNullOrEmpty(hostname))
                {
                    uri = null;
                    return;
                }

                // convert '\' to '/' and remove UriSchemeDelimiter
                string input = CreateRelativeString(hostname);

                // extract the uriQuery 
                string extractedQuery;
                // A query given as a separate argument takes priority over a path inside the
                // hostname; e.g. "cam/live" with query "main" gives "/main".
                input = GetUriQuery(input, out extractedQuery);
                if (string.IsNullOrEmpty(uriQuery))
                {
                    uriQuery = extractedQuery;
                }

                // patch: start uriQuery with a '/'
                if (!string.IsNullOrEmpty(uriQuery) && uriQuery.Length > 0 && uriQuery[0] != '/')
                {
                    // The query is joined straight after the port, so it needs a leading '/';
                    // "live" becomes "/live".
                    uriQuery = '/' + uriQuery;
                }

                // Try getting the Port from the input
                string host;
                int portNr;

                // For "cam:8080" this gives host "cam" and port 8080; without a colon, host is the
                // whole input and the port is 0.
                bool bold = TryGetPortFromAddress(input, out host, out portNr);

                // A port found in the hostname is used only when the constructor did not get a
                // positive port.
                if (bold && PortNr <= 0)
                {
                    PortNr = portNr;
                }

                // hostname
                Host = host.Trim();
                if (string.IsNullOrEmpty(Host))
                {
                    // Covers input such as ":554", where nothing is left in front of the colon.
                    throw new Exception("No hostname specified");
                }


                // port
                if (PortNr <= 0)
                {
                    PortNr = DefaultPort;
                    UsePortNr = false;
                }
                else
                {
                    UsePortNr = true;
                }

                // build uri
                string uriString = string.Format("{0}{1}{2}:{3}{4}", 
                                                   UriScheme, 
                                                   Uri.SchemeDelimiter, 
                                                   Host, 
                                                   PortNr,
                                                   uriQuery);
                // The string overload sets Host, PortNr, UsePortNr and QueryPath again from the
                // parsed result.
                BuildUri(uriString);
                
            }
            catch (Exception e)
            {
                Utility.Logging.HandleSilent(e,
                                        "UriBuilder BuildUri "
                                            + "Error occured when building from hostname <<{0}>>, portNr {1}, uriQuery <<{2}>>",
                                        hostname ?? string.Empty, PortNr, uriQuery ?? string.Empty);

                uri = null;
            }
        }


        /// <summary>
        /// Steps:
        /// - Converts '\' to '/' and
        /// - removes the scheme delimiter if any
        /// </summary>
        private string CreateRelativeString(string uristring)
        {

            // Backslashes are turned into '/' so that "cam\live" splits into host and path the
            // same way as "cam/live".
            uristring = uristring.Replace('\\', '/');

            int indexSchemeDelimiter = uristring.IndexOf(Uri.SchemeDelimiter);
            string output = uristring;

            if (indexSchemeDelimiter >= 0)
            {
                int equivalentIndex;
                // A string that ends right at "://" leaves the output unchanged, so it still holds
                // the delimiter and does not throw here.
                if (uristring.Length > (equivalentIndex = indexSchemeDelimiter + Uri.SchemeDelimiter.Length))
                {

                    output = uristring.Substring(equivalentIndex).Trim();

                }

                if (string.IsNullOrEmpty(output))
                {
                    throw new Exception("Relative part not present");
                }
            }

            return output;

        }
        /// <summary>
        /// Steps
        /// - Takes the relative part of the Uri and
        /// - extracts the host name and the uri query parameters
        /// </summary>
        private string GetUriQuery(string uristring, out string uriQuery)
        {
            int indexUriSeparator = uristring.IndexOf('/');

            // A leading '/' means there is no host before the path.
            if (indexUriSeparator == 0)
            {
                throw new Exception("No hostname specified");
            }
            else if (indexUriSeparator > 0)
            {
                if (uristring.Length > indexUriSeparator + 1)
                {
                    // The query is returned without its leading '/'; the caller puts it back.
                    uriQuery = uristring.Substring(indexUriSeparator + 1).Trim();
                }
                else
                {
                    uriQuery = string.Empty;
                }

                uristring = uristring.Substring(0, indexUriSeparator).Trim();
            }
            else
            {
                uriQuery = string.Empty;
            }

            return uristring;
        }
        #region Building the Uri

        /// <summary>
        /// Parses a full or relative address; the port and path are read from the fake-scheme uri,
        /// and the uri object itself from the uri with the real scheme.
        /// </summary>
        private void BuildUri(string input)
        {
            try
            {
                // remove leading and trailing whitespace
                string uristring = (input ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(uristring))
                {
                    uri = null;
                    return;
                }

                // as we are not sure when this object is created, we 
                // work with the assumption that a leading scheme might be present
                string relativeString = CreateRelativeString(uristring);

                // here we first patch the relative part with an official scheme
                // so that the constructor knows this is a Uri, and then can do
                // all the magic. Once finished, we strip the artificial scheme
                // and return the magic constructed Uri
                uristring = string.Format("{0}{1}{2}", FakeScheme, Uri.SchemeDelimiter, relativeString);

                /////////////////////////////////
                // patch starts here
                /////////////////////////////////

                Uri tempUri;
                // Parsing with a scheme unknown to System.Uri keeps the given port and path as
                // they are; known schemes can drop the default port or change the path.
                if (!Uri.TryCreate(uristring, UriKind.Absolute, out tempUri))
                {
                    throw new Exception(string.Format("Uri could not be build from input <<{0}>>",
                                                                        uristring.Replace(FakeScheme, UriScheme)));
                }

                // Replace works on every match, so a host or path that holds the fake scheme text
                // is changed as well.
                uristring = uristring.Replace(FakeScheme, UriScheme);

                if (!Uri.TryCreate(uristring, UriKind.Absolute, out uri))
                {
                    throw new Exception(string.Format("Uri could not be build from input <<{0}>>", uristring));
                }

                /////////////////////////////////
                // patch ends here
                /////////////////////////////////

                Host = uri.DnsSafeHost;

                // assign the portnumber, and take default using property PortNr
                // when input string is empty
                PortNr = tempUri.Port;
                // Uri.Port is -1 for an unknown scheme with no explicit port, so that case gets
                // DefaultPort here.
                if(PortNr <= 0)
                {
                    PortNr = DefaultPort;
                }

                // Unlike the hostname overload, an explicit port equal to DefaultPort counts as
                // not used here.
                UsePortNr = PortNr != DefaultPort;

                // take the path and query
                QueryPath = tempUri.PathAndQuery;

                // A bare "/" means no path, so QueryPath stays empty in that case.
                if(QueryPath == "/")
                {
                    QueryPath = string.Empty;
                }

                // print out the constructed uri
                qualeliaLogger.LogFormat(Level.Info, "URI constructed with OriginalString = <<{0}>>", uri.OriginalString);
            }
            catch (Exception e)
            {
                Utility.Logging.HandleSilent(e,
                                        "UriBuilder BuildUri "
                                            + "Error occured when building from source input <<{0}>>",
                                        input ?? string.Empty);

                // invalidate the uri to make sure
                // that nobody does anything with it
                uri = null;
            }
        }


        private void BuildDnsSafeUri()
        {

            // if the DnsSafeUri is required again, build it from the
            // already constructed uri
            if (dnsSafeUri != null || uri == null)
            {
                return;
            }

            try
            {

                if (!uri.IsAbsoluteUri)
                {
                    throw new Exception("uri should be absolute to build DnsSafeHost");
                }

                // actual BuildDnsSafeUri
                string patched = string.Format("{0}{1}{2}{3}",
                    FakeScheme,
                    Uri.SchemeDelimiter,
                     uri.DnsSafeHost,
                     uri.PathAndQuery);

                Uri temp;
                if (!Uri.TryCreate(patched, UriKind.Absolute, out temp))
                {
                    throw new Exception(string.Format("Failed creating uri for <<{0}>>", patched.Replace(FakeScheme, uri.Scheme)));
                }

                // AbsoluteUri adds a trailing '/' when the path is empty.
                dnsSafeUri = temp.AbsoluteUri.Replace(FakeScheme, uri.Scheme);
            }
            catch (Exception e)
            {
                // Failure leaves dnsSafeUri null, and DnsSafeUri then returns null.
                Utility.Logging.HandleSilent(e, "UriBuilder BuildDnsSafeUri");
            }
        }

        #endregion
        #endregion

        #region Static Members
        /// <summary>
        /// Inspect address and try to figure out the portnumber
        /// </summary>
        /// <param name="address">Address (hostname:portnr) to parse</param>
        /// <param name="host">Hostname from address</param>
        /// <param name="portNr">Portnr from address, default 0</param>
        /// <returns>True if Address had a port number</returns>
        public static bool TryGetPortFromAddress(string address, out string host, out int portNr)
        {
            // Results stay at port 0 and the whole address as host whenever no port is found.
            portNr = 0;
            host = address;

            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            int portNrIndex = address.IndexOf(':');
            // Needs a colon that is not at the start and at least one character after it; "cam:"
            // counts as having no port.
            if (portNrIndex > 0 && address.Length > portNrIndex + 1)
            {
                // there is a string of type <host>:<portnr> available
                host = address.Substring(0, portNrIndex);

                // trim whitespace and return false if the string is empty
                string portpart = address.Substring(portNrIndex + 1).Trim();
                if (string.IsNullOrEmpty(portpart))
                {
                    return false;
                }

                // Whole port part parsed first; a value too large for int fails here and also in
                // the digit scan below.
                if (int.TryParse(portpart, out portNr))
                {
                    return true;
                }

                // try scanning the portpart string to see if we have any numbers
                // probably it is in the form of '<port_number> somestring' or <port_number>/somestring
                StringBuilder sb = new StringBuilder();

                // Takes the leading digits only: "8080/live" gives 8080, while "x80" gives no
                // port.
                foreach (var c in portpart)
                {
                    if (!CheckForNumbersString.Contains(c))
                    {
                        break;
                    }

                    sb.Append(c);
                }

                if (int.TryParse(sb.ToString().Trim(), out portNr))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion


        /// <summary>
        /// Returns an empty string rather than null for an invalid builder, so callers can format
        /// it directly.
        /// </summary>
        public override string ToString()
        {
            // if the uri client is invalid the uri is null.
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return string.Empty;
            }

            return uri.ToString();
        }
    }
}
