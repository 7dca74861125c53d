  /*
   * Starts up and reloads a server configuration view model. An interlocked-guarded background
   * task reads the server version, camera types and capture status. It then sends session setup
   * and configuration loading to the UI thread through the form invoker, falling back to the
   * calling thread when that invoke fails. A second background task loads the configuration under
   * serverConfigLock, and its continuation rebuilds the section view models, camera view models
   * and tree nodes before re-enabling the editing flags. Integer flags changed through Interlocked
   * are shared by these tasks, timer callbacks and the UI, and the same flags decide when tree
   * nodes show the progress animation instead of their normal image.
   */
  using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Timers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Description;

using DevExpress.XtraTreeList;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.Utils;

using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.View.velveNor;
using qualelia.CaptureCAM.Properties;


namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public partial class ServerConfigViewmodel : BaseBindingObject,
                                         TreeList.IVirtualTreeListData,
                                         CameraConfig.IOnvifLoaderMonitor,
                                         Util.IProgress
    {

        #region public
        /// <summary>
        /// Returns the tree to its disconnected state: the version is cleared, the root nodes are
        /// shown and editing is enabled. With bResetOnStop true, the user list is rebuilt around
        /// the logged-in user and the user node is hidden before the tree is refreshed. InitOnUi
        /// calls it this way when the server is neither online nor hard-stopped.
        /// </summary>
        public void Reset(bool bResetOnStop)
        {
            // Both flags are dropped first, so no live-view refresh or configure buttons are
            // offered while the server state is unknown.
            RefreshLiveViewTree = false;
            ServerIsReadyToConfigure = false;
            server.ClearVersion();

            this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot].ShowNode = true;
            this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot].ShowAll();
            this[ConfigTree.ConfigTreeNodeTypes.CameraConfigRoot].ShowNode = true;
            this[ConfigTree.ConfigTreeNodeTypes.SACRoot].ShowNode = true;

            IsEditMode = true;

            if (bResetOnStop)
            {
                //reset users since no server is running
                CCUser curUser = userMgmtVm.LoggedInUser;
                // The logged-in user is read before the reset and handed to ResetInitUser, so the
                // rebuilt user list is built around that same user.
                userMgmtVm.ResetInitUser(curUser);
                // The user-management node stays hidden until DoInit sees a running server and
                // sets ShowNode again.
                userMgmtVm.ShowNode = false;
                //Focus On service state
                this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot].ShowChildNode(ConfigTree.ConfigTreeNodeTypes.ServiceStatus);
                // Passing true, true redraws the tree in its initial state and focuses the first
                // node.
                UpdateConfigTree(true, true);
            }
            else
            {
                //Focus On service state
                this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot].ShowChildNode(ConfigTree.ConfigTreeNodeTypes.ServiceStatus);
            }
        }

        /// <summary>
        /// Starts an asynchronous initialisation unless one is already running. The CompareExchange
        /// moves iIsInitializing from 0 to 1 for the winning caller, and any call made while it is
        /// 1 returns at once. Only InitFinished clears the flag.
        /// </summary>
        public void InitServerConfig(bool reconnect)
        {
            if (Interlocked.CompareExchange(ref iIsInitializing, 1, 0) == 1) { return; }
          
            IsRestarting = false;

            // DoInit runs on a pool thread with reconnect boxed as its state. The plain
            // ContinueWith runs InitFinished whether DoInit completes or throws, so the guard flag
            // is released in both cases.
            Task.Factory.StartNew(DoInit, reconnect).ContinueWith(InitFinished);
            // Refreshes the tree right away on the calling thread, so the service root can show
            // the progress image while DoInit works.
            UpdateConfigTree(true, true);
        }

        private void DoInit(object state)
        {
            UpdateConfigTree(true, true);

            bool reconnect = (bool)state;

            int serverMajor = 0;
            int serverMinor = 0;
            int serverBuild = 0;

            // A missing server or a failed version query ends initialisation early: the camera
            // type list is emptied, the service status node is focused and the status is set to
            // unknown. The three version numbers stay 0 on this path but are not used.
            if (server == null || !server.GetVersion(reconnect, ctsDispose.Token, out serverMajor, out serverMinor, out serverBuild))
            {
                CameraTypes = new List<CamConfigType>();
                this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot].ShowChildNode(ConfigTree.ConfigTreeNodeTypes.ServiceStatus);
                //Regular GUI update
                IFormInvoker formInvoker = serverConfigControl;
                if (formInvoker != null)
                {
                    bool guiSuccess = false;
                    // The status change is sent to the UI thread. When SafeInvoke reports no
                    // success, the next line sets the status on this pool thread instead, so it is
                    // not left at its old value.
                    ExtensionMethods.SafeInvoke(formInvoker,
                            new Action(() =>
                                          {
                                              ServiceStatus = CCServiceStatus.SERVICE_STATUS_UNKNOWN;
                                          }),
                            out guiSuccess);

                    if (!guiSuccess) { ServiceStatus = CCServiceStatus.SERVICE_STATUS_UNKNOWN; }
                }
                UpdateConfigTree(true, true);
                return;
            }


            // Only a reconnect preloads the drives; a first connection skips this step.
            if (reconnect)
            {
                server.PreloadDrives(null);
            }

            // Builds the displayed version string. For example, major 4, minor 2 and build 17 give
            // "v4.2.17". InitOnUi raises the property change for it later.
            _ServerVersion = string.Format("v{0}.{1}.{2}", serverMajor, serverMinor, serverBuild);
            
            // The licence information depends on whether the server is V4, so it is initialised
            // after the version query has succeeded.
            licenseInfo.Init(server.IsV4);

            //don't use Utility Assembly as format is different
            CameraTypes = AllCameraTypes.Select(ct => new CamConfigType(ct, serverMajor, serverMinor)).ToList();

            // A null capture status or a stopped server skips user and UI initialisation.
            // serverRunning then stays false, which hides the user-management node further down.
            CCStatus capState = server.GetCaptureStatus();

            bool serverRunning = false;

            if (capState != null && !server.ServerIsStopped)
            {
                // A first connection runs the full user initialisation, while a reconnect only
                // re-initialises.
                if (!reconnect)
                {
                    userMgmtVm.Init();
                }
                else
                {
                    userMgmtVm.ReInit();
                }

                IFormInvoker formInvoker = serverConfigControl;
                bool guiSuccess = false;
                // Without a form invoker, InitOnUi is skipped entirely and serverRunning stays
                // false.
                if (formInvoker != null)
                {
                    bool changesFinished = false;
                    // InitOnUi is sent to the UI thread because it opens the config session, may
                    // show dialogs and starts the configuration load. Its result reports whether
                    // the server is online or hard-stopped. If the invoke does not succeed,
                    // InitOnUi is run directly on this thread.
                    serverRunning = ExtensionMethods.SafeInvoke(formInvoker, false,
                                    new Func<CCStatus, bool>(InitOnUi),
                                    out changesFinished, out guiSuccess, capState);

                    if (!guiSuccess)
                    {
                        serverRunning = InitOnUi(capState);
                    }
                }
            }

            this[ConfigTree.ConfigTreeNodeTypes.CameraConfigRoot].ShowNode = true;
            // The user node is shown only when InitOnUi reported a running server.
            userMgmtVm.ShowNode = serverRunning;
            this[ConfigTree.ConfigTreeNodeTypes.SACRoot].ShowNode = true;

            UpdateConfigTree();
        }

        /// <summary>
        /// Opens a new config session, starts the background configuration load and stores the
        /// capture status. It then uses the run state to decide whether the configure buttons are
        /// offered. Online and hard-stop both count as started and return true; any other state
        /// resets the view and returns false.
        /// </summary>
        private bool InitOnUi(CCStatus captureState)
        {
            InitSession(false);
            LoadServerConfiguration(false);
            CaptureStatus = captureState;

            RaisePropertyChanged(ServerVersionPropName);

            if (captureState.CheckRunStatus(ServerRunState.SERVER_STATE_ONLINE, server.IsV4) ||
                captureState.CheckRunStatus(ServerRunState.SERVER_STATE_HARDSTOP, server.IsV4))
            {
                //this will decide which buttons to display
                ServerIsReadyToConfigure = true;
                return true;        //server is started
            }
                
            //server not running -> reset gui
            Reset(true);
            return false;
        }

        /// <summary>
        /// Continuation of DoInit, run after it finishes in any state. Clearing iIsInitializing
        /// here lets the next InitServerConfig call start. InitServiceState may then block this
        /// pool thread until the services have loaded.
        /// </summary>
        private void InitFinished(Task t)
        {
            //somehow, in some cases where we don't try to reconnect, the isInit callback is never called
            //  so reset to false here
            Interlocked.Exchange(ref iIsInitializing, 0);
            InitServiceState();
        }

        /// <summary>
        /// Stores the control that later calls are sent through, then refreshes the tree. The
        /// Exchange lets InitCamControls run only when iCamControlsCreated is 0.
        /// LoadServerConfiguration resets it to 0, and its continuation creates the controls again.
        /// </summary>
        public void InitView(ServerConfigControl parent)
        {
            serverConfigControl = parent;
            UpdateConfigTree(true, true);

            if (Interlocked.Exchange(ref iCamControlsCreated, 1) == 0)
            {
                parent.InitCamControls();
            }
        }

        /// <summary>
        /// Copies the cached service status and access-denied flag to the bound properties, but
        /// only when one of them differs. If the server is still loading its services, the wait
        /// handle is polled in 100 ms slices. A cancel on ctsDispose during disposal ends that wait
        /// without applying the cache.
        /// </summary>
        private void InitServiceState()
        {
            if (server != null)
            {
                if (ServiceStatusCached != ServiceStatus ||
                    ServiceAccessDenied != ServiceAccessDeniedCached)
                {
                    System.Threading.WaitHandle serviceHasLoaded = server.IsLoadingServicesWaitHandle;
                    if (serviceHasLoaded != null)
                    {
                        while (!serviceHasLoaded.WaitOne(100))
                        {
                            if (ctsDispose.IsCancellationRequested) { return; }
                        }
                    }

                    SetServiceStateFromCache();
                }
            }
        }

        /// <summary>
        /// Tries to apply the cached values on the UI thread by invoking this same method through
        /// the form invoker. A successful invoke means the nested call has run, so this call
        /// returns. Without an invoker, or when the invoke fails, the values are assigned on the
        /// current thread.
        /// </summary>
        private void SetServiceStateFromCache()
        {
            IFormInvoker formInvoker = serverConfigControl;
            bool guiSuccess = false;
            if (formInvoker != null)
            {
                ExtensionMethods.SafeInvoke(formInvoker, new Action(SetServiceStateFromCache), out guiSuccess);
            }

            if (guiSuccess) { return; } //endless loop!

            ServiceStatus = ServiceStatusCached;
            ServiceAccessDenied = ServiceAccessDeniedCached;
        }

        /// <summary>
        /// Moves focus to the service root when the new status is hard-stop or online; other states
        /// leave the focus where it is.
        /// </summary>
        public void InitServerStateChanged(CCServiceStatus status, ServerConfigControl parentControl)
        {
            if (status == CCServiceStatus.SERVICE_STATUS_HARDSTOP ||
                status == CCServiceStatus.SERVICE_STATUS_ONLINE)
            {
                parentControl.FocusNode(this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot], true);
            }
        }

        /// <summary>
        /// Opens, reuses or closes the configuration session. With reuseSession false, any existing
        /// session is disposed first. A user with configuration rights either keeps an existing
        /// session and only updates its user name, or opens a new one. A user without rights ends
        /// with no session in both modes.
        /// </summary>
        private void InitSession(bool reuseSession)
        {
            if (!reuseSession)
            {
                //close session if any...
                DisposeConfigSession();
            }

            //it's possible that we don't have configuration rights
            if (userMgmtVm.HasConfigurationRights)
            {
                if (reuseSession && HasConfigSession)
                {
                    // The handler is read once into a local, so the null check and the call use
                    // the same reference.
                    ServerConfigSessionCallback cb = ConfigSessionHandler;
                    if (cb != null)
                    {
                        cb.ChangeUserName(userMgmtVm.GetUserLoginOrDefault());
                    }
                    return;
                }

                ServerConfigSessionCallback cfgCallback = new ServerConfigSessionCallback();
                CCConfigSessionData sessionData = null;
                // The new callback is stored only when opening succeeds and the server also
                // reports success. A refusal disposes the session state and shows the server's
                // message followed by the session-locked text. A failed open disposes the session
                // state without a message.
                if (cfgCallback.OpenConfigSession(ServerName, userMgmtVm.GetUserLoginOrDefault(), out sessionData))
                {
                    if (sessionData.IsSuccess)
                    {
                        ConfigSessionHandler = cfgCallback;
                    }
                    else
                    {
                        DisposeConfigSession();

                        string message = sessionData.Message + "\r\n" + Resources.ServerConfiguration_SessionLocked;
                        DialogForm.ShowMessage(Program.Base, message, true);
                    }
                }
                else
                {
                    DisposeConfigSession();
                }
            }
            else
            {
                if(reuseSession) { DisposeConfigSession(); } //also dispose if reuseSession is true
            }
        }

        /// <summary>
        /// Builds the four root nodes of the configuration tree in display order: service, camera
        /// configuration, SAC and the user-management view model. If a constructor throws, the
        /// error is logged without a dialog and treeConfiguration keeps its previous value.
        /// </summary>
        private void CreateTree()
        {
            try
            {
                treeConfiguration = new List<IConfigTreeNode>()
                {
               new ConfigTree.ServerConfigTreeNode(this,ConfigTree.ConfigTreeNodeTypes.ServiceRoot, OnServerStateSelectionClicked),
               new ConfigTree.ServerConfigTreeNode(this,ConfigTree.ConfigTreeNodeTypes.CameraConfigRoot, OnGlobalCameraClicked),
               new ConfigTree.ServerConfigTreeNode(this,ConfigTree.ConfigTreeNodeTypes.SACRoot),
               userMgmtVm
                };
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "ServerConfigViewmodel CreateTree");
            }
        }

        /// <summary>
        /// Chooses the image index for a tree node type. It returns -1, meaning no image, when
        /// there is no server or the type is not listed. While the related load runs, it returns
        /// the current frame of the shared progress animation. Otherwise each section returns one
        /// index when it has pending changes or no view model yet, and another once it is settled.
        /// </summary>
        public int GetBaseTreeNodeImage(ConfigTree.ConfigTreeNodeTypes type)
        {
            if(server==null) {return -1;}

            if (type == ConfigTree.ConfigTreeNodeTypes.ServiceRoot)
            {
                // Loading services, initialising or restarting each show the animation on the
                // service root.
                if (IsLoadingServices || IsInitializing || IsRestarting)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }

                bool canStart, canStop, hasService;
                // An available service returns one of two indices, depending on whether it can
                // still be started. When it is unavailable, the result depends on whether a
                // service exists at all.
                if (server.ServiceIsAvailable(out canStart, out canStop, out hasService))
                {
                    if (!canStart) { return 21; /*service started*/ }
                    return 20;
                }

                if(!hasService)
                {
                    return 27;
                }
                
                return 26;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.CameraConfigRoot)
            {
                // The camera and SAC roots follow iIsLoadingConfig, while the section nodes below
                // follow iIsLoadingServerConfig. The load path in this class sets and clears both
                // flags together.
                if (iIsLoadingConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                return 23;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.SACRoot)
            {
                if (iIsLoadingConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                return 23;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.PDAConfig)
            {
                 if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                if( pdaCommVm == null || pdaCommVm.HasPendingChanges)
                {
                    return 30;
                }
                return 29;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.SNMPServer)
            {
                 if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                if( snmpServerVm == null || snmpServerVm.HasPendingChanges)
                {
                    return 37;
                }
                return 36;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.RtspServerConfig)
            {
                 if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                if( rtspServerVm == null || rtspServerVm.HasPendingChanges)
                {
                    return 44;
                }
                return 43;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.SACLivePriorities)
            {
                if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                if (livePriorityVm == null || livePriorityVm.HasPendingChanges)
                {
                    return 39;
                }
                return 38;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.TimeSync)
            {
                 if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                if( ptpVm == null || ptpVm.HasPendingChanges)
                {
                    return 41;
                }
                return 40;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.GeneralCameraSettings)
            {
                if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                // GeneralCameraSettings and GeneralServerSettings use the same two indices.
                if (globalCameraVm == null || globalCameraVm.HasPendingChanges)
                {
                    return 42;
                }
                return 23;
            }
            else if (type == ConfigTree.ConfigTreeNodeTypes.GeneralServerSettings)
            {
                if (iIsLoadingServerConfig == 1)
                {
                    return ProgressThread.GetInstance().GetCurrentIndex(this);
                }
                if (generalSettingsVm == null || generalSettingsVm.HasPendingChanges)
                {
                    return 42;
                }
                return 23;
            }
            
            return -1;
        }

        /// <summary>
        /// Reports whether any part of the tree is still loading; while disposing it always answers
        /// false. When the lock on camConfigCollectionLock is not acquired, the collection is
        /// treated as still loading instead of being inspected.
        /// </summary>
        private bool IsLoadingSettingsControlInTree()
        {
            if(isDisposing) {return false;}

            if (iIsLoadingConfig != 0) { return true; }
            using (var lck = Locker.AcquireLock(camConfigCollectionLock, 0))
            {
                if (!lck.LockAcquired) { return true; }

                if (cameraConfigurationCollection != null)
                {
                    if (cameraConfigurationCollection.Values.Any(camVm => camVm != null && (camVm.IsLoadingSettings || camVm.IsLoading))) { return true; }
                }
            }

            if (userMgmtVm != null && userMgmtVm.IsLoading)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts a repeating 250 ms timer, four ticks per second, that steps the reboot image
        /// index. A second call while the timer exists does nothing, so StopRebootTimer must run
        /// before a new timer can start.
        /// </summary>
        public void StartRebootTimer()
        {
            if (tmrRebootIndex != null) { return; }
            tmrRebootIndex = new System.Timers.Timer();
            tmrRebootIndex.AutoReset = true;
            tmrRebootIndex.Interval = 250;
            tmrRebootIndex.Elapsed += new ElapsedEventHandler(tmrRebootIndex_Elapsed);
            tmrRebootIndex.Start();
        }

        private void tmrRebootIndex_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Steps iRebootIndex through the range from firstRebootIndex to lastRebootIndex. When
            // it equals lastRebootIndex, the CompareExchange sets it back to firstRebootIndex and
            // the tick ends; otherwise it is incremented. For example, with a range of 10 to 12
            // starting at 10, the ticks give 11, 12, 10, 11 and so on.
            if (Interlocked.CompareExchange(ref iRebootIndex, firstRebootIndex, lastRebootIndex) == lastRebootIndex) { return; }
            Interlocked.Increment(ref iRebootIndex);
            // The tree refresh redraws the node with the new index; it is skipped while disposing.
            if (!isDisposing) { UpdateConfigTree(); }
        }

        public void StopRebootTimer()
        {
            if (tmrRebootIndex != null)
            {
                // The handler is removed before Dispose and the field is cleared, which lets
                // StartRebootTimer create a fresh timer later.
                tmrRebootIndex.Elapsed -= tmrRebootIndex_Elapsed;
                tmrRebootIndex.Dispose();
                tmrRebootIndex = null;
            }
        }

        /// <summary>
        /// Receives progress frames from ProgressThread. If the previous frame is still being
        /// handled, iProgressBusy drops the new one instead of queueing it. The finally block frees
        /// the flag even if the control update throws.
        /// </summary>
        public void ProgressChanged(int currIndex)
        {
            if (Interlocked.Exchange(ref iProgressBusy, 1) == 0)
            {
                try
                {
                    ServerConfigControl control = serverConfigControl;
                    if (control != null)
                    {
                        control.UpdateProgressChanged(currIndex);
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref iProgressBusy, 0);
                }
            }
        }


        public int ImageIndexOffset { get { return 3; } }

        /// <summary>
        /// Registers this object with the shared ProgressThread so that ProgressChanged is called;
        /// StopProgressMonitor removes it again.
        /// </summary>
        public void StartProgressMonitor()
        {
            ProgressThread.GetInstance().Subscribe(this);
        }

        public void StopProgressMonitor()
        {
            ProgressThread.GetInstance().UnSubscribe(this);
        }

        /// <summary>
        /// Starts loading the configuration from the server or, with bFromFile, from a file the
        /// user picks; cancelling the dialog returns before any state changes. The dialog runs
        /// before the loading guard, so a load requested during another one still shows the dialog
        /// and then returns. The winning caller sets both loading flags, resets evLoadingFinished,
        /// disables adding, applying and changing, and clears the current configuration.
        /// </summary>
        public void LoadServerConfiguration(bool bFromFile)
        {
            string filename = null;

            if (bFromFile)
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = Resources.FileFilter_ServerConfig;
                    dlg.CheckFileExists = true;
                    dlg.Multiselect = false;
                    if (dlg.ShowDialog() != DialogResult.OK) { return; }

                    filename = dlg.FileName;
                }
            }

            if (isDisposing || Interlocked.CompareExchange(ref iIsLoadingConfig, 1, 0) != 0) { return; }

            Interlocked.Exchange(ref iIsLoadingServerConfig, 1);
            evLoadingFinished.Reset();

            CanAddNewCamera = false;
            CanApplyConfiguration = false;
            CanChangeConfiguration = false;

            // Resetting this flag lets LoadServerConfigurationFinished create the camera controls
            // again for the new configuration.
            iCamControlsCreated = 0;

            ClearServerConfiguration(false);

            ServerConfigControl parent = serverConfigControl;
            if(parent!=null) { parent.StartWaitForLoading();  }

            // A null filename means load from the server. The continuation handles results, faults
            // and cancellation alike and always clears the loading flags in its finally block.
            Task<VideoServerConfiguration>.Factory.StartNew(DoLoadServerConfiguration, filename).ContinueWith(LoadServerConfigurationFinished);
        }

        /// <summary>
        /// Runs on a pool thread with serverConfigLock held for the whole load. A failed lock
        /// throws, so the task faults and the continuation shows the error form. From a file, the
        /// file contents overwrite a default configuration and any error becomes a fault. From the
        /// server, the XML is deserialised and only valid members are copied onto a default
        /// configuration; errors are logged and null is returned.
        /// </summary>
        private VideoServerConfiguration DoLoadServerConfiguration(object state)
        {
            using (Locker serverCfgLocker = Locker.AcquireLock(serverConfigLock))
            {
                if (!serverCfgLocker.LockAcquired) { throw new Exception("Unable to lock serverConfigLock in DoLoadServerConfiguration"); }

                if (server == null || isDisposing) { return null; }

                bool isV4 = server.IsV4;
                
                string xmlconfig = string.Empty;
                
                if(state!=null) //load from file
                {
                    serverConfiguration = VideoServerConfiguration.CreateDefaultConfiguration(isV4);
                    
                    serverConfiguration.LoadFromFile(state.ToString(), isV4);
                    serverConfiguration.CreatedFromFile = true;
                    return serverConfiguration;
                }
                
                //load from server
                if (server.TryGetServerConfiguration(out xmlconfig))
                {
                    try
                    {
                        serverConfiguration = VideoServerConfiguration.CreateDefaultConfiguration(isV4);
                        VideoServerConfiguration.DeserializeFromXml(xmlconfig, isV4).CopyValidMembersTo(serverConfiguration);
                        serverConfiguration.CreatedFromFile = false;
                        return serverConfiguration;
                    }
                    catch (Exception e)
                    {
                        Logging.HandleSilent(e, "ServerConfigViewmodel InitServerConfiguration");
                        return null;
                    }
                }

                // Null is also returned when the server provides no configuration; the
                // continuation turns it into a load failure.
                return null;
            }
        }

        /// <summary>
        /// Continuation of the load task that turns the loaded configuration into view models. A
        /// fault, a cancellation or a null result is rethrown as an exception, so the catch below
        /// shows a single error form. A read-only configuration closes the session and informs the
        /// user before the sections are built.
        /// </summary>
        private void LoadServerConfigurationFinished(Task<VideoServerConfiguration> loadtask)
        {
            try
            {
                if (isDisposing) { return; }

                if (loadtask.IsFaulted) { throw loadtask.Exception; }
                if (loadtask.IsCanceled) { throw new Exception("The loadtask was canceled by user"); }

                VideoServerConfiguration serverCfg = loadtask.Result;
                if (serverCfg == null) { throw new Exception("The loadtask failed"); }

                if(serverCfg.ReadOnly)
                {
                    DisposeConfigSession();
                    DialogForm.ShowMessage(Program.Base, Resources.ServerConfiguration_ReadOnlyMode_Desc, true);
                }

                // The selected node decides which control is reloaded. Each section gets a new
                // view model from its part of serverCfg, but only the control for the currently
                // selected node is loaded again.
                ConfigTree.ServerConfigTreeNode currentNode = SelectedTreeNode as ConfigTree.ServerConfigTreeNode;

                generalSettingsVm = new GeneralServerSettingsViewModel(serverCfg.GeneralSettings, this);
                if (currentNode != null && currentNode.NodeType == ConfigTree.ConfigTreeNodeTypes.GeneralServerSettings)
                {
                    LoadGeneralSettingsControl(true);
                }

                pdaCommVm = new PDACommViewModel(serverCfg.PdaComm, this);
                if (currentNode != null && currentNode.NodeType == ConfigTree.ConfigTreeNodeTypes.PDAConfig)
                {
                    LoadPDACommControl(true);
                }

                snmpServerVm = new SNMPServerViewModel(serverCfg.Snmp, this);
                if (currentNode != null && currentNode.NodeType == ConfigTree.ConfigTreeNodeTypes.SNMPServer)
                {
                    LoadSNMPControl(true);
                }

                rtspServerVm = new RtspServerViewModel(serverCfg.RtspServerConfig, this);
                if (currentNode != null && currentNode.NodeType == ConfigTree.ConfigTreeNodeTypes.RtspServerConfig)
                {
                    LoadRtspServerControl(true);
                }

                livePriorityVm = new LivePriorityViewModel(serverCfg.LiveViewPriorities, this);
                if (currentNode != null && currentNode.NodeType == ConfigTree.ConfigTreeNodeTypes.SACLivePriorities)
                {
                    LoadLivePriorityControl(true);
                }

                ptpVm = new TimeSynchronizationViewModel(serverCfg.PTP, this);
                if (currentNode != null && currentNode.NodeType == ConfigTree.ConfigTreeNodeTypes.TimeSync)
                {
                    LoadTimeSyncControl(true);
                }

                globalCameraVm = new GlobalCameraSettingsViewModel(serverCfg.GlobalCameraSettings, this);
                // NodeType is tested as a bit mask, so selecting either the camera configuration
                // root or the general camera settings node reloads the global camera control.
                if (currentNode != null && 
                   (currentNode.NodeType & (ConfigTree.ConfigTreeNodeTypes.CameraConfigRoot | 
                    ConfigTree.ConfigTreeNodeTypes.GeneralCameraSettings)) != 0)
                {
                    LoadGlobalCameraControl(true);
                }

                List<CaptureCAM.CameraConfig> configuredCamerasOld = null;

                ConfigTree.ServerConfigTreeNode parentTreeNode = null;

                // Turns out that locking as a whole, would also lock the OnCameraConfigChanged which is
                //  triggered from the CameraConfigViewModels. Therefore, only lock the critical parts instead...

                using (var lck = Locker.AcquireLock(serverConfigLock))
                {
                    if (!lck.LockAcquired) { throw new Exception("Could not acquire lock"); }

                    parentTreeNode = this[ConfigTree.ConfigTreeNodeTypes.CameraConfigRoot];
                    if (parentTreeNode == null) { throw new Exception("CameraConfigRoot not found"); }

                    configuredCamerasOld = CurrentCamerasInConfig;
                }
                DisposeCameras();

                ServerConfigControl control = serverConfigControl;
                if (control != null && Interlocked.Exchange(ref iCamControlsCreated, 1) == 0)
                {
                    control.InitCamControls();
                }

                // When the camera list read under the lock is null, the rebuild of the cameras,
                // the frame rate total and the user-management update are all skipped.
                if (configuredCamerasOld != null)
                {
                    // The rebuilt collection is filled while camConfigCollectionLock is held;
                    // IsLoadingSettingsControlInTree treats the collection as busy during this
                    // block.
                    using (var lck = Locker.AcquireLock(camConfigCollectionLock, -1))
                    {
                        cameraConfigurationCollection = new Dictionary<Guid, CameraConfig.CameraConfigViewModel>();

                        bool cam_file = serverCfg.CreatedFromFile;

                        for (int i = 0; i < configuredCamerasOld.Count; i++)
                        {
                            // A cancel during disposal throws OperationCanceledException here. The
                            // catch below reports it through the error form, and the finally block
                            // still resets all flags.
                            ctsDispose.Token.ThrowIfCancellationRequested();
                            var cam = serverCfg.Cameras[i];
                            CameraConfig.CameraConfigViewModel camVm = new CameraConfig.CameraConfigViewModel(this, cam);

                            if (cam_file) //new camera from file -> is added since not on server
                            {
                                camVm.SetCameraIsAddedSafe(true);
                            }

                            // Each camera is registered with the PDA signal assignments and the
                            // RTSP view model, keyed into the collection by CamConfigVmId, added
                            // under the camera root and monitored. Dictionary.Add throws on a
                            // repeated id, which ends the loop in the catch.
                            pdaCommVm.SignalAssignments.SafeAdd(camVm);
                            rtspServerVm.SafeAdd(camVm);

                            cameraConfigurationCollection.Add(camVm.CamConfigVmId, camVm);
                            parentTreeNode.UpdateChildNode(camVm,true);
                            AttachMonitor(camVm);

                        }
                    }
                    // Runs once, after all cameras are in the collection.
                    this.CalculateTotalFrameRate();

                    //add cameraguids/name to usermanagement (if u have this right)
                    if(userMgmtVm!=null && userMgmtVm.UserMgmtIsEnabled)
                    {
                        // User management receives a copy of the camera list, and only when it is
                        // enabled.
                        userMgmtVm.RaiseOnCameraConfigurationChanged(new List<CaptureCAM.CameraConfig>(serverCfg.Cameras));
                    }
                }
            }
            catch (Exception e)
            {
                ExtensionMethods.HandleWithErrorForm(e, Resources.ServerConfiguration_LoadingCamsFailed, "ServerConfigViewmodel LoadServerConfigurationFinished");
            }
            finally
            {
                // Runs after both success and failure: the wait form closes, both loading flags
                // clear and evLoadingFinished releases any waiters. The binding flags are then set
                // through SetBindingPropSafe, so they change on the UI thread when possible.
                ServerConfigControl parent = serverConfigControl;
                if (parent != null) { parent.StopWaitForm(); }
                Interlocked.Exchange(ref iIsLoadingConfig, 0);
                Interlocked.Exchange(ref iIsLoadingServerConfig, 0);
                evLoadingFinished.Set();
                configIsCleared = false; //reset

                //server has stopped, variables might have been disposed, check
                //set these boolean properties in UI-Thread (then they're OK)
                SetBindingPropSafe(bCanAdd => CanAddNewCamera = bCanAdd, true);
                // On a V4 server, applying needs an open config session; other servers may always
                // apply.
                SetBindingPropSafe(bCanApply => CanApplyConfiguration = bCanApply, ((ConfigSessionHandler != null) || !ServerIsV4));
                SetBindingPropSafe(bCanChange => CanChangeConfiguration = bCanChange, true);
                // Editing requires visible config nodes. With user management enabled, it is
                // allowed only while user management is not yet initialised.
                SetBindingPropSafe(bIsAllowed => IsEditMode = bIsAllowed, userMgmtVm.ShowConfigNodes && (!userMgmtVm.UserMgmtIsEnabled || !userMgmtVm.IsInit));

                this[ConfigTree.ConfigTreeNodeTypes.ServiceRoot].ShowAll();
                UpdateConfigTree(true);
            }
        }

        /// <summary>
        /// Sets a bound flag on the UI thread, or on the current thread when there is no invoker or
        /// the invoke fails. iViewControlRefCount counts the calls in progress. isDisposing is
        /// checked again after the increment, so a disposal that began between the two checks skips
        /// the set.
        /// </summary>
        private void SetBindingPropSafe(Action<bool> setPropMethod, bool bPropValue)
        {
            if (setPropMethod == null || isDisposing) { return; }

            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing) { return; }
                IFormInvoker formInvoker = serverConfigControl;
                if (formInvoker != null)
                {
                    bool success = false;
                    ExtensionMethods.SafeInvoke(formInvoker, setPropMethod, out success, bPropValue);
                    if (success) { return; }
                }

                //when not on UI, just set properties on current thread
                setPropMethod(bPropValue);
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// update tree rootnodes if show-state is requested
        /// </summary>
        public void UpdateConfigTree()
        {
            UpdateConfigTree(false, false, null);
        }

        /// <summary>
        /// These overloads forward to the three-argument UpdateConfigTree, passing false for each
        /// flag not given and null as the node to focus.
        /// </summary>
        public void UpdateConfigTree(bool bInitialState)
        {
            UpdateConfigTree(bInitialState, false, null);
        }

        public void UpdateConfigTree(bool bInitialState, bool bFocusFirstNode)
        {
            UpdateConfigTree(bInitialState, bFocusFirstNode, null);
        }

        public void UpdateConfigTree(IConfigTreeNode nodeToFocus)
        {
            // Only the node to focus is passed on; both flags stay false.
            UpdateConfigTree(false, false, nodeToFocus);
        }
        #endregion
    }
}
