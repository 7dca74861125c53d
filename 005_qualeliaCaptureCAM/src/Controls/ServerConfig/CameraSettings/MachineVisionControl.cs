/*
 * Builds a machine-vision camera page. It lists discovered servers, starts discovery, edits host
 * and port, picks a program and video output, validates the server location and shows status
 * fields. The view model is attached in the constructor, and on dispose it is detached and its
 * discovery cancelled. While attached, the view model can call UpdateProgramList and
 * UpdateVideoOutputList to refill the two combo boxes; calls from other threads are marshalled to
 * the UI thread.
 */
using System;
using System.Windows.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    /// <summary>
    /// Page of a machine-vision camera: the server (found by discovery or typed), its program and
    /// the video output taken as camera.
    /// </summary>
    public class MachineVisionControl : PlainCameraConfigControl
    {
        private MachineVisionSource _config;
        private ListBox lstServers;
        private DevExpress.XtraEditors.ComboBoxEdit cbPrograms;
        private DevExpress.XtraEditors.ComboBoxEdit cbVideoOutputs;

        public override bool ReadOnly => _config.ConfigReadOnly;

        public MachineVisionControl(MachineVisionSource vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced MachineVisionSource passed");
            _config = vm;
            lstServers = Table.AddRow("DiscoveredServers", new ListBox { Height = 100, DataSource = vm.DiscoveredServers });
            lstServers.SelectedIndexChanged += (s, e) =>
            {
                // Forwards only a real row (index not -1) that differs from the view model's
                // current selection, so a selection the view model already holds is not applied
                // again.
                if (lstServers.SelectedIndex >= 0 && lstServers.SelectedIndex != _config.SelectedServerIndex)
                    _config.SelectServer(lstServers.SelectedIndex);
            };
            Table.AddButton("StartDiscovery", (s, e) => _config.StartDiscovery(false));
            Table.AddInfo("ProgressText", vm, "ProgressText");
            Table.AddText("HostName", vm, "HostName");
            Table.AddSpin("PortNr", vm, "PortNr", 1, 65535);
            cbPrograms = Table.AddChoice("SelectedProg", vm, "SelectedProg", vm.ProgramList);
            cbVideoOutputs = Table.AddChoice("SelectedVideoOutput", vm, "SelectedVideoOutput", vm.VideoOutputList);
            Table.BindReadOnly(vm, "ReadOnly");
            Table.AddButton("ValidateSelectedServerLocation", (s, e) => _config.ValidateSelectedServerLocation());
            foreach (string property in new[] { "Resolution", "OfflineProcess", "OfflineSyncCam", "OfflineError", "ErrorMessage" })
                Table.AddInfo(property, vm, property);
            // Attaching last hands the view model a control whose rows are all built.
            vm.AttachControl(this);
        }

        public void UpdateProgramList()
        {
            FillChoices(cbPrograms, _config.ProgramList);
        }

        public void UpdateVideoOutputList()
        {
            FillChoices(cbVideoOutputs, _config.VideoOutputList);
        }

        private void FillChoices(DevExpress.XtraEditors.ComboBoxEdit comboBox, System.Collections.IEnumerable items)
        {
            // Drops refills that arrive after disposal, including ones queued earlier through
            // BeginInvoke.
            if (IsDisposed)
                return;
            // Off the UI thread, the call re-posts itself asynchronously with the same arguments
            // and returns at once.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<DevExpress.XtraEditors.ComboBoxEdit, System.Collections.IEnumerable>(FillChoices), comboBox, items);
                return;
            }
            // The items are replaced as a whole, and a null list leaves the combo box empty.
            comboBox.Properties.Items.Clear();
            if (items != null)
                foreach (object item in items)
                    comboBox.Properties.Items.Add(item);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching and cancelling discovery happen only on an explicit dispose, not on the
            // finalizer path.
            if (disposing)
            {
                _config.DetachControl();
                _config.CancelDiscovery();
            }
            base.Dispose(disposing);
        }
    }
}
