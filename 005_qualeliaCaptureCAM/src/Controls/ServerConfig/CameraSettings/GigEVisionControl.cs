using DevExpress.Data.Mask;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;
using Padding = DevExpress.XtraLayout.Utils.Padding;

#pragma warning disable 612, 618

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    [System.Reflection.Obfuscation]
    public class GigEVisionControl : BaseQualeliaDxControl, ICameraConfig, IWizardBinder, IEditable
    {
        private GigeVisionSource _config;
        private ServerConfigViewmodel _serverVm;

        private LayoutControlItem layoutGigESDK;
        private IGigESettingsControl currentSettings;

        private LayoutControlItem layoutEncDummy;    //layout panel for dummy
        private LayoutControlItem layoutEncIntel;    //layout panel for intel
        private LayoutControlItem layoutEncNvidia;   //layout panel for nvidia
        private LayoutControlItem layoutEncCurr;     //current layout panel

        private IEncSettingsControl currentEncSettings;
        private IEncSettingsControl encDummySettings;
        private IEncSettingsControl encIntelSettings;
        private IEncSettingsControl encNvidiaSettings;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Navigation.AccordionControl accordioncontrol;
        private DevExpress.XtraBars.Navigation.AccordionControlElement group;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer contentContainerCamera;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer contentContainerVideoEncoder;
        private DevExpress.XtraBars.Navigation.AccordionControlElement elementCamera;
        private DevExpress.XtraBars.Navigation.AccordionControlElement elementEncoder;
        private DevExpress.XtraLayout.LayoutControl layoutCamera;
        private DevExpress.XtraLayout.LayoutControlGroup layoutgroupCamera;
        private DevExpress.XtraLayout.LayoutControl layoutControlDiscoverCams;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem21;
        private DevExpress.XtraEditors.SimpleButton btnDiscoverCams;
        private DevExpress.XtraGrid.GridControl gridDiscoveredCams;
        private DevExpress.XtraGrid.Views.Grid.GridView gridviewDiscoverCams;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem22;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem23;
        private DevExpress.XtraWaitForm.ProgressPanel progressSearchCams;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemProgressCamSearch;
        private DevExpress.XtraGrid.Columns.GridColumn colDeviceNr;
        private DevExpress.XtraGrid.Columns.GridColumn colModel;
        private DevExpress.XtraGrid.Columns.GridColumn colVendor;
        private DevExpress.XtraGrid.Columns.GridColumn colMAC;
        private DevExpress.XtraGrid.Columns.GridColumn colIP;
        private DevExpress.XtraGrid.Columns.GridColumn colAdapter;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem24;
        private DevExpress.XtraEditors.LabelControl lblError;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemControlError;
        private DevExpress.XtraLayout.LayoutControl layoutEncConfig;
        private DevExpress.XtraEditors.LabelControl lbEncType;
        private DevExpress.XtraEditors.ComboBoxEdit cbEncType;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;

        public bool ReadOnly => _config.ConfigReadOnly;

        public GigEVisionControl(GigeVisionSource vm)
        {
            if (vm == null)
            {
                throw new Exception("Unreferenced GigeVisionSource passed");
            }
            if(vm.CamConfigVm == null || vm.CamConfigVm.ServerConfigVm == null)
                throw new Exception("Unreferenced parents passed");

            _config = vm;
            _serverVm = vm.CamConfigVm.ServerConfigVm;

            this.InitializeComponent();
            InitControls();
            InitBindings();
        }

        private void InitControls()
        {
            progressSearchCams.Caption = Resources.Progress_PleaseWait;
            // dynamic SDK settings
            layoutGigESDK = layoutCamera.Root.AddItem();
            switch (_config.ActiveGigESdk)
            {
                case GigESDK.GigECVB_Matrox:
                    layoutGigESDK.Control = new GigEMatroxSettings(_config);
                    break;
                case GigESDK.GigECVB_DALSA:
                    layoutGigESDK.Control = new GigECVBSettings(_config);
                    break;
                case GigESDK.GigEeBUS_Pleora:
                    if (_config.IsSlave)
                    {
                        layoutGigESDK.Control = new GigEeBUSSlaveSettings(_config);
                    }
                    else
                    {
                        layoutGigESDK.Control = new GigEeBUSSettings(_config);
                    }

                    break;
            }
            layoutGigESDK.TextVisible = false;
            layoutGigESDK.OptionsTableLayoutItem.ColumnIndex = 0;
            layoutGigESDK.OptionsTableLayoutItem.RowIndex = 0;
            layoutGigESDK.Padding = new Padding(0, 0, 0, 0);

            currentSettings = layoutGigESDK.Control as IGigESettingsControl;
            currentSettings.PropertyChanged += OnGigESettingsChanged;

            cbEncType.Properties.Items.BeginUpdate();
            try
            {
                cbEncType.Properties.Items.Add(new EncTypeInfo(qualelia.Capture.Encoders.EncoderType.Dummy));
                cbEncType.Properties.Items.Add(new EncTypeInfo(qualelia.Capture.Encoders.EncoderType.IntelHardware));

#if !NO_NVIDIA
                if (_config.ActiveGigESdk == GigESDK.GigECVB_DALSA ||
                    _config.ActiveGigESdk == GigESDK.GigEeBUS_Pleora)
                {
                    cbEncType.Properties.Items.Add(new EncTypeInfo(qualelia.Capture.Encoders.EncoderType.NvidiaHardware));
                }
#endif
            }
            finally
            {
                cbEncType.Properties.Items.EndUpdate();
            }

        }

        private void InitBindings()
        {
            layoutCamera.UseLocalBindingContext = true;
            layoutControlDiscoverCams.UseLocalBindingContext = true;
            layoutEncConfig.UseLocalBindingContext = true;

            cbEncType.DataBindings.Add("EditValue", _config, "EncType", false, DataSourceUpdateMode.OnPropertyChanged);

            btnDiscoverCams.DataBindings.Add("Enabled", _config, "IsSearchingCams", true, DataSourceUpdateMode.Never);
            layoutItemProgressCamSearch.DataBindings.Add("ContentVisible", _config, "IsSearchingCams", false, DataSourceUpdateMode.Never);

            cbEncType.DataBindings.Add("ReadOnly", _config, "ReadOnly", false, DataSourceUpdateMode.Never);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region ICameraConfig Members

        public CameraSourceCategory[] Categories
        {
            get { return null; }
        }

        public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
        {
            callback?.Invoke(catIndex);
            return true;
        }

        public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
        {
            return false;
        }

        public void ShowFirstCategory()
        {
        }

        public void RefreshAfterApply()
        {
        }

        public void ShownStateChanged(bool isShown) // isShown = Is page shown
        {
        }

        #endregion

        #region IWizardBinder Members

        public object AllowNextSourceObject => this;

        public string AllowNextPropName => "IsValid";

        public bool IsValid => currentSettings != null && currentSettings.IsValid;

        #endregion

        #region events

        private void OnGigESettingsChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsValid")
            {
                RaisePropertyChanged("IsValid");
            }
        }

        public void InitDiscoveredCams(GigeVisionSource.LoadGigeDataResult result)
        {
            bool isInvoked;
            this.SafeInvoke(new Action<GigeVisionSource.LoadGigeDataResult>(InitDiscoveredCams), out isInvoked, result);
            if (isInvoked) return;

            List<GigECamera> cams = result.Cams;
            if (cams != null)
            {
                gridDiscoveredCams.DataSource = cams;
                if (cams.Count > 0)
                {
                    gridviewDiscoverCams.BestFitColumns();
                }
            }

            if (result.Success)
            {
                lblError.Text = string.Empty;
                layoutItemControlError.Visibility = LayoutVisibility.Never;
            }
            else
            {
                layoutItemControlError.Visibility = LayoutVisibility.Always;
                lblError.Text = result.Error;
            }
        }

        private async void btnDiscoverCams_Click(object sender, EventArgs e)
        {
            gridDiscoveredCams.DataSource = null;

            //deselect previous cam
            _config.SelectedCamera = null;

            //search for cams
            await _config.LoadGigeCamerasAsync(true);
        }

        private void gridviewDiscoverCams_MouseUp(object sender, MouseEventArgs e)
        {
            if (ReadOnly)
            {
                return;
            }
            var info = gridviewDiscoverCams.CalcHitInfo(e.Location);
            if (info != null && info.IsValid && info.InRow)
            {
                if (info.RowHandle >= 0)
                {
                    //not a new row:
                    int camIndex = gridviewDiscoverCams.GetDataSourceRowIndex(info.RowHandle); //get datasource index from gridcontrol. Needed because sorting may happen
                    var camList = (gridDiscoveredCams.DataSource as List<GigECamera>);
                    if (camList != null && camIndex >= 0 && camList.Count > camIndex)
                    {
                        this._config.SelectedCamera = camList[camIndex];
                    }
                }
            }
        }

        #endregion

        #region events

        private void cbEncType_SelectedValueChanged(object sender, EventArgs e)
        {
            SwitchEncoderControl((cbEncType.SelectedItem as EncTypeInfo).Value);
        }

        public void SwitchEncoderControl(qualelia.Capture.Encoders.EncoderType type)
        {
            if (this.InvokeRequired == true)
            {
                this.BeginInvoke(new Action<qualelia.Capture.Encoders.EncoderType>(SwitchEncoderControl), type);
                return;
            }

            if (layoutEncCurr != null)
            {
                layoutEncCurr.Visibility = LayoutVisibility.Never;
            }

            switch (type)
            {
                case qualelia.Capture.Encoders.EncoderType.Dummy:

                    if (layoutEncDummy == null)
                    {
                        layoutEncDummy = CreateEncControlItem();
                        encDummySettings = new EncDummySettings();
                        layoutEncDummy.Control = encDummySettings as Control;
                    }
                    layoutEncCurr = layoutEncDummy;
                    currentEncSettings = layoutEncDummy.Control as IEncSettingsControl;

                    break;

                case qualelia.Capture.Encoders.EncoderType.IntelHardware:

                    if (layoutEncIntel == null)
                    {
                        layoutEncIntel = CreateEncControlItem();
                        encIntelSettings = new EncIntelSettings(_config);
                        layoutEncIntel.Control = encIntelSettings as Control;
                    }
                    layoutEncCurr = layoutEncIntel;
                    currentEncSettings = layoutEncIntel.Control as IEncSettingsControl;

                    break;

                case qualelia.Capture.Encoders.EncoderType.NvidiaHardware:

                    if (layoutEncNvidia == null)
                    {
                        layoutEncNvidia = CreateEncControlItem();
                        encNvidiaSettings = new EncNvidiaSettings(_config);
                        layoutEncNvidia.Control = encNvidiaSettings as Control;
                    }
                    layoutEncCurr = layoutEncNvidia;
                    currentEncSettings = layoutEncNvidia.Control as IEncSettingsControl;

                    break;
            }

            if (layoutEncCurr != null)
            {
                layoutEncCurr.Visibility = LayoutVisibility.Always;
                layoutEncCurr.TextVisible = false;
            }
        }

        private LayoutControlItem CreateEncControlItem()
        {
            LayoutControlItem layout = layoutEncConfig.Root.AddItem();

            layout.TextVisible = false;
            layout.OptionsTableLayoutItem.ColumnIndex = 0;
            layout.OptionsTableLayoutItem.RowIndex = 1;
            layout.OptionsTableLayoutItem.ColumnSpan = 2;
            layout.Padding = new Padding(0, 0, 0, 0);

            return layout;
        }
        #endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GigEVisionControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition4 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            this.accordioncontrol = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.contentContainerCamera = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.layoutCamera = new DevExpress.XtraLayout.LayoutControl();
            this.layoutControlDiscoverCams = new DevExpress.XtraLayout.LayoutControl();
            this.lblError = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.progressSearchCams = new DevExpress.XtraWaitForm.ProgressPanel();
            this.btnDiscoverCams = new DevExpress.XtraEditors.SimpleButton();
            this.gridDiscoveredCams = new DevExpress.XtraGrid.GridControl();
            this.gridviewDiscoverCams = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDeviceNr = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colVendor = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colModel = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMAC = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colIP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAdapter = new DevExpress.XtraGrid.Columns.GridColumn();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem22 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemProgressCamSearch = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem23 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem24 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemControlError = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutgroupCamera = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem21 = new DevExpress.XtraLayout.LayoutControlItem();
            this.contentContainerVideoEncoder = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.layoutEncConfig = new DevExpress.XtraLayout.LayoutControl();
            this.lbEncType = new DevExpress.XtraEditors.LabelControl();
            this.cbEncType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.group = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.elementCamera = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.elementEncoder = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            ((System.ComponentModel.ISupportInitialize)(this.accordioncontrol)).BeginInit();
            this.accordioncontrol.SuspendLayout();
            this.contentContainerCamera.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutCamera)).BeginInit();
            this.layoutCamera.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlDiscoverCams)).BeginInit();
            this.layoutControlDiscoverCams.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDiscoveredCams)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridviewDiscoverCams)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemProgressCamSearch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem23)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem24)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemControlError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroupCamera)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem21)).BeginInit();
            this.contentContainerVideoEncoder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutEncConfig)).BeginInit();
            this.layoutEncConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbEncType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // accordioncontrol
            // 
            this.accordioncontrol.Controls.Add(this.contentContainerCamera);
            this.accordioncontrol.Controls.Add(this.contentContainerVideoEncoder);
            resources.ApplyResources(this.accordioncontrol, "accordioncontrol");
            this.accordioncontrol.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.group});
            this.accordioncontrol.ExpandElementMode = DevExpress.XtraBars.Navigation.ExpandElementMode.Multiple;
            this.accordioncontrol.Name = "accordioncontrol";
            this.accordioncontrol.ScrollBarMode = DevExpress.XtraBars.Navigation.ScrollBarMode.Auto;
            // 
            // contentContainerCamera
            // 
            this.contentContainerCamera.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerCamera.Appearance.BackColor")));
            this.contentContainerCamera.Appearance.Options.UseBackColor = true;
            this.contentContainerCamera.Controls.Add(this.layoutCamera);
            this.contentContainerCamera.Name = "contentContainerCamera";
            resources.ApplyResources(this.contentContainerCamera, "contentContainerCamera");
            // 
            // layoutCamera
            // 
            this.layoutCamera.AllowCustomization = false;
            this.layoutCamera.Controls.Add(this.layoutControlDiscoverCams);
            resources.ApplyResources(this.layoutCamera, "layoutCamera");
            this.layoutCamera.Name = "layoutCamera";
            this.layoutCamera.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(967, 221, 250, 350);
            this.layoutCamera.Root = this.layoutgroupCamera;
            // 
            // layoutControlDiscoverCams
            // 
            this.layoutControlDiscoverCams.AllowCustomization = false;
            this.layoutControlDiscoverCams.Controls.Add(this.lblError);
            this.layoutControlDiscoverCams.Controls.Add(this.labelControl2);
            this.layoutControlDiscoverCams.Controls.Add(this.progressSearchCams);
            this.layoutControlDiscoverCams.Controls.Add(this.btnDiscoverCams);
            this.layoutControlDiscoverCams.Controls.Add(this.gridDiscoveredCams);
            resources.ApplyResources(this.layoutControlDiscoverCams, "layoutControlDiscoverCams");
            this.layoutControlDiscoverCams.Name = "layoutControlDiscoverCams";
            this.layoutControlDiscoverCams.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(898, 269, 250, 350);
            this.layoutControlDiscoverCams.Root = this.Root;
            // 
            // lblError
            // 
            this.lblError.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblError.Appearance.Font")));
            this.lblError.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblError.Appearance.ForeColor")));
            this.lblError.Appearance.Options.UseFont = true;
            this.lblError.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.Name = "lblError";
            this.lblError.StyleController = this.layoutControlDiscoverCams;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font")));
            this.labelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.StyleController = this.layoutControlDiscoverCams;
            // 
            // progressSearchCams
            // 
            this.progressSearchCams.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressSearchCams.Appearance.BackColor")));
            this.progressSearchCams.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.progressSearchCams, "progressSearchCams");
            this.progressSearchCams.Name = "progressSearchCams";
            this.progressSearchCams.ShowCaption = false;
            this.progressSearchCams.StyleController = this.layoutControlDiscoverCams;
            // 
            // btnDiscoverCams
            // 
            this.btnDiscoverCams.AutoWidthInLayoutControl = true;
            this.btnDiscoverCams.Image = global::qualelia.CaptureCAM.Properties.Resources.binocular_16;
            resources.ApplyResources(this.btnDiscoverCams, "btnDiscoverCams");
            this.btnDiscoverCams.Name = "btnDiscoverCams";
            this.btnDiscoverCams.StyleController = this.layoutControlDiscoverCams;
            this.btnDiscoverCams.Click += new System.EventHandler(this.btnDiscoverCams_Click);
            // 
            // gridDiscoveredCams
            // 
            resources.ApplyResources(this.gridDiscoveredCams, "gridDiscoveredCams");
            this.gridDiscoveredCams.MainView = this.gridviewDiscoverCams;
            this.gridDiscoveredCams.Name = "gridDiscoveredCams";
            this.gridDiscoveredCams.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridviewDiscoverCams});
            // 
            // gridviewDiscoverCams
            // 
            this.gridviewDiscoverCams.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDeviceNr,
            this.colVendor,
            this.colModel,
            this.colMAC,
            this.colIP,
            this.colAdapter});
            this.gridviewDiscoverCams.GridControl = this.gridDiscoveredCams;
            this.gridviewDiscoverCams.Name = "gridviewDiscoverCams";
            this.gridviewDiscoverCams.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridviewDiscoverCams.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridviewDiscoverCams.OptionsBehavior.Editable = false;
            this.gridviewDiscoverCams.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridviewDiscoverCams.OptionsSelection.UseIndicatorForSelection = false;
            this.gridviewDiscoverCams.OptionsView.ShowGroupPanel = false;
            this.gridviewDiscoverCams.OptionsView.ShowIndicator = false;
            this.gridviewDiscoverCams.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridviewDiscoverCams_MouseUp);
            // 
            // colDeviceNr
            // 
            resources.ApplyResources(this.colDeviceNr, "colDeviceNr");
            this.colDeviceNr.FieldName = "DeviceNr";
            this.colDeviceNr.Name = "colDeviceNr";
            // 
            // colVendor
            // 
            resources.ApplyResources(this.colVendor, "colVendor");
            this.colVendor.FieldName = "DeviceData.CameraVendor";
            this.colVendor.Name = "colVendor";
            // 
            // colModel
            // 
            resources.ApplyResources(this.colModel, "colModel");
            this.colModel.FieldName = "DeviceData.CameraModel";
            this.colModel.Name = "colModel";
            // 
            // colMAC
            // 
            resources.ApplyResources(this.colMAC, "colMAC");
            this.colMAC.FieldName = "DeviceData.MACAddress";
            this.colMAC.Name = "colMAC";
            // 
            // colIP
            // 
            resources.ApplyResources(this.colIP, "colIP");
            this.colIP.FieldName = "DeviceData.IPAddress";
            this.colIP.Name = "colIP";
            // 
            // colAdapter
            // 
            resources.ApplyResources(this.colAdapter, "colAdapter");
            this.colAdapter.FieldName = "DeviceData.NetworkAdapter";
            this.colAdapter.Name = "colAdapter";
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem22,
            this.layoutItemProgressCamSearch,
            this.layoutControlItem23,
            this.layoutControlItem24,
            this.layoutItemControlError});
            this.Root.Location = new System.Drawing.Point(0, 0);
            this.Root.Name = "Root";
            this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.Root.Size = new System.Drawing.Size(772, 235);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem22
            // 
            this.layoutControlItem22.Control = this.gridDiscoveredCams;
            this.layoutControlItem22.Location = new System.Drawing.Point(0, 17);
            this.layoutControlItem22.Name = "layoutControlItem22";
            this.layoutControlItem22.Size = new System.Drawing.Size(772, 175);
            this.layoutControlItem22.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem22.TextVisible = false;
            // 
            // layoutItemProgressCamSearch
            // 
            this.layoutItemProgressCamSearch.Control = this.progressSearchCams;
            this.layoutItemProgressCamSearch.Location = new System.Drawing.Point(108, 209);
            this.layoutItemProgressCamSearch.MinSize = new System.Drawing.Size(54, 20);
            this.layoutItemProgressCamSearch.Name = "layoutItemProgressCamSearch";
            this.layoutItemProgressCamSearch.Size = new System.Drawing.Size(664, 26);
            this.layoutItemProgressCamSearch.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutItemProgressCamSearch.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemProgressCamSearch.TextVisible = false;
            // 
            // layoutControlItem23
            // 
            this.layoutControlItem23.Control = this.btnDiscoverCams;
            this.layoutControlItem23.Location = new System.Drawing.Point(0, 209);
            this.layoutControlItem23.Name = "layoutControlItem23";
            this.layoutControlItem23.Size = new System.Drawing.Size(108, 26);
            this.layoutControlItem23.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem23.TextVisible = false;
            // 
            // layoutControlItem24
            // 
            this.layoutControlItem24.Control = this.labelControl2;
            this.layoutControlItem24.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem24.Name = "layoutControlItem24";
            this.layoutControlItem24.Size = new System.Drawing.Size(772, 17);
            this.layoutControlItem24.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem24.TextVisible = false;
            // 
            // layoutItemControlError
            // 
            this.layoutItemControlError.Control = this.lblError;
            this.layoutItemControlError.Location = new System.Drawing.Point(0, 192);
            this.layoutItemControlError.Name = "layoutItemControlError";
            this.layoutItemControlError.Size = new System.Drawing.Size(772, 17);
            this.layoutItemControlError.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemControlError.TextVisible = false;
            this.layoutItemControlError.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // layoutgroupCamera
            // 
            this.layoutgroupCamera.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutgroupCamera.GroupBordersVisible = false;
            this.layoutgroupCamera.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem21});
            this.layoutgroupCamera.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutgroupCamera.Location = new System.Drawing.Point(0, 0);
            this.layoutgroupCamera.Name = "Root";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.Absolute;
            columnDefinition1.Width = 327D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 776D;
            this.layoutgroupCamera.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2});
            rowDefinition1.Height = 237D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutgroupCamera.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1});
            this.layoutgroupCamera.Size = new System.Drawing.Size(1123, 257);
            this.layoutgroupCamera.TextVisible = false;
            // 
            // layoutControlItem21
            // 
            this.layoutControlItem21.Control = this.layoutControlDiscoverCams;
            this.layoutControlItem21.Location = new System.Drawing.Point(327, 0);
            this.layoutControlItem21.Name = "layoutControlItem21";
            this.layoutControlItem21.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem21.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 0);
            this.layoutControlItem21.Size = new System.Drawing.Size(776, 237);
            this.layoutControlItem21.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem21.TextVisible = false;
            // 
            // contentContainerVideoEncoder
            // 
            this.contentContainerVideoEncoder.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerVideoEncoder.Appearance.BackColor")));
            this.contentContainerVideoEncoder.Appearance.Options.UseBackColor = true;
            this.contentContainerVideoEncoder.Controls.Add(this.layoutEncConfig);
            this.contentContainerVideoEncoder.Name = "contentContainerVideoEncoder";
            resources.ApplyResources(this.contentContainerVideoEncoder, "contentContainerVideoEncoder");
            // 
            // layoutEncConfig
            // 
            this.layoutEncConfig.AllowCustomization = false;
            this.layoutEncConfig.Controls.Add(this.lbEncType);
            this.layoutEncConfig.Controls.Add(this.cbEncType);
            resources.ApplyResources(this.layoutEncConfig, "layoutEncConfig");
            this.layoutEncConfig.Name = "layoutEncConfig";
            this.layoutEncConfig.Root = this.layoutControlGroup1;
            // 
            // lbEncType
            // 
            resources.ApplyResources(this.lbEncType, "lbEncType");
            this.lbEncType.Name = "lbEncType";
            this.lbEncType.StyleController = this.layoutEncConfig;
            // 
            // cbEncType
            // 
            resources.ApplyResources(this.cbEncType, "cbEncType");
            this.cbEncType.Name = "cbEncType";
            this.cbEncType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbEncType.Properties.Buttons"))))});
            this.cbEncType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbEncType.StyleController = this.layoutEncConfig;
            this.cbEncType.SelectedValueChanged += new System.EventHandler(this.cbEncType_SelectedValueChanged);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3,
            this.layoutControlItem2});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            columnDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition3.Width = 72D;
            columnDefinition4.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition4.Width = 1031D;
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition3,
            columnDefinition4});
            rowDefinition2.Height = 24D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition3.Height = 353D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition2,
            rowDefinition3});
            this.layoutControlGroup1.Size = new System.Drawing.Size(1123, 397);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.lbEncType;
            this.layoutControlItem3.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(72, 24);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            this.layoutControlItem3.TrimClientAreaToControl = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.cbEncType;
            this.layoutControlItem2.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem2.Location = new System.Drawing.Point(72, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem2.Size = new System.Drawing.Size(1031, 24);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            this.layoutControlItem2.TrimClientAreaToControl = false;
            // 
            // group
            // 
            this.group.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.elementCamera,
            this.elementEncoder});
            this.group.Expanded = true;
            this.group.HeaderVisible = false;
            this.group.Name = "group";
            resources.ApplyResources(this.group, "group");
            // 
            // elementCamera
            // 
            this.elementCamera.ContentContainer = this.contentContainerCamera;
            this.elementCamera.Expanded = true;
            this.elementCamera.Name = "elementCamera";
            this.elementCamera.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.elementCamera, "elementCamera");
            // 
            // elementEncoder
            // 
            this.elementEncoder.ContentContainer = this.contentContainerVideoEncoder;
            this.elementEncoder.Expanded = true;
            this.elementEncoder.Name = "elementEncoder";
            this.elementEncoder.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.elementEncoder, "elementEncoder");
            // 
            // GigEVisionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.accordioncontrol);
            this.Name = "GigEVisionControl";
            ((System.ComponentModel.ISupportInitialize)(this.accordioncontrol)).EndInit();
            this.accordioncontrol.ResumeLayout(false);
            this.contentContainerCamera.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutCamera)).EndInit();
            this.layoutCamera.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlDiscoverCams)).EndInit();
            this.layoutControlDiscoverCams.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridDiscoveredCams)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridviewDiscoverCams)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemProgressCamSearch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem23)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem24)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemControlError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroupCamera)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem21)).EndInit();
            this.contentContainerVideoEncoder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutEncConfig)).EndInit();
            this.layoutEncConfig.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbEncType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
