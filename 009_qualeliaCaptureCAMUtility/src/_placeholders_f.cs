// PLACEHOLDERS, to be replaced. ClientConnectionInfo and Data.VideoFormat are written for real by part 010's work in 009:
// delete them here when that lands.
using System;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
    [DataContract]
    public class ClientConnectionInfo
    {
        [DataMember] public string Address { get; set; }
    }

}

namespace qualelia.CaptureCAM.Data
{
    [DataContract]
    public class VideoFormat
    {
        [DataMember] public int Width { get; set; }
        [DataMember] public int Height { get; set; }
        [DataMember] public long FrameDuration { get; set; }
        [DataMember] public int GopSize { get; set; }
    }
}
