namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages {
  partial class CameraInfoControl {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraInfoControl));
      DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.ColumnDefinition columnDefinition4 = new DevExpress.XtraLayout.ColumnDefinition();
      DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
      DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
      DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
      DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
      this.layout = new DevExpress.XtraLayout.LayoutControl();
      this.trCamTypes = new DevExpress.XtraTreeList.TreeList();
      this.ttc = new DevExpress.Utils.ToolTipController(this.components);
      this.tabPaneDetails = new DevExpress.XtraBars.Navigation.TabPane();
      this.tpStatus = new DevExpress.XtraBars.Navigation.TabNavigationPage();
      this.tpDiagnostics = new DevExpress.XtraBars.Navigation.TabNavigationPage();
      this.tpPreview = new DevExpress.XtraBars.Navigation.TabNavigationPage();
      this.chkEnableLiveVideo = new DevExpress.XtraEditors.CheckEdit();
      this.rgCamRecMode = new DevExpress.XtraEditors.RadioGroup();
      this.lblCamRecordingModeCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblCameraId = new DevExpress.XtraEditors.LabelControl();
      this.lblCameraIdCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblCamTypeCaption = new DevExpress.XtraEditors.LabelControl();
      this.txtCamName = new DevExpress.XtraEditors.TextEdit();
      this.tsDisableCam = new qualelia.CaptureCAM.Controls.General.ToggleSwitchEx();
      this.icSwitches = new DevExpress.Utils.ImageCollection(this.components);
      this.lblCamState = new DevExpress.XtraEditors.LabelControl();
      this.lblCamNameCaption = new DevExpress.XtraEditors.LabelControl();
      this.layoutGroup = new DevExpress.XtraLayout.LayoutControlGroup();
      this.layoutItemCamNameCaption = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamStatusCaption = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamTypeCaption = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamName = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamStatus = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamIdCaption = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamId = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamRecModeCaption = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemCamRecMode = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemChkEnableLiveVideo = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutItemTabPaneDetails = new DevExpress.XtraLayout.LayoutControlItem();
      this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
      this.errorprovider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
      this.layout.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trCamTypes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tabPaneDetails)).BeginInit();
      this.tabPaneDetails.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chkEnableLiveVideo.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgCamRecMode.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCamName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tsDisableCam.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.icSwitches)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutGroup)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamNameCaption)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamStatusCaption)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamTypeCaption)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamStatus)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamIdCaption)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamId)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamRecModeCaption)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamRecMode)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemChkEnableLiveVideo)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemTabPaneDetails)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorprovider)).BeginInit();
      this.SuspendLayout();
      // 
      // layout
      // 
      this.layout.AllowCustomization = false;
      this.layout.Controls.Add(this.trCamTypes);
      this.layout.Controls.Add(this.tabPaneDetails);
      this.layout.Controls.Add(this.chkEnableLiveVideo);
      this.layout.Controls.Add(this.rgCamRecMode);
      this.layout.Controls.Add(this.lblCamRecordingModeCaption);
      this.layout.Controls.Add(this.lblCameraId);
      this.layout.Controls.Add(this.lblCameraIdCaption);
      this.layout.Controls.Add(this.lblCamTypeCaption);
      this.layout.Controls.Add(this.txtCamName);
      this.layout.Controls.Add(this.tsDisableCam);
      this.layout.Controls.Add(this.lblCamState);
      this.layout.Controls.Add(this.lblCamNameCaption);
      resources.ApplyResources(this.layout, "layout");
      this.layout.Name = "layout";
      this.layout.Root = this.layoutGroup;
      // 
      // trCamTypes
      // 
      resources.ApplyResources(this.trCamTypes, "trCamTypes");
      this.trCamTypes.Name = "trCamTypes";
      this.trCamTypes.OptionsBehavior.AllowExpandOnDblClick = false;
      this.trCamTypes.OptionsBehavior.Editable = false;
      this.trCamTypes.OptionsBehavior.ImmediateEditor = false;
      this.trCamTypes.OptionsBehavior.ReadOnly = true;
      this.trCamTypes.OptionsCustomization.AllowBandMoving = false;
      this.trCamTypes.OptionsCustomization.AllowBandResizing = false;
      this.trCamTypes.OptionsCustomization.AllowColumnMoving = false;
      this.trCamTypes.OptionsCustomization.AllowColumnResizing = false;
      this.trCamTypes.OptionsCustomization.AllowQuickHideColumns = false;
      this.trCamTypes.OptionsCustomization.ShowBandsInCustomizationForm = false;
      this.trCamTypes.OptionsLayout.AddNewColumns = false;
      this.trCamTypes.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.trCamTypes.OptionsView.ShowButtons = false;
      this.trCamTypes.OptionsView.ShowColumns = false;
      this.trCamTypes.OptionsView.ShowHorzLines = false;
      this.trCamTypes.OptionsView.ShowIndicator = false;
      this.trCamTypes.OptionsView.ShowRoot = false;
      this.trCamTypes.OptionsView.ShowVertLines = false;
      this.trCamTypes.ToolTipController = this.ttc;
      this.trCamTypes.BeforeFocusNode += new DevExpress.XtraTreeList.BeforeFocusNodeEventHandler(this.trCamTypes_BeforeFocusNode);
      this.trCamTypes.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.trCamTypes_FocusedNodeChanged);
      this.trCamTypes.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.trCamTypes_CustomDrawNodeCell);
      this.trCamTypes.DoubleClick += new System.EventHandler(this.trCamTypes_DoubleClick);
      // 
      // ttc
      // 
      this.ttc.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.ttc_GetActiveObjectInfo);
      // 
      // tabPaneDetails
      // 
      this.tabPaneDetails.Controls.Add(this.tpStatus);
      this.tabPaneDetails.Controls.Add(this.tpDiagnostics);
      this.tabPaneDetails.Controls.Add(this.tpPreview);
      resources.ApplyResources(this.tabPaneDetails, "tabPaneDetails");
      this.tabPaneDetails.Name = "tabPaneDetails";
      this.tabPaneDetails.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.tpStatus,
            this.tpDiagnostics,
            this.tpPreview});
      this.tabPaneDetails.RegularSize = new System.Drawing.Size(902, 567);
      this.tabPaneDetails.SelectedPage = this.tpStatus;
      this.tabPaneDetails.SelectedPageChanged += new DevExpress.XtraBars.Navigation.SelectedPageChangedEventHandler(this.tabPaneDetails_SelectedPageChanged);
      // 
      // tpStatus
      // 
      this.tpStatus.Caption = "Status";
      this.tpStatus.Name = "tpStatus";
      resources.ApplyResources(this.tpStatus, "tpStatus");
      // 
      // tpDiagnostics
      // 
      this.tpDiagnostics.Caption = "Diagnostics";
      this.tpDiagnostics.Name = "tpDiagnostics";
      resources.ApplyResources(this.tpDiagnostics, "tpDiagnostics");
      // 
      // tpPreview
      // 
      this.tpPreview.Caption = "Preview";
      this.tpPreview.Name = "tpPreview";
      resources.ApplyResources(this.tpPreview, "tpPreview");
      // 
      // chkEnableLiveVideo
      // 
      this.chkEnableLiveVideo.AutoSizeInLayoutControl = true;
      resources.ApplyResources(this.chkEnableLiveVideo, "chkEnableLiveVideo");
      this.chkEnableLiveVideo.Name = "chkEnableLiveVideo";
      this.chkEnableLiveVideo.Properties.Caption = resources.GetString("chkEnableLiveVideo.Properties.Caption");
      this.chkEnableLiveVideo.Properties.HotTrackWhenReadOnly = false;
      this.chkEnableLiveVideo.StyleController = this.layout;
      // 
      // rgCamRecMode
      // 
      this.rgCamRecMode.AutoSizeInLayoutControl = true;
      resources.ApplyResources(this.rgCamRecMode, "rgCamRecMode");
      this.rgCamRecMode.Name = "rgCamRecMode";
      this.rgCamRecMode.StyleController = this.layout;
      // 
      // lblCamRecordingModeCaption
      // 
      resources.ApplyResources(this.lblCamRecordingModeCaption, "lblCamRecordingModeCaption");
      this.lblCamRecordingModeCaption.Name = "lblCamRecordingModeCaption";
      this.lblCamRecordingModeCaption.StyleController = this.layout;
      // 
      // lblCameraId
      // 
      this.lblCameraId.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblCameraId.Appearance.Font")));
      this.lblCameraId.Appearance.Options.UseFont = true;
      resources.ApplyResources(this.lblCameraId, "lblCameraId");
      this.lblCameraId.Name = "lblCameraId";
      this.lblCameraId.StyleController = this.layout;
      // 
      // lblCameraIdCaption
      // 
      resources.ApplyResources(this.lblCameraIdCaption, "lblCameraIdCaption");
      this.lblCameraIdCaption.Name = "lblCameraIdCaption";
      this.lblCameraIdCaption.StyleController = this.layout;
      // 
      // lblCamTypeCaption
      // 
      resources.ApplyResources(this.lblCamTypeCaption, "lblCamTypeCaption");
      this.lblCamTypeCaption.Name = "lblCamTypeCaption";
      this.lblCamTypeCaption.StyleController = this.layout;
      // 
      // txtCamName
      // 
      resources.ApplyResources(this.txtCamName, "txtCamName");
      this.txtCamName.Name = "txtCamName";
      this.txtCamName.StyleController = this.layout;
      // 
      // tsDisableCam
      // 
      resources.ApplyResources(this.tsDisableCam, "tsDisableCam");
      this.tsDisableCam.Name = "tsDisableCam";
      this.tsDisableCam.Properties.OffText = resources.GetString("tsDisableCam.Properties.OffText");
      this.tsDisableCam.Properties.OnText = resources.GetString("tsDisableCam.Properties.OnText");
      this.tsDisableCam.Properties.ToggleSwitchImages = this.icSwitches;
      this.tsDisableCam.Properties.ToggleSwitchStyle = qualelia.CaptureCAM.Controls.General.ToggleStyle.CustomImage;
      this.tsDisableCam.StyleController = this.layout;
      this.tsDisableCam.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tsDisableCam_EditValueChanging);
      // 
      // icSwitches
      // 
      resources.ApplyResources(this.icSwitches, "icSwitches");
      this.icSwitches.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icSwitches.ImageStream")));
      // 
      // lblCamState
      // 
      resources.ApplyResources(this.lblCamState, "lblCamState");
      this.lblCamState.Name = "lblCamState";
      this.lblCamState.StyleController = this.layout;
      // 
      // lblCamNameCaption
      // 
      resources.ApplyResources(this.lblCamNameCaption, "lblCamNameCaption");
      this.lblCamNameCaption.Name = "lblCamNameCaption";
      this.lblCamNameCaption.StyleController = this.layout;
      // 
      // layoutGroup
      // 
      this.layoutGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      this.layoutGroup.GroupBordersVisible = false;
      this.layoutGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutItemCamNameCaption,
            this.layoutItemCamStatusCaption,
            this.layoutItemCamTypeCaption,
            this.layoutItemCamName,
            this.layoutItemCamStatus,
            this.layoutItemCamIdCaption,
            this.layoutItemCamId,
            this.layoutItemCamRecModeCaption,
            this.layoutItemCamRecMode,
            this.layoutItemChkEnableLiveVideo,
            this.layoutItemTabPaneDetails,
            this.layoutControlItem1});
      this.layoutGroup.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
      this.layoutGroup.Location = new System.Drawing.Point(0, 0);
      this.layoutGroup.Name = "layoutGroup";
      columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
      columnDefinition1.Width = 78D;
      columnDefinition2.SizeType = System.Windows.Forms.SizeType.Absolute;
      columnDefinition2.Width = 300D;
      columnDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
      columnDefinition3.Width = 130D;
      columnDefinition4.SizeType = System.Windows.Forms.SizeType.Percent;
      columnDefinition4.Width = 100D;
      this.layoutGroup.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3,
            columnDefinition4});
      rowDefinition1.Height = 24D;
      rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
      rowDefinition2.Height = 28D;
      rowDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
      rowDefinition3.Height = 18D;
      rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
      rowDefinition4.Height = 571D;
      rowDefinition4.SizeType = System.Windows.Forms.SizeType.AutoSize;
      this.layoutGroup.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4});
      this.layoutGroup.Size = new System.Drawing.Size(1304, 661);
      this.layoutGroup.TextVisible = false;
      // 
      // layoutItemCamNameCaption
      // 
      this.layoutItemCamNameCaption.Control = this.lblCamNameCaption;
      this.layoutItemCamNameCaption.Location = new System.Drawing.Point(0, 0);
      this.layoutItemCamNameCaption.Name = "layoutItemCamNameCaption";
      this.layoutItemCamNameCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
      this.layoutItemCamNameCaption.Size = new System.Drawing.Size(78, 24);
      this.layoutItemCamNameCaption.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamNameCaption.TextVisible = false;
      // 
      // layoutItemCamStatusCaption
      // 
      this.layoutItemCamStatusCaption.Control = this.lblCamState;
      this.layoutItemCamStatusCaption.Location = new System.Drawing.Point(0, 24);
      this.layoutItemCamStatusCaption.Name = "layoutItemCamStatusCaption";
      this.layoutItemCamStatusCaption.OptionsTableLayoutItem.RowIndex = 1;
      this.layoutItemCamStatusCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 7, 2);
      this.layoutItemCamStatusCaption.Size = new System.Drawing.Size(78, 28);
      this.layoutItemCamStatusCaption.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamStatusCaption.TextVisible = false;
      // 
      // layoutItemCamTypeCaption
      // 
      this.layoutItemCamTypeCaption.Control = this.lblCamTypeCaption;
      this.layoutItemCamTypeCaption.Location = new System.Drawing.Point(0, 52);
      this.layoutItemCamTypeCaption.Name = "layoutItemCamTypeCaption";
      this.layoutItemCamTypeCaption.OptionsTableLayoutItem.RowIndex = 2;
      this.layoutItemCamTypeCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 3, 2);
      this.layoutItemCamTypeCaption.Size = new System.Drawing.Size(78, 18);
      this.layoutItemCamTypeCaption.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamTypeCaption.TextVisible = false;
      // 
      // layoutItemCamName
      // 
      this.layoutItemCamName.Control = this.txtCamName;
      this.layoutItemCamName.Location = new System.Drawing.Point(78, 0);
      this.layoutItemCamName.Name = "layoutItemCamName";
      this.layoutItemCamName.OptionsTableLayoutItem.ColumnIndex = 1;
      this.layoutItemCamName.Size = new System.Drawing.Size(300, 24);
      this.layoutItemCamName.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamName.TextVisible = false;
      // 
      // layoutItemCamStatus
      // 
      this.layoutItemCamStatus.Control = this.tsDisableCam;
      this.layoutItemCamStatus.Location = new System.Drawing.Point(78, 24);
      this.layoutItemCamStatus.Name = "layoutItemCamStatus";
      this.layoutItemCamStatus.OptionsTableLayoutItem.ColumnIndex = 1;
      this.layoutItemCamStatus.OptionsTableLayoutItem.RowIndex = 1;
      this.layoutItemCamStatus.Size = new System.Drawing.Size(300, 28);
      this.layoutItemCamStatus.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamStatus.TextVisible = false;
      // 
      // layoutItemCamIdCaption
      // 
      this.layoutItemCamIdCaption.Control = this.lblCameraIdCaption;
      this.layoutItemCamIdCaption.Location = new System.Drawing.Point(378, 0);
      this.layoutItemCamIdCaption.Name = "layoutItemCamIdCaption";
      this.layoutItemCamIdCaption.OptionsTableLayoutItem.ColumnIndex = 2;
      this.layoutItemCamIdCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 2, 5, 2);
      this.layoutItemCamIdCaption.Size = new System.Drawing.Size(130, 24);
      this.layoutItemCamIdCaption.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamIdCaption.TextVisible = false;
      // 
      // layoutItemCamId
      // 
      this.layoutItemCamId.Control = this.lblCameraId;
      this.layoutItemCamId.Location = new System.Drawing.Point(508, 0);
      this.layoutItemCamId.Name = "layoutItemCamId";
      this.layoutItemCamId.OptionsTableLayoutItem.ColumnIndex = 3;
      this.layoutItemCamId.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
      this.layoutItemCamId.Size = new System.Drawing.Size(776, 24);
      this.layoutItemCamId.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamId.TextVisible = false;
      // 
      // layoutItemCamRecModeCaption
      // 
      this.layoutItemCamRecModeCaption.Control = this.lblCamRecordingModeCaption;
      this.layoutItemCamRecModeCaption.Location = new System.Drawing.Point(378, 52);
      this.layoutItemCamRecModeCaption.Name = "layoutItemCamRecModeCaption";
      this.layoutItemCamRecModeCaption.OptionsTableLayoutItem.ColumnIndex = 2;
      this.layoutItemCamRecModeCaption.OptionsTableLayoutItem.RowIndex = 2;
      this.layoutItemCamRecModeCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 2, 3, 2);
      this.layoutItemCamRecModeCaption.Size = new System.Drawing.Size(130, 18);
      this.layoutItemCamRecModeCaption.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamRecModeCaption.TextVisible = false;
      // 
      // layoutItemCamRecMode
      // 
      this.layoutItemCamRecMode.Control = this.rgCamRecMode;
      this.layoutItemCamRecMode.Location = new System.Drawing.Point(508, 52);
      this.layoutItemCamRecMode.Name = "layoutItemCamRecMode";
      this.layoutItemCamRecMode.OptionsTableLayoutItem.ColumnIndex = 3;
      this.layoutItemCamRecMode.OptionsTableLayoutItem.RowIndex = 2;
      this.layoutItemCamRecMode.Size = new System.Drawing.Size(776, 18);
      this.layoutItemCamRecMode.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemCamRecMode.TextVisible = false;
      // 
      // layoutItemChkEnableLiveVideo
      // 
      this.layoutItemChkEnableLiveVideo.Control = this.chkEnableLiveVideo;
      this.layoutItemChkEnableLiveVideo.Location = new System.Drawing.Point(378, 24);
      this.layoutItemChkEnableLiveVideo.Name = "layoutItemChkEnableLiveVideo";
      this.layoutItemChkEnableLiveVideo.OptionsTableLayoutItem.ColumnIndex = 2;
      this.layoutItemChkEnableLiveVideo.OptionsTableLayoutItem.ColumnSpan = 2;
      this.layoutItemChkEnableLiveVideo.OptionsTableLayoutItem.RowIndex = 1;
      this.layoutItemChkEnableLiveVideo.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 2, 2, 2);
      this.layoutItemChkEnableLiveVideo.Size = new System.Drawing.Size(906, 28);
      this.layoutItemChkEnableLiveVideo.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemChkEnableLiveVideo.TextVisible = false;
      // 
      // layoutItemTabPaneDetails
      // 
      this.layoutItemTabPaneDetails.Control = this.tabPaneDetails;
      this.layoutItemTabPaneDetails.Location = new System.Drawing.Point(378, 70);
      this.layoutItemTabPaneDetails.Name = "layoutItemTabPaneDetails";
      this.layoutItemTabPaneDetails.OptionsTableLayoutItem.ColumnIndex = 2;
      this.layoutItemTabPaneDetails.OptionsTableLayoutItem.ColumnSpan = 2;
      this.layoutItemTabPaneDetails.OptionsTableLayoutItem.RowIndex = 3;
      this.layoutItemTabPaneDetails.Size = new System.Drawing.Size(906, 571);
      this.layoutItemTabPaneDetails.TextSize = new System.Drawing.Size(0, 0);
      this.layoutItemTabPaneDetails.TextVisible = false;
      // 
      // layoutControlItem1
      // 
      this.layoutControlItem1.Control = this.trCamTypes;
      this.layoutControlItem1.Location = new System.Drawing.Point(78, 52);
      this.layoutControlItem1.Name = "layoutControlItem1";
      this.layoutControlItem1.OptionsTableLayoutItem.ColumnIndex = 1;
      this.layoutControlItem1.OptionsTableLayoutItem.RowIndex = 2;
      this.layoutControlItem1.OptionsTableLayoutItem.RowSpan = 2;
      this.layoutControlItem1.Size = new System.Drawing.Size(300, 589);
      this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
      this.layoutControlItem1.TextVisible = false;
      // 
      // errorprovider
      // 
      this.errorprovider.ContainerControl = this;
      // 
      // CameraInfoControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.layout);
      this.Name = "CameraInfoControl";
      ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
      this.layout.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.trCamTypes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tabPaneDetails)).EndInit();
      this.tabPaneDetails.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.chkEnableLiveVideo.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgCamRecMode.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCamName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tsDisableCam.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.icSwitches)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutGroup)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamNameCaption)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamStatusCaption)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamTypeCaption)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamStatus)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamIdCaption)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamId)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamRecModeCaption)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemCamRecMode)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemChkEnableLiveVideo)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutItemTabPaneDetails)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorprovider)).EndInit();
      this.ResumeLayout(false);

    }
    private DevExpress.XtraLayout.LayoutControl layout;
    private DevExpress.XtraEditors.LabelControl lblCameraId;
    private DevExpress.XtraEditors.LabelControl lblCameraIdCaption;
    private DevExpress.XtraEditors.LabelControl lblCamState;
    private General.ToggleSwitchEx tsDisableCam;
    private DevExpress.XtraEditors.TextEdit txtCamName;
    private DevExpress.XtraEditors.LabelControl lblCamNameCaption;
    private DevExpress.XtraEditors.LabelControl lblCamTypeCaption;
    private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorprovider;
    private DevExpress.XtraLayout.LayoutControlGroup layoutGroup;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamNameCaption;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamStatusCaption;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamTypeCaption;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamName;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamStatus;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamIdCaption;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamId;
    private DevExpress.XtraEditors.RadioGroup rgCamRecMode;
    private DevExpress.XtraEditors.LabelControl lblCamRecordingModeCaption;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamRecModeCaption;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemCamRecMode;
    private DevExpress.XtraEditors.CheckEdit chkEnableLiveVideo;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemChkEnableLiveVideo;
    private DevExpress.Utils.ImageCollection icSwitches;
    private DevExpress.XtraBars.Navigation.TabPane tabPaneDetails;
    private DevExpress.XtraBars.Navigation.TabNavigationPage tpStatus;
    private DevExpress.XtraBars.Navigation.TabNavigationPage tpDiagnostics;
    private DevExpress.XtraLayout.LayoutControlItem layoutItemTabPaneDetails;
    private DevExpress.XtraBars.Navigation.TabNavigationPage tpPreview;
    private DevExpress.XtraTreeList.TreeList trCamTypes;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.Utils.ToolTipController ttc;
  }
}
