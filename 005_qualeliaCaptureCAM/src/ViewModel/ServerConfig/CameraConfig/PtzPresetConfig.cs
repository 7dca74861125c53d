/*
 * Drives pan, tilt and zoom of one server-side camera and manages its stored presets for a
 * configuration view. InitAsync opens a CCPTZClient to the camera's server, reads capabilities,
 * current status and presets, obtains a preview control, and returns all of it in a PtzInitData.
 * The bound Pan, Tilt and Zoom setters push full absolute positions onto a locked stack, and a 200
 * ms one-shot timer drains it, sending only the newest. An optional 1.5 s status timer copies the
 * camera's reported position back into those properties without queuing a new move. Preset and
 * home actions go through RemoteCall, which rebuilds the client and retries once on failure, and
 * each picks the V4 or the legacy call by server version; InitVisualInvoker must run before
 * positions can reach the properties, and Dispose stops the timers and releases the client and
 * preview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using qualelia.CaptureCAM.ViewModel.LiveView.Channel;
using System.Windows.Forms;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Util;
using System.Threading;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class PtzPresetConfig : Utility.BaseBindingObject, IDisposable
    {
        public const int TrackbarValueFactor = 10;

        #region fields
        /// <summary>
        /// PTZ initialize state:
        /// 0: Not busy
        /// 1: Busy Initing
        /// 2: Initialized
        /// </summary>
        private int iPtzState = 0;
        /// <summary>
        /// Set to 1 exactly once by Dispose through Interlocked; the timer handlers read it so they
        /// stop re-arming themselves after disposal.
        /// </summary>
        private int iDisposed = 0;

        /// <summary>
        /// Marshals property updates onto the UI thread; while it is null, SetCurrentPosition and
        /// RaiseCapabilitiesChanged return without doing anything.
        /// </summary>
        private Utility.IFormInvoker visualInvoker;

        private CameraConfigViewModel cameraVm;
        /// <summary>
        /// Per-instance key that ties this object to its preview entry, used both when the cam view
        /// is created and when DisposeCamView cleans it up.
        /// </summary>
        private Guid camViewMgrToken = System.Guid.NewGuid();
        /// <summary>
        /// Rebuilt by InitPtzClient on every init and on every failed RemoteCall, so lambdas read
        /// the field at call time instead of holding on to a client.
        /// </summary>
        private CCPTZClient ptzClient;
        /// <summary>
        /// True once Open succeeds, even if capabilities or status then fail; InitAsync uses this
        /// to tell "server reachable but PTZ unavailable" apart from "no connection".
        /// </summary>
        private bool bClientIsConnected;

        /// <summary>
        /// Null until InitPtzClient succeeds, so the AutoFocus and Home properties report false
        /// before then.
        /// </summary>
        private PTZCapabilities capabilities;
        /// <summary>
        /// While true, Pan/Tilt/Zoom setters update and notify but do not queue a move, so a
        /// position read from the camera is never sent back to it.
        /// </summary>
        private bool bSuppressMove;
        /// <summary>
        /// Local copy shown to the view; RemovePreset edits it in place, while Reload replaces it
        /// and may set it to null.
        /// </summary>
        private BindingList<PtzPresetData> presetList;
        private CCUser loggedInUser;

        /// <summary>
        /// Pending absolute positions from the sliders; only the top entry matters because the move
        /// timer pops it and discards the rest.
        /// </summary>
        private Stack<PanTiltZoomVector> ptzMoveRequests = new Stack<PanTiltZoomVector>();
        /// <summary>
        /// Guards ptzMoveRequests across the UI thread that pushes and the timer threads that pop,
        /// clear or inspect the stack.
        /// </summary>
        private object ptzMoveRequestsLock = new object();
        /// <summary>
        /// One-shot timers that re-enable themselves in their own Elapsed handler, so a handler
        /// never overlaps with a later tick of the same timer.
        /// </summary>
        private Timer tmrPtzMove = null;
        private Timer tmrPtzStatus = null;
        #endregion

        #region new fields and properties
        /// <summary>
        /// Set by InitAuthentication; InitAsync refuses to connect while it is false.
        /// </summary>
        public bool IsAllowed
        {
            get;
            set;
        }

        /// <summary>
        /// True only for an Onvif camera on a live server that reports IsV4; otherwise the home
        /// flag of save and create requests is ignored.
        /// </summary>
        public bool CanConfigHomePositions
        {
            get
            {
                if (cameraVm == null)
                {
                    return false;
                }
                if (cameraVm.CamType == null)
                {
                    return false;
                }
                if (cameraVm.CamType.Type != CameraType.Onvif)
                {
                    return false;
                }
                if (cameraVm.ServerConfigVm == null)
                {
                    return false;
                }
                return cameraVm.ServerConfigVm.LiveServerVm.IsV4;
            }
        }

        /// <summary>
        /// Raised with a localized message when RemoteCall cannot reconnect or the retried call
        /// fails; callers otherwise see no exception from remote calls.
        /// </summary>
        public event Action<string> OnError;
        #endregion

        #region init

        /// <summary>
        /// Both view models are required up front because the permission check and the
        /// HasConfigSession subscription need ServerConfigVm immediately; the subscription is
        /// removed again in Dispose.
        /// </summary>
        public PtzPresetConfig(CameraConfigViewModel camVm)
        {
            if (camVm == null)
            {
                throw new Exception("Unreferenced CameraConfigViewModel passed");
            }

            if (camVm.ServerConfigVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewModel passed");
            }

            this.cameraVm = camVm;
            this.cameraVm.ServerConfigVm.PropertyChanged += ServerConfigVm_PropertyChanged;

            this.InitAuthentication();
        }

        /// <summary>
        /// Raising capability changes here refreshes bindings for capabilities that may have loaded
        /// before the invoker was supplied.
        /// </summary>
        public void InitVisualInvoker(Utility.IFormInvoker invoker)
        {
            this.visualInvoker = invoker;

            this.RaiseCapabilitiesChanged();
        }

        /// <summary>
        /// Returns null if initialization is already running or an unexpected exception occurs;
        /// otherwise it returns a PtzInitData whose IsSuccess and ErrorMessage describe the
        /// outcome.
        /// </summary>
        public async Task<PtzInitData> InitAsync()
        {
            int res = 1;
            try
            {
                // accept only one init
                res = Interlocked.Exchange(ref iPtzState, 1);
                // Exchange marks the state busy and returns the previous one; 0 or 2 lets this
                // call proceed, so a finished init can be repeated, while 1 means another call is
                // still running.
                if (res == 1)
                {
                    // operation already busy
                    throw new Exception("Initializing busy");
                }

                var initData = new PtzInitData();

                // A camera that is not saved yet has nothing to connect to, so this returns
                // success without opening a client; the finally block resets the state to 0.
                if (this.cameraVm.IsNewCamera)
                {
                    initData.IsForNewCamera = true;
                    initData.IsSuccess = true;
                    return initData;
                }
                else
                {
                    initData.IsForNewCamera = false;
                }

                // Without permission, no connection is attempted and the failure message asks the
                // user to log in.
                if (!this.IsAllowed)
                {
                    initData.IsSuccess = false;
                    initData.ErrorMessage = Properties.Resources.PTZConfig_NoLogin;
                    return initData;
                }

                string error = string.Empty;

                // open CCPTZ Client
                bool bSuccess = await Task.Run(() => InitPtzClient());
                // Example: if Open throws, bClientIsConnected stays false and the message is
                // NoServerConnection; if Open works but GetCapabilities returns null, it is true
                // and the message is EnableOnServer.
                if (!bSuccess)
                {
                    if (this.bClientIsConnected)
                    {
                        error = Properties.Resources.PTZConfig_EnableOnServer;
                    }
                    else
                    {
                        error = Properties.Resources.PTZConfig_NoServerConnection;
                    }
                }

                // The preset loader returns an empty list when the server has none, so null here
                // means the load itself threw.
                if (bSuccess)
                {
                    // load specific data
                    initData.AbsoluteMoveRange = this.capabilities.AbsolutePTZPositionSpace;
                    initData.HomeSupported = this.capabilities.HomeSupported;

                    // load presets
                    var lPresets = await LoadPresetsAsync();
                    if (lPresets == null)
                    {
                        error = Properties.Resources.PTZConfig_PresetsFailed;
                        bSuccess = false;
                    }
                    else
                    {
                        this.presetList = new BindingList<PtzPresetData>(lPresets);
                        initData.Presets = this.presetList;
                    }
                }

                // The preview is created only after client and presets succeeded, so a failure
                // leaves LiveViewControl null.
                if (bSuccess)
                {
                    // create cam view of camera
                    Control camView = null;
                    bSuccess = InitCamView(out error, out camView);
                    if (bSuccess)
                    {
                        initData.LiveViewControl = camView;
                    }
                }
                initData.ErrorMessage = error;
                initData.IsSuccess = bSuccess;

                // signal finished
                Interlocked.Exchange(ref iPtzState, 2);

                // The move timer starts even when initialization failed; queued moves are then
                // passed to RemoteCall, which tries to rebuild the client.
                StartPtzMoveTimer();

                return initData;
            }
            catch (Exception ex)
            {
                // Here res is still 1 if the busy check threw, so the finally block leaves the
                // other caller's busy state untouched.
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig InitAsync");
                return null;
            }
            finally
            {
                // release busy lock
                if (res != 1)
                {
                    // CompareExchange only resets 1 back to 0, so an early return frees the lock
                    // for another try, while the 2 written after a full run is kept.
                    Interlocked.CompareExchange(ref iPtzState, 0, 1);
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread from InitAsync and synchronously from RemoteCall; it replaces any
        /// previous client, and because it catches its own exceptions, callers only see the bool
        /// result.
        /// </summary>
        private bool InitPtzClient()
        {
            // Closing first also clears bClientIsConnected, so a failed Open leaves the flag false
            // for InitAsync's error choice.
            DisposeClient();

            try
            {
                this.ptzClient = new CCPTZClient(this.cameraVm.ServerName);
                this.ptzClient.Open();

                // Marked before the capability calls so later failures are classified as
                // server-side PTZ problems rather than connection problems.
                this.bClientIsConnected = true;

                // get capabilities
                this.capabilities =
                    this.ptzClient.GetCapabilities(this.cameraVm.CameraId);
                if (this.capabilities == null)
                {
                    throw new Exception("Capabilities not loaded");
                }

                PTZStatus status = this.ptzClient.GetStatus(this.cameraVm.CameraId);
                if (status == null)
                {
                    throw new Exception("Status not loaded");
                }

                // Capabilities are now loaded, so bound controls for autofocus and home support
                // are refreshed; the status position is then pushed to the sliders without queuing
                // a move.
                this.RaiseCapabilitiesChanged();

                // move to current position
                this.SetCurrentPosition(status.position);

                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig InitPtzClient Error initializing CCPTZClient at server {0}",
                    this.cameraVm.ServerName);

                return false;
            }
        }

        /// <summary>
        /// Fills both out parameters on every path: a control and null error on success, null
        /// control and a localized message on failure.
        /// </summary>
        private bool InitCamView(out string error, out Control camView)
        {
            try
            {
                CamViewManager entry = null;
                if (!CamViewManager.GetPreviewCamManager(
                    camViewMgrToken,
                    CamViewManagerNamespace.PtzConfig, 
                    this.cameraVm.ServerName, 
                    this.cameraVm.CameraName, 
                    this.cameraVm.CameraId, 
                    this.loggedInUser,
                    out entry
                    ))
                {
                    throw new Exception("Error while creating CamView");
                }

                error = null;
                camView = entry.CamViewControl;

                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig InitCamView");
                error = Properties.Resources.PTZConfig_InitCamViewFailed;
                camView = null;
                return false;
            }
        }

        /// <summary>
        /// Public so it can be re-run after the login state changes; it recomputes loggedInUser and
        /// IsAllowed from the user management view model.
        /// </summary>
        public void InitAuthentication()
        {
            if (!this.cameraVm.ServerConfigVm.UserMgmtViewModel.UserMgmtIsEnabled)
            {
                this.loggedInUser = null;
                this.IsAllowed = true;
                return;
            }

            this.loggedInUser = this.cameraVm.ServerConfigVm.UserMgmtViewModel.LoggedInUser;
            // With user management enabled, a missing logged-in user always denies access;
            // otherwise the user's permission for this camera decides.
            this.IsAllowed = 
                this.loggedInUser != null && 
                this.loggedInUser.IsAllowed(this.cameraVm.CameraId, 1048576u);
        }

        /// <summary>
        /// Uses the same marshal-then-return pattern as SetCurrentPosition: if SafeInvoke queued
        /// the call on the UI thread, this invocation stops and the queued one raises the
        /// notifications.
        /// </summary>
        private void RaiseCapabilitiesChanged()
        {
            if (this.visualInvoker == null)
            {
                return;
            }

            bool bInvoked;
            // SafeInvoke reports through bInvoked whether it dispatched the call elsewhere, which
            // prevents raising the events twice or from a background thread.
            visualInvoker.SafeInvoke(new Action(this.RaiseCapabilitiesChanged), out bInvoked);
            if (bInvoked)
            {
                return;
            }

            this.RaisePropertyChanged(AutoFocusSupportedPropName);
            this.RaisePropertyChanged(AutoFocusOnPropName);
            this.RaisePropertyChanged(HomeSupportedPropName);

        }

        /// <summary>
        /// These three read through to the loaded capabilities and change only when
        /// RaiseCapabilitiesChanged announces them.
        /// </summary>
        public bool AutoFocusSupported
        {
            get
            {
                return (this.capabilities != null && this.capabilities.AutoFocusSupported);
            }
        }
        public const string AutoFocusSupportedPropName = "AutoFocusSupported";

        public bool AutoFocusOn
        {
            get
            {
                return (this.capabilities != null && this.capabilities.AutoFocusOn);
            }
        }
        public const string AutoFocusOnPropName = "AutoFocusOn";

        public bool HomeSupported
        {
            get
            {
                return (this.capabilities != null && this.capabilities.HomeSupported);
            }
        }
        public const string HomeSupportedPropName = "HomeSupported";
        #endregion

        #region public properties

        private float _pan;
        [TypeConverter(typeof(Controls.Converters.PTZConverter))]
        public float Pan
        {
            get { return this._pan; }
            // The equality check stops bindings from echoing the same value into a new move
            // request; the Tilt and Zoom setters follow the same pattern.
            set
            {
                if (this._pan != value)
                {
                    this._pan = value;
                    this.RaisePropertyChanged(PanPropName);
                    // The move is queued after the notification, so a slider drag produces one
                    // stack entry per changed value.
                    this.RegisterMove();
                }
            }
        }
        public const string PanPropName = "Pan";

        private float _tilt;
        [TypeConverter(typeof(Controls.Converters.PTZConverter))]
        public float Tilt
        {
            get { return this._tilt; }
            set
            {
                if (this._tilt != value)
                {
                    this._tilt = value;
                    this.RaisePropertyChanged(TiltPropName);
                    this.RegisterMove();
                }
            }
        }
        public const string TiltPropName = "Tilt";

        private float _zoom;
        [TypeConverter(typeof(Controls.Converters.PTZConverter))]
        public float Zoom
        {
            get { return this._zoom; }
            set
            {
                if (this._zoom != value)
                {
                    this._zoom = value;
                    this.RaisePropertyChanged(ZoomPropName);
                    this.RegisterMove();
                }
            }
        }
        public const string ZoomPropName = "Zoom";

        private PtzPresetData _selectedPreset;
        [TypeConverter(typeof(Controls.Converters.PTZSelectedPresetConverter))]
        public PtzPresetData SelectedPreset
        {
            get { return this._selectedPreset; }
            set
            {
                // Dependent flags are re-announced here because they are computed from the
                // selection and have no setters of their own.
                if (this._selectedPreset != value)
                {
                    this._selectedPreset = value;
                    this.RaisePropertyChanged(SelectedPresetPropName);
                    this.RaisePropertyChanged(IsPresetSelectedPropName);
                    this.RaisePropertyChanged(CanDoActionOnSelectedPresetPropName);
                    this.RaisePropertyChanged(CanDoExclusiveHomeActionsPropName);
                }
            }
        }
        public const string SelectedPresetPropName = "SelectedPreset";

        public bool IsPresetSelected
        {
            get
            {
                return this._selectedPreset != null;
            }
        }

        /// <summary>
        /// False both with no selection and when the selected preset is the camera's home position.
        /// </summary>
        public bool SelectedPresetIsNotHome
        {
            get
            {
                return this._selectedPreset != null && !this._selectedPreset.IsHomePosition;
            }
        }

        public const string IsPresetSelectedPropName = "IsPresetSelected";

        /// <summary>
        /// Actions need both a selection and an open configuration session on the server view
        /// model.
        /// </summary>
        public bool CanDoActionOnSelectedPreset
        {
            get
            {
                return this.IsPresetSelected && this.cameraVm.ServerConfigVm.HasConfigSession;
            }
        }
        public const string CanDoActionOnSelectedPresetPropName = "CanDoActionOnSelectedPreset";

        public bool CanDoExclusiveHomeActions
        {
            get
            {
                return this.SelectedPresetIsNotHome && this.cameraVm.ServerConfigVm.HasConfigSession;
            }
        }
        public const string CanDoExclusiveHomeActionsPropName = "CanDoExclusiveHomeActions";

        /// <summary>
        /// Only HasConfigSession affects these computed flags; other server property changes are
        /// ignored.
        /// </summary>
        private void ServerConfigVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasConfigSession")
            {
                this.RaisePropertyChanged(CanDoActionOnSelectedPresetPropName);
                this.RaisePropertyChanged(CanDoExclusiveHomeActionsPropName);
            }
        }

        #endregion
        #region remote methods
        /// <summary>
        /// If the first call throws, the client is rebuilt once and the call retried once; every
        /// failure is logged and reported through OnError instead of being thrown.
        /// </summary>
        private void RemoteCall(Action<CCPTZClient> method)
        {
            if (method == null)
            {
                return;
            }

            try
            {
                // Unlike the generic overload, a null client is not checked first, so the call
                // runs and a throw leads to the rebuild path.
                method(this.ptzClient);
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig RemoteCall Reinitialize client");

                string error = string.Empty;
                // InitPtzClient calls the client directly for capabilities and status, so a
                // failure there does not start another reconnect.
                if (!this.InitPtzClient())
                {
                    error = Properties.Resources.PTZConfig_NoServerConnection;
                    OnError?.Invoke(error);
                    return;
                }
                else
                {
                    try
                    {
                        method(this.ptzClient);
                        return;
                    }
                    catch (Exception ex2)
                    {
                        Utility.Logging.HandleSilent(ex2, "PtzPresetConfig RemoteCall");
                        OnError?.Invoke(Properties.Resources.PTZConfig_NoServerConnection);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns default(T), which is null for reference results such as preset arrays or tokens,
        /// when there is no method or client, or when both attempts fail.
        /// </summary>
        private T RemoteCall<T>(Func<CCPTZClient, T> method)
        {
            if (method == null || ptzClient == null)
            {
                return default(T);
            }

            try
            {
                return method(this.ptzClient);
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig RemoteCall Reinitialize client");

                string error = string.Empty;
                if (!this.InitPtzClient())
                {
                    error = Properties.Resources.PTZConfig_NoServerConnection;
                    OnError?.Invoke(error);
                    return default(T);
                }
                else
                {
                    try
                    {
                        return method(this.ptzClient);
                    }
                    catch (Exception ex2)
                    {
                        Utility.Logging.HandleSilent(ex2, "PtzPresetConfig RemoteCall");
                        OnError?.Invoke(Properties.Resources.PTZConfig_NoServerConnection);
                        return default(T);
                    }
                }
            }
        }
        #endregion

        #region Presets

        /// <summary>
        /// Runs the blocking client calls on a pool thread; it returns an empty list when the
        /// server reports no presets, and null only when an exception escapes the mapping.
        /// </summary>
        private async Task<List<PtzPresetData>> LoadPresetsAsync()
        {
            return 
            await Task.Run(() =>
            {
                try
                {
                    var presets = RemoteCall(client => client.GetPresets(this.cameraVm.CameraId));

                    PTZPreset homePreset = null;
                    try
                    {
                        // The home preset is queried only on V4 live servers, and any failure
                        // there is ignored so the normal preset list still loads.
                        if (this.cameraVm.ServerConfigVm.LiveServerVm.IsV4)
                        {
                            homePreset = RemoteCall(client => client.GetHomePreset(this.cameraVm.CameraId));
                        }
                    }
                    catch (Exception) { }

                    List<PtzPresetData> lPres = null;
                    if (presets != null)
                    {
                        lPres = new List<PtzPresetData>(presets.Length);
                        for (int i = 0; i < presets.Length; i++)
                        {
                            PtzPresetData preset;
                            // Null entries from the server are skipped; a preset is flagged as
                            // home when its token matches the home preset's token.
                            if (PtzPresetData.CreatePtzPresetData(presets[i], out preset))
                            {
                                if (homePreset != null && homePreset.token == preset.Token)
                                {
                                    preset.IsHomePosition = true;
                                }
                                lPres.Add(preset);
                            }
                        }
                    }
                    // Example: three presets with one null entry and the home token matching the
                    // second yields a two-item list with the second flagged as home.
                    return lPres ?? new List<PtzPresetData>();
                }
                catch (Exception ex)
                {
                    Utility.Logging.HandleSilent(ex, "PtzPresetConfig LoadPresets");
                    return null;
                }
            });
        }
                
        /// <summary>
        /// Returns the new list, or null after a failed load; a null list makes RemovePreset skip
        /// its local removal and the create/rename dialogs receive no existing names.
        /// </summary>
        public async Task<BindingList<PtzPresetData>> ReloadPresetsAsync()
        {
            var lPresets = await this.LoadPresetsAsync();
            if (lPresets != null)
            {
                this.presetList = new BindingList<PtzPresetData>(lPresets);
            }
            else
            {
                this.presetList = null;
            }

            return this.presetList;
        }

        #endregion

        #region actions

        /// <summary>
        /// Called from InitPtzClient and the status timer on background threads; the first pass
        /// marshals itself to the UI thread and the marshaled pass writes the three properties.
        /// </summary>
        public void SetCurrentPosition(PanTiltZoomVector position)
        {
            if (this.visualInvoker == null || position == null)
            {
                return;
            }
            bool bInvoked;
            // The position is forwarded as an argument so the UI-thread invocation receives the
            // same vector.
            this.visualInvoker.SafeInvoke(new Action<PanTiltZoomVector>(this.SetCurrentPosition), out bInvoked, position);
            if (bInvoked)
            {
                return;
            }

            // The flag is set only on the UI thread and reset in finally, so an exception while
            // setting a property cannot leave moves permanently suppressed.
            bSuppressMove = true;
            try
            {
                // move to current position directly
                this.Pan = position.x;
                this.Tilt = position.y;
                this.Zoom = position.z;
            }
            finally
            {
                bSuppressMove = false;
            }
        }

        /// <summary>
        /// Pending slider moves are dropped first so the move timer cannot send an older absolute
        /// position after the home command and undo it.
        /// </summary>
        public bool GotoHome(out string error)
        {
            // clear any move operations requested
            using (var locker = Util.Locker.AcquireLock(this.ptzMoveRequestsLock))
            {
                if (locker.LockAcquired)
                {
                    // If the lock cannot be taken, the queue is left as it is and the home request
                    // still goes out.
                    this.ptzMoveRequests.Clear();
                }
            }

            try
            {
                if (!this.HomeSupported)
                {
                    error = Properties.Resources.PTZConfig_HomeNotSupported;
                    return false;
                }

                var speed = new PanTiltZoomVector();

                if (this.cameraVm.ServerConfigVm.ServerIsV4)
                {
                    // Home is reached with the same Goto call that GotoPreset uses, but with a
                    // null preset token and a default-constructed speed vector.
                    RemoteCall(client => client.GotoV4(this.cameraVm.CameraId, null, speed, 
                        new LoginData(this.loggedInUser)));
                }
                else
                {
                    RemoteCall(client => client.Goto(this.cameraVm.CameraId, null, speed, 
                        this.loggedInUser?.Name, 
                        this.loggedInUser?.Password));
                }

                error = null;
                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig GotoHome");
                // Unlike the preset actions, which return false, unexpected errors here are
                // rethrown wrapped in PTZException.
                throw new ServerConfigViewmodel.PTZException(ex);
            }
        }

        /// <summary>
        /// Stores the current position with null name and null token through the plain SetPreset
        /// call; the result is not checked, so success only means no exception escaped.
        /// </summary>
        public bool SaveCurrToHome(out string error)
        {
            try
            {
                if (!this.HomeSupported)
                {
                    error = Properties.Resources.PTZConfig_HomeNotSupported;
                    return false;
                }

                if (this.cameraVm.ServerConfigVm.ServerIsV4)
                {
                    this.RemoteCall(client => client.SetPresetV4(this.cameraVm.CameraId, null, null,
                    new LoginData(this.loggedInUser)));
                }
                else
                {
                    this.RemoteCall(client => client.SetPreset(this.cameraVm.CameraId, null, null,
                    this.loggedInUser?.Name,
                    this.loggedInUser?.Password));
                }

                error = null;
                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig SaveCurrToHome");
                throw new ServerConfigViewmodel.PTZException(ex);
            }
        }

        /// <summary>
        /// Creates a new preset under the given name with a null token; the home variant is used
        /// only when home configuration is allowed and requested, and the returned token is
        /// discarded.
        /// </summary>
        private void SetPreset(bool useAsHome, string name)
        {
            if (this.CanConfigHomePositions && useAsHome)
            {
                if (this.cameraVm.ServerConfigVm.ServerIsV4)
                {
                    this.RemoteCall(client => client.SetHomePresetV4(this.cameraVm.CameraId, name, null,
                    new LoginData(this.loggedInUser)));
                }
                else
                {
                    this.RemoteCall(client => client.SetHomePreset(this.cameraVm.CameraId, name, null,
                    this.loggedInUser?.Name,
                    this.loggedInUser?.Password));
                }
                return;
            }

            if (this.cameraVm.ServerConfigVm.ServerIsV4)
            {
                this.RemoteCall(client => client.SetPresetV4(this.cameraVm.CameraId, name, null,
                new LoginData(this.loggedInUser)));
            }
            else
            {
                this.RemoteCall(client => client.SetPreset(this.cameraVm.CameraId, name, null,
                this.loggedInUser?.Name,
                this.loggedInUser?.Password));
            }
        }

        /// <summary>
        /// Returns false when nothing is selected or an exception escapes; remote failures inside
        /// RemoteCall are reported through OnError instead.
        /// </summary>
        public bool GotoPreset()
        {
            try
            {
                var preset = this.SelectedPreset;
                if (preset == null)
                {
                    throw new Exception("No selected preset");
                }

                var speed = new PanTiltZoomVector();

                if (this.cameraVm.ServerConfigVm.ServerIsV4)
                {
                    RemoteCall(client => client.GotoV4(this.cameraVm.CameraId, preset.Token, speed,
                        new LoginData(this.loggedInUser)));
                }
                else
                {
                    RemoteCall(client => client.Goto(this.cameraVm.CameraId, preset.Token, speed,
                        this.loggedInUser?.Name,
                        this.loggedInUser?.Password));
                }

                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig GotoPreset");
                return false;
            }
        }

        /// <summary>
        /// Overwrites the selected preset with the current camera position, reusing its name and
        /// token, and saves it as home only when CanConfigHomePositions allows it.
        /// </summary>
        public bool SaveCurrToPreset(bool useAsHomePosition)
        {
            try
            {
                var preset = this.SelectedPreset;
                if (preset != null)
                {
                    string retToken = string.Empty;
                    if (this.CanConfigHomePositions && useAsHomePosition)
                    {
                        if (this.cameraVm.ServerConfigVm.ServerIsV4)
                        {
                            retToken = this.RemoteCall(client => client.SetHomePresetV4(this.cameraVm.CameraId, preset.Name, preset.Token,
                            new LoginData(this.loggedInUser)));
                        }
                        else
                        {
                            retToken = this.RemoteCall(client => client.SetHomePreset(this.cameraVm.CameraId, preset.Name, preset.Token,
                            this.loggedInUser?.Name,
                            this.loggedInUser?.Password));
                        }
                    }
                    else if (this.cameraVm.ServerConfigVm.ServerIsV4)
                    {
                        retToken = this.RemoteCall(client => client.SetPresetV4(this.cameraVm.CameraId, preset.Name, preset.Token,
                        new LoginData(this.loggedInUser)));
                    }
                    else
                    {
                        retToken = this.RemoteCall(client => client.SetPreset(this.cameraVm.CameraId, preset.Name, preset.Token,
                        this.loggedInUser?.Name,
                        this.loggedInUser?.Password));
                    }

                    // Success requires the server to hand back the same token; a failed RemoteCall
                    // yields null, which never equals a non-null token.
                    return retToken == preset.Token;
                }

                return false;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig SaveCurrToPreset");
                return false;
            }
        }

        /// <summary>
        /// Deletes the selected preset on the server and then from the local list; the local
        /// removal happens after any RemoteCall outcome because that call reports errors only
        /// through OnError.
        /// </summary>
        public bool RemovePreset()
        {
            try
            {
                var preset = this.SelectedPreset;
                if (preset != null)
                {
                    if (this.cameraVm.ServerConfigVm.ServerIsV4)
                    {
                        RemoteCall(client => client.RemovePresetV4(this.cameraVm.CameraId, preset.Token,
                            new LoginData(this.loggedInUser)));
                    }
                    else
                    {
                        RemoteCall(client => client.RemovePreset(this.cameraVm.CameraId, preset.Token,
                            this.loggedInUser?.Name,
                            this.loggedInUser?.Password));
                    }

                    // A null list after a failed reload is skipped, so only the server-side delete
                    // happens.
                    if (this.presetList != null)
                    {
                        this.presetList.Remove(preset);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig SaveCurrToPreset");
                return false;
            }
        }

        /// <summary>
        /// Returns true when the dialog ends normally, including on cancel; isNewCreated tells the
        /// caller whether a brand-new preset was requested, and false means an exception was
        /// logged.
        /// </summary>
        public bool CreateNewPreset(out bool isNewCreated)
        {
            isNewCreated = false;
            try
            {
                using (var frm = new CreatePresetForm(this.presetList?.Select(pr => pr.Name).ToList(), this.CanConfigHomePositions))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        bool bOverwritten = false;
                        if (frm.OverwritePreset)
                        {
                            // The dialog matches existing presets by name, so the first preset
                            // with that name becomes the selection before its position is
                            // overwritten.
                            this.SelectedPreset = this.presetList.FirstOrDefault(pr => pr.Name == frm.PresetName);
                            bOverwritten = this.SaveCurrToPreset(frm.UseAsHomePosition);
                        }
                        // A failed overwrite falls back to creating a new preset under the chosen
                        // name.
                        if (!bOverwritten)
                        {
                            this.SetPreset(frm.UseAsHomePosition, frm.PresetName);
                            isNewCreated = true;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig CreateNewPreset");
                return false;
            }
        }

        /// <summary>
        /// Renaming is done as create-then-delete: the current camera position is saved under the
        /// new name, then the original preset is selected again and removed.
        /// </summary>
        public bool RenamePreset()
        {
            try
            {
                var preset = this.SelectedPreset;
                if (preset != null)
                {
                    bool bOverwritten = false;
                    using (var frm = new CreatePresetForm(this.presetList?.Select(pr => pr.Name).ToList(), this.CanConfigHomePositions, preset.Name))
                    {
                        if (frm.ShowDialog() != DialogResult.OK)
                        {
                            // A cancelled dialog counts as success with nothing changed.
                            return true;
                        }

                        if (frm.OverwritePreset)
                        {
                            var bSameName = preset.Name == frm.PresetName;
                            // Example: keeping the name and the home flag of "A" is a no-op, while
                            // keeping the name but ticking home re-saves "A" as home and stops at
                            // the next check.
                            if (bSameName && frm.UseAsHomePosition == preset.IsHomePosition)
                            {
                                // no change asked --> throw away
                                return true;
                            }

                            this.SelectedPreset = this.presetList.FirstOrDefault(pr => pr.Name == frm.PresetName);
                            bOverwritten = this.SaveCurrToPreset(frm.UseAsHomePosition);
                            // With the same name the original preset was updated in place, so
                            // removing it afterwards would delete the result.
                            if (bSameName)
                            {
                                // throw away since we already overwritten
                                return true;
                            }
                        }
                        // Reached for a new name, or when overwriting another preset failed; a
                        // throw here leaves bOverwritten false, so the original is kept.
                        if (!bOverwritten)
                        {
                            try
                            {
                                this.SetPreset(frm.UseAsHomePosition, frm.PresetName);
                                bOverwritten = true;
                            }
                            catch (Exception ex)
                            {
                                Utility.Logging.HandleSilent(ex, @"PtzPresetConfig RenamePreset Saving New Preset with name <<{0}>> failed", frm.PresetName ?? "NULL");
                            }
                        }
                    }

                    if (!bOverwritten)
                    {
                        return false;
                    }
                    // The selection may have moved to the overwrite target, so the original preset
                    // is reselected before RemovePreset deletes it.
                    this.SelectedPreset = preset;
                    this.RemovePreset();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig RenamePreset");
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Result carrier for InitAsync; for a new camera only IsForNewCamera and IsSuccess are
        /// meaningful.
        /// </summary>
        public class PtzInitData
        {
            public bool IsSuccess { get; set; }
            public string ErrorMessage { get; set; }
            public Control LiveViewControl { get; set; }
            public PTZPositionZoomCapabilities AbsoluteMoveRange { get; set; }
            public BindingList<PtzPresetData> Presets { get; set; }
            public bool HomeSupported { get; set; }
            public bool IsForNewCamera { get; set; }
        }

        /// <summary>
        /// Snapshot of one server preset; everything except IsHomePosition is fixed at
        /// construction.
        /// </summary>
        public class PtzPresetData
        {
            public const string NamePropName = "Name";

            public int Number { get; private set; }
            public string Name { get; private set; }
            /// <summary>
            /// Settable because LoadPresetsAsync marks it afterwards by comparing tokens with the
            /// separately fetched home preset.
            /// </summary>
            public bool IsHomePosition { get; set; }

            public string Token { get; private set; }
            public bool HasPosition { get; private set; }
            public float Pan { get; private set; }
            public float Tilt { get; private set; }
            public float Zoom { get; private set; }

            /// <summary>
            /// When the server preset carries no position, HasPosition is false and Pan, Tilt and
            /// Zoom keep their zero defaults.
            /// </summary>
            private PtzPresetData(PTZPreset preset)
            {
                Number = preset.Number;
                Name = preset.Name;

                Token = preset.token;
                if (preset.position != null)
                {
                    HasPosition = true;

                    Pan = preset.position.x;
                    Tilt = preset.position.y;
                    Zoom = preset.position.z;
                }
                else
                {
                    HasPosition = false;
                }
            }

            /// <summary>
            /// Factory used by the loader so null server entries are reported as false and skipped
            /// rather than throwing.
            /// </summary>
            public static bool CreatePtzPresetData(PTZPreset preset, out PtzPresetData presetData)
            {
                if (preset == null)
                {
                    presetData = null;
                    return false;
                }

                presetData = new PtzPresetData(preset);
                return true;
            }
        }

        #region Move actions

        /// <summary>
        /// Replaces any existing move timer so repeated InitAsync calls never leave two timers
        /// draining the same stack.
        /// </summary>
        public void StartPtzMoveTimer()
        {
            StopPtzMoveTimer();

            this.tmrPtzMove = new Timer();
            this.tmrPtzMove.Interval = 200;
            // With AutoReset off, the next tick is scheduled only by the handler's finally block,
            // so a slow move call delays the next one instead of overlapping it.
            this.tmrPtzMove.AutoReset = false;
            this.tmrPtzMove.Elapsed += tmrPtzMove_Elapsed;
            this.tmrPtzMove.Enabled = true;
        }

        public void StopPtzMoveTimer()
        {
            if (this.tmrPtzMove != null)
            {
                this.tmrPtzMove.Elapsed -= tmrPtzMove_Elapsed;
                this.tmrPtzMove.Dispose();
                this.tmrPtzMove = null;
            }
        }

        /// <summary>
        /// Same one-shot pattern as the move timer with a 1500 ms interval; InitAsync starts the
        /// move timer but not this one.
        /// </summary>
        public void StartPtzStatusTimer()
        {
            StopPtzStatusTimer();

            this.tmrPtzStatus = new Timer();
            this.tmrPtzStatus.Interval = 1500;
            this.tmrPtzStatus.AutoReset = false;
            this.tmrPtzStatus.Elapsed += tmrPtzStatus_Elapsed;
            this.tmrPtzStatus.Enabled = true;
        }

        public void StopPtzStatusTimer()
        {
            if (this.tmrPtzStatus != null)
            {
                this.tmrPtzStatus.Elapsed -= tmrPtzStatus_Elapsed;
                this.tmrPtzStatus.Dispose();
                this.tmrPtzStatus = null;
            }
        }

        /// <summary>
        /// At each tick, at most one absolute move is sent: the newest queued position, which is
        /// sent outside the lock so slider input is not blocked during the remote call.
        /// </summary>
        private void tmrPtzMove_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                PanTiltZoomVector pos = null;
                using (var locker = Util.Locker.AcquireLock(this.ptzMoveRequestsLock))
                {
                    if (!locker.LockAcquired || ptzMoveRequests.Count == 0)
                    {
                        return;
                    }

                    // Example: a drag that queues positions 10, 12 and 15 within one interval
                    // sends only 15; popping it and clearing the rest discards 10 and 12.
                    pos = this.ptzMoveRequests.Pop();
                    this.ptzMoveRequests.Clear();
                }

                if (pos != null)
                {
                    MoveToPosition(pos);
                }
            }
            finally
            {
                // The timer is re-armed only while the object is not disposed and the field still
                // holds a timer, which lets Dispose stop the cycle.
                if (iDisposed == 0)
                {
                    // re-enable after a while
                    if (this.tmrPtzMove != null)
                    {
                        this.tmrPtzMove.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Pulls the camera's reported position into the sliders, but only while no user move is
        /// pending, so the status never overwrites a position the user has just chosen.
        /// </summary>
        private void tmrPtzStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                using (var locker = Util.Locker.AcquireLock(this.ptzMoveRequestsLock))
                {
                    // A pending move means the user is driving the camera, so this tick skips the
                    // status request entirely.
                    if (!locker.LockAcquired || ptzMoveRequests.Count > 0)
                    {
                        return;
                    }
                }

                var status = RemoteCall(client => client.GetStatus(this.cameraVm.CameraId));
                if (status != null)
                {
                    bool bValidStatus = false;
                    // Rechecked after the remote call because a move may have been queued while
                    // GetStatus was running; the 0 argument makes this a separate attempt from the
                    // first acquisition.
                    using (var locker = Util.Locker.AcquireLock(this.ptzMoveRequestsLock, 0))
                    {
                        if (locker.LockAcquired && this.ptzMoveRequests.Count == 0)
                        {
                            bValidStatus = true;
                        }
                    }
                    if (bValidStatus)
                    {
                        SetCurrentPosition(status.position);
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig tmrPtzStatus_Elapsed");
                return;
            }
            finally
            {
                if (iDisposed == 0)
                {
                    // re-enable after a while
                    if (this.tmrPtzStatus != null)
                    {
                        this.tmrPtzStatus.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sends an absolute move with a default-constructed speed vector, choosing the V4 or
        /// legacy call by server version; errors are logged and not rethrown.
        /// </summary>
        private void MoveToPosition(PanTiltZoomVector position)
        {
            try
            {
                PanTiltZoomVector speed = new PanTiltZoomVector();

                if (this.cameraVm.ServerConfigVm.ServerIsV4)
                {
                    RemoteCall(client => client.AbsoluteMoveV4(this.cameraVm.CameraId, position, speed,
                        new LoginData(this.loggedInUser)));
                }
                else
                {
                    RemoteCall(client => client.AbsoluteMove(this.cameraVm.CameraId, position, speed,
                        this.loggedInUser?.Name,
                        this.loggedInUser?.Password));
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "PtzPresetConfig Pan");
            }
        }

        /// <summary>
        /// Queues the three current axis values together so every request is a complete absolute
        /// position; requests are dropped while bSuppressMove is set or the lock cannot be taken.
        /// </summary>
        private void RegisterMove()
        {
            if (this.bSuppressMove)
            {
                return;
            }

            // A fresh vector per request keeps each stack entry independent of later property
            // changes.
            var newPosition = new PanTiltZoomVector()
            {
                x = this.Pan,
                y = this.Tilt,
                z = this.Zoom
            };

            using (var locker = Util.Locker.AcquireLock(this.ptzMoveRequestsLock))
            {
                if (!locker.LockAcquired)
                {
                    return;
                }
                this.ptzMoveRequests.Push(newPosition);
            }
        }
        #endregion

        #region disposing

        /// <summary>
        /// Interlocked.Exchange makes repeated calls return early, so cleanup runs once even if
        /// Dispose is called from several places.
        /// </summary>
        public void Dispose()
        {
            var disposing = Interlocked.Exchange(ref iDisposed, 1);
            if (disposing == 1)
            {
                return;
            }

            // Detaching the handler and clearing the invoker first means a timer tick still in
            // flight cannot push values into the view after teardown starts.
            this.cameraVm.ServerConfigVm.PropertyChanged -= ServerConfigVm_PropertyChanged;
            this.visualInvoker = null;

            this.StopPtzMoveTimer();
            this.StopPtzStatusTimer();
            this.DisposeClient();
            this.DisposeCamView();
        }

        /// <summary>
        /// Also used by InitPtzClient to discard the old client before a reconnect; it clears the
        /// connected flag whether or not a client existed.
        /// </summary>
        private void DisposeClient()
        {
            this.bClientIsConnected = false;
            if (this.ptzClient != null)
            {
                this.ptzClient.SafeClose();
                this.ptzClient = null;
            }
        }

        /// <summary>
        /// Releases the preview entry registered under this instance's token; it is public, so the
        /// preview can be released without disposing the whole object.
        /// </summary>
        public void DisposeCamView()
        {
            CamViewManager.CleanupCamManager(this.camViewMgrToken);
        }
        #endregion
    }
}
