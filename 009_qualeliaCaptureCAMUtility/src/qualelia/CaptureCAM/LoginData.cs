using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// The login of a player or client at a recording server: a plain account, a domain account
    /// ("user@domain" or Domain set) or the Windows login of the current user.
    /// </summary>
    [DataContract]
    public class LoginData
    {
        public LoginData()
            : this("admin", "")
        {
        }

        public LoginData(string userName)
            : this(userName, "")
        {
        }

        public LoginData(string userName, string pwd)
        {
            UserName = userName ?? "";
            Pwd = pwd ?? "";
            int i = UserName.LastIndexOf('@');
            if (i > 0 && i < UserName.Length - 1)
            {
                DomainUserName = UserName.Substring(0, i);
                Domain = UserName.Substring(i + 1);
            }
        }

        public LoginData(string userName, string pwd, string domain, List<byte[]> mappedAdGroupSids)
        {
            UserName = userName ?? "";
            Pwd = pwd ?? "";
            DomainUserName = UserName;
            Domain = domain;
            MappedAdGroupSids = mappedAdGroupSids;
        }

        /// <summary>The login of a user of the server's user management; none (user management off) gives an empty login.</summary>
        public LoginData(CCUser user)
            : this(user == null ? "" : user.SecurityScope == Scope.Domain ? user.NameInScope : user.Name, user?.Password, user != null && user.SecurityScope == Scope.Domain ? user.Domain : null, null)
        {
            Succeeded = user != null;
        }

        /// <summary>Sets the account: domain\user, "user@domain" or a plain name.</summary>
        public void SetUser(string userName, string pwd)
        {
            UserName = userName ?? "";
            Pwd = pwd ?? "";
            DomainUserName = UserName;
            Domain = null;
            int i = UserName.IndexOf('\\');
            int at = UserName.LastIndexOf('@');
            if (i > 0 && i < UserName.Length - 1)
            {
                Domain = UserName.Substring(0, i);
                DomainUserName = UserName.Substring(i + 1);
            }
            else if (at > 0 && at < UserName.Length - 1)
            {
                DomainUserName = UserName.Substring(0, at);
                Domain = UserName.Substring(at + 1);
            }
        }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Pwd { get; set; }

        /// <summary>The domain of a domain account; null for a plain account.</summary>
        [DataMember]
        public string Domain { get; set; }

        /// <summary>The account name within Domain.</summary>
        [DataMember]
        public string DomainUserName { get; set; }

        [DataMember]
        public bool DoWindowsAuth { get; set; }

        /// <summary>Set once the user (or the domain) confirmed the login.</summary>
        [DataMember]
        public bool IsAuthenticated { get; set; }

        [DataMember]
        public List<byte[]> MappedAdGroupSids { get; set; }

        /// <summary>Names of the domain groups of the user that the server maps.</summary>
        [DataMember]
        public List<string> MappedAdGroupNames { get; set; }

        /// <summary>The binary SID of a domain account, once the domain confirmed it.</summary>
        [DataMember]
        public byte[] UserSID { get; set; }

        public bool SavePwd { get; set; }

        /// <summary>Set once the login was given (the login dialog's OK) or a server accepted it.</summary>
        public bool Succeeded { get; set; }

        public bool IsDomainAccount
        {
            get { return !String.IsNullOrEmpty(Domain); }
        }

        /// <summary>
        /// A domain or Windows login that was confirmed is confirmed again when it is loaded.
        /// </summary>
        public bool RedoDomainAuthentication
        {
            get { return IsAuthenticated && (IsDomainAccount || DoWindowsAuth); }
        }

        /// <summary>
        /// Drops the confirmation (and the groups it brought).
        /// </summary>
        public void RevokeAuthentication()
        {
            IsAuthenticated = false;
            MappedAdGroupSids = null;
        }

        /// <summary>
        /// Writes a "LoginData" element; the password only when it is to be saved, encrypted.
        /// </summary>
        public void Save(System.Xml.XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("LoginData");
            xmlOut.WriteElementString("UserName", UserName ?? "");
            xmlOut.WriteElementString("Password", SavePwd ? Crypt.Encrypt(Pwd ?? "") : "");
            xmlOut.WriteElementString("Domain", Domain ?? "");
            xmlOut.WriteElementString("DomainUserName", DomainUserName ?? "");
            xmlOut.WriteElementString("DoWindowsAuth", DoWindowsAuth.ToString());
            xmlOut.WriteElementString("SavePwd", SavePwd.ToString());
            xmlOut.WriteElementString("IsAuthenticated", IsAuthenticated.ToString());
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads what Save wrote (the children of a "LoginData" element).
        /// </summary>
        public void Load(System.Xml.XmlNode xmlIn)
        {
            Func<string, string> text = name => xmlIn[name] == null ? "" : xmlIn[name].InnerText;
            bool flag;
            UserName = text("UserName");
            string password = text("Password");
            Pwd = password.Length > 0 ? Crypt.Decrypt(password) : "";
            Domain = text("Domain").Length > 0 ? text("Domain") : null;
            DomainUserName = text("DomainUserName").Length > 0 ? text("DomainUserName") : null;
            DoWindowsAuth = bool.TryParse(text("DoWindowsAuth"), out flag) && flag;
            SavePwd = bool.TryParse(text("SavePwd"), out flag) && flag;
            IsAuthenticated = bool.TryParse(text("IsAuthenticated"), out flag) && flag;
        }

        public override string ToString()
        {
            return IsDomainAccount ? DomainUserName + "@" + Domain : UserName;
        }
    }

    /// <summary>
    /// How a live stream is carried from the server (transport), and which of its streams
    /// (main or sub stream) is sent.
    /// </summary>
    public enum StreamMode
    {
        Auto = 0,
        AUTO = Auto,
        AutoSelect = Auto,
        UDP = 1,
        UNICAST = UDP,
        TCP = 2,
        TCPActive = 3,
        TCP_ACTIVE = TCPActive,
        Mainstream = 4,
        Substream = 5
    }

    /// <summary>
    /// One live stream of a camera (0 the original, others alternative streams of lower
    /// resolution). Sorted from the smallest resolution up.
    /// </summary>
    [DataContract]
    public class CCLiveStreamData : IComparable<CCLiveStreamData>
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        /// <summary>Ticks per frame; 0 when the server does not tell.</summary>
        [DataMember]
        public long FrameDuration { get; set; }

        /// <summary>The source id the server knows an alternative stream by.</summary>
        public static string CreateStreamId(string sourceId, int streamId)
        {
            return streamId > 0 ? sourceId + "#" + streamId : sourceId;
        }

        /// <summary>True when the stream has at least the resolution of the display.</summary>
        public bool FitResolution(int displayWidth, int displayHeight)
        {
            return Width >= displayWidth && Height >= displayHeight;
        }

        /// <summary>How far the stream's pixel count is off the display's: 0 fits exactly.</summary>
        public uint ScoreResolutionFit(int displayWidth, int displayHeight)
        {
            long diff = (long)Width * Height - (long)displayWidth * displayHeight;
            return (uint)Math.Min(uint.MaxValue, Math.Abs(diff));
        }

        public int CompareTo(CCLiveStreamData other)
        {
            if (other == null)
                return 1;
            return ((long)Width * Height).CompareTo((long)other.Width * other.Height);
        }
    }

    /// <summary>
    /// A named sequence (bookmark) of recorded video of a camera.
    /// </summary>
    [DataContract]
    public class CCSequence
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public long Begin { get; set; }

        [DataMember]
        public long End { get; set; }
    }
}
