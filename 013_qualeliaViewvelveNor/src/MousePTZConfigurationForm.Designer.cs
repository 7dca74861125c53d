namespace qualelia.View.velveNor
{
    partial class MousePTZConfigurationForm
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MousePTZConfigurationForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.spPanDeadZone = new System.Windows.Forms.NumericUpDown();
            this.cbPanSpeedInverted = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.spPanSensitivity = new System.Windows.Forms.NumericUpDown();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbTiltSpeedInverted = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.spTiltDeadZone = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.spTiltSensitivity = new System.Windows.Forms.NumericUpDown();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbZoomSpeedInverted = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.spZoomSensitivity = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spPanDeadZone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spPanSensitivity)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spTiltDeadZone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spTiltSensitivity)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spZoomSensitivity)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.spPanDeadZone);
            this.groupBox1.Controls.Add(this.cbPanSpeedInverted);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.spPanSensitivity);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // spPanDeadZone
            // 
            resources.ApplyResources(this.spPanDeadZone, "spPanDeadZone");
            this.spPanDeadZone.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.spPanDeadZone.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.spPanDeadZone.Name = "spPanDeadZone";
            this.spPanDeadZone.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // cbPanSpeedInverted
            // 
            resources.ApplyResources(this.cbPanSpeedInverted, "cbPanSpeedInverted");
            this.cbPanSpeedInverted.Name = "cbPanSpeedInverted";
            this.cbPanSpeedInverted.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // spPanSensitivity
            // 
            this.spPanSensitivity.DecimalPlaces = 3;
            resources.ApplyResources(this.spPanSensitivity, "spPanSensitivity");
            this.spPanSensitivity.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.spPanSensitivity.Name = "spPanSensitivity";
            this.spPanSensitivity.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.cbTiltSpeedInverted);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.spTiltDeadZone);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.spTiltSensitivity);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cbTiltSpeedInverted
            // 
            resources.ApplyResources(this.cbTiltSpeedInverted, "cbTiltSpeedInverted");
            this.cbTiltSpeedInverted.Name = "cbTiltSpeedInverted";
            this.cbTiltSpeedInverted.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // spTiltDeadZone
            // 
            resources.ApplyResources(this.spTiltDeadZone, "spTiltDeadZone");
            this.spTiltDeadZone.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.spTiltDeadZone.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.spTiltDeadZone.Name = "spTiltDeadZone";
            this.spTiltDeadZone.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // spTiltSensitivity
            // 
            this.spTiltSensitivity.DecimalPlaces = 3;
            resources.ApplyResources(this.spTiltSensitivity, "spTiltSensitivity");
            this.spTiltSensitivity.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.spTiltSensitivity.Name = "spTiltSensitivity";
            this.spTiltSensitivity.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbZoomSpeedInverted);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.spZoomSensitivity);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // cbZoomSpeedInverted
            // 
            resources.ApplyResources(this.cbZoomSpeedInverted, "cbZoomSpeedInverted");
            this.cbZoomSpeedInverted.Name = "cbZoomSpeedInverted";
            this.cbZoomSpeedInverted.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // spZoomSensitivity
            // 
            this.spZoomSensitivity.DecimalPlaces = 3;
            resources.ApplyResources(this.spZoomSensitivity, "spZoomSensitivity");
            this.spZoomSensitivity.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.spZoomSensitivity.Name = "spZoomSensitivity";
            this.spZoomSensitivity.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // MousePTZConfigurationForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MousePTZConfigurationForm";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spPanDeadZone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spPanSensitivity)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spTiltDeadZone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spTiltSensitivity)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spZoomSensitivity)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown spPanSensitivity;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox cbPanSpeedInverted;
        private System.Windows.Forms.CheckBox cbTiltSpeedInverted;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown spTiltSensitivity;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown spPanDeadZone;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown spTiltDeadZone;
        private System.Windows.Forms.CheckBox cbZoomSpeedInverted;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown spZoomSensitivity;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnApply;
    }
}
