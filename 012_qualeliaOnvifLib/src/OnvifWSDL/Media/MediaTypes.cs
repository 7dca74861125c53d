/*
 * Holds the media service schema types that the media client sends and receives, each mapped by
 * the XmlSerializer from its fields. Plain fields are child elements in declaration order, fields
 * marked XmlAttribute are attributes, and arrays marked XmlElement are repeated elements with no
 * container. A Profile holds a VideoSourceConfiguration and a VideoEncoderConfiguration; the
 * encoder configuration is built from resolution, rate control and per-codec settings, and
 * VideoEncoderConfigurationOptions gives the ranges and lists those settings may take. StreamSetup
 * and MediaUri are the argument and result of GetStreamUri. Value fields missing from a reply keep
 * their defaults, such as 0 or false.
 */
namespace qualelia.OnvifLib.OnvifWSDL.Media
{
    // Data types of the media service (tt: schema types) with the members that the ONVIF code reads and writes;
    // elements of a device's reply that a type does not declare are skipped by the XmlSerializer.

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoSource
    {
        /// <summary>
        /// A float holds rates such as 29.97.
        /// </summary>
        public float Framerate;

        public VideoResolution Resolution;

        /// <summary>
        /// VideoSourceConfiguration.SourceToken refers back to this token.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Profile
    {
        public string Name;

        public VideoSourceConfiguration VideoSourceConfiguration;

        public VideoEncoderConfiguration VideoEncoderConfiguration;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;

        /// <summary>
        /// The @ prefix lets the C# keyword be used as a field name; the XML attribute itself is
        /// named fixed.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool @fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fixedSpecified;

        /// <summary>
        /// A profile is shown by its Name wherever it is turned into text. The result is null if
        /// the reply had no Name.
        /// </summary>
        public override string ToString() { return Name; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoSourceConfiguration
    {
        public string Name;

        /// <summary>
        /// This is the count of users the device reports, and it is 0 when the element is absent.
        /// </summary>
        public int UseCount;

        public string SourceToken;

        /// <summary>
        /// The four bounds values are attributes on a single Bounds element.
        /// </summary>
        public IntRectangle Bounds;

        /// <summary>
        /// This is null when the device sends no Extension, so Rotate can be reached only after a
        /// null check.
        /// </summary>
        public VideoSourceConfigurationExtension Extension;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoSourceConfigurationExtension
    {
        public Rotate Rotate;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Rotate
    {
        public RotateMode Mode;

        /// <summary>
        /// Under the XmlSerializer's Specified pattern, Degree is written only while
        /// DegreeSpecified is true. A reply that omits Degree leaves it at 0 and the flag false.
        /// </summary>
        public int Degree;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DegreeSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RotateMode
    {
        /// <summary>
        /// The enum names match the schema text exactly. A reply value outside these three makes
        /// deserialization throw.
        /// </summary>
        OFF,
        ON,
        AUTO,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class IntRectangle
    {
        /// <summary>
        /// All four values are attributes, so any one that is missing from a reply reads as 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int x;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int y;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int width;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int height;
    }

    /// <summary>
    /// Carries every element the schema requires (Multicast and SessionTimeout included), as it is sent back to
    /// the device by SetVideoEncoderConfiguration.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoEncoderConfiguration
    {
        public string Name;

        public int UseCount;

        /// <summary>
        /// The encoding decides which of MPEG4 or H264 applies; JPEG uses neither.
        /// </summary>
        public VideoEncoding Encoding;

        public VideoResolution Resolution;

        /// <summary>
        /// Quality is a float, while the options give an IntRange QualityRange, so any whole value
        /// picked from that range converts exactly.
        /// </summary>
        public float Quality;

        public VideoRateControl RateControl;

        public Mpeg4Configuration MPEG4;

        public H264Configuration H264;

        /// <summary>
        /// A null Multicast would drop the element from SetVideoEncoderConfiguration, because the
        /// XmlSerializer omits null elements.
        /// </summary>
        public MulticastConfiguration Multicast;

        /// <summary>
        /// The value is kept as xs:duration text, for example PT60S, so it goes back unchanged
        /// without parsing.
        /// </summary>
        public string SessionTimeout;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum VideoEncoding
    {
        JPEG,
        MPEG4,
        H264,
    }

    /// <summary>
    /// Compared by value (width, then height) and shown as "WidthxHeight", as the configuration screens list and
    /// match resolutions.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoResolution : System.IComparable<VideoResolution>
    {
        public int Width;

        public int Height;

        /// <summary>
        /// Orders by Width first and by Height only on a tie. 1280x720 against 1920x1080 is
        /// negative from the widths alone. 1280x720 against 1280x960 reaches the heights and is
        /// also negative.
        /// </summary>
        public int CompareTo(VideoResolution other)
        {
            // Any resolution sorts after null.
            if (other == null)
                return 1;
            int widthComparisonResult = Width.CompareTo(other.Width);
            if (widthComparisonResult != 0)
                return widthComparisonResult;
            return Height.CompareTo(other.Height);
        }

        /// <summary>
        /// Equals is not overridden, so matching two resolutions by value has to go through
        /// CompareTo returning 0.
        /// </summary>
        public override string ToString()
        {
            // Produces text such as 1920x1080.
            return string.Format("{0}x{1}", Width, Height);
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoRateControl
    {
        /// <summary>
        /// EncodingInterval keeps every nth frame, and BitrateLimit caps the stream's bit rate.
        /// </summary>
        public int FrameRateLimit;

        public int EncodingInterval;

        public int BitrateLimit;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Mpeg4Configuration
    {
        /// <summary>
        /// GovLength is the number of frames in each group of video.
        /// </summary>
        public int GovLength;

        public Mpeg4Profile Mpeg4Profile;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum Mpeg4Profile
    {
        SP,
        ASP,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class H264Configuration
    {
        public int GovLength;

        public H264Profile H264Profile;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum H264Profile
    {
        Baseline,
        Main,
        Extended,
        High,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class MulticastConfiguration
    {
        /// <summary>
        /// Type tells which of IPv4Address and IPv6Address holds the address.
        /// </summary>
        public IPAddress Address;

        public int Port;

        public int TTL;

        public bool AutoStart;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class IPAddress
    {
        public IPType Type;

        public string IPv4Address;

        public string IPv6Address;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IPType
    {
        IPv4,
        IPv6,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoEncoderConfigurationOptions
    {
        /// <summary>
        /// These are the bounds that VideoEncoderConfiguration.Quality is expected to fall within.
        /// </summary>
        public IntRange QualityRange;

        public JpegOptions JPEG;

        public Mpeg4Options MPEG4;

        public H264Options H264;

        /// <summary>
        /// This is null on devices that send no Extension. Its entries repeat the codec options and
        /// add a BitrateRange.
        /// </summary>
        public VideoEncoderOptionsExtension Extension;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class IntRange
    {
        public int Min;

        public int Max;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class JpegOptions
    {
        /// <summary>
        /// ResolutionsAvailable elements repeat with no container. VideoResolution.CompareTo can
        /// sort them, for example smallest first.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable")]
        public VideoResolution[] ResolutionsAvailable;

        public IntRange FrameRateRange;

        public IntRange EncodingIntervalRange;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Mpeg4Options
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable")]
        public VideoResolution[] ResolutionsAvailable;

        public IntRange GovLengthRange;

        public IntRange FrameRateRange;

        public IntRange EncodingIntervalRange;

        [System.Xml.Serialization.XmlElementAttribute("Mpeg4ProfilesSupported")]
        public Mpeg4Profile[] Mpeg4ProfilesSupported;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class H264Options
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable")]
        public VideoResolution[] ResolutionsAvailable;

        public IntRange GovLengthRange;

        public IntRange FrameRateRange;

        public IntRange EncodingIntervalRange;

        [System.Xml.Serialization.XmlElementAttribute("H264ProfilesSupported")]
        public H264Profile[] H264ProfilesSupported;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class VideoEncoderOptionsExtension
    {
        public JpegOptions2 JPEG;

        public Mpeg4Options2 MPEG4;

        public H264Options2 H264;
    }

    /// <summary>
    /// Because this class inherits JpegOptions, the XmlSerializer handles the base fields first and
    /// BitrateRange after them, matching the schema's extension order.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class JpegOptions2 : JpegOptions
    {
        public IntRange BitrateRange;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Mpeg4Options2 : Mpeg4Options
    {
        public IntRange BitrateRange;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class H264Options2 : H264Options
    {
        public IntRange BitrateRange;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class StreamSetup
    {
        public StreamType Stream;

        public Transport Transport;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum StreamType
    {
        /// <summary>
        /// The hyphen in the schema text cannot appear in an identifier, so XmlEnum maps RTPUnicast
        /// to RTP-Unicast.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("RTP-Unicast")]
        RTPUnicast,

        [System.Xml.Serialization.XmlEnumAttribute("RTP-Multicast")]
        RTPMulticast,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Transport
    {
        public TransportProtocol Protocol;

        /// <summary>
        /// A nested Transport describes a tunnelled protocol, for example RTSP inside HTTP. A null
        /// Tunnel leaves the element out.
        /// </summary>
        public Transport Tunnel;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class MediaUri
    {
        public string Uri;

        /// <summary>
        /// When this is true, the URI stops working after a connection is made and GetStreamUri
        /// must be called again. InvalidAfterReboot works the same way for a reboot.
        /// </summary>
        public bool InvalidAfterConnect;

        public bool InvalidAfterReboot;

        /// <summary>
        /// Timeout is xs:duration text, for example PT60S, and is left unparsed.
        /// </summary>
        public string Timeout;
    }
}
