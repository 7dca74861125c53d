// Stand-in for DevExpress.XtraBars.Ribbon (ribbon control, pages, groups, categories, galleries, status bar, ribbon form,
// application menu, backstage view) of DevExpress WinForms: page tabs and a tool strip of the selected page's groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// Imitates the DevExpress WinForms ribbon with standard WinForms controls. Adding or removing
    /// a page, group, category or link, or changing a page's or group's text or visibility, calls
    /// RibbonControl.Rebuild, which clears both tool strips and refills them from the visible
    /// pages. Between BeginInit or BeginUpdate and the matching EndInit or EndUpdate, Rebuild does
    /// nothing. Status bar links go into a StatusStrip, the backstage view is a column of buttons
    /// beside the selected tab's content, and a gallery item opens a drop-down menu of its gallery
    /// items.
    /// </summary>
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, MacOffice, Office2019, TabletOffice, OfficeUniversal }
    public enum RibbonControlColorScheme { Default, Yellow, Blue, Green, Orange, Purple, DarkBlue, Red }
    public enum ShowPageHeadersMode { Default, Show, Hide, ShowOnMultiplePages }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }
    public enum BackstageViewStyle { Office2010, Office2013 }
    public enum RibbonPageGroupItemsLayout { Default, OneRow, TwoRows, ThreeRows }
    public enum RibbonHitTest { None, Item, PageHeader, PageGroup, PageGroupCaption, Gallery, Panel }
    public enum GalleryItemGroupCaptionAlignment { Left, Center, Right, Stretch }

    public class RibbonPageCollection : CollectionBase
    {
        private readonly RibbonControl ribbon;
        private readonly RibbonPageCategory category;
        internal RibbonPageCollection(RibbonControl ribbon, RibbonPageCategory category) { this.ribbon = ribbon; this.category = category; }
        public RibbonPage this[int index] { get { return (RibbonPage)List[index]; } }
        public RibbonPage this[string text] { get { foreach (RibbonPage page in List) if (page.Text == text) return page; return null; } }
        public int Add(RibbonPage page) { return List.Add(page); }
        public void AddRange(RibbonPage[] pages) { foreach (RibbonPage page in pages) List.Add(page); }
        public void Insert(int index, RibbonPage page) { List.Insert(index, page); }
        public void Remove(RibbonPage page) { List.Remove(page); }
        public int IndexOf(RibbonPage page) { return List.IndexOf(page); }
        public bool Contains(RibbonPage page) { return List.Contains(page); }
        internal RibbonControl Ribbon { get { return ribbon ?? category?.Ribbon; } }
        protected override void OnInsertComplete(int index, object value) { RibbonPage page = (RibbonPage)value; page.Collection = this; page.Category = category; Ribbon?.OnStructureChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((RibbonPage)value).Collection = null; Ribbon?.OnStructureChanged(); }
        protected override void OnClearComplete() { Ribbon?.OnStructureChanged(); }
    }

    public class RibbonPage : Component
    {
        private string text = "";
        private bool visible = true;
        public RibbonPage() { Groups = new RibbonPageGroupCollection(this); }
        public RibbonPage(string text) : this() { Text = text; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public string Text { get { return text; } set { text = value ?? ""; Ribbon?.OnStructureChanged(); } }
        public bool Visible { get { return visible; } set { visible = value; Ribbon?.OnStructureChanged(); } }
        public RibbonPageGroupCollection Groups { get; }
        public RibbonPageCategory Category { get; internal set; }
        public int ImageIndex { get; set; } = -1;
        public Image Image { get; set; }
        public string KeyTip { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public List<ReduceOperation> ReduceOperations { get; } = new List<ReduceOperation>();
        internal RibbonPageCollection Collection { get; set; }
        public RibbonControl Ribbon { get { return Collection?.Ribbon; } }
        public int PageIndex { get { return Collection == null ? -1 : Collection.IndexOf(this); } }
    }

    public class RibbonPageGroupCollection : CollectionBase
    {
        internal RibbonPageGroupCollection(RibbonPage page) { Page = page; }
        internal RibbonPage Page { get; }
        public RibbonPageGroup this[int index] { get { return (RibbonPageGroup)List[index]; } }
        public RibbonPageGroup this[string text] { get { foreach (RibbonPageGroup g in List) if (g.Text == text) return g; return null; } }
        public int Add(RibbonPageGroup group) { return List.Add(group); }
        public void AddRange(RibbonPageGroup[] groups) { foreach (RibbonPageGroup g in groups) List.Add(g); }
        public void Insert(int index, RibbonPageGroup group) { List.Insert(index, group); }
        public void Remove(RibbonPageGroup group) { List.Remove(group); }
        public bool Contains(RibbonPageGroup group) { return List.Contains(group); }
        public int IndexOf(RibbonPageGroup group) { return List.IndexOf(group); }
        protected override void OnInsertComplete(int index, object value) { ((RibbonPageGroup)value).Page = Page; Page.Ribbon?.OnStructureChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((RibbonPageGroup)value).Page = null; Page.Ribbon?.OnStructureChanged(); }
        protected override void OnClearComplete() { Page.Ribbon?.OnStructureChanged(); }
    }

    public class RibbonPageGroupImageOptions
    {
        public Image Image { get; set; }
        public int ImageIndex { get; set; } = -1;
    }

    /// <summary>A group of item links on a page.</summary>
    public class RibbonPageGroup : Component, IBarItemHost
    {
        private string text = "";
        private bool visible = true;
        public RibbonPageGroup() { ItemLinks = new BarItemLinkCollection(this); }
        public RibbonPageGroup(string text) : this() { Text = text; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public string Text { get { return text; } set { text = value ?? ""; Ribbon?.OnStructureChanged(); } }
        public bool Visible { get { return visible; } set { visible = value; Ribbon?.OnStructureChanged(); } }
        public bool Enabled { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; }
        public RibbonPage Page { get; internal set; }
        public RibbonControl Ribbon { get { return Page?.Ribbon; } }
        public bool ShowCaptionButton { get; set; } = true;
        public bool AllowTextClipping { get; set; } = true;
        public bool AllowMinimize { get; set; } = true;
        public Image Glyph { get; set; }
        public int ImageIndex { get; set; } = -1;
        public RibbonPageGroupImageOptions ImageOptions { get; } = new RibbonPageGroupImageOptions();
        public RibbonPageGroupItemsLayout ItemsLayout { get; set; }
        public string KeyTip { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public event RibbonPageGroupEventHandler CaptionButtonClick;

        void IBarItemHost.OnItemChanged(BarItem item) { Ribbon?.OnItemChangedInternal(item); }
        void IBarItemHost.OnLinksChanged() { Ribbon?.OnStructureChanged(); }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { Ribbon?.RaiseItemClick(e); }
        object IBarItemHost.ImageSource { get { return Ribbon?.Images; } }
        object IBarItemHost.LargeImageSource { get { return Ribbon?.LargeImages; } }
    }

    public class RibbonPageGroupEventArgs : EventArgs
    {
        public RibbonPageGroupEventArgs(RibbonPageGroup group) { PageGroup = group; }
        public RibbonPageGroup PageGroup { get; }
    }
    public delegate void RibbonPageGroupEventHandler(object sender, RibbonPageGroupEventArgs e);

    public class RibbonPageCategory : Component
    {
        private bool visible = true;
        public RibbonPageCategory() { Pages = new RibbonPageCollection(null, this); }
        public RibbonPageCategory(string text, Color color) : this() { Text = text; Color = color; }
        public RibbonPageCategory(string text, Color color, bool visible) : this(text, color) { this.visible = visible; }
        public string Name { get; set; }
        public string Text { get; set; }
        public Color Color { get; set; }
        public bool Visible { get { return visible; } set { visible = value; Ribbon?.OnStructureChanged(); } }
        public bool AutoStretchPageHeaders { get; set; }
        public RibbonPageCollection Pages { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public object Tag { get; set; }
        public RibbonControl Ribbon { get; internal set; }
    }

    public class RibbonPageCategoryCollection : CollectionBase
    {
        private readonly RibbonControl ribbon;
        internal RibbonPageCategoryCollection(RibbonControl ribbon) { this.ribbon = ribbon; }
        public RibbonPageCategory this[int index] { get { return (RibbonPageCategory)List[index]; } }
        public RibbonPageCategory this[string text] { get { foreach (RibbonPageCategory c in List) if (c.Text == text) return c; return null; } }
        public int Add(RibbonPageCategory category) { return List.Add(category); }
        public void AddRange(RibbonPageCategory[] categories) { foreach (RibbonPageCategory c in categories) List.Add(c); }
        public void Remove(RibbonPageCategory category) { List.Remove(category); }
        public bool Contains(RibbonPageCategory category) { return List.Contains(category); }
        // a category belongs to one ribbon: added to this one, it leaves the one that held it
        protected override void OnInsert(int index, object value) { RibbonControl owner = ((RibbonPageCategory)value).Ribbon; if (owner != null && owner != ribbon && owner.PageCategories.Contains((RibbonPageCategory)value)) owner.PageCategories.Remove((RibbonPageCategory)value); }
        protected override void OnInsertComplete(int index, object value) { ((RibbonPageCategory)value).Ribbon = ribbon; ribbon.OnStructureChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((RibbonPageCategory)value).Ribbon = null; ribbon.OnStructureChanged(); }
    }

    public class RibbonPageChangingEventArgs : CancelEventArgs
    {
        public RibbonPageChangingEventArgs(RibbonPage page) { Page = page; }
        public RibbonPage Page { get; }
    }
    public delegate void RibbonPageChangingEventHandler(object sender, RibbonPageChangingEventArgs e);

    public class RibbonHitInfo
    {
        public RibbonHitTest HitTest { get; set; }
        public BarItemLink Item { get; set; }
        public RibbonPage Page { get; set; }
        public RibbonPageGroup PageGroup { get; set; }
        public bool InItem { get { return Item != null; } }
        public bool InPageGroup { get { return PageGroup != null; } }
        public bool InPage { get { return Page != null; } }
    }

    public class RibbonCustomizationMenuEventArgs : EventArgs
    {
        public RibbonCustomizationMenuEventArgs(PopupMenu menu, BarItemLink link, RibbonHitInfo hitInfo) { CustomizationMenu = menu; Link = link; HitInfo = hitInfo; }
        public PopupMenu CustomizationMenu { get; }
        public BarItemLink Link { get; }
        public RibbonHitInfo HitInfo { get; }
        public bool ShowCustomizationMenu { get; set; } = true;
    }
    public delegate void RibbonCustomizationMenuEventHandler(object sender, RibbonCustomizationMenuEventArgs e);

    public class RibbonOptionsTouch { public DefaultBoolean TouchUI { get; set; } }
    public class RibbonOptionsAnimation { public DefaultBoolean PageCategoryShowAnimation { get; set; } }

    public class RibbonBarManager : BarManager
    {
        internal RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
    }

    public class RibbonQuickAccessToolbar
    {
        /// <summary>
        /// Nothing in this stub shows these links, since Rebuild fills only the tabs and the
        /// selected page's groups. DevExpress draws them in the quick access toolbar.
        /// </summary>
        internal RibbonQuickAccessToolbar(RibbonControl ribbon) { ItemLinks = new BarItemLinkCollection(ribbon); }
        public BarItemLinkCollection ItemLinks { get; }
        public bool ShowCustomizeItem { get; set; } = true;
    }

    public class RibbonBarItems : BarItems
    {
        internal RibbonBarItems(RibbonControl ribbon) : base(ribbon) { }
    }

    /// <summary>The ribbon: a strip of page tabs and a tool strip with the groups of the selected page.</summary>
    public class RibbonControl : Control, IBarItemHost, ISupportInitialize
    {
        private readonly ToolStrip tabStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, RenderMode = ToolStripRenderMode.System };
        private readonly ToolStrip itemStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Fill, ImageScalingSize = new Size(32, 32), AutoSize = false };
        private RibbonPage selectedPage;
        private int updateCount;
        private bool minimized;
        private Control statusBar_;

        public RibbonControl()
        {
            Pages = new RibbonPageCollection(this, null);
            PageCategories = new RibbonPageCategoryCollection(this);
            Items = new RibbonBarItems(this);
            Manager = new RibbonBarManager(this);
            Toolbar = new RibbonQuickAccessToolbar(this);
            Dock = DockStyle.Top;
            itemStrip.Height = 72;
            Height = tabStrip.Height + itemStrip.Height;
            Controls.Add(itemStrip);
            Controls.Add(tabStrip);
            itemStrip.MouseUp += OnStripMouseUp;
            tabStrip.MouseUp += OnStripMouseUp;
            // an item clicked in the overflow closes it before its action runs (Mono leaves the overflow open, over the dialogs and pages the action opens)
            itemStrip.OverflowButton.DropDown.ItemClicked += (s, e) =>
            {
                ToolStripDropDownItem dropDown = e.ClickedItem as ToolStripDropDownItem;
                if (dropDown == null || !dropDown.HasDropDownItems) itemStrip.OverflowButton.DropDown.Close();
            };
        }

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemPress;
        public event EventHandler SelectedPageChanged;
        public event RibbonPageChangingEventHandler SelectedPageChanging;
        public event RibbonCustomizationMenuEventHandler ShowCustomizationMenu;
        public event EventHandler MinimizedChanged;

        public RibbonPageCollection Pages { get; }
        public RibbonPageCategoryCollection PageCategories { get; }
        public RibbonBarItems Items { get; }
        public RibbonBarManager Manager { get; }
        public RibbonQuickAccessToolbar Toolbar { get; }
        public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public RibbonControlColorScheme ColorScheme { get; set; }
        public ShowPageHeadersMode ShowPageHeadersMode { get { return showPageHeadersMode; } set { showPageHeadersMode = value; Rebuild(); } }
        private ShowPageHeadersMode showPageHeadersMode;
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public DefaultBoolean ShowApplicationButton { get { return showApplicationButton; } set { showApplicationButton = value; Rebuild(); } }
        private DefaultBoolean showApplicationButton;
        public bool ShowCategoryInCaption { get; set; } = true;
        public DefaultBoolean ShowExpandCollapseButton { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; } = true;
        public DefaultBoolean ShowDisplayOptionsMenuButton { get; set; }
        public DefaultBoolean ShowSearchItem { get; set; }
        public DefaultBoolean ShowQatLocationSelector { get; set; }
        public DefaultBoolean ShowMoreCommandsButton { get; set; }
        public bool AllowMinimizeRibbon { get; set; } = true;
        public bool AllowKeyTips { get; set; } = true;
        public bool AllowTrimPageText { get; set; } = true;
        public bool AllowCustomization { get; set; }
        public bool AllowMdiChildButtons { get; set; } = true;
        public bool AutoSizeItems { get; set; }
        public DefaultBoolean DrawGroupCaptions { get; set; }
        public DefaultBoolean DrawGroupsBorder { get; set; }
        public BarItem ExpandCollapseItem { get; set; } = new BarButtonItem();
        public BarItem SearchEditItem { get; set; }
        public object ApplicationButtonDropDownControl { get { return applicationButtonDropDownControl; } set { applicationButtonDropDownControl = value; Rebuild(); } }
        private object applicationButtonDropDownControl;
        public string ApplicationButtonText { get; set; }
        public Image ApplicationIcon { get; set; }
        public string ApplicationCaption { get; set; }
        public string ApplicationDocumentCaption { get; set; }
        public SuperToolTip ApplicationButtonSuperTip { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public BarAndDockingController Controller { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public RibbonOptionsTouch OptionsTouch { get; } = new RibbonOptionsTouch();
        public RibbonOptionsAnimation OptionsAnimation { get; } = new RibbonOptionsAnimation();
        public bool IsLoading { get { return updateCount > 0; } }
        public bool Minimized
        {
            get { return minimized; }
            set { if (minimized == value) return; minimized = value; itemStrip.Visible = !value; Height = tabStrip.Height + (value ? 0 : itemStrip.Height); MinimizedChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>The pages with a tab: own pages and the pages of visible categories.</summary>
        public IEnumerable<RibbonPage> TotalPageList
        {
            get
            {
                foreach (RibbonPage page in Pages) yield return page;
                foreach (RibbonPageCategory category in PageCategories) foreach (RibbonPage page in category.Pages) yield return page;
            }
        }

        public List<RibbonPage> VisiblePages
        {
            get { return TotalPageList.Where(p => p.Visible && (p.Category == null || p.Category.Visible)).ToList(); }
        }

        public RibbonPage SelectedPage
        {
            get { return selectedPage; }
            set
            {
                if (selectedPage == value) return;
                if (value != null)
                {
                    RibbonPageChangingEventArgs args = new RibbonPageChangingEventArgs(value);
                    SelectedPageChanging?.Invoke(this, args);
                    if (args.Cancel) return;
                }
                selectedPage = value;
                Rebuild();
                SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public RibbonPage GetPageByText(string text) { return TotalPageList.FirstOrDefault(p => p.Text == text); }

        public void BeginInit() { updateCount++; }
        public void EndInit() { if (updateCount > 0 && --updateCount == 0) Rebuild(); }
        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { EndInit(); }
        public void ForceInitialize() { Rebuild(); }
        /// <summary>
        /// This method and the hide method below have empty bodies here, so no application menu or
        /// backstage view opens or closes. In DevExpress they show and hide the application
        /// button's drop-down control.
        /// </summary>
        public void ShowApplicationButtonContentControl() { }
        public void HideApplicationButtonContentControl() { }
        /// <summary>
        /// This method and UnMerge below have empty bodies here, so the other ribbon's pages never
        /// appear in this one. DevExpress merges a child ribbon's pages and items into the parent
        /// ribbon, as for MDI child forms.
        /// </summary>
        public void Merge(RibbonControl ribbon) { }
        public void UnMerge() { }

        public RibbonHitInfo CalcHitInfo(Point point)
        {
            RibbonHitInfo info = new RibbonHitInfo();
            Point inItems = itemStrip.PointToClient(PointToScreen(point));
            ToolStripItem item = itemStrip.GetItemAt(inItems);
            if (item != null)
            {
                BarItem barItem = item.Tag as BarItem;
                if (barItem != null) { info.Item = barItem.links.FirstOrDefault(l => l.ShownItem == item); info.HitTest = RibbonHitTest.Item; }
                info.Page = selectedPage;
                info.PageGroup = item.Tag as RibbonPageGroup ?? FindGroup(item);
            }
            Point inTabs = tabStrip.PointToClient(PointToScreen(point));
            ToolStripItem tab = tabStrip.GetItemAt(inTabs);
            if (tab != null && tab.Tag is RibbonPage) { info.Page = (RibbonPage)tab.Tag; info.HitTest = RibbonHitTest.PageHeader; }
            return info;
        }

        private RibbonPageGroup FindGroup(ToolStripItem item)
        {
            if (selectedPage == null) return null;
            BarItem barItem = item.Tag as BarItem;
            foreach (RibbonPageGroup group in selectedPage.Groups) foreach (BarItemLink link in group.ItemLinks) if (link.Item == barItem) return group;
            return null;
        }

        private void OnStripMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || ShowCustomizationMenu == null) return;
            Point point = PointToClient(((Control)sender).PointToScreen(e.Location));
            RibbonHitInfo hitInfo = CalcHitInfo(point);
            PopupMenu menu = new PopupMenu { Ribbon = this };
            RibbonCustomizationMenuEventArgs args = new RibbonCustomizationMenuEventArgs(menu, hitInfo.Item, hitInfo);
            ShowCustomizationMenu(this, args);
            if (args.ShowCustomizationMenu && menu.ItemLinks.Count > 0) menu.ShowPopup(((Control)sender).PointToScreen(e.Location));
        }

        internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); ItemPress?.Invoke(this, e); }

        internal void OnStructureChanged() { Rebuild(); }

        internal void OnItemChangedInternal(BarItem item)
        {
            if (item.links.Count == 0) return;
            bool visibilityChanged = false;
            foreach (BarItemLink link in item.links)
                if (link.ShownItem != null && link.ShownItem.Owner == itemStrip)
                {
                    bool wasVisible = link.ShownItem.Available;
                    item.ApplyTo(link.ShownItem, false);
                    visibilityChanged |= wasVisible != item.IsShown;
                }
            if (visibilityChanged) Rebuild();
        }

        /// <summary>Shows the page tabs and the groups of the selected page.</summary>
        private void Rebuild()
        {
            if (updateCount > 0) return;
            List<RibbonPage> pages = VisiblePages;
            if (selectedPage == null || !pages.Contains(selectedPage)) { selectedPage = pages.FirstOrDefault(); }
            tabStrip.SuspendLayout();
            tabStrip.Items.Clear();
            ApplicationMenu menu = applicationButtonDropDownControl as ApplicationMenu;
            if (menu != null && showApplicationButton != DefaultBoolean.False)
            {
                // the application button (its text, else "File" as the Office 2010 and later styles show it) opens the application menu
                ToolStripDropDownButton button = new ToolStripDropDownButton(string.IsNullOrEmpty(ApplicationButtonText) ? "File" : ApplicationButtonText, ApplicationIcon) { ShowDropDownArrow = false, DropDown = new ToolStripDropDownMenu(), Margin = new Padding(0, 1, 8, 2) };
                button.DropDownItems.Add(" ");
                button.DropDownOpening += (s, e) => menu.FillMenu(button.DropDown);
                tabStrip.Items.Add(button);
            }
            foreach (RibbonPage page in pages)
            {
                RibbonPage current = page;
                ToolStripButton tab = new ToolStripButton(page.Text) { Checked = page == selectedPage, Tag = page, DisplayStyle = ToolStripItemDisplayStyle.Text };
                // a category's colour marks its tabs but the selected one, which shows as selected (a back colour hides the checked look)
                if (page.Category != null && !page.Category.Color.IsEmpty && page != selectedPage) tab.BackColor = page.Category.Color;
                tab.Click += (s, e) => { SelectedPage = current; if (minimized) Minimized = false; };
                tab.DoubleClick += (s, e) => { if (AllowMinimizeRibbon) Minimized = !minimized; };
                tabStrip.Items.Add(tab);
            }
            // Only Hide removes the tab strip here. With ShowOnMultiplePages a single page still
            // gets its tab, whereas DevExpress shows page headers in that mode only when there is
            // more than one page.
            tabStrip.Visible = showPageHeadersMode != ShowPageHeadersMode.Hide;
            tabStrip.ResumeLayout();

            itemStrip.SuspendLayout();
            itemStrip.Items.Clear();
            if (selectedPage != null)
            {
                foreach (RibbonPageGroup group in selectedPage.Groups)
                {
                    if (!group.Visible) continue;
                    if (itemStrip.Items.Count > 0) itemStrip.Items.Add(new ToolStripSeparator());
                    if (!string.IsNullOrEmpty(group.Text)) itemStrip.Items.Add(new ToolStripLabel(group.Text) { ForeColor = SystemColors.GrayText, Tag = group, Font = new Font(Control.DefaultFont.FontFamily, 7f) });
                    foreach (BarItemLink link in group.ItemLinks.VisibleLinks)
                    {
                        if (link.BeginGroup) itemStrip.Items.Add(new ToolStripSeparator());
                        link.Item.Host = link.Item.Host ?? this;
                        ToolStripItem item = link.Item.CreateToolStripItem(link, false);
                        if (!group.Enabled) item.Enabled = false;
                        link.ShownItem = item;
                        itemStrip.Items.Add(item);
                    }
                }
            }
            itemStrip.ResumeLayout();
            if (StatusBar != null) StatusBar.Rebuild();
        }

        void IBarItemHost.OnItemChanged(BarItem item) { OnItemChangedInternal(item); }
        void IBarItemHost.OnLinksChanged() { Rebuild(); }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { RaiseItemClick(e); }
        object IBarItemHost.ImageSource { get { return Images; } }
        object IBarItemHost.LargeImageSource { get { return LargeImages; } }
    }

    /// <summary>The status bar of a ribbon form: its links in a StatusStrip.</summary>
    public class RibbonStatusBar : Control, IBarItemHost
    {
        private readonly StatusStrip strip = new StatusStrip { Dock = DockStyle.Fill, SizingGrip = false };
        public RibbonStatusBar() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo.Target = ItemLinks; Dock = DockStyle.Bottom; Controls.Add(strip); Height = 24; }
        public RibbonControl Ribbon { get { return ribbon; } set { ribbon = value; if (value != null) value.StatusBar = this; Rebuild(); } }
        private RibbonControl ribbon;
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public bool ShowSizeGrip { get { return strip.SizingGrip; } set { strip.SizingGrip = value; } }

        internal void Rebuild()
        {
            strip.SuspendLayout();
            strip.Items.Clear();
            foreach (BarItemLink link in ItemLinks.VisibleLinks)
            {
                if (link.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                ToolStripItem item = link.Item.CreateToolStripItem(link, false);
                link.ShownItem = item;
                BarStaticItem staticItem = link.Item as BarStaticItem;
                if (staticItem != null && staticItem.AutoSize == BarStaticItemSize.Spring && item is ToolStripLabel) { strip.Items.Add(new ToolStripStatusLabel(item.Text) { Spring = true, TextAlign = ContentAlignment.MiddleLeft, Tag = item.Tag }); link.ShownItem = strip.Items[strip.Items.Count - 1]; continue; }
                strip.Items.Add(item);
            }
            strip.ResumeLayout();
        }

        void IBarItemHost.OnItemChanged(BarItem item) { foreach (BarItemLink link in ItemLinks) if (link.Item == item && link.ShownItem != null) { bool wasShown = link.ShownItem.Available; item.ApplyTo(link.ShownItem, false); if (wasShown != item.IsShown) { Rebuild(); return; } } }
        void IBarItemHost.OnLinksChanged() { Rebuild(); }
        void IBarItemHost.RaiseItemClick(ItemClickEventArgs e) { ribbon?.RaiseItemClick(e); }
        object IBarItemHost.ImageSource { get { return ribbon?.Images; } }
        object IBarItemHost.LargeImageSource { get { return ribbon?.LargeImages; } }
    }

    /// <summary>A form with a ribbon on top.</summary>
    public class RibbonForm : DevExpress.XtraEditors.XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public bool AllowDisplayRibbon { get; set; } = true;
        public DefaultBoolean AllowFormGlass { get; set; }
    }

    public class ApplicationMenu : PopupMenu
    {
        public ApplicationMenu() { }
        public ApplicationMenu(IContainer container) : base(container) { }
        public Control RightPaneControlContainer { get; set; }
        public int RightPaneWidth { get; set; }
        public bool ShowRightPane { get; set; }
        public Control BottomPaneControlContainer { get; set; }
        public bool ShowBottomPane { get; set; }

        /// <summary>The menu's links, and below them the bottom pane, in the application button's drop-down.</summary>
        internal void FillMenu(ToolStripDropDown dropDown)
        {
            dropDown.Items.Clear();
            if (!RaiseBeforePopup()) return;
            Fill(dropDown.Items);
            if (BottomPaneControlContainer == null) return;
            BottomPaneControlContainer.Parent?.Controls.Remove(BottomPaneControlContainer);
            BottomPaneControlContainer.Visible = true;
            dropDown.Items.Add(new ToolStripSeparator());
            dropDown.Items.Add(new ToolStripControlHost(BottomPaneControlContainer) { AutoSize = false, Size = BottomPaneControlContainer.Size });
        }
    }

    public class BackstageViewItemEventArgs : EventArgs
    {
        public BackstageViewItemEventArgs(BackstageViewItemBase item) { Item = item; }
        public BackstageViewItemBase Item { get; }
    }
    public delegate void BackstageViewItemEventHandler(object sender, BackstageViewItemEventArgs e);

    public class BackstageViewItemBase : Component
    {
        private bool enabled = true;
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Enabled { get { return enabled; } set { enabled = value; Owner?.BuildTabs(); } }
        public bool Visible { get; set; } = true;
        internal BackstageViewControl Owner { get; set; }
        public Image Glyph { get; set; }
        public object Tag { get; set; }
        public event BackstageViewItemEventHandler ItemPressed;
        internal void Press() { ItemPressed?.Invoke(this, new BackstageViewItemEventArgs(this)); }
    }

    public class BackstageViewClientControl : Panel { }

    public class BackstageViewTabItem : BackstageViewItemBase
    {
        public BackstageViewClientControl ContentControl { get; set; } = new BackstageViewClientControl();
        public bool Selected { get; set; }
    }

    /// <summary>The items of a BackstageViewControl; a change rebuilds its tab buttons.</summary>
    public class BackstageViewItemCollection : System.Collections.ObjectModel.Collection<BackstageViewItemBase>
    {
        private readonly BackstageViewControl owner;
        internal BackstageViewItemCollection(BackstageViewControl owner) { this.owner = owner; }
        protected override void InsertItem(int index, BackstageViewItemBase item) { base.InsertItem(index, item); item.Owner = owner; owner.BuildTabs(); }
        protected override void RemoveItem(int index) { this[index].Owner = null; base.RemoveItem(index); owner.BuildTabs(); }
        protected override void ClearItems() { foreach (BackstageViewItemBase item in this) item.Owner = null; base.ClearItems(); owner.BuildTabs(); }
    }

    public class BackstageViewButtonItem : BackstageViewItemBase { }

    /// <summary>A full-window menu: tabs on the left, the selected tab's content on the right.</summary>
    public class BackstageViewControl : Control, ISupportInitialize
    {
        private readonly FlowLayoutPanel tabs = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 150, FlowDirection = FlowDirection.TopDown };
        public BackstageViewControl() { Items = new BackstageViewItemCollection(this); Controls.Add(tabs); }
        public BackstageViewItemCollection Items { get; }
        public bool AllowGlyphSkinning { get; set; }
        public RibbonControlColorScheme ColorScheme { get; set; }
        public RibbonControl Ribbon { get; set; }
        public BackstageViewStyle Style { get; set; }
        public BackstageViewTabItem SelectedTab { get { return selectedTab; } set { if (selectedTab == value) return; selectedTab = value; ShowTab(); SelectedTabChanged?.Invoke(this, new BackstageViewItemEventArgs(value)); } }
        private BackstageViewTabItem selectedTab;
        public int SelectedTabIndex
        {
            get { return Items.OfType<BackstageViewTabItem>().ToList().IndexOf(selectedTab); }
            set { List<BackstageViewTabItem> tabItems = Items.OfType<BackstageViewTabItem>().ToList(); SelectedTab = value >= 0 && value < tabItems.Count ? tabItems[value] : null; }
        }
        public event BackstageViewItemEventHandler SelectedTabChanged;
        public event BackstageViewItemEventHandler ItemClick;
        public event EventHandler Shown;
        public event EventHandler Hidden;
        public void BeginInit() { }
        public void EndInit() { BuildTabs(); }

        internal void BuildTabs()
        {
            tabs.Controls.Clear();
            foreach (BackstageViewItemBase item in Items)
            {
                BackstageViewItemBase current = item;
                Button button = new Button { Text = item.Caption, Image = item.Glyph, Width = 140, Enabled = item.Enabled, Visible = item.Visible, FlatStyle = FlatStyle.Flat, TextImageRelation = TextImageRelation.ImageBeforeText };
                button.Click += (s, e) =>
                {
                    current.Press();
                    ItemClick?.Invoke(this, new BackstageViewItemEventArgs(current));
                    BackstageViewTabItem tab = current as BackstageViewTabItem;
                    if (tab != null) SelectedTab = tab;
                };
                tabs.Controls.Add(button);
            }
        }

        private void ShowTab()
        {
            foreach (Control control in Controls.Cast<Control>().ToArray()) if (control != tabs) Controls.Remove(control);
            if (selectedTab?.ContentControl != null) { selectedTab.ContentControl.Dock = DockStyle.Fill; Controls.Add(selectedTab.ContentControl); selectedTab.ContentControl.BringToFront(); }
        }
    }
}

namespace DevExpress.XtraBars.Ribbon.Gallery
{
    using DevExpress.XtraBars.Ribbon;

    public class GalleryItem
    {
        private bool isChecked;
        public GalleryItem() { }
        public GalleryItem(Image image, string caption, string description) { Image = image; Caption = caption; Description = description; }
        /// <summary>
        /// The hoverImage and hoverImageIndex arguments are ignored here and HoverImage stays null.
        /// The DevExpress constructor stores them as the item's hover image and hover image index.
        /// </summary>
        public GalleryItem(Image image, Image hoverImage, string caption, string description, int imageIndex, int hoverImageIndex, object tag, string hint)
        { Image = image; Caption = caption; Description = description; ImageIndex = imageIndex; Tag = tag; Hint = hint; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Hint { get; set; }
        public Image Image { get; set; }
        public Image HoverImage { get; set; }
        public int ImageIndex { get; set; } = -1;
        public object Tag { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public SuperToolTip SuperTip { get; set; }
        public GalleryItemGroup GalleryGroup { get; internal set; }
        public BaseGallery Gallery { get { return GalleryGroup?.Gallery; } }
        public bool Checked
        {
            get { return isChecked; }
            set { if (isChecked == value) return; isChecked = value; Gallery?.OnItemCheckedChanged(this); }
        }
    }

    public class GalleryItemCollection : CollectionBase, IEnumerable<GalleryItem>
    {
        IEnumerator<GalleryItem> IEnumerable<GalleryItem>.GetEnumerator() { foreach (GalleryItem i in List) yield return i; }
        private readonly GalleryItemGroup group;
        internal GalleryItemCollection(GalleryItemGroup group) { this.group = group; }
        public GalleryItem this[int index] { get { return (GalleryItem)List[index]; } }
        public int Add(GalleryItem item) { return List.Add(item); }
        public void AddRange(GalleryItem[] items) { foreach (GalleryItem item in items) List.Add(item); }
        public void Remove(GalleryItem item) { List.Remove(item); }
        public int IndexOf(GalleryItem item) { return List.IndexOf(item); }
        public bool Contains(GalleryItem item) { return List.Contains(item); }
        protected override void OnInsertComplete(int index, object value) { ((GalleryItem)value).GalleryGroup = group; }
    }

    public class GalleryItemGroup
    {
        public GalleryItemGroup() { Items = new GalleryItemCollection(this); }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public GalleryItemCollection Items { get; }
        public GalleryItemGroupCaptionAlignment CaptionAlignment { get; set; }
        public BaseGallery Gallery { get; internal set; }
    }

    public class GalleryItemGroupCollection : CollectionBase, IEnumerable<GalleryItemGroup>
    {
        private readonly BaseGallery gallery;
        internal GalleryItemGroupCollection(BaseGallery gallery) { this.gallery = gallery; }
        public GalleryItemGroup this[int index] { get { return (GalleryItemGroup)List[index]; } }
        public int Add(GalleryItemGroup group) { return List.Add(group); }
        public void AddRange(GalleryItemGroup[] groups) { foreach (GalleryItemGroup g in groups) List.Add(g); }
        public void Remove(GalleryItemGroup group) { List.Remove(group); }
        protected override void OnInsertComplete(int index, object value) { ((GalleryItemGroup)value).Gallery = gallery; }
        IEnumerator<GalleryItemGroup> IEnumerable<GalleryItemGroup>.GetEnumerator() { foreach (GalleryItemGroup g in List) yield return g; }
    }

    public enum ItemCheckMode { None, SingleCheck, SingleRadio, Multiple, SingleRadioInGroup, SingleCheckInGroup }

    public class GalleryItemEventArgs : EventArgs
    {
        public GalleryItemEventArgs(BaseGallery gallery, GalleryItem item) { Gallery = gallery; Item = item; }
        public BaseGallery Gallery { get; }
        public GalleryItem Item { get; }
    }
    public delegate void GalleryItemEventHandler(object sender, GalleryItemEventArgs e);

    public class GalleryItemClickEventArgs : EventArgs
    {
        public GalleryItemClickEventArgs(BaseGallery gallery, GalleryItem item) { Gallery = gallery; Item = item; }
        public BaseGallery Gallery { get; }
        public GalleryItem Item { get; }
    }
    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    public class BaseGallery
    {
        public BaseGallery() { Groups = new GalleryItemGroupCollection(this); }
        public GalleryItemGroupCollection Groups { get; }
        public ItemCheckMode ItemCheckMode { get; set; }
        public bool ShowItemText { get; set; }
        public bool ShowGroupCaption { get; set; }
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
        public Size ImageSize { get; set; }
        public object Images { get; set; }
        public bool AllowHoverImages { get; set; }
        public ImageCollection HoverImages { get; set; }
        public GalleryAppearances Appearance { get; } = new GalleryAppearances();
        public event GalleryItemClickEventHandler ItemClick;
        public event GalleryItemEventHandler ItemCheckedChanged;
        public bool AutoFitColumns { get; set; }
        public bool FixedHoverImageSize { get; set; }

        internal void PerformItemClick(GalleryItem item)
        {
            if (ItemCheckMode == ItemCheckMode.SingleRadio || ItemCheckMode == ItemCheckMode.SingleCheck || ItemCheckMode == ItemCheckMode.SingleRadioInGroup || ItemCheckMode == ItemCheckMode.SingleCheckInGroup)
            {
                bool inGroup = ItemCheckMode == ItemCheckMode.SingleRadioInGroup || ItemCheckMode == ItemCheckMode.SingleCheckInGroup;
                foreach (GalleryItemGroup group in Groups)
                    if (!inGroup || group == item.GalleryGroup) foreach (GalleryItem other in group.Items) if (other != item) other.Checked = false;
                item.Checked = ItemCheckMode == ItemCheckMode.SingleCheck || ItemCheckMode == ItemCheckMode.SingleCheckInGroup ? !item.Checked : true;
            }
            else if (ItemCheckMode == ItemCheckMode.Multiple) item.Checked = !item.Checked;
            ItemClick?.Invoke(this, new GalleryItemClickEventArgs(this, item));
        }

        internal void OnItemCheckedChanged(GalleryItem item) { ItemCheckedChanged?.Invoke(this, new GalleryItemEventArgs(this, item)); }

        public List<GalleryItem> GetCheckedItems() { List<GalleryItem> items = new List<GalleryItem>(); foreach (GalleryItemGroup g in Groups) foreach (GalleryItem i in g.Items) if (i.Checked) items.Add(i); return items; }
        public GalleryItem GetCheckedItem() { return GetCheckedItems().FirstOrDefault(); }
        public List<GalleryItem> GetAllItems() { List<GalleryItem> items = new List<GalleryItem>(); foreach (GalleryItemGroup g in Groups) foreach (GalleryItem i in g.Items) items.Add(i); return items; }
        public void SetItemCheck(GalleryItem item, bool check) { item.Checked = check; }
        /// <summary>
        /// This method and EndUpdate below have empty bodies here, so changes between them take
        /// effect at once. In DevExpress they batch gallery changes into one refresh.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class GalleryAppearances
    {
        public StateAppearances ItemCaptionAppearance { get; } = new StateAppearances();
        public StateAppearances ItemDescriptionAppearance { get; } = new StateAppearances();
        public AppearanceObject GroupCaption { get; } = new AppearanceObject();
    }


    public class InRibbonGallery : BaseGallery
    {
        public CheckDrawMode CheckDrawMode { get; set; }
        public bool CheckSelectedItemViaKeyboard { get; set; }
        public int DistanceItemImageToText { get; set; }
        public bool DrawImageBackground { get; set; } = true;
        public Locations ItemImageLocation { get; set; }
        public bool ShowItemImage { get; set; } = true;
        public DevExpress.Skins.SkinPaddingEdges ItemImagePadding { get; set; }
        public DevExpress.Skins.SkinPaddingEdges ItemTextPadding { get; set; }
    }
}

namespace DevExpress.XtraBars
{
    using DevExpress.XtraBars.Ribbon.Gallery;

    /// <summary>A gallery in a ribbon: a drop-down of its items (checked items checked); a click raises the gallery's ItemClick.</summary>
    public class RibbonGalleryBarItem : BarItem
    {
        public RibbonGalleryBarItem() { }
        public RibbonGalleryBarItem(BarManager manager) { Manager = manager; }
        public InRibbonGallery Gallery { get; } = new InRibbonGallery();
        public event GalleryItemClickEventHandler GalleryItemClick { add { Gallery.ItemClick += value; } remove { Gallery.ItemClick -= value; } }
        public event GalleryItemEventHandler GalleryItemCheckedChanged { add { Gallery.ItemCheckedChanged += value; } remove { Gallery.ItemCheckedChanged -= value; } }
        public event EventHandler GalleryInitDropDownGallery;
        public event EventHandler GalleryPopupClose;

        /// <summary>
        /// The gallery appears only as a drop-down button, or as a menu item in a menu, whose list
        /// is rebuilt each time it opens. DevExpress shows an in-ribbon gallery with its items laid
        /// out in the ribbon itself.
        /// </summary>
        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            ApplyTo(item, inMenu);
            item.DropDownItems.Add(new ToolStripMenuItem(" "));
            item.DropDownOpening += (s, e) =>
            {
                GalleryInitDropDownGallery?.Invoke(this, EventArgs.Empty);
                item.DropDownItems.Clear();
                foreach (GalleryItemGroup group in Gallery.Groups)
                {
                    if (!group.Visible) continue;
                    if (item.DropDownItems.Count > 0) item.DropDownItems.Add(new ToolStripSeparator());
                    if (!string.IsNullOrEmpty(group.Caption)) item.DropDownItems.Add(new ToolStripLabel(group.Caption) { Font = new Font(Control.DefaultFont, FontStyle.Bold) });
                    foreach (GalleryItem galleryItem in group.Items)
                    {
                        if (!galleryItem.Visible) continue;
                        GalleryItem current = galleryItem;
                        Image image = current.Image ?? ImageCollection.GetImage(Gallery.Images, current.ImageIndex);
                        ToolStripMenuItem menuItem = new ToolStripMenuItem(current.Caption, image) { Checked = current.Checked, Enabled = current.Enabled, ToolTipText = current.Hint ?? current.Description };
                        menuItem.Click += (s2, e2) => Gallery.PerformItemClick(current);
                        item.DropDownItems.Add(menuItem);
                    }
                }
            };
            item.DropDownClosed += (s, e) => GalleryPopupClose?.Invoke(this, EventArgs.Empty);
            return item;
        }
    }

    public class SkinRibbonGalleryBarItem : RibbonGalleryBarItem { }
}
