/*
 * Binds the address, port, login name and password editors of a camera access page to a
 * BaseNetworkSource view model and runs a cancellable login check against the camera. A login
 * starts from the login button, from StartLogin or from ShowNextCategory, and always goes through
 * the view model's ChallengeLogin with two callbacks and a CancellationTokenSource. ctsLogin is
 * the shared "login in flight" marker: it is set when a login starts and cleared only by
 * KillCancellationToken, which runs when the login finishes or on Dispose. When the view model
 * raises CameraSettingsLoaded, any wizard step that ShowNextCategory held back is carried out.
 * Protected helpers let subclasses add a side control, set focus and switch the address input
 * mask.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using System.Threading;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    /// <summary>
    /// Base Class for the access control sections in the camera configuration. Shared part.
    /// Only the properties relevant to network based servers are bound.
    /// </summary>
    public partial class BaseCameraAccessControl : BaseQualeliaDxControl, qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.ICameraConfig, qualelia.CaptureCAM.Controls.ServerConfig.WizardPages.IWizardBinder, qualelia.CaptureCAM.Controls.General.IWizardValidator, IEditable
    {
        #region interface
        /// <summary>
        /// The camera source cast in the constructor; it is set to null by Dispose, so it must not
        /// be read after disposal.
        /// </summary>
        public qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseNetworkSource ConfigVm { get { return _config; } }
        /// <summary>
        /// Reads the view model's ConfigReadOnly directly; it is separate from InternalReadOnly,
        /// which follows the bound "ReadOnly" property.
        /// </summary>
        public bool ReadOnly { get { return _config.ConfigReadOnly; } }
        // except there is readonly via events.
        bool bReadOnly = false;
        /// <summary>
        /// Set one way from the view model's "ReadOnly" property (see InitBindings); the setter
        /// ignores an unchanged value, so SwitchReadOnlyMode runs only when the state really flips.
        /// </summary>
        public bool InternalReadOnly
        {
            get { return bReadOnly; }
            set
            {
                if (bReadOnly == value)
                    return;
                bReadOnly = value;
                SwitchReadOnlyMode(bReadOnly);
            }
        }
        #endregion interface

        /// <summary>
        /// First editor button of txtAddress; the handler is kept in its own field so Dispose can
        /// detach exactly the delegate that was attached.
        /// </summary>
        EditorButton btnSearch = null;
        EventHandler btnSearchHandler; // we need the event handler to remove it when the control dies.
        // helper reference to VM
        protected qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseNetworkSource _config = null;

        // cancel login;
        CancellationTokenSource ctsLogin = null;

        // remember what to do next
        ShowCategoryDelegate nextCatCallback = null;
        /// <summary>
        /// -1 means no wizard step is waiting; ShowNextCategory sets it together with
        /// nextCatCallback, and OnCameraSettingsLoaded uses both and then resets them.
        /// </summary>
        int nextCatIndex = -1;


        /// <summary>
        /// Always throws, so every instance must be built with a camera source.
        /// </summary>
        internal BaseCameraAccessControl()
        {
            throw new Exception("Unallowed use of BaseCameraAccessControl constructor");
        }
        /// <summary>
        /// Passes a null handler, which leaves the address search button hidden.
        /// </summary>
        public BaseCameraAccessControl(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseCameraSource cameraSourceconfig)
            : this(cameraSourceconfig, null)
        {/*nop*/}

        /// <summary>
        /// The source must be a BaseNetworkSource, otherwise this throws before any control is
        /// created; the settings-loaded handler is attached before the bindings are set up.
        /// </summary>
        public BaseCameraAccessControl(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseCameraSource cameraSourceconfig, EventHandler searchButtonHandler)
        {
            _config = cameraSourceconfig as qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.BaseNetworkSource;
            if (_config  == null)
            {
                throw new Exception("Unreferenced BaseNetworkSource passed");
            }

            InitializeComponent();
            bReadOnly = false;

            _config.CameraSettingsLoaded += OnCameraSettingsLoaded;

            this.InitBindings();

            // The search button is shown and wired only when a handler is given; otherwise it is
            // hidden.
            if(this.txtAddress.Properties.Buttons.Count > 0)
                btnSearch = this.txtAddress.Properties.Buttons[0];
            if ((btnSearch != null) && (searchButtonHandler != null))
            {
                btnSearch.Visible = true;
                btnSearchHandler = searchButtonHandler;
                btnSearch.Click += btnSearchHandler;
            }
            else
                btnSearch.Visible = false;
        }

        /// <summary>
        /// Text editors write back to the view model on every change (OnPropertyChanged), while the
        /// Enabled and Visible flags flow one way from the view model (Never); address and port go
        /// to the _config.Address object, credentials to _config itself.
        /// </summary>
        private void InitBindings()
        {
            layoutlogin.UseLocalBindingContext = true;

            txtAddress.DataBindings.Add("Text",
                _config.Address, 
                "RelativeAddress", 
                false,
                DataSourceUpdateMode.OnPropertyChanged);

            txtLoginName.DataBindings.Add("Text",
                            _config, 
                            "UserName", 
                            false,
                            DataSourceUpdateMode.OnPropertyChanged);

            txtPwd.DataBindings.Add("Text",
                            _config, 
                            "Pwd", 
                            false,
                            DataSourceUpdateMode.OnPropertyChanged);

            lblAccessErrorMsg.DataBindings.Add("Text",
                _config,
                "AccessErrorMessage",
                false,
                DataSourceUpdateMode.OnPropertyChanged);

            // Formatting is on, and Color.Red is the value the binding uses when
            // AccessErrorMessage is null.
            lblAccessErrorMsg.DataBindings.Add("ForeColor",
                _config,
                "AccessErrorMessage",
                true,
                DataSourceUpdateMode.Never,
                Color.Red);

            txtAddress.DataBindings.Add("Enabled",
                _config,
                "EnableAccessInput",
                false,
                DataSourceUpdateMode.Never);

            txtLoginName.DataBindings.Add("Enabled",
                _config,
                "EnableAccessInput",
                false,
                DataSourceUpdateMode.Never);

            txtPwd.DataBindings.Add("Enabled",
                _config,
                "EnableAccessInput",
                false,
                DataSourceUpdateMode.Never);

            btnLogin.DataBindings.Add("Enabled",
                _config,
                "EnableCheckAccess",
                false,
                DataSourceUpdateMode.Never);

            ckUsePort.DataBindings.Add("Enabled",
                _config,
                "EnableAccessInput",
                false,
                DataSourceUpdateMode.Never);

            // The port box has its own flag, EnablePortNrInput, so it can stay disabled while the
            // other access inputs are enabled.
            txtPortNr.DataBindings.Add("Enabled",
                _config,
                "EnablePortNrInput",
                false,
                DataSourceUpdateMode.Never);
            

            // The caption stays fixed; only the description below it follows the view model's
            // progress text.
            loginProgress.Caption = Resources.Progress_PleaseWait;
            // using Description to reuse the wait form code.
            loginProgress.DataBindings.Add("Description",
                _config,
                "LoginProgressText",
                false,
                DataSourceUpdateMode.Never);

            // The progress panel and the cancel button share LoginProgressIsVisible, so cancelling
            // is offered only while progress is shown.
            loginProgress.DataBindings.Add("Visible",
                _config,
                "LoginProgressIsVisible",
                false,
                DataSourceUpdateMode.Never);

            btnCancelLogin.DataBindings.Add("Visible",
                _config,
                "LoginProgressIsVisible",
                false,
                DataSourceUpdateMode.Never);

            // new style settings:

            ckUsePort.DataBindings.Add("Checked",
                _config.Address,
                "UsePort",
                false,
                DataSourceUpdateMode.OnPropertyChanged);

            // Unlike the other editors, the port is written back only on validation, not on each
            // keystroke; ValidateOnNext forces that validation.
            txtPortNr.DataBindings.Add("Text",
                _config.Address,
                "Port",
                false,
                DataSourceUpdateMode.OnValidation);


            // Feeds the view model's ReadOnly into InternalReadOnly, which turns the search button
            // on or off.
            this.DataBindings.Add("InternalReadOnly",
                _config,
                "ReadOnly",
                false,
                DataSourceUpdateMode.Never);

            // Called last, once all editors are bound, with the five input editors.
            _config.BindEditMode(txtAddress, txtPortNr, ckUsePort, txtLoginName, txtPwd);
        }

        /// <summary>
        /// Puts the given control in the fourth table column, spanning all seven rows, to the right
        /// of the login fields.
        /// </summary>
        protected void AttachExtraControl(Control ctrlDiscovery)
        {
            LayoutControlItem itemControl = layoutlogin.Root.AddItem() as LayoutControlItem;
            itemControl.Control = ctrlDiscovery;
            itemControl.OptionsTableLayoutItem.ColumnIndex = 3;
            itemControl.OptionsTableLayoutItem.RowSpan = 7;
            itemControl.TextVisible = false;
            itemControl.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 0, 0);
        }

        /// <summary>
        /// Puts the cursor in the address field when the control first loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.txtAddress.Focus();
        }

        /// <summary>
        /// Cancels and disposes any running login and detaches from the view model event, so the
        /// view model no longer points at this control. The pending wizard callback is also
        /// dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                KillCancellationToken();
                if(_config != null)
                    _config.CameraSettingsLoaded -= OnCameraSettingsLoaded;
                _config = null;
                nextCatCallback = null; 
                if (btnSearch != null && btnSearchHandler != null)
                {
                    btnSearch.Click -= btnSearchHandler;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region ICameraConfig members

        /// <summary>
        /// This control offers no sub-categories of its own.
        /// </summary>
        public CameraSourceCategory[] Categories { get { return null; } }

        /// <summary>
        /// Returns true at once when access is already valid. Returns false while a login is
        /// running, without starting a second one. Otherwise it starts a login, stores callback and
        /// index, and returns false; for example, catIndex 2 is kept and callback(2) runs later
        /// from OnCameraSettingsLoaded.
        /// </summary>
        public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
        {
            if (_config.AccessIsValid)
                return true;

            if (null != ctsLogin)
                return false;

            SetLoginProgressText(Resources.NetworkCameraConfiguration_CheckingLogin);
            nextCatCallback = callback;
            nextCatIndex = catIndex;
            ctsLogin = new CancellationTokenSource();
            _config.ChallengeLogin(OnLoginFinished, SetLoginProgressInitSettings, ctsLogin);
            return false;
        }
        /// <summary>
        /// Never allows going back from this page.
        /// </summary>
        public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
        {
            return false;
        }

        public void ShowFirstCategory()
        {
            //nop
        }

        public void RefreshAfterApply()
        {
            //nop
        }

        public void ShownStateChanged(bool isShown)
        {
            //nop
        }
        #endregion ICameraConfig members

        private void btnLogin_Click(object sender, EventArgs e)
        {
            StartLogin();
        }

        /// <summary>
        /// Public entry for a login. The progress text is updated even when BeginLogin ignores the
        /// call because a login is already running.
        /// </summary>
        public void StartLogin()
        {
            SetLoginProgressText(Resources.NetworkCameraConfiguration_CheckingLogin);
            BeginLogin();
        }

        private void BeginLogin()
        {
            if (null != ctsLogin)
                return;

            ctsLogin = new CancellationTokenSource();
            _config.ChallengeLogin(OnLoginFinished, SetLoginProgressInitSettings, ctsLogin);
        }

        /// <summary>
        /// May be called off the UI thread. When SafeInvoke reports wasInvoked, the call has been
        /// passed to the UI thread and this pass returns. On the UI thread it clears progress and
        /// reports the result to the view model. It then disposes the token last, which is what
        /// lets a new login start.
        /// </summary>
        private void OnLoginFinished(bool loginSucceeded, string errorMsg)
        {
            bool wasInvoked;
            this.SafeInvoke(new Action<bool, string>(OnLoginFinished), out wasInvoked, loginSucceeded, errorMsg);
            if (wasInvoked)
                return;

            HideLoginProgress();
            _config.SetAccessFeedback(loginSucceeded, errorMsg);
            KillCancellationToken();
        }

        /// <summary>
        /// Passed to ChallengeLogin as its second callback; it switches the progress text to the
        /// settings-loading stage.
        /// </summary>
        private void SetLoginProgressInitSettings()
        {
            SetLoginProgressText(Resources.NetworkCameraConfiguration_GetSettings);
        }

        /// <summary>
        /// Marshals to the UI thread like OnLoginFinished and writes the view model's
        /// LoginProgressText, which the progress panel shows as its description.
        /// </summary>
        public void SetLoginProgressText(string text)
        {
            bool wasInvoked;
            this.SafeInvoke(new Action<string>(SetLoginProgressText), out wasInvoked, text);
            if (wasInvoked)
                return;

            _config.LoginProgressText = text;
        }

        /// <summary>
        /// Only clears the text; whether the panel is visible comes from the view model's
        /// LoginProgressIsVisible.
        /// </summary>
        private void HideLoginProgress()
        {
            SetLoginProgressText(string.Empty);
        }

        /// <summary>
        /// Does nothing when no login is running. Otherwise it cancels if not yet cancelled,
        /// disposes, and sets the field to null, which is the state BeginLogin and ShowNextCategory
        /// check for.
        /// </summary>
        private void KillCancellationToken()
        {
            if (null == ctsLogin)
                return;

            if (!ctsLogin.IsCancellationRequested)
                ctsLogin.Cancel();

            ctsLogin.Dispose();
            ctsLogin = null;
        }

        /// <summary>
        /// Only requests cancellation; ctsLogin stays set until OnLoginFinished disposes it, so a
        /// new login cannot start before the view model reports back.
        /// </summary>
        private void btnCancelLogin_Click(object sender, EventArgs e)
        {
            if ((null != ctsLogin) && !ctsLogin.IsCancellationRequested)
            {
                HideLoginProgress();
                ctsLogin.Cancel();
            }
        }

        /// <summary>
        /// Stretches the error label from its left edge to the right edge of the client area.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            lblAccessErrorMsg.Width = this.ClientRectangle.Width - lblAccessErrorMsg.Left;

        }

        /// <summary>
        /// Clears the progress text and, if ShowNextCategory held back a step, runs that callback
        /// once and resets it to the "no step waiting" state.
        /// </summary>
        private void OnCameraSettingsLoaded(object sender, EventArgs e)
        {
            HideLoginProgress();
            if (null != nextCatCallback && nextCatIndex > -1)
            {
                nextCatCallback(nextCatIndex);
                nextCatCallback = null;
                nextCatIndex = -1;
            }
        }

        protected void FocusUserName()
        {
            txtLoginName.Focus();
        }

        /// <summary>
        /// Null or empty input is ignored. The regex is built only to check that it parses; an
        /// invalid one is logged and leaves the current mask unchanged. After applying the mask,
        /// the current text is pushed to the address object.
        /// </summary>
        protected void SetAddressInputMask(string regexMask)
        {
            // regexMask might be just regex. We need edit mask.
            if (string.IsNullOrEmpty(regexMask))
                return;
            try
            {
                System.Text.RegularExpressions.Regex test = new System.Text.RegularExpressions.Regex(regexMask);
            }
            catch(Exception ex)
            {
                Logging.HandleSilent(ex, "BaseCameraAccessControl SetAddressInputMask : ignored invalid regex <<{0}>> in ", regexMask);
                return;
            }

            txtAddress.Properties.Mask.EditMask = regexMask;
            txtAddress.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            txtAddress.Properties.Mask.UseMaskAsDisplayFormat = true;
            _config.Address.UpdateAddress(txtAddress.Text);
        }

        /// <summary>
        /// Uses the part of the mask from its first backslash as a regex and removes every match
        /// from the current text. For example, mask "abc\d+" gives "\d+", so "cam12" becomes "cam".
        /// A mask without a backslash does nothing, and errors are only logged.
        /// </summary>
        protected void RemoveAddressInputMask(string mask)
        {
            if (string.IsNullOrEmpty(mask))
                return;
            int backslashIdx = mask.IndexOf('\\');
            if (backslashIdx < 0)
                return;

            string regexMask = mask.Substring(backslashIdx);

            try
            {
                //apply regex replacement. the mask becomes a Regex::Replace(string pattern, string replacement)
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(regexMask);
                string strippedText = regex.Replace(txtAddress.Text, string.Empty);
                _config.Address.UpdateAddress(strippedText);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "BaseCameraAccessControl RemoveAddressInputMask");
            }
        }

        /// <summary>
        /// Removes any mask and pushes the unmasked text to the address object.
        /// </summary>
        protected void DisableAddressInputMask()
        {
            txtAddress.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            txtAddress.Properties.Mask.EditMask = string.Empty;
            txtAddress.Properties.Mask.UseMaskAsDisplayFormat = false;
            _config.Address.UpdateAddress(txtAddress.Text);
        }

        #region IEditable
        /// <summary>
        /// The wizard reads the "next" permission from EnableCheckAccess on this view model.
        /// </summary>
        public object AllowNextSourceObject
        {
            get { return this.ConfigVm; }
        }

        public string AllowNextPropName
        {
            get { return "EnableCheckAccess"; }
        }

        // main implementation
        public bool ValidateOnNext()
        {
            // Forces validation so the port, bound OnValidation, reaches the view model before
            // moving on; this always allows the step.
            txtPortNr.DoValidate();
            return true;
        }
        #endregion

        #region activatable

        /// <summary>
        /// Does nothing once disposal has begun, and re-posts itself to the UI thread when called
        /// from another thread. Read-only mode affects only the search button.
        /// </summary>
        private void SwitchReadOnlyMode(bool bActivate)
        {
            if (this.Disposing || this.IsDisposed)
                return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(SwitchReadOnlyMode), new object[] { bActivate });
                return;
            }

            if (null == btnSearch)
                return;
            
            btnSearch.Enabled = !bActivate;
        }
        #endregion activatable


    }
}
