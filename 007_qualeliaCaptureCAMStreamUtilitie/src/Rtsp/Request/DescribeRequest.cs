/*
 * Composes the text of one RTSP DESCRIBE request asking for an SDP description. Each constructor
 * stores the URI builder and calls Build once, so the finished text is in Request straight after
 * construction. The three constructors differ only in whether a Basic or Digest Authorization
 * header is included. The request line and the digest computation both use the builder's
 * DnsSafeUri.
 */
using System;
using System.Text;

using qualelia.OnvifLib.Rtsp;

using qualelia.CaptureCAM.StreamUtilities.Util;

namespace qualelia.CaptureCAM.StreamUtilities.Rtsp.Request
{
    class DescribeRequest  
    {
        #region Properties
        
       /// <summary>
       /// Build reads this for the request URI, so each constructor assigns it before calling
       /// Build.
       /// </summary>
       private RtspUriBuilder uriBuilder;
        public string Request { get { return request; } }
        private string request = "";
        #endregion
        #region Constructors

        /// <summary>
        /// Unauthenticated variant; the null check runs before Build, which would otherwise
        /// dereference the builder.
        /// </summary>
        public DescribeRequest(RtspUriBuilder rtspUriBuilder, uint seqNr, string userAgent)
        {
            if (rtspUriBuilder == null)
            {
                throw new Exception("Unreferenced RtspUriBuilder passed");
            }

            uriBuilder = rtspUriBuilder;
            Build(RTSPResponseWrapper.AuthenticationScheme.None, seqNr, userAgent);
        }
        // DESCRIBE for Basic Authentication
        public DescribeRequest(RtspUriBuilder rtspUriBuilder,
            uint seqNr,
            string userAgent,
            string username,
            string password,
            string realm)
        {
            if (rtspUriBuilder == null)
            {
                throw new Exception("Unreferenced RtspUriBuilder passed");
            }

            uriBuilder = rtspUriBuilder;

            // The nonce is empty because Basic credentials carry none. The realm is still passed
            // because the header is written only when the realm is non-empty.
            Build(RTSPResponseWrapper.AuthenticationScheme.Basic, seqNr, userAgent, username, password, realm, string.Empty);
        }

        // DESCRIBE for Digest Authentication
        public DescribeRequest(RtspUriBuilder rtspUriBuilder,
            uint seqNr,
            string userAgent,
            string username,
            string password,
            string realm,
            string nonce)
        {
            if (rtspUriBuilder == null)
            {
                throw new Exception("Unreferenced RtspUriBuilder passed");
            }

            uriBuilder = rtspUriBuilder;

            Build(RTSPResponseWrapper.AuthenticationScheme.Digest, seqNr, userAgent, username, password, realm, nonce);
        }

        #endregion

        #region Methods

        private void Build(RTSPResponseWrapper.AuthenticationScheme scheme,
            uint seqNr,
            string userAgent,
            string username = "",
            string password = "",
            string realm = "",
            string nonce = "")
        {
            StringBuilder reqBuilder = new StringBuilder();

            reqBuilder.AppendFormat("DESCRIBE {0} RTSP/1.0", uriBuilder.DnsSafeUri);
            reqBuilder.AppendLine();
            reqBuilder.AppendFormat("CSeq: {0}", seqNr);
            reqBuilder.AppendLine();

            // Header lines end with AppendLine's terminator. The Authorization line sits between
            // CSeq and User-Agent. Only the Digest form also passes the request URI and the method
            // name DESCRIBE into its response computation.
            if(scheme != RTSPResponseWrapper.AuthenticationScheme.None)
            {
                reqBuilder.Append(scheme == RTSPResponseWrapper.AuthenticationScheme.Basic 
                    ? Authentication.CreateBasicAuthString(username, password, realm) 
                    : Authentication.CreateDigestAuthString(username, password, realm, nonce, uriBuilder.DnsSafeUri, "DESCRIBE"));
                reqBuilder.AppendLine();
            }

            reqBuilder.AppendFormat("User-Agent: {0}", userAgent);
            reqBuilder.AppendLine();

            reqBuilder.Append("Accept: application/sdp");
            reqBuilder.AppendLine();
            // The second line terminator leaves an empty line, which ends the header block of this
            // body-less request.
            reqBuilder.AppendLine();

            request = reqBuilder.ToString();
        }

        #endregion
    }
}
