using System;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis
{
    /// <summary>
    /// An additional stream of an Axis camera: its resolution and frame rate.
    /// </summary>
    public class AdditionalAxisStreamControl : BaseQualeliaDxControl, IEditable
    {
        private readonly AxisAdditionalSource config;

        public bool ReadOnly { get { return config.ConfigReadOnly; } }

        public AdditionalAxisStreamControl(AxisAdditionalSource source)
        {
            if (source == null)
                throw new Exception("Unreferenced AxisAdditionalSource passed");
            config = source;
            Name = "AdditionalAxisStreamControl";
            EditorTable table = new EditorTable();
            // The rows shared by every additional stream (active, fixed live port) come first, so
            // all stream kinds start the same way.
            AdditionalStreamRows.Add(table, source);
            table.AddChoice("Resolution", source, AxisAdditionalSource.ResolutionPropName, source.ResolutionList);
            // The frame rate spin starts at 1, so zero can never be entered; the source receives
            // the editor once it exists.
            source.InitConfig(table.AddSpin("FrameRate", source, AxisAdditionalSource.FrameRatePropName, 1, int.MaxValue));
            table.BindReadOnly(source, "ReadOnly");
            Controls.Add(table);
        }
    }
}
