/*
 * Property page that copies a CamViewSettings object into check boxes, numeric fields, radio
 * buttons and a stream-mode drop-down, and copies the edited values back. LoadProperties fills the
 * controls from the settings object, and SaveProperties writes them into that same object. When
 * the page edits defaults, saving also persists them with SaveToRegistry. Times are stored in
 * milliseconds but shown in seconds, so both directions convert, and loading clamps each number
 * into its control's range. Three CheckedChanged handlers keep dependent controls enabled only
 * while their check box is on.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    class ControlGeneral : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// Pairs a StreamMode with its display text; they are properties because DisplayMember and
        /// ValueMember bind by property name.
        /// </summary>
        class LiveStreamModeItem
        {
            public string Description { get; set; }
            public StreamMode StreamMode { get; set; }

            public LiveStreamModeItem( StreamMode mode, string description )
            {
                Description = description;
                StreamMode = mode;
            }
        }

        /// <summary>
        /// List order is the drop-down order; the constructor binds this list as the combo box's
        /// DataSource.
        /// </summary>
        private readonly List<LiveStreamModeItem> LiveStreamModeItems = new List<LiveStreamModeItem>
        {
            new LiveStreamModeItem(StreamMode.AUTO, "Auto"),
            new LiveStreamModeItem(StreamMode.UNICAST, "Unicast UDP"),
            new LiveStreamModeItem(StreamMode.TCP, "TCP"),
            new LiveStreamModeItem(StreamMode.TCP_ACTIVE, "TCP Active")
        };

        private bool showDefaults; // defaults only, no local settings
        private CamViewSettings settings;

        public ControlGeneral(CamViewSettings settings, bool showDefaults, bool showScenario)
        {
            this.showDefaults = showDefaults;
            this.settings = settings;

            // Must run before the binding below, since it creates cbLiveStreamMode and every other
            // control.
            InitializeComponent();

            cbLiveStreamMode.DataSource = LiveStreamModeItems;
            cbLiveStreamMode.DisplayMember = "Description";
            cbLiveStreamMode.ValueMember = "StreamMode";

            // With showDefaults the expression is always false, so the scenario group shows only
            // on a local page that asks for it.
            if (showDefaults)
            {
                gbScenario.Visible = !showDefaults & showScenario;
            }
            else
            {
                gbScenario.Visible = showScenario;
            }
        }

        public void LoadProperties()
        {
            checkSelectAll.Checked = settings.selectAll;
            ckPauseOnJump.Checked = settings.pauseOnTimeJump;

            // NumericUpDown.Value throws outside Minimum..Maximum, so each stored value is clamped
            // first; a skip speed of 20 shows as 15.
            udSkipSpeed.Value = Math.Max(udSkipSpeed.Minimum, Math.Min(udSkipSpeed.Maximum, (decimal)settings.skipSpeed));

            ckSwitchToLiveOnEos.Checked = settings.switchToLiveOnEos;

            checkName.Checked = settings.showCamNames;
            checkTime.Checked = settings.showCamTimes;
            checkState.Checked = settings.showCamModes;
            checkSpeed.Checked = settings.showCamSpeeds;
            checkShowkey.Checked = settings.showCamKeys;
            checkRecording.Checked = settings.showCamRecording;
            checkAnchorMarkers.Checked = settings.anchorMarkers;

            // The three-way keyFrameOnly maps to the check box plus a radio pair. For Off both
            // radios end unchecked, because they are assigned after the check box handler may have
            // checked radioSelectCams.
            checkKeyframe.Checked = settings.keyFrameOnly != CamViewSettings.KeyFrameOnly.Off;
            radioAllCams.Checked = settings.keyFrameOnly == CamViewSettings.KeyFrameOnly.AllCams;
            radioSelectCams.Checked = settings.keyFrameOnly == CamViewSettings.KeyFrameOnly.SelectedCams;

            checkToolbar.Checked = settings.showToolbar;

            checkLineDock.Checked = settings.lineDocked;
            // Milliseconds become seconds with one decimal: 2500 shows as 2.5, clamped to the
            // field's 0.1 to 10 range.
            udRuleDelay.Value = Math.Max(udRuleDelay.Minimum, Math.Min(udRuleDelay.Maximum, settings.ruleDelay / (decimal)1000.0));
            // Integer division, so 15500 ms shows as 15; values outside 10 to 60 seconds are
            // clamped, so 5000 becomes 10.
            udLineRefresh.Value = Math.Max(udLineRefresh.Minimum, Math.Min(udLineRefresh.Maximum, settings.lineRefreshMs / 1000));

            udShiftSmall.Value = Math.Min(udShiftSmall.Maximum, Math.Max(udShiftSmall.Minimum, settings.msPanSmall / (decimal)1000.0));
            udShiftLarge.Value = Math.Min(udShiftLarge.Maximum, Math.Max(udShiftLarge.Minimum, settings.msPanLarge / (decimal)1000.0));

            udMaxIdleTime.Value = Math.Max(udMaxIdleTime.Minimum, Math.Min(udMaxIdleTime.Maximum, settings.maxIdleTimeSec));

            // Assigning SelectedValue selects the list item whose StreamMode matches.
            cbLiveStreamMode.SelectedValue = settings.LiveStreamMode;

            ckRemoveCameras.Checked = settings.confirmRemoveCams;

            // The chained assignment sets the enabled state directly, since ckEnableAutoLiveMode's
            // handler runs only when Checked actually changes.
            lblSecOfIdleTime.Enabled = udMaxIdleTime.Enabled = ckEnableAutoLiveMode.Checked = settings.autoLiveMode;
        }

        public void SaveProperties()
        {
            settings.selectAll = checkSelectAll.Checked;
            settings.pauseOnTimeJump = ckPauseOnJump.Checked;
            settings.skipSpeed = (float)udSkipSpeed.Value;

            settings.switchToLiveOnEos = ckSwitchToLiveOnEos.Checked;

            settings.showCamNames = checkName.Checked;
            settings.showCamTimes = checkTime.Checked;
            settings.showCamModes = checkState.Checked;
            settings.showCamSpeeds = checkSpeed.Checked;
            settings.showCamKeys = checkShowkey.Checked;
            settings.showCamRecording = checkRecording.Checked;
            settings.anchorMarkers = checkAnchorMarkers.Checked;

            // The radios are read only when the check box is on; radioSelectCams is the fallback
            // whenever radioAllCams is off.
            if (!checkKeyframe.Checked) settings.keyFrameOnly = CamViewSettings.KeyFrameOnly.Off;
            else if (radioAllCams.Checked) settings.keyFrameOnly = CamViewSettings.KeyFrameOnly.AllCams;
            else settings.keyFrameOnly = CamViewSettings.KeyFrameOnly.SelectedCams;

            settings.showToolbar = checkToolbar.Checked;

            settings.lineDocked = checkLineDock.Checked;
            // Seconds back to milliseconds: 0.1 becomes 100 and 2.5 becomes 2500.
            settings.ruleDelay = (int)(udRuleDelay.Value * (decimal)1000.0);
            // The field holds whole seconds, so 15 becomes 15000; a loaded 15500 is saved back as
            // 15000.
            settings.lineRefreshMs = ((int)udLineRefresh.Value) * 1000;
            // SelectedValue is null when no item is selected, and AUTO is used then.
            settings.LiveStreamMode = cbLiveStreamMode.SelectedValue != null ? (StreamMode)cbLiveStreamMode.SelectedValue : StreamMode.AUTO;

            // Pan steps use three decimals, so 0.125 s becomes 125 ms.
            settings.msPanSmall = (int)(udShiftSmall.Value * (decimal)1000.0);
            settings.msPanLarge = (int)(udShiftLarge.Value * (decimal)1000.0);

            settings.confirmRemoveCams = ckRemoveCameras.Checked;

            settings.autoLiveMode = ckEnableAutoLiveMode.Checked;
            settings.maxIdleTimeSec = (int)udMaxIdleTime.Value;

            // Only the defaults page persists; otherwise the change stays in the settings object
            // passed to the constructor.
            if (showDefaults)
                settings.SaveToRegistry();
        }

        /// <summary>
        /// Nothing to undo, because the controls write to settings only in SaveProperties.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        /// <summary>
        /// Enables the radio pair along with the check box and makes sure one radio is checked,
        /// choosing radioSelectCams when neither is.
        /// </summary>
        private void checkKeyframe_CheckedChanged(object sender, EventArgs e)
        {
            radioAllCams.Enabled = checkKeyframe.Checked;
            radioSelectCams.Enabled = checkKeyframe.Checked;
            if (!radioAllCams.Checked && !radioSelectCams.Checked)
                radioSelectCams.Checked = true;
        }

        /// <summary>
        /// The refresh interval and its labels are editable only while the line is docked.
        /// </summary>
        private void checkLineDock_CheckedChanged(object sender, EventArgs e)
        {
            lblSec.Enabled = udLineRefresh.Enabled = lblRefresh.Enabled = checkLineDock.Checked;
        }

        private void ckEnableAutoLiveMode_CheckedChanged(object sender, EventArgs e)
        {
            lblSecOfIdleTime.Enabled = udMaxIdleTime.Enabled = ckEnableAutoLiveMode.Checked;

        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the components container when disposing, then lets the base class dispose the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies localized resources, sets each numeric range and wires the
        /// three CheckedChanged handlers, with layout suspended until all are added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlGeneral));
            this.gbInteraction = new System.Windows.Forms.GroupBox();
            this.ckPauseOnJump = new System.Windows.Forms.CheckBox();
            this.ckSwitchToLiveOnEos = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.udSkipSpeed = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.lblSec = new System.Windows.Forms.Label();
            this.radioSelectCams = new System.Windows.Forms.RadioButton();
            this.udLineRefresh = new System.Windows.Forms.NumericUpDown();
            this.checkKeyframe = new System.Windows.Forms.CheckBox();
            this.lblRefresh = new System.Windows.Forms.Label();
            this.checkSelectAll = new System.Windows.Forms.CheckBox();
            this.radioAllCams = new System.Windows.Forms.RadioButton();
            this.checkLineDock = new System.Windows.Forms.CheckBox();
            this.checkTime = new System.Windows.Forms.CheckBox();
            this.checkState = new System.Windows.Forms.CheckBox();
            this.checkName = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkRecording = new System.Windows.Forms.CheckBox();
            this.checkShowkey = new System.Windows.Forms.CheckBox();
            this.checkSpeed = new System.Windows.Forms.CheckBox();
            this.gbScenario = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.udRuleDelay = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.gbMisc = new System.Windows.Forms.GroupBox();
            this.checkAnchorMarkers = new System.Windows.Forms.CheckBox();
            this.udShiftLarge = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.udShiftSmall = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.checkToolbar = new System.Windows.Forms.CheckBox();
            this.gbLive = new System.Windows.Forms.GroupBox();
            this.lblSecOfIdleTime = new System.Windows.Forms.Label();
            this.udMaxIdleTime = new System.Windows.Forms.NumericUpDown();
            this.ckEnableAutoLiveMode = new System.Windows.Forms.CheckBox();
            this.cbLiveStreamMode = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.gbNotifications = new System.Windows.Forms.GroupBox();
            this.ckRemoveCameras = new System.Windows.Forms.CheckBox();
            this.gbInteraction.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udSkipSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLineRefresh)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.gbScenario.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udRuleDelay)).BeginInit();
            this.gbMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udShiftLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udShiftSmall)).BeginInit();
            this.gbLive.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udMaxIdleTime)).BeginInit();
            this.gbNotifications.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbInteraction
            // 
            resources.ApplyResources(this.gbInteraction, "gbInteraction");
            this.gbInteraction.Controls.Add(this.ckPauseOnJump);
            this.gbInteraction.Controls.Add(this.ckSwitchToLiveOnEos);
            this.gbInteraction.Controls.Add(this.label5);
            this.gbInteraction.Controls.Add(this.udSkipSpeed);
            this.gbInteraction.Controls.Add(this.label4);
            this.gbInteraction.Name = "gbInteraction";
            this.gbInteraction.TabStop = false;
            // 
            // ckPauseOnJump
            // 
            resources.ApplyResources(this.ckPauseOnJump, "ckPauseOnJump");
            this.ckPauseOnJump.Checked = true;
            this.ckPauseOnJump.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckPauseOnJump.Name = "ckPauseOnJump";
            this.ckPauseOnJump.UseVisualStyleBackColor = true;
            // 
            // ckSwitchToLiveOnEos
            // 
            resources.ApplyResources(this.ckSwitchToLiveOnEos, "ckSwitchToLiveOnEos");
            this.ckSwitchToLiveOnEos.Name = "ckSwitchToLiveOnEos";
            this.ckSwitchToLiveOnEos.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // udSkipSpeed
            // 
            resources.ApplyResources(this.udSkipSpeed, "udSkipSpeed");
            this.udSkipSpeed.Maximum = new decimal(new int[] { 15, 0, 0, 0 });
            this.udSkipSpeed.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.udSkipSpeed.Name = "udSkipSpeed";
            this.udSkipSpeed.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // lblSec
            // 
            resources.ApplyResources(this.lblSec, "lblSec");
            this.lblSec.Name = "lblSec";
            // 
            // radioSelectCams
            // 
            resources.ApplyResources(this.radioSelectCams, "radioSelectCams");
            this.radioSelectCams.Name = "radioSelectCams";
            this.radioSelectCams.UseVisualStyleBackColor = true;
            // 
            // udLineRefresh
            // 
            resources.ApplyResources(this.udLineRefresh, "udLineRefresh");
            this.udLineRefresh.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.udLineRefresh.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.udLineRefresh.Name = "udLineRefresh";
            this.udLineRefresh.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // checkKeyframe
            // 
            resources.ApplyResources(this.checkKeyframe, "checkKeyframe");
            this.checkKeyframe.Name = "checkKeyframe";
            this.checkKeyframe.UseVisualStyleBackColor = true;
            this.checkKeyframe.CheckedChanged += new System.EventHandler(this.checkKeyframe_CheckedChanged);
            // 
            // lblRefresh
            // 
            resources.ApplyResources(this.lblRefresh, "lblRefresh");
            this.lblRefresh.Name = "lblRefresh";
            // 
            // checkSelectAll
            // 
            resources.ApplyResources(this.checkSelectAll, "checkSelectAll");
            this.checkSelectAll.Name = "checkSelectAll";
            this.checkSelectAll.UseVisualStyleBackColor = true;
            // 
            // radioAllCams
            // 
            resources.ApplyResources(this.radioAllCams, "radioAllCams");
            this.radioAllCams.Name = "radioAllCams";
            this.radioAllCams.UseVisualStyleBackColor = true;
            // 
            // checkLineDock
            // 
            resources.ApplyResources(this.checkLineDock, "checkLineDock");
            this.checkLineDock.Name = "checkLineDock";
            this.checkLineDock.UseVisualStyleBackColor = true;
            this.checkLineDock.CheckedChanged += new System.EventHandler(this.checkLineDock_CheckedChanged);
            // 
            // checkTime
            // 
            resources.ApplyResources(this.checkTime, "checkTime");
            this.checkTime.Name = "checkTime";
            this.checkTime.UseVisualStyleBackColor = true;
            // 
            // checkState
            // 
            resources.ApplyResources(this.checkState, "checkState");
            this.checkState.Name = "checkState";
            this.checkState.UseVisualStyleBackColor = true;
            // 
            // checkName
            // 
            resources.ApplyResources(this.checkName, "checkName");
            this.checkName.Name = "checkName";
            this.checkName.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.checkRecording);
            this.groupBox2.Controls.Add(this.checkShowkey);
            this.groupBox2.Controls.Add(this.checkSpeed);
            this.groupBox2.Controls.Add(this.checkTime);
            this.groupBox2.Controls.Add(this.checkName);
            this.groupBox2.Controls.Add(this.checkState);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // checkRecording
            // 
            resources.ApplyResources(this.checkRecording, "checkRecording");
            this.checkRecording.Name = "checkRecording";
            this.checkRecording.UseVisualStyleBackColor = true;
            // 
            // checkShowkey
            // 
            resources.ApplyResources(this.checkShowkey, "checkShowkey");
            this.checkShowkey.Name = "checkShowkey";
            this.checkShowkey.UseVisualStyleBackColor = true;
            // 
            // checkSpeed
            // 
            resources.ApplyResources(this.checkSpeed, "checkSpeed");
            this.checkSpeed.Name = "checkSpeed";
            this.checkSpeed.UseVisualStyleBackColor = true;
            // 
            // gbScenario
            // 
            resources.ApplyResources(this.gbScenario, "gbScenario");
            this.gbScenario.Controls.Add(this.label6);
            this.gbScenario.Controls.Add(this.udRuleDelay);
            this.gbScenario.Controls.Add(this.label7);
            this.gbScenario.Name = "gbScenario";
            this.gbScenario.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // udRuleDelay
            // 
            this.udRuleDelay.DecimalPlaces = 1;
            this.udRuleDelay.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.udRuleDelay, "udRuleDelay");
            this.udRuleDelay.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.udRuleDelay.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            this.udRuleDelay.Name = "udRuleDelay";
            this.udRuleDelay.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // gbMisc
            // 
            resources.ApplyResources(this.gbMisc, "gbMisc");
            this.gbMisc.Controls.Add(this.checkAnchorMarkers);
            this.gbMisc.Controls.Add(this.udShiftLarge);
            this.gbMisc.Controls.Add(this.label9);
            this.gbMisc.Controls.Add(this.label10);
            this.gbMisc.Controls.Add(this.label3);
            this.gbMisc.Controls.Add(this.udShiftSmall);
            this.gbMisc.Controls.Add(this.label2);
            this.gbMisc.Controls.Add(this.checkToolbar);
            this.gbMisc.Controls.Add(this.checkSelectAll);
            this.gbMisc.Controls.Add(this.checkLineDock);
            this.gbMisc.Controls.Add(this.lblSec);
            this.gbMisc.Controls.Add(this.radioAllCams);
            this.gbMisc.Controls.Add(this.lblRefresh);
            this.gbMisc.Controls.Add(this.radioSelectCams);
            this.gbMisc.Controls.Add(this.checkKeyframe);
            this.gbMisc.Controls.Add(this.udLineRefresh);
            this.gbMisc.Name = "gbMisc";
            this.gbMisc.TabStop = false;
            // 
            // checkAnchorMarkers
            // 
            resources.ApplyResources(this.checkAnchorMarkers, "checkAnchorMarkers");
            this.checkAnchorMarkers.Name = "checkAnchorMarkers";
            this.checkAnchorMarkers.UseVisualStyleBackColor = true;
            // 
            // udShiftLarge
            // 
            this.udShiftLarge.DecimalPlaces = 3;
            this.udShiftLarge.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
            resources.ApplyResources(this.udShiftLarge, "udShiftLarge");
            this.udShiftLarge.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udShiftLarge.Name = "udShiftLarge";
            this.udShiftLarge.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // udShiftSmall
            // 
            this.udShiftSmall.DecimalPlaces = 3;
            this.udShiftSmall.Increment = new decimal(new int[] { 5, 0, 0, 131072 });
            resources.ApplyResources(this.udShiftSmall, "udShiftSmall");
            this.udShiftSmall.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
            this.udShiftSmall.Name = "udShiftSmall";
            this.udShiftSmall.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkToolbar
            // 
            resources.ApplyResources(this.checkToolbar, "checkToolbar");
            this.checkToolbar.Name = "checkToolbar";
            this.checkToolbar.UseVisualStyleBackColor = true;
            // 
            // gbLive
            // 
            resources.ApplyResources(this.gbLive, "gbLive");
            this.gbLive.Controls.Add(this.lblSecOfIdleTime);
            this.gbLive.Controls.Add(this.udMaxIdleTime);
            this.gbLive.Controls.Add(this.ckEnableAutoLiveMode);
            this.gbLive.Controls.Add(this.cbLiveStreamMode);
            this.gbLive.Controls.Add(this.label8);
            this.gbLive.Name = "gbLive";
            this.gbLive.TabStop = false;
            // 
            // lblSecOfIdleTime
            // 
            resources.ApplyResources(this.lblSecOfIdleTime, "lblSecOfIdleTime");
            this.lblSecOfIdleTime.Name = "lblSecOfIdleTime";
            // 
            // udMaxIdleTime
            // 
            resources.ApplyResources(this.udMaxIdleTime, "udMaxIdleTime");
            this.udMaxIdleTime.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.udMaxIdleTime.Name = "udMaxIdleTime";
            this.udMaxIdleTime.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // ckEnableAutoLiveMode
            // 
            resources.ApplyResources(this.ckEnableAutoLiveMode, "ckEnableAutoLiveMode");
            this.ckEnableAutoLiveMode.Name = "ckEnableAutoLiveMode";
            this.ckEnableAutoLiveMode.UseVisualStyleBackColor = true;
            this.ckEnableAutoLiveMode.CheckedChanged += new System.EventHandler(this.ckEnableAutoLiveMode_CheckedChanged);
            // 
            // cbLiveStreamMode
            // 
            this.cbLiveStreamMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLiveStreamMode.FormattingEnabled = true;
            resources.ApplyResources(this.cbLiveStreamMode, "cbLiveStreamMode");
            this.cbLiveStreamMode.Name = "cbLiveStreamMode";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // gbNotifications
            // 
            resources.ApplyResources(this.gbNotifications, "gbNotifications");
            this.gbNotifications.Controls.Add(this.ckRemoveCameras);
            this.gbNotifications.Name = "gbNotifications";
            this.gbNotifications.TabStop = false;
            // 
            // ckRemoveCameras
            // 
            resources.ApplyResources(this.ckRemoveCameras, "ckRemoveCameras");
            this.ckRemoveCameras.Name = "ckRemoveCameras";
            this.ckRemoveCameras.UseVisualStyleBackColor = true;
            // 
            // ControlGeneral
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbNotifications);
            this.Controls.Add(this.gbLive);
            this.Controls.Add(this.gbMisc);
            this.Controls.Add(this.gbScenario);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gbInteraction);
            this.Name = "ControlGeneral";
            this.gbInteraction.ResumeLayout(false);
            this.gbInteraction.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udSkipSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLineRefresh)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.gbScenario.ResumeLayout(false);
            this.gbScenario.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udRuleDelay)).EndInit();
            this.gbMisc.ResumeLayout(false);
            this.gbMisc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udShiftLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udShiftSmall)).EndInit();
            this.gbLive.ResumeLayout(false);
            this.gbLive.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udMaxIdleTime)).EndInit();
            this.gbNotifications.ResumeLayout(false);
            this.gbNotifications.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Designer-created controls, assigned only in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.GroupBox gbInteraction;
        private System.Windows.Forms.RadioButton radioSelectCams;
        private System.Windows.Forms.CheckBox checkKeyframe;
        private System.Windows.Forms.RadioButton radioAllCams;
        private System.Windows.Forms.CheckBox checkTime;
        private System.Windows.Forms.CheckBox checkState;
        private System.Windows.Forms.CheckBox checkName;
        private System.Windows.Forms.CheckBox checkSelectAll;
        private System.Windows.Forms.CheckBox checkLineDock;
        private System.Windows.Forms.NumericUpDown udLineRefresh;
        private System.Windows.Forms.Label lblRefresh;
        private System.Windows.Forms.Label lblSec;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown udSkipSpeed;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkShowkey;
        private System.Windows.Forms.CheckBox checkSpeed;
        private System.Windows.Forms.GroupBox gbScenario;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown udRuleDelay;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox gbMisc;
        private System.Windows.Forms.GroupBox gbLive;
        private System.Windows.Forms.ComboBox cbLiveStreamMode;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox checkToolbar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown udShiftSmall;
        private System.Windows.Forms.NumericUpDown udShiftLarge;
        private System.Windows.Forms.CheckBox checkRecording;
        private System.Windows.Forms.CheckBox checkAnchorMarkers;
        private System.Windows.Forms.CheckBox ckSwitchToLiveOnEos;
        private System.Windows.Forms.GroupBox gbNotifications;
        private System.Windows.Forms.CheckBox ckRemoveCameras;
        private System.Windows.Forms.CheckBox ckPauseOnJump;
        private System.Windows.Forms.Label lblSecOfIdleTime;
        private System.Windows.Forms.NumericUpDown udMaxIdleTime;
        private System.Windows.Forms.CheckBox ckEnableAutoLiveMode;
    }
}
