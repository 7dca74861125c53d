/*
 * Hosts a set of camera controls together with an order tree, a timeline and either a ribbon or a
 * toolbar of commands, and drives live and replay viewing through them. The constructor creates
 * the camera collections, the timers and the scenario player, and subscribes this view to
 * timeline, tree and static user-cache events. InitCamviewCommands picks the ribbon when the host
 * supplies one and otherwise builds a local ToolStrip. Camera events feed back into the command
 * layout, the timeline and the per-camera line data. Dispose undoes this wiring and disposes owned
 * cameras and timers, bracketed by the delay provider's BeginRemoveReferences and
 * EndRemoveReferences calls.
 */
using System;

using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Runtime.ExceptionServices;

using qualelia.Client.View;
using qualelia.CaptureCAM;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.View.Utility;
using DevExpress.LookAndFeel;

namespace qualelia.View.velveNor
{
	#region CamView class

	/// <summary>
	/// Summary description for CamView.
	/// </summary>
	[ToolboxItem(false)]
    internal partial class CamView : Control, ICamView5, ICamView4, ICamView3, ICamView2, ICamView, IView, IViewWithProperties2, IViewWithProperties, IPrintable, IJoystickView, ICommandableView
	{
        private DateTime jumpToRequestDate = DateTime.MinValue;

        /// <summary>
        /// Set to a fresh Guid in the constructor; in this code it tags the creation and disposal
        /// debug log lines, so both messages for one instance can be matched.
        /// </summary>
        public Guid camViewId;
        private bool _handleLoginChange = true;

        #region CONSTRUCTORS & DESTRUCTORS
        /// <summary>
        /// Order matters here: settings must exist before the scenario timer and the timeline read
        /// from it, and InitTree must run before aaTree is added to Controls. If
        /// InitVideoSegmentsWorker throws, construction fails part way through, after the static
        /// UsersCache subscription has already been made.
        /// </summary>
        public CamView(IViewHost host, HostType hostType)
        {
            camViewId = Guid.NewGuid();
            qualeliaLogger.DebugFormat("CREATING CAMVIEW with id {0}", camViewId);

            this.host = host;
            this.hostType = hostType;

            // UsersCacheUpdated is a static event, so this subscription keeps the view reachable
            // until Dispose removes the handler.
            UsersCache.UsersCacheUpdated += OnUsersCacheUpdated;

            // The settings are newly constructed, so every value read from them below, such as
            // ruleDelay and anchorMarkers, is a default from CamViewSettings.
            settings = new CamViewSettings();
            provider = new DelayProvider(host);

            camViewMonitor = new CamViewMonitor(this);
      
			// The handler is attached before any camera is added, so every addition goes through
			// OnCamCollectionChanged.
			cams = new ObservableCollection<CamControl>();
            cams.CollectionChanged += OnCamCollectionChanged;

            // The capacity of 4 is only a starting size; the list grows as needed.
            camOrderIndices = new List<int>(4);

			// Holds a subset of the cameras in cams and does not own them; Dispose detaches its
			// handler but disposes no camera through it.
			selectedCams = new ObservableCollection<CamControl>();
			selectedCams.CollectionChanged += OnSelectedCamCollectionChanged;

            scenario = new ScenarioPlayer(this, host);
            scenario.RulesCollectionChanged += ScenarioRulesCollectionChanged;


            //scenario timer
            scenarioTimer = new System.Windows.Forms.Timer();
            // The interval is set here, but the timer is not started in the constructor.
            scenarioTimer.Interval = settings.ruleDelay;
            scenarioTimer.Tick += scenarioTimerTick;

            //back-to-live timer
            backToLiveTimer = new System.Windows.Forms.Timer();
            // Created stopped; it ticks once per second only after something calls Start.
            backToLiveTimer.Interval = 1000;
            backToLiveTimer.Tick += backToLiveTimer_Tick;
            backToLiveList = new List<int>(4);

            InitTree();
            InitCamviewCommands();
            videoSegmentsHelper = new VideoSegmentsHelper(this);



            // The timeline starts hidden. Its key, mouse and marker events are routed to this
            // view's handlers, and Dispose detaches each of them before disposing the timeline.
            timeLine = new TimeLine();
            timeLine.ContinuousMarkerChange = true;
			timeLine.IsVisible = false;
			timeLine.AnchorMarkers = settings.anchorMarkers;

            // The same child key and mouse handlers are shared by the timeline, the tree, the
            // toolbar and each camera, so input is handled in one place.
            timeLine.KeyUp += OnChildKeyUp;
            timeLine.KeyDown += OnChildKeyDown;
            timeLine.MouseUp += OnChildMouseUp;
            timeLine.MarkerChanged += timeLine_MarkerTimeChanged;
            timeLine.CurrentMarkerMoved += timeLine_CurrentMarkerMoved;
            timeLine.OnMarkedRegionVisibilityChanged += timeline_OnMarkedRegionVisibilityChanged;
            timeLine.OnPanMarkedRange += timeline_OnPanMarkedRange;
            timeLine.CollapseButtonClicked += timeLine_CollapseButtonClicked;
            timeLine.SelectionChanged += CameraSelectionChanged;
            timeLine.OverMarkerContextMoved += timeLine_OverMarkerContextMoved;
            timeLine.OnHeightChanged += timeLine_OnHeightChanged;

			// A half-second UI timer, created stopped; Dispose detaches its handler and disposes
			// it.
			lineTimeTimer = new System.Windows.Forms.Timer();
            lineTimeTimer.Interval = 500;
            lineTimeTimer.Tick += lineTimeTimer_Tick;

            // These are added after the toolbar, which InitCamviewCommands has already put into
            // Controls in toolbar mode.
            this.Controls.Add(timeLine);
            this.Controls.Add(aaTree);

            InitVideoSegmentsWorker();

            MinimumSize = new Size(150, 150);

            // A System.Threading.Timer whose first callback comes after 10 seconds and then every
            // 5 seconds. The callback runs on a thread-pool thread, not the UI thread.
            recordingModeUpdateTimer = new System.Threading.Timer(OnRecordingModeTimer, null, 10000, 5000);

            InitAxisControlBoard();

            // Started right away and polled once per second; it only acts when auto-live mode and
            // an idle limit are set.
            idleTimer = new System.Windows.Forms.Timer();
            idleTimer.Interval = 1000;
            idleTimer.Tick += idleTimer_Tick;
            idleTimer.Start();
        }

        /// <summary>
        /// Example: with maxIdleTimeSec = 60 and 61 idle seconds, 60 &lt; 61 holds, and
        /// ChangeLiveAll(true) runs if at least one camera is not live. At exactly 60 seconds
        /// nothing happens, and a limit of 0 turns the feature off. Once every camera is live,
        /// later ticks do nothing until one leaves live mode.
        /// </summary>
        private void idleTimer_Tick(object sender, EventArgs e)
        {
            if (settings.autoLiveMode
                && settings.maxIdleTimeSec > 0 && settings.maxIdleTimeSec < IdleTimer.GetIdleSeconds())
            {
                if (cams.Any(cam => !cam.IsLiveMode))
                {
                    ChangeLiveAll(true);
                }
            }
        }
		#endregion

		#region Tree member block

		/// <summary>
		/// Each handler attached here is removed again in UnloadTree, so the two lists must be kept
		/// in step when either one changes.
		/// </summary>
		private void InitTree()
		{
			aaTree = new AATreeControl();
			aaTree.BackColor = Color.LightGray;
			aaTree.MinimumSize = new Size(100,100);
			aaTree.MouseUp += OnChildMouseUp;
            aaTree.DragLeave += aaTree_DragLeave;
            aaTree.DragDrop += aaTree_DragDrop;
            aaTree.DragEnter += aaTree_DragEnter;
            aaTree.LeafMoved += aaTree_OrderChanged;
            aaTree.ExternalSideDrop += aaTree_DragSideDrop;
			aaTree.SelectionChanged += aaTree_SelectionChanged;
            
		}
		#endregion

        #region initialize commands
        /// <summary>
        /// Asks the host for a ribbon provider through IViewHost3.GetService. If the host is not an
        /// IViewHost3, has no provider, the provider reports no ribbon, or the lookup throws,
        /// viewRibbon is set to null and the local toolbar is built instead. The local named
        /// provider hides the DelayProvider field of the same name inside this method.
        /// </summary>
        private void InitCamviewCommands()
        {
            try
            {
                //getting service providing camview ribbon, could implement on mainform or in a plugin
                var host3 = host as IViewHost3;
                ICamViewRibbonProvider provider = null;
                if (host3 != null)
                {
                    provider = host3.GetService(typeof(ICamViewRibbonProvider)) as ICamViewRibbonProvider;
                }
						
                if (provider != null && provider.ProvidesRibbon)
                {
                    InitCamviewRibbon(provider);
                    // This return is what stops the toolbar from also being built once the ribbon
                    // has been set up.
                    return;
                }
            }
            catch(Exception ex)
            {
                qualeliaLogger.Log(ex, "CamView InitCamviewCommands");
            }

            viewRibbon = null;
            InitCamviewToolbar();
        }

        /// <summary>
        /// Creates every toolbar button and adds them in the order of the items array, which sets
        /// their order from left to right. The strip is docked nowhere and sits at the top-left
        /// corner, so its placement depends on the layout code.
        /// </summary>
        private void InitCamviewToolbar()
        {
            viewtoolBar = new ToolStrip();
            viewtoolBar.AutoSize = false;
            viewtoolBar.BackColor = Color.White;
            viewtoolBar.Dock = DockStyle.None;
            viewtoolBar.Location = new Point(0, 0);

            viewtoolBar.GripStyle = ToolStripGripStyle.Hidden;
            viewtoolBar.Renderer = new CamviewToolstripRenderer();
            
            viewtoolBar.MouseUp += OnChildMouseUp;

            // Each button gets its text, a small image and a click handler; with an Image display
            // style, the text is not drawn.
            btnLiveAll = new ToolStripButton(Properties.Resources.ShowLive, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.LiveCam), BtnLiveAll_Click);
            btnLiveAll.DisplayStyle = ToolStripItemDisplayStyle.Image;

            var sep = new ToolStripSeparator();
            
            btnSelectAll = new ToolStripButton(Properties.Resources.SelectAll, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SelectAll), BtnSelectAll_Click);
            btnSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            
            btnZoomOut = new ToolStripButton(Properties.Resources.ZoomOut, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomOut), BtnZoomOut_Click);
            btnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            
            btnRemoveCams = new ToolStripButton(Properties.Resources.DeleteCamFromView, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.RemoveCam), BtnRemoveCams_Click);
            btnRemoveCams.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnSetCamsLive = new ToolStripButton(Properties.Resources.SetCamsLive, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SetCamsLive), BtnSetCamsLive_Click);
            btnSetCamsLive.DisplayStyle = ToolStripItemDisplayStyle.Image;

            pickerStrip = new TimePickerStrip();
            pickerStrip.Control.ValueChanged += pickerStrip_ValueUpdated;

            sepActionsReplay = new ToolStripSeparator();
            
            btnPlay = new ToolStripButton(Properties.Resources.ReplayStart, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Replay), BtnStartPauseReplay_Click);
            btnPlay.DisplayStyle = ToolStripItemDisplayStyle.Image;

			// The drop-down is wrapped in a ToolbarDropdownButton so btnDropdownSelectMaster has
			// the same IDynamicDropDownCommander type as in ribbon mode. The zoom-out and rotate
			// commanders are not set on this path.
			btnSelectMaster = new ToolStripDropDownButton(Properties.Resources.SelectMasterCam, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SelectMasterCamera));
			btnSelectMaster.DisplayStyle = ToolStripItemDisplayStyle.Image;
		
			btnDropdownSelectMaster = new ToolbarDropdownButton(btnSelectMaster, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SelectMasterCamera), null);
    
            btnDockTimeline = new ToolStripButton(Properties.Resources.ShowTimeline, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.Timeline), OnLineDockChanged);
            btnDockTimeline.DisplayStyle = ToolStripItemDisplayStyle.Image;
            
            // These repeat buttons take their image, text and click handler through InitButton
            // rather than through a constructor.
            btnPrevImage = new SpeedRepeatButton();
            btnPrevImage.InitButton(CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.PreviousImage), Properties.Resources.PrevImage, BtnPrevImageClicked);

            btnNextImage = new SpeedRepeatButton();
            btnNextImage.InitButton(CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.NextImage), Properties.Resources.NextImage, BtnNextImageClicked);

            speedStrip = new SpeedSliderStrip();
            speedStrip.Control.OnSpeedChanged += SpeedStripControl_SpeedChanged;
            speedStrip.Control.KeyDown += OnChildKeyDown;
            speedStrip.Control.KeyUp += OnChildKeyUp;
            speedStrip.ToolTipText = Properties.Resources.ToolBarSpeed_ToolTip;


            // Start and stop share one click handler, so BtnScenario_Click has to tell them apart
            // by its sender.
            btnScenarioStart = new ToolStripButton(Properties.Resources.ScenarioEnable, Properties.Resources.img_scenario_enable, BtnScenario_Click);
            btnScenarioStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnScenarioStop = new ToolStripButton(Properties.Resources.ScenarioDisable, Properties.Resources.img_scenario_disable, BtnScenario_Click);
            btnScenarioStop.DisplayStyle = ToolStripItemDisplayStyle.Image;

            sepScenario = new ToolStripSeparator();


            var items = new ToolStripItem[]
            {
                btnScenarioStart,
                btnScenarioStop,
                sepScenario,
                btnLiveAll,
                sep,
                btnSelectAll,
                btnSetCamsLive,
                btnRemoveCams,
                btnDockTimeline,
                pickerStrip,
                btnZoomOut,
                sepActionsReplay,
                btnPlay,
                btnSelectMaster,
                btnPrevImage,
                btnNextImage,
                speedStrip,
            };

            viewtoolBar.Items.AddRange(items);
            // Layout runs before the minimum size is taken, so viewtoolBar.Width is the width
            // after layout.
            UpdateCommandLayout();
            // The minimum height is set to the height of the tallest item, so no item is clipped
            // vertically.
            viewtoolBar.MinimumSize = new Size(viewtoolBar.Width, items.Max(it => it.Height));

            Controls.Add(viewtoolBar);
        }


        /// <summary>
        /// Binds this view to the ribbon from CamviewRibbon.CreateOrGet and fills its zoom-out and
        /// rotate drop-downs. AttachToEvents is paired with DetachFromEvents in Dispose. Any
        /// exception logs, clears viewRibbon and falls back to the toolbar.
        /// </summary>
        private void InitCamviewRibbon(ICamViewRibbonProvider provider)
        {
            try
            {
                // InitializeComponent is called only on this ribbon path, not when the toolbar is
                // used.
                InitializeComponent();
                viewRibbon = CamviewRibbon.CreateOrGet(provider, CamviewRibbonButtonImages.SmallImages, CamviewRibbonButtonImages.LargeImages);
                btnDropdownSelectMaster = viewRibbon.SelectMasterCamItem as IDynamicDropDownCommander;
                btnDropdownZoomOut = viewRibbon.ZoomoutItem as IDynamicDropDownCommander;

                viewRibbon.AttachToEvents(this);


                var selectedZoomOutItems = new List<DynamicDropDownItem>();

                // The single zoom-out entry can be selected but starts unmarked, and it runs
                // BtnZoomOutAll_Click.
                var ddi = new DynamicDropDownItem(new object(), 1027, Properties.Resources.ZoomOutAll, BtnZoomOutAll_Click);
                ddi.CanBeSelected = true;
                ddi.MarkAsSelected = false;
                selectedZoomOutItems.Add(ddi);

                btnDropdownZoomOut.ApplyItems(selectedZoomOutItems.ToArray());

                //rotation drow down menu
                var itemsRotation = new DynamicDropDownItem[]
                {
                    new DynamicDropDownItem((int) 0,   1041, Properties.Resources.Rotate_0,   btnRotate_Click, CamviewRibbonButtonImageIndex.Rotate0)
                                { CanBeSelected = true, MarkAsSelected = false},
                    new DynamicDropDownItem((int) 90,  1042, Properties.Resources.Rotate_90,  btnRotate_Click, CamviewRibbonButtonImageIndex.Rotate90)
                                { CanBeSelected = true, MarkAsSelected = false},
                    new DynamicDropDownItem((int) 180, 1043, Properties.Resources.Rotate_180, btnRotate_Click, CamviewRibbonButtonImageIndex.Rotate180)
                                { CanBeSelected = true, MarkAsSelected = false},
                    new DynamicDropDownItem((int) 270, 1044, Properties.Resources.Rotate_270, btnRotate_Click, CamviewRibbonButtonImageIndex.Rotate270)
                                { CanBeSelected = true, MarkAsSelected = false},

                };

                btnRotate = viewRibbon.RotateItem as IDynamicDropDownCommander;
                btnRotate.ApplyItems(itemsRotation);
            }
            catch(Exception ex)
            {
                qualeliaLogger.Log(ex, "CamView InitCamviewRibbon");
                viewRibbon = null;
                InitCamviewToolbar();
            }

            // These lines run whether the ribbon succeeded or not, so both scenario button fields
            // are non-null when this method returns.
            btnScenarioStart = new ToolStripButton(Properties.Resources.ScenarioEnable, Properties.Resources.img_scenario_enable, BtnScenario_Click);
            btnScenarioStop = new ToolStripButton(Properties.Resources.ScenarioDisable, Properties.Resources.img_scenario_disable, BtnScenario_Click);
        }

        #endregion

        /// <summary>
        /// GetOrCreate returns null while the shared helper is being disposed. Throwing here aborts
        /// the CamView constructor, so no view exists without a worker.
        /// </summary>
        private void InitVideoSegmentsWorker()
        {
            _videoSegmentsWorker = CamDiagnosticsHelper.GetOrCreate();
            if (_videoSegmentsWorker == null)
                throw new Exception("Could not create CamDiagnosticsHelper: singleton object is busy disposing");
        }

        #region DISPOSE

        /// <summary>
        /// Menus, the delay provider bracket, the tree handlers and the monitor are handled whether
        /// or not disposing is true. Managed children are released only when it is true.
        /// BeginRemoveReferences comes before all camera and timer teardown, and
        /// EndRemoveReferences comes after it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            qualeliaLogger.DebugFormat("DISPOSING THE CAMVIEW with id {0}", camViewId);
            if (menu != null)
            {
                menu.Dispose();
                menu = null;
            }
            DisposeVolatileMenu();

            if (provider != null)
            {
                provider.BeginRemoveReferences();
            }

            if (disposing)
            {
                if (videoSegmentsHelper != null)
                {
                    videoSegmentsHelper.Dispose();
                    videoSegmentsHelper = null;
                }

                if (selectedCams != null)
                {
                    // Only the handler is detached; the selected cameras are also in cams and are
                    // disposed through that list.
                    selectedCams.CollectionChanged -= OnSelectedCamCollectionChanged;
                }

                if (cams != null)
                {
                    // The handler is removed first so the DisposeCam loop and Clear below do not
                    // raise OnCamCollectionChanged.
                    cams.CollectionChanged -= OnCamCollectionChanged;
                    foreach (var item in cams)
                    {
                        DisposeCam(item);
                    }
                    cams.Clear();
                }

                if (scenarioNewCams != null)
                {
                    // DisposeCam skips null and already disposed cameras, so a camera that is in
                    // both this array and cams is disposed only once.
                    for (int i = 0; i < scenarioNewCams.Length; i++)
                    {
                        DisposeCam(scenarioNewCams[i]);
                        scenarioNewCams[i] = null;
                    }
                    scenarioNewCams = null;
                }
                
                if (axisCtrlBrd != null)
                {
                    axisCtrlBrd.DisposeCamView(this);
                }

                if (viewRibbon != null)
                {
                    viewRibbon.DetachFromEvents(this);
                }

                if (timeLine != null)
                {
                    timeLine.KeyUp -= OnChildKeyUp;
                    timeLine.KeyDown -= OnChildKeyDown;
                    timeLine.MouseUp -= OnChildMouseUp;
                    timeLine.MarkerChanged -= timeLine_MarkerTimeChanged;
                    timeLine.CurrentMarkerMoved -= timeLine_CurrentMarkerMoved;
                    timeLine.CollapseButtonClicked -= timeLine_CollapseButtonClicked;
                    timeLine.SelectionChanged -= CameraSelectionChanged;                    
                    timeLine.OnMarkedRegionVisibilityChanged -= timeline_OnMarkedRegionVisibilityChanged;
                    timeLine.OnPanMarkedRange -= timeline_OnPanMarkedRange;
                    timeLine.OverMarkerContextMoved -= timeLine_OverMarkerContextMoved;
                    timeLine.OnHeightChanged -= timeLine_OnHeightChanged;
                    timeLine.Dispose();
                }

                if (speedStrip != null)
                {
                    speedStrip.Control.OnSpeedChanged -= SpeedStripControl_SpeedChanged;
                    speedStrip.Dispose();
                }

                if (btnNextImage != null)
                {
                    btnNextImage.Dispose();
                }
                
                if (btnPrevImage != null)
                {
                    btnPrevImage.Dispose();
                }


                if (_videoSegmentsWorker != null)
                {                   
                    _videoSegmentsWorker.Dispose();                    
                }

                // Removing the static subscription lets the view be collected once the form drops
                // it.
                UsersCache.UsersCacheUpdated -= OnUsersCacheUpdated;

                if (scenarioTimer != null)
                {
                    scenarioTimer.Tick -= scenarioTimerTick;
                    scenarioTimer.Dispose();
                    scenarioTimer = null;
                }

                if (scenario != null)
                {
                    scenario.RulesCollectionChanged -= ScenarioRulesCollectionChanged;
                    scenario.Dispose();                   
                }

                if (lineTimeTimer != null)
                {
                    lineTimeTimer.Tick -= lineTimeTimer_Tick;
                    lineTimeTimer.Dispose();
                    lineTimeTimer = null;
                }

                // The Elapsed handler is detached before Dispose so no new callback reaches this
                // view.
                if (tmrJumpToTimer != null)
                {
                    tmrJumpToTimer.Elapsed -= RequestedJumpToRun;                    
                    tmrJumpToTimer.Dispose();
                    tmrJumpToTimer = null;
                }

                if (recordingModeUpdateTimer != null)
                {
                    recordingModeUpdateTimer.Dispose();
                }
                // Set to null either way, so the field is null after Dispose even if it was never
                // created.
                recordingModeUpdateTimer = null;

                if (backToLiveTimer != null)
                {
                    backToLiveTimer.Tick -= backToLiveTimer_Tick;
                    backToLiveTimer.Dispose();
                    backToLiveTimer = null;
                }

                if (idleTimer != null)
                {
                    idleTimer.Tick -= idleTimer_Tick;
                    idleTimer.Dispose();
                    idleTimer = null;
                }
            }

            if (provider != null)
            {
                provider.EndRemoveReferences();
            }
            
            UnloadTree();

            camViewMonitor.Dispose();
			
			base.Dispose(disposing);
		}

        /// <summary>
        /// Returns at once for null or already disposed controls, which makes repeated calls
        /// harmless. The camera's player is removed from the segments worker before the handlers
        /// are detached and the control is disposed.
        /// </summary>
        private void DisposeCam(CamControl c)
        {
            if (c == null || c.IsDisposed)
                return;

            if (_videoSegmentsWorker != null)
            {
                _videoSegmentsWorker.RemovePlayer(c.QualeliaPlayer);
            }

            c.OnSelectCameraForJoystick    -= OnSelectCameraForJoystick;
            c.VideoSegmentsChanged         -= OnVideoSegmentsChanged;
            c.StateChanged                 -= OnCamStateChanged;
            c.CamPlayerModeChanged         -= OnCamPlayerModeChanged;
            c.InternalZoomChanged          -= OnCamZoomChanged;
            c.MouseUp                      -= OnChildMouseUp;
            c.KeyDown                      -= OnChildKeyDown;
            c.KeyUp              -= OnChildKeyUp;
            c.LoginChanged       -= OnLoginChanged;

            c.EosReached         -= OnEosReached;

            c.Dispose();
        }

		/// <summary>
		/// Mirrors InitTree handler for handler. It does not dispose the tree itself, which stays
		/// in Controls.
		/// </summary>
		private void UnloadTree()
		{
			aaTree.MouseUp -= OnChildMouseUp;
            aaTree.DragLeave -= aaTree_DragLeave;
            aaTree.DragDrop -= aaTree_DragDrop;
            aaTree.DragEnter -= aaTree_DragEnter;
            aaTree.LeafMoved -= aaTree_OrderChanged;
            aaTree.ExternalSideDrop -= aaTree_DragSideDrop;
			aaTree.SelectionChanged -= aaTree_SelectionChanged;
		}

        /// <summary>
        /// The flag is set after the base call, so it is true only once the handle exists and base
        /// processing has finished.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            bIsHandleCreated = true;
        }

		#endregion
         
        #region event handlers

        /// <summary>
        /// Busy states are ignored. The command layout is refreshed only when the camera is
        /// selected, and the new state and replay speed are always passed to the camera's LineData
        /// when it has one.
        /// </summary>
        private void OnCamStateChanged(CamControl sender)
        {
            if (sender == null || sender.State == CamState.Busy)
                return;
            if (selectedCams.Contains(sender))
            {
                UpdateCommandLayout();
            }
            
            LineData ld = sender.LineData;
            if (ld != null)
            {
                ld.ControlStateChanged(sender.State, sender.ReplaySpeed);
            }

			qualeliaLogger.DebugFormat("({0}) -> OnCamStateChanged : {1}", sender.CameraName, sender.State);
        }

        /// <summary>
        /// The isLive argument is not read; the timeline mode is recomputed by UpdateTimeLineMode.
        /// </summary>
        private void OnCamPlayerModeChanged(CamControl sender, bool isLive)
        {
            if(sender == null)
                return;

            UpdateTimeLineMode();
        }

        /// <summary>
        /// Calls from other threads are sent to the UI thread with a synchronous Invoke; if Invoke
        /// throws, for example when there is no handle, the error is logged and dropped. On the UI
        /// thread, zoom-out is enabled only when the zoomed camera is selected.
        /// </summary>
        private void OnCamZoomChanged(CamControl sender)
        {
            if(InvokeRequired)
            {
                try
                {
                    Invoke(new Action<CamControl>(OnCamZoomChanged), sender);
                }
                catch(Exception ex)
                {
                    qualeliaLogger.Log(ex, "CamView OnCamZoomChanged");
                }
                return;
            }

            if (sender == null)
                return;
            if (selectedCams.Contains(sender))
            {
                // Passes the ribbon item only in ribbon mode and null otherwise, so SetItemEnabled
                // can handle either command surface.
                SetItemEnabled(btnZoomOut, viewRibbon == null ? null : viewRibbon.ZoomoutItem, true);
            }            
        }


        /// <summary>
        /// Only the replay master moving forward can trigger a switch to live. Example: the master
        /// reaching the end at speed 1.0 with switchToLiveOnEos set forces all synchronized cameras
        /// live. At speed -1.0 or 0 the method returns without changing anything.
        /// </summary>
        void OnEosReached(CamControl sender)
        {
            if (sender == null) return;
            if (sender != replayMaster) return;
            if (sender.ReplaySpeed <= 0) return; //meaning it's reverse playing
            if (!settings.switchToLiveOnEos) return;

            //lets go live
            ForceLive(SynchronizedCams);
        }

        #endregion

        //fields
        #region FIELDS
        private IViewHost host;
        private HostType hostType;
        /// <summary>
        /// BeginRemoveReferences and EndRemoveReferences on this provider bracket the whole of
        /// Dispose.
        /// </summary>
        private DelayProvider provider;

        private ToolStrip viewtoolBar;
        private ToolStripButton btnLiveAll;
        private ToolStripButton btnZoomOut;
        private ToolStripButton btnSelectAll;
        private ToolStripButton btnRemoveCams;
        private ToolStripButton btnSetCamsLive;
        private ToolStripButton btnPlay;
        private ToolStripButton btnDockTimeline;
        private ToolStripDropDownButton btnSelectMaster;
        private ToolStripSeparator sepActionsReplay;
        private ToolStripSeparator sepScenario;
        private ToolStripButton btnScenarioStart;
        private ToolStripButton btnScenarioStop;
        private SpeedRepeatButton btnPrevImage;
        private SpeedRepeatButton btnNextImage;
        /// <summary>
        /// In toolbar mode only the select-master commander is assigned; in ribbon mode all three
        /// come from the ribbon.
        /// </summary>
        private IDynamicDropDownCommander btnDropdownSelectMaster;
        private IDynamicDropDownCommander btnDropdownZoomOut;
        private IDynamicDropDownCommander btnRotate;
        private SpeedSliderStrip speedStrip;
        private TimePickerStrip pickerStrip;
        private AATreeControl aaTree;
        private TimeLine timeLine;
        private System.Windows.Forms.Timer lineTimeTimer;
        /// <summary>
        /// A System.Timers.Timer, so its Elapsed handler, RequestedJumpToRun, runs on a thread-pool
        /// thread rather than the UI thread.
        /// </summary>
        private System.Timers.Timer tmrJumpToTimer;

        ///contains all the cams; this element owns all cams, and must be disposed if performing a full clean (host windows close)
        private ObservableCollection<CamControl> cams;  
        ///keeps camera order
        private List<int> camOrderIndices;
        ///contains only the selected cams; it must be used only for controlling stuff, control must not be disposed by this element (doesn't own the cams)
        /// actually, cams from here are part of the _cams collection, so no need to dispose them twice         
        private ObservableCollection<CamControl> selectedCams;  

		private ScenarioPlayer scenario;

		//store the view settings here
        private CamViewSettings settings;

        private CancellationTokenSource ctsPanicOnSilent = null;


        private int bjumpToRequested = 0;

        ///cam diagnostics helper, used to get videosegments, when a camera is selected
        private CamDiagnosticsHelper _videoSegmentsWorker;

        /// <summary>
        /// DateTime ticks are 100 nanoseconds, so one second is 10,000,000 ticks and one minute is
        /// 600,000,000.
        /// </summary>
        const long OneMinuteTicks = 10000000L * 60L;

        private const int maxChars_SelectMasterCaption = 25;

        private CamViewMonitor camViewMonitor;
        private System.Windows.Forms.Timer idleTimer;
        /// <summary>
        /// Callbacks come from the thread pool and can still run briefly after Dispose begins.
        /// </summary>
        private System.Threading.Timer recordingModeUpdateTimer;

        private ScenarioConstructionStates scenarioState;
        private System.Windows.Forms.Timer scenarioTimer;
        private System.Windows.Forms.Timer backToLiveTimer;
        private List<int> backToLiveList;
        private List<int> scenarioNoJump;
        private Rule scenarioRule;
        private bool[] scenarioAtTimer;
        /// <summary>
        /// Disposed camera by camera in Dispose, with each slot set to null before the array itself
        /// is released.
        /// </summary>
        private CamControl[] scenarioNewCams;
        private List<CamControl> scenarioOldCams;

        private CamControl sendCam;
        private ContextMenuStrip menu;
        private ContextMenuStrip volatileMenu;
        private DateTime begin;
        private DateTime end;
        private bool volatileMenuIsShown;

        private IViewLayoutManager layoutMgr;
        private IHostCommand hostCommandObj;
        private bool bHostCommandObjQueried;
        private Dictionary<Guid, string> layouts;

        private TimeSpan spanKeyDown;
        private TimeSpan spanKeyDownLimit;
        /// <summary>
        /// The key-down time starts at now, the camera key-down time at MaxValue and the global
        /// timer at MinValue, so any real time compares later than the global timer and earlier
        /// than the camera key-down time.
        /// </summary>
        private DateTime dtKeyDown = DateTime.Now;
        private DateTime dtKeyDownCam = DateTime.MaxValue;
        private DateTime dtGlobalTimer = DateTime.MinValue;

        public const string PluginViewType = "CamView";

        private bool bLocked;
        private bool bHidden;
        private DateTime dtActivate;
        private long currActivateTime;
        private AdvanceInfo[] currAdvInfos;
        private CamViewSettings propSettings;
        private ScenarioSettings propScenario;
        private Brush backBrush;

        private qualelia.Client.Data.IChannelDataWriter channelWriter;
        private Axis.ControlBoard.AxisControlBoard axisCtrlBrd;
        /// <summary>
        /// A static field, so its value is shared by every CamView instance.
        /// </summary>
        private static Version currPlayerVersion;
        private CamControl replayMaster;

        private string dragTechno = "";
        private List<string> dragIds = new List<string>();

        private string title = Properties.Resources.CamView;
        private bool bRealtime = true;
        private bool bLineDockedStateInSync = true;
        /// <summary>
        /// A private object, so only code in this class can lock on it.
        /// </summary>
        private object replayLock = new object();

        #endregion

		#region PROPERTIES

		/// <summary>
		/// Null means toolbar mode. InitCamviewCommands sets it to null whenever the ribbon is
		/// missing or its setup fails.
		/// </summary>
		private CamviewRibbon viewRibbon;

        internal CamViewSettings Settings { get { return settings; } }

		public VideoSegmentsHelper VideoSegmentsHelper { get { return videoSegmentsHelper; } }

        private VideoSegmentsHelper videoSegmentsHelper;

        /// <summary>
        /// Set only by OnHandleCreated.
        /// </summary>
        private bool bIsHandleCreated = false;
        
        #endregion                       
    }
    #endregion

}
