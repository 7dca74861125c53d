/*
 * Wraps an ONVIF video encoder configuration and copies its fields into flat properties once, in
 * the constructor, while the original object stays reachable through EncoderConfig. A null
 * configuration leaves every property at its default. Only Quality can be set from outside; the
 * other properties are fixed after construction.
 */
using qualelia.OnvifLib.OnvifWSDL.Media;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    public class OnvifEncoderWrapper
    {
        #region fields
        #endregion

        #region properties
        public string Name { get; private set; }

        public string Encoding { get; private set; }

        public string Profile { get; private set; }

        public VideoResolution Resolution { get; private set; }

        public int FrameRate { get; private set; }

        public int GOP { get; private set; }

        public string Quality { get; set; }

        public int Interval { get; private set; }

        public int BitRate { get; private set; }

        public string Token { get; private set; }

        public VideoEncoderConfiguration EncoderConfig { get; private set; }
        #endregion

        #region constructor
        public OnvifEncoderWrapper(VideoEncoderConfiguration encoder)
        {
            EncoderConfig = encoder;
            if (encoder != null)
            {
                Name = encoder.Name;
                Token = encoder.token;
                Encoding = encoder.Encoding.ToString();

                // GOP length and profile are read only for H264 or MPEG4 with the matching
                // sub-configuration present. Other encodings, such as JPEG, leave GOP at 0 and
                // Profile null.
                if (encoder.Encoding == VideoEncoding.H264 && encoder.H264 != null)
                {
                    GOP = encoder.H264.GovLength;
                    Profile = encoder.H264.H264Profile.ToString();
                }
                else if (encoder.Encoding == VideoEncoding.MPEG4 && encoder.MPEG4 != null)
                {
                    GOP = encoder.MPEG4.GovLength;
                    Profile = encoder.MPEG4.Mpeg4Profile.ToString();
                }

                // Resolution is copied only together with the rate control values, so a
                // configuration without RateControl leaves it unset as well.
                if (encoder.RateControl != null)
                {
                    Resolution = encoder.Resolution;
                    FrameRate = encoder.RateControl.FrameRateLimit;
                    Interval = encoder.RateControl.EncodingInterval;
                    BitRate = encoder.RateControl.BitrateLimit;
                }

                Quality = encoder.Quality.ToString();
            }
        }
        #endregion
    }
}
