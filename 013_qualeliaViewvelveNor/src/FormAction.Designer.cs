using qualelia.View.Utility;
namespace qualelia.View.velveNor
{
    partial class FormAction
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox comboTemp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboEdge;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown udTemp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton radioOffset;
        private System.Windows.Forms.GroupBox gbMode;
        private System.Windows.Forms.RadioButton radioLive;
        private System.Windows.Forms.GroupBox gbTrigger;
        private System.Windows.Forms.RadioButton radioTrigger;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown udMinutes;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown udHoures;
        private System.Windows.Forms.NumericUpDown udSeconds;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox gbReplay;
        private System.Windows.Forms.GroupBox gbOffset;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox gbDuration;
        private System.Windows.Forms.Label lbSecDur;
        private System.Windows.Forms.NumericUpDown numBackToLiveTime;
        private System.Windows.Forms.CheckBox ckReturnToLive;
        private DevExpress.XtraLayout.LayoutControl lcReplay;
        private DevExpress.XtraLayout.LayoutControlGroup lcgReplay;
        private DevExpress.XtraEditors.TextEdit txtSpeed;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private System.Windows.Forms.ComboBox comboOffsetTemp;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox ckOffset;

        private void Replace(System.Windows.Forms.Control cNew, System.Windows.Forms.Control cOld)
        {
            cNew.Bounds = cOld.Bounds;
            cNew.Anchor = cOld.Anchor;
            cNew.TabIndex = cOld.TabIndex;
            cOld.Parent.Controls.Add(cNew);
            cOld.Parent.Controls.Remove(cOld);
            cOld.Dispose();
        }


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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAction));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            this.comboTemp = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboEdge = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.udTemp = new System.Windows.Forms.NumericUpDown();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.radioOffset = new System.Windows.Forms.RadioButton();
            this.gbMode = new System.Windows.Forms.GroupBox();
            this.radioTrigger = new System.Windows.Forms.RadioButton();
            this.radioLive = new System.Windows.Forms.RadioButton();
            this.gbTrigger = new System.Windows.Forms.GroupBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.udSeconds = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.udMinutes = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.udHoures = new System.Windows.Forms.NumericUpDown();
            this.gbReplay = new System.Windows.Forms.GroupBox();
            this.lcReplay = new DevExpress.XtraLayout.LayoutControl();
            this.txtSpeed = new DevExpress.XtraEditors.TextEdit();
            this.lcgReplay = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.gbOffset = new System.Windows.Forms.GroupBox();
            this.comboOffsetTemp = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.ckOffset = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.gbDuration = new System.Windows.Forms.GroupBox();
            this.lbSecDur = new System.Windows.Forms.Label();
            this.numBackToLiveTime = new System.Windows.Forms.NumericUpDown();
            this.ckReturnToLive = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.udTemp)).BeginInit();
            this.gbMode.SuspendLayout();
            this.gbTrigger.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udSeconds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udHoures)).BeginInit();
            this.gbReplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcReplay)).BeginInit();
            this.lcReplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtSpeed.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgReplay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.gbOffset.SuspendLayout();
            this.gbDuration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBackToLiveTime)).BeginInit();
            this.SuspendLayout();
            // 
            // comboTemp
            // 
            resources.ApplyResources(this.comboTemp, "comboTemp");
            this.comboTemp.FormattingEnabled = true;
            this.comboTemp.Name = "comboTemp";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboEdge
            // 
            resources.ApplyResources(this.comboEdge, "comboEdge");
            this.comboEdge.FormattingEnabled = true;
            this.comboEdge.Items.AddRange(new object[] {
            resources.GetString("comboEdge.Items"),
            resources.GetString("comboEdge.Items1"),
            resources.GetString("comboEdge.Items2")});
            this.comboEdge.Name = "comboEdge";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // udTemp
            // 
            resources.ApplyResources(this.udTemp, "udTemp");
            this.udTemp.Name = "udTemp";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // radioOffset
            // 
            resources.ApplyResources(this.radioOffset, "radioOffset");
            this.radioOffset.Name = "radioOffset";
            this.radioOffset.TabStop = true;
            this.radioOffset.UseVisualStyleBackColor = true;
            this.radioOffset.CheckedChanged += new System.EventHandler(this.radioOffset_CheckedChanged);
            // 
            // gbMode
            // 
            resources.ApplyResources(this.gbMode, "gbMode");
            this.gbMode.Controls.Add(this.radioTrigger);
            this.gbMode.Controls.Add(this.radioOffset);
            this.gbMode.Controls.Add(this.radioLive);
            this.gbMode.Name = "gbMode";
            this.gbMode.TabStop = false;
            // 
            // radioTrigger
            // 
            resources.ApplyResources(this.radioTrigger, "radioTrigger");
            this.radioTrigger.Name = "radioTrigger";
            this.radioTrigger.TabStop = true;
            this.radioTrigger.UseVisualStyleBackColor = true;
            this.radioTrigger.CheckedChanged += new System.EventHandler(this.radioTriggered_CheckedChanged);
            // 
            // radioLive
            // 
            resources.ApplyResources(this.radioLive, "radioLive");
            this.radioLive.Name = "radioLive";
            this.radioLive.TabStop = true;
            this.radioLive.UseVisualStyleBackColor = true;
            this.radioLive.CheckedChanged += new System.EventHandler(this.radioLive_CheckedChanged);
            // 
            // gbTrigger
            // 
            resources.ApplyResources(this.gbTrigger, "gbTrigger");
            this.gbTrigger.Controls.Add(this.tbName);
            this.gbTrigger.Controls.Add(this.label8);
            this.gbTrigger.Controls.Add(this.udTemp);
            this.gbTrigger.Controls.Add(this.label2);
            this.gbTrigger.Controls.Add(this.comboTemp);
            this.gbTrigger.Controls.Add(this.label1);
            this.gbTrigger.Controls.Add(this.comboEdge);
            this.gbTrigger.Controls.Add(this.label3);
            this.gbTrigger.Name = "gbTrigger";
            this.gbTrigger.TabStop = false;
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // udSeconds
            // 
            resources.ApplyResources(this.udSeconds, "udSeconds");
            this.udSeconds.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.udSeconds.Name = "udSeconds";
            this.udSeconds.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // udMinutes
            // 
            resources.ApplyResources(this.udMinutes, "udMinutes");
            this.udMinutes.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.udMinutes.Name = "udMinutes";
            this.udMinutes.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // udHoures
            // 
            resources.ApplyResources(this.udHoures, "udHoures");
            this.udHoures.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.udHoures.Name = "udHoures";
            this.udHoures.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // gbReplay
            // 
            resources.ApplyResources(this.gbReplay, "gbReplay");
            this.gbReplay.Controls.Add(this.lcReplay);
            this.gbReplay.Controls.Add(this.label5);
            this.gbReplay.Name = "gbReplay";
            this.gbReplay.TabStop = false;
            // 
            // lcReplay
            // 
            this.lcReplay.AllowCustomization = false;
            resources.ApplyResources(this.lcReplay, "lcReplay");
            this.lcReplay.Controls.Add(this.txtSpeed);
            this.lcReplay.Name = "lcReplay";
            this.lcReplay.Root = this.lcgReplay;
            // 
            // txtSpeed
            // 
            resources.ApplyResources(this.txtSpeed, "txtSpeed");
            this.txtSpeed.Name = "txtSpeed";
            this.txtSpeed.Properties.Mask.EditMask = resources.GetString("txtSpeed.Properties.Mask.EditMask");
            this.txtSpeed.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("txtSpeed.Properties.Mask.MaskType")));
            this.txtSpeed.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("txtSpeed.Properties.Mask.UseMaskAsDisplayFormat")));
            this.txtSpeed.StyleController = this.lcReplay;
            this.txtSpeed.EditValueChanged += new System.EventHandler(this.txtSpeed_EditValueChanged);
            // 
            // lcgReplay
            // 
            this.lcgReplay.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.lcgReplay.GroupBordersVisible = false;
            this.lcgReplay.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1});
            this.lcgReplay.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.lcgReplay.Location = new System.Drawing.Point(0, 0);
            this.lcgReplay.Name = "lcgReplay";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 20D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 349D;
            this.lcgReplay.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2});
            rowDefinition1.Height = 27D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.lcgReplay.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1});
            this.lcgReplay.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.lcgReplay.Size = new System.Drawing.Size(369, 27);
            this.lcgReplay.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.txtSpeed;
            this.layoutControlItem1.Location = new System.Drawing.Point(20, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 0, 0, 0);
            this.layoutControlItem1.Size = new System.Drawing.Size(349, 27);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // gbOffset
            // 
            resources.ApplyResources(this.gbOffset, "gbOffset");
            this.gbOffset.Controls.Add(this.comboOffsetTemp);
            this.gbOffset.Controls.Add(this.label10);
            this.gbOffset.Controls.Add(this.ckOffset);
            this.gbOffset.Controls.Add(this.label9);
            this.gbOffset.Controls.Add(this.udSeconds);
            this.gbOffset.Controls.Add(this.label6);
            this.gbOffset.Controls.Add(this.label4);
            this.gbOffset.Controls.Add(this.udMinutes);
            this.gbOffset.Controls.Add(this.udHoures);
            this.gbOffset.Controls.Add(this.label7);
            this.gbOffset.Name = "gbOffset";
            this.gbOffset.TabStop = false;
            // 
            // comboOffsetTemp
            // 
            resources.ApplyResources(this.comboOffsetTemp, "comboOffsetTemp");
            this.comboOffsetTemp.FormattingEnabled = true;
            this.comboOffsetTemp.Name = "comboOffsetTemp";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // ckOffset
            // 
            resources.ApplyResources(this.ckOffset, "ckOffset");
            this.ckOffset.Checked = true;
            this.ckOffset.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckOffset.Name = "ckOffset";
            this.ckOffset.UseVisualStyleBackColor = true;
            this.ckOffset.CheckedChanged += new System.EventHandler(this.ckOffset_CheckedChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // gbDuration
            // 
            resources.ApplyResources(this.gbDuration, "gbDuration");
            this.gbDuration.Controls.Add(this.lbSecDur);
            this.gbDuration.Controls.Add(this.numBackToLiveTime);
            this.gbDuration.Controls.Add(this.ckReturnToLive);
            this.gbDuration.Name = "gbDuration";
            this.gbDuration.TabStop = false;
            // 
            // lbSecDur
            // 
            resources.ApplyResources(this.lbSecDur, "lbSecDur");
            this.lbSecDur.Name = "lbSecDur";
            // 
            // numBackToLiveTime
            // 
            resources.ApplyResources(this.numBackToLiveTime, "numBackToLiveTime");
            this.numBackToLiveTime.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.numBackToLiveTime.Name = "numBackToLiveTime";
            this.numBackToLiveTime.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // ckReturnToLive
            // 
            resources.ApplyResources(this.ckReturnToLive, "ckReturnToLive");
            this.ckReturnToLive.Name = "ckReturnToLive";
            this.ckReturnToLive.UseVisualStyleBackColor = true;
            this.ckReturnToLive.CheckedChanged += new System.EventHandler(this.ckReturnToLive_CheckedChanged);
            // 
            // FormAction
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.gbDuration);
            this.Controls.Add(this.gbReplay);
            this.Controls.Add(this.gbOffset);
            this.Controls.Add(this.gbTrigger);
            this.Controls.Add(this.gbMode);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAction";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.udTemp)).EndInit();
            this.gbMode.ResumeLayout(false);
            this.gbMode.PerformLayout();
            this.gbTrigger.ResumeLayout(false);
            this.gbTrigger.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udSeconds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udHoures)).EndInit();
            this.gbReplay.ResumeLayout(false);
            this.gbReplay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcReplay)).EndInit();
            this.lcReplay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtSpeed.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgReplay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.gbOffset.ResumeLayout(false);
            this.gbOffset.PerformLayout();
            this.gbDuration.ResumeLayout(false);
            this.gbDuration.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBackToLiveTime)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
