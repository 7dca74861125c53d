/*
 * Opens WCF duplex channels to the management and configuration session services and keeps each
 * under a fresh Guid in one shared dictionary. Callers get only that Guid and pass it to the two
 * wrapper classes, which look the channel up with GetClient and forward a single service call. A
 * management client also registers with the server, and the returned int and the Guid go to its
 * callback if that callback is a monitor. The order of use is Init, then calls, then ClearClient
 * or Dispose; a call after that throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Keeps the duplex clients of the management and configuration session services, each under the id
    /// it hands out. A channel that faults tells its management monitor it was forcibly closed. A client
    /// let go is aborted: its calls have ended, and Mono's duplex channel waits out its whole close
    /// timeout in Close (its callback loop never reports back) where Abort ends the connection at once.
    /// </summary>
    public static class DuplexClientFactory
    {
        /// <summary>
        /// Shared across threads, so every read and write holds its lock. Values are the channels
        /// seen as ICommunicationObject, and GetClient casts them back to the service interface.
        /// </summary>
        private static readonly Dictionary<Guid, ICommunicationObject> clients = new Dictionary<Guid, ICommunicationObject>();

        public static Guid InitCCManagementClient(string server, ICCManagementCallback callback)
        {
            var client = new DuplexChannelFactory<ICCManagement>(new InstanceContext(callback), CCServiceEndpoints.CreateBinding(),
                CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.Management)).CreateChannel();
            var channel = (ICommunicationObject)client;
            Guid id = Guid.NewGuid();
            // The monitor gets its id and Faulted handler before Open, so the handler is already
            // in place during Open and RegisterClient.
            var monitor = callback as ICCManagementMonitor;
            if (monitor != null)
            {
                monitor.ClientId = id;
                channel.Faulted += (sender, e) => monitor.OnForciblyClosed();
            }
            channel.Open();
            // If Open or RegisterClient throws, the exception reaches the caller and no id is
            // stored or returned.
            int clientIdAsInt = client.RegisterClient();
            if (monitor != null)
                monitor.ClientIdAsInt = clientIdAsInt;
            // The entry is stored only after registration returned.
            lock (clients)
                clients[id] = channel;
            return id;
        }

        public static Guid InitCCConfigSessionClient(string server, ICCConfigSessionCallback callback)
        {
            var client = new DuplexChannelFactory<ICCConfigSession>(new InstanceContext(callback), CCServiceEndpoints.CreateBinding(),
                CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.ConfigSession)).CreateChannel();
            var channel = (ICommunicationObject)client;
            // Here there is no monitor and no registration. The id is created after Open, so a
            // failing Open throws before any id exists.
            channel.Open();
            Guid id = Guid.NewGuid();
            lock (clients)
                clients[id] = channel;
            return id;
        }

        /// <summary>
        /// An unknown or already cleared id throws InvalidOperationException. The cast runs outside
        /// the lock, and a T the channel doesn't implement throws InvalidCastException.
        /// </summary>
        internal static T GetClient<T>(Guid id) where T : class
        {
            ICommunicationObject channel;
            lock (clients)
                if (!clients.TryGetValue(id, out channel))
                    throw new InvalidOperationException(string.Format("No client with id {0}", id));
            return (T)channel;
        }

        /// <summary>
        /// An unknown id returns quietly, so clearing twice does no harm. Abort runs after the lock
        /// is released, so other threads' lookups don't wait on it.
        /// </summary>
        public static void ClearClient(Guid id)
        {
            ICommunicationObject channel;
            lock (clients)
            {
                if (!clients.TryGetValue(id, out channel))
                    return;
                clients.Remove(id);
            }
            channel.Abort();
        }

        /// <summary>
        /// Takes a snapshot and empties the dictionary under the lock, then aborts outside it. Ids
        /// that callers still hold then fail in GetClient.
        /// </summary>
        public static void Dispose()
        {
            List<ICommunicationObject> all;
            lock (clients)
            {
                all = new List<ICommunicationObject>(clients.Values);
                clients.Clear();
            }
            foreach (var channel in all)
                channel.Abort();
        }
    }

    /// <summary>Calls of the management service through a client of <see cref="DuplexClientFactory"/>.</summary>
    public static class CCManagementDuplexClientFactory
    {
        public static bool Login(Guid clientId, LoginData login, bool isV4)
        {
            var client = DuplexClientFactory.GetClient<ICCManagement>(clientId);
            // isV4 picks LoginV4 with the whole LoginData; otherwise only UserName and Pwd are
            // sent.
            return isV4 ? client.LoginV4(login) : client.Login(login.UserName, login.Pwd);
        }

        public static bool ManageCaptureService(Guid clientId, Guid sessionId, CaptureServiceManagementCommand command, out string error)
        {
            return DuplexClientFactory.GetClient<ICCManagement>(clientId).ManageCaptureService(sessionId, command, out error);
        }

        public static void ApplyConfig(Guid clientId, Guid sessionId, VideoServerConfiguration configuration, bool isV4)
        {
            // isV4 both chooses the XML form of the configuration and is passed to the server with
            // it.
            DuplexClientFactory.GetClient<ICCManagement>(clientId).ApplyConfiguration(sessionId, configuration.SerializeToXml(isV4), isV4);
        }

        public static int GetGigEDiagnosticsPort(Guid clientId)
        {
            return DuplexClientFactory.GetClient<ICCManagement>(clientId).GetGigEDiagnosticsPort();
        }
    }

    /// <summary>Calls of the configuration session service through a client of <see cref="DuplexClientFactory"/>.</summary>
    public static class CCConfigSessionDuplexClientFactory
    {
        public static CCConfigSessionData OpenSession(Guid clientId, string userName)
        {
            return DuplexClientFactory.GetClient<ICCConfigSession>(clientId).OpenSession(userName);
        }

        public static void ChangeUserName(Guid clientId, Guid sessionId, string userName)
        {
            DuplexClientFactory.GetClient<ICCConfigSession>(clientId).ChangeUserName(sessionId, userName);
        }

        public static void CloseSession(Guid clientId)
        {
            // Unlike ChangeUserName, this passes no session id, only the channel found by
            // clientId.
            DuplexClientFactory.GetClient<ICCConfigSession>(clientId).CloseSession();
        }
    }
}
