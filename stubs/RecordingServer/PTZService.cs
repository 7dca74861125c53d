// Stands in for the recording server's PTZ service: each camera of the configuration has a position
// and presets kept in memory; moves and preset changes are applied there and recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using qualelia.CaptureCAM;

namespace RecordingServer
{
    /// <summary>PTZ of one camera: position, presets, home preset, and the moves it received.</summary>
    public class CameraPtzState
    {
        public PanTiltZoomVector Position = new PanTiltZoomVector();
        public readonly List<PTZPreset> Presets = new List<PTZPreset>();
        public string HomeToken;
        public readonly List<PanTiltZoomVector> Moves = new List<PanTiltZoomVector>();
        public int NextToken = 1;
    }

    public partial class RecordingService : ICCPTZ
    {
        public PTZCapabilities GetCapabilities(string cameraId)
        {
            lock (state.Lock)
            {
                Ptz(cameraId);
                return new PTZCapabilities
                {
                    AbsolutePTZPositionSpace = new PTZPositionZoomCapabilities { PanMin = -1, PanMax = 1, TiltMin = -1, TiltMax = 1, ZoomMin = 0, ZoomMax = 1 },
                    HomeSupported = true,
                };
            }
        }

        public PTZStatus GetStatus(string cameraId)
        {
            lock (state.Lock)
                return new PTZStatus { position = Copy(Ptz(cameraId).Position) };
        }

        public PTZPreset[] GetPresets(string cameraId)
        {
            lock (state.Lock)
                return Ptz(cameraId).Presets.ToArray();
        }

        public PTZPreset GetHomePreset(string cameraId)
        {
            lock (state.Lock)
            {
                var ptz = Ptz(cameraId);
                return ptz.Presets.FirstOrDefault(preset => preset.token == ptz.HomeToken);
            }
        }

        public void Goto(string cameraId, string presetToken, PanTiltZoomVector speed, string userName, string password)
        {
            CheckPtzLogin(userName, password);
            GotoPreset(cameraId, presetToken);
        }

        public void GotoV4(string cameraId, string presetToken, PanTiltZoomVector speed, LoginData login)
        {
            CheckPtzLogin(login);
            GotoPreset(cameraId, presetToken);
        }

        public void AbsoluteMove(string cameraId, PanTiltZoomVector position, PanTiltZoomVector speed, string userName, string password)
        {
            CheckPtzLogin(userName, password);
            Move(cameraId, position);
        }

        public void AbsoluteMoveV4(string cameraId, PanTiltZoomVector position, PanTiltZoomVector speed, LoginData login)
        {
            CheckPtzLogin(login);
            Move(cameraId, position);
        }

        public string SetPreset(string cameraId, string presetName, string presetToken, string userName, string password)
        {
            CheckPtzLogin(userName, password);
            return StorePreset(cameraId, presetName, presetToken, false);
        }

        public string SetPresetV4(string cameraId, string presetName, string presetToken, LoginData login)
        {
            CheckPtzLogin(login);
            return StorePreset(cameraId, presetName, presetToken, false);
        }

        public string SetHomePreset(string cameraId, string presetName, string presetToken, string userName, string password)
        {
            CheckPtzLogin(userName, password);
            return StorePreset(cameraId, presetName, presetToken, true);
        }

        public string SetHomePresetV4(string cameraId, string presetName, string presetToken, LoginData login)
        {
            CheckPtzLogin(login);
            return StorePreset(cameraId, presetName, presetToken, true);
        }

        public void RemovePreset(string cameraId, string presetToken, string userName, string password)
        {
            CheckPtzLogin(userName, password);
            DeletePreset(cameraId, presetToken);
        }

        public void RemovePresetV4(string cameraId, string presetToken, LoginData login)
        {
            CheckPtzLogin(login);
            DeletePreset(cameraId, presetToken);
        }

        /// <summary>With user management off any login will do (the Manager then sends none).</summary>
        private void CheckPtzLogin(string userName, string password)
        {
            if (state.IsUserManagementOn && !state.CheckLogin(userName, password))
                throw new FaultException<CCError>(new CCError("Access denied"), "Access denied");
        }

        private void CheckPtzLogin(LoginData login)
        {
            if (login == null)
                throw new FaultException<CCError>(new CCError("Access denied"), "Access denied");
            CheckPtzLogin(login.UserName, login.Pwd);
        }

        /// <summary>The PTZ state of a camera of the configuration (made on first use).</summary>
        private CameraPtzState Ptz(string cameraId)
        {
            if (cameraId == null || !state.Configuration.Cameras.Any(camera => camera.Id == cameraId))
                throw new FaultException<CCError>(new CCError("Unknown camera " + cameraId), "Unknown camera");
            CameraPtzState ptz;
            if (!state.Ptz.TryGetValue(cameraId, out ptz))
                state.Ptz[cameraId] = ptz = new CameraPtzState();
            return ptz;
        }

        private void Move(string cameraId, PanTiltZoomVector position)
        {
            lock (state.Lock)
            {
                var ptz = Ptz(cameraId);
                ptz.Position = Copy(position);
                ptz.Moves.Add(Copy(position));
            }
        }

        /// <summary>Moves to the preset; a null token is the home position (the origin without a home preset).</summary>
        private void GotoPreset(string cameraId, string presetToken)
        {
            PanTiltZoomVector target;
            lock (state.Lock)
            {
                var ptz = Ptz(cameraId);
                string token = presetToken ?? ptz.HomeToken;
                var preset = token == null ? null : ptz.Presets.FirstOrDefault(p => p.token == token);
                if (preset == null && presetToken != null)
                    throw new FaultException<CCError>(new CCError("Unknown preset " + presetToken), "Unknown preset");
                target = preset != null && preset.position != null ? preset.position : new PanTiltZoomVector();
            }
            Move(cameraId, target);
        }

        /// <summary>Stores the current position under the preset (a new one for a null token); answers its token.</summary>
        private string StorePreset(string cameraId, string presetName, string presetToken, bool home)
        {
            lock (state.Lock)
            {
                var ptz = Ptz(cameraId);
                var preset = presetToken == null ? null : ptz.Presets.FirstOrDefault(p => p.token == presetToken);
                if (preset == null)
                {
                    int number = ptz.NextToken++;
                    preset = new PTZPreset { token = presetToken ?? number.ToString(), Number = number };
                    ptz.Presets.Add(preset);
                }
                preset.Name = presetName ?? preset.Name ?? preset.token;
                preset.position = Copy(ptz.Position);
                if (home)
                    ptz.HomeToken = preset.token;
                return preset.token;
            }
        }

        private void DeletePreset(string cameraId, string presetToken)
        {
            lock (state.Lock)
            {
                var ptz = Ptz(cameraId);
                ptz.Presets.RemoveAll(p => p.token == presetToken);
                if (ptz.HomeToken == presetToken)
                    ptz.HomeToken = null;
            }
        }

        private static PanTiltZoomVector Copy(PanTiltZoomVector v)
        {
            return v == null ? new PanTiltZoomVector() : new PanTiltZoomVector { x = v.x, y = v.y, z = v.z };
        }
    }
}
