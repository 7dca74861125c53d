using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Shown while a camera's settings load. Cancel cancels CancelToken; SafeClose closes it from
    /// any thread, also when it is not yet shown.
    /// </summary>
    public class LoadingSettingsWaitForm : XtraForm
    {
        private volatile bool bCloseRequested;

        public CancellationTokenSource CancelToken { get; set; }

        public LoadingSettingsWaitForm()
        {
            Name = "LoadingSettingsWaitForm";
            Text = Properties.Resources.Progress_PleaseWait;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            Size = new System.Drawing.Size(320, 130);
            EditorTable table = new EditorTable();
            table.AddRow(null, new MarqueeProgressBarControl());
            table.AddButton(Properties.Resources.DialogForm_Cancel_Default, (s, e) =>
            {
                CancelToken?.Cancel();
                SafeClose();
            });
            Controls.Add(table);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A close asked for before the form was shown takes effect now.
            if (bCloseRequested)
                Close();
        }

        public void SafeClose()
        {
            bCloseRequested = true;
            if (IsDisposed || !IsHandleCreated)
                return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(SafeClose)); }
                catch (InvalidOperationException) { }
                return;
            }
            Close();
        }
    }
}
