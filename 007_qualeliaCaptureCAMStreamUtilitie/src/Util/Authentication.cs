/*
 * Formats the Authorization header line for Basic or Digest credentials, leaving the encoding and
 * hashing to HTTPAuthorization. The result has no line terminator, so the caller ends the line.
 */
using System.Text;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.StreamUtilities.Util
{
    internal static class Authentication
    {
        public static string CreateDigestAuthString(string username,
            string password,
            string realmForAuthorization,
            string nonceForAuthorization,
            string requestUri,
            string command)
        {

            StringBuilder sb = new StringBuilder();

            // With an empty realm, the header is omitted and an empty string is returned.
            if (!string.IsNullOrEmpty(realmForAuthorization))
            {
                sb.AppendFormat("Authorization: Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\", algorithm=\"MD5\"",
                    username,
                    realmForAuthorization,
                    nonceForAuthorization,
                    requestUri, // DnsUri
                    HTTPAuthorization.ComputeAuthDigestResponse(username, password, realmForAuthorization, command, requestUri, nonceForAuthorization));
            }

            return sb.ToString();
        }

        public static string CreateBasicAuthString(string username,
            string password,
            string realmForAuthorization)
        {

            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(realmForAuthorization))
            {
                // The realm only decides whether the header is written; the Basic value is
                // computed from username and password alone.
                sb.AppendFormat("Authorization: Basic {0}", HTTPAuthorization.ComputeAuthBasicResponse(username, password));
            }

            return sb.ToString();
        }

    }
}
