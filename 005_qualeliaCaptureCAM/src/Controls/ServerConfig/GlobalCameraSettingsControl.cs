/*
 * Edits a view model's default root storage path through one text box, binding the box's value
 * two-way and its read-only state one-way from the view model.
 */
using System;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    public partial class GlobalCameraSettingsControl : BaseQualeliaDxControl, IEditable
    {
        public bool ReadOnly => vm.ConfigReadOnly;

        private GlobalCameraSettingsViewModel vm;

        public GlobalCameraSettingsControl(GlobalCameraSettingsViewModel vm)
        {
            if (vm == null)
            {
                throw new Exception("Unreferenced GlobalCameraSettingsViewModel passed");
            }
            // The view model must be set before InitBindings runs, since both bindings read it.
            this.vm = vm;
            InitializeComponent();
            InitBindings();
        }

        private void InitBindings()
        {
            // OnPropertyChanged writes each edit back to DefaultRootPath immediately, not on
            // validation.
            txtRoot.DataBindings.Add("EditValue", vm, "DefaultRootPath", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            // Never keeps this one-way, so only the view model sets the box's read-only state.
            txtRoot.DataBindings.Add("ReadOnly", vm, "ReadOnly", false, System.Windows.Forms.DataSourceUpdateMode.Never);
        }
    }
}
