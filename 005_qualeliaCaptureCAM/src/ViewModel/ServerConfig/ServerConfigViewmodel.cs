/*
 * Holds the state behind a server configuration screen: the live server being configured, the
 * current configuration session, service and capture status, license data, and a set of show/can
 * flags that views bind to. Most flags are computed getters that read other state, so setters of
 * inputs such as ConfigSessionHandler, ServerIsReadyToConfigure and CaptureStatus raise
 * PropertyChanged for the computed names that depend on them. The selected tree node drives the
 * camera, security and storage page flags by looking at the user view model or the settings
 * control attached to that node. Reads of the configuration's camera list go through
 * serverConfigLock and return a new list. Notifications meant for the view first pass through the
 * config control's IFormInvoker.SafeInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using DevExpress.XtraTreeList;
using qualelia.Logging;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    [System.Reflection.Obfuscation]

    public partial class ServerConfigViewmodel : BaseBindingObject, TreeList.IVirtualTreeListData, ServerConfig.CameraConfig.IOnvifLoaderMonitor, IProgress
    {
        #region constants


        /// <summary>
        /// Thirty seconds in ticks: TimeSpan.TicksPerSecond is 10,000,000, so the value is
        /// 300,000,000 ticks.
        /// </summary>
        const long WaitTimoutTicksLoadConfig = TimeSpan.TicksPerSecond * 30;
        /// <summary>
        /// Composite format with a single placeholder, so string.Format with 3 yields "Camera 3".
        /// </summary>
        const string NewCameraNameFormat = "Camera {0}";
        const string ConfigFileExtension = "xml";
        const string EncoderProcessName = "garreNixEncoderStatus";
        /// <summary>
        /// Guards reads of serverConfiguration. CurrentCamerasInConfig takes it through
        /// Locker.AcquireLock and returns null when the lock is not acquired.
        /// </summary>
        private object serverConfigLock = new object();
        /// <summary>
        /// Created in the signaled state, so a wait on it returns at once until the event is reset.
        /// </summary>
        private System.Threading.ManualResetEvent evLoadingFinished = new ManualResetEvent(true);
        private object camConfigCollectionLock = new object();
        private CancellationTokenSource ctsDispose = new CancellationTokenSource();
        private object validationLock = new object();

        /// <summary>
        /// Backs CurrentRebootIndex. It starts equal to firstRebootIndex, and lastRebootIndex holds
        /// the larger end value of the same range.
        /// </summary>
        private int iRebootIndex = 31;
        private int firstRebootIndex = 31;
        private int lastRebootIndex = 34;
        #endregion constants

        /// <summary>
        /// Never null once the constructor has run, because the constructor throws before assigning
        /// a null argument. The getters still check it and return empty or false values when it is
        /// null.
        /// </summary>
        private qualelia.CaptureCAM.ViewModel.LiveView.CCServer server;
        private LoadingSettingsWaitForm loadCamWaitForm;
        private bool configIsCleared;
        private System.Timers.Timer tmrRebootIndex;
        private CameraOverviewFactory camOverviewFactory = new CameraOverviewFactory();

        #region events

        public event System.Action OnConfigQuit;
        #endregion events

        #region constructors

        /// <summary>
        /// Steps run in a set order. The server is assigned first because ServerName, which feeds
        /// ValidationMessageTreeData, reads server.Host. Reset(false) comes last, after the user
        /// management view model, the camera type tree and the config tree exist. A null argument
        /// raises a plain Exception, not ArgumentNullException.
        /// </summary>
        public ServerConfigViewmodel(qualelia.CaptureCAM.ViewModel.LiveView.CCServer serverToConfigure)
        {
            if (serverToConfigure == null)
                throw new Exception("ServerConfigViewmodel ctor Unreferenced CCServer passed");

            this.server = serverToConfigure;

            // The user management view model receives this instance as a back reference. The
            // PropertyChanged subscription lets this view model react when its permissions or
            // login state change.
            userMgmtVm = new UserManagement.UserManagementViewModel(this);
            userMgmtVm.PropertyChanged += userMgmtVm_PropertyChanged;
            licenseInfo = new License.CCLicense(); // Init of the license information

            #region collections

            // Assigning through the private setter also builds CamTypesTree. Here the list is
            // empty, so the tree is empty but not null.
            CameraTypes = new List<CamConfigType>();
            // Because _isEditMode starts false, this assignment passes the change check and raises
            // IsEditModePropName once.
            this.IsEditMode = true;

            #region TreeViewConstruction

            CreateTree();

            #endregion TreeViewConstruction


            // The message tree is labelled with the host name of the server being configured.
            applyMessageTree = new ValidationMessageTreeData(ServerName);
            #endregion

            this.Reset(false);
        }

        #endregion constructors

        #region properties

        #region server
        /// <summary>
        /// get access to the server
        /// </summary>
        public qualelia.CaptureCAM.ViewModel.LiveView.CCServer LiveServerVm
        {
            get { return this.server; }
        }

        /// <summary>
        /// get the servername
        /// </summary>
        public string ServerName
        {
            get
            {
                if (this.server == null)
                    return string.Empty;

                return this.server.Host;
            }
        }

        /// <summary>
        /// get if the live view is loading services
        /// </summary>
        public bool IsLoadingServices
        {
            get
            {
                if (this.server == null)
                    return false;

                return this.server.IsLoadingServices;
            }
        }

        /// <summary>
        /// get if the live server is running or not
        /// </summary>
        public bool ServiceRunning
        {
            get
            {
                if (this.server == null)
                    return false;

                return this.server.ServerIsRunning;
            }
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Looks for the first top-level entry of the config tree that is a ServerConfigTreeNode
        /// with the requested type. If the tree is null or has no such node, it returns a new
        /// detached node. Callers therefore always get a non-null node, but edits to that fallback
        /// node never show up in the tree.
        /// </summary>
        private ServerConfigTreeNode this[ConfigTreeNodeTypes type]
        {
            get
            {
                if (this.treeConfiguration == null) return new ServerConfigTreeNode(type);
                foreach (IConfigTreeNode node in this.treeConfiguration)
                {
                    ServerConfigTreeNode s = node as ServerConfigTreeNode;
                    if (s != null && s.NodeType == type) return s;
                }
                return new ServerConfigTreeNode(type);
            }
        }

        public ServerConfigTreeNode CamConfigRootNode
        {
            // Goes through the indexer, so it yields a fresh detached node whenever the tree has
            // no camera config root.
            get { return this[ConfigTreeNodeTypes.CameraConfigRoot]; }
        }
        #endregion

        #region ServerConfig tree
        private List<IConfigTreeNode> treeConfiguration;
        ServerConfigControl serverConfigControl;

        /// <summary>
        /// Counts the RaiseIsApplyingSafe calls that are in progress. It is changed only through
        /// Interlocked.Increment and Interlocked.Decrement.
        /// </summary>
        int iViewControlRefCount = 0;
        /// <summary>
        /// Checked by RaiseIsApplyingSafe both before and after it increments iViewControlRefCount.
        /// </summary>
        bool isDisposing = false;

        public ValidationMessageTreeData ApplyMessageTree { get { return this.applyMessageTree; } }

        #endregion ServerConfig tree

        #region usermgmt
        UserManagement.UserManagementViewModel userMgmtVm;

        #region USER_MANAGEMENT
        /// <summary>
        /// signal a change in the UserManagement
        /// </summary>
        public event Action<bool /*isEnabled*/, CCUser /*CurrentUserForMgmt*/> UserManagementChanged;

        public int CurrentRebootIndex
        {
            get { return this.iRebootIndex; }
        }


        public CCUser CurrentLoggedInUser
        {
            get
            {
                // Returns null both when user management is missing and when it is disabled, so
                // callers can't tell those cases apart from "no user logged in".
                if (userMgmtVm != null && userMgmtVm.UserMgmtIsEnabled)
                    return userMgmtVm.LoggedInUser;
                return null;
            }
        }

        #endregion USER_MANAGEMENT

        /// <summary>
        /// Returns the view model for the User management(UserManagementViewModel)
        /// </summary>
        public qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.UserManagementViewModel UserMgmtViewModel { get { return this.userMgmtVm; } }

        #endregion

        #region communication

        #region pdacomm
        PDACommViewModel pdaCommVm;

        /// <summary>
        /// get the view model corresponding with pda communication
        /// </summary>
        public PDACommViewModel PDACommVm { get { return this.pdaCommVm; } }
        #endregion

        #region snmpServer
        SNMPServerViewModel snmpServerVm;

        /// <summary>
        /// get the view model corresponding with snmp server communication
        /// </summary>
        public SNMPServerViewModel SnmpServerVm { get { return this.snmpServerVm; } }
        #endregion

        #region rtspServer
        RtspServerViewModel rtspServerVm;

        /// <summary>
        /// get the view model corresponding with rtsp server
        /// </summary>
        public RtspServerViewModel RtspServerVm { get { return this.rtspServerVm; } }
        #endregion

        #region livePriority
        LivePriorityViewModel livePriorityVm;

        /// <summary>
        /// get the view model corresponding with live priority config
        /// </summary>
        public LivePriorityViewModel LivePriorityVm { get { return this.livePriorityVm; } }
        #endregion

        #region PTP
        TimeSynchronizationViewModel ptpVm;

        /// <summary>
        /// get the view model corresponding with ptp settings
        /// </summary>
        public TimeSynchronizationViewModel PTPVm { get { return this.ptpVm; } }
        #endregion

        #endregion communication

        #region Global Camera Settings Tab
        GlobalCameraSettingsViewModel globalCameraVm;
        public GlobalCameraSettingsViewModel GlobalCameraVm
        {
            get { return this.globalCameraVm; }
        }
        #endregion

        #region General Settings Tab
        GeneralServerSettingsViewModel generalSettingsVm;
        public GeneralServerSettingsViewModel GeneralSettingsVm
        {
            get { return this.generalSettingsVm; }
        }
        #endregion

        private ServerConfigSessionCallback _configSessionServiceHandler;

        /// <summary>
        /// get access to the server configuration
        /// </summary>
        public ServerConfigSessionCallback ConfigSessionHandler
        {
            get { return this._configSessionServiceHandler; }
            set
            {
                // Compares references, so setting the same handler again raises nothing.
                if (this._configSessionServiceHandler != value)
                {
                    this._configSessionServiceHandler = value;
                    // Notifies the properties bound to session availability. HasConfigSession,
                    // ShowSecurityCategory, ShowUserMgmtPage, CanStartCapture and CanStopCapture
                    // all read this handler in their getters.
                    this.RaisePropertyChanged(ServerConfigViewmodel.ShowServiceMgmtPagePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.ShowSecurityCategoryPropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.ShowUserMgmtPagePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.HasConfigSessionPropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanStartCapturePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanStopCapturePropName);
                    // Apply is allowed exactly while a session exists. Setting the handler to null
                    // turns CanApplyConfiguration off.
                    this.CanApplyConfiguration = this._configSessionServiceHandler != null;
                    // CanEdit lives on the user management view model, so its notification is
                    // raised there rather than on this object.
                    userMgmtVm.RaisePropertyChanged("CanEdit");


                }
            }
        }

        public System.Guid ConfigSessionId
        {
            get
            {
                // Reads the field once into a local. A concurrent set to null between the null
                // check and the SessionId read then can't cause a null dereference.
                ServerConfigSessionCallback sessionCallback = this._configSessionServiceHandler;
                if (sessionCallback == null)
                    return System.Guid.Empty;

                return sessionCallback.SessionId;
            }
        }

        /// <summary>
        /// is the configuration readonly or not
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                // With no configuration loaded, the configuration reports as not read-only.
                if (this.serverConfiguration == null)
                    return false;

                return this.serverConfiguration.ReadOnly;
            }
        }
        private ClientInfoList clientConnections = new ClientInfoList();


        /// <summary>
        /// is this configviewmodel a local or a remote configviewmodel
        /// </summary>
        public bool IsLocalHost
        {
            get
            {
                if (this.server == null)
                    return false;

                return this.server.IsLocalHost;
            }
        }

        /// <summary>
        /// Returns if the server supports qualelia.ConnectedCameras.v4
        /// </summary>
        public bool ServerIsV4 { get { return this.server != null && this.server.IsV4; } }

        /// <summary>
        /// get the camera configurations for all cameras
        /// needs to be cloned because calling this list within a serverconfiglock can cause a deadlock in the main thread
        /// </summary>
        public List<qualelia.CaptureCAM.CameraConfig> CurrentCamerasInConfig
        {
            get
            {
                // The returned list is built while serverConfigLock is held.
                using (Locker serverConfigLocker = Locker.AcquireLock(this.serverConfigLock))
                {
                    // If the lock can't be taken, the failure is logged and null is returned, so
                    // callers must handle null as well as an empty list.
                    if (!serverConfigLocker.LockAcquired)
                    {
                        qualeliaLogger.Log(Level.Exception, "Could not acquire lock on serverConfigLock");
                        return null;
                    }

                    // A missing configuration or camera list also yields null rather than an empty
                    // list.
                    if (this.serverConfiguration == null || this.serverConfiguration.Cameras == null)
                        return null;

                    // A new List is returned, so callers can enumerate it, or add and remove
                    // items, without holding the lock and without changing
                    // serverConfiguration.Cameras.
                    return new List<qualelia.CaptureCAM.CameraConfig>(this.serverConfiguration.Cameras);
                }
            }
        }

        private VideoServerConfiguration serverConfiguration;


        #region properties for controling progress

        /// <summary>
        /// These progress flags are stored as ints. Their getters treat only the value 1 as true,
        /// so 0 or any other value reads as false.
        /// </summary>
        private int iIsInitializing = 0;
        private int iIsLoadingConfig = 0;
        private int iIsLoadingServerConfig = 0;
        private int iProgressBusy = 0;

        public bool IsInitializing
        {
            get { return this.iIsInitializing == 1; }
        }
        public bool IsLoadingConfig
        {
            get { return this.iIsLoadingConfig == 1; }
        }
        public bool IsLoadingServerConfig
        {
            get { return this.iIsLoadingServerConfig == 1; }
        }
        public bool ServiceIsPending
        {
            get
            {
                // Only the two transitional states count as pending. Running, stopped and the
                // other statuses read false.
                return this.ServiceStatus == CCServiceStatus.Starting ||
                       this.ServiceStatus == CCServiceStatus.Stopping;
            }
        }

        public bool IsTreeLoading
        {
            get
            {
                // The tree counts as loading if any single one of these conditions holds. For
                // example, a pending service start alone makes IsTreeLoading true even when
                // nothing else is loading.
                return ServiceIsPending || this.IsInitializing || this.IsLoadingServices ||
                       this.iIsLoadingConfig == 1 || this.iIsLoadingServerConfig == 1 || this.IsRestarting || IsLoadingSettingsControlInTree();
            }
        }

        public bool IsRestarting
        {
            get;
            set;
        }

        public bool RefreshLiveViewTree
        {
            get;
            private set;
        }

        #endregion

        #region camera monitor monitor of server
        private ServerManagementMonitor ccManagementMonitor;

        #endregion

        #region SelectedTreeNode
        public qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode _selectedTreeNode;

        public qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode SelectedTreeNode
        {
            // The getter is private, so views can set the selection but only this class reads it.
            private get { return _selectedTreeNode; }
            set
            {
                // The bindings are reloaded only when a different node is selected. Re-selecting
                // the same node does nothing.
                if (this._selectedTreeNode != value)
                {
                    this._selectedTreeNode = value;
                    this.ReloadSelectedTreeNodeBindings();
                }
            }
        }

        public void ReloadSelectedTreeNodeBindings()
        {
            // Without a view control that implements IFormInvoker, the method returns without
            // raising any notifications.
            IFormInvoker invoker = this.serverConfigControl as IFormInvoker;
            if (invoker == null) { return; }
            bool called = false;
            // SafeInvoke receives this same method. When it reports called, the work is left to
            // that invocation and this call returns; otherwise the notifications below are raised
            // directly.
            invoker.SafeInvoke(new Action(this.ReloadSelectedTreeNodeBindings), out called);
            if (called) { return; }
            // These page and category flags are all computed from SelectedTreeNode, so they are
            // re-raised together whenever the selection changes.
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowCamSettingsCategoryPropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.CanDeleteCameraPropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowSecurityCategoryPropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowLocalSecurityTabPropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowDomainSecurityTabPropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowOnvifPagePropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowPtzPagePropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowAxisPagePropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowGigEPagePropName);
            this.RaisePropertyChanged(ServerConfigViewmodel.ShowStorageCategoryPropName);
        }
        #endregion

        #region Collection<CameraType>
        public qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraTypesTree CamTypesTree { get; private set; }

        private List<qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CamConfigType> _cameraTypes;

        public List<qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CamConfigType> CameraTypes
        {
            get { return _cameraTypes; }
            private set
            {
                // Compares references, so passing the same list instance again does nothing, even
                // if its contents have changed since. The tree is then not rebuilt.
                if (this._cameraTypes == value) return;
                this._cameraTypes = value;
                // A fresh tree is built on every change. For example, a list of two camera types
                // leads to two AddType calls. A null list still gives an empty tree, so
                // CamTypesTree is never null after a set. The setter raises no PropertyChanged.
                var tree = new CameraTypesTree();
                if (value == null)
                {
                    CamTypesTree = tree;
                }
                else
                {
                    foreach (var camType in _cameraTypes)
                    {
                        tree.AddType(camType);
                    }
                    CamTypesTree = tree;

                }
            }
        }
        #endregion

        #region ServerIsReadyToConfigure

        private bool _serverIsReadyToConfigure;

        public bool ServerIsReadyToConfigure
        {
            get { return _serverIsReadyToConfigure; }
            set
            {
                // Raises this property and the four computed flags whose getters read
                // ServerIsReadyToConfigure.
                if (_serverIsReadyToConfigure != value)
                {
                    _serverIsReadyToConfigure = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.ServerIsReadyToConfigurePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.AllowLiveServerConfigurationPropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.ShowCamConfigurationPagePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.ShowServiceMgmtPagePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.ShowUserMgmtPagePropName);
                }
            }
        }

        public const string ServerIsReadyToConfigurePropName = "ServerIsReadyToConfigure";

        #endregion

        #region AllowLiveServerConfiguration

        public bool AllowLiveServerConfiguration
        {
            // Both conditions must hold: the server is ready, and the user management view model
            // allows camera configuration.
            get { return ServerIsReadyToConfigure && userMgmtVm.CanConfigureCameras; }
        }

        public const string AllowLiveServerConfigurationPropName = "AllowLiveServerConfiguration";

        #endregion

        #region Has configuration

        public bool HasConfigSession
        {
            // True exactly while a ServerConfigSessionCallback is set. ConfigSessionHandler's
            // setter raises this name when the handler changes.
            get { return this.ConfigSessionHandler != null; }
        }

        public const string HasConfigSessionPropName = "HasConfigSession";

        #endregion

        #region configuration mode

        private bool _isEditMode;

        //is this view view or edit mode view
        [TypeConverter(typeof(CaptureCAM.Utility.Controls.BoolInverter))] //invert bool (settings editable when IsEditmodeBool is false)
        public bool IsEditMode
        {
            get { return _isEditMode; }
            set
            {
                if (this._isEditMode != value)
                {
                    this._isEditMode = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.IsEditModePropName);
                }
            }
        }

        public const string IsEditModePropName = "IsEditMode";

        #endregion

        #region serverstatus

        private CCServiceStatus _serviceStatus;

        [TypeConverter(typeof(CaptureCAM.Controls.Converters.ServerStatusConverter))]
        public CCServiceStatus ServiceStatus
        {
            get { return _serviceStatus; }
            set
            {
                // Raises only ServiceStatusPropName. ServiceIsPending and IsTreeLoading also read
                // this value but are not notified here.
                if (this._serviceStatus != value)
                {
                    this._serviceStatus = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.ServiceStatusPropName);
                }
            }
        }

        public const string ServiceStatusPropName = "ServiceStatus";

        /// <summary>
        /// A plain auto-property with no change notification, separate from ServiceStatus.
        /// </summary>
        public CCServiceStatus ServiceStatusCached
        {
            get;
            set;
        }
        #endregion

        public ClientInfoList ClientConnections { get { return this.clientConnections; } }

        public const string ClientConnectionsPropName = "ClientConnections";

        #region license

        // Init of the license information
        private License.CCLicense licenseInfo;
        public License.CCLicense LicenseInfo
        {
            get { return this.licenseInfo; }
        }

        public int CurrFpsUsage
        {
            get
            {
                // Returns 0 when no license or server license is loaded, rather than throwing.
                if (licenseInfo == null || licenseInfo.ServerLicense == null)
                {
                    return 0;
                }
                return licenseInfo.ServerLicense.CurrFps;
            }
        }

        public const string CurrFpsUsagePropName = "CurrFpsUsage";
        #endregion license

        #region serviceaccessdenied
        private bool _serviceAccessDenied;

        public bool ServiceAccessDenied
        {
            get { return _serviceAccessDenied; }
            set
            {
                if (_serviceAccessDenied != value)
                {
                    _serviceAccessDenied = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.ServiceAccessDeniedPropName);
                }
            }
        }


        /// <summary>
        /// A plain auto-property with no change notification, separate from ServiceAccessDenied.
        /// </summary>
        public bool ServiceAccessDeniedCached
        {
            get;
            set;
        }


        public const string ServiceAccessDeniedPropName = "ServiceAccessDenied";

        #endregion serviceaccessdenied

        #region capturestatus

        private CCStatus _captureStatus;

        public CCStatus CaptureStatus
        {
            get { return _captureStatus; }
            set
            {
                // CaptureStatus has no notification of its own name. Only the two capture command
                // flags that read it are raised.
                if (this._captureStatus != value)
                {
                    this._captureStatus = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanStartCapturePropName);
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanStopCapturePropName);
                }
            }
        }

        #endregion

        #region serverversion

        private string _ServerVersion;

        public string ServerVersion
        {
            get { return _ServerVersion; }
            set
            {
                if (_ServerVersion != value)
                {
                    _ServerVersion = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.ServerVersionPropName);
                }
            }
        }

        public const string ServerVersionPropName = "ServerVersion";

        #endregion serverversion

        #region Properties Interface

        #region CanAddNewCamera

        private bool _canAddNewCamera;

        public bool CanAddNewCamera
        {
            get { return _canAddNewCamera; }
            set
            {
                if (_canAddNewCamera != value)
                {
                    _canAddNewCamera = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanAddNewCameraPropName);
                }
            }
        }

        public const string CanAddNewCameraPropName = "CanAddNewCamera";

        #endregion

        #region CanApplyConfiguration

        private bool _canApplyConfiguration;

        public bool CanApplyConfiguration
        {
            get { return _canApplyConfiguration; }
            set
            {
                if (_canApplyConfiguration != value)
                {
                    _canApplyConfiguration = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanApplyConfigurationPropName);
                }
            }
        }

        public const string CanApplyConfigurationPropName = "CanApplyConfiguration";

        #endregion

        #region CanChangeConfiguration

        private bool _canChangeConfiguration;

        public bool CanChangeConfiguration
        {
            get { return _canChangeConfiguration; }
            set
            {
                if (_canChangeConfiguration != value)
                {
                    _canChangeConfiguration = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanChangeConfigurationPropName);
                }
            }
        }

        public const string CanChangeConfigurationPropName = "CanChangeConfiguration";

        #endregion

        #region CanStartCapture

        public bool CanStartCapture
        {
            get
            {
                // Start is possible only when the server runs, a session exists, a capture status
                // is known, and that status matches WaitingForTrigger. The server's IsV4 flag is
                // passed along to the status check.
                return (this.server.ServerIsRunning && this.HasConfigSession && this.CaptureStatus != null && this.CaptureStatus.CheckRunStatus(ServerRunState.WaitingForTrigger,server.IsV4));
            }
        }

        public const string CanStartCapturePropName = "CanStartCapture";

        #endregion

        #region CanStopCapture

        public bool CanStopCapture
        {
            get
            {
                // Stop is possible under the same server, session and status conditions when the
                // run state is either Running or TriggerReceived.
                return (this.server.ServerIsRunning && this.HasConfigSession && this.CaptureStatus != null &&
                    (this.CaptureStatus.CheckRunStatus(ServerRunState.Running, server.IsV4) ||
                     this.CaptureStatus.CheckRunStatus(ServerRunState.TriggerReceived, server.IsV4)));
            }
        }

        public const string CanStopCapturePropName = "CanStopCapture";

        #endregion

        #region CanDeleteCamera

        public bool CanDeleteCamera
        {
            get
            {
                // Deleting is offered only when the selected node is a CameraConfigViewModel. A
                // null selection reads false.
                return this.SelectedTreeNode is CameraConfigViewModel;
            }
        }

        public const string CanDeleteCameraPropName = "CanDeleteCamera";

        #endregion

        #region ShowSecurityCategory

        public bool ShowSecurityCategory
        {
            get
            {
                // Without a session, the security category stays hidden whatever node is selected.
                if (!this.HasConfigSession) { return false; }
                var user = this.SelectedTreeNode as UserViewModel;

                // Also requires the selected node to be a user view model whose
                // CanDoUserManagement is true.
                return user != null && user.CanDoUserManagement;
            }
        }

        public const string ShowSecurityCategoryPropName = "ShowSecurityCategory";

        #endregion

        #region ShowLocalSecurityTab

        public bool ShowLocalSecurityTab
        {
            get
            {
                var user = this.SelectedTreeNode as UserViewModel;
                // Unlike ShowSecurityCategory, the local and domain tabs don't check for a
                // session. Their getters read only the selected user, and IsDomainObject decides
                // which of the two tabs is shown.
                return user != null && !user.IsDomainObject && user.CanDoUserManagement;
            }
        }

        public const string ShowLocalSecurityTabPropName = "ShowLocalSecurityTab";

        #endregion

        #region ShowDomainSecurityTab

        public bool ShowDomainSecurityTab
        {
            get
            {
                var user = this.SelectedTreeNode as UserViewModel;
                return user != null && user.IsDomainObject && user.CanDoUserManagement;
            }
        }

        public const string ShowDomainSecurityTabPropName = "ShowDomainSecurityTab";

        #endregion

        #region ShowOnvifPage

        public bool ShowOnvifPage
        {
            // True when the selected node's camera settings control shows an Onvif camera type.
            get { return CheckSelectedCamType(CameraType.Onvif); }
        }

        public const string ShowOnvifPagePropName = "ShowOnvifPage";

        #endregion ShowOnvifPage

        #region ShowPtzPage

        public bool ShowPtzPage
        {
            get
            {
                // Each missing link returns false: a node that isn't a camera node, no
                // CameraSettingsControl, no data context, or no settings source. Otherwise the
                // result is the source's SupportPTZ value.
                var node = this.SelectedTreeNode as CameraConfigTreeNode;
                if (node == null) return false;
                CameraSettingsControl camSettingsControl = null;
                if (!node.TryGetControl<CameraSettingsControl>(out camSettingsControl)) return false;
                if (camSettingsControl.DataContext == null || camSettingsControl.DataContext.CamSettingsSource == null) return false;
                return camSettingsControl.DataContext.CamSettingsSource.SupportPTZ;
            }
        }

        public const string ShowPtzPagePropName = "ShowPtzPage";
        #endregion ShowAxisPtzPage

        #region ShowAxisPage
        public bool ShowAxisPage
        {
            get { return CheckSelectedCamType(CameraType.Axis); }
        }

        public const string ShowAxisPagePropName = "ShowAxisPage";

        #endregion ShowAxisPage

        #region ShowGigEPage
        public bool ShowGigEPage
        {
            get { return CheckSelectedCamType(CameraType.GigE); }
        }

        public const string ShowGigEPagePropName = "ShowGigEPage";

        #endregion ShowGigEPage

        #region ShowServiceMgmtPage

        public bool ShowServiceMgmtPage
        {
            // Before the server is ready, every user sees the page. After it is ready, only users
            // with admin privileges see it. For example, ready with no admin rights gives false,
            // and not ready gives true.
            get { return !this.ServerIsReadyToConfigure || this.userMgmtVm.HasAdminPriviliges; }
        }

        public const string ShowServiceMgmtPagePropName = "ShowServiceMgmtPage";

        #endregion ShowServiceMgmtPage

        #region ShowCamConfigurationPage

        public bool ShowCamConfigurationPage
        {
            // Shown for anyone before the server is ready. Afterwards it follows
            // AllowLiveServerConfiguration.
            get { return !this.ServerIsReadyToConfigure || this.AllowLiveServerConfiguration; }
        }
        public const string ShowCamConfigurationPagePropName = "ShowCamConfigurationPage";

        #endregion ShowCamConfigurationPage

        #region ShowCamSettingsCategory

        public bool ShowCamSettingsCategory
        {
            // A null user management view model counts as permitted. The category also needs at
            // least one of the Onvif, PTZ, Axis or GigE pages to be shown.
            get { return (userMgmtVm == null || userMgmtVm.CanConfigureCameras) && (this.ShowOnvifPage || this.ShowPtzPage || this.ShowAxisPage || this.ShowGigEPage); }
        }

        public const string ShowCamSettingsCategoryPropName = "ShowCamSettingsCategory";

        #endregion ShowCamSettingsCategory

        #region ShowStorageCategory

        public bool ShowStorageCategory
        {
            get
            {
                return StorageControlIsSelected();
            }
        }

        public const string ShowStorageCategoryPropName = "ShowStorageCategory";

        #endregion ShowStorageCategory

        #region ShowUserMgmtPage

        public bool ShowUserMgmtPage
        {
            // Requires all three conditions: a ready server, an open session, and user management
            // rights.
            get { return this.ServerIsReadyToConfigure && this.HasConfigSession && this.userMgmtVm.CanDoUserManagement; }
        }

        public const string ShowUserMgmtPagePropName = "ShowUserMgmtPage";

        #endregion ShowUserMgmtPage

        #region ShowLoginPage

        public bool ShowLoginPage
        {
            // Depends only on whether the server is running.
            get { return this.server.ServerIsRunning; }
        }

        public const string ShowLoginPagePropName = "ShowLoginPage";
        #endregion ShowUserMgmtPage
        #endregion Properties Interface

        #region camera rebooting
        public bool CameraIsNotRebooting
        {
            get
            {
                qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel vm = null;
                // Cameras other than Axis, and non-camera selections, read as not rebooting. When
                // the selection is an Axis camera, the out value is non-null, so the short-circuit
                // keeps vm.IsRebooting from being read on null.
                return !CheckSelectedCamType(CameraType.Axis, out vm) || (!vm.IsRebooting);
            }
        }

        public const string CameraIsNotRebootingPropName = "CameraIsNotRebooting";

        /// <summary>
        /// Discards the out view model and returns only the type match.
        /// </summary>
        private bool CheckSelectedCamType(CameraType camtype)
        {

            qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel vm = null;
            return CheckSelectedCamType(camtype, out vm);
        }
        private bool CheckSelectedCamType(CameraType camtype, out qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel camVm)
        {
            // camVm stays null on every false path and is set only when the type matches.
            camVm = null;
            var node = this.SelectedTreeNode as CameraConfigTreeNode;
            if (node == null) return false;
            CameraSettingsControl camSettingsControl = null;
            if (!node.TryGetControl<CameraSettingsControl>(out camSettingsControl)) return false;
            if (camSettingsControl.DataContext == null || camSettingsControl.DataContext.CamType == null) return false;
            // The camera type is read from the data context of the CameraSettingsControl attached
            // to the selected camera node, not from the node itself.
            var retval = camSettingsControl.DataContext.CamType.Type == camtype;
            if (retval)
                camVm = camSettingsControl.DataContext;
            return retval;
        }

        /// <summary>
        /// Returns wether the storage control is selected or not
        /// </summary>
        /// <returns>bool</returns>
        private bool StorageControlIsSelected()
        {
            // True whenever the selected camera node has a StorageSettingsControl attached. No
            // other property of that control is checked.
            var node = this.SelectedTreeNode as CameraConfigTreeNode;
            if (node == null) return false;
            StorageSettingsControl camSettingsControl = null;
            if (!node.TryGetControl<StorageSettingsControl>(out camSettingsControl)) return false;
            return true;
        }

        #endregion camera rebooting

        #region GigE Assistant Path
        #region CanConfigureOnvif

        private bool _canConfigureOnvif;

        public bool CanConfigureOnvif
        {
            get
            {
                return _canConfigureOnvif;
            }
            set
            {
                // For two bools, exclusive or is true exactly when they differ, so it works here
                // like !=.
                if (_canConfigureOnvif ^ value) //exclusive or
                {
                    _canConfigureOnvif = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.CanConfigureOnvifPropName);
                }
            }
        }

        public const string CanConfigureOnvifPropName = "CanConfigureOnvif";

        #endregion

        /// <summary>
        /// Starts empty rather than null, so the converter first sees an empty string.
        /// </summary>
        string _gigEAssistantPath = string.Empty;


        [TypeConverter(typeof(CaptureCAM.Controls.Converters.EmptyStringToLayoutControlItemVisibilityConverter))]
        public string GigEAssistantPath
        {
            get { return _gigEAssistantPath; }
            set
            {
                if (_gigEAssistantPath != value)
                {
                    _gigEAssistantPath = value;
                    this.RaisePropertyChanged(GigEAssistantPathPropName);
                }
            }
        }

        /// <summary>
        /// GigEAssistantPath path
        /// </summary>
        public const string GigEAssistantPathPropName = "GigEAssistantPath";

        /// <summary>
        /// backing field for the GigEIntellicamPath
        /// </summary>
        string _gigEIntellicamPath = string.Empty;

        /// <summary>
        /// GigEIntellicamPath path
        /// </summary>
        [TypeConverter(typeof(CaptureCAM.Controls.Converters.EmptyStringToLayoutControlItemVisibilityConverter))]
        public string GigEIntellicamPath
        {
            get { return _gigEIntellicamPath; }
            set
            {
                if (_gigEIntellicamPath != value)
                {
                    _gigEIntellicamPath = value;
                    this.RaisePropertyChanged(GigEIntellicamPathPropName);
                }
            }
        }

        /// <summary>
        /// GigE intellicam path
        /// </summary>
        public const string GigEIntellicamPathPropName = "GigEIntellicamPath";

        int[] _gigECVBVersion;
        [TypeConverter(typeof(CaptureCAM.Controls.Converters.CVBVersionToLayoutControlItemVisibilityConverter))]
        public int[] GigECVBVersion
        {
            get { return _gigECVBVersion; }
            set
            {
                // Compares array references. Assigning a new array with the same numbers still
                // raises a change.
                if (this._gigECVBVersion != value)
                {
                    _gigECVBVersion = value;
                    this.RaisePropertyChanged("GigECVBVersion");
                }
            }
        }


        bool _gigEeBUSInstalled;

        [TypeConverter(typeof(CaptureCAM.Controls.Converters.BoolToLayoutControlItemVisibilityConverter))]
        public bool GigEeBUSInstalled
        {
            get { return _gigEeBUSInstalled; }
            set
            {
                if (_gigEeBUSInstalled != value)
                {
                    _gigEeBUSInstalled = value;
                    this.RaisePropertyChanged("GigEeBUSInstalled");
                }
            }
        }
        #endregion GIGE Assistant Path

        #region IsApplying
        bool bApplyFormOpened = false;
        int iIsApplyingConfig = 0;
        int iIsApplyingFinished = 0;

        [TypeConverter(typeof(CaptureCAM.Utility.Controls.BoolInverter))]
        public bool IsApplying
        {
            get
            {
                // Applying counts while an apply is in progress, or while the apply form is open
                // and not yet finished. For example, with iIsApplyingConfig at 0, the form open
                // and iIsApplyingFinished at 0, the result is true; once iIsApplyingFinished turns
                // nonzero, it becomes false.
                return this.iIsApplyingConfig != 0 || (
                    this.bApplyFormOpened && this.iIsApplyingFinished == 0);
            }
        }

        /// <summary>
        /// Raises the IsApplying notification unless disposal has started. The finally block always
        /// undoes the counter increment, including on the early returns.
        /// </summary>
        private void RaiseIsApplyingSafe()
        {
            if (isDisposing)
                return;
            System.Threading.Interlocked.Increment(ref this.iViewControlRefCount);
            try
            {
                // Checked again after the increment, so a disposal flagged between the first check
                // and the increment is still seen.
                if (isDisposing)
                    return;
                IFormInvoker invoker = this.serverConfigControl as IFormInvoker;
                if (invoker != null)
                {
                    bool called = false;
                    // When SafeInvoke reports that it took the call, that invocation raises the
                    // event and this one stops. Unlike ReloadSelectedTreeNodeBindings, a missing
                    // invoker does not stop the notification.
                    invoker.SafeInvoke(new Action(this.RaiseIsApplyingSafe), out called);
                    if (called)
                        return;
                }
                // Reached when there is no invoker or when SafeInvoke did not take over the call.
                this.RaisePropertyChanged(IsApplyingPropName);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref this.iViewControlRefCount);
            }
        }

        public const string IsApplyingPropName = "IsApplying";
        #endregion IsApplying

        #region ApplyFeedback

        /// <summary>
        /// Holds the feedback text itself, despite the PropName suffix in its name.
        /// </summary>
        private string _applyFeedbackPropName;

        public string ApplyFeedback
        {
            get { return _applyFeedbackPropName; }
            set
            {
                if (_applyFeedbackPropName != value)
                {
                    _applyFeedbackPropName = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.ApplyFeedbackPropName);
                }
            }
        }

        public const string ApplyFeedbackPropName = "ApplyFeedback";

        #endregion

        #region ApplyFeedbackIsError

        private bool _applyFeedbackIsError;

        /// <summary>
        /// The bool is bound through a color converter, so the error state affects how the feedback
        /// is colored.
        /// </summary>
        [TypeConverter(typeof(CaptureCAM.Controls.Converters.ColorConverter))]
        public bool ApplyFeedbackIsError
        {
            get { return _applyFeedbackIsError; }
            set
            {
                if (_applyFeedbackIsError != value)
                {
                    _applyFeedbackIsError = value;
                    this.RaisePropertyChanged(ServerConfigViewmodel.ApplyFeedbackIsErrorPropName);
                }
            }
        }

        public const string ApplyFeedbackIsErrorPropName = "ApplyFeedbackIsError";

        #endregion

        #region ApplyMessageTree

        private ValidationMessageTreeData applyMessageTree;

        #region Progress IProgress
        private bool bSuppressUpdateConfigTree = false;
        private bool bCamOrderChanged = false;
        #endregion

        #endregion

        #region UpdateCameraControls
        int iCamControlsCreated = 0;

        #endregion

        #endregion properties

        #region Camera Config Validation

        //save the camera configurations in a dictionary with the cameraId as key
        private Dictionary<Guid, qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel> cameraConfigurationCollection;

        #endregion

    }
}
