using System;

namespace qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig
{
    partial class CreateOnvifProfileWizard
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateOnvifProfileWizard));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            this.wizard = new qualelia.CaptureCAM.Controls.General.WizardControlEx();
            this.pgWelcome = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.gridSourceConfigs = new DevExpress.XtraGrid.GridControl();
            this.viewSourceConfigs = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colToken = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBounds = new DevExpress.XtraGrid.Columns.GridColumn();
            this.chkHideSimilar = new DevExpress.XtraEditors.CheckEdit();
            this.pgSelectEncoder = new DevExpress.XtraWizard.WizardPage();
            this.gridSelectEncoders = new DevExpress.XtraGrid.GridControl();
            this.viewSelectEncoder = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colEncName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEncoding = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProfile = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colResolution = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFrameRate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGOP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colQuality = new DevExpress.XtraGrid.Columns.GridColumn();
            this.pgFinish = new DevExpress.XtraWizard.CompletionWizardPage();
            this.panelbody = new DevExpress.XtraEditors.PanelControl();
            this.lblSummary = new DevExpress.XtraEditors.LabelControl();
            this.panelFeedback = new DevExpress.XtraEditors.PanelControl();
            this.lblFeedback = new DevExpress.XtraEditors.LabelControl();
            this.ttFeedback = new DevExpress.Utils.ToolTipController(this.components);
            this.pbFeedback = new System.Windows.Forms.PictureBox();
            this.progress = new DevExpress.XtraWaitForm.ProgressPanel();
            this.layoutconfirm = new DevExpress.XtraLayout.LayoutControl();
            this.lblError = new DevExpress.XtraEditors.LabelControl();
            this.txtProfileName = new DevExpress.XtraEditors.TextEdit();
            this.lblToken = new DevExpress.XtraEditors.LabelControl();
            this.lblTokenText = new DevExpress.XtraEditors.LabelControl();
            this.lblProfileNameText = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemError = new DevExpress.XtraLayout.LayoutControlItem();
            this.icFeedback = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.wizard)).BeginInit();
            this.wizard.SuspendLayout();
            this.pgWelcome.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSourceConfigs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewSourceConfigs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHideSimilar.Properties)).BeginInit();
            this.pgSelectEncoder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSelectEncoders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewSelectEncoder)).BeginInit();
            this.pgFinish.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelbody)).BeginInit();
            this.panelbody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelFeedback)).BeginInit();
            this.panelFeedback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFeedback)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutconfirm)).BeginInit();
            this.layoutconfirm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtProfileName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icFeedback)).BeginInit();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.pgWelcome);
            this.wizard.Controls.Add(this.pgSelectEncoder);
            this.wizard.Controls.Add(this.pgFinish);
            this.wizard.DataContext = null;
            resources.ApplyResources(this.wizard, "wizard");
            this.wizard.Name = "wizard";
            this.wizard.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.pgWelcome,
            this.pgSelectEncoder,
            this.pgFinish});
            this.wizard.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizard.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.wizard_SelectedPageChanging);
            this.wizard.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizard_FinishClick);
            // 
            // pgWelcome
            // 
            this.pgWelcome.Controls.Add(this.gridSourceConfigs);
            this.pgWelcome.Controls.Add(this.chkHideSimilar);
            this.pgWelcome.Name = "pgWelcome";
            resources.ApplyResources(this.pgWelcome, "pgWelcome");
            // 
            // gridSourceConfigs
            // 
            resources.ApplyResources(this.gridSourceConfigs, "gridSourceConfigs");
            this.gridSourceConfigs.MainView = this.viewSourceConfigs;
            this.gridSourceConfigs.Name = "gridSourceConfigs";
            this.gridSourceConfigs.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewSourceConfigs});
            // 
            // viewSourceConfigs
            // 
            this.viewSourceConfigs.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colToken,
            this.colBounds});
            this.viewSourceConfigs.GridControl = this.gridSourceConfigs;
            this.viewSourceConfigs.Name = "viewSourceConfigs";
            this.viewSourceConfigs.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.viewSourceConfigs.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.viewSourceConfigs.OptionsBehavior.Editable = false;
            this.viewSourceConfigs.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewSourceConfigs.OptionsView.ShowGroupPanel = false;
            this.viewSourceConfigs.OptionsView.ShowIndicator = false;
            this.viewSourceConfigs.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewSourceConfigs_FocusedRowChanged);
            this.viewSourceConfigs.DoubleClick += new System.EventHandler(this.viewSourceConfigs_DoubleClick);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            // 
            // colToken
            // 
            resources.ApplyResources(this.colToken, "colToken");
            this.colToken.FieldName = "SourceToken";
            this.colToken.Name = "colToken";
            // 
            // colBounds
            // 
            resources.ApplyResources(this.colBounds, "colBounds");
            this.colBounds.FieldName = "Bounds";
            this.colBounds.Name = "colBounds";
            // 
            // chkHideSimilar
            // 
            resources.ApplyResources(this.chkHideSimilar, "chkHideSimilar");
            this.chkHideSimilar.Name = "chkHideSimilar";
            this.chkHideSimilar.Properties.Caption = resources.GetString("chkHideSimilar.Properties.Caption");
            // 
            // pgSelectEncoder
            // 
            this.pgSelectEncoder.Controls.Add(this.gridSelectEncoders);
            this.pgSelectEncoder.Name = "pgSelectEncoder";
            resources.ApplyResources(this.pgSelectEncoder, "pgSelectEncoder");
            // 
            // gridSelectEncoders
            // 
            resources.ApplyResources(this.gridSelectEncoders, "gridSelectEncoders");
            this.gridSelectEncoders.MainView = this.viewSelectEncoder;
            this.gridSelectEncoders.Name = "gridSelectEncoders";
            this.gridSelectEncoders.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewSelectEncoder});
            // 
            // viewSelectEncoder
            // 
            this.viewSelectEncoder.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colEncName,
            this.colEncoding,
            this.colProfile,
            this.colResolution,
            this.colFrameRate,
            this.colGOP,
            this.colQuality});
            this.viewSelectEncoder.GridControl = this.gridSelectEncoders;
            this.viewSelectEncoder.Name = "viewSelectEncoder";
            this.viewSelectEncoder.OptionsBehavior.Editable = false;
            this.viewSelectEncoder.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.viewSelectEncoder.OptionsView.ShowGroupPanel = false;
            this.viewSelectEncoder.OptionsView.ShowIndicator = false;
            this.viewSelectEncoder.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewSelectEncoder_FocusedRowChanged);
            this.viewSelectEncoder.CustomFilterDisplayText += new DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler(this.viewSelectEncoder_CustomFilterDisplayText);
            this.viewSelectEncoder.DoubleClick += new System.EventHandler(this.viewSelectEncoder_DoubleClick);
            // 
            // colEncName
            // 
            resources.ApplyResources(this.colEncName, "colEncName");
            this.colEncName.FieldName = "Name";
            this.colEncName.Name = "colEncName";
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
            // pgFinish
            // 
            this.pgFinish.Controls.Add(this.panelbody);
            this.pgFinish.Controls.Add(this.panelFeedback);
            this.pgFinish.Controls.Add(this.layoutconfirm);
            this.pgFinish.Name = "pgFinish";
            resources.ApplyResources(this.pgFinish, "pgFinish");
            // 
            // panelbody
            // 
            this.panelbody.Controls.Add(this.lblSummary);
            resources.ApplyResources(this.panelbody, "panelbody");
            this.panelbody.Name = "panelbody";
            // 
            // lblSummary
            // 
            this.lblSummary.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblSummary.Appearance.Font")));
            resources.ApplyResources(this.lblSummary, "lblSummary");
            this.lblSummary.Name = "lblSummary";
            // 
            // panelFeedback
            // 
            this.panelFeedback.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelFeedback.Controls.Add(this.lblFeedback);
            this.panelFeedback.Controls.Add(this.pbFeedback);
            this.panelFeedback.Controls.Add(this.progress);
            resources.ApplyResources(this.panelFeedback, "panelFeedback");
            this.panelFeedback.Name = "panelFeedback";
            // 
            // lblFeedback
            // 
            this.lblFeedback.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblFeedback.Appearance.Font")));
            resources.ApplyResources(this.lblFeedback, "lblFeedback");
            this.lblFeedback.Name = "lblFeedback";
            this.lblFeedback.ToolTipController = this.ttFeedback;
            // 
            // ttFeedback
            // 
            this.ttFeedback.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.ttFeedback_GetActiveObjectInfo);
            // 
            // pbFeedback
            // 
            resources.ApplyResources(this.pbFeedback, "pbFeedback");
            this.pbFeedback.Name = "pbFeedback";
            this.pbFeedback.TabStop = false;
            // 
            // progress
            // 
            this.progress.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progress.Appearance.BackColor")));
            this.progress.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.progress, "progress");
            this.progress.Name = "progress";
            // 
            // layoutconfirm
            // 
            this.layoutconfirm.Controls.Add(this.lblError);
            this.layoutconfirm.Controls.Add(this.txtProfileName);
            this.layoutconfirm.Controls.Add(this.lblToken);
            this.layoutconfirm.Controls.Add(this.lblTokenText);
            this.layoutconfirm.Controls.Add(this.lblProfileNameText);
            resources.ApplyResources(this.layoutconfirm, "layoutconfirm");
            this.layoutconfirm.Name = "layoutconfirm";
            this.layoutconfirm.Root = this.layoutControlGroup1;
            this.layoutconfirm.AllowCustomization = false;
            // 
            // lblError
            // 
            this.lblError.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblError.Appearance.Font")));
            this.lblError.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblError.Appearance.ForeColor")));
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.Name = "lblError";
            this.lblError.StyleController = this.layoutconfirm;
            // 
            // txtProfileName
            // 
            resources.ApplyResources(this.txtProfileName, "txtProfileName");
            this.txtProfileName.Name = "txtProfileName";
            this.txtProfileName.StyleController = this.layoutconfirm;
            // 
            // lblToken
            // 
            this.lblToken.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblToken.Appearance.Font")));
            resources.ApplyResources(this.lblToken, "lblToken");
            this.lblToken.Name = "lblToken";
            this.lblToken.StyleController = this.layoutconfirm;
            // 
            // lblTokenText
            // 
            resources.ApplyResources(this.lblTokenText, "lblTokenText");
            this.lblTokenText.Name = "lblTokenText";
            this.lblTokenText.StyleController = this.layoutconfirm;
            // 
            // lblProfileNameText
            // 
            resources.ApplyResources(this.lblProfileNameText, "lblProfileNameText");
            this.lblProfileNameText.Name = "lblProfileNameText";
            this.lblProfileNameText.StyleController = this.layoutconfirm;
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
            this.layoutItemError});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 70D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.Percent;
            columnDefinition2.Width = 100D;
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2});
            rowDefinition1.Height = 24D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition2.Height = 17D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition3.Height = 19D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3});
            this.layoutControlGroup1.Size = new System.Drawing.Size(840, 80);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblProfileNameText;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(70, 24);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblTokenText;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem2.Size = new System.Drawing.Size(70, 17);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.lblToken;
            this.layoutControlItem3.Location = new System.Drawing.Point(70, 24);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem3.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem3.Size = new System.Drawing.Size(750, 17);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.txtProfileName;
            this.layoutControlItem4.Location = new System.Drawing.Point(70, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem4.Size = new System.Drawing.Size(750, 24);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutItemError
            // 
            this.layoutItemError.Control = this.lblError;
            this.layoutItemError.Location = new System.Drawing.Point(70, 41);
            this.layoutItemError.Name = "layoutItemError";
            this.layoutItemError.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutItemError.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutItemError.Size = new System.Drawing.Size(750, 19);
            this.layoutItemError.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemError.TextVisible = false;
            // 
            // icFeedback
            // 
            resources.ApplyResources(this.icFeedback, "icFeedback");
            this.icFeedback.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icFeedback.ImageStream")));
            this.icFeedback.InsertImage(global::qualelia.CaptureCAM.Properties.Resources.CrossRed_32, "CrossRed_32", typeof(global::qualelia.CaptureCAM.Properties.Resources), 0);
            this.icFeedback.Images.SetKeyName(0, "CrossRed_32");
            this.icFeedback.InsertImage(global::qualelia.CaptureCAM.Properties.Resources.ok_32, "ok_32", typeof(global::qualelia.CaptureCAM.Properties.Resources), 1);
            this.icFeedback.Images.SetKeyName(1, "ok_32");
            // 
            // CreateOnvifProfileWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wizard);
            this.Name = "CreateOnvifProfileWizard";
            ((System.ComponentModel.ISupportInitialize)(this.wizard)).EndInit();
            this.wizard.ResumeLayout(false);
            this.pgWelcome.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSourceConfigs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewSourceConfigs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHideSimilar.Properties)).EndInit();
            this.pgSelectEncoder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSelectEncoders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewSelectEncoder)).EndInit();
            this.pgFinish.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelbody)).EndInit();
            this.panelbody.ResumeLayout(false);
            this.panelbody.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelFeedback)).EndInit();
            this.panelFeedback.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbFeedback)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutconfirm)).EndInit();
            this.layoutconfirm.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtProfileName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icFeedback)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private qualelia.CaptureCAM.Controls.General.WizardControlEx wizard;
        private DevExpress.XtraWizard.WelcomeWizardPage pgWelcome;
        private DevExpress.XtraWizard.WizardPage pgSelectEncoder;
        private DevExpress.XtraWizard.CompletionWizardPage pgFinish;
        private DevExpress.XtraEditors.CheckEdit chkHideSimilar;
        private DevExpress.XtraGrid.GridControl gridSourceConfigs;
        private DevExpress.XtraGrid.Views.Grid.GridView viewSourceConfigs;
        private DevExpress.XtraGrid.GridControl gridSelectEncoders;
        private DevExpress.XtraGrid.Views.Grid.GridView viewSelectEncoder;
        private DevExpress.XtraLayout.LayoutControl layoutconfirm;
        private DevExpress.XtraEditors.LabelControl lblToken;
        private DevExpress.XtraEditors.LabelControl lblTokenText;
        private DevExpress.XtraEditors.LabelControl lblProfileNameText;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraEditors.LabelControl lblSummary;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colToken;
        private DevExpress.XtraGrid.Columns.GridColumn colBounds;
        private DevExpress.XtraGrid.Columns.GridColumn colEncName;
        private DevExpress.XtraGrid.Columns.GridColumn colEncoding;
        private DevExpress.XtraGrid.Columns.GridColumn colProfile;
        private DevExpress.XtraGrid.Columns.GridColumn colResolution;
        private DevExpress.XtraGrid.Columns.GridColumn colGOP;
        private DevExpress.XtraGrid.Columns.GridColumn colQuality;
        private DevExpress.XtraGrid.Columns.GridColumn colFrameRate;
        private DevExpress.XtraEditors.TextEdit txtProfileName;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraEditors.LabelControl lblError;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemError;
        private DevExpress.XtraWaitForm.ProgressPanel progress;
        private DevExpress.XtraEditors.PanelControl panelbody;
        private DevExpress.XtraEditors.PanelControl panelFeedback;
        private DevExpress.Utils.ImageCollection icFeedback;
        private System.Windows.Forms.PictureBox pbFeedback;
        private DevExpress.XtraEditors.LabelControl lblFeedback;
        private DevExpress.Utils.ToolTipController ttFeedback;
    }
}
