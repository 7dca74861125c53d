/*
 * Configures a camera source that reads video from a machine-vision server over WCF, and writes
 * the chosen server, program and video output back into a MachineVisionSourceConfig. Init loads
 * host and port from the config and starts a WS-Discovery search on a background task. Each found
 * endpoint is queried for its programs and video output modules and added to DiscoveredServers
 * under discoLock. Every host or port change re-matches that list to pick a server. Picking a
 * server rebuilds the program list, and picking a program rebuilds the output list; while
 * bSetConfigAfterLoading is set, these rebuilds reselect the stored program and camera ids.
 * UI-facing updates go through the attached MachineVisionControl when there is one and run on the
 * calling thread otherwise, and ValidateSelectedServerLocation loads a server that was not
 * discovered on a cancellable task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.Capture.MachineVision;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// Implements IDisposable because it starts background discovery and server-info tasks, which
    /// Dispose cancels and waits for before dropping the attached control.
    /// </summary>
    public class MachineVisionSource : BaseCameraSource, IDisposable
    {
        #region ctor
        public MachineVisionSource(CameraSourceConfig camSourceConfig)
          : base(camSourceConfig, typeof(MachineVisionSourceConfig))
        {
            // -1 means no server from DiscoveredServers is selected; SelectServer uses the same
            // value for an out-of-range index and for a server loaded by address.
            this.SelectedServerIndex = -1;
        }
        #endregion ctor

        #region BaseCameraSource implementation
 
        /// <summary>
        /// Order matters: LoadSettings assigns HostName and PortNr, whose setters re-run server
        /// matching, and StartDiscovery(true) then sets bSetConfigAfterLoading so the stored
        /// program and camera ids are reselected once a matching server turns up.
        /// </summary>
        public override void Init(Control configControl, bool bIsNew)
        {
            base.Init(configControl, bIsNew);
            this.LoadSettings();
            this.StartDiscovery(true);
        }

        /// <summary>
        /// Assigns through the property setters, so each assignment also re-matches the discovered
        /// servers and may change SelectedServer.
        /// </summary>
        private void LoadSettings()
        {
            var config = (MachineVisionSourceConfig)CamSourceConfig;
            this.HostName = config.MVisionAddress;
            this.PortNr = config.MVisionControlPort;
        }

        /// <summary>
        /// Copies the current selection into the config before the base class saves its part; the
        /// base call comes last so it sees these values.
        /// </summary>
        public override void UpdateSettings()
        {
            var config = (MachineVisionSourceConfig)CamSourceConfig;
            config.MVisionAddress = this.HostName;
            config.MVisionControlPort = this.PortNr;
            // With no program selected only ProgramName is cleared; ProgramID and the offline
            // fields keep their earlier values.
            if (SelectedProg != null)
            {
                config.ProgramName = SelectedProg.Name;
                config.ProgramID = SelectedProg.ProgramId;
                config.OfflineProcess = SelectedProg.OfflineProcess;
                config.OfflineSyncCamId = SelectedProg.SyncCamId ?? String.Empty;
            }
            else
            {
                config.ProgramName = String.Empty;
            }

            if (SelectedVideoOutput != null)
            {
                config.CameraName = SelectedVideoOutput.Name;
                config.CameraID = SelectedVideoOutput.CameraId;
                config.Width = SelectedVideoOutput.Width;
                config.Height = SelectedVideoOutput.Height;
                config.GopSize = SelectedVideoOutput.GOPSize;
                // FrameDuration is in 100-nanosecond units: at 30 fps, 10000000 / 30.0 =
                // 333333.33, which the cast truncates to 333333. A framerate of 0 is stored as 0
                // instead of being divided.
                config.FrameDuration = SelectedVideoOutput.Framerate == 0 ? 0 : (long)(10000000 / SelectedVideoOutput.Framerate);
                config.MVisionDataPort = SelectedVideoOutput.PortNr;
            }
            else
            {
                config.CameraName = String.Empty;
            }
            base.UpdateSettings();
        }

        #endregion BaseCameraSource implementation

        #region Discovery

        #region Discovery fields

        /// <summary>
        /// Used as the Duration of the FindCriteria, so one discovery run lasts about three seconds
        /// before FindCompleted fires.
        /// </summary>
        private const Int32 DiscoveryTimeoutInSecs = 3;

        /// <summary>
        /// Holds a DiscoveryStates value as an Int32 so Interlocked can switch it atomically: Wait
        /// to Loading in StartDiscovery, Loading to Done in FindCompleted, Loading to Cancel in
        /// CancelDiscovery, and back to Wait in FindCompleted's finally block.
        /// </summary>
        private Int32 iDiscoveryState;
        private DiscoveryClient discoClient;

        /// <summary>
        /// The user-state token passed to FindAsync and again to CancelAsync, so the cancel targets
        /// the same find operation.
        /// </summary>
        private Object asyncDiscoIdentifier = new Object();

        #endregion Discovery fields

        /// <summary>
        /// Starts signalled so waiting on it with no discovery running returns at once;
        /// StartDiscovery resets it and FindCompleted sets it after cleanup, which Dispose waits
        /// for.
        /// </summary>
        private ManualResetEvent evDiscoveryFinish = new ManualResetEvent(true);
        /// <summary>
        /// The attached control whose SafeInvoke moves calls onto its thread; when it is null every
        /// call runs directly on the calling thread.
        /// </summary>
        private MachineVisionControl invoker;
        /// <summary>
        /// Guards DiscoveredServers; LockBindingList lets outside code take the same lock.
        /// </summary>
        private Object discoLock = new Object();

        /// <summary>
        /// True at construction and afterwards set from StartDiscovery's argument; while true,
        /// ReloadProgs and ReloadVideoOutputs restore the ids from the config and turn on
        /// SuppressPropertyChangedHandling.
        /// </summary>
        private Boolean bSetConfigAfterLoading = true;
        /// <summary>
        /// When true, the SelectedServer setter does not copy the server's name and port into
        /// HostName and PortNr; UpdateLookupLists and the object overload of SelectServer set it so
        /// selecting a server does not overwrite the values it was matched on.
        /// </summary>
        private Boolean bSuppressSelectionChanged;

        #region DisoveryLoading

        /// <summary>
        /// The compare-exchange from Wait to Loading lets only one discovery run at a time; a call
        /// made while a run is loading or being cancelled returns without doing anything.
        /// </summary>
        public void StartDiscovery(Boolean bFromInitialize)
        {
            if (Interlocked.CompareExchange(ref this.iDiscoveryState, (Int32)DiscoveryStates.Loading, (Int32)DiscoveryStates.Wait) != (Int32)DiscoveryStates.Wait)
            {
                return;
            }
            this.evDiscoveryFinish.Reset();
            this.ProgressText = Resources.CameraConfiguration_MachineVision_DiscoverNetwork;
            this.DiscoveryStateChanged();

            this.bSetConfigAfterLoading = bFromInitialize;
            // The search starts on a pool thread and results arrive through the two
            // DiscoveryClient event handlers, not through this method.
            Task.Factory.StartNew(this.StartDiscovering);
        }

        /// <summary>
        /// Creates a new DiscoveryClient for each run; FindCompleted closes it, unhooks both
        /// handlers and clears the field.
        /// </summary>
        private void StartDiscovering()
        {
            this.discoClient = DiscoveryClientEx.Create();
            FindCriteria crit = new FindCriteria(typeof(IMVisionWCFInfoService))
            {
                Duration = TimeSpan.FromSeconds(DiscoveryTimeoutInSecs),
            };

            this.discoClient.FindProgressChanged += this.discoClient_FindProgressChanged;
            this.discoClient.FindCompleted += this.discoClient_FindCompleted;
            // FindProgressChanged fires for each endpoint as it answers, and FindCompleted fires
            // once at the end, whether the run finished, failed or was cancelled.
            this.discoClient.FindAsync(crit, this.asyncDiscoIdentifier);
        }

        private void discoClient_FindCompleted(object sender, FindCompletedEventArgs e)
        {
            try
            {
                // Moving Loading to Done fails when CancelDiscovery has already set Cancel; the
                // results are then ignored, but the finally block still resets the state to Wait.
                if (Interlocked.CompareExchange(ref this.iDiscoveryState, (Int32)DiscoveryStates.Done, (Int32)DiscoveryStates.Loading) != (Int32)DiscoveryStates.Loading)
                {
                    this.RemoveError();
                    return;
                }

                // The short message goes to ErrorMessage and the full exception text to
                // ErrorMessageTooltip.
                if (e.Error != null)
                {
                    this.SetError(Resources.CameraConfiguration_MachineVision_DiscoveryError, e.Error.GetFullExceptionMessage());
                    return;
                }

                this.RemoveError();
                if (e.Cancelled)
                {
                    return;
                }

                // The final result repeats endpoints already handled by FindProgressChanged; the
                // CompareTo check below skips any whose URI string already matches a listed
                // server's URL.
                List<EndpointAddress> ls = e.Result.Endpoints.Select(ep => ep.Address).ToList();
                if (ls.Any())
                {
                    // If discoLock cannot be taken, the whole final endpoint list is dropped, and
                    // only servers added by progress events remain.
                    using (Locker discoLocker = Locker.AcquireLock(this.discoLock))
                    {
                        if (!discoLocker.LockAcquired)
                        {
                            return;
                        }
                        foreach (EndpointAddress ep in ls)
                        {
                            if (!this.DiscoveredServers.Any(srv => srv.CompareTo(ep) == 0))
                            {
                                try
                                {
                                    CaptureMVServerInfo info = this.GetServerInfo(ep);
                                    if (info != null)
                                    {
                                        this.AddDiscoveredServerSafe(info);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A server that fails to answer is logged and skipped so the
                                    // remaining endpoints are still queried.
                                    Logging.HandleSilent(ex, "MachineVisionSource discoClient_FindCompleted Get Serverinfo");
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Cleanup runs on every path, including the early returns for cancel and error; a
                // failure while closing the client is logged and does not stop the state reset
                // below.
                try
                {
                    this.discoClient.Close();
                    this.discoClient.FindProgressChanged -= this.discoClient_FindProgressChanged;
                    this.discoClient.FindCompleted -= this.discoClient_FindCompleted;
                    this.discoClient = null;
                }
                catch (Exception ex)
                {
                    Logging.HandleSilent(ex, "MachineVisionSource discoClient.Close()");
                }
                // The state goes back to Wait before the event is set and IsDicovering is raised,
                // so anything woken by them can start a new discovery at once.
                Interlocked.Exchange(ref this.iDiscoveryState, (Int32)DiscoveryStates.Wait);
                this.evDiscoveryFinish.Set();
                this.DiscoveryStateChanged();
            }
        }

        /// <summary>
        /// Queries each endpoint as soon as it is found, so servers show up while discovery is
        /// still running; exceptions are logged so one bad server does not end the search.
        /// </summary>
        private void discoClient_FindProgressChanged(Object sender, FindProgressChangedEventArgs e)
        {
            try
            {
                CaptureMVServerInfo info = this.GetServerInfo(e.EndpointDiscoveryMetadata.Address);
                if (info != null)
                {
                    this.AddDiscoveredServerSafe(info);
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "MachineVisionSource discoClient_FindProgressChanged");
            }
        }

        /// <summary>
        /// Opens an info client on the endpoint and builds a CaptureMVServerInfo from one
        /// GetAllHalconProgramsInfo call, with each program and its video output modules. It
        /// returns null when the server returns no info, and exceptions from Open or the call pass
        /// to the caller. The client is closed in the finally block on every path.
        /// </summary>
        private CaptureMVServerInfo GetServerInfo(EndpointAddress epMachineVision)
        {
            CMachineVisionInfoClient mvInfoClient = null;
            try
            {
                mvInfoClient = new CMachineVisionInfoClient(epMachineVision);
                mvInfoClient.Open();

                MVInfo fullInfo = mvInfoClient.GetAllHalconProgramsInfo();
                if (fullInfo == null)
                {
                    return null;
                }
                CaptureMVServerInfo info = new CaptureMVServerInfo(epMachineVision.Uri)
                {
                    Name = fullInfo.Hostname,
                    Version = fullInfo.Version.ToString(3),
                    Status = fullInfo.Status
                };

                List<MVProgramInfo> progList = fullInfo.HalconPrograms;
                if (progList != null)
                {
                    foreach (MVProgramInfo prog in progList)
                    {
                        CaptureMVProgramInfo progInfo = new CaptureMVProgramInfo(prog.Name, prog.ProgramId, prog.OfflineProcessing, prog.OfflineMasterServer, prog.OfflineMasterId, prog.OfflineMasterServer);
                        // The list is sized to the module count up front, and each module becomes
                        // one CaptureMVVideoOutputInfo in server order.
                        progInfo.VideoOutputs = new List<CaptureMVVideoOutputInfo>(prog.VideoOutputModules.Count);
                        for (var i = 0; i < prog.VideoOutputModules.Count; ++i)
                        {
                            MVVideoOutModuleInfo videoOutMod = prog.VideoOutputModules[i];
                            progInfo.VideoOutputs.Add(new CaptureMVVideoOutputInfo(videoOutMod));
                        }
                        info.Programs.Add(progInfo);
                    }
                }
                return info;
            }
            finally
            {
                if (mvInfoClient != null)
                {
                    mvInfoClient.SafeClose();
                }
            }
        }

        /// <summary>
        /// Ignores null, and under discoLock skips a server whose URL already matches a listed one,
        /// so progress and completion events cannot add the same server twice.
        /// </summary>
        private void AddDiscoveredServerSafe(CaptureMVServerInfo infServer)
        {
            if (infServer == null)
            {
                return;
            }
            using (Locker discoLocker = Locker.AcquireLock(this.discoLock))
            {
                if (!discoLocker.LockAcquired)
                {
                    return;
                }

                if (this.DiscoveredServers.Any(srv => srv.CompareTo(infServer) == 0))
                {
                    return;
                }

                Boolean bSuccess;
                if (this.invoker != null)
                {
                    // The held locker is passed along so UpdateLookupLists can check that the list
                    // lock is held; the direct call below runs when no control is attached or
                    // SafeInvoke reports failure.
                    this.invoker.SafeInvoke(new Action<CaptureMVServerInfo, Locker>(this.AddDiscoveredServer), out bSuccess, infServer, discoLocker);
                    if (bSuccess)
                    {
                        return;
                    }
                }

                this.AddDiscoveredServer(infServer, discoLocker);
            }
        }

        /// <summary>
        /// Re-matches with bAllowUpdateNull false, so a new server becomes selected only if it
        /// matches the current host and port, and a non-matching server never clears the existing
        /// selection.
        /// </summary>
        private void AddDiscoveredServer(CaptureMVServerInfo infServer, Locker discoLocker)
        {
            this.DiscoveredServers.Add(infServer);
            this.UpdateLookupLists(false, discoLocker);
        }

        /// <summary>
        /// Falls back to setting the two properties directly when there is no control or SafeInvoke
        /// reports failure.
        /// </summary>
        private void SetError(String error, String details)
        {
            if (this.invoker != null)
            {
                Boolean bSuccessful;
                this.invoker.SafeInvoke(new Action<String, String>(this.SetError), out bSuccessful, error, details);
                if (bSuccessful)
                {
                    return;
                }
            }
            this.ErrorMessage = error;
            this.ErrorMessageTooltip = details;
        }

        /// <summary>
        /// Clearing the error means setting both the message and the tooltip to empty strings.
        /// </summary>
        private void RemoveError()
        {
            this.SetError(String.Empty, String.Empty);
        }

        #endregion DisoveryLoading

        #region Cancelling

        /// <summary>
        /// Acts only while a discovery is loading: switching to Cancel makes FindCompleted ignore
        /// its results, and CancelAsync uses the same token as FindAsync.
        /// </summary>
        public void CancelDiscovery()
        {
            if (Interlocked.CompareExchange(ref this.iDiscoveryState, (Int32)DiscoveryStates.Cancel, (Int32)DiscoveryStates.Loading) == (Int32)DiscoveryStates.Loading)
            {
                this.ProgressText = Resources.DiscoverServer_Loading_Cancelling;
                this.discoClient.CancelAsync(this.asyncDiscoIdentifier);
            }
        }

        #endregion Cancelling

        #region Member access

        /// <summary>
        /// True in every state except Wait, so it stays true through Done and Cancel until
        /// FindCompleted's finally block resets the state.
        /// </summary>
        [TypeConverter(typeof(BoolInverter))]
        public Boolean IsDicovering
        {
            get
            {
                return this.iDiscoveryState != (Int32)DiscoveryStates.Wait;
            }
        }

        /// <summary>
        /// Raises IsDicovering on the control's thread when possible, because the state changes on
        /// discovery and pool threads.
        /// </summary>
        private void DiscoveryStateChanged()
        {
            if (this.invoker != null)
            {
                Boolean bSuccessful;
                this.invoker.SafeInvoke(new Action(this.DiscoveryStateChanged), out bSuccessful);
                if (bSuccessful)
                {
                    return;
                }
            }
            this.RaisePropertyChanged(IsDicoveringPropName);
        }

        /// <summary>
        /// Changed only under discoLock, and on the control's thread when one is attached; outside
        /// readers can take the same lock through LockBindingList.
        /// </summary>
        public BindingList<CaptureMVServerInfo> DiscoveredServers = new BindingList<CaptureMVServerInfo>();

        /// <summary>
        /// The caller gets the Locker and, like the using blocks in this class, should dispose it
        /// to release discoLock; the return value says whether the lock was taken.
        /// </summary>
        internal Boolean LockBindingList(out Locker locker)
        {
            locker = Locker.AcquireLock(this.discoLock);
            return locker.LockAcquired;
        }

        public const String IsDicoveringPropName = "IsDicovering";

        private String _progressText;
        /// <summary>
        /// Like the other properties here, the setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public String ProgressText
        {
            get { return this._progressText; }
            set
            {
                if (this._progressText != value)
                {
                    this._progressText = value;
                    this.RaisePropertyChanged(ProgressTextPropName);
                }
            }
        }
        public const String ProgressTextPropName = "ProgressText";

        private String _errorMessage;
        public String ErrorMessage
        {
            get { return this._errorMessage; }
            set
            {
                if (this._errorMessage != value)
                {
                    this._errorMessage = value;
                    this.RaisePropertyChanged(ErrorMessagePropName);
                }
            }
        }
        public const String ErrorMessagePropName = "ErrorMessage";

        private String _errorMessageTooltip;
        public String ErrorMessageTooltip
        {
            get { return this._errorMessageTooltip; }
            set
            {
                if (this._errorMessageTooltip != value)
                {
                    this._errorMessageTooltip = value;
                    this.RaisePropertyChanged(ErrorMessageTooltipPropName);
                }
            }
        }
        public const String ErrorMessageTooltipPropName = "ErrorMessageTooltip";

        #endregion Member access

        #endregion Discovery

        #region Programs, Output Modules & Selection

        #region Server Selection

        private CaptureMVServerInfo _selectedServer;
        /// <summary>
        /// The setter raises ServerIsSelected, copies the server's host and port into HostName and
        /// PortNr unless suppressed, and always rebuilds the program list; a null value leaves
        /// ProgramList empty.
        /// </summary>
        public CaptureMVServerInfo SelectedServer
        {
            get
            {
                return this._selectedServer;
            }
            set
            {
                if (this._selectedServer != value)
                {
                    this._selectedServer = value;
                    this.RaisePropertyChanged(ServerIsSelectedPropName);
                    if (!this.bSuppressSelectionChanged && value != null)
                    {
                        // A server with an empty Name falls back to the host part of its discovery
                        // URI, which UpdateLookupLists also accepts as a match.
                        this.HostName = String.IsNullOrEmpty(value.Name) ? value.IpAddress : value.Name;
                        this.PortNr = value.PortNr;
                    }
                    this.ReloadProgs();
                }
            }
        }

        public Boolean ServerIsSelected
        {
            get
            {
                return this._selectedServer != null;
            }
        }
        public const String ServerIsSelectedPropName = "ServerIsSelected";

        private String _hostName;
        /// <summary>
        /// Besides HostName, the setter raises CameraIsSelected and re-matches the discovered
        /// servers. If discoLock is not acquired, no server matches and, because bAllowUpdateNull
        /// is true, the selection is cleared.
        /// </summary>
        public String HostName
        {
            get
            {
                return this._hostName;
            }
            set
            {
                if (this._hostName != value)
                {
                    this._hostName = value;
                    this.RaisePropertyChanged(HostNamePropName);
                    this.RaisePropertyChanged(CameraIsSelectedPropName);
                    using (Locker discoLocker = Locker.AcquireLock(this.discoLock, 0))
                    {
                        this.UpdateLookupLists(true, discoLocker);
                    }
                }
            }
        }
        public const String HostNamePropName = "HostName";

        private Int32 _portNr;
        /// <summary>
        /// Same pattern as HostName: a port change re-matches the discovered servers and clears the
        /// selection when nothing matches.
        /// </summary>
        public Int32 PortNr
        {
            get
            {
                return this._portNr;
            }
            set
            {
                if (this._portNr != value)
                {
                    this._portNr = value;
                    this.RaisePropertyChanged(PortNrPropName);
                    this.RaisePropertyChanged(CameraIsSelectedPropName);
                    using (Locker discoLocker = Locker.AcquireLock(this.discoLock, 0))
                    {
                        this.UpdateLookupLists(true, discoLocker);
                    }
                }
            }
        }
        public const String PortNrPropName = "PortNr";

        /// <summary>
        /// Used by both SelectServer overload callers, ValidateSelectedServerLocation and the
        /// server-info load, so only one of them picks a server at a time.
        /// </summary>
        private Object serverSelectLock = new Object();

        /// <summary>
        /// Cancels any server-info load first, waiting up to ten seconds, so a late load result
        /// cannot replace this choice. An index inside DiscoveredServers selects that server and
        /// clears the error; any other index, including -1, clears the selection.
        /// </summary>
        public void SelectServer(Int32 itemIndex)
        {
            using (var serverLocker = Locker.AcquireLock(this.serverSelectLock))
            {
                if (!serverLocker.LockAcquired)
                {
                    return;
                }
                
                this.CancelGetServerInfo();
                if (itemIndex >= 0 && this.DiscoveredServers.Count > itemIndex)
                {
                    this.SelectedServerIndex = itemIndex;
                    this.SelectedServer = this.DiscoveredServers[itemIndex];
                    this.RemoveError();
                }
                else
                {
                    this.SelectedServerIndex = -1;
                    this.SelectedServer = null;
                }
            }
        }

        /// <summary>
        /// -1 both when nothing is selected and when the selected server was loaded by address
        /// instead of taken from DiscoveredServers.
        /// </summary>
        public Int32 SelectedServerIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Once attached, list changes, errors and selection updates from background threads are
        /// marshalled through this control.
        /// </summary>
        public void AttachControl(MachineVisionControl control)
        {
            this.invoker = control;
        }

        /// <summary>
        /// After detaching, later updates run directly on whatever thread raises them.
        /// </summary>
        public void DetachControl()
        {
            this.invoker = null;
        }

        /// <summary>
        /// Finds the first discovered server whose Name or IpAddress equals HostName, ignoring
        /// case, and whose port equals PortNr. With HostName "CAMSRV" and port 8000, a server named
        /// "camsrv" on 8000 matches but one on 8001 does not. The result, including -1, goes to
        /// SelectServer unless bAllowUpdateNull is false and nothing matched.
        /// </summary>
        private void UpdateLookupLists(Boolean bAllowUpdateNull, Locker discoLocker)
        {
            try
            {
                if (this.invoker != null)
                {
                    Boolean bSuccess;
                    this.invoker.SafeInvoke(new Action<Boolean, Locker>(this.UpdateLookupLists), out bSuccess, bAllowUpdateNull, discoLocker);
                    if (bSuccess)
                    {
                        return;
                    }
                }

                Int32 iSelectedInd = -1;
                // Without the list lock no search is done, so the index stays -1.
                if (discoLocker.LockAcquired)
                {
                    for (Int32 i = 0; i < this.DiscoveredServers.Count; ++i)
                    {
                        //Can I match the host name exactly?
                        if (String.Compare(this.DiscoveredServers[i].Name, this._hostName, StringComparison.OrdinalIgnoreCase) == 0 ||
                            String.Compare(this.DiscoveredServers[i].IpAddress, this._hostName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            //Is the port equal, then it's the same server
                            if (this.DiscoveredServers[i].PortNr == this._portNr)
                            {
                                iSelectedInd = i;
                                break;
                            }
                        }
                    }
                }

                if (!bAllowUpdateNull && iSelectedInd == -1)
                {
                    //exit if there was no exactly matching server info
                    //We don't want to reset to server selected to null, when we only re-create the lists
                    return;
                }

                //suppress selection and update everything
                this.bSuppressSelectionChanged = true;
                this.SelectServer(iSelectedInd);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "MachineVisionSource UpdateLookupLists");
            }
            finally
            {
                // Reset even when the method returns early or throws, so the suppression never
                // outlives this call.
                this.bSuppressSelectionChanged = false;
            }
        }

        #endregion Server Selection

        #region Program Selection

        /// <summary>
        /// Reported through SuppressPropertyChangedHandling; ReloadProgs and ReloadVideoOutputs set
        /// it only while the config is being restored.
        /// </summary>
        private Boolean bSuppressPropertyChangedHandling;
        /// <summary>
        /// Rebuilds ProgramList from the selected server's non-null programs and tells the control
        /// to refresh. While the config is being restored, it reselects the program whose id
        /// matches the stored ProgramID.
        /// </summary>
        private void ReloadProgs()
        {
            this.bSuppressPropertyChangedHandling = this.bSetConfigAfterLoading;
            try
            {
                // A new list object is built each time, which is why the control is told to reload
                // it below.
                this.ProgramList = new List<CaptureMVProgramInfo>();
                if (this._selectedServer != null)
                {
                    if (this._selectedServer.Programs != null)
                    {
                        foreach (CaptureMVProgramInfo info in this._selectedServer.Programs)
                        {
                            if (info == null)
                            {
                                continue;
                            }
                            this.ProgramList.Add(info);
                        }
                    }
                }

                if (this.invoker != null)
                {
                    this.invoker.UpdateProgramList();
                }

                if (this.bSetConfigAfterLoading)
                {
                    var config = this.CamSourceConfig as MachineVisionSourceConfig;
                    if (config != null)
                    {
                        // A stored ProgramID of 0 counts as nothing stored; a stored id missing on
                        // this server sets SelectedProg to null through FirstOrDefault.
                        if (config.ProgramID > 0)
                        {
                            this.SelectedProg = this.ProgramList.FirstOrDefault(p => p.ProgramId == config.ProgramID);
                        }
                    }
                }
            }
            finally
            {
                this.bSuppressPropertyChangedHandling = false;
            }
        }

        /// <summary>
        /// Picks the first program; nothing changes when the list is null or empty.
        /// </summary>
        public void SelectDefaultProg()
        {
            if (this.ProgramList != null && this.ProgramList.Any())
            {
                this.SelectedProg = this.ProgramList[0];
            }
        }

        public List<CaptureMVProgramInfo> ProgramList { get; private set; }

        private CaptureMVProgramInfo _selectedProg;
        /// <summary>
        /// The setter derives the offline fields and then rebuilds the video outputs. OfflineError
        /// is empty unless the program is offline, and then reports either a blank sync camera id
        /// or a sync server and camera that are not local or not configured. OfflineSyncCam shows
        /// "name (id)", for example "Entrance (3)" when sync camera 3 is configured as Entrance.
        /// </summary>
        public CaptureMVProgramInfo SelectedProg
        {
            get
            {
                return this._selectedProg;
            }
            set
            {
                if (this._selectedProg != value)
                {
                    this._selectedProg = value;
                    this.RaisePropertyChanged(SelectedProgPropName);
                    this.RaisePropertyChanged(CameraIsSelectedPropName);
                    this.OfflineProcess = value != null && value.OfflineProcess;
                    var tOfflineSyncCam = String.Empty;
                    if (value == null || !value.OfflineProcess)
                    {
                        this.OfflineError = String.Empty;
                    }
                    else if (String.IsNullOrWhiteSpace(value.SyncCamId))
                    {
                        this.OfflineError = Resources.CameraConfiguration_MachineVision_InvalidSyncId;
                    }
                    else if (!this.CheckSyncServer(value.SyncServer) || !this.CheckCamId(value.SyncCamId, out tOfflineSyncCam))
                    {
                        this.OfflineError = Resources.CameraConfiguration_MachineVision_InvalidSyncServer;
                    }
                    else
                    {
                        this.OfflineError = String.Empty;
                    }
                    if (value == null || !value.OfflineProcess)
                    {
                        this.OfflineSyncCam = String.Empty;
                    }
                    else if (String.IsNullOrWhiteSpace(value.SyncCamId))
                    {
                        this.OfflineSyncCam = Resources.Invalid;
                    }
                    else
                    {
                        this.OfflineSyncCam = String.Format("{0} ({1})", String.IsNullOrWhiteSpace(tOfflineSyncCam) ? value.SyncCamName : tOfflineSyncCam, value.SyncCamId);
                    }
                    // Runs on every program change, including to null, which empties
                    // VideoOutputList.
                    this.ReloadVideoOutputs();
                }
            }
        }
        public const String SelectedProgPropName = "SelectedProg";

        /// <summary>
        /// Returns false when the camera or server config view model is missing or the address is
        /// blank; otherwise the address must resolve as the local host.
        /// </summary>
        private Boolean CheckSyncServer(String address)
        {
            if (this.CamConfigVm == null || this.CamConfigVm.ServerConfigVm == null || String.IsNullOrWhiteSpace(address))
            {
                return false;
            }
            return DnsUtils.IsLocalHost(address);
        }

        /// <summary>
        /// Searches the cameras currently in the server config for an exact, case-sensitive Id
        /// match and returns that camera's name; any missing input or an empty camera list gives
        /// false with an empty name.
        /// </summary>
        private Boolean CheckCamId(String camId, out String camName)
        {
            camName = String.Empty;
            if (this.CamConfigVm == null || this.CamConfigVm.ServerConfigVm == null || String.IsNullOrWhiteSpace(camId))
            {
                return false;
            }
            List<qualelia.CaptureCAM.CameraConfig> cams = this.CamConfigVm.ServerConfigVm.CurrentCamerasInConfig;
            if (cams == null || cams.Count == 0)
            {
                return false;
            }
            foreach (qualelia.CaptureCAM.CameraConfig cam in cams)
            {
                if (cam.Id == camId)
                {
                    camName = cam.Name;
                    return true;
                }
            }
            return false;
        }
        #endregion Program Selection

        #region Output Selection

        private CaptureMVVideoOutputInfo _selectedVideoOutput;
        /// <summary>
        /// The setter derives the display values: a 1920 by 1080 output gives Resolution "1920 x
        /// 1080", and a Framerate of 29.97 becomes FrameRate 29 through the Int32 cast. A null
        /// output resets all three values.
        /// </summary>
        public CaptureMVVideoOutputInfo SelectedVideoOutput
        {
            get
            {
                return this._selectedVideoOutput;
            }
            set
            {
                if (this._selectedVideoOutput != value)
                {
                    this._selectedVideoOutput = value;
                    this.RaisePropertyChanged(SelectedVideoOutputPropName);
                    this.RaisePropertyChanged(CameraIsSelectedPropName);
                    this.Resolution = value != null ? String.Format("{0} x {1}", value.Width, value.Height) : String.Empty;
                    this.FrameRate = value != null ? (Int32)value.Framerate : 0;
                    this.GopSize = value != null ? value.GOPSize : 0;
                }
            }
        }
        public const String SelectedVideoOutputPropName = "SelectedVideoOutput";

        private String _resolution;
        public String Resolution
        {
            get
            {
                return this._resolution;
            }
            set
            {
                if (this._resolution != value)
                {
                    this._resolution = value;
                    this.RaisePropertyChanged(ResolutionPropName);
                }
            }
        }
        public const String ResolutionPropName = "Resolution";

        /// <summary>
        /// Recomputed on read; the HostName, PortNr, SelectedProg and SelectedVideoOutput setters
        /// raise its change so bindings re-read it.
        /// </summary>
        public Boolean CameraIsSelected
        {
            get
            {
                return this.ServerIsSelected && this._selectedProg != null && this._selectedVideoOutput != null;
            }
        }
        public const String CameraIsSelectedPropName = "CameraIsSelected";

        public List<CaptureMVVideoOutputInfo> VideoOutputList { get; private set; }

        private Boolean _offlineProcess;
        public Boolean OfflineProcess
        {
            get
            {
                return this._offlineProcess;
            }
            set
            {
                if (this._offlineProcess != value)
                {
                    this._offlineProcess = value;
                    this.RaisePropertyChanged("OfflineProcess");
                }
            }
        }

        private String _offlineSyncCam;
        public String OfflineSyncCam
        {
            get
            {
                return this._offlineSyncCam;
            }
            set
            {
                if (this._offlineSyncCam != value)
                {
                    this._offlineSyncCam = value;
                    this.RaisePropertyChanged("OfflineSyncCam");
                }
            }
        }

        private String _offlineError;
        public String OfflineError
        {
            get
            {
                return this._offlineError;
            }
            set
            {
                if (this._offlineError != value)
                {
                    this._offlineError = value;
                    this.RaisePropertyChanged("OfflineError");
                }
            }
        }

        /// <summary>
        /// Mirrors ReloadProgs for the selected program's outputs: it skips null entries, refreshes
        /// the control, and while the config is being restored, reselects the output whose CameraId
        /// equals the stored CameraID when that is above 0.
        /// </summary>
        private void ReloadVideoOutputs()
        {
            this.bSuppressPropertyChangedHandling = this.bSetConfigAfterLoading;
            try
            {
                this.VideoOutputList = new List<CaptureMVVideoOutputInfo>();
                if (this._selectedProg != null)
                {
                    if (this._selectedProg.VideoOutputs != null)
                    {
                        foreach (CaptureMVVideoOutputInfo info in this._selectedProg.VideoOutputs)
                        {
                            if (info == null)
                            {
                                continue;
                            }
                            this.VideoOutputList.Add(info);
                        }
                    }
                }

                if (this.invoker != null)
                {
                    this.invoker.UpdateVideoOutputList();
                }

                if (this.bSetConfigAfterLoading)
                {
                    var config = this.CamSourceConfig as MachineVisionSourceConfig;
                    if (config != null)
                    {
                        if (config.CameraID > 0)
                        {
                            this.SelectedVideoOutput = this.VideoOutputList.FirstOrDefault(vo => vo.CameraId == config.CameraID);
                        }
                    }
                }
            }
            finally
            {
                this.bSuppressPropertyChangedHandling = false;
            }
        }

        /// <summary>
        /// Picks the first output; nothing changes when the list is null or empty.
        /// </summary>
        public void SelectDefaultOutput()
        {
            if (this.VideoOutputList != null && this.VideoOutputList.Any())
            {
                this.SelectedVideoOutput = this.VideoOutputList[0];
            }
        }
        #endregion Output Selection

        #region Server Loading

        /// <summary>
        /// Runs only when no server is selected. It builds the info URI from HostName and PortNr,
        /// and a URI that fails to parse is logged and ignored. A cached server is selected
        /// directly, the same URI already being loaded is left alone, and otherwise any running
        /// load is cancelled before a new cancellable load starts.
        /// </summary>
        public void ValidateSelectedServerLocation()
        {
            String testUri = String.Empty;
            using (var locker = Locker.AcquireLock(this.serverSelectLock))
            {
                if (!locker.LockAcquired)
                {
                    return;
                }
                if (this.SelectedServer != null)
                {
                    return;
                }

                testUri = String.Format(MVisionWCFParams.InfoURI, this.HostName, this.PortNr);
                EndpointAddress ep = null;
                try
                {
                    ep = new EndpointAddress(testUri);
                }
                catch (Exception ex)
                {
                    Logging.HandleSilent(ex, "MachineVisionSource ValidateSelectedServerLocation Could not create EndpointAddress from uri <<{0}>>", testUri);
                    return;
                }

                CaptureMVServerInfo infoSelected = null;
                if (this.cachedServers.TryGetValue(testUri, out infoSelected))
                {
                    //the server with the given data was already loaded, retrieve it and select it as a server
                    this.SelectServer(infoSelected);
                    return;
                }

                if (String.Compare(testUri, this.currLoadingUri, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    //already trying to load
                    return;
                }
                this.currLoadingUri = testUri;

                // If the previous load does not stop within the cancel timeout, no new load is
                // started.
                if (!this.CancelGetServerInfo())
                {
                    return;
                }

                this.SetError(testUri, "DEBUG");
                this.IsLoadingServerInfo = true;
                // The new token source belongs to this load until GetServerInfoWithCancel disposes
                // it; resetting the event makes CancelGetServerInfo wait for this load to finish
                // its cleanup.
                this.ctsCancelServerLoading = new CancellationTokenSource();
                this.evLoadingServerInfo.Reset();
                Task.Factory.StartNew(this.GetServerInfoWithCancel, new LoadServerInfoMetaData(ep, this.ctsCancelServerLoading.Token), this.ctsCancelServerLoading.Token);
            }
        }

        /// <summary>
        /// Runs GetServerInfo on an inner task and polls until either cancellation is requested or
        /// the inner task completes. A cancelled load abandons the inner task and ignores its
        /// result. A faulted load sets an error, and a successful one selects the result under
        /// serverSelectLock on the control's thread when possible.
        /// </summary>
        private void GetServerInfoWithCancel(Object getInfoData)
        {
            LoadServerInfoMetaData meta = (LoadServerInfoMetaData)getInfoData;
            Task<CaptureMVServerInfo> tLoad = Task<CaptureMVServerInfo>.Factory.StartNew(state => this.GetServerInfo((EndpointAddress)state), meta.Endpoint);

            Boolean bDone = false;
            while (!bDone)
            {
                if (meta.CancellationToken.IsCancellationRequested)
                {
                    bDone = true;
                }
                else if (tLoad.IsCompleted)
                {
                    bDone = true;
                    if (tLoad.IsFaulted)
                    {
                        String details = String.Empty;
                        if (tLoad.Exception != null && tLoad.Exception.InnerExceptions != null)
                        {
                            details = tLoad.Exception.InnerExceptions.Aggregate(String.Empty, (det, ex) => String.Format("{0}{1}{2}", String.IsNullOrEmpty(det) ? String.Empty : "\r\n", det, ex.Message));
                        }
                        this.SetError(Resources.CameraConfiguration_MachineVision_LoadServerInfoError, details);
                    }
                    else if (tLoad.IsCanceled)
                    {
                        this.RemoveError();
                    }
                    else
                    {
                        this.RemoveError();
                        using (var serverLocker = Locker.AcquireLock(this.serverSelectLock))
                        {
                            if (serverLocker.LockAcquired)
                            {
                                Boolean bSuccess = false;
                                if (this.invoker != null)
                                {
                                    this.invoker.SafeInvoke(new Action<CaptureMVServerInfo>(this.SelectServer), out bSuccess, tLoad.Result);
                                }
                                if (!bSuccess)
                                {
                                    // GetServerInfo can return null, and then the selection is
                                    // cleared.
                                    this.SelectServer(tLoad.Result);
                                }
                            }
                        }
                    }
                }
            }

            // After a cancel, IsLoadingServerInfo is left to CancelGetServerInfo, which clears it
            // once its wait returns.
            if (!meta.CancellationToken.IsCancellationRequested)
            {
                Boolean bSuccess = false;
                if (this.invoker != null)
                {
                    this.invoker.SafeInvoke(new Action(() => this.IsLoadingServerInfo = false), out bSuccess);
                }
                if (!bSuccess)
                {
                    this.IsLoadingServerInfo = false;
                }
            }

            // The token source is disposed under the same lock CancelGetServerInfo uses to call
            // Cancel, so Cancel is never called on a disposed source.
            using (var locker = Locker.AcquireLock(this.cancelServerLoadingLock))
            {
                if (!locker.LockAcquired)
                {
                    return;
                }
                if (this.ctsCancelServerLoading != null)
                {
                    this.ctsCancelServerLoading.Dispose();
                    this.ctsCancelServerLoading = null;
                }
            }
            // Set last, so a caller woken in CancelGetServerInfo sees the token source already
            // cleared.
            this.evLoadingServerInfo.Set();
        }

        /// <summary>
        /// Bundles the endpoint and token into the single state object that Task.Factory.StartNew
        /// passes to GetServerInfoWithCancel.
        /// </summary>
        private class LoadServerInfoMetaData
        {
            public EndpointAddress Endpoint
            {
                get; private set;
            }

            public CancellationToken CancellationToken
            {
                get; private set;
            }

            public LoadServerInfoMetaData(EndpointAddress ep, CancellationToken ctoken)
            {
                this.Endpoint = ep;
                this.CancellationToken = ctoken;
            }
        }
        private CancellationTokenSource ctsCancelServerLoading;
        private Object cancelServerLoadingLock = new Object();
        /// <summary>
        /// Starts signalled, so CancelGetServerInfo returns at once when no load has run.
        /// </summary>
        private ManualResetEvent evLoadingServerInfo = new ManualResetEvent(true);

        /// <summary>
        /// Selects a server that was loaded by address rather than from the list, so the index is
        /// -1. Suppression keeps the host and port the user typed instead of replacing them with
        /// the server's name and port.
        /// </summary>
        private void SelectServer(CaptureMVServerInfo server)
        {
            this.SelectedServerIndex = -1;
            this.bSuppressSelectionChanged = true;
            this.SelectedServer = server;
            this.bSuppressSelectionChanged = false;
            this.RemoveError();
        }

        /// <summary>
        /// Keyed by the info URI string that ValidateSelectedServerLocation builds from host and
        /// port.
        /// </summary>
        private Dictionary<String, CaptureMVServerInfo> cachedServers = new Dictionary<String, CaptureMVServerInfo>();
        private String currLoadingUri = String.Empty;

        /// <summary>
        /// Cancels the running load under the lock, waits up to ten seconds for it to finish, and
        /// clears IsLoadingServerInfo either way. It returns whether the load finished in time, and
        /// false at once if the lock cannot be taken.
        /// </summary>
        public Boolean CancelGetServerInfo()
        {
            using (var locker = Locker.AcquireLock(this.cancelServerLoadingLock))
            {
                if (!locker.LockAcquired)
                {
                    return false;
                }
                if (this.ctsCancelServerLoading != null)
                {
                    this.ctsCancelServerLoading.Cancel();
                }
            }
            Boolean bDone = this.evLoadingServerInfo.WaitOne(GetServerInfoCancelTimeoutInMsecs);
            this.IsLoadingServerInfo = false;

            //if cancellation was not successfull -> stop 
            return bDone;
        }

        private const Int32 GetServerInfoCancelTimeoutInMsecs = 10 * 1000; //10 seconds

        private Boolean _isLoadingServerInfo;
        public Boolean IsLoadingServerInfo
        {
            get
            {
                return this._isLoadingServerInfo;
            }
            set
            {
                if (this._isLoadingServerInfo != value)
                {
                    this._isLoadingServerInfo = value;
                    this.RaisePropertyChanged(IsLoadingServerInfoPropName);
                }
            }
        }

        public const String IsLoadingServerInfoPropName = "IsLoadingServerInfo";

        #endregion Server Loading
        #endregion Programs, Output Modules & Selection

        #region enums

        /// <summary>
        /// Only Wait counts as idle; Done and Cancel last only until FindCompleted's finally block
        /// resets to Wait.
        /// </summary>
        private enum DiscoveryStates
        {
            Wait = 0,
            Loading,
            Done,
            Cancel
        }

        /// <summary>
        /// A server's identity is its URL, compared case-insensitively with another server's URL or
        /// an endpoint's URI string; a null argument returns -1, so it never counts as equal.
        /// </summary>
        public class CaptureMVServerInfo : IComparable<CaptureMVServerInfo>, IComparable<EndpointAddress>
        {
            /// <summary>
            /// Maps each general status to display text; any status missing from the map shows the
            /// unknown-status text.
            /// </summary>
            private static Dictionary<MVGeneralStatus, String> MVStatusTexts = new Dictionary<MVGeneralStatus, String>()
            {
                { MVGeneralStatus.Invalid, Resources.MachineVisionStatus_Invalid } ,
                { MVGeneralStatus.Unloaded, Resources.MachineVisionStatus_Unloaded },
                { MVGeneralStatus.Loading, Resources.MachineVisionStatus_Loading },
                { MVGeneralStatus.Unloading, Resources.MachineVisionStatus_Unloading },
                { MVGeneralStatus.Loaded, Resources.MachineVisionStatus_Loaded },
                { MVGeneralStatus.Error, Resources.MachineVisionStatus_Error } 
            };

            public String URL;
            public String Name { get; set; }
            public String IpAddress { get; set; }
            public UInt16 PortNr { get; set; }
            public String Version { get; set; }
            public MVGeneralStatus Status;
            public List<CaptureMVProgramInfo> Programs;

            /// <summary>
            /// IpAddress is the URI's host part and PortNr its port, so an endpoint on port 8000
            /// gives PortNr 8000; Name and Version are filled in later by GetServerInfo.
            /// </summary>
            public CaptureMVServerInfo(Uri uri)
            {
                this.URL = uri.ToString();
                this.IpAddress = uri.DnsSafeHost;
                this.PortNr = (UInt16)uri.Port;
                this.Version = "";
                this.Status = MVGeneralStatus.Invalid;
                this.Programs = new List<CaptureMVProgramInfo>(4);
            }

            public String StatusText
            {
                get
                {
                    String statusText = String.Empty;
                    if (MVStatusTexts.TryGetValue(this.Status, out statusText))
                    {
                        return statusText;
                    }

                    return Resources.MachineVisionStatus_Unknown;
                }
            }

            public Int32 CompareTo(CaptureMVServerInfo other)
            {
                if (other == null)
                {
                    return -1;
                }
                return String.Compare(this.URL ?? String.Empty, other.URL ?? String.Empty, StringComparison.OrdinalIgnoreCase);
            }

            public Int32 CompareTo(EndpointAddress other)
            {
                if (other == null || other.Uri == null)
                {
                    return -1;
                }
                return String.Compare(this.URL ?? String.Empty, other.Uri.ToString() ?? String.Empty, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// ToString returns Name, so lists bound to these objects show the program name.
        /// </summary>
        public class CaptureMVProgramInfo
        {
            public CaptureMVProgramInfo(String name, UInt32 progId, Boolean bOffline, String syncServer, String syncCamId, String syncCamName)
            {
                this.Name = name;
                this.ProgramId = progId;
                this.OfflineProcess = bOffline;
                this.SyncServer = syncServer;
                this.SyncCamId = syncCamId;
                this.SyncCamName = syncCamName;
            }

            public const String NamePropName = "Name";
            public String Name { get; set; }
            public UInt32 ProgramId { get; set; }
            public Boolean OfflineProcess { get; set; }
            public String SyncServer { get; set; }
            public String SyncCamId { get; set; }
            public String SyncCamName { get; set; }

            public List<CaptureMVVideoOutputInfo> VideoOutputs { get; set; }

            public override String ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// CameraId comes from the module number and PortNr from the module's video port, which
        /// UpdateSettings stores as the data port.
        /// </summary>
        public class CaptureMVVideoOutputInfo
        {
            /// <summary>
            /// This overload sets only name and id, so the size, framerate, GOP size and port stay
            /// 0.
            /// </summary>
            public CaptureMVVideoOutputInfo(String name, UInt16 modId)
            {
                this.Name = name;
                this.CameraId = modId;
            }

            public CaptureMVVideoOutputInfo(MVVideoOutModuleInfo videoOutMod)
            {
                this.Name = videoOutMod.Name;
                this.CameraId = videoOutMod.ModuleNr;
                this.Width = videoOutMod.Width;
                this.Height = videoOutMod.Height;
                this.Framerate = videoOutMod.Framerate;
                this.GOPSize = videoOutMod.GOPSize;
                this.PortNr = (UInt16)videoOutMod.VideoPort;
            }

            public const String NamePropName = "Name";
            public String Name { get; set; }
            public UInt16 CameraId { get; set; }
            public Int32 Width { get; set; }
            public Int32 Height { get; set; }
            public Double Framerate { get; set; }
            public Int32 GOPSize { get; set; }
            public UInt16 PortNr { get; set; }

            public override String ToString()
            {
                return Name;
            }
        }
        #endregion enums

        #region IPropertyChangedHandler's friend

        /// <summary>
        /// Adds the discovery, error and loading status properties of this class to the base list,
        /// so changes to them are left out of change handling; a new list is built on each read.
        /// </summary>
        public override List<String> PropertyNamesToDiscard
        {
            get
            {
                List<String> propNames = new List<String>()
                    {
                        IsDicoveringPropName,
                        ProgressTextPropName,
                        ErrorMessagePropName,
                        ErrorMessageTooltipPropName,
                        ServerIsSelectedPropName,
                        IsLoadingServerInfoPropName
                    };
                if (base.PropertyNamesToDiscard != null)
                {
                    propNames.AddRange(base.PropertyNamesToDiscard);
                }
                return propNames;
            }
        }

        /// <summary>
        /// True only while ReloadProgs or ReloadVideoOutputs restore the stored selection, so
        /// changes made during that restore are not handled as user edits.
        /// </summary>
        public override Boolean SuppressPropertyChangedHandling
        {
            get
            {
                return this.bSuppressPropertyChangedHandling;
            }
        }

        #endregion IPropertyChangedHandler's friend

        #region IDisposable Members

        /// <summary>
        /// Cancels discovery and waits up to 30 seconds for its cleanup, then cancels any
        /// server-info load, which waits up to ten more. Only after that is the control detached,
        /// so late callbacks no longer invoke onto it.
        /// </summary>
        public void Dispose()
        {
            this.CancelDiscovery();
            this.evDiscoveryFinish.WaitOne(30 * 1000);
            this.CancelGetServerInfo();
            this.invoker = null;
        }

        #endregion IDisposable Members
    }
}
