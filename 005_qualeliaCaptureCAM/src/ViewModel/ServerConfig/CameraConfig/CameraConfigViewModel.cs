/*
 * Holds the editable state of one camera on a server configuration: its name, id, enabled flag,
 * recording mode and type, plus a lazily built StorageConfig and a settings-control wrapper, all
 * written back into a CameraConfig by SaveSettings. The same object is a node in the configuration
 * tree, supplying image, font, colour, tooltip and child nodes. It also drives the add-camera
 * wizard: page callbacks, finishing, and applying the new camera on a background task that waits
 * on a monitor. It challenges network-camera logins by blocking on a wait handle and maps camera
 * status updates onto error and loading flags. Its own PropertyChanged, the storage config and the
 * settings wrapper all feed OnCamSettingsChanged, which marks pending changes and refreshes the
 * tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.View.velveNor;
using qualelia.CaptureCAM.Controls.General;
using System.Drawing;
using System.Reflection;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
	using ConfigTree;

    /// <summary>
    /// Viewmodel for an existing camera configuration.
    /// Supports individual saving to the server and the settings control will directly communicate with the camera settings on the server (this is how the monitor control was implemented).
    /// </summary>
    [Obfuscation(Feature = "rename symbols", Exclude = true)]
    public class CameraConfigViewModel : BaseBindingObject, IDXDataErrorInfo, IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData, IDraggableObject, ICCVisualManagementMonitor, ICamDiagnosticsMonitor
    {
        #region Construction & Destruction

        /// <summary>
        /// A camera configuration to work with, including a reference to its parent.
        /// </summary>
        #region CamConfigVmId

        private Guid vmId = Guid.Empty;
        /// <summary>
        /// Returns a GUID that is set in the constructor.  Not meant for serialization.
        /// </summary>
        public Guid CamConfigVmId { get { return vmId; } }

        #endregion

        #region ServerConfigVm
        /// <summary>
        /// Owning server view model, used for almost every tree refresh, UI invoke and server
        /// request; InternalDispose sets it to null, and ServerName and ApplyConfigTreeRootNode
        /// check for that.
        /// </summary>
        private ServerConfigViewmodel serverVm;
        /// <summary>
        /// 0 while alive, 1 once Dispose has run; switched with Interlocked.Exchange so the cleanup
        /// is queued only once even if Dispose is called from several threads.
        /// </summary>
        private int iDispose;

        public ServerConfigViewmodel ServerConfigVm { get { return serverVm; } }

        /// <summary>
        /// True as soon as Dispose is called, even though InternalDispose runs later through
        /// serverVm.SafeInvoke.
        /// </summary>
        public bool IsDisposed { get { return iDispose == 1; } }
        /// <summary>
        /// Just a shortcut.
        /// </summary>
        public string ServerName
        {
            get
            {
                // After disposal serverVm is null, so callers get an empty string instead of an
                // exception.
                if (serverVm == null)
                    return String.Empty;
                return serverVm.ServerName;
            }
        }
        #endregion

        /// <summary>
        /// Wrapper handed out by the factory for the current CamType; it carries the settings
        /// control, the source view model and the source, stream and display configs that
        /// SaveSettings copies into the config. Null until GetCameraSettingsControl succeeds.
        /// </summary>
        private CameraSettingsControlFactory.CamSettingsControl settingsControlWrapper;
        /// <summary>
        /// Creates or reuses settings-control wrappers per camera type; disposed in
        /// InternalDispose.
        /// </summary>
        private CameraSettingsControlFactory camSettingsControlFactory = new CameraSettingsControlFactory();
        /// <summary>
        /// Created lazily by CreateOrGetStorageConfig; the CameraName setter keeps its CameraName
        /// in step, and SaveSettings copies its storage settings into the config.
        /// </summary>
        private StorageConfig storageConfig;
        /// <summary>
        /// Set by AttachWizard; the wizard command, finish and feedback methods work through it.
        /// </summary>
        private CameraConfigWizard wizardcontrol;

        /// <summary>
        /// Two paths: with no existing config the camera is new, so defaults are set through the
        /// property setters and the storage config is created at once; with an existing config the
        /// backing fields are filled later by LoadInfo without raising change events. For a new
        /// camera config stays null until FinishWizardPage leaves the info page.
        /// </summary>
        public CameraConfigViewModel(ServerConfigViewmodel serverConfigViewModel, global::qualelia.CaptureCAM.CameraConfig existingConfig)
        {
            // Almost every member relies on the server view model, so construction stops here
            // without it.
            if (serverConfigViewModel == null)
                throw new Exception("Unreferenced ServerConfigViewmodel passed");
            // generate a new camera id:
            vmId = Guid.NewGuid();
            serverVm = serverConfigViewModel;
            // Start with no pending apply and no loading spinner; the IsLoading backing setter is
            // private so only status updates change it later.
            IsAddedToTree = false;
            IsLoading = false;
            _applyingConfigurationStarted = false;
            config = existingConfig;
            if (config == null)
            {
                CreateCameraConfig();
                CreateOrGetStorageConfig(); // MUST be here because we need it for default path
            }
            else
            {
                // config was set => isnewcamera == false
                _isNewCamera = false;
                _hasPendingChanges = false;
                if (config.Storage != null)
                    config.Storage.OriginalFileSize = config.Storage.FileSize; // property may not touch HasPendingChanges otherwise
            }
            // Capacity 3 matches the Info, Source and Storage child nodes created below.
            treeNodes = new List<CameraConfigTreeNode>(3);
            // A new camera, or an existing one whose type is not None, gets the three child nodes;
            // an existing config of type None gets no children, so the camera shows no subitems
            // and OnClicked does nothing.
            if (config == null || config.CamType != CameraType.None)
            {
                treeNodes.Add(new CameraConfigTreeNode(Resources.CameraConfiguration_Info,
                    serverConfigViewModel.GetCameraConfigControl(CamConfigControlType.Info), vmId, this));
                treeNodes.Add(new CameraConfigTreeNode(Resources.CameraConfiguration_Source,
                    serverConfigViewModel.GetCameraConfigControl(CamConfigControlType.Settings), vmId, this));
                treeNodes.Add(new CameraConfigTreeNode(Resources.CameraConfiguration_Storage,
                    serverConfigViewModel.GetCameraConfigControl(CamConfigControlType.Storage), vmId, this));
            }

            // Builds treeNodesToShow from the nodes just created; VirtualTreeGetChildNodes reads
            // that list, so it must be filled before the tree asks for children.
            UpdateTreeNodesToShow();
            // Copies the existing config into the backing fields; for a new camera it returns
            // immediately.
            LoadInfo();
        }

        /// <summary>
        /// Uses the property setters, so each assignment raises change events and side effects.
        /// IsNewCamera is set first so the CamType setter below does not try to reload a settings
        /// control, and HasPendingChanges refreshes the tree. storageConfig is still null here, so
        /// the CameraName and IsEnabled setters skip their storage updates.
        /// </summary>
        private void CreateCameraConfig()
        {
            IsNewCamera = true;
            HasPendingChanges = true;

            int camid;
            // The server view model proposes a unique name and returns the matching numeric id
            // through the out parameter; the id is kept as a string.
            CameraName = serverVm.GetNewCameraName(out camid);
            CameraId = camid.ToString();
            IsEnabled = true;
            RecordingMode = CameraRecordingMode.Always;
            EnableLiveVideoWhenNotRecording = false;
            // Needs at least one available camera type, since First throws on an empty sequence.
            CamType = serverVm.CameraTypes.First();
        }

        /// <summary>
        /// Centralized code to initialize the stream config
        /// </summary>
        /// <param name="streamconfig"></param>
        public void InitStream(ref CameraStreamConfig streamconfig)
        {
            // Because the parameter is passed by ref, the caller receives the newly created
            // instance.
            if (streamconfig == null)
            {
                streamconfig = new CameraStreamConfig();
            }
            streamconfig.ReplayStreamPortNr = 24950 + CamIdAsInt;
            // Keeps the sign of the previous live port value; a value of zero counts as negative.
            int nSign = (streamconfig.LiveStreamPortNr > 0) ? 1 : -1;
            streamconfig.LiveStreamPortNr = (25950 + CamIdAsInt) * nSign;
        }
        /// <summary>
        /// Does nothing unless the source implements IAnalogSource; analog sources are initialised
        /// with the list of cameras currently in the server configuration. The ref parameter is not
        /// reassigned.
        /// </summary>
        public void InitAnalogSource(ref CameraSourceConfig sourceConfig)
        {
            IAnalogSource analog = sourceConfig as IAnalogSource;
            if (analog == null)
                return; // not an analog source

            List<global::qualelia.CaptureCAM.CameraConfig> cams = serverVm.CurrentCamerasInConfig;
            analog.InitSource(cams);
        }

        /// <summary>
        /// Mark to dispose, manager will do cleanup
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref iDispose, 1) == 0)
            {
                serverVm.SafeInvoke(new Action(InternalDispose));
            }
        }

        /// <summary>
        /// Detaches from diagnostics monitoring, disposes the child tree nodes and info controls,
        /// unhooks the change handlers and disposes the storage config, factory and apply token
        /// source. serverVm is cleared last because the first step still calls it.
        /// </summary>
        private void InternalDispose()
        {
            serverVm.DetachMonitor((ICamDiagnosticsMonitor)this);
            if (treeNodes != null)
            {
                foreach (CameraConfigTreeNode treeNode in treeNodes)
                    treeNode.Dispose();
                treeNodes.Clear();
            }
            SelectedTabControl = null; // make sure it is removed from the form!
            if (_camStatusControl != null)
            {
                _camStatusControl.Dispose();
                _camStatusControl = null;
            }
            if (_camStatisticsControl != null)
            {
                _camStatisticsControl.Dispose();
                _camStatisticsControl = null;
            }
            if (_camPreviewControl != null)
            {
                _camPreviewControl.Dispose();
                _camPreviewControl = null;
            }

            // Removes the self-subscription added in LoadInfo.
            PropertyChanged -= OnCamSettingsChanged;

            if (storageConfig != null)
            {
                // Unhooks before disposing so a late storage event cannot mark this camera as
                // changed.
                storageConfig.PropertyChanged -= OnCamSettingsChanged;
                storageConfig.Dispose();
            }
            storageConfig = null;
            settingsControlWrapper = null;
            camSettingsControlFactory.Dispose();
            if (ctsApplyConfig != null)
                ctsApplyConfig.Dispose();
            _camType = null;
            serverVm = null;
        }
        #endregion

        #region Properties & backing Fields
        #region CameraName
        private string _cameraName;

        public const string CameraNamePropName = "CameraName";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string CameraName // bound
        {
            get { return _cameraName; }
            set
            {
                // Pushes the new name into the storage config so its naming follows the camera
                // name.
                if (_cameraName != value)
                {
                    _cameraName = value;
                    if (storageConfig != null)
                        storageConfig.CameraName = value;
                    RaisePropertyChanged(CameraNamePropName);
                    RaisePropertyChanged(CamInfoNextAllowedPropName); // must revalidate Next button
                }
            }
        }
        #endregion

        public const string CamInfoNextAllowedPropName = "CamInfoNextAllowed";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool CamInfoNextAllowed // bound
        {
            get 
            {
                return ValidateCameraName(); 
            }
        }

        #region IsEnabled
        private bool _isEnabled;

        public const string IsEnabledPropName = "IsEnabled";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool IsEnabled // bound
        {
            get { return _isEnabled; }
            set
            {
                // A change re-evaluates whether storage should be enabled and makes the server
                // view model recompute the total frame rate.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    CheckStorageEnabled();
                    ServerConfigVm.CalculateTotalFrameRate();
                    RaisePropertyChanged(IsEnabledPropName);
                }
            }
        }
        #endregion

        #region CamType
        /// <summary>
        /// Starts as Unknown; set to null in InternalDispose.
        /// </summary>
        private CamConfigType _camType = CamConfigType.Unknown;
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public CamConfigType CamType // view does not bind to this, only view model
        {
            get { return _camType; }
            set
            {
                if (_camType != value)
                {
                    // A reload is only needed when switching between two real types, not when
                    // assigning from or to null.
                    bool needreload = _camType != null && value != null;
                    _camType = value;
                    RaisePropertyChanged("CamType");
                    // Existing cameras rebuild their settings control right away and hand it to
                    // the server view model with the new-config flag true; new cameras skip this.
                    if (!IsNewCamera && needreload)
                        ReloadSettingsControl(ctrl => serverVm.LoadSettingsControl(ctrl, true), null);
                }
            }
        }
        #endregion

        #region CameraId
        private string _cameraId;

        public const string CameraIdPropName = "CameraId";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string CameraId // bound
        {
            get { return _cameraId; }
            set
            {
                if (_cameraId != value)
                {
                    _cameraId = value;
                    RaisePropertyChanged(CameraIdPropName);
                }
            }
        }
        #endregion

        /// <summary>
        /// Int32.Parse throws a FormatException for a non-numeric id and an ArgumentNullException
        /// for a null id; InitStream relies on this value.
        /// </summary>
        public int CamIdAsInt
        {
            get
            {
                return Int32.Parse(_cameraId);
            }
        }

        #region IsNewCamera
        private bool _isNewCamera;

        public const string IsNewCameraPropName = "IsNewCamera";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [TypeConverter(typeof(BoolInverter))]
        public bool IsNewCamera
        {
            get { return _isNewCamera; }
            set
            {
                if (_isNewCamera != value)
                {
                    _isNewCamera = value;
                    RaisePropertyChanged(IsNewCameraPropName);
                }
            }
        }
        #endregion

        #region CameraIsAdded
        private bool _cameraIsAdded;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="isAdded"></param>
        /// <remarks>Use this method when not sure about the calling thread, use the (inherited) CameraIsAdded property when you are on the gui thread</remarks>
        public void SetCameraIsAddedSafe(bool isAdded)
        {
            // Writes the field without raising PropertyChanged, so no binding on the GUI thread is
            // touched.
            _cameraIsAdded = isAdded;
        }

        public const string CameraIsAddedPropName = "CameraIsAdded";
        /// <summary>
        /// When true, GetImageIndex shows the ApplyOK image unless a remove request or an error
        /// takes priority.
        /// </summary>
        public bool CameraIsAdded
        {
            get { return _cameraIsAdded; }
            set
            {
                if (_cameraIsAdded != value)
                {
                    _cameraIsAdded = value;
                    RaisePropertyChanged(CameraIsAddedPropName);
                }
            }
        }
        #endregion

        #region CamConfig
        private global::qualelia.CaptureCAM.CameraConfig config;
        /// <summary>
        /// Null for a new camera until FinishWizardPage creates it, and after ClearConfig.
        /// </summary>
        public global::qualelia.CaptureCAM.CameraConfig CamConfig
        {
            get
            {
                return config;
            }
        }

        /// <summary>
        /// Afterwards SaveSettings returns false and ConfigReadOnly and CamConfigStorage fall back
        /// to false and null.
        /// </summary>
        public void ClearConfig()
        {
            config = null;
        }

        public ICameraStorageConfig CamConfigStorage
        {
            get { return config?.Storage; }
        }

        /// <summary>
        /// Non-zero while LoadSettingsAsync has a load running; LoadSettingsControlFinished resets
        /// it.
        /// </summary>
        public bool IsLoadingSettings
        {
            get { return iLoadingSettings != 0; }
        }

        public bool ConfigReadOnly
        {
            get { return config != null && config.ReadOnly; }
        }

        [TypeConverter(typeof(BoolInverter))]
        public bool ReadOnly
        {
            // Editing is blocked when the config itself is read-only or the server view model is
            // not in edit mode.
            get { return ConfigReadOnly || !serverVm.IsEditMode; }
        }
        #endregion

        #region RecordingMode
        private CameraRecordingMode _recordingMode;
        /// <summary>
        /// Display texts per recording mode, built once from the resources when the type is first
        /// used.
        /// </summary>
        public static Dictionary<CameraRecordingMode, string> RecModeTexts = new Dictionary<CameraRecordingMode, string>() { 
        { CameraRecordingMode.Always, Resources.RecordMode_Always},
        { CameraRecordingMode.DisablePda, Resources.RecordMode_DisablePda},
        { CameraRecordingMode.EnablePda, Resources.RecordMode_EnablePda},
        { CameraRecordingMode.Never, Resources.RecordMode_Never}
        };

        public const string RecordingModePropName = "RecordingMode";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [TypeConverter(typeof(RecordingModeToEnableCheckConverter))]
        public CameraRecordingMode RecordingMode
        {
            get { return _recordingMode; }
            set
            {
                if (_recordingMode != value)
                {
                    _recordingMode = value;
                    // Never recording forces live video on; switching back to another mode leaves
                    // the flag as it is.
                    if (_recordingMode == CameraRecordingMode.Never)
                        EnableLiveVideoWhenNotRecording = true;
                    // Recording mode Never disables storage, so storage enablement is rechecked on
                    // every change.
                    CheckStorageEnabled();
                    RaisePropertyChanged(RecordingModePropName);
                }
            }
        }
        #endregion

        #region EnableLiveVideoWhenNotRecording
        private bool _enableLiveVideoWhenNotRecording;

        public const string EnableLiveVideoWhenNotRecordingPropName = "EnableLiveVideoWhenNotRecording";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool EnableLiveVideoWhenNotRecording
        {
            get { return _enableLiveVideoWhenNotRecording; }
            set
            {
                if (_enableLiveVideoWhenNotRecording != value)
                {
                    _enableLiveVideoWhenNotRecording = value;
                    RaisePropertyChanged(EnableLiveVideoWhenNotRecordingPropName);
                }
            }
        }
        #endregion

        #region IsErrorCamera

        private bool _isErrorCamera;
        /// <summary>
        /// Property to indicate an error has occured
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool IsErrorCamera
        {
            get { return _isErrorCamera; }
            set
            {
                // XOR acts as an inequality test. No PropertyChanged is raised; the tree refresh
                // is what updates the image, font, colour and tooltip that depend on this flag.
                if (_isErrorCamera ^ value)
                {
                    _isErrorCamera = value;
                    serverVm.UpdateConfigTree();
                }
            }
        }
        #endregion

        #region boolean is rebooting
        private bool _isRebooting;

        /// <summary>
        /// Entering reboot hides all child nodes, forgets the last camera state so the next status
        /// update is never skipped as a duplicate, refreshes the tree and starts the reboot
        /// animation timer; leaving does the reverse and reports that the restart has finished.
        /// DoUpdateCameraStatus clears this flag on any status update.
        /// </summary>
        public bool IsRebooting
        {
            get { return _isRebooting; }
            set
            {
                if (_isRebooting ^ value)
                {
                    _isRebooting = value;
                    if (value)
                    {
                        // starting to reboot
                        currState = null;
                        for (int i = 0; i < treeNodes.Count; i++)
                        {
                            treeNodes[i].ShowNode = false;
                        }
                        UpdateTreeNodesToShow();
                        serverVm.UpdateConfigTree(this); // not *expanded status but that's ok
                        // in rebooting state:
                        // - start timer that animates the reboot icon
                        // - hide tree node subitems
                        serverVm.StartRebootTimer();
                    }
                    else
                    {
                        for (int i = 0; i < treeNodes.Count; i++)
                        {
                            treeNodes[i].ShowNode = true;
                        }
                        UpdateTreeNodesToShow();
                        serverVm.UpdateConfigTree(this); // not *expanded status but that's ok
                                                         // end rebooting state:
                                                         // - stop timer that animates the reboot icon
                                                         // - show tree node subitems
                        serverVm.StopRebootTimer();
                        serverVm.RestartCameraFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Written by LoginIsChallenged when visual feedback is on; Tooltip only shows it while
        /// IsErrorCamera is true.
        /// </summary>
        public string ErrorTooltip { get; set; }

        #endregion

        #region RequestToRemovePending
        private bool _requestToRemovePending;

        public const string RequestToRemovePendingPropName = "RequestToRemovePending";
        /// <summary>
        /// Set by RegisterToRemove; SaveSettings copies it into config.IsMarkedForDelete, and it
        /// has the highest priority in GetImageIndex.
        /// </summary>
        public bool RequestToRemovePending
        {
            get { return _requestToRemovePending; }
            set
            {
                if (_requestToRemovePending != value)
                {
                    _requestToRemovePending = value;
                    RaisePropertyChanged(RequestToRemovePendingPropName);
                }
            }
        }
        #endregion

        public bool DeleteStorage { get; set; }

        #region Check Allow next page
        private bool _cameraSettingsNextAllowed;
        public const string CameraSettingsNextAllowedPropName = "CameraSettingsNextAllowed";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool CameraSettingsNextAllowed // bound
        {
            get { return _cameraSettingsNextAllowed; }
            set
            {
                if (_cameraSettingsNextAllowed != value)
                {
                    _cameraSettingsNextAllowed = value;
                    RaisePropertyChanged(CameraSettingsNextAllowedPropName);
                }
            }
        }

        #endregion

        /// <summary>
        /// The last command passed to ExecuteWizardCommand; OnWizardFinish returns true without
        /// applying when it is Cancel.
        /// </summary>
        public CustomWizardCommand WizardCommand { get; set; }

        #region ApplyingConfiguration
        private bool _applyingConfiguration;

        public const string ApplyingConfigurationPropName = "ApplyingConfiguration";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [TypeConverter(typeof(BoolInverter))]
        public bool ApplyingConfiguration // bound
        {
            get { return _applyingConfiguration; }
            set
            {
                if (_applyingConfiguration != value)
                {
                    _applyingConfiguration = value;
                    RaisePropertyChanged(ApplyingConfigurationPropName);
                }
            }
        }
        #endregion

        #region ApplyingConfigurationStarted
        private bool _applyingConfigurationStarted;

        public const string ApplyingConfigurationStartedPropName = "ApplyingConfigurationStarted";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool ApplyingConfigurationStarted // bound
        {
            get { return _applyingConfigurationStarted; }
            set
            {
                if (_applyingConfigurationStarted != value)
                {
                    _applyingConfigurationStarted = value;
                    RaisePropertyChanged(ApplyingConfigurationStartedPropName);
                }
            }
        }
        #endregion

        #region ApplyErrorMessage
        private string _applyErrorMessage;

        public const string ApplyErrorMessagePropName = "ApplyErrorMessage";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string ApplyErrorMessage // bound
        {
            get { return _applyErrorMessage; }
            set
            {
                if (_applyErrorMessage != value)
                {
                    _applyErrorMessage = value;
                    RaisePropertyChanged(ApplyErrorMessagePropName);
                }
            }
        }
        #endregion

        #region ApplyDescription
        private string _applyDescription;

        public const string ApplyDescriptionPropName = "ApplyDescription";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string ApplyDescription // bound
        {
            get { return _applyDescription; }
            set
            {
                if (_applyDescription != value)
                {
                    _applyDescription = value;
                    RaisePropertyChanged(ApplyDescriptionPropName);
                }
            }
        }
        #endregion

        /// <summary>
        /// Null until a settings control has been created for the current type.
        /// </summary>
        public BaseCameraSource CamSettingsSource
        {
            get
            {
                if (settingsControlWrapper == null)
                    return null;
                return settingsControlWrapper.CamSourceVm;
            }
        }
        /// <summary>
        /// Same lifetime as CamSettingsSource: null until a wrapper exists.
        /// </summary>
        public ICameraConfig CamSettingsControl
        {
            get
            {
                if (settingsControlWrapper == null)
                    return null;
                return settingsControlWrapper.Control;
            }
        }

        #region Check Allow next page
        private bool _storageNextAllowed;
        public const string StorageNextAllowedPropName = "StorageNextAllowed";
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public bool StorageNextAllowed // bound
        {
            get { return _storageNextAllowed; }
            set
            {
                if (_storageNextAllowed != value)
                {
                    _storageNextAllowed = value;
                    RaisePropertyChanged(StorageNextAllowedPropName);
                }
            }
        }
        #endregion

        #region Storage config
        /// <summary>
        /// May be null until CreateOrGetStorageConfig or InitStorageLocation has run.
        /// </summary>
        public StorageConfig StorageConfig
        {
            get
            {
                return storageConfig;
            }
        }
        #endregion

        #region HasPendingChanges
        private bool _hasPendingChanges;

        /// <summary>
        /// 
        /// </summary>
        /// <remarks>This property can be set when wizard is not active, as well (e.g. after successful apply configuration for new camera)</remarks>
		[Obfuscation(Exclude = true, Feature = "renaming")]
        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set
            {
                if (_hasPendingChanges != value)
                {
                    _hasPendingChanges = value;
                    RaisePropertyChanged(HasPendingChangesPropName);
                    serverVm.UpdateConfigTree();
                }
            }
        }
        public const string HasPendingChangesPropName = "HasPendingChanges";
        #endregion

        /// <summary>
        /// OnCamSettingsChanged ignores these names, so wizard and UI state such as the Next flags,
        /// apply progress, the selected tab and HasPendingChanges itself do not mark the camera as
        /// changed. A new list is built on each read.
        /// </summary>
        public override System.Collections.Generic.List<string> PropertyNamesToDiscard
        {
            get {
                return new System.Collections.Generic.List<string>()
                    {
                        CamInfoNextAllowedPropName,
                        CameraSettingsNextAllowedPropName,
                        IsNewCameraPropName,
                        StorageNextAllowedPropName,
                        ApplyingConfigurationPropName,
                        ApplyErrorMessagePropName,
                        ApplyDescriptionPropName,
                        HasPendingChangesPropName,
                        SelectedInfoTabIndexPropName
                    };
            }
        }

        #region CameraControls

        /// <summary>
        /// The three info controls are created by InitInfoControls and disposed in InternalDispose.
        /// </summary>
        public CameraStatusControl CamStatusControl
        {
            get { return _camStatusControl; }
        }

        public CameraStatisticsControl CamStatisticsControl
        {
            get { return _camStatisticsControl; }
        }

        public CameraPreviewControl CamPreviewControl
        {
            get { return _camPreviewControl; }
        }
        /// <summary>
        /// Set to null during disposal so the tab control is removed from the form.
        /// </summary>
        public ICameraTabbedInfo SelectedTabControl
        {
            get; set;
        }

        /// <summary>
        /// Listed in PropertyNamesToDiscard, so switching tabs does not count as a change.
        /// </summary>
        public int SelectedInfoTabIndex
        {
            get { return _selectedInfoTabIndex; }
            set
            {
                if (_selectedInfoTabIndex != value)
                {
                    _selectedInfoTabIndex = value;
                    RaisePropertyChanged(SelectedInfoTabIndexPropName);
                }
            }
        }
        public const string SelectedInfoTabIndexPropName = "SelectedInfoTabIndex";

        #endregion
        #endregion


        /// <summary>
        /// Gives a frame to the parent to place the actual settings control.
        /// </summary>
        /// <param name="loadControlAction">The action that works with the actual control.</param>
        public void ReloadSettingsControl(Action<Control> loadControlAction, global::qualelia.CaptureCAM.Controls.General.WizardControlEx wizard)
        {
            // A missing action returns before the error flag is touched.
            if (loadControlAction == null)
                return;
            // reload the settings control according to the new type:
            IsErrorCamera = false;
            try
            {
                Control settingscontrol = GetCameraSettingsControl(null);
                loadControlAction(settingscontrol);
                if (wizard != null && wizardcontrol != null)
                {
                    IWizardValidator ctrl = settingscontrol as IWizardValidator;
                    if (ctrl != null)
                    {
                        wizard.AddValidator(wizardcontrol.CamSettingsPage, ctrl);
                    }
                }
            }
            catch (Exception ex)
            {
                global::qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "CameraConfigViewModel ReloadSettingsControl");
                IsErrorCamera = true;
            }
        }
        /// <summary>
        /// To be called from the UI thread when CamType changes.
        /// </summary>
        /// <returns></returns>
        private Control GetCameraSettingsControl(object state)
        {
            // for new type we don't know the backup and need to create a new config (based on type)
            // this must happen before creating a source viewmodel!
            CamConfigType thecamtype = CamType;
            if (thecamtype == null || !thecamtype.CamTypeSupportedByServer)
                return null;
            bool weHoldServerVmForInvoke = false;
            // A null state means synchronous mode, and the factory then receives
            // CancellationToken.None.
            CancellationTokenSource actualCts = state != null ? (CancellationTokenSource)state : null;
            bool synchronous = actualCts == null;
            try
            {
                IFormInvoker serverVmAsInvoker = null;
                // A successful TryGetVisualInvoker takes a reference that must be returned; the
                // flag lets the finally block release it on every path, including the early
                // returns.
                if (!serverVm.TryGetVisualInvoker(out serverVmAsInvoker))
                    return null; // not on gui thread and stale ref

                weHoldServerVmForInvoke = true;

                // The config parts are passed to the factory by ref; SaveSettings later takes the
                // source, stream and display configs from the wrapper rather than from these
                // locals.
                var source = config?.Source;
                var stream = config?.Stream;
                var display = config?.DisplaySettings;
                settingsControlWrapper = camSettingsControlFactory.CreateOrGet(thecamtype.Type, this, serverVmAsInvoker, ref source, ref stream, ref display, actualCts != null ? actualCts.Token : CancellationToken.None, synchronous);
                if (settingsControlWrapper == null)
                    return null;

                // config is null for a new camera before the info page finishes, so
                // additional-stream sources are only initialised for an existing config.
                if (config != null)
                {
                    IAdditionalStreamSource tmpAdditional = settingsControlWrapper.CamSourceVm as IAdditionalStreamSource;
                    if (tmpAdditional != null)
                        tmpAdditional.InitConfig(config);
                }

                // it is possible that the base camera was not changed, but the settings are stored in memory
                // so check IsLoadingSettings before attaching the handler 
                if (!IsLoadingSettings)
                    settingsControlWrapper.AttachPropertyChangedHandler(OnCamSettingsChanged);
                // this is now a UserControl ICameraConfig, must be wrapped in a form as well
                return settingsControlWrapper.Control as Control;
            }
            finally
            {//unsure about this pattern ... i hope we don't have to wait before we release.. would make interfaces awefully complex..
                // Releases only when the reference was actually taken above.
                if (weHoldServerVmForInvoke)
                    serverVm.ReleaseInvokerRef();
            }
        }
        /// <summary>
        /// To be called from the UI thread when a previous/next category's config has finished / has been validated.
        /// </summary>
        /// <param name="isForward"></param>
        public void OnCameraSettingsPageFinished(bool isForward, out bool switchWizardPage)
        {
            switchWizardPage = true;
            if (settingsControlWrapper == null)
                return;
            settingsControlWrapper.UpdateCurrentCategoryConfig(config);
            settingsControlWrapper.ChangeCategory(isForward, -1, null, out switchWizardPage);
        }

        public string GetCameraSettingsTitle()
        {
            // Fills the resource title with the type description, or an empty string when no type
            // is set.
            return String.Format(Resources.CameraConfigWizard_CamSettingsPageTitle, CamType != null ? CamType.CamTypeDescription : string.Empty);
        }
        /// <summary>
        /// For a new camera a default directory is filled in first; then the storage config is
        /// created if needed and initialised with the config's name when it has one, otherwise with
        /// CameraName. Returns the resulting storage path.
        /// </summary>
        public string InitStorageLocation()
        {
            if (IsNewCamera)
            {
                // generate a new location for the new storage
                InitializeStorageDirectory();
            }
            if (storageConfig == null)
            {
                CreateOrGetStorageConfig();
            }

            string name = (config != null && !String.IsNullOrEmpty(config.Name) ? config.Name : CameraName);
            storageConfig.Init(name, IsNewCamera);
            return storageConfig.StoragePath;
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription even if this is called repeatedly;
        /// storageConfig must already exist.
        /// </summary>
        public void AttachStoragePropertyChangedNotification()
        {
            storageConfig.PropertyChanged -= OnCamSettingsChanged;
            storageConfig.PropertyChanged += OnCamSettingsChanged;
        }

        /// <summary>
        /// Returns the existing instance when there is one. The initial enable flag follows the
        /// same rule as CheckStorageEnabled: camera enabled and recording mode not Never. For a new
        /// camera CamConfigStorage is null because config is not set yet.
        /// </summary>
        public StorageConfig CreateOrGetStorageConfig()
        {
            if (storageConfig != null)
                return storageConfig;

            // note don't create serverBrowser with the usage of ServerConfigVm.GetNewFileBrowser() method.
            // this is the version where the server browser doesn't check access to the server (performance).
            var serverIsV4 = serverVm.LiveServerVm.IsV4;
            storageConfig = new StorageConfig(this.CamConfigStorage, serverVm.GetServerBrowser(), serverIsV4, this, IsEnabled && RecordingMode != CameraRecordingMode.Never);
            return storageConfig;
        }
        /// <summary>
        /// Only acts when the storage is enabled but has no directory; it then sets the bare
        /// default root path, without a per-camera subfolder.
        /// </summary>
        private void InitializeStorageDirectory()
        {
            if (storageConfig == null)
            {
                CreateOrGetStorageConfig();
            }

            ICameraStorageConfig cachedStorage = null;
            ICameraStorageConfig internalStorage = storageConfig.CamStorageConfig;
            cachedStorage = internalStorage;
            if (cachedStorage != null && cachedStorage.Enabled && String.IsNullOrEmpty(cachedStorage.Directory))
            {
                // when previous config was disabled for storage .. we need to set our defaults
                string defaultpath = GetInitStoragePath();
                if (!string.IsNullOrEmpty(defaultpath))
                    storageConfig.StoragePath = defaultpath;
            }
        }

        /// <summary>
        /// Uses the global camera view model's root path, or GeneralCameraConfig.DefaultRoot when
        /// that view model or its path is null.
        /// </summary>
        public string GetInitStoragePath()
        {
            return serverVm.GlobalCameraVm?.DefaultRootPath ?? GeneralCameraConfig.DefaultRoot;
        }

		/// <summary>
		/// Copy the volume/retention settings from source to current config. Some additional settings might need to be updated manually.
		/// </summary>
		/// <param name="source"></param>
        public void CopyStorage(StorageConfig source)
        {
            if (source == null)
                return;
            CameraConfigTreeNode storagenode = treeNodes.FirstOrDefault(tn => tn.IsNode(CamConfigControlType.Storage));
            if (storagenode == null)
                return;
            storagenode.PrepareStorageControl();// prepare the storageconfig and valuehandler
            if (storageConfig == null)
                return;
            storageConfig.VolumeUnit = source.VolumeUnit;
            storageConfig.ProtectedUnit = source.ProtectedUnit;
            storageConfig.VolumeRange = source.VolumeRange;
            storageConfig.ProtectedRange = source.ProtectedRange;
            storageConfig.Volume = source.Volume;
            storageConfig.Protected = source.Protected;
            storageConfig.FileSize = source.FileSize;
            // The sign carries the WithMaxDays flag: MaxDays 30 with WithMaxDays false is copied
            // as -30, with true as 30.
            storageConfig.MaxDays = source.MaxDays * (source.WithMaxDays ? 1 : -1);
        }

        /// <summary>
        /// The target state is IsEnabled and RecordingMode not Never. Work is done only when the
        /// storage config disagrees with that or does not exist yet. Enabling marks the config's
        /// storage enabled and, if its directory is blank, sets it to root\name where name is
        /// CameraName run through ValidFileNameConverter; disabling initialises the storage config
        /// and marks the config storage disabled. Finally EnableStorage is set to the target state.
        /// </summary>
        private void CheckStorageEnabled()
        {
            bool bStorageControl = storageConfig != null && storageConfig.EnableStorage;
            bool bTheoreticalControl = IsEnabled && RecordingMode != CameraRecordingMode.Never;
            // With storageConfig still null the block runs every time, so the config's own storage
            // flag keeps following the camera settings.
            if ((bStorageControl != bTheoreticalControl) || storageConfig == null)
            {
                // toggles between enabling and disabling the (main) storage config
                if (bTheoreticalControl)
                {
                    var storage = CamConfigStorage;
                    if (storage != null)
                    {
                        // just enable it for the configuration
                        storage.Enabled = true;
                        // initialize the path if it was empty - maybe the user disabled the storage first and enables it afterwards
                        if (string.IsNullOrWhiteSpace(storage.Directory))
                        {
                            string defaultpath = GetInitStoragePath();
                            ValidFileNameConverter converter = new ValidFileNameConverter();
                            string fname = converter.ConvertTo(null, null, CameraName, typeof(string)).ToString();
                            defaultpath = string.Format("{0}\\{1}", defaultpath, fname);
                            storage.Directory = defaultpath;
                        }
                    }

                    if (storageConfig != null)
                    {
                        // Initialising after the directory default was filled means the storage
                        // config starts from that path.
                        string name = (config != null && !String.IsNullOrEmpty(config.Name) ? config.Name : CameraName);  // when we have a valid current config, we should use that path as start pathname for the duration of the wizard
                        storageConfig.Init(name, IsNewCamera);
                    }
                }
                else
                {
                    string name =  (config != null && !String.IsNullOrEmpty(config.Name) ? config.Name : CameraName);  // when we have a valid current config, we should use that path as start pathname for the duration of the wizard
                    storageConfig?.Init(name, IsNewCamera);
                    var storage = CamConfigStorage;
                    if (storage != null)
                    {
                        storage.Enabled = false;
                    }
                }
                if (storageConfig != null)
                {
                    // reinit the config... 
                    storageConfig.EnableStorage = bTheoreticalControl; // the storageConfig is always created.. and the settings need to match..
                }
            }
        }

        /// <summary>
        /// A new camera gets a fixed message without contacting the server. Otherwise a
        /// cleanup-storage diagnose request carrying the camera id is sent and the calling thread
        /// blocks until it completes; a null result, an empty list or a first element that is not a
        /// string gives the Unknown message, otherwise that string is returned.
        /// </summary>
        public string ReinitializeStorage()
        {
            if (IsNewCamera)
                return Resources.CameraConfiguration_ReinitStorage_NewCamera;
            // The carried type must match the expectation at the LiveCamServer
            // The returned (List<object>) type must match the expectation in this code.
            DiagnoseRequest req = new DiagnoseRequest(CCDiagnoseType.CleanupStorage_CameraId, -1);
            req.Extra = config.Id;
            var resultTask = serverVm.LiveServerVm.DoRequest(req);
            resultTask.Wait();
            if (resultTask.IsFaulted || resultTask.Result == null)
                return Resources.CameraConfiguration_ReinitStorage_Unknown;
            List<object> results = resultTask.Result;
            if (resultTask.Result == null || results.Count == 0 || !(results[0] is string))
                return Resources.CameraConfiguration_ReinitStorage_Unknown;

            return results[0] as string;
        }

        /// <summary>
        /// Filled on the first validation and kept for the lifetime of this view model, so names
        /// added on the server later are not seen.
        /// </summary>
        private List<string> cachedExistingCamNamesOnServer = null;
        /// <summary>
        /// Validates the name in the CameraName backingfield.
        /// </summary>
        /// <returns></returns>
        private bool ValidateCameraName()
        {
            _cameraName = (_cameraName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(_cameraName))
            {
                RegisterError(Resources.ErrorMsg_CameraConfig_NameMandatory);
                return false;
            }

            if (serverVm != null && cachedExistingCamNamesOnServer == null)
                cachedExistingCamNamesOnServer = serverVm.GetCameraNames(true);

            if (cachedExistingCamNamesOnServer != null &&
                cachedExistingCamNamesOnServer.Any(camname => string.Compare(camname, _cameraName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                RegisterError(Resources.ErrorMsg_CameraConfig_NameAlreadyOnServer);
                return false;
            }

            ClearError();
            return true;
        }

        #region Error handling
        /// <summary>
        /// Read by GetPropertyError; empty together with ErrorType.Default means no error.
        /// </summary>
        public string errorText = String.Empty;
        private ErrorType errorType;

        /// <summary>
        /// Errors default to Critical so GetPropertyError reports them.
        /// </summary>
        private void RegisterError(string text)
        {
            RegisterError(text, ErrorType.Critical);
        }
        private void RegisterError(string text, ErrorType type)
        {
            errorText = text;
            errorType = type;
        }
        private void ClearError()
        {
            errorText = String.Empty;
            errorType = ErrorType.Default;
        }
        #endregion

        #region Load/Save
        // updates the View/Viewmodel with data from Config
        private void LoadInfo()
        {
            if (IsNewCamera)
                return;
            _cameraName = config.Name;
            _cameraId = config.Id;
            _isEnabled = config.Enabled;
            _recordingMode = config.CamRecordingMode;
            _enableLiveVideoWhenNotRecording = config.EnableLiveVideoWhenNotRecording;
            _camType = serverVm.CameraTypes.FirstOrDefault(ct => ct.CompareTo(config.CamType) == 0) ?? CamConfigType.Unknown;
            PropertyChanged -= OnCamSettingsChanged;
            PropertyChanged += OnCamSettingsChanged;
        }

        /// <summary>
        /// 0 when idle, 1 while a background settings load runs; switched with
        /// Interlocked.Exchange.
        /// </summary>
        private int iLoadingSettings;
        /// <summary>
        /// After a LoadCamConfig this method can be called to load the settings described in the current CamConfig into the current Control.
        /// </summary>
        public void LoadSettingsAsync()
        {
            Control existingControl = settingsControlWrapper != null ? settingsControlWrapper.Control as Control : null;
            if (existingControl != null)
            {
                serverVm.LoadSettingsControl(existingControl, /*new config?*/false);
                return;
            }
            if (Interlocked.Exchange(ref iLoadingSettings, 1) == 1)
                return; // another thread is busy with changing the settings. Parent is not able to deal with another request until this request has properly finished!
            // The change handler is detached during the load and reattached in
            // LoadSettingsControlFinished, so settings populated by the load are not counted as
            // edits.
            if (settingsControlWrapper != null)
                settingsControlWrapper.DetachPropertyChangedHandler();

            IsErrorCamera = false;
            CancellationTokenSource cts = new CancellationTokenSource();
            // LoadSettings => check access to the server
            Task<Control>.Factory.StartNew(GetCameraSettingsControl, cts, cts.Token).ContinueWith(LoadSettingsControlFinished);
            ServerConfigVm.WaitForLoadingSettings(cts);
        }

        private bool bInfoControlsCreated = false;
        private CameraStatusControl _camStatusControl;
        private CameraStatisticsControl _camStatisticsControl;
        private CameraPreviewControl _camPreviewControl;
        private int _selectedInfoTabIndex;
        /// <summary>
        /// Runs once. New cameras get no info controls, and the flag stays false for them; for
        /// existing cameras the status and statistics controls are only built when the server view
        /// model supplies their view models.
        /// </summary>
        public void InitInfoControls()
        {
            if (bInfoControlsCreated)
                return;
            if (!_isNewCamera)
            {
                CameraStatusOverview overview;
                if (serverVm.GetCameraStatusOverview(CameraId, this, out overview))
                {
                    _camStatusControl = new CameraStatusControl(overview);
                    overview.InitVisualInvoker(_camStatusControl);
                }

                CameraStatisticsViewModel diagViewModel;
                if (serverVm.GetCameraDiagnosticsOverview(CameraId, this, out diagViewModel))
                {
                    _camStatisticsControl = new CameraStatisticsControl(diagViewModel);  // NOT inside a using()
                }

                // The preview control is always created for an existing camera.
                _camPreviewControl = new CameraPreviewControl(ServerName, CameraName, CameraId, this.ServerConfigVm); // NOT inside a using()
                bInfoControlsCreated = true;
            }
        }
        /// <summary>
        /// Every failure, whether an exception, cancellation or a null control, is turned into an
        /// exception that is logged and marks the camera as failing. A failed login challenge also
        /// marks an error but the control is still loaded. The finally block always clears the
        /// loading flag, reattaches the change handler, reports completion and disposes the token
        /// source.
        /// </summary>
        private void LoadSettingsControlFinished(Task<Control> loadControlTask)
        {
            // The token source is read before the try so the finally block can dispose it.
            CancellationTokenSource cts = (CancellationTokenSource)loadControlTask.AsyncState;
            try
            {
                // do this from the ui thread so the control is permanently loaded
                if (loadControlTask == null)
                    throw new Exception("Unreferenced task in continuation: something is seriously wrong in .NET or this method is not called in a continuation");
                if (loadControlTask.IsFaulted)
                    throw loadControlTask.Exception;
                if (loadControlTask.IsCanceled)
                    throw new Exception("Loading settings control was cancelled");
                Control control = loadControlTask.Result;
                if (control == null)
                    throw new Exception("No settings control was created");
                // Blocks this continuation thread for up to the 60-second login timeout.
                if (!LoginIsChallenged(cts.Token))
                    IsErrorCamera = true;
                serverVm.LoadSettingsControl(control, false);
            }
            catch (Exception ex)
            {
                global::qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "CameraConfigViewModel LoadSettingsControlFinished");
                IsErrorCamera = true;
            }
            finally
            {


                Interlocked.Exchange(ref iLoadingSettings, 0);
                if (settingsControlWrapper != null)
                    settingsControlWrapper.AttachPropertyChangedHandler(OnCamSettingsChanged);
                serverVm.OnCameraSettingsLoadFinished();

                cts.Dispose();
            }
        }
        /// <summary>
        /// To be called from the UI thread when clicking the apply button in the Wizard and Save/Apply dialog from the Ribbon menu
        /// </summary>
        /// <param name="changed"></param>
        /// <returns></returns>
        public bool SaveSettings(out bool changed)
        {
            if (SaveSettings())
            {
                // Although SaveSettings may fail because of invalid input of the left panel control, 
                // we know that the settingsControlWrapper != null && settingsControlWrapper.CamSourceVm != null
                // SaveSettings => UpdateCurrentCategoryConfig => validated input saved to CamConfig => GetSourceConfig on left panel control succeedes.
                if (settingsControlWrapper != null && settingsControlWrapper.CamSourceVm != null)
                    changed = settingsControlWrapper.CamSourceVm.SettingsContentChanged();
                else
                    changed = false;
                return true;
            }
            else
            {
                changed = false;
                return false;
            }
        }
        /// <summary>
        /// Returns false when there is no config yet, or when any step throws, for example a null
        /// CamType; the exception is only logged. Otherwise every editable field, the settings
        /// wrapper's configs and the storage settings are copied into the config.
        /// </summary>
        public bool SaveSettings()
        {
            if (config == null)
                return false;
            try
            {
                config.IsMarkedForDelete = RequestToRemovePending;
                config.Id = CameraId;
                config.Name = CameraName;
                config.CamType = CamType.Type;
                config.Enabled = IsEnabled;
                config.CamRecordingMode = RecordingMode;
                config.EnableLiveVideoWhenNotRecording = EnableLiveVideoWhenNotRecording;
                if (settingsControlWrapper != null)
                {
                    settingsControlWrapper.UpdateConfig(config); // post-process for settings that are not part of the sourceconfig
                    config.Source = settingsControlWrapper.SourceConfig; // apply the validated format to the camera config for the entire source
                    config.Stream = settingsControlWrapper.StreamConfig; // apply the format and stream settings to the camera config entire stream config
                    config.DisplaySettings = settingsControlWrapper.DisplayConfig; // apply the display settings to the camera config entire display config
                }
                if (storageConfig != null)
                {
                    storageConfig.UpdateSettings();
                    config.Storage = storageConfig.CamStorageConfig;
                    // Here only RecordingMode decides whether storage is enabled in the saved
                    // config.
                    config.Storage.Enabled = (RecordingMode != CameraRecordingMode.Never);
                }
                return true;
            }
            catch (Exception ex)
            {
                global::qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "CameraConfigViewModel SaveSettings");
                return false;
            }
        }
        /// calls SetDefaults on the ICameraConfig after a SourceSupport has finished updating it with the (probably polluted) MakeModel object
        private void OnCamSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            BaseBindingObject bblo = sender as BaseBindingObject;
            if (bblo == null)
                return;
            if (!bblo.SuppressPropertyChangedHandling)
            {
                if (bblo.PropertyNamesToDiscard == null || !bblo.PropertyNamesToDiscard.Contains(e.PropertyName))
                {
                    HasPendingChanges = true;
                    if (e.PropertyName == CameraNamePropName)
                    {
                        serverVm.UpdateConfigTree();
                    }
                }
            }

            BaseNetworkSource networkCam = bblo as BaseNetworkSource;
            if (networkCam != null)
                IsErrorCamera = !networkCam.AccessIsValid;
        }

        /// <summary>
        /// blocking function, 
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public bool LoginIsChallenged(CancellationToken ct)
        {
            string error; ValidationMessageTreeNode dummymsg;
            return LoginIsChallenged(/*with visual feedback*/true, /*uses default method which returns null*/null/*tell viewmodel it is not challenging the login for Apply, but for loadSettings*/, ct, out error, out dummymsg);
        }
        /// <summary>
        /// blocking function
        /// </summary>
        /// <param name="callbackWhenNeedsLogin"></param>
        /// <param name="ct"></param>
        /// <param name="error"></param>
        /// <returns>Returns true when camera does not need login or login was succesfull. Returns false when login failed, a timeout occurred or was cancelled.</returns>
        public bool LoginIsChallenged(Func<string, ValidationMessageTreeNode> callbackWhenNeedsLogin, CancellationToken ct, out string error, out ValidationMessageTreeNode treeNodeCheckingCam)
        {
            // Same check without visual feedback; the callback may return a tree node that is
            // passed back through treeNodeCheckingCam.
            return LoginIsChallenged(/*with no visual feedback*/false, callbackWhenNeedsLogin, ct, out error, out treeNodeCheckingCam);
        }

        /// <summary>
        /// Returns true without contacting the camera when there is no wrapper, the source is not a
        /// network source, or it needs no login challenge. Only one challenge runs at a time; the
        /// login is started through serverVm.SafeInvoke and reports back via
        /// LoginChallengeFinished, while this thread polls every 200 ms for cancellation or the
        /// 60-second timeout.
        /// </summary>
        private bool LoginIsChallenged(bool withVisualFeedback, Func<string, ValidationMessageTreeNode> callbackWhenNeedsLogin, CancellationToken ct, out string error, out ValidationMessageTreeNode treeNodeCheckingCam)
        {
            error = string.Empty;
            treeNodeCheckingCam = null;
            if (settingsControlWrapper == null)
                return true;
            BaseNetworkSource networkSrc = settingsControlWrapper.CamSourceVm as BaseNetworkSource;
            if (networkSrc == null || !networkSrc.NeedsLoginChallenge)
                return true;
            // A second concurrent caller gets the busy message and false instead of waiting.
            if (Interlocked.Exchange(ref iIsChallengingLogin, 1) != 0)
            {
                error = Resources.NetworkCameraConfiguration_LoginBusy;
                return false;
            }
            // Clears any signal left by a previous challenge before starting a new one.
            loginWaitData.Reset();
            if (callbackWhenNeedsLogin != null)
                treeNodeCheckingCam = callbackWhenNeedsLogin(CameraName);
            serverVm.SafeInvoke(new Action<BaseNetworkSource.CameraLoginCheckFinishedDelegate, Action, CancellationToken, bool>(networkSrc.ChallengeLogin), new BaseNetworkSource.CameraLoginCheckFinishedDelegate(LoginChallengeFinished), /*here no additional action: the LoginChallengeFinished construct does it*/null, ct, withVisualFeedback);
            // Elapsed time is measured on DateTime.Now ticks; 60 seconds is 600,000,000 ticks.
            long startticks = DateTime.Now.Ticks;
            bool loginResult = false;
            bool handled = true;
            while (!loginWaitData.WaitHandle.WaitOne(200))
            {
                // A default token cannot be cancelled, so it is skipped.
                if (ct != CancellationToken.None
                    && ct.IsCancellationRequested)
                {
                    error = Resources.CameraConfiguration_LoginCancelled;
                    loginResult = false;
                    handled = false;
                    break;
                }

                if (DateTime.Now.Ticks - startticks > loginTimeoutTicks)
                {
                    error = Resources.CameraConfiguration_LoginTimeout;
                    loginResult = false;
                    handled = false;
                    break;
                }
            }
            // Only a real completion signal provides the result; cancellation and timeout keep
            // their own message and false.
            if (handled)
            {
                error = loginWaitData.ErrorMsg;
                loginResult = loginWaitData.LoginSucceed;
            }
            // Stores the message for the node tooltip and shows the result on the source through
            // the invoker.
            if (withVisualFeedback)
            {
                ErrorTooltip = error;
                serverVm.SafeInvoke(new Action<bool, string>(networkSrc.SetAccessFeedback), loginResult, error);
            }
            // Released on every path that took the flag, so the next challenge can start.
            Interlocked.Exchange(ref iIsChallengingLogin, 0);
            return loginResult;
        }

        private void LoginChallengeFinished(bool loginSucceeded, string errorMsg)
        {
            loginWaitData.Set(loginSucceeded, errorMsg);
        }


        /// <summary>
        /// Result holder for one login challenge: Set writes the result and message before
        /// signalling, so the waiting thread reads them after WaitOne returns.
        /// </summary>
        private class ChallengeLoginWaitData
        {
            public bool LoginSucceed { get; private set; }
            public string ErrorMsg { get; private set; }
            public ManualResetEvent WaitHandle { get; private set; }
            public ChallengeLoginWaitData()
            {
                WaitHandle = new ManualResetEvent(false);
            }
            public void Reset()
            {
                WaitHandle.Reset();
            }
            public void Set(bool loginSucceeded, string error)
            {
                LoginSucceed = loginSucceeded; ErrorMsg = error;
                WaitHandle.Set();
            }
        }
        /// <summary>
        /// A single instance reused for every challenge; iIsChallengingLogin keeps two challenges
        /// from sharing it at once.
        /// </summary>
        private ChallengeLoginWaitData loginWaitData = new ChallengeLoginWaitData();
        private int iIsChallengingLogin;
        /// <summary>
        /// 60 seconds expressed in ticks.
        /// </summary>
        private const long loginTimeoutTicks = 60L /*sec*/* TimeSpan.TicksPerSecond;
        #endregion

        #region Wizard
        // view finished, give our stuff back to the code
        public void AttachWizard(CameraConfigWizard wizard)
        {
            // Must be called before the wizard commands, feedback methods and validator
            // registration can do anything.
            wizardcontrol = wizard;
        }
        /// <summary>
        /// Remove-then-add keeps one SelectNextPage subscription. Pages are matched by exact type,
        /// so only CameraSettingsControl and StorageSettingsControl register a callback that feeds
        /// their Next flag.
        /// </summary>
        public void InitWizardPage(WizardBase wizardpage, DevExpress.XtraWizard.WizardControl wizard)
        {
            if (wizardpage == null || wizard == null)
                return;
            wizardpage.SelectNextPage -= OnSelectNextPage;
            wizardpage.SelectNextPage += OnSelectNextPage;
            if (wizardpage.GetType() == typeof(CameraSettingsControl))
            {
                wizardpage.RegisterAllowNextMethod(delegate(bool allowNext) { CameraSettingsNextAllowed = allowNext; });
            }
            else if (wizardpage.GetType() == typeof(StorageSettingsControl))
            {
                wizardpage.RegisterAllowNextMethod(delegate(bool allowNext) { StorageNextAllowed = allowNext; });
            }
        }
        /// <summary>
        /// Leaving the info page with a type chosen creates a fresh CameraConfig for that type and
        /// server version, replacing any config held so far; this is where a new camera first gets
        /// its config.
        /// </summary>
        public void FinishWizardPage(WizardBase wizardpage)
        {
            if (wizardpage == null)
                return;
            wizardpage.SelectNextPage -= OnSelectNextPage;
            if (wizardpage.GetType() == typeof(CameraInfoControl)
                && CamType != null)
            {
                var serverIsV4 = serverVm.LiveServerVm.IsV4;
                config = new global::qualelia.CaptureCAM.CameraConfig(CamType.Type, serverIsV4);
            }
        }
        /// <summary>
        /// A page asking to advance is forwarded to the attached wizard.
        /// </summary>
        void OnSelectNextPage(object sender, EventArgs e)
        {
            if (wizardcontrol != null)
                wizardcontrol.SelectNextPage();
        }
        /// <summary>
        /// Ignored without an attached wizard; the command is stored first so OnWizardFinish can
        /// see it.
        /// </summary>
        public void ExecuteWizardCommand(CustomWizardCommand wizardCommand)
        {
            if (wizardcontrol == null)
                return;
            WizardCommand = wizardCommand;
            switch (wizardCommand)
            {
                case CustomWizardCommand.FinishWithoutApply:
                case CustomWizardCommand.FinishWithApply:
                    wizardcontrol.FinishWizard();
                    break;
                case CustomWizardCommand.Cancel:
                    if (IsAddedToTree) // add camera wizard was cancelled after 'Apply' (and possible validation errors shown)
                        wizardcontrol.FinishWizard();
                    else // still in wizarding mode, e.g. the Apply button was not clicked
                        wizardcontrol.CancelWizard();
                    break;
            }
        }

        /// <summary>
        /// Saves first; on failure an error is shown and false keeps the wizard open. A Cancel
        /// command finishes without applying. Otherwise the apply runs in the background and false
        /// is returned; the wizard is later closed or cancelled from OnAddNewCameraFinished.
        /// </summary>
        public bool OnWizardFinish()
        {
            if (!SaveSettings())
            {
                ApplyErrorMessage = Resources.CameraConfigurationWizard_Finish_SaveFailed;
                return false;
            }

			if(WizardCommand == CustomWizardCommand.Cancel)
				return true;

            // Written directly, so no change event is raised for clearing the description.
            _applyDescription = string.Empty;
            ApplyingConfiguration = true;
            ApplyingConfigurationStarted = true; // always an update
            // Any earlier token source is disposed before being replaced.
            if (ctsApplyConfig != null)
                ctsApplyConfig.Dispose();
            ctsApplyConfig = new CancellationTokenSource();
            // let's add it
            Task<ICCManagementMonitor>.Factory.StartNew(state => serverVm.AddNewCamera((CameraConfigViewModel)state, ctsApplyConfig.Token), this, ctsApplyConfig.Token)
                .ContinueWith(OnAddNewCameraFinished);
            return false; // do not finish yet
        }
        /// <summary>
        /// 2 minutes expressed in ticks, 1,200,000,000.
        /// </summary>
        private const long WaitTimoutTicksApplyConfig = 2 /*minutes*/* TimeSpan.TicksPerMinute;
        private CancellationTokenSource ctsApplyConfig;
        /// <summary>
        /// Continuation of the apply task. An exception shows an error in the wizard; cancellation
        /// or a null monitor cancels the wizard. While the monitor is still applying, this thread
        /// polls every 200 ms until it is signalled, the user cancels or two minutes pass. Then the
        /// duplex client is cleared, the wizard closes when there is no feedback or shows it
        /// otherwise, and the monitor is disposed.
        /// </summary>
        private void OnAddNewCameraFinished(Task<ICCManagementMonitor> applyTask)
        {
            if (applyTask.IsFaulted)
            {
                global::qualelia.CaptureCAM.Utility.Logging.HandleSilent(applyTask.Exception, "CameraConfigViewModel Task<ICCManagementMonitor> run");
                SetWizardFinishFeedback(Resources.CameraConfigurationWizard_Finish_ApplyException);
                return;
            }
            if (applyTask.IsCanceled)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("CameraConfigViewModel OnAddNewCameraFinished apply configuration was cancelled by user action (before server communication)");
                wizardcontrol.CancelWizard();  // can't use FinishWizard() because it results in an exception
                return;
            }

            ICCManagementMonitor monitor = applyTask.Result;

            if (monitor == null)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("CameraConfigViewModel OnAddNewCameraFinished apply configuration was cancelled because of unreferenced monitor");
                wizardcontrol.CancelWizard();  // can't use FinishWizard() because it results in an exception
                return;
            }

            if (monitor.IsApplyingConfiguration) // for total camera configuration, this can be by-passed while it fails when applying configuration
            {
                // Wait for completion or timeout (handle).
                // the backgroundthread of this task blocks and only waits until the response is received or the timeout on the receive has expired
                long startticks = DateTime.Now.Ticks;
                // Each wait lasts 200 ms so cancellation and the timeout are checked between
                // waits.
                while (!monitor.WaitHandle.WaitOne(200)) // doesn't we need to check waithandle in here,we should be able to expect a callback on good behavior?
                {
                    // HasQuit, or we are supposed to stop
                    if (ctsApplyConfig.Token.IsCancellationRequested)
                    {
                        qualelia.Logging.qualeliaLogger.DebugFormat("CameraConfigViewModel OnAddNewCameraFinished apply configuration was cancelled by user action (while server communication)");
                        wizardcontrol.CancelWizard(); // can't use FinishWizard() because it results in an exception
                        break;
                    }
                    if (DateTime.Now.Ticks - startticks > WaitTimoutTicksApplyConfig) // Premature exit when WaitHandle was never updated and CameraConfigViewModel.OnWizardFinished should not be blocked any longer
                    {
                        // A timeout sets the feedback text, so the wizard stays open and shows it.
                        monitor.Feedback = Resources.CameraConfigurationWizard_Finish_ApplyTimeout;
                        break;
                    }
                }
            }
            DuplexClientFactory.ClearClient(monitor.ClientId);

            string finishText = monitor.Feedback; // when there's an error applying the configuration, this message is set... do not close the wizard, show it
            if (string.IsNullOrEmpty(finishText))
            {
                wizardcontrol.CloseWizard();
            }
            else
            {
                // Each validation error is appended on its own line, e.g. "Failed" with errors "a"
                // and "b" becomes "Failed\r\na\r\nb".
                string messageWithDetails = finishText; 
                if (monitor.ValidationErrors != null)
                {
                    foreach (var err in monitor.ValidationErrors)
                        messageWithDetails += "\r\n" + err;
                }
				SetWizardFinishFeedback(messageWithDetails);
            }
            // Pending changes are cleared on the UI thread through the wizard's invoker; if that
            // invoke did not complete, they are cleared on this thread instead.
            if (monitor.IsApplyingConfiguration)
            {
                bool completedOnUi = false;
                ((IFormInvoker)wizardcontrol).SafeInvoke(new Action(delegate { HasPendingChanges = false; }), out completedOnUi);
                if (!completedOnUi) // in case of error, complete on this thread
                    HasPendingChanges = false;
            }
			monitor.Dispose();
        }
        /// <summary>
        /// Cancels the token observed by the AddNewCamera task and by the wait loop in
        /// OnAddNewCameraFinished; ctsApplyConfig is created by OnWizardFinish.
        /// </summary>
        public void CancelApplyConfig()
        {
            ctsApplyConfig.Cancel();
        }
        /// <summary>
        /// If InvokeOnUi returns true the call is re-dispatched through it with the same caption;
        /// if it returns false the caption is written here to the backing field.
        /// </summary>
        public void SetApplyDescription(string caption)
        {
            if (!wizardcontrol.InvokeOnUi((Action<string>)SetApplyDescription, caption))
            {
                _applyDescription = caption;
            }

        }

        /// <summary>
        /// Same re-dispatch pattern: when InvokeOnUi returns false the apply state is ended and the
        /// message shown.
        /// </summary>
        private void SetWizardFinishFeedback(string msg)
        {
            if (!wizardcontrol.InvokeOnUi((Action<string>)SetWizardFinishFeedback, msg))
            {
                ApplyingConfiguration = false;
                _applyDescription = String.Empty;
                ApplyErrorMessage = msg;
            }
        }

        #endregion // Wizard

        /// <summary>
        /// Mark a camera for removal on the nodes of the tree
        /// called when the camera was removed, but the configuration was not yet saved to the server (just mark it for now).
        /// Configuration can still be applied and revert back to Apply configuration status
        /// </summary>
        /// <param name="bDeleteStorage"></param>
        public void RegisterToRemove(bool bDeleteStorage)
        {
            RequestToRemovePending = true;
            DeleteStorage = bDeleteStorage;
            treeNodes.Clear(); // mark it for removal
        }

        #region IDXDataErrorInfo Members

        /// <summary>
        /// No object-level error is reported; errors are given per property.
        /// </summary>
        public void GetError(ErrorInfo info)
        {
        }

        /// <summary>
        /// Every non-empty property name gets the same error text, the one last registered by
        /// ValidateCameraName.
        /// </summary>
        public void GetPropertyError(string propertyName, ErrorInfo info)
        {
            if (string.IsNullOrEmpty(propertyName))
                return;
            if (!string.IsNullOrEmpty(errorText) && errorType != ErrorType.Default)
            {
                info.ErrorText = errorText;
                info.ErrorType = errorType;
            }
        }
        #endregion

        #region IVirtualTreeListData implementation
        /// <summary>
        /// Cameras without a known type are prefixed with the upper-cased Unknown resource text in
        /// square brackets, followed by a space.
        /// </summary>
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            string prefix = "";
            if (CamType == null || CamType == CamConfigType.Unknown)
                prefix += "[" + Resources.Unknown.ToUpper() + "]" + " ";
            info.CellData = prefix + CameraName;
        }
        /// <summary>
        /// Child rows come from the filtered list, so hidden nodes such as those during a reboot
        /// are not shown.
        /// </summary>
        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = treeNodesToShow;
        }
        /// <summary>
        /// Cancelling every edit keeps the tree cell read-only.
        /// </summary>
        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }
        #endregion
        #region IConfigTreeNode implementation

        /// <summary>
        /// All child nodes of this camera, and the subset with ShowNode set that the tree displays.
        /// </summary>
        private List<CameraConfigTreeNode> treeNodes;
        private List<CameraConfigTreeNode> treeNodesToShow;

        private Guid nodeId = Guid.Empty;
        /// <summary>
        /// Returns a GUID that is created on first access.  Not meant for serialization.
        /// </summary>
        public Guid NodeId
        {
            get
            {
                if (nodeId == Guid.Empty)
                    nodeId = Guid.NewGuid();
                return nodeId;
            }
        }
        public Font GetNodeFont()
        {
            // Pending changes, errors and remove requests all use the error font.
            return HasPendingChanges || IsErrorCamera || RequestToRemovePending ?
                ServerConfigTreeNode.DefaultFontError
                : ServerConfigTreeNode.DefaultFont;
        }
        /// <summary>
        /// The checks run in priority order and the first match wins: remove request, error, added,
        /// pending changes, rebooting, loading, disabled, unknown type, then the plain camera
        /// image. For example, a rebooting camera with pending changes shows ApplyNeeded.
        /// </summary>
        public int GetImageIndex() // bound to view control
        {
            if (RequestToRemovePending)
                return (int)TreeImageIndex.CameraRemove;
            if (IsErrorCamera)
                return (int)TreeImageIndex.Error;
            if (CameraIsAdded)
                return (int)TreeImageIndex.ApplyOK;
            if (HasPendingChanges)
                return (int)TreeImageIndex.ApplyNeeded;
            if (IsRebooting)
                return serverVm.CurrentRebootIndex;
            if (IsLoading)
                return ProgressThread.GetInstance().GetCurrentIndex((int)TreeImageIndex.Refresh);
            if (!IsEnabled)
                return (int)TreeImageIndex.Disabled;
            if (CamType == null || CamType == CamConfigType.Unknown)
                return (int)TreeImageIndex.Error;
            return (int)TreeImageIndex.Camera;
        }
        private bool _isLoading;
        /// <summary>
        /// Setting true starts the server progress monitor and refreshes the tree; setting false
        /// only changes the flag.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            private set 
            { 
                if (_isLoading != value)
                {
                    _isLoading = value;
                    if (_isLoading)
                    {
                        serverVm.StartProgressMonitor();
                        serverVm.UpdateConfigTree();
                    }
                }
            }
        }

        /// <summary>
        /// Clicking the camera acts like clicking its first child, the Info node.
        /// </summary>
        public void OnClicked()
        {
            if (treeNodes != null && treeNodes.Count > 0)
                treeNodes[0].OnClicked(); // by default, let the command point to the camera info control
        }
        /// <summary>
        /// Error red takes priority over the pending-changes colour.
        /// </summary>
        public Color GetForeGround()
        {
            if (IsErrorCamera)
                return FormSkinManager.QualeliaColors.Red;
            if (HasPendingChanges)
                return FormSkinManager.DefaultColors.ForeGroundDark;
            return Color.Black;
        }
        public string Tooltip
        {
            get
            {
                if (IsErrorCamera && !String.IsNullOrEmpty(ErrorTooltip))
                    return ErrorTooltip;
                return String.Empty;
            }
        }
        /// <summary>
        /// The camera node itself is always shown; only its children are filtered.
        /// </summary>
        public bool ShowNode { get { return true; } }
        /// <summary>
        /// Rebuilds the shown-children list from the ShowNode flags; must be called after those
        /// flags or treeNodes change.
        /// </summary>
        public void UpdateTreeNodesToShow()
        {
            treeNodesToShow = (from tn in treeNodes where tn.ShowNode == true select tn).ToList();
        }
        #endregion

        #region IDraggableObject implementation
        /// <summary>
        /// Dragging shows the camera name with the plain camera image.
        /// </summary>
        public string DragText { get { return CameraName; } }
        public Image DragImage { get { return TreeImages.GetImage(TreeImageIndex.Camera); } }
        public bool AllowDrag { get { return true; } }
        #endregion

        #region ICCVisualManagementMonitor implementation

        /// <summary>
        /// Only new cameras react. The last message decides the apply description, shown as "title:
        /// message", where the title depends on the message type and falls back to the info title;
        /// the messages are also added to the apply message tree.
        /// </summary>
        public void AddMessages(ValidationMessage[] messages)
        {
            if (IsNewCamera)
            {
                string msg = string.Empty;
				if(messages != null && messages.Length > 0)
				{
					var vmPrototype = messages[messages.Length-1];
					if(vmPrototype != null)
					{
						string title = string.Empty;
						if(!ValiationMessageTypeTitles.TryGetValue((ValidationMessageType)vmPrototype.MessageType, out title))
							title = Resources.InfoForm_Title;
						msg = string.Format("{0}: {1}", title, vmPrototype.Message);
					}
				}
					
                SetApplyDescription(msg);
				serverVm.ApplyMessageToTree(messages);
            }
        }

		/// <summary>
		/// Titles per validation message type; AddMessages uses the info title for types not listed
		/// here.
		/// </summary>
		public static Dictionary<ValidationMessageType, string> ValiationMessageTypeTitles = new Dictionary<ValidationMessageType, string>(){
				{ ValidationMessageType.Set, Resources.InfoForm_Title},
				{ ValidationMessageType.AutoCorrect, Resources.InfoForm_Title},
				{ ValidationMessageType.ValidationError, Resources.ErrorForm_Title},
				{ ValidationMessageType.ValidationWarning, Resources.WarningForm_Title}
			};


		/// <summary>
		/// Apply progress callbacks that this view model does not use.
		/// </summary>
		public void CameraFinished(string id, bool isError)
        { }
        public void ApplyInit(int amount)
        { }
        /// <summary>
        /// False from construction; ExecuteWizardCommand uses it to finish rather than cancel the
        /// wizard on Cancel.
        /// </summary>
        public bool IsAddedToTree { get; set; }
        public ValidationMessageTreeData ApplyConfigTreeRootNode
        {
            get
            {
                if (serverVm == null) return null;  // may be disposed
                return serverVm.ApplyMessageTree;
            }
        }
        #endregion ICCVisualManagementMonitor implementation

        #region ICCVisualStatusMonitor implementation
        /// <summary>
        /// Server-level status is not used here.
        /// </summary>
        public void UpdateStatus(string servername, CCStatus status)
        { }

        /// <summary>
        /// Last camera state processed; null means the next update is always handled. Reset when a
        /// reboot starts.
        /// </summary>
        private CameraState? currState;
        /// <summary>
        /// Status can arrive from any thread, so the work is marshalled through
        /// serverVm.SafeInvoke.
        /// </summary>
        public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
        {
            serverVm.SafeInvoke(new Action<string, CameraStatus, bool>(DoUpdateCameraStatus), servername, camerastatus, detailsOnly);
        }

        /// <summary>
        /// Any status update ends the reboot state. An update with the same state as before is
        /// skipped. A null status is stored as Idle. Failure states mark an error, running states
        /// clear both error and loading, and any other state shows the loading spinner.
        /// </summary>
        private void DoUpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
        {
            if (IsRebooting)
                IsRebooting = false;

            if (currState != null && (int)currState == (camerastatus != null ? (int)camerastatus.State : 12))
                return;

            currState = camerastatus != null ? camerastatus.State : CameraState.Idle;
            switch (currState)
            {
                case CameraState.Cancelled:
                case CameraState.Disconnected:
                case CameraState.FailedToInitialize:
                case CameraState.Failed_ConnectionLost:
                case CameraState.Failed_NotEnoughStorage:
                case CameraState.Failed_TooLate:
                    IsErrorCamera = true;
                    IsLoading = false;
                    break;
                case CameraState.Idle:
                case CameraState.Paused:
                case CameraState.Recording:
                case CameraState.RecordRequested:
                case CameraState.RecordingDisabled:
                case CameraState.Starting:
                    IsErrorCamera = false;
                    IsLoading = false;
                    break;
                // States not listed above are treated as in progress and animate the node.
                default:
                    IsErrorCamera = false;
                    IsLoading = true;
                    break;
            }
        }

        public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
        { }
        public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
        { }
        public void ConnectionLost(string servername)
        { }
        /// <summary>
        /// This view model asks only for the status of the camera named by CameraIdToMonitor, with
        /// no license, client or statistics data.
        /// </summary>
        public bool MonitorCameraStatus
        {
            get { return true; }
        }
        public bool MonitorCameraStatusOnly
        {
            get { return true; }
        }
        public string CameraIdToMonitor
        {
            get { return CameraId; }
        }
        public bool MonitorLicense
        {
            get { return false; }
        }

        public bool MonitorClientsInfo
        {
            get { return false; }
        }
        public bool ForceUpdate { get; set; }
        #endregion
        #region ICamDiagnosticsMonitor Members

        /// <summary>
        /// Statistics are not monitored, so incoming data is ignored.
        /// </summary>
        public void UpdateCameraStatistics(List<byte[]> diagnostics)
        {
        }

        public bool MonitorCameraStatistics
        {
            get { return false; }
        }

        public bool MonitorRtspClientsInfo
        {
            get { return false; }
        }

        /// <summary>
        /// No statistics requests are made because MonitorCameraStatistics is false.
        /// </summary>
        public List<DiagnoseRequest> GetCameraStatisticsRequests()
        {
            return null;
        }

        #endregion
    }
}
