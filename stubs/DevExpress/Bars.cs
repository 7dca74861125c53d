// Stand-in for DevExpress.XtraBars (bar manager, bar items and their links, popup menus, bars) of DevExpress WinForms:
// items are shown as ToolStrip items (buttons, check buttons, editors, labels, drop-downs) and raise ItemClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Bar items become WinForms ToolStrip items. A BarManager owns the items, a Bar rebuilds its
    /// ToolStrip from its visible links whenever the links change, and a PopupMenu builds a
    /// borderless topmost form with a vertical strip each time it is shown. Each BarItemLink
    /// records the ToolStrip item that shows it, so a property change on an item reaches its hosts
    /// through OnItemChanged and is applied again to those ToolStrip items. A click runs
    /// PerformClick, which closes the menu the item came from, raises ItemPress and ItemClick on
    /// the item, and passes ItemClick up through the item's Host to the manager or ribbon. Bar
    /// rebuilds are held while BarManager.BeginUpdate or BeginInit is open and run once at the
    /// matching EndUpdate.
    /// </summary>
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    public enum MenuDrawMode { Default, LargeImagesText, SmallImagesText, LargeImagesTextRecent }
    public enum ToolTipAnchor { Default, Cursor, BarItemLink }
    public enum BarItemBorderStyle { Default, None, Single }
    public enum BarLinkUserDefines { None, Caption, PaintStyle }
    public enum BarItemCheckBoxVisibility { None, BeforeText, AfterText }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemCancelEventArgs : CancelEventArgs
    {
        public ItemCancelEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemCancelEventHandler(object sender, ItemCancelEventArgs e);

    public class HighlightedLinkChangedEventArgs : EventArgs
    {
        public HighlightedLinkChangedEventArgs(BarItemLink link, BarItemLink prevLink) { Link = link; PrevLink = prevLink; }
        public BarItemLink Link { get; }
        public BarItemLink PrevLink { get; }
    }
    public delegate void HighlightedLinkChangedEventHandler(object sender, HighlightedLinkChangedEventArgs e);

    /// <summary>The window a popup menu is shown in; CustomControl holds its items.</summary>
    public interface IPopup { Control CustomControl { get; } }

    public class BarItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
        /// <summary>Gives every state the font.</summary>
        public void SetFont(Font font) { Normal.Font = font; Hovered.Font = font; Pressed.Font = font; Disabled.Font = font; }
    }

    public class BarItemImageOptions
    {
        private readonly BarItem owner;
        internal BarItemImageOptions(BarItem owner) { this.owner = owner; }
        public Image Image { get { return owner.Glyph; } set { owner.Glyph = value; } }
        public Image LargeImage { get { return owner.LargeGlyph; } set { owner.LargeGlyph = value; } }
        public int ImageIndex { get { return owner.ImageIndex; } set { owner.ImageIndex = value; } }
        public int LargeImageIndex { get { return owner.LargeImageIndex; } set { owner.LargeImageIndex = value; } }
        /// <summary>
        /// Nothing in this stub reads this, so a disabled item keeps showing Image, while
        /// DevExpress draws DisabledImage for a disabled item when it is set.
        /// </summary>
        public Image DisabledImage { get; set; }
        public Image DisabledLargeImage { get; set; }
    }

    /// <summary>A command of a bar, menu or ribbon; its links place it; the host shows it and calls PerformClick.</summary>
    public class BarItem : Component, IBindableComponent
    {
        private string caption = "";
        private bool enabled = true;
        private BarItemVisibility visibility = BarItemVisibility.Always;
        private Image glyph, largeGlyph;
        private int imageIndex = -1, largeImageIndex = -1;
        private SuperToolTip superTip;
        private string hint;
        internal readonly List<BarItemLink> links = new List<BarItemLink>();

        public BarItem() { ImageOptions = new BarItemImageOptions(this); }

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemDoubleClick;
        public event ItemClickEventHandler ItemPress;

        public string Name { get; set; }
        public object Tag { get; set; }
        public int Id { get; set; } = -1;
        public virtual string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
        public string Description { get; set; }
        public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
        public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; OnChanged(); } }
        public Image Glyph { get { return glyph; } set { glyph = value; OnChanged(); } }
        public Image LargeGlyph { get { return largeGlyph; } set { largeGlyph = value; OnChanged(); } }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; OnChanged(); } }
        public int LargeImageIndex { get { return largeImageIndex; } set { largeImageIndex = value; OnChanged(); } }
        public BarItemImageOptions ImageOptions { get; }
        public string Hint { get { return hint; } set { hint = value; OnChanged(); } }
        public SuperToolTip SuperTip { get { return superTip; } set { superTip = value; OnChanged(); } }
        public BarItemPaintStyle PaintStyle { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonItemStyles RibbonStyle { get; set; } = DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
        /// <summary>
        /// This stub only stores the shortcut and no key handling reads it, while DevExpress raises
        /// the item's click when its shortcut is pressed.
        /// </summary>
        public BarShortcut ItemShortcut { get; set; }
        public BarItemAppearance ItemAppearance { get; } = new BarItemAppearance();
        public BarItemAppearance ItemInMenuAppearance { get; } = new BarItemAppearance();
        public AppearanceObject Appearance { get { return ItemAppearance.Normal; } }
        public BarItemBorderStyle Border { get; set; }
        public bool AllowRightClickInMenu { get; set; } = true;
        public bool CausesValidation { get; set; }
        public int Width { get; set; }
        public int SmallWithTextWidth { get; set; }
        public int SmallWithoutTextWidth { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public BarManager Manager { get; set; }
        public BarItemLinkCollectionReadOnly Links { get { return new BarItemLinkCollectionReadOnly(links); } }
        internal bool IsShown { get { return visibility == BarItemVisibility.Always || visibility == BarItemVisibility.OnlyInRuntime; } }

        /// <summary>The image to show: the glyph, or the image of the owner's image list.</summary>
        internal Image GetImage(bool large)
        {
            if (large && largeGlyph != null) return largeGlyph;
            if (glyph != null) return glyph;
            object images = large ? Host?.LargeImageSource : Host?.ImageSource;
            Image image = ImageCollection.GetImage(images, large && largeImageIndex >= 0 ? largeImageIndex : imageIndex);
            return image ?? (large ? null : ImageCollection.GetImage(Host?.LargeImageSource, largeImageIndex));
        }

        internal IBarItemHost Host { get; set; }

        internal string ToolTipText { get { return superTip != null ? superTip.ToString() : hint; } }

        public void BeginUpdate() { }
        public void EndUpdate() { OnChanged(); }
        public virtual void Refresh() { OnChanged(); }
        public void ResetSuperTip() { SuperTip = null; }

        private ControlBindingsCollection dataBindings;
        private BindingContext bindingContext;
        public ControlBindingsCollection DataBindings { get { return dataBindings ?? (dataBindings = new ControlBindingsCollection(this)); } }
        public BindingContext BindingContext
        {
            get { return bindingContext ?? Manager?.Form?.BindingContext ?? (bindingContext = new BindingContext()); }
            set { bindingContext = value; }
        }
        event EventHandler IComponent.Disposed { add { Disposed += value; } remove { Disposed -= value; } }

        protected virtual void OnChanged() { foreach (IBarItemHost host in ItemHosts()) host.OnItemChanged(this); }

        internal IEnumerable<IBarItemHost> ItemHosts()
        {
            List<IBarItemHost> hosts = new List<IBarItemHost>();
            if (Host != null) hosts.Add(Host);
            foreach (BarItemLink link in links) if (link.Host != null && !hosts.Contains(link.Host)) hosts.Add(link.Host);
            return hosts;
        }

        /// <summary>Raises ItemClick, as a click on the item does.</summary>
        public virtual void PerformClick() { PerformClick(null); }

        internal virtual void PerformClick(BarItemLink link)
        {
            if (!enabled) return;
            PopupMenu.HideMenuOf(link?.ShownItem);
            OnPress(link);
            OnClick(link);
        }

        /// <summary>Raises ItemPress for a press on the item.</summary>
        protected virtual void OnPress(BarItemLink link) { ItemPress?.Invoke(this, new ItemClickEventArgs(this, link)); }

        /// <summary>Raises ItemClick on the item and its host.</summary>
        protected virtual void OnClick(BarItemLink link)
        {
            ItemClickEventArgs args = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, args);
            Host?.RaiseItemClick(args);
        }

        internal void PerformDoubleClick(BarItemLink link) { ItemDoubleClick?.Invoke(this, new ItemClickEventArgs(this, link)); }

        /// <summary>The ToolStrip item that shows this item in a bar, ribbon or menu.</summary>
        internal virtual ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripButton button = new ToolStripButton();
            ApplyTo(button, inMenu);
            button.Click += (s, e) => PerformClick(link);
            button.DoubleClick += (s, e) => PerformDoubleClick(link);
            return button;
        }

        internal virtual void ApplyTo(ToolStripItem toolItem, bool inMenu)
        {
            bool large = !inMenu && (RibbonStyle & DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large) != 0 && RibbonStyle != DevExpress.XtraBars.Ribbon.RibbonItemStyles.All;
            Image image = GetImage(large);
            toolItem.Text = caption;
            toolItem.Image = image;
            toolItem.Enabled = enabled;
            toolItem.Visible = IsShown;
            toolItem.ToolTipText = ToolTipText;
            toolItem.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text
                : (RibbonStyle == DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText || PaintStyle == BarItemPaintStyle.Standard && !inMenu && string.IsNullOrEmpty(caption)) ? ToolStripItemDisplayStyle.Image
                : ToolStripItemDisplayStyle.ImageAndText;
            toolItem.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            toolItem.ImageScaling = ToolStripItemImageScaling.None;
            toolItem.Tag = this;
            if (ItemAppearance.Normal.Options.UseFont && ItemAppearance.Normal.HasFont) toolItem.Font = ItemAppearance.Normal.Font;
        }
    }

    public class BarShortcut
    {
        public BarShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
        public static readonly BarShortcut Empty = new BarShortcut(Keys.None);
    }

    /// <summary>What shows bar items: a bar manager, a ribbon, a menu.</summary>
    internal interface IBarItemHost
    {
        void OnItemChanged(BarItem item);
        void OnLinksChanged();
        void RaiseItemClick(ItemClickEventArgs e);
        object ImageSource { get; }
        object LargeImageSource { get; }
    }

    public class BarButtonItem : BarItem
    {
        private bool down;
        private BarButtonStyle buttonStyle;

        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
        public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }

        public event ItemClickEventHandler DownChanged;
        public BarButtonStyle ButtonStyle { get { return buttonStyle; } set { buttonStyle = value; OnChanged(); } }
        public bool Down { get { return down; } set { if (down == value) return; down = value; OnChanged(); DownChanged?.Invoke(this, new ItemClickEventArgs(this, null)); } }
        public bool AllowAllUp { get; set; }
        public int GroupIndex { get; set; }
        public object DropDownControl { get; set; }
        public bool ActAsDropDown { get; set; }
        public bool DropDownEnabled { get; set; } = true;
        public bool RememberLastCommand { get; set; }
        public BarItemCheckBoxVisibility CheckBoxVisibility { get; set; }

        internal override void PerformClick(BarItemLink link)
        {
            if (!Enabled) return;
            if (buttonStyle == BarButtonStyle.Check || buttonStyle == BarButtonStyle.CheckDropDown)
            {
                if (GroupIndex != 0 && down && !AllowAllUp) { }
                else Down = !down;
                if (GroupIndex != 0 && down) foreach (IBarItemHost host in ItemHosts()) UncheckGroup(host);
            }
            base.PerformClick(link);
        }

        private void UncheckGroup(IBarItemHost host)
        {
            BarManager manager = Manager;
            if (manager == null) return;
            foreach (BarItem item in manager.Items) { BarButtonItem other = item as BarButtonItem; if (other != null && other != this && other.GroupIndex == GroupIndex) other.Down = false; }
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            PopupMenu menu = DropDownControl as PopupMenu;
            if ((buttonStyle == BarButtonStyle.DropDown || ActAsDropDown) && (menu != null || DropDownControl is Control))
            {
                ToolStripItem item;
                if (ActAsDropDown || inMenu)
                {
                    ToolStripDropDownItem dropDown = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
                    dropDown.DropDownOpening += (s, e) => FillDropDown(dropDown.DropDown, menu);
                    dropDown.DropDown = new ToolStripDropDownMenu();
                    dropDown.DropDownItems.Add(new ToolStripMenuItem(" "));
                    item = dropDown;
                }
                else
                {
                    ToolStripSplitButton split = new ToolStripSplitButton();
                    split.ButtonClick += (s, e) => PerformClick(link);
                    split.DropDown = new ToolStripDropDownMenu();
                    split.DropDownItems.Add(new ToolStripMenuItem(" "));
                    split.DropDownOpening += (s, e) => FillDropDown(split.DropDown, menu);
                    item = split;
                }
                ApplyTo(item, inMenu);
                return item;
            }
            if (inMenu)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                ApplyTo(menuItem, true);
                menuItem.Click += (s, e) => PerformClick(link);
                return menuItem;
            }
            return base.CreateToolStripItem(link, inMenu);
        }

        private void FillDropDown(ToolStripDropDown dropDown, PopupMenu menu)
        {
            dropDown.Items.Clear();
            if (menu != null) { menu.RaiseBeforePopup(); menu.Fill(dropDown.Items); return; }
            Control control = DropDownControl as Control;
            if (control != null) dropDown.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = control.Size });
        }

        internal override void ApplyTo(ToolStripItem toolItem, bool inMenu)
        {
            base.ApplyTo(toolItem, inMenu);
            ToolStripButton button = toolItem as ToolStripButton;
            if (button != null) button.Checked = down;
            ToolStripMenuItem menuItem = toolItem as ToolStripMenuItem;
            if (menuItem != null) menuItem.Checked = down;
        }
    }

    public class BarLargeButtonItem : BarButtonItem { }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;
        public BarCheckItem() { }
        public BarCheckItem(BarManager manager, bool check) { Manager = manager; isChecked = check; }
        public event ItemClickEventHandler CheckedChanged;
        public bool Checked { get { return isChecked; } set { if (isChecked == value) return; isChecked = value; OnChanged(); CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null)); } }
        /// <summary>
        /// This stub only stores the group index, so checking a BarCheckItem never unchecks other
        /// items of its group. In DevExpress, check items that share a nonzero GroupIndex act as a
        /// radio group.
        /// </summary>
        public int GroupIndex { get; set; }
        public BarItemCheckBoxVisibility CheckBoxVisibility { get; set; }
        public CheckStyles CheckStyle { get; set; }
        internal override void PerformClick(BarItemLink link) { if (!Enabled) return; Checked = !isChecked; base.PerformClick(link); }
        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            if (!inMenu) return base.CreateToolStripItem(link, false);
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            ApplyTo(menuItem, true);
            menuItem.Click += (s, e) => PerformClick(link);
            return menuItem;
        }
        internal override void ApplyTo(ToolStripItem toolItem, bool inMenu)
        {
            base.ApplyTo(toolItem, inMenu);
            ToolStripButton button = toolItem as ToolStripButton;
            if (button != null) button.Checked = isChecked;
            ToolStripMenuItem menuItem = toolItem as ToolStripMenuItem;
            if (menuItem != null) menuItem.Checked = isChecked;
        }
    }

    public enum CheckStyles { Standard, Radio }

    public class BarToggleSwitchItem : BarCheckItem { }

    public class BarStaticItem : BarItem
    {
        public BarStaticItem() { }
        public StringAlignment TextAlignment { get; set; }
        public BarStaticItemSize AutoSize { get; set; }
        public bool ShowImageInToolbar { get; set; } = true;
        public int LeftIndent { get; set; }
        public int RightIndent { get; set; }
        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripLabel label = new ToolStripLabel();
            ApplyTo(label, inMenu);
            label.Click += (s, e) => PerformClick(link);
            return label;
        }
        internal override void ApplyTo(ToolStripItem toolItem, bool inMenu)
        {
            base.ApplyTo(toolItem, inMenu);
            if (Width > 0 && AutoSize == BarStaticItemSize.None) { toolItem.AutoSize = false; toolItem.Width = Width; }
            if (!Appearance.ForeColor.IsEmpty) toolItem.ForeColor = Appearance.ForeColor;
            if (Appearance.Options.UseFont && Appearance.HasFont) toolItem.Font = Appearance.Font;
        }
    }

    public enum BarStaticItemSize { None, Content, Spring }

    public class BarHeaderItem : BarStaticItem { }

    /// <summary>An editor in a bar: the editor of Edit, created for each place the item is shown.</summary>
    public class BarEditItem : BarItem
    {
        private RepositoryItem edit;
        private object editValue;
        private int editWidth = 100;
        private bool settingValue;

        public BarEditItem() { }
        public BarEditItem(BarManager manager, RepositoryItem edit) { Manager = manager; Edit = edit; }

        public event EventHandler EditValueChanged;
        public event ItemCancelEventHandler ShowingEditor;
        public event ItemClickEventHandler ShownEditor;
        public event ItemClickEventHandler HiddenEditor;

        public RepositoryItem Edit { get { return edit; } set { edit = value; OnStructureChanged(); } }
        public int EditWidth { get { return editWidth; } set { editWidth = value; OnChanged(); } }
        public int EditHeight { get; set; }
        public bool CanOpenEdit { get; set; } = true;
        public bool AutoFillWidth { get; set; }
        public bool AutoFillWidthInMenu { get; set; }
        internal readonly List<BaseEdit> editors = new List<BaseEdit>();

        [Bindable(true)]
        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                settingValue = true;
                try { foreach (BaseEdit editor in editors) editor.SetEditValueQuiet(value); }
                finally { settingValue = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public BaseEdit ActiveEditor { get { foreach (BaseEdit editor in editors) if (editor.ContainsFocus) return editor; return null; } }

        private void OnStructureChanged() { foreach (IBarItemHost host in ItemHosts()) host.OnLinksChanged(); }

        /// <summary>Hosts an editor made from Edit; an editor that ShowingEditor cancels is shown disabled (its value drawn only).</summary>
        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            if (edit == null) return base.CreateToolStripItem(link, inMenu);
            BaseEdit editor = edit.CreateEditor();
            editor.Width = editWidth;
            if (EditHeight > 0) editor.Height = EditHeight;
            editor.SetEditValueQuiet(editValue);
            ItemCancelEventArgs showing = new ItemCancelEventArgs(this, link);
            ShowingEditor?.Invoke(this, showing);
            if (showing.Cancel) editor.Enabled = false;
            editor.EditValueChanged += (s, e) =>
            {
                if (settingValue) return;
                editValue = editor.EditValue;
                settingValue = true;
                try { foreach (BaseEdit other in editors) if (other != editor) other.SetEditValueQuiet(editValue); }
                finally { settingValue = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            };
            editor.Disposed += (s, e) => editors.Remove(editor);
            editors.Add(editor);
            FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty, BackColor = Color.Transparent };
            if (!string.IsNullOrEmpty(Caption) && PaintStyle != BarItemPaintStyle.Standard)
                panel.Controls.Add(new Label { Text = Caption, AutoSize = true, Anchor = AnchorStyles.Left, TextAlign = ContentAlignment.MiddleLeft, Margin = new Padding(2, 4, 2, 0) });
            panel.Controls.Add(editor);
            ToolStripControlHost host = new ToolStripControlHost(panel) { Tag = this, ToolTipText = ToolTipText, Visible = IsShown, Enabled = Enabled };
            return host;
        }

        internal override void ApplyTo(ToolStripItem toolItem, bool inMenu)
        {
            if (toolItem is ToolStripControlHost) { toolItem.Visible = IsShown; toolItem.Enabled = Enabled; toolItem.ToolTipText = ToolTipText; foreach (BaseEdit editor in editors) editor.Invalidate(); return; }
            base.ApplyTo(toolItem, inMenu);
        }
    }

    /// <summary>A sub menu with its own links.</summary>
    public class BarSubItem : BarItem, IBarItemHost
    {
        public BarSubItem() { ItemLinks = new BarItemLinkCollection(this); }
        public BarSubItem(BarManager manager, string caption) : this() { Manager = manager; Caption = caption; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public MenuDrawMode MenuDrawMode { get; set; }
        public event EventHandler Popup;
        public event EventHandler CloseUp;
        public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
        public void AddItems(BarItem[] items) { foreach (BarItem item in items) ItemLinks.Add(item); }
        public void ClearLinks() { ItemLinks.Clear(); }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            ApplyTo(item, inMenu);
            item.DropDownItems.Add(new ToolStripMenuItem(" "));
            item.DropDownOpening += (s, e) =>
            {
                Popup?.Invoke(this, EventArgs.Empty);
                item.DropDownItems.Clear();
                foreach (BarItemLink sub in ItemLinks.VisibleLinks) { if (sub.BeginGroup && item.DropDownItems.Count > 0) item.DropDownItems.Add(new ToolStripSeparator()); item.DropDownItems.Add(sub.Item.CreateToolStripItem(sub, true)); }
            };
            item.DropDownClosed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            return item;
        }

        void IBarItemHost.OnItemChanged(BarItem item) { }
        void IBarItemHost.OnLinksChanged() { }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { Host?.RaiseItemClick(e); }
        object IBarItemHost.ImageSource { get { return Host?.ImageSource; } }
        object IBarItemHost.LargeImageSource { get { return Host?.LargeImageSource; } }
    }

    /// <summary>A group of links shown in place of the item.</summary>
    public class BarLinkContainerItem : BarSubItem { }

    public class BarLinkContainerExItem : BarLinkContainerItem { }

    /// <summary>The place of an item in a bar, group or menu.</summary>
    public class BarItemLink : IDisposable
    {
        private bool beginGroup;
        private bool visible = true;
        internal BarItemLink(BarItem item, BarItemLinkCollection links) { Item = item; Links = links; }
        public BarItem Item { get; }
        public int ItemId { get { return Item.Id; } }
        public BarItemLinkCollection Links { get; }
        internal IBarItemHost Host { get { return Links?.Owner; } }
        public bool BeginGroup { get { return beginGroup; } set { beginGroup = value; Host?.OnLinksChanged(); } }
        public bool Visible { get { return visible; } set { visible = value; Host?.OnLinksChanged(); } }
        public string Caption { get { return Item.Caption; } set { Item.Caption = value; } }
        public bool Enabled { get { return Item.Enabled; } }
        public object Data { get; set; }
        public int Width { get; set; }
        public string KeyTip { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonItemStyles UserRibbonStyle { get; set; }
        public BarLinkUserDefines UserDefine { get; set; }
        public BarItemPaintStyle UserPaintStyle { get; set; }
        public string UserCaption { get; set; }
        public Rectangle Bounds { get { ToolStripItem shown = ShownItem; return shown != null ? shown.Bounds : Rectangle.Empty; } }
        public Rectangle ScreenBounds { get { ToolStripItem shown = ShownItem; return shown != null && shown.Owner != null ? shown.Owner.RectangleToScreen(shown.Bounds) : Rectangle.Empty; } }
        internal ToolStripItem ShownItem { get; set; }
        public void Focus() { ShownItem?.Select(); }
        public void ShowPopup() { (ShownItem as ToolStripDropDownItem)?.ShowDropDown(); }
        /// <summary>Takes the link out of its collection (if still there).</summary>
        public void Dispose() { if (Links != null && Links.IndexOf(this) >= 0) Links.Remove(this); ShownItem = null; }
    }

    public class BarEditItemLink : BarItemLink
    {
        internal BarEditItemLink(BarEditItem item, BarItemLinkCollection links) : base(item, links) { }
        public new BarEditItem Item { get { return (BarEditItem)base.Item; } }
        public BaseEdit ActiveEditor { get { return Item.ActiveEditor; } }
        public void ShowEditor() { Item.ActiveEditor?.Focus(); }
        /// <summary>Takes the focus off the link's editor (closes its drop-down).</summary>
        public void HideEditor() { BaseEdit editor = Item.ActiveEditor; if (editor != null) editor.FindForm()?.ActiveControl?.Parent?.SelectNextControl(editor, true, true, true, true); }
    }

    public class BarItemLinkCollectionReadOnly : IEnumerable
    {
        private readonly List<BarItemLink> links;
        internal BarItemLinkCollectionReadOnly(List<BarItemLink> links) { this.links = links; }
        public int Count { get { return links.Count; } }
        public BarItemLink this[int index] { get { return links[index]; } }
        public IEnumerator GetEnumerator() { return links.GetEnumerator(); }
    }

    public class BarItemLinkCollection : CollectionBase
    {
        internal BarItemLinkCollection(IBarItemHost owner) { Owner = owner; }
        internal IBarItemHost Owner { get; }
        public BarItemLink this[int index] { get { return (BarItemLink)List[index]; } }
        public BarItemLink Add(BarItem item) { return Insert(Count, item); }
        public BarItemLink Add(BarItem item, bool beginGroup) { BarItemLink link = Add(item); link.BeginGroup = beginGroup; return link; }
        public BarItemLink Add(BarItem item, string keyTip) { BarItemLink link = Add(item); link.KeyTip = keyTip; return link; }
        public void AddRange(BarItem[] items) { foreach (BarItem item in items) Add(item); }
        public void AddRange(IEnumerable<BarItem> items) { foreach (BarItem item in items) Add(item); }
        public BarItemLink Insert(int index, BarItem item)
        {
            BarItemLink link = item is BarEditItem ? new BarEditItemLink((BarEditItem)item, this) : new BarItemLink(item, this);
            item.links.Add(link);
            if (item.Host == null && Owner is BarManager) item.Host = Owner;
            List.Insert(Math.Min(index, Count), link);
            return link;
        }
        public BarItemLink Insert(BarItemLink before, BarItem item) { return Insert(before == null ? Count : List.IndexOf(before), item); }
        public void Remove(BarItemLink link) { List.Remove(link); }
        public void Remove(BarItem item) { foreach (BarItemLink link in new ArrayList(List)) if (link.Item == item) List.Remove(link); }
        public int IndexOf(BarItemLink link) { return List.IndexOf(link); }
        public bool Contains(BarItem item) { foreach (BarItemLink link in List) if (link.Item == item) return true; return false; }
        internal IEnumerable<BarItemLink> VisibleLinks { get { foreach (BarItemLink link in List) if (link.Visible && link.Item.IsShown) yield return link; } }
        protected override void OnRemoveComplete(int index, object value) { BarItemLink link = (BarItemLink)value; link.Item.links.Remove(link); Owner?.OnLinksChanged(); }
        protected override void OnClear() { foreach (BarItemLink link in List) link.Item.links.Remove(link); }
        protected override void OnClearComplete() { Owner?.OnLinksChanged(); }
        protected override void OnInsertComplete(int index, object value) { Owner?.OnLinksChanged(); }
    }

    /// <summary>The designer's list of links (item and group start) that a bar or menu takes over.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        /// <summary>
        /// This stub keeps only the item and the group start. It drops the user define, caption,
        /// visibility, recent-use flag, width, image index and paint style, which DevExpress keeps
        /// on the link info and applies to the link.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width, int imageIndex, BarItemPaintStyle paintStyle)
        { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; set; }
        public bool BeginGroup { get; set; }
    }

    public class LinksInfo : List<LinkPersistInfo>
    {
        internal BarItemLinkCollection Target;
        public new void Add(LinkPersistInfo info) { base.Add(info); Target?.Add(info.Item, info.BeginGroup); }
        public new void AddRange(IEnumerable<LinkPersistInfo> infos) { foreach (LinkPersistInfo info in infos) Add(info); }
    }

    public class BarItems : CollectionBase
    {
        private readonly IBarItemHost owner;
        internal BarItems(IBarItemHost owner) { this.owner = owner; }
        public BarItem this[int index] { get { return (BarItem)List[index]; } }
        public BarItem this[string name] { get { foreach (BarItem item in List) if (item.Name == name) return item; return null; } }
        public int Add(BarItem item) { return List.Add(item); }
        public void AddRange(BarItem[] items) { foreach (BarItem item in items) List.Add(item); }
        public void Remove(BarItem item) { List.Remove(item); }
        public bool Contains(BarItem item) { return List.Contains(item); }
        public int IndexOf(BarItem item) { return List.IndexOf(item); }
        public BarItem FindById(int id) { foreach (BarItem item in List) if (item.Id == id) return item; return null; }
        protected override void OnInsertComplete(int index, object value) { BarItem item = (BarItem)value; if (item.Host == null) item.Host = owner; BarManager manager = owner as BarManager; if (manager != null && item.Manager == null) item.Manager = manager; }
        protected override void OnRemoveComplete(int index, object value) { BarItem item = (BarItem)value; if (item.Host == owner) item.Host = null; }
    }

    /// <summary>Owns the bar items; raises ItemClick for every item; shows its bars as tool strips on its form.</summary>
    public class BarManager : Component, IBarItemHost, ISupportInitialize
    {
        private Control form;
        private int updateCount;

        public BarManager() { Items = new BarItems(this); Bars = new Bars(this); }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemPress;

        public BarItems Items { get; }
        public Bars Bars { get; }
        public Control Form { get { return form; } set { form = value; } }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool AllowShowToolbarsPopup { get; set; } = true;
        public bool ShowFullMenus { get; set; }
        public bool ShowScreenTipsInToolbars { get; set; } = true;
        public bool ShowShortcutInScreenTips { get; set; } = true;
        public bool ShowScreenTipsInMenus { get; set; }
        public ToolTipAnchor ToolTipAnchor { get; set; }
        public bool UseF10KeyForMenu { get; set; } = true;
        public bool UseAltKeyForMenu { get; set; } = true;
        public BarAndDockingController Controller { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public DevExpress.XtraBars.Docking.DockManager DockManager { get; set; }
        public List<Control> DockControls { get; } = new List<Control>();
        public bool IsLoading { get { return updateCount > 0; } }
        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0 && --updateCount == 0) OnLinksChanged(); }
        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }
        /// <summary>
        /// Does nothing in this stub, while DevExpress uses it to complete the manager's pending
        /// initialization at once.
        /// </summary>
        public void ForceInitialize() { }
        public int GetNewItemId() { return MaxItemId++; }

        /// <summary>The link under the mouse in a shown popup menu (null when none).</summary>
        public BarItemLink HighlightedLink { get; private set; }
        public event HighlightedLinkChangedEventHandler HighlightedLinkChanged;
        internal void SetHighlightedLink(BarItemLink link)
        {
            if (HighlightedLink == link) return;
            BarItemLink prevLink = HighlightedLink;
            HighlightedLink = link;
            HighlightedLinkChanged?.Invoke(this, new HighlightedLinkChangedEventArgs(link, prevLink));
        }

        /// <summary>
        /// In this stub the manager's ItemPress is raised only for clicks, right after ItemClick
        /// and with the same arguments. In DevExpress, ItemPress is raised when the item is
        /// pressed, ahead of ItemClick.
        /// </summary>
        internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); ItemPress?.Invoke(this, e); }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { RaiseItemClick(e); }
        void IBarItemHost.OnItemChanged(BarItem item) { foreach (Bar bar in Bars) bar.OnItemChanged(item); }
        public void OnLinksChanged() { if (updateCount == 0) foreach (Bar bar in Bars) bar.Rebuild(); }
        object IBarItemHost.ImageSource { get { return Images; } }
        object IBarItemHost.LargeImageSource { get { return LargeImages; } }
        void IBarItemHost.OnLinksChanged() { OnLinksChanged(); }
    }

    public class Bars : CollectionBase
    {
        private readonly BarManager manager;
        internal Bars(BarManager manager) { this.manager = manager; }
        public Bar this[int index] { get { return (Bar)List[index]; } }
        public Bar this[string name] { get { foreach (Bar bar in List) if (bar.BarName == name) return bar; return null; } }
        public int Add(Bar bar) { bar.Manager = manager; return List.Add(bar); }
        public void AddRange(Bar[] bars) { foreach (Bar bar in bars) Add(bar); }
    }

    public class BarOptions
    {
        public bool UseWholeRow { get; set; }
        public bool DrawDragBorder { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool MultiLine { get; set; }
        public bool DrawSizeGrip { get; set; }
        public bool AllowCollapse { get; set; }
    }

    /// <summary>A tool bar: its links shown in a ToolStrip docked on the manager's form (or in a standalone dock control).</summary>
    public class Bar : IBarItemHost
    {
        private readonly ToolStrip strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private BarDockStyle dockStyle = BarDockStyle.Top;

        public Bar() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo.Target = ItemLinks; }
        public Bar(BarManager manager) : this() { manager?.Bars.Add(this); }
        public Bar(BarManager manager, string name) : this(manager) { BarName = name; Text = name; }

        public string BarName { get; set; }
        public string Text { get; set; }
        public BarManager Manager { get; internal set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarOptions OptionsBar { get; } = new BarOptions();
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public BarDockStyle DockStyle { get { return dockStyle; } set { dockStyle = value; Attach(); } }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public bool Visible { get { return strip.Visible; } set { strip.Visible = value; } }
        public StandaloneBarDockControl StandaloneBarDockControl { get { return standalone; } set { standalone = value; Attach(); } }
        private StandaloneBarDockControl standalone;
        public Point FloatLocation { get; set; }
        public BarItemAppearance BarAppearance { get; } = new BarItemAppearance();
        public void ApplyDockRowCol() { Attach(); }

        private void Attach()
        {
            Control parent = dockStyle == BarDockStyle.Standalone ? standalone : Manager?.Form;
            if (parent == null) return;
            // BarDockStyle.None, which DevExpress shows as a floating bar, is docked at the top
            // here. FloatLocation, DockRow and DockCol are never read, so bars keep the order in
            // which they were added to the form's controls.
            strip.Dock = dockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : dockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left : dockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
            if (strip.Parent != parent) parent.Controls.Add(strip);
            Rebuild();
        }

        internal void Rebuild()
        {
            if (strip.Parent == null) Attach();
            if (strip.Parent == null) return;
            strip.SuspendLayout();
            strip.Items.Clear();
            foreach (BarItemLink link in ItemLinks.VisibleLinks)
            {
                if (link.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                ToolStripItem item = link.Item.CreateToolStripItem(link, false);
                link.ShownItem = item;
                if (OptionsBar.UseWholeRow == false && link.Item is BarStaticItem && ((BarStaticItem)link.Item).AutoSize == BarStaticItemSize.Spring) item.Alignment = ToolStripItemAlignment.Left;
                strip.Items.Add(item);
            }
            strip.ResumeLayout();
        }

        internal void OnItemChanged(BarItem item)
        {
            foreach (BarItemLink link in ItemLinks) if (link.Item == item && link.ShownItem != null) item.ApplyTo(link.ShownItem, false);
        }

        void IBarItemHost.OnItemChanged(BarItem item) { OnItemChanged(item); }
        void IBarItemHost.OnLinksChanged() { if (Manager == null || !Manager.IsLoading) Rebuild(); }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { Manager?.RaiseItemClick(e); }
        object IBarItemHost.ImageSource { get { return Manager?.Images; } }
        object IBarItemHost.LargeImageSource { get { return Manager?.LargeImages; } }
    }

    public class BarDockControl : Control
    {
        public BarDockControl() { Size = Size.Empty; }
        public BarManager Manager { get; set; }
    }

    public class StandaloneBarDockControl : Panel
    {
        public StandaloneBarDockControl() { Height = 25; }
        public BarManager Manager { get; set; }
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public BarPropertiesBar PropertiesBar { get; } = new BarPropertiesBar();
        public BarAppearances AppearancesBar { get; } = new BarAppearances();
        public BarAppearances AppearancesRibbon { get; } = new BarAppearances();
        public string PaintStyleName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class BarPropertiesBar
    {
        public bool AllowLinkLighting { get; set; } = true;
        public DefaultBoolean ScaleIcons { get; set; }
        public Size DefaultGlyphSize { get; set; }
        public Size DefaultLargeGlyphSize { get; set; }
    }

    public class BarAppearances
    {
        public Font ItemsFont { get; set; }
        public AppearanceObject Item { get; } = new AppearanceObject();
        public AppearanceObject PageHeader { get; } = new AppearanceObject();
        public AppearanceObject PageGroupCaption { get; } = new AppearanceObject();
    }

    public class MenuAppearance
    {
        public StateAppearances AppearanceMenu { get; } = new StateAppearances();
        public AppearanceObject HeaderItemAppearance { get; } = new AppearanceObject();
    }

    /// <summary>A context menu of links: a borderless window with the links in a vertical tool strip, built when it opens.</summary>
    public class PopupMenu : Component, IBarItemHost, ISupportInitialize
    {
        private PopupMenuForm strip;

        private sealed class PopupMenuForm : Form, IPopup
        {
            internal readonly ToolStrip Bar = new ToolStrip { Dock = DockStyle.Fill, LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow, GripStyle = ToolStripGripStyle.Hidden, RenderMode = ToolStripRenderMode.System, CanOverflow = false };
            internal PopupMenuForm() { FormBorderStyle = FormBorderStyle.None; ShowInTaskbar = false; StartPosition = FormStartPosition.Manual; TopMost = true; Controls.Add(Bar); }
            public Control CustomControl { get { return Bar; } }
        }

        /// <summary>The shown menu window (null while closed).</summary>
        protected IPopup IPopup { get { return strip != null && !strip.IsDisposed ? strip : null; } }
        public MenuAppearance MenuAppearance { get; } = new MenuAppearance();

        public PopupMenu() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo.Target = ItemLinks; }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }

        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;

        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public MenuDrawMode MenuDrawMode { get; set; }
        public string MenuCaption { get; set; }
        public bool ShowCaption { get; set; }
        public bool Visible { get { return strip != null && strip.Visible; } }
        public object Tag { get; set; }
        public bool IsOpened { get { return Visible; } }

        public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
        public void AddItems(BarItem[] items) { foreach (BarItem item in items) ItemLinks.Add(item); }
        public void ClearLinks() { ItemLinks.Clear(); }
        public BarItemLink InsertItem(BarItemLink before, BarItem item) { return ItemLinks.Insert(before, item); }
        public void RemoveLink(BarItemLink link) { ItemLinks.Remove(link); }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginInit() { }
        public void EndInit() { }

        internal bool RaiseBeforePopup() { CancelEventArgs args = new CancelEventArgs(); BeforePopup?.Invoke(this, args); return !args.Cancel; }

        internal void Fill(ToolStripItemCollection items)
        {
            if (ShowCaption && !string.IsNullOrEmpty(MenuCaption)) { items.Add(new ToolStripLabel(MenuCaption) { Font = new Font(Control.DefaultFont, FontStyle.Bold) }); items.Add(new ToolStripSeparator()); }
            foreach (BarItemLink link in ItemLinks.VisibleLinks)
            {
                if (link.BeginGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                ToolStripItem item = link.Item.CreateToolStripItem(link, true);
                link.ShownItem = item;
                items.Add(item);
            }
        }

        /// <summary>Shows the menu at a screen point; a click on an item (not a sub menu) or on another window closes it.</summary>
        public void ShowPopup(Point screenPoint)
        {
            if (!RaiseBeforePopup()) return;
            HidePopup();
            PopupMenuForm popup = new PopupMenuForm();
            Fill(popup.Bar.Items);
            foreach (BarItemLink link in ItemLinks.VisibleLinks)
            {
                BarItemLink current = link;
                if (link.ShownItem == null) continue;
                link.ShownItem.MouseEnter += (s, e) => Manager?.SetHighlightedLink(current);
                link.ShownItem.MouseLeave += (s, e) => { if (Manager?.HighlightedLink == current) Manager.SetHighlightedLink(null); };
            }
            Action close = () => { if (strip == popup) HidePopup(); };
            ToolStripItemClickedEventHandler clicked = (s, e) =>
            {
                // hidden before the item's action runs (a dialog it opens shows without the menu over it), closed after
                ToolStripDropDownItem dropDown = e.ClickedItem as ToolStripDropDownItem;
                if (dropDown == null || !dropDown.HasDropDownItems) { popup.Hide(); popup.BeginInvoke(close); }
            };
            popup.Bar.ItemClicked += clicked;
            foreach (ToolStripItem item in popup.Bar.Items) { ToolStripDropDownItem subMenu = item as ToolStripDropDownItem; if (subMenu != null) subMenu.DropDownItemClicked += clicked; }
            popup.Deactivate += (s, e) => popup.BeginInvoke(close);
            popup.FormClosed += (s, e) => { Manager?.SetHighlightedLink(null); CloseUp?.Invoke(this, EventArgs.Empty); };
            popup.ClientSize = popup.Bar.GetPreferredSize(Size.Empty);
            popup.Location = screenPoint;
            strip = popup;
            popup.Show();
            OnPopup();
        }

        public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager; ShowPopup(screenPoint); }
        public void HidePopup() { PopupMenuForm popup = strip; if (popup != null && !popup.IsDisposed) { strip = null; popup.Close(); } }

        /// <summary>Closes the drop-downs and hides the menu window an item was picked from before the item's action runs (a dialog it
        /// opens shows without them), the window closed after (Mono's menu items run their click before the strip's ItemClicked).</summary>
        internal static void HideMenuOf(ToolStripItem item)
        {
            ToolStrip owner = item?.GetCurrentParent() ?? item?.Owner;
            for (ToolStripDropDown dropDown; (dropDown = owner as ToolStripDropDown) != null && dropDown.OwnerItem != null; owner = dropDown.OwnerItem.Owner)
                dropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
            PopupMenuForm popup = owner?.Parent as PopupMenuForm;
            if (popup == null || popup.IsDisposed || !popup.Visible) return;
            popup.Hide();
            popup.BeginInvoke(new Action(popup.Close));
        }
        protected virtual void OnPopup() { Popup?.Invoke(this, EventArgs.Empty); }

        void IBarItemHost.OnItemChanged(BarItem item) { if (strip == null) return; foreach (BarItemLink link in ItemLinks) if (link.Item == item && link.ShownItem != null) item.ApplyTo(link.ShownItem, true); }
        void IBarItemHost.OnLinksChanged() { }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { if (Manager != null) Manager.RaiseItemClick(e); else Ribbon?.RaiseItemClick(e); }
        object IBarItemHost.ImageSource { get { return (object)Manager?.Images ?? Ribbon?.Images; } }
        object IBarItemHost.LargeImageSource { get { return (object)Manager?.LargeImages ?? Ribbon?.LargeImages; } }
        protected override void Dispose(bool disposing) { if (disposing) strip?.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>A panel shown as a drop-down.</summary>
    public class PopupControlContainer : Panel, ISupportInitialize
    {
        private ToolStripDropDown dropDown;
        private DevExpress.XtraEditors.Controls.BorderStyles borderStyle;
        public PopupControlContainer()
        {
            Visible = false; base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Appearance.Changed += (s, e) => { if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor; };
        }
        public PopupControlContainer(IContainer container) : this() { container?.Add(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public void BeginInit() { }
        public void EndInit() { }
        public BarManager Manager { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowSizeGrip { get; set; }
        /// <summary>
        /// Neither this nor CloseOnLostFocus is read in this stub. The ToolStripDropDown that
        /// ShowPopup opens closes on an outside click or on loss of focus whatever they hold, while
        /// DevExpress keeps the container open when they are false.
        /// </summary>
        public bool CloseOnOuterMouseClick { get; set; } = true;
        public bool CloseOnLostFocus { get; set; } = true;
        public event EventHandler Popup;
        public event EventHandler CloseUp;
        public void ShowPopup(Point screenPoint)
        {
            HidePopup();
            Visible = true;
            dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            dropDown.Items.Add(new ToolStripControlHost(this) { AutoSize = false, Size = Size, Margin = Padding.Empty, Padding = Padding.Empty });
            dropDown.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            dropDown.Show(screenPoint);
            Popup?.Invoke(this, EventArgs.Empty);
        }
        public void ShowPopup(BarManager manager, Point screenPoint) { ShowPopup(screenPoint); }
        public void HidePopup() { if (dropDown != null && dropDown.Visible) dropDown.Close(); }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    public class BaseButtonEventArgs : EventArgs
    {
        public BaseButtonEventArgs(DevExpress.XtraEditors.ButtonPanel.IBaseButton button) { Button = button; }
        public DevExpress.XtraEditors.ButtonPanel.IBaseButton Button { get; }
    }
    public delegate void BaseButtonEventHandler(object sender, BaseButtonEventArgs e);
}
