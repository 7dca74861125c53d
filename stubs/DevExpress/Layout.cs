// Stand-in for DevExpress.XtraLayout (LayoutControl with items, groups, empty space, labels, table layout) of DevExpress WinForms:
// a WinForms container that places each item's control with its caption inside the item's bounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }
    public enum LayoutMode { Regular, Flow, Table }
    public enum LayoutType { Horizontal, Vertical }
    public enum InsertType { Left, Right, Top, Bottom }

    /// <summary>Indents of a layout item (left, right, top, bottom: the order of this library).</summary>
    [Serializable]
    public struct Padding
    {
        public Padding(int all) { Left = Right = Top = Bottom = all; }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        public int All { get { return Left == Right && Right == Top && Top == Bottom ? Left : -1; } set { Left = Right = Top = Bottom = value; } }
        public int Width { get { return Left + Right; } }
        public int Height { get { return Top + Bottom; } }
        public static readonly Padding Empty = new Padding(0);
        public static Padding Invalid { get { return new Padding(-1); } }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize, UseParentCustomSize }
    public enum TextAlignModeGroup { UseParentOptions, AlignLocal, AlignWithChildren, AutoSize, CustomSize }

    public class ColumnDefinition
    {
        public ColumnDefinition() { }
        public ColumnDefinition(double width, SizeType sizeType) { Width = width; SizeType = sizeType; }
        public double Width { get; set; } = 100;
        public SizeType SizeType { get; set; } = SizeType.Percent;
    }

    public class RowDefinition
    {
        public RowDefinition() { }
        public RowDefinition(double height, SizeType sizeType) { Height = height; SizeType = sizeType; }
        public double Height { get; set; } = 100;
        public SizeType SizeType { get; set; } = SizeType.Percent;
    }

    public class ColumnDefinitions : List<ColumnDefinition>
    {
        public void AddRange(ColumnDefinition[] definitions) { base.AddRange(definitions); }
    }

    public class RowDefinitions : List<RowDefinition>
    {
        public void AddRange(RowDefinition[] definitions) { base.AddRange(definitions); }
    }

    public class OptionsTableLayoutGroup
    {
        public ColumnDefinitions ColumnDefinitions { get; } = new ColumnDefinitions();
        public RowDefinitions RowDefinitions { get; } = new RowDefinitions();
    }

    public class OptionsTableLayoutItem
    {
        private readonly BaseLayoutItem owner;
        private int rowIndex, columnIndex, rowSpan = 1, columnSpan = 1;
        internal OptionsTableLayoutItem(BaseLayoutItem owner) { this.owner = owner; }
        public int RowIndex { get { return rowIndex; } set { rowIndex = value; owner.Changed(); } }
        public int ColumnIndex { get { return columnIndex; } set { columnIndex = value; owner.Changed(); } }
        public int RowSpan { get { return rowSpan; } set { rowSpan = Math.Max(1, value); owner.Changed(); } }
        public int ColumnSpan { get { return columnSpan; } set { columnSpan = Math.Max(1, value); owner.Changed(); } }
    }

    public class OptionsToolTip
    {
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
        public bool IconImmediateToolTip { get; set; }
        public ToolTipIconType IconToolTipIconType { get; set; }
        public string IconToolTip { get; set; }
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
        public bool ShowPropertyGrid { get; set; }
        public bool ShowLayoutTreeView { get; set; } = true;
    }

    public class OptionsView
    {
        public bool UseDefaultDragAndDropRendering { get; set; } = true;
        public bool AlwaysScrollActiveControlIntoView { get; set; } = true;
        public bool DrawItemBorders { get; set; }
        public bool EnableIndentsInGroupsWithoutBorders { get; set; }
        public bool ShareLookAndFeelWithChildren { get; set; } = true;
        public bool UseParentAutoScaleFactor { get; set; }
        public bool AllowHotTrack { get; set; }
    }

    /// <summary>An element of a layout: its bounds, caption, padding, visibility and table cell.</summary>
    public class BaseLayoutItem : Component, ISupportInitialize, IBindableComponent
    {
        private string text = "";
        private bool textVisible = true;
        private Point location;
        private Size size;
        private LayoutVisibility visibility = LayoutVisibility.Always;
        private Utils.Padding padding = new Utils.Padding(2);
        private ControlBindingsCollection dataBindings;
        private BindingContext bindingContext;

        public BaseLayoutItem()
        {
            OptionsTableLayoutItem = new OptionsTableLayoutItem(this);
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public virtual string Text { get { return text; } set { text = value ?? ""; Changed(); } }
        public string CustomizationFormText { get; set; }
        public virtual bool TextVisible { get { return textVisible; } set { textVisible = value; Changed(); } }
        public Size TextSize { get; set; }
        public Locations TextLocation { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public Point Location { get { return location; } set { location = value; Changed(); } }
        public Size Size { get { return size; } set { size = value; Changed(); } }
        public int Width { get { return size.Width; } set { Size = new Size(value, size.Height); } }
        public int Height { get { return size.Height; } set { Size = new Size(size.Width, value); } }
        public int X { get { return location.X; } }
        public int Y { get { return location.Y; } }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Utils.Padding Padding { get { return padding; } set { padding = value; Changed(); } }
        public Utils.Padding Spacing { get; set; }
        public LayoutVisibility Visibility { get { return visibility; } set { visibility = value; Changed(); } }
        public bool AllowHotTrack { get; set; }
        /// <summary>
        /// Stored only: Paint draws the caption as plain text, so any tags in Text appear
        /// literally. DevExpress renders the HTML formatting when this is set.
        /// </summary>
        public bool AllowHtmlStringInCaption { get; set; }
        public bool StartNewLine { get; set; }
        public Image Image { get; set; }
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();
        public AppearanceObject AppearanceItemCaptionDisabled { get; } = new AppearanceObject();
        public OptionsTableLayoutItem OptionsTableLayoutItem { get; }
        /// <summary>
        /// Stored only: no tooltip is ever shown for the item in this stub. DevExpress shows these
        /// texts when the pointer hovers over the item.
        /// </summary>
        public OptionsToolTip OptionsToolTip { get; } = new OptionsToolTip();
        public LayoutControlGroup Parent { get; internal set; }
        public LayoutControl Owner { get { return Parent != null ? Parent.Owner : owner; } internal set { owner = value; } }
        private LayoutControl owner;
        public bool Visible { get { return visibility == LayoutVisibility.Always || visibility == LayoutVisibility.OnlyInRuntime; } }
        public bool IsHidden { get { return !Visible || (Parent != null && Parent.IsHidden); } }
        public virtual bool IsGroup { get { return false; } }
        /// <summary>Where the layout put the item last (in the layout control's client coordinates).</summary>
        public Rectangle Bounds { get; internal set; }
        public string TypeName { get { return GetType().Name; } }

        public void BeginInit() { }
        public void EndInit() { }

        internal void Changed() { Owner?.Relayout(); }

        /// <summary>
        /// In this stub the item only gets Visibility Never and stays in its group's Items.
        /// DevExpress instead takes the item out of its group into the control's hidden items, from
        /// where the customization form can restore it.
        /// </summary>
        public void HideToCustomization() { Visibility = LayoutVisibility.Never; }
        public void RestoreFromCustomization() { Visibility = LayoutVisibility.Always; }

        /// <summary>The size the item wants when nothing gives it one (code-built layouts).</summary>
        internal virtual Size GetPreferredSize() { return new Size(Math.Max(size.Width, 10), size.Height > 0 ? size.Height : 24); }

        /// <summary>The least size the layout gives the item (its MinSize where the constraints are custom).</summary>
        internal virtual Size LeastSize() { return SizeConstraintsType == SizeConstraintsType.Custom ? MinSize : Size.Empty; }

        internal bool HasCaption { get { return TextVisible && !string.IsNullOrEmpty(Text) && !(this is EmptySpaceItem); } }
        internal Font CaptionFont { get { return AppearanceItemCaption.Options.UseFont && AppearanceItemCaption.HasFont ? AppearanceItemCaption.Font : Owner != null ? Owner.Font : Control.DefaultFont; } }
        private string measuredText;
        private Font measuredFont;
        private Size measuredSize;

        private Size MeasureCaption()
        {
            Font font = CaptionFont;
            if (measuredText != Text || measuredFont != font) { measuredSize = TextRenderer.MeasureText(Text, font); measuredText = Text; measuredFont = font; }
            return measuredSize;
        }

        /// <summary>The room of the caption: its text's size, as wide as the widest caption beside a control in the same column of the
        /// group (their controls line up); the designed TextSize only where TextAlignMode is CustomSize.</summary>
        internal Size CaptionSize()
        {
            if (TextAlignMode == TextAlignModeItem.CustomSize) return TextSize;
            Size size = MeasureCaption();
            if (Parent == null || !(this is LayoutControlItem) || TextLocation == Locations.Top || TextLocation == Locations.Bottom) return size;
            foreach (BaseLayoutItem item in Parent.VisibleItems)
                if (item is LayoutControlItem && item.HasCaption && item.Location.X == Location.X && item.TextLocation == TextLocation && item.TextAlignMode != TextAlignModeItem.CustomSize)
                    size.Width = Math.Max(size.Width, item.MeasureCaption().Width);
            return size;
        }

        public ControlBindingsCollection DataBindings { get { return dataBindings ?? (dataBindings = new ControlBindingsCollection(this)); } }
        public BindingContext BindingContext
        {
            get { return bindingContext ?? Owner?.BindingContext ?? (bindingContext = new BindingContext()); }
            set { bindingContext = value; }
        }
        event EventHandler IComponent.Disposed { add { Disposed += value; } remove { Disposed -= value; } }
    }

    /// <summary>A caption and a control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control control;
        private bool contentVisible = true;
        private bool enabled = true;

        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; }

        public Control Control
        {
            get { return control; }
            set
            {
                control = value;
                if (control != null && Owner != null && control.Parent != Owner) Owner.Controls.Add(control);
                if (control != null && !enabled) control.Enabled = false;
                Changed();
            }
        }
        /// <summary>Enables or disables the item's control.</summary>
        public bool Enabled { get { return enabled; } set { enabled = value; if (control != null) control.Enabled = value; } }
        public ContentAlignment ControlAlignment { get; set; } = ContentAlignment.MiddleLeft;
        public bool ContentVisible { get { return contentVisible; } set { contentVisible = value; Changed(); } }
        public bool FillControlToClientArea { get; set; } = true;
        public bool TrimClientAreaToControl { get; set; } = true;
        /// <summary>
        /// Stored only: neither layout nor Paint reads these options, so no image appears beside a
        /// control item's caption. DevExpress draws an image set here next to the caption.
        /// </summary>
        public DevExpress.XtraEditors.ImageOptions ImageOptions { get; } = new DevExpress.XtraEditors.ImageOptions();
        public int ImageToTextDistance { get; set; } = 5;

        internal override Size GetPreferredSize()
        {
            int textHeight = TextVisible && TextLocation == Locations.Top ? Control.DefaultFont.Height + 4 : 0;
            int height = control != null ? (ContentSize(control).Height > 0 ? ContentSize(control).Height : control.Height) : 20;
            if (Size.Height > 0 && control == null) height = Size.Height;
            Size least = LeastSize();
            return new Size(least.Width, Math.Max(least.Height, height + textHeight + Padding.Height));
        }

        /// <summary>The padding, the caption and the room the control's content needs.</summary>
        internal override Size LeastSize()
        {
            Size content = control != null ? ContentSize(control) : Size.Empty;
            int width = control != null ? Math.Max(content.Width, control.MinimumSize.Width) : 0, height = control != null ? Math.Max(content.Height, control.MinimumSize.Height) : 0;
            if (HasCaption && ContentVisible)
            {
                Size text = CaptionSize();
                if (TextLocation == Locations.Top || TextLocation == Locations.Bottom) { height += text.Height + TextToControlDistance; width = Math.Max(width, text.Width); }
                else { width += text.Width + TextToControlDistance; height = Math.Max(height, text.Height); }
            }
            Size least = base.LeastSize();
            return new Size(Math.Max(least.Width, width + Padding.Width), Math.Max(least.Height, height + Padding.Height));
        }

        /// <summary>The room a control's content needs (0 where it takes any): the text and image of buttons, labels and check
        /// boxes, one text line of the one-line editors (these keep that height in their item); other controls fill their item.</summary>
        internal static Size ContentSize(Control control)
        {
            Font font = control.Font;
            int line = Math.Max(20, font.Height + 7);
            DevExpress.XtraEditors.SimpleButton button = control as DevExpress.XtraEditors.SimpleButton;
            if (button != null)
            {
                Size text = TextRenderer.MeasureText(button.Text ?? "", font);
                Image image = button.Image;
                return new Size(text.Width + 16 + (image != null ? image.Width + 4 : 0), Math.Max(Math.Max(22, text.Height + 10), image != null ? image.Height + 8 : 0));
            }
            DevExpress.XtraEditors.LabelControl label = control as DevExpress.XtraEditors.LabelControl;
            if (label != null) return label.AutoSizeMode == DevExpress.XtraEditors.LabelAutoSizeMode.None || label.AutoSizeMode == DevExpress.XtraEditors.LabelAutoSizeMode.Vertical || label.Appearance.TextOptions.WordWrap == WordWrap.Wrap ? Size.Empty : label.ContentSize();
            if (control is DevExpress.XtraEditors.CheckEdit) return new Size(TextRenderer.MeasureText(control.Text ?? "", font).Width + 24, Math.Max(19, font.Height + 6));
            DevExpress.XtraEditors.RadioGroup radio = control as DevExpress.XtraEditors.RadioGroup;
            if (radio != null)
            {
                int widest = 0;
                foreach (DevExpress.XtraEditors.Controls.RadioGroupItem item in radio.Properties.Items) widest = Math.Max(widest, TextRenderer.MeasureText(item.Description ?? "", font).Width + 24);
                return new Size(widest * radio.ItemColumns, 0);
            }
            if (control is DevExpress.XtraEditors.ToggleSwitch) return new Size(0, Math.Max(24, font.Height + 8));
            if (control is DevExpress.XtraEditors.MarqueeProgressBarControl) return new Size(0, 18);
            // a control filled by a layout (a settings page in an item) needs its layout's least width
            LayoutControl layout = control as LayoutControl ?? (control.Controls.Count == 1 && control.Controls[0].Dock == DockStyle.Fill ? control.Controls[0] as LayoutControl : null);
            if (layout != null && layout.Root != null) return new Size(layout.Root.LeastSize().Width, 0);
            if (control is DevExpress.XtraEditors.TextEdit && !(control is DevExpress.XtraEditors.MemoEdit) || control is DevExpress.XtraEditors.SpinEdit
                || control is ComboBox || control is TextBox && !((TextBox)control).Multiline) return new Size(20, line);
            return Size.Empty;
        }
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
        public EmptySpaceItem() { TextVisible = false; }
        public EmptySpaceItem(LayoutControlGroup parent) : this() { }
        public override bool TextVisible { get { return base.TextVisible; } set { base.TextVisible = value; } }
        internal override Size GetPreferredSize() { return new Size(Math.Max(Size.Width, 10), Size.Height > 0 ? Size.Height : 10); }
    }

    public class SimpleLabelItem : BaseLayoutItem
    {
        public SimpleLabelItem() { ViewInfo = new SimpleLabelItemViewInfo(this); }
        internal override Size GetPreferredSize() { return new Size(Math.Max(Size.Width, 10), Math.Max(Size.Height, Control.DefaultFont.Height + 6)); }
        internal override Size LeastSize() { Size least = base.LeastSize(), text = HasCaption ? CaptionSize() : Size.Empty; return new Size(Math.Max(least.Width, text.Width + Padding.Width), Math.Max(least.Height, text.Height + Padding.Height)); }
        /// <summary>Where the label's Image sits inside the item.</summary>
        public ContentAlignment ImageAlignment { get; set; } = ContentAlignment.MiddleLeft;
        public SimpleLabelItemViewInfo ViewInfo { get; }
    }

    /// <summary>Where the parts of a label item were placed by the last layout.</summary>
    public class SimpleLabelItemViewInfo
    {
        private readonly SimpleLabelItem owner;
        internal SimpleLabelItemViewInfo(SimpleLabelItem owner) { this.owner = owner; }
        public LabelInfo LabelInfo { get { return new LabelInfo(owner); } }
    }

    public class LabelInfo
    {
        private readonly SimpleLabelItem owner;
        internal LabelInfo(SimpleLabelItem owner) { this.owner = owner; }

        /// <summary>The bounds of the label's Image by its ImageAlignment inside the item's padded bounds (empty without image).</summary>
        public Rectangle ImageBounds
        {
            get
            {
                if (owner.Image == null) return Rectangle.Empty;
                Rectangle area = new Rectangle(owner.Bounds.X + owner.Padding.Left, owner.Bounds.Y + owner.Padding.Top, Math.Max(0, owner.Bounds.Width - owner.Padding.Width), Math.Max(0, owner.Bounds.Height - owner.Padding.Height));
                Size size = owner.Image.Size;
                int x = area.X, y = area.Y + (area.Height - size.Height) / 2;
                switch (owner.ImageAlignment)
                {
                    case ContentAlignment.TopCenter: case ContentAlignment.MiddleCenter: case ContentAlignment.BottomCenter: x = area.X + (area.Width - size.Width) / 2; break;
                    case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight: x = area.Right - size.Width; break;
                }
                switch (owner.ImageAlignment)
                {
                    case ContentAlignment.TopLeft: case ContentAlignment.TopCenter: case ContentAlignment.TopRight: y = area.Y; break;
                    case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight: y = area.Bottom - size.Height; break;
                }
                return new Rectangle(new Point(x, y), size);
            }
        }
    }

    /// <summary>
    /// Both classes are placed like any item but draw nothing, since Paint skips items without a
    /// visible caption. DevExpress draws a splitter that the user can drag to resize neighbouring
    /// items, and a separator line.
    /// </summary>
    public class SplitterItem : BaseLayoutItem { public SplitterItem() { TextVisible = false; } }
    public class SimpleSeparator : BaseLayoutItem { public SimpleSeparator() { TextVisible = false; } }

    public class LayoutGroupItemCollection : CollectionBase, IEnumerable<BaseLayoutItem>
    {
        IEnumerator<BaseLayoutItem> IEnumerable<BaseLayoutItem>.GetEnumerator() { foreach (BaseLayoutItem item in List) yield return item; }
        private readonly LayoutControlGroup owner;
        internal LayoutGroupItemCollection(LayoutControlGroup owner) { this.owner = owner; }
        public BaseLayoutItem this[int index] { get { return (BaseLayoutItem)List[index]; } }
        public BaseLayoutItem this[string name] { get { foreach (BaseLayoutItem item in List) if (item.Name == name) return item; return null; } }
        public int Add(BaseLayoutItem item) { return List.Add(item); }
        public void AddRange(BaseLayoutItem[] items) { foreach (BaseLayoutItem item in items) List.Add(item); }
        public void Insert(int index, BaseLayoutItem item) { List.Insert(index, item); }
        public void Remove(BaseLayoutItem item) { List.Remove(item); }
        public int IndexOf(BaseLayoutItem item) { return List.IndexOf(item); }
        public bool Contains(BaseLayoutItem item) { return List.Contains(item); }
        public BaseLayoutItem FindByName(string name) { return this[name]; }
        protected override void OnInsertComplete(int index, object value) { owner.Adopt((BaseLayoutItem)value); owner.Changed(); }
        protected override void OnRemoveComplete(int index, object value) { ((BaseLayoutItem)value).Parent = null; owner.Changed(); }
        protected override void OnClear() { foreach (BaseLayoutItem item in List) item.Parent = null; }
        protected override void OnClearComplete() { owner.Changed(); }
    }

    /// <summary>A group of items, placed by their designed bounds, stacked, or in table cells (LayoutMode.Table).</summary>
    public class LayoutGroup : BaseLayoutItem { }

    public class LayoutControlGroup : LayoutGroup
    {
        private const int CaptionHeight = 22;
        private bool groupBordersVisible = true;
        private LayoutMode layoutMode;

        public LayoutControlGroup() { Items = new LayoutGroupItemCollection(this); Padding = new Utils.Padding(0); }

        public LayoutGroupItemCollection Items { get; }
        public bool GroupBordersVisible { get { return groupBordersVisible; } set { groupBordersVisible = value; Changed(); } }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool ExpandButtonVisible { get; set; }
        /// <summary>
        /// Expanded and ExpandButtonVisible are stored only. A group with Expanded false is still
        /// arranged and painted with all its items. DevExpress collapses such a group down to its
        /// caption and draws an expand button.
        /// </summary>
        public bool Expanded { get; set; } = true;
        /// <summary>
        /// Only Table changes the arrangement. Flow is handled like Regular (designed bounds, or
        /// else items stacked), and StartNewLine is never read. DevExpress places the items of a
        /// Flow group one after another, wrapping to new lines.
        /// </summary>
        public LayoutMode LayoutMode { get { return layoutMode; } set { layoutMode = value; Changed(); } }
        public LayoutType DefaultLayoutType { get; set; } = LayoutType.Vertical;
        public OptionsTableLayoutGroup OptionsTableLayoutGroup { get; } = new OptionsTableLayoutGroup();
        public AppearanceObject AppearanceGroup { get; } = new AppearanceObject();
        public override bool IsGroup { get { return true; } }

        internal void Adopt(BaseLayoutItem item)
        {
            item.Parent = this;
            LayoutControlItem controlItem = item as LayoutControlItem;
            if (controlItem != null && controlItem.Control != null && Owner != null && controlItem.Control.Parent != Owner) Owner.Controls.Add(controlItem.Control);
        }

        public LayoutControlItem AddItem() { LayoutControlItem item = new LayoutControlItem(); Items.Add(item); return item; }
        public LayoutControlItem AddItem(string text) { LayoutControlItem item = AddItem(); item.Text = text; return item; }
        public LayoutControlItem AddItem(string text, Control control) { LayoutControlItem item = new LayoutControlItem { Text = text, Control = control }; Items.Add(item); return item; }
        public BaseLayoutItem AddItem(BaseLayoutItem item) { Items.Add(item); return item; }
        public LayoutControlGroup AddGroup() { LayoutControlGroup group = new LayoutControlGroup(); Items.Add(group); return group; }
        public LayoutControlGroup AddGroup(string text) { LayoutControlGroup group = AddGroup(); group.Text = text; return group; }
        public void Remove(BaseLayoutItem item) { Items.Remove(item); }
        public void Clear() { Items.Clear(); }
        public void BeginUpdate() { Owner?.BeginUpdate(); }
        public void EndUpdate() { Owner?.EndUpdate(); }

        internal bool ShowsCaption { get { return groupBordersVisible && TextVisible && Parent != null; } }
        internal bool ShowsBorder { get { return groupBordersVisible && Parent != null; } }

        internal IEnumerable<BaseLayoutItem> VisibleItems { get { foreach (BaseLayoutItem item in Items) if (item.Visible) yield return item; } }

        internal override Size GetPreferredSize()
        {
            int height = ShowsCaption ? CaptionHeight : 0;
            if (layoutMode == LayoutMode.Table && OptionsTableLayoutGroup.RowDefinitions.Count > 0)
            {
                int[] rows = RowHeights(int.MaxValue / 4);
                foreach (int h in rows) height += h;
            }
            else if (HasDesignedBounds()) height += DesignedExtent().Height;
            else foreach (BaseLayoutItem item in VisibleItems) height += item.GetPreferredSize().Height;
            return new Size(Math.Max(10, Size.Width), height + (ShowsBorder ? 4 : 0) + Padding.Height);
        }

        /// <summary>The frame and the least room of the items (designed bounds: the edges as they fall in no room; table: its sized rows and columns).</summary>
        internal override Size LeastSize()
        {
            int width = 0, height = 0;
            if (layoutMode == LayoutMode.Table && OptionsTableLayoutGroup.ColumnDefinitions.Count > 0 && OptionsTableLayoutGroup.RowDefinitions.Count > 0)
            {
                foreach (int w in ColumnWidths(0)) width += w;
                foreach (int h in RowHeights(0)) height += h;
            }
            else if (HasDesignedBounds())
            {
                Dictionary<BaseLayoutItem, Size> least = SizedItems();
                Point origin = DesignedOrigin();
                List<BaseLayoutItem> sized = new List<BaseLayoutItem>(least.Keys);
                foreach (int x in Edges(sized, item => item.Location.X - origin.X, item => item.Size.Width, item => least[item].Width, x => 0, 0).Values) width = Math.Max(width, x);
                foreach (int y in Edges(sized, item => item.Location.Y - origin.Y, item => item.Size.Height, item => least[item].Height, y => 0, 0).Values) height = Math.Max(height, y);
            }
            Size constraint = base.LeastSize();
            return new Size(Math.Max(constraint.Width, width + Padding.Width + (ShowsBorder ? 4 : 0)), Math.Max(constraint.Height, height + Padding.Height + (ShowsBorder ? 4 : 0) + (ShowsCaption ? CaptionHeight : 0)));
        }

        /// <summary>The visible items with designed bounds, with their least sizes.</summary>
        private Dictionary<BaseLayoutItem, Size> SizedItems()
        {
            Dictionary<BaseLayoutItem, Size> least = new Dictionary<BaseLayoutItem, Size>();
            foreach (BaseLayoutItem item in VisibleItems) if (!item.Size.IsEmpty) least[item] = item.LeastSize();
            return least;
        }

        private bool HasDesignedBounds() { foreach (BaseLayoutItem item in Items) if (item.Size.Width > 0 && item.Size.Height > 0) return true; return false; }

        private Size DesignedExtent()
        {
            int right = 0, bottom = 0, left = int.MaxValue, top = int.MaxValue;
            foreach (BaseLayoutItem item in Items)
            {
                if (item.Size.IsEmpty) continue;
                left = Math.Min(left, item.Location.X); top = Math.Min(top, item.Location.Y);
                right = Math.Max(right, item.Location.X + item.Size.Width); bottom = Math.Max(bottom, item.Location.Y + item.Size.Height);
            }
            return left == int.MaxValue ? Size.Empty : new Size(right - left, bottom - top);
        }

        private Point DesignedOrigin()
        {
            int left = int.MaxValue, top = int.MaxValue;
            foreach (BaseLayoutItem item in Items) if (!item.Size.IsEmpty) { left = Math.Min(left, item.Location.X); top = Math.Min(top, item.Location.Y); }
            return left == int.MaxValue ? Point.Empty : new Point(left, top);
        }

        /// <summary>Heights of the table rows for a content height.</summary>
        private int[] RowHeights(int available)
        {
            RowDefinitions defs = OptionsTableLayoutGroup.RowDefinitions;
            int[] heights = new int[defs.Count];
            double percentTotal = 0;
            int used = 0;
            for (int i = 0; i < defs.Count; i++)
            {
                if (defs[i].SizeType == SizeType.Absolute) heights[i] = (int)defs[i].Height;
                else if (defs[i].SizeType == SizeType.AutoSize)
                {
                    int max = (int)defs[i].Height;
                    foreach (BaseLayoutItem item in VisibleItems)
                        if (item.OptionsTableLayoutItem.RowIndex == i && item.OptionsTableLayoutItem.RowSpan == 1) max = Math.Max(max, item.GetPreferredSize().Height);
                    heights[i] = max;
                }
                else { percentTotal += defs[i].Height; continue; }
                used += heights[i];
            }
            int rest = Math.Max(0, available - used);
            for (int i = 0; i < defs.Count; i++)
                if (defs[i].SizeType == SizeType.Percent)
                {
                    if (available >= int.MaxValue / 8)
                    {
                        int max = 0;
                        foreach (BaseLayoutItem item in VisibleItems)
                            if (item.OptionsTableLayoutItem.RowIndex == i && item.OptionsTableLayoutItem.RowSpan == 1) max = Math.Max(max, item.GetPreferredSize().Height);
                        heights[i] = max;
                    }
                    else heights[i] = percentTotal > 0 ? (int)(rest * defs[i].Height / percentTotal) : 0;
                }
            return heights;
        }

        private int[] ColumnWidths(int available)
        {
            ColumnDefinitions defs = OptionsTableLayoutGroup.ColumnDefinitions;
            int[] widths = new int[defs.Count];
            int[] least = new int[defs.Count];
            double percentTotal = 0;
            int used = 0;
            for (int i = 0; i < defs.Count; i++)
            {
                if (defs[i].SizeType == SizeType.Percent) { percentTotal += defs[i].Width; continue; }
                // Auto sized and absolute columns: their width, or what their items need.
                int max = (int)defs[i].Width;
                foreach (BaseLayoutItem item in VisibleItems)
                    if (item.OptionsTableLayoutItem.ColumnIndex == i && item.OptionsTableLayoutItem.ColumnSpan == 1) { least[i] = Math.Max(least[i], item.LeastSize().Width); max = Math.Max(max, Math.Max(item.Size.Width, least[i])); }
                widths[i] = max;
                used += widths[i];
            }
            // where the room is less than that, auto sized columns give up their width down to their items' needs
            for (int i = 0; i < defs.Count && available > 0 && used > available; i++)
                if (defs[i].SizeType == SizeType.AutoSize) { int cut = Math.Min(used - available, widths[i] - least[i]); widths[i] -= cut; used -= cut; }
            int rest = Math.Max(0, available - used);
            for (int i = 0; i < defs.Count; i++)
                if (defs[i].SizeType == SizeType.Percent) widths[i] = percentTotal > 0 ? (int)(rest * defs[i].Width / percentTotal) : 0;
            return widths;
        }

        /// <summary>Places the items of the group inside bounds (layout control client coordinates).</summary>
        internal void Arrange(Rectangle bounds)
        {
            Bounds = bounds;
            Rectangle content = bounds;
            if (ShowsCaption) { content.Y += CaptionHeight; content.Height -= CaptionHeight; }
            if (ShowsBorder) content.Inflate(-2, -2);
            content = new Rectangle(content.X + Padding.Left, content.Y + Padding.Top, Math.Max(0, content.Width - Padding.Width), Math.Max(0, content.Height - Padding.Height));

            if (layoutMode == LayoutMode.Table && OptionsTableLayoutGroup.ColumnDefinitions.Count > 0 && OptionsTableLayoutGroup.RowDefinitions.Count > 0)
            {
                int[] widths = ColumnWidths(content.Width);
                int[] heights = RowHeights(content.Height);
                foreach (BaseLayoutItem item in VisibleItems)
                {
                    OptionsTableLayoutItem cell = item.OptionsTableLayoutItem;
                    int x = content.X, y = content.Y, w = 0, h = 0;
                    for (int c = 0; c < cell.ColumnIndex && c < widths.Length; c++) x += widths[c];
                    for (int r = 0; r < cell.RowIndex && r < heights.Length; r++) y += heights[r];
                    for (int c = cell.ColumnIndex; c < cell.ColumnIndex + cell.ColumnSpan && c < widths.Length; c++) w += widths[c];
                    for (int r = cell.RowIndex; r < cell.RowIndex + cell.RowSpan && r < heights.Length; r++) h += heights[r];
                    Place(item, new Rectangle(x, y, w, h));
                }
            }
            else if (HasDesignedBounds())
            {
                // Designed bounds: stretched across the width; items touching the bottom take the extra height; each item gets its least size.
                Size designed = DesignedExtent();
                Point origin = DesignedOrigin();
                double scaleX = designed.Width > 0 ? (double)content.Width / designed.Width : 1;
                int room = content.Height; // less the items added by code, stacked below
                foreach (BaseLayoutItem item in VisibleItems) if (item.Size.IsEmpty) room -= item.GetPreferredSize().Height;
                int extraHeight = Math.Max(0, room - designed.Height);
                Dictionary<BaseLayoutItem, Size> least = SizedItems();
                List<BaseLayoutItem> sized = new List<BaseLayoutItem>(least.Keys);
                Dictionary<int, int> xs = Edges(sized, item => item.Location.X - origin.X, item => item.Size.Width, item => least[item].Width, x => (int)Math.Round(x * scaleX), content.Width);
                Dictionary<int, int> ys = Edges(sized, item => item.Location.Y - origin.Y, item => item.Size.Height, item => least[item].Height, y => y >= designed.Height ? y + extraHeight : y, Math.Max(0, room));
                foreach (BaseLayoutItem item in sized)
                {
                    int left = xs[item.Location.X - origin.X], right = xs[item.Location.X - origin.X + item.Size.Width];
                    int top = ys[item.Location.Y - origin.Y], bottom = ys[item.Location.Y - origin.Y + item.Size.Height];
                    Place(item, new Rectangle(content.X + left, content.Y + top, right - left, bottom - top));
                }
                PlaceStacked(content, true);
            }
            else PlaceStacked(content, false);
        }

        /// <summary>Where the items' edges fall along one axis (by their designed place from the group's start): where the design puts
        /// them, pushed on where an item needs more than its designed room, then pulled back within the room as far as the items that
        /// have more than their least size allow. Each item keeps its least size (past the room where all of them don't fit).</summary>
        private static Dictionary<int, int> Edges(List<BaseLayoutItem> items, Func<BaseLayoutItem, int> start, Func<BaseLayoutItem, int> length, Func<BaseLayoutItem, int> least, Func<int, int> designed, int room)
        {
            Dictionary<int, int> wanted = new Dictionary<int, int>(), earliest = new Dictionary<int, int>(), latest = new Dictionary<int, int>(), edges = new Dictionary<int, int>();
            foreach (BaseLayoutItem item in items)
                foreach (int edge in new[] { start(item), start(item) + length(item) }) { wanted[edge] = designed(edge); earliest[edge] = 0; latest[edge] = room; }
            List<BaseLayoutItem> ordered = new List<BaseLayoutItem>(items);
            ordered.Sort((a, b) => (start(a) + length(a)).CompareTo(start(b) + length(b)));
            foreach (BaseLayoutItem item in ordered)
            {
                int end = start(item) + length(item);
                wanted[end] = Math.Max(wanted[end], wanted[start(item)] + least(item));
                earliest[end] = Math.Max(earliest[end], earliest[start(item)] + least(item));
            }
            ordered.Sort((a, b) => start(b).CompareTo(start(a)));
            foreach (BaseLayoutItem item in ordered) latest[start(item)] = Math.Min(latest[start(item)], latest[start(item) + length(item)] - least(item));
            foreach (int edge in wanted.Keys) edges[edge] = Math.Max(earliest[edge], Math.Min(wanted[edge], latest[edge]));
            return edges;
        }

        /// <summary>Stacks the items without bounds (all items, or only the ones added by code after the designed ones).</summary>
        private void PlaceStacked(Rectangle content, bool onlyUnsized)
        {
            int y = content.Y;
            if (onlyUnsized) foreach (BaseLayoutItem item in VisibleItems) if (!item.Size.IsEmpty) y = Math.Max(y, item.Bounds.Bottom);
            foreach (BaseLayoutItem item in VisibleItems)
            {
                if (onlyUnsized && !item.Size.IsEmpty) continue;
                int height = item.GetPreferredSize().Height;
                Place(item, new Rectangle(content.X, y, content.Width, height));
                y += height;
            }
        }

        private void Place(BaseLayoutItem item, Rectangle bounds)
        {
            LayoutControlGroup group = item as LayoutControlGroup;
            if (group != null) { group.Arrange(bounds); return; }
            item.Bounds = bounds;
            LayoutControlItem controlItem = item as LayoutControlItem;
            if (controlItem == null || controlItem.Control == null) return;
            Control control = controlItem.Control;
            Rectangle area = new Rectangle(bounds.X + item.Padding.Left, bounds.Y + item.Padding.Top, Math.Max(0, bounds.Width - item.Padding.Width), Math.Max(0, bounds.Height - item.Padding.Height));
            if (item.HasCaption)
            {
                Size text = item.CaptionSize();
                int gap = item.TextToControlDistance;
                switch (item.TextLocation)
                {
                    case Locations.Top: area.Y += text.Height + gap; area.Height -= text.Height + gap; break;
                    case Locations.Bottom: area.Height -= text.Height + gap; break;
                    case Locations.Right: area.Width -= text.Width + gap; break;
                    default: area.X += text.Width + gap; area.Width -= text.Width + gap; break;
                }
            }
            area.Width = Math.Max(0, area.Width);
            area.Height = Math.Max(0, area.Height);
            if (item.SizeConstraintsType == SizeConstraintsType.Custom && item.MaxSize.Width > 0 && area.Width > item.MaxSize.Width - item.Padding.Width && item.Size.Width <= item.MaxSize.Width)
                area.Width = Math.Max(area.Width, 0);
            Rectangle target = area;
            int height = LayoutControlItem.ContentSize(control).Height;
            if (height > 0)
            {
                target.Height = height;
                ContentAlignment align = controlItem.ControlAlignment;
                if (align == ContentAlignment.MiddleLeft || align == ContentAlignment.MiddleCenter || align == ContentAlignment.MiddleRight) target.Y = area.Y + (area.Height - height) / 2;
                else if (align == ContentAlignment.BottomLeft || align == ContentAlignment.BottomCenter || align == ContentAlignment.BottomRight) target.Y = area.Bottom - height;
            }
            if (control.MaximumSize.Width > 0 && target.Width > control.MaximumSize.Width) target.Width = control.MaximumSize.Width;
            if (control.Parent != Owner) Owner.Controls.Add(control);
            control.Bounds = target;
            control.Visible = !controlItem.IsHidden && controlItem.ContentVisible;
        }

        internal void HideControls()
        {
            foreach (BaseLayoutItem item in Items)
            {
                LayoutControlItem controlItem = item as LayoutControlItem;
                if (controlItem != null && controlItem.Control != null && (item.IsHidden || !controlItem.ContentVisible)) controlItem.Control.Visible = false;
                LayoutControlGroup group = item as LayoutControlGroup;
                if (group != null) group.HideControls();
            }
        }

        internal void Paint(Graphics graphics, Font font)
        {
            if (IsHidden) return;
            if (ShowsBorder)
            {
                Rectangle frame = new Rectangle(Bounds.X, Bounds.Y, Math.Max(0, Bounds.Width - 1), Math.Max(0, Bounds.Height - 1));
                ControlPaint.DrawBorder(graphics, frame, SystemColors.ControlDark, ButtonBorderStyle.Solid);
                if (ShowsCaption)
                {
                    Rectangle caption = new Rectangle(Bounds.X + 1, Bounds.Y + 1, Math.Max(0, Bounds.Width - 2), CaptionHeight - 2);
                    graphics.FillRectangle(SystemBrushes.ControlLight, caption);
                    Font captionFont = AppearanceGroup.Options.UseFont && AppearanceGroup.HasFont ? AppearanceGroup.Font : font;
                    TextRenderer.DrawText(graphics, Text, captionFont, new Rectangle(caption.X + 4, caption.Y, caption.Width - 4, caption.Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            foreach (BaseLayoutItem item in VisibleItems)
            {
                LayoutControlGroup group = item as LayoutControlGroup;
                if (group != null) { group.Paint(graphics, font); continue; }
                SimpleLabelItem label = item as SimpleLabelItem;
                if (label != null && label.Image != null) graphics.DrawImage(label.Image, label.ViewInfo.LabelInfo.ImageBounds);
                if (!item.TextVisible || string.IsNullOrEmpty(item.Text) || item is EmptySpaceItem) continue;
                LayoutControlItem controlItem = item as LayoutControlItem;
                if (controlItem != null && !controlItem.ContentVisible) continue;
                Rectangle area = new Rectangle(item.Bounds.X + item.Padding.Left, item.Bounds.Y + item.Padding.Top, Math.Max(0, item.Bounds.Width - item.Padding.Width), Math.Max(0, item.Bounds.Height - item.Padding.Height));
                Font itemFont = item.AppearanceItemCaption.Options.UseFont && item.AppearanceItemCaption.HasFont ? item.AppearanceItemCaption.Font : font;
                Color color = item.AppearanceItemCaption.ForeColor.IsEmpty ? SystemColors.ControlText : item.AppearanceItemCaption.ForeColor;
                Size text = item.CaptionSize();
                Rectangle textBounds;
                if (controlItem == null) textBounds = area;
                else if (item.TextLocation == Locations.Top) textBounds = new Rectangle(area.X, area.Y, area.Width, text.Height);
                else if (item.TextLocation == Locations.Right) textBounds = new Rectangle(area.Right - text.Width, area.Y, text.Width, area.Height);
                else textBounds = new Rectangle(area.X, area.Y, text.Width, area.Height);
                TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
                if (item.AppearanceItemCaption.TextOptions.HAlignment == HorzAlignment.Far) flags |= TextFormatFlags.Right;
                else if (item.AppearanceItemCaption.TextOptions.HAlignment == HorzAlignment.Center) flags |= TextFormatFlags.HorizontalCenter;
                TextRenderer.DrawText(graphics, item.Text, itemFont, textBounds, color, flags);
            }
        }

        /// <summary>Adds the items (not groups) of this group and its subgroups to the list.</summary>
        public void AddSubLeafsTo(IList list) { foreach (BaseLayoutItem item in Items) { LayoutControlGroup group = item as LayoutControlGroup; if (group != null) group.AddSubLeafsTo(list); else list.Add(item); } }
    }

    /// <summary>
    /// Since this type is not a LayoutControlGroup, Place only stores its Bounds. No tab headers
    /// are drawn, and the pages in TabPages are never arranged, painted or searched by HideControls
    /// or Items, so their controls are never positioned. DevExpress shows tab headers and lays out
    /// the selected page.
    /// </summary>
    public class TabbedControlGroup : LayoutGroup
    {
        public List<LayoutControlGroup> TabPages { get; } = new List<LayoutControlGroup>();
        public LayoutControlGroup SelectedTabPage { get; set; }
        public int SelectedTabPageIndex { get { return TabPages.IndexOf(SelectedTabPage); } set { SelectedTabPage = value >= 0 && value < TabPages.Count ? TabPages[value] : null; } }
    }

    /// <summary>A container that lays out the items of Root: each item's control with its caption.</summary>
    public class LayoutControl : ContainerControl, ISupportInitialize, DevExpress.XtraEditors.IStyleController
    {
        private LayoutControlGroup root;
        private int updateCount;
        private bool arranging;

        public LayoutControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Root = new LayoutControlGroup { GroupBordersVisible = false, TextVisible = false, Name = "Root" };
        }

        public LayoutControlGroup Root
        {
            get { return root; }
            set { if (root != null) root.Owner = null; root = value; if (root != null) { root.Owner = this; root.Parent = null; } Relayout(); }
        }

        /// <summary>
        /// AllowCustomization and AllowCustomizationMenu are stored only: no customization menu or
        /// form ever opens. In DevExpress, with these enabled, the user can right-click the control
        /// to open a menu and rearrange items at runtime.
        /// </summary>
        public bool AllowCustomization { get; set; }
        public bool AllowCustomizationMenu { get; set; }
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();
        public OptionsView OptionsView { get; } = new OptionsView();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public bool UseLocalBindingContext { get; set; }
        public bool IsUpdateLocked { get { return updateCount > 0; } }
        public ToolTipController ToolTipController { get; set; }
        /// <summary>The look shared with the editors that name this control as their StyleController.</summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public List<BaseLayoutItem> Items
        {
            get
            {
                List<BaseLayoutItem> items = new List<BaseLayoutItem>();
                if (root != null) { items.Add(root); Collect(root, items); }
                return items;
            }
        }

        private static void Collect(LayoutControlGroup group, List<BaseLayoutItem> items)
        {
            foreach (BaseLayoutItem item in group.Items) { items.Add(item); LayoutControlGroup sub = item as LayoutControlGroup; if (sub != null) Collect(sub, items); }
        }

        public LayoutControlItem GetItemByControl(Control control)
        {
            foreach (BaseLayoutItem item in Items) { LayoutControlItem controlItem = item as LayoutControlItem; if (controlItem != null && controlItem.Control == control) return controlItem; }
            return null;
        }

        public LayoutControlGroup AddGroup() { return root.AddGroup(); }
        public LayoutControlGroup AddGroup(string text) { return root.AddGroup(text); }
        public LayoutControlItem AddItem(string text, Control control) { return root.AddItem(text, control); }

        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0 && --updateCount == 0) Relayout(); }
        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }
        public void BestFit() { Relayout(); }

        internal void Relayout()
        {
            if (updateCount > 0 || arranging || root == null) return;
            arranging = true;
            try
            {
                root.Arrange(new Rectangle(Padding.Left, Padding.Top, Math.Max(0, ClientSize.Width - Padding.Horizontal), Math.Max(0, ClientSize.Height - Padding.Vertical)));
                root.HideControls();
            }
            finally { arranging = false; }
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs e) { base.OnLayout(e); Relayout(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Relayout(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            root?.Paint(e.Graphics, Font);
        }

        public override Size GetPreferredSize(Size proposedSize) { return root == null ? base.GetPreferredSize(proposedSize) : root.GetPreferredSize(); }

        /// <summary>The innermost visible item whose last layout bounds contain the point (client coordinates).</summary>
        public DevExpress.XtraLayout.HitInfo.BaseLayoutItemHitInfo CalcHitInfo(Point hitPoint)
        {
            DevExpress.XtraLayout.HitInfo.BaseLayoutItemHitInfo info = new DevExpress.XtraLayout.HitInfo.BaseLayoutItemHitInfo { HitPoint = hitPoint };
            // Later matches in Items overwrite earlier ones. Items lists a group before its
            // contents, so the deepest visible item containing the point wins. HitType is only
            // ever Item (or None when nothing is hit). DevExpress also reports TextArea or
            // ControlsArea depending on which part of the item was hit.
            foreach (BaseLayoutItem item in Items)
                if (!item.IsHidden && item.Bounds.Contains(hitPoint)) { info.Item = item; info.HitType = DevExpress.XtraLayout.HitInfo.LayoutItemHitTest.Item; }
            return info;
        }
    }
}

namespace DevExpress.XtraLayout.HitInfo
{
    public enum LayoutItemHitTest { None, Item, TextArea, ControlsArea }
    public class BaseLayoutItemHitInfo
    {
        public BaseLayoutItem Item { get; set; }
        public LayoutItemHitTest HitType { get; set; }
        public Point HitPoint { get; set; }
    }
}

