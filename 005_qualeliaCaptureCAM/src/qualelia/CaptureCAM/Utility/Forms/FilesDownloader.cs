using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.ServiceReference;

namespace qualelia.CaptureCAM.Utility.Forms
{
    /// <summary>
    /// Downloads files of a server into a local folder while showing the progress; the dialog ends
    /// with OK when every file was saved, with Abort at the first file that could not be.
    /// </summary>
    public class FilesDownloader : XtraForm
    {
        private readonly IServerBrowser server;
        private readonly ServerFileInfo[] files;
        private readonly string destDir;
        private readonly string sourceFolder;
        private readonly ProgressBar progress;
        private readonly Label lblFile;

        /// <summary>sourceFolder: server folder of file names given without one.</summary>
        public FilesDownloader(IServerBrowser server, ServerFileInfo[] files, string destDir, string sourceFolder = null)
        {
            this.server = server;
            // A null array counts as empty; the dialog then ends with OK at once.
            this.files = files ?? new ServerFileInfo[0];
            this.destDir = destDir;
            this.sourceFolder = sourceFolder;
            Name = "FilesDownloader";
            Text = Name;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(400, 60);
            lblFile = new Label { Dock = DockStyle.Top, Height = 24 };
            // One progress step per file, with at least 1 so an empty list still has a range.
            progress = new ProgressBar { Dock = DockStyle.Bottom, Maximum = Math.Max(1, this.files.Length) };
            Controls.Add(progress);
            Controls.Add(lblFile);
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Files are fetched one at a time on the thread pool. Each await resumes on the UI
            // thread, so the label and progress bar can be set directly.
            foreach (ServerFileInfo file in files)
            {
                string serverPath = string.IsNullOrEmpty(sourceFolder)
                    ? file.FileName
                    : qualelia.CaptureCAM.Forms.ServerFileBrowseForm.CombineServerPath(sourceFolder, file.FileName);
                lblFile.Text = serverPath;
                bool saved = await Task.Run(() => Download(serverPath));
                // The dialog may have been closed during the download. Its controls are then left
                // alone and the remaining files are skipped.
                if (IsDisposed)
                    return;
                if (!saved)
                {
                    DialogResult = DialogResult.Abort;
                    return;
                }
                progress.Value++;
            }
            DialogResult = DialogResult.OK;
        }

        private bool Download(string serverPath)
        {
            try
            {
                using (Stream stream = server.DownloadFile(serverPath))
                {
                    // A null stream counts as a failed file and ends the dialog with Abort.
                    if (stream == null)
                        return false;
                    // Only the last path segment, split at either slash, becomes the local name,
                    // e.g. "a/b\c.avi" gives "c.avi". An existing file of that name is
                    // overwritten.
                    string name = serverPath.Substring(serverPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                    using (var target = File.Create(Path.Combine(destDir, name)))
                        stream.CopyTo(target);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "FilesDownloader Download {0}", serverPath);
                return false;
            }
        }
    }
}
