/*
 * Wraps a device's imaging service in a client that the constructor builds and tests once, at the
 * imaging address given in the device capabilities. If the test call fails with a message-security
 * error that carries a parsed 401 challenge, the client is rebuilt with a digest-authorization
 * behaviour. If every attempt fails, the client stays null. Supported reports whether a usable
 * client exists. The focus methods read the current imaging settings for a video source before
 * reporting or rewriting the focus mode. After Close, SetAutoFocus does nothing and FocusSupported
 * returns false.
 */
using System;
using qualelia.Logging;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using qualelia.OnvifLib.Onvif;
using qualelia.OnvifLib.OnvifWSDL.Imaging;

namespace qualelia.OnvifLib
{
    public class OnvifImaging
    {
        /// <summary>
        /// Filled from the 401 response only when the first test call fails with a message-security
        /// error; otherwise it stays null.
        /// </summary>
        private DigestAuthData digestAuth = null;
        /// <summary>
        /// Null when the endpoint is missing, construction failed or Close was called; every public
        /// call checks for that first.
        /// </summary>
        private ImagingPortClient client = null;

        private OnvifDevice device = null;

        public OnvifImaging(OnvifDevice device)
        {
            this.device = device;

            // With no imaging address in the device capabilities, the client stays null, so
            // Supported is false.
            if (uri == null)
            {
                return; // nothing to do
            }

            // Credentials go through the device's security header or the digest behaviour, not
            // through the binding. CommsTimeout is in milliseconds, so 5000 gives 5 seconds for
            // open, send, receive and close alike.
            WSHttpBinding binding = new WSHttpBinding(SecurityMode.None);
            binding.CloseTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            binding.OpenTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            binding.ReceiveTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            binding.SendTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);

            if ( client != null )
                if ( client.State == CommunicationState.Opened )
                {
                    try
                    {
                        client.Close();
                    }
                    catch ( Exception ex )
                    {
                        //Swallow exception if close produce an exception.
                    }
                }

            try
            {
                client = new ImagingPortClient(binding, new EndpointAddress(uri));
                // The header goes on before the first call: behaviours added after the channel opens are
                // not applied.
                if ( !String.IsNullOrEmpty(device.LoginName) )
                    device.AddSecurityHeader(client.Endpoint);

                // Try to execute an method to verifiy if device needs digest authorization
                try
                {
                    // The result is discarded; the call only shows whether the device accepts
                    // requests built this way.
                    client.GetServiceCapabilities();
                }
                catch ( System.ServiceModel.Security.MessageSecurityException ex )
                {
                    qualeliaLogger.DebugFormat("MessageSecurityException exception: {0}", ex.Message);

                    // So close and dispose clinet
                    client.Close();
                    client = null;

                    // Returns null when no digest challenge can be parsed, in which case the
                    // client stays null and the service counts as unsupported.
                    digestAuth = HttpExceptionParser.ParseForHttp401Error(ex);
                    if ( digestAuth != null )
                    {
                        // Reissue ofHttp authorization behaviour
                        qualeliaLogger.DebugFormat("Reissue wiht digest authentication");

                        digestAuth.UserName = device.LoginName;
                        digestAuth.Pwd = device.Password;
                        digestAuth.Uri = uri.AbsoluteUri;

                        // A fresh client is needed because the first one was closed; the digest
                        // behaviour goes on before any call.
                        client = new ImagingPortClient(binding, new EndpointAddress(uri));
                        client.Endpoint.Behaviors.Add(new HttpAuthorizationBehaviour(digestAuth));
                        if ( !String.IsNullOrEmpty(device.LoginName) )
                            device.AddSecurityHeader(client.Endpoint);

                        try
                        {
                            // If the retry fails as well, the client is dropped.
                            client.GetServiceCapabilities();
                        }
                        catch ( Exception ex2 )
                        {
                            client.Close();
                            client = null;
                        }
                    }
                }
                catch ( Exception ex )
                {
                    // Any other failure of the test call, such as a timeout, also leaves the
                    // service unsupported.
                    client.Close();
                    client = null;
                }

            }
            catch ( Exception ex )
            {
                client = null;
            }
        }

        public void Close()
        {
            if ( client != null )
                client.Close();
            client = null;
        }

        private Uri uri
        {
            get
            {
                // A new Uri is built on every read; an XAddr that is not a valid absolute URI
                // throws UriFormatException here.
                if ( device.Capabilities != null && device.Capabilities.Imaging != null )
                    return new Uri(device.Capabilities.Imaging.XAddr);
                else
                    return null;
            }
        }

        #region Calls to client

        public void SetAutoFocus(bool on, string videoSourceToken)
        {
            if ( client == null)
                return;

            try
            {
                // The full current settings are read so that the write below sends them back with
                // only the focus mode changed.
                ImagingSettings20 imSettings = client.GetImagingSettings(videoSourceToken);
                if ( imSettings.Focus != null )
                {
                    if ( on )
                        imSettings.Focus.AutoFocusMode = AutoFocusMode.AUTO;
                    else
                        imSettings.Focus.AutoFocusMode = AutoFocusMode.MANUAL;
                    client.SetImagingSettings(videoSourceToken, imSettings, true); // last param forces all settings
                }
            }
            catch ( Exception ex )
            {
                // Failures are only logged; the caller is not told whether the mode changed.
                qualeliaLogger.DebugFormat("Exception @ SetAutoFocus: {0}", ex.Message);
            }
        }

        #endregion
        #region Public closed calls

        public bool Supported
        {
            get 
            {
                if ( client == null )
                    return false;
                return true;
            }
        }

        public bool FocusSupported(string videoSourceToken, out AutoFocusMode autoFocusMode)
        {
            // This is the out value whenever false is returned.
            autoFocusMode = AutoFocusMode.MANUAL;

            if ( Supported )
            {
                try
                {
                    ImagingSettings20 imSettings = client.GetImagingSettings(videoSourceToken);
                    // A device without focus control leaves Focus null; that case and any error
                    // both report false.
                    if ( imSettings.Focus != null )
                    {
                        autoFocusMode = imSettings.Focus.AutoFocusMode;
                        return true;
                    }
                }
                catch ( Exception )
                {
                }
            }
            return false;
        }

        #endregion
    }
}
