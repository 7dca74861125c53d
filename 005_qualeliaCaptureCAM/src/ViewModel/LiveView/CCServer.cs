/*
 * Models one capture server in the live view. The constructor turns a server name into Host and
 * Name, then a background task starts a service controller for Host and reads the packed server
 * version. When that task finishes, the server registers with CamDiagnosticsHelper and preloads
 * drive data. Cameras load either through the diagnostics client or, as a fallback, through the
 * C21 COM interface; a failed load leaves one placeholder camera that carries LoadErrorMsg.
 * LoadingCamsLock guards the cameras list, serviceMonitorLock guards the attached service
 * monitors, and diagnose requests registered by handlers are polled by a one-shot timer that
 * re-arms itself after each round.
 */
using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.ServiceReference;
using qualelia.CaptureCAM.Services;
using qualelia.CaptureCAM.Streaming;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.Logging;
using qualelia.View.velveNor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.LiveView
{
    using Logging = qualelia.CaptureCAM.Utility.Logging;
    
    /// <summary>
    /// Also acts as a DevExpress virtual tree node (Host as the cell text, cameras as the children)
    /// and as a diagnostics monitor whose flags ask only for license data next to the general
    /// status updates.
    /// </summary>
    public class CCServer : BaseBindingObject, IDisposable, TreeList.IVirtualTreeListData, IServerBrowser, ICamDiagnosticsMonitor
    {
        /// <summary>
        /// A fresh Guid for each instance, so two CCServer objects built from the same name still
        /// get different ids.
        /// </summary>
        public Guid ServerId { get; private set; }

        public string Host { get; set; }

        /// <summary>
        /// Set by the constructor from the name prefix. LoadCameras and the two loaders switch it
        /// whenever the other loading path is the one that succeeds.
        /// </summary>
        public bool IsQualeliaServer { get; set; }

        /// <summary>
        /// A non-empty value is what HasLoadError and ReloadServer report. The loaders set it on
        /// failure and reset it to null on success, and the placeholder camera added after a failed
        /// load is built from it.
        /// </summary>
        public string LoadErrorMsg { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Shared by the loaders, the lookups and UpdateStatus, which take LoadingCamsLock around
        /// their reads and writes. After a failed load it holds a single placeholder camera instead
        /// of real entries.
        /// </summary>
        private List<CCCamera> cameras = new List<CCCamera>();

        /// <summary>
        /// Detail text, usually the full exception chain. DumpCameraInfo treats any non-empty value
        /// as a failed load and prints it in place of the camera list.
        /// </summary>
        public string LoadExceptionMsg { get; set; }

        private bool bIsInitialized;

        /// <summary>
        /// 0/1 flag that LoadCamerasAsync switches with Interlocked.CompareExchange, so that only
        /// one load runs at a time; its continuation sets it back to 0.
        /// </summary>
        private int bLoadingCams = 0;

        private object LoadingCamsLock = new object();

        /// <summary>
        /// Set by LoadOnLocalMachine or by the DNS check in CheckIsLocalHost. Once true, it is
        /// never re-evaluated.
        /// </summary>
        private bool bIsLocalHost = false;

        public bool HasLoadError
        {
            get { return !string.IsNullOrEmpty(LoadErrorMsg); }
        }

        public bool ForceReload { get; set; }
        
        /// <summary>
        /// True when the last load failed or a reload was requested. For example, LoadErrorMsg
        /// empty and ForceReload true gives true; LoadCameras resets ForceReload to false after
        /// each attempt.
        /// </summary>
        public bool ReloadServer
        {
            get { return HasLoadError || ForceReload; }
        }

        public bool IsInitialized
        {
            get { return bIsInitialized; }
        }

        public List<CCCamera> Cameras
        {
            get { return cameras; }
        }

        public bool IsLocalHost
        {
            get { return bIsLocalHost; }
        }

        private CCServiceController serviceController;
        
        /// <summary>
        /// 1 while StartServiceController is running, 0 otherwise. GetServerStatus and
        /// AttachServiceMonitor read it so they don't use a controller that is being replaced.
        /// </summary>
        private int iServiceControllerStartState;

        private List<IServiceMonitor> serviceMonitors = new List<IServiceMonitor>();

        /// <summary>
        /// Guards serviceMonitors for the Broadcast methods and for attaching and detaching
        /// monitors.
        /// </summary>
        public object serviceMonitorLock = new object();

        /// <summary>
        /// server is loading cams
        /// </summary>
        public bool IsLoading
        {
            // Reads the Interlocked flag directly, so it is true from the moment LoadCamerasAsync
            // claims it until the continuation clears it.
            get { return bLoadingCams == 1; }
        }

        /// <summary>
        /// Result of the first StartServiceController call made by InitServer. Until that call
        /// finishes, GetServerStatus reports StatusNotAvailable.
        /// </summary>
        public bool ServiceControllerLoaded
        {
            get;
            private set;
        }

        public bool ServerVersionLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// checks whether the service on the server is running
        /// </summary>
        public bool ServerIsRunning
        {
            // Both this property and ServerIsStopped are false while the status is
            // StatusNotAvailable, NotFound or AccessDenied, so neither one is the negation of the
            // other.
            get { return GetServerStatus() == CCServiceStatus.Running; }
        }

        public bool ServerIsStopped
        {
            get { return GetServerStatus() == CCServiceStatus.Stopped; }
        }

        public bool ServiceAccessDenied
        {
            get { return serviceController != null && serviceController.AccessDenied; }
        }

        public bool IsLoadingServices
        {
            get { return serviceController!=null && serviceController.IsLoadingServices; }
        }

        /// <summary>
        /// Null when no controller has been created; otherwise it is the controller's own handle,
        /// which callers can wait on.
        /// </summary>
        public WaitHandle IsLoadingServicesWaitHandle
        {
            get
            {
                if (serviceController == null)
                    return null;
                return serviceController.IsLoadingWaitHandle;
            }
        }

        public bool HasServiceController
        {
            get { return serviceController != null; }
        }

        /// <summary>
        /// Pause between status polls in LoadQualeliaCameras while the remote service reports a
        /// pending start.
        /// </summary>
        private const int CheckQualeliaServerStatusSleepTimeInMSec = 1000;

        /// <summary>
        /// In the C# source this literal is the word followed by a single backslash. Names that
        /// start with it select the diagnostics-client path, and the rest of the name becomes Host.
        /// </summary>
        public const string QualeliaServerPrefix = "qualelia\\";

        private bool bIsDiposing = false;

        /// <summary>
        /// LoadQualeliaCameras checks this token before and during its status polling. Dispose
        /// cancels it while a load is running.
        /// </summary>
        private CancellationTokenSource ctsLoadingCams = new CancellationTokenSource();

        /// <summary>
        /// Each instance has its own cache keys for CachedClientFactory, so one server's cached
        /// clients never serve another Host; Dispose clears all three.
        /// </summary>
        private Guid browseClientId = Guid.NewGuid();

        private Guid fileRetrieveClientId = Guid.NewGuid();

        private Guid diagnoseProviderId = Guid.NewGuid();

        private ServerBrowseClient browseClient;

        private FileRetrieveClient fileRetrieveClient;

        private CCDiagnoseProviderCached diagnoseProvider;

        /// <summary>
        /// LoadDrives replaces this list, and LoadRoots reads it once bLoadingDrives is back to 0.
        /// </summary>
        private List<ServerDriveInfo> drivesOnServer = new List<ServerDriveInfo>();

        /// <summary>
        /// 0/1 flag set through Interlocked.CompareExchange in PreloadDrives. LoadRoots polls it to
        /// wait for a running drive load.
        /// </summary>
        private int bLoadingDrives = 0;

        /// <summary>
        /// Starts signaled. InitServer resets it, and InitServerFinished sets it again, which
        /// releases GetVersion callers waiting for initialization.
        /// </summary>
        private ManualResetEvent evInit = new ManualResetEvent(true);

        /// <summary>
        /// Raw packed version cached by GetServerVersion. 0 means not fetched yet; ClearVersion
        /// puts it back to 0.
        /// </summary>
        private int _version = 0;

        /// <summary>
        /// Decoded [major, minor, revision], or null until InitVersion succeeds.
        /// TryCheckMinimalVersion and GetVersion both refuse to answer while it is null.
        /// </summary>
        private int[] serverVersion;

        public bool[] Capabilities
        {
            get { return capabilities; }
        }

        /// <summary>
        /// Null until InitCapabilities gets an answer. Once filled, it is indexed by the
        /// ServerCapability enum values.
        /// </summary>
        private bool[] capabilities;

        /// <summary>
        /// Returns the real comparison with 4.0.0 when the version is known, and true when it is
        /// not. For example, an unknown version counts as V4, while a known 3.5.0 gives false.
        /// </summary>
        public bool IsV4
        {
            get
            {
                bool result = false;
                if (TryCheckMinimalVersion(4, 0, 0, out result))
                    return result;

                return true;
            }
        }

        /// <summary>
        /// Limits the grace-activation question in SetLicenseInfo to once per instance.
        /// </summary>
        bool bShowActivateGrace = true;

        /// <summary>
        /// Grace days from the last active-grace report. The starting value 65535 is the marker
        /// SetLicenseInfo checks to treat the first report as new.
        /// </summary>
        int remainingDays = 65535;

        private const long LoadingDrivesTimeOutTicks = 300000000L; //30s

        #region ctor

        /// <summary>
        /// Full constructor including background initialization; see the two-argument overload for
        /// how the name is parsed.
        /// </summary>
        public CCServer(string serverName)
            : this(serverName, false)
        {
            
        }

        /// <summary>
        /// Name handling: an empty name or this machine's name, such as "PC1" on PC1, sets the
        /// local machine values; the bare prefix does the same; "qualelia\cam01" gives Host
        /// "cam01", the full string as Name and IsQualeliaServer true; any other name, such as
        /// "srv2", becomes both Host and Name. With bInfoOnly true, no background initialization
        /// starts.
        /// </summary>
        public CCServer(string serverName, bool bInfoOnly)
        {
            ServerId = Guid.NewGuid();
            // Set before registration so the first diagnostics cycle delivers full data.
            // InitServerFinished sets it again right before AddMonitor.
            ForceUpdate = true;
            // The custom comparer decides which DiagnoseRequest instances count as the same key,
            // so repeated registrations of an equal request share one handler set.
            requestsDict = new Dictionary<DiagnoseRequest, HashSet<IDiagnoseResponseHandler>>
                            (new SimpleDiagnoseRequestComparer());
            try
            {
                if (string.IsNullOrEmpty(serverName) || serverName == Environment.MachineName)
                {
                    LoadOnLocalMachine();
                }
                else
                {
                    string serverHost = serverName;
                    if (serverName.StartsWith(QualeliaServerPrefix))
                    {
                        if (serverName.Length == QualeliaServerPrefix.Length) //prefix only = local machine
                        {
                            LoadOnLocalMachine();
                            // This return still runs the finally block below, so the bare-prefix
                            // case also starts InitServer unless bInfoOnly is set.
                            return;
                        }
                        else
                        {
                            serverHost = serverName.Substring(QualeliaServerPrefix.Length);
                            IsQualeliaServer = true;
                        }                        
                    }
                   
                    Host = serverHost;
                    Name = serverName;
                    // For a remote name this resolves whether Host is in fact this machine. That
                    // choice decides between the local and remote C21 control and whether an
                    // unknown version is assumed to be V4.
                    CheckIsLocalHost();
                }
                
            }
            finally
            {
                // Initialization runs off the calling thread, so the constructor returns before
                // the service controller or version exist. IsInitialized and evInit report when
                // the task is done.
                if (!bInfoOnly)
                {
                    Task.Factory
                        .StartNew(InitServer)
                        .ContinueWith(InitServerFinished);
                }
            }
        }

        public CCServer() :  this("")
        {
        }

        /// <summary>
        /// The local case always ends as a Qualelia server named with the prefix plus the machine
        /// name, for example "qualelia\PC1".
        /// </summary>
        void LoadOnLocalMachine()
        {
            bIsLocalHost = true;
            Host = Environment.MachineName;
            Name = QualeliaServerPrefix + Host;
            IsQualeliaServer = true;
        }        

        public static CCServer CreateQualeliaServer(string address)
        {
            return new CCServer(string.Format("{0}{1}", QualeliaServerPrefix, address));
        }

        #endregion

        /// <summary>
        /// Resets evInit first, so GetVersion callers block until the version attempt has finished
        /// and InitServerFinished has set the event.
        /// </summary>
        void InitServer()
        {
            evInit.Reset();
            ServiceControllerLoaded = StartServiceController();
            ServerVersionLoaded = InitVersion();            
        }

        /// <summary>
        /// Splits the packed int into bytes from the top down; the lowest byte is not used. For
        /// example, 0x04020100 gives major 4, minor 2 and revision 1, stored as [4, 2, 1]. Returns
        /// false and leaves serverVersion unchanged when the version can't be fetched.
        /// </summary>
        bool InitVersion()
        {
            int version;
            if (!GetServerVersion(out version))
                return false;
            
            var major = (int)((version & 0xFF000000) >> 24);
            var minor = (int)((version & 0x00FF0000) >> 16);
            var revision = (int)((version & 0x0000FF00) >> 8);
            
            serverVersion = new[] { major, minor, revision };

            return true;
        }

        /// <summary>
        /// Sends one GetCaps request and blocks on it. A null or empty response, or a first element
        /// that is not a bool array, leaves capabilities null, so the next V4 UpdateStatus tries
        /// again.
        /// </summary>
        void InitCapabilities()
        {
            var request = new DiagnoseRequest(CCDiagnoseType.GetCaps, -1);
            var response = DoRequest(request);
            response.Wait();
            var list = response.Result;
            if (list != null && list.Count > 0)
            {
                var caps = list[0] as bool[];
                if (caps != null)
                {
                    // The array is at least ServerCapability.Count long, so every enum index is
                    // valid even for a server that reports fewer flags. For example, if the server
                    // sends 3 values and Count is 5, the array has 5 entries and the last 2 stay
                    // false.
                    int length = Math.Max(caps.Length, (int)ServerCapability.Count);
                    capabilities = new bool[length];
                    for (int i = 0; i < caps.Length; i++)
                        capabilities[i] = caps[i];
                }
            }
        }

        /// <summary>
        /// Runs as the continuation of InitServer whether or not that task succeeded. Drive
        /// preloading then only does something when the version check passes.
        /// </summary>
        void InitServerFinished(Task t)
        {
            bIsInitialized = true;
            evInit.Set();
            PreloadDrives();
            var helper = CamDiagnosticsHelper.GetOrCreate();
            if (helper != null)
            {
                ForceUpdate = true;
                helper.AddMonitor(this,Host);
            }       
        }

        #region Service controller methods

        bool StartServiceController()
        {
            return StartServiceController("", "", "");
        }

        /// <summary>
        /// Creates a new controller for Host, replacing any old one, and returns false when another
        /// start is already in progress or creation throws. With a non-empty username, the
        /// controller first gets a logon user for that domain and password; the overload without
        /// arguments passes empty strings.
        /// </summary>
        public bool StartServiceController(string username, string pwd, string domain)
        {
            // Atomically sets the start flag to 1. If the previous value was not 0, another thread
            // is already starting, and this call gives up without touching the controller.
            if (Interlocked.Exchange(ref iServiceControllerStartState, 1) != 0)
                return false;

            try
            {
                //stop service controller
                if (serviceController != null)
                    StopServiceController();

                // Monitors are told a start is beginning before the new controller exists, so
                // status broadcasts that follow refer to the new controller.
                BroadcastStartService();
                serviceController = CCServiceController.CreateServiceController(Host);

                if (!string.IsNullOrEmpty(username))
                    serviceController.CreateLogonUser(username, domain, pwd);

                //create monitor thread
                serviceController.StartStatusMonitor();

                //subscribe event
                serviceController.StatusChanged += serviceController_StatusChanged;
                serviceController.PropertyChanged += serviceController_PropertyChanged;

                return true;
            }
            catch (Exception ex)
            {
            	// A failed start leaves no controller, so GetServerStatus reports NotFound once
            	// ServiceControllerLoaded is true.
            	serviceController = null;
            	qualeliaLogger.Log(ex, "CCServer StartServiceController");
            	return false;
            }
            finally
            {
                // Always released, even after an exception, so later starts and status queries are
                // not blocked.
                Interlocked.Exchange(ref iServiceControllerStartState, 0);   
            }
        }

        void serviceController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the logged-in-user property is forwarded. The resource string passed in is the
            // text the controller uses when it cannot read the user.
            if (e.PropertyName == "CurrentLoggedInUser")
                BroadcastLoggedInUserChanged(serviceController.GetCurrentLoggedInUserForServiceControl(Properties.Resources.ErrorMsg_Service_UnsufficientPermissions));
        }

        /// <summary>
        /// Unsubscribes before disposing, so no late event from the old controller reaches the
        /// monitors.
        /// </summary>
        public void StopServiceController()
        {
            if (serviceController == null)
                return;

            //unsubscribe event
            serviceController.StatusChanged -= serviceController_StatusChanged;
            serviceController.PropertyChanged -= serviceController_PropertyChanged;

            serviceController.Dispose();
        }


        void serviceController_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            BroadcastUpdateServiceStatus(e.NewState, e.OldState, e.AccessDenied);
        }


        void BroadcastStartService()
        {
            // All three Broadcast methods skip notification entirely when Locker does not report
            // the lock as acquired.
            using (var locker = Locker.AcquireLock(serviceMonitorLock))
            {
                if (!locker.LockAcquired)
                    return;

                foreach (var monitor in serviceMonitors)
                    if (monitor != null)
                        monitor.OnStartServiceMonitor();
            }
        }

        /// <summary>
        /// The current user is read once per broadcast. Each monitor gets the state change,
        /// followed by the user only when that text is non-empty.
        /// </summary>
        void BroadcastUpdateServiceStatus(CCServiceStatus newStatus, CCServiceStatus oldStatus, bool accessDenied)
        {
            using (var locker = Locker.AcquireLock(serviceMonitorLock))
            {
                if (!locker.LockAcquired)
                    return;

                string user = (serviceController != null) ?
                                     serviceController.GetCurrentLoggedInUserForServiceControl(Properties.Resources.ErrorMsg_Service_UnsufficientPermissions):
                                     null;

                foreach (var monitor in serviceMonitors)
                    if (monitor != null)
                    {
                        monitor.OnUpdateServiceState(newStatus, oldStatus, accessDenied);
                        if (!string.IsNullOrEmpty(user))
                            monitor.OnLoggedInUserChanged(user);
                    }
            }
        }

        void BroadcastLoggedInUserChanged(string user)
        {
            using (var locker = Locker.AcquireLock(serviceMonitorLock))
            {
                if (!locker.LockAcquired)
                    return;

                foreach (var monitor in serviceMonitors)
                    if (monitor != null)
                        monitor.OnLoggedInUserChanged(user);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns false when the service is NotFound or AccessDenied, with accessIsDenied telling
        /// the two apart. Every other status, including StatusNotAvailable, returns true and sets
        /// isRunning only for Running and isStopped for everything else.
        /// </summary>
        public bool ServiceIsAvailable(out bool isRunning, out bool isStopped, out bool accessIsDenied)
        {
            isRunning = false;
            isStopped = false;

            CCServiceStatus ccServiceStatus = GetServerStatus();

            if (ccServiceStatus == CCServiceStatus.NotFound
                || ccServiceStatus == CCServiceStatus.AccessDenied)
            {
                accessIsDenied = (ccServiceStatus == CCServiceStatus.AccessDenied);
                return false;
            }

            accessIsDenied = false;

            if (ccServiceStatus == CCServiceStatus.Running)
                isRunning = true;
            else
                isStopped = true;

            return true;
        }

        /// <summary>
        /// Returns StatusNotAvailable until the first controller start has succeeded, and again
        /// while a restart is in progress. After that, a missing controller reads as NotFound.
        /// </summary>
        private CCServiceStatus GetServerStatus()
        {
            if (!ServiceControllerLoaded || iServiceControllerStartState == 1)
                return CCServiceStatus.StatusNotAvailable;

            return (serviceController != null) ? serviceController.State : CCServiceStatus.NotFound;
        }

        /// <summary>
        /// Replaces the camera list with one "cannot connect" placeholder. It returns false while a
        /// load is running or when that same message is already set, so repeated calls don't
        /// rebuild the placeholder.
        /// </summary>
        public bool SetAsNotConnected()
        {
            if (bLoadingCams == 1)
                return false;

            lock (LoadingCamsLock)
            {
                if (LoadErrorMsg == Properties.Resources.CCServer_CannotConnectToServer)
                    return false;

                cameras.Clear();
                LoadErrorMsg = Properties.Resources.CCServer_CannotConnectToServer;
                cameras.Add(new CCCamera(LoadErrorMsg, true, this));

                return true;
            }
        }

        /// <summary>
        /// Caches a positive answer in bIsLocalHost; a negative one is looked up again on the next
        /// call.
        /// </summary>
        private bool CheckIsLocalHost()
        {
            if (bIsLocalHost)
                return true;

            if (string.IsNullOrEmpty(Host))
                return false;
            
            return bIsLocalHost = DnsUtils.IsLocalHost(Host);
        }

        /// <summary>
        /// Opens the local service by name and reads Status, which throws when no such service is
        /// installed. Any exception is logged silently and gives false, and the controller is
        /// disposed in every case.
        /// </summary>
        public static bool LocalHostHasCCService()
        {
            System.ServiceProcess.ServiceController ccServiceController = null;
            try //not available
            {
                ccServiceController = new System.ServiceProcess.ServiceController("qualeliaCCService");
                var iVal = ccServiceController.Status;
                return true;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer LocalHostHasCCService");
                return false;
            }
            finally
            {
                if (ccServiceController != null)
                {
                    ccServiceController.Dispose();
                    ccServiceController = null;
                }
            }
        }

        /// <summary>
        /// Case-insensitive match on Name. Returns null for an empty name, an empty list or no
        /// match, and skips null entries.
        /// </summary>
        public CCCamera GetCameraInfo(string name)
        {
            lock (LoadingCamsLock)
            {
                if (cameras.Count <= 0 || string.IsNullOrEmpty(name))
                    return null;

                return cameras.FirstOrDefault(cam => cam != null && String.Compare(cam.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        /// <summary>
        /// Returns a new list of names in the current camera order, built under the lock so it
        /// never sees a list that is only partly loaded.
        /// </summary>
        public List<string> GetCameraNames(bool toLower)
        {
            lock (LoadingCamsLock)
            {
                if (cameras == null)
                    return null;

                return cameras.Select(cam => cam.Name).ToList();
            }
        }

        /// <summary>
        /// Ids that don't parse as ints are ignored, and the result is never below 0. For example,
        /// ids "3", "x" and "12" give 12.
        /// </summary>
        public int GetMaxCameraId()
        {
            lock (LoadingCamsLock)
            {
                if (cameras == null)
                    return 0;
                int maxId = 0;
                foreach (CCCamera cam in cameras)
                {
                    int id = 0;
                    if (cam != null && int.TryParse(cam.Id, out id) && id > maxId)
                        maxId = id;
                }
                return maxId;
            }
        }

        /// <summary>
        /// Returns the position of the first camera whose ChannelId matches, ignoring case, or -1
        /// when nothing matches or the input is empty.
        /// </summary>
        public int GetCameraIndex(string channel)
        {
            lock (LoadingCamsLock)
            {
                if (cameras.Count <= 0 || String.IsNullOrEmpty(channel))
                    return -1;

                for (int i = 0; i < cameras.Count; i++)
                {
                    if (cameras[i] != null && String.Compare(cameras[i].ChannelId, channel, StringComparison.OrdinalIgnoreCase) == 0)
                        return i;
                }

                return -1;
            }
        }

        #endregion

        #region Cameras

        /// <summary>
        /// Returns a completed true task once Dispose has started, and a completed false task when
        /// a load is already running. Otherwise it clears the list, loads on a background task, and
        /// yields the load result.
        /// </summary>
        public Task<bool> LoadCamerasAsync()
        {
            if (bIsDiposing)
                return Parallellism.GetCompletedTask(true);
            if (Interlocked.CompareExchange(ref bLoadingCams, 1, 0) == 0)
            {
                if (cameras.Count > 0)
                {
                    cameras.Clear();
                }

                // t.Result is the LoadCameras outcome. On failure, the list is rebuilt as a single
                // placeholder carrying LoadErrorMsg.
                return Task<bool>.Factory.StartNew(LoadCameras).ContinueWith((t) =>
                    {
                        var success = t.Result;
                        if (success == false)
                        {
                            if (cameras.Count > 0)
                            {
                                cameras.Clear();
                            }
                            cameras.Add(new CCCamera(LoadErrorMsg, true, this));
                        }
                        // The flag is cleared only after the placeholder is added, so IsLoading
                        // stays true until the list is final.
                        bLoadingCams = 0;
                        return success;
                    });
            }
            else
            {
                return Parallellism.GetCompletedTask(false);
            }
        }

        /// <summary>
        /// Tries the path that matches IsQualeliaServer first. If the Qualelia path fails because
        /// the server never answered, it tries C21. Any other failure (a C21 failure, or a Qualelia
        /// failure after the client opened) tries the Qualelia path. IsQualeliaServer follows
        /// whichever fallback succeeds.
        /// </summary>
        bool LoadCameras()
        {
            lock (LoadingCamsLock)
            {
                bool success = false;
                bool serverIsPresent = false;

                if (IsQualeliaServer)
                {
                    success = LoadQualeliaCameras(out serverIsPresent);
                }
                else
                {
                    success = LoadC21Cameras();
                }

                if (!success)
                {
                    if (IsQualeliaServer
                        && !serverIsPresent)
                    {
                        success = LoadC21Cameras();
                        if (success)
                        {
                            IsQualeliaServer = false;
                        }
                    }
                    else
                    {
                        success = LoadQualeliaCameras(out serverIsPresent);
                        if (success)
                        {
                            IsQualeliaServer = true;
                        }
                    }
                }

                // Cleared after every attempt, whether it succeeded or not, so ReloadServer stays
                // true after a failure only through HasLoadError.
                ForceReload = false;

                return success;
            }
        }

        /// <summary>
        /// Loads cameras through the C21 COM control, sorted by source id. The result is false with
        /// LoadErrorMsg set when the COM class is missing, the connection fails, enumeration throws
        /// or no sources exist.
        /// </summary>
        bool LoadC21Cameras()
        {
            // On a 64-bit platform the COM path is skipped, and LoadErrorMsg keeps whatever value
            // it had.
            if (PlatformInfo.Platform == Platform.Win64)
                return false;

            bool success = false;
            try
            {
                List<C21RTP.SOURCE_ENTRY3> sources = new List<C21RTP.SOURCE_ENTRY3>();
                C21RTP.IC21TRMControl control;
                C21RTP.IC21SourceEnum3 enumerator;

                string forceServer = "";
                try
                {
                    // For this machine the local control class connects to "(local)"; for any
                    // other server the remote class connects using Name.
                    if (CheckIsLocalHost())
                    {
                        control = new C21RTP.C21TRMControlLocalClass();
                        forceServer = "(local)";
                    }
                    else
                    {
                        control = new C21RTP.C21TRMControlClass();
                        forceServer = Name;
                    }
                }
                catch (Exception ex)
                {
                    // A class-not-registered COM error means the player component is missing. Any
                    // other creation error is reported as a connection failure.
                    var exception = ex as System.Runtime.InteropServices.COMException;
                    if (exception != null && exception.ErrorCode == PlayerController.REGDB_E_CLASSNOTREG)
                        LoadErrorMsg = string.Format(Properties.Resources.CCServer_PlayerNotInstalled);
                    else
                        LoadErrorMsg = string.Format(Properties.Resources.CCServer_CannotConnectToServer);

                    return false;
                }

                control.Connect(forceServer, "");

                control.GetSourceEnum3(out enumerator);
                // From here on, a thrown exception is reported with its own message rather than as
                // a connection failure, because the connection has already worked.
                success = true;
                uint actual = 1;
                C21RTP.SOURCE_ENTRY3 entry = default(C21RTP.SOURCE_ENTRY3);
                // Fetches one entry per call. The loop ends when the enumerator reports that 0
                // entries were returned.
                enumerator.Next(1, ref entry, ref actual);
                while (actual > 0)
                {
                    sources.Add(entry);
                    enumerator.Next(1, ref entry, ref actual);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(enumerator);

                // Orders cameras by seSourceID. For example, ids 7, 2 and 5 are added in the order
                // 2, 5, 7.
                sources.Sort((e1, e2) => (int) (e1.seSourceID - e2.seSourceID));

                // The C21 source name serves as both the camera name and its id.
                foreach (var cameraEntry in sources)
                    cameras.Add(new CCCamera(Name, cameraEntry.seName, cameraEntry.seName, false, this));

                System.Runtime.InteropServices.Marshal.ReleaseComObject(control);

                // Any cameras added above stay in the list, but the load still counts as failed
                // with the no-cameras message.
                if (sources.Count == 0)
                {
                    LoadErrorMsg = string.Format(Properties.Resources.CCServer_NoCameras);
                    return false;
                }
                IsQualeliaServer = false;
                LoadErrorMsg = null;
                return true;
            }
            catch (Exception ex)
            {
                // success tells apart an error before the source enumerator was obtained
                // (connection message) from one after it (exception text).
                if (!success)
                {
                    LoadErrorMsg = string.Format(Properties.Resources.CCServer_CannotConnectToServer);
                }
                else
                    LoadErrorMsg = ex.Message;
                LoadExceptionMsg = ex.GetFullExceptionMessage();
                return false;
            }
        }


        /// <summary>
        /// Loads cameras from the diagnostics client on Host, waiting while the service is
        /// starting. serverIsPresent tells LoadCameras whether the C21 fallback is worth trying.
        /// </summary>
        bool LoadQualeliaCameras(out bool serverIsPresent)
        {
            try
            {
                var client = new CCDiagnosticsClient(Host);
                try
                {
                    client.Open();
                    // Reaching this point means the server answered. An exception later in the try
                    // block still ends in the catch below, which sets this back to false.
                    serverIsPresent = true;
                    CCStatus status;
                    bool v4;
                    // Uses the cached version when possible, then retries GetVersion once. If the
                    // version is still unknown, this machine is assumed to be V4, while a remote
                    // server aborts the load.
                    if (!TryCheckMinimalVersion(4, 0, 0, out v4))
                    {
                        int major, minor, revision;
                        var success = GetVersion(true, CancellationToken.None, out major, out minor, out revision);
                        if (!success || !TryCheckMinimalVersion(4, 0, 0, out v4))
                        {
                            if (bIsLocalHost)
                            {
                                v4 = true;
                            }
                            else
                            {
                                throw new Exception("Server version not yet retrieved");
                            }
                        }
                    }
                    do
                    {
                        // A cancelled load returns true with whatever cameras were collected so
                        // far, so LoadCamerasAsync adds no error placeholder.
                        if (ctsLoadingCams.Token.IsCancellationRequested)
                        {
                            return true;
                        }
                        status = client.GetStatus();
                        if (v4)
                        {
                            // For V4 servers, when bits 8 to 15 of ServerStateV4 are all zero, the
                            // load stops with the License_Server_None message in both error
                            // fields.
                            if(((status.ServerStateV4 & 0xFF00) == 0))
                            {
                                LoadErrorMsg = Properties.Resources.License_Server_None;
                                LoadExceptionMsg = Properties.Resources.License_Server_None;
                                return false;
                            }
                        }
                        // A stopped or stopping service ends the load as a failure with the
                        // service-stopped message.
                        if (status.CheckRunStatus(ServerRunState.CCServiceStopped,v4) ||
                            status.CheckRunStatus(ServerRunState.CCServiceStopPending, v4))
                        {
                            LoadErrorMsg = Properties.Resources.CCServer_ServiceStopped;
                            LoadExceptionMsg = Properties.Resources.CCServer_ServiceStopped;
                            return false;
                        }
                        // While the start is pending, the loop waits one second per poll; any
                        // other state that is not Running polls again straight away.
                        if (status.CheckRunStatus(ServerRunState.CCServiceStartPending, v4))
                        {
                            if (!ctsLoadingCams.Token.IsCancellationRequested)
                            {
                                Thread.Sleep(CheckQualeliaServerStatusSleepTimeInMSec);
                            }
                        }
                    } while (!status.CheckRunStatus(ServerRunState.CCServiceRunning, v4));

                    // Cameras reported as Unavailable get no entry in the list.
                    foreach (var camstatus in status.Cameras)
                    {
                        if (camstatus.State == CameraState.Unavailable)
                        {
                            continue;
                        }
                        var cam = new CCCamera(Name, camstatus.Name, camstatus.Id, true, this);
                        cameras.Add(cam);
                        cam.IsEnabled = (uint)camstatus.State != (uint)CameraState.Unavailable;
                    }
                }
                finally
                {
                    client.SafeClose();
                }
                
                IsQualeliaServer = true;
                LoadErrorMsg = null;
                return true;
            }
            catch (Exception ex)
            {
                // Every failure here counts as the server being absent, which lets LoadCameras
                // fall back to C21.
                LoadErrorMsg = string.Format(Properties.Resources.CCServer_CannotConnectToServer);
                LoadExceptionMsg = ex.GetFullExceptionMessage();
                serverIsPresent = false;
                qualeliaLogger.LogFormat(Level.Exception, "Loading cameras on server <<{0}>> failed: {1}",Host, LoadExceptionMsg);
                return false;
            }
        }

        /// <summary>
        /// Appends server fields and either the failure details, a no-cameras line or one line per
        /// camera, indented with a tab when withTab is true.
        /// </summary>
        public void DumpCameraInfo(StringBuilder sbInfo, bool withTab = true)
        {
        	if (sbInfo == null)
        	{
        		sbInfo = new StringBuilder();
        	}

            string tab = ((withTab) ? ("\t") : (""));

            sbInfo.AppendLine("\r\n" + tab + "Server Info: ");
            sbInfo.AppendFormat("{0}\tHost = <<{1}>>\r\n{0}\tIs Qualelia Server = <<{2}>>\r\n{0}\tName = <<{3}>>\r\n", tab, Host, IsQualeliaServer, Name);

            sbInfo.Append(tab + "Camera Info: ");

            // A recorded exception message replaces the camera listing entirely, even if
            // placeholder cameras exist.
            if (!String.IsNullOrEmpty(LoadExceptionMsg))
            {
                sbInfo.AppendFormat("Loading cameras FAILED: {0}\r\n{1}Details: {2}\r\n", LoadErrorMsg, tab, LoadExceptionMsg);
                return;
            }

            if (cameras == null || cameras.Count < 1)
            {
                sbInfo.AppendLine("No cameras configured");
                return;
            }

            sbInfo.AppendLine(cameras.Count + " cameras configured");

            for(int i=0 ; i < cameras.Count; ++i)
            {
                // Each line is prefixed with the list index. Null entries are printed as a marker
                // line instead of calling DumpInfo.
                sbInfo.Append(tab+i + " -> ");
                var cam = cameras[i];
                if (cam == null)
                {
                    sbInfo.AppendLine("NULL REFERENCED CAMERA");
                    continue;
                }

                sbInfo.AppendLine(cam.DumpInfo(true));
            }

        }

        /// <summary>
        /// Returns false only when the server version can't be determined. startLoadingCams is set
        /// only for a pending start; a null, stopped or stopping status replaces the list with a
        /// service-stopped placeholder, and any other state returns true without changes.
        /// </summary>
        public bool HandleStateChange(CCStatus status, out bool startLoadingCams)
        {
            startLoadingCams = false;
            
            bool v4;
            if (!TryCheckMinimalVersion(4, 0, 0, out v4))
            {
                int major, minor, revision;
                if (!GetVersion(true, CancellationToken.None, out major, out minor, out revision))
                    return false;

                if (!TryCheckMinimalVersion(4, 0, 0, out v4))
                    return false;
            }
            if (status != null)
            {
                // A pending start asks the caller to reload cameras and clears the current list
                // when the lock is obtained.
                if (status.CheckRunStatus(ServerRunState.CCServiceStartPending, v4))
                {
                    startLoadingCams = true;

                    using (Locker locker = Locker.AcquireLock(LoadingCamsLock, 0))
                    {
                        if (locker.LockAcquired)
                            cameras.Clear();
                    }

                    return true;
                }

                if (v4)
                {
                    if(((status.ServerStateV4 & 0xFF00) == 0))
                    {
                        using (Locker locker = Locker.AcquireLock(LoadingCamsLock, 0))
                        {
                            if (locker.LockAcquired)
                                return true;
                            
                            LoadErrorMsg = Properties.Resources.License_Server_None;
                            LoadExceptionMsg = Properties.Resources.License_Server_None;
                            cameras.Clear();
                            cameras.Add(new CCCamera(Properties.Resources.License_Server_None, true, this));
                            return true;
                        }
                    }
                }
                
            }
            // A null status, for example from a failed GetCaptureStatus, is handled the same way
            // as a stopped service.
            if (status == null || 
                status.CheckRunStatus(ServerRunState.CCServiceStopped, v4) ||
                status.CheckRunStatus(ServerRunState.CCServiceStopPending, v4))
            {
                using (Locker locker = Locker.AcquireLock(LoadingCamsLock, 0))
                {
                    // When Locker does not obtain the lock, the list is left as it is, but the
                    // call still reports it was handled.
                    if (!locker.LockAcquired)
                        return true;
                    
                    LoadErrorMsg = Properties.Resources.CCServer_ServiceStopped;
                    LoadExceptionMsg = Properties.Resources.CCServer_ServiceStopped;
                    cameras.Clear();
                    cameras.Add(new CCCamera(Properties.Resources.CCServer_ServiceStopped, true, this));
                    return true;
                }
            }
            else
            {
                return true; //Dont't start loading cams
            }
        }

        /// <summary>
        /// Opens a new diagnostics client for each call and always closes it. Any failure is logged
        /// silently and returns null.
        /// </summary>
        public CCStatus GetCaptureStatus()
        {
            CCDiagnosticsClient client = null;
            try
            {
                client = new CCDiagnosticsClient(Host);
                client.Open();
                return client.GetStatus();
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer GetCaptureStatus");
                return null;
            }
            finally
            {
                if (client != null)
                {
                    client.SafeClose();
                    client = null;
                }
            }
        }

        #endregion

        #region GUI interaction functions

        /// <summary>
        /// Sets bIsDiposing first, so LoadCamerasAsync stops starting new loads. It then stops the
        /// diagnose timer, drops requests, cancels a running camera load, unregisters from
        /// diagnostics, stops the controller, and clears the monitors and cached clients.
        /// </summary>
        public void Dispose()
        {
            bIsDiposing = true;

            if (requestsTimer != null)
                requestsTimer.Dispose();
            lock (requestsDict)
                requestsDict.Clear();
            if (IsLoading)
                this.ctsLoadingCams.Cancel();

            CamDiagnosticsHelper.GetOrCreate().RemoveMonitor(this, Host);
            StopServiceController();

            serviceMonitors.Clear();
            CachedClientFactory.ClearCache<ICCServerBrowse>(browseClientId);
            CachedClientFactory.ClearCache<ICCFileRetrieve>(fileRetrieveClientId);
            CachedClientFactory.ClearCache<ICCDiagnoseProvider>(diagnoseProviderId);
        }

        /// <summary>
        /// The tree shows Host as the cell text for the server node.
        /// </summary>
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            info.CellData = Host;
        }

        /// <summary>
        /// Hands the live cameras list to the tree as child nodes; it is not copied.
        /// </summary>
        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = cameras;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            // Cancelling every edit keeps the server node read-only in the tree.
            info.Cancel = true;
        }
        #endregion

        #region Server Information
        /// <summary>
        /// Returns the cached packed version when it is positive; otherwise it asks a new command
        /// client and caches the answer. Failures are logged silently and give 0 with false.
        /// </summary>
        private bool GetServerVersion(out int version)
        {
            if (_version > 0)
            {
                version = _version;
                return true;
            }
            CCCommandClient client = null;
            try
            {
                client = new CCCommandClient(Host);
                version = client.GetServerVersion();
                _version = version;
                return true;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer GetServerVersion");
                version = 0;
                return false;
            }
            finally
            {
                if (client != null)
                {
                    client.SafeClose();
                }
            }
        }

        /// <summary>
        /// Waits in 100 ms slices for initialization so a cancelled token can end the wait,
        /// returning false with zeros. With reconnect true and no version loaded yet, it retries
        /// InitVersion before reading the stored values.
        /// </summary>
        public bool GetVersion(bool reconnect, CancellationToken ct, out int major, out int minor, out int revision)
        {
            while (!evInit.WaitOne(100))
            {
                if (ct.IsCancellationRequested)
                {
                    major = 0;
                    minor = 0;
                    revision = 0;
                    return false;
                }
            }
            if (reconnect && !ServerVersionLoaded)
                ServerVersionLoaded = InitVersion();
            var ver = serverVersion;
            if (ver == null || ver.Length < 3)
            {
                major = 0;
                minor = 0;
                revision = 0;
                return false;
            }

            major = ver[0];
            minor = ver[1];
            revision = ver[2];
            return true;
        }

        /// <summary>
        /// The return value says whether a version was known at all, and isCompatible whether it is
        /// at least major.minor.revision. For example, server 4.1.0 against 4.0.0 gives true (equal
        /// major, minor 1 &gt; 0), and 3.9.9 gives false.
        /// </summary>
        public bool TryCheckMinimalVersion(int major, int minor, int revision, out bool isCompatible)
        {
            if (!ServerVersionLoaded
                || serverVersion == null
                || serverVersion.Length < 3)
            {
                isCompatible = false;
                return false;
            }
            int serverMajor = serverVersion[0];
            int serverMinor = serverVersion[1];
            int serverRevision = serverVersion[2];
            isCompatible = false;
            if (serverMajor > major)
                isCompatible = true;
            else if (serverMajor == major)
            {
                if (serverMinor > minor)
                    isCompatible = true;
                else if (serverMinor == minor)
                {
                    isCompatible = serverRevision >= revision;
                }
            }
            return true;
        }
        /// <summary>
        /// Only the raw cache is reset, so the next GetServerVersion call queries the server.
        /// serverVersion and ServerVersionLoaded stay as they are until InitVersion runs again.
        /// </summary>
        public void ClearVersion()
        {
            _version = 0;
        }

        #endregion

        #region Service Monitoring

        /// <summary>
        /// Attaches a monitor onto the Service controller.
        /// </summary>
        public void AttachServiceMonitor(IServiceMonitor monitor)
        {
            using (Locker.AcquireLock(serviceMonitorLock, -1))
            {
                // A null monitor or one already attached is ignored, so each monitor receives each
                // broadcast once.
                if (monitor == null || serviceMonitors.Contains(monitor))
                    return;

                serviceMonitors.Add(monitor);

                // A monitor attached after the controller is ready gets the current state right
                // away. While services are still loading it gets the start notice instead;
                // otherwise it gets the state with -1 cast to CCServiceStatus as the previous
                // status.
                if (serviceController != null && iServiceControllerStartState == 0 && ServiceControllerLoaded)
                {
                    if (serviceController.IsLoadingServices)
                    {
                        monitor.OnStartServiceMonitor();
                        qualeliaLogger.DebugFormat("START SERVICE MONITOR AttachServiceMonitor");
                    }
                    else
                        monitor.OnUpdateServiceState(serviceController.State, (CCServiceStatus)(-1),
                                                     serviceController.AccessDenied);
                }
            }
        }

        /// <summary>
        /// Detach a monitor from the Service controller.
        /// </summary>
        public void DetachServiceMonitor(IServiceMonitor monitor)
        {
            // Removing a monitor that was never attached has no effect.
            if (monitor == null)
                return;

            using (Locker.AcquireLock(serviceMonitorLock, -1))
            {
                serviceMonitors.Remove(monitor);
            }
        }

        #endregion

        #region Server configuration functions

        /// <summary>
        /// Reads the server's configuration XML from a new diagnostics client. On any failure the
        /// output is an empty string and the result is false.
        /// </summary>
        public bool TryGetServerConfiguration(out string xmlServerConfig)
        {
            try
            {
                var client = new CCDiagnosticsClient(Host);
                try
                {
                    client.Open();
                    xmlServerConfig = client.GetConfiguration();
                }
                finally
                {
                    client.SafeClose();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer GetServerConfiguration");
                xmlServerConfig = string.Empty;
                return false;
            }
        }


        #endregion

        #region server browser

        /// <summary>
        /// Minimum version named in the browser error messages; IsV4 is what actually enforces it.
        /// </summary>
        public static string MinServerVersionForServerBrowser
        {
            get { return "4.0"; }
        }

        /// <summary>
        /// Needs both a finished InitServer and a version of at least 4.0.0, or an unknown version,
        /// which IsV4 treats as V4.
        /// </summary>
        public bool IsServerBrowserSupported
        {
            get { return IsInitialized && IsV4; }
        }

        /// <summary>
        /// Starts a background drive load unless one is already running or browsing is not
        /// supported. With a callback, the loaded roots are passed on without a second reload, even
        /// if they turn out empty.
        /// </summary>
        public void PreloadDrives(LoadRootsCallback callback = null)
        {
            if (!IsServerBrowserSupported)
                return;

            if (Interlocked.CompareExchange(ref bLoadingDrives, 1, 0) == 0)
            {
                Task.Factory.StartNew(LoadDrives).ContinueWith(task =>
                    {
                        bLoadingDrives = 0;
                        var cb = callback;
                        if (cb != null)
                            LoadRootsAsync(cb, false);
                    });
            }
        }
        /// <summary>
        /// Gets the cached browse client for this instance and replaces drivesOnServer with its
        /// drive list. On any error the list is emptied, and the channel is closed afterwards in
        /// every case.
        /// </summary>
        private void LoadDrives()
        {
            try
            {
                browseClient = ((ServerBrowseClient)CachedClientFactory.CreateCachedClient<ICCServerBrowse>(browseClientId, Host));
                if (browseClient != null)
                    drivesOnServer = browseClient.GetDrives();
                else
                    drivesOnServer.Clear();
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer LoadDrives");
                drivesOnServer.Clear();
            }
            finally
            {
                if (browseClient != null)
                    browseClient.CloseChannel();
            }
        }

        public void LoadRootsAsync(LoadRootsCallback callback)
        {
            LoadRootsAsync(callback, true);
        }

        /// <summary>
        /// Delivers ServerRoots to the callback on a background task. A fault or cancellation gives
        /// Succeeded false. With reloadIfEmpty, a null or empty result triggers PreloadDrives,
        /// which calls back here with reloadIfEmpty false, so at most one reload happens.
        /// </summary>
        private void LoadRootsAsync(LoadRootsCallback callback, bool reloadIfEmpty)
        {
            if (!IsServerBrowserSupported)
                throw new Exception(string.Format("IServerBrowser functionality is only available for a server version {0} or higher", MinServerVersionForServerBrowser));

            Task.Factory.StartNew(LoadRoots).ContinueWith(task =>
            {
                var cb = callback;
                if (cb != null)
                {
                    var result = new ServerRoots();
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        result.Succeeded = false;
                    }
                    else
                    {
                        var roots = task.Result;
                        if (roots == null || (reloadIfEmpty && roots.Count == 0))
                        {
                            PreloadDrives(cb);
                            return;
                        }
                        result.Succeeded = true;
                        result.Roots = roots;
                    }
                    cb(result);
                }
            });
            
        }
        /// <summary>
        /// Waits for a running drive load in 500 ms steps, up to the 30 s timeout (about 60 polls),
        /// and throws when it is still running or no list exists.
        /// </summary>
        private List<ServerBrowseItem> LoadRoots()
        {
            long t0 = DateTime.Now.Ticks;
            while (bLoadingDrives != 0 && DateTime.Now.Ticks - t0 < LoadingDrivesTimeOutTicks)
                Parallellism.Delay(500).Wait();
            if (bLoadingDrives != 0)
                throw new Exception("Loading drives timeout exceeded.");

            if (drivesOnServer == null)
                throw new Exception("No drives loaded");

            // Only ready drives are listed, labelled as the drive name plus the volume label in
            // parentheses when there is one. For example, name "D:\" with label "Video" gives "D:\
            // (Video)", and the item's path is the drive root.
            return drivesOnServer
                .Where(drive => drive.IsReady)
                .Select(drive => new ServerBrowseItem(ServerBrowseItemType.Drive, string.Format("{0}{1}", drive.Name, 
                    string.IsNullOrEmpty(drive.VolumeLabel) ? string.Empty : string.Format(" ({0})", drive.VolumeLabel)), drive.Root))
                .ToList();
        }

        /// <summary>
        /// Returns the folder names under path, sorted, as directory items whose paths are built
        /// with Path.Combine. For example, "D:\" with "Rec" gives "D:\Rec". Any failure, including
        /// an unsupported server, is logged silently and returns null.
        /// </summary>
        public List<ServerBrowseItem> LoadSubFolders(string path)
        {
            try
            {
                if (!IsServerBrowserSupported)
                    throw new Exception(string.Format("IServerBrowser functionality is only available for a server version {0} or higher", MinServerVersionForServerBrowser));

                if (string.IsNullOrEmpty(path))
                    throw new Exception("Empty path received");

                browseClient = ((ServerBrowseClient)CachedClientFactory.CreateCachedClient<ICCServerBrowse>(browseClientId, Host));

                var directories = browseClient.GetDirectories(path);
                if (directories == null)
                {
                    throw new Exception(string.Format("Could not find any drives for path <<{0}>>", path));
                }

                directories.Sort();

                return directories.Select(dir => new ServerBrowseItem(ServerBrowseItemType.Directory, dir, Path.Combine(path, dir))).ToList();
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer LoadSubFolders");
                return null;
            }
            finally
            {
                if (browseClient != null)
                    browseClient.CloseChannel();
            }
        }

        /// <summary>
        /// Returns false for an empty path, an unsupported server or any error, so false does not
        /// always mean the folder is missing.
        /// </summary>
        public bool DirectoryExists(string path)
        {
            try
            {
                if (!IsServerBrowserSupported)
                    throw new Exception(string.Format("IServerBrowser functionality is only available for a server version {0} or higher", MinServerVersionForServerBrowser));

                if (string.IsNullOrEmpty(path))
                    return false;

                browseClient = ((ServerBrowseClient)CachedClientFactory.CreateCachedClient<ICCServerBrowse>(browseClientId, Host));
                return browseClient.DirExists(path);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer DirectoryExists");
                return false;
            }
            finally
            {
                if (browseClient != null)
                    browseClient.CloseChannel();
            }
        }

        /// <summary>
        /// The blocking browse call runs on the thread pool. Any failure, including the
        /// precondition checks, is logged silently and returns null.
        /// </summary>
        public async Task<ServerStorageInfo> GetDiskFreeSpaceAsync(string location)
        {
            try
            {
                if (!IsServerBrowserSupported)
                    throw new Exception(string.Format("IServerBrowser functionality is only available for a server version {0} or higher", MinServerVersionForServerBrowser));

                if (string.IsNullOrEmpty(location))
                    throw new Exception("No location passed");

                return await Task.Run(() => 
                    {
                        browseClient = ((ServerBrowseClient)CachedClientFactory.CreateCachedClient<ICCServerBrowse>(browseClientId, Host));
                        return browseClient.GetStorageInfo(location);
                    });
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer GetDiskFreeSpace");
                return null;
            }
            finally
            {
                if (browseClient != null)
                    browseClient.CloseChannel();
            }
        }

        /// <summary>
        /// Same pattern as GetDiskFreeSpaceAsync, but it asks for video storage information for
        /// location.
        /// </summary>
        public async Task<VideoStorageInfo> GetVideoDiskInfoAsync(string location)
        {
            try
            {
                if (!IsServerBrowserSupported)
                    throw new Exception(string.Format("IServerBrowser functionality is only available for a server version {0} or higher", MinServerVersionForServerBrowser));

                if (string.IsNullOrEmpty(location))
                    throw new Exception("No location passed");

                return await Task.Run(() =>
                {
                    browseClient = ((ServerBrowseClient)CachedClientFactory.CreateCachedClient<ICCServerBrowse>(browseClientId, Host));
                    return browseClient.GetVideoStorageInfo(location);
                });
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer GetVideoDiskInfoAsync");
                return null;
            }
            finally
            {
                if (browseClient != null)
                    browseClient.CloseChannel();
            }
        }

        /// <summary>
        /// The precondition errors are only logged, and the callback is never called in that case.
        /// Otherwise the callback gets the filter and a list: null after a fault or cancellation,
        /// and empty when the server returns null.
        /// </summary>
        public void GetFilesInFolderAsync(string path, string filter, LoadFilesCallback callback)
        {
            try
            {
                if (!IsServerBrowserSupported)
                    throw new Exception(string.Format("IServerBrowser functionality is only available for a server version {0} or higher", MinServerVersionForServerBrowser));

                if (string.IsNullOrEmpty(path))
                    throw new Exception("Empty path received");
                
                Task.Factory.StartNew(state =>
                {
                    // path and filter arrive as the task state in that order: index 0 is the
                    // folder, index 1 is the filter.
                    var pairs = (string[])state;                    
                    try
                    {
                        browseClient = ((ServerBrowseClient)CachedClientFactory.CreateCachedClient<ICCServerBrowse>(browseClientId, Host));
                        return browseClient.GetFilesInFolder(pairs[0], pairs[1]);
                    }
                    finally
                    {
                        if (browseClient != null)
                            browseClient.CloseChannel();
                    }
                }, new[]{path, filter}).ContinueWith(task =>
                    {
                        var cb = callback;
                        if (cb != null)
                        {
                            var results = new List<ServerFileInfo>();
                            if (task.IsFaulted || task.IsCanceled)
                            {
                                results = null;
                            }
                            else
                            {
                                results = task.Result ?? new List<ServerFileInfo>();
                            }
                            cb(filter, results);
                        }
                    });
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer GetFilesInFolder");
            }
        }

        /// <summary>
        /// Requires the RetrieveFile capability, filled in by InitCapabilities, and a non-empty
        /// path. Any failure is logged silently and returns null instead of a stream.
        /// </summary>
        public Stream DownloadFile(string path)
        {
            try
            {
                if (capabilities == null || !capabilities[(int)ServerCapability.RetrieveFile])
                {
                    string err = "IRetrievefile ";
                    // The error text names major.minor when the version is loaded, and uses a
                    // generic wording otherwise.
                    if (ServerVersionLoaded)
                        err += string.Format(" functionality is not available for server version {0}.{1}", serverVersion[0], serverVersion[1]);
                    else
                        err += " functionality is not available for this server version.";

                    throw new Exception(err);
                }

                if (string.IsNullOrEmpty(path))
                    throw new Exception("Empty path received");

                try
                {
                    fileRetrieveClient = ((FileRetrieveClient)CachedClientFactory.CreateCachedClient<ICCFileRetrieve>(fileRetrieveClientId, Host));
                    return fileRetrieveClient.RetrieveFile(path);
                }
                finally
                {
                    if (fileRetrieveClient != null)
                        fileRetrieveClient.CloseChannel();
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer DownloadFile");
                return null;
            }
        }

        #endregion

        #region DiagnoseV2

        /// <summary>
        /// Maps each diagnose request to the handlers that want its results; a request is polled
        /// while at least one handler is registered for it.
        /// </summary>
        private Dictionary<DiagnoseRequest,HashSet<IDiagnoseResponseHandler>> requestsDict;
        private object requestsLock = new object();
        /// <summary>
        /// One-shot timer, started with Timeout.Infinite as its period. OnRequestsTimerElapsed
        /// creates a new one after each round.
        /// </summary>
        private System.Threading.Timer requestsTimer;
        /// <summary>
        /// Poll delay in milliseconds. SetRequests can only lower it, except on the first call,
        /// which sets it whatever the value.
        /// </summary>
        private int interval = DEFAULT_INTERVAL;
        private const int DEFAULT_INTERVAL = 1000;
        private object intervalLock = new object();
        /// <summary>
        /// Adds handler to each request's set; duplicates are ignored by the set check. The timer
        /// is restarted only when none exists or updateTime is shorter than the current interval.
        /// For example, with 1000 ms a call with 500 restarts at 500 ms, and a later call with 2000
        /// changes nothing.
        /// </summary>
        public void SetRequests(DiagnoseRequest[] requests, int updateTime, IDiagnoseResponseHandler handler)
        {
            lock (requestsLock)
            {
                foreach (var request in requests)
                {
                    HashSet<IDiagnoseResponseHandler> handlers = null;
                    if (!requestsDict.TryGetValue(request, out handlers))
                    {
                        handlers = new HashSet<IDiagnoseResponseHandler>();
                        requestsDict[request] = handlers;
                    }
                    if (!handlers.Contains(handler))
                    {
                        handlers.Add(handler);
                    }
                }
            }
            lock (intervalLock)
            {
                if (requestsTimer == null || updateTime < interval)
                {
                    interval = updateTime;
                    if (requestsTimer != null)
                        requestsTimer.Dispose();
                    requestsTimer = new System.Threading.Timer(OnRequestsTimerElapsed, null, interval, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Removes the handler from every set, then deletes requests left with no handlers,
        /// iterating over a copied key list so the dictionary can change during the loop.
        /// </summary>
        public void ClearRequests(IDiagnoseResponseHandler handler)
        {
            if (requestsDict != null)
            {
                lock (requestsLock)
                {
                    var keys = requestsDict.Keys;
                    foreach (DiagnoseRequest key in keys)
                    {
                        HashSet<IDiagnoseResponseHandler> handlers = null;
                        if (requestsDict.TryGetValue(key, out handlers))
                        {
                            handlers.Remove(handler);
                        }
                    }
                    var keys2 = requestsDict.Keys.ToList();
                    foreach (DiagnoseRequest key in keys2)
                    {
                        if (requestsDict[key].Count == 0)
                        {
                            requestsDict.Remove(key);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends a single request through the cached diagnose provider and deserializes each
        /// returned byte array into an object. It returns an empty list when the server sent
        /// nothing, and null after an error.
        /// </summary>
        public async Task<List<object>> DoRequest(DiagnoseRequest request)
        {
            try
            {
                diagnoseProvider = ((CCDiagnoseProviderCached)CachedClientFactory.CreateCachedClient<ICCDiagnoseProvider>(diagnoseProviderId, Host));
                var r2 = new List<DiagnoseRequest>();
                r2.Add(request);
                var rsps = await diagnoseProvider.DoRequestAsync(r2);
                var objs = new List<object>();
                if (rsps != null)
                {
                    foreach (var rsp in rsps)
                        objs.Add(ObjectSerializer.ByteArrayToObject(rsp));
                }
                return objs;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CCServer DoRequest");
                return null;
            }
            finally
            {
                if (diagnoseProvider != null)
                    diagnoseProvider.CloseChannel();
            }
        }

        /// <summary>
        /// Copies requests and handler sets under the lock, so handlers can change while the
        /// awaited requests run. Each request is sent in turn, and every handler gets the request
        /// id and results, null on failure. The timer is re-armed at the end.
        /// </summary>
        private async void OnRequestsTimerElapsed(object state)
        {
            Dictionary<DiagnoseRequest, HashSet<IDiagnoseResponseHandler>> copy;
            lock (requestsLock)
            {
                copy = new Dictionary<DiagnoseRequest, HashSet<IDiagnoseResponseHandler>>(new SimpleDiagnoseRequestComparer());
                foreach (var kvp in requestsDict)
                {
                    var hashset = new HashSet<IDiagnoseResponseHandler>(kvp.Value);
                    copy.Add(kvp.Key, hashset);
                }
            }
            foreach (var req in copy.Keys)
            {
                var msgs = await DoRequest(req);
                foreach (var h in copy[req])
                {
                    h.HandleDiagnoseInfo(Name, req.RequestId, msgs);
                }
            }
            // The new timer uses the interval current at this moment, so an interval lowered
            // during the round applies to the next one.
            lock (intervalLock)
            {
                requestsTimer = new System.Threading.Timer(OnRequestsTimerElapsed, null, interval, Timeout.Infinite);
            }
        }




        #endregion

        #region ICamDiagnosticsMonitor implementation
        /// <summary>
        /// For this server's own Host on a V4 server, the first status update loads capabilities by
        /// a blocking request. Then every loaded camera whose Id matches a status camera takes that
        /// camera's name.
        /// </summary>
        public void UpdateStatus(string servername, CCStatus status)
        {
            if (servername.Equals(Host))
            {
                if (IsV4 && capabilities == null)
                    InitCapabilities();
            }    
            // Renaming is skipped for this update when Locker does not obtain the camera lock.
            using (Locker locker = Locker.AcquireLock(LoadingCamsLock, 0))
            {
                if (!locker.LockAcquired)
                    return;
                foreach (var camstatus in status.Cameras)
                {
                    foreach (var cam in cameras)
                    {
                        if(cam.Id==camstatus.Id)
                        {
                            cam.Name = camstatus.Name;
                            break;
                        }
                    }
                }
            }
        }

        public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
        {
        }

        /// <summary>
        /// Ignores other hosts, EupState 0 or 4, and cases where EupCC is at least BuildDays.
        /// Otherwise it shows grace-period messages depending on whether grace is active and how
        /// many days remain.
        /// </summary>
        public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
        {
            if (!Host.Equals(servername))
                return;
            if (licenseInfo.EupState == 0 || licenseInfo.EupState == 4 || licenseInfo.EupCC >= licenseInfo.BuildDays)
                return;

            // Only a change in grace days is handled. A dialog appears when at most 30 days remain
            // and this is the first report, the days are a multiple of 5, or fewer than 5 remain.
            // For example, 30 and 25 show, 27 does not, and 4 shows.
            if (licenseInfo.EupGraceActive && remainingDays != licenseInfo.EupGraceDays)
            {
                //do not pop up in case of long grace to avoid over use of the user.

                if (licenseInfo.EupGraceDays <= 30 &&
                    (remainingDays == 65535 || licenseInfo.EupGraceDays % 5 == 0 || licenseInfo.EupGraceDays < 5))
                //show 30,25,20,15,10 and then every day
                {
                    StringBuilder warn = licenseInfo.EupGraceDays > 0
                                             ?
                                                    new StringBuilder(string.Format(Properties.Resources.Warning_GraceDays, Host, licenseInfo.EupGraceDays))
                                             :
                                                    new StringBuilder(string.Format(Properties.Resources.Warning_GraceDays_Expired, Host));

                    warn.Append(" ").Append(Properties.Resources.Warning_GraceDays_ContactDealer);
                    DialogForm.ShowMessage(Program.Base, warn.ToString(), true);
                }

                // Stored even when no dialog was shown, so the same day count is not evaluated
                // again.
                remainingDays = licenseInfo.EupGraceDays;
            }


            else if (!licenseInfo.EupGraceActive)
            {
                // When grace is not active but days are available, the activation question is
                // asked only once per instance. A Yes sends the ActivateGrace request without
                // waiting for its result.
                if (licenseInfo.EupGraceDays > 0 && bShowActivateGrace)
                {
                    bShowActivateGrace = false;
                    if (DialogForm.ShowYesNo(Program.Base, string.Format(Properties.Resources.Warning_GraceDays_Activate.Replace(@"\r\n", "\r\n"), Name), true, false) == ExtendedDialogResult.Yes)
                    {

                        DoRequest(new DiagnoseRequest(CCDiagnoseType.ActivateGrace, -1));
                    }
                }
                else
                    if (licenseInfo.EupGraceDays <= 0)
                    {
                        // With grace inactive and no days left, the expired warning is shown on
                        // each license update that gets this far.
                        StringBuilder warn = new StringBuilder(string.Format(Properties.Resources.Warning_GraceDays_Expired, Name));
                        warn.Append(" ").Append(Properties.Resources.Warning_GraceDays_ContactDealer);
                        DialogForm.ShowMessage(Program.Base, warn.ToString(), true);

                    }
            }
        }

        /// <summary>
        /// These monitor callbacks are empty: this class does not act on client info, connection
        /// loss or camera statistics.
        /// </summary>
        public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
        {
            
        }

        public void ConnectionLost(string servername)
        {
            
        }

        public void UpdateCameraStatistics(List<byte[]> diagnostics)
        {
            
        }

        public List<DiagnoseRequest> GetCameraStatisticsRequests()
        {
            return null;
        }

        public bool MonitorCameraStatus
        {
            get { return false; }
        }

        public bool MonitorCameraStatusOnly
        {
            get { return false; }
        }

        public string CameraIdToMonitor { get { return null; } }

        /// <summary>
        /// License monitoring is the only flag set to true, so SetLicenseInfo receives data while
        /// camera, client and statistics monitoring stay off.
        /// </summary>
        public bool MonitorLicense
        {
            get { return true; }
        }

        public bool MonitorClientsInfo
        {
            get { return false; }
        }

        public bool MonitorCameraStatistics
        {
            get { return false; }
        }

        public bool MonitorRtspClientsInfo
        {
            get { return false; }
        }

        /// <summary>
        /// Set to true in the constructor and before registering with CamDiagnosticsHelper; this
        /// class never resets it.
        /// </summary>
        public bool ForceUpdate { get; set; }

        #endregion
    }


}
