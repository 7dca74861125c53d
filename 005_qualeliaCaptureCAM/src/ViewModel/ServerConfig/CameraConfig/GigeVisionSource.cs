/*
 * Edits the configuration of a GigE Vision camera source in a settings form, backed by a
 * CGigECamSourceConfig. LoadSettings copies stored values into bindable properties, and
 * UpdateSettings writes them back, with encoder values kept in two sets: Nvidia and the others.
 * Camera discovery runs on a worker task, guarded by an interlocked flag, and its results fill
 * per-MAC caches of access tokens and IP addresses. LoadGenICamProps (Cvb) and
 * LoadeBUSGenICamProps (PvDotNet) use those caches to open a node map or an eBUS device and
 * stream. Each has a Dispose method that must run before the next load. The Nvidia device list is
 * shared by all instances through a locked static cache, refreshed from the server in the
 * background.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cvb;
using qualelia.Capture.Encoders;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.Logging;
using qualelia.Utility;
using PvDotNet;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
	[Obfuscation]
	public class GigeVisionSource : BaseCameraSource
	{
		/// <summary>
		/// Result of the background MIL check: whether it is installed and, if so, its directory;
		/// handed to ServerConfigVm.SetMatroxPaths.
		/// </summary>
		public class MilAssemblyData
		{
			public bool IsInstalled { get; set; }
			public string Directory { get; set; }
		}

		/// <summary>
		/// Outcome of one camera search, passed from the worker task to LoadGigeGrabbers and on to
		/// the control; Cams is null whenever Success is false.
		/// </summary>
		public class LoadGigeDataResult
		{
			public List<GigECamera> Cams { get; private set; }

			public bool Success { get; private set; }

			public string Error { get; private set; }

			/// <summary>
			/// Failure: no camera list, and the message is kept for display.
			/// </summary>
			public LoadGigeDataResult(string error)
			{
				Cams = null;
				Success = false;
				Error = error;
			}

			public LoadGigeDataResult(List<GigECamera> cams)
			{
				Cams = cams;
				Success = true;
				Error = string.Empty;
			}

			/// <summary>
			/// Success with no list; LoadGigeGrabbers skips the cache fill when Cams is null.
			/// </summary>
			public LoadGigeDataResult()
			{
				Cams = null;
				Success = true;
				Error = string.Empty;
			}
		}

		#region Const/Static Members

		/// <summary>
		/// Filters for the server-side file browser, one per SDK; LoadDataFormatRemote picks one by
		/// GigESDK.
		/// </summary>
		public static List<ServerFileBrowseForm.FileSearchFilter> DcfFileFilters = new List<ServerFileBrowseForm.FileSearchFilter>
		{
			new ServerFileBrowseForm.FileSearchFilter(Resources.FilterText_Dcf, "*.dcf")
		};

		public static List<ServerFileBrowseForm.FileSearchFilter> GcsFileFilters = new List<ServerFileBrowseForm.FileSearchFilter>
		{
			new ServerFileBrowseForm.FileSearchFilter(Resources.FilterText_Gcs, "*.gcs")
		};

		public static List<ServerFileBrowseForm.FileSearchFilter> PvcfgFileFilters = new List<ServerFileBrowseForm.FileSearchFilter>
		{
			new ServerFileBrowseForm.FileSearchFilter(Resources.FilterText_Pvcfg, "*.pvcfg")
		};

		/// <summary>
		/// Each limits array is {minimum, maximum}; LoadSettings passes them to CheckSpinValue.
		/// TimeoutLimits is in seconds and is scaled to 100..300000 ms there.
		/// </summary>
		public static readonly double[] TimeoutLimits = new double[2] { 0.1, 300.0 };

		public static readonly int[] GopSizeLimits = new int[2] { 1, 200 };

		public static readonly int[] BitrateLimits = new int[2] { 256, 100000 };

		public static readonly int[] MaxBitrateLimits = new int[2] { 256, 150000 };

		public static readonly int[] AsyncDepthLimits = new int[2] { 1, 5 };

		public static readonly int[] PerformanceLimits = new int[2] { 1, 7 };

		/// <summary>
		/// Guards cachedNvDevices, which is static and so shared by every instance and by the
		/// QueryNvDevices worker task.
		/// </summary>
		private static object nvDevicesLock = new object();

		/// <summary>
		/// Starts with one default NvDevice, so LoadSettings has a list to clone before the first
		/// server query finishes.
		/// </summary>
		private static List<NvDevice> cachedNvDevices = new List<NvDevice> { new NvDevice() };

		/// <summary>
		/// Buffer size passed to Cvb.Utilities.GetCVBVersion.
		/// </summary>
		private const int MaxPathLength = 260;

		/// <summary>
		/// Registers PvDotNet and PvGUIDotNet with GACResolver.AddLoader, each with version 0.0,
		/// once per process before any instance uses those assemblies.
		/// </summary>
		static GigeVisionSource()
		{
			List<string> assemblyNames = new List<string>();
			assemblyNames.Add("PvDotNet");
			assemblyNames.Add("PvGUIDotNet");
			Dictionary<string, Version> loaders = new Dictionary<string, Version>();
			foreach (string assemblyName in assemblyNames)
			{
				loaders.Add(assemblyName, new Version(0, 0));
			}
			GACResolver.AddLoader(loaders);
		}

		#endregion

		#region fields

		private GigECamera _selectedCam;

		private ulong _macAddress;

		/// <summary>
		/// -1 means no device number; SelectedCamera and UpdateSettings fall back to it when no
		/// camera is selected.
		/// </summary>
		private int _deviceNr = -1;

		private string _loadDataFormat;

		private decimal _frameTimeout;

		private bool _withTimeout;

		private bool _useDynamicMulticastSettings;

		private string _multicastIPAddress;

		private int _multicastPort;

		private BitrateControlTypeInfo _bitRateControl;

		private bool _useDirect3D;

		private EncTypeInfo _encType;

		/// <summary>
		/// Starts at 7, the top of PerformanceLimits, until LoadSettings sets it.
		/// </summary>
		private int _targetUsage = 7;

		private int _asyncDepth;

		private bool _useTurboDrive;

		private int _nvDeviceIdx = 0;

		private PresetInfo _nvPreset;

		private bool _nvCustomizedPreset;

		private int _nvBitrate;

		private int _nvMaxBitrate;

		private int _nvGopSize;

		private BitrateControlTypeInfo _nvBitrateControl;

		/// <summary>
		/// 0 when idle and 1 while a search runs; changed only through Interlocked.Exchange so two
		/// callers cannot both start a search.
		/// </summary>
		private int iSearchingCams = 0;

		private SdkImplementation _sdkImpl = SdkImplementation.EncoderLibDc;

		private bool _dcfFileHostIsLocal = true;

		private bool _dcfFileHostCanBeRemote = false;

		private GigESDK _activeGigESdk;

		private GigEVisionControl control;

		#endregion

		/// <summary>
		/// Setting a camera copies its identity into LoadDataFormat/MacAddress/DeviceNr; setting
		/// null only resets DeviceNr to -1.
		/// </summary>
		public GigECamera SelectedCamera
		{
			get
			{
				return _selectedCam;
			}
			set
			{
				_selectedCam = value;
				// A camera without DeviceData is treated like null: only DeviceNr is reset.
				if (_selectedCam != null && _selectedCam.DeviceData != null)
				{
					// File grabbers have no real MAC: the file location becomes the data format, a
					// fixed MAC value is stored and the vendor is overwritten.
					if (_selectedCam.IsFileGabber)
					{
						LoadDataFormat = _selectedCam.FileLocation;
						suppressMacAddressPropertyChanged = true;
						MacAddress = 281474976710655uL;
						_selectedCam.DeviceData.CameraVendor = "FILEGRAB";
						suppressMacAddressPropertyChanged = false;
					}
					else
					{
						// The suppress flag stops the MacAddress setter from clearing
						// SelectedCamera, which would undo the selection being made here.
						MacAddressConverter macAddressConverter = new MacAddressConverter();
						suppressMacAddressPropertyChanged = true;
						try
						{
							MacAddress = (ulong)macAddressConverter.ConvertFrom((ITypeDescriptorContext)null, (System.Globalization.CultureInfo)null, (object)_selectedCam.DeviceData.MACAddress);
						}
						finally
						{
							suppressMacAddressPropertyChanged = false;
						}
					}
					DeviceNr = _selectedCam.DeviceNr;
				}
				else
				{
					DeviceNr = -1;
				}
			}
		}

		/// <summary>
		/// A MAC typed by the user, with the flag unset, clears SelectedCamera, so the MAC and the
		/// selected camera never disagree.
		/// </summary>
		[TypeConverter(typeof(MacAddressConverter))]
		public ulong MacAddress
		{
			get
			{
				return _macAddress;
			}
			set
			{
				if (_macAddress != value)
				{
					if (!suppressMacAddressPropertyChanged)
					{
						SelectedCamera = null;
					}
					_macAddress = value;
					RaisePropertyChanged("MacAddress");
				}
			}
		}

		public const string MacAddressPropName = "MacAddress";

		public int DeviceNr
		{
			get
			{
				return _deviceNr;
			}
			set
			{
				if (_deviceNr != value)
				{
					_deviceNr = value;
					RaisePropertyChanged("DeviceNr");
				}
			}
		}

		public const string DeviceNrPropName = "DeviceNr";

		/// <summary>
		/// The getter trims and maps null to empty, so readers never see surrounding spaces, even
		/// though the raw value is stored as set.
		/// </summary>
		public string LoadDataFormat
		{
			get
			{
				if (_loadDataFormat == null)
				{
					return string.Empty;
				}
				return _loadDataFormat.Trim();
			}
			set
			{
				if (_loadDataFormat != value)
				{
					_loadDataFormat = value;
					RaisePropertyChanged("LoadDataFormat");
				}
			}
		}

		public const string LoadDataFormatPropName = "LoadDataFormat";

		/// <summary>
		/// Seconds as a decimal. A change also derives WithTimeout (true when above 0) and writes
		/// the field directly, so the WithTimeout setter logic is bypassed.
		/// </summary>
		public decimal FrameTimeout
		{
			get
			{
				return _frameTimeout;
			}
			set
			{
				if (_frameTimeout != value)
				{
					_frameTimeout = value;
					RaisePropertyChanged("FrameTimeout");
					_withTimeout = _frameTimeout > 0m;
					RaisePropertyChanged("WithTimeout");
				}
			}
		}

		public const string FrameTimeoutPropName = "FrameTimeout";

		/// <summary>
		/// Turning the switch off zeroes FrameTimeout. Turning it on keeps the current value, which
		/// may still be 0, so the timeout value must be set separately.
		/// </summary>
		public bool WithTimeout
		{
			get
			{
				return _withTimeout;
			}
			set
			{
				if (_withTimeout != value)
				{
					_withTimeout = value;
					RaisePropertyChanged("WithTimeout");
					if (!_withTimeout)
					{
						_frameTimeout = 0m;
					}
					RaisePropertyChanged("FrameTimeout");
				}
			}
		}

		public const string WithTimeoutPropName = "WithTimeout";

		public bool IsSlave
		{
			get;
			private set;
		}

		[TypeConverter(typeof(BoolInverter))]
		public bool UseDynamicMulticastSettings
		{
			get
			{
				return _useDynamicMulticastSettings;
			}
			set
			{
				if (_useDynamicMulticastSettings != value)
				{
					_useDynamicMulticastSettings = value;
					RaisePropertyChanged("UseDynamicMulticastSettings");
				}
			}
		}

		public string MulticastIPAddress
		{
			get
			{
				return _multicastIPAddress;
			}
			set
			{
				if (_multicastIPAddress != value)
				{
					_multicastIPAddress = value;
					RaisePropertyChanged("MulticastIPAddress");
				}
			}
		}

		public int MulticastPort
		{
			get
			{
				return _multicastPort;
			}
			set
			{
				if (_multicastPort != value)
				{
					_multicastPort = value;
					RaisePropertyChanged("MulticastPort");
				}
			}
		}

		public BitrateControlTypeInfo BitRateControl
		{
			get
			{
				return _bitRateControl;
			}
			set
			{
				if (_bitRateControl != value)
				{
					_bitRateControl = value;
					RaisePropertyChanged("BitRateControl");
				}
			}
		}

		public const string BitRateControlPropName = "BitRateControl";

		public bool UseDirect3D
		{
			get
			{
				return _useDirect3D;
			}
			set
			{
				if (_useDirect3D != value)
				{
					_useDirect3D = value;
					RaisePropertyChanged("UseDirect3D");
				}
			}
		}

		public const string UseDirect3DPropName = "UseDirect3D";

		public EncTypeInfo EncType
		{
			get
			{
				return _encType;
			}
			set
			{
				if (_encType != value)
				{
					_encType = value;
					RaisePropertyChanged("EncType");
				}
			}
		}

		public int TargetUsage
		{
			get
			{
				return _targetUsage;
			}
			set
			{
				if (_targetUsage != value)
				{
					_targetUsage = value;
					RaisePropertyChanged("TargetUsage");
				}
			}
		}

		public const string TargetUsagePropName = "TargetUsage";

		public int AsyncDepth
		{
			get
			{
				return _asyncDepth;
			}
			set
			{
				if (_asyncDepth != value)
				{
					_asyncDepth = value;
					RaisePropertyChanged("AsyncDepth");
				}
			}
		}

		public const string AsyncDepthPropName = "AsyncDepth";

		public bool UseTurboDrive
		{
			get
			{
				return _useTurboDrive;
			}
			set
			{
				if (_useTurboDrive != value)
				{
					_useTurboDrive = value;
					RaisePropertyChanged("UseTurboDrive");
				}
			}
		}

		public int NvidiaDeviceIdx
		{
			get
			{
				return _nvDeviceIdx;
			}
			set
			{
				if (_nvDeviceIdx != value)
				{
					_nvDeviceIdx = value;
					RaisePropertyChanged("NvidiaDeviceIdx");
				}
			}
		}

		public PresetInfo NvidiaPreset
		{
			get
			{
				return _nvPreset;
			}
			set
			{
				if (_nvPreset != value)
				{
					_nvPreset = value;
					RaisePropertyChanged("NvidiaPreset");
				}
			}
		}

		public bool NvidiaCustomizedPreset
		{
			get
			{
				return _nvCustomizedPreset;
			}
			set
			{
				if (_nvCustomizedPreset != value)
				{
					_nvCustomizedPreset = value;
					RaisePropertyChanged("NvidiaCustomizedPreset");
				}
			}
		}

		public int NvidiaBitrate
		{
			get
			{
				return _nvBitrate;
			}
			set
			{
				if (_nvBitrate != value)
				{
					_nvBitrate = value;
					RaisePropertyChanged("NvidiaBitrate");
				}
			}
		}

		public int NvidiaMaxBitrate
		{
			get
			{
				return _nvMaxBitrate;
			}
			set
			{
				if (_nvMaxBitrate != value)
				{
					_nvMaxBitrate = value;
					RaisePropertyChanged("NvidiaMaxBitrate");
				}
			}
		}

		public int NvidiaGopSize
		{
			get
			{
				return _nvGopSize;
			}
			set
			{
				if (_nvGopSize != value)
				{
					_nvGopSize = value;
					RaisePropertyChanged("NvidiaGopSize");
				}
			}
		}

		public BitrateControlTypeInfo NvidiaBitrateControl
		{
			get
			{
				return _nvBitrateControl;
			}
			set
			{
				if (_nvBitrateControl != value)
				{
					_nvBitrateControl = value;
					RaisePropertyChanged("NvidiaBitrateControl");
				}
			}
		}

		[TypeConverter(typeof(BoolInverter))]
		public bool IsSearchingCams => iSearchingCams == 1;

		public const string IsSearchingCamsPropName = "IsSearchingCams";

		/// <summary>
		/// Raises IsSearchingCams only when a control is attached. The call goes through
		/// control.SafeInvoke with this same method, and when that reports it did not handle it,
		/// the change is raised here directly.
		/// </summary>
		private void RaiseSearchingCams()
		{
			if (control != null)
			{
				bool handled = false;
				control.SafeInvoke(new Action(RaiseSearchingCams), out handled);
				if (!handled)
				{
					RaisePropertyChanged("IsSearchingCams");
				}
			}
		}

		public SdkImplementation SdkImpl
		{
			get
			{
				return _sdkImpl;
			}
			set
			{
				if (_sdkImpl != value)
				{
					_sdkImpl = value;
					RaisePropertyChanged("SdkImpl");
				}
			}
		}

		public const string SdkImplPropName = "SdkImpl";

		public bool DcfFileHostIsLocal
		{
			get
			{
				return _dcfFileHostIsLocal;
			}
			set
			{
				if (_dcfFileHostIsLocal != value)
				{
					_dcfFileHostIsLocal = value;
					RaisePropertyChanged("DcfFileHostIsLocal");
					RaisePropertyChanged("DcfFileHost");
				}
			}
		}

		public const string DcfFileHostIsLocalPropName = "DcfFileHostIsLocal";

		/// <summary>
		/// Display text for where the config file is read from; the file type text follows
		/// ActiveGigESdk and stays empty for any other SDK value.
		/// </summary>
		public string DcfFileHost
		{
			get
			{
				string formatString = string.Empty;
				switch (ActiveGigESdk)
				{
					case GigESDK.CVB:
						formatString = Resources.GigeVisionConfig_OpenFileFilter_GCS;
						break;
					case GigESDK.MIL:
						formatString = Resources.GigeVisionConfig_OpenFileFilter_DCF;
						break;
					case GigESDK.EBUS:
						formatString = Resources.GigeVisionConfig_OpenFileFilter_PVCFG;
						break;
				}
				// The local case needs no server name; the remote case names the configured
				// server.
				if (DcfFileHostIsLocal)
				{
					return string.Format(Resources.GigeVisionConfig_FileOnLocalHost, formatString);
				}
				string serverDescription = null;
				if (CamConfigVm != null)
				{
					serverDescription = CamConfigVm.ServerConfigVm.ServerName;
				}
				else
				{
					serverDescription = "garreNix server";
				}
				return string.Format(Resources.GigeVisionConfig_FileOnServer, formatString, serverDescription);
			}
		}

		public const string DcfFileHostPropName = "DcfFileHost";

		[TypeConverter(typeof(LayoutControlItemVisibilityConverter))]
		public bool DcfFileHostCanBeRemote
		{
			get
			{
				return _dcfFileHostCanBeRemote;
			}
			set
			{
				if (_dcfFileHostCanBeRemote != value)
				{
					_dcfFileHostCanBeRemote = value;
					RaisePropertyChanged("DcfFileHostCanBeRemote");
				}
			}
		}

		public const string DcfFileHostCanBeRemotePropName = "DcfFileHostCanBeRemote";

		public GigESDK ActiveGigESdk
		{
			get
			{
				return _activeGigESdk;
			}
			private set
			{
				if (_activeGigESdk != value)
				{
					_activeGigESdk = value;
					RaisePropertyChanged("ActiveGigESdk");
				}
			}
		}

		/// <summary>
		/// Raw Cvb node map handle as a number, or -1 while LoadGenICamProps has not succeeded or
		/// DisposeGenICamProps has run.
		/// </summary>
		public long NodeMap
		{
			get
			{
				if (nodeMap != null)
				{
					return nodeMap.Handle.ToInt64();
				}
				return -1L;
			}
		}

		public object EBUSDev
		{
			get
			{
				return ebusDev;
			}
		}

		public object EBUSStream
		{
			get
			{
				return ebusStream;
			}
		}

		/// <summary>
		/// Bound list of Nvidia devices; it holds clones, so edits never touch cachedNvDevices.
		/// NvidiaDeviceIdx indexes into it.
		/// </summary>
		public BindingList<NvDevice> NvDevices { get; private set; }

#pragma warning disable CS0414 // Field is assigned but its value is never used
		/// <summary>
		/// Set only inside the SelectedCamera setter while it writes MacAddress.
		/// </summary>
		private bool suppressMacAddressPropertyChanged = false;

		/// <summary>
		/// Result of UpdateDigitizerConfiguration from the last UpdateSettings; returned by
		/// SettingsContentChanged.
		/// </summary>
		private bool bDcfContentChanged = false;

		/// <summary>
		/// Keyed by MAC as ulong and filled from discovery results. Entries are removed when a load
		/// fails, so the next attempt rediscovers.
		/// </summary>
		private Dictionary<ulong, string> cacheAccessTokens = new Dictionary<ulong, string>();
		private Dictionary<ulong, string> cacheIPAddresses = new Dictionary<ulong, string>();

		// Resources initialized by LoadGenICamProps
		private SharedImg img;

		/// <summary>
		/// Both img and nodeMap are set by CreateCvbImage and released together by
		/// DisposeGenICamProps.
		/// </summary>
		private SharedNodeMap nodeMap;

		// Resources initialized by LoadeBUSGenICamProps
		private object ebusDev;

		private object ebusStream;
		#region Constructor
		/// <summary>
		/// ActiveGigESdk and IsSlave are read from the config here so bindings see them before
		/// Init; the cast fails for any other config type.
		/// </summary>
		public GigeVisionSource(CameraSourceConfig camSourceConfig)
			: base(camSourceConfig, typeof(CGigECamSourceConfig))
		{
			ActiveGigESdk = ((CGigECamSourceConfig)camSourceConfig).ActiveGigESDK;
			IsSlave = ((CGigECamSourceConfig)camSourceConfig).IsSlave;
			NvDevices = new BindingList<NvDevice>();
		}

		/// <summary>
		/// Order matters: settings load first so discovery and the MIL check see a populated view
		/// model. If configControl is not a GigEVisionControl, only base.Init runs.
		/// </summary>
		public override async void Init(Control configControl, bool bIsNew)
		{
			base.Init(configControl, bIsNew);

			GigEVisionControl gcv = configControl as GigEVisionControl;
			if (gcv == null)
				return;
			control = gcv;

			LoadSettings((CGigECamSourceConfig)CamSourceConfig, bIsNew);
			LoadGigECVBVersion();
			LoadGigEEBUSInstalled();
			// The camera search finishes before the MIL check starts. The MIL result is then
			// applied after the await, back on the caller's context.
			await LoadGigeCamsInit();

			MilAssemblyData data = await Task.Run(new Func<MilAssemblyData>(LoadMilAssemblyData));
			LoadMilAssemblyDataFinished(data);
		}
		#endregion

		/// <summary>
		/// Runs on a thread-pool thread; returns null on any exception, which
		/// LoadMilAssemblyDataFinished ignores.
		/// </summary>
		MilAssemblyData LoadMilAssemblyData()
		{
			try
			{
				MilAssemblyData data = new MilAssemblyData();
				data.IsInstalled = false;
				string MilPath;
				if (MilAssembly.IsMILInstalled(out MilPath))
				{
					data.IsInstalled = true;
					data.Directory = MilPath;
				}
				return data;
			}
			catch (Exception ex)
			{
				Utility.Logging.HandleSilent(ex, "GigeVisionSource LoadMilAssemblyData");
				return null;
			}
		}

		/// <summary>
		/// Skips silently when data is null or the view model chain is not wired; exceptions from
		/// SetMatroxPaths are swallowed.
		/// </summary>
		void LoadMilAssemblyDataFinished(MilAssemblyData data)
		{
			try
			{
				if (data != null && data != null && CamConfigVm != null && CamConfigVm.ServerConfigVm != null)
				{
					CamConfigVm.ServerConfigVm.SetMatroxPaths(data);
				}
			}
			catch (Exception)
			{ }
		}

		private void LoadGigECVBVersion()
		{
			if (!CCvbGigECamSourceConfig.IsCVBInstalled())
				return;
			CamConfigVm?.ServerConfigVm?.SetCVBVersion(GetGigECVBVersion());
		}

		/// <summary>
		/// Splits the dotted version text into numbers, e.g. "13.4.1" gives {13, 4, 1}. Returns
		/// null when the query fails.
		/// </summary>
		private int[] GetGigECVBVersion()
		{
			string VersionInfo = string.Empty;
			if (Cvb.Utilities.GetCVBVersion(out VersionInfo, MaxPathLength))
			{
				// RemoveEmptyEntries drops empty parts, so "13..4" gives {13, 4}, not three
				// entries.
				string[] versionParts = VersionInfo.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
				int[] versionNr = new int[versionParts.Length];
				for (int i = 0; i < versionParts.Length; ++i)
				{
					int tmp;
					// A part that does not parse becomes 0, so "13.x" gives {13, 0}.
					int.TryParse(versionParts[i], out tmp);
					versionNr[i] = tmp;
				}
				return versionNr;
			}
			return null;
		}

		private void LoadGigEEBUSInstalled()
		{
			CamConfigVm?.ServerConfigVm?.LoadEBUSInstalled();
		}

		public async Task LoadGigeCamsInit()
		{
			await LoadGigeCamerasAsync(false);
		}

		/// <summary>
		/// Starts a search only if none is running; a concurrent call returns at once without
		/// waiting for the running search. The flag is cleared in LoadGigeGrabbers.
		/// </summary>
		public async Task LoadGigeCamerasAsync(bool bEnsureServiceRunning)
		{
			if (Interlocked.Exchange(ref iSearchingCams, 1) == 0)
			{
				RaiseSearchingCams();
				LoadGigeGrabbers(await Task<LoadGigeDataResult>.Factory.StartNew(GetGigEGrabbers, (object)bEnsureServiceRunning));
			}
		}

		/// <summary>
		/// Worker-thread part of the search. state is the boxed bEnsureServiceRunning. Every
		/// exception becomes a failed result, so the caller always gets a value and the search flag
		/// is always reset.
		/// </summary>
		private LoadGigeDataResult GetGigEGrabbers(object state)
		{
			try
			{
				Guid guid = Guid.Empty;
				int port = 0;
				try
				{
					// The management client is opened only to read the diagnostics port and is
					// cleared in finally even if the port query throws.
					guid = DuplexClientFactory.InitCCManagementClient(CamConfigVm.ServerConfigVm.ServerName, new EmptyServerManagementCallback());
					port = CCManagementDuplexClientFactory.GetGigEDiagnosticsPort(guid);
				}
				catch (Exception)
				{
					// -1 marks an unreachable server and triggers the service wait below when
					// bEnsureServiceRunning is set.
					port = -1;
				}
				finally
				{
					if (guid != Guid.Empty)
					{
						DuplexClientFactory.ClearClient(guid);
					}
				}
				// Waiting happens only when requested and no port was found; a stopped service
				// fails at once rather than being waited for.
				if ((Boolean)state && port <= 0)
				{
					if (!CamConfigVm.ServerConfigVm.ServiceRunning)
						throw new Exception(Resources.GigeVisionConfig_ServiceNotRunning);

					// Polls every 500 ms and throws on the 21st failed check, i.e. after 20
					// sleeps, about 10 seconds.
					int counter = 0;
					while (!CamConfigVm.ServerConfigVm.CaptureStatus.CheckRunStatus(ServerRunState.Running, CamConfigVm.ServerConfigVm.ServerIsV4))
					{
						if (counter++ >= 20)
							throw new Exception(Resources.GigeVisionConfig_ServiceNotRunning);
						Thread.Sleep(500);
					}
				}

				// The port obtained above, which may be -1 or 0, is passed on as is.
				var gigecams = CamConfigVm.ServerConfigVm.GetGigECameras(port);

				return new LoadGigeDataResult(gigecams);
			}
			catch (Exception ex)
			{
				Utility.Logging.HandleSilent(ex, "GigeVisionSource GetGigEGrabbers");
				return new LoadGigeDataResult(ex.Message);
			}
		}

		/// <summary>
		/// Runs on the awaiting context. The control gets the result even on failure, so it can
		/// show the error; the finally always clears the search flag and raises the change.
		/// </summary>
		private void LoadGigeGrabbers(LoadGigeDataResult result)
		{
			try
			{
				if (control != null)
				{
					control.InitDiscoveredCams(result);
				}

				if (result.Cams != null)
				{
					foreach (GigECamera cam in result.Cams)
					{
						// Cameras without a MAC are shown but not cached, since the caches are
						// keyed by MAC.
						if (!string.IsNullOrWhiteSpace(cam.DeviceData.MACAddress))
						{
							ulong macAddress = (ulong)new MacAddressConverter().ConvertFrom(cam.DeviceData.MACAddress);
							cacheAccessTokens[macAddress] = cam.DeviceData.AccessToken;
							cacheIPAddresses[macAddress] = cam.DeviceData.IPAddress;
						}
					}
				}
			}
			finally
			{
				Interlocked.Exchange(ref iSearchingCams, 0);
				RaiseSearchingCams();
			}
		}

		/// <summary>
		/// Does nothing when the config or its EncConfig is missing. Otherwise it rebuilds
		/// NvDevices from the shared cache, then copies every stored value into the properties.
		/// </summary>
		private void LoadSettings(CGigECamSourceConfig source, bool isNew)
		{
			if (source == null || source.EncConfig == null)
				return;

			List<NvDevice> devs = null;
			lock (nvDevicesLock)
			{
				// Copies the shared list under the lock so the worker task can replace it while
				// this loop runs.
				devs = cachedNvDevices.ToList();
			}
			NvDevices.Clear();
			foreach (var dev in devs)
			{
				var n = NvDevices.AddNew();
				// clone to have independent items
				dev.CloneTo(n);
				NvDevices.EndNew(NvDevices.IndexOf(n));
			}

			// add the device based on the id
			var sel = new NvDevice();
			// The stored Nvidia device is added if the cache lacks it. IndexOf then finds it by
			// NvDevice equality, so the saved choice survives even when the device list is empty.
			sel.LoadFromId(source.EncConfig.NvidiaDeviceId);
			if (!NvDevices.Contains(sel))
			{
				var n = NvDevices.AddNew();
				sel.CloneTo(n);
				NvDevices.EndNew(NvDevices.IndexOf(n));
			}
			NvidiaDeviceIdx = NvDevices.IndexOf(sel);

			// Starts the background refresh; its result replaces the list later through
			// UpdateNvDevices.
			QueryNvDevices();

			this.ActiveGigESdk = source.ActiveGigESDK;
			this.MacAddress = source.CameraMAC;
			this.DeviceNr = source.DeviceNumber;
			this.UseDynamicMulticastSettings = source.UseDynamicMulticastSettings;
			this.MulticastIPAddress = source.MulticastIPAddress;
			this.MulticastPort = source.MulticastPort;
			// Inverse of the mapping in UpdateSettings: a stored true loads back as local, and a
			// source that cannot be remote is always local.
			this.DcfFileHostIsLocal = source.LoadDcfOnRemoteClient || !DcfFileHostCanBeRemote;
			this.LoadDataFormat = source.Dataformat;
			// Stored milliseconds are checked against 100..300000 and divided by 1000, e.g. 2500
			// ms gives 2.5 seconds.
			this.FrameTimeout = (decimal)source.FrameTimeout.CheckSpinValue((int)(TimeoutLimits[0] * 1000), (int)(TimeoutLimits[1] * 1000)) / 1000;
			this.SdkImpl = source.EncConfig.Impl;
			this.UseTurboDrive = source.UseTurboDrive;
			this.UseDirect3D = source.EncConfig.UseDirect3D;
			this.NvidiaPreset = new PresetInfo(source.EncConfig.NvidiaPreset);
			this.NvidiaCustomizedPreset = source.EncConfig.NvidiaCustomizedPreset;
			// DontCare is shown as ConstBitrate, so the bitrate choice always has a concrete
			// value.
			BitrateControlType bitControl = source.EncConfig.BitrateControl;
			if (bitControl == BitrateControlType.DontCare)
				bitControl = BitrateControlType.ConstBitrate;
			// Only one encoder family is loaded from the config; the other family's fields get
			// fixed defaults, so switching encoder in the form starts from known values.
			if (source.EncConfig.EncType == EncoderType.NVIDIA_NvEnc)
			{
				this.NvidiaGopSize = source.GopSize.CheckSpinValue(GopSizeLimits);
				this.NvidiaBitrate = source.EncConfig.Bitrate.CheckSpinValue(BitrateLimits);
				this.NvidiaBitrateControl = new BitrateControlTypeInfo(bitControl);
				this.NvidiaMaxBitrate = source.EncConfig.NvidiaMaxBitrate.CheckSpinValue(MaxBitrateLimits);

				this.GopSize = 30;
				this.AvgBitRate = 2000;
				this.BitRateControl = new BitrateControlTypeInfo(BitrateControlType.ConstBitrate);
				this.AsyncDepth = 4;
				this.TargetUsage = 7;
			}
			else
			{
				this.GopSize = source.GopSize.CheckSpinValue(GopSizeLimits);
				// A new source starts at 2000 instead of the stored bitrate.
				if (isNew)
				{
					this.AvgBitRate = 2000; //Default 2000
				}
				else
				{
					this.AvgBitRate = source.EncConfig.Bitrate.CheckSpinValue(BitrateLimits);
				}
				this.BitRateControl = new BitrateControlTypeInfo(bitControl);
				this.AsyncDepth = source.EncConfig.AsyncDepth.CheckSpinValue(AsyncDepthLimits);
				this.TargetUsage = source.EncConfig.TargetUsage.CheckSpinValue(PerformanceLimits);

				this.NvidiaGopSize = 30;
				this.NvidiaBitrate = 2000;
				this.NvidiaBitrateControl = new BitrateControlTypeInfo(BitrateControlType.ConstBitrate);
				this.NvidiaMaxBitrate = 10000;
			}
			// EncType is set last and the control is switched to match it, after all values it
			// shows are in place.
			this.EncType = new EncTypeInfo(source.EncConfig.EncType);
			control?.SwitchEncoderControl(this.EncType.Value);
		}

		/// <summary>
		/// Writes the properties back into the config object and then calls base.UpdateSettings.
		/// EncConfig is created if missing.
		/// </summary>
		public override void UpdateSettings()
		{
			CGigECamSourceConfig cSource = (CGigECamSourceConfig)CamSourceConfig;
			if (cSource.EncConfig == null)
				cSource.EncConfig = new EncoderConfig();

			cSource.CameraMAC = this.MacAddress;
			// The device number is stored only with a selected camera; a MAC entered by hand is
			// saved with -1.
			if (_selectedCam != null)
			{
				cSource.DeviceNumber = this.DeviceNr;
			}
			else
			{
				cSource.DeviceNumber = -1;
			}
			cSource.UseDynamicMulticastSettings = this.UseDynamicMulticastSettings;
			cSource.MulticastIPAddress = this.MulticastIPAddress;
			cSource.MulticastPort = this.MulticastPort;
			cSource.Dataformat = this.LoadDataFormat;
			// Captured before the other fields are written; SettingsContentChanged reports it.
			bDcfContentChanged = cSource.UpdateDigitizerConfiguration();

			// True only when local was chosen and remote is possible; LoadSettings turns it back
			// into DcfFileHostIsLocal.
			cSource.LoadDcfOnRemoteClient = this.DcfFileHostIsLocal && this.DcfFileHostCanBeRemote;
			// Seconds back to milliseconds, truncated, e.g. 2.5004 gives 2500.
			cSource.FrameTimeout = (int)(FrameTimeout * 1000);
			cSource.UseTurboDrive = this.UseTurboDrive;

			cSource.EncConfig.Impl = this.SdkImpl;
			cSource.EncConfig.TargetUsage = this.TargetUsage;
			cSource.EncConfig.AsyncDepth = this.AsyncDepth;
			cSource.EncConfig.UseDirect3D = this.UseDirect3D;
			// Stores the device ID, not the list index, since the list order can change between
			// refreshes.
			cSource.EncConfig.NvidiaDeviceId = this.NvDevices[this.NvidiaDeviceIdx].ID;
			cSource.EncConfig.NvidiaPreset = this.NvidiaPreset.Value;
			cSource.EncConfig.NvidiaMaxBitrate = this.NvidiaMaxBitrate;
			cSource.EncConfig.NvidiaCustomizedPreset = this.NvidiaCustomizedPreset;
			cSource.EncConfig.EncType = this.EncType.Value;
			// None is never stored; it is saved as CPU_HEVC.
			if (cSource.EncConfig.EncType == EncoderType.None)
				cSource.EncConfig.EncType = EncoderType.CPU_HEVC;
			if (cSource.EncConfig.EncType == EncoderType.NVIDIA_NvEnc)
			{
				cSource.EncConfig.BitrateControl = this.NvidiaBitrateControl.Value;
				cSource.GopSize = this.NvidiaGopSize;
				cSource.EncConfig.Bitrate = this.NvidiaBitrate;
			}
			else
			{
				cSource.EncConfig.BitrateControl = this.BitRateControl.Value;
				cSource.GopSize = this.GopSize;
				cSource.EncConfig.Bitrate = this.AvgBitRate;
			}

			// Only the Nvidia or the other family's rate, GOP and control values are saved,
			// matching the family chosen in LoadSettings.
			base.UpdateSettings();
		}

		public override bool SettingsContentChanged()
		{
			return bDcfContentChanged;
		}

		/// <summary>
		/// Local means a file dialog on this machine; otherwise the server's file browser is used.
		/// </summary>
		public void LoadDataFormatFromFile(GigESDK sdk)
		{
			if (DcfFileHostIsLocal)
			{
				LoadDataFormatLocal(sdk);
			}
			else
			{
				LoadDataFormatRemote(sdk);
			}
		}

		/// <summary>
		/// Shows an open-file dialog filtered for the SDK's file type. Cancel leaves LoadDataFormat
		/// unchanged; any error shows a message and clears it.
		/// </summary>
		private void LoadDataFormatLocal(GigESDK sdk)
		{
			string filter = string.Empty;
			string description = string.Empty;
			switch (sdk)
			{
				case GigESDK.EBUS:
					filter = Resources.GigeVisionConfig_OpenFileFilter_eBUS;
					description = Resources.GigeVisionConfig_OpenFileFilter_PVCFG;
					break;
				case GigESDK.CVB:
					filter = Resources.GigeVisionConfig_OpenFileFilter_CVB;
					description = Resources.GigeVisionConfig_OpenFileFilter_GCS;
					break;
				case GigESDK.MIL:
					filter = Resources.GigeVisionConfig_OpenFileFilter_MIL;
					description = Resources.GigeVisionConfig_OpenFileFilter_DCF;
					break;
			}

			try
			{
				// Requires a wired server view model; the throw is caught below, so the user sees
				// the error form.
				if (CamConfigVm?.ServerConfigVm == null)
				{
					throw new Exception("GigeVisionSource LoadDataFormatFromFile Unreferenced ServerConfigViewmodel");
				}

				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.Filter = filter;
					dlg.RestoreDirectory = true;

					string currentDataFormatFile = this.LoadDataFormat;
					// Starts the dialog at the current file's folder; a path FileInfo rejects is
					// only logged.
					if (!string.IsNullOrEmpty(currentDataFormatFile))
					{
						try
						{
							System.IO.FileInfo currentFileInfo = new System.IO.FileInfo(currentDataFormatFile);
							dlg.InitialDirectory = currentFileInfo.DirectoryName;
							dlg.FileName = currentDataFormatFile;
						}
						catch (Exception ex)
						{
							Utility.Logging.HandleSilent(ex, "GigeVisionSource LoadDataFormatFromFile getting FileInfo");
						}
					}

					if (dlg.ShowDialog() == DialogResult.OK)
					{
						LoadDataFormat = dlg.FileName;
					}
				}
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(string.Format(Resources.GigeVisionConfig_OpenFileFilter_Error, description), "GigeVisionSource LoadDataFormatFromFile");
				LoadDataFormat = string.Empty;
			}
		}

		/// <summary>
		/// Uses the server file browser with the SDK's filter list; for an SDK value not listed,
		/// filters stays null. Errors show a message and clear LoadDataFormat.
		/// </summary>
		private void LoadDataFormatRemote(GigESDK sdk)
		{
			List<ServerFileBrowseForm.FileSearchFilter> filters = null;
			string description = string.Empty;
			switch (sdk)
			{
				case GigESDK.EBUS:
					filters = PvcfgFileFilters;
					description = Resources.GigeVisionConfig_OpenFileFilter_PVCFG;
					break;
				case GigESDK.CVB:
					filters = GcsFileFilters;
					description = Resources.GigeVisionConfig_OpenFileFilter_GCS;
					break;
				case GigESDK.MIL:
					filters = DcfFileFilters;
					description = Resources.GigeVisionConfig_OpenFileFilter_DCF;
					break;
			}
			try
			{
				using (ServerFileBrowseForm dlg = new ServerFileBrowseForm((CamConfigVm?.ServerConfigVm).LiveServerVm, filters))
				{
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						LoadDataFormat = dlg.FileName;
					}
				}
			}
			catch (Exception ex)
			{
				ex.HandleWithErrorForm(string.Format(Resources.GigeVisionConfig_OpenFileFilter_Error, description), "GigeVisionSource LoadDataFormatRemote");
				LoadDataFormat = string.Empty;
			}
		}

		/// <summary>
		/// Adds IsSearchingCams to the base list, or to a new list when the base returns null.
		/// </summary>
		public override List<string> PropertyNamesToDiscard
		{
			get
			{
				List<string> propertyNamesToDiscard = base.PropertyNamesToDiscard ?? new List<string>();
				propertyNamesToDiscard.AddRange(new string[] { IsSearchingCamsPropName });
				return propertyNamesToDiscard;
			}
		}

		/// <summary>
		/// A local host or a server that is not V4 forces the local file host and disables the
		/// remote choice; otherwise the remote choice is enabled but the current selection is kept.
		/// </summary>
		public override void CamConfigVmUpdated()
		{
			RaisePropertyChanged("DcfFileHost");
			if (CamConfigVm.ServerConfigVm.IsLocalHost || !CamConfigVm.ServerConfigVm.ServerIsV4)
			{
				DcfFileHostIsLocal = true;
				DcfFileHostCanBeRemote = false;
			}
			else
			{
				DcfFileHostCanBeRemote = true;
			}
		}

		/// <summary>
		/// Queries the server's Nvidia cards on a worker task and blocks that task, not the caller,
		/// until the request completes.
		/// </summary>
		public void QueryNvDevices()
		{
			new TaskFactory().StartNew(() =>
			{
				var task = CamConfigVm.ServerConfigVm.LiveServerVm.DoRequest(new DiagnoseRequest(CCDiagnoseType.NvidiaGraphicsCards, -1));
				task.Wait();

				var list = task.Result;
				if (list != null && list.Count > 0)
				{
					// The first result element must be a List<NvDevice>; anything else leaves both
					// cache and UI unchanged.
					var devs = list[0] as List<NvDevice>;
					if (devs == null)
						return;
					// add the 'not present item'
					devs.Insert(0, new NvDevice());

					// save them for the future like they come from server
					lock (nvDevicesLock)
					{
						// The cache holds the list with the inserted item, so later LoadSettings
						// calls start from the same shape.
						cachedNvDevices = devs.ToList();
					}

					// update the UI
					UpdateNvDevices(devs);
				}
			});
		}

		/// <summary>
		/// Rebuilds NvDevices on the UI thread, marshalling itself with BeginInvoke when called
		/// from the worker.
		/// </summary>
		private void UpdateNvDevices(List<NvDevice> devices)
		{
			if (control != null && control.InvokeRequired)
			{
				control.BeginInvoke(new Action<List<NvDevice>>(UpdateNvDevices), devices);
				return;
			}

			// try to keep the selection based on IDs
			var id = new NvDevice();
			// The current selection is cloned before Clear so it can be found again by equality in
			// the new list.
			NvDevices[NvidiaDeviceIdx].CloneTo(id);

			NvDevices.Clear();
			foreach (var dev in devices)
			{
				var n = NvDevices.AddNew();
				dev.CloneTo(n);
				NvDevices.EndNew(NvDevices.IndexOf(n));
			}
			// A selection the server no longer reports is kept, renamed to NvDevice_Unknown, so
			// the saved ID is not silently changed.
			if (!NvDevices.Contains(id))
			{
				id.Name = NvDevice.NvDevice_Unknown;
				var n = NvDevices.AddNew();
				id.CloneTo(n);
				NvDevices.EndNew(NvDevices.IndexOf(n));
			}
			NvidiaDeviceIdx = NvDevices.IndexOf(id);
		}

		#region EBUS

		/// <summary>
		/// Connects a PvDeviceGEV by MAC and opens a PvStream to its IP. Returns false, with a
		/// message, if a device is already open or any step fails; a failed load releases whatever
		/// was opened.
		/// </summary>
		public bool LoadeBUSGenICamProps()
		{
			// Dropping the cached IP means the next load after this refusal reads or rediscovers
			// the address.
			if (ebusDev != null)
			{
				cacheIPAddresses.Remove(_macAddress);
				DialogForm.ShowException(Program.Base, "eBUS device is already loaded!");
				return false;
			}

			try
			{
				// The converter's dash-separated text is switched to colons, e.g.
				// 00-11-22-33-44-55 becomes 00:11:22:33:44:55.
				string mac = new MacAddressConverter().ConvertToString(this.MacAddress);
				mac = mac.Replace('-', ':');

				ebusDev = new PvDeviceGEV();

				(ebusDev as PvDeviceGEV).Connect(mac);

				string ipAddress = string.Empty;
				try
				{
					// The device's current IP comes as an integer, which IPAddress.Parse turns
					// into a dotted address; a success refreshes the cache.
					ipAddress = IPAddress.Parse((ebusDev as PvDevice).Parameters.GetIntegerValue("GevCurrentIPAddress").ToString()).ToString();
					cacheIPAddresses[MacAddress] = ipAddress;
				}
				catch (Exception)
				{
					// Fallback order: the cached IP from the last search, then a fresh eBUS
					// discovery.
					if (!cacheIPAddresses.TryGetValue(_macAddress, out ipAddress) || string.IsNullOrWhiteSpace(ipAddress))
					{
						ipAddress = DiscovereBUSDevice(mac);

					}
				}
				// With no address, the stream cannot be opened; the throw leads to cleanup and the
				// error dialog.
				if (string.IsNullOrWhiteSpace(ipAddress))
					throw new Exception($"IP address for {mac} could not be found");

				ebusStream = PvStream.CreateAndOpen(ipAddress);
			}
			catch (Exception ex)
			{
				// Cleanup runs before the message so a half-opened device is released even if the
				// dialog blocks.
				DisposeeBUSGenICamProps();
				if (ex is PvException)
				{
					var pvEx = (PvException)ex;
					DialogForm.ShowException(Program.Base, string.Format("An error occurred while loading the GenICam properties: ({0}) {1}", pvEx.Result.CodeString, pvEx.Result.Description));
				}
				else
				{
					DialogForm.ShowException(Program.Base, "An error occurred while loading the GenICam properties", ex, string.Empty);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Closes the stream before disconnecting the device. Errors are swallowed and the fields
		/// nulled, so a new load can always follow.
		/// </summary>
		public void DisposeeBUSGenICamProps()
		{
			PvStream stream = ebusStream as PvStream;
			if (stream != null)
			{
				try
				{
					if (stream.IsOpen)
					{
						stream.Close();
					}

					stream.Dispose();
				}
				catch (Exception)
				{
				}
				ebusStream = null;
			}

			PvDevice device = ebusDev as PvDevice;
			if (device != null)
			{
				try
				{
					if (device.IsConnected)
					{
						device.Disconnect();
					}

					device.Dispose();
				}
				catch (Exception)
				{
				}
				ebusDev = null;
			}
		}

		/// <summary>
		/// Walks every interface and device the eBUS system finds and returns the IP of the one
		/// with the given MAC, or empty.
		/// </summary>
		private string DiscovereBUSDevice(string mac)
		{
			PvSystem discoverSystem = null;
			try
			{
				discoverSystem = new PvSystem();
				discoverSystem.Find();
				for (uint i = 0; i < discoverSystem.InterfaceCount; ++i)
				{
					PvInterface interf = discoverSystem.GetInterface(i);
					for (uint j = 0; j < interf.DeviceCount; ++j)
					{
						var info = interf.GetDeviceInfo(j);
						if (info.Type == PvDeviceInfoType.GEV)
						{
							var gev = info as PvDeviceInfoGEV;
							if (gev != null)
							{
								// Every GEV device seen is cached by MAC, not only the match, so
								// later loads of other cameras can skip discovery.
								cacheIPAddresses[(ulong)new MacAddressConverter().ConvertFrom(gev.MACAddress)] = gev.IPAddress;
								if (mac.Equals(gev.MACAddress, System.StringComparison.OrdinalIgnoreCase))
								{
									return gev.IPAddress;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				string status = ex.Message;
				if (ex is PvException)
				{
					var expvEx = (PvException)ex;
					status = $"{expvEx.Result.CodeString} {expvEx.Result.Description}";
				}
				qualeliaLogger.LogFormat(Level.Exception, "GigeVisionSource DiscovereBUSDevice Exception occurred: {0}", status);
			}
			finally
			{
				try
				{
					discoverSystem?.Dispose();
				}
				catch
				{ }
			}
			// Reached when no device matched or discovery threw; the exception was only logged.
			return string.Empty;
		}
		#endregion

		#region CVB
		/// <summary>
		/// Opens a Cvb image and node map for the current MAC, trying the cached access token first
		/// and a fresh discovery second. Returns false, with a message, on every failure.
		/// </summary>
		public bool LoadGenICamProps()
		{
			if (img != null)
			{
				DialogForm.ShowException(Program.Base, "Image is already loaded!");
				return false;
			}

			string accessToken = string.Empty;
			// A stale token fails in CreateCvbImage, which removes it, so the next call goes to
			// discovery.
			if (cacheAccessTokens.TryGetValue(_macAddress, out accessToken) && !string.IsNullOrWhiteSpace(accessToken))
			{
				if (!CreateCvbImage(accessToken))
				{

					DialogForm.ShowException(Program.Base, "An error occurred while loading the GenICam properties");
					return false;
				}
				return true;
			}
			// Discover returns true with an empty token when nothing matched; that case is
			// reported below as camera not found.
			if (!Discover(out accessToken))
			{
				DialogForm.ShowException(Program.Base, "An error occurred while loading the GenICam properties");
				return false;
			}

			if (string.IsNullOrWhiteSpace(accessToken))
			{
				DialogForm.ShowException(Program.Base, "The camera could not be found.");
				return false;
			}
			if (!CreateCvbImage(accessToken))
			{
				DialogForm.ShowException(Program.Base, "An error occurred while loading the GenICam properties");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each step needs the one before: image from token, node map interface check, node map,
		/// GenICam check. Any failure releases img and nodeMap and returns false.
		/// </summary>
		private bool CreateCvbImage(string accessToken)
		{
			// Only a load failure removes the cached token; later failures keep it.
			if (!Image.LoadImageFile(accessToken, out img) || img == null)
			{
				cacheAccessTokens.Remove(_macAddress);
				qualeliaLogger.Log(Level.Exception, "GigeVisionSource CreateCvbImage Could not load the image");
				DisposeGenICamProps();
				return false;
			}

			if (!Cvb.Driver.INodeMapHandle.CanNodeMapHandle(img))
			{
				qualeliaLogger.Log(Level.Exception, "GigeVisionSource CreateCvbImage Image does not support the interface INodeMapHandle");
				DisposeGenICamProps();
				return false;
			}

			// A negative HRESULT means failure; it is converted for the log message.
			int nmhErr = Cvb.Driver.INodeMapHandle.NMHGetNodeMap(img, ref nodeMap);
			if (nmhErr < 0)
			{
				qualeliaLogger.LogFormat(Level.Exception, "GigeVisionSource CreateCvbImage Could not acquire the node map (error code: {0})", Error.CVC_ERROR_FROM_HRES(nmhErr));
				DisposeGenICamProps();
				return false;
			}

			if (!Cvb.GenApi.IsNodeMap(nodeMap))
			{
				qualeliaLogger.Log(Level.Exception, "GigeVisionSource CreateCvbImage Node map is not a GenICam node map");
				DisposeGenICamProps();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns false only when the discovery calls themselves fail. Success with an empty token
		/// means no interface held a device with this MAC.
		/// </summary>
		private bool Discover(out string accessToken)
		{
			accessToken = string.Empty;
			Cvb.Driver.ATLIST discoverList;
			int hres = Cvb.Driver.DeviceDiscovery.Discover(Cvb.Driver.DeviceDiscovery.Flags.Normal, out discoverList);
			if (hres < 0)
			{
				qualeliaLogger.LogFormat(Level.Exception, "GigeVisionSource Discover Discovery failed (error code: {0})", Error.CVC_ERROR_FROM_HRES(hres));
				return false;
			}

			int numEntries = 0;
			hres = Cvb.Driver.DeviceDiscovery.GetNumATEntries(discoverList, out numEntries);
			if (hres < 0)
			{
				qualeliaLogger.LogFormat(Level.Exception, "GigeVisionSource Discover Acquiring amount of entries failed (error code: {0})", Error.CVC_ERROR_FROM_HRES(hres));
				return false;
			}

			// An empty discovery counts as success with no token.
			if (numEntries == 0)
			{
				qualeliaLogger.Log(Level.Info, "GigeVisionSource Discover No entries found");
				return true;
			}

			const string Gev = "GEV";

			for (int i = 0; i < numEntries; i++)
			{
				string tlInterface = RetrieveInfo(discoverList, i, Cvb.Driver.DeviceDiscovery.InfoCommand.TLInterface);
				// Only GEV entries are searched. Subnet matching is disabled and broadcast replies
				// are allowed on each, so devices outside this host's subnet can answer.
				if (tlInterface.Equals(Gev))
				{
					Cvb.Driver.DeviceDiscovery.SetATFeature(
						discoverList, i, "TLInterface", "Cust::DisableSubnetMatch", "1");
					Cvb.Driver.DeviceDiscovery.SetATFeature(
						discoverList, i, "TLInterface", "Cust::AllowBroadcastDiscoveryResponse", "1");

					string interfaceName = RetrieveInfo(discoverList, i, Cvb.Driver.DeviceDiscovery.InfoCommand.InterfaceName);
					// Stops at the first interface that reports the MAC.
					if (DiscoverOnSingleInterface(interfaceName, out accessToken))
						break;
				}
			}
			return true;
		}

		private string RetrieveInfo(Cvb.Driver.ATLIST discoverList, int index, Cvb.Driver.DeviceDiscovery.InfoCommand cmd)
		{
			string output = string.Empty;
			Cvb.Driver.DeviceDiscovery.GetATEntryInfo(discoverList, index, cmd, ref output);
			return output;
		}

		/// <summary>
		/// Runs a compact discovery seeded with one interface name and returns the access token of
		/// the entry whose device ID equals _macAddress.
		/// </summary>
		private bool DiscoverOnSingleInterface(string seed, out string accessToken)
		{
			accessToken = string.Empty;
			Cvb.Driver.ATLIST discoverList;
			int hres = Cvb.Driver.DeviceDiscovery.Discover(
				seed,
				Cvb.Driver.DeviceDiscovery.Flags.CompactDiscovery
				 | Cvb.Driver.DeviceDiscovery.Flags.Normal, 0, out discoverList);

			if (hres < 0)
			{
				qualeliaLogger.LogFormat(Level.Exception, "GigeVisionSource DiscoverOnSingleInterface Discovery failed (error code: {0})", Error.CVC_ERROR_FROM_HRES(hres));
				return false;
			}

			int numEntries = 0;
			hres = Cvb.Driver.DeviceDiscovery.GetNumATEntries(discoverList, out numEntries);
			if (hres < 0)
			{
				qualeliaLogger.LogFormat(Level.Exception, "GigeVisionSource DiscoverOnSingleInterface Acquiring amount of entries failed (error code: {0})", Error.CVC_ERROR_FROM_HRES(hres));
				return false;
			}

			if (numEntries == 0)
			{
				return false;
			}

			for (var i = 0; i < numEntries; i++)
			{
				string mac = RetrieveInfo(discoverList, i, Cvb.Driver.DeviceDiscovery.InfoCommand.DeviceId);
				// An entry without a device ID ends the search of this interface, even if later
				// entries would match.
				if (string.IsNullOrWhiteSpace(mac))
				{
					return false;
				}

				// Compares as ulong, so the ID's text format does not matter as long as
				// MacAddressConverter accepts it.
				if ((ulong)new MacAddressConverter().ConvertFrom(mac) == _macAddress)
				{
					accessToken = RetrieveInfo(discoverList, i, Cvb.Driver.DeviceDiscovery.InfoCommand.AccessToken);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Disposes the node map before the image it was taken from and nulls both, so
		/// LoadGenICamProps can run again.
		/// </summary>
		public void DisposeGenICamProps()
		{
			if (nodeMap != null)
			{
				nodeMap.Dispose();
				nodeMap = null;
			}
			if (img != null)
			{
				img.Dispose();
				img = null;
			}
		}
		#endregion

		/// <summary>
		/// Turning on needs a Yes in the confirmation dialog; turning off is allowed without one.
		/// </summary>
		public bool AllowTurboDriveActivation()
		{
			if (UseTurboDrive)
			{
				// no need to prompt. The user is probably trying to turn this off if he turned it already on
				return true;
			}
			return DialogForm.ShowYesNo(Program.Base, Resources.GigeVisionConfig_TurboDrive, true, false) == ExtendedDialogResult.Yes;
		}

		/// <summary>
		/// Resets the Nvidia values to the defaults also used in LoadSettings.
		/// LOW_LATENCY_HIGH_PERFORMANCE then overrides the rate control to ConstQPMode.
		/// </summary>
		public void LoadPresetValues(NvPreset preset)
		{
			this.NvidiaBitrate = 2000;
			this.NvidiaBitrateControl = new BitrateControlTypeInfo(BitrateControlType.ConstBitrate);
			this.NvidiaGopSize = 30;
			this.NvidiaMaxBitrate = 10000;
			if (preset == NvPreset.LOW_LATENCY_HIGH_PERFORMANCE)
				this.NvidiaBitrateControl = new BitrateControlTypeInfo(BitrateControlType.ConstQPMode);
		}

		/// <summary>
		/// Same defaults as LoadPresetValues, with no preset exception.
		/// </summary>
		public void ResetPresetValues()
		{
			this.NvidiaBitrate = 2000;
			this.NvidiaBitrateControl = new BitrateControlTypeInfo(BitrateControlType.ConstBitrate);
			this.NvidiaGopSize = 30;
			this.NvidiaMaxBitrate = 10000;
		}
	}
}
