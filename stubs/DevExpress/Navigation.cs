// Stand-in for DevExpress.XtraBars.Navigation (AccordionControl, TabPane, navigation pages, OfficeNavigationBar, TileNavPane),
// DevExpress.XtraWizard and DevExpress.XtraTab of DevExpress WinForms, built on WinForms panels, buttons and tab controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Navigation
{
    public enum ElementStyle { Group, Item }
    public enum ExpandElementMode { Single, Multiple }
    public enum ScrollBarMode { Default, Auto, Hidden, Touch, Hover }
    public enum HeaderElementType { Default, ContentButton, ExpandButton }

    public class HeaderElementInfo
    {
        public HeaderElementInfo(HeaderElementType type) { Type = type; }
        public HeaderElementInfo(HeaderElementType type, int index) : this(type) { Index = index; }
        public HeaderElementType Type { get; }
        public int Index { get; }
    }


    public class ExpandStateChangedEventArgs : EventArgs
    {
        public ExpandStateChangedEventArgs(AccordionControlElement element) { Element = element; }
        public AccordionControlElement Element { get; }
    }
    public delegate void ExpandStateChangedEventHandler(object sender, ExpandStateChangedEventArgs e);

    public class ElementClickEventArgs : EventArgs
    {
        public ElementClickEventArgs(AccordionControlElement element) { Element = element; }
        public AccordionControlElement Element { get; }
        public bool Handled { get; set; }
    }
    public delegate void ElementClickEventHandler(object sender, ElementClickEventArgs e);

    /// <summary>The panel an accordion item shows when expanded.</summary>
    public class AccordionContentContainer : Panel
    {
        public AccordionContentContainer()
        {
            Height = 100;
            Appearance.Changed += (s, e) => { if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor; };
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool AlwaysScrollActiveControlIntoView { get; set; } = true;
    }

    /// <summary>Where an accordion element's header was shown by the last layout, and its shown child elements.</summary>
    public class AccordionElementBaseViewInfo
    {
        internal AccordionElementBaseViewInfo(AccordionControlElement element)
        {
            Element = element;
            if (element.Expanded || !element.HeaderVisible)
                foreach (AccordionControlElement child in element.Elements)
                    if (child.Visible) ElementsInfo.Add(child.Style == ElementStyle.Group ? (AccordionElementBaseViewInfo)new AccordionGroupViewInfo(child) : new AccordionItemViewInfo(child));
        }
        public AccordionControlElement Element { get; }
        public Rectangle HeaderBounds { get { Button header = Element.HeaderButton; return header != null && !header.IsDisposed && header.Parent != null ? header.Bounds : Rectangle.Empty; } }
        public List<AccordionElementBaseViewInfo> ElementsInfo { get; } = new List<AccordionElementBaseViewInfo>();
    }

    public class AccordionGroupViewInfo : AccordionElementBaseViewInfo { internal AccordionGroupViewInfo(AccordionControlElement element) : base(element) { } }
    public class AccordionItemViewInfo : AccordionElementBaseViewInfo { internal AccordionItemViewInfo(AccordionControlElement element) : base(element) { } }

    public class AccordionControlViewInfo
    {
        internal AccordionControlViewInfo(AccordionControl control)
        {
            foreach (AccordionControlElement element in control.Elements)
                if (element.Visible) ElementsInfo.Add(element.Style == ElementStyle.Group ? (AccordionElementBaseViewInfo)new AccordionGroupViewInfo(element) : new AccordionItemViewInfo(element));
        }
        public List<AccordionElementBaseViewInfo> ElementsInfo { get; } = new List<AccordionElementBaseViewInfo>();
    }

    public class AccordionElementCollection : CollectionBase, IEnumerable<AccordionControlElement>
    {
        private readonly AccordionControl control;
        private readonly AccordionControlElement owner;
        internal AccordionElementCollection(AccordionControl control, AccordionControlElement owner) { this.control = control; this.owner = owner; }
        public AccordionControlElement this[int index] { get { return (AccordionControlElement)List[index]; } }
        public int Add(AccordionControlElement element) { return List.Add(element); }
        public void AddRange(AccordionControlElement[] elements) { foreach (AccordionControlElement e in elements) List.Add(e); }
        public void Remove(AccordionControlElement element) { List.Remove(element); }
        public int IndexOf(AccordionControlElement element) { return List.IndexOf(element); }
        public bool Contains(AccordionControlElement element) { return List.Contains(element); }
        internal AccordionControl Control { get { return control ?? owner?.AccordionControl; } }
        protected override void OnInsertComplete(int index, object value) { AccordionControlElement e = (AccordionControlElement)value; e.OwnerElement = owner; e.OwnerCollection = this; Control?.Rebuild(); }
        protected override void OnRemoveComplete(int index, object value) { ((AccordionControlElement)value).OwnerCollection = null; Control?.Rebuild(); }
        protected override void OnClearComplete() { Control?.Rebuild(); }
        IEnumerator<AccordionControlElement> IEnumerable<AccordionControlElement>.GetEnumerator() { foreach (AccordionControlElement e in List) yield return e; }
    }

    public class AccordionControlElementAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }


    /// <summary>A group or item of an accordion: a header button; an item shows its ContentContainer when expanded.</summary>
    public class AccordionElementImageOptions { public Image Image { get; set; } }

    public class AccordionControlElement : Component, IBindableComponent
    {
        private string text = "";
        private bool expanded;
        private bool visible = true;
        private bool enabled = true;
        private Image image;
        private ControlBindingsCollection bindings;
        private BindingContext bindingContext;

        public AccordionControlElement() { Elements = new AccordionElementCollection(null, this); }
        public AccordionControlElement(ElementStyle style) : this() { Style = style; }

        public event EventHandler Click;

        public string Name { get; set; }
        public object Tag { get; set; }
        public string Text { get { return text; } set { text = value ?? ""; AccordionControl?.UpdateHeader(this); } }
        public string Hint { get; set; }
        public ElementStyle Style { get { return style; } set { style = value; AccordionControl?.Rebuild(); } }
        private ElementStyle style;
        public bool Expanded { get { return expanded; } set { if (expanded != value) SetExpanded(value, false); } }
        protected virtual void SetExpanded(bool value, bool shouldRunAnimation) { expanded = value; AccordionControl?.OnElementExpanded(this); }
        public bool Visible { get { return visible; } set { visible = value; AccordionControl?.Rebuild(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; AccordionControl?.UpdateHeader(this); } }
        public Image Image { get { return image; } set { image = value; AccordionControl?.UpdateHeader(this); } }
        public AccordionElementImageOptions ImageOptions { get; } = new AccordionElementImageOptions();
        public AccordionElementCollection Elements { get; }
        public AccordionContentContainer ContentContainer { get { return contentContainer; } set { contentContainer = value; AccordionControl?.Rebuild(); } }
        private AccordionContentContainer contentContainer;
        public List<HeaderElementInfo> HeaderTemplate { get; } = new List<HeaderElementInfo>();
        public AccordionControlElementAppearance Appearance { get; } = new AccordionControlElementAppearance();
        public SuperToolTip SuperTip { get { return superTip; } set { superTip = value; AccordionControl?.UpdateHeader(this); } }
        private SuperToolTip superTip;
        public bool HeaderVisible { get; set; } = true;
        public bool AllowGlyphSkinning { get; set; }
        public int Height { get; set; }
        public AccordionControlElement OwnerElement { get; internal set; }
        internal AccordionElementCollection OwnerCollection { get; set; }
        public AccordionControl AccordionControl { get { return OwnerCollection?.Control; } }
        public int Level { get { return OwnerElement == null ? 0 : OwnerElement.Level + 1; } }
        internal Button HeaderButton;

        internal void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }

        public ControlBindingsCollection DataBindings { get { return bindings ?? (bindings = new ControlBindingsCollection(this)); } }
        public BindingContext BindingContext { get { return bindingContext ?? AccordionControl?.BindingContext ?? (bindingContext = new BindingContext()); } set { bindingContext = value; } }
    }

    /// <summary>A vertical list of element headers; a click expands/collapses an element and raises ElementClick.</summary>
    public class AccordionControl : Panel, ISupportInitialize
    {
        private readonly ToolTip toolTip = new ToolTip();
        private int updateCount;
        private AccordionControlElement selectedElement;

        public AccordionControl() { Elements = new AccordionElementCollection(this, null); AutoScroll = true; }

        /// <summary>Scrolls only with room for its scroll bars (Mono's scrolling at a size below its bars leaves a bar's maximum under its value, and a later resize throws).</summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            AutoScroll = ClientSize.Width > 2 * SystemInformation.VerticalScrollBarWidth && ClientSize.Height > 2 * SystemInformation.HorizontalScrollBarHeight;
            base.OnSizeChanged(e);
        }

        public event ElementClickEventHandler ElementClick;
        public event ExpandStateChangedEventHandler ExpandStateChanged;
        public event EventHandler SelectedElementChanged;

        public AccordionElementCollection Elements { get; }
        public ExpandElementMode ExpandElementMode { get; set; } = ExpandElementMode.Single;
        /// <summary>
        /// This stub only stores the value. Scrolling always uses WinForms AutoScroll, which
        /// OnSizeChanged turns on or off. In DevExpress, this mode picks how the accordion's scroll
        /// bar looks and when it appears.
        /// </summary>
        public ScrollBarMode ScrollBarMode { get; set; }
        public bool AllowItemSelection { get; set; }
        public bool ShowGroupExpandButtons { get; set; } = true;
        public bool ShowItemExpandButtons { get; set; } = true;
        public AccordionControlAppearance Appearance { get; } = new AccordionControlAppearance();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public AccordionControlElement SelectedElement { get { return selectedElement; } set { selectedElement = value; Rebuild(); SelectedElementChanged?.Invoke(this, EventArgs.Empty); } }
        public ToolTipController ToolTipController { get; set; }
        public void BeginInit() { updateCount++; }
        public void EndInit() { if (updateCount > 0 && --updateCount == 0) Rebuild(); }
        public void BeginUpdate() { BeginInit(); }
        public void EndUpdate() { EndInit(); }
        public AccordionControlViewInfo GetViewInfo() { return new AccordionControlViewInfo(this); }
        public void ExpandAll() { foreach (AccordionControlElement e in AllElements()) e.Expanded = true; }
        public void CollapseAll() { foreach (AccordionControlElement e in AllElements()) e.Expanded = false; }

        public IEnumerable<AccordionControlElement> AllElements() { return All(Elements); }
        private static IEnumerable<AccordionControlElement> All(AccordionElementCollection elements) { foreach (AccordionControlElement e in elements) { yield return e; foreach (AccordionControlElement c in All(e.Elements)) yield return c; } }

        internal void OnElementExpanded(AccordionControlElement element)
        {
            if (element.Expanded && ExpandElementMode == ExpandElementMode.Single && element.OwnerCollection != null)
                foreach (AccordionControlElement sibling in element.OwnerCollection) if (sibling != element && sibling.Expanded) sibling.Expanded = false;
            ExpandStateChanged?.Invoke(this, new ExpandStateChangedEventArgs(element));
            Rebuild();
        }

        internal void UpdateHeader(AccordionControlElement element)
        {
            Button button = element.HeaderButton;
            if (button == null) return;
            button.Text = (element.Style == ElementStyle.Group ? (element.Expanded ? "▾ " : "▸ ") : "") + element.Text;
            button.Image = element.Image ?? element.ImageOptions.Image;
            button.Enabled = element.Enabled;
            toolTip.SetToolTip(button, element.SuperTip?.ToString() ?? element.Hint);
        }

        /// <summary>Lays the visible headers and expanded contents out top to bottom.</summary>
        internal void Rebuild()
        {
            if (updateCount > 0) return;
            SuspendLayout();
            foreach (Control control in Controls.Cast<Control>().ToArray()) if (control is Button) { Controls.Remove(control); control.Dispose(); } else Controls.Remove(control);
            int y = AutoScrollPosition.Y;
            foreach (AccordionControlElement element in Elements) y = AddElement(element, y);
            ResumeLayout();
        }

        private int AddElement(AccordionControlElement element, int y)
        {
            if (!element.Visible) return y;
            if (element.HeaderVisible)
            {
                Button button = new Button
                {
                    FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft, ImageAlign = ContentAlignment.MiddleRight, Height = 26,
                    Width = ClientSize.Width, Left = element.Level * 12, Top = y, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top,
                    BackColor = element == selectedElement ? SystemColors.Highlight : element.Style == ElementStyle.Group ? SystemColors.ControlLight : SystemColors.Control,
                    ForeColor = element == selectedElement ? SystemColors.HighlightText : SystemColors.ControlText
                };
                button.Width = Math.Max(10, ClientSize.Width - button.Left);
                button.FlatAppearance.BorderSize = 0;
                if (element.Style == ElementStyle.Group) button.Font = new Font(Font, FontStyle.Bold);
                element.HeaderButton = button;
                UpdateHeader(element);
                AccordionControlElement current = element;
                button.Click += (s, e) => OnHeaderClick(current);
                Controls.Add(button);
                y += button.Height;
            }
            if (element.Expanded || !element.HeaderVisible)
            {
                if (element.ContentContainer != null && element.Style == ElementStyle.Item) // a group shows its elements only
                {
                    AccordionContentContainer content = element.ContentContainer;
                    content.Left = 0; content.Top = y; content.Width = ClientSize.Width; content.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    if (element.Height > 0) content.Height = element.Height;
                    Controls.Add(content);
                    content.Visible = true;
                    y += content.Height;
                }
                foreach (AccordionControlElement child in element.Elements) y = AddElement(child, y);
            }
            else if (element.ContentContainer != null) element.ContentContainer.Visible = false;
            return y;
        }

        private void OnHeaderClick(AccordionControlElement element)
        {
            ElementClickEventArgs args = new ElementClickEventArgs(element);
            ElementClick?.Invoke(this, args);
            element.PerformClick();
            if (args.Handled) return;
            if (element.Style == ElementStyle.Item && AllowItemSelection) selectedElement = element;
            if (element.Elements.Count > 0 || element.ContentContainer != null) element.Expanded = !element.Expanded;
            else Rebuild();
        }

        protected override void OnResize(EventArgs eventargs) { base.OnResize(eventargs); foreach (Control control in Controls) control.Width = Math.Max(10, ClientSize.Width - control.Left); }
    }

    public class AccordionControlAppearance
    {
        public AccordionControlElementAppearance Group { get; } = new AccordionControlElementAppearance();
        public AccordionControlElementAppearance Item { get; } = new AccordionControlElementAppearance();
        public AppearanceObject AccordionControl { get; } = new AppearanceObject();
    }

    /// <summary>A page of a TabPane or NavigationFrame.</summary>
    public class NavigationPageBase : Panel
    {
        public NavigationPageBase() { }
        public string Caption { get { return Text; } set { Text = value; Owner?.UpdateTabs(); } }
        public string PageText { get { return Text; } set { Caption = value; } }
        public Image Image { get; set; }
        public bool PageVisible { get { return pageVisible; } set { pageVisible = value; Owner?.UpdateTabs(); } }
        private bool pageVisible = true;
        public bool PageEnabled { get; set; } = true;
        public SuperToolTip SuperTip { get; set; }
        public string ToolTip { get; set; }
        internal TabPane Owner { get; set; }
    }

    public class TabNavigationPage : NavigationPageBase { public TabNavigationPage() { } }
    public class NavigationPage : NavigationPageBase { public NavigationPage() { } }

    public class NavigationPageCollection : CollectionBase
    {
        private readonly TabPane owner;
        internal NavigationPageCollection(TabPane owner) { this.owner = owner; }
        public NavigationPageBase this[int index] { get { return (NavigationPageBase)List[index]; } }
        public int Add(NavigationPageBase page) { return List.Add(page); }
        public void AddRange(NavigationPageBase[] pages) { foreach (NavigationPageBase page in pages) List.Add(page); }
        public void Remove(NavigationPageBase page) { List.Remove(page); }
        public int IndexOf(NavigationPageBase page) { return List.IndexOf(page); }
        public bool Contains(NavigationPageBase page) { return List.Contains(page); }
        protected override void OnInsertComplete(int index, object value) { NavigationPageBase page = (NavigationPageBase)value; page.Owner = owner; owner.AddPage(page); }
        protected override void OnRemoveComplete(int index, object value) { NavigationPageBase page = (NavigationPageBase)value; page.Owner = null; owner.RemovePage(page); }
    }

    public class SelectedPageChangedEventArgs : EventArgs
    {
        public SelectedPageChangedEventArgs(NavigationPageBase oldPage, NavigationPageBase page) { OldPage = oldPage; Page = page; }
        public NavigationPageBase OldPage { get; }
        public NavigationPageBase Page { get; }
    }
    public delegate void SelectedPageChangedEventHandler(object sender, SelectedPageChangedEventArgs e);

    public class SelectedPageChangingEventArgs : CancelEventArgs
    {
        public SelectedPageChangingEventArgs(NavigationPageBase oldPage, NavigationPageBase page) { OldPage = oldPage; Page = page; }
        public NavigationPageBase OldPage { get; }
        public NavigationPageBase Page { get; set; }
    }
    public delegate void SelectedPageChangingEventHandler(object sender, SelectedPageChangingEventArgs e);

    /// <summary>Pages with tab buttons on top; one page shows at a time.</summary>
    public class TabPane : Control, ISupportInitialize
    {
        private readonly FlowLayoutPanel tabs = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 28, WrapContents = false };
        private readonly Panel body = new Panel { Dock = DockStyle.Fill };
        private NavigationPageBase selectedPage;

        public TabPane() { Pages = new NavigationPageCollection(this); Controls.Add(body); Controls.Add(tabs); }

        public event SelectedPageChangedEventHandler SelectedPageChanged;
        public event SelectedPageChangingEventHandler SelectedPageChanging;

        public NavigationPageCollection Pages { get; }
        public DefaultBoolean AllowCollapse { get; set; }
        public DefaultBoolean AllowTransitionAnimation { get; set; }
        public Size RegularSize { get; set; }
        public int SelectedPageIndex { get { return Pages.IndexOf(selectedPage); } set { SelectedPage = value >= 0 && value < Pages.Count ? Pages[value] : null; } }
        public NavigationPageBase SelectedPage
        {
            get { return selectedPage; }
            set
            {
                if (value == selectedPage) return;
                SelectedPageChangingEventArgs changing = new SelectedPageChangingEventArgs(selectedPage, value);
                SelectedPageChanging?.Invoke(this, changing);
                if (changing.Cancel) return;
                NavigationPageBase old = selectedPage;
                selectedPage = changing.Page;
                foreach (NavigationPageBase page in Pages) page.Visible = page == selectedPage;
                UpdateTabs();
                SelectedPageChanged?.Invoke(this, new SelectedPageChangedEventArgs(old, selectedPage));
            }
        }
        public void BeginInit() { }
        public void EndInit() { if (selectedPage == null && Pages.Count > 0) SelectedPage = Pages[0]; UpdateTabs(); }

        internal void AddPage(NavigationPageBase page) { page.Dock = DockStyle.Fill; body.Controls.Add(page); page.Visible = page == selectedPage; if (selectedPage == null) SelectedPage = page; UpdateTabs(); }
        internal void RemovePage(NavigationPageBase page) { body.Controls.Remove(page); if (selectedPage == page) SelectedPage = Pages.Count > 0 ? Pages[0] : null; UpdateTabs(); }

        internal void UpdateTabs()
        {
            tabs.Controls.Clear();
            foreach (NavigationPageBase page in Pages)
            {
                if (!page.PageVisible) continue;
                NavigationPageBase current = page;
                Button button = new Button { Text = page.Caption, Image = page.Image, AutoSize = true, FlatStyle = FlatStyle.Flat, Enabled = page.PageEnabled, TextImageRelation = TextImageRelation.ImageBeforeText, BackColor = page == selectedPage ? SystemColors.Window : SystemColors.Control };
                button.Click += (s, e) => SelectedPage = current;
                tabs.Controls.Add(button);
            }
        }
    }

    /// <summary>
    /// In this stub it inherits TabPane, so it shows a row of tab buttons above its pages. The
    /// DevExpress NavigationFrame shows no page headers; its pages are switched from code.
    /// </summary>
    public class NavigationFrame : TabPane { }

    public class NavigationBarItem
    {
        public NavigationBarItem() { }
        public NavigationBarItem(string text) { Text = text; }
        public string Text { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
    }

    public class NavigationBarItemClickEventArgs : EventArgs { public NavigationBarItemClickEventArgs(NavigationBarItem item) { Item = item; } public NavigationBarItem Item { get; } }
    public delegate void NavigationBarItemClickEventHandler(object sender, NavigationBarItemClickEventArgs e);

    /// <summary>A row of navigation links (buttons).</summary>
    public class OfficeNavigationBar : FlowLayoutPanel, ISupportInitialize
    {
        public OfficeNavigationBar() { Height = 30; WrapContents = false; }
        public List<NavigationBarItem> Items { get; } = new List<NavigationBarItem>();
        public NavigationBarItem SelectedItem { get; set; }
        public event NavigationBarItemClickEventHandler ItemClick;
        public void BeginInit() { }
        /// <summary>
        /// Buttons are built only here. Items added after EndInit show nothing until EndInit runs
        /// again. Setting SelectedItem highlights nothing in this stub. The DevExpress bar follows
        /// its item collection and marks the selected item.
        /// </summary>
        public void EndInit()
        {
            Controls.Clear();
            foreach (NavigationBarItem item in Items)
            {
                NavigationBarItem current = item;
                Button button = new Button { Text = item.Text, AutoSize = true, FlatStyle = FlatStyle.Flat, Visible = item.Visible, Enabled = item.Enabled };
                button.Click += (s, e) => { SelectedItem = current; ItemClick?.Invoke(this, new NavigationBarItemClickEventArgs(current)); };
                Controls.Add(button);
            }
        }
    }

    public class TileNavPane : FlowLayoutPanel, ISupportInitialize
    {
        public TileNavPane() { Height = 40; }
        public List<object> Buttons { get; } = new List<object>();
        public void BeginInit() { }
        /// <summary>
        /// This stub never turns Buttons into controls, so the pane stays empty. The DevExpress
        /// TileNavPane draws its buttons.
        /// </summary>
        public void EndInit() { }
    }
}

namespace DevExpress.XtraWizard
{
    public enum WizardStyle { Wizard97, WizardAero }
    public enum Direction { Forward, Backward }

    /// <summary>A page of a wizard.</summary>
    public class BaseWizardPage : Panel
    {
        public BaseWizardPage() { }
        public bool AllowNext { get { return allowNext; } set { allowNext = value; Owner?.UpdateButtons(); } }
        private bool allowNext = true;
        public bool AllowBack { get { return allowBack; } set { allowBack = value; Owner?.UpdateButtons(); } }
        private bool allowBack = true;
        public bool AllowCancel { get; set; } = true;
        public bool AllowFinish { get; set; } = true;
        public string DescriptionText { get; set; }
        public WizardControl Owner { get; internal set; }
        public event WizardPageValidatingEventHandler PageValidating;
        public event EventHandler PageInit;
        public event WizardPageCommitEventHandler PageCommit;
        public event EventHandler PageRollback;
        internal bool ValidatePage(Direction direction)
        {
            WizardPageValidatingEventArgs args = new WizardPageValidatingEventArgs(direction);
            PageValidating?.Invoke(this, args);
            if (!args.Valid && !string.IsNullOrEmpty(args.ErrorText)) MessageBox.Show(args.ErrorText);
            return args.Valid;
        }
        internal void RaisePageInit() { PageInit?.Invoke(this, EventArgs.Empty); }
        internal void CommitPage(Direction direction) { PageCommit?.Invoke(this, new WizardPageCommitEventArgs(direction)); }
        /// <summary>Commits the page going forward (callers reach it by reflection before Finish).</summary>
        private void RaisePageCommit() { CommitPage(Direction.Forward); }
        internal void RaisePageRollback() { PageRollback?.Invoke(this, EventArgs.Empty); }
    }

    public class WizardPage : BaseWizardPage { }
    public class WelcomeWizardPage : BaseWizardPage { public string IntroductionText { get; set; } public string ProceedText { get; set; } }
    public class CompletionWizardPage : BaseWizardPage { public string FinishText { get; set; } public string ProceedText { get; set; } }

    public class WizardPageValidatingEventArgs : EventArgs
    {
        public WizardPageValidatingEventArgs(Direction direction) { Direction = direction; }
        public Direction Direction { get; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
        /// <summary>
        /// This stub ignores it: ValidatePage shows ErrorText in a plain message box with no icon.
        /// DevExpress uses this value for the icon of that message box.
        /// </summary>
        public MessageBoxIcon ErrorIconType { get; set; }
    }
    public delegate void WizardPageValidatingEventHandler(object sender, WizardPageValidatingEventArgs e);

    public class WizardPageCommitEventArgs : EventArgs { public WizardPageCommitEventArgs(Direction direction) { Direction = direction; } public Direction Direction { get; } }
    public delegate void WizardPageCommitEventHandler(object sender, WizardPageCommitEventArgs e);

    public class WizardPageChangingEventArgs : CancelEventArgs
    {
        public WizardPageChangingEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction) { PrevPage = prevPage; Page = page; Direction = direction; }
        public BaseWizardPage PrevPage { get; }
        public BaseWizardPage Page { get; set; }
        public Direction Direction { get; }
    }
    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);

    public class WizardPageChangedEventArgs : EventArgs
    {
        public WizardPageChangedEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction) { PrevPage = prevPage; Page = page; Direction = direction; }
        public BaseWizardPage PrevPage { get; }
        public BaseWizardPage Page { get; }
        public Direction Direction { get; }
    }
    public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);

    public class WizardCommandButtonClickEventArgs : CancelEventArgs
    {
        public WizardCommandButtonClickEventArgs(BaseWizardPage page) { Page = page; }
        public BaseWizardPage Page { get; }
        public bool Handled { get; set; }
    }
    public delegate void WizardCommandButtonClickEventHandler(object sender, WizardCommandButtonClickEventArgs e);

    public class WizardPageCollection : CollectionBase
    {
        private readonly WizardControl owner;
        internal WizardPageCollection(WizardControl owner) { this.owner = owner; }
        public BaseWizardPage this[int index] { get { return (BaseWizardPage)List[index]; } }
        public int Add(BaseWizardPage page) { return List.Add(page); }
        public void AddRange(BaseWizardPage[] pages) { foreach (BaseWizardPage page in pages) List.Add(page); }
        public void Remove(BaseWizardPage page) { List.Remove(page); }
        public int IndexOf(BaseWizardPage page) { return List.IndexOf(page); }
        public bool Contains(BaseWizardPage page) { return List.Contains(page); }
        protected override void OnInsertComplete(int index, object value) { owner.AddPage((BaseWizardPage)value); }
        protected override void OnRemoveComplete(int index, object value) { owner.RemovePage((BaseWizardPage)value); }
    }

    /// <summary>Pages shown one at a time with Back, Next, Finish and Cancel buttons.</summary>
    public class WizardControl : Control, ISupportInitialize
    {
        private readonly Panel body = new Panel { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(Control.DefaultFont.FontFamily, 11f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
        private readonly Button back = new Button(), next = new Button(), cancel = new Button(), finish = new Button();
        private BaseWizardPage selectedPage;

        public WizardControl()
        {
            Pages = new WizardPageCollection(this);
            back.Text = "< Back"; next.Text = "Next >"; cancel.Text = "Cancel"; finish.Text = "Finish";
            buttons.Controls.AddRange(new Control[] { cancel, finish, next, back });
            Controls.Add(body); Controls.Add(title); Controls.Add(buttons);
            back.Click += (s, e) => SelectPrevPage();
            next.Click += (s, e) => SelectNextPage();
            // on a modal form Cancel closes it (the passed pages rolled back) and Finish does unless a handler cancels
            cancel.Click += (s, e) => { RaiseCancelClick(); Form form = FindForm(); if (form != null && form.Modal) { ProcessRollbackAll(); form.DialogResult = DialogResult.Cancel; } };
            finish.Click += (s, e) =>
            {
                if (selectedPage != null && !selectedPage.ValidatePage(Direction.Forward) || !RaiseFinishClick()) return;
                Form form = FindForm();
                if (form != null && form.Modal) { PagesStack.Clear(); form.DialogResult = DialogResult.OK; }
            };
            Dock = DockStyle.Fill;
        }

        public event WizardPageChangingEventHandler SelectedPageChanging;
        public event WizardPageChangedEventHandler SelectedPageChanged;
        public event CancelEventHandler CancelClick;
        public event CancelEventHandler FinishClick;
        public event WizardCommandButtonClickEventHandler NextClick;
        public event WizardCommandButtonClickEventHandler PrevClick;
        /// <summary>
        /// This stub never raises it, because it has no Help button. The DevExpress wizard raises
        /// it when its Help button is clicked.
        /// </summary>
        public event EventHandler HelpClick;

        public WizardPageCollection Pages { get; }
        /// <summary>
        /// This stub only stores the value and lays out every style the same way. DevExpress draws
        /// Wizard97 and WizardAero wizards differently.
        /// </summary>
        public WizardStyle WizardStyle { get; set; }
        public string Title { get { return title.Text; } set { title.Text = value; } }
        public string NextText { get { return next.Text; } set { next.Text = value; } }
        public string PreviousText { get { return back.Text; } set { back.Text = value; } }
        public string CancelText { get { return cancel.Text; } set { cancel.Text = value; } }
        public string FinishText { get { return finish.Text; } set { finish.Text = value; } }
        public bool UseCancelButton { get { return cancel.Visible; } set { cancel.Visible = value; } }
        public Image Image { get; set; }
        public Image HeaderImage { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public int SelectedPageIndex { get { return Pages.IndexOf(selectedPage); } set { SelectedPage = value >= 0 && value < Pages.Count ? Pages[value] : null; } }

        public BaseWizardPage SelectedPage
        {
            get { return selectedPage; }
            set { ChangePage(value, Pages.IndexOf(value) >= Pages.IndexOf(selectedPage) ? Direction.Forward : Direction.Backward); }
        }

        public void BeginInit() { }
        public void EndInit() { if (selectedPage == null && Pages.Count > 0) ChangePage(Pages[0], Direction.Forward); }

        internal void AddPage(BaseWizardPage page) { page.Owner = this; page.Dock = DockStyle.Fill; page.Visible = false; body.Controls.Add(page); if (selectedPage == null) ChangePage(page, Direction.Forward); }
        internal void RemovePage(BaseWizardPage page) { body.Controls.Remove(page); page.Owner = null; }

        public void SelectNextPage()
        {
            WizardCommandButtonClickEventArgs click = new WizardCommandButtonClickEventArgs(selectedPage);
            NextClick?.Invoke(this, click);
            if (click.Handled || click.Cancel) return;
            int index = Pages.IndexOf(selectedPage);
            if (index + 1 < Pages.Count) ChangePage(Pages[index + 1], Direction.Forward);
        }

        /// <summary>The pages passed on the way to the selected one (last passed on top).</summary>
        protected Stack<BaseWizardPage> PagesStack { get; } = new Stack<BaseWizardPage>();

        /// <summary>Raises FinishClick; true when no handler cancelled.</summary>
        protected bool RaiseFinishClick() { CancelEventArgs args = new CancelEventArgs(); FinishClick?.Invoke(this, args); return !args.Cancel; }

        /// <summary>Raises CancelClick; true when no handler cancelled.</summary>
        protected bool RaiseCancelClick() { CancelEventArgs args = new CancelEventArgs(); CancelClick?.Invoke(this, args); return !args.Cancel; }

        /// <summary>Raises PageRollback on the selected page and every passed page, latest first.</summary>
        protected void ProcessRollbackAll()
        {
            selectedPage?.RaisePageRollback();
            while (PagesStack.Count > 0) PagesStack.Pop().RaisePageRollback();
        }

        /// <summary>Moves to the next page as the Next button does.</summary>
        public void SetNextPage() { SelectNextPage(); }

        public void SelectPrevPage()
        {
            WizardCommandButtonClickEventArgs click = new WizardCommandButtonClickEventArgs(selectedPage);
            PrevClick?.Invoke(this, click);
            if (click.Handled || click.Cancel) return;
            int index = Pages.IndexOf(selectedPage);
            if (index > 0) ChangePage(Pages[index - 1], Direction.Backward);
        }

        private void ChangePage(BaseWizardPage page, Direction direction)
        {
            if (page == selectedPage) return;
            if (selectedPage != null && direction == Direction.Forward && !selectedPage.ValidatePage(direction)) return;
            WizardPageChangingEventArgs changing = new WizardPageChangingEventArgs(selectedPage, page, direction);
            SelectedPageChanging?.Invoke(this, changing);
            if (changing.Cancel) return;
            BaseWizardPage old = selectedPage;
            old?.CommitPage(direction);
            if (old != null) { if (direction == Direction.Forward) PagesStack.Push(old); else if (PagesStack.Count > 0) PagesStack.Pop(); }
            selectedPage = changing.Page;
            foreach (BaseWizardPage p in Pages) p.Visible = p == selectedPage;
            title.Text = selectedPage?.Text;
            selectedPage?.RaisePageInit();
            UpdateButtons();
            SelectedPageChanged?.Invoke(this, new WizardPageChangedEventArgs(old, selectedPage, direction));
        }

        internal void UpdateButtons()
        {
            int index = Pages.IndexOf(selectedPage);
            back.Enabled = index > 0 && (selectedPage?.AllowBack ?? true);
            bool last = index == Pages.Count - 1 || selectedPage is CompletionWizardPage;
            next.Visible = !last;
            next.Enabled = selectedPage?.AllowNext ?? false;
            finish.Visible = last;
            finish.Enabled = selectedPage?.AllowFinish ?? false;
            cancel.Enabled = selectedPage?.AllowCancel ?? true;
        }
    }
}

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        public XtraTabPage() { }
        /// <summary>
        /// This stub only stores the value, so a page set invisible keeps its tab. In DevExpress,
        /// setting PageVisible to false hides the page's tab.
        /// </summary>
        public bool PageVisible { get; set; } = true;
        public bool PageEnabled { get { return Enabled; } set { Enabled = value; } }
        public Image Image { get; set; }
    }

    public class XtraTabControl : TabControl
    {
        public XtraTabControl() { }
        public XtraTabPage SelectedTabPage { get { return SelectedTab as XtraTabPage; } set { SelectedTab = value; } }
        public int SelectedTabPageIndex { get { return SelectedIndex; } set { SelectedIndex = value; } }
        /// <summary>
        /// This stub only stores the value, so the tab headers always show. DevExpress hides them
        /// when this is False.
        /// </summary>
        public DefaultBoolean ShowTabHeader { get; set; }
    }
}
