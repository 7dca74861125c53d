namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    partial class BaseCameraAccessControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseCameraAccessControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition4 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition5 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition6 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition7 = new DevExpress.XtraLayout.RowDefinition();
            this.lblAddressCaption = new DevExpress.XtraEditors.LabelControl();
            this.layoutlogin = new DevExpress.XtraLayout.LayoutControl();
            this.txtPortNr = new DevExpress.XtraEditors.TextEdit();
            this.ckUsePort = new DevExpress.XtraEditors.CheckEdit();
            this.txtAddress = new DevExpress.XtraEditors.ButtonEdit();
            this.lblAccessErrorMsg = new DevExpress.XtraEditors.LabelControl();
            this.btnLogin = new DevExpress.XtraEditors.SimpleButton();
            this.txtPwd = new DevExpress.XtraEditors.TextEdit();
            this.txtLoginName = new DevExpress.XtraEditors.TextEdit();
            this.lblLoginNameCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblPwdCaption = new DevExpress.XtraEditors.LabelControl();
            this.layoutGroupLogin = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.loginProgress = new DevExpress.XtraWaitForm.ProgressPanel();
            this.btnCancelLogin = new DevExpress.XtraEditors.SimpleButton();
            this.panellogin = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.layoutlogin)).BeginInit();
            this.layoutlogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPortNr.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ckUsePort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPwd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLoginName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupLogin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panellogin)).BeginInit();
            this.panellogin.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAddressCaption
            // 
            resources.ApplyResources(this.lblAddressCaption, "lblAddressCaption");
            this.lblAddressCaption.Name = "lblAddressCaption";
            this.lblAddressCaption.StyleController = this.layoutlogin;
            // 
            // layoutlogin
            // 
            this.layoutlogin.AllowCustomization = false;
            this.layoutlogin.Controls.Add(this.txtPortNr);
            this.layoutlogin.Controls.Add(this.ckUsePort);
            this.layoutlogin.Controls.Add(this.txtAddress);
            this.layoutlogin.Controls.Add(this.lblAccessErrorMsg);
            this.layoutlogin.Controls.Add(this.btnLogin);
            this.layoutlogin.Controls.Add(this.txtPwd);
            this.layoutlogin.Controls.Add(this.txtLoginName);
            this.layoutlogin.Controls.Add(this.lblAddressCaption);
            this.layoutlogin.Controls.Add(this.lblLoginNameCaption);
            this.layoutlogin.Controls.Add(this.lblPwdCaption);
            resources.ApplyResources(this.layoutlogin, "layoutlogin");
            this.layoutlogin.Name = "layoutlogin";
            this.layoutlogin.Root = this.layoutGroupLogin;
            // 
            // txtPortNr
            // 
            resources.ApplyResources(this.txtPortNr, "txtPortNr");
            this.txtPortNr.Name = "txtPortNr";
            this.txtPortNr.Properties.Mask.EditMask = resources.GetString("txtPortNr.Properties.Mask.EditMask");
            this.txtPortNr.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("txtPortNr.Properties.Mask.MaskType")));
            this.txtPortNr.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("txtPortNr.Properties.Mask.UseMaskAsDisplayFormat")));
            this.txtPortNr.StyleController = this.layoutlogin;
            // 
            // ckUsePort
            // 
            this.ckUsePort.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.ckUsePort, "ckUsePort");
            this.ckUsePort.Name = "ckUsePort";
            this.ckUsePort.Properties.Caption = resources.GetString("ckUsePort.Properties.Caption");
            this.ckUsePort.Properties.HotTrackWhenReadOnly = false;
            this.ckUsePort.StyleController = this.layoutlogin;
            // 
            // txtAddress
            // 
            resources.ApplyResources(this.txtAddress, "txtAddress");
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("txtAddress.Properties.Buttons"))))});
            this.txtAddress.StyleController = this.layoutlogin;
            // 
            // lblAccessErrorMsg
            // 
            this.lblAccessErrorMsg.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblAccessErrorMsg.Appearance.Font")));
            this.lblAccessErrorMsg.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblAccessErrorMsg.Appearance.ForeColor")));
            this.lblAccessErrorMsg.Appearance.Options.UseFont = true;
            this.lblAccessErrorMsg.Appearance.Options.UseForeColor = true;
            this.lblAccessErrorMsg.Appearance.Options.UseTextOptions = true;
            this.lblAccessErrorMsg.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.lblAccessErrorMsg.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblAccessErrorMsg.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.lblAccessErrorMsg, "lblAccessErrorMsg");
            this.lblAccessErrorMsg.Name = "lblAccessErrorMsg";
            this.lblAccessErrorMsg.StyleController = this.layoutlogin;
            // 
            // btnLogin
            // 
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.StyleController = this.layoutlogin;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // txtPwd
            // 
            resources.ApplyResources(this.txtPwd, "txtPwd");
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.Properties.PasswordChar = '*';
            this.txtPwd.StyleController = this.layoutlogin;
            // 
            // txtLoginName
            // 
            resources.ApplyResources(this.txtLoginName, "txtLoginName");
            this.txtLoginName.Name = "txtLoginName";
            this.txtLoginName.StyleController = this.layoutlogin;
            // 
            // lblLoginNameCaption
            // 
            resources.ApplyResources(this.lblLoginNameCaption, "lblLoginNameCaption");
            this.lblLoginNameCaption.Name = "lblLoginNameCaption";
            this.lblLoginNameCaption.StyleController = this.layoutlogin;
            // 
            // lblPwdCaption
            // 
            resources.ApplyResources(this.lblPwdCaption, "lblPwdCaption");
            this.lblPwdCaption.Name = "lblPwdCaption";
            this.lblPwdCaption.StyleController = this.layoutlogin;
            // 
            // layoutGroupLogin
            // 
            this.layoutGroupLogin.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutGroupLogin.GroupBordersVisible = false;
            this.layoutGroupLogin.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem10,
            this.layoutControlItem11,
            this.layoutControlItem8,
            this.layoutControlItem1,
            this.layoutControlItem7,
            this.layoutControlItem4,
            this.layoutControlItem9,
            this.layoutControlItem6});
            this.layoutGroupLogin.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutGroupLogin.Location = new System.Drawing.Point(0, 0);
            this.layoutGroupLogin.Name = "layoutGroupLogin";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 86D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 127D;
            columnDefinition3.SizeType = System.Windows.Forms.SizeType.Absolute;
            columnDefinition3.Width = 64D;
            columnDefinition4.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition4.Width = 350D;
            this.layoutGroupLogin.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3,
            columnDefinition4});
            rowDefinition1.Height = 10D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.Absolute;
            rowDefinition2.Height = 20D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition3.Height = 20D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition4.Height = 20D;
            rowDefinition4.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition5.Height = 20D;
            rowDefinition5.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition6.Height = 20D;
            rowDefinition6.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition7.Height = 64D;
            rowDefinition7.SizeType = System.Windows.Forms.SizeType.Absolute;
            this.layoutGroupLogin.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3,
            rowDefinition4,
            rowDefinition5,
            rowDefinition6,
            rowDefinition7});
            this.layoutGroupLogin.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 10, 0, 10);
            this.layoutGroupLogin.Size = new System.Drawing.Size(647, 214);
            this.layoutGroupLogin.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lblLoginNameCaption;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 62);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutControlItem2.Size = new System.Drawing.Size(86, 26);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.lblPwdCaption;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 88);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.OptionsTableLayoutItem.RowIndex = 4;
            this.layoutControlItem3.Size = new System.Drawing.Size(86, 26);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.btnLogin;
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 114);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.OptionsTableLayoutItem.ColumnSpan = 3;
            this.layoutControlItem10.OptionsTableLayoutItem.RowIndex = 5;
            this.layoutControlItem10.Size = new System.Drawing.Size(277, 26);
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.lblAccessErrorMsg;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 140);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.OptionsTableLayoutItem.ColumnSpan = 3;
            this.layoutControlItem11.OptionsTableLayoutItem.RowIndex = 6;
            this.layoutControlItem11.Size = new System.Drawing.Size(277, 64);
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.ckUsePort;
            this.layoutControlItem8.Location = new System.Drawing.Point(86, 36);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem8.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem8.Size = new System.Drawing.Size(127, 26);
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblAddressCaption;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 10);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem1.Size = new System.Drawing.Size(86, 26);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.txtPwd;
            this.layoutControlItem7.Location = new System.Drawing.Point(86, 88);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem7.OptionsTableLayoutItem.ColumnSpan = 2;
            this.layoutControlItem7.OptionsTableLayoutItem.RowIndex = 4;
            this.layoutControlItem7.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 3, 2);
            this.layoutControlItem7.Size = new System.Drawing.Size(191, 26);
            this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.txtAddress;
            this.layoutControlItem4.Location = new System.Drawing.Point(86, 10);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(194, 24);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnSpan = 2;
            this.layoutControlItem4.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem4.Size = new System.Drawing.Size(191, 26);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.txtPortNr;
            this.layoutControlItem9.Location = new System.Drawing.Point(213, 36);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.OptionsTableLayoutItem.ColumnIndex = 2;
            this.layoutControlItem9.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem9.Size = new System.Drawing.Size(64, 26);
            this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem9.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.txtLoginName;
            this.layoutControlItem6.Location = new System.Drawing.Point(86, 62);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem6.OptionsTableLayoutItem.ColumnSpan = 2;
            this.layoutControlItem6.OptionsTableLayoutItem.RowIndex = 3;
            this.layoutControlItem6.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 3, 2);
            this.layoutControlItem6.Size = new System.Drawing.Size(191, 26);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // loginProgress
            // 
            this.loginProgress.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("loginProgress.Appearance.BackColor")));
            this.loginProgress.Appearance.Options.UseBackColor = true;
            this.loginProgress.AppearanceCaption.Font = ((System.Drawing.Font)(resources.GetObject("resource.Font")));
            this.loginProgress.AppearanceCaption.Options.UseFont = true;
            this.loginProgress.AppearanceDescription.Font = ((System.Drawing.Font)(resources.GetObject("resource.Font1")));
            this.loginProgress.AppearanceDescription.Options.UseFont = true;
            this.loginProgress.AppearanceDescription.Options.UseTextOptions = true;
            this.loginProgress.AppearanceDescription.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.loginProgress, "loginProgress");
            this.loginProgress.Name = "loginProgress";
            // 
            // btnCancelLogin
            // 
            resources.ApplyResources(this.btnCancelLogin, "btnCancelLogin");
            this.btnCancelLogin.Name = "btnCancelLogin";
            this.btnCancelLogin.Click += new System.EventHandler(this.btnCancelLogin_Click);
            // 
            // panellogin
            // 
            this.panellogin.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panellogin.Controls.Add(this.layoutlogin);
            resources.ApplyResources(this.panellogin, "panellogin");
            this.panellogin.Name = "panellogin";
            // 
            // BaseCameraAccessControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("BaseCameraAccessControl.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panellogin);
            this.Controls.Add(this.loginProgress);
            this.Controls.Add(this.btnCancelLogin);
            this.Name = "BaseCameraAccessControl";
            ((System.ComponentModel.ISupportInitialize)(this.layoutlogin)).EndInit();
            this.layoutlogin.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtPortNr.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ckUsePort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPwd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLoginName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupLogin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panellogin)).EndInit();
            this.panellogin.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.ButtonEdit txtAddress;
        /// <summary>
        /// Camera address: IP:port  or http:///host:port
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lblAddressCaption;
        private DevExpress.XtraEditors.SimpleButton btnLogin;
        private DevExpress.XtraEditors.LabelControl lblAccessErrorMsg;
        private DevExpress.XtraEditors.TextEdit txtPwd;
        private DevExpress.XtraEditors.TextEdit txtLoginName;
        private DevExpress.XtraEditors.LabelControl lblPwdCaption;
        private DevExpress.XtraEditors.LabelControl lblLoginNameCaption;
        private DevExpress.XtraLayout.LayoutControl layoutlogin;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupLogin;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraWaitForm.ProgressPanel loginProgress;
        private DevExpress.XtraEditors.PanelControl panellogin;
        private DevExpress.XtraEditors.SimpleButton btnCancelLogin;
        private DevExpress.XtraEditors.CheckEdit ckUsePort;
        private DevExpress.XtraEditors.TextEdit txtPortNr;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;

    }
}
