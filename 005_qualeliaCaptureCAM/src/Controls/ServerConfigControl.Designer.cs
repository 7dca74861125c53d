#pragma warning disable 1570
using System;
using System.Collections.Generic;
using qualelia.CaptureCAM.Util;

namespace qualelia.CaptureCAM.Controls
{
    public partial class ServerConfigControl : qualelia.CaptureCAM.Utility.BaseQualeliaDxControl, qualelia.CaptureCAM.Controls.IVisualRibbonProvider, qualelia.CaptureCAM.ViewModel.ServerConfig.IServiceMonitor, qualelia.CaptureCAM.Controls.IBodyControlContainer, qualelia.CaptureCAM.Utility.IFormInvoker, qualelia.View.velveNor.ICamDiagnosticsMonitor
    {
        private void InitBinding()
        {
            this.layoutControl1.UseLocalBindingContext = true;
            this.dpConfigTree.DataBindings.Add("Text", this.configVm, ServerHostPropertyName, false, System.Windows.Forms.DataSourceUpdateMode.Never);

            this.lblServerName.DataBindings.Add("Text", this.configVm, ServerHostPropertyName, false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnCleanConfigBinder = new Util.BarButtonItemEnabledBinder(bbiCleanConfig);
            Util.BarButtonItemEnabledBinder btnLoadConfigBinder = new Util.BarButtonItemEnabledBinder(bbiLoadConfig);
            Util.BarButtonItemEnabledBinder btnSaveConfigBinder = new Util.BarButtonItemEnabledBinder(bbiSaveConfig);
            Util.BarButtonItemEnabledBinder btnUndoChangesBinder = new Util.BarButtonItemEnabledBinder(bbiUndoPendingChanges);

            Util.BarButtonItemEnabledBinder btnAddCamBinder = new Util.BarButtonItemEnabledBinder(bbiAddNewCam);
            Util.BarButtonItemEnabledBinder btnApplyConfigBinder = new Util.BarButtonItemEnabledBinder(bbiApplyConfiguration);
            Util.BarButtonItemEnabledBinder btnRemoveCamBinder = new Util.BarButtonItemEnabledBinder(bbiRemoveCamera);
            Util.BarButtonItemEnabledBinder btnStartCaptureBinder = new Util.BarButtonItemEnabledBinder(bbiStartCapture);
            Util.BarButtonItemEnabledBinder btnStopCaptureBinder = new Util.BarButtonItemEnabledBinder(bbiStopCapture);

            Util.RibbonPageGroupBinder rpgCamConfigBinder = new Util.RibbonPageGroupBinder(rpgCamConfig);
            rpgCamConfigBinder.Add(btnAddCamBinder, btnApplyConfigBinder, btnRemoveCamBinder, btnUndoChangesBinder);
            rpgCamConfigBinder.AddUnbound(btnLoadConfigBinder, btnCleanConfigBinder, btnSaveConfigBinder, btnStartCaptureBinder, btnStopCaptureBinder);

            btnStartCaptureBinder.DataBindings.Add("Enabled", this.configVm, "CanStartCapture", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            btnStopCaptureBinder.DataBindings.Add("Enabled", this.configVm, "CanStopCapture", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            btnCleanConfigBinder.DataBindings.Add("Enabled", this.configVm, "CanChangeConfiguration", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            btnAddCamBinder.DataBindings.Add("Enabled", this.configVm, "CanAddNewCamera", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            btnApplyConfigBinder.DataBindings.Add("Enabled", this.configVm, "CanApplyConfiguration", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            btnRemoveCamBinder.DataBindings.Add("Enabled", this.configVm, "CanDeleteCamera", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            rpgCamConfigBinder.DataBindings.Add("Enabled", this.configVm, "AllowLiveServerConfiguration", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            rpgCamConfigBinder.DataBindings.Add("Visible", this.configVm, "ShowCamConfigurationPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            this.catSecurityBinder = new Util.RibbonCategoryVisibilityBinder(this.catSecurity);
            this.catSecurityBinder.DataBindings.Add("Visible", this.configVm, "ShowSecurityCategory", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageBinder rpUsersBinder = new Util.RibbonPageBinder(this.rpUsers);
            rpUsersBinder.DataBindings.Add("Visible", this.configVm, "ShowLocalSecurityTab", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageBinder rpDomainUsersBinder = new Util.RibbonPageBinder(this.rpDomainUsers);
            rpDomainUsersBinder.DataBindings.Add("Visible", this.configVm, "ShowDomainSecurityTab", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageGroupBinder rpgLoginBinder = new Util.RibbonPageGroupBinder(this.rpgLogin);
            rpgLoginBinder.DataBindings.Add("Visible", this.configVm, "ShowLoginPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageGroupBinder rpgUserManagementBinder = new Util.RibbonPageGroupBinder(this.rpgUserManagement);
            rpgUserManagementBinder.DataBindings.Add("Visible", this.configVm, "ShowUserMgmtPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            rpgUserManagementBinder.DataBindings.Add("Enabled", this.configVm, "HasConfigSession", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            this.bbiStatusLoggedInUser.DataBindings.Add("Caption", this.configVm.UserMgmtViewModel, "LoggedInUserStatusText", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            this.bbiStatusLoggedInUser.DataBindings.Add("LargeImageIndex", this.configVm.UserMgmtViewModel, "LoggedInUserStatusImageIndex", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            this.bbiStatusLoggedInUser.DataBindings.Add("ImageIndex", this.configVm.UserMgmtViewModel, "LoggedInUserStatusImageIndex", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnChangeLogin = new Util.BarButtonItemEnabledBinder(bbiChangeLogin);
            btnChangeLogin.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "UserMgmtIsEnabled", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnEnterAdminPwd = new Util.BarButtonItemEnabledBinder(bbiEnterAdminPwd);
            btnEnterAdminPwd.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "IsAdminLoggedIn", true, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnApplyUserMgmt = new Util.BarButtonItemEnabledBinder(bbiApplyUserMgmt);
            btnApplyUserMgmt.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanApplyChanges", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnDisableUserMgmt = new Util.BarButtonItemEnabledBinder(bbiDisableUserMgmt);
            btnDisableUserMgmt.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDisableUserManagement", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnClearUserMgmt = new Util.BarButtonItemEnabledBinder(bbiClearUserManagement);
            btnClearUserMgmt.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDoUserManagement", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnImportUserMgmt = new Util.BarButtonItemEnabledBinder(bbiImportUserManagement);
            btnImportUserMgmt.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDoUserManagement", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnExportUserMgmt = new Util.BarButtonItemEnabledBinder(bbiExportUserManagement);
            btnExportUserMgmt.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDoUserManagement", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnAddUser = new Util.BarButtonItemEnabledBinder(bbiAddUser);
            btnAddUser.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDoUserManagement", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnDeleteUser = new Util.BarButtonItemEnabledBinder(bbiRemoveUser);
            btnDeleteUser.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDeleteSelectedUser", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnAddUserGroup = new Util.BarButtonItemEnabledBinder(bbiAddGroup);
            btnAddUserGroup.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDoUserManagement", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnDelUserGroup = new Util.BarButtonItemEnabledBinder(bbiRemoveGroup);
            btnDelUserGroup.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanDeleteSelectedUserGroup", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnDelUserGroupRelation = new Util.BarButtonItemEnabledBinder(bbiRemoveMembership);
            btnDelUserGroupRelation.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanRemoveMembership", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnDelMembersUserGroup = new Util.BarButtonItemEnabledBinder(bbiRemoveMembers);
            btnDelMembersUserGroup.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanRemoveMembers", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnResetPwd = new Util.BarButtonItemEnabledBinder(bbiResetPwd);
            btnResetPwd.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanResetPassword", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            Util.BarButtonItemEnabledBinder btnCloneUser = new Util.BarButtonItemEnabledBinder(bbiCloneUser);
            btnCloneUser.DataBindings.Add("Enabled", this.configVm.UserMgmtViewModel, "CanCloneSelectedUser", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            
            this.catStorageBinder = new Util.RibbonCategoryVisibilityBinder(this.catStorage);
            this.catStorageBinder.DataBindings.Add("Visible", this.configVm, "ShowStorageCategory", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            this.catCamSettingsBinder = new Util.RibbonCategoryVisibilityBinder(this.catCamera);
            this.catCamSettingsBinder.DataBindings.Add("Visible", this.configVm, "ShowCamSettingsCategory", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageGroupBinder rpgOnvifManagementBinder = new Util.RibbonPageGroupBinder(this.rpgOnvifManagement);
            rpgOnvifManagementBinder.DataBindings.Add("Enabled", this.configVm, "CanConfigureOnvif", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageBinder rpOnvifConfig = new Util.RibbonPageBinder(this.rpOnvifConfig);
            rpOnvifConfig.DataBindings.Add("Visible", this.configVm, "ShowOnvifPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageBinder rpPTZBinder = new Util.RibbonPageBinder(this.rpPTZ);
            rpPTZBinder.DataBindings.Add("Visible", this.configVm, "ShowPtzPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnSaveHome = new Util.BarButtonItemEnabledBinder(bbiSaveHome);
            btnSaveHome.DataBindings.Add("Enabled", this.configVm, "HasConfigSession", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageBinder axisPageBinder = new Util.RibbonPageBinder(this.rpAxis);
            axisPageBinder.DataBindings.Add("Visible", this.configVm, "ShowAxisPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.RibbonPageBinder gigEPageBinder = new Util.RibbonPageBinder(this.rpGigE);
            gigEPageBinder.DataBindings.Add("Visible", this.configVm, "ShowGigEPage", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnAxisRebootCam = new Util.BarButtonItemEnabledBinder(bbiAxisRebootCam);
            btnAxisRebootCam.DataBindings.Add("Enabled", this.configVm, "CameraIsNotRebooting", false, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnOpenCAssistBinder = new Util.BarButtonItemEnabledBinder(bbiOpenMatroxCaptureAssistant);
            btnOpenCAssistBinder.DataBindings.Add("Enabled", this.configVm, "GigEAssistantPath", true, System.Windows.Forms.DataSourceUpdateMode.Never);

            Util.BarButtonItemEnabledBinder btnOpenIntellicamBinder = new Util.BarButtonItemEnabledBinder(bbiOpenMatroxIntellicam);
            btnOpenIntellicamBinder.DataBindings.Add("Enabled", this.configVm, "GigEIntellicamPath", true, System.Windows.Forms.DataSourceUpdateMode.Never);

            customBindings.AddRange(new System.Windows.Forms.IBindableComponent[] {btnCleanConfigBinder,
                                                                     btnLoadConfigBinder,
                                                                     btnSaveConfigBinder,
                                                                     btnUndoChangesBinder,
                                                                     btnAddCamBinder,
                                                                     btnApplyConfigBinder,
                                                                     btnRemoveCamBinder,
                                                                     btnStartCaptureBinder,
                                                                     btnStopCaptureBinder,
                                                                     rpgCamConfigBinder,

                                                                            btnChangeLogin,
                                                                            btnEnterAdminPwd,
                                                                            btnApplyUserMgmt,
                                                                            btnDisableUserMgmt,
                                                                            btnAddUser,
                                                                            btnDeleteUser,
                                                                            btnAddUserGroup,
                                                                            btnDelUserGroup,
                                                                            btnDelUserGroupRelation,
                                                                            btnDelMembersUserGroup,
                                                                            btnResetPwd,
                                                                            btnCloneUser,

                                                                     catSecurityBinder,
                                                                     rpUsersBinder,
                                                                     rpDomainUsersBinder,
                                                                     rpgLoginBinder,
                                                                     rpgUserManagementBinder,
                                                                            btnClearUserMgmt,
                                                                            btnImportUserMgmt,
                                                                            btnExportUserMgmt,

                                                                     catStorageBinder,

                                                                     catCamSettingsBinder,
                                                                     rpgOnvifManagementBinder,

                                                                     rpOnvifConfig,
                                                                     rpPTZBinder,
                                                                            btnSaveHome,
                                                                            btnAxisRebootCam,

                                                                     axisPageBinder,

                                                                     gigEPageBinder,
                                                                            btnOpenCAssistBinder,
                                                                            btnOpenIntellicamBinder
                                                                    });

            this.configVm.UserMgmtViewModel.PropertyChanged += UserMgmtViewModel_PropertyChanged;
        }

        private void UserMgmtViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ErrorMessage")
                UpdateStatusBarErrorMessage();
        }
        private void InitTree()
        {
            configTree.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { VisibleIndex = 0, Name = ConfigTreeColumnName });
            configTree.DataSource = this.configVm;
            if (configTree.Nodes.Count > 0)
                configTree.FocusedNode = configTree.Nodes[0];

            addDragImageIndex = this.configTree.Painter.NodeDragImages.Images.Add(qualelia.CaptureCAM.Properties.Resources.add_drag);

            this.treePersister = new qualelia.CaptureCAM.Util.TreeListPersister(this.configTree);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.configVm.InitView(this);
            this.configVm.StartServiceController(this);
            this.configVm.InitServerConfig(false);
            this.configVm.AttachMonitor(this);
        }
        private void UpdateStatusBarErrorMessage()
        {
            var curMsg = configVm.UserMgmtViewModel.ErrorMessage;
            if (curMsg == null)
            {
                HideStatusBarErrorMessage();
                return;
            }

            ShowStatusBarErrorMessage(curMsg);
        }

        private void HideStatusBarErrorMessage()
        {
            bool bRunInvoke = false;
            this.SafeInvoke(new Action(HideStatusBarErrorMessage), out bRunInvoke);
            if (bRunInvoke) return;

            currErrorDoubleClickedAction = qualelia.CaptureCAM.ViewModel.ServerConfig.StatusBarErrorMessageDoubleClickAction.None;

            if (this.bbiStatusError.Visibility != DevExpress.XtraBars.BarItemVisibility.Never)
                this.bbiStatusError.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            if (!String.IsNullOrEmpty(this.bbiStatusError.Caption))
                this.bbiStatusError.Caption = String.Empty;
        }

        private void ShowStatusBarErrorMessage(qualelia.CaptureCAM.ViewModel.ServerConfig.StatusBarErrorMessage msg)
        {
            if (msg == null)
            {
                HideStatusBarErrorMessage();
                return;
            }

            bool bRunInvoke = false;
            this.SafeInvoke(new Action<qualelia.CaptureCAM.ViewModel.ServerConfig.StatusBarErrorMessage>(ShowStatusBarErrorMessage), out bRunInvoke, msg);
            if (bRunInvoke) return;

            currErrorDoubleClickedAction = qualelia.CaptureCAM.ViewModel.ServerConfig.StatusBarErrorMessageDoubleClickAction.None;

            if (this.bbiStatusError.Visibility != DevExpress.XtraBars.BarItemVisibility.Always)
                this.bbiStatusError.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            if (this.bbiStatusError.Caption != msg.Title)
                this.bbiStatusError.Caption = msg.Title;

            if (msg.IsWarning)
            {
                bbiStatusError.LargeImageIndex = (int)Util.ConfigRibbonImageIndex.WarningMsg;
                bbiStatusError.ImageIndex = (int)Util.ConfigRibbonImageIndex.WarningMsg;
                bbiStatusError.ItemAppearance.Normal.ForeColor = qualelia.CaptureCAM.Utility.FormSkinManager.QualeliaColors.Orange;
            }
            else
            {
                bbiStatusError.LargeImageIndex = (int)Util.ConfigRibbonImageIndex.ErrorMsg;
                bbiStatusError.ImageIndex = (int)Util.ConfigRibbonImageIndex.ErrorMsg;
                bbiStatusError.ItemAppearance.Normal.ForeColor = qualelia.CaptureCAM.Utility.FormSkinManager.QualeliaColors.Red;
            }

            if (currStatBarErrorSTooltip != null)
            {
                this.bbiStatusError.SuperTip = null;
                currStatBarErrorSTooltip.Dispose();
            }
            currStatBarErrorSTooltip = new DevExpress.Utils.SuperToolTip();

            DevExpress.Utils.SuperToolTipSetupArgs args = new DevExpress.Utils.SuperToolTipSetupArgs();
            args.Title.Text = msg.Title;
            args.Title.Image = Util.ConfigRibbonImages.GetSmallImage(msg.IsWarning ? Util.ConfigRibbonImageIndex.WarningMsg : Util.ConfigRibbonImageIndex.ErrorMsg);
            args.Contents.Text = msg.Content;
            currStatBarErrorSTooltip.Setup(args);
            this.bbiStatusError.SuperTip = currStatBarErrorSTooltip;

            currErrorDoubleClickedAction = msg.DoubleClickAction;
        }

        private void bbiStatusError_ItemDoubleClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            switch (currErrorDoubleClickedAction)
            {
                case qualelia.CaptureCAM.ViewModel.ServerConfig.StatusBarErrorMessageDoubleClickAction.EnterAdminPwd:
                    configVm.UserMgmtViewModel.ChangeLogin(true);
                    break;
                default:
                    break;
            }
        }

        public void UpdateTree(bool bInitialState)
        {
            bool bRunInvoke = false;
            this.SafeInvoke(new Action<bool>(UpdateTree), out bRunInvoke, bInitialState);
            if (bRunInvoke) return;

            System.Action expandInitialState = bInitialState ? (() => ExpandInitialState()) : (System.Action)null;
            this.dpConfigTree.SuspendLayout();
            try
            {
                if (this.treePersister != null)
                    this.treePersister.ReloadData(expandInitialState);
                else
                    this.configTree.RefreshDataSource();
            }
            finally
            {
                this.dpConfigTree.ResumeLayout();
            }
        }
        private void ExpandInitialState(bool userMgmtOnly = false)
        {
            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode tln in this.configTree.Nodes)
            {
                bool bIsUserMgmt = this.configTree.GetDataRecordByNode(tln) is qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.UserManagementViewModel;

                if (!userMgmtOnly || bIsUserMgmt)
                {
                    tln.Expanded = true;
                    if (bIsUserMgmt)
                        ExpandChildNodesRecursive(tln);
                }

            }
        }
        private void ExpandChildNodesRecursive(DevExpress.XtraTreeList.Nodes.TreeListNode tn)
        {
            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode cTLN in tn.Nodes)
            {
                if (cTLN.HasChildren)
                {
                    cTLN.Expanded = true;
                    ExpandChildNodesRecursive(cTLN);
                }
            }
        }

        private void configTree_NodeCellStyle(object sender, DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e)
        {
            if (e.Node == this.DropNode) //DROP NODE FEEDBACK
            {
                e.Appearance.BackColor = System.Drawing.Color.Silver;
                return;
            }

            qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode node = configTree.GetDataRecordByNode(e.Node) as qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode;
            if (node != null)
            {

                e.Appearance.Font = node.GetNodeFont();
                e.Appearance.ForeColor = node.GetForeGround();
            }
            else
            {
                e.Appearance.Font = qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.ServerConfigTreeNode.DefaultFont;
                e.Appearance.ForeColor = System.Drawing.Color.Black;
            }

        }
        private void treeviewTooltipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            DevExpress.XtraTreeList.TreeList tl = e.SelectedControl as DevExpress.XtraTreeList.TreeList;
            if (tl != null)
            {
                DevExpress.XtraTreeList.TreeListHitInfo info = tl.CalcHitInfo(e.ControlMousePosition);
                if (info.Node != null)
                {
                    if (info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.SelectImage || info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.StateImage)
                    {
                        DevExpress.XtraTreeList.Nodes.TreeListNode node = info.Node;
                        qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode iNode = tl.GetDataRecordByNode(node) as qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode;
                        if (iNode != null)
                        {
                            string sTooltip = iNode.Tooltip;
                            if (!string.IsNullOrEmpty(sTooltip))
                            {

                                object nodeObject = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(info.Node, info.Column, iNode);

                                e.Info = new DevExpress.Utils.ToolTipControlInfo(nodeObject, sTooltip);
                            }
                        }
                    }
                }
            }
        }

        private void configTree_GetStateImage(object sender, DevExpress.XtraTreeList.GetStateImageEventArgs e)
        {
            qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode node = configTree.GetDataRecordByNode(e.Node) as qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode;
            if (node != null)
            {
                e.NodeImageIndex = node.GetImageIndex();

                if (this.configVm != null && this.configVm.IsTreeLoading)
                {
                    if (node.IsLoading)
                    {
                        using (var locker = Util.Locker.AcquireLock(this.loadingTreeNodesLock))
                        {
                            if (locker.LockAcquired && !this.loadingTreeNodes.ContainsKey(e.Node))
                            {
                                this.loadingTreeNodes.Add(e.Node, node);
                            }
                        }
                    }


                    this.OnStartServiceMonitor();
                }
            }
            else
            {
                e.NodeImageIndex = -1;
            }
        }

        public void FocusNode(qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode nodeData, bool bExpandParent)
        {
            try
            {
                if (nodeData == null)
                    return;

                bool bRunInvoke = false;
                this.SafeInvoke(new Action<qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode, bool>(FocusNode), out bRunInvoke, nodeData, bExpandParent);
                if (bRunInvoke) return;


                DevExpress.XtraTreeList.Nodes.TreeListNode nodeToFocus = null;
                var oldSelection = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>();
                if (this.configTree.Selection != null)
                {
                    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode sTln in this.configTree.Selection)
                    {
                        oldSelection.Add(sTln);
                    }
                }

                if (bExpandParent == false)
                {
                    nodeToFocus = configTree.FindNode((tn) => configTree.GetDataRecordByNode(tn) == nodeData);

                }
                else if (typeof(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel).IsAssignableFrom(nodeData.GetType()))
                {
                    qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree.IConfigTreeNode rootNode = configVm.CamConfigRootNode;
                    if (rootNode != null)
                    {
                        DevExpress.XtraTreeList.Nodes.TreeListNode parentTln = configTree.FindNode((tn) => configTree.GetDataRecordByNode(tn) == rootNode);
                        if (parentTln != null)
                        {
                            parentTln.Expanded = true;
                            nodeToFocus = configTree.FindNode((tn) => configTree.GetDataRecordByNode(tn) == nodeData);
                            if (nodeToFocus != null)
                            {
                                nodeToFocus.Expanded = true;
                            }
                        }
                    }
                }
                else if (nodeData.GetType() == typeof(qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.UserViewModel))
                {
                    ExpandInitialState(true);
                    nodeToFocus = configTree.FindNode((tn) => configTree.GetDataRecordByNode(tn) == nodeData);
                }

                if (nodeToFocus != null)
                {
                    this.configTree.FocusedNode = nodeToFocus;
                    oldSelection.ForEach(sTln => { sTln.Selected = false; });
                    nodeToFocus.Selected = true;

                    nodeData.OnClicked();
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "ServerConfigControl FocusNode");
            }

        }
    }
}
