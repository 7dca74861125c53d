/*
 * Manages the camera layout tree, scenario rule lookups and the right-click context menus of the
 * camera view. ApplyToTree hands cameras to the leaves of a layout and makes that layout the shown
 * root. DisposeOldCamTree detaches and disposes the previous cameras and leaves between
 * Provider.BeginRemoveReferences and Provider.EndRemoveReferences. OnChildMouseUp records the
 * clicked camera in sendCam and builds the menu from the sender type, settings, bLocked and
 * scenario state. The menu click handlers (remove, set master, PTZ presets, joystick and mouse PTZ
 * dialogs) then act on sendCam. A timer callback refreshes the recording mode shown by every
 * camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using qualelia.Rdt;
using qualelia.CaptureCAM;
using qualelia.View;
using qualelia.View.Utility;
using qualelia.Analyzing.AsyncWork;
using qualelia.View.velveNor.Scenarios;
using qualelia.View.velveNor.Dialogs;
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.CaptureCAM.Hardware;
using qualelia.Client.View;
using qualelia.Logging;
using DevExpress.XtraEditors;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Class implementing the camview.
    /// This class is able to show one or more camview objects.
    /// The different kind of cameras can be shown in different ways (live, pause, stop, playing, fast forwarding, ...).
    /// </summary>
    partial class CamView : Control, ICamView, ICamView2, ICamView3, ICamView5
    {
        /// <summary>
        /// Resize and drag are allowed only when the view is unlocked and no scenario is running,
        /// while minimize/maximize and selection depend only on the scenario. For example, with
        /// bLocked true and the scenario disabled, leaves can't be resized or dragged but can still
        /// be maximized and selected. scenario is dereferenced here, so it must be set before this
        /// runs.
        /// </summary>
        void UpdateTreeInteraction()
        {
            // scenario still in use
            bool enab = !bLocked && !scenario.Enabled;

            // update components
            aaTree.AllowLeafResize = enab;
            aaTree.AllowLeafDrag = enab;
            aaTree.AllowMinMaximize = !scenario.Enabled;  // allow minimize/maximize also in ptz config mode (1/2)
            aaTree.ShowSelection = !scenario.Enabled; // allow selection in ptz config mode (2/2)
        }

        /// <summary>
        /// Collects the layout's leaves in the order AddSubLeafsTo yields them and gives the i-th
        /// leaf newCams[i]. newCams must hold at least as many entries as there are leaves, or
        /// indexing throws. Cameras past the leaf count are left unplaced. The layout root then
        /// becomes the tree's root.
        /// </summary>
        void ApplyToTree(Layout layout, CamControl[] newCams)
        {                                    
            // distribute cameras
            List<AALeaf> leafs = new List<AALeaf>();
            layout.Root.AddSubLeafsTo(leafs);
            for (int i = 0; i < leafs.Count; ++i)
            {
                leafs[i].Child = newCams[i];
                // Linking each leaf to aaTree attaches it to the tree that will display it.
                leafs[i].Tree = aaTree;
            }

            // show camera tree
            aaTree.Root = layout.Root;
            // The root is sized to the whole client area only after it is assigned, so the new
            // layout fills the control.
            aaTree.Root.Bounds = aaTree.ClientRectangle;

            // Applies the current lock and scenario state to the tree that now shows the new
            // layout.
            UpdateTreeInteraction();
        }

        /// <summary>
        /// Detaches this view's handlers from every camera in scenarioOldCams and disposes each
        /// one. It then disposes the leaves of whatever root aaTree holds at that moment, so it
        /// must run while the old layout is still the root. Called after ApplyToTree, it would
        /// dispose the new leaves. All removals happen between the provider's
        /// Begin/EndRemoveReferences pair.
        /// </summary>
        void DisposeOldCamTree()
        {
            Provider.BeginRemoveReferences();
            
            // remove camera events
            foreach (CamControl cam in scenarioOldCams)
            {
                // Handlers are removed before Dispose so a camera that raises events while being
                // torn down no longer reaches this view.
                cam.VideoSegmentsChanged -= OnVideoSegmentsChanged;
                cam.StateChanged -= OnCamStateChanged;
                cam.CamPlayerModeChanged -= OnCamPlayerModeChanged;
                cam.InternalZoomChanged -= OnCamZoomChanged;
                cam.MouseUp -= OnChildMouseUp;
                cam.KeyDown -= OnChildKeyDown;
                cam.KeyUp -= OnChildKeyUp;
                cam.EosReached -= OnEosReached;
                cam.Dispose();
            }

            // The leaves are gathered from the current root, not from the old camera list, so
            // leaves without a camera are disposed too.
            List<AALeaf> leafs = new List<AALeaf>();
            aaTree.Root.AddSubLeafsTo(leafs);
            foreach (AALeaf leaf in leafs)
                leaf.Dispose();
            
            Provider.EndRemoveReferences();
        }

        /// <summary>
        /// Gets the list of rules of the current scenario
        /// </summary>
        public List<Rule> ScenarioRules
        {
            // Yields null when there is no scenario, and otherwise the scenario's own Rules value,
            // which may itself be null.
            get
            {
                if (scenario == null)
                    return null;

                return scenario.Rules;
            }
        }

        /// <summary>
        /// Get the rule with the specified id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Rule GetRuleFromId(int id)
        {
            // Returns null when there is no scenario, when its rule list is null, or when no rule
            // has the id. If several rules share the id, the first in list order wins.
            var rules = ScenarioRules;
            if (rules == null)
                return null;

            return rules.FirstOrDefault( (r) => { return r.Id == id; });
        }

        /// <summary>
        /// Scenario rules can be triggered. 
        /// </summary>
        public bool CanTriggerScenarioRules
        {
            get 
            {
                // True only with a scenario, a non-null rule list and at least one rule. An empty
                // list counts as not triggerable.
                return scenario != null && scenario.Rules != null && scenario.Rules.Count > 0;
            }
        }

        private void ScenarioRulesCollectionChanged()
        {
            // Shows or hides the ScenarioLayoutSwitch mappable action on the axis control board
            // according to CanTriggerScenarioRules. Without a board this does nothing.
            if (axisCtrlBrd != null)
            {
                axisCtrlBrd.ChangeVisibility(this, DialogData.AxisButtonMappableActions.ScenarioLayoutSwitch, CanTriggerScenarioRules);
            }
        }

        void OnChildMouseUp(object sender, MouseEventArgs e)
        {
            // sendCam is overwritten on every mouse-up, whatever the button, before any filtering.
            // Later menu handlers therefore act on the camera that was last released on. sendCam
            // becomes null when the sender is not a CamControl, as with the time line.
            sendCam = sender as CamControl;
            if (e.Button != MouseButtons.Right)
                return;

            // The modifier check is exact equality, so Ctrl alone only refreshes the zoom-out
            // button. Ctrl+Shift fails this test, fails the next one and returns.
            if (ModifierKeys == Keys.Control)
            {
                // Zoom-out is enabled when at least one selected camera is zoomed.
                SetItemEnabled(btnZoomOut, viewRibbon != null ? viewRibbon.ZoomoutItem : null,
                    selectedCams.ToList().Find(c => c.IsZoomed) != null);
                return;
            }

            if (ModifierKeys != Keys.None)
                return;

            // show context menu        
            if (menu == null)
                menu = new ContextMenuStrip();

            bool bHasContentMenu = true;
            // The single menu instance is reused, so its items are cleared before each rebuild.
            menu.Items.Clear();
            
            // line
            if (sender is TimeLine)
            {
                 ToolStripMenuItem m = new ToolStripMenuItem(Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomoutSmall),
                     OnLineZoomOut);
                 // Zoom Out is enabled only when the clicked time line is zoomed, while Zoom Out
                 // All is always available.
                 m.Enabled = (sender as TimeLine).IsZoomed();
                menu.Items.Add(m);

                m = new ToolStripMenuItem(Properties.Resources.ZoomOutAll, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomoutSmall),
                    OnLineZoomOutAll);
                m.Enabled = true;
                menu.Items.Add(m);

                m = new ToolStripMenuItem(Properties.Resources.LineRefresh, Properties.Resources.img_busy,
                     lineRefresh_Clicked);
                m.Enabled = !bLocked;
                menu.Items.Add(m);

                m = new ToolStripMenuItem(Properties.Resources.LineDock, null, OnLineDockChanged);
                m.Checked = settings.lineDocked;
                m.Enabled = !bLocked;
                menu.Items.Add(m);

                // Marker, panic, collapse and zone items are offered only while the line is
                // docked.
                if (settings.lineDocked)
                {
                    // Adds its items only when the time line has a marked range, but the panic
                    // item below is always added.
                    CreateContextForTimelineMarkers(menu);
                    CreatePanicModeContext(menu);

                    menu.Items.Add(new ToolStripSeparator());

                    m = new ToolStripMenuItem(timeLine.Collapsed ? Properties.Resources.TimeLine_Expand : Properties.Resources.TimeLine_Collape,
                        timeLine.Collapsed ? Properties.Resources.expand : Properties.Resources.collapse,
                        timeLine.Collapsed ? ExpandTimeLines : CollapseTimeLines);
                    menu.Items.Add(m);

                    // The marker state is captured when the menu opens. The click then clears the
                    // zone if markers existed at that time and shows it otherwise, then repaints
                    // the line.
                    bool timeLineHasMarkers = timeLine.HasMarkedRange;
                    m = new ToolStripMenuItem(timeLineHasMarkers ? Properties.Resources.TimeLine_ClearZone : Properties.Resources.TimeLine_ShowZone,
                        CamviewRibbonButtonImages.GetSmallImage(timeLineHasMarkers ? CamviewRibbonButtonImageIndex.Hide : CamviewRibbonButtonImageIndex.Show),
                        delegate(object evSender, EventArgs evArgs)
                        {
                            if (timeLineHasMarkers)
                                OnMarkedRegionClear(evSender, evArgs);
                            else
                                OnMarkedRegionShow(evSender, evArgs);
                            timeLine.InvalidateAfterMarkerChange();
                        });
                    m.ToolTipText = timeLineHasMarkers ? Properties.Resources.TimeLine_ClearZone_ToolTip : Properties.Resources.TimeLine_ShowZone_ToolTip;
                    menu.Items.Add(m);
                }

            }
            else if (sendCam != null)
            {
                // content
                if (sendCam.InsideOverlay(e.Location))
                {
                    // remove
                    ToolStripMenuItem m = new ToolStripMenuItem(Properties.Resources.RemoveText, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.CameraRemove), sendCam.OnOverlayRemove);
                    // Both overlay items call the camera's own overlay handlers and are disabled
                    // while the view is locked.
                    m.Enabled = !bLocked;
                    menu.Items.Add(m);

                    // properties
                    m = new ToolStripMenuItem(Properties.Resources.TextProperties, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.PropsSmall), sendCam.OnOverlaySettings);
                    m.Enabled = !bLocked;
                    menu.Items.Add(m);

                    // Clicking inside an overlay is the only case where the trailing Properties
                    // item is left out.
                    bHasContentMenu = false;
                }
                else
                {
                    // cam menu
                    if (!settings.ptzConfigMode)
                    {
                        // While a scenario runs, remove, zoom, export and line-dock entries are
                        // hidden. scenario must be non-null here, since it is dereferenced.
                        if (!scenario.Enabled)
                        {
                            // remove  S
                            ToolStripMenuItem m2 = new ToolStripMenuItem(Properties.Resources.RemoveCam, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.CameraRemove), OnRemoveCam);
                            m2.Enabled = !bLocked;
                            menu.Items.Add(m2);

                            m2 = new ToolStripMenuItem(Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomoutSmall), OnZoomOutCam);
                            // Zoom Out is offered for this camera only when it is zoomed.
                            m2.Enabled = sendCam.IsZoomed;
                            menu.Items.Add(m2);

                            // ptz camera function
                            sendCam.AddContextMenuItems(menu);

                            // export
                            ToolStripMenuItem export = new ToolStripMenuItem(Properties.Resources.Export, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.FolderOpen));
                            menu.Items.Add(export);

                            m2 = new ToolStripMenuItem(Properties.Resources.Image, Properties.Resources.image_small, OnExportImage);
                            // Image and video export are disabled while the camera is in the Error
                            // state.
                            m2.Enabled = sendCam.State != CamState.Error;
                            export.DropDownItems.Add(m2);
                            m2 = new ToolStripMenuItem(Properties.Resources.Video, Properties.Resources.video_small, OnExportVideo);
                            m2.Enabled = sendCam.State != CamState.Error;
                            export.DropDownItems.Add(m2);

                            menu.Items.Add(new ToolStripSeparator());

                            m2 = new ToolStripMenuItem(Properties.Resources.LineDock, null, OnLineDockChanged);
                            m2.Checked = settings.lineDocked;
                            m2.Enabled = !bLocked;
                            menu.Items.Add(m2);
                        }

                        // This separator is added whether or not the scenario-dependent block
                        // above produced items.
                        menu.Items.Add(new ToolStripSeparator());

                        ToolStripMenuItem m3 = new ToolStripMenuItem(Properties.Resources.SetCamAsMaster,
                                                Properties.Resources.mastersync, BtnSetCamAsMaster);
                        // Enabled only when a replay master exists, this camera can be master, and
                        // it is not already the master object.
                        m3.Enabled = replayMaster != null && sendCam.CanBeMasterCam && !(replayMaster == sendCam);
                        menu.Items.Add(m3);

                        menu.Items.Add(new ToolStripSeparator());

                        // overlay menu
                        ToolStripMenuItem m1 = new ToolStripMenuItem(Properties.Resources.CamInfo, Properties.Resources.img_info);
                        menu.Items.Add(m1);

                        // name
                        m3 = new ToolStripMenuItem(Properties.Resources.Name);
                        m3.Click += ContextMenuClick;
                        m3.Checked = settings.showCamNames;
                        m1.DropDownItems.Add(m3);
                        // ContextMenuClick tells the options apart by Tag. Name is 1, play mode 0,
                        // timestamp 2, speed 3, key frames 4 and recording 8.
                        m3.Tag = 1;

                        // mode
                        m3 = new ToolStripMenuItem(Properties.Resources.Playmode);
                        m3.Click += ContextMenuClick;
                        m3.Checked = settings.showCamModes;
                        m1.DropDownItems.Add(m3);
                        m3.Tag = 0;

                        // time
                        m3 = new ToolStripMenuItem(Properties.Resources.Timestamp);
                        m3.Click += ContextMenuClick;
                        m3.Checked = settings.showCamTimes;
                        m1.DropDownItems.Add(m3);
                        m3.Tag = 2;

                        // speed
                        m3 = new ToolStripMenuItem(Properties.Resources.PlaySpeed);
                        m3.Click += ContextMenuClick;
                        m3.Checked = settings.showCamSpeeds;
                        m1.DropDownItems.Add(m3);
                        m3.Tag = 3;

                        // key
                        m3 = new ToolStripMenuItem(Properties.Resources.KeyFrames);
                        m3.Click += ContextMenuClick;
                        m3.Checked = settings.showCamKeys;
                        m1.DropDownItems.Add(m3);
                        m3.Tag = 4;

                        // recording
                        m3 = new ToolStripMenuItem(Properties.Resources.Recording);
                        m3.Click += ContextMenuClick;
                        m3.Checked = settings.showCamRecording;
                        m1.DropDownItems.Add(m3);
                        m3.Tag = 8;

                        // key frame only
                        if (!scenario.Enabled)
                        {
                            m1 = new ToolStripMenuItem(Properties.Resources.KeyFramesOnly, Properties.Resources.img_keyframe);
                            menu.Items.Add(m1);

                            // The key-frame tags do not equal the setting values they reflect. All
                            // is tag 6 for keyFrameOnly 1, None is tag 5 for value 0, and
                            // NonSelected is tag 7 for value 2.
                            m3 = new ToolStripMenuItem(Properties.Resources.All);
                            m3.Click += ContextMenuClick;
                            m3.Checked = settings.keyFrameOnly == 1;
                            m1.DropDownItems.Add(m3);
                            m3.Tag = 6;

                            m3 = new ToolStripMenuItem(Properties.Resources.None);
                            m3.Click += ContextMenuClick;
                            m3.Checked = settings.keyFrameOnly == 0;
                            m1.DropDownItems.Add(m3);
                            m3.Tag = 5;

                            m3 = new ToolStripMenuItem(Properties.Resources.NonSelected);
                            m3.Click += ContextMenuClick;
                            m3.Checked = settings.keyFrameOnly == 2;
                            m1.DropDownItems.Add(m3);
                            m3.Tag = 7;
                        }

                        // scenario log
                        if (scenario.Enabled)
                        {
                            // The scenario log entry appears only while a scenario runs, the
                            // complement of the key-frame-only menu.
                            m1 = new ToolStripMenuItem(Properties.Resources.ScenarioLog, Properties.Resources.img_scenario, OnShowScenarioLog);
                            menu.Items.Add(m1);
                        }
                    }
                    else if (!scenario.Enabled)
                    {
                        // In PTZ configuration mode without a running scenario, only Zoom Out is
                        // added here.
                        ToolStripMenuItem m2 = new ToolStripMenuItem(Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomoutSmall), OnZoomOutCam);
                        m2.Enabled = sendCam.IsZoomed;
                        menu.Items.Add(m2);
                    }

                    // ptz camera
                    if (sendCam.PtzSupported && sendCam.PtzAllowed)
                    {
                        // The separator is added only when earlier items exist, so the menu never
                        // starts with one.
                        if (menu.Items.Count > 0)
                            menu.Items.Add(new ToolStripSeparator());

                        ToolStripMenuItem ptzmenu = new ToolStripMenuItem(Properties.Resources.PTZ_Menu);
                        menu.Items.Add(ptzmenu);

                        if (sendCam.PtzHomeSupported)
                        {
                            ToolStripMenuItem m = new ToolStripMenuItem(Properties.Resources.PTZ_GotoHome, Properties.Resources.home.ToBitmap());
                            m.Click += ContextPTZMenuClick;
                            ptzmenu.DropDownItems.Add(m);
                            // Fixed string tags mark the Home, status and on/off commands. Preset
                            // items carry preset tokens, and all of them go through
                            // ContextPTZMenuClick.
                            m.Tag = "___Home___";
                        }

                        ToolStripMenuItem subMenuPresets = new ToolStripMenuItem(Properties.Resources.PTZ_GotoPreset, Properties.Resources.map_pin);
                        subMenuPresets.MouseHover += subMenuPresets_MouseHover;
                        // The placeholder item stays until subMenuPresets_MouseHover replaces it
                        // with the camera's presets.
                        subMenuPresets.DropDownItems.Add(Properties.Resources.PTZ_LoadingPresets);
                        ptzmenu.DropDownItems.Add(subMenuPresets);

                        ToolStripMenuItem mi = new ToolStripMenuItem(Properties.Resources.PTZ_CurrentPosition);
                        mi.Click += ContextPTZMenuClick;
                        ptzmenu.DropDownItems.Add(mi);
                        mi.Tag = "___GetStatus___";

                        ToolStripMenuItem miOnOff = new ToolStripMenuItem(Properties.Resources.PTZ_OnOff);
                        miOnOff.Click += ContextPTZMenuClick;
                        miOnOff.Checked = sendCam.PtzMode;
                        // The PTZ on/off toggle goes on the top-level menu, not into the PTZ
                        // submenu, and is checked while the camera is in PTZ mode.
                        menu.Items.Add(miOnOff);
                        miOnOff.Tag = "PTZOn";

                        if (PTZClass.IsJoystickAvailable)
                        {
                            ToolStripMenuItem miJoystick = new ToolStripMenuItem(Properties.Resources.PTZ_Joystick, Properties.Resources.joystick);
                            menu.Items.Add(miJoystick);

                            ToolStripMenuItem miJoystickActive = new ToolStripMenuItem(Properties.Resources.PTZ_JoystickActive);
                            miJoystickActive.Click += OnPTZJoystickActiveClick;
                            miJoystickActive.Checked = sendCam.JoystickActive;
                            miJoystick.DropDownItems.Add(miJoystickActive);

                            // The hotkey configuration entry is offered only while the joystick is
                            // active for this camera.
                            if (sendCam.JoystickActive)
                            {
                                ToolStripMenuItem miJoystickHotKeys = new ToolStripMenuItem(Properties.Resources.PTZ_JoystickConfiguration, Properties.Resources.joystick);
                                miJoystickHotKeys.Click += miJoystickHotKeys_Click;
                                miJoystick.DropDownItems.Add(miJoystickHotKeys);
                            }
                        }

                        // configuration of mouse based PTZ interaction
                        ToolStripMenuItem miMousePtzCfg = new ToolStripMenuItem(Properties.Resources.MousePTZConfig);
                        miMousePtzCfg.Click += miMousePTZCfg_Click;
                        menu.Items.Add(miMousePtzCfg);
                    }

                    // the axis control board manager functions, like configuration etc.
                    if (axisCtrlBrd != null && axisCtrlBrd.PrepareForConfigurationWindowToShow(this))
                    {
                        // PrepareForConfigurationWindowToShow is called on every menu build, and
                        // the entry is added only when it returns true.
                        ToolStripMenuItem mi = new ToolStripMenuItem(Properties.Resources.AxisControlBoardConfig, Properties.Resources.AxisLogo);
                        mi.Click += miAxisControlBoardConfigClick;
                        menu.Items.Add(mi);
                    }

                    if (menu.Items.Count > 0)
                        menu.Items.Add(new ToolStripSeparator());

                    ToolStripMenuItem logout = new ToolStripMenuItem(string.Format(Properties.Resources.Logout, sendCam.UserName), Properties.Resources.user_logout, OnLogout);
                    // Logout is disabled only for a user named admin (compared case-insensitively)
                    // with an empty password. For example, "Admin" with no password is disabled,
                    // while "admin" with a password is enabled.
                    logout.Enabled = string.Compare(sendCam.UserName, "admin", true) != 0 || !string.IsNullOrEmpty(sendCam.Password);
                    menu.Items.Add(logout);

                }
            }

            // Every menu except the overlay one ends with a Properties entry, disabled while
            // locked.
            if (bHasContentMenu)
            {
                if (menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem m3 = new ToolStripMenuItem(
                    string.Format("{0}...", Properties.Resources.Properties),
                    CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.PropsSmall),
                    OnShowProperties);
                m3.Enabled = !bLocked;
                menu.Items.Add(m3);
            }

            // The menu opens at the click point in the sender's coordinates, so it appears where
            // the button was released.
            menu.Show((Control)sender, e.Location);
        }

        /// <summary>
        /// Removal is abandoned when the user declines. Otherwise the camera stored by the last
        /// mouse-up is removed and the follow-up actions run.
        /// </summary>
        void OnRemoveCam(object sender, EventArgs e)
        {
            // warning ?
            if (!UserConfirmToRemoveCam())
                return;
       
            RemoveCam(sendCam);
            AfterRemoveCamActions();
        }

        public void BtnSetCamAsMaster(object sender, EventArgs e)
        {
            // A camera with an empty PlayerId is ignored, so nothing changes for it.
            if(sendCam.PlayerId != Guid.Empty)
                SetMaster(sendCam.PlayerId);
        }

        /// <summary>
        /// Returns false and adds nothing when ctx is null or the time line has no marked range. As
        /// a side effect it writes the marked range into the begin and end fields.
        /// OnVideoCommand_Clicked tells the items apart by Tag: 0 for protect/unprotect and 2 for
        /// lock/unlock.
        /// </summary>
        bool CreateContextForTimelineMarkers(ContextMenuStrip ctx)
        {
            if (ctx == null)
                return false;
            if (timeLine.GetMarkedRange(out begin, out end) == false)
                return false;
            
            // protect unprotect lock unlock
            ctx.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem m = new ToolStripMenuItem(Properties.Resources.TimeLine_ProtectUnprotect,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SimpleBlackLockGreen),
                OnVideoCommand_Clicked);
            m.ToolTipText = Properties.Resources.TimeLine_ProtectUnprotect_Tooltip;
            m.Tag = 0;
            ctx.Items.Add(m);
            
            m = new ToolStripMenuItem(Properties.Resources.TimeLine_LockUnlock,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SimpleBlackLockBlue),
                OnVideoCommand_Clicked);
            m.ToolTipText = Properties.Resources.TimeLine_LockUnlock_Tooltip;
            m.Tag = 2;
            ctx.Items.Add(m);

            m = new ToolStripMenuItem(Properties.Resources.Export,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.FolderOpen),
                OnExportVideoAllCams);
            m.ToolTipText = Properties.Resources.TimeLine_Export_Tooltip;
            ctx.Items.Add(m);
 
            return true;
        }

        bool CreatePanicModeContext(ContextMenuStrip ctx)
        {
            // Unless ctx is null, this always appends a separator and an enabled panic item. The
            // item carries tag 4 for OnVideoCommand_Clicked.
            if (ctx == null)
                return false;

            ctx.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem m = new ToolStripMenuItem(
                Properties.Resources.TimeLine_PanicOn,
                Properties.Resources.PanicOn,
                OnVideoCommand_Clicked);
            m.ToolTipText = Properties.Resources.TimeLine_Panic_Tooltip;

            m.Tag = 4;
            m.Enabled = true;
            ctx.Items.Add(m);

            return true;
        }

        void CreateVolatileMenu()
        {
            // The menu is created only once. It receives the clear-zone and zoom-between-markers
            // items, then the marker items (only when a range is marked) and the panic item.
            if (volatileMenu == null)
                volatileMenu = new ContextMenuStrip();

            // clear zone
            ToolStripMenuItem m = new ToolStripMenuItem(Properties.Resources.TimeLine_ClearZone,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Hide),
                OnMarkedRegionClear);
            m.ToolTipText = Properties.Resources.TimeLine_ClearZone_ToolTip;
            volatileMenu.Items.Add(m);

            m = new ToolStripMenuItem(Properties.Resources.ZoomBetweenMarkers,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomToInOutSmall),
                OnMarkedRegionZoom);
            volatileMenu.Items.Add(m);

            CreateContextForTimelineMarkers(volatileMenu);
            CreatePanicModeContext(volatileMenu);
        }

        void miJoystickHotKeys_Click(object sender, EventArgs e)
        {
            // Opens the joystick hotkey dialog modally for sendCam, preloaded with its axis
            // configuration. The using block disposes the dialog when it closes.
            using (JoystickHotkeysForm dlg = new JoystickHotkeysForm())
            {
                dlg.Cam = sendCam;
                dlg.LoadJoystickData(sendCam.JoystickAxisConfiguration);
                dlg.ShowDialog();
            }
        }

        void miMousePTZCfg_Click(object sender, EventArgs e)
        {
            // Opens the mouse PTZ dialog modally, owned by this view, after the dialog loads
            // sendCam's settings.
            using (MousePTZConfigurationForm dlg = new MousePTZConfigurationForm())
            {
                dlg.Cam = sendCam;
                dlg.LoadSettings();
                dlg.ShowDialog(this);
            }
        }

        void miAxisControlBoardConfigClick(object sender, EventArgs e)
        {
            if (axisCtrlBrd != null)
            {
                // Any failure while creating or showing the configuration window is logged and
                // reported in an error box instead of propagating.
                try
                {
                    using (AxisControlBoardConfigWindow frm = new AxisControlBoardConfigWindow(this))
                    {
                        frm.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    qualeliaLogger.DebugFormat("CamView miAxisControlBoardConfigClick failed: {0}", ex);
                    MessageBox.Show(Properties.Resources.OpenAxisConfigError, Properties.Resources.OpenAxisConfigErrorTitle,
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        void subMenuPresets_MouseHover(object sender, EventArgs e)
        {
            ToolStripMenuItem subMenuPresets = sender as ToolStripMenuItem;
            if (subMenuPresets == null)
                return;

            // Presets are queried from sendCam on every hover. A null result keeps the current
            // items, so the loading placeholder can remain. Otherwise the list is rebuilt with one
            // item per preset, tagged with its token, and an empty array leaves the submenu empty.
            PTZPreset[] presets = sendCam.PtzGetPresets();
            if (presets != null)
            {
                subMenuPresets.DropDownItems.Clear();

                foreach (PTZPreset p in presets)
                {
                    ToolStripMenuItem mi = new ToolStripMenuItem(p.Name, Properties.Resources.map_pin);
                    mi.Click += ContextPTZMenuClick;
                    mi.Tag = p.token;
                    subMenuPresets.DropDownItems.Add(mi);
                }
            }
        }

        // Updates the recording mode display of all cameras.
        private void OnRecordingModeTimer(object state)
        {
            // Does nothing when the camera list is null, and null entries are skipped.
            if (cams == null)
                return;
            
            // Any exception ends this pass silently, and cameras after the failing one are not
            // refreshed until the next call.
            try
            {
                for (int i = 0; i < cams.Count; i++)
                {
                    if (cams[i] != null)
                            cams[i].UpdateRecordingMode();
                }
            }
            catch (Exception)
            {
            }
        }
    }    
}
