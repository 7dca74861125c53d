/*
 * Shows a read-only summary and a progress panel bound to an OnvifConfigViewModel, and passes
 * Delete and Cancel clicks to that view model. All bindings use DataSourceUpdateMode.Never, so
 * values flow only from the view model into the controls.
 */
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig
{
    public partial class DeleteProfilesControl : BaseQualeliaDxControl
    {
        private OnvifConfigViewModel configVm;

        public DeleteProfilesControl(OnvifConfigViewModel vm)
        {
            // Rejected here because every binding and click handler dereferences configVm.
            if (vm == null) throw new System.Exception("Unreferenced OnvifConfigViewModel passed");
            configVm = vm;

            InitializeComponent();
            // Must follow InitializeComponent, which creates the controls these bindings attach
            // to.
            InitBindings();
        }

        private void InitBindings()
        {
            layout.UseLocalBindingContext = true;
            memoOverview.DataBindings.Add("Text", configVm, "DeleteProfileOverview", false, DataSourceUpdateMode.Never);
            btnDelete.DataBindings.Add("Enabled", configVm, "EnableDeleteProfiles", false, DataSourceUpdateMode.Never);
            btnCancel.DataBindings.Add("Enabled", configVm, "IsDeletingProfiles", true, DataSourceUpdateMode.Never);
            // hide the layout control for the wait control if not executing deletion
            layoutItemProgress.DataBindings.Add("ContentVisible", configVm, "IsDeletingProfiles", false, DataSourceUpdateMode.Never);
            progress.DataBindings.Add("Description", configVm, "DeletionProgress", false, DataSourceUpdateMode.Never);
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // Deletion and its progress reporting are left to the view model; this control only
            // reflects its properties.
            configVm.ApplyDelete();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            configVm.CloseView();
        }
    }
}
