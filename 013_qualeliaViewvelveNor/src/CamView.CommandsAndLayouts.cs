/*
 * Handles the user commands of a multi-camera view: timeline dock, zoom and collapse, image and
 * video export, PTZ and display context menus, keyboard navigation, layout of toolbar, tree and
 * timeline, and drag-and-drop of channels. Most handlers act on shared fields: sendCam as the
 * camera a command targets, selectedCams, settings and timeLine. Anything that changes the
 * timeline's size ends with DoLayout. Keys reach OnChildKeyDown, which dispatches to the Handle*
 * methods; the stepping state they keep (dtKeyDown, dtKeyDownCam) is reset by OnChildKeyUp so each
 * new press starts fresh. Drag-and-drop classifies the dragged ids on enter and reuses that result
 * on leave and drop.
 */
using DevExpress.Data.Access;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM;
using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Media;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// velveNor view implementation.
    /// Implements the IView interface.
    /// </summary>
    partial class CamView : Control, ICamView5
    {
        /// <summary>
        /// The new docked state is written before UpdateLineDock runs, so it sees the toggled
        /// value; the flag passed tells it whether the request came from an AxisControlBoard.
        /// </summary>
        public void OnLineDockChanged(object sender, EventArgs e)
        {
            settings.lineDocked = !settings.lineDocked;
            UpdateLineDock(sender is AxisControlBoard);
        }

        private void OnLineZoomOut(object sender, EventArgs e)
        {
            // Zoom commands only act on a docked timeline; while undocked the request is ignored.
            if (settings.lineDocked)
            {
                timeLine.UndoZoom();
            }
        }

        private void OnLineZoomOutAll(object sender, EventArgs e)
        {
            if (settings.lineDocked)
            {
                timeLine.ZoomOutAll();
            }
        }
        #region Command handlers
        /// <summary>
        /// The menu item's Tag must hold a boxed int, which is passed to FormProtectLock with the
        /// begin and end fields (the range last set by an export handler) and new list copies of
        /// all and selected cams; a sender that is not a ToolStripMenuItem is ignored.
        /// </summary>
        private void OnVideoCommand_Clicked(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null)
                return;
            using (var f = new FormProtectLock((int)item.Tag, begin, end, cams.ToList(), selectedCams.ToList(), host as IViewHost3))
                f.ShowDialog(this);            
        }
      
        /// <summary>
        /// DoLayout runs last so it reads the timeline's size and visibility after the collapse and
        /// data refresh.
        /// </summary>
        private void CollapseTimeLines(object sender, EventArgs e)
        {
            timeLine.Collapsed = true;
            UpdateTimeLineData();
            DoLayout();
        }

        private void ExpandTimeLines(object sender, EventArgs e)
        {
            timeLine.Collapsed = false;
            UpdateTimeLineData();
            DoLayout();
        }

        /// <summary>
        /// Zooms the command camera out only if it reports being zoomed, then leaves the zoom-out
        /// button and ribbon item enabled only while any selected camera still reports IsZoomed.
        /// </summary>
        private void OnZoomOutCam(object sender, EventArgs e)
        {
            if (sendCam == null)
                return;
            if (sendCam.IsZoomed)
            {
                sendCam.ZoomOut();
            }
            SetItemEnabled(btnZoomOut, viewRibbon != null ? viewRibbon.ZoomoutItem : null,
                selectedCams.ToList().Find(c => c.IsZoomed) != null);
        }

        /// <summary>
        /// Shows a save dialog that opens in the directory stored under "saveDir" in the profile. A
        /// cancelled dialog leaves FileName empty, so nothing is written.
        /// </summary>
        private void OnExportImage(object sender, EventArgs e)
        {
            if (sendCam != null)
            {
                using (var sfd = new SaveFileDialog())
                {
                    sfd.Filter =
                        "Bitmap Files (*.bmp)|*.bmp|JPEG Files (*.jpg,*.jpeg)|*.jpg;*.jpeg|PNG Files (*.png)|*.png|TIFF Files(*.tiff, *.tif)|*.tiff;*.tif";
                    sfd.FilterIndex = 2; //default jpg filter
                    sfd.InitialDirectory = CamViewPlugin.Profiler.ReadProfileString("", "saveDir", "");
                    sfd.ShowDialog(FindForm());
                    if ((sfd.FileName) != "")
                    {
                        // The chosen path is split at its last backslash, e.g. "D:\img\a.png"
                        // gives dir "D:\img" and fname "a.png"; dir is stored back in the profile
                        // so the next export opens there.
                        string dir = sfd.FileName.Substring(0, sfd.FileName.LastIndexOf('\\'));
                        string fname = sfd.FileName.Substring(sfd.FileName.LastIndexOf('\\') + 1);

                        CamViewPlugin.Profiler.WriteProfileString("", "saveDir", dir);
                        //capture image from selected cam
                        sendCam.ExportToImage(dir, fname);
                    }
                }
            }
        }

        /// <summary>
        /// Exports video of the command camera after checking its export right; without it an error
        /// box names the user and camera and nothing is frozen.
        /// </summary>
        private void OnExportVideo(object sender, EventArgs e)
        {
            if (sendCam != null)
            {
                if (!sendCam.IsExportAllowed())
                {
                    MessageBox.Show(FindForm(),
                        string.Format(Resources.VideoExportNoRight,
                            sendCam.UserName, sendCam.GetCameraName()),
                        string.Format(Resources.VideoExport, sendCam.GetCameraName(), sendCam.Server),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }


                DateTime time = sendCam.CurrentTime;
                // This local list shadows the cams field and holds the synchronized and unselected
                // cameras; all of them are frozen while the modal export dialog is open and
                // unfrozen after it closes.
                var cams = new List<CamControl>(SynchronizedCams);
                cams.AddRange(UnselectedCams);
                foreach (var cam in cams)
                {
                    cam.Freeze = true;
                }

                // The out targets are the begin and end fields, so the chosen range stays visible
                // to other handlers such as OnVideoCommand_Clicked.
                if (!timeLine.GetMarkedRange(out begin, out end))
                {
                    // With no marked range, the window ends at the selected marker if one is set
                    // and earlier than the camera time, otherwise at the camera time, and starts
                    // one minute before. Example: camera at 10:05:00, marker at 10:02:30 gives
                    // 10:01:30 to 10:02:30.
                    DateTime selectedMarkerTime = timeLine.SelectedMarkerTime;
                    DateTime currentTime = time;
                    end = (selectedMarkerTime != DateTime.MinValue && selectedMarkerTime < currentTime) ? selectedMarkerTime : currentTime;
                    // An end earlier than OneMinuteTicks ticks, such as DateTime.MinValue from an
                    // unset time, is replaced by the local current time before the one-minute
                    // window is built.
                    if (end.Ticks < OneMinuteTicks)
                        end = DateTime.Now;
                    begin = end.AddMinutes(-1);
                }
                using (var frmExport = new ExportForm(sendCam, begin, end))
                {
                    frmExport.StartPosition = FormStartPosition.CenterParent;
                    frmExport.ShowDialog(FindForm());
                    // The stored save directory is cleared once the export dialog closes.
                    CamViewPlugin.Profiler.WriteProfileString("", "saveDir", string.Empty);
                }

                foreach (var cam in cams)
                {
                    cam.Freeze = false;
                }
            }
        }

        /// <summary>
        /// Same range rules as OnExportVideo, but the reference time is the earliest CurrentTime
        /// among the selected cameras. Nothing happens when none are selected.
        /// </summary>
        public void OnExportVideoAllCams(object sender, EventArgs e)
        {
            if (selectedCams != null && selectedCams.Count > 0)
            {
                DateTime time = selectedCams.Min(cam => cam.CurrentTime);

                var cams = new List<CamControl>(SynchronizedCams);
                cams.AddRange(UnselectedCams);
                foreach (var cam in cams)
                {
                    cam.Freeze = true;
                }

                if (!timeLine.GetMarkedRange(out begin, out end))
                {
                    DateTime selectedMarkerTime = timeLine.SelectedMarkerTime;
                    DateTime currentTime = time;
                    end = (selectedMarkerTime != DateTime.MinValue && selectedMarkerTime < currentTime) ? selectedMarkerTime : currentTime;
                    if (end.Ticks < OneMinuteTicks)
                        end = DateTime.Now;
                    begin = end.AddMinutes(-1);
                }
                // this.cams is the field with every camera, so the dialog is offered all of them,
                // while the local cams list only drives freezing.
                using (var frmExport = new MultiExportForm(this.cams.ToArray(), begin, end))
                {
                    frmExport.StartPosition = FormStartPosition.CenterParent;
                    frmExport.ShowDialog(FindForm());
                }

                foreach (var cam in cams)
                {
                    cam.Freeze = false;
                }
            }
        }
        #endregion

        #region Ribbon command handlers

        private void OnShowScenarioLog(object sender, EventArgs e)
        {
            scenario.ShowLog();
        }

        public void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(FindForm());
        }

        /// <summary>
        /// Drops the cached user entry for the command camera's server; without a command camera
        /// nothing happens.
        /// </summary>
        private void OnLogout(object sender, EventArgs e)
        {
            if (sendCam != null)
            {
                UsersCache.RemoveServer(sendCam.Server);
            }
        }
        #endregion

        #region Volatile Menu handlers
        /// <summary>
        /// Returns silently when there is no live menu. Any failure of the reflection call below is
        /// swallowed, so the menu stays shown either way.
        /// </summary>
        void ShowVolatileMenu(Control control, Point location)
        {
            if (volatileMenu == null || volatileMenu.IsDisposed)
                return;
            volatileMenu.Show(control, location);
            try
            {
                //WOW: activate menu needs to be done only for DotNetMagic Context Menu, we found that code below
                //which is done by calling hidden method ToolStripManager.ModalMenuFilter.ExitMenuMode will inavoidably
                //happen on any first call to ToolStripDropDown.Show. Since we cannot change the code and pop-up
                //ToolStripContextMenu is what we have we can't avoid use of this below quite despise unclear hack!
                //this will undeterministically close context menus which interfere others in client in place editting scenario
                Type msType = Type.GetType("System.Windows.Forms.ToolStripManager+ModalMenuFilter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                // Type.GetType returns null when the type is not found under this fully qualified
                // name, and then no menu-mode call is made.
                if (msType != null)
                {
                    System.Reflection.BindingFlags flags = (System.Reflection.BindingFlags)0x1FFFFFF;
                    System.Reflection.MethodInfo met = msType.GetMethod("ExitMenuMode", flags);
                    if (met != null)
                        met.Invoke(null, null);

                }
            }
            catch (Exception) { };
        }

        /// <summary>
        /// Closed is unhooked before Close so OnVolatileMenuClosed is not run for this programmatic
        /// close. Errors during close or dispose are swallowed, and the field and shown flag are
        /// reset in every case, so the next menu starts from a clean state.
        /// </summary>
        void DisposeVolatileMenu()
        {
            if (volatileMenu != null && !volatileMenu.IsDisposed)
            {
                try
                {
                    volatileMenu.Closed -= OnVolatileMenuClosed;
                    volatileMenu.Close(ToolStripDropDownCloseReason.CloseCalled);
                    volatileMenu.Dispose();
                }
                catch (Exception) { };
            }
            volatileMenu = null;
            volatileMenuIsShown = false;
        }
        #endregion
        #region Timeline commands
        /// <summary>
        /// The mode is recomputed after the markers change, and Invalidate repaints the timeline
        /// without them.
        /// </summary>
        public void OnMarkedRegionClear(object sender, EventArgs e)
        {
            timeLine.HideRegionMarkers();
            UpdateTimeLineMode();
            timeLine.Invalidate();
        }

        public void OnMarkedRegionShow(object sender, EventArgs e)
        {
            timeLine.ShowRegionMarkers();
            UpdateTimeLineMode();
            timeLine.Invalidate();
        }

        public void OnMarkedRegionZoom(object sender, EventArgs e)
        {
            if (timeLine != null)
            {
                timeLine.StretchMarkedRegion();
            }
        }
        #endregion

        #region Layouts
        /// <summary>
        /// True only after InitLayoutManager found a layout manager that returned at least one
        /// layout.
        /// </summary>
        public bool CanSwitchLayout
        {
            get { return layouts != null && layouts.Count > 0; }
        }

        public Dictionary<Guid, string> Layouts
        {
            get { return layouts; }
        }

        /// <summary>
        /// Asks the host for an IViewLayoutManager only if the host implements IViewHost3; without
        /// a manager, layouts is not assigned here.
        /// </summary>
        private void InitLayoutManager()
        {
            var host3 = host as IViewHost3;
            if (host3 != null)
                layoutMgr = host3.GetService(typeof(IViewLayoutManager)) as IViewLayoutManager;

            if (layoutMgr != null)
            {
                layouts = new Dictionary<Guid, string>();
                var user = layoutMgr.GetLayouts("OWN");
                // The own layout is added before the rest, and only when exactly one is scoped;
                // zero or several own layouts add nothing here.
                if (user != null && user.Count == 1)
                {
                    //there is a own user layout scoped, we add it ahead!
                    KeyValuePair<Guid, string> own = user.First();
                    layouts.Add(own.Key, own.Value);
                }
                var rest = layoutMgr.GetLayouts();
                if (rest != null)
                {
                    // ContainsKey stops a duplicate Add from throwing, so the own layout keeps its
                    // entry when it also appears in the full list.
                    foreach (var layout in rest)
                        if (!layouts.ContainsKey(layout.Key))
                            layouts.Add(layout.Key, layout.Value);
                }
            }
        }

        /// <summary>
        /// Guid.Empty always maps to the fixed "Previous layout" label; an unknown id or a null
        /// dictionary gives an empty string.
        /// </summary>
        public string GetLayoutName(Guid id)
        {
            if (id == Guid.Empty)
                return "Previous layout";
            string name = string.Empty;
            if (layouts != null && !layouts.TryGetValue(id, out name))
                name = string.Empty;
            return name;
        }
        #endregion
        #region Layout

        /// <summary>
        /// The toolbar takes the top, the timeline is pinned to the bottom at full width when
        /// visible, and the tree fills the rest with a minimum height of 50. Example: Height 600,
        /// toolbar 30, timeline 120 puts the tree at y 30 with height 450. With Height 150 the
        /// remainder is 0, so the tree gets 50 and overlaps the timeline.
        /// </summary>
        void DoLayout()
        {
            int toolbarHeight = settings.showToolbar ? DoToolbarLayout(viewtoolBar) : 0;
            int height = Height - toolbarHeight;

            if (timeLine.IsVisible)
            {
                height -= timeLine.Height;
                timeLine.Bounds = new Rectangle(0, Height - timeLine.Height, Width, timeLine.Height);
            }

            aaTree.Bounds = new Rectangle(0, toolbarHeight, Width, Math.Max(height, 50));
        }

        /// <summary>
        /// Returns 0, leaving the strip unsized, when there is no toolbar or a ribbon is in use.
        /// Otherwise the height is the collapse image height plus 6, e.g. a 24-pixel image gives
        /// 30.
        /// </summary>
        int DoToolbarLayout(ToolStrip toolStrip)
        {
            if (toolStrip == null || viewRibbon != null)
                return 0;
            toolStrip.Width = Width;
            toolStrip.Height = Resources.collapse.Height + 6;
            return toolStrip.Height;
        }
        /// <summary>
        /// Sizes the toolbar like DoToolbarLayout, but even while it is hidden; a hidden toolbar
        /// still reports 0 height.
        /// </summary>
        int Do()
        {
            if (viewtoolBar == null || viewRibbon != null)
                return 0;
            viewtoolBar.Width = Width;
            viewtoolBar.Height = Resources.collapse.Height + 6;
            if (!settings.showToolbar)
                return 0;
            return viewtoolBar.Height;
        }

        /// <summary>
        /// The base handler runs first, and then every child is repositioned for the new size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            DoLayout();
        }

        /// <summary>
        /// Only the clip rectangle is filled, with backBrush or gray when no brush is set.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(backBrush == null ? Brushes.Gray : backBrush, e.ClipRectangle);
        }

        #endregion

        /// <summary>
        /// Arrow keys are declared input keys so OnKeyDown receives them instead of focus
        /// navigation consuming them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down)
                return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// The view's own key events go through the same handlers used for child controls, before
        /// the base raises the event.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            OnChildKeyDown(this, e);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            OnChildKeyUp(this, e);
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Enhances keyboard latency - using system modal events is too slow
        /// </summary>
        void OnChildKeyDown(object sender, KeyEventArgs e)
        {
            // process key down events only if camview itself or timeline control has focus
            if (Focused || timeLine.Focused || aaTree.ContainsFocus || viewRibbon != null || speedStrip.Focused)
            {
                // The gate above always passes while a ribbon is attached, whatever has focus.
                // Ctrl is checked first, so Ctrl+Left/Right steps frames instead of panning; other
                // Ctrl combinations return without marking the key handled.
                var op = e.KeyData;
                if ((op & Keys.Control) == Keys.Control)
                {
                    op = op & ~Keys.Control;
                    if (op == Keys.Left || op == Keys.Right || op == Keys.NumPad4 || op == Keys.NumPad6)
                    {
                        HandleControlLeftRightKeys(op);
                        e.Handled = true;
                        return;
                    }
                    return;
                }
                // Prior and Next are Page Up and Page Down; HandleLeftRightKeys pans forward by
                // the large step on Prior and back on Next.
                if (op == Keys.Left || op == Keys.Right || op == Keys.NumPad4 || op == Keys.NumPad6 ||
                    op == Keys.Prior || op == Keys.Next)
                {
                    HandleLeftRightKeys(op);
                    e.Handled = true;
                    return;
                }
                else if (op == Keys.Down || op == Keys.Up || op == Keys.NumPad2 || op == Keys.NumPad8)
                {
                    HandleUpDownKeys(op, false);
                    e.Handled = true;
                    return;
                }
                else if (op == Keys.Space)
                {
                    HandleSpacebar();
                    e.Handled = true;
                    return;
                }
                else if (op == Keys.Delete)
                {
                    BtnRemoveCams_Click(null, EventArgs.Empty);
                    e.Handled = true;
                    return;
                }
                else if (op == Keys.F6)
                {
                    ExecuteCommand(ICamView3Commands.ForceLiveAll, false);
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Resetting both timestamps to DateTime.MaxValue marks no key as held, so the next press
        /// acts at once and re-reads the camera times.
        /// </summary>
        void OnChildKeyUp(object sender, KeyEventArgs e)
        {
            dtKeyDownCam = DateTime.MaxValue;
            dtKeyDown = DateTime.MaxValue;
        }

        /// <summary>
        /// Throttles auto-repeat to about settings.skipSpeed steps per second. Example: skipSpeed 4
        /// gives 250.5 ms, and repeats arriving sooner are dropped.
        /// </summary>
        void HandleControlLeftRightKeys(Keys keyData)
        {
            if (dtKeyDown != DateTime.MaxValue)
            {
                var milliseconds = 1000f / settings.skipSpeed + 0.5f;
                if ((DateTime.UtcNow - dtKeyDown).TotalMilliseconds < milliseconds)
                    return;
            }

            dtKeyDown = DateTime.UtcNow;

            if (keyData == Keys.Right || keyData == Keys.NumPad6)
            {
                BtnNextImageClicked(null, null);
            }
            else
            {
                BtnPrevImageClicked(null, null);
            }
        }
        /// <summary>
        /// Pans selected cameras in time while an arrow or paging key is held, with a first step,
        /// then repeated steps that grow with each call.
        /// </summary>
        void HandleLeftRightKeys(Keys keyData)
        {
            bool init = false;
            // A press counts as initial when the start time is unset (MaxValue after key up, or
            // MinValue). Forward keys start at MinValue so the loop below finds the latest camera
            // time; backward keys find the earliest.
            if (dtKeyDownCam == DateTime.MaxValue ||
                dtKeyDownCam == DateTime.MinValue)
            {
                init = true;
                if (keyData == Keys.Right || keyData == Keys.NumPad6 || keyData == Keys.Prior)
                    dtKeyDownCam = DateTime.MinValue;
                if (keyData == Keys.Left || keyData == Keys.NumPad4)
                    spanKeyDown = TimeSpan.FromMilliseconds(-settings.msPanSmall);
                else if (keyData == Keys.Next)
                    spanKeyDown = TimeSpan.FromMilliseconds(-settings.msPanLarge);
                else if (keyData == Keys.Right || keyData == Keys.NumPad6)
                    spanKeyDown = TimeSpan.FromMilliseconds(settings.msPanSmall);
                else if (keyData == Keys.Prior)
                    spanKeyDown = TimeSpan.FromMilliseconds(settings.msPanLarge);

                // The step may grow to ten times its initial size, e.g. a 1000 ms small pan is
                // capped at 10 s.
                spanKeyDownLimit = new TimeSpan(spanKeyDown.Ticks * 10);

                foreach (var cam in selectedCams)
                {
                    if ((cam.State == CamState.Replay ||
                        cam.State == CamState.NoRecords ||
                        cam.State == CamState.AccessDenied ||
                        cam.State == CamState.Paused))
                    {
                        if (keyData == Keys.Left || keyData == Keys.NumPad4 || keyData == Keys.Next)
                            dtKeyDownCam = cam.CurrentTime < dtKeyDownCam ? cam.CurrentTime : dtKeyDownCam;
                        else
                            dtKeyDownCam = cam.CurrentTime > dtKeyDownCam ? cam.CurrentTime : dtKeyDownCam;
                    }
                }

                // dtKeyDown is set to now only when some camera supplied a start time, so the step
                // below runs at once; otherwise it stays MaxValue and nothing moves.
                if (dtKeyDownCam != DateTime.MaxValue && dtKeyDownCam != DateTime.MinValue)
                    dtKeyDown = DateTime.Now;
            }
            bool reset = false;
            foreach (var cam in selectedCams)
            {
                if ((cam.State == CamState.Replay ||
                     cam.State == CamState.NoRecords ||
                     cam.State == CamState.AccessDenied ||
                     cam.State == CamState.Paused))
                {
                    // If any replay-type selected camera is more than two frame durations away
                    // from dtGlobalTimer, the timer is resynchronized to the latest of their
                    // current times.
                    TimeSpan exp = dtGlobalTimer > cam.CurrentTime ? dtGlobalTimer - cam.CurrentTime : cam.CurrentTime - dtGlobalTimer;
                    qualeliaLogger.DebugFormat("Difference between global timer and camera timer {0} (Frame duration {1})", exp, cam.FrameDuration);
                    if (exp > (cam.FrameDuration + cam.FrameDuration))
                    {
                        reset = true;
                    }
                }
            }
            if (reset)
            {
                dtGlobalTimer = DateTime.MinValue;
                foreach (var cam in selectedCams)
                {
                    if ((cam.State == CamState.Replay ||
                     cam.State == CamState.NoRecords ||
                     cam.State == CamState.AccessDenied ||
                     cam.State == CamState.Paused))
                    {
                        if (dtGlobalTimer < cam.CurrentTime)
                        {
                            dtGlobalTimer = cam.CurrentTime;
                        }
                    }
                }
            }
            // The first step moves the full span and repeats a quarter of it. dtKeyDown advances
            // 250 ms from its previous value, so steps are paced at most four per second.
            // Synchronized cameras jump to the shared timer and stay paused if they were NoRecords
            // or Paused.
            if (dtKeyDown <= DateTime.Now && (dtKeyDownCam < DateTime.MaxValue && dtKeyDownCam > DateTime.MinValue))
            {
                dtKeyDownCam += init ? spanKeyDown : new TimeSpan(spanKeyDown.Ticks / 4);
                dtGlobalTimer += init ? spanKeyDown : new TimeSpan(spanKeyDown.Ticks / 4);
                dtKeyDown += TimeSpan.FromMilliseconds(250);
                timeLine.Goto(dtKeyDownCam);

                foreach (var cam in SynchronizedCams)
                {
                    var pause = cam.State == CamState.NoRecords || cam.State == CamState.Paused;
                    if (cam.State == CamState.Replay ||
                       cam.State == CamState.NoRecords ||
                       cam.State == CamState.AccessDenied ||
                       cam.State == CamState.Paused)
                    {
                        cam.JumpTo(dtGlobalTimer, pause);
                    }
                }
                // Each step grows the span by an eighth up to the limit. Example: 1000 ms moves 1
                // s first, then the span is 1125 ms and the next repeat moves 281.25 ms.
                var num = spanKeyDown.Ticks + spanKeyDown.Ticks / 8;
                spanKeyDown = new TimeSpan(spanKeyDown.Ticks < 0 ? Math.Max(num, spanKeyDownLimit.Ticks) : Math.Min(num, spanKeyDownLimit.Ticks));
            }
        }

        /// <summary>
        /// Uses the ribbon's speed commander when a ribbon is attached, else the speed strip's. A
        /// true bSuppresScenario skips the Enabled check; the key handler passes false.
        /// </summary>
        void HandleUpDownKeys(Keys keyData, bool bSuppresScenario)
        {
            ISpeedCommander commander = viewRibbon == null ? speedStrip.Control : viewRibbon.RibbonSpeedCommander;
            if (commander == null || !bSuppresScenario && !commander.Enabled)
                return;
            // down keys decrease speed
            if (keyData == Keys.Down || keyData == Keys.NumPad2)
            {
                commander.Decrease();
            }
            // up keys increase speed
            else if (keyData == Keys.Up || keyData == Keys.NumPad8)
            {
                commander.Increase();
            }
        }

        /// <summary>
        /// Space toggles play and pause only while the play button or the ribbon play item is
        /// enabled, so it cannot start replay when the UI forbids it.
        /// </summary>
        void HandleSpacebar()
        {
            if ((viewRibbon != null && viewRibbon.PlayItem != null && viewRibbon.PlayItem.Enabled) ||
                (btnPlay != null && btnPlay.Enabled))
            {
                BtnStartPauseReplay_Click(null, null);
            }
        }

        /// <summary>
        /// Dispatches on the item's string Tag: three fixed tags for going home, toggling PTZ mode
        /// and showing the status, and any other non-empty tag as a preset name. sendCam must be
        /// set when these items are clicked.
        /// </summary>
        private void ContextPTZMenuClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null)
                return;
            if ((string) item.Tag == "___Home___")
            {
                sendCam.PtzGotoHome();
                return;
            }
            else if ((string) item.Tag == "PTZOn")
            {
                sendCam.PtzMode = !sendCam.PtzMode;
            }
            else if ((string) item.Tag == "___GetStatus___")
            {
                // The status form is shown only when a status is returned; its position x, y and z
                // fill pan, tilt and zoom.
                var status = sendCam.PtzGetStatus();
                if (status != null)
                {
                    using (var frm = new PTZCurrentPositionForm())
                    {
                        frm.Pan = status.position.x;
                        frm.Tilt = status.position.y;
                        frm.Zoom = status.position.z;
                        frm.ShowDialog(this);
                    }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(item.Tag as string))
                    sendCam.PtzGotoPreset(item.Tag as string);
            }
        }

        /// <summary>
        /// Tags 0 to 4 and 8 toggle a camera overlay flag, and 5 to 7 set keyFrameOnly to 0, 1 or
        /// 2. Without a ribbon the change is pushed to the cameras here; with one, the new value is
        /// mirrored into the matching ribbon item.
        /// </summary>
        private void ContextMenuClick(object sender, EventArgs e)
        {
            var index = (sender as ToolStripMenuItem);
            CamViewItems item = CamViewItems.EndOfEnum;
            KeyframesItems kfItem = KeyframesItems.EndOfEnum;
            bool newValue = false;
            if (index != null)
            {
                if ((int) index.Tag == 0)
                {
                    settings.showCamModes = !settings.showCamModes;
                    item = CamViewItems.PlayMode;
                    newValue = settings.showCamModes;
                }
                else if ((int) index.Tag == 1)
                {
                    settings.showCamNames = !settings.showCamNames;
                    item = CamViewItems.Name;
                    newValue = settings.showCamNames;
                }
                else if ((int) index.Tag == 2)
                {
                    settings.showCamTimes = !settings.showCamTimes;
                    item = CamViewItems.TimeStamp;
                    newValue = settings.showCamTimes;
                }
                else if ((int) index.Tag == 3)
                {
                    settings.showCamSpeeds = !settings.showCamSpeeds;
                    item = CamViewItems.PlaySpeed;
                    newValue = settings.showCamSpeeds;
                }
                else if ((int) index.Tag == 4)
                {
                    settings.showCamKeys = !settings.showCamKeys;
                    item = CamViewItems.KeyFrames;
                    newValue = settings.showCamKeys;
                }
                else if ((int) index.Tag == 5)
                {
                    settings.keyFrameOnly = 0;
                    kfItem = KeyframesItems.None;
                }
                else if ((int) index.Tag == 6)
                {
                    settings.keyFrameOnly = 1;
                    kfItem = KeyframesItems.All;
                }
                else if ((int) index.Tag == 7)
                {
                    settings.keyFrameOnly = 2;
                    kfItem = KeyframesItems.Except;
                }
                else if ((int) index.Tag == 8)
                {
                    settings.showCamRecording = !settings.showCamRecording;
                    item = CamViewItems.Recording;
                    newValue = settings.showCamRecording;
                }
                if (viewRibbon == null)
                {
                    UpdateCamKeyframes();
                    UpdateCamInfo();
                }
            }
            // Non-menu senders leave both markers at EndOfEnum, so the ribbon is left unchanged.
            if (viewRibbon != null)
            {
                if (viewRibbon.CamviewInfoItem != null && item != CamViewItems.EndOfEnum)
                    viewRibbon.CamviewInfoItem.SetValue(item, newValue);
                else if (viewRibbon.KeyFramesItem != null && kfItem != KeyframesItems.EndOfEnum)
                    viewRibbon.KeyFramesItem.SetValue(kfItem, true);
            }
        }
        
        

        /// <summary>
        /// Each camera gets every display flag; lighting bars are shown unless hideLightingBars is
        /// set.
        /// </summary>
        private void UpdateCamInfo()
        {
            foreach (CamControl cam in cams)
            {
                cam.ShowInfo(settings.showCamModes, settings.showCamTimes, settings.showCamNames, settings.showCamSpeeds, settings.showCamKeys,
                    settings.showCamRecording, !settings.hideLightingBars);
            }
        }

        /// <summary>
        /// Mode 0 shows all frames and mode 1 only key frames on every camera. Any other value
        /// shows full frames on synchronized cameras and key frames only on unselected ones.
        /// </summary>
        private void UpdateCamKeyframes()
        {
            if (settings.keyFrameOnly == 0 || settings.keyFrameOnly == 1)
            {
                bool keyFrames = settings.keyFrameOnly == 1;
                foreach (var cam in SynchronizedCams)
                {
                    cam.KeyFramesOnly = keyFrames;
                }
                foreach (var cam in UnselectedCams)
                {
                    cam.KeyFramesOnly = keyFrames;
                }
            }
            else
            {
                foreach (var cam in SynchronizedCams)
                {
                    cam.KeyFramesOnly = false;
                }
                foreach (var cam in UnselectedCams)
                {
                    cam.KeyFramesOnly = true;
                }
            }
        }

        #region Drag'n'Drop

        /// <summary>
        /// Dragged signals only count while the scenario is disabled.
        /// </summary>
        bool DragSignals
        {
            get { return !scenario.Enabled && dragIds.Count > 0; }

        }

        bool DragTechno
        {
            get { return !scenario.Enabled && !String.IsNullOrEmpty(dragTechno); }
        }

        /// <summary>
        /// Clears the previous drag state, then reads a ChannelDragObject from the first listed
        /// data format. When there is none or it has no ids, the host is asked for a single channel
        /// id.
        /// </summary>
        private void SetDragStrings(IDataObject dataObject)
        {
            dragIds.Clear();
            dragTechno = "";
            var parser = ChannelParser;
            string[] ids;

            ChannelDragObject cdrag = null;
            var formats = dataObject.GetFormats();
            if (formats != null && formats.Length > 0)
            {
                var item = dataObject.GetData(formats[0]);
                if (item != null && typeof(ChannelDragObject).IsAssignableFrom(item.GetType()))
                {
                    cdrag = (ChannelDragObject) item;
                }
            }

            if (cdrag != null && cdrag.Ids != null && cdrag.Ids.Length > 0)
            {
                ids = cdrag.Ids;
            }
            else
            {
                ids = new string[] {host.GetChannelIdFromClipboard(dataObject)};
            }

            // Signal and Combi ids are collected; for technology curves the last one wins; ids of
            // any other type are ignored.
            foreach (string id in ids)
            {
                ChannelType type = parser.GetChannelType(id);
                if (type == ChannelType.Signal || type == ChannelType.Combi)
                {
                    dragIds.Add(id);
                }
                else if (type == ChannelType.TechnologyCurve)
                {
                    dragTechno = id;
                }
            }
        }

        /// <summary>
        /// Offers the allowed effects only when something droppable was found; otherwise the cursor
        /// shows no-drop.
        /// </summary>
        private void SetDragStrings(DragEventArgs drgevent)
        {
            SetDragStrings(drgevent.Data);
            drgevent.Effect = (DragSignals || DragTechno) ? drgevent.AllowedEffect : DragDropEffects.None;
        }

        /// <summary>
        /// Side pickers appear only when the tree already holds children.
        /// </summary>
        private void aaTree_DragEnter(object sender, DragEventArgs e)
        {
            SetDragStrings(e);
            if (DragSignals)
            {
                if (aaTree.ChildCount > 0)
                    aaTree.ShowSidePickers = true;
            }
        }

        private void aaTree_DragLeave(object sender, EventArgs e)
        {
            if (DragSignals)
            {
                aaTree.ShowSidePickers = false;
            }
        }

        /// <summary>
        /// Signals are added as a normal drop (false). A technology curve is overlaid on each
        /// camera that contains the drop point, after converting the screen coordinates in e.X and
        /// e.Y to that camera's client space.
        /// </summary>
        private void aaTree_DragDrop(object sender, DragEventArgs e)
        {
            if (DragSignals)
            {
                aaTree.ShowSidePickers = false;
                InternalAddChannels(dragIds.ToArray(), false);
            }
            else if (DragTechno)
            {
                foreach (CamControl cam in cams)
                {
                    Point p = cam.PointToClient(new Point(e.X, e.Y));
                    if (cam.ClientRectangle.Contains(p))
                    {
                        cam.SetOverlay(dragTechno, p);
                    }
                }
            }
        }

        /// <summary>
        /// Same as a normal signal drop, except true is passed to mark a side drop.
        /// </summary>
        private void aaTree_DragSideDrop(object sender, EventArgs e)
        {
            if (DragSignals)
            {
                aaTree.ShowSidePickers = false;
                InternalAddChannels(dragIds.ToArray(), true);
            }
        }
        #endregion
    }

}
