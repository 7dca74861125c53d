using System;
using System.Net.NetworkInformation;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using qualelia.Logging;
using qualelia.OnvifLib.Onvif;
using qualelia.OnvifLib.OnvifWSDL.DeviceManagement;
using qualelia.OnvifLib.OnvifWSDL.Imaging;
using AutoFocusMode = qualelia.OnvifLib.OnvifWSDL.Imaging.AutoFocusMode;

namespace qualelia.OnvifLib
{
    /// <summary>
    /// Connects to one camera in the constructor and holds the device, media, PTZ and imaging
    /// clients; call Close to release them.
    /// </summary>
    public class OnvifDevice
    {
        /// <summary>
        /// Progress messages logging or not.
        /// </summary>
        private bool extendedLogging;

        /// <summary>
        /// Set only when the first request fails with an HTTP 401 that carries a digest challenge;
        /// reused for every later client.
        /// </summary>
        private DigestAuthData digestAuth;

        /// <summary>
        /// Proxy object for camera comuonication
        /// </summary>
        private DeviceClient client;

        /// <summary>
        /// Network protocols the device supports.
        /// </summary>
        private NetworkProtocol[] networkProtocols;

        /// <summary>
        /// Device capabilities
        /// </summary>
        private Capabilities capabilities;

        private string ipAddress;
        private string deviceName;
        private string model;
        private string firmwareVer;
        private string serialNumber;
        private string hardwareId;
        private int commsTimeout;

        /// <summary>
        /// System date and time of device (for UsernameToken).
        /// </summary>
        private DateTime systemDateTime;

        /// <summary>
        /// System date and time of device in ONVIF format (for checking error).
        /// </summary>
        private SystemDateTime onvifDeviceDateTime;

        /// <summary>
        /// Onvif media client.
        /// </summary>
        private OnvifMedia media;

        /// <summary>
        /// Onvif PTZ client.
        /// </summary>
        private OnvifPTZ ptz;

        /// <summary>
        /// Onvif Imaging client.
        /// </summary>
        private OnvifImaging imaging;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnvifDevice"/> class and connects to the device.
        /// </summary>
        /// <param name="deviceUri">URI to device.</param>
        /// <param name="ipAddress">IP Address in text representation.</param>
        /// <param name="name">Display name.</param>
        /// <param name="bExtLogging">Extended detail in logging.</param>
        /// <param name="commsTimeout">Timeout in milliseconds to perform actions.</param>
        public OnvifDevice(Uri deviceUri, string ipAddress, string name, bool bExtLogging, int commsTimeout) :
            this(deviceUri, ipAddress, name, string.Empty, string.Empty, bExtLogging, commsTimeout)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnvifDevice"/> class and connects to the device.
        /// </summary>
        /// <param name="deviceUri">URI to device.</param>
        /// <param name="ipAddress">IP Address in text representation.</param>
        /// <param name="name">Display name.</param>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="bExtLogging">Extended detail in logging.</param>
        /// <param name="commsTimeout">Timeout in milliseconds to perform actions.</param>
        public OnvifDevice(Uri deviceUri, string ipAddress, string name, string userName, string password, bool bExtLogging, int commsTimeout)
        {
            this.commsTimeout = commsTimeout;
            extendedLogging = bExtLogging;
            // A failed ping stops construction early with a readable reason instead of waiting on
            // the SOAP timeout.
            try
            {// Ping the device
                Ping ping = new System.Net.NetworkInformation.Ping();
                PingReply reply = ping.Send(ipAddress);
                if (reply.Status != System.Net.NetworkInformation.IPStatus.Success)
                {
                    qualeliaLogger.DebugFormat("Cannot ping {0}. Ping status: {1}", ipAddress, reply.Status);
                    throw new System.Exception(string.Format("Destination host '{0}' unreachable. Ping reply status: {1}", ipAddress, reply.Status)) { Source = "ONVIF device" };
                }
            }
            catch (System.Exception pingException)
            {
                // Also wraps the unreachable-status exception thrown just above, so the message
                // always starts with "Destination host".
                throw new System.Exception(string.Format("Destination host '{0}' unreachable. Ping throws an exception: {1}", ipAddress, pingException.Message)) { Source = "ONVIF device" };
            }
            // Turns off the HTTP 100-continue handshake for the whole process, not only for this
            // device.
            System.Net.ServicePointManager.Expect100Continue = false;
            // Security on the transport is off; authentication is added later as a WS-Security
            // header and optionally HTTP digest.
            WSHttpBinding wsBinding = new WSHttpBinding(SecurityMode.None);
            // All four WCF timeouts share commsTimeout, so 5000 gives each open, send, receive and
            // close five seconds.
            wsBinding.CloseTimeout = TimeSpan.FromMilliseconds( commsTimeout );
            wsBinding.OpenTimeout = TimeSpan.FromMilliseconds( commsTimeout );
            wsBinding.ReceiveTimeout = TimeSpan.FromMilliseconds( commsTimeout );
            wsBinding.SendTimeout = TimeSpan.FromMilliseconds( commsTimeout );

            EndpointAddress epAddress = new EndpointAddress(deviceUri);
            client = new DeviceClient(wsBinding, epAddress);

            this.ipAddress = ipAddress;
            deviceName = name;
            LoginName = userName;
            Password = password;
            DeviceUri = deviceUri;

            if (client.State == CommunicationState.Created || client.State == CommunicationState.Opened)
            {
                // Device time is read unauthenticated first because the UsernameToken header needs
                // it to build its timestamp.
                try
                {
                    onvifDeviceDateTime = client.GetSystemDateAndTime();
                    systemDateTime = System.DateTime.Now;
                }
                catch (ProtocolException ex)
                {
                    qualeliaLogger.DebugFormat("Protocol exception: {0}", ex.Message);
                    systemDateTime = System.DateTime.Now;
                }
                catch (System.ServiceModel.Security.MessageSecurityException mess2)
                {
                    qualeliaLogger.DebugFormat("MessageSecurityException exception: {0}", mess2.Message);

                    // A 401 faults the client, so it is discarded and a new one built with the
                    // digest behaviour.
                    client.Close();
                    client = null;

                    // create a client which can accept Windows security reissued for Digest authentication.
                    this.digestAuth = HttpExceptionParser.ParseForHttp401Error(mess2);
                    // With no digest challenge in the 401, client stays null and the later State
                    // checks throw.
                    if (digestAuth != null)
                    {
                        qualeliaLogger.DebugFormat("Reissue wiht digest authentication");

                        this.digestAuth.UserName = userName;
                        this.digestAuth.Pwd = Password;
                        this.digestAuth.Uri = deviceUri.AbsoluteUri;

                        // Reissue the query with HTTP credentials.
                        client = new DeviceClient(wsBinding, epAddress);
                        client.Endpoint.Behaviors.Add(new HttpAuthorizationBehaviour(digestAuth));
                        try
                        {
                            onvifDeviceDateTime = client.GetSystemDateAndTime();
                            systemDateTime = System.DateTime.Now;
                        }
                        catch (System.Exception ex)
                        {
                            client.Close();
                            client = null;
                            throw new System.Exception("Unexpected error", ex) { Source = "ONVIF device", Data = { { "ExceptionId", "UNEXPECTED_ERROR" } } };
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    client.Close();
                    client = null;
                    throw new System.Exception("Unexpected error", ex) { Source = "ONVIF device", Data = { { "ExceptionId", "UNEXPECTED_ERROR" } } };
                }

                // Open device client with credentials
                if (!string.IsNullOrEmpty(this.LoginName))
                {
                    client.Close();
                    client = new DeviceClient(wsBinding, epAddress);
                    if (this.digestAuth != null)
                    {
                        client.Endpoint.Behaviors.Add(new HttpAuthorizationBehaviour(digestAuth));
                    }
                    // Must come after onvifDeviceDateTime is set; the time conversion reads it.
                    this.AddSecurityHeader(client.Endpoint);
                    client.Open();
                }
            }

            // If the client's state is opened, try to get device information
            if (client.State == CommunicationState.Created || client.State == CommunicationState.Opened)
            {
                // Try to get device information
                try
                {
                    // Each query below has its own try, but LogExceptionMessages always throws, so
                    // the first failure ends construction.
                    client.GetDeviceInformation(out model, out firmwareVer, out serialNumber, out hardwareId);
                }
                catch (Exception ex)
                {
                    LogExceptionMessages("Getting device information", this.LoginName, ex);
                }

                // Try to get network protocols
                try
                {
                    networkProtocols = client.GetNetworkProtocols();
                }
                catch (Exception ex)
                {
                    LogExceptionMessages("Network protocols", this.LoginName, ex);
                }

                // Try to get device capabilities information
                try
                {
                    // Asks for all categories at once; the media, PTZ and imaging clients built
                    // below receive this instance.
                    capabilities = client.GetCapabilities(new CapabilityCategory[] { CapabilityCategory.All });
                }
                catch (Exception ex)
                {
                    LogExceptionMessages("Capabilities", this.LoginName, ex);
                }
            }

            // Instantiate media client
            try
            {
                // A media failure is passed to LogExceptionMessages, which throws, so media = null
                // is not the only outcome.
                media = new OnvifMedia(this, this.extendedLogging);
            }
            catch (System.Exception ex)
            {
                media = null;
                LogExceptionMessages("Media client", this.LoginName, ex);
            }

            ptz = new OnvifPTZ(this);
            imaging = new OnvifImaging( this );
        }

        /// <summary>
        /// Add UserNameTocken headers to the soap message.
        /// </summary>
        public void AddSecurityHeader(ServiceEndpoint endPoint)
        {
            OnvifSecurityHeader securityHeader = new OnvifSecurityHeader(LoginName, Password, ConvertOnvifSystemDateTimeToDateTime(), systemDateTime);
            OnvifInspectorBehavior soapHeadersBehavior = new OnvifInspectorBehavior(new OnvifClientInspector(securityHeader));
            endPoint.Behaviors.Add(soapHeadersBehavior);
        }

        public NetworkProtocol[] NetworkProtocols
        {
            get { return networkProtocols; }
        }

        /// <summary>
        /// Gets the default port number.
        /// </summary>
        /// <param name="http">True for Http protocol.</param>
        /// <param name="secure">True - secure, false - not secured.</param>
        /// <returns>Port number.</returns>
        public int GetVideoStreamingPortNr(bool http, bool secure)
        {
            int rtspPort = 554;
            NetworkProtocolType protType = NetworkProtocolType.RTSP;
            if (http)
            {
                rtspPort = 80;
                protType = NetworkProtocolType.HTTP;
                // secure only applies together with http; with http false it is ignored and RTSP
                // is used.
                if (secure)
                {
                    rtspPort = 443;
                    protType = NetworkProtocolType.HTTPS;
                }
            }
            if (networkProtocols != null)
            {
                foreach (NetworkProtocol netProtocol in networkProtocols)
                {
                    if (netProtocol.Name == protType)
                    {
                        for (int iPort = 0; iPort < netProtocol.Port.Length; iPort++)
                        {
                            if (netProtocol.Port[iPort] != 0)
                            {
                                return netProtocol.Port[iPort];
                            }
                        }
                    }
                }
            }
            return rtspPort;
        }

        /// <summary>
        /// Logs the failure and always throws: ThreadAbortException is rethrown as is, anything
        /// else becomes AUTHORIZATION_ERROR.
        /// </summary>
        private void LogExceptionMessages(string location, string loginName, Exception ex)
        {
            // Logs the LoginName property; the loginName parameter is not read.
            qualeliaLogger.DebugFormat("{0}. Cannot get device information ({1}). Login={2}. Exception: {3}", LoggingPrefix, location, LoginName, ex.Message);

            bool threadAbortExInString = false;
            // Rerturn as processing for exception catched in the parent thread has been django wrongly
            try
            {
                if (ex as System.Threading.ThreadAbortException != null)
                {
                    threadAbortExInString = true;
                }
            }
            catch (Exception)
            { }

            if (threadAbortExInString)
            {
                throw ex;
            }

            throw new System.Exception("Authorization error", ex) { Source = "ONVIF device", Data = { { "ExceptionId", "AUTHORIZATION_ERROR" } } };
        }

        /// <summary>
        /// Finalizes resources that are held by the ONVIF device.
        /// </summary>
        public void Close()
        {
            // stop the media streaming
            if (this.media != null)
            {
                this.media.StopStreaming();
            }

            deviceName = null;
            onvifDeviceDateTime = null;
            if (networkProtocols != null)
            {
                for (int i = 0; i < networkProtocols.Length; i++)
                {
                    networkProtocols[i] = null;
                }
            }
            networkProtocols = null;
            capabilities = null;

            // close other clients also
            if (imaging != null)
                this.imaging.Close();
            imaging = null;

            if (ptz != null)
                this.ptz.Close();
            ptz = null;

            if (client != null)
                client.Close();
            client = null;

            if (this.media != null)
                this.media.Close();
            media = null;
        }

        /// <summary>
        /// Gets the device's capabilities.
        /// </summary>
        public Capabilities Capabilities
        {
            get { return capabilities; }
        }

        /// <summary>
        /// Gets IP Address in text representation.
        /// </summary>
        public string IPAddress
        {
            get { return ipAddress; }
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        public string Name
        {
            get { return deviceName; }
        }

        /// <summary>
        /// Gets the model of the odevice.
        /// </summary>
        public string Model
        {
            get { return model; }
        }

        /// <summary>
        /// Gets the firmware version of the device.
        /// </summary>
        public string FirmwareVer
        {
            get { return firmwareVer; }
        }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
        }

        /// <summary>
        /// Gets the hardware id of the device.
        /// </summary>
        public string HardwareId
        {
            get { return hardwareId; }
        }

        public int CommsTimeout
        {
            get { return commsTimeout; }
        }

        /// <summary>
        /// Converts DateTime from ONVIF format to System DateTime format.
        /// </summary>
        /// <returns>Converted DateTime.</returns>
        private DateTime ConvertOnvifSystemDateTimeToDateTime()
        {
            if (onvifDeviceDateTime == null)
            {
                return System.DateTime.UtcNow;
            }

            return new DateTime(
                onvifDeviceDateTime.UTCDateTime.Date.Year,
                onvifDeviceDateTime.UTCDateTime.Date.Month,
                onvifDeviceDateTime.UTCDateTime.Date.Day,
                onvifDeviceDateTime.UTCDateTime.Time.Hour,
                onvifDeviceDateTime.UTCDateTime.Time.Minute,
                onvifDeviceDateTime.UTCDateTime.Time.Second,
                DateTimeKind.Utc);
        }

        /// <summary>
        /// Gets the ONVIF Media client.
        /// </summary>
        public OnvifMedia Media
        {
            get { return media; }
        }

        /// <summary>
        /// Gets the PTZ client.
        /// </summary>
        public OnvifPTZ PTZ
        {
            get { return ptz; }
        }

        /// <summary>
        /// Gets the imaging client.
        /// </summary>
        public OnvifImaging Imaging
        {
            get { return imaging; }
        }

        /// <summary>
        /// Login name.
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// Password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Current media profile token.
        /// </summary>
        public string ProfileToken { get; set; }

        /// <summary>
        /// Gets the device URI.
        /// </summary>
        public Uri DeviceUri { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether not-valid certificates must be forced to trust.
        /// </summary>
        public bool ForceTrustNonValidCertificates { get; set; }

        /// <summary>
        /// Gets or sets loggin prefix (for loggin only).
        /// </summary>
        public string LoggingPrefix { get; set; }

        /// <summary>
        /// Indicates whether the auto focus is supported or not.
        /// </summary>
        /// <param name="on">Outputs current value of auto focus (true if on and false otherwise).</param>
        /// <returns>True if media and imaging are supported and false otherwise.</returns>
        public bool AutoFocusSupported(out bool on)
        {
            var supported = false;
            on = false;
            if ((this.imaging != null) && (this.imaging.Supported) && (this.media != null))
            {
                AutoFocusMode mode;
                supported = this.imaging.FocusSupported(this.media.GetVideoSourceToken(this.ProfileToken), out mode);
                on = mode == AutoFocusMode.AUTO;
            }

            return supported;
        }
    }
}
