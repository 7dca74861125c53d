/*
 * A modal WinForms dialog for exporting recorded video from one camera. The user picks a start and
 * stop time, each previewed in its own mini camera control, then picks a folder and a file name,
 * and the range is handed to an ExportFeedbackControl that runs the export. The constructor builds
 * the buttons first, then the video controls (which may disable btnOk), then the path controls,
 * which bind btnOk.Enabled to HasValidFilename. Data bindings carry the folder control's
 * HasValidPath and SelectedPath, and the feedback control's ExportState, into form properties
 * whose setters drive the buttons, the file list and closing. bStartExport and
 * bCloseFormAtFinished link OnClosing with the ExportState setter, so a close during an export is
 * deferred until the export finishes.
 */
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using qualelia.View.Utility;

    /// <summary>
    /// Keeps this form out of the designer Toolbox.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    class ExportForm : BaseQualeliaDxForm
    {
        #region Members

        private Button btnOk;
        private Button btnCancel;
        private GroupBox gbStart;
        private GroupBox gbStop;
        private GroupBox gbPath;
        /// <summary>
        /// Fixed height of the path group; OnResize lays out every child of gbPath from this value
        /// rather than from the group's current size.
        /// </summary>
        private const int gbPathHeight = 250;
        /// <summary>
        /// Left margin inside gbPath; also used as the list box's first height before OnResize
        /// sizes it.
        /// </summary>
        private const int gbPathPadding = 10;
        /// <summary>
        /// Created separately from the same CamControl so each end of the range can be previewed at
        /// its own time code.
        /// </summary>
        private IMiniCamControl startCam;
        private IMiniCamControl stopCam;
        private RippleDateTimePicker startPicker;
        private RippleDateTimePicker stopPicker;
        private FolderBrowserControl exportPathControl;
        private Label lblExportFolder;
        private Label lblExportFileName;
        private Label lblExportFileExtension;
        private Label lblExportFileList;
        private TextBox txtFileName;
        private ListBox lbFiles;
        private ExportFeedbackControl ctrlFeedback;
        /// <summary>
        /// Taken from the CamControl; the constructor throws if it is null, and it is passed as-is
        /// to the feedback control when exporting.
        /// </summary>
        private ICamPlayer player;

        /// <summary>
        /// Set by SetExtension before InitExportPathControls reads it for the folder filter and the
        /// extension label; if the calls were reordered those would get an empty string.
        /// </summary>
        private string fileExtension = string.Empty;
        private string fileFolder = string.Empty;
        private string exportfilepath = "";
        /// <summary>
        /// Used by the KeyPress filter to drop characters that cannot appear in a file name.
        /// </summary>
        private char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
        /// <summary>
        /// Passed by ref to the feedback control when an export starts and cleared when a Finished
        /// state arrives; while set, OnClosing refuses to close.
        /// </summary>
        private bool bStartExport;
        /// <summary>
        /// Set when the user tries to close during an export, so the ExportState setter closes the
        /// form once the export finishes.
        /// </summary>
        private bool bCloseFormAtFinished;
        /// <summary>
        /// True only if neither mini cam reported a network failure when it was created; when
        /// false, the pickers and the OK button are disabled.
        /// </summary>
        private bool active;

        #endregion

        #region Constructor

        /// <summary>
        /// Throws if camControl or its player is null. InitButtons must run before
        /// InitVideoControls, which may set btnOk.Enabled, and before InitExportPathControls, which
        /// binds btnOk.
        /// </summary>
        public ExportForm(CamControl camControl, DateTime time1, DateTime time2)
        {
            if (camControl == null)
            {
                throw new Exception("Unreferenced CamControl passed to ExportForm");
            }

            player = camControl.CamPlayer;
            if (player == null)
            {
                throw new Exception("Unreferenced CamPlayer passed to ExportForm");
            }

            qualeliaPlayer qualeliaPlayer = player as qualeliaPlayer;
            if(qualeliaPlayer != null)
            {
                // Only a qualeliaPlayer exposes ExportFileDeleted; Dispose removes this
                // subscription again.
                qualeliaPlayer.ExportFileDeleted += new EventHandler(OnExportFileDeleted);
            }

            this.Text = string.Format(Resources.VideoExport, camControl.GetCameraName(), camControl.Server);

            SetExtension(camControl);

            this.Icon = CamviewRibbonButtonImages.GetIcon(CamviewRibbonButtonImageIndex.Export);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            InitButtons();
            InitVideoControls(camControl, time1, time2);
            InitExportPathControls();

            MinimumSize = new Size(600, 650);
        }

        #endregion

        #region Methods

        #region Init

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        private void InitButtons()
        {
            //cancel button
            btnCancel = new Button();
            // Placed from the client size at construction time; the bottom-right anchor keeps it
            // in the corner when OnResize runs.
            btnCancel.Location = new System.Drawing.Point(ClientSize.Width - btnCancel.Width - 12, ClientSize.Height - btnCancel.Height - 6);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Text = Resources.Close;
            // Because this button has DialogResult.Cancel, clicking it closes the dialog through
            // OnClosing, which can veto the close during an export.
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.CausesValidation = false;
            Controls.Add(btnCancel);

            //export button
            btnOk = new Button();
            btnOk.Location = new System.Drawing.Point(btnCancel.Left - btnOk.Width - 6, btnCancel.Location.Y);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Text = Resources.ExportButtonText;
            // btnOk has no DialogResult, so clicking it starts an export without closing the form.
            btnOk.Click += new EventHandler(btnOk_Click);
            Controls.Add(btnOk);

        }

        private void InitVideoControls(CamControl camControl, DateTime time1, DateTime time2)
        {
            // Only gbStart gets a location here; gbStop's location and both group sizes are set in
            // OnResize.
            gbStart = new GroupBox();
            gbStart.Location = new Point(4, 4);
            gbStart.Text = Resources.Start;
            Controls.Add(gbStart);

            gbStop = new GroupBox();
            gbStop.Text = Resources.Stop;
            Controls.Add(gbStop);

            startPicker = new RippleDateTimePicker();
            startPicker.Width = 130;
            startPicker.ShowUpDown = true;
            startPicker.Location = new Point(15, 15);
            startPicker.CustomFormat = Resources.DateTimeFormatDefault;
            startPicker.Format = DateTimePickerFormat.Custom;
            gbStart.Controls.Add(startPicker);

            stopPicker = new RippleDateTimePicker();
            stopPicker.Width = 130;
            stopPicker.ShowUpDown = true;
            stopPicker.Location = new Point(15, 15);
            stopPicker.CustomFormat = Resources.DateTimeFormatDefault;
            stopPicker.Format = DateTimePickerFormat.Custom;
            gbStop.Controls.Add(stopPicker);

            startCam = camControl.CreateMiniCamControl();
            if (startCam == null || startCam.VideoControl == null)
            {
                throw new Exception("Not supported");
            }
            startCam.VideoControl.Location = new Point(15, startPicker.Bottom + 8);
            gbStart.Controls.Add(startCam.VideoControl);


            
 stopCam = camControl.CreateMiniCamControl();
            stopCam.VideoControl.Location = new Point(15, stopPicker.Bottom + 8);
            gbStop.Controls.Add(stopCam.VideoControl);

            active = (!startCam.NetworkFailure && !stopCam.NetworkFailure);
            
            startCam.StatusChanged += new EventHandler<CamStateChangedEventArgs>(OnStatusChanged);
            stopCam.StatusChanged += new EventHandler<CamStateChangedEventArgs>(OnStatusChanged);
            if (active)
            {
                // A time at or before 1 Jan 1970 01:00 counts as unset and becomes the current
                // time, e.g. default(DateTime) is replaced by DateTime.Now.
                if (time1 <= new DateTime(1970, 1, 1, 1, 0, 0))
                {
                    time1 = DateTime.Now;
                }
                if (time2 <= new DateTime(1970, 1, 1, 1, 0, 0))
                {
                    time2 = DateTime.Now;
                }
                // The earlier time always goes to the start picker: time1 10:30 and time2 10:00
                // give start 10:00 and stop 10:30. Each cam is sent to its picker's value.
                if (time1 <= time2)
                {
                    startPicker.Value = time1;
                    startCam.SetGotoTimeCode(startPicker.Value);
                    stopPicker.Value = time2;
                    stopCam.SetGotoTimeCode(stopPicker.Value);
                }
                else
                {
                    startPicker.Value = time2;
                    startCam.SetGotoTimeCode(startPicker.Value);
                    stopPicker.Value = time1;
                    stopCam.SetGotoTimeCode(stopPicker.Value);
                }
            }
            else
            {
                startPicker.Enabled = false;
                stopPicker.Enabled = false;
                btnOk.Enabled = false;
            }
            // Hooked only after the initial values are set, so the setup seeks each cam once,
            // explicitly, rather than through the handler.
            startPicker.ValueChanged += new EventHandler(PickerValueChanged);
            stopPicker.ValueChanged += new EventHandler(PickerValueChanged);
        }

        private void InitExportPathControls()
        {
            gbPath = new GroupBox();
            gbPath.Text = Resources.GbSelectExportPath;
            Controls.Add(gbPath);
            
            //export picker        
            lblExportFolder = new Label();
            lblExportFolder.Location = new Point(gbPathPadding, 20);
            lblExportFolder.Text = Resources.SelectExportPathText;
            lblExportFolder.AutoSize = true;
            gbPath.Controls.Add(lblExportFolder);

            // The starting folder comes from the profile's saveDir entry, and the folder control
            // is given the export extension.
            exportPathControl = new FolderBrowserControl(this, CamViewPlugin.Profiler,
                Resources.ExportPathSelectDescription, 
                CamViewPlugin.Profiler.ReadProfileString("", "saveDir", ""),
                new[] { fileExtension } );

            exportPathControl.Location = new Point(gbPathPadding, lblExportFolder.Bottom + 5);
            gbPath.Controls.Add(exportPathControl);

            //binding
            DataBindings.Add("HasValidExportLocation", exportPathControl, "HasValidPath", false, DataSourceUpdateMode.OnPropertyChanged);
            btnOk.DataBindings.Add("Enabled", this, "HasValidFilename", false, DataSourceUpdateMode.OnPropertyChanged);

            //export list        
            lblExportFileList = new Label();           
            lblExportFileList.Location = new Point(gbPathPadding, exportPathControl.Bottom + 5);
            lblExportFileList.AutoSize = true;
            gbPath.Controls.Add(lblExportFileList);

            // SelectedPath is passed through the LblExportFileListText setter, which formats it
            // with the extension; the label then shows that formatted text.
            DataBindings.Add("LblExportFileListText", exportPathControl, "SelectedPath", true, DataSourceUpdateMode.OnPropertyChanged);
            lblExportFileList.DataBindings.Add("Text", this, "LblExportFileListText", false, DataSourceUpdateMode.OnPropertyChanged);

            //file list
            lbFiles = new ListBox();
            lbFiles.Location = new Point(gbPathPadding, lblExportFileList.Bottom + 4);
            // Only a first size; OnResize gives the list its real width and height.
            lbFiles.Size = new Size(exportPathControl.Width, gbPathPadding);
            lbFiles.SelectionMode = SelectionMode.One;
            gbPath.Controls.Add(lbFiles);

            //binding
            lbFiles.DataBindings.Add("DataSource", exportPathControl, "SelectedPath", true, DataSourceUpdateMode.OnPropertyChanged);
            lbFiles.SelectedValueChanged += new EventHandler(lbFiles_SelectedValueChanged);

            //file name
            lblExportFileName = new Label();
            lblExportFileName.Text = Resources.ExportEnterFileNameText;
            lblExportFileName.AutoSize = true;
            gbPath.Controls.Add(lblExportFileName);

            //file extension
            lblExportFileExtension = new Label();
            lblExportFileExtension.Text = fileExtension;
            lblExportFileExtension.AutoSize = true;
            gbPath.Controls.Add(lblExportFileExtension);

            //filename box
            txtFileName = new TextBox();
            gbPath.Controls.Add(txtFileName);

            //events
            txtFileName.KeyPress += new KeyPressEventHandler(txtFileName_KeyPress);
            txtFileName.TextChanged += new EventHandler(txtFileName_TextChanged);

            // Placed and sized in OnResize between the top of the file list and the file name
            // label.
            ctrlFeedback = new ExportFeedbackControl(true);
            ctrlFeedback.BorderStyle = BorderStyle.FixedSingle;
            gbPath.Controls.Add(ctrlFeedback);
            
            // Changes to the feedback control's ExportState are pushed into this form's
            // ExportState setter, which drives the buttons and the deferred close.
            DataBindings.Add("ExportState", ctrlFeedback, "ExportState", false, DataSourceUpdateMode.OnPropertyChanged);

        }

        #endregion

        #region binding properties

        //binding properties
        private bool _hasValidExportLocation = false;

        /// <summary>
        /// The setter raises HasValidFilename rather than its own name, because only btnOk's
        /// binding depends on it.
        /// </summary>
        public bool HasValidExportLocation
        {
            get { return _hasValidExportLocation; }
            set
            {
                if (_hasValidExportLocation != value)
                {
                    _hasValidExportLocation = value;
                    RaisePropertyChanged("HasValidFilename");
                }
            }
        }

        public bool HasValidFilename
        {
            // Needs a valid folder and a file name that is not blank after trimming, so "   "
            // gives false. The ?. covers the binding reading this value before the text box
            // exists.
            get { return (HasValidExportLocation && !string.IsNullOrEmpty(txtFileName?.Text.Trim())); }
        }

        private string _lblExportFileListText = string.Empty;

        /// <summary>
        /// Formats the path together with the extension, with null treated as empty, and raises a
        /// change only when the formatted text differs.
        /// </summary>
        public string LblExportFileListText
        {
            get { return _lblExportFileListText; }
            set
            {
                string s = string.Format(Resources.ExportLocationFilesLabelFormat,
                        fileExtension, value ?? string.Empty);
                if (_lblExportFileListText != s)
                {
                    _lblExportFileListText = s;
                    RaisePropertyChanged("LblExportFileListText");
                }
            }
        }

        #endregion

        #region Set extension

        private void SetExtension(CamControl camControl)
        {
            // Servers that are not qualelia servers export AVI; qualelia servers, and a null
            // control, get MP4.
            fileExtension = (camControl != null && !camControl.IsQualeliaServer) ? ".avi" : ".mp4";
        }

        #endregion

        #region Event Handlers

        private void txtFileName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // GetInvalidFileNameChars includes the control characters, Backspace among them, so
            // Backspace is let through explicitly to keep deletion working.
            if (e.KeyChar != (char)Keys.Back && invalidFileNameChars.Contains<char>(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void txtFileName_TextChanged(object sender, EventArgs e)
        {
            // Raised on every edit so the binding on btnOk re-reads HasValidFilename.
            this.RaisePropertyChanged("HasValidFilename");
        }

        /// <summary>
        /// Copies the selected file name into the text box without the export extension: "clip.mp4"
        /// with ".mp4" gives "clip". The match is case-sensitive, so "clip.MP4" stays whole, and
        /// clearing the selection clears the box.
        /// </summary>
        private void lbFiles_SelectedValueChanged(object sender, EventArgs e)
        {
            string fileName = string.Empty;
            if (lbFiles.SelectedValue != null)
            {
                fileName = lbFiles.SelectedValue.ToString();
                if (fileName.EndsWith(fileExtension))
                    fileName = fileName.Substring(0, fileName.Length - fileExtension.Length);
            }
            txtFileName.Text = fileName;
        }
        #endregion

        #region Export

        /// <summary>
        /// Joins the folder, a backslash, the trimmed name and the extension: folder D:\out, name "
        /// clip " and ".mp4" give D:\out\clip.mp4. The times come from StartTime and StopTime.
        /// </summary>
        private void StartExport()
        {
            exportfilepath = exportPathControl.SelectedPath + "\\" + txtFileName.Text.Trim() + fileExtension;

            ctrlFeedback.StartExport(
                player,
                exportPathControl.SelectedPath,
                exportfilepath,
                StartTime,
                StopTime,
                false,
                ref bStartExport);
        }


        /// <summary>
        /// The event may be raised on a thread other than the UI thread, so the change notification
        /// is marshalled with Invoke. Re-raising SelectedPath refreshes the file list and its
        /// label.
        /// </summary>
        private void OnExportFileDeleted(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<BaseBindingControl, string>(RaisePropertyChanged), exportPathControl, "SelectedPath");
            }
            else
            {
                RaisePropertyChanged(exportPathControl, "SelectedPath");
            }
        }  
        
        private ExportFeedbackControl.ExportStates _exportState;

        /// <summary>
        /// Acts only on a real change. An error re-enables both buttons so the user can retry.
        /// Success disables OK and refreshes the file list. Exporting disables both buttons. Any
        /// other state leaves only Close enabled. Both Finished states clear bStartExport first, so
        /// a deferred Close is no longer vetoed.
        /// </summary>
        public ExportFeedbackControl.ExportStates ExportState
        {
            get { return _exportState; }
            set
            {
                if (_exportState != value)
                {
                    _exportState = value;
                    switch (_exportState)
                    {
                        case ExportFeedbackControl.ExportStates.FinishedError:
                            bStartExport = false;
                            if (bCloseFormAtFinished) Close();
                            btnCancel.Enabled = true;
                            btnOk.Enabled = true;
                            break;
                        case ExportFeedbackControl.ExportStates.FinishedSuccess:
                            bStartExport = false;
                            if (bCloseFormAtFinished) Close();
                            btnCancel.Enabled = true;
                            btnOk.Enabled = false;
                            RaisePropertyChanged(exportPathControl, "SelectedPath");
                            break;
                        case ExportFeedbackControl.ExportStates.Exporting:
                            btnCancel.Enabled = false;
                            btnOk.Enabled = false;
                            break;
                        default:
                            btnCancel.Enabled = true;
                            btnOk.Enabled = false;
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// During an export, the close is cancelled: the export is told to cancel, the feedback
        /// control's cancel button is disabled, and the form is flagged to close itself when the
        /// Finished state arrives.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (bStartExport)
            {
                qualeliaLogger.DebugFormat("Form closing ... signaling the export thread to cancel and wait until it finished");
 
                //signal the export thread to cancel and wait until it's finished
                ctrlFeedback.Cancel();
                ctrlFeedback.SetCancelButtonState(false);
                bCloseFormAtFinished = true;
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Clears the bindings and detaches handlers before the child controls are disposed.
        /// Removing a handler with a new delegate works because delegates compare equal by target
        /// and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataBindings.Clear();

                qualeliaPlayer qualeliaPlayer = player as qualeliaPlayer;
                if (qualeliaPlayer != null)
                {
                    qualeliaPlayer.ExportFileDeleted -= new EventHandler(OnExportFileDeleted);
                }

                if (startCam != null)
                {
                    startCam.StatusChanged -= new EventHandler<CamStateChangedEventArgs>(OnStatusChanged);
                    startCam.Dispose();
                }
                if (stopCam != null)
                {
                    stopCam.StatusChanged -= new EventHandler<CamStateChangedEventArgs>(OnStatusChanged);
                    stopCam.Dispose();
                }
                if (startPicker != null)
                {
                    startPicker.ValueChanged -= new EventHandler(this.PickerValueChanged);
                    startPicker.Dispose();
                }
                if (stopPicker != null)
                {
                    stopPicker.ValueChanged -= new EventHandler(this.PickerValueChanged);
                    stopPicker.Dispose();
                }
                if (exportPathControl != null)
                {
                    exportPathControl.Dispose();
                }
                if (btnOk != null)
                {
                    btnOk.DataBindings.Clear();
                }
                if (lbFiles != null)
                {
                    lbFiles.DataBindings.Clear();
                    lbFiles.SelectedValueChanged -= new EventHandler(lbFiles_SelectedValueChanged);
                }
                if (txtFileName != null)
                {
                    txtFileName.KeyPress -= new KeyPressEventHandler(txtFileName_KeyPress);
                    txtFileName.TextChanged -= new EventHandler(txtFileName_TextChanged);
                }
                if (lblExportFileList != null)
                {
                    lblExportFileList.DataBindings.Clear();
                }
                if (ctrlFeedback != null)
                {
                    ctrlFeedback.Dispose();
                }

            }
            base.Dispose(disposing);
        }




        #endregion

        #region Events

        private void OnStatusChanged(object sender, CamStateChangedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// A span of zero or less shows a warning and fails. A span over 60 minutes asks for
        /// confirmation, with No as the default: 10:00 to 11:30 shows 90 and fails if the user
        /// declines, while exactly 60 minutes passes without a prompt.
        /// </summary>
        private bool ValidatePickerValues()
        {
            DateTime start = startPicker.Value;
            TimeSpan interval = stopPicker.Value - start;

            if (interval.Ticks <= 0)
            {
                // export_interval_not_right
                MessageBox.Show(this, Resources.ErrorExportStartStopMismatch, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (interval.TotalMinutes > 60)
            {
                // export_interval_very_long
                if (MessageBox.Show(this, String.Format(Resources.ErrorExportRangeTooLarge, (int)interval.TotalMinutes),
                        this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any sender other than startPicker is treated as the stop picker, so only the two pickers
        /// should be wired here.
        /// </summary>
        private void PickerValueChanged(object sender, EventArgs e)
        {
            // Set the cams to the new timecode
            if (sender == (object)startPicker)
            {
                startCam.SetGotoTimeCode(startPicker.Value);
            }
            else
            {
                stopCam.SetGotoTimeCode(stopPicker.Value);
            }
        }

        #region Events
        /// <summary>
        /// The path group keeps its fixed height at the bottom, above the buttons. The list box
        /// fills its left half, and the feedback control, file name label, text box and extension
        /// fill the right half. The two video groups split the space above: a client width of 600
        /// gives halfWidth 300, gbStart 294 wide and gbStop at x 302.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            int halfWidth = ClientSize.Width / 2;

            //Path group
            gbPath.Size = new Size(ClientSize.Width - 8, gbPathHeight);
            gbPath.Location = new Point(4, btnOk.Top - 4 - gbPath.Height);
            exportPathControl.Size = new Size(gbPath.Width - 20, exportPathControl.Height);
            lbFiles.Size = new Size(halfWidth - gbPathPadding, gbPathHeight - lbFiles.Top - 4);

            // Measured up from the bottom of the group, so the label, the text box below it and
            // the padding end at the group's lower edge.
            lblExportFileName.Location = new Point(halfWidth + gbPathPadding, gbPathHeight - lblExportFileName.Height - txtFileName.Height - gbPathPadding - 4);
            lblExportFileExtension.Location = new Point(gbPath.Width - lblExportFileExtension.Width - gbPathPadding, lblExportFileName.Bottom + 4 + Math.Abs(txtFileName.Height - lblExportFileExtension.Height) / 2);
            // The text box runs from the label's left edge to one pixel short of the extension
            // label, which is pinned to the group's right padding.
            txtFileName.Size = new Size(lblExportFileExtension.Left - lblExportFileName.Left - 1, lblExportFileExtension.Height);
            txtFileName.Location = new Point(lblExportFileName.Left, lblExportFileName.Bottom + 4);

            ctrlFeedback.Size = new Size(lblExportFileExtension.Right - txtFileName.Left, lblExportFileName.Top - lbFiles.Top - 4);
            ctrlFeedback.Location = new Point(lblExportFileName.Left, lbFiles.Top);

            //Video groups
            //start
            gbStart.Size = new Size(halfWidth - 6, ClientSize.Height - 36 - gbPath.Height - 4);
            gbStop.Location = new Point(halfWidth + 2, 4);
            gbStop.Size = new Size(halfWidth - 6, gbStart.Height);

            startPicker.Location = new Point((gbStart.ClientSize.Width - startPicker.Width) / 2, 15);
            stopPicker.Location = new Point((gbStop.ClientSize.Width - stopPicker.Width) / 2, 15);

            // Each preview fills its group minus 15 pixels on each side and 4 at the bottom,
            // starting below its picker.
            startCam.VideoControl.Size = new Size(gbStart.Width - 30, gbStart.Height - startCam.VideoControl.Location.Y - 4);
            stopCam.VideoControl.Size = new Size(gbStop.Width - 30, gbStop.Height - stopCam.VideoControl.Location.Y - 4);
        }
        #endregion


        #region Properties

        /// <summary>
        /// Read directly from the pickers each time, so StartExport uses whatever values are shown
        /// when OK is clicked.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return startPicker.Value;
            }
        }
        public DateTime StopTime
        {
            get
            {
                return stopPicker.Value;
            }
        }

        #endregion

        #region EVENT HANDLERS
        /// <summary>
        /// An export starts only if the range passes validation; otherwise Close is re-enabled and
        /// the feedback control is hidden.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (ValidatePickerValues())
            {
                StartExport();
            }
            else
            {
                btnCancel.Enabled = true;
                this.ctrlFeedback.Visible = false;
            }
        }
        #endregion
    }
}
