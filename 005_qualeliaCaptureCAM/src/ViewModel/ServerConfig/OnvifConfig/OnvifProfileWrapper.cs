/*
 * Wraps an ONVIF media profile. Name, the source and encoder names and the encoding are copied at
 * construction. The token and the two summary strings are read from the wrapped profile on each
 * access, and fall back to an empty string when the profile or the relevant configuration is
 * missing. Instances sort by name with an ordinal comparison, and ToString returns the name.
 */
using System;
using qualelia.OnvifLib.OnvifWSDL.Media;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    public class OnvifProfileWrapper : IComparable<OnvifProfileWrapper>
    {
        #region properties
        public string Name { get; private set; }

        public string ProfileToken
        {
            get
            {
                if (OnvifProfile == null)
                {
                    return string.Empty;
                }
                return OnvifProfile.token;
            }
        }
        public string VideoSource { get; private set; }

        public string VideoEncoder { get; private set; }

        public string Encoding { get; private set; }

        public string VideoSourceSummary
        {
            get
            {
                if (OnvifProfile == null || OnvifProfile.VideoSourceConfiguration == null)
                {
                    return string.Empty;
                }
                return string.Format("{0} ({1})", OnvifProfile.VideoSourceConfiguration.Name, OnvifProfile.VideoSourceConfiguration.token);
            }
        }

        /// <summary>
        /// Example: an encoder named Encoder1 with token enc_token and H264 encoding gives
        /// "Encoder1 (enc_token) H264".
        /// </summary>
        public string VideoEncodingSummary
        {
            get
            {
                if (OnvifProfile == null || OnvifProfile.VideoEncoderConfiguration == null)
                {
                    return string.Empty;
                }
                return string.Format("{0} ({1}) {2}", OnvifProfile.VideoEncoderConfiguration.Name, OnvifProfile.VideoEncoderConfiguration.token, OnvifProfile.VideoEncoderConfiguration.Encoding);
            }
        }

        public bool IsFixed { get; private set; }

        public Profile OnvifProfile { get; private set; }
        #endregion

        #region constructors

        public OnvifProfileWrapper(Profile p)
        {
            OnvifProfile = p;
            if (p != null)
            {
                Name = p.Name;
                if (p.VideoSourceConfiguration != null)
                {
                    VideoSource = p.VideoSourceConfiguration.Name;
                }
                if (p.VideoEncoderConfiguration != null)
                {
                    VideoEncoder = p.VideoEncoderConfiguration.Name;
                    Encoding = p.VideoEncoderConfiguration.Encoding.ToString();
                }
                // The fixed flag counts only when the profile marks it as specified, which is the
                // XML serialization pattern for optional attributes.
                IsFixed = p.fixedSpecified && p.@fixed;
            }
        }
        #endregion

        /// <summary>
        /// A null or unnamed other sorts after this one, and an unnamed this sorts after a named
        /// other. Otherwise the ordinal order applies, so "Profile" sorts before "profile" because
        /// uppercase letters have lower code points.
        /// </summary>
        public int CompareTo(OnvifProfileWrapper other)
        {
            if (other == null || String.IsNullOrEmpty(other.Name))
            {
                return -1;
            }
            if (String.IsNullOrEmpty(Name))
            {
                return 1;
            }
            return String.Compare(Name, other.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Name stays null when the wrapped profile was null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
