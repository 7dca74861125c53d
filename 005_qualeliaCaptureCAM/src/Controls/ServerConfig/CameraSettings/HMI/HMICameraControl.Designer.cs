using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraWaitForm;
using qualelia.CaptureCAM.Properties;
using Padding = DevExpress.XtraLayout.Utils.Padding;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.HMI
{
    partial class HMICameraControl
    {
        private IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HMICameraControl));
            ColumnDefinition columnDefinition1 = new ColumnDefinition();
            ColumnDefinition columnDefinition2 = new ColumnDefinition();
            ColumnDefinition columnDefinition3 = new ColumnDefinition();
            RowDefinition rowDefinition1 = new RowDefinition();
            ColumnDefinition columnDefinition4 = new ColumnDefinition();
            ColumnDefinition columnDefinition5 = new ColumnDefinition();
            ColumnDefinition columnDefinition6 = new ColumnDefinition();
            ColumnDefinition columnDefinition7 = new ColumnDefinition();
            RowDefinition rowDefinition2 = new RowDefinition();
            RowDefinition rowDefinition3 = new RowDefinition();
            RowDefinition rowDefinition4 = new RowDefinition();
            accordeon = new AccordionControl();
            accordionContentContainer1 = new AccordionContentContainer();
            layoutAddress = new LayoutControl();
            sePort = new SpinEdit();
            tbHost = new TextEdit();
            tbCamName = new TextEdit();
            labelControl6 = new LabelControl();
            lblErrorFeedback = new LabelControl();
            groupControl1 = new GroupControl();
            gridHmiDevices = new GridControl();
            gridViewHmiDevices = new GridView();
            colCameraName = new GridColumn();
            colComputerName = new GridColumn();
            colIP = new GridColumn();
            colPort = new GridColumn();
            colVersion = new GridColumn();
            colStatus = new GridColumn();
            pnlDiscoverHMIButtons = new PanelControl();
            layoutDiscoverButtons = new LayoutControl();
            progressHmiDiscoveryLoading = new ProgressPanel();
            btnCancel = new SimpleButton();
            btnDiscover = new SimpleButton();
            layoutControl = new LayoutControlGroup();
            layoutControlItem7 = new LayoutControlItem();
            layoutControlItem8 = new LayoutControlItem();
            layoutControlItemProgressDiscovery = new LayoutControlItem();
            btnConnect = new SimpleButton();
            lblPort = new LabelControl();
            lblAddress = new LabelControl();
            layoutGroupLocation = new LayoutControlGroup();
            layoutcontrolitemDiscovery = new LayoutControlItem();
            layoutControlItem5 = new LayoutControlItem();
            emptySpaceItem3 = new EmptySpaceItem();
            layoutControlItem2 = new LayoutControlItem();
            layoutControlItem18 = new LayoutControlItem();
            layoutControlItem3 = new LayoutControlItem();
            layoutControlItem1 = new LayoutControlItem();
            layoutControlItem20 = new LayoutControlItem();
            layoutControlItem4 = new LayoutControlItem();
            layoutControlItem14 = new LayoutControlItem();
            emptySpaceItem1 = new EmptySpaceItem();
            accordionContentContainer2 = new AccordionContentContainer();
            layoutVideoSettings = new LayoutControl();
            lblQuality = new LabelControl();
            tbQuality = new TrackBarControl();
            seGOP = new SpinEdit();
            seFrameRate = new SpinEdit();
            labelControl3 = new LabelControl();
            labelControl2 = new LabelControl();
            labelControl1 = new LabelControl();
            layoutControlGroup1 = new LayoutControlGroup();
            layoutControlItem6 = new LayoutControlItem();
            layoutControlItem9 = new LayoutControlItem();
            layoutControlItem10 = new LayoutControlItem();
            layoutControlItem11 = new LayoutControlItem();
            layoutControlItem12 = new LayoutControlItem();
            layoutControlItem13 = new LayoutControlItem();
            layoutControlItemQualityLabel = new LayoutControlItem();
            accordionContentContainer3 = new AccordionContentContainer();
            layoutCaptureSettings = new LayoutControl();
            lcCaptureArea = new LayoutControl();
            Root = new LayoutControlGroup();
            cbCaptureArea = new LookUpEdit();
            panelCaptureArea = new PanelControl();
            lblCaptureBitDepth = new LabelControl();
            labelControl5 = new LabelControl();
            labelControl4 = new LabelControl();
            layoutControlGroup2 = new LayoutControlGroup();
            layoutControlItem16 = new LayoutControlItem();
            layoutControlItem17 = new LayoutControlItem();
            layoutControlItem15 = new LayoutControlItem();
            layoutControlItem21 = new LayoutControlItem();
            layoutControlItem19 = new LayoutControlItem();
            emptySpaceItem2 = new EmptySpaceItem();
            emptySpaceItem4 = new EmptySpaceItem();
            layoutControlItem35 = new LayoutControlItem();
            accordionControlElement1 = new AccordionControlElement();
            accordionControlElement2 = new AccordionControlElement();
            groupVideoSettings = new AccordionControlElement();
            groupCaptureSettings = new AccordionControlElement();
            textEdit1 = new TextEdit();
            textEdit2 = new TextEdit();
            textEdit3 = new TextEdit();
            textEdit4 = new TextEdit();
            layoutControlGroup4 = new LayoutControlGroup();
            layoutControlItem23 = new LayoutControlItem();
            layoutControlItem24 = new LayoutControlItem();
            layoutControlGroup5 = new LayoutControlGroup();
            layoutControlItem25 = new LayoutControlItem();
            layoutControlItem26 = new LayoutControlItem();
            textEdit5 = new TextEdit();
            textEdit6 = new TextEdit();
            textEdit7 = new TextEdit();
            textEdit8 = new TextEdit();
            layoutControlGroup6 = new LayoutControlGroup();
            layoutControlItem27 = new LayoutControlItem();
            layoutControlItem28 = new LayoutControlItem();
            layoutControlGroup7 = new LayoutControlGroup();
            layoutControlItem29 = new LayoutControlItem();
            layoutControlItem30 = new LayoutControlItem();
            textEdit9 = new TextEdit();
            textEdit10 = new TextEdit();
            textEdit11 = new TextEdit();
            textEdit12 = new TextEdit();
            layoutControlItem31 = new LayoutControlItem();
            layoutControlItem32 = new LayoutControlItem();
            layoutControlItem33 = new LayoutControlItem();
            layoutControlItem34 = new LayoutControlItem();
            ((ISupportInitialize)accordeon).BeginInit();
            accordeon.SuspendLayout();
            accordionContentContainer1.SuspendLayout();
            ((ISupportInitialize)layoutAddress).BeginInit();
            layoutAddress.SuspendLayout();
            ((ISupportInitialize)sePort.Properties).BeginInit();
            ((ISupportInitialize)tbHost.Properties).BeginInit();
            ((ISupportInitialize)tbCamName.Properties).BeginInit();
            ((ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((ISupportInitialize)gridHmiDevices).BeginInit();
            ((ISupportInitialize)gridViewHmiDevices).BeginInit();
            ((ISupportInitialize)pnlDiscoverHMIButtons).BeginInit();
            pnlDiscoverHMIButtons.SuspendLayout();
            ((ISupportInitialize)layoutDiscoverButtons).BeginInit();
            layoutDiscoverButtons.SuspendLayout();
            ((ISupportInitialize)layoutControl).BeginInit();
            ((ISupportInitialize)layoutControlItem7).BeginInit();
            ((ISupportInitialize)layoutControlItem8).BeginInit();
            ((ISupportInitialize)layoutControlItemProgressDiscovery).BeginInit();
            ((ISupportInitialize)layoutGroupLocation).BeginInit();
            ((ISupportInitialize)layoutcontrolitemDiscovery).BeginInit();
            ((ISupportInitialize)layoutControlItem5).BeginInit();
            ((ISupportInitialize)emptySpaceItem3).BeginInit();
            ((ISupportInitialize)layoutControlItem2).BeginInit();
            ((ISupportInitialize)layoutControlItem18).BeginInit();
            ((ISupportInitialize)layoutControlItem3).BeginInit();
            ((ISupportInitialize)layoutControlItem1).BeginInit();
            ((ISupportInitialize)layoutControlItem20).BeginInit();
            ((ISupportInitialize)layoutControlItem4).BeginInit();
            ((ISupportInitialize)layoutControlItem14).BeginInit();
            ((ISupportInitialize)emptySpaceItem1).BeginInit();
            accordionContentContainer2.SuspendLayout();
            ((ISupportInitialize)layoutVideoSettings).BeginInit();
            layoutVideoSettings.SuspendLayout();
            ((ISupportInitialize)tbQuality).BeginInit();
            ((ISupportInitialize)tbQuality.Properties).BeginInit();
            ((ISupportInitialize)seGOP.Properties).BeginInit();
            ((ISupportInitialize)seFrameRate.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroup1).BeginInit();
            ((ISupportInitialize)layoutControlItem6).BeginInit();
            ((ISupportInitialize)layoutControlItem9).BeginInit();
            ((ISupportInitialize)layoutControlItem10).BeginInit();
            ((ISupportInitialize)layoutControlItem11).BeginInit();
            ((ISupportInitialize)layoutControlItem12).BeginInit();
            ((ISupportInitialize)layoutControlItem13).BeginInit();
            ((ISupportInitialize)layoutControlItemQualityLabel).BeginInit();
            accordionContentContainer3.SuspendLayout();
            ((ISupportInitialize)layoutCaptureSettings).BeginInit();
            layoutCaptureSettings.SuspendLayout();
            ((ISupportInitialize)lcCaptureArea).BeginInit();
            ((ISupportInitialize)Root).BeginInit();
            ((ISupportInitialize)cbCaptureArea.Properties).BeginInit();
            ((ISupportInitialize)panelCaptureArea).BeginInit();
            ((ISupportInitialize)layoutControlGroup2).BeginInit();
            ((ISupportInitialize)layoutControlItem16).BeginInit();
            ((ISupportInitialize)layoutControlItem17).BeginInit();
            ((ISupportInitialize)layoutControlItem15).BeginInit();
            ((ISupportInitialize)layoutControlItem21).BeginInit();
            ((ISupportInitialize)layoutControlItem19).BeginInit();
            ((ISupportInitialize)emptySpaceItem2).BeginInit();
            ((ISupportInitialize)emptySpaceItem4).BeginInit();
            ((ISupportInitialize)layoutControlItem35).BeginInit();
            ((ISupportInitialize)textEdit1.Properties).BeginInit();
            ((ISupportInitialize)textEdit2.Properties).BeginInit();
            ((ISupportInitialize)textEdit3.Properties).BeginInit();
            ((ISupportInitialize)textEdit4.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroup4).BeginInit();
            ((ISupportInitialize)layoutControlItem23).BeginInit();
            ((ISupportInitialize)layoutControlItem24).BeginInit();
            ((ISupportInitialize)layoutControlGroup5).BeginInit();
            ((ISupportInitialize)layoutControlItem25).BeginInit();
            ((ISupportInitialize)layoutControlItem26).BeginInit();
            ((ISupportInitialize)textEdit5.Properties).BeginInit();
            ((ISupportInitialize)textEdit6.Properties).BeginInit();
            ((ISupportInitialize)textEdit7.Properties).BeginInit();
            ((ISupportInitialize)textEdit8.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroup6).BeginInit();
            ((ISupportInitialize)layoutControlItem27).BeginInit();
            ((ISupportInitialize)layoutControlItem28).BeginInit();
            ((ISupportInitialize)layoutControlGroup7).BeginInit();
            ((ISupportInitialize)layoutControlItem29).BeginInit();
            ((ISupportInitialize)layoutControlItem30).BeginInit();
            ((ISupportInitialize)textEdit9.Properties).BeginInit();
            ((ISupportInitialize)textEdit10.Properties).BeginInit();
            ((ISupportInitialize)textEdit11.Properties).BeginInit();
            ((ISupportInitialize)textEdit12.Properties).BeginInit();
            ((ISupportInitialize)layoutControlItem31).BeginInit();
            ((ISupportInitialize)layoutControlItem32).BeginInit();
            ((ISupportInitialize)layoutControlItem33).BeginInit();
            ((ISupportInitialize)layoutControlItem34).BeginInit();
            SuspendLayout();
            // 
            // accordeon
            // 
            accordeon.Controls.Add(accordionContentContainer1);
            accordeon.Controls.Add(accordionContentContainer2);
            accordeon.Controls.Add(accordionContentContainer3);
            resources.ApplyResources(accordeon, "accordeon");
            accordeon.Elements.AddRange(new AccordionControlElement[] { accordionControlElement1 });
            accordeon.ExpandElementMode = ExpandElementMode.Multiple;
            accordeon.Name = "accordeon";
            // 
            // accordionContentContainer1
            // 
            accordionContentContainer1.Appearance.BackColor = (Color)resources.GetObject("accordionContentContainer1.Appearance.BackColor");
            accordionContentContainer1.Appearance.Options.UseBackColor = true;
            accordionContentContainer1.Controls.Add(layoutAddress);
            accordionContentContainer1.Name = "accordionContentContainer1";
            resources.ApplyResources(accordionContentContainer1, "accordionContentContainer1");
            // 
            // layoutAddress
            // 
            layoutAddress.AllowCustomization = false;
            layoutAddress.Controls.Add(sePort);
            layoutAddress.Controls.Add(tbHost);
            layoutAddress.Controls.Add(tbCamName);
            layoutAddress.Controls.Add(labelControl6);
            layoutAddress.Controls.Add(lblErrorFeedback);
            layoutAddress.Controls.Add(groupControl1);
            layoutAddress.Controls.Add(btnConnect);
            layoutAddress.Controls.Add(lblPort);
            layoutAddress.Controls.Add(lblAddress);
            resources.ApplyResources(layoutAddress, "layoutAddress");
            layoutAddress.Name = "layoutAddress";
            layoutAddress.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1520, 117, 250, 350);
            layoutAddress.Root = layoutGroupLocation;
            // 
            // sePort
            // 
            resources.ApplyResources(sePort, "sePort");
            sePort.Name = "sePort";
            sePort.Properties.Appearance.Options.UseTextOptions = true;
            sePort.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            sePort.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("sePort.Properties.Buttons")) });
            sePort.Properties.IsFloatValue = false;
            sePort.Properties.Mask.EditMask = resources.GetString("sePort.Properties.Mask.EditMask");
            sePort.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("sePort.Properties.Mask.UseMaskAsDisplayFormat");
            sePort.Properties.MaxValue = 65535;
            sePort.Properties.MinValue = 1;
            sePort.StyleController = layoutAddress;
            // 
            // tbHost
            // 
            resources.ApplyResources(tbHost, "tbHost");
            tbHost.Name = "tbHost";
            tbHost.StyleController = layoutAddress;
            // 
            // tbCamName
            // 
            resources.ApplyResources(tbCamName, "tbCamName");
            tbCamName.Name = "tbCamName";
            tbCamName.StyleController = layoutAddress;
            // 
            // labelControl6
            // 
            resources.ApplyResources(labelControl6, "labelControl6");
            labelControl6.Name = "labelControl6";
            labelControl6.StyleController = layoutAddress;
            // 
            // lblErrorFeedback
            // 
            lblErrorFeedback.Appearance.Font = (Font)resources.GetObject("lblErrorFeedback.Appearance.Font");
            lblErrorFeedback.Appearance.ForeColor = (Color)resources.GetObject("lblErrorFeedback.Appearance.ForeColor");
            lblErrorFeedback.Appearance.Options.UseFont = true;
            lblErrorFeedback.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(lblErrorFeedback, "lblErrorFeedback");
            lblErrorFeedback.Name = "lblErrorFeedback";
            lblErrorFeedback.StyleController = layoutAddress;
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(gridHmiDevices);
            groupControl1.Controls.Add(pnlDiscoverHMIButtons);
            resources.ApplyResources(groupControl1, "groupControl1");
            groupControl1.Name = "groupControl1";
            // 
            // gridHmiDevices
            // 
            resources.ApplyResources(gridHmiDevices, "gridHmiDevices");
            gridHmiDevices.MainView = gridViewHmiDevices;
            gridHmiDevices.Name = "gridHmiDevices";
            gridHmiDevices.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridViewHmiDevices });
            gridHmiDevices.MouseUp += new MouseEventHandler(gridHmiDevices_MouseUp);
            // 
            // gridViewHmiDevices
            // 
            gridViewHmiDevices.Columns.AddRange(new GridColumn[] { colCameraName, colComputerName, colIP, colPort, colVersion, colStatus });
            gridViewHmiDevices.GridControl = gridHmiDevices;
            gridViewHmiDevices.Name = "gridViewHmiDevices";
            gridViewHmiDevices.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            gridViewHmiDevices.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            gridViewHmiDevices.OptionsBehavior.Editable = false;
            gridViewHmiDevices.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridViewHmiDevices.OptionsSelection.EnableAppearanceHideSelection = false;
            gridViewHmiDevices.OptionsSelection.UseIndicatorForSelection = false;
            gridViewHmiDevices.OptionsView.ShowGroupPanel = false;
            gridViewHmiDevices.OptionsView.ShowIndicator = false;
            // 
            // colCameraName
            // 
            resources.ApplyResources(colCameraName, "colCameraName");
            colCameraName.FieldName = "CameraName";
            colCameraName.Name = "colCameraName";
            // 
            // colComputerName
            // 
            resources.ApplyResources(colComputerName, "colComputerName");
            colComputerName.FieldName = "SourceHost";
            colComputerName.Name = "colComputerName";
            // 
            // colIP
            // 
            resources.ApplyResources(colIP, "colIP");
            colIP.FieldName = "SourceIP";
            colIP.Name = "colIP";
            // 
            // colPort
            // 
            resources.ApplyResources(colPort, "colPort");
            colPort.FieldName = "DataPort";
            colPort.Name = "colPort";
            // 
            // colVersion
            // 
            resources.ApplyResources(colVersion, "colVersion");
            colVersion.FieldName = "Version";
            colVersion.Name = "colVersion";
            // 
            // colStatus
            // 
            resources.ApplyResources(colStatus, "colStatus");
            colStatus.FieldName = "Status";
            colStatus.Name = "colStatus";
            // 
            // pnlDiscoverHMIButtons
            // 
            pnlDiscoverHMIButtons.BorderStyle = BorderStyles.NoBorder;
            pnlDiscoverHMIButtons.Controls.Add(layoutDiscoverButtons);
            resources.ApplyResources(pnlDiscoverHMIButtons, "pnlDiscoverHMIButtons");
            pnlDiscoverHMIButtons.Name = "pnlDiscoverHMIButtons";
            // 
            // layoutDiscoverButtons
            // 
            layoutDiscoverButtons.AllowCustomization = false;
            layoutDiscoverButtons.Controls.Add(progressHmiDiscoveryLoading);
            layoutDiscoverButtons.Controls.Add(btnCancel);
            layoutDiscoverButtons.Controls.Add(btnDiscover);
            resources.ApplyResources(layoutDiscoverButtons, "layoutDiscoverButtons");
            layoutDiscoverButtons.Name = "layoutDiscoverButtons";
            layoutDiscoverButtons.Root = layoutControl;
            // 
            // progressHmiDiscoveryLoading
            // 
            progressHmiDiscoveryLoading.Appearance.BackColor = (Color)resources.GetObject("progressHmiDiscoveryLoading.Appearance.BackColor");
            progressHmiDiscoveryLoading.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(progressHmiDiscoveryLoading, "progressHmiDiscoveryLoading");
            progressHmiDiscoveryLoading.Name = "progressHmiDiscoveryLoading";
            progressHmiDiscoveryLoading.ShowCaption = false;
            progressHmiDiscoveryLoading.StyleController = layoutDiscoverButtons;
            // 
            // btnCancel
            // 
            btnCancel.AutoWidthInLayoutControl = true;
            btnCancel.Image = Resources.CrossRed_16;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.StyleController = layoutDiscoverButtons;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // btnDiscover
            // 
            btnDiscover.AutoWidthInLayoutControl = true;
            btnDiscover.Image = Resources.binocular_16;
            resources.ApplyResources(btnDiscover, "btnDiscover");
            btnDiscover.Name = "btnDiscover";
            btnDiscover.StyleController = layoutDiscoverButtons;
            btnDiscover.Click += new System.EventHandler(btnDiscover_Click);
            // 
            // layoutControl
            // 
            layoutControl.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControl.GroupBordersVisible = false;
            layoutControl.Items.AddRange(new BaseLayoutItem[] { layoutControlItem7, layoutControlItem8, layoutControlItemProgressDiscovery });
            layoutControl.LayoutMode = LayoutMode.Table;
            layoutControl.Location = new Point(0, 0);
            layoutControl.Name = "layoutControl";
            columnDefinition1.SizeType = SizeType.AutoSize;
            columnDefinition1.Width = 115D;
            columnDefinition2.SizeType = SizeType.AutoSize;
            columnDefinition2.Width = 64D;
            columnDefinition3.SizeType = SizeType.Percent;
            columnDefinition3.Width = 100D;
            layoutControl.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new ColumnDefinition[] { columnDefinition1, columnDefinition2, columnDefinition3 });
            rowDefinition1.Height = 100D;
            rowDefinition1.SizeType = SizeType.Percent;
            layoutControl.OptionsTableLayoutGroup.RowDefinitions.AddRange(new RowDefinition[] { rowDefinition1 });
            layoutControl.Padding = new Padding(0, 0, 3, 0);
            layoutControl.Size = new Size(1021, 32);
            layoutControl.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            layoutControlItem7.Control = btnDiscover;
            layoutControlItem7.Location = new Point(0, 0);
            layoutControlItem7.Name = "layoutControlItem7";
            layoutControlItem7.Size = new Size(115, 29);
            layoutControlItem7.TextSize = new Size(0, 0);
            layoutControlItem7.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            layoutControlItem8.Control = btnCancel;
            layoutControlItem8.Location = new Point(115, 0);
            layoutControlItem8.Name = "layoutControlItem8";
            layoutControlItem8.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem8.Size = new Size(64, 29);
            layoutControlItem8.TextSize = new Size(0, 0);
            layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItemProgressDiscovery
            // 
            layoutControlItemProgressDiscovery.Control = progressHmiDiscoveryLoading;
            layoutControlItemProgressDiscovery.Location = new Point(179, 0);
            layoutControlItemProgressDiscovery.MinSize = new Size(1, 1);
            layoutControlItemProgressDiscovery.Name = "layoutControlItemProgressDiscovery";
            layoutControlItemProgressDiscovery.OptionsTableLayoutItem.ColumnIndex = 2;
            layoutControlItemProgressDiscovery.Size = new Size(842, 29);
            layoutControlItemProgressDiscovery.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItemProgressDiscovery.TextSize = new Size(0, 0);
            layoutControlItemProgressDiscovery.TextVisible = false;
            // 
            // btnConnect
            // 
            btnConnect.AutoWidthInLayoutControl = true;
            resources.ApplyResources(btnConnect, "btnConnect");
            btnConnect.Name = "btnConnect";
            btnConnect.StyleController = layoutAddress;
            btnConnect.Click += new System.EventHandler(btnConnect_Click);
            // 
            // lblPort
            // 
            resources.ApplyResources(lblPort, "lblPort");
            lblPort.Name = "lblPort";
            lblPort.StyleController = layoutAddress;
            // 
            // lblAddress
            // 
            resources.ApplyResources(lblAddress, "lblAddress");
            lblAddress.Name = "lblAddress";
            lblAddress.StyleController = layoutAddress;
            // 
            // layoutGroupLocation
            // 
            layoutGroupLocation.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutGroupLocation.GroupBordersVisible = false;
            layoutGroupLocation.Items.AddRange(new BaseLayoutItem[] { layoutcontrolitemDiscovery, layoutControlItem5, emptySpaceItem3, layoutControlItem2, layoutControlItem18, layoutControlItem3, layoutControlItem1, layoutControlItem20, layoutControlItem4, layoutControlItem14, emptySpaceItem1 });
            layoutGroupLocation.Location = new Point(0, 0);
            layoutGroupLocation.Name = "Root";
            layoutGroupLocation.Size = new Size(1049, 203);
            layoutGroupLocation.TextVisible = false;
            // 
            // layoutcontrolitemDiscovery
            // 
            layoutcontrolitemDiscovery.Control = groupControl1;
            layoutcontrolitemDiscovery.Location = new Point(0, 48);
            layoutcontrolitemDiscovery.Name = "layoutcontrolitemDiscovery";
            layoutcontrolitemDiscovery.OptionsTableLayoutItem.ColumnSpan = 6;
            layoutcontrolitemDiscovery.OptionsTableLayoutItem.RowIndex = 2;
            layoutcontrolitemDiscovery.Size = new Size(1029, 135);
            layoutcontrolitemDiscovery.TextSize = new Size(0, 0);
            layoutcontrolitemDiscovery.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = tbHost;
            layoutControlItem5.Location = new Point(75, 0);
            layoutControlItem5.MaxSize = new Size(350, 24);
            layoutControlItem5.MinSize = new Size(350, 24);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem5.Size = new Size(350, 24);
            layoutControlItem5.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem5.TextSize = new Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new Point(425, 0);
            emptySpaceItem3.MaxSize = new Size(30, 0);
            emptySpaceItem3.MinSize = new Size(30, 10);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new Size(30, 26);
            emptySpaceItem3.SizeConstraintsType = SizeConstraintsType.Custom;
            emptySpaceItem3.TextSize = new Size(0, 0);
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = lblPort;
            layoutControlItem2.Location = new Point(455, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 2;
            layoutControlItem2.Padding = new Padding(2, 2, 6, 2);
            layoutControlItem2.Size = new Size(56, 26);
            layoutControlItem2.TextSize = new Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem18
            // 
            layoutControlItem18.Control = sePort;
            layoutControlItem18.Location = new Point(511, 0);
            layoutControlItem18.MaxSize = new Size(92, 24);
            layoutControlItem18.MinSize = new Size(92, 24);
            layoutControlItem18.Name = "layoutControlItem18";
            layoutControlItem18.OptionsTableLayoutItem.ColumnIndex = 3;
            layoutControlItem18.Size = new Size(92, 26);
            layoutControlItem18.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem18.TextSize = new Size(0, 0);
            layoutControlItem18.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = btnConnect;
            layoutControlItem3.Location = new Point(603, 0);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 4;
            layoutControlItem3.Size = new Size(111, 26);
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = lblAddress;
            layoutControlItem1.Location = new Point(0, 0);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Padding = new Padding(2, 2, 6, 2);
            layoutControlItem1.Size = new Size(75, 21);
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem20
            // 
            layoutControlItem20.Control = labelControl6;
            layoutControlItem20.Location = new Point(0, 21);
            layoutControlItem20.Name = "layoutControlItem20";
            layoutControlItem20.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem20.Padding = new Padding(2, 2, 6, 2);
            layoutControlItem20.Size = new Size(75, 27);
            layoutControlItem20.Spacing = new Padding(0, 0, 3, 0);
            layoutControlItem20.TextSize = new Size(0, 0);
            layoutControlItem20.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = tbCamName;
            layoutControlItem4.Location = new Point(75, 24);
            layoutControlItem4.MaxSize = new Size(350, 0);
            layoutControlItem4.MinSize = new Size(350, 24);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem4.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem4.Size = new Size(350, 24);
            layoutControlItem4.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem4.TextSize = new Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem14
            // 
            layoutControlItem14.Control = lblErrorFeedback;
            layoutControlItem14.Location = new Point(425, 26);
            layoutControlItem14.MinSize = new Size(74, 21);
            layoutControlItem14.Name = "layoutControlItem14";
            layoutControlItem14.OptionsTableLayoutItem.ColumnIndex = 2;
            layoutControlItem14.OptionsTableLayoutItem.ColumnSpan = 4;
            layoutControlItem14.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem14.Padding = new Padding(4, 2, 2, 2);
            layoutControlItem14.Size = new Size(604, 22);
            layoutControlItem14.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem14.TextSize = new Size(0, 0);
            layoutControlItem14.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new Point(714, 0);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new Size(315, 26);
            emptySpaceItem1.TextSize = new Size(0, 0);
            // 
            // accordionContentContainer2
            // 
            accordionContentContainer2.Appearance.BackColor = (Color)resources.GetObject("accordionContentContainer2.Appearance.BackColor");
            accordionContentContainer2.Appearance.Options.UseBackColor = true;
            accordionContentContainer2.Controls.Add(layoutVideoSettings);
            accordionContentContainer2.Name = "accordionContentContainer2";
            resources.ApplyResources(accordionContentContainer2, "accordionContentContainer2");
            // 
            // layoutVideoSettings
            // 
            layoutVideoSettings.AllowCustomization = false;
            layoutVideoSettings.Controls.Add(lblQuality);
            layoutVideoSettings.Controls.Add(tbQuality);
            layoutVideoSettings.Controls.Add(seGOP);
            layoutVideoSettings.Controls.Add(seFrameRate);
            layoutVideoSettings.Controls.Add(labelControl3);
            layoutVideoSettings.Controls.Add(labelControl2);
            layoutVideoSettings.Controls.Add(labelControl1);
            resources.ApplyResources(layoutVideoSettings, "layoutVideoSettings");
            layoutVideoSettings.Name = "layoutVideoSettings";
            layoutVideoSettings.Root = layoutControlGroup1;
            // 
            // lblQuality
            // 
            lblQuality.Appearance.Font = (Font)resources.GetObject("lblQuality.Appearance.Font");
            lblQuality.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblQuality, "lblQuality");
            lblQuality.Name = "lblQuality";
            lblQuality.StyleController = layoutVideoSettings;
            // 
            // tbQuality
            // 
            resources.ApplyResources(tbQuality, "tbQuality");
            tbQuality.Name = "tbQuality";
            tbQuality.Properties.LabelAppearance.Options.UseTextOptions = true;
            tbQuality.Properties.LabelAppearance.TextOptions.HAlignment = HorzAlignment.Center;
            tbQuality.Properties.Maximum = 5;
            tbQuality.Properties.ShowLabels = true;
            tbQuality.StyleController = layoutVideoSettings;
            // 
            // seGOP
            // 
            resources.ApplyResources(seGOP, "seGOP");
            seGOP.Name = "seGOP";
            seGOP.Properties.Appearance.Options.UseTextOptions = true;
            seGOP.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            seGOP.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("seGOP.Properties.Buttons")) });
            seGOP.Properties.IsFloatValue = false;
            seGOP.Properties.Mask.EditMask = resources.GetString("seGOP.Properties.Mask.EditMask");
            seGOP.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("seGOP.Properties.Mask.UseMaskAsDisplayFormat");
            seGOP.Properties.MaxValue = 100;
            seGOP.Properties.MinValue = 1;
            seGOP.StyleController = layoutVideoSettings;
            // 
            // seFrameRate
            // 
            resources.ApplyResources(seFrameRate, "seFrameRate");
            seFrameRate.Name = "seFrameRate";
            seFrameRate.Properties.Appearance.Options.UseTextOptions = true;
            seFrameRate.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            seFrameRate.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("seFrameRate.Properties.Buttons")) });
            seFrameRate.Properties.IsFloatValue = false;
            seFrameRate.Properties.Mask.EditMask = resources.GetString("seFrameRate.Properties.Mask.EditMask");
            seFrameRate.Properties.Mask.UseMaskAsDisplayFormat = (bool)resources.GetObject("seFrameRate.Properties.Mask.UseMaskAsDisplayFormat");
            seFrameRate.Properties.MaxValue = 25;
            seFrameRate.Properties.MinValue = 1;
            seFrameRate.StyleController = layoutVideoSettings;
            // 
            // labelControl3
            // 
            resources.ApplyResources(labelControl3, "labelControl3");
            labelControl3.Name = "labelControl3";
            labelControl3.StyleController = layoutVideoSettings;
            // 
            // labelControl2
            // 
            resources.ApplyResources(labelControl2, "labelControl2");
            labelControl2.Name = "labelControl2";
            labelControl2.StyleController = layoutVideoSettings;
            // 
            // labelControl1
            // 
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            labelControl1.StyleController = layoutVideoSettings;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] { layoutControlItem6, layoutControlItem9, layoutControlItem10, layoutControlItem11, layoutControlItem12, layoutControlItem13, layoutControlItemQualityLabel });
            layoutControlGroup1.LayoutMode = LayoutMode.Table;
            layoutControlGroup1.Location = new Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            columnDefinition4.SizeType = SizeType.AutoSize;
            columnDefinition4.Width = 61D;
            columnDefinition5.SizeType = SizeType.Absolute;
            columnDefinition5.Width = 75D;
            columnDefinition6.SizeType = SizeType.Absolute;
            columnDefinition6.Width = 75D;
            columnDefinition7.SizeType = SizeType.Percent;
            columnDefinition7.Width = 100D;
            layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new ColumnDefinition[] { columnDefinition4, columnDefinition5, columnDefinition6, columnDefinition7 });
            rowDefinition2.Height = 24D;
            rowDefinition2.SizeType = SizeType.AutoSize;
            rowDefinition3.Height = 24D;
            rowDefinition3.SizeType = SizeType.AutoSize;
            rowDefinition4.Height = 100D;
            rowDefinition4.SizeType = SizeType.Percent;
            layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new RowDefinition[] { rowDefinition2, rowDefinition3, rowDefinition4 });
            layoutControlGroup1.Size = new Size(1049, 147);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = labelControl1;
            layoutControlItem6.Location = new Point(0, 0);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new Size(61, 24);
            layoutControlItem6.TextSize = new Size(0, 0);
            layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            layoutControlItem9.Control = labelControl2;
            layoutControlItem9.Location = new Point(0, 24);
            layoutControlItem9.Name = "layoutControlItem9";
            layoutControlItem9.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem9.Size = new Size(61, 24);
            layoutControlItem9.TextSize = new Size(0, 0);
            layoutControlItem9.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            layoutControlItem10.Control = labelControl3;
            layoutControlItem10.Location = new Point(0, 48);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItem10.Size = new Size(61, 79);
            layoutControlItem10.TextSize = new Size(0, 0);
            layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem11
            // 
            layoutControlItem11.Control = seFrameRate;
            layoutControlItem11.Location = new Point(61, 0);
            layoutControlItem11.Name = "layoutControlItem11";
            layoutControlItem11.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem11.Size = new Size(75, 24);
            layoutControlItem11.TextSize = new Size(0, 0);
            layoutControlItem11.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            layoutControlItem12.Control = seGOP;
            layoutControlItem12.Location = new Point(61, 24);
            layoutControlItem12.Name = "layoutControlItem12";
            layoutControlItem12.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem12.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem12.Size = new Size(75, 24);
            layoutControlItem12.TextSize = new Size(0, 0);
            layoutControlItem12.TextVisible = false;
            // 
            // layoutControlItem13
            // 
            layoutControlItem13.Control = tbQuality;
            layoutControlItem13.Location = new Point(61, 48);
            layoutControlItem13.Name = "layoutControlItem13";
            layoutControlItem13.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem13.OptionsTableLayoutItem.ColumnSpan = 2;
            layoutControlItem13.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItem13.Size = new Size(150, 79);
            layoutControlItem13.TextSize = new Size(0, 0);
            layoutControlItem13.TextVisible = false;
            // 
            // layoutControlItemQualityLabel
            // 
            layoutControlItemQualityLabel.Control = lblQuality;
            layoutControlItemQualityLabel.Location = new Point(211, 48);
            layoutControlItemQualityLabel.Name = "layoutControlItemQualityLabel";
            layoutControlItemQualityLabel.OptionsTableLayoutItem.ColumnIndex = 3;
            layoutControlItemQualityLabel.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItemQualityLabel.Padding = new Padding(2, 2, 8, 2);
            layoutControlItemQualityLabel.Size = new Size(818, 79);
            layoutControlItemQualityLabel.TextSize = new Size(0, 0);
            layoutControlItemQualityLabel.TextVisible = false;
            // 
            // accordionContentContainer3
            // 
            accordionContentContainer3.Appearance.BackColor = (Color)resources.GetObject("accordionContentContainer3.Appearance.BackColor");
            accordionContentContainer3.Appearance.Options.UseBackColor = true;
            accordionContentContainer3.Controls.Add(layoutCaptureSettings);
            accordionContentContainer3.Name = "accordionContentContainer3";
            resources.ApplyResources(accordionContentContainer3, "accordionContentContainer3");
            // 
            // layoutCaptureSettings
            // 
            layoutCaptureSettings.AllowCustomization = false;
            layoutCaptureSettings.Controls.Add(lcCaptureArea);
            layoutCaptureSettings.Controls.Add(cbCaptureArea);
            layoutCaptureSettings.Controls.Add(panelCaptureArea);
            layoutCaptureSettings.Controls.Add(lblCaptureBitDepth);
            layoutCaptureSettings.Controls.Add(labelControl5);
            layoutCaptureSettings.Controls.Add(labelControl4);
            resources.ApplyResources(layoutCaptureSettings, "layoutCaptureSettings");
            layoutCaptureSettings.Name = "layoutCaptureSettings";
            layoutCaptureSettings.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(871, 334, 643, 350);
            layoutCaptureSettings.Root = layoutControlGroup2;
            // 
            // lcCaptureArea
            // 
            lcCaptureArea.AllowCustomization = false;
            resources.ApplyResources(lcCaptureArea, "lcCaptureArea");
            lcCaptureArea.Name = "lcCaptureArea";
            lcCaptureArea.Root = Root;
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Location = new Point(0, 0);
            Root.Name = "Root";
            Root.Padding = new Padding(0, 0, 0, 0);
            Root.Size = new Size(932, 92);
            Root.TextVisible = false;
            // 
            // cbCaptureArea
            // 
            resources.ApplyResources(cbCaptureArea, "cbCaptureArea");
            cbCaptureArea.Name = "cbCaptureArea";
            cbCaptureArea.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("cbCaptureArea.Properties.Buttons")) });
            cbCaptureArea.Properties.NullText = resources.GetString("cbCaptureArea.Properties.NullText");
            cbCaptureArea.Properties.ShowHeader = false;
            cbCaptureArea.StyleController = layoutCaptureSettings;
            // 
            // panelCaptureArea
            // 
            panelCaptureArea.BorderStyle = BorderStyles.NoBorder;
            resources.ApplyResources(panelCaptureArea, "panelCaptureArea");
            panelCaptureArea.Name = "panelCaptureArea";
            // 
            // lblCaptureBitDepth
            // 
            lblCaptureBitDepth.Appearance.Font = (Font)resources.GetObject("lblCaptureBitDepth.Appearance.Font");
            lblCaptureBitDepth.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblCaptureBitDepth, "lblCaptureBitDepth");
            lblCaptureBitDepth.Name = "lblCaptureBitDepth";
            lblCaptureBitDepth.StyleController = layoutCaptureSettings;
            // 
            // labelControl5
            // 
            resources.ApplyResources(labelControl5, "labelControl5");
            labelControl5.Name = "labelControl5";
            labelControl5.StyleController = layoutCaptureSettings;
            // 
            // labelControl4
            // 
            resources.ApplyResources(labelControl4, "labelControl4");
            labelControl4.Name = "labelControl4";
            labelControl4.StyleController = layoutCaptureSettings;
            // 
            // layoutControlGroup2
            // 
            layoutControlGroup2.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroup2.GroupBordersVisible = false;
            layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] { layoutControlItem16, layoutControlItem17, layoutControlItem15, layoutControlItem21, layoutControlItem19, emptySpaceItem2, emptySpaceItem4, layoutControlItem35 });
            layoutControlGroup2.Location = new Point(0, 0);
            layoutControlGroup2.Name = "Root";
            layoutControlGroup2.Size = new Size(1049, 165);
            layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem16
            // 
            layoutControlItem16.Control = labelControl5;
            layoutControlItem16.Location = new Point(0, 0);
            layoutControlItem16.Name = "layoutControlItem16";
            layoutControlItem16.Padding = new Padding(2, 2, 6, 2);
            layoutControlItem16.Size = new Size(93, 21);
            layoutControlItem16.TextSize = new Size(0, 0);
            layoutControlItem16.TextVisible = false;
            // 
            // layoutControlItem17
            // 
            layoutControlItem17.Control = lblCaptureBitDepth;
            layoutControlItem17.Location = new Point(93, 0);
            layoutControlItem17.Name = "layoutControlItem17";
            layoutControlItem17.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem17.Padding = new Padding(2, 2, 6, 2);
            layoutControlItem17.Size = new Size(79, 21);
            layoutControlItem17.TextSize = new Size(0, 0);
            layoutControlItem17.TextVisible = false;
            // 
            // layoutControlItem15
            // 
            layoutControlItem15.Control = labelControl4;
            layoutControlItem15.Location = new Point(0, 21);
            layoutControlItem15.Name = "layoutControlItem15";
            layoutControlItem15.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem15.Padding = new Padding(2, 2, 6, 2);
            layoutControlItem15.Size = new Size(93, 28);
            layoutControlItem15.TextSize = new Size(0, 0);
            layoutControlItem15.TextVisible = false;
            // 
            // layoutControlItem21
            // 
            layoutControlItem21.Control = cbCaptureArea;
            layoutControlItem21.Location = new Point(93, 21);
            layoutControlItem21.Name = "layoutControlItem21";
            layoutControlItem21.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem21.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem21.Size = new Size(84, 28);
            layoutControlItem21.TextSize = new Size(0, 0);
            layoutControlItem21.TextVisible = false;
            // 
            // layoutControlItem19
            // 
            layoutControlItem19.Control = panelCaptureArea;
            layoutControlItem19.Location = new Point(177, 21);
            layoutControlItem19.Name = "layoutControlItem19";
            layoutControlItem19.OptionsTableLayoutItem.ColumnIndex = 2;
            layoutControlItem19.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem19.Size = new Size(852, 28);
            layoutControlItem19.TextSize = new Size(0, 0);
            layoutControlItem19.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new Point(172, 0);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new Size(857, 21);
            emptySpaceItem2.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem4
            // 
            emptySpaceItem4.AllowHotTrack = false;
            emptySpaceItem4.Location = new Point(0, 49);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new Size(93, 96);
            emptySpaceItem4.TextSize = new Size(0, 0);
            // 
            // layoutControlItem35
            // 
            layoutControlItem35.Control = lcCaptureArea;
            layoutControlItem35.Location = new Point(93, 49);
            layoutControlItem35.Name = "layoutControlItem35";
            layoutControlItem35.Size = new Size(936, 96);
            layoutControlItem35.TextSize = new Size(0, 0);
            layoutControlItem35.TextVisible = false;
            // 
            // accordionControlElement1
            // 
            accordionControlElement1.Elements.AddRange(new AccordionControlElement[] { accordionControlElement2, groupVideoSettings, groupCaptureSettings });
            accordionControlElement1.Expanded = true;
            accordionControlElement1.HeaderVisible = false;
            accordionControlElement1.Name = "accordionControlElement1";
            resources.ApplyResources(accordionControlElement1, "accordionControlElement1");
            // 
            // accordionControlElement2
            // 
            accordionControlElement2.ContentContainer = accordionContentContainer1;
            accordionControlElement2.Expanded = true;
            accordionControlElement2.Name = "accordionControlElement2";
            accordionControlElement2.Style = ElementStyle.Item;
            resources.ApplyResources(accordionControlElement2, "accordionControlElement2");
            // 
            // groupVideoSettings
            // 
            groupVideoSettings.ContentContainer = accordionContentContainer2;
            groupVideoSettings.Expanded = true;
            groupVideoSettings.Name = "groupVideoSettings";
            groupVideoSettings.Style = ElementStyle.Item;
            resources.ApplyResources(groupVideoSettings, "groupVideoSettings");
            // 
            // groupCaptureSettings
            // 
            groupCaptureSettings.ContentContainer = accordionContentContainer3;
            groupCaptureSettings.Expanded = true;
            groupCaptureSettings.Name = "groupCaptureSettings";
            groupCaptureSettings.Style = ElementStyle.Item;
            resources.ApplyResources(groupCaptureSettings, "groupCaptureSettings");
            // 
            // textEdit1 .. textEdit4
            // 
            resources.ApplyResources(textEdit1, "textEdit1");
            textEdit1.Name = "textEdit1";
            resources.ApplyResources(textEdit2, "textEdit2");
            textEdit2.Name = "textEdit2";
            resources.ApplyResources(textEdit3, "textEdit3");
            textEdit3.Name = "textEdit3";
            resources.ApplyResources(textEdit4, "textEdit4");
            textEdit4.Name = "textEdit4";
            // 
            // layoutControlGroup4
            // 
            resources.ApplyResources(layoutControlGroup4, "layoutControlGroup4");
            layoutControlGroup4.GroupBordersVisible = false;
            layoutControlGroup4.Items.AddRange(new BaseLayoutItem[] { layoutControlItem23, layoutControlItem24 });
            layoutControlGroup4.Location = new Point(0, 0);
            layoutControlGroup4.Name = "layoutControlGroup4";
            layoutControlGroup4.Size = new Size(150, 48);
            // 
            // layoutControlItem23
            // 
            layoutControlItem23.Control = textEdit1;
            resources.ApplyResources(layoutControlItem23, "layoutControlItem23");
            layoutControlItem23.Location = new Point(0, 0);
            layoutControlItem23.Name = "layoutControlItem23";
            layoutControlItem23.Size = new Size(150, 24);
            layoutControlItem23.TextLocation = Locations.Top;
            layoutControlItem23.TextSize = new Size(46, 13);
            // 
            // layoutControlItem24
            // 
            layoutControlItem24.Control = textEdit3;
            resources.ApplyResources(layoutControlItem24, "layoutControlItem24");
            layoutControlItem24.Location = new Point(0, 24);
            layoutControlItem24.Name = "layoutControlItem24";
            layoutControlItem24.Size = new Size(150, 24);
            layoutControlItem24.TextLocation = Locations.Top;
            layoutControlItem24.TextSize = new Size(46, 13);
            // 
            // layoutControlGroup5
            // 
            resources.ApplyResources(layoutControlGroup5, "layoutControlGroup5");
            layoutControlGroup5.GroupBordersVisible = false;
            layoutControlGroup5.Items.AddRange(new BaseLayoutItem[] { layoutControlItem25, layoutControlItem26 });
            layoutControlGroup5.Location = new Point(0, 0);
            layoutControlGroup5.Name = "layoutControlGroup5";
            layoutControlGroup5.Size = new Size(150, 48);
            // 
            // layoutControlItem25
            // 
            layoutControlItem25.Control = textEdit2;
            resources.ApplyResources(layoutControlItem25, "layoutControlItem25");
            layoutControlItem25.Location = new Point(0, 0);
            layoutControlItem25.Name = "layoutControlItem25";
            layoutControlItem25.Size = new Size(150, 24);
            layoutControlItem25.TextLocation = Locations.Top;
            layoutControlItem25.TextSize = new Size(46, 13);
            // 
            // layoutControlItem26
            // 
            layoutControlItem26.Control = textEdit4;
            resources.ApplyResources(layoutControlItem26, "layoutControlItem26");
            layoutControlItem26.Location = new Point(0, 24);
            layoutControlItem26.Name = "layoutControlItem26";
            layoutControlItem26.Size = new Size(150, 24);
            layoutControlItem26.TextLocation = Locations.Top;
            layoutControlItem26.TextSize = new Size(46, 13);
            // 
            // textEdit5 .. textEdit8
            // 
            resources.ApplyResources(textEdit5, "textEdit5");
            textEdit5.Name = "textEdit5";
            resources.ApplyResources(textEdit6, "textEdit6");
            textEdit6.Name = "textEdit6";
            resources.ApplyResources(textEdit7, "textEdit7");
            textEdit7.Name = "textEdit7";
            resources.ApplyResources(textEdit8, "textEdit8");
            textEdit8.Name = "textEdit8";
            // 
            // layoutControlGroup6
            // 
            resources.ApplyResources(layoutControlGroup6, "layoutControlGroup6");
            layoutControlGroup6.GroupBordersVisible = false;
            layoutControlGroup6.Items.AddRange(new BaseLayoutItem[] { layoutControlItem27, layoutControlItem28 });
            layoutControlGroup6.Location = new Point(0, 0);
            layoutControlGroup6.Name = "layoutControlGroup6";
            layoutControlGroup6.Size = new Size(150, 48);
            // 
            // layoutControlItem27
            // 
            layoutControlItem27.Control = textEdit5;
            resources.ApplyResources(layoutControlItem27, "layoutControlItem27");
            layoutControlItem27.Location = new Point(0, 0);
            layoutControlItem27.Name = "layoutControlItem27";
            layoutControlItem27.Size = new Size(150, 24);
            layoutControlItem27.TextLocation = Locations.Top;
            layoutControlItem27.TextSize = new Size(46, 13);
            // 
            // layoutControlItem28
            // 
            layoutControlItem28.Control = textEdit7;
            resources.ApplyResources(layoutControlItem28, "layoutControlItem28");
            layoutControlItem28.Location = new Point(0, 24);
            layoutControlItem28.Name = "layoutControlItem28";
            layoutControlItem28.Size = new Size(150, 24);
            layoutControlItem28.TextLocation = Locations.Top;
            layoutControlItem28.TextSize = new Size(46, 13);
            // 
            // layoutControlGroup7
            // 
            resources.ApplyResources(layoutControlGroup7, "layoutControlGroup7");
            layoutControlGroup7.GroupBordersVisible = false;
            layoutControlGroup7.Items.AddRange(new BaseLayoutItem[] { layoutControlItem29, layoutControlItem30 });
            layoutControlGroup7.Location = new Point(0, 0);
            layoutControlGroup7.Name = "layoutControlGroup7";
            layoutControlGroup7.Size = new Size(150, 48);
            // 
            // layoutControlItem29
            // 
            layoutControlItem29.Control = textEdit6;
            resources.ApplyResources(layoutControlItem29, "layoutControlItem29");
            layoutControlItem29.Location = new Point(0, 0);
            layoutControlItem29.Name = "layoutControlItem29";
            layoutControlItem29.Size = new Size(150, 24);
            layoutControlItem29.TextLocation = Locations.Top;
            layoutControlItem29.TextSize = new Size(46, 13);
            // 
            // layoutControlItem30
            // 
            layoutControlItem30.Control = textEdit8;
            resources.ApplyResources(layoutControlItem30, "layoutControlItem30");
            layoutControlItem30.Location = new Point(0, 24);
            layoutControlItem30.Name = "layoutControlItem30";
            layoutControlItem30.Size = new Size(150, 24);
            layoutControlItem30.TextLocation = Locations.Top;
            layoutControlItem30.TextSize = new Size(46, 13);
            // 
            // textEdit9 .. textEdit12
            // 
            resources.ApplyResources(textEdit9, "textEdit9");
            textEdit9.Name = "textEdit9";
            resources.ApplyResources(textEdit10, "textEdit10");
            textEdit10.Name = "textEdit10";
            resources.ApplyResources(textEdit11, "textEdit11");
            textEdit11.Name = "textEdit11";
            resources.ApplyResources(textEdit12, "textEdit12");
            textEdit12.Name = "textEdit12";
            // 
            // layoutControlItem31
            // 
            layoutControlItem31.Control = textEdit12;
            resources.ApplyResources(layoutControlItem31, "layoutControlItem31");
            layoutControlItem31.Location = new Point(0, 0);
            layoutControlItem31.Name = "layoutControlItem31";
            layoutControlItem31.Size = new Size(150, 24);
            layoutControlItem31.TextLocation = Locations.Top;
            layoutControlItem31.TextSize = new Size(93, 13);
            // 
            // layoutControlItem32
            // 
            layoutControlItem32.Control = textEdit11;
            resources.ApplyResources(layoutControlItem32, "layoutControlItem32");
            layoutControlItem32.Location = new Point(0, 0);
            layoutControlItem32.Name = "layoutControlItem32";
            layoutControlItem32.Size = new Size(150, 24);
            layoutControlItem32.TextLocation = Locations.Top;
            layoutControlItem32.TextSize = new Size(93, 13);
            // 
            // layoutControlItem33
            // 
            layoutControlItem33.Control = textEdit9;
            resources.ApplyResources(layoutControlItem33, "layoutControlItem33");
            layoutControlItem33.Location = new Point(0, 0);
            layoutControlItem33.Name = "layoutControlItem33";
            layoutControlItem33.Size = new Size(150, 24);
            layoutControlItem33.TextLocation = Locations.Top;
            layoutControlItem33.TextSize = new Size(93, 13);
            // 
            // layoutControlItem34
            // 
            layoutControlItem34.Control = textEdit10;
            resources.ApplyResources(layoutControlItem34, "layoutControlItem34");
            layoutControlItem34.Location = new Point(0, 0);
            layoutControlItem34.Name = "layoutControlItem34";
            layoutControlItem34.Size = new Size(150, 24);
            layoutControlItem34.TextLocation = Locations.Top;
            layoutControlItem34.TextSize = new Size(93, 13);
            // 
            // HMICameraControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(accordeon);
            Name = "HMICameraControl";
            ((ISupportInitialize)accordeon).EndInit();
            accordeon.ResumeLayout(false);
            accordionContentContainer1.ResumeLayout(false);
            ((ISupportInitialize)layoutAddress).EndInit();
            layoutAddress.ResumeLayout(false);
            ((ISupportInitialize)sePort.Properties).EndInit();
            ((ISupportInitialize)tbHost.Properties).EndInit();
            ((ISupportInitialize)tbCamName.Properties).EndInit();
            ((ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            ((ISupportInitialize)gridHmiDevices).EndInit();
            ((ISupportInitialize)gridViewHmiDevices).EndInit();
            ((ISupportInitialize)pnlDiscoverHMIButtons).EndInit();
            pnlDiscoverHMIButtons.ResumeLayout(false);
            ((ISupportInitialize)layoutDiscoverButtons).EndInit();
            layoutDiscoverButtons.ResumeLayout(false);
            ((ISupportInitialize)layoutControl).EndInit();
            ((ISupportInitialize)layoutControlItem7).EndInit();
            ((ISupportInitialize)layoutControlItem8).EndInit();
            ((ISupportInitialize)layoutControlItemProgressDiscovery).EndInit();
            ((ISupportInitialize)layoutGroupLocation).EndInit();
            ((ISupportInitialize)layoutcontrolitemDiscovery).EndInit();
            ((ISupportInitialize)layoutControlItem5).EndInit();
            ((ISupportInitialize)emptySpaceItem3).EndInit();
            ((ISupportInitialize)layoutControlItem2).EndInit();
            ((ISupportInitialize)layoutControlItem18).EndInit();
            ((ISupportInitialize)layoutControlItem3).EndInit();
            ((ISupportInitialize)layoutControlItem1).EndInit();
            ((ISupportInitialize)layoutControlItem20).EndInit();
            ((ISupportInitialize)layoutControlItem4).EndInit();
            ((ISupportInitialize)layoutControlItem14).EndInit();
            ((ISupportInitialize)emptySpaceItem1).EndInit();
            accordionContentContainer2.ResumeLayout(false);
            ((ISupportInitialize)layoutVideoSettings).EndInit();
            layoutVideoSettings.ResumeLayout(false);
            ((ISupportInitialize)tbQuality.Properties).EndInit();
            ((ISupportInitialize)tbQuality).EndInit();
            ((ISupportInitialize)seGOP.Properties).EndInit();
            ((ISupportInitialize)seFrameRate.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroup1).EndInit();
            ((ISupportInitialize)layoutControlItem6).EndInit();
            ((ISupportInitialize)layoutControlItem9).EndInit();
            ((ISupportInitialize)layoutControlItem10).EndInit();
            ((ISupportInitialize)layoutControlItem11).EndInit();
            ((ISupportInitialize)layoutControlItem12).EndInit();
            ((ISupportInitialize)layoutControlItem13).EndInit();
            ((ISupportInitialize)layoutControlItemQualityLabel).EndInit();
            accordionContentContainer3.ResumeLayout(false);
            ((ISupportInitialize)layoutCaptureSettings).EndInit();
            layoutCaptureSettings.ResumeLayout(false);
            ((ISupportInitialize)lcCaptureArea).EndInit();
            ((ISupportInitialize)Root).EndInit();
            ((ISupportInitialize)cbCaptureArea.Properties).EndInit();
            ((ISupportInitialize)panelCaptureArea).EndInit();
            ((ISupportInitialize)layoutControlGroup2).EndInit();
            ((ISupportInitialize)layoutControlItem16).EndInit();
            ((ISupportInitialize)layoutControlItem17).EndInit();
            ((ISupportInitialize)layoutControlItem15).EndInit();
            ((ISupportInitialize)layoutControlItem21).EndInit();
            ((ISupportInitialize)layoutControlItem19).EndInit();
            ((ISupportInitialize)emptySpaceItem2).EndInit();
            ((ISupportInitialize)emptySpaceItem4).EndInit();
            ((ISupportInitialize)layoutControlItem35).EndInit();
            ((ISupportInitialize)textEdit1.Properties).EndInit();
            ((ISupportInitialize)textEdit2.Properties).EndInit();
            ((ISupportInitialize)textEdit3.Properties).EndInit();
            ((ISupportInitialize)textEdit4.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroup4).EndInit();
            ((ISupportInitialize)layoutControlItem23).EndInit();
            ((ISupportInitialize)layoutControlItem24).EndInit();
            ((ISupportInitialize)layoutControlGroup5).EndInit();
            ((ISupportInitialize)layoutControlItem25).EndInit();
            ((ISupportInitialize)layoutControlItem26).EndInit();
            ((ISupportInitialize)textEdit5.Properties).EndInit();
            ((ISupportInitialize)textEdit6.Properties).EndInit();
            ((ISupportInitialize)textEdit7.Properties).EndInit();
            ((ISupportInitialize)textEdit8.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroup6).EndInit();
            ((ISupportInitialize)layoutControlItem27).EndInit();
            ((ISupportInitialize)layoutControlItem28).EndInit();
            ((ISupportInitialize)layoutControlGroup7).EndInit();
            ((ISupportInitialize)layoutControlItem29).EndInit();
            ((ISupportInitialize)layoutControlItem30).EndInit();
            ((ISupportInitialize)textEdit9.Properties).EndInit();
            ((ISupportInitialize)textEdit10.Properties).EndInit();
            ((ISupportInitialize)textEdit11.Properties).EndInit();
            ((ISupportInitialize)textEdit12.Properties).EndInit();
            ((ISupportInitialize)layoutControlItem31).EndInit();
            ((ISupportInitialize)layoutControlItem32).EndInit();
            ((ISupportInitialize)layoutControlItem33).EndInit();
            ((ISupportInitialize)layoutControlItem34).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private AccordionControl accordeon;
        private AccordionControlElement accordionControlElement1;
        private AccordionControlElement accordionControlElement2;
        private AccordionControlElement groupVideoSettings;
        private AccordionControlElement groupCaptureSettings;
        private AccordionContentContainer accordionContentContainer1;
        private AccordionContentContainer accordionContentContainer2;
        private AccordionContentContainer accordionContentContainer3;
        private LayoutControl layoutVideoSettings;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControl layoutAddress;
        private LayoutControlGroup layoutGroupLocation;
        private LabelControl lblPort;
        private LabelControl lblAddress;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem2;
        private SimpleButton btnConnect;
        private LayoutControlItem layoutControlItem3;
        private GroupControl groupControl1;
        private LayoutControlItem layoutcontrolitemDiscovery;
        private PanelControl pnlDiscoverHMIButtons;
        private LayoutControl layoutDiscoverButtons;
        private LayoutControlGroup layoutControl;
        private SimpleButton btnCancel;
        private SimpleButton btnDiscover;
        private LayoutControlItem layoutControlItem7;
        private LayoutControlItem layoutControlItem8;
        private ProgressPanel progressHmiDiscoveryLoading;
        private LayoutControlItem layoutControlItemProgressDiscovery;
        private GridControl gridHmiDevices;
        private GridView gridViewHmiDevices;
        private GridColumn colCameraName;
        private GridColumn colComputerName;
        private GridColumn colIP;
        private GridColumn colPort;
        private GridColumn colVersion;
        private GridColumn colStatus;
        private SpinEdit seGOP;
        private SpinEdit seFrameRate;
        private LabelControl labelControl3;
        private LabelControl labelControl2;
        private LabelControl labelControl1;
        private LayoutControlItem layoutControlItem6;
        private LayoutControlItem layoutControlItem9;
        private LayoutControlItem layoutControlItem10;
        private LayoutControlItem layoutControlItem11;
        private LayoutControlItem layoutControlItem12;
        private TrackBarControl tbQuality;
        private LayoutControlItem layoutControlItem13;
        private LabelControl lblErrorFeedback;
        private LayoutControlItem layoutControlItem14;
        private LayoutControl layoutCaptureSettings;
        private LayoutControlGroup layoutControlGroup2;
        private LabelControl labelControl5;
        private LabelControl labelControl4;
        private LabelControl lblCaptureBitDepth;
        private LabelControl lblQuality;
        private LayoutControlItem layoutControlItemQualityLabel;
        private PanelControl panelCaptureArea;
        private LabelControl labelControl6;
        private LayoutControlItem layoutControlItem20;
        private SpinEdit sePort;
        private TextEdit tbHost;
        private TextEdit tbCamName;
        private LayoutControlItem layoutControlItem4;
        private LayoutControlItem layoutControlItem5;
        private LayoutControlItem layoutControlItem18;
        private LookUpEdit cbCaptureArea;
        private EmptySpaceItem emptySpaceItem3;
        private EmptySpaceItem emptySpaceItem1;
        private LayoutControlItem layoutControlItem15;
        private LayoutControlItem layoutControlItem19;
        private LayoutControlItem layoutControlItem21;
        private LayoutControlItem layoutControlItem17;
        private TextEdit textEdit1;
        private TextEdit textEdit2;
        private TextEdit textEdit3;
        private TextEdit textEdit4;
        private LayoutControlGroup layoutControlGroup4;
        private LayoutControlItem layoutControlItem23;
        private LayoutControlItem layoutControlItem24;
        private LayoutControlGroup layoutControlGroup5;
        private LayoutControlItem layoutControlItem25;
        private LayoutControlItem layoutControlItem26;
        private TextEdit textEdit5;
        private TextEdit textEdit6;
        private TextEdit textEdit7;
        private TextEdit textEdit8;
        private LayoutControlGroup layoutControlGroup6;
        private LayoutControlItem layoutControlItem27;
        private LayoutControlItem layoutControlItem28;
        private LayoutControlGroup layoutControlGroup7;
        private LayoutControlItem layoutControlItem29;
        private LayoutControlItem layoutControlItem30;
        private TextEdit textEdit9;
        private TextEdit textEdit10;
        private TextEdit textEdit11;
        private TextEdit textEdit12;
        private LayoutControlItem layoutControlItem31;
        private LayoutControlItem layoutControlItem32;
        private LayoutControlItem layoutControlItem33;
        private LayoutControlItem layoutControlItem34;
        private LayoutControlItem layoutControlItem16;
        private EmptySpaceItem emptySpaceItem2;
        private EmptySpaceItem emptySpaceItem4;
        private LayoutControl lcCaptureArea;
        private LayoutControlGroup Root;
        private LayoutControlItem layoutControlItem35;
    }
}
