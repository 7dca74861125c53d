/*
 * Wizard page that hosts a camera settings category control as its child. When a child is added,
 * it unhooks any earlier category control and attaches the new one. It then rebuilds its bindings
 * from that control's WizardBindingData and relays the child's ReadOnly changes outward. Image
 * index, loading state and tooltip come from the view model's IsLoadingSettings flag, so the
 * page's tree node can animate while settings load.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;


namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages
{
	public class CameraSettingsControl : WizardBaseDesigner, IEditable
    {
        /// <summary>
        /// The current hosted category control. It is null when no child is attached or the last
        /// added child is of another type.
        /// </summary>
        private CameraSettings.CamConfigCategoryControl configcontrol;

        public CameraSettingsControl()
		{
		}

        public CameraSettings.CamConfigCategoryControl ConfigControl
        {
            get
            {
                return configcontrol;
            }

        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Old bindings are dropped before the tracked child is swapped, so none stay tied to a
            // control that is no longer current.
            RemoveBinding();
            if (e.Control != null)
            {
                
                // unregister previous configcontrol
                if (configcontrol != null)
                {
                    configcontrol.PropertyChanged -= new PropertyChangedEventHandler(configcontrol_PropertyChanged);
                }

                // Any added control replaces the tracked one. A control that is not a
                // CamConfigCategoryControl leaves this null, and GetBindingData then returns null.
                configcontrol = e.Control as CameraSettings.CamConfigCategoryControl;

                // register wizardBindingdata change.
                if (configcontrol != null)
                {
                    configcontrol.PropertyChanged += new PropertyChangedEventHandler(configcontrol_PropertyChanged);
                }
                // Runs even when configcontrol is null, so bindings are rebuilt from the newly
                // added control's state.
                RefreshBinding();
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // Removing any child clears the bindings and the tracked category control, whichever
            // control was removed.
            RemoveBinding();
            // unregister previous configcontrol
            if (configcontrol != null)
            {
                // Unsubscribing with a new delegate works because delegates to the same method and
                // target compare equal.
                configcontrol.PropertyChanged -= new PropertyChangedEventHandler(configcontrol_PropertyChanged);
                configcontrol = null;
            }

            base.OnControlRemoved(e);
        }

        private void configcontrol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WizardBindingData")
            {
                // The child replaced its binding data, so bindings are rebuilt from the new
                // object.
                RefreshBinding();
            }
            if (e.PropertyName == "ReadOnly")
            {
                // Re-raised so that listeners on this page see the child's ReadOnly change.
                this.RaisePropertyChanged("ReadOnly");
            }
        }

        protected override IWizardBinder GetBindingData()
        {
            if (configcontrol == null)
            {
                return null;
            }
            else
            {
                return configcontrol.WizardBindingData;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (configcontrol != null)
                {
                    configcontrol.PropertyChanged -= new PropertyChangedEventHandler(configcontrol_PropertyChanged);
                    configcontrol = null;
                }
            }
            base.Dispose(disposing);
        }

		protected override string NodeName
		{
			get
			{
                return Properties.Resources.CameraConfiguration_Source;
			}
		}

        public override void OnClicked()
        {
            this.UpdateBodyControl(this, this.vm.CamConfigVmId);
        }

        public override int GetImageIndex()
        {
            if (vm.IsLoadingSettings)
            {
                // While settings are loading, the node image is the current frame taken from the
                // shared ProgressThread. Otherwise -1 is returned.
                return Util.ProgressThread.GetInstance().GetCurrentIndex(3);
            }
            else
            {
                return -1;
            }
        }

        public override bool IsLoading
        {
            get
            {
                return vm.IsLoadingSettings;
            }
        }

        public override string Tooltip
        {
            get
            {
                if (vm.IsLoadingSettings)
                {
                    return Properties.Resources.CameraConfiguration_LoginTooltip;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public override CamConfigControlType ControlType
        {
            get
            {
                return CamConfigControlType.Settings;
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
			// CameraSettingsControl
			// 
			this.Name = "CameraSettingsControl";
			this.ResumeLayout(false);

		}

		#endregion

        # region IEditable
        public bool ReadOnly
        {
            get
            {
                // Read from ChildControl rather than configcontrol. A child that does not
                // implement IEditable counts as editable.
                var editCtrl = ChildControl as IEditable;

                if (editCtrl == null)
                    return false;

                return editCtrl.ReadOnly;
            }
        }
#endregion
    }
}
