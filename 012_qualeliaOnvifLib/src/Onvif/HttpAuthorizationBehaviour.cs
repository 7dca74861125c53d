/*
 * Adds an HttpAuthorizationInspector built from the given digest data to a client endpoint's
 * message inspectors, so it is called for each request sent through that client; the binding,
 * service-side and validation hooks do nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace qualelia.OnvifLib.Onvif
{
    /// <summary>
    /// Endpoint behaviour that puts the HTTP digest Authorization header on every request of a client
    /// (through <see cref="HttpAuthorizationInspector"/>).
    /// </summary>
    public class HttpAuthorizationBehaviour : IEndpointBehavior
    {
        private DigestAuthData digest;

        public HttpAuthorizationBehaviour(DigestAuthData authData)
        {
            this.digest = authData;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // WCF calls this when it builds the client runtime, so the behaviour must be on the
            // endpoint before the client is opened.
            clientRuntime.MessageInspectors.Add(new HttpAuthorizationInspector(digest));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
