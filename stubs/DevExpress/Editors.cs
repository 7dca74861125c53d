// Stand-in for DevExpress.XtraEditors (editors and containers: TextEdit, ButtonEdit, ComboBoxEdit, LookUpEdit, DateEdit, SpinEdit,
// CheckEdit, ToggleSwitch, RadioGroup, TrackBarControl, LabelControl, SimpleButton, PanelControl, GroupControl, XtraForm, ...) of
// DevExpress WinForms, each built on the matching System.Windows.Forms control.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Controls
{
    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value, string displayText) { Value = value; DisplayText = displayText; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);
}

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
    public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
    public enum LineLocation { Default, Top, Bottom, Left, Right, Center }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum RadioGroupItemsLayout { Default, Column, Flow }
    public enum LineOrientation { Default, Horizontal, Vertical }

    public class TrackBarValueToolTipEventArgs : EventArgs
    {
        public TrackBarValueToolTipEventArgs(int value) { Value = value; ShowArgs = new ToolTipControllerShowEventArgs { ToolTip = value.ToString() }; }
        public int Value { get; }
        public ToolTipControllerShowEventArgs ShowArgs { get; }
    }

    /// <summary>Shared look of the controls placed in a LayoutControl (kept, not drawn).</summary>
    public interface IStyleController { AppearanceObject Appearance { get; } }

    public class StyleController : Component, IStyleController
    {
        public StyleController() { }
        public StyleController(IContainer container) { container?.Add(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
    }

    public class ImageOptions
    {
        public Image Image { get; set; }
        public ImageLocation Location { get; set; }
        public ImageAlignToText ImageToTextAlignment { get; set; }
        public int ImageToTextIndent { get; set; }
        public object ImageList { get; set; }
        public int ImageIndex { get; set; } = -1;
        public Image SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    /// <summary>The base of the editor controls: tool tips and the style controller.</summary>
    public class BaseControl : Control
    {
        private ToolTipController toolTipController;
        private string toolTip;

        public BaseControl() { }

        public IStyleController StyleController { get; set; }
        public string ToolTip { get { return toolTip; } set { toolTip = value; EffectiveToolTipController.SetToolTip(this, value); } }
        public string ToolTipTitle { get; set; }
        public ToolTipIconType ToolTipIconType { get; set; }
        public SuperToolTip SuperTip { get; set; }
        /// <summary>
        /// LookAndFeel is created but nothing here reads it, so the control looks the same whatever
        /// skin or style it names. DevExpress controls paint themselves with the skin or style
        /// their LookAndFeel selects.
        /// </summary>
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set { toolTipController?.RemoveClientControl(this); toolTipController = value; toolTipController?.AddClientControl(this); }
        }
        private ToolTipController EffectiveToolTipController { get { return toolTipController ?? ToolTipController.DefaultController; } }
        public virtual bool IsLoading { get { return false; } }
        public void ResetSuperTip() { SuperTip = null; }
    }

    /// <summary>An editor: a value (EditValue) shown by a hosted WinForms control or drawn by the painter of its kind.</summary>
    public class BaseEdit : BaseControl, ISupportInitialize
    {
        private readonly RepositoryItem properties;
        private object editValue;
        private Control inner;
        private bool updating;
        private string errorText;
        private static ErrorProvider errorProvider;

        public BaseEdit()
        {
            properties = CreateRepositoryItem();
            properties.OwnerEdit = this;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Size = DefaultEditSize;
        }

        protected virtual Size DefaultEditSize { get { return new Size(100, 20); } }

        public virtual string EditorTypeName { get { return "BaseEdit"; } }

        /// <summary>The settings object of the registered kind of this editor, else the default of the class.</summary>
        protected RepositoryItem CreateRepositoryItem()
        {
            DevExpress.XtraEditors.Registrator.EditorClassInfo info = DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName];
            if (info != null && info.PropertiesType != null) return info.CreateRepositoryItem();
            return CreateDefaultRepositoryItem();
        }

        protected virtual RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItem(); }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItem Properties { get { return properties; } }
        public bool AutoSizeInLayoutControl { get; set; }

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event ConvertEditValueEventHandler FormatEditValue { add { properties.FormatEditValue += value; } remove { properties.FormatEditValue -= value; } }
        public event ConvertEditValueEventHandler ParseEditValue { add { properties.ParseEditValue += value; } remove { properties.ParseEditValue -= value; } }
        public event CustomDisplayTextEventHandler CustomDisplayText { add { properties.CustomDisplayText += value; } remove { properties.CustomDisplayText -= value; } }
        public event EventHandler Modified;

        [Bindable(true)]
        public virtual object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value, true); }
        }

        /// <summary>Sets the value, asking EditValueChanging first; refreshes the shown value when pushValue.</summary>
        protected bool SetEditValue(object value, bool pushValue)
        {
            // null and DBNull are one empty value (Mono's bindings push DBNull for a null source value)
            if (Equals(editValue, value) || (editValue == null || editValue is DBNull) && (value == null || value is DBNull)) return true;
            ChangingEventArgs args = new ChangingEventArgs(editValue, value);
            EditValueChanging?.Invoke(this, args);
            if (!properties.RaiseEditValueChanging(this, args)) { if (!pushValue) UpdateInner(); return false; }
            editValue = args.NewValue;
            if (pushValue) UpdateInner();
            IsModified = !pushValue || IsModified;
            OnEditValueChanged();
            return true;
        }

        /// <summary>Shows a value set from outside (a bar item's value) without raising the editor's events.</summary>
        internal void SetEditValueQuiet(object value)
        {
            editValue = value;
            UpdateInner();
        }

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            properties.RaiseEditValueChanged(this);
            OnTextChanged(EventArgs.Empty);
            if (IsModified) Modified?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        public object OldEditValue { get; private set; }
        public bool IsModified { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public bool ReadOnly { get { return properties.ReadOnly; } set { properties.ReadOnly = value; OnPropertiesChangedInternal(); } }
        public AppearanceObject Appearance { get { return properties.Appearance; } }
        public BorderStyles BorderStyle { get { return properties.BorderStyle; } set { properties.BorderStyle = value; } }
        public bool IsEditorActive { get { return ContainsFocus; } }
        public virtual bool IsPopupOpen { get { return false; } }
        public string ErrorText
        {
            get { return errorText; }
            // The error shows through one shared WinForms ErrorProvider, which puts a blinking
            // icon beside the control; ErrorImageOptions and ErrorIconAlignment are kept but never
            // used. DevExpress editors instead draw their own error icon inside the editor's
            // bounds and show ErrorText as that icon's tool tip.
            set { errorText = value; if (errorProvider == null) errorProvider = new ErrorProvider(); errorProvider.SetError(this, value ?? ""); }
        }
        public object ErrorImageOptions { get; set; }
        public ErrorIconAlignment ErrorIconAlignment { get; set; }
        public virtual string DisplayText { get { return properties.GetDisplayText(EditValue); } }
        public bool InplaceType { get; set; }
        public BaseEditViewInfo ViewInfo { get; private set; }

        public override string Text
        {
            get { return inner != null ? inner.Text : DisplayText; }
            set { if (inner != null) inner.Text = value; else EditValue = value; }
        }

        public virtual bool DoValidate() { CancelEventArgs args = new CancelEventArgs(); OnValidating(args); if (!args.Cancel) OnValidated(EventArgs.Empty); return !args.Cancel; }
        public virtual void SelectAll() { TextBoxBase box = inner as TextBoxBase; box?.SelectAll(); }
        public virtual void Reset() { EditValue = null; }
        /// <summary>
        /// This body is empty, so the key is dropped and the editor neither types nor acts on it.
        /// In DevExpress, SendKey passes the key to the editor as if the user had pressed it, which
        /// is how a grid forwards the key that opened an in-place editor.
        /// </summary>
        public void SendKey(Keys key) { }
        public void BeginInit() { properties.BeginUpdate(); }
        public void EndInit() { properties.EndUpdate(); OnPropertiesChangedInternal(); }
        public virtual void RefreshEditValue() { UpdateInner(); }

        /// <summary>The WinForms control that shows and edits the value (null for editors drawn by their painter).</summary>
        protected Control InnerControl
        {
            get { return inner; }
            set
            {
                if (inner != null) { Controls.Remove(inner); inner.GotFocus -= InnerGotFocus; inner.KeyDown -= InnerKeyDown; inner.Click -= InnerClick; }
                inner = value;
                if (inner != null)
                {
                    inner.Dock = DockStyle.Fill;
                    Controls.Add(inner);
                    inner.GotFocus += InnerGotFocus;
                    inner.KeyDown += InnerKeyDown;
                    inner.Click += InnerClick;
                    UpdateInner();
                }
            }
        }

        private void InnerGotFocus(object sender, EventArgs e) { OldEditValue = editValue; OnGotFocus(e); }
        private void InnerClick(object sender, EventArgs e) { properties.RaiseClick(this); OnClick(e); }
        private void InnerKeyDown(object sender, KeyEventArgs e)
        {
            properties.RaiseKeyDown(this, e);
            OnKeyDown(e);
            if (!e.Handled && EnterMoveNextControl && e.KeyCode == Keys.Enter) { Parent?.SelectNextControl(this, true, true, true, true); e.Handled = true; }
        }

        /// <summary>Shows the current value in the hosted control.</summary>
        private void UpdateInner()
        {
            if (inner == null || updating) return;
            updating = true;
            try { ShowValue(); }
            finally { updating = false; }
        }

        /// <summary>Whether the hosted control is being refreshed from the value (its change events are then ignored).</summary>
        protected bool Updating { get { return updating; } }

        protected virtual void ShowValue() { inner.Text = properties.GetDisplayText(properties.RaiseFormatEditValue(this, editValue)); }

        /// <summary>Takes a value the user entered in the hosted control.</summary>
        protected void TakeValue(object value)
        {
            if (updating) return;
            updating = true;
            try { SetEditValue(properties.RaiseParseEditValue(this, value), false); }
            finally { updating = false; }
        }

        internal void OnPropertiesChangedInternal() { ApplyProperties(); UpdateInner(); Invalidate(); }
        protected virtual void ApplyProperties()
        {
            if (inner != null)
            {
                inner.Enabled = properties.Enabled;
                if (properties.Appearance.Options.UseFont && properties.Appearance.HasFont) inner.Font = properties.Appearance.Font;
                if (!properties.Appearance.ForeColor.IsEmpty) inner.ForeColor = properties.Appearance.ForeColor;
                if (!properties.Appearance.BackColor.IsEmpty) inner.BackColor = properties.Appearance.BackColor;
            }
        }

        protected virtual void UpdateDisplayText() { UpdateInner(); Invalidate(); }

        protected override void OnCreateControl() { base.OnCreateControl(); ApplyProperties(); UpdateInner(); }

        /// <summary>Editors without a hosted control are drawn by the painter of their kind.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (inner != null) return;
            if (ViewInfo == null) { ViewInfo = properties.CreateViewInfo(); ViewInfo.OwnerEdit = this; }
            ViewInfo.EditValue = editValue;
            ViewInfo.DisplayText = DisplayText;
            ViewInfo.Bounds = ClientRectangle;
            ViewInfo.Focused = Focused;
            ViewInfo.Appearance.Assign(properties.Appearance);
            ViewInfo.CalcViewInfo(e.Graphics);
            properties.CreatePainter().Draw(new ControlGraphicsInfoArgs(ViewInfo, new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics), ClientRectangle));
        }

        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (inner == null && CanFocus) Focus(); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); if (inner != null && !inner.Focused && inner.CanFocus) inner.Focus(); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
    }

    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2 }

    /// <summary>A text box editor.</summary>
    public class TextEdit : BaseEdit
    {
        protected readonly TextBox TextBox;

        public TextEdit()
        {
            TextBox = CreateTextBox();
            TextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            TextBox.TextChanged += (s, e) => { if (!Updating) TakeValue(ParseText(TextBox.Text)); };
            TextBox.Leave += (s, e) => { if (!ContainsFocus) RefreshEditValue(); };
            InnerControl = TextBox;
        }

        protected virtual TextBox CreateTextBox() { return new TextBox(); }
        public override string EditorTypeName { get { return "TextEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemTextEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }

        /// <summary>The value of a typed text: the text itself, or null for an empty text.</summary>
        protected virtual object ParseText(string text)
        {
            if (text.Length == 0 && (EditValue == null || Properties.AllowNullInput)) return EditValue is string ? "" : null;
            if (EditValue != null && !(EditValue is string))
            {
                try { return Convert.ChangeType(text, EditValue.GetType(), System.Globalization.CultureInfo.CurrentCulture); }
                catch (FormatException) { return EditValue; }
                catch (InvalidCastException) { return text; }
                catch (OverflowException) { return EditValue; }
            }
            return text;
        }

        protected override void ShowValue()
        {
            object value = base.Properties.RaiseFormatEditValue(this, EditValue);
            TextBox.Text = value == null ? "" : (TextBox.Focused ? Convert.ToString(value) : Properties.GetDisplayText(value));
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            RepositoryItemTextEdit p = Properties;
            TextBox.ReadOnly = p.ReadOnly;
            TextBox.UseSystemPasswordChar = p.UseSystemPasswordChar;
            TextBox.PasswordChar = p.PasswordChar;
            if (p.MaxLength > 0) TextBox.MaxLength = p.MaxLength;
            TextBox.CharacterCasing = p.CharacterCasing;
            TextBox.BorderStyle = p.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            HorzAlignment align = p.Appearance.TextOptions.HAlignment;
            TextBox.TextAlign = align == HorzAlignment.Center ? HorizontalAlignment.Center : align == HorzAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        public int SelectionStart { get { return TextBox.SelectionStart; } set { TextBox.SelectionStart = value; } }
        public int SelectionLength { get { return TextBox.SelectionLength; } set { TextBox.SelectionLength = value; } }
        public string SelectedText { get { return TextBox.SelectedText; } set { TextBox.SelectedText = value; } }
        public void DeselectAll() { TextBox.DeselectAll(); }
        public void ScrollToCaret() { TextBox.ScrollToCaret(); }
        /// <summary>
        /// MaskBox is the plain WinForms TextBox, and TextEdit never reads Properties.Mask, so any
        /// text can be typed and no mask formatting is shown. DevExpress TextEdit limits and
        /// formats input by its mask settings.
        /// </summary>
        public TextBox MaskBox { get { return TextBox; } }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { TextBox.Multiline = true; TextBox.ScrollBars = ScrollBars.Vertical; TextBox.AcceptsReturn = true; }
        protected override Size DefaultEditSize { get { return new Size(100, 96); } }
        public override string EditorTypeName { get { return "MemoEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemMemoEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            TextBox.WordWrap = Properties.WordWrap; TextBox.ScrollBars = Properties.ScrollBars; TextBox.AcceptsTab = Properties.AcceptsTab;
        }
        public string[] Lines { get { return TextBox.Lines; } set { TextBox.Lines = value; } }
    }

    /// <summary>A text box with buttons beside it; a click on a button raises ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };

        public ButtonEdit()
        {
            Controls.Add(buttonPanel);
            Properties.Buttons.CollectionChanged += (s, e) => BuildButtons();
        }

        public override string EditorTypeName { get { return "ButtonEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemButtonEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        /// <summary>Buttons shown in the strip (the drop-down button of a control with its own list is left out).</summary>
        protected virtual bool ShowsButton(EditorButton button) { return button.Visible; }

        private void BuildButtons()
        {
            buttonPanel.Controls.Clear();
            foreach (EditorButton editorButton in Properties.Buttons)
            {
                if (!ShowsButton(editorButton)) continue;
                EditorButton current = editorButton;
                Button button = new Button
                {
                    Text = current.Image == null ? current.Glyph : "", Image = current.Image, Enabled = current.Enabled, Tag = current,
                    Width = current.Width > 0 ? current.Width : Math.Max(20, current.Glyph.Length * 8 + 8), Height = Math.Max(18, Height - 2),
                    Margin = Padding.Empty, FlatStyle = FlatStyle.Flat, TabStop = false
                };
                button.Click += (s, e) => PerformClick(current);
                buttonPanel.Controls.Add(button);
            }
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            TextBox.ReadOnly = Properties.ReadOnly || Properties.TextEditStyle != TextEditStyles.Standard;
            BuildButtons();
        }

        /// <summary>Raises the button's events, as a click on it does.</summary>
        public virtual void PerformClick(EditorButton button)
        {
            ButtonPressedEventArgs args = new ButtonPressedEventArgs(button);
            // Both events fire here from the one Click of the WinForms button, ButtonPressed first
            // and ButtonClick right after. In DevExpress, ButtonPressed is raised when the mouse
            // button goes down on the editor button and ButtonClick only when a full click
            // completes, so code that cancels or acts between the two sees a different order.
            ButtonPressed?.Invoke(this, args);
            ButtonClick?.Invoke(this, args);
            Properties.RaiseButtonClick(this, args);
            button?.RaiseClick();
        }
    }

    /// <summary>An editor with a drop-down part.</summary>
    public class PopupBaseEdit : ButtonEdit
    {
        public override string EditorTypeName { get { return "PopupBaseEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemPopupBase(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemPopupBase Properties { get { return (RepositoryItemPopupBase)base.Properties; } }

        public event CloseUpEventHandler CloseUp;
        public event EventHandler Popup;
        public event CancelEventHandler QueryPopUp;
        public event CancelEventHandler QueryCloseUp;
        public event EventHandler Closed;

        public override void PerformClick(EditorButton button)
        {
            base.PerformClick(button);
            if (button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown) { if (IsPopupOpen) ClosePopup(); else ShowPopup(); }
        }

        public virtual void ShowPopup()
        {
            CancelEventArgs args = new CancelEventArgs();
            QueryPopUp?.Invoke(this, args);
            if (args.Cancel || !Properties.RaiseQueryPopUp(this) || ReadOnly) return;
            if (DoShowPopup()) RaisePopup();
        }

        public virtual void ClosePopup() { DoClosePopup(true); }
        public virtual void CancelPopup() { DoClosePopup(false); }

        protected virtual bool DoShowPopup() { return false; }
        protected virtual void DoClosePopup(bool accept) { }

        protected void RaisePopup() { Popup?.Invoke(this, EventArgs.Empty); Properties.RaisePopup(this); }

        /// <summary>Asks QueryCloseUp, raises CloseUp and takes the value when accepted; false when closing is refused.</summary>
        protected bool RaiseCloseUp(object value, bool accept)
        {
            CancelEventArgs query = new CancelEventArgs();
            QueryCloseUp?.Invoke(this, query);
            if (query.Cancel || !Properties.RaiseQueryCloseUp(this)) return false;
            CloseUpEventArgs args = new CloseUpEventArgs(value, accept);
            CloseUp?.Invoke(this, args);
            Properties.RaiseCloseUp(this, args);
            if (args.AcceptValue) EditValue = args.Value;
            Closed?.Invoke(this, EventArgs.Empty);
            Properties.RaiseClosed(this);
            return true;
        }
    }

    /// <summary>A drop-down list of Properties.Items (a WinForms ComboBox).</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        protected readonly ComboBox ComboBox = new ComboBox { FlatStyle = FlatStyle.Flat };
        private int selectedIndex = -1;

        public ComboBoxEdit()
        {
            ComboBox.SelectedIndexChanged += (s, e) => { if (!Updating) TakeValue(ComboBox.SelectedItem); };
            ComboBox.TextChanged += (s, e) => { if (!Updating && ComboBox.DropDownStyle == ComboBoxStyle.DropDown && ComboBox.SelectedIndex < 0) TakeValue(ComboBox.Text); };
            ComboBox.DropDown += (s, e) => RaisePopup();
            ComboBox.DropDownClosed += (s, e) => RaiseCloseUp(EditValue, true);
            Properties.Items.CollectionChanged += (s, e) => FillItems();
            InnerControl = ComboBox;
        }

        public override string EditorTypeName { get { return "ComboBoxEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemComboBox(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }
        protected override bool ShowsButton(EditorButton button) { return base.ShowsButton(button) && button.Kind != ButtonPredefines.Combo && button.Kind != ButtonPredefines.DropDown; }
        public override bool IsPopupOpen { get { return ComboBox.DroppedDown; } }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;

        protected virtual void OnSelectedIndexChanged()
        {
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            SelectedValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseSelectedIndexChanged(this);
        }

        /// <summary>After EditValueChanged (so a binding has written the value): SelectedIndexChanged when the item is another.</summary>
        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            int index = SelectedIndex;
            if (index != selectedIndex) { selectedIndex = index; OnSelectedIndexChanged(); }
        }

        public int SelectedIndex
        {
            get { return Properties.Items.IndexOf(EditValue); }
            set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value] : null; }
        }

        public object SelectedItem { get { return SelectedIndex >= 0 ? Properties.Items[SelectedIndex] : null; } set { EditValue = value; } }

        private void FillItems()
        {
            bool wasUpdating = Updating;
            ComboBox.BeginUpdate();
            ComboBox.Items.Clear();
            foreach (object item in Properties.Items) ComboBox.Items.Add(item);
            ComboBox.EndUpdate();
            RefreshEditValue();
        }

        protected override void ShowValue()
        {
            int index = Properties.Items.IndexOf(EditValue);
            if (ComboBox.Items.Count != Properties.Items.Count) { ComboBox.Items.Clear(); foreach (object item in Properties.Items) ComboBox.Items.Add(item); }
            ComboBox.SelectedIndex = index;
            if (index < 0) ComboBox.Text = EditValue == null ? "" : Properties.GetDisplayText(EditValue);
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            ComboBox.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            ComboBox.Enabled = Properties.Enabled && !Properties.ReadOnly;
            ComboBox.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
        }

        protected override bool DoShowPopup() { ComboBox.DroppedDown = true; return false; }
        protected override void DoClosePopup(bool accept) { ComboBox.DroppedDown = false; }
    }

    /// <summary>Drops down a checked list of the data source's rows; the value is the checked rows' values joined by SeparatorChar ("0, 2").</summary>
    public class CheckedComboBoxEdit : PopupBaseEdit
    {
        private ToolStripDropDown dropDown;
        private readonly CheckedListBox list = new CheckedListBox { CheckOnClick = true, BorderStyle = System.Windows.Forms.BorderStyle.None, FormattingEnabled = true };

        public CheckedComboBoxEdit()
        {
            TextBox.ReadOnly = true;
            TextBox.Click += (s, e) => { if (!IsPopupOpen) ShowPopup(); };
            list.Format += (s, e) => { e.Value = Convert.ToString(RepositoryItemLookUpEditBase.GetMember(e.ListItem, Properties.DisplayMember)); };
        }

        public override bool IsPopupOpen { get { return dropDown != null && dropDown.Visible; } }

        protected override bool DoShowPopup()
        {
            string separator = Properties.SeparatorChar + " ";
            string[] values = Convert.ToString(EditValue).Split(Properties.SeparatorChar).Select(v => v.Trim()).ToArray();
            list.Items.Clear();
            IEnumerable rows = (Properties.DataSource as IListSource)?.GetList() ?? Properties.DataSource as IEnumerable ?? Properties.Items;
            foreach (object row in rows) list.Items.Add(row, values.Contains(Convert.ToString(RepositoryItemLookUpEditBase.GetMember(row, Properties.ValueMember))));
            list.Size = new Size(Math.Max(Width, 150), Math.Min((list.Font.Height + 4) * Math.Max(1, list.Items.Count) + 4, 300));
            dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            dropDown.Items.Add(new ToolStripControlHost(list) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = list.Size });
            dropDown.Closed += (s, e) =>
            {
                string value = string.Join(separator, list.CheckedItems.Cast<object>().Select(row => Convert.ToString(RepositoryItemLookUpEditBase.GetMember(row, Properties.ValueMember))));
                RaiseCloseUp(e.CloseReason == ToolStripDropDownCloseReason.Keyboard ? EditValue : value, e.CloseReason != ToolStripDropDownCloseReason.Keyboard);
            };
            dropDown.Show(this, new Point(0, Height));
            return true;
        }

        protected override void DoClosePopup(bool accept) { dropDown?.Close(); }
        public override string EditorTypeName { get { return "CheckedComboBoxEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemCheckedComboBoxEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemCheckedComboBoxEdit Properties { get { return (RepositoryItemCheckedComboBoxEdit)base.Properties; } }
    }

    /// <summary>A drop-down list of the rows of Properties.DataSource; the value is the row's ValueMember, the text its DisplayMember.</summary>
    public class LookUpEditBase : PopupBaseEdit
    {
        protected readonly ComboBox ComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat, FormattingEnabled = true };
        private IList rows = new ArrayList();

        public LookUpEditBase()
        {
            // a row picked in the open list is the editor's value only once CloseUp accepts it
            ComboBox.SelectedIndexChanged += (s, e) => { if (!Updating && !ComboBox.DroppedDown) TakeValue(SelectedRowValue()); };
            // without a display member a row reads as its first column shows it
            ComboBox.Format += (s, e) => { e.Value = Convert.ToString(RepositoryItemLookUpEditBase.GetMember(e.ListItem, string.IsNullOrEmpty(Properties.DisplayMember) && Properties.Columns.Count > 0 ? Properties.Columns[0].FieldName : Properties.DisplayMember)); };
            ComboBox.DropDown += (s, e) => RaisePopup();
            ComboBox.DropDownClosed += (s, e) => { RaiseCloseUp(SelectedRowValue(), true); RefreshEditValue(); };
            base.Properties.PropertiesChanged += (s, e) => FillRows();
            InnerControl = ComboBox;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemLookUpEditBase Properties { get { return (RepositoryItemLookUpEditBase)base.Properties; } }
        protected override bool ShowsButton(EditorButton button) { return base.ShowsButton(button) && button.Kind != ButtonPredefines.Combo && button.Kind != ButtonPredefines.DropDown; }
        public override bool IsPopupOpen { get { return ComboBox.DroppedDown; } }

        private void FillRows()
        {
            rows = Properties.GetRows();
            ComboBox.BeginUpdate();
            ComboBox.Items.Clear();
            foreach (object row in rows) ComboBox.Items.Add(row);
            ComboBox.EndUpdate();
            RefreshEditValue();
        }

        protected override void ShowValue()
        {
            if (ComboBox.Items.Count != rows.Count || (rows.Count == 0 && Properties.DataSource != null)) { rows = Properties.GetRows(); ComboBox.Items.Clear(); foreach (object row in rows) ComboBox.Items.Add(row); }
            int index = -1;
            for (int i = 0; i < rows.Count; i++) if (Equals(RepositoryItemLookUpEditBase.GetMember(rows[i], Properties.ValueMember), EditValue)) { index = i; break; }
            ComboBox.SelectedIndex = index;
        }

        protected override void ApplyProperties() { base.ApplyProperties(); ComboBox.Enabled = Properties.Enabled && !Properties.ReadOnly; }

        private object SelectedRowValue()
        {
            int index = ComboBox.SelectedIndex;
            return index >= 0 && index < rows.Count ? RepositoryItemLookUpEditBase.GetMember(rows[index], Properties.ValueMember) : null;
        }

        public int ItemIndex { get { return ComboBox.SelectedIndex; } set { EditValue = value >= 0 && value < rows.Count ? RepositoryItemLookUpEditBase.GetMember(rows[value], Properties.ValueMember) : null; } }
        public object GetSelectedDataRow() { return Properties.GetDataSourceRowByKeyValue(EditValue); }
        public object GetColumnValue(string fieldName) { return RepositoryItemLookUpEditBase.GetMember(GetSelectedDataRow(), fieldName); }
        public object GetColumnValue(LookUpColumnInfo column) { return GetColumnValue(column.FieldName); }
        public override string Text { get { return ComboBox.Text; } set { EditValue = Properties.GetKeyValueByDisplayText(value); } }
        protected override bool DoShowPopup() { ComboBox.DroppedDown = true; return false; }
        protected override void DoClosePopup(bool accept) { ComboBox.DroppedDown = false; }
    }

    public class LookUpEdit : LookUpEditBase
    {
        public override string EditorTypeName { get { return "LookUpEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemLookUpEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemLookUpEdit Properties { get { return (RepositoryItemLookUpEdit)base.Properties; } }
    }

    /// <summary>A date (and time) editor (a WinForms DateTimePicker); EditValue is a DateTime or null.</summary>
    public class DateEdit : PopupBaseEdit
    {
        protected readonly DateTimePicker Picker = new DateTimePicker { ShowCheckBox = false };

        public DateEdit()
        {
            Picker.ValueChanged += (s, e) => { if (!Updating) TakeValue(Picker.Value); };
            Picker.DropDown += (s, e) => RaisePopup();
            Picker.CloseUp += (s, e) => RaiseCloseUp(EditValue, true);
            InnerControl = Picker;
        }

        public override string EditorTypeName { get { return "DateEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemDateEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }
        public event EventHandler<DevExpress.XtraEditors.Calendar.CustomDrawDayNumberCellEventArgs> DrawItem { add { Properties.DrawItem += value; } remove { Properties.DrawItem -= value; } }
        protected override bool ShowsButton(EditorButton button) { return base.ShowsButton(button) && button.Kind != ButtonPredefines.Combo && button.Kind != ButtonPredefines.DropDown; }

        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override void ShowValue()
        {
            // A value that is not a DateTime, such as null, leaves the picker showing whatever
            // date it showed before, because DateTimePicker has no empty state. A DevExpress
            // DateEdit shows empty (or its null text) for a null value.
            if (EditValue is DateTime)
            {
                DateTime value = (DateTime)EditValue;
                if (value < Picker.MinDate) value = Picker.MinDate;
                if (value > Picker.MaxDate) value = Picker.MaxDate;
                Picker.Value = value;
            }
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            Picker.Enabled = Properties.Enabled && !Properties.ReadOnly;
            string mask = Properties.Mask.EditMask;
            if (!string.IsNullOrEmpty(mask) && Properties.Mask.MaskType == DevExpress.XtraEditors.Mask.MaskType.DateTime) { Picker.Format = DateTimePickerFormat.Custom; Picker.CustomFormat = mask; }
            else if (!string.IsNullOrEmpty(Properties.DisplayFormat.FormatString)) { Picker.Format = DateTimePickerFormat.Custom; Picker.CustomFormat = Properties.DisplayFormat.FormatString; }
            if (Properties.MinValue > DateTimePicker.MinimumDateTime && Properties.MinValue < DateTimePicker.MaximumDateTime) Picker.MinDate = Properties.MinValue;
            if (Properties.MaxValue < DateTimePicker.MaximumDateTime && Properties.MaxValue > DateTimePicker.MinimumDateTime) Picker.MaxDate = Properties.MaxValue;
        }
    }

    /// <summary>A read-only text with a drop-down button that shows Properties.PopupControl.</summary>
    public class PopupContainerEdit : PopupBaseEdit
    {
        private ToolStripDropDown dropDown;

        public PopupContainerEdit() { TextBox.ReadOnly = true; TextBox.Click += (s, e) => { if (!IsPopupOpen) ShowPopup(); }; }

        public override string EditorTypeName { get { return "PopupContainerEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemPopupContainerEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemPopupContainerEdit Properties { get { return (RepositoryItemPopupContainerEdit)base.Properties; } }
        public override bool IsPopupOpen { get { return dropDown != null && dropDown.Visible; } }
        public event QueryResultValueEventHandler QueryResultValue;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            TextBox.ReadOnly = true;
            bool hasCombo = false;
            foreach (EditorButton button in Properties.Buttons) hasCombo |= button.Kind == ButtonPredefines.Combo;
            if (!hasCombo && !Properties.IsLoading) { Properties.BeginUpdate(); Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo)); Properties.EndUpdate(); }
        }

        protected override void ShowValue()
        {
            string text = Properties.GetDisplayText(EditValue);
            TextBox.Text = Properties.RaiseQueryDisplayText(this, EditValue, text);
        }

        protected override bool DoShowPopup()
        {
            PopupContainerControl popup = Properties.PopupControl;
            if (popup == null) return false;
            popup.OwnerEdit = this;
            if (dropDown == null)
            {
                dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = Properties.CloseOnOuterMouseClick };
                dropDown.Closed += (s, e) => { if (dropDown.Items.Count > 0) dropDown.Items.Clear(); };
            }
            Size size = popup.Size;
            if (Properties.PopupFormSize.Width > 0) size = Properties.PopupFormSize;
            if (size.Width < Width) size.Width = Width;
            popup.Size = size;
            popup.Visible = true;
            ToolStripControlHost host = new ToolStripControlHost(popup) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = size };
            dropDown.Items.Clear();
            dropDown.Items.Add(host);
            dropDown.Show(this, new Point(0, Height));
            return true;
        }

        protected override void DoClosePopup(bool accept)
        {
            if (!IsPopupOpen) return;
            object value = EditValue;
            if (accept)
            {
                QueryResultValueEventArgs args = new QueryResultValueEventArgs(value);
                QueryResultValue?.Invoke(this, args);
                value = Properties.RaiseQueryResultValue(this, args.Value);
            }
            if (!RaiseCloseUp(value, accept)) return;
            dropDown.Close();
            UpdateDisplayText();
        }
    }

    /// <summary>The panel a PopupContainerEdit drops down.</summary>
    public class PopupContainerControl : PanelControl
    {
        public PopupContainerControl() { Visible = false; }
        public PopupContainerEdit OwnerEdit { get; internal set; }
    }

    /// <summary>A numeric editor (a WinForms NumericUpDown); EditValue is a decimal.</summary>
    public class SpinEdit : BaseEdit
    {
        protected readonly NumericUpDown Spin = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };

        public SpinEdit()
        {
            Spin.ValueChanged += (s, e) => { if (!Updating) TakeValue(Spin.Value); };
            InnerControl = Spin;
            base.EditValue = 0m;
        }

        public override string EditorTypeName { get { return "SpinEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemSpinEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }

        public decimal Value
        {
            get { try { return EditValue == null || EditValue is DBNull ? 0m : Convert.ToDecimal(EditValue); } catch (FormatException) { return 0m; } }
            set { EditValue = value; }
        }

        public event ButtonPressedEventHandler ButtonClick;
        /// <summary>Raised when Value changes (with EditValueChanged).</summary>
        public event EventHandler ValueChanged { add { EditValueChanged += value; } remove { EditValueChanged -= value; } }

        private decimal Clamp(decimal value)
        {
            RepositoryItemSpinEdit p = Properties;
            if (p.MinValue != 0 || p.MaxValue != 0) { if (value > p.MaxValue) value = p.MaxValue; if (value < p.MinValue) value = p.MinValue; }
            return value;
        }

        protected override void ShowValue() { Spin.Value = Clamp(Value); }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            RepositoryItemSpinEdit p = Properties;
            bool limited = p.MinValue != 0 || p.MaxValue != 0;
            Spin.Minimum = limited ? p.MinValue : decimal.MinValue;
            Spin.Maximum = limited ? Math.Max(p.MinValue, p.MaxValue) : decimal.MaxValue;
            Spin.Increment = p.Increment;
            string mask = p.Mask.EditMask ?? "";
            int decimals = 0;
            if (p.IsFloatValue)
            {
                int dot = mask.IndexOf('.');
                decimals = dot >= 0 ? mask.Length - dot - 1 : (p.Increment != decimal.Truncate(p.Increment) ? 2 : 0);
                if (decimals > 6) decimals = 6;
            }
            Spin.DecimalPlaces = decimals;
            Spin.ReadOnly = p.ReadOnly;
            Spin.Enabled = p.Enabled;
            // left: Mono draws a right-aligned value under the up-down buttons
            Spin.TextAlign = HorizontalAlignment.Left;
        }
    }

    /// <summary>A check box; EditValue is Properties.ValueChecked or ValueUnchecked.</summary>
    public class CheckEdit : BaseEdit
    {
        protected readonly CheckBox CheckBox = new CheckBox { AutoSize = false };

        public CheckEdit()
        {
            CheckBox.CheckStateChanged += (s, e) =>
            {
                if (Updating) return;
                RepositoryItemCheckEdit p = Properties;
                TakeValue(CheckBox.CheckState == System.Windows.Forms.CheckState.Checked ? p.ValueChecked : CheckBox.CheckState == System.Windows.Forms.CheckState.Unchecked ? p.ValueUnchecked : p.ValueGrayed);
            };
            InnerControl = CheckBox;
            base.EditValue = false;
        }

        protected override Size DefaultEditSize { get { return new Size(75, 19); } }
        public override string EditorTypeName { get { return "CheckEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemCheckEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }

        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;

        public bool Checked { get { return Equals(EditValue, Properties.ValueChecked); } set { EditValue = value ? Properties.ValueChecked : Properties.ValueUnchecked; } }

        public System.Windows.Forms.CheckState CheckState
        {
            get { return Equals(EditValue, Properties.ValueChecked) ? System.Windows.Forms.CheckState.Checked : Equals(EditValue, Properties.ValueUnchecked) ? System.Windows.Forms.CheckState.Unchecked : System.Windows.Forms.CheckState.Indeterminate; }
            set { EditValue = value == System.Windows.Forms.CheckState.Checked ? Properties.ValueChecked : value == System.Windows.Forms.CheckState.Unchecked ? Properties.ValueUnchecked : Properties.ValueGrayed; }
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            CheckStateChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseCheckedChanged(this);
        }

        protected override void ShowValue() { CheckBox.CheckState = CheckState; }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            CheckBox.Text = Properties.Caption;
            CheckBox.ThreeState = Properties.AllowGrayed;
            CheckBox.AutoCheck = !Properties.ReadOnly;
        }

        public override string Text { get { return Properties.Caption; } set { Properties.Caption = value; CheckBox.Text = value; } }
    }

    /// <summary>An on/off switch drawn by the painter of its kind; a click or Space toggles it.</summary>
    public class ToggleSwitch : BaseEdit
    {
        public ToggleSwitch() { base.EditValue = false; SetStyle(ControlStyles.Selectable, true); TabStop = true; }

        protected override Size DefaultEditSize { get { return new Size(95, 24); } }
        public override string EditorTypeName { get { return "ToggleSwitch"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemToggleSwitch(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemToggleSwitch Properties { get { return (RepositoryItemToggleSwitch)base.Properties; } }

        public event EventHandler Toggled;

        public bool IsOn { get { return Equals(EditValue, Properties.ValueChecked); } set { EditValue = value ? Properties.ValueChecked : Properties.ValueUnchecked; } }

        public void Toggle() { if (!Properties.ReadOnly && Enabled) IsOn = !IsOn; }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            Toggled?.Invoke(this, EventArgs.Empty);
            Properties.RaiseToggled(this);
            Properties.RaiseCheckedChanged(this);
        }

        protected override void OnMouseClick(MouseEventArgs e) { base.OnMouseClick(e); if (e.Button == MouseButtons.Left) Toggle(); }
        protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); if (e.KeyCode == Keys.Space) Toggle(); }
    }

    /// <summary>A group of radio buttons, one per Properties.Items; EditValue is the checked item's value.</summary>
    public class RadioGroup : BaseEdit
    {
        private readonly TableLayoutPanel panel = new TableLayoutPanel { Margin = Padding.Empty, Padding = Padding.Empty };

        public RadioGroup()
        {
            Properties.Items.CollectionChanged += (s, e) => BuildButtons();
            InnerControl = panel;
        }

        protected override Size DefaultEditSize { get { return new Size(100, 96); } }
        public override string EditorTypeName { get { return "RadioGroup"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemRadioGroup(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemRadioGroup Properties { get { return (RepositoryItemRadioGroup)base.Properties; } }

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return Properties.Items.GetItemIndexByValue(EditValue); }
            set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null; }
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseSelectedIndexChanged(this);
        }

        /// <summary>The columns of the items: Columns, all in one row when they flow, else as many as the height needs (Columns 0).</summary>
        internal int ItemColumns
        {
            get
            {
                int count = Math.Max(1, Properties.Items.Count);
                if (Properties.Columns > 0) return Properties.Columns;
                if (Properties.ItemsLayout == RadioGroupItemsLayout.Flow) return count;
                int rows = Math.Max(1, Math.Min(count, ClientSize.Height / (Font.Height + 6)));
                return (count + rows - 1) / rows;
            }
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); if (panel.ColumnCount != ItemColumns) BuildButtons(); }

        private void BuildButtons()
        {
            panel.SuspendLayout();
            panel.Controls.Clear();
            int count = Properties.Items.Count;
            bool flow = Properties.ItemsLayout == RadioGroupItemsLayout.Flow;
            int columns = ItemColumns;
            panel.ColumnCount = columns;
            panel.RowCount = Math.Max(1, (count + columns - 1) / columns);
            panel.ColumnStyles.Clear();
            panel.RowStyles.Clear();
            for (int c = 0; c < columns; c++) panel.ColumnStyles.Add(new ColumnStyle(flow ? SizeType.AutoSize : SizeType.Percent, 100f / columns));
            for (int r = 0; r < panel.RowCount; r++) panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / panel.RowCount));
            for (int i = 0; i < count; i++)
            {
                RadioGroupItem item = Properties.Items[i];
                RadioButton button = new RadioButton { Text = item.Description, Enabled = item.Enabled, AutoSize = true, Tag = item, Margin = new Padding(2) };
                button.CheckedChanged += (s, e) => { if (!Updating && button.Checked) TakeValue(item.Value); };
                panel.Controls.Add(button, i % columns, i / columns);
            }
            panel.ResumeLayout();
            RefreshEditValue();
        }

        protected override void ShowValue()
        {
            foreach (Control control in panel.Controls)
            {
                RadioButton button = control as RadioButton;
                if (button != null) button.Checked = Equals(((RadioGroupItem)button.Tag).Value, EditValue);
            }
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (panel.Controls.Count != Properties.Items.Count) BuildButtons();
            foreach (Control control in panel.Controls) { control.Enabled = Properties.Enabled && !Properties.ReadOnly && ((RadioGroupItem)control.Tag).Enabled; }
        }
    }

    /// <summary>A slider (a WinForms TrackBar); EditValue is an int.</summary>
    public class TrackBarControl : BaseEdit
    {
        protected readonly TrackBar TrackBar = new TrackBar { AutoSize = false };
        private readonly ToolTip valueToolTip = new ToolTip();

        public TrackBarControl()
        {
            TrackBar.ValueChanged += (s, e) =>
            {
                if (Updating) return;
                TakeValue(TrackBar.Value);
                if (Properties.ShowValueToolTip) valueToolTip.Show(Properties.RaiseBeforeShowValueToolTip(this, TrackBar.Value), this, Width / 2, -20, 1000);
            };
            TrackBar.Scroll += (s, e) => Scroll?.Invoke(this, EventArgs.Empty);
            TrackBar.MouseUp += (s, e) => OnMouseUp(e);
            TrackBar.MouseDown += (s, e) => OnMouseDown(e);
            InnerControl = TrackBar;
            base.EditValue = 0;
        }

        protected override Size DefaultEditSize { get { return new Size(104, 45); } }
        public override string EditorTypeName { get { return "TrackBarControl"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemTrackBar(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemTrackBar Properties { get { return (RepositoryItemTrackBar)base.Properties; } }
        public new DevExpress.XtraEditors.ViewInfo.TrackBarViewInfo ViewInfo { get { return base.ViewInfo as DevExpress.XtraEditors.ViewInfo.TrackBarViewInfo; } }
        /// <summary>The size the track bar needs with its ticks and labels.</summary>
        public Size CalcBestSize() { return new Size(Width, TrackBar.PreferredSize.Height + (Properties.ShowLabels && Properties.Labels.Count > 0 ? Font.Height + 4 : 0)); }

        public event EventHandler Scroll;
        public event EventHandler ValueChanged;

        public int Value { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }

        protected override void OnEditValueChanged() { base.OnEditValueChanged(); ValueChanged?.Invoke(this, EventArgs.Empty); }

        protected override void ShowValue() { TrackBar.Value = Math.Max(TrackBar.Minimum, Math.Min(TrackBar.Maximum, Value)); }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            RepositoryItemTrackBar p = Properties;
            TrackBar.Minimum = p.Minimum;
            TrackBar.Maximum = Math.Max(p.Minimum, p.Maximum);
            TrackBar.SmallChange = p.SmallChange;
            TrackBar.LargeChange = p.LargeChange;
            TrackBar.TickFrequency = Math.Max(1, p.TickFrequency);
            TrackBar.TickStyle = p.TickStyle;
            TrackBar.Orientation = p.Orientation;
            TrackBar.Enabled = p.Enabled && !p.ReadOnly;
        }
    }

    public class ProgressBarControl : BaseEdit
    {
        protected readonly ProgressBar ProgressBar = new ProgressBar();
        public ProgressBarControl() { InnerControl = ProgressBar; base.EditValue = 0; }
        public override string EditorTypeName { get { return "ProgressBarControl"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemProgressBar(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemProgressBar Properties { get { return (RepositoryItemProgressBar)base.Properties; } }
        public int Position { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }
        public void PerformStep() { Position = Math.Min(Properties.Maximum, Position + Properties.Step); }
        protected override void ShowValue() { ProgressBar.Minimum = Properties.Minimum; ProgressBar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum); ProgressBar.Value = Math.Max(ProgressBar.Minimum, Math.Min(ProgressBar.Maximum, Position)); }
    }

    public class MarqueeProgressBarControl : BaseEdit
    {
        protected readonly ProgressBar ProgressBar = new ProgressBar { Style = ProgressBarStyle.Marquee };
        public MarqueeProgressBarControl() { InnerControl = ProgressBar; }
        public override string EditorTypeName { get { return "MarqueeProgressBarControl"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemMarqueeProgressBar(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemMarqueeProgressBar Properties { get { return (RepositoryItemMarqueeProgressBar)base.Properties; } }
        protected override void ShowValue() { }
        protected override void ApplyProperties() { base.ApplyProperties(); ProgressBar.MarqueeAnimationSpeed = Properties.Stopped ? 0 : Properties.MarqueeAnimationSpeed; }
    }

    public class PictureEdit : BaseEdit
    {
        protected readonly PictureBox PictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom };
        public PictureEdit() { InnerControl = PictureBox; }
        public override string EditorTypeName { get { return "PictureEdit"; } }
        protected override RepositoryItem CreateDefaultRepositoryItem() { return new RepositoryItemPictureEdit(); }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemPictureEdit Properties { get { return (RepositoryItemPictureEdit)base.Properties; } }
        public Image Image { get { return EditValue as Image; } set { EditValue = value; } }
        protected override void ShowValue() { PictureBox.Image = EditValue as Image; }
    }

    /// <summary>A text label drawn with its Appearance; an optional line beside it.</summary>
    public class LabelControl : BaseControl
    {
        public LabelControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            BackColor = Color.Transparent;
            Appearance.Changed += (s, e) => { UpdateSize(); Invalidate(); };
            TabStop = false;
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode { get; set; }
        public LineLocation LineLocation { get; set; }
        public System.Drawing.Drawing2D.DashStyle LineStyle { get; set; }
        public bool LineVisible { get; set; }
        public LineOrientation LineOrientation { get; set; }
        public Color LineColor { get; set; }
        public bool AllowHtmlString { get; set; }
        public bool UseMnemonic { get; set; } = true;
        public BorderStyles BorderStyle { get; set; }
        public Image Image { get { return Appearance.Image; } set { Appearance.Image = value; Invalidate(); } }
        public ImageAlignToText ImageAlignToText { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); UpdateSize(); Invalidate(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); UpdateSize(); Invalidate(); }

        private Font DrawFont { get { return Appearance.Options.UseFont && Appearance.HasFont ? Appearance.Font : Font; } }

        private void UpdateSize()
        {
            if (AutoSizeMode == LabelAutoSizeMode.None || AutoSizeMode == LabelAutoSizeMode.Vertical) return;
            if (Dock == DockStyle.Fill) return;
            Size = ContentSize();
        }

        /// <summary>The size of the text and image with the padding.</summary>
        internal Size ContentSize()
        {
            Size text = TextRenderer.MeasureText(Text ?? "", DrawFont);
            Image image = Appearance.Image ?? ImageOptions.Image;
            int width = text.Width + Padding.Horizontal + (image != null ? image.Width + 4 : 0);
            int height = Math.Max(text.Height, image != null ? image.Height : 0) + Padding.Vertical;
            return new Size(width, height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle bounds = new Rectangle(Padding.Left, Padding.Top, Math.Max(0, Width - Padding.Horizontal), Math.Max(0, Height - Padding.Vertical));
            if (!Appearance.BackColor.IsEmpty) using (Brush back = new SolidBrush(Appearance.BackColor)) e.Graphics.FillRectangle(back, ClientRectangle);
            Image image = Appearance.Image ?? ImageOptions.Image;
            if (image != null)
            {
                e.Graphics.DrawImage(image, bounds.X, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
                bounds.X += image.Width + 4; bounds.Width = Math.Max(0, bounds.Width - image.Width - 4);
            }
            Color color = Enabled ? (Appearance.ForeColor.IsEmpty ? ForeColor : Appearance.ForeColor) : SystemColors.GrayText;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            HorzAlignment align = Appearance.TextOptions.HAlignment;
            if (align == HorzAlignment.Center) flags |= TextFormatFlags.HorizontalCenter; else if (align == HorzAlignment.Far) flags |= TextFormatFlags.Right;
            if (Appearance.TextOptions.WordWrap == WordWrap.Wrap || AutoSizeMode == LabelAutoSizeMode.Vertical) flags |= TextFormatFlags.WordBreak;
            if (Appearance.TextOptions.VAlignment == VertAlignment.Top) flags = (flags & ~TextFormatFlags.VerticalCenter) | TextFormatFlags.Top;
            // AllowHtmlString is kept but never read, so markup in Text is drawn literally, tags
            // included. A DevExpress LabelControl with AllowHtmlString set renders its supported
            // HTML-like tags, such as bold and colour, instead of showing them.
            TextRenderer.DrawText(e.Graphics, Text, DrawFont, bounds, color, flags);
            if (LineVisible || LineLocation == LineLocation.Bottom || LineLocation == LineLocation.Center)
            {
                using (Pen pen = new Pen(LineColor.IsEmpty ? SystemColors.ControlDark : LineColor) { DashStyle = LineStyle })
                {
                    int y = LineLocation == LineLocation.Center ? Height / 2 : Height - 1;
                    if (LineLocation == LineLocation.Bottom || LineLocation == LineLocation.Center) e.Graphics.DrawLine(pen, 0, y, Width, y);
                }
            }
        }
    }

    /// <summary>A push button (a WinForms Button).</summary>
    public class SimpleButton : Button
    {
        private Image image;

        public SimpleButton()
        {
            Appearance.Changed += (s, e) => ApplyAppearance();
            ImageOptions = new SimpleButtonImageOptions(this);
        }

        public new AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public SimpleButtonImageOptions ImageOptions { get; }
        public ImageLocation ImageLocation { get { return ImageOptions.Location; } set { ImageOptions.Location = value; } }
        public new Image Image { get { return image; } set { image = value; base.Image = value; if (value != null) TextImageRelation = TextImageRelation.ImageBeforeText; } }
        public bool AllowFocus { get { return GetStyle(ControlStyles.Selectable); } set { SetStyle(ControlStyles.Selectable, value); TabStop = value; } }
        public bool AutoWidthInLayoutControl { get; set; }
        public BorderStyles ButtonStyle { get; set; }
        public IStyleController StyleController { get; set; }
        public string ToolTip { get { return toolTip.GetToolTip(this); } set { toolTip.SetToolTip(this, value); } }
        public string ToolTipTitle { get; set; }
        public SuperToolTip SuperTip { get { return superTip; } set { superTip = value; toolTip.SetToolTip(this, value?.ToString()); } }
        public ToolTipController ToolTipController { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public bool AllowHtmlDraw { get; set; }
        private readonly ToolTip toolTip = new ToolTip();
        private SuperToolTip superTip;

        private void ApplyAppearance()
        {
            if (Appearance.Options.UseFont && Appearance.HasFont) Font = Appearance.Font;
            if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
        }

        public class SimpleButtonImageOptions : ImageOptions
        {
            private readonly SimpleButton owner;
            internal SimpleButtonImageOptions(SimpleButton owner) { this.owner = owner; }
            public new Image Image { get { return owner.Image; } set { owner.Image = value; } }
        }
    }

    public class DropDownButton : SimpleButton
    {
        /// <summary>
        /// DropDownControl and ShowArrowButton are only kept: no arrow part is drawn, nothing drops
        /// down and ArrowButtonClick is never raised. A DevExpress DropDownButton draws an arrow
        /// part and opens the assigned DropDownControl from it.
        /// </summary>
        public object DropDownControl { get; set; }
        public bool ShowArrowButton { get; set; } = true;
        public event EventHandler ArrowButtonClick;
    }

    /// <summary>A panel (a WinForms Panel) with an optional border.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle = BorderStyles.Default;

        public PanelControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Appearance.Changed += (s, e) => { if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor; Invalidate(); };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public new BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public IStyleController StyleController { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public Image ContentImage { get; set; }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ContentImage != null) e.Graphics.DrawImage(ContentImage, 0, 0);
            if (borderStyle != BorderStyles.NoBorder) ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    /// <summary>A panel with a caption bar.</summary>
    public class GroupControl : PanelControl
    {
        private const int CaptionHeight = 22;

        public GroupControl() { base.Padding = new Padding(2, CaptionHeight, 2, 2); }

        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public bool ShowCaption { get { return showCaption; } set { showCaption = value; base.Padding = new Padding(2, value ? CaptionHeight : 2, 2, 2); Invalidate(); } }
        private bool showCaption = true;
        public Locations CaptionLocation { get; set; }
        public Image CaptionImage { get; set; }
        public GroupCaptionImageOptions CaptionImageOptions { get; } = new GroupCaptionImageOptions();
        public string ToolTip { get; set; }
        public override string Text { get { return base.Text; } set { base.Text = value; Invalidate(); } }
        /// <summary>
        /// The buttons added here are never drawn in the caption and CustomButtonClick is never
        /// raised. DevExpress GroupControl shows its custom header buttons in the caption bar and
        /// raises CustomButtonClick when one is clicked.
        /// </summary>
        public DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection CustomHeaderButtons { get; } = new DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection();
        public event DevExpress.XtraBars.Docking2010.BaseButtonEventHandler CustomButtonClick;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showCaption) return;
            Rectangle caption = new Rectangle(1, 1, Width - 2, CaptionHeight - 2);
            using (Brush brush = new SolidBrush(AppearanceCaption.BackColor.IsEmpty ? SystemColors.ControlLight : AppearanceCaption.BackColor)) e.Graphics.FillRectangle(brush, caption);
            Image image = CaptionImage ?? CaptionImageOptions.Image;
            int x = 4;
            if (image != null) { e.Graphics.DrawImage(image, x, (CaptionHeight - image.Height) / 2, image.Width, image.Height); x += image.Width + 4; }
            Font font = AppearanceCaption.Options.UseFont && AppearanceCaption.HasFont ? AppearanceCaption.Font : Font;
            TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(x, 1, Width - x - 2, CaptionHeight - 2),
                AppearanceCaption.ForeColor.IsEmpty ? ForeColor : AppearanceCaption.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public class GroupCaptionImageOptions : ImageOptions { }

    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl() { AutoScroll = true; }
        /// <summary>Mono leaves a scroll bar's Maximum at -1 after a layout with no room, then throws setting its Value to 0.</summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (HorizontalScroll.Maximum < 0) HorizontalScroll.Maximum = 0;
            if (VerticalScroll.Maximum < 0) VerticalScroll.Maximum = 0;
            base.OnSizeChanged(e);
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public bool FireScrollEventOnMouseWheel { get; set; }
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl() { }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
    }

    /// <summary>A form (a WinForms Form); skins are kept as settings.</summary>
    public class XtraForm : Form
    {
        public XtraForm() { }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        /// <summary>
        /// AllowFormSkin is only a setting here: the form keeps the standard Windows frame and
        /// title bar. In DevExpress, an XtraForm with AllowFormSkin set paints its title bar and
        /// borders with the current skin.
        /// </summary>
        public bool AllowFormSkin { get; set; } = true;
        public bool AllowMdiBar { get; set; }
        public FormShowMode ShowMode { get; set; }
    }

    public enum FormShowMode { Default, AfterInitialization }

    /// <summary>A list box (a WinForms ListBox); handlers of DrawItem paint the items (owner draw).</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private ListBoxDrawItemEventHandler drawItem;

        public ListBoxControl() { }
        public void BeginInit() { }
        public void EndInit() { }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public IStyleController StyleController { get; set; }
        public bool HotTrackItems { get; set; }

        public new event ListBoxDrawItemEventHandler DrawItem
        {
            add { drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; }
            remove { drawItem -= value; if (drawItem == null) DrawMode = DrawMode.Normal; }
        }

        /// <summary>The value of the item at index (its ValueMember field, else the item).</summary>
        public object GetItemValue(int index) { return index < 0 || index >= Items.Count ? null : FilterItemOnProperty(Items[index], ValueMember); }

        protected override void OnSelectedIndexChanged(EventArgs e) { OnSelectionChanged(); }
        /// <summary>Raises SelectedIndexChanged (and the selected value's change).</summary>
        protected virtual void OnSelectionChanged() { base.OnSelectedIndexChanged(EventArgs.Empty); }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            AppearanceObject appearance = new AppearanceObject(Appearance);
            if (!appearance.HasFont) appearance.Font = Font;
            ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics), appearance, e.Bounds, Items[e.Index], e.Index, e.State);
            drawItem?.Invoke(this, args);
            if (args.Handled) return;
            e.DrawBackground();
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            e.DrawFocusRectangle();
        }
    }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state)
        { Cache = cache; Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public AppearanceObject Appearance { get; }
        public Rectangle Bounds { get; }
        public object Item { get; }
        public int Index { get; }
        public DrawItemState State { get; }
        public bool Handled { get; set; }
    }
    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class ListBoxItemCollection : ArrayList { }

    /// <summary>A list of check boxes (a WinForms CheckedListBox).</summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        public CheckedListBoxControl() { CheckOnClick = true; }
        public void BeginInit() { }
        public void EndInit() { }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public IStyleController StyleController { get; set; }
        public bool HotTrackItems { get; set; }
        public bool ShowFocusRect { get; set; } = true;
        public int ItemCount { get { return Items.Count; } }
        public object GetItem(int index) { return Items[index]; }
        public void CheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, true); }
        public void UnCheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, false); }

        /// <summary>Asks OnSetItemCheckState before a check state changes; a cancel keeps the old state.</summary>
        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            ItemCheckingEventArgs e = new ItemCheckingEventArgs(ice.Index, ice.NewValue, ice.CurrentValue);
            OnSetItemCheckState(e);
            if (e.Cancel) { ice.NewValue = ice.CurrentValue; return; }
            base.OnItemCheck(ice);
        }

        protected virtual void OnSetItemCheckState(ItemCheckingEventArgs e) { }

        /// <summary>A box without selection (SelectionMode None) takes a data source too: Mono's list box would select its current item and throw.</summary>
        protected override void OnDataSourceChanged(EventArgs e)
        {
            if (SelectionMode != SelectionMode.None) { base.OnDataSourceChanged(e); return; }
            SelectionMode = SelectionMode.One;
            base.OnDataSourceChanged(e);
            ClearSelected();
            SelectionMode = SelectionMode.None;
        }
    }

    /// <summary>A horizontal or vertical line.</summary>
    public class SeparatorControl : Control
    {
        public SeparatorControl() { SetStyle(ControlStyles.Selectable, false); TabStop = false; }
        public Color LineColor { get; set; } = SystemColors.ControlDark;
        public Orientation LineOrientation { get; set; }
        public int LineThickness { get; set; } = 1;
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Pen pen = new Pen(LineColor, LineThickness))
                if (LineOrientation == Orientation.Horizontal) e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
                else e.Graphics.DrawLine(pen, Width / 2, 0, Width / 2, Height);
        }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// Each overload shows the standard WinForms MessageBox with the same arguments. DevExpress
        /// XtraMessageBox shows its own skinned dialog form instead, so size, fonts and button look
        /// differ from the real one.
        /// </summary>
        public static DialogResult Show(string text) { return MessageBox.Show(text); }
        public static DialogResult Show(string text, string caption) { return MessageBox.Show(text, caption); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(owner, text, caption, buttons, icon); }
    }
}

namespace DevExpress.XtraEditors.ButtonPanel
{
    public interface IBaseButton { string Caption { get; } object Tag { get; } IButtonProperties Properties { get; } }
    public interface IButtonProperties { bool Enabled { get; set; } bool Visible { get; set; } string Caption { get; set; } }
    public class BaseButtonCollection : CollectionBase
    {
        public IBaseButton this[int index] { get { return (IBaseButton)List[index]; } }
        public int Add(IBaseButton button) { return List.Add(button); }
        public void AddRange(IBaseButton[] buttons) { foreach (IBaseButton b in buttons) List.Add(b); }
    }
}

