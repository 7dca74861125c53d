/*
 * Manages one duplex configuration session with a server. OpenConfigSession creates the client
 * connection with this object as its callback, opens a session named after the machine and user,
 * and stores the connection and session IDs that ChangeUserName and Dispose use later. Errors are
 * logged silently; OpenConfigSession reports them as false with null session data. Dispose closes
 * the session and clears the client, ignoring failures of either step.
 */
using System;
using System.Linq;

using System.ServiceModel;
using qualelia.CaptureCAM.Utility;


namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
	/// <summary>
	/// Server callbacks are handled one at a time and are not posted to the caller's
	/// synchronization context.
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single,
			UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
	public class ServerConfigSessionCallback : ICCConfigSessionCallback, IDisposable
	{
		public Guid SessionId { get; private set; }
		private Guid connectionId = Guid.Empty;

		public ServerConfigSessionCallback()
		{
			SessionId = Guid.Empty;
		}

		public bool OpenConfigSession(string host, string username, out CCConfigSessionData sessiondata)
		{
			try
			{
				connectionId = DuplexClientFactory.InitCCConfigSessionClient(host, this);
				// The session name joins machine and user with a backslash, for example
				// "PC01\admin".
				sessiondata = CCConfigSessionDuplexClientFactory.OpenSession(connectionId, Environment.MachineName + @"\" + username);
				SessionId = sessiondata.SessionId;
				return true;
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "ServerConfigSessionCallback Connect");
				sessiondata = null;
				return false;
			}
		}

		public void RegisterSession()
		{
			return;
		}

		public void ChangeUserName(string name)
		{
			try
			{
				CCConfigSessionDuplexClientFactory.ChangeUserName(connectionId, SessionId, name);
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "ServerConfigSessionCallback ChangeUserName");
			}
		}

		/// <summary>
		/// Answers the server's keep-alive with the current session, which is Guid.Empty before a
		/// session has opened.
		/// </summary>
		public Guid KeepSessionAlive()
		{
			return SessionId;
		}

		public void Dispose()
		{
			try
			{
				CCConfigSessionDuplexClientFactory.CloseSession(connectionId);
			}
			catch (Exception)
			{
				//no nothing: never mind, we shut it down ourselves!
			}

			try
			{
				DuplexClientFactory.ClearClient(connectionId);
			}
			catch (Exception)
			{
			}
			// Only the connection is reset here, so SessionId keeps its last value after Dispose.
			connectionId = Guid.Empty;
		}
	}

}
