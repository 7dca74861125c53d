/*
 * Builds the editor panel for an additional ONVIF stream. It holds the shared active and live-port
 * rows, a media profile choice and read-only info rows for the stream's properties, all bound to
 * the source.
 */
using System;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif
{
    /// <summary>
    /// An additional stream of an ONVIF camera: the media profile it streams.
    /// </summary>
    public class AdditionalOnvifStreamControl : BaseQualeliaDxControl, IEditable
    {
        private readonly OnvifAdditionalSource config;

        public bool ReadOnly { get { return config.ConfigReadOnly; } }

        public AdditionalOnvifStreamControl(OnvifAdditionalSource source)
        {
            if (source == null)
                throw new Exception("Unreferenced OnvifAdditionalSource passed");
            config = source;
            Name = "AdditionalOnvifStreamControl";
            // InitConfig is called before any row is bound to the source.
            source.InitConfig();
            EditorTable table = new EditorTable();
            // The shared rows are added first, so they sit above the profile choice.
            AdditionalStreamRows.Add(table, source);
            table.AddChoice("DeviceProfile", source, OnvifAdditionalSource.DeviceProfilePropName, source.ProfileList);
            table.BindReadOnly(source, "ReadOnly");
            foreach (string property in new[] { "Source", "Encoding", "Resolution", "Quality", "FrameRateLimit", "BitRateLimit", "GopString" })
                table.AddInfo(property, source, property);
            Controls.Add(table);
        }
    }
}
