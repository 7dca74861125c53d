/*
 * Builds a camera view control that holds camera controls, a tree, a timeline and either a host
 * ribbon or its own toolbar, and routes their events through one set of handlers. The constructor
 * creates the settings, collections, timers, tree, command surface and timeline in a fixed order,
 * since later steps read settings defaults and add the tree control it created. Camera controls
 * report state, mode, zoom and end-of-stream changes, which refresh commands, the timeline or live
 * mode, keyed on whether the sender is in selectedCams or is replayMaster. Dispose unhooks these
 * handlers and releases timers between BeginRemoveReferences and EndRemoveReferences on the delay
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM;
using qualelia.Client.Data;
using qualelia.Client.PropertyManagement;
using qualelia.Client.View;
using qualelia.CommandMenuHelper;
using qualelia.Logging;
using qualelia.Processing;
using qualelia.RTPCommon;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.velveNor.PLCOptionsControls;
using Timer = System.Windows.Forms.Timer;
using qualelia.View.velveNor.Axis.Camera;
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Properties;
using qualelia.View.velveNor.PTZGui.PTZCameraSettings;
namespace qualelia.View.velveNor
{
    [ToolboxItem(false)]
    internal partial class CamView : Control, ICamView5, ICamView, IView, IPrintable, IViewWithProperties2, IViewWithProperties, IJoystickView, ICommandableView , ICamView2, ICamView3
    {
        public const string PluginViewType = "CamView";
        /// <summary>
        /// Set to a new Guid in the constructor and written into the create and dispose debug log
        /// lines, so those two lines can be paired for one instance.
        /// </summary>
        public Guid camViewId;
        private string title = Resources.CamView;

        private bool bLocked;
        private bool bHidden;
        private bool bRealtime = true;
        /// <summary>
        /// Used to build the DelayProvider and ScenarioPlayer, and asked through IViewHost3 for a
        /// ribbon provider that decides between ribbon and toolbar.
        /// </summary>
        private IViewHost host;
        private HostType hostType;
        private DateTime dtActivate;

        private DateTime jumpToRequestDate = DateTime.MinValue;
        private bool _handleLoginChange = true;
        #region propertyfields

        private long currActivateTime = 0;

        private CamViewSettings propSettings;
        private ScenarioSettings propScenario;
        //Brush when camview is hidden
        Brush backBrush;
        //DataWriter for joystick commands.
        IChannelDataWriter channelWriter = null;
        #endregion

        #region UserControls
        /// <summary>
        /// Built from the host in the constructor; Dispose calls BeginRemoveReferences before
        /// tearing down children and EndRemoveReferences after, so the whole teardown sits between
        /// the two calls.
        /// </summary>
        DelayProvider provider;
        ToolStrip viewtoolBar;

        private System.Windows.Forms.ToolStripButton btnLiveAll;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripButton btnSelectAll;
        private System.Windows.Forms.ToolStripButton btnRemoveCams;
        private System.Windows.Forms.ToolStripButton btnSetCamsLive;
        private System.Windows.Forms.ToolStripButton btnPlay;
        private System.Windows.Forms.ToolStripButton btnDockTimeline;
        private System.Windows.Forms.ToolStripDropDownButton btnSelectMaster;
        private System.Windows.Forms.ToolStripSeparator sepActionsReplay;

        private System.Windows.Forms.ToolStripSeparator sepScenario;
        private System.Windows.Forms.ToolStripButton btnScenarioStart;
        private System.Windows.Forms.ToolStripButton btnScenarioStop;
        private SpeedRepeatButton btnPrevImage;
        private SpeedRepeatButton btnNextImage;

        /// <summary>
        /// Holds a ToolbarDropdownButton wrapping btnSelectMaster in toolbar mode, or the ribbon's
        /// master item in ribbon mode, so callers use one interface either way.
        /// </summary>
        private IDynamicDropDownCommander btnDropdownSelectMaster;
        /// <summary>
        /// Assigned only on the ribbon path, as is btnRotate below, so both stay null when the
        /// toolbar is used.
        /// </summary>
        private IDynamicDropDownCommander btnDropdownZoomOut;
        private IDynamicDropDownCommander btnRotate;
        private SpeedSliderStrip speedStrip;

        private TimePickerStrip pickerStrip;

        #region TreeControl
        private AATreeControl aaTree;
        #endregion

        #region Timeline
        private TimeLine timeLine;
        #endregion
        /// <summary>
        /// Built with a 500 ms interval in the constructor but not started there.
        /// </summary>
        private Timer lineTimeTimer;
        private System.Timers.Timer tmrJumpToTimer;

        #endregion

        #region Camera members
        /// <summary>
        /// Changes raise OnCamCollectionChanged; Dispose removes that handler before disposing and
        /// clearing the cameras, so the clear does not re-enter it.
        /// </summary>
        private ObservableCollection<CamControl> cams;
        private List<int> camOrderIndices;
        /// <summary>
        /// Membership here decides whether a camera's state or zoom change refreshes the command
        /// buttons.
        /// </summary>
        private ObservableCollection<CamControl> selectedCams;
        ScenarioPlayer scenario;
        #endregion

        #region View member
        /// <summary>
        /// Created fresh in the constructor, so ruleDelay and anchorMarkers read there are this
        /// type's defaults; it is a separate object from propSettings.
        /// </summary>
        CamViewSettings settings;
        CancellationTokenSource ctsPanicOnSilent;

        private int bjumpToRequested = 0;
        #endregion

        internal CamViewSettings Settings
        {
            get
            {
                return settings;
            }
        }

        #region Video Segments
        CamDiagnosticsHelper _videoSegmentsWorker;
        /// <summary>
        /// A DateTime tick is 100 ns, so 10,000,000 ticks make one second and 10,000,000 × 60 =
        /// 600,000,000 ticks make one minute.
        /// </summary>
        const long OneMinuteTicks = 10000000L * 60;
        #endregion

        #region Ribbon
        private CamviewRibbon viewRibbon;
        VideoSegmentsHelper videoSegmentsHelper;
        #endregion

        private bool bIsHandleCreated;
        const int maxChars_SelectMasterCaption = 25;

        private CamViewMonitor camViewMonitor;

        #region Live behavior framework
 
        /// <summary>
        /// A WinForms timer, so idleTimer_Tick runs on the UI thread; it is the only timer the
        /// constructor starts.
        /// </summary>
        System.Windows.Forms.Timer idleTimer;

        public VideoSegmentsHelper VideoSegmentsHelper { get { return videoSegmentsHelper; } }

        /// <summary>
        /// A System.Threading.Timer, so OnRecordingModeTimer runs on a thread-pool thread and not
        /// on the UI thread.
        /// </summary>
        private System.Threading.Timer recordingModeUpdateTimer;
#endregion

        #region old but tested pseudo rule to jump back to current
        int scenarioState = 0;
        /// <summary>
        /// Interval is read from settings.ruleDelay once, at construction.
        /// </summary>
        Timer scenarioTimer;
        Timer backToLiveTimer;
        List<int> backToLiveList;
        List<int> scenarioNoJump;
        Rule scenarioRule;
        bool[] scenarioAtTimer;
        /// <summary>
        /// Dispose walks this array and disposes each entry; DisposeCam returns early on a null
        /// entry, so gaps are allowed.
        /// </summary>
        CamControl[] scenarioNewCams;
        List<CamControl> scenarioOldCams;
        #endregion

        #region Camview Controlls
        CamControl sendCam;
        ContextMenuStrip menu;
        ContextMenuStrip volatileMenu;

        private DateTime begin;
        private DateTime end;
        private bool volatileMenuIsShown;
        #endregion

        #region Layouts
        IViewLayoutManager layoutMgr;
        IHostCommand hostCommandObj;
        bool bHostCommandObjQueried = false;
        #endregion
        private Dictionary<Guid, string> layouts;

        #region AXIS Control board

        private AxisControlBoard axisCtrlBrd;

        #endregion

        #region key down handling

        TimeSpan spanKeyDown;
        DateTime dtKeyDown = DateTime.Now;
        TimeSpan spanKeyDownLimit;
        DateTime dtKeyDownCam = DateTime.MaxValue;
        DateTime dtGlobalTimer = DateTime.MinValue;
        #endregion

        #region drag and drop

        string dragTechno = "";
        List<string> dragIds = new List<string>();

        #endregion

        /// <summary>
        /// Static, so the value is shared by every CamView instance.
        /// </summary>
        static Version currPlayerVersion = null;
        CamControl replayMaster;
        object replayLock = new object();

        #region Realtime/Replay line handling
        bool bLineDockedStateInSync = true;
        #endregion

        /// <summary>
        /// Any exception from InitVideoSegmentsWorker propagates out of this constructor, so no
        /// CamView is returned when the diagnostics helper cannot be obtained.
        /// </summary>
        public CamView(IViewHost host, HostType hostType)
        {
            camViewId = Guid.NewGuid();
            qualeliaLogger.DebugFormat("CREATING CAMVIEW with id {0}", camViewId);
            this.host = host;
            this.hostType = hostType;

            // A static event keeps a reference to this view until Dispose removes the handler.
            UsersCache.UsersCacheUpdated += OnUsersCacheUpdated;

            // Must come before the scenario timer and timeline setup below, which read ruleDelay
            // and anchorMarkers from it.
            settings = new CamViewSettings();
            
            provider = new DelayProvider(host);
            camViewMonitor = new CamViewMonitor(this);

            cams = new ObservableCollection<CamControl>();
            //shared between CamViewSettings.SynchCams true and false states
            //changes according to the SynchCams loaded from settings.
            cams.CollectionChanged += OnCamCollectionChanged;
        
            // Initial capacity of 4 only presizes the list; it is not a limit.
            camOrderIndices = new List<int>(4);
            selectedCams = new ObservableCollection<CamControl>();
            selectedCams.CollectionChanged += OnSelectedCamCollectionChanged;

            scenario = new ScenarioPlayer(this, host);
            scenario.RulesCollectionChanged += ScenarioRulesCollectionChanged;

            scenarioTimer = new Timer();
            scenarioTimer.Interval = settings.ruleDelay;
            scenarioTimer.Tick += scenarioTimerTick;
            backToLiveTimer = new Timer();
            backToLiveTimer.Interval = 1000;
            backToLiveTimer.Tick += backToLiveTimer_Tick;

            backToLiveList = new List<int>(4);

            // InitTree creates aaTree, which is added to Controls further down;
            // InitCamviewCommands then builds either the ribbon binding or the toolbar, and the
            // toolbar path adds its strip to Controls before the timeline and tree are added.
            InitTree();
            InitCamviewCommands();

            videoSegmentsHelper = new VideoSegmentsHelper(this);

            // Bottom Dock Control
            timeLine = new TimeLine();
            // The timeline starts hidden and only becomes visible later.
            timeLine.ContinuousMarkerChange = true;
            timeLine.IsVisible = false;
            timeLine.AnchorMarkers = settings.anchorMarkers;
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

            lineTimeTimer = new Timer();
            lineTimeTimer.Interval = 500;
            lineTimeTimer.Tick += lineTimeTimer_Tick;

            Controls.Add(timeLine);
            Controls.Add(aaTree);
            InitVideoSegmentsWorker();
            // The view cannot be shrunk below 150 × 150 pixels.
            MinimumSize = new Size(150, 150);

            // First callback after 10,000 ms, then every 5,000 ms.
            recordingModeUpdateTimer = new System.Threading.Timer(OnRecordingModeTimer, null, 10000, 5000);
            
            InitAxisControlBoard();

            idleTimer = new Timer();
            idleTimer.Interval = 1000;
            idleTimer.Tick += idleTimer_Tick;
            // Ticks once a second to check idle time against the auto-live settings.
            idleTimer.Start();
        }

        /// <summary>
        /// All three settings tests must pass: auto-live on, a positive maxIdleTimeSec (zero or
        /// less disables it) and idle time strictly above it. With maxIdleTimeSec = 60, an idle
        /// count of 61 switches to live but 60 does not. The Any check stops ChangeLiveAll from
        /// being called every second once every camera is live, and an empty cams list never
        /// triggers it.
        /// </summary>
        void idleTimer_Tick(object sender, EventArgs e)
        {
            if (settings.autoLiveMode && 0 < settings.maxIdleTimeSec && settings.maxIdleTimeSec < IdleTimer.GetIdleSeconds())
                if (cams.Any(cam => !cam.IsLiveMode))
                    ChangeLiveAll(true);
        }

        /// <summary>
        /// Creates the tree with a light gray background and a 100 × 100 minimum size, then
        /// attaches seven handlers that UnloadTree removes again.
        /// </summary>
        void InitTree()
        {
            aaTree = new AATreeControl();
            aaTree.BackColor = Color.LightGray;
            aaTree.MinimumSize = new Size(100, 100);

            aaTree.MouseUp += OnChildMouseUp;
            #region Drag and drop
            aaTree.DragLeave += aaTree_DragLeave;
            aaTree.DragDrop += aaTree_DragDrop;
            aaTree.DragEnter += aaTree_DragEnter;
            aaTree.LeafMoved += aaTree_OrderChanged;
            aaTree.ExternalSideDrop += aaTree_DragSideDrop;
            aaTree.SelectionChanged += aaTree_SelectionChanged;
            #endregion
        }

        /// <summary>
        /// Falls back to the toolbar when the host is not IViewHost3, returns no provider, reports
        /// ProvidesRibbon as false, or throws while being queried.
        /// </summary>
        void InitCamviewCommands()
        {
            try
            {
                IViewHost3 host3 = host as IViewHost3;
                // This local shadows the DelayProvider field of the same name; the field is not
                // touched here.
                ICamViewRibbonProvider provider = null;
                if (host3 != null)
                {
                    provider = host3.GetService(typeof (ICamViewRibbonProvider)) as ICamViewRibbonProvider;
                }
                if (provider != null && provider.ProvidesRibbon)
                {
                    InitCamviewRibbon(provider);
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
        /// The strip has AutoSize off and no docking, so its position and size are set by code
        /// rather than by the layout engine; every button shows only its image.
        /// </summary>
        void InitCamviewToolbar()
        {
            viewtoolBar = new ToolStrip();
            viewtoolBar.AutoSize = false;
            viewtoolBar.BackColor = Color.White;
            viewtoolBar.Dock = DockStyle.None;
            viewtoolBar.Location = new Point(0, 0);
            viewtoolBar.GripStyle = ToolStripGripStyle.Hidden;
            viewtoolBar.Renderer = new CamviewToolstripRenderer();
            viewtoolBar.MouseUp += OnChildMouseUp;
            //Toolbar
            btnLiveAll = new ToolStripButton(
                Resources.ShowLive,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ShowLive),
                new EventHandler(BtnLiveAll_Click));
            btnLiveAll.DisplayStyle = ToolStripItemDisplayStyle.Image;

            ToolStripSeparator sepLive = new ToolStripSeparator();

            btnSelectAll = new ToolStripButton(
                Resources.SelectAll,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SelectAll),
                new EventHandler(BtnSelectAll_Click));
            btnSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnZoomOut = new ToolStripButton(
                Resources.ZoomOut,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ZoomOut),
                new EventHandler(BtnZoomOut_Click));
            btnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnRemoveCams = new ToolStripButton(
                Resources.DeleteCamFromView,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.RemoveCam),
                new EventHandler(BtnRemoveCams_Click));
            btnRemoveCams.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnSetCamsLive = new ToolStripButton(
                Resources.SetCamsLive,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SetCamLive),
                new EventHandler(BtnSetCamsLive_Click));
            btnSetCamsLive.DisplayStyle = ToolStripItemDisplayStyle.Image;

            pickerStrip = new TimePickerStrip();
            // Date changes in the picker reach pickerStrip_ValueUpdated.
            pickerStrip.Control.ValueChanged += pickerStrip_ValueUpdated;

            sepActionsReplay = new ToolStripSeparator();
            btnPlay = new ToolStripButton(
                Resources.ReplayStart,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.PauseStartReplay),
                new EventHandler(BtnStartPauseReplay_Click));

            btnPlay.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSelectMaster = new ToolStripDropDownButton(
                Resources.SelectMasterCam,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SetMasterCam));
            btnSelectMaster.DisplayStyle = ToolStripItemDisplayStyle.Image;

            // Wraps the toolbar dropdown so master selection goes through the same
            // IDynamicDropDownCommander interface the ribbon uses.
            btnDropdownSelectMaster = new ToolbarDropdownButton(btnSelectMaster, CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.SetMasterCam), null);

            btnDockTimeline = new ToolStripButton(                
                Resources.ShowTimeline,
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.ShowTimeline),
                new EventHandler(OnLineDockChanged));
            btnDockTimeline.DisplayStyle = ToolStripItemDisplayStyle.Image;

            #region Speed control elements
            btnPrevImage = new SpeedRepeatButton();
            btnPrevImage.InitButton(
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.StepBack),
                Resources.PrevImage,
                BtnPrevImageClicked);

            btnNextImage = new SpeedRepeatButton();
            btnNextImage.InitButton(
                CamviewRibbonButtonImages.GetSmallImage(CamviewRibbonButtonImageIndex.StepForward),
                Resources.NextImage,
                BtnNextImageClicked);

            speedStrip = new SpeedSliderStrip();
            speedStrip.Control.OnSpeedChanged += SpeedStripControl_SpeedChanged;
            speedStrip.Control.KeyDown += OnChildKeyDown;
            speedStrip.Control.KeyUp += OnChildKeyUp;
            speedStrip.ToolTipText = Resources.ToolBarSpeed_ToolTip;
            #endregion

            // Start and stop share BtnScenario_Click, which must tell the two buttons apart by
            // sender.
            btnScenarioStart = new ToolStripButton(Resources.ScenarioEnable, global::qualelia.View.velveNor.Properties.Resources.img_scenario_enable, BtnScenario_Click);
            btnScenarioStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnScenarioStop = new ToolStripButton(Resources.ScenarioDisable, global::qualelia.View.velveNor.Properties.Resources.img_scenario_disable, BtnScenario_Click);
            btnScenarioStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            sepScenario = new ToolStripSeparator();

            // The order of this array is the left-to-right order on the toolbar.
            viewtoolBar.Items.AddRange(new ToolStripItem[] {
                btnScenarioStart, btnScenarioStop, sepScenario,
                btnLiveAll, sepLive, btnSelectAll, btnSetCamsLive, btnRemoveCams,
                btnDockTimeline, pickerStrip, btnZoomOut, sepActionsReplay, 
                btnPlay, btnSelectMaster, btnPrevImage, btnNextImage, speedStrip            
            });
            // Runs before MinimumSize is set, so the minimum size comes from the layout
            // UpdateCommandLayout produces.
            UpdateCommandLayout();
            // Minimum width is the current width and minimum height is the tallest item's height.
            viewtoolBar.MinimumSize = new Size(viewtoolBar.Width, 
                viewtoolBar.Items.Cast<ToolStripItem>().Max(it => it.Height));
            Controls.Add(viewtoolBar);
        }

        /// <summary>
        /// InitializeComponent runs only on this path; if anything in the try block throws, the
        /// view logs it, sets viewRibbon to null and builds the toolbar instead.
        /// </summary>
        void InitCamviewRibbon(ICamViewRibbonProvider provider)
        {
            try
            {
                InitializeComponent();
                viewRibbon = CamviewRibbon.CreateOrGet(
                    provider,
                    CamviewRibbonButtonImages.SmallImages,
                    CamviewRibbonButtonImages.LargeImages);

                btnDropdownSelectMaster = viewRibbon.SelectMasterCamItem as IDynamicDropDownCommander;
                btnDropdownZoomOut = viewRibbon.ZoomoutItem as IDynamicDropDownCommander;

                viewRibbon.AttachToEvents(this);

                List<DynamicDropDownItem> itemsZoomMenu = new List<DynamicDropDownItem>();
                // The zoom-out dropdown gets a single Zoom Out All entry; the plain object passed
                // first carries no meaning.
                DynamicDropDownItem ddi = new DynamicDropDownItem(
                    new object(),   // dummy item
                    (ushort)DynamicDropDownItemDependentCmd.ZoomOutAll,
                    Resources.ZoomOutAll,
                    new EventHandler(BtnZoomOutAll_Click),
                    CamviewRibbonButtonImageIndex.None);
                ddi.CanBeSelected = true;
                ddi.MarkAsSelected = false;
                itemsZoomMenu.Add(ddi);
                btnDropdownZoomOut.ApplyItems(itemsZoomMenu.ToArray());


                // Each rotation entry carries its angle (0, 90, 180 or 270) as its first argument,
                // and all four share btnRotate_Click.
                DynamicDropDownItem[] ddiRotations = new DynamicDropDownItem[] {
                    new DynamicDropDownItem(0, (ushort)DynamicDropDownItemDependentCmd.Rotation0, Resources.Rotate_0, new EventHandler(btnRotate_Click), CamviewRibbonButtonImageIndex.Rotate_0)
                    {CanBeSelected = true, MarkAsSelected = false},
                    new DynamicDropDownItem(90, (ushort)DynamicDropDownItemDependentCmd.Rotation90, Resources.Rotate_90, new EventHandler(btnRotate_Click), CamviewRibbonButtonImageIndex.Rotate_90)
                    {CanBeSelected = true, MarkAsSelected = false},
                    new DynamicDropDownItem(180, (ushort)DynamicDropDownItemDependentCmd.Rotation180, Resources.Rotate_180, new EventHandler(btnRotate_Click), CamviewRibbonButtonImageIndex.Rotate_180)
                    {CanBeSelected = true, MarkAsSelected = false},
                    new DynamicDropDownItem(270, (ushort)DynamicDropDownItemDependentCmd.Rotation270, Resources.Rotate_270, new EventHandler(btnRotate_Click), CamviewRibbonButtonImageIndex.Rotate_270)
                    {CanBeSelected = true, MarkAsSelected = false}
                };
                btnRotate = viewRibbon.RotateItem as IDynamicDropDownCommander;
                btnRotate.ApplyItems(ddiRotations);

            }
            catch (Exception ex)
            {
                qualeliaLogger.Log(ex, "CamView InitCamviewRibbon");
                

                viewRibbon = null;
                InitCamviewToolbar();
            }
            
            // Scenario start and stop buttons are created here as well, bound to the same
            // BtnScenario_Click handler as on the toolbar, but they are not added to any strip in
            // this method.
            btnScenarioStart = new ToolStripButton(Resources.ScenarioEnable, global::qualelia.View.velveNor.Properties.Resources.img_scenario_enable, BtnScenario_Click);
            btnScenarioStop = new ToolStripButton(Resources.ScenarioDisable, global::qualelia.View.velveNor.Properties.Resources.img_scenario_disable, BtnScenario_Click);
        }
        void InitVideoSegmentsWorker()
        {
            // A null return, which the message ties to the shared object being disposed, is turned
            // into an exception.
            _videoSegmentsWorker = CamDiagnosticsHelper.GetOrCreate();
            if (_videoSegmentsWorker == null)
            {
                throw new Exception("Could not create CamDiagnosticsHelper: singleton object is busy disposing");
            }
        }

        /// <summary>
        /// The menus, the provider reference bracket, UnloadTree and camViewMonitor run whether or
        /// not disposing is true; the helpers, cameras, handlers and timers are released only when
        /// it is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            qualeliaLogger.DebugFormat("DISPOSING THE CAMVIEW with id {0}", camViewId);
            if(menu != null)
            {
                menu.Dispose();
                menu = null;
            }
            DisposeVolatileMenu();
            if(provider != null)
            {
                provider.BeginRemoveReferences();
            }
            if(disposing)
            {
                if (videoSegmentsHelper != null)
                {
                    videoSegmentsHelper.Dispose();
                    videoSegmentsHelper = null;
                }

                // Only the handler is removed; the selected cameras themselves are disposed
                // through cams.
                if (selectedCams != null)
                {
                    selectedCams.CollectionChanged -= OnSelectedCamCollectionChanged;
                }

                // The handler is removed first so that disposing and clearing the cameras does not
                // call OnCamCollectionChanged on a view being torn down.
                if (cams != null)
                {
                    cams.CollectionChanged -= OnCamCollectionChanged;
                    foreach (CamControl cam in cams)
                    {
                        DisposeCam(cam);
                    }
                    cams.Clear();

                }
                if (scenarioNewCams != null)
                {
                    // Each slot is nulled after disposal so the array holds no disposed controls
                    // before it is dropped.
                    for (int k = 0; k < scenarioNewCams.Length; k++)
                    {
                        DisposeCam(scenarioNewCams[k]);
                        scenarioNewCams[k] = null;
                    }
                    scenarioNewCams = null;
                }
                if(axisCtrlBrd != null)
                {
                    // Hands this view to the control board's DisposeCamView.
                    axisCtrlBrd.DisposeCamView(this);
                }
                if(viewRibbon != null)
                {
                    viewRibbon.DetachFromEvents(this);
                }

                

                // Removes the same eleven timeline handlers the constructor attached, then
                // disposes the timeline.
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
                    btnNextImage.Dispose();
                if (btnPrevImage != null)
                    btnPrevImage.Dispose();

                if (_videoSegmentsWorker != null)
                {
                    _videoSegmentsWorker.Dispose();
                }

                UsersCache.UsersCacheUpdated -= OnUsersCacheUpdated;

                // Each timer is unhooked before disposal and its field set to null.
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

                if(lineTimeTimer != null)
                {
                    lineTimeTimer.Tick -= lineTimeTimer_Tick;
                    lineTimeTimer.Dispose();
                    lineTimeTimer = null;
                }
                if(tmrJumpToTimer != null)
                {
                    tmrJumpToTimer.Elapsed -= RequestedJumpToRun;
                    tmrJumpToTimer.Dispose();
                    tmrJumpToTimer = null;
                }

                // The field is set to null even when it was already null.
                if (recordingModeUpdateTimer != null)
                    recordingModeUpdateTimer.Dispose();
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

            // aaTree is always set by InitTree in the constructor, so UnloadTree has a tree to
            // unhook.
            UnloadTree();

            camViewMonitor.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns on null or already disposed controls, so it can be called twice or on empty
        /// array slots. Otherwise it removes the camera's player from the video segments worker,
        /// unhooks ten CamView handlers so no late event reaches this view, and disposes the
        /// camera.
        /// </summary>
        void DisposeCam(CamControl c)
        {
            if (c == null || c.IsDisposed)
            {
                return;
            }
            if (_videoSegmentsWorker != null)
            {
                _videoSegmentsWorker.RemovePlayer(c.QualeliaPlayer);
            }
            c.OnSelectCameraForJoystick -= OnSelectCameraForJoystick;
            c.VideoSegmentsChanged -= OnVideoSegmentsChanged;
            c.StateChanged -= OnCamStateChanged;
            c.CamPlayerModeChanged -= OnCamPlayerModeChanged;
            c.InternalZoomChanged -= OnCamZoomChanged;
            c.MouseUp -= OnChildMouseUp;
            c.KeyDown -= OnChildKeyDown;
            c.KeyUp -= OnChildKeyUp;
            c.LoginChanged -= OnLoginChanged;
            c.EosReached -= OnEosReached;
            c.Dispose();
        }

        /// <summary>
        /// Mirrors InitTree's seven subscriptions; the tree itself is not disposed here.
        /// </summary>
        void UnloadTree()
        {
            #region Drag and drop
            aaTree.MouseUp -= OnChildMouseUp;
            aaTree.DragLeave -= aaTree_DragLeave;
            aaTree.DragDrop -= aaTree_DragDrop;
            aaTree.DragEnter -= aaTree_DragEnter;
            aaTree.LeafMoved -= aaTree_OrderChanged;
            aaTree.ExternalSideDrop -= aaTree_DragSideDrop;
            aaTree.SelectionChanged -= aaTree_SelectionChanged;
            #endregion
            
        }

        #region window events

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Set only after the base class has created the handle.
            bIsHandleCreated = true;
        }



        #endregion

        #region Camera events

        /// <summary>
        /// Busy states and a null sender are ignored. A selected camera refreshes the command
        /// layout; any camera with LineData forwards its state and replay speed there, so its
        /// timeline line follows the camera.
        /// </summary>
        void OnCamStateChanged(CamControl sender)
        {
            if (sender == null || sender.State == CamState.Busy)
                return;

            if(selectedCams.Contains(sender))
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
        /// The isLive flag is not used; the timeline mode is recomputed by UpdateTimeLineMode.
        /// </summary>
        void OnCamPlayerModeChanged(CamControl sender, bool isLive)
        {
            if (sender == null)
                return;

            UpdateTimeLineMode();
        }

        /// <summary>
        /// Calls from other threads go through Invoke, which blocks until the UI thread has run the
        /// handler; any exception from that is logged and dropped. The handler only enables the
        /// zoom-out command and never disables it. In ribbon mode btnZoomOut is null and the ribbon
        /// item is passed; in toolbar mode the ribbon item is null.
        /// </summary>
        void OnCamZoomChanged(CamControl sender)
        {
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<CamControl>(OnCamZoomChanged), sender);
                }
                catch (Exception ex)
                {
                    qualeliaLogger.Log(ex, "CamView OnCamZoomChanged");
                }
                return;
            }
            if (sender == null)
                return;

            // toolbar behaviour
            if (selectedCams.Contains(sender))
            {
                SetItemEnabled(btnZoomOut, viewRibbon == null? null:viewRibbon.ZoomoutItem, true);
            }
            return;
        }

        /// <summary>
        /// Switches the synchronized cameras to live only when the replay master reaches end of
        /// stream while playing with a speed above zero and switchToLiveOnEos is set. A master at
        /// speed 0 or below, or any other camera, is ignored.
        /// </summary>
        void OnEosReached(CamControl sender)
        {
            if (sender != null &&
                sender == replayMaster &&
                sender.ReplaySpeed > 0 &&
                settings.switchToLiveOnEos)
                ForceLive(SynchronizedCams);
        }
        #endregion
    }
}
