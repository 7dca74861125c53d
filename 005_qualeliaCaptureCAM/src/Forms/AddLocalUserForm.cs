/*
 * Collects a name, and for a user a password typed twice, and checks them when the dialog buttons
 * call CheckInput. The caller reads UserName and Password. For a group no password boxes are
 * created and Password is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility.Forms;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Asks the name (and for a user the password, twice) of a new local user or user group; a
    /// name already in use is refused.
    /// </summary>
    public class AddLocalUserForm : XtraForm
    {
        private readonly List<string> existingNames;
        private readonly bool isUserGroup;
        private TextEdit txtName;
        private TextEdit txtPassword;
        private TextEdit txtConfirm;

        /// <summary>
        /// The name is trimmed, so surrounding spaces neither count nor make a name differ from an
        /// existing one.
        /// </summary>
        public string UserName { get { return txtName.Text.Trim(); } }

        /// <summary>
        /// A group has no password boxes; returning an empty string avoids reading the unset
        /// txtPassword.
        /// </summary>
        public string Password { get { return isUserGroup ? string.Empty : txtPassword.Text; } }

        public AddLocalUserForm(List<string> existingNames, bool isUserGroup)
        {
            // A null list is replaced by an empty one, so CheckInput can call Exists without a
            // null check.
            this.existingNames = existingNames ?? new List<string>();
            this.isUserGroup = isUserGroup;
            Name = "AddLocalUserForm";
            Text = isUserGroup ? Properties.Resources.AddUserForm_UserGroupTitle : Properties.Resources.AddUserForm_UserTitle;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(400, 180);
            EditorTable table = new EditorTable();
            txtName = table.AddRow(isUserGroup ? Properties.Resources.AddUserForm_UserGroupName : Properties.Resources.AddUserForm_UserName, new TextEdit());
            if (!isUserGroup)
            {
                txtPassword = table.AddRow("Password", new TextEdit());
                txtPassword.Properties.PasswordChar = '*';
                txtConfirm = table.AddRow("Password", new TextEdit());
                txtConfirm.Properties.PasswordChar = '*';
            }
            table.AddDialogButtons(this, CheckInput);
            Controls.Add(table);
        }

        private bool CheckInput()
        {
            // Compares the trimmed name and ignores case, so "Admin " is refused when "admin"
            // already exists.
            if (string.IsNullOrEmpty(UserName) || existingNames.Exists(name => string.Equals(name, UserName, StringComparison.OrdinalIgnoreCase)))
            {
                DialogForm.ShowMessage(this, Properties.Resources.AddUserForm_Warning, true);
                return false;
            }
            if (isUserGroup)
                return true;
            if (txtPassword.Text != txtConfirm.Text)
            {
                DialogForm.ShowMessage(this, Properties.Resources.ChangePwdForm_NoMatch, true);
                return false;
            }
            // An empty password passes, but one made only of spaces is refused: "   " has length 3
            // and trims to length 0.
            if (txtPassword.Text.Length > 0 && txtPassword.Text.Trim().Length == 0)
            {
                DialogForm.ShowMessage(this, Properties.Resources.AddUserForm_OnlySpacesInThePwd, true);
                return false;
            }
            return true;
        }
    }
}
