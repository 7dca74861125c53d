using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Dialog of an ONVIF camera's profiles and encoders. The view model switches it between the
    /// profile list, the new-profile wizard, the profile deletion and the encoder management.
    /// </summary>
    public class OnvifConfigurationForm : XtraForm, IFormInvoker
    {
        private readonly object invokeLock = new object();
        private readonly OnvifConfigViewModel configVm;
        private Panel panelBody;
        private Control bodyControl;

        public OnvifConfigurationForm(OnvifConfigViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced OnvifConfigViewModel passed");
            configVm = vm;
            Name = "OnvifConfigurationForm";
            Text = configVm.SourceConfig != null ? configVm.SourceConfig.CamConfigVm.CameraName : Name;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(720, 520);
            panelBody = new Panel { Dock = DockStyle.Fill };
            Controls.Add(panelBody);
            configVm.AttachView(this);
            if (configVm.IsForEncoderManagement)
                SetBody(new OnvifEncoderManagementControl(configVm));
            else
                InitProfileManagement();
        }

        public object InvokeLock { get { return invokeLock; } }

        public Control FormObject { get { return this; } }

        public string FormName { get { return Name; } }

        private void SetBody(Control control)
        {
            Control previous = bodyControl;
            bodyControl = control;
            control.Dock = DockStyle.Fill;
            panelBody.Controls.Add(control);
            if (previous != null)
            {
                panelBody.Controls.Remove(previous);
                previous.Dispose();
            }
        }

        /// <summary>The list of the camera's profiles, with creating and deleting.</summary>
        public void InitProfileManagement()
        {
            EditorTable table = new EditorTable();
            DataGridView gridProfiles = table.AddGrid(null, configVm.OnvifProfiles);
            gridProfiles.Height = 360;
            gridProfiles.ReadOnly = true;
            gridProfiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridProfiles.SelectionChanged += (s, e) => configVm.HasSelectedItems = gridProfiles.SelectedRows.Count > 0;
            table.AddButton("CreateProfile", (s, e) => configVm.CreateProfile());
            SimpleButton btnDelete = table.AddButton("DeleteProfiles", (s, e) =>
            {
                List<OnvifProfileWrapper> selected = gridProfiles.SelectedRows.Cast<DataGridViewRow>()
                    .Select(row => row.DataBoundItem as OnvifProfileWrapper).Where(profile => profile != null).ToList();
                configVm.DeleteProfiles(selected);
            });
            btnDelete.DataBindings.Add("Enabled", configVm, OnvifConfigViewModel.HasSelectedItemsPropName, false, DataSourceUpdateMode.Never);
            SetBody(table);
        }

        public void InitNewProfileWizard()
        {
            SetBody(new CreateOnvifProfileWizard(configVm));
        }

        public void InitDeleteProfiles()
        {
            SetBody(new DeleteProfilesControl(configVm));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            configVm.DetachView();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            lock (invokeLock)
                base.Dispose(disposing);
        }
    }
}
