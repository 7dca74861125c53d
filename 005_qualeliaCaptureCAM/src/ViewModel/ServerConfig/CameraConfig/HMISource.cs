/*
 * Configures a screen-capture camera source whose cameras are found on network hosts, either by a
 * multicast discovery (StartDiscovery) or by querying one host and port directly
 * (DiscoverCamerasOnHost). Each found host is asked for a DesktopInfo on a task-pool thread, and
 * its cameras are added as CameraDesktopInfoPair rows to DesktopInfoes, while per-address lookup
 * lists of camera names and ports feed the HostAddress, PortNr and CameraName fields. Those three
 * fields and SelectedCamera keep each other in step, with bSuppressSelectedCameraEvents stopping
 * them from calling each other in a loop. The integer flag iDeviceDiscoveryRunning lets one
 * discovery run at a time, and list edits are marshaled to the attached control's thread and made
 * under visualLock. LoadSettings fills the fields from the stored HMICameraConfig and
 * UpdateSettings writes them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.HMI;
using qualelia.CaptureCAM.HMI;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.Logging;
using qualelia.CaptureCAM.Properties;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
	[Obfuscation]
	public class HMISource : BaseCameraSource, IServiceDiscovered, IDisposable
	{
		#region Properties

		public const string IsDicoveringPropName = "IsDicovering";

		/// <summary>
		/// Milliseconds given to the multicast locator both in its constructor and as the
		/// LocateServiceAsync wait.
		/// </summary>
		private const int DiscoveryTimeOut = 5000;
		/// <summary>
		/// 0 when idle, 1 while a discovery or Init's settings load runs; it is only changed
		/// through Interlocked, so a CompareExchange from 0 to 1 admits a single caller, and every
		/// path that wins it must write 0 back or IsDicovering stays true and Dispose keeps
		/// waiting.
		/// </summary>
		private int iDeviceDiscoveryRunning;
		/// <summary>
		/// Created for each multicast discovery, then disposed and set to null in
		/// HMIDiscoveryFinished; StopDiscovery cancels it.
		/// </summary>
		private CancellationTokenSource ctsDiscovery;
		/// <summary>
		/// Copied in Init; AttachControl uses it to choose a network-wide discovery for a new
		/// source or a direct host query for an existing one.
		/// </summary>
		private bool bIsNew;
		private bool bDisposing; // set true when panel close is requested
		/// <summary>
		/// Null while no control is attached; when set, property and list changes coming from
		/// worker threads are routed through its SafeInvoke.
		/// </summary>
		private HMICameraControl control;

		/// <summary>
		/// When set, selectedCameraChange should not raise actions
		/// </summary>
		private bool bSuppressSelectedCameraEvents;
		/// <summary>
		/// Discovery locator for HMI Discovery
		/// </summary>
		private ServiceLocator udpHmiLocator;

		/// <summary>
		/// Object used for locking visual properties such as DesktopInfoes. Anyone reading or writing to the following
		/// properties should lock this object before doing so:
		/// DesktopInfoes
		/// SelectedCamera
		/// CamerasOnHost
		/// </summary>
		private object visualLock = new object();

		//we can add from the ServiceDiscovered callback, but we have to synchronize any edits with visual lock
		//<address, names of cameras>
		private Dictionary<string, List<string>> camNamesOnHostDictionary = new Dictionary<string, List<string>>();

		//<address, list of ports of cameras belonging to that address>
		private Dictionary<string, List<int>> portsInHostDictionary = new Dictionary<string, List<int>>();

		/// <summary>
		/// Grid rows, one per camera of each discovered desktop; they are filled by AddToList and
		/// guarded by visualLock.
		/// </summary>
		public BindingList<CameraDesktopInfoPair> DesktopInfoes
		{
			get;
			set;
		}

		/// <summary>
		/// List of discovered host addresses. Useful for navigation in UI
		/// </summary>
		public BindingList<string> DiscoveredHostAddresses
		{
			get;
			private set;
		}

		/// <summary>
		/// List of the names of the cameras on the current host.
		/// </summary>
		public BindingList<string> CamerasOnHost
		{
			get;
			private set;
		}

		/// <summary>
		/// List of the ports of the hmi-application on the current host. Normally will contain just one port.
		/// </summary>
		public BindingList<int> PortsOnHost
		{
			get;
			private set;
		}

		/// <summary>
		/// Whether a new discovery can be started. 
		/// </summary>
		public bool CanDiscover
		{
			get { return !ReadOnly && !IsDicovering; }
		}
			
		/// <summary>
		/// When true, a discovery is progress
		/// </summary>
		[TypeConverter(typeof(BoolInverter))]
		public bool IsDicovering
		{
			get { return iDeviceDiscoveryRunning == 1; }
		}

		/// <summary>
		/// Called with false when a discovery starts, which empties DesktopInfoes and CamerasOnHost
		/// and clears SelectedCamera, and with true when it ends, which only refreshes the bound
		/// flags so the selection restored by SelectCurrentCamera survives.
		/// </summary>
		private void RaiseIsDicoveringChanged(bool preserveSelectedCamera)
		{
			//if you're not on the UI-thread: marshal your request to the UI Thread.
			if (control != null)
			{
				bool bInvokeRequired;
				// When a control is attached, this same method and argument go to SafeInvoke; if
				// it reports that an invoke was required, this pass returns and the work is left
				// to that call.
				control.SafeInvoke(new Action<bool>(RaiseIsDicoveringChanged), out bInvokeRequired, preserveSelectedCamera);
				if (bInvokeRequired)
					return;
			}

			RaisePropertyChanged(IsDicoveringPropName);
			RaisePropertyChanged(CanSearchHmiOnServerPropName);
			//We are done marshaling to the UI thread.
			if (preserveSelectedCamera == false)
			{
				using (Locker locker = Locker.AcquireLock(visualLock))
				{
					// If visualLock cannot be obtained, the lists stay as they are and
					// SelectedCamera is not cleared either.
					if (locker.LockAcquired == false)
						return;
					if (DesktopInfoes != null)
						DesktopInfoes.Clear();
					CamerasOnHost.Clear();
				}
				// Set outside the lock; a null value makes the setter put the camera-not-found
				// text into ErrorMsg.
				SelectedCamera = null;
			}
		}

		private string _hostAddress;
		public const string HostAddressPropName = "HostAddress";
		/// <summary>
		/// The current host address, which means: either entered by the user or the address of the selected Camera
		/// </summary>
		public string HostAddress
		{
			get { return _hostAddress; }
			set
			{
				// An equal value raises nothing, so assigning the same address again neither
				// triggers a lookup nor refreshes the pick lists.
				if (_hostAddress != value)
				{
					_hostAddress = value;

					// While SelectedCamera's setter is writing its own values in, the reverse
					// lookup is skipped so the two setters do not call each other.
					if (!bSuppressSelectedCameraEvents)
						HmiDeviceKeyChanged();
					RaisePropertyChanged(HostAddressPropName);
					RaisePropertyChanged(CanSearchHmiOnServerPropName);

					// Runs after the notifications, so a host change also refills the camera and
					// port pick lists for that address.
					UpdateLookupLists();
				}
			}
		}

		/// <summary>
		/// Refills CamerasOnHost and PortsOnHost from the dictionaries for the current address; an
		/// address with no entry leaves the lists untouched. A single known camera is picked
		/// automatically: cameras "A" gives CameraName "A", while "A" and "B" give an empty name.
		/// Ports work the same way, with 0 when there are several.
		/// </summary>
		private void UpdateLookupLists()
		{
			List<string> camNames;
			if (camNamesOnHostDictionary.TryGetValue(_hostAddress, out camNames))
			{
				CamerasOnHost.Clear();
				camNames.ForEach(cam => CamerasOnHost.Add(cam));
				if (CamerasOnHost.Count == 1)
					CameraName = CamerasOnHost[0];
				else
					CameraName = String.Empty;
			}

			List<int> portNrs;
			if (portsInHostDictionary.TryGetValue(_hostAddress, out portNrs))
			{
				PortsOnHost.Clear();
				portNrs.ForEach(portnr => PortsOnHost.Add(portnr));
				if (PortsOnHost.Count == 1)
					PortNr = PortsOnHost[0];
				else
					PortNr = 0;
			}
		}

		private int _portNr;
		public const string PortNrPropName = "PortNr";
		/// <summary>
		/// The given portnumber
		/// </summary>
		public int PortNr
		{
			get { return _portNr; }
			set
			{
				if (_portNr != value)
				{
					_portNr = value;
					RaisePropertyChanged(PortNrPropName);
					RaisePropertyChanged(CanSearchHmiOnServerPropName);

					if (!bSuppressSelectedCameraEvents)
						HmiDeviceKeyChanged();
				}
			}
		}

		private string _cameraName;
		public const string CameraNamePropName = "CameraName";
		/// <summary>
		/// The given camera name
		/// </summary>
		public string CameraName
		{
			get { return _cameraName; }
			set
			{
				if (_cameraName != value)
				{
					_cameraName = value;
					RaisePropertyChanged(CameraNamePropName);

					if (!bSuppressSelectedCameraEvents)
						HmiDeviceKeyChanged();
				}
			}
		}
			

		public const string CanSearchHmiOnServerPropName = "CanSearchHmiOnServer";
		/// <summary>
		/// Whether a new discovery can be started on a specific server.
		/// </summary>
		public bool CanSearchHmiOnServer
		{
			get
			{
				// Example: not read-only, HostAddress filled, PortNr 0 gives false until a port is
				// chosen; a running discovery also gives false.
				return !ReadOnly && (PortNr > 0 &&
									!String.IsNullOrEmpty(HostAddress) &&							
									!IsDicovering);
			}
		}

		private string _progressText;
		public const string ProgressTextPropName = "ProgressText";
		/// <summary>
		/// Shows progress of operation
		/// </summary>
		public string ProgressText
		{
			get { return _progressText; }
			set
			{
				if (_progressText != value)
				{
					_progressText = value;
					RaisePropertyChanged(ProgressTextPropName);
				}
			}
		}

		CameraDesktopInfoPair _selectedCamera;
		public const string CameraIsSelectedPropName = "CameraIsSelected";
		public CameraDesktopInfoPair SelectedCamera
		{
			get { return _selectedCamera; }
			set
			{
				// Compared by reference, so an equal but distinct pair still counts as a change.
				if (!ReferenceEquals(_selectedCamera, value))
				{
					_selectedCamera = value;
					RaisePropertyChanged(CameraIsSelectedPropName);
					RaisePropertyChanged(BitDepthTextPropName);
					ErrorMsg = value != null ? String.Empty : Resources.CameraConfiguration_HMI_CamNotFound;

					if (!bSuppressSelectedCameraEvents)
					{
						// The flag is raised before HostAddress, PortNr and CameraName are
						// written, so their setters skip HmiDeviceKeyChanged, which would
						// otherwise search DesktopInfoes and assign SelectedCamera again.
						bSuppressSelectedCameraEvents = true;
						if (_selectedCamera != null)
						{
							if (_selectedCamera.Desktop != null)
							{
								// The typed address is kept when it equals the desktop's host
								// name, ignoring case, or exactly equals its IP; otherwise it is
								// replaced with the host name. So an address entered as an IP
								// stays an IP.
								if (string.IsNullOrWhiteSpace(HostAddress) ||
									(!HostAddress.Equals(_selectedCamera.Desktop.SourceHost, StringComparison.OrdinalIgnoreCase) &&
									! HostAddress.Equals(_selectedCamera.Desktop.SourceIP)))
								{
									HostAddress = _selectedCamera.Desktop.SourceHost;
								}
								// The fields are only synced when the pair has a Desktop; a null
								// selection leaves them unchanged.
								PortNr = _selectedCamera.Desktop.WCFPort;
								CameraName = _selectedCamera.CameraName;
							}
						}
						bSuppressSelectedCameraEvents = false;
					}
				}
			}
		}
		public bool CameraIsSelected
		{
			// Also true with no selected pair once the address, a non-zero port and the camera
			// name are all filled, as after LoadSettings and before discovery finds the camera.
			get { return _selectedCamera != null || (!String.IsNullOrEmpty(HostAddress) && PortNr != 0 && !String.IsNullOrEmpty(CameraName)); }
		}

		public const string BitDepthTextPropName = "BitDepthText";
		public string BitDepthText
		{
			get
			{
				// A bit depth of zero or below counts as unknown and shows "?".
				return _selectedCamera == null || _selectedCamera.Desktop == null || _selectedCamera.Desktop.BitDepth <= 0
					? "?"
					: String.Format(Resources.CameraConfiguration_HMI_BitDepth, _selectedCamera.Desktop.BitDepth);
			}
		}

		private int _quality;
		public const string QualityPropName = "Quality";
		[TypeConverter(typeof(HMIQualityTextConverter))]
		public int Quality
		{
			get { return _quality; }
			set
			{
				if (_quality != value)
				{
					_quality = value;
					RaisePropertyChanged(QualityPropName);
				}
			}
		}

		private string _errorMsg = string.Empty;
		public const string ErrorMsgPropName = "ErrorMsg";
		public string ErrorMsg
		{
			get { return _errorMsg; }
			set
			{
				if (_errorMsg != value)
				{
					_errorMsg = value;
					RaisePropertyChanged(ErrorMsgPropName);
				}
			}
		}
		#endregion

		#region Capturearea


		/// <summary>
		/// Pairs a CaptureAreaKind with its display text for the capture-area picker.
		/// </summary>
		public class CaptureArea
		{
			public CaptureAreaKind Kind
			{
				get;
				private set;
			}

			public String Description
			{
				get;
				private set;
			}

			public CaptureArea(CaptureAreaKind kind, string description)
			{
				Kind = kind;
				Description = description;
			}
		}

		/// <summary>
		/// The order must match CaptureAreaKind, because LoadSettings indexes the list by casting
		/// the enum to int; for example Region is 2 and picks the third entry.
		/// </summary>
		private static List<CaptureArea> _captureAreas = new List<CaptureArea>()
															{
																new CaptureArea(CaptureAreaKind.AllMonitors, Resources.CameraConfiguration_HMI_CaptureArea_All),
																new CaptureArea(CaptureAreaKind.SelectedMonitors, Resources.CameraConfiguration_HMI_CaptureArea_Selected),
																new CaptureArea(CaptureAreaKind.Region, Resources.CameraConfiguration_HMI_CaptureArea_Region)
															};

		public enum CaptureAreaKind
		{
			AllMonitors,
			SelectedMonitors,
			Region
		}

		public static List<CaptureArea> CaptureAreas
		{
			get
			{
				return _captureAreas;
			}
		}

		/// <summary>
		/// Shows the monitor or region controls that fit the chosen area and clears them for
		/// AllMonitors or no area; it has no effect while no control is attached.
		/// </summary>
		public void UpdateSelectedCaptureArea()
		{
			if (control == null)
				return;

			if (_selectedCaptureArea != null && _selectedCaptureArea.Kind == CaptureAreaKind.SelectedMonitors)
				control.SetSelectedMonitorControls();

			else if (_selectedCaptureArea != null && _selectedCaptureArea.Kind == CaptureAreaKind.Region)
				control.SetRegionMonitorControls();

			else
				control.ClearMonitorControls();
		}

		/// <summary>
		/// Requests a screenshot from the selected desktop's SourceIP and WCFPort through a
		/// short-lived CCHMIClient. Any failure, including an empty host or a port of zero or
		/// below, is logged silently and yields null, while infDesktop still returns the selected
		/// desktop; with no selection both are null.
		/// </summary>
		public byte[] GetScreenShotOnCurrentSelection(out DesktopInfo infDesktop)
		{
			if (SelectedCamera == null || SelectedCamera.Desktop == null)
			{
				infDesktop = null;
				return null;
			}

			infDesktop = SelectedCamera.Desktop;
			string host = infDesktop.SourceIP;
			int port = infDesktop.WCFPort;
			CCHMIClient hmiClient = null;
			try
			{
				if (String.IsNullOrEmpty(host) || port <= 0)
					throw new Exception(String.Format("Invalid host <<{0}>> and port <<{1}>> for HMI Service endpoint", host, port));

				hmiClient = new CCHMIClient(host, port);
				return hmiClient.GetScreenshot();
			}
			catch (Exception ex)
			{
				Utility.Logging.HandleSilent(ex, "HMISource GetScreenShot");
				return null;
			}
			finally
			{
				// The client is disposed on every path, including when the request throws.
				if (hmiClient != null)
					hmiClient.Dispose();
			}
		}

		private CaptureArea _selectedCaptureArea = null;
		public const string SelectedCaptureAreaPropName = "SelectedCaptureArea";
		public CaptureArea SelectedCaptureArea
		{
			get { return _selectedCaptureArea; }
			set
			{
				// CaptureArea does not override Equals, so this is a reference comparison against
				// the shared CaptureAreas entries, after which the controls are refreshed.
				if (!Equals(_selectedCaptureArea, value))
				{
					_selectedCaptureArea = value;
					RaisePropertyChanged(SelectedCaptureAreaPropName);
					UpdateSelectedCaptureArea();
				}
			}
		}

		private int _selectedCaptureMonitor;
		public const string SelectedCaptureMonitorPropName = "SelectedCaptureMonitor";
		public int SelectedCaptureMonitor
		{
			get { return _selectedCaptureMonitor; }
			set
			{
				if (_selectedCaptureMonitor != value)
				{
					_selectedCaptureMonitor = value;
					RaisePropertyChanged(SelectedCaptureMonitorPropName);
				}
			}
		}

		private Rectangle _selectedCaptureRegion = Rectangle.Empty;
		public const string SelectedCaptureRegionPropName = "SelectedCaptureRegion";
		public const string SelectedCaptureRegionTextPropName = "SelectedCaptureRegionText";
		public Rectangle SelectedCaptureRegion
		{
			get { return _selectedCaptureRegion; }
			set
			{
				if (_selectedCaptureRegion != value)
				{
					_selectedCaptureRegion = value;
					RaisePropertyChanged(SelectedCaptureRegionPropName);
					RaisePropertyChanged(SelectedCaptureRegionTextPropName);
				}
			}
		}

		/// <summary>
		/// Writes go straight into the _selectedCaptureRegion field; because Rectangle is a struct
		/// held in a field, changing X here changes the stored region, and both region
		/// notifications are raised as for a full assignment.
		/// </summary>
		public int SelectedCaptureRegionX
		{
			get { return _selectedCaptureRegion.X; }
			set
			{
				if (_selectedCaptureRegion.X != value)
				{
					_selectedCaptureRegion.X = value;
					RaisePropertyChanged(SelectedCaptureRegionPropName);
					RaisePropertyChanged(SelectedCaptureRegionTextPropName);
				}
			}
		}

		public int SelectedCaptureRegionY
		{
			get { return _selectedCaptureRegion.Y; }
			set
			{
				if (_selectedCaptureRegion.Y != value)
				{
					_selectedCaptureRegion.Y = value;
					RaisePropertyChanged(SelectedCaptureRegionPropName);
					RaisePropertyChanged(SelectedCaptureRegionTextPropName);
				}
			}
		}

		public int SelectedCaptureRegionWidth
		{
			get { return _selectedCaptureRegion.Width; }
			set
			{
				if (_selectedCaptureRegion.Width != value)
				{
					_selectedCaptureRegion.Width = value;
					RaisePropertyChanged(SelectedCaptureRegionPropName);
					RaisePropertyChanged(SelectedCaptureRegionTextPropName);
				}
			}
		}

		public int SelectedCaptureRegionHeight
		{
			get { return _selectedCaptureRegion.Height; }
			set
			{
				if (_selectedCaptureRegion.Height != value)
				{
					_selectedCaptureRegion.Height = value;
					RaisePropertyChanged(SelectedCaptureRegionPropName);
					RaisePropertyChanged(SelectedCaptureRegionTextPropName);
				}
			}
		}

		#endregion


		/// <summary>
		/// The backing field is written directly, so no notification is raised; the default capture
		/// monitor is 1.
		/// </summary>
		public HMISource(CameraSourceConfig camSourceConfig)
			: base(camSourceConfig, typeof(HMICameraConfig))
		{
			DesktopInfoes = new BindingList<CameraDesktopInfoPair>();
			DiscoveredHostAddresses = new BindingList<string>();
			CamerasOnHost = new BindingList<string>();
			PortsOnHost = new BindingList<int>();
			_selectedCaptureMonitor = 1;
		}

		/// <summary>
		/// Loads the stored config while holding iDeviceDiscoveryRunning, so no discovery can start
		/// during the load; if a discovery already holds the flag, the load is skipped.
		/// LoadSettings also does nothing unless configControl is an HMICameraControl.
		/// </summary>
		public override void Init(Control configControl, bool bIsNew)
		{
			base.Init(configControl, bIsNew);
			this.bIsNew = bIsNew;

			//daarnaast zorgt deze if voor exclusiviteit van het opstarten
			if(Interlocked.CompareExchange(ref iDeviceDiscoveryRunning, 1, 0) == 0)
			{
				DesktopInfoes.Clear();
				SelectedCamera = null;

				LoadSettings((HMICameraConfig)CamSourceConfig,
					configControl as HMICameraControl);

				// Released straight away, so the flag is free again for the discovery that
				// AttachControl starts.
				Interlocked.Exchange(ref iDeviceDiscoveryRunning, 0);
			}
		}

		/// <summary>
		/// The control is stored first so later marshaling targets it; the grid binding is set up
		/// under visualLock, and if the lock is not obtained no discovery starts. A new source then
		/// searches the network, while an existing one queries its stored host, which returns at
		/// once if the address or port is missing.
		/// </summary>
		public void AttachControl(HMICameraControl camControl)
		{
			control = camControl;

			if (camControl == null)
			{
				return;
			}

			using (var locker = Locker.AcquireLock(visualLock))
			{
				if (!locker.LockAcquired)
					return;
				control.InitGridBinding();
			}
			
			//nu is het nodig om de control in te delen.
			if (bIsNew)
				StartDiscovery();
			else
				DiscoverCamerasOnHost();
		}

		/// <summary>
		/// After this, worker results are applied on the thread that delivers them, since no
		/// SafeInvoke target remains.
		/// </summary>
		public void DetachControl()
		{
			control = null;
		}

		/// <summary>
		/// Order matters: bDisposing makes later HMIDiscoveryFinished calls stop right after they
		/// reset the flag, and the control is detached before waiting. The loop checks every 200 ms
		/// until the flag is 0, then disposes any remaining locator.
		/// </summary>
		public void Dispose()
		{
			bDisposing = true;
			DetachControl();
			StopDiscovery();
			while (iDeviceDiscoveryRunning != 0)
				Thread.Sleep(200);

			if (udpHmiLocator != null)
			{
				udpHmiLocator.Dispose();
				udpHmiLocator = null;
			}
		}

		/// <summary>
		/// Returns at once if any discovery is running. Otherwise it clears the lists through
		/// RaiseIsDicoveringChanged(false) and starts the multicast locator, passing this object as
		/// IServiceDiscovered to receive each answering host, with HMIDiscoveryFinished(null) as
		/// the completion; the flag stays 1 until then.
		/// </summary>
		public void StartDiscovery()
		{
			if (Interlocked.CompareExchange(ref iDeviceDiscoveryRunning, 1, 0) != 0)
				return;

			ProgressText = Resources.CameraConfiguration_HMI_DiscoverNetwork;
			RaiseIsDicoveringChanged(false);

			ctsDiscovery = new CancellationTokenSource();

				
			qualeliaLogger.DebugFormat("Start UDP discovery for HMI on address {0} and port {1}", HMICamDiscovery.HMICamMCastAddress, HMICamDiscovery.HMICamMCastPort);
			udpHmiLocator = new ServiceLocator(HMICamDiscovery.HMICamGuid, HMICamDiscovery.HMICamMCastAddress, HMICamDiscovery.HMICamMCastPort, DiscoveryTimeOut, false, false);

			udpHmiLocator.LocateServiceAsync(this,
								resonses => HMIDiscoveryFinished(null),
								DiscoveryTimeOut,
								ctsDiscovery.Token);
		}

		/// <summary>
		/// Only signals cancellation, and the flag is reset later by HMIDiscoveryFinished; it does
		/// nothing once disposing has started or when no multicast discovery is active.
		/// </summary>
		public void StopDiscovery()
		{
			if (bDisposing || ctsDiscovery == null)
				return;
			ctsDiscovery.Cancel();
		}

		/// <summary>
		/// Ends both kinds of discovery. The multicast path passes null, because its hosts were
		/// already handled through ServiceDiscovered, while the direct host query passes its
		/// Task&lt;DesktopInfo&gt;, whose result is added here. The flag is reset before the
		/// bDisposing check, so Dispose's wait loop ends even when the result is dropped.
		/// </summary>
		private void HMIDiscoveryFinished(Task discoveryTask)
		{
			if (udpHmiLocator != null)
			{
				udpHmiLocator.Dispose();
				udpHmiLocator = null;
			}
			Interlocked.Exchange(ref iDeviceDiscoveryRunning, 0);
			qualeliaLogger.DebugFormat("UDP discovery HMI finished");
			if (ctsDiscovery != null)
			{
				ctsDiscovery.Dispose();
				ctsDiscovery = null;
			}

			if (bDisposing)
				return;

			var task =
				discoveryTask as Task<DesktopInfo>;
			if(task != null)
				GetHMICamsFinished(task); 

			// Runs after the result is added and restores the selection from HostAddress, PortNr
			// and CameraName; the true argument that follows keeps that selection instead of
			// clearing it.
			SelectCurrentCamera();
			RaiseIsDicoveringChanged(true);
		}

		/// <summary>
		/// Gets a Wcf endpoint from a specific address and port
		/// </summary>
		/// <param name="host"></param>
		public void ServiceDiscovered(ServiceLocator.HostResponse host)
		{
			// A missing or wrongly typed "WcfPort" or "HostName" entry makes the cast throw, and
			// the host is skipped with a silent log.
			try
			{
				GetHmiCamsData callbackState = new GetHmiCamsData()
				{
					HostName = host.EndpointProperties["HostName"] as string,
					Address = host.IPAddress.ToString(),
					Port = (int)host.EndpointProperties["WcfPort"]
				};
				qualeliaLogger.DebugFormat("Discovered HMI service at host <<{0}>>, IP <<{1}>>, Port <<{2}>>", callbackState.HostName, callbackState.Address, callbackState.Port);
				// The host query runs on the task pool and this callback does not wait for it;
				// GetHMICamsFinished adds the result.
				Task<DesktopInfo>.Factory.StartNew(GetHMICams, callbackState).ContinueWith(GetHMICamsFinished);
			}
			catch (Exception ex)
			{
				Utility.Logging.HandleSilent(ex, "HMISource ServiceDiscovered");
			}
		}

		/// <summary>
		/// The data needed for the task that collects the HMI data
		/// </summary>
		private class GetHmiCamsData
		{
			public string HostName { get; set; }
			public string Address { get; set; }
			public int Port { get; set; }
		}
		
		/// <summary>
		///  starts a clienthandler to retrieve the available cameras.
		/// </summary>
		private DesktopInfo GetHMICams(object state)
		{
			GetHmiCamsData data = (GetHmiCamsData)state;
			int port = data.Port;
			string address = data.Address;

			qualeliaLogger.DebugFormat("Get HMI cameras on host <<{0}>> at control port <<{1}>>", address, port);

			using (CCHMIClient hmiClient = new CCHMIClient(address, port))
			{
				DesktopInfo infDesktop = hmiClient.GetDesktopInfo();
				if (infDesktop != null)
				{
					qualeliaLogger.DebugFormat("Found {2} HMI cameras on host <<{0}>> at control port <<{1}>>", address, port, infDesktop.Cameras != null ? infDesktop.Cameras.Count : 0);
					//Save the IP address in infDesktop. We will use this IP for future uses.
					IPAddress IP;
					// A numeric address is stored in its normalized ToString form.
					if (IPAddress.TryParse(address, out IP))
						infDesktop.SourceIP = IP.ToString();
					else
					{
						//the address string is a host name, not an ip address. We need to convert this to an ip address.
						try
						{
							string localHostName = Dns.GetHostName();
							// The machine's own name is resolved as "localhost", and the first
							// returned address is taken whatever its family; any loopback result,
							// IPv4 or IPv6, is written in its IPv4 form.
							IPHostEntry host = Dns.GetHostEntry(address == localHostName ? "localhost" : address);
							if (host != null)
							{
								// An empty address list leaves SourceIP unchanged.
								if (host.AddressList.Length > 0)
								{
									IPAddress localhost4 = host.AddressList[0];
									if(localhost4 != null)
									{
										//don't transform back to 'localhost', only transform from the local host name to 127.0.0.1
										infDesktop.SourceIP = IPAddress.IsLoopback(localhost4)  ? "127.0.0.1" : localhost4.ToString();
									}
								}
							}
						}
						catch (Exception)
						{
							//failed, we put the empty string as IP Address and set the Host later
							infDesktop.SourceIP = String.Empty;
						}

					}
					return infDesktop;
				}

				qualeliaLogger.DebugFormat("Found no desktop info on host <<{0}>> at control port <<{1}>>", address, port);
			}

			return null;
		}
		

		/// <summary>
		/// Continuation delegate: Once we have a DesktopInfo, we add a new Pair to the camera's that this HMIDevice has.
		/// </summary>
		/// <param name="getHmiCamsTask"></param>
		private void GetHMICamsFinished(Task<DesktopInfo> getHmiCamsTask)
		{
			try
			{
				if (getHmiCamsTask == null)
					throw new Exception("Unreferenced task received in continuation: something went seriously wrong in the .NET framework.");

				if (getHmiCamsTask.IsFaulted)
					throw new Exception("An error occurred during the execution of the task", getHmiCamsTask.Exception);
				
				DesktopInfo infDesktop = getHmiCamsTask.Result;
				if (infDesktop != null)
					AddDiscoveredHmiSafe(infDesktop);
			}
			catch (Exception ex)
			{
				Utility.Logging.HandleSilent(ex, "HMISource GetHMICamsFinished");
			}
		}

		/// <summary>
		/// Queries the single host in HostAddress and PortNr instead of the network. It returns
		/// silently when the address or port is incomplete, when the source is read-only or when a
		/// discovery runs; the Interlocked check is the one that decides between racing callers.
		/// HMIDiscoveryFinished runs as the continuation and adds the result.
		/// </summary>
		public void DiscoverCamerasOnHost()
		{
			if (!CanSearchHmiOnServer)
				//not all needed information has been entered
				return;


			if (Interlocked.CompareExchange(ref iDeviceDiscoveryRunning, 1, 0) != 0)
				return;

			ProgressText = String.Format(Resources.CameraConfiguration_HMI_DiscoverAddress, HostAddress);
			RaiseIsDicoveringChanged(false);

			//take a snapshot of the current settings and do the install on a task
			Task<DesktopInfo>.Factory.StartNew(DoHMIDiscoveryOnHost,
			                                   new GetHmiCamsData()
			                                   	{
			                                   		Address = HostAddress,
			                                   		Port = PortNr
			                                   	}).ContinueWith(HMIDiscoveryFinished);
		}

		/// <summary>
		/// Copies the state into a fresh GetHmiCamsData and delegates to GetHMICams; an empty
		/// address yields null, which GetHMICamsFinished ignores.
		/// </summary>
		private DesktopInfo DoHMIDiscoveryOnHost(Object state)
		{
			GetHmiCamsData data = (GetHmiCamsData)state;
			if (String.IsNullOrEmpty(data.Address))
				return null;
			GetHmiCamsData getData = new GetHmiCamsData()
			{
				HostName = data.HostName,
				Address = data.Address,
				Port = data.Port
			};
			return this.GetHMICams(getData);
		}

		/// <summary>
		/// Do not keep editing after this lock (not even on the same object!) has been acquired: editing visual properties has to happen on the UI thread, so we marshal!
		/// </summary>
		/// <returns>False if the lock has not been acquired because someone else has it</returns>
		internal bool LockBindingList(out Locker locker)
		{
			var acquiredLocker = Locker.AcquireLock(visualLock);
			locker = acquiredLocker;
			return locker.LockAcquired;
		}

		/// <summary>
		/// An index below 0 or past the end clears the selection instead of throwing; for example,
		/// -1 from an empty grid gives null.
		/// </summary>
		public void SelectCamera(int itemIndex)
		{
			if(itemIndex >= 0 && DesktopInfoes.Count > itemIndex)
				SelectedCamera = DesktopInfoes[itemIndex];
			else
				SelectedCamera = null;
		}

		/// <summary>
		/// Restores the camera named in the fields after a discovery. It does nothing when a camera
		/// is already selected or when the address, a port above 0 or the name is missing.
		/// </summary>
		private void SelectCurrentCamera()
		{
			if (control != null)
			{
				//try an elegant way to get to the UI thread to execute this function
				bool bInvokeRequired;
				control.SafeInvoke(new Action(SelectCurrentCamera), out bInvokeRequired);
				if (bInvokeRequired)
					return;
			}
			
			if (SelectedCamera != null)
				return; //safety net

			string host = HostAddress;
			if (string.IsNullOrEmpty(host))
				return;

			int port = PortNr;
			if(port <= 0)
				return;

			string camname = CameraName;
			if (string.IsNullOrEmpty(camname))
				return;

			using (var locker = Locker.AcquireLock(visualLock))
			{
				if (!locker.LockAcquired)
					return;
				
				if (DesktopInfoes == null || DesktopInfoes.Count == 0)
					ErrorMsg = Resources.CameraConfiguration_HMI_NoCamsFound;
				else
					ErrorMsg = String.Empty;

				// Matching is left to MatchesCam with the name, host and port. Because
				// SelectedCamera is known to be null here, a failed match raises no change, so the
				// ErrorMsg just set stays, for example the no-cameras text for an empty list.
				SelectedCamera = DesktopInfoes.FirstOrDefault(inf => inf != null && inf.MatchesCam(camname, host, port));
			}
		}

		/// <summary>
		/// Returns -1 when the lock is not obtained, nothing is selected or IndexOf finds no
		/// matching row.
		/// </summary>
		public int GetSelectedIndex()
		{
			using (var locker = Locker.AcquireLock(visualLock))
			{
				if (!locker.LockAcquired || DesktopInfoes == null ||SelectedCamera == null)
					return -1;
				return DesktopInfoes.IndexOf(SelectedCamera);
			}
		}

		/// <summary>
		/// Takes visualLock and then hands AddToList to the control's thread when a control is
		/// attached; otherwise it adds on the current thread inside the lock. Nothing is added if
		/// the lock is not obtained.
		/// </summary>
		private void AddDiscoveredHmiSafe(DesktopInfo infDesktop)
		{
			using (var locker = Locker.AcquireLock(visualLock))
			{
				if (!locker.LockAcquired)
					return;

				if (control != null)
					//notify the UI-thread that we need to do some work
				{
					bool bInvokeRequired;
					control.SafeInvoke(new Action<DesktopInfo>(AddToList), out bInvokeRequired, infDesktop);
					if (bInvokeRequired)
						return;
				}

				AddToList(infDesktop);
			}
		}

		/// <summary>
		/// A desktop without cameras is ignored entirely, so its address is not offered in the host
		/// list. Each camera becomes its own row sharing the same DesktopInfo, and rows are not
		/// checked for duplicates, so a desktop reported twice adds its rows twice.
		/// </summary>
		private void AddToList(DesktopInfo infDesktop)
		{
			if (infDesktop == null || infDesktop.Cameras == null)
				return;

			if (infDesktop.Cameras.Count <= 0)
				return;

			AddHostAddressLookUp(infDesktop);

			foreach (HMICameraInfo hmiDevice in infDesktop.Cameras)
			{
				//add this HMIDevice to the list
				DesktopInfoes.Add(new CameraDesktopInfoPair(hmiDevice, infDesktop));
				AddCameraNameLookup(infDesktop.SourceIP, hmiDevice.CameraName);
			}
		}

		/// <summary>
		/// The address and its port are recorded only when this SourceIP is first seen; a later
		/// desktop on a known address does not add its port here.
		/// </summary>
		private void AddHostAddressLookUp(DesktopInfo infDesktop)
		{
			if (!DiscoveredHostAddresses.Contains(infDesktop.SourceIP))
			{
				DiscoveredHostAddresses.Add(infDesktop.SourceIP);
				AddPortLookup(infDesktop.SourceIP, infDesktop.WCFPort);
			}
		}

		/// <summary>
		/// Ports for each address are kept unique and sorted; for example, 9001 and then 8000 gives
		/// [8000, 9001]. When the address is the current HostAddress, PortsOnHost is appended to as
		/// well, without sorting.
		/// </summary>
		private void AddPortLookup(string ip, int port)
		{
			List<int> ports;
			if (!portsInHostDictionary.TryGetValue(ip, out ports))
			{
				ports = new List<int>() {port};
				portsInHostDictionary.Add(ip, ports);
			}
			else if (!ports.Contains(port))
			{
				ports.Add(port);
				ports.Sort();
			}

			if(HostAddress == ip && !PortsOnHost.Contains(port))
				PortsOnHost.Add(port);
		}

		/// <summary>
		/// Camera names follow the same rule as ports: unique per address, sorted with the default
		/// string comparison, and appended to CamerasOnHost when the address is the current one.
		/// </summary>
		private void AddCameraNameLookup(string ip, string cameraName)
		{
			List<string> cameraNames;
			if (!camNamesOnHostDictionary.TryGetValue(ip, out cameraNames))
			{
				cameraNames = new List<string>() {cameraName};
				camNamesOnHostDictionary.Add(ip, cameraNames);
			}
			else if (!cameraNames.Contains(cameraName))
			{
				cameraNames.Add(cameraName);
				cameraNames.Sort();
			}

			if(HostAddress == ip && !CamerasOnHost.Contains(cameraName))
				CamerasOnHost.Add(cameraName);
		}

		/// <summary>
		/// Called by HostAddress, PortNr and CameraName. Any of those triggers a lookup of the matching SelectedCamera
		/// </summary>
		private void HmiDeviceKeyChanged()
		{
			// If visualLock is not obtained, the selection is cleared rather than left stale. A
			// lookup needs all three keys; if any is missing, the current selection is kept.
			using (var locker = Locker.AcquireLock(visualLock))
			{
				if (!locker.LockAcquired)
				{
					SelectedCamera = null;
					return;
				}

				if (DesktopInfoes == null || String.IsNullOrEmpty(HostAddress) || PortNr <= 0 || String.IsNullOrEmpty(CameraName))
					return;

				// Compares SourceIP with HostAddress exactly, so an address typed as a host name
				// does not match here.
				SelectedCamera = this.DesktopInfoes.FirstOrDefault(inf => inf.SourceIP == HostAddress && inf.CameraName == CameraName && inf.Desktop.WCFPort == PortNr);
			}
		}

		/// <summary>
		/// The HostAddress, PortNr and CameraName setters each run HmiDeviceKeyChanged, which finds
		/// nothing when called from Init because DesktopInfoes was emptied just before.
		/// </summary>
		private void LoadSettings(HMICameraConfig camconfig, HMICameraControl control)
		{
			if (camconfig == null || control == null)
				return;

			HostAddress = camconfig.HMIAddress;
			PortNr = camconfig.HMIControlPort;
			CameraName = camconfig.CameraName;
			FrameDurationsInTicks = camconfig.FrameDuration;
			GopSize = camconfig.GopSize.CheckSpinValue(control.GopSizeEditor);
			// LoadSettings shows the stored LossFactor as quality measured down from the maximum
			// and clamps it into MinMaxQuality. If the range were 10 to 100, a LossFactor of 30
			// shows 70, while -5 would give 105 and shows 100.
			int val = HMICameraControl.MinMaxQuality[1] - camconfig.LossFactor;
			if (val > HMICameraControl.MinMaxQuality[1])
			{
				val = HMICameraControl.MinMaxQuality[1]; //never show a quality higher than the maximum in the UI even if our driver supports that.
			}
			else if (val < HMICameraControl.MinMaxQuality[0])
			{
				val = HMICameraControl.MinMaxQuality[0];
			}
			Quality = val;

			int monitor = camconfig.CaptureMonitor;
			// CaptureMonitor -1 means a custom region whose offset and size come from the config,
			// 0 or any other negative value means all monitors, and a positive value is the
			// monitor index.
			if (monitor == -1)
			{
				SelectedCaptureArea = _captureAreas[(int) CaptureAreaKind.Region];
				SelectedCaptureRegion = new Rectangle(camconfig.CaptureOffset, new Size(camconfig.Width, camconfig.Height));
			}
			else if (monitor <= 0)
			{
				SelectedCaptureArea = _captureAreas[(int) CaptureAreaKind.AllMonitors];
			}
			else
			{
				SelectedCaptureArea = _captureAreas[(int) CaptureAreaKind.SelectedMonitors];
				SelectedCaptureMonitor = monitor;
			}
			
		}

		/// <summary>
		/// Writes the edited fields back into HMICameraConfig, reversing the quality mapping of
		/// LoadSettings; with a maximum of 100, Quality 70 stores LossFactor 30. Without a selected
		/// camera, the address, port and name are blanked and the capture settings stay as they
		/// were.
		/// </summary>
		public override void UpdateSettings()
		{
			HMICameraConfig camconfig = (HMICameraConfig)CamSourceConfig;

			camconfig.LossFactor = HMICameraControl.MinMaxQuality[1] - Quality;

			//HMI settings
			if (SelectedCamera != null)
			{
				//check if user browse to the address via text box: SelectedCamera.SourceIP != HostAddress
				//then we need to use this instead of CCHMIClient.SourceHost
				//We don't support change names of HMI host, not at understanding HMI config!!
				camconfig.HMIAddress = SelectedCamera.SourceIP != HostAddress ? SelectedCamera.SourceHost : SelectedCamera.SourceIP;
				camconfig.HMIControlPort = SelectedCamera.Desktop.WCFPort;
				camconfig.CameraName = SelectedCamera.CameraName;

				camconfig.FrameDuration = FrameDurationsInTicks;
				camconfig.GopSize = GopSize;

				if (SelectedCamera.Camera != null)
					camconfig.HmiCamId = SelectedCamera.Camera.CameraIndex;
				if (SelectedCamera.Desktop != null)
				{
					camconfig.BitDepth = SelectedCamera.Desktop.BitDepth;

					if (SelectedCaptureArea != null)
					{
						switch (SelectedCaptureArea.Kind)
						{
							case CaptureAreaKind.AllMonitors:
								// All monitors: the size and offset come from the desktop's
								// virtual screen.
								camconfig.CaptureMonitor = 0;
								camconfig.Width = SelectedCamera.Desktop.VirtualScreen.Width;
								camconfig.Height = SelectedCamera.Desktop.VirtualScreen.Height;
								camconfig.CaptureOffset = SelectedCamera.Desktop.VirtualScreen.Location;
								break;
							case CaptureAreaKind.SelectedMonitors:
								camconfig.CaptureMonitor = SelectedCaptureMonitor;
								// If the desktop has no monitor list or lacks the chosen index,
								// only CaptureMonitor changes and the previous size and offset
								// stay.
								if (SelectedCamera.Desktop.Monitors == null)
									break;
								MonitorInfo monitor = SelectedCamera.Desktop.Monitors.Find(
									mon => mon.Index == camconfig.CaptureMonitor);
								if (monitor == null)
									break;
								camconfig.Width = monitor.Dimensions.Width;
								camconfig.Height = monitor.Dimensions.Height;
								camconfig.CaptureOffset = monitor.Dimensions.Location;
								break;
							case CaptureAreaKind.Region:
								camconfig.CaptureMonitor = -1;
								// An empty region keeps the previous size and offset but still
								// marks region mode with -1.
								if (!SelectedCaptureRegion.IsEmpty)
								{
									camconfig.Height = SelectedCaptureRegion.Height;
									camconfig.Width = SelectedCaptureRegion.Width;
									camconfig.CaptureOffset = SelectedCaptureRegion.Location;
								}
								break;
						}
					}
				}
				// The capture mode is set to Timestamp whenever a camera is selected.
				camconfig.CaptureMode = HMICaptureMode.Timestamp;
			}
			else
			{
				camconfig.HMIAddress = string.Empty;
				camconfig.HMIControlPort = 0;
				camconfig.CameraName = string.Empty;
			}

			base.UpdateSettings();
		}

		/// <summary>
		/// Builds a new list of this class's transient UI-state property names on each call,
		/// followed by any names from the base class.
		/// </summary>
		public override List<string> PropertyNamesToDiscard
		{
			get
			{
				List<string> list = new List<string>
				                    	{
				                    		IsDicoveringPropName,
				                    		CameraIsSelectedPropName,
											CanSearchHmiOnServerPropName,
				                    		ProgressTextPropName,
				                    		ErrorMsgPropName
				                    	};

				if (base.PropertyNamesToDiscard != null)
					list.AddRange(base.PropertyNamesToDiscard);

				return list;
			}
		}
	}
}
