namespace qualelia.OnvifLib
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Inserts the configured SOAP headers into every outgoing request and strips the WS-Security
    /// header from replies.
    /// </summary>
    internal class OnvifClientInspector : IClientMessageInspector
    {
        /// <summary>
        /// Gets or sets the header to add in outgoing messages.
        /// </summary>
        public MessageHeader[] Headers { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnvifClientInspector"/> class.
        /// </summary>
        public OnvifClientInspector(params MessageHeader[] headers)
        {
            Headers = headers;
        }

        /// <summary>
        /// Called before the request is sent. Adds the headers to the outgoing message.
        /// </summary>
        /// <param name="request">Request data.</param>
        /// <param name="channel">Channel.</param>
        /// <returns>Modified request data.</returns>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Returning null as correlation state is allowed; nothing reads it in
            // AfterReceiveReply.
            if(Headers == null) return null;

            // add soap header [AppSecurity:AppSecurity:3.0]http://pub.axxonsoft.com/docs/api/3_0_2/WebServices/doc/AppSecurity_Onvif_AuthSession_SOAP_Header.htm
            // <wssec:Security xmlns:wssec="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd">.....</wssec:Security>
            for (int i = Headers.Length - 1; i >= 0; i--)
            {
                request.Headers.Insert(0, Headers[i]);
            }

            return request;
        }

        /// <summary>
        /// Called after the response data is recieved. Removes the Security message header (if presented).
        /// </summary>
        /// <param name="reply">Response data.</param>
        /// <param name="correlationState">Correlation state.</param>
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // remove soap header [AppSecurity:AppSecurity:3.0]http://pub.axxonsoft.com/docs/api/3_0_2/WebServices/doc/AppSecurity_Onvif_AuthSession_SOAP_Header.htm
            // <wssec:Security xmlns:wssec="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd">.....</wssec:Security>
            for (int i = reply.Headers.Count - 1; i >= 0; i--)
            {
                if (reply.Headers[i].Name == "Security" && reply.Headers[i].Namespace == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")
                {
                    reply.Headers.RemoveAt(i);
                }
            }
        }
    }
}
