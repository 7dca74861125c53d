/*
 * Wraps a DevExpress DateEdit as a fixed-size date-and-time picker, hosted in a tool strip through
 * TimePickerStrip. Its own ValueChanged is raised on edit-value changes and also when the popup is
 * accepted with the date already shown. The focus and digit-input calls of
 * IDatetimePickerCommander are handed to a TimePickerCommander built with this control.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;

namespace qualelia.View.velveNor
{
    [ToolboxItem(false)]
    internal class TimePicker : DateEdit, IDatetimePickerCommander    {
        private TimePickerCommander commander;

        /// <summary>
        /// A public delegate field rather than an event. It is invoked from the EditValueChanged
        /// handler and from OnCloseUp.
        /// </summary>
        public EventHandler ValueChanged;

        public TimePicker()
        {
            MinimumSize = new System.Drawing.Size(150, 20);
            MaximumSize = new System.Drawing.Size(150, 20);

            Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            Properties.DisplayFormat.FormatString = Formats.DateTimeFormat;
            Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            Properties.EditMask = "G";
            Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            Properties.CloseUp += OnCloseUp;
            Properties.ButtonClick += OnButtonClick;
            Properties.ValidateOnEnterKey = true;
            DrawItem += OnDrawItem;

            this.EditValueChanged +=
                delegate(object o, EventArgs e)
                {
                    if (ValueChanged != null)
                        ValueChanged(o, e);
                };

            Font = new System.Drawing.Font("Arial", 8);

            this.commander = new TimePickerCommander(this, SetFocus, () => { });
        }

        /// <summary>
        /// When the selection runs to the last character, the caret wraps to position 0 and the
        /// method returns false. Otherwise it returns true.
        /// </summary>
        private bool SetFocus()
        {
            if (this.SelectionStart + this.SelectionLength == this.Text.Length)
            {
                this.SelectionStart = 0;
                return false;
            }
            else
                return true;
        }

        private void OnCloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            if (!e.AcceptValue)
                return;
            DateEdit edit = sender as DateEdit;
            // Raises ValueChanged only when the accepted date equals the current EditValue. Other
            // changes are left to the handler attached to EditValueChanged.
            if (edit != null && edit.EditValue is DateTime && e.Value is DateTime && (DateTime)(object)edit.EditValue == (DateTime)(object)e.Value)
            {
                if (ValueChanged != null)
                    ValueChanged(sender, EventArgs.Empty);
            }
        }

        private void OnButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Reacts only to the Combo button added in the constructor and validates the current
            // text.
            if (e.Button == null || e.Button.Kind != DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
                return;
            DateEdit edit = sender as DateEdit;
            if (edit == null)
                return;
            edit.DoValidate();
        }

        private void OnDrawItem(object sender, DevExpress.XtraEditors.Calendar.CustomDrawDayNumberCellEventArgs e)
        {
            // Recolours only normal, active Saturday cells other than today in black. All other
            // cells keep the default styling.
            if (!(e.Date.DayOfWeek == DayOfWeek.Saturday) || e.Inactive || e.State != DevExpress.Utils.Drawing.ObjectState.Normal)
                return;
            DateTime today = DateTime.Today;
            if (e.Date.DayOfYear == today.DayOfYear && e.Date.Year == today.Year)
                return;
            e.Style.ForeColor = System.Drawing.Color.Black;
        }

        public void FocusNextPickerPart()
        {
            commander.FocusNextPickerPart();
        }

        public void SendKeyboardInputToPicker(int number)
        {
            commander.SendKeyboardInputToPicker(number);
        }

        public void ProcessNewValue()
        {
            commander.ProcessNewValue();
        }
    }

    [ToolboxItem(false)]
    class TimePickerStrip : ToolStripControlHost
    {
        TimePicker timePicker;

        public TimePickerStrip()
            : base(new TimePicker())
        {
            // The parameterless form creates its own picker and recovers it from base.Control.
            this.timePicker = (TimePicker)base.Control;
        }

        public TimePickerStrip(TimePicker timePicker)
            : base(timePicker)
        {
            this.timePicker = timePicker;
        }

        /// <summary>
        /// Hides the base Control property with the typed picker.
        /// </summary>
        public TimePicker Control
        {
            get { return this.timePicker; }
        }
    }
}
