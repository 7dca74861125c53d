// Stands in for an ONVIF camera: the device management operations this camera does not offer; each answers
// with the SOAP fault a device gives for an action it does not support (env:Receiver, ter:ActionNotSupported).
using qualelia.OnvifLib.OnvifWSDL.DeviceManagement;

namespace OnvifCamera
{
    public partial class DeviceService
    {
        /// <summary>
        /// A conformant device answers GetServices; here it always faults, so GetCapabilities in
        /// DeviceService is the only way a client can find the other service addresses.
        /// </summary>
        GetServicesResponse Device.GetServices(GetServicesRequest request) { throw camera.ActionNotSupported(); }
        DeviceServiceCapabilities Device.GetServiceCapabilities() { throw camera.ActionNotSupported(); }
        /// <summary>
        /// A device lets its clock and zone be set; this stub refuses, so GetSystemDateAndTime
        /// always reports the host's UTC time.
        /// </summary>
        void Device.SetSystemDateAndTime(SetDateTimeType DateTimeType, bool DaylightSavings, TimeZone TimeZone, System.DateTime UTCDateTime) { throw camera.ActionNotSupported(); }
        void Device.SetSystemFactoryDefault(FactoryDefaultType FactoryDefault) { throw camera.ActionNotSupported(); }
        string Device.UpgradeSystemFirmware(AttachmentData Firmware) { throw camera.ActionNotSupported(); }
        string Device.SystemReboot() { throw camera.ActionNotSupported(); }
        RestoreSystemResponse Device.RestoreSystem(RestoreSystemRequest request) { throw camera.ActionNotSupported(); }
        GetSystemBackupResponse Device.GetSystemBackup(GetSystemBackupRequest request) { throw camera.ActionNotSupported(); }
        SystemLog Device.GetSystemLog(SystemLogType LogType) { throw camera.ActionNotSupported(); }
        SupportInformation Device.GetSystemSupportInformation() { throw camera.ActionNotSupported(); }
        GetScopesResponse Device.GetScopes(GetScopesRequest request) { throw camera.ActionNotSupported(); }
        SetScopesResponse Device.SetScopes(SetScopesRequest request) { throw camera.ActionNotSupported(); }
        AddScopesResponse Device.AddScopes(AddScopesRequest request) { throw camera.ActionNotSupported(); }
        RemoveScopesResponse Device.RemoveScopes(RemoveScopesRequest request) { throw camera.ActionNotSupported(); }
        DiscoveryMode Device.GetDiscoveryMode() { throw camera.ActionNotSupported(); }
        void Device.SetDiscoveryMode(DiscoveryMode DiscoveryMode) { throw camera.ActionNotSupported(); }
        DiscoveryMode Device.GetRemoteDiscoveryMode() { throw camera.ActionNotSupported(); }
        void Device.SetRemoteDiscoveryMode(DiscoveryMode RemoteDiscoveryMode) { throw camera.ActionNotSupported(); }
        GetDPAddressesResponse Device.GetDPAddresses(GetDPAddressesRequest request) { throw camera.ActionNotSupported(); }
        SetDPAddressesResponse Device.SetDPAddresses(SetDPAddressesRequest request) { throw camera.ActionNotSupported(); }
        GetEndpointReferenceResponse Device.GetEndpointReference(GetEndpointReferenceRequest request) { throw camera.ActionNotSupported(); }
        RemoteUser Device.GetRemoteUser() { throw camera.ActionNotSupported(); }
        void Device.SetRemoteUser(RemoteUser RemoteUser) { throw camera.ActionNotSupported(); }
        /// <summary>
        /// A device lists and manages its user accounts through these operations; this stub faults
        /// on all of them, so clients cannot read or change accounts.
        /// </summary>
        GetUsersResponse Device.GetUsers(GetUsersRequest request) { throw camera.ActionNotSupported(); }
        CreateUsersResponse Device.CreateUsers(CreateUsersRequest request) { throw camera.ActionNotSupported(); }
        DeleteUsersResponse Device.DeleteUsers(DeleteUsersRequest request) { throw camera.ActionNotSupported(); }
        SetUserResponse Device.SetUser(SetUserRequest request) { throw camera.ActionNotSupported(); }
        GetWsdlUrlResponse Device.GetWsdlUrl(GetWsdlUrlRequest request) { throw camera.ActionNotSupported(); }
        HostnameInformation Device.GetHostname() { throw camera.ActionNotSupported(); }
        SetHostnameResponse Device.SetHostname(SetHostnameRequest request) { throw camera.ActionNotSupported(); }
        bool Device.SetHostnameFromDHCP(bool FromDHCP) { throw camera.ActionNotSupported(); }
        DNSInformation Device.GetDNS() { throw camera.ActionNotSupported(); }
        SetDNSResponse Device.SetDNS(SetDNSRequest request) { throw camera.ActionNotSupported(); }
        NTPInformation Device.GetNTP() { throw camera.ActionNotSupported(); }
        SetNTPResponse Device.SetNTP(SetNTPRequest request) { throw camera.ActionNotSupported(); }
        DynamicDNSInformation Device.GetDynamicDNS() { throw camera.ActionNotSupported(); }
        SetDynamicDNSResponse Device.SetDynamicDNS(SetDynamicDNSRequest request) { throw camera.ActionNotSupported(); }
        GetNetworkInterfacesResponse Device.GetNetworkInterfaces(GetNetworkInterfacesRequest request) { throw camera.ActionNotSupported(); }
        bool Device.SetNetworkInterfaces(string InterfaceToken, NetworkInterfaceSetConfiguration NetworkInterface) { throw camera.ActionNotSupported(); }
        SetNetworkProtocolsResponse Device.SetNetworkProtocols(SetNetworkProtocolsRequest request) { throw camera.ActionNotSupported(); }
        NetworkGateway Device.GetNetworkDefaultGateway() { throw camera.ActionNotSupported(); }
        SetNetworkDefaultGatewayResponse Device.SetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request) { throw camera.ActionNotSupported(); }
        NetworkZeroConfiguration Device.GetZeroConfiguration() { throw camera.ActionNotSupported(); }
        void Device.SetZeroConfiguration(string InterfaceToken, bool Enabled) { throw camera.ActionNotSupported(); }
        IPAddressFilter Device.GetIPAddressFilter() { throw camera.ActionNotSupported(); }
        void Device.SetIPAddressFilter(IPAddressFilter IPAddressFilter) { throw camera.ActionNotSupported(); }
        void Device.AddIPAddressFilter(IPAddressFilter IPAddressFilter) { throw camera.ActionNotSupported(); }
        void Device.RemoveIPAddressFilter(IPAddressFilter IPAddressFilter) { throw camera.ActionNotSupported(); }
        BinaryData Device.GetAccessPolicy() { throw camera.ActionNotSupported(); }
        void Device.SetAccessPolicy(BinaryData PolicyFile) { throw camera.ActionNotSupported(); }
        CreateCertificateResponse Device.CreateCertificate(CreateCertificateRequest request) { throw camera.ActionNotSupported(); }
        GetCertificatesResponse Device.GetCertificates(GetCertificatesRequest request) { throw camera.ActionNotSupported(); }
        GetCertificatesStatusResponse Device.GetCertificatesStatus(GetCertificatesStatusRequest request) { throw camera.ActionNotSupported(); }
        SetCertificatesStatusResponse Device.SetCertificatesStatus(SetCertificatesStatusRequest request) { throw camera.ActionNotSupported(); }
        DeleteCertificatesResponse Device.DeleteCertificates(DeleteCertificatesRequest request) { throw camera.ActionNotSupported(); }
        GetPkcs10RequestResponse Device.GetPkcs10Request(GetPkcs10RequestRequest request) { throw camera.ActionNotSupported(); }
        LoadCertificatesResponse Device.LoadCertificates(LoadCertificatesRequest request) { throw camera.ActionNotSupported(); }
        bool Device.GetClientCertificateMode() { throw camera.ActionNotSupported(); }
        void Device.SetClientCertificateMode(bool Enabled) { throw camera.ActionNotSupported(); }
        GetRelayOutputsResponse Device.GetRelayOutputs(GetRelayOutputsRequest request) { throw camera.ActionNotSupported(); }
        void Device.SetRelayOutputSettings(string RelayOutputToken, RelayOutputSettings Properties) { throw camera.ActionNotSupported(); }
        void Device.SetRelayOutputState(string RelayOutputToken, RelayLogicalState LogicalState) { throw camera.ActionNotSupported(); }
        string Device.SendAuxiliaryCommand(string AuxiliaryCommand) { throw camera.ActionNotSupported(); }
        GetCACertificatesResponse Device.GetCACertificates(GetCACertificatesRequest request) { throw camera.ActionNotSupported(); }
        LoadCertificateWithPrivateKeyResponse Device.LoadCertificateWithPrivateKey(LoadCertificateWithPrivateKeyRequest request) { throw camera.ActionNotSupported(); }
        GetCertificateInformationResponse Device.GetCertificateInformation(GetCertificateInformationRequest request) { throw camera.ActionNotSupported(); }
        LoadCACertificatesResponse Device.LoadCACertificates(LoadCACertificatesRequest request) { throw camera.ActionNotSupported(); }
        void Device.CreateDot1XConfiguration(Dot1XConfiguration Dot1XConfiguration) { throw camera.ActionNotSupported(); }
        void Device.SetDot1XConfiguration(Dot1XConfiguration Dot1XConfiguration) { throw camera.ActionNotSupported(); }
        Dot1XConfiguration Device.GetDot1XConfiguration(string Dot1XConfigurationToken) { throw camera.ActionNotSupported(); }
        GetDot1XConfigurationsResponse Device.GetDot1XConfigurations(GetDot1XConfigurationsRequest request) { throw camera.ActionNotSupported(); }
        DeleteDot1XConfigurationResponse Device.DeleteDot1XConfiguration(DeleteDot1XConfigurationRequest request) { throw camera.ActionNotSupported(); }
        GetDot11CapabilitiesResponse Device.GetDot11Capabilities(GetDot11CapabilitiesRequest request) { throw camera.ActionNotSupported(); }
        Dot11Status Device.GetDot11Status(string InterfaceToken) { throw camera.ActionNotSupported(); }
        ScanAvailableDot11NetworksResponse Device.ScanAvailableDot11Networks(ScanAvailableDot11NetworksRequest request) { throw camera.ActionNotSupported(); }
        GetSystemUrisResponse Device.GetSystemUris(GetSystemUrisRequest request) { throw camera.ActionNotSupported(); }
        StartFirmwareUpgradeResponse Device.StartFirmwareUpgrade(StartFirmwareUpgradeRequest request) { throw camera.ActionNotSupported(); }
        StartSystemRestoreResponse Device.StartSystemRestore(StartSystemRestoreRequest request) { throw camera.ActionNotSupported(); }
    }
}
