namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    partial class EncNvidiaSettings
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncNvidiaSettings));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition5 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition6 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition7 = new DevExpress.XtraLayout.RowDefinition();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.luDevice = new DevExpress.XtraEditors.LookUpEdit();
            this.seMaxBitrate = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.seBitRate = new DevExpress.XtraEditors.SpinEdit();
            this.seGopSize = new DevExpress.XtraEditors.SpinEdit();
            this.cbBitrateControl = new DevExpress.XtraEditors.ComboBoxEdit();
            this.ckEnableCustomization = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.cbPreset = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbPreset = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutLblBitrateControl = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutLblBitrate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutLblGop = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutAllowCustomization = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutBitrateControl = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutGop = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutBitrate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutLblMaxBitrate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutMaxBitrate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.luDevice.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMaxBitrate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seBitRate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seGopSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBitrateControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ckEnableCustomization.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbPreset.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblBitrateControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblBitrate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblGop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAllowCustomization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutBitrateControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutBitrate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblMaxBitrate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutMaxBitrate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.luDevice);
            this.layoutControl1.Controls.Add(this.seMaxBitrate);
            this.layoutControl1.Controls.Add(this.labelControl6);
            this.layoutControl1.Controls.Add(this.seBitRate);
            this.layoutControl1.Controls.Add(this.seGopSize);
            this.layoutControl1.Controls.Add(this.cbBitrateControl);
            this.layoutControl1.Controls.Add(this.ckEnableCustomization);
            this.layoutControl1.Controls.Add(this.labelControl5);
            this.layoutControl1.Controls.Add(this.labelControl4);
            this.layoutControl1.Controls.Add(this.labelControl3);
            this.layoutControl1.Controls.Add(this.labelControl1);
            this.layoutControl1.Controls.Add(this.cbPreset);
            this.layoutControl1.Controls.Add(this.lbPreset);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // luDevice
            // 
            resources.ApplyResources(this.luDevice, "luDevice");
            this.luDevice.Name = "luDevice";
            this.luDevice.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("luDevice.Properties.Buttons"))))});
            this.luDevice.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("luDevice.Properties.Columns"), resources.GetString("luDevice.Properties.Columns1"))});
            this.luDevice.Properties.NullText = resources.GetString("luDevice.Properties.NullText");
            this.luDevice.Properties.ShowFooter = false;
            this.luDevice.Properties.ShowHeader = false;
            this.luDevice.Properties.ShowLines = false;
            this.luDevice.StyleController = this.layoutControl1;
            this.luDevice.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.luDevice_CloseUp);
            // 
            // seMaxBitrate
            // 
            resources.ApplyResources(this.seMaxBitrate, "seMaxBitrate");
            this.seMaxBitrate.Name = "seMaxBitrate";
            this.seMaxBitrate.Properties.Appearance.Options.UseTextOptions = true;
            this.seMaxBitrate.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seMaxBitrate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seMaxBitrate.Properties.Buttons"))))});
            this.seMaxBitrate.Properties.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.seMaxBitrate.Properties.IsFloatValue = false;
            this.seMaxBitrate.Properties.Mask.EditMask = resources.GetString("seMaxBitrate.Properties.Mask.EditMask");
            this.seMaxBitrate.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seMaxBitrate.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seMaxBitrate.Properties.MaxValue = new decimal(new int[] {
            150000,
            0,
            0,
            0});
            this.seMaxBitrate.Properties.MinValue = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.seMaxBitrate.StyleController = this.layoutControl1;
            // 
            // labelControl6
            // 
            resources.ApplyResources(this.labelControl6, "labelControl6");
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.StyleController = this.layoutControl1;
            // 
            // seBitRate
            // 
            resources.ApplyResources(this.seBitRate, "seBitRate");
            this.seBitRate.Name = "seBitRate";
            this.seBitRate.Properties.Appearance.Options.UseTextOptions = true;
            this.seBitRate.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seBitRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seBitRate.Properties.Buttons"))))});
            this.seBitRate.Properties.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.seBitRate.Properties.IsFloatValue = false;
            this.seBitRate.Properties.Mask.EditMask = resources.GetString("seBitRate.Properties.Mask.EditMask");
            this.seBitRate.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("seBitRate.Properties.Mask.PlaceHolder")));
            this.seBitRate.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seBitRate.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seBitRate.Properties.MaxValue = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.seBitRate.Properties.MinValue = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.seBitRate.StyleController = this.layoutControl1;
            // 
            // seGopSize
            // 
            resources.ApplyResources(this.seGopSize, "seGopSize");
            this.seGopSize.Name = "seGopSize";
            this.seGopSize.Properties.Appearance.Options.UseTextOptions = true;
            this.seGopSize.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seGopSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seGopSize.Properties.Buttons"))))});
            this.seGopSize.Properties.IsFloatValue = false;
            this.seGopSize.Properties.Mask.EditMask = resources.GetString("seGopSize.Properties.Mask.EditMask");
            this.seGopSize.Properties.MaxValue = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.seGopSize.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seGopSize.StyleController = this.layoutControl1;
            // 
            // cbBitrateControl
            // 
            resources.ApplyResources(this.cbBitrateControl, "cbBitrateControl");
            this.cbBitrateControl.Name = "cbBitrateControl";
            this.cbBitrateControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbBitrateControl.Properties.Buttons"))))});
            this.cbBitrateControl.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbBitrateControl.StyleController = this.layoutControl1;
            // 
            // ckEnableCustomization
            // 
            resources.ApplyResources(this.ckEnableCustomization, "ckEnableCustomization");
            this.ckEnableCustomization.Name = "ckEnableCustomization";
            this.ckEnableCustomization.Properties.Caption = resources.GetString("ckEnableCustomization.Properties.Caption");
            this.ckEnableCustomization.Properties.HotTrackWhenReadOnly = false;
            this.ckEnableCustomization.StyleController = this.layoutControl1;
            // 
            // labelControl5
            // 
            resources.ApplyResources(this.labelControl5, "labelControl5");
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.StyleController = this.layoutControl1;
            // 
            // labelControl4
            // 
            resources.ApplyResources(this.labelControl4, "labelControl4");
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.StyleController = this.layoutControl1;
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.StyleController = this.layoutControl1;
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.StyleController = this.layoutControl1;
            // 
            // cbPreset
            // 
            resources.ApplyResources(this.cbPreset, "cbPreset");
            this.cbPreset.Name = "cbPreset";
            this.cbPreset.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbPreset.Properties.Buttons"))))});
            this.cbPreset.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbPreset.StyleController = this.layoutControl1;
            // 
            // lbPreset
            // 
            resources.ApplyResources(this.lbPreset, "lbPreset");
            this.lbPreset.Name = "lbPreset";
            this.lbPreset.StyleController = this.layoutControl1;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutLblBitrateControl,
            this.layoutLblBitrate,
            this.layoutLblGop,
            this.layoutAllowCustomization,
            this.layoutBitrateControl,
            this.layoutGop,
            this.layoutBitrate,
            this.layoutControlItem1,
            this.layoutLblMaxBitrate,
            this.layoutMaxBitrate,
            this.layoutControlItem4});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 101D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 394D;
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2});
            rowDefinition1.Height = 14.28D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition2.Height = 14.28D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition3.Height = 14.28D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition4.Height = 14.28D;
            rowDefinition4.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition5.Height = 14.28D;
            rowDefinition5.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition6.Height = 14.28D;
            rowDefinition6.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition7.Height = 14.28D;
            rowDefinition7.SizeType = System.Windows.Forms.SizeType.Percent;
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4,
            rowDefinition5,
            rowDefinition6,
            rowDefinition7});
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 10, 10);
            this.layoutControlGroup1.Size = new System.Drawing.Size(495, 213);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.cbPreset;
            this.layoutControlItem2.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem2.Location = new System.Drawing.Point(101, 25);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem2.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem2.Size = new System.Drawing.Size(394, 28);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            this.layoutControlItem2.TrimClientAreaToControl = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.labelControl1;
            this.layoutControlItem3.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(101, 25);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            this.layoutControlItem3.TrimClientAreaToControl = false;
            // 
            // layoutLblBitrateControl
            // 
            this.layoutLblBitrateControl.Control = this.labelControl3;
            this.layoutLblBitrateControl.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutLblBitrateControl.Location = new System.Drawing.Point(0, 109);
            this.layoutLblBitrateControl.Name = "layoutLblBitrateControl";
            this.layoutLblBitrateControl.OptionsTableLayoutItem.RowIndex = 4;
            this.layoutLblBitrateControl.Size = new System.Drawing.Size(101, 28);
            this.layoutLblBitrateControl.TextSize = new System.Drawing.Size(0, 0);
            this.layoutLblBitrateControl.TextVisible = false;
            this.layoutLblBitrateControl.TrimClientAreaToControl = false;
            // 
            // layoutLblBitrate
            // 
            this.layoutLblBitrate.Control = this.labelControl4;
            this.layoutLblBitrate.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutLblBitrate.Location = new System.Drawing.Point(0, 137);
            this.layoutLblBitrate.Name = "layoutLblBitrate";
            this.layoutLblBitrate.OptionsTableLayoutItem.RowIndex = 5;
            this.layoutLblBitrate.Size = new System.Drawing.Size(101, 28);
            this.layoutLblBitrate.TextSize = new System.Drawing.Size(0, 0);
            this.layoutLblBitrate.TextVisible = false;
            this.layoutLblBitrate.TrimClientAreaToControl = false;
            // 
            // layoutLblGop
            // 
            this.layoutLblGop.Control = this.labelControl5;
            this.layoutLblGop.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutLblGop.Location = new System.Drawing.Point(0, 81);
            this.layoutLblGop.Name = "layoutLblGop";
            this.layoutLblGop.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutLblGop.Size = new System.Drawing.Size(101, 28);
            this.layoutLblGop.TextSize = new System.Drawing.Size(0, 0);
            this.layoutLblGop.TextVisible = false;
            this.layoutLblGop.TrimClientAreaToControl = false;
            // 
            // layoutAllowCustomization
            // 
            this.layoutAllowCustomization.Control = this.ckEnableCustomization;
            this.layoutAllowCustomization.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutAllowCustomization.Location = new System.Drawing.Point(0, 53);
            this.layoutAllowCustomization.Name = "layoutAllowCustomization";
            this.layoutAllowCustomization.OptionsTableLayoutItem.ColumnSpan = 2;
            this.layoutAllowCustomization.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutAllowCustomization.Size = new System.Drawing.Size(495, 28);
            this.layoutAllowCustomization.TextSize = new System.Drawing.Size(0, 0);
            this.layoutAllowCustomization.TextVisible = false;
            this.layoutAllowCustomization.TrimClientAreaToControl = false;
            // 
            // layoutBitrateControl
            // 
            this.layoutBitrateControl.Control = this.cbBitrateControl;
            this.layoutBitrateControl.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutBitrateControl.Location = new System.Drawing.Point(101, 109);
            this.layoutBitrateControl.Name = "layoutBitrateControl";
            this.layoutBitrateControl.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutBitrateControl.OptionsTableLayoutItem.RowIndex = 4;
            this.layoutBitrateControl.Size = new System.Drawing.Size(394, 28);
            this.layoutBitrateControl.TextSize = new System.Drawing.Size(0, 0);
            this.layoutBitrateControl.TextVisible = false;
            this.layoutBitrateControl.TrimClientAreaToControl = false;
            // 
            // layoutGop
            // 
            this.layoutGop.Control = this.seGopSize;
            this.layoutGop.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutGop.Location = new System.Drawing.Point(101, 81);
            this.layoutGop.Name = "layoutGop";
            this.layoutGop.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutGop.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutGop.Size = new System.Drawing.Size(394, 28);
            this.layoutGop.TextSize = new System.Drawing.Size(0, 0);
            this.layoutGop.TextVisible = false;
            this.layoutGop.TrimClientAreaToControl = false;
            // 
            // layoutBitrate
            // 
            this.layoutBitrate.Control = this.seBitRate;
            this.layoutBitrate.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutBitrate.Location = new System.Drawing.Point(101, 137);
            this.layoutBitrate.Name = "layoutBitrate";
            this.layoutBitrate.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutBitrate.OptionsTableLayoutItem.RowIndex = 5;
            this.layoutBitrate.Size = new System.Drawing.Size(394, 28);
            this.layoutBitrate.TextSize = new System.Drawing.Size(0, 0);
            this.layoutBitrate.TextVisible = false;
            this.layoutBitrate.TrimClientAreaToControl = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lbPreset;
            this.layoutControlItem1.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 25);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem1.Size = new System.Drawing.Size(101, 28);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            this.layoutControlItem1.TrimClientAreaToControl = false;
            // 
            // layoutLblMaxBitrate
            // 
            this.layoutLblMaxBitrate.Control = this.labelControl6;
            this.layoutLblMaxBitrate.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutLblMaxBitrate.Location = new System.Drawing.Point(0, 165);
            this.layoutLblMaxBitrate.Name = "layoutLblMaxBitrate";
            this.layoutLblMaxBitrate.OptionsTableLayoutItem.RowIndex = 6;
            this.layoutLblMaxBitrate.Size = new System.Drawing.Size(101, 28);
            this.layoutLblMaxBitrate.TextSize = new System.Drawing.Size(0, 0);
            this.layoutLblMaxBitrate.TextVisible = false;
            this.layoutLblMaxBitrate.TrimClientAreaToControl = false;
            // 
            // layoutMaxBitrate
            // 
            this.layoutMaxBitrate.Control = this.seMaxBitrate;
            this.layoutMaxBitrate.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutMaxBitrate.Location = new System.Drawing.Point(101, 165);
            this.layoutMaxBitrate.Name = "layoutMaxBitrate";
            this.layoutMaxBitrate.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutMaxBitrate.OptionsTableLayoutItem.RowIndex = 6;
            this.layoutMaxBitrate.Size = new System.Drawing.Size(394, 28);
            this.layoutMaxBitrate.TextSize = new System.Drawing.Size(0, 0);
            this.layoutMaxBitrate.TextVisible = false;
            this.layoutMaxBitrate.TrimClientAreaToControl = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.luDevice;
            this.layoutControlItem4.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem4.Location = new System.Drawing.Point(101, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem4.Size = new System.Drawing.Size(394, 25);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            this.layoutControlItem4.TrimClientAreaToControl = false;
            // 
            // EncNvidiaSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "EncNvidiaSettings";
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.luDevice.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMaxBitrate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seBitRate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seGopSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBitrateControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ckEnableCustomization.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbPreset.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblBitrateControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblBitrate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblGop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAllowCustomization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutBitrateControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutBitrate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutLblMaxBitrate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutMaxBitrate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ComboBoxEdit cbPreset;
        private DevExpress.XtraEditors.LabelControl lbPreset;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraEditors.CheckEdit ckEnableCustomization;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraLayout.LayoutControlItem layoutLblBitrateControl;
        private DevExpress.XtraLayout.LayoutControlItem layoutLblBitrate;
        private DevExpress.XtraLayout.LayoutControlItem layoutLblGop;
        private DevExpress.XtraLayout.LayoutControlItem layoutAllowCustomization;
        private DevExpress.XtraEditors.ComboBoxEdit cbBitrateControl;
        private DevExpress.XtraLayout.LayoutControlItem layoutBitrateControl;
        private DevExpress.XtraEditors.SpinEdit seGopSize;
        private DevExpress.XtraLayout.LayoutControlItem layoutGop;
        private DevExpress.XtraEditors.SpinEdit seBitRate;
        private DevExpress.XtraLayout.LayoutControlItem layoutBitrate;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.SpinEdit seMaxBitrate;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraLayout.LayoutControlItem layoutLblMaxBitrate;
        private DevExpress.XtraLayout.LayoutControlItem layoutMaxBitrate;
        private DevExpress.XtraEditors.LookUpEdit luDevice;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
    }
}
