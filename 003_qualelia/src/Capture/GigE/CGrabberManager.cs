/*
 * Base for SDK-specific GigE managers. It runs a load/unload state machine over a job object, a
 * dictionary of grabber wrappers, a one-shot watchdog timer and a background discovery task.
 * LoadMILAsync moves Unloaded or Error to Loaded: it creates the job, arms the watchdog and starts
 * discovery under grabbersLock. UnloadMIL cancels discovery, stops the watchdog, and disposes
 * every wrapper and the job. Per-device methods find wrappers by DeviceNumber, not by dictionary
 * key. Three wait handles coordinate a synchronous unload that arrives while a load is still
 * running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using qualelia.Logging;
using qualelia.Utility;
using System.Runtime.CompilerServices;
using qualelia.CaptureCAM.Utility;

namespace qualelia.Capture.GigE
{
	/// <summary>
	/// Base manager object to interact with GigE cameras supported by a GigE SDK runtime.
	/// </summary>
	public abstract partial class CGrabberManager : BaseBindingObject, IGigEManager, IDisposable {
		public const string IsDiscoveringPropertyName = "IsDiscovering";
		public abstract int[] GigESDKVersion { get; }
		protected abstract string VersionString { get; }
		protected object grabbersLock;
		/// <summary>
		/// Exists only between a load and the next unload, and is null otherwise.
		/// </summary>
		protected Dictionary<ulong, CGrabberWrapper> grabbers;
		protected Dictionary<ulong, bool> dictGrabberValidating;
		/// <summary>
		/// Replaced each time a discovery starts; UnloadMIL cancels whichever one is current.
		/// </summary>
		protected CancellationTokenSource ctsDiscovery;
		/// <summary>
		/// 0: not discovering; 1: discovering
		/// </summary>
		protected int stateDiscovery;
		GigESDK type;
		abstract protected void Discover(object state);
		ManagerStatus status;

		ManualResetEvent unloadCompleted;
		ManualResetEvent continueUnloading;
		AutoResetEvent loadCompleted;

		Job mainJob;
		Timer watchdog;

		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CGrabberManager"/> class.
		/// </summary>
		public CGrabberManager(GigESDK type) {
			this.type = type;
			stateDiscovery = 0;
			this.grabbersLock = new object();
			status = ManagerStatus.Unloaded;

			// loadCompleted is auto-reset, so one Set releases a single waiter. unloadCompleted
			// starts signaled because no unload is running. continueUnloading starts clear and is
			// set while an unload is in progress.
			loadCompleted = new AutoResetEvent(false);
			unloadCompleted = new ManualResetEvent(true);
			continueUnloading = new ManualResetEvent(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			if (disposing)
				DoDispose();
		}

		/// <summary>
		/// Unloads first, because UnloadMIL waits on and sets the events that are disposed
		/// afterwards.
		/// </summary>
		private void DoDispose() {
			UnloadMIL(false);
			if (ctsDiscovery != null) { ctsDiscovery.Dispose(); ctsDiscovery = null; }

			if (loadCompleted != null) loadCompleted.Dispose();

			if (unloadCompleted != null) unloadCompleted.Dispose();

			if (continueUnloading != null) continueUnloading.Dispose();

			loadCompleted = null;
			unloadCompleted = null;
			continueUnloading = null;
		}
		#endregion Destructors

		public virtual ManagerStatus Status { get { return status; } }

		public virtual event EventHandler<CGigEStatusEventArgs> GigEStatusChanged = delegate { };
		public virtual event EventHandler GigEFatalError = delegate { };

		/// <summary>
		/// Counts Loading and Unloading as loaded too; only Unloaded and Error return false.
		/// </summary>
		public virtual bool IsMILLoaded() {
			return status != ManagerStatus.Unloaded && status != ManagerStatus.Error;
		}

		#region Load & Unload
		/// <summary>
		/// Tries to load the MIL runtime.
		/// This may take a long time. Use IsMILLoaded to see if the loading is complete.
		/// </summary>
		/// <returns>Returns a object describing the status of the load action. This object can be passed on to clients.</returns>
		public virtual MILLoadReply LoadMILAsync() {
			// Loaded and Loading report success without starting again, Unloading is refused, and
			// Unloaded or Error fall through to a fresh load.
			switch (status) {
				case ManagerStatus.Loaded:
				case ManagerStatus.Loading:
					return new MILLoadReply(true);
				case ManagerStatus.Unloading:
					return new MILLoadReply(false, string.Format(Localizer.GetString("Gige_Error_ManagerUnloading"), GetTypeString()));
			}

			loadCompleted.Reset();
			status = ManagerStatus.Loading;

			if (!string.IsNullOrWhiteSpace(VersionString))
				qualeliaLogger.LogFormat(Level.Info, "Loaded {0} v{1}", GetTypeString(), VersionString);

			Exception lastException = null;
			try {
				mainJob = new Job(); }
			catch(Exception e) {
				lastException = e;
				qualeliaLogger.DebugFormat("Error creating job object: {0}", lastException.Message);
			}
			
			// On job failure, status becomes Error and loadCompleted is set, so a synchronous
			// UnloadMIL waiting on the load wakes up.
			if (mainJob == null) {
				status = ManagerStatus.Error;
				loadCompleted.Set();
				return new MILLoadReply(false, string.Format(Localizer.GetString("Gige_Error_ManagerInitFailed"), GetTypeString()));
			}

			// The timer fires once after ten seconds and OnWatchdogTimerTick rearms it at its end,
			// so ticks never overlap.
			watchdog = new Timer(OnWatchdogTimerTick);
			TimeSpan startNeverAgain = TimeSpan.FromMilliseconds(-1);
			TimeSpan firstStart = TimeSpan.FromSeconds(10);
			watchdog.Change(firstStart, startNeverAgain);

			using(CLock dummyLock = new CLock(grabbersLock)) {
				grabbers = new Dictionary<ulong, CGrabberWrapper>();
                dictGrabberValidating = new Dictionary<ulong, bool>();
				status = ManagerStatus.Loaded;

				// Discover only starts a task and returns, so this runs under grabbersLock without
				// blocking on discovery; status is already Loaded here, which Discover requires.
				Discover();

				loadCompleted.Set();
				GigEStatusChanged(this, new CGigEStatusEventArgs(status, true));
				return new MILLoadReply(true);
			}

		}

		/// <summary>
		/// Unloads the MIL runtime.
		/// </summary>
		public virtual MILLoadReply UnloadMIL(bool bAsync) {
			if (this.status != ManagerStatus.Unloaded) {
				if (bAsync && status == ManagerStatus.Unloading)
					return new MILLoadReply(true);

				// An asynchronous call is refused while loading. A synchronous one blocks until
				// the load signals loadCompleted or another unload sets continueUnloading.
				if (status == ManagerStatus.Loading) {
					if (bAsync)
						return new MILLoadReply(false, string.Format(Localizer.GetString("Gige_Error_ManagerLoading"), GetTypeString()));
					else {
						WaitHandle[] wh = new WaitHandle[2];
						wh[0] = loadCompleted;
						wh[1] = continueUnloading;
						WaitHandle.WaitAny(wh);
					}
				}
				// A synchronous call that finds an unload in progress waits for it to finish
				// instead of repeating it.
				if (status == ManagerStatus.Unloading) {
					unloadCompleted.WaitOne();
					return new MILLoadReply(true);
				}

				unloadCompleted.Reset();
				status = ManagerStatus.Unloading;
				// Setting continueUnloading releases other synchronous unloaders still waiting on
				// a load; they then see Unloading and wait on unloadCompleted.
				continueUnloading.Set();

				if (ctsDiscovery != null)
					ctsDiscovery.Cancel();

				// The timer is disposed and nulled before the wrappers go away, so a tick already
				// running does not rearm it.
				if (watchdog != null) {
					watchdog.Dispose();
					watchdog = null;
				}

				using (CLock dummyLock = new CLock(grabbersLock)) {
					if (grabbers != null) {
						foreach (IDisposable obj in grabbers.Values) {
							if (obj != null)
								obj.Dispose();
						}
						grabbers.Clear();
						grabbers = null;
					}

					if (mainJob != null) {
						mainJob.Dispose();
						mainJob = null;
					}
					status = ManagerStatus.Unloaded;
					GigEStatusChanged(this, new CGigEStatusEventArgs(ManagerStatus.Unloaded, false));
					// unloadCompleted is set only after status is Unloaded and the event is
					// raised, and continueUnloading is cleared for the next cycle.
					unloadCompleted.Set();
					continueUnloading.Reset();
					return new MILLoadReply(true);
				}
			}
			else
				return new MILLoadReply(true);
		}
		#endregion Load & Unload

		public virtual bool StartAcquisition(int id) {
			string sError = null;
			if (this.status != ManagerStatus.Loaded) {
				qualeliaLogger.LogFormat(Level.Info, "Trying to start acquisition while {0} is not loaded", GetTypeString());
				return false;
			}
			using (CLock dummyLock = new CLock(grabbersLock)) {
				if (grabbers == null)
					return false;
				sError = "";
				bool success = false;
				// Only the first wrapper with a matching DeviceNumber is started. With no match
				// the result is false and sError stays empty, so nothing is logged.
				foreach (var obj in grabbers.Values) {
					if (obj.DeviceNumber == id) {
						success = obj.Start(ref sError);
						break;
					}
				}
				if (!string.IsNullOrWhiteSpace(sError))
					qualeliaLogger.Log(Level.Exception, sError);
				return success;
			}
		}

		public virtual bool StopAcquisition(int id) {
			if (this.status != ManagerStatus.Loaded) {
				qualeliaLogger.LogFormat(Level.Info, "Trying to stop acquisition while {0} is not loaded", GetTypeString());
				return false;
			}
			using (CLock dummyLock = new CLock(grabbersLock)) {
				if (grabbers == null)
					return false;
				// Returns true even when no wrapper has this device number.
				foreach (var obj in grabbers.Values) {
					if (obj.DeviceNumber == id) {
						obj.Stop();
						return true;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// grabbers is checked again inside the lock, since an unload between the first check and
		/// the loop can null it.
		/// </summary>
		public virtual GigEStats GetGigEStats(int deviceNr) {
			if (grabbers == null)
				return null;
			else {
				using (CLock dummyLock = new CLock(grabbersLock)) {
					if (grabbers == null)
						return null;
					foreach (var obj in grabbers.Values) {
						if (obj.DeviceNumber == deviceNr)
							return obj.GetGigEStats();
					}
				}
				return null;
			}
		}

		public virtual void ResetGigEStats(int deviceNr) {
			if (grabbers != null) {
				using (CLock dummyLock = new CLock(grabbersLock)) {
					if (grabbers == null)
						return;
					foreach (var obj in grabbers.Values) {
						if (obj.DeviceNumber == deviceNr) {
							obj.ResetGigEStats();
							return;
						}
					}
				}
			}
		}

		public virtual List<GigECamera> GetGigECams() {
			if (grabbers == null)
				return null;
			GigECamera device;
			CGrabberWrapper wrapper;
			using (CLock dummyLock = new CLock(grabbersLock)) {
				if (grabbers == null)
					return null;
				List<GigECamera> retval = new List<GigECamera>();
				foreach (var cvbWrapper in grabbers.Values) {
					wrapper = cvbWrapper;
					// Wrappers with HasError are left out of the list.
					if (!wrapper.HasError) {
						device = new GigECamera(wrapper.DeviceNumber, wrapper.GetGigEStats());
						retval.Add(device);
					}
				}
				return retval;
			}
		}

		public virtual List<Tuple<int, GigEStats>> GetAllGigECameras() {
			List<Tuple<int, GigEStats>> lstStats = null;
			try {
				lstStats = new List<Tuple<int, GigEStats>>();
				// Returns null, not an empty list, when there are no grabbers. Any list returned
				// holds one entry per copied wrapper, and any exception is logged and becomes
				// null.
				if (grabbers != null && grabbers.Count > 0) {
					using (CLock dummyLock = new CLock(grabbersLock)) {
						CGrabberWrapper[] arr = new CGrabberWrapper[grabbers.Count];
						grabbers.Values.CopyTo(arr, 0);
						// The wrappers are copied under the lock and the lock is released before
						// GetGigEStats, so slow per-camera calls do not hold grabbersLock.
						dummyLock.Unlock();
						foreach (CGrabberWrapper wrapper in arr) {
							lstStats.Add(new Tuple<int, GigEStats>(wrapper.DeviceNumber, wrapper.GetGigEStats()));
						}
						return lstStats;
					}
				}
				else
					return null;
			}
			catch (Exception e) {
				qualeliaLogger.LogFormat(Level.Exception, "Error occurred while collecting all GigE cameras: {0}", e.Message);
				return null;
			}
		}

		public virtual bool IsDiscovering { get { return stateDiscovery == 1; } }

		public virtual void Discover() {
			// CompareExchange moves stateDiscovery from 0 to 1 atomically. A call while a
			// discovery is running, or while the manager is not Loaded, returns without starting
			// another.
			if (status != ManagerStatus.Loaded || Interlocked.CompareExchange(ref stateDiscovery, 1, 0) != 0)
				return;

			RaisePropertyChanged(IsDiscoveringPropertyName);
			ctsDiscovery = new CancellationTokenSource();
			CancellationToken token = ctsDiscovery.Token;
			// With an Action<object>, this resolves to the StartNew overload taking a state
			// object. The token is therefore handed to the abstract Discover(object) as its state
			// argument rather than registered with the task.
			Task.Factory.StartNew(new Action<object>(Discover), token);
		}

		/// <summary>
		/// Runs on a timer thread; when the manager is not Loaded it returns at once and does not
		/// rearm.
		/// </summary>
		void OnWatchdogTimerTick(object state) {
			if (status != ManagerStatus.Loaded)
				return;

			Dictionary<ulong, CGrabberWrapper> wrappers;
			using (CLock dummyLock = new CLock(grabbersLock)) {
				wrappers = this.grabbers;
				if (wrappers == null)
					return;

				foreach (var wrapper in wrappers.Values) {
					// A running wrapper that fails Ping is logged as hung and killed; wrappers
					// that are not running are not pinged.
					if (wrapper.IsRunning && !wrapper.Ping()) {
						qualeliaLogger.LogFormat(Level.Exception, Localizer.GetString("WatchdogAlertHang"), GetTypeString(), wrapper.MACAddress);
						wrapper.Kill();
					}
				}
				dummyLock.Unlock();

				// Rearmed only while watchdog is non-null, which UnloadMIL clears, so unloading
				// ends the cycle.
				if (watchdog != null) {
					TimeSpan startNeverAgain = TimeSpan.FromMilliseconds(-1);
					TimeSpan pollInterval = TimeSpan.FromSeconds(10);
					watchdog.Change(pollInterval, startNeverAgain);
				}
			}
		}
	} // end class
} // end namespace
