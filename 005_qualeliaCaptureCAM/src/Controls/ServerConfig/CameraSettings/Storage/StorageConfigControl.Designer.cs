using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage
{
    partial class StorageConfigControl
    {
        private IContainer components;
        private AccordionControl accordeon;
        private AccordionContentContainer contentcontainerVideoStorageLocation;
        private AccordionControlElement accordeongroup;
        private AccordionControlElement accordeonelementStorageLocation;
        private ImageCollection icRadioButtons;
        private LabelControl lblDeleteOldVideoDescr;
        private CheckEdit chkDeleteOldVideo;
        private LabelControl labelControl2;
        private LabelControl lblVolPctDescr;
        private SpinEdit seVolume;
        private SpinEdit seDeleteOldDays;
        private SpinEdit seFileSize;
        private SpinEdit seProtected;
        private AccordionContentContainer contentContainerVideoSettings;
        private AccordionControlElement accordeonelementStorageSettings;
        private LookUpEditEx cbProtectedUnit;
        private LookUpEditEx cbVolumeUnit;
        private StorageBarControl barProtected;
        private StorageBarControl barTotal;
        private AccordionContentContainer contentContainerDisabled;
        private AccordionControlElement accordeonelementStorageDisabled;
        private LabelControl lblStorageDisabled;
        private LayoutControl layoutStorageCounters;
        private LayoutControlGroup layoutControlGroup4;
        private LayoutControlGroup layoutGroupAllocated;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem5;
        private LayoutControlItem layoutControlItem4;
        private LayoutControlItem layoutControlItem12;
        private EmptySpaceItem emptySpaceItem7;
        private LayoutControlGroup layoutGroupProtected;
        private LayoutControlItem layoutControlItem2;
        private LayoutControlItem layoutControlItem8;
        private LayoutControlItem layoutControlItem6;
        private LayoutControlItem layoutControlItem11;
        private EmptySpaceItem emptySpaceItem2;
        private LayoutControlGroup layoutControlGroup1;
        private LabelControl lblFileSizeCaption;
        private LayoutControlGroup layoutGroupFile;
        private LayoutControlItem layoutItemCaption;
        private LayoutControlItem layoutControlItem9;
        private EmptySpaceItem emptySpaceItem3;
        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem10;
        private LayoutControlItem layoutControlItem7;
        private EmptySpaceItem emptySpaceItem4;
        private EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.SimpleButton btnApplyToAllCams;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemBtnApply;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraEditors.CheckEdit chkCreateDirForCam;
        private DevExpress.XtraLayout.LayoutControl layoutStorageLocation;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemCreateDir;
        private DevExpress.XtraEditors.SimpleButton btnReinitStorage;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemBtnReinit;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (config != null)
                    config.PropertyChanged -= config_OnPropertyChanged;
                barTotal.OnStorageBarResized -= OnStorageTotalDiskBarsResized;
                barProtected.OnStorageBarResized -= OnStorageProtectedDiskBarsResized;
                contentcontainerVideoStorageLocation.Controls.Clear();
                if (serverFolderBrowser != null)
                {
                    chkCreateDirForCam.DataBindings.Clear();
                    serverFolderBrowser.PropertyChanged -= ServerFolderBrowser_PropertyChanged;
                    serverFolderBrowser.Dispose();
                }
                serverFolderBrowser = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StorageConfigControl));
            this.accordeon = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.contentcontainerVideoStorageLocation = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.layoutStorageLocation = new DevExpress.XtraLayout.LayoutControl();
            this.chkCreateDirForCam = new DevExpress.XtraEditors.CheckEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutItemCreateDir = new DevExpress.XtraLayout.LayoutControlItem();
            this.contentContainerVideoSettings = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.layoutStorageCounters = new DevExpress.XtraLayout.LayoutControl();
            this.btnReinitStorage = new DevExpress.XtraEditors.SimpleButton();
            this.btnApplyToAllCams = new DevExpress.XtraEditors.SimpleButton();
            this.lblFileSizeCaption = new DevExpress.XtraEditors.LabelControl();
            this.seFileSize = new DevExpress.XtraEditors.SpinEdit();
            this.seDeleteOldDays = new DevExpress.XtraEditors.SpinEdit();
            this.lblDeleteOldVideoDescr = new DevExpress.XtraEditors.LabelControl();
            this.chkDeleteOldVideo = new DevExpress.XtraEditors.CheckEdit();
            this.barProtected = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage.StorageBarControl();
            this.barTotal = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage.StorageBarControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.cbProtectedUnit = new qualelia.CaptureCAM.Controls.General.LookUpEditEx();
            this.seVolume = new DevExpress.XtraEditors.SpinEdit();
            this.seProtected = new DevExpress.XtraEditors.SpinEdit();
            this.lblVolPctDescr = new DevExpress.XtraEditors.LabelControl();
            this.cbVolumeUnit = new qualelia.CaptureCAM.Controls.General.LookUpEditEx();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutGroupAllocated = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutGroupProtected = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutGroupFile = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutItemCaption = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutItemBtnApply = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutItemBtnReinit = new DevExpress.XtraLayout.LayoutControlItem();
            this.contentContainerDisabled = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            this.lblStorageDisabled = new DevExpress.XtraEditors.LabelControl();
            this.accordeongroup = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordeonelementStorageDisabled = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordeonelementStorageLocation = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordeonelementStorageSettings = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.icRadioButtons = new DevExpress.Utils.ImageCollection(this.components);
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            ((System.ComponentModel.ISupportInitialize)(this.accordeon)).BeginInit();
            this.accordeon.SuspendLayout();
            this.contentcontainerVideoStorageLocation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutStorageLocation)).BeginInit();
            this.layoutStorageLocation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCreateDirForCam.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemCreateDir)).BeginInit();
            this.contentContainerVideoSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutStorageCounters)).BeginInit();
            this.layoutStorageCounters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.seFileSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seDeleteOldDays.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeleteOldVideo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProtectedUnit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seVolume.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seProtected.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbVolumeUnit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupAllocated)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupProtected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupFile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBtnApply)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBtnReinit)).BeginInit();
            this.contentContainerDisabled.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icRadioButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            this.SuspendLayout();
            // 
            // accordeon
            // 
            this.accordeon.Controls.Add(this.contentcontainerVideoStorageLocation);
            this.accordeon.Controls.Add(this.contentContainerVideoSettings);
            this.accordeon.Controls.Add(this.contentContainerDisabled);
            resources.ApplyResources(this.accordeon, "accordeon");
            this.accordeon.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordeongroup});
            this.accordeon.ExpandElementMode = DevExpress.XtraBars.Navigation.ExpandElementMode.Multiple;
            this.accordeon.Name = "accordeon";
            this.accordeon.ScrollBarMode = DevExpress.XtraBars.Navigation.ScrollBarMode.Touch;
            // 
            // contentcontainerVideoStorageLocation
            // 
            this.contentcontainerVideoStorageLocation.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentcontainerVideoStorageLocation.Appearance.BackColor")));
            this.contentcontainerVideoStorageLocation.Appearance.Options.UseBackColor = true;
            this.contentcontainerVideoStorageLocation.Controls.Add(this.layoutStorageLocation);
            this.contentcontainerVideoStorageLocation.Name = "contentcontainerVideoStorageLocation";
            resources.ApplyResources(this.contentcontainerVideoStorageLocation, "contentcontainerVideoStorageLocation");
            // 
            // layoutStorageLocation
            // 
            this.layoutStorageLocation.AllowCustomization = false;
            resources.ApplyResources(this.layoutStorageLocation, "layoutStorageLocation");
            this.layoutStorageLocation.Controls.Add(this.chkCreateDirForCam);
            this.layoutStorageLocation.Name = "layoutStorageLocation";
            this.layoutStorageLocation.Root = this.layoutControlGroup2;
            // 
            // chkCreateDirForCam
            // 
            this.chkCreateDirForCam.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.chkCreateDirForCam, "chkCreateDirForCam");
            this.chkCreateDirForCam.Name = "chkCreateDirForCam";
            this.chkCreateDirForCam.Properties.Caption = resources.GetString("chkCreateDirForCam.Properties.Caption");
            this.chkCreateDirForCam.Properties.HotTrackWhenReadOnly = false;
            this.chkCreateDirForCam.StyleController = this.layoutStorageLocation;
            this.chkCreateDirForCam.CheckedChanged += new System.EventHandler(this.chkCreateDirForCam_CheckedChanged);
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutItemCreateDir});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(299, 96);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutItemCreateDir
            // 
            this.layoutItemCreateDir.Control = this.chkCreateDirForCam;
            this.layoutItemCreateDir.Location = new System.Drawing.Point(0, 0);
            this.layoutItemCreateDir.Name = "layoutItemCreateDir";
            this.layoutItemCreateDir.Size = new System.Drawing.Size(279, 76);
            this.layoutItemCreateDir.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemCreateDir.TextVisible = false;
            // 
            // contentContainerVideoSettings
            // 
            this.contentContainerVideoSettings.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerVideoSettings.Appearance.BackColor")));
            this.contentContainerVideoSettings.Appearance.Options.UseBackColor = true;
            this.contentContainerVideoSettings.Controls.Add(this.layoutStorageCounters);
            this.contentContainerVideoSettings.Name = "contentContainerVideoSettings";
            resources.ApplyResources(this.contentContainerVideoSettings, "contentContainerVideoSettings");
            // 
            // layoutStorageCounters
            // 
            this.layoutStorageCounters.AllowCustomization = false;
            this.layoutStorageCounters.Controls.Add(this.btnReinitStorage);
            this.layoutStorageCounters.Controls.Add(this.btnApplyToAllCams);
            this.layoutStorageCounters.Controls.Add(this.lblFileSizeCaption);
            this.layoutStorageCounters.Controls.Add(this.seFileSize);
            this.layoutStorageCounters.Controls.Add(this.seDeleteOldDays);
            this.layoutStorageCounters.Controls.Add(this.lblDeleteOldVideoDescr);
            this.layoutStorageCounters.Controls.Add(this.chkDeleteOldVideo);
            this.layoutStorageCounters.Controls.Add(this.barProtected);
            this.layoutStorageCounters.Controls.Add(this.barTotal);
            this.layoutStorageCounters.Controls.Add(this.labelControl2);
            this.layoutStorageCounters.Controls.Add(this.cbProtectedUnit);
            this.layoutStorageCounters.Controls.Add(this.seVolume);
            this.layoutStorageCounters.Controls.Add(this.seProtected);
            this.layoutStorageCounters.Controls.Add(this.lblVolPctDescr);
            this.layoutStorageCounters.Controls.Add(this.cbVolumeUnit);
            resources.ApplyResources(this.layoutStorageCounters, "layoutStorageCounters");
            this.layoutStorageCounters.Name = "layoutStorageCounters";
            this.layoutStorageCounters.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(990, 147, 250, 350);
            this.layoutStorageCounters.Root = this.layoutControlGroup4;
            // 
            // btnReinitStorage
            // 
            this.btnReinitStorage.AutoWidthInLayoutControl = true;
            this.btnReinitStorage.Image = global::qualelia.CaptureCAM.Properties.Resources.arrow_circle2_update_16;
            resources.ApplyResources(this.btnReinitStorage, "btnReinitStorage");
            this.btnReinitStorage.Name = "btnReinitStorage";
            this.btnReinitStorage.StyleController = this.layoutStorageCounters;
            this.btnReinitStorage.Click += new System.EventHandler(this.btnReinitStorage_Click);
            // 
            // btnApplyToAllCams
            // 
            this.btnApplyToAllCams.AutoWidthInLayoutControl = true;
            this.btnApplyToAllCams.Image = global::qualelia.CaptureCAM.Properties.Resources.ApplyStorageAllCams_16;
            resources.ApplyResources(this.btnApplyToAllCams, "btnApplyToAllCams");
            this.btnApplyToAllCams.Name = "btnApplyToAllCams";
            this.btnApplyToAllCams.StyleController = this.layoutStorageCounters;
            this.btnApplyToAllCams.Click += new System.EventHandler(this.btnApplyToAllCams_Click);
            // 
            // lblFileSizeCaption
            // 
            resources.ApplyResources(this.lblFileSizeCaption, "lblFileSizeCaption");
            this.lblFileSizeCaption.Name = "lblFileSizeCaption";
            this.lblFileSizeCaption.StyleController = this.layoutStorageCounters;
            // 
            // seFileSize
            // 
            resources.ApplyResources(this.seFileSize, "seFileSize");
            this.seFileSize.Name = "seFileSize";
            this.seFileSize.Properties.Appearance.Options.UseTextOptions = true;
            this.seFileSize.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seFileSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seFileSize.Properties.Buttons"))))});
            this.seFileSize.Properties.Increment = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this.seFileSize.Properties.IsFloatValue = false;
            this.seFileSize.Properties.Mask.EditMask = resources.GetString("seFileSize.Properties.Mask.EditMask");
            this.seFileSize.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seFileSize.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seFileSize.Properties.MaxValue = new decimal(new int[] {
            20480,
            0,
            0,
            0});
            this.seFileSize.Properties.MinValue = new decimal(new int[] {
            512,
            0,
            0,
            0});
            this.seFileSize.StyleController = this.layoutStorageCounters;
            // 
            // seDeleteOldDays
            // 
            resources.ApplyResources(this.seDeleteOldDays, "seDeleteOldDays");
            this.seDeleteOldDays.Name = "seDeleteOldDays";
            this.seDeleteOldDays.Properties.Appearance.Options.UseTextOptions = true;
            this.seDeleteOldDays.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seDeleteOldDays.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seDeleteOldDays.Properties.Buttons"))))});
            this.seDeleteOldDays.Properties.IsFloatValue = false;
            this.seDeleteOldDays.Properties.Mask.EditMask = resources.GetString("seDeleteOldDays.Properties.Mask.EditMask");
            this.seDeleteOldDays.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seDeleteOldDays.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seDeleteOldDays.Properties.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.seDeleteOldDays.Properties.MinValue = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.seDeleteOldDays.StyleController = this.layoutStorageCounters;
            // 
            // lblDeleteOldVideoDescr
            // 
            resources.ApplyResources(this.lblDeleteOldVideoDescr, "lblDeleteOldVideoDescr");
            this.lblDeleteOldVideoDescr.Name = "lblDeleteOldVideoDescr";
            this.lblDeleteOldVideoDescr.StyleController = this.layoutStorageCounters;
            // 
            // chkDeleteOldVideo
            // 
            this.chkDeleteOldVideo.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.chkDeleteOldVideo, "chkDeleteOldVideo");
            this.chkDeleteOldVideo.Name = "chkDeleteOldVideo";
            this.chkDeleteOldVideo.Properties.Caption = resources.GetString("chkDeleteOldVideo.Properties.Caption");
            this.chkDeleteOldVideo.Properties.HotTrackWhenReadOnly = false;
            this.chkDeleteOldVideo.StyleController = this.layoutStorageCounters;
            // 
            // barProtected
            // 
            this.barProtected.ErrorMessage = "";
            this.barProtected.IsLoading = true;
            resources.ApplyResources(this.barProtected, "barProtected");
            this.barProtected.Name = "barProtected";
            this.barProtected.ProgressDescription = "Loading ...";
            this.barProtected.ProgressText = "Please Wait";
            this.barProtected.ReadOnly = false;
            // 
            // barTotal
            // 
            this.barTotal.ErrorMessage = "";
            this.barTotal.IsLoading = true;
            resources.ApplyResources(this.barTotal, "barTotal");
            this.barTotal.Name = "barTotal";
            this.barTotal.ProgressDescription = "Loading ...";
            this.barTotal.ProgressText = "Please Wait";
            this.barTotal.ReadOnly = false;
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.StyleController = this.layoutStorageCounters;
            // 
            // cbProtectedUnit
            // 
            resources.ApplyResources(this.cbProtectedUnit, "cbProtectedUnit");
            this.cbProtectedUnit.Name = "cbProtectedUnit";
            this.cbProtectedUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbProtectedUnit.Properties.Buttons"))))});
            this.cbProtectedUnit.Properties.NullText = resources.GetString("cbProtectedUnit.Properties.NullText");
            this.cbProtectedUnit.Properties.ShowHeader = false;
            this.cbProtectedUnit.Properties.EditValueChanged += new System.EventHandler(this.cbUnit_Properties_EditValueChanged);
            this.cbProtectedUnit.StyleController = this.layoutStorageCounters;
            // 
            // seVolume
            // 
            resources.ApplyResources(this.seVolume, "seVolume");
            this.seVolume.Name = "seVolume";
            this.seVolume.Properties.Appearance.Options.UseTextOptions = true;
            this.seVolume.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seVolume.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seVolume.Properties.Buttons"))))});
            this.seVolume.Properties.Mask.EditMask = resources.GetString("seVolume.Properties.Mask.EditMask");
            this.seVolume.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seVolume.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seVolume.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.seVolume.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seVolume.StyleController = this.layoutStorageCounters;
            // 
            // seProtected
            // 
            resources.ApplyResources(this.seProtected, "seProtected");
            this.seProtected.Name = "seProtected";
            this.seProtected.Properties.Appearance.Options.UseTextOptions = true;
            this.seProtected.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seProtected.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("seProtected.Properties.Buttons"))))});
            this.seProtected.Properties.Mask.EditMask = resources.GetString("seProtected.Properties.Mask.EditMask");
            this.seProtected.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("seProtected.Properties.Mask.UseMaskAsDisplayFormat")));
            this.seProtected.Properties.MaxValue = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.seProtected.StyleController = this.layoutStorageCounters;
            // 
            // lblVolPctDescr
            // 
            resources.ApplyResources(this.lblVolPctDescr, "lblVolPctDescr");
            this.lblVolPctDescr.Name = "lblVolPctDescr";
            this.lblVolPctDescr.StyleController = this.layoutStorageCounters;
            // 
            // cbVolumeUnit
            // 
            resources.ApplyResources(this.cbVolumeUnit, "cbVolumeUnit");
            this.cbVolumeUnit.Name = "cbVolumeUnit";
            this.cbVolumeUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbVolumeUnit.Properties.Buttons"))))});
            this.cbVolumeUnit.Properties.NullText = resources.GetString("cbVolumeUnit.Properties.NullText");
            this.cbVolumeUnit.Properties.ShowHeader = false;
            this.cbVolumeUnit.Properties.EditValueChanged += new System.EventHandler(this.cbUnit_Properties_EditValueChanged);
            this.cbVolumeUnit.StyleController = this.layoutStorageCounters;
            // 
            // layoutControlGroup4
            // 
            this.layoutControlGroup4.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup4.GroupBordersVisible = false;
            this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutGroupAllocated,
            this.layoutGroupProtected,
            this.layoutGroupFile,
            this.emptySpaceItem1,
            this.layoutItemBtnApply,
            this.emptySpaceItem5,
            this.layoutItemBtnReinit});
            this.layoutControlGroup4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup4.Name = "Root";
            this.layoutControlGroup4.Size = new System.Drawing.Size(930, 414);
            this.layoutControlGroup4.TextVisible = false;
            // 
            // layoutGroupAllocated
            // 
            this.layoutGroupAllocated.ExpandButtonVisible = true;
            this.layoutGroupAllocated.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem5,
            this.layoutControlItem4,
            this.layoutControlItem12,
            this.emptySpaceItem7});
            this.layoutGroupAllocated.Location = new System.Drawing.Point(0, 0);
            this.layoutGroupAllocated.Name = "layoutGroupAllocated";
            this.layoutGroupAllocated.Size = new System.Drawing.Size(910, 105);
            resources.ApplyResources(this.layoutGroupAllocated, "layoutGroupAllocated");
            this.layoutGroupAllocated.TextLocation = DevExpress.Utils.Locations.Default;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.seVolume;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(90, 24);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.cbVolumeUnit;
            this.layoutControlItem5.Location = new System.Drawing.Point(90, 0);
            this.layoutControlItem5.MaxSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem5.MinSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(90, 24);
            this.layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.lblVolPctDescr;
            this.layoutControlItem4.Location = new System.Drawing.Point(180, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem4.Size = new System.Drawing.Size(99, 24);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.barTotal;
            this.layoutControlItem12.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem12.MaxSize = new System.Drawing.Size(0, 39);
            this.layoutControlItem12.MinSize = new System.Drawing.Size(5, 39);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(886, 39);
            this.layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem12.TextVisible = false;
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new System.Drawing.Point(279, 0);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(607, 24);
            this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutGroupProtected
            // 
            this.layoutGroupProtected.ExpandButtonVisible = true;
            this.layoutGroupProtected.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem8,
            this.layoutControlItem6,
            this.layoutControlItem11,
            this.emptySpaceItem2});
            this.layoutGroupProtected.Location = new System.Drawing.Point(0, 105);
            this.layoutGroupProtected.Name = "layoutGroupProtected";
            this.layoutGroupProtected.Size = new System.Drawing.Size(910, 105);
            resources.ApplyResources(this.layoutGroupProtected, "layoutGroupProtected");
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.seProtected;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.MaxSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(90, 24);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.cbProtectedUnit;
            this.layoutControlItem8.Location = new System.Drawing.Point(90, 0);
            this.layoutControlItem8.MaxSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem8.MinSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Size = new System.Drawing.Size(90, 24);
            this.layoutControlItem8.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.labelControl2;
            this.layoutControlItem6.Location = new System.Drawing.Point(180, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem6.Size = new System.Drawing.Size(120, 24);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.barProtected;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem11.MaxSize = new System.Drawing.Size(0, 39);
            this.layoutControlItem11.MinSize = new System.Drawing.Size(5, 39);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(886, 39);
            this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(300, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(586, 24);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutGroupFile
            // 
            this.layoutGroupFile.ExpandButtonVisible = true;
            this.layoutGroupFile.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutItemCaption,
            this.layoutControlItem9,
            this.emptySpaceItem3,
            this.layoutControlItem3,
            this.layoutControlItem10,
            this.layoutControlItem7,
            this.emptySpaceItem4});
            this.layoutGroupFile.Location = new System.Drawing.Point(0, 210);
            this.layoutGroupFile.Name = "layoutGroupFile";
            this.layoutGroupFile.Size = new System.Drawing.Size(910, 90);
            resources.ApplyResources(this.layoutGroupFile, "layoutGroupFile");
            // 
            // layoutItemCaption
            // 
            this.layoutItemCaption.Control = this.lblFileSizeCaption;
            this.layoutItemCaption.Location = new System.Drawing.Point(0, 0);
            this.layoutItemCaption.Name = "layoutItemCaption";
            this.layoutItemCaption.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 6);
            this.layoutItemCaption.Size = new System.Drawing.Size(103, 24);
            this.layoutItemCaption.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemCaption.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.seFileSize;
            this.layoutControlItem9.Location = new System.Drawing.Point(103, 0);
            this.layoutControlItem9.MaxSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem9.MinSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Size = new System.Drawing.Size(90, 24);
            this.layoutControlItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem9.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(193, 0);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(693, 24);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.chkDeleteOldVideo;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(103, 24);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.seDeleteOldDays;
            this.layoutControlItem10.Location = new System.Drawing.Point(103, 24);
            this.layoutControlItem10.MaxSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem10.MinSize = new System.Drawing.Size(90, 24);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(90, 24);
            this.layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.lblDeleteOldVideoDescr;
            this.layoutControlItem7.Location = new System.Drawing.Point(193, 24);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem7.Size = new System.Drawing.Size(343, 24);
            this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(536, 24);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(350, 24);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 326);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(910, 68);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutItemBtnApply
            // 
            this.layoutItemBtnApply.Control = this.btnApplyToAllCams;
            this.layoutItemBtnApply.Location = new System.Drawing.Point(660, 300);
            this.layoutItemBtnApply.Name = "layoutItemBtnApply";
            this.layoutItemBtnApply.Size = new System.Drawing.Size(128, 26);
            this.layoutItemBtnApply.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemBtnApply.TextVisible = false;
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(0, 300);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(660, 26);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutItemBtnReinit
            // 
            this.layoutItemBtnReinit.Control = this.btnReinitStorage;
            this.layoutItemBtnReinit.Location = new System.Drawing.Point(788, 300);
            this.layoutItemBtnReinit.Name = "layoutItemBtnReinit";
            this.layoutItemBtnReinit.Size = new System.Drawing.Size(122, 26);
            this.layoutItemBtnReinit.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemBtnReinit.TextVisible = false;
            // 
            // contentContainerDisabled
            // 
            this.contentContainerDisabled.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerDisabled.Appearance.BackColor")));
            this.contentContainerDisabled.Appearance.Options.UseBackColor = true;
            this.contentContainerDisabled.Controls.Add(this.lblStorageDisabled);
            resources.ApplyResources(this.contentContainerDisabled, "contentContainerDisabled");
            this.contentContainerDisabled.Name = "contentContainerDisabled";
            // 
            // lblStorageDisabled
            // 
            this.lblStorageDisabled.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblStorageDisabled.Appearance.Font")));
            this.lblStorageDisabled.Appearance.Image = global::qualelia.CaptureCAM.Properties.Resources.sign_warning_yellow_32;
            this.lblStorageDisabled.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblStorageDisabled.Appearance.Options.UseFont = true;
            this.lblStorageDisabled.Appearance.Options.UseImage = true;
            this.lblStorageDisabled.Appearance.Options.UseImageAlign = true;
            resources.ApplyResources(this.lblStorageDisabled, "lblStorageDisabled");
            this.lblStorageDisabled.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.lblStorageDisabled.Name = "lblStorageDisabled";
            // 
            // accordeongroup
            // 
            this.accordeongroup.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordeonelementStorageDisabled,
            this.accordeonelementStorageLocation,
            this.accordeonelementStorageSettings});
            this.accordeongroup.Expanded = true;
            this.accordeongroup.HeaderVisible = false;
            this.accordeongroup.Name = "accordeongroup";
            resources.ApplyResources(this.accordeongroup, "accordeongroup");
            // 
            // accordeonelementStorageDisabled
            // 
            this.accordeonelementStorageDisabled.ContentContainer = this.contentContainerDisabled;
            this.accordeonelementStorageDisabled.Expanded = true;
            this.accordeonelementStorageDisabled.HeaderVisible = false;
            this.accordeonelementStorageDisabled.Name = "accordeonelementStorageDisabled";
            this.accordeonelementStorageDisabled.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.accordeonelementStorageDisabled, "accordeonelementStorageDisabled");
            // 
            // accordeonelementStorageLocation
            // 
            this.accordeonelementStorageLocation.ContentContainer = this.contentcontainerVideoStorageLocation;
            this.accordeonelementStorageLocation.Expanded = true;
            this.accordeonelementStorageLocation.Name = "accordeonelementStorageLocation";
            this.accordeonelementStorageLocation.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.accordeonelementStorageLocation, "accordeonelementStorageLocation");
            // 
            // accordeonelementStorageSettings
            // 
            this.accordeonelementStorageSettings.ContentContainer = this.contentContainerVideoSettings;
            this.accordeonelementStorageSettings.Expanded = true;
            this.accordeonelementStorageSettings.Name = "accordeonelementStorageSettings";
            this.accordeonelementStorageSettings.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(this.accordeonelementStorageSettings, "accordeonelementStorageSettings");
            // 
            // icRadioButtons
            // 
            this.icRadioButtons.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icRadioButtons.ImageStream")));
            this.icRadioButtons.Images.SetKeyName(0, "RadioUnChecked_16x16.png");
            this.icRadioButtons.Images.SetKeyName(1, "RadioChecked_16x16.png");
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 242);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(891, 66);
            // 
            // StorageConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.accordeon);
            this.Name = "StorageConfigControl";
            ((System.ComponentModel.ISupportInitialize)(this.accordeon)).EndInit();
            this.accordeon.ResumeLayout(false);
            this.contentcontainerVideoStorageLocation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutStorageLocation)).EndInit();
            this.layoutStorageLocation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkCreateDirForCam.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemCreateDir)).EndInit();
            this.contentContainerVideoSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutStorageCounters)).EndInit();
            this.layoutStorageCounters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.seFileSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seDeleteOldDays.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeleteOldVideo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProtectedUnit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seVolume.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seProtected.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbVolumeUnit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupAllocated)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupProtected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupFile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBtnApply)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemBtnReinit)).EndInit();
            this.contentContainerDisabled.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.icRadioButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public static double[] MinMaxVolPct = {1, 100};
        public static double[] MinMaxProtPct = {0, 90};

        public static int[] MinMaxFileSize = {512, 20480};
        public static int[] MinMaxMaxDays = {1, 9999};
    }
}
