/*
 * Builds the ONVIF device service address from a host and optional port, then lazily validates and
 * parses it, caching both results.
 */
using System;

namespace qualelia.OnvifLib
{
    public class OnvifUri
    {
        /// <summary>
        /// Computed once into the nullable field; the string never changes after construction, so
        /// the cached answer stays correct.
        /// </summary>
        public bool IsValid
        {
            get 
            { 
                return 
                    _isValid ?? (_isValid = 
                    (!String.IsNullOrEmpty(_uriString) && Uri.IsWellFormedUriString(_uriString, UriKind.Absolute)))
                    .Value; 
            }
        }

        public Uri Uri
        {
            get { return _uri ?? (_uri = IsValid ? new Uri(_uriString) : null); }
        }

        public string UriString
        {
            get { return _uriString ?? String.Empty; }
        }

        public OnvifUri(string deviceAddress, int portnr)
        {
            if (!String.IsNullOrEmpty(deviceAddress))
            {
                // A port above zero adds ":port" after the host, as ":8080"; zero or less adds
                // nothing. A null or empty host leaves the string unset, so IsValid is false and
                // Uri is null.
                _uriString = String.Format("{0}{1}{2}{3}/onvif/device_service", Uri.UriSchemeHttp, Uri.SchemeDelimiter,
                                           deviceAddress, (portnr > 0) ? String.Format(":{0}", portnr) : String.Empty);
            }
        }

        public OnvifUri(string deviceAddress) : this(deviceAddress, 0)
        {            
        }

        private string _uriString;
        private Uri _uri;
        private bool? _isValid;
    }
}
