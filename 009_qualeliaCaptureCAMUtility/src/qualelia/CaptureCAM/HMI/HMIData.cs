using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM.HMI
{
    /// <summary>Where HMI desktop agents answer the discovery (multicast group and port) and the id of their service.</summary>
    public static class HMICamDiscovery
    {
        public static readonly Guid HMICamGuid = new Guid("6f1f5c9e-3a52-4c0e-9a8b-4d1a2f0c7e31");
        public const string HMICamMCastAddress = "239.255.21.21";
        public const int HMICamMCastPort = 14821;
    }

    /// <summary>
    /// A screen capture of an HMI desktop: a monitor (CaptureMonitor &gt;= 0), all monitors (0 with the
    /// virtual screen's size) or a region (-1), from CaptureOffset on, Width x Height.
    /// </summary>
    [DataContract]
    public class HMICameraConfig : CameraSourceConfig
    {
        [DataMember] public string HMIAddress { get; set; }
        [DataMember] public int HMIControlPort { get; set; }
        [DataMember] public string CameraName { get; set; }
        [DataMember] public int HmiCamId { get; set; }
        [DataMember] public int BitDepth { get; set; }
        [DataMember] public int LossFactor { get; set; }
        [DataMember] public int CaptureMonitor { get; set; }
        [DataMember] public Point CaptureOffset { get; set; }
        [DataMember] public HMICaptureMode CaptureMode { get; set; }
    }

    /// <summary>A monitor of an HMI desktop: its number and its place in the virtual screen.</summary>
    [DataContract]
    public class MonitorInfo
    {
        [DataMember] public int Index { get; set; }
        [DataMember] public Rectangle Dimensions { get; set; }
    }

    /// <summary>A camera an HMI desktop agent offers (a capture of its desktop), sent on DataPort.</summary>
    [DataContract]
    public class HMICameraInfo
    {
        [DataMember] public int CameraIndex { get; set; }
        [DataMember] public string CameraName { get; set; }
        [DataMember] public int DataPort { get; set; }
        [DataMember] public string Status { get; set; }
    }

    /// <summary>
    /// The desktop of an HMI agent: its host, control (WCF) port, version, screens and cameras.
    /// SourceIP is set by the client to the address it reached the agent on.
    /// </summary>
    [DataContract]
    public class DesktopInfo
    {
        public DesktopInfo()
        {
            Cameras = new List<HMICameraInfo>();
            Monitors = new List<MonitorInfo>();
        }

        [DataMember] public string SourceHost { get; set; }
        [DataMember] public string SourceIP { get; set; }
        [DataMember] public int WCFPort { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public int BitDepth { get; set; }
        [DataMember] public Rectangle VirtualScreen { get; set; }
        [DataMember] public List<MonitorInfo> Monitors { get; set; }
        [DataMember] public List<HMICameraInfo> Cameras { get; set; }
    }

    /// <summary>One camera of a desktop, as a row of the Manager's list of HMI cameras.</summary>
    public class CameraDesktopInfoPair
    {
        public CameraDesktopInfoPair(HMICameraInfo camera, DesktopInfo desktop)
        {
            Camera = camera;
            Desktop = desktop;
        }

        public HMICameraInfo Camera { get; private set; }
        public DesktopInfo Desktop { get; private set; }

        public string CameraName
        {
            get { return Camera != null ? Camera.CameraName : string.Empty; }
        }

        public int DataPort
        {
            get { return Camera != null ? Camera.DataPort : 0; }
        }

        public string Status
        {
            get { return Camera != null ? Camera.Status : string.Empty; }
        }

        public string SourceHost
        {
            get { return Desktop != null ? Desktop.SourceHost : string.Empty; }
        }

        public string SourceIP
        {
            get { return Desktop != null ? Desktop.SourceIP : string.Empty; }
        }

        public string Version
        {
            get { return Desktop != null ? Desktop.Version : string.Empty; }
        }

        /// <summary>True for the camera of that name on the desktop reached at host (name or IP) and control port.</summary>
        public bool MatchesCam(string cameraName, string host, int port)
        {
            if (Desktop == null || Desktop.WCFPort != port || !string.Equals(CameraName, cameraName, StringComparison.OrdinalIgnoreCase))
                return false;
            return string.Equals(host, Desktop.SourceIP, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(host, Desktop.SourceHost, StringComparison.OrdinalIgnoreCase);
        }
    }
}
