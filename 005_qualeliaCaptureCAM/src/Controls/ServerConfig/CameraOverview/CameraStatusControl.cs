/*
 * Shows one camera's live status: a read-only property grid of camera details plus a stacked bar
 * and a grid of the camera's video segments. The view model passed to the constructor feeds both
 * grids directly. Its SegmentCounter property is data-bound to this control, and each new counter
 * pushes per-type values into the bars. While shown, the control registers with the server
 * configuration as a diagnostics monitor and receives status updates for its own camera only.
 * OnShown attaches it and OnHide or Dispose detaches it.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraVerticalGrid.ViewInfo;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview;
using qualelia.View.velveNor;
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview
{
	[System.Reflection.Obfuscation]
	public class CameraStatusControl : BaseQualeliaDxControl, ICamDiagnosticsMonitor, ICameraTabbedInfo
	{
		/// <summary>
		/// The same name is used on both sides of the binding: the SegmentCounter property of this
		/// control and that of the view model.
		/// </summary>
		private const string SegmentCounterPropName = "SegmentCounter";
		private const string PaletteName = "VideoSegmentsPalette";
		private CameraStatusOverview vm;
		private const int MinGridHeight = 52;
		/// <summary>
		/// Static, so one bold font is shared by every instance. It is built from the font of the
		/// first status cell drawn.
		/// </summary>
		private static Font StatusFont;
		/// <summary>
		/// Holds one bar per segment type 1 to 4. The same instances are handed to segmentsBar, so
		/// setting a bar's Value here changes what the bar control shows.
		/// </summary>
		Dictionary<CameraVideoSegmentsCounter.SegmentType, StackedBarsControl.CBar> segmentBarCollection = new Dictionary<CameraVideoSegmentsCounter.SegmentType, StackedBarsControl.CBar>();
		/// <summary>
		/// Pixel x-offsets for up to three tab-separated parts of a stream row. They are measured
		/// on first draw and kept for the life of the control.
		/// </summary>
		private int[] streamTabStops;

		private CameraVideoSegmentsCounter _segmentCounter;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.GroupControl grpSegments;
		private DevExpress.XtraEditors.GroupControl grpInfo;
		private DevExpress.XtraVerticalGrid.PropertyGridControl camInfoGrid;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowName;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowStatus;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowContRec;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowProtRec;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow RowVideoTriggers;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowMainStream;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowAlt1Stream;
		private DevExpress.XtraVerticalGrid.Rows.PGridEditorRow rowAlt2Stream;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repMemoryCamPropGrid;
		private DevExpress.XtraGrid.GridControl segmentsGrid;
		private DevExpress.XtraGrid.Views.Grid.GridView segmentsGridView;
		private DevExpress.XtraEditors.PanelControl panelVideoInfoTop;
		private DevExpress.XtraEditors.PanelControl panelSegmentsInfo;
		private DevExpress.XtraEditors.LabelControl lblSegments;
		private DevExpress.XtraEditors.LabelControl lblSegmentsCaption;
		private DevExpress.XtraGrid.Columns.GridColumn colStatus;
		private DevExpress.XtraGrid.Columns.GridColumn colFiles;
		private DevExpress.XtraGrid.Columns.GridColumn colStartTime;
		private DevExpress.XtraGrid.Columns.GridColumn colEndTime;
		private DevExpress.Utils.ToolTipController tooltipControllerColStatus;
		private qualelia.CaptureCAM.Controls.General.StackedBarsControl segmentsBar;
		private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repMemoReadonly;

		/// <summary>
		/// Bindings are added last because the bound SegmentCounter setter looks up bars in
		/// segmentBarCollection; before InitSegmentsBar ran, it would find none and skip every
		/// value silently.
		/// </summary>
		public CameraStatusControl(CameraStatusOverview camStatus)
		{
			if (camStatus == null)
			{
				throw new Exception("Unreferenced CameraStatusOverview passed in CameraStatusControl ctor.");
			}
			this.vm = camStatus;

			InitializeComponent();

			InitInfoGrid();

			InitSegmentsBar();
			InitSegmentsGrid();

			InitBindings();
		}

		private void InitInfoGrid()
		{
			this.camInfoGrid.SelectedObject = this.vm;
		}

		private void InitSegmentsBar()
		{
			// Types 1 to 4 only; type 0 gets no bar. UpdateSegmentCounters uses the same bounds
			// and must stay in step with this loop.
			for (int i = 1; i < 5; ++i)
			{
				var segmentType = (CameraVideoSegmentsCounter.SegmentType)i;
				Color color = CameraVideoSegmentsCounter.GetColor(segmentType);
				Color colorText = CameraVideoSegmentsCounter.GetTextColor(segmentType);
				string text = CameraVideoSegmentsCounter.GetText(segmentType);

				this.segmentBarCollection.Add(segmentType, new StackedBarsControl.CBar(color, colorText, text));
			}

			this.segmentsBar.DataSource = this.segmentBarCollection.Values.ToList();
		}

		private void InitSegmentsGrid()
		{
			this.segmentsGrid.DataSource = this.vm.VideoSegments;
		}

		private void InitBindings()
		{
			DataBindings.Add(SegmentCounterPropName, vm, SegmentCounterPropName, false, DataSourceUpdateMode.OnPropertyChanged);
			lblSegments.DataBindings.Add("Text", vm, "SegmentsText", false, DataSourceUpdateMode.OnPropertyChanged);
		}

		/// <summary>
		/// Detaching the monitor keeps the server configuration from calling UpdateCameraStatus on
		/// a disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.vm != null)
				{
					if (this.segmentBarCollection != null)
					{
						this.segmentBarCollection.Clear();
					}
					var cvm = this.vm.CamConfigVm;
					if (cvm != null && cvm.ServerConfigVm != null)
					{
						cvm.ServerConfigVm.DetachMonitor(this);
					}
					this.vm.RemoveVisualInvoker();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Trims grpInfo so the grid ends at its last row. Example: grid height 200 and last row
		/// bottom 150 give noPadding 50, so the group shrinks by 50. If the rows overflow the grid,
		/// noPadding is negative and the group grows instead.
		/// </summary>
		public void UpdateProperties()
		{
			this.camInfoGrid.Refresh();

			//now take care of split position, so complete info row is visible
			BaseViewInfo vi = this.camInfoGrid.ViewInfo;

			int rowCount = vi.RowsViewInfo.Count;
			if (rowCount > 0)
			{
				int lastRowBottom = vi.RowsViewInfo[rowCount - 1].RowRect.Bottom;
				if (lastRowBottom > 0)
				{
					int noPadding = this.camInfoGrid.Height - lastRowBottom;
					this.grpInfo.Height -= noPadding;
				}
			}
		}

		private void camInfoGrid_Resize(object sender, EventArgs e)
		{
			this.camInfoGrid.BestFit();
		}

		/// <summary>
		/// Status cells are drawn bold in the view model's status colour. Stream rows are drawn as
		/// up to three columns aligned at fixed tab stops.
		/// </summary>
		private void camInfoGrid_CustomDrawRowValueCell(object sender, CustomDrawRowValueCellEventArgs e)
		{
			if (e.Row == this.rowStatus)
			{
				if (StatusFont == null)
				{
					StatusFont = new Font(e.Appearance.Font, FontStyle.Bold);
				}
				e.Appearance.Font = StatusFont;
				e.Appearance.ForeColor = vm.StatusForeGround;
			}
			else if (e.Row == this.rowMainStream || e.Row == this.rowAlt1Stream || e.Row == this.rowAlt2Stream)
			{
				var text = e.CellText;
				if (string.IsNullOrEmpty(text))
					return;
				// Text without tabs, or with more than three parts, is left to the default drawing
				// because e.Handled stays false. The part count of at most three also keeps
				// streamTabStops[i] in range.
				if (!text.Contains('\t'))
					return;
                string[] tabs = text.Split('\t');
				if (tabs.Length > 3)
					return;
				if (streamTabStops == null)
				{
					// Each stop adds a measured sample width plus a 10 px gap. Example: if
					// "0000x0000" measures 60 px, stop 1 is 4+60+10=74; if "000,00 fps" measures
					// 70 px, stop 2 is 74+70+10=154.
					streamTabStops = new int[3];
					streamTabStops[0] = 4;
					SizeF sizeF = e.Graphics.MeasureString("0000x0000", e.Appearance.Font);
					streamTabStops[1] = streamTabStops[0] + (int)sizeF.Width + 10;
					sizeF = e.Graphics.MeasureString("000,00 fps", e.Appearance.Font);
					streamTabStops[2] = streamTabStops[1] + (int)sizeF.Width + 10;
				}
				e.Appearance.DrawBackground(e.Cache, e.Bounds);
				for (int i = 0; i < tabs.Length; i++)
				{
					Rectangle r = e.Bounds;

					r.X += streamTabStops[i];
					r.Width -= streamTabStops[i];

					e.Appearance.DrawString(e.Cache, tabs[i], r);
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// The three text columns use custom sort mode so rows sort by the segment's underlying
		/// BeginFile, StartTime or EndTime rather than by the displayed text. Rows that are not
		/// CameraStatusVideoSegment fall back to comparing the cell values.
		/// </summary>
		private void SegmentsGridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			var gridView = sender as GridView;
			if (gridView == null)
			{
				return;
			}

			// Comparer.Default throws when values are not mutually comparable. The exception is
			// swallowed, and the pair keeps the Result the event arrived with.
			try
			{
				if (e.Column.FieldName == "Files")
				{
					e.Handled = true;
					var segment1 = e.RowObject1 as CameraStatusVideoSegment;
					if (segment1 != null)
					{
						var segment2 = e.RowObject2 as CameraStatusVideoSegment;
						if (segment2 != null)
						{
							e.Result = Comparer.Default.Compare(segment1.BeginFile, segment2.BeginFile);
							return;
						}
					}
					e.Result = Comparer.Default.Compare(e.Value1, e.Value2);
				}
				else if (e.Column.FieldName == "StartTimeText")
				{
					e.Handled = true;
					var segment1 = e.RowObject1 as CameraStatusVideoSegment;
					if (segment1 != null)
					{
						var segment2 = e.RowObject2 as CameraStatusVideoSegment;
						if (segment2 != null)
						{
							e.Result = Comparer.Default.Compare(segment1.StartTime, segment2.StartTime);
							return;
						}
					}
					e.Result = Comparer.Default.Compare(e.Value1, e.Value2);
				}
				else if (e.Column.FieldName == "EndTimeText")
				{
					e.Handled = true;
					var segment1 = e.RowObject1 as CameraStatusVideoSegment;
					if (segment1 != null)
					{
						var segment2 = e.RowObject2 as CameraStatusVideoSegment;
						if (segment2 != null)
						{
							e.Result = Comparer.Default.Compare(segment1.EndTime, segment2.EndTime);
							return;
						}
					}
					e.Result = Comparer.Default.Compare(e.Value1, e.Value2);
				}
			}
			catch (Exception)
			{ }
		}


		#region Segment control

		/// <summary>
		/// Set through the data binding whenever the view model's SegmentCounter changes. Setting
		/// null keeps the bars at their previous values.
		/// </summary>
		public CameraVideoSegmentsCounter SegmentCounter
		{
			get { return this._segmentCounter; }
			set
			{
				this._segmentCounter = value;
				this.UpdateSegmentCounters();
			}
		}

		private void UpdateSegmentCounters()
		{
			if (this._segmentCounter == null)
			{
				return;
			}

			//update bars
			for (int i = 1; i < 5; ++i)
			{
				StackedBarsControl.CBar bar = null;
				if (this.segmentBarCollection.TryGetValue((CameraVideoSegmentsCounter.SegmentType)i, out bar))
				{
					// The counter's value for each type is converted to float for the bar. Types
					// without a bar in the dictionary are skipped.
					bar.Value = (float)this._segmentCounter[(CameraVideoSegmentsCounter.SegmentType)i];
				}
			}
		}

		/// <summary>
		/// The unbound status column has no text; its cell is filled with the colour of the row's
		/// segment type, and the tooltip handler below supplies the matching text.
		/// </summary>
		private void segmentsGridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			if (e.Column != this.colStatus)
			{
				return;
			}

			var segmentType = this.segmentsGridView.GetRow(e.RowHandle) as CameraStatusVideoSegment;
			if (segmentType != null)
			{
				e.Appearance.BackColor = CameraVideoSegmentsCounter.GetColor(segmentType.SegmentType);
			}
		}

		/// <summary>
		/// An Info already set by another handler is kept. The tooltip object is keyed by row
		/// handle, so moving the mouse to another row's status cell shows that row's text.
		/// </summary>
		private void tooltipControllerColStatus_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.Info != null)
			{
				//info already set
				return;
			}

			if (e.SelectedControl == this.segmentsGrid)
			{
				var hitInfo = this.segmentsGridView.CalcHitInfo(e.ControlMousePosition);
				if (hitInfo.InRowCell)
				{
					if (hitInfo.Column == this.colStatus)
					{
						var segmentType = this.segmentsGridView.GetRow(hitInfo.RowHandle) as CameraStatusVideoSegment;
						if (segmentType != null)
						{
							e.Info = new ToolTipControlInfo(hitInfo.RowHandle, CameraVideoSegmentsCounter.GetText(segmentType.SegmentType));
						}
					}
				}
			}
		}

		#endregion


		#region ICamDiagnosticsMonitor

		public void UpdateStatus(string servername, CCStatus status)
		{
			//do nothing
		}

		/// <summary>
		/// Updates for other servers are ignored. SafeInvoke runs the view model update through the
		/// control. When it reports that it did not invoke, the update runs directly on the calling
		/// thread so it is not lost. detailsOnly selects UpdateDetails over the full UpdateStatus.
		/// </summary>
		public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly)
		{
			if (servername != this.vm.Server)
			{
				return;
			}
			if (detailsOnly)
			{
				bool invoked = false;
				this.SafeInvoke(new Action<CameraStatus>(this.vm.UpdateDetails), out invoked, camerastatus);
				if (!invoked)
				{
					this.vm.UpdateDetails(camerastatus);
				}
			}
			else
			{
				bool invoked = false;
				this.SafeInvoke(new Action<CameraStatus>(this.vm.UpdateStatus), out invoked, camerastatus);
				if (!invoked)
				{
					this.vm.UpdateStatus(camerastatus);
				}
			}
		}

		public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
		{
			//do nothing
		}

		public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
		{
			//do nothing
		}

		public void ConnectionLost(string servername)
		{
			//do nothing
		}

		public bool MonitorLicense
		{
			get { return false; }
		}

		public bool MonitorClientsInfo
		{
			get { return false; }
		}

		public bool MonitorCameraStatus
		{
			get { return false; }
		}

		/// <summary>
		/// Of the monitor flags, only this one is true: the control asks for status of the single
		/// camera named by CameraIdToMonitor, and no license, client or statistics data.
		/// </summary>
		public bool MonitorCameraStatusOnly
		{
			get { return true; }
		}

		public string CameraIdToMonitor
		{
			get { return this.vm.CameraId; }
		}

		public bool ForceUpdate { get; set; }

		public void UpdateCameraStatistics(List<byte[]> diagnostics)
		{
			//do nothing
		}

		public bool MonitorCameraStatistics
		{
			get { return false; }
		}

		public bool MonitorRtspClientsInfo
		{
			get { return false; }
		}

		/// <summary>
		/// Returns null because statistics are not monitored.
		/// </summary>
		public List<DiagnoseRequest> GetCameraStatisticsRequests()
		{
			return null;
		}
		#endregion

		/// <summary>
		/// A null callingVm means the whole view is being shown and always attaches. Otherwise the
		/// control attaches only when the caller is its own camera. The segment refresh is forced
		/// right after attaching. Exceptions, such as a missing CamConfigVm or ServerConfigVm, are
		/// swallowed.
		/// </summary>
		public void OnShown(CameraConfigViewModel callingVm)
		{
			try
			{
				if (callingVm == null || callingVm.CameraId == CameraIdToMonitor)
				{
					this.vm.CamConfigVm.ServerConfigVm.AttachMonitor(this);
					this.vm.ForceVideoSegmentsUpdate();
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Uses the same camera filter as OnShown. The detach is also repeated in Dispose.
		/// </summary>
		public void OnHide(CameraConfigViewModel callingVm)
		{
			try
			{
				if (callingVm == null || callingVm.CameraId == CameraIdToMonitor)
				{
					this.vm.CamConfigVm.ServerConfigVm.DetachMonitor(this);
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Stretches grpSegments so the grid reaches the bottom of the client area, with at least
		/// MinGridHeight for the grid. Example: client height 400, group y 180 and grid y 60 give
		/// offset 240 and maxHeight 160, so the group height is 220. With client height 250,
		/// maxHeight would be 10 and is raised to 52.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			//segments group: show complete grid
			int segmentsOffsetY = grpSegments.Location.Y + (int)segmentsGrid.Location.Y;
			int maxHeight = this.ClientSize.Height - segmentsOffsetY;
			if (maxHeight < MinGridHeight)
			{
				maxHeight = MinGridHeight;
			}

			this.grpSegments.Height = (int)segmentsGrid.Location.Y + maxHeight;
		}

		#region Component Designer generated code

		/// <summary>
		/// Builds the layout. The three text columns of segmentsGridView get custom sort mode,
		/// which routes sorting to SegmentsGridView_CustomColumnSort. segmentsGrid uses
		/// tooltipControllerColStatus, and the camInfoGrid rows bind to view model properties by
		/// FieldName.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraStatusControl));
			this.repMemoReadonly = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.grpSegments = new DevExpress.XtraEditors.GroupControl();
			this.segmentsGrid = new DevExpress.XtraGrid.GridControl();
			this.segmentsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colFiles = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colStartTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colEndTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.tooltipControllerColStatus = new DevExpress.Utils.ToolTipController(this.components);
			this.panelVideoInfoTop = new DevExpress.XtraEditors.PanelControl();
			this.segmentsBar = new qualelia.CaptureCAM.Controls.General.StackedBarsControl();
			this.panelSegmentsInfo = new DevExpress.XtraEditors.PanelControl();
			this.lblSegments = new DevExpress.XtraEditors.LabelControl();
			this.lblSegmentsCaption = new DevExpress.XtraEditors.LabelControl();
			this.grpInfo = new DevExpress.XtraEditors.GroupControl();
			this.camInfoGrid = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			this.repMemoryCamPropGrid = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.rowName = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.rowStatus = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.rowContRec = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.rowProtRec = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.RowVideoTriggers = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.rowMainStream = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.rowAlt1Stream = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.rowAlt2Stream = new DevExpress.XtraVerticalGrid.Rows.PGridEditorRow();
			this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
			((System.ComponentModel.ISupportInitialize)(this.repMemoReadonly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSegments)).BeginInit();
			this.grpSegments.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.segmentsGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.segmentsGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelVideoInfoTop)).BeginInit();
			this.panelVideoInfoTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelSegmentsInfo)).BeginInit();
			this.panelSegmentsInfo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grpInfo)).BeginInit();
			this.grpInfo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.camInfoGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repMemoryCamPropGrid)).BeginInit();
			this.xtraScrollableControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// repMemoReadonly
			// 
			this.repMemoReadonly.Appearance.Options.UseTextOptions = true;
			this.repMemoReadonly.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.repMemoReadonly.Name = "repMemoReadonly";
			this.repMemoReadonly.ReadOnly = true;
			// 
			// grpSegments
			// 
			this.grpSegments.Controls.Add(this.segmentsGrid);
			this.grpSegments.Controls.Add(this.panelVideoInfoTop);
			resources.ApplyResources(this.grpSegments, "grpSegments");
			this.grpSegments.Name = "grpSegments";
			// 
			// segmentsGrid
			// 
			resources.ApplyResources(this.segmentsGrid, "segmentsGrid");
			this.segmentsGrid.MainView = this.segmentsGridView;
			this.segmentsGrid.Name = "segmentsGrid";
			this.segmentsGrid.ToolTipController = this.tooltipControllerColStatus;
			this.segmentsGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.segmentsGridView});
			// 
			// segmentsGridView
			// 
			this.segmentsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this.colStatus,
			this.colFiles,
			this.colStartTime,
			this.colEndTime});
			this.segmentsGridView.GridControl = this.segmentsGrid;
			this.segmentsGridView.Name = "segmentsGridView";
			this.segmentsGridView.OptionsBehavior.Editable = false;
			this.segmentsGridView.OptionsBehavior.ReadOnly = true;
			this.segmentsGridView.OptionsView.RowAutoHeight = true;
			this.segmentsGridView.OptionsView.ShowDetailButtons = false;
			this.segmentsGridView.OptionsView.ShowGroupPanel = false;
			this.segmentsGridView.OptionsView.ShowIndicator = false;
			this.segmentsGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.segmentsGridView_CustomDrawCell);
			this.segmentsGridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.SegmentsGridView_CustomColumnSort);
			// 
			// colStatus
			// 
			this.colStatus.AppearanceCell.BackColor = ((System.Drawing.Color)(resources.GetObject("colStatus.AppearanceCell.BackColor")));
			this.colStatus.AppearanceCell.Options.UseBackColor = true;
			this.colStatus.Name = "colStatus";
			this.colStatus.UnboundType = DevExpress.Data.UnboundColumnType.Object;
			resources.ApplyResources(this.colStatus, "colStatus");
			// 
			// colFiles
			// 
			this.colFiles.AppearanceCell.Options.UseTextOptions = true;
			this.colFiles.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			resources.ApplyResources(this.colFiles, "colFiles");
			this.colFiles.ColumnEdit = this.repMemoReadonly;
			this.colFiles.FieldName = "Files";
			this.colFiles.Name = "colFiles";
			this.colFiles.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// colStartTime
			// 
			resources.ApplyResources(this.colStartTime, "colStartTime");
			this.colStartTime.FieldName = "StartTimeText";
			this.colStartTime.Name = "colStartTime";
			this.colStartTime.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// colEndTime
			// 
			resources.ApplyResources(this.colEndTime, "colEndTime");
			this.colEndTime.FieldName = "EndTimeText";
			this.colEndTime.Name = "colEndTime";
			this.colEndTime.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// tooltipControllerColStatus
			// 
			this.tooltipControllerColStatus.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.tooltipControllerColStatus_GetActiveObjectInfo);
			// 
			// panelVideoInfoTop
			// 
			this.panelVideoInfoTop.Controls.Add(this.segmentsBar);
			this.panelVideoInfoTop.Controls.Add(this.panelSegmentsInfo);
			resources.ApplyResources(this.panelVideoInfoTop, "panelVideoInfoTop");
			this.panelVideoInfoTop.Name = "panelVideoInfoTop";
			// 
			// segmentsBar
			// 
			this.segmentsBar.AnnotationLabelKind = qualelia.CaptureCAM.Controls.General.AnnotationToLabelKind.BestFit;
			this.segmentsBar.DataSource = null;
			resources.ApplyResources(this.segmentsBar, "segmentsBar");
			this.segmentsBar.LabelPosition = qualelia.CaptureCAM.Controls.General.LabelPosition.BelowBar;
			this.segmentsBar.MinValuePct = 0D;
			this.segmentsBar.Name = "segmentsBar";
			this.segmentsBar.ReadOnly = false;
			this.segmentsBar.RetainingValueFormat = "";
			this.segmentsBar.ShowRetainingValue = false;
			this.segmentsBar.Sum = 0D;
			this.segmentsBar.UseBarColorForLabel = true;
			this.segmentsBar.ValueFormat = "";
			// 
			// panelSegmentsInfo
			// 
			resources.ApplyResources(this.panelSegmentsInfo, "panelSegmentsInfo");
			this.panelSegmentsInfo.Controls.Add(this.lblSegments);
			this.panelSegmentsInfo.Controls.Add(this.lblSegmentsCaption);
			this.panelSegmentsInfo.Name = "panelSegmentsInfo";
			// 
			// lblSegments
			// 
			resources.ApplyResources(this.lblSegments, "lblSegments");
			this.lblSegments.Name = "lblSegments";
			// 
			// lblSegmentsCaption
			// 
			resources.ApplyResources(this.lblSegmentsCaption, "lblSegmentsCaption");
			this.lblSegmentsCaption.Name = "lblSegmentsCaption";
			// 
			// grpInfo
			// 
			this.grpInfo.Controls.Add(this.camInfoGrid);
			resources.ApplyResources(this.grpInfo, "grpInfo");
			this.grpInfo.Name = "grpInfo";
			// 
			// camInfoGrid
			// 
			this.camInfoGrid.Cursor = System.Windows.Forms.Cursors.SizeNS;
			resources.ApplyResources(this.camInfoGrid, "camInfoGrid");
			this.camInfoGrid.Name = "camInfoGrid";
			this.camInfoGrid.OptionsBehavior.Editable = false;
			this.camInfoGrid.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
			this.camInfoGrid.OptionsSelectionAndFocus.EnableAppearanceFocusedRow = false;
			this.camInfoGrid.OptionsView.ShowButtons = false;
			this.camInfoGrid.OptionsView.ShowFocusedFrame = false;
			this.camInfoGrid.OptionsView.ShowRootCategories = false;
			this.camInfoGrid.OptionsView.ShowVertLines = false;
			this.camInfoGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
			this.repMemoryCamPropGrid});
			this.camInfoGrid.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
			this.rowName,
			this.rowStatus,
			this.rowContRec,
			this.rowProtRec,
			this.RowVideoTriggers,
			this.rowMainStream,
			this.rowAlt1Stream,
			this.rowAlt2Stream});
			this.camInfoGrid.CustomDrawRowValueCell += new DevExpress.XtraVerticalGrid.Events.CustomDrawRowValueCellEventHandler(this.camInfoGrid_CustomDrawRowValueCell);
			this.camInfoGrid.Resize += new System.EventHandler(this.camInfoGrid_Resize);
			// 
			// repMemoryCamPropGrid
			// 
			this.repMemoryCamPropGrid.Name = "repMemoryCamPropGrid";
			// 
			// rowName
			// 
			resources.ApplyResources(this.rowName, "rowName");
			this.rowName.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowName.IsChildRowsLoaded = true;
			this.rowName.Name = "rowName";
			this.rowName.Properties.Caption = resources.GetString("rowName.Properties.Caption");
			this.rowName.Properties.FieldName = "Name";
			this.rowName.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowName.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// rowStatus
			// 
			this.rowStatus.Appearance.Options.UseTextOptions = true;
			this.rowStatus.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			resources.ApplyResources(this.rowStatus, "rowStatus");
			this.rowStatus.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowStatus.Name = "rowStatus";
			this.rowStatus.Properties.Caption = resources.GetString("rowStatus.Properties.Caption");
			this.rowStatus.Properties.FieldName = "StatusTextSummary";
			this.rowStatus.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowStatus.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// rowContRec
			// 
			this.rowContRec.Appearance.Options.UseTextOptions = true;
			this.rowContRec.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			resources.ApplyResources(this.rowContRec, "rowContRec");
			this.rowContRec.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowContRec.Name = "rowContRec";
			this.rowContRec.Properties.Caption = resources.GetString("rowContRec.Properties.Caption");
			this.rowContRec.Properties.FieldName = "ContinuousText";
			this.rowContRec.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowContRec.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// rowProtRec
			// 
			this.rowProtRec.Appearance.Options.UseTextOptions = true;
			this.rowProtRec.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			resources.ApplyResources(this.rowProtRec, "rowProtRec");
			this.rowProtRec.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowProtRec.Name = "rowProtRec";
			this.rowProtRec.Properties.Caption = resources.GetString("rowProtRec.Properties.Caption");
			this.rowProtRec.Properties.FieldName = "ProtectedText";
			this.rowProtRec.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowProtRec.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// RowVideoTriggers
			// 
			resources.ApplyResources(this.RowVideoTriggers, "RowVideoTriggers");
			this.RowVideoTriggers.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.RowVideoTriggers.Name = "RowVideoTriggers";
			this.RowVideoTriggers.Properties.Caption = resources.GetString("RowVideoTriggers.Properties.Caption");
			this.RowVideoTriggers.Properties.FieldName = "VideoSequences";
			this.RowVideoTriggers.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.RowVideoTriggers.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// rowMainStream
			// 
			resources.ApplyResources(this.rowMainStream, "rowMainStream");
			this.rowMainStream.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowMainStream.Name = "rowMainStream";
			this.rowMainStream.Properties.Caption = resources.GetString("rowResolution.Properties.Caption");
			this.rowMainStream.Properties.FieldName = "MainStreamInfo";
			this.rowMainStream.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowMainStream.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// rowAlt1Stream
			// 
			resources.ApplyResources(this.rowAlt1Stream, "rowAlt1Stream");
			this.rowAlt1Stream.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowAlt1Stream.Name = "rowAlt1Stream";
			this.rowAlt1Stream.Properties.Caption = resources.GetString("rowFps.Properties.Caption");
			this.rowAlt1Stream.Properties.FieldName = "Alt1StreamInfo";
			this.rowAlt1Stream.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowAlt1Stream.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// rowAlt2Stream
			// 
			resources.ApplyResources(this.rowAlt2Stream, "rowAlt2Stream");
			this.rowAlt2Stream.InternalFixed = DevExpress.XtraVerticalGrid.Rows.FixedStyle.Top;
			this.rowAlt2Stream.Name = "rowAlt2Stream";
			this.rowAlt2Stream.Properties.Caption = resources.GetString("rowBitrate.Properties.Caption");
			this.rowAlt2Stream.Properties.FieldName = "Alt2StreamInfo";
			this.rowAlt2Stream.Properties.Padding = new System.Windows.Forms.Padding(0);
			this.rowAlt2Stream.Properties.RowEdit = this.repMemoryCamPropGrid;
			// 
			// xtraScrollableControl1
			// 
			this.xtraScrollableControl1.Controls.Add(this.grpSegments);
			this.xtraScrollableControl1.Controls.Add(this.grpInfo);
			resources.ApplyResources(this.xtraScrollableControl1, "xtraScrollableControl1");
			this.xtraScrollableControl1.Name = "xtraScrollableControl1";
			// 
			// CameraStatusControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xtraScrollableControl1);
			this.Name = "CameraStatusControl";
			((System.ComponentModel.ISupportInitialize)(this.repMemoReadonly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSegments)).EndInit();
			this.grpSegments.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.segmentsGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.segmentsGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelVideoInfoTop)).EndInit();
			this.panelVideoInfoTop.ResumeLayout(false);
			this.panelVideoInfoTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelSegmentsInfo)).EndInit();
			this.panelSegmentsInfo.ResumeLayout(false);
			this.panelSegmentsInfo.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.grpInfo)).EndInit();
			this.grpInfo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.camInfoGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repMemoryCamPropGrid)).EndInit();
			this.xtraScrollableControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
