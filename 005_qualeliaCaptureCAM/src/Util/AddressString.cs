using System;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// Address of a network camera as the access pages edit it: the relative address (host, path
    /// and query, without scheme and port), whether a port is given and which, and the Uri built
    /// from them with the scheme of the camera's protocol.
    /// </summary>
    public class AddressString : BaseBindingObject
    {
        public enum Protocol
        {
            HTTP,
            RTSP
        }

        private string _scheme;
        private string _relativeAddress = string.Empty;
        private bool _usePort;
        private int _port;
        private Uri _uri;
        private IFormInvoker _visualInvoker;

        public AddressString(Protocol protocol)
        {
            _scheme = protocol == Protocol.RTSP ? "rtsp" : "http";
            _port = DefaultPort;
        }

        public string RelativeAddress
        {
            get { return _relativeAddress; }
            set
            {
                string newValue = (value ?? string.Empty).Trim();
                // A scheme typed before the host is taken off, as SetFromText does.
                int schemeEnd = newValue.IndexOf("://", StringComparison.Ordinal);
                if (schemeEnd >= 0)
                    newValue = newValue.Substring(schemeEnd + 3);
                if (_relativeAddress != newValue)
                {
                    _relativeAddress = newValue;
                    RebuildUri(false);
                    Notify("RelativeAddress");
                    // A port typed after the host is taken over as the port setting.
                    string typedPort = newValue.Substring(HostName.Length).Split('/', '?')[0];
                    int port;
                    if (typedPort.StartsWith(":") && int.TryParse(typedPort.Substring(1), out port) && port > 0)
                    {
                        Port = port;
                        UsePort = true;
                    }
                }
            }
        }

        public bool UsePort
        {
            get { return _usePort; }
            set
            {
                if (_usePort != value)
                {
                    _usePort = value;
                    RebuildUri(false);
                    Notify("UsePort");
                }
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    RebuildUri(false);
                    Notify("Port");
                }
            }
        }

        public Uri Uri
        {
            get { return _uri; }
        }

        /// <summary>Host part of the relative address.</summary>
        public string HostName
        {
            get
            {
                string host = _relativeAddress;
                int cut = host.IndexOfAny(new[] { '/', '?' });
                if (cut >= 0)
                    host = host.Substring(0, cut);
                int colon = host.LastIndexOf(':');
                if (colon > 0 && host.IndexOf(':') == colon)
                    host = host.Substring(0, colon);
                return host;
            }
        }

        private int DefaultPort
        {
            get { return _scheme == "rtsp" ? 554 : _scheme == "https" ? 443 : 80; }
        }

        public void InitVisualInvoker(IFormInvoker visualInvoker)
        {
            _visualInvoker = visualInvoker;
        }

        /// <summary>
        /// Takes a stored address (host or whole URI) and port; the sign of the port tells whether
        /// it is used (positive) or not (negative); zero keeps a port written in the address.
        /// </summary>
        public void UpdateAddress(string address, int port)
        {
            int portInAddress = SetFromText(address);
            if (port != 0)
            {
                Port = Math.Abs(port);
                UsePort = port > 0;
            }
            else
            {
                Port = portInAddress > 0 ? portInAddress : DefaultPort;
                UsePort = portInAddress > 0;
            }
        }

        /// <summary>Takes the address as typed; a port written in it is taken over.</summary>
        public void UpdateAddress(string address)
        {
            int portInAddress = SetFromText(address);
            if (portInAddress > 0)
            {
                Port = portInAddress;
                UsePort = true;
            }
        }

        /// <summary>Sets the host (or whole address when hostOnly is false), keeping port settings.</summary>
        public void UpdateAddress(string address, bool hostOnly)
        {
            if (!hostOnly)
            {
                UpdateAddress(address);
                return;
            }
            RelativeAddress = (address ?? string.Empty).Trim() + _relativeAddress.Substring(HostName.Length);
        }

        /// <summary>Switches the scheme to the one of the given transport.</summary>
        public void UpdateProtocol(NetworkProtocol protocol)
        {
            switch (protocol)
            {
                case NetworkProtocol.HTTP:
                    _scheme = "http";
                    break;
                case NetworkProtocol.HTTPS:
                    _scheme = "https";
                    break;
                default:
                    _scheme = "rtsp";
                    break;
            }
            RebuildUri(false);
        }

        public void RebuildUri(bool raisePropertyChanged)
        {
            _uri = BuildUri(null);
            if (raisePropertyChanged)
                Notify("Uri");
        }

        /// <summary>The RTSP address of the camera with the given query in place of its own.</summary>
        public Uri BuildAlternativeRtspUri(string query)
        {
            return BuildUri(query, "rtsp");
        }

        public override string ToString()
        {
            return _uri != null ? _uri.OriginalString : string.Empty;
        }

        private Uri BuildUri(string query, string scheme = null)
        {
            if (string.IsNullOrEmpty(_relativeAddress))
                return null;
            string host = HostName;
            string pathAndQuery = _relativeAddress.Substring(host.Length);
            // A port typed into the address gives way to the port setting when that is used.
            if (pathAndQuery.StartsWith(":") && _usePort)
            {
                int cut = pathAndQuery.IndexOfAny(new[] { '/', '?' });
                pathAndQuery = cut < 0 ? string.Empty : pathAndQuery.Substring(cut);
            }
            if (query != null)
            {
                int q = pathAndQuery.IndexOf('?');
                pathAndQuery = (q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q)) + query;
            }
            string text = string.Format("{0}://{1}{2}{3}", scheme ?? _scheme, host,
                _usePort && _port > 0 ? ":" + _port : string.Empty, pathAndQuery);
            Uri uri;
            return Uri.TryCreate(text, UriKind.Absolute, out uri) ? uri : null;
        }

        /// <summary>Sets the relative address from text that may carry a scheme and port; returns the port found (0: none).</summary>
        private int SetFromText(string address)
        {
            string text = (address ?? string.Empty).Trim();
            int schemeEnd = text.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd >= 0)
                text = text.Substring(schemeEnd + 3);
            int cut = text.IndexOfAny(new[] { '/', '?' });
            string hostPort = cut < 0 ? text : text.Substring(0, cut);
            int colon = hostPort.LastIndexOf(':');
            int port = 0;
            if (colon > 0 && hostPort.IndexOf(':') == colon && int.TryParse(hostPort.Substring(colon + 1), out port))
                text = hostPort.Substring(0, colon) + (cut < 0 ? string.Empty : text.Substring(cut));
            RelativeAddress = text;
            return port;
        }

        private void Notify(string propertyName)
        {
            bool bIsInvoked;
            if (_visualInvoker != null)
            {
                _visualInvoker.SafeInvoke(new Action<string>(Notify), out bIsInvoked, propertyName);
                if (bIsInvoked)
                    return;
            }
            RaisePropertyChanged(propertyName);
        }
    }
}
