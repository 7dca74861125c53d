// Commanders the camera view drives its toolbar and ribbon controls through (qualelia.CaptureCAM):
// drop-down menus with dynamic items, the speed slider and the time picker.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Holds the state objects and small controllers the view uses to drive ribbon and toolbar
    /// controls. DynamicDropDownItem values describe drop-down entries keyed by Tag, and an
    /// IDynamicDropDownCommander applies, finds, updates and removes them. Update and Equals
    /// together let a caller push a new caption or selection state onto an existing entry and tell
    /// whether anything changed. ISpeedCommander stands for the speed control the provider creates
    /// from a speed slider. TimePickerCommander plays keystrokes into a date/time picker: each call
    /// first resolves and focuses the control, then sends a digit, a move to the next part or
    /// Enter, and only after Enter calls the owner's value callback.
    /// </summary>
    public enum DynamicDropDownItemAction
    {
        Add,
        Remove,
    }

    /// <summary>
    /// One entry of a dynamic drop-down, identified by its Tag. A click raises the handler with the
    /// item itself as sender.
    /// </summary>
    public class DynamicDropDownItem
    {
        /// <summary>
        /// Null when the item was made with the state-only constructor, in which case
        /// RaiseItemClick does nothing.
        /// </summary>
        private EventHandler itemClick;

        public object Tag { get; private set; }
        public int BarItemId { get; private set; }
        public string Caption { get; set; }
        public CamviewRibbonButtonImageIndex ImageIndex { get; set; }
        public bool MarkAsSelected { get; set; }
        public bool CanBeSelected { get; set; }

        public DynamicDropDownItem(object tag, int barItemId, string caption, EventHandler onClick, CamviewRibbonButtonImageIndex imageIndex)
        {
            Tag = tag;
            BarItemId = barItemId;
            Caption = caption;
            itemClick = onClick;
            ImageIndex = imageIndex;
        }

        public DynamicDropDownItem(object tag, int barItemId, string caption, EventHandler onClick)
            : this(tag, barItemId, caption, onClick, CamviewRibbonButtonImageIndex.None)
        {
        }

        /// <summary>
        /// An item carrying only the state to update an existing item with (see Update).
        /// </summary>
        public DynamicDropDownItem(object tag, int barItemId, string caption, bool markAsSelected, bool canBeSelected)
            : this(tag, barItemId, caption, null, CamviewRibbonButtonImageIndex.None)
        {
            MarkAsSelected = markAsSelected;
            CanBeSelected = canBeSelected;
        }

        public void RaiseItemClick()
        {
            // Copies the delegate first, so the null check and the call use the same value.
            var handler = itemClick;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes over the shown state of refItem; tag and click handler stay.
        /// </summary>
        public void Update(DynamicDropDownItem refItem)
        {
            if (refItem == null)
                return;
            // These are the fields Equals compares besides Tag, so after Update an item with the
            // same Tag equals refItem; BarItemId and ImageIndex are not taken over.
            Caption = refItem.Caption;
            MarkAsSelected = refItem.MarkAsSelected;
            CanBeSelected = refItem.CanBeSelected;
        }

        /// <summary>
        /// Equality ignores BarItemId, ImageIndex and the click handler, so two items with the same
        /// tag, caption and flags are equal even when they have different handlers.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DynamicDropDownItem;
            if (other == null)
                return false;
            return Equals(Tag, other.Tag)
                && Caption == other.Caption
                && MarkAsSelected == other.MarkAsSelected
                && CanBeSelected == other.CanBeSelected;
        }

        /// <summary>
        /// Hashes only Tag, which equal items always share, so the hash stays consistent with
        /// Equals; a null Tag hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Tag == null ? 0 : Tag.GetHashCode();
        }
    }

    public interface IDynamicDropDownCommander
    {
        List<DynamicDropDownItem> AllItems { get; }
        void ApplyItems(DynamicDropDownItem[] items);
        bool Exists(object tag);
        bool Exists(object tag, out DynamicDropDownItem item);
        bool UpdateItem(object tag, DynamicDropDownItem refItem);
        void RemoveItem(object tag);
        void RefreshVisuals();
    }

    public interface ISpeedCommander
    {
        double Speed { get; }
        double MaxSpeed { get; }
        bool Enabled { get; }
        void ChangeSpeed(double fraction, bool bForward);
        bool Increase();
        bool Decrease();
        void SetSpeed(double speed);
        void DetachEvents();
    }

    public interface ISpeedCommanderWithZero : ISpeedCommander
    {
        bool AllowZero { get; set; }
    }

    public interface IDatetimePickerCommander
    {
        void FocusNextPickerPart();
        void ProcessNewValue();
        void SendKeyboardInputToPicker(int number);
    }

    /// <summary>
    /// Types into a date/time picker as the keyboard would: digits, the key moving to the next part
    /// of the value, and Enter to take the value.
    /// </summary>
    public class TimePickerCommander : IDatetimePickerCommander, IDisposable
    {
        private Func<Control> getPicker;
        private Func<bool> pickerSetFocus;
        private System.Action pickerValueUpdated;
        private bool disposePicker;

        /// <summary>
        /// The getter is called again for every command, so the picker can be swapped or created
        /// later; disposePicker decides whether Dispose also disposes whatever the getter returns.
        /// </summary>
        public TimePickerCommander(Func<Control> getPickerFunc, Func<bool> pickerSetFocusHandler, System.Action pickerValueUpdatedHandler, bool disposePicker)
        {
            getPicker = getPickerFunc;
            pickerSetFocus = pickerSetFocusHandler;
            pickerValueUpdated = pickerValueUpdatedHandler;
            this.disposePicker = disposePicker;
        }

        /// <summary>
        /// Wraps a fixed control and passes false, so Dispose never disposes this picker.
        /// </summary>
        public TimePickerCommander(Control picker, Func<bool> pickerSetFocusHandler, System.Action pickerValueUpdatedHandler)
            : this(() => picker, pickerSetFocusHandler, pickerValueUpdatedHandler, false)
        {
        }

        /// <summary>
        /// Returns null when there is no getter, the getter returns null or the control is
        /// disposed, and callers then send nothing; focusing first matters because SendKeys types
        /// into whatever control has the focus.
        /// </summary>
        private Control FocusPicker()
        {
            Control picker = getPicker == null ? null : getPicker();
            if (picker == null || picker.IsDisposed)
                return null;
            if (!picker.Focused)
                picker.Focus();
            return picker;
        }

        public void FocusNextPickerPart()
        {
            if (FocusPicker() == null)
                return;
            SendKeys.SendWait("{RIGHT}");
        }

        public void ProcessNewValue()
        {
            if (FocusPicker() == null)
                return;
            // SendWait returns only after the keystroke is processed, so the callback below sees
            // the value the picker has already taken.
            SendKeys.SendWait("{ENTER}");
            if (pickerValueUpdated != null)
                pickerValueUpdated();
        }

        public void SendKeyboardInputToPicker(int number)
        {
            // Types one digit at a time: 12 or -1 is ignored, and a value of 12 takes two calls, 1
            // and then 2.
            if (number < 0 || number > 9)
                return;
            if (FocusPicker() == null)
                return;
            // The extra focus callback can veto the input by returning false, even though the
            // picker has already been focused.
            if (pickerSetFocus != null && !pickerSetFocus())
                return;
            SendKeys.SendWait(number.ToString());
        }

        public void Dispose()
        {
            // The picker is disposed only when disposePicker was set; clearing the delegates
            // afterwards makes FocusPicker return null, so every later call, including a second
            // Dispose, does nothing.
            if (disposePicker && getPicker != null)
            {
                Control picker = getPicker();
                if (picker != null)
                    picker.Dispose();
            }
            getPicker = null;
            pickerSetFocus = null;
            pickerValueUpdated = null;
        }
    }
}
