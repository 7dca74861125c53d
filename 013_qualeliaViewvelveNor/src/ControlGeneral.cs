/*
 * Moves values between a CamViewSettings object and the controls of this panel. The constructor
 * builds the stream-mode list, creates the controls, then binds the combo box to the list.
 * LoadProperties fills the controls from the settings, clamping each number to its control's range
 * and converting milliseconds to seconds. SaveProperties writes the controls back and converts
 * seconds to milliseconds. The CheckedChanged handlers enable or disable the controls that depend
 * on a checkbox.
 */
using qualelia.CaptureCAM;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.View.velveNor
{
    partial class ControlGeneral : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// Bound as the combo box's DataSource; each item shows its Description and yields its
        /// StreamMode as the selected value.
        /// </summary>
        List<LiveStreamModeItem> LiveStreamModeItems;
        /// <summary>
        /// When true, the scenario group is hidden and SaveProperties also persists the settings to
        /// the registry.
        /// </summary>
        bool showDefaults;

        CamViewSettings settings;
        
        public ControlGeneral(CamViewSettings settings, bool showDefaults, bool showScenario)
        {
            this.showDefaults = showDefaults;
            this.settings = settings;

            LiveStreamModeItems = new List<LiveStreamModeItem>()
            {
                new LiveStreamModeItem(StreamMode.Auto, "Auto"),
                new LiveStreamModeItem(StreamMode.UDP, "Unicast UDP"),
                new LiveStreamModeItem(StreamMode.TCP, "TCP"),
                new LiveStreamModeItem(StreamMode.TCPActive, "TCP Active")
            };

            InitializeComponent();

            // Must come after InitializeComponent, because cbLiveStreamMode is null until then.
            cbLiveStreamMode.DataSource = LiveStreamModeItems;
            cbLiveStreamMode.DisplayMember = "Description";
            cbLiveStreamMode.ValueMember = "StreamMode";

            gbScenario.Visible = (!showDefaults) && showScenario;
        }

        #region IViewPropertyControl implementation

        public void LoadProperties()
        {
            //general
            checkSelectAll.Checked = settings.selectAll;
            ckPauseOnJump.Checked = settings.pauseOnTimeJump;

            // NumericUpDown.Value throws when given a value outside Minimum..Maximum, so stored
            // values are clamped first, e.g. skipSpeed 20 becomes 15 and 0.5 becomes 1.
            udSkipSpeed.Value = Math.Max(udSkipSpeed.Minimum, Math.Min(udSkipSpeed.Maximum, (decimal)settings.skipSpeed));

            ckSwitchToLiveOnEos.Checked = settings.switchToLiveOnEos;

            //cam
            checkName.Checked = settings.showCamNames;
            checkTime.Checked = settings.showCamTimes;
            checkState.Checked = settings.showCamModes;
            checkSpeed.Checked = settings.showCamSpeeds;
            checkShowkey.Checked = settings.showCamKeys;
            checkRecording.Checked = settings.showCamRecording;
            checkAnchorMarkers.Checked = settings.anchorMarkers;
            
            // keyFrameOnly holds 0 for off, 1 for all cameras and 2 for selected cameras. Changing
            // checkKeyframe.Checked runs checkKeyframe_CheckedChanged, which may pick
            // radioSelectCams; the next two lines then set the radios from the stored value.
            checkKeyframe.Checked = settings.keyFrameOnly != 0;
            radioAllCams.Checked = settings.keyFrameOnly == 1;
            radioSelectCams.Checked = settings.keyFrameOnly == 2;
            
            //scenario
            checkToolbar.Checked = settings.showToolbar;
            checkLineDock.Checked = settings.lineDocked;
            // Decimal division keeps fractions: 1500 ms gives 1.5 s, clamped to 0.1..10.
            udRuleDelay.Value = Math.Max(udRuleDelay.Minimum, Math.Min(udRuleDelay.Maximum, settings.ruleDelay / (decimal)1000));
            // The integer division happens before the cast, so 15500 ms gives 15 s, not 15.5, then
            // is clamped to 10..60.
            udLineRefresh.Value = Math.Max(udLineRefresh.Minimum, Math.Min(udLineRefresh.Maximum, (decimal)(settings.lineRefreshMs / 1000)));

            // Milliseconds to seconds: 5 ms gives 0.005. The lower bound is 0.001 here and 0.01
            // for the large shift; the upper bound is the control's default Maximum.
            udShiftSmall.Value = Math.Min(udShiftSmall.Maximum, Math.Max(udShiftSmall.Minimum, (decimal)settings.msPanSmall / 1000));
            udShiftLarge.Value = Math.Min(udShiftLarge.Maximum, Math.Max(udShiftLarge.Minimum, (decimal)settings.msPanLarge / 1000));

            udMaxIdleTime.Value = Math.Max(udMaxIdleTime.Minimum, Math.Min(udMaxIdleTime.Maximum, (decimal)settings.maxIdleTimeSec));

            //live
            cbLiveStreamMode.SelectedValue = settings.LiveStreamMode;

            //notifications
            ckRemoveCameras.Checked = settings.confirmRemoveCams;

            // One value sets the checkbox and enables the idle-time label and spinner together.
            lblSecOfIdleTime.Enabled = udMaxIdleTime.Enabled = ckEnableAutoLiveMode.Checked = settings.autoLiveMode;
        }

        public void SaveProperties()
        {
            //general
            settings.selectAll = checkSelectAll.Checked;
            settings.pauseOnTimeJump = ckPauseOnJump.Checked;

            settings.skipSpeed = (float)udSkipSpeed.Value;

            settings.switchToLiveOnEos = ckSwitchToLiveOnEos.Checked;

            //cam
            settings.showCamNames = checkName.Checked;
            settings.showCamTimes = checkTime.Checked;
            settings.showCamModes = checkState.Checked;
            settings.showCamSpeeds = checkSpeed.Checked;
            settings.showCamKeys = checkShowkey.Checked;
            settings.showCamRecording = checkRecording.Checked;
            settings.anchorMarkers = checkAnchorMarkers.Checked;
            
            // The radio buttons are read only when the keyframe checkbox is on.
            if (!checkKeyframe.Checked) settings.keyFrameOnly = 0;
            else if (radioAllCams.Checked) settings.keyFrameOnly = 1;
            else settings.keyFrameOnly = 2;
            
            //scenario
            settings.showToolbar = checkToolbar.Checked;
            settings.lineDocked = checkLineDock.Checked;
            // Seconds to whole milliseconds, truncating: 1.5 gives 1500.
            settings.ruleDelay = (int)(udRuleDelay.Value * 1000);
            // The cast applies before the multiply, so 15 s gives 15000 ms.
            settings.lineRefreshMs = (int)udLineRefresh.Value*1000;

            //live
            settings.LiveStreamMode = cbLiveStreamMode.SelectedValue == null ? StreamMode.Auto : (StreamMode)cbLiveStreamMode.SelectedValue;

            settings.msPanSmall = (int)(udShiftSmall.Value * 1000);
            settings.msPanLarge = (int)(udShiftLarge.Value * 1000);

            //notifications
            settings.confirmRemoveCams = ckRemoveCameras.Checked;

            settings.autoLiveMode = ckEnableAutoLiveMode.Checked;
            settings.maxIdleTimeSec = (int)udMaxIdleTime.Value;

            // In the other mode only the settings object in memory is changed.
            if (showDefaults)
                settings.SaveToRegistry();
        }

        /// <summary>
        /// Does nothing: settings change only in SaveProperties, so there is nothing to undo.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }


        #endregion

        #region helpers

        /// <summary>
        /// The property names must match the DisplayMember and ValueMember strings set in the
        /// constructor.
        /// </summary>
        private class LiveStreamModeItem
        {
            public string Description { get; set; }
            public StreamMode StreamMode { get; set; }

            public LiveStreamModeItem(StreamMode mode, string description)
            {
                this.Description = description;
                this.StreamMode = mode;
            }
        }

        #endregion

        private void checkKeyframe_CheckedChanged(object sender, EventArgs e)
        {
            radioAllCams.Enabled = checkKeyframe.Checked;
            radioSelectCams.Enabled = checkKeyframe.Checked;
            // Keeps one keyframe choice selected, defaulting to selected cameras.
            if (!radioAllCams.Checked && !radioSelectCams.Checked)
                radioSelectCams.Checked = true;
        }

        private void checkLineDock_CheckedChanged(object sender, EventArgs e)
        {
            // The refresh interval applies only while the line is docked.
            lblRefresh.Enabled = lblSec.Enabled = udLineRefresh.Enabled = checkLineDock.Checked;
        }

        private void ckEnableAutoLiveMode_CheckedChanged(object sender, EventArgs e)
        {
            lblSecOfIdleTime.Enabled = udMaxIdleTime.Enabled = ckEnableAutoLiveMode.Checked;
        }
    }
}
