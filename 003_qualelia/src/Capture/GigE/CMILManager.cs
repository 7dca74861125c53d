/*
 * Loads and unloads the Matrox MIL library for GigE capture and passes per-camera requests to a
 * fixed array of eight CMILGrabber slots. A dedicated STA thread, MilThreadRun, waits for the
 * MtxGigeService process, allocates the MIL application and system, and then blocks on
 * milThreadWakeup until it is woken to free them. Callers never do that work themselves: they
 * change milState under milLock and signal the event. milState moves Unloaded → Loading → Loaded
 * or Error → Unloading → Unloaded. Validate maps a configuration to a slot by MAC or device
 * number, then validates and initializes that grabber; the other per-camera calls index the slot
 * array directly.
 */
using System;
using System.Collections.Generic;

using System.ServiceModel;
using qualelia.Capture;
using qualelia.CaptureCAM;

using qualelia.CaptureCAM.Utility;

using qualelia.Logging;
using System.Threading;
using System.Diagnostics;

namespace qualelia.Capture.GigE
{
    public partial class CMILManager : IGigEManager, IDisposable
    {
        public CMILManager()
        {
            // The array has its eight slots from the start, but every entry stays null until
            // AllocDigitizers puts a new CMILGrabber in each one.
            MILGrabbers = new CMILGrabber[8];

            milApplication = 0;
            milSystem = 0;
            milState = ManagerStatus.Unloaded;

            // An AutoResetEvent keeps one Set until the next WaitOne, so a wakeup sent while the
            // MIL thread is busy is not lost.
            milThreadWakeup = new AutoResetEvent(false);
            milUnloadComplete = new AutoResetEvent(false);
            milLock = new object();
            milFatalErrorHandler = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path does any cleanup; Dispose(false) releases nothing.
            if (disposing)
            {
                using (new CLock(milLock))
                {
                    if (milState != ManagerStatus.Unloaded)
                    {
                        // UnloadMIL refuses to unload while loading is in progress, so this path
                        // forces Unloading and wakes the MIL thread directly.
                        if (milState == ManagerStatus.Loading)
                        {
                            milUnloadComplete.Reset();
                            milState = ManagerStatus.Unloading;
                            milThreadWakeup.Set();
                            // Waits up to 20 s for the MIL thread to free the library and signal
                            // completion before the handles below are disposed.
                            milUnloadComplete.WaitOne(20000);
                        }
                        else
                        {
                            // Loaded, Error or an unload already under way go through the
                            // synchronous UnloadMIL, which waits up to 20 s for completion.
                            UnloadMIL(false);
                        }
                    }
                    // The events are disposed only after the unload request and wait above.
                    if (milThreadWakeup != null)
                        milThreadWakeup.Dispose();

                    if (milUnloadComplete != null)
                        milUnloadComplete.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual int[] GigESDKVersion
        {
            get
            {
                // Single-element array holding milVersion.
                int[] version = new int[1];
                version[0] = milVersion;
                return version;
            }
        }

        public virtual ManagerStatus Status
        {
            get
            {
                // Read without milLock, so the MIL thread may change the value right after it is
                // returned.
                return milState;
            }
        }

        public virtual GigEValidationReply Validate(CGigECamSourceConfig gigEConfig, int commId)
        {
            GigEValidationReply reply = new GigEValidationReply();
            // OperationContext.Current is only set inside a WCF operation, so this method expects
            // to run as a WCF call with an IWCFValidationCallback callback contract.
            OperationContext context = OperationContext.Current;
            var callback = context.GetCallbackChannel<IWCFValidationCallback>();
            // This is the default result, so early returns that don't set a status report
            // CameraNotAvailable.
            reply.Status = GigEValidationStatus.CameraNotAvailable;
            // A configuration for another GigE SDK is rejected before the lock is taken.
            if (gigEConfig.ActiveGigESDK != GigESDK.Matrox)
            {
                CGigEManager.LogValidationAttempt(Localizer.GetString("GigE_Error_OtherSDK"), callback);
                return reply;
            }
            try
            {
                ulong mac = gigEConfig.CameraMAC;
                int index = gigEConfig.DeviceNumber;
                using (new CLock(milLock))
                {
                    // In any state other than Loaded (loading, unloading or Error), the request
                    // fails and the attempt counter is reset without logging.
                    if (milState != ManagerStatus.Loaded)
                    {
                        CGigEManager.ResetValidationAttempts();
                        return reply;
                    }

                    CheckMatroxProcesses(callback);

                    // A MAC of 0, or of the 48-bit all-ones value or more, counts as unset. The
                    // device number then decides, and that slot's MAC is written back into the
                    // config, e.g. DeviceNumber 2 takes MILGrabbers[2].CameraMAC.
                    if (mac == 0 || mac >= 0xFFFFFFFFFFFF)
                    {
                        //no usable camera MAC, take the one of the configured device
                        if (index < 0 || index >= MILGrabbers.Length)
                        {
                            CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_MACNotFound"), MacAddressHelper.Int64ToMACString((long)gigEConfig.CameraMAC)), callback);
                            reply.Status = GigEValidationStatus.CameraNotAvailable;
                            return reply;
                        }
                        gigEConfig.CameraMAC = MILGrabbers[index].CameraMAC;
                    }
                    else if (index < 0 || index >= MILGrabbers.Length || MILGrabbers[index].CameraMAC != mac)
                    {
                        //search camera MAC
                        bool bMACFound = false;
                        // bHasNonError records whether any available slot is free of errors. The
                        // not-found message is logged only in that case, so when every grabber has
                        // an error the failure returns without logging.
                        bool bHasNonError = false;
                        // The scan goes in slot order, and the first available, error-free grabber
                        // with a matching MAC wins. Example: the config says device 0 with MAC X,
                        // but X is on slot 3, so DeviceNumber is rewritten to 3.
                        for (int i = 0; i < MILGrabbers.Length; ++i)
                        {
                            if (MILGrabbers[i].Available)
                            {
                                CMILGrabber g = MILGrabbers[i];
                                if (!g.HasError)
                                {
                                    bHasNonError = true;
                                    if (g.CameraMAC == mac)
                                    {
                                        gigEConfig.DeviceNumber = i;
                                        index = i;
                                        bMACFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!bMACFound)
                        {
                            if (bHasNonError)
                            {
                                CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_MACNotFound"), MacAddressHelper.Int64ToMACString((long)gigEConfig.CameraMAC)), callback);
                            }
                            reply.Status = GigEValidationStatus.CameraNotAvailable;
                            return reply;
                        }
                    }
                    // By this point index is in range: it was either checked above, taken from the
                    // scan, or is the configured device whose MAC already matched.
                    CMILGrabber grabber = MILGrabbers[index];
                    if (grabber == null)
                    {
                        CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_MACNotFound"), MacAddressHelper.Int64ToMACString((long)gigEConfig.CameraMAC)), callback);
                        reply.Status = GigEValidationStatus.CameraNotAvailable;
                        return reply;
                    }
                    if (!grabber.Available)
                    {
                        CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_CameraNotConnected"), grabber.MAC), callback);
                        reply.Status = GigEValidationStatus.CameraNotAvailable;
                        return reply;
                    }
                    grabber.CommunicationID = commId;

                    // A config is initialized only after the grabber accepts it in Validate.
                    // Either failure reports ConfigError together with the grabber's
                    // ValidationError.
                    if (!grabber.Validate(gigEConfig, callback))
                    {
                        string msg = string.Format("MIL grabber <<{0}>> validation failed: {1}", grabber.MAC, grabber.ValidationError);
                        // When LogValidationAttempt returns true, the message is written here at
                        // debug level, with " (Attempts: n)" appended once the counter is above
                        // zero.
                        if (CGigEManager.LogValidationAttempt(msg, callback, bLog: false))
                        {
                            if (CGigEManager.ValidationAttempts == 0)
                            {
                                qualeliaLogger.DebugFormat(msg);
                            }
                            else
                            {
                                qualeliaLogger.DebugFormat(msg + string.Format(" (Attempts: {0})", CGigEManager.ValidationAttempts));
                            }
                        }
                        reply.Status = GigEValidationStatus.ConfigError;
                        return reply;
                    }


                    // Failures here use the same reporting pattern as a validation failure.
                    if (!grabber.Initialize(gigEConfig, callback))
                    {
                        string msg = string.Format("MIL grabber <<{0}>> initialization failed: {1}", grabber.MAC, grabber.ValidationError);
                        if (CGigEManager.LogValidationAttempt(msg, callback, bLog: false))
                        {
                            if (CGigEManager.ValidationAttempts == 0)
                            {
                                qualeliaLogger.DebugFormat(msg);
                            }
                            else
                            {
                                qualeliaLogger.DebugFormat(msg + string.Format(" (Attempts: {0})", CGigEManager.ValidationAttempts));
                            }
                        }
                        reply.Status = GigEValidationStatus.ConfigError;
                        return reply;
                    }

                    // On success the reply carries the config with any MAC or DeviceNumber filled
                    // in above, and the attempt counter is cleared.
                    reply.Status = GigEValidationStatus.Ok;
                    reply.Config = gigEConfig;
                    CGigEManager.ResetValidationAttempts();
                    return reply;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes ConfigError. The exception itself is logged only when
                // LogValidationAttempt returns true.
                if (CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_Validation"), ex.Message), callback))
                    qualeliaLogger.Log(ex);
                reply.Status = GigEValidationStatus.ConfigError;
                reply.Config = gigEConfig;
                return reply;
            }
        }

        public virtual bool StartAcquisition(int digitizerId)
        {
            string e = null;
            // The index is checked first, then the state. Unlike Validate, this reads milState
            // without taking milLock.
            if (digitizerId >= 0 && digitizerId < MILGrabbers.Length)
            {
                if (milState != ManagerStatus.Loaded)
                {
                    qualeliaLogger.DebugFormat($"Trying to start acquisition while MIL app is not loaded");
                    return false;
                }

                bool bSuccess = false;
                // e starts empty, so only a message set by grabber.Start gets logged. An empty
                // slot returns false and logs nothing.
                e = "";
                CMILGrabber grabber = MILGrabbers[digitizerId];
                if (grabber != null)
                    bSuccess = grabber.Start(ref e);

                //if error has to report
                if (!string.IsNullOrEmpty(e))
                {
                    qualeliaLogger.Log(Level.Exception, e);
                }
                return bSuccess;
            }
            qualeliaLogger.DebugFormat($"Invalid camera index for starting acquisition");
            return false;
        }

        public virtual bool StopAcquisition(int digitizerId)
        {
            if (digitizerId >= 0 && digitizerId < MILGrabbers.Length)
            {
                if (milState != ManagerStatus.Loaded)
                {
                    qualeliaLogger.DebugFormat($"Trying to stop acquisition while MIL app is not loaded");
                    return false;
                }

                CMILGrabber grabber = MILGrabbers[digitizerId];
                if (grabber != null)
                    grabber.Stop();

                // Returns true for any in-range index once loaded, even when the slot holds no
                // grabber.
                return true;
            }
            qualeliaLogger.DebugFormat($"Invalid camera index for stopping acquisition");
            return false;
        }

        public virtual bool IsMILLoaded()
        {
            // Also true during Loading and Unloading; only Unloaded and Error count as not loaded.
            return milState != ManagerStatus.Unloaded && milState != ManagerStatus.Error;
        }

        public virtual MILLoadReply LoadMILAsync()
        {
            using (new CLock(milLock))
            {
                // An already loaded manager reports success without starting anything.
                if (milState == ManagerStatus.Loaded)
                    return new MILLoadReply(true);

                if (milState == ManagerStatus.Unloading)
                    return new MILLoadReply(false, Localizer.GetString("GigE_Error_MILUnloading"));

                // From Unloaded a new thread is created. It copies the caller's cultures so that
                // Localizer strings built on it use the same language.
                if (milState == ManagerStatus.Unloaded)
                {
                    milState = ManagerStatus.Loading;
                    milThread = new Thread(new ThreadStart(MilThreadRun));
                    milThread.SetApartmentState(ApartmentState.STA);
                    milThread.Name = "MIL allocation thread";
                    milThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    milThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    milThread.Start();
                }
                else if (milState == ManagerStatus.Error)
                {
                    // In Error the existing thread is blocked in a wakeup wait. Switching to
                    // Loading and signalling sends it round its loop to look for the service and
                    // retry allocation.
                    milState = ManagerStatus.Loading;
                    milThreadWakeup.Set();
                }
                // A call made while already Loading also ends here and reports success, because a
                // load is already in progress.
                return new MILLoadReply(true);
            }
        }

        public virtual MILLoadReply UnloadMIL(bool bAsync)
        {
            bool bWait;
            using (new CLock(milLock))
            {
                // The completion event is reset before the thread is signalled, so a leftover Set
                // from an earlier unload cannot end this wait early.
                milUnloadComplete.Reset();
                if (milState == ManagerStatus.Unloaded)
                    return new MILLoadReply(true);

                if (milState == ManagerStatus.Loading)
                    return new MILLoadReply(false, Localizer.GetString("GigE_Error_MILLoading"));


                // Loaded and Error both leave the thread waiting on milThreadWakeup. Setting
                // Unloading and signalling makes it free MIL, leave its loop and signal
                // milUnloadComplete.
                if (milState == ManagerStatus.Loaded || milState == ManagerStatus.Error)
                {
                    milState = ManagerStatus.Unloading;
                    milThreadWakeup.Set();
                }

                // A caller that arrives during Unloading also waits. The wait itself happens after
                // the lock is released, so other callers are not held for up to 20 s.
                bWait = !bAsync && milState == ManagerStatus.Unloading;
            }

            if (bWait)
            {
                // On timeout this reports failure but leaves milState at Unloading; the thread
                // sets Unloaded whenever it finishes.
                if (!milUnloadComplete.WaitOne(20000))
                {
                    return new MILLoadReply(false, Localizer.GetString("GigE_Error_StopMILTimeout"));
                }
            }
            return new MILLoadReply(true);
        }

        public virtual FlirAx5MeasurementData GetFlirAx5MeasurementData(int digitizerId)
        {
            // Returns null for an out-of-range index or an empty slot; milState is not checked.
            if (digitizerId >= 0 && digitizerId < MILGrabbers.Length)
            {
                CMILGrabber grabber = MILGrabbers[digitizerId];
                if (grabber != null)
                    return grabber.GetAx5MeaurementData();
                else
                    return null;
            }

            qualeliaLogger.DebugFormat($"Invalid camera index for starting acquisition");
            return null;
        }

        public virtual GigEStats GetGigEStats(int deviceNr)
        {
            // Returns null for an out-of-range index or an empty slot; milState is not checked.
            if (deviceNr >= 0 && deviceNr < MILGrabbers.Length)
            {
                CMILGrabber grabber = MILGrabbers[deviceNr];
                if (grabber != null)
                    return grabber.GetGigEStats();
                else
                    return null;
            }
            return null;
        }

        public virtual void ResetGigEStats(int deviceNr)
        {
            // An out-of-range index or an empty slot is ignored.
            if (deviceNr >= 0 && deviceNr < MILGrabbers.Length)
            {
                CMILGrabber grabber = MILGrabbers[deviceNr];
                if (grabber != null)
                    grabber.ResetGigEStats();
            }
        }        

        public virtual List<GigECamera> GetGigECams()
        {
            if (MILGrabbers == null)
                return null;

            List<GigECamera> gigECamList = new List<GigECamera>();
            // Only slots holding an available grabber are listed, each under its slot index, so
            // the indices can have gaps, e.g. slots 0 and 2 give entries 0 and 2.
            for (int i = 0; i < MILGrabbers.Length; i++)
            {
                CMILGrabber g = MILGrabbers[i];
                if (g != null && g.Available)
                    gigECamList.Add(new GigECamera(i, MILGrabbers[i].GetGigEStats()));
            }
            return gigECamList;
        }

        public virtual List<Tuple<int, GigEStats>> GetAllGigECameras()
        {
            CMILGrabber curGrabber = null;

            List<Tuple<int, GigEStats>> gigECamList = null;
            try
            {
                gigECamList = new List<Tuple<int, GigEStats>>();
                for (int i = 0; i < MILGrabbers.Length; i++)
                {
                    curGrabber = MILGrabbers[i];
                    if (curGrabber != null && curGrabber.Available)
                        gigECamList.Add(new Tuple<int, GigEStats>(i, curGrabber.GetGigEStats()));
                }

                return gigECamList;

            }
            catch (Exception e)
            {
                // An exception while reading grabber stats returns null instead of a partial list.
                qualeliaLogger.LogFormat(Level.Exception, "Error occurred while collecting all GigE cameras: {0}", e.Message);
                return null;
            }
        }

        //Event for Service to notify that Manager Status has changed
        public virtual event EventHandler<CGigEStatusEventArgs> GigEStatusChanged;

        public virtual event EventHandler GigEFatalError
        {
            // Handlers are kept in milFatalErrorHandler so that RaiseMilFatalError can read them.
            add { milFatalErrorHandler += value; }
            remove { milFatalErrorHandler -= value; }
        }

        /// <summary>
        /// BeginInvoke returns at once, so the caller is not blocked by subscribers; on .NET
        /// Framework each subscriber runs on a pool thread.
        /// </summary>
        public void RaiseMilFatalError()
        {
            // Copying to a local keeps the null check and the loop on the same delegate even if
            // subscribers change meanwhile.
            EventHandler handler = milFatalErrorHandler;
            if (handler != null)
            {
                // Each target is invoked on its own, because BeginInvoke works only on a delegate
                // with a single target.
                foreach (EventHandler h in handler.GetInvocationList())
                    h.BeginInvoke(this, EventArgs.Empty, null, null);
            }
        }

        /// <summary>
        /// MIL does no discovery: IsDiscovering is always false and Discover returns at once.
        /// </summary>
        public virtual bool IsDiscovering => false;

        public virtual void Discover()
        {
        }

        internal int MILSystem
        {
            // The MIL system identifier that AllocDigitizers passes to MsysInquire; the
            // constructor sets it to 0.
            get { return milSystem; }
        }

        internal unsafe char* MILSystemType
        {
            get { return milSystemType; }
        }

        internal static void CheckMatroxProcesses(IWCFValidationCallback cb)
        {
            //check if IntelliCam runs
            Process[] ica = Process.GetProcessesByName("intelcam");
            // The check only warns: each of the two named processes that is found adds a warning
            // through the callback, and validation goes on either way.
            if (ica.Length > 0)
                CGigEManager.ReportSafe(cb, WCFValidationMessageType.Warning, Localizer.GetString("GigE_Warning_IntellicamRunning"));
            Process[] gsa = Process.GetProcessesByName("GigeAssistant");
            if (gsa.Length > 0)
                CGigEManager.ReportSafe(cb, WCFValidationMessageType.Warning, Localizer.GetString("GigE_Warning_GigEAssistantRunning"));
        }
        #region MIL FUNCTIONS

        void MilThreadRun()
        {
            // The inner loop checks every 10 s, or sooner on a wakeup, until MtxGigeService
            // exists. After that MIL is allocated and the result published, and the thread blocks
            // on milThreadWakeup with no timeout. Any wakeup frees MIL and goes round again, which
            // retries allocation unless the state has become Unloading.
            while (milState != ManagerStatus.Unloading)
            {
                while (milState != ManagerStatus.Unloading)
                {
                    var mtxProcesses = Process.GetProcessesByName("MtxGigeService");
                    if (mtxProcesses.Length > 0)
                    {
                        //attach to exit event
                        try
                        {
                            // EnableRaisingEvents must be set for Exited to fire. Only the first
                            // process with that name is watched.
                            mtxProcesses[0].EnableRaisingEvents = true;
                            mtxProcesses[0].Exited += OnMtxGigeServiceExited;
                        }
                        catch (Exception e)
                        {
                            qualeliaLogger.DebugFormat("Could not attach process exit event handler to mtxGigeService: {0}", e.Message);
                        }
                        // The loop breaks even when attaching the handler failed, so allocation
                        // still goes ahead.
                        break;
                    }

                    // Only a Loading or Loaded state moves to Error, so the event fires once
                    // rather than on every 10 s retry.
                    if (milState == ManagerStatus.Loading || milState == ManagerStatus.Loaded)
                    {
                        //that means it is the first time mtxGigeService is missing
                        milState = ManagerStatus.Error;
                        GigEStatusChanged?.Invoke(this, new CGigEStatusEventArgs(milState, true, Localizer.GetString("GigE_Warning_MtxGigeNotFound")));
                    }

                    milThreadWakeup.WaitOne(10000);
                }

                if (milState == ManagerStatus.Unloading)
                    break;

                string errorMsg = "";
                // newStatus is always published in the event, but it does not overwrite an
                // Unloading request that arrived during allocation.
                ManagerStatus newStatus = AllocMILApplicationAndSystem(ref errorMsg) ? ManagerStatus.Loaded : ManagerStatus.Error;
                if (milState != ManagerStatus.Unloading)
                    milState = newStatus;
                GigEStatusChanged?.Invoke(this, new CGigEStatusEventArgs(newStatus, true, errorMsg));
                // Wakeups from LoadMILAsync, UnloadMIL, Dispose and OnMtxGigeServiceExited all
                // release this wait and lead to MIL being freed.
                milThreadWakeup.WaitOne();
                FreeMILApplicationAndSystem();
            }

            // Reached only once Unloading is seen. Setting the state and signalling
            // milUnloadComplete come before the event, so a waiting UnloadMIL is released first.
            milState = ManagerStatus.Unloaded;
            milUnloadComplete.Set();
            GigEStatusChanged?.Invoke(this, new CGigEStatusEventArgs(milState, false));

        }

        private void OnMtxGigeServiceExited(object sender, EventArgs e)
        {
            // This only logs and wakes the MIL thread. If MIL was loaded, the thread frees it,
            // then finds the service gone and moves to Error.
            qualeliaLogger.Log(Level.Warning, Localizer.GetString("GigE_Warning_MtxGigeNotFound"));
            milThreadWakeup.Set();
        }

        private unsafe bool AllocDigitizers(ref string errorMsg)
        {
            System.Text.StringBuilder info = new System.Text.StringBuilder("");
            // The digitizer count comes from MsysInquire with inquiry code 2004 and is capped at
            // 8, the slot array size.
            CamCount = (int)GlobalFunctions.MsysInquire(milSystem, 2004L, 0);
            qualeliaLogger.LogFormat(Level.Info, "Found {0} digitizers on the system.", CamCount);

            if (CamCount > 8)
                CamCount = 8;

            // Every slot gets a new grabber, even beyond CamCount, but only the first CamCount
            // slots have digitizer resources allocated.
            for (int i = 0; i < MILGrabbers.Length; ++i)
            {
                MILGrabbers[i] = new CMILGrabber();
            }

            int realCount = 0;

            for (int i = 0; i < CamCount; i++)
            {
                // A digitizer that fails is stopped and freed but its grabber stays in the slot,
                // and its error is appended to errorMsg. Example: 3 found and slot 1 fails, so
                // CamCount ends at 2 while slots 0 and 2 are allocated.
                if (!MILGrabbers[i].AllocDigitResources(milSystem, i))
                {
                    qualeliaLogger.LogFormat(Level.Warning, "Digitizer at index {0} could not be allocated, this digitizer is ignored", i);
                    info.AppendFormat("Digitizer index {0} error: {1}\r\n", i, MILGrabbers[i].ValidationError);
                    MILGrabbers[i].Stop();
                    MILGrabbers[i].FreeDigitResources(true);
                }
                else
                {
                    qualeliaLogger.LogFormat(Level.Info, "Digitizer at index {0} is successfully allocated", i);
                    ++realCount;
                }
            }
            CamCount = realCount;
            errorMsg = info.ToString();
            // Always returns true; failures show only in errorMsg and the log.
            return true;
        }

        private void FreeDigitizers()
        {
            // Each grabber is stopped and freed, then every slot is set to null, so per-slot calls
            // take their empty-slot branches until AllocDigitizers runs again.
            foreach (var grabber in MILGrabbers)
            {
                if (grabber != null)
                {
                    grabber.Stop();
                    grabber.FreeDigitResources(true);
                }
            }
            Array.Clear(MILGrabbers, 0, MILGrabbers.Length);
            CamCount = 0;
        }

        /// <summary>
        /// Counts digitizers that were allocated, not slot positions, so after a failure a used
        /// slot index can be CamCount or higher.
        /// </summary>
        internal int CamCount;
        internal CMILGrabber[] MILGrabbers; //enough for 8 cameras support

        #endregion

        #region FIELDS

        EventHandler milFatalErrorHandler;

        int milApplication;
        int milSystem;
        unsafe char* milSystemType;
        int milVersion;

        /// <summary>
        /// Shared by callers and the MIL thread: callers change it under milLock, while the thread
        /// writes it without the lock.
        /// </summary>
        ManagerStatus milState;
        Thread milThread;
        AutoResetEvent milThreadWakeup; //Signallen that Mil Thread can do something now (loading, unloading and unknown)
        AutoResetEvent milUnloadComplete; //Signals Unloading is complete
        object milLock; //used with Lock() in some cases where state needs to be saved for more complex operations
        #endregion
    }
}
