/*
 * Turns a MessageSecurityException raised by an HTTP 401 into a DigestAuthData. The exception
 * message is searched for the server's authentication header, the quoted text after it must begin
 * with Digest, and realm, nonce and qop are read from it as quoted values. Username, password and
 * uri are left for the caller to fill in.
 */
using System;
using System.Globalization;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using qualelia.Logging;

namespace qualelia.OnvifLib.Onvif
{
    public static class HttpExceptionParser
    {
        const string AuthErrorHeader = @"The authentication header received from the server was '";
        const string DigestText = @"Digest";
        const string Realm = @"realm";
        const string Nonce = @"nonce";
        const string QOP = @"qop";
        const string POST = "POST";

        public static DigestAuthData ParseForHttp401Error(this MessageSecurityException ex)
        {
            if (ex == null || string.IsNullOrEmpty(ex.Message))
                return null;

            int index = CultureInfo.CurrentCulture.CompareInfo.IndexOf(ex.Message, AuthErrorHeader, CompareOptions.OrdinalIgnoreCase);
            if (index < 0)
                return null;
            index += AuthErrorHeader.Length;
            if (index >= ex.Message.Length)
                return null;

            // The header text ends at the next single quote; if the header is empty, endIndex
            // equals index and null is returned.
            int endIndex = ex.Message.IndexOf('\'', index);
            if (endIndex <= index)
                return null;

            string authResult = ex.Message.Substring(index, endIndex - index);
            if (!authResult.StartsWith(DigestText, StringComparison.OrdinalIgnoreCase))
            {
                qualeliaLogger.DebugFormat("WWW-Authentication is not Digest");
                return null;
            }

            string realm = GetValue(authResult, Realm);
            string nonce = GetValue(authResult, Nonce);
            string qop = GetValue(authResult, QOP);

            // The method used in the digest hash is fixed to POST.
            return new DigestAuthData(POST) { Realm = realm, Nonce = nonce, Qop = qop };
        }

        /// <summary>
        /// Finds the first case-insensitive occurrence of key and returns the text between the next
        /// pair of double quotes. Example: for Digest realm="cam", nonce="ab1" and key nonce it
        /// returns ab1. A missing key, missing quotes or an empty "" value give an empty string.
        /// </summary>
        private static string GetValue(string input, string key)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(key))
                return string.Empty;

            int index = CultureInfo.CurrentCulture.CompareInfo.IndexOf(input, key, CompareOptions.OrdinalIgnoreCase);

            if (index < 0)
                return string.Empty;

            // Advancing index
            index += key.Length;
            // Search for value
            index = input.IndexOf('"', index);
            if (index < 0)
                return string.Empty;

            // Advancing index
            index++;
            if (index >= input.Length)
                return string.Empty;

            // Search for the end of value
            int endIndex = input.IndexOf('"', index);
            if (endIndex <= index)
                return string.Empty;

            // Full value of key
            return input.Substring(index, endIndex - index);
        }
    }
}
