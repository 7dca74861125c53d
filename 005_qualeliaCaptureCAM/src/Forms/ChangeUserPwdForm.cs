/*
 * Shows the user's name and two masked password boxes. CheckPassword runs from the dialog buttons
 * and returns false after a message when the entries differ or an administrator's password is
 * empty. The caller reads the result through GetPassword.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility.Forms;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Asks a user's new password twice; an administrator's password may not be empty.
    /// </summary>
    public class ChangeUserPwdForm : XtraForm
    {
        private readonly bool isAdmin;
        private TextEdit txtPassword;
        private TextEdit txtConfirm;

        public ChangeUserPwdForm(string userName, bool isAdmin)
        {
            this.isAdmin = isAdmin;
            Name = "ChangeUserPwdForm";
            Text = Properties.Resources.ChangePwdForm_Title;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(400, 180);
            EditorTable table = new EditorTable();
            table.AddRow(Properties.Resources.AddUserForm_UserName, new Label { Text = userName, AutoSize = true });
            txtPassword = table.AddRow("Password", new TextEdit());
            txtPassword.Properties.PasswordChar = '*';
            txtConfirm = table.AddRow("Password", new TextEdit());
            txtConfirm.Properties.PasswordChar = '*';
            table.AddDialogButtons(this, CheckPassword);
            Controls.Add(table);
        }

        private bool CheckPassword()
        {
            if (txtPassword.Text != txtConfirm.Text)
            {
                DialogForm.ShowMessage(this, Properties.Resources.ChangePwdForm_NoMatch, true);
                return false;
            }
            // For other users an empty password passes, and nothing here trims whitespace.
            if (isAdmin && string.IsNullOrEmpty(txtPassword.Text))
            {
                DialogForm.ShowMessage(this, Properties.Resources.ChangePwdForm_InvalidAdminPwd, true);
                return false;
            }
            return true;
        }

        /// <summary>The new password; false when the two entries differ.</summary>
        public bool GetPassword(out string password)
        {
            // The password is handed out even when the entries differ; the return value tells the
            // caller whether to use it.
            password = txtPassword.Text;
            return txtPassword.Text == txtConfirm.Text;
        }
    }
}
