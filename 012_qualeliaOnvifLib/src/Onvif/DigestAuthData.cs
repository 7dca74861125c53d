/*
 * Computes HTTP Digest authentication responses. The properties hold the server challenge (realm,
 * nonce, qop), the credentials and the target, and each CreateResponse call returns a new nonce
 * count, a client nonce derived from the server nonce, and the response hash from
 * HTTPAuthorization.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using qualelia.CaptureCAM.Utility;

namespace qualelia.OnvifLib.Onvif
{
    public class DigestAuthData
    {
        public string Realm { get; set; }
        public string Nonce { get; set; }
        public string Qop { get; set; }
        public string UserName { get; set; }
        public string Pwd { get; set; }
        public string Uri { get; set; }
        public string Method { get; set; }

        // Request counter
        private int iRequestCount = 1;

        public DigestAuthData(string method)
        {
            Method = method;
        }

        public void CreateResponse(out string reqCount, out string cNounce, out string response)
        {
            // The counter starts at 1 and rises by one per call, written as 8 hex digits, so the
            // first call gives 00000001 and the next 00000002.
            reqCount = string.Format("{0:X8}", iRequestCount++);
            cNounce = GenerateClientNounce();
            response = HTTPAuthorization.ComputeAuthDigestResponse(UserName, Pwd, Realm, Method, Uri, Nonce, reqCount, cNounce, Qop);
        }

        private string GenerateClientNounce()
        {
            const byte Mask = 0xA2;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(Nonce))
            {
                int v = b & 0xFF ^ Mask;
                sb.AppendFormat("{0:X1}", v);
            }

            return sb.ToString().Substring(0, Nonce.Length);
        }
    }
}
