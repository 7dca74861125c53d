// Channel picking and value editing controls of the viewer's dialogs (qualelia.View.Utility): the host's
// channel tree (IChannelTree) in a drop-down combo, a value that is fixed or follows a channel
// (DynValueText and its settings), an editor for any value type, a colour button, a formatted up/down and
// a button repeating its click while held. Plainest working form.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.Client.View
{
    /// <summary>
    /// Provides the dialog controls for choosing a channel or entering a value: a combo that drops
    /// down a hosted control, a channel combo built on the host's channel tree, and an editor for a
    /// setting that is either fixed or follows a channel. DynValueTextSettings stores that choice
    /// and round-trips it through XML. DynValueText registers the chosen channel with a data
    /// provider in ApplyConfiguration, reads it in UpdateValue and releases it in Remove.
    /// DynValueEditor converts typed text and tree picks into new settings. The file also holds a
    /// one-property PropertyGrid editor, a colour swatch button, an up/down that shows a decimal's
    /// own digits, and a button that repeats its click while held.
    /// </summary>
    [Flags]
    public enum ChannelTreeFilter
    {
        /// <summary>
        /// Each member is a single bit, so filters combine with bitwise OR; None sets no bit.
        /// </summary>
        None = 0,
        Camera = 1,
        Videoset = 2,
        VisibleAndAnalog = 4,
        TimeChannel = 8,
        NumericSignals = 16,
        StringSignals = 32,
        StringImage = 64,
        NoStringImgs = 128,
        DecDesc = 256,
        VirtualStringImagXML = 512,
    }

    /// <summary>
    /// Raised with the tree itself and the id of the double-clicked channel, which
    /// ChannelTreeCombobox takes as its new ChannelId.
    /// </summary>
    public delegate void ChannelTreeDoubleClickHandler(IChannelTree sender, string id);

    /// <summary>
    /// The host's channel tree, as a control.
    /// </summary>
    public interface IChannelTree
    {
        /// <summary>
        /// The control that CustomCombo places inside its drop-down when the popup opens.
        /// </summary>
        Control Control { get; }
        ChannelTreeFilter Filter { get; set; }
        bool MultiSelect { get; set; }
        bool AllowDrag { get; set; }
        string SelectedChannel { get; set; }
        /// <summary>
        /// ChannelTreeCombobox reads SelectedChannel on this event and then closes its popup.
        /// </summary>
        event EventHandler AfterSelectionChanged;
        event ChannelTreeDoubleClickHandler DoubleClick;
    }

    /// <summary>
    /// A channel tree that lists the channels of chosen data providers only.
    /// </summary>
    public interface IChannelTree2 : IChannelTree
    {
        DataProviderType Providers { get; set; }
    }
}

namespace qualelia.View.Utility
{
    /// <summary>
    /// A combo whose drop-down is a control (Popup); reports a changed value.
    /// </summary>
    public class CustomCombo : UserControl
    {
        /// <summary>
        /// Carries the value before and after a change, so a handler can compare them or restore
        /// the old value.
        /// </summary>
        public class EventArgsValueChanged : EventArgs
        {
            public object OldValue { get; private set; }
            public object NewValue { get; private set; }

            public EventArgsValueChanged(object oldValue, object newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }
        }

        public delegate void ValueChangedHandler(object sender, EventArgsValueChanged e);

        /// <summary>
        /// Raised only through RaiseValueChanged, which subclasses call after they store a new
        /// value.
        /// </summary>
        public event ValueChangedHandler ValueChanged;

        /// <summary>
        /// Protected so subclasses can set the shown text or, as DynValueEditor does, make it
        /// editable.
        /// </summary>
        protected readonly TextBox text = new TextBox() { Dock = DockStyle.Fill, ReadOnly = true };
        private readonly Button dropButton = new Button() { Dock = DockStyle.Right, Width = 20, Text = "v" };
        /// <summary>
        /// AutoClose lets the drop-down close itself when focus leaves it, so ClosePopup is only
        /// needed after a pick.
        /// </summary>
        private readonly ToolStripDropDown dropDown = new ToolStripDropDown() { AutoClose = true };

        public CustomCombo()
        {
            Height = text.PreferredHeight;
            Controls.Add(text);
            Controls.Add(dropButton);
            dropButton.Click += (s, e) => ShowPopup();
        }

        /// <summary>
        /// Subclasses return the control to show in the drop-down; the base returns null, so the
        /// button does nothing.
        /// </summary>
        protected virtual Control Popup { get { return null; } }

        /// <summary>
        /// The popup is re-hosted on every opening and sized to at least 200 wide and exactly 250
        /// high; for a 150-wide combo it becomes 200x250. It is placed directly below the combo.
        /// </summary>
        protected void ShowPopup()
        {
            Control popup = Popup;
            if (popup == null)
                return;
            // Clears the host added on the previous opening so the drop-down never holds two hosts
            // for the same control.
            dropDown.Items.Clear();
            popup.Size = new Size(Math.Max(Width, 200), 250);
            dropDown.Items.Add(new ToolStripControlHost(popup) { AutoSize = false, Size = popup.Size });
            dropDown.Show(this, new Point(0, Height));
        }

        protected void ClosePopup()
        {
            dropDown.Close();
        }

        protected void RaiseValueChanged(object oldValue, object newValue)
        {
            // Copies the delegate to a local so the handler cannot be removed between the null
            // check and the call.
            var handler = ValueChanged;
            if (handler != null)
                handler(this, new EventArgsValueChanged(oldValue, newValue));
        }
    }

    /// <summary>
    /// Picks one channel from the host's channel tree; special nodes (e.g. "unassigned") come first.
    /// </summary>
    public class ChannelTreeCombobox : CustomCombo
    {
        private readonly IViewHost2 host;
        /// <summary>
        /// Maps the id of a special node to its caption; these ids are shown by caption and never
        /// count as tree channels.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, string> specialNodes = new System.Collections.Generic.Dictionary<string, string>();
        private string channelId;

        public ChannelTreeCombobox(IViewHost2 host)
        {
            this.host = host;
            // With no host, or when the host gives no tree, Tree is null, the popup never opens
            // and ChannelId can only be set in code.
            Tree = host == null ? null : host.CreateChannelTree();
            if (Tree != null)
            {
                // A selection or double-click in the tree sets ChannelId, which raises
                // ValueChanged, and then closes the drop-down.
                Tree.AfterSelectionChanged += (s, e) => { ChannelId = Tree.SelectedChannel; ClosePopup(); };
                Tree.DoubleClick += (s, id) => { ChannelId = id; ClosePopup(); };
            }
        }

        public IChannelTree Tree { get; private set; }

        public bool MultiSource { get; set; }

        protected override Control Popup { get { return Tree == null ? null : Tree.Control; } }

        public void AddSpecialNode(string id, string caption, Image image)
        {
            // A null id is stored under the empty string, and adding an id again replaces its
            // caption.
            specialNodes[id ?? string.Empty] = caption;
        }

        public string ChannelId
        {
            get { return channelId; }
            // Setting the same id again returns early, so no ValueChanged is raised and the shown
            // text stays as it is.
            set
            {
                if (channelId == value)
                    return;
                string old = channelId;
                channelId = value;
                // The text box shows the special-node caption when one exists, otherwise the id
                // itself.
                text.Text = DisplayName(value);
                RaiseValueChanged(old, value);
            }
        }

        /// <summary>
        /// True when the chosen id is a channel of the tree (not empty, not a special node).
        /// </summary>
        public bool IsValidTreeItem()
        {
            // For example, with "unassigned" added as a special node, that id returns false, and
            // so do null and "".
            return !string.IsNullOrEmpty(channelId) && !specialNodes.ContainsKey(channelId);
        }

        private string DisplayName(string id)
        {
            string caption;
            // A null id is not looked up, so it shows as empty text even though a special node may
            // be stored under "".
            if (id != null && specialNodes.TryGetValue(id, out caption))
                return caption;
            return id ?? string.Empty;
        }
    }

    /// <summary>
    /// Settings of a DynValueText: a fixed value/text, or a channel to follow.
    /// </summary>
    public class DynValueTextSettings
    {
        public DynValueTextSettings(double defaultValue, string defaultText)
        {
            DefaultValue = defaultValue;
            DefaultText = defaultText;
        }

        public DynValueTextSettings(string channelId, double defaultValue, string defaultText)
            : this(defaultValue, defaultText)
        {
            ChannelId = channelId;
        }

        public string ChannelId { get; set; }
        public double DefaultValue { get; set; }
        public string DefaultText { get; set; }

        /// <summary>
        /// Null or empty ChannelId both count as static, so SaveToXml and DynValueText then use
        /// only the default value and text.
        /// </summary>
        public bool IsStatic()
        {
            return string.IsNullOrEmpty(ChannelId);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("DynValueText");
            // A static setting writes no channelId attribute, and LoadFromXml reads that absence
            // back as null, which is still static.
            if (!IsStatic())
                xmlOut.WriteAttributeString("channelId", ChannelId);
            // Invariant culture keeps the attribute readable in any locale; for example, 2.5 is
            // always written as "2.5" and never as "2,5".
            xmlOut.WriteAttributeString("value", DefaultValue.ToString(CultureInfo.InvariantCulture));
            xmlOut.WriteAttributeString("text", DefaultText ?? string.Empty);
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // Accepts either the DynValueText element itself or a parent that has one as a direct
            // child; anything else leaves the settings unchanged.
            XmlNode node = xmlIn == null ? null : (xmlIn.Name == "DynValueText" ? xmlIn : xmlIn.SelectSingleNode("DynValueText"));
            if (node == null || node.Attributes == null)
                return;
            XmlAttribute attr = node.Attributes["channelId"];
            ChannelId = attr == null ? null : attr.Value;
            attr = node.Attributes["value"];
            double v;
            // An absent or unparseable value attribute keeps the current DefaultValue rather than
            // resetting it to zero.
            if (attr != null && double.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                DefaultValue = v;
            attr = node.Attributes["text"];
            DefaultText = attr == null ? string.Empty : attr.Value;
        }
    }

    /// <summary>
    /// A value that is fixed or read from a channel at a time (UpdateValue).
    /// </summary>
    public class DynValueText
    {
        /// <summary>
        /// Kept so ChannelId and Remove can name the same channel that ApplyConfiguration
        /// referenced.
        /// </summary>
        private DynValueTextSettings settings;
        private IChannelInfo channelInfo;

        public string ChannelId { get { return settings == null ? null : settings.ChannelId; } }
        public double CurrentValue { get; private set; }
        public string CurrentText { get; private set; }

        public void ApplyConfiguration(DynValueTextSettings settings, IDataProvider provider, AdvanceInfo[] advanceInfos)
        {
            this.settings = settings;
            // Current value and text start at the defaults; null settings give 0 and empty text,
            // and no channel is followed.
            CurrentValue = settings == null ? 0 : settings.DefaultValue;
            CurrentText = settings == null ? string.Empty : settings.DefaultText;
            channelInfo = null;
            if (settings != null && !settings.IsStatic() && provider != null)
            {
                // Only the first returned info is kept; if the provider returns null or an empty
                // array, the value stays at its defaults.
                IChannelInfo[] infos = provider.AddReferences(new[] { settings.ChannelId });
                if (infos != null && infos.Length > 0)
                    channelInfo = infos[0];
            }
        }

        /// <summary>
        /// Reads the followed channel at the given time; a fixed value stays.
        /// </summary>
        public void UpdateValue(long timestamp)
        {
            // With no referenced channel, or an invalid one, the value and text from
            // ApplyConfiguration or the last successful read remain.
            if (channelInfo == null || !channelInfo.Valid)
                return;
            var textInfo = channelInfo as ITextChannelInfo;
            if (textInfo != null)
            {
                ITextChannelData textData = textInfo.GetTextData();
                // Reads a window that starts at the timestamp and is one channel timebase long;
                // for a timestamp of 1000 and a timebase of 40, that is 1000 to 1040.
                ITextChannelDataIterator it = textData == null ? null : textData.Read(new TimeRange(timestamp, timestamp + textInfo.Channel.Timebase));
                // Text is taken only when the iterator's sample is not later than the timestamp; a
                // first sample at 1020 in that window leaves the text unchanged.
                if (it != null && it.CurrentX <= timestamp)
                    CurrentText = it.CurrentValue;
                return;
            }
            if (channelInfo.Data != null)
            {
                CurrentValue = channelInfo.Data.GetDouble(timestamp);
                // A numeric channel also updates CurrentText, formatted in the user's culture, so
                // callers can always show CurrentText.
                CurrentText = CurrentValue.ToString(CultureInfo.CurrentCulture);
            }
        }

        public void Remove(IDataProvider provider)
        {
            // The reference is released only if ApplyConfiguration obtained one, so a static or
            // failed setting sends no removal.
            if (channelInfo != null && provider != null && settings != null)
                provider.RemoveReferences(new[] { settings.ChannelId });
            channelInfo = null;
        }
    }

    /// <summary>
    /// Edits a DynValueTextSettings: a typed value/text, or a channel from the tree.
    /// </summary>
    public class DynValueEditor : ChannelTreeCombobox
    {
        public DynValueEditor(IViewHost2 host, bool multiSource)
            : base(host)
        {
            MultiSource = multiSource;
            // Unlike the plain channel combo, the text box accepts typing, and leaving it stores
            // the typed value through TakeText.
            text.ReadOnly = false;
            text.Leave += (s, e) => TakeText();
        }

        public bool TextMode { get; set; }

        public int MaxTextLength
        {
            get { return text.MaxLength; }
            set { text.MaxLength = value; }
        }

        public object DynamicValue
        {
            get
            {
                // Takes the current text first, so a value typed without leaving the box is not
                // lost.
                TakeText();
                // Only a real tree channel is kept; a special node or empty id yields static
                // settings holding the typed value and text.
                return new DynValueTextSettings(IsValidTreeItem() ? ChannelId : null, value, valueText);
            }
            set
            {
                var settings = value as DynValueTextSettings;
                if (settings == null)
                    return;
                this.value = settings.DefaultValue;
                valueText = settings.DefaultText;
                // Setting ChannelId shows the channel's name; for static settings the next line
                // overwrites it with the value or text.
                ChannelId = settings.ChannelId;
                if (settings.IsStatic())
                    text.Text = TextMode ? valueText : this.value.ToString(CultureInfo.CurrentCulture);
            }
        }

        private double value;
        private string valueText = string.Empty;

        private void TakeText()
        {
            // While a tree channel is chosen, the box shows its name, so that name is not taken as
            // a value.
            if (IsValidTreeItem())
                return;
            if (TextMode)
                valueText = text.Text;
            else
                double.TryParse(text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }

    /// <summary>
    /// Edits a value of any type through its type's editor/converter (a property grid of one value).
    /// </summary>
    public class GenericValueEditor : UserControl
    {
        private object value;
        /// <summary>
        /// A grid without toolbar, help or sorting that shows one row, so it looks like a single
        /// editable field.
        /// </summary>
        private readonly PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Fill, HelpVisible = false, ToolbarVisible = false, PropertySort = PropertySort.NoSort };

        public GenericValueEditor(Type valueType)
        {
            ValueType = valueType;
            // The grid edits a wrapper rather than the value itself, so the row's type is
            // ValueType and the grid picks that type's editor and converter.
            grid.SelectedObject = new ValueWrapper(this);
            Height = 22;
            Controls.Add(grid);
        }

        public Type ValueType { get; private set; }

        public event EventHandler ValueChanged;

        public object Value
        {
            get { return value; }
            // Every assignment refreshes the grid and raises ValueChanged, even when the new value
            // equals the old one; edits made in the grid arrive here as well.
            set
            {
                this.value = value;
                grid.Refresh();
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows Value with the editor and converter of ValueType.
        /// </summary>
        private class ValueWrapper : ICustomTypeDescriptor
        {
            private readonly GenericValueEditor owner;
            public ValueWrapper(GenericValueEditor owner) { this.owner = owner; }

            private class ValueDescriptor : PropertyDescriptor
            {
                private readonly GenericValueEditor owner;
                public ValueDescriptor(GenericValueEditor owner) : base("Value", null) { this.owner = owner; }
                public override Type ComponentType { get { return typeof(ValueWrapper); } }
                public override bool IsReadOnly { get { return false; } }
                /// <summary>
                /// Reporting ValueType as the property type is what makes the grid use that type's
                /// drop-down, editor or converter.
                /// </summary>
                public override Type PropertyType { get { return owner.ValueType; } }
                public override bool CanResetValue(object component) { return false; }
                public override object GetValue(object component) { return owner.Value; }
                public override void ResetValue(object component) { }
                /// <summary>
                /// Writes go through owner.Value, so the grid's edits refresh it and raise
                /// ValueChanged.
                /// </summary>
                public override void SetValue(object component, object value) { owner.Value = value; }
                public override bool ShouldSerializeValue(object component) { return false; }
            }

            public AttributeCollection GetAttributes() { return AttributeCollection.Empty; }
            public string GetClassName() { return null; }
            public string GetComponentName() { return null; }
            public TypeConverter GetConverter() { return new TypeConverter(); }
            public EventDescriptor GetDefaultEvent() { return null; }
            public PropertyDescriptor GetDefaultProperty() { return null; }
            public object GetEditor(Type editorBaseType) { return null; }
            public EventDescriptorCollection GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
            public EventDescriptorCollection GetEvents() { return EventDescriptorCollection.Empty; }
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return GetProperties(); }
            /// <summary>
            /// The wrapper exposes exactly one property, named "Value", whatever attributes the
            /// grid filters by.
            /// </summary>
            public PropertyDescriptorCollection GetProperties() { return new PropertyDescriptorCollection(new PropertyDescriptor[] { new ValueDescriptor(owner) }); }
            public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
        }
    }

    /// <summary>
    /// A button showing a colour; a click lets the colour dialog choose another one.
    /// </summary>
    public class ButtonColorEdit : Button
    {
        private Color selectedColor = Color.Black;

        public event EventHandler SelectedColorChanged;

        public ColorDialog ColorDialog { get; set; }

        public bool AllowTransparant { get; set; }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                // An equal colour is ignored, which avoids a repaint and a change event.
                if (selectedColor == value)
                    return;
                selectedColor = value;
                Invalidate();
                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Uses the shared dialog when one is set, otherwise a temporary one that is disposed
            // after use; the caller keeps ownership of a shared dialog.
            ColorDialog dialog = ColorDialog ?? new ColorDialog();
            dialog.Color = selectedColor;
            // Only OK changes the colour; Cancel keeps the previous one.
            if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                SelectedColor = dialog.Color;
            if (ColorDialog == null)
                dialog.Dispose();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Rectangle r = ClientRectangle;
            // The swatch is inset 4 pixels on each side so the button's own border and focus frame
            // stay visible.
            r.Inflate(-4, -4);
            // The red diagonal is drawn before the fill, so it shows through a colour that is not
            // fully opaque; at alpha 0 the line is all that shows inside the frame.
            if (selectedColor.A < 255 && AllowTransparant)
                pevent.Graphics.DrawLine(Pens.Red, r.Left, r.Bottom, r.Right, r.Top);
            using (var brush = new SolidBrush(selectedColor))
                pevent.Graphics.FillRectangle(brush, r);
            pevent.Graphics.DrawRectangle(Pens.Black, r);
        }
    }

    /// <summary>
    /// An up/down for any decimal, shown with the number's own digits.
    /// </summary>
    public class FormattedNumericUpDown : NumericUpDown
    {
        protected override void UpdateEditText()
        {
            // Shows the decimal as it is held instead of with DecimalPlaces; for example, 1.50m
            // shows as "1.50" and 2m as "2", in the user's culture.
            Text = Value.ToString(CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// A button whose click repeats every RepeatInterval milliseconds while it is held down.
    /// </summary>
    public class RepeatButton : Button
    {
        private readonly Timer timer = new Timer();

        public RepeatButton()
        {
            // The default of 100 ms gives a first repeat after 400 ms and then ten clicks per
            // second.
            RepeatInterval = 100;
            // Each tick raises Click again; after the first tick the interval changes from the
            // start delay to RepeatInterval.
            timer.Tick += (s, e) => { timer.Interval = RepeatInterval; OnClick(EventArgs.Empty); };
        }

        public int RepeatInterval { get; set; }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            // Only the left button repeats; other buttons get the base behaviour alone.
            if (mevent.Button != MouseButtons.Left)
                return;
            // The first repeat waits four intervals so that a short press gives a single click;
            // Math.Max keeps the interval at least 1 ms.
            timer.Interval = Math.Max(1, RepeatInterval * 4);
            timer.Start();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // The timer stops before the base handler runs, so no tick fires after release.
            timer.Stop();
            base.OnMouseUp(mevent);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
