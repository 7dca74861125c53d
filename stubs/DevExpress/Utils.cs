// Stand-in for DevExpress.Utils (appearance, text options, image collections, tool tips, formats) of DevExpress WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Imitates DevExpress.Utils types with plain WinForms and GDI+: appearances pass colors, a
    /// font and a StringFormat built from their text options to the draw calls, ImageCollection
    /// mirrors its images into a WinForms ImageList, ToolTipController drives a WinForms ToolTip
    /// from the mouse events of attached controls, and DXPopupMenu turns its items into a
    /// ContextMenuStrip.
    /// </summary>
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum Locations { Default, Left, Right, Top, Bottom }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }
    public enum ToolTipLocation { Default, BottomLeft, BottomRight, BottomCenter, TopLeft, TopRight, TopCenter, LeftTop, LeftBottom, LeftCenter, RightTop, RightBottom, RightCenter }
    public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }
    public enum ToolTipStyle { Default, Windows7, WindowsXP }
    public enum ToolTipImageAlignment { Default, Left, Right }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseImage { get; set; }
        public bool UseImageAlign { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
        public Trimming Trimming { get; set; }

        /// <summary>
        /// Only EllipsisCharacter is passed on as trimming here, and every other Trimming value
        /// leaves the StringFormat default; DevExpress maps each trimming mode.
        /// </summary>
        public StringFormat GetStringFormat()
        {
            StringFormat format = new StringFormat();
            format.Alignment = HAlignment == HorzAlignment.Center ? StringAlignment.Center : HAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
            format.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
            if (WordWrap == WordWrap.NoWrap) format.FormatFlags |= StringFormatFlags.NoWrap;
            if (Trimming == Trimming.EllipsisCharacter) format.Trimming = StringTrimming.EllipsisCharacter;
            return format;
        }
    }

    /// <summary>Colors, font and text layout of one visual element; the owner reads them when it paints.</summary>
    public class AppearanceObject
    {
        private Font font;
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;

        public AppearanceObject() { }
        public AppearanceObject(AppearanceObject source) { Assign(source); }

        public event EventHandler Changed;

        public Font Font { get { return font ?? Control.DefaultFont; } set { font = value; Options.UseFont = value != null; OnChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public LinearGradientMode GradientMode { get; set; }
        public Image Image { get; set; }
        public ContentAlignment ImageAlign { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        internal bool HasFont { get { return font != null; } }

        protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>
        /// Unlike the DevExpress Assign, this copies neither TextOptions.Trimming nor ImageAlign.
        /// It also skips the UseBorderColor, UseImage and UseImageAlign flags.
        /// </summary>
        public void Assign(AppearanceObject source)
        {
            if (source == null) return;
            font = source.font; foreColor = source.foreColor; backColor = source.backColor;
            BackColor2 = source.BackColor2; BorderColor = source.BorderColor; GradientMode = source.GradientMode; Image = source.Image;
            Options.UseFont = source.Options.UseFont; Options.UseForeColor = source.Options.UseForeColor; Options.UseBackColor = source.Options.UseBackColor;
            Options.UseTextOptions = source.Options.UseTextOptions;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment; TextOptions.WordWrap = source.TextOptions.WordWrap;
            OnChanged();
        }

        /// <summary>
        /// Clears only the font and the two colors. BackColor2, BorderColor, Image, the Options
        /// flags and TextOptions keep their values, whereas DevExpress Reset restores them all.
        /// </summary>
        public void Reset() { font = null; foreColor = Color.Empty; backColor = Color.Empty; OnChanged(); }

        public StringFormat GetStringFormat() { return TextOptions.GetStringFormat(); }
        public StringFormat GetStringFormat(TextOptions options) { return (options ?? TextOptions).GetStringFormat(); }
        public Brush GetForeBrush(object cache) { return new SolidBrush(foreColor.IsEmpty ? SystemColors.ControlText : foreColor); }
        public Brush GetBackBrush(object cache) { return new SolidBrush(backColor.IsEmpty ? SystemColors.Window : backColor); }
        public Font GetFont() { return Font; }
        public Color GetForeColor() { return foreColor.IsEmpty ? SystemColors.ControlText : foreColor; }
        public Color GetBackColor() { return backColor.IsEmpty ? SystemColors.Window : backColor; }

        public void DrawBackground(Graphics graphics, Rectangle bounds)
        {
            using (Brush brush = GetBackBrush(null)) graphics.FillRectangle(brush, bounds);
        }
        public void DrawBackground(DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle bounds) { DrawBackground(cache.Graphics, bounds); }

        public void DrawString(Graphics graphics, string text, Rectangle bounds)
        {
            using (Brush brush = GetForeBrush(null)) using (StringFormat format = GetStringFormat()) graphics.DrawString(text, Font, brush, bounds, format);
        }
        public void DrawString(DevExpress.Utils.Drawing.GraphicsCache cache, string text, Rectangle bounds) { DrawString(cache.Graphics, text, bounds); }
        public void DrawString(DevExpress.Utils.Drawing.GraphicsCache cache, string text, Rectangle bounds, Brush brush)
        {
            using (StringFormat format = GetStringFormat()) cache.Graphics.DrawString(text, Font, brush, bounds, format);
        }

        public SizeF CalcTextSize(Graphics graphics, string text, int width) { return graphics.MeasureString(text ?? "", Font, width); }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
        public SerializableAppearanceObject() { }
    }

    /// <summary>Appearances of the states (normal, hovered, pressed, disabled) of an element.</summary>
    public class StateAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public IFormatProvider Format { get; set; }

        public string GetDisplayText(object value)
        {
            if (value == null) return "";
            if (!string.IsNullOrEmpty(FormatString))
            {
                IFormattable formattable = value as IFormattable;
                if (formattable != null)
                {
                    string format = FormatString.Contains("{") ? null : FormatString;
                    return format != null ? formattable.ToString(format, Format) : string.Format(Format, FormatString, value);
                }
                if (FormatString.Contains("{")) return string.Format(Format, FormatString, value);
            }
            return value.ToString();
        }
    }

    public class KeyShortcut
    {
        public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    /// <summary>Images kept by index (and name); backed by a WinForms ImageList for controls that show them.</summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        private readonly ImageList imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private readonly Images images;

        public ImageCollection() { images = new Images(this); }
        public ImageCollection(IContainer container) : this() { container?.Add(this); }

        public Size ImageSize { get { return imageList.ImageSize; } set { imageList.ImageSize = value; } }
        public Color TransparentColor { get; set; }
        public Images Images { get { return images; } }
        /// <summary>
        /// The streamer holds only a reference to its collection, not serialized image data as in
        /// DevExpress. Setting it copies the images of another collection and ignores a streamer
        /// with no owner or with this owner.
        /// </summary>
        public ImageCollectionStreamer ImageStream
        {
            get { return new ImageCollectionStreamer(this); }
            set { if (value != null && value.Owner != null && value.Owner != this) foreach (Image image in value.Owner.Images.List) images.Add(image); }
        }
        internal ImageList ImageList { get { return imageList; } }

        public void AddImage(Image image) { images.Add(image); }
        public void AddImage(Image image, string name) { images.Add(image, name); }
        public void AddImageStrip(Image strip) { images.AddImageStrip(strip); }
        /// <summary>Puts the image at index under the name (the designer's resource form; resourceType only names where it came from).</summary>
        public void InsertImage(Image image, string name, Type resourceType, int index) { images.Insert(index, image, name); }
        public int Count { get { return images.Count; } }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing) { if (disposing) imageList.Dispose(); base.Dispose(disposing); }

        internal static Image GetImage(object images, int index)
        {
            if (index < 0 || images == null) return null;
            ImageCollection collection = images as ImageCollection;
            if (collection != null) return index < collection.Images.Count ? collection.Images[index] : null;
            ImageList list = images as ImageList;
            if (list != null) return index < list.Images.Count ? list.Images[index] : null;
            return null;
        }
    }

    public class Images : System.Collections.IEnumerable
    {
        private readonly ImageCollection owner;
        internal readonly List<Image> List = new List<Image>();
        private readonly List<string> names = new List<string>();

        internal Images(ImageCollection owner) { this.owner = owner; }

        public int Count { get { return List.Count; } }
        public Image this[int index] { get { return List[index]; } }
        public Image this[string name] { get { int i = names.IndexOf(name); return i < 0 ? null : List[i]; } }
        public System.Collections.Specialized.StringCollection Keys
        {
            get { System.Collections.Specialized.StringCollection keys = new System.Collections.Specialized.StringCollection(); keys.AddRange(names.ToArray()); return keys; }
        }

        public int Add(Image image) { return Add(image, ""); }
        public int Add(Image image, string name)
        {
            List.Add(image); names.Add(name ?? "");
            owner.ImageList.Images.Add(name ?? "", image);
            return List.Count - 1;
        }

        /// <summary>Cuts a horizontal strip into images of the collection's ImageSize width and adds them left to right.</summary>
        public void AddImageStrip(Image strip)
        {
            if (strip == null) return;
            Size size = owner.ImageSize;
            int width = size.Width > 0 ? size.Width : strip.Height;
            for (int x = 0; x + width <= strip.Width; x += width)
            {
                Bitmap image = new Bitmap(width, strip.Height);
                using (Graphics graphics = Graphics.FromImage(image))
                    graphics.DrawImage(strip, new Rectangle(0, 0, width, strip.Height), new Rectangle(x, 0, width, strip.Height), GraphicsUnit.Pixel);
                Add(image);
            }
        }

        internal void Insert(int index, Image image, string name)
        {
            index = Math.Max(0, Math.Min(index, List.Count));
            List.Insert(index, image); names.Insert(index, name ?? "");
            owner.ImageList.Images.Clear();
            for (int i = 0; i < List.Count; i++) owner.ImageList.Images.Add(names[i], List[i]);
        }
        public void AddRange(System.Collections.IEnumerable images) { foreach (Image image in new List<Image>(System.Linq.Enumerable.Cast<Image>(images))) Add(image); }
        public void SetKeyName(int index, string name) { while (names.Count <= index) names.Add(""); names[index] = name; }
        public void Clear() { List.Clear(); names.Clear(); owner.ImageList.Images.Clear(); }
        public System.Collections.IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    /// <summary>The serialized form of an ImageCollection's images (designer resources).</summary>
    [Serializable]
    public class ImageCollectionStreamer
    {
        internal ImageCollection Owner;
        public ImageCollectionStreamer(ImageCollection owner) { Owner = owner; }
    }

    public class SuperToolTip : IDisposable
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();
        public bool AllowHtmlText { get; set; }
        public bool FixedTooltipWidth { get; set; }
        public int MaxWidth { get; set; }
        public void Dispose() { Items.Clear(); }
        /// <summary>
        /// Footer and AllowHtmlText are ignored here. Title and contents go into Items as plain
        /// strings, unlike DevExpress, which builds title, contents and footer items from the args.
        /// </summary>
        public void Setup(SuperToolTipSetupArgs args)
        {
            Items.Clear();
            if (!string.IsNullOrEmpty(args.Title.Text)) Items.Add(args.Title.Text);
            if (!string.IsNullOrEmpty(args.Contents.Text)) Items.Add(args.Contents.Text);
        }
        public override string ToString() { return string.Join(Environment.NewLine, Items); }
    }

    public class ToolTipItemText { public string Text { get; set; } public Image Image { get; set; } }

    /// <summary>The lines of a SuperToolTip (each shown by its text).</summary>
    public class ToolTipItemCollection : List<object>
    {
        public ToolTipTitleItem AddTitle(string title) { ToolTipTitleItem item = new ToolTipTitleItem { Text = title }; Add(item); return item; }
    }

    public class BaseToolTipItem
    {
        public string Text { get; set; }
        public Image Image { get; set; }
        public override string ToString() { return Text ?? ""; }
    }

    public class ToolTipTitleItem : BaseToolTipItem { }

    public class ToolTipItem : BaseToolTipItem
    {
        public ToolTipImageAlignment ImageAlign { get; set; }
        public int ImageToTextDistance { get; set; }
    }

    public class SuperToolTipSetupArgs
    {
        public ToolTipItemText Title { get; } = new ToolTipItemText();
        public ToolTipItemText Contents { get; } = new ToolTipItemText();
        public ToolTipItemText Footer { get; } = new ToolTipItemText();
        public bool ShowFooterSeparator { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object obj, string text, string title) : this(obj, text) { Title = title; }
        public ToolTipControlInfo(object obj, string text, bool immediateToolTip, ToolTipIconType iconType) : this(obj, text) { ImmediateToolTip = immediateToolTip; IconType = iconType; }
        public object Object { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public bool ImmediateToolTip { get; set; }
        public ToolTipIconType IconType { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public Image ToolTipImage { get; set; }
        public Point ToolTipPosition { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point controlMousePosition)
        { SelectedControl = control; SelectedObject = selectedObject; Info = info; ControlMousePosition = controlMousePosition; }
        public Control SelectedControl { get; }
        public object SelectedObject { get; set; }
        public ToolTipControlInfo Info { get; set; }
        public Point ControlMousePosition { get; }
    }
    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipControllerShowEventArgs() { }
        public Control SelectedControl { get; set; }
        public object SelectedObject { get; set; }
        public string ToolTip { get; set; }
        public string Title { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
        public ToolTipIconType IconType { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public ToolTipStyle ToolTipStyle { get; set; }
    }

    /// <summary>Shows tool tips over the controls it is attached to; asks GetActiveObjectInfo for the text at the mouse.</summary>
    public class ToolTipController : Component
    {
        private static ToolTipController defaultController;
        private readonly ToolTip toolTip = new ToolTip();
        private readonly List<Control> controls = new List<Control>();
        private object lastObject;

        public ToolTipController() { }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }

        public static ToolTipController DefaultController { get { return defaultController ?? (defaultController = new ToolTipController()); } }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
        public event EventHandler<ToolTipControllerShowEventArgs> BeforeShow;

        public int InitialDelay { get { return toolTip.InitialDelay; } set { toolTip.InitialDelay = value; } }
        public int AutoPopDelay { get { return toolTip.AutoPopDelay; } set { toolTip.AutoPopDelay = value; } }
        public int ReshowDelay { get { return toolTip.ReshowDelay; } set { toolTip.ReshowDelay = value; } }
        public bool AllowHtmlText { get; set; }
        public bool Rounded { get; set; }
        public bool ShowBeak { get; set; }
        public bool KeepWhileHovered { get; set; }
        public DefaultBoolean CloseOnClick { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipIconType IconType { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceTitle { get; } = new AppearanceObject();
        public bool Active { get { return toolTip.Active; } set { toolTip.Active = value; } }

        /// <summary>Attaches the controller to a control (what the controls' ToolTipController property does).</summary>
        public void AddClientControl(Control control)
        {
            if (control == null || controls.Contains(control)) return;
            controls.Add(control);
            control.MouseMove += OnClientMouseMove;
            control.MouseLeave += OnClientMouseLeave;
        }

        public void RemoveClientControl(Control control)
        {
            if (control == null || !controls.Remove(control)) return;
            control.MouseMove -= OnClientMouseMove;
            control.MouseLeave -= OnClientMouseLeave;
            toolTip.SetToolTip(control, null);
        }

        public void SetToolTip(Control control, string text) { toolTip.SetToolTip(control, text); }
        /// <summary>
        /// This stub's body is empty, so the title is dropped; DevExpress shows it with the
        /// control's tip.
        /// </summary>
        public void SetTitle(Control control, string title) { }
        public void SetSuperTip(Control control, SuperToolTip superTip) { toolTip.SetToolTip(control, superTip?.ToString()); }

        private void OnClientMouseMove(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            if (GetActiveObjectInfo == null) return;
            ToolTipControllerGetActiveObjectInfoEventArgs args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, null, e.Location);
            GetActiveObjectInfo(this, args);
            if (args.Info == null) { if (lastObject != null) { toolTip.Hide(control); lastObject = null; } return; }
            if (Equals(args.Info.Object, lastObject)) return;
            lastObject = args.Info.Object;
            string text = args.Info.SuperTip != null ? args.Info.SuperTip.ToString() : args.Info.Text;
            if (!string.IsNullOrEmpty(args.Info.Title)) text = args.Info.Title + Environment.NewLine + text;
            toolTip.Show(text, control, e.Location.X + 12, e.Location.Y + 16);
        }

        private void OnClientMouseLeave(object sender, EventArgs e)
        {
            lastObject = null;
            toolTip.Hide((Control)sender);
        }

        public void ShowHint(string text, Point screenPosition)
        {
            Form form = Form.ActiveForm;
            if (form != null) toolTip.Show(text, form, form.PointToClient(screenPosition));
        }
        public void ShowHint(ToolTipControlInfo info) { ShowHint(info.Text, Control.MousePosition); }
        public void ShowHint(ToolTipControllerShowEventArgs args) { ShowHint(args.ToolTip, Control.MousePosition); }
        public void ShowHint(ToolTipControllerShowEventArgs args, Point screenPosition) { ShowHint(args.SuperTip != null ? args.SuperTip.ToString() : args.ToolTip, screenPosition); }
        /// <summary>
        /// location is ignored in this stub. The tip always opens at the control's left edge just
        /// below its bottom.
        /// </summary>
        public void ShowHint(string text, string title, Control control, ToolTipLocation location)
        {
            toolTip.Show(string.IsNullOrEmpty(title) ? text : title + Environment.NewLine + text, control, 0, control.Height);
        }
        public void HideHint() { Form form = Form.ActiveForm; if (form != null) toolTip.Hide(form); foreach (Control c in controls) toolTip.Hide(c); }
        public ToolTipControllerShowEventArgs CreateShowArgs() { return new ToolTipControllerShowEventArgs(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { foreach (Control control in controls.ToArray()) RemoveClientControl(control); toolTip.Dispose(); }
            base.Dispose(disposing);
        }
    }

    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
        public bool Handled { get; set; }
        public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e) { return e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta); }
    }

    public class PointFloat
    {
        public PointFloat(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

    /// <summary>A Graphics with the paint helpers the draw events hand over.</summary>
    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public GraphicsCache(PaintEventArgs e) { Graphics = e.Graphics; }
        public Graphics Graphics { get; }
        /// <summary>
        /// Each call makes a new brush or pen, and Dispose below does nothing, so whatever is
        /// handed out stays with the caller. DevExpress GraphicsCache instead hands out cached
        /// brushes and pens that it frees itself.
        /// </summary>
        public Brush GetSolidBrush(Color color) { return new SolidBrush(color); }
        public Pen GetPen(Color color) { return new Pen(color); }
        public Pen GetPen(Color color, int width) { return new Pen(color, width); }
        public void FillRectangle(Brush brush, Rectangle bounds) { Graphics.FillRectangle(brush, bounds); }
        public void FillRectangle(Color color, Rectangle bounds) { using (Brush brush = new SolidBrush(color)) Graphics.FillRectangle(brush, bounds); }
        public void DrawRectangle(Pen pen, Rectangle bounds) { Graphics.DrawRectangle(pen, bounds); }
        public void DrawString(string text, Font font, Brush brush, Rectangle bounds, StringFormat format) { Graphics.DrawString(text, font, brush, bounds, format); }
        public void DrawImage(Image image, Rectangle bounds) { Graphics.DrawImage(image, bounds); }
        public void Dispose() { }
    }

    public class ObjectInfoArgs
    {
        public ObjectInfoArgs() { }
        public ObjectInfoArgs(GraphicsCache cache) { Cache = cache; }
        public GraphicsCache Cache { get; set; }
        public Graphics Graphics { get { return Cache?.Graphics; } }
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
    }

    public class ToggleObjectInfoArgs : ObjectInfoArgs
    {
        public ToggleObjectInfoArgs() { }
        public bool IsOn { get; set; }
        public string OnText { get; set; }
        public string OffText { get; set; }
        public Rectangle SwitchRect { get; set; }
        public Rectangle CaptionRect { get; set; }
        public Rectangle GlyphRect { get; set; }
    }

    public abstract class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e) { }
        public virtual Rectangle CalcObjectMinBounds(ObjectInfoArgs e) { return Rectangle.Empty; }
    }

    public class BaseCheckObjectPainter : ObjectPainter { }

    /// <summary>Draws a toggle switch: a track with the thumb on the side of its state.</summary>
    public class SkinToggleObjectPainter : BaseCheckObjectPainter
    {
        public SkinToggleObjectPainter() { }
        /// <summary>
        /// The provider is ignored, and the drawing below uses fixed colors rather than skin
        /// elements as in DevExpress.
        /// </summary>
        public SkinToggleObjectPainter(DevExpress.Skins.ISkinProvider provider) { }

        public override void DrawObject(ObjectInfoArgs e)
        {
            ToggleObjectInfoArgs args = e as ToggleObjectInfoArgs;
            if (args == null || e.Graphics == null) return;
            DrawToggleSwitch(args);
            DrawToggleSwitchThumb(args);
        }

        protected virtual void DrawToggleSwitch(ToggleObjectInfoArgs args)
        {
            using (Brush brush = new SolidBrush(args.IsOn ? Color.FromArgb(0, 122, 204) : Color.Silver)) args.Graphics.FillRectangle(brush, args.GlyphRect);
        }

        protected virtual void DrawToggleSwitchThumb(ToggleObjectInfoArgs args)
        {
            args.Graphics.FillRectangle(Brushes.White, Rectangle.Inflate(args.SwitchRect, -2, -2));
        }
    }

    public static class TogglePainterHelper
    {
        public static BaseCheckObjectPainter GetPainter(object lookAndFeelStyle) { return new SkinToggleObjectPainter(); }
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>A menu item of the context menus the grid and tree raise (shown as a ToolStripMenuItem).</summary>
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) { Caption = caption; Click += click; }
        public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }
        public string Caption { get; set; }
        public Image Image { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }
        public event EventHandler Click;
        internal void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }

        internal virtual ToolStripItem CreateToolStripItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible };
            item.Click += (s, e) => PerformClick();
            return item;
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem() { }
        public DXMenuCheckItem(string caption) : base(caption) { }
        public DXMenuCheckItem(string caption, bool check) : base(caption) { Checked = check; }
        public bool Checked { get; set; }
        public event EventHandler CheckedChanged;
        internal override ToolStripItem CreateToolStripItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Checked = Checked, CheckOnClick = true };
            item.Click += (s, e) => { Checked = item.Checked; CheckedChanged?.Invoke(this, EventArgs.Empty); PerformClick(); };
            return item;
        }
    }

    public class DXMenuItemCollection : List<DXMenuItem> { }

    public class DXPopupMenu : DXMenuItem
    {
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

        internal ContextMenuStrip CreateContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (DXMenuItem item in Items)
            {
                if (item.BeginGroup && menu.Items.Count > 0) menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(item.CreateToolStripItem());
            }
            return menu;
        }

        public void ShowPopup(Control control, Point location) { CreateContextMenu().Show(control, location); }
    }
}

namespace DevExpress.Utils.Serializing
{
    public enum XtraSerializationVisibility { Hidden, Visible, Content, Collection, Reference, SimpleCollection, NameCollection }

    [AttributeUsage(AttributeTargets.Property)]
    public class XtraSerializablePropertyAttribute : Attribute
    {
        public XtraSerializablePropertyAttribute() { }
        /// <summary>
        /// The visibility and useCreateItem arguments are not stored. Unlike DevExpress, this
        /// attribute exposes no Visibility for a serializer to read.
        /// </summary>
        public XtraSerializablePropertyAttribute(XtraSerializationVisibility visibility) { }
        public XtraSerializablePropertyAttribute(XtraSerializationVisibility visibility, bool useCreateItem) { }
    }
}

