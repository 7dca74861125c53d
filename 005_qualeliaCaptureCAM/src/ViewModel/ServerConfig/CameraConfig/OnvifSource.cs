using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.OnvifLib;
using qualelia.OnvifLib.Onvif;
using qualelia.OnvifLib.OnvifWSDL.DeviceManagement;
using qualelia.OnvifLib.OnvifWSDL.Media;
using static qualelia.OnvifLib.Utilities;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;
using qualelia.CaptureCAM.Properties;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [Obfuscation]
    public class OnvifSource : BaseNetworkSource
    {
        private object deviceLock = new object();
        private static List<OnvifDevice> CachedDevices = new List<OnvifDevice>();
        private static OnvifDeviceDiscovery discoveryWorker = null;
        private static object discoveryLock = new object();

        private List<IOnvifDiscoveryMonitor> monitors = new List<IOnvifDiscoveryMonitor>();
        private object monitorlock = new object();
        private const int CommsTimeout = 10 * 1000; // 10 seconds.
        private const int WaitTimeoutRefresh = 200 * 1000 * 1000;
        private const string AuthorizationErrorExMessage = "AUTHORIZATION_ERROR";
        private const string ExceptionIdKey = "ExceptionId";
        private OnvifDevice device;
        private FoundDeviceInfo deviceInfo;

        private int iLogin;
        private int iRefresh;

        private object loaderMonitorLock = new object();
        private IOnvifLoaderMonitor loaderMonitor;

        private List<FoundDeviceInfo> _discoveredDevices;
        public const string ProfileDisplayMember = "Name";

        public const string SerialNrPropName = nameof(SerialNr);
        public const string ProtocolWrapperPropName = nameof(ProtocolWrapper);
        public const string DeviceProfileAllowedPropName = nameof(DeviceProfileAllowed);
        public const string DeviceProfilePropName = nameof(DeviceProfile);
        public const string SourcePropName = nameof(Source);
        public const string EncodingPropName = nameof(Encoding);
        public const string ResolutionPropName = nameof(Resolution);
        public const string QualityPropName = nameof(Quality);
        public const string FrameRateLimitPropName = nameof(FrameRateLimit);
        public const string BitRateLimitPropName = nameof(BitRateLimit);
        public const string AllowDiscoveryStartPropName = nameof(AllowDiscoveryStart);
        public const string SelectedDeviceInfoPropName = nameof(SelectedDeviceInfo);
        public const string AllowSelectDevicePropName = nameof(AllowSelectDevice);
        public const string IpAddressPropName = nameof(IpAddress);

        private string _serialNr;
        private string _IpAddress;
        private bool _enableSettingsInput;
        private OnvifNetworkProtocolWrapper _protocolWrapper;
        private Profile _deviceProfile;
        private bool _deviceProfileAllowed;
        private FoundDeviceInfo _selectedDeviceInfo;

        private static IntRange _emptyGopSizeRange = new IntRange { Min = 0, Max = 30 };
        private static IntRange _unlimitedBitrateRange = new IntRange { Min = 0, Max = 25000 };

        public static IntRange EmptyGopSizeRange
        {
            get { return _emptyGopSizeRange; }
        }

        public static IntRange UnlimitedBitrateRange
        {
            get { return _unlimitedBitrateRange; }
        }

        public static void CloseDiscoveryWorker()
        {
            using (var l = Locker.AcquireLock(discoveryLock, -1))
            {
                if (discoveryWorker != null)
                {
                    discoveryWorker.AbortDiscovery();
                }
                discoveryWorker = null;

                if (CachedDevices != null)
                {
                    foreach (var o in CachedDevices)
                    {
                        if (o != null)
                            o.Close();
                    }
                }
                CachedDevices.Clear();
            }
        }

        public OnvifSource(CameraSourceConfig camSourceConfig) : base(camSourceConfig, typeof(OnvifSourceConfig))
        {
            AllowedEncodings = null;
            Profiles = new List<Profile>();
            if (Protocol != AddressString.Protocol.RTSP)
                StartDiscovery();
        }

        protected override void InitSourceSettings()
        {
            if (iLogin == 0)
            {
                InitAddress();
                ChallengeLogin(null);
            }
            UpdateDeviceInfo();
        }

        public override void Dispose()
        {
            base.Dispose();

            using (Locker l = Locker.AcquireLock(loaderMonitorLock))
            {
                if (l.LockAcquired)
                {
                    loaderMonitor = null;
                }
            }

            using (var l = Locker.AcquireLock(discoveryLock, -1))
            {
                //Detach events
                if (discoveryWorker != null)
                {
                    discoveryWorker.OnFindProgressChanged -= OnDeviceDiscovered;
                    discoveryWorker.OnFindComplete -= OnDiscoveryFinished;
                }

            }
        }

        #region discovery

        private void StartDiscovery()
        {
            using (Locker l = Locker.AcquireLock(discoveryLock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to lock in StartDiscovery");
                    return;
                }

                if (discoveryWorker == null)
                    discoveryWorker = new OnvifDeviceDiscovery();
                _discoveredDevices = new List<FoundDeviceInfo>();
                discoveryWorker.StartDiscovery(OnDeviceDiscovered, OnDiscoveryFinished, _discoveredDevices);
            }
        }

        private void OnDeviceDiscovered(object sender, FoundDeviceInfoEventArgs e)
        {
            if (e == null || e.DeviceInfo == null)
                return;

            using (Locker l = Locker.AcquireLock(discoveryLock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to discoveryLock in OnDeviceDiscovered");
                    return;
                }

                if (_discoveredDevices == null)
                    _discoveredDevices = new List<FoundDeviceInfo>();

                if (_discoveredDevices.All(d => d.CompareTo(e.DeviceInfo) != 0))
                    _discoveredDevices.Add(e.DeviceInfo);
            }

            BroadcastDiscoveryChanged(e.DeviceInfo);
        }

        private void OnDiscoveryFinished(object sender, FindDeviceCompleteArgs e)
        {
            FoundDeviceInfo[] devices = e == null ? null : e.DevicesInfo;
            using (Locker l = Locker.AcquireLock(discoveryLock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to discoveryLock in OnDiscoveryFinished");
                    return;
                }
            }

            BroadcastDiscoveryFinished(devices);
        }

        private void BroadcastDiscoveryChanged(FoundDeviceInfo inf)
        {
            using (Locker l = Locker.AcquireLock(monitorlock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to monitorlock in BroadcastDiscoveryChanged");
                    return;
                }

                foreach (var monitor in monitors)
                {
                    monitor.OnDeviceInfoDiscovered(inf);
                }
            }
        }

        private void BroadcastDiscoveryFinished(FoundDeviceInfo[] devices)
        {
            using (Locker l = Locker.AcquireLock(monitorlock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to monitorlock in BroadcastDiscoveryFinished");
                    return;
                }

                foreach (var monitor in monitors)
                {
                    monitor.OnDiscoveryFinished(devices);
                }
            }
        }

        public void AttachMonitor(IOnvifDiscoveryMonitor monitor)
        {
            if (monitor == null)
                return;

            using (Locker l = Locker.AcquireLock(monitorlock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to lock in AttachMonitor");
                    return;
                }

                if (!monitors.Contains(monitor))
                    monitors.Add(monitor);
            }
        }

        public void DetachMonitor(IOnvifDiscoveryMonitor monitor)
        {
            if (monitor == null)
                return;

            using (Locker l = Locker.AcquireLock(monitorlock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to lock in DetachMonitor");
                    return;
               }
                monitors.Remove(monitor);
            }
        }

        public void RefreshDiscoverySettings()
        {
            RaisePropertyChanged(AllowDiscoveryStartPropName);
        }
        #endregion discovery

        public void RestartDiscovery()
        {
            using (Locker l = Locker.AcquireLock(discoveryLock))
            {
                if (!l.LockAcquired)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to lock in RestartDiscover");
                    return;
                }

                if (discoveryWorker == null)
                    discoveryWorker = new OnvifDeviceDiscovery();

                if (_discoveredDevices == null)
                {
                    _discoveredDevices = new List<FoundDeviceInfo>();
                    discoveryWorker.StartDiscovery(OnDeviceDiscovered, OnDiscoveryFinished, _discoveredDevices);
                }
                else
                {
                    if (!discoveryWorker.CheckStartDiscovery())
                        return;

                    _discoveredDevices.Clear();
                    BroadcastDiscoveryChanged(null);
                    RefreshDiscoverySettings();
                    discoveryWorker.StartDiscovery(false); //Do not cancel already running job.
                }
            }
        }

        /// <summary>
        /// Apply the stored selected device information.
        /// </summary>
        public void ApplySelectedDiscoveredDevice()
        {
            if (_selectedDeviceInfo != null)
                Address.UpdateAddress(_selectedDeviceInfo.IPAddress, true);
        }
        
        #region encoding

        public List<VideoEncoding> AllowedEncodings { get; private set; }

        public VideoEncoderConfigurationOptions EncoderConfigurationOptions { get; private set; }

        #endregion
        
        
        protected override string ChallengeLogin(object state)
        {
            if (Interlocked.Exchange(ref iLogin, 1) == 1)
                return Resources.NetworkCameraConfiguration_Access_LoginPending;

            OnvifSourceConfig rawConfig = (OnvifSourceConfig)CamSourceConfig;
            try
            {
                using (Locker l = Locker.AcquireLock(deviceLock))
                {
                    if (!l.LockAcquired)
                        return Resources.NetworkCameraConfiguration_LoginBusy;

                    deviceInfo = null;
                    device = null;

                    #region cached discovery if avail

                    //Try to search in cached discovered devices. 
                    using (var dis = Locker.AcquireLock(discoveryLock))
                    {
                        if (!dis.LockAcquired)
                            return Resources.NetworkCameraConfiguration_LoginBusy;

                        if (discoveryWorker != null)
                            deviceInfo = discoveryWorker.GetDiscoveredDeviceInfo(Address.ToString()); //Search the cache first...
                    }

                    #endregion

                    if (deviceInfo == null)
                    {
                        OnvifUri onvifSource;
                        if (Address.UsePort)
                            onvifSource = new OnvifUri(Address.HostName, Address.Port);
                        else
                            onvifSource = new OnvifUri(Address.HostName);


                        if (!onvifSource.IsValid)
                            return string.Format(Resources.ErrorMsg_InvalidUri, onvifSource.UriString);

                        deviceInfo = new FoundDeviceInfo(Address.HostName, onvifSource.Uri, UserName, Pwd,
                                                         rawConfig != null ? rawConfig.CameraName : Address.HostName);
                    }

                    if (rawConfig.AuthenticationRequired && string.IsNullOrEmpty(UserName))
                        return Resources.NetworkCameraConfiguration_AuthenticationRequired;

                    device = new OnvifDevice(deviceInfo.DeviceUri, deviceInfo.IPAddress, deviceInfo.Name, 
                                             UserName, Pwd, rawConfig.ExtendedLogging, CommsTimeout);
                }
                return string.Empty;
            }

            catch (Exception ex)
            {
                string exceptionId = string.Empty;
                object errData = null;
                if (ex.Data != null && ex.Data.Contains(ExceptionIdKey))
                {
                    if ((errData = ex.Data[ExceptionIdKey]) != null)
                    {
                        string exidObj = errData.ToString();
                        exceptionId = exidObj;
                        if (!string.IsNullOrEmpty(exidObj) && string.Compare(exceptionId, AuthorizationErrorExMessage, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return Resources.OnvifConfiguration_CredentialsError;
                        }
                    }
                }

                if (ex.InnerException != null && ex.InnerException is System.ServiceModel.CommunicationException)
                {
                    return Resources.OnvifConfiguration_CommuncationError;
                }
                Utility.Logging.HandleSilent(ex, "OnvifSource ChallengeLogin");
                string message;
                if (GetLoginExceptionMessage(ex, out message))
                    return message;
                return Resources.NetworkCameraConfiguration_AccessException;
            }
            finally
            {
                Interlocked.Exchange(ref iLogin, 2);
            }
        }

        private bool GetLoginExceptionMessage(Exception ex, out string message)
        {
            if (ex != null)
            {
                if ((ex.Message.Contains("time") && ex.Message.Contains("out")))
                {
                    message = Resources.OnvifConfiguration_ConnectTimeout;
                    return true;
                }
            }
            message = string.Empty;
            return false;
        }

        #region Logging

        protected override string IPAdress
        {
            get { return Address.HostName; }
        }

        #endregion

        #region Device Refresh

        protected virtual void UpdateDeviceInfo()
        {
            if (Interlocked.CompareExchange(ref iRefresh, 1, 0) == 0)
            {
                #region Inform Loader
                using(Locker l = Locker.AcquireLock(loaderMonitorLock))
                {
                    if (l.LockAcquired && loaderMonitor != null)
                    {
                        var monitor = loaderMonitor;
                        ThreadPool.QueueUserWorkItem((state) =>
                        {
                            monitor.StartOnvifLoading();
                        });
                    }
                }
                #endregion

                try
                {

                    OnvifSourceConfig rawConfig = (OnvifSourceConfig)CamSourceConfig;
                    using (Locker l = Locker.AcquireLock(deviceLock))
                    {
                        if (!l.LockAcquired || device == null)
                            return;

                        AllowedEncodings = null;
                        try
                        {
                            device.ProfileToken = rawConfig.ProfileToken;
                            if (device.Media != null)
                            {
                                device.Media.ReloadProfiles();
                                device.Media.ReloadVideoEncoders();

                                EncoderConfigurationOptions = device.Media.GetVideoEncoderConfigurationOptions(null);
                                if (EncoderConfigurationOptions != null)
                                {
                                    AllowedEncodings = new List<VideoEncoding>();
                                    VideoEncoding h264 = VideoEncoding.H264;
                                    if (EncoderConfigurationOptions.H264 != null && !AllowedEncodings.Contains(h264))
                                        AllowedEncodings.Add(h264);

                                    VideoEncoding jpeg = VideoEncoding.JPEG;
                                    if (EncoderConfigurationOptions.JPEG != null && !AllowedEncodings.Contains(jpeg))
                                        AllowedEncodings.Add(jpeg);

                                    VideoEncoding mpeg4 = VideoEncoding.MPEG4;
                                    if (EncoderConfigurationOptions.MPEG4 != null && !AllowedEncodings.Contains(mpeg4))
                                        AllowedEncodings.Add(mpeg4);
                                }
                            }
                            LoadDeviceProfiles();
                        }
                        catch (Exception ex)
                        {
                            Utility.Logging.HandleSilent(ex, "OnvifSource UpdateDeviceInfo");
                        }
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref iRefresh, 0);

                    #region Inform Loader
                    using(Locker l = Locker.AcquireLock(loaderMonitorLock))
                    {
                        if (l.LockAcquired && loaderMonitor != null)
                        {
                            var monitor = loaderMonitor;
                            ThreadPool.QueueUserWorkItem((state) =>
                            {
                                monitor.StopOnvifLoading();
                            });
                        }
                    }
                    #endregion
                }
            }
        }

        public void UpdateDeviceInfoAsync()
        {
        #if !WindowsCE
            System.Threading.Tasks.Task.Factory.StartNew(UpdateDeviceInfo);
        #endif
        }

        public void WaitForDeviceReady(string cameraName)
        {
        #if !WindowsCE
            if (iRefresh != 0)
            {
                SplashScreenManager.ShowDefaultWaitForm(Resources.Progress_PleaseWait, string.Format(Resources.OnvifConfiguration_ReloadDevice, cameraName));
                long curTime = DateTime.Now.Ticks;
                while (true)
                {
                    long delta = DateTime.Now.Ticks - curTime;
                    if (delta >= WaitTimeoutRefresh)
                        break;
                    if (iRefresh == 0)
                        break;
                    System.Windows.Forms.Application.DoEvents();
                }
                SplashScreenManager.CloseDefaultWaitForm();
            }
        #endif
        }

        #endregion

        #region DeviceNetworkProtocol

        private void LoadDeviceNetworkProtocols()
        {
            NetworkProtocols = new List<OnvifNetworkProtocolWrapper>
            {
                new OnvifNetworkProtocolWrapper(NetworkProtocol.RtpUDP, Resources.IPCamTransp_rtpudp)            
            };

            if (device == null || device.NetworkProtocols == null)
                return;

            foreach (var proto in device.NetworkProtocols)
            {
                if (proto != null)
                    AddDeviceNetworkProtocol(proto.Name);
            }
        }

        protected void LoadAllProtocols()
        {
            NetworkProtocols = new List<OnvifNetworkProtocolWrapper>
            {
                new OnvifNetworkProtocolWrapper(NetworkProtocol.RtpUDP, Resources.IPCamTransp_rtpudp),
                new OnvifNetworkProtocolWrapper(NetworkProtocol.Rtsp, Resources.IPCamTransp_rtsp, NetworkProtocolType.RTSP),
                new OnvifNetworkProtocolWrapper(NetworkProtocol.HTTP, Resources.IPCamTransp_rtsphttp, NetworkProtocolType.HTTP),
                new OnvifNetworkProtocolWrapper(NetworkProtocol.HTTPS, Resources.IPCamTransp_rtsphttps, NetworkProtocolType.HTTPS)
            };
        }

        private void AddDeviceNetworkProtocol(NetworkProtocolType type)
        {
            NetworkProtocol protocol;
            if (type == NetworkProtocolType.RTSP)
                protocol = NetworkProtocol.Rtsp;
            else if (type == NetworkProtocolType.HTTP)
                protocol = NetworkProtocol.HTTP;
            else if (type == NetworkProtocolType.HTTPS)
                protocol = NetworkProtocol.HTTPS;
            else
                return;

            OnvifNetworkProtocolWrapper wr = NetworkProtocols.FirstOrDefault(pr => pr.Protocol == protocol);
            if (wr == null)
            {
                string strProt = string.Empty;
                if (protocol == NetworkProtocol.Rtsp)
                    strProt = Resources.IPCamTransp_rtsp;
                else if (protocol == NetworkProtocol.HTTP)
                    strProt = Resources.IPCamTransp_rtsphttp;
                else if (protocol == NetworkProtocol.HTTPS)
                    strProt = Resources.IPCamTransp_rtsphttps;
                if (!string.IsNullOrEmpty(strProt))
                    NetworkProtocols.Add(new OnvifNetworkProtocolWrapper(protocol, strProt, type));
            }
        }

        protected bool TryGetTransportProtocol(string protocolValue, out OnvifNetworkProtocolWrapper protocol)
        {
            OnvifNetworkProtocolWrapper prot = null;
            if (string.IsNullOrEmpty(protocolValue) || NetworkProtocols == null ||
                (prot = NetworkProtocols.FirstOrDefault(np => np.CompareTo(protocolValue) == 0)) == null)
            {
                protocol = null;
                return false;
            }
            protocol = prot;
            return true;
        }
        #endregion

        #region DeviceProfiles

        internal void LoadDeviceProfiles()
        {
            Profiles.Clear();

            if (device == null || device.Media == null || device.Media.VideoProfiles == null)
                return;

            foreach (var p in device.Media.VideoProfiles)
            {
                if (p == null) continue;
                if (ProfileIsAllowed(p.VideoEncoderConfiguration))
                    Profiles.Add(p);
            }

            PushProfiles();
        }

        private bool ProfileIsAllowed(VideoEncoderConfiguration encoderConfig)
        {
            return (encoderConfig != null && (encoderConfig.Encoding == VideoEncoding.H264 || encoderConfig.Encoding == VideoEncoding.MPEG4));
        }
        #endregion

        public static int GetGopSize(VideoEncoderConfiguration encodingConfig)
        {
            if (encodingConfig == null)
                return 0;

            VideoEncoding enc = encodingConfig.Encoding;
            H264Configuration h264 = encodingConfig.H264;
            Mpeg4Configuration mpeg4 = encodingConfig.MPEG4;

            if (enc == VideoEncoding.H264 && h264 != null)
                return h264.GovLength;

            if (enc == VideoEncoding.MPEG4 && mpeg4 != null)
                return mpeg4.GovLength;

            return 0;
            
        }

        /// <summary>
        /// Retrieve the different configurations available from device.
        /// </summary>
        /// <param name="sourceconfigs">Available source configurations</param>
        /// <param name="encoders">Available encoder configurations</param>
        /// <param name="profiles">Available profiles</param>
        /// <param name="bIsAccessError">If call failed, True means that the device returned an access error.</param>
        public bool GetConfigurations(out List<VideoSourceConfiguration> sourceconfigs, out List<VideoEncoderConfiguration> encoders, 
                                    out List<Profile> profiles, out bool bIsAccessError)
        {
            bIsAccessError = false;
            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null)
                {
                    sourceconfigs = null;
                    encoders = null;
                    profiles = null;
                    return false;
                }

                try
                {
                    if (device.Media == null || device.Media.VideoSourceConfigurations == null || device.Media.VideoEncoderConfigurations == null)
                    {
                        bIsAccessError = true;
                        throw new Exception("VideoSourceConfigurations not available");
                    }
                    sourceconfigs = new List<VideoSourceConfiguration>(device.Media.VideoSourceConfigurations);
                    encoders = new List<VideoEncoderConfiguration>(device.Media.VideoEncoderConfigurations);
                    profiles = (device.Media.VideoProfiles != null) ? new List<Profile>(device.Media.VideoProfiles) : new List<Profile>();
                    return true;
                }
                catch (Exception e)
                {
                    Utility.Logging.HandleSilent(e, "OnvifSource GetVideoSourceConfiguration");
                    sourceconfigs = null;
                    encoders = null;
                    profiles = null;
                    return false;
                }
            }
        }

        #region Streaming Setup

        /// <summary>
        /// Obtain device profiles
        /// </summary>
        public bool GetProfiles(out List<Profile> profiles, out string errorMsg)
        {
            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null)
                {
                    errorMsg = Resources.OnvifConfiguration_DeviceNotReady;
                    profiles = null;
                    return false;
                }

                if (device.Media == null || device.Media.VideoProfiles == null)
                    profiles = new List<Profile>();
                else
                    profiles = device.Media.VideoProfiles.ToList();

                errorMsg = string.Empty;
                return true;
            }
        }

        /// <summary>
        /// Check if provided profile name already exists
        /// </summary>
        /// <param name="name">name of the profile to check</param>
        /// <param name="token">token of the profile to check. If provided and profile with this token exists, it's allowed to have profile name the same as the one with specified token.</param>
        public bool ProfileAlreadyExist(string name, string token)
        {
            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null || device.Media == null)
                    return false;
                return device.Media.ProfileAlreadyExist(name, token);
            }
        }

        public void CreateNewProfile(string name, string token, string sourceConfigToken, string encoderToken)
        {
            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null || device.Media == null)
                    return;

                device.Media.CreateProfile(name, token, sourceConfigToken, encoderToken);
                device.Media.ReloadProfiles();
            }
        }

        public bool DeleteProfiles(List<string> tokens, Action<string> beginDeleteCallback, out string error)
        {
            if (tokens == null || tokens.Count == 0)
            {
                error = String.Empty;
                return true;
            }

            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null || device.Media == null)
                {
                    error = Resources.OnvifConfiguration_DeviceNotReady;
                    return false;
                }

                error = string.Empty;
                bool success = true;
	            foreach (string token in tokens)
	            {
	                try
	                {
                        if (beginDeleteCallback != null)
                            beginDeleteCallback(token);
                        device.Media.DeleteProfile(token);
	                }
	                catch (Exception ex)
	                {
	                    success = false;
                        if (!string.IsNullOrEmpty(error))
                            error += "\r\n";
	                    error += ex.Message;
	                }
	            }

                device.Media.ReloadProfiles();
                return success;
            }
        }

        /// <summary>
        /// Get device encoders
        /// </summary>
        public bool GetEncoders(out List<VideoEncoderConfiguration> encoders, out string errorMsg)
        {
            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null)
                {
                    errorMsg = Resources.OnvifConfiguration_DeviceNotReady;
                    encoders = null;
                    return false;
                }

                if (device.Media == null || device.Media.VideoEncoderConfigurations == null)
                    encoders = new List<VideoEncoderConfiguration>();
                else
                    encoders = device.Media.VideoEncoderConfigurations.ToList();
                errorMsg = string.Empty;
                return true;
            }
        }

        public string GetAllowedEncodingFilterString(string encodingColumnName)
        {
            if (AllowedEncodings == null) { return string.Empty; }

            StringBuilder filterBuilder = new StringBuilder();
            bool firstPass = true;
            foreach (var encoding in AllowedEncodings)
            {
                if (encoding != VideoEncoding.JPEG)
                {

                    if (!firstPass)
                    {
                        filterBuilder.Append(" OR ");
                    }
                    else
                    {
                        firstPass = false;
                    }
                    filterBuilder.AppendFormat("[{0}] = '{1}'", encodingColumnName, encoding.ToString());
                }
            }
            return filterBuilder.ToString();
        }

        public void GetEncodingData(VideoEncoding encoding, out List<string> profiles, out IntRange gopSizeRange, out IntRange frameRateRange, out IntRange intervalRange, out IntRange bitrateRange, out List<VideoResolution> resolutions)
        {
            profiles = null;
            gopSizeRange = null;
            frameRateRange = null;
            intervalRange = null;
            bitrateRange = null;
            resolutions = null;

            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || EncoderConfigurationOptions == null) return;

                if (encoding == VideoEncoding.H264 && EncoderConfigurationOptions.H264 != null)
                {
                    profiles = EncoderConfigurationOptions.H264.H264ProfilesSupported != null ?
                                    EncoderConfigurationOptions.H264.H264ProfilesSupported.Select(p => p.ToString()).ToList() : null;
                    gopSizeRange = EncoderConfigurationOptions.H264.GovLengthRange;
                    frameRateRange = EncoderConfigurationOptions.H264.FrameRateRange;
                    intervalRange = EncoderConfigurationOptions.H264.EncodingIntervalRange;
                    resolutions = EncoderConfigurationOptions.H264.ResolutionsAvailable != null ? EncoderConfigurationOptions.H264.ResolutionsAvailable.ToList() : null;
                    bitrateRange = (EncoderConfigurationOptions.Extension != null &&
                                    EncoderConfigurationOptions.Extension.H264 != null) ? EncoderConfigurationOptions.Extension.H264.BitrateRange : null;
                }

                else if (encoding == VideoEncoding.MPEG4 && EncoderConfigurationOptions.MPEG4 != null)
                {
                    profiles = EncoderConfigurationOptions.MPEG4.Mpeg4ProfilesSupported != null ?
                        EncoderConfigurationOptions.MPEG4.Mpeg4ProfilesSupported.Select(p => p.ToString()).ToList() : null;
                    gopSizeRange = EncoderConfigurationOptions.MPEG4.GovLengthRange;
                    frameRateRange = EncoderConfigurationOptions.MPEG4.FrameRateRange;
                    intervalRange = EncoderConfigurationOptions.MPEG4.EncodingIntervalRange;
                    resolutions = EncoderConfigurationOptions.MPEG4.ResolutionsAvailable != null ? EncoderConfigurationOptions.MPEG4.ResolutionsAvailable.ToList() : null;
                    bitrateRange = (EncoderConfigurationOptions.Extension != null &&
                                    EncoderConfigurationOptions.Extension.MPEG4 != null) ? EncoderConfigurationOptions.Extension.MPEG4.BitrateRange : null;
                }

                else if (encoding == VideoEncoding.JPEG && EncoderConfigurationOptions.JPEG != null)
                {
                    frameRateRange = EncoderConfigurationOptions.JPEG.FrameRateRange;
                    intervalRange = EncoderConfigurationOptions.JPEG.EncodingIntervalRange;
                    resolutions = EncoderConfigurationOptions.JPEG.ResolutionsAvailable != null ? EncoderConfigurationOptions.JPEG.ResolutionsAvailable.ToList() : null;
                    bitrateRange = (EncoderConfigurationOptions.Extension != null && 
                                    EncoderConfigurationOptions.Extension.JPEG != null) ? EncoderConfigurationOptions.Extension.JPEG.BitrateRange : null;
                }
            }
        }

        public bool UpdateEncodingConfiguration(VideoEncoderConfiguration config, out string error)
        {
            using (Locker l = Locker.AcquireLock(deviceLock))
            {
                if (!l.LockAcquired || device == null || device.Media == null)
                {
                    error = Resources.OnvifConfiguration_DeviceNotReady;
                    return false;
                }

                device.Media.SetVideoEncoderConfiguration(config);
                error = string.Empty;
                return true;
            }
        }
        #endregion

        #region Properties

        protected override AddressString.Protocol Protocol
        {
            get { return AddressString.Protocol.HTTP; }
        }

        #region DiscoveredDevices

        public List<FoundDeviceInfo> DiscoveredDevices
        {
            get
            {
                using (Locker l = Locker.AcquireLock(discoveryLock))
                {
                    if (!l.LockAcquired)
                    {
                        qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, "Unable to lock in DiscoveredDevices");
                        return null;
                    }

                    return this._discoveredDevices;
                }
            }
        }

        #endregion

        #region NetworkProtocol

        public List<OnvifNetworkProtocolWrapper> NetworkProtocols
        {
            get;
            set;
        }


        #endregion

        #region Profiles

        public List<Profile> Profiles
        {
            get;
            set;
        }

        #endregion
        

        
        #region SerialNr


        public string SerialNr
        {
            get { return _serialNr; }
            set 
            { 
                if (_serialNr != value) 
                { 
                    _serialNr = value; 
                    RaisePropertyChanged(SerialNrPropName);
                } 
            }
        }
        #endregion
 
        #region IpAddress


        public string IpAddress
        {
            get { return _IpAddress; }
            set 
            { 
                if (_IpAddress != value) 
                { 
                    _IpAddress = value;
                    RaisePropertyChanged(IpAddressPropName);
                } 
            }
        }
        #endregion

        #region EnableSettingsInput
        public override bool EnableSettingsInput
        {
            get { return _enableSettingsInput; }
            set
            {
                if (_enableSettingsInput != value)
                {
                    _enableSettingsInput = value;
                    RaisePropertyChanged(EnableSettingsInputPropName);
                }
            }
        }
        #endregion

        #region ProtocolWrapper

        public OnvifNetworkProtocolWrapper ProtocolWrapper
        {
            get { return _protocolWrapper; }
            set
            {
                if (_protocolWrapper != value)
                {
                    _protocolWrapper = value;
                    RaisePropertyChanged(ProtocolWrapperPropName);
                    TransportProtocol = value.Protocol; //Update current address to match selected network protocol
                }
            }
        }
        
        #endregion
        
        #region DeviceProfile

        public Profile DeviceProfile
        {
            get { return _deviceProfile; }
            set
            {
                if (_deviceProfile != value)
                {
                    _deviceProfile = value;
                    RaisePropertyChanged(DeviceProfilePropName);

                    if (device != null)
                        device.ProfileToken = value == null ? string.Empty : value.token;

                    DeviceProfileAllowed = (value != null && ProfileIsAllowed(value.VideoEncoderConfiguration));
                    if (DeviceProfileAllowed)
                    {
                        RaisePropertyChanged(SourcePropName);
                        RaisePropertyChanged(EncodingPropName);
                        RaisePropertyChanged(ResolutionPropName);
                        RaisePropertyChanged(QualityPropName);
                        GopSize = GetGopSize(_deviceProfile.VideoEncoderConfiguration);
                        RaisePropertyChanged(FrameRateLimitPropName);
                        RaisePropertyChanged(BitRateLimitPropName);
                        int framerate;    
                        if ((framerate = _deviceProfile?.VideoEncoderConfiguration?.RateControl?.FrameRateLimit ?? 0) != 0)
                            FrameRate = framerate;
                    }
                }
            }
        }

        #endregion

        #region Profile Configuration Dependent Info

        //Following properties based upon selected profile

        #region Source

        public string Source
        {
            get
            {
                if (!DeviceProfileAllowed || _deviceProfile == null ||
                    _deviceProfile.VideoSourceConfiguration == null)
                    return string.Empty;

                return _deviceProfile.VideoSourceConfiguration.Name;
            }
        }

        #endregion

        #region Encoding

        public string Encoding
        {
            get
            {
                if (!DeviceProfileAllowed || _deviceProfile == null)
                    return string.Empty;

                return _deviceProfile.VideoEncoderConfiguration.Encoding.ToString();
            }
        }

        #endregion

        #region Resolution

        public string Resolution
        {
            get
            {
                if (!DeviceProfileAllowed || _deviceProfile == null ||
                    _deviceProfile.VideoEncoderConfiguration.Resolution == null)
                    return string.Empty;

                return _deviceProfile.VideoEncoderConfiguration.Resolution.ToString();
            }
        }
        #endregion

        #region Quality

        public string Quality
        {
            get
            {
                if (!DeviceProfileAllowed || _deviceProfile == null)
                    return string.Empty;

                return _deviceProfile.VideoEncoderConfiguration.Quality.ToString();
            }
        }

        #endregion

        #region FrameRateLimit

        public string FrameRateLimit
        {
            get
            {
                if (!DeviceProfileAllowed || _deviceProfile == null ||
                    _deviceProfile.VideoEncoderConfiguration.RateControl == null)
                    return string.Empty;
                

                return string.Format("{0} {1}", _deviceProfile.VideoEncoderConfiguration.RateControl.FrameRateLimit, 
                                                Resources.CameraStatus_FPSAbbreviation);
            }
        }

        #endregion

        #region BitRateLimit

        public string BitRateLimit
        {
            get
            {
                if (!DeviceProfileAllowed || _deviceProfile == null ||
                    _deviceProfile.VideoEncoderConfiguration.RateControl == null)
                    return string.Empty;

                return string.Format("{0} {1}", _deviceProfile.VideoEncoderConfiguration.RateControl.BitrateLimit,
                                                Resources.CameraStatus_KBitrateAbbreviation);
            }
        }

        #endregion
                
        #endregion

        #region AllowDiscoveryStart

        [TypeConverter(typeof(BoolInverter))]
        public bool AllowDiscoveryStart
        {
            get { return (discoveryWorker != null && !discoveryWorker.DiscoveryStarted); }
        }

        #endregion

        #region SelectedDeviceInfo

        public FoundDeviceInfo SelectedDeviceInfo
        {
            get { return _selectedDeviceInfo; }
            set
            {
                if (_selectedDeviceInfo != value)
                {
                    _selectedDeviceInfo = value;
                    RaisePropertyChanged(SelectedDeviceInfoPropName);
                    RaisePropertyChanged(AllowSelectDevicePropName);
                }
            }
        }

        #endregion

        #region AllowSelectDevice

        public bool AllowSelectDevice
        {
            get { return !ReadOnly && _selectedDeviceInfo != null; }
        }

        #endregion

        #region DeviceProfileAllowed

        public bool DeviceProfileAllowed
        {
            get { return _deviceProfileAllowed; }
            set
            {
                if (_deviceProfileAllowed != value)
                {
                    _deviceProfileAllowed = value;
                    RaisePropertyChanged(DeviceProfileAllowedPropName);
                }
            }
        }

        #endregion

        #region Add. KeepAliveTimer
        public const string UseKeepAliveTimerPropName = "UseKeepAliveTimer";

        private bool _useKeepAliveTimer = true;

        [TypeConverter(typeof(BoolInverter))]
        public bool UseKeepAliveTimer
        {
            get { return _useKeepAliveTimer; }
            set
            {
                if (_useKeepAliveTimer != value)
                {
                    _useKeepAliveTimer = value;
                    RaisePropertyChanged(UseKeepAliveTimerPropName);
                }
            }
        }

        public const string KeepAliveTimerConfigIsSupportedPropName = "KeepAliveTimerConfigIsSupported";
        private bool _keepAliveTimerConfigIsSupported = true;
        public bool KeepAliveTimerConfigIsSupported
        {
            get { return _keepAliveTimerConfigIsSupported; }
            set
            {
                if (_keepAliveTimerConfigIsSupported != value)
                {
                    _keepAliveTimerConfigIsSupported = value;
                    RaisePropertyChanged(KeepAliveTimerConfigIsSupportedPropName);
                }
            }
        }
        private static int[] KeepAliveTimerConfigSupportedMinServerVersion = { 4, 0, 4 };
        #endregion

        #endregion

        protected virtual bool IsRtsp => false;

        public virtual void RefreshSettings()
        {          
            OnvifSourceConfig rawConfig = (OnvifSourceConfig)CamSourceConfig;
            {
                var camVM = CamConfigVm;
                if (camVM?.ServerConfigVm != null)
                {
                    if (camVM.ServerConfigVm.CheckServerVersion(KeepAliveTimerConfigSupportedMinServerVersion[0],
                        KeepAliveTimerConfigSupportedMinServerVersion[1],
                        KeepAliveTimerConfigSupportedMinServerVersion[2]))
                        KeepAliveTimerConfigIsSupported = true;
                    else
                        KeepAliveTimerConfigIsSupported = false;
                }
                else
                    KeepAliveTimerConfigIsSupported = false;

                UseKeepAliveTimer = !rawConfig.SkipKeepAlive;

                if (!IsRtsp)
                {
                    try
                    {
                        using (Locker l = Locker.AcquireLock(deviceLock))
                        {
                            if (!l.LockAcquired)
                                throw new Exception("deviceLock not acquired");

                            Model = device != null ? device.Model : string.Empty;
                            Firmware = device != null ? device.FirmwareVer : string.Empty;
                            SerialNr = device != null ? device.SerialNumber : string.Empty;

                            IpAddress = device != null ? device.IPAddress : rawConfig.IPAddress;

                            LoadDeviceNetworkProtocols();
                            OnvifNetworkProtocolWrapper transportProtocol;
                            //Select protocol according to ...
                            if (TryGetTransportProtocol(rawConfig.TransportProtocol, out transportProtocol))
                                ProtocolWrapper = transportProtocol;
                            else
                                SelectDefaultNetworkProtocol();

                            LoadDeviceProfiles();
                            DeviceProfile = Profiles.FirstOrDefault(pr => pr.token == rawConfig.ProfileToken);
                            //Select profile according to the rawConfig.ProfileToken ...
                            if (DeviceProfile == null)
                                SelectDefaultProfile();

                            bool supportPtz = device != null && device.PTZ != null && device.PTZ.Supported;
                            if (!supportPtz)
                            {
                                EnablePTZ = false; //cannot use PTZ device
                            }
                            else
                            {
                                EnablePTZ = !((CameraSourceConfig)rawConfig).DisablePTZ;
                            }
                            SupportPTZ = supportPtz;
                            EnableSettingsInput = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.Logging.HandleSilent(ex, "OnvifSource RefreshSettings");
                    }
                }
            }
        }

        public void RefreshDefaultComboValues()
        {
            RaisePropertyChanged(ProtocolWrapperPropName);
            RaisePropertyChanged(DeviceProfilePropName);
        }

        public override void UpdateSettings()
        {
            OnvifSourceConfig rawConfig = (OnvifSourceConfig)CamSourceConfig;
            try
            {
                if (device == null || deviceInfo == null)
                    return;

                rawConfig.AuthenticationRequired = WithAuthentication;
                rawConfig.URI = deviceInfo.DeviceUri;
                rawConfig.CameraName = deviceInfo.Name;

                rawConfig.IPAddress = device.IPAddress;

                OnvifNetworkProtocolWrapper np = ProtocolWrapper;
                rawConfig.TransportProtocol = np != null ? np.ToString() : string.Empty;
                Profile prof = DeviceProfile;
                if (prof != null)
                {
                    rawConfig.ProfileToken = prof.token;
                    rawConfig.ProfileName = prof.Name;
                    VideoEncoderConfiguration encConfig = prof.VideoEncoderConfiguration;
                    if (encConfig != null)
                    {
                        rawConfig.ProfileVideoEncoderQuality = encConfig.Quality;
                        VideoEncoding enc = encConfig.Encoding;
                        rawConfig.Encoding = enc.ToString();
                        int gopsize = GetGopSize(encConfig);
                        if (gopsize > 0)
                            ((CameraSourceConfig)rawConfig).GopSize = gopsize;

                        VideoResolution resolution = encConfig.Resolution;
                        if (resolution != null)
                        {
                            ((CameraSourceConfig)rawConfig).Width = resolution.Width;
                            ((CameraSourceConfig)rawConfig).Height = resolution.Height;
                        }

                        VideoRateControl rate = encConfig.RateControl;
                        if (rate != null)
                        {
                            rawConfig.ProfileVideoEncoderBitrateLimit = rate.BitrateLimit;
                            if (rate.FrameRateLimit > 0)
                                rawConfig.Framerate = rate.FrameRateLimit;
                        }
                    }

                    VideoSourceConfiguration videoSource = prof.VideoSourceConfiguration;
                    if (videoSource != null)
                        rawConfig.ProfileVideoSource = videoSource.Name;
                }
            }
            finally
            {                
                rawConfig.KeepAlive = UseKeepAliveTimer
                    ? RtspKeepAliveState.KeepAliveSuported_Active
                    : RtspKeepAliveState.KeepAliveSuported_Disabled;

                base.UpdateSettings();
            }
        }

        protected void SelectDefaultNetworkProtocol()
        {
            if (NetworkProtocols != null && NetworkProtocols.Any())
                ProtocolWrapper = NetworkProtocols[0];
        }

        private void SelectDefaultProfile()
        {
            if (Profiles != null && Profiles.Any())
                DeviceProfile = Profiles[0];
        }

        #region PropertyDiscard

        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                List<string> discardList = new List<string>() 
                { 
                    AllowDiscoveryStartPropName,
                    AllowSelectDevicePropName,
                    DeviceProfileAllowedPropName,
                };
                if (base.PropertyNamesToDiscard != null)
                    discardList.AddRange(base.PropertyNamesToDiscard);

                return discardList;
            }
        }
        #endregion

        #region Progress

        public void AttachLoaderMonitor(IOnvifLoaderMonitor monitor)
        {
            loaderMonitor = monitor;

            if(monitor == null)
                return;

            using (Locker l = Locker.AcquireLock(loaderMonitorLock))
            {
                if (!l.LockAcquired)
                    return;

                if(iRefresh != 0)
                {
                    ThreadPool.QueueUserWorkItem((state) =>
                    {
                        monitor.StartOnvifLoading();
                    });
                }
            }
        }

        #endregion

        #region additional streaming

        public override bool AllowAdditionalStreaming => true;

        public override int MaxAllowed => 2;

        public override AdditionalSource[] CreateSources(int amount)
        {
            var arr = new OnvifAdditionalSource[amount];
            return arr;
        }

        public override AdditionalSource CreateSource(int serialNr, AlternativeLiveSourceConfig additionalConfig, out System.Windows.Forms.Control control)
        {
            var source = new OnvifAdditionalSource(this.CamConfigVm, serialNr, additionalConfig);

            var profiles = this.Profiles != null ? new List<Profile>(Profiles) : new List<Profile>();
            source.ProfileList = profiles;

            control = new AdditionalOnvifStreamControl(source);

            return source;
        }

        public override CameraType CamType => CameraType.Onvif;

        public override void SetAdditionalStreamSettings(AdditionalSource source, AlternativeLiveSourceConfig additionalStreamConfig)
        {
            var onvifSource = source as OnvifAdditionalSource;
            if (onvifSource != null)
            {
                var addConfig = additionalStreamConfig.CamSource as OnvifSourceConfig;
                var prof = onvifSource.DeviceProfile;
                if (addConfig != null && prof != null)
                {
                    addConfig.ProfileToken = prof.token;
                    addConfig.ProfileName = prof.Name;
                    VideoEncoderConfiguration encConfig = prof.VideoEncoderConfiguration;
                    if (encConfig != null)
                    {
                        addConfig.ProfileVideoEncoderQuality = encConfig.Quality;
                        VideoEncoding enc = encConfig.Encoding;
                        addConfig.Encoding = enc.ToString();
                        int gopsize = GetGopSize(encConfig);
                        if (gopsize > 0)
                            ((CameraSourceConfig)addConfig).GopSize = gopsize;

                        VideoResolution resolution = encConfig.Resolution;
                        if (resolution != null)
                        {
                            ((CameraSourceConfig)addConfig).Width = resolution.Width;
                            ((CameraSourceConfig)addConfig).Height = resolution.Height;
                        }

                        VideoRateControl rate = encConfig.RateControl;
                        if (rate != null)
                        {
                            addConfig.ProfileVideoEncoderBitrateLimit = rate.BitrateLimit;
                            if (rate.FrameRateLimit > 0)
                                addConfig.Framerate = rate.FrameRateLimit;
                        }
                    }

                    VideoSourceConfiguration videoSource = prof.VideoSourceConfiguration;
                    if (videoSource != null)
                        addConfig.ProfileVideoSource = videoSource.Name;
                }
            }
        }

        private void PushProfiles()
        {
            ExecuteOnAdditionalSources(source => {
                var onvifSource = source as OnvifAdditionalSource;
                if (onvifSource != null)
                {
                    var profiles = this.Profiles != null ? new List<Profile>(Profiles) : new List<Profile>();
                    onvifSource.ProfileList = profiles;
                }
            });
        }

        #endregion
    }
}
