/*
 * Lists Axis devices found by network discovery in a grid placed inside the base camera access
 * control, and lets the user copy one device's address into the camera settings. Once its window
 * handle exists, the control registers itself as a discovery monitor on its AxisSource and starts
 * discovery; it detaches again on dispose. The source reports each device through
 * OnDeviceDiscovered, which moves onto the UI thread before adding it to the grid's bound list. A
 * mouse-up on a row records the device on both the control and the source, and a double-click or
 * the choose button then applies it and focuses the user name.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis
{
    public partial class AxisAccessControl : BaseCameraAccessControl, IDiscoveryMonitor<AxisDevice>
    {
        private Point prevMouseUpLocation = Point.Empty;
        /// <summary>
        /// Device under the last mouse-up in edit mode, or null when that click missed a data row;
        /// a double-click applies this one.
        /// </summary>
        private AxisDevice selectedDevice;

        // Devices reported by the discovery
        private BindingList<AxisDevice> discoveredDevices;
        /// <summary>
        /// Guards discoveredDevices between the Clear in btnDiscover_Click and AddDevice.
        /// </summary>
        private object devicesLock = new object();

        #region Initialization

        public AxisAccessControl(BaseCameraSource cameraSource) : base(cameraSource)
        {
            InitializeComponent();
            AxisSource source = cameraSource as AxisSource;
            if (source == null)
            {
                // Every later handler casts _config to AxisSource, so any other source type is
                // refused here.
                throw new Exception("Unreferenced AxisSource passed");
            }
            discoveredDevices = new BindingList<AxisDevice>();

            // The designer parented the group panel to this control; it is taken out of Controls
            // before being handed to AttachExtraControl.
            Controls.Remove(grouppanelDiscoveredDevices);
            AttachExtraControl(grouppanelDiscoveredDevices);

            InitBindings(source);
        }

        /// <summary>
        /// Invoke needs a window handle, so the monitor is attached and discovery started only
        /// here, not in the constructor.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            AxisSource source = _config as AxisSource;
            if (source != null)
            {
                source.AttachMonitor(this);
            }

            FitColumns();

            source.StartDiscovery();
        }

        private void InitBindings(AxisSource source)
        {
            layoutdiscoverbuttons.UseLocalBindingContext = true;

            // DataSourceUpdateMode.Never makes these one-way: the source drives the buttons and
            // progress item, and nothing is written back.
            btnDiscover.DataBindings.Add("Enabled", source, "IsDiscovering", true, DataSourceUpdateMode.Never);
            btnChoose.DataBindings.Add("Enabled", source, "ChooseEnabled", false, DataSourceUpdateMode.Never);
            layoutControlItemProgressDiscover.DataBindings.Add("ContentVisible", source, "IsDiscovering", false, DataSourceUpdateMode.Never);

            // Because the grid is bound to a BindingList, each Add or Clear shows up in the grid
            // without an explicit refresh.
            griddevices.DataSource = discoveredDevices;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // detach this monitor from the source
                AxisSource source = _config as AxisSource;
                if (source != null)
                {
                    // Detaching stops the source from calling OnDeviceDiscovered on a disposed
                    // control.
                    source.DetachMonitor(this);
                }

                //clean resources
                if (components != null)
                {
                    components.Dispose();
                }
            }
            //clean resources
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on handle creation, on resize and after each added device, so column widths follow
        /// the current rows.
        /// </summary>
        private void FitColumns()
        {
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

        #endregion Initialization

        #region Event handlers

        private void gridviewDevices_DoubleClick(object sender, EventArgs e)
        {
            // Outside edit mode, or when read-only, a double-click changes nothing.
            if (!ConfigVm.CamConfigVm.ServerConfigVm.IsEditMode || ReadOnly)
            {
                return;
            }

            if (selectedDevice != null)
            {
                _config.Address.UpdateAddress(selectedDevice.IPAddress, selectedDevice.Port);
                FocusUserName();
            }
        }

        private void gridviewDevices_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!ConfigVm.CamConfigVm.ServerConfigVm.IsEditMode || ReadOnly)
            {
                return;
            }
            AxisSource source = _config as AxisSource;
            if (source == null)
            {
                return;
            }

            // Writes to prevMouseUpLocation but nothing here reads it.
            prevMouseUpLocation = e.Location;
            // Get the clicked row handle from gridview
            GridHitInfo hitInfo = gridviewDevices.CalcHitInfo(e.Location);
            // A negative row handle is not a data row, so it never selects a device.
            if (hitInfo != null && hitInfo.IsValid && hitInfo.InRow && hitInfo.RowHandle >= 0)
            {
                // Maps the visible row to its list index, so sorting does not pick the wrong
                // device: if list item 2 is shown first, handle 0 gives index 2.
                int rowIndex = gridviewDevices.GetDataSourceRowIndex(hitInfo.RowHandle);
                if (rowIndex >= 0 && discoveredDevices.Count > rowIndex)
                {
                    selectedDevice = discoveredDevices[rowIndex];
                    source.SelectedDiscoveredDevice = selectedDevice;
                    return;
                }
            }

            // Only the local selection is cleared; source.SelectedDiscoveredDevice keeps its
            // previous value.
            selectedDevice = null;
        }

        #endregion Event handlers

        private void AddDevice(AxisDevice device)
        {
            lock (devicesLock)
            {
                // A device already in the list, as judged by Contains, is not added a second time.
                if (discoveredDevices != null && !discoveredDevices.Contains(device))
                {
                    discoveredDevices.Add(device);
                    FitColumns();
                }
            }
        }

        #region Discover

        private delegate void DiscoveredDevicesOperation(AxisDevice device);

        private void btnChoose_Click(object sender, EventArgs e)
        {
            AxisSource source = _config as AxisSource;
            if (source != null)
            {
                source.ApplySelectedDiscoveredDevice();
                FocusUserName();
            }
        }

        private void btnDiscover_Click(object sender, System.EventArgs e)
        {
            lock (devicesLock)
            {
                // The old results are cleared before the settings refresh and the new discovery
                // run.
                discoveredDevices.Clear();
            }

            AxisSource source = _config as AxisSource;
            if (source != null)
            {
                RefreshDiscovery(source);
                source.StartDiscovery();
            }
        }

        public void OnDeviceDiscovered(AxisDevice device)
        {
            // Check if we need to call Invoke (cross-thread call)
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the reporting thread waits until the device has been
                // added.
                Invoke(new DiscoveredDevicesOperation(AddDevice), device);
            }
            else
            {
                AddDevice(device);
            }
        }

        public void OnDiscoveryCompleted(IEnumerable<AxisDevice> devices)
        {
            AxisSource source = _config as AxisSource;
            if (source == null)
            {
                return;
            }
            bool fInvoked;
            this.SafeInvoke((Action<AxisSource>)RefreshDiscovery, out fInvoked, source);
            // When SafeInvoke reports that it did not invoke, RefreshDiscovery runs on the current
            // thread instead.
            if (!fInvoked)
            {
                RefreshDiscovery(source);
            }
        }

        private void RefreshDiscovery(AxisSource source)
        {
            source.RefreshDiscoverySettings();
        }

        #endregion Discover
    }
}
