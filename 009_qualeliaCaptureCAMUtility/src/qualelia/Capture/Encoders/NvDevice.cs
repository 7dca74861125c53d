using System;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// An NVIDIA graphics card the server can encode on, as the server lists them (its diagnose
    /// answer to CCDiagnoseType.NvidiaGraphicsCards is a List&lt;NvDevice&gt;) and the camera
    /// configuration offers them; EncoderConfig.NvidiaDeviceId holds the ID of the chosen one. A new
    /// instance is the "not present" entry. Two entries are the same device when their IDs are.
    /// </summary>
    [Serializable]
    public class NvDevice
    {
        public const string NvDevice_NotPresent = "NvDevice_NotPresent";
        public const string NvDevice_Unknown = "NvDevice_Unknown";

        public NvDevice()
        {
            ID = -1;
            Name = NvDevice_NotPresent;
        }

        public int ID { get; set; }
        public string Name { get; set; }

        /// <summary>The device of a stored ID, before the server named it.</summary>
        public void LoadFromId(int id)
        {
            ID = id;
            Name = id == -1 ? NvDevice_NotPresent : NvDevice_Unknown;
        }

        public void CloneTo(NvDevice other)
        {
            other.ID = ID;
            other.Name = Name;
        }

        public override bool Equals(object obj)
        {
            NvDevice other = obj as NvDevice;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
