/*
 * Shows a dialog for exporting recorded video from several cameras over one time range. The
 * constructor runs four steps in a fixed order: LoadExportData builds the
 * ExportCamControlDataCollection and its bindings, InitControls builds the date pickers and
 * storage controls, InitExportGrid binds the camera grid, and InitLayoutToGrid sizes the dialog.
 * The export button's Enabled state is bound to CanExport, which combines the validated range,
 * HasSelectedCams and IsValidStorage; each input setter raises a "CanExport" change so that
 * binding updates. While the grid scrolls, RegisterRowHandle and gridViewCamExport_TopRowChanged
 * share indexesOnScreen to hide or move each row's feedback control. OnResize lays out the bottom
 * panel from a height worked out in advance.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.Logging;
using qualelia.View.velveNor.Properties;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace qualelia.View.velveNor
{
    // Code-analysis suppressions cover the class's many dependencies and the disposable fields
    // that Dispose(bool) releases itself.
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "obj")]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "qualelia.View.velveNor.Settings")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "cbExportFileFormat")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "fntCbFileFormat")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "imgExportRangeComments")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "pnlExportRangeComments")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "pnlStorageCreateNewFolder")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "pnlStorageSaveSameFolder")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "txtExportFileName")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "bottompanel")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "repDoExport")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "repFeedback")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", MessageId = "toppanel")]

    [Obfuscation]
    internal class MultiExportForm : BaseQualeliaDxForm
    {
        // Used only inside gridViewCamExport_TopRowChanged; None means the top row did not move,
        // so no feedback control is hidden or moved.
        enum GridScrollDirection
        {
            None,
            Up,
            Down
        }

        #region constructor/destructor

        // Orders the two times so that from is never later than to; equal times stay equal and
        // ValidateExportRange then reports a zero range.
        internal MultiExportForm(CamControl[] cams, DateTime startTime, DateTime endTime)
        {
            InitializeComponent();

            // Example: start 10:30 and end 10:00 give from = 10:00 and to = 10:30.
            if (startTime < endTime)
            {
                this.from = startTime;
                this.to = endTime;
            }
            else
            {
                this.from = endTime;
                this.to = startTime;
            }

            // Order matters: InitStorageLocationControls reads data?.FileExtensions,
            // InitExportGrid reads data and rowHeight, and InitLayoutToGrid needs the grid columns
            // to exist. All four steps are wrapped together, so an exception skips the steps after
            // it and goes to HandleException.
            try
            {
                LoadExportData(cams);
                InitControls();
                InitExportGrid();
                // A null camera array passes 0, so CalcGridHeight keeps the designer height.
                InitLayoutToGrid((null != cams) ? cams.Length : 0);
            }
            catch (Exception ex)
            {
                ex.HandleException("MultiExportForm ctor");
            }
        }

        // With null cams, data stays null and no bindings are added; later steps test data for
        // null.
        private void LoadExportData(CamControl[] cams)
        {
            if (null == cams)
            {
                return;
            }

            // rowHeight is passed by reference so the collection can set the row height that
            // InitExportGrid later gives the grid.
            data = new ExportCamControlDataCollection(this, cams, ref rowHeight);

            // When cameras are ticked or unticked in the grid, HasCamsToExport pushes into
            // HasSelectedCams, whose setter re-announces CanExport.
            DataBindings.Add("HasSelectedCams", data, "HasCamsToExport", /*formattingEnabled:*/false, DataSourceUpdateMode.OnPropertyChanged);

            // Replacing the placeholder with "0" turns the resource into a custom numeric format
            // string, so the bound SelectedAmount is printed where the placeholder stood.
            string formatString = Resources.MultipleVideoExport.Replace("{0}", "0");
            DataBindings.Add("Text", data, "SelectedAmount", /*formattingEnabled:*/true, DataSourceUpdateMode.OnPropertyChanged, 0, formatString);

            // Enabled follows CanExport. Every setter that affects it raises a "CanExport" change
            // so this binding re-reads it.
            btnExport.DataBindings.Add("Enabled", this, "CanExport", /*formattingEnabled:*/false, DataSourceUpdateMode.OnPropertyChanged);
            btnCancel.DataBindings.Add("Text", data, "IsExporting", /*formattingEnabled:*/true, DataSourceUpdateMode.OnPropertyChanged);
        }

        // The border is fixed and maximize/minimize are hidden, so the size set by
        // InitLayoutToGrid and CalcGridHeight is kept.
        private void InitControls()
        {
            this.Icon = CamviewRibbonButtonImages.GetIcon(CamviewRibbonButtonImageIndex.ExportCameraSelection);

            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            //header
            InitExportRangeControls();

            //bottom panel
            InitStorageLocationControls();


        }

        /// <summary>
        /// Creates the export range controls for the export range in the top panel of the dialog.
        /// </summary>
        private void InitExportRangeControls()
        {
            // Both pickers start right of the wider of the two labels, so they line up in one
            // column.
            int lbStartEnd_Right = Math.Max(lblStart.Right, lblEnd.Right);

            //Create a comment label and a warning icon
            this.dpStart = InitTimePicker(lbStartEnd_Right, lblStart, from);
            this.dpStop = InitTimePicker(lbStartEnd_Right, lblEnd, to);

            // The panel's Visible is bound to the string ExportRangeErrorMsg and converted through
            // the TypeConverter declared on that property.
            this.pnlExportRangeComments = new Panel() { Name = "pnlExportRangeComments" };

            this.imgExportRangeComments = new PictureBox()
            {
                Name = "imgExportRangeComments",
                SizeMode = PictureBoxSizeMode.AutoSize,
                Image = Resources.Warning
            };
            this.pnlExportRangeComments.Controls.Add(imgExportRangeComments);

            this.lblExportRangeComments = new Label()
            {
                Name = "lblExportRangeComments",
                AutoSize = false,
                Font = new Font("Segoe UI", 8.25f, FontStyle.Bold),
                ForeColor = Color.Red,
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.pnlExportRangeComments.Controls.Add(lblExportRangeComments);

            //Format export range comments
            this.pnlExportRangeComments.DataBindings.Add("Visible", this, "ExportRangeErrorMsg", /*formattingEnabled:*/true, DataSourceUpdateMode.OnPropertyChanged);

            this.toppanel.Controls.Add(this.pnlExportRangeComments);
            // Runs once at build time so _exportRange and the message match the initial from/to.
            // lblExportRangeComments must already exist, because the message setter writes its
            // Text.
            ValidateExportRange();
        }

        // Centers the picker vertically on its label. Example: label Y 40 and height 14 with
        // picker height 20 gives 40 + (14 - 20) / 2 = 37. With a null label the picker goes to (0
        // - height) / 2.
        private RippleDateTimePicker InitTimePicker(int locX, LabelControl pickerlabel, DateTime value)
        {
            var picker = new RippleDateTimePicker()
            {
                Width = 130,
                ShowUpDown = true,
                CustomFormat = Resources.DateTimeFormatDefault,
                Format = DateTimePickerFormat.Custom,
                Value = value
            };

            int pickerYOffset = (null != pickerlabel) ? pickerlabel.Location.Y : 0;
            int pickerHeight = (null != pickerlabel) ? pickerlabel.Height : 0;
            picker.Location = new Point(locX, pickerYOffset + (pickerHeight - picker.Height) / 2);
            // Both pickers share one handler, which re-reads both values.
            picker.ValueChanged += PickerValueChanged;

            this.toppanel.Controls.Add(picker);
            return picker;
        }

        /// <summary>
        /// Creates the controls for the storage location confugration in the bottom panel of the dialog.
        /// </summary>
        private void InitStorageLocationControls()
        {
            // bottomPanelHeight adds up the rows of the bottom panel: buttons + 8, then the path
            // row + 4, then each storage panel + 4. OnResize uses the total and skips bottom-panel
            // layout while the field is still -1.
            bottomPanelHeight = Math.Max(btnCancel.Height, btnExport.Height) + 8;

            this.lblExportFolder = new Label()
            {
                Name = "lblExportFolder",
                Location = new Point(4, 4),
                AutoSize = true,
                Text = Resources.SelectExportPathText
            };
            this.bottompanel.Controls.Add(lblExportFolder);

            // The initial folder is read from the profile key "saveDir" with an empty section. The
            // file extensions come from data and are null when no cameras were passed.
            this.exportPathControl = new FolderBrowserControl(/*1*/this, CamViewPlugin.Profiler, Resources.ExportPathSelectDescription,
                                                            /*2*/CamViewPlugin.Profiler.ReadProfileString("", "saveDir", string.Empty), /*3*/data?.FileExtensions);

            this.exportPathControl.Location = new Point(lblExportFolder.Right + 4, 4);
            this.bottompanel.Controls.Add(exportPathControl);
            // HasValidExportLocation follows the control's HasValidPath, which feeds
            // IsValidStorage and so CanExport.
            this.DataBindings.Add("HasValidExportLocation", exportPathControl, "HasValidPath", /*formattingEnabled:*/false, DataSourceUpdateMode.OnPropertyChanged);

            bottomPanelHeight += Math.Max(exportPathControl.Height, lblExportFolder.Height) + 4;

            InitStoragePanelCreateNewFolder();

            bottomPanelHeight += pnlStorageCreateNewFolder.Height + 4;

            InitStoragePanelForSingleFolder();
            
            bottomPanelHeight += pnlStorageSaveSameFolder.Height + 4;

            //first radio button is always selected
            this.CreateExportDirectoryForeachCam = true;
        }

        /// <summary>
        /// Initializes a radio-button and a label with placeholder and one text box with the file name for
        /// the "Export each cam to one directory" export storage method. The panel is placed in the bottom panel of the dialog.
        /// </summary>
        private void InitStoragePanelCreateNewFolder()
        {
            // AutoSize with GrowAndShrink lets the panel's Height reflect its children, which
            // InitStorageLocationControls adds to bottomPanelHeight.
            this.pnlStorageCreateNewFolder = new Panel()
            {
                Name = "pnlStorageCreateNewFolder",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            this.rbCreateNewFolder = new RadioButton()
            {
                Name = "rbCreateNewFolder",
                AutoSize = true,
                Text = Resources.CreateExportFolderForeachCam,
                Location = new Point(0, 0)
            };
            this.pnlStorageCreateNewFolder.Controls.Add(rbCreateNewFolder);

            // Formatting is off here, so Checked equals CreateExportDirectoryForeachCam directly.
            // The other radio button uses the inverted value.
            rbCreateNewFolder.DataBindings.Add("Checked", this, "CreateExportDirectoryForeachCam", /*formattingEnabled:*/false, DataSourceUpdateMode.OnPropertyChanged);

            this.lblExportFileName = new Label()
            {
                Name = "lblExportFileName",
                AutoSize = true,
                Text = Resources.CreateExportFolderForeachCam_FileName,
                Location = new Point(16, rbCreateNewFolder.Bottom + 4)
            };
            this.pnlStorageCreateNewFolder.Controls.Add(lblExportFileName);

            this.txtExportFileName = new TextBox()
            {
                Name = "txtExportFileName",
                Size = new Size(150, 20),
                Text = string.Empty,
                Location = new Point(lblExportFileName.Right + 4, lblExportFileName.Top)
            };

            // Shifts the label down by half the height difference so it is centered on the text
            // box.
            if (lblExportFileName.Height < txtExportFileName.Height)
            {
                lblExportFileName.Location = new Point(lblExportFileName.Location.X, lblExportFileName.Location.Y + ((txtExportFileName.Height - lblExportFileName.Height) / 2));
            }

            this.pnlStorageCreateNewFolder.Controls.Add(txtExportFileName);
            // The file name can only be edited in per-camera-folder mode.
            txtExportFileName.DataBindings.Add("Enabled", this, "CreateExportDirectoryForeachCam", /*formattingEnabled:*/false, DataSourceUpdateMode.OnPropertyChanged);
            // KeyPress blocks characters that cannot appear in a file name. TextChanged
            // re-announces CanExport because IsValidStorage reads this Text.
            txtExportFileName.KeyPress += txtExportFileName_KeyPress;
            txtExportFileName.TextChanged += txtExportFileName_TextChanged;

            this.bottompanel.Controls.Add(pnlStorageCreateNewFolder);
        }

        /// <summary>
        /// Initializes a radio-button and a label with placeholder and a combo box for
        /// the "Export all cams to a single directory" export storage method. The panel is placed in the bottom panel of the dialog.
        /// </summary>
        private void InitStoragePanelForSingleFolder()
        {
            this.pnlStorageSaveSameFolder = new Panel()
            {
                Name = "pnlStorageSaveSameFolder",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            this.rbSaveInSameFolder = new RadioButton()
            {
                Name = "rbSaveInSameFolder",
                AutoSize = true,
                Text = Resources.ExportMultipleCamsInSingleFolder,
                Location = new Point(0, 0)
            };
            this.pnlStorageSaveSameFolder.Controls.Add(rbSaveInSameFolder);

            //binding to CreateExportDirectoryForeachCam with inverted logic
            rbSaveInSameFolder.DataBindings.Add("Checked", this, "CreateExportDirectoryForeachCam", /*formattingEnabled:*/true, DataSourceUpdateMode.OnPropertyChanged);

            this.lblExportFileFormat = new Label()
            {
                Name = "lblExportFileFormat",
                AutoSize = true,
                Text = Resources.ExportMultipleCamsInSingleFolder_FileFormat,
                Location = new Point(16, rbCreateNewFolder.Bottom + 4)
            };
            this.pnlStorageSaveSameFolder.Controls.Add(lblExportFileFormat);

            // Lists every entry of ExportFileFormat.FileFormats by its FileFormatDescription.
            // DropDownList allows no free text.
            this.cbExportFileFormat = new ComboBox()
            {
                Name = "cbExportFileFormat",
                Size = new Size(150, 20),
                Location = new Point(lblExportFileFormat.Right + 4, lblExportFileFormat.Top),
                DropDownStyle = ComboBoxStyle.DropDownList,
                DataSource = ExportFileFormat.FileFormats,
                DisplayMember = "FileFormatDescription"
            };
            if (lblExportFileFormat.Height < cbExportFileFormat.Height)
            {
                lblExportFileFormat.Location = new Point(lblExportFileFormat.Location.X, lblExportFileFormat.Location.Y + ((cbExportFileFormat.Height - lblExportFileFormat.Height) / 2));
            }

            this.pnlStorageSaveSameFolder.Controls.Add(cbExportFileFormat);
            // Through the same inverter, the combo box is enabled only in single-folder mode.
            cbExportFileFormat.DataBindings.Add("Enabled", this, "CreateExportDirectoryForeachCam", /*formattingEnabled:*/true, DataSourceUpdateMode.OnPropertyChanged);
            // Each selection change copies the selected item into ExportedFileFormat, which
            // IsValidStorage requires in single-folder mode.
            cbExportFileFormat.SelectedValueChanged += cbExportFileFormat_SelectedValueChanged;

            this.bottompanel.Controls.Add(pnlStorageSaveSameFolder);
        }

        /// <summary>
        /// Initializes the export psrameters grid in the center of the dialog.
        /// </summary>
        private void InitExportGrid()
        {
            // With no data or zero rows, the grid is hidden and replaced by a message label.
            // repFeedback, repDoExport and viewInfo then stay null.
            if (null == data ||
                0 >= data.Count)
            {
                this.exportgrid.Visible = false;
                LoadNoCamLabel();
                return;
            }

            // Applies the row height set by the collection's constructor.
            gridViewCamExport.RowHeight = rowHeight;
            
            // Editor for the FeedbackControl column; it is registered with the grid before being
            // assigned to the column.
            this.repFeedback = new ExportFeedbackControlRepository()
            {
                Name = "repFeedback"
            };
            exportgrid.RepositoryItems.Add(repFeedback);
            this.gridColumnFeedback.ColumnEdit = repFeedback;
            this.gridColumnFeedback.Width = 200;

            this.repDoExport = new DoExportRepository()
            {
                Name = "repDoExport"
            };
            exportgrid.RepositoryItems.Add(repDoExport);
            this.gridColumnDoExport.ColumnEdit = repDoExport;
            // PostEditor in the handler commits a checkbox change to the row at once, so selection
            // counts update without leaving the cell.
            this.repDoExport.EditValueChanged += repDoExport_EditValueChanged;

            // The grid binds through a BindingSource wrapped around the collection's ExportData
            // rows.
            BindingSource source = new BindingSource()
            {
                DataSource = this.data.ExportData
            };
            exportgrid.DataSource = source;

            // Cached for TopRowChanged to read row bounds. If the view info is not a GridViewInfo,
            // viewInfo is null and that handler returns early.
            this.viewInfo = gridViewCamExport.GetViewInfo() as GridViewInfo;
        }

        // The label is docked to fill the form and shows the no-camera message in place of the
        // grid.
        private void LoadNoCamLabel()
        {
            var lblNoCam = new Label();
            lblNoCam.AutoSize = false;
            lblNoCam.Dock = DockStyle.Fill;
            lblNoCam.BackColor = Color.FromArgb(255, 107, 176, 199);
            lblNoCam.Font = new Font("Segoe UI", 9.5f, FontStyle.Italic | FontStyle.Bold);
            lblNoCam.TextAlign = ContentAlignment.MiddleCenter;
            lblNoCam.Text = Resources.ExportMultipleCams_NoCams;

            Controls.Add(lblNoCam);
        }
        #region Resizing/layout to grid

        /// <summary>
        /// Initializes the layout so that all columns are visible. This method has to be called after the grid has been initialized.
        /// </summary>
        private void InitLayoutToGrid(int amtCams)
        {
            //Init column widths and width of the dialog depending initial list of cameras.
            if (null != gridViewCamExport)
                gridViewCamExport.BestFitColumns();

            // Reads the non-public GridView field "fViewInfo" by reflection to get the width of
            // the column panel after BestFitColumns. The form becomes that width + 10. If the
            // field or the type is not found, the width is left unchanged.
            FieldInfo fvi = typeof(GridView).GetField("fViewInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            if (fvi != null)
            {
                object vi = fvi.GetValue(gridViewCamExport);
                if (vi is GridViewInfo)
                {
                    this.Width = ((GridViewInfo)vi).ViewRects.ColumnPanelWidth + 10;
                }
            }

            //also calculate the adequate height of the dialog
            CalcGridHeight(amtCams);
        }

        // Fits the form's height to the camera rows, dropping rows from the count until the dialog
        // fits the screen's working area.
        private void CalcGridHeight(int amtCams)
        {
            //if no cameras are selected, the initial height of the dialog is maintained
            if (0 == amtCams) return;

            //initial dialog size when 0 cameras are available
            int dialogHeight = this.formHeaderControl1.Height + this.toppanel.Height + this.bottompanel.Height;
            // gridPadding is the part of the current height not taken by the grid, header, top or
            // bottom panels. It is kept as-is in the new height.
            int gridPadding = Height - exportgrid.Height - dialogHeight;
       
            int maxDialogHeight = 0;
            try
            {
                // The working area of the screen that shows the form caps the height. If the query
                // throws, 600 is used.
                maxDialogHeight = Screen.FromControl(this).WorkingArea.Height;
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.Log(ex, "MultiExportForm CalcGridHeight");
                maxDialogHeight = 600;
            }

            //height of the dialog required to fit all cameras. If more cameras are available than could be displayed, only
            //the amount of cameras that fit in the area will be shown.
            int gridHeight;
            int dialogrequiredHeight;
            do
            {
                // Each row takes RowHeight + 1 and the grid adds 22. Example: RowHeight 30, 5
                // cameras, dialogHeight 200, padding 40 gives 177 and 417. With a cap of 400, the
                // loop drops to 4 cameras: 146 and 386, which fits.
                gridHeight = amtCams * (gridViewCamExport.RowHeight + 1) + 22;
                dialogrequiredHeight = dialogHeight + gridHeight + gridPadding;

                //height of the dialog required to fit all cameras.
                if (dialogrequiredHeight <= maxDialogHeight)
                {
                    break;
                }

                --amtCams;
            } while (amtCams > 0);

            //resize dialog
            this.Height = dialogrequiredHeight;
        }

        #endregion

        // While the collection reports that an export is still being cancelled, the close is
        // cancelled and the form stays open.
        protected override void OnClosing(CancelEventArgs e)
        {
            //user wants to close this form. let's stop all player threads to free up allocated resources
            if (null != data &&
                data.CancelExport(this))
            {
                qualeliaLogger.DebugFormat("Form closing ... signaling the export thread to cancel and wait until it finished");
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        // Clears bindings and removes handlers before disposing, so no binding or event reaches
        // data or the controls after they are released. The font and the runtime-created controls
        // are disposed here, not by the designer.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DataBindings.Clear();
                if (null != data)
                {
                    data.Dispose();
                }

                if (null != repFeedback)
                {
                    repFeedback.Dispose();
                }

                if (null != repDoExport)
                {
                    repDoExport.EditValueChanged -= repDoExport_EditValueChanged;
                    repDoExport.Dispose();
                }

                if (null != dpStart)
                {
                    dpStart.ValueChanged -= PickerValueChanged;
                    dpStart.Dispose();
                }

                if (null != dpStop)
                {
                    dpStop.ValueChanged -= PickerValueChanged;
                    dpStop.Dispose();
                }

                if (null != btnExport)
                {
                    btnExport.DataBindings.Clear();
                }

                if (null != btnCancel)
                {
                    btnCancel.DataBindings.Clear();
                }

                if (null != lblExportRangeComments)
                {
                    lblExportRangeComments.DataBindings.Clear();
                    lblExportRangeComments.Dispose();
                }

                if (null != pnlExportRangeComments)
                {
                    pnlExportRangeComments.DataBindings.Clear();
                    pnlExportRangeComments.Dispose();
                }

                if (null != pnlStorageCreateNewFolder)
                {
                    pnlStorageCreateNewFolder.DataBindings.Clear();
                    pnlStorageCreateNewFolder.Dispose();
                }

                if (null != txtExportFileName)
                {
                    txtExportFileName.DataBindings.Clear();
                    txtExportFileName.KeyPress -= txtExportFileName_KeyPress;
                    txtExportFileName.TextChanged -= txtExportFileName_TextChanged;
                    txtExportFileName.Dispose();
                }

                if (null != fntCbFileFormat)
                {
                    fntCbFileFormat.Dispose();
                }

                if (null != cbExportFileFormat)
                {
                    cbExportFileFormat.DataBindings.Clear();
                    cbExportFileFormat.SelectedValueChanged -= cbExportFileFormat_SelectedValueChanged;
                    cbExportFileFormat.Dispose();
                }

                if (null != components)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Resizing and layout

        // Places the error panel right of the pickers, spanning the rest of the client width, with
        // the warning image centered vertically beside the label.
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            
            if (null != dpStart && null != dpStop)
            {
                int pickerWidth = Math.Max(dpStart.Right, dpStop.Right) + 4;
                int pickerY = dpStart.Top;
                int pickerHeight = dpStop.Bottom - pickerY;
                
                this.pnlExportRangeComments.Size = new Size(this.ClientSize.Width - pickerWidth - 8, pickerHeight);
                this.pnlExportRangeComments.Location = new Point(pickerWidth + 4, pickerY);

                this.imgExportRangeComments.Location = new Point(0, (pickerHeight - imgExportRangeComments.Height) / 2);
                this.lblExportRangeComments.Size = new Size(this.pnlExportRangeComments.Width - imgExportRangeComments.Right - 4, pickerY);
                this.lblExportRangeComments.Location = new Point(imgExportRangeComments.Right + 4, 0);
            }

            //The other controls are located in the bottom panel. Unfortunately doing a layout in an event handler leads to
            //wobbling controls. At least the location and size of the bottom panel control are calculated in advance.
            if (null != bottompanel && -1 < bottomPanelHeight)
            {
                //align comboboxes
                cbExportFileFormat.Location = new Point(lblExportFileFormat.Right + 4, cbExportFileFormat.Top);
                txtExportFileName.Location = new Point(lblExportFileName.Right + 4, txtExportFileName.Top);

                //the combobox should have the same width as the longest string
                if (!maxFileFormatString.HasValue)
                {
                    // Runs once: maxFileFormatString stays set afterwards, so later resizes reuse
                    // the measured width.
                    Graphics g = this.pnlStorageSaveSameFolder.CreateGraphics();
                    string family = cbExportFileFormat.Font.FontFamily.Name;

                    int maxcbWidth = this.bottompanel.Width - cbExportFileFormat.Left - 4;

                    // Shrinks the combo box font by 0.25 pt per pass until the widest description
                    // plus 4 fits the space to the right of the combo box. Example: widest 180 px
                    // with 170 px available triggers another smaller font and a new measurement.
                    while (!maxFileFormatString.HasValue ||
                           maxFileFormatString.Value > (maxcbWidth - 4))
                    {
                        // Reset to 0 before measuring so the nullable comparison has a value to
                        // compare against.
                        maxFileFormatString = 0;
                        if (null != fntCbFileFormat)
                        {
                            float size = fntCbFileFormat.Size - 0.25f;
                            fntCbFileFormat.Dispose();
                            fntCbFileFormat = new Font(family, size);
                            cbExportFileFormat.Font = fntCbFileFormat;
                        }
                        else
                        {
                            // The first pass only creates a Regular copy of the current font. It
                            // is assigned to the combo box only if a later pass shrinks it.
                            fntCbFileFormat = new Font(cbExportFileFormat.Font, FontStyle.Regular);
                        }

                        foreach (var format in ExportFileFormat.FileFormats)
                        {
                            SizeF strSize = g.MeasureString(format.FileFormatDescription, fntCbFileFormat);
                            if (maxFileFormatString < strSize.Width)
                            {
                                maxFileFormatString = ((int)strSize.Width) + 4;
                            }
                        }
                    }
                    g.Dispose();
                }
                // If FileFormats is empty, the measured width stays 0 and the combo box keeps its
                // size.
                if (maxFileFormatString.Value > 0)
                {
                    cbExportFileFormat.Size = new Size(maxFileFormatString.Value, cbExportFileFormat.Height);
                }

                if (null != lblExportFolder &&
                    null != this.exportPathControl)
                {
                    // Stretches the folder control to the panel's right edge, then centers
                    // whichever of label and control is shorter on the taller one.
                    this.exportPathControl.Size = new Size(bottompanel.Width - lblExportFolder.Right - 8, exportPathControl.Height);
                    if (lblExportFolder.Height < exportPathControl.Height)
                    {
                        lblExportFolder.Location = new Point(lblExportFolder.Location.X, exportPathControl.Top + ((exportPathControl.Height - lblExportFolder.Height) / 2));
                    }
                    else if (lblExportFolder.Height > exportPathControl.Height)
                    {
                        exportPathControl.Location = new Point(exportPathControl.Location.X, lblExportFolder.Top + ((lblExportFolder.Height - exportPathControl.Height) / 2));
                    }
                }
                
                //initial resized events are being fired which break the dialog. Therefore the location and size are calculated
                //in advance and the correct sizes are set here, where only the labels and comboboxes sizes have to be aligned.
                this.bottompanel.Size = new Size(this.bottompanel.Size.Width, bottomPanelHeight);
                if (null != pnlStorageCreateNewFolder)
                {
                    // Stacks the per-camera panel under the path row and the single-folder panel
                    // under it, each with a 4-pixel gap.
                    pnlStorageCreateNewFolder.Location = new Point(4, Math.Max(exportPathControl.Bottom, lblExportFolder.Bottom) + 4);
                }

                if (null != pnlStorageSaveSameFolder)
                {
                    pnlStorageSaveSameFolder.Location = new Point(4, pnlStorageCreateNewFolder.Bottom + 4);
                }

                // Widens whichever of the text box and combo box ends further left, so both share
                // one right edge.
                if (cbExportFileFormat.Right > txtExportFileName.Right)
                {
                    txtExportFileName.Size = new Size(txtExportFileName.Width + (cbExportFileFormat.Right - txtExportFileName.Right), txtExportFileName.Height);
                }
                else if (cbExportFileFormat.Right < txtExportFileName.Right)
                {
                    cbExportFileFormat.Size = new Size(cbExportFileFormat.Width + (txtExportFileName.Right - cbExportFileFormat.Right), cbExportFileFormat.Height);
                }
            }
        }

        // Returns the grid's top and bottom in form coordinates, or 0 for both when no grid
        // exists.
        public void GetGridY(out int topY, out int bottomY)
        {
            topY = 0;
            bottomY = 0;

            if (null == exportgrid)
            {
                return;
            }

            topY = exportgrid.Top;
            bottomY = exportgrid.Bottom;
        }

        /// <summary>
        /// Gets the background color of the currently defined appearance of grid rows. 
        /// </summary>
        /// <param name="bIsOddRow">Set to true to get the color for odd lines, false otherwise.</param>
        /// <returns></returns>
        public Color GetRowColor(bool bIsOddRow)
        {
            Color rowColor = Color.Transparent;
            AppearanceObject appearance = null;
            if (null != gridViewCamExport)
            {
                appearance =
                    (bIsOddRow)
                    ? gridViewCamExport.Appearance.OddRow
                    : gridViewCamExport.Appearance.EvenRow;

                if (null == appearance)
                {
                    appearance = gridViewCamExport.Appearance.Row;
                }
            }

            if (null != appearance)
            {
                rowColor = appearance.BackColor;
            }

            return rowColor;
        }

        // Records a row's visible index once and keeps the list sorted.
        // gridViewCamExport_TopRowChanged relies on the order when it reads the last element.
        // Invalid handles are ignored.
        public void RegisterRowHandle(int handle)
        {
            if (handle == GridControl.InvalidRowHandle)
            {
                return;
            }

            int index = gridViewCamExport.GetVisibleIndex(handle);

            if (!indexesOnScreen.Contains(index))
            {
                indexesOnScreen.Add(index);
                indexesOnScreen.Sort();
            }
        }
        
        // Keeps feedback controls in step with scrolling: rows that leave the view are hidden, and
        // rows still listed in indexesOnScreen are moved to their new bounds.
        private void gridViewCamExport_TopRowChanged(object sender, EventArgs e)
        {
            //missed registration at RowHandleStyle
            if (0 == indexesOnScreen.Count ||
                null == viewInfo)
            {
                //RowHandleStyle was not called but the user changed the visible rows. Should never happen
                return;
            }

            try
            {
                var topRowIndex = gridViewCamExport.TopRowIndex;
                var prevTopIndex = gridViewCamExport.PrevTopRowIndex;
                List<int> rowsToBeInvisible = new List<int>();
                GridScrollDirection direction = GridScrollDirection.None;
                if (topRowIndex > prevTopIndex)
                {
                    // scroll down
                    direction = GridScrollDirection.Down;

                    // Scrolling down removes every index from the old top up to the new top.
                    // Example: top moves from 2 to 5, so indexes 2, 3 and 4 are removed and
                    // hidden.
                    for (int i = prevTopIndex; i < topRowIndex; ++i)
                    {
                        indexesOnScreen.Remove(i);
                        rowsToBeInvisible.Add(i);
                    }

                    indexesOnScreen.Sort();
                }
                else if (prevTopIndex > topRowIndex)
                {
                    //scroll up
                    direction = GridScrollDirection.Up;

                    // Scrolling up can push rows off the bottom, so the check starts at the
                    // largest registered index. An index is dropped only if the grid no longer has
                    // row info for it.
                    int lastIndex = indexesOnScreen[indexesOnScreen.Count - 1];

                    //check if rows are still visible, TopRowChanged is during painting of the grid, therefore missed removal of index
                    for (int i = 0; i < (prevTopIndex - topRowIndex); ++i)
                    {
                        // Example: registered 3..8 and top moves from 3 to 1, so indexes 8 and 7
                        // are checked.
                        int indexToBeRemoved = lastIndex - i;
                        int handle = gridViewCamExport.GetVisibleRowHandle(indexToBeRemoved);

                        if (GridControl.InvalidRowHandle != handle &&
                            null == viewInfo.GetGridRowInfo(handle))
                        {
                            indexesOnScreen.Remove(indexToBeRemoved);
                            rowsToBeInvisible.Add(indexToBeRemoved);
                        }
                    }
                    indexesOnScreen.Sort();
                }
                
                if (GridScrollDirection.None != direction)
                {
                    //search rows that are invisible and notify the row that no data is visible
                    foreach (int index in rowsToBeInvisible)
                    {
                        int handle = gridViewCamExport.GetVisibleRowHandle(index);

                        if (GridControl.InvalidRowHandle != handle)
                        {
                            ExportCamControlData data = gridViewCamExport.GetRow(handle) as ExportCamControlData;
                            if (null != data &&
                                null != data.FeedbackControl)
                            {
                                data.FeedbackControl.Hide();
                            }
                        }
                    }

                    //search rows that are visible and adapt to new size
                    foreach (int index in indexesOnScreen)
                    {
                        int handle = gridViewCamExport.GetVisibleRowHandle(index);

                        if (GridControl.InvalidRowHandle != handle)
                        {
                            ExportCamControlData data = gridViewCamExport.GetRow(handle) as ExportCamControlData;
                            if (null != data &&
                                null != data.FeedbackControl)
                            {

                                //check if not beeing disposed
                                GridRowInfo info = viewInfo.GetGridRowInfo(handle);
                                if (null == info)
                                {
                                    data.FeedbackControl.Hide();
                                }
                                else
                                {
                                    // Moves the control to the row's top in form coordinates and
                                    // its current back color, with the grid's bottom passed as the
                                    // lower limit.
                                    data.FeedbackControl.Update(info.Bounds.Top + exportgrid.Top, info.Appearance.BackColor, exportgrid.Bottom);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException("MultiExportForm gridViewCamExport_TopRowChanged");
            }
        }

        #endregion

        #region Variables

        //View info, needed to access row positions in the grid
        private GridViewInfo viewInfo;
        //object that loads the content of this dialog
        private ExportCamControlDataCollection data = null;
        // -1 until the collection's constructor writes it through the ref parameter.
        private int rowHeight = -1;
        // -1 means the bottom panel has not been built; OnResize skips its layout until then.
        private int bottomPanelHeight = -1;
        private ExportFeedbackControlRepository repFeedback = null;
        private DoExportRepository repDoExport = null;

        //list that contains the indexes that are currently visible for painting. Used to update the feedback control positions during scrolling
        private List<int> indexesOnScreen = new List<int>();

        //export DateTimesPicker for start and stop
        private DateTime from, to;
        private RippleDateTimePicker dpStart, dpStop;
        //Panel that contains the labels and the icon to display possible errors in eexport range.
        private Panel pnlExportRangeComments;
        //Panel that contains the controls for create export folders for each camera method
        private Panel pnlStorageCreateNewFolder;
        //Panel that contains the controls for the single file export folder method.
        private Panel pnlStorageSaveSameFolder;
        private PictureBox imgExportRangeComments;
        private Label lblExportRangeComments;
        private Label lblExportFolder;
        private Label lblExportFileName;
        private Label lblExportFileFormat;
        private TextBox txtExportFileName;
        private FolderBrowserControl exportPathControl;
        private RadioButton rbCreateNewFolder;
        private RadioButton rbSaveInSameFolder;
        private ComboBox cbExportFileFormat;

        // The current range; set to zero when to is not after from, which makes CanExport false.
        private TimeSpan _exportRange;
        private string _exportRangeErrorMsg = string.Empty;
        // Width for the combo box; null until OnResize has measured it.
        private int? maxFileFormatString = null;
        // Owned by the form; replaced on each shrink step and disposed in Dispose.
        private Font fntCbFileFormat;
        // if final directory is valid (usually from browse dialog)
        private bool _hasValidExportLocation = false;
        //if at least one camera is selected for export
        private bool _hasSelectedCams = false;
        //Define user choice to create separate directories for each name or create a
        //file for each camera in one directory
        private bool _createExportDirectoryForeachCam = false;

        //chars that may not be used as file name
        private char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();

        // Null until the combo box reports a selection.
        private ExportFileFormat _exportedFileFormat = null;

        //designer controls
        private IContainer components = null;
        private FormHeaderControl formHeaderControl1;
        private PanelControl toppanel;
        private LabelControl lblMultiExportTitle;
        private LabelControl lblStart;
        private LabelControl lblEnd;
        private PanelControl bottompanel;
        private SimpleButton btnExport;
        private SimpleButton btnCancel;
        private GridControl exportgrid;
        private GridView gridViewCamExport;
        private GridColumn gridColumnDoExport;
        private GridColumn gridColumnServerName;
        private GridColumn gridColumnCamName;
        private GridColumn gridColumnFeedback;

        #endregion
        
        #region Export range
        // Unlike the constructor, the values are not swapped here; an inverted range shows an
        // error and sets the range to zero.
        private void PickerValueChanged(object sender, EventArgs e)
        {
            this.from = this.dpStart.Value;
            this.to = this.dpStop.Value;
            ValidateExportRange();
        }

        /// <summary>
        /// Validates the current export range and initializes the error message and range attributes for the export
        /// </summary>
        private void ValidateExportRange()
        {
            // Ranges up to exactly 60 minutes pass. A longer range is reported with a unit: 90
            // minutes gives TotalDays 0.0625 and TotalHours 1.5, so "1.5" with the hours text; 30
            // hours gives TotalDays 1.25 with the days text.
            this._exportRange = this.to - this.from;
            if (0 >= this._exportRange.Ticks)
            {
                ExportRangeErrorMsg = Resources.ErrorExportStartStopMismatch;
                this._exportRange = new TimeSpan(0);
            }
            //Backup restrictions: The export should not be able to write more than one hour
            else if (60 < _exportRange.TotalMinutes)
            {
                double timespan;
                string text;
                if (1 < _exportRange.TotalDays)
                {
                    timespan = _exportRange.TotalDays;
                    text = Resources.Days;
                }
                else if (1 < _exportRange.TotalHours)
                {
                    timespan = _exportRange.TotalHours;
                    text = Resources.Hours;
                }
                else
                {
                    timespan = _exportRange.TotalMinutes;
                    text = Resources.Minutes;
                }

                // The message only warns; _exportRange keeps its positive value, so a range over
                // 60 minutes can still be exported.
                ExportRangeErrorMsg = string.Format(Resources.ErrorExportRangeTooLargeNoQuestion, timespan, text);
            }
            else
            {
                //empty string
                ExportRangeErrorMsg = string.Empty;
            }

            // Raised in every branch, because the range can switch CanExport either way.
            RaisePropertyChanged("CanExport");
        }

        // The TypeConverter lets the panel's Visible binding turn this string into a bool. The
        // setter also writes the label text and only notifies on an actual change.
        [TypeConverter(typeof(StringToVisibilityConverter))]
        public string ExportRangeErrorMsg
        {
            get { return _exportRangeErrorMsg; }
            private set
            {
                if (_exportRangeErrorMsg != value)
                {
                    _exportRangeErrorMsg = value;
                    this.lblExportRangeComments.Text = value;
                    RaisePropertyChanged("ExportRangeErrorMsg");
                }
            }
        }

        /// <summary>
        /// Gets if the export is available based on a valid file extension and a selected directory
        /// </summary>
        public bool CanExport
        {
            get
            {
                // True only for a positive range, at least one ticked camera and valid storage.
                return (0 < this._exportRange.Ticks)
                        && this.HasSelectedCams
                        && this.IsValidStorage;
            }
        }

        /// <summary>
        /// Gets or sets the valid state of the folder path selection. When remaining IsValid on FolderBrowserControl, the save button is available
        /// </summary>
        public bool HasValidExportLocation
        {
            get { return _hasValidExportLocation; }
            set
            {
                // XOR lets only a real change update the field and raise the notification.
                if (_hasValidExportLocation ^ value)
                {
                    this._hasValidExportLocation = value;
                    RaisePropertyChanged("CanExport");
                }
            }
        }

        /// <summary>
        /// Return if the some directory is selected as destination and the export storage information is
        /// provided.
        /// </summary>
        public bool IsValidStorage
        {
            get
            {
                // && binds tighter than ||: per-camera mode needs a non-empty file name,
                // single-folder mode needs a selected format, and both need a valid folder.
                return HasValidExportLocation &&
                       (
                            _createExportDirectoryForeachCam &&
                            !string.IsNullOrEmpty(txtExportFileName.Text)
                            || !_createExportDirectoryForeachCam &&
                            null != this.ExportedFileFormat
                       );
            }
        }

        /// <summary>
        /// Gets or sets the state if at least one camera is selected for export
        /// </summary>
        public bool HasSelectedCams
        {
            get { return _hasSelectedCams; }
            set
            {
                if (_hasSelectedCams ^ value)
                {
                    this._hasSelectedCams = value;
                    RaisePropertyChanged("CanExport");
                }
            }
        }

        // Chooses the StartExport overload by storage mode and passes the picker values as they
        // are now. Nothing happens when data is null.
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                if (null != data)
                {
                    if (CreateExportDirectoryForeachCam)
                    {
                        data.StartExport(exportPathControl.SelectedPath,
                                         this.txtExportFileName.Text,
                                         this.dpStart.Value, this.dpStop.Value);
                    } else
                    {
                        data.StartExport(exportPathControl.SelectedPath,
                                         this.ExportedFileFormat,
                                         this.dpStart.Value, this.dpStop.Value);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ex.HandleException("MultiExportForm btnExport_Click");
            }
        }

        /// <summary>
        /// Gets or sets if every camera should get its own directory to export to (@true) or if only one folder should be
        /// used and the cameras name should be included in the filename (@false)
        /// </summary>
        [TypeConverter(typeof(BoolInverter))]
        public bool CreateExportDirectoryForeachCam
        {
            // true means one folder per camera using the typed name; false means one folder with
            // the chosen file format.
            get { return _createExportDirectoryForeachCam; }
            set
            {
                if (_createExportDirectoryForeachCam ^ value)
                {
                    this._createExportDirectoryForeachCam = value;
                    // Both names are raised: the first updates the radio buttons and enabled
                    // states, the second the export button.
                    RaisePropertyChanged("CreateExportDirectoryForeachCam");
                    RaisePropertyChanged("CanExport");
                }
            }
        }

        private void txtExportFileName_TextChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("CanExport");
        }

        // Rejects invalid file-name characters and a leading space in an empty box. Backspace (8)
        // is exempt, because GetInvalidFileNameChars includes control characters.
        private void txtExportFileName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((8 != e.KeyChar &&
                 invalidFileNameChars.Contains(e.KeyChar)) ||
                (0 == txtExportFileName.Text.Length
                 && ' ' == e.KeyChar))
            {
                e.Handled = true;
            }
        }

        public ExportFileFormat ExportedFileFormat
        {
            get { return _exportedFileFormat; }
            set
            {
                // Compared by reference, so any different instance counts as a change and
                // re-announces CanExport.
                if (!Object.ReferenceEquals(this._exportedFileFormat, value))
                {
                    this._exportedFileFormat = value;
                    RaisePropertyChanged("CanExport");
                }
            }
        }

        private void cbExportFileFormat_SelectedValueChanged(object sender, EventArgs e)
        {
            this.ExportedFileFormat = this.cbExportFileFormat.SelectedItem as ExportFileFormat;
        }

        private void repDoExport_EditValueChanged(object sender, EventArgs e)
        {
            this.gridViewCamExport.PostEditor();
        }
        #endregion

        #region Windows Form Designer generated code

        // Builds the designer controls. Sizes, texts and docking come from the form's resources
        // via ApplyResources. The column FieldNames IsSelectedForExport, ServerName, CameraName
        // and FeedbackControl must match properties of the rows in ExportData for the grid to bind
        // them.
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MultiExportForm));
            this.formHeaderControl1 = new FormHeaderControl();
            this.toppanel = new PanelControl();
            this.lblEnd = new LabelControl();
            this.lblStart = new LabelControl();
            this.lblMultiExportTitle = new LabelControl();
            this.bottompanel = new PanelControl();
            this.btnExport = new SimpleButton();
            this.btnCancel = new SimpleButton();
            this.exportgrid = new GridControl();
            this.gridViewCamExport = new GridView();
            this.gridColumnDoExport = new GridColumn();
            this.gridColumnServerName = new GridColumn();
            this.gridColumnCamName = new GridColumn();
            this.gridColumnFeedback = new GridColumn();
            ((ISupportInitialize)(this.toppanel)).BeginInit();
            this.toppanel.SuspendLayout();
            ((ISupportInitialize)(this.bottompanel)).BeginInit();
            this.bottompanel.SuspendLayout();
            ((ISupportInitialize)(this.exportgrid)).BeginInit();
            ((ISupportInitialize)(this.gridViewCamExport)).BeginInit();
            this.SuspendLayout();
            // 
            // formHeaderControl1
            // 
            resources.ApplyResources(this.formHeaderControl1, "formHeaderControl1");
            this.formHeaderControl1.Name = "formHeaderControl1";
            // 
            // toppanel
            // 
            this.toppanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.toppanel.Controls.Add(this.lblEnd);
            this.toppanel.Controls.Add(this.lblStart);
            this.toppanel.Controls.Add(this.lblMultiExportTitle);
            resources.ApplyResources(this.toppanel, "toppanel");
            this.toppanel.Name = "toppanel";
            // 
            // lblEnd
            // 
            resources.ApplyResources(this.lblEnd, "lblEnd");
            this.lblEnd.Name = "lblEnd";
            // 
            // lblStart
            // 
            resources.ApplyResources(this.lblStart, "lblStart");
            this.lblStart.Name = "lblStart";
            // 
            // lblMultiExportTitle
            // 
            this.lblMultiExportTitle.Appearance.Font = (Font)resources.GetObject("lblMultiExportTitle.Appearance.Font");
            this.lblMultiExportTitle.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.lblMultiExportTitle, "lblMultiExportTitle");
            this.lblMultiExportTitle.Name = "lblMultiExportTitle";
            // 
            // bottompanel
            // 
            this.bottompanel.Controls.Add(this.btnExport);
            this.bottompanel.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.bottompanel, "bottompanel");
            this.bottompanel.Name = "bottompanel";
            // 
            // btnExport
            // 
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Name = "btnExport";
            this.btnExport.Click += btnExport_Click;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // exportgrid
            // 
            resources.ApplyResources(this.exportgrid, "exportgrid");
            this.exportgrid.MainView = this.gridViewCamExport;
            this.exportgrid.Name = "exportgrid";
            this.exportgrid.ViewCollection.AddRange(new BaseView[] { this.gridViewCamExport });
            // 
            // gridViewCamExport
            // 
            this.gridViewCamExport.Appearance.EvenRow.BackColor = (Color)resources.GetObject("gridViewCamExport.Appearance.EvenRow.BackColor");
            this.gridViewCamExport.Appearance.EvenRow.Options.UseBackColor = true;
            this.gridViewCamExport.Appearance.HeaderPanel.Font = (Font)resources.GetObject("gridViewCamExport.Appearance.HeaderPanel.Font");
            this.gridViewCamExport.Appearance.HeaderPanel.Options.UseFont = true;
            this.gridViewCamExport.Appearance.OddRow.BackColor = (Color)resources.GetObject("gridViewCamExport.Appearance.OddRow.BackColor");
            this.gridViewCamExport.Appearance.OddRow.Options.UseBackColor = true;
            this.gridViewCamExport.Appearance.Row.Font = (Font)resources.GetObject("gridViewCamExport.Appearance.Row.Font");
            this.gridViewCamExport.Appearance.Row.Options.UseFont = true;
            this.gridViewCamExport.Columns.AddRange(new GridColumn[] {
                this.gridColumnDoExport,
                this.gridColumnServerName,
                this.gridColumnCamName,
                this.gridColumnFeedback});
            this.gridViewCamExport.GridControl = this.exportgrid;
            this.gridViewCamExport.HorzScrollVisibility = ScrollVisibility.Never;
            this.gridViewCamExport.Name = "gridViewCamExport";
            this.gridViewCamExport.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewCamExport.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridViewCamExport.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewCamExport.OptionsCustomization.AllowFilter = false;
            this.gridViewCamExport.OptionsCustomization.AllowGroup = false;
            this.gridViewCamExport.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridViewCamExport.OptionsDetail.AllowExpandEmptyDetails = true;
            this.gridViewCamExport.OptionsDetail.AllowZoomDetail = false;
            this.gridViewCamExport.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewCamExport.OptionsFilter.AllowFilterEditor = false;
            this.gridViewCamExport.OptionsMenu.EnableColumnMenu = false;
            this.gridViewCamExport.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewCamExport.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridViewCamExport.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridViewCamExport.OptionsView.ColumnAutoWidth = false;
            this.gridViewCamExport.OptionsView.EnableAppearanceEvenRow = true;
            this.gridViewCamExport.OptionsView.EnableAppearanceOddRow = true;
            this.gridViewCamExport.OptionsView.ShowGroupPanel = false;
            this.gridViewCamExport.OptionsView.ShowIndicator = false;
            this.gridViewCamExport.TopRowChanged += gridViewCamExport_TopRowChanged;
            // 
            // gridColumnDoExport
            // 
            resources.ApplyResources(this.gridColumnDoExport, "gridColumnDoExport");
            this.gridColumnDoExport.FieldName = "IsSelectedForExport";
            this.gridColumnDoExport.Name = "gridColumnDoExport";
            this.gridColumnDoExport.OptionsColumn.ShowCaption = false;
            // 
            // gridColumnServerName
            // 
            resources.ApplyResources(this.gridColumnServerName, "gridColumnServerName");
            this.gridColumnServerName.FieldName = "ServerName";
            this.gridColumnServerName.Name = "gridColumnServerName";
            this.gridColumnServerName.OptionsColumn.AllowEdit = false;
            this.gridColumnServerName.OptionsColumn.AllowFocus = false;
            this.gridColumnServerName.OptionsColumn.AllowMove = false;
            this.gridColumnServerName.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnCamName
            // 
            resources.ApplyResources(this.gridColumnCamName, "gridColumnCamName");
            this.gridColumnCamName.FieldName = "CameraName";
            this.gridColumnCamName.Name = "gridColumnCamName";
            this.gridColumnCamName.OptionsColumn.AllowEdit = false;
            this.gridColumnCamName.OptionsColumn.AllowFocus = false;
            this.gridColumnCamName.OptionsColumn.AllowMove = false;
            this.gridColumnCamName.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnFeedback
            // 
            resources.ApplyResources(this.gridColumnFeedback, "gridColumnFeedback");
            this.gridColumnFeedback.FieldName = "FeedbackControl";
            this.gridColumnFeedback.MinWidth = 10;
            this.gridColumnFeedback.Name = "gridColumnFeedback";
            this.gridColumnFeedback.OptionsColumn.AllowEdit = false;
            this.gridColumnFeedback.OptionsColumn.AllowFocus = false;
            this.gridColumnFeedback.OptionsColumn.AllowIncrementalSearch = false;
            this.gridColumnFeedback.OptionsColumn.AllowMove = false;
            this.gridColumnFeedback.OptionsColumn.ReadOnly = true;
            this.gridColumnFeedback.OptionsColumn.ShowCaption = false;
            this.gridColumnFeedback.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // MultiExportForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.exportgrid);
            this.Controls.Add(this.bottompanel);
            this.Controls.Add(this.toppanel);
            this.Controls.Add(this.formHeaderControl1);
            this.Name = "MultiExportForm";
            ((ISupportInitialize)(this.toppanel)).EndInit();
            this.toppanel.ResumeLayout(false);
            this.toppanel.PerformLayout();
            ((ISupportInitialize)(this.bottompanel)).EndInit();
            this.bottompanel.ResumeLayout(false);
            ((ISupportInitialize)(this.exportgrid)).EndInit();
            ((ISupportInitialize)(this.gridViewCamExport)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
