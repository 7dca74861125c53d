/*
 * Wizard page for a camera's storage settings. It takes its binding data directly from its child
 * control and reports ReadOnly from that child.
 */
using System.Windows.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages
{
    [System.Reflection.Obfuscation]
	public class StorageSettingsControl : WizardBaseDesigner, IEditable
    {
        public StorageSettingsControl()
            :base()
		{
		}

        protected override IWizardBinder GetBindingData()
        {
            // Returns null when the child is absent or is not an IWizardBinder.
            return ChildControl as IWizardBinder;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

		protected override string NodeName
		{
			get
			{
                return Properties.Resources.CameraConfiguration_Storage;
			}
		}

        public override void OnClicked()
        {
            // Clicking the node shows this page in the body area for the view model's camera
            // configuration id.
            this.UpdateBodyControl(this, this.vm.CamConfigVmId);
        }

        public override CamConfigControlType ControlType
        {
            get
            {
                return CamConfigControlType.Storage;
            }
        }

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
			// 
			// StorageSettingsControl
			// 
            this.Name = "StorageSettingsControl";
            this.ResumeLayout(false);
		}

		#endregion

        #region IEditable Members

        public bool ReadOnly
        {
            get
            {
                // With no IEditable child the page reports false, meaning editable.
                var editCtrl = ChildControl as IEditable;

                if (editCtrl == null)
                    return false;

                return editCtrl.ReadOnly;
            }
        }

        #endregion
    }
}
