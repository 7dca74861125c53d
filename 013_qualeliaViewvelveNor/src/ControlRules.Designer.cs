namespace qualelia.View.velveNor
{
	partial class ControlRules
	{
		/// <summary> 
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Nettoyage des ressources utilisées.
		/// </summary>
		/// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants

		/// <summary> 
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlRules));
			this.lbRules = new System.Windows.Forms.ListBox();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.pnlLayout = new System.Windows.Forms.Panel();
			this.gbTriggers = new System.Windows.Forms.GroupBox();
			this.btnDuplicate = new System.Windows.Forms.Button();
			this.gbRule = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.gridCommands = new DevExpress.XtraGrid.GridControl();
			this.viewCommands = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colNumber = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCamera = new DevExpress.XtraGrid.Columns.GridColumn();
			this.camPopupEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
			this.colAction = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colKeyframes = new DevExpress.XtraGrid.Columns.GridColumn();
			this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.comboLayout = new System.Windows.Forms.ComboBox();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.gbLog = new System.Windows.Forms.GroupBox();
			this.gridLog = new DevExpress.XtraGrid.GridControl();
			this.viewLog = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.timeEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
			this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colTrigger = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colMessage = new DevExpress.XtraGrid.Columns.GridColumn();
			this.checkFocus = new System.Windows.Forms.CheckBox();
			this.tooltip = new System.Windows.Forms.ToolTip(this.components);
			this.gbTriggers.SuspendLayout();
			this.gbRule.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridCommands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewCommands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.camPopupEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.gbLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridLog)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewLog)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timeEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timeEdit.CalendarTimeProperties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbRules
			// 
			resources.ApplyResources(this.lbRules, "lbRules");
			this.lbRules.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbRules.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lbRules.Name = "lbRules";
			this.lbRules.Sorted = true;
			this.lbRules.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lbRules_DrawItem);
			this.lbRules.SelectedIndexChanged += new System.EventHandler(this.lbRules_SelectedIndexChanged);
			this.lbRules.DoubleClick += new System.EventHandler(this.lbRules_DoubleClick);
			// 
			// btnEdit
			// 
			resources.ApplyResources(this.btnEdit, "btnEdit");
			this.btnEdit.Image = global::qualelia.View.velveNor.Properties.Resources.img_edit;
			this.btnEdit.Name = "btnEdit";
			this.tooltip.SetToolTip(this.btnEdit, resources.GetString("btnEdit.ToolTip"));
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnDelete
			// 
			resources.ApplyResources(this.btnDelete, "btnDelete");
			this.btnDelete.Image = global::qualelia.View.velveNor.Properties.Resources.erase_16;
			this.btnDelete.Name = "btnDelete";
			this.tooltip.SetToolTip(this.btnDelete, resources.GetString("btnDelete.ToolTip"));
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Image = global::qualelia.View.velveNor.Properties.Resources.add_16;
			this.btnAdd.Name = "btnAdd";
			this.tooltip.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// pnlLayout
			// 
			resources.ApplyResources(this.pnlLayout, "pnlLayout");
			this.pnlLayout.BackColor = System.Drawing.Color.White;
			this.pnlLayout.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlLayout_Paint);
			// 
			// gbTriggers
			// 
			resources.ApplyResources(this.gbTriggers, "gbTriggers");
			this.gbTriggers.Controls.Add(this.btnDuplicate);
			this.gbTriggers.Controls.Add(this.lbRules);
			this.gbTriggers.Controls.Add(this.btnAdd);
			this.gbTriggers.Controls.Add(this.btnEdit);
			this.gbTriggers.Controls.Add(this.btnDelete);
			this.gbTriggers.Name = "gbTriggers";
			this.gbTriggers.TabStop = false;
			// 
			// btnDuplicate
			// 
			resources.ApplyResources(this.btnDuplicate, "btnDuplicate");
			this.btnDuplicate.Image = global::qualelia.View.velveNor.Properties.Resources.copy_16;
			this.btnDuplicate.Name = "btnDuplicate";
			this.tooltip.SetToolTip(this.btnDuplicate, resources.GetString("btnDuplicate.ToolTip"));
			this.btnDuplicate.UseVisualStyleBackColor = true;
			this.btnDuplicate.Click += new System.EventHandler(this.btnDuplicate_Click);
			// 
			// gbRule
			// 
			resources.ApplyResources(this.gbRule, "gbRule");
			this.gbRule.Controls.Add(this.label2);
			this.gbRule.Controls.Add(this.gridCommands);
			this.gbRule.Controls.Add(this.comboLayout);
			this.gbRule.Controls.Add(this.pnlLayout);
			this.gbRule.Name = "gbRule";
			this.gbRule.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// gridCommands
			// 
			resources.ApplyResources(this.gridCommands, "gridCommands");
			this.gridCommands.MainView = this.viewCommands;
			this.gridCommands.Name = "gridCommands";
			this.gridCommands.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.checkEdit,
            this.camPopupEdit});
			this.gridCommands.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewCommands});
			// 
			// viewCommands
			// 
			this.viewCommands.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colNumber,
            this.colCamera,
            this.colAction,
            this.colKeyframes});
			this.viewCommands.GridControl = this.gridCommands;
			this.viewCommands.Name = "viewCommands";
			this.viewCommands.OptionsBehavior.AutoPopulateColumns = false;
			this.viewCommands.OptionsCustomization.AllowColumnMoving = false;
			this.viewCommands.OptionsCustomization.AllowFilter = false;
			this.viewCommands.OptionsCustomization.AllowGroup = false;
			this.viewCommands.OptionsCustomization.AllowSort = false;
			this.viewCommands.OptionsFilter.AllowColumnMRUFilterList = false;
			this.viewCommands.OptionsFilter.AllowFilterEditor = false;
			this.viewCommands.OptionsFilter.AllowMRUFilterList = false;
			this.viewCommands.OptionsMenu.EnableColumnMenu = false;
			this.viewCommands.OptionsMenu.EnableFooterMenu = false;
			this.viewCommands.OptionsMenu.EnableGroupPanelMenu = false;
			this.viewCommands.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.viewCommands.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.viewCommands.OptionsSelection.EnableAppearanceHideSelection = false;
			this.viewCommands.OptionsView.ShowGroupPanel = false;
			this.viewCommands.OptionsView.ShowIndicator = false;
			this.viewCommands.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.viewCommands_CustomDrawCell);
			this.viewCommands.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.viewCommands_CustomData);
			// 
			// colNumber
			// 
			this.colNumber.FieldName = "colNumber";
			this.colNumber.Name = "colNumber";
			this.colNumber.OptionsColumn.AllowEdit = false;
			this.colNumber.OptionsColumn.ShowCaption = false;
			this.colNumber.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
			resources.ApplyResources(this.colNumber, "colNumber");
			// 
			// colCamera
			// 
			resources.ApplyResources(this.colCamera, "colCamera");
			this.colCamera.ColumnEdit = this.camPopupEdit;
			this.colCamera.FieldName = "colCamera";
			this.colCamera.Name = "colCamera";
			this.colCamera.UnboundType = DevExpress.Data.UnboundColumnType.String;
			// 
			// camPopupEdit
			// 
			resources.ApplyResources(this.camPopupEdit, "camPopupEdit");
			this.camPopupEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("camPopupEdit.Buttons"))))});
			this.camPopupEdit.Name = "camPopupEdit";
			this.camPopupEdit.Popup += new System.EventHandler(this.camPopupEdit_Popup);
			// 
			// colAction
			// 
			resources.ApplyResources(this.colAction, "colAction");
			this.colAction.FieldName = "Action";
			this.colAction.Name = "colAction";
			// 
			// colKeyframes
			// 
			resources.ApplyResources(this.colKeyframes, "colKeyframes");
			this.colKeyframes.ColumnEdit = this.checkEdit;
			this.colKeyframes.FieldName = "KeyFrameOnly";
			this.colKeyframes.Name = "colKeyframes";
			// 
			// checkEdit
			// 
			resources.ApplyResources(this.checkEdit, "checkEdit");
			this.checkEdit.Name = "checkEdit";
			// 
			// comboLayout
			// 
			resources.ApplyResources(this.comboLayout, "comboLayout");
			this.comboLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboLayout.FormattingEnabled = true;
			this.comboLayout.Name = "comboLayout";
			this.comboLayout.SelectedIndexChanged += new System.EventHandler(this.comboLayout_SelectedIndexChanged);
			// 
			// splitContainer
			// 
			resources.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.gbLog);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.gbRule);
			this.splitContainer.Panel2.Controls.Add(this.gbTriggers);
			// 
			// gbLog
			// 
			resources.ApplyResources(this.gbLog, "gbLog");
			this.gbLog.Controls.Add(this.gridLog);
			this.gbLog.Controls.Add(this.checkFocus);
			this.gbLog.Name = "gbLog";
			this.gbLog.TabStop = false;
			// 
			// gridLog
			// 
			resources.ApplyResources(this.gridLog, "gridLog");
			this.gridLog.MainView = this.viewLog;
			this.gridLog.Name = "gridLog";
			this.gridLog.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.timeEdit});
			this.gridLog.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewLog});
			// 
			// viewLog
			// 
			this.viewLog.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colTime,
            this.colType,
            this.colTrigger,
            this.colMessage});
			this.viewLog.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.viewLog.GridControl = this.gridLog;
			this.viewLog.Name = "viewLog";
			this.viewLog.OptionsBehavior.Editable = false;
			this.viewLog.OptionsCustomization.AllowFilter = false;
			this.viewLog.OptionsCustomization.AllowGroup = false;
			this.viewLog.OptionsFilter.AllowColumnMRUFilterList = false;
			this.viewLog.OptionsFilter.AllowMRUFilterList = false;
			this.viewLog.OptionsMenu.EnableColumnMenu = false;
			this.viewLog.OptionsMenu.EnableFooterMenu = false;
			this.viewLog.OptionsMenu.EnableGroupPanelMenu = false;
			this.viewLog.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.viewLog.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.viewLog.OptionsSelection.EnableAppearanceHideSelection = false;
			this.viewLog.OptionsView.ShowGroupPanel = false;
			this.viewLog.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
			this.viewLog.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colTime, DevExpress.Data.ColumnSortOrder.Descending)});
			this.viewLog.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.viewLog_CustomDrawCell);
			this.viewLog.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.viewLog_RowStyle);
			this.viewLog.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.viewLog_PopupMenuShowing);
			this.viewLog.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewLog_FocusedRowChanged);
			this.viewLog.RowCountChanged += new System.EventHandler(this.viewLog_RowCountChanged);
			// 
			// colTime
			// 
			resources.ApplyResources(this.colTime, "colTime");
			this.colTime.ColumnEdit = this.timeEdit;
			this.colTime.FieldName = "Stamp";
			this.colTime.Name = "colTime";
			// 
			// timeEdit
			// 
			resources.ApplyResources(this.timeEdit, "timeEdit");
			this.timeEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("timeEdit.Buttons"))))});
			this.timeEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("timeEdit.CalendarTimeProperties.Buttons"))))});
			this.timeEdit.DisplayFormat.FormatString = "hh:mm:ss.fff";
			this.timeEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
			this.timeEdit.Mask.EditMask = resources.GetString("timeEdit.Mask.EditMask");
			this.timeEdit.Name = "timeEdit";
			// 
			// colType
			// 
			resources.ApplyResources(this.colType, "colType");
			this.colType.FieldName = "Type";
			this.colType.Name = "colType";
			// 
			// colTrigger
			// 
			resources.ApplyResources(this.colTrigger, "colTrigger");
			this.colTrigger.FieldName = "Trigger";
			this.colTrigger.Name = "colTrigger";
			// 
			// colMessage
			// 
			resources.ApplyResources(this.colMessage, "colMessage");
			this.colMessage.FieldName = "Message";
			this.colMessage.Name = "colMessage";
			// 
			// checkFocus
			// 
			resources.ApplyResources(this.checkFocus, "checkFocus");
			this.checkFocus.Checked = true;
			this.checkFocus.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkFocus.Name = "checkFocus";
			this.checkFocus.UseVisualStyleBackColor = true;
			// 
			// ControlRules
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "ControlRules";
			this.gbTriggers.ResumeLayout(false);
			this.gbRule.ResumeLayout(false);
			this.gbRule.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridCommands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewCommands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.camPopupEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit)).EndInit();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.gbLog.ResumeLayout(false);
			this.gbLog.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridLog)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewLog)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timeEdit.CalendarTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timeEdit)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ListBox lbRules;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Panel pnlLayout;
		private System.Windows.Forms.GroupBox gbTriggers;
		private System.Windows.Forms.GroupBox gbRule;
		private DevExpress.XtraGrid.GridControl gridCommands;
		private DevExpress.XtraGrid.Views.Grid.GridView viewCommands;
		private System.Windows.Forms.ComboBox comboLayout;
		private System.Windows.Forms.Label label2;
		private DevExpress.XtraGrid.Columns.GridColumn colNumber;
		private DevExpress.XtraGrid.Columns.GridColumn colCamera;
		private DevExpress.XtraGrid.Columns.GridColumn colAction;
		private DevExpress.XtraGrid.Columns.GridColumn colKeyframes;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkEdit;
		private System.Windows.Forms.SplitContainer splitContainer;
		private DevExpress.XtraGrid.GridControl gridLog;
		private DevExpress.XtraGrid.Views.Grid.GridView viewLog;
		private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit camPopupEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colTime;
		private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit timeEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colTrigger;
		private DevExpress.XtraGrid.Columns.GridColumn colMessage;
		private System.Windows.Forms.CheckBox checkFocus;
		private System.Windows.Forms.GroupBox gbLog;
		private DevExpress.XtraGrid.Columns.GridColumn colType;
		private System.Windows.Forms.Button btnDuplicate;
		private System.Windows.Forms.ToolTip tooltip;
	}
}
