// PLACEHOLDERS, to be replaced: the contracts in 009 use LoginData, CCSequence, StreamMode and
// CCLiveStreamData, so their real definitions (006's player types) must live in 009, namespace
// qualelia.CaptureCAM: whoever writes them for real moves them here into their own files and deletes them
// from this file.
using System;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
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
