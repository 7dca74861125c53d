/*
 * Arranges camera controls in a resizable layout tree and builds the right-click menus for cameras
 * and the time line. ApplyToTree pairs each layout leaf with a camera control in order, and
 * DisposeOldCamTree undoes that pairing. DisposeOldCamTree unhooks and disposes the previous
 * cameras, then disposes the leaves of the current tree, inside a Provider remove-references
 * bracket. OnChildMouseUp stores the clicked control in sendCam and fills one reused menu; the
 * menu handlers below later act on that sendCam. Scenario rules are also exposed, and a timer
 * callback refreshes each camera's recording mode.
 */
using DevExpress.XtraBars;
using qualelia;
using qualelia.CaptureCAM;
using qualelia.Utility;
using qualelia.View;
using qualelia.View.velveNor;
using qualelia.View.velveNor.Axis;
using qualelia.View.velveNor.Dialogs;
using qualelia.View.velveNor.Dialogs.DialogData;
using qualelia.View.velveNor.Properties;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
    internal partial class CamView : Control, ICamView5
    {
        /// <summary>
        /// Reapplies the lock and scenario flags to the tree. Resizing and dragging leaves need
        /// both an unlocked view and no running scenario. Minimize/maximize and the selection frame
        /// depend only on the scenario, so a locked view can still maximize a leaf.
        /// scenario.Enabled is read directly here.
        /// </summary>
        private void UpdateTreeInteraction()
        {
            // Example: bLocked false and scenario.Enabled true give enable false, so leaves can be
            // neither resized nor dragged while the scenario runs.
            bool enable = !bLocked && !scenario.Enabled;
            aaTree.AllowLeafResize = enable;
            aaTree.AllowLeafDrag = enable;
            aaTree.AllowMinMaximize = !scenario.Enabled;
            aaTree.ShowSelection = !scenario.Enabled;
        }

        /// <summary>
        /// Leaves are collected in the order AddSubLeafsTo yields them, and leaf i receives
        /// newCams[i]. newCams needs at least as many entries as the layout has leaves, or indexing
        /// throws IndexOutOfRangeException. Cameras beyond the leaf count are not placed in the
        /// tree.
        /// </summary>
        private void ApplyToTree(Layout layout, CamControl[] newCams)
        {
            List<AALeaf> leafs = new List<AALeaf>();
            layout.Root.AddSubLeafsTo(leafs);

            for (int i = 0; i < leafs.Count; i++)
            {
                // Each leaf gets its camera control and a back reference to the tree that will
                // host it.
                leafs[i].Child = newCams[i];
                leafs[i].Tree = aaTree;
            }

            // The new root replaces the whole previous layout. Its bounds are then set to the
            // tree's client area so the layout fills the control.
            aaTree.Root = layout.Root;
            aaTree.Root.Bounds = aaTree.ClientRectangle;
            // The interaction flags are reapplied after the root swap so the new layout follows
            // the current lock and scenario state.
            UpdateTreeInteraction();
        }
        
        /// <summary>
        /// Tears down the previous camera set. The cameras come from scenarioOldCams, but the
        /// leaves come from the tree's current root. This must therefore run while aaTree.Root
        /// still holds the old layout; after ApplyToTree it would dispose the newly attached leaves
        /// instead.
        /// </summary>
        private void DisposeOldCamTree()
        {
            // Opens the Provider bracket that EndRemoveReferences closes once every old camera and
            // leaf has been disposed.
            Provider.BeginRemoveReferences();
            
            foreach (CamControl c in scenarioOldCams)
            {
                // All eight handlers are detached before Dispose, so the disposed control no
                // longer calls back into this view.
                c.VideoSegmentsChanged -= OnVideoSegmentsChanged;
                c.StateChanged -= OnCamStateChanged;
                c.CamPlayerModeChanged -= OnCamPlayerModeChanged;
                c.InternalZoomChanged -= OnCamZoomChanged;
                c.MouseUp -= OnChildMouseUp;
                c.KeyDown -= OnChildKeyDown;
                c.KeyUp -= OnChildKeyUp;
                c.EosReached -= OnEosReached;

                c.Dispose();
            }

            // Leaves are gathered from the live tree rather than from the camera list, so empty
            // leaves are disposed as well.
            List<AALeaf> leafs = new List<AALeaf>();
            aaTree.Root.AddSubLeafsTo(leafs);
            foreach (AALeaf l in leafs)
            {
                l.Dispose();
            }

            Provider.EndRemoveReferences();
        }
       
        /// <summary>
        /// Gets the rules of the current scenario
        /// </summary>
        public List<Rule> ScenarioRules
        {
            // Returns null when no scenario is loaded; otherwise returns whatever the scenario's
            // Rules holds, which may itself be null.
            get
            {
                if(scenario == null)
                {
                    return null;
                }

                return scenario.Rules;
            }
        }

        /// <summary>
        /// Find a rule based on the given rule id
        /// </summary>
        /// <param name="id">A rule id</param>
        /// <returns>When the rule was found, it is returned otherwise null is returned</returns>
        public Rule GetRuleFromId(int id)
        {
            // Returns null when there is no scenario or no rule list. FirstOrDefault returns the
            // first rule with a matching Id, so with duplicate ids the earliest in the list wins,
            // and no match gives null.
            List<Rule> rules = ScenarioRules;
            if(rules == null)
            {
                return null;
            }

            return rules.FirstOrDefault(r => r.Id == id);
        }

        public bool CanTriggerScenarioRules
        {
            get
            {
                // True only for a loaded scenario with a non-null, non-empty rule list. Example: a
                // scenario with zero rules gives false.
                return (scenario != null && scenario.Rules != null && scenario.Rules.Count > 0);
            }
        }

        /// <summary>
        /// Shows or hides the ScenarioLayoutSwitch action on the axis control board to match
        /// CanTriggerScenarioRules. It does nothing when no board is attached.
        /// </summary>
        private void ScenarioRulesCollectionChanged()
        {
            if (axisCtrlBrd != null)
            {
                axisCtrlBrd.ChangeVisibility(this,
                    AxisButtonMappableActions.ScenarioLayoutSwitch, this.CanTriggerScenarioRules);
            }
        }

        #region Context Menu
        /// <summary>
        /// Handles mouse-up from any child control. Only the right button acts. Ctrl alone just
        /// refreshes the zoom-out buttons; no modifier builds and shows the context menu.
        /// ModifierKeys is compared for equality, so Shift, Alt or Ctrl+Shift right-clicks do
        /// nothing.
        /// </summary>
        private void OnChildMouseUp(object sender, MouseEventArgs e)
        {
            // sendCam is set on every mouse-up, whatever the button, and is null when the sender
            // is not a CamControl. Menu handlers opened from this click later act on this value.
            sendCam = sender as CamControl;

            if (e.Button == MouseButtons.Right)
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    // Enables zoom-out when at least one selected camera is zoomed. The ribbon
                    // item is passed as null when no ribbon exists.
                    SetItemEnabled(btnZoomOut, viewRibbon?.ZoomoutItem, selectedCams.ToList().Find(c => c.IsZoomed) != null);
                }
                else if (Control.ModifierKeys == Keys.None)
                {
                    //context menu for single cam
                    if (menu == null) menu = new ContextMenuStrip();

                    // Stays true unless the text overlay menu is built, so every other menu ends
                    // with the Properties entry.
                    bool bSelectProperties = true;
                    // One menu instance is reused, so the previous click's items are removed
                    // first.
                    menu.Items.Clear();
                    ToolStripMenuItem newItem, subItem;
                    // The time line check comes first, so a TimeLine sender never reaches the
                    // camera branches.
                    if (sender is TimeLine)
                    {
                        // zoom out
                        newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomOut), OnLineZoomOut);
                        // Zoom out is enabled only when the clicked time line is zoomed. Zoom out
                        // all, below, is always enabled.
                        newItem.Enabled = (sender as TimeLine).IsZoomed();
                        menu.Items.Add(newItem);

                        //Zoom out from all 
                        newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.ZoomOutAll, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomOut), OnLineZoomOutAll);
                        newItem.Enabled = true;
                        menu.Items.Add(newItem);

                        // Line refresh
                        newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.LineRefresh, qualelia.View.velveNor.Properties.Resources.img_busy, lineRefresh_Clicked);
                        newItem.Enabled = !bLocked;
                        menu.Items.Add(newItem);

                        // Line dock
                        newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.LineDock, null, OnLineDockChanged);
                        newItem.Checked = settings.lineDocked;
                        newItem.Enabled = !bLocked;
                        menu.Items.Add(newItem);

                        // time line context menu options
                        if (settings.lineDocked)
                        {
                            // The marker commands appear only if a marked range exists; the panic
                            // entry is always added.
                            CreateContextForTimelineMarkers(menu);
                            CreatePanicModeContext(menu);

                            menu.Items.Add(new ToolStripSeparator());

                            // Collape all timelines
                            newItem = new ToolStripMenuItem(timeLine.Collapsed ? qualelia.View.velveNor.Properties.Resources.TimeLine_Expand : qualelia.View.velveNor.Properties.Resources.TimeLine_Collape,
                                timeLine.Collapsed ? qualelia.View.velveNor.Properties.Resources.expand : qualelia.View.velveNor.Properties.Resources.collapse,
                                timeLine.Collapsed ? ExpandTimeLines : (EventHandler)CollapseTimeLines);
                            menu.Items.Add(newItem);

                            // Show/clear zone
                            bool timeLineHasMarkers = timeLine.HasMarkedRange;
                            // timeLineHasMarkers is captured when the menu is built, so the click
                            // acts on the state at opening. Had markers means clear, otherwise
                            // show; the time line is then invalidated in either case.
                            newItem = new ToolStripMenuItem(timeLineHasMarkers ? qualelia.View.velveNor.Properties.Resources.TimeLine_ClearZone : qualelia.View.velveNor.Properties.Resources.TimeLine_ShowZone,
                                CamviewRibbonButtonImages.GetSmallImage(timeLineHasMarkers ? CamviewRibbonButtonImageIndex.LockOff : CamviewRibbonButtonImageIndex.MarkersActive), 
                                (evSender, evArgs) =>
                                {
                                    if (timeLineHasMarkers)
                                    {
                                        OnMarkedRegionClear(evSender, evArgs);
                                    }
                                    else
                                    {
                                        OnMarkedRegionShow(evSender, evArgs);
                                    }

                                    // Refresh time line
                                    timeLine.InvalidateAfterMarkerChange();
                                });
                            newItem.ToolTipText = timeLineHasMarkers ? qualelia.View.velveNor.Properties.Resources.TimeLine_ClearZone_ToolTip : qualelia.View.velveNor.Properties.Resources.TimeLine_ShowZone_ToolTip;
                            menu.Items.Add(newItem);
                        }
                    }
                    else if (sendCam != null)
                    {
                        // A click inside the text overlay shows only the overlay commands, and the
                        // general Properties entry is suppressed.
                        if (sendCam.InsideOverlay(e.Location))
                        {
                            // Text menu

                            // Remove current text
                            newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.RemoveText, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.RemoveOverlay), sendCam.OnOverlayRemove);
                            // Both overlay commands are bound directly to the clicked camera's own
                            // handlers and are disabled while the view is locked.
                            newItem.Enabled = !bLocked;
                            menu.Items.Add(newItem);

                            // Text properties
                            newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.TextProperties, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Properties), sendCam.OnOverlaySettings);
                            newItem.Enabled = !bLocked;
                            menu.Items.Add(newItem);

                            bSelectProperties = false;
                        }
                        else
                        {
                            // Outside PTZ configuration mode the full camera menu is built. In
                            // that mode, with no scenario running, only zoom out is offered.
                            if (!settings.ptzConfigMode)
                            {
                                // A running scenario hides the editing entries: remove, zoom, clip
                                // commands, export and line dock.
                                if (!scenario.Enabled)
                                {
                                    // Remove Cam
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.RemoveCam, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.RemoveOverlay), OnRemoveCam);
                                    newItem.Enabled = !bLocked;
                                    menu.Items.Add(newItem);

                                    // Zoom out
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomOut), OnZoomOutCam);
                                    newItem.Enabled = sendCam.IsZoomed;
                                    menu.Items.Add(newItem);

                                    // clip menu options
                                    sendCam.AddContextMenuItems(menu);

                                    // Export / Save
                                    subItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Export, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Export));
                                    menu.Items.Add(subItem);

                                    // save still
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Image, qualelia.View.velveNor.Properties.Resources.image_small, OnExportImage);
                                    // Both export targets are disabled while the camera is in the
                                    // Error state.
                                    newItem.Enabled = (sendCam.State != CamState.Error);
                                    subItem.DropDownItems.Add(newItem);

                                    // save Video
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Video, qualelia.View.velveNor.Properties.Resources.video_small, OnExportVideo);
                                    newItem.Enabled = (sendCam.State != CamState.Error);
                                    subItem.DropDownItems.Add(newItem);

                                    menu.Items.Add(new ToolStripSeparator());

                                    // Line dock
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.LineDock, null, OnLineDockChanged);
                                    newItem.Checked = settings.lineDocked;
                                    newItem.Enabled = !bLocked;
                                    menu.Items.Add(newItem);
                                }
                                menu.Items.Add(new ToolStripSeparator());
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.SetCamAsMaster, qualelia.View.velveNor.Properties.Resources.mastersync, BtnSetCamAsMaster);
                                // Enabled only when a replay master exists, this camera can act as
                                // master, and it is not already the master.
                                newItem.Enabled = replayMaster != null && sendCam.CanBeMasterCam && !ReferenceEquals(replayMaster, sendCam);
                                menu.Items.Add(newItem);
                                menu.Items.Add(new ToolStripSeparator());

                                // Cam info
                                subItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.CamInfo, qualelia.View.velveNor.Properties.Resources.img_info);
                                menu.Items.Add(subItem);

                                // Name
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Name);
                                // All info toggles share ContextMenuClick, and the integer Tag
                                // tells it which option was clicked: Name 1, Playmode 0, Timestamp
                                // 2, Play speed 3, Keyframes 4, Recording 8. Each check mark
                                // mirrors the current setting.
                                newItem.Click += new EventHandler(ContextMenuClick);
                                newItem.Checked = settings.showCamNames;
                                subItem.DropDownItems.Add(newItem);
                                newItem.Tag = 1;

                                // Playmode
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Playmode);
                                newItem.Click += new EventHandler(ContextMenuClick);
                                newItem.Checked = settings.showCamModes;
                                subItem.DropDownItems.Add(newItem);
                                newItem.Tag = 0;

                                // Timestamp
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Timestamp);
                                newItem.Click += new EventHandler(ContextMenuClick);
                                newItem.Checked = settings.showCamTimes;
                                subItem.DropDownItems.Add(newItem);
                                newItem.Tag = 2;

                                // Play speed
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PlaySpeed);
                                newItem.Click += new EventHandler(ContextMenuClick);
                                newItem.Checked = settings.showCamSpeeds;
                                subItem.DropDownItems.Add(newItem);
                                newItem.Tag = 3;

                                // Keyframes
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.KeyFrames);
                                newItem.Click += new EventHandler(ContextMenuClick);
                                newItem.Checked = settings.showCamKeys;
                                subItem.DropDownItems.Add(newItem);
                                newItem.Tag = 4;

                                // Show recording state
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Recording);
                                newItem.Click += new EventHandler(ContextMenuClick);
                                newItem.Checked = settings.showCamRecording;
                                subItem.DropDownItems.Add(newItem);
                                newItem.Tag = 8;

                                // Key frame mode is offered only without a running scenario. Tags
                                // 6, 5 and 7 differ from the keyFrameOnly values 1, 0 and 2 they
                                // check; any other setting value leaves all three unchecked.
                                if (!scenario.Enabled)
                                {
                                    // Fast / all images
                                    subItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.KeyFramesOnly, qualelia.View.velveNor.Properties.Resources.img_keyframe);
                                    menu.Items.Add(subItem);

                                    // All images
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.All);
                                    newItem.Click += new EventHandler(ContextMenuClick);
                                    newItem.Checked = (settings.keyFrameOnly == 1);
                                    subItem.DropDownItems.Add(newItem);
                                    newItem.Tag = 6;

                                    // Fast images
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.None);
                                    newItem.Click += new EventHandler(ContextMenuClick);
                                    newItem.Checked = (settings.keyFrameOnly == 0);
                                    subItem.DropDownItems.Add(newItem);
                                    newItem.Tag = 5;

                                    // Fast and non selected
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.NonSelected);
                                    newItem.Click += new EventHandler(ContextMenuClick);
                                    newItem.Checked = (settings.keyFrameOnly == 2);
                                    subItem.DropDownItems.Add(newItem);
                                    newItem.Tag = 7;

                                }

                                // Scenario log
                                if (scenario.Enabled)
                                {
                                    // The scenario log entry replaces the key frame options while
                                    // a scenario runs.
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.ScenarioLog, qualelia.View.velveNor.Properties.Resources.img_scenario, OnShowScenarioLog);
                                    menu.Items.Add(newItem);
                                }
                            }
                            else if (!scenario.Enabled)
                            {
                                // Zoom out
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomOut), OnZoomOutCam);
                                newItem.Enabled = sendCam.IsZoomed;
                                menu.Items.Add(newItem);
                            }

                            // PTZ menu
                            if (sendCam.PtzSupported && sendCam.PtzAllowed)
                            {
                                // The separator is added only when items precede it, so the menu
                                // never starts with a separator.
                                if (menu.Items.Count > 0)
                                {
                                    menu.Items.Add(new ToolStripSeparator());
                                }

                                // PTZ entries require the camera to both support and allow PTZ.
                                ToolStripMenuItem subPTZMenu = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PTZ_Menu);
                                menu.Items.Add(subPTZMenu);

                                // goto home posiion
                                if (sendCam.PtzHomeSupported)
                                {
                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PTZ_GotoHome, qualelia.View.velveNor.Properties.Resources.home.ToBitmap());
                                    newItem.Click += new EventHandler(ContextPTZMenuClick);
                                    subPTZMenu.DropDownItems.Add(newItem);
                                    // PTZ items carry string tags for ContextPTZMenuClick: the
                                    // fixed home, status and on/off markers, and preset tokens for
                                    // loaded presets.
                                    newItem.Tag = "___Home___";
                                }

                                // goto preset
                                ToolStripMenuItem subMenuPresets = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PTZ_GotoPreset, qualelia.View.velveNor.Properties.Resources.map_pin);
                                // Presets are fetched only when the submenu is hovered. Until then
                                // a loading placeholder is its only item.
                                subMenuPresets.MouseHover += new EventHandler(subMenuPresets_MouseHover); // laod them only when needed
                                subMenuPresets.DropDownItems.Add(qualelia.View.velveNor.Properties.Resources.PTZ_LoadingPresets);
                                subPTZMenu.DropDownItems.Add(subMenuPresets);

                                // get current status                                    
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PTZ_CurrentPosition);
                                newItem.Click += new EventHandler(ContextPTZMenuClick);
                                subPTZMenu.DropDownItems.Add(newItem);
                                newItem.Tag = "___GetStatus___";

                                // on off
                                newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PTZ_OnOff);
                                newItem.Click += new EventHandler(ContextPTZMenuClick);
                                // The on/off toggle sits in the top-level menu rather than the PTZ
                                // submenu. Its check mark shows the camera's PtzMode.
                                newItem.Checked = sendCam.PtzMode;
                                menu.Items.Add(newItem);
                                newItem.Tag = "PTZOn";

                                // joystick
                                if (PTZClass.IsJoystickAvailable)
                                {
                                    ToolStripMenuItem joystickMenu = new ToolStripMenuItem(
                                        qualelia.View.velveNor.Properties.Resources.PTZ_Joystick, qualelia.View.velveNor.Properties.Resources.joystick);
                                    menu.Items.Add(joystickMenu);

                                    newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.PTZ_JoystickActive);
                                    newItem.Click += new EventHandler(OnPTZJoystickActiveClick);
                                    newItem.Checked = sendCam.JoystickActive;
                                    joystickMenu.DropDownItems.Add(newItem);
                                    // The joystick configuration entry exists only while the
                                    // joystick is active for this camera at the time the menu
                                    // opens.
                                    if (sendCam.JoystickActive)
                                    {
                                        ToolStripMenuItem submenu = new ToolStripMenuItem(
                                            qualelia.View.velveNor.Properties.Resources.PTZ_JoystickConfiguration, qualelia.View.velveNor.Properties.Resources.joystick);
                                        submenu.Click += new EventHandler(miJoystickHotKeys_Click);
                                        joystickMenu.DropDownItems.Add(submenu);
                                    }
                                }

                                //mouse control
                                ToolStripMenuItem mousePTZMenu = new ToolStripMenuItem(
                                        qualelia.View.velveNor.Properties.Resources.MousePTZConfig);
                                mousePTZMenu.Click += new EventHandler(miMousePTZCfg_Click);
                                menu.Items.Add(mousePTZMenu);
                            }

                            // axis control stuff
                            if (axisCtrlBrd != null)
                            {
                                // check if current cam type can be configured with axis control board
                                if (axisCtrlBrd.PrepareForConfigurationWindowToShow(this))
                                {
                                    // show configuration dialog
                                    ToolStripMenuItem axisMenu = new ToolStripMenuItem(
                                        qualelia.View.velveNor.Properties.Resources.AxisControlBoardConfig, qualelia.View.velveNor.Properties.Resources.AxisLogo);
                                    // The axis board entry appears only when a board is attached
                                    // and PrepareForConfigurationWindowToShow accepts this view.
                                    // That check runs on every right-click.
                                    axisMenu.Click += new EventHandler(miAxisControlBoardConfigClick);
                                    menu.Items.Add(axisMenu);
                                }
                            }

                            // Separates the logout entry from whatever came before it, when
                            // anything did.
                            if (menu.Items.Count > 0)
                            {
                                menu.Items.Add(new ToolStripSeparator());
                            }

                            // Logout
                            newItem = new ToolStripMenuItem(string.Format(qualelia.View.velveNor.Properties.Resources.Logout, sendCam.UserName), qualelia.View.velveNor.Properties.Resources.user_logout, OnLogout);
                            // Logout is disabled only for a user named admin, compared
                            // case-insensitively, with a null or empty password. Example: "Admin"
                            // with "" gives compare 0 and IsNullOrEmpty true, so the entry is
                            // disabled; "admin" with any password enables it.
                            newItem.Enabled = (string.Compare(sendCam.UserName, "admin", true) != 0 || !string.IsNullOrEmpty(sendCam.Password));
                            menu.Items.Add(newItem);
                        }
                    }

                    // Reached for time line menus, for non-overlay camera menus, and for senders
                    // that are neither. In the last case Properties is the menu's only entry.
                    if (bSelectProperties)
                    {
                        if (menu.Items.Count > 0)
                        {
                            menu.Items.Add(new ToolStripSeparator());
                        }

                        // Properties
                        newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.Properties + "...", CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Properties), OnShowProperties);
                        newItem.Enabled = !bLocked;
                        menu.Items.Add(newItem);
                    }

                    // The menu opens at the click point, in the sender's coordinates.
                    menu.Show((Control)sender, e.Location);
                }
            }
        }

        /// <summary>
        /// Acts on the camera stored by the last right-click. Declining the confirmation leaves
        /// everything unchanged.
        /// </summary>
        private void OnRemoveCam(object sender, EventArgs e)
        {
            if(!UserConfirmToRemoveCam())
            {
                return;
            }

            RemoveCam(sendCam);
            AfterRemoveCamActions();
        }

        public void BtnSetCamAsMaster(object sender, EventArgs e)
        {
            // A camera with an empty PlayerId is ignored, so SetMaster only ever receives a real
            // id.
            if (sendCam.PlayerId != Guid.Empty)
            {
                SetMaster(sendCam.PlayerId);
            }
        }

        /// <summary>
        /// Adds the marked-zone commands only when the time line has a marked range; otherwise it
        /// adds nothing and returns false. The range is written into the begin and end fields,
        /// which out assigns even when false is returned. A null menu short-circuits first, leaving
        /// the fields untouched.
        /// </summary>
        private bool CreateContextForTimelineMarkers(ContextMenuStrip ctx)
        {
            if (ctx == null || !timeLine.GetMarkedRange(out begin, out end))
            {
                return false;
            }

            // mark zone options

            ctx.Items.Add(new ToolStripSeparator());

            // protect / unprotect 
            ToolStripMenuItem newItem = new ToolStripMenuItem(
                qualelia.View.velveNor.Properties.Resources.TimeLine_ProtectUnprotect,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ProtectUnprotect),
                OnVideoCommand_Clicked);
            newItem.ToolTipText = qualelia.View.velveNor.Properties.Resources.TimeLine_ProtectUnprotect_Tooltip;
            // Protect/unprotect (Tag 0), lock/unlock (Tag 2) and panic (Tag 4, below) share
            // OnVideoCommand_Clicked, which tells them apart by Tag. Export has its own handler.
            newItem.Tag = 0;
            ctx.Items.Add(newItem);

            // lock / unlock
            newItem = new ToolStripMenuItem(
                qualelia.View.velveNor.Properties.Resources.TimeLine_LockUnlock,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.LockUnlock),
                OnVideoCommand_Clicked);
            newItem.ToolTipText = qualelia.View.velveNor.Properties.Resources.TimeLine_LockUnlock_Tooltip;
            newItem.Tag = 2;
            ctx.Items.Add(newItem);

            // export
            newItem = new ToolStripMenuItem(
                qualelia.View.velveNor.Properties.Resources.Export,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Export),
                OnExportVideoAllCams);
            newItem.ToolTipText = qualelia.View.velveNor.Properties.Resources.TimeLine_Export_Tooltip;
            ctx.Items.Add(newItem);

            return true;
        }

        /// <summary>
        /// Always adds a separator and an enabled panic-on entry with Tag 4. It returns false only
        /// for a null menu.
        /// </summary>
        private bool CreatePanicModeContext(ContextMenuStrip ctx)
        {
            if (ctx == null)
            {
                return false;
            }

            ctx.Items.Add(new ToolStripSeparator());

            // enable panic mode
            ToolStripMenuItem newItem = new ToolStripMenuItem(
                qualelia.View.velveNor.Properties.Resources.TimeLine_PanicOn,
                qualelia.View.velveNor.Properties.Resources.PanicOn,
                OnVideoCommand_Clicked);
            newItem.ToolTipText = qualelia.View.velveNor.Properties.Resources.TimeLine_Panic_Tooltip;
            newItem.Tag = 4;
            newItem.Enabled = true;
            ctx.Items.Add(newItem);

            return true;
        }

        /// <summary>
        /// Fills volatileMenu with clear zone, zoom between markers, the marker commands and the
        /// panic entry. Items are appended to whatever the menu already holds; nothing is cleared
        /// here.
        /// </summary>
        private void CreateVolatileMenu()
        {
            if (volatileMenu == null)
            {
                volatileMenu = new ContextMenuStrip();
            }

            ToolStripMenuItem newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.TimeLine_ClearZone, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.LockOff), OnMarkedRegionClear);
            newItem.ToolTipText = qualelia.View.velveNor.Properties.Resources.TimeLine_ClearZone_ToolTip;
            volatileMenu.Items.Add(newItem);

            // Zoom zone
            newItem = new ToolStripMenuItem(qualelia.View.velveNor.Properties.Resources.ZoomBetweenMarkers, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.TimeRange), OnMarkedRegionZoom);
            volatileMenu.Items.Add(newItem);
             
            // The marker commands come after clear and zoom and appear only if a marked range
            // exists. The panic entry is always added.
            CreateContextForTimelineMarkers(volatileMenu);
            CreatePanicModeContext(volatileMenu);
        }

        /// <summary>
        /// Opens the modal joystick hotkey dialog for the camera from the last right-click,
        /// preloaded with its axis configuration. The using block disposes the dialog once it
        /// closes.
        /// </summary>
        void miJoystickHotKeys_Click(object sender, EventArgs e)
        {
            using (JoystickHotkeysForm dialog = new JoystickHotkeysForm())
            {
                dialog.Cam = this.sendCam;
                dialog.LoadJoystickData(this.sendCam.JoystickAxisConfiguration);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the mouse PTZ dialog for sendCam, owned by this view. LoadSettings runs after Cam
        /// is set, because the dialog is given its camera first.
        /// </summary>
        void miMousePTZCfg_Click(object sender, EventArgs e)
        {
            using (MousePTZConfigurationForm dialog = new MousePTZConfigurationForm())
            {
                dialog.Cam = this.sendCam;
                dialog.LoadSettings();
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Any exception while creating or showing the board dialog is logged at debug level and
        /// reported in an error box, not rethrown. Nothing happens without a board.
        /// </summary>
        void miAxisControlBoardConfigClick(object sender, EventArgs e)
        {
            if (axisCtrlBrd != null)
            {
                try
                {
                    using (AxisControlBoardConfigWindow dialog = new AxisControlBoardConfigWindow(this))
                    {
                        dialog.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    qualelia.Logging.qualeliaLogger.DebugFormat("CamView miAxisControlBoardConfigClick failed: {0}", ex);
                    MessageBox.Show(Resources.OpenAxisConfigError,
                                    Resources.OpenAxisConfigErrorTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                }
            }
        }

        void subMenuPresets_MouseHover(object sender, EventArgs e)
        {
            // Only a ToolStripMenuItem sender can host the preset list.
            ToolStripMenuItem submenu = sender as ToolStripMenuItem;
            if (submenu == null)
            {
                return;
            }
            // get presets
            PTZPreset[] presets = sendCam.PtzGetPresets();
            if (presets != null)
            {
                submenu.DropDownItems.Clear();

                foreach (PTZPreset p in presets)
                {
                    ToolStripMenuItem newItem = new ToolStripMenuItem(p.Name, qualelia.View.velveNor.Properties.Resources.map_pin);
                    newItem.Click += new EventHandler(ContextPTZMenuClick);
                    // Each preset item carries its token as Tag, which ContextPTZMenuClick
                    // receives.
                    newItem.Tag = p.token;
                    submenu.DropDownItems.Add(newItem);
                }
            }

        }
        #endregion Context Menu

        /// <summary>
        /// Timer callback that asks every non-null camera to update its recording mode. It returns
        /// at once without a camera list. An exception from any camera stops the pass for the
        /// remaining cameras and is swallowed, so the callback never throws.
        /// </summary>
        private void OnRecordingModeTimer(object state)
        {
            if (cams == null)
            {
                return;
            }

            try
            {
                for (int i = 0; i < cams.Count; i++)
                {
                    if (cams[i] != null)
                    {
                        cams[i].UpdateRecordingMode();
                    }
                }
            }
            catch(Exception)
            {
                // Ignore exceptions for not found the cams
            }
        }
    }
}
