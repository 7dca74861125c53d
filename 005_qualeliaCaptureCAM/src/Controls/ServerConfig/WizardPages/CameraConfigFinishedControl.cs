/*
 * Summary page shown at the end of the camera configuration wizard. Its constructor builds the
 * designer layout, loads the view model, and then binds read-only labels for camera name, type,
 * storage location and apply error message. It also ties the visibility of the progress panel and
 * the location rows to view model flags.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraWaitForm;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages
{
	public partial class CameraConfigFinishedControl : WizardBaseDesigner
    {
        
        public CameraConfigFinishedControl(CameraConfigViewModel camConfigViewModel)
            : base()
        {
            InitializeComponent();
            // InitBinding reads vm, so it has to run after InitData has received the view model.
            InitData(camConfigViewModel);
            InitBinding();
        }

        void InitBinding()
        {
            // Gives the layout its own BindingContext, so the bindings on its labels and items are
            // managed apart from the hosting form's context.
            this.layout.UseLocalBindingContext = true;

            // The bindings use DataSourceUpdateMode.Never, so data only flows from the view model
            // to the page.
            lblCamName.DataBindings.Add(
                    "Text", vm,
                    "CameraName", false, DataSourceUpdateMode.Never);

            lblCamType.DataBindings.Add(
                    "Text", vm,
                    "CamType", false, DataSourceUpdateMode.Never);

            lblFeedback.DataBindings.Add(
                    "Text", vm,
                    "ApplyErrorMessage", false, DataSourceUpdateMode.Never);

            // There may be no storage configuration. In that case the location label is left empty
            // and unbound.
            var storage = vm.CreateOrGetStorageConfig();
            if (storage != null)
            {
                lblLocation.DataBindings.Add(
                    "Text", storage,

                    "StoragePath", false, DataSourceUpdateMode.Never);
            }
            else
            {
                this.lblLocation.Text = String.Empty;
            }

            // The progress panel's content is visible only while ApplyingConfiguration is true.
            layoutItemProgress.DataBindings.Add(
                "ContentVisible", vm,
                "ApplyingConfiguration", false, DataSourceUpdateMode.Never);

            // Both location rows, value and caption, follow RecordingMode. Formatting is enabled
            // so the bound value is converted for ContentVisible.
            this.layoutControlItemLocation.DataBindings.Add(
                "ContentVisible", vm,
                "RecordingMode", true, DataSourceUpdateMode.Never);

            this.layoutControlItemLocationText.DataBindings.Add(
                "ContentVisible", vm,
                "RecordingMode", true, DataSourceUpdateMode.Never);

            progress.Caption = Properties.Resources.Progress_PleaseWait;
        }

    }
}
