namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    partial class ServerStatusControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (vm != null)
                {
                    vm.DetachMonitor(this, this);
                    vm.PropertyChanged -= Viewmodel_PropertyChanged;
                    if (vm.UserMgmtViewModel != null)
                    {
                        vm.UserMgmtViewModel.PropertyChanged -= Viewmodel_PropertyChanged;
                    }
                }

                cachedServerState = null;

                if (connectionsBinding != null)
                {
                    connectionsBinding.Format -= FormatClientConnectionsText;
                }
                if (troughputBinding != null)
                {
                    troughputBinding.Format -= FormatClientConnectionsText;
                }
                lblTotalConnections.DataBindings.Clear();
                lblTotalThroughput.DataBindings.Clear();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerStatusControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
            this.topPanel = new DevExpress.XtraEditors.PanelControl();
            this.groupCCService = new DevExpress.XtraEditors.GroupControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btTurnOffPanic = new DevExpress.XtraEditors.SimpleButton();
            this.lblCaptureService = new DevExpress.XtraEditors.LabelControl();
            this.lblServerMode = new DevExpress.XtraEditors.LabelControl();
            this.lblCaptureServiceCaption = new DevExpress.XtraEditors.LabelControl();
            this.lbServerVersion = new DevExpress.XtraEditors.LabelControl();
            this.lblServerModeCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemPanicMode = new DevExpress.XtraLayout.LayoutControlItem();
            this.tooltipCredentials = new DevExpress.Utils.ToolTipController();
            this.groupConnections = new DevExpress.XtraEditors.GroupControl();
            this.gridConnections = new DevExpress.XtraGrid.GridControl();
            this.viewConnections = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colSource = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUsername = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStartTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBps = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelConnectionSummary = new DevExpress.XtraEditors.PanelControl();
            this.layoutClientConnectionsHeader = new DevExpress.XtraLayout.LayoutControl();
            this.lblTotalThroughput = new DevExpress.XtraEditors.LabelControl();
            this.lblTotalConnections = new DevExpress.XtraEditors.LabelControl();
            this.lblTotalThroughputCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblTotalConnectionsCaption = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.topPanel)).BeginInit();
            this.topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupCCService)).BeginInit();
            this.groupCCService.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPanicMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupConnections)).BeginInit();
            this.groupConnections.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridConnections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewConnections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelConnectionSummary)).BeginInit();
            this.panelConnectionSummary.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutClientConnectionsHeader)).BeginInit();
            this.layoutClientConnectionsHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("topPanel.Appearance.GradientMode")));
            this.topPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.topPanel.Controls.Add(this.groupCCService);
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Name = "topPanel";
            // 
            // groupCCService
            // 
            resources.ApplyResources(this.groupCCService, "groupCCService");
            this.groupCCService.Controls.Add(this.layoutControl1);
            this.groupCCService.Name = "groupCCService";
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.btTurnOffPanic);
            this.layoutControl1.Controls.Add(this.lblCaptureService);
            this.layoutControl1.Controls.Add(this.lblServerMode);
            this.layoutControl1.Controls.Add(this.lblCaptureServiceCaption);
            this.layoutControl1.Controls.Add(this.lbServerVersion);
            this.layoutControl1.Controls.Add(this.lblServerModeCaption);
            this.layoutControl1.Controls.Add(this.labelControl6);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup2;
            // 
            // btTurnOffPanic
            // 
            this.btTurnOffPanic.AutoWidthInLayoutControl = true;
            resources.ApplyResources(this.btTurnOffPanic, "btTurnOffPanic");
            this.btTurnOffPanic.Name = "btTurnOffPanic";
            this.btTurnOffPanic.StyleController = this.layoutControl1;
            this.btTurnOffPanic.Click += new System.EventHandler(this.btTurnOffPanic_Click);
            // 
            // lblCaptureService
            // 
            this.lblCaptureService.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblCaptureService.Appearance.Font")));
            this.lblCaptureService.Appearance.Options.UseFont = true;
            this.lblCaptureService.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            this.lblCaptureService.LineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            resources.ApplyResources(this.lblCaptureService, "lblCaptureService");
            this.lblCaptureService.Name = "lblCaptureService";
            this.lblCaptureService.StyleController = this.layoutControl1;
            // 
            // lblServerMode
            // 
            resources.ApplyResources(this.lblServerMode, "lblServerMode");
            this.lblServerMode.Name = "lblServerMode";
            this.lblServerMode.StyleController = this.layoutControl1;
            // 
            // lblCaptureServiceCaption
            // 
            resources.ApplyResources(this.lblCaptureServiceCaption, "lblCaptureServiceCaption");
            this.lblCaptureServiceCaption.Name = "lblCaptureServiceCaption";
            this.lblCaptureServiceCaption.StyleController = this.layoutControl1;
            // 
            // lbServerVersion
            // 
            resources.ApplyResources(this.lbServerVersion, "lbServerVersion");
            this.lbServerVersion.Name = "lbServerVersion";
            this.lbServerVersion.StyleController = this.layoutControl1;
            // 
            // lblServerModeCaption
            // 
            this.lblServerModeCaption.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lblServerModeCaption, "lblServerModeCaption");
            this.lblServerModeCaption.Name = "lblServerModeCaption";
            this.lblServerModeCaption.StyleController = this.layoutControl1;
            // 
            // labelControl6
            // 
            resources.ApplyResources(this.labelControl6, "labelControl6");
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.StyleController = this.layoutControl1;
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem7,
            this.layoutControlItem8,
            this.layoutControlItem9,
            this.layoutControlItem10,
            this.layoutControlItemPanicMode});
            this.layoutControlGroup2.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 78D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 913D;
            this.layoutControlGroup2.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2});
            rowDefinition1.Height = 17D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition2.Height = 17D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition3.Height = 17D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition4.Height = 31D;
            rowDefinition4.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutControlGroup2.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4});
            this.layoutControlGroup2.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlGroup2.Size = new System.Drawing.Size(1001, 92);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.lblCaptureServiceCaption;
            this.layoutControlItem5.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(78, 17);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            this.layoutControlItem5.TrimClientAreaToControl = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.labelControl6;
            this.layoutControlItem6.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 17);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem6.Size = new System.Drawing.Size(78, 17);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            this.layoutControlItem6.TrimClientAreaToControl = false;
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.lblServerModeCaption;
            this.layoutControlItem7.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 34);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem7.Size = new System.Drawing.Size(78, 17);
            this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            this.layoutControlItem7.TrimClientAreaToControl = false;
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.lblCaptureService;
            this.layoutControlItem8.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem8.Location = new System.Drawing.Point(78, 0);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem8.Size = new System.Drawing.Size(913, 17);
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            this.layoutControlItem8.TrimClientAreaToControl = false;
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.lbServerVersion;
            this.layoutControlItem9.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem9.Location = new System.Drawing.Point(78, 17);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem9.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem9.Size = new System.Drawing.Size(913, 17);
            this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem9.TextVisible = false;
            this.layoutControlItem9.TrimClientAreaToControl = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.lblServerMode;
            this.layoutControlItem10.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem10.Location = new System.Drawing.Point(78, 34);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem10.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem10.Size = new System.Drawing.Size(913, 17);
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextVisible = false;
            this.layoutControlItem10.TrimClientAreaToControl = false;
            // 
            // layoutControlItemPanicMode
            // 
            this.layoutControlItemPanicMode.Control = this.btTurnOffPanic;
            this.layoutControlItemPanicMode.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItemPanicMode.Location = new System.Drawing.Point(0, 51);
            this.layoutControlItemPanicMode.Name = "layoutControlItemPanicMode";
            this.layoutControlItemPanicMode.OptionsTableLayoutItem.ColumnSpan = 2;
            this.layoutControlItemPanicMode.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutControlItemPanicMode.Size = new System.Drawing.Size(991, 31);
            this.layoutControlItemPanicMode.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemPanicMode.TextVisible = false;
            this.layoutControlItemPanicMode.TrimClientAreaToControl = false;
            // 
            // tooltipCredentials
            // 
            this.tooltipCredentials.AutoPopDelay = 20000;
            // 
            // groupConnections
            // 
            this.groupConnections.Controls.Add(this.gridConnections);
            this.groupConnections.Controls.Add(this.panelConnectionSummary);
            resources.ApplyResources(this.groupConnections, "groupConnections");
            this.groupConnections.Name = "groupConnections";
            // 
            // gridConnections
            // 
            resources.ApplyResources(this.gridConnections, "gridConnections");
            this.gridConnections.MainView = this.viewConnections;
            this.gridConnections.Name = "gridConnections";
            this.gridConnections.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewConnections});
            // 
            // viewConnections
            // 
            this.viewConnections.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSource,
            this.colAddress,
            this.colUsername,
            this.colType,
            this.colStartTime,
            this.colBps});
            this.viewConnections.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.viewConnections.GridControl = this.gridConnections;
            this.viewConnections.GroupCount = 1;
            this.viewConnections.Name = "viewConnections";
            this.viewConnections.OptionsBehavior.AutoExpandAllGroups = true;
            this.viewConnections.OptionsBehavior.AutoSelectAllInEditor = false;
            this.viewConnections.OptionsBehavior.Editable = false;
            this.viewConnections.OptionsCustomization.AllowColumnMoving = false;
            this.viewConnections.OptionsDetail.EnableMasterViewMode = false;
            this.viewConnections.OptionsNavigation.AutoMoveRowFocus = false;
            this.viewConnections.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewConnections.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.viewConnections.OptionsView.ShowGroupPanel = false;
            this.viewConnections.OptionsView.ShowIndicator = false;
            this.viewConnections.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colSource, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.viewConnections.CustomDrawGroupRow += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(this.viewConnections_CustomDrawGroupRow);
            this.viewConnections.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.viewConnections_PopupMenuShowing);
            this.viewConnections.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.viewConnections_CustomColumnDisplayText);
            // 
            // colSource
            // 
            resources.ApplyResources(this.colSource, "colSource");
            this.colSource.FieldName = "Source";
            this.colSource.Name = "colSource";
            this.colSource.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            // 
            // colAddress
            // 
            resources.ApplyResources(this.colAddress, "colAddress");
            this.colAddress.FieldName = "ExtendedAddress";
            this.colAddress.Name = "colAddress";
            // 
            // colUsername
            // 
            resources.ApplyResources(this.colUsername, "colUsername");
            this.colUsername.FieldName = "Username";
            this.colUsername.Name = "colUsername";
            // 
            // colType
            // 
            resources.ApplyResources(this.colType, "colType");
            this.colType.FieldName = "Type";
            this.colType.Name = "colType";
            // 
            // colStartTime
            // 
            resources.ApplyResources(this.colStartTime, "colStartTime");
            this.colStartTime.FieldName = "ConnectedFrom";
            this.colStartTime.Name = "colStartTime";
            // 
            // colBps
            // 
            resources.ApplyResources(this.colBps, "colBps");
            this.colBps.FieldName = "ThroughPut";
            this.colBps.Name = "colBps";
            // 
            // panelConnectionSummary
            // 
            this.panelConnectionSummary.Controls.Add(this.layoutClientConnectionsHeader);
            resources.ApplyResources(this.panelConnectionSummary, "panelConnectionSummary");
            this.panelConnectionSummary.Name = "panelConnectionSummary";
            // 
            // layoutClientConnectionsHeader
            // 
            this.layoutClientConnectionsHeader.AllowCustomization = false;
            this.layoutClientConnectionsHeader.Controls.Add(this.lblTotalThroughput);
            this.layoutClientConnectionsHeader.Controls.Add(this.lblTotalConnections);
            this.layoutClientConnectionsHeader.Controls.Add(this.lblTotalThroughputCaption);
            this.layoutClientConnectionsHeader.Controls.Add(this.lblTotalConnectionsCaption);
            resources.ApplyResources(this.layoutClientConnectionsHeader, "layoutClientConnectionsHeader");
            this.layoutClientConnectionsHeader.Name = "layoutClientConnectionsHeader";
            this.layoutClientConnectionsHeader.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(919, 42, 250, 350);
            this.layoutClientConnectionsHeader.Root = this.layoutControlGroup1;
            // 
            // lblTotalThroughput
            // 
            this.lblTotalThroughput.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblTotalThroughput.Appearance.Font")));
            this.lblTotalThroughput.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblTotalThroughput.Appearance.ForeColor")));
            this.lblTotalThroughput.Appearance.Options.UseFont = true;
            this.lblTotalThroughput.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.lblTotalThroughput, "lblTotalThroughput");
            this.lblTotalThroughput.Name = "lblTotalThroughput";
            this.lblTotalThroughput.StyleController = this.layoutClientConnectionsHeader;
            // 
            // lblTotalConnections
            // 
            this.lblTotalConnections.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblTotalConnections.Appearance.Font")));
            this.lblTotalConnections.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblTotalConnections.Appearance.ForeColor")));
            this.lblTotalConnections.Appearance.Options.UseFont = true;
            this.lblTotalConnections.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.lblTotalConnections, "lblTotalConnections");
            this.lblTotalConnections.Name = "lblTotalConnections";
            this.lblTotalConnections.StyleController = this.layoutClientConnectionsHeader;
            // 
            // lblTotalThroughputCaption
            // 
            resources.ApplyResources(this.lblTotalThroughputCaption, "lblTotalThroughputCaption");
            this.lblTotalThroughputCaption.Name = "lblTotalThroughputCaption";
            this.lblTotalThroughputCaption.StyleController = this.layoutClientConnectionsHeader;
            // 
            // lblTotalConnectionsCaption
            // 
            resources.ApplyResources(this.lblTotalConnectionsCaption, "lblTotalConnectionsCaption");
            this.lblTotalConnectionsCaption.Name = "lblTotalConnectionsCaption";
            this.lblTotalConnectionsCaption.StyleController = this.layoutClientConnectionsHeader;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem4,
            this.emptySpaceItem1,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 6, 6, 6);
            this.layoutControlGroup1.Size = new System.Drawing.Size(1001, 29);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblTotalConnectionsCaption;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(92, 17);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblTotalConnections;
            this.layoutControlItem2.Location = new System.Drawing.Point(92, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(11, 17);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.lblTotalThroughputCaption;
            this.layoutControlItem3.Location = new System.Drawing.Point(150, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(89, 17);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.lblTotalThroughput;
            this.layoutControlItem4.Location = new System.Drawing.Point(239, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(11, 17);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(103, 0);
            this.emptySpaceItem1.MaxSize = new System.Drawing.Size(47, 0);
            this.emptySpaceItem1.MinSize = new System.Drawing.Size(47, 10);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(47, 17);
            this.emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(250, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(739, 17);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // ServerStatusControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupConnections);
            this.Controls.Add(this.topPanel);
            this.Name = "ServerStatusControl";
            ((System.ComponentModel.ISupportInitialize)(this.topPanel)).EndInit();
            this.topPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupCCService)).EndInit();
            this.groupCCService.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPanicMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupConnections)).EndInit();
            this.groupConnections.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridConnections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewConnections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelConnectionSummary)).EndInit();
            this.panelConnectionSummary.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutClientConnectionsHeader)).EndInit();
            this.layoutClientConnectionsHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl topPanel;
        private DevExpress.Utils.ToolTipController tooltipCredentials;
        private DevExpress.XtraEditors.LabelControl lblServerMode;
        private DevExpress.XtraEditors.LabelControl lblServerModeCaption;
        private DevExpress.XtraEditors.GroupControl groupCCService;
        private DevExpress.XtraEditors.LabelControl lblCaptureService;
        private DevExpress.XtraEditors.LabelControl lblCaptureServiceCaption;
        private DevExpress.XtraEditors.GroupControl groupConnections;
        private DevExpress.XtraEditors.PanelControl panelConnectionSummary;
        private DevExpress.XtraEditors.LabelControl lblTotalThroughput;
        private DevExpress.XtraEditors.LabelControl lblTotalConnections;
        private DevExpress.XtraEditors.LabelControl lblTotalThroughputCaption;
        private DevExpress.XtraEditors.LabelControl lblTotalConnectionsCaption;
        private DevExpress.XtraGrid.GridControl gridConnections;
        private DevExpress.XtraGrid.Views.Grid.GridView viewConnections;
        private DevExpress.XtraGrid.Columns.GridColumn colSource;
        private DevExpress.XtraGrid.Columns.GridColumn colAddress;
        private DevExpress.XtraGrid.Columns.GridColumn colType;
        private DevExpress.XtraGrid.Columns.GridColumn colStartTime;
        private DevExpress.XtraGrid.Columns.GridColumn colBps;
        private DevExpress.XtraLayout.LayoutControl layoutClientConnectionsHeader;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraEditors.LabelControl lbServerVersion;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.SimpleButton btTurnOffPanic;
        private DevExpress.XtraGrid.Columns.GridColumn colUsername;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemPanicMode;
    }
}
