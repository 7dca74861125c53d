/*
 * Builds the control's designer layout: a ribbon whose category pages link shared buttons, popup
 * and context menus, a status bar, a left-docked tree, and header and body panels, then wires
 * click, drag and tree event handlers.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Utils.Menu;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.View.velveNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;


namespace qualelia.CaptureCAM.Controls
{
    public partial class ServerConfigControl : BaseQualeliaDxControl, IVisualRibbonProvider, ViewModel.ServerConfig.IServiceMonitor, IBodyControlContainer, Utility.IFormInvoker, ICamDiagnosticsMonitor
    {
        /// <summary>
        /// Every component is held in BeginInit or SuspendLayout while it is configured, and is
        /// released only at the end, so the items that link to each other are complete before
        /// layout runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerConfigControl));
            this.ribbon = new qualelia.CaptureCAM.Utility.Controls.RibbonControlEx();
            this.icRibbonSmall = new DevExpress.Utils.ImageCollection(this.components);
            this.bbiEditGroups = new DevExpress.XtraBars.BarButtonItem();
            this.bbiResetPwd = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRemoveUser = new DevExpress.XtraBars.BarButtonItem();
            this.bbiCloneUser = new DevExpress.XtraBars.BarButtonItem();
            this.bbiChangeLogin = new DevExpress.XtraBars.BarButtonItem();
            this.bbiEnterAdminPwd = new DevExpress.XtraBars.BarButtonItem();
            this.bbiApplyUserMgmt = new DevExpress.XtraBars.BarButtonItem();
            this.bbiAddDomainUser = new DevExpress.XtraBars.BarButtonItem();
            this.bbiAddUser = new DevExpress.XtraBars.BarButtonItem();
            this.mnuAddUser = new DevExpress.XtraBars.PopupMenu(this.components);
            this.bbiAddLocalUser = new DevExpress.XtraBars.BarButtonItem();
            this.bbiAddGroup = new DevExpress.XtraBars.BarButtonItem();
            this.mnuAddGroup = new DevExpress.XtraBars.PopupMenu(this.components);
            this.bbiAddLocalUserGroup = new DevExpress.XtraBars.BarButtonItem();
            this.bbiAddDomainUserGroup = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRemoveGroup = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRemoveMembership = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRemoveMembers = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOnvifProfileManagement = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOnvifEncoderManagement = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRefreshOnvifDevice = new DevExpress.XtraBars.BarButtonItem();
            this.bbiDisableUserMgmt = new DevExpress.XtraBars.BarButtonItem();
            this.bbiLoadConfig = new DevExpress.XtraBars.BarButtonItem();
            this.bbiSaveConfig = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExit = new DevExpress.XtraBars.BarButtonItem();
            this.bbiCleanConfig = new DevExpress.XtraBars.BarButtonItem();
            this.bbiUndoPendingChanges = new DevExpress.XtraBars.BarButtonItem();
            this.bbiMoveToHome = new DevExpress.XtraBars.BarButtonItem();
            this.bbiSaveHome = new DevExpress.XtraBars.BarButtonItem();
            this.bbiAxisRebootCam = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOpenWebInterface = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOpenMatroxIntellicam = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOpenMatroxCaptureAssistant = new DevExpress.XtraBars.BarButtonItem();
            this.bbiStartCapture = new DevExpress.XtraBars.BarButtonItem();
            this.bbiStopCapture = new DevExpress.XtraBars.BarButtonItem();
            this.bbiApplyConfiguration = new DevExpress.XtraBars.BarButtonItem();
            this.bbiApplyStorageAllCams = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExportUserManagement = new DevExpress.XtraBars.BarButtonItem();
            this.bbiImportUserManagement = new DevExpress.XtraBars.BarButtonItem();
            this.bbiClearUserManagement = new DevExpress.XtraBars.BarButtonItem();
            this.icRibbonLarge = new DevExpress.Utils.ImageCollection(this.components);
            this.catSecurity = new DevExpress.XtraBars.Ribbon.RibbonPageCategory();
            this.rpUsers = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpDomainUsers = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgDomainActions = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.catCamera = new DevExpress.XtraBars.Ribbon.RibbonPageCategory();
            this.rpOnvifConfig = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgOnvifManagement = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup3 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgApplyOnvif = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpAxis = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgAxisConfig = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgApplyAxis = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpGigE = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgGigEMatrox = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgApplyGige = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpPTZ = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgHome = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgApplyPTZ = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.catStorage = new DevExpress.XtraBars.Ribbon.RibbonPageCategory();
            this.rpStorage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgStorage = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpHome = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgCamConfig = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.bbiAddNewCam = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRemoveCamera = new DevExpress.XtraBars.BarButtonItem();
            this.rpgLogin = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgUserManagement = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgExit = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.dockManager = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.statusbar = new DevExpress.XtraBars.Bar();
            this.bbiStatusLoggedInUser = new DevExpress.XtraBars.BarStaticItem();
            this.bbiStatusError = new DevExpress.XtraBars.BarStaticItem();
            this.barController = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.dpConfigTree = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.configTree = new DevExpress.XtraTreeList.TreeList();
            this.icTree = new DevExpress.Utils.ImageCollection(this.components);
            this.treeviewTooltipController = new DevExpress.Utils.ToolTipController(this.components);
            this.paneltop = new DevExpress.XtraEditors.PanelControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lblServerName = new DevExpress.XtraEditors.LabelControl();
            this.lblLock = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutLock = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.panelBody = new DevExpress.XtraEditors.PanelControl();
            this.mnuContextUser = new qualelia.CaptureCAM.Controls.General.PopupMenuEx(this.components);
            this.mnuContextUserGroup = new qualelia.CaptureCAM.Controls.General.PopupMenuEx(this.components);
            this.mnuContextDomainUser = new qualelia.CaptureCAM.Controls.General.PopupMenuEx(this.components);
            this.mnuContextDomainUserGroup = new qualelia.CaptureCAM.Controls.General.PopupMenuEx(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuAddUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuAddGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barController)).BeginInit();
            this.dpConfigTree.SuspendLayout();
            this.dockPanel1_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.configTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.paneltop)).BeginInit();
            this.paneltop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextUserGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextDomainUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextDomainUserGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbon
            // 
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.Images = this.icRibbonSmall;
            this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.bbiEditGroups,
            this.bbiResetPwd,
            this.bbiRemoveUser,
            this.bbiCloneUser,
            this.bbiChangeLogin,
            this.bbiEnterAdminPwd,
            this.bbiApplyUserMgmt,
            this.bbiAddDomainUser,
            this.bbiAddUser,
            this.bbiAddGroup,
            this.bbiRemoveGroup,
            this.bbiAddDomainUserGroup,
            this.bbiRemoveMembership,
            this.bbiRemoveMembers,
            this.bbiOnvifProfileManagement,
            this.bbiOnvifEncoderManagement,
            this.bbiRefreshOnvifDevice,
            this.bbiDisableUserMgmt,
            this.bbiLoadConfig,
            this.bbiSaveConfig,
            this.bbiExit,
            this.bbiCleanConfig,
            this.bbiUndoPendingChanges,
            this.bbiMoveToHome,
            this.bbiSaveHome,
            this.bbiAxisRebootCam,
            this.bbiOpenWebInterface,
            this.bbiOpenMatroxIntellicam,
            this.bbiOpenMatroxCaptureAssistant,
            this.bbiStartCapture,
            this.bbiStopCapture,
            this.bbiApplyConfiguration,
            this.bbiApplyStorageAllCams,
            this.bbiAddLocalUser,
            this.bbiAddLocalUserGroup,
            this.bbiExportUserManagement,
            this.bbiImportUserManagement,
            this.bbiClearUserManagement});
            this.ribbon.LargeImages = this.icRibbonLarge;
            resources.ApplyResources(this.ribbon, "ribbon");
            this.ribbon.MaxItemId = 23;
            this.ribbon.Name = "ribbon";
            this.ribbon.PageCategories.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageCategory[] {
            this.catSecurity,
            this.catCamera,
            this.catStorage});
            this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpHome});
            // 
            // icRibbonSmall
            // 
            this.icRibbonSmall.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRibbonSmall.ImageStream")));
            // 
            // bbiEditGroups
            // 
            resources.ApplyResources(this.bbiEditGroups, "bbiEditGroups");
            this.bbiEditGroups.Id = 6;
            this.bbiEditGroups.ImageIndex = 7;
            this.bbiEditGroups.LargeImageIndex = 7;
            this.bbiEditGroups.Name = "bbiEditGroups";
            // 
            // bbiResetPwd
            // 
            resources.ApplyResources(this.bbiResetPwd, "bbiResetPwd");
            this.bbiResetPwd.Id = 8;
            this.bbiResetPwd.ImageIndex = 8;
            this.bbiResetPwd.LargeImageIndex = 8;
            this.bbiResetPwd.Name = "bbiResetPwd";
            this.bbiResetPwd.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiResetPwd_ItemClick);
            // 
            // bbiRemoveUser
            // 
            resources.ApplyResources(this.bbiRemoveUser, "bbiRemoveUser");
            this.bbiRemoveUser.Id = 9;
            this.bbiRemoveUser.ImageIndex = 9;
            this.bbiRemoveUser.LargeImageIndex = 9;
            this.bbiRemoveUser.Name = "bbiRemoveUser";
            this.bbiRemoveUser.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveUser_ItemClick);
            // 
            // bbiCloneUser
            // 
            resources.ApplyResources(this.bbiCloneUser, "bbiCloneUser");
            this.bbiCloneUser.Id = 10;
            this.bbiCloneUser.ImageIndex = 10;
            this.bbiCloneUser.LargeImageIndex = 10;
            this.bbiCloneUser.Name = "bbiCloneUser";
            this.bbiCloneUser.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCloneUser_ItemClick);
            // 
            // bbiChangeLogin
            // 
            resources.ApplyResources(this.bbiChangeLogin, "bbiChangeLogin");
            this.bbiChangeLogin.Id = 12;
            this.bbiChangeLogin.ImageIndex = 11;
            this.bbiChangeLogin.LargeImageIndex = 11;
            this.bbiChangeLogin.Name = "bbiChangeLogin";
            this.bbiChangeLogin.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiChangeLogin_ItemClick);
            // 
            // bbiEnterAdminPwd
            // 
            resources.ApplyResources(this.bbiEnterAdminPwd, "bbiEnterAdminPwd");
            this.bbiEnterAdminPwd.Id = 13;
            this.bbiEnterAdminPwd.ImageIndex = 8;
            this.bbiEnterAdminPwd.LargeImageIndex = 8;
            this.bbiEnterAdminPwd.Name = "bbiEnterAdminPwd";
            this.bbiEnterAdminPwd.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiEnterAdminPwd_ItemClick);
            // 
            // bbiApplyUserMgmt
            // 
            resources.ApplyResources(this.bbiApplyUserMgmt, "bbiApplyUserMgmt");
            this.bbiApplyUserMgmt.Id = 14;
            this.bbiApplyUserMgmt.ImageIndex = 5;
            this.bbiApplyUserMgmt.LargeImageIndex = 5;
            this.bbiApplyUserMgmt.Name = "bbiApplyUserMgmt";
            this.bbiApplyUserMgmt.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiApplyUserMgmt_ItemClick);
            // 
            // bbiAddDomainUser
            // 
            resources.ApplyResources(this.bbiAddDomainUser, "bbiAddDomainUser");
            this.bbiAddDomainUser.Id = 15;
            this.bbiAddDomainUser.Name = "bbiAddDomainUser";
            this.bbiAddDomainUser.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddDomainUser_ItemClick);
            // 
            // bbiAddUser
            // 
            this.bbiAddUser.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            resources.ApplyResources(this.bbiAddUser, "bbiAddUser");
            this.bbiAddUser.DropDownControl = this.mnuAddUser;
            this.bbiAddUser.Id = 16;
            this.bbiAddUser.ImageIndex = 14;
            this.bbiAddUser.LargeImageIndex = 14;
            this.bbiAddUser.Name = "bbiAddUser";
            this.bbiAddUser.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddUser_ItemClick);
            // 
            // mnuAddUser
            // 
            this.mnuAddUser.ItemLinks.Add(this.bbiAddLocalUser);
            this.mnuAddUser.ItemLinks.Add(this.bbiAddDomainUser);
            this.mnuAddUser.Name = "mnuAddUser";
            this.mnuAddUser.Ribbon = this.ribbon;
            // 
            // bbiAddLocalUser
            // 
            resources.ApplyResources(this.bbiAddLocalUser, "bbiAddLocalUser");
            this.bbiAddLocalUser.Id = 3;
            this.bbiAddLocalUser.Name = "bbiAddLocalUser";
            this.bbiAddLocalUser.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddUser_ItemClick);
            // 
            // bbiAddGroup
            // 
            this.bbiAddGroup.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            resources.ApplyResources(this.bbiAddGroup, "bbiAddGroup");
            this.bbiAddGroup.DropDownControl = this.mnuAddGroup;
            this.bbiAddGroup.Id = 17;
            this.bbiAddGroup.ImageIndex = 16;
            this.bbiAddGroup.LargeImageIndex = 16;
            this.bbiAddGroup.Name = "bbiAddGroup";
            this.bbiAddGroup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddGroup_ItemClick);
            // 
            // mnuAddGroup
            // 
            this.mnuAddGroup.ItemLinks.Add(this.bbiAddLocalUserGroup);
            this.mnuAddGroup.ItemLinks.Add(this.bbiAddDomainUserGroup);
            this.mnuAddGroup.Name = "mnuAddGroup";
            this.mnuAddGroup.Ribbon = this.ribbon;
            // 
            // bbiAddLocalUserGroup
            // 
            resources.ApplyResources(this.bbiAddLocalUserGroup, "bbiAddLocalUserGroup");
            this.bbiAddLocalUserGroup.Id = 4;
            this.bbiAddLocalUserGroup.Name = "bbiAddLocalUserGroup";
            this.bbiAddLocalUserGroup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddGroup_ItemClick);
            // 
            // bbiAddDomainUserGroup
            // 
            resources.ApplyResources(this.bbiAddDomainUserGroup, "bbiAddDomainUserGroup");
            this.bbiAddDomainUserGroup.Id = 19;
            this.bbiAddDomainUserGroup.Name = "bbiAddDomainUserGroup";
            this.bbiAddDomainUserGroup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddDomainUserGroup_ItemClick);
            // 
            // bbiRemoveGroup
            // 
            resources.ApplyResources(this.bbiRemoveGroup, "bbiRemoveGroup");
            this.bbiRemoveGroup.Id = 18;
            this.bbiRemoveGroup.ImageIndex = 15;
            this.bbiRemoveGroup.LargeImageIndex = 15;
            this.bbiRemoveGroup.Name = "bbiRemoveGroup";
            this.bbiRemoveGroup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveGroup_ItemClick);
            // 
            // bbiRemoveMembership
            // 
            resources.ApplyResources(this.bbiRemoveMembership, "bbiRemoveMembership");
            this.bbiRemoveMembership.Id = 20;
            this.bbiRemoveMembership.ImageIndex = 7;
            this.bbiRemoveMembership.LargeImageIndex = 7;
            this.bbiRemoveMembership.Name = "bbiRemoveMembership";
            this.bbiRemoveMembership.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveMembership_ItemClick);
            // 
            // bbiRemoveMembers
            // 
            resources.ApplyResources(this.bbiRemoveMembers, "bbiRemoveMembers");
            this.bbiRemoveMembers.Id = 21;
            this.bbiRemoveMembers.ImageIndex = 19;
            this.bbiRemoveMembers.LargeImageIndex = 19;
            this.bbiRemoveMembers.Name = "bbiRemoveMembers";
            this.bbiRemoveMembers.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveMembership_ItemClick);
            // 
            // bbiOnvifProfileManagement
            // 
            resources.ApplyResources(this.bbiOnvifProfileManagement, "bbiOnvifProfileManagement");
            this.bbiOnvifProfileManagement.Id = 22;
            this.bbiOnvifProfileManagement.ImageIndex = 20;
            this.bbiOnvifProfileManagement.LargeImageIndex = 20;
            this.bbiOnvifProfileManagement.Name = "bbiOnvifProfileManagement";
            this.bbiOnvifProfileManagement.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOnvifProfileManagement_ItemClick);
            // 
            // bbiOnvifEncoderManagement
            // 
            resources.ApplyResources(this.bbiOnvifEncoderManagement, "bbiOnvifEncoderManagement");
            this.bbiOnvifEncoderManagement.Id = 24;
            this.bbiOnvifEncoderManagement.ImageIndex = 21;
            this.bbiOnvifEncoderManagement.LargeImageIndex = 21;
            this.bbiOnvifEncoderManagement.Name = "bbiOnvifEncoderManagement";
            this.bbiOnvifEncoderManagement.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOnvifEncoderManagement_ItemClick);
            // 
            // bbiRefreshOnvifDevice
            // 
            resources.ApplyResources(this.bbiRefreshOnvifDevice, "bbiRefreshOnvifDevice");
            this.bbiRefreshOnvifDevice.Id = 25;
            this.bbiRefreshOnvifDevice.ImageIndex = 2;
            this.bbiRefreshOnvifDevice.LargeImageIndex = 2;
            this.bbiRefreshOnvifDevice.Name = "bbiRefreshOnvifDevice";
            this.bbiRefreshOnvifDevice.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRefreshOnvifDevice_ItemClick);
            // 
            // bbiDisableUserMgmt
            // 
            resources.ApplyResources(this.bbiDisableUserMgmt, "bbiDisableUserMgmt");
            this.bbiDisableUserMgmt.Id = 30;
            this.bbiDisableUserMgmt.ImageIndex = 22;
            this.bbiDisableUserMgmt.LargeImageIndex = 22;
            this.bbiDisableUserMgmt.Name = "bbiDisableUserMgmt";
            this.bbiDisableUserMgmt.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDisableUserMgmt_ItemClick);
            // 
            // bbiLoadConfig
            // 
            resources.ApplyResources(this.bbiLoadConfig, "bbiLoadConfig");
            this.bbiLoadConfig.Id = 31;
            this.bbiLoadConfig.ImageIndex = 23;
            this.bbiLoadConfig.LargeImageIndex = 23;
            this.bbiLoadConfig.Name = "bbiLoadConfig";
            this.bbiLoadConfig.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText 
            | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.bbiLoadConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiLoadConfig_ItemClick);
            // 
            // bbiSaveConfig
            // 
            resources.ApplyResources(this.bbiSaveConfig, "bbiSaveConfig");
            this.bbiSaveConfig.Id = 32;
            this.bbiSaveConfig.ImageIndex = 24;
            this.bbiSaveConfig.LargeImageIndex = 24;
            this.bbiSaveConfig.Name = "bbiSaveConfig";
            this.bbiSaveConfig.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText 
            | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.bbiSaveConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSaveConfig_ItemClick);
            // 
            // bbiExit
            // 
            resources.ApplyResources(this.bbiExit, "bbiExit");
            this.bbiExit.Id = 33;
            this.bbiExit.ImageIndex = 25;
            this.bbiExit.LargeImageIndex = 25;
            this.bbiExit.Name = "bbiExit";
            this.bbiExit.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.bbiExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExit_ItemClick);
            // 
            // bbiCleanConfig
            // 
            resources.ApplyResources(this.bbiCleanConfig, "bbiCleanConfig");
            this.bbiCleanConfig.Id = 34;
            this.bbiCleanConfig.ImageIndex = 26;
            this.bbiCleanConfig.LargeImageIndex = 26;
            this.bbiCleanConfig.Name = "bbiCleanConfig";
            this.bbiCleanConfig.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText 
            | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.bbiCleanConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCleanConfig_ItemClick);
            // 
            // bbiUndoPendingChanges
            // 
            resources.ApplyResources(this.bbiUndoPendingChanges, "bbiUndoPendingChanges");
            this.bbiUndoPendingChanges.Id = 35;
            this.bbiUndoPendingChanges.ImageIndex = 27;
            this.bbiUndoPendingChanges.LargeImageIndex = 27;
            this.bbiUndoPendingChanges.Name = "bbiUndoPendingChanges";
            this.bbiUndoPendingChanges.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.bbiUndoPendingChanges.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiUndoPendingChanges_ItemClick);
            // 
            // bbiMoveToHome
            // 
            resources.ApplyResources(this.bbiMoveToHome, "bbiMoveToHome");
            this.bbiMoveToHome.Id = 37;
            this.bbiMoveToHome.ImageIndex = 28;
            this.bbiMoveToHome.LargeImageIndex = 28;
            this.bbiMoveToHome.Name = "bbiMoveToHome";
            this.bbiMoveToHome.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiMoveToHome_ItemClick);
            // 
            // bbiSaveHome
            // 
            resources.ApplyResources(this.bbiSaveHome, "bbiSaveHome");
            this.bbiSaveHome.Id = 38;
            this.bbiSaveHome.ImageIndex = 29;
            this.bbiSaveHome.LargeImageIndex = 29;
            this.bbiSaveHome.Name = "bbiSaveHome";
            this.bbiSaveHome.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSaveHome_ItemClick);
            // 
            // bbiAxisRebootCam
            // 
            resources.ApplyResources(this.bbiAxisRebootCam, "bbiAxisRebootCam");
            this.bbiAxisRebootCam.Id = 39;
            this.bbiAxisRebootCam.ImageIndex = 30;
            this.bbiAxisRebootCam.LargeImageIndex = 30;
            this.bbiAxisRebootCam.Name = "bbiAxisRebootCam";
            this.bbiAxisRebootCam.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAxisRebootCam_ItemClick);
            // 
            // bbiOpenWebInterface
            // 
            resources.ApplyResources(this.bbiOpenWebInterface, "bbiOpenWebInterface");
            this.bbiOpenWebInterface.Id = 40;
            this.bbiOpenWebInterface.ImageIndex = 31;
            this.bbiOpenWebInterface.LargeImageIndex = 31;
            this.bbiOpenWebInterface.Name = "bbiOpenWebInterface";
            this.bbiOpenWebInterface.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAxisOpenWebInterface_ItemClick);
            // 
            // bbiOpenMatroxIntellicam
            // 
            resources.ApplyResources(this.bbiOpenMatroxIntellicam, "bbiOpenMatroxIntellicam");
            this.bbiOpenMatroxIntellicam.Id = 44;
            this.bbiOpenMatroxIntellicam.ImageIndex = 33;
            this.bbiOpenMatroxIntellicam.LargeImageIndex = 33;
            this.bbiOpenMatroxIntellicam.Name = "bbiOpenMatroxIntellicam";
            this.bbiOpenMatroxIntellicam.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOpenMatroxIntellicam_ItemClick);
            // 
            // bbiOpenMatroxCaptureAssistant
            // 
            resources.ApplyResources(this.bbiOpenMatroxCaptureAssistant, "bbiOpenMatroxCaptureAssistant");
            this.bbiOpenMatroxCaptureAssistant.Id = 45;
            this.bbiOpenMatroxCaptureAssistant.ImageIndex = 32;
            this.bbiOpenMatroxCaptureAssistant.LargeImageIndex = 32;
            this.bbiOpenMatroxCaptureAssistant.Name = "bbiOpenMatroxCaptureAssistant";
            this.bbiOpenMatroxCaptureAssistant.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOpenMatroxCaptureAssistant_ItemClick);
            // 
            // bbiStartCapture
            // 
            resources.ApplyResources(this.bbiStartCapture, "bbiStartCapture");
            this.bbiStartCapture.Id = 64;
            this.bbiStartCapture.ImageIndex = 38;
            this.bbiStartCapture.LargeImageIndex = 38;
            this.bbiStartCapture.Name = "bbiStartCapture";
            this.bbiStartCapture.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiStartCapture_ItemClick);
            // 
            // bbiStopCapture
            // 
            resources.ApplyResources(this.bbiStopCapture, "bbiStopCapture");
            this.bbiStopCapture.Id = 65;
            this.bbiStopCapture.ImageIndex = 39;
            this.bbiStopCapture.LargeImageIndex = 39;
            this.bbiStopCapture.Name = "bbiStopCapture";
            this.bbiStopCapture.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiStopCapture_ItemClick);
            // 
            // bbiApplyConfiguration
            // 
            resources.ApplyResources(this.bbiApplyConfiguration, "bbiApplyConfiguration");
            this.bbiApplyConfiguration.Id = 1;
            this.bbiApplyConfiguration.ImageIndex = 5;
            this.bbiApplyConfiguration.LargeImageIndex = 5;
            this.bbiApplyConfiguration.Name = "bbiApplyConfiguration";
            this.bbiApplyConfiguration.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiApplyConfiguration_ItemClick);
            // 
            // bbiApplyStorageAllCams
            // 
            resources.ApplyResources(this.bbiApplyStorageAllCams, "bbiApplyStorageAllCams");
            this.bbiApplyStorageAllCams.Id = 2;
            this.bbiApplyStorageAllCams.ImageIndex = 40;
            this.bbiApplyStorageAllCams.LargeImageIndex = 40;
            this.bbiApplyStorageAllCams.Name = "bbiApplyStorageAllCams";
            this.bbiApplyStorageAllCams.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiApplyStorageAllCams_ItemClick);
            // 
            // bbiExportUserManagement
            // 
            resources.ApplyResources(this.bbiExportUserManagement, "bbiExportUserManagement");
            this.bbiExportUserManagement.Id = 5;
            this.bbiExportUserManagement.ImageIndex = 24;
            this.bbiExportUserManagement.LargeImageIndex = 24;
            this.bbiExportUserManagement.Name = "bbiExportUserManagement";
            this.bbiExportUserManagement.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText 
            | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.bbiExportUserManagement.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExportUserManagement_ItemClick);
            // 
            // bbiImportUserManagement
            // 
            resources.ApplyResources(this.bbiImportUserManagement, "bbiImportUserManagement");
            this.bbiImportUserManagement.Id = 6;
            this.bbiImportUserManagement.ImageIndex = 23;
            this.bbiImportUserManagement.LargeImageIndex = 23;
            this.bbiImportUserManagement.Name = "bbiImportUserManagement";
            this.bbiImportUserManagement.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText 
            | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.bbiImportUserManagement.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiImportUserManagement_ItemClick);
            // 
            // bbiClearUserManagement
            // 
            resources.ApplyResources(this.bbiClearUserManagement, "bbiClearUserManagement");
            this.bbiClearUserManagement.Id = 13;
            this.bbiClearUserManagement.ImageIndex = 26;
            this.bbiClearUserManagement.LargeImageIndex = 26;
            this.bbiClearUserManagement.Name = "bbiClearUserManagement";
            this.bbiClearUserManagement.RibbonStyle = ((DevExpress.XtraBars.Ribbon.RibbonItemStyles)((DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText 
            | DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText)));
            this.bbiClearUserManagement.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiClearUserManagement_ItemClick);
            // 
            // icRibbonLarge
            // 
            resources.ApplyResources(this.icRibbonLarge, "icRibbonLarge");
            this.icRibbonLarge.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRibbonLarge.ImageStream")));
            // 
            // catSecurity
            // 
            this.catSecurity.Name = "catSecurity";
            this.catSecurity.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpUsers,
            this.rpDomainUsers});
            resources.ApplyResources(this.catSecurity, "catSecurity");
            // 
            // rpUsers
            // 
            this.rpUsers.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup2,
            this.ribbonPageGroup1});
            this.rpUsers.Name = "rpUsers";
            resources.ApplyResources(this.rpUsers, "rpUsers");
            // 
            // ribbonPageGroup2
            // 
            this.ribbonPageGroup2.ItemLinks.Add(this.bbiResetPwd);
            this.ribbonPageGroup2.ItemLinks.Add(this.bbiRemoveUser);
            this.ribbonPageGroup2.ItemLinks.Add(this.bbiCloneUser);
            this.ribbonPageGroup2.ItemLinks.Add(this.bbiRemoveMembers, true);
            this.ribbonPageGroup2.Name = "ribbonPageGroup2";
            resources.ApplyResources(this.ribbonPageGroup2, "ribbonPageGroup2");
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.bbiRemoveGroup);
            this.ribbonPageGroup1.ItemLinks.Add(this.bbiRemoveMembership);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            resources.ApplyResources(this.ribbonPageGroup1, "ribbonPageGroup1");
            // 
            // rpDomainUsers
            // 
            this.rpDomainUsers.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgDomainActions});
            this.rpDomainUsers.Name = "rpDomainUsers";
            resources.ApplyResources(this.rpDomainUsers, "rpDomainUsers");
            // 
            // rpgDomainActions
            // 
            this.rpgDomainActions.ItemLinks.Add(this.bbiRemoveUser);
            this.rpgDomainActions.ItemLinks.Add(this.bbiRemoveGroup);
            this.rpgDomainActions.Name = "rpgDomainActions";
            this.rpgDomainActions.ShowCaptionButton = false;
            resources.ApplyResources(this.rpgDomainActions, "rpgDomainActions");
            // 
            // catCamera
            // 
            resources.ApplyResources(this.catCamera, "catCamera");
            this.catCamera.Name = "catCamera";
            this.catCamera.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpOnvifConfig,
            this.rpAxis,
            this.rpGigE,
            this.rpPTZ});
            // 
            // rpOnvifConfig
            // 
            this.rpOnvifConfig.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgOnvifManagement,
            this.ribbonPageGroup3,
            this.rpgApplyOnvif});
            this.rpOnvifConfig.Name = "rpOnvifConfig";
            resources.ApplyResources(this.rpOnvifConfig, "rpOnvifConfig");
            // 
            // rpgOnvifManagement
            // 
            this.rpgOnvifManagement.ItemLinks.Add(this.bbiOnvifProfileManagement);
            this.rpgOnvifManagement.ItemLinks.Add(this.bbiOnvifEncoderManagement);
            this.rpgOnvifManagement.ItemLinks.Add(this.bbiRefreshOnvifDevice, true);
            this.rpgOnvifManagement.Name = "rpgOnvifManagement";
            resources.ApplyResources(this.rpgOnvifManagement, "rpgOnvifManagement");
            // 
            // ribbonPageGroup3
            // 
            this.ribbonPageGroup3.ItemLinks.Add(this.bbiOpenWebInterface);
            this.ribbonPageGroup3.Name = "ribbonPageGroup3";
            resources.ApplyResources(this.ribbonPageGroup3, "ribbonPageGroup3");
            // 
            // rpgApplyOnvif
            // 
            this.rpgApplyOnvif.AllowTextClipping = false;
            this.rpgApplyOnvif.ItemLinks.Add(this.bbiApplyConfiguration);
            this.rpgApplyOnvif.Name = "rpgApplyOnvif";
            this.rpgApplyOnvif.ShowCaptionButton = false;
            resources.ApplyResources(this.rpgApplyOnvif, "rpgApplyOnvif");
            // 
            // rpAxis
            // 
            this.rpAxis.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgAxisConfig,
            this.rpgApplyAxis});
            this.rpAxis.Name = "rpAxis";
            resources.ApplyResources(this.rpAxis, "rpAxis");
            // 
            // rpgAxisConfig
            // 
            this.rpgAxisConfig.ItemLinks.Add(this.bbiAxisRebootCam);
            this.rpgAxisConfig.ItemLinks.Add(this.bbiOpenWebInterface);
            this.rpgAxisConfig.Name = "rpgAxisConfig";
            resources.ApplyResources(this.rpgAxisConfig, "rpgAxisConfig");
            // 
            // rpgApplyAxis
            // 
            this.rpgApplyAxis.AllowTextClipping = false;
            this.rpgApplyAxis.ItemLinks.Add(this.bbiApplyConfiguration);
            this.rpgApplyAxis.Name = "rpgApplyAxis";
            this.rpgApplyAxis.ShowCaptionButton = false;
            resources.ApplyResources(this.rpgApplyAxis, "rpgApplyAxis");
            // 
            // rpGigE
            // 
            this.rpGigE.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgGigEMatrox,
            this.rpgApplyGige});
            this.rpGigE.Name = "rpGigE";
            resources.ApplyResources(this.rpGigE, "rpGigE");
            // 
            // rpgGigEMatrox
            // 
            this.rpgGigEMatrox.ItemLinks.Add(this.bbiOpenMatroxIntellicam);
            this.rpgGigEMatrox.ItemLinks.Add(this.bbiOpenMatroxCaptureAssistant);
            this.rpgGigEMatrox.Name = "rpgGigEMatrox";
            resources.ApplyResources(this.rpgGigEMatrox, "rpgGigEMatrox");
            // 
            // rpgApplyGige
            // 
            this.rpgApplyGige.AllowTextClipping = false;
            this.rpgApplyGige.ItemLinks.Add(this.bbiApplyConfiguration);
            this.rpgApplyGige.Name = "rpgApplyGige";
            this.rpgApplyGige.ShowCaptionButton = false;
            resources.ApplyResources(this.rpgApplyGige, "rpgApplyGige");
            // 
            // rpPTZ
            // 
            this.rpPTZ.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgHome,
            this.rpgApplyPTZ});
            this.rpPTZ.Name = "rpPTZ";
            resources.ApplyResources(this.rpPTZ, "rpPTZ");
            // 
            // rpgHome
            // 
            this.rpgHome.ItemLinks.Add(this.bbiMoveToHome);
            this.rpgHome.ItemLinks.Add(this.bbiSaveHome);
            this.rpgHome.Name = "rpgHome";
            resources.ApplyResources(this.rpgHome, "rpgHome");
            // 
            // rpgApplyPTZ
            // 
            this.rpgApplyPTZ.AllowTextClipping = false;
            this.rpgApplyPTZ.ItemLinks.Add(this.bbiApplyConfiguration);
            this.rpgApplyPTZ.Name = "rpgApplyPTZ";
            this.rpgApplyPTZ.ShowCaptionButton = false;
            resources.ApplyResources(this.rpgApplyPTZ, "rpgApplyPTZ");
            // 
            // catStorage
            // 
            resources.ApplyResources(this.catStorage, "catStorage");
            this.catStorage.Name = "catStorage";
            this.catStorage.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpStorage});
            // 
            // rpStorage
            // 
            this.rpStorage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgStorage});
            this.rpStorage.Name = "rpStorage";
            resources.ApplyResources(this.rpStorage, "rpStorage");
            // 
            // rpgStorage
            // 
            this.rpgStorage.ItemLinks.Add(this.bbiApplyStorageAllCams);
            this.rpgStorage.Name = "rpgStorage";
            this.rpgStorage.ShowCaptionButton = false;
            resources.ApplyResources(this.rpgStorage, "rpgStorage");
            // 
            // rpHome
            // 
            this.rpHome.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgCamConfig,
            this.rpgLogin,
            this.rpgUserManagement,
            this.rpgExit});
            this.rpHome.Name = "rpHome";
            resources.ApplyResources(this.rpHome, "rpHome");
            // 
            // rpgCamConfig
            // 
            this.rpgCamConfig.ItemLinks.Add(this.bbiStartCapture);
            this.rpgCamConfig.ItemLinks.Add(this.bbiStopCapture);
            this.rpgCamConfig.ItemLinks.Add(this.bbiCleanConfig, true);
            this.rpgCamConfig.ItemLinks.Add(this.bbiLoadConfig);
            this.rpgCamConfig.ItemLinks.Add(this.bbiSaveConfig);
            this.rpgCamConfig.ItemLinks.Add(this.bbiUndoPendingChanges);
            this.rpgCamConfig.ItemLinks.Add(this.bbiAddNewCam, true);
            this.rpgCamConfig.ItemLinks.Add(this.bbiApplyConfiguration);
            this.rpgCamConfig.ItemLinks.Add(this.bbiRemoveCamera, true);
            this.rpgCamConfig.Name = "rpgCamConfig";
            resources.ApplyResources(this.rpgCamConfig, "rpgCamConfig");
            //
            // bbiAddNewCam
            // 
            resources.ApplyResources(this.bbiAddNewCam, "bbiAddNewCam");
            this.bbiAddNewCam.Id = 1;
            this.bbiAddNewCam.ImageIndex = 4;
            this.bbiAddNewCam.LargeImageIndex = 4;
            this.bbiAddNewCam.Name = "bbiAddNewCam";
            this.bbiAddNewCam.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiAddNewCam_ItemClick);
            // 
            // bbiRemoveCamera
            // 
            resources.ApplyResources(this.bbiRemoveCamera, "bbiRemoveCamera");
            this.bbiRemoveCamera.Id = 4;
            this.bbiRemoveCamera.ImageIndex = 6;
            this.bbiRemoveCamera.LargeImageIndex = 6;
            this.bbiRemoveCamera.Name = "bbiRemoveCamera";
            this.bbiRemoveCamera.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRemoveCamera_ItemClick);
            // 
            // rpgLogin
            // 
            this.rpgLogin.ItemLinks.Add(this.bbiChangeLogin);
            this.rpgLogin.ItemLinks.Add(this.bbiEnterAdminPwd);
            this.rpgLogin.Name = "rpgLogin";
            resources.ApplyResources(this.rpgLogin, "rpgLogin");
            // 
            // rpgUserManagement
            // 
            this.rpgUserManagement.ItemLinks.Add(this.bbiDisableUserMgmt);
            this.rpgUserManagement.ItemLinks.Add(this.bbiAddUser, true);
            this.rpgUserManagement.ItemLinks.Add(this.bbiAddGroup);
            this.rpgUserManagement.ItemLinks.Add(this.bbiClearUserManagement, true);
            this.rpgUserManagement.ItemLinks.Add(this.bbiImportUserManagement);
            this.rpgUserManagement.ItemLinks.Add(this.bbiExportUserManagement);
            this.rpgUserManagement.ItemLinks.Add(this.bbiApplyUserMgmt, true);
            this.rpgUserManagement.Name = "rpgUserManagement";
            resources.ApplyResources(this.rpgUserManagement, "rpgUserManagement");
            // 
            // rpgExit
            // 
            this.rpgExit.AllowMinimize = false;
            this.rpgExit.ItemLinks.Add(this.bbiExit);
            this.rpgExit.Name = "rpgExit";
            resources.ApplyResources(this.rpgExit, "rpgExit");
            // 
            // dockManager
            // 
            this.dockManager.Form = this;
            this.dockManager.MenuManager = this.barManager;
            this.dockManager.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.dpConfigTree});
            this.dockManager.TopZIndexControls.AddRange(new string[] {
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
            // barManager
            // 
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.statusbar});
            this.barManager.Controller = this.barController;
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.DockManager = this.dockManager;
            this.barManager.Form = this;
            this.barManager.Images = this.icRibbonSmall;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.bbiStatusLoggedInUser,
            this.bbiStatusError});
            this.barManager.LargeImages = this.icRibbonLarge;
            this.barManager.MaxItemId = 5;
            this.barManager.StatusBar = this.statusbar;
            // 
            // statusbar
            // 
            this.statusbar.BarName = "Status bar";
            this.statusbar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusbar.DockCol = 0;
            this.statusbar.DockRow = 0;
            this.statusbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiStatusLoggedInUser),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiStatusError)});
            this.statusbar.OptionsBar.AllowQuickCustomization = false;
            this.statusbar.OptionsBar.DrawDragBorder = false;
            this.statusbar.OptionsBar.UseWholeRow = true;
            resources.ApplyResources(this.statusbar, "statusbar");
            // 
            // bbiStatusLoggedInUser
            // 
            this.bbiStatusLoggedInUser.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.bbiStatusLoggedInUser, "bbiStatusLoggedInUser");
            this.bbiStatusLoggedInUser.Id = 2;
            this.bbiStatusLoggedInUser.Name = "bbiStatusLoggedInUser";
            this.bbiStatusLoggedInUser.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.bbiStatusLoggedInUser.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // bbiStatusError
            // 
            this.bbiStatusError.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.bbiStatusError, "bbiStatusError");
            this.bbiStatusError.Id = 3;
            this.bbiStatusError.ItemAppearance.Normal.Font = ((System.Drawing.Font)(resources.GetObject("bbiStatusError.ItemAppearance.Normal.Font")));
            this.bbiStatusError.ItemAppearance.Normal.ForeColor = ((System.Drawing.Color)(resources.GetObject("bbiStatusError.ItemAppearance.Normal.ForeColor")));
            this.bbiStatusError.ItemAppearance.Normal.Options.UseFont = true;
            this.bbiStatusError.ItemAppearance.Normal.Options.UseForeColor = true;
            this.bbiStatusError.Name = "bbiStatusError";
            this.bbiStatusError.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.bbiStatusError.TextAlignment = System.Drawing.StringAlignment.Near;
            this.bbiStatusError.ItemDoubleClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiStatusError_ItemDoubleClick);
            // 
            // barController
            // 
            this.barController.LookAndFeel.SkinName = "Office 2016 Colorful";
            this.barController.LookAndFeel.UseDefaultLookAndFeel = false;
            this.barController.PaintStyleName = "Skin";
            this.barController.PropertiesBar.AllowLinkLighting = false;
            this.barController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
            this.barController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            // 
            // dpConfigTree
            // 
            this.dpConfigTree.Controls.Add(this.dockPanel1_Container);
            this.dpConfigTree.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.dpConfigTree.ID = new System.Guid("9383151e-bf75-4271-acdd-e0e45e858dda");
            resources.ApplyResources(this.dpConfigTree, "dpConfigTree");
            this.dpConfigTree.Name = "dpConfigTree";
            this.dpConfigTree.Options.ShowCloseButton = false;
            this.dpConfigTree.OriginalSize = new System.Drawing.Size(214, 200);
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Controls.Add(this.configTree);
            resources.ApplyResources(this.dockPanel1_Container, "dockPanel1_Container");
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            // 
            // configTree
            // 
            this.configTree.AllowDrop = true;
            resources.ApplyResources(this.configTree, "configTree");
            this.configTree.Name = "configTree";
            this.configTree.OptionsBehavior.Editable = false;
            this.configTree.OptionsBehavior.ImmediateEditor = false;
            this.configTree.OptionsBehavior.ReadOnly = true;
            this.configTree.OptionsCustomization.AllowBandMoving = false;
            this.configTree.OptionsCustomization.AllowBandResizing = false;
            this.configTree.OptionsCustomization.AllowColumnMoving = false;
            this.configTree.OptionsCustomization.AllowColumnResizing = false;
            this.configTree.OptionsCustomization.AllowQuickHideColumns = false;
            this.configTree.OptionsCustomization.ShowBandsInCustomizationForm = false;
            this.configTree.OptionsLayout.AddNewColumns = false;
            this.configTree.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.configTree.OptionsSelection.MultiSelect = true;
            this.configTree.OptionsView.ShowColumns = false;
            this.configTree.OptionsView.ShowHorzLines = false;
            this.configTree.OptionsView.ShowIndicator = false;
            this.configTree.OptionsView.ShowVertLines = false;
            this.configTree.StateImageList = this.icTree;
            this.configTree.ToolTipController = this.treeviewTooltipController;
            this.configTree.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.configTree_GetStateImage);
            this.configTree.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.configTree_NodeCellStyle);
            this.configTree.BeforeFocusNode += new DevExpress.XtraTreeList.BeforeFocusNodeEventHandler(this.configTree_BeforeFocusNode);
            this.configTree.CalcNodeDragImageIndex += new DevExpress.XtraTreeList.CalcNodeDragImageIndexEventHandler(this.configTree_CalcNodeDragImageIndex);
            this.configTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.configTree_DragDrop);
            this.configTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.configTree_DragEnter);
            this.configTree.DragOver += new System.Windows.Forms.DragEventHandler(this.configTree_DragOver);
            this.configTree.DragLeave += new System.EventHandler(this.configTree_DragLeave);
            this.configTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.configTree_KeyUp);
            this.configTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.configTree_MouseDown);
            this.configTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.configTree_MouseMove);
            this.configTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.configTree_MouseUp);
            // 
            // icTree
            // 
            this.icTree.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icTree.ImageStream")));
            // 
            // treeviewTooltipController
            // 
            this.treeviewTooltipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.treeviewTooltipController_GetActiveObjectInfo);
            // 
            // paneltop
            // 
            this.paneltop.Controls.Add(this.layoutControl1);
            resources.ApplyResources(this.paneltop, "paneltop");
            this.paneltop.Name = "paneltop";
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.lblServerName);
            this.layoutControl1.Controls.Add(this.lblLock);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // lblServerName
            // 
            this.lblServerName.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblServerName.Appearance.Font")));
            this.lblServerName.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblServerName.Appearance.ForeColor")));
            this.lblServerName.Appearance.Options.UseFont = true;
            this.lblServerName.Appearance.Options.UseForeColor = true;
            this.lblServerName.Appearance.Options.UseTextOptions = true;
            this.lblServerName.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.lblServerName, "lblServerName");
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.StyleController = this.layoutControl1;
            // 
            // lblLock
            // 
            resources.ApplyResources(this.lblLock, "lblLock");
            this.lblLock.Appearance.Image = global::qualelia.CaptureCAM.Properties.Resources.lock_32;
            this.lblLock.Appearance.Options.UseImage = true;
            this.lblLock.Name = "lblLock";
            this.lblLock.StyleController = this.layoutControl1;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutLock,
            this.layoutControlItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(912, 56);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutLock
            // 
            this.layoutLock.Control = this.lblLock;
            this.layoutLock.Location = new System.Drawing.Point(0, 0);
            this.layoutLock.Name = "layoutLock";
            this.layoutLock.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            this.layoutLock.Size = new System.Drawing.Size(56, 56);
            this.layoutLock.TextSize = new System.Drawing.Size(0, 0);
            this.layoutLock.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblServerName;
            this.layoutControlItem2.Location = new System.Drawing.Point(56, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            this.layoutControlItem2.Size = new System.Drawing.Size(856, 56);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // panelBody
            // 
            resources.ApplyResources(this.panelBody, "panelBody");
            this.panelBody.Name = "panelBody";
            // 
            // mnuContextUser
            // 
            this.mnuContextUser.ItemLinks.Add(this.bbiAddUser);
            this.mnuContextUser.ItemLinks.Add(this.bbiCloneUser);
            this.mnuContextUser.ItemLinks.Add(this.bbiRemoveUser);
            this.mnuContextUser.ItemLinks.Add(this.bbiChangeLogin);
            this.mnuContextUser.ItemLinks.Add(this.bbiResetPwd);
            this.mnuContextUser.Name = "mnuContextUser";
            this.mnuContextUser.Ribbon = this.ribbon;
            // 
            // mnuContextUserGroup
            // 
            this.mnuContextUserGroup.ItemLinks.Add(this.bbiAddGroup);
            this.mnuContextUserGroup.ItemLinks.Add(this.bbiRemoveGroup);
            this.mnuContextUserGroup.Name = "mnuContextUserGroup";
            this.mnuContextUserGroup.Ribbon = this.ribbon;
            // 
            // mnuContextDomainUser
            // 
            this.mnuContextDomainUser.ItemLinks.Add(this.bbiRemoveUser);
            this.mnuContextDomainUser.Name = "mnuContextDomainUser";
            this.mnuContextDomainUser.Ribbon = this.ribbon;
            // 
            // mnuContextDomainUserGroup
            // 
            this.mnuContextDomainUserGroup.ItemLinks.Add(this.bbiRemoveGroup);
            this.mnuContextDomainUserGroup.Name = "mnuContextDomainUserGroup";
            this.mnuContextDomainUserGroup.Ribbon = this.ribbon;
            // 
            // ServerConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.panelBody);
            this.Controls.Add(this.paneltop);
            this.Controls.Add(this.dpConfigTree);
            this.Controls.Add(this.ribbon);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ServerConfigControl";
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuAddUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuAddGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icRibbonLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barController)).EndInit();
            this.dpConfigTree.ResumeLayout(false);
            this.dockPanel1_Container.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.configTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.paneltop)).EndInit();
            this.paneltop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextUserGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextDomainUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuContextDomainUserGroup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
