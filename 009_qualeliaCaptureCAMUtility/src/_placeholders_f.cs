// Placeholders of types written by other helpers, so that this branch compiles alone.
// The lead deletes this file at merge.
using System;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
    [DataContract]
    public class ClientConnectionInfo
    {
        [DataMember] public string Address { get; set; }
    }

    [DataContract]
    public class LoginData
    {
        public LoginData() { }
        public LoginData(string userName, string pwd) { UserName = userName; Pwd = pwd; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Pwd { get; set; }
    }

    [DataContract]
    public class CCSequence
    {
        [DataMember] public string Name { get; set; }
    }

    [DataContract]
    public enum StreamMode
    {
        [EnumMember] Live,
    }

    [DataContract]
    public class CCLiveStreamData
    {
        [DataMember] public string Id { get; set; }
    }
}

namespace qualelia.CaptureCAM.Data
{
    [DataContract]
    public class VideoFormat
    {
        [DataMember] public int Width { get; set; }
        [DataMember] public int Height { get; set; }
        [DataMember] public int GopSize { get; set; }
    }
}
