/*
 * Presents the ONVIF media profile picked for an additional live source as display strings for
 * binding. InitConfig or SetProfile stores a profile token and looks it up in ProfileList. When a
 * match is found, DeviceProfile is set, which recomputes the cached GOP size and raises change
 * notifications for every derived display property. Each display property returns an empty string
 * while the source is inactive or its data is missing. IsActiveChanged raises the same
 * notifications so bindings refresh whenever activation flips.
 */
using qualelia.CaptureCAM.Properties;
using qualelia.OnvifLib;
using qualelia.OnvifLib.OnvifWSDL.Media;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    /// <summary>
    /// Viewmodel extension for an additional live source.
    /// </summary>
    public class OnvifAdditionalSource : AdditionalSource
    {

        #region constructor

        public OnvifAdditionalSource(CameraConfigViewModel camVm, int serialNr, AlternativeLiveSourceConfig config)
            : base(camVm, serialNr, config)
        {
        }

        /// <summary>
        /// Acts only when the base's CamSourceConfig is an OnvifSourceConfig; for any other config
        /// type nothing is changed.
        /// </summary>
        public void InitConfig()
        {
            var config = CamSourceConfig as OnvifSourceConfig;
            if (config != null)
            {
                SetProfile(config.ProfileToken);
            }
        }

        /// <summary>
        /// The token is always stored. DeviceProfile changes only when ProfileList is non-null and
        /// contains a profile with that exact token, taking the first match. A null list or an
        /// unknown token leaves the current DeviceProfile in place rather than clearing it.
        /// </summary>
        public void SetProfile(string token)
        {
            _profiletoken = token;
            if (ProfileList != null)
            {
                var profile = ProfileList.FirstOrDefault(p => p.token == _profiletoken);

                if (profile != null)
                {
                    DeviceProfile = profile;
                }
            }
        }
        #endregion constructor

       
        public List<Profile> ProfileList
        {
            get { return _profileList; }
            set
            {
                // Comparison is by reference, so adding to or removing from the same list instance
                // raises no notification.
                if (_profileList != value)
                {
                    _profileList = value;
                    RaisePropertyChanged(ProfileListPropName);
                }
            }
        }
        public const string ProfileListPropName = "ProfileList";
        private List<Profile> _profileList;

        public const string DeviceProfilePropName = "DeviceProfile";
        public Profile DeviceProfile
        {
            get { return _deviceProfile; }
            set
            {
                if(_deviceProfile != value)
                {
                    _deviceProfile = value;
                    // GOP is cached here because GopString reads only _gop. A null profile gives
                    // 0, which GopString shows as an empty string.
                    _gop = _deviceProfile != null ? OnvifSource.GetGopSize(_deviceProfile.VideoEncoderConfiguration) : 0;
                    RaisePropertyChanged(DeviceProfilePropName);

                    // All of the following display properties are read from the selected profile,
                    // so each must be re-raised whenever the profile changes.
                    RaisePropertyChanged(SourcePropName);
                    RaisePropertyChanged(EncodingPropName);
                    RaisePropertyChanged(ResolutionPropName);
                    RaisePropertyChanged(QualityPropName);
                    RaisePropertyChanged(FrameRateLimitPropName);
                    RaisePropertyChanged(BitRateLimitPropName);
                    RaisePropertyChanged(GopStringPropName);
                }
            }
        }
        private Profile _deviceProfile;
        
        public const string SourcePropName = "Source";
        public string Source
        {
            get
            {
                // Source also checks VideoSourceConfiguration, because a profile can exist without
                // one; in that case the string is empty.
                if(!IsActive || _deviceProfile == null || _deviceProfile.VideoSourceConfiguration == null)
                    return string.Empty;
                return _deviceProfile.VideoSourceConfiguration.Name;
            }
        }
        public const string EncodingPropName = "Encoding";
        public string Encoding
        {
            get
            {
                if (!IsActive || _deviceProfile == null)
                    return string.Empty;
                return _deviceProfile.VideoEncoderConfiguration.Encoding.ToString();
            }
        }
        public const string ResolutionPropName = "Resolution";
        public string Resolution
        {
            get
            {
                // An absent resolution yields an empty string instead of a "null" text.
                if (!IsActive || _deviceProfile == null || _deviceProfile.VideoEncoderConfiguration.Resolution == null)
                    return string.Empty;
                return _deviceProfile.VideoEncoderConfiguration.Resolution.ToString();
            }
        }

        public const string QualityPropName = "Quality";
        public string Quality
        {
            get
            {
                if (!IsActive || _deviceProfile == null)
                    return string.Empty;
                return _deviceProfile.VideoEncoderConfiguration.Quality.ToString();
            }
        }
        public const string FrameRateLimitPropName = "FrameRateLimit";
        public string FrameRateLimit
        {
            get
            {
                if (!IsActive || _deviceProfile == null || _deviceProfile.VideoEncoderConfiguration.RateControl == null)
                    return string.Empty;
                // Example: a FrameRateLimit of 25 yields "25" followed by a space and the
                // localized frames-per-second abbreviation.
                return string.Format("{0} {1}",_deviceProfile.VideoEncoderConfiguration.RateControl.FrameRateLimit, Resources.CameraStatus_FPSAbbreviation);
            }
        }
        public const string BitRateLimitPropName = "BitRateLimit";
        public string BitRateLimit
        {
            get
            {
                if (!IsActive || _deviceProfile == null || _deviceProfile.VideoEncoderConfiguration.RateControl == null)
                    return string.Empty;
                // The bitrate limit is formatted the same way, using the localized kilobit
                // abbreviation as the unit suffix.
                return string.Format("{0} {1}",_deviceProfile.VideoEncoderConfiguration.RateControl.BitrateLimit, Resources.CameraStatus_KBitrateAbbreviation);
            }
        }
        public const string GopStringPropName = "GopString";
        public string GopString
        {
            get
            {
                // A GOP of zero or less, including the 0 set when no profile is selected, is shown
                // as empty.
                if(!IsActive || _gop <= 0)
                    return string.Empty;
                return _gop.ToString();
            }
        }

        protected override void IsActiveChanged()
        {
            base.IsActiveChanged();
            // Recomputed on every activation change so the cache matches the current profile
            // before the notifications below are raised.
            _gop = _deviceProfile != null ? OnvifSource.GetGopSize(_deviceProfile.VideoEncoderConfiguration) : 0;

            RaisePropertyChanged(SourcePropName);
            RaisePropertyChanged(EncodingPropName);
            RaisePropertyChanged(ResolutionPropName);
            RaisePropertyChanged(QualityPropName);
            RaisePropertyChanged(FrameRateLimitPropName);
            RaisePropertyChanged(BitRateLimitPropName);
            RaisePropertyChanged(GopStringPropName);
        }

        private string _profiletoken;
        private int _gop;

        public override List<string> PropertyNamesToDiscard
        {
            get
            {
                // The base may return null, in which case a new list is created before the
                // ProfileList name is appended. The name is added on every read of this property.
                var result = base.PropertyNamesToDiscard;
                if (result == null)
                    result = new List<string>();

                result.Add(ProfileListPropName);

                return result;
            }
        }
    }
}
