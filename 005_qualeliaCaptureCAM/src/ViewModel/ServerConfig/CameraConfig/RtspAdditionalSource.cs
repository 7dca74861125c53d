/*
 * Holds the view-model state for one additional RTSP stream and fills it in one of two ways,
 * chosen by the server type from the mask. For RtspServers.Axis, the constructor starts a
 * background load of stream profiles through VapixClient, hands them to an attached
 * AdditionalAxisRtspStreamControl, and SelectProfile picks one by its stored name. For other
 * sources, ValidateUriAsync probes the entered URI on a worker thread with RTSPDevice and marshals
 * the result through the attached AdditionalDefaultRtspStreamControl into DefaultStream, Feedback
 * and ValidationSuccess. Interlocked state flags let only one job of each kind run at a time, and
 * separate locks guard the attached controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Utility;
using qualelia.OnvifLib.Rtsp;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    public class RtspAdditionalSource : AdditionalSource
    {
        /// <summary>
        /// Host, optionally followed by ":port". It is used both for the profile query and as the
        /// device address when probing, and the constructor sets it before any background work
        /// starts.
        /// </summary>
        private string address;
        private string user;
        private string pwd;
        private RtspServers serverType;
        /// <summary>
        /// Probe state: 0 while idle, 1 while a URI probe runs. ValidateUriAsync moves it from 0 to
        /// 1 atomically and ValidateUriFinished resets it to 0, so a second request made during a
        /// probe is ignored.
        /// </summary>
        private int iValidationState;

        #region axis implementation

        public const String SelectedStreamPropName = "SelectedStream";
        private StreamProfile _selectedStream;
        [TypeConverter(typeof(Controls.Converters.SelectedStreamConverter))]
        public StreamProfile SelectedStream
        {
            get { return _selectedStream; }
            set
            {
                if (_selectedStream != value)
                {
                    _selectedStream = value;
                    RaisePropertyChanged(SelectedStreamPropName);
                }
            }
        }

        public const String DefaultStreamPropName = "DefaultStream";
        private DefaultStreamProfile _defaultStream;
        public DefaultStreamProfile DefaultStream
        {
            get { return _defaultStream; }
            set
            {
                if (_defaultStream != value)
                {
                    _defaultStream = value;
                    RaisePropertyChanged(DefaultStreamPropName);
                }
            }
        }

        /// <summary>
        /// Profile-load state: 0 means not loaded or failed, 1 means loading, 2 means loaded. Only
        /// state 2 means streamProfiles holds a usable list, and a failed load returns to 0 so a
        /// later call may retry.
        /// </summary>
        private int iAxisStreamProfileState = 0;
        private AdditionalAxisRtspStreamControl axisAdditionStreamControl = null;
        private object axisAdditionStreamControlLock = new object();
        private List<StreamProfile> streamProfiles;
        /// <summary>
        /// Profile name restored from the config by InitConfig. SelectProfile matches it against
        /// the loaded list by exact name.
        /// </summary>
        private String currProfileName;

        /// <summary>
        /// Registers the UI control that shows the profile list. If the load has already finished,
        /// the profiles are pushed at once; otherwise LoadAxisStreamProfilesFinished pushes them
        /// later, so either order of attach and load ends with the control filled. When the lock
        /// cannot be taken, the control is not attached.
        /// </summary>
        public void AttachAxisAdditionalStreamControl(AdditionalAxisRtspStreamControl ctrl)
        {
            using (var locker = Locker.AcquireLock(this.axisAdditionStreamControlLock))
            {
                if (!locker.LockAcquired) { return; }

                axisAdditionStreamControl = ctrl;
                if (iAxisStreamProfileState == 2)
                    axisAdditionStreamControl.SetProfiles(this.streamProfiles);
            }
        }

        public void DetachAxisAdditionalStreamControl()
        {
            using (var locker = Locker.AcquireLock(this.axisAdditionStreamControlLock))
            {
                axisAdditionStreamControl = null;
            }
        }

        /// <summary>
        /// Starts the load only when the state is 0, moving it to 1 in the same atomic step, so
        /// concurrent calls launch at most one task. The continuation runs after the load whatever
        /// its outcome.
        /// </summary>
        private void LoadAxisStreamProfilesAsync()
        {
            if (Interlocked.CompareExchange(ref iAxisStreamProfileState, 1, 0) == 0)
            {
                Task<List<StreamProfile>>.Factory.StartNew(() => LoadAxisStreamProfiles()).ContinueWith((t) => LoadAxisStreamProfilesFinished(t));
            }
        }

        /// <summary>
        /// Runs on a worker thread. Every failure, whether GetStreamProfiles returns false or
        /// throws, comes back as null, so t.Result in the continuation does not throw because of
        /// it.
        /// </summary>
        private List<StreamProfile> LoadAxisStreamProfiles()
        {
            try
            {
                var client = new VapixClient();
                List<StreamProfile> profiles = null;
                if (client.GetStreamProfiles(address, user, pwd, out profiles))
                {
                    return profiles;
                }
                return null;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "RtspSource LoadAxisStreamProfiles");
                return null;
            }
        }

        /// <summary>
        /// streamProfiles is assigned before the state becomes 2, so a reader that sees state 2
        /// finds the list set. On null, the state returns to 0 and an attached control receives
        /// nothing.
        /// </summary>
        private void LoadAxisStreamProfilesFinished(Task<List<StreamProfile>> t)
        {
            streamProfiles = t.Result;
            bool success = (streamProfiles != null);
            if (success)
            {
                using (var locker = Locker.AcquireLock(this.axisAdditionStreamControlLock))
                {
                    if (locker.LockAcquired)
                    {
                        if (axisAdditionStreamControl != null)
                        {
                            axisAdditionStreamControl.SetProfiles(this.streamProfiles);
                        }
                    }
                }
            }
            Interlocked.Exchange(ref iAxisStreamProfileState, success ? 2 : 0);
        }

        /// <summary>
        /// Sets SelectedStream from the loaded list and returns its index. With profiles A, B, C
        /// and currProfileName "B", it selects B and returns 1. With a name not in the list,
        /// nothing is selected and it returns 0. With no name, it selects A and returns 0. Before
        /// the state reaches 2 it does nothing and returns 0.
        /// </summary>
        public int SelectProfile()
        {
            if (iAxisStreamProfileState == 2)
            {
                var profiles = streamProfiles;
                if (profiles != null)
                {
                    if (!string.IsNullOrEmpty(currProfileName))
                    {
                        int idx = profiles.FindIndex((p) => p.Name == currProfileName);
                        if (idx >= 0)
                        {
                            SelectedStream = profiles[idx];
                            return idx;
                        }
                    }
                    else if (profiles.Count > 0)
                    {
                        SelectedStream = profiles[0];
                    }
                }
            }
            return 0;
        }

        #endregion

        #region OtherRtsp implementation

        public const String AdditionalUriPropName = "AdditionalUri";
        private String _additionalUri;
        public String AdditionalUri
        {
            get
            {
                return _additionalUri;
            }
            set
            {
                if (_additionalUri != value)
                {
                    _additionalUri = value;
                    RaisePropertyChanged(AdditionalUriPropName);
                }
            }
        }

        public const String IsValidatingPropName = "IsValidating";
        private Boolean _isValidating;
        public Boolean IsValidating
        {
            get { return _isValidating; }
            set
            {
                if (_isValidating != value)
                {
                    _isValidating = value;
                    RaisePropertyChanged(IsValidatingPropName);
                }
            }
        }

        public const String FeedbackPropName = "Feedback";
        private String _feedback;
        public String Feedback
        {
            get { return _feedback; }
            set
            {
                if (_feedback != value)
                {
                    _feedback = value;
                    RaisePropertyChanged(FeedbackPropName);
                }
            }
        }

        public const String ValidationSuccessPropName = "ValidationSuccess";
        private Boolean _validationSuccess;
        public Boolean ValidationSuccess
        {
            get { return _validationSuccess; }
            set
            {
                if (_validationSuccess != value)
                {
                    _validationSuccess = value;
                    RaisePropertyChanged(ValidationSuccessPropName);
                    RaisePropertyChanged(ValidationErrorImageIndexPropName);
                }
            }
        }

        public const String ValidationErrorImageIndexPropName = "ValidationErrorImageIndex";
        /// <summary>
        /// Derived from ValidationSuccess (1 when valid, 0 otherwise), which is why the
        /// ValidationSuccess setter also raises this name.
        /// </summary>
        public int ValidationErrorImageIndex 
        { 
            get
            {
                return ValidationSuccess ? 1 : 0;
            }
        }

        private AdditionalDefaultRtspStreamControl additionalStreamControl = null;
        private object defaultAdditionStreamControlLock = new object();

        /// <summary>
        /// Registers the control whose UI thread receives validation results. Without one attached,
        /// ValidateUriFinished has nowhere to post the result. When the lock is not taken, the
        /// control is not stored.
        /// </summary>
        public void AttachAdditionalDefaultStreamControl(AdditionalDefaultRtspStreamControl ctrl)
        {
            using (var locker = Locker.AcquireLock(this.defaultAdditionStreamControlLock))
            {
                if (!locker.LockAcquired) { return; }
                additionalStreamControl = ctrl;
            }
        }

        public void DetachAdditionalDefaultStreamControl()
        {
            using (var locker = Locker.AcquireLock(this.defaultAdditionStreamControlLock))
            {
                additionalStreamControl = null;
            }
        }

        /// <summary>
        /// The 0-to-1 exchange fails while a probe is active, so that call is ignored. IsValidating
        /// is set on the calling thread before the task starts.
        /// </summary>
        public void ValidateUriAsync()
        {
            if (Interlocked.CompareExchange(ref iValidationState, 1, 0) == 0)
            {
                IsValidating = true;
                Task<DefaultStreamProfile>.Factory.StartNew(() => ValidateUri()).ContinueWith((t) => ValidateUriFinished(t));
            }
        }

        /// <summary>
        /// Opens the stream named by AdditionalUri with the source's credentials and host. When
        /// connected, it copies width, height, encoding, frame rate (truncated to int) and GOP into
        /// a new profile, then closes the device. A failed connection or any exception yields null,
        /// which SetValidationFeedback treats as an invalid URI.
        /// </summary>
        private DefaultStreamProfile ValidateUri()
        {
            try
            {
                var device = new RTSPDevice(AdditionalUri, user, pwd, address, true, false);
                DefaultStreamProfile profile = null;
                if(device.Connected)
                {
                    profile = new DefaultStreamProfile();
                    profile.Width = device.Width;
                    profile.Height = device.Height;
                    profile.Encoder = device.Encoding;
                    profile.Framerate = (int)device.FrameRate;
                    profile.GOP = device.GOPSize;
                }
                device.Close();
                return profile;
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "RtspAdditionalSource ValidateUri");
                return null;
            }
        }

        /// <summary>
        /// Clears the state flag first, so a new probe can start even when nothing receives this
        /// result. BeginInvoke posts the feedback so the bound properties change on the control's
        /// UI thread. When no control is attached or the lock is not taken, the result is dropped
        /// and IsValidating stays true.
        /// </summary>
        private void ValidateUriFinished(Task<DefaultStreamProfile> t)
        {
            Interlocked.Exchange(ref iValidationState, 0);

            using (var locker = Locker.AcquireLock(this.defaultAdditionStreamControlLock))
            {
                if (!locker.LockAcquired) { return; }
                if (additionalStreamControl != null)
                {
                    additionalStreamControl.BeginInvoke(new Action<DefaultStreamProfile>((profile) => SetValidationFeedback(profile)), t.Result);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. DefaultStream is updated in place rather than replaced, so
        /// bindings to its properties keep working; a null profile clears it and marks the URI
        /// invalid.
        /// </summary>
        private void SetValidationFeedback(DefaultStreamProfile profile)
        {
            IsValidating = false;
            if (profile == null)
            {
                ValidationSuccess = false;
                Feedback = Properties.Resources.CameraConfiguration_Rtsp_UriNotValid;
                DefaultStream.Clear();
                return;
            }

            ValidationSuccess = true;
            Feedback = Properties.Resources.CameraConfiguration_Rtsp_UriValid;
            DefaultStream.Copy(profile);
        }

        #endregion

        /// <summary>
        /// The address and credentials are stored before the profile load starts because the worker
        /// reads them. A null mask counts as RtspServers.None and starts no load. Validation begins
        /// in the not-validated state.
        /// </summary>
        public RtspAdditionalSource(CameraConfigViewModel camVm, int serialNr, AlternativeLiveSourceConfig config, RtspServerMask mask, String ip, String username, String password)
            :base(camVm, serialNr, config)
        {
            this.address = ip;
            this.user = username;
            this.pwd = password;

            if(mask != null && mask.RtspServer == RtspServers.Axis)
            {
                LoadAxisStreamProfilesAsync();
            }

            serverType = mask != null ? mask.RtspServer : RtspServers.None;
            DefaultStream = new DefaultStreamProfile();

            IsValidating = false;
            Feedback = Properties.Resources.CameraConfiguration_Rtsp_UriNotValidated;
            ValidationSuccess = false;
        }

        /// <summary>
        /// Restores the state from the stored config when it is an OnvifSourceConfig. For Axis, the
        /// stored profile name is selected only if the profiles are already loaded. For None, a
        /// non-empty stored URI is shown with its stored stream values and counted as valid without
        /// a probe; otherwise the not-validated state is set and DefaultStream is cleared. Other
        /// server types are left unchanged.
        /// </summary>
        public void InitConfig()
        {
            if (this.CamSourceConfig is OnvifSourceConfig onvifConfig)
            {

                if (serverType == RtspServers.Axis)
                {
                    currProfileName = onvifConfig.ProfileName;
                    SelectProfile();
                }
                else if (serverType == RtspServers.None)
                {
                    String uriString = null;
                    if(onvifConfig.URI != null)
                    {
                        uriString = onvifConfig.URI.AbsoluteUri;
                        if (!String.IsNullOrEmpty(uriString))
                        {
                            this.AdditionalUri = uriString;
                            DefaultStream.Width = onvifConfig.Width;
                            DefaultStream.Height = onvifConfig.Height;
                            DefaultStream.Encoder = onvifConfig.Encoding;
                            DefaultStream.Framerate = (int)onvifConfig.Framerate;
                            DefaultStream.GOP = onvifConfig.GopSize;

                            ValidationSuccess = true;
                            Feedback = Properties.Resources.CameraConfiguration_Rtsp_UriValid;
                            return;
                        }
                    }
                    // else
                    Feedback = Properties.Resources.CameraConfiguration_Rtsp_UriNotValidated;
                    ValidationSuccess = false;
                    DefaultStream.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Bindable stream description. Width and Height both raise the single Resolution notification
    /// because Resolution is formatted from them; for example, 1920 and 1080 give "1920x1080".
    /// </summary>
    public class DefaultStreamProfile : BaseBindingObject
    {
        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                if(_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(ResolutionPropName);
                }
            }
        }

        private int _height;
        public int Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged(ResolutionPropName);
                }
            }
        }

        public const string ResolutionPropName = "Resolution";
        public string Resolution
        {
            get
            {
                return string.Format("{0}x{1}", Width, Height);
            }
        }

        public const string EncoderPropName = "Encoder";
        private string _encoder;
        public string Encoder
        {
            get { return _encoder; }
            set
            {
                if(_encoder != value)
                {
                    _encoder = value;
                    RaisePropertyChanged(EncoderPropName);
                }
            }
        }

        public const string FrameratePropName = "Framerate";
        private int _framerate;
        public int Framerate
        {
            get { return _framerate; }
            set
            {
                if (_framerate != value)
                {
                    _framerate = value;
                    RaisePropertyChanged(FrameratePropName);
                }
            }
        }

        public const string GOPPropName = "GOP";
        private int _gop;
        public int GOP
        {
            get { return _gop; }
            set
            {
                if (_gop != value)
                {
                    _gop = value;
                    RaisePropertyChanged(GOPPropName);
                }
            }
        }

        /// <summary>
        /// Writes the width and height backing fields directly so Resolution is raised once rather
        /// than twice. The other setters raise only when the value changes. After Clear, Resolution
        /// reads "0x0".
        /// </summary>
        public void Clear()
        {
            _width = 0;
            _height = 0;
            RaisePropertyChanged(ResolutionPropName);
            Encoder = string.Empty;
            Framerate = 0;
            GOP = 0;
        }

        /// <summary>
        /// Copies the values of source into this instance, keeping the instance and its bindings. A
        /// null source behaves like Clear.
        /// </summary>
        public void Copy(DefaultStreamProfile source)
        {
            if(source == null)
            {
                Clear();
                return;
            }

            _width = source.Width;
            _height = source.Height;
            RaisePropertyChanged(ResolutionPropName);
            Encoder = source.Encoder;
            Framerate = source.Framerate;
            GOP = source.GOP;
        }
    }
}
