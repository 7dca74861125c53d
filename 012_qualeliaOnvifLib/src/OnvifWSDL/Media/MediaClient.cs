/*
 * Calls a device's media service over WCF. The Media interface fixes each SOAP action and message
 * shape, and MediaClient sends every call through the channel that ClientBase builds from the
 * binding and endpoint address given to its constructor. Four list operations go through request
 * and response message classes. For each of them, an explicit interface method passes the request
 * object to the channel, and a public overload of the same name builds the empty request, calls
 * that explicit method and returns the array from the reply. The other operations pass their
 * arguments straight to the channel. The token attribute of a Profile from GetProfiles or
 * CreateProfile is what the ProfileToken parameters take.
 */
namespace qualelia.OnvifLib.OnvifWSDL.Media
{
    /// <summary>
    /// The ONVIF media service (trt, media.wsdl) with the operations OnvifMedia calls: SOAP 1.2, document/literal,
    /// XmlSerializer format; the operations returning lists use message contracts.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", ConfigurationName="qualelia.OnvifLib.OnvifWSDL.Media.Media")]
    public interface Media
    {
        /// <summary>
        /// ReplyAction "*" accepts the reply whatever action header the device puts on it.
        /// SupportFaults makes SOAP faults deserialize through the XmlSerializer as well, and a
        /// fault reply surfaces from the call as a FaultException.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);

        /// <summary>
        /// This takes a message contract, as GetVideoSources does, so the reply's repeated Profiles
        /// elements land directly in GetProfilesResponse.Profiles.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProfilesResponse GetProfiles(GetProfilesRequest request);

        /// <summary>
        /// This is not a message contract. Name and Token travel as child elements of a
        /// CreateProfile wrapper, and MessageParameter makes the result come from the reply's
        /// Profile element. Renaming either parameter changes the element names that are sent.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Profile")]
        Profile CreateProfile(string Name, string Token);

        /// <summary>
        /// There is no return value, but the call is still request and reply, so it blocks until
        /// the device answers or the binding's timeout passes. Both tokens must name an existing
        /// profile and an existing encoder configuration.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void AddVideoEncoderConfiguration(string ProfileToken, string ConfigurationToken);

        /// <summary>
        /// The configuration token comes from a VideoSourceConfiguration returned by
        /// GetVideoSourceConfigurations.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void AddVideoSourceConfiguration(string ProfileToken, string ConfigurationToken);

        /// <summary>
        /// Only the profile token is needed because a Profile holds a single
        /// VideoEncoderConfiguration.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void RemoveVideoEncoderConfiguration(string ProfileToken);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void DeleteProfile(string ProfileToken);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);

        /// <summary>
        /// ForcePersistence asks the device to keep the change across reboots. Configuration is
        /// serialized whole, so it should be an object first read from the device and then edited.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SetVideoEncoderConfiguration(VideoEncoderConfiguration Configuration, bool ForcePersistence);

        /// <summary>
        /// The options come back inside an Options element, as MessageParameter names it. The two
        /// string parameters are sent in this order, ConfigurationToken first.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Options")]
        VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken);

        /// <summary>
        /// StreamSetup chooses unicast or multicast and the transport. ProfileToken chooses the
        /// profile whose encoder settings the stream uses. The address comes back in the reply's
        /// MediaUri element.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="MediaUri")]
        MediaUri GetStreamUri(StreamSetup StreamSetup, string ProfileToken);
    }

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these pass-through methods rather than into
    /// them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MediaClient : System.ServiceModel.ClientBase<Media>, Media
    {
        /// <summary>
        /// There is no parameterless constructor, so a binding and a device address must always be
        /// supplied. ClientBase creates the channel from them when Channel is first used.
        /// </summary>
        public MediaClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetVideoSourcesResponse Media.GetVideoSources(GetVideoSourcesRequest request)
        {
            // base.Channel is the one typed proxy that ClientBase keeps, so every call on this
            // client shares one channel and its state.
            return base.Channel.GetVideoSources(request);
        }

        public VideoSource[] GetVideoSources()
        {
            GetVideoSourcesRequest inValue = new GetVideoSourcesRequest();
            // The cast is needed because the explicit interface method is not reachable through
            // the class type. It keeps a single path to the channel for both overloads.
            GetVideoSourcesResponse retVal = ((Media)(this)).GetVideoSources(inValue);
            // The array is returned as it was deserialized, with no null check, so callers must
            // allow for null.
            return retVal.VideoSources;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProfilesResponse Media.GetProfiles(GetProfilesRequest request)
        {
            return base.Channel.GetProfiles(request);
        }

        /// <summary>
        /// This follows the same pattern as GetVideoSources: build an empty request, go through the
        /// explicit method, then unwrap the array.
        /// </summary>
        public Profile[] GetProfiles()
        {
            GetProfilesRequest inValue = new GetProfilesRequest();
            GetProfilesResponse retVal = ((Media)(this)).GetProfiles(inValue);
            return retVal.Profiles;
        }

        /// <summary>
        /// The returned Profile's token, not its Name, identifies the new profile in the
        /// Add...Configuration calls that follow.
        /// </summary>
        public Profile CreateProfile(string Name, string Token)
        {
            return base.Channel.CreateProfile(Name, Token);
        }

        public void AddVideoEncoderConfiguration(string ProfileToken, string ConfigurationToken)
        {
            base.Channel.AddVideoEncoderConfiguration(ProfileToken, ConfigurationToken);
        }

        public void AddVideoSourceConfiguration(string ProfileToken, string ConfigurationToken)
        {
            base.Channel.AddVideoSourceConfiguration(ProfileToken, ConfigurationToken);
        }

        /// <summary>
        /// After this call the profile has no encoder configuration until
        /// AddVideoEncoderConfiguration is called for it again.
        /// </summary>
        public void RemoveVideoEncoderConfiguration(string ProfileToken)
        {
            base.Channel.RemoveVideoEncoderConfiguration(ProfileToken);
        }

        public void DeleteProfile(string ProfileToken)
        {
            base.Channel.DeleteProfile(ProfileToken);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetVideoSourceConfigurationsResponse Media.GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request)
        {
            return base.Channel.GetVideoSourceConfigurations(request);
        }

        /// <summary>
        /// Each returned configuration's token is what AddVideoSourceConfiguration takes as
        /// ConfigurationToken.
        /// </summary>
        public VideoSourceConfiguration[] GetVideoSourceConfigurations()
        {
            GetVideoSourceConfigurationsRequest inValue = new GetVideoSourceConfigurationsRequest();
            GetVideoSourceConfigurationsResponse retVal = ((Media)(this)).GetVideoSourceConfigurations(inValue);
            return retVal.Configurations;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetVideoEncoderConfigurationsResponse Media.GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request)
        {
            return base.Channel.GetVideoEncoderConfigurations(request);
        }

        /// <summary>
        /// These objects are the ones to edit and pass back to SetVideoEncoderConfiguration, so
        /// that every required element is still filled.
        /// </summary>
        public VideoEncoderConfiguration[] GetVideoEncoderConfigurations()
        {
            GetVideoEncoderConfigurationsRequest inValue = new GetVideoEncoderConfigurationsRequest();
            GetVideoEncoderConfigurationsResponse retVal = ((Media)(this)).GetVideoEncoderConfigurations(inValue);
            return retVal.Configurations;
        }

        public void SetVideoEncoderConfiguration(VideoEncoderConfiguration Configuration, bool ForcePersistence)
        {
            base.Channel.SetVideoEncoderConfiguration(Configuration, ForcePersistence);
        }

        /// <summary>
        /// Swapping the two string arguments would send each token under the other element name,
        /// and the device would read the wrong token.
        /// </summary>
        public VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken)
        {
            return base.Channel.GetVideoEncoderConfigurationOptions(ConfigurationToken, ProfileToken);
        }

        /// <summary>
        /// MediaUri's Timeout and InvalidAfter flags tell how long the returned address holds, so
        /// it may need to be fetched again after a connect or a reboot.
        /// </summary>
        public MediaUri GetStreamUri(StreamSetup StreamSetup, string ProfileToken)
        {
            return base.Channel.GetStreamUri(StreamSetup, ProfileToken);
        }
    }

    /// <summary>
    /// The body is empty. IsWrapped turns the request into an empty GetVideoSources element in the
    /// media namespace, which is all the operation sends.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSources", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetVideoSourcesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourcesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetVideoSourcesResponse
    {
        /// <summary>
        /// XmlElement with no container element makes each VideoSources element a direct child of
        /// the wrapper, one per array item. Order 0 places the field first in the body.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoSources")]
        public VideoSource[] VideoSources;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProfiles", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetProfilesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProfilesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetProfilesResponse
    {
        /// <summary>
        /// Each Profiles child of GetProfilesResponse becomes one array item.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Profiles")]
        public Profile[] Profiles;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurations", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetVideoSourceConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetVideoSourceConfigurationsResponse
    {
        /// <summary>
        /// Both configuration replies use the same element name, Configurations; the array's
        /// element type decides which schema type is read.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoSourceConfiguration[] Configurations;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurations", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetVideoEncoderConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public class GetVideoEncoderConfigurationsResponse
    {
        /// <summary>
        /// Each element is read as a VideoEncoderConfiguration, including its Multicast and
        /// SessionTimeout elements.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoEncoderConfiguration[] Configurations;
    }
}
