// Export of one camera's video to a file with its progress (qualelia.View.velveNor): the feedback
// control of the export dialog and the progress dialog of the camera's export command. The export
// itself is the player's (qualeliaPlayer.ExportToVideo); the player offers no way to stop a running
// export, so Cancel only stops the reporting.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;

namespace qualelia.View.velveNor
{
    internal class ExportFeedbackControl : BaseBindingControl, ICCExportProgress
    {
        public enum ExportStates
        {
            Idle,
            Exporting,
            FinishedSuccess,
            FinishedError,
        }

        private readonly ProgressBar progressBar = new ProgressBar() { Dock = DockStyle.Top, Minimum = 0, Maximum = 1000 };
        private readonly Label lblStatus = new Label() { Dock = DockStyle.Fill, AutoSize = false };
        private readonly Button btnCancel = new Button() { Text = "Cancel", Dock = DockStyle.Bottom };
        private ExportStates exportState = ExportStates.Idle;
        private long beginTimeCode;
        private long endTimeCode;
        private volatile bool cancelled;

        public ExportFeedbackControl(bool showCancelButton)
        {
            Controls.Add(lblStatus);
            Controls.Add(progressBar);
            if (showCancelButton)
            {
                Controls.Add(btnCancel);
                btnCancel.Click += (s, e) => Cancel();
            }
        }

        public string ExportError { get; private set; }

        public ExportStates ExportState
        {
            get { return exportState; }
            private set
            {
                if (exportState != value)
                {
                    exportState = value;
                    RaisePropertyChanged("ExportState");
                }
            }
        }

        /// <summary>
        /// Exports begin..end of the player's camera to fileName on a worker thread; bStartExport is
        /// set while the export runs.
        /// </summary>
        public void StartExport(ICamPlayer player, string directory, string fileName, DateTime begin, DateTime end, bool closeWhenFinished, ref bool bStartExport)
        {
            var qp = player as qualeliaPlayer;
            if (qp == null || ExportState == ExportStates.Exporting)
                return;
            cancelled = false;
            beginTimeCode = CCTimeConverter.ConvertToTimestamp(begin);
            endTimeCode = CCTimeConverter.ConvertToTimestamp(end);
            progressBar.Value = 0;
            lblStatus.Text = fileName;
            ExportError = null;
            ExportState = ExportStates.Exporting;
            bStartExport = true;
            System.Threading.ThreadPool.QueueUserWorkItem(o => qp.ExportToVideo(fileName, begin, end, this));
        }

        public void Cancel()
        {
            cancelled = true;
        }

        /// <summary>
        /// Places the control at a row's top (in its parent), in the row's colour, shown only while
        /// it ends above bottomLimit.
        /// </summary>
        public void Update(int top, System.Drawing.Color backColor, int bottomLimit)
        {
            Top = top;
            BackColor = backColor;
            Visible = top + Height <= bottomLimit;
        }

        public void SetCancelButtonState(bool enabled)
        {
            btnCancel.Enabled = enabled;
        }

        void ICCExportProgress.Progress(long timeCode)
        {
            if (cancelled)
                return;
            long span = endTimeCode - beginTimeCode;
            int value = span <= 0 ? progressBar.Maximum : (int)Math.Max(0, Math.Min(progressBar.Maximum, (timeCode - beginTimeCode) * progressBar.Maximum / span));
            OnUi(() => progressBar.Value = value);
        }

        void ICCExportProgress.Finished(bool bSuccess, string error)
        {
            OnUi(() =>
            {
                ExportError = error;
                if (bSuccess)
                    progressBar.Value = progressBar.Maximum;
                lblStatus.Text = bSuccess ? lblStatus.Text : error;
                ExportState = bSuccess ? ExportStates.FinishedSuccess : ExportStates.FinishedError;
            });
        }

        private void OnUi(System.Action action)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }

    /// <summary>
    /// Dialog exporting one camera's video to a file, closing when the export has finished.
    /// </summary>
    internal class ProgressForm : BaseQualeliaDxForm
    {
        private readonly ExportFeedbackControl feedback = new ExportFeedbackControl(false) { Dock = DockStyle.Fill };
        private readonly string fileName;
        private readonly DateTime from;
        private readonly DateTime to;
        private readonly ICamPlayer player;
        private bool exporting;

        public ProgressForm(string fileName, DateTime from, DateTime to, ICamPlayer player)
        {
            this.fileName = fileName;
            this.from = from;
            this.to = to;
            this.player = player;
            Text = System.IO.Path.GetFileName(fileName);
            Width = 400;
            Height = 120;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            Controls.Add(feedback);
            feedback.PropertyChanged += OnFeedbackChanged;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            feedback.StartExport(player, System.IO.Path.GetDirectoryName(fileName), fileName, from, to, true, ref exporting);
            if (!exporting)
                Close();
        }

        private void OnFeedbackChanged(object sender, PropertyChangedEventArgs e)
        {
            if (feedback.ExportState == ExportFeedbackControl.ExportStates.FinishedSuccess)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (feedback.ExportState == ExportFeedbackControl.ExportStates.FinishedError)
            {
                MessageBox.Show(this, feedback.ExportError, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Abort;
                Close();
            }
        }
    }
}
