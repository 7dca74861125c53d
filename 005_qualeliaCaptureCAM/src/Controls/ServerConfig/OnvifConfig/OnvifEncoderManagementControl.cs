/*
 * Shows the view model's encoder list in a read-only DevExpress grid, with Modify and Exit buttons
 * that forward to the view model. The grid is rebound whenever the view model raises
 * PropertyChanged for "Encoders", and each rebind may apply an Encoding-column filter built by the
 * source config. Focusing a row reports its data-source index through SelectEncoder, and the
 * Modify button's Enabled state follows EncoderIsSelected. Double-clicking a row does the same as
 * clicking Modify. Dispose removes the PropertyChanged handler added in InitBindings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig
{
    public partial class OnvifEncoderManagementControl : BaseQualeliaDxControl
    {
        private OnvifConfigViewModel configVm;
        /// <summary>
        /// Holds the filter text from the last rebind, or empty when there is no source config; the
        /// filter-panel handler compares against it.
        /// </summary>
        private string encodingFilterString = string.Empty;

        public OnvifEncoderManagementControl(OnvifConfigViewModel vm)
        {
            if (vm == null)
            {
                throw new Exception("Unreferenced OnvifConfigViewModel passed");
            }
            configVm = vm;
            InitializeComponent();
            InitBindings();
        }

        private void InitBindings()
        {
            configVm.PropertyChanged += configVm_PropertyChanged;
            SetGridDataSource();
            layout.UseLocalBindingContext = true;
            // One-way binding: DataSourceUpdateMode.Never means the button never writes Enabled
            // back to the view model.
            btnModify.DataBindings.Add("Enabled", configVm, "EncoderIsSelected", false, DataSourceUpdateMode.Never);
        }

        private void configVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Encoders")
            {
                SetGridDataSource();
            }
        }

        private void SetGridDataSource()
        {
            gridEncoders.DataSource = configVm.Encoders;
            encodingFilterString = configVm.SourceConfig != null ? configVm.SourceConfig.GetAllowedEncodingFilterString(colEncoding.FieldName) : string.Empty;
            // An empty filter string leaves the grid's current ActiveFilterString in place rather
            // than clearing it.
            if (!string.IsNullOrEmpty(encodingFilterString))
            {
                viewEncoders.ActiveFilterString = encodingFilterString;
            }
            viewEncoders.BestFitColumns();
        }

        private void viewEncoders_CustomFilterDisplayText(object sender, ConvertEditValueEventArgs e)
        {
            // Only the exact filter built in SetGridDataSource (compared case-insensitively) gets
            // the resource caption; a filter the user has edited shows its normal text.
            if (e.Value != null && !string.IsNullOrEmpty(encodingFilterString) && string.Compare(e.Value.ToString(), encodingFilterString, StringComparison.OrdinalIgnoreCase) == 0)
            {
                e.Value = Properties.Resources.OnvifConfiguration_EncoderFilterText;
                e.Handled = true;
            }
        }

        private void viewEncoders_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Converting the row handle to a data-source index keeps the index in Encoders order
            // even when the grid is sorted or filtered.
            int rowIndex = viewEncoders.GetDataSourceRowIndex(e.FocusedRowHandle);
            configVm.SelectEncoder(rowIndex);
        }

        private void viewEncoders_DoubleClick(object sender, EventArgs e)
        {
            // Cursor.Position is in screen coordinates, so it is mapped to grid client
            // coordinates; clicks on headers or empty space fail InRow and do nothing.
            GridHitInfo hitInfo = viewEncoders.CalcHitInfo(gridEncoders.PointToClient(Cursor.Position));
            if (hitInfo != null && hitInfo.IsValid && hitInfo.InRow)
            {
                btnModify_Click(this, EventArgs.Empty);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Without this, the view model's event would keep referencing this control and
                // rebinding its disposed grid.
                configVm.PropertyChanged -= configVm_PropertyChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            configVm.ModifyEncoder();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            configVm.CloseView();
        }
    }
}
