/*
 * Hosts one grabber process for a single camera, whose numeric id is given to the constructor. The
 * constructor opens a log file, then exposes this object as a control service through
 * GrabberWcfManager, so a controlling process can call Initialize, Validate, Start, Stop and the
 * stats methods. Initialize builds a CeBUSGrabber for the device. If the camera is not available
 * on the first call, a one-shot timer searches for it by MAC address and re-initializes until it
 * appears, and a Disconnected event from the grabber restarts that timer. grabberLock serializes
 * the grabber between service calls, Initialize from timer ticks, and cleanup.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Text;
using System.ServiceModel;
using System.Net;
using Microsoft.Win32;
using PvDotNet;
using qualelia.Logging;
using qualelia.Logging.Loggers;
using qualelia.Utility;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using System.Collections.Generic;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// A single instance serves every call, one call at a time, posted to the synchronization
    /// context that is current when the service host opens, if there is one.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = true, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class eBUSContext : ApplicationContext, IGrabberCoreToProcessWCF
    {
        #region logging
        /// <summary>
        /// Rotates the previous log, then builds a buffered file logger at Debug level that flushes
        /// every 1000 ms and installs it as qualeliaLogger.Logger. Any failure while creating or
        /// opening it leaves that logger null instead of throwing.
        /// </summary>
        private void StartLogging()
        {
            FileLogger newLogger = null;

            string logPath = ClientPath.GetAbsolutePath("Log");
            string logFile = Path.Combine(logPath, logPrefix + ".txt");


            // backup existing log file
            try
            {
                // Backup errors are ignored so that logging still starts.
                FileBackup.Backup(logFile, logPath, logPrefix, 10, 20);
            }
            catch (System.Exception) { }

            try
            {
                // The as cast yields null for any other logger type; the property sets below then
                // throw, and the catch leaves newLogger null.
                newLogger = Logger.CreateFileLogger(logFile, "{ts} [{ln}][{ti}:{tn}] {msg}") as FileLogger;
                newLogger.DailyString = string.Format("garreNix Encoder eBUS grabber v{0} process\r\n", AppInfo.GetVersion());
                newLogger.IsBufferingEnabled = true;
                newLogger.AutoFlushInterval = 1000;
                newLogger.IsContextEnabled = true;
                newLogger.Level = Level.Debug;
            }
            catch (System.Exception)
            {
                newLogger = null;
            }

            qualeliaLogger.Logger = newLogger;

            // open file
            try
            {
                if (qualeliaLogger.Logger != null)
                    qualeliaLogger.Logger.Open();
            }
            catch (System.Exception) { qualeliaLogger.Logger = null; }
        }

        /// <summary>
        /// A second call does nothing because Logger is already null.
        /// </summary>
        private void StopLogging()
        {
            if (qualeliaLogger.Logger != null)
            {
                qualeliaLogger.Logger.Close();
                qualeliaLogger.Logger = null;
            }
        }
        #endregion

        /// <summary>
        /// Registers PvDotNet with GACResolver once per process, before the first instance is
        /// built.
        /// </summary>
        static eBUSContext()
        {
            GACResolver.AddLoader(new Dictionary<String, Version> { { "PvDotNet", new Version(0, 0) } });
        }

        /// <summary>
        /// Tears things down under grabberLock in this order: the reconnect timer first, so a tick
        /// cannot build a new grabber; then the service, so no more calls arrive; then the grabber;
        /// and logging last.
        /// </summary>
        private void CleanUp()
        {
            lock (grabberLock)
            {
                if (reconnectTimer != null)
                {
                    // The field is cleared before Dispose so that a tick already running sees null
                    // at its checks and does not reschedule.
                    var t = reconnectTimer;
                    reconnectTimer = null;
                    t.Dispose();
                }

                // stop wcf processing
                if (wcfManager != null)
                {
                    wcfManager.Uninitialize();
                    wcfManager = null;
                }

                if (grabber != null)
                {
                    // Handlers are detached first so that events raised while the grabber disposes
                    // do not reach this object.
                    grabber.Disconnected -= OnDisconnect;
                    grabber.StatusChanged -= OnStatusChanged;
                    if (grabber != null) grabber.Dispose();
                    grabber = null;
                }

                StopLogging();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches run CleanUp, and the finally makes base.Dispose run even if CleanUp
            // throws.
            try
            {
                if (disposing)
                    DisposeManaged();
                else
                    DisposeUnmanaged();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void DisposeUnmanaged()
        {
            CleanUp();
        }

        private void DisposeManaged()
        {
            CleanUp();
        }

        /// <summary>
        /// If anything throws before success is set, the finally disposes the partly built object
        /// and the exception still propagates. A service that fails to initialize is logged and
        /// sets status to Error, but still counts as success, so the process stays up.
        /// </summary>
        public eBUSContext(UInt64 macId)
        {
            bool success = false;

            try
            {
                //workaround for a .NET Bug: (GDI+ fails because .net does not release it)
                using (Form tempForm = new Form())
                { }

                grabberLock = new object();
                initDetails = null;
                grabber = null;
                reconnectTimer = null;
                status = GrabberProcessStatus.Stopped;

                this.id = macId;
                // The prefix uses the decimal id, while the banner below prints it as hex. For
                // example, id 255 gives the log name garreNixEncoder_255 and the banner shows
                // 000000FF.
                this.logPrefix = string.Format("garreNixEncoder_{0}", macId);

                StartLogging();

                qualeliaLogger.LogFormat(Level.Info, "garreNix Encoder eBUS grabber process {0:X8}", this.id);

                // setup wcf
                var tmpMgr = new GrabberWcfManager();
                // wcfManager is assigned before Initialize so that, if Initialize throws, Dispose
                // can still uninitialize the partly set up manager.
                wcfManager = tmpMgr;
                if (tmpMgr.Initialize(this.id, this))
                {
                    success = true;
                }
                else
                {
                    qualeliaLogger.Log(Level.Exception, Localizer.GetString("WCFFailed"));
                    status = GrabberProcessStatus.Error;
                    success = true;
                }
            }
            finally
            {
                if (!success)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Delay in milliseconds before the next reconnect attempt after a failed one.
        /// </summary>
        int reconnectInterval = 2000;
        ulong id;
        string logPrefix;
        object grabberLock;

        /// <summary>
        /// Holds the device from the most recent Initialize; it is null until the first call, which
        /// is how Initialize detects its first run.
        /// </summary>
        GigEStats initDetails;
        CeBUSGrabber grabber;
        GrabberProcessStatus status;
        GrabberWcfManager wcfManager;

        /// <summary>
        /// Stores the grabber's raw status code; GetStatus returns the same number.
        /// </summary>
        void OnStatusChanged(int status)
        {
            this.status = (GrabberProcessStatus)status;
        }

        /// <summary>
        /// Fires a tick at once. The period is Infinite, so each tick is one-shot and reschedules
        /// itself only while the camera stays unavailable.
        /// </summary>
        void OnDisconnect()
        {
            if (reconnectTimer != null)
                reconnectTimer.Change(0, Timeout.Infinite);
            else
                reconnectTimer = new System.Threading.Timer(OnReconnectTimerTick, null, 0, Timeout.Infinite);
        }

        System.Threading.Timer reconnectTimer;

        /// <summary>
        /// Walks every interface and device, skips entries that are not GEV, and stops at the first
        /// device whose MAC string equals mac, copying its identity and the interface id into
        /// deviceInfo. Any enumeration error counts as not found. deviceInfo is always replaced by
        /// a new object, so on false it holds only defaults.
        /// </summary>
        private bool FindDevice(string mac, ref GigEStats deviceInfo)
        {
            deviceInfo = new GigEStats();
            PvSystem pvSystem = null;
            try
            {
                try
                {
                    pvSystem = new PvSystem();
                    pvSystem.Find();
                    for (UInt32 j = 0; j < pvSystem.InterfaceCount; j++)
                    {
                        var pvInterface = pvSystem.GetInterface(j);
                        for (UInt32 i = 0; i < pvInterface.DeviceCount; i++)
                        {
                            var di = pvInterface.GetDeviceInfo(i);
                            if (di.Type != PvDeviceInfoType.GEV)
                                continue;
                            var tmp = di as PvDeviceInfoGEV;
                            if (tmp == null || tmp.MACAddress != mac)
                                continue;

                            deviceInfo.CameraModel = tmp.ModelName;
                            deviceInfo.CameraVendor = tmp.VendorName;
                            deviceInfo.IPAddress = tmp.IPAddress;
                            deviceInfo.MACAddress = tmp.MACAddress;
                            deviceInfo.CameraUsername = tmp.UserDefinedName;
                            deviceInfo.NetworkAdapter = pvInterface.UniqueID;
                            // The slave flag comes from the first Initialize, not from the device,
                            // so a rediscovered camera keeps its original role.
                            deviceInfo.IsSlave = isSlave;
                            return true;
                        }
                    }
                }
                catch (Exception) { }
            }
            finally
            {
                // The PvSystem is disposed on every outcome, including the early return from
                // inside the loop.
                if (pvSystem != null)
                {
                    try { pvSystem.Dispose(); }
                    catch (Exception) { }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on a thread-pool thread without grabberLock. After the slow device search it checks
        /// reconnectTimer again, because CleanUp may have cleared it, and rereads grabber, because
        /// Initialize may have replaced it. On success it returns without rescheduling; otherwise
        /// it arms one more tick after reconnectInterval, 2000 ms by default.
        /// </summary>
        void OnReconnectTimerTick(object state)
        {
            //look for device
            // GigE initialize
            if (reconnectTimer != null)
            {
                var gr = grabber;
                if (gr == null || !gr.Available)
                {
                    GigEStats device = null;

                    bool found = FindDevice(initDetails.MACAddress, ref device);

                    if (reconnectTimer != null)
                    {
                        gr = grabber;
                        if (gr == null || !gr.Available)
                        {

                            if (found && device != null)
                            {
                                // Initialize takes grabberLock itself and replaces the grabber
                                // with one built for the rediscovered device.
                                Initialize(device);
                                gr = grabber;
                                if (gr != null && gr.Available)
                                    return;
                            }

                            // The local copy keeps a CleanUp that clears the field between the
                            // check and Change from causing a null dereference.
                            var rc = reconnectTimer;
                            if (rc != null)
                                rc.Change(reconnectInterval, Timeout.Infinite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Captured from the first device passed to Initialize and reused for every rediscovered
        /// device.
        /// </summary>
        bool isSlave;

        #region IGrabberCoreToProcessWCF Members
        /// <summary>
        /// Has no body; a call that returns shows the process is reachable.
        /// </summary>
        public virtual void Ping()
        {
        }

        /// <summary>
        /// Disposes any previous grabber, builds a new one, and sets status to Ready or Error from
        /// Available. Only the first call starts the reconnect timer for an unavailable camera;
        /// after that, the Disconnected event or a running tick keeps retrying.
        /// </summary>
        public virtual void Initialize(GigEStats device)
        {
            lock (grabberLock)
            {
                if (grabber != null)
                {
                    grabber.StatusChanged -= OnStatusChanged;
                    grabber.Disconnected -= OnDisconnect;
                    if (grabber != null) grabber.Dispose();
                }
                bool firstInit = initDetails == null;
                if (firstInit)
                    isSlave = device.IsSlave;
                initDetails = device;
                grabber = new CeBUSGrabber(device);
                grabber.StatusChanged += OnStatusChanged;
                grabber.Disconnected += OnDisconnect;
                status = grabber.Available ? GrabberProcessStatus.Ready : GrabberProcessStatus.Error;

                if (firstInit)
                {
                    if (!grabber.Available)
                        reconnectTimer = new System.Threading.Timer(OnReconnectTimerTick, null, 0, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Runs grabber.Validate and then grabber.Initialize, stopping at the first failure. A
        /// failure is logged only when CGigEManager.LogValidationAttempt returns true, with the
        /// attempt count appended when it is nonzero. Full success resets that count. An exception
        /// gives Success false with a localized message. Every path sets Config to camConfig.
        /// </summary>
        public virtual GrabberValidationResult Validate(CGigECamSourceConfig camConfig, int commId)
        {
            GrabberValidationResult ret;
            string errorMsg = null;
            string detailedMsg = null;
            lock (grabberLock)
            {
                ret = new GrabberValidationResult();
                try
                {
                    grabber.CommunicationID = commId;
                    // see if the config is valid
                    if (!grabber.Validate(camConfig, ret))
                    {
                        errorMsg = string.Format("eBUS grabber <<{0}>> validation failed: {1}", grabber.MAC, grabber.ValidationError);
                        if (CGigEManager.LogValidationAttempt(errorMsg, ret, false))
                        {
                            if (CGigEManager.ValidationAttempts == 0)
                                qualeliaLogger.DebugFormat(errorMsg);
                            else
                                qualeliaLogger.DebugFormat(errorMsg + string.Format(" (Attempts: {0})", CGigEManager.ValidationAttempts));
                        }
                        ret.Success = false;
                        ret.Config = camConfig;
                        // Returning here skips the shared Config assignment after the try, so
                        // Config is set just above.
                        return ret;
                    }

                    if (!grabber.Initialize(camConfig, ret))
                    {
                        errorMsg = string.Format("eBUS grabber <<{0}>> initialization failed: {1}", grabber.MAC, grabber.ValidationError);
                        if (CGigEManager.LogValidationAttempt(errorMsg, ret, false))
                        {
                            if (CGigEManager.ValidationAttempts == 0)
                                qualeliaLogger.DebugFormat(errorMsg);
                            else
                                qualeliaLogger.DebugFormat(errorMsg + string.Format(" (Attempts: {0})", CGigEManager.ValidationAttempts));
                        }
                        ret.Success = false;
                        ret.Config = camConfig;
                        return ret;
                    }
                    // The attempt counter resets only after both steps pass.
                    CGigEManager.ResetValidationAttempts();
                    ret.Success = true;
                }
                catch (Exception e)
                {
                    detailedMsg = string.Format(Localizer.GetString("GigE_Error_Validation"), e.Message);
                    if (CGigEManager.LogValidationAttempt(detailedMsg, ret))
                        qualeliaLogger.Log(Level.Exception, detailedMsg);

                    ret.Success = false;
                }
                ret.Config = camConfig;
            }
            return ret;
        }

        public virtual bool Start()
        {
            bool ret;
            lock (grabberLock)
            {
                string err = string.Empty;
                // The error text from grabber.Start is dropped; callers see only the bool.
                ret = grabber.Start(ref err);
            }
            return ret;
        }

        public virtual bool Stop()
        {
            lock (grabberLock)
            {
                grabber.Stop();
            }
            // Always reports true, because grabber.Stop returns no result.
            return true;
        }

        public virtual int GetStatus()
        {
            // Reads status without grabberLock; grabber events and Initialize may write it from
            // other threads.
            return (int)status;
        }

        public virtual void Close()
        {
            // Raises ThreadExit, which ends the message loop this context runs; the caller
            // disposes it after that.
            ExitThreadCore();
        }

        public virtual GigEStats GetGigEStats()
        {
            GigEStats ret;
            lock (grabberLock)
            {
                ret = grabber.GetGigEStats();
            }
            return ret;
        }

        public virtual void ResetGigEStats()
        {
            lock (grabberLock)
            {
                grabber.ResetGigEStats();
            }
        }
        #endregion
    }
}
