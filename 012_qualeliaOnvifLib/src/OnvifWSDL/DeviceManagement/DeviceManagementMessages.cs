/*
 * Defines the SOAP message bodies exchanged with a device's management service, one class per
 * request or response, with no logic and no shared state. Every class is a wrapped WCF message
 * contract. Its WrapperName becomes the outer body element in the device WSDL namespace, and its
 * public fields become child elements written in ascending Order. Requests pair with responses by
 * wrapper name, for example GetScopes with GetScopesResponse. A caller fills a request's fields
 * and reads the matching response's fields. Classes with no fields produce or accept only an empty
 * wrapper element, so the wrapper name itself is the whole message.
 */
namespace qualelia.OnvifLib.OnvifWSDL.DeviceManagement
{
    /// <summary>
    /// The element sent is named by WrapperName and WrapperNamespace, not by the class name.
    /// Renaming the class leaves the wire format alone, but editing either string changes what the
    /// device receives and what it answers.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServices", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetServicesRequest
    {
        /// <summary>
        /// A bool is a value type, so this element is always written as true or false and cannot be
        /// left out. A request built without setting it sends false.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool IncludeCapability;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServicesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetServicesResponse
    {
        /// <summary>
        /// Under XmlSerializer, XmlElementAttribute on an array flattens it into repeated sibling
        /// elements with no enclosing element. An array of three services is written as three
        /// Service elements directly under the GetServicesResponse wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public Service[] Service;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RestoreSystem", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class RestoreSystemRequest
    {
        /// <summary>
        /// Each backup file becomes one BackupFiles element, in array order.
        /// GetSystemBackupResponse uses the same element name and the same BackupFile[] type, so an
        /// array read from that response fits here without conversion.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BackupFiles")]
        public BackupFile[] BackupFiles;
    }

    /// <summary>
    /// This contract has no body members, so the reply is an empty RestoreSystemResponse element.
    /// Its arrival without a fault is the only result the caller receives.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="RestoreSystemResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class RestoreSystemResponse
    {
    }

    /// <summary>
    /// This request has no body members, so the wrapper element alone selects the operation.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemBackup", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetSystemBackupRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemBackupResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetSystemBackupResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BackupFiles")]
        public BackupFile[] BackupFiles;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetScopesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetScopesResponse
    {
        /// <summary>
        /// Reading scopes returns structured Scope objects. The three scope-changing requests below
        /// take plain strings, so a Scope[] from here cannot be passed back to them directly.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Scopes")]
        public Scope[] Scopes;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetScopesRequest
    {
        /// <summary>
        /// Each string becomes one Scopes element, in array order. A null or empty array writes no
        /// Scopes element at all, only the wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Scopes")]
        public string[] Scopes;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetScopesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class AddScopesRequest
    {
        /// <summary>
        /// The element name here is ScopeItem, not Scopes as in SetScopesRequest. The two string
        /// arrays are therefore not interchangeable on the wire, even though their C# types match.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem")]
        public string[] ScopeItem;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class AddScopesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class RemoveScopesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem")]
        public string[] ScopeItem;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class RemoveScopesResponse
    {
        /// <summary>
        /// Unlike the other scope-changing responses, which are empty, this one returns data: a
        /// list of ScopeItem strings under the same element name the request used.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem")]
        public string[] ScopeItem;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDPAddresses", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetDPAddressesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDPAddressesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetDPAddressesResponse
    {
        /// <summary>
        /// The response and SetDPAddressesRequest share both the DPAddress element name and the
        /// NetworkHost[] type, so a fetched list can be edited and sent back unchanged in shape.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DPAddress")]
        public NetworkHost[] DPAddress;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDPAddresses", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetDPAddressesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DPAddress")]
        public NetworkHost[] DPAddress;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDPAddressesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetDPAddressesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEndpointReference", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetEndpointReferenceRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEndpointReferenceResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetEndpointReferenceResponse
    {
        /// <summary>
        /// The field has no XmlElementAttribute, so its element name is the field name. Renaming
        /// the field changes the element the deserializer looks for.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string GUID;

        /// <summary>
        /// XmlAnyElementAttribute collects every child element that no other member matched and
        /// keeps it as raw XmlElement nodes. Order=1 places this content after GUID. Content the
        /// code does not model therefore survives a read, and it is written back as-is if the array
        /// is reused.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsers", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetUsersRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetUsersResponse
    {
        /// <summary>
        /// Each user is read from one repeated User element. The same element name and User[] type
        /// are used by CreateUsersRequest and SetUserRequest, so objects move between these
        /// contracts without mapping.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUsers", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class CreateUsersRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUsersResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class CreateUsersResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteUsers", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class DeleteUsersRequest
    {
        /// <summary>
        /// Users are identified here by name strings alone, while creation and update send whole
        /// User objects. Each name becomes one Username element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Username")]
        public string[] Username;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteUsersResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class DeleteUsersResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUser", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetUserRequest
    {
        /// <summary>
        /// The wrapper name is singular, but the body is an array. Each entry becomes its own User
        /// element, and an empty array sends no user at all.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetUserResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWsdlUrl", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetWsdlUrlRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWsdlUrlResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetWsdlUrlResponse
    {
        /// <summary>
        /// The URL arrives as a plain string. Nothing here checks or parses it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string WsdlUrl;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCapabilities", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCapabilitiesRequest
    {
        /// <summary>
        /// Each enum value becomes one Category element. A null or empty array writes no Category
        /// element, so the request then carries only the wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Category")]
        public CapabilityCategory[] Category;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCapabilitiesResponse
    {
        /// <summary>
        /// This is a single object rather than an array, named by the field itself. Renaming the
        /// field changes the expected element name and leaves the value unread.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public Capabilities Capabilities;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostname", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetHostnameRequest
    {
        /// <summary>
        /// The hostname is sent as written. No length or character rules are applied in this class.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string Name;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostnameResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetHostnameResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDNS", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetDNSRequest
    {
        /// <summary>
        /// FromDHCP is a value type and is always written first, because its Order is 0. Leaving it
        /// unset sends false.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool FromDHCP;

        /// <summary>
        /// Search domains follow FromDHCP as repeated SearchDomain elements. Each string in the
        /// array becomes one element, in array order.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("SearchDomain")]
        public string[] SearchDomain;

        /// <summary>
        /// Manual DNS servers come last, because of Order=2. Null or empty writes no DNSManual
        /// element, while FromDHCP is still sent.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("DNSManual")]
        public IPAddress[] DNSManual;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDNSResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetDNSResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNTP", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetNTPRequest
    {
        /// <summary>
        /// As in SetDNSRequest, this bool is always written and precedes the manual list.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool FromDHCP;

        /// <summary>
        /// Manual NTP hosts follow as repeated NTPManual elements of type NetworkHost, the same
        /// type used for DPAddress above.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("NTPManual")]
        public NetworkHost[] NTPManual;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNTPResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetNTPResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDynamicDNS", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetDynamicDNSRequest
    {
        /// <summary>
        /// Type is an enum, so it is always written. An unset field sends the enum's zero-valued
        /// member.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DynamicDNSType Type;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string Name;

        /// <summary>
        /// TTL is held as a plain string, so formatting it is left to the code that fills the
        /// request. A null value omits the element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public string TTL;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDynamicDNSResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetDynamicDNSResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkInterfaces", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetNetworkInterfacesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkInterfacesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetNetworkInterfacesResponse
    {
        /// <summary>
        /// Interfaces arrive as repeated NetworkInterfaces elements, one NetworkInterface object
        /// each.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkInterfaces")]
        public NetworkInterface[] NetworkInterfaces;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkProtocols", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetNetworkProtocolsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkProtocolsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetNetworkProtocolsResponse
    {
        /// <summary>
        /// The same element name and NetworkProtocol[] type appear in SetNetworkProtocolsRequest,
        /// so a read list can be modified and sent back.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkProtocols", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetNetworkProtocolsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkProtocolsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetNetworkProtocolsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkDefaultGateway", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetNetworkDefaultGatewayRequest
    {
        /// <summary>
        /// The IPv4 and IPv6 gateway lists are independent string arrays. Because of Order, every
        /// IPv4Address element is written before any IPv6Address element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address")]
        public string[] IPv4Address;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address")]
        public string[] IPv6Address;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkDefaultGatewayResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetNetworkDefaultGatewayResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCertificate", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class CreateCertificateRequest
    {
        /// <summary>
        /// The certificate identifier and subject are strings written in Order 0 and 1. A null
        /// string omits its element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string CertificateID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string Subject;

        /// <summary>
        /// Both DateTime fields are value types, so they are always written. One left unset carries
        /// DateTime.MinValue rather than being omitted.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public System.DateTime ValidNotBefore;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=3)]
        public System.DateTime ValidNotAfter;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCertificateResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class CreateCertificateResponse
    {
        /// <summary>
        /// A single certificate comes back under NvtCertificate, the same element name that
        /// GetCertificatesResponse uses for its array.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public Certificate NvtCertificate;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCertificatesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCertificatesResponse
    {
        /// <summary>
        /// Each certificate is a repeated NvtCertificate element here, where
        /// CreateCertificateResponse returns one.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NvtCertificate")]
        public Certificate[] NvtCertificate;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificatesStatus", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCertificatesStatusRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificatesStatusResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCertificatesStatusResponse
    {
        /// <summary>
        /// GetCertificatesStatusResponse and SetCertificatesStatusRequest share the
        /// CertificateStatus element name and type, so statuses read here can be changed and sent
        /// back.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateStatus")]
        public CertificateStatus[] CertificateStatus;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCertificatesStatus", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetCertificatesStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateStatus")]
        public CertificateStatus[] CertificateStatus;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCertificatesStatusResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class SetCertificatesStatusResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class DeleteCertificatesRequest
    {
        /// <summary>
        /// Certificates are deleted by identifier strings, each written as one CertificateID
        /// element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateID")]
        public string[] CertificateID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class DeleteCertificatesResponse
    {
    }

    /// <summary>
    /// The wrapper is GetPkcs10Request and the response wrapper is GetPkcs10RequestResponse. Only
    /// these WrapperName values reach the wire; the doubled word in the class name does not.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPkcs10Request", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetPkcs10RequestRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string CertificateID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string Subject;

        /// <summary>
        /// Attributes is a single BinaryData object, not an array, and it is written after
        /// CertificateID and Subject.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public BinaryData Attributes;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPkcs10RequestResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetPkcs10RequestResponse
    {
        /// <summary>
        /// The generated request comes back as one BinaryData value. Decoding its contents is left
        /// to the caller.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public BinaryData Pkcs10Request;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class LoadCertificatesRequest
    {
        /// <summary>
        /// The element name NVTCertificate differs in case from NvtCertificate in the certificate
        /// responses. XML names are case-sensitive, so each spelling must stay exactly as written.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NVTCertificate")]
        public Certificate[] NVTCertificate;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class LoadCertificatesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRelayOutputs", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetRelayOutputsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRelayOutputsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetRelayOutputsResponse
    {
        /// <summary>
        /// Relay outputs are read as repeated RelayOutputs elements, one RelayOutput object each.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs")]
        public RelayOutput[] RelayOutputs;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCACertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCACertificatesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCACertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCACertificatesResponse
    {
        /// <summary>
        /// CA certificates use the CACertificate element name here and in
        /// LoadCACertificatesRequest, so the same Certificate[] can flow in both directions.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CACertificate")]
        public Certificate[] CACertificate;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificateWithPrivateKey", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class LoadCertificateWithPrivateKeyRequest
    {
        /// <summary>
        /// Each certificate paired with its key is written as one CertificateWithPrivateKey
        /// element, using the field's own name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateWithPrivateKey")]
        public CertificateWithPrivateKey[] CertificateWithPrivateKey;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificateWithPrivateKeyResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class LoadCertificateWithPrivateKeyResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificateInformation", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCertificateInformationRequest
    {
        /// <summary>
        /// One certificate is queried per call, by its identifier string.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string CertificateID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificateInformationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetCertificateInformationResponse
    {
        /// <summary>
        /// Detailed information returns as a single CertificateInformation object named after the
        /// field.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public CertificateInformation CertificateInformation;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCACertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class LoadCACertificatesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CACertificate")]
        public Certificate[] CACertificate;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCACertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class LoadCACertificatesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDot1XConfigurations", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetDot1XConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDot1XConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetDot1XConfigurationsResponse
    {
        /// <summary>
        /// Configurations arrive as repeated Dot1XConfiguration elements.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Dot1XConfiguration")]
        public Dot1XConfiguration[] Dot1XConfiguration;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDot1XConfiguration", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class DeleteDot1XConfigurationRequest
    {
        /// <summary>
        /// Deletion is by token strings, not whole configurations. Each token becomes one
        /// Dot1XConfigurationToken element, and several can be deleted in one call.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Dot1XConfigurationToken")]
        public string[] Dot1XConfigurationToken;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDot1XConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class DeleteDot1XConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDot11Capabilities", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetDot11CapabilitiesRequest
    {
        /// <summary>
        /// The request body is open-ended. Any XmlElement nodes placed in this array are written
        /// as-is inside the wrapper, and a null array sends only the wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDot11CapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetDot11CapabilitiesResponse
    {
        /// <summary>
        /// The field shares the name Capabilities with GetCapabilitiesResponse but has the type
        /// Dot11Capabilities. The element names match while the content shapes differ.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public Dot11Capabilities Capabilities;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ScanAvailableDot11Networks", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class ScanAvailableDot11NetworksRequest
    {
        /// <summary>
        /// The scan targets one interface, named by this token string.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string InterfaceToken;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ScanAvailableDot11NetworksResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class ScanAvailableDot11NetworksResponse
    {
        /// <summary>
        /// Each network found comes back as one Networks element of type Dot11AvailableNetworks.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Networks")]
        public Dot11AvailableNetworks[] Networks;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemUris", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetSystemUrisRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemUrisResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class GetSystemUrisResponse
    {
        /// <summary>
        /// Log URIs come first, as repeated SystemLogUris elements. The two single URIs follow in
        /// Order 1 and 2, and Extension comes last in Order 3.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SystemLogUris")]
        public SystemLogUri[] SystemLogUris;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string SupportInfoUri;

        /// <summary>
        /// The backup URI is a plain string. Any transfer using it happens outside these message
        /// classes.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public string SystemBackupUri;

        /// <summary>
        /// Extension holds a GetSystemUrisResponseExtension object. It is read only if the device
        /// sends the element after SystemBackupUri.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=3)]
        public GetSystemUrisResponseExtension Extension;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="StartFirmwareUpgrade", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class StartFirmwareUpgradeRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="StartFirmwareUpgradeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class StartFirmwareUpgradeResponse
    {
        /// <summary>
        /// The response gives an upload location plus two timing values. All three are strings, so
        /// converting the timing values into intervals is up to the caller.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string UploadUri;

        /// <summary>
        /// UploadDelay is kept as raw text. This class does nothing to enforce waiting before an
        /// upload.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string UploadDelay;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public string ExpectedDownTime;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="StartSystemRestore", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class StartSystemRestoreRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="StartSystemRestoreResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public class StartSystemRestoreResponse
    {
        /// <summary>
        /// This response has the same shape as StartFirmwareUpgradeResponse minus UploadDelay, so
        /// ExpectedDownTime takes Order 1 here instead of 2.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string UploadUri;

        /// <summary>
        /// ExpectedDownTime stays a raw string, exactly as in the firmware upgrade response.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string ExpectedDownTime;
    }
}
