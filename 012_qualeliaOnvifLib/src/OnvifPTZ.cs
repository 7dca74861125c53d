/*
 * Wraps a device's ONVIF PTZ web service. The constructor connects a PTZClient to the PTZ address
 * in the device capabilities and caches the nodes and configurations. When the first request is
 * refused with a digest challenge, it retries with HTTP digest authorization. ActualizeData must
 * run before moves: it loads presets and, through LoadLimits, the ranges and coordinate-space URIs
 * that the move methods clamp against and tag their vectors with. Device calls are gated on
 * Supported, and their exceptions are caught, mostly logged at debug level, rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using qualelia.OnvifLib.OnvifWSDL;
using qualelia.OnvifLib.OnvifWSDL.PTZ;
using System.ServiceModel.Description;
using qualelia.OnvifLib.Onvif;
using qualelia.Logging;

namespace qualelia.OnvifLib
{
    public class OnvifPTZ
    {

        /// <summary>
        /// initialize required web-service
        /// </summary>
        /// <param name="device">the device whose PTZ service is used</param>
        public OnvifPTZ(OnvifDevice device)
        {
            // The device is stored before the uri check because the uri property reads
            // device.Capabilities.
            this.device = device;
            // Without a PTZ entry in the capabilities no client is built, so Supported stays false
            // and every gated call returns without contacting the device.
            if (uri == null)
                return;

            // The binding carries no WCF message security; credentials are attached to the
            // endpoint instead, through device.AddSecurityHeader and, after a challenge, the
            // digest behaviour. The single CommsTimeout in milliseconds drives all four timeouts,
            // so 5000 gives 5 seconds each for open, send, receive and close.
            WSHttpBinding myBinding = new WSHttpBinding(SecurityMode.None);
            myBinding.CloseTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            myBinding.OpenTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            myBinding.ReceiveTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);
            myBinding.SendTimeout = TimeSpan.FromMilliseconds(device.CommsTimeout);

            if (client != null && client.State == CommunicationState.Opened)
            {
                try
                {
                    client.Close();
                }
                catch (Exception)
                {
                }
            }
            // If building the client or attaching the header throws, the object keeps a null
            // client and skips the node and configuration queries.
            try
            {
                this.client = new PTZClient(myBinding, new EndpointAddress(uri));
                if (!String.IsNullOrEmpty(device.LoginName))
                {
                    device.AddSecurityHeader(client.Endpoint);
                }
            }
            catch (Exception)
            {
                client = null;
                return;
            }

            // A new client is in the Created state; WCF opens it implicitly on the first call.
            if (client.State == CommunicationState.Created || client.State == CommunicationState.Opened)
            {
                try
                {
                    nodes = client.GetNodes();                
                }
                catch (MessageSecurityException e)
                {
                    // The refused client is discarded and the exception is parsed for an HTTP 401
                    // digest challenge. When one is found, the user name, password and request URI
                    // are copied into it, and a fresh client on the same binding gets it through
                    // HttpAuthorizationBehaviour.
                    qualeliaLogger.DebugFormat("MessageSecurityException exception: {0}", e.Message);
                    client.Close();
                    client = null;
                    digestAuth = HttpExceptionParser.ParseForHttp401Error(e);

                    // With no challenge found, client stays null, so GetConfigurations below
                    // throws inside its catch and Supported reports false.
                    if (digestAuth != null)
                    {
                        qualeliaLogger.DebugFormat("Reissue wiht digest authentication");
                        digestAuth.UserName = device.LoginName;
                        digestAuth.Pwd = device.Password;
                        digestAuth.Uri = uri.AbsoluteUri;

                        client = new PTZClient(myBinding, new EndpointAddress(uri));
                        client.Endpoint.Behaviors.Add(new HttpAuthorizationBehaviour(digestAuth));
                        // The retried client also gets the security header when a login name is
                        // set; if the retried GetNodes fails, nodes stays null and Supported is
                        // false.
                        if (!String.IsNullOrEmpty(device.LoginName))
                        {
                            device.AddSecurityHeader(client.Endpoint);
                        }
                        try
                        {
                            nodes = client.GetNodes();
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                catch (Exception)
                {
                }

                // Limits are not derived from these configurations here; that only happens in
                // ActualizeData through LoadLimits.
                try
                {
                    configurations = client.GetConfigurations();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// returns true if the HomeSupported property of any of the available DeviceNodes is true
        /// </summary>
        public bool HomeSupported
        {
            // A null node list, as after a failed GetNodes, gives false.
            get
            {
                if (nodes != null)
                {
                    foreach (PTZNode n in nodes)
                    {
                        if (n.HomeSupported)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
       
        /// <summary>
        /// Nulling the client makes Supported false, so later gated calls return at once; cached
        /// nodes, configurations and limits are kept.
        /// </summary>
        public void Close()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        /// <summary>
        /// Returns the array cached by the constructor or the last ActualizeData, not a fresh
        /// query.
        /// </summary>
        public PTZConfiguration[] Configurations { get { return configurations; } }

        /// <summary>
        /// Holds what LoadPresets last fetched; GetPresets queries the device separately and does
        /// not update this cache.
        /// </summary>
        public PTZPreset[] Presets { get { return presets; } }

        /// <summary>
        /// The limit properties stay null until LoadLimits finds the matching space, then hold the
        /// first description the device listed for it.
        /// </summary>
        public Space2DDescription AbsolutePanTiltPositionLimits
        {
            get { return absolutePanTiltPositionLimits; }
        }

        public Space1DDescription AbsoluteZoomPositionLimits
        {
            get { return absoluteZoomPositionLimits; }
        }

        public Space2DDescription ContinuousPanTiltVelocityLimits
        {
            get { return continuousPanTiltVelocityLimits; }
        }

        public Space1DDescription ContinuousZoomVelocityLimits
        {
            get { return continuousZoomVelocityLimits; }
        }

        public Space2DDescription RelativePanTiltTranslationLimits
        {
            get { return relativePanTiltTranslationLimits; }
        }

        public Space1DDescription RelativeZoomTranslationLimits
        {
            get { return relativeZoomTranslationLimits; }
        }

        /// <summary>
        /// Overwritten by the options of each configuration LoadLimits reads, so the last one read
        /// wins; ContinuousMove sends its Min as the move timeout.
        /// </summary>
        public DurationRange PtzTimeout { get; private set; }

        public bool Supported
        {
            get
            {
                // A client whose GetNodes failed has no node list and so counts as unsupported.
                if (this.client != null && nodes != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Built fresh on every read from the PTZ XAddr; null when capabilities or their PTZ entry
        /// are missing.
        /// </summary>
        private Uri uri
        {
            get
            {
                if ((device.Capabilities != null) && (device.Capabilities.PTZ != null))
                {
                    return new Uri(device.Capabilities.PTZ.XAddr);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Presets load before nodes are re-read, so they are skipped while Supported is still
        /// false. Limits are rebuilt last because LoadLimits reads the configurations just fetched.
        /// A failed query keeps the previous nodes or configurations.
        /// </summary>
        public void ActualizeData(string profileToken)
        {
            LoadPresets(profileToken);
            try
            {
                nodes = client.GetNodes();
            }
            catch (Exception)
            {
            }
            try
            {
                configurations = client.GetConfigurations();
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Get Configuration @ Actualize data: {0}", e.Message);
            }
            LoadLimits();
        }
        
        /// <summary>
        /// Every description found overwrites its field, so a later configuration replaces an
        /// earlier one's spaces, while spaces it does not list keep earlier values. If the first
        /// configuration lists absolute and continuous spaces and the second only continuous,
        /// absolute limits come from the first and continuous from the second.
        /// </summary>
        private void LoadLimits()
        {
            if (configurations == null || configurations.Length == 0)
            {
                return;
            }

            foreach (PTZConfiguration c in configurations)
            {
                // Checked on each pass because a client nulled by Close would make the lock below
                // throw.
                if (client == null)
                {
                    return;
                }
                // Locking on the client keeps a move from clamping against limits that are being
                // rewritten.
                lock (client)
                {
                    try
                    {
                        PTZConfigurationOptions opts = client.GetConfigurationOptions(c.token);
                        qualeliaLogger.DebugFormat("Load limits: token = {0}", c.token);
                        if (opts == null)
                        {
                            // This break leaves the loop over configurations, so a configuration
                            // with no options or no spaces stops the scan for all that follow.
                            break;
                        }
                        PtzTimeout = opts.PTZTimeout;
                        if (opts.Spaces == null)
                        {
                            break;
                        }
                        if (opts.Spaces.AbsolutePanTiltPositionSpace != null)
                        {
                            // The foreach with break keeps only element zero, and leaves the field
                            // unchanged when the array is empty.
                            foreach (Space2DDescription desc in opts.Spaces.AbsolutePanTiltPositionSpace)
                            {
                                absolutePanTiltPositionLimits = desc;
                                break;
                            }
                        }
                        if (opts.Spaces.AbsoluteZoomPositionSpace != null)
                        {
                            foreach (Space1DDescription desc in opts.Spaces.AbsoluteZoomPositionSpace)
                            {
                                absoluteZoomPositionLimits = desc;
                                break;
                            }
                        }
                        if (opts.Spaces.ContinuousPanTiltVelocitySpace != null)
                        {
                            foreach (Space2DDescription desc in opts.Spaces.ContinuousPanTiltVelocitySpace)
                            {
                                continuousPanTiltVelocityLimits = desc;
                                break;
                            }
                        }
                        if (opts.Spaces.ContinuousZoomVelocitySpace != null)
                        {
                            foreach (Space1DDescription desc in opts.Spaces.ContinuousZoomVelocitySpace)
                            {
                                continuousZoomVelocityLimits = desc;
                                break;
                            }
                        }
                        if (opts.Spaces.RelativePanTiltTranslationSpace != null)
                        {
                            foreach (Space2DDescription desc in opts.Spaces.RelativePanTiltTranslationSpace)
                            {
                                relativePanTiltTranslationLimits = desc;
                                break;
                            }
                        }
                        if (opts.Spaces.RelativeZoomTranslationSpace != null)
                        {
                            foreach (Space1DDescription desc in opts.Spaces.RelativeZoomTranslationSpace)
                            {
                                relativeZoomTranslationLimits = desc;
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        qualeliaLogger.DebugFormat("Load limits: {0}", e.Message);
                        // A failing options query skips only this configuration; limit fields keep
                        // their earlier values.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// On an unsupported client or a failed query the old Presets cache stays.
        /// </summary>
        private void LoadPresets(string profileToken)
        {
            if (Supported)
            {
                try
                {
                    presets = client.GetPresets(profileToken);
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Load presets: {0}", e.Message);
                }
            }
        }

        /// <summary>
        /// Each coordinate is clamped as Min(max, Max(min, v)): with XRange from -1 to 1, 1.5
        /// becomes 1 and -3 becomes -1. An axis whose range is missing is sent as given.
        /// </summary>
        public void AbsoluteMove(string profileToken, 
                                 float position_x, float position_y, float position_zoom,
                                 float speed_x, float speed_y, float speed_zoom)
        {
            if (!Supported)
            {
                return;
            }
            // apply limits
            lock (client)
            {
                if (absolutePanTiltPositionLimits != null)
                {
                    if (absolutePanTiltPositionLimits.XRange != null)
                    {
                        position_x = Math.Min(absolutePanTiltPositionLimits.XRange.Max,
                                           Math.Max(absolutePanTiltPositionLimits.XRange.Min, position_x));
                    }

                    if (absolutePanTiltPositionLimits.YRange != null)
                    {
                        position_y = Math.Min(absolutePanTiltPositionLimits.YRange.Max,
                                           Math.Max(absolutePanTiltPositionLimits.YRange.Min, position_y));
                    }
                }

                if ((absoluteZoomPositionLimits != null) && (absoluteZoomPositionLimits.XRange != null))
                {
                    position_zoom = Math.Min(absoluteZoomPositionLimits.XRange.Max,
                                          Math.Max(absoluteZoomPositionLimits.XRange.Min, position_zoom));
                }
            }
            
            // Pan/tilt and zoom parts are included only when their space is known, so before
            // ActualizeData the position vector goes out empty. Each part carries its space URI so
            // the device reads the values in that space.
            PTZVector absPosition = new PTZVector();
            if (absolutePanTiltPositionLimits != null)
            {
                absPosition.PanTilt = new Vector2D();
                absPosition.PanTilt.x = position_x;
                absPosition.PanTilt.y = position_y;
                absPosition.PanTilt.space = absolutePanTiltPositionLimits.URI;
            }
            if (absoluteZoomPositionLimits != null)
            {
                absPosition.Zoom = new Vector1D();
                absPosition.Zoom.x = position_zoom;
                absPosition.Zoom.space = absoluteZoomPositionLimits.URI;
            }
            // Speed stays null unless a component is non-zero; a zero pan/tilt pair with non-zero
            // zoom sends only a zoom speed. Speeds are neither clamped nor given a space URI.
            PTZSpeed absSpeed = null;
            if (speed_x != 0 || speed_y != 0)            
            {
                absSpeed = new PTZSpeed();
                absSpeed.PanTilt = new Vector2D();
                absSpeed.PanTilt.x = speed_x;
                absSpeed.PanTilt.y = speed_y;
            }
            if (speed_zoom != 0)
            {
                if (absSpeed == null)
                {
                    absSpeed = new PTZSpeed();
                }
                absSpeed.Zoom = new Vector1D();
                absSpeed.Zoom.x = speed_zoom;
            }

            try
            {
                client.AbsoluteMove(profileToken, absPosition, absSpeed);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Absolute Move: {0}",e.Message);
            }
        }

        /// <summary>
        /// Velocities are clamped to the continuous velocity ranges the same way AbsoluteMove
        /// clamps positions.
        /// </summary>
        public void ContinuousMove(string profileToken, float velocity_x, float velocity_y, float velocity_zoom) 
        {
            if (Supported)
            {
                lock (client)
                {
                    if (continuousPanTiltVelocityLimits != null)
                    {
                        if (continuousPanTiltVelocityLimits.XRange != null)
                        {
                            velocity_x = Math.Min(continuousPanTiltVelocityLimits.XRange.Max,
                                               Math.Max(continuousPanTiltVelocityLimits.XRange.Min, velocity_x));
                        }

                        if (continuousPanTiltVelocityLimits.YRange != null)
                        {
                            velocity_y = Math.Min(continuousPanTiltVelocityLimits.YRange.Max,
                                               Math.Max(continuousPanTiltVelocityLimits.YRange.Min, velocity_y));
                        }
                    }

                    if ((continuousZoomVelocityLimits != null) && (continuousZoomVelocityLimits.XRange != null))
                    {
                        velocity_zoom = Math.Min(continuousZoomVelocityLimits.XRange.Max,
                                              Math.Max(continuousZoomVelocityLimits.XRange.Min, velocity_zoom));
                    }
                }
                
                // The timeout comes from PtzTimeout.Min when options were loaded, else from the
                // first configuration's default; with neither, null is passed.
                string timeOut = null;
                if (PtzTimeout != null)
                {
                    timeOut = PtzTimeout.Min;
                }
                // some devices dont have supported ptztimeout even if they dont have continous moves. this is a fallback if AXIS dont fills in PtzTimeout correctly.
                // the PtzTimeout span is empty (new System.TimeSpan()) so this is a fallback to avoid the exception and device hangs
                else if (configurations != null && configurations.Length != 0 && configurations[0] != null && !string.IsNullOrEmpty(configurations[0].DefaultPTZTimeout))
                {
                    timeOut = configurations[0].DefaultPTZTimeout;
                }
                
                // The speed object is always sent, but velocities are filled in only for spaces
                // LoadLimits found, so a call before ActualizeData sends a speed with no
                // components.
                PTZSpeed cSpeed = new PTZSpeed();
                if (continuousPanTiltVelocityLimits != null)
                {
                    cSpeed.PanTilt = new Vector2D();
                    cSpeed.PanTilt.x = velocity_x;
                    cSpeed.PanTilt.y = velocity_y;
                    cSpeed.PanTilt.space = continuousPanTiltVelocityLimits.URI;
                }                                
                if (continuousZoomVelocityLimits != null)
                {
                    cSpeed.Zoom = new Vector1D();
                    cSpeed.Zoom.x = velocity_zoom;
                    cSpeed.Zoom.space = continuousZoomVelocityLimits.URI;
                }
                
                try
                {
                    client.ContinuousMove(profileToken, cSpeed, timeOut);
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Continuous Move: {0}", e.Message);
                }
            }
        }

        /// <summary>
        /// The presets come back sorted by token with culture-aware String.Compare, so tokens "10"
        /// and "2" come out in that order. Null is returned when unsupported or when the query
        /// fails.
        /// </summary>
        public PTZPreset[] GetPresets(string profileToken)
        {
            if (Supported)
            {
                try
                {
                    List<PTZPreset> presetsList = new List<PTZPreset>(client.GetPresets(profileToken));
                    
                    // Sort the presetsList to maintain the order of the presets 
                    presetsList.Sort((PTZPreset e1, PTZPreset e2) => { return String.Compare(e1.token, e2.token); });

                    return presetsList.ToArray();
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Get presets: {0}", e.Message);
                }
            }
            return null;
        }

        public PTZPreset GetHomePosition()
        {
            return null;
        }

        /// <summary>
        /// Null means either an unsupported client or a failed query.
        /// </summary>
        public PTZStatus GetStatus(string profileToken)
        {            
            if (!Supported)
            {
                return null;
            }
            try
            {
                return client.GetStatus(profileToken);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Get status: {0}", e.Message);
            }
            return null;
        }

        /// <summary>
        /// Speed is built as in AbsoluteMove; no limits or space URIs are applied.
        /// </summary>
        public void GotoHomePosition(string profileToken, float speed_x, float speed_y, float speed_zoom)
        {            
            if (!Supported)
            {
                return;
            }
            PTZSpeed speed = null;
            if (speed_x != 0 || speed_y != 0)
            {
                speed = new PTZSpeed();
                speed.PanTilt = new Vector2D();
                speed.PanTilt.x = speed_x;
                speed.PanTilt.y = speed_y;
            }
            if (speed_zoom != 0)
            {
                if (speed == null)
                {
                    speed = new PTZSpeed();
                }
                speed.Zoom = new Vector1D();
                speed.Zoom.x = speed_zoom;
            }
            try
            {
                client.GotoHomePosition(profileToken, speed);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Goto Home position: {0}", e.Message);
            }
        }

        /// <summary>
        /// The speed rules match GotoHomePosition; the preset token is passed through unchecked.
        /// </summary>
        public void GotoPreset(string profileToken, string presetToken, float speed_x, float speed_y, float speed_zoom) 
        {
            if (!Supported)
            {
                return;
            }
            PTZSpeed speed = null;
            if (speed_x != 0 || speed_y != 0)
            {
                speed = new PTZSpeed();
                speed.PanTilt = new Vector2D();
                speed.PanTilt.x = speed_x;
                speed.PanTilt.y = speed_y;
            }
            if (speed_zoom != 0)
            {
                if (speed == null)
                {
                    speed = new PTZSpeed();
                }
                speed.Zoom = new Vector1D();
                speed.Zoom.x = speed_zoom;
            }
            try
            {
                client.GotoPreset(profileToken, presetToken, speed);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Goto preset: {0}", e.Message);
            }
        }

        /// <summary>
        /// Translations are clamped to the relative ranges: with XRange from -0.5 to 0.5, a step of
        /// 0.8 becomes 0.5. Parts without a known space are left out of the vector.
        /// </summary>
        public void RelativeMove(string profileToken, float trans_x, float trans_y, float trans_zoom, 
                                 float speed_x, float speed_y, float speed_zoom) 
        {
            if (!Supported)
            {
                return;
            }
            // apply limits
            lock (client)
            {
                if (relativePanTiltTranslationLimits != null)
                {
                    if (relativePanTiltTranslationLimits.XRange != null)
                    {
                        trans_x = Math.Min(relativePanTiltTranslationLimits.XRange.Max,
                                           Math.Max(relativePanTiltTranslationLimits.XRange.Min, trans_x));
                    }

                    if (relativePanTiltTranslationLimits.YRange != null)
                    {
                        trans_y = Math.Min(relativePanTiltTranslationLimits.YRange.Max,
                                           Math.Max(relativePanTiltTranslationLimits.YRange.Min, trans_y));
                    }
                }

                if ((relativeZoomTranslationLimits != null) && (relativeZoomTranslationLimits.XRange != null))
                {
                    trans_zoom = Math.Min(relativeZoomTranslationLimits.XRange.Max,
                                          Math.Max(relativeZoomTranslationLimits.XRange.Min, trans_zoom));
                }
            }
            PTZVector trans = new PTZVector();
            if (relativePanTiltTranslationLimits != null)
            {
                trans.PanTilt = new Vector2D();
                trans.PanTilt.x = trans_x;
                trans.PanTilt.y = trans_y;
                trans.PanTilt.space = relativePanTiltTranslationLimits.URI;
            }
            if (relativeZoomTranslationLimits != null)
            {
                trans.Zoom = new Vector1D();
                trans.Zoom.x = trans_zoom;
                trans.Zoom.space = relativeZoomTranslationLimits.URI;
            }
            PTZSpeed relSpeed = null;
            if (speed_x != 0 || speed_y != 0)
            {
                relSpeed = new PTZSpeed();
                relSpeed.PanTilt = new Vector2D();
                relSpeed.PanTilt.x = speed_x;
                relSpeed.PanTilt.y = speed_y;
            }
            if (speed_zoom != 0)
            {
                if (relSpeed == null)
                {
                    relSpeed = new PTZSpeed();
                }
                relSpeed.Zoom = new Vector1D();
                relSpeed.Zoom.x = speed_zoom;
            }

            try
            {
                client.RelativeMove(profileToken, trans, relSpeed);
            }
            catch (Exception e)
            {                
                qualeliaLogger.DebugFormat("Relative Move: {0}", e.Message);
            }
        }

        /// <summary>
        /// The preset cache is reloaded whether or not the removal succeeded.
        /// </summary>
        public void RemovePreset(string profileToken, string presetToken)
        {
            if (Supported)
            {
                try
                {
                    client.RemovePreset(profileToken, presetToken);
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Remove preset: {0}", e.Message);
                }
            }
            LoadPresets(profileToken);
        }

        public void SetHomePosition(string profileToken)
        {
            if (!Supported)
            {
                return;
            }            
            try
            {
                client.SetHomePosition(profileToken);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Set Home position: {0}", e.Message);
            }
        }

        /// <summary>
        /// presetToken is passed to the device by reference and comes back holding the token the
        /// device assigned, which the log reports. The cache is then reloaded, as in RemovePreset.
        /// </summary>
        public void SetPreset(string profileToken, string presetName, ref string presetToken)
        {
            if (Supported)
            {
                try
                {
                    client.SetPreset(profileToken, presetName, ref presetToken);
                    qualeliaLogger.DebugFormat("PTZ device has assigned '{0}' token to the preset name '{1}'", presetToken, presetName);
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Set preset: {0}", e.Message);
                }
            }
            LoadPresets(profileToken);
        }

        /// <summary>
        /// stopPanTilt and stopZoom select which movements the request asks the device to halt.
        /// </summary>
        public void Stop(string profileToken, bool stopPanTilt, bool stopZoom)
        {
            if (!Supported)
            {
                return;
            }
            try
            {
                client.Stop(profileToken, stopPanTilt, stopZoom);
            }
            catch (Exception e)
            {
                qualeliaLogger.DebugFormat("Stop: {0}", e.Message);
            }
        }

        /// <summary>
        /// Set only in the constructor's retry path, holding the parsed challenge with credentials
        /// and URI filled in.
        /// </summary>
        private Onvif.DigestAuthData digestAuth = null;
        private readonly OnvifDevice device;
        private PTZClient client = null;
        /// <summary>
        /// A non-null node list is one of the two conditions of Supported.
        /// </summary>
        private PTZNode[] nodes = null;
        private PTZConfiguration[] configurations = null;
        private PTZPreset[] presets = null;
        /// <summary>
        /// Written by LoadLimits under the client lock; the move methods read them to clamp values
        /// and to set space URIs.
        /// </summary>
        private Space2DDescription absolutePanTiltPositionLimits = null;
        private Space1DDescription absoluteZoomPositionLimits = null;
        private Space2DDescription continuousPanTiltVelocityLimits = null;
        private Space1DDescription continuousZoomVelocityLimits = null;
        private Space2DDescription relativePanTiltTranslationLimits = null;
        private Space1DDescription relativeZoomTranslationLimits = null;
    }
}
