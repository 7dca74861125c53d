namespace qualelia.OnvifLib
{
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Endpoint behaviour that hands every request and reply of a client to an <see cref="OnvifClientInspector"/>
    /// (the WS-Security header on the way out, its removal on the way back).
    /// </summary>
    internal class OnvifInspectorBehavior : IEndpointBehavior
    {
        private OnvifClientInspector inspector;

        public OnvifInspectorBehavior(OnvifClientInspector inspector)
        {
            this.inspector = inspector;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
