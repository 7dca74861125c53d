/*
 * Keeps one shared helper that polls diagnostics servers on a timer and pushes status, license,
 * client-connection, camera-statistics and video-segment data to registered monitors and players.
 * Callers register players and monitors, which are grouped per host name (compared
 * case-insensitively) into CCDiagServer entries in a list guarded by serverLock; an entry is
 * removed once its last player and monitor leave. Each tick takes a clone of every idle entry and
 * marks the original busy, then runs one task per clone that queries its host over a cached client
 * channel, and a continuation clears the busy flag so the host is polled again next tick. Change
 * checks look up the original entry by Id and compare against its stored data, so full monitors
 * hear of status and license mostly when they change. Communication failures clear the stored data
 * and tell monitors the connection was lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using qualelia.CaptureCAM;
using System.Timers;

namespace qualelia.View.velveNor
{
    public class CamDiagnosticsHelper : IDisposable
    {
        /// <summary>
        /// Per-host record holding the registered players and monitors plus the last status,
        /// license and client connections seen. The diagnostics task works on a clone of it, and
        /// results that must persist are written back to the original, found by Id.
        /// </summary>
        private class CCDiagServer
        {
            /// <summary>
            /// Cached on the instance it is called on and not carried over by the copy constructor;
            /// 0 means not fetched yet, so a failed or non-positive lookup is tried again on the
            /// next call.
            /// </summary>
            private int _version = 0;

            /// <summary>
            /// Matches a clone back to its original entry and is the key for cached client channels
            /// of this host.
            /// </summary>
            public Guid Id { get; private set; }

            public string HostName { get; set; }

            public List<IVideoSegmentMonitor> Players { get; private set; }

            /// <summary>
            /// Set by GetServers when a clone is taken and cleared by FreeServer after that clone's
            /// task ends; a busy entry is skipped, so a host whose previous run has not finished is
            /// not polled again.
            /// </summary>
            public bool IsBusy { get; set; }

            /// <summary>
            /// Starts at DateTime.MinValue so the first segment fetch is never throttled.
            /// </summary>
            public DateTime LastSegmentsTs { get; set; }

            public List<ICamDiagnosticsMonitor> Monitors { get; private set; }

            public CCStatus Status { get; set; }

            public LicenseInfo License { get; set; }

            public List<ClientConnectionInfo> ClientConnections { get; set; }

            /// <summary>
            /// Once this is false, RemovePlayer and RemoveMonitor drop the entry from the list.
            /// </summary>
            public bool HasReference { get { return ContainsMonitor || ContainsPlayer; } }

            public bool ContainsPlayer { get { return Players != null && Players.Count > 0; } }

            public bool ContainsMonitor { get { return Monitors != null && Monitors.Count > 0; } }

            /// <summary>
            /// Decides whether PerformDiagnosticsMonitor fetches license data for this host at all.
            /// </summary>
            public bool WithLicenseMonitor
            {
                get
                {
                    if (ContainsMonitor)
                        return Monitors.Any(m => m.MonitorLicense);

                    return false;
                }
            }

            public bool WithClientConnectionsMonitor
            {
                get
                {
                    if (ContainsMonitor)
                        return Monitors.Any(m => m.MonitorClientsInfo);

                    return false;
                }
            }

            /// <summary>
            /// Set by ForceUpdate to bypass the segment throttle on the next run.
            /// </summary>
            public bool ForceUpdateSegments { get; set; }

            public CCDiagServer(string serverName)
            {
                Players = new List<IVideoSegmentMonitor>();
                Monitors = new List<ICamDiagnosticsMonitor>();
                this.HostName = serverName; IsBusy = false;
                this.Id = Guid.NewGuid(); this.LastSegmentsTs = DateTime.MinValue;
                this.License = null; this.ClientConnections = null;
                this.ForceUpdateSegments = false;
            }

            /// <summary>
            /// Players and Monitors are copied into new lists so a task can iterate them while the
            /// original is edited under serverLock; the items themselves, Status, License and
            /// ClientConnections are shared references. A null source leaves Id as Guid.Empty,
            /// which Clone turns into null.
            /// </summary>
            private CCDiagServer(CCDiagServer org)
            {
                if (org == null)
                {
                    this.Id = Guid.Empty;
                    return;
                }

                this.Id = org.Id;
                this.HostName = org.HostName;
                this.Players = new List<IVideoSegmentMonitor>(org.Players);
                this.LastSegmentsTs = org.LastSegmentsTs;
                this.Monitors = new List<ICamDiagnosticsMonitor>(org.Monitors);
                this.Status = org.Status;
                this.License = org.License;
                this.ClientConnections = org.ClientConnections;
                this.ForceUpdateSegments = org.ForceUpdateSegments;
                // The flag is consumed here: the clone carries it into this run and the original
                // is reset, so the following run is throttled again unless ForceUpdate is called
                // once more.
                if (this.ForceUpdateSegments)
                    org.ForceUpdateSegments = false;
            }

            public CCDiagServer Clone()
            {
                CCDiagServer clone = new CCDiagServer(this);
                if (clone.Id == Guid.Empty)
                    return null;

                return clone;
            }


            /// <summary>
            /// Null is ignored and a player already in the list, by Contains, is not added twice.
            /// </summary>
            public void AddPlayer(IVideoSegmentMonitor player)
            {
                if (player == null)
                    return;

                if (!Players.Contains(player))
                    Players.Add(player);
            }

            public void RemovePlayer(IVideoSegmentMonitor player)
            {
                if (player == null)
                    return;

                Players.Remove(player);
            }

            public void AddMonitor(ICamDiagnosticsMonitor monitor)
            {
                if (monitor == null)
                    return;

                if (!Monitors.Contains(monitor))
                    Monitors.Add(monitor);
            }

            public void RemoveMonitor(ICamDiagnosticsMonitor monitor)
            {
                if (monitor == null)
                    return;

                Monitors.Remove(monitor);
            }

            /// <summary>
            /// Clearing the stored values makes the next successful result count as a change in
            /// ChallengeStatus and ChallengeLicense, so monitors get full data again after a lost
            /// connection.
            /// </summary>
            public void ResetMonitoring()
            {
                Status = null;
                License = null;
                ClientConnections = null;
            }

            /// <summary>
            /// The first successful call opens a CCCommandClient channel to HostName, asks for the
            /// version and caches it; on an exception the error goes to HandleException and the
            /// method reports false with version 0. The channel is closed in finally whether or not
            /// the call succeeded.
            /// </summary>
            private bool GetServerVersion(out int version)
            {
                if (_version > 0)
                {
                    version = _version;
                    return true;
                }

                CCCommandClient _clientChannel = null;
                try
                {
                    _clientChannel = new CCCommandClient(HostName);
                    version = _clientChannel.GetServerVersion();
                    _version = version;
                    return true;
                }
                catch (Exception ex)
                {
                    ex.HandleException("CCServer GetServerVersion");
                    version = 0;
                    return false;
                }
                finally
                {
                    if (_clientChannel != null)
                        _clientChannel.SafeClose();
                }
            }
            /// <summary>
            /// The return value says whether the version could be read; isCompatible says whether
            /// it is at least major.minor. The top byte is the major and the next byte the minor:
            /// 0x04020000 gives major 4, minor 2, so a check for (4, 0) is compatible, while
            /// 0x03FF0000 gives major 3 and is incompatible whatever its minor.
            /// </summary>
            public bool ServerIsOfMinimalVersion(int major, int minor, out bool isCompatible)
            {
                int version = 0;
                if (!GetServerVersion(out version))
                {
                    isCompatible = false;
                    return false;
                }

                var serverMajor = (int)(((uint)version & 0xff000000) >> 24);
                if (serverMajor < major)
                {
                    isCompatible = false;
                    return true;
                }
                if (serverMajor > major)
                {
                    isCompatible = true;
                    return true;
                }


                var serverMinor = (int)(((uint)version & 0x00ff0000) >> 16);
                isCompatible = serverMinor >= minor;
                return true;
            }
        }

        #region static members

        /// <summary>
        /// Guards creation of the shared instance in GetOrCreate and the setting of bIsDisposing in
        /// Dispose.
        /// </summary>
        private static object instanceLock = new object();
        private static CamDiagnosticsHelper _helper = null;

        #endregion

        #region private members

        /// <summary>
        /// Flipped from 0 to 1 with Interlocked in DiagnosticsThreadRun, so a timer tick and a
        /// ForceDiagnosticsRun call cannot both schedule tasks at once.
        /// </summary>
        private int bTimerRunning = 0;
        /// <summary>
        /// Once set, GetOrCreate stops returning this instance and the broadcast and segment loops
        /// stop early.
        /// </summary>
        private bool bIsDisposing = false;
        private List<CCDiagServer> servers = new List<CCDiagServer>();
        private object serverLock = new object();

        private const int TimerThreadInterval = 1000;
        /// <summary>
        /// When a call finds a run already in progress it sets interval to this value, and the
        /// running call's finally applies it to the timer, so the next tick comes after 100 ms
        /// instead of 1000 ms.
        /// </summary>
        private const int TimerThreadImmediateInterval = 100;
        private System.Timers.Timer tmrDiagnostics;
        private int interval;
        /// <summary>
        /// Minimum gap in milliseconds between segment fetches for one host unless
        /// ForceUpdateSegments is set.
        /// </summary>
        private int segmentRefreshInterval = CamControl.SegmentRefreshMs;

        #endregion

        #region public members

        /// <summary>
        /// The timer starts at construction, so the first poll happens about one second later.
        /// </summary>
        public CamDiagnosticsHelper()
        {
            this.StartDiagnosticsTimer();
        }

        // static factory
        // may return null of it is about to be disposed
        public static CamDiagnosticsHelper GetOrCreate()
        {
            // Creation happens under instanceLock so concurrent callers share one instance; after
            // Dispose clears _helper, the next call builds a new helper.
            lock (instanceLock)
            {
                if (_helper != null)
                {
                    if (!_helper.bIsDisposing)
                        return _helper;
                    return null;
                }

                return _helper = new CamDiagnosticsHelper();
            }
        }

        /// <summary>
        /// Finds the entry for player.Server, creating one if none exists, then adds the player;
        /// "CAM01" and "cam01" share one entry. Exceptions inside are handed to HandleException
        /// instead of leaving the method.
        /// </summary>
        public void AddPlayer(IVideoSegmentMonitor player)
        {
            if (player == null)
                return;

            lock (serverLock)
            {
                try
                {
                    // find server
                    string serverName = player.Server;
                    CCDiagServer server = servers.Find(p => string.Compare(p.HostName, serverName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (server == null)
                    {
                        server = new CCDiagServer(serverName);
                        servers.Add(server);
                    }

                    server.AddPlayer(player);
                }
                catch (Exception e)
                {
                    e.HandleException("CamDiagnosticsHelper AddPlayer");
                }
            }
        }

        /// <summary>
        /// When the player was the last reference, the entry is dropped through CleanupServer,
        /// which needs serverLock to be held as it is here.
        /// </summary>
        public void RemovePlayer(IVideoSegmentMonitor player)
        {
            if (player == null)
                return;

            lock (serverLock)
            {
                try
                {
                    // find server
                    string serverName = player.Server;
                    CCDiagServer server = servers.Find(p => string.Compare(p.HostName, serverName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (server != null)
                    {
                        server.RemovePlayer(player);
                        if (!server.HasReference)
                            CleanupServer(server);
                    }
                }
                catch (Exception e)
                {
                    e.HandleException("CamDiagnosticsHelper RemovePlayer");
                }
            }
        }

        /// <summary>
        /// Works like AddPlayer, except the host comes from the caller instead of the monitor.
        /// </summary>
        public void AddMonitor(ICamDiagnosticsMonitor monitor, string serverName)
        {
            if (monitor == null)
                return;

            lock (serverLock)
            {
                try
                {
                    // find server
                    CCDiagServer server = servers.Find(p => string.Compare(p.HostName, serverName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (server == null)
                    {
                        server = new CCDiagServer(serverName);
                        servers.Add(server);
                    }

                    server.AddMonitor(monitor);
                }
                catch (Exception e)
                {
                    e.HandleException("CamDiagnosticsHelper AddMonitor");
                }
            }
        }

        /// <summary>
        /// Like RemovePlayer: the entry is dropped once neither players nor monitors remain.
        /// </summary>
        public void RemoveMonitor(ICamDiagnosticsMonitor monitor, string serverName)
        {
            if (monitor == null)
                return;

            lock (serverLock)
            {
                try
                {
                    // find server
                    CCDiagServer server = servers.Find(p => string.Compare(p.HostName, serverName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (server != null)
                    {
                        server.RemoveMonitor(monitor);
                        if (!server.HasReference)
                            CleanupServer(server);
                    }
                }
                catch (Exception e)
                {
                    e.HandleException("CamDiagnosticsHelper RemoveMonitor");
                }
            }
        }

        /// <summary>
        /// Each idle entry is marked busy and returned as a clone; it stays busy until FreeServer
        /// receives the clone's Id. Busy entries are left out, so a slow host does not get a second
        /// task.
        /// </summary>
        private List<CCDiagServer> GetServers()
        {
            lock (serverLock)
            {
                if (servers == null)
                    return null;

                List<CCDiagServer> clones = new List<CCDiagServer>();
                foreach (CCDiagServer srv in servers)
                {
                    if (srv != null && !srv.IsBusy)
                    {
                        srv.IsBusy = true;
                        CCDiagServer clone = srv.Clone();
                        if (clone != null)
                            clones.Add(clone);
                    }
                }
                return clones;
            }
        }

        /// <summary>
        /// If the entry was removed while its task ran, nothing happens.
        /// </summary>
        private void FreeServer(Guid id)
        {
            if (id == Guid.Empty)
                return;
            lock (serverLock)
            {
                var server = servers.Find(srv => srv.Id == id);
                if (server != null)
                    server.IsBusy = false;
            }
        }

        /// <summary>
        /// The task works on a clone that is discarded afterwards, so the time of the fetch must be
        /// written to the original entry here.
        /// </summary>
        private void UpdateLastSegmentsTs(Guid id, DateTime ts)
        {
            if (id == Guid.Empty)
                return;
            lock (serverLock)
            {
                var server = servers.Find(srv => srv.Id == id);
                if (server != null)
                    server.LastSegmentsTs = ts;
            }
        }

        // return true when: there is no projector status yet || is different
        // will return false if original status is null and status is null
        private bool ChallengeStatus(Guid id, CCStatus status)
        {
            // A null status, meaning the fetch failed, clears the stored status and always counts
            // as a change, so full monitors are told each tick while no status arrives. Otherwise
            // the new status is compared with the original entry's stored one using the server
            // compatibility flag and stored when it differs.
            if (id == Guid.Empty)
                return false;
            if (status == null)
            {
                lock (serverLock)
                {
                    var lostSrv = servers.Find(_srv => _srv.Id == id);
                    if (lostSrv != null)
                        lostSrv.Status = null;
                }
                return true; // communication has changed.
            }

            // else warrant that server is of a recent version
            // else return false.
            CCDiagServer srv = null;
            // Only the lookup holds the lock; the version check below may open a network channel.
            lock (serverLock)
            {
                srv = servers.Find(_srv => _srv.Id == id);
                if (srv == null)
                    return false;
            }

            bool serverCompatible = false;
            // If the version cannot be read, the status is neither stored nor reported as changed.
            if (!srv.ServerIsOfMinimalVersion(4, 0, out serverCompatible))
                return false;

            if (srv != null)
            {
                if (srv.Status == null || !srv.Status.IsEqualWith(status, serverCompatible)) // validate
                {
                    srv.Status = status;
                    return true; // the value has been changed.
                }
            }

            return false;
        }

        // return true when: there is no license info yet || is different
        // will return false if original license info is null and status is null
        private bool ChallengeLicense(Guid id, LicenseInfo licInf)
        {
            // Unlike status, a null license never counts as a change, so the stored license stays
            // in place when none is returned.
            if (id == Guid.Empty || licInf == null)
                return false;

            // else warrant that server is of a recent version
            // else return false. If the server is not of recent version, we know it does not have the license info.
            CCDiagServer srv = null;
            lock (serverLock)
            {
                srv = servers.Find(_srv => _srv.Id == id);
                if (srv == null)
                    return false;
            }

            bool serverCompatible = false;
            if (!srv.ServerIsOfMinimalVersion(4, 0, out serverCompatible))
                return false;

            if (srv != null)
            {
                if (srv.License == null || !srv.License.IsEqualWith(licInf, serverCompatible))
                {
                    srv.License = licInf;
                    return true; // the value has been changed.
                }
            }

            return false;
        }

        // return true when: there is no client connections info yet || is different
        // will return false if original client connections is null and connections is null
        private bool ChallengeClientConnections(Guid id, List<ClientConnectionInfo> connections)
        {
            // Any non-null list counts as a change while the entry exists, so full monitors
            // receive client connections on every run.
            if (id == Guid.Empty || connections == null)
                return false;

            lock (serverLock)
            {
                var srv = servers.Find(_srv => _srv.Id == id);
                if (srv != null)
                {
                    srv.ClientConnections = connections; // no need for comparing since is a volatile value.
                    return true;
                }
                return false;
            }
        }

        public void ForceUpdate(List<string> serverNames)
        {
            // Ignored while disposing or when the list is null or empty; names without a
            // registered entry are skipped.
            if (bIsDisposing || serverNames == null || serverNames.Count <= 0)
                return;

            lock (serverLock)
            {
                foreach (string name in serverNames)
                {
                    ForceUpdateVideoSegments(name);
                }
            }
        }

        public void ForceUpdate(string serverName)
        {
            // Ignored while disposing or for a null or empty name.
            if (bIsDisposing || String.IsNullOrEmpty(serverName))
                return;

            lock (serverLock)
                ForceUpdateVideoSegments(serverName);
        }

        // Please, make sure the lock is acquired first.
        private void ForceUpdateVideoSegments(string serverName)
        {
            // find the server having this name as name
            // if no, do nothing.
            //
            CCDiagServer srv = servers.Find(p => String.Compare(p.HostName, serverName, StringComparison.OrdinalIgnoreCase) == 0);
            // The flag is set on the original entry; the next GetServers clone carries it into a
            // run.
            if (srv != null)
                srv.ForceUpdateSegments = true;
        }

        /// <summary>
        /// Called from diagnostics tasks when a host cannot be reached. Stored data on the original
        /// entry is cleared, then every monitor is sent ConnectionLost on the thread pool. The
        /// monitor list is copied under serverLock so registrations changing during the loop do not
        /// disturb it, and queueing stops once disposing begins.
        /// </summary>
        private void OnCommunicationError(Guid id)
        {
            if (id == Guid.Empty)
                return;

            CCDiagServer srv = null;
            lock (serverLock)
            {
                srv = servers.Find(_srv => _srv.Id == id);
            }

            if (srv != null)
            {
                srv.ResetMonitoring();

                List<ICamDiagnosticsMonitor> monitors;
                lock (serverLock)
                    monitors = srv.Monitors != null ? new List<ICamDiagnosticsMonitor>(srv.Monitors) : null;
                string serverName = srv.HostName;
                if (monitors != null)
                {
                    foreach (var m in monitors)
                    {
                        if (bIsDisposing) break;

                        if (m != null)
                        {
                            // The monitor is passed as the work item's state rather than captured
                            // in the lambda.
                            ThreadPool.QueueUserWorkItem(state => // asynchronousness is to provide quick response is UI.
                                ((ICamDiagnosticsMonitor)state).ConnectionLost(serverName), // Monitor is responsible for the cross-thread operation.
                                m);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callers must hold serverLock, since the entry is removed from the shared list. Cached
        /// ICCDiagnostics channels keyed by the entry's Id are cleared on the thread pool.
        /// </summary>
        private void CleanupServer(CCDiagServer server)
        {
            if (server == null)
                return;

            // ChannelFactories clearing is slooow, use thread pool.
            ThreadPool.QueueUserWorkItem(state => CachedClientFactory.ClearCache<ICCDiagnostics>((Guid)state), server.Id);
            servers.Remove(server);
        }

        /// <summary>
        /// True when no entry exists or none holds a player or monitor.
        /// </summary>
        private bool CanDispose()
        {
            lock (serverLock)
            {
                return servers.Count == 0 || !servers.Any(srv => srv.HasReference);
            }
        }

        /// <summary>
        /// Does nothing while any player or monitor is still registered, so users must remove
        /// theirs first. bIsDisposing is set only once under instanceLock, then the timer is
        /// stopped and the shared reference is cleared so GetOrCreate builds a new helper next
        /// time.
        /// </summary>
        public void Dispose()
        {
            if (!CanDispose())
                return;

            lock (instanceLock)
            {
                if (this.bIsDisposing)
                    return;
                this.bIsDisposing = true;

            }
            // while it is being disposed, make sure don't let other get it.

            this.StopDiagnosticsTimer();
            // while it is being disposed, make sure don't let other get it.
            _helper = null;
        }


        #endregion

        #region timer related

        /// <summary>
        /// AutoReset is false, so each Start gives a single Elapsed; DiagnosticsThreadRun restarts
        /// the timer in its finally, so ticks do not overlap and each gap is counted from the end
        /// of the previous scheduling. An existing timer is stopped and replaced first.
        /// </summary>
        private void StartDiagnosticsTimer()
        {
            if (tmrDiagnostics != null)
                this.StopDiagnosticsTimer();

            tmrDiagnostics = new System.Timers.Timer();
            tmrDiagnostics.AutoReset = false;
            tmrDiagnostics.Interval = TimerThreadInterval;
            tmrDiagnostics.Elapsed += this.DiagnosticsThreadRun;
            tmrDiagnostics.Start();
        }

        /// <summary>
        /// Unhooks the handler before disposing, so a stopped timer no longer reaches
        /// DiagnosticsThreadRun.
        /// </summary>
        private void StopDiagnosticsTimer()
        {
            if (tmrDiagnostics == null)
                return;

            tmrDiagnostics.Stop();
            tmrDiagnostics.Elapsed -= this.DiagnosticsThreadRun;
            tmrDiagnostics.Dispose();
            tmrDiagnostics = null;
        }

        public bool FreezeDiagnosticsThread
        {
            private get;
            set;
        }

        /// <summary>
        /// Runs from the timer or from ForceDiagnosticsRun. It only schedules work: one task per
        /// idle host with a continuation that frees the entry, without waiting for those tasks.
        /// </summary>
        private void DiagnosticsThreadRun(object sender, ElapsedEventArgs e)
        {
            if (bIsDisposing)
                return;

            // Only a caller that changes the flag from 0 to 1 proceeds; any other concurrent call
            // falls to the else branch, which shortens the next interval.
            if (Interlocked.CompareExchange(ref this.bTimerRunning, 1, 0) == 0)
            {
                // Reset to the normal interval at each run; a concurrent call may lower it to 100
                // ms before the finally applies it.
                this.interval = TimerThreadInterval;

                try
                {
                    List<CCDiagServer> syncedServers = GetServers();
                    if (syncedServers == null || syncedServers.Count == 0)
                        return;


                    for (int i = 0; i < syncedServers.Count; i++)
                    {
                        var server = syncedServers[i];
                        // Tasks for different hosts run in parallel, and the continuation frees
                        // each entry by the Id its task returns.
                        Task.Factory.StartNew(PerformDiagnosticsPerServer, server).ContinueWith(OnDiagnosticsPerServerFinished);
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleException("CamDiagnosticsHelper DiagnosticsThreadRun");
                }
                finally
                {
                    // While disposing, the flag stays at 1 and the timer is not restarted.
                    if (!bIsDisposing)
                    {
                        this.bTimerRunning = 0;
                        if (this.tmrDiagnostics != null)
                        {
                            if (this.tmrDiagnostics.Interval != this.interval)
                                this.tmrDiagnostics.Interval = interval;
                            this.tmrDiagnostics.Start();
                        }
                    }
                }
            }
            else
            {
                // cannot author new threads immediately
                this.interval = TimerThreadImmediateInterval;
            }
        }

        /// <summary>
        /// Runs on a task with a clone. A null cached ICCDiagnostics channel is treated like a lost
        /// connection. Monitors are served first, then video segments when CCPlayer.PlayerInstalled
        /// is true. Communication and timeout exceptions clear stored data through
        /// OnCommunicationError; other exceptions go to HandleException. Every path returns the
        /// clone's Id, or Guid.Empty for a state that is not a CCDiagServer, so the continuation
        /// can free the entry, and the channel is closed in finally.
        /// </summary>
        private Guid PerformDiagnosticsPerServer(object state)
        {
            CCDiagServer srv = state as CCDiagServer;
            if (srv == null)
                return Guid.Empty;

            ICCDiagnostics diagClientChannel = CachedClientFactory.CreateCachedClient<ICCDiagnostics>(srv.Id, srv.HostName) as ICCDiagnostics;
            if (diagClientChannel == null)
            {
                OnCommunicationError(srv.Id);
                return srv.Id;
            }

            try
            {
                if (diagClientChannel == null)
                    return srv.Id;

                PerformDiagnosticsMonitor(diagClientChannel, srv);

                if (CCPlayer.PlayerInstalled && !bIsDisposing)
                    GetVideoSegmentsPerServer(diagClientChannel, srv);

                return srv.Id;
            }
            catch (CommunicationException)
            {
                OnCommunicationError(srv.Id);
                return srv.Id;
            }
            catch (System.TimeoutException)
            {
                OnCommunicationError(srv.Id);
                return srv.Id;
            }
            catch (Exception ex)
            {
                ex.HandleException("CamDiagnosticsHelper PerformDiagnosticsPerServer");
                return srv.Id;
            }
            finally
            {
                if (diagClientChannel != null)
                    ((IBaseCachedClient)diagClientChannel).CloseChannel();
            }
        }

        private void OnDiagnosticsPerServerFinished(Task<Guid> task)
        {
            // A Guid.Empty result is ignored by FreeServer.
            Guid serverId = task.Result;
            FreeServer(serverId);
        }

        /// <summary>
        /// After the timer was stopped, this restarts it and the poll waits for the first tick;
        /// otherwise a run happens on the caller's thread, or, if one is already in progress, only
        /// the next interval is shortened.
        /// </summary>
        public void ForceDiagnosticsRun()
        {
            if (this.tmrDiagnostics == null)
            {
                this.StartDiagnosticsTimer();
                return;
            }

            this.DiagnosticsThreadRun(null, null);
        }

        /// <summary>
        /// Fetches segments for each registered player's camera and passes non-null results to that
        /// player. Without a forced update it is throttled: with a 5000 ms interval and a last
        /// fetch 3.2 s ago, 3200 &lt; 5000 and the method returns.
        /// </summary>
        private void GetVideoSegmentsPerServer(ICCDiagnostics diagClientChannel, CCDiagServer server)
        {
            if (server == null || server.Players == null)
                return;

            //throttling
            if (!server.ForceUpdateSegments)
            {
                if ((DateTime.Now - server.LastSegmentsTs).TotalSeconds * 1000 < segmentRefreshInterval)
                    return;
            }

            // Iterates the clone's copy of the players, so registrations changing meanwhile do not
            // affect this loop.
            foreach (IVideoSegmentMonitor vPlayer in server.Players)//playerList
            {
                if (bIsDisposing)
                    break;

                if (vPlayer != null)
                {
                    var segments = diagClientChannel.GetCameraSegments(vPlayer.CameraId);
                    if (segments != null)
                        vPlayer.UpdateVideoSegments(segments);
                }
            }
            // Written even when there are no players, so the throttle applies from now on.
            UpdateLastSegmentsTs(server.Id, DateTime.Now);
        }
        
        /// <summary>
        /// Monitors with ForceUpdate set receive the current data on every run. The others are full
        /// monitors, which get status and license when they change and client connections whenever
        /// they are read; full monitors that watch camera status also join partialMonitors.
        /// Statistics monitors are collected separately whatever their force flag. License, client
        /// and statistics data are only queried when a status was received.
        /// </summary>
        private void PerformDiagnosticsMonitor(ICCDiagnostics diagClientChannel, CCDiagServer server)
        {
            if (server == null || !server.ContainsMonitor)
                return;

            List<ICamDiagnosticsMonitor> fullMonitors = new List<ICamDiagnosticsMonitor>();// this type of monitor is to monitor the whole server
            List<ICamDiagnosticsMonitor> forceUpdates = new List<ICamDiagnosticsMonitor>();
            List<ICamDiagnosticsMonitor> partialMonitors = new List<ICamDiagnosticsMonitor>();// monitor for a particular camera
            List<ICamDiagnosticsMonitor> camStatisticsMonitors = new List<ICamDiagnosticsMonitor>();

            foreach (ICamDiagnosticsMonitor monitor in server.Monitors)
            {
                if (monitor != null)
                {
                    if (monitor.ForceUpdate)
                        forceUpdates.Add(monitor);
                    else
                    {
                        fullMonitors.Add(monitor);// server monitor
                        if (monitor.MonitorCameraStatus || monitor.MonitorCameraStatusOnly)//monitor for projector status only
                            partialMonitors.Add(monitor);
                    }

                    if (monitor.MonitorCameraStatistics)
                        camStatisticsMonitors.Add(monitor);
                }
            }

            CCStatus status = null;
            bool hasStatus = false;
            try 
	        {	        
                // A failed or null status leaves status null, which ChallengeStatus treats as a
                // change, so full monitors receive null.
                status = diagClientChannel.GetStatus();
                hasStatus = status != null;
	        }
	        catch (Exception )
	        {
                // No camera only partial response will be granted.
	        }

            if (fullMonitors.Count > 0)
            {
                // When the status did not change, only camera-status monitors are updated, with
                // detailsOnly set to true.
                if (this.ChallengeStatus(server.Id, status))
                {
                    this.BroadcastStatusMonitor(fullMonitors, status, server.HostName, false);
                }
                else if (partialMonitors.Count > 0)
                {
                    BroadcastStatusMonitor(partialMonitors, status, server.HostName, true);
                }
            }

            if (forceUpdates.Count > 0)
            {
                this.BroadcastStatusMonitor(forceUpdates, status, server.HostName, false);
            }

            // Without a status, license, client connections and statistics are skipped for this
            // run.
            if (!hasStatus)
                return;

            if (server.WithLicenseMonitor)
            {
                // Exceptions here are not caught in this method; PerformDiagnosticsPerServer sorts
                // them into communication errors or logged errors.
                LicenseInfo licenseInfo = diagClientChannel.GetLicenseInfo();
                if (licenseInfo != null)
                {
                    if (this.ChallengeLicense(server.Id, licenseInfo))
                    {
                        this.BroadcastLicenseMonitor(fullMonitors, licenseInfo, server.HostName);
                    }
                }
                // forceUpdates was built before any broadcast, so the ForceUpdate flag cleared
                // during the status broadcast does not drop these monitors here; they receive the
                // license even when it is null.
                if (forceUpdates.Count > 0)
                {
                    this.BroadcastLicenseMonitor(forceUpdates, licenseInfo, server.HostName);
                }
            }
            if (server.WithClientConnectionsMonitor)
            {
                List<ClientConnectionInfo> clientConnections = diagClientChannel.GetClientConnections();
                if (clientConnections != null)
                {
                    if (this.ChallengeClientConnections(server.Id, clientConnections))
                    {
                        this.BroadcastClientsInfoMonitor(fullMonitors, clientConnections, server.HostName);
                    }
                }
                if (forceUpdates.Count > 0)
                {
                    this.BroadcastClientsInfoMonitor(forceUpdates, clientConnections, server.HostName);
                }
            }
            
            PerformCameraStatisticsMonitor(camStatisticsMonitors, server);
        }

        /// <summary>
        /// Monitors with MonitorCameraStatusOnly get only the camera whose Id matches
        /// CameraIdToMonitor ordinally ("2" does not match "02"), or null when status is null or
        /// the camera is absent; they are skipped when the id is empty or a non-null status has no
        /// Cameras, and their ForceUpdate flag is left as is. Other monitors get the whole status
        /// and have ForceUpdate cleared. One monitor's exception is logged and the loop continues.
        /// </summary>
        private void BroadcastStatusMonitor(List<ICamDiagnosticsMonitor> monitors, CCStatus status, string servername, bool detailsOnly)
        {
            if (monitors == null)
                return;

            foreach (ICamDiagnosticsMonitor monitor in monitors)
            {
                if (this.bIsDisposing)
                    return;

                if (monitor != null)
                {
                    try
                    {
                        if (monitor.MonitorCameraStatusOnly)
                        {
                            var camId = monitor.CameraIdToMonitor;
                            if (!string.IsNullOrEmpty(camId) && (status == null || status.Cameras != null))
                            {
                                CameraStatus camStat = null;
                                if (status != null)
                                {
                                    for (int i = 0; i < status.Cameras.Length; ++i)
                                    {
                                        var cam = status.Cameras[i];
                                        if (cam != null && string.Compare(cam.Id, camId, StringComparison.Ordinal) == 0)
                                        {
                                            camStat = cam;
                                            break;
                                        }
                                    }
                                }
                                
                                monitor.UpdateCameraStatus(servername, camStat, detailsOnly);
                            }
                        }
                        else
                        {
                            monitor.UpdateStatus(servername, status);
                            monitor.ForceUpdate = false;
                        }
                    }
                    catch (Exception e)
                    {
                        e.HandleException("CamDiagnosticsHelper BroadcastStatusMonitor");
                    }
                }
            }
        }

        /// <summary>
        /// licenseInfo may be null when sent to force-update monitors; a successful call clears the
        /// monitor's ForceUpdate flag.
        /// </summary>
        private void BroadcastLicenseMonitor(List<ICamDiagnosticsMonitor> monitors, LicenseInfo licenseInfo, string servername)
        {
            if (monitors == null)
                return;

            foreach (ICamDiagnosticsMonitor monitor in monitors)
            {
                if (this.bIsDisposing)
                    return;

                try
                {
                    if(monitor != null)
                    {
                        monitor.SetLicenseInfo(servername, licenseInfo);
                        monitor.ForceUpdate = false;
                    }
                }
                catch (Exception e)
                {
                    e.HandleException("CamDiagnosticsHelper BroadcastLicenseMonitor");
                }
            }
        }

        /// <summary>
        /// clientsInfo may be null when sent to force-update monitors; a successful call clears the
        /// monitor's ForceUpdate flag.
        /// </summary>
        private void BroadcastClientsInfoMonitor(List<ICamDiagnosticsMonitor> monitors, List<ClientConnectionInfo> clientsInfo, string servername)
        {
            if (monitors == null)
                return;

            foreach (ICamDiagnosticsMonitor monitor in monitors)
            {
                if (this.bIsDisposing)
                    return;

                try
                {
                    if (monitor != null)
                    {
                        monitor.SetClientsInfo(servername, clientsInfo);
                        monitor.ForceUpdate = false;
                    }
                }
                catch (Exception e)
                {
                    e.HandleException("CamDiagnosticsHelper BroadcastLicenseMonitor");
                }
            }
        }

        /// <summary>
        /// With statistics monitors present, each monitor's requests go through a cached
        /// ICCDiagnoseProvider channel keyed by the host's Id and the results are returned to that
        /// monitor; a null or empty request list is skipped and per-monitor errors are logged.
        /// Without such monitors, the cached provider channels for this host are cleared.
        /// </summary>
        private void PerformCameraStatisticsMonitor(List<ICamDiagnosticsMonitor> monitors, CCDiagServer server)
        {
            if (monitors != null && monitors.Count > 0)
            {
                ICCDiagnoseProvider _ccDiagProviderClientChannel = CachedClientFactory.CreateCachedClient<ICCDiagnoseProvider>(server.Id, server.HostName) as ICCDiagnoseProvider;
                if (_ccDiagProviderClientChannel == null)
                    return; // exit.

                foreach (ICamDiagnosticsMonitor monitor in monitors)
                {
                    try
                    {
                        var requests = monitor.GetCameraStatisticsRequests();
                        if (requests != null && requests.Count > 0)
                        {
                            var results = _ccDiagProviderClientChannel.DoRequest(requests);
                            monitor.UpdateCameraStatistics(results);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.HandleException("CamDiagnosticsHelper PerformDiagnosticsProviderMonitor");
                    }
                }
                ((IBaseCachedClient)_ccDiagProviderClientChannel).CloseChannel();
            }
            else
            {
                CachedClientFactory.ClearCache<ICCDiagnoseProvider>(server.Id);
            }
        }

        #endregion
    }

    
}
