/*
 * Adds an HTTP Digest Authorization header to each outgoing WCF client message when the inspector
 * holds challenge data. BeforeSendRequest asks the shared DigestAuthData for a fresh nonce count,
 * client nonce and response, then writes them with the stored username, realm, nonce, uri and qop
 * into the request's HTTP properties. Replies pass through untouched.
 */
using qualelia.Logging;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace qualelia.OnvifLib.Onvif
{
    public class HttpAuthorizationInspector : IClientMessageInspector
    {
        private DigestAuthData digest;

        public HttpAuthorizationInspector(DigestAuthData authData)
        {
            this.digest = authData;
            qualeliaLogger.DebugFormat("DigestAuthData received in HttpAuthorizationInspector");
        }

        #region IClientMessageInspector Members

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            if (this.digest != null)
            {
                HttpRequestMessageProperty header;
                // An existing HTTP request property is reused so headers already set on it are
                // kept; otherwise a new one is created and attached.
                if (request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
                {
                    header = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];
                }
                else
                {
                    header = new HttpRequestMessageProperty();
                    request.Properties.Add(HttpRequestMessageProperty.Name, header);
                }

                string response = string.Empty;
                string nc = string.Empty;
                string cnonce = string.Empty;
                // Each call advances the nonce count held in the shared DigestAuthData, so
                // successive requests carry 00000001, 00000002 and so on.
                digest.CreateResponse(out nc, out cnonce, out response);
                qualeliaLogger.DebugFormat("DigestAuthData response created: <<{0}>>, <<{1}>>", nc, cnonce);

                header.Headers.Add("Authorization", string.Format("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\", qop={5}, nc={6}, cnonce=\"{7}\"",
                        digest.UserName, digest.Realm, digest.Nonce, digest.Uri, response, digest.Qop, nc, cnonce));

                return null; // no correlation state needed
            }
            return null;
        }

        #endregion
    }
}
