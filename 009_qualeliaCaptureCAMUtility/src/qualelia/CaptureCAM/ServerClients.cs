/*
 * Wraps the recording server's WCF services in typed clients, each built from one shared binding
 * and an address made from the server name and the service's endpoint name. CachedClientFactory
 * keeps one client per contract and id for four of them, counts the callers that share it, opens
 * it once, and closes it when the last caller calls CloseChannel or it faults. The cached clients
 * make each call under lock(this), the same monitor the factory holds while opening, so callers
 * sharing a client take turns on its channel. The command and user management clients are not
 * cached; Dispose ends them through SafeClose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using qualelia.CaptureCAM.ServiceReference;

namespace qualelia.CaptureCAM
{
    /// <summary>A client kept by <see cref="CachedClientFactory"/>; CloseChannel ends its use.</summary>
    public interface IBaseCachedClient
    {
        /// <summary>
        /// Each implementation passes itself to CachedClientFactory.CloseChannel, so a caller gives
        /// up only its own share of the client.
        /// </summary>
        void CloseChannel();
    }

    /// <summary>Commands to the server (service "CCCommand").</summary>
    public class CCCommandClient : ClientBase<ICCCommand>, ICCCommand, IDisposable
    {
        public CCCommandClient(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.Command))
        {
        }

        public int GetServerVersion()
        {
            return Channel.GetServerVersion();
        }

        [Obsolete]
        public void DoCommand(int commandId, string cameraId, string userName, string password, string argument, long begin, long end)
        {
            Channel.DoCommand(commandId, cameraId, userName, password, argument, begin, end);
        }

        /// <summary>
        /// Carries the credentials as one LoginData in place of the separate name and password of
        /// DoCommand.
        /// </summary>
        public void DoCommandV4(int commandId, string cameraId, LoginData login, string argument, long begin, long end)
        {
            Channel.DoCommandV4(commandId, cameraId, login, argument, begin, end);
        }

        public void Dispose()
        {
            this.SafeClose();
        }
    }

    /// <summary>Status, licence, segments and configuration of the server (service "CCDiagnostics").</summary>
    public class CCDiagnosticsClient : ClientBase<ICCDiagnostics>, ICCDiagnostics, IBaseCachedClient, IDisposable
    {
        public CCDiagnosticsClient(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.Diagnostics))
        {
        }

        public CCStatus GetStatus()
        {
            // This is the monitor CachedClientFactory locks while it opens the client, so no call
            // overlaps the open or another caller's call on the shared channel.
            lock (this) return Channel.GetStatus();
        }

        public CameraStatus GetCameraStatus(string cameraId)
        {
            lock (this) return Channel.GetCameraStatus(cameraId);
        }

        public LicenseInfo GetLicenseInfo()
        {
            lock (this) return Channel.GetLicenseInfo();
        }

        public CCSegment[] GetCameraSegments(string cameraId)
        {
            lock (this) return Channel.GetCameraSegments(cameraId);
        }

        public List<ClientConnectionInfo> GetClientConnections()
        {
            lock (this) return Channel.GetClientConnections();
        }

        public string GetConfiguration()
        {
            lock (this) return Channel.GetConfiguration();
        }

        public List<CCSequence> GetSequences(string cameraId, string nameFilter, long beginFilter, long endFilter)
        {
            lock (this) return Channel.GetSequences(cameraId, nameFilter, beginFilter, endFilter);
        }

        public bool HasRight(string userName, string password, string cameraId, uint right)
        {
            lock (this) return Channel.HasRight(userName, password, cameraId, right);
        }

        public bool HasRightV4(LoginData login, string cameraId, uint right)
        {
            lock (this) return Channel.HasRightV4(login, cameraId, right);
        }

        public void CloseChannel()
        {
            // Releases only this caller's share; the channel stays open while other callers still
            // hold the client, unless it has faulted.
            CachedClientFactory.CloseChannel(this);
        }

        public void Dispose()
        {
            this.SafeClose();
        }
    }

    /// <summary>Diagnose requests (service "CCDiagnoseProvider"), kept by <see cref="CachedClientFactory"/>.</summary>
    public class CCDiagnoseProviderCached : ClientBase<ICCDiagnoseProvider>, ICCDiagnoseProvider, IBaseCachedClient
    {
        public CCDiagnoseProviderCached(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.DiagnoseProvider))
        {
        }

        public List<byte[]> DoRequest(List<DiagnoseRequest> requests)
        {
            lock (this) return Channel.DoRequest(requests);
        }

        public Task<List<byte[]>> DoRequestAsync(List<DiagnoseRequest> requests)
        {
            // Runs the locked, blocking call on a thread pool thread, so concurrent async requests
            // on one client still run one after another.
            return Task.Run(() => DoRequest(requests));
        }

        public void CloseChannel()
        {
            CachedClientFactory.CloseChannel(this);
        }
    }

    /// <summary>Browsing of the server's drives and folders (service "CCServerBrowse").</summary>
    public class ServerBrowseClient : ClientBase<ICCServerBrowse>, ICCServerBrowse, IBaseCachedClient
    {
        public ServerBrowseClient(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.ServerBrowse))
        {
        }

        public List<ServerDriveInfo> GetDrives()
        {
            lock (this) return Channel.GetDrives();
        }

        public List<string> GetDirectories(string path)
        {
            lock (this) return Channel.GetDirectories(path);
        }

        public bool DirExists(string path)
        {
            lock (this) return Channel.DirExists(path);
        }

        public ServerStorageInfo GetStorageInfo(string location)
        {
            lock (this) return Channel.GetStorageInfo(location);
        }

        public VideoStorageInfo GetVideoStorageInfo(string location)
        {
            lock (this) return Channel.GetVideoStorageInfo(location);
        }

        public List<ServerFileInfo> GetFilesInFolder(string path, string filter)
        {
            lock (this) return Channel.GetFilesInFolder(path, filter);
        }

        public void CloseChannel()
        {
            CachedClientFactory.CloseChannel(this);
        }
    }

    /// <summary>Download of a server file (service "CCFileRetrieve").</summary>
    public class FileRetrieveClient : ClientBase<ICCFileRetrieve>, ICCFileRetrieve, IBaseCachedClient
    {
        public FileRetrieveClient(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.FileRetrieve))
        {
        }

        /// <summary>The file's content, read in full before the channel is closed.</summary>
        public Stream RetrieveFile(string path)
        {
            // The reply stream is copied into memory and disposed while the lock is held. The
            // channel is then free for the next caller, and the returned stream does not depend on
            // the client staying open. A null reply is returned as null.
            lock (this) using (Stream stream = Channel.RetrieveFile(path))
            {
                if (stream == null)
                    return null;
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                // Rewinds the copy so the caller reads it from the start.
                copy.Position = 0;
                return copy;
            }
        }

        public void CloseChannel()
        {
            CachedClientFactory.CloseChannel(this);
        }
    }

    /// <summary>Users and rights of the server (service "CCUserManagement").</summary>
    public class CCUserManagementClient : ClientBase<ICCUserManagement>, ICCUserManagement, IDisposable
    {
        public CCUserManagementClient(string server)
            : base(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(server, CCServiceEndpoints.UserManagement))
        {
        }

        /// <summary>A new client to the server, in place of <paramref name="previous"/>, which is closed.</summary>
        public CCUserManagementClient(string server, CCUserManagementClient previous)
            : this(server)
        {
            // The new client is built before the previous one is closed; a null previous just
            // gives a fresh client.
            if (previous != null)
                previous.SafeClose();
        }

        public bool IsUserManagementOn()
        {
            return Channel.IsUserManagementOn();
        }

        public CUserOperationResult Login(string userName, string password)
        {
            return Channel.Login(userName, password);
        }

        public CUserOperationResult LoginV4(LoginData login)
        {
            return Channel.LoginV4(login);
        }

        public void Logout()
        {
            Channel.Logout();
        }

        public string GetListOfUsers()
        {
            return Channel.GetListOfUsers();
        }

        public List<MappedAdGroup> GetMappedAdGroups()
        {
            return Channel.GetMappedAdGroups();
        }

        public CUserOperationResult SetPassword(string userName, string password, Guid sessionId)
        {
            return Channel.SetPassword(userName, password, sessionId);
        }

        public CUserOperationResult ApplyUsers(string usersXml, Guid sessionId)
        {
            return Channel.ApplyUsers(usersXml, sessionId);
        }

        public void Dispose()
        {
            this.SafeClose();
        }
    }

    /// <summary>
    /// Keeps one client per contract and id: the same client comes back while it is usable; a
    /// closed or faulted one is replaced by a new one to the given server. Calls made at once share
    /// the client: it is opened here, and closed when the last of them ends (or when it faults).
    /// Its calls are made one at a time, as Mono's net.tcp channel takes the next answer for a call.
    /// </summary>
    public static class CachedClientFactory
    {
        /// <summary>
        /// Keyed by the contract type passed as T and the caller's id, so two ids get separate
        /// clients to the same contract.
        /// </summary>
        private static readonly Dictionary<Tuple<Type, Guid>, ICommunicationObject> cache = new Dictionary<Tuple<Type, Guid>, ICommunicationObject>();
        /// <summary>
        /// The server each cached client was built for; a request for a different server replaces
        /// the entry.
        /// </summary>
        private static readonly Dictionary<Tuple<Type, Guid>, string> hosts = new Dictionary<Tuple<Type, Guid>, string>();
        /// <summary>
        /// The number of callers holding each client, counted per client object rather than per
        /// key, so a replaced client keeps its own count.
        /// </summary>
        private static readonly Dictionary<ICommunicationObject, int> users = new Dictionary<ICommunicationObject, int>();

        public static T CreateCachedClient<T>(Guid id, string server) where T : class
        {
            var key = Tuple.Create(typeof(T), id);
            ICommunicationObject client;
            lock (cache)
            {
                string host;
                // A client being opened for another caller is shared too; a closing, closed or faulted one is replaced.
                if (!cache.TryGetValue(key, out client) || !hosts.TryGetValue(key, out host) || host != server ||
                    client.State > CommunicationState.Opened)
                {
                    // The replaced client is not closed here; its remaining users still hold it.
                    // When they call CloseChannel it matches no cache key and is closed. An
                    // unsupported T throws here, before any count is recorded.
                    client = CreateClient(typeof(T), server);
                    cache[key] = client;
                    hosts[key] = server;
                }
                int count;
                // TryGetValue leaves count at 0 for a client not yet counted, so the first caller
                // records 1; a third caller sharing it moves 2 to 3.
                users.TryGetValue(client, out count);
                users[client] = count + 1;
            }
            // Mono opens a client on its first call, with no lock. When the server can't be reached the client
            // stays created, and the caller's call fails as it did before.
            try
            {
                // Once one caller has opened the client, later callers find it no longer Created
                // and skip Open.
                lock (client)
                    if (client.State == CommunicationState.Created)
                        client.Open();
            }
            catch (Exception)
            {
            }
            // T must be the contract interface itself, for example ICCDiagnostics, which the
            // client class built for it implements.
            return (T)client;
        }

        /// <summary>Ends one caller's use of a cached client: the last user, or a fault, closes it and the cache lets it go.</summary>
        public static void CloseChannel(ICommunicationObject client)
        {
            lock (cache)
            {
                int count;
                // While other callers still use a working client, only the count drops, for
                // example from 3 to 2. A faulted client is closed at once even with users left,
                // because WCF can no longer carry calls on a faulted channel.
                if (users.TryGetValue(client, out count) && count > 1 && client.State != CommunicationState.Faulted)
                {
                    users[client] = count - 1;
                    return;
                }
                users.Remove(client);
                // Removes every key that still maps to this client; ToList copies the keys first,
                // so the dictionary is not changed while it is enumerated.
                foreach (var key in cache.Keys.Where(key => cache[key] == client).ToList())
                {
                    cache.Remove(key);
                    hosts.Remove(key);
                }
            }
            // The client is closed outside the cache lock, so other threads' lookups do not wait
            // on the network close.
            client.SafeClose();
        }

        public static void ClearCache<T>(Guid id) where T : class
        {
            var key = Tuple.Create(typeof(T), id);
            ICommunicationObject client;
            lock (cache)
            {
                // An id with no cached client of this contract is left as it is.
                if (!cache.TryGetValue(key, out client))
                    return;
                cache.Remove(key);
                hosts.Remove(key);
                // The user count goes too. Callers still holding this client find no count when
                // they later call CloseChannel, so each of them closes it again.
                users.Remove(client);
            }
            // The client is closed even when other callers are still using it.
            client.SafeClose();
        }

        private static ICommunicationObject CreateClient(Type contract, string server)
        {
            // The type must equal the contract interface exactly. Other contracts, such as
            // ICCCommand or ICCUserManagement, reach the NotSupportedException below.
            if (contract == typeof(ICCDiagnostics))
                return new CCDiagnosticsClient(server);
            if (contract == typeof(ICCDiagnoseProvider))
                return new CCDiagnoseProviderCached(server);
            if (contract == typeof(ICCServerBrowse))
                return new ServerBrowseClient(server);
            if (contract == typeof(ICCFileRetrieve))
                return new FileRetrieveClient(server);
            throw new NotSupportedException("No cached client for " + contract.Name);
        }
    }
}
