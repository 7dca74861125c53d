/*
 * View model base for network cameras: it holds the editable address, user name and password,
 * shows access-check feedback and runs the login check. ChallengeLogin copies any changed address
 * and credentials into the INetworkCameraConfig and calls the derived ChallengeLogin(object) on a
 * background task. On success it loads the camera's settings and raises CameraSettingsLoaded
 * before calling the caller's callback. Feedback state is changed through an IFormInvoker taken
 * from the config control in Init. The second half manages extra live streams: up to MaxAllowed
 * AdditionalSource objects and their controls are created on first access, matched to saved
 * AlternativeLiveSourceConfig entries from InitConfig, and written back by
 * UpdateAdditionalStreamSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.Logging;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [Obfuscation(Exclude = true)]
    public abstract class BaseNetworkSource : BaseCameraSource, IDisposable, IAdditionalStreamSource
    {
        #region specific property names
        public const string UserNamePropName = "UserName";
        public const string PwdPropName = "Pwd";
        public const string EnableAccessInputPropName = "EnableAccessInput";
        public const string EnableCheckAccessPropName = "EnableCheckAccess";
        public const string AccessErrorMessagePropName = "AccessErrorMessage";
        public const string LoginProgressTextPropName = "LoginProgressText";
        public const string LoginProgressIsVisiblePropName = "LoginProgressIsVisible";
        public const string EnablePortNrInputPropName = "EnablePortNrInput";
        public const string ModelPropName = "Model";
        public const string FirmwarePropName = "Firmware";
        public const string TransportProtocolPropName = "TransportProtocol";
        #endregion specific property names

        #region properties
        /// <summary>
        /// Created in the constructor from the derived Protocol and watched for changes, so every
        /// address edit resets the access feedback.
        /// </summary>
        private AddressString _address;

        public AddressString Address
        {
            get { return _address; }
        }


        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                // Input is trimmed and null becomes empty, so a whitespace-only name counts as no
                // authentication in WithAuthentication. Any real change clears the access feedback
                // before notifying.
                string newValue = (value ?? string.Empty).Trim();
                if (_userName != newValue)
                {
                    _userName = newValue;
                    SetAccessFeedback(false, string.Empty);
                    RaisePropertyChanged(UserNamePropName);
                }
            }
        }


        private string _pwd;

        public string Pwd
        {
            get { return _pwd; }
            set
            {
                // Trimmed like UserName. A change clears the access feedback but raises no
                // notification for Pwd itself.
                string newValue = (value ?? string.Empty).Trim();

                if (_pwd != newValue)
                {
                    _pwd = newValue;
                    SetAccessFeedback(false, string.Empty);
                }
            }
        }


        public bool EnableAccessInput
        {
            get { return _enableAccessInput; }
            set
            {
                if (_enableAccessInput != value)
                {
                    _enableAccessInput = value;

                    // The check button and port field are derived from this flag, so their
                    // notifications are raised together with it.
                    RaisePropertyChanged(EnableAccessInputPropName);
                    RaisePropertyChanged(EnableCheckAccessPropName);
                    RaisePropertyChanged(EnablePortNrInputPropName);
                }
            }
        }

        /// <summary>
        /// read only property needed to endable accesscheck button
        /// </summary>
        public bool EnableCheckAccess
        {
            // Requires both a non-empty relative address and enabled access input;
            // OnAddressPropertyChanged re-raises it when RelativeAddress changes.
            get { return !string.IsNullOrEmpty(Address.RelativeAddress) && _enableAccessInput; }
        }

        public bool EnablePortNrInput
        {
            // Requires the address to use a port and access input to be enabled; it is re-raised
            // when UsePort changes.
            get { return Address.UsePort && _enableAccessInput; }
        }

        private string _accessErrorMessage;

        [TypeConverter(typeof(AccessErrorToColor))]
        public string AccessErrorMessage
        {
            get { return _accessErrorMessage; }
            set
            {
                if (_accessErrorMessage != value)
                {
                    _accessErrorMessage = value;
                    RaisePropertyChanged(AccessErrorMessagePropName);
                }
            }
        }

        /// <summary>
        /// Set by SetAccessFeedback and cleared by ResetVisualProperties. While it is false,
        /// UpdateAccessInfo always reports a change, so the login is checked again.
        /// </summary>
        public bool AccessIsValid { get; set; }

        private string _loginProgressText;

        public string LoginProgressText
        {
            get { return _loginProgressText; }
            set
            {
                if (_loginProgressText != value)
                {
                    // Visibility is derived from this text, so both notifications are raised. A
                    // null or empty text hides the progress display.
                    _loginProgressText = value;
                    RaisePropertyChanged(LoginProgressTextPropName);
                    RaisePropertyChanged(LoginProgressIsVisiblePropName);
                }
            }
        }

        public bool LoginProgressIsVisible
        {
            get { return !string.IsNullOrEmpty(_loginProgressText); }
        }

        public bool WithAuthentication
        {
            get
            {
                return !string.IsNullOrEmpty(_userName);
            }
        }

        private string _model;

        public string Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged(ModelPropName);
                }
            }
        }

        private string _firmware;

        public string Firmware
        {
            get { return _firmware; }
            set
            {
                if (_firmware != value)
                {
                    _firmware = value;
                    RaisePropertyChanged(FirmwarePropName);
                }
            }
        }

        private NetworkProtocol _transportProtocol;

        public NetworkProtocol TransportProtocol
        {
            get { return _transportProtocol; }
            set
            {
                // While SuppressComboSetter is true, any assigned value is dropped and no
                // notification is raised.
                if (!SuppressComboSetter && _transportProtocol != value)
                {
                    _transportProtocol = value;
                    RaisePropertyChanged(TransportProtocolPropName);
                }
            }
        }


        #endregion properties

        public delegate void CameraLoginCheckFinishedDelegate(bool loginSucceeded, string errorMsg);
        public event EventHandler CameraSettingsLoaded;
        public void RaiseCameraSettingsLoaded()
        {
            if (CameraSettingsLoaded != null)
                CameraSettingsLoaded(this, EventArgs.Empty);
        }


        /// <summary>
        /// Only derived classes can read it, but any caller can set it.
        /// </summary>
        public bool SuppressComboSetter { protected get; set; }

        /// <summary>
        /// True after construction and after any failed feedback; ChallengeLogin sets it to false
        /// as soon as a check starts.
        /// </summary>
        public bool NeedsLoginChallenge { get; private set; }
        /// <summary>
        /// Stays unsignalled until the first InitSettings finishes. InitSettings resets it on entry
        /// and sets it in finally, so waiters are released even when loading fails.
        /// </summary>
        private ManualResetEvent evInitSettings = new ManualResetEvent(false);
        public ManualResetEvent InitSettingsWaitHandle
        {
            get { return evInitSettings; }
        }

        /// <summary>
        /// Read from the base constructor, so the derived override runs before the derived
        /// constructor body and must not depend on fields set there.
        /// </summary>
        protected abstract AddressString.Protocol Protocol { get; }
        /// <summary>
        /// The initial state requires a login challenge and treats access as not valid.
        /// </summary>
        protected BaseNetworkSource(CameraSourceConfig camSourceConfig, Type tpDesired)
            : base(camSourceConfig, tpDesired)
        {
            _address = new AddressString(Protocol);
            _address.PropertyChanged += OnAddressPropertyChanged;
            AccessIsValid = false;
            SuppressComboSetter = false;
            NeedsLoginChallenge = true;
        }

        public override void Init(Control configControl, bool bIsNew)
        {
            base.Init(configControl, bIsNew);
            // Returns after the base PTZ copy unless the control is a BaseCameraAccessControl. The
            // invoker is that control cast to IFormInvoker, which is null when the control does
            // not implement the interface.
            if (configControl == null || !typeof(BaseCameraAccessControl).IsAssignableFrom(configControl.GetType()))
            {
                return;
            }
            visualInvoker = configControl as IFormInvoker;
            _address.InitVisualInvoker(visualInvoker);
            // Loads address and credentials from the config; the UserName and Pwd setters then
            // clear the access feedback through the invoker just set.
            InitAddress();
        }

        public abstract bool EnableSettingsInput { get; set; }

        public void InitSettings()
        {
            try
            {
                evInitSettings.Reset();
                InitSourceSettings();
            }
            catch (Exception e)
            {
                // Exceptions from InitSourceSettings are logged silently and not rethrown to the
                // caller.
                CaptureCAM.Utility.Logging.HandleSilent(e, "BaseNetworkSource InitSettings");
            }
            finally
            {
                evInitSettings.Set();
            }
        }

        protected abstract void InitSourceSettings();

        protected void InitAddress()
        {
            // The cast throws if CamSourceConfig does not implement INetworkCameraConfig. The
            // cached camConfig is compared and updated later by UpdateAccessInfo.
            camConfig = (INetworkCameraConfig)CamSourceConfig;
            Address.UpdateAddress(camConfig.Address, camConfig.PortNr);
            UserName = camConfig.UserName;
            Pwd = camConfig.Password;
        }

        /// <summary>
        /// Unhooks the address handler, drops the forwarded handler and disposes the additional
        /// stream controls.
        /// </summary>
        public virtual void Dispose()
        {
            _address.PropertyChanged -= OnAddressPropertyChanged;
            DetachHandler();
            DisposeAdditionalStreamControls();
        }

        private void OnAddressPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any address property change invalidates earlier access feedback, re-raises the flag
            // derived from it, and is forwarded to the single handler set by AttachHandler.
            SetAccessFeedback(false, string.Empty);
            if (e.PropertyName == "RelativeAddress")
                RaisePropertyChanged(EnableCheckAccessPropName);
            else if (e.PropertyName == "UsePort")
                RaisePropertyChanged(EnablePortNrInputPropName);
            if (currPropChangedHandler != null)
                currPropChangedHandler(sender, e);
        }

        private bool UpdateAccessInfo()
        {
            // Returns true, meaning a login check is needed, when there is no cached config to
            // compare with.
            if (camConfig == null || Address == null)
                return true;
            bool bUpdated = false;
            string address = IPAdress;
            // User name below is also compared ignoring case, so a change that only differs in case
            // is not written back; the password is compared exactly.
            if (string.Compare(camConfig.Address, address, StringComparison.OrdinalIgnoreCase) != 0)
            {
                camConfig.Address = address;
                bUpdated = true;
            }
            bool bUsePort = Address.UsePort;
            int port = Address.Port;
            // The stored port keeps its number, and its sign records whether it is used: positive
            // when UsePort is set, negative otherwise. For example, UsePort false with port 554
            // stores -554, and UsePort true with -80 stores 80.
            if (((bUsePort && port < 0) || (!bUsePort && port > 0)))
                port *= -1;

            if (camConfig.PortNr != port)
            {
                camConfig.PortNr = port;
                bUpdated = true;
            }
            if (string.Compare(camConfig.UserName, UserName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                camConfig.UserName = UserName;
                bUpdated = true;
            }
            if (string.Compare(camConfig.Password, Pwd, StringComparison.Ordinal) != 0)
            {
                camConfig.Password = Pwd;
                bUpdated = true;
            }
            // Access that is not yet valid forces a check even when nothing changed. False is
            // returned only when every field matches and access was already valid.
            if (!AccessIsValid)
                bUpdated = true;
            return bUpdated;
        }

        /// <summary>
        /// Runs on a background task with the cancellation token boxed as state. It returns an
        /// error message; null, empty or the AccessOK text mean success.
        /// </summary>
        protected abstract string ChallengeLogin(object state);

        #region properties to implement decendants


        protected abstract string IPAdress { get; }

        #endregion properties to implement decendants

        #region visual invoker

        private IFormInvoker visualInvoker;

        /// <summary>
        /// Without an invoker, only the URI is rebuilt with false. With one, the method hands
        /// itself to SafeInvoke and returns early when guiBlocked is reported. Otherwise it
        /// disables settings and access input, invalidates access and clears the message before
        /// rebuilding the URI with true.
        /// </summary>
        private void ResetVisualProperties()
        {
            if (visualInvoker == null)
            {
                Address.RebuildUri(false);
                return;
            }
            bool guiBlocked;
            visualInvoker.SafeInvoke(new Action(ResetVisualProperties), out guiBlocked);
            if (guiBlocked)
                return;
            EnableSettingsInput = false;
            EnableAccessInput = false;
            AccessIsValid = false;
            AccessErrorMessage = string.Empty;
            Address.RebuildUri(true);
        }

        /// <summary>
        /// Does nothing until Init supplies an invoker, so access state from before Init is kept.
        /// It uses the same SafeInvoke pattern as ResetVisualProperties. Success shows the AccessOK
        /// resource text; failure shows msg and requires a new login challenge. Access input is
        /// re-enabled in both cases.
        /// </summary>
        public void SetAccessFeedback(bool bIsSuccess, string msg)
        {
            if (visualInvoker == null)
                return;
            bool bGuiBlocked;
            visualInvoker.SafeInvoke(new Action<bool, string>(SetAccessFeedback), out bGuiBlocked, bIsSuccess, msg);
            if (bGuiBlocked)
                return;
            EnableAccessInput = true;
            AccessIsValid = bIsSuccess;
            if (bIsSuccess)
            {
                AccessErrorMessage = Resources.AxisConfiguration_AccessOK;
            }
            else
            {
                AccessErrorMessage = msg;
                NeedsLoginChallenge = true;
            }
        }

        #endregion visual invoker

        public void ChallengeLogin(CameraLoginCheckFinishedDelegate callback, Action startInitSourceSettingsAction, CancellationTokenSource cts)
        {
            // A null token source means the check cannot be cancelled, and this overload always
            // resets the visual properties.
            ChallengeLogin(callback, startInitSourceSettingsAction, cts != null ? cts.Token : CancellationToken.None, true);
        }

        public void ChallengeLogin(CameraLoginCheckFinishedDelegate callback, Action startInitSourceSettingsAction, CancellationToken ct, bool raiseVisualProperties)
        {
            NeedsLoginChallenge = false;
            // The current message is captured before ResetVisualProperties clears it. When
            // UpdateAccessInfo finds nothing changed, the task returns this message instead of
            // contacting the camera, and a stored AccessOK text then counts as success.
            string orgMessage = AccessErrorMessage;
            if (raiseVisualProperties)
                ResetVisualProperties();
            else
                Address.RebuildUri(false);
            var localToken = ct;
            // The token is passed both as the cancellation token and as state. If it is already
            // cancelled before the task starts, the continuation reports the standard
            // OperationCanceledException message.
            Task<string>.Factory.StartNew(
                state =>
                {
                    return UpdateAccessInfo() ? ChallengeLogin(state) : orgMessage;
                }, localToken, localToken)
                    .ContinueWith(t =>
                    {
                        string result;
                        if (t.IsFaulted)
                            result = t.Exception.GetBaseException().Message;
                        else if (t.IsCanceled)
                            result = new OperationCanceledException().Message;
                        else
                            result = t.Result;
                        // Success means a null or empty result or the AccessOK text; a faulted
                        // task yields the innermost exception's message instead.
                        var bSuccess = string.IsNullOrEmpty(result) || result == Resources.AxisConfiguration_AccessOK;
                        if (bSuccess)
                        {
                            if (startInitSourceSettingsAction != null)
                                startInitSourceSettingsAction();

                            // Calls InitSourceSettings directly rather than InitSettings, so
                            // evInitSettings is neither reset nor set on this path.
                            InitSourceSettings();
                            RaiseCameraSettingsLoaded();
                        }

                        if (callback != null)
                            callback(bSuccess, result);
                        // Runs after the callback whether or not the login succeeded.
                        if (CamConfigVm != null && CamConfigVm.ServerConfigVm != null)
                            CamConfigVm.ServerConfigVm.ReloadSelectedTreeNodeBindings();
                    });
        }

        public void OpenWebInterface()
        {
            if (Address == null)
                throw new Exception("Address not yet set");
            var axisAddress = Address.ToString();
            qualeliaLogger.DebugFormat("Opening Axis webinterface <<{0}>>", axisAddress);
            // Process.Start with a plain string hands the address to the shell, which opens a URL
            // in the default browser.
            Process.Start(axisAddress);
        }

        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                // UI-only state names to discard, merged with any names the base class lists.
                List<string> ret = new List<string>
                                   {
                                       EnableAccessInputPropName, EnableCheckAccessPropName, AccessErrorMessagePropName, LoginProgressTextPropName, 
                                       LoginProgressIsVisiblePropName, EnablePortNrInputPropName, EnableSettingsInputPropName
                                   };
                if (base.PropertyNamesToDiscard != null)
                    ret.AddRange(base.PropertyNamesToDiscard);
                return ret;
            }
        }

        #region additional streaming stuff

        public abstract bool AllowAdditionalStreaming { get; }
        public abstract int MaxAllowed { get; }
        public abstract AdditionalSource[] CreateSources(int amount);
        public abstract AdditionalSource CreateSource(int serialNr, AlternativeLiveSourceConfig additionalConfig, out Control control);

        private Control[] additionalStreamConfigControls;
        public Control[] AdditionalStreamConfigControls
        {
            get { return GetOrCreateAdditionalStreamControls(); }
        }

        /// <summary>
        /// Builds the sources and controls once and caches the control array. When MaxAllowed is
        /// zero or less, nothing is cached and null is returned.
        /// </summary>
        private Control[] GetOrCreateAdditionalStreamControls()
        {
            if (additionalStreamConfigControls != null)
                return additionalStreamConfigControls;

            if (MaxAllowed > 0)
            {
                additionalStreamConfigControls = new Control[MaxAllowed];
                additionalSources = CreateSources(MaxAllowed);
                // Serial numbers default to 1 through MaxAllowed, one per slot.
                int[] ids = new int[MaxAllowed];
                for (int i = 0; i < MaxAllowed; ++i)
                    ids[i] = i + 1;
                if (additionalStreamConfigs != null && additionalStreamConfigs.Length > 0)
                {
                    // Saved ids take over their slot, and any other slot holding the same number
                    // gets a fresh id above both the largest saved id and MaxAllowed. Example:
                    // MaxAllowed 3 and saved ids [3] start as [1,2,3]; slot 0 becomes 3, slot 2
                    // collides and gets max(3,3)+1 = 4, giving [3,2,4]. Negative saved ids keep
                    // the default.
                    int newId = Math.Max(additionalStreamConfigs.Max(cfg => cfg.Id), MaxAllowed) + 1;
                    for (int i = 0; i < additionalStreamConfigs.Length; ++i)
                    {
                        int serialNum = additionalStreamConfigs[i].Id;
                        if (serialNum >= 0)
                        {
                            ids[i] = serialNum;
                            for (int j = 0; j < MaxAllowed; ++j)
                                if (j != i && ids[j] == serialNum)
                                    ids[j] = newId++;
                        }
                    }
                }

                for (int i = 0; i < MaxAllowed; ++i)
                {
                    // InitConfig caps the saved array at MaxAllowed, so slots past its end get a
                    // null config.
                    AlternativeLiveSourceConfig additionalConfig = additionalStreamConfigs != null && additionalStreamConfigs.Length > i ? additionalStreamConfigs[i] : null;
                    int serialNum = ids[i];
                    Control control;
                    AdditionalSource source = CreateSource(serialNum, additionalConfig, out control);
                    // A live port from InitDefaultLivePortNr is applied only to sources whose port
                    // is not already initialized.
                    if (livePort > 0 && !source.PortIsInitialized)
                        source.InitLivePort(livePort);
                    if (cachedChangedTracker != null)
                        source.PropertyChanged += cachedChangedTracker;
                    additionalSources[i] = source;
                    additionalStreamConfigControls[i] = control;
                }
            }

            // The cached tracker is attached once to the new sources and then dropped, also when
            // no sources were created.
            cachedChangedTracker = null;

            return additionalStreamConfigControls;
        }

        /// <summary>
        /// Clears the array, so the next AdditionalStreamConfigControls access creates new sources
        /// and controls.
        /// </summary>
        public void DisposeAdditionalStreamControls()
        {
            if (additionalStreamConfigControls != null)
            {
                foreach (Control ctrl in additionalStreamConfigControls)
                    ctrl.Dispose();
                additionalStreamConfigControls = null;
            }
        }

        AlternativeLiveSourceConfig[] additionalStreamConfigs;
        public abstract void SetAdditionalStreamSettings(AdditionalSource source, AlternativeLiveSourceConfig additionalStreamConfig);

        public void RefreshEnabledBindings()
        {
            if (additionalSources != null)
            {
                foreach (var source in additionalSources)
                    source.RefreshEnabledBindings();
            }
        }

        AdditionalSource[] additionalSources;
        int livePort;

        public void InitDefaultLivePortNr(int port)
        {
            // Remembered for sources created later, while existing sources get the port whether or
            // not theirs was already set.
            livePort = port;
            if (additionalSources != null)
            {
                foreach (var source in additionalSources)
                    source.InitLivePort(port);
            }
        }

        public abstract CameraType CamType { get; }

        public void UpdateAdditionalStreamSettings(CaptureCAM.CameraConfig camConfig)
        {
            // Only active sources are saved. A saved config with the same serial number is reused,
            // otherwise a new one is made. With no active source the list stays null, and
            // AlternativeLiveSources is set to null.
            if (additionalSources != null && camConfig != null)
            {
                List<AlternativeLiveSourceConfig> configs = null;
                foreach (var source in additionalSources)
                {
                    if (!source.IsActive)
                        continue;

                    if (configs == null)
                        configs = new List<AlternativeLiveSourceConfig>();

                    AlternativeLiveSourceConfig additionalConfig = null;
                    if (additionalStreamConfigs != null && additionalStreamConfigs.Length > 0)
                        additionalConfig = additionalStreamConfigs.FirstOrDefault(cnfg => cnfg.Id == source.SerialNr);
                    if (additionalConfig == null)
                        additionalConfig = new AlternativeLiveSourceConfig(CamType);
                    additionalConfig.Id = source.SerialNr;
                    // The port sign records whether the port is fixed: LivePortNr 8554 is stored
                    // as 8554 when fixed and as -8554 when not.
                    additionalConfig.PortNr = (source.WithFixedLivePortNr ? 1 : -1) * source.LivePortNr;
                    SetAdditionalStreamSettings(source, additionalConfig);
                    configs.Add(additionalConfig);
                }
                camConfig.AlternativeLiveSources = configs;
            }
        }


        /// <summary>
        /// Copies at most MaxAllowed saved configs. Controls and ids are built only once, so this
        /// must run before AdditionalStreamConfigControls is first read for these configs to be
        /// used there.
        /// </summary>
        public void InitConfig(CaptureCAM.CameraConfig config)
        {
            additionalStreamConfigs = null;
            if (config != null && config.AlternativeLiveSources != null)
            {
                int count = Math.Min(config.AlternativeLiveSources.Count, MaxAllowed);
                additionalStreamConfigs = new AlternativeLiveSourceConfig[count];
                for (int i = 0; i < count; ++i)
                    additionalStreamConfigs[i] = config.AlternativeLiveSources[i];
            }
        }

        /// <summary>
        /// Subscribes the tracker to existing sources. Before they exist, it is kept in a single
        /// slot that replaces any earlier tracker until the sources are created.
        /// </summary>
        public void AttachChangeTracker(PropertyChangedEventHandler tracker)
        {
            if (tracker != null)
            {
                if (additionalSources != null)
                {
                    foreach (var source in additionalSources)
                        source.PropertyChanged += tracker;
                }
                else
                    cachedChangedTracker = tracker;
            }
        }

        PropertyChangedEventHandler cachedChangedTracker;
        /// <summary>
        /// Unsubscribes from existing sources and always clears the cached tracker, even if it held
        /// a different handler.
        /// </summary>
        public void RemoveChangeTracker(PropertyChangedEventHandler tracker)
        {
            if (additionalSources != null)
            {
                foreach (var source in additionalSources)
                    source.PropertyChanged -= tracker;
            }
            cachedChangedTracker = null;
        }

        protected void ExecuteOnAdditionalSources(Action<AdditionalSource> action)
        {
            if (additionalSources != null && action != null)
            {
                foreach (var source in additionalSources)
                    action(source);
            }
        }
        #endregion additional streaming stuff
        public const string EnableSettingsInputPropName = "EnableSettingsInput";
        protected INetworkCameraConfig camConfig;
        private bool _enableAccessInput = true;
        PropertyChangedEventHandler currPropChangedHandler;
        /// <summary>
        /// Only one handler is kept; a new call replaces the previous one.
        /// </summary>
        public void AttachHandler(PropertyChangedEventHandler handler)
        {
            currPropChangedHandler = handler;
        }

        public void DetachHandler()
        {
            currPropChangedHandler = null;
        }
    }
}
