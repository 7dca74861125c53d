/*
 * Hosts the server configuration screen: a docked configuration tree, a body panel, a status bar
 * and a ribbon whose pages and categories are taken out of this control and kept in arrays. The
 * constructor requires a view model and runs setup in a fixed order: designer components, then
 * images and the lock tooltip, then the tree, the data bindings and finally the ribbon. Once the
 * control loads, an FPS usage bar is added to the status bar and bound one-way to the view model's
 * CurrFpsUsage. InitCamControls rebuilds the three camera wizard pages on demand, and the
 * drag-and-drop fields feed the DropNode setter, which repaints the affected tree nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Controls.UserManagement;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.View.velveNor;
using System.Windows.Forms.VisualStyles;

namespace qualelia.CaptureCAM.Controls
{
    [System.Reflection.Obfuscation]
    public partial class ServerConfigControl : BaseQualeliaDxControl, IVisualRibbonProvider, IServiceMonitor, IBodyControlContainer, IFormInvoker, ICamDiagnosticsMonitor
    {
        #region private CONST MEMBERS
        /// <summary>
        /// Property that indicator the server host computername (used from viewmodel to control)
        /// </summary>
        public const string ServerHostPropertyName = "ServerName";
        /// <summary>
        /// Property referring the current body control.
        /// </summary>
        public const string CurrentBodyControlPropertyName = "CurrentBodyControl";
        /// <summary>
        /// Property passed to RibbonVisibilityBinder for start service controls
        /// </summary>
        private const string CanStartServicePropertyName = "CanStartService";
        /// <summary>
        /// Property passed to RibbonVisibilityBinder for stop service controls
        /// </summary>
        private const string CanStopServicePropertyName = "CanStopService";
        /// <summary>
        /// Name of the tree colomn in de tree
        /// </summary>
        private const string ConfigTreeColumnName = "configTreeColumn";
        #endregion

        #region private MEMBERS
        /// <summary>
        /// Source for the bindings and pass-through properties below; it is assigned in the
        /// constructor only after the null check has passed.
        /// </summary>
        private ServerConfigViewmodel configVm;
        /// <summary>
        /// Info about the ribbon panels
        /// </summary>
        RibbonPage[] pages;
        /// <summary>
        /// Info about the ribbon page categories
        /// </summary>
        RibbonPageCategory[] pageCategories;
        private SuperToolTip currStatBarErrorSTooltip = null;
        #endregion

        /// <summary>
        /// Target node of the current drag. A new value causes both the previous and the new node
        /// to be refreshed so each is redrawn with its current state. Assigning the node already
        /// held does nothing, and a null old or new node is simply not refreshed.
        /// </summary>
        private DevExpress.XtraTreeList.Nodes.TreeListNode DropNode
        {
            get { return _dropNode; }

            set
            {
                if (_dropNode != value)
                {
                    // The old node is captured before the field is overwritten so it can still be
                    // refreshed after the swap.
                    DevExpress.XtraTreeList.Nodes.TreeListNode oldNode = _dropNode;
                    _dropNode = value;
                    if (oldNode != null)
                        configTree.RefreshNode(oldNode);
                    if (_dropNode != null)
                        configTree.RefreshNode(_dropNode);
                }
            }
        }

        /// <summary>
        /// This and LiveServerVm read straight from the view model on every access, so nothing is
        /// cached in the control.
        /// </summary>
        public bool RefreshLiveViewTree
        {
            get { return configVm.RefreshLiveViewTree; }
        }

        public qualelia.CaptureCAM.ViewModel.LiveView.CCServer LiveServerVm
        {
            get { return configVm.LiveServerVm; }
        }

        /// <summary>
        /// Backed by bIsContentLocked. The setter acts only on a real change and then passes the
        /// new value to SwitchLockVisibility, so setting the same value twice does not repeat the
        /// switch.
        /// </summary>
        public bool IsContentLocked
        {
            get { return bIsContentLocked; }
            set
            {
                if (bIsContentLocked == value)
                    return;
                bIsContentLocked = value;
                SwitchLockVisibility(bIsContentLocked);
            }
        }

        /// <summary>
        /// Reference to the active bodycontrol
        /// </summary>
        private System.Windows.Forms.Control _bodyControl;
        /// <summary>
        /// Pairs tree list nodes with their config tree entries; a dictionary key is unique, so
        /// each TreeListNode maps to at most one IConfigTreeNode.
        /// </summary>
        private Dictionary<TreeListNode, IConfigTreeNode> loadingTreeNodes = new Dictionary<TreeListNode, IConfigTreeNode>();

        #region Ribbon Category/ComboBox/Checkbox/Buton Binders
        /// <summary>
        /// Visibility binders for the security, camera settings and storage ribbon categories; each
        /// starts as null.
        /// </summary>
        RibbonCategoryVisibilityBinder catSecurityBinder = null;
        RibbonCategoryVisibilityBinder catCamSettingsBinder = null;
        RibbonCategoryVisibilityBinder catStorageBinder = null;
        #endregion

        object loadingTreeNodesLock = new object();

        #region Drag & Drop - enums/Structs

        /// <summary>
        /// Distance threshold that pointer movement, measured from ptDragStart, is compared against
        /// before a press may turn into a drag.
        /// </summary>
        const double MinMoveForDrag = 10;

        /// <summary>
        /// Mouse state of the tree. The values are combined with | in allowDragState, so they act
        /// as flags, and a drag is allowed only for states included in that mask.
        /// </summary>
        TreelistMouseState currTreelistMouseState = TreelistMouseState.None;

        /// <summary>
        /// Last selected treenode of the tree
        /// </summary>
        DevExpress.XtraTreeList.Nodes.TreeListNode selectedTreeNode = null;
        /// <summary>
        /// Holds the earlier selection alongside selectedTreeNode, so code can compare the old and
        /// new selected nodes.
        /// </summary>
        DevExpress.XtraTreeList.Nodes.TreeListNode prevSelectedNode = null;

        /// <summary>
        /// currently selected action for click on the status bar error message
        /// </summary>
        StatusBarErrorMessageDoubleClickAction currErrorDoubleClickedAction = StatusBarErrorMessageDoubleClickAction.None;
        #endregion Drag & Drop enums/Structs

        #region Drag & Drop

        /// <summary>
        /// Dragged users and dragged cameras are kept in separate typed lists, so each kind of
        /// payload can be handled on its own.
        /// </summary>
        List<UserViewModel> draggingUserObjects;
        List<CameraConfigViewModel> draggingCamObjects;
        DevExpress.XtraTreeList.Nodes.TreeListNode _dropNode;

        /// <summary>
        /// By default a pressed user, user group or camera allows dragging.
        /// </summary>
        TreelistMouseState allowDragState = TreelistMouseState.LocalUserObject | TreelistMouseState.DomainUser | TreelistMouseState.DomainUserGroup | TreelistMouseState.SingleCamera;
        /// <summary>
        /// Start point of a possible drag; it begins as Point.Empty, which is (0,0).
        /// </summary>
        System.Drawing.Point ptDragStart = Point.Empty;
        /// <summary>
        /// Starts at -1, an index that lies outside any image collection.
        /// </summary>
        int addDragImageIndex = -1;
        #endregion Drag & Drop

        TreeListPersister treePersister;

        private bool bConfigTreeDisabled;
        /// <summary>
        /// Backing field for IsContentLocked; the constructor sets it to false before any control
        /// is built.
        /// </summary>
        private bool bIsContentLocked;

        /// <summary>
        /// Rejects a null view model with a plain Exception before any component exists.
        /// InitializeComponent must come first, because the Init methods that follow use designer
        /// fields such as icTree, lblLock and ribbon. InitRibbon runs last, so the pages it copies
        /// are the fully set-up ones.
        /// </summary>
        public ServerConfigControl(ServerConfigViewmodel vm)
        {
            if (vm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel passed to ServerConfigControl ctor");
            }
            this.configVm = vm;
            this.bIsContentLocked = false;
            InitializeComponent();
            InitControls();
            InitTree();
            InitBinding();
            InitRibbon();
        }

        List<IBindableComponent> customBindings = new List<IBindableComponent>();

        Guid currentBodyControlGroupId = Guid.Empty;

        #region Body controls
        UserFicheControl userControl;
        UserGroupFicheControl userGroupControl;
        PDAConfigControl pdaControl;
        ServerLicenseControl licenseControl;
        ServerStatusControl statusControl;
        SNMPControl snmpControl;
        LiveViewPriorityControl livePrioritiesControl;
        TimeSynchronizationControl timeSyncControl;
        GlobalCameraSettingsControl globalCamControl;
        GeneralSettingsControl generalSettingsControl;
        RtspServerControl rtspServerControl;
        #endregion

        int iWaitingFormDisplay = 0;

        /// <summary>
        /// Built in LoadFpsExhaustionBar during OnLoad, so it is null until the control has loaded.
        /// </summary>
        CustomBarRepository repFpsExhaustion;

        #region Designer members
        private System.ComponentModel.IContainer components;
        private RibbonControlEx ribbon;
        private RibbonPage rpHome;
        private DockManager dockManager;
        private DockPanel dpConfigTree;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private DevExpress.XtraTreeList.TreeList configTree;
        private PanelControl paneltop;
        private PanelControl panelBody;
        private LabelControl lblServerName;
        private BarButtonItem bbiAddNewCam;
        private RibbonPageGroup rpgCamConfig;
        private ToolTipController treeviewTooltipController;
        private BarButtonItem bbiRemoveCamera;
        private ImageCollection icRibbonSmall;
        private ImageCollection icRibbonLarge;
        private ImageCollection icTree;
        private RibbonPageCategory catSecurity;
        private RibbonPage rpUsers;
        private BarButtonItem bbiEditGroups;
        private BarButtonItem bbiResetPwd;
        private BarButtonItem bbiRemoveUser;
        private BarButtonItem bbiCloneUser;
        private RibbonPageGroup ribbonPageGroup2;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlTop;
        private BarManager barManager;
        private Bar statusbar;
        private BarAndDockingController barController;
        private BarStaticItem bbiStatusLoggedInUser;
        private BarStaticItem bbiStatusError;
        private RibbonPageGroup rpgLogin;
        private BarButtonItem bbiChangeLogin;
        private BarButtonItem bbiEnterAdminPwd;
        private BarButtonItem bbiApplyUserMgmt;
        private RibbonPageGroup rpgUserManagement;
        private PopupMenu mnuAddUser;
        private BarButtonItem bbiAddDomainUser;
        private BarButtonItem bbiAddUser;
        private BarButtonItem bbiAddGroup;
        private BarButtonItem bbiRemoveGroup;
        private RibbonPageGroup ribbonPageGroup1;
        private PopupMenuEx mnuContextUser;
        private PopupMenuEx mnuContextUserGroup;
        private BarButtonItem bbiAddDomainUserGroup;
        private PopupMenu mnuAddGroup;
        private BarButtonItem bbiRemoveMembership;
        private BarButtonItem bbiRemoveMembers;
        private RibbonPageCategory catCamera;
        private RibbonPage rpOnvifConfig;
        private RibbonPageGroup rpgOnvifManagement;
        private BarButtonItem bbiOnvifProfileManagement;
        private BarButtonItem bbiOnvifEncoderManagement;
        private BarButtonItem bbiRefreshOnvifDevice;
        private BarButtonItem bbiDisableUserMgmt;
        private BarButtonItem bbiLoadConfig;
        private BarButtonItem bbiSaveConfig;
        private BarButtonItem bbiExit;
        private RibbonPageGroup rpgExit;
        private BarButtonItem bbiCleanConfig;
        private BarButtonItem bbiUndoPendingChanges;
        private RibbonPage rpPTZ;
        private BarButtonItem bbiMoveToHome;
        private BarButtonItem bbiSaveHome;
        private RibbonPageGroup rpgHome;
        private RibbonPage rpAxis;
        private BarButtonItem bbiAxisRebootCam;
        private BarButtonItem bbiOpenWebInterface;
        private RibbonPageGroup rpgAxisConfig;
        private RibbonPage rpGigE;
        private BarButtonItem bbiOpenMatroxIntellicam;
        private BarButtonItem bbiOpenMatroxCaptureAssistant;
        private RibbonPageGroup rpgGigEMatrox;
        private RibbonPageGroup ribbonPageGroup3;
        private RibbonPage rpDomainUsers;
        private RibbonPageGroup rpgDomainActions;
        private PopupMenuEx mnuContextDomainUser;
        private PopupMenuEx mnuContextDomainUserGroup;
        private BarButtonItem bbiStartCapture;
        private BarButtonItem bbiStopCapture;
        private BarButtonItem bbiApplyConfiguration;
        private RibbonPageGroup rpgApplyPTZ;
        private RibbonPageGroup rpgApplyAxis;
        private RibbonPageGroup rpgApplyOnvif;
        private RibbonPageGroup rpgApplyGige;
        private RibbonPageCategory catStorage;
        private RibbonPage rpStorage;
        private RibbonPageGroup rpgStorage;
        private BarButtonItem bbiApplyStorageAllCams;
        private BarButtonItem bbiAddLocalUser;
        private BarButtonItem bbiAddLocalUserGroup;
        private LabelControl lblLock;
        private LayoutControl layoutControl1;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem layoutLock;
        private LayoutControlItem layoutControlItem2;
        private BarButtonItem bbiExportUserManagement;
        private BarButtonItem bbiImportUserManagement;
        private BarButtonItem bbiClearUserManagement;
        #endregion

        #region Control Initialization (Tree & Ribbon & ...)
        /// <summary>
        /// Runs from the constructor right after InitializeComponent. It fills the tree and ribbon
        /// image collections, gives the lock label an HTML-enabled read-only-mode tooltip, hides
        /// the lock layout item and then refreshes the status bar error text.
        /// </summary>
        private void InitControls()
        {
            // AddImageStrip cuts each strip into separate images of the collection's image size,
            // so icons are picked later by their index in the strip.
            icTree.Images.AddImageStrip((Image)Resources.tree);
            icRibbonSmall.Images.AddImageStrip((Image)Resources.configribbon_small);
            icRibbonLarge.Images.AddImageStrip((Image)Resources.configribbon_large);

            SuperToolTip superToolTip = new SuperToolTip();
            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
            args.AllowHtmlText = DefaultBoolean.True;
            args.Title.Text = Resources.ServerConfiguration_ReadOnlyMode;
            args.Contents.Text = Resources.ServerConfiguration_ReadOnlyMode_Desc;
            superToolTip.Setup(args);
            lblLock.SuperTip = superToolTip;

            // The lock indicator starts hidden, which matches bIsContentLocked being false at
            // construction.
            layoutLock.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            UpdateStatusBarErrorMessage();
        }
        /// <summary>
        /// base.OnLoad runs first, and only then is the FPS bar added to the status bar.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadFpsExhaustionBar();
        }
        /// <summary>
        /// Builds a repository whose factory returns a new ExhaustionBar on each call and paints it
        /// with the default background of the status bar skin. It then tries to register a
        /// BarEditItem with the FPS caption, the framerate tooltip and the license image.
        /// </summary>
        private void LoadFpsExhaustionBar()
        {
            repFpsExhaustion = new CustomBarRepositoryItem<ExhaustionBar>(() =>
            {
                return new ExhaustionBar();
            });
            repFpsExhaustion.Background = BarSkins.GetSkin(barController.LookAndFeel)[BarSkins.SkinStatusBar].GetAppearanceDefault().BackColor;
            BarEditItem item;
            // On a failed registration nothing is added and no binding is made, so the status bar
            // simply lacks the FPS item.
            if (repFpsExhaustion.RegisterBarEditItem(Resources.StatusBar_FPS, Resources.StatusBar_Framerate_Tooltip, TreeImages.GetImage(TreeImageIndex.License), out item))
            {
                // BeginInit/EndInit wrap the two additions, so the bar manager takes the item into
                // its Items and the status bar link as one change.
                barManager.BeginInit();
                barManager.Items.Add(item);
                statusbar.ItemLinks.Add(item);
                barManager.EndInit();
                // Binds the repository's Value to configVm.CurrFpsUsage with formatting off;
                // DataSourceUpdateMode.Never keeps the flow one-way, so nothing is written back to
                // the view model.
                repFpsExhaustion.DataBindings.Add("Value", configVm, "CurrFpsUsage", false, DataSourceUpdateMode.Never);
            }
        }

        /// <summary>
        /// Camera wizard pages: index 0 is camera info, 1 camera settings and 2 storage settings.
        /// InitCamControls replaces the whole array on each call.
        /// </summary>
        WizardBase[] camConfigControls;

        /// <summary>
        /// Can be called from any thread; existing pages are disposed before new ones are created,
        /// so repeated calls do not pile up controls.
        /// </summary>
        public void InitCamControls()
        {
            bool bTakenCareOf = false;
            // SafeInvoke receives this same method. When it reports that it took the call over,
            // this pass returns, so the rest of the body runs only in a call that SafeInvoke did
            // not take over.
            this.SafeInvoke(new Action(InitCamControls), out bTakenCareOf);
            if (bTakenCareOf)
                return;

            //delete the old Camera Configs
            DisposeCamConfigControls();

            // A fresh three-slot array is filled in place. Each page is docked to fill its parent
            // and attached to this control through IBodyControlContainer.
            camConfigControls = new WizardBase[3];

            camConfigControls[0] = new CameraInfoControl();
            camConfigControls[0].Dock = DockStyle.Fill;
            camConfigControls[0].AttachBodyControlContainer(this);

            camConfigControls[1] = new CameraSettingsControl();
            camConfigControls[1].Dock = DockStyle.Fill;
            camConfigControls[1].AttachBodyControlContainer(this);

            camConfigControls[2] = new StorageSettingsControl();
            camConfigControls[2].Dock = DockStyle.Fill;
            camConfigControls[2].AttachBodyControlContainer(this);
        }

        /// <summary>
        /// Detaches the designer ribbon from this control's Controls and snapshots its pages and
        /// page categories into arrays.
        /// </summary>
        private void InitRibbon()
        {
            Controls.Remove(ribbon);

            // Copies the initialized Items/pages to the arrays
            pages = new RibbonPage[ribbon.Pages.Count];
            // The copies reflect the counts at this moment; pages or categories added to the
            // ribbon later do not appear in these arrays.
            for (int i = 0; i < ribbon.Pages.Count; i++)
            {
                pages[i] = ribbon.Pages[i];
            }
            pageCategories = new RibbonPageCategory[ribbon.PageCategories.Count];
            for (int i = 0; i < ribbon.PageCategories.Count; i++)
            {
                pageCategories[i] = ribbon.PageCategories[i];
            }
        }
        #endregion
    }
}
