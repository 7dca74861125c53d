using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Storage
{
    public partial class StorageBarControl : Utility.BaseQualeliaDxControl
    {
        private bool _isLoading = true;
        private string _errorMessage = string.Empty;
        public event BarResizedHandler OnStorageBarResized;

        public StorageBarControl()
        {
            InitializeComponent();
            barcontrol.OnBarResized += barcontrol_OnBarResized;
            // Both start hidden. The first IsLoading or ErrorMessage assignment decides which part
            // shows.
            barcontrol.Visible = false;
            lblError.Visible = false;
            lblError.Text = string.Empty;
        }

        /// <summary>
        /// Calls the bar control set method to set the minimum pct values of the bars.
        /// Add separately from the <see cref="SetDataSource" />, will need to call both functions.
        /// </summary>
        public void SetMinValuePct(double pct)
        {
            barcontrol.MinValuePct = pct;
        }

        /// <summary>
        /// Calls the bar control set method to set the items of the data source, being list of bars.
        /// Add separately from the <see cref="SetMinValuePct" />, will need to call both functions.
        /// </summary>
        public void SetDataSource(IList<StackedBarsControl.CBar> ds)
        {
            barcontrol.DataSource = ds;
        }

        /// <summary>
        /// Calls the bar control to add one bar resizer.
        /// </summary>
        public void AddResizeBar(StackedBarsControl.CBar resizer, bool resizeRightBar)
        {
            barcontrol.AddResizer(resizer, resizeRightBar);
        }

        public void SetSum(double sum)
        {
            barcontrol.Sum = sum;
        }

        void barcontrol_OnBarResized(object sender, BarResizedEventArgs e)
        {
            // Re-raised with the inner bar control as sender, not this control.
            OnStorageBarResized?.Invoke(barcontrol, e);
        }

        #region Settings
        [Bindable(true, BindingDirection.TwoWay)]
        public bool ReadOnly
        {
            get { return barcontrol.ReadOnly; }
            set { barcontrol.ReadOnly = value; }
        }

        [Bindable(true, BindingDirection.TwoWay)]
        public bool IsLoading
        {
            get { return _isLoading;}
            set
            {
                // Visibility is refreshed even when the value is unchanged.
                _isLoading = value;
                SetControlVisibilities();
            }
        }

        /// <summary>
        /// Null and empty both count as no error.
        /// </summary>
        private bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        [Bindable(true, BindingDirection.TwoWay)]
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Every assignment re-evaluates visibility, including an empty string, which
                // clears the error.
                _errorMessage = value;
                lblError.Text = _errorMessage;
                SetControlVisibilities();
            }
        }

        [Bindable(true, BindingDirection.TwoWay)]
        public string ProgressText
        {
            get { return panelProgress.Caption; }
            set { panelProgress.Caption = value; }
        }

        [Bindable(true, BindingDirection.TwoWay)]
        public string ProgressDescription
        {
            get { return panelProgress.Description; }
            set { panelProgress.Description = value; }
        }

        /// <summary>
        /// Sets the visible controls depending on whether the mode is loading or currently error exists.
        /// The bar cannot be loaded if loading or in error.
        /// </summary>
        private void SetControlVisibilities()
        {
            // Loading wins over error. An error is shown only once loading ends, and the bars
            // appear only when there is neither loading nor an error. At most one of the three
            // parts is visible at a time.
            lblError.Visible = !IsLoading && HasError;
            barcontrol.Visible = !IsLoading && !HasError;
            panelProgress.Visible = IsLoading;
        }
        #endregion
    }
}
