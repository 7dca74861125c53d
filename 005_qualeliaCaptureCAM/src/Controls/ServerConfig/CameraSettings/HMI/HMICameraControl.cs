/*
 * A WinForms control that binds an HMISource view model to editors for the host address, port and
 * camera name, a grid of discovered devices, video settings (frame rate, GOP, quality) and a
 * capture area given as a monitor number or a screen region. The constructor stores the view
 * model, builds the designer controls, sets up the track bar and bindings, then applies the
 * camera-selected state. Once a window handle exists the control registers with the view model,
 * and Dispose unregisters it. The capture area editors are built lazily by
 * SetSelectedMonitorControls or SetRegionMonitorControls, each of which first runs
 * ClearMonitorControls. A region picked in HMIPreview is written to the view model and then copied
 * back into the region spin edits.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.HMI;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using Padding = DevExpress.XtraLayout.Utils.Padding;

#endregion

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.HMI
{
    [Obfuscation]
    public partial class HMICameraControl : BaseQualeliaDxControl, IWizardBinder, IEditable
    {
        #region Static resources

        /// <summary>
        /// The quality range runs from 0 to 5 inclusive, which is six steps, one for each entry of
        /// _qualityLabels, so a quality value is also an index into that array.
        /// </summary>
        private static int[] _minmaxQuality = new int[] {0, 5};
        private static string[] _qualityLabels = new string[] {
            Resources.CameraConfiguration_HMI_Quality_Lowest,
            Resources.CameraConfiguration_HMI_Quality_Low,
            Resources.CameraConfiguration_HMI_Quality_Average,
            Resources.CameraConfiguration_HMI_Quality_Good,
            Resources.CameraConfiguration_HMI_Quality_High,
            Resources.CameraConfiguration_HMI_Quality_Lossless
        };

		#endregion Static resources

		#region Member variables

		#region ViewModels
		/// <summary>
		/// Every binding and handler targets this view model. The constructor assigns it before any
		/// control is built, so nothing else in the class checks it for null.
		/// </summary>
		private HMISource config;
		#endregion ViewModels

		#region Other
		/// <summary>
		/// Created on the first click of the region button and reused after that. Dispose removes
		/// its handler and disposes it, because it is not a child of this control.
		/// </summary>
		private HMIPreview preview;       
        #endregion Other

        #region Camera selected changed

        /// <summary>
        /// Starts false, so the constructor's call to SetCameraSelectedChanged collapses and
        /// disables the settings groups until the bound view model reports a selection.
        /// </summary>
        private bool _cameraIsSelected;
        /// <summary>
        /// The same name is used for this control's property, for the view model's property and for
        /// AllowNextPropName. Renaming it on either side breaks the binding and the wizard check.
        /// </summary>
        public const string CameraIsSelectedPropName = "CameraIsSelected";

        #endregion Camera selected changed

        #region Capture Area Monitor/Region

        /// <summary>
        /// Created on the first call to SetSelectedMonitorControls and reused afterwards. It is
        /// disposed explicitly because ClearMonitorControls can leave it with no parent.
        /// </summary>
        private SpinEdit seMonitor;

        /// <summary>
        /// The four region editors are created together on the first SetRegionMonitorControls.
        /// UpdateSpinEdits dereferences them, and it is reached only after that first call.
        /// </summary>
        private SpinEdit seRegionX;
        private SpinEdit seRegionY;
        private SpinEdit seRegionWidth;
        private SpinEdit seRegionHeight;

        /// <summary>
        /// A null lcgLocation means the region layout has not been built yet.
        /// </summary>
        private LayoutControlGroup lcgLocation;
        private LayoutControlGroup lcgSize;

        private SimpleButton btnRegionMonitor;

		#endregion Capture Area Monitor/Region

		#endregion Member variables

        #region Constructors

		public HMICameraControl(HMISource hmiConfig)
            : base()
        {
            // Checked before anything else because InitBindings and every handler dereference
            // config.
            if (hmiConfig == null)
            {
                throw new Exception("Unreferenced HMISource passed");
            }
			this.config = hmiConfig;
            // The designer controls must exist before InitTrackBar and InitBindings touch them,
            // and the selection state is applied last so it acts on fully bound controls.
            InitializeComponent();
			InitTrackBar();
            InitBindings();
            SetCameraSelectedChanged();
		}

		#endregion Constructors

		#region Initialization

		private void InitTrackBar()
        {
			// Only the two ends get labels: the lowest-quality text at 0 and the lossless text at
			// 5. The middle positions show no text.
			tbQuality.Properties.Labels.AddRange(new[]
            {
                new TrackBarLabel(QualityLabels[0], 0, true),
                new TrackBarLabel(QualityLabels[5], 5, true),
            });
            // Sets the range from the shared static bounds rather than the designer values, so the
            // track bar and MinMaxQuality stay the same.
            tbQuality.Properties.Minimum = MinMaxQuality[0];
            tbQuality.Properties.Maximum = MinMaxQuality[1];
        }

		private void InitBindings()
        {
			layoutVideoSettings.UseLocalBindingContext = true;
			layoutAddress.UseLocalBindingContext = true;
			layoutDiscoverButtons.UseLocalBindingContext = true;
            layoutCaptureSettings.UseLocalBindingContext = true;
            lcCaptureArea.UseLocalBindingContext = true;

			// Read-only displays use DataSourceUpdateMode.Never, so they only follow config. The
			// editors below use OnPropertyChanged, so each change is written back at once.
			layoutControlItemProgressDiscovery.DataBindings.Add("ContentVisible", config, "IsDicovering", false, DataSourceUpdateMode.Never);

			btnDiscover.DataBindings.Add("Enabled", config, "CanDiscover", false, DataSourceUpdateMode.Never);
			btnConnect.DataBindings.Add("Enabled", config, "CanSearchHmiOnServer", false, DataSourceUpdateMode.Never);
			btnCancel.DataBindings.Add("Enabled", config, "IsDicovering", false, DataSourceUpdateMode.Never);

			tbHost.DataBindings.Add("Text", config, "HostAddress", false, DataSourceUpdateMode.OnPropertyChanged);
			sePort.DataBindings.Add("Text", config, "PortNr", false, DataSourceUpdateMode.OnPropertyChanged);
			tbCamName.DataBindings.Add("Text", config, "CameraName", false, DataSourceUpdateMode.OnPropertyChanged);

			progressHmiDiscoveryLoading.DataBindings.Add("Description", config, "ProgressText", false, DataSourceUpdateMode.Never);

			seFrameRate.DataBindings.Add("Value", config, "FrameRate", false, DataSourceUpdateMode.OnPropertyChanged);
			seGOP.DataBindings.Add("Value", config, "GopSize", false, DataSourceUpdateMode.OnPropertyChanged);
			tbQuality.DataBindings.Add("Value", config, "Quality", false, DataSourceUpdateMode.OnPropertyChanged);
			// Formatting is enabled so the numeric Quality value can become label text. The track
			// bar and this label follow the same property.
			lblQuality.DataBindings.Add("Text", config, "Quality", true, DataSourceUpdateMode.Never);

			lblErrorFeedback.DataBindings.Add("Text", config, "ErrorMsg", false, DataSourceUpdateMode.Never);

			// Binds this control's own CameraIsSelected property to the view model, so a selection
			// change in config runs SetCameraSelectedChanged through the setter.
			DataBindings.Add(CameraIsSelectedPropName, config, CameraIsSelectedPropName, false, DataSourceUpdateMode.Never);
            
			lblCaptureBitDepth.DataBindings.Add("Text", config, "BitDepthText", false, DataSourceUpdateMode.Never);

			// The lookup lists HMISource.CaptureAreas with a single Description column, and its
			// EditValue is the selected area object itself.
			cbCaptureArea.Properties.DataSource = HMISource.CaptureAreas;
			cbCaptureArea.Properties.DisplayMember = "Description";
            cbCaptureArea.Properties.Columns.Clear();
            cbCaptureArea.Properties.Columns.Add(new LookUpColumnInfo("Description"));
			cbCaptureArea.DataBindings.Add("EditValue", config, "SelectedCaptureArea", false, DataSourceUpdateMode.OnPropertyChanged);
            

            // Hands these editors to the view model for edit-mode handling. The editors created
            // later are registered the same way when they are built.
            config.BindEditMode(tbCamName, tbHost, tbQuality, seFrameRate, sePort, seGOP, cbCaptureArea);
		}

		/// <summary>
		/// Not called by the constructor, so the grid stays empty until a caller invokes this. The
		/// designer columns read CameraName, SourceHost, SourceIP, DataPort, Version and Status
		/// from each item.
		/// </summary>
		public void InitGridBinding()
        {
            gridHmiDevices.DataSource = config.DesktopInfoes;
        }

        #endregion Initialization

        #region Overrides

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Registration waits for a window handle, which SafeInvoke and BeginInvoke in this
            // class need in order to run work on the UI thread.
            config.AttachControl(this);
            config.UpdateSelectedCaptureArea();
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches first so the view model stops calling into this control while its child
                // controls are being disposed.
                config.DetachControl();
                
                // Clear databindings
                if (seMonitor != null)
                {
                    // The dynamic editors are not in components and may have been detached from
                    // the panel, so they are unbound and disposed here.
                    seMonitor.DataBindings.Clear();
                    seMonitor.Dispose();
                }
                if (btnRegionMonitor != null)
                {
                    btnRegionMonitor.Click -= btnRegionMonitor_ButtonClick;
                    btnRegionMonitor.Dispose();
                }
                
                if (preview != null)
                {
                    // The handler is removed before disposal so a late region event cannot reach
                    // this disposed control.
                    preview.SelectedRegionChanged -= OnSelectionRegionChanged;
                    preview.Dispose();
                }
                
                if (components != null) { components.Dispose(); }
            }
            base.Dispose(disposing);
        }
		#endregion Overrides

		#region Event Handling

		#region Discovery panel event handling

		private void btnDiscover_Click(object sender, EventArgs e)
		{
			config.StartDiscovery();
		}

        private void btnCancel_Click(object sender, EventArgs e)
        {
            config.StopDiscovery();
		}

        #endregion Discovery panel event handling

        #region Grid event handling

        private void gridHmiDevices_MouseUp(object sender, MouseEventArgs e)
        {
			// Outside edit mode, or when the configuration is read-only, clicks leave the
			// selection unchanged.
			if (!config.CamConfigVm.ServerConfigVm.IsEditMode || ReadOnly) { return; }
			GridHitInfo hit = gridViewHmiDevices.CalcHitInfo(e.Location);
            if (hit != null && hit.IsValid)
            {
                // Only clicks on a data row select a camera. Group rows have negative handles, and
                // clicks on headers or empty space are ignored.
                if (hit.InRow && (hit.RowHandle >= 0))
                {
					Util.Locker locker = null;
					try
					{
						// If the device list cannot be locked, the click is dropped with no retry.
						// The finally block releases the lock even if SelectCamera throws.
						if (!config.LockBindingList(out locker)) { return; }

						// The view row handle is converted to a list index, so a sorted or
						// filtered grid still selects the right item. For example, visible row 0
						// may be list item 3 after sorting.
						int  selIndex = gridViewHmiDevices.GetDataSourceRowIndex(hit.RowHandle);
						config.SelectCamera(selIndex);
					}
					finally
					{
						if (locker != null) { locker.Dispose(); }
					}
				}
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
			// Connecting to a host only needs edit mode; unlike the grid click, ReadOnly is not
			// checked here.
			if (!config.CamConfigVm.ServerConfigVm.IsEditMode) { return; }
			config.DiscoverCamerasOnHost();
        }

		/// <summary>
		/// Function to set the visibility of the focus selection rectangle and the highlight for the focused row.
		/// </summary>
		/// <param name="bVisible">Flag to set the appearance of the boundary of the selected cell.</param>
		private void SetFocussedRowVisibility(bool bVisible)
		{
			// When hidden, neither the focus rectangle nor the row highlight is drawn, so no row
			// appears selected while no camera is selected.
			gridViewHmiDevices.FocusRectStyle = bVisible
				? DrawFocusRectStyle.CellFocus
				: DrawFocusRectStyle.None;
			gridViewHmiDevices.OptionsSelection.EnableAppearanceFocusedRow = bVisible;
			if (bVisible)
			{
				int index = config.GetSelectedIndex();
				// Focus moves only for an index inside the current row count. An index of -1 or a
				// stale index leaves the focus where it is.
				if (index >= 0 && index < gridViewHmiDevices.RowCount)
				{
					gridViewHmiDevices.FocusedRowHandle = index;
				}
			}
		}
		#endregion Grid event handling
		#endregion Event Handling

		#region Passed through properties of ViewModel

		#region Child environment

		/// <summary>
		/// Flag to indicate if a subordinate to this control is selected in the grid.
		/// </summary>
		/// <remarks>
		/// The DataBinding names cannot include periods 
		/// (i.e. 'method invoke' not possible in databindings)
		/// </remarks>
		public bool CameraIsSelected
		{
			get { return _cameraIsSelected; }
			set
			{
				// Only a real change reruns the UI update, so repeated pushes of the same value do
				// nothing.
				if (_cameraIsSelected != value)
				{
					_cameraIsSelected = value;
					SetCameraSelectedChanged();
				}
			}
		}

		/// <summary>
		/// Enable and expand the settings groups when a camera is selected, otherwise collapse and disable them.
		/// </summary>
		private void SetCameraSelectedChanged()
		{
			if (!_cameraIsSelected)
			{
				groupVideoSettings.Expanded = false;
				groupCaptureSettings.Expanded = false;
				groupVideoSettings.Enabled = false;
				groupCaptureSettings.Enabled = false;
				// Focus resets to the first row while its highlight is turned off.
				gridViewHmiDevices.FocusedRowHandle = 0;
				SetFocussedRowVisibility(false);
			}
			else
			{
				groupVideoSettings.Enabled = true;
				groupCaptureSettings.Enabled = true;
				groupVideoSettings.Expanded = true;
				groupCaptureSettings.Expanded = true;
				SetFocussedRowVisibility(true);
			}
		}

		#endregion Child environment

		#region Video Tab

		public SpinEdit FrameRateEditor { get { return seFrameRate; } }
		public SpinEdit GopSizeEditor { get { return seGOP; } }

		#endregion Video Tab

		#region Capture Tab

		public static int[] MinMaxQuality { get { return _minmaxQuality; } }
		public static string[] QualityLabels { get { return _qualityLabels; } }

		/// <summary>
		/// Make the Monitor controls visible and add to the panel
		/// </summary>
		public void SetSelectedMonitorControls()
		{
			bool invoked;
			// When SafeInvoke reports that it forwarded the call to another thread, this call
			// returns and the forwarded call does the work.
			this.SafeInvoke((Action)SetSelectedMonitorControls, out invoked);
			if (invoked)
			{
				return;
			}

			// Monitor mode and region mode exclude each other, so the panel is emptied and all
			// region items are hidden first.
			ClearMonitorControls();

			if (seMonitor == null)
			{
				seMonitor = new SpinEdit();
				seMonitor.Name = "seMonitor";
				seMonitor.Properties.Appearance.Options.UseTextOptions = true;
				seMonitor.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
				seMonitor.Properties.IsFloatValue = false;
				seMonitor.Properties.Mask.EditMask = "N00";
				seMonitor.Properties.Mask.UseMaskAsDisplayFormat = true;
				// The monitor number is limited to 1 through 25 and starts at 1 before the binding
				// supplies the configured value.
				seMonitor.Properties.MaxValue = 25;
				seMonitor.Properties.MinValue = 1;
				seMonitor.EditValue = 1;
				seMonitor.Location = new Point(0, 0);
				seMonitor.Size = new Size(75, 20);
				seMonitor.DataBindings.Add("Value", config, "SelectedCaptureMonitor", false, DataSourceUpdateMode.OnPropertyChanged);

                config.BindEditMode(seMonitor);
			}
			panelCaptureArea.Controls.Add(seMonitor);
			seMonitor.Parent = panelCaptureArea;
		}

		public void SetRegionMonitorControls()
		{
			bool invoked;
			this.SafeInvoke((Action)SetRegionMonitorControls, out invoked);
			if (invoked)
			{
				return;
			}

			ClearMonitorControls();

			if (btnRegionMonitor == null)
			{
				btnRegionMonitor = new SimpleButton();
				// This name differs from the field name, so any lookup by name must use this
				// string.
				btnRegionMonitor.Name = "beRegionMonitor";
				btnRegionMonitor.Text = Resources.CameraConfiguration_HMI_CaptureArea_RegionSelect;
				btnRegionMonitor.AutoSize = true;
				btnRegionMonitor.Click += btnRegionMonitor_ButtonClick;
				btnRegionMonitor.DataBindings.Add("Enabled", config, "ReadOnly", true, DataSourceUpdateMode.Never);
			}
			// The region layout is built only once; later calls just show the existing groups
			// again.
			if (lcgLocation == null)
			{
				lcgLocation = lcCaptureArea.AddGroup();
				lcgSize = lcCaptureArea.AddGroup();

				lcgLocation.GroupBordersVisible = false;
				lcgSize.GroupBordersVisible = false;

				lcgLocation.DefaultLayoutType = LayoutType.Horizontal;
				lcgSize.DefaultLayoutType = LayoutType.Horizontal;

				lcgLocation.Spacing = new Padding(0);
				lcgSize.Spacing = new Padding(0);

				#region Location group

				#region X
				LayoutControlItem aLCI = lcgLocation.AddItem();
				LabelControl lblRegionX = new LabelControl();
				lblRegionX.Name = "lblRegionX";
				lblRegionX.Text = Resources.CameraConfiguration_HMI_CaptureArea_RegionX;
				aLCI.Control = lblRegionX;
				aLCI.TextVisible = false;

				aLCI = lcgLocation.AddItem();
				seRegionX = new SpinEdit();
				seRegionX.Name = "seRegionX";
				seRegionX.Properties.IsFloatValue = false;
				seRegionX.Width = 50;
				seRegionX.MaximumSize = new Size(50, seRegionX.Height);
				// Each region editor writes to the view model on every value change, including
				// changes made by UpdateSpinEdits.
				seRegionX.ValueChanged +=
					(o, e) => { config.SelectedCaptureRegionX = int.Parse(seRegionX.EditValue.ToString()); };
				aLCI.Control = seRegionX;
				aLCI.TextVisible = false;
				#endregion  X

				#region Y
				aLCI = lcgLocation.AddItem();
				LabelControl lblRegionY = new LabelControl();
				lblRegionY.Name = "lblRegionY";
				lblRegionY.Text = Resources.CameraConfiguration_HMI_CaptureArea_RegionY;
				aLCI.Control = lblRegionY;
				aLCI.TextVisible = false;

				aLCI = lcgLocation.AddItem();
				seRegionY = new SpinEdit();
				seRegionY.Name = "seRegionY";
				seRegionY.Properties.IsFloatValue = false;
				seRegionY.Width = 50;
				seRegionY.MaximumSize = new Size(50, seRegionY.Height);
				seRegionY.ValueChanged +=
					(o, e) => { config.SelectedCaptureRegionY = int.Parse(seRegionY.EditValue.ToString()); };
				aLCI.Control = seRegionY;
				aLCI.TextVisible = false;
				#endregion Y

				#endregion Location group

				#region Size group
				#region Width
				aLCI = lcgSize.AddItem();
				LabelControl lblRegionWidth = new LabelControl();
				lblRegionWidth.Name = "lblRegionWidth";
				lblRegionWidth.Text = Resources.CameraConfiguration_HMI_CaptureArea_RegionWidth;
				aLCI.Control = lblRegionWidth;
				aLCI.TextVisible = false;

				aLCI = lcgSize.AddItem();
				seRegionWidth = new SpinEdit();
				seRegionWidth.Name = "seRegionWidth";

				seRegionWidth.Properties.IsFloatValue = false;
				seRegionWidth.Width = 50;
				seRegionWidth.MaximumSize = new Size(50, seRegionWidth.Height);
				// Width and height are limited only to zero or more; X and Y keep the SpinEdit
				// default limits.
				seRegionWidth.Properties.MinValue = decimal.Zero;
				seRegionWidth.Properties.MaxValue = decimal.MaxValue;
				seRegionWidth.ValueChanged += delegate { config.SelectedCaptureRegionWidth = int.Parse(seRegionWidth.EditValue.ToString()); };

				aLCI.Control = seRegionWidth;
				aLCI.TextVisible = false;
				#endregion Width

				#region Height
				aLCI = lcgSize.AddItem();
				LabelControl lblRegionHeight = new LabelControl();
				lblRegionHeight.Name = "lblRegionHeight";
				lblRegionHeight.Text = Resources.CameraConfiguration_HMI_CaptureArea_RegionHeight;
				aLCI.Control = lblRegionHeight;
				aLCI.TextVisible = false;

				aLCI = lcgSize.AddItem();
				seRegionHeight = new SpinEdit();
				seRegionHeight.Name = "seRegionHeight";
				seRegionHeight.Properties.IsFloatValue = false;
				seRegionHeight.Width = 50;
				seRegionHeight.MaximumSize = new Size(50, seRegionHeight.Height);
				seRegionHeight.Properties.MinValue = decimal.Zero;
				seRegionHeight.Properties.MaxValue = decimal.MaxValue;
				seRegionHeight.ValueChanged +=
					(o, e) => { config.SelectedCaptureRegionHeight = int.Parse(seRegionHeight.EditValue.ToString()); };
				aLCI.Control = seRegionHeight;
				aLCI.TextVisible = false;
				#endregion Height

				#endregion  Size group

				// All four labels take the widest label's width, so the editors line up across the
				// two rows. With widths 10, 10, 35 and 38, every label gets a minimum width of 38.
				var w = new[] {lblRegionX.Width, lblRegionY.Width, lblRegionWidth.Width, lblRegionHeight.Width}.Max();
				lblRegionX.MinimumSize = lblRegionY.MinimumSize =
					lblRegionWidth.MinimumSize = lblRegionHeight.MinimumSize = new Size(w, lblRegionX.Height);

				config.BindEditMode(seRegionX, seRegionY, seRegionHeight, seRegionWidth);
			}
			panelCaptureArea.Controls.Add(btnRegionMonitor);
			btnRegionMonitor.Parent = panelCaptureArea;
			// Shows again the groups that ClearMonitorControls hid.
			lcgLocation.Visibility = LayoutVisibility.Always;
			lcgSize.Visibility = LayoutVisibility.Always;
			lcCaptureArea.Root.Padding = new Padding(0); //look and feel default is not good

			// Loads the current region from config so the editors are up to date after a mode
			// switch.
			UpdateSpinEdits();
		}

		public void ClearMonitorControls()
		{
			bool invoked;
			this.SafeInvoke((Action)ClearMonitorControls, out invoked);
			if (invoked)
			{
				return;
			}
			// Controls.Clear removes the editors without disposing them; the fields keep them for
			// reuse.
			panelCaptureArea.Controls.Clear();
			// The item list is copied before the loop runs.
			foreach (var lci in lcCaptureArea.Root.Items.ToList())
			{
				lci.Visibility = LayoutVisibility.Never;
			}
			if (seMonitor != null)
			{
				seMonitor.Parent = null;
			}
			if (btnRegionMonitor != null)
			{
				btnRegionMonitor.Parent = null;
			}
		}

		private void btnRegionMonitor_ButtonClick(object sender, EventArgs e)
		{
			try
			{
				if (preview == null)
				{
					preview = new HMIPreview();
					preview.UpdateImage(Resources.CameraConfiguration_HMIPreview_NotConnected);
					preview.SelectedRegionChanged += OnSelectionRegionChanged;
				}

				DesktopInfo desktopResult;
				var screenshot = config.GetScreenShotOnCurrentSelection(out desktopResult);

				// If either the screenshot or the desktop info is missing, the preview shows the
				// not-connected image, and region selection still opens over it.
				if (screenshot == null || desktopResult == null)
				{
					preview.UpdateImage(Resources.CameraConfiguration_HMIPreview_NotConnected);
				}
				else
				{
					preview.UpdateImage(Image.FromStream(new MemoryStream(screenshot)), desktopResult.Monitors,
										desktopResult.VirtualScreen);
				}


				preview.StartFullscreenSelectRegion();
			}
			catch (Exception ex)
			{
				// Any failure here is shown in an error form instead of leaving the click handler.
				ex.HandleWithErrorForm(Resources.CameraConfiguration_HMI_RegionMonitorFailed,
									   "HMICameraControl beRegionMonitor_ButtonClick");
			}
		}

		private void OnSelectionRegionChanged(object sender, EventArgs e)
		{
			if (preview != null)
			{
				config.SelectedCaptureRegion = preview.SelectedRegion;
			}
			else
			{
				// With no preview the stored region is reset to Rectangle.Empty before the editors
				// are refreshed.
				config.SelectedCaptureRegion = Rectangle.Empty;
			}
				
			UpdateSpinEdits();
		}

		/// <summary>
		/// Update the region spin edits from the configuration
		/// </summary>
		private void UpdateSpinEdits()
		{
			if (InvokeRequired)
			{
				// BeginInvoke only queues the update, so a caller on another thread returns before
				// the editors change.
				BeginInvoke((Action)UpdateSpinEdits);
				return;
			}
			// Setting EditValue raises the ValueChanged handlers, which write the same values back
			// to config.
			seRegionX.EditValue = config.SelectedCaptureRegionX;
			seRegionY.EditValue = config.SelectedCaptureRegionY;
			seRegionWidth.EditValue = config.SelectedCaptureRegionWidth;
			seRegionHeight.EditValue = config.SelectedCaptureRegionHeight;
		}

		#endregion Capture Tab

		#region IWizardBinder
		
		/// <summary>
		/// Return the Configuration
		/// </summary>
		public object AllowNextSourceObject
		{
			get
			{
				// The wizard reads CameraIsSelected on this object to decide whether it may move
				// on.
				return config;
			}
		}

		/// <summary>
		/// Return the name of the property that indicates a selected camera
		/// </summary>
		public string AllowNextPropName
		{
			get
			{
				return CameraIsSelectedPropName;
			}
		}

      

        #endregion IWizardBinder

        public bool ReadOnly
        {
            // Read from the view model on every access. The grid click handler uses it to block
            // selection changes.
            get { return config.ConfigReadOnly; }
        }


		#endregion Passed through properties of ViewModel
	}
}
