/*
 * Shows the live camera view in a borderless window sized to the main window's screen, to all
 * screens or to a chosen monitor, with a ribbon that appears when the pointer reaches the top
 * edge. The constructor registers the form as an application message filter, applies the requested
 * mode and builds the ribbon; InitCamView then adds the view control and installs the mouse hook.
 * Every mode change goes through SwitchScreenMode, which hands Normal back to MainForm and
 * otherwise resizes this form. Escape and F10 switch modes once per key press, gated by
 * bRepeating, which PreFilterMessage clears on key release. Window moves are stored in
 * windowStatePersister and mirrored to MainForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.ButtonPanel;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.View.velveNor;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Full screen options for the LiveView only
    /// Creates and manages full screen mode functionalities.
    /// </summary>
    internal partial class LiveViewOnlyHost : QualeliaMouseHookForm, IFullScreen, IMessageFilter
    {
        #region --- Fields ---

        /// <summary>
        /// Bs whether the mouse-hook was already registered, to prevent multiple hooking on a single form
        /// </summary>
        private bool bHooked;

        /// <summary>
        /// Only read in SwitchScreenMode, where it is enabled for Enlarged and disabled for
        /// FullScreen and FullAllScreens; skipped while null.
        /// </summary>
        private IBaseButton btnMove;
        /// <summary>
        /// Set by InitCamView; stays null when the added control does not implement ICamView3, and
        /// OnResize then does nothing.
        /// </summary>
        private ICamView3 view;
        /// <summary>
        /// True from the moment Escape or F10 is handled until PreFilterMessage sees a key-up, so a
        /// held key switches mode only once; it is also handed to MainForm when returning to
        /// Normal.
        /// </summary>
        private bool bRepeating;

        /// <summary>
        /// Win32 message ids for key release; WM_SYSKEYUP is the one sent when Alt is held, e.g.
        /// releasing Alt+F10.
        /// </summary>
        private const Int32 WM_KEYUP = 257;
        private const Int32 WM_SYSKEYUP = 261;
        /// <summary>
        /// Fed by RegisterMove on every move, then passed with the main form's handle to
        /// FormStateSerializer.UpdateWindowLocation when the form closes.
        /// </summary>
        private FormStateSerializer windowStatePersister = new FormStateSerializer();
        /// <summary>
        /// Used one-shot: started once the pointer moves below the ribbon, stopped when it returns
        /// over the ribbon or when it fires.
        /// </summary>
        private Timer hideRibbonTimer = new Timer(); 
        #endregion --- Fields ---
        #region --- Properties ---

        /// <summary>
        /// Gets the mode the full-screen is
        /// </summary>
        public ScreenModes ScreenMode { get; private set; }

        internal FormStateSerializer WindowStatePersister
        {
            get { return windowStatePersister; }
        }

        /// <summary>
        /// Write-only, letting the opener report that the key which created this host is still
        /// held, so ProcessCmdKey ignores its repeats.
        /// </summary>
        public bool KeyRepeating
        {
            set { bRepeating = value; }
        }

        #endregion --- Properties ---

        public LiveViewOnlyHost(ScreenModes mode, IVisualRibbonProvider ribbonSource)
        {
            InitializeComponent();
            Application.AddMessageFilter(this);
            // Removing the filter on close stops PreFilterMessage from being called for the rest
            // of the application's life.
            FormClosed += (s, e) => Application.RemoveMessageFilter(this);
            hideRibbonTimer.Tick += OnHideRibbonTimerTick;
            hideRibbonTimer.Interval = 2000;
            
            // Throws if MainForm.Instance is null, so the host cannot be built without the main
            // form; for Normal it only resets the main form.
            SwitchScreenMode(mode);
            InitRibbon(ribbonSource);
        }


        #region --- Init ---

        /// <summary>
        /// bHooked is passed by ref so Hook can record the registration; Dispose unhooks only when
        /// it is set.
        /// </summary>
        public void InitCamView(Control camview)
        {
            Controls.Add(camview);
            this.view = camview as ICamView3;
            Hook(ref bHooked);
        }

        /// <summary>
        /// Initializes the ribbon.
        /// </summary>
        private void InitRibbon(IVisualRibbonProvider ribbonSource)
        {
            icRibbonSmall.AddImageStrip(Properties.Resources.FullScreenRibbonImages_16);
            icRibbonLarge.AddImageStrip(Properties.Resources.FullScreenRibbonImages_32);

            //copy ribbon contents from mainform
            if (ribbonSource != null
                && ribbonSource.PageCategories != null && ribbonSource.PageCategories.Length > 0)
            {
                // Categories stays null unless the source supplies at least one category.
                _categories = ribbonSource.PageCategories;
            }

            // Paired with RemoveFullScreenHandler in Dispose.
            ribbonFullScreen.AttachFullScreenHandler(this);

            // With F10 and Alt no longer opening the ribbon menu, F10 and Alt+F10 reach
            // ProcessCmdKey for mode switching.
            ribbonFullScreen.Manager.UseF10KeyForMenu = false;
            ribbonFullScreen.Manager.UseAltKeyForMenu = false;

            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            // One button per monitor goes into the drop-down; with a single screen the drop-down
            // is disabled instead.
            if (screens != null && screens.Length > 1)
            {
                for (int i = 0; i < screens.Length; i++)
                {
                    BarButtonItem button = new BarButtonItem();
                    // Ids count down from int.MaxValue so they cannot meet the designer Ids, which
                    // stay at or below 11; three screens get int.MaxValue, int.MaxValue-1 and
                    // int.MaxValue-2.
                    button.Id = int.MaxValue - i;
                    button.Name = string.Format("bbiToMonitor{0}", i);
                    // The Screen is read back from Tag by bbiToMonitor_ItemClick; captions number
                    // screens from 1.
                    button.Tag = screens[i];
                    button.ItemClick += bbiToMonitor_ItemClick;
                    button.ImageIndex = 2;
                    button.LargeImageIndex = 2;
                    button.Caption = string.Format(
                        screens[i].Primary ? Resources.FullscreenMode_PrimaryScreen
                        : Resources.FullscreenMode_OtherScreen,
                        i + 1);
                    ribbonFullScreen.Items.Add(button);
                    mnuMonitors.ItemLinks.Add(button);
                }
            }
            else
            {
                bbiToMonitor.Enabled = false;
            }
        }

        #endregion --- Init ---

        #region --- Screen Modes ---

        /// <summary>
        /// Normal returns early, before UpdateScreenMode and any resizing, because the main form
        /// takes over the view. Enlarged uses the main window's whole screen when the main window's
        /// bounds already contain it, else just the main window's bounds; FullAllScreens spans the
        /// virtual screen across all monitors.
        /// </summary>
        private void SwitchScreenMode(ScreenModes mode)
        {
            var mainWin = MainForm.Instance;
            if (mainWin == null)
            {
                throw new Exception("Could not find MainForm instance");
            }

            ScreenMode = mode;


            switch (mode)
            {
                case ScreenModes.Normal:
                    mainWin.KeyRepeating = bRepeating;
                    mainWin.ResetNormalScreenMode();
                    return;
            }

            mainWin.LiveViewControl.UpdateScreenMode(mode);


            // Layout is suspended while Bounds change and performed once by ResumeLayout(true).
            SuspendLayout();

            bool btnMoveEnabled = false;
            switch (mode)
            {
                case ScreenModes.Enlarged:
                    btnMoveEnabled = true;
                    Rectangle newBounds = Screen.FromControl(mainWin).Bounds;
                    if (mainWin.Bounds.Contains(newBounds))
                    {
                        Bounds = newBounds;
                    }
                    else
                    {
                        Bounds = mainWin.Bounds;
                    }
                    break;

                case ScreenModes.FullScreen:
                    Bounds = Screen.FromControl(mainWin).Bounds;
                    break;

                case ScreenModes.FullAllScreens:
                    Bounds = SystemInformation.VirtualScreen;
                    break;
            }

            if (btnMove != null)
            {
                //(bar) button-move-window only makes sense for enlarged screen
                btnMove.Properties.Enabled = btnMoveEnabled;
            }

            ResumeLayout(true);

        }

        /// <summary>
        /// While bRepeating is set every key goes to the base handler. F10 steps forward: Enlarged
        /// to FullScreen, FullScreen to FullAllScreens when there is more than one screen, anything
        /// else to Normal. Alt+F10 steps back: FullAllScreens to FullScreen, FullScreen to Normal
        /// if the main window is maximized or Enlarged otherwise, anything else to Normal. Masking
        /// with Keys.KeyCode drops modifiers, so Ctrl+F10 or Shift+F10 count as F10.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            MainForm mainWin = MainForm.Instance;

            if (mainWin == null || bRepeating)
                return base.ProcessCmdKey(ref msg, keyData);

            if (keyData == Keys.Escape)
            {
                bRepeating = true;
                SwitchScreenMode(ScreenModes.Normal);
                return true;
            }

            if ((keyData & Keys.KeyCode) == Keys.F10)
            {
                bRepeating = true;

                if ((keyData & Keys.Alt) == Keys.Alt)
                {
                    //alt normal / full screen
                    if (ScreenMode == ScreenModes.FullAllScreens)
                    {
                        SwitchScreenMode(ScreenModes.FullScreen);
                    }
                    else if (ScreenMode == ScreenModes.FullScreen)
                    {
                        SwitchScreenMode(mainWin.WindowState == FormWindowState.Maximized
                                                  ? ScreenModes.Normal
                                                  : ScreenModes.Enlarged);
                    }
                    else
                    {
                        SwitchScreenMode(ScreenModes.Normal);
                    }
                }
                else
                {
                    //normal enlarged / full screen / spread
                    if (ScreenMode == ScreenModes.Enlarged)
                    {
                        SwitchScreenMode(ScreenModes.FullScreen);
                    }
                    else if (ScreenMode == ScreenModes.FullScreen && Screen.AllScreens.Length > 1)
                    {
                        SwitchScreenMode(ScreenModes.FullAllScreens);
                    }
                    else
                    {
                        SwitchScreenMode(ScreenModes.Normal);
                    }
                }

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// IMessageFilter handler
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            // Sees every message of the application's UI thread; returning false lets each one
            // continue to normal dispatch.
            if (m.Msg == WM_SYSKEYUP || m.Msg == WM_KEYUP)
            {
                //allows key repeat again when key is released, preventing windows system message from handling to frequently
                bRepeating = false;
            }

            return false;
        }

        #endregion --- Screen Modes ---

        #region --- Move window ---

        public void StartMove()
        {
            StartMoveChromelessWindow();
        }

        #endregion --- Move window ---

        #region --- IFullScreen implementation ---

        /// <summary>
        /// Always null; IFullScreen callers get ribbon content only through Categories.
        /// </summary>
        public DevExpress.XtraBars.Ribbon.RibbonPage[] Pages
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Filled by InitRibbon.
        /// </summary>
        DevExpress.XtraBars.Ribbon.RibbonPageCategory[] _categories;
        public DevExpress.XtraBars.Ribbon.RibbonPageCategory[] Categories
        {
            get
            {
                return _categories;
            }
        }

        public DevExpress.XtraBars.BarButtonItem MoveButton
        {
            get
            {
                return bbiMove;
            }
        }

        #endregion

        /// <summary>
        /// Closing the host saves the window location under the main form's handle and then closes
        /// the main window too.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            FormStateSerializer.UpdateWindowLocation(MainForm.Instance.Handle, windowStatePersister);
            MainForm.Instance.CloseMainWindow();
        }


        /// <summary>
        /// bHooked is cleared before Unhook so a second Dispose does not unhook again;
        /// Controls.Clear detaches the camera view without disposing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                hideRibbonTimer.Stop();
                hideRibbonTimer.Tick -= OnHideRibbonTimerTick;
                hideRibbonTimer.Dispose();

                if (this.ribbonFullScreen != null)
                {
                    this.ribbonFullScreen.RemoveFullScreenHandler();
                }

                if (bHooked)
                {
                    bHooked = false;
                    bool unhooked;
                    Unhook(out unhooked);
                }

                Controls.Clear();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The hooked location is in screen coordinates. The top 10 pixels bring the ribbon in;
        /// anywhere over the ribbon cancels the hide countdown; below it the countdown starts only
        /// if not already running, so further moves do not restart it. With a 120-pixel ribbon, y=5
        /// shows it and y=300 hides it two seconds later.
        /// </summary>
        protected override void OnMouseMoveRegistered(Point location) 
        { 
            base.OnMouseMoveRegistered(location);

            Point clPoint = PointToClient(location);

            if (clPoint.Y < 10)
            {
                ribbonFullScreen.Show();
            }

            if (clPoint.Y < ribbonFullScreen.Height)
            {
                hideRibbonTimer.Stop();
            }
            else if (!hideRibbonTimer.Enabled)
            {
                hideRibbonTimer.Start();
            }
        }

        /// <summary>
        /// A click below the ribbon hides it at once; a click exactly at the ribbon's height does
        /// not.
        /// </summary>
        protected override void OnMouseLeftButtonUpRegistered(Point location)
        {
            base.OnMouseLeftButtonUpRegistered(location);

            Point clPoint = PointToClient(location);

            if (clPoint.Y > ribbonFullScreen.Height)
            {
                ribbonFullScreen.Hide();
            }
        }

        /// <summary>
        /// Throws if the main form is gone, since the new location is pushed to it.
        /// </summary>
        protected override void OnFormMoved()
        {
            base.OnFormMoved();

            
            MainForm mainWin = MainForm.Instance;
            if (mainWin == null)
            {
                throw new Exception("Could not find MainForm instance");
            }

            windowStatePersister.RegisterMove(this.Location, ClientRectangle.Size);
            mainWin.UpdateLocation(this.Location);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The view is hidden while minimized and shown again on any other state.
            if (view != null)
            {
                view.Hidden = WindowState == FormWindowState.Minimized;
            }
        }

        #region --- Buttons ---

        void bbiExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            Close();
        }

        void bbiMinimize_ItemClick(object sender, ItemClickEventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            ribbonFullScreen.Hide();
        }

        void bbiNormalView_ItemClick(object sender, ItemClickEventArgs e)
        {
            SwitchScreenMode(ScreenModes.Normal);
            ribbonFullScreen.Hide();
        }

        void bbiMaximize_ItemClick(object sender, ItemClickEventArgs e)
        {
            SwitchScreenMode(ScreenModes.FullScreen);
            ribbonFullScreen.Hide();
        }

        void bbiSpread_ItemClick(object sender, ItemClickEventArgs e)
        {
            SwitchScreenMode(ScreenModes.FullAllScreens);
            ribbonFullScreen.Hide();
        }

        /// <summary>
        /// Moves the window to that monitor without changing ScreenMode, recording the location as
        /// OnFormMoved does; an item whose Tag is not a Screen only hides the ribbon.
        /// </summary>
        void bbiToMonitor_ItemClick(object sender, ItemClickEventArgs e)
        {
            System.Windows.Forms.Screen screen = e.Item.Tag as System.Windows.Forms.Screen;
            if (screen != null)
            {
                this.Bounds = screen.Bounds;
                windowStatePersister.RegisterMove(this.Location, ClientRectangle.Size);
                MainForm mainform = MainForm.Instance;
                if (mainform != null)
                {
                    mainform.UpdateLocation(this.Location);
                }
            }
            ribbonFullScreen.Hide();
        }
       #endregion


        /// <summary>
        /// Stopping here keeps the timer one-shot until the pointer leaves the ribbon again.
        /// </summary>
        private void OnHideRibbonTimerTick(object sender, EventArgs e)
        {
            ribbonFullScreen.Hide();
            hideRibbonTimer.Stop();
        }



    }
}
