/*
 * Login dialogs and login checks. LoginForm lays out its controls in code and, on OK, packs the
 * user name, password, save choice and Windows mode into LoginData for the caller to read after
 * the dialog closes. AuthenticateAsync runs Authenticate on the thread pool. Authenticate either
 * takes the current Windows identity or checks name and password against a domain with
 * PrincipalContext, and turns any exception into a failed response. ChangePwdForm closes with OK
 * only when the new password and its confirmation match.
 */
using System;
using System.Drawing;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Asks for the login at a server: user ("user@domain" for a domain account), password and
    /// whether to keep the password. OK gives LoginData.
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// Message is set only when the check threw; a plain wrong password leaves Successful false
        /// and Message null.
        /// </summary>
        public class AuthenticationResult
        {
            public bool Successful;
            public string Message;
        }

        /// <summary>
        /// AuthenticationData stays null when an exception occurred before it was filled.
        /// </summary>
        public class AuthenticationResponseData
        {
            public AuthenticationResult Result;
            public LoginData AuthenticationData;
        }

        private readonly string serverAddress;
        private TextBox tbUserName;
        private TextBox tbPassword;
        private CheckBox cbSavePassword;
        private LoginData loginData;
        /// <summary>
        /// Set by SetAuthMode and copied into LoginData when OK is clicked.
        /// </summary>
        private bool bWindowsAuth;

        public LoginForm(string serverAddress)
        {
            this.serverAddress = serverAddress;
            Text = serverAddress;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(300, 130);

            tbUserName = new TextBox { Location = new Point(10, 10), Width = 280, Name = "tbUserName" };
            tbPassword = new TextBox { Location = new Point(10, 40), Width = 280, Name = "tbPassword", UseSystemPasswordChar = true };
            cbSavePassword = new CheckBox { Location = new Point(10, 70), Width = 280, Name = "cbSavePassword", Text = "SavePassword" };
            // Because the OK button carries DialogResult.OK, WinForms closes the modal dialog with
            // OK after OnOkClicked has run.
            Button btnOk = new Button { Location = new Point(130, 100), Width = 75, Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Location = new Point(215, 100), Width = 75, Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += OnOkClicked;
            Controls.AddRange(new Control[] { tbUserName, tbPassword, cbSavePassword, btnOk, btnCancel });
            // Enter triggers OK and Esc triggers Cancel.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string ServerAddress
        {
            get { return serverAddress; }
        }

        public string UserName
        {
            get { return tbUserName.Text; }
            // A null value is stored as an empty string.
            set { tbUserName.Text = value ?? ""; }
        }

        public string Password
        {
            get { return tbPassword.Text; }
            set { tbPassword.Text = value ?? ""; }
        }

        public bool ShowSavePassword
        {
            get { return cbSavePassword.Visible; }
            set { cbSavePassword.Visible = value; }
        }

        /// <summary>
        /// LoginData stays null until OK is clicked, so after a Cancel it is null.
        /// </summary>
        public LoginData LoginData
        {
            get { return loginData; }
        }

        /// <summary>
        /// The user name is given and can't be changed.
        /// </summary>
        public void ForceUserName(string userName)
        {
            UserName = userName;
            // ReadOnly keeps the forced name visible and selectable but not editable.
            tbUserName.ReadOnly = true;
        }

        /// <summary>
        /// bWindowsAuth: the current Windows user logs in, no name or password is asked.
        /// </summary>
        public void SetAuthMode(bool bWindowsAuth)
        {
            this.bWindowsAuth = bWindowsAuth;
            // In Windows mode both boxes are disabled, but whatever text they hold still goes into
            // LoginData on OK.
            tbUserName.Enabled = tbPassword.Enabled = !bWindowsAuth;
        }

        void OnOkClicked(object sender, EventArgs e)
        {
            // The LoginData comes from the dialog's fields only; no check against a server or
            // domain happens here.
            loginData = new LoginData(UserName, Password);
            loginData.SavePwd = cbSavePassword.Checked;
            loginData.DoWindowsAuth = bWindowsAuth;
            loginData.IsAuthenticated = true;
            loginData.Succeeded = true;
        }

        /// <summary>
        /// Starts checking a Windows login (bWindowsAuth: the current user) or a domain account
        /// against its domain; false when there is nothing to check.
        /// </summary>
        public static bool AuthenticateAsync(string userName, string pwd, bool bWindowsAuth, bool bSavePwd, string domain, out Task<AuthenticationResponseData> task)
        {
            task = null;
            // With neither Windows mode nor a domain there is nothing to check: the method returns
            // false and task stays null.
            if (!bWindowsAuth && String.IsNullOrEmpty(domain))
                return false;
            // The check runs on the thread pool; the caller waits on the task or continues from
            // it.
            task = Task.Run(() => Authenticate(userName, pwd, bWindowsAuth, bSavePwd, domain));
            return true;
        }

        static AuthenticationResponseData Authenticate(string userName, string pwd, bool bWindowsAuth, bool bSavePwd, string domain)
        {
            AuthenticationResponseData response = new AuthenticationResponseData();
            response.Result = new AuthenticationResult();
            try
            {
                LoginData data;
                if (bWindowsAuth)
                {
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    string name = identity.Name;
                    int i = name.IndexOf('\\');
                    data = new LoginData(i >= 0 ? name.Substring(i + 1) : name, "", i >= 0 ? name.Substring(0, i) : Environment.UserDomainName, null);
                    data.DoWindowsAuth = true;
                    response.Result.Successful = identity.IsAuthenticated;
                }
                else
                {
                    // The context is disposed right after the check. A failure to reach the domain
                    // throws and ends up in the catch, not as a false result.
                    using (PrincipalContext context = new PrincipalContext(ContextType.Domain, domain))
                        response.Result.Successful = context.ValidateCredentials(userName, pwd);
                    data = new LoginData(userName, pwd, domain, null);
                }
                data.SavePwd = bSavePwd;
                // IsAuthenticated mirrors the result, so the LoginData also exists when the check
                // failed.
                data.IsAuthenticated = response.Result.Successful;
                response.AuthenticationData = data;
            }
            catch (Exception ex)
            {
                // The log line names the user and the domain, not the password.
                CCLogger.DebugFormat("Authentication of {0}@{1} failed: {2}", userName, domain, ex.Message);
                response.Result.Successful = false;
                response.Result.Message = ex.Message;
            }
            return response;
        }
    }

    /// <summary>
    /// Asks for the current and a new password (twice) of the user at a server.
    /// </summary>
    public class ChangePwdForm : Form
    {
        private readonly string serverAddress;
        private TextBox tbOldPassword;
        /// <summary>
        /// The old password is only handed out through OldPassword; this form doesn't check it.
        /// </summary>
        private TextBox tbNewPassword;
        private TextBox tbConfirmPassword;

        public ChangePwdForm(string serverAddress)
        {
            this.serverAddress = serverAddress;
            Text = serverAddress;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(300, 130);

            tbOldPassword = new TextBox { Location = new Point(10, 10), Width = 280, UseSystemPasswordChar = true };
            tbNewPassword = new TextBox { Location = new Point(10, 40), Width = 280, UseSystemPasswordChar = true };
            tbConfirmPassword = new TextBox { Location = new Point(10, 70), Width = 280, UseSystemPasswordChar = true };
            // Unlike LoginForm's OK button, this one has no DialogResult, so OnOkClicked alone
            // decides whether the dialog closes.
            Button btnOk = new Button { Location = new Point(130, 100), Width = 75, Text = "OK" };
            Button btnCancel = new Button { Location = new Point(215, 100), Width = 75, Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += OnOkClicked;
            Controls.AddRange(new Control[] { tbOldPassword, tbNewPassword, tbConfirmPassword, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string OldPassword { get { return tbOldPassword.Text; } }
        public string NewPassword { get { return tbNewPassword.Text; } }

        void OnOkClicked(object sender, EventArgs e)
        {
            // On a mismatch the confirmation text is selected and the dialog stays open for it to
            // be typed again.
            if (tbNewPassword.Text != tbConfirmPassword.Text)
            {
                tbConfirmPassword.Focus();
                tbConfirmPassword.SelectAll();
                return;
            }
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
