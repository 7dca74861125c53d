namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    partial class PDAConfigControl
    {
        /// <summary> 
        /// Vereiste ontwerpervariabele.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDAConfigControl));
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.gridSignals = new DevExpress.XtraGrid.GridControl();
            this.gvSignals = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColSignal = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnDown = new DevExpress.XtraEditors.SimpleButton();
            this.btnUp = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.rgProtocol = new DevExpress.XtraEditors.RadioGroup();
            this.sePortNr = new DevExpress.XtraEditors.SpinEdit();
            this.lblProtocol = new DevExpress.XtraEditors.LabelControl();
            this.lblPdaPort = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciLblSignals = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciBtnUp = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciBtnDown = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciGridSignals = new DevExpress.XtraLayout.LayoutControlItem();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSignals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSignals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgProtocol.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sePortNr.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLblSignals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciBtnUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciBtnDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGridSignals)).BeginInit();
            this.SuspendLayout();
            // 
            // layout
            // 
            this.layout.AllowCustomization = false;
            this.layout.Controls.Add(this.gridSignals);
            this.layout.Controls.Add(this.btnDown);
            this.layout.Controls.Add(this.btnUp);
            this.layout.Controls.Add(this.labelControl1);
            this.layout.Controls.Add(this.rgProtocol);
            this.layout.Controls.Add(this.sePortNr);
            this.layout.Controls.Add(this.lblProtocol);
            this.layout.Controls.Add(this.lblPdaPort);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.Root = this.layoutControlGroup1;
            // 
            // gridSignals
            // 
            this.gridSignals.AllowDrop = true;
            resources.ApplyResources(this.gridSignals, "gridSignals");
            this.gridSignals.MainView = this.gvSignals;
            this.gridSignals.Name = "gridSignals";
            this.gridSignals.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvSignals});
            this.gridSignals.DragDrop += new System.Windows.Forms.DragEventHandler(this.gridSignals_DragDrop);
            this.gridSignals.DragOver += new System.Windows.Forms.DragEventHandler(this.gridSignals_DragOver);
            // 
            // gvSignals
            // 
            this.gvSignals.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColSignal,
            this.gridColName});
            this.gvSignals.GridControl = this.gridSignals;
            this.gvSignals.IndicatorWidth = 30;
            this.gvSignals.Name = "gvSignals";
            this.gvSignals.OptionsBehavior.Editable = false;
            this.gvSignals.OptionsCustomization.AllowColumnMoving = false;
            this.gvSignals.OptionsCustomization.AllowColumnResizing = false;
            this.gvSignals.OptionsCustomization.AllowFilter = false;
            this.gvSignals.OptionsCustomization.AllowGroup = false;
            this.gvSignals.OptionsCustomization.AllowQuickHideColumns = false;
            this.gvSignals.OptionsCustomization.AllowSort = false;
            this.gvSignals.OptionsFind.AllowFindPanel = false;
            this.gvSignals.OptionsSelection.UseIndicatorForSelection = false;
            this.gvSignals.OptionsView.ShowGroupPanel = false;
            this.gvSignals.OptionsView.ShowIndicator = false;
            this.gvSignals.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gvSignals_RowCellStyle);
            this.gvSignals.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvSignals_FocusedRowChanged);
            this.gvSignals.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvSignals_MouseDown);
            this.gvSignals.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gvSignals_MouseMove);
            // 
            // gridColSignal
            // 
            resources.ApplyResources(this.gridColSignal, "gridColSignal");
            this.gridColSignal.FieldName = "SignalID";
            this.gridColSignal.Name = "gridColSignal";
            // 
            // gridColName
            // 
            resources.ApplyResources(this.gridColName, "gridColName");
            this.gridColName.FieldName = "Name";
            this.gridColName.Name = "gridColName";
            // 
            // btnDown
            // 
            this.btnDown.AutoWidthInLayoutControl = true;
            this.btnDown.Image = global::qualelia.CaptureCAM.Properties.Resources.arrow_down_32;
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.btnDown.StyleController = this.layout;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            this.btnUp.AutoWidthInLayoutControl = true;
            this.btnUp.Image = global::qualelia.CaptureCAM.Properties.Resources.arrow_up_32;
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.btnUp.StyleController = this.layout;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.StyleController = this.layout;
            // 
            // rgProtocol
            // 
            resources.ApplyResources(this.rgProtocol, "rgProtocol");
            this.rgProtocol.Name = "rgProtocol";
            this.rgProtocol.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgProtocol.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("rgProtocol.Properties.Items"), resources.GetString("rgProtocol.Properties.Items1")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("rgProtocol.Properties.Items2"), resources.GetString("rgProtocol.Properties.Items3"))});
            this.rgProtocol.Properties.ItemsLayout = DevExpress.XtraEditors.RadioGroupItemsLayout.Flow;
            this.rgProtocol.StyleController = this.layout;
            // 
            // sePortNr
            // 
            resources.ApplyResources(this.sePortNr, "sePortNr");
            this.sePortNr.Name = "sePortNr";
            this.sePortNr.Properties.Appearance.Options.UseTextOptions = true;
            this.sePortNr.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.sePortNr.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("sePortNr.Properties.Buttons"))))});
            this.sePortNr.Properties.IsFloatValue = false;
            this.sePortNr.Properties.Mask.EditMask = resources.GetString("sePortNr.Properties.Mask.EditMask");
            this.sePortNr.Properties.MaxValue = new decimal(new int[] {            65535,            0,            0,            0});
            this.sePortNr.Properties.MinValue = new decimal(new int[] {            1,            0,            0,            0});
            this.sePortNr.StyleController = this.layout;
            // 
            // lblProtocol
            // 
            resources.ApplyResources(this.lblProtocol, "lblProtocol");
            this.lblProtocol.Name = "lblProtocol";
            this.lblProtocol.StyleController = this.layout;
            // 
            // lblPdaPort
            // 
            resources.ApplyResources(this.lblPdaPort, "lblPdaPort");
            this.lblPdaPort.Name = "lblPdaPort";
            this.lblPdaPort.StyleController = this.layout;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem4,
            this.lciLblSignals,
            this.layoutControlItem1,
            this.lciBtnUp,
            this.lciBtnDown,
            this.lciGridSignals});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            new DevExpress.XtraLayout.ColumnDefinition() { SizeType = System.Windows.Forms.SizeType.AutoSize, Width = 308D },
            new DevExpress.XtraLayout.ColumnDefinition() { SizeType = System.Windows.Forms.SizeType.Absolute, Width = 75D },
            new DevExpress.XtraLayout.ColumnDefinition() { SizeType = System.Windows.Forms.SizeType.Percent, Width = 100D }});
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            new DevExpress.XtraLayout.RowDefinition() { Height = 24D, SizeType = System.Windows.Forms.SizeType.AutoSize },
            new DevExpress.XtraLayout.RowDefinition() { Height = 75D, SizeType = System.Windows.Forms.SizeType.Absolute },
            new DevExpress.XtraLayout.RowDefinition() { Height = 17D, SizeType = System.Windows.Forms.SizeType.AutoSize },
            new DevExpress.XtraLayout.RowDefinition() { Height = 42D, SizeType = System.Windows.Forms.SizeType.AutoSize },
            new DevExpress.XtraLayout.RowDefinition() { Height = 42D, SizeType = System.Windows.Forms.SizeType.AutoSize },
            new DevExpress.XtraLayout.RowDefinition() { Height = 130D, SizeType = System.Windows.Forms.SizeType.AutoSize },
            new DevExpress.XtraLayout.RowDefinition() { Height = 130D, SizeType = System.Windows.Forms.SizeType.AutoSize }});
            this.layoutControlGroup1.Size = new System.Drawing.Size(759, 480);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblProtocol;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 6, 2);
            this.layoutControlItem2.Size = new System.Drawing.Size(308, 75);
            this.layoutControlItem2.TextVisible = false;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.sePortNr;
            this.layoutControlItem3.Location = new System.Drawing.Point(308, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem3.Size = new System.Drawing.Size(75, 24);
            this.layoutControlItem3.TextVisible = false;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.rgProtocol;
            this.layoutControlItem4.Location = new System.Drawing.Point(308, 24);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem4.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem4.Size = new System.Drawing.Size(75, 75);
            this.layoutControlItem4.TextVisible = false;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciLblSignals
            // 
            this.lciLblSignals.Control = this.labelControl1;
            this.lciLblSignals.Location = new System.Drawing.Point(0, 99);
            this.lciLblSignals.Name = "lciLblSignals";
            this.lciLblSignals.OptionsTableLayoutItem.ColumnSpan = 3;
            this.lciLblSignals.OptionsTableLayoutItem.RowIndex = 2;
            this.lciLblSignals.Size = new System.Drawing.Size(739, 17);
            this.lciLblSignals.TextVisible = false;
            this.lciLblSignals.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblPdaPort;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem1.Size = new System.Drawing.Size(308, 24);
            this.layoutControlItem1.TextVisible = false;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciBtnUp
            // 
            this.lciBtnUp.Control = this.btnUp;
            this.lciBtnUp.Location = new System.Drawing.Point(383, 116);
            this.lciBtnUp.Name = "lciBtnUp";
            this.lciBtnUp.OptionsTableLayoutItem.ColumnIndex = 2;
            this.lciBtnUp.OptionsTableLayoutItem.RowIndex = 3;
            this.lciBtnUp.Size = new System.Drawing.Size(356, 42);
            this.lciBtnUp.TextVisible = false;
            this.lciBtnUp.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciBtnDown
            // 
            this.lciBtnDown.Control = this.btnDown;
            this.lciBtnDown.Location = new System.Drawing.Point(383, 158);
            this.lciBtnDown.Name = "lciBtnDown";
            this.lciBtnDown.OptionsTableLayoutItem.ColumnIndex = 2;
            this.lciBtnDown.OptionsTableLayoutItem.RowIndex = 4;
            this.lciBtnDown.Size = new System.Drawing.Size(356, 42);
            this.lciBtnDown.TextVisible = false;
            this.lciBtnDown.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciGridSignals
            // 
            this.lciGridSignals.Control = this.gridSignals;
            this.lciGridSignals.Location = new System.Drawing.Point(0, 116);
            this.lciGridSignals.Name = "lciGridSignals";
            this.lciGridSignals.OptionsTableLayoutItem.ColumnSpan = 2;
            this.lciGridSignals.OptionsTableLayoutItem.RowIndex = 3;
            this.lciGridSignals.OptionsTableLayoutItem.RowSpan = 4;
            this.lciGridSignals.Size = new System.Drawing.Size(383, 344);
            this.lciGridSignals.TextVisible = false;
            this.lciGridSignals.TextSize = new System.Drawing.Size(0, 0);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            // 
            // PDAConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layout);
            this.Name = "PDAConfigControl";
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSignals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSignals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgProtocol.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sePortNr.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLblSignals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciBtnUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciBtnDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGridSignals)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.LabelControl lblProtocol;
        private DevExpress.XtraEditors.LabelControl lblPdaPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.RadioGroup rgProtocol;
        private DevExpress.XtraEditors.SpinEdit sePortNr;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraEditors.SimpleButton btnDown;
        private DevExpress.XtraEditors.SimpleButton btnUp;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlItem lciLblSignals;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem lciBtnUp;
        private DevExpress.XtraLayout.LayoutControlItem lciBtnDown;
        private DevExpress.XtraGrid.GridControl gridSignals;
        private DevExpress.XtraGrid.Views.Grid.GridView gvSignals;
        private DevExpress.XtraLayout.LayoutControlItem lciGridSignals;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn gridColName;
        private DevExpress.XtraGrid.Columns.GridColumn gridColSignal;
    }
}
