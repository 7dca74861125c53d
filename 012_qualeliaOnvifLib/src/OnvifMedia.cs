/*
 * Wraps a device's media service. The constructor builds a client for the media address in the
 * device capabilities and retries with digest authorization if the first call is rejected. It then
 * caches the video sources, source configurations, encoder configurations and profiles. The lookup
 * methods and properties read these cached arrays, which change only through the Reload methods or
 * Close. Profile and encoder edits go straight to the device, and any failure is rethrown wrapped
 * and tagged AUTHORIZATION_ERROR. Streaming asks the service for a stream URI for a profile and
 * hands it to an RtspClient. Frame and statistics calls forward to that client until
 * StopStreaming.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using qualelia.OnvifLib.Onvif;
using qualelia.OnvifLib.OnvifWSDL.Media;
using qualelia.OnvifLib.Rtsp;
using qualelia.Logging;

namespace qualelia.OnvifLib
{
    public class OnvifMedia
    {
        /// <summary>
        /// Passed on to the RtspClient created in StartStreaming.
        /// </summary>
        private bool extendedLogging = false;
        private DigestAuthData digestAuth = null;
        /// <summary>
        /// Set as Source on every wrapped exception so callers can tell media failures apart.
        /// </summary>
        private string exceptionSource = "ONVIF device Media";
        private OnvifDevice device = null;
        private MediaClient client = null;
        /// <summary>
        /// Each cache stays null if its fetch failed in the constructor; the properties return it
        /// as it is, so callers must handle null.
        /// </summary>
        private VideoSource[] videoSources = null;
        private VideoSourceConfiguration[] videoSourceConfigurations = null;
        private VideoEncoderConfiguration[] videoEncoderConfigurations = null;
        private Profile[] videoProfiles = null;
        /// <summary>
        /// Set only between a successful StartStreaming and StopStreaming; while it is null, the
        /// streaming methods return zeros or defaults.
        /// </summary>
        private RtspClient rtspClient = null;

        public OnvifMedia(OnvifDevice device, bool bExtLogging)
        {
            this.device = device;
            extendedLogging = bExtLogging;

            if (uri == null)
            {
                return; // nothing to do
            }

            WSHttpBinding binding = new WSHttpBinding(SecurityMode.None);
            binding.CloseTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            binding.OpenTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            binding.ReceiveTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            binding.SendTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            // Replies larger than 524288 bytes are rejected by the binding.
            binding.MaxReceivedMessageSize = 512*1024; // 512 KB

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
                client = new MediaClient(binding, new EndpointAddress(uri));
                if ( !String.IsNullOrEmpty(device.LoginName) )
                    device.AddSecurityHeader(client.Endpoint);
            }
            catch ( Exception ex )
            {
                // A failure here skips all the fetches below and leaves every cache null.
                client = null;
                return;
            }

            // A freshly built client is still in the Created state, so this check lets the fetches
            // run before the channel has opened.
            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // Video sources are fetched first because this call also tests authorization:
                    // a MessageSecurityException here starts the digest retry.
                    videoSources = client.GetVideoSources();
                }
                catch ( System.ServiceModel.Security.MessageSecurityException ex )
                {
                    qualeliaLogger.DebugFormat("MessageSecurityException exception: {0}", ex.Message);

                    // So close and dispose clinet
                    client.Close();
                    client = null;

                    // When no digest challenge can be parsed, the client stays null; the fetches
                    // below then fail into their catch blocks, and the later public methods return
                    // early.
                    digestAuth = HttpExceptionParser.ParseForHttp401Error(ex);
                    if ( digestAuth != null )
                    {
                        // Reissue ofHttp authorization behaviour
                        qualeliaLogger.DebugFormat("Reissue wiht digest authentication");

                        digestAuth.UserName = device.LoginName;
                        digestAuth.Pwd = device.Password;
                        digestAuth.Uri = uri.AbsoluteUri;

                        client = new MediaClient(binding, new EndpointAddress(uri));
                        client.Endpoint.Behaviors.Add(new HttpAuthorizationBehaviour(digestAuth));
                        if ( !String.IsNullOrEmpty(device.LoginName) )
                            device.AddSecurityHeader(client.Endpoint);

                        try
                        {
                            // A failure of the retry is ignored; the new client is kept and the
                            // remaining fetches still run.
                            videoSources = client.GetVideoSources();
                        }
                        catch ( Exception ex2 )
                        {
                        }
                    }
                }
                catch ( Exception ex )
                {
                }

                // Each fetch has its own try, so one unsupported call does not stop the others
                // from filling their caches.
                try
                {
                    videoSourceConfigurations = client.GetVideoSourceConfigurations();
                }
                catch ( Exception ex )
                {
                }

                try
                {
                    videoEncoderConfigurations = client.GetVideoEncoderConfigurations();
                }
                catch ( Exception ex )
                {
                }

                try
                {
                    videoProfiles = client.GetProfiles();
                }
                catch ( Exception ex )
                {
                }
            }
        }

        public void Close()
        {
            // The elements are cleared as well as the reference, so arrays that callers got from
            // the properties now hold null entries.
            if ( videoSources != null )
                for ( int i = 0; i < videoSources.Length; i++ )
                    videoSources[i] = null;
            videoSources = null;

            if ( videoSourceConfigurations != null )
                for ( int i = 0; i < videoSourceConfigurations.Length; i++ )
                    videoSourceConfigurations[i] = null;
            videoSourceConfigurations = null;

            if ( videoEncoderConfigurations != null )
                for ( int i = 0; i < videoEncoderConfigurations.Length; i++ )
                    videoEncoderConfigurations[i] = null;
            videoEncoderConfigurations = null;

            if ( videoProfiles != null )
                for ( int i = 0; i < videoProfiles.Length; i++ )
                    videoProfiles[i] = null;
            videoProfiles = null;

            // Only the SOAP client is closed here; a running stream is left for StopStreaming.
            if ( client != null )
                client.Close();
            client = null;
        }

        private Uri uri
        {
            get
            {
                if ( device.Capabilities != null && device.Capabilities.Media != null )
                    return new Uri(device.Capabilities.Media.XAddr);
                else
                    return null;
            }
        }

        public VideoSource[] VideoSources
        {
            get { return videoSources; }
        }

        public VideoSourceConfiguration[] VideoSourceConfigurations
        {
            get { return videoSourceConfigurations; }
        }

        public VideoEncoderConfiguration[] VideoEncoderConfigurations
        {
            get { return videoEncoderConfigurations; }
        }

        public Profile[] VideoProfiles
        {
            get { return videoProfiles; }
        }

        #region Profiles

        public void ReloadProfiles()
        {
            if ( client == null )
                return;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // Replaces the whole cache. Profiles created or deleted on the device are not
                    // seen by the lookup methods until this runs.
                    videoProfiles = client.GetProfiles();
                }
                catch ( Exception ex )
                {
                    // Every failure, whatever its cause, is rethrown as this wrapper; the original
                    // is kept as InnerException, and callers can match on Data["ExceptionId"].
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
        }

        /// <summary>
        /// A match on either the name or the token counts, so a clash on just one of them returns
        /// true; only the cached profiles are searched.
        /// </summary>
        public bool ProfileAlreadyExist(string profileName, string profileToken)
        {
            foreach ( Profile profile in videoProfiles )
            {
                if ( profile.Name == profileName || profile.token == profileToken )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first cached profile whose name matches exactly, or null; the device itself
        /// is not asked.
        /// </summary>
        public Profile GetProfile(string profileName)
        {
            foreach ( Profile profile in videoProfiles )
            {
                if ( profile.Name == profileName )
                    return profile;
            }

            return null;
        }

        public void DeleteProfile(string profileToken)
        {
            if ( client == null )
                return;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // The cache is not updated here; call ReloadProfiles afterwards to drop the
                    // profile from the lookups.
                    client.DeleteProfile(profileToken);
                }
                catch ( Exception ex )
                {
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
        }

        public void CreateProfile(string profileName, string profileToken, string videoSourceConfigToken, string videoEncoderConfigToken)
        {
            if ( client == null )
                return;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // The profile must exist before configurations can be added to it, so the
                    // order matters. A failure partway leaves the profile created without all its
                    // configurations, and the wrapper does not say which step failed.
                    client.CreateProfile(profileName, profileToken);
                    client.AddVideoSourceConfiguration(profileToken, videoSourceConfigToken);
                    client.AddVideoEncoderConfiguration(profileToken, videoEncoderConfigToken);
                }
                catch ( Exception ex )
                {
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
        }

        public Profile GetProfileByToken(string profileToken)
        {
            foreach ( Profile profile in videoProfiles )
            {
                if ( profile.token == profileToken )
                    return profile;
            }

            return null;
        }

        #endregion

        #region Video encoder configuration

        public void ReloadVideoEncoders()
        {
            if ( client == null )
                return;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // Refreshes the cache behind VideoEncoderConfigurations, for example after
                    // SetVideoEncoderConfiguration or RemoveVideoEncoderConfiguration.
                    videoEncoderConfigurations = client.GetVideoEncoderConfigurations();
                }
                catch ( Exception ex )
                {
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
        }

        public VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string profileToken)
        {
            if ( client == null )
                return null;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // The configuration token is passed as null, so the options are asked for by
                    // profile only.
                    VideoEncoderConfigurationOptions options = client.GetVideoEncoderConfigurationOptions(null, profileToken);
                    return options;
                }
                catch ( Exception ex )
                {
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
            else
                return null;
        }

        public void RemoveVideoEncoderConfiguration(string token)
        {
            if ( client == null )
                return;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    client.RemoveVideoEncoderConfiguration(token);
                }
                catch ( Exception ex )
                {
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
        }

        public void SetVideoEncoderConfiguration(VideoEncoderConfiguration config)
        {
            if ( client == null )
                return;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                try
                {
                    // The cache is not refreshed; ReloadVideoEncoders reads back what the device
                    // stored.
                    client.SetVideoEncoderConfiguration(config, true);
                }
                catch ( Exception ex )
                {
                    var ex2 = new Exception("Authorization error", ex);
                    ex2.Source = exceptionSource;
                    ex2.Data.Add("ExceptionId", "AUTHORIZATION_ERROR");
                    throw ex2;
                }
            }
        }

        public string GetVideoSourceToken(string profileToken)
        {
            // Returns an empty string, not null, both when there is no client and when the token
            // is not in the cache.
            if ( client == null )
                return String.Empty;

            Profile profile = GetProfileByToken(profileToken);
            if ( profile != null )
                return profile.VideoSourceConfiguration.SourceToken;

            return String.Empty;
        }

        public string EncodingID
        {
            get
            {
                // Empty until streaming has started.
                if ( rtspClient != null )
                    return rtspClient.EncodingID;
                return String.Empty;
            }
        }

        #endregion

        #region Video streaming

        public bool StartStreaming(string profileToken, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame,
            TransportProtocol transportProtocol, string videoStreamType, bool bSecureConnectedTransport, bool skipKeepAliveTimer)
        {
            if ( client == null )
                return false;

            if ( client.State == CommunicationState.Created || client.State == CommunicationState.Opened )
            {
                StreamSetup streamSetup = new StreamSetup();
                // Unicast RTP over the transport the caller chose.
                streamSetup.Stream = StreamType.RTPUnicast;
                streamSetup.Transport = new Transport();
                streamSetup.Transport.Protocol = transportProtocol;
                streamSetup.Transport.Tunnel = null; // MediaUriis dealing with this

                MediaUri uri = null;
                try
                {
                    uri = client.GetStreamUri(streamSetup, profileToken);
                }
                catch ( Exception ex )
                {
                    qualeliaLogger.DebugFormat("{0}. Exception @ StartStreaming: {1}", device.LoggingPrefix, ex.Message);
                    return false;
                }

                try
                {
                    // The port comes from the device and depends on whether HTTP transport is used
                    // and whether the connection is secured.
                    int nHttpPortNr = device.GetVideoStreamingPortNr(transportProtocol == TransportProtocol.HTTP, bSecureConnectedTransport);
                    rtspClient = new RtspClient(uri.Uri, nHttpPortNr, noVideoEvent, onVideoFrame, transportProtocol, device.LoggingPrefix, videoStreamType,
                        device.ForceTrustNonValidCertificates, device.LoginName, device.Password, extendedLogging, skipKeepAliveTimer);
                    // If this first request throws, the method returns false before Start is
                    // called.
                    rtspClient.Options();
                }
                catch ( Exception ex )
                {
                    qualeliaLogger.DebugFormat("{0}. Exception @ StartStreaming: {1}", device.LoggingPrefix, ex.Message);
                    return false;
                }

                if ( rtspClient != null )
                    rtspClient.Start();
            }

            return true;
        }

        public void StopStreaming()
        {
            if ( rtspClient == null )
                return;

            rtspClient.Close();
            // With the reference dropped, the frame and statistics methods return their empty
            // results.
            rtspClient = null;
        }

        public void GetStreamStats(out uint receivedUDPPackets, out uint lostUDPpackets, out long receivedPayloadBytes, out uint receivedVideoFrames)
        {
            // Zeros are set first so the out values are defined when no stream is running.
            receivedUDPPackets = 0;
            lostUDPpackets = 0;
            receivedPayloadBytes = 0;
            receivedVideoFrames = 0;

            if ( rtspClient == null )
                return;

            rtspClient.GetStreamStats(out receivedUDPPackets, out lostUDPpackets, out receivedPayloadBytes, out receivedVideoFrames);
        }

        /// <summary>
        /// The timestamp returned here is the key that GetVideoFrameData and RemoveVideoFrame take.
        /// </summary>
        public bool VideoFrameAvailable(out bool keyFrame, out long timestamp, out int frameSize)
        {
            if ( rtspClient == null )
            {
                keyFrame = false;
                timestamp = 0;
                frameSize = 0;
                return false;
            }

            return rtspClient.VideoFrameAvailable(out keyFrame, out timestamp, out frameSize);
        }

        public void GetVideoFrameData(byte[] data, int dataOffset, long timestamp)
        {
            // Does nothing when no stream is running and leaves data untouched.
            if ( rtspClient != null )
                rtspClient.GetVideoFrameData(data, dataOffset, timestamp);
        }

        public void RemoveVideoFrame(long timestamp)
        {
            if ( rtspClient != null )
                rtspClient.RemoveVideoFrame(timestamp);
        }

        public int GetCameraVideoClockRate()
        {
            // Callers get 90000 rather than zero when no stream is running.
            if ( rtspClient == null )
                return 90000;

            return rtspClient.GetVideoClockRate();
        }

        #endregion
    }
}
