/*
 * Builds the answers for HTTP/RTSP Basic and Digest challenges and the WS-Security password
 * digest. Every input string is encoded as UTF-8 before hashing or Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace qualelia.CaptureCAM.Utility
{
	/// <summary>HTTP/RTSP Basic and Digest (RFC 2617) answers and the WS-Security password digest.</summary>
	public static class HTTPAuthorization
	{
		public static string ComputeAuthBasicResponse(string username, string password)
		{
			// Example: "a" and "b" give "a:b", whose bytes encode to "YTpi".
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
		}

		public static string ComputeAuthDigestResponse(string username, string password, string realm, string method, string uri, string nonce)
		{
			// Digest without qop: HA1 covers user, realm and password, HA2 covers method and URI,
			// and the answer is MD5(HA1:nonce:HA2).
			string ha1 = Md5Hex(username + ":" + realm + ":" + password);
			string ha2 = Md5Hex(method + ":" + uri);
			return Md5Hex(ha1 + ":" + nonce + ":" + ha2);
		}

		public static string ComputeAuthDigestResponse(string username, string password, string realm, string method, string uri, string nonce, string nonceCount, string clientNonce, string qop)
		{
			// An empty qop falls back to the form without qop. Otherwise nonceCount, clientNonce
			// and qop go between nonce and HA2, in that order.
			if (string.IsNullOrEmpty(qop))
				return ComputeAuthDigestResponse(username, password, realm, method, uri, nonce);
			string ha1 = Md5Hex(username + ":" + realm + ":" + password);
			string ha2 = Md5Hex(method + ":" + uri);
			return Md5Hex(ha1 + ":" + nonce + ":" + nonceCount + ":" + clientNonce + ":" + qop + ":" + ha2);
		}

		/// <summary>Base64(SHA1(nonce + created + password)) of the WS-Security UsernameToken profile.</summary>
		public static string ComputePasswordDigest(string password, byte[] nonce, string created)
		{
			byte[] created8 = Encoding.UTF8.GetBytes(created);
			// A null password counts as empty; nonce and created must not be null.
			byte[] password8 = Encoding.UTF8.GetBytes(password ?? string.Empty);
			// Bytes are concatenated in the order nonce, created, password before hashing.
			byte[] all = new byte[nonce.Length + created8.Length + password8.Length];
			Buffer.BlockCopy(nonce, 0, all, 0, nonce.Length);
			Buffer.BlockCopy(created8, 0, all, nonce.Length, created8.Length);
			Buffer.BlockCopy(password8, 0, all, nonce.Length + created8.Length, password8.Length);
			using (SHA1 sha = SHA1.Create())
				return Convert.ToBase64String(sha.ComputeHash(all));
		}

		private static string Md5Hex(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				StringBuilder sb = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
	}
}
