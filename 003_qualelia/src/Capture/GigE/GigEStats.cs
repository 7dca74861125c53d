using System;
using System.Runtime.Serialization;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Identity and grab/encode statistics of one GigE camera, as a grabber reports them.
    /// </summary>
    [DataContract]
    public class GigEStats
    {
        [DataMember] public string CaptureCamName { get; set; }
        [DataMember] public string CameraModel { get; set; }
        [DataMember] public string CameraVendor { get; set; }
        [DataMember] public string CameraUsername { get; set; }
        [DataMember] public string IPAddress { get; set; }
        [DataMember] public string MACAddress { get; set; }
        [DataMember] public string NetworkAdapter { get; set; }
        [DataMember] public string AccessToken { get; set; }
        [DataMember] public bool IsSlave { get; set; }
        [DataMember] public bool HasError { get; set; }
        [DataMember] public uint ProcessedFrames { get; set; }
        [DataMember] public uint CorruptFrames { get; set; }
        [DataMember] public uint MissedFrames { get; set; }
        [DataMember] public uint GrabFrameRate { get; set; }
        [DataMember] public uint EncFrames { get; set; }
        [DataMember] public uint EncRejectedFrames { get; set; }
        [DataMember] public uint EncBytes { get; set; }
    }

    /// <summary>
    /// A camera as the GigE manager lists it: its device number within the SDK and its data; a
    /// file grabber (frames read from a file) names its file.
    /// </summary>
    [DataContract]
    public class GigECamera
    {
        public GigECamera() { }

        public GigECamera(int deviceNumber, GigEStats deviceData)
        {
            DeviceNr = deviceNumber;
            DeviceData = deviceData;
        }

        [DataMember] public int DeviceNr { get; set; }
        [DataMember] public GigEStats DeviceData { get; set; }
        [DataMember] public bool IsFileGabber { get; set; }
        [DataMember] public string FileLocation { get; set; }
    }

    /// <summary>
    /// Outcome of loading or unloading the GigE SDK runtime.
    /// </summary>
    [DataContract]
    public class MILLoadReply
    {
        public MILLoadReply() { }

        public MILLoadReply(bool success)
        {
            Success = success;
        }

        public MILLoadReply(bool success, string errorMsg)
        {
            Success = success;
            ErrorMsg = errorMsg;
        }

        [DataMember] public bool Success { get; set; }
        [DataMember] public string ErrorMsg { get; set; }
    }

    public enum GigEValidationStatus
    {
        Ok = 0,
        Error = 1,
        CameraNotAvailable = 2,
        ConfigError = 3,
    }

    /// <summary>
    /// Outcome of validating a camera configuration; Config carries the configuration as the
    /// grabber completed it (size, MAC, device number).
    /// </summary>
    [DataContract]
    public class GigEValidationReply
    {
        [DataMember] public GigEValidationStatus Status { get; set; }
        [DataMember] public qualelia.CaptureCAM.CGigECamSourceConfig Config { get; set; }
    }

    /// <summary>
    /// Temperature measurement of a FLIR AX5 thermal camera: the measured points (x, y, value).
    /// </summary>
    [DataContract]
    public class FlirAx5MeasurementData
    {
        public FlirAx5MeasurementData()
        {
            Points = new System.Collections.Generic.List<Tuple<int, int, double>>();
        }

        [DataMember] public System.Collections.Generic.List<Tuple<int, int, double>> Points { get; set; }
    }

    /// <summary>
    /// State of a GigE SDK manager. The status program names Loaded "Ready" and Unloaded "Stopped".
    /// </summary>
    public enum ManagerStatus
    {
        Unloaded = 0,
        Stopped = Unloaded,
        Loading = 1,
        Loaded = 2,
        Ready = Loaded,
        Unloading = 3,
        Error = 4,
    }

    /// <summary>
    /// State of a grabber process as GetStatus reports it.
    /// </summary>
    public enum GrabberProcessStatus
    {
        Stopped = 0,
        Ready = 1,
        Running = 2,
        Error = 3,
    }

    /// <summary>
    /// GetStatus values as the controlling side reads them (same values as GrabberProcessStatus).
    /// </summary>
    public enum GrabberStatus
    {
        g_stopped = GrabberProcessStatus.Stopped,
        g_ready = GrabberProcessStatus.Ready,
        g_running = GrabberProcessStatus.Running,
        g_error = GrabberProcessStatus.Error,
    }
}
