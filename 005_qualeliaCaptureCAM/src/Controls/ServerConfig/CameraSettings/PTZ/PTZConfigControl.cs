/*
 * Edits the pan/tilt/zoom settings of one camera source: two checkboxes write the source's
 * EnablePTZ and EnablePTZinPDA flags, and a presets section shows live view, move sliders, home
 * buttons and the preset list. The constructor checks the source chain and binds the checkboxes,
 * and the binding of SupportPTZ into IsSupported drives UpdateIsSupported. That method creates the
 * PtzPresetConfig on first use, then either opens the presets section or shows a message.
 * ShownStateChanged(true) loads presets through LoadPtzConfigAsync, LoadPresetsAsync and
 * SetControls, then starts the config's timers; hiding stops them and drops the camera view. The
 * feedback panel holds at most one of an error label or a progress panel, and every visual update
 * first passes through SafeInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraWaitForm;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.PTZ
{
    [Obfuscation]
    public class PTZConfigControl : BaseQualeliaDxControl, ICameraConfig, IEnabledBinder, IEditable
    {
        /// <summary>
        /// Fixed height of the general section when the feedback panel is empty; the error case
        /// instead uses 78 plus the label's height.
        /// </summary>
        private const int General_NormalHeight = 72;
        /// <summary>
        /// Height of the general section while the progress panel is shown in the feedback slot.
        /// </summary>
        private const int General_FeedbackLoadingHeight = 132;
        /// <summary>
        /// Source every binding reads and writes; the constructor guarantees it and its
        /// CamConfigVm.ServerConfigVm chain are non-null.
        /// </summary>
        private readonly BaseCameraSource _config;

        /// <summary>
        /// Stays null until the first UpdateIsSupported creates it; every button handler returns
        /// early while it is null.
        /// </summary>
        private PtzPresetConfig _configPtz = null;

        // pan/tilt/zomm move control, shown in panelSliders
        private PTZMoveControl ptzMoveControl;
        /// <summary>
        /// Created on the first SetErrorFeedback and reused afterwards, with only its text
        /// changing.
        /// </summary>
        private LabelControl lblError = null;
        /// <summary>
        /// Shared by lblError and lblHomeNotSupported, created by whichever needs it first and
        /// disposed once in Dispose.
        /// </summary>
        private Font errorFont = null;
        // Wait for init Ptz
        private ProgressPanel progressLoadingPtz;
        // Home not supported => small text
        private LabelControl lblHomeNotSupported = null;

        // support IsEnabledChanged notification
        private bool bHandleEnableChanged = false;

        // implement property section
        private const string IsSupportedPropName = "IsSupported";
        /// <summary>
        /// Backing value pushed one-way from SupportPTZ through the control's own data binding.
        /// </summary>
        private bool _isSupported = false;

        private const string IsEnabledPropName = "IsEnabled";
        /// <summary>
        /// Backing value pushed one-way from EnablePTZ, so ticking chkEnablePtz reaches the
        /// IsEnabled setter through the source.
        /// </summary>
        private bool _isEnabled = false;

        /// <summary>
        /// Static and shared by all instances: a blue fill at alpha 120, painted behind selected
        /// preset rows.
        /// </summary>
        private static Brush SelectedBrush = new SolidBrush(Color.FromArgb(120, FormSkinManager.QualeliaColors.Blue));

        public bool ReadOnly { get { return _config.ConfigReadOnly; } }

        #region Constructor
        /// <summary>
        /// Order matters here: the bindings reference designer controls, so InitializeComponent
        /// must run first. The move control must exist before InitPtzConfigBindings later binds
        /// Pan, Tilt and Zoom to it.
        /// </summary>
        public PTZConfigControl(BaseCameraSource srcConfig)
        {
            // The three checks let later code dereference _config.CamConfigVm.ServerConfigVm
            // without further null tests.
            if (srcConfig == null)
            {
                throw new Exception("Unreferenced BaseCameraSource passed");
            }

            if (srcConfig.CamConfigVm == null)
            {
                throw new Exception("Unreferenced CameraConfigViewModel on BaseCameraSource");
            }

            if (srcConfig.CamConfigVm.ServerConfigVm == null)
            {
                throw new Exception("Unreferenced ServerConfigViewmodel on BaseCameraSource");
            }

            _config = srcConfig;
            InitializeComponent();
            InitMoveControl();
            InitBindings();
        }
        #endregion

        /// <summary>
        /// Hosts the slider control inside panelSliders, filling it; SetControls later sets its
        /// limits.
        /// </summary>
        private void InitMoveControl()
        {
            ptzMoveControl = new PTZMoveControl();
            ptzMoveControl.Dock = DockStyle.Fill;
            panelSliders.Controls.Add(ptzMoveControl);
        }

        #region Control Init
        private void InitBindings()
        {
            // Gives the general layout its own binding context, so its bindings are tracked apart
            // from those of the other layouts.
            layoutGeneral.UseLocalBindingContext = true;

            // Two-way: each click writes straight into the source's flag.
            chkEnablePtz.DataBindings.Add("Checked", _config, "EnablePTZ", false, DataSourceUpdateMode.OnPropertyChanged);
            chkEnablePtzInPda.DataBindings.Add("Checked", _config, "EnablePTZinPDA", false, DataSourceUpdateMode.OnPropertyChanged);
            
            // One-way: the checkboxes can be used only while the source reports PTZ support.
            chkEnablePtz.DataBindings.Add("Enabled", _config, "SupportPTZ", false, DataSourceUpdateMode.Never);
            chkEnablePtzInPda.DataBindings.Add("Enabled", _config, "SupportPTZ", false, DataSourceUpdateMode.Never);

            // local IsSupported and IsEnabled property from IEnabledBinder interface
            DataBindings.Add(IsSupportedPropName, _config, "SupportPTZ", false, DataSourceUpdateMode.Never);
            // EnablePTZ flows back into IsEnabled here, so a checkbox change can trigger a load or
            // a message through that setter.
            DataBindings.Add(IsEnabledPropName, _config, "EnablePTZ", false, DataSourceUpdateMode.Never);
            
            //
            // Check user rights on controls
            //
            _config.BindEditMode(chkEnablePtz, chkEnablePtzInPda);


        }

        /// <summary>
        /// Covers the case where _configPtz exists before the window handle does;
        /// InitPTZConfiguration covers the opposite order.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_configPtz != null)
            {
                _configPtz.InitVisualInvoker(this);
            }
        }
        /// <summary>
        /// Get a PtzConfig object from the camera source
        /// </summary>
        private void InitPTZConfiguration()
        {
            // A failed creation throws, and the exception passes out through UpdateIsSupported and
            // the IsSupported setter to whoever set the value.
            if (!_config.TryCreatePtzConfig(out _configPtz))
            {
                throw new Exception(String.Format("Unable to create PTZ config for <<{0}>>", _config.CamConfigVm.CameraName));
            }
            // Must follow a successful creation, because the bindings below use _configPtz as
            // their data source.
            InitPtzConfigBindings();

            _configPtz.InitVisualInvoker(this);

            // Removing the handler before adding it keeps at most one subscription from this
            // control. It also guarantees the handler only runs once _configPtz is set.
            _config.CamConfigVm.ServerConfigVm.UserManagementChanged -= ServerConfigVm_UserManagementChanged;
            _config.CamConfigVm.ServerConfigVm.UserManagementChanged += ServerConfigVm_UserManagementChanged;
        }

        private void InitPtzConfigBindings()
        {
            layoutPreset.UseLocalBindingContext = true;
            layoutPresetDetails.UseLocalBindingContext = true;
            layoutHomeButtons.UseLocalBindingContext = true;

            // Saving to home and adding presets need an open configuration session on the server
            // view model.
            btnSaveToHome.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "HasConfigSession", false, DataSourceUpdateMode.Never);
            btnAddPreset.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "HasConfigSession", false, DataSourceUpdateMode.Never);


            // Two-way: slider moves update the config, and config changes move the sliders.
            ptzMoveControl.DataBindings.Add("Pan", _configPtz, "Pan", false, DataSourceUpdateMode.OnPropertyChanged);
            ptzMoveControl.DataBindings.Add("Tilt", _configPtz, "Tilt", false, DataSourceUpdateMode.OnPropertyChanged);
            ptzMoveControl.DataBindings.Add("Zoom", _configPtz, "Zoom", false, DataSourceUpdateMode.OnPropertyChanged);

            // Each preset button's enablement follows a state flag computed by PtzPresetConfig.
            btnGoToPreset.DataBindings.Add("Enabled", _configPtz, "IsPresetSelected", false, DataSourceUpdateMode.Never);
            btnSavePreset.DataBindings.Add("Enabled", _configPtz, "CanDoActionOnSelectedPreset", false, DataSourceUpdateMode.Never);
            btnErasePreset.DataBindings.Add("Enabled", _configPtz, "CanDoExclusiveHomeActions", false, DataSourceUpdateMode.Never);
            btnRename.DataBindings.Add("Enabled", _configPtz, "CanDoExclusiveHomeActions", false, DataSourceUpdateMode.Never);

            lbPresets.DisplayMember = "Name";
            // Formatting is on, and list selection and SelectedPreset update each other on every
            // change.
            lbPresets.DataBindings.Add("SelectedValue", _configPtz, "SelectedPreset", true, DataSourceUpdateMode.OnPropertyChanged);

            // These layout items also require edit mode, so btnSaveToHome, whose item is
            // layoutItemBtnSave, needs both a config session and edit mode.
            layoutItemSave.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "IsEditMode", false, DataSourceUpdateMode.Never);
            layoutItemErase.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "IsEditMode", false, DataSourceUpdateMode.Never);
            layoutItemEdit.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "IsEditMode", false, DataSourceUpdateMode.Never);
            layoutItemAdd.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "IsEditMode", false, DataSourceUpdateMode.Never);
            layoutItemBtnSave.DataBindings.Add("Enabled", _config.CamConfigVm.ServerConfigVm, "IsEditMode", false, DataSourceUpdateMode.Never);

        }
        #endregion 

        #region Binding property handle of Ibac
        /// <summary>
        /// Refreshes the PTZ support binding and updates the visual state
        /// </summary>
        public void RefreshEnabledBindings()
        {
            // Re-reads SupportPTZ and then calls UpdateIsSupported regardless, because the
            // IsSupported setter would skip it when the value is unchanged.
            _config.RefreshBinding("SupportPTZ");

            UpdateIsSupported();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears panelHome only when it holds just the lazily created label, so the label
                // is detached before being disposed below. Otherwise the designer children stay
                // and are disposed with the panel.
                if (panelHome != null &&
                    panelHome.Controls.Count == 1 &&
                    panelHome.Controls[0] == lblHomeNotSupported)
                {
                    panelHome.Controls.Clear();
                }

                if (panelGeneralFeedback != null)
                {
                    // Detaches the lazily created feedback controls from the panel before they are
                    // disposed explicitly below.
                    panelGeneralFeedback.Controls.Clear();
                }

                if (panelSliders != null)
                {
                    panelSliders.Controls.Clear();
                }

                if (panelCamView != null)
                {
                    // The live view control comes from the init data, so here it is only detached,
                    // not disposed.
                    panelCamView.Controls.Clear();
                }

                // Releases the source's PTZ config, then unhooks the server event so it can no
                // longer call into this control.
                _config.DisposePtzConfig();
                _config.CamConfigVm.ServerConfigVm.UserManagementChanged -= ServerConfigVm_UserManagementChanged;
                if (ptzMoveControl != null)
                {
                    ptzMoveControl.Dispose();
                    ptzMoveControl = null;
                }
                if (lblError != null)
                {
                    lblError.Dispose();
                    lblError = null;
                }
                if (errorFont != null)
                {
                    errorFont.Dispose();
                    errorFont = null;
                }
                if (progressLoadingPtz != null)
                {
                    progressLoadingPtz.Dispose();
                    progressLoadingPtz = null;
                }
                if (lblHomeNotSupported != null)
                {
                    lblHomeNotSupported.Dispose();
                    lblHomeNotSupported = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region IEnabledBinder help property
        /// <summary>
        /// Recomputes the visual state only when the value actually changes.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                return _isSupported;
            }
            set
            {
                if (_isSupported != value)
                {
                    _isSupported = value;
                    UpdateIsSupported();
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            // With PTZ turned off, the feedback is cleared and the presets section is collapsed
            // and disabled. With it on, a new camera gets the wizard message, and an existing
            // camera loads only while the control is shown. When hidden, ShownStateChanged(true)
            // does the load later.
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    if (!_isEnabled)
                    {
                        RemoveErrorFeedback();
                    }
                    else if (_config.CamConfigVm.IsNewCamera)
                    {
                        SetErrorFeedback(Resources.PTZConfig_InWizard);
                    }
                    else if (!_config.CamConfigVm.IsNewCamera && bHandleEnableChanged)
                    {
                        // RunSynchronously runs the lambda on the calling thread until its first
                        // pending await; the setter then returns without waiting for the rest of
                        // the load.
                        Task task = new Task(async () =>
                        {
                            await LoadPtzConfigAsync(); });
                        task.RunSynchronously();
                    }
                }
            }
        }

        #endregion

        #region Private functions
        /// <summary>
        /// False whenever _configPtz is missing, so this can be read before the config exists.
        /// </summary>
        private bool ShowPresetsZone
        {
            get
            {
                return _isSupported &&
                       !_config.CamConfigVm.IsNewCamera &&
                       _configPtz != null &&
                       _configPtz.IsAllowed;
            }
        }

        /// <summary>
        /// Example: for an existing network camera whose user is allowed but whose access is
        /// invalid, the zone stays closed and NotConnectedToCamera is shown. A missing login takes
        /// precedence, so NoLogin appears even when PTZ is also unsupported.
        /// </summary>
        private void UpdateIsSupported()
        {
            if (_configPtz == null)
            {
                // Creation can throw, as described in InitPTZConfiguration.
                InitPTZConfiguration();
            }

            if (ShowPresetsZone)
            {
                // Opens and enables the presets section; LoadPtzConfigAsync may collapse it again
                // right after.
                RemoveErrorFeedback(true);
                return;
            }
            string error = String.Empty;
            if (_config.CamConfigVm.IsNewCamera)
            {
                if (_isEnabled)
                {
                    error = Resources.PTZConfig_InWizard;
                }
                else
                {
                    // A new camera with PTZ off still passes an empty string on, so an empty red
                    // label is shown and the presets stay disabled.
                    error = String.Empty;
                }
            }
            else if (!_configPtz.IsAllowed)
            {
                error = Resources.PTZConfig_NoLogin;
            }
            else
            {
                // Sources that are not network sources skip the access check and fall through to
                // NotSupported.
                var c = _config as BaseNetworkSource;

                if (c != null && !c.AccessIsValid)
                {
                    error = Resources.PTZConfig_NotConnectedToCamera;
                }
                else
                {
                    error = Resources.PTZConfig_NotSupported;
                }
            }
            SetErrorFeedback(error);
        }

        /// <summary>
        /// Re-reads authentication after a user change. Losing the right shows NoLogin, and gaining
        /// it triggers a full load; an unchanged allowed state does nothing.
        /// </summary>
        private async void ServerConfigVm_UserManagementChanged(bool arg1, CCUser arg2)
        {
            var bPreviousRight = _configPtz.IsAllowed;
            _configPtz.InitAuthentication();
            if (!_configPtz.IsAllowed)
            {
                SetErrorFeedback(Resources.PTZConfig_NoLogin);
            }
            else
            {
                if (!bPreviousRight)
                {
                    await LoadPtzConfigAsync();
                }
            }
        }

        /// <summary>
        /// Returns true only when the zone may show, PTZ is enabled and the presets load has
        /// finished. With PTZ disabled, the unflagged RemoveErrorFeedback leaves the presets
        /// collapsed, even though UpdateIsSupported had just opened them.
        /// </summary>
        private async Task<bool> LoadPtzConfigAsync()
        {
            UpdateIsSupported();
            if (ShowPresetsZone)
            {
                RemoveErrorFeedback();
                if (_config.EnablePTZ)
                {
                    await LoadPresetsAsync();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Shows the progress panel, then replaces it in every branch, either with an error label
        /// or with an empty feedback panel.
        /// </summary>
        private async Task LoadPresetsAsync()
        {
            SetProgressControl();
            PtzPresetConfig.PtzInitData data = await _configPtz.InitAsync();
            if (data == null)
            {
                // A null result is reported with a generic init message, unlike a failed result,
                // which carries its own text.
                SetErrorFeedback(Resources.PTZConfig_InitException);
            }
            else if(!data.IsSuccess)
            {
                SetErrorFeedback(data.ErrorMessage);
            }
            else if (data.IsForNewCamera)
            {
                // A new camera clears the feedback, but the presets stay collapsed and disabled.
                RemoveErrorFeedback();
            }
            else
            {
                // Fills the controls before the section opens, so it never appears empty.
                SetControls(data);
                RemoveErrorFeedback(true);
            }
        }

        /// <summary>
        /// A null result leaves the current list in place and returns false, which btnReload_Click
        /// reports to the user.
        /// </summary>
        private async Task<bool> ReloadPresetsAsync()
        {
            var presets = await _configPtz.ReloadPresetsAsync();
            if (presets != null)
            {
                lbPresets.DataSource = presets;
                return true;
            }
            return false;
        }
        #endregion

        #region ICameraConfig interface
        /// <summary>
        /// No categories are exposed; the navigation methods below only report success.
        /// </summary>
        public CameraSourceCategory[] Categories { get { return null; } }

        public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
        {
            return true;
        }

        /// <summary>
        /// Passes the same index back through the callback and never advances it.
        /// </summary>
        public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
        {
            if (callback != null)
            {
                callback(catIndex);
            }
            return true;
        }

        public void ShowFirstCategory()
        {
        }
        #endregion

        /// <summary>
        /// Reloads after settings are applied; UpdateIsSupported runs again inside the load.
        /// </summary>
        public async void RefreshAfterApply()
        {
            await LoadPtzConfigAsync();
        }

        /// <summary>
        /// The flag is set before loading, so IsEnabled changes while shown also trigger loads.
        /// Timers start only when the load returned true. Hiding empties panelCamView first, so the
        /// next SetControls finds it empty and adds the live view again.
        /// </summary>
        public async void ShownStateChanged(bool isShown)
        {
            if (isShown)
            {
                bHandleEnableChanged = true;
                if (await LoadPtzConfigAsync())
                {
                    _configPtz.StartPtzMoveTimer();
                    _configPtz.StartPtzStatusTimer();
                }
            }
            else
            {
                bHandleEnableChanged = false;
                if (panelCamView != null)
                {
                    panelCamView.Controls.Clear();
                }

                if (_configPtz != null)
                {
                    _configPtz.StopPtzMoveTimer();
                    _configPtz.StopPtzStatusTimer();
                    _configPtz.DisposeCamView();
                }
            }
        }

        #region Events from design
        /// <summary>
        /// Items that are not PtzPresetData leave Handled false and keep the default painting. Text
        /// starts 2 px in. For a home preset whose text measures 60×13, a 13×13 icon is drawn at
        /// X+2+60+2.
        /// </summary>
        private void lbPresets_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            PtzPresetConfig.PtzPresetData pData = lbPresets.GetItemValue(e.Index) as PtzPresetConfig.PtzPresetData;
            if (pData == null)
            {
                return;
            }

            var presetName = pData.Name;

            // draw selected background and mutes default painter.
            if ((e.State & DrawItemState.Selected) != 0)
                e.Cache.FillRectangle(SelectedBrush, e.Bounds);

            Rectangle textRect = new Rectangle(e.Bounds.X + 2, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
            e.Cache.DrawString(presetName, e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), textRect, e.Appearance.GetStringFormat());
            
            if (pData.IsHomePosition)
            {
                SizeF txtSize = e.Graphics.MeasureString(presetName, e.Appearance.Font);
                float imgSize = txtSize.Height;
                e.Graphics.DrawImage(Resources.HomeIcon_16, textRect.X + txtSize.Width + 2, textRect.Y, imgSize, imgSize);
            }
            // Suppresses the default painter, which would otherwise draw over the custom row.
            e.Handled = true;
        }
        /// <summary>
        /// Double-clicking a row does the same as the go-to-preset button.
        /// </summary>
        private void lbPresets_DoubleClick(object sender, EventArgs e)
        {
            btnGoToPreset_Click(sender, e);
        }

        /// <summary>
        /// A failed GotoHome is turned into a PTZException so both home buttons share the error
        /// form; other exception types are not caught here.
        /// </summary>
        private void btnGoToHome_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }
            try
            {
                String error = String.Empty;
                if (!_configPtz.GotoHome(out error))
                {
                    throw new ServerConfigViewmodel.PTZException(error);
                }
            }
            catch (ServerConfigViewmodel.PTZException pte)
            {
                pte.HandleWithErrorForm(pte.Error, "PTZConfigControl btnGoToHome_Click");
            }
        }

        /// <summary>
        /// On success, shows the confirmation first and then reloads the preset list from the
        /// config.
        /// </summary>
        private async void btnSaveToHome_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }
            try
            {
                String error = String.Empty;
                if (!_configPtz.SaveCurrToHome(out error))
                {
                    throw new ServerConfigViewmodel.PTZException(error);
                }
                
                // message to user
                DialogForm.ShowMessage(Program.Base, qualelia.CaptureCAM.Properties.Resources.PTZConfig_HomeSaved, false);
                await ReloadPresetsAsync();
            }
            catch (ServerConfigViewmodel.PTZException pte)
            {
                pte.HandleWithErrorForm(pte.Error, "PTZConfigControl btnSaveToHome_Click");
            }
        }
        private async void btnGoToPreset_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }

            // A failed move triggers a full config reload instead of a message.
            if (!_configPtz.GotoPreset())
            {
                //start reloading ptz
                await LoadPtzConfigAsync();
            }
        }
        /// <summary>
        /// On success, shows a confirmation and reloads the list; on failure, shows an error and
        /// leaves the list as it is.
        /// </summary>
        private async void btnSavePreset_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }

            if(_configPtz.SaveCurrToPreset(false))
            {
                // and reload presetlist
                DialogForm.ShowMessage(Program.Base, qualelia.CaptureCAM.Properties.Resources.PTZConfig_PresetSaved, false);
                await ReloadPresetsAsync();
            }
            else
            {
                DialogForm.ShowException(Program.Base, qualelia.CaptureCAM.Properties.Resources.PTZConfig_PresetNotSaved);
            }
        }
        private void btnErasePreset_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }
            // Only failure is reported; this handler does not reload the list on success.
            if (!_configPtz.RemovePreset())
            {
                DialogForm.ShowException(Program.Base, qualelia.CaptureCAM.Properties.Resources.PTZConfig_PresetNotRemoved);
            }
        }

        private async void btnAddPreset_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }

            bool bReloadPresets = false;
            // The config decides through the out flag whether the list needs reloading; a success
            // without it leaves the list unchanged.
            if (_configPtz.CreateNewPreset(out bReloadPresets))
            {
                if (bReloadPresets)
                {
                    await ReloadPresetsAsync();
                }
            }
            else
            {
                DialogForm.ShowException(Program.Base, qualelia.CaptureCAM.Properties.Resources.PTZConfig_PresetNotCreated);
            }
        }

        private async void btnRename_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }
            // A successful rename reloads the list so the new name is drawn.
            if (_configPtz.RenamePreset())
            {
                await ReloadPresetsAsync();
            }
            else
            {
                DialogForm.ShowException(Program.Base, qualelia.CaptureCAM.Properties.Resources.PTZConfig_PresetNotRenamed);
            }
        }

        private async void btnReload_Click(object sender, EventArgs e)
        {
            if (_configPtz == null)
            {
                return;
            }

            if (!await ReloadPresetsAsync())
            {
                DialogForm.ShowException(Program.Base, Resources.PTZConfig_PresetsNotRefreshed);
            }
        }
        #endregion

        #region Visuals
        /// <summary>
        /// Called off the UI thread, SafeInvoke re-posts the call and this pass returns. Sizes are
        /// reset only when the label is not already the panel's sole child. Example: a 14 px label
        /// fixes the section at 78+14=92 px.
        /// </summary>
        private void SetErrorFeedback(String error)
        {
            Boolean isInvoked = false;
            this.SafeInvoke(new Action<String>(SetErrorFeedback), out isInvoked, error);
            if (isInvoked)
            {
                return;
            }

            if (lblError == null)
            {
                lblError = new LabelControl();
                if (errorFont == null)
                {
                    errorFont = new Font("Tahoma", 8.25F, FontStyle.Bold);
                }
                lblError.Font = errorFont;
                lblError.ForeColor = Color.Red;
                lblError.AutoSizeMode = LabelAutoSizeMode.Horizontal;
                lblError.Dock = DockStyle.Fill;
                lblError.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                lblError.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            }
            lblError.Text = error;
            if (panelGeneralFeedback.Controls.Count != 1 ||
                panelGeneralFeedback.Controls[0] != lblError)
            {
                panelGeneralFeedback.Controls.Clear();
                panelGeneralFeedback.Controls.Add(lblError);
                var eHeight = 78 + lblError.Height;
                contentcontainerGeneral.MaximumSize = new Size(0, eHeight);
                contentcontainerGeneral.MinimumSize = new Size(0, eHeight);
                // Any error collapses and disables the presets section.
                accordionControlElementPresets.Expanded = false;
                accordionControlElementPresets.Enabled = false;
            }
        }

        /// <summary>
        /// The default false collapses and disables the presets, while true opens them; either way
        /// the section returns to 72 px.
        /// </summary>
        private void RemoveErrorFeedback(Boolean enablePresetsZone = false)
        {
            Boolean isInvoked = false;
            this.SafeInvoke(new Action<Boolean>(RemoveErrorFeedback), out isInvoked, enablePresetsZone);
            if (isInvoked)
            {
                return;
            }
            panelGeneralFeedback.Controls.Clear();
            contentcontainerGeneral.MaximumSize = new Size(0, General_NormalHeight);
            contentcontainerGeneral.MinimumSize = new Size(0, General_NormalHeight);
            if (enablePresetsZone)
            {
                accordionControlElementPresets.Enabled = true;
                accordionControlElementPresets.Expanded = true;
            }
            else
            {
                accordionControlElementPresets.Expanded = false;
                accordionControlElementPresets.Enabled = false;
            }
        }

        /// <summary>
        /// Swaps any error label for the progress panel and fixes the section at 132 px until a
        /// later feedback call replaces it.
        /// </summary>
        private void SetProgressControl()
        {
            Boolean isInvoked = false;
            this.SafeInvoke(new Action(SetProgressControl), out isInvoked);
            if (isInvoked)
            {
                return;
            }

            if (progressLoadingPtz == null)
            {
                progressLoadingPtz = new ProgressPanel();
                progressLoadingPtz.Appearance.BackColor = Color.Transparent;
                progressLoadingPtz.Appearance.Options.UseBackColor = true;
                progressLoadingPtz.Caption = Resources.Progress_PleaseWait;
                progressLoadingPtz.Description = Resources.PTZConfig_Loading;
                progressLoadingPtz.Dock = DockStyle.Top;
            }

            if (panelGeneralFeedback.Controls.Count != 1 ||
                panelGeneralFeedback.Controls[0] != progressLoadingPtz)
            {
                panelGeneralFeedback.Controls.Clear();
                panelGeneralFeedback.Controls.Add(progressLoadingPtz);
                contentcontainerGeneral.MaximumSize = new Size(0, General_FeedbackLoadingHeight);
                contentcontainerGeneral.MinimumSize = new Size(0, General_FeedbackLoadingHeight);
            }
        }

        /// <summary>
        /// Set config, it's called when initialising is ready
        /// </summary>
        /// <param name="data"></param>
        private void SetControls(PtzPresetConfig.PtzInitData data)
        {
            // Null is rejected before marshalling, so no empty call is posted to the UI thread.
            if (data == null)
            {
                return;
            }

            Boolean isInvoked = false;
            this.SafeInvoke(new Action<PtzPresetConfig.PtzInitData>(SetControls), out isInvoked, data);
            if (isInvoked)
            {
                return;
            }

            // Without a range, the sliders keep whatever limits they had before.
            if (data.AbsoluteMoveRange != null)
            {
                ptzMoveControl.InitLimits(data.AbsoluteMoveRange);
            }

            //
            // Liveview
            //
            if (panelCamView.Controls.Count == 0)
            {
                // Added only into an empty panel, so repeated loads while shown keep the first
                // live view control.
                panelCamView.Controls.Add(data.LiveViewControl);
            }

            //
            // Home
            //
            panelHome.Controls.Clear();
            // panelHome is emptied and then holds either the home buttons or the not-supported
            // label, never both.
            if (data.HomeSupported)
            {
                panelHome.Controls.Add(layoutHomeButtons);
            }
            else
            {
                // The label is built once and re-added on later loads.
                if (lblHomeNotSupported == null)
                {
                    lblHomeNotSupported = new DevExpress.XtraEditors.LabelControl();
                    if (errorFont == null)
                    {
                        errorFont = new Font("Tahoma", 8.25F, FontStyle.Bold);
                    }
                    lblHomeNotSupported.Font = errorFont;
                    lblHomeNotSupported.ForeColor = Color.Red;
                    lblHomeNotSupported.Dock = DockStyle.Top;
                    lblHomeNotSupported.Text = Resources.PTZConfig_HomeNotSupported;
                }
                panelHome.Controls.Add(lblHomeNotSupported);
            }

            //
            // Presets
            //
            if (data.Presets != null)
            {
                // A null preset set leaves the existing list in place.
                lbPresets.DataSource = data.Presets;
            }
        }
        #endregion

        #region Component Designer generated code
        private IContainer components = null;

        /// <summary>
        /// Builds the layout: an accordion whose general section holds both checkboxes and the
        /// feedback panel. The presets section has the camera view at top left, sliders below it
        /// and preset details on the right. This is also where the button, draw and double-click
        /// handlers are wired.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PTZConfigControl));
            accordeon = new AccordionControl();
            contentcontainerGeneral = new AccordionContentContainer();
            layoutGeneral = new LayoutControl();
            panelGeneralFeedback = new PanelControl();
            chkEnablePtz = new CheckEdit();
            chkEnablePtzInPda = new CheckEdit();
            layoutControlGroup1 = new LayoutControlGroup();
            layoutControlItem1 = new LayoutControlItem();
            layoutControlItem2 = new LayoutControlItem();
            layoutItemFeedback = new LayoutControlItem();
            contentcontainerPresets = new AccordionContentContainer();
            layoutPreset = new LayoutControl();
            layoutPresetDetails = new LayoutControl();
            btnReload = new SimpleButton();
            btnRename = new SimpleButton();
            btnAddPreset = new SimpleButton();
            btnErasePreset = new SimpleButton();
            btnSavePreset = new SimpleButton();
            btnGoToPreset = new SimpleButton();
            panelHome = new PanelControl();
            layoutHomeButtons = new LayoutControl();
            btnSaveToHome = new SimpleButton();
            btnGoToHome = new SimpleButton();
            layoutControlGroup3 = new LayoutControlGroup();
            layoutControlItem10 = new LayoutControlItem();
            layoutItemBtnSave = new LayoutControlItem();
            emptySpaceItem4 = new EmptySpaceItem();
            lbPresets = new ListBoxControlEx();
            lblPresets = new LabelControl();
            lblHome = new LabelControl();
            Root = new LayoutControlGroup();
            layoutControlItem6 = new LayoutControlItem();
            layoutControlItem8 = new LayoutControlItem();
            layoutControlItem9 = new LayoutControlItem();
            layoutControlItem7 = new LayoutControlItem();
            layoutControlItem12 = new LayoutControlItem();
            layoutItemSave = new LayoutControlItem();
            layoutItemErase = new LayoutControlItem();
            emptySpaceItem6 = new EmptySpaceItem();
            layoutItemAdd = new LayoutControlItem();
            layoutControlItem17 = new LayoutControlItem();
            layoutItemEdit = new LayoutControlItem();
            emptySpaceItem5 = new EmptySpaceItem();
            panelSliders = new PanelControl();
            panelCamView = new PanelControl();
            layoutControlGroup2 = new LayoutControlGroup();
            layoutControlItem3 = new LayoutControlItem();
            emptySpaceItem2 = new EmptySpaceItem();
            layoutControlItem4 = new LayoutControlItem();
            emptySpaceItem1 = new EmptySpaceItem();
            emptySpaceItem3 = new EmptySpaceItem();
            layoutControlItem5 = new LayoutControlItem();
            accordionControlElementRoot = new AccordionControlElement();
            accordionControlElementGeneral = new AccordionControlElement();
            accordionControlElementPresets = new AccordionControlElement();
            ((ISupportInitialize)accordeon).BeginInit();
            accordeon.SuspendLayout();
            contentcontainerGeneral.SuspendLayout();
            ((ISupportInitialize)layoutGeneral).BeginInit();
            layoutGeneral.SuspendLayout();
            ((ISupportInitialize)panelGeneralFeedback).BeginInit();
            ((ISupportInitialize)chkEnablePtz.Properties).BeginInit();
            ((ISupportInitialize)chkEnablePtzInPda.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroup1).BeginInit();
            ((ISupportInitialize)layoutControlItem1).BeginInit();
            ((ISupportInitialize)layoutControlItem2).BeginInit();
            ((ISupportInitialize)layoutItemFeedback).BeginInit();
            contentcontainerPresets.SuspendLayout();
            ((ISupportInitialize)layoutPreset).BeginInit();
            layoutPreset.SuspendLayout();
            ((ISupportInitialize)layoutPresetDetails).BeginInit();
            layoutPresetDetails.SuspendLayout();
            ((ISupportInitialize)panelHome).BeginInit();
            panelHome.SuspendLayout();
            ((ISupportInitialize)layoutHomeButtons).BeginInit();
            layoutHomeButtons.SuspendLayout();
            ((ISupportInitialize)layoutControlGroup3).BeginInit();
            ((ISupportInitialize)layoutControlItem10).BeginInit();
            ((ISupportInitialize)layoutItemBtnSave).BeginInit();
            ((ISupportInitialize)emptySpaceItem4).BeginInit();
            ((ISupportInitialize)lbPresets).BeginInit();
            ((ISupportInitialize)Root).BeginInit();
            ((ISupportInitialize)layoutControlItem6).BeginInit();
            ((ISupportInitialize)layoutControlItem8).BeginInit();
            ((ISupportInitialize)layoutControlItem9).BeginInit();
            ((ISupportInitialize)layoutControlItem7).BeginInit();
            ((ISupportInitialize)layoutControlItem12).BeginInit();
            ((ISupportInitialize)layoutItemSave).BeginInit();
            ((ISupportInitialize)layoutItemErase).BeginInit();
            ((ISupportInitialize)emptySpaceItem6).BeginInit();
            ((ISupportInitialize)layoutItemAdd).BeginInit();
            ((ISupportInitialize)layoutControlItem17).BeginInit();
            ((ISupportInitialize)layoutItemEdit).BeginInit();
            ((ISupportInitialize)emptySpaceItem5).BeginInit();
            ((ISupportInitialize)panelSliders).BeginInit();
            ((ISupportInitialize)panelCamView).BeginInit();
            ((ISupportInitialize)layoutControlGroup2).BeginInit();
            ((ISupportInitialize)layoutControlItem3).BeginInit();
            ((ISupportInitialize)emptySpaceItem2).BeginInit();
            ((ISupportInitialize)layoutControlItem4).BeginInit();
            ((ISupportInitialize)emptySpaceItem1).BeginInit();
            ((ISupportInitialize)emptySpaceItem3).BeginInit();
            ((ISupportInitialize)layoutControlItem5).BeginInit();
            SuspendLayout();
            // 
            // accordeon
            // 
            accordeon.Controls.Add(contentcontainerGeneral);
            accordeon.Controls.Add(contentcontainerPresets);
            resources.ApplyResources(accordeon, "accordeon");
            accordeon.Elements.AddRange(new AccordionControlElement[] { accordionControlElementRoot });
            accordeon.ExpandElementMode = ExpandElementMode.Multiple;
            accordeon.Name = "accordeon";
            // 
            // contentcontainerGeneral
            // 
            contentcontainerGeneral.Appearance.BackColor = (Color)resources.GetObject("contentcontainerGeneral.Appearance.BackColor");
            contentcontainerGeneral.Appearance.Options.UseBackColor = true;
            contentcontainerGeneral.Controls.Add(layoutGeneral);
            contentcontainerGeneral.Name = "contentcontainerGeneral";
            resources.ApplyResources(contentcontainerGeneral, "contentcontainerGeneral");
            // 
            // layoutGeneral
            // 
            layoutGeneral.AllowCustomization = false;
            layoutGeneral.Controls.Add(panelGeneralFeedback);
            layoutGeneral.Controls.Add(chkEnablePtz);
            layoutGeneral.Controls.Add(chkEnablePtzInPda);
            resources.ApplyResources(layoutGeneral, "layoutGeneral");
            layoutGeneral.Name = "layoutGeneral";
            layoutGeneral.Root = layoutControlGroup1;
            // 
            // panelGeneralFeedback
            // 
            panelGeneralFeedback.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(panelGeneralFeedback, "panelGeneralFeedback");
            panelGeneralFeedback.Name = "panelGeneralFeedback";
            // 
            // chkEnablePtz
            // 
            resources.ApplyResources(chkEnablePtz, "chkEnablePtz");
            chkEnablePtz.Name = "chkEnablePtz";
            chkEnablePtz.Properties.Caption = resources.GetString("chkEnablePtz.Properties.Caption");
            chkEnablePtz.Properties.HotTrackWhenReadOnly = false;
            chkEnablePtz.StyleController = layoutGeneral;
            // 
            // chkEnablePtzInPda
            // 
            resources.ApplyResources(chkEnablePtzInPda, "chkEnablePtzInPda");
            chkEnablePtzInPda.Name = "chkEnablePtzInPda";
            chkEnablePtzInPda.Properties.Caption = resources.GetString("chkEnablePtzInPda.Properties.Caption");
            chkEnablePtzInPda.Properties.HotTrackWhenReadOnly = false;
            chkEnablePtzInPda.StyleController = layoutGeneral;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] { layoutControlItem1, layoutControlItem2, layoutItemFeedback });
            layoutControlGroup1.Location = new Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Size = new Size(1049, 160);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = chkEnablePtzInPda;
            layoutControlItem1.Location = new Point(0, 23);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new Size(1029, 23);
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = chkEnablePtz;
            layoutControlItem2.Location = new Point(0, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new Size(1029, 23);
            layoutControlItem2.TextSize = new Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // layoutItemFeedback
            // 
            layoutItemFeedback.Control = panelGeneralFeedback;
            layoutItemFeedback.Location = new Point(0, 46);
            layoutItemFeedback.Name = "layoutItemFeedback";
            layoutItemFeedback.Size = new Size(1029, 94);
            layoutItemFeedback.TextSize = new Size(0, 0);
            layoutItemFeedback.TextVisible = false;
            // 
            // contentcontainerPresets
            // 
            contentcontainerPresets.Appearance.BackColor = (Color)resources.GetObject("contentcontainerPresets.Appearance.BackColor");
            contentcontainerPresets.Appearance.Options.UseBackColor = true;
            contentcontainerPresets.Controls.Add(layoutPreset);
            contentcontainerPresets.Name = "contentcontainerPresets";
            resources.ApplyResources(contentcontainerPresets, "contentcontainerPresets");
            // 
            // layoutPreset
            // 
            layoutPreset.AllowCustomization = false;
            layoutPreset.Controls.Add(layoutPresetDetails);
            layoutPreset.Controls.Add(panelSliders);
            layoutPreset.Controls.Add(panelCamView);
            resources.ApplyResources(layoutPreset, "layoutPreset");
            layoutPreset.Name = "layoutPreset";
            layoutPreset.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1545, 189, 250, 350);
            layoutPreset.Root = layoutControlGroup2;
            // 
            // layoutPresetDetails
            // 
            layoutPresetDetails.AllowCustomization = false;
            layoutPresetDetails.Controls.Add(btnReload);
            layoutPresetDetails.Controls.Add(btnRename);
            layoutPresetDetails.Controls.Add(btnAddPreset);
            layoutPresetDetails.Controls.Add(btnErasePreset);
            layoutPresetDetails.Controls.Add(btnSavePreset);
            layoutPresetDetails.Controls.Add(btnGoToPreset);
            layoutPresetDetails.Controls.Add(panelHome);
            layoutPresetDetails.Controls.Add(lbPresets);
            layoutPresetDetails.Controls.Add(lblPresets);
            layoutPresetDetails.Controls.Add(lblHome);
            resources.ApplyResources(layoutPresetDetails, "layoutPresetDetails");
            layoutPresetDetails.Name = "layoutPresetDetails";
            layoutPresetDetails.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1360, 201, 250, 350);
            layoutPresetDetails.Root = Root;
            // 
            // btnReload
            // 
            btnReload.AutoWidthInLayoutControl = true;
            btnReload.Image = Resources.arrow_circle2_update_16;
            resources.ApplyResources(btnReload, "btnReload");
            btnReload.Name = "btnReload";
            btnReload.StyleController = layoutPresetDetails;
            btnReload.Click += new EventHandler(btnReload_Click);
            // 
            // btnRename
            // 
            btnRename.AutoWidthInLayoutControl = true;
            btnRename.Image = Resources.pencil_16;
            resources.ApplyResources(btnRename, "btnRename");
            btnRename.Name = "btnRename";
            btnRename.StyleController = layoutPresetDetails;
            btnRename.Click += new EventHandler(btnRename_Click);
            // 
            // btnAddPreset
            // 
            btnAddPreset.AutoWidthInLayoutControl = true;
            btnAddPreset.Image = Resources.add_16;
            resources.ApplyResources(btnAddPreset, "btnAddPreset");
            btnAddPreset.Name = "btnAddPreset";
            btnAddPreset.StyleController = layoutPresetDetails;
            btnAddPreset.Click += new EventHandler(btnAddPreset_Click);
            // 
            // btnErasePreset
            // 
            btnErasePreset.AutoWidthInLayoutControl = true;
            btnErasePreset.Image = Resources.CrossRed_16;
            resources.ApplyResources(btnErasePreset, "btnErasePreset");
            btnErasePreset.Name = "btnErasePreset";
            btnErasePreset.StyleController = layoutPresetDetails;
            btnErasePreset.Click += new EventHandler(btnErasePreset_Click);
            // 
            // btnSavePreset
            // 
            btnSavePreset.AutoWidthInLayoutControl = true;
            btnSavePreset.Image = Resources.pin2_update_16;
            resources.ApplyResources(btnSavePreset, "btnSavePreset");
            btnSavePreset.Name = "btnSavePreset";
            btnSavePreset.StyleController = layoutPresetDetails;
            btnSavePreset.Click += new EventHandler(btnSavePreset_Click);
            // 
            // btnGoToPreset
            // 
            btnGoToPreset.AutoWidthInLayoutControl = true;
            btnGoToPreset.Image = Resources.Go_16;
            resources.ApplyResources(btnGoToPreset, "btnGoToPreset");
            btnGoToPreset.Name = "btnGoToPreset";
            btnGoToPreset.StyleController = layoutPresetDetails;
            btnGoToPreset.Click += new EventHandler(btnGoToPreset_Click);
            // 
            // panelHome
            // 
            panelHome.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelHome.Controls.Add(layoutHomeButtons);
            resources.ApplyResources(panelHome, "panelHome");
            panelHome.Name = "panelHome";
            // 
            // layoutHomeButtons
            // 
            layoutHomeButtons.AllowCustomization = false;
            layoutHomeButtons.Controls.Add(btnSaveToHome);
            layoutHomeButtons.Controls.Add(btnGoToHome);
            resources.ApplyResources(layoutHomeButtons, "layoutHomeButtons");
            layoutHomeButtons.Name = "layoutHomeButtons";
            layoutHomeButtons.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(758, 70, 250, 350);
            layoutHomeButtons.Root = layoutControlGroup3;
            // 
            // btnSaveToHome
            // 
            btnSaveToHome.AutoWidthInLayoutControl = true;
            btnSaveToHome.Image = Resources.pin2_update_16;
            resources.ApplyResources(btnSaveToHome, "btnSaveToHome");
            btnSaveToHome.Name = "btnSaveToHome";
            btnSaveToHome.StyleController = layoutHomeButtons;
            btnSaveToHome.Click += new EventHandler(btnSaveToHome_Click);
            // 
            // btnGoToHome
            // 
            btnGoToHome.AutoWidthInLayoutControl = true;
            btnGoToHome.Image = Resources.HomeIcon_16;
            resources.ApplyResources(btnGoToHome, "btnGoToHome");
            btnGoToHome.Name = "btnGoToHome";
            btnGoToHome.StyleController = layoutHomeButtons;
            btnGoToHome.Click += new EventHandler(btnGoToHome_Click);
            // 
            // layoutControlGroup3
            // 
            layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup3.GroupBordersVisible = false;
            layoutControlGroup3.Items.AddRange(new BaseLayoutItem[] { layoutControlItem10, layoutItemBtnSave, emptySpaceItem4 });
            layoutControlGroup3.Location = new Point(0, 0);
            layoutControlGroup3.Name = "Root";
            layoutControlGroup3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroup3.Size = new Size(608, 26);
            layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            layoutControlItem10.Control = btnGoToHome;
            layoutControlItem10.Location = new Point(0, 0);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.Size = new Size(179, 26);
            layoutControlItem10.TextSize = new Size(0, 0);
            layoutControlItem10.TextVisible = false;
            // 
            // layoutItemBtnSave
            // 
            layoutItemBtnSave.Control = btnSaveToHome;
            layoutItemBtnSave.Location = new Point(179, 0);
            layoutItemBtnSave.Name = "layoutItemBtnSave";
            layoutItemBtnSave.Size = new Size(256, 26);
            layoutItemBtnSave.TextSize = new Size(0, 0);
            layoutItemBtnSave.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            emptySpaceItem4.AllowHotTrack = false;
            emptySpaceItem4.Location = new Point(435, 0);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new Size(173, 26);
            emptySpaceItem4.TextSize = new Size(0, 0);
            // 
            // lbPresets
            // 
            resources.ApplyResources(lbPresets, "lbPresets");
            lbPresets.Name = "lbPresets";
            lbPresets.ReadOnly = false;
            lbPresets.StyleController = layoutPresetDetails;
            lbPresets.DrawItem += new ListBoxDrawItemEventHandler(lbPresets_DrawItem);
            lbPresets.DoubleClick += new EventHandler(lbPresets_DoubleClick);
            // 
            // lblPresets
            // 
            lblPresets.Appearance.Font = (Font)resources.GetObject("lblPresets.Appearance.Font");
            lblPresets.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblPresets, "lblPresets");
            lblPresets.Name = "lblPresets";
            lblPresets.StyleController = layoutPresetDetails;
            // 
            // lblHome
            // 
            lblHome.Appearance.Font = (Font)resources.GetObject("lblHome.Appearance.Font");
            lblHome.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblHome, "lblHome");
            lblHome.Name = "lblHome";
            lblHome.StyleController = layoutPresetDetails;
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem6,
                layoutControlItem8,
                layoutControlItem9,
                layoutControlItem7,
                layoutControlItem12,
                layoutItemSave,
                layoutItemErase,
                emptySpaceItem6,
                layoutItemAdd,
                layoutControlItem17,
                layoutItemEdit,
                emptySpaceItem5 });
            Root.Location = new Point(0, 0);
            Root.Name = "Root";
            Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            Root.Size = new Size(612, 465);
            Root.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = lblHome;
            layoutControlItem6.Location = new Point(0, 0);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new Size(612, 20);
            layoutControlItem6.TextSize = new Size(0, 0);
            layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            layoutControlItem8.Control = lblPresets;
            layoutControlItem8.Location = new Point(0, 50);
            layoutControlItem8.Name = "layoutControlItem8";
            layoutControlItem8.Size = new Size(612, 20);
            layoutControlItem8.TextSize = new Size(0, 0);
            layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            layoutControlItem9.Control = lbPresets;
            layoutControlItem9.Location = new Point(0, 70);
            layoutControlItem9.Name = "layoutControlItem9";
            layoutControlItem9.Size = new Size(289, 395);
            layoutControlItem9.TextSize = new Size(0, 0);
            layoutControlItem9.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            layoutControlItem7.Control = panelHome;
            layoutControlItem7.Location = new Point(0, 20);
            layoutControlItem7.Name = "layoutControlItem7";
            layoutControlItem7.Size = new Size(612, 30);
            layoutControlItem7.TextSize = new Size(0, 0);
            layoutControlItem7.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            layoutControlItem12.Control = btnGoToPreset;
            layoutControlItem12.Location = new Point(289, 70);
            layoutControlItem12.Name = "layoutControlItem12";
            layoutControlItem12.Size = new Size(28, 26);
            layoutControlItem12.TextSize = new Size(0, 0);
            layoutControlItem12.TextVisible = false;
            // 
            // layoutItemSave
            // 
            layoutItemSave.Control = btnSavePreset;
            layoutItemSave.Location = new Point(289, 96);
            layoutItemSave.Name = "layoutItemSave";
            layoutItemSave.Size = new Size(28, 26);
            layoutItemSave.TextSize = new Size(0, 0);
            layoutItemSave.TextVisible = false;
            // 
            // layoutItemErase
            // 
            layoutItemErase.Control = btnErasePreset;
            layoutItemErase.Location = new Point(289, 122);
            layoutItemErase.Name = "layoutItemErase";
            layoutItemErase.Size = new Size(28, 26);
            layoutItemErase.TextSize = new Size(0, 0);
            layoutItemErase.TextVisible = false;
            // 
            // emptySpaceItem6
            // 
            emptySpaceItem6.AllowHotTrack = false;
            emptySpaceItem6.Location = new Point(317, 70);
            emptySpaceItem6.Name = "emptySpaceItem6";
            emptySpaceItem6.Size = new Size(295, 395);
            emptySpaceItem6.TextSize = new Size(0, 0);
            // 
            // layoutItemAdd
            // 
            layoutItemAdd.Control = btnAddPreset;
            layoutItemAdd.Location = new Point(289, 174);
            layoutItemAdd.Name = "layoutItemAdd";
            layoutItemAdd.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 22, 2);
            layoutItemAdd.Size = new Size(28, 46);
            layoutItemAdd.TextSize = new Size(0, 0);
            layoutItemAdd.TextVisible = false;
            // 
            // layoutControlItem17
            // 
            layoutControlItem17.Control = btnReload;
            layoutControlItem17.Location = new Point(289, 220);
            layoutControlItem17.Name = "layoutControlItem17";
            layoutControlItem17.Size = new Size(28, 26);
            layoutControlItem17.TextSize = new Size(0, 0);
            layoutControlItem17.TextVisible = false;
            // 
            // layoutItemEdit
            // 
            layoutItemEdit.Control = btnRename;
            layoutItemEdit.Location = new Point(289, 148);
            layoutItemEdit.Name = "layoutItemEdit";
            layoutItemEdit.Size = new Size(28, 26);
            layoutItemEdit.TextSize = new Size(0, 0);
            layoutItemEdit.TextVisible = false;
            // 
            // emptySpaceItem5
            // 
            emptySpaceItem5.AllowHotTrack = false;
            emptySpaceItem5.Location = new Point(289, 246);
            emptySpaceItem5.Name = "emptySpaceItem5";
            emptySpaceItem5.Size = new Size(28, 219);
            emptySpaceItem5.TextSize = new Size(0, 0);
            // 
            // panelSliders
            // 
            panelSliders.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(panelSliders, "panelSliders");
            panelSliders.Name = "panelSliders";
            // 
            // panelCamView
            // 
            resources.ApplyResources(panelCamView, "panelCamView");
            panelCamView.Name = "panelCamView";
            // 
            // layoutControlGroup2
            // 
            layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup2.GroupBordersVisible = false;
            layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem3,
                emptySpaceItem2,
                layoutControlItem4,
                emptySpaceItem1,
                emptySpaceItem3,
                layoutControlItem5 });
            layoutControlGroup2.Location = new Point(0, 0);
            layoutControlGroup2.Name = "Root";
            layoutControlGroup2.Size = new Size(1049, 499);
            layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = panelCamView;
            layoutControlItem3.Location = new Point(0, 0);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new Size(403, 334);
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new Point(0, 334);
            emptySpaceItem2.MaxSize = new Size(403, 10);
            emptySpaceItem2.MinSize = new Size(403, 10);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new Size(403, 10);
            emptySpaceItem2.SizeConstraintsType = SizeConstraintsType.Custom;
            emptySpaceItem2.TextSize = new Size(0, 0);
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = panelSliders;
            layoutControlItem4.Location = new Point(0, 344);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new Size(403, 125);
            layoutControlItem4.TextSize = new Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new Point(403, 0);
            emptySpaceItem1.MaxSize = new Size(10, 0);
            emptySpaceItem1.MinSize = new Size(10, 24);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new Size(10, 469);
            emptySpaceItem1.SizeConstraintsType = SizeConstraintsType.Custom;
            emptySpaceItem1.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new Point(0, 469);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new Size(1029, 10);
            emptySpaceItem3.TextSize = new Size(0, 0);
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = layoutPresetDetails;
            layoutControlItem5.Location = new Point(413, 0);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new Size(616, 469);
            layoutControlItem5.TextSize = new Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // 
            // accordionControlElementRoot
            // 
            accordionControlElementRoot.Elements.AddRange(new AccordionControlElement[] { accordionControlElementGeneral, accordionControlElementPresets });
            accordionControlElementRoot.Expanded = true;
            accordionControlElementRoot.HeaderVisible = false;
            accordionControlElementRoot.Name = "accordionControlElementRoot";
            resources.ApplyResources(accordionControlElementRoot, "accordionControlElementRoot");
            // 
            // accordionControlElementGeneral
            // 
            accordionControlElementGeneral.ContentContainer = contentcontainerGeneral;
            accordionControlElementGeneral.Expanded = true;
            accordionControlElementGeneral.Name = "accordionControlElementGeneral";
            accordionControlElementGeneral.Style = ElementStyle.Item;
            resources.ApplyResources(accordionControlElementGeneral, "accordionControlElementGeneral");
            // 
            // accordionControlElementPresets
            // 
            accordionControlElementPresets.ContentContainer = contentcontainerPresets;
            accordionControlElementPresets.Expanded = true;
            accordionControlElementPresets.Name = "accordionControlElementPresets";
            accordionControlElementPresets.Style = ElementStyle.Item;
            resources.ApplyResources(accordionControlElementPresets, "accordionControlElementPresets");
            // 
            // PTZConfigControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(accordeon);
            Name = "PTZConfigControl";
            ((ISupportInitialize)accordeon).EndInit();
            accordeon.ResumeLayout(false);
            contentcontainerGeneral.ResumeLayout(false);
            ((ISupportInitialize)layoutGeneral).EndInit();
            layoutGeneral.ResumeLayout(false);
            ((ISupportInitialize)panelGeneralFeedback).EndInit();
            ((ISupportInitialize)chkEnablePtz.Properties).EndInit();
            ((ISupportInitialize)chkEnablePtzInPda.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroup1).EndInit();
            ((ISupportInitialize)layoutControlItem1).EndInit();
            ((ISupportInitialize)layoutControlItem2).EndInit();
            ((ISupportInitialize)layoutItemFeedback).EndInit();
            contentcontainerPresets.ResumeLayout(false);
            ((ISupportInitialize)layoutPreset).EndInit();
            layoutPreset.ResumeLayout(false);
            ((ISupportInitialize)layoutPresetDetails).EndInit();
            layoutPresetDetails.ResumeLayout(false);
            ((ISupportInitialize)panelHome).EndInit();
            panelHome.ResumeLayout(false);
            ((ISupportInitialize)layoutHomeButtons).EndInit();
            layoutHomeButtons.ResumeLayout(false);
            ((ISupportInitialize)layoutControlGroup3).EndInit();
            ((ISupportInitialize)layoutControlItem10).EndInit();
            ((ISupportInitialize)layoutItemBtnSave).EndInit();
            ((ISupportInitialize)emptySpaceItem4).EndInit();
            ((ISupportInitialize)lbPresets).EndInit();
            ((ISupportInitialize)Root).EndInit();
            ((ISupportInitialize)layoutControlItem6).EndInit();
            ((ISupportInitialize)layoutControlItem8).EndInit();
            ((ISupportInitialize)layoutControlItem9).EndInit();
            ((ISupportInitialize)layoutControlItem7).EndInit();
            ((ISupportInitialize)layoutControlItem12).EndInit();
            ((ISupportInitialize)layoutItemSave).EndInit();
            ((ISupportInitialize)layoutItemErase).EndInit();
            ((ISupportInitialize)emptySpaceItem6).EndInit();
            ((ISupportInitialize)layoutItemAdd).EndInit();
            ((ISupportInitialize)layoutControlItem17).EndInit();
            ((ISupportInitialize)layoutItemEdit).EndInit();
            ((ISupportInitialize)emptySpaceItem5).EndInit();
            ((ISupportInitialize)panelSliders).EndInit();
            ((ISupportInitialize)panelCamView).EndInit();
            ((ISupportInitialize)layoutControlGroup2).EndInit();
            ((ISupportInitialize)layoutControlItem3).EndInit();
            ((ISupportInitialize)emptySpaceItem2).EndInit();
            ((ISupportInitialize)layoutControlItem4).EndInit();
            ((ISupportInitialize)emptySpaceItem1).EndInit();
            ((ISupportInitialize)emptySpaceItem3).EndInit();
            ((ISupportInitialize)layoutControlItem5).EndInit();
            ResumeLayout(false);
        }

        private AccordionControl accordeon;
        private AccordionContentContainer contentcontainerGeneral;
        private LayoutControl layoutGeneral;
        private LayoutControlGroup layoutControlGroup1;
        private AccordionControlElement accordionControlElementRoot;
        private AccordionControlElement accordionControlElementGeneral;
        private CheckEdit chkEnablePtz;
        private CheckEdit chkEnablePtzInPda;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem2;
        private AccordionContentContainer contentcontainerPresets;
        private AccordionControlElement accordionControlElementPresets;
        private LayoutControl layoutPreset;
        private LayoutControlGroup layoutControlGroup2;
        private PanelControl panelCamView;
        private LayoutControlItem layoutControlItem3;
        /// <summary>
        /// Single feedback slot whose contents and parent height are managed by the three visual
        /// methods.
        /// </summary>
        private PanelControl panelGeneralFeedback;
        private LayoutControlItem layoutItemFeedback;
        private EmptySpaceItem emptySpaceItem1;
        private EmptySpaceItem emptySpaceItem2;
        private EmptySpaceItem emptySpaceItem3;
        private PanelControl panelSliders;
        private LayoutControlItem layoutControlItem4;
        private LayoutControl layoutPresetDetails;
        private LayoutControlGroup Root;
        private LayoutControlItem layoutControlItem5;
        /// <summary>
        /// Owner-drawn through lbPresets_DrawItem, and fed by SetControls and ReloadPresetsAsync.
        /// </summary>
        private ListBoxControlEx lbPresets;
        private LabelControl lblPresets;
        private LabelControl lblHome;
        private LayoutControlItem layoutControlItem6;
        private LayoutControlItem layoutControlItem8;
        private LayoutControlItem layoutControlItem9;
        /// <summary>
        /// Starts out holding layoutHomeButtons; SetControls swaps its content depending on home
        /// support.
        /// </summary>
        private PanelControl panelHome;
        private LayoutControlItem layoutControlItem7;
        private LayoutControl layoutHomeButtons;
        private SimpleButton btnSaveToHome;
        private SimpleButton btnGoToHome;
        private LayoutControlGroup layoutControlGroup3;
        private LayoutControlItem layoutControlItem10;
        private LayoutControlItem layoutItemBtnSave;
        private EmptySpaceItem emptySpaceItem4;
        private SimpleButton btnGoToPreset;
        private LayoutControlItem layoutControlItem12;
        private EmptySpaceItem emptySpaceItem5;
        private SimpleButton btnSavePreset;
        private LayoutControlItem layoutItemSave;
        private EmptySpaceItem emptySpaceItem6;
        private SimpleButton btnErasePreset;
        private LayoutControlItem layoutItemErase;
        private SimpleButton btnAddPreset;
        private LayoutControlItem layoutItemAdd;
        private SimpleButton btnReload;
        private SimpleButton btnRename;
        private LayoutControlItem layoutControlItem17;
        private LayoutControlItem layoutItemEdit;
        #endregion
    }
}
