/*
 * Drives one camera's grabber, which runs as a separate Windows process, over a net.tcp WCF
 * control channel whose address is derived from the camera's MAC. Every public operation takes
 * commLock and then calls OpenControlWcfChannel. That method pings the existing proxy and rebuilds
 * it if the ping fails, so callers never assume the channel is still open. Validate (here in
 * CeBUSGrabberWrapper) must succeed before Start, because it creates or reinitializes the process
 * and sets bValid. Close, Kill and OnProcessExit share exitEvent: Close creates it and waits on
 * it, and OnProcessExit sets it. If OnProcessExit finds no event, it treats the exit as a crash.
 */
using System;
using System.Xml;
using System.Linq;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;
using qualelia.Logging;
using qualelia.Capture;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;

namespace qualelia.Capture.GigE
{
    public abstract partial class CGrabberWrapper : IDisposable
    {
        protected string camVendor;
        protected string camModel;
        protected string camName;
        protected string camIPStr;
        protected string camMACStr;
        protected string captureCamName;
        protected string NICName;
        protected int commId;
        /// <summary>
        /// Serializes all use of grabberC2PControlService. Monitor is reentrant, so methods that
        /// hold it can call Stop, HasError or OpenControlWcfChannel on the same thread without
        /// deadlock.
        /// </summary>
        protected object commLock;
        /// <summary>
        /// Cleared at the start of each Validate and set only when the grabber reports a successful
        /// validation. Start refuses to run while it is false.
        /// </summary>
        protected bool bValid;
        /// <summary>
        /// Null whenever no channel is open. CloseControlWcfChannel resets it, so code must check
        /// it or call OpenControlWcfChannel before use.
        /// </summary>
        protected IGrabberCoreToProcessWCF grabberC2PControlService = null;

        private GigESDK type;
        private int deviceNumber;  // counted per applicable SDK, not the total number of cameras, so can be 0 or greater, is used for Pylon4 only right now.
        /// <summary>
        /// Numeric form of the MAC, used to build the control service URI. It must match the value
        /// the grabber process uses for its own endpoint.
        /// </summary>
        ulong macId;
        /// <summary>
        /// Tracks only what Start and Stop last reported. It is not refreshed from the process.
        /// </summary>
        private bool bRunning;
        private Process winProcess = null;
        /// <summary>
        /// used by the dispose method to stablish when it can safely kill the grabber process
        /// </summary>
        System.Threading.AutoResetEvent exitEvent = null;

        /// <summary>
        /// Copies the camera identity from device. No channel or process is opened here, and commId
        /// is -1 until Validate stores one.
        /// </summary>
        public CGrabberWrapper(GigESDK type, GigEStats device, int deviceNumber)
        {
            this.type = type;
            this.deviceNumber = deviceNumber;
            this.bRunning = false;
            this.bValid = false;
            this.commLock = new Object();

            this.camModel = device.CameraModel;
            this.camVendor = device.CameraVendor;
            this.NICName = device.NetworkAdapter;
            this.camIPStr = device.IPAddress;
            this.camMACStr = device.MACAddress;
            this.camName = device.CameraUsername;
            // MACStringToInt64 returns 0 for a string it cannot parse, so a malformed address
            // gives macId 0.
            this.macId = (ulong)MacAddressHelper.MACStringToInt64(device.MACAddress);
            this.winProcess = null;
            this.grabberC2PControlService = null;
            this.commId = -1;
        }

        /// <summary>
        /// Dispose uses the clean path: stop, ask the process to close, and wait before killing it.
        /// </summary>
        private void CloseOnDispose()
        {
            Close(true);
        }

        /// <summary>
        /// Returns false when the channel cannot be opened, so an unreachable process does not
        /// count as an error. A failed GetStatus call returns true and force-closes the process.
        /// </summary>
        public bool HasError
        {
            get
            {
                using (var l = new CLock(this.commLock))
                {
                    bool result = false;

                    if (!OpenControlWcfChannel(0))
                    {
                        return false;
                    }

                    try
                    {
                        result = ((GrabberStatus)grabberC2PControlService.GetStatus() == GrabberStatus.g_error);
                    }
                    catch (Exception)
                    {
                        result = true;
                        // Close(false) skips the lock and the polite shutdown and goes straight to
                        // killing the process.
                        Close(false);
                        return result;
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Check if the selected device is valid.
        /// </summary>
        /// <param name="camConfig">The configuration of the camera to validate.</param>
        /// <returns>Returns the result of the validation, including the messages reported by the grabber.</returns>
        public abstract GrabberValidationResult Validate(CGigECamSourceConfig camConfig, int commId, IWCFValidationCallback cb, Job mainJob);

        public int DeviceNumber
        {
            get { return this.deviceNumber; }
        }
        public bool IsRunning
        {
            get { return this.bRunning; }
        }

        public string MACAddress
        {
            get { return this.camMACStr; }
        }

        /// <summary>
        /// Start grabbing Frames from the camera
        /// </summary>
        public bool Start(ref string errorMsg)
        {
            // The lock is taken before the try. The finally block releases it on every return,
            // including the early return when bValid is false.
            CLock l = null, lp = null, lm = new CLock(this.commLock);
            bool result = false;
            string slog;
            try
            {
                l = lm; errorMsg = string.Empty;

                if (!this.bValid)
                {
                    slog = this.camMACStr;
                    qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("ProcessInvalid"), slog);
                    return false;
                }

                if (OpenControlWcfChannel(0))
                {
                    try
                    {
                        result = grabberC2PControlService.Start();
                        // bRunning follows the grabber's own result. If the call throws, it keeps
                        // its previous value and false is returned.
                        this.bRunning = result;
                        var camMAC = this.camMACStr;
                        qualeliaLogger.LogFormat(Level.Info, Localizer.GetString("GrabberStarted"), camMAC);
                    }
                    catch (Exception)
                    {
                        var camMAC = this.camMACStr;
                        qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("ErrorProcessComm"), this.GetTypeString(), camMAC);
                    }
                }
                else
                {
                    var camMAC = this.camMACStr;
                    qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("ErrorProcessComm"), this.GetTypeString(), camMAC);
                }
            }
            finally
            {
                if (l != null)
                {
                    // The assignment copies l into lp and the test is always true there. Setting l
                    // to null keeps the lock from being released twice.
                    if ((lp = l) != null)
                    {
                        lp.Dispose();
                        l = null;
                    }
                }
            }

            return result;
        }

        public bool Stop()
        {
            CLock l = null, lp = null, lm = new CLock(this.commLock);
            bool result;

            string camMAC;
            // what if the process is dead? Can't call Close though, manual close is required

            try
            {
                l = lm;

                if (OpenControlWcfChannel(0))
                {
                    try
                    {
                        // A false reply from the grabber is logged and leaves bRunning unchanged,
                        // so Stop returns false.
                        if (!grabberC2PControlService.Stop())
                        {
                            camMAC = this.camMACStr;
                            qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("StopUnexpectedError"), this.GetTypeString(), camMAC);
                        }
                        else
                        {
                            this.bRunning = false;

                            camMAC = this.camMACStr;
                            qualeliaLogger.LogFormat(Level.Info, Localizer.GetString("GrabberStopped"), camMAC);
                        }
                    }
                    catch (Exception)
                    {
                        camMAC = this.camMACStr;
                        qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("ErrorProcessComm"), this.GetTypeString(), camMAC);
                    }
                }

                // Example: if the grabber was started and the stop call throws, bRunning stays
                // true and Stop returns false.
                result = !this.bRunning;
            }
            finally
            {
                if (l != null)
                {
                    if ((lp = l) != null)
                    {
                        lp.Dispose();
                        l = null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// With an open channel, returns the grabber's statistics, or an empty GigEStats if the
        /// remote call throws. Without a channel, it returns a GigEStats holding only the locally
        /// known identity fields.
        /// </summary>
        public virtual GigEStats GetGigEStats()
        {
            GigEStats stats;
            using (CLock l = new CLock(this.commLock))
            {
                stats = new GigEStats();

                if (OpenControlWcfChannel(0))
                {
                    try
                    {
                        stats = grabberC2PControlService.GetGigEStats();
                    }
                    catch (Exception)
                    {
                    }
                    // The early return is inside the using block, so the lock is still released.
                    return stats;
                }
                stats.CaptureCamName = captureCamName;
                stats.CameraModel = camModel;
                stats.CameraVendor = camVendor;
                stats.NetworkAdapter = NICName;
                stats.IPAddress = camIPStr;
                stats.MACAddress = camMACStr;
            }

            return stats;
        }
        /// <summary>
        /// Fire-and-forget: failures to reach or call the grabber are swallowed, and the caller
        /// gets no indication.
        /// </summary>
        public void ResetGigEStats()
        {
            CLock l = null, lp = null, lm = new CLock(this.commLock);

            try
            {
                l = lm;

                if (OpenControlWcfChannel(0))
                {
                    try
                    {
                        grabberC2PControlService.ResetGigEStats();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                if (l != null)
                {
                    if ((lp = l) != null)
                    {
                        lp.Dispose();
                        l = null;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing if no process handle is held. With bClean it stops the grabber, asks it to
        /// close and waits up to 5 s for it to exit before killing it. Without bClean it kills at
        /// once and does not take commLock.
        /// </summary>
        public void Close(bool bClean)
        {
            CLock l = null, lp = null;

            if (this.winProcess != null)
            {
                try
                {
                    // The lock is entered only for a clean close. The forced path runs unlocked so
                    // it can be used from HasError, which already holds commLock.
                    l = new CLock(this.commLock, bClean);
                    // Created before any shutdown step so that OnProcessExit, if it runs, sets
                    // this event instead of logging a crash.
                    this.exitEvent = new System.Threading.AutoResetEvent(false);

                    if (bClean)
                    {
                        // Stop takes commLock again. That is allowed because the monitor is
                        // reentrant on this thread.
                        Stop();

                        if (OpenControlWcfChannel(0))
                        {
                            try
                            {
                                grabberC2PControlService.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The proxy is dropped before waiting, so nothing tries to reuse a channel
                        // to a process that is exiting.
                        CloseControlWcfChannel();

                        // wait for the process to exit, to clean itself up.
                        if (!this.exitEvent.WaitOne(5000))
                        {
                            /// close process by force...
                            this.exitEvent.Reset();

                            try
                            {
                                this.winProcess.Kill();
                            }
                            catch (Exception)
                            {
                            }

                            // The wait result is ignored. The warning is logged even if the
                            // process still has not exited after another 5 s.
                            this.exitEvent.WaitOne(5000);
                            qualeliaLogger.LogFormat(Level.Warning, Localizer.GetString("StopKilled"), this.GetTypeString());
                        }
                    }
                    else
                    {
                        /// close process by force...
                        this.exitEvent.Reset();

                        try
                        {
                            this.winProcess.Kill();
                        }
                        catch (Exception)
                        {
                        }

                        this.exitEvent.WaitOne(5000);
                        qualeliaLogger.LogFormat(Level.Warning, Localizer.GetString("StopKilled"), this.GetTypeString());
                    }

                    // Releases the lock before leaving the try. The finally block then sees l as
                    // null and skips a second release.
                    if (l != null)
                    {
                        if ((lp = l) != null)
                        {
                            lp.Dispose();
                            l = null;
                        }
                    }
                }
                finally
                {
                    if (l != null)
                    {
                        if ((lp = l) != null)
                        {
                            lp.Dispose();
                            l = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes and clears exitEvent first. If OnProcessExit then runs for this kill, it finds
        /// no event and logs the exit as a crash. Exceptions from Process.Kill are ignored.
        /// </summary>
        public void Kill()
        {
            if (this.winProcess != null)
            {
                System.Threading.AutoResetEvent event_autoResetEvent = this.exitEvent;
                if (event_autoResetEvent != null)
                {
                    event_autoResetEvent.Dispose();
                    this.exitEvent = null;
                }

                try
                {
                    this.winProcess.Kill();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// True when the existing proxy answers a ping or a new channel can be opened, with no
        /// retries.
        /// </summary>
        public bool Ping()
        {
            bool result;

            using (CLock l = new CLock(this.commLock))
            {
                result = OpenControlWcfChannel(0);
            }

            return result;
        }

        //the is a synchronous function trying to connect to the service trying to connect to the referenced process. returns true on succes, false if something went wrong.
        protected bool OpenControlWcfChannel(int nrRetries)
        {

            // Tries the cached proxy first. If that fails, it builds a new channel and opens it
            // asynchronously with a wait limited to OpenTimeout (60 s). It then pings to confirm
            // the grabber answers. On failure, it sleeps 500 ms and calls itself with one retry
            // fewer, so nrRetries 20 means up to 21 attempts and about 10 s of sleeping, plus any
            // open waits.
            EndpointAddress uri = null;
            NetTcpBinding pipeBinding = null;
            System.ServiceModel.ICommunicationObject o = null;
            IAsyncResult ar = null;

            // A live proxy is reused only if the ping succeeds. A failed ping tears it down and
            // falls through to a fresh connection.
            if (this.grabberC2PControlService != null)
            {
                try
                {
                    this.grabberC2PControlService.Ping();
                    return true;
                }
                catch (Exception)
                {
                    this.CloseControlWcfChannel();
                }
            }

            try
            {
                uri = new EndpointAddress(GrabberCoreToProcessParams.GetControlServiceURI(this.macId));

                pipeBinding = new NetTcpBinding(SecurityMode.None);
                pipeBinding.ReceiveTimeout = TimeSpan.FromSeconds(60);
                pipeBinding.SendTimeout = TimeSpan.FromSeconds(60);
                pipeBinding.OpenTimeout = TimeSpan.FromSeconds(60);
                // Message limits are 20 MiB per message and buffer, with a 4 MiB buffer pool. They
                // should match the binding used by the grabber's service host.
                pipeBinding.MaxReceivedMessageSize = 1024 * 1024 * 20;
                pipeBinding.MaxBufferSize = 1024 * 1024 * 20;
                pipeBinding.MaxBufferPoolSize = 1024 * 1024 * 4;
                pipeBinding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                // One connection per binding, since each wrapper talks to exactly one grabber
                // process.
                pipeBinding.MaxConnections = 1;

                /// assign the channel
                this.grabberC2PControlService = ChannelFactory<IGrabberCoreToProcessWCF>.CreateChannel(pipeBinding, uri);
                o = this.grabberC2PControlService as System.ServiceModel.ICommunicationObject;

                // These handlers drop the proxy when the channel faults or closes, so the next
                // call to this method reconnects.
                o.Faulted += new EventHandler(this.OnControlCommFaulted);
                o.Closed += new EventHandler(this.OnControlCommClosed);

                /// attempt an openning..
                ar = null;

                /// Using BeginOpen and EndOpen to support the Openning process since it seems we need to have the Credentials assigned to them 
                /// resolve the communication object identity permission error happening here

                try
                {
                    // If BeginOpen throws, the channel is discarded and the retry path runs. This
                    // branch returns directly instead of reaching the outer catch.
                    ar = o.BeginOpen(null, null);
                }
                catch (Exception)
                {
                    this.CloseControlWcfChannel();

                    if (nrRetries > 0)
                    {
                        // retry client connection
                        System.Threading.Thread.Sleep(500);
                        return OpenControlWcfChannel(nrRetries - 1);
                    }
                    return false;
                }

                var timeout = pipeBinding.OpenTimeout;

                // A timed-out wait throws into the outer catch, which closes the channel and
                // retries like any other open failure.
                if (!ar.AsyncWaitHandle.WaitOne(timeout, true))
                {
                    throw new Exception();
                }
                else
                {
                    o.EndOpen(ar);
                }

                // Opening can succeed before the grabber's service responds, so a ping makes sure
                // the channel really works before reporting success.
                grabberC2PControlService.Ping();

                return true;
            }
            catch (Exception)
            {
                this.CloseControlWcfChannel();

                // Over net.tcp a grabber process that is not listening yet fails in EndOpen (not
                // in BeginOpen), so the retries are taken here as well.
                if (nrRetries > 0)
                {
                    System.Threading.Thread.Sleep(500);
                    return OpenControlWcfChannel(nrRetries - 1);
                }
            }

            return false;
        }

        /// <summary>
        /// Unhooks the Faulted and Closed handlers before closing. Otherwise closing the channel
        /// would raise Closed and call this method again. An opened channel gets a graceful Close
        /// with a 5 s limit and is aborted if that throws. Any other state is aborted directly.
        /// </summary>
        private void CloseControlWcfChannel()
        {
            //right now does not check if it tries to open the channel it never closed. check for more robustness. 
            if (grabberC2PControlService != null)
            {
                try
                {
                    var ci = grabberC2PControlService as System.ServiceModel.ICommunicationObject;

                    //closed and faulted are no longer needed and can cause closed crosstalk problems here
                    ci.Faulted -= new EventHandler(this.OnControlCommFaulted);
                    ci.Closed -= new EventHandler(this.OnControlCommClosed);

                    //THIS CAN CAUSE CROSS-THREAD EXCEPTIONS!
                    try
                    {
                        if (ci.State == CommunicationState.Opened)
                        {
                            try
                            {
                                var timeout = TimeSpan.FromSeconds(5);
                                ci.Close(timeout);
                            }
                            catch (Exception e)
                            {
                                qualeliaLogger.DebugFormat("Error calling disconnect on management object {0}", e.ToString());
                                ci.Abort();
                            }
                        }
                        else
                        {
                            ci.Abort();
                        }
                    }
                    catch (Exception e)
                    {
                        qualeliaLogger.DebugFormat("ICommunicationObject close failed with error {0}", e.ToString());
                        ci.Abort();
                    }

                    // Cleared only after a successful teardown. If something above throws past the
                    // inner handlers, the outer catch logs it and the field keeps the old proxy.
                    grabberC2PControlService = null;
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Global error when disconnecting server {0}", e.ToString());
                    /// clear anyways..
                }
            }
        }

        /// <summary>
        /// Raised by WCF on its own thread without commLock held. The proxy is dropped so the next
        /// OpenControlWcfChannel builds a new one.
        /// </summary>
        private void OnControlCommFaulted(object sender, EventArgs e)
        {
            CloseControlWcfChannel();
        }

        private void OnControlCommClosed(object sender, EventArgs e)
        {
            CloseControlWcfChannel();
        }

        /// <summary>
        /// Disposes and forgets the process handle. Then it signals exitEvent if Close is waiting
        /// on it, or logs a crash when no event exists, which is also the case after Kill cleared
        /// it.
        /// </summary>
        void OnProcessExit(object sender, EventArgs e)
        {
            var proc = winProcess;
            if (proc != null)
            {
                proc.Dispose();
                winProcess = null;
            }

            var er = exitEvent;
            if (er != null)
            {
                // tell the dispose code that it can kill the crashed process now
                er.Set();
            }
            else
            {
                // its a crash...
                qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("ErrorGrabberProcessCrash"), camMACStr);
            }
        }

        /// <summary>
        /// With disposing true, runs a clean Close. A false value does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                this.CloseOnDispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }



    /// <summary>
    /// Wrapper for cameras driven through the ceBus SDK. Its Validate makes sure a grabber process
    /// exists and is initialized, then asks it to validate the camera configuration.
    /// </summary>
    public class CeBUSGrabberWrapper : CGrabberWrapper
    {

        /// <summary>
        /// Fixes the SDK type to ceBus. The process and channel are created later by Validate.
        /// </summary>
        public CeBUSGrabberWrapper(GigEStats device, int deviceNumber)
            : base(GigESDK.ceBus, device, deviceNumber)
        {
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Holds commLock throughout. If the channel opens, it reinitializes only when HasError
        /// reports a grabber error. Otherwise it calls SetupProcess and retries the connection 20
        /// times. It then sends the camera identity and asks the grabber to validate camConfig.
        /// Each failure is logged through LogValidationAttempt and returns an empty
        /// GrabberValidationResult.
        /// </summary>
        public override GrabberValidationResult Validate(CGigECamSourceConfig camConfig, int commId, IWCFValidationCallback cb, Job mainJob)
        {
            CLock l = null, lp = null;
            // Invalid until the grabber confirms the configuration, so a failed revalidation also
            // blocks Start.
            bValid = false;

            try
            {
                l = new CLock(this.commLock);

                // store the configured commId for the validation attempt
                this.commId = commId; 

                // set when the grabber process has to be (re)initialized
                bool initialize = false;

                //check if we can open a channel with the process
                bool opened = this.OpenControlWcfChannel(0);
                // An existing process with no error is not reinitialized and goes straight to
                // validation.
                if (opened)
                {
                    //if so, reinitialize the application if it had an error
                    initialize = this.HasError;
                }
                else
                {
                    // A new process needs time before its service is listening, so the connection
                    // below is retried instead of attempted once.
                    bool create_success = this.SetupProcess(mainJob);

                    if (create_success)
                    {
                        /// process creation is asynchronous, we must
                        /// attempt to reconnect until we are successfull,
                        /// or 10 seconds has passed since the connection attempt.

                        ///maximum of 20 attempts
                        const int maxatt = 20;

                        // Up to 21 attempts with 500 ms sleeps, or about 10 s of waiting, not
                        // counting the open timeouts.
                        opened = this.OpenControlWcfChannel(maxatt);

                        if (opened)
                        {
                            initialize = true;
                        }
                        else
                        {
                            var failedProcessMac = this.camMACStr;
                            CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessComm"), this.GetTypeString(), failedProcessMac), cb);

                            /// some weird error has ocurred, we can suppose the grabber failed to setup.
                            /// return an error response now the error.
                            return new GrabberValidationResult();
                        }
                    }
                    else
                    {
                        var failedProcessMac = this.camMACStr;
                        CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessSetup"), this.GetTypeString(), failedProcessMac), cb);

                        /// some weird error has ocurred, we can suppose the grabber failed to setup.
                        /// return an error response now the error.
                        return new GrabberValidationResult();
                    }

                }

                // A failed Initialize is only logged, and validation is still attempted on the
                // same channel.
                if (initialize)
                {
                    try
                    {
                        ///now since the channel was opened lets run the initialization
                        GigEStats newGigeStats = new GigEStats();
                        {
                            newGigeStats.CaptureCamName = captureCamName;
                            newGigeStats.CameraModel = this.camModel;
                            newGigeStats.CameraVendor = this.camVendor;
                            newGigeStats.NetworkAdapter = this.NICName;
                            newGigeStats.IPAddress = this.camIPStr;
                            newGigeStats.MACAddress = this.camMACStr;
                            newGigeStats.IsSlave = camConfig.IsSlave;
                        }
                        // IsSlave is the only field taken from camConfig. The others come from the
                        // device data stored by the constructor.
                        this.grabberC2PControlService.Initialize(newGigeStats);
                    }
                    catch (Exception)
                    {
                        var failedProcessMac = this.camMACStr;

                        CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessComm"), this.GetTypeString(), failedProcessMac), cb);
                    }
                }

                //try to validate the config with the running application
                try
                {
                    /// validate the config for this camera
                    var validation_result = grabberC2PControlService.Validate(camConfig, this.commId);

                    // Messages from the grabber are forwarded to the callback whether or not
                    // validation succeeded. A null result is returned as null, and bValid stays
                    // false.
                    if (validation_result != null)
                    {
                        if (validation_result.Messages != null)
                        {
                            foreach(var msg in validation_result.Messages)
                            {
                                CGigEManager.ReportSafe(cb, msg.Item1, msg.Item2);
                            }
                        }

                        // The null check repeats the enclosing condition, so this reduces to the
                        // grabber's Success flag.
                        this.bValid = validation_result != null && validation_result.Success;
                        if (this.bValid)
                        {
                            // reset validation attempts to 0 if successfull..
                            CGigEManager.ResetValidationAttempts();
                        }

                        // On success, the global validation attempt counter has already been reset
                        // before the result is returned.
                        return validation_result;
                    }
                    else
                        return null;
                }
                catch (Exception)
                {
                    var failedProcessMac = this.camMACStr;
                    CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("ErrorProcessComm"), this.GetTypeString(), failedProcessMac), cb);
                }

                // Reached only when the validation call throws. The default result is treated as a
                // failure.
                return new GrabberValidationResult();
            }
            finally
            {
                if (l != null)
                {
                    if ((lp = l) != null)
                    {
                        lp.Dispose();
                        l = null;
                    }
                }
            }
        }

        /// <summary>
        /// Releases this class's resources first, then always runs the base clean Close through the
        /// finally block, even if that step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
