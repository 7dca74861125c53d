/*
 * Edits a camera's video storage settings by binding designer-built editors to a StorageConfig
 * view model: where video is stored, how much volume this camera may use, how much of that is
 * protected, the file size, and deletion of videos after a number of days. The constructor needs a
 * non-null config, subscribes to its PropertyChanged, runs InitializeComponent, then adds the
 * folder browser, applies spin-edit limits, sets up the two storage bars and finally binds
 * everything; InitBindings uses the browser, so InitFolderBrowser must run first. Editor values
 * flow both ways, while StorageCounterData, VolumeRange, ProtectedRange and StorageIsEnabled
 * receive one-way pushes from config and redraw bars, limits or accordion state. Dragging a bar
 * handle calls back into config, and storage reinitialisation runs on a background task whose
 * result is marshalled back to the UI thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraLayout.Utils;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage
{
    [System.Reflection.Obfuscation]
    public partial class StorageConfigControl : BaseQualeliaDxControl, IWizardBinder, IEditable
    {
        /// <summary>
        /// False when no config is set; otherwise mirrors config.ConfigReadOnly.
        /// </summary>
        public bool ReadOnly => config != null && config.ConfigReadOnly;

        #region Vars
        /// <summary>
        /// The view model behind every binding and handler here; assigned once in the constructor,
        /// which throws rather than accept null.
        /// </summary>
        StorageConfig config;
        /// <summary>
        /// Created at runtime in InitFolderBrowser and set to null in Dispose, which is why
        /// handlers such as chkCreateDirForCam_CheckedChanged check it before use.
        /// </summary>
        private ServerFolderBrowserControl serverFolderBrowser;
        /// <summary>
        /// Its Capabilities decide whether the create-directory checkbox is shown and whether
        /// ReEnable computes a default per-camera folder.
        /// </summary>
        readonly IServerBrowser serverBrowser;

        /// <summary>
        /// Starts true, so a first binding push of true does nothing and only a push of false
        /// collapses the location and settings elements.
        /// </summary>
        private bool _storageIsEnabled = true;
        #endregion

        #region Constructor
        public StorageConfigControl(StorageConfig configVm, IServerBrowser browser, String caption, string rootPath, bool isNew)
        {
            // A null view model is rejected with a plain Exception before any control is created.
            if (configVm == null)
                throw new Exception("Unreferenced StorageConfig passed");
            config = configVm;
            config.PropertyChanged += config_OnPropertyChanged;
            serverBrowser = browser;
            InitializeComponent();

            // Runtime appearance overrides the designer: the notice element starts as a Group,
            // which is the enabled state StorageIsEnabled later toggles.
            lblStorageDisabled.ForeColor = FormSkinManager.QualeliaColors.Orange;
            accordeonelementStorageDisabled.Style = ElementStyle.Group;
            chkCreateDirForCam.ToolTip = Resources.StorageConfig_DefaultRoot;

            // Capabilities is indexed by the ServerCapability value cast to int; without a
            // browser, capabilities or that flag, the create-directory item is never shown.
            if (browser == null || browser.Capabilities == null || !browser.Capabilities[(int)ViewModel.LiveView.ServerCapability.CanChangeDefaultStorageDir])
            {
                layoutItemCreateDir.Visibility = LayoutVisibility.Never;
            }

            //init folder browser
            InitFolderBrowser(browser, caption, rootPath, isNew);

            //set limits
            seVolume.Properties.MinValue = (decimal) MinMaxVolPct[0];
            // The static arrays from the designer part replace the designer's limits; for example
            // the days minimum becomes 1 instead of the designer's 7.
            seVolume.Properties.MaxValue = (decimal) MinMaxVolPct[1];        
            seProtected.Properties.MinValue = (decimal) MinMaxProtPct[0];
            seProtected.Properties.MaxValue = (decimal) MinMaxProtPct[1];

            seFileSize.Properties.MinValue = (decimal) MinMaxFileSize[0];
            seFileSize.Properties.MaxValue = (decimal) MinMaxFileSize[1];

            seDeleteOldDays.Properties.MinValue = (decimal) MinMaxMaxDays[0];
            seDeleteOldDays.Properties.MaxValue = (decimal) MinMaxMaxDays[1];
            // The mask from resources carries a placeholder in double angle brackets; the greedy
            // pattern replaces everything from the first "<<" to the last ">>" with the localized
            // Days text.
            var mask = seDeleteOldDays.Properties.Mask.EditMask;
            Regex rgx = new Regex(@"\<\<.+\>\>");
            seDeleteOldDays.Properties.Mask.EditMask = rgx.Replace(mask, Resources.Days);

            // Non-V4 configs accept only whole numbers for volume and protected; for V4 the mask
            // follows the chosen unit through cbUnit_Properties_EditValueChanged.
            if (!config.IsV4)
            {
                seVolume.Properties.IsFloatValue = false;
                seVolume.Properties.Mask.EditMask = "n0";
                seProtected.Properties.IsFloatValue = false;
                seProtected.Properties.Mask.EditMask = "n0";
            }

            // Bars are configured before InitBindings so that the IsLoading, ErrorMessage, Enabled
            // and ReadOnly bindings target bars that already have their data source.
            InitStorageBars();

            InitBindings();
        }

        /// <summary>
        /// Builds the folder browser, appends it as a new item in the location layout root after
        /// the create-directory item, and selects the initial folder through ReEnable, where isNew
        /// asks for the default per-camera folder.
        /// </summary>
        void InitFolderBrowser(IServerBrowser browser, string caption, string rootPath, bool isNew)
        {
            serverFolderBrowser = new ServerFolderBrowserControl(browser)
            {
                Name = "serverFolderBrowser", Dock = DockStyle.Top, TabIndex = 0
            };
            serverFolderBrowser.BringToFront();
            serverFolderBrowser.Height = 45;
            var item = layoutStorageLocation.Root.AddItem();
            item.Control  = serverFolderBrowser;
            item.TextVisible = false;
            serverFolderBrowser.BrowseCaption = caption;
            // For a new camera on a server that can change the default directory, rootPath is
            // replaced by the computed default folder.
            ReEnable(rootPath, isNew);
        }

        /// <summary>
        /// Each bar gets its segments from config and one drag handle: on the total bar at this
        /// camera's share, on the protected bar at the protected share; the resize handlers ignore
        /// events for any other segment.
        /// </summary>
        private void InitStorageBars()
        {
            barTotal.SetMinValuePct(1);
            barTotal.SetDataSource(config.InitStorageTotalBarConfiguration());
            barTotal.AddResizeBar(config.GetBar(StorageConfig.StorageBarTotalIndex.UsedByThisCam), true);
            barTotal.OnStorageBarResized += OnStorageTotalDiskBarsResized;

            barProtected.SetDataSource(config.InitStorageProtectedBarConfiguration());
            barProtected.AddResizeBar(config.GetBar(StorageConfig.StorageBarProtectedIndex.Protected), false);
            barProtected.OnStorageBarResized += OnStorageProtectedDiskBarsResized;
        }

        /// <summary>
        /// Two-way bindings write to config on every property change (OnPropertyChanged); bindings
        /// with Never only push from config to the control.
        /// </summary>
        void InitBindings()
        {
            layoutStorageCounters.UseLocalBindingContext = true;
            layoutStorageLocation.UseLocalBindingContext = true;

            //events
            serverFolderBrowser.PropertyChanged += ServerFolderBrowser_PropertyChanged;

            //Binding
            //layout controls shown if CameraConfig IsNewCamera is set ; otherwise hidden
            layoutItemBtnApply.DataBindings.Add("ContentVisible", config.CameraVm, "IsNewCamera", true, DataSourceUpdateMode.Never);
            layoutItemBtnReinit.DataBindings.Add("ContentVisible", config.CameraVm, "IsNewCamera", true, DataSourceUpdateMode.Never);

            //video location folder
            serverFolderBrowser.DataBindings.Add("SelectedDirectory", config, "StoragePath", false, DataSourceUpdateMode.OnPropertyChanged);

            //video settings
            seVolume.DataBindings.Add("Value", config, "Volume", false, DataSourceUpdateMode.OnPropertyChanged);
            // Volume and Protected are stored in whichever unit VolumeUnit and ProtectedUnit
            // currently hold.
            seProtected.DataBindings.Add("Value", config, "Protected", false, DataSourceUpdateMode.OnPropertyChanged);

            //bindings video file settings
            seFileSize.DataBindings.Add("Value", config, "FileSize", false, DataSourceUpdateMode.OnPropertyChanged);
            seDeleteOldDays.DataBindings.Add("Value", config, "MaxDays", false, DataSourceUpdateMode.OnPropertyChanged);
            chkDeleteOldVideo.DataBindings.Add("Checked", config, "WithMaxDays", false, DataSourceUpdateMode.OnPropertyChanged);

            //Disable/Enable storage groups
            seVolume.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            // Every storage editor, both bars and both unit lookups stay disabled until config
            // reports a valid path, the same property the wizard uses to allow the next step.
            seProtected.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            seFileSize.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            seDeleteOldDays.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            chkDeleteOldVideo.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            barTotal.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            barProtected.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            cbProtectedUnit.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);
            cbVolumeUnit.DataBindings.Add("Enabled", config, "StoragePathIsValid", false, DataSourceUpdateMode.Never);


            //storage info
            DataBindings.Add(StorageCounterDataPropName, config, "CounterData", false, DataSourceUpdateMode.Never);
            // Both bars show their progress state while config fetches browsing info and show
            // LoadingErrorMessage, which the StorageCounterData setter sets when counters arrive
            // as null.
            barTotal.DataBindings.Add("IsLoading", config, "IsLoadingBrowsingInfo", false, DataSourceUpdateMode.Never);
            barProtected.DataBindings.Add("IsLoading", config, "IsLoadingBrowsingInfo", false, DataSourceUpdateMode.Never);
            barTotal.DataBindings.Add("ErrorMessage", config, "LoadingErrorMessage", false, DataSourceUpdateMode.Never);
            barProtected.DataBindings.Add("ErrorMessage", config, "LoadingErrorMessage", false, DataSourceUpdateMode.Never);
            barTotal.ProgressDescription = Resources.StorageConfig_Progress;
            barProtected.ProgressDescription = Resources.StorageConfig_Progress;

            //min max volume, protected
            DataBindings.Add(VolumeRangePropName, config, VolumeRangePropName, false, DataSourceUpdateMode.Never);
            // Config ranges reach the VolumeRange and ProtectedRange properties below, whose
            // setters overwrite the spin-edit limits set in the constructor.
            DataBindings.Add(ProtectedRangePropName, config, ProtectedRangePropName, false, DataSourceUpdateMode.Never);

            cbVolumeUnit.DataBindings.Add("EditValue", config, "VolumeUnit", false, DataSourceUpdateMode.OnPropertyChanged);
            cbProtectedUnit.DataBindings.Add("EditValue", config, "ProtectedUnit", false, DataSourceUpdateMode.OnPropertyChanged);

            // Both unit lookups share the same list from config.
            cbVolumeUnit.SetDataSource(config.StorageUnits);
            cbProtectedUnit.SetDataSource(config.StorageUnits);
            cbVolumeUnit.Enabled = config.CanChooseUnit;
            cbProtectedUnit.Enabled = config.CanChooseUnit;

            config.SetUnits(seVolume, seProtected);
          
            //enable/disable disk usage contols
            DataBindings.Add(StorageIsEnabledPropName, config, "EnableStorage", false, DataSourceUpdateMode.Never);

            chkCreateDirForCam.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            seVolume.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            seProtected.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            cbProtectedUnit.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            cbVolumeUnit.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            seFileSize.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            seDeleteOldDays.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            chkDeleteOldVideo.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            serverFolderBrowser.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            barTotal.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            barProtected.DataBindings.Add("ReadOnly", config, "ReadOnly", false, DataSourceUpdateMode.Never);
            btnApplyToAllCams.DataBindings.Add("Enabled", config, "ReadOnly", true,DataSourceUpdateMode.Never);
        }

        /// <summary>
        /// Only Feedback changes matter: null or non-error feedback clears config.PathError, and an
        /// error copies its message into PathError.
        /// </summary>
        void ServerFolderBrowser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Feedback")
            {
                var res = serverFolderBrowser.Feedback;
                if(res == null || !res.IsError)
                {
                    config.PathError = null;
                    return;
                }
                config.PathError = res.Message ;
            }
        }
      
        /// <summary>
        /// Reads the path through ForceUpdateSelectedPath and writes it straight to config; the
        /// null checks make the call harmless after Dispose has released the browser.
        /// </summary>
        public void ReInitStoragePath()
        {
            //manual update necessary
            if(serverFolderBrowser != null && config != null)
                config.StoragePath = serverFolderBrowser.ForceUpdateSelectedPath();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Widens the location layout to the browser's width plus 24 pixels once the control is
            // loaded.
            layoutStorageLocation.Width = serverFolderBrowser.Width + 24;
        }
        #endregion

        #region Counters

        /// <summary>
        /// Binding name for the one-way push of config.CounterData into StorageCounterData.
        /// </summary>
        public const string StorageCounterDataPropName = "StorageCounterData";
        private StorageCounterData _storageCounterData;
        /// <summary>
        /// Non-null counters redistribute both bars; null counters set the loading-failed text,
        /// which both bars then show through their ErrorMessage binding.
        /// </summary>
        public StorageCounterData StorageCounterData
        {
            get => _storageCounterData;
            set
            {
                _storageCounterData = value;
                if (_storageCounterData != null)
                {
                    UpdateCounters(_storageCounterData.TotalUsedByOther, _storageCounterData.TotalGbInUseByCam,
                        _storageCounterData.FreeDiskSpace, _storageCounterData.TotalGbOnDisk);
                }
                else
                {
                    config.LoadingErrorMessage = Resources.StorageConfig_LoadingFailed;
                }
            }
        }

        /// <summary>
        /// The total bar is split into space used by others, by this camera and free, summed to the
        /// disk total. The protected bar sums to this camera's usage, split into protected and the
        /// rest: with 200 GB used and 50 GB protected, Protected is 50, Unprotected 150 and the sum
        /// 200.
        /// </summary>
        private void UpdateCounters(double usedByOther, double usedByCam, double free, double totalGbOnDisk)
        {
            config.UpdateBar(StorageConfig.StorageBarTotalIndex.Used, usedByOther);
            config.UpdateBar(StorageConfig.StorageBarTotalIndex.UsedByThisCam, usedByCam);
            config.UpdateBar(StorageConfig.StorageBarTotalIndex.Free, free);
            barTotal.SetSum(totalGbOnDisk);

            // The protected setting may be in percent or another unit, so it is converted to GB
            // before the protected bar is split.
            double sumProtectedGb = config.ConvertProtectedToGB();
            config.UpdateBar(StorageConfig.StorageBarProtectedIndex.Protected, sumProtectedGb);
            config.UpdateBar(StorageConfig.StorageBarProtectedIndex.Unprotected, usedByCam - sumProtectedGb);
            barProtected.SetSum(usedByCam);
        }
        #endregion

        #region Resize bars
        /// <summary>
        /// Only a drag whose left segment is this camera's share is handled; its new value goes to
        /// config.UpdateVolume together with seVolume.
        /// </summary>
        private void OnStorageTotalDiskBarsResized(object sender, BarResizedEventArgs e)
        {
            if (e == null || e.Left == null || e.Left != config.GetBar(StorageConfig.StorageBarTotalIndex.UsedByThisCam))
                return;
            config.UpdateVolume(e.Left.Value, seVolume);
        }

        /// <summary>
        /// Only a drag whose right segment is the protected share is handled; the bar's total is
        /// passed as well so config can relate the protected value to it.
        /// </summary>
        private void OnStorageProtectedDiskBarsResized(object sender, BarResizedEventArgs e)
        {
            if (e == null || e.Right == null || e.Right != config.GetBar(StorageConfig.StorageBarProtectedIndex.Protected))
                return;
            config.UpdateProtected(e.Right.Value, e.TotalValue, seProtected);
        }
        #endregion

        /// <summary>
        /// Non-V4 configs keep the fixed "n0" masks set in the constructor, so unit changes do not
        /// alter them.
        /// </summary>
        private void cbUnit_Properties_EditValueChanged(object sender, EventArgs e)
        {
            if (!config.IsV4)
                return;
            if (sender == cbVolumeUnit)
            {
                SwitchMask(true);
            }
            else if (sender == cbProtectedUnit)
            {
                SwitchMask(false);
            }
        }

        /// <summary>
        /// Percent gives whole numbers with mask "n0"; any other unit gives two decimals with "n2",
        /// so 12.5 in GB shows as 12.50. A lookup without a string value falls back to the unit
        /// stored in config.
        /// </summary>
        private void SwitchMask(bool bVolume)
        {
            var spinEdit = bVolume ? seVolume : seProtected;
            string text = bVolume ? cbVolumeUnit.EditValue as string : cbProtectedUnit.EditValue as string;
            if (text == null) text = bVolume ? config.VolumeUnit : config.ProtectedUnit;

            if (text.Equals("%"))
            {
                spinEdit.Properties.IsFloatValue = false;
                spinEdit.Properties.Mask.EditMask = "n0";
            }
            else
            {
                spinEdit.Properties.IsFloatValue = true;
                spinEdit.Properties.Mask.EditMask = "n2";
            }
        }
        

        #region Implement IWizardBinder

        /// <summary>
        /// The wizard enables its next step according to config.StoragePathIsValid.
        /// </summary>
        public object AllowNextSourceObject => this.config;

        public string AllowNextPropName => "StoragePathIsValid";
    #endregion

        #region Ranges

        /// <summary>
        /// These names are used both as the control's property names and as config's, so one
        /// constant serves as both sides of the binding.
        /// </summary>
        public const string VolumeRangePropName = "VolumeRange";
        public const string ProtectedRangePropName = "ProtectedRange";
        private double[] _volumeRange;
        /// <summary>
        /// The comparison is by reference, so only a new array instance from config resets the
        /// limits.
        /// </summary>
        public double[] VolumeRange
        {
            get => _volumeRange;
            set
            {
                if (_volumeRange != value)
                {
                    _volumeRange = value;
                    UpdateRange(true, _volumeRange);
                }
            }
        }

        public double[] ProtectedRange
        {
            get => _protectedRange;
            set
            {
                if (_protectedRange != value)
                {
                    _protectedRange = value;
                    UpdateRange(false, _protectedRange);
                }
            }
        }

        
        /// <summary>
        /// Skips null ranges and maxima at or above decimal.MaxValue, because the explicit
        /// double-to-decimal cast would throw OverflowException for them; the minimum is not
        /// checked.
        /// </summary>
        private void UpdateRange(bool forVolume, double[] minmax)
        {
            if (minmax == null || minmax[1] >= (double)decimal.MaxValue)
                return;
            var repEdit = forVolume ? seVolume : seProtected;
            repEdit.Properties.MinValue = (decimal)minmax[0];
            repEdit.Properties.MaxValue = (decimal)minmax[1];
        }

        #endregion

        #region Disabling drop down

        /// <summary>
        /// Fed one-way from config.EnableStorage. Enabling shows the notice element as a Group,
        /// enables and expands location and settings, and reapplies the stored path; disabling
        /// shows the notice as an Item and collapses, then disables, both elements.
        /// </summary>
        public bool StorageIsEnabled
        {
            get => _storageIsEnabled;
            set
            {
                if (_storageIsEnabled != value)
                {
                    _storageIsEnabled = value;
                    if (_storageIsEnabled)
                    {
                        accordeonelementStorageDisabled.Style = ElementStyle.Group;
                        accordeonelementStorageLocation.Enabled = true;
                        accordeonelementStorageSettings.Enabled = true;
                        accordeonelementStorageLocation.Expanded = true;
                        accordeonelementStorageSettings.Expanded = true;
                        // Reapplies the stored path without switching to the default folder.
                        ReEnable(config.StoragePath);
                    }
                    else
                    {
                        accordeonelementStorageDisabled.Style = ElementStyle.Item;
                        accordeonelementStorageLocation.Expanded = false;
                        accordeonelementStorageSettings.Expanded = false;
                        accordeonelementStorageLocation.Enabled = false;
                        accordeonelementStorageSettings.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Without the directory capability this only selects rootPath when it is not blank. With
        /// it, the default folder is the init storage path plus the camera name made file-name
        /// safe; for example "D:\Video" and camera "Cam1" give "D:\Video\Cam1". A path equal to
        /// that, ignoring case, ticks the checkbox.
        /// </summary>
        private void ReEnable(string rootPath, bool bUseDefaultDir = false)
        {
            if (serverBrowser == null || serverBrowser.Capabilities == null || !serverBrowser.Capabilities[(int)ViewModel.LiveView.ServerCapability.CanChangeDefaultStorageDir])
            {
                if (!string.IsNullOrWhiteSpace(rootPath))
                    serverFolderBrowser.SelectedDirectory = rootPath;
            }
            else
            {
                var goodName = new ValidFileNameConverter().ConvertTo(null, null, config.CameraName, typeof(string)).ToString();
                string newstoragenorm = Path.Combine(config.CameraVm.GetInitStoragePath(), goodName);
                if (bUseDefaultDir) rootPath = newstoragenorm;
                if (string.Equals(newstoragenorm, rootPath,StringComparison.OrdinalIgnoreCase))
                {
                    // Setting Checked raises CheckedChanged, which selects the default folder and
                    // locks the browser before the line below selects rootPath again.
                    chkCreateDirForCam.Checked = true;
                }
                if (!string.IsNullOrWhiteSpace(rootPath))
                    serverFolderBrowser.SelectedDirectory = rootPath;
            }
        }
        #endregion

        /// <summary>
        /// Failures from applying this storage setup to all cameras are shown in an error form
        /// instead of being thrown.
        /// </summary>
        private void btnApplyToAllCams_Click(object sender, EventArgs e)
        {
            try
            {
                config.CameraVm.ServerConfigVm.ApplyStorageToCams();
            }
            catch(Exception ex)
            {
                
                ex.HandleWithErrorForm(Resources.StorageConfig_ApplyToAllCamsFailed, "ServerConfigControl bbiApplyStorageAllCams_ItemClick");
            }
        }

        /// <summary>
        /// The button stays disabled through confirmation and the background run, so a second
        /// reinit cannot start; it is re-enabled on any answer but Yes and in ReinitFinished.
        /// </summary>
        private void btnReinitStorage_Click(object sender, EventArgs e)
        {
            btnReinitStorage.Enabled = false;
            var res = DialogForm.ShowYesNo(FindForm(), string.Format(Resources.CameraConfiguration_ReinitStorage, config.CamStorageConfig.Directory), true, false);
       
            if (res != ExtendedDialogResult.YesPressed)
            {
                btnReinitStorage.Enabled = true;
                return;
            }
            // ReinitializeStorage runs on the thread pool, and its continuation may run there too,
            // which is why ReinitFinished marshals itself to the UI thread.
            Task<string>.Factory.StartNew(config.ReinitializeStorage).ContinueWith(ReinitFinished);                
        }

        /// <summary>
        /// Result rules: faulted or null means a general error, an empty string means success, and
        /// any other string is a failure reason put into the message. IsFaulted is checked first,
        /// so Result is never read from a faulted task.
        /// </summary>
        private void ReinitFinished(Task<string> t)
        {
            // A result that arrives after the control is disposed is dropped without a message.
            if (Disposing || IsDisposed)
                return;
            if(InvokeRequired)
            {
                BeginInvoke(new Action<Task<string>>(ReinitFinished), t);
                return;
            }
            bool isError = false;
            var text = string.Empty;
            if(t.IsFaulted || t.Result == null)
            {
                text = Resources.CameraConfiguration_StorageReinit_Error;
                isError = true;
            }
            else if(t.Result == string.Empty)//success
            {
                text = Resources.CameraConfiguration_StorageReinit_Success;
            }
            else
            {
                isError = true;
                text = string.Format(Resources.CameraConfiguration_StorageReinit_Failed, t.Result);
            }
            DialogForm.ShowMessage(FindForm(), text, isError);
            btnReinitStorage.Enabled = true;
        }

        /// <summary>
        /// Only CameraName changes are handled; the checkbox is cleared when the renamed default
        /// folder no longer matches the selected one.
        /// </summary>
        private void config_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CameraName") 
                return;
            var goodName = new ValidFileNameConverter().ConvertTo(null, null, config.CameraName, typeof(string)).ToString();

            //uncheck default box when camera name is changed and it is not equal to current directory
            if (chkCreateDirForCam.Checked &&
                !Path.Combine(config.CameraVm.GetInitStoragePath(), goodName).Equals(serverFolderBrowser.SelectedDirectory, StringComparison.OrdinalIgnoreCase))
                chkCreateDirForCam.Checked = false;
            
        }

        /// <summary>
        /// Ticking selects the default per-camera folder and locks the browser; clearing unlocks it
        /// but keeps the current folder. The null check covers events raised before
        /// InitFolderBrowser has run or after Dispose.
        /// </summary>
        private void chkCreateDirForCam_CheckedChanged(object sender, EventArgs e)
        {
            if (serverFolderBrowser == null)
                return;
            if (chkCreateDirForCam.Checked)
            {
                var goodName = new ValidFileNameConverter().ConvertTo(null, null, config.CameraName, typeof(string)).ToString();
                serverFolderBrowser.SelectedDirectory = Path.Combine(config.CameraVm.GetInitStoragePath(), goodName);
                serverFolderBrowser.Enabled = false;
            }
            else
            {
                serverFolderBrowser.Enabled = true;
            }
        }

        #region Min Max values

        public const double MinVolMb = 10;
        public const double MinVolGb = 1;
        public const double MinProt = 0;

        /// <summary>
        /// Binding name for the one-way push of config.EnableStorage into StorageIsEnabled.
        /// </summary>
        public const string StorageIsEnabledPropName = "StorageIsEnabled";
        private double[] _protectedRange;

        #endregion
    }
}
