using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Controls.General
{
    /// <summary>
    /// A folder on the recording server: typed, or chosen in the server's folder tree. A folder
    /// the server does not have is reported through Feedback.
    /// </summary>
    public class ServerFolderBrowserControl : BaseQualeliaDxControl
    {
        /// <summary>The result of checking the folder on the server.</summary>
        public class BrowseFeedback
        {
            public BrowseFeedback(bool isError, string message)
            {
                IsError = isError;
                Message = message;
            }

            public bool IsError { get; private set; }
            public string Message { get; private set; }
        }

        private readonly IServerBrowser browser;
        private ButtonEdit txtFolder;
        private string selectedDirectory = string.Empty;
        private BrowseFeedback feedback;
        private bool bReadOnly;

        public ServerFolderBrowserControl(IServerBrowser browser)
        {
            this.browser = browser;
            txtFolder = new ButtonEdit { Dock = DockStyle.Top };
            txtFolder.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton());
            txtFolder.ButtonClick += TxtFolder_ButtonClick;
            txtFolder.Leave += (s, e) => ForceUpdateSelectedPath();
            Controls.Add(txtFolder);
        }

        /// <summary>Shown as the tool tip of the browse field.</summary>
        public string BrowseCaption
        {
            get { return txtFolder.ToolTip; }
            set { txtFolder.ToolTip = value; }
        }

        public string SelectedDirectory
        {
            get { return selectedDirectory; }
            set
            {
                value = value ?? string.Empty;
                if (txtFolder.Text != value)
                    txtFolder.EditValue = value;
                if (selectedDirectory == value)
                    return;
                selectedDirectory = value;
                RaisePropertyChanged("SelectedDirectory");
                CheckDirectory();
            }
        }

        public bool ReadOnly
        {
            get { return bReadOnly; }
            set
            {
                bReadOnly = value;
                txtFolder.ReadOnly = value;
            }
        }

        public BrowseFeedback Feedback
        {
            get { return feedback; }
            private set
            {
                feedback = value;
                RaisePropertyChanged("Feedback");
            }
        }

        /// <summary>
        /// As in .NET, its bindings take hold once it is created: Mono's take the source's folder at once, over the
        /// one its page set first (a new camera's own folder under the storage root became the root itself).
        /// </summary>
        public override BindingContext BindingContext
        {
            get { return Created ? base.BindingContext : null; }
            set { base.BindingContext = value; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            OnBindingContextChanged(EventArgs.Empty);
        }

        /// <summary>Takes the typed folder as the selected one and returns it.</summary>
        public string ForceUpdateSelectedPath()
        {
            SelectedDirectory = txtFolder.Text;
            return SelectedDirectory;
        }

        private void CheckDirectory()
        {
            if (browser == null || string.IsNullOrEmpty(selectedDirectory))
            {
                Feedback = null;
                return;
            }
            try
            {
                Feedback = browser.DirectoryExists(selectedDirectory) ? null :
                    new BrowseFeedback(true, Properties.Resources.CameraConfiguration_StorageNetworkBrowser_InvalidLocation);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "ServerFolderBrowserControl CheckDirectory");
                Feedback = new BrowseFeedback(true, ex.Message);
            }
        }

        private void TxtFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (bReadOnly || browser == null)
                return;
            using (ServerFileBrowseForm dlg = new ServerFileBrowseForm(browser, null))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    SelectedDirectory = dlg.FileName;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                txtFolder.ButtonClick -= TxtFolder_ButtonClick;
            base.Dispose(disposing);
        }
    }
}
