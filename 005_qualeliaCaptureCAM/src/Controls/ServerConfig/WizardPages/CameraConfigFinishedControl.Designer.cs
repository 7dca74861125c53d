using DevExpress.XtraEditors;
namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages
{
    partial class CameraConfigFinishedControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		private LabelControl lblLocationText;
		private LabelControl lblCamTypeText;
		private LabelControl lblCamNameText;
		private LabelControl lblLocation;
		private LabelControl lblCamType;
		private LabelControl lblCamName;
		private DevExpress.XtraWaitForm.ProgressPanel progress;
		private LabelControl lblFeedback;
		private DevExpress.XtraLayout.LayoutControl layout;
		private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemLocationText;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemLocation;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
		private DevExpress.XtraLayout.LayoutControlItem layoutItemProgress;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraConfigFinishedControl));
            this.lblFeedback = new DevExpress.XtraEditors.LabelControl();
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.lblCamName = new DevExpress.XtraEditors.LabelControl();
            this.progress = new DevExpress.XtraWaitForm.ProgressPanel();
            this.lblCamTypeText = new DevExpress.XtraEditors.LabelControl();
            this.lblCamNameText = new DevExpress.XtraEditors.LabelControl();
            this.lblLocation = new DevExpress.XtraEditors.LabelControl();
            this.lblLocationText = new DevExpress.XtraEditors.LabelControl();
            this.lblCamType = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemLocationText = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemLocation = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemProgress = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLocationText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFeedback
            // 
            this.lblFeedback.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblFeedback.Appearance.Font")));
            this.lblFeedback.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblFeedback.Appearance.ForeColor")));
            this.lblFeedback.Appearance.Options.UseFont = true;
            this.lblFeedback.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.lblFeedback, "lblFeedback");
            this.lblFeedback.Name = "lblFeedback";
            this.lblFeedback.StyleController = this.layout;
            // 
            // layout
            // 
            this.layout.AllowCustomization = false;
            this.layout.Controls.Add(this.lblCamName);
            this.layout.Controls.Add(this.progress);
            this.layout.Controls.Add(this.lblCamTypeText);
            this.layout.Controls.Add(this.lblFeedback);
            this.layout.Controls.Add(this.lblCamNameText);
            this.layout.Controls.Add(this.lblLocation);
            this.layout.Controls.Add(this.lblLocationText);
            this.layout.Controls.Add(this.lblCamType);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.Root = this.layoutControlGroup1;
            // 
            // lblCamName
            // 
            this.lblCamName.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblCamName.Appearance.Font")));
            this.lblCamName.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lblCamName, "lblCamName");
            this.lblCamName.Name = "lblCamName";
            this.lblCamName.StyleController = this.layout;
            // 
            // progress
            // 
            this.progress.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progress.Appearance.BackColor")));
            this.progress.Appearance.Options.UseBackColor = true;
            this.progress.AutoHeight = true;
            resources.ApplyResources(this.progress, "progress");
            this.progress.Name = "progress";
            this.progress.StyleController = this.layout;
            // 
            // lblCamTypeText
            // 
            resources.ApplyResources(this.lblCamTypeText, "lblCamTypeText");
            this.lblCamTypeText.Name = "lblCamTypeText";
            this.lblCamTypeText.StyleController = this.layout;
            // 
            // lblCamNameText
            // 
            resources.ApplyResources(this.lblCamNameText, "lblCamNameText");
            this.lblCamNameText.Name = "lblCamNameText";
            this.lblCamNameText.StyleController = this.layout;
            // 
            // lblLocation
            // 
            this.lblLocation.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblLocation.Appearance.Font")));
            this.lblLocation.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lblLocation, "lblLocation");
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.StyleController = this.layout;
            // 
            // lblLocationText
            // 
            resources.ApplyResources(this.lblLocationText, "lblLocationText");
            this.lblLocationText.Name = "lblLocationText";
            this.lblLocationText.StyleController = this.layout;
            // 
            // lblCamType
            // 
            this.lblCamType.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblCamType.Appearance.Font")));
            this.lblCamType.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lblCamType, "lblCamType");
            this.lblCamType.Name = "lblCamType";
            this.lblCamType.StyleController = this.layout;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItemLocationText,
            this.layoutControlItem5,
            this.layoutControlItemLocation,
            this.layoutControlItem7,
            this.layoutItemProgress});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(473, 247);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblCamNameText;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 4, 2);
            this.layoutControlItem1.Size = new System.Drawing.Size(93, 20);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblCamName;
            this.layoutControlItem2.Location = new System.Drawing.Point(93, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(360, 20);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.lblCamTypeText;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 20);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 4, 2);
            this.layoutControlItem3.Size = new System.Drawing.Size(93, 20);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItemLocationText
            // 
            this.layoutControlItemLocationText.Control = this.lblLocationText;
            this.layoutControlItemLocationText.Location = new System.Drawing.Point(0, 40);
            this.layoutControlItemLocationText.Name = "layoutControlItemLocationText";
            this.layoutControlItemLocationText.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 4, 2);
            this.layoutControlItemLocationText.Size = new System.Drawing.Size(93, 20);
            this.layoutControlItemLocationText.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemLocationText.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.lblCamType;
            this.layoutControlItem5.Location = new System.Drawing.Point(93, 20);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(360, 20);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItemLocation
            // 
            this.layoutControlItemLocation.Control = this.lblLocation;
            this.layoutControlItemLocation.Location = new System.Drawing.Point(93, 40);
            this.layoutControlItemLocation.Name = "layoutControlItemLocation";
            this.layoutControlItemLocation.Size = new System.Drawing.Size(360, 20);
            this.layoutControlItemLocation.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemLocation.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.lblFeedback;
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 60);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 5, 2);
            this.layoutControlItem7.Size = new System.Drawing.Size(453, 23);
            this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            // 
            // layoutItemProgress
            // 
            this.layoutItemProgress.Control = this.progress;
            this.layoutItemProgress.Location = new System.Drawing.Point(0, 83);
            this.layoutItemProgress.Name = "layoutItemProgress";
            this.layoutItemProgress.Size = new System.Drawing.Size(453, 144);
            this.layoutItemProgress.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemProgress.TextVisible = false;
            // 
            // CameraConfigFinishedControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layout);
            this.Name = "CameraConfigFinishedControl";
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLocationText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemProgress)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		protected override string NodeName
		{
			get
			{
				return "";
			}
		}

		public override void OnClicked()
		{
		}

		public override CamConfigControlType ControlType
		{
			get
			{
				return CamConfigControlType.None;
			}
		}

    }
}
