/*
 * Handles the commands a CamView receives from context menus, toolbar or ribbon items, the
 * timeline, the keyboard and drag and drop, and turns them into changes on the cam controls, the
 * timeline and the stored settings. Most handlers read or change state shared across the class:
 * settings, sendCam, the cam lists, timeLine, viewRibbon, the begin/end export range and the
 * key-repeat timers. Menu toggles write settings first and then either refresh the cams directly
 * or mirror the new state into the ribbon. Export handlers freeze every cam, work out a time
 * range, show a modal form and unfreeze afterwards. Key handling funnels into OnChildKeyDown,
 * which uses the timestamp fields to pace repeated steps, and key up resets those fields. Drag
 * handlers first sort the dragged ids into signal ids or one techno id, and later steps act on
 * that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections;
using System.ServiceModel;

using qualelia;
using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.Client;
using qualelia.CaptureCAM;
using qualelia.UI;
using qualelia.Logging;
using qualelia.View.velveNor.ContextMenuItem;
using qualelia.View.velveNor.Properties;
using qualelia.View.velveNor.Data;
using qualelia.Utility;

namespace qualelia.View.velveNor {
    #region class CamView

    partial class CamView : Control, ICamView5 {

        #region Context Menu Handlers

        /// <summary>
        /// Chooses the action from the menu item's string Tag. Three reserved tags go home, toggle
        /// PTZ mode or show the current position, and any other non-empty tag is sent as a preset
        /// name. A sender that is not a ToolStripMenuItem does nothing.
        /// </summary>
        private void ContextPTZMenuClick(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                var menu = (ToolStripMenuItem)sender;
                if (((string)menu.Tag) == "___Home___")
                {
                    sendCam.PtzGotoHome();
                }
                else if (((string)menu.Tag) == "PTZOn")
                {
                    sendCam.PtzMode = !sendCam.PtzMode;
                }
                else if (((string)menu.Tag) == "___GetStatus___")
                {
                    PTZStatus status = sendCam.PtzGetStatus();
                    // With no status returned, no dialog is shown.
                    if (status != null)
                    {
                        // The form is disposed when the modal dialog closes. Position x, y and z
                        // are shown as pan, tilt and zoom.
                        using (PTZCurrentPositionForm PTZPosForm = new PTZCurrentPositionForm())
                        {
                            PTZPosForm.Pan = status.position.x;
                            PTZPosForm.Tilt = status.position.y;
                            PTZPosForm.Zoom = status.position.z;
                            PTZPosForm.ShowDialog(this);
                        }
                    }
                }
                else if (!String.IsNullOrEmpty(menu.Tag as String))
                {
                    sendCam.PtzGotoPreset(menu.Tag as string);
                }
            }
        }

        /// <summary>
        /// The Tag carries a command number from 0 to 8. Commands 0 to 4 and 8 toggle one info
        /// overlay flag and record which CamViewItems entry changed and its new state. Commands 5
        /// to 7 pick one of three key-frame modes. Any other number leaves both markers at
        /// EndOfEnum, so nothing is mirrored to the ribbon.
        /// </summary>
        private void ContextMenuClick(object sender, EventArgs e)
        {
            ToolStripMenuItem checkedMenu = sender as ToolStripMenuItem;
            // EndOfEnum stands for "nothing changed"; the ribbon update below checks for it.
            CamViewItems itemChanged = CamViewItems.EndOfEnum;
            KeyframesItems keyframesChanged = KeyframesItems.EndOfEnum;
            bool on = false;
            if (checkedMenu != null)
            {
                // Tag must hold a boxed int; any other type makes this unboxing cast throw.
                int iCommand = (int)checkedMenu.Tag;

                switch(iCommand)
                { 
                    case 0:
                        settings.showCamModes = !settings.showCamModes;
                        itemChanged = CamViewItems.PlayMode;
                        on = settings.showCamModes;
                        break;
                    case 1:
                        settings.showCamNames = !settings.showCamNames;
                        itemChanged = CamViewItems.Name;
                        on = settings.showCamNames;
                        break;
                    case 2:
                        settings.showCamTimes = !settings.showCamTimes;
                        itemChanged = CamViewItems.TimeStamp;
                        on = settings.showCamTimes;
                        break;
                    case 3:
                        settings.showCamSpeeds = !settings.showCamSpeeds;
                        itemChanged = CamViewItems.PlaySpeed;
                        on = settings.showCamSpeeds;
                        break;
                    case 4:
                        settings.showCamKeys = !settings.showCamKeys;
                        itemChanged = CamViewItems.KeyFrames;
                        on = settings.showCamKeys;
                        break;
                    case 5:
                        // keyFrameOnly uses 0 for no key-frame filtering, 1 for all cams and 2 for
                        // unselected cams only; UpdateCamKeyframes reads these values.
                        settings.keyFrameOnly = 0;
                        keyframesChanged = KeyframesItems.None;
                        break;
                    case 6:
                        settings.keyFrameOnly = 1;
                        keyframesChanged = KeyframesItems.All;
                        break;
                    case 7:
                        settings.keyFrameOnly = 2;
                        keyframesChanged = KeyframesItems.Except;
                        break;
                    case 8:
                        settings.showCamRecording = !settings.showCamRecording;
                        itemChanged = CamViewItems.Recording;
                        on = settings.showCamRecording;
                        break;
                }
                // Without a ribbon, the cams are refreshed here. With a ribbon, this method only
                // updates the ribbon item below.
                if (viewRibbon == null)
                {
                    UpdateCamKeyframes();
                    UpdateCamInfo();
                }
            }

            if (viewRibbon != null)
            {
                // At most one ribbon item is updated per click, and the info item is checked
                // first. The key-frame item is always set to true, because one of the three modes
                // has just been chosen.
                if (viewRibbon.CamviewInfoItem != null && 
                    itemChanged != CamViewItems.EndOfEnum)
                {
                    viewRibbon.CamviewInfoItem.SetValue(itemChanged, on);
                }
                else if (viewRibbon.KeyFramesItem != null &&
                    keyframesChanged != KeyframesItems.EndOfEnum)
                {
                    viewRibbon.KeyFramesItem.SetValue(keyframesChanged, true);
                }
            }
        }

        /// <summary>
        /// Pushes every overlay flag in settings to each cam in cams. Lighting bars are shown when
        /// hideLightingBars is false.
        /// </summary>
        private void UpdateCamInfo()
        {
            foreach (CamControl c in cams)
            {
                c.ShowInfo(settings.showCamModes,
                    settings.showCamTimes,
                    settings.showCamNames,
                    settings.showCamSpeeds,
                    settings.showCamKeys,
                    settings.showCamRecording,
                    !settings.hideLightingBars);
            }
        }

        /// <summary>
        /// Maps keyFrameOnly onto the cams. 0 makes every cam play all frames, 1 makes every cam
        /// play key frames only, and any other value splits them. For example, with keyFrameOnly =
        /// 2, synchronized cam A gets false and unselected cam B gets true.
        /// </summary>
        private void UpdateCamKeyframes()
        {
            if (settings.keyFrameOnly == 0 ||
                settings.keyFrameOnly == 1)
            {
                bool keyframeMode = (settings.keyFrameOnly == 1);
                foreach (CamControl c in SynchronizedCams)
                {
                    c.KeyFramesOnly = keyframeMode;
                }
                foreach (CamControl c in UnselectedCams)
                {
                    c.KeyFramesOnly = keyframeMode;
                }
            }
            else
            {
                foreach (CamControl c in SynchronizedCams)
                {
                    c.KeyFramesOnly = false;
                }
                foreach (CamControl c in UnselectedCams)
                {
                    c.KeyFramesOnly = true;
                }
            }
        }

        #endregion

        #region TimeLine Handlers

        /// <summary>
        /// The flag is flipped before UpdateLineDock so that it sees the new state. It is also told
        /// whether the event came from an AxisControlBoard.
        /// </summary>
        public void OnLineDockChanged(object sender, EventArgs e)
        {
            // switch timeline visibility
            settings.lineDocked = !settings.lineDocked;
            UpdateLineDock(sender is velveNor.Axis.ControlBoard.AxisControlBoard);
        }
        /// <summary>
        /// Both zoom-out commands act only while the timeline is docked.
        /// </summary>
        private void OnLineZoomOut(object sender, EventArgs e)
        {
            if (settings.lineDocked)
            {
                // undo last zoom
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
        #endregion
        
        #region ViewCommands
        
        /// <summary>
        /// The int Tag is the action for FormProtectLock. The form also gets the current begin/end
        /// range, list copies of all cams and the selected cams, and the host, which is null when
        /// the host is not an IViewHost3.
        /// </summary>
        private void OnVideoCommand_Clicked(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
            {
                return;
            }
            int action = (int)menuItem.Tag;
            using (FormProtectLock form = new FormProtectLock(action, begin, end, cams.ToList(),
                        selectedCams.ToList(), host as IViewHost3))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Sets the flag first, then refreshes the timeline data. DoLayout then recomputes all
        /// bounds from the timeline's current height.
        /// </summary>
        private void CollapseTimeLines(object sender, EventArgs e)
        {
            timeLine.Collapsed = true;
            UpdateTimeLineData();
            DoLayout();
        }

        /// <summary>
        /// Mirror of CollapseTimeLines with the flag cleared.
        /// </summary>
        private void ExpandTimeLines(object sender, EventArgs e)
        {
            timeLine.Collapsed = false;
            UpdateTimeLineData();
            DoLayout();
        }

        /// <summary>
        /// Zooms out only the send cam. The zoom-out button or ribbon item stays enabled while any
        /// selected cam is still zoomed.
        /// </summary>
        private void OnZoomOutCam(object sender, EventArgs e)
        {
            if (sendCam == null) return;
            if (sendCam.IsZoomed)
            {
                sendCam.ZoomOut();
            }
            SetItemEnabled(btnZoomOut, viewRibbon != null ? viewRibbon.ZoomoutItem : null,
                selectedCams.ToList().Find(c => c.IsZoomed) != null
                );
        }

        private void OnExportImage(object sender, EventArgs e)
        {
            if (sendCam != null)
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Filter = "Bitmap Files (*.bmp)|*.bmp|JPEG Files (*.jpg,*.jpeg)|*.jpg;*.jpeg|PNG Files (*.png)|*.png|TIFF Files(*.tiff, *.tif)|*.tiff;*.tif";
                    // FilterIndex counts from 1, so 2 preselects the JPEG entry.
                    sfd.FilterIndex = 2;
                    // Starts in the folder saved under the profile key saveDir.
                    sfd.InitialDirectory = CamViewPlugin.Profiler.ReadProfileString("", "saveDir", "");
                    sfd.ShowDialog(this.FindForm());
                    // A cancelled dialog leaves FileName empty, and nothing is exported.
                    if (sfd.FileName != "")
                    {
                        // Splits at the last backslash, for example D:\shots\frame.jpg gives path
                        // D:\shots and file frame.jpg. The folder is stored back as the next
                        // starting folder.
                        string path = sfd.FileName.Substring(0, sfd.FileName.LastIndexOf('\\'));
                        string file = sfd.FileName.Substring(sfd.FileName.LastIndexOf('\\') + 1);
                        CamViewPlugin.Profiler.WriteProfileString("", "saveDir", path);
                        sendCam.ExportToImage(path, file);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the send cam's export right and shows an error naming the user and camera when it
        /// is missing. Otherwise it freezes all cams, writes the range into the begin and end
        /// fields, shows ExportForm and unfreezes the cams after the dialog closes.
        /// </summary>
        private void OnExportVideo(object sender, EventArgs e)
        {
            if (sendCam != null)
            {
                if (!sendCam.IsExportAllowed())
                {
                    MessageBox.Show(FindForm(), String.Format(Resources.VideoExportNoRight, sendCam.UserName, sendCam.GetCameraName()), String.Format(Resources.VideoExport, sendCam.GetCameraName(), sendCam.Server), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                DateTime timeCurrent = sendCam.CurrentTime;
                // freeze all cams
                List<CamControl> allCams = new List<CamControl>(SynchronizedCams);
                allCams.AddRange(UnselectedCams);
                foreach (CamControl c in allCams)
                {
                    c.Freeze = true;
                }
                // A marked range on the timeline wins. Otherwise end is the selected marker if one
                // is set and it lies before the cam's current time, else the current time, and
                // begin is one minute earlier. Example: current time 10:05 with a marker at 10:02
                // gives 10:01 to 10:02, while a marker at 10:07 gives 10:04 to 10:05.
                if (!timeLine.GetMarkedRange(out begin, out end))
                {
                    DateTime markedTime = timeLine.SelectedMarkerTime; 
                    end = markedTime != DateTime.MinValue 
                          && markedTime < timeCurrent ? markedTime : timeCurrent;
                    // End values very close to the earliest DateTime, such as MinValue from an
                    // unset time, are replaced by the local current time before the one-minute
                    // step back.
                    if (end.Ticks < OneMinuteTicks)
                    {
                        end = DateTime.Now;
                    }
                    begin = end.AddMinutes(-1);
                }
                using (ExportForm form = new ExportForm(sendCam, begin, end))
                {
                    form.StartPosition = FormStartPosition.CenterParent;
                    form.ShowDialog(FindForm());
                    // saveDir is cleared after a video export, so the next image export dialog
                    // opens without a stored folder.
                    CamViewPlugin.Profiler.WriteProfileString("", "saveDir", string.Empty);
                }

                foreach (CamControl c in allCams)
                {
                    c.Freeze = false;
                }
            }
        }

        /// <summary>
        /// Same flow as OnExportVideo, with three differences: the reference time is the earliest
        /// CurrentTime among the selected cams, there is no export-right check, and MultiExportForm
        /// receives all cams. The early return means Min never runs on an empty list, which would
        /// throw.
        /// </summary>
        public void OnExportVideoAllCams(object sender, EventArgs e)
        {
            if (selectedCams == null || selectedCams.Count <= 0)
            {
                return;
            }
            DateTime leastTime = selectedCams.Min(cam => cam.CurrentTime);

            // freeze all cams
            List<CamControl> allCams = new List<CamControl>(SynchronizedCams);
            allCams.AddRange(UnselectedCams);
            foreach (CamControl c in allCams)
            {
                c.Freeze = true;
            }

            if (!timeLine.GetMarkedRange(out begin, out end))
            {
                DateTime markedTime = timeLine.SelectedMarkerTime;
                end = markedTime != DateTime.MinValue
                      && markedTime < leastTime ? markedTime : leastTime;
                if (end.Ticks < OneMinuteTicks)
                {
                    end = DateTime.Now;
                }
                begin = end.AddMinutes(-1);
            }
            using (MultiExportForm form = new MultiExportForm(cams.ToArray(), begin, end))
            {
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowDialog(FindForm());
            }
            foreach (CamControl c in allCams)
            {
                c.Freeze = false;
            }
        }

        private void OnShowScenarioLog(object sender, EventArgs e)
        {
            // Shows the log of the scenario object.
            scenario.ShowLog();
        }

        public void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(FindForm());
        }
        
        private void OnLogout(object sender, EventArgs e)
        {
            if (sendCam != null)
            {
                // Drops cached user data for the send cam's server. Nothing happens when there is
                // no send cam.
                UsersCache.RemoveServer(sendCam.Server);
            }
        }

        #endregion
        #region VolatileMenu handlers

        /// <summary>
        /// Does nothing when the menu is missing or disposed. After showing it, reflection looks up
        /// the non-public static ExitMenuMode on the Windows Forms ModalMenuFilter type and invokes
        /// it. If the type or method is not found, the step is skipped, and any exception is
        /// swallowed.
        /// </summary>
        private void ShowVolatileMenu(Control control, Point location)
        {
            if (volatileMenu == null || volatileMenu.IsDisposed)
            {
                return;
            }
            volatileMenu.Show(control, location);
            // this is a workaround for observed problem that even after menu
            // has been closed -> the input is thought to be captured - though it may 
            // not be - at least from the perception of the user...
            try
            {
                Type modalMenuFilterType = Type.GetType("System.Windows.Forms.ToolStripManager+ModalMenuFilter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

                if (modalMenuFilterType != null)
                {
                    BindingFlags nonPublicBindingFlags = BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.Static;
                    MethodInfo closeActiveMenuInstance = modalMenuFilterType.GetMethod("ExitMenuMode", nonPublicBindingFlags);
                    if (closeActiveMenuInstance != null)
                    {
                        closeActiveMenuInstance.Invoke(null, null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The Closed handler is removed before Close, so OnVolatileMenuClosed does not run for
        /// this close. Errors are ignored. The field and the shown flag are reset in every case,
        /// including when the menu was already disposed.
        /// </summary>
        private void DisposeVolatileMenu()
        {
            if (volatileMenu != null && !volatileMenu.IsDisposed)
            {
                try
                {
                    volatileMenu.Closed -= OnVolatileMenuClosed;
                    volatileMenu.Close(ToolStripDropDownCloseReason.CloseCalled);
                    volatileMenu.Dispose();
                }
                catch (Exception)
                {
                }
            }
            volatileMenu = null;
            volatileMenuIsShown = false;
        }

        #endregion

        #region ICamView Members
        // timeline
        public void OnMarkedRegionClear(object sender, EventArgs e)
        {
            // Changes marker visibility, updates the timeline mode to match, then invalidates so
            // the timeline repaints.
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
            // Unlike the two handlers above, this one tolerates a null timeline.
            if (timeLine != null)
            {
                timeLine.StretchMarkedRegion();
            }
        }
        #endregion

        /// <summary>
        /// True only after InitLayoutManager has found at least one layout.
        /// </summary>
        public bool CanSwitchLayout
        {
            get
            {
                return layouts != null &&
                    layouts.Count > 0;
            }
        }

        public Dictionary<Guid, string> Layouts
        {
            get { return layouts; }
        }

        /// <summary>
        /// Asks the host for an IViewLayoutManager, which only works when the host is an
        /// IViewHost3. The own layout is added first, but only when "OWN" returns exactly one
        /// entry. Common layouts follow, and ids already present are skipped so Add never throws on
        /// a duplicate. Without a manager, layouts keeps its previous value.
        /// </summary>
        private void InitLayoutManager()
        {
            IViewHost3 h = host as IViewHost3;
            if (h != null)
            {
                layoutMgr = h.GetService(typeof(IViewLayoutManager)) as IViewLayoutManager;
            }
            if (layoutMgr != null)
            {
                layouts = new Dictionary<Guid, string>();
                //first add own layout (there should be only one)
                var own = layoutMgr.GetLayouts("OWN");
                if (own != null && own.Count == 1)
                {
                    var id = own.First();
                    layouts.Add(id.Key, id.Value);
                }
                //add common layouts
                var sys = layoutMgr.GetLayouts();
                if (sys != null)
                {
                    foreach (var id in sys)
                    {
                        if (!layouts.ContainsKey(id.Key))
                        {
                            layouts.Add(id.Key, id.Value);
                        }
                    }
                }
            }
        }

        public string GetLayoutName(Guid id)
        {
            // Guid.Empty gets a fixed label.
            if (id == Guid.Empty)
            {
                return "Previous layout";
            }
            string name = string.Empty;
            if (layouts != null)
            {
                // TryGetValue sets name to null for an unknown id, so it is reset to empty.
                if (!layouts.TryGetValue(id, out name))
                    name = string.Empty;
            }
            return name;
        }

        /// <summary>
        /// Arrange timeline and buttons
        /// </summary>
        private void DoLayout()
        {
            // Toolbar height comes from DoToolbarLayout, which returns 0 when a ribbon is used.
            // The tree gets the space between toolbar and timeline, with a minimum of 50. Example:
            // Height 600, toolbar 30, visible timeline 120 gives a timeline at y 480 and a tree at
            // y 30 with height 450. With Height 150 the computed tree height is 0, so the minimum
            // of 50 is used and the tree overlaps the timeline.
            int height;
            if (settings.showToolbar)
            {
                height = DoToolbarLayout(viewtoolBar);
            }
            else height = 0;
            int heightTop = Height - height;
            if (timeLine.IsVisible)
            {
                heightTop -= timeLine.Height;
                timeLine.Bounds = new Rectangle(0, Height - timeLine.Height, Width, timeLine.Height);
            }
            aaTree.Bounds = new Rectangle(0, height, Width, Math.Max(heightTop, 50));
        }

        private int DoToolbarLayout(ToolStrip toolStrip)
        {
            // Returns 0 without resizing when there is no toolbar or a ribbon is used. Otherwise
            // the height is the collapse image height plus 6.
            if (toolStrip == null || viewRibbon != null)
            {
                return 0;
            }
            toolStrip.Width = Width;
            toolStrip.Height = (int)(Resources.collapse.Height) + 6;
            return toolStrip.Height;
            
        }

        /// <summary>
        /// Sizes the toolbar like DoToolbarLayout, but it applies the size before checking
        /// showToolbar, and then returns 0 when the toolbar is hidden.
        /// </summary>
        private int Do()
        {
            if (viewtoolBar == null || viewRibbon != null)
            {
                return 0;
            }
            viewtoolBar.Width = Width;
            viewtoolBar.Height = (int)(Resources.collapse.Height) + 6;
            if (!settings.showToolbar)
            {
                return 0;
            }
            return viewtoolBar.Height;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            DoLayout();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Only the clip rectangle is filled, in gray when no backBrush is set.
            e.Graphics.FillRectangle(backBrush == null ? Brushes.Gray : backBrush, e.ClipRectangle);
        }

        // make shure arrow-keys are proccessed
        protected override bool IsInputKey(Keys keyData)
        {
            // Returning true makes the arrow keys reach OnKeyDown as input instead of being used
            // for focus navigation.
            switch (keyData)
            {
                case Keys.Up: // vertical movement
                case Keys.Down:
                case Keys.Left: // horizontal movement
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The control's own key events run through the same handlers as those of its child
            // controls.
            OnChildKeyDown(this, e);
            base.OnKeyDown(e);
        }
        
        protected override void OnKeyUp(KeyEventArgs e)
        {
            OnChildKeyUp(this, e);
            base.OnKeyUp(e);
        }

        private void OnChildKeyUp(object sender, KeyEventArgs e)
        {
            // Resetting both timers to MaxValue means the next left/right press starts a new pan
            // as a first step, and the Ctrl step throttle is lifted.
            dtKeyDownCam = DateTime.MaxValue;
            dtKeyDown = DateTime.MaxValue;
        }

        void OnChildKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are handled only when this control, the timeline, the tree or the speed strip
            // has focus, or at any time when a ribbon is used. The Ctrl branch removes Control and
            // then accepts only the left/right keys. In the other branch KeyData still carries any
            // Shift or Alt bits, so such combinations match no case.
            if (Focused || timeLine.Focused || aaTree.ContainsFocus
                || viewRibbon != null || speedStrip.Focused)
            {
                Keys keyData = e.KeyData;
                if ((keyData & Keys.Control) == Keys.Control)
                {
                    keyData &= ~Keys.Control;
                    switch (keyData)
                    {
                        case Keys.Left:
                        case Keys.Right:
                        case Keys.NumPad4:
                        case Keys.NumPad6:
                            {
                                HandleControlLeftRightKeys(keyData);
                                e.Handled = true;
                                break;
                            }
                    }
                }
                else
                {
                    switch (keyData)
                    {
                        case Keys.Left:
                        case Keys.Right:
                        case Keys.NumPad4:
                        case Keys.NumPad6:
                        case Keys.Prior:
                        case Keys.Next:
                            {
                                HandleLeftRightKeys(keyData);
                                e.Handled = true;
                                break;
                            }
                        case Keys.Down:  // vertical movement
                        case Keys.Up:
                        case Keys.NumPad2: 
                        case Keys.NumPad8: 
                            {
                                HandleUpDownKeys(keyData, false);
                                e.Handled = true;
                                break;
                            }
                        case Keys.Space:
                            {
                                HandleSpacebar();
                                e.Handled = true;
                                break;
                            }
                        case Keys.Delete:
                            {
                                // Delete acts like clicking the remove-cams button.
                                BtnRemoveCams_Click(null, EventArgs.Empty);
                                e.Handled = true;
                                break;
                            }
                        case Keys.F6:
                            {
                                // F6 runs ForceLiveAll.
                                ExecuteCommand(ICamView3Commands.ForceLiveAll, false);
                                e.Handled = true;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores presses that arrive within 1000 / skipSpeed + 0.5 ms of the last accepted one.
        /// For example, skipSpeed 4 gives 250.5 ms, so about four steps per second. Right and
        /// NumPad6 step to the next image, and Left and NumPad4 step to the previous one.
        /// </summary>
        private void HandleControlLeftRightKeys(Keys keyData)
        {
            if (dtKeyDown != DateTime.MaxValue &&
                (new TimeSpan(DateTime.UtcNow.Ticks - dtKeyDown.Ticks).TotalMilliseconds < 1000.0f / settings.skipSpeed + 0.5f))
            {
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
        /// A press counts as the first of a pan when dtKeyDownCam is MaxValue or MinValue. The
        /// first press picks the step: Left/NumPad4 is -msPanSmall, Next is -msPanLarge,
        /// Right/NumPad6 is +msPanSmall and Prior is +msPanLarge. The start time is the earliest
        /// CurrentTime among replay-like selected cams for backward keys and the latest for forward
        /// keys.
        /// </summary>
        private void HandleLeftRightKeys(Keys keyData)
        {
            bool bFirst = false;
            if (dtKeyDownCam == DateTime.MaxValue || dtKeyDownCam == DateTime.MinValue)
            {
                bFirst = true;
                // Forward keys start the search from MinValue so the maximum can be found.
                // Backward keys rely on the MaxValue left by key up for the minimum search.
                if (keyData == Keys.Right || keyData == Keys.NumPad6 || keyData == Keys.Prior)
                {
                    dtKeyDownCam = DateTime.MinValue;
                }
                if (keyData == Keys.Left || keyData == Keys.NumPad4)
                {
                    spanKeyDown = TimeSpan.FromMilliseconds(-settings.msPanSmall);
                }
                else if (keyData == Keys.Next)
                {
                    spanKeyDown = TimeSpan.FromMilliseconds(-settings.msPanLarge);
                }
                else if (keyData == Keys.Right || keyData == Keys.NumPad6)
                {
                    spanKeyDown = TimeSpan.FromMilliseconds(settings.msPanSmall);
                }
                else if (keyData == Keys.Prior)
                {
                    spanKeyDown = TimeSpan.FromMilliseconds(settings.msPanLarge);
                }
                // The limit keeps the step's sign at ten times its size; for example, a 1000 ms
                // step has a 10 s limit.
                spanKeyDownLimit = new TimeSpan(spanKeyDown.Ticks * 10);

                foreach (CamControl cam in selectedCams)
                {
                    // Replay, NoRecords, AccessDenied and Paused count as replay-like states;
                    // other states such as live are ignored.
                    if (cam.State == CamState.Replay || cam.State == CamState.NoRecords || cam.State == CamState.AccessDenied || cam.State == CamState.Paused)
                    {
                        if (keyData == Keys.Left || keyData == Keys.NumPad4 || keyData == Keys.Next)
                        {
                            dtKeyDownCam = (cam.CurrentTime < dtKeyDownCam) ? cam.CurrentTime : dtKeyDownCam;
                        }
                        else
                        {
                            dtKeyDownCam = (cam.CurrentTime > dtKeyDownCam) ? cam.CurrentTime : dtKeyDownCam;
                        }
                    }
                }

                // Setting dtKeyDown to now only when a start time was found lets the first step
                // run at once.
                if (dtKeyDownCam != DateTime.MaxValue && dtKeyDownCam != DateTime.MinValue)
                {
                    dtKeyDown = DateTime.Now;
                }
            }
            // If any replay-like selected cam drifts from dtGlobalTimer by more than two frame
            // durations, the global timer is rebuilt from the latest such cam time. Example: with
            // 40 ms frames, a 100 ms gap is more than 80 ms and triggers the rebuild.
            bool bRepair = false;
            foreach (CamControl cam in selectedCams)
            {
                if (cam.State == CamState.Replay || cam.State == CamState.NoRecords || cam.State == CamState.AccessDenied || cam.State == CamState.Paused)
                {
                    TimeSpan delta = dtGlobalTimer > cam.CurrentTime ? dtGlobalTimer - cam.CurrentTime : cam.CurrentTime - dtGlobalTimer;
                    qualeliaLogger.DebugFormat("Difference between global timer and camera timer {0} (Frame duration {1})", delta, cam.FrameDuration);
                    if (delta > cam.FrameDuration.Add(cam.FrameDuration))
                    {
                        bRepair = true;
                    }
                }
            }
            if (bRepair)
            {
                // set global timer again
                dtGlobalTimer = DateTime.MinValue;

                foreach (CamControl cam in selectedCams)
                {
                    if (cam.State == CamState.Replay || cam.State == CamState.NoRecords || cam.State == CamState.AccessDenied || cam.State == CamState.Paused)
                    {
                        if (dtGlobalTimer < cam.CurrentTime)
                        {
                            dtGlobalTimer = cam.CurrentTime;
                        }
                    }
                }
            }
            // Steps only when dtKeyDown has come due and a valid start time exists. The first step
            // moves by the full span, and each repeat moves by a quarter of it. dtKeyDown then
            // moves 250 ms ahead, so faster auto-repeat events are dropped. The timeline follows
            // dtKeyDownCam, and synchronized replay-like cams jump to dtGlobalTimer; NoRecords and
            // Paused cams get the scenario flag.
            if (dtKeyDown <= DateTime.Now && dtKeyDownCam < DateTime.MaxValue && dtKeyDownCam > DateTime.MinValue)
            {
                // schneller vor spulen
                dtKeyDownCam += (bFirst) ? spanKeyDown : new TimeSpan(spanKeyDown.Ticks / 4);
                dtGlobalTimer += (bFirst) ? spanKeyDown : new TimeSpan(spanKeyDown.Ticks / 4);
                dtKeyDown += TimeSpan.FromMilliseconds(250);
                timeLine.Goto(dtKeyDownCam);

                foreach (CamControl cam in SynchronizedCams)
                {
                    bool bScenario = (cam.State == CamState.NoRecords || cam.State == CamState.Paused);
                    if (cam.State == CamState.Replay || cam.State == CamState.NoRecords || cam.State == CamState.AccessDenied || cam.State == CamState.Paused)
                    {
                        cam.JumpTo(dtGlobalTimer, bScenario);
                    }
                }
                // continue to sink up speed until a limit
                long spanKeyDownTicks = spanKeyDown.Ticks + spanKeyDown.Ticks / 8;
                spanKeyDown = new TimeSpan(spanKeyDown.Ticks < 0 ? Math.Max(spanKeyDownTicks, spanKeyDownLimit.Ticks)
                                            : Math.Min(spanKeyDownTicks, spanKeyDownLimit.Ticks));
            }
        }

        private void HandleUpDownKeys(Keys keyData, bool bSuppresScenario)
        {
            // Uses the ribbon's speed commander when a ribbon exists, otherwise the speed strip's
            // control. A disabled commander is ignored unless bSuppresScenario is true.
            ISpeedCommander spdCmdr = viewRibbon != null ? viewRibbon.RibbonSpeedCommander : speedStrip.Control;
            if (spdCmdr == null ||
                (!bSuppresScenario && !spdCmdr.Enabled))
            {
                return;
            }
            if (keyData == Keys.Down || keyData == Keys.NumPad2)  // vertical movement
            {
                spdCmdr.Decrease();
            }
            else if (keyData == Keys.Up || keyData == Keys.NumPad8)
            {
                spdCmdr.Increase();
            }
        }

        private void HandleSpacebar()
        {
            // Space toggles play/pause only while the ribbon play item or btnPlay is enabled.
            if ((viewRibbon != null && viewRibbon.PlayItem != null &&
                viewRibbon.PlayItem.Enabled)
                || (btnPlay != null && btnPlay.Enabled)
                )
            {
                BtnStartPauseReplay_Click(null, null);
            }
        }

        private bool DragSignals
        {
            // Dragged channels are never accepted while the scenario is enabled.
            get { return !scenario.Enabled && dragIds.Count > 0; }
        }

        private bool DragTechno
        {
            get { return !scenario.Enabled && !string.IsNullOrEmpty(dragTechno); }
        }

        /// <summary>
        /// Clears the previous drag state. Only the first data format is examined. If it holds a
        /// ChannelDragObject with ids, those ids are used; otherwise a single id read by the host
        /// from the data object is used. Each id is classified by the parser: raw signals and
        /// arrays are collected, a techno id is kept with later ones replacing earlier ones, and
        /// other types are dropped.
        /// </summary>
        private void SetDragStrings(IDataObject dataObject)
        {
            dragIds.Clear();
            dragTechno = "";
            IChannelIdParser parser = ChannelParser;
            ChannelDragObject dragObject = null;
            string[] formats = dataObject.GetFormats();
            if (formats != null && formats.Length > 0)
            {
                object data = dataObject.GetData(formats[0]);
                if (data != null && typeof(ChannelDragObject).IsAssignableFrom(data.GetType()))
                {
                    dragObject = (ChannelDragObject)data;
                }
            }

            string[] objs;

            if (dragObject != null && dragObject.Ids != null && dragObject.Ids.Length > 0)
            {
                objs = dragObject.Ids;
            }
            else
            {
                objs = new[] { host.GetChannelIdFromClipboard(dataObject) } ;
            }

            foreach (var obj in objs)
            {
                ChannelType type = parser.GetChannelType(obj);
                if (type == ChannelType.raw_signal || type == ChannelType.array)
                {
                    dragIds.Add(obj);
                }
                else if (type == ChannelType.techno)
                {
                    dragTechno = obj;
                }
            }
        }

        private void SetDragStrings(DragEventArgs drgevent)
        {
            SetDragStrings(drgevent.Data);
            // Offers the allowed effect only when at least one usable id was found, otherwise
            // None.
            drgevent.Effect = (DragSignals || DragTechno) ? drgevent.AllowedEffect : DragDropEffects.None;
        }

        private void aaTree_DragEnter(object sender, DragEventArgs e)
        {
            SetDragStrings(e);

            // Side pickers appear only when the tree already has children to drop beside.
            if (DragSignals && aaTree.ChildCount > 0)
            {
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
        /// Signals take priority over a techno id. Signals are added with false, while the side
        /// drop below passes true. For a techno drop, the screen drop point is converted into each
        /// cam's client coordinates, and each cam whose client area contains the point gets the
        /// overlay there.
        /// </summary>
        private void aaTree_DragDrop(object sender, DragEventArgs e)
        {
            if (DragSignals)
            {
                aaTree.ShowSidePickers = false;
                IEnumerable<string> Enum = dragIds;
                InternalAddChannels(Enum.ToArray(), false);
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
        /// Side drops only handle signals, which are added with true.
        /// </summary>
        private void aaTree_DragSideDrop(object sender, EventArgs e)
        {
            if (DragSignals)
            {
                aaTree.ShowSidePickers = false;
                InternalAddChannels(dragIds.ToArray(), true);
            }
        }
    }
    #endregion
}
