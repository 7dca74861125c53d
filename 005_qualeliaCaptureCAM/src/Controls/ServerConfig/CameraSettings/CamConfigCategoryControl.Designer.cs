namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    partial class CamConfigCategoryControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CamConfigCategoryControl));
            this.navigationControl = new DevExpress.XtraBars.Ribbon.BackstageViewControl();
            ((System.ComponentModel.ISupportInitialize)(this.navigationControl)).BeginInit();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.AllowGlyphSkinning = true;
            this.navigationControl.ColorScheme = DevExpress.XtraBars.Ribbon.RibbonControlColorScheme.Blue;
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Name = "navigationControl";
            this.navigationControl.SelectedTab = null;
            this.navigationControl.Style = DevExpress.XtraBars.Ribbon.BackstageViewStyle.Office2010;
            this.navigationControl.SelectedTabChanged += new DevExpress.XtraBars.Ribbon.BackstageViewItemEventHandler(this.navigationControl_SelectedTabChanged);
            // 
            // CamConfigCategoryControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.navigationControl);
            this.Name = "CamConfigCategoryControl";
            ((System.ComponentModel.ISupportInitialize)(this.navigationControl)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraBars.Ribbon.BackstageViewControl navigationControl;
    }
}
