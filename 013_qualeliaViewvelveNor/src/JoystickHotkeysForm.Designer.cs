namespace qualelia.View.velveNor
{
    partial class JoystickHotkeysForm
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JoystickHotkeysForm));
            this.gridCtrlJoystickHotkeys = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnJoystickButtons = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnButtonAction = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPopupContainerEditAction = new qualeliaRepositoryItemPopupContainerEdit();
            this.popupContainerControl1 = new DevExpress.XtraEditors.PopupContainerControl();
            this.treeViewButtonAction = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbApplyToAllCameras = new System.Windows.Forms.CheckBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.btnOk1 = new System.Windows.Forms.Button();
            this.btnCancel2 = new System.Windows.Forms.Button();
            this.btnApplySettings = new System.Windows.Forms.Button();
            this.btnResetToDefault = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.gridControlAxisConfig = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnAxis = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnDeadZone = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEditInt = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gridColumnOverlap = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnThreshold = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnSensitivity = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEditFloat = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gridColumnCurveCoeff = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnInverted = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEditInverted = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridCtrlJoystickHotkeys)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEditAction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerControl1)).BeginInit();
            this.popupContainerControl1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlAxisConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditInt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditFloat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEditInverted)).BeginInit();
            this.SuspendLayout();
            // 
            // gridCtrlJoystickHotkeys
            // 
            resources.ApplyResources(this.gridCtrlJoystickHotkeys, "gridCtrlJoystickHotkeys");
            this.gridCtrlJoystickHotkeys.MainView = this.gridView1;
            this.gridCtrlJoystickHotkeys.Name = "gridCtrlJoystickHotkeys";
            this.gridCtrlJoystickHotkeys.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPopupContainerEditAction});
            this.gridCtrlJoystickHotkeys.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnJoystickButtons,
            this.gridColumnButtonAction});
            this.gridView1.GridControl = this.gridCtrlJoystickHotkeys;
            this.gridView1.Images = this.imageList1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.ColumnWidthChanged += new DevExpress.XtraGrid.Views.Base.ColumnEventHandler(this.gridView1_ColumnWidthChanged);
            // 
            // gridColumnJoystickButtons
            // 
            resources.ApplyResources(this.gridColumnJoystickButtons, "gridColumnJoystickButtons");
            this.gridColumnJoystickButtons.FieldName = "JoystickButton";
            this.gridColumnJoystickButtons.Name = "gridColumnJoystickButtons";
            this.gridColumnJoystickButtons.OptionsColumn.AllowEdit = false;
            this.gridColumnJoystickButtons.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            this.gridColumnJoystickButtons.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnButtonAction
            // 
            resources.ApplyResources(this.gridColumnButtonAction, "gridColumnButtonAction");
            this.gridColumnButtonAction.ColumnEdit = this.repositoryItemPopupContainerEditAction;
            this.gridColumnButtonAction.FieldName = "ButtonAction";
            this.gridColumnButtonAction.Name = "gridColumnButtonAction";
            this.gridColumnButtonAction.OptionsFilter.AllowAutoFilter = false;
            this.gridColumnButtonAction.OptionsFilter.AllowFilter = false;
            this.gridColumnButtonAction.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            // 
            // repositoryItemPopupContainerEditAction
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEditAction, "repositoryItemPopupContainerEditAction");
            this.repositoryItemPopupContainerEditAction.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEditAction.Buttons"))))});
            this.repositoryItemPopupContainerEditAction.Name = "repositoryItemPopupContainerEditAction";
            this.repositoryItemPopupContainerEditAction.PopupControl = this.popupContainerControl1;
            this.repositoryItemPopupContainerEditAction.PopupSizeable = false;
            this.repositoryItemPopupContainerEditAction.ShowPopupCloseButton = false;
            this.repositoryItemPopupContainerEditAction.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.repositoryItemPopupContainerEditAction_QueryPopUp);
            this.repositoryItemPopupContainerEditAction.QueryResultValue += new DevExpress.XtraEditors.Controls.QueryResultValueEventHandler(this.repositoryItemPopupContainerEditAction_QueryResultValue);
            // 
            // popupContainerControl1
            // 
            this.popupContainerControl1.Controls.Add(this.treeViewButtonAction);
            resources.ApplyResources(this.popupContainerControl1, "popupContainerControl1");
            this.popupContainerControl1.Name = "popupContainerControl1";
            // 
            // treeViewButtonAction
            // 
            this.treeViewButtonAction.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.treeViewButtonAction, "treeViewButtonAction");
            this.treeViewButtonAction.ImageList = this.imageList1;
            this.treeViewButtonAction.LineColor = System.Drawing.Color.Empty;
            this.treeViewButtonAction.Name = "treeViewButtonAction";
            this.treeViewButtonAction.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewButtonAction.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewButtonAction.Nodes1"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewButtonAction.Nodes2"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewButtonAction.Nodes3"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewButtonAction.Nodes4")))});
            this.treeViewButtonAction.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewButtonAction_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "map_pin.png");
            this.imageList1.Images.SetKeyName(1, "arrow_left.png");
            this.imageList1.Images.SetKeyName(2, "arrow_right.png");
            this.imageList1.Images.SetKeyName(3, "arrow_up.png");
            this.imageList1.Images.SetKeyName(4, "arrow_down.png");
            this.imageList1.Images.SetKeyName(5, "img_zoomin.png");
            this.imageList1.Images.SetKeyName(6, "img_zoomout.png");
            this.imageList1.Images.SetKeyName(7, "cam_small.png");
            this.imageList1.Images.SetKeyName(8, "cam_small.png");
            this.imageList1.Images.SetKeyName(9, "img_forbidden.png");
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.btnOk);
            this.tabPage1.Controls.Add(this.btnCancel);
            this.tabPage1.Controls.Add(this.cbApplyToAllCameras);
            this.tabPage1.Controls.Add(this.btnApply);
            this.tabPage1.Controls.Add(this.gridCtrlJoystickHotkeys);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cbApplyToAllCameras
            // 
            resources.ApplyResources(this.cbApplyToAllCameras, "cbApplyToAllCameras");
            this.cbApplyToAllCameras.Name = "cbApplyToAllCameras";
            this.cbApplyToAllCameras.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btnOk1);
            this.tabPage2.Controls.Add(this.btnCancel2);
            this.tabPage2.Controls.Add(this.btnApplySettings);
            this.tabPage2.Controls.Add(this.btnResetToDefault);
            this.tabPage2.Controls.Add(this.richTextBox1);
            this.tabPage2.Controls.Add(this.gridControlAxisConfig);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // btnOk1
            // 
            resources.ApplyResources(this.btnOk1, "btnOk1");
            this.btnOk1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk1.Name = "btnOk1";
            this.btnOk1.UseVisualStyleBackColor = true;
            this.btnOk1.Click += new System.EventHandler(this.btnOk1_Click);
            // 
            // btnCancel2
            // 
            resources.ApplyResources(this.btnCancel2, "btnCancel2");
            this.btnCancel2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel2.Name = "btnCancel2";
            this.btnCancel2.UseVisualStyleBackColor = true;
            this.btnCancel2.Click += new System.EventHandler(this.btnCancel2_Click);
            // 
            // btnApplySettings
            // 
            resources.ApplyResources(this.btnApplySettings, "btnApplySettings");
            this.btnApplySettings.Name = "btnApplySettings";
            this.btnApplySettings.UseVisualStyleBackColor = true;
            this.btnApplySettings.Click += new System.EventHandler(this.btnApplySettings_Click);
            // 
            // btnResetToDefault
            // 
            resources.ApplyResources(this.btnResetToDefault, "btnResetToDefault");
            this.btnResetToDefault.Name = "btnResetToDefault";
            this.btnResetToDefault.UseVisualStyleBackColor = true;
            this.btnResetToDefault.Click += new System.EventHandler(this.btnResetToDefault_Click);
            // 
            // richTextBox1
            // 
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            // 
            // gridControlAxisConfig
            // 
            resources.ApplyResources(this.gridControlAxisConfig, "gridControlAxisConfig");
            this.gridControlAxisConfig.MainView = this.gridView2;
            this.gridControlAxisConfig.Name = "gridControlAxisConfig";
            this.gridControlAxisConfig.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEditInverted,
            this.repositoryItemSpinEditFloat,
            this.repositoryItemSpinEditInt});
            this.gridControlAxisConfig.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            // 
            // gridView2
            // 
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnAxis,
            this.gridColumnDeadZone,
            this.gridColumnOverlap,
            this.gridColumnThreshold,
            this.gridColumnSensitivity,
            this.gridColumnCurveCoeff,
            this.gridColumnInverted});
            this.gridView2.GridControl = this.gridControlAxisConfig;
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsCustomization.AllowFilter = false;
            this.gridView2.OptionsCustomization.AllowSort = false;
            this.gridView2.OptionsMenu.EnableColumnMenu = false;
            this.gridView2.OptionsView.ShowGroupPanel = false;
            this.gridView2.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedRow;
            // 
            // gridColumnAxis
            // 
            resources.ApplyResources(this.gridColumnAxis, "gridColumnAxis");
            this.gridColumnAxis.FieldName = "AxisNumber";
            this.gridColumnAxis.Name = "gridColumnAxis";
            this.gridColumnAxis.OptionsColumn.AllowEdit = false;
            this.gridColumnAxis.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnDeadZone
            // 
            resources.ApplyResources(this.gridColumnDeadZone, "gridColumnDeadZone");
            this.gridColumnDeadZone.ColumnEdit = this.repositoryItemSpinEditInt;
            this.gridColumnDeadZone.FieldName = "DeadZone";
            this.gridColumnDeadZone.Name = "gridColumnDeadZone";
            // 
            // repositoryItemSpinEditInt
            // 
            resources.ApplyResources(this.repositoryItemSpinEditInt, "repositoryItemSpinEditInt");
            this.repositoryItemSpinEditInt.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEditInt.IsFloatValue = false;
            this.repositoryItemSpinEditInt.Mask.EditMask = resources.GetString("repositoryItemSpinEditInt.Mask.EditMask");
            this.repositoryItemSpinEditInt.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.repositoryItemSpinEditInt.Name = "repositoryItemSpinEditInt";
            // 
            // gridColumnOverlap
            // 
            resources.ApplyResources(this.gridColumnOverlap, "gridColumnOverlap");
            this.gridColumnOverlap.ColumnEdit = this.repositoryItemSpinEditInt;
            this.gridColumnOverlap.FieldName = "Overlap";
            this.gridColumnOverlap.Name = "gridColumnOverlap";
            // 
            // gridColumnThreshold
            // 
            resources.ApplyResources(this.gridColumnThreshold, "gridColumnThreshold");
            this.gridColumnThreshold.ColumnEdit = this.repositoryItemSpinEditInt;
            this.gridColumnThreshold.FieldName = "Threshold";
            this.gridColumnThreshold.Name = "gridColumnThreshold";
            // 
            // gridColumnSensitivity
            // 
            resources.ApplyResources(this.gridColumnSensitivity, "gridColumnSensitivity");
            this.gridColumnSensitivity.ColumnEdit = this.repositoryItemSpinEditFloat;
            this.gridColumnSensitivity.FieldName = "Sensitivity";
            this.gridColumnSensitivity.Name = "gridColumnSensitivity";
            // 
            // repositoryItemSpinEditFloat
            // 
            resources.ApplyResources(this.repositoryItemSpinEditFloat, "repositoryItemSpinEditFloat");
            this.repositoryItemSpinEditFloat.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEditFloat.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.repositoryItemSpinEditFloat.MaxValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.repositoryItemSpinEditFloat.Name = "repositoryItemSpinEditFloat";
            // 
            // gridColumnCurveCoeff
            // 
            resources.ApplyResources(this.gridColumnCurveCoeff, "gridColumnCurveCoeff");
            this.gridColumnCurveCoeff.ColumnEdit = this.repositoryItemSpinEditFloat;
            this.gridColumnCurveCoeff.FieldName = "CurveCoeff";
            this.gridColumnCurveCoeff.Name = "gridColumnCurveCoeff";
            // 
            // gridColumnInverted
            // 
            resources.ApplyResources(this.gridColumnInverted, "gridColumnInverted");
            this.gridColumnInverted.ColumnEdit = this.repositoryItemCheckEditInverted;
            this.gridColumnInverted.FieldName = "Inverted";
            this.gridColumnInverted.Name = "gridColumnInverted";
            // 
            // repositoryItemCheckEditInverted
            // 
            resources.ApplyResources(this.repositoryItemCheckEditInverted, "repositoryItemCheckEditInverted");
            this.repositoryItemCheckEditInverted.Name = "repositoryItemCheckEditInverted";
            // 
            // JoystickHotkeysForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Name = "JoystickHotkeysForm";
            this.Load += new System.EventHandler(this.JoystickHotkeysForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridCtrlJoystickHotkeys)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEditAction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerControl1)).EndInit();
            this.popupContainerControl1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlAxisConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditInt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditFloat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEditInverted)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraGrid.GridControl gridCtrlJoystickHotkeys;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnJoystickButtons;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnButtonAction;
        private qualeliaRepositoryItemPopupContainerEdit repositoryItemPopupContainerEditAction;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private DevExpress.XtraGrid.GridControl gridControlAxisConfig;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAxis;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDeadZone;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnOverlap;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnThreshold;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnSensitivity;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCurveCoeff;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnInverted;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEditInverted;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEditInt;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEditFloat;
        private System.Windows.Forms.Button btnResetToDefault;
        private DevExpress.XtraEditors.PopupContainerControl popupContainerControl1;
        private System.Windows.Forms.TreeView treeViewButtonAction;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnApplySettings;
        private System.Windows.Forms.CheckBox cbApplyToAllCameras;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnCancel2;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnOk1;
    }
}
