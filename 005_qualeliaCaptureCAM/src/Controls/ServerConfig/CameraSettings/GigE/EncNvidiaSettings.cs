/*
 * Edits the NVIDIA encoder settings of a GigeVisionSource view model: preset, encoder device, a
 * customization switch, bitrate control mode, bitrate, maximum bitrate and GOP size. The
 * constructor first fills the combo lists and copies the current values in, then binds each editor
 * two-way to the view model and its ReadOnly state one-way from the view model's flag. Choosing a
 * preset clears customization. The customization switch loads or resets preset values on the view
 * model and shows or hides the detail rows. The maximum bitrate rows appear only for VBR.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using Encoders = qualelia.Capture.Encoders;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    public partial class EncNvidiaSettings : Utility.BaseQualeliaDxControl, IEncSettingsControl
    {
        /// <summary>
        /// Shared view model that every binding and handler reads and writes; never null once the
        /// constructor returns.
        /// </summary>
        private readonly GigeVisionSource _config;

        public EncNvidiaSettings(GigeVisionSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced GigeVisionSource passed");
            _config = vm;
            // Order matters: the editors must exist before InitControls fills their lists, and the
            // lists must be filled before InitBindings binds EditValue to items in them.
            InitializeComponent();
            InitControls();
            InitBindings();
        }

        private void InitControls()
        {
            // preset
            var items = cbPreset.Properties.Items;
            // BeginUpdate batches the adds; the finally block ensures EndUpdate runs even if an
            // add throws.
            items.BeginUpdate();
            try
            {
                foreach (Encoders.NvPreset p in Enum.GetValues(typeof(Encoders.NvPreset)))
                {
                    // Custom and NotConfigured are not offered, so only concrete presets can be
                    // picked from the list.
                    if (p == Encoders.NvPreset.Custom || p == Encoders.NvPreset.NotConfigured)
                        continue;
                    items.Add(new PresetInfo(p));
                }
            }
            finally
            {
                items.EndUpdate();
            }

            // bitrate control
            items = cbBitrateControl.Properties.Items;
            items.BeginUpdate();
            try
            {
                foreach (Encoders.BitrateControlType p in Enum.GetValues(typeof(Encoders.BitrateControlType)))
                {
                    // NotConfigured is likewise kept out of the bitrate control list.
                    if (p == Encoders.BitrateControlType.NotConfigured)
                        continue;
                    items.Add(new BitrateControlTypeInfo(p));
                }
            }
            finally
            {
                items.EndUpdate();
            }

            // Index 0 is the minimum and index 1 the maximum; these replace the designer ranges
            // for bitrate and GOP size, while the max bitrate editor keeps its designer range of
            // 256 to 150000.
            seBitRate.Properties.MinValue = GigeVisionSource.BitrateLimits[0];
            seBitRate.Properties.MaxValue = GigeVisionSource.BitrateLimits[1];

            seGopSize.Properties.MinValue = GigeVisionSource.GopSizeLimits[0];
            seGopSize.Properties.MaxValue = GigeVisionSource.GopSizeLimits[1];

            // Initial values are set before the handlers are attached at the end of this method,
            // so these assignments do not clear customization or reload preset values.
            cbPreset.SelectedItem = _config.NvidiaPreset;
            cbBitrateControl.SelectedItem = _config.NvidiaBitrateControl;
            seBitRate.EditValue = _config.NvidiaBitrate;
            seMaxBitrate.EditValue = _config.NvidiaMaxBitrate;
            seGopSize.EditValue = _config.NvidiaGopSize;
            ckEnableCustomization.Checked = _config.NvidiaCustomizedPreset;

            // The customization row is hidden when the stored preset is Default.
            layoutAllowCustomization.Visibility =
                (_config.NvidiaPreset.Value == Encoders.NvPreset.Default) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Never : DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            ChangeVisibility(ckEnableCustomization.Checked);

            cbPreset.SelectedValueChanged += cbPreset_SelectedValueChanged;
            ckEnableCustomization.CheckedChanged += ckEnableCustomization_CheckedChanged;
            cbBitrateControl.SelectedValueChanged += cbBitrateControl_SelectedValueChanged;
        }

        private void InitBindings()
        {
            // Gives the layout control its own BindingContext for the bindings added below.
            layoutControl1.UseLocalBindingContext = true;

            luDevice.Properties.DataSource = _config.NvDevices;

            // The handler is detached while the binding is added, so the binding's first push of
            // EditValue does not clear NvidiaCustomizedPreset.
            cbPreset.SelectedValueChanged -= cbPreset_SelectedValueChanged;
            cbPreset.DataBindings.Add("EditValue", _config, "NvidiaPreset", false, DataSourceUpdateMode.OnPropertyChanged);
            cbPreset.SelectedValueChanged += cbPreset_SelectedValueChanged;
            // The device is bound by list position, through ItemIndex, to NvidiaDeviceIdx.
            luDevice.DataBindings.Add("ItemIndex", _config, "NvidiaDeviceIdx", false, DataSourceUpdateMode.OnPropertyChanged);
            ckEnableCustomization.DataBindings.Add("EditValue", _config, "NvidiaCustomizedPreset", false, DataSourceUpdateMode.OnPropertyChanged);
            cbBitrateControl.DataBindings.Add("EditValue", _config, "NvidiaBitrateControl", false, DataSourceUpdateMode.OnPropertyChanged);
            seBitRate.DataBindings.Add("EditValue", _config, "NvidiaBitrate", false, DataSourceUpdateMode.OnPropertyChanged);
            seGopSize.DataBindings.Add("EditValue", _config, "NvidiaGopSize", false, DataSourceUpdateMode.OnPropertyChanged);
            seMaxBitrate.DataBindings.Add("EditValue", _config, "NvidiaMaxBitrate", false, DataSourceUpdateMode.OnPropertyChanged);

            // DataSourceUpdateMode.Never keeps these bindings one-way, from this control's
            // ReadOnly into each editor.
            cbPreset.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
            luDevice.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
            ckEnableCustomization.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
            cbBitrateControl.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
            seGopSize.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
            seBitRate.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
            seMaxBitrate.DataBindings.Add("ReadOnly", this, "ReadOnly", false, DataSourceUpdateMode.Never);
        }

        #region dispose / IsBusy / IsModified

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Forwards the view model's ConfigReadOnly flag, which the ReadOnly bindings read.
        /// </summary>
        public bool ReadOnly => _config.ConfigReadOnly;
        #endregion


        /// <summary>
        /// Shows the customization row unless the view model's preset is Default, then clears the
        /// customization flag so a newly chosen preset starts uncustomized.
        /// </summary>
        void cbPreset_SelectedValueChanged(object sender, EventArgs e)
        {
            var new_preset = ((PresetInfo)cbPreset.SelectedItem).Value;
            layoutAllowCustomization.Visibility =
            (_config.NvidiaPreset.Value == Encoders.NvPreset.Default) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Never : DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

            _config.NvidiaCustomizedPreset = false;
        }

        /// <summary>
        /// Checking loads the selected preset's values into the view model, and unchecking resets
        /// them; the detail rows follow the checkbox state.
        /// </summary>
        void ckEnableCustomization_CheckedChanged(object sender, EventArgs e)
        {
            var present_preset = ((PresetInfo)cbPreset.SelectedItem).Value;
            ReloadCustomizableSettings(ckEnableCustomization.Checked, present_preset);
        }

        /// <summary>
        /// Both the max bitrate editor and its label are shown only while VBR is selected.
        /// </summary>
        void cbBitrateControl_SelectedValueChanged(object sender, EventArgs e)
        {
            layoutMaxBitrate.Visibility = (((BitrateControlTypeInfo)cbBitrateControl.SelectedItem).Value == Encoders.BitrateControlType.VBR) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutLblMaxBitrate.Visibility = (((BitrateControlTypeInfo)cbBitrateControl.SelectedItem).Value == Encoders.BitrateControlType.VBR) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        private void ReloadCustomizableSettings(bool bShow, Encoders.NvPreset preset)
        {
            // When called off the UI thread, the call is queued with BeginInvoke and returns at
            // once, so the view model changes happen later on the UI thread.
            if (this.InvokeRequired)
            {                
                this.BeginInvoke(new Action<bool, Encoders.NvPreset>(ReloadCustomizableSettings), new object[] { bShow, preset });
                return;
            }
            if (bShow)
                _config.LoadPresetValues(preset);
            else
                _config.ResetPresetValues();

            ChangeVisibility(bShow);
        }

        private void ChangeVisibility(bool bShow)
        {
            // The max bitrate rows need both conditions: with bShow true and CBR selected, the
            // GOP, bitrate control and bitrate rows show while both max bitrate rows stay hidden.
            var vis = (bShow) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            var vis_maxBitrate = (bShow && _config.NvidiaBitrateControl.Value == Encoders.BitrateControlType.VBR) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            layoutGop.Visibility = vis;
            layoutBitrateControl.Visibility = vis;
            layoutBitrate.Visibility = vis;
            layoutMaxBitrate.Visibility = vis_maxBitrate;

            layoutLblGop.Visibility = vis;
            layoutLblBitrateControl.Visibility = vis;
            layoutLblBitrate.Visibility = vis;
            layoutLblMaxBitrate.Visibility = vis_maxBitrate;
        }

        /// <summary>
        /// Handles a device choice as soon as the dropdown closes: an unchanged value is ignored;
        /// otherwise the new value is set and pushed to the view model at once.
        /// </summary>
        private void luDevice_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            if (luDevice.EditValue == e.Value)
                return;

            luDevice.EditValue = e.Value;
            // DataBindings[0] is the ItemIndex binding, because it is added to luDevice before the
            // ReadOnly binding; reordering those adds would change which binding is written here.
            luDevice.DataBindings[0].WriteValue();
            luDevice.IsModified = true;
        }
    }
}
