/*
 * Loads the server configuration sections (PDA communication, SNMP, RTSP server, live view
 * priority, time sync, general camera settings) into the settings body control, and handles the
 * callbacks from a configuration apply. Each loader moves itself onto the control's thread with
 * SafeInvoke. It does nothing while the view model is disposing or while iIsLoadingServerConfig is
 * nonzero, and it keeps iViewControlRefCount balanced around its work. All loaders except PDA
 * first check a server capability flag and throw an exception naming the server version when the
 * feature is missing. ServerManagementMonitor gathers the validation messages sent for its own
 * client id and passes them to an optional visual monitor. It signals the end of an apply through
 * a ManualResetEvent and the ApplyConfigFinished event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using qualelia.Capture;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.Logging;
using qualelia.Utility;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.Utils.Serializing;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.Utility.AD;
using RenviMex;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview;
using System.ServiceModel.Discovery;
using System.IO;
using System.Security.Principal;
using qualelia.evriZa;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public partial class ServerConfigViewmodel : BaseBindingObject, DevExpress.XtraTreeList.TreeList.IVirtualTreeListData, CameraConfig.IOnvifLoaderMonitor, IProgress
    {
        /// <summary>
        /// Shows PDAConfigControl in the body. This is the only loader here that skips the server
        /// capability check.
        /// </summary>
        private void LoadPDACommControl(bool bForceReload)
        {
            // Returns silently while disposing or while a server configuration load is running, so
            // a section switch cannot overlap that load.
            if (isDisposing || iIsLoadingServerConfig != 0) return;

            if (serverConfigControl != null)
            {
                bool bInvoked;
                // SafeInvoke is handed this same method with the same argument. When bInvoked
                // comes back true, the call has been passed to the control's thread and this pass
                // stops. Otherwise the body runs here, on the control's thread.
                serverConfigControl.SafeInvoke(new Action<bool>(LoadPDACommControl), out bInvoked, bForceReload);
                if (bInvoked) return;
            }

            // The counter is raised before the work and lowered in the finally block. Early
            // returns and thrown exceptions therefore both leave it balanced.
            System.Threading.Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                // Checked a second time because disposal may have begun between the first check
                // and the marshalled call.
                if (isDisposing) return;

                // This exception goes to the caller, and the finally block still lowers the
                // counter.
                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadPDACommControl ServerConfiguration not loaded");

                if (serverConfigControl != null)  //means it has not been disposed
                {
                    // The body is refreshed only when ChangeControl reports a switch to this
                    // control type, or when a reload is forced. Selecting the already-shown
                    // section again without bForceReload leaves the body untouched.
                    if (bForceReload || serverConfigControl.ChangeControl<PDAConfigControl>())
                    {
                        serverConfigControl.UpdateBodyControl<PDAConfigControl>();
                    }
                }
            }
            finally //decrease the ref count
            {
                System.Threading.Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Shows SNMPControl, but only after confirming the server reports the SnmpServer
        /// capability.
        /// </summary>
        private void LoadSNMPControl(bool bForceReload)
        {
            if (isDisposing || iIsLoadingServerConfig != 0) return;

            if (serverConfigControl != null)
            {
                bool bInvoked;
                serverConfigControl.SafeInvoke(new Action<bool>(LoadSNMPControl), out bInvoked, bForceReload);
                if (bInvoked) return;
            }

            System.Threading.Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing) return;
                // Capabilities is indexed by the ServerCapability value. A null array is treated
                // the same as an unsupported feature.
                if (server.Capabilities == null || !server.Capabilities[(int)LiveView.ServerCapability.SnmpServer])
                {
                    string msg = "SNMP";
                    int iMajor, iMinor, iBuild;
                    // The version is asked for only once it is loaded. If GetVersion fails, a
                    // generic sentence is used. For example, a server returning major 4 and minor
                    // 1 gives "SNMP functionality is not available for server version 4.1"; the
                    // build number is fetched but not shown.
                    if (server.ServerVersionLoaded && server.GetVersion(true, CancellationToken.None, out iMajor, out iMinor, out iBuild))
                        msg += string.Format(" functionality is not available for server version {0}.{1}", iMajor, iMinor);
                    else
                        msg += " functionality is not available for this server version.";

                    // Thrown inside the try block, so the finally block still lowers
                    // iViewControlRefCount.
                    throw new Exception(msg);
                }
                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadSNMPControl ServerConfiguration not loaded");

                if (serverConfigControl != null)  //means it has not been disposed
                {
                    if (bForceReload || serverConfigControl.ChangeControl<SNMPControl>())
                    {
                        serverConfigControl.UpdateBodyControl<SNMPControl>();
                    }
                }
            }
            finally //decrease the ref count
            {
                System.Threading.Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Same flow as LoadSNMPControl, guarded by the RtspServer capability and showing
        /// RtspServerControl.
        /// </summary>
        private void LoadRtspServerControl(bool bForceReload)
        {
            if (isDisposing || iIsLoadingServerConfig != 0) return;

            if (serverConfigControl != null)
            {
                bool bInvoked;
                serverConfigControl.SafeInvoke(new Action<bool>(LoadRtspServerControl), out bInvoked, bForceReload);
                if (bInvoked) return;
            }

            System.Threading.Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing) return;
                if (server.Capabilities == null || !server.Capabilities[(int)LiveView.ServerCapability.RtspServer])
                {
                    string msg = "RTSP server";
                    int iMajor, iMinor, iBuild;
                    if (server.ServerVersionLoaded && server.GetVersion(true, CancellationToken.None, out iMajor, out iMinor, out iBuild))
                        msg += string.Format(" functionality is not available for server version {0}.{1}", iMajor, iMinor);
                    else
                        msg += " functionality is not available for this server version.";

                    throw new Exception(msg);
                }
                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadRtspServerControl ServerConfiguration not loaded");

                if (serverConfigControl != null)  //means it has not been disposed
                {
                    if (bForceReload || serverConfigControl.ChangeControl<RtspServerControl>())
                    {
                        serverConfigControl.UpdateBodyControl<RtspServerControl>();
                    }
                }
            }
            finally //decrease the ref count
            {
                System.Threading.Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Same flow, guarded by the LivePriority capability and showing LiveViewPriorityControl.
        /// </summary>
        private void LoadLivePriorityControl(bool bForceReload)
        {
            if (isDisposing || iIsLoadingServerConfig != 0) return;

            if (serverConfigControl != null)
            {
                bool bInvoked;
                serverConfigControl.SafeInvoke(new Action<bool>(LoadLivePriorityControl), out bInvoked, bForceReload);
                if (bInvoked) return;
            }

            System.Threading.Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing) return;
                if (server.Capabilities == null || !server.Capabilities[(int)LiveView.ServerCapability.LivePriority])
                {
                    string msg = "Live view priority";
                    int iMajor, iMinor, iBuild;
                    if (server.ServerVersionLoaded && server.GetVersion(true, CancellationToken.None, out iMajor, out iMinor, out iBuild))
                        msg += string.Format(" functionality is not available for server version {0}.{1}", iMajor, iMinor);
                    else
                        msg += " functionality is not available for this server version.";

                    throw new Exception(msg);
                }

                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadLivePriorityControl ServerConfiguration not loaded");

                if (serverConfigControl != null)  //means it has not been disposed
                {
                    if (bForceReload || serverConfigControl.ChangeControl<LiveViewPriorityControl>())
                    {
                        serverConfigControl.UpdateBodyControl<LiveViewPriorityControl>();
                    }
                }
            }
            finally //decrease the ref count
            {
                System.Threading.Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Same flow, guarded by the TimeSync capability and showing TimeSynchronizationControl.
        /// </summary>
        private void LoadTimeSyncControl(bool bForceReload)
        {
            if (isDisposing || iIsLoadingServerConfig != 0) return;

            if (serverConfigControl != null)
            {
                bool bInvoked;
                serverConfigControl.SafeInvoke(new Action<bool>(LoadTimeSyncControl), out bInvoked, bForceReload);
                if (bInvoked) return;
            }

            System.Threading.Interlocked.Increment(ref iViewControlRefCount);

            try
            {
                if (isDisposing) return;

                if (server.Capabilities == null || !server.Capabilities[(int)LiveView.ServerCapability.TimeSync])
                {
                    string msg = "Time synchronization";
                    int iMajor, iMinor, iBuild;
                    if (server.ServerVersionLoaded && server.GetVersion(true, CancellationToken.None, out iMajor, out iMinor, out iBuild))
                        msg += string.Format(" functionality is not available for server version {0}.{1}", iMajor, iMinor);
                    else
                        msg += " functionality is not available for this server version.";

                    throw new Exception(msg);
                }

                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadTimeSyncControl ServerConfiguration not loaded");

                if (serverConfigControl != null)  //means it has not been disposed
                {
                    if (bForceReload || serverConfigControl.ChangeControl<TimeSynchronizationControl>())
                    {
                        serverConfigControl.UpdateBodyControl<TimeSynchronizationControl>();
                    }
                }
            }
            finally //decrease the ref count
            {
                System.Threading.Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Same flow, guarded by the GlobalCameraSettings capability and showing
        /// GlobalCameraSettingsControl.
        /// </summary>
        private void LoadGlobalCameraControl(bool bForceReload)
        {
            if (isDisposing || iIsLoadingServerConfig != 0) return;

            if (serverConfigControl != null)
            {
                bool bInvoked;
                serverConfigControl.SafeInvoke(new Action<bool>(LoadGlobalCameraControl), out bInvoked, bForceReload);
                if (bInvoked) return;
            }

            System.Threading.Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing) return;
                if (server.Capabilities == null || !server.Capabilities[(int)LiveView.ServerCapability.GlobalCameraSettings])
                {
                    string msg = "General camera settings";
                    int iMajor, iMinor, iBuild;
                    if (server.ServerVersionLoaded && server.GetVersion(true, CancellationToken.None, out iMajor, out iMinor, out iBuild))
                        msg += string.Format(" functionality is not available for server version {0}.{1}", iMajor, iMinor);
                    else
                        msg += " functionality is not available for this server version.";

                    throw new Exception(msg);
                }
                if (serverConfiguration == null)
                    throw new Exception("ServerConfigViewModel LoadGlobalCameraControl ServerConfiguration not loaded");

                if (serverConfigControl != null)
                {
                    if (bForceReload || serverConfigControl.ChangeControl<GlobalCameraSettingsControl>())
                    {
                        serverConfigControl.UpdateBodyControl<GlobalCameraSettingsControl>();
                    }
                }
            }
            finally //decrease the ref count
            {
                System.Threading.Interlocked.Decrement(ref iViewControlRefCount);
            }
        }

        /// <summary>
        /// Only raises OnConfigQuit when it has a subscriber; with none attached, the call has no
        /// effect.
        /// </summary>
        public void CloseConfig()
        {
            if (OnConfigQuit != null) OnConfigQuit();
            return;
        }

        /// <summary>
        /// Passes this server's name to camOverviewFactory along with the camera id and view model,
        /// and returns the factory's success flag.
        /// </summary>
        public bool GetCameraStatusOverview(string camId, CameraConfigViewModel camVm, out CameraStatusOverview camStatusOverview)
        {
            return camOverviewFactory.TryGetStatusOverview(camId, ServerName, camVm, out camStatusOverview);
        }

        /// <summary>
        /// Same as GetCameraStatusOverview, but for the diagnostics overview.
        /// </summary>
        public bool GetCameraDiagnosticsOverview(string camId, CameraConfigViewModel camVm, out CameraStatisticsViewModel camDiagOverview)
        {
            return camOverviewFactory.TryGetDiagnosticsOverview(camId, ServerName, camVm, out camDiagOverview);
        }

        #region (De)activation and communication
        /// <summary>
        /// Opens a new command client for each call and sends the panic-mode-off command with the
        /// logged-in user's credentials. A success dialog is shown only if DoCommand returns
        /// without throwing.
        /// </summary>
        public void TurnOffPanicMode()
        {
            var client = new CCCommandClient(ServerName);
            try
            {
                client.Open();
                client.DoCommand((int)CommandID.TurnOffPanicMode, "", CurrentLoggedInUser.Name, CurrentLoggedInUser.Password, "", 0, 0);
                DialogForm.ShowMessage(Program.Base, Properties.Resources.ServerConfiguration_TurnOffPanicModeOk, false);
            }
            catch (FaultException<CCError> er)
            {
                // Server faults carrying CCError show the server's own message. This catch comes
                // before the general one, which would otherwise take the fault and show only its
                // generic text.
                DialogForm.ShowException(Program.Base, er.Detail.ErrorMessage);
            }
            catch (Exception er)
            {
                DialogForm.ShowException(Program.Base, er.Message);
            }
            finally
            {
                // Runs after success and failure alike, so the client is closed whichever dialog
                // was shown.
                client.SafeClose();
            }


        }
        #endregion

        #region CameraConfig
        /// <summary>
        /// Static table shared by all instances, mapping each camera type to its display name
        /// resource and category. The optional trailing integers are a ServerCapability index and,
        /// for the eBUS and CVB GigE entries, a GenICamCameraSupport value. Analog, network, GigeM
        /// and the first five entries carry no capability index.
        /// </summary>
        private static List<CamConfigType> AllCameraTypes = new List<CamConfigType>()
        {
            new CamConfigType(CameraType.Live, Resources.CameraType_PicoloDiligent, CameraCategory.Analog),
            new CamConfigType(CameraType.Live_H264, Resources.CameraType_UxH264, CameraCategory.Analog),
            new CamConfigType(CameraType.NetworkCam, Resources.CameraType_AxisIPCamera, CameraCategory.Network),
            new CamConfigType(CameraType.ONVIFCam, Resources.CameraType_OnvifCamera, CameraCategory.Network),
            new CamConfigType(CameraType.RTSPCam, Resources.CameraType_RTSPCamera, CameraCategory.Network),
            new CamConfigType(CameraType.HMICam, Resources.CameraType_HMICamera, CameraCategory.Virtual, (int)ServerCapability.VirtualCamera),
            new CamConfigType(CameraType.VMVCam, Resources.CameraType_VirtualMachineVision, CameraCategory.Virtual, (int)ServerCapability.VirtualCamera),
            new CamConfigType(CameraType.GigeESimple, Resources.CameraType_GigECamera_eBUS, CameraCategory.GigE, (int)ServerCapability.GigECamera, (int)GenICamCameraSupport.GenICam),
            new CamConfigType(CameraType.GigeESimpleSlave, Resources.CameraType_GigECamera_eBUS_Slave, CameraCategory.GigE, (int)ServerCapability.GigECamera, (int)GenICamCameraSupport.GenICamSlave),
            new CamConfigType(CameraType.GigeE, Resources.CameraType_GigECamera_CVB, CameraCategory.GigE, (int)ServerCapability.GigECamera, (int)GenICamCameraSupport.GenICam),
            new CamConfigType(CameraType.GigeM, Resources.CameraType_GigECamera_MIL, CameraCategory.GigE)
        };

        /// <summary>
        /// Error holds the text to show. The wrapping constructor replaces the message with the
        /// generic PTZ resource text and keeps the original exception as the inner exception.
        /// </summary>
        public class PTZException : Exception
        {
            public string Error { get; private set; }

            public PTZException(string error) : base(error)
            {
                Error = error;
            }

            public PTZException(Exception ex) : base(Properties.Resources.PTZConfig_Error, ex)
            {
                Error = Properties.Resources.PTZConfig_Error;
            }
        }
        #endregion
    }

    /// <summary>
    /// Implements the validation callback interface with no-op members, so reports and context
    /// changes are discarded.
    /// </summary>
    internal class EmptyGigeCallback : IWCFValidationCallback
    {
        public void Report(WCFValidationMessageType level, string message) { }

        public void EnterContext(bool bShowAlways, string msg, int imageIndex) { }

        public void LeaveContext() { }
    }

    /// <summary>
    /// Single concurrency means WCF delivers one callback at a time. UseSynchronizationContext
    /// false means callbacks run on WCF threads, not the UI thread. This class ignores every
    /// notification, and GetFileContent returns null.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    internal class EmptyServerManagementCallback : ICCManagementCallback
    {
        public void OperationFinished(int id) { }

        public void Report(int id, ValidationMessage[] messages) { }
        public byte[] GetFileContent(string filepath)
        {
            return null;
        }
    }

    /// <summary>
    /// Tracks one configuration apply, identified by ClientIdAsInt. That id must be set before the
    /// server calls back, because reports and completions for any other id are ignored. The apply
    /// ends in OperationFinished, OnException or OnForciblyClosed, each of which signals WaitHandle
    /// and raises ApplyConfigFinished.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    internal class ServerManagementMonitor : ICCManagementMonitor, IDisposable, ICCVisualManagementMonitor
    {
        /// <summary>
        /// May be null. Dispose clears it, after which forwarding to the visualizer stops.
        /// </summary>
        private ICCVisualManagementMonitor visualMonitor;
        public event EventHandler ApplyConfigFinished;


        public ServerManagementMonitor(ICCVisualManagementMonitor visualizer)
        {
            // The monitor starts as its own channel callback, answering Report, OperationFinished
            // and GetFileContent itself.
            ChannelCallback = this;
            IsApplyingConfiguration = false;
            Feedback = String.Empty;
            visualMonitor = visualizer;
            IsAppliedFromWizard = false;
        }

        public bool IsAppliedFromWizard { get; set; }
        public ICCManagementCallback ChannelCallback { get; set; }
        public Guid ClientId { get; set; }
        public int ClientIdAsInt { get; set; }
        public bool IsApplyingConfiguration { get; set; }
        public string Feedback { get; set; }
        public string[] ValidationErrors { get; set; }

        /// <summary>
        /// Holds every message reported for this client id; messageLock guards it.
        /// </summary>
        private List<ValidationMessage> applyConfigMessages = new List<ValidationMessage>();
        /// <summary>
        /// A manual-reset event stays signalled once set, so every waiter on WaitHandle is
        /// released, including those that start waiting after completion.
        /// </summary>
        private ManualResetEvent evApplyFinished = new ManualResetEvent(false);

        private object messageLock = new object();

        public ManualResetEvent WaitHandle { get { return evApplyFinished; } }

        /// <summary>
        /// Keeps any feedback already set and uses the generic apply-exception text only when none
        /// exists. A null exception is not logged, but it still ends the apply.
        /// </summary>
        public void OnException(Exception ex)
        {
            if (ex != null) Logging.HandleSilent(ex, "CameraConfigViewModel OnException");
            if (String.IsNullOrEmpty(Feedback))
                Feedback = Properties.Resources.CameraConfigurationWizard_Finish_ApplyException;
            RaiseLoadingFinished();
        }

        /// <summary>
        /// Unlike OnException, this always overwrites Feedback with the communication-error text.
        /// </summary>
        public void OnForciblyClosed()
        {
            Feedback = Properties.Resources.CameraConfigurationWizard_Finish_ApplyCommError;
            RaiseLoadingFinished();
        }
        /// <summary>
        /// The event is set before handlers run, so a handler that checks WaitHandle finds it
        /// already signalled.
        /// </summary>
        private void RaiseLoadingFinished()
        {
            evApplyFinished.Set();
            if (ApplyConfigFinished != null)
                ApplyConfigFinished(this, EventArgs.Empty);
        }

        public void CameraFinished(string id, bool isError)
        {
            // Copied to a local so a concurrent Dispose cannot null the field between the check
            // and the call. The self check stops infinite recursion when this object is its own
            // visualizer.
            var monitor = visualMonitor;
            if (monitor != null && monitor != this)
                monitor.CameraFinished(id, isError);
        }

        public void ApplyInit(int amount)
        {
            var monitor = visualMonitor;
            if (monitor != null && monitor != this)
                monitor.ApplyInit(amount);
        }

        /// <summary>
        /// Only the completion for this client id counts. If the lock is not acquired,
        /// ValidationErrors becomes a single lock-failure text. Otherwise it holds the texts of the
        /// Error-type messages. For example, three reports with one Error give one entry and set
        /// the apply-error feedback.
        /// </summary>
        public void OperationFinished(int id)
        {
            if (id == ClientIdAsInt)
            {
                using (var locker = Locker.AcquireLock(messageLock))
                {
                    if (!locker.LockAcquired)
                        ValidationErrors = new string[] { Properties.Resources.ManagementCallback_NoLockAcquired };
                    else
                        ValidationErrors = applyConfigMessages.Where(msg => msg != null && msg.MessageType == ValidationMessageType.Error).Select(msg => msg.Message).ToArray();
                }
                // An empty Feedback string marks a successful apply with no validation errors.
                Feedback = ValidationErrors.Length != 0 ? Properties.Resources.CameraConfigurationWizard_Finish_ApplyError : String.Empty;
                RaiseLoadingFinished();
            }
        }

        /// <summary>
        /// Ignores other client ids and null arrays. Storing and forwarding happen under
        /// messageLock, so OperationFinished does not read the list while it is being extended.
        /// </summary>
        public void Report(int id, ValidationMessage[] messages)
        {
            if (id == ClientIdAsInt && messages != null)
                using (Locker.AcquireLock(messageLock))
                {
                    applyConfigMessages.AddRange(messages);
                    AddMessages(messages);
                }
        }

        /// <summary>
        /// Lets the server fetch a local file's bytes. Read failures are logged and answered with
        /// null, so no exception reaches the WCF callback.
        /// </summary>
        public byte[] GetFileContent(string filepath)
        {
            try
            {
                return File.ReadAllBytes(filepath);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerManagementMonitor GetFileContent");
                return null;
            }
        }

        #region ICCVisualManagementMonitor Members

        /// <summary>
        /// Routes reported messages to the visualizer. A lone NewCamica or CameraError message
        /// becomes a CameraFinished call: the message text is used as the camera id, and the error
        /// flag is true only for CameraError. A lone RTSPServer message becomes ApplyInit. Anything
        /// else is forwarded as one batch.
        /// </summary>
        public void AddMessages(ValidationMessage[] messages)
        {
            if (messages == null || messages.Length == 0)
                return;
            var monitor = visualMonitor;
            if (monitor != null && monitor != this)
            {
                if (messages.Length == 1)
                    if (messages[0].MessageType == ValidationMessageType.NewCamica || messages[0].MessageType == ValidationMessageType.CameraError)
                    {
                        monitor.CameraFinished(messages[0].Message, messages[0].MessageType == ValidationMessageType.CameraError);
                        return;
                    }

                if (messages.Length == 1 && messages[0].MessageType == ValidationMessageType.RTSPServer)
                {
                    int iPort = 0;
                    // TryParse leaves iPort at 0 when the text is not a number. So "8554" calls
                    // ApplyInit(8554), while "abc" calls ApplyInit(0).
                    int.TryParse(messages[0].Message, out iPort);
                    monitor.ApplyInit(iPort);
                }
                else
                    monitor.AddMessages(messages);
            }
        }

        #endregion

        /// <summary>
        /// Only detaches the visualizer. Messages already collected and the wait handle stay as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            visualMonitor = null;
        }
    }
}
