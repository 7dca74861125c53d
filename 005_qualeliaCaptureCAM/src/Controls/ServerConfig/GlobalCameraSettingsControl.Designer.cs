namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    partial class GlobalCameraSettingsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalCameraSettingsControl));
            this.grpStorage = new DevExpress.XtraEditors.GroupControl();
            this.txtRoot = new DevExpress.XtraEditors.TextEdit();
            this.lblRoot = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grpStorage)).BeginInit();
            this.grpStorage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtRoot.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpStorage
            // 
            resources.ApplyResources(this.grpStorage, "grpStorage");
            this.grpStorage.Controls.Add(this.txtRoot);
            this.grpStorage.Controls.Add(this.lblRoot);
            this.grpStorage.Name = "grpStorage";
            // 
            // txtRoot
            // 
            resources.ApplyResources(this.txtRoot, "txtRoot");
            this.txtRoot.Name = "txtRoot";
            // 
            // lblRoot
            // 
            resources.ApplyResources(this.lblRoot, "lblRoot");
            this.lblRoot.Name = "lblRoot";
            // 
            // GlobalCameraSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpStorage);
            this.Name = "GlobalCameraSettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.grpStorage)).EndInit();
            this.grpStorage.ResumeLayout(false);
            this.grpStorage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtRoot.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.GroupControl grpStorage;
        private DevExpress.XtraEditors.TextEdit txtRoot;
        private DevExpress.XtraEditors.LabelControl lblRoot;
    }
}
