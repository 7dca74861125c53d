/*
 * Drives a form that manages the media profiles and video encoder configurations of one ONVIF
 * camera, taken from the OnvifSource of a camera settings view model. The constructor loads either
 * the device's profiles or its encoder configurations. Once the form is attached with AttachView,
 * it moves between screens through ShowProfileManagement, CreateProfile, DeleteProfiles and
 * ModifyEncoder, and each of these reloads its data and sets configType. Work that changes the
 * device (creating a profile, deleting profiles, updating an encoder) runs on background tasks.
 * Their continuations pass through the form's SafeInvoke before they touch bound properties. Each
 * bindable property raises change notifications under its name constant, and derived flags are
 * raised together with the values they depend on.
 */
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.OnvifLib.OnvifWSDL;
using qualelia.OnvifLib.OnvifWSDL.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    [Obfuscation(Exclude = true)]
    public class OnvifConfigViewModel : BaseBindingObject, IDisposable
    {
        /// <summary>
        /// Screen the form is showing. The values are bit flags, so SwitchToProfileManagement and
        /// SwitchToEncoderManagement can test a group of screens with one mask.
        /// </summary>
        private enum ConfigType
        {
            ProfileManagement = 1,
            NewProfile = 2,
            DeleteProfiles = 4,
            /// <summary>
            /// The profile values use bits 0 to 2 and the encoder values start at bit 8, so a mask
            /// for one group never matches a value from the other.
            /// </summary>
            EncoderManagement = 256, // 2 ^ 8
            EditEncoder = 512
        }

        #region ProfilesWizard
        /// <summary>
        /// Prefix for tokens made by CreateNewToken. Only existing tokens with this prefix and a
        /// numeric suffix count when the next number is picked.
        /// </summary>
        private const string NewProfileTokenPrefix = "qualelia_user_";

        private CameraConfigViewModel camVm = null;
        private OnvifConfigurationForm view = null;
        /// <summary>
        /// Camera source behind every device call in this class. It is set in the constructor and
        /// never null after that.
        /// </summary>
        private OnvifSource configSource = null;
        /// <summary>
        /// Raw device profiles filled by GetConfigurations in LoadSettingsNewProfile.
        /// CreateNewToken reads them to avoid token clashes and gives an empty token while this is
        /// still null.
        /// </summary>
        private List<Profile> profiles = null;
        /// <summary>
        /// Profile creation state, changed only through Interlocked or by the task continuation: 0
        /// means not started, 1 means creation is running, and 2 means finished with either success
        /// or error.
        /// </summary>
        private int iCreatingNewProfile = 0;
        /// <summary>
        /// Current screen. It is set before the matching view Init call, so the form reads the new
        /// mode flags.
        /// </summary>
        private ConfigType configType;
        /// <summary>
        /// Holds the very list reference passed to DeleteProfiles. ApplyDelete and
        /// EnableDeleteProfiles read it.
        /// </summary>
        private List<OnvifProfileWrapper> deleteProfileList = null; // store profile to delete here for easy disposal on cancel/back
        #endregion

        #region ProfilesWizard public properties
        public OnvifSource SourceConfig { get { return configSource; } }
        #endregion

        #region ProfilesWizard public properties for binding
        public const string ErrorMessagePropName = "ErrorMessage";
        private string _errorMessage = null;
        /// <summary>
        /// Setting a different message also raises HasError, because that flag is derived from this
        /// field.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged(ErrorMessagePropName);
                    RaisePropertyChanged(HasErrorPropName);
                }
            }
        }

        public const string HasErrorPropName = "HasError";
        /// <summary>
        /// True for any non-empty message. Setting the message to null or an empty string turns it
        /// off.
        /// </summary>
        public bool HasError
        {
            get { return (!String.IsNullOrEmpty(_errorMessage)); }
        }

        public bool IsForNewProfile { get { return configType == ConfigType.NewProfile; } }
        public bool IsForProfileManagement { get { return configType == ConfigType.ProfileManagement; } }
        public bool IsForEncoderManagement { get { return configType == ConfigType.EncoderManagement; } }

        /// <summary>
        /// Mask test: NewProfile (2) &amp; (2|4 = 6) gives 2, so true, while ProfileManagement (1)
        /// &amp; 6 gives 0, so false. The result is true on the new profile and delete screens.
        /// </summary>
        public bool SwitchToProfileManagement { get { return (configType & (ConfigType.NewProfile | ConfigType.DeleteProfiles)) > 0; } }
        /// <summary>
        /// Only EditEncoder (512) passes this mask. EncoderManagement (256) &amp; 512 gives 0.
        /// </summary>
        public bool SwitchToEncoderManagement { get { return (configType & ConfigType.EditEncoder) > 0; } }

        private bool _hideSimilarSourceConfigs = true;
        public const string HideSimilarSourceConfigsPropName = "HideSimilarSourceConfigs";
        /// <summary>
        /// Swaps the shown list between the two lists built by LoadSettingsNewProfile without
        /// reloading. Before that load both lists are null, so OnvifVideoSources becomes null.
        /// </summary>
        public bool HideSimilarSourceConfigs
        {
            get { return _hideSimilarSourceConfigs; }
            set
            {
                if (_hideSimilarSourceConfigs != value)
                {
                    _hideSimilarSourceConfigs = value;
                    RaisePropertyChanged(HideSimilarSourceConfigsPropName);
                    OnvifVideoSources = value ? filteredVideoSourcesList : fullVideoSourcesList;
                }
            }
        }

        /// <summary>
        /// One wrapper for each source configuration returned by the device, in device order.
        /// </summary>
        private List<OnvifVideoSource> fullVideoSourcesList = null;
        /// <summary>
        /// Subset of fullVideoSourcesList that keeps the first of each group of configurations
        /// OnvifVideoSource.CompareTo reports as equal. It holds the same wrapper instances as the
        /// full list.
        /// </summary>
        private List<OnvifVideoSource> filteredVideoSourcesList = null;

        private List<OnvifVideoSource> _onvifSources = null;
        public const string OnvifVideoSourcesPropName = "OnvifVideoSources";
        public List<OnvifVideoSource> OnvifVideoSources
        {
            get { return _onvifSources; }
            private set
            {
                // The comparison is by reference, so assigning a newly built list always notifies,
                // even when its contents match the old one.
                if (!ReferenceEquals(_onvifSources, value))
                {
                    _onvifSources = value;
                    RaisePropertyChanged(OnvifVideoSourcesPropName);
                }
            }
        }

        private OnvifVideoSource _selectedSource = null;
        public const string SelectedSourcePropName = "SelectedSource";
        /// <summary>
        /// Also raises SourceIsSelected, which is derived from this field.
        /// </summary>
        public OnvifVideoSource SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                if (!ReferenceEquals(_selectedSource, value))
                {
                    _selectedSource = value;
                    RaisePropertyChanged(SelectedSourcePropName);
                    RaisePropertyChanged(SourceIsSelectedPropName);
                }
            }
        }

        public const string SourceIsSelectedPropName = "SourceIsSelected";
        public bool SourceIsSelected
        {
            get { return _selectedSource != null; }
        }

        private string _newProfileToken = null;
        public const string NewProfileTokenPropName = "NewProfileToken";
        /// <summary>
        /// Also raises ProfileNameIsValid and CreateNewProfileFinishIsEnabled, which both depend on
        /// this value. NewProfileName does the same.
        /// </summary>
        public string NewProfileToken
        {
            get { return _newProfileToken; }
            set
            {
                if (_newProfileToken != value)
                {
                    _newProfileToken = value;
                    RaisePropertyChanged(NewProfileTokenPropName);
                    RaisePropertyChanged(ProfileNameIsValidPropName);
                    RaisePropertyChanged(CreateNewProfileFinishIsEnabledPropName);
                }
            }
        }

        private string _newProfileName = null;
        public const string NewProfileNamePropName = "NewProfileName";
        public string NewProfileName
        {
            get { return _newProfileName; }
            set
            {
                if (_newProfileName != value)
                {
                    _newProfileName = value;
                    RaisePropertyChanged(NewProfileNamePropName);
                    RaisePropertyChanged(ProfileNameIsValidPropName);
                    RaisePropertyChanged(CreateNewProfileFinishIsEnabledPropName);
                }
            }
        }

        private string _summary = null;
        public const string SummaryPropName = "Summary";
        public string Summary
        {
            get { return _summary; }
            set
            {
                if (_summary != value)
                {
                    _summary = value;
                    RaisePropertyChanged(SummaryPropName);
                }
            }
        }

        public const string ProfileNameIsValidPropName = "ProfileNameIsValid";
        /// <summary>
        /// Needs both a token and a name. Text made only of whitespace still counts as valid here.
        /// </summary>
        public bool ProfileNameIsValid
        {
            get { return !String.IsNullOrEmpty(NewProfileToken) && !String.IsNullOrEmpty(NewProfileName); }
        }

        public const string CreatingNewProfileBusyPropName = "CreatingNewProfileBusy";
        public bool CreatingNewProfileBusy
        {
            // This flag and CreatingNewProfileNotStarted read the creation state directly. After a
            // finished creation (state 2) both are false.
            get { return iCreatingNewProfile == 1; }
        }

        public const string CreatingNewProfileNotStartedPropName = "CreatingNewProfileNotStarted";
        public bool CreatingNewProfileNotStarted
        {
            get { return iCreatingNewProfile == 0; }
        }

        public const string CreateNewProfileFinishIsEnabledPropName = "CreateNewProfileFinishIsEnabled";
        /// <summary>
        /// Enabled only while both texts are set and no creation task is running. After a finished
        /// creation it is enabled again.
        /// </summary>
        public bool CreateNewProfileFinishIsEnabled
        {
            get { return ProfileNameIsValid && !CreatingNewProfileBusy; }
        }

        private CreateNewProfileFeedback _createProfileFeedback = null;
        public const string CreateProfileFeedbackPropName = "CreateProfileFeedback";
        public CreateNewProfileFeedback CreateProfileFeedback
        {
            get { return _createProfileFeedback; }
            set
            {
                if (!ReferenceEquals(_createProfileFeedback, value))
                {
                    _createProfileFeedback = value;
                    RaisePropertyChanged(CreateProfileFeedbackPropName);
                }
            }
        }
        #endregion

        #region ProfilesWizard init
        /// <summary>
        /// Checks the camera first: a null view model, a non-ONVIF camera type or a settings source
        /// that is not an OnvifSource each throw before any state is stored.
        /// </summary>
        public OnvifConfigViewModel(CameraConfigViewModel camconfigVm, bool openProfileMgmt)
        {
            if (camconfigVm == null) throw new Exception("Unreferenced CameraConfigViewModel passed");
            if (camconfigVm.CamType == null || camconfigVm.CamType.Type != CameraType.ONVIF) throw new Exception(Resources.OnvifConfiguration_InvalidCameraType);

            OnvifSource src = camconfigVm.CamSettingsSource as OnvifSource;
            if (src == null) throw new Exception(Resources.OnvifConfiguration_NotLoaded);

            // Created once here and reused. ResetProfileManagement only clears it, so bindings to
            // this instance stay valid.
            CreateProfileFeedback = new CreateNewProfileFeedback();

            // store this
            camVm = camconfigVm;
            configSource = src;

            // configSource must already be stored, because both load paths read it. No view is
            // attached yet, so the view Init calls inside are skipped and only data is loaded.
            if (openProfileMgmt)
                ShowProfileManagement();
            else
                ShowEncoderManagement();
        }
        #endregion

        #region ProfilesWizard public help-methods
        /// <summary>
        /// Returns false and changes nothing while a profile creation is running (state 1). A
        /// finished creation (state 2) is set back to 0 atomically, so another one can start; state
        /// 0 stays 0.
        /// </summary>
        public bool ResetProfileManagement()
        {
            // do not reset when busy creating profile
            if (Interlocked.CompareExchange(ref iCreatingNewProfile, 0, 2) == 1)
            {
                return false;
            }

            // reset properties
            SelectedSource = null;
            // The selections and texts are cleared through their properties so that each derived
            // flag is raised too.
            SelectedEncoder = null;
            NewProfileToken = null;
            NewProfileName = null;
            Summary = null;
            CreateProfileFeedback.Clear();
            DeletionProgress = null;
            IsDeletingProfiles = false;

            return true;
        }

        /// <summary>
        /// Reloads the profiles from the device on every call, so profiles created or deleted in
        /// between appear.
        /// </summary>
        public void ShowProfileManagement()
        {
            configType = ConfigType.ProfileManagement;

            // init with all available profiles
            LoadAllProfiles();

            if (view != null)
                view.InitProfileManagement();
        }

        /// <summary>
        /// Loads the source and encoder configurations before the wizard screen is set up, so its
        /// lists are filled when it is shown.
        /// </summary>
        public void CreateProfile()
        {
            configType = ConfigType.NewProfile;

            // then continue with our settings
            LoadSettingsNewProfile();

            if (view != null)
                view.InitNewProfileWizard();
        }
        #endregion

        #region NewProfileWizard private help-methods
        /// <summary>
        /// Fetches source configurations, encoder configurations and the profile list in one call.
        /// On failure, avoidSSLErrors being true selects the credentials message, any other failure
        /// gives the load message, and no list is changed.
        /// </summary>
        private void LoadSettingsNewProfile()
        {
            List<VideoSourceConfiguration> sourceConfigs;
            List<VideoEncoderConfiguration> encoderConfigs;
            bool avoidSSLErrors;
            if (!configSource.GetConfigurations(
                out sourceConfigs, out encoderConfigs, out profiles, out avoidSSLErrors))
            {
                ErrorMessage = avoidSSLErrors ? Resources.OnvifConfiguration_CredentialsError : Resources.OnvifConfiguration_LoadVideoSourceFailed;
                return;
            }

            //get all configurations, but also filter similar (distinct values for bounds & source token)
            fullVideoSourcesList = new List<OnvifVideoSource>();
            filteredVideoSourcesList = new List<OnvifVideoSource>();

            foreach (VideoSourceConfiguration sourceConfig in sourceConfigs)
            {
                OnvifVideoSource onvifSrc = new OnvifVideoSource(sourceConfig);
                fullVideoSourcesList.Add(onvifSrc);
                // A configuration is kept only if no kept one compares equal. Example:
                // configurations A, B and A2, where A2 equals A, give the full list A, B, A2 and
                // the filtered list A, B.
                if (filteredVideoSourcesList.All((s) => s.CompareTo(sourceConfig) != 0))
                    filteredVideoSourcesList.Add(onvifSrc);
            }
            // Uses the current checkbox state, which keeps whatever the user set between loads.
            OnvifVideoSources = HideSimilarSourceConfigs ? filteredVideoSourcesList : fullVideoSourcesList;

            // then init encoder management
            LoadAllEncoders(encoderConfigs);
        }
        #endregion

        #region ProfileManagement private help-methods
        /// <summary>
        /// If GetProfiles returns false, the source's own error text is shown. Any exception is
        /// logged silently and replaced by a general message. In both cases OnvifProfiles keeps its
        /// previous value.
        /// </summary>
        private void LoadAllProfiles()
        {
            List<Profile> onvifProfiles = null;
            string error = String.Empty;
            try
            {
                // fetch profiles
                if (!configSource.GetProfiles(out onvifProfiles, out error))
                {
                    ErrorMessage = error;
                    return;
                }

                // Null entries from the device are dropped before wrapping, so no wrapper is built
                // around a null profile.
                List<OnvifProfileWrapper> profileWrappers =
                    onvifProfiles.Where(p => p != null).Select(p => new OnvifProfileWrapper(p)).ToList();

                // sort profiles
                profileWrappers.Sort();

                // set
                OnvifProfiles = profileWrappers;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "OnvifConfigViewModel LoadAllProfiles");
                ErrorMessage = Resources.OnvifConfiguration_LoadingProfilesFailed;
            }
        }
        #endregion

        #region ProfilesWizard public help-methods for form callback
        /// <summary>
        /// A negative or too large index is ignored and the previous selection stays.
        /// </summary>
        public void SelectSource(int index)
        {
            // guard
            if (OnvifVideoSources == null) {return;}

            if (index >= 0 && index < OnvifVideoSources.Count)
                SelectedSource = OnvifVideoSources[index];
        }

        /// <summary>
        /// Same bounds rule as SelectSource, applied to Encoders.
        /// </summary>
        public void SelectEncoder(int index)
        {
            // guard
            if (Encoders == null) return;

            if (index >= 0 && index < Encoders.Count)
                SelectedEncoder = Encoders[index];
        }

        /// <summary>
        /// This picks the lowest positive number not yet used after the prefix. For example,
        /// existing tokens qualelia_user_1 and qualelia_user_3 give qualelia_user_2. Tokens whose
        /// suffix is not a whole number are ignored.
        /// </summary>
        public void CreateNewToken()
        {
            if (profiles != null)
            {
                // find all existing qualelia tokens
                List<int> iTokens = new List<int>();
                foreach (Profile p in profiles)
                {
                    // A token equal to the bare prefix is skipped by the length check.
                    if (p.token.StartsWith(NewProfileTokenPrefix) && p.token.Length > NewProfileTokenPrefix.Length)
                    {
                        int value = 0;
                        if (Int32.TryParse(p.token.Substring(NewProfileTokenPrefix.Length), out value))
                            iTokens.Add(value);
                    }
                }

                // then add 1 and create new token
                for (int i = 1;; ++i )
                {
                    // The loop always ends: the parsed list is finite, so some number from 1 up to
                    // its count plus one is missing.
                    if (!iTokens.Contains(i))
                    {
                        NewProfileToken = NewProfileTokenPrefix + i.ToString();
                        return;
                    }
                }
            }

            // Reached only when profiles have not been loaded. The empty token keeps
            // ProfileNameIsValid false.
            NewProfileToken = String.Empty;
        }

        /// <summary>
        /// Builds the confirmation text from whatever is selected. With nothing selected, only the
        /// source and encoder header lines appear. Codec details are added only for H264 or MPEG4.
        /// </summary>
        public void CreateSummary()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Resources.OnvifConfiguration_ConfirmVideoSrcCfg);
            VideoSourceConfiguration source = SelectedSource != null ? SelectedSource.SourceConfig : null;
            if (source != null)
            {
                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoSrcCfgName, source.Name);
                sb.AppendLine();
                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoSrcSource, source.SourceToken);
                sb.AppendLine();
                sb.AppendFormat("\t{0} x={1}, y={2}; {3}x{4}", Resources.OnvifConfiguration_ConfirmVideoSrcSourceBounds, source.Bounds.x, source.Bounds.y, source.Bounds.width, source.Bounds.height);
                sb.AppendLine();
                // Rotation is optional in the source configuration extension, so it is written
                // only when both objects are present.
                if (source.Extension != null && source.Extension.Rotate != null)
                {
                    sb.AppendFormat("\t{0} {1}, {2}", "Rotation", source.Extension.Rotate.Degree, source.Extension.Rotate.Mode);
                    sb.AppendLine();
                }

                sb.AppendLine();
            }

            sb.AppendLine(Resources.OnvifConfiguration_ConfirmVideoEncCfg);
            VideoEncoderConfiguration encoder = SelectedEncoder != null ? SelectedEncoder.EncoderConfig : null;
            if (encoder != null)
            {
                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgName, encoder.Name);
                sb.AppendLine();
                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgEncoding, encoder.Encoding);
                sb.AppendLine();

                // encoder.H264 is read only for H264 encoding and encoder.MPEG4 only for MPEG4,
                // the sub-configuration that belongs to that encoding.
                if (encoder.Encoding == VideoEncoding.H264)
                {
                    sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgProfile, encoder.H264.H264Profile);
                    sb.AppendLine();
                    sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgGOP, encoder.H264.GovLength);
                    sb.AppendLine();
                }

                if (encoder.Encoding == VideoEncoding.MPEG4)
                {
                    sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgProfile, encoder.MPEG4.Mpeg4Profile);
                    sb.AppendLine();
                    sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgGOP, encoder.MPEG4.GovLength);
                    sb.AppendLine();
                }

                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgQuality, encoder.Quality);
                sb.AppendLine();
                sb.AppendFormat("\t{0} {1}x{2}", Resources.OnvifConfiguration_ConfirmVideoEncCfgResolution, encoder.Resolution.Width, encoder.Resolution.Height);
                sb.AppendLine();
                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgFrameRate, encoder.RateControl.FrameRateLimit);
                sb.AppendLine();
                // The last entry has no trailing line break.
                sb.AppendFormat("\t{0} {1}", Resources.OnvifConfiguration_ConfirmVideoEncCfgBitRate, encoder.RateControl.BitrateLimit);
            }

            Summary = sb.ToString();
        }

        /// <summary>
        /// Returns true only when an earlier creation has finished (state 2), which lets the wizard
        /// close. Every other path returns false. That includes the path that starts creation,
        /// whose result arrives later through CreateProfileFeedback.
        /// </summary>
        public bool OnCreateNewProfileWizardFinish()
        {
            // guard multiple calls, by Interlocked call
            int before = Interlocked.CompareExchange(ref iCreatingNewProfile, 1, 0);
            if (before == 2)
                return true;
            if (before == 1)
                return false;

            if (String.IsNullOrEmpty(NewProfileName) || String.IsNullOrEmpty(NewProfileToken))
                throw new Exception("No profilename or token defined");

            // On a name or token clash the state goes back to 0, so the user can edit the values
            // and try again.
            if (configSource.ProfileAlreadyExist(NewProfileName, NewProfileToken))
            {
                ErrorMessage = string.Format(Resources.OnvifConfiguration_ProfileAlreadyExists, NewProfileName, NewProfileToken);
                Interlocked.Exchange(ref iCreatingNewProfile, 0);
                return false;
            }

            // notify creating profile busy
            RaisePropertyChanged(CreatingNewProfileBusyPropName);
            RaisePropertyChanged(CreateNewProfileFinishIsEnabledPropName);
            RaisePropertyChanged(CreatingNewProfileNotStartedPropName);

            // The task gets configSource as its state object. The continuation runs whether the
            // creation succeeded or threw.
            Task.Factory
                .StartNew(CreateNewProfile, configSource)
                .ContinueWith(CreateNewProfileFinished);

            return false;
        }

        /// <summary>
        /// Runs on a worker thread and reads SelectedSource and SelectedEncoder there, so both must
        /// be set before finishing. A missing selection or a device error shows up as a faulted
        /// task.
        /// </summary>
        private void CreateNewProfile(object data)
        {
            OnvifSource src = data as OnvifSource;
            if (!(data is OnvifSource)) throw new Exception("OnvifSource not passed");

            // create config in background
            src.CreateNewProfile(NewProfileName, NewProfileToken,
                SelectedSource.SourceConfig.token,
                SelectedEncoder.EncoderConfig.token);
        }

        /// <summary>
        /// Marks creation as finished before reporting, so a later OnCreateNewProfileWizardFinish
        /// returns true and ResetProfileManagement can reset. For a faulted task, the messages of
        /// the inner exceptions are combined into the details text.
        /// </summary>
        private void CreateNewProfileFinished(Task createTask)
        {
            iCreatingNewProfile = 2;

            if (createTask.IsFaulted)
            {
                bool bFirst = true;
                SetFeedbackNewProfile(true, createTask.Exception.InnerExceptions.Aggregate(
                    string.Empty, (acc, ex) => { string s = string.Format("{0}{1}{2}", bFirst ? string.Empty : "\r\n", acc, ex.Message); return s; }));
            }
            else 
                SetFeedbackNewProfile(false);
        }

        private void SetFeedbackNewProfile(bool isError)
        {
            SetFeedbackNewProfile(isError, String.Empty);
        }

        /// <summary>
        /// Called from the task continuation, off the form's thread. It first hands itself to
        /// view.SafeInvoke with the same arguments; when that reports marshalling, this call stops
        /// and the re-invoked call does the work. With no view attached, nothing is reported.
        /// </summary>
        private void SetFeedbackNewProfile(bool isError, string details)
        {
            if (view == null) return;

            bool bMarshalled;
            view.SafeInvoke((Action<bool, string>)SetFeedbackNewProfile, out bMarshalled, isError, details);
            if (bMarshalled) {return;}

            CreateProfileFeedback.SetFeedback(isError, details);

            // load profiles again from Device
            if (!isError)
                configSource.LoadDeviceProfiles();

            // notify feedback
            RaisePropertyChanged(CreatingNewProfileBusyPropName);
            RaisePropertyChanged(CreateNewProfileFinishIsEnabledPropName);
            RaisePropertyChanged(CreatingNewProfileNotStartedPropName);
            RaisePropertyChanged(CreateProfileFeedbackPropName);
        }
        #endregion

        #region DeleteProfiles
        public const string OnvifProfilesPropName = "OnvifProfiles";
        private List<OnvifProfileWrapper> _onvifProfiles = null;
        /// <summary>
        /// Set by LoadAllProfiles to a sorted list that contains no null profiles.
        /// </summary>
        public List<OnvifProfileWrapper> OnvifProfiles
        {
            get { return _onvifProfiles; }
            set
            {
                if (!ReferenceEquals(_onvifProfiles, value))
                {
                    _onvifProfiles = value;
                    RaisePropertyChanged(OnvifProfilesPropName);
                }
            }
        }

        public const string HasSelectedItemsPropName = "HasSelectedItems";
        private bool _hasSelectedItems = false;
        public bool HasSelectedItems
        {
            get { return _hasSelectedItems; }
            set
            {
                if (_hasSelectedItems != value)
                {
                    _hasSelectedItems = value;
                    RaisePropertyChanged(HasSelectedItemsPropName);
                }
            }
        }

        public const string DeleteProfileOverviewPropName = "DeleteProfileOverview";
        private string _deleteProfileOverview = null;
        public string DeleteProfileOverview
        {
            get { return _deleteProfileOverview; }
            set
            {
                if (_deleteProfileOverview != value)
                {
                    _deleteProfileOverview = value;
                    RaisePropertyChanged(DeleteProfileOverviewPropName);
                }
            }
        }

        public const string IsDeletingProfilesPropName = "IsDeletingProfiles";
        private bool _isDeletingProfiles;
        [TypeConverter(typeof(BoolInverter))]
        public bool IsDeletingProfiles
        {
            get { return _isDeletingProfiles; }
            set
            {
                if (_isDeletingProfiles != value)
                {
                    _isDeletingProfiles = value;
                    RaisePropertyChanged(IsDeletingProfilesPropName);
                    RaisePropertyChanged(EnableDeleteProfilesPropName);
                }
            }
        }

        public const string EnableDeleteProfilesPropName = "EnableDeleteProfiles";
        /// <summary>
        /// Needs a stored, non-empty delete list and no deletion in progress. It is raised when the
        /// list is stored and whenever IsDeletingProfiles changes.
        /// </summary>
        public bool EnableDeleteProfiles
        {
            get { return deleteProfileList != null && deleteProfileList.Count > 0 && !_isDeletingProfiles; }
        }

        public const string DeletionProgressPropName = "DeletionProgress";
        private string _deletionProgress;
        public string DeletionProgress
        {
            get { return _deletionProgress; }
            set
            {
                if (_deletionProgress != value)
                {
                    _deletionProgress = value;
                    RaisePropertyChanged(DeletionProgressPropName);
                }
            }
        }

        /// <summary>
        /// Builds the confirmation text only from wrappers that carry a profile. If none is left,
        /// the no-selection message is shown, just as for a null or empty list. The screen switch
        /// and the storing of the list happen only when a view is attached.
        /// </summary>
        public void DeleteProfiles(List<OnvifProfileWrapper> profilesToDelete)
        {
            if (profilesToDelete == null || profilesToDelete.Count == 0)
                DeleteProfileOverview = Resources.OnvifConfiguration_NoProfileSelected;
            else
            {
                StringBuilder overview = null; 

                foreach (OnvifProfileWrapper profile in profilesToDelete)
                {
                    if (profile.OnvifProfile != null)
                    {
                        if (overview == null)
                            overview = new StringBuilder(Resources.OnvifConfiguration_DeleteProfileOverviewHeader);
                        overview.AppendLine();
                        overview.AppendLine();
                        // Each entry is a blank line, then the name with its token in brackets,
                        // then indented source and encoder summaries.
                        overview.AppendFormat("{0} ({1})\r\n", profile.Name, profile.OnvifProfile.token);
                        overview.AppendFormat("\t{0}: {1}\r\n\t{2}: {3}", Resources.OnvifConfiguration_DeleteProfileOverviewSource, profile.VideoSourceSummary, Resources.OnvifConfiguration_DeleteProfileOverviewEncoder, profile.VideoEncodingSummary);
                    }
                }

                if (overview == null)
                    DeleteProfileOverview = Resources.OnvifConfiguration_NoProfileSelected;
                else
                    DeleteProfileOverview = overview.ToString();
            }

            if (view != null)
            {
                configType = ConfigType.DeleteProfiles;
                view.InitDeleteProfiles();
                // stored for delete and dispose only
                deleteProfileList = profilesToDelete;
                // Raised after the list is stored, because EnableDeleteProfiles reads
                // deleteProfileList.
                RaisePropertyChanged(EnableDeleteProfilesPropName);
            }
        }

        /// <summary>
        /// Does nothing when no list is stored, while a deletion is running, or when the request
        /// yields no tokens.
        /// </summary>
        public void ApplyDelete()
        {
            if (deleteProfileList != null && deleteProfileList.Count > 0 && !IsDeletingProfiles)
            {
                OnvifRequest request = new OnvifRequest(configSource, deleteProfileList);

                // see if we got tokens
                if (request.Tokens != null && request.Tokens.Any())
                {
                    // Set before the task starts, so EnableDeleteProfiles turns false and a second
                    // click is ignored.
                    IsDeletingProfiles = true;

                    // The progress text shows the first profile's name before the device reports
                    // any token.
                    SetProgress(deleteProfileList[0].Name);

                    Task<OnvifResponseFeedback>
                        .Factory.StartNew(DoDeleteProfiles, request)
                        .ContinueWith(DeleteProfilesFinished);
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. The callback for each token maps the token reported by the
        /// source back to a wrapper name, or to an empty name if none matches, and posts it through
        /// SetProgress. The device result and error text are returned in an OnvifResponseFeedback.
        /// </summary>
        OnvifResponseFeedback DoDeleteProfiles(object data)
        {
            OnvifRequest request = data as OnvifRequest;
            if (request == null)
                throw new Exception("DeleteProfileRequest not passed");

            if (request.Source == null)
                throw new Exception("Source not set in request");

            // Tokens are null for requests built with the encoder constructor.
            if (request.Tokens == null)
                throw new Exception("Profile tokens not set in request (request probably made to edit encoder configuration)");

            string error;
            bool bSuccess = request.Source.DeleteProfiles(request.Tokens, token =>
            {
                OnvifProfileWrapper profile = request.Profiles.FirstOrDefault(p => p.ProfileToken == token);
                string profileName = profile != null ? profile.Name : String.Empty;

                SetProgress(profileName);
            }, out error);

            return new OnvifResponseFeedback(bSuccess, error);
        }

        /// <summary>
        /// A faulted task reports the text of each inner exception on its own line. Otherwise
        /// success and error come from the returned feedback.
        /// </summary>
        void DeleteProfilesFinished(Task<OnvifResponseFeedback> deleteTask)
        {
            if (deleteTask.IsFaulted)
                SetProgress(true, deleteTask.Exception.InnerExceptions.Aggregate(String.Empty, (acc, str) => acc + str + "\r\n"));
            else
            {
                OnvifResponseFeedback response = deleteTask.Result;
                SetProgress(!response.IsSuccess, response.ErrorMessage);
            }
        }

        private void SetProgress(string profileName)
        {
            SetProgress(profileName, false, false, String.Empty);
        }

        private void SetProgress(bool bWithError, string errorMessage)
        {
            SetProgress(String.Empty, true, bWithError, errorMessage);
        }

        /// <summary>
        /// All deletion progress goes through here. Like SetFeedbackNewProfile, it marshals to the
        /// form through SafeInvoke and does nothing without a view. Calls that are not finished
        /// only update the progress text.
        /// </summary>
        private void SetProgress(string profileName, bool bFinished, bool bWithError, string errorMessage)
        {
            if (view == null)
                return;

            bool bMarshalled;
            view.SafeInvoke((Action<string, bool, bool, string>)SetProgress, out bMarshalled, profileName, bFinished, bWithError, errorMessage);
            if (bMarshalled) return;

            if (!bFinished)
                DeletionProgress = string.Format(Resources.OnvifConfiguration_DeleteProfileProgress, profileName);
            else
            {
                // Both outcomes clear IsDeletingProfiles. An error shows an exception dialog and
                // leaves the form open with the delete action enabled again. Success reloads the
                // device profiles and closes the form.
                if (bWithError)
                {
                    IsDeletingProfiles = false;
                    DialogForm.ShowException(Program.Base, Resources.OnvifConfiguration_RemoveProfileFailed, new Exception(errorMessage), String.Empty);
                }
                else
                {
                    IsDeletingProfiles = false;
                    // loads profiles from device and filter which profiles can be used
                    configSource.LoadDeviceProfiles();

                    CloseView();
                }
            }
        }
        #endregion

        #region EncoderManagement
        public const string EncodersPropName = "Encoders";
        private List<OnvifEncoderWrapper> _encoders = null;
        public List<OnvifEncoderWrapper> Encoders 
        { 
            get { return _encoders;}
            private set
            {
                if (!ReferenceEquals(_encoders, value))
                {
                    _encoders = value;
                    RaisePropertyChanged(EncodersPropName);
                }
            }
        }

        public const string SelectedEncoderPropName = "SelectedEncoder";
        private OnvifEncoderWrapper _selectedEncoder = null;
        /// <summary>
        /// Besides raising the derived flags, it copies the encoder's name into SelectedName. When
        /// the source has encoder options, it sets up the quality setting with their range and this
        /// encoder's quality cast to int. Clearing the selection sets SelectedName to empty.
        /// </summary>
        public OnvifEncoderWrapper SelectedEncoder
        {
            get { return _selectedEncoder; }
            set
            {
                if (!ReferenceEquals(_selectedEncoder, value))
                {
                    _selectedEncoder = value;
                    RaisePropertyChanged(SelectedEncoderPropName);
                    RaisePropertyChanged(EncoderIsSelectedPropName);
                    RaisePropertyChanged(SelectedTokenPropName);
                    SelectedName = (value != null) ? value.Name : String.Empty;
                    VideoEncoderConfigurationOptions options = configSource.EncoderConfigurationOptions;
                    if (options != null && value != null)
                    {
                        QualitySetting.InitSettings(options.QualityRange, (int)value.EncoderConfig.Quality);
                    }
                }
            }
        }
        public const string EncoderIsSelectedPropName = "EncoderIsSelected";
        public bool EncoderIsSelected
        {
            get { return _selectedEncoder != null; }
        }

        public const string IsUpdatingEncodersPropName = "IsUpdatingEncoders";
        private bool _isUpdatingEncoders;
        [TypeConverter(typeof(BoolInverter))]
        public bool IsUpdatingEncoders
        {
            get { return _isUpdatingEncoders;}
            set
            {
                if (_isUpdatingEncoders != value)
                {
                    _isUpdatingEncoders = value;
                    RaisePropertyChanged(IsUpdatingEncodersPropName);
                    RaisePropertyChanged(CanUpdateEncodingPropName);
                }
            }
            
        }
        public const string CanUpdateEncodingPropName = "CanUpdateEncoding";
        public bool CanUpdateEncoding
        {
            // Requires that no update is running, a resolution is chosen and the name is not
            // empty. Changes to SelectedName and IsUpdatingEncoders raise it.
            get { return !IsUpdatingEncoders && _resolutionSetting.CurrValue != null && !String.IsNullOrEmpty(SelectedName); }
        }


        public const string EncodingsPropName = "Encodings";
        private List<VideoEncoding> _encodings = new List<VideoEncoding>();
        public List<VideoEncoding> Encodings 
        { 
            get { return _encodings; }
            set
            {
                if (!ReferenceEquals(_encodings, value))
                {
                    _encodings = value;
                    RaisePropertyChanged(EncodingsPropName);
                }
            }
        }

        public const string SelectedEncodingPropName = "SelectedEncoding";
        private VideoEncoding _selectedEncoding;
        [TypeConverter(typeof(qualelia.CaptureCAM.Controls.Converters.OnvifEncoderVisibleConverter))]
        public VideoEncoding SelectedEncoding
        {
            get { return _selectedEncoding; }
            set
            {
                if (_selectedEncoding != value)
                {
                    _selectedEncoding = value;
                    RaisePropertyChanged(SelectedEncodingPropName);
                    UpdateSelectedEncoding();
                }
            }
        }

        public const string SelectedTokenPropName = "SelectedToken";
        /// <summary>
        /// Empty when no encoder is selected.
        /// </summary>
        public string SelectedToken
        {
            get { return _selectedEncoder != null ? _selectedEncoder.Token : String.Empty; }
        }

        public const string SelectedNamePropName = "SelectedName";
        private string _selectedName = null;
        public string SelectedName
        {
            get { return _selectedName; }
            set
            {
                if (_selectedName != value)
                {
                    _selectedName = value;
                    RaisePropertyChanged(SelectedNamePropName);
                    RaisePropertyChanged(CanUpdateEncodingPropName);
                }
            }
        }

        private EncoderMinMaxSetting _gopSetting = new EncoderMinMaxSetting(qualelia.CaptureCAM.Properties.Resources.OnvifConfiguration_EncoderHelp_GOP);
        /// <summary>
        /// The setter only swaps the instance and raises no change.
        /// </summary>
        public EncoderMinMaxSetting GOPSetting
        {
            get { return _gopSetting; }
            set
            {
                if (!ReferenceEquals(_gopSetting, value))
                {
                    _gopSetting = value;
                }
            }
        }

        private EncoderMinMaxSetting _qualitySetting = new EncoderMinMaxSetting(qualelia.CaptureCAM.Properties.Resources.OnvifConfiguration_EncoderHelp_Quality);
        public EncoderMinMaxSetting QualitySetting
        {
            get { return _qualitySetting; }
        }

        private EncoderMinMaxSetting _frameRateSetting = new EncoderMinMaxSetting(qualelia.CaptureCAM.Properties.Resources.OnvifConfiguration_EncoderHelp_FrameRate);
        public EncoderMinMaxSetting FrameRateSetting
        {
            get { return _frameRateSetting; }
        }

        private EncoderMinMaxSetting _intervalSetting = new EncoderMinMaxSetting(qualelia.CaptureCAM.Properties.Resources.OnvifConfiguration_EncoderHelp_Interval);
        public EncoderMinMaxSetting IntervalSetting
        {
            get { return _intervalSetting; }
        }

        private EncoderMinMaxSetting _bitRateSetting = new EncoderMinMaxSetting(qualelia.CaptureCAM.Properties.Resources.OnvifConfiguration_EncoderHelp_Bitrate);
        public EncoderMinMaxSetting BitRateSetting
        {
            get { return _bitRateSetting; }
        }

        private EncoderChoiceSetting<VideoResolution> _resolutionSetting = new EncoderChoiceSetting<VideoResolution>();
        public EncoderChoiceSetting<VideoResolution> ResolutionSetting
        {
            get { return _resolutionSetting; }
        }

        private EncoderChoiceSetting<string> _profilesSetting = new EncoderChoiceSetting<string>(qualelia.CaptureCAM.Properties.Resources.OnvifConfiguration_EncoderHelp_Profile);
        public EncoderChoiceSetting<string> ProfilesSetting
        {
            get { return _profilesSetting; }
        }

        /// <summary>
        /// Loads the encoders from the device on each call.
        /// </summary>
        public void ShowEncoderManagement()
        {
            configType = ConfigType.EncoderManagement;

            // init with all available encoders
            LoadAllEncoders(null);

            if (view != null)
                view.InitEncoderManagement();
        }
        #endregion

        #region EncoderManagement private help-methods
        /// <summary>
        /// A list passed in, as LoadSettingsNewProfile does, is used as it is; null means fetch
        /// from the device. Encodings is then refreshed from configSource.AllowedEncodings. A
        /// failed fetch sets ErrorMessage and leaves the old lists.
        /// </summary>
        private void LoadAllEncoders(List<VideoEncoderConfiguration> encoders = null)
        {
            string error = string.Empty;
            try
            {
                if (encoders == null && !configSource.GetEncoders(out encoders, out error))
                {
                    ErrorMessage = error;
                    return;
                }

                List<OnvifEncoderWrapper> encoderWrappers = new List<OnvifEncoderWrapper>();
                foreach (VideoEncoderConfiguration encoder in encoders)
                {
                    OnvifEncoderWrapper wrapper = new OnvifEncoderWrapper(encoder);
                    encoderWrappers.Add(wrapper);
                }

                Encoders = encoderWrappers;
                Encodings = configSource.AllowedEncodings;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "OnvifConfigViewModel LoadAllEncoders");
                ErrorMessage = Resources.OnvifConfiguration_LoadingEncodersFailed;
            }
        }
        #endregion

        #region EncoderManagement public help-methods for form callback
        /// <summary>
        /// Without a selection it only raises EncoderIsSelected. With a selection it parses the
        /// encoder's encoding text into VideoEncoding. A value that does not parse keeps the
        /// current SelectedEncoding and its settings.
        /// </summary>
        public void ModifyEncoder()
        {
            if (_selectedEncoder == null)
                RaisePropertyChanged(EncoderIsSelectedPropName);
            else
            {
                VideoEncoding encoding;
                if (Enum.TryParse<VideoEncoding>(_selectedEncoder.Encoding, out encoding))
                {
                    // The setter returns early on an equal value, so here the settings are
                    // refreshed directly. Otherwise assigning runs UpdateSelectedEncoding through
                    // the setter. Example: editing two H264 encoders in a row takes this branch
                    // the second time.
                    if (SelectedEncoding == encoding)
                    {
                        UpdateSelectedEncoding();
                    }
                    else
                    {
                        SelectedEncoding = encoding;
                    }
                }

                if (view != null)
                {
                    configType = ConfigType.EditEncoder;
                    view.InitEditEncoder();
                }
            }
        }

        /// <summary>
        /// Loads the device's allowed ranges and choices for the current encoding. It then gives
        /// each setting the selected encoder's value, or 0, an empty profile and a null resolution
        /// when no encoder is selected.
        /// </summary>
        private void UpdateSelectedEncoding()
        {
            List<string> profiles = null;
            IntRange encoderIntervalRange = null, frameRateRange, intervalRange, birateRange;
            List<VideoResolution> resolutions;

            configSource.GetEncodingData(_selectedEncoding, out profiles, out encoderIntervalRange, out frameRateRange, 
                out intervalRange, out birateRange, out resolutions);

            GOPSetting.InitSettings(encoderIntervalRange, _selectedEncoder != null ? _selectedEncoder.GOP : 0);
            FrameRateSetting.InitSettings(frameRateRange, _selectedEncoder != null ? _selectedEncoder.FrameRate : 0);
            IntervalSetting.InitSettings(intervalRange, _selectedEncoder != null ? _selectedEncoder.Interval : 0);
            // A device that reports no bitrate range falls back to
            // OnvifSource.UnlimitedBitrateRange.
            BitRateSetting.InitSettings(birateRange != null ? birateRange : OnvifSource.UnlimitedBitrateRange, _selectedEncoder != null ? _selectedEncoder.BitRate : 0);
            ProfilesSetting.InitSettings(profiles, _selectedEncoder != null ? _selectedEncoder.Profile : String.Empty);
            VideoResolution encoderResolution = _selectedEncoder != null ? _selectedEncoder.Resolution : null;
            // Matching uses CompareTo, so the selected item is the instance from the device list
            // and not the encoder's own object. Without a match, null is passed as the selection.
            VideoResolution resolution = encoderResolution != null && resolutions != null ? resolutions.FirstOrDefault(res => res.CompareTo(encoderResolution) == 0) : null;
            ResolutionSetting.InitSettings(resolutions, resolution);
        }

        /// <summary>
        /// Writes the form's values into the selected encoder's configuration object. It then sends
        /// that object on a background task with IsUpdatingEncoders set, which turns
        /// CanUpdateEncoding off until the result comes back.
        /// </summary>
        public void ApplyEncoderConfiguration()
        {
            VideoEncoderConfiguration config;

            // get wrapped config
            if (_selectedEncoder == null || (config = _selectedEncoder.EncoderConfig) == null)
                return;

            // set new values
            config.Name = SelectedName;
            switch (SelectedEncoding)
            {
                // Each codec branch clears the other codec's sub-configuration and creates its own
                // if it is missing. A profile text that does not parse as the codec's profile enum
                // leaves the previous profile in place.
                case VideoEncoding.H264:
                    config.Encoding = VideoEncoding.H264;
                    config.MPEG4 = null;

                    if (config.H264 == null) config.H264 = new H264Configuration();
                    config.H264.GovLength = GOPSetting.CurrValue;
                    H264Profile h264;
                    if (Enum.TryParse<H264Profile>(ProfilesSetting.CurrValue, out h264))
                        config.H264.H264Profile = h264;
                    break;
                case VideoEncoding.MPEG4:
                    config.Encoding = VideoEncoding.MPEG4;
                    config.H264 = null;

                    if (config.MPEG4 == null) config.MPEG4 = new Mpeg4Configuration();
                    config.MPEG4.GovLength = GOPSetting.CurrValue;
                    Mpeg4Profile mpeg4;
                    if (Enum.TryParse<Mpeg4Profile>(ProfilesSetting.CurrValue, out mpeg4))
                        config.MPEG4.Mpeg4Profile = mpeg4;
                    break;
                // Any other selected encoding is written as JPEG, which has no sub-configuration.
                default:
                    config.H264 = null;
                    config.MPEG4 = null;
                    config.Encoding = VideoEncoding.JPEG;
                    break;
            }

            config.Quality = QualitySetting.CurrValue;
            // The configuration may have no RateControl, so one is created before the limits are
            // written.
            if (config.RateControl == null)
                config.RateControl = new VideoRateControl();
            config.RateControl.FrameRateLimit = FrameRateSetting.CurrValue;
            config.RateControl.EncodingInterval = IntervalSetting.CurrValue;
            config.RateControl.BitrateLimit = BitRateSetting.CurrValue;
            config.Resolution = ResolutionSetting.CurrValue;

            // The request carries the same configuration object that was just edited.
            OnvifRequest request = new OnvifRequest(configSource, config);
            IsUpdatingEncoders = true;
            Task.Factory
                .StartNew(DoApplyEncoderConfig, request)
                .ContinueWith(ApplyEncoderConfigFinished);
        }

        /// <summary>
        /// Worker-thread body. It checks that the request was built with the encoder constructor,
        /// sends it with UpdateEncodingConfiguration, and returns the result and error text.
        /// </summary>
        OnvifResponseFeedback DoApplyEncoderConfig(object data)
        {
            OnvifRequest request = data as OnvifRequest;
            if (request == null)
                throw new Exception("DeleteProfileRequest not passed");

            if (request.Source == null)
                throw new Exception("Source not set in request");

            if (request.EncoderConfig == null)
                throw new Exception("EncoderConfig not set in request, request probable made for profile management");

            string error = String.Empty;
            bool bSuccess = request.Source.UpdateEncodingConfiguration(request.EncoderConfig, out error);

            return new OnvifResponseFeedback(bSuccess, error);
        }

        /// <summary>
        /// Handles the result the same way as DeleteProfilesFinished, routed to
        /// SetEncoderConfigFeedback.
        /// </summary>
        void ApplyEncoderConfigFinished(Task<OnvifResponseFeedback> applytask)
        {
            if (applytask.IsFaulted)
                SetEncoderConfigFeedback(true, applytask.Exception.InnerExceptions.Aggregate(String.Empty, (acc, str) => acc + str + "\r\n"));
            else
            {
                OnvifResponseFeedback response = applytask.Result;
                SetEncoderConfigFeedback(!response.IsSuccess, response.ErrorMessage);
            }
        }

        /// <summary>
        /// Marshals to the form like the other feedback methods. It clears the busy flag, then
        /// closes the form on success, or on error shows the error dialog and keeps the form open.
        /// </summary>
        void SetEncoderConfigFeedback(bool isError, string error)
        {
            if (view == null)
                return;

            bool bMarshalled;
            view.SafeInvoke((Action<bool, string>)SetEncoderConfigFeedback, out bMarshalled, isError, error);
            if (bMarshalled) return;

            // Cleared before the dialog appears, so the apply action is usable again after an
            // error.
            IsUpdatingEncoders = false;

            if (!isError)
                CloseView();
            else
                DialogForm.ShowException(Program.Base, Resources.OnvifConfiguration_EditEncoderFailed,
                    new Exception(error), string.Empty);
        }
        #endregion

        #region View
        /// <summary>
        /// Screen switches reach the form, and background results are shown, only after this is
        /// called. Every Init and feedback call is skipped while view is null.
        /// </summary>
        public void AttachView(OnvifConfigurationForm form)
        {
            view = form;
        }

        /// <summary>
        /// After detaching, results from pending tasks are dropped by the view == null checks.
        /// </summary>
        public void DetachView()
        {
            view = null;
        }

        public void CloseView()
        {
            if (view != null)
                view.Close();
        }
        #endregion

        #region RequestClass
        /// <summary>
        /// Result handed from a worker task to its continuation.
        /// </summary>
        private class OnvifResponseFeedback
        {
            public bool IsSuccess { get; private set; }
            public string ErrorMessage { get; private set; }

            public OnvifResponseFeedback(bool success, string msg)
            {
                IsSuccess = success;
                ErrorMessage = msg;
            }
        }

        /// <summary>
        /// Carries the source plus either the profiles to delete or one encoder configuration to a
        /// worker task. Which constructor was used decides which properties are set.
        /// </summary>
        private class OnvifRequest
        {
            private List<string> _tokens;

            public OnvifSource Source { get; private set; }
            public List<string> Tokens { get { return _tokens; } }
            public List<OnvifProfileWrapper> Profiles { get; private set; }
            public VideoEncoderConfiguration EncoderConfig { get; private set; }

            public OnvifRequest(OnvifSource source, List<OnvifProfileWrapper> profiles)
            {
                Source = source;
                Profiles = profiles;
                // A null profile list gives null tokens, which ApplyDelete treats as nothing to
                // delete.
                _tokens = Profiles != null ? Profiles.Select(p => p.ProfileToken).ToList() : null;
            }

            public OnvifRequest(OnvifSource source, VideoEncoderConfiguration encoderconfig)
            {
                Source = source;
                EncoderConfig = encoderconfig;
            }
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Drops the view first, so continuations that are still running stop at their view checks.
        /// Then it disposes each settings object.
        /// </summary>
        public void Dispose()
        {
            view = null;
            GOPSetting.Dispose();
            QualitySetting.Dispose();
            FrameRateSetting.Dispose();
            IntervalSetting.Dispose();
            BitRateSetting.Dispose();
            ResolutionSetting.Dispose();
            ProfilesSetting.Dispose();
        }
        #endregion

        #region CreateNewProfileFeedback

        /// <summary>
        /// Result of a profile creation shown by the wizard. IsFinished stays false until
        /// SetFeedback is called and goes back to false on Clear.
        /// </summary>
        public class CreateNewProfileFeedback
        {
            public bool IsError { get; private set; }
            public string Message
            {
                get 
                { 
                    // Picks the failure or success text according to IsError.
                    return IsError ? Resources.OnvifConfiguration_CreateProfileFailed : 
                        Resources.OnvifConfiguration_CreateProfileSuccess; }
            }

            public Color MessageForeground
            {
                get { return IsError ? Color.Red : Color.Black; }
            }

            public string Details { get; private set; }

            public bool IsFinished { get; private set; }

            public CreateNewProfileFeedback()
            {
                IsFinished = false;
            }

            /// <summary>
            /// Marks the creation as finished, keeps the current error flag and empties the
            /// details.
            /// </summary>
            public void SetFeedback()
            {
                SetFeedback(IsError, String.Empty);
            }

            public void SetFeedback(bool isError, string details)
            {
                IsError = isError;
                Details = details;
                IsFinished = true;
            }

            public void Clear()
            {
                IsError = false;
                Details = String.Empty;
                IsFinished = false;
            }
        }
        #endregion
    }

}
