/*
 * A DevExpress user control for an ONVIF camera source lists the devices found by network
 * discovery in a grid and lets the user pick one to fill in the camera address. The constructor
 * moves the discovery panel into the base control's extra area and binds the buttons and the
 * progress item to flags on the source. Once the window handle exists, the control registers
 * itself as the source's discovery monitor, and Dispose unregisters it. Discovery callbacks
 * refresh the grid, or the source's discovery settings, through SafeInvoke, and call directly when
 * SafeInvoke reports failure. A mouse-up on a row records the device both here and on the source,
 * and a double-click or the Choose button then applies it.
 */
namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif
{
    using DevExpress.XtraGrid.Columns;
    using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
    using qualelia.OnvifLib;
    using qualelia.OnvifLib.Onvif;
    using qualelia.Utility;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraGrid.Views.Base;
    using qualelia.CaptureCAM.Util;
    using DevExpress.XtraEditors;
    using DevExpress.Utils.Menu;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraBars;
    using qualelia.CaptureCAM.Controls.ServerConfig;
    using qualelia.CaptureCAM.Controls;

    public class OnvifAccessControl : BaseCameraAccessControl, IOnvifDiscoveryMonitor
    {
        /// <summary>
        /// Wraps the source's DiscoveredDevices list. MouseUp indexes it by data-source row index,
        /// not by visible row.
        /// </summary>
        private BindingSource bsDevices;
        /// <summary>
        /// Set by MouseUp on a valid data row and cleared by a click anywhere else. Double-click
        /// applies an address only while this is non-null.
        /// </summary>
        private FoundDeviceInfo selectedDevice;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.GroupControl grouppanelDiscoveredDevices;
        private DevExpress.XtraGrid.GridControl griddevices;
        private DevExpress.XtraGrid.Views.Grid.GridView gridviewDevices;
        private DevExpress.XtraEditors.PanelControl panelBottom;
        private DevExpress.XtraGrid.Columns.GridColumn colIpAddress;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colLocation;
        private DevExpress.XtraGrid.Columns.GridColumn colProfile;
        private DevExpress.XtraGrid.Columns.GridColumn colHardware;
        private DevExpress.XtraGrid.Columns.GridColumn colType;
        private DevExpress.XtraEditors.SimpleButton btnDiscover;
        private DevExpress.XtraLayout.LayoutControl layoutdiscoverbuttons;
        private DevExpress.XtraLayout.LayoutControlGroup layoutgroupDiscoverButtons;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.SimpleButton btnChoose;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraWaitForm.ProgressPanel progressDiscover;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemProgressDiscover;

        public OnvifAccessControl(BaseCameraSource cameraSource) : base(cameraSource)
        {
            InitializeComponent();

            OnvifSource onvifSource;
            // Only an OnvifSource is accepted. Any other source, or null, throws after the
            // designer controls already exist.
            if ((onvifSource = cameraSource as OnvifSource) == null)
            {
                throw new Exception("Unreferenced OnvifSource passed");
            }

            // The designer places the group panel directly on this control. It is taken out here
            // and handed to the base class's AttachExtraControl.
            Controls.Remove(grouppanelDiscoveredDevices);

            AttachExtraControl(grouppanelDiscoveredDevices);

            InitBindings(onvifSource);
            InitDiscoveredGrid(onvifSource);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Registration waits for the handle, and Dispose detaches, so callbacks arrive while
            // the control has a window.
            var source = _config as OnvifSource;

            if (source != null)
                source.AttachMonitor(this);

            FitColumns();
        }

        private void InitBindings(OnvifSource source)
        {
            // The layout control uses its own binding context for these bindings.
            layoutdiscoverbuttons.UseLocalBindingContext = true;
            // All three bindings are one-way (Never), so the UI follows the source's flags and
            // never writes them. The progress item's ContentVisible tracks the same
            // AllowDiscoveryStart flag as the Discover button.
            btnDiscover.DataBindings.Add("Enabled", source, "AllowDiscoveryStart", false, DataSourceUpdateMode.Never);
            btnChoose.DataBindings.Add("Enabled", source, "AllowSelectDevice", false, DataSourceUpdateMode.Never);
            layoutControlItemProgressDiscover.DataBindings.Add("ContentVisible", source, "AllowDiscoveryStart", true, DataSourceUpdateMode.Never);
        }

        private void InitDiscoveredGrid(OnvifSource source)
        {
            // LoadDeviceInfo calls RefreshDataSource as each device is reported, so the grid picks
            // up new entries in this list.
            bsDevices = new BindingSource();
            bsDevices.DataSource = source.DiscoveredDevices;

            griddevices.DataSource = bsDevices;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching comes first, so no discovery callback reaches the control while its
                // parts are disposed.
                var source = _config as OnvifSource;

                if (source != null)
                    source.DetachMonitor(this);

                if (bsDevices != null)
                    bsDevices.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void OnDeviceInfoDiscovered(FoundDeviceInfo deviceInfo)
        {
            // SafeInvoke reports through success whether it ran the delegate. When it did not, the
            // refresh runs on the calling thread.
            bool success;
            this.SafeInvoke(new Action(LoadDeviceInfo), out success);

            if (!success) LoadDeviceInfo();
        }

        public void OnDiscoveryFinished(FoundDeviceInfo[] discoveredDevices)
        {
            var source = _config as OnvifSource;
            if (source == null) return;

            bool success;
            this.SafeInvoke(new Action<OnvifSource>(RefreshDiscovery), out success, source);
            if (!success) RefreshDiscovery(source);
        }

        private void RefreshDiscovery(OnvifSource source)
        {
            source.RefreshDiscoverySettings();
        }

        private void LoadDeviceInfo()
        {
            griddevices.RefreshDataSource();
            FitColumns();
        }

        private void FitColumns()
        {
            // BestFitColumns(true) fits every column, then the IP column is fitted again on its
            // own.
            if (gridviewDevices != null)
            {
                gridviewDevices.BestFitColumns(true);
            }

            if (colIpAddress != null)
            {
                colIpAddress.BestFit();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            FitColumns();
        }

        private void gridviewDevices_DoubleClick(object sender, EventArgs e)
        {
            // Applies only in server edit mode and when the control is not read-only. MouseUp uses
            // the same guard, so the selection cannot change otherwise.
            if (!ConfigVm.CamConfigVm.ServerConfigVm.IsEditMode  || ReadOnly)
                return;

            if (selectedDevice != null)
            {
                // Only the IP address is written, with true as the second argument, and then focus
                // moves to the user name field.
                _config.Address.UpdateAddress(selectedDevice.IPAddress, true);
                FocusUserName();
            }
        }

        private Point prevMouseUpLocation = Point.Empty;
        
        private void gridviewDevices_MouseUp(object sender, MouseEventArgs e)
        {
            if (!ConfigVm.CamConfigVm.ServerConfigVm.IsEditMode || ReadOnly)
                return;

            var source = _config as OnvifSource;
            if (source == null) return;

            prevMouseUpLocation = e.Location;
            var info = gridviewDevices.CalcHitInfo(e.Location);

            // Negative row handles are not data rows and fall through to clearing the selection.
            // The visible handle is mapped to the data-source index, which differs when the grid
            // is sorted, and then bounds-checked. For example, sorted by name, handle 0 might map
            // to index 3, which is valid only when bsDevices holds 4 or more items.
            if (info != null && info.IsValid && info.InRow)
            {
                if (info.RowHandle >= 0)
                {
                    int srcInd = gridviewDevices.GetDataSourceRowIndex(info.RowHandle);

                    if (srcInd >= 0 && bsDevices.Count > srcInd)
                    {
                        selectedDevice = bsDevices[srcInd] as FoundDeviceInfo;
                        source.SelectedDeviceInfo = selectedDevice;
                        return;
                    }
                }
            }

            // Only the local field is cleared; source.SelectedDeviceInfo keeps its last value.
            selectedDevice = null;
        }

        private void btnChoose_Click(object sender, EventArgs e)
        {
            var source = _config as OnvifSource;
            if (source != null)
            {
                // Choose lets the source apply its selected device, whereas double-click writes
                // only the IP address.
                source.ApplySelectedDiscoveredDevice();

                FocusUserName();
            }
        }

        private void btnDiscover_Click(object sender, EventArgs e)
        {
            var source = _config as OnvifSource;
            // With a non-ONVIF config, the click does nothing.
            source?.RestartDiscovery();
        }

        /// <summary>
        /// The group panel holds the grid above a bottom panel with a three-column table. Discover
        /// and Choose are auto-sized, and the progress panel takes the rest of the width. The
        /// columns bind to device fields by FieldName, and colType reads "Types".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnvifAccessControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            this.grouppanelDiscoveredDevices = new DevExpress.XtraEditors.GroupControl();
            this.griddevices = new DevExpress.XtraGrid.GridControl();
            this.gridviewDevices = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colIpAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLocation = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProfile = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHardware = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelBottom = new DevExpress.XtraEditors.PanelControl();
            this.layoutdiscoverbuttons = new DevExpress.XtraLayout.LayoutControl();
            this.progressDiscover = new DevExpress.XtraWaitForm.ProgressPanel();
            this.btnChoose = new DevExpress.XtraEditors.SimpleButton();
            this.btnDiscover = new DevExpress.XtraEditors.SimpleButton();
            this.layoutgroupDiscoverButtons = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemProgressDiscover = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.grouppanelDiscoveredDevices)).BeginInit();
            this.grouppanelDiscoveredDevices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.griddevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridviewDevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).BeginInit();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutdiscoverbuttons)).BeginInit();
            this.layoutdiscoverbuttons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroupDiscoverButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemProgressDiscover)).BeginInit();
            this.SuspendLayout();
            // 
            // grouppanelDiscoveredDevices
            // 
            resources.ApplyResources(this.grouppanelDiscoveredDevices, "grouppanelDiscoveredDevices");
            this.grouppanelDiscoveredDevices.Controls.Add(this.griddevices);
            this.grouppanelDiscoveredDevices.Controls.Add(this.panelBottom);
            this.grouppanelDiscoveredDevices.Name = "grouppanelDiscoveredDevices";
            // 
            // griddevices
            // 
            resources.ApplyResources(this.griddevices, "griddevices");
            this.griddevices.MainView = this.gridviewDevices;
            this.griddevices.Name = "griddevices";
            this.griddevices.ShowOnlyPredefinedDetails = true;
            this.griddevices.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridviewDevices});
            // 
            // gridviewDevices
            // 
            this.gridviewDevices.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colIpAddress,
            this.colName,
            this.colLocation,
            this.colProfile,
            this.colHardware,
            this.colType});
            this.gridviewDevices.GridControl = this.griddevices;
            this.gridviewDevices.Name = "gridviewDevices";
            this.gridviewDevices.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridviewDevices.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridviewDevices.OptionsBehavior.Editable = false;
            this.gridviewDevices.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridviewDevices.OptionsSelection.UseIndicatorForSelection = false;
            this.gridviewDevices.OptionsView.ShowGroupPanel = false;
            this.gridviewDevices.OptionsView.ShowIndicator = false;
            this.gridviewDevices.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridviewDevices_MouseUp);
            this.gridviewDevices.DoubleClick += new System.EventHandler(this.gridviewDevices_DoubleClick);
            // 
            // colIpAddress
            // 
            resources.ApplyResources(this.colIpAddress, "colIpAddress");
            this.colIpAddress.FieldName = "IPAddress";
            this.colIpAddress.Name = "colIpAddress";
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            // 
            // colLocation
            // 
            resources.ApplyResources(this.colLocation, "colLocation");
            this.colLocation.FieldName = "Location";
            this.colLocation.Name = "colLocation";
            // 
            // colProfile
            // 
            resources.ApplyResources(this.colProfile, "colProfile");
            this.colProfile.FieldName = "Profile";
            this.colProfile.Name = "colProfile";
            // 
            // colHardware
            // 
            resources.ApplyResources(this.colHardware, "colHardware");
            this.colHardware.FieldName = "Hardware";
            this.colHardware.Name = "colHardware";
            // 
            // colType
            // 
            resources.ApplyResources(this.colType, "colType");
            this.colType.FieldName = "Types";
            this.colType.Name = "colType";
            // 
            // panelBottom
            // 
            this.panelBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelBottom.Controls.Add(this.layoutdiscoverbuttons);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // layoutdiscoverbuttons
            // 
            this.layoutdiscoverbuttons.Controls.Add(this.progressDiscover);
            this.layoutdiscoverbuttons.Controls.Add(this.btnChoose);
            this.layoutdiscoverbuttons.Controls.Add(this.btnDiscover);
            resources.ApplyResources(this.layoutdiscoverbuttons, "layoutdiscoverbuttons");
            this.layoutdiscoverbuttons.Name = "layoutdiscoverbuttons";
            this.layoutdiscoverbuttons.Root = this.layoutgroupDiscoverButtons;
            this.layoutdiscoverbuttons.AllowCustomization = false;
            // 
            // progressDiscover
            // 
            this.progressDiscover.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressDiscover.Appearance.BackColor")));
            this.progressDiscover.Appearance.Options.UseBackColor = true;
            this.progressDiscover.AppearanceCaption.Font = ((System.Drawing.Font)(resources.GetObject("resource.Font")));
            this.progressDiscover.AppearanceCaption.Options.UseFont = true;
            this.progressDiscover.AppearanceDescription.Font = ((System.Drawing.Font)(resources.GetObject("resource.Font1")));
            this.progressDiscover.AppearanceDescription.Options.UseFont = true;
            resources.ApplyResources(this.progressDiscover, "progressDiscover");
            this.progressDiscover.Name = "progressDiscover";
            this.progressDiscover.ShowCaption = false;
            this.progressDiscover.StyleController = this.layoutdiscoverbuttons;
            // 
            // btnChoose
            // 
            this.btnChoose.AutoWidthInLayoutControl = true;
            this.btnChoose.Image = Properties.Resources.ok_16;
            resources.ApplyResources(this.btnChoose, "btnChoose");
            this.btnChoose.Name = "btnChoose";
            this.btnChoose.StyleController = this.layoutdiscoverbuttons;
            this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
            // 
            // btnDiscover
            // 
            resources.ApplyResources(this.btnDiscover, "btnDiscover");
            this.btnDiscover.AutoWidthInLayoutControl = true;
            this.btnDiscover.Image = Properties.Resources.binocular_16;
            this.btnDiscover.Name = "btnDiscover";
            this.btnDiscover.StyleController = this.layoutdiscoverbuttons;
            this.btnDiscover.Click += new System.EventHandler(this.btnDiscover_Click);
            // 
            // layoutgroupDiscoverButtons
            // 
            this.layoutgroupDiscoverButtons.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutgroupDiscoverButtons.GroupBordersVisible = false;
            this.layoutgroupDiscoverButtons.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItemProgressDiscover});
            this.layoutgroupDiscoverButtons.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutgroupDiscoverButtons.Location = new System.Drawing.Point(0, 0);
            this.layoutgroupDiscoverButtons.Name = "layoutgroupDiscoverButtons";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 75D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 70D;
            columnDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            columnDefinition3.Width = 100D;
            this.layoutgroupDiscoverButtons.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3});
            rowDefinition1.Height = 100D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.Percent;
            this.layoutgroupDiscoverButtons.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1});
            this.layoutgroupDiscoverButtons.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 3, 0);
            this.layoutgroupDiscoverButtons.Size = new System.Drawing.Size(479, 32);
            this.layoutgroupDiscoverButtons.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnDiscover;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(75, 29);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnChoose;
            this.layoutControlItem2.Location = new System.Drawing.Point(75, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem2.Size = new System.Drawing.Size(70, 29);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItemProgressDiscover
            // 
            this.layoutControlItemProgressDiscover.Control = this.progressDiscover;
            this.layoutControlItemProgressDiscover.Location = new System.Drawing.Point(145, 0);
            this.layoutControlItemProgressDiscover.MinSize = new System.Drawing.Size(54, 20);
            this.layoutControlItemProgressDiscover.Name = "layoutControlItemProgressDiscover";
            this.layoutControlItemProgressDiscover.OptionsTableLayoutItem.ColumnIndex = 2;
            this.layoutControlItemProgressDiscover.Size = new System.Drawing.Size(334, 29);
            this.layoutControlItemProgressDiscover.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemProgressDiscover.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemProgressDiscover.TextVisible = false;
            // 
            // OnvifAccessControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("OnvifAccessControl.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grouppanelDiscoveredDevices);
            this.Name = "OnvifAccessControl";
            this.Controls.SetChildIndex(this.grouppanelDiscoveredDevices, 0);
            ((System.ComponentModel.ISupportInitialize)(this.grouppanelDiscoveredDevices)).EndInit();
            this.grouppanelDiscoveredDevices.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.griddevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridviewDevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).EndInit();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutdiscoverbuttons)).EndInit();
            this.layoutdiscoverbuttons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutgroupDiscoverButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemProgressDiscover)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
