/*
 * View model for an Axis network camera's settings page, exposing the camera configuration as
 * bindable properties that raise change notifications. RefreshSettings copies values and the
 * camera's offered choices from the AxisSourceConfig into these properties, and UpdateSettings
 * writes the edited values back before the base class runs. ChallengeLogin pushes address and
 * credentials into the config and tests the login; InitSourceSettings loads defaults and caches
 * the capabilities that later gate PTZ and restarts. Both use configLock for that shared state.
 * The class also hands its resolution list to additional streams and runs device discovery, whose
 * worker events fill DiscoveredDevices and are passed on to attached monitors.
 */
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [System.Reflection.Obfuscation]
    public class AxisSource : BaseNetworkSource
    {
        /// <summary>
        /// Handed to CheckLoginWithTimeout in ChallengeLogin as the wait limit for the login check.
        /// </summary>
        private const int cameraCommunicationTimeout = 30000;
        /// <summary>
        /// Upper bound on the camera-number choices built in RefreshSettings, however many cameras
        /// the device reports.
        /// </summary>
        private const int maxAmountOfCams = 8;
        /// <summary>
        /// Cached capabilities. The value is null after ChallengeLogin until InitSourceSettings
        /// fills it again; while null, RestartCamera refuses and SupportPTZ is set false.
        /// </summary>
        private AxisCameraCapabilities cameraCapabilities;

        public static List<string> BitratePriorities { get; private set; }
        public static List<NetworkProtocolWrapper> NetworkProtocols { get; private set; }

        /// <summary>
        /// Coding formats dropped from the offered list by GetFilteredCodingFormats; matching is
        /// exact and case-sensitive, so "MJPEG" would not be filtered.
        /// </summary>
        private static string[] CodingFormatsToIgnore;

        static AxisSource()
        {
            CodingFormatsToIgnore = new string[] { "mjpeg", "jpeg", "bitmap" };

            // Builds the priority choices from a comma-separated resource string, trimming each
            // entry and dropping empty ones, e.g. "a, ,b" gives ["a","b"].
            BitratePriorities = Properties.Resources.AxisConfiguration_BitratePriorityDataSource.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .ToList();

            // Fixed transport choices offered for every Axis source, each paired with its display
            // caption.
            NetworkProtocols = new List<NetworkProtocolWrapper>()
            {
                new NetworkProtocolWrapper(NetworkProtocol.axrtpu, Resources.IPCamTransp_axrtpu),
                new NetworkProtocolWrapper(NetworkProtocol.rtsp, Resources.IPCamTransp_rtsp),
                new NetworkProtocolWrapper(NetworkProtocol.rtsphttp, Resources.IPCamTransp_rtsphttp),
                new NetworkProtocolWrapper(NetworkProtocol.rtsphttps, Resources.IPCamTransp_rtsphttps),
            };
        }

        /// <summary>
        /// Axis sources are always addressed over HTTP.
        /// </summary>
        protected override Util.AddressString.Protocol Protocol
        {
            get { return Util.AddressString.Protocol.HTTP; }
        }

        /// <summary>
        /// Property-name constants used in change notifications and in PropertyNamesToDiscard, so
        /// they must match the property names exactly.
        /// </summary>
        public const string ResolutionPropName = "Resolution";
        public const string ResolutionsAvailablePropName = "ResolutionsAvailable";
        public const string RotationsAvailablePropName = "RotationsAvailable";
        public const string RotationPropName = "Rotation";
        public const string CompressionPropName = "Compression";
        public const string CodingFormatsAvailablePropName = "CodingFormatsAvailable";
        public const string CodingFormatPropName = "CodingFormat";
        public const string VariableBitratePropName = "VariableBitrate";
        public const string BitratePriorityPropName = "BitratePriority";
        public const string EnableConstantBitrateControlsPropName = "EnableConstantBitrateControls";
        public const string NetworkTimeoutPropName = "NetworkTimeout";
        public const string CameraNrPropName = "CameraNr";
        public const string ShowTextPropName = "ShowText";
        public const string TitleTextPropName = "TitleText";
        public const string EnableCameraTitlePropName = "EnableCameraTitle";
        public const string ActualBitRatePropName = "ActualBitRate";
        public const string ActualFrameRatePropName = "ActualFrameRate";
        public const string ActualFrameRateTextPropName = "ActualFrameRateText";
        public const string ActualBitRateTextPropName = "ActualBitRateText";
        public const string ActualCountersVisiblePropName = "ActualCountersVisible";

        #region Fields

        private List<string> _resolutionsAvailable;
        private string _resolution;
        private List<int> _rotationsAvailable;
        private int _rotation;
        private int _compression;
        private bool _enableSettingsInput;
        private List<string> _codingFormatsAvailable;
        private string _codingFormat;

        private bool _enableWatchdog;
        private int _watchdogInterval;
        private int _watchdogThreshold;

        private bool _variableBitrate;
        private string _bitratePriority;
        private int _networkTimeout;
        private int _cameraNr;
        private bool _showText;
        private string _titleText;

        private AxisDevice _selectedDiscoveredDevice;

        #endregion Fields

        #region Properties

        public List<string> ResolutionsAvailable
        {
            get
            { return _resolutionsAvailable; }
            set
            {
                if (_resolutionsAvailable != value)
                {
                    _resolutionsAvailable = value;
                    RaisePropertyChanged(ResolutionsAvailablePropName);

                    // Each new resolution list is also pushed to the additional streams, so their
                    // resolution choices follow the main stream's.
                    PushResolutions(_resolutionsAvailable);
                }
            }
        }

        public string Resolution
        {
            get { return _resolution; }
            set
            {
                // While the base flag SuppressComboSetter is set, writes from bound combo boxes
                // are ignored and the stored value stays.
                if (SuppressComboSetter)
                    return;

                if (_resolution != value)
                {
                    _resolution = value;
                    RaisePropertyChanged(ResolutionPropName);
                }
            }
        }

        public List<int> RotationsAvailable
        {
            get
            { return _rotationsAvailable; }
            set
            {
                if (_rotationsAvailable != value)
                {
                    _rotationsAvailable = value;
                    RaisePropertyChanged(RotationsAvailablePropName);
                }
            }
        }

        public int Rotation
        {
            get { return _rotation; }
            set
            {
                if (SuppressComboSetter)
                    return;

                if (_rotation != value)
                {
                    _rotation = value;
                    RaisePropertyChanged(RotationPropName);
                }
            }
        }

        public int Compression
        {
            get { return _compression; }
            set
            {
                if (_compression != value)
                {
                    _compression = value;
                    RaisePropertyChanged(CompressionPropName);
                }
            }
        }

        public override bool EnableSettingsInput
        {
            get
            { return _enableSettingsInput; }
            set
            {
                if (_enableSettingsInput != value)
                {
                    _enableSettingsInput = value;
                    RaisePropertyChanged(EnableSettingsInputPropName);
                    // The two computed flags depend on this value, so their notifications are
                    // raised here as well.
                    RaisePropertyChanged(EnableConstantBitrateControlsPropName);
                    RaisePropertyChanged(EnableCameraTitlePropName);
                }
            }
        }

        public List<string> CodingFormatsAvailable
        {
            get
            { return _codingFormatsAvailable; }
            set
            {
                if (_codingFormatsAvailable != value)
                {
                    _codingFormatsAvailable = value;
                    RaisePropertyChanged(CodingFormatsAvailablePropName);
                }
            }
        }

        public string CodingFormat
        {
            get { return _codingFormat; }
            set
            {
                if (SuppressComboSetter)
                    return;

                if (_codingFormat != value)
                {
                    _codingFormat = value;
                    RaisePropertyChanged(CodingFormatPropName);
                }
            }
        }

        public bool EnableWatchdog
        {
            get { return _enableWatchdog; }
            set
            {
                if (_enableWatchdog != value)
                {
                    _enableWatchdog = value;
                    RaisePropertyChanged("EnableWatchdog");
                }
            }
        }

        public int WatchdogInterval
        {
            get { return _watchdogInterval; }
            set
            {
                if (_watchdogInterval != value)
                {
                    _watchdogInterval = value;
                    RaisePropertyChanged("WatchdogInterval");
                }
            }
        }

        public int WatchdogThreshold
        {
            get { return _watchdogThreshold; }
            set
            {
                if (_watchdogThreshold != value)
                {
                    _watchdogThreshold = value;
                    RaisePropertyChanged("WatchdogThreshold");
                }
            }
        }

        [TypeConverter(typeof(BoolInverter))]
        public bool VariableBitrate
        {
            get
            { return _variableBitrate; }
            set
            {
                if (_variableBitrate != value)
                {
                    _variableBitrate = value;
                    RaisePropertyChanged(VariableBitratePropName);
                    // EnableConstantBitrateControls is derived from this flag, so it is notified
                    // too.
                    RaisePropertyChanged(EnableConstantBitrateControlsPropName);
                }
            }
        }

        public string BitratePriority
        {
            get
            { return _bitratePriority; }
            set
            {
                if (_bitratePriority != value)
                {
                    _bitratePriority = value;
                    RaisePropertyChanged(BitratePriorityPropName);
                }
            }
        }

        /// <summary>
        /// Constant-bitrate inputs are editable only when input is enabled and variable bitrate is
        /// off.
        /// </summary>
        public bool EnableConstantBitrateControls
        {
            get
            { return _enableSettingsInput && !_variableBitrate; }
        }

        /// <summary>
        /// Held in seconds here; the config stores milliseconds, and RefreshSettings and
        /// UpdateSettings convert between the two.
        /// </summary>
        public int NetworkTimeout
        {
            get { return _networkTimeout; }
            set
            {
                if (_networkTimeout != value)
                {
                    _networkTimeout = value;
                    RaisePropertyChanged(NetworkTimeoutPropName);
                }
            }
        }

        /// <summary>
        /// Camera numbers offered for selection, filled by RefreshSettings as 1..N with N capped at
        /// maxAmountOfCams.
        /// </summary>
        public List<int> CameraNrs { get; set; }

        public int CameraNr
        {
            get
            { return _cameraNr; }
            set
            {
                if (SuppressComboSetter)
                    return;

                if (_cameraNr != value)
                {
                    _cameraNr = value;
                    RaisePropertyChanged(CameraNrPropName);
                }
            }
        }

        public bool ShowText
        {
            get
            { return _showText; }
            set
            {
                if (_showText != value)
                {
                    _showText = value;
                    RaisePropertyChanged(ShowTextPropName);
                    RaisePropertyChanged(EnableCameraTitlePropName);
                }
            }
        }

        public string TitleText
        {
            get
            { return _titleText; }
            set
            {
                if (_titleText != value)
                {
                    _titleText = value;
                    RaisePropertyChanged(TitleTextPropName);
                }
            }
        }

        /// <summary>
        /// The title text field is editable only when input is enabled and ShowText is on.
        /// </summary>
        public bool EnableCameraTitle
        {
            get { return _enableSettingsInput && _showText; }
        }

        /// <summary>
        /// ChooseEnabled depends on this selection, so it is notified together with it.
        /// </summary>
        public AxisDevice SelectedDiscoveredDevice
        {
            get { return _selectedDiscoveredDevice; }
            set
            {
                if (_selectedDiscoveredDevice != value)
                {
                    _selectedDiscoveredDevice = value;
                    RaisePropertyChanged("SelectedDiscoveredDevice");
                    RaisePropertyChanged("ChooseEnabled");
                }
            }
        }

        public List<AxisDevice> DiscoveredDevices { get; private set; }

        /// <summary>
        /// Auto-property with no change notification; views learn of changes only through
        /// RefreshDiscoverySettings.
        /// </summary>
        [TypeConverter(typeof(BoolInverter))]
        public bool IsDiscovering { get; private set; }

        public bool ChooseEnabled
        {
            get { return _selectedDiscoveredDevice != null && !ReadOnly; }
        }

        #endregion Properties

        private Object configLock = new object();
        private Object discoverLock = new object();
        private Object devicesLock = new object();
        /// <summary>
        /// Observers told of discovered devices and discovery completion, guarded by monitorlock.
        /// </summary>
        private List<IDiscoveryMonitor<AxisDevice>> monitors = new List<IDiscoveryMonitor<AxisDevice>>();
        private Object monitorlock = new object();

        private AxisDiscoveryWorker discoveryWorker;

        #region Constructor

        public AxisSource(CameraSourceConfig camSourceConfig)
            : base(camSourceConfig, typeof(AxisSourceConfig))
        {
            DiscoveredDevices = new List<AxisDevice>();
            discoveryWorker = new AxisDiscoveryWorker();

            // Worker events feed OnDeviceDiscovered and OnDiscoveryCompleted; Dispose removes
            // these handlers before disposing the worker.
            discoveryWorker.ProgressChanged += OnDeviceDiscovered;
            discoveryWorker.ProgressCompleted += OnDiscoveryCompleted;
        }

        protected override void InitSourceSettings()
        {
            AxisSourceConfig axisSource = (AxisSourceConfig)CamSourceConfig;

            using (var locker = Locker.AcquireLock(configLock))
            {
                // Defaults are loaded only when no capabilities are cached, so a repeated call
                // after a successful load leaves the config untouched.
                if (cameraCapabilities == null)
                {
                    axisSource.LoadDefaultValues();
                    cameraCapabilities = axisSource.Capabilities;
                }
            }
        }

        #endregion Constructor

        public override void Dispose()
        {
            discoveryWorker.ProgressChanged -= OnDeviceDiscovered;
            discoveryWorker.ProgressCompleted -= OnDiscoveryCompleted;
            discoveryWorker.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Fills every property from the config under configLock, using the spin editors when
        /// setting numeric values. Any exception is logged silently, and EnableSettingsInput then
        /// stays at its previous value, because it is set only after all values are in.
        /// </summary>
        public void RefreshSettings(SpinEdit seImageCompression, SpinEdit seGopSize, SpinEdit seFrameRate, SpinEdit seBitRate, SpinEdit seTimeOut, SpinEdit seInterval, SpinEdit seThreshold)
        {
            AxisSourceConfig axisSource = (AxisSourceConfig)CamSourceConfig;

            try
            {
                using (var locker = Locker.AcquireLock(configLock))
                {
                    Model = axisSource.CameraModel;
                    Firmware = axisSource.CameraFirmware;

                    #region Resolution

                    var resolutions = axisSource.AvailableResolutions;
                    // When the camera offers no resolutions, the list falls back to the stored
                    // resolution, then to the currently shown one, and otherwise to null.
                    if (resolutions == null || resolutions.Length < 1)
                    {
                        if (!string.IsNullOrEmpty(axisSource.Resolution))
                            ResolutionsAvailable = new List<string>() { axisSource.Resolution };
                        else if (!string.IsNullOrEmpty(Resolution))
                            ResolutionsAvailable = new List<string>() { Resolution }; //to keep unsupported settings
                        else ResolutionsAvailable = null;
                    }
                    else
                    {
                        ResolutionsAvailable = GetSortedResolutions(resolutions);
                        // Selection order: the stored resolution if offered, else the current one
                        // if still offered, else the first entry of the camera's raw array (not
                        // the sorted list).
                        if (!string.IsNullOrEmpty(axisSource.Resolution) && ResolutionsAvailable.Contains(axisSource.Resolution))
                            Resolution = axisSource.Resolution;
                        else if (string.IsNullOrEmpty(Resolution) || !ResolutionsAvailable.Contains(Resolution))
                            Resolution = axisSource.AvailableResolutions[0];
                    }

                    #endregion Resolution

                    #region Rotation

                    // Rotations come as a comma-separated string; if it yields nothing, the stored
                    // rotation becomes the only choice.
                    var rotations = axisSource.AvailableRotations.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (rotations == null || rotations.Length < 1)
                        RotationsAvailable = new List<int>() { axisSource.Rotation }; //to keep unsupported settings
                    else
                    {
                        List<int> newList = new List<int>();
                        for (int i = 0; i < rotations.Length; i++)
                        {
                            int val = -1;
                            // Keeps only integer entries and skips duplicates, so "180,0,90,0"
                            // becomes [0,90,180] after the sort.
                            if (!string.IsNullOrEmpty(rotations[i]) &&
                                int.TryParse(rotations[i], out val) &&
                                !newList.Contains(val))
                                newList.Add(val);
                        }
                        newList.Sort();
                        RotationsAvailable = newList;
                        Rotation = axisSource.Rotation;
                    }

                    #endregion Rotation

                    #region Image Compression

                    Compression = axisSource.Compression.CheckSpinValue(seImageCompression);

                    #endregion Image Compression

                    #region Gop Size

                    GopSize = axisSource.GopSize.CheckSpinValue(seGopSize);

                    #endregion Gop Size

                    #region Frame Rate

                    FrameRate = axisSource.FramesPerSec.CheckSpinValue(seFrameRate);

                    #endregion Frame Rate

                    #region Coding format

                    // When the camera offers no coding formats, the list falls back to the stored
                    // encoding, then to the current one, and otherwise to null.
                    var codingFormats = axisSource.AvailableCodingFormats.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (codingFormats == null || codingFormats.Length < 1)
                    {
                        if (!string.IsNullOrEmpty(axisSource.StreamEncoding))
                            CodingFormatsAvailable = new List<string>() { axisSource.StreamEncoding };
                        else if (!string.IsNullOrEmpty(CodingFormat))
                            CodingFormatsAvailable = new List<string>() { CodingFormat }; //to keep unsupported settings
                        else CodingFormatsAvailable = null;
                    }
                    else
                    {
                        CodingFormatsAvailable = GetFilteredCodingFormats(codingFormats);
                        // Same order as for resolution, except the fallback takes the first entry
                        // of the filtered, sorted list; when the camera lists only ignored formats
                        // the stored encoding is kept.
                        if (!string.IsNullOrEmpty(axisSource.StreamEncoding) && CodingFormatsAvailable.Contains(axisSource.StreamEncoding))
                            CodingFormat = axisSource.StreamEncoding;
                        else if (string.IsNullOrEmpty(CodingFormat) || !CodingFormatsAvailable.Contains(CodingFormat))
                            CodingFormat = CodingFormatsAvailable.Count > 0 ? CodingFormatsAvailable[0] : axisSource.StreamEncoding;
                    }

                    #endregion Coding format

                    #region Watchdog

                    EnableWatchdog = axisSource.EnableWatchdog;
                    WatchdogInterval = axisSource.WatchdogInterval.CheckSpinValue(seInterval);
                    WatchdogThreshold = axisSource.WatchdogThreshold.CheckSpinValue(seThreshold);

                    #endregion Watchdog

                    #region Avg Bit Rate

                    VariableBitrate = axisSource.VariableBitrate;
                    AvgBitRate = axisSource.BitRate.CheckSpinValue(seBitRate);
                    BitratePriority = axisSource.VideoBitratePriority;

                    #endregion Avg Bit Rate

                    #region Network Settings

                    TransportProtocol = axisSource.Protocol;
                    // Milliseconds become seconds with integer division, e.g. 30000 gives 30 and
                    // 1500 gives 1.
                    NetworkTimeout = (axisSource.NetworkTimeOut / 1000).CheckSpinValue(seTimeOut);

                    #endregion Network Settings

                    #region Camera

                    ShowText = axisSource.ShowText;
                    TitleText = axisSource.CameraText;

                    // Device counts above maxAmountOfCams are capped, e.g. 12 reported cameras
                    // give choices 1..8.
                    int camsAvailable = axisSource.CamerasAvailable;
                    //make max 8 possible
                    if (camsAvailable > maxAmountOfCams)
                        camsAvailable = maxAmountOfCams;

                    // With no count reported, camera 1 is the only choice.
                    if (camsAvailable <= 0)
                    {
                        CameraNrs = new List<int>() { 1 };
                        CameraNr = 1;
                    }
                    else
                    {
                        CameraNrs = Enumerable.Range(1, camsAvailable).ToList();
                        // Any stored positive camera number is taken as is; zero or negative
                        // selects camera 1.
                        if (axisSource.Camera > 0)
                            CameraNr = axisSource.Camera;
                        else
                            CameraNr = 1;
                    }

                    #endregion Camera

                    #region Pan/Tilt/Zoom (PTZ)

                    // PTZ is switched off only when capabilities are known and lack PTZ. With no
                    // capabilities, EnablePTZ still follows the config but SupportPTZ is false.
                    if (cameraCapabilities != null && !cameraCapabilities.SupportsPTZ)
                    {
                        this.EnablePTZ = false;
                        this.SupportPTZ = false;
                    }
                    else
                    {
                        this.EnablePTZ = !axisSource.DisablePTZ;
                        this.SupportPTZ = cameraCapabilities != null;
                    }

                    #endregion Pan/Tilt/Zoom (PTZ)

                    // Input is enabled only after every value above has been set, which also
                    // refreshes the two computed flags.
                    EnableSettingsInput = true;
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "AxisSource RefreshSettings");
            }
        }

        /// <summary>
        /// Orders "WxH" strings by the key W*10000+Y, i.e. by width then height while heights stay
        /// below 10000. For example, 640x480 gives 6400480 and 1280x720 gives 12800720.
        /// </summary>
        private List<string> GetSortedResolutions(string[] input)
        {
            if (input == null)
                return null;

            if (input.Length == 0)
                return new List<string>();

            try
            {
                SortedList<long, string> newValues = new SortedList<long, string>();
                for (int i = 0; i < input.Length; i++)
                {
                    // An entry without an 'x', or with a non-numeric part, throws here and ends in
                    // the catch below.
                    string[] wh = input[i].Split(new char[] { 'x' });
                    long x = long.Parse(wh[0]);
                    long y = long.Parse(wh[1]);
                    // SortedList.Add throws on a duplicate key, so a repeated resolution also ends
                    // in the catch.
                    newValues.Add(x * 10000 + y, input[i]);
                }

                return newValues.Values.ToList();
            }
            catch (Exception ex)
            {
                // On any parse or duplicate failure, the input is returned unsorted in its
                // original order.
                Logging.HandleSilent(ex, "AxisSource GetSortedResolutions");

                return input.ToList();
            }
        }

        /// <summary>
        /// Drops ignored formats and duplicates, then sorts by string order. The result can be
        /// empty if every format is ignored.
        /// </summary>
        private List<string> GetFilteredCodingFormats(string[] input)
        {
            if (input == null)
                return null;

            if (input.Length == 0)
                return new List<string>();

            List<string> newValues = new List<string>(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                if (!CodingFormatsToIgnore.Contains(input[i])
                    && !newValues.Contains(input[i]))
                    newValues.Add(input[i]);
            }
            newValues.Sort();

            return newValues;
        }

        // To push default values, to view.
        public void RefreshDefaultComboValues()
        {
            // These are exactly the four properties whose setters honour SuppressComboSetter; the
            // values are notified again without being changed.
            RaisePropertyChanged(ResolutionPropName);
            RaisePropertyChanged(RotationPropName);
            RaisePropertyChanged(CodingFormatPropName);
            RaisePropertyChanged(CameraNrPropName);
        }

        /// <summary>
        /// Writes only the editable values back; the available-choice lists, model and firmware are
        /// not written to the config.
        /// </summary>
        public override void UpdateSettings()
        {
            AxisSourceConfig axisSource = (AxisSourceConfig)CamSourceConfig;

            axisSource.Resolution = Resolution;
            axisSource.Rotation = Rotation;
            axisSource.Compression = Compression;
            axisSource.GopSize = GopSize;
            axisSource.FramesPerSec = FrameRate;
            axisSource.StreamEncoding = CodingFormat;
            axisSource.VariableBitrate = VariableBitrate;
            axisSource.BitRate = AvgBitRate;
            axisSource.VideoBitratePriority = BitratePriority;
            axisSource.Protocol = TransportProtocol;
            // Seconds go back to milliseconds, e.g. 30 gives 30000.
            axisSource.NetworkTimeOut = NetworkTimeout * 1000;
            axisSource.Camera = CameraNr;
            axisSource.ShowText = ShowText;
            axisSource.CameraText = TitleText;

            axisSource.EnableWatchdog = EnableWatchdog;
            axisSource.WatchdogInterval = WatchdogInterval;
            axisSource.WatchdogThreshold = WatchdogThreshold;

            // The base update runs after the Axis-specific fields are stored.
            base.UpdateSettings();
        }

        public bool RestartCamera(out string error)
        {
            AxisSourceConfig axisSource = (AxisSourceConfig)CamSourceConfig;

            // Capabilities are cleared by ChallengeLogin, so a restart is refused after a login
            // check until InitSourceSettings runs again.
            if (cameraCapabilities == null)
            {
                error = Resources.CameraConfiguration_NoSource;
                return false;
            }

            return axisSource.TryRestartCameraServer(out error);
        }

        /// <summary>
        /// Returns an empty string when the login succeeds, otherwise a message. Login failure is
        /// reported ahead of cancellation, and cancellation ahead of plain unavailability.
        /// </summary>
        protected override string ChallengeLogin(object state)
        {
            AxisSourceConfig axisSource = (AxisSourceConfig)CamSourceConfig;

            try
            {
                // The state must be a CancellationToken; any other type throws and yields the
                // access-exception message.
                CancellationToken token = (CancellationToken)state;

                using (var locker = Locker.AcquireLock(configLock))
                {
                    // Unlike InitSourceSettings, a lock that cannot be taken is treated as an
                    // error and reported through the catch.
                    if (!locker.LockAcquired) throw new Exception("Could not acquire lock");

                    bool loginFailed = false;
                    bool cancelled = false;
                    // Cleared before connecting, so capabilities from a previous address are not
                    // reused.
                    cameraCapabilities = null;

                    axisSource.Address = Address.HostName;
                    // Port 0 is stored when the address carries no explicit port.
                    if (Address.UsePort)
                        axisSource.PortNr = Address.Port;
                    else
                        axisSource.PortNr = 0;
                    axisSource.UserName = UserName;
                    axisSource.Password = Pwd;

                    if (axisSource.CheckLoginWithTimeout(cameraCommunicationTimeout, token, ref loginFailed, ref cancelled))
                        return string.Empty;

                    return loginFailed ?
                        Resources.NetworkCameraConfiguration_AccessLoginFailed :
                        cancelled ?
                            Resources.AxisConfiguration_AccessCancelled :
                            Resources.AxisConfiguration_AccessNotAvailable;
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "AxisSource ChallengeLogin");

                return Resources.NetworkCameraConfiguration_AccessException;
            }
        }

        protected override string IPAdress
        {
            get { return Address.HostName; }
        }

        /// <summary>
        /// Names of list, counter, computed-flag and discovery properties, followed by the base
        /// class's names when the base returns a list.
        /// </summary>
        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                var others = new List<string>()
                {
                    ActualBitRatePropName,
                    ActualCountersVisiblePropName,
                    ActualFrameRateTextPropName,
                    ActualFrameRatePropName,
                    ActualBitRateTextPropName,
                    ResolutionsAvailablePropName,
                    RotationsAvailablePropName,
                    CodingFormatsAvailablePropName,
                    EnableConstantBitrateControlsPropName,
                    EnableCameraTitlePropName,
                    "ChooseEnabled",
                    "IsDiscovering",
                    "SelectedDiscoveredDevice",
                };

                if (base.PropertyNamesToDiscard != null)
                    others.AddRange(base.PropertyNamesToDiscard);

                return others;
            }
        }

        #region Additional Streams

        public override bool AllowAdditionalStreaming
        {
            get { return true; }
        }

        /// <summary>
        /// At most two additional streams can be added to an Axis source.
        /// </summary>
        public override int MaxAllowed
        {
            get
            {
                return 2;
            }
        }

        private void PushResolutions(List<string> resolutions)
        {
            ExecuteOnAdditionalSources(source =>
            {
                var axisSource = source as AxisAdditionalSource;
                if (axisSource != null)
                {
                    // Each additional source gets its own copy of the list, with null turned into
                    // an empty list.
                    var list = resolutions != null ? new List<string>(resolutions) : new List<string>();
                    axisSource.ResolutionList = list;
                }
            });
        }

        /// <summary>
        /// Only sizes the array; the entries are left null, and CreateSource builds each source.
        /// </summary>
        public override AdditionalSource[] CreateSources(int amount)
        {
            AdditionalSource[] addSources = new AxisAdditionalSource[amount];
            return addSources;
        }

        public override AdditionalSource CreateSource(int serialNr, AlternativeLiveSourceConfig additionalConfig, out System.Windows.Forms.Control control)
        {
            var addSource = new AxisAdditionalSource(CamConfigVm, FrameRate, serialNr, additionalConfig);
            // A new stream starts with a copy of the main stream's current resolution list, which
            // PushResolutions keeps updated afterwards.
            var list = _resolutionsAvailable != null ? new List<string>(_resolutionsAvailable) : new List<string>();
            addSource.ResolutionList = list;
            control = new AdditionalAxisStreamControl(addSource);
            return addSource;
        }

        public override CameraType CamType
        {
            get
            {
                return CameraType.Axis;
            }
        }

        /// <summary>
        /// Copies only frame rate and resolution into the stream's config; sources or configs of
        /// other types are skipped.
        /// </summary>
        public override void SetAdditionalStreamSettings(AdditionalSource source, AlternativeLiveSourceConfig additionalStreamConfig)
        {
            AxisAdditionalSource streamSource = source as AxisAdditionalSource;
            if (streamSource != null)
            {
                AxisSourceConfig axisSource = additionalStreamConfig.CamSource as AxisSourceConfig;
                if (axisSource != null)
                {
                    axisSource.FramesPerSec = streamSource.FrameRate;
                    axisSource.Resolution = streamSource.Resolution;
                }
            }
        }

        #endregion Additional Stream

        #region Discovery

        public void StartDiscovery()
        {
            // A second call while discovery runs returns at once without clearing the found
            // devices.
            if (IsDiscovering) return;

            lock (discoverLock)
            {
                IsDiscovering = true;
            }

            // The previous results are dropped before a new run starts.
            lock (devicesLock)
            {
                DiscoveredDevices.Clear();
            }

            // If the worker cannot discover, the flag is reset right away, because no completion
            // event will clear it.
            if (discoveryWorker.CanDiscover)
                discoveryWorker.Discover();
            else
            {
                lock (discoverLock)
                {
                    IsDiscovering = false;
                }
            }
        }

        /// <summary>
        /// Runs for each progress event from the worker. A device already in the list is ignored,
        /// and only new ones reach the monitors.
        /// </summary>
        private void OnDeviceDiscovered(object sender, ProgressChangedEventArgs e)
        {
            lock (devicesLock)
            {
                // Monitors are called while devicesLock is held, so the lock order here is
                // devicesLock, then monitorlock.
                if (DiscoveredDevices != null && !DiscoveredDevices.Contains(e.Device))
                {
                    DiscoveredDevices.Add(e.Device);
                    BroadcastDiscoveryChanged(e.Device);
                }
            }
        }

        private void OnDiscoveryCompleted(object sender, ProgressCompletedEventArgs e)
        {
            lock (discoverLock)
            {
                IsDiscovering = false;
            }

            // Monitors receive the worker's own device list from the event, not DiscoveredDevices.
            BroadcastDiscoveryFinished(e.Devices);
        }

        /// <summary>
        /// Copies the chosen device's IP address and port into Address; nothing happens when no
        /// device is selected.
        /// </summary>
        public void ApplySelectedDiscoveredDevice()
        {
            if (SelectedDiscoveredDevice != null)
                Address.UpdateAddress(SelectedDiscoveredDevice.IPAddress, SelectedDiscoveredDevice.Port);
        }

        /// <summary>
        /// Needed because IsDiscovering's setter raises no notification of its own.
        /// </summary>
        public void RefreshDiscoverySettings()
        {
            RaisePropertyChanged("IsDiscovering");
        }

        #region Monitor Logic

        /// <summary>
        /// Monitors are called under monitorlock; a monitor that attaches or detaches from its
        /// callback would change the list during the foreach and cause an exception.
        /// </summary>
        private void BroadcastDiscoveryChanged(AxisDevice device)
        {
            lock (monitorlock)
            {
                foreach (var monitor in this.monitors)
                {
                    monitor.OnDeviceDiscovered(device);
                }
            }
        }

        private void BroadcastDiscoveryFinished(IEnumerable<AxisDevice> devices)
        {
            lock (monitorlock)
            {
                foreach (var monitor in this.monitors)
                {
                    monitor.OnDiscoveryCompleted(devices);
                }
            }
        }

        /// <summary>
        /// Null monitors are ignored, and a monitor already attached is not added twice.
        /// </summary>
        public void AttachMonitor(IDiscoveryMonitor<AxisDevice> monitor)
        {
            if (monitor == null) return;

            lock (monitorlock)
            {
                if (!this.monitors.Contains(monitor))
                    this.monitors.Add(monitor);
            }
        }

        /// <summary>
        /// Removing a monitor that is not attached has no effect.
        /// </summary>
        public void DetachMonitor(IDiscoveryMonitor<AxisDevice> monitor)
        {
            if (monitor == null) return;

            lock (monitorlock)
            {
                this.monitors.Remove(monitor);
            }
        }

        #endregion Monitor Logic

        #endregion Discovery
    }
}
