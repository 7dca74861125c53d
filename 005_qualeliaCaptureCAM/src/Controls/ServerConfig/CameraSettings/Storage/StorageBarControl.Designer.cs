namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage
{
    partial class StorageBarControl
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
                barcontrol.OnBarResized -= barcontrol_OnBarResized;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StorageBarControl));
            this.panelProgress = new DevExpress.XtraWaitForm.ProgressPanel();
            this.barcontrol = new qualelia.CaptureCAM.Controls.General.StackedBarsControl();
            this.lblError = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // panelProgress
            // 
            this.panelProgress.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelProgress.Appearance.BackColor")));
            this.panelProgress.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.panelProgress, "panelProgress");
            this.panelProgress.Name = "panelProgress";
            // 
            // barcontrol
            // 
            this.barcontrol.AnnotationLabelKind = qualelia.CaptureCAM.Controls.General.AnnotationToLabelKind.BestFit;
            this.barcontrol.DataSource = null;
            resources.ApplyResources(this.barcontrol, "barcontrol");
            this.barcontrol.LabelPosition = qualelia.CaptureCAM.Controls.General.LabelPosition.BelowBar;
            this.barcontrol.MinValuePct = 0D;
            this.barcontrol.Name = "barcontrol";
            this.barcontrol.ReadOnly = false;
            this.barcontrol.RetainingValueFormat = "";
            this.barcontrol.ShowPercentages = false;
            this.barcontrol.ShowRetainingValue = false;
            this.barcontrol.Sum = 0D;
            this.barcontrol.UseBarColorForLabel = false;
            this.barcontrol.ValueFormat = "{0:0.0} GB";
            // 
            // lblError
            // 
            this.lblError.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblError.Appearance.Font")));
            this.lblError.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblError.Appearance.ForeColor")));
            this.lblError.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.Name = "lblError";
            // 
            // StorageBarControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelProgress);
            this.Controls.Add(this.barcontrol);
            this.Controls.Add(this.lblError);
            this.Name = "StorageBarControl";
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraWaitForm.ProgressPanel panelProgress;
        private General.StackedBarsControl barcontrol;
        private DevExpress.XtraEditors.LabelControl lblError;
    }
}
