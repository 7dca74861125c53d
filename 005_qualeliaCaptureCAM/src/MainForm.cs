/*
 * Main window that shows either the live view or the server configuration view in pnlBody, and
 * fills the ribbon with the pages, categories, application menu and quick-access items of
 * whichever view is shown. SetAppMode switches between the two modes. Leaving configuration goes
 * through StopServerConfiguration, which can refuse when the configuration control will not close.
 * As a message filter, the form handles the key codes VK_F10, VK_F6 and VK_F11 while in live view.
 * Screen modes other than Normal move the camera view into a LiveViewOnlyHost window and keep this
 * form hidden until ResetNormalScreenMode brings it back. disposeLock is held for all of Dispose
 * and is also exposed as InvokeLock.
 */
using DevExpress.XtraBars.Ribbon;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using qualelia.CaptureCAM.Diagnostics;

namespace qualelia.CaptureCAM
{
	public class MainForm : RibbonForm, IFormInvoker, INotifyPropertyChanged, IMessageFilter
	{
		#region Fields

		private LiveViewControl liveViewControl;

		private ServerConfigControl serverConfigControl;
		private LiveViewOnlyHost viewOnlyHost;
        /// <summary>
        /// While true, OnVisibleChanged hides the form again whenever it becomes visible, and
        /// PreFilterMessage ignores all messages. SwitchScreenMode sets it when a view-only host
        /// takes the camera view, and ResetNormalScreenMode clears it.
        /// </summary>
        private bool bForceFormHide;
        /// <summary>
        /// Ribbon provider whose content is currently loaded. SwitchScreenMode passes it to the
        /// view-only host, and ResetNormalScreenMode re-adds its page categories. UnloadRibbon sets
        /// it to null.
        /// </summary>
        private IVisualRibbonProvider ribbonsource;
        /// <summary>
        /// View model of the open configuration session. Its OnConfigQuit is hooked to
        /// OnServerConfigQuit and must be unhooked before the reference is dropped;
        /// StopServerConfiguration does this.
        /// </summary>
        private ServerConfigViewmodel configVm;
        /// <summary>
        /// Held for the whole of Dispose and handed out through InvokeLock, so code that takes this
        /// lock cannot run at the same time as disposal.
        /// </summary>
        private object disposeLock = new object();
        private MemDiagThread memDiag = null;
        #endregion Fields

        #region Properties

        public LiveViewControl LiveViewControl { get { return liveViewControl; } }

		/// <summary>
		/// Starts as None, so the first SetAppMode(LiveView) in OnLoad does the full switch instead
		/// of returning early. It is set back to None on a failed switch so that a later retry is
		/// not skipped either.
		/// </summary>
		private AppMode currAppMode = AppMode.None;

		/// <summary>
		/// Set in the constructor, so it refers to the most recently constructed MainForm.
		/// </summary>
		public static MainForm Instance { get; private set; }

		#endregion Properties

		#region Methods

		public MainForm()
		{
			InitializeComponent();
			Instance = this;
            KeyPreview = true;
            // Hookup visible events for customizing navigation controls
            this.ribbonCamview.Manager.ShowScreenTipsInMenus = true;
			this.ribbonCamview.Manager.ToolTipAnchor = DevExpress.XtraBars.ToolTipAnchor.BarItemLink;
			this.ribbonCamview.ShowCategoryInCaption = false;
			this.ribbonCamview.ShowCustomizationMenu += this.ribbonCamView_ShowCustomizationMenu;

            memDiag = new MemDiagThread();
            memDiag.Start();

            // Only created here. The control is placed into pnlBody later, by LoadView, when
            // OnLoad switches to live view.
            liveViewControl = new LiveViewControl(this) { Dock = DockStyle.Fill };

            this.Text += " " + CaptureCamVersion.GetVersion();
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// No configuration control exists yet, so StopServerConfiguration succeeds and this
			// loads and activates the live view.
			SetAppMode(AppMode.LiveView);

            ScreenModes viewMode;
            // Restores the screen mode from the live view's settings. ScreenModes.Normal keeps the
            // normal window.
            if (liveViewControl.DataContext.GetCurrentScreenMode(out viewMode) && viewMode != ScreenModes.Normal)
            {
                SwitchScreenMode(viewMode);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if(bForceFormHide && Visible)
            {
                // Reverts any attempt to show the form while a view-only host owns the camera
                // view.
                Visible = false;
            }
            base.OnVisibleChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            lock (disposeLock)
            {
                if (disposing)
                {
                    memDiag.Dispose();
                    // The view-only host is disposed before the live view control it took its
                    // camera view from.
                    ClearLiveViewOnlyMode();
                    liveViewControl.Dispose();
                    if (serverConfigControl != null) serverConfigControl.Dispose();
                    serverConfigControl = null;
                }

                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
        }

		private void OnServerConfigQuit()
		{
			SetAppMode(AppMode.LiveView);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Closing is allowed only in live view. In any other mode the close is cancelled and
			// the form tries to return to live view, whether or not that succeeds, so the user has
			// to close a second time.
			if (currAppMode == AppMode.LiveView) base.OnFormClosing(e);
			else
			{
				this.SetAppMode(AppMode.LiveView);
				e.Cancel = true;
			}
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ribbonCamView_ShowCustomizationMenu(Object sender,	DevExpress.XtraBars.Ribbon.RibbonCustomizationMenuEventArgs e)
		{
			// Hides the first customization-menu entry for links whose ItemId is at most 1000 or
			// at least 1045, and shows it otherwise. For example, ItemId 1020 shows it, ItemId
			// 1045 hides it, and a null link shows it.
			if (e.Link != null && (e.Link.ItemId <= 1000 || e.Link.ItemId >= 1045))
				e.CustomizationMenu.ItemLinks[0].Visible = false;
			else e.CustomizationMenu.ItemLinks[0].Visible = true;
		}
		#endregion Methods

		#region IFormInvoker Members

		public object InvokeLock { get { return disposeLock; } }

		Control IFormInvoker.FormObject
		{
			get { return this; }
		}

		public string FormName
		{
			get { return Name; }
		}

		#endregion IFormInvoker Members

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		private void RaisePropertyChanged(string propname)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propname));
		}

		#endregion INotifyPropertyChanged

		public string PersistWindowPosition()
		{
			bool bF;
			bool bD;
			// When SafeInvoke reports through bF that it handled the call, its result is returned.
			// Otherwise the window state is serialized here, and any failure is logged and gives
			// an empty string.
			string result = this.SafeInvoke<string>(string.Empty, new Func<string>(PersistWindowPosition), out bD, out bF);
			if (bF) return result;
			try
			{
				return FormStateSerializer.SaveSettingsToString(this.Handle);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "MainForm PersistPosition");
            }
            return string.Empty;
        }


		public void LoadWindowPostion(string settings)
		{
			bool done;
			// If SafeInvoke reports done, the call was handled there. Otherwise settings are
			// applied here, and errors are only logged.
			this.SafeInvoke(new Action<string>(LoadWindowPostion), out done, settings);
			if (done) return;
            try
            {
                FormStateSerializer.LoadSettingsFromString(this, settings);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "MainForm LoadWindowPostion");
            }
		}

		/// <summary>
		/// Returns true if the form is already in the requested mode or the switch succeeds.
		/// Returns false when the configuration control refuses to close, or when an exception
		/// occurs; an exception also shows an error form and resets currAppMode to None.
		/// </summary>
		private bool SetAppMode(AppMode mode)
		{
			if(currAppMode == mode)
			{
				return true;
			}

			try
			{
				switch (mode)
				{
					case AppMode.LiveView:
						if(!StopServerConfiguration())
						{
							return false;
						}
						// The view is loaded before currAppMode changes and before the camera
						// views are re-enabled and activated.
						LoadView(liveViewControl);
                        currAppMode = AppMode.LiveView;
                        liveViewControl.EnableCamviewLoginChange();
                        liveViewControl.ActivateCamview();
                        liveViewControl.OnShowView();
                        break;
					case AppMode.ServerConfiguration:
						if(serverConfigControl == null)
						{
							// CreateConfigView must have built serverConfigControl before this
							// mode can be entered.
							throw new Exception("No control was created for server configuration");
						}
                        // Live view login changes are disabled and the camera views are hidden and
                        // frozen before the configuration view replaces the live view in the
                        // panel.
                        liveViewControl.DisableCamviewLoginChange();
                        liveViewControl.OnHideView();
                        liveViewControl.FreezeCamview();
						LoadView(serverConfigControl);
						currAppMode = AppMode.ServerConfiguration;
						break;
				}
			}
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.ErrorMsg_SwitchAppMode, "MainForm SetAppMode");
				currAppMode = AppMode.None;
				return false;
			}
			return true;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			//since minimize/restore of the pc suspends all threads, 
			//its important to freeze the camviews when minimizing and reactivate the camviews when restoring (possible too fast)
			if (currAppMode == AppMode.LiveView)
			{
				// Only live view mode does this; in configuration mode the camera views are
				// already frozen by SetAppMode.
				if (WindowState == FormWindowState.Minimized) liveViewControl.FreezeCamview();
				else liveViewControl.ActivateCamview();
			}
		}

		public void DoServerConfiguration(CCServer server)
		{
            if (server == null) return;
            try
            {
                // Any previous configuration session is torn down first. If that fails, the error
                // is logged and the new session still proceeds.
                StopServerConfiguration();
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "MainForm DoServerConfiguration : dispose previous config control");
            }

            try
            {
                if (!server.IsLocalHost)
                {
                    bool remote = false;
                    // For a remote server, the server is asked first whether remote configuration
                    // is disabled. The answer arrives in a continuation that can run off the UI
                    // thread, which is why CreateConfigView re-posts itself.
                    server.DoRequest(new DiagnoseRequest(CCDiagnoseType.StDbgAltEsc)).ContinueWith(t =>
                    {
                        if (!t.IsFaulted)
                        {
                            // Counts as disabled only when the first result element is a boxed
                            // true. A faulted request, a null or empty result, or a non-bool value
                            // all lead on to CreateConfigView.
                            remote = t.Result != null && t.Result.Count > 0 && t.Result[0] is bool && (bool)t.Result[0];
                        }
                        if (remote)
                        {
                            DialogForm.ShowMessage(this, Resources.CameraConfiguration_RemoteDisabled, true);
                        }
                        else CreateConfigView(server);
                    });
                }
                else CreateConfigView(server);
            }
            catch (Exception ex) 
            {
                Logging.HandleSilent(ex, "MainForm DoServerConfiguration : creating viewmodel and view");
            }
		}

        void CreateConfigView(CCServer server)
        {
            // The continuation can finish after the form has started closing; in that case nothing
            // is created.
            if (Disposing || IsDisposed) return;
            if (InvokeRequired)
            {
                // Runs again on the UI thread through the message queue, then returns.
                BeginInvoke(new Action<CCServer>(CreateConfigView), server);
                return;
            }

            try
            {
                configVm = new ServerConfigViewmodel(server);
                configVm.OnConfigQuit += OnServerConfigQuit;
                // The configuration view is created and shown only if PreInit succeeds, a user is
                // logged in and loading did not fail. Otherwise the view model is disposed and
                // dropped, and the form stays in live view.
                if (configVm.UserMgmtViewModel.PreInit() && !configVm.UserMgmtViewModel.NoLogin && !configVm.UserMgmtViewModel.LoadingFailed)
                {
                    serverConfigControl = new ServerConfigControl(configVm) { Dock = DockStyle.Fill };
                    SetAppMode(AppMode.ServerConfiguration);
                }
                else
                {
                    configVm.Dispose();
                    configVm = null;
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "MainForm CreateConfigView : creating viewmodel and view");
            }
        }

        /// <summary>
        /// Returns false only when the open control's CanClose refuses. In every other case the
        /// control, the OnConfigQuit subscription and configVm are all released, and the method
        /// returns true.
        /// </summary>
        private bool StopServerConfiguration()
		{
			if (serverConfigControl != null)
			{
				if (!serverConfigControl.CanClose()) {
					return false;
                }
                //refresh server connection in live view
                if (serverConfigControl.RefreshLiveViewTree) liveViewControl.RefreshLiveServer(serverConfigControl.LiveServerVm);

                //unsubscribe from event before dispose -> otherwise ScConfig will be both notified after clicking cancel...
                if(configVm != null) configVm.OnConfigQuit -= OnServerConfigQuit;
				UnloadRibbon();
				serverConfigControl.Dispose();
				configVm = null;
			}
			// Covers a view model that was kept without a control, which is then unhooked as well.
			if (configVm != null)
			{
				configVm.OnConfigQuit -= OnServerConfigQuit;
				configVm = null;
			}


            serverConfigControl = null;
			return true;
		}

		private void LoadView(Control view)
		{
			// LoadRibbon runs UnloadRibbon, which clears pnlBody again, so the new view is added
			// to an empty panel.
			pnlBody.Controls.Clear();
			LoadRibbon(view as IVisualRibbonProvider);
			pnlBody.Controls.Add(view);
		}
		/// <summary>
		/// Replaces the ribbon's content with what the provider offers. A null provider hides the
		/// ribbon. ReactivateActiveTab and AttachRibbon run last, after all pages, categories and
		/// items are in place.
		/// </summary>
		private void LoadRibbon(IVisualRibbonProvider source)
		{
			UnloadRibbon();
            ribbonsource = source;

            if (source == null)
            {
                ribbonCamview.Visible = false;
                return;
            }
			ribbonCamview.Visible = true;
			
			if (source.Pages != null && source.Pages.Length > 0) ribbonCamview.Pages.AddRange(source.Pages);
			if (source.PageCategories != null && source.PageCategories.Length > 0) ribbonCamview.PageCategories.AddRange(source.PageCategories);

			if (source.AppMenu != null)
			{
				ribbonCamview.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.True;

				if (source.AllowApplicationShutdown)
                {
                    // The application menu's bottom pane receives the container holding btnExit
                    // only when the provider allows shutdown.
                    source.AppMenu.BottomPaneControlContainer = containerExitAppMenu;
                }

                ribbonCamview.ApplicationButtonDropDownControl = source.AppMenu;
            }
			else ribbonCamview.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;

			bool added = false;
			if (source.QuickAccessItems != null && source.QuickAccessItems.Count > 0)
			{
				ribbonCamview.Toolbar.ItemLinks.AddRange(source.QuickAccessItems);
				added = true;
			}
			// The customize item appears only when at least one quick-access item was added and
			// the provider allows customizing.
			ribbonCamview.Toolbar.ShowCustomizeItem = added && source.AllowQuickAccessCustomize;

            source.ReactivateActiveTab();
            source.AttachRibbon(ribbonCamview);
        }

		private void UnloadRibbon()
		{
			// Also empties pnlBody. The page categories cleared here are re-added by
			// ResetNormalScreenMode from ribbonsource.
			pnlBody.Controls.Clear();
			this.ribbonCamview.PageCategories.Clear();
			this.ribbonCamview.Pages.Clear();
			this.ribbonCamview.Toolbar.ItemLinks.Clear();
            ribbonsource = null;
        }

        public bool KeyRepeating
        {
            // Lets the view-only host pass the key-repeat state back to this form.
            set { bRepeating = value; }
        }

        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x101;
        const int WM_SYSKEYDOWN = 0x104;
        const int WM_SYSKEYUP = 0x105;
        const int WM_SYSCOMMAND = 0x112;

        const int VK_MENU = 18;
        const int VK_F6 = 0x76;
        const int VK_F10 = 0x79;
        const int VK_F11 = 0x7A;

        /// <summary>
        /// Bit 29 of a key message's lParam: the context code, which is set when Alt is held down.
        /// </summary>
        const Int32 WM_SYSKEY_CONTEXTCODE = 0x20000000;
        const int SC_KEYMENU = 0xF100;

        /// <summary>
        /// Returning true consumes the message. Outside live view, or while the form is forced
        /// hidden, every message passes through untouched. System key-downs and all key-ups go to
        /// HandleKeyPress; key-ups also clear bRepeating, so the next press acts again.
        /// </summary>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            if (currAppMode != AppMode.LiveView || bForceFormHide) return false;
            if (m.Msg == WM_SYSKEYDOWN)
            {
                int vkcode = (int)m.WParam.ToInt64();
                int info = (int)m.LParam.ToInt64();//24bit on; 29th This bit is set to 1 if the alt key is down; otherwise, it is 0.
                return HandleKeyPress(vkcode, (info & WM_SYSKEY_CONTEXTCODE) == WM_SYSKEY_CONTEXTCODE);
            }
            else if (m.Msg == WM_SYSKEYUP || m.Msg == WM_KEYUP)
            {
                int vkcode = (int)m.WParam.ToInt64();
                int info = (int)m.LParam.ToInt64();//24bit on; 29th This bit is set to 1 if the alt key is down; otherwise, it is 0.
                var b = HandleKeyPress(vkcode, (info & WM_SYSKEY_CONTEXTCODE) == WM_SYSKEY_CONTEXTCODE);
                // Holding the VK_F10 key sends repeated key-downs: the first toggles the screen
                // mode, later ones are swallowed, and only the key-up re-arms the key.
                bRepeating = false;
                return b;
            }
            else if (m.Msg == WM_KEYDOWN)
            {
                //not yet captured by MessageForwardingControl (see different overrides of ProcessCmdKey in there)
                //shortcuts within VLC space -> was not catched by MessageForwardingControl
                int vkcode = (int)m.WParam.ToInt64();     //nvk 'Virtual key' The virtual key code of the key. 
                int info = (int)m.LParam.ToInt64();// 24bit off; 29th This bit is set to 0
                // Both keys are consumed even when liveViewControl is null.
                if (vkcode == VK_F6)
                {
                    liveViewControl?.SwitchLiveAll();
                    return true;
                }
                else if (vkcode == VK_F11)
                {
                    liveViewControl?.TryLoadPrevLayout();
                    return true;
                }
                return false;
            }
            else return false;
        }

        /// <summary>
        /// Only VK_F10 is handled. It is consumed even when no toggle happens, and at most once
        /// until bRepeating is cleared.
        /// </summary>
        private bool HandleKeyPress(int vkcode, bool altKeyDown)
        {
            if (vkcode == VK_F10)
            {
                if (bRepeating) return true;
                bRepeating = true;
                var lvc = liveViewControl;
                ScreenModes screenmode;
                if (lvc != null && lvc.ToggleScreenMode(altKeyDown, out screenmode))
                {
                    SwitchScreenMode(screenmode);
                }
                return true;
            }

            return false;
            
        }
        bool bRepeating;

        internal void SwitchScreenMode(ScreenModes mode)
        {
            if (mode == ScreenModes.Normal) ResetNormalScreenMode();
            else
            {
                Control camview = null;
                // If the camera view cannot be detached, neither the form nor the host changes.
                if (liveViewControl.DetachCamView(out camview))
                {
                    //switch to mode-> this also updates the button who triggers this 
                    ClearLiveViewOnlyMode();
                    viewOnlyHost = new LiveViewOnlyHost(mode, ribbonsource);
                    // After Hide, PreFilterMessage stops early because bForceFormHide is set, so
                    // this form would not clear bRepeating on the key-up. The host receives the
                    // current value instead.
                    viewOnlyHost.KeyRepeating = bRepeating;
                    // The host is shown before the camera view is handed to it, and this form is
                    // hidden only afterwards.
                    viewOnlyHost.Show();
                    viewOnlyHost.InitCamView(camview);
                    bForceFormHide = true;
                    Hide();
                }
            }
        }

        private void ClearLiveViewOnlyMode()
        {
            if (viewOnlyHost != null)
            {
                viewOnlyHost.Dispose();
                viewOnlyHost = null;
            }
        }

        public void ResetNormalScreenMode()
        {
            // Expects viewOnlyHost to be set, since its window state is copied to this form before
            // the host is disposed.
            FormStateSerializer.UpdateWindowLocation(this.Handle, viewOnlyHost.WindowStatePersister);
            ClearLiveViewOnlyMode();
            if (ribbonsource != null && ribbonsource.PageCategories != null && ribbonsource.PageCategories.Length > 0) ribbonCamview.PageCategories.AddRange(ribbonsource.PageCategories);
            // Cleared before Show; otherwise OnVisibleChanged would hide the form again
            // immediately.
            bForceFormHide = false;
            Show();
            liveViewControl.ResetScreenMode();
        }

        public void UpdateLocation(System.Drawing.Point location)
        {
            this.Location = location;
        }

        public void CloseMainWindow()
        {
            Close();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Utility.Controls.RibbonControlEx ribbonCamview;
        private DevExpress.XtraEditors.PanelControl pnlBody;
        /// <summary>
        /// Popup holding btnExit. LoadRibbon puts it into the application menu's bottom pane for
        /// providers that allow shutdown.
        /// </summary>
        private DevExpress.XtraBars.PopupControlContainer containerExitAppMenu;
        private DevExpress.XtraEditors.SimpleButton btnExit;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ribbonCamview = new Utility.Controls.RibbonControlEx();
            this.pnlBody = new DevExpress.XtraEditors.PanelControl();
            this.containerExitAppMenu = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.btnExit = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.ribbonCamview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.containerExitAppMenu)).BeginInit();
            this.containerExitAppMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonCamview
            // 
            this.ribbonCamview.ApplicationIcon = Resources.garreNix_16x16;
            this.ribbonCamview.ExpandCollapseItem.Id = 0;
            this.ribbonCamview.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonCamview.ExpandCollapseItem});
            resources.ApplyResources(this.ribbonCamview, "ribbonCamview");
            this.ribbonCamview.MaxItemId = 1;
            this.ribbonCamview.Name = "ribbonCamview";
            this.ribbonCamview.OptionsAnimation.PageCategoryShowAnimation = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonCamview.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
            this.ribbonCamview.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.True;
            // 
            // pnlBody
            // 
            resources.ApplyResources(this.pnlBody, "pnlBody");
            this.pnlBody.Name = "pnlBody";
            // 
            // containerExitAppMenu
            // 
            this.containerExitAppMenu.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("containerExitAppMenu.Appearance.BackColor")));
            this.containerExitAppMenu.Appearance.Options.UseBackColor = true;
            this.containerExitAppMenu.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.containerExitAppMenu.Controls.Add(this.btnExit);
            resources.ApplyResources(this.containerExitAppMenu, "containerExitAppMenu");
            this.containerExitAppMenu.Name = "containerExitAppMenu";
            this.containerExitAppMenu.Ribbon = this.ribbonCamview;
            // 
            // btnExit
            // 
            this.btnExit.Image = Resources.CrossRed_16;
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // MainForm
            // 
            this.AllowFormGlass = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.containerExitAppMenu);
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.ribbonCamview);
            this.Name = "MainForm";
            this.Ribbon = this.ribbonCamview;
            ((System.ComponentModel.ISupportInitialize)(this.ribbonCamview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.containerExitAppMenu)).EndInit();
            this.containerExitAppMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
