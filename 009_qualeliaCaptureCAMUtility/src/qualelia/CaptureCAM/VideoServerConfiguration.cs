using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace qualelia.CaptureCAM
{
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
        [XmlIgnore] public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Configuration of a recording server as the server keeps it (XML): its cameras and the ids of the
    /// cameras whose storage is to be deleted.
    /// </summary>
    [DataContract]
    [XmlRoot("VideoServerConfiguration")]
    public class VideoServerConfiguration
    {
        public VideoServerConfiguration()
        {
            Cameras = new List<CameraConfig>();
            CamIdsMarkedForStorageDeletion = new List<string>();
        }

        [DataMember] public List<CameraConfig> Cameras { get; set; }
        [DataMember] public List<string> CamIdsMarkedForStorageDeletion { get; set; }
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

        /// <summary>Copies the cameras that have an id, and the deletion list, into <paramref name="target"/>.</summary>
        public void CopyValidMembersTo(VideoServerConfiguration target)
        {
            target.Cameras = Cameras.Where(camera => camera != null && !string.IsNullOrEmpty(camera.Id)).ToList();
            target.CamIdsMarkedForStorageDeletion = new List<string>(CamIdsMarkedForStorageDeletion);
        }

        public void LoadFromFile(string filename, bool isV4)
        {
            DeserializeFromXml(File.ReadAllText(filename), isV4).CopyValidMembersTo(this);
            IsV4 = isV4;
            CreatedFromFile = true;
        }

        public void SaveToFile(string filename)
        {
            File.WriteAllText(filename, SerializeToXml(IsV4));
        }
    }
}
