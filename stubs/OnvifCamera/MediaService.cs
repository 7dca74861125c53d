// Stands in for an ONVIF camera: the media service (video source, source and encoder configurations, their
// options, profiles, stream URI), state in memory.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using qualelia.OnvifLib.OnvifWSDL.Media;

namespace OnvifCamera
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MediaService : Media
    {
        private readonly OnvifCamera camera;
        private readonly VideoSource videoSource;
        private readonly VideoSourceConfiguration sourceConfiguration;
        private readonly List<VideoEncoderConfiguration> encoders = new List<VideoEncoderConfiguration>();
        private readonly List<Profile> profiles = new List<Profile>();
        private readonly VideoEncoderConfigurationOptions options;

        public MediaService(OnvifCamera camera)
        {
            this.camera = camera;
            // The source, configurations and profiles live only in memory and start over with each
            // MediaService, which Start creates, where a device keeps its own configuration.
            videoSource = new VideoSource { token = "VideoSource_1", Framerate = 25, Resolution = new VideoResolution { Width = 1920, Height = 1080 } };
            sourceConfiguration = new VideoSourceConfiguration
            {
                token = "VideoSourceConfig_1", Name = "VideoSourceConfig_1", UseCount = 2, SourceToken = videoSource.token,
                Bounds = new IntRectangle { x = 0, y = 0, width = 1920, height = 1080 }
            };
            encoders.Add(Encoder("VideoEncoder_1", 1920, 1080, 25, 4096));
            encoders.Add(Encoder("VideoEncoder_2", 640, 360, 15, 1024));
            profiles.Add(new Profile { token = "Profile_1", Name = "mainStream", @fixed = true, fixedSpecified = true, VideoSourceConfiguration = sourceConfiguration, VideoEncoderConfiguration = encoders[0] });
            profiles.Add(new Profile { token = "Profile_2", Name = "subStream", @fixed = true, fixedSpecified = true, VideoSourceConfiguration = sourceConfiguration, VideoEncoderConfiguration = encoders[1] });
            options = new VideoEncoderConfigurationOptions
            {
                QualityRange = new IntRange { Min = 1, Max = 10 },
                H264 = new H264Options
                {
                    ResolutionsAvailable = new[]
                    {
                        new VideoResolution { Width = 1920, Height = 1080 },
                        new VideoResolution { Width = 1280, Height = 720 },
                        new VideoResolution { Width = 640, Height = 360 }
                    },
                    GovLengthRange = new IntRange { Min = 1, Max = 250 },
                    FrameRateRange = new IntRange { Min = 1, Max = 30 },
                    EncodingIntervalRange = new IntRange { Min = 1, Max = 1 },
                    H264ProfilesSupported = new[] { H264Profile.Baseline, H264Profile.Main, H264Profile.High }
                },
                Extension = new VideoEncoderOptionsExtension { H264 = new H264Options2 { BitrateRange = new IntRange { Min = 64, Max = 16384 } } }
            };
        }

        private static VideoEncoderConfiguration Encoder(string token, int width, int height, int frameRate, int bitrate)
        {
            return new VideoEncoderConfiguration
            {
                token = token, Name = token, UseCount = 1, Encoding = VideoEncoding.H264,
                Resolution = new VideoResolution { Width = width, Height = height }, Quality = 5,
                RateControl = new VideoRateControl { FrameRateLimit = frameRate, EncodingInterval = 1, BitrateLimit = bitrate },
                H264 = new H264Configuration { GovLength = 50, H264Profile = H264Profile.Main },
                Multicast = new MulticastConfiguration { Address = new IPAddress { Type = IPType.IPv4, IPv4Address = "0.0.0.0" }, Port = 0, TTL = 1, AutoStart = false },
                SessionTimeout = "PT60S"
            };
        }

        /// <summary>The video source token of a profile (null when the profile does not exist).</summary>
        internal string VideoSourceOf(string profileToken)
        {
            lock (camera.StateLock)
            {
                Profile profile = profiles.FirstOrDefault(p => p.token == profileToken);
                return profile != null && profile.VideoSourceConfiguration != null ? profile.VideoSourceConfiguration.SourceToken : null;
            }
        }

        internal bool HasProfile(string profileToken)
        {
            lock (camera.StateLock)
                return profiles.Any(p => p.token == profileToken);
        }

        private Profile FindProfile(string profileToken)
        {
            Profile profile = profiles.FirstOrDefault(p => p.token == profileToken);
            if (profile == null)
                throw camera.SenderFault("NoProfile", "The requested profile token ProfileToken does not exist.");
            return profile;
        }

        private VideoEncoderConfiguration FindEncoder(string token)
        {
            VideoEncoderConfiguration encoder = encoders.FirstOrDefault(e => e.token == token);
            if (encoder == null)
                throw camera.SenderFault("NoConfig", "The requested configuration indicated with ConfigurationToken does not exist.");
            return encoder;
        }

        public GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request)
        {
            camera.Authorize();
            return new GetVideoSourcesResponse { VideoSources = new[] { videoSource } };
        }

        public GetProfilesResponse GetProfiles(GetProfilesRequest request)
        {
            camera.Authorize();
            lock (camera.StateLock)
                return new GetProfilesResponse { Profiles = profiles.ToArray() };
        }

        public Profile CreateProfile(string Name, string Token)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                if (string.IsNullOrEmpty(Token))
                    Token = "Profile_" + (profiles.Count + 1);
                if (profiles.Any(p => p.token == Token))
                    throw camera.SenderFault("ProfileExists", "A profile with the token ProfileToken already exists.");
                Profile profile = new Profile { token = Token, Name = Name, @fixed = false, fixedSpecified = true };
                profiles.Add(profile);
                return profile;
            }
        }

        public void AddVideoEncoderConfiguration(string ProfileToken, string ConfigurationToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                Profile profile = FindProfile(ProfileToken);
                profile.VideoEncoderConfiguration = FindEncoder(ConfigurationToken);
            }
        }

        public void AddVideoSourceConfiguration(string ProfileToken, string ConfigurationToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                Profile profile = FindProfile(ProfileToken);
                if (ConfigurationToken != sourceConfiguration.token)
                    throw camera.SenderFault("NoConfig", "The requested configuration indicated with ConfigurationToken does not exist.");
                profile.VideoSourceConfiguration = sourceConfiguration;
            }
        }

        public void RemoveVideoEncoderConfiguration(string ProfileToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
                FindProfile(ProfileToken).VideoEncoderConfiguration = null;
        }

        public void DeleteProfile(string ProfileToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                Profile profile = FindProfile(ProfileToken);
                if (profile.@fixed)
                    throw camera.SenderFault("DeletionOfFixedProfile", "The fixed Profile cannot be deleted.");
                profiles.Remove(profile);
            }
        }

        public GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request)
        {
            camera.Authorize();
            return new GetVideoSourceConfigurationsResponse { Configurations = new[] { sourceConfiguration } };
        }

        public GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request)
        {
            camera.Authorize();
            lock (camera.StateLock)
                return new GetVideoEncoderConfigurationsResponse { Configurations = encoders.ToArray() };
        }

        /// <summary>
        /// Takes the configuration when it keeps within the options (H.264, an offered resolution, frame rate,
        /// quality and GOP length in range); otherwise the fault ter:ConfigModify, as a device answers.
        /// </summary>
        public void SetVideoEncoderConfiguration(VideoEncoderConfiguration Configuration, bool ForcePersistence)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                int index = encoders.IndexOf(FindEncoder(Configuration.token));
                bool valid = Configuration.Encoding == VideoEncoding.H264 && Configuration.H264 != null
                    && Configuration.Resolution != null && options.H264.ResolutionsAvailable.Any(r => r.CompareTo(Configuration.Resolution) == 0)
                    && Configuration.RateControl != null && InRange(options.H264.FrameRateRange, Configuration.RateControl.FrameRateLimit)
                    && InRange(options.H264.GovLengthRange, Configuration.H264.GovLength)
                    && Configuration.Quality >= options.QualityRange.Min && Configuration.Quality <= options.QualityRange.Max;
                if (!valid)
                    throw camera.SenderFault("ConfigModify", "The configuration parameters are not possible to set.");
                encoders[index] = Configuration;
                foreach (Profile profile in profiles.Where(p => p.VideoEncoderConfiguration != null && p.VideoEncoderConfiguration.token == Configuration.token))
                    profile.VideoEncoderConfiguration = Configuration;
            }
        }

        private static bool InRange(IntRange range, int value)
        {
            return value >= range.Min && value <= range.Max;
        }

        public VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
            {
                // The tokens are only checked to exist, and the same options come back for every
                // configuration and profile, where a device may offer different options for each.
                if (!string.IsNullOrEmpty(ConfigurationToken))
                    FindEncoder(ConfigurationToken);
                if (!string.IsNullOrEmpty(ProfileToken))
                    FindProfile(ProfileToken);
            }
            return options;
        }

        public MediaUri GetStreamUri(StreamSetup StreamSetup, string ProfileToken)
        {
            camera.Authorize();
            lock (camera.StateLock)
                FindProfile(ProfileToken);
            return new MediaUri
            {
                Uri = string.Format("rtsp://127.0.0.1:{0}/{1}/media", camera.RtspPort, ProfileToken),
                InvalidAfterConnect = false, InvalidAfterReboot = false, Timeout = "PT60S"
            };
        }
    }
}
