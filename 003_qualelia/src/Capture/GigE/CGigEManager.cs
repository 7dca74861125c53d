/*
 * Acts as a single-instance WCF service that puts three vendor-specific GigE managers behind one
 * IGigEManager front. LoadMILAsync picks the preferred SDK, makes the matching vendor manager
 * active and subscribes to its status, fatal-error and property-change events. Most other members
 * copy the active manager into a local and forward the call, logging and returning a neutral value
 * when none is active. Events from the active manager are re-raised to this object's subscribers
 * asynchronously. Validation errors go both to the WCF client's callback and the log, with repeats
 * of the same message throttled by a shared counter.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.Capture;
using qualelia.Capture.Encoders;

namespace qualelia.Capture.GigE
{
	[ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public partial class CGigEManager : BaseBindingObject, IGigEWCFControlService2, IGigEWCFDiagService, IGigEManager, IDisposable
	{
		//the singleton
		private static object singletonLock = new object();
		/// <summary>
		/// Created lazily by Instance and released by ClearManager, both under singletonLock.
		/// </summary>
		private static CGigEManager singleton = null;

		//clear the manager
		public static void ClearManager()
		{
			// After this, the next Instance access builds a new manager with no active SDK and no
			// subscribers.
			lock (singletonLock)
			{
				if (singleton != null)
				{
					singleton.Dispose();
					singleton = null;
				}
			}
		}

        //the singleton
        public static CGigEManager Instance
        {
            get
            {
                lock (singletonLock)
                {
                    if (singleton == null)
                        singleton = new CGigEManager();
                    return singleton;
                }
            }
        }

		public static string IsDiscoveringPropertyName = "IsDiscovering";

		private EventHandler<CGigEStatusEventArgs> statusChangedHandler = null;
		private EventHandler fatalErrorHandler = null;
		/// <summary>
		/// Consulted only before MIL is chosen; with no subscriber the rights check is skipped.
		/// </summary>
		private Func<bool> fHasAdminRights = null;

        //private constructor
        private CGigEManager()
        {
            // All three vendor managers are built up front, but none is active until LoadMILAsync
            // switches to one.
            bIsMILDisabled = false;

			mode = GigESDK.Undetermined;
			loadLock = new object();
			cvbManager = new CCVBManager();
			milManager = new CMILManager();
			ebusManager = new CeBUSManager();


			validationAttempts = 0;
			lastValidatedException = null;
        }

		private bool bIsMILDisabled;
		private GigESDK mode;
		private IGigEManager activeManager;

		private CMILManager milManager;
		private CCVBManager cvbManager;
		private CeBUSManager ebusManager;


		private object loadLock;
		private bool bDisposed = false;

		private int portNr;

		int intelSDKVersion;
		int nvVersion;
		/// <summary>
		/// Goes through Instance, so reading or writing it creates the singleton if none exists.
		/// </summary>
		internal static int ValidationAttempts
		{
			get
			{
				return Instance.validationAttempts;
			}
			set
			{
				Instance.validationAttempts = value;
			}

		}
		private int validationAttempts;
		private string lastValidatedException;

		internal static void ResetValidationAttempts()
		{
			Instance.lastValidatedException = null;
			Instance.validationAttempts = 0;
		}

		internal static bool LogValidationAttempt(string message, IWCFValidationCallback callback)
		{
			return LogValidationAttempt(message, callback, true);
		}

		/// <summary>
		/// The count resets to zero whenever the message differs from the previous one, and a
		/// report is made when the count is a multiple of 100. Validate increments first, so for
		/// one repeated error: call 1 resets to 0 and reports the plain message, calls 2 to 100 are
		/// silent, and call 101 reports with " (Attempts: 100)". With bLog false the result is the
		/// same but nothing is reported.
		/// </summary>
		internal static bool LogValidationAttempt(string message, IWCFValidationCallback callback, bool bLog)
		{
			bool bFirstAttempt = false;
			if (!message.Equals(Instance.lastValidatedException))
				Instance.validationAttempts = 0;

			if ((Instance.validationAttempts % 100) == 0)
			{
				bFirstAttempt = true;
				if (bLog)
				{
					CGigEManager mgr = Instance;
					if (CGigEManager.ValidationAttempts == 0)
						ReportSafe(callback, WCFValidationMessageType.Error, message);
					else
						ReportSafe(callback, WCFValidationMessageType.Error, message + String.Format(" (Attempts: {0})", Instance.validationAttempts));
				}
			}
			Instance.lastValidatedException = message;
				
			return bFirstAttempt;
		}

		/// <summary>
		/// A throwing callback, such as a closed client channel, is swallowed so the message is
		/// still logged. Any level other than Info, Warning or Error goes only to the callback.
		/// </summary>
		internal static void ReportSafe(IWCFValidationCallback callback, WCFValidationMessageType level, String message)
		{
			if (callback != null)
			{
				try
				{
					callback.Report(level, message);
				}
				catch (Exception)
				{ }
			}
			switch (level)
			{
				case WCFValidationMessageType.Info:
					qualeliaLogger.Log(Level.Info, message);
					break;
				case WCFValidationMessageType.Warning:
					qualeliaLogger.Log(Level.Warning, message);
					break;
				case WCFValidationMessageType.Error:
					qualeliaLogger.Log(Level.Exception, message);
					break;
				default:
					break;
			}

		}

		public GigESDK Mode
		{
			get { return mode; }
		}

		/// <summary>
		/// Reports Unloaded when no vendor manager is active.
		/// </summary>
		public virtual ManagerStatus Status
        {
            get { return activeManager != null ? activeManager.Status : ManagerStatus.Unloaded; }
        }

		public virtual int[] GigESDKVersion
		{
			get
			{
				if (activeManager == null)
					return new int[0];
				else
					return activeManager.GigESDKVersion;
			}
		}

		public int IntelSDKVersion
		{
			get { return intelSDKVersion; }
		}

		public int NvidiaVersion
		{
			get { return nvVersion; }
		}


		public virtual event EventHandler<CGigEStatusEventArgs> GigEStatusChanged
		{
			add
			{
				statusChangedHandler += value;
			}
			remove
			{
				statusChangedHandler -= value;
			}
		}

		public virtual event EventHandler GigEFatalError
		{
			add
			{
				fatalErrorHandler += value;
			}
			remove
			{
				fatalErrorHandler -= value;
			}
		}

		public event Func<bool> HasAdminRights
		{
			add
			{
				fHasAdminRights += value;
			}
			remove
			{
				fHasAdminRights -= value;
			}
		}

		public int PortNr
		{
			get
			{
				return portNr;
			}
			set
			{
				portNr = value;
			}
		}

		/// <summary>
		/// Counts every call, then rejects a config asking for an SDK other than the current mode,
		/// or any call while no manager is active. The callback channel comes from
		/// OperationContext.Current, so these paths need a WCF operation in progress.
		/// </summary>
		public virtual GigEValidationReply Validate(qualelia.CaptureCAM.CGigECamSourceConfig gigEConfig, Int32 commId)
		{
			ValidationAttempts = ValidationAttempts+1;
			if (gigEConfig.ActiveGigESDK != mode)
			{
					IWCFValidationCallback callback = OperationContext.Current.GetCallbackChannel<IWCFValidationCallback>();
                    LogValidationAttempt(Localizer.GetString("GigE_Error_OtherSDK"), callback);
					return new GigEValidationReply() { Status = GigEValidationStatus.Error };
			}

			// Copied to a local so a concurrent SwitchActiveManager cannot null it between the
			// check and the call; the forwarding members below do the same.
			IGigEManager mgr = activeManager;
			if (mgr == null)
            {
                IWCFValidationCallback callback = OperationContext.Current.GetCallbackChannel<IWCFValidationCallback>();
                LogValidationAttempt(Localizer.GetString("GigE_Error_NoSDK"), callback);
                return new GigEValidationReply() { Status = GigEValidationStatus.Error };
            }

			return mgr.Validate(gigEConfig, commId);
		}

        public virtual bool StartAcquisition(int id)
        {
			IGigEManager mgr = activeManager;
			if (mgr == null)
			{
				qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_NoSDK"));
				return false;
			}
			else
				return mgr.StartAcquisition(id);
        }

        public virtual bool StopAcquisition(int id)
        {
			IGigEManager mgr = activeManager;
			if (mgr == null)
			{
				qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_NoSDK"));
				return false;
			}
			else
				return mgr.StopAcquisition(id);            
        }

        public virtual bool IsMILLoaded()
        {
            IGigEManager mgr = activeManager;
            if (mgr == null)
                return false;
            else
                return mgr.IsMILLoaded();
        }

        /// <summary>
        /// Serialized by loadLock. It records the Intel and NVIDIA encoder versions, using 0 when a
        /// query throws, then takes the SDK from PreferredMode(). It returns the chosen vendor
        /// manager's own load reply.
        /// </summary>
        public virtual MILLoadReply LoadMILAsync()
        {
			if (bDisposed)
				return new MILLoadReply(false, Localizer.GetString("GigE_Error_Disposed"));

            lock (loadLock)
            {
				try
				{
					intelSDKVersion = CEncoderManager.Instance.GetIntelSDKVersion();
				}
				catch (Exception)
				{
					intelSDKVersion = 0;
				}

				int intelVersion = intelSDKVersion;
				{
					// Major is bits 16 to 23 and minor bits 0 to 7, so 0x00010023 logs as v1.35.
					int major_ver = (intelVersion >> 16) & 0xFF;
					int minor_ver = intelVersion & 0xFF;
					qualeliaLogger.LogFormat(Level.Info, "Loaded Intel SDK library {0}", String.Format("v{0}.{1}", major_ver, minor_ver));
				}


				try
				{
					nvVersion = CEncoderManager.Instance.GetNvVersion();
				}
				catch (Exception)
				{
					nvVersion = 0;
				}

				int driverVer = nvVersion;
				{
					// Major is everything above the low 4 bits and minor is the low 4 bits, so 193
					// (0xC1) logs as v12.1.
					int major_ver = (driverVer >> 4) & 0xFFFFFFF;
					int minor_ver = driverVer & 0xF;
					qualeliaLogger.LogFormat(Level.Info, "Loaded NVIDIA Codec {0}", String.Format("v{0}.{1}", major_ver, minor_ver));
				}


				GigESDK preferred = PreferredMode();
				// Changing SDK is refused while the active manager reports anything but Unloaded;
				// re-selecting the current mode always passes.
				if (preferred != mode)
				{
					IGigEManager mgr = activeManager;
					if (mgr != null)
					{
						if (mgr.Status != ManagerStatus.Unloaded)
							return new MILLoadReply(false, Localizer.GetString("GigE_Error_OtherSDK"));
					}
				}
				// With the mode unchanged, SwitchActiveManager detaches and re-attaches the same
				// manager, so its handlers are not subscribed twice.
				mode = preferred;
				switch (mode)
				{
					case GigESDK.iStudio:
						SwitchActiveManager(ebusManager);
						break;
					case GigESDK.MegaCamCare:
						SwitchActiveManager(cvbManager);
						break;
					case GigESDK.MIL:
						// MIL is refused, and the active manager cleared, after DisableMILMode or
						// when a HasAdminRights handler returns false. With several handlers, the
						// multicast Func yields the last one's result.
						if (bIsMILDisabled || (fHasAdminRights != null && !fHasAdminRights()))
                        {
							SwitchActiveManager(null);
                            return new MILLoadReply(false, Localizer.GetString("GigE_Error_MIL_UAC"));
                        }
						SwitchActiveManager(milManager);
						break;
					default:
						SwitchActiveManager(null);
						return new MILLoadReply(false, Localizer.GetString("GigE_Error_NoSDK"));
				}
				return activeManager.LoadMILAsync();
			}
        }

		/// <summary>
		/// With nothing active there is nothing to unload, so success is reported.
		/// </summary>
		public virtual MILLoadReply UnloadMIL(bool bAsync)
		{
			IGigEManager mgr = activeManager;
			if (mgr == null)
				return new MILLoadReply(true);
			else
				return mgr.UnloadMIL(bAsync);
		}

		public virtual int GetDiagnosticsPort()
		{
			return PortNr;
		}

		/// <summary>
		/// Served only in MIL mode, straight from the MIL manager; otherwise the reason is logged
		/// at debug level and null is returned.
		/// </summary>
		public virtual FlirAx5MeasurementData GetFlirAx5MeasurementData(int digitizerId)
		{
			if (mode == GigESDK.MIL && activeManager != null)
				return milManager.GetFlirAx5MeasurementData(digitizerId);
			else if (activeManager == null)
				qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_NoSDK"));
			else
				qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_OtherSDK"));

			return null;
		}

		/// <summary>
		/// Does nothing; a completed call only shows that the service answers.
		/// </summary>
		public virtual void Ping()
		{
		}

        public virtual GigEStats GetGigEStats(int deviceNr)
        {
			IGigEManager mgr = activeManager;
			if (mgr == null)
			{
				qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_NoSDK"));
				return null;
			}
			else
				return mgr.GetGigEStats(deviceNr);
        }

        public virtual void ResetGigEStats(int deviceNr)
        {
            IGigEManager mgr = activeManager;
            if (mgr == null)
                qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_NoSDK"));
            else
                mgr.ResetGigEStats(deviceNr);
        }

		/// <summary>
		/// Unlike GetAllGigECameras, returns null when no SDK is active. With one active it runs
		/// Discover before returning the list.
		/// </summary>
		public virtual List<GigECamera> GetGigECams()
        {
			IGigEManager mgr = activeManager;
			if (mgr == null)
			{
				qualeliaLogger.DebugFormat(Localizer.GetString("GigE_Error_NoSDK"));
				return null;
			}
			Discover();
			return mgr.GetGigECams();
        }

        /// <summary>
        /// Returns an empty list rather than null when no SDK is active.
        /// </summary>
        public virtual List<Tuple<Int32, GigEStats>> GetAllGigECameras()
        {
            IGigEManager mgr = activeManager;
            if (mgr != null)
                return mgr.GetAllGigECameras();
            else
                return new List<Tuple<Int32, GigEStats>>();
        }

		public virtual bool IsDiscovering
		{
			get
            {
				IGigEManager mgr = activeManager;
				return mgr != null && mgr.IsDiscovering;
            }
		}

        public virtual void Discover()
        {
            IGigEManager mgr = activeManager;
            if (mgr != null) 
                mgr.Discover();
        }

        internal CMILManager MILManager
        {
            get { return milManager; }
        }

        /// <summary>
        /// Only sets the flag that LoadMILAsync reads; a MIL manager that is already active stays
        /// active.
        /// </summary>
        public void DisableMILMode()
        {
            bIsMILDisabled = true;
        }

		/// <summary>
		/// Detaches this object's handlers from the current vendor manager before attaching them to
		/// the new one, so events from a previous SDK stop arriving. PropertyChanged is forwarded
		/// only for managers deriving from BaseBindingObject, and null leaves no manager active.
		/// </summary>
		private void SwitchActiveManager(IGigEManager newManager)
		{
			if (activeManager != null)
			{
				activeManager.GigEStatusChanged -= HandleStatusChange;
				activeManager.GigEFatalError -= HandleFatalError;
				BaseBindingObject bbo = activeManager as BaseBindingObject;
				if (bbo != null)
					bbo.PropertyChanged -= OnPropertyChanged;
				activeManager = null;
			}
			if (newManager != null)
			{
				activeManager = newManager;
				activeManager.GigEStatusChanged += HandleStatusChange;
				activeManager.GigEFatalError += HandleFatalError;
				BaseBindingObject bbo = activeManager as BaseBindingObject;
				if (bbo != null)
					bbo.PropertyChanged += OnPropertyChanged;
			}
		}

		private void HandleStatusChange(object sender, CGigEStatusEventArgs args)
		{
			// Subscribers are called asynchronously through BeginInvoke so that the vendor
			// manager's thread is not blocked. BeginInvoke needs a single target, so each
			// subscriber is invoked on its own.
			EventHandler<CGigEStatusEventArgs> h = statusChangedHandler;
			if (h != null)
				foreach (EventHandler<CGigEStatusEventArgs> d in h.GetInvocationList())
					d.BeginInvoke(sender, args, null, null);
		}

		/// <summary>
		/// Same per-subscriber BeginInvoke dispatch as HandleStatusChange. EndInvoke is never
		/// called, so exceptions thrown by subscribers are not observed here.
		/// </summary>
		private void HandleFatalError(object sender, EventArgs args)
		{
			EventHandler h = fatalErrorHandler;
			if (h != null)
				foreach (EventHandler d in h.GetInvocationList())
					d.BeginInvoke(sender, args, null, null);
		}

		/// <summary>
		/// Either discovery property name from the active manager is re-raised under this object's
		/// IsDiscovering name, so bindings need to watch only this object.
		/// </summary>
		private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == CGigEManager.IsDiscoveringPropertyName || e.PropertyName == CGrabberManager.IsDiscoveringPropertyName)
				RaisePropertyChanged(IsDiscoveringPropertyName);
		}

		/// <summary>
		/// bDisposed makes a repeat call a no-op and makes LoadMILAsync refuse to load afterwards.
		/// The SDK is unloaded synchronously before the vendor managers are detached and disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!bDisposed)
				{
					bDisposed = true;

					UnloadMIL(false);
					mode = GigESDK.Undetermined;
					SwitchActiveManager(null);
					
					if (cvbManager != null) cvbManager.Dispose();
					cvbManager = null;
					if (milManager != null) milManager.Dispose();
					milManager = null;
					if (ebusManager != null) ebusManager.Dispose();
					ebusManager = null;
				}
			}
		}

		/// <summary>
		/// Sealed override of the base Dispose so every disposal runs through Dispose(true).
		/// </summary>
		public sealed override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


    }
}
