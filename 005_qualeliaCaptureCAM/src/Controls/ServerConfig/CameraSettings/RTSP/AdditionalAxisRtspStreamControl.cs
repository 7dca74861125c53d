/*
 * A DevExpress user control lists stream profiles in a read-only grid and lets the user choose one
 * as the selected stream of an additional RTSP source configuration. It registers itself with that
 * configuration once its window handle exists and unregisters when disposed. SetProfiles binds the
 * list and focuses the configuration's current choice. A mouse-up on a row writes the chosen
 * profile back, and a label shows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP
{
	public class AdditionalAxisRtspStreamControl : BaseQualeliaDxControl, IEditable
	{
		private qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspAdditionalSource config;
		private StreamProfile selectedStream;
		/// <summary>
		/// The list last passed to SetProfiles; while it is null, clicks on the grid are ignored.
		/// </summary>
		private List<StreamProfile> data;

		private IContainer components;
		private DevExpress.XtraLayout.LayoutControl layoutAxis;
		private DevExpress.XtraLayout.LayoutControlGroup layoutGroupAxis;
		private DevExpress.XtraGrid.GridControl gridStreamProfiles;
		private DevExpress.XtraGrid.Views.Grid.GridView gridviewStreamProfiles;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private DevExpress.XtraGrid.Columns.GridColumn colName;
		private DevExpress.XtraGrid.Columns.GridColumn colResolution;
		private DevExpress.XtraGrid.Columns.GridColumn colGop;
		private DevExpress.XtraGrid.Columns.GridColumn colFps;
		private DevExpress.XtraGrid.Columns.GridColumn colCompression;
		private DevExpress.XtraGrid.Columns.GridColumn colCodec;
		private DevExpress.XtraGrid.Columns.GridColumn colDescr;
		private DevExpress.XtraEditors.LabelControl lblSelectedStream;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemSelectedStream;

		private Point prevMouseUpLocation = Point.Empty;

		public bool ReadOnly { get { return config.ConfigReadOnly; } }

		public AdditionalAxisRtspStreamControl(qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.RtspAdditionalSource source)
		{
			InitializeComponent();
			this.config = source;
			InitBinding();
		}

		/// <summary>
		/// Registration waits for the window handle because BeginInvoke in SetProfiles needs one.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			config.AttachAxisAdditionalStreamControl(this);
		}

		public void SetProfiles(List<StreamProfile> profiles)
		{
			try
			{
				// Off the UI thread, the call is queued to the UI thread and returns at once; the
				// queued call does the binding.
				if (InvokeRequired)
				{
					BeginInvoke(new Action<List<StreamProfile>>(SetProfiles), new object[] { profiles });
					return;
				}

				this.data = profiles;

				gridStreamProfiles.DataSource = profiles;
				gridviewStreamProfiles.BestFitColumns();
				// SelectProfile gives a data-source index, which becomes a row handle, so index 2
				// focuses the third profile even when the grid is sorted.
				gridviewStreamProfiles.FocusedRowHandle = gridviewStreamProfiles.GetRowHandle(config.SelectProfile());
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown.
				Logging.HandleSilent(ex, "AdditionalAxisRtspStreamControl SetProfiles");
			}
		}

		private void InitBinding()
		{
			layoutAxis.UseLocalBindingContext = true;
			// Never means the label only reads SelectedStream and never writes it back.
			lblSelectedStream.DataBindings.Add("Text", config, "SelectedStream", true, DataSourceUpdateMode.Never);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				config.DetachAxisAdditionalStreamControl();

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void gridviewStreamProfiles_MouseUp(object sender, MouseEventArgs e)
		{
			// Clicks change nothing unless the server configuration is in edit mode and this
			// source is editable.
			if (!config.CameraVm.ServerConfigVm.IsEditMode || data == null || ReadOnly) return;

			prevMouseUpLocation = e.Location;
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = gridviewStreamProfiles.CalcHitInfo(e.Location);
			if (hi != null && hi.IsValid && hi.InRow && hi.RowHandle >= 0)
			{
				// The row handle is mapped back to a list index because sorting can change the
				// order shown; the bounds check guards against a stale list.
				int index = gridviewStreamProfiles.GetDataSourceRowIndex(hi.RowHandle);
				if (index >= 0 && data.Count > index)
				{
					selectedStream = data[index];
					config.SelectedStream = selectedStream;
				}
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AdditionalAxisRtspStreamControl));
			this.layoutAxis = new DevExpress.XtraLayout.LayoutControl();
			this.lblSelectedStream = new DevExpress.XtraEditors.LabelControl();
			this.gridStreamProfiles = new DevExpress.XtraGrid.GridControl();
			this.gridviewStreamProfiles = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colResolution = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colGop = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colFps = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCompression = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCodec = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDescr = new DevExpress.XtraGrid.Columns.GridColumn();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.layoutGroupAxis = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItemSelectedStream = new DevExpress.XtraLayout.LayoutControlItem();
			((ISupportInitialize)(this.layoutAxis)).BeginInit();
			this.layoutAxis.SuspendLayout();
			((ISupportInitialize)(this.gridStreamProfiles)).BeginInit();
			((ISupportInitialize)(this.gridviewStreamProfiles)).BeginInit();
			((ISupportInitialize)(this.layoutGroupAxis)).BeginInit();
			((ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			((ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((ISupportInitialize)(this.layoutControlItemSelectedStream)).BeginInit();
			this.SuspendLayout();
			// 
			// layoutAxis
			// 
			this.layoutAxis.AllowCustomization = false;
			this.layoutAxis.Controls.Add(this.lblSelectedStream);
			this.layoutAxis.Controls.Add(this.gridStreamProfiles);
			this.layoutAxis.Controls.Add(this.labelControl1);
			resources.ApplyResources(this.layoutAxis, "layoutAxis");
			this.layoutAxis.Name = "layoutAxis";
			this.layoutAxis.Root = this.layoutGroupAxis;
			// 
			// lblSelectedStream
			// 
			this.lblSelectedStream.Appearance.Font = ((Font)(resources.GetObject("lblSelectedStream.Appearance.Font")));
			this.lblSelectedStream.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.lblSelectedStream, "lblSelectedStream");
			this.lblSelectedStream.Name = "lblSelectedStream";
			this.lblSelectedStream.StyleController = this.layoutAxis;
			// 
			// gridStreamProfiles
			// 
			resources.ApplyResources(this.gridStreamProfiles, "gridStreamProfiles");
			this.gridStreamProfiles.MainView = this.gridviewStreamProfiles;
			this.gridStreamProfiles.Name = "gridStreamProfiles";
			this.gridStreamProfiles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gridviewStreamProfiles});
			// 
			// gridviewStreamProfiles
			// 
			this.gridviewStreamProfiles.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this.colName,
			this.colResolution,
			this.colGop,
			this.colFps,
			this.colCompression,
			this.colCodec,
			this.colDescr});
			this.gridviewStreamProfiles.GridControl = this.gridStreamProfiles;
			this.gridviewStreamProfiles.Name = "gridviewStreamProfiles";
			this.gridviewStreamProfiles.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
			this.gridviewStreamProfiles.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
			this.gridviewStreamProfiles.OptionsBehavior.Editable = false;
			this.gridviewStreamProfiles.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridviewStreamProfiles.OptionsSelection.UseIndicatorForSelection = false;
			this.gridviewStreamProfiles.OptionsView.ColumnAutoWidth = false;
			this.gridviewStreamProfiles.OptionsView.ShowGroupPanel = false;
			this.gridviewStreamProfiles.OptionsView.ShowIndicator = false;
			this.gridviewStreamProfiles.MouseUp += new MouseEventHandler(this.gridviewStreamProfiles_MouseUp);
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			// 
			// colResolution
			// 
			resources.ApplyResources(this.colResolution, "colResolution");
			this.colResolution.FieldName = "Resolution";
			this.colResolution.Name = "colResolution";
			// 
			// colGop
			// 
			resources.ApplyResources(this.colGop, "colGop");
			this.colGop.FieldName = "GOP";
			this.colGop.Name = "colGop";
			// 
			// colFps
			// 
			resources.ApplyResources(this.colFps, "colFps");
			this.colFps.FieldName = "Framerate";
			this.colFps.Name = "colFps";
			// 
			// colCompression
			// 
			resources.ApplyResources(this.colCompression, "colCompression");
			this.colCompression.FieldName = "Compression";
			this.colCompression.Name = "colCompression";
			// 
			// colCodec
			// 
			resources.ApplyResources(this.colCodec, "colCodec");
			this.colCodec.FieldName = "VideoCodec";
			this.colCodec.Name = "colCodec";
			// 
			// colDescr
			// 
			resources.ApplyResources(this.colDescr, "colDescr");
			this.colDescr.FieldName = "Description";
			this.colDescr.Name = "colDescr";
			// 
			// labelControl1
			// 
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.StyleController = this.layoutAxis;
			// 
			// layoutGroupAxis
			// 
			this.layoutGroupAxis.EnableIndentsWithoutBorders = DefaultBoolean.True;
			this.layoutGroupAxis.GroupBordersVisible = false;
			this.layoutGroupAxis.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.layoutControlItem1,
			this.layoutControlItem2,
			this.layoutControlItemSelectedStream});
			this.layoutGroupAxis.Location = new Point(0, 0);
			this.layoutGroupAxis.Name = "layoutGroupAxis";
			this.layoutGroupAxis.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.layoutGroupAxis.Size = new Size(455, 231);
			this.layoutGroupAxis.TextVisible = false;
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.labelControl1;
			this.layoutControlItem1.Location = new Point(0, 0);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new Size(115, 17);
			this.layoutControlItem1.TextSize = new Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.gridStreamProfiles;
			this.layoutControlItem2.Location = new Point(0, 17);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new Size(455, 214);
			this.layoutControlItem2.TextSize = new Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// layoutControlItemSelectedStream
			// 
			this.layoutControlItemSelectedStream.Control = this.lblSelectedStream;
			this.layoutControlItemSelectedStream.Location = new Point(115, 0);
			this.layoutControlItemSelectedStream.Name = "layoutControlItemSelectedStream";
			this.layoutControlItemSelectedStream.Size = new Size(340, 17);
			this.layoutControlItemSelectedStream.TextSize = new Size(0, 0);
			this.layoutControlItemSelectedStream.TextVisible = false;
			// 
			// AdditionalAxisRtspStreamControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.layoutAxis);
			this.Name = "AdditionalAxisRtspStreamControl";
			((ISupportInitialize)(this.layoutAxis)).EndInit();
			this.layoutAxis.ResumeLayout(false);
			((ISupportInitialize)(this.gridStreamProfiles)).EndInit();
			((ISupportInitialize)(this.gridviewStreamProfiles)).EndInit();
			((ISupportInitialize)(this.layoutGroupAxis)).EndInit();
			((ISupportInitialize)(this.layoutControlItem1)).EndInit();
			((ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((ISupportInitialize)(this.layoutControlItemSelectedStream)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
