namespace qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig
{
    partial class OnvifEncoderManagementControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnvifEncoderManagementControl));
            this.panelBottom = new DevExpress.XtraEditors.PanelControl();
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.btnModify = new DevExpress.XtraEditors.SimpleButton();
            this.btnExit = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.gridEncoders = new DevExpress.XtraGrid.GridControl();
            this.viewEncoders = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEncoding = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProfile = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colResolution = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFrameRate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGOP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQuality = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).BeginInit();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridEncoders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewEncoders)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.layout);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // layout
            // 
            this.layout.Controls.Add(this.btnModify);
            this.layout.Controls.Add(this.btnExit);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.Root = this.layoutControlGroup1;
            this.layout.AllowCustomization = false;
            // 
            // btnModify
            // 
            this.btnModify.AutoWidthInLayoutControl = true;
            this.btnModify.Image = global::qualelia.CaptureCAM.Properties.Resources.pencil_16;
            resources.ApplyResources(this.btnModify, "btnModify");
            this.btnModify.Name = "btnModify";
            this.btnModify.StyleController = this.layout;
            this.btnModify.Click += new System.EventHandler(this.btnModify_Click);
            // 
            // btnExit
            // 
            this.btnExit.AutoWidthInLayoutControl = true;
            this.btnExit.Image = global::qualelia.CaptureCAM.Properties.Resources.door_exit_16;
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.StyleController = this.layout;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            new DevExpress.XtraLayout.ColumnDefinition() {SizeType = System.Windows.Forms.SizeType.Percent, Width = 100D},
            new DevExpress.XtraLayout.ColumnDefinition() {SizeType = System.Windows.Forms.SizeType.AutoSize, Width = 66D},
            new DevExpress.XtraLayout.ColumnDefinition() {SizeType = System.Windows.Forms.SizeType.AutoSize, Width = 54D}});
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            new DevExpress.XtraLayout.RowDefinition() {Height = 100D, SizeType = System.Windows.Forms.SizeType.Percent }});
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 10, 10);
            this.layoutControlGroup1.Size = new System.Drawing.Size(776, 47);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnExit;
            this.layoutControlItem1.Location = new System.Drawing.Point(722, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.ColumnIndex = 2;
            this.layoutControlItem1.Size = new System.Drawing.Size(54, 27);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnModify;
            this.layoutControlItem2.Location = new System.Drawing.Point(656, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem2.Size = new System.Drawing.Size(66, 27);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // gridEncoders
            // 
            resources.ApplyResources(this.gridEncoders, "gridEncoders");
            this.gridEncoders.MainView = this.viewEncoders;
            this.gridEncoders.Name = "gridEncoders";
            this.gridEncoders.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewEncoders});
            // 
            // viewEncoders
            // 
            this.viewEncoders.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colEncoding,
            this.colProfile,
            this.colResolution,
            this.colFrameRate,
            this.colGOP,
            this.colQuality});
            this.viewEncoders.GridControl = this.gridEncoders;
            this.viewEncoders.Name = "viewEncoders";
            this.viewEncoders.OptionsBehavior.Editable = false;
            this.viewEncoders.OptionsBehavior.ReadOnly = true;
            this.viewEncoders.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewEncoders.OptionsView.ShowGroupPanel = false;
            this.viewEncoders.OptionsView.ShowIndicator = false;
            this.viewEncoders.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewEncoders_FocusedRowChanged);
            this.viewEncoders.CustomFilterDisplayText += new DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler(this.viewEncoders_CustomFilterDisplayText);
            this.viewEncoders.DoubleClick += new System.EventHandler(this.viewEncoders_DoubleClick);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            // 
            // colEncoding
            // 
            resources.ApplyResources(this.colEncoding, "colEncoding");
            this.colEncoding.FieldName = "Encoding";
            this.colEncoding.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;
            this.colEncoding.Name = "colEncoding";
            // 
            // colProfile
            // 
            resources.ApplyResources(this.colProfile, "colProfile");
            this.colProfile.FieldName = "Profile";
            this.colProfile.Name = "colProfile";
            // 
            // colResolution
            // 
            resources.ApplyResources(this.colResolution, "colResolution");
            this.colResolution.FieldName = "Resolution";
            this.colResolution.Name = "colResolution";
            // 
            // colFrameRate
            // 
            resources.ApplyResources(this.colFrameRate, "colFrameRate");
            this.colFrameRate.FieldName = "FrameRate";
            this.colFrameRate.Name = "colFrameRate";
            // 
            // colGOP
            // 
            resources.ApplyResources(this.colGOP, "colGOP");
            this.colGOP.FieldName = "GOP";
            this.colGOP.Name = "colGOP";
            // 
            // colQuality
            // 
            resources.ApplyResources(this.colQuality, "colQuality");
            this.colQuality.FieldName = "Quality";
            this.colQuality.Name = "colQuality";
            // 
            // OnvifEncoderManagementControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridEncoders);
            this.Controls.Add(this.panelBottom);
            this.Name = "OnvifEncoderManagementControl";
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).EndInit();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridEncoders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewEncoders)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelBottom;
        private DevExpress.XtraGrid.GridControl gridEncoders;
        private DevExpress.XtraGrid.Views.Grid.GridView viewEncoders;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colEncoding;
        private DevExpress.XtraGrid.Columns.GridColumn colProfile;
        private DevExpress.XtraGrid.Columns.GridColumn colResolution;
        private DevExpress.XtraGrid.Columns.GridColumn colFrameRate;
        private DevExpress.XtraGrid.Columns.GridColumn colGOP;
        private DevExpress.XtraGrid.Columns.GridColumn colQuality;
        private DevExpress.XtraLayout.LayoutControl layout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.SimpleButton btnModify;
        private DevExpress.XtraEditors.SimpleButton btnExit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    }
}
