/*
 * Hosts the eBUS settings for a GigE Vision camera source: MAC address, data format file, frame
 * timeout and file host, plus a button that opens the GenICam property dialog. The constructor
 * builds the controls, applies the spin limits and browse button, then binds every editor to the
 * GigeVisionSource and the server view model. The MAC address goes through two hops: the text box
 * updates this control's MACAddressString, and a second binding carries that value on to the
 * source's MacAddress. The settings button loads the device and stream, shows the dialog, releases
 * them and then reloads the encoder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE
{
    /// <summary>
    /// Throws if the source or its parent view models are missing. InitializeComponent has to run
    /// before InitControls and InitBindings because both use the controls it creates.
    /// </summary>
    public class GigEeBUSSettings : BaseQualeliaDxControl, IGigESettingsControl, INotifyPropertyChanged
    {

        private readonly GigeVisionSource _config;
        private readonly ServerConfigViewmodel _serverVm;
        private Binding bindingMacAddress;
        private bool suppressMacAddressBinding = false;

        /// <summary>
        /// Follows the source's ReadOnly through a one-way binding. The setter acts only on a real
        /// change and then enables or disables the browse button.
        /// </summary>
        public bool InternalReadOnly
        {
            get { return bReadOnly; }
            set
            {
                if (bReadOnly == value)
                    return;
                bReadOnly = value;
                SwitchReadOnlyMode(bReadOnly);
            }
        }

        public GigEeBUSSettings(GigeVisionSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced GigeVisionSource passed");
            if (vm.CamConfigVm == null || vm.CamConfigVm.ServerConfigVm == null)
                throw new Exception("Unreferenced parents passed");
            _config = vm;
            _serverVm = vm.CamConfigVm.ServerConfigVm;
            bReadOnly = false;
            InitializeComponent();
            InitControls();
            InitBindings();
        }

        private void InitControls()
        {
            // Replaces the designer's spin range with the source's limits: index 0 is the minimum
            // and index 1 is the maximum.
            seTimeout.Properties.MinValue = (decimal)GigeVisionSource.TimeoutLimits[0];
            seTimeout.Properties.MaxValue = (decimal)GigeVisionSource.TimeoutLimits[1];
            var image = qualelia.CaptureCAM.Properties.Resources.folder_open_16;
            txtBrowserLocal.Properties.Buttons.AddRange(new[]{
                new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleLeft, image,
                    new DevExpress.Utils.KeyShortcut(Keys.None), new DevExpress.Utils.SerializableAppearanceObject(), "", null, null, true),
            });
            // The glyph button added above is the only one on txtBrowserLocal, so
            // SwitchReadOnlyMode can address it as Buttons[0].
            txtBrowserLocal.ButtonClick += OnTxtDigitizerButtonClicked;
        }

        private void InitBindings()
        {
            layoutSettings.UseLocalBindingContext = true;

            // Every keystroke in txtMAC updates MACAddressString, but the value reaches the
            // source's MacAddress only on validation or through WriteValue in
            // MACAddressStringIsValid.
            txtMAC.DataBindings.Add("Text", this, MACAddressStringPropName, false, DataSourceUpdateMode.OnPropertyChanged);
            bindingMacAddress = new Binding(MACAddressStringPropName, _config, "MacAddress", true, DataSourceUpdateMode.OnValidation);
            bindingMacAddress.FormattingEnabled = true; // Mono's Binding constructor drops formattingEnabled (the address was shown and parsed as a plain number)
            this.DataBindings.Add(bindingMacAddress);

            txtBrowserLocal.DataBindings.Add("Text", _config, "LoadDataFormat", false, DataSourceUpdateMode.OnValidation);

            seTimeout.DataBindings.Add("Value", _config, "FrameTimeout", false, DataSourceUpdateMode.OnPropertyChanged);
            // Enabled is one-way, so clearing the check box greys out the timeout value without
            // pushing anything back to the source.
            seTimeout.DataBindings.Add("Enabled", _config, "WithTimeout", false, DataSourceUpdateMode.Never);
            ckTimeout.DataBindings.Add("Checked", _config, "WithTimeout", false, DataSourceUpdateMode.OnPropertyChanged);

            // Formatting is on here so the installed flag can be converted to the layout item's
            // Visibility. The item starts hidden in the designer.
            layoutControlSettings.DataBindings.Add("Visibility", _serverVm, "GigEeBUSInstalled", true, DataSourceUpdateMode.Never);

            rgHost.DataBindings.Add("EditValue", _config, "DcfFileHostIsLocal", false, DataSourceUpdateMode.OnPropertyChanged);
            // The host choice row is hidden by default and appears only when the source reports
            // that the file host can be remote.
            layoutItemHost.DataBindings.Add("Visibility", _config, "DcfFileHostCanBeRemote", true, DataSourceUpdateMode.Never);
            lblBrowser.DataBindings.Add("Text", _config, "DcfFileHost", false, DataSourceUpdateMode.Never);

            DataBindings.Add("InternalReadOnly", _config, "ReadOnly", false, DataSourceUpdateMode.Never);

            _config.BindEditMode(txtMAC, txtBrowserLocal, seTimeout, ckTimeout, rgHost);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                txtBrowserLocal.ButtonClick -= OnTxtDigitizerButtonClicked;
                // Releases a property dialog that may still be held from the settings button.
                if (props != null)
                {
                    props.Dispose();
                    props = null;
                }
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads ConfigReadOnly from the source, which is separate from the bound ReadOnly behind
        /// InternalReadOnly.
        /// </summary>
        public bool ReadOnly { get { return _config.ConfigReadOnly; } }

        public bool IsValid { get { return MACAddressStringIsValid; } }

        private bool bReadOnly;

        private eBUSGenICamForm props;
        
        /// <summary>
        /// Used as the member name on both sides of the MAC bindings, so it must match the property
        /// name exactly.
        /// </summary>
        public const string MACAddressStringPropName = "MACAddressString";

        private string _macAddressString;
        public string MACAddressString
        {
            get { return _macAddressString; }
            set
            {
                // Any new text clears the suppress flag, so the next validity check writes the
                // value through to the source once.
                if (_macAddressString != value)
                {
                    suppressMacAddressBinding = false;
                    _macAddressString = value;
                    RaisePropertyChanged("IsValid");
                }
            }
        }

        public bool MACAddressStringIsValid
        {
            get
            {
                // A full address in the form 00-1A-2B-3C-4D-5E is 17 characters: 12 hex digits
                // plus 5 dashes. Any other length is rejected before any write happens.
                if (string.IsNullOrEmpty(_macAddressString) || _macAddressString.Length != 17)
                    return false;
                try
                {
                    // The all-zero address is treated as invalid and is never written.
                    bool boolval = _macAddressString != @"00-00-00-00-00-00";
                    // Reading this property has a side effect. The first read after a change
                    // pushes the value to the source and sets the flag, so later reads return the
                    // result without writing again.
                    if (boolval && !suppressMacAddressBinding)
                    {
                        suppressMacAddressBinding = true;
                        bindingMacAddress.WriteValue();
                    }
                    return boolval;
                }
                catch (Exception exc)
                {
                    // A failure in WriteValue is logged and reported as invalid.
                    Logging.HandleSilent(exc, "GigEeBUSSettings MACAddressStringIsValid prop");
                    return false;
                }
            }
        }

        private void btnOpenSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // The button stays disabled while the dialog is loading or open, which blocks a
                // second click. Every exit path below turns it back on.
                btnOpenSettings.Enabled = false;
                if (_serverVm.CanOpenGenICamProps())
                {
                    // If loading fails, the encoder is still reloaded so the capture side comes
                    // back.
                    if (!_config.LoadeBUSGenICamProps())
                    {
                        _serverVm.ReloadEncoder();
                        btnOpenSettings.Enabled = true;
                        return;
                    }
                    // A loaded session without a device or stream is released before the reload.
                    if (_config.EBUSDev == null || _config.EBUSStream == null)
                    {
                        _config.DisposeeBUSGenICamProps();
                        _serverVm.ReloadEncoder();
                        btnOpenSettings.Enabled = true;
                        return;
                    }
                    // The dialog receives the device and stream as PvDotNet types. After the modal
                    // dialog closes, the session is released and the encoder is reloaded.
                    props = new eBUSGenICamForm(_config.CamConfigVm.CameraName, _config.EBUSDev as PvDotNet.PvDevice, _config.EBUSStream as PvDotNet.PvStream);
                    props.ShowDialog(this);
                    props.Dispose();
                    _config.DisposeeBUSGenICamProps();
                    _serverVm.ReloadEncoder();
                }
                btnOpenSettings.Enabled = true;
            }
            catch (Exception exc)
            {
                // The handler reloads the encoder and turns the button back on after an error.
                if (props != null)
                    props.Dispose();
                // The session is released before the error form is shown.
                _config.DisposeeBUSGenICamProps();
                exc.HandleWithErrorForm(Resources.GigeVisionConfig_GenICamPropsNotOpened, "GigEeBUSSettings btnOpenSettings_Click");
                // The reload has its own guard, so a second failure is only logged and the button
                // is still turned back on.
                try
                {
                    _serverVm.ReloadEncoder();
                }
                catch (Exception reloadExc)
                {
                    Logging.HandleSilent(reloadExc, "GigEeBUSSettings btnOpenSettings_Click reload");
                }
                btnOpenSettings.Enabled = true;
            }
        }

        private void OnTxtDigitizerButtonClicked(object sender, ButtonPressedEventArgs e)
        {
            // Fills LoadDataFormat from a file chosen for the eBUS player SDK.
            _config.LoadDataFormatFromFile(GigESDK.eBUSPlayer);
        }

        private void SwitchReadOnlyMode(bool bActivate)
        {
            // Calls can arrive from the ReadOnly binding on other threads. Those calls are
            // marshalled onto the UI thread, and calls made while disposing are dropped.
            if (this.Disposing || this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                BeginInvoke(new Action<bool>(SwitchReadOnlyMode), bActivate);
                return;
            }
            // Guards the case where the browse button has not been added yet.
            if (txtBrowserLocal.Properties.Buttons.Count == 0)
                return;
            txtBrowserLocal.Properties.Buttons[0].Enabled = !bActivate;
        }

        private IContainer components;
        private DevExpress.XtraLayout.LayoutControl layoutSettings;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.SimpleButton btnOpenSettings;
        private DevExpress.XtraEditors.CheckEdit ckTimeout;
        private DevExpress.XtraEditors.SpinEdit seTimeout;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.TextEdit txtMAC;
        private DevExpress.XtraEditors.ButtonEdit txtBrowserLocal;
        private DevExpress.XtraEditors.RadioGroup rgHost;
        private DevExpress.XtraEditors.LabelControl lblBrowser;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlSettings;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemHost;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem29;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private ToolTip toolTip;

        /// <summary>
        /// The host row and the settings button row both start hidden here. Their visibility then
        /// follows the bindings in InitBindings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GigEeBUSSettings));
            this.layoutSettings = new DevExpress.XtraLayout.LayoutControl();
            this.btnOpenSettings = new DevExpress.XtraEditors.SimpleButton();
            this.ckTimeout = new DevExpress.XtraEditors.CheckEdit();
            this.seTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.txtMAC = new DevExpress.XtraEditors.TextEdit();
            this.txtBrowserLocal = new DevExpress.XtraEditors.ButtonEdit();
            this.rgHost = new DevExpress.XtraEditors.RadioGroup();
            this.lblBrowser = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemHost = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem29 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlSettings = new DevExpress.XtraLayout.LayoutControlItem();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)(this.layoutSettings)).BeginInit();
            this.layoutSettings.SuspendLayout();
            ((ISupportInitialize)(this.ckTimeout.Properties)).BeginInit();
            ((ISupportInitialize)(this.seTimeout.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtMAC.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtBrowserLocal.Properties)).BeginInit();
            ((ISupportInitialize)(this.rgHost.Properties)).BeginInit();
            ((ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((ISupportInitialize)(this.layoutItemHost)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem29)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((ISupportInitialize)(this.layoutControlSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutSettings
            // 
            this.layoutSettings.AllowCustomization = false;
            this.layoutSettings.Controls.Add(this.btnOpenSettings);
            this.layoutSettings.Controls.Add(this.ckTimeout);
            this.layoutSettings.Controls.Add(this.seTimeout);
            this.layoutSettings.Controls.Add(this.labelControl2);
            this.layoutSettings.Controls.Add(this.labelControl1);
            this.layoutSettings.Controls.Add(this.txtMAC);
            this.layoutSettings.Controls.Add(this.txtBrowserLocal);
            this.layoutSettings.Controls.Add(this.rgHost);
            this.layoutSettings.Controls.Add(this.lblBrowser);
            resources.ApplyResources(this.layoutSettings, "layoutSettings");
            this.layoutSettings.Name = "layoutSettings";
            this.layoutSettings.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(750, 244, 250, 350);
            this.layoutSettings.Root = this.layoutControlGroup1;
            // 
            // btnOpenSettings
            // 
            this.btnOpenSettings.AutoWidthInLayoutControl = true;
            resources.ApplyResources(this.btnOpenSettings, "btnOpenSettings");
            this.btnOpenSettings.Name = "btnOpenSettings";
            this.btnOpenSettings.StyleController = this.layoutSettings;
            this.btnOpenSettings.Click += new EventHandler(this.btnOpenSettings_Click);
            // 
            // ckTimeout
            // 
            this.ckTimeout.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.ckTimeout, "ckTimeout");
            this.ckTimeout.Name = "ckTimeout";
            this.ckTimeout.Properties.Caption = resources.GetString("ckTimeout.Properties.Caption");
            this.ckTimeout.Properties.HotTrackWhenReadOnly = false;
            this.ckTimeout.StyleController = this.layoutSettings;
            // 
            // seTimeout
            // 
            resources.ApplyResources(this.seTimeout, "seTimeout");
            this.seTimeout.Name = "seTimeout";
            this.seTimeout.Properties.Appearance.Options.UseTextOptions = true;
            this.seTimeout.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.seTimeout.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton((ButtonPredefines)(resources.GetObject("seTimeout.Properties.Buttons")))});
            this.seTimeout.Properties.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.seTimeout.Properties.Mask.EditMask = resources.GetString("seTimeout.Properties.Mask.EditMask");
            this.seTimeout.Properties.Mask.UseMaskAsDisplayFormat = (bool)(resources.GetObject("seTimeout.Properties.Mask.UseMaskAsDisplayFormat"));
            this.seTimeout.Properties.MaxValue = new decimal(new int[] { 300, 0, 0, 0 });
            this.seTimeout.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 65536 });
            this.seTimeout.StyleController = this.layoutSettings;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = (System.Drawing.Font)(resources.GetObject("labelControl2.Appearance.Font"));
            this.labelControl2.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.StyleController = this.layoutSettings;
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.StyleController = this.layoutSettings;
            // 
            // txtMAC
            // 
            resources.ApplyResources(this.txtMAC, "txtMAC");
            this.txtMAC.Name = "txtMAC";
            this.txtMAC.Properties.Mask.EditMask = resources.GetString("txtMAC.Properties.Mask.EditMask");
            this.txtMAC.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("txtMAC.Properties.Mask.MaskType"));
            this.txtMAC.Properties.Mask.UseMaskAsDisplayFormat = (bool)(resources.GetObject("txtMAC.Properties.Mask.UseMaskAsDisplayFormat"));
            this.txtMAC.StyleController = this.layoutSettings;
            // 
            // txtBrowserLocal
            // 
            resources.ApplyResources(this.txtBrowserLocal, "txtBrowserLocal");
            this.txtBrowserLocal.Name = "txtBrowserLocal";
            this.txtBrowserLocal.StyleController = this.layoutSettings;
            // 
            // rgHost
            // 
            this.rgHost.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.rgHost, "rgHost");
            this.rgHost.Name = "rgHost";
            this.rgHost.Properties.BorderStyle = BorderStyles.NoBorder;
            this.rgHost.Properties.Columns = 1;
            this.rgHost.Properties.Items.AddRange(new RadioGroupItem[] {
                new RadioGroupItem(resources.GetObject("rgHost.Properties.Items"), resources.GetString("rgHost.Properties.Items1")),
                new RadioGroupItem(resources.GetObject("rgHost.Properties.Items2"), resources.GetString("rgHost.Properties.Items3"))});
            this.rgHost.StyleController = this.layoutSettings;
            // 
            // lblBrowser
            // 
            this.lblBrowser.AllowHtmlString = true;
            resources.ApplyResources(this.lblBrowser, "lblBrowser");
            this.lblBrowser.Name = "lblBrowser";
            this.lblBrowser.StyleController = this.layoutSettings;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                this.layoutControlItem5,
                this.layoutControlItem6,
                this.layoutControlItem3,
                this.layoutControlItem1,
                this.layoutControlItem2,
                this.emptySpaceItem1,
                this.layoutControlItem4,
                this.layoutItemHost,
                this.emptySpaceItem2,
                this.layoutControlItem29,
                this.emptySpaceItem3,
                this.layoutControlSettings});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(324, 303);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.ckTimeout;
            resources.ApplyResources(this.layoutControlItem5, "layoutControlItem5");
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(115, 24);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.seTimeout;
            resources.ApplyResources(this.layoutControlItem6, "layoutControlItem6");
            this.layoutControlItem6.Location = new System.Drawing.Point(115, 24);
            this.layoutControlItem6.MaxSize = new System.Drawing.Size(83, 24);
            this.layoutControlItem6.MinSize = new System.Drawing.Size(83, 24);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(83, 24);
            this.layoutControlItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.labelControl2;
            resources.ApplyResources(this.layoutControlItem3, "layoutControlItem3");
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 89);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(324, 17);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.labelControl1;
            resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 24);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(1, 24);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(115, 24);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.txtMAC;
            resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
            this.layoutControlItem2.Location = new System.Drawing.Point(115, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(209, 24);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem1, "emptySpaceItem1");
            this.emptySpaceItem1.Location = new System.Drawing.Point(198, 24);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(126, 24);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.txtBrowserLocal;
            resources.ApplyResources(this.layoutControlItem4, "layoutControlItem4");
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 165);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(324, 24);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutItemHost
            // 
            this.layoutItemHost.Control = this.rgHost;
            resources.ApplyResources(this.layoutItemHost, "layoutItemHost");
            this.layoutItemHost.Location = new System.Drawing.Point(0, 106);
            this.layoutItemHost.Name = "layoutItemHost";
            this.layoutItemHost.Size = new System.Drawing.Size(324, 42);
            this.layoutItemHost.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemHost.TextVisible = false;
            this.layoutItemHost.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem2, "emptySpaceItem2");
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 189);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(324, 114);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem29
            // 
            this.layoutControlItem29.Control = this.lblBrowser;
            resources.ApplyResources(this.layoutControlItem29, "layoutControlItem29");
            this.layoutControlItem29.Location = new System.Drawing.Point(0, 148);
            this.layoutControlItem29.Name = "layoutControlItem29";
            this.layoutControlItem29.Size = new System.Drawing.Size(324, 17);
            this.layoutControlItem29.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem29.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem3, "emptySpaceItem3");
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 74);
            this.emptySpaceItem3.MaxSize = new System.Drawing.Size(0, 15);
            this.emptySpaceItem3.MinSize = new System.Drawing.Size(10, 15);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(324, 15);
            this.emptySpaceItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlSettings
            // 
            this.layoutControlSettings.Control = this.btnOpenSettings;
            resources.ApplyResources(this.layoutControlSettings, "layoutControlSettings");
            this.layoutControlSettings.Location = new System.Drawing.Point(0, 48);
            this.layoutControlSettings.Name = "layoutControlSettings";
            this.layoutControlSettings.Size = new System.Drawing.Size(324, 26);
            this.layoutControlSettings.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlSettings.TextVisible = false;
            this.layoutControlSettings.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // GigEeBUSSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.layoutSettings);
            this.Name = "GigEeBUSSettings";
            ((ISupportInitialize)(this.layoutSettings)).EndInit();
            this.layoutSettings.ResumeLayout(false);
            ((ISupportInitialize)(this.ckTimeout.Properties)).EndInit();
            ((ISupportInitialize)(this.seTimeout.Properties)).EndInit();
            ((ISupportInitialize)(this.txtMAC.Properties)).EndInit();
            ((ISupportInitialize)(this.txtBrowserLocal.Properties)).EndInit();
            ((ISupportInitialize)(this.rgHost.Properties)).EndInit();
            ((ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((ISupportInitialize)(this.layoutItemHost)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem29)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((ISupportInitialize)(this.layoutControlSettings)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
