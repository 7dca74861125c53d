/*
 * A modal dialog for editing an ActionSettings, choosing between live, offset and trigger modes.
 * The constructor creates custom controls and swaps them into the placeholder controls that
 * InitializeComponent built. The Settings getter reads all controls, using Trigger and
 * CurrentMode, and its setter writes values back into them. The radio handlers enable or disable
 * the groups that suit each mode, and btnOk_Click keeps the dialog open when trigger-mode channels
 * are invalid. The speed text box and the slider update each other, with a flag that stops the two
 * handlers from re-entering.
 */
using System;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;
using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    partial class FormAction : BaseQualeliaDxForm
    {
        /// <summary>
        /// Service from the host that classifies channel ids by ChannelType. It decides whether the
        /// threshold box is enabled and whether OK is accepted.
        /// </summary>
        private IChannelIdParser idParser;
        private SpeedSliderControl speedSlider;
        private FormattedNumericUpDown udValue;
        private ChannelTreeCombobox comboSignal;
        private ChannelTreeCombobox comboOffsetSignal;
        /// <summary>
        /// Set while txtSpeed_EditValueChanged runs, so that its own write to txtSpeed.EditValue
        /// does not re-enter the handler.
        /// </summary>
        bool bIgnoreSpeedChanges = false;

        public FormAction(IViewHost3 host)
        {
            this.InitializeComponent();
            idParser = (IChannelIdParser)host.GetService(typeof(IChannelIdParser));

            // The threshold box allows the full decimal range. The Trigger setter clamps incoming
            // values into this range.
            udValue = new FormattedNumericUpDown();
            udValue.Minimum = decimal.MinValue;
            udValue.Maximum = decimal.MaxValue;

            comboSignal = new ChannelTreeCombobox(host);
            comboSignal.Tree.Filter = ChannelTreeFilter.VisibleAndAnalog;
            comboSignal.Tree.AfterSelectionChanged += new EventHandler(comboSignal_SelectionChanged);
            comboSignal.MultiSource = true;

            comboOffsetSignal = new ChannelTreeCombobox(host);
            comboOffsetSignal.Tree.Filter = ChannelTreeFilter.TimeChannel;
            comboOffsetSignal.Enabled = false;

            speedSlider = new SpeedSliderControl();
            speedSlider.ShowToolTip = false;
            speedSlider.OnSpeedChanged += speedSlider_OnSpeedChanged;
            // The slider goes into table column 0, beside txtSpeed, which the designer placed in
            // column 1.
            DevExpress.XtraLayout.LayoutControlItem layoutControlItemSlider = lcReplay.Root.AddItem();
            layoutControlItemSlider.Control = speedSlider;
            layoutControlItemSlider.OptionsTableLayoutItem.RowIndex = 0;
            layoutControlItemSlider.OptionsTableLayoutItem.ColumnIndex = 0;
            layoutControlItemSlider.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            layoutControlItemSlider.TextVisible = false;

            // Replace copies the placeholder's bounds, anchor and tab index, adds the new control
            // to the same parent and disposes the placeholder. It needs InitializeComponent to
            // have run first, so that each placeholder already has a parent.
            Replace(comboOffsetSignal, comboOffsetTemp);

            Replace(udValue, udTemp);

            Replace(comboSignal, comboTemp);
            comboSignal.ChannelId = "";

            // comboEdge holds three resource items. Index 0 maps to Flank value 1 through the +1
            // in the Trigger getter.
            comboEdge.SelectedIndex = 0;
            udValue.Value = 0;

            // Called directly because the designer leaves ckReturnToLive unchecked and raises no
            // event. This syncs numBackToLiveTime and lbSecDur with that unchecked state.
            ckReturnToLive_CheckedChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// When neither Live nor Offset is checked, including when no radio is checked, the mode
        /// reads as Trigger.
        /// </summary>
        ActionMode CurrentMode
        {
            get
            {
                ActionMode mode;
                if (radioLive.Checked)
                    mode = ActionMode.Live;
                else if (radioOffset.Checked)
                    mode = ActionMode.Offset;
                else mode = ActionMode.Trigger;
                return mode;
            }
            set
            {
                // Each change to Checked raises the matching CheckedChanged handler, which updates
                // which groups are enabled.
                radioLive.Checked = (value == ActionMode.Live);
                radioOffset.Checked = (value == ActionMode.Offset);
                radioTrigger.Checked = (value == ActionMode.Trigger);
            }
        }

        TriggerSettings Trigger
        {
            get
            {
                TriggerSettings settings = new TriggerSettings();
                settings.Name = tbName.Text;
                settings.Id = comboSignal.ChannelId;
                // The Flank value is the edge index plus one, so index 2 gives Flank 3. The setter
                // subtracts one again.
                settings.Flank = (Flank)(comboEdge.SelectedIndex + 1);
                // For a channel that is not analog, NaN is stored instead of the threshold.
                settings.Value = this.idParser.GetChannelType(settings.Id) == ChannelType.Analog ? decimal.ToDouble(udValue.Value) : double.NaN;
                // The three boxes add up to one span: 1 h, 2 min and 3 s give 3723 seconds.
                settings.Offset = TimeSpan.FromHours(decimal.ToDouble(udHoures.Value));
                settings.Offset += TimeSpan.FromMinutes(decimal.ToDouble(udMinutes.Value));
                settings.Offset += TimeSpan.FromSeconds(decimal.ToDouble(udSeconds.Value));
                settings.UseStaticOffset = ckOffset.Checked;
                settings.OffsetID = comboOffsetSignal.ChannelId;
                return settings;
            }
            set
            {
                tbName.Text = value.Name;
                comboSignal.ChannelId = value.Id;
                comboEdge.SelectedIndex = (int)value.Flank - 1;
                udValue.Enabled = (this.idParser.GetChannelType(value.Id) == ChannelType.Analog);
                // The threshold box is fed from value.IsAnalog, while its enabled state comes from
                // the channel type the parser reports.
                udValue.Value = value.IsAnalog ? Math.Min(udValue.Maximum, Math.Max(udValue.Minimum, new decimal(value.Value))) : 0;
                TimeSpan offsetTime = value.Offset;
                // Hours are the floor of TotalHours, capped at the box maximum of 24. For example,
                // 1:30:45 fills 1, 30 and 45. Fractions of a second are dropped.
                udHoures.Value = Math.Floor(Math.Min(udHoures.Maximum, Math.Max(udHoures.Minimum, new decimal(offsetTime.TotalHours))));
                udMinutes.Value = Math.Min(udMinutes.Maximum, Math.Max(udMinutes.Minimum, new decimal(offsetTime.Minutes)));
                udSeconds.Value = Math.Min(udSeconds.Maximum, Math.Max(udSeconds.Minimum, offsetTime.Seconds));
                ckOffset.Checked = value.UseStaticOffset;
                comboOffsetSignal.ChannelId = value.OffsetID;
            }
        }

        public ActionSettings Settings
        {
            get
            {
                ActionSettings settings = new ActionSettings();
                settings.Trigger = this.Trigger;              
                settings.Mode = CurrentMode;
                settings.Speed = speedSlider.Speed;
                // A BackToLiveTime of 0 stands for an unchecked box. The setter checks the box
                // only for values above 0.
                settings.BackToLiveTime = this.ckReturnToLive.Checked ? decimal.ToInt32(this.numBackToLiveTime.Value) : 0;
                settings.Offset = TimeSpan.FromHours(decimal.ToDouble(udHoures.Value));
                settings.Offset += TimeSpan.FromMinutes(decimal.ToDouble(udMinutes.Value));
                settings.Offset += TimeSpan.FromSeconds(decimal.ToDouble(udSeconds.Value));
                // The action offset has a floor of 2 seconds, so 0:00:01 becomes 0:00:02.
                // Trigger.Offset is read from the same boxes without this floor.
                if (settings.Offset < TimeSpan.FromSeconds(2))
                {
                    settings.Offset = TimeSpan.FromSeconds(2);
                }
                    
                return settings;
            }
            set
            {
                // The same 2-second floor applies when loading, before the value is split into the
                // three boxes.
                TimeSpan offsetTime = (value.Offset < TimeSpan.FromSeconds(2)) ?
                    TimeSpan.FromSeconds(2) : value.Offset;

                udHoures.Value = Math.Floor(Math.Min(udHoures.Maximum, Math.Max(udHoures.Minimum, new decimal(offsetTime.TotalHours))));
                udMinutes.Value = Math.Min(udMinutes.Maximum, Math.Max(udMinutes.Minimum, new decimal(offsetTime.Minutes)));
                udSeconds.Value = Math.Min(udSeconds.Maximum, Math.Max(udSeconds.Minimum, offsetTime.Seconds));
                // The mode is set before Trigger. The radio handlers can force ckOffset on or
                // change udValue.Enabled, and the Trigger setter then overwrites both. The Trigger
                // setter also refills the hour, minute and second boxes from value.Trigger.Offset,
                // which replaces the values just written from value.Offset.
                CurrentMode = value.Mode;
                this.Trigger = value.Trigger;
                this.numBackToLiveTime.Value = value.BackToLiveTime;
                // This only ever checks the box, never unchecks it, so a zero keeps the current
                // state.
                if (this.numBackToLiveTime.Value > 0)
                {
                    this.ckReturnToLive.Checked = true;
                }
                // Writing EditValue raises txtSpeed_EditValueChanged, which moves the slider to
                // match.
                this.txtSpeed.EditValue = (Object)value.Speed;
            }
        }

        /// <summary>
        /// Live mode disables every group and forbids zero speed. If zero had been allowed, the
        /// text handler runs again so the slider re-applies the current speed under the new rule.
        /// </summary>
        private void radioLive_CheckedChanged(object sender, EventArgs e)
        {
            if (radioLive.Checked)
            {
                gbOffset.Enabled = false;
                gbReplay.Enabled = speedSlider.Enabled = false;
                gbTrigger.Enabled = false;
                udValue.Enabled = false;
                gbDuration.Enabled = false;
                ckOffset.Enabled = false;
                if (speedSlider.AllowZero)
                {
                    speedSlider.AllowZero = false;
                    this.txtSpeed_EditValueChanged(sender, e);
                }
                else
                {
                    speedSlider.AllowZero = false;
                }
            }
        }

        private void radioOffset_CheckedChanged(object sender, EventArgs e)
        {
            if (radioOffset.Checked)
            {
                gbOffset.Enabled = true;
                gbReplay.Enabled = speedSlider.Enabled = true;
                gbTrigger.Enabled = false;
                gbDuration.Enabled = true;
                // Offset mode forces a static offset and locks the box. Through
                // ckOffset_CheckedChanged this enables the time boxes and disables the offset
                // signal combo.
                ckOffset.Enabled = false;
                ckOffset.Checked = true;
                speedSlider.AllowZero = true;
            }
        }

        private void radioTriggered_CheckedChanged(object sender, EventArgs e)
        {
            if (radioTrigger.Checked)
            {
                gbOffset.Enabled = true;
                gbReplay.Enabled = speedSlider.Enabled = true;
                gbTrigger.Enabled = true;
                gbDuration.Enabled = true;
                ckOffset.Enabled = true;
                // The threshold box is enabled only when the chosen trigger channel is analog.
                udValue.Enabled = (idParser.GetChannelType(comboSignal.ChannelId) == ChannelType.Analog);
                speedSlider.AllowZero = true;
            }
        }

        private void comboSignal_SelectionChanged(object sender, EventArgs e)
        {
            udValue.Enabled = (idParser.GetChannelType(comboSignal.ChannelId) == ChannelType.Analog);
        }

        /// <summary>
        /// Only trigger mode is checked here. With no static offset, the offset channel must be
        /// Analog or Time. The trigger channel must be Analog, Event, Time or String. On failure,
        /// setting DialogResult to None overrides btnOk's OK result, so the dialog stays open and
        /// focus moves to the faulty combo.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (CurrentMode == ActionMode.Trigger)
            {
                if (!ckOffset.Checked)
                {
                    ChannelType t = idParser.GetChannelType(comboOffsetSignal.ChannelId);
                    if (t != ChannelType.Analog && t != ChannelType.Time)
                    {
                        MessageBox.Show(this, Properties.Resources.OffsetMsgText, Properties.Resources.InvalidSignal, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.None;
                        comboOffsetSignal.Focus();
                        return;
                    }
                }
                ChannelType t2 = idParser.GetChannelType(comboSignal.ChannelId);
                if (t2 != ChannelType.Analog && t2 != ChannelType.Event && t2 != ChannelType.Time && t2 != ChannelType.String)
                {
                    MessageBox.Show(this, Properties.Resources.TriggerMsgText, Properties.Resources.InvalidSignal, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.None;
                    comboSignal.Focus();
                    return;
                }
            }
        }

        private void ckReturnToLive_CheckedChanged(object sender, EventArgs e)
        {
            this.numBackToLiveTime.Enabled = this.ckReturnToLive.Checked;
            this.lbSecDur.Enabled = this.ckReturnToLive.Checked;
        }

        private void speedSlider_OnSpeedChanged(double oldSpeed, double newSpeed)
        {
            this.txtSpeed.EditValue = (Object)newSpeed;        
        }

        private void ckOffset_CheckedChanged(object sender, EventArgs e)
        {
            // When checked, the offset comes from the time boxes. When unchecked, it comes from
            // the offset signal combo.
            this.udHoures.Enabled = this.udMinutes.Enabled = this.udSeconds.Enabled = ckOffset.Checked;
            this.comboOffsetSignal.Enabled = !ckOffset.Checked;
        }

        private void txtSpeed_EditValueChanged(object sender, EventArgs e)
        {
            if (bIgnoreSpeedChanges)
                return;

            bIgnoreSpeedChanges = true;

            double newSpeed;
            // Text that does not parse leaves the slider untouched and nothing is written back.
            if (double.TryParse(this.txtSpeed.Text, out newSpeed))
            {
                speedSlider.SetSpeed(newSpeed);
            
                // When zero speed is not allowed, the slider steps down and back up, unless it
                // already sits at the negative maximum speed.
                if (speedSlider.Speed != (speedSlider.MaxSpeed * -1) && !speedSlider.AllowZero)
                {
                    speedSlider.Decrease();
                    speedSlider.Increase();
                }

                // The speed the slider actually accepted is written back to the text. The flag
                // keeps this write from re-entering the handler.
                this.txtSpeed.EditValue = (Object)speedSlider.Speed;
            }

            bIgnoreSpeedChanges = false;
        }       
    }
}
