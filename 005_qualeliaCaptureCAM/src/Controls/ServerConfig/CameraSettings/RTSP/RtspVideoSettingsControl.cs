using System;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP
{
    /// <summary>
    /// Page of an RTSP camera's video: as the ONVIF page, with the stream's size and encoding
    /// read from the stream instead of a media profile.
    /// </summary>
    public class RtspVideoSettingsControl : OnvifVideoSettingsControl
    {
        public RtspVideoSettingsControl(RtspSource vm)
            : base(vm)
        {
        }

        protected override void InitProfileRows()
        {
            foreach (string property in new[] { "Width", "Height", "EncodingText" })
                Table.AddInfo(property, _config, property);
        }
    }
}
