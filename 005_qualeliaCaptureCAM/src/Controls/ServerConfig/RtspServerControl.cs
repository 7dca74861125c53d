/*
 * Builds the RTSP server page: on/off, port, a status label coloured by the view model and a
 * checked list of the view model's cameras. The list is rebuilt whenever the view model reports a
 * Cameras change, posting to the UI thread if needed. A user's check is passed to the view model
 * unless the page is read-only or the camera disallows editing. The control registers as the view
 * model's Parent and event subscriber and undoes both on dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    /// <summary>
    /// Page of the server's RTSP server: on/off, port, state, and the cameras it serves.
    /// </summary>
    public class RtspServerControl : BaseQualeliaDxControl, IEditable
    {
        private ServerConfigViewmodel configVm;
        private RtspServerViewModel vm;
        private EditorTable table;
        private CheckedListBox lstCameras;
        /// <summary>
        /// Set while the list is refilled, so the ItemCheck events raised by adding checked items
        /// are not sent back to the view model.
        /// </summary>
        private bool bFilling;

        public bool ReadOnly => vm.ConfigReadOnly;

        public RtspServerControl(ServerConfigViewmodel configVm, RtspServerViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced RtspServerViewModel passed");
            this.configVm = configVm;
            this.vm = vm;
            Name = "RtspServerControl";
            // The view model holds this control as Parent until dispose clears it.
            vm.Parent = this;

            table = new EditorTable();
            table.AddCheck("Enabled", vm, "Enabled");
            table.AddSpin("PortNr", vm, "PortNr", 1, 65535);
            table.BindReadOnly(vm, "ReadOnly");
            var lblStatus = table.AddInfo("Status", vm, "Status");
            lblStatus.DataBindings.Add("ForeColor", vm, "StatusColor", false, DataSourceUpdateMode.Never);
            lstCameras = table.AddRow("Cameras", new CheckedListBox { Height = 250, CheckOnClick = true, DisplayMember = "Name" });
            lstCameras.ItemCheck += LstCameras_ItemCheck;
            Controls.Add(table);

            // The list is filled once before subscribing; later refills come only from Cameras
            // change notifications.
            FillCameras();
            vm.PropertyChanged += Vm_PropertyChanged;
        }

        private void FillCameras()
        {
            bFilling = true;
            try
            {
                lstCameras.Items.Clear();
                foreach (CameraWrapper camera in vm.Cameras)
                    lstCameras.Items.Add(camera, camera.IsChecked);
            }
            finally
            {
                bFilling = false;
            }
        }

        private void LstCameras_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Checks made by FillCameras already reflect the view model, so they are ignored.
            if (bFilling)
                return;
            CameraWrapper camera = (CameraWrapper)lstCameras.Items[e.Index];
            if (vm.ReadOnly || !camera.AllowEdit)
            {
                // Restoring the current value cancels the user's toggle.
                e.NewValue = e.CurrentValue;
                return;
            }
            // Passes only the camera's ID and the new checked state; for example, unchecking a
            // checked camera sends false.
            vm.ChangeCameraSelectionState(camera.ID, e.NewValue == CheckState.Checked);
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Cameras")
                return;
            // A notification from another thread refills the list asynchronously on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(FillCameras));
                return;
            }
            FillCameras();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                vm.PropertyChanged -= Vm_PropertyChanged;
                vm.Parent = null;
            }
            base.Dispose(disposing);
        }
    }
}
