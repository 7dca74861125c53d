/*
 * A three-page wizard control that uses an OnvifConfigViewModel to create a new ONVIF profile. The
 * user picks a video source configuration, then an encoder, then names and confirms the profile.
 * Almost all state lives in the view model. The control binds its labels, text box, navigation
 * flags and progress panel to view model properties, and passes grid focus changes to SelectSource
 * and SelectEncoder as data-source row indices. Entering the finish page builds a token and
 * summary, Finish calls OnCreateNewProfileWizardFinish, and the outcome appears through the
 * Feedback property bound to CreateProfileFeedback.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig;
using qualelia.CaptureCAM.Utility;
using DevExpress.Utils;

using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig
{
    [System.Reflection.Obfuscation] 
    public partial class CreateOnvifProfileWizard : BaseQualeliaDxControl
    {
        /// <summary>
        /// The only source of wizard state; the constructor guarantees it is non-null and set up
        /// for a new profile.
        /// </summary>
        OnvifConfigViewModel configVm;
        /// <summary>
        /// Tooltip content handed to ttFeedback; it is built only for error feedback and is null
        /// otherwise, so no tooltip appears.
        /// </summary>
        private ToolTipControlInfo ttciError;

        #region Feedback
        OnvifConfigViewModel.CreateNewProfileFeedback _feedback;
        /// <summary>
        /// Used as the binding target name in InitBinding, so it must match the Feedback property
        /// name exactly.
        /// </summary>
        public const string FeedbackPropName = "Feedback";
        public OnvifConfigViewModel.CreateNewProfileFeedback Feedback
        {
            get { return _feedback; }
            set
            {
                // A null or unfinished value hides the icon and message and clears the tooltip.
                // Clearing _feedback also ensures the next finished value counts as a change.
                if (value == null || !value.IsFinished)
                {                    
                    // not finished (happens after reset)
                    _feedback = null;
                    pbFeedback.Visible = false;
                    lblFeedback.Visible = false;
                    ttciError = null;
                    return;                   
                }
               
                // set feedback when value changed, or changed from null to filled 
                if (_feedback != value)
                {                    
                    // Reached only when a different instance arrives; assigning the same finished
                    // object again leaves the display untouched.
                    _feedback = value;
                    pbFeedback.Visible = true;
                    lblFeedback.Visible = true;
                    // Index 0 is CrossRed_32 and index 1 is ok_32, matching the insertion order in
                    // icFeedback.
                    int imIndex = value.IsError ? 0 : 1;
                    pbFeedback.Image = imIndex > -1 ? icFeedback.Images[imIndex] : null;

                    lblFeedback.ForeColor = value.MessageForeground;
                    lblFeedback.Text = value.Message;
                    if (value.IsError)
                    {
                        // An existing error tooltip is kept as is; a new one is built only when
                        // none exists.
                        if (ttciError == null)
                        {
                            ttciError = new ToolTipControlInfo(lblError, value.Details, value.Message);
                            ttciError.IconType = ToolTipIconType.Asterisk;
                        }
                    }
                    else
                    {
                        ttciError = null;
                    }
                }
            }
        }
        #endregion


        public CreateOnvifProfileWizard(OnvifConfigViewModel vm)
        {
            
            // Both checks run before InitializeComponent, so an invalid view model never produces
            // controls.
            if (vm == null)
            {
                throw (new Exception("Unreferenced OnvifConfigViewModel passed"));
            }
            if (! vm.IsForNewProfile)
            {
                throw (new Exception("OnvifConfigViewModel has not the correct type to create onvif profiles"));
            }

            configVm = vm;            
            // InitializeComponent must run first, because InitBinding attaches bindings to the
            // controls it creates.
            InitializeComponent();
            InitBinding();

        }
        private void InitBinding()
        {

            // OnPropertyChanged bindings write user input back to the view model immediately; the
            // bindings that use Never only flow from the view model to the control.
            chkHideSimilar.DataBindings.Add("Checked", configVm, "HideSimilarSourceConfigs", false, DataSourceUpdateMode.OnPropertyChanged);

            lblToken.DataBindings.Add("Text", configVm, "NewProfileToken", false, DataSourceUpdateMode.Never);
            lblSummary.DataBindings.Add("Text", configVm, "Summary", false, DataSourceUpdateMode.Never);
            lblError.DataBindings.Add("Text", configVm, "ErrorMessage",  false, DataSourceUpdateMode.Never);
            txtProfileName.DataBindings.Add("Text", configVm, "NewProfileName", false, DataSourceUpdateMode.OnPropertyChanged);
            layoutItemError.DataBindings.Add("ContentVisible", configVm, "HasError", false, DataSourceUpdateMode.Never);
                                    
            // The subscription keeps the grids in step when the source or encoder lists are
            // replaced; Dispose removes it.
            configVm.PropertyChanged += new PropertyChangedEventHandler(configVm_PropertyChanged);
            SetSourceConfigGridDataSource();
            SetEncoderGridDataSource();
            
            
            // navigation buttons
            pgWelcome.DataBindings.Add("AllowNext", configVm, "SourceIsSelected", false, DataSourceUpdateMode.Never);
            // Next stays disabled on each selection page until the view model reports a selected
            // row.
            pgSelectEncoder.DataBindings.Add("AllowNext", configVm, "EncoderIsSelected", false, DataSourceUpdateMode.Never);

            // progress visible / busy

            progress.Caption = Properties.Resources.Progress_PleaseWait;
            progress.DataBindings.Add("Visible", configVm, "CreatingNewProfileBusy", false, DataSourceUpdateMode.Never);
            // Binding to the control itself routes every CreateProfileFeedback value through the
            // Feedback setter above.
            this.DataBindings.Add(CreateOnvifProfileWizard.FeedbackPropName, configVm, "CreateProfileFeedback", false, DataSourceUpdateMode.Never);
            pgFinish.DataBindings.Add("AllowFinish", configVm, "CreateNewProfileFinishIsEnabled", false, DataSourceUpdateMode.Never); // disable during processing
            // Cancel and Back are allowed only while creation has not started.
            pgFinish.DataBindings.Add("AllowCancel", configVm, "CreatingNewProfileNotStarted", true, DataSourceUpdateMode.Never); // disable during processing
            pgFinish.DataBindings.Add("AllowBack", configVm, "CreatingNewProfileNotStarted", true, DataSourceUpdateMode.Never); // disable during processing
                        
        }
        void configVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OnvifVideoSources")
            {
                SetSourceConfigGridDataSource();

            }
            else if (e.PropertyName == "Encoders")
            {
                SetEncoderGridDataSource();
            }
        }
        private void SetSourceConfigGridDataSource()
        {
                        
            gridSourceConfigs.DataSource = configVm.OnvifVideoSources;
            // Column widths are refitted each time because the new list may have different content
            // lengths.
            viewSourceConfigs.BestFitColumns();
        }
        private void SetEncoderGridDataSource()
        {
            gridSelectEncoders.DataSource = configVm.Encoders;

            // The encoder list is restricted to encodings the selected source allows. If the
            // filter string is empty, the grid keeps whatever filter it already had. The string is
            // also kept for CustomFilterDisplayText.
            encodingFilterString = (configVm.SourceConfig != null) ? configVm.SourceConfig.GetAllowedEncodingFilterString(colEncoding.FieldName) : string.Empty;
            if (! string.IsNullOrEmpty(encodingFilterString))
            {
                viewSelectEncoder.ActiveFilterString = encodingFilterString;
            }

            viewSelectEncoder.BestFitColumns();
        }
        private void viewSourceConfigs_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Row handles follow the grid's sorting and filtering, so they are converted to
            // indices in the bound list before being passed to the view model.
            int rowIndex = viewSourceConfigs.GetDataSourceRowIndex(e.FocusedRowHandle);
            configVm.SelectSource(rowIndex);
        }
        private void viewSelectEncoder_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            
            int rowIndex =viewSelectEncoder.GetDataSourceRowIndex(e.FocusedRowHandle);
            configVm.SelectEncoder(rowIndex);
        }

        
        private void viewSourceConfigs_DoubleClick(object sender, EventArgs e)
        {
            // when double clicking on a row : go to next wizard page
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = viewSourceConfigs.CalcHitInfo(gridSourceConfigs.PointToClient(Cursor.Position));
            // Only a double click on a data row advances the wizard; clicks on headers or empty
            // space do nothing.
            if (info != null && info.IsValid && info.InRow)
            {
                wizard.SetNextPage();
            }
        }

        private void viewSelectEncoder_DoubleClick(object sender, EventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = viewSelectEncoder.CalcHitInfo(gridSelectEncoders.PointToClient(Cursor.Position));
            if (info != null && info.IsValid && info.InRow)
            {
                wizard.SetNextPage();
            }
        }
        /// <summary>
        /// Shared between SetEncoderGridDataSource, which sets it, and the filter display handler,
        /// which compares against it.
        /// </summary>
        string encodingFilterString = string.Empty;
        private void viewSelectEncoder_CustomFilterDisplayText(object sender, DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e)
        {
            if (e.Value != null && ! string.IsNullOrEmpty(encodingFilterString))
            {
                // When the filter panel would show the raw encoding criteria, it shows the
                // localized resource text instead.
                if (string.Compare(e.Value.ToString(), encodingFilterString, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    e.Value = Properties.Resources.OnvifConfiguration_EncoderFilterText;
                    e.Handled = true;
                }
            }

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (configVm != null)
                {
                    // Removing a new delegate instance works because delegate equality compares
                    // the target and the method.
                    configVm.PropertyChanged -= new PropertyChangedEventHandler(configVm_PropertyChanged);
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Wizard
        
        // each time pagefinish is shown: create a new summary
        private void wizard_SelectedPageChanging(object sender, DevExpress.XtraWizard.WizardPageChangingEventArgs e)
        {
            // This runs on every arrival at the finish page, including after going Back, so the
            // summary reflects the latest choices. FinishText is restored because a failed finish
            // may have changed it to the close text.
            if (e.Page == pgFinish)
            {
                // create new token if not done before
                configVm.CreateNewToken();
                configVm.CreateSummary();
                wizard.FinishText = Properties.Resources.OnvifConfiguration_CreateNewProfile;
             }
        }
        // on finishing wizard
        private void wizard_FinishClick(object sender, CancelEventArgs e)
        {
            // On failure the wizard stays open with Finish relabelled as close, leaving the
            // feedback visible to the user.
            if (! configVm.OnCreateNewProfileWizardFinish())
            {
                e.Cancel = true;
                wizard.FinishText = Properties.Resources.OnvifConfiguration_CloseWizard;
            }
        }


        public void ResetWizard()
        {            
            // reset selections in configViewmodel
            configVm.ResetProfileManagement();
            // The view model is reset before the page changes, so the first page binds to cleared
            // selections.
            wizard.SelectedPage = pgWelcome;

            // refresh selections, since selectionchanged handlers are not called if not selected
            int FocusedRowHandle = viewSourceConfigs.FocusedRowHandle;
            int encoderFocusedRowHandle = viewSelectEncoder.FocusedRowHandle;
            // Focus moves to the first row. If the handle is unchanged (for example, it was
            // already 0), the grid raises no FocusedRowChanged, so the handler is called directly
            // to push that row into the reset view model. From any other handle, the grid's own
            // event does this.
            if (FocusedRowHandle == (viewSourceConfigs.FocusedRowHandle = viewSourceConfigs.GetRowHandle(0)))
            {
                viewSourceConfigs_FocusedRowChanged(this, new FocusedRowChangedEventArgs(FocusedRowHandle, FocusedRowHandle));
            }
            if (encoderFocusedRowHandle == (viewSelectEncoder.FocusedRowHandle = viewSelectEncoder.GetRowHandle(0)))
            {
                viewSelectEncoder_FocusedRowChanged(this, new FocusedRowChangedEventArgs(encoderFocusedRowHandle, encoderFocusedRowHandle));
            }

        }
        #endregion

        private void ttFeedback_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // A null value here means the feedback label shows no tooltip.
            e.Info = ttciError;
        }
    }
}
