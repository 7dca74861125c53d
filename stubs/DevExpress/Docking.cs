// Stand-in for DevExpress.XtraBars.Docking (dock manager, dock panels and their containers, float forms) of DevExpress WinForms:
// a dock panel is a WinForms panel docked on its form's side with a caption, or shown in a float form.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    /// <summary>
    /// Gives a form's panels a caption strip with a close mark. Each panel is docked on a side of
    /// the form through WinForms docking, or put alone in a borderless-taskbar tool window when
    /// floating. The manager hands each root panel its form, and each set of a panel's Dock or
    /// Visibility re-places it. A panel whose form has no handle yet is added once that handle
    /// exists.
    /// </summary>
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
    }

    /// <summary>The client area of a dock panel: it fills the panel below its caption.</summary>
    public class ControlContainer : Panel { public ControlContainer() { Dock = DockStyle.Fill; } }

    /// <summary>The window of a floating dock panel.</summary>
    public class FloatForm : Form
    {
        public FloatForm() { FormBorderStyle = FormBorderStyle.SizableToolWindow; ShowInTaskbar = false; }
        
    }

    public class DockPanelCancelEventArgs : CancelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) { Panel = panel; }
        public DockPanel Panel { get; }
    }

    public class DockPanelEventArgs : EventArgs
    {
        public DockPanelEventArgs(DockPanel panel) { Panel = panel; }
        public DockPanel Panel { get; }
    }

    /// <summary>A docked panel with a caption; Visibility and Dock place it.</summary>
    public class DockPanel : Panel, ISupportInitialize
    {
        private const int CaptionHeight = 20;
        private DockingStyle dock = DockingStyle.Left;
        private DockVisibility visibility = DockVisibility.Visible;
        private FloatForm floatForm;

        public DockPanel() { Padding = new Padding(0, CaptionHeight, 0, 0); Width = 200; Height = 200; }

        public event DockPanelCancelEventArgsHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;

        public Guid ID { get; set; }
        public DockManager DockManager { get; internal set; }
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public Size OriginalSize { get; set; }
        public Point FloatLocation { get; set; }
        public Size FloatSize { get; set; } = new Size(200, 200);
        public int SavedIndex { get; set; }
        public DockingStyle SavedDock { get; set; }
        public ControlContainer ControlContainer { get { foreach (Control c in Controls) if (c is ControlContainer) return (ControlContainer)c; return null; } }
        public new DockingStyle Dock { get { return dock; } set { dock = value; Place(); } }
        public DockVisibility Visibility { get { return visibility; } set { bool changed = visibility != value; visibility = value; Place(); if (changed) VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs(this, value)); } }
        public event VisibilityChangedEventHandler VisibilityChanged;
        public FloatForm FloatForm { get { return floatForm ?? (floatForm = new FloatForm { Text = Text }); } }
        public override string Text { get { return base.Text; } set { base.Text = value; Invalidate(); } }
        public void BeginInit() { }
        public void EndInit() { Place(); }
        /// <summary>
        /// Only the panel's own ClosingPanel and ClosedPanel are raised here; unlike DevExpress,
        /// the DockManager's ClosingPanel and ClosedPanel events are never raised when a panel
        /// closes.
        /// </summary>
        public void Close()
        {
            DockPanelCancelEventArgs args = new DockPanelCancelEventArgs(this);
            ClosingPanel?.Invoke(this, args);
            if (args.Cancel) return;
            Visibility = DockVisibility.Hidden;
            ClosedPanel?.Invoke(this, new DockPanelEventArgs(this));
        }
        public void Show() { Visibility = DockVisibility.Visible; }
        public void DockTo(DockingStyle style) { Dock = style; }
        public void MakeFloat() { Dock = DockingStyle.Float; }

        private void Place()
        {
            bool shown = visibility != DockVisibility.Hidden;
            if (dock == DockingStyle.Float)
            {
                Control oldParent = Parent;
                if (shown)
                {
                    FloatForm form = FloatForm;
                    if (Parent != form) { form.Controls.Add(this); base.Dock = System.Windows.Forms.DockStyle.Fill; form.ClientSize = FloatSize; form.Location = FloatLocation; form.StartPosition = FormStartPosition.Manual; }
                    Visible = true;
                    if (!form.Visible && DockManager?.Form != null && DockManager.Form.IsHandleCreated) form.Show(DockManager.Form.FindForm());
                }
                else if (floatForm != null) floatForm.Hide();
                return;
            }
            if (floatForm != null && Parent == floatForm) { floatForm.Hide(); DockManager?.Form?.Controls.Add(this); }
            else if (Parent == null && DockManager?.Form != null)
            {
                // A form's designer code adds its panels itself, after its other controls (which places them
                // outermost; Mono keeps a control added twice where it was), so a panel waits for the form.
                if (DockManager.Form.IsHandleCreated) DockManager.Form.Controls.Add(this);
                else { DockManager.Form.HandleCreated -= AddToForm; DockManager.Form.HandleCreated += AddToForm; }
            }
            base.Dock = dock == DockingStyle.Top ? System.Windows.Forms.DockStyle.Top : dock == DockingStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom
                : dock == DockingStyle.Right ? System.Windows.Forms.DockStyle.Right : dock == DockingStyle.Fill ? System.Windows.Forms.DockStyle.Fill : System.Windows.Forms.DockStyle.Left;
            Visible = shown;
        }

        private void AddToForm(object sender, EventArgs e)
        {
            ((Control)sender).HandleCreated -= AddToForm;
            if (Parent == null && dock != DockingStyle.Float) ((Control)sender).Controls.Add(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle caption = new Rectangle(0, 0, Width, CaptionHeight);
            e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, caption);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, Width - 24, CaptionHeight), SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (Options.ShowCloseButton) TextRenderer.DrawText(e.Graphics, "×", Font, new Rectangle(Width - 20, 0, 20, CaptionHeight), SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (Options.ShowCloseButton && e.Y < CaptionHeight && e.X > Width - 20) Close();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Y < CaptionHeight && Options.FloatOnDblClick && Options.AllowFloating) Dock = dock == DockingStyle.Float ? SavedDock : DockingStyle.Float;
        }
    }

    public delegate void DockPanelCancelEventArgsHandler(object sender, DockPanelCancelEventArgs e);

    public class VisibilityChangedEventArgs : DockPanelEventArgs
    {
        public VisibilityChangedEventArgs(DockPanel panel, DockVisibility visibility) : base(panel) { Visibility = visibility; }
        public DockVisibility Visibility { get; }
    }
    public delegate void VisibilityChangedEventHandler(object sender, VisibilityChangedEventArgs e);
    public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);

    public class DockPanelCollection : List<DockPanel>
    {
        private readonly DockManager manager;
        internal DockPanelCollection(DockManager manager) { this.manager = manager; }
        public new void Add(DockPanel panel) { base.Add(panel); panel.DockManager = manager; }
        public new void AddRange(IEnumerable<DockPanel> panels) { foreach (DockPanel panel in panels) Add(panel); }
    }

    public class EndDockingEventArgs : EventArgs
    {
        public EndDockingEventArgs(DockPanel panel, bool canceled) { Panel = panel; Canceled = canceled; }
        public DockPanel Panel { get; }
        public bool Canceled { get; }
    }

    /// <summary>Places its root panels on its form.</summary>
    public class DockManager : Component, ISupportInitialize
    {
        private Control form;
        public DockManager() { RootPanels = new DockPanelCollection(this); }
        public DockManager(IContainer container) : this() { container?.Add(this); }
        public Control Form { get { return form; } set { form = value; foreach (DockPanel panel in RootPanels) panel.EndInit(); } }
        public DockPanelCollection RootPanels { get; }
        /// <summary>
        /// Names added here change no placement in this stub, whereas DevExpress keeps the controls
        /// they name from being overlapped by dock panels.
        /// </summary>
        public List<string> TopZIndexControls { get; } = new List<string>();
        public BarManager MenuManager { get; set; }
        public BarAndDockingController Controller { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);
        public DockPanel ActivePanel { get; set; }
        public event EventHandler<EndDockingEventArgs> EndDocking;
        public event DockPanelEventHandler ClosedPanel;
        public event DockPanelCancelEventArgsHandler ClosingPanel;
        public void ForceInitialize() { foreach (DockPanel panel in RootPanels) panel.EndInit(); }
        public void BeginInit() { }
        public void EndInit() { ForceInitialize(); }
        public DockPanel AddPanel(DockingStyle dock) { DockPanel panel = new DockPanel(); RootPanels.Add(panel); panel.Dock = dock; return panel; }
        /// <summary>
        /// EndDocking is raised only through this call and always with Canceled false; this stub
        /// has no drag docking, unlike DevExpress, which raises it when a docking operation ends.
        /// </summary>
        internal void RaiseEndDocking(DockPanel panel) { EndDocking?.Invoke(this, new EndDockingEventArgs(panel, false)); }
    }
}
