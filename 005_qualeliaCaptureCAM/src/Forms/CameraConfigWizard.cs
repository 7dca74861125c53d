/*
 * Hosts a four-page DevExpress wizard (camera info, camera settings, storage, completion) over one
 * CameraConfigViewModel that every page control, the page bindings and the final apply share. The
 * constructor builds the page controls, puts each into its page and binds each page's Next or Back
 * button to view-model flags. Page-change events drive the flow: forward moves are validated
 * first, and the view model is told when each page's first child is entered and left. The storage
 * page is skipped for live-only cameras, and its control is built on the first forward arrival.
 * The public finish, close and cancel methods go through SafeInvoke before acting on the wizard.
 */
using DevExpress.XtraWizard;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using System;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;


namespace qualelia.CaptureCAM.Forms
{
    public class CameraConfigWizard : BaseQualeliaDxForm
    {
        private CameraConfigViewModel vm;
        /// <summary>
        /// Exposes the camera-settings page itself, not the control hosted on it.
        /// </summary>
        public WizardPage CamSettingsPage
        {
            get { return pgCameraSettings; } 
        }

        /// <summary>
        /// Hosted on the completion page and built in the constructor from the same view model.
        /// </summary>
        private CameraConfigFinishedControl finishWizardPage;
        private CameraInfoControl camInfoControl;
        private CameraSettingsControl camSettingsControl;
        private StorageSettingsControl camStorageControl;

        private System.ComponentModel.IContainer components = null;
        private WizardControlEx wizard;
        private WelcomeWizardPage pgWelcome;
        private WizardPage pgCameraSettings;
        private CompletionWizardPage pgComplete;
        private WizardPage pgStorage;

        /// <summary>
        /// A null view model is rejected before any control is built. InitializeComponent must run
        /// before InitPages, because it creates the pages the controls are added to. The view model
        /// is attached and set as the wizard's DataContext before the bindings are made.
        /// </summary>
        public CameraConfigWizard(CameraConfigViewModel camConfigVm)
        {
            if (camConfigVm == null)
            {
                throw new Exception("Unreferenced CameraConfigViewModel passed");
            }

            this.vm = camConfigVm;
            InitializeComponent();
            InitControls(camConfigVm);
            finishWizardPage = new CameraConfigFinishedControl(camConfigVm);

            vm.AttachWizard(this);
            wizard.DataContext = vm;

            // The title is a resource format string filled with the server name.
            wizard.Text = string.Format(Properties.Resources.CameraConfigWizard_Title, vm.ServerName);

            InitPages();
            InitBindings();
        }

        private void InitControls(CameraConfigViewModel camConfigVm)
        {
            camInfoControl = new CameraInfoControl();
            camInfoControl.Dock = DockStyle.Fill;
            camInfoControl.InitData(camConfigVm);
            camInfoControl.CamTypeChanged += camInfoControl_CamTypeChanged;

            camSettingsControl = new CameraSettingsControl();
            camSettingsControl.Dock = DockStyle.Fill;
            camSettingsControl.InitData(camConfigVm);

            camStorageControl = new StorageSettingsControl();
            camStorageControl.Dock = DockStyle.Fill;
            camStorageControl.InitData(camConfigVm);
        }

        private void InitPages()
        {
            pgWelcome.Controls.Add(camInfoControl);
            pgCameraSettings.Controls.Add(camSettingsControl);
            pgStorage.Controls.Add(camStorageControl);

            finishWizardPage.Dock = DockStyle.Fill;
            pgComplete.Controls.Add(finishWizardPage);
        }

        private void InitBindings()
        {
            // Each binding is one-way from the view model (DataSourceUpdateMode.Never), so only
            // the view model's flags enable Next on the first three pages and Back on the
            // completion page.
            pgWelcome.DataBindings.Add("AllowNext", vm, "CamInfoNextAllowed", false, DataSourceUpdateMode.Never);
            pgCameraSettings.DataBindings.Add("AllowNext", vm, "CameraSettingsNextAllowed", false, DataSourceUpdateMode.Never);
            pgStorage.DataBindings.Add("AllowNext", vm, "StorageNextAllowed", false, DataSourceUpdateMode.Never);
            pgComplete.DataBindings.Add("AllowBack", vm, "ApplyingConfiguration", true, DataSourceUpdateMode.Never);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (camInfoControl != null)
                {
                    camInfoControl.CamTypeChanged -= camInfoControl_CamTypeChanged;
                    camInfoControl.Dispose();
                }

                if (camSettingsControl != null)
                {
                    camSettingsControl.DisposeTransformChildFromWizard();
                }

                if (camStorageControl != null)
                {
                    camStorageControl.Dispose();
                }

                // storageChild exists only once the storage page has been reached going forward,
                // so it may still be null here.
                if (storageChild != null)
                {
                    storageChild.Dispose();
                }

                if (finishWizardPage != null)
                {
                    finishWizardPage.Dispose();
                }

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The view model learns about each page through that page's first child, cast to
        /// WizardBase (null if it is another type). A new page with no children skips both calls,
        /// including finishing the previous page.
        /// </summary>
        private void wizard_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            if (e.Page.Controls == null || e.Page.Controls.Count == 0)
                return;

            vm.InitWizardPage(e.Page.Controls[0] as WizardBase, this.wizard);

            if (e.PrevPage != null)
            {
                if (e.PrevPage.Controls != null && e.PrevPage.Controls.Count > 0)
                    vm.FinishWizardPage(e.PrevPage.Controls[0] as WizardBase);
            }
        }

        /// <summary>
        /// Starts true so the first arrival at storage sets a default file size. It is set to true
        /// again on every backward move, so the next forward arrival recomputes the size.
        /// </summary>
        private bool bResetFileSize = true;
        private void wizard_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // A forward move is cancelled when validation of the page being left fails; backward
            // moves skip validation.
            if (e.Direction == Direction.Forward)
            {
                if (!this.wizard.DoValidation(e.PrevPage))
                {
                    e.Cancel = true;
                    return;
                }
            }
            else
            {
                bResetFileSize = true;
            }

            // Going back to the welcome page, or forward into storage, reports the end of camera
            // settings to the view model. A false success flag cancels the move and keeps the
            // current page.
            if (e.Page == this.pgWelcome) // cam info page
            {
                if (e.Direction == Direction.Backward) // To CamInfoPage
                {
                    bool bSucceeded;
                    vm.OnCameraSettingsPageFinished(false, out bSucceeded);
                    if (!bSucceeded)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            else if (e.Page == this.pgStorage)
            {
                if (e.Direction == Direction.Forward)
                {
                    bool bSucceeded;
                    vm.OnCameraSettingsPageFinished(true, out bSucceeded);
                    if (!bSucceeded)
                    {
                        e.Cancel = true;
                        return;
                    }
                    LoadStorageControl();
                }

                // Live-only recording has no storage step. The move is cancelled and the wizard
                // jumps to completion when going forward, or back to camera settings when going
                // backward, so pgStorage is never shown.
                if (vm.RecordingMode == CameraRecordingMode.LiveCamOnly)
                {
                    e.Cancel = true;
                    wizard.SelectedPage = (e.Direction == Direction.Forward) ? (BaseWizardPage)pgComplete : pgCameraSettings;
                    return;
                }
            }
            else if (e.Page == this.pgCameraSettings)
            {
                LoadCameraSettings();
            }
            else if (e.PrevPage == pgStorage)
            {
                camStorageControl.SaveSettings();
            }
        }

        private void LoadCameraSettings()
        {
            pgCameraSettings.Text = vm.GetCameraSettingsTitle();
            
            // The view model hands the settings control to host through this callback, which loads
            // it into camSettingsControl.
            vm.ReloadSettingsControl(ctrl =>
            {
                camSettingsControl.LoadControl(ctrl, true);
            }, wizard);
        }

        private StorageConfigControl storageChild = null;
        /// <summary>
        /// The storage child is built once and reused on later visits. The storage location is
        /// initialised first and passed to the control. The view model starts listening for storage
        /// property changes before the child is loaded and its path is re-initialised.
        /// </summary>
        private void LoadStorageControl()
        {
            if (storageChild == null)
            {
                string location = vm.InitStorageLocation();

                storageChild = new StorageConfigControl(
                    vm.CreateOrGetStorageConfig(),
                    vm.ServerConfigVm.GetServerBrowser(),
                    string.Format(Properties.Resources.ServerBrowseCaption, vm.ServerConfigVm.ServerName),
                    location,
                    true);

                vm.AttachStoragePropertyChangedNotification();

                camStorageControl.LoadControl(storageChild, true);

                storageChild.ReInitStoragePath();
            }
            if (bResetFileSize)
            {
                bResetFileSize = false;
                // The default file size scales with the source width: at least 3800 gives 4
                // images, at least 1920 gives 2, and anything narrower gives 1. For a 1920-wide
                // source the size is 2 * DefaultFileSize / 1024, with the multiplication done
                // before the integer division.
                int images = 1;
                if (vm.CamSettingsSource.CamSourceConfig.Width >= 3800)
                    images = 4;
                else if (vm.CamSettingsSource.CamSourceConfig.Width >= 1920)
                    images = 2;

                vm.CreateOrGetStorageConfig().FileSize = images * CameraStorageConfig.DefaultFileSize / 1024;
            }
        }

        public void SelectNextPage()
        {
            wizard.SetNextPage();
        }

        /// <summary>
        /// The method passes itself as the delegate to SafeInvoke. When SafeInvoke reports true, it
        /// returns without touching the wizard; otherwise it finishes the wizard directly.
        /// CloseWizard and CancelWizard follow the same pattern.
        /// </summary>
        public void FinishWizard()
        {
            bool bResult;
            this.SafeInvoke(new Action(FinishWizard), out bResult);
            if (bResult)
                return;

            wizard.FinishWizard();
        }

        public void CloseWizard()
        {
            bool bResult;
            this.SafeInvoke(new Action(CloseWizard), out bResult);
            if (bResult)
                return;

            wizard.CloseForm();
        }

        public void CancelWizard()
        {
            bool bResult;
            this.SafeInvoke(new Action(CancelWizard), out bResult);
            if (bResult)
                return;

            wizard.CancelWizard();
        }

        /// <summary>
        /// Returns SafeInvoke's flag for the given delegate and arguments, the same flag the
        /// finish, close and cancel methods test.
        /// </summary>
        public bool InvokeOnUi(Delegate method, params object[] pars)
        {
            bool bResult;
            this.SafeInvoke(method, out bResult, pars);
            return bResult;
        }

        /// <summary>
        /// The command is marked finish-without-apply before the view model is asked to finish. A
        /// false result from OnWizardFinish cancels the Finish click and keeps the wizard open.
        /// </summary>
        private void wizard_FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            vm.WizardCommand = CustomWizardCommand.FinishWithoutApply;
            e.Cancel = !vm.OnWizardFinish();
        }

        /// <summary>
        /// Changing the camera type discards the configuration built so far in the view model.
        /// </summary>
        private void camInfoControl_CamTypeChanged()
        {
            vm.ClearConfig();
        }

        /// <summary>
        /// Navigation follows the order of Pages (welcome, camera settings, storage, completion),
        /// not the order of Controls.Add. The page-change and finish handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraConfigWizard));
            this.wizard = new WizardControlEx();
            this.pgWelcome = new WelcomeWizardPage();
            this.pgCameraSettings = new WizardPage();
            this.pgComplete = new CompletionWizardPage();
            this.pgStorage = new WizardPage();
            ((System.ComponentModel.ISupportInitialize)(this.wizard)).BeginInit();
            this.wizard.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.pgWelcome);
            this.wizard.Controls.Add(this.pgCameraSettings);
            this.wizard.Controls.Add(this.pgComplete);
            this.wizard.Controls.Add(this.pgStorage);
            this.wizard.DataContext = null;
            resources.ApplyResources(this.wizard, "wizard");
            this.wizard.Name = "wizard";
            this.wizard.Pages.AddRange(new BaseWizardPage[] {
                this.pgWelcome,
                this.pgCameraSettings,
                this.pgStorage,
                this.pgComplete});
            this.wizard.WizardStyle = WizardStyle.WizardAero;
            this.wizard.SelectedPageChanged += new WizardPageChangedEventHandler(this.wizard_SelectedPageChanged);
            this.wizard.SelectedPageChanging += new WizardPageChangingEventHandler(this.wizard_SelectedPageChanging);
            this.wizard.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizard_FinishClick);
            // 
            // pgWelcome
            // 
            this.pgWelcome.AllowNext = false;
            this.pgWelcome.Name = "pgWelcome";
            resources.ApplyResources(this.pgWelcome, "pgWelcome");
            // 
            // pgCameraSettings
            // 
            this.pgCameraSettings.Name = "pgCameraSettings";
            resources.ApplyResources(this.pgCameraSettings, "pgCameraSettings");
            // 
            // pgComplete
            // 
            this.pgComplete.AllowNext = false;
            resources.ApplyResources(this.pgComplete, "pgComplete");
            this.pgComplete.Name = "pgComplete";
            // 
            // pgStorage
            // 
            resources.ApplyResources(this.pgStorage, "pgStorage");
            this.pgStorage.Name = "pgStorage";
            // 
            // CameraConfigWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.wizard);
            this.MaximizeBox = false;
            this.Name = "CameraConfigWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.wizard)).EndInit();
            this.wizard.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
