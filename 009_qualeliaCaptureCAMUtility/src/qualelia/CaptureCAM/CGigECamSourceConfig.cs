using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using qualelia.Capture.Encoders;
using qualelia.Capture.GigE;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// The source settings of a GigE Vision camera: which camera (MAC, device number, SDK), how it
    /// streams (unicast or multicast slave), its digitizer configuration file (.pvcfg, .gcs, .dcf)
    /// and the encoder settings. Validated by the GigE manager and handed to the grabber process.
    /// </summary>
    [DataContract]
    public class CGigECamSourceConfig : CameraSourceConfig
    {
        public CGigECamSourceConfig()
        {
            // this class as it is is the MIL camera's (CameraType.GigeM); the CVB and eBUS configs set their SDK
            ActiveGigESDK = GigESDK.MIL;
            DeviceNumber = -1;
            EncConfig = new EncoderConfig();
            GopSize = 30;
            FrameTimeout = 5000;
        }

        [DataMember] public string CameraName { get; set; }
        [DataMember] public ulong CameraMAC { get; set; }
        [DataMember] public int DeviceNumber { get; set; }
        [DataMember] public GigESDK ActiveGigESDK { get; set; }
        [DataMember] public bool IsSlave { get; set; }
        [DataMember] public int MonoBits { get; set; }
        [DataMember] public int BandSize { get; set; }
        /// <summary>Milliseconds.</summary>
        [DataMember] public int FrameTimeout { get; set; }
        [DataMember] public bool UseTurboDrive { get; set; }
        [DataMember] public bool UseDynamicMulticastSettings { get; set; }
        [DataMember] public string MulticastIPAddress { get; set; }
        [DataMember] public int MulticastPort { get; set; }
        [DataMember] public bool LoadDcfOnRemoteClient { get; set; }
        /// <summary>Path of the digitizer configuration file; empty when none is applied.</summary>
        [DataMember] public string Dataformat { get; set; }
        /// <summary>Content of the file named by Dataformat, as last read by UpdateDigitizerConfiguration.</summary>
        [DataMember] public byte[] DigitizerConfiguration { get; set; }
        [DataMember] public EncoderConfig EncConfig { get; set; }

        /// <summary>
        /// Reads the file named by Dataformat into DigitizerConfiguration. Returns true when the
        /// content differs from what was held before (a file that can't be read holds nothing).
        /// </summary>
        public bool UpdateDigitizerConfiguration()
        {
            byte[] content = null;
            if (!string.IsNullOrEmpty(Dataformat) && File.Exists(Dataformat))
            {
                try { content = File.ReadAllBytes(Dataformat); }
                catch (Exception) { content = null; }
            }
            bool changed = !SameContent(content, DigitizerConfiguration);
            DigitizerConfiguration = content;
            return changed;
        }

        /// <summary>
        /// True when the other configuration names another digitizer configuration file or holds
        /// other content for it.
        /// </summary>
        public bool SettingsContentChanged(CGigECamSourceConfig other)
        {
            if (other == null)
                return true;
            if (!string.Equals(Dataformat ?? string.Empty, other.Dataformat ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                return true;
            return !SameContent(DigitizerConfiguration, other.DigitizerConfiguration);
        }

        static bool SameContent(byte[] a, byte[] b)
        {
            if (a == null || a.Length == 0)
                return b == null || b.Length == 0;
            return b != null && a.SequenceEqual(b);
        }
    }
}
