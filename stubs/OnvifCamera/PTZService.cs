// Stands in for an ONVIF camera: the PTZ service, a pan/tilt/zoom head in the generic spaces (pan and tilt
// -1..1, zoom 0..1) with presets and a home position; a continuous move runs at its velocity until Stop or its
// timeout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using qualelia.OnvifLib.OnvifWSDL.PTZ;

namespace OnvifCamera
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PTZService : PTZ
    {
        private const string AbsolutePanTiltSpace = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/PositionGenericSpace";
        private const string AbsoluteZoomSpace = "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionGenericSpace";
        private const string RelativePanTiltSpace = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/TranslationGenericSpace";
        private const string RelativeZoomSpace = "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationGenericSpace";
        private const string ContinuousPanTiltSpace = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace";
        private const string ContinuousZoomSpace = "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace";

        private readonly OnvifCamera camera;
        private readonly PTZNode node = new PTZNode { token = "PTZNode_1", Name = "PTZNode_1", HomeSupported = true };
        private readonly PTZConfiguration configuration = new PTZConfiguration { token = "PTZConfig_1", Name = "PTZConfig_1", UseCount = 2, NodeToken = "PTZNode_1", DefaultPTZTimeout = "PT5S" };
        private readonly Dictionary<string, PTZPreset> presets = new Dictionary<string, PTZPreset>();
        private int presetCounter;

        private float pan, tilt, zoom;
        private float homePan, homeTilt, homeZoom;
        private float panVelocity, tiltVelocity, zoomVelocity;
        private DateTime moveStart;
        private TimeSpan moveTimeout;

        public PTZService(OnvifCamera camera)
        {
            this.camera = camera;
        }

        private void CheckProfile(string profileToken)
        {
            if (!camera.Media.HasProfile(profileToken))
                throw camera.SenderFault("NoProfile", "The requested profile token ProfileToken does not exist.");
        }

        /// <summary>Ends a running continuous move where it has come to.</summary>
        private void Settle()
        {
            if (panVelocity == 0 && tiltVelocity == 0 && zoomVelocity == 0)
                return;
            TimeSpan elapsed = DateTime.UtcNow - moveStart;
            double seconds = Math.Min(elapsed.TotalSeconds, moveTimeout.TotalSeconds);
            pan = Clamp(pan + (float)(panVelocity * seconds), -1, 1);
            tilt = Clamp(tilt + (float)(tiltVelocity * seconds), -1, 1);
            zoom = Clamp(zoom + (float)(zoomVelocity * seconds), 0, 1);
            panVelocity = tiltVelocity = zoomVelocity = 0;
        }

        private bool Moving
        {
            get { return (panVelocity != 0 || tiltVelocity != 0 || zoomVelocity != 0) && DateTime.UtcNow - moveStart < moveTimeout; }
        }

        private static float Clamp(float value, float min, float max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        private PTZVector Position()
        {
            return new PTZVector
            {
                PanTilt = new Vector2D { x = pan, y = tilt, space = AbsolutePanTiltSpace },
                Zoom = new Vector1D { x = zoom, space = AbsoluteZoomSpace }
            };
        }

        private void MoveTo(PTZVector position)
        {
            if (position == null)
                return;
            if (position.PanTilt != null)
            {
                pan = Clamp(position.PanTilt.x, -1, 1);
                tilt = Clamp(position.PanTilt.y, -1, 1);
            }
            if (position.Zoom != null)
                zoom = Clamp(position.Zoom.x, 0, 1);
        }

        public GetNodesResponse GetNodes(GetNodesRequest request)
        {
            camera.Authorize();
            return new GetNodesResponse { PTZNode = new[] { node } };
        }

        public GetConfigurationsResponse GetConfigurations(GetConfigurationsRequest request)
        {
            camera.Authorize();
            return new GetConfigurationsResponse { PTZConfiguration = new[] { configuration } };
        }

        public PTZConfigurationOptions GetConfigurationOptions(string ConfigurationToken)
        {
            camera.Authorize();
            if (ConfigurationToken != configuration.token)
                throw camera.SenderFault("NoConfig", "The requested configuration does not exist.");
            FloatRange unit = new FloatRange { Min = -1, Max = 1 };
            return new PTZConfigurationOptions
            {
                Spaces = new PTZSpaces
                {
                    AbsolutePanTiltPositionSpace = new[] { new Space2DDescription { URI = AbsolutePanTiltSpace, XRange = unit, YRange = unit } },
                    AbsoluteZoomPositionSpace = new[] { new Space1DDescription { URI = AbsoluteZoomSpace, XRange = new FloatRange { Min = 0, Max = 1 } } },
                    RelativePanTiltTranslationSpace = new[] { new Space2DDescription { URI = RelativePanTiltSpace, XRange = unit, YRange = unit } },
                    RelativeZoomTranslationSpace = new[] { new Space1DDescription { URI = RelativeZoomSpace, XRange = unit } },
                    ContinuousPanTiltVelocitySpace = new[] { new Space2DDescription { URI = ContinuousPanTiltSpace, XRange = unit, YRange = unit } },
                    ContinuousZoomVelocitySpace = new[] { new Space1DDescription { URI = ContinuousZoomSpace, XRange = unit } }
                },
                PTZTimeout = new DurationRange { Min = "PT1S", Max = "PT60S" }
            };
        }

        public GetPresetsResponse GetPresets(GetPresetsRequest request)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(request.ProfileToken);
                return new GetPresetsResponse { Preset = presets.Values.ToArray() };
            }
        }

        public void SetPreset(string ProfileToken, string PresetName, ref string PresetToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                if (!string.IsNullOrEmpty(PresetToken) && !presets.ContainsKey(PresetToken))
                    throw camera.SenderFault("NoToken", "The requested preset token does not exist.");
                if (string.IsNullOrEmpty(PresetToken))
                    PresetToken = "Preset_" + (++presetCounter);
                Settle();
                presets[PresetToken] = new PTZPreset { token = PresetToken, Name = PresetName, PTZPosition = Position() };
            }
        }

        public void RemovePreset(string ProfileToken, string PresetToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                if (!presets.Remove(PresetToken))
                    throw camera.SenderFault("NoToken", "The requested preset token does not exist.");
            }
        }

        /// <summary>
        /// Speed is ignored and the head jumps to the preset at once, unlike a real PTZ camera,
        /// which travels there over time.
        /// </summary>
        public void GotoPreset(string ProfileToken, string PresetToken, PTZSpeed Speed)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                PTZPreset preset;
                if (PresetToken == null || !presets.TryGetValue(PresetToken, out preset))
                    throw camera.SenderFault("NoToken", "The requested preset token does not exist.");
                Settle();
                MoveTo(preset.PTZPosition);
            }
        }

        /// <summary>
        /// Only a continuous move still inside its timeout reports MOVING in this stub, because the
        /// other moves finish at once.
        /// </summary>
        public PTZStatus GetStatus(string ProfileToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                bool moving = Moving;
                // The position of a running continuous move is where it has come to by now.
                float savedPan = pan, savedTilt = tilt, savedZoom = zoom;
                float savedPanVelocity = panVelocity, savedTiltVelocity = tiltVelocity, savedZoomVelocity = zoomVelocity;
                Settle();
                PTZVector position = Position();
                if (moving)
                {
                    pan = savedPan; tilt = savedTilt; zoom = savedZoom;
                    panVelocity = savedPanVelocity; tiltVelocity = savedTiltVelocity; zoomVelocity = savedZoomVelocity;
                }
                MoveStatus status = moving ? MoveStatus.MOVING : MoveStatus.IDLE;
                return new PTZStatus { Position = position, MoveStatus = new PTZMoveStatus { PanTilt = status, Zoom = status }, UtcTime = DateTime.UtcNow };
            }
        }

        /// <summary>
        /// Speed is ignored and the head jumps home at once, unlike a real PTZ camera, which
        /// travels there over time.
        /// </summary>
        public void GotoHomePosition(string ProfileToken, PTZSpeed Speed)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                Settle();
                pan = homePan; tilt = homeTilt; zoom = homeZoom;
            }
        }

        public void SetHomePosition(string ProfileToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                Settle();
                homePan = pan; homeTilt = tilt; homeZoom = zoom;
            }
        }

        public void ContinuousMove(string ProfileToken, PTZSpeed Velocity, string Timeout)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                Settle();
                moveTimeout = XmlConvert.ToTimeSpan(string.IsNullOrEmpty(Timeout) ? configuration.DefaultPTZTimeout : Timeout);
                moveStart = DateTime.UtcNow;
                if (Velocity != null && Velocity.PanTilt != null)
                {
                    panVelocity = Clamp(Velocity.PanTilt.x, -1, 1);
                    tiltVelocity = Clamp(Velocity.PanTilt.y, -1, 1);
                }
                if (Velocity != null && Velocity.Zoom != null)
                    zoomVelocity = Clamp(Velocity.Zoom.x, -1, 1);
            }
        }

        /// <summary>
        /// Speed is ignored and the translation is applied at once, unlike a real PTZ camera, which
        /// travels there over time and reports MOVING meanwhile.
        /// </summary>
        public void RelativeMove(string ProfileToken, PTZVector Translation, PTZSpeed Speed)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                Settle();
                if (Translation != null && Translation.PanTilt != null)
                {
                    pan = Clamp(pan + Translation.PanTilt.x, -1, 1);
                    tilt = Clamp(tilt + Translation.PanTilt.y, -1, 1);
                }
                if (Translation != null && Translation.Zoom != null)
                    zoom = Clamp(zoom + Translation.Zoom.x, 0, 1);
            }
        }

        /// <summary>
        /// Speed is ignored and the head takes the new position at once, unlike a real PTZ camera,
        /// which travels there over time and reports MOVING meanwhile.
        /// </summary>
        public void AbsoluteMove(string ProfileToken, PTZVector Position, PTZSpeed Speed)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                Settle();
                MoveTo(Position);
            }
        }

        public void Stop(string ProfileToken, bool PanTilt, bool Zoom)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                CheckProfile(ProfileToken);
                float keepPan = PanTilt ? 0 : panVelocity, keepTilt = PanTilt ? 0 : tiltVelocity, keepZoom = Zoom ? 0 : zoomVelocity;
                Settle();
                if (keepPan != 0 || keepTilt != 0 || keepZoom != 0)
                {
                    panVelocity = keepPan; tiltVelocity = keepTilt; zoomVelocity = keepZoom;
                    moveStart = DateTime.UtcNow;
                }
            }
        }
    }
}
