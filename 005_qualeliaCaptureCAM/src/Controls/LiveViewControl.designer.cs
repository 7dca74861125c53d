using DevExpress.XtraTreeList;
namespace qualelia.CaptureCAM.Controls
{
	partial class LiveViewControl
	{
		#region Component Designer generated code

		private DevExpress.XtraBars.Docking.DockManager dockManagerCamview;
		private System.Windows.Forms.ImageList ilServerTree;
		private DevExpress.XtraEditors.PanelControl pnlBody;
		private DevExpress.XtraBars.Docking.DockPanel dpServerOverview;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
		private Utility.Controls.RibbonControlEx ribbon;
		private DevExpress.XtraBars.Ribbon.RibbonPage rpHome;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgServer;
		private DevExpress.XtraTreeList.TreeList serverTree;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgPlayerConfig;
		private DevExpress.XtraBars.BarButtonItem bbiAddServer;
		private DevExpress.XtraBars.BarButtonItem bbiConfigServer;
		private DevExpress.XtraBars.PopupMenu mnuConfServer;
		private DevExpress.XtraBars.BarButtonItem bbiRefreshServer;
		private DevExpress.XtraBars.BarButtonItem bbiRemoveServer;
		private DevExpress.XtraBars.BarButtonItem bbiClearServers;
		private DevExpress.XtraBars.BarButtonItem bbiRefreshAll;
		private DevExpress.XtraBars.BarButtonItem bbiClearIncludeCams;
		private DevExpress.XtraBars.PopupMenu mnuRefreshAll;
		private DevExpress.XtraBars.PopupMenu mnuRemoveServer;
		private DevExpress.XtraBars.PopupMenu mnuClearServers;
		private DevExpress.XtraBars.BarButtonItem bbiRemoveIncludeCams;
		private DevExpress.XtraBars.BarButtonItem bbiNewPlayerConfig;
		private DevExpress.XtraBars.BarButtonItem bbiOpenPlayerConfig;
		private DevExpress.XtraBars.BarButtonItem bbiSavePlayerCnfg;
		private Controls.General.PopupMenuEx mnuServerContext;
		private DevExpress.XtraBars.BarButtonItem ctxBtnRefreshServer;
		private DevExpress.XtraBars.BarButtonItem ctxBtnRemoveServer;
		private DevExpress.XtraBars.BarButtonItem ctxBtnConfigureServer;
		private DevExpress.XtraBars.Ribbon.ApplicationMenu appMnuLiveView;
		private DevExpress.Utils.ImageCollection icRibbonSmall;
		private DevExpress.Utils.ImageCollection icRibbonLarge;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private DevExpress.XtraBars.BarButtonItem bbiInfo;
		private DevExpress.XtraEditors.Repository.RepositoryItemTrackBar repositoryItemTrackBar1;
		private DevExpress.XtraBars.PopupMenu mnuLanguages;
		private DevExpress.XtraBars.BarButtonItem bbiLanguage;
		private DevExpress.Utils.ToolTipController tooltipController;
		private DevExpress.XtraBars.BarButtonItem bbiMove;
		private DevExpress.XtraBars.BarButtonItem bbiExit;
		private DevExpress.XtraBars.BarButtonItem bbiFullscreen;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgView;
		private DevExpress.XtraBars.PopupMenu mnuLayoutList;
		private DevExpress.XtraBars.PopupMenu mnuSave;
		private DevExpress.XtraBars.BarButtonItem bbiSaveDefaultCnfg;
		private DevExpress.XtraBars.BarButtonItem bbiSettings;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgSettings;
		private DevExpress.XtraBars.PopupMenu mnuHelp;
		private DevExpress.XtraBars.BarButtonItem bbiSupport;
		private DevExpress.XtraBars.BarButtonItem bbiSaveSupport;
		private DevExpress.XtraBars.BarButtonItem bbiVersionHistory;
		private DevExpress.XtraBars.BarButtonItem bbiPlayerLogs;
		private DevExpress.XtraBars.BarButtonItem bbiManagerLogs;
		private DevExpress.XtraBars.BarLinkContainerItem barLinkContainerItem1;
		private DevExpress.XtraBars.BarButtonItem bbiAbout;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveViewControl));
			this.dockManagerCamview = new DevExpress.XtraBars.Docking.DockManager(this.components);
			this.dpServerOverview = new DevExpress.XtraBars.Docking.DockPanel();
			this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
			this.serverTree = new DevExpress.XtraTreeList.TreeList();
			this.ilServerTree = new System.Windows.Forms.ImageList(this.components);
			this.tooltipController = new DevExpress.Utils.ToolTipController(this.components);
			this.ribbon = new qualelia.CaptureCAM.Utility.Controls.RibbonControlEx();
			this.appMnuLiveView = new DevExpress.XtraBars.Ribbon.ApplicationMenu(this.components);
			this.bbiNewPlayerConfig = new DevExpress.XtraBars.BarButtonItem();
			this.bbiOpenPlayerConfig = new DevExpress.XtraBars.BarButtonItem();
			this.mnuLayoutList = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiSavePlayerCnfg = new DevExpress.XtraBars.BarButtonItem();
			this.mnuSave = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiSaveDefaultCnfg = new DevExpress.XtraBars.BarButtonItem();
			this.bbiRefreshAll = new DevExpress.XtraBars.BarButtonItem();
			this.bbiAddServer = new DevExpress.XtraBars.BarButtonItem();
			this.bbiConfigServer = new DevExpress.XtraBars.BarButtonItem();
			this.mnuConfServer = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiInfo = new DevExpress.XtraBars.BarButtonItem();
			this.mnuHelp = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiSupport = new DevExpress.XtraBars.BarButtonItem();
			this.bbiSaveSupport = new DevExpress.XtraBars.BarButtonItem();
			this.bbiVersionHistory = new DevExpress.XtraBars.BarButtonItem();
			this.bbiPlayerLogs = new DevExpress.XtraBars.BarButtonItem();
			this.bbiManagerLogs = new DevExpress.XtraBars.BarButtonItem();
			this.bbiAbout = new DevExpress.XtraBars.BarButtonItem();
			this.bbiLanguage = new DevExpress.XtraBars.BarButtonItem();
			this.mnuLanguages = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiSettings = new DevExpress.XtraBars.BarButtonItem();
			this.icRibbonSmall = new DevExpress.Utils.ImageCollection(this.components);
			this.bbiRefreshServer = new DevExpress.XtraBars.BarButtonItem();
			this.mnuRefreshAll = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiRemoveServer = new DevExpress.XtraBars.BarButtonItem();
			this.mnuRemoveServer = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiRemoveIncludeCams = new DevExpress.XtraBars.BarButtonItem();
			this.bbiClearServers = new DevExpress.XtraBars.BarButtonItem();
			this.mnuClearServers = new DevExpress.XtraBars.PopupMenu(this.components);
			this.bbiClearIncludeCams = new DevExpress.XtraBars.BarButtonItem();
			this.ctxBtnRefreshServer = new DevExpress.XtraBars.BarButtonItem();
			this.ctxBtnRemoveServer = new DevExpress.XtraBars.BarButtonItem();
			this.ctxBtnConfigureServer = new DevExpress.XtraBars.BarButtonItem();
			this.bbiMove = new DevExpress.XtraBars.BarButtonItem();
			this.bbiExit = new DevExpress.XtraBars.BarButtonItem();
			this.bbiFullscreen = new DevExpress.XtraBars.BarButtonItem();
			this.barLinkContainerItem1 = new DevExpress.XtraBars.BarLinkContainerItem();
			this.icRibbonLarge = new DevExpress.Utils.ImageCollection(this.components);
			this.rpHome = new DevExpress.XtraBars.Ribbon.RibbonPage();
			this.rpgServer = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.rpgPlayerConfig = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.rpgSettings = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.rpgView = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.repositoryItemTrackBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemTrackBar();
			this.pnlBody = new DevExpress.XtraEditors.PanelControl();
			this.mnuServerContext = new qualelia.CaptureCAM.Controls.General.PopupMenuEx(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dockManagerCamview)).BeginInit();
			this.dpServerOverview.SuspendLayout();
			this.dockPanel1_Container.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.serverTree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.appMnuLiveView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuLayoutList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuSave)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuConfServer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuLanguages)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.icRibbonSmall)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuRefreshAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuRemoveServer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuClearServers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.icRibbonLarge)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTrackBar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlBody)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuServerContext)).BeginInit();
			this.SuspendLayout();
			// 
			// dockManagerCamview
			// 
			this.dockManagerCamview.Form = this;
			this.dockManagerCamview.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.dpServerOverview});
			this.dockManagerCamview.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl",
            "qualelia.CaptureCAM.Utility.Controls.RibbonControlEx",
            "DevExpress.XtraBars.Navigation.OfficeNavigationBar",
            "DevExpress.XtraBars.Navigation.TileNavPane"});
			// 
			// dpServerOverview
			// 
			this.dpServerOverview.Controls.Add(this.dockPanel1_Container);
			this.dpServerOverview.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
			this.dpServerOverview.ID = new System.Guid("9d6383f9-b0e6-4587-91e6-4a0469432a73");
			resources.ApplyResources(this.dpServerOverview, "dpServerOverview");
			this.dpServerOverview.Name = "dpServerOverview";
			this.dpServerOverview.Options.ShowCloseButton = false;
			this.dpServerOverview.Options.ShowMaximizeButton = false;
			this.dpServerOverview.OriginalSize = new System.Drawing.Size(253, 200);
			// 
			// dockPanel1_Container
			// 
			this.dockPanel1_Container.Controls.Add(this.serverTree);
			resources.ApplyResources(this.dockPanel1_Container, "dockPanel1_Container");
			this.dockPanel1_Container.Name = "dockPanel1_Container";
			// 
			// serverTree
			// 
			resources.ApplyResources(this.serverTree, "serverTree");
			this.serverTree.Name = "serverTree";
			this.serverTree.OptionsBehavior.Editable = false;
			this.serverTree.OptionsBehavior.ImmediateEditor = false;
			this.serverTree.OptionsBehavior.ReadOnly = true;
			this.serverTree.OptionsCustomization.AllowBandMoving = false;
			this.serverTree.OptionsCustomization.AllowBandResizing = false;
			this.serverTree.OptionsCustomization.AllowColumnMoving = false;
			this.serverTree.OptionsCustomization.AllowColumnResizing = false;
			this.serverTree.OptionsCustomization.AllowQuickHideColumns = false;
			this.serverTree.OptionsCustomization.ShowBandsInCustomizationForm = false;
			this.serverTree.OptionsDragAndDrop.ExpandNodeOnDrag = false;
			this.serverTree.OptionsLayout.AddNewColumns = false;
			this.serverTree.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.serverTree.OptionsView.ShowColumns = false;
			this.serverTree.OptionsView.ShowHorzLines = false;
			this.serverTree.OptionsView.ShowIndicator = false;
			this.serverTree.OptionsView.ShowVertLines = false;
			this.serverTree.StateImageList = this.ilServerTree;
			this.serverTree.ToolTipController = this.tooltipController;
			this.serverTree.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.serverTree_GetStateImage);
			this.serverTree.NodeCellStyle += serverTree_NodeCellStyle;
			this.serverTree.NodesReloaded += new System.EventHandler(this.serverTree_NodesReloaded);
			this.serverTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.serverTree_MouseDoubleClick);
			this.serverTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.serverTree_MouseDown);
			this.serverTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.serverTree_MouseMove);
			this.serverTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.serverTree_MouseUp);
			// 
			// ilServerTree
			// 
			this.ilServerTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.ilServerTree, "ilServerTree");
			this.ilServerTree.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tooltipController
			// 
			this.tooltipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.tooltipController_GetActiveObjectInfo);
			// 
			// ribbon
			// 
			this.ribbon.ApplicationButtonDropDownControl = this.appMnuLiveView;
			this.ribbon.ExpandCollapseItem.Id = 0;
			this.ribbon.Images = this.icRibbonSmall;
			this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.bbiAddServer,
            this.bbiConfigServer,
            this.bbiRefreshServer,
            this.bbiRemoveServer,
            this.bbiClearServers,
            this.bbiRefreshAll,
            this.bbiClearIncludeCams,
            this.bbiRemoveIncludeCams,
            this.bbiNewPlayerConfig,
            this.bbiOpenPlayerConfig,
            this.bbiSavePlayerCnfg,
            this.ctxBtnRefreshServer,
            this.ctxBtnRemoveServer,
            this.ctxBtnConfigureServer,
            this.bbiInfo,
            this.bbiLanguage,
            this.bbiMove,
            this.bbiExit,
            this.bbiFullscreen,
            this.bbiSaveDefaultCnfg,
            this.bbiSettings,
            this.bbiSupport,
            this.bbiSaveSupport,
            this.bbiVersionHistory,
            this.bbiPlayerLogs,
            this.bbiManagerLogs,
            this.barLinkContainerItem1,
            this.bbiAbout});
			this.ribbon.LargeImages = this.icRibbonLarge;
			resources.ApplyResources(this.ribbon, "ribbon");
			this.ribbon.MaxItemId = 1;
			this.ribbon.Name = "ribbon";
			this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpHome});
			this.ribbon.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1,
            this.repositoryItemTrackBar1});
			// 
			// appMnuLiveView
			// 
			this.appMnuLiveView.ItemLinks.Add(this.bbiNewPlayerConfig);
			this.appMnuLiveView.ItemLinks.Add(this.bbiOpenPlayerConfig, true);
			this.appMnuLiveView.ItemLinks.Add(this.bbiSavePlayerCnfg);
			this.appMnuLiveView.ItemLinks.Add(this.bbiRefreshAll, true);
			this.appMnuLiveView.ItemLinks.Add(this.bbiAddServer, true);
			this.appMnuLiveView.ItemLinks.Add(this.bbiConfigServer);
			this.appMnuLiveView.ItemLinks.Add(this.bbiInfo, true);
			this.appMnuLiveView.ItemLinks.Add(this.bbiLanguage);
			this.appMnuLiveView.ItemLinks.Add(this.bbiSettings);
			this.appMnuLiveView.MenuAppearance.AppearanceMenu.Normal.Options.UseTextOptions = true;
			this.appMnuLiveView.MenuAppearance.AppearanceMenu.Normal.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.appMnuLiveView.MenuAppearance.AppearanceMenu.Normal.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.appMnuLiveView.MenuAppearance.HeaderItemAppearance.Options.UseTextOptions = true;
			this.appMnuLiveView.MenuAppearance.HeaderItemAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.appMnuLiveView.MenuAppearance.HeaderItemAppearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.appMnuLiveView.MenuDrawMode = DevExpress.XtraBars.MenuDrawMode.SmallImagesText;
			this.appMnuLiveView.Name = "appMnuLiveView";
			this.appMnuLiveView.Ribbon = this.ribbon;
			// 
			// bbiNewPlayerConfig
			// 
			resources.ApplyResources(this.bbiNewPlayerConfig, "bbiNewPlayerConfig");
			this.bbiNewPlayerConfig.Id = 9;
			this.bbiNewPlayerConfig.ImageIndex = 7;
			this.bbiNewPlayerConfig.LargeImageIndex = 7;
			this.bbiNewPlayerConfig.Name = "bbiNewPlayerConfig";
			this.bbiNewPlayerConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiNewPlayerConfig_ItemClick);
			// 
			// bbiOpenPlayerConfig
			// 
			this.bbiOpenPlayerConfig.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiOpenPlayerConfig, "bbiOpenPlayerConfig");
			this.bbiOpenPlayerConfig.DropDownControl = this.mnuLayoutList;
			this.bbiOpenPlayerConfig.Id = 10;
			this.bbiOpenPlayerConfig.ImageIndex = 8;
			this.bbiOpenPlayerConfig.LargeImageIndex = 8;
			this.bbiOpenPlayerConfig.Name = "bbiOpenPlayerConfig";
			this.bbiOpenPlayerConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOpenPlayerConfig_ItemClick);
			// 
			// mnuLayoutList
			// 
			this.mnuLayoutList.Name = "mnuLayoutList";
			this.mnuLayoutList.Ribbon = this.ribbon;
			this.mnuLayoutList.CloseUp += new System.EventHandler(this.mnuLayoutList_CloseUp);
			this.mnuLayoutList.BeforePopup += new System.ComponentModel.CancelEventHandler(this.mnuLayoutList_BeforePopup);
			// 
			// bbiSavePlayerCnfg
			// 
			this.bbiSavePlayerCnfg.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiSavePlayerCnfg, "bbiSavePlayerCnfg");
			this.bbiSavePlayerCnfg.DropDownControl = this.mnuSave;
			this.bbiSavePlayerCnfg.Id = 11;
			this.bbiSavePlayerCnfg.ImageIndex = 9;
			this.bbiSavePlayerCnfg.LargeImageIndex = 9;
			this.bbiSavePlayerCnfg.Name = "bbiSavePlayerCnfg";
			this.bbiSavePlayerCnfg.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSavePlayerCnfg_ItemClick);
			// 
			// mnuSave
			// 
			this.mnuSave.ItemLinks.Add(this.bbiSaveDefaultCnfg);
			this.mnuSave.Name = "mnuSave";
			this.mnuSave.Ribbon = this.ribbon;
			// 
			// bbiSaveDefaultCnfg
			// 
			resources.ApplyResources(this.bbiSaveDefaultCnfg, "bbiSaveDefaultCnfg");
			this.bbiSaveDefaultCnfg.Id = 25;
			this.bbiSaveDefaultCnfg.Name = "bbiSaveDefaultCnfg";
			this.bbiSaveDefaultCnfg.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSaveDefaultCnfg_ItemClick);
			// 
			// bbiRefreshAll
			// 
			resources.ApplyResources(this.bbiRefreshAll, "bbiRefreshAll");
			this.bbiRefreshAll.Id = 6;
			this.bbiRefreshAll.ImageIndex = 5;
			this.bbiRefreshAll.LargeImageIndex = 5;
			this.bbiRefreshAll.Name = "bbiRefreshAll";
			this.bbiRefreshAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRefreshAllServers_ItemClick);
			// 
			// bbiAddServer
			// 
			resources.ApplyResources(this.bbiAddServer, "bbiAddServer");
			this.bbiAddServer.Id = 1;
			this.bbiAddServer.ImageIndex = 0;
			this.bbiAddServer.LargeImageIndex = 0;
			this.bbiAddServer.Name = "bbiAddServer";
			this.bbiAddServer.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large));
			this.bbiAddServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddServer_ItemClick);
			// 
			// bbiConfigServer
			// 
			this.bbiConfigServer.ActAsDropDown = true;
			this.bbiConfigServer.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiConfigServer, "bbiConfigServer");
			this.bbiConfigServer.DropDownControl = this.mnuConfServer;
			this.bbiConfigServer.Id = 2;
			this.bbiConfigServer.ImageIndex = 3;
			this.bbiConfigServer.LargeImageIndex = 3;
			this.bbiConfigServer.Name = "bbiConfigServer";
			this.bbiConfigServer.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large));
			// 
			// mnuConfServer
			// 
			this.mnuConfServer.Name = "mnuConfServer";
			this.mnuConfServer.Ribbon = this.ribbon;
			// 
			// bbiInfo
			// 
			this.bbiInfo.ActAsDropDown = true;
			this.bbiInfo.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiInfo, "bbiInfo");
			this.bbiInfo.DropDownControl = this.mnuHelp;
			this.bbiInfo.Id = 16;
			this.bbiInfo.ImageIndex = 10;
			this.bbiInfo.LargeImageIndex = 10;
			this.bbiInfo.Name = "bbiInfo";
			// 
			// mnuHelp
			// 
			this.mnuHelp.ItemLinks.Add(this.bbiSupport);
			this.mnuHelp.ItemLinks.Add(this.bbiSaveSupport);
			this.mnuHelp.ItemLinks.Add(this.bbiVersionHistory);
			this.mnuHelp.ItemLinks.Add(this.bbiPlayerLogs, true);
			this.mnuHelp.ItemLinks.Add(this.bbiManagerLogs);
			this.mnuHelp.ItemLinks.Add(this.bbiAbout, true);
			this.mnuHelp.Name = "mnuHelp";
			this.mnuHelp.Ribbon = this.ribbon;
			// 
			// bbiSupport
			// 
			resources.ApplyResources(this.bbiSupport, "bbiSupport");
			this.bbiSupport.Id = 27;
			this.bbiSupport.Name = "bbiSupport";
			this.bbiSupport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSupport_ItemClick);
			// 
			// bbiSaveSupport
			// 
			resources.ApplyResources(this.bbiSaveSupport, "bbiSaveSupport");
			this.bbiSaveSupport.Id = 28;
			this.bbiSaveSupport.Name = "bbiSaveSupport";
			this.bbiSaveSupport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSaveSupport_ItemClick);
			// 
			// bbiVersionHistory
			// 
			resources.ApplyResources(this.bbiVersionHistory, "bbiVersionHistory");
			this.bbiVersionHistory.Id = 29;
			this.bbiVersionHistory.Name = "bbiVersionHistory";
			this.bbiVersionHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiVersionHistory_ItemClick);
			// 
			// bbiPlayerLogs
			// 
			resources.ApplyResources(this.bbiPlayerLogs, "bbiPlayerLogs");
			this.bbiPlayerLogs.Id = 30;
			this.bbiPlayerLogs.Name = "bbiPlayerLogs";
			this.bbiPlayerLogs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiPlayerLog_ItemClick);
			// 
			// bbiManagerLogs
			// 
			resources.ApplyResources(this.bbiManagerLogs, "bbiManagerLogs");
			this.bbiManagerLogs.Id = 31;
			this.bbiManagerLogs.Name = "bbiManagerLogs";
			this.bbiManagerLogs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiManagerLog_ItemClick);
			// 
			// bbiAbout
			// 
			resources.ApplyResources(this.bbiAbout, "bbiAbout");
			this.bbiAbout.Id = 33;
			this.bbiAbout.Name = "bbiAbout";
			this.bbiAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAbout_ItemClick);
			// 
			// bbiLanguage
			// 
			this.bbiLanguage.ActAsDropDown = true;
			this.bbiLanguage.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiLanguage, "bbiLanguage");
			this.bbiLanguage.DropDownControl = this.mnuLanguages;
			this.bbiLanguage.Id = 18;
			this.bbiLanguage.ImageIndex = 11;
			this.bbiLanguage.LargeImageIndex = 11;
			this.bbiLanguage.Name = "bbiLanguage";
			// 
			// mnuLanguages
			// 
			this.mnuLanguages.Name = "mnuLanguages";
			this.mnuLanguages.Ribbon = this.ribbon;
			// 
			// bbiSettings
			// 
			resources.ApplyResources(this.bbiSettings, "bbiSettings");
			this.bbiSettings.Id = 26;
			this.bbiSettings.ImageIndex = 6;
			this.bbiSettings.LargeImageIndex = 6;
			this.bbiSettings.Name = "bbiSettings";
			this.bbiSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSettings_ItemClick);
			// 
			// icRibbonSmall
			// 
			this.icRibbonSmall.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRibbonSmall.ImageStream")));
			// 
			// bbiRefreshServer
			// 
			this.bbiRefreshServer.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiRefreshServer, "bbiRefreshServer");
			this.bbiRefreshServer.DropDownControl = this.mnuRefreshAll;
			this.bbiRefreshServer.Id = 3;
			this.bbiRefreshServer.ImageIndex = 2;
			this.bbiRefreshServer.LargeImageIndex = 2;
			this.bbiRefreshServer.Name = "bbiRefreshServer";
			this.bbiRefreshServer.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText));
			this.bbiRefreshServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRefreshServer_ItemClick);
			// 
			// mnuRefreshAll
			// 
			this.mnuRefreshAll.ItemLinks.Add(this.bbiRefreshAll);
			this.mnuRefreshAll.Name = "mnuRefreshAll";
			this.mnuRefreshAll.Ribbon = this.ribbon;
			// 
			// bbiRemoveServer
			// 
			this.bbiRemoveServer.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiRemoveServer, "bbiRemoveServer");
			this.bbiRemoveServer.DropDownControl = this.mnuRemoveServer;
			this.bbiRemoveServer.Id = 4;
			this.bbiRemoveServer.ImageIndex = 1;
			this.bbiRemoveServer.LargeImageIndex = 1;
			this.bbiRemoveServer.Name = "bbiRemoveServer";
			this.bbiRemoveServer.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText));
			this.bbiRemoveServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveServer_ItemClick);
			// 
			// mnuRemoveServer
			// 
			this.mnuRemoveServer.ItemLinks.Add(this.bbiRemoveIncludeCams);
			this.mnuRemoveServer.Name = "mnuRemoveServer";
			this.mnuRemoveServer.Ribbon = this.ribbon;
			// 
			// bbiRemoveIncludeCams
			// 
			resources.ApplyResources(this.bbiRemoveIncludeCams, "bbiRemoveIncludeCams");
			this.bbiRemoveIncludeCams.Id = 8;
			this.bbiRemoveIncludeCams.Name = "bbiRemoveIncludeCams";
			this.bbiRemoveIncludeCams.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveCamerasWithServer_ItemClick);
			// 
			// bbiClearServers
			// 
			this.bbiClearServers.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			resources.ApplyResources(this.bbiClearServers, "bbiClearServers");
			this.bbiClearServers.DropDownControl = this.mnuClearServers;
			this.bbiClearServers.Id = 5;
			this.bbiClearServers.ImageIndex = 4;
			this.bbiClearServers.LargeImageIndex = 4;
			this.bbiClearServers.Name = "bbiClearServers";
			this.bbiClearServers.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText));
			this.bbiClearServers.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiClearServers_ItemClick);
			// 
			// mnuClearServers
			// 
			this.mnuClearServers.ItemLinks.Add(this.bbiClearIncludeCams);
			this.mnuClearServers.Name = "mnuClearServers";
			this.mnuClearServers.Ribbon = this.ribbon;
			// 
			// bbiClearIncludeCams
			// 
			resources.ApplyResources(this.bbiClearIncludeCams, "bbiClearIncludeCams");
			this.bbiClearIncludeCams.Id = 7;
			this.bbiClearIncludeCams.Name = "bbiClearIncludeCams";
			this.bbiClearIncludeCams.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveCamerasWithClear_ItemClick);
			// 
			// ctxBtnRefreshServer
			// 
			resources.ApplyResources(this.ctxBtnRefreshServer, "ctxBtnRefreshServer");
			this.ctxBtnRefreshServer.Id = 12;
			this.ctxBtnRefreshServer.ImageIndex = 2;
			this.ctxBtnRefreshServer.LargeImageIndex = 2;
			this.ctxBtnRefreshServer.Name = "ctxBtnRefreshServer";
			this.ctxBtnRefreshServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRefreshServerContext_ItemClick);
			// 
			// ctxBtnRemoveServer
			// 
			resources.ApplyResources(this.ctxBtnRemoveServer, "ctxBtnRemoveServer");
			this.ctxBtnRemoveServer.Id = 13;
			this.ctxBtnRemoveServer.ImageIndex = 1;
			this.ctxBtnRemoveServer.LargeImageIndex = 1;
			this.ctxBtnRemoveServer.Name = "ctxBtnRemoveServer";
			this.ctxBtnRemoveServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveServerContext_ItemClick);
			// 
			// ctxBtnConfigureServer
			// 
			resources.ApplyResources(this.ctxBtnConfigureServer, "ctxBtnConfigureServer");
			this.ctxBtnConfigureServer.Id = 14;
			this.ctxBtnConfigureServer.ImageIndex = 6;
			this.ctxBtnConfigureServer.LargeImageIndex = 6;
			this.ctxBtnConfigureServer.Name = "ctxBtnConfigureServer";
			this.ctxBtnConfigureServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiConfigureServerContext_ItemClick);
			// 
			// bbiMove
			// 
			resources.ApplyResources(this.bbiMove, "bbiMove");
			this.bbiMove.Id = 19;
			this.bbiMove.ImageIndex = 0;
			this.bbiMove.LargeImageIndex = 0;
			this.bbiMove.Name = "bbiMove";
			this.bbiMove.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large));
			// 
			// bbiExit
			// 
			resources.ApplyResources(this.bbiExit, "bbiExit");
			this.bbiExit.Id = 20;
			this.bbiExit.ImageIndex = 1;
			this.bbiExit.LargeImageIndex = 1;
			this.bbiExit.Name = "bbiExit";
			this.bbiExit.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)(DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large));
			// 
			// bbiFullscreen
			// 
			resources.ApplyResources(this.bbiFullscreen, "bbiFullscreen");
			this.bbiFullscreen.Id = 21;
			this.bbiFullscreen.ImageIndex = 12;
			this.bbiFullscreen.LargeImageIndex = 12;
			this.bbiFullscreen.Name = "bbiFullscreen";
			this.bbiFullscreen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiFullscreen_ItemClick);
			// 
			// barLinkContainerItem1
			// 
			resources.ApplyResources(this.barLinkContainerItem1, "barLinkContainerItem1");
			this.barLinkContainerItem1.Id = 32;
			this.barLinkContainerItem1.Name = "barLinkContainerItem1";
			// 
			// icRibbonLarge
			// 
			resources.ApplyResources(this.icRibbonLarge, "icRibbonLarge");
			this.icRibbonLarge.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRibbonLarge.ImageStream")));
			// 
			// rpHome
			// 
			this.rpHome.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgServer,
            this.rpgPlayerConfig,
            this.rpgSettings,
            this.rpgView});
			this.rpHome.Name = "rpHome";
			resources.ApplyResources(this.rpHome, "rpHome");
			// 
			// rpgServer
			// 
			this.rpgServer.ItemLinks.Add(this.bbiAddServer);
			this.rpgServer.ItemLinks.Add(this.bbiConfigServer);
			this.rpgServer.ItemLinks.Add(this.bbiRefreshServer, true);
			this.rpgServer.ItemLinks.Add(this.bbiRemoveServer);
			this.rpgServer.ItemLinks.Add(this.bbiClearServers);
			this.rpgServer.Name = "rpgServer";
			this.rpgServer.ShowCaptionButton = false;
			resources.ApplyResources(this.rpgServer, "rpgServer");
			// 
			// rpgPlayerConfig
			// 
			this.rpgPlayerConfig.ItemLinks.Add(this.bbiNewPlayerConfig);
			this.rpgPlayerConfig.ItemLinks.Add(this.bbiOpenPlayerConfig);
			this.rpgPlayerConfig.ItemLinks.Add(this.bbiSavePlayerCnfg);
			this.rpgPlayerConfig.Name = "rpgPlayerConfig";
			resources.ApplyResources(this.rpgPlayerConfig, "rpgPlayerConfig");
			// 
			// rpgSettings
			// 
			this.rpgSettings.ItemLinks.Add(this.bbiSettings);
			this.rpgSettings.Name = "rpgSettings";
			this.rpgSettings.ShowCaptionButton = false;
			resources.ApplyResources(this.rpgSettings, "rpgSettings");
			// 
			// rpgView
			// 
			this.rpgView.ItemLinks.Add(this.bbiFullscreen);
			this.rpgView.Name = "rpgView";
			this.rpgView.ShowCaptionButton = false;
			resources.ApplyResources(this.rpgView, "rpgView");
			// 
			// repositoryItemComboBox1
			// 
			resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
			this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons"))))});
			this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
			// 
			// repositoryItemTrackBar1
			// 
			this.repositoryItemTrackBar1.LabelAppearance.Options.UseTextOptions = true;
			this.repositoryItemTrackBar1.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.repositoryItemTrackBar1.Name = "repositoryItemTrackBar1";
			// 
			// pnlBody
			// 
			resources.ApplyResources(this.pnlBody, "pnlBody");
			this.pnlBody.Name = "pnlBody";
			// 
			// mnuServerContext
			// 
			this.mnuServerContext.ItemLinks.Add(this.ctxBtnRefreshServer);
			this.mnuServerContext.ItemLinks.Add(this.ctxBtnConfigureServer);
			this.mnuServerContext.ItemLinks.Add(this.ctxBtnRemoveServer, true);
			this.mnuServerContext.Name = "mnuServerContext";
			this.mnuServerContext.Ribbon = this.ribbon;
			// 
			// LiveViewControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlBody);
			this.Controls.Add(this.dpServerOverview);
			this.Controls.Add(this.ribbon);
			this.Name = "LiveViewControl";
			((System.ComponentModel.ISupportInitialize)(this.dockManagerCamview)).EndInit();
			this.dpServerOverview.ResumeLayout(false);
			this.dockPanel1_Container.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.serverTree)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.appMnuLiveView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuLayoutList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuSave)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuConfServer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuLanguages)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.icRibbonSmall)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuRefreshAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuRemoveServer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuClearServers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.icRibbonLarge)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTrackBar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlBody)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mnuServerContext)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}
}
