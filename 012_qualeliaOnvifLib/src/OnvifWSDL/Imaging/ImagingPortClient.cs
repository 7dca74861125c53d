/*
 * Describes the imaging operations as a WCF service contract and exposes them through
 * ImagingPortClient, whose methods each hand the call to the ClientBase channel built from the
 * binding and address given to its constructor. Calls block until the device answers, replies are
 * read with XmlSerializer, and a SOAP fault from the device surfaces as an exception.
 */
namespace qualelia.OnvifLib.OnvifWSDL.Imaging
{
    /// <summary>
    /// The ONVIF imaging service (timg, ver20 imaging.wsdl) with the operations OnvifImaging calls: SOAP 1.2,
    /// document/literal, XmlSerializer format.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", ConfigurationName="qualelia.OnvifLib.OnvifWSDL.Imaging.ImagingPort")]
    public interface ImagingPort
    {
        /// <summary>
        /// A ReplyAction of * accepts whatever action header the reply carries, and SupportFaults
        /// lets faults in the reply be turned into exceptions.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="Capabilities")]
        ImagingServiceCapabilities GetServiceCapabilities();

        /// <summary>
        /// The MessageParameter names the response child element, ImagingSettings, that the
        /// returned object is read from.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetImagingSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ImagingSettings")]
        ImagingSettings20 GetImagingSettings(string VideoSourceToken);

        /// <summary>
        /// Returns nothing, so success shows only as the absence of an exception; ForcePersistence
        /// goes out as its own element next to the token and settings.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/SetImagingSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SetImagingSettings(string VideoSourceToken, ImagingSettings20 ImagingSettings, bool ForcePersistence);
    }

    /// <summary>
    /// The debugger steps over these one-line forwarders.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ImagingPortClient : System.ServiceModel.ClientBase<ImagingPort>, ImagingPort
    {
        public ImagingPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public ImagingServiceCapabilities GetServiceCapabilities()
        {
            return base.Channel.GetServiceCapabilities();
        }

        public ImagingSettings20 GetImagingSettings(string VideoSourceToken)
        {
            return base.Channel.GetImagingSettings(VideoSourceToken);
        }

        public void SetImagingSettings(string VideoSourceToken, ImagingSettings20 ImagingSettings, bool ForcePersistence)
        {
            base.Channel.SetImagingSettings(VideoSourceToken, ImagingSettings, ForcePersistence);
        }
    }
}
