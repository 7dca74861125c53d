using System;
using System.Linq;
using System.Windows.Forms;

using qualelia.CaptureCAM.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// User configurable mouse settings for mouse pan-tilt
    /// </summary>
    public partial class MousePTZConfigurationForm : BaseQualeliaDxForm
    {
        MousePTZConfiguration mouseCfg;

        internal CamControl Cam
        {
            get;
            set;
        }

        public MousePTZConfigurationForm()
        {
            InitializeComponent();

            // avoid rounding error in NumericUpDown.Increment 
            spPanSensitivity.Increment = 0.1m;
            spTiltSensitivity.Increment = 0.1m;
            spZoomSensitivity.Increment = 0.1m;
        }

        /// <summary>
        /// Load mouse pan-tilt settings
        /// </summary>
        public void LoadSettings()
        {
            if (Cam == null) return;

            // The same configuration object is kept and changed in place by SaveSettings, then
            // assigned back to the camera.
            mouseCfg = Cam.MousePTZConfiguration;

            // show sensitivity values in spin-boxes
            // use absolute value, the sign is determined by the checkbox
            spPanSensitivity.Value = Math.Max(Math.Min(Math.Abs((decimal)mouseCfg.xSensitivity), spPanSensitivity.Maximum), spPanSensitivity.Minimum);
            spTiltSensitivity.Value = Math.Max(Math.Min(Math.Abs((decimal)mouseCfg.ySensitivity), spTiltSensitivity.Maximum), spTiltSensitivity.Minimum);
            spZoomSensitivity.Value = Math.Max(Math.Min(Math.Abs((decimal)mouseCfg.zSensitivity), spZoomSensitivity.Maximum), spZoomSensitivity.Minimum);

            // dead zone values
            spPanDeadZone.Value = Math.Max(Math.Min((decimal)mouseCfg.xDeadZone, spPanDeadZone.Maximum), spPanDeadZone.Minimum);
            spTiltDeadZone.Value = Math.Max(Math.Min((decimal)mouseCfg.yDeadZone, spTiltDeadZone.Maximum), spTiltDeadZone.Minimum);

            // inversion settings, positive sensitivity is non-inverted
            cbPanSpeedInverted.Checked = mouseCfg.xSensitivity < 0;
            cbTiltSpeedInverted.Checked = mouseCfg.ySensitivity < 0;
            cbZoomSpeedInverted.Checked = mouseCfg.zSensitivity < 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // nothing to do
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void SaveSettings()
        {
            // SaveSettings does nothing until LoadSettings has run with a camera set.
            if (Cam == null) return;
            if (mouseCfg == null) return;

            // sensitivity sign is determined by the checkbox
            mouseCfg.xSensitivity = ((cbPanSpeedInverted.Checked ? -1 : 1) * (float)spPanSensitivity.Value);
            mouseCfg.ySensitivity = ((cbTiltSpeedInverted.Checked ? -1 : 1) * (float)spTiltSensitivity.Value);
            mouseCfg.zSensitivity = ((cbZoomSpeedInverted.Checked ? -1 : 1) * (float)spZoomSensitivity.Value);

            // The cast to int drops any fraction from the spin box.
            mouseCfg.xDeadZone = (int)spPanDeadZone.Value;
            mouseCfg.yDeadZone = (int)spTiltDeadZone.Value;

            // set back to CamControl
            Cam.MousePTZConfiguration = mouseCfg;
        }
    }
}
