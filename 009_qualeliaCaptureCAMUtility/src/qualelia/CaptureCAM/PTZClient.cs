/*
 * Declares the WCF contract for PTZ control and a ClientBase proxy that forwards each call
 * unchanged to its Channel. The four queries take only a camera id. Goto, AbsoluteMove, SetPreset,
 * SetHomePreset and RemovePreset each come as a pair: one sends user name and password as strings,
 * the V4 one sends a LoginData. Only these ten changing operations declare a CCError fault, so a
 * server rejection of them reaches the caller as FaultException<CCError> with the details in
 * Detail.
 */
using System;
using System.ServiceModel;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// PTZ of the server's cameras: capabilities, position, presets. A null preset token means the
    /// home position (Goto) or a new preset (SetPreset); SetPreset and SetHomePreset answer the token.
    /// The plain forms log in with user name and password (pre-V4 servers), the V4 forms with LoginData.
    /// </summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCPTZ
    {
        /// <summary>
        /// Queries carry no credentials and declare no CCError fault.
        /// </summary>
        [OperationContract]
        PTZCapabilities GetCapabilities(string cameraId);

        [OperationContract]
        PTZStatus GetStatus(string cameraId);

        [OperationContract]
        PTZPreset[] GetPresets(string cameraId);

        [OperationContract]
        PTZPreset GetHomePreset(string cameraId);

        /// <summary>
        /// Moves to the preset given by presetToken at the given speed.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void Goto(string cameraId, string presetToken, PanTiltZoomVector speed, string userName, string password);

        /// <summary>
        /// Same move as Goto, with the whole LoginData in place of user name and password.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void GotoV4(string cameraId, string presetToken, PanTiltZoomVector speed, LoginData login);

        /// <summary>
        /// position is the absolute target; speed is the move's speed.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void AbsoluteMove(string cameraId, PanTiltZoomVector position, PanTiltZoomVector speed, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(CCError))]
        void AbsoluteMoveV4(string cameraId, PanTiltZoomVector position, PanTiltZoomVector speed, LoginData login);

        /// <summary>
        /// presetName is the label stored with the preset; the returned string is its token for
        /// later Goto and RemovePreset calls.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        string SetPreset(string cameraId, string presetName, string presetToken, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(CCError))]
        string SetPresetV4(string cameraId, string presetName, string presetToken, LoginData login);

        /// <summary>
        /// Same parameters and answer as SetPreset, but stores the home position.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        string SetHomePreset(string cameraId, string presetName, string presetToken, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(CCError))]
        string SetHomePresetV4(string cameraId, string presetName, string presetToken, LoginData login);

        /// <summary>
        /// Deletes the preset with that token, logging in with user name and password.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void RemovePreset(string cameraId, string presetToken, string userName, string password);

        [OperationContract]
        [FaultContract(typeof(CCError))]
        void RemovePresetV4(string cameraId, string presetToken, LoginData login);
    }

    /// <summary>PTZ of the server's cameras (service "CCPTZ").</summary>
    public class CCPTZClient : ClientBase<ICCPTZ>, ICCPTZ, IDisposable
    {
        /// <summary>
        /// The binding and address come from CCServiceEndpoints for the PTZ service on the given
        /// server. ClientBase opens the channel on the first call.
        /// </summary>
        public CCPTZClient(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.PTZ))
        {
        }

        /// <summary>
        /// The queries pass straight through; any communication error surfaces from the Channel
        /// call.
        /// </summary>
        public PTZCapabilities GetCapabilities(string cameraId) { return Channel.GetCapabilities(cameraId); }
        public PTZStatus GetStatus(string cameraId) { return Channel.GetStatus(cameraId); }
        public PTZPreset[] GetPresets(string cameraId) { return Channel.GetPresets(cameraId); }
        public PTZPreset GetHomePreset(string cameraId) { return Channel.GetHomePreset(cameraId); }

        /// <summary>
        /// Every forwarder below adds nothing to its call; the returned token or fault comes from
        /// the server unchanged.
        /// </summary>
        public void Goto(string cameraId, string presetToken, PanTiltZoomVector speed, string userName, string password)
        {
            Channel.Goto(cameraId, presetToken, speed, userName, password);
        }

        public void GotoV4(string cameraId, string presetToken, PanTiltZoomVector speed, LoginData login)
        {
            Channel.GotoV4(cameraId, presetToken, speed, login);
        }

        public void AbsoluteMove(string cameraId, PanTiltZoomVector position, PanTiltZoomVector speed, string userName, string password)
        {
            Channel.AbsoluteMove(cameraId, position, speed, userName, password);
        }

        public void AbsoluteMoveV4(string cameraId, PanTiltZoomVector position, PanTiltZoomVector speed, LoginData login)
        {
            Channel.AbsoluteMoveV4(cameraId, position, speed, login);
        }

        public string SetPreset(string cameraId, string presetName, string presetToken, string userName, string password)
        {
            return Channel.SetPreset(cameraId, presetName, presetToken, userName, password);
        }

        public string SetPresetV4(string cameraId, string presetName, string presetToken, LoginData login)
        {
            return Channel.SetPresetV4(cameraId, presetName, presetToken, login);
        }

        public string SetHomePreset(string cameraId, string presetName, string presetToken, string userName, string password)
        {
            return Channel.SetHomePreset(cameraId, presetName, presetToken, userName, password);
        }

        public string SetHomePresetV4(string cameraId, string presetName, string presetToken, LoginData login)
        {
            return Channel.SetHomePresetV4(cameraId, presetName, presetToken, login);
        }

        public void RemovePreset(string cameraId, string presetToken, string userName, string password)
        {
            Channel.RemovePreset(cameraId, presetToken, userName, password);
        }

        public void RemovePresetV4(string cameraId, string presetToken, LoginData login)
        {
            Channel.RemovePresetV4(cameraId, presetToken, login);
        }

        /// <summary>
        /// This public Dispose re-implements IDisposable, so a using block goes through SafeClose
        /// instead of ClientBase's own IDisposable, which calls Close.
        /// </summary>
        public void Dispose()
        {
            this.SafeClose();
        }
    }
}
