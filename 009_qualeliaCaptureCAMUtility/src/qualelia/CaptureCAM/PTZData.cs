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
    }

    [DataContract]
    public class PTZStatus
    {
        [DataMember] public PanTiltZoomVector position { get; set; }
    }
}
