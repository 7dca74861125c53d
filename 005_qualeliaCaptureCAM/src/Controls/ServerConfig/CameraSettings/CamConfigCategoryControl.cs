/*
 * Hosts a set of camera configuration category controls as tabs in a DevExpress backstage view and
 * passes the configuration, wizard and editing interface calls on to whichever category is active.
 * Construction sorts the categories by navigation sequence, builds a tab for each category that
 * has a control, and selects the first one. In wizard mode the tabs start disabled and are
 * unlocked one by one as navigation moves forward, and the active control is exposed as
 * WizardBindingData. InitFromWizardFinish switches to free navigation, where tab changes tell the
 * old and new controls their shown state. The selected tab index is used to index both the items
 * and categories arrays.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using qualelia.Logging;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using System.ComponentModel;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    public partial class CamConfigCategoryControl : BaseQualeliaDxControl, ICameraConfig, IWizardValidator, IEditable
    {
        /// <summary>
        /// Tab items in the same order as categories; an entry stays null when its category or that
        /// category's control is null, so later loops check each entry before use.
        /// </summary>
        BackstageViewTabItem[] items;
        CameraSourceCategory[] categories;
        /// <summary>
        /// The control last told ShownStateChanged(true), kept so that it can be told false when
        /// another tab is selected outside the wizard.
        /// </summary>
        ICameraConfig prevShownControl;
        bool bIsInWizard;
        /// <summary>
        /// Set at the start of Dispose, so IsAvailable and InitFromWizardFinish see the teardown
        /// even while the base control is not yet marked disposed.
        /// </summary>
        bool bDisposed;

        public bool IsAvailable { get { return !IsDisposed && !bDisposed; } }


        public CamConfigCategoryControl( CameraSourceCategory[] sourceCategories, bool isInWizard)
        {
            if (sourceCategories == null || (sourceCategories.Length == 0))
            {
                throw new Exception("No categories passed");
            }
            bIsInWizard = isInWizard;
            InitializeComponent();
            InitNavigation(sourceCategories);
        }


        #region Navigation

        void InitNavigation(CameraSourceCategory[] sourceCategories)
        {
            if (sourceCategories == null || (sourceCategories.Length == 0))
            {
                qualelia.Logging.qualeliaLogger.Log(Level.Warning, "No categories retrieved for the CamConfigCategoryControl");
                return;
            }
            // Stable ascending sort, e.g. NavigationSequence values 3, 1, 2 give the order 1, 2,
            // 3; every array index below refers to this sorted order.
            categories = (from cat in sourceCategories orderby cat.NavigationSequence ascending select cat).ToArray();
            items = new BackstageViewTabItem[categories.Length];
            for (int iIdx = 0; iIdx < categories.Length; iIdx++)
            {
                var cat = categories[iIdx];
                if (cat != null && cat.CategoryControl != null)
                {
                    items[iIdx] = new BackstageViewTabItem();
                    items[iIdx].Caption = cat.CategoryTitle;
                    cat.CategoryControl.Dock = DockStyle.Fill;
                    cat.CategoryControl.Margin = new Padding(10);
                    items[iIdx].ContentControl.Controls.Add(cat.CategoryControl);
                    this.navigationControl.Items.Add(items[iIdx]);
                    // In the wizard every tab starts locked; the selection handler enables each
                    // tab as the user reaches it.
                    if (bIsInWizard)
                    {
                        items[iIdx].Enabled = false;
                    }
                }
            }
            // Selecting index 0 raises SelectedTabChanged, which in wizard mode enables the first
            // tab and publishes its binder.
            ShowCategory(0);
        }

        public void InitFromWizardFinish()
        {
            // Cleared before the disposed check, so the control leaves wizard mode even when it is
            // already torn down.
            bIsInWizard = false;
            if (bDisposed) return;
            if (items != null && items.Length > 0)
            {
                for (int iIdx = 0; iIdx < items.Length; iIdx++)
                {
                    if (items[iIdx] != null) items[iIdx].Enabled = true;
                }
                // Reselects the first category now that all tabs are enabled and the non-wizard
                // handling is in effect.
                ShowCategory(0);
            }
        }


        #endregion

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                bDisposed = true;
                // Tabs are removed from the view first; then each content panel is emptied before
                // its item is disposed, which leaves the category controls detached for the
                // category loop below to dispose.
                navigationControl.Items.Clear();

                if (items != null)
                {
                    for (int iIdx = 0; iIdx < items.Length; iIdx++)
                    {
                        var item = items[iIdx];
                        if (item != null)
                        {
                            try
                            {
                                item.ContentControl.Controls.Clear();
                                item.Dispose();
                                items[iIdx] = null;
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged and the loop goes on; the entry is nulled
                                // only after it was disposed without error.
                                Utility.Logging.HandleSilent(ex, "Failed to dispose item at index {0}", iIdx);
                            }
                        }
                    }
                }

                if (categories != null)
                {
                    for (int iIdx = 0; iIdx < categories.Length; iIdx++)
                    {
                        var cat = categories[iIdx];
                        if (cat != null)
                        {
                            try
                            {
                                cat.Dispose();
                                categories[iIdx] = null;
                            }
                            catch (Exception ex)
                            {
                                Utility.Logging.HandleSilent(ex, "Failed to dispose category at index {0}", iIdx);
                            }
                        }
                    }
                }

                if (prevShownControl != null)
                {
                    prevShownControl = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Data

        IWizardBinder _wizardBindingData;
        public const string WizardBindingDataPropName = "WizardBindingData";
        public IWizardBinder WizardBindingData
        {
            get { return _wizardBindingData; }
            private set
            {
                // PropertyChanged is raised only when the reference changes, so reselecting the
                // same binder sends no notification.
                if (_wizardBindingData != value)
                {
                    _wizardBindingData = value;
                    RaisePropertyChanged(WizardBindingDataPropName);
                }
            }
        }

        public CameraSourceCategory[] Categories => categories;

        #endregion

        #region navigation helpers

        public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
        {
            //currently shown category should respond in the first place
            //so that they may do checks prior to moving to the next category
            var active = GetActiveCategory();
            if (active == null) return false;
            // Example: with 3 categories and tab 1 selected, iIndex is 2, which is below 3, so the
            // move is attempted; from tab 2, iIndex is 3 and false is returned.
            int iIndex = navigationControl.SelectedTabIndex + 1;
            if (iIndex < categories.Length)
            {
                var iCam = (active.CategoryControl as ICameraConfig);
                // The active control can veto the move by returning false. In that case the tab
                // stays put, but true is still returned because a next category exists.
                if (iCam == null || iCam.ShowNextCategory(iIndex, ShowCategory))
                {
                    ShowCategory(iIndex);
                }

                return true;
            }
            return false;
        }

        public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
        {
            // From tab 0 this gives -1, and false tells the caller there is no previous category.
            int iIndex = navigationControl.SelectedTabIndex - 1;
            if (iIndex < 0)
            {
                return false;
            }
            ShowCategory(iIndex);

            return true;
        }

        public void ShowFirstCategory()
        {
            ShowCategory(0);
        }

        void ShowCategory(int index)
        {
            bool bShown;
            // When SafeInvoke reports through bShown that it has handled the call with this index,
            // nothing more is done here; otherwise the tab is selected directly.
            this.SafeInvoke(new ShowCategoryDelegate(ShowCategory), out bShown, index);
            if (bShown) return;

            if (index < categories.Length)
            {
                navigationControl.SelectedTabIndex = index;
            }
        }

        private void navigationControl_SelectedTabChanged(object sender, BackstageViewItemEventArgs e)
        {
            if (bIsInWizard)
            {
                // Reaching a tab unlocks it, and the loop below locks every later tab, e.g. with 4
                // tabs, selecting index 1 disables tabs 2 and 3. Going back therefore forces the
                // user forward again in order.
                navigationControl.SelectedTab.Enabled = true;
                var wizCategory = categories[navigationControl.SelectedTabIndex];
                // Set to null when the active control does not implement IWizardBinder, which
                // clears the previous binding.
                WizardBindingData = wizCategory.CategoryControl as IWizardBinder;
                var enabledBinder = wizCategory.CategoryControl as IEnabledBinder;
                if (enabledBinder != null) enabledBinder.RefreshEnabledBindings();
                for (int iIdx = navigationControl.SelectedTabIndex + 1; iIdx < items.Length; iIdx++)
                {
                    if (items[iIdx] != null) items[iIdx].Enabled = false;
                }
            }
            else
            {
                if (prevShownControl != null)
                {
                    // The outgoing control is told it is hidden before the incoming one is told it
                    // is shown.
                    prevShownControl.ShownStateChanged(false);
                }

                var curr = GetActiveCategory();

                prevShownControl = null;
                if (curr != null)
                {
                    ICameraConfig iCam = curr.CategoryControl as ICameraConfig;
                    if (iCam != null)
                    {
                        iCam.ShownStateChanged(true);
                        prevShownControl = iCam;
                    }
                }

                // ReadOnly depends on which category is active, so listeners must re-read it after
                // every tab change.
                RaisePropertyChanged("ReadOnly");
            }
            
        }

        CameraSourceCategory GetActiveCategory()
        {
            if (categories == null) return null;
            int iIndex = navigationControl.SelectedTabIndex;
            // A negative index (no tab selected) is treated as the first category.
            if (iIndex < 0)
            {
                iIndex = 0;
            }

            if (iIndex < categories.Length)
            {
                return categories[iIndex];
            }

            return null;
        }

        #endregion

        #region ICameraConfig

        public bool TryGetControlType(out Type tpControl)
        {
            var cat = GetActiveCategory();
            if (cat == null || cat.CategoryControl == null)
            {
                // On failure the interface type itself is returned, so callers always receive a
                // non-null type.
                tpControl = typeof(ICameraConfig);
                return false;
            }
            tpControl = cat.CategoryControl.GetType();
            return true;
        }

        public bool IsOfControlType<T>() where T : ICameraConfig
        {
            var cat = GetActiveCategory();
            if (cat == null)
            {
                return false;
            }

            return cat.CategoryControl is T;
        }

        public void RefreshAfterApply()
        {
            var curr = GetActiveCategory();
            if (curr != null)
            {
                ICameraConfig iCam = curr.CategoryControl as ICameraConfig;
                if (iCam != null)
                {
                    iCam.RefreshAfterApply();
                }
            }
        }

        public void ShownStateChanged(bool isShown)
        {
            var curr = GetActiveCategory();
            if (curr != null)
            {
                ICameraConfig iCam = curr.CategoryControl as ICameraConfig;
                if (iCam != null)
                {
                    iCam.ShownStateChanged(isShown);
                }
            }
        }

        public bool TryGetControl<T>(out T control) where T : Control
        {
            if (categories != null)
            {
                // Searches all categories in navigation order, not just the active one, and
                // returns the first control whose type can be assigned to T.
                for (int iIndex = 0; iIndex < categories.Length; iIndex++)
                {
                    var tmp = categories[iIndex].CategoryControl;
                    if (tmp != null) 
                    {
                        Type tpControl = tmp.GetType();
                        if (typeof(T).IsAssignableFrom(tpControl))
                        {
                            control = (T)((object)tmp);
                            return true;
                        }
                    }
                }
            }

            control = null;
            return false;
        }

        #endregion

        #region IWizardValidator Members

        public bool ValidateOnNext()
        {
            var active = GetActiveCategory();
            if (active == null)
            {
                // With no active category there is nothing to check, so the wizard is allowed to
                // continue; the same applies when the control does not implement IWizardValidator.
                return true;
            }

            var validator = active.CategoryControl as IWizardValidator;
            return validator == null || validator.ValidateOnNext();
        }

        #endregion

        #region IEditable Members

        public bool ReadOnly
        {
            get
            {
                var active = GetActiveCategory();
                if (active == null)
                {
                    // Reports editable when no category is active or its control does not
                    // implement IEditable.
                    return false;
                }

                var data = active.CategoryControl as IEditable;
                return (data != null) && data.ReadOnly;
            }
        }

        #endregion
    }
}
