// PTZ data of a camera as the recording server's PTZ service reports it (qualelia.CaptureCAM): presets,
// status and position. In 009 because they are service data, read by 005's preset page and 013's viewer.
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
    [DataContract]
    public class PanTiltZoomVector
    {
        [DataMember] public float x { get; set; }
        [DataMember] public float y { get; set; }
        [DataMember] public float z { get; set; }
    }

    [DataContract]
    public class PTZPreset
    {
        [DataMember] public string token { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public int Number { get; set; }
        /// <summary>Null when the preset has no stored position.</summary>
        [DataMember] public PanTiltZoomVector position { get; set; }
    }

    [DataContract]
    public class PTZStatus
    {
        [DataMember] public PanTiltZoomVector position { get; set; }
    }

    /// <summary>The range of absolute pan, tilt and zoom positions of a camera.</summary>
    [DataContract]
    public class PTZPositionZoomCapabilities
    {
        [DataMember] public float PanMin { get; set; }
        [DataMember] public float PanMax { get; set; }
        [DataMember] public float TiltMin { get; set; }
        [DataMember] public float TiltMax { get; set; }
        [DataMember] public float ZoomMin { get; set; }
        [DataMember] public float ZoomMax { get; set; }
    }

    /// <summary>What the PTZ of a camera supports.</summary>
    [DataContract]
    public class PTZCapabilities
    {
        [DataMember] public PTZPositionZoomCapabilities AbsolutePTZPositionSpace { get; set; }
        [DataMember] public bool HomeSupported { get; set; }
        [DataMember] public bool AutoFocusSupported { get; set; }
        [DataMember] public bool AutoFocusOn { get; set; }
    }
}
