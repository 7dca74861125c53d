/*
 * Builds a camera video page as an editor table bound to an ONVIF source: info rows, profile rows,
 * a transport choice, a keep-alive check and two spin editors, with the table's read-only state
 * following the source. The profile and transport combos are refilled whenever the source raises
 * CameraSettingsLoaded. Dispose detaches that handler.
 */
using System;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif
{
    /// <summary>
    /// Page of an ONVIF camera's video: the device, its media profile and what the profile
    /// streams, the transport and the frame rate and GOP size.
    /// </summary>
    public class OnvifVideoSettingsControl : PlainCameraConfigControl
    {
        protected readonly OnvifSource _config;
        private DevExpress.XtraEditors.ComboBoxEdit profileChoice, protocolChoice;

        public override bool ReadOnly => _config.ConfigReadOnly;

        public OnvifVideoSettingsControl(OnvifSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced OnvifSource passed");
            _config = vm;
            Table.AddInfo("Model", vm, "Model");
            Table.AddInfo("Firmware", vm, "Firmware");
            // InitProfileRows is virtual and runs inside this constructor, so an override runs
            // before any derived constructor body; only _config, set above, is ready by then.
            InitProfileRows();
            protocolChoice = Table.AddChoice("ProtocolWrapper", vm, "ProtocolWrapper", vm.NetworkProtocols);
            // The check is enabled only while the source reports keep-alive support. Never keeps
            // that binding one-way.
            Table.AddCheck("UseKeepAliveTimer", vm, "UseKeepAliveTimer").DataBindings.Add("Enabled", vm, "KeepAliveTimerConfigIsSupported", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            // The spin range starts at 1, so zero is not accepted for frame rate or GOP size.
            Table.AddSpin("FrameRate", vm, "FrameRate", 1, int.MaxValue);
            Table.AddSpin("GopSize", vm, "GopSize", 1, int.MaxValue);
            Table.BindReadOnly(vm, "ReadOnly");
            vm.CameraSettingsLoaded += OnCameraSettingsLoaded;
        }

        /// <summary>Once the camera is reached (login), its device, profiles and transport are read into the page.</summary>
        private void OnCameraSettingsLoaded(object sender, EventArgs e)
        {
            bool done;
            // Off the UI thread, SafeInvoke re-posts this handler and sets done, so the refill
            // below only runs on the UI thread.
            this.SafeInvoke(new EventHandler(OnCameraSettingsLoaded), out done, sender, e);
            if (done) return;
            // Settings are refreshed first so the combos receive the camera's current profiles and
            // protocols.
            _config.RefreshSettings();
            SetItems(profileChoice, _config.Profiles);
            SetItems(protocolChoice, _config.NetworkProtocols);
            _config.RefreshDefaultComboValues();
        }

        /// <summary>The choices that the camera offers, read at login.</summary>
        private static void SetItems(DevExpress.XtraEditors.ComboBoxEdit choice, System.Collections.IEnumerable items)
        {
            // profileChoice stays null when an override of InitProfileRows does not create it, as
            // on the RTSP page; then nothing is filled.
            if (choice == null) return;
            choice.Properties.Items.Clear();
            foreach (object item in items)
                choice.Properties.Items.Add(item);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching drops the source's reference to this page, so a disposed page gets no
            // further loads.
            if (disposing)
                _config.CameraSettingsLoaded -= OnCameraSettingsLoaded;
            base.Dispose(disposing);
        }

        /// <summary>The media profile and what it streams.</summary>
        protected virtual void InitProfileRows()
        {
            profileChoice = Table.AddChoice("DeviceProfile", _config, "DeviceProfile", _config.Profiles);
            profileChoice.DataBindings.Add("Enabled", _config, "DeviceProfileAllowed", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            foreach (string property in new[] { "Source", "Encoding", "Resolution", "Quality", "FrameRateLimit", "BitRateLimit" })
                Table.AddInfo(property, _config, property);
        }
    }
}
