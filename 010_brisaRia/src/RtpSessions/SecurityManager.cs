/*
 * Authenticates RTSP requests with HTTP Basic or Digest credentials checked through
 * IUserManagement, and caches the accepted credentials per RTSP session id. Unauthorized answers
 * carry both challenges and register a fresh nonce. A nonce is accepted for one minute after it
 * was issued or last used, and a one-shot timer re-armed every 60 seconds drops expired ones.
 * AddSession moves a Digest nonce out of the shared table into the session, so later requests with
 * that Session header are checked by SessionDetails alone. Initialize must run before IsActive,
 * IsAuthorized or Dispose, which use userManagement. Where both locks are held, sessionsLock is
 * always taken before nonceLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using brisaRia.Enums;
using brisaRia.Interfaces;
using brisaRia.Responses;

namespace brisaRia.RtpSessions
{
	internal class SecurityManager
	{
		/// <summary>
		/// Sent in both challenges; a Digest reply is rejected unless its realm field equals this
		/// value after quotes are removed.
		/// </summary>
		private const string realm = "garreNix";

		private IUserManagement userManagement;

		private object sessionsLock = new object();
		private Dictionary<string, SessionDetails> sessions = new Dictionary<string, SessionDetails>();


		private object nonceLock = new object();
		/// <summary>
		/// Maps each issued nonce to the UTC time it was issued or last accepted.
		/// </summary>
		private Dictionary<string, DateTime> nonces = new Dictionary<string, DateTime>();
		private RandomNumberGenerator nonceGenerator = RandomNumberGenerator.Create();
		private Timer tmrNonceCleanup = null;

		public Action ActivationChanged;
		public Action<string> UserRightsChanged;


		public SecurityManager()
		{
			// A period of -1 makes the timer fire once; OnNonceCleanup re-arms it at its end, so
			// cleanups never overlap.
			tmrNonceCleanup = new Timer(OnNonceCleanup, null, 60000, -1);
		}

		internal void Initialize(IUserManagement userManagement)
		{
			this.userManagement = userManagement;
			userManagement.ActivationChanged += OnActivationChanged;
			userManagement.UserRightsChanged += OnUserRightsChanged;
		}

		public void Dispose()
		{
			userManagement.ActivationChanged -= OnActivationChanged;
			userManagement.UserRightsChanged -= OnUserRightsChanged;

			lock (sessionsLock)
			{
				lock (nonceLock)
				{
					sessions.Clear();
					nonces.Clear();
				}
			}

			if (this.nonceGenerator != null)
			{
				this.nonceGenerator.Dispose();
				this.nonceGenerator = null;
			}

			// The field is cleared before disposal, so a cleanup callback that reads it afterwards
			// skips re-arming.
			Timer old_tmrNonceCleanup = tmrNonceCleanup;
			tmrNonceCleanup = null;
			old_tmrNonceCleanup?.Dispose();
		}

		private void OnActivationChanged()
		{
			lock (sessionsLock)
			{
				// When user management is disabled, every cached session keeps running with
				// ReplayRights set to 7. When it is enabled, every session and nonce is dropped,
				// so each client must authenticate again.
				if (!IsActive)
				{
					foreach (SessionDetails session in sessions.Values)
					{
						session.ReplayRights = 7;
					}
				}
				else
				{
					lock (nonceLock)
					{
						sessions.Clear();
						nonces.Clear();
					}
				}
			}
			ActivationChanged?.Invoke();
		}

		private void OnUserRightsChanged(string username)
		{
			if (!IsActive)
				return;

			lock (sessionsLock)
			{
				// Keys are copied with ToList so entries can be removed during the loop; names are
				// compared case-insensitively through ToLower.
				foreach (string id in sessions.Keys.ToList())
				{
					if (sessions[id].Username.ToLower() == username.ToLower())
					{
						sessions.Remove(id);
					}
				}
			}

			UserRightsChanged?.Invoke(username);
		}

		public bool IsActive => userManagement.IsEnabled;

		private void OnNonceCleanup(object state)
		{
			lock (nonceLock)
			{
				foreach (string nonce in nonces.Keys.ToList())
				{
					// Same one-minute expiry rule as in IsAuthorized.
					if (nonces[nonce].AddMinutes(1) <= DateTime.UtcNow)
						nonces.Remove(nonce);
				}
			}
			tmrNonceCleanup?.Change(60000, -1);
		}

		private string GenerateNonce()
		{
			// 32 random bytes become 64 lowercase hex characters.
			byte[] array = new byte[32];
			nonceGenerator.GetBytes(array);

			StringBuilder builder = new StringBuilder(array.Length * 2);
			foreach (byte b in array)
			{
				builder.AppendFormat("{0:x2}", b);
			}
			return builder.ToString();
		}

		/// <summary>
		/// stale is TRUE only when the credentials were correct but the nonce was unknown or
		/// expired, so the client can retry with the new nonce.
		/// </summary>
		internal IRtspResponse CreateUnauthorizedResponse(IRtspRequest request, bool isStaleNonce)
		{
			List<Tuple<string, string>> headers = new List<Tuple<string, string>>();
			string nonce = GenerateNonce();

			string stale = isStaleNonce ? "TRUE" : "FALSE";
			string digestHeader = "Digest realm=\"" + realm + "\", nonce=\"" + nonce + "\", stale=\"" + stale + "\"";

			headers.Add(Tuple.Create("WWW-Authenticate", digestHeader));
			headers.Add(Tuple.Create("WWW-Authenticate", "Basic realm=\"" + realm + "\", charset=\"UTF-8\""));

			lock (nonceLock)
			{
				nonces[nonce] = DateTime.UtcNow;
			}
			return new RtspErrorResponse(request, RtspReturnCode.Unauthorized, headers);
		}

		/// <summary>
		/// Every character pair and the length difference are folded into diff, so a mismatch is
		/// found without stopping early. "abc" against "abd" leaves diff = 'c'^'d' = 7, which gives
		/// false. Two nulls count as equal.
		/// </summary>
		private static bool FixedTimeEquals(string a, string b)
		{
			if (a == null || b == null)
				return a == b;

			int diff = a.Length ^ b.Length;
			for (int i = 0; i < a.Length && i < b.Length; i++)
			{
				diff |= a[i] ^ b[i];
			}
			return diff == 0;
		}

		/// <summary>
		/// Removes at most one leading and one trailing double quote.
		/// </summary>
		private static string RemoveQuotations(string str)
		{
			if (str.StartsWith("\""))
				str = str.Substring(1);

			if(str.EndsWith("\""))
				str = str.Substring(0, str.Length - 1);

			return str;
		}

		private RtspReturnCode IsDigestValid
		(
			IRtspRequest request, string digest,
			bool live, out string username, out uint replayRights
		)
		{
			username = "";
			replayRights = 0;

			// The text after "Digest " is split on commas into name=value tokens. Names and values
			// are trimmed, and quotes are removed only when a value is read.
			string[] tokens = digest.Remove(0, "Digest ".Length).Trim().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			if (tokens == null || tokens.Length == 0)
			{
				return RtspReturnCode.Unauthorized;
			}

			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (string str in tokens)
			{
				string[] pair = str.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
				if (pair != null && pair.Length >= 2)
				{
					string value = pair[1];
					// Joins the pieces again for values that contain '=', so ["uri", "\"a", "b\""]
					// becomes "\"a=b\"".
					if (pair.Length > 2)
					{
						// build a string again of the value because it contains '=' and was splited in multiple pairs
						StringBuilder builder = new StringBuilder();
						for (int i = 1; i < pair.Length; i++)
						{
							builder.Append(pair[i]).Append("=");
						}
						builder.Remove(builder.Length - 1, 1);		// remove last '='
						value = builder.ToString();
					}

					dictionary[pair[0].Trim()] = value.Trim();
				}
			}

			// Requires username, matching realm, uri, nonce and response. Whether the nonce is
			// known and fresh is checked by the caller, not here.
			if (!dictionary.ContainsKey("username") || !dictionary.ContainsKey("realm") ||
				RemoveQuotations(dictionary["realm"]) != realm ||
				!dictionary.ContainsKey("uri") || !dictionary.ContainsKey("nonce") || !dictionary.ContainsKey("response")
			)
			{
				return RtspReturnCode.Unauthorized;
			}

			username = RemoveQuotations(dictionary["username"]);
			// The lookup is scoped to the request's media source ID, or "" when there is none, and
			// returns the password, live permission and replay rights.
			if (!userManagement.TryGetUser(username, request.MediaSource?.ID ?? "", out string password, out bool canLive, out replayRights))
			{
				return RtspReturnCode.Unauthorized;
			}

			string check = qualelia.CaptureCAM.Utility.HTTPAuthorization.ComputeAuthDigestResponse(
				username, password, realm, request.Method.ToString(),
				RemoveQuotations(dictionary["uri"]), RemoveQuotations(dictionary["nonce"])
			);
			// Compares the client's response with the one computed from the stored password,
			// request method, uri and nonce.
			if (!FixedTimeEquals(RemoveQuotations(dictionary["response"]), check))
			{
				// user not Valid
				return RtspReturnCode.Unauthorized;
			}

			// Live requests need canLive; other requests need bit 0 of replayRights, so 6 gives
			// Forbidden and 7 is allowed.
			if (live && !canLive)
			{
				return RtspReturnCode.Forbidden;
			}
			else if (!live && (replayRights & 1u) != 1u)
			{
				return RtspReturnCode.Forbidden;
			}
			return RtspReturnCode.OK;
		}

		/// <summary>
		/// Decodes base64 UTF-8 "user:pass", so "dTpw" yields user "u" and password "p". Text
		/// without a colon, blank input or invalid base64 gives false; "user:" gives an empty
		/// password.
		/// </summary>
		private bool TryParseBasicString(string authString, out string username, out string password)
		{
			username = password = "";
			try
			{
				string postJustTokens = authString.Remove(0, "Basic ".Length).Trim();
				if (string.IsNullOrWhiteSpace(postJustTokens))
					return false;

				byte[] base64EncodedBytes = Convert.FromBase64String(postJustTokens);
				string plainAuth = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
				int delimiterPos = plainAuth.IndexOf(':');

				if (delimiterPos < 0)
					return false;

				if (delimiterPos == 0)
				{
					password = plainAuth;
				}
				else
				{
					username = plainAuth.Substring(0, delimiterPos);
					if (delimiterPos + 1 < plainAuth.Length)
						password = plainAuth.Substring(delimiterPos + 1);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		private RtspReturnCode IsBasicValid
		(
			IRtspRequest request, string authString,
			bool live, out string username, out uint replayRights
		)
		{
			replayRights = 0;
			if (!TryParseBasicString(authString, out username, out string password))
			{
				return RtspReturnCode.Unauthorized;
			}

			// An unknown user and a wrong password both give Unauthorized.
			if (!userManagement.TryGetUser(username, request.MediaSource?.ID ?? "", out string pass, out bool canLive, out replayRights) ||
				!FixedTimeEquals(password, pass))
			{
				return RtspReturnCode.Unauthorized;
			}

			if (live && !canLive)
			{
				return RtspReturnCode.Forbidden;
			}
			else if (!live && (replayRights & 1u) != 1u)
			{
				return RtspReturnCode.Forbidden;
			}
			return RtspReturnCode.OK;
		}

		/// <summary>
		/// Without an Authorization header, any named session is dropped and a challenge returned.
		/// When a Session header is present, only that cached session can authorize, and an unknown
		/// id or mismatch drops the session and nonce. Otherwise the full Basic or Digest check
		/// runs. Playback mode defaults to live when the request gives none.
		/// </summary>
		public bool IsAuthorized(IRtspRequest request, out IRtspResponse response, out string username, out uint replayRights)
		{
			response = null;
			replayRights = 0;
			username = "";

			if (!request.Header.TryGetValue("Authorization", out string authString) || string.IsNullOrWhiteSpace(authString))
			{
				//no auth header
				if (request.Header.TryGetValue("Session", out string id))
				{
					lock (sessionsLock)
					{
						sessions.Remove(id);
					}
				}

				response = CreateUnauthorizedResponse(request, false);
				return false;
			}

			// The nonce is read up front so it can be retired when authorization fails.
			string nonce = authString.StartsWith("Digest ") ? ParseNonce(authString) : "";

			if (request.Header.TryGetValue("Session", out string sessionId))
			{
				lock (sessionsLock)
				{
					if (sessions.TryGetValue(sessionId, out SessionDetails details) && details != null)
					{
						if (details.IsAuthorized(request, out response))
						{
							username = details.Username;
							replayRights = details.ReplayRights;
							return true;
						}
						else
						{
							sessions.Remove(sessionId);
							if (!string.IsNullOrWhiteSpace(nonce))
							{
								lock (nonceLock)
								{
									nonces.Remove(nonce);
								}
							}
							response = CreateUnauthorizedResponse(request, false);
						}
					}
					else
					{
						sessions.Remove(sessionId);
						if (!string.IsNullOrWhiteSpace(nonce))
						{
							lock (nonceLock)
							{
								nonces.Remove(nonce);
							}
						}
						response = CreateUnauthorizedResponse(request, false);
					}
				}
				return false;
			}
			else
			{
				RtspReturnCode returnCode = RtspReturnCode.OK;
				if (authString.StartsWith("Digest "))
				{
					returnCode = IsDigestValid(request, authString, (request.PlaybackParams?.Mode ?? PlaybackMode.Live) == PlaybackMode.Live, out username, out replayRights);
					if (returnCode == RtspReturnCode.OK)
					{
						// make sure nonce is valid and refresh
						bool foundNonce = false;
						lock (nonceLock)
						{
							// The nonce must be in the table and used within the last minute;
							// acceptance restarts its minute. Otherwise a stale challenge is sent.
							if (nonces.TryGetValue(nonce, out DateTime expiry))
							{
								if (expiry.AddMinutes(1) <= DateTime.UtcNow)
								{
									nonces.Remove(nonce);
								}
								else
								{
									foundNonce = true;
									nonces[nonce] = DateTime.UtcNow;
								}
							}
						}

						if (!foundNonce)
						{
							response = CreateUnauthorizedResponse(request, true);
							return false;
						}
						return true;
					}
					else if (!string.IsNullOrWhiteSpace(nonce))
					{
						lock (nonceLock)
						{
							nonces.Remove(nonce);
						}
					}
				}
				else if (authString.StartsWith("Basic "))
				{
					returnCode = IsBasicValid(request, authString, (request.PlaybackParams?.Mode ?? PlaybackMode.Live) == PlaybackMode.Live, out username, out replayRights);
					if (returnCode == RtspReturnCode.OK)
					{
						return true;
					}
				}

				// Unauthorized results get a new challenge; Forbidden is sent as a plain error.
				response = returnCode == RtspReturnCode.Unauthorized ?
							CreateUnauthorizedResponse(request, false) :
							new RtspErrorResponse(request, returnCode);
			}
			return false;
		}

		/// <summary>
		/// Returns the text between nonce=" and the next quote, or "" when nonce=" is absent.
		/// </summary>
		private static string ParseNonce(string digest)
		{
			int pos = digest.IndexOf("nonce=\"");
			string nonce = "";
			if (pos >= 0)
			{
				nonce = digest.Substring(pos + "nonce=\"".Length);
				nonce = nonce.Substring(0, nonce.IndexOf("\""));
			}
			return nonce;
		}

		/// <summary>
		/// Stores the session's credentials: the nonce for Digest, or the base64 token for Basic.
		/// Returns without storing anything when the header is blank, uses another scheme, or holds
		/// a Basic token that cannot be parsed.
		/// </summary>
		public void AddSession(string id, IRtspRequest request, uint replayRights)
		{
			if (!request.Header.TryGetValue("Authorization", out string authString) || string.IsNullOrWhiteSpace(authString))
			{
				return;
			}

			bool bIsDigest;
			if ((bIsDigest = authString.StartsWith("Digest ")) == false && authString.StartsWith("Basic ") == false)
			{
				return;
			}

			string nonce = bIsDigest ? ParseNonce(authString) : authString.Substring("Basic ".Length).Trim();

			string username = "";
			if (bIsDigest)
			{
				// parse username from digest
				int pos = authString.IndexOf("username=\"");
				if (pos >= 0)
				{
					username = authString.Substring(pos + "username=\"".Length);
					username = username.Substring(0, username.IndexOf("\""));
				}
			}
			else
			{
				if (!TryParseBasicString(authString, out username, out string password))
				{
					return;
				}
			}

			SessionDetails details = new SessionDetails(this, id, username, replayRights, bIsDigest, nonce, (request.PlaybackParams?.Mode ?? PlaybackMode.Live) == PlaybackMode.Live);

			lock (sessionsLock)
			{
				lock (nonceLock)
				{
					// Once the nonce is bound to the session, a request without this Session
					// header gets a stale challenge when it presents the nonce, because
					// IsAuthorized finds it missing from the table.
					if (bIsDigest && !string.IsNullOrWhiteSpace(nonce))
					{
						nonces.Remove(nonce);
					}

					sessions[id] = details;
				}
			}
		}

		public void RemoveSession(string id)
		{
			lock (sessionsLock)
			{
				sessions.Remove(id);
			}
		}

		public void ClearSessions()
		{
			lock (sessionsLock)
			{
				sessions.Clear();
			}
		}

		/// <summary>
		/// Accepted credentials of one RTSP session; each request under that session is checked
		/// against them.
		/// </summary>
		private class SessionDetails
		{
			private SecurityManager manager;

			private bool bIsDigest;

			private string basicString;
			private string digestNonce;

			private bool bLive;

			private object methodLock;
			/// <summary>
			/// For each RTSP method, the first Digest header accepted; later requests with that
			/// method must repeat it exactly.
			/// </summary>
			private Dictionary<RtspMethod, string> methodStrings;

			public string Username { get; private set; }
			public uint ReplayRights { get; set; }

			internal SessionDetails
			(
				SecurityManager manager,
				string id,
				string username,
				uint replayRights,
				bool isDigest,
				string authString,
				bool live
			)
			{
				this.manager = manager;

				Username = username;
				bIsDigest = isDigest;
				basicString = digestNonce = "";
				ReplayRights = replayRights;

				bLive = live;

				if (bIsDigest)
				{
					digestNonce = authString;
				}
				else
				{
					basicString = authString;
				}

				methodLock = new object();
				methodStrings = new Dictionary<RtspMethod, string>();
			}

			private bool IsDigestValid(IRtspRequest request, string digest, out IRtspResponse response)
			{
				response = null;
				RtspReturnCode returnCode;
				string username;
				uint replayRights;

				lock (methodLock)
				{
					// A cached method string decides alone: an exact match passes, anything else
					// is rejected without a full check.
					if (methodStrings.TryGetValue(request.Method, out string methodDigest))
					{
						if (FixedTimeEquals(digest, methodDigest))
						{
							return true;
						}
						response = manager.CreateUnauthorizedResponse(request, false);
						return false;
					}
				}

				returnCode = manager.IsDigestValid(request, digest, bLive, out username, out replayRights);
				if (returnCode == RtspReturnCode.OK)
				{
					// The Digest nonce must be the one this session was created with.
					if (ParseNonce(digest) != digestNonce)
					{
						response = manager.CreateUnauthorizedResponse(request, false);
						return false;
					}

					lock (methodLock)
					{
						methodStrings[request.Method] = digest;
					}
					return true;
				}
				else
				{
					response = returnCode == RtspReturnCode.Unauthorized ?
								manager.CreateUnauthorizedResponse(request, false) :
								new RtspErrorResponse(request, returnCode);
				}
				return false;
			}

			private bool IsBasicValid(IRtspRequest request, string authString, out IRtspResponse response)
			{
				// Only the base64 token is compared. Changed rights reach open sessions through
				// OnUserRightsChanged, which removes them.
				if (!FixedTimeEquals(authString.Substring("Basic ".Length).Trim(), basicString))
				{
					response = manager.CreateUnauthorizedResponse(request, false);
					return false;
				}
				response = null;
				return true;
			}

			public bool IsAuthorized(IRtspRequest request, out IRtspResponse response)
			{
				request.Header.TryGetValue("Authorization", out string authString);
				// The scheme must match the one the session was created with; the outer
				// IsAuthorized reaches this only with a non-blank header.
				if (!(bIsDigest && authString.StartsWith("Digest ")) &&
					!(!bIsDigest && authString.StartsWith("Basic ")))
				{
					response = manager.CreateUnauthorizedResponse(request, false);
					return false;
				}

				if (!bIsDigest)
				{
					return IsBasicValid(request, authString, out response);
				}
				else
				{
					return IsDigestValid(request, authString, out response);
				}
			}
		}
	}
}
