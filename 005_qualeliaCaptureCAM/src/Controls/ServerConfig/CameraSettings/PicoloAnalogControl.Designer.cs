namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    public class PicoloAnalogControl : qualelia.CaptureCAM.Utility.BaseQualeliaDxControl, qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.ICameraConfig
    {
        #region Properties
        private qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.PicoloAnalogSource _config = null;

        public bool ReadOnly { get { return _config.ConfigReadOnly; } }
        public DevExpress.XtraEditors.SpinEdit ConnectorControl { get { return seConnector; } }
        public DevExpress.XtraEditors.SpinEdit AvgRateControl { get { return seAvgRate; } }
        public DevExpress.XtraEditors.SpinEdit GopSizeControl { get { return seGOPSize; } }
        #endregion Properties

        #region C'Tor

        public PicoloAnalogControl(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.PicoloAnalogSource vm)
        {
            if (vm == null)
            {
                throw new System.Exception("Unreferenced PicoloAnalogSource passed");
            }

            _config = vm;

            InitializeComponent();
            InitBindings();
        }

        private void InitBindings()
        {
            layout.UseLocalBindingContext = true;

            cbStandard.SetDataSource(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseAnalogSource.GetEnumValues<qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseAnalogSource.VideoStandards>());

            seConnector.DataBindings.Add("Value", _config, "Connector", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            seAvgRate.DataBindings.Add("Value", _config, "AvgBitRate", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            seGOPSize.DataBindings.Add("Value", _config, "GopSize", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            cbStandard.DataBindings.Add("EditValue", _config, "Standard", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);

            _config.BindEditMode(seConnector, seAvgRate, seGOPSize, cbStandard);
        }
        #endregion C'Tor

        #region ICameraConfig Implementation
        public qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraSourceCategory [] Categories
        {
            get { return null; }
        }

        public bool ShowNextCategory(int catIndex, qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.ShowCategoryDelegate callback)
        {
            if (callback != null)
                callback(catIndex);

            return true;
        }

        public bool ShowPrevCategory(int catIndex, qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.ShowCategoryDelegate callback)
        {
            return false;
        }

        public void ShowFirstCategory()
        {

        }
        #endregion
        #region View Refresh
        public void RefreshAfterApply()
        {
        }

        public void ShownStateChanged(bool isShown)
        {
        }
        #endregion


        #region Component Designer generated code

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PicoloAnalogControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
            this.lblConnectorCaption = new DevExpress.XtraEditors.LabelControl();
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.seAvgRate = new DevExpress.XtraEditors.SpinEdit();
            this.seGOPSize = new DevExpress.XtraEditors.SpinEdit();
            this.seConnector = new DevExpress.XtraEditors.SpinEdit();
            this.lblStandardCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblAvgRateCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblGopSizeCaption = new DevExpress.XtraEditors.LabelControl();
            this.layoutgroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutItemConnectorCaption = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemBitrateCaption = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemGopCaption = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemStandardCaption = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemConnector = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemBitrate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemGop = new DevExpress.XtraLayout.LayoutControlItem();
            this.accordionControl1 = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.accordionContentContainer1 = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.accordionControlElement1 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlElement2 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.cbStandard = new qualelia.CaptureCAM.Controls.General.LookUpEditEx();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.seAvgRate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seGOPSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seConnector.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemConnectorCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBitrateCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemGopCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemStandardCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemConnector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBitrate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemGop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).BeginInit();
            this.accordionControl1.SuspendLayout();
            this.accordionContentContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbStandard.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblConnectorCaption
            // 
            resources.ApplyResources(this.lblConnectorCaption, "lblConnectorCaption");
            this.lblConnectorCaption.Name = "lblConnectorCaption";
            this.lblConnectorCaption.StyleController = this.layout;
            // 
            // layout
            // 
            this.layout.Controls.Add(this.cbStandard);
            this.layout.Controls.Add(this.seAvgRate);
            this.layout.Controls.Add(this.seGOPSize);
            this.layout.Controls.Add(this.seConnector);
            this.layout.Controls.Add(this.lblConnectorCaption);
            this.layout.Controls.Add(this.lblStandardCaption);
            this.layout.Controls.Add(this.lblAvgRateCaption);
            this.layout.Controls.Add(this.lblGopSizeCaption);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.Root = this.layoutgroup;
            this.layout.AllowCustomization = false;
            // 
            // seAvgRate
            // 
            resources.ApplyResources(this.seAvgRate, "seAvgRate");
            this.seAvgRate.Name = "seAvgRate";
            this.seAvgRate.Properties.Appearance.Options.UseTextOptions = true;
            this.seAvgRate.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seAvgRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seAvgRate.Properties.Buttons"))))});
            this.seAvgRate.Properties.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.seAvgRate.Properties.IsFloatValue = false;
            this.seAvgRate.Properties.Mask.EditMask = resources.GetString("seAvgRate.Properties.Mask.EditMask");
            this.seAvgRate.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seAvgRate.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seAvgRate.Properties.MaxValue = new decimal(new int[] {
            8000,
            0,
            0,
            0});
            this.seAvgRate.Properties.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.seAvgRate.StyleController = this.layout;
            // 
            // seGOPSize
            // 
            resources.ApplyResources(this.seGOPSize, "seGOPSize");
            this.seGOPSize.Name = "seGOPSize";
            this.seGOPSize.Properties.Appearance.Options.UseTextOptions = true;
            this.seGOPSize.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seGOPSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seGOPSize.Properties.Buttons"))))});
            this.seGOPSize.Properties.IsFloatValue = false;
            this.seGOPSize.Properties.Mask.EditMask = resources.GetString("seGOPSize.Properties.Mask.EditMask");
            this.seGOPSize.Properties.MaxValue = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.seGOPSize.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seGOPSize.StyleController = this.layout;
            // 
            // seConnector
            // 
            resources.ApplyResources(this.seConnector, "seConnector");
            this.seConnector.Name = "seConnector";
            this.seConnector.Properties.Appearance.Options.UseTextOptions = true;
            this.seConnector.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seConnector.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seConnector.Properties.Buttons"))))});
            this.seConnector.Properties.IsFloatValue = false;
            this.seConnector.Properties.Mask.EditMask = resources.GetString("seConnector.Properties.Mask.EditMask");
            this.seConnector.Properties.MaxValue = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.seConnector.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seConnector.StyleController = this.layout;
            // 
            // lblStandardCaption
            // 
            resources.ApplyResources(this.lblStandardCaption, "lblStandardCaption");
            this.lblStandardCaption.Name = "lblStandardCaption";
            this.lblStandardCaption.StyleController = this.layout;
            // 
            // lblAvgRateCaption
            // 
            resources.ApplyResources(this.lblAvgRateCaption, "lblAvgRateCaption");
            this.lblAvgRateCaption.Name = "lblAvgRateCaption";
            this.lblAvgRateCaption.StyleController = this.layout;
            // 
            // lblGopSizeCaption
            // 
            resources.ApplyResources(this.lblGopSizeCaption, "lblGopSizeCaption");
            this.lblGopSizeCaption.Name = "lblGopSizeCaption";
            this.lblGopSizeCaption.StyleController = this.layout;
            // 
            // layoutgroup
            // 
            this.layoutgroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutgroup.GroupBordersVisible = false;
            this.layoutgroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutItemConnectorCaption,
            this.layoutItemBitrateCaption,
            this.layoutItemGopCaption,
            this.layoutItemStandardCaption,
            this.layoutItemConnector,
            this.layoutItemBitrate,
            this.layoutItemGop,
            this.layoutControlItem1});
            this.layoutgroup.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutgroup.Location = new System.Drawing.Point(0, 0);
            this.layoutgroup.Name = "layoutgroup";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 84D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.Absolute;
            columnDefinition2.Width = 85D;
            columnDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            columnDefinition3.Width = 100D;
            this.layoutgroup.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3});
            rowDefinition1.Height = 24D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition2.Height = 24D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition3.Height = 24D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition4.Height = 205D;
            rowDefinition4.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutgroup.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4});
            this.layoutgroup.Size = new System.Drawing.Size(945, 297);
            this.layoutgroup.TextVisible = false;
            // 
            // layoutItemConnectorCaption
            // 
            this.layoutItemConnectorCaption.Control = this.lblConnectorCaption;
            this.layoutItemConnectorCaption.Location = new System.Drawing.Point(0, 0);
            this.layoutItemConnectorCaption.Name = "layoutItemConnectorCaption";
            this.layoutItemConnectorCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutItemConnectorCaption.Size = new System.Drawing.Size(84, 24);
            this.layoutItemConnectorCaption.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemConnectorCaption.TextVisible = false;
            // 
            // layoutItemBitrateCaption
            // 
            this.layoutItemBitrateCaption.Control = this.lblAvgRateCaption;
            this.layoutItemBitrateCaption.Location = new System.Drawing.Point(0, 24);
            this.layoutItemBitrateCaption.Name = "layoutItemBitrateCaption";
            this.layoutItemBitrateCaption.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutItemBitrateCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutItemBitrateCaption.Size = new System.Drawing.Size(84, 24);
            this.layoutItemBitrateCaption.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemBitrateCaption.TextVisible = false;
            // 
            // layoutItemGopCaption
            // 
            this.layoutItemGopCaption.Control = this.lblGopSizeCaption;
            this.layoutItemGopCaption.Location = new System.Drawing.Point(0, 48);
            this.layoutItemGopCaption.Name = "layoutItemGopCaption";
            this.layoutItemGopCaption.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutItemGopCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutItemGopCaption.Size = new System.Drawing.Size(84, 24);
            this.layoutItemGopCaption.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemGopCaption.TextVisible = false;
            // 
            // layoutItemStandardCaption
            // 
            this.layoutItemStandardCaption.Control = this.lblStandardCaption;
            this.layoutItemStandardCaption.Location = new System.Drawing.Point(0, 72);
            this.layoutItemStandardCaption.Name = "layoutItemStandardCaption";
            this.layoutItemStandardCaption.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutItemStandardCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutItemStandardCaption.Size = new System.Drawing.Size(84, 205);
            this.layoutItemStandardCaption.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemStandardCaption.TextVisible = false;
            // 
            // layoutItemConnector
            // 
            this.layoutItemConnector.Control = this.seConnector;
            this.layoutItemConnector.Location = new System.Drawing.Point(84, 0);
            this.layoutItemConnector.Name = "layoutItemConnector";
            this.layoutItemConnector.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutItemConnector.Size = new System.Drawing.Size(85, 24);
            this.layoutItemConnector.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemConnector.TextVisible = false;
            // 
            // layoutItemBitrate
            // 
            this.layoutItemBitrate.Control = this.seAvgRate;
            this.layoutItemBitrate.Location = new System.Drawing.Point(84, 24);
            this.layoutItemBitrate.Name = "layoutItemBitrate";
            this.layoutItemBitrate.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutItemBitrate.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutItemBitrate.Size = new System.Drawing.Size(85, 24);
            this.layoutItemBitrate.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemBitrate.TextVisible = false;
            // 
            // layoutItemGop
            // 
            this.layoutItemGop.Control = this.seGOPSize;
            this.layoutItemGop.Location = new System.Drawing.Point(84, 48);
            this.layoutItemGop.Name = "layoutItemGop";
            this.layoutItemGop.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutItemGop.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutItemGop.Size = new System.Drawing.Size(85, 24);
            this.layoutItemGop.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemGop.TextVisible = false;
            // 
            // accordionControl1
            // 
            this.accordionControl1.Controls.Add(this.accordionContentContainer1);
            resources.ApplyResources(this.accordionControl1, "accordionControl1");
            this.accordionControl1.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlElement1});
            this.accordionControl1.Name = "accordionControl1";
            this.accordionControl1.ScrollBarMode = DevExpress.XtraBars.Navigation.ScrollBarMode.Hidden;
            this.accordionControl1.ShowGroupExpandButtons = false;
            // 
            // accordionContentContainer1
            // 
            this.accordionContentContainer1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("accordionContentContainer1.Appearance.BackColor")));
            this.accordionContentContainer1.Appearance.Options.UseBackColor = true;
            this.accordionContentContainer1.Controls.Add(this.layout);
            this.accordionContentContainer1.Name = "accordionContentContainer1";
            resources.ApplyResources(this.accordionContentContainer1, "accordionContentContainer1");
            // 
            // accordionControlElement1
            // 
            this.accordionControlElement1.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlElement2});
            this.accordionControlElement1.Expanded = true;
            this.accordionControlElement1.HeaderVisible = false;
            this.accordionControlElement1.Name = "accordionControlElement1";
            resources.ApplyResources(this.accordionControlElement1, "accordionControlElement1");
            // 
            // accordionControlElement2
            // 
            this.accordionControlElement2.ContentContainer = this.accordionContentContainer1;
            this.accordionControlElement2.Expanded = true;
            this.accordionControlElement2.HeaderVisible = false;
            this.accordionControlElement2.Name = "accordionControlElement2";
            this.accordionControlElement2.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.accordionControlElement2, "accordionControlElement2");
            // 
            // cbStandard
            // 
            resources.ApplyResources(this.cbStandard, "cbStandard");
            this.cbStandard.Name = "cbStandard";
            this.cbStandard.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("lookUpEditEx1.Properties.Buttons"))))});
            this.cbStandard.Properties.NullText = resources.GetString("lookUpEditEx1.Properties.NullText");
            this.cbStandard.Properties.ShowHeader = false;
            this.cbStandard.StyleController = this.layout;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.cbStandard;
            this.layoutControlItem1.Location = new System.Drawing.Point(84, 72);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem1.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutControlItem1.Size = new System.Drawing.Size(85, 205);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // PicoloAnalogControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.accordionControl1);
            this.Name = "PicoloAnalogControl";
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.seAvgRate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seGOPSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seConnector.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemConnectorCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBitrateCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemGopCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemStandardCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemConnector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBitrate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemGop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).EndInit();
            this.accordionControl1.ResumeLayout(false);
            this.accordionContentContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbStandard.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private DevExpress.XtraEditors.LabelControl lblConnectorCaption;
        private DevExpress.XtraEditors.LabelControl lblAvgRateCaption;
        private DevExpress.XtraEditors.LabelControl lblGopSizeCaption;
        private DevExpress.XtraEditors.LabelControl lblStandardCaption;
        private DevExpress.XtraEditors.SpinEdit seConnector;
        private DevExpress.XtraEditors.SpinEdit seAvgRate;
        private DevExpress.XtraEditors.SpinEdit seGOPSize;
        private DevExpress.XtraLayout.LayoutControl layout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutgroup;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemConnectorCaption;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemBitrateCaption;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemGopCaption;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemStandardCaption;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemConnector;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemBitrate;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemGop;
        private DevExpress.XtraBars.Navigation.AccordionControl accordionControl1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement2;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainer1;
        private qualelia.CaptureCAM.Controls.General.LookUpEditEx cbStandard;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    }
}
