/*
 * Shows one camera's bitrate statistics as a grid of text values above a scrolling time chart. The
 * constructor binds the grid to the view model's StatGridValues through a RealTimeSource and takes
 * the chart's series and swift-plot diagram. OnShown registers the control as a diagnostics
 * monitor with the server config view model and starts a 100 ms WinForms timer. OnHide detaches
 * it, pauses the view model and stops the timer. Incoming diagnostics go to the view model, and
 * each timer tick reads VisiblePoints and BitrateStats back out to redraw the last 120 seconds.
 */
using DevExpress.XtraCharts;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview;
using qualelia.View.velveNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview
{
    /// <summary>
    /// Panel for the display of the camera statistics.
    /// </summary>
    public class CameraStatisticsControl : BaseQualeliaDxControl, ICameraTabbedInfo, ICamDiagnosticsMonitor
    {
        #region Fields

        private const Int32 SERIES_BITRATE_INDEX = 0;

        private const Int32 SERIES_MIN_INDEX = 1;

        private const Int32 SERIES_MAX_INDEX = 2;

        private const Int32 SERIES_AVG_INDEX = 3;

        private CameraStatisticsViewModel vm;

        /// <summary>
        /// Copies of the real points now in seriesBitrate, in time order and without the dummy
        /// point; the last entry's DateTimeArgument marks which samples are already plotted.
        /// </summary>
        private List<SeriesPoint> bitratePoints = new List<SeriesPoint>();

        /// <summary>
        /// Width of the visible time window; points at or before now minus this many seconds are
        /// trimmed on each tick.
        /// </summary>
        private Int32 timeIntervalSeconds = 120;

        /// <summary>
        /// Extra point at the current time that repeats the last value so the line reaches the
        /// right edge; it is removed and re-created on every tick and never stored in
        /// bitratePoints.
        /// </summary>
        private SeriesPoint dummy;

        private Series seriesBitrate;

        private Series seriesMin;

        private Series seriesMax;

        private Series seriesAvg;

        /// <summary>
        /// Each of these two-point arrays holds the current left and right ends of a horizontal
        /// min, max or avg line; both stay null until the first UpdateStatInChart call.
        /// </summary>
        private SeriesPoint[] minPoints = new SeriesPoint[2];

        private SeriesPoint[] maxPoints = new SeriesPoint[2];

        private SeriesPoint[] avgPoints = new SeriesPoint[2];

        private SwiftPlotDiagram dgBitrate;

        private Timer tmrChart;

        /// <summary>
        /// Set in Dispose so that a timer tick arriving after disposal does nothing.
        /// </summary>
        private Boolean bDisposed;

        /// <summary>
        /// Longest MaxText seen since the control was last shown; the grid refits its columns only
        /// when this grows.
        /// </summary>
        private Int32 prevMaxTextLength;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraLayout.LayoutControl layout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraCharts.ChartControl chart;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemChart;
        private DevExpress.XtraGrid.GridControl grid;
        private DevExpress.XtraGrid.Views.Grid.GridView gridview;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.Columns.GridColumn colDesc;
        private DevExpress.XtraGrid.Columns.GridColumn colCurrent;
        private DevExpress.XtraGrid.Columns.GridColumn colMin;
        private DevExpress.XtraGrid.Columns.GridColumn colMax;
        private DevExpress.XtraGrid.Columns.GridColumn colAvg;
        private DevExpress.Data.RealTimeSource rtsDataBinding;

        #endregion

        #region Constructors

        public CameraStatisticsControl(CameraStatisticsViewModel camDiagVm)
        {
            if (camDiagVm == null)
                throw new Exception("Unreferenced CameraDiagnosticsViewModel passed in CameraStatisticsControl ctor.");
            this.vm = camDiagVm;
            // InitializeComponent has to come first because InitBinding and InitChart both use the
            // controls it creates.
            this.InitializeComponent();
            this.InitBinding();
            this.InitChart();
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Depends on the designer's series order: series 0 (bitrate) is required, while series 1
        /// to 3 (min, max, avg) may be missing and are then left null, which UpdateStatInChart
        /// skips. It throws if the diagram is not a SwiftPlotDiagram.
        /// </summary>
        private void InitChart()
        {
            if (this.chart.Series.Count > 0)
                this.seriesBitrate = this.chart.Series[0];
            else
                throw new Exception("No series for the bitrate chart found");
            this.seriesMin = this.chart.Series.Count > 1 ? this.chart.Series[1] : null;
            this.seriesMax = this.chart.Series.Count > 2 ? this.chart.Series[2] : null;
            this.seriesAvg = this.chart.Series.Count > 3 ? this.chart.Series[3] : null;
            this.dgBitrate = this.chart.Diagram as SwiftPlotDiagram;
            if (this.dgBitrate == null)
                throw new Exception("No valid real-time data diagram for the bitrate chart found");
        }

        private void InitBinding()
        {
            this.layout.UseLocalBindingContext = true;
            this.rtsDataBinding.DataSource = vm.StatGridValues;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The flag is set before the timer is stopped, so a tick already queued does not
                // touch chart objects that are being disposed.
                this.bDisposed = true;
                if (this.tmrChart != null)
                {
                    this.tmrChart.Tick -= new EventHandler(TmrChart_Tick);
                    this.tmrChart.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        public void OnShown(CameraConfigViewModel callingVm)
        {
            // A null callingVm starts monitoring unconditionally; otherwise monitoring starts only
            // when the calling config is for this control's camera.
            if (callingVm == null || callingVm.CameraId == CameraIdToMonitor)
            {
                vm.CamConfigVm.ServerConfigVm.AttachMonitor(this);
                this.StartChartUpdates();
            }
        }

        public void OnHide(CameraConfigViewModel callingVm)
        {
            if (callingVm == null || callingVm.CameraId == CameraIdToMonitor)
            {
                vm.CamConfigVm.ServerConfigVm.DetachMonitor(this);
                this.vm.Pause();
                this.StopChartUpdates();
                // Resetting the length makes the first tick after the next show refit the grid
                // columns.
                this.prevMaxTextLength = 0;
            }
        }

        #region ICameraTabbedInfo - no data needed

        public void UpdateStatus(string servername, CCStatus status)
        { }

        public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
        { }

        public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
        { }

        public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
        { }

        public void ConnectionLost(string servername)
        { }

        #endregion

        #region ICamDiagnosticsMonitor

        public void UpdateCameraStatistics(List<byte[]> diagnostics)
        {
            Boolean invoked;
            // If SafeInvoke reports that it re-dispatched this call, this invocation stops, and
            // the re-dispatched call updates the view model instead.
            this.SafeInvoke(new Action<List<byte[]>>(this.UpdateCameraStatistics), out invoked, diagnostics);
            if (invoked)
                return;
            this.vm.UpdateStats(diagnostics);
        }

        /// <summary>
        /// These flags tell the monitor host which data to send; this control asks only for camera
        /// statistics, so the ICameraTabbedInfo handlers above stay empty.
        /// </summary>
        public Boolean MonitorCameraStatus
        {
            get { return false; }
        }

        public Boolean MonitorCameraStatusOnly
        {
            get { return false; }
        }

        public string CameraIdToMonitor
        {
            get { return vm.CameraId; }
        }

        public Boolean MonitorLicense
        {
            get { return false; }
        }

        public Boolean MonitorClientsInfo
        {
            get { return false; }
        }

        public Boolean MonitorCameraStatistics
        {
            get { return true; }
        }

        public Boolean MonitorRtspClientsInfo
        {
            get { return false; }
        }

        public List<DiagnoseRequest> GetCameraStatisticsRequests()
        {
            return this.vm.DiagnoseRequests;
        }

        public Boolean ForceUpdate { get; set; }

        #endregion

        #region Chart updates

        private void StartChartUpdates()
        {
            // The timer is created once and reused, so repeated show and hide cycles only start
            // and stop it.
            if (this.tmrChart == null)
            {
                this.tmrChart = new Timer();
                this.tmrChart.Interval = 100;
                this.tmrChart.Tick += this.TmrChart_Tick;
            }
            this.tmrChart.Start();
        }

        private void StopChartUpdates()
        {
            if (this.tmrChart != null)
                this.tmrChart.Stop();
        }

        private void TmrChart_Tick(Object sender, EventArgs e)
        {
            if (!this.bDisposed)
            {
                this.UpdateChart();
                // BestFitColumns runs only when the maximum text grows, not on every 100 ms tick.
                if (this.vm.BitrateStats.MaxText.Length > this.prevMaxTextLength)
                {
                    this.prevMaxTextLength = this.vm.BitrateStats.MaxText.Length;
                    this.gridview.BestFitColumns();
                }
            }
        }

        /// <summary>
        /// Example: now 10:00:00 gives minimum 09:58:00. If the last plotted point is 09:59:58 and
        /// VisiblePoints ends with 09:59:58, 09:59:59 and 10:00:00, only the last two are added.
        /// Points up to 09:58:00 are then trimmed, a dummy is placed at 10:00:00, and the X axis is
        /// set to 09:58:00–10:00:00.
        /// </summary>
        private void UpdateChart()
        {
            var visiblePoints = this.vm.VisiblePoints;

            if (visiblePoints != null && visiblePoints.Count > 0)
            {
                SeriesPoint[] pointsToAdd = null;
                var i = 0;

                var now = DateTime.Now;
                var minimum = now.AddSeconds(-this.timeIntervalSeconds);
                // With nothing plotted yet, every visible sample counts as new.
                var maximum = DateTime.MinValue; // dummy minimal DateTime
                if (this.bitratePoints.Count > 0)
                    maximum = this.bitratePoints[this.bitratePoints.Count - 1].DateTimeArgument;

                var added = 0;
                for (var j = 0; j < visiblePoints.Count; j++)
                {
                    // Samples up to and including the last plotted point are skipped, so each tick appends
                    // only what arrived since the previous tick.
                    if (visiblePoints[j].X <= maximum)
                        continue;

                    if (pointsToAdd == null)
                        pointsToAdd = new SeriesPoint[visiblePoints.Count - j];

                    var series = new SeriesPoint(visiblePoints[j].X, new double[] { visiblePoints[j].Y });
                    this.bitratePoints.Add(series);
                    pointsToAdd[added++] = series;
                }

                // erase the points older than time interval specified
                for (; i < this.bitratePoints.Count; i++)
                {
                    if (this.bitratePoints[i].DateTimeArgument > minimum)
                        break;
                }

                this.seriesBitrate.Points.BeginUpdate();
                try
                {
                    if (i > 0)
                    {
                        // New points are already in bitratePoints but not yet in the series, so i
                        // can exceed the series count; clamping keeps RemoveRange within range.
                        if (i > this.seriesBitrate.Points.Count)
                            i = this.seriesBitrate.Points.Count;
                        this.seriesBitrate.Points.RemoveRange(0, i);
                        this.bitratePoints.RemoveRange(0, i);
                    }
                    // The old dummy is removed before the new points are appended, so no dummy
                    // sits between real points.
                    if (this.dummy != null)
                    {
                        this.seriesBitrate.Points.Remove(this.dummy);
                        this.dummy = null;
                    }
                    if (pointsToAdd != null)
                        this.seriesBitrate.Points.AddRange(pointsToAdd);
                    // The dummy and the fixed axis range are applied only once there are at least
                    // two real points.
                    if (this.bitratePoints.Count > 1)
                    {
                        if (this.bitratePoints[this.bitratePoints.Count - 1].DateTimeArgument < now)
                        {
                            // add dummy point
                            this.dummy = new SeriesPoint(now, this.bitratePoints[this.bitratePoints.Count - 1].Values);
                            this.seriesBitrate.Points.Add(this.dummy);
                        }
                        // Pinning the X range to [minimum, now] makes the chart scroll with the
                        // clock instead of auto-fitting the data.
                        this.dgBitrate.AxisX.WholeRange.SetMinMaxValues(minimum, now);
                    }
                }
                finally
                {
                    this.seriesBitrate.Points.EndUpdate();
                }

                var bitrateStats = this.vm.BitrateStats;
                if (bitrateStats != null)
                {
                    UpdateStatInChart(this.seriesMin, this.minPoints, minimum, now, bitrateStats.Min);
                    UpdateStatInChart(this.seriesMax, this.maxPoints, minimum, now, bitrateStats.Max);
                    UpdateStatInChart(this.seriesAvg, this.avgPoints, minimum, now, bitrateStats.Avg);
                }
            }
        }

        /// <summary>
        /// Replaces the series' two points with a horizontal line at value from min to max. On the
        /// first call the arrays are null, so nothing is removed. This assumes the series holds no
        /// points other than these two.
        /// </summary>
        private void UpdateStatInChart(Series s, SeriesPoint[] points, DateTime min, DateTime max, Single value)
        {
            if (s != null)
            {
                s.Points.BeginUpdate();
                try
                {
                    if (points[0] != null && points[1] != null)
                        s.Points.RemoveRange(0, 2);
                    points[0] = new SeriesPoint(min, new double[] { value });
                    points[1] = new SeriesPoint(max, new double[] { value });
                    s.Points.AddRange(points);
                }
                finally
                {
                    s.Points.EndUpdate();
                }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The series order here sets the indexes InitChart reads: bitrate first, then min, max and
        /// avg. The grid columns bind to Description, CurrentText, MinText, MaxText and AvgText on
        /// the StatGridValues items.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraStatisticsControl));
            DevExpress.XtraCharts.SwiftPlotDiagram swiftPlotDiagram1 = new DevExpress.XtraCharts.SwiftPlotDiagram();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.SwiftPlotSeriesView swiftPlotSeriesView1 = new DevExpress.XtraCharts.SwiftPlotSeriesView();
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.SwiftPlotSeriesView swiftPlotSeriesView2 = new DevExpress.XtraCharts.SwiftPlotSeriesView();
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.SwiftPlotSeriesView swiftPlotSeriesView3 = new DevExpress.XtraCharts.SwiftPlotSeriesView();
            DevExpress.XtraCharts.Series series4 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.SwiftPlotSeriesView swiftPlotSeriesView4 = new DevExpress.XtraCharts.SwiftPlotSeriesView();
            this.layout = new DevExpress.XtraLayout.LayoutControl();
            this.grid = new DevExpress.XtraGrid.GridControl();
            this.rtsDataBinding = new DevExpress.Data.RealTimeSource();
            this.gridview = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDesc = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCurrent = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMin = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMax = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAvg = new DevExpress.XtraGrid.Columns.GridColumn();
            this.chart = new DevExpress.XtraCharts.ChartControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutItemChart = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layout)).BeginInit();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotDiagram1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // layout
            // 
            this.layout.Controls.Add(this.grid);
            this.layout.Controls.Add(this.chart);
            resources.ApplyResources(this.layout, "layout");
            this.layout.Name = "layout";
            this.layout.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1169, 142, 250, 350);
            this.layout.Root = this.layoutControlGroup1;
            this.layout.AllowCustomization = false;
            // 
            // grid
            // 
            this.grid.DataSource = this.rtsDataBinding;
            resources.ApplyResources(this.grid, "grid");
            this.grid.MainView = this.gridview;
            this.grid.Name = "grid";
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridview});
            // 
            // rtsDataBinding
            // 
            this.rtsDataBinding.DisplayableProperties = null;
            this.rtsDataBinding.UseWeakEventHandler = true;
            // 
            // gridview
            // 
            this.gridview.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDesc,
            this.colCurrent,
            this.colMin,
            this.colMax,
            this.colAvg});
            this.gridview.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridview.GridControl = this.grid;
            this.gridview.Name = "gridview";
            this.gridview.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridview.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridview.OptionsBehavior.ReadOnly = true;
            this.gridview.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridview.OptionsFilter.AllowFilterEditor = false;
            this.gridview.OptionsFilter.AllowFilterIncrementalSearch = false;
            this.gridview.OptionsFilter.AllowMRUFilterList = false;
            this.gridview.OptionsFilter.AllowMultiSelectInCheckedFilterPopup = false;
            this.gridview.OptionsFilter.ShowAllTableValuesInCheckedFilterPopup = false;
            this.gridview.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridview.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridview.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridview.OptionsView.ColumnAutoWidth = false;
            this.gridview.OptionsView.ShowDetailButtons = false;
            this.gridview.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridview.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridview.OptionsView.ShowGroupPanel = false;
            this.gridview.OptionsView.ShowIndicator = false;
            // 
            // colDesc
            // 
            this.colDesc.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colDesc.AppearanceCell.Font")));
            this.colDesc.AppearanceCell.Options.UseFont = true;
            resources.ApplyResources(this.colDesc, "colDesc");
            this.colDesc.FieldName = "Description";
            this.colDesc.Name = "colDesc";
            this.colDesc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colDesc.OptionsColumn.ShowCaption = false;
            this.colDesc.OptionsFilter.AllowAutoFilter = false;
            this.colDesc.OptionsFilter.AllowFilter = false;
            // 
            // colCurrent
            // 
            this.colCurrent.AppearanceCell.Options.UseTextOptions = true;
            this.colCurrent.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colCurrent.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colCurrent.AppearanceHeader.Font")));
            this.colCurrent.AppearanceHeader.Options.UseFont = true;
            this.colCurrent.AppearanceHeader.Options.UseTextOptions = true;
            this.colCurrent.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.colCurrent, "colCurrent");
            this.colCurrent.FieldName = "CurrentText";
            this.colCurrent.Name = "colCurrent";
            this.colCurrent.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colCurrent.OptionsFilter.AllowAutoFilter = false;
            this.colCurrent.OptionsFilter.AllowFilter = false;
            // 
            // colMin
            // 
            this.colMin.AppearanceCell.Options.UseTextOptions = true;
            this.colMin.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colMin.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colMin.AppearanceHeader.Font")));
            this.colMin.AppearanceHeader.Options.UseFont = true;
            this.colMin.AppearanceHeader.Options.UseTextOptions = true;
            this.colMin.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.colMin, "colMin");
            this.colMin.FieldName = "MinText";
            this.colMin.Name = "colMin";
            this.colMin.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colMin.OptionsFilter.AllowAutoFilter = false;
            this.colMin.OptionsFilter.AllowFilter = false;
            // 
            // colMax
            // 
            this.colMax.AppearanceCell.Options.UseTextOptions = true;
            this.colMax.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colMax.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colMax.AppearanceHeader.Font")));
            this.colMax.AppearanceHeader.Options.UseFont = true;
            this.colMax.AppearanceHeader.Options.UseTextOptions = true;
            this.colMax.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.colMax, "colMax");
            this.colMax.FieldName = "MaxText";
            this.colMax.Name = "colMax";
            this.colMax.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colMax.OptionsFilter.AllowAutoFilter = false;
            this.colMax.OptionsFilter.AllowFilter = false;
            // 
            // colAvg
            // 
            this.colAvg.AppearanceCell.Options.UseTextOptions = true;
            this.colAvg.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colAvg.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colAvg.AppearanceHeader.Font")));
            this.colAvg.AppearanceHeader.Options.UseFont = true;
            this.colAvg.AppearanceHeader.Options.UseTextOptions = true;
            this.colAvg.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.colAvg, "colAvg");
            this.colAvg.FieldName = "AvgText";
            this.colAvg.Name = "colAvg";
            this.colAvg.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colAvg.OptionsFilter.AllowAutoFilter = false;
            this.colAvg.OptionsFilter.AllowFilter = false;
            // 
            // chart
            // 
            this.chart.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
            swiftPlotDiagram1.AxisX.GridLines.MinorVisible = true;
            swiftPlotDiagram1.AxisX.GridLines.Visible = true;
            swiftPlotDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            swiftPlotDiagram1.AxisY.GridLines.MinorVisible = true;
            swiftPlotDiagram1.AxisY.Interlaced = true;
            swiftPlotDiagram1.AxisY.Title.Text = resources.GetString("resource.Text");
            swiftPlotDiagram1.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            swiftPlotDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            swiftPlotDiagram1.AxisY.WholeRange.AlwaysShowZeroLevel = false;
            this.chart.Diagram = swiftPlotDiagram1;
            this.chart.Legend.AlignmentHorizontal = ((DevExpress.XtraCharts.LegendAlignmentHorizontal)(resources.GetObject("chart.Legend.AlignmentHorizontal")));
            this.chart.Legend.Direction = DevExpress.XtraCharts.LegendDirection.LeftToRight;
            this.chart.Legend.Name = "Default Legend";
            resources.ApplyResources(this.chart, "chart");
            this.chart.Name = "chart";
            series1.ArgumentScaleType = DevExpress.XtraCharts.ScaleType.DateTime;
            series1.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
            resources.ApplyResources(series1, "series1");
            series1.ToolTipEnabled = DevExpress.Utils.DefaultBoolean.False;
            swiftPlotSeriesView1.Color = System.Drawing.Color.FromArgb(0, 115, 68);
            swiftPlotSeriesView1.LineStyle.Thickness = 3;
            series1.View = swiftPlotSeriesView1;
            series2.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            resources.ApplyResources(series2, "series2");
            swiftPlotSeriesView2.Color = System.Drawing.Color.FromArgb(140, 180, 215);
            series2.View = swiftPlotSeriesView2;
            series3.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            resources.ApplyResources(series3, "series3");
            swiftPlotSeriesView3.Color = System.Drawing.Color.FromArgb(169, 50, 0);
            series3.View = swiftPlotSeriesView3;
            series4.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
            series4.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            series4.LegendName = "Default Legend";
            resources.ApplyResources(series4, "series4");
            swiftPlotSeriesView4.Color = System.Drawing.Color.FromArgb(229, 168, 61);
            series4.View = swiftPlotSeriesView4;
            this.chart.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series1,
            series2,
            series3,
            series4};
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutItemChart,
            this.layoutControlItem1});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1120, 760);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutItemChart
            // 
            this.layoutItemChart.Control = this.chart;
            this.layoutItemChart.Location = new System.Drawing.Point(0, 83);
            this.layoutItemChart.Name = "layoutItemChart";
            this.layoutItemChart.Size = new System.Drawing.Size(1100, 657);
            this.layoutItemChart.TextSize = new System.Drawing.Size(0, 0);
            this.layoutItemChart.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.grid;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(1100, 83);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // CameraStatisticsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layout);
            this.Name = "CameraStatisticsControl";
            ((System.ComponentModel.ISupportInitialize)(this.layout)).EndInit();
            this.layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotDiagram1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(swiftPlotSeriesView4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
