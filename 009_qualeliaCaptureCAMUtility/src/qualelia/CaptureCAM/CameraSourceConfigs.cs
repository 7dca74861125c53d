using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using qualelia.CaptureCAM.HMI;

namespace qualelia.CaptureCAM
{
    /// <summary>Transport of a network camera's stream (the names the ONVIF/RTSP and Axis pages use).</summary>
    [DataContract]
    public enum NetworkProtocol
    {
        [EnumMember] RtpUDP,
        [EnumMember] Rtsp,
        [EnumMember] HTTP,
        [EnumMember] HTTPS,
        [EnumMember] axrtpu,
        [EnumMember] rtsp,
        [EnumMember] rtsphttp,
        [EnumMember] rtsphttps,
    }

    /// <summary>Whether the RTSP session of a camera is kept alive.</summary>
    [DataContract]
    public enum RtspKeepAliveState
    {
        [EnumMember] Unknown,
        [EnumMember] KeepAliveNotSupported,
        [EnumMember] KeepAliveSuported_Active,
        [EnumMember] KeepAliveSuported_Disabled,
    }

    /// <summary>What an HMI camera stamps on its frames.</summary>
    [DataContract]
    public enum HMICaptureMode
    {
        [EnumMember] Normal,
        [EnumMember] Timestamp,
    }

    /// <summary>Address and login of a network camera; the source configs of network cameras implement it.</summary>
    public interface INetworkCameraConfig
    {
        string Address { get; set; }
        int PortNr { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
    }

    /// <summary>
    /// The source settings of a camera, common to every camera type; each type has its own subclass.
    /// FrameDuration is in ticks of 100 ns.
    /// </summary>
    [DataContract]
    [KnownType(typeof(OnvifSourceConfig))]
    [KnownType(typeof(AxisSourceConfig))]
    [KnownType(typeof(UxH264SourceConfig))]
    [KnownType(typeof(PicoloDiligentSourceConfig))]
    [KnownType(typeof(MachineVisionSourceConfig))]
    [KnownType(typeof(HMICameraConfig))]
    [KnownType(typeof(CGigECamSourceConfig))]
    [KnownType(typeof(CCvbGigECamSourceConfig))]
    [KnownType(typeof(CebusGigECamSourceConfig))]
    [KnownType(typeof(CebusSlaveSourceConfig))]
    [XmlInclude(typeof(OnvifSourceConfig))]
    [XmlInclude(typeof(AxisSourceConfig))]
    [XmlInclude(typeof(UxH264SourceConfig))]
    [XmlInclude(typeof(PicoloDiligentSourceConfig))]
    [XmlInclude(typeof(MachineVisionSourceConfig))]
    [XmlInclude(typeof(HMICameraConfig))]
    [XmlInclude(typeof(CGigECamSourceConfig))]
    [XmlInclude(typeof(CCvbGigECamSourceConfig))]
    [XmlInclude(typeof(CebusGigECamSourceConfig))]
    [XmlInclude(typeof(CebusSlaveSourceConfig))]
    public class CameraSourceConfig
    {
        [DataMember] public int Width { get; set; }
        [DataMember] public int Height { get; set; }
        [DataMember] public int GopSize { get; set; }
        [DataMember] public long FrameDuration { get; set; }
        [DataMember] public bool DisablePTZ { get; set; }
        [DataMember] public bool EnablePDAControlPTZ { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }

        /// <summary>The colour format of the frames; cameras that share a storage folder must agree on it.</summary>
        public virtual string GetColorFormat()
        {
            return "Color";
        }
    }

    /// <summary>An ONVIF camera, or an RTSP camera (RtspServerKind tells which RTSP server it is).</summary>
    [DataContract]
    public class OnvifSourceConfig : CameraSourceConfig, INetworkCameraConfig
    {
        [DataMember] public string CameraName { get; set; }
        [DataMember] public string IPAddress { get; set; }
        [DataMember] public int PortNr { get; set; }
        [DataMember] public bool AuthenticationRequired { get; set; }
        [DataMember] public string LoginName { get; set; }
        [DataMember] public string Password { get; set; }
        [XmlIgnore] public Uri URI { get; set; }
        [DataMember] public string TransportProtocol { get; set; }
        [DataMember] public string ProfileToken { get; set; }
        [DataMember] public string ProfileName { get; set; }
        [DataMember] public string ProfileVideoSource { get; set; }
        [DataMember] public float ProfileVideoEncoderQuality { get; set; }
        [DataMember] public int ProfileVideoEncoderBitrateLimit { get; set; }
        [DataMember] public string Encoding { get; set; }
        [DataMember] public string EncodingPrecise { get; set; }
        [DataMember] public float Framerate { get; set; }
        [DataMember] public int RtspServerKind { get; set; }
        [DataMember] public RtspKeepAliveState KeepAlive { get; set; }
        [DataMember] public bool SkipKeepAlive { get; set; }
        [DataMember] public bool ExtendedLogging { get; set; }

        /// <summary>The URI as text, the form it is saved in.</summary>
        [XmlElement("URI")]
        public string UriString
        {
            get { return URI == null ? null : URI.OriginalString; }
            set { URI = string.IsNullOrEmpty(value) ? null : new Uri(value); }
        }

        string INetworkCameraConfig.Address
        {
            get { return IPAddress; }
            set { IPAddress = value; }
        }

        string INetworkCameraConfig.UserName
        {
            get { return LoginName; }
            set { LoginName = value; }
        }
    }

    /// <summary>An analog camera on a Picolo/Diligent board.</summary>
    [DataContract]
    public class PicoloDiligentSourceConfig : CameraSourceConfig
    {
        [DataMember] public int Connector { get; set; }
        [DataMember] public string VideoStandard { get; set; }
        /// <summary>Bits per second.</summary>
        [DataMember] public int AverageBitRate { get; set; }
    }

    /// <summary>An analog camera on a UxH264 board (board and connector count from 0).</summary>
    [DataContract]
    public class UxH264SourceConfig : CameraSourceConfig
    {
        [DataMember] public int Board { get; set; }
        [DataMember] public int Connector { get; set; }
        [DataMember] public int Decimation { get; set; }
        [DataMember] public string VideoStandard { get; set; }
        [DataMember] public string BitrateControl { get; set; }
        [DataMember] public int AverageBitRate { get; set; }
        [DataMember] public int MaximumBitRate { get; set; }
        [DataMember] public int VideoQuality { get; set; }
    }

    /// <summary>A video output of a machine vision program.</summary>
    [DataContract]
    public class MachineVisionSourceConfig : CameraSourceConfig
    {
        [DataMember] public string MVisionAddress { get; set; }
        [DataMember] public int MVisionControlPort { get; set; }
        [DataMember] public int MVisionDataPort { get; set; }
        [DataMember] public string ProgramName { get; set; }
        [DataMember] public uint ProgramID { get; set; }
        [DataMember] public bool OfflineProcess { get; set; }
        [DataMember] public string OfflineSyncCamId { get; set; }
        [DataMember] public string CameraName { get; set; }
        [DataMember] public int CameraID { get; set; }
    }

    /// <summary>The stream ports of a camera; a negative live port means the port is not fixed.</summary>
    [DataContract]
    public class CameraStreamConfig
    {
        [DataMember] public int LiveStreamPortNr { get; set; }
        [DataMember] public int ReplayStreamPortNr { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Display settings of a camera (image adjustment, orientation, zoom), kept in the camera's
    /// configuration and sent by the server as the camera's default display settings.
    /// </summary>
    [DataContract]
    public class CameraDisplayConfig
    {
        [DataMember] public double Brightness { get; set; }
        [DataMember] public double Contrast { get; set; }
        [DataMember] public double Saturation { get; set; }
        [DataMember] public double Hue { get; set; }
        [DataMember] public int Rotation { get; set; }
        [DataMember] public bool Flip { get; set; }
        /// <summary>Zoom centre in relative units (0..10000 on each axis).</summary>
        [DataMember] public Point ZoomCenter { get; set; } = new Point(5000, 5000);
        [DataMember] public double ZoomFactor { get; set; } = 1.0;
        [XmlIgnore] public bool ReadOnly { get; set; }

        /// <summary>
        /// Reads the settings from the child elements of root; with bIgnoreMissing a missing element
        /// keeps its value, else it throws.
        /// </summary>
        public void LoadFromXml(XmlElement root, bool bIgnoreMissing)
        {
            Brightness = Read(root, "Brightness", Brightness, bIgnoreMissing);
            Contrast = Read(root, "Contrast", Contrast, bIgnoreMissing);
            Saturation = Read(root, "Saturation", Saturation, bIgnoreMissing);
            Hue = Read(root, "Hue", Hue, bIgnoreMissing);
            Rotation = (int)Read(root, "Rotation", Rotation, bIgnoreMissing);
            Flip = Read(root, "Flip", Flip ? 1 : 0, bIgnoreMissing) != 0;
            ZoomCenter = new Point((int)Read(root, "ZoomCenterX", ZoomCenter.X, bIgnoreMissing), (int)Read(root, "ZoomCenterY", ZoomCenter.Y, bIgnoreMissing));
            ZoomFactor = Read(root, "ZoomFactor", ZoomFactor, bIgnoreMissing);
        }

        static double Read(XmlElement root, string name, double current, bool bIgnoreMissing)
        {
            XmlElement e = root[name];
            if (e == null)
            {
                if (bIgnoreMissing)
                    return current;
                throw new XmlException("Missing display setting " + name);
            }
            string s = e.InnerText.Trim();
            bool b;
            if (bool.TryParse(s, out b))
                return b ? 1 : 0;
            return double.Parse(s, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A further live stream of a network camera: its own source settings (of the camera's type) and
    /// live port (negative when not fixed).
    /// </summary>
    [DataContract]
    public class AlternativeLiveSourceConfig
    {
        public AlternativeLiveSourceConfig()
        {
        }

        public AlternativeLiveSourceConfig(CameraType type)
        {
            CamSource = CameraConfig.CreateSourceConfig(type);
        }

        [DataMember] public int Id { get; set; }
        [DataMember] public int PortNr { get; set; }
        [DataMember] public CameraSourceConfig CamSource { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }
}
