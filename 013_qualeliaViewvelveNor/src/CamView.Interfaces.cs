/*
 * Adds channels to the camera view as camera controls laid out in aaTree, and passes time advances
 * to the scenario and to every camera. It also saves and restores the layout and cameras as XML,
 * edits settings through a property dialog, and feeds the docked timeline with segment and time
 * data. Cameras created by InternalAddChannels or restored through LoadFromXml go into cams and
 * are subscribed to the same set of view handlers. Settings changes flow through UpdateLineDock,
 * which starts or stops the timeline timers, and then UpdateTimeLineData, which marshals to the UI
 * thread before building line data. Timeline marker changes raise a shared request flag that a 100
 * ms background timer consumes to make the synchronized cameras jump.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Drawing.Printing;
using System.Collections.ObjectModel;

using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.Skins;

using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.View.Utility;
using qualelia.CaptureCAM;
using qualelia.Logging;

namespace qualelia.View.velveNor
{
    internal partial class CamView : Control, ICamView5
    {

        #region Variables

        #region Private

        /// <summary>
        /// Resolves the ids through the host's IDataProvider2 and creates one CamControl per
        /// returned channel info. Each control is inserted or appended in aaTree, added to cams and
        /// subscribed to the view's handlers, all inside one
        /// BeginRemoveReferences/EndRemoveReferences bracket on provider. Without that service
        /// infos stays null, no camera is created and only the post-add updates run. The loop reads
        /// ids[i] with the same index as infos, so ids must have at least as many entries as infos.
        /// </summary>
        private void InternalAddChannels(string[] ids, bool insert)
        {
            provider.BeginRemoveReferences();
            IChannelInfo2[] infos = null;
            if (Host is IViewHost3 host && host.GetService(typeof(IDataProvider2)) is IDataProvider2 dataProv)
            {
                //results are ignored because they are not needed
                _ = dataProv.AddReferencesEx(ids, out infos);
            }
            // Captured before any new camera is added. The "as" binds tighter than "??", so this
            // is the replay master, or else the last selected tree control when it is a
            // CamControl, or null.
            var lastSelectedCam = replayMaster ?? aaTree.GetLastSelectedControl() as CamControl;
            List<CamControl> lstNewCams = new List<CamControl>();
            // Distinct non-empty server names of the newly created cameras only; this list, not
            // all servers, is what the segment worker is forced to update.
            List<string> lstServerNames = new List<string>();
            if (infos != null)
            {

                for (int i = 0; i < infos.Length; i++)
                {
                    var newcam = new CamControl(this)
                    {
                        KeyFramesOnly = settings.keyFrameOnly == 1,
                    };
                    newcam.SetCamInfo(infos[i], ids[i], false);

                    // insert chooses aaTree.Insert over aaTree.Add; where the camera lands is
                    // decided inside aaTree.
                    if (insert)
                        aaTree.Insert(newcam);
                    else
                        aaTree.Add(newcam);
                    newcam.ReorderControls();
                    cams.Add(newcam);
                    // Keep this subscription list in step with the one in LoadFromXml, so cameras
                    // added either way raise the same view handlers.
                    newcam.VideoSegmentsChanged += this.OnVideoSegmentsChanged;
                    newcam.StateChanged += this.OnCamStateChanged;
                    newcam.CamPlayerModeChanged += this.OnCamPlayerModeChanged;
                    newcam.InternalZoomChanged += this.OnCamZoomChanged;
                    newcam.MouseUp += OnChildMouseUp;
                    newcam.KeyDown += OnChildKeyDown;
                    newcam.KeyUp += OnChildKeyUp;
                    newcam.LoginChanged += new EventHandler<CCLoginEventArgs>(OnLoginChanged);
                    newcam.OnSelectCameraForJoystick += OnSelectCameraForJoystick;
                    newcam.EosReached += this.OnEosReached;
                    lstNewCams.Add(newcam);

                    string serverName = newcam.Server;
                    if (!string.IsNullOrEmpty(serverName) && !lstServerNames.Contains(serverName))
                        lstServerNames.Add(serverName);
                }
                // Reached only when infos exists; the list may still be empty if no new camera
                // reports a server.
                if (_videoSegmentsWorker != null)
                    _videoSegmentsWorker.ForceUpdate(lstServerNames);

            }
            provider.EndRemoveReferences();

            // With a camera to copy from, the new cameras clone its state through the async
            // helper, and the post-add updates run in the callback passed last, after
            // UpdateCommandLayout. Otherwise the updates run at once.
            if (lastSelectedCam != null && lstNewCams.Count > 0)
            {
                AsyncInvokeForAllCamsWithoutHandling(cam => cam.CloneCamState(lastSelectedCam),
                    lstNewCams, () =>
                    {
                        UpdateCommandLayout();
                        AddChannelsPostAction();
                    });
            }
            else
            {
                AddChannelsPostAction();
            }

        }

        /// <summary>
        /// Reapplies cam info, order, key frame and live stream settings, then the dock state. When
        /// the timeline is visible, selections are refreshed, and if it is also expanded the line
        /// data is rebuilt and the layout redone.
        /// </summary>
        private void AddChannelsPostAction()
        {
            UpdateCamInfo();
            UpdateCamOrder();
            UpdateCamKeyframes();
            UpdateLiveStreamMode();
            UpdateLineDock(false);
            if (timeLine.IsVisible)
            {
                //Update timeline data asynchronously after selection updates
                if (videoSegmentsHelper != null)
                    videoSegmentsHelper.UpdateSelections(bIsHandleCreated ? UpdateTimeLineData : (Action)null);
                if (!timeLine.Collapsed)
                {
                    UpdateTimeLineData();
                    DoLayout();
                }
            }

        }


        #endregion
        #endregion

        #region ICamView Members

        #region ICamView

        /// <summary>
        /// Returns the stored host cast to IViewHost3, or null when it does not implement that
        /// interface.
        /// </summary>
        public IViewHost3 Host
        {
            get
            {
                return host as IViewHost3;
            }
        }

        public qualelia.View.Utility.DelayProvider Provider
        {
            get { return provider; }
        }

        public IChannelIdParser ChannelParser
        {
            get
            {
                // Looked up from the host on each access rather than cached.
                return (IChannelIdParser)(host as IViewHost3).GetService(typeof(IChannelIdParser));
            }
        }

        public Control MainControl
        {
            get { return this; }
        }

        public string ViewType
        {
            get { return PluginViewType; }
        }

        public string ViewName
        {
            get { return title; }
            set { title = value; }
        }
        public bool Locked
        {
            get
            {
                return bLocked;
            }
            // Every set reapplies the tree interaction state, even when the value is unchanged.
            set
            {
                bLocked = value;
                UpdateTreeInteraction();
            }
        }

        public bool Hidden
        {
            get
            {
                return bHidden;
            }
            set
            {
                // Only a real change acts: hiding freezes the synchronized and unselected cameras,
                // and showing resumes every frozen camera.
                if (bHidden != value)
                {
                    bHidden = value;
                    if (bHidden)
                        Freeze();
                    else
                        Resume();
                }
            }
        }


        public bool Realtime
        {
            get
            {
                return bRealtime;
            }
            set
            {
                // Setting true runs the live button's handler and false runs the pause-replay
                // handler, with this view as sender.
                bRealtime = value;
                if (value)
                    BtnSetCamsLive_Click(this, EventArgs.Empty);
                else
                    BtnPauseReplay_Click(this, EventArgs.Empty);
            }
        }

        public TimeSpan UpdateTime
        {
            get
            {
                return TimeSpan.FromMilliseconds(250);
            }
        }

        /// <summary>
        /// Passes one reference time in ticks to the scenario and to every camera. long.MaxValue is
        /// mapped to DateTime.MaxValue because it exceeds the largest tick count a DateTime
        /// accepts.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            scenario.AdvanceTime(timeRef);

            foreach (CamControl cam in cams)
                cam.AdvanceTime(timeRef);

            dtActivate = (timeRef == long.MaxValue) ? DateTime.MaxValue : new DateTime(timeRef);
            currActivateTime = timeRef;

            // While a scenario is adding cameras, the pending cameras in scenarioNewCams get the
            // same time and SetScenarioCommands is called with false. The state then moves to
            // Start and scenarioTimer starts; since the state leaves AddCams here, this hand-off
            // runs once per AddCams phase.
            if (scenarioState == ScenarioConstructionStates.AddCams)
            {
                foreach (CamControl cam in scenarioNewCams)
                    cam.AdvanceTime(timeRef);
                SetScenarioCommands(false);
                scenarioState = ScenarioConstructionStates.Start;
                scenarioTimer.Start();
            }
        }

        /// <summary>
        /// Returns the last value given to the single-time overload; the per-channel overload does
        /// not change it.
        /// </summary>
        public long GetRefTime()
        {
            return currActivateTime;
        }

        /// <summary>
        /// Per-channel variant: dtActivate is reset to DateTime.MinValue and the array is kept for
        /// GetRefTimes, while currActivateTime keeps its previous value.
        /// </summary>
        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            scenario.AdvanceTime(advanceInfos);

            foreach (CamControl cam in cams)
                cam.AdvanceTime(advanceInfos);


            dtActivate = DateTime.MinValue;
            currAdvInfos = advanceInfos;

            // Same scenario hand-off as in the single-time overload.
            if (scenarioState == ScenarioConstructionStates.AddCams)
            {
                foreach (CamControl cam in scenarioNewCams)
                    cam.AdvanceTime(advanceInfos);
                SetScenarioCommands(false);
                scenarioState = ScenarioConstructionStates.Start;
                scenarioTimer.Start();

            }
        }

        public AdvanceInfo[] GetRefTimes()
        {
            return currAdvInfos;
        }

        public void HandleBeginDrag()
        {
        }

        public void HandleEndDrag()
        {
        }

        /// <summary>
        /// Every camera refreshes from the updated channel data inside one
        /// BeginRemoveReferences/EndRemoveReferences bracket.
        /// </summary>
        public void OnChannelsUpdated()
        {
            provider.BeginRemoveReferences();
            foreach (CamControl cam in cams)
                cam.OnChannelUpdated();

            provider.EndRemoveReferences();
        }

        /// <summary>
        /// Writes one Camera element per camera, holding the camera's own XML plus its aaTree
        /// location string; LoadCamData reads that Location back to find the leaf.
        /// </summary>
        private void SaveCamData(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("CamData");

            foreach (CamControl cam in cams)
            {
                xmlOut.WriteStartElement("Camera");
                cam.SaveToXml(xmlOut);
                xmlOut.WriteElementString("Location", aaTree.GetLocation(cam));
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Writes settings, timeline, users cache, tree layout, camera data and scenario settings
        /// under one PluginViewType element. LoadCamData depends on aaTree being loaded first,
        /// which LoadFromXml does.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(PluginViewType);
            settings.SaveToXml(xmlOut);
            timeLine.SaveToXml(xmlOut);
            UsersCache.Save(xmlOut);
            aaTree.SaveToXml(xmlOut);
            SaveCamData(xmlOut);
            scenario.CreateSettings().SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        private void LoadCamData(XmlNode xmlIn)
        {
            xmlIn = xmlIn["CamData"];
            // Even with no camera data, empty leaves are still removed from the loaded tree.
            if (xmlIn == null)
            {
                aaTree.RemoveEmptyLeafs();
                return;
            }

            XmlNodeList xmlNodes = xmlIn.SelectNodes("child::Camera");

            provider.BeginRemoveReferences();
            SuspendLayout();
            List<string> lstServerNames = new List<string>();
            // A Camera node that throws, for example one missing its Location element or naming a
            // location with no leaf, is skipped and the rest still load. Such a camera is not
            // added to cams, because cams.Add follows the leaf assignment.
            foreach (XmlNode node in xmlNodes)
            {
                try
                {
                    CamControl newCam = CamControl.LoadFromXml(node["CamControl"], this);
                    aaTree.GetLeafAt(node["Location"].InnerText).Child = newCam;

                    cams.Add(newCam);
                    string serverName = newCam.Server;
                    if (!string.IsNullOrEmpty(serverName) && !lstServerNames.Contains(serverName))
                        lstServerNames.Add(serverName);
                }
                catch (Exception)
                {
                }
            }
            // Runs after all nodes are processed, removing leaves that received no camera.
            aaTree.RemoveEmptyLeafs();
            if (_videoSegmentsWorker != null)
                _videoSegmentsWorker.ForceUpdate(lstServerNames);
            provider.EndRemoveReferences();

            // Layout stays suspended for the whole batch and is performed once here.
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Restores the view from the PluginViewType child of xmlIn; a null node or a missing child
        /// leaves the view unchanged. Settings load first because later steps read ruleDelay,
        /// skipSpeed, lineRefreshMs, selectAll, keyFrameOnly and multiLineCollapsed. The tree loads
        /// before camera data so that leaf locations resolve.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            if (xmlIn == null)
                return;
            xmlIn = xmlIn[PluginViewType];
            if (xmlIn != null)
            {
                // Requires the host to implement IViewHost.
                settings.LoadFromXml(xmlIn, (Host as IViewHost).DataProvider);
                XmlNode xmlLine = xmlIn["TimeLine"];
                if (xmlLine != null)
                    timeLine.LoadFromXml(xmlLine);

                UpdateRibbonInfoCommands();

                aaTree.LoadFromXml(xmlIn);
                UsersCache.Load(xmlIn);
                LoadCamData(xmlIn);
                scenarioTimer.Interval = settings.ruleDelay;
                scenario.ApplySettings(ScenarioSettings.LoadFromXml(xmlIn));
                SetSelectAllButtonState(settings.selectAll);
                aaTree.UpdateSelectedLeafs(settings.selectAll);
                CamControl.SegmentRefreshMs = settings.lineRefreshMs;
                // With ribbon frame items, the repeat interval is the period in milliseconds of
                // skipSpeed frames per second: skipSpeed 4 gives (int)(1000f / 4) = 250 ms, and 3
                // gives 333. Without those items, skipSpeed goes to the two skip buttons instead.
                if (viewRibbon != null && viewRibbon.NextFrameItem != null && viewRibbon.PrevFrameItem != null)
                {
                    int interval = (int)(1000f / settings.skipSpeed);
                    ClickRepeater.Instance.SetInterval(interval);
                }
                else
                    btnPrevImage.SkipImageFps = btnNextImage.SkipImageFps = settings.skipSpeed;
                // Cameras restored by LoadCamData are wired here to the same handlers
                // InternalAddChannels uses. KeyFramesOnly is only ever set to true here, never
                // cleared.
                foreach (CamControl cam in cams)
                {
                    if (settings.keyFrameOnly == 1)
                        cam.KeyFramesOnly = true;
                    cam.VideoSegmentsChanged += this.OnVideoSegmentsChanged;
                    cam.StateChanged += this.OnCamStateChanged;
                    cam.CamPlayerModeChanged += this.OnCamPlayerModeChanged;
                    cam.InternalZoomChanged += this.OnCamZoomChanged;
                    cam.MouseUp += OnChildMouseUp;
                    cam.KeyDown += OnChildKeyDown;
                    cam.KeyUp += OnChildKeyUp;
                    cam.LoginChanged += new EventHandler<CCLoginEventArgs>(OnLoginChanged);
                    cam.OnSelectCameraForJoystick += OnSelectCameraForJoystick;
                    cam.EosReached += this.OnEosReached;
                }

                UpdateCamInfo();
                UpdateCamOrder();
                UpdateCommandLayout();
                UpdateLineDock(false);
                UpdateTreeInteraction();
                // Bounds are captured before the layout calls below, so that if those calls leave
                // them unchanged, DoResize still runs explicitly.
                Rectangle treebound = aaTree.Bounds;
                // The axis control board is created on first load, then reads its mapping from
                // this view.
                if (axisCtrlBrd == null)
                    InitAxisControlBoard();
                axisCtrlBrd.LoadMapping(this);

                if (settings.multiLineCollapsed)
                    CollapseTimeLines(null, EventArgs.Empty);
                else
                    DoLayout();
                UpdatePlayerContextVisibility();

                if (treebound == aaTree.Bounds)
                    aaTree.DoResize();

            }
        }

        /// <summary>
        /// Only video server and camera channel ids are added, always appended; other channel types
        /// are ignored.
        /// </summary>
        public void AddChannel(string id)
        {
            ChannelType type = ChannelParser.GetChannelType(id);
            if ((type != ChannelType.VideoServer) && (type != ChannelType.Camera))
                return;

            InternalAddChannels(new string[] { id }, false);

        }

        public void GetChannels(List<string> channels)
        {
            foreach (CamControl cam in cams)
                cam.GetChannels(channels);
        }


        /// <summary>
        /// Only the first camera whose ChannelId matches gets the joystick; when nothing matches,
        /// nothing happens.
        /// </summary>
        public void ActivateJoystick(string id)
        {
            foreach (CamControl cam in cams)
                if (cam.ChannelId == id)
                {
                    ActivateJoystickOnCamera(cam);
                    return;
                }
        }

        public event DynamicPropertiesEventHandler BeforePropertiesShown;

        public event DynamicPropertiesEventHandler PropertiesShown;

        public event DynamicPropertiesEventHandler PropertiesApplied;


        /// <summary>
        /// The dialog edits clones of settings and scenario settings, which reach the live view
        /// only through OnApplyProperties when Save is raised. The Qpanel host type gets the layout
        /// and rules pages, and every host type except Manager gets a print page. The Save handler
        /// and the clones are released once the modal dialog returns.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            if (BeforePropertiesShown != null)
                BeforePropertiesShown(null, this);
            GenericViewProperties props = new GenericViewProperties();
            scenario.Logger.Flush();
            propSettings = settings.Clone(Provider);
            propScenario = scenario.CreateSettings();
            IViewPreferencesNode root = props.AddNode(Properties.Resources.CamView, Properties.Resources.cam_small, null, typeof(ControlGeneral), propSettings, false, hostType == HostType.Qpanel);
            if (PropertiesShown != null)
                PropertiesShown(root, this);
            if (hostType == HostType.Qpanel)
            {
                props.AddNode(Properties.Resources.Layouts, Properties.Resources.img_layout, root, typeof(ControlLayout), propScenario);
                props.AddNode(Properties.Resources.Rules, Properties.Resources.img_scenario, root, typeof(ControlRules), host, propScenario);
            }
            if (hostType != HostType.Manager)
                root.Nodes.Add(new PrintPropertiesNode((PrintColorSettings)aaTree.PrintSettings));
            // Subscribed only for the dialog's lifetime and removed after ShowDialog returns.
            props.Save += new EventHandler(OnApplyProperties);
            using (ViewPropertiesForm form = new ViewPropertiesForm(props))
            {
                form.Height = 650;
                form.ShowDialog(parent);
            }
            props.Save -= new EventHandler(OnApplyProperties);
            propSettings = null;
            propScenario = null;
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            // Clones propSettings again rather than adopting it, so later edits in the dialog's
            // object do not reach the live settings. The new values then go to the scenario timer,
            // skip controls, segment refresh, forced selection, cameras and timeline, and
            // PropertiesApplied is raised before a final layout.
            settings = propSettings.Clone(Provider);
            scenario.ApplySettings(propScenario);
            scenarioTimer.Interval = settings.ruleDelay;
            if (viewRibbon != null && viewRibbon.NextFrameItem != null && viewRibbon.PrevFrameItem != null)
            {
                int interval = (int)(1000f / settings.skipSpeed);
                ClickRepeater.Instance.SetInterval(interval);
            }
            else
                btnPrevImage.SkipImageFps = btnNextImage.SkipImageFps = settings.skipSpeed;
            CamControl.SegmentRefreshMs = settings.lineRefreshMs;
            aaTree.ForcedSelectAll = settings.selectAll;
            UpdateCamInfo();
            UpdateCamKeyframes();
            UpdateLiveStreamMode();
            UpdateLineDock(false);
            UpdateCommandLayout();
            if (PropertiesApplied != null)
                PropertiesApplied(null, this);
            DoLayout();
        }

        /// <summary>
        /// The timeline docks only when lineDocked is set and either the scenario is disabled or
        /// bSuppressScenario overrides it. Example: lineDocked true with the scenario enabled and
        /// no suppression gives dockLine false and leaves the state out of sync; a later call with
        /// bSuppressScenario true then docks it.
        /// </summary>
        private void UpdateLineDock(bool bSuppressScenario)
        {
            bool dockLine = (bSuppressScenario || !scenario.Enabled) && settings.lineDocked;

            // If the previous call left the dock state out of step and the setting is now off with
            // the scenario enabled, suppressing the scenario turns the setting back on and docks.
            if ((bSuppressScenario) && (!bLineDockedStateInSync) && (!settings.lineDocked) && (scenario.Enabled))
            {
                dockLine = settings.lineDocked = true;
            }

            bLineDockedStateInSync = (dockLine == settings.lineDocked);


            // The time timer and the 100 ms jump-to timer run only while the timeline is docked.
            lineTimeTimer.Enabled = dockLine;
            if (dockLine)
            {
                StartRequestedJumpTo();
            }
            else
            {
                StopRequestedJumpTo();
            }

            bool bOldVisible = timeLine.IsVisible;
            timeLine.IsVisible = dockLine;
            timeLine.AnchorMarkers = settings.anchorMarkers;
            if (dockLine)
                UpdateTimeLineData();
            SetLineDockItemState(dockLine);
            // Layout is redone only when visibility actually changes.
            if (bOldVisible != dockLine)
                DoLayout();
        }

        private void UpdateLiveStreamMode()
        {
            // Iterates a snapshot array of cams rather than the live collection.
            foreach (CamControl cam in cams.ToArray())
                cam.LiveStreamMode = settings.LiveStreamMode;
        }


        #endregion
        #endregion

        #region ICamView2
        /// <summary>
        /// Collects the distinct non-empty VideoServer names of ids that resolve to ICameraChannel.
        /// Returns false with servernames null when ids is null or empty or the service is missing,
        /// and false with an empty list when no id yields a server. Example: ids a, b and c, where
        /// a and c are cameras on S1 and b is not a camera, give [S1] and true.
        /// </summary>
        public bool GetServerNames(string[] ids, out List<string> servernames)
        {
            servernames = null;
            if (ids == null || ids.Length == 0)
                return false;
            // The pattern variable provider stays in scope below this check and hides the provider
            // field for the rest of the method.
            if (!((Host is IViewHost3 host)) || !(host.GetService(typeof(IChannelPropertiesProvider)) is IChannelPropertiesProvider provider))
                return false;
            servernames = new List<string>();
            foreach (string id in ids)
            {
                string sourceName = (provider.GetChannel(id) as ICameraChannel)?.VideoServer ?? string.Empty;
                if (!servernames.Contains(sourceName) && !string.IsNullOrEmpty(sourceName))
                    servernames.Add(sourceName);
            }
            return servernames.Count > 0;
        }

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        /// <summary>
        /// Fills printRect with the print background, hands the print brushes and pen to each
        /// camera, then clips to printRect and lets aaTree draw. backBrush is a field that is set
        /// only for the duration of this call and nulled after disposal; the clip stays set on
        /// printGfx afterwards.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            backBrush = new SolidBrush(aaTree.PrintSettings.BackColor);
            Pen forePen = new Pen(aaTree.PrintSettings.ForeColor);
            Brush foreBrush = new SolidBrush(aaTree.PrintSettings.ForeColor);

            printGfx.FillRectangle(backBrush, printRect);

            foreach (CamControl cam in cams)
                cam.InitPrint(backBrush, foreBrush, forePen);

            printGfx.SetClip(printRect);
            aaTree.Print(printGfx, printRect);

            forePen.Dispose();
            foreBrush.Dispose();
            backBrush.Dispose();

            backBrush = null;
        }
        #endregion ICamView2

        #region ICamView3

        /// <summary>
        /// camOrderIndices[i] is the position of cams[i] in aaTree.OrderedControls, or -1 if it is
        /// absent. Example: cams A, B, C with ordered controls C, A, B give 1, 2, 0.
        /// </summary>
        private void UpdateCamOrder()
        {
            camOrderIndices.Clear();
            List<Control> orderedControls = aaTree.OrderedControls;
            foreach (CamControl cam in cams)
                camOrderIndices.Add(orderedControls.IndexOf(cam));
        }

        private void aaTree_OrderChanged(object sender, EventArgs e)
        {
            UpdateCamOrder();
            // The order reaches the timeline only while docking is on in settings.
            if (settings.lineDocked)
                timeLine.LineOrder = camOrderIndices.ToArray();
        }

        /// <summary>
        /// When called off the UI thread, this marshals with a blocking Invoke and logs any failure
        /// instead of rethrowing. A collapsed timeline gets at most two grouped lines from
        /// videoSegmentsHelper, or one empty line when both groups are null. An expanded one gets
        /// one line per camera in cams order, with camOrderIndices as the display order.
        /// </summary>
        private void UpdateTimeLineData()
        {
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action(UpdateTimeLineData));
                }
                catch (Exception ex)
                {
                    qualeliaLogger.Log(ex, "CamView UpdateTimeLineData");
                }
                return;
            }
            LineData[] lineData = null;
            int[] lineOrder = null;
            if (timeLine.Collapsed)
            {
                // Collapsed mode needs the helper; reaching this point without it throws.
                if (videoSegmentsHelper == null)
                {
                    //It must be created already
                    throw new Exception("Unreferenced videoSegmentsHelper found");
                }

                // Every camera's line data is refreshed before the helper groups the segments.
                foreach (CamControl cam in cams.ToArray())
                    cam.UpdateLineData();

                GroupedLineData synchCamSegments, unselectedCamSegments;
                videoSegmentsHelper.GetGroupedVideoSegments(out synchCamSegments, out unselectedCamSegments);

                // The array has two slots only when both groups exist. A single slot holds
                // whichever group exists, or an empty LineData when neither does.
                if (synchCamSegments != null && unselectedCamSegments != null)
                    lineData = new LineData[2];
                else
                    lineData = new LineData[1];

                lineOrder = new int[lineData.Length];
                int pos = 0;
                if (synchCamSegments != null)
                {
                    lineData[pos] = synchCamSegments;
                    // pos++ yields the old value, so each slot is ordered by its own index; with
                    // both groups, lineOrder ends as 0, 1.
                    lineOrder[pos] = pos++;
                }
                if (unselectedCamSegments != null)
                {
                    lineData[pos] = unselectedCamSegments;
                    lineOrder[pos] = pos++;
                }
                // pos 0 means both groups were null.
                if (pos == 0)
                {
                    lineData[0] = new LineData();
                    lineOrder[0] = 0;
                }
            }
            else
            {
                lineData = new LineData[cams.Count];
                for (int i = 0; i < cams.Count; ++i)
                {
                    // A camera with no line data gets an empty LineData so it still has a line.
                    // IsMoving is true for live cameras or for any nonzero replay speed.
                    lineData[i] = cams[i].UpdateLineData() ?? new LineData();
                    lineData[i].IsSelected = selectedCams.Contains(cams[i]);
                    lineData[i].IsMoving = cams[i].IsLiveMode || cams[i].ReplaySpeed != 0;
                }
                lineOrder = camOrderIndices.ToArray();
            }
            // Data is built even when docking is off, but it is handed to the timeline only while
            // docked.
            if (settings.lineDocked)
                timeLine.SetData(lineData, lineOrder);
        }

        public void lineRefresh_Clicked(object sender, EventArgs e)
        {
            UpdateTimeLineData();
        }

        /// <summary>
        /// Each entry holds a camera's current time and whether its replay speed is nonzero,
        /// index-aligned with cams like the line data.
        /// </summary>
        private void lineTimeTimer_Tick(object sender, EventArgs e)
        {
            UpdateTimeData[] timeData = new UpdateTimeData[cams.Count];
            for (int i = 0; i < cams.Count; ++i)
            {
                timeData[i] = new UpdateTimeData(cams[i].CurrentTime,
                                                 cams[i].ReplaySpeed != 0);
            }
            if (settings.lineDocked)
                timeLine.SetTimeData(timeData);
        }

        /// <summary>
        /// Records the marker time and raises the request flag. The jump itself happens on the next
        /// 100 ms tick, so rapid marker changes collapse into one jump to the latest time. With a
        /// ribbon but no time picker item, the time is not shown anywhere.
        /// </summary>
        private void timeLine_MarkerTimeChanged(object sender, EventArgs e)
        {
            jumpToRequestDate = timeLine.SelectedMarkerTime;
            bjumpToRequested = 1;
            if (viewRibbon != null)
            {
                if (viewRibbon.TimePickerItem != null)
                    viewRibbon.TimePickerItem.SetValue(jumpToRequestDate);
            }
            else
                pickerStrip.Control.EditValue = jumpToRequestDate;
        }

        /// <summary>
        /// While the marker is being dragged, synchronized cameras pause; on mouse up they jump to
        /// the selected marker time. The command layout is refreshed in the callback.
        /// </summary>
        private void timeLine_CurrentMarkerMoved(bool onMouseUp)
        {
            Action<CamControl> action;
            if (onMouseUp)
                action = (cam) => { cam.JumpTo(timeLine.SelectedMarkerTime, true); };
            else
                action = (cam) => { cam.Pause(); };
            AsyncInvokeForAllCamsWithoutHandling(action, SynchronizedCams, () =>
            {
                UpdateCommandLayout();
            }
            );
        }


        private void StartRequestedJumpTo()
        {
            // Replaces any running timer so that only one timer polls the request flag.
            if (tmrJumpToTimer != null)
                StopRequestedJumpTo();
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the flag
            // is read with Interlocked.
            tmrJumpToTimer = new System.Timers.Timer(100);
            tmrJumpToTimer.Elapsed += RequestedJumpToRun;
            tmrJumpToTimer.Start();
        }

        private void StopRequestedJumpTo()
        {
            if (tmrJumpToTimer != null)
            {
                tmrJumpToTimer.Stop();
                tmrJumpToTimer.Elapsed -= RequestedJumpToRun;
                tmrJumpToTimer.Dispose();
                tmrJumpToTimer = null;
            }
        }


        private void RequestedJumpToRun(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Clears the flag atomically only if it was 1, so each request is consumed by exactly
            // one tick even when ticks overlap.
            if (Interlocked.CompareExchange(ref bjumpToRequested, 0, 1) == 1)
            {
                // Copied into a local so the lambda captures this value rather than the field.
                DateTime dt = jumpToRequestDate;
                AsyncInvokeForAllCamsWithoutHandling(cam => { cam.JumpTo(dt, true); },
                    SynchronizedCams);
            }
        }

        #endregion ICamView3


        #region ISelectionMaster Members

        private void timeLine_CollapseButtonClicked(bool isCollapsed)
        {
            // isCollapsed false runs CollapseTimeLines and true runs ExpandTimeLines; the setting
            // is then read back from the timeline's actual state.
            if (isCollapsed == false)
                CollapseTimeLines(null, null);
            else
                ExpandTimeLines(null, null);
            settings.multiLineCollapsed = timeLine.Collapsed;
        }

        private void OnVolatileMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Unsubscribes itself and clears the shown flag so that the next hover can open a new
            // menu.
            if (volatileMenu != null)
                volatileMenu.Closed -= OnVolatileMenuClosed;
            volatileMenuIsShown = false;
        }

        private void timeLine_OverMarkerContextMoved(bool showContext, Point location)
        {
            // Hovering over a marker builds and shows a fresh context menu unless one is already
            // shown; leaving the marker disposes it.
            if (showContext)
            {
                if (volatileMenuIsShown)
                    return;
                volatileMenuIsShown = true;
                if (volatileMenu != null)
                    DisposeVolatileMenu();
                volatileMenu = new ContextMenuStrip();
                volatileMenu.Closed += new ToolStripDropDownClosedEventHandler(OnVolatileMenuClosed);
                CreateVolatileMenu();
                ShowVolatileMenu(timeLine, location);
            }
            else
                DisposeVolatileMenu();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // While the scenario is enabled the wheel is ignored entirely, base handler included.
            // Elsewhere it goes to the first camera in tree order under the cursor, with
            // coordinates converted to that camera, and is marked handled only when that camera
            // reports handling it.
            if (!scenario.Enabled)
            {
                Rectangle cursorBound = timeLine.Bounds;
                if (cursorBound.Contains(e.Location))
                {
                    if (timeLine.IsVisible)
                    {
                        // Zooms around the cursor's fraction of the view width, by 0.8 for a
                        // negative delta and 1.25 otherwise. Example: e.X 300 in a 1200-pixel view
                        // centers the zoom at 0.25.
                        timeLine.CenterZoom(e.X / (double)Width, e.Delta < 0 ? 0.8 : 1.25);
                        if (e is HandledMouseEventArgs args)
                            args.Handled = true;
                    }
                }
                else
                {
                    Point posToScreen = PointToScreen(e.Location);
                    foreach (CamControl camControl in aaTree.OrderedControls)
                    {
                        if (camControl.RectangleToScreen(camControl.ClientRectangle).Contains(posToScreen))
                        {
                            Point posToControl = camControl.PointToClient(posToScreen);
                            if (!camControl.HandleMouseWheel(new MouseEventArgs(e.Button, e.Clicks, posToControl.X, posToControl.Y, e.Delta)))
                                break;
                            if (e is HandledMouseEventArgs args)
                                args.Handled = true;
                            break;
                        }
                    }
                }

                base.OnMouseWheel(e);
            }
        }

        private void OnVideoSegmentsChanged(object sender, EventArgs e)
        {
            // Skipped once the view is disposed, since UpdateTimeLineData may Invoke on this
            // control.
            if (!this.IsDisposed)
                UpdateTimeLineData();
        }

        public void SetVideoSegmentsUpdateState(bool isFreezed)
        {
            if (_videoSegmentsWorker != null)
                _videoSegmentsWorker.FreezeDiagnosticsThread = isFreezed;
        }

        #region Selectionmaster

        private void CameraSelectionChanged(int camindex)
        {
            // Out-of-range indices are ignored. Otherwise the camera's leaf becomes the tree
            // selection, and when the select-all toggle is checked its click handler runs as well.
            if (cams != null && cams.Count > camindex)
            {
                AALeaf leaf = aaTree.GetLeafFromContol(cams[camindex]);
                if (leaf != null)
                {
                    aaTree.ChangeSelection(leaf);
                }
                if (ToggleButtonIsChecked(btnSelectAll, viewRibbon != null ? viewRibbon.ForceSelectItem : null))
                    BtnSelectAll_Click(null, null);
            }
        }

        private void UpdateTimeLineMode()
        {
            if (timeLine != null)
                timeLine.IsLiveMode = cams.All(c => c.IsLiveMode);
        }
        #endregion Selectionmaster
        #endregion

        private void timeline_OnMarkedRegionVisibilityChanged(bool isVisible)
        {
            if (viewRibbon != null)
            {
                if (isVisible)
                    viewRibbon.ShowMarkersTab();
                else
                    viewRibbon.HideMarkersTab();
            }
        }

        private void timeline_OnPanMarkedRange(object sender, EventArgs e)
        {
            if (viewRibbon != null)
                viewRibbon.ShowMarkersTab();
        }

        private void timeLine_OnHeightChanged(object sender, EventArgs e)
        {
            DoLayout();
        }

        public event EventHandler BeginDrag;

        public event EventHandler EndDrag;

        public void Freeze()
        {
            // Freezes the synchronized and unselected cameras, while Resume unfreezes every frozen
            // camera in cams, whatever group it is in.
            List<CamControl> camsToFreeze = new List<CamControl>(SynchronizedCams);
            camsToFreeze.AddRange(UnselectedCams);
            foreach (CamControl cam in camsToFreeze)
                cam.Freeze = true;
        }

        public void Resume()
        {
            foreach (CamControl cam in cams.Where(c => c.Freeze))
                cam.Freeze = false;
        }

        public void SetLogin(string server, string username, string password)
        {
            OnLoginChanged(this, new CCLoginEventArgs(server, username, password, true));
        }

        public void SetLogin(string server, LoginData logindata)
        {
            if (CheckPlayerVersion(new Version(4, 0, 0, 0)))
            {
                SetLoginData(server, logindata);
                return;
            }
            string username = string.Empty;
            string password = string.Empty;
            if (logindata != null)
            {
                username = logindata.UserName;
                password = logindata.Pwd;
            }
            SetLogin(server, username, password);
        }

        private void SetLoginData(string server, LoginData logindata)
        {
            OnLoginChanged(this, new CCLoginEventArgs(server, logindata));
        }

        public void SetLoginChangeHandleState(bool bHandleLogin)
        {
            // When false, OnUsersCacheUpdated returns without touching any camera's login.
            _handleLoginChange = bHandleLogin;
        }

        public object ExecuteCommand(ICamView3Commands cmd, object args)
        {
            object result = null;
            // Only LiveAll is handled and result is always null. A boolean true turns live on;
            // anything else toggles, setting live to the opposite of the toggle's checked state.
            // Example: false with the toggle checked gives live false.
            if (cmd == ICamView3Commands.LiveAll)
            {
                bool live = args is bool && (bool)args;
                if (!live)
                    live = !ToggleButtonIsChecked(btnLiveAll, viewRibbon != null ? viewRibbon.LiveAllItem : null);
                ChangeLiveAll(live);
            }
            return result;
        }

        public ICamControl GetFirstCameraControl()
        {
            ObservableCollection<CamControl> camList = cams;
            if (camList == null)
                return null;
            return camList.FirstOrDefault();
        }

        public void OnLoginChanged(object sender, CCLoginEventArgs e)
        {
            // Every login change, whether from a camera or from SetLogin, goes into UsersCache;
            // OnUsersCacheUpdated is the handler that pushes a login to the other cameras.
            UsersCache.UpdateCache(sender, e);
        }

        private void OnUsersCacheUpdated(object sender, CCLoginEventArgs e)
        {
            // Runs on the UI thread. Every camera except the sender whose server matches
            // case-insensitively takes the cached entry's login data when it is a
            // UserCacheEntryEx, and otherwise the event's user name and password.
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<object, CCLoginEventArgs>(OnUsersCacheUpdated), sender, e);
                }
                catch (Exception ex)
                {
                    qualeliaLogger.Log(ex, "CamView OnUsersCacheUpdated");
                }
                return;
            }
            if (!_handleLoginChange)
                return;

            foreach (CamControl cam in cams)
            {
                if (cam != sender && string.Compare(cam.Server, e.Server, true) == 0)
                {
                    UserCacheEntryEx user = UsersCache.GetUser(e.Server) as UserCacheEntryEx;
                    if (user == null)
                        cam.SetLogin(e.UserName, e.Password);
                    else
                        cam.SetLogin(user.GetLoginData());
                }
            }
        }

        public bool SupportsJoystick
        {
            get
            {
                // True if any camera supports PTZ, false when there are no cameras.
                foreach (CamControl cam in cams)
                    if (cam.PtzSupported)
                        return true;
                return false;
            }
        }

        public bool JoystickActive
        {
            get
            {
                foreach (CamControl cam in cams)
                    if (cam.JoystickActive)
                        return true;
                return false;
            }
        }

        public void SetJoystickActive(bool bActive, bool bActivateLast)
        {
            // Activation leaves the choice of camera to SelectCameraForJoystick with the inverse
            // of bActivateLast; deactivation clears the joystick on every camera.
            if (bActive)
                SelectCameraForJoystick(!bActivateLast);
            else
            {
                foreach (var camvar in cams)
                    camvar.JoystickActive = false;
            }
        }

        private void OnSelectCameraForJoystick(bool bNextCam)
        {
            SelectCameraForJoystick(bNextCam);
        }
    }
}
