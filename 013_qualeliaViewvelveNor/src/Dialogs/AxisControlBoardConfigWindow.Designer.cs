using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.View.velveNor.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.View.velveNor.Dialogs
{
    internal partial class AxisControlBoardConfigWindow
    {
        private IContainer components;
        private Panel panel1;
        private Button btnApply;
        private Button btnOk;
        private Button btnCancel;
        private GroupBox gbKeypad;
        private GroupBox gbJogDial;
        private GridControl gridJogDialConfig;
        private GridView JogDialGridView;
        private GridColumn gridColumnJogDialButton;
        private GridColumn gridColumnJogDialAction;
        private GridControl gridKeypadConfig;
        private GridView KeypadGridView;
        private GridColumn gridColumnKeypadGroup;
        private GridColumn gridColumnKeypadButtonData;
        private GridColumn gridColumnKeypadAction;
        private CheckBox cbUseNumericPredefinedConfigs;
        private Panel panel2;
        private ToolTip toolTipcbUseNumericPredefinedConfigs;
        private GridColumn gridColumnKeypadIsVisible;
        private CheckBox cbApplyAllCamViews;
        private Button btnLoadDefault;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AxisControlBoardConfigWindow));
            this.panel1 = new Panel();
            this.btnLoadDefault = new Button();
            this.cbApplyAllCamViews = new CheckBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnApply = new Button();
            this.gbKeypad = new GroupBox();
            this.panel2 = new Panel();
            this.gridKeypadConfig = new GridControl();
            this.KeypadGridView = new GridView();
            this.gridColumnKeypadGroup = new GridColumn();
            this.gridColumnKeypadButtonData = new GridColumn();
            this.gridColumnKeypadAction = new GridColumn();
            this.gridColumnKeypadIsVisible = new GridColumn();
            this.cbUseNumericPredefinedConfigs = new CheckBox();
            this.gbJogDial = new GroupBox();
            this.gridJogDialConfig = new GridControl();
            this.JogDialGridView = new GridView();
            this.gridColumnJogDialButton = new GridColumn();
            this.gridColumnJogDialAction = new GridColumn();
            this.toolTipcbUseNumericPredefinedConfigs = new ToolTip();
            this.panel1.SuspendLayout();
            this.gbKeypad.SuspendLayout();
            this.panel2.SuspendLayout();
            ((ISupportInitialize)(this.gridKeypadConfig)).BeginInit();
            ((ISupportInitialize)(this.KeypadGridView)).BeginInit();
            this.gbJogDial.SuspendLayout();
            ((ISupportInitialize)(this.gridJogDialConfig)).BeginInit();
            ((ISupportInitialize)(this.JogDialGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.btnLoadDefault);
            this.panel1.Controls.Add(this.cbApplyAllCamViews);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnApply);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btnLoadDefault
            // 
            resources.ApplyResources(this.btnLoadDefault, "btnLoadDefault");
            this.btnLoadDefault.Image = Resources.arrow_up;
            this.btnLoadDefault.Name = "btnLoadDefault";
            this.btnLoadDefault.UseVisualStyleBackColor = true;
            this.btnLoadDefault.Click += new System.EventHandler(this.btnLoadDefault_Click);
            // 
            // cbApplyAllCamViews
            // 
            resources.ApplyResources(this.cbApplyAllCamViews, "cbApplyAllCamViews");
            this.cbApplyAllCamViews.Name = "cbApplyAllCamViews";
            this.cbApplyAllCamViews.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // gbKeypad
            // 
            this.gbKeypad.Controls.Add(this.panel2);
            this.gbKeypad.Controls.Add(this.cbUseNumericPredefinedConfigs);
            resources.ApplyResources(this.gbKeypad, "gbKeypad");
            this.gbKeypad.Name = "gbKeypad";
            this.gbKeypad.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.gridKeypadConfig);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // gridKeypadConfig
            // 
            resources.ApplyResources(this.gridKeypadConfig, "gridKeypadConfig");
            this.gridKeypadConfig.MainView = this.KeypadGridView;
            this.gridKeypadConfig.Name = "gridKeypadConfig";
            this.gridKeypadConfig.ViewCollection.AddRange(new BaseView[] {
            this.KeypadGridView});
            // 
            // KeypadGridView
            // 
            this.KeypadGridView.Columns.AddRange(new GridColumn[] {
            this.gridColumnKeypadGroup,
            this.gridColumnKeypadButtonData,
            this.gridColumnKeypadAction,
            this.gridColumnKeypadIsVisible});
            this.KeypadGridView.GridControl = this.gridKeypadConfig;
            this.KeypadGridView.GroupCount = 1;
            resources.ApplyResources(this.KeypadGridView, "KeypadGridView");
            this.KeypadGridView.Name = "KeypadGridView";
            this.KeypadGridView.OptionsCustomization.AllowColumnMoving = false;
            this.KeypadGridView.OptionsCustomization.AllowFilter = false;
            this.KeypadGridView.OptionsCustomization.AllowSort = false;
            this.KeypadGridView.OptionsFilter.AllowColumnMRUFilterList = false;
            this.KeypadGridView.OptionsFilter.AllowFilterEditor = false;
            this.KeypadGridView.OptionsFilter.AllowMRUFilterList = false;
            this.KeypadGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
            this.KeypadGridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            this.KeypadGridView.OptionsView.ShowGroupPanel = false;
            this.KeypadGridView.SortInfo.AddRange(new GridColumnSortInfo[] {
            new GridColumnSortInfo(this.gridColumnKeypadGroup, ColumnSortOrder.Ascending)});
            // 
            // gridColumnKeypadGroup
            // 
            resources.ApplyResources(this.gridColumnKeypadGroup, "gridColumnKeypadGroup");
            this.gridColumnKeypadGroup.FieldName = "GroupName";
            this.gridColumnKeypadGroup.GroupInterval = ColumnGroupInterval.Value;
            this.gridColumnKeypadGroup.Name = "gridColumnKeypadGroup";
            // 
            // gridColumnKeypadButtonData
            // 
            resources.ApplyResources(this.gridColumnKeypadButtonData, "gridColumnKeypadButtonData");
            this.gridColumnKeypadButtonData.FieldName = "ButtonData";
            this.gridColumnKeypadButtonData.Name = "gridColumnKeypadButtonData";
            this.gridColumnKeypadButtonData.OptionsColumn.AllowEdit = false;
            this.gridColumnKeypadButtonData.OptionsColumn.AllowMove = false;
            this.gridColumnKeypadButtonData.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnKeypadAction
            // 
            resources.ApplyResources(this.gridColumnKeypadAction, "gridColumnKeypadAction");
            this.gridColumnKeypadAction.FieldName = "ButtonAction";
            this.gridColumnKeypadAction.Name = "gridColumnKeypadAction";
            // 
            // gridColumnKeypadIsVisible
            // 
            resources.ApplyResources(this.gridColumnKeypadIsVisible, "gridColumnKeypadIsVisible");
            this.gridColumnKeypadIsVisible.FieldName = "IsVisible";
            this.gridColumnKeypadIsVisible.Name = "gridColumnKeypadIsVisible";
            // 
            // cbUseNumericPredefinedConfigs
            // 
            resources.ApplyResources(this.cbUseNumericPredefinedConfigs, "cbUseNumericPredefinedConfigs");
            this.cbUseNumericPredefinedConfigs.Checked = true;
            this.cbUseNumericPredefinedConfigs.CheckState = CheckState.Checked;
            this.cbUseNumericPredefinedConfigs.Name = "cbUseNumericPredefinedConfigs";
            this.cbUseNumericPredefinedConfigs.UseVisualStyleBackColor = true;
            // 
            // gbJogDial
            // 
            this.gbJogDial.Controls.Add(this.gridJogDialConfig);
            resources.ApplyResources(this.gbJogDial, "gbJogDial");
            this.gbJogDial.Name = "gbJogDial";
            this.gbJogDial.TabStop = false;
            // 
            // gridJogDialConfig
            // 
            resources.ApplyResources(this.gridJogDialConfig, "gridJogDialConfig");
            this.gridJogDialConfig.MainView = this.JogDialGridView;
            this.gridJogDialConfig.Name = "gridJogDialConfig";
            this.gridJogDialConfig.ViewCollection.AddRange(new BaseView[] {
            this.JogDialGridView});
            // 
            // JogDialGridView
            // 
            this.JogDialGridView.Columns.AddRange(new GridColumn[] {
            this.gridColumnJogDialButton,
            this.gridColumnJogDialAction});
            this.JogDialGridView.GridControl = this.gridJogDialConfig;
            this.JogDialGridView.Name = "JogDialGridView";
            this.JogDialGridView.OptionsCustomization.AllowFilter = false;
            this.JogDialGridView.OptionsCustomization.AllowGroup = false;
            this.JogDialGridView.OptionsMenu.EnableColumnMenu = false;
            this.JogDialGridView.OptionsMenu.EnableFooterMenu = false;
            this.JogDialGridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.JogDialGridView.OptionsView.ShowGroupPanel = false;
            // 
            // gridColumnJogDialButton
            // 
            resources.ApplyResources(this.gridColumnJogDialButton, "gridColumnJogDialButton");
            this.gridColumnJogDialButton.FieldName = "ButtonData";
            this.gridColumnJogDialButton.Name = "gridColumnJogDialButton";
            this.gridColumnJogDialButton.OptionsColumn.AllowEdit = false;
            this.gridColumnJogDialButton.OptionsColumn.AllowMove = false;
            this.gridColumnJogDialButton.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnJogDialAction
            // 
            resources.ApplyResources(this.gridColumnJogDialAction, "gridColumnJogDialAction");
            this.gridColumnJogDialAction.FieldName = "ButtonAction";
            this.gridColumnJogDialAction.Name = "gridColumnJogDialAction";
            // 
            // toolTipcbUseNumericPredefinedConfigs
            // 
            this.toolTipcbUseNumericPredefinedConfigs.AutoPopDelay = 10000;
            this.toolTipcbUseNumericPredefinedConfigs.InitialDelay = 500;
            this.toolTipcbUseNumericPredefinedConfigs.IsBalloon = true;
            this.toolTipcbUseNumericPredefinedConfigs.ReshowDelay = 100;
            this.toolTipcbUseNumericPredefinedConfigs.ToolTipIcon = ToolTipIcon.Info;
            this.toolTipcbUseNumericPredefinedConfigs.ToolTipTitle = "Use numeric keys to enter a time to jump to";
            // 
            // AxisControlBoardConfigWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.gbJogDial);
            this.Controls.Add(this.gbKeypad);
            this.Controls.Add(this.panel1);
            this.Name = "AxisControlBoardConfigWindow";
            this.Load += new System.EventHandler(this.AxisControlBoardConfigWindow_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbKeypad.ResumeLayout(false);
            this.gbKeypad.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.gridKeypadConfig)).EndInit();
            ((ISupportInitialize)(this.KeypadGridView)).EndInit();
            this.gbJogDial.ResumeLayout(false);
            ((ISupportInitialize)(this.gridJogDialConfig)).EndInit();
            ((ISupportInitialize)(this.JogDialGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
