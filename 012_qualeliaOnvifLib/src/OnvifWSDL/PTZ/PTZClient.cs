/*
 * Drives a device's pan-tilt-zoom service over WCF. The PTZ interface fixes each SOAP action and
 * message shape, and PTZClient forwards every call to the channel that ClientBase builds from the
 * constructor's binding and address. GetNodes, GetConfigurations and GetPresets go through request
 * and response message classes: an explicit interface method passes the request to the channel,
 * and a public overload builds the request and returns the array from the reply. GetPresets is the
 * only one of the three whose request carries a field, the profile token. The other operations
 * pass their arguments straight through, and moves, presets and status all address the device by
 * profile token.
 */
namespace qualelia.OnvifLib.OnvifWSDL.PTZ
{
    /// <summary>
    /// The ONVIF PTZ service (tptz, ver20 ptz.wsdl) with the operations OnvifPTZ calls: SOAP 1.2, document/literal,
    /// XmlSerializer format; the operations returning lists use message contracts.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", ConfigurationName="qualelia.OnvifLib.OnvifWSDL.PTZ.PTZ")]
    public interface PTZ
    {
        /// <summary>
        /// The message contract lets the reply's repeated PTZNode elements fill
        /// GetNodesResponse.PTZNode directly. ReplyAction "*" accepts any reply action, and
        /// SupportFaults reads SOAP faults with the XmlSerializer.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetNodes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNodesResponse GetNodes(GetNodesRequest request);

        /// <summary>
        /// This is built like GetNodes, and each PTZConfiguration element in the reply becomes one
        /// array item.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetConfigurationsResponse GetConfigurations(GetConfigurationsRequest request);

        /// <summary>
        /// This takes a PTZ configuration token, not a profile token. The result is read from the
        /// PTZConfigurationOptions element.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="PTZConfigurationOptions")]
        PTZConfigurationOptions GetConfigurationOptions(string ConfigurationToken);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPresetsResponse GetPresets(GetPresetsRequest request);

        /// <summary>
        /// PresetToken is ref: it is sent in the request and overwritten with the token the device
        /// returns. Passing an existing token stores the current position under that preset.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SetPreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SetPreset(string ProfileToken, string PresetName, ref string PresetToken);

        /// <summary>
        /// This takes the token from GetPresets or SetPreset, not the preset's name.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/RemovePreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void RemovePreset(string ProfileToken, string PresetToken);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GotoPreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GotoPreset(string ProfileToken, string PresetToken, PTZSpeed Speed);

        /// <summary>
        /// Returns the current position and movement state for the profile, read from the PTZStatus
        /// element.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="PTZStatus")]
        PTZStatus GetStatus(string ProfileToken);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GotoHomePosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GotoHomePosition(string ProfileToken, PTZSpeed Speed);

        /// <summary>
        /// The current position becomes the one that GotoHomePosition moves back to.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SetHomePosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SetHomePosition(string ProfileToken);

        /// <summary>
        /// Moves at Velocity until Stop is sent or the Timeout duration text, for example PT5S,
        /// runs out.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/ContinuousMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void ContinuousMove(string ProfileToken, PTZSpeed Velocity, string Timeout);

        /// <summary>
        /// Translation is an offset from the current position. AbsoluteMove's Position, by
        /// contrast, is a target position.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/RelativeMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void RelativeMove(string ProfileToken, PTZVector Translation, PTZSpeed Speed);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/AbsoluteMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void AbsoluteMove(string ProfileToken, PTZVector Position, PTZSpeed Speed);

        /// <summary>
        /// PanTilt and Zoom choose which axes stop; true for both halts all movement.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/Stop", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void Stop(string ProfileToken, bool PanTilt, bool Zoom);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PTZClient : System.ServiceModel.ClientBase<PTZ>, PTZ
    {
        /// <summary>
        /// There is no parameterless constructor, so a binding and an address are always required.
        /// The channel is created when Channel is first used.
        /// </summary>
        public PTZClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetNodesResponse PTZ.GetNodes(GetNodesRequest request)
        {
            // Every call goes through the one Channel proxy that ClientBase keeps.
            return base.Channel.GetNodes(request);
        }

        public PTZNode[] GetNodes()
        {
            GetNodesRequest inValue = new GetNodesRequest();
            // The cast reaches the explicit interface method, which is not visible on the class
            // type.
            GetNodesResponse retVal = ((PTZ)(this)).GetNodes(inValue);
            // The array is returned as deserialized, with no null check.
            return retVal.PTZNode;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetConfigurationsResponse PTZ.GetConfigurations(GetConfigurationsRequest request)
        {
            return base.Channel.GetConfigurations(request);
        }

        public PTZConfiguration[] GetConfigurations()
        {
            GetConfigurationsRequest inValue = new GetConfigurationsRequest();
            GetConfigurationsResponse retVal = ((PTZ)(this)).GetConfigurations(inValue);
            // This is the same unwrap step as GetNodes, with no null check.
            return retVal.PTZConfiguration;
        }

        public PTZConfigurationOptions GetConfigurationOptions(string ConfigurationToken)
        {
            return base.Channel.GetConfigurationOptions(ConfigurationToken);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetPresetsResponse PTZ.GetPresets(GetPresetsRequest request)
        {
            return base.Channel.GetPresets(request);
        }

        /// <summary>
        /// Unlike the other list calls, this request carries the profile token. It is set before
        /// the call so that the GetPresets wrapper includes it.
        /// </summary>
        public PTZPreset[] GetPresets(string ProfileToken)
        {
            GetPresetsRequest inValue = new GetPresetsRequest();
            inValue.ProfileToken = ProfileToken;
            GetPresetsResponse retVal = ((PTZ)(this)).GetPresets(inValue);
            // Null handling of the Preset array is left to the caller.
            return retVal.Preset;
        }

        public void SetPreset(string ProfileToken, string PresetName, ref string PresetToken)
        {
            // After the call, PresetToken holds the token the device sent back, which is what
            // RemovePreset and GotoPreset take.
            base.Channel.SetPreset(ProfileToken, PresetName, ref PresetToken);
        }

        public void RemovePreset(string ProfileToken, string PresetToken)
        {
            base.Channel.RemovePreset(ProfileToken, PresetToken);
        }

        public void GotoPreset(string ProfileToken, string PresetToken, PTZSpeed Speed)
        {
            base.Channel.GotoPreset(ProfileToken, PresetToken, Speed);
        }

        public PTZStatus GetStatus(string ProfileToken)
        {
            return base.Channel.GetStatus(ProfileToken);
        }

        public void GotoHomePosition(string ProfileToken, PTZSpeed Speed)
        {
            base.Channel.GotoHomePosition(ProfileToken, Speed);
        }

        public void SetHomePosition(string ProfileToken)
        {
            base.Channel.SetHomePosition(ProfileToken);
        }

        /// <summary>
        /// The move keeps going after this method returns, so a later Stop call or the timeout is
        /// needed to end it.
        /// </summary>
        public void ContinuousMove(string ProfileToken, PTZSpeed Velocity, string Timeout)
        {
            base.Channel.ContinuousMove(ProfileToken, Velocity, Timeout);
        }

        public void RelativeMove(string ProfileToken, PTZVector Translation, PTZSpeed Speed)
        {
            base.Channel.RelativeMove(ProfileToken, Translation, Speed);
        }

        public void AbsoluteMove(string ProfileToken, PTZVector Position, PTZSpeed Speed)
        {
            base.Channel.AbsoluteMove(ProfileToken, Position, Speed);
        }

        public void Stop(string ProfileToken, bool PanTilt, bool Zoom)
        {
            // Stop is request and reply like the moves, so it returns once the device has
            // answered.
            base.Channel.Stop(ProfileToken, PanTilt, Zoom);
        }
    }

    /// <summary>
    /// The body is empty. The request is an empty GetNodes element in the ptz namespace.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodes", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public class GetNodesRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodesResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public class GetNodesResponse
    {
        /// <summary>
        /// The field and the element are both named PTZNode, and each element in the reply becomes
        /// one array item.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PTZNode")]
        public PTZNode[] PTZNode;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurations", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public class GetConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public class GetConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PTZConfiguration")]
        public PTZConfiguration[] PTZConfiguration;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresets", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public class GetPresetsRequest
    {
        /// <summary>
        /// Order 0 places ProfileToken as the first child of the GetPresets wrapper, in the ptz
        /// namespace.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public string ProfileToken;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresetsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public class GetPresetsResponse
    {
        /// <summary>
        /// Each Preset element in the reply becomes one array item.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Preset")]
        public PTZPreset[] Preset;
    }
}
