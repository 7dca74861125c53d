/*
 * Finds recording servers by a WS-Discovery search over UDP multicast for services of
 * ICCDiagnostics. SearchServers runs one blocking search: each endpoint reported turns into a
 * CCDiscoverdServer through FromEndpoint, which looks up its addresses, and duplicates by host
 * name and port are dropped. SearchCaptureCamServersAsync runs that search on the thread pool and
 * passes only servers not seen in earlier searches to the subscribed handlers. The list of known
 * servers and the list of handlers are shared under one lock, and Subscribe hands out a copy of
 * the servers found so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Threading;
using qualelia.CaptureCAM.Interfaces;

namespace qualelia.CaptureCAM.Interfaces
{
    /// <summary>Told of recording servers that appear on or leave the network.</summary>
    public interface IDiscoveryHandler
    {
        void OnServerDiscovered(CCDiscoverdServer server);
        void OnServerRemoved(CCDiscoverdServer server);
    }
}

namespace qualelia.CaptureCAM
{
    /// <summary>Clients of WS-Discovery (UDP multicast probes, answers of the services).</summary>
    public static class DiscoveryClientEx
    {
        public static DiscoveryClient Create()
        {
            return new DiscoveryClient(new UdpDiscoveryEndpoint());
        }
    }

    /// <summary>A recording server found on the network.</summary>
    public class CCDiscoverdServer
    {
        public string HostName { get; set; }
        public string IpAddressV4 { get; set; }
        public string IpAddressV6 { get; set; }
        public int PortNr { get; set; }
        public string Version { get; set; }

        /// <summary>The server behind a found endpoint; its addresses from DNS.</summary>
        public static CCDiscoverdServer FromEndpoint(EndpointDiscoveryMetadata metadata)
        {
            Uri uri = metadata.Address.Uri;
            var server = new CCDiscoverdServer { HostName = uri.Host, PortNr = uri.Port, Version = string.Empty };
            // Version is taken from the metadata extension whose local name is "Version", and
            // stays empty when there is none.
            var version = metadata.Extensions.FirstOrDefault(e => e.Name.LocalName == "Version");
            if (version != null)
                server.Version = version.Value;
            IPAddress[] addresses;
            try
            {
                IPAddress ip;
                // A host given as a literal IP address is used as it is, without DNS; a failed
                // lookup leaves both address strings empty instead of failing the whole search.
                addresses = IPAddress.TryParse(uri.Host, out ip) ? new[] { ip } : Dns.GetHostAddresses(uri.Host);
            }
            catch (SocketException)
            {
                addresses = new IPAddress[0];
            }
            IPAddress v4 = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            IPAddress v6 = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6);
            server.IpAddressV4 = v4 != null ? v4.ToString() : string.Empty;
            server.IpAddressV6 = v6 != null ? v6.ToString() : string.Empty;
            return server;
        }
    }

    /// <summary>
    /// Finds the recording servers on the network (WS-Discovery of their diagnostics service):
    /// a search on request, and a search in the background whose finds go to the subscribers.
    /// </summary>
    public class CCDiscoveryWorker
    {
        public static readonly TimeSpan SearchDuration = TimeSpan.FromSeconds(5);

        private readonly string cancelledMessage;
        private readonly object sync = new object();
        private readonly List<CCDiscoverdServer> knownServers = new List<CCDiscoverdServer>();
        private readonly List<IDiscoveryHandler> handlers = new List<IDiscoveryHandler>();

        public CCDiscoveryWorker(string cancelledMessage)
        {
            this.cancelledMessage = cancelledMessage;
        }

        /// <summary>Searches the servers; <paramref name="state"/> is the CancellationToken that ends the search.</summary>
        public List<CCDiscoverdServer> SearchServers(object state)
        {
            // Any other state, null included, searches without a way to cancel.
            CancellationToken token = state is CancellationToken ? (CancellationToken)state : CancellationToken.None;
            var found = new List<CCDiscoverdServer>();
            DiscoveryClient client = DiscoveryClientEx.Create();
            try
            {
                // Cancelling the token cancels the running find; the registration ends with this
                // block, so a later cancel no longer reaches the client.
                using (token.Register(() => client.CancelAsync(client)))
                {
                    var done = new ManualResetEvent(false);
                    Exception error = null;
                    bool cancelled = false;
                    client.FindProgressChanged += (s, e) =>
                    {
                        // Progress events can arrive on other threads, so the list is locked; a
                        // second answer from the same host and port is dropped.
                        lock (found)
                            Add(found, CCDiscoverdServer.FromEndpoint(e.EndpointDiscoveryMetadata));
                    };
                    client.FindCompleted += (s, e) =>
                    {
                        error = e.Error;
                        cancelled = e.Cancelled;
                        done.Set();
                    };
                    client.FindAsync(new FindCriteria(typeof(ICCDiagnostics)) { Duration = SearchDuration }, client);
                    // Waits at most SearchDuration plus 5 s, 10 s in all; if FindCompleted has not
                    // come by then, the servers found so far are returned without an error.
                    done.WaitOne(SearchDuration + TimeSpan.FromSeconds(5));
                    // Cancellation is checked before the error, so a cancelled search always ends
                    // in OperationCanceledException with the message given to the constructor.
                    if (cancelled || token.IsCancellationRequested)
                        throw new OperationCanceledException(cancelledMessage, token);
                    if (error != null)
                        throw error;
                }
            }
            finally
            {
                ((ICommunicationObject)client).SafeClose();
            }
            lock (found)
                return found;
        }

        /// <summary>Searches in the background; each server found goes to the subscribers.</summary>
        public void SearchCaptureCamServersAsync()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    foreach (CCDiscoverdServer server in SearchServers(CancellationToken.None))
                    {
                        List<IDiscoveryHandler> toNotify;
                        lock (sync)
                        {
                            // Checking and recording under the same lock means a server found
                            // again by a later search is announced only once.
                            if (!Add(knownServers, server))
                                continue;
                            // Handlers are copied under the lock and called outside it, so a
                            // handler may subscribe or unsubscribe while being notified.
                            toNotify = handlers.ToList();
                        }
                        foreach (IDiscoveryHandler handler in toNotify)
                            handler.OnServerDiscovered(server);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, a failed search included, is only logged; subscribers are not
                    // told.
                    qualelia.Logging.qualeliaLogger.DebugFormat("CCDiscoveryWorker background search: {0}", ex.Message);
                }
            });
        }

        /// <summary>Adds a subscriber; <paramref name="servers"/> gets the servers found so far.</summary>
        public void Subscribe(IDiscoveryHandler handler, ref List<CCDiscoverdServer> servers)
        {
            lock (sync)
            {
                // A null or already subscribed handler is not added, but servers is still filled.
                if (handler != null && !handlers.Contains(handler))
                    handlers.Add(handler);
                servers = knownServers.ToList();
            }
        }

        public void Unsubscribe(IDiscoveryHandler handler)
        {
            lock (sync)
                handlers.Remove(handler);
        }

        private static bool Add(List<CCDiscoverdServer> list, CCDiscoverdServer server)
        {
            // A server is identified by host name ignoring case plus port: "CamSrv" and "camsrv"
            // on port 8080 are one server, and the entry added first stays.
            if (list.Any(s => string.Compare(s.HostName, server.HostName, StringComparison.OrdinalIgnoreCase) == 0 && s.PortNr == server.PortNr))
                return false;
            list.Add(server);
            return true;
        }
    }
}
