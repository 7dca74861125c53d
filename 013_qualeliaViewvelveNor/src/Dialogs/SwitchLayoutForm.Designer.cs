namespace qualelia.View.velveNor.Dialogs
{
    partial class SwitchLayoutForm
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwitchLayoutForm));
            this.lblCaption = new System.Windows.Forms.Label();
            this.rbPrevious = new System.Windows.Forms.RadioButton();
            this.rbSpecific = new System.Windows.Forms.RadioButton();
            this.cbLayouts = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.errprovider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errprovider)).BeginInit();
            this.SuspendLayout();
            //
            // lblCaption
            //
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.Name = "lblCaption";
            //
            // rbPrevious
            //
            resources.ApplyResources(this.rbPrevious, "rbPrevious");
            this.rbPrevious.Name = "rbPrevious";
            this.rbPrevious.UseVisualStyleBackColor = true;
            this.rbPrevious.CheckedChanged += new System.EventHandler(rbPrevious_CheckedChanged);
            //
            // rbSpecific
            //
            resources.ApplyResources(this.rbSpecific, "rbSpecific");
            this.rbSpecific.Checked = true;
            this.rbSpecific.Name = "rbSpecific";
            this.rbSpecific.TabStop = true;
            this.rbSpecific.UseVisualStyleBackColor = true;
            //
            // cbLayouts
            //
            this.cbLayouts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLayouts.FormattingEnabled = true;
            resources.ApplyResources(this.cbLayouts, "cbLayouts");
            this.cbLayouts.Name = "cbLayouts";
            //
            // button1
            //
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // errprovider
            //
            this.errprovider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this.errprovider.ContainerControl = this;
            //
            // SwitchLayoutForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.cbLayouts);
            this.Controls.Add(this.rbSpecific);
            this.Controls.Add(this.rbPrevious);
            this.Controls.Add(this.lblCaption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "SwitchLayoutForm";
            this.Resize += new System.EventHandler(this.SwitchLayoutForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.errprovider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.RadioButton rbPrevious;
        private System.Windows.Forms.RadioButton rbSpecific;
        private System.Windows.Forms.ComboBox cbLayouts;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ErrorProvider errprovider;
    }
}
