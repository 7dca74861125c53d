// Stand-in for DevExpress.XtraEditors.Controls, .Mask, .Registrator, .Drawing, .ViewInfo and DevExpress.Accessibility
// (editor buttons, item collections, event arguments, editor registration, painters and view infos) of DevExpress WinForms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Ellipsis, Close, Right, Left, Up, Down, OK, Plus, Minus, Redo, Undo, Combo, SpinUp, SpinDown, SpinLeft, SpinRight, Delete, Search, Clear, Separator, DropDown, Glyph }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PopupCloseMode { Normal, Immediate, Cancel, ButtonClick, CloseUpKey }
    public enum CheckStyles { Standard, Radio, UserDefined, Style1 }
    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }

    /// <summary>A button of a ButtonEdit (spin, combo, ellipsis, glyph).</summary>
    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, Image image, SuperToolTip superTip) : this(kind) { Image = image; SuperTip = superTip; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image)
            : this(kind) { Caption = caption; Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; ImageLocation = imageLocation; Image = image; }
        /// <summary>
        /// The appearance argument and the image-transparency flag are ignored here, so the button
        /// keeps a default Appearance, unlike DevExpress, where the constructor applies the given
        /// appearance to the button.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image,
            KeyShortcut shortcut, SerializableAppearanceObject appearance, string toolTip, object tag, SuperToolTip superTip, bool enableImageTransparency)
            : this(kind, caption, width, enabled, visible, isLeft, imageLocation, image) { Shortcut = shortcut; ToolTip = toolTip; Tag = tag; SuperTip = superTip; }
        /// <summary>
        /// The four appearance arguments and the tooltip anchor are ignored here, so the button
        /// keeps a default Appearance, unlike DevExpress, where the constructor applies the normal,
        /// hovered, pressed and disabled appearances and the anchor to the button.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image,
            KeyShortcut shortcut, SerializableAppearanceObject appearance, SerializableAppearanceObject appearanceHovered, SerializableAppearanceObject appearancePressed,
            SerializableAppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
            : this(kind, caption, width, enabled, visible, isLeft, imageLocation, image) { Shortcut = shortcut; ToolTip = toolTip; Tag = tag; SuperTip = superTip; }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public int Width { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool IsLeft { get; set; }
        public bool IsDefaultButton { get; set; }
        public ImageLocation ImageLocation { get; set; }
        public Image Image { get; set; }
        public KeyShortcut Shortcut { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public event EventHandler Click;
        public void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
        public int Index { get { return Collection == null ? -1 : Collection.IndexOf(this); } }
        internal EditorButtonCollection Collection;

        internal string Glyph
        {
            get
            {
                switch (Kind)
                {
                    case ButtonPredefines.Combo: case ButtonPredefines.DropDown: case ButtonPredefines.Down: return "▼";
                    case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "▲";
                    case ButtonPredefines.Left: case ButtonPredefines.SpinLeft: return "◄";
                    case ButtonPredefines.Right: case ButtonPredefines.SpinRight: return "►";
                    case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "×";
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "-";
                    case ButtonPredefines.OK: return "OK";
                    case ButtonPredefines.Glyph: return Caption;
                    default: return "…";
                }
            }
        }
    }

    public enum ToolTipAnchor { Default, Object, Cursor }

    public class EditorButtonCollection : CollectionBase
    {
        public event EventHandler CollectionChanged;
        public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
        public int Add(EditorButton button) { button.Collection = this; return List.Add(button); }
        public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) Add(b); }
        public void Insert(int index, EditorButton button) { button.Collection = this; List.Insert(index, button); }
        public void Remove(EditorButton button) { List.Remove(button); }
        public int IndexOf(EditorButton button) { return List.IndexOf(button); }
        public bool Contains(EditorButton button) { return List.Contains(button); }
        protected override void OnClearComplete() { CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnInsertComplete(int index, object value) { CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnRemoveComplete(int index, object value) { CollectionChanged?.Invoke(this, EventArgs.Empty); }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public ChangingEventArgs(object oldValue, object newValue, bool cancel) : this(oldValue, newValue) { Cancel = cancel; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    /// <summary>A check state about to change in a CheckedListBoxControl; Cancel keeps the old one.</summary>
    public class ItemCheckingEventArgs : CancelEventArgs
    {
        public ItemCheckingEventArgs(int index, CheckState newValue, CheckState oldValue) { Index = index; NewValue = newValue; OldValue = oldValue; }
        public int Index { get; }
        public CheckState NewValue { get; set; }
        public CheckState OldValue { get; }
    }

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value) : this(value, true) { }
        public CloseUpEventArgs(object value, bool acceptValue) : this(value, acceptValue, PopupCloseMode.Normal) { }
        public CloseUpEventArgs(object value, bool acceptValue, PopupCloseMode closeMode) { Value = value; AcceptValue = acceptValue; CloseMode = closeMode; }
        public object Value { get; set; }
        public bool AcceptValue { get; set; }
        public PopupCloseMode CloseMode { get; }
    }
    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class QueryResultValueEventArgs : EventArgs
    {
        public QueryResultValueEventArgs() { }
        public QueryResultValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
    }
    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);

    public class QueryDisplayTextEventArgs : EventArgs
    {
        public QueryDisplayTextEventArgs(object editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object EditValue { get; }
        public string DisplayText { get; set; }
    }
    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    public class ComboBoxItemCollection : CollectionBase
    {
        private int updateCount;
        public event EventHandler CollectionChanged;
        public object this[int index] { get { return List[index]; } set { List[index] = value; } }
        public int Add(object item) { return List.Add(item); }
        public void AddRange(object[] items) { BeginUpdate(); foreach (object item in items) List.Add(item); EndUpdate(); }
        public void AddRange(ICollection items) { BeginUpdate(); foreach (object item in items) List.Add(item); EndUpdate(); }
        public void Insert(int index, object item) { List.Insert(index, item); }
        public void Remove(object item) { List.Remove(item); }
        public int IndexOf(object item) { return List.IndexOf(item); }
        public bool Contains(object item) { return List.Contains(item); }
        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (--updateCount <= 0) { updateCount = 0; OnChanged(); } }
        private void OnChanged() { if (updateCount == 0) CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnClearComplete() { OnChanged(); }
        protected override void OnInsertComplete(int index, object value) { OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { OnChanged(); }
    }

    public class RadioGroupItem
    {
        public RadioGroupItem() { }
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public RadioGroupItem(object value, string description, bool enabled) : this(value, description) { Enabled = enabled; }
        public object Value { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public override string ToString() { return Description; }
    }

    public class RadioGroupItemCollection : CollectionBase
    {
        public event EventHandler CollectionChanged;
        public RadioGroupItem this[int index] { get { return (RadioGroupItem)List[index]; } }
        public int Add(RadioGroupItem item) { return List.Add(item); }
        public void AddRange(RadioGroupItem[] items) { foreach (RadioGroupItem item in items) List.Add(item); }
        public int IndexOf(RadioGroupItem item) { return List.IndexOf(item); }
        public int GetItemIndexByValue(object value) { for (int i = 0; i < Count; i++) if (Equals(this[i].Value, value)) return i; return -1; }
        public void AddEnum(Type enumType) { AddEnum(enumType, null); }
        public void AddEnum(Type enumType, Converter<object, string> displayTextConverter)
        {
            foreach (object value in Enum.GetValues(enumType))
                Add(new RadioGroupItem(value, displayTextConverter != null ? displayTextConverter(value) : value.ToString()));
        }
        public void AddEnum<TEnum>() { AddEnum(typeof(TEnum)); }
        protected override void OnClearComplete() { CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnInsertComplete(int index, object value) { CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnRemoveComplete(int index, object value) { CollectionChanged?.Invoke(this, EventArgs.Empty); }
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo() { }
        public LookUpColumnInfo(string fieldName) { FieldName = fieldName; Caption = fieldName; }
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
        public LookUpColumnInfo(string fieldName, string caption, int width) : this(fieldName, caption) { Width = width; }
        public LookUpColumnInfo(string fieldName, int width) : this(fieldName) { Width = width; }
        /// <summary>
        /// Only the field name, caption, width and visibility are kept here; the format type,
        /// format string and alignment are dropped, unlike DevExpress, where the column stores them
        /// and uses them to format and align its cells.
        /// </summary>
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString, bool visible, HorzAlignment alignment)
            : this(fieldName, caption, width) { Visible = visible; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; } = 20;
        public bool Visible { get; set; } = true;
    }

    public class LookUpColumnInfoCollection : CollectionBase
    {
        public LookUpColumnInfo this[int index] { get { return (LookUpColumnInfo)List[index]; } }
        public LookUpColumnInfo this[string fieldName] { get { foreach (LookUpColumnInfo c in List) if (c.FieldName == fieldName) return c; return null; } }
        public int Add(LookUpColumnInfo column) { return List.Add(column); }
        public void AddRange(LookUpColumnInfo[] columns) { foreach (LookUpColumnInfo c in columns) List.Add(c); }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom, TimeSpan }
    public enum AutoCompleteType { Default, None, Strong, Optimistic }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = "";
        public bool UseMaskAsDisplayFormat { get; set; }
        public bool IgnoreMaskBlank { get; set; } = true;
        public char PlaceHolder { get; set; } = '_';
        public bool SaveLiteral { get; set; } = true;
        public bool ShowPlaceHolders { get; set; } = true;
        public bool BeepOnError { get; set; }
        public AutoCompleteType AutoComplete { get; set; }
        public System.Globalization.CultureInfo Culture { get; set; }
    }
}

namespace DevExpress.XtraEditors.Registrator
{
    public enum EditImageIndexes { TextEdit, ButtonEdit, PopupContainerEdit, ComboBoxEdit, CheckEdit, SpinEdit, MemoEdit, DateEdit, LookUpEdit, ToggleSwitch }

    /// <summary>Names the static method that registers a custom repository item.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UserRepositoryItemAttribute : Attribute
    {
        public UserRepositoryItemAttribute(string registerMethodName) { RegisterMethodName = registerMethodName; }
        public string RegisterMethodName { get; }
    }

    public class UserRepositoryItem { }

    /// <summary>One editor kind: its name, editor, repository item, view info and painter types.</summary>
    public class EditorClassInfo
    {
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, DevExpress.XtraEditors.Drawing.BaseEditPainter painter, bool designTimeVisible)
        { Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType; Painter = painter; DesignTimeVisible = designTimeVisible; }
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, DevExpress.XtraEditors.Drawing.BaseEditPainter painter, bool designTimeVisible, EditImageIndexes imageIndex)
            : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible) { }
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, DevExpress.XtraEditors.Drawing.BaseEditPainter painter, bool designTimeVisible, EditImageIndexes imageIndex, Type accessibleType)
            : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible) { AccessibleType = accessibleType; }
        public string Name { get; }
        public Type EditorType { get; }
        public Type PropertiesType { get; }
        public Type ViewInfoType { get; }
        public DevExpress.XtraEditors.Drawing.BaseEditPainter Painter { get; }
        public bool DesignTimeVisible { get; }
        public Type AccessibleType { get; }

        public RepositoryItem CreateRepositoryItem() { return (RepositoryItem)Activator.CreateInstance(PropertiesType); }
    }

    public class EditorClassInfoCollection : CollectionBase
    {
        public EditorClassInfo this[int index] { get { return (EditorClassInfo)List[index]; } }
        public EditorClassInfo this[string name] { get { foreach (EditorClassInfo info in List) if (info.Name == name) return info; return null; } }
        /// <summary>Adds the kind; a kind registered again under the same name replaces the earlier one.</summary>
        public int Add(EditorClassInfo info)
        {
            EditorClassInfo old = this[info.Name];
            if (old != null) List.Remove(old);
            return List.Add(info);
        }
        public bool Contains(string name) { return this[name] != null; }
    }

    public class EditorRegistrationInfo
    {
        public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();
        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}

namespace DevExpress.Accessibility
{
    public class BaseAccessible { }
    public class PopupEditAccessible : BaseAccessible
    {
        public PopupEditAccessible() { }
        public PopupEditAccessible(RepositoryItem item) { }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>What a painter needs to draw an editor's value: the item, the value and the rectangles.</summary>
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item) { Item = item; Appearance.Assign(item?.Appearance); }
        public RepositoryItem Item { get; }
        public object EditValue { get; set; }
        public string DisplayText { get; set; } = "";
        public Rectangle Bounds { get; set; }
        public Rectangle ContentRect { get; set; }
        public Rectangle ClientRect { get { return Bounds; } }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool IsPrinting { get; set; }
        public bool Focused { get; set; }
        public DevExpress.Utils.Drawing.ObjectState State { get; set; }
        public BaseEdit OwnerEdit { get; internal set; }
        public object Tag { get; set; }

        public virtual void CalcViewInfo(Graphics g) { ContentRect = Rectangle.Inflate(Bounds, -2, -2); }
    }

    public class TextEditViewInfo : BaseEditViewInfo { public TextEditViewInfo(RepositoryItem item) : base(item) { } }
    public class ButtonEditViewInfo : TextEditViewInfo { public ButtonEditViewInfo(RepositoryItem item) : base(item) { } }
    public class PopupBaseEditViewInfo : ButtonEditViewInfo { public PopupBaseEditViewInfo(RepositoryItem item) : base(item) { } }

    public class BaseCheckEditViewInfo : BaseEditViewInfo
    {
        private DevExpress.Utils.Drawing.BaseCheckObjectPainter checkPainter;
        public BaseCheckEditViewInfo(RepositoryItem item) : base(item) { }
        protected virtual DevExpress.Utils.Drawing.BaseCheckObjectPainter CreateCheckPainter() { return new DevExpress.Utils.Drawing.BaseCheckObjectPainter(); }
        public DevExpress.Utils.Drawing.BaseCheckObjectPainter CheckPainter { get { return checkPainter ?? (checkPainter = CreateCheckPainter()); } }
    }

    public class CheckEditViewInfo : BaseCheckEditViewInfo { public CheckEditViewInfo(RepositoryItem item) : base(item) { } }
    public class ToggleSwitchViewInfo : BaseCheckEditViewInfo { public ToggleSwitchViewInfo(RepositoryItem item) : base(item) { } }
}

namespace DevExpress.XtraEditors.Drawing
{
    using DevExpress.XtraEditors.ViewInfo;

    public class ControlGraphicsInfoArgs
    {
        public ControlGraphicsInfoArgs(BaseEditViewInfo viewInfo, DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle bounds) { ViewInfo = viewInfo; Cache = cache; Bounds = bounds; }
        public BaseEditViewInfo ViewInfo { get; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle Bounds { get; }
    }

    /// <summary>Draws an editor from its view info: background, content (text), focus frame.</summary>
    public class BaseEditPainter
    {
        public BaseEditPainter() { }

        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            if (info.ViewInfo == null) return;
            info.ViewInfo.Appearance.DrawBackground(info.Graphics, info.Bounds);
            DrawContent(info);
            if (info.ViewInfo.Focused) DrawFocusRect(info);
        }

        protected virtual void DrawContent(ControlGraphicsInfoArgs info) { DrawText(info); }

        protected virtual void DrawText(ControlGraphicsInfoArgs info)
        {
            BaseEditViewInfo vi = info.ViewInfo;
            vi.Appearance.DrawString(info.Cache, vi.DisplayText ?? "", vi.ContentRect);
        }

        protected virtual void DrawFocusRect(ControlGraphicsInfoArgs info) { DrawFocusRectCore(info); }
        protected virtual void DrawFocusRectCore(ControlGraphicsInfoArgs info) { ControlPaint.DrawFocusRectangle(info.Graphics, Rectangle.Inflate(info.Bounds, -1, -1)); }
    }

    public class TextEditPainter : BaseEditPainter { }
    public class ButtonEditPainter : TextEditPainter { }

    public class CheckEditPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            BaseCheckEditViewInfo vi = info.ViewInfo as BaseCheckEditViewInfo;
            if (vi == null) { base.DrawContent(info); return; }
            bool isOn = vi.EditValue is bool && (bool)vi.EditValue;
            Rectangle bounds = info.Bounds;
            int height = Math.Max(8, bounds.Height - 4);
            Rectangle glyph = new Rectangle(bounds.X + 2, bounds.Y + (bounds.Height - height) / 2, height * 2, height);
            DevExpress.Utils.Drawing.ToggleObjectInfoArgs args = new DevExpress.Utils.Drawing.ToggleObjectInfoArgs
            {
                Cache = info.Cache, Bounds = bounds, IsOn = isOn, GlyphRect = glyph,
                SwitchRect = new Rectangle(isOn ? glyph.Right - height : glyph.X, glyph.Y, height, height),
                CaptionRect = new Rectangle(glyph.Right + 4, bounds.Y, Math.Max(0, bounds.Right - glyph.Right - 4), bounds.Height)
            };
            vi.CheckPainter.DrawObject(args);
            RepositoryItemToggleSwitch toggle = vi.Item as RepositoryItemToggleSwitch;
            string text = toggle != null && toggle.ShowText ? (isOn ? toggle.OnText : toggle.OffText) : vi.DisplayText;
            if (!string.IsNullOrEmpty(text)) vi.Appearance.DrawString(info.Cache, text, args.CaptionRect);
        }
    }

    public class ToggleSwitchPainter : CheckEditPainter { public ToggleSwitchPainter() { } }
}
