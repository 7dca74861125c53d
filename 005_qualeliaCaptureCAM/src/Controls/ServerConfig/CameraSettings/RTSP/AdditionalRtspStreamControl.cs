using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP
{
    /// <summary>
    /// An additional stream of an RTSP camera: the stream list of an Axis server, else the
    /// stream address checked against the camera.
    /// </summary>
    public class AdditionalRtspStreamControl : BaseQualeliaDxControl, IEditable
    {
        private readonly RtspAdditionalSource config;

        public bool ReadOnly { get { return config.ConfigReadOnly; } }

        public AdditionalRtspStreamControl(RtspAdditionalSource source, RtspServers serverType)
        {
            config = source;
            Name = "AdditionalRtspStreamControl";
            Control body;
            if (serverType == RtspServers.Axis)
                body = new AdditionalAxisRtspStreamControl(source);
            else
                body = new AdditionalDefaultRtspStreamControl(source);
            body.Dock = DockStyle.Fill;
            Controls.Add(body);
        }
    }
}
