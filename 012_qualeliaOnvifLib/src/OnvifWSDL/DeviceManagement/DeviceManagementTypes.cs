/*
 * Declares the classes and enums that XmlSerializer fills from, or writes into, the device
 * management service's SOAP bodies, so each public field stands for one child element named
 * exactly as the field. System date and time come back as SystemDateTime, which nests a TimeZone
 * and two DateTime1 values, each split into Time and Date integers. Capabilities likewise nests
 * one object per service holding that service's address. Value-type fields fall back to their
 * defaults (false, 0, the first enum member) and reference fields to null whenever the reply
 * leaves an element out.
 */
namespace qualelia.OnvifLib.OnvifWSDL.DeviceManagement
{
    // Data types of the device management service (tt: and tds: schema types) with the members that the ONVIF
    // code reads; the types that only appear in DeviceClient's signatures carry no members (a device's reply
    // elements that a type does not declare are skipped by the XmlSerializer).

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class SystemDateTime
    {
        /// <summary>
        /// An absent element leaves this at Manual, the enum's zero value, so a device that omits
        /// it reads the same as one reporting manual time setting.
        /// </summary>
        public SetDateTimeType DateTimeType;

        /// <summary>
        /// Plain bool: a missing element reads as false, which looks the same as a device reporting
        /// no daylight saving.
        /// </summary>
        public bool DaylightSavings;

        /// <summary>
        /// Within this namespace the name binds to the TimeZone class below rather than
        /// System.TimeZone; it is null when the reply has no TimeZone element.
        /// </summary>
        public TimeZone TimeZone;

        /// <summary>
        /// UTC and local time share the DateTime1 shape; either one is null when the device leaves
        /// it out, so callers must test it before reading Time or Date.
        /// </summary>
        public DateTime1 UTCDateTime;

        public DateTime1 LocalDateTime;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class TimeZone
    {
        /// <summary>
        /// Kept as the raw string the device sent; nothing in these types parses or checks it.
        /// </summary>
        public string TZ;
    }

    /// <summary>The schema type tt:DateTime (named apart from System.DateTime).</summary>
    [System.Xml.Serialization.XmlTypeAttribute("DateTime", Namespace="http://www.onvif.org/ver10/schema")]
    public class DateTime1
    {
        /// <summary>
        /// Time and Date are separate objects, so a reply holding only one of them leaves the other
        /// null rather than zeroed.
        /// </summary>
        public Time Time;

        public Date Date;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Time
    {
        /// <summary>
        /// These are plain ints with no range checks; a missing Second element reads as 0, so a
        /// reply giving hour 10 and minute 15 only reads as 10:15:00.
        /// </summary>
        public int Hour;

        public int Minute;

        public int Second;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Date
    {
        /// <summary>
        /// No range check is made here: a Month of 13 deserializes without complaint, and turning
        /// these integers into a System.DateTime would then throw.
        /// </summary>
        public int Year;

        public int Month;

        public int Day;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NetworkProtocol
    {
        /// <summary>
        /// Matched as exact text against the member names HTTP, HTTPS and RTSP; any other name
        /// makes XmlSerializer throw while reading the reply.
        /// </summary>
        public NetworkProtocolType Name;

        public bool Enabled;

        /// <summary>
        /// The element attribute makes the array flat, so each repeated Port element becomes one
        /// entry: two Port children 80 and 8080 give {80, 8080}. With no Port element the field
        /// stays null, not empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Port")]
        public int[] Port;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Capabilities
    {
        /// <summary>
        /// Each service entry is null when the device does not advertise that service, so its XAddr
        /// must only be read after a null check.
        /// </summary>
        public ImagingCapabilities Imaging;

        public MediaCapabilities Media;

        public PTZCapabilities PTZ;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class ImagingCapabilities
    {
        /// <summary>
        /// The service address exactly as the device wrote it, not validated here.
        /// </summary>
        public string XAddr;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class MediaCapabilities
    {
        public string XAddr;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class PTZCapabilities
    {
        public string XAddr;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SetDateTimeType
    {
        /// <summary>
        /// Values go on the wire as the member names, so renaming a member breaks matching, and
        /// reordering changes which member a missing element defaults to.
        /// </summary>
        Manual,
        NTP
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum FactoryDefaultType
    {
        Hard,
        Soft
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SystemLogType
    {
        System,
        Access
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum DiscoveryMode
    {
        Discoverable,
        NonDiscoverable
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum DynamicDNSType
    {
        NoUpdate,
        ClientUpdates,
        ServerUpdates
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayLogicalState
    {
        /// <summary>
        /// The lower-case names matter because enum text is matched case-sensitively against member
        /// names.
        /// </summary>
        active,
        inactive
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum NetworkProtocolType
    {
        HTTP,
        HTTPS,
        RTSP
    }

    /// <summary>
    /// This type declares no members, so every child element of a reply in this shape is skipped;
    /// any value a caller needs must be added as a public field first.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class AttachmentData
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class BackupFile
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class BinaryData
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Certificate
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class CertificateInformation
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class CertificateStatus
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class CertificateWithPrivateKey
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class DNSInformation
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Dot11AvailableNetworks
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Dot11Capabilities
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Dot11Status
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Dot1XConfiguration
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class DynamicDNSInformation
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class HostnameInformation
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class IPAddress
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class IPAddressFilter
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NTPInformation
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NetworkGateway
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NetworkHost
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NetworkInterface
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NetworkInterfaceSetConfiguration
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class NetworkZeroConfiguration
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class RelayOutput
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class RelayOutputSettings
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class RemoteUser
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class Scope
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class SupportInformation
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class SystemLog
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class SystemLogUri
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class User
    {
    }

    /// <summary>
    /// This and the next two types sit in the device WSDL namespace rather than the schema
    /// namespace, so their XML names match only tds: elements.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public class DeviceServiceCapabilities
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public class GetSystemUrisResponseExtension
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public class Service
    {
    }
}
