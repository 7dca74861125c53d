namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    partial class StreamingControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StreamingControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
            this.accordionControl = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.accordionContentContainerMain = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.lblLivePort = new DevExpress.XtraEditors.LabelControl();
            this.lblReplayPort = new DevExpress.XtraEditors.LabelControl();
            this.chkFixedLivePort = new DevExpress.XtraEditors.CheckEdit();
            this.seLivePort = new DevExpress.XtraEditors.SpinEdit();
            this.seReplayPort = new DevExpress.XtraEditors.SpinEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.accordeonContainerAdditionalStreams = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.accordionControlElementRoot = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlElementMainStream = new qualelia.CaptureCAM.Controls.General.AccordionControlElementEx();
            this.accordionControlElementAdditionalStream = new qualelia.CaptureCAM.Controls.General.AccordionControlElementEx();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl)).BeginInit();
            this.accordionControl.SuspendLayout();
            this.accordionContentContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkFixedLivePort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seLivePort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seReplayPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            this.SuspendLayout();
            // 
            // accordionControl
            // 
            this.accordionControl.Controls.Add(this.accordionContentContainerMain);
            this.accordionControl.Controls.Add(this.accordeonContainerAdditionalStreams);
            resources.ApplyResources(this.accordionControl, "accordionControl");
            this.accordionControl.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlElementRoot});
            this.accordionControl.ExpandElementMode = DevExpress.XtraBars.Navigation.ExpandElementMode.Multiple;
            this.accordionControl.Name = "accordionControl";
            this.accordionControl.ScrollBarMode = DevExpress.XtraBars.Navigation.ScrollBarMode.Hover;
            this.accordionControl.ShowGroupExpandButtons = false;
            this.accordionControl.ExpandStateChanged += new DevExpress.XtraBars.Navigation.ExpandStateChangedEventHandler(this.accordionControl_ExpandStateChanged);
            // 
            // accordionContentContainerMain
            // 
            this.accordionContentContainerMain.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("accordionContentContainerMain.Appearance.BackColor")));
            this.accordionContentContainerMain.Appearance.Options.UseBackColor = true;
            this.accordionContentContainerMain.Controls.Add(this.layout);
            this.accordionContentContainerMain.Name = "accordionContentContainerMain";
            resources.ApplyResources(this.accordionContentContainerMain, "accordionContentContainerMain");
            // 
            // layout
            // 
            this.layout.AllowCustomization = false;
            this.layout.Controls.Add(this.lblLivePort);
            this.layout.Controls.Add(this.lblReplayPort);
            this.layout.Controls.Add(this.chkFixedLivePort);
            this.layout.Controls.Add(this.seLivePort);
            this.layout.Controls.Add(this.seReplayPort);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.Root = this.layoutControlGroup1;
            // 
            // lblLivePort
            // 
            resources.ApplyResources(this.lblLivePort, "lblLivePort");
            this.lblLivePort.Name = "lblLivePort";
            this.lblLivePort.StyleController = this.layout;
            // 
            // lblReplayPort
            // 
            resources.ApplyResources(this.lblReplayPort, "lblReplayPort");
            this.lblReplayPort.Name = "lblReplayPort";
            this.lblReplayPort.StyleController = this.layout;
            // 
            // chkFixedLivePort
            // 
            this.chkFixedLivePort.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.chkFixedLivePort, "chkFixedLivePort");
            this.chkFixedLivePort.Name = "chkFixedLivePort";
            this.chkFixedLivePort.Properties.Caption = resources.GetString("chkFixedLivePort.Properties.Caption");
            this.chkFixedLivePort.Properties.HotTrackWhenReadOnly = false;
            this.chkFixedLivePort.StyleController = this.layout;
            this.chkFixedLivePort.MouseEnter += new System.EventHandler(this.chkFixedLivePort_Enter);
            this.chkFixedLivePort.MouseLeave += new System.EventHandler(this.chkFixedLivePort_Leave);
            // 
            // seLivePort
            // 
            resources.ApplyResources(this.seLivePort, "seLivePort");
            this.seLivePort.Name = "seLivePort";
            this.seLivePort.Properties.Appearance.Options.UseTextOptions = true;
            this.seLivePort.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seLivePort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seLivePort.Properties.Buttons"))))});
            this.seLivePort.Properties.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.seLivePort.Properties.IsFloatValue = false;
            this.seLivePort.Properties.Mask.EditMask = resources.GetString("seLivePort.Properties.Mask.EditMask");
            this.seLivePort.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seLivePort.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seLivePort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.seLivePort.Properties.MinValue = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.seLivePort.StyleController = this.layout;
            // 
            // seReplayPort
            // 
            resources.ApplyResources(this.seReplayPort, "seReplayPort");
            this.seReplayPort.Name = "seReplayPort";
            this.seReplayPort.Properties.Appearance.Options.UseTextOptions = true;
            this.seReplayPort.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seReplayPort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seReplayPort.Properties.Buttons"))))});
            this.seReplayPort.Properties.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.seReplayPort.Properties.IsFloatValue = false;
            this.seReplayPort.Properties.Mask.EditMask = resources.GetString("seReplayPort.Properties.Mask.EditMask");
            this.seReplayPort.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seReplayPort.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seReplayPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.seReplayPort.Properties.MinValue = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.seReplayPort.StyleController = this.layout;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3,
            this.layoutControlItem4,
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem5});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 113D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.Absolute;
            columnDefinition2.Width = 85D;
            columnDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            columnDefinition3.Width = 100D;
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3});
            rowDefinition1.Height = 24D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition2.Height = 20D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.Absolute;
            rowDefinition3.Height = 23D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition4.Height = 34D;
            rowDefinition4.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4});
            this.layoutControlGroup1.Size = new System.Drawing.Size(850, 121);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.seReplayPort;
            this.layoutControlItem3.Location = new System.Drawing.Point(113, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem3.Size = new System.Drawing.Size(85, 24);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.seLivePort;
            this.layoutControlItem4.Location = new System.Drawing.Point(113, 67);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem4.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutControlItem4.Size = new System.Drawing.Size(85, 34);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.chkFixedLivePort;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 44);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(524, 23);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(1, 1);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.ColumnSpan = 3;
            this.layoutControlItem1.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem1.Size = new System.Drawing.Size(830, 23);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblReplayPort;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem2.Size = new System.Drawing.Size(113, 24);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.lblLivePort;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 67);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem5.Size = new System.Drawing.Size(113, 34);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // accordeonContainerAdditionalStreams
            // 
            this.accordeonContainerAdditionalStreams.Name = "accordeonContainerAdditionalStreams";
            resources.ApplyResources(this.accordeonContainerAdditionalStreams, "accordeonContainerAdditionalStreams");
            // 
            // accordionControlElementRoot
            // 
            this.accordionControlElementRoot.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlElementMainStream,
            this.accordionControlElementAdditionalStream});
            this.accordionControlElementRoot.Expanded = true;
            this.accordionControlElementRoot.HeaderVisible = false;
            this.accordionControlElementRoot.Name = "accordionControlElementRoot";
            resources.ApplyResources(this.accordionControlElementRoot, "accordionControlElementRoot");
            // 
            // accordionControlElementMainStream
            // 
            this.accordionControlElementMainStream.ContentContainer = this.accordionContentContainerMain;
            this.accordionControlElementMainStream.Expanded = true;
            this.accordionControlElementMainStream.Name = "accordionControlElementMainStream";
            this.accordionControlElementMainStream.Readonly = false;
            this.accordionControlElementMainStream.ReadonlyImage = Properties.Resources.lock_16;
            this.accordionControlElementMainStream.ReadonlyTooltipContent = null;
            this.accordionControlElementMainStream.ReadonlyTooltipTitle = null;
            this.accordionControlElementMainStream.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.accordionControlElementMainStream, "accordionControlElementMainStream");
            // 
            // accordionControlElementAdditionalStream
            // 
            this.accordionControlElementAdditionalStream.ContentContainer = this.accordeonContainerAdditionalStreams;
            this.accordionControlElementAdditionalStream.Expanded = true;
            this.accordionControlElementAdditionalStream.Name = "accordionControlElementAdditionalStream";
            this.accordionControlElementAdditionalStream.Readonly = false;
            this.accordionControlElementAdditionalStream.ReadonlyImage = null;
            this.accordionControlElementAdditionalStream.ReadonlyTooltipContent = null;
            this.accordionControlElementAdditionalStream.ReadonlyTooltipTitle = null;
            this.accordionControlElementAdditionalStream.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.accordionControlElementAdditionalStream, "accordionControlElementAdditionalStream");
            // 
            // StreamingControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.accordionControl);
            this.Name = "StreamingControl";
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl)).EndInit();
            this.accordionControl.ResumeLayout(false);
            this.accordionContentContainerMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkFixedLivePort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seLivePort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seReplayPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private DevExpress.XtraBars.Navigation.AccordionControl accordionControl;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElementRoot;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainerMain;
        private DevExpress.XtraLayout.LayoutControl layout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private General.AccordionControlElementEx accordionControlElementMainStream;
        private DevExpress.XtraEditors.CheckEdit chkFixedLivePort;
        private DevExpress.XtraEditors.SpinEdit seLivePort;
        private DevExpress.XtraEditors.SpinEdit seReplayPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraEditors.LabelControl lblLivePort;
        private DevExpress.XtraEditors.LabelControl lblReplayPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordeonContainerAdditionalStreams;
        private General.AccordionControlElementEx accordionControlElementAdditionalStream;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip2;
    }
}
