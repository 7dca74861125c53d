namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis
{
    partial class AxisAccessControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisAccessControl));
            this.grouppanelDiscoveredDevices = new DevExpress.XtraEditors.GroupControl();
            this.griddevices = new DevExpress.XtraGrid.GridControl();
            this.gridviewDevices = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colIpAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSerial = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHardware = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelBottom = new DevExpress.XtraEditors.PanelControl();
            this.layoutdiscoverbuttons = new DevExpress.XtraLayout.LayoutControl();
            this.progressDiscover = new DevExpress.XtraWaitForm.ProgressPanel();
            this.btnChoose = new DevExpress.XtraEditors.SimpleButton();
            this.btnDiscover = new DevExpress.XtraEditors.SimpleButton();
            this.layoutgroupDiscoverButtons = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemProgressDiscover = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.grouppanelDiscoveredDevices)).BeginInit();
            this.grouppanelDiscoveredDevices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.griddevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridviewDevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).BeginInit();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutdiscoverbuttons)).BeginInit();
            this.layoutdiscoverbuttons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroupDiscoverButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemProgressDiscover)).BeginInit();
            this.SuspendLayout();
            // 
            // grouppanelDiscoveredDevices
            // 
            resources.ApplyResources(this.grouppanelDiscoveredDevices, "grouppanelDiscoveredDevices");
            this.grouppanelDiscoveredDevices.Controls.Add(this.griddevices);
            this.grouppanelDiscoveredDevices.Controls.Add(this.panelBottom);
            this.grouppanelDiscoveredDevices.Name = "grouppanelDiscoveredDevices";
            // 
            // griddevices
            // 
            resources.ApplyResources(this.griddevices, "griddevices");
            this.griddevices.MainView = this.gridviewDevices;
            this.griddevices.Name = "griddevices";
            this.griddevices.ShowOnlyPredefinedDetails = true;
            this.griddevices.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridviewDevices});
            this.griddevices.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridviewDevices_MouseUp);
            // 
            // gridviewDevices
            // 
            this.gridviewDevices.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colIpAddress,
            this.colPort,
            this.colSerial,
            this.colName,
            this.colHardware});
            this.gridviewDevices.GridControl = this.griddevices;
            this.gridviewDevices.Name = "gridviewDevices";
            this.gridviewDevices.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridviewDevices.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridviewDevices.OptionsBehavior.Editable = false;
            this.gridviewDevices.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridviewDevices.OptionsSelection.UseIndicatorForSelection = false;
            this.gridviewDevices.OptionsView.ShowGroupPanel = false;
            this.gridviewDevices.OptionsView.ShowIndicator = false;
            this.gridviewDevices.DoubleClick += new System.EventHandler(this.gridviewDevices_DoubleClick);
            // 
            // colIpAddress
            // 
            resources.ApplyResources(this.colIpAddress, "colIpAddress");
            this.colIpAddress.FieldName = "IPAddress";
            this.colIpAddress.Name = "colIpAddress";
            // 
            // colPort
            // 
            resources.ApplyResources(this.colPort, "colPort");
            this.colPort.FieldName = "Port";
            this.colPort.Name = "colPort";
            // 
            // colSerial
            // 
            resources.ApplyResources(this.colSerial, "colSerial");
            this.colSerial.FieldName = "SerialNumber";
            this.colSerial.Name = "colSerial";
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "FriendlyName";
            this.colName.Name = "colName";
            // 
            // colHardware
            // 
            resources.ApplyResources(this.colHardware, "colHardware");
            this.colHardware.FieldName = "Hardware";
            this.colHardware.Name = "colHardware";
            // 
            // panelBottom
            // 
            this.panelBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelBottom.Controls.Add(this.layoutdiscoverbuttons);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // layoutdiscoverbuttons
            // 
            this.layoutdiscoverbuttons.AllowCustomization = false;
            this.layoutdiscoverbuttons.Controls.Add(this.progressDiscover);
            this.layoutdiscoverbuttons.Controls.Add(this.btnChoose);
            this.layoutdiscoverbuttons.Controls.Add(this.btnDiscover);
            resources.ApplyResources(this.layoutdiscoverbuttons, "layoutdiscoverbuttons");
            this.layoutdiscoverbuttons.Name = "layoutdiscoverbuttons";
            this.layoutdiscoverbuttons.Root = this.layoutgroupDiscoverButtons;
            // 
            // progressDiscover
            // 
            this.progressDiscover.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressDiscover.Appearance.BackColor")));
            this.progressDiscover.Appearance.Options.UseBackColor = true;
            this.progressDiscover.AppearanceCaption.Font = ((System.Drawing.Font)(resources.GetObject("resource.Font")));
            this.progressDiscover.AppearanceCaption.Options.UseFont = true;
            this.progressDiscover.AppearanceDescription.Font = ((System.Drawing.Font)(resources.GetObject("resource.Font1")));
            this.progressDiscover.AppearanceDescription.Options.UseFont = true;
            resources.ApplyResources(this.progressDiscover, "progressDiscover");
            this.progressDiscover.Name = "progressDiscover";
            this.progressDiscover.ShowCaption = false;
            this.progressDiscover.StyleController = this.layoutdiscoverbuttons;
            // 
            // btnChoose
            // 
            this.btnChoose.AutoWidthInLayoutControl = true;
            this.btnChoose.Image = global::qualelia.CaptureCAM.Properties.Resources.ok_16;
            resources.ApplyResources(this.btnChoose, "btnChoose");
            this.btnChoose.Name = "btnChoose";
            this.btnChoose.StyleController = this.layoutdiscoverbuttons;
            this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
            // 
            // btnDiscover
            // 
            resources.ApplyResources(this.btnDiscover, "btnDiscover");
            this.btnDiscover.AutoWidthInLayoutControl = true;
            this.btnDiscover.Image = global::qualelia.CaptureCAM.Properties.Resources.binocular_16;
            this.btnDiscover.Name = "btnDiscover";
            this.btnDiscover.StyleController = this.layoutdiscoverbuttons;
            this.btnDiscover.Click += new System.EventHandler(this.btnDiscover_Click);
            // 
            // layoutgroupDiscoverButtons
            // 
            this.layoutgroupDiscoverButtons.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutgroupDiscoverButtons.GroupBordersVisible = false;
            this.layoutgroupDiscoverButtons.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItemProgressDiscover});
            this.layoutgroupDiscoverButtons.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutgroupDiscoverButtons.Location = new System.Drawing.Point(0, 0);
            this.layoutgroupDiscoverButtons.Name = "layoutgroupDiscoverButtons";
            this.layoutgroupDiscoverButtons.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            new DevExpress.XtraLayout.ColumnDefinition(73D, System.Windows.Forms.SizeType.AutoSize),
            new DevExpress.XtraLayout.ColumnDefinition(68D, System.Windows.Forms.SizeType.AutoSize),
            new DevExpress.XtraLayout.ColumnDefinition(100D, System.Windows.Forms.SizeType.Percent)});
            this.layoutgroupDiscoverButtons.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            new DevExpress.XtraLayout.RowDefinition(100D, System.Windows.Forms.SizeType.Percent)});
            this.layoutgroupDiscoverButtons.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 3, 0);
            this.layoutgroupDiscoverButtons.Size = new System.Drawing.Size(464, 32);
            this.layoutgroupDiscoverButtons.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnDiscover;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(73, 29);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnChoose;
            this.layoutControlItem2.Location = new System.Drawing.Point(73, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem2.Size = new System.Drawing.Size(68, 29);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItemProgressDiscover
            // 
            this.layoutControlItemProgressDiscover.Control = this.progressDiscover;
            this.layoutControlItemProgressDiscover.Location = new System.Drawing.Point(141, 0);
            this.layoutControlItemProgressDiscover.MinSize = new System.Drawing.Size(54, 20);
            this.layoutControlItemProgressDiscover.Name = "layoutControlItemProgressDiscover";
            this.layoutControlItemProgressDiscover.OptionsTableLayoutItem.ColumnIndex = 2;
            this.layoutControlItemProgressDiscover.Size = new System.Drawing.Size(323, 29);
            this.layoutControlItemProgressDiscover.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemProgressDiscover.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemProgressDiscover.TextVisible = false;
            // 
            // AxisAccessControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("AxisAccessControl.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grouppanelDiscoveredDevices);
            this.Name = "AxisAccessControl";
            this.Controls.SetChildIndex(this.grouppanelDiscoveredDevices, 0);
            ((System.ComponentModel.ISupportInitialize)(this.grouppanelDiscoveredDevices)).EndInit();
            this.grouppanelDiscoveredDevices.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.griddevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridviewDevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).EndInit();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutdiscoverbuttons)).EndInit();
            this.layoutdiscoverbuttons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroupDiscoverButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemProgressDiscover)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grouppanelDiscoveredDevices;
        private DevExpress.XtraGrid.GridControl griddevices;
        private DevExpress.XtraGrid.Views.Grid.GridView gridviewDevices;
        private DevExpress.XtraGrid.Columns.GridColumn colIpAddress;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colHardware;
        private DevExpress.XtraEditors.PanelControl panelBottom;
        private DevExpress.XtraLayout.LayoutControl layoutdiscoverbuttons;
        private DevExpress.XtraWaitForm.ProgressPanel progressDiscover;
        private DevExpress.XtraEditors.SimpleButton btnChoose;
        private DevExpress.XtraEditors.SimpleButton btnDiscover;
        private DevExpress.XtraLayout.LayoutControlGroup layoutgroupDiscoverButtons;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemProgressDiscover;
        private DevExpress.XtraGrid.Columns.GridColumn colPort;
        private DevExpress.XtraGrid.Columns.GridColumn colSerial;
    }
}
