/*
 * Builds the editor for an additional RTSP stream given by its address. It holds the shared active
 * and live-port rows, the address text, a button that starts an asynchronous check, the feedback
 * and details of the default stream found. The source is attached once the window handle exists
 * and detached on dispose. A shared helper adds the active, fixed-port and port rows that both the
 * ONVIF and RTSP stream pages use.
 */
using System;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP
{
    /// <summary>
    /// An additional stream given by its address; checking it shows what the camera streams there.
    /// </summary>
    public class AdditionalDefaultRtspStreamControl : BaseQualeliaDxControl, IEditable
    {
        private readonly RtspAdditionalSource config;
        private EditorTable table;

        public bool ReadOnly { get { return config.ConfigReadOnly; } }

        public AdditionalDefaultRtspStreamControl(RtspAdditionalSource source)
        {
            if (source == null)
                throw new Exception("Unreferenced RtspAdditionalSource passed");
            config = source;
            Name = "AdditionalDefaultRtspStreamControl";
            table = new EditorTable();
            AdditionalStreamRows.Add(table, source);
            table.AddText("AdditionalUri", source, RtspAdditionalSource.AdditionalUriPropName);
            table.BindReadOnly(source, "ReadOnly");
            // The button is disabled while IsValidating is true, because the Format handler
            // negates the bound value.
            table.AddButton("ValidateUriAsync", (s, e) => config.ValidateUriAsync())
                .DataBindings.Add("Enabled", source, RtspAdditionalSource.IsValidatingPropName, true, System.Windows.Forms.DataSourceUpdateMode.Never, null).Format += (s, e) => e.Value = !(bool)e.Value;
            table.AddInfo("Feedback", source, RtspAdditionalSource.FeedbackPropName);
            // These rows bind to the source's DefaultStream object, not to the source itself.
            foreach (string property in new[] { "Resolution", "Encoder", "Framerate", "GOP" })
                table.AddInfo(property, source.DefaultStream, property);
            Controls.Add(table);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The source posts the check's result to this control once it has a window.
            config.AttachAdditionalDefaultStreamControl(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                config.DetachAdditionalDefaultStreamControl();
            base.Dispose(disposing);
        }
    }

    /// <summary>The rows every additional stream has: active, and its fixed live port.</summary>
    internal static class AdditionalStreamRows
    {
        /// <summary>
        /// Adds to the given table, in this order, the active check, the fixed-live-port check and
        /// the port spin.
        /// </summary>
        public static void Add(EditorTable table, AdditionalSource source)
        {
            table.AddCheck("IsActive", source, AdditionalSource.IsActivePropName);
            table.AddCheck("WithFixedLivePortNr", source, AdditionalSource.WithFixedLivePortNrPropName);
            var sePortNr = table.AddSpin("LivePortNr", source, AdditionalSource.LivePortNrPropName, 0, 65535);
            // The port editor's Enabled follows the source's EnablePortNr property one way.
            sePortNr.DataBindings.Add("Enabled", source, AdditionalSource.EnablePortNrPropName, false, System.Windows.Forms.DataSourceUpdateMode.Never);
            // The source receives the port editor itself after its Enabled binding is in place.
            source.InitPortConfig(sePortNr);
        }
    }
}
