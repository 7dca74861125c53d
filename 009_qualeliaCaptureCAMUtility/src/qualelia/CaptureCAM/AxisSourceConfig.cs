/*
 * Holds the settings of an Axis network camera and the values the camera reports about itself. The
 * DataMember properties are the stored configuration. The reported properties have private
 * setters, are not data members and are filled only by LoadDefaultValues. LoadDefaultValues,
 * CheckLoginWithTimeout and TryRestartCameraServer all go through Request, which builds the HTTP
 * address from Address and PortNr, applies the login and timeout, and aborts on cancellation.
 * ReadParameters turns the camera's key=value listing into a case-insensitive dictionary that Get
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace qualelia.CaptureCAM
{
    /// <summary>What an Axis camera reports it can do.</summary>
    public class AxisCameraCapabilities
    {
        public bool SupportsPTZ { get; set; }
    }

    /// <summary>
    /// An Axis network camera: its stream settings, and what the camera itself reports (model,
    /// firmware, resolutions, rotations, coding formats, number of views, PTZ), read with the
    /// camera's HTTP parameter interface (/axis-cgi/param.cgi).
    /// </summary>
    [DataContract]
    public class AxisSourceConfig : CameraSourceConfig, INetworkCameraConfig
    {
        /// <summary>
        /// DataContractSerializer does not run this constructor when it deserializes, so on a
        /// deserialized instance these defaults do not apply: AvailableRotations and
        /// AvailableCodingFormats are null there, as AvailableResolutions and Capabilities are on
        /// any instance until LoadDefaultValues succeeds.
        /// </summary>
        public AxisSourceConfig()
        {
            Protocol = NetworkProtocol.rtsp;
            NetworkTimeOut = 10000;
            Camera = 1;
            AvailableRotations = string.Empty;
            AvailableCodingFormats = string.Empty;
        }

        [DataMember] public string Address { get; set; }
        /// <summary>HTTP port of the camera; 0 is the default port.</summary>
        [DataMember] public int PortNr { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string Resolution { get; set; }
        [DataMember] public int Rotation { get; set; }
        [DataMember] public int Compression { get; set; }
        [DataMember] public int FramesPerSec { get; set; }
        [DataMember] public string StreamEncoding { get; set; }
        [DataMember] public bool VariableBitrate { get; set; }
        [DataMember] public int BitRate { get; set; }
        [DataMember] public string VideoBitratePriority { get; set; }
        [DataMember] public NetworkProtocol Protocol { get; set; }
        /// <summary>Milliseconds.</summary>
        [DataMember] public int NetworkTimeOut { get; set; }
        /// <summary>View of the camera, from 1.</summary>
        [DataMember] public int Camera { get; set; }
        [DataMember] public bool ShowText { get; set; }
        [DataMember] public string CameraText { get; set; }
        [DataMember] public bool EnableWatchdog { get; set; }
        [DataMember] public int WatchdogInterval { get; set; }
        [DataMember] public int WatchdogThreshold { get; set; }

        [XmlIgnore] public string CameraModel { get; private set; }
        [XmlIgnore] public string CameraFirmware { get; private set; }
        [XmlIgnore] public string[] AvailableResolutions { get; private set; }
        /// <summary>Comma separated.</summary>
        [XmlIgnore] public string AvailableRotations { get; private set; }
        /// <summary>Comma separated.</summary>
        [XmlIgnore] public string AvailableCodingFormats { get; private set; }
        [XmlIgnore] public int CamerasAvailable { get; private set; }
        /// <summary>Null until <see cref="LoadDefaultValues"/> reached the camera.</summary>
        [XmlIgnore] public AxisCameraCapabilities Capabilities { get; private set; }

        /// <summary>
        /// Reads what the camera reports; settings left empty take the camera's first choice. A camera
        /// that can't be reached leaves the reported values and the capabilities empty.
        /// </summary>
        public void LoadDefaultValues()
        {
            Dictionary<string, string> parameters;
            try
            {
                // A NetworkTimeOut of 0 or less falls back to 10000 ms. With
                // CancellationToken.None the request cannot be cancelled, so only WebException is
                // caught.
                parameters = ReadParameters(NetworkTimeOut > 0 ? NetworkTimeOut : 10000, CancellationToken.None);
            }
            catch (WebException)
            {
                // Only Capabilities is reset here; model, firmware and the lists keep whatever an
                // earlier successful call stored.
                Capabilities = null;
                return;
            }

            // Get returns null for an empty value as well as a missing one, so the fallback to the
            // product number also covers an empty full name.
            CameraModel = Get(parameters, "root.Brand.ProdFullName") ?? Get(parameters, "root.Brand.ProdNbr");
            CameraFirmware = Get(parameters, "root.Properties.Firmware.Version");
            // Splits on commas and drops empty entries without trimming, so "a,b,,c" gives three
            // entries; a missing key gives an empty array, not null.
            AvailableResolutions = (Get(parameters, "root.Properties.Image.Resolution") ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            AvailableRotations = Get(parameters, "root.Properties.Image.Rotation") ?? string.Empty;
            AvailableCodingFormats = Get(parameters, "root.Properties.Image.Format") ?? string.Empty;
            int views;
            // The source count is preferred to the view count; when neither is present or parses
            // as an integer, one view is assumed.
            CamerasAvailable = int.TryParse(Get(parameters, "root.ImageSource.NbrOfSources") ?? Get(parameters, "root.Properties.Image.NbrOfViews"), out views) ? views : 1;
            // PTZ counts as supported only when the value is "yes" in any letter case; a missing
            // key gives false.
            Capabilities = new AxisCameraCapabilities
            {
                SupportsPTZ = string.Equals(Get(parameters, "root.Properties.PTZ.PTZ"), "yes", StringComparison.OrdinalIgnoreCase),
            };

            // Empty settings take the camera's first offer, and a value the user already chose is
            // kept. For StreamEncoding, a format list of "jpeg,h264" gives "jpeg", and an empty
            // list leaves it null.
            if (string.IsNullOrEmpty(Resolution) && AvailableResolutions.Length > 0)
                Resolution = AvailableResolutions[0];
            if (string.IsNullOrEmpty(StreamEncoding))
                StreamEncoding = AvailableCodingFormats.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }

        /// <summary>
        /// True when the camera answers with the address and login of this config within
        /// <paramref name="timeout"/> milliseconds; else loginFailed tells a refused login and
        /// cancelled a cancelled token.
        /// </summary>
        public bool CheckLoginWithTimeout(int timeout, CancellationToken token, ref bool loginFailed, ref bool cancelled)
        {
            // The timeout is used as given, with no fallback. On success loginFailed and cancelled
            // are not touched, so the caller has to start them at false.
            try
            {
                ReadParameters(timeout, token);
                return true;
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                // Only an HTTP 401 answer counts as a refused login. Other errors, such as a
                // timeout or no route, leave loginFailed false.
                loginFailed = response != null && response.StatusCode == HttpStatusCode.Unauthorized;
                // A cancel during the request aborts it, which surfaces as a WebException. So
                // cancellation is told from the token's state, not from the exception type.
                cancelled = !loginFailed && token.IsCancellationRequested;
                return false;
            }
            catch (OperationCanceledException)
            {
                // Reached when the token was already cancelled before the request was sent.
                cancelled = true;
                return false;
            }
        }

        /// <summary>Restarts the camera (/axis-cgi/restart.cgi).</summary>
        public bool TryRestartCameraServer(out string error)
        {
            try
            {
                // The response body is ignored; any answer that GetResponse does not turn into a
                // WebException counts as a started restart.
                Request("/axis-cgi/restart.cgi", NetworkTimeOut > 0 ? NetworkTimeOut : 10000, CancellationToken.None);
                error = null;
                return true;
            }
            catch (WebException ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private Dictionary<string, string> ReadParameters(int timeout, CancellationToken token)
        {
            // One request lists the three parameter groups that LoadDefaultValues reads.
            string text = Request("/axis-cgi/param.cgi?action=list&group=Brand,Properties,ImageSource", timeout, token);
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Lines are split at CR or LF, so both CRLF and LF answers work and blank lines
            // vanish.
            foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                // The split is at the first '=', so "root.Properties.Image.Rotation=0,180" gives
                // the value "0,180". Lines without '=' or starting with it are skipped, and a
                // repeated key keeps its last value.
                if (eq > 0)
                    result[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return result;
        }

        private string Request(string pathAndQuery, int timeout, CancellationToken token)
        {
            // A port of 0 or less means 80. The empty path makes the relative pathAndQuery resolve
            // from the server root.
            var uri = new UriBuilder("http", Address, PortNr > 0 ? PortNr : 80) { Path = string.Empty }.Uri;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(uri, pathAndQuery));
            // Timeout bounds getting the response and ReadWriteTimeout bounds reading its body,
            // both in milliseconds.
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            // Without a user name no credentials are sent; a null password is sent as empty.
            if (!string.IsNullOrEmpty(UserName))
                request.Credentials = new NetworkCredential(UserName, Password ?? string.Empty);
            // While the request runs, cancelling the token aborts it. Disposing the registration
            // afterwards stops a later cancel from touching a finished request.
            using (token.Register(request.Abort))
            {
                // Registering on an already cancelled token runs Abort at once, so this check
                // turns that case into an OperationCanceledException before any request is sent.
                token.ThrowIfCancellationRequested();
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
        }

        private static string Get(Dictionary<string, string> parameters, string name)
        {
            string value;
            // Missing and empty values both become null, so callers can chain fallbacks with ??.
            return parameters.TryGetValue(name, out value) && !string.IsNullOrEmpty(value) ? value : null;
        }
    }
}
