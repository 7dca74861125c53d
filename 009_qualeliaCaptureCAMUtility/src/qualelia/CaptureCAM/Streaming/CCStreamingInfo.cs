using System;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM.Streaming
{
    /// <summary>What the server streams of a camera: its status, live streams and the replay port.</summary>
    [DataContract]
    public class CCStreamingInfo
    {
        [DataMember] public int ServerVersion { get; set; }
        [DataMember] public CameraStatus Status { get; set; }
        [DataMember] public int StreamPortNr { get; set; }
        [DataMember] public CCLiveStreamData[] LiveStreams { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
    }

    /// <summary>Answer to a live session start: its id, or why it was refused.</summary>
    [DataContract]
    public class CCLiveStreamInfo
    {
        [DataMember] public int SessionId { get; set; }
        [DataMember] public int ErrorCode { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
        [DataMember] public bool MainstreamAccessDenied { get; set; }
    }
}
