/*
 * Describes a recording server's cameras and settings for both XmlSerializer and the data-contract
 * serializer. A CameraConfig built with a type gets its source-settings class from
 * CreateSourceConfig, plus new stream, display and storage objects. SerializeToXml and
 * DeserializeFromXml underlie Clone, LoadFromFile and SaveToFile. LoadFromFile passes the parsed
 * copy through CopyValidMembersTo, so only cameras with an id reach this instance. Members marked
 * XmlIgnore that have no DataMember travel in neither form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using qualelia.CaptureCAM.HMI;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Each member is marked EnumMember without a Value, so the data-contract form carries the
    /// member's name, and renaming a member changes that form.
    /// </summary>
    [DataContract]
    public enum CameraRecordingMode
    {
        [EnumMember] Always,
        [EnumMember] Never,
        [EnumMember] DisplayOnly,
        [EnumMember] LiveCamOnly,
        [EnumMember] EnablePda,
        [EnumMember] DisablePda,
    }

    /// <summary>Configuration of one camera of the server.</summary>
    [DataContract]
    public class CameraConfig
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool Enabled { get; set; }
        [DataMember] public CameraType CamType { get; set; }
        [DataMember] public CameraRecordingMode CamRecordingMode { get; set; }
        [DataMember] public bool EnableLiveVideoWhenNotRecording { get; set; }
        [DataMember] public bool IsMarkedForDelete { get; set; }
        /// <summary>
        /// ReadOnly has XmlIgnore and no DataMember, so neither serializer carries it, and a cloned
        /// or loaded camera starts with false.
        /// </summary>
        [XmlIgnore] public bool ReadOnly { get; set; }
        [DataMember] public CameraSourceConfig Source { get; set; }
        [DataMember] public CameraStreamConfig Stream { get; set; }
        [DataMember] public CameraDisplayConfig DisplaySettings { get; set; }
        [DataMember] public List<AlternativeLiveSourceConfig> AlternativeLiveSources { get; set; }

        /// <summary>The storage as it is saved (a V4 server's storage is a <see cref="CameraStorageConfigV4"/>).</summary>
        [DataMember(Name = "Storage")]
        [XmlElement("Storage")]
        public CameraStorageConfig StorageSettings { get; set; }

        /// <summary>
        /// Storage is the interface view of StorageSettings and is not serialized itself. The
        /// setter casts, so a value that is not a CameraStorageConfig throws InvalidCastException,
        /// while null is stored as null.
        /// </summary>
        [XmlIgnore]
        public ICameraStorageConfig Storage
        {
            get { return StorageSettings; }
            set { StorageSettings = (CameraStorageConfig)value; }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It leaves Source, Stream,
        /// DisplaySettings, Storage and AlternativeLiveSources null.
        /// </summary>
        public CameraConfig()
        {
        }

        /// <summary>A new camera of type <paramref name="type"/>: its source settings, ports, display and storage.</summary>
        public CameraConfig(CameraType type, bool isV4)
        {
            // CamRecordingMode is not set and keeps its default, Always, the first member with
            // value 0. Id, Name and AlternativeLiveSources stay null.
            CamType = type;
            Enabled = true;
            Source = CreateSourceConfig(type);
            Stream = new CameraStreamConfig();
            DisplaySettings = new CameraDisplayConfig();
            Storage = isV4 ? new CameraStorageConfigV4() : new CameraStorageConfig();
        }

        /// <summary>The source settings class of a camera type.</summary>
        public static CameraSourceConfig CreateSourceConfig(CameraType type)
        {
            // ONVIFCam and RTSPCam share OnvifSourceConfig. Any type not listed, including a value
            // outside the enum, gets the base CameraSourceConfig.
            switch (type)
            {
                case CameraType.ONVIFCam:
                case CameraType.RTSPCam:
                    return new OnvifSourceConfig();
                case CameraType.NetworkCam:
                    return new AxisSourceConfig();
                case CameraType.Live:
                    return new PicoloDiligentSourceConfig();
                case CameraType.Live_H264:
                    return new UxH264SourceConfig();
                case CameraType.HMICam:
                    return new HMICameraConfig();
                case CameraType.VMVCam:
                    return new MachineVisionSourceConfig();
                case CameraType.GigeESimple:
                    return new CebusGigECamSourceConfig();
                case CameraType.GigeESimpleSlave:
                    return new CebusSlaveSourceConfig();
                case CameraType.GigeE:
                    return new CCvbGigECamSourceConfig();
                case CameraType.GigeM:
                    return new CGigECamSourceConfig();
                default:
                    return new CameraSourceConfig();
            }
        }
    }

    /// <summary>
    /// Configuration of a recording server as the server keeps it (XML): its cameras and the ids of the
    /// cameras whose storage is to be deleted.
    /// </summary>
    [DataContract]
    [XmlRoot("VideoServerConfiguration")]
    public class VideoServerConfiguration
    {
        /// <summary>
        /// XmlSerializer runs this constructor before reading, so a list or settings element absent
        /// from the XML leaves these defaults in place rather than null.
        /// </summary>
        public VideoServerConfiguration()
        {
            Cameras = new List<CameraConfig>();
            CamIdsMarkedForStorageDeletion = new List<string>();
            GeneralSettings = new GeneralServerConfig();
            GlobalCameraSettings = new GeneralCameraConfig();
            LiveViewPriorities = new SACPriorityConfig();
            PTP = new PTPConfig();
            PdaComm = new PdaCommConfig();
            RtspServerConfig = new RtspServerConfig();
            Snmp = new SNMPConfig();
        }

        [DataMember] public List<CameraConfig> Cameras { get; set; }
        [DataMember] public List<string> CamIdsMarkedForStorageDeletion { get; set; }
        [DataMember] public GeneralServerConfig GeneralSettings { get; set; }
        [DataMember] public GeneralCameraConfig GlobalCameraSettings { get; set; }
        [DataMember] public SACPriorityConfig LiveViewPriorities { get; set; }
        [DataMember] public PTPConfig PTP { get; set; }
        [DataMember] public PdaCommConfig PdaComm { get; set; }
        [DataMember] public RtspServerConfig RtspServerConfig { get; set; }
        [DataMember] public SNMPConfig Snmp { get; set; }
        /// <summary>
        /// These four flags are members of neither serializer's form. DeserializeFromXml restores
        /// only IsV4, taken from its argument.
        /// </summary>
        [XmlIgnore] public bool IsV4 { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }
        [XmlIgnore] public bool CreatedFromFile { get; set; }
        [XmlIgnore] public bool EnforceValidation { get; set; }

        public static VideoServerConfiguration CreateDefaultConfiguration(bool isV4)
        {
            return new VideoServerConfiguration { IsV4 = isV4 };
        }

        public static VideoServerConfiguration DeserializeFromXml(string xml, bool isV4)
        {
            var serializer = new XmlSerializer(typeof(VideoServerConfiguration));
            using (var reader = new StringReader(xml))
            {
                var configuration = (VideoServerConfiguration)serializer.Deserialize(reader);
                configuration.IsV4 = isV4;
                return configuration;
            }
        }

        public string SerializeToXml(bool isV4)
        {
            var serializer = new XmlSerializer(typeof(VideoServerConfiguration));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>A deep copy (through the XML form) that shares nothing with <paramref name="configuration"/>.</summary>
        public static VideoServerConfiguration Clone(VideoServerConfiguration configuration)
        {
            // Only IsV4 survives the round trip. ReadOnly, CreatedFromFile, EnforceValidation and
            // each camera's ReadOnly come back false.
            return DeserializeFromXml(configuration.SerializeToXml(configuration.IsV4), configuration.IsV4);
        }

        /// <summary>Copies the cameras that have an id, the deletion list and the server settings into <paramref name="target"/>.</summary>
        public void CopyValidMembersTo(VideoServerConfiguration target)
        {
            // Builds a new list that shares the camera objects. For example, cameras with Id "1",
            // Id null, an empty Id, and a null entry leave only the first. Cameras and
            // CamIdsMarkedForStorageDeletion must be non-null, or ArgumentNullException is thrown.
            target.Cameras = Cameras.Where(camera => camera != null && !string.IsNullOrEmpty(camera.Id)).ToList();
            target.CamIdsMarkedForStorageDeletion = new List<string>(CamIdsMarkedForStorageDeletion);
            // Settings objects are passed by reference, not copied. A null one is replaced by a
            // new default, so the target never ends with a null settings member.
            target.GeneralSettings = GeneralSettings ?? new GeneralServerConfig();
            target.GlobalCameraSettings = GlobalCameraSettings ?? new GeneralCameraConfig();
            target.LiveViewPriorities = LiveViewPriorities ?? new SACPriorityConfig();
            target.PTP = PTP ?? new PTPConfig();
            target.PdaComm = PdaComm ?? new PdaCommConfig();
            target.RtspServerConfig = RtspServerConfig ?? new RtspServerConfig();
            target.Snmp = Snmp ?? new SNMPConfig();
        }

        public void LoadFromFile(string filename, bool isV4)
        {
            // The file is parsed into a separate object first, so a read or XML error throws
            // before this instance changes. ReadOnly and EnforceValidation here are kept as they
            // were.
            DeserializeFromXml(File.ReadAllText(filename), isV4).CopyValidMembersTo(this);
            IsV4 = isV4;
            CreatedFromFile = true;
        }

        public void SaveToFile(string filename)
        {
            // Writes every camera as it stands, including any without an id, which a later
            // LoadFromFile drops. An existing file is overwritten.
            File.WriteAllText(filename, SerializeToXml(IsV4));
        }
    }
}
