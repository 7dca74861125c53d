using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace qualelia.CaptureCAM
{
    [DataContract]
    public enum AccessLogFormat
    {
        [EnumMember] DEFAULT,
        [EnumMember] CSV,
    }

    /// <summary>The server's log of who viewed what: format, retention (days) and an alternative folder with its login.</summary>
    [DataContract]
    public class AccessLogConfiguration
    {
        public AccessLogConfiguration() { }

        public AccessLogConfiguration(AccessLogConfiguration other)
        {
            Format = other.Format;
            RetentionPeriod = other.RetentionPeriod;
            UseAlternativePath = other.UseAlternativePath;
            AlternativePath = other.AlternativePath;
            Username = other.Username;
            Password = other.Password;
        }

        [DataMember] public AccessLogFormat Format { get; set; }
        [DataMember] public int RetentionPeriod { get; set; }
        [DataMember] public bool UseAlternativePath { get; set; }
        [DataMember] public string AlternativePath { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string Password { get; set; }
    }

    /// <summary>General settings of the server.</summary>
    [DataContract]
    public class GeneralServerConfig
    {
        public GeneralServerConfig()
        {
            AccessLogConfiguration = new AccessLogConfiguration();
        }

        public GeneralServerConfig(GeneralServerConfig other)
        {
            EnableRemoteConfiguration = other.EnableRemoteConfiguration;
            AccessLogConfiguration = other.AccessLogConfiguration == null ? new AccessLogConfiguration() : new AccessLogConfiguration(other.AccessLogConfiguration);
            ReadOnly = other.ReadOnly;
        }

        [DataMember] public bool EnableRemoteConfiguration { get; set; }
        [DataMember] public AccessLogConfiguration AccessLogConfiguration { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>Settings that apply to every camera: the root folder of new cameras' storage.</summary>
    [DataContract]
    public class GeneralCameraConfig
    {
        public const string DefaultRoot = @"C:\VideoStorage";

        public GeneralCameraConfig()
        {
            DefaultRootPath = DefaultRoot;
        }

        public GeneralCameraConfig(GeneralCameraConfig other)
        {
            DefaultRootPath = other.DefaultRootPath ?? DefaultRoot;
            ReadOnly = other.ReadOnly;
        }

        [DataMember] public string DefaultRootPath { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>SNMPv3 privacy algorithm (the values of the SNMP agent's own enum).</summary>
    [DataContract]
    public enum QualeliaSnmpEncryptionAlgorithm
    {
        [EnumMember] None,
        [EnumMember] Des,
        [EnumMember] Aes128,
    }

    /// <summary>SNMPv3 authentication algorithm (the values of the SNMP agent's own enum).</summary>
    [DataContract]
    public enum QualeliaSnmpAuthenticationAlgorithm
    {
        [EnumMember] Md5,
        [EnumMember] Sha,
    }

    /// <summary>The SNMPv3 user of the server's agent.</summary>
    [DataContract]
    public class SnmpV3UserConfig
    {
        [DataMember] public string Username { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string EncryptionKey { get; set; }
        [DataMember] public QualeliaSnmpEncryptionAlgorithm EncrAlgorithm { get; set; }
        [DataMember] public QualeliaSnmpAuthenticationAlgorithm AuthAlgorithm { get; set; }
    }

    /// <summary>The server's SNMP agent.</summary>
    [DataContract]
    public class SNMPConfig
    {
        public SNMPConfig()
        {
            PortNr = 161;
            CommunityString = "public";
            V3_User = new SnmpV3UserConfig();
        }

        [DataMember] public bool Enabled { get; set; }
        [DataMember] public int PortNr { get; set; }
        [DataMember] public int CodePage { get; set; }
        [DataMember] public string CommunityString { get; set; }
        [DataMember] public SnmpV3UserConfig V3_User { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>The server's RTSP server: port and the cameras it serves (all, or the selected ids).</summary>
    [DataContract]
    public class RtspServerConfig
    {
        public RtspServerConfig()
        {
            PortNr = 554;
            SelectedCameras = new List<string>();
        }

        [DataMember] public bool Enabled { get; set; }
        [DataMember] public int PortNr { get; set; }
        [DataMember] public bool EnabledAllCameras { get; set; }
        [DataMember] public List<string> SelectedCameras { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>The camera of each of the 64 PDA signals; -1 is an empty slot.</summary>
    [DataContract]
    public class PdaSignalConfig
    {
        public const int SignalCount = 64;

        public PdaSignalConfig()
        {
            Assignments = Enumerable.Repeat(-1, SignalCount).ToArray();
        }

        [DataMember] public int[] Assignments { get; set; }

        /// <summary>The cameras on the first signals, in the order given; the other signals empty.</summary>
        public static PdaSignalConfig CreateDefaultConfig(List<int> cameraIds)
        {
            var config = new PdaSignalConfig();
            for (int i = 0; i < SignalCount && cameraIds != null && i < cameraIds.Count; i++)
                config.Assignments[i] = cameraIds[i];
            return config;
        }
    }

    /// <summary>The server's link to the process data acquisition (PDA) system.</summary>
    [DataContract]
    public class PdaCommConfig
    {
        public PdaCommConfig()
        {
            SignalAssignments = new PdaSignalConfig();
        }

        [DataMember] public int ListenPortNr { get; set; }
        [DataMember] public bool UseTcpForData { get; set; }
        [DataMember] public PdaSignalConfig SignalAssignments { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>Time synchronisation of the server by PTP on a network adapter.</summary>
    [DataContract]
    public class PTPConfig
    {
        [DataMember] public bool Enabled { get; set; }
        [DataMember] public string NdisName { get; set; }
        [DataMember] public int PTPDomain { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>A rule of the live view access control for one client (by name).</summary>
    [DataContract]
    [KnownType(typeof(SACPriorityLicense))]
    [KnownType(typeof(SACReservedLicense))]
    [KnownType(typeof(SACNetworkRange))]
    [XmlInclude(typeof(SACPriorityLicense))]
    [XmlInclude(typeof(SACReservedLicense))]
    [XmlInclude(typeof(SACNetworkRange))]
    public class SACLicense
    {
        public SACLicense()
        {
            Name = string.Empty;
        }

        [DataMember] public string Name { get; set; }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>The live view priority of a client.</summary>
    [DataContract]
    public class SACPriorityLicense : SACLicense
    {
        [DataMember] public int Priority { get; set; }
    }

    /// <summary>A client for which a live stream (a PDA licence) is reserved, when PDALicense is set.</summary>
    [DataContract]
    public class SACReservedLicense : SACLicense
    {
        [DataMember] public bool PDALicense { get; set; }
    }

    /// <summary>A rule for the clients of an address range (From to To).</summary>
    [DataContract]
    public class SACNetworkRange : SACLicense
    {
        public SACNetworkRange()
        {
            Name = string.Empty;
            FromAddress = "0.0.0.0";
            ToAddress = "0.0.0.0";
        }

        [DataMember] public string FromAddress { get; set; }
        [DataMember] public string ToAddress { get; set; }

        [XmlIgnore]
        public IPAddress From
        {
            get { return ParseAddress(FromAddress); }
        }

        [XmlIgnore]
        public IPAddress To
        {
            get { return ParseAddress(ToAddress); }
        }

        private static IPAddress ParseAddress(string address)
        {
            IPAddress ip;
            return IPAddress.TryParse(address, out ip) ? ip : IPAddress.Any;
        }
    }

    /// <summary>The live view priorities of the clients.</summary>
    [DataContract]
    public class SACPriorityConfig
    {
        public SACPriorityConfig()
        {
            Licenses = new List<SACLicense>();
        }

        [DataMember] public bool EnableSingleRules { get; set; }
        [DataMember] public List<SACLicense> Licenses { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
    }
}
