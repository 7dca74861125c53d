/*
 * Builds the status window in code and keeps it in step with a view model. The buttons and the
 * auto start check call into the view model, which calls back UpdateStatus, RefreshGridData and
 * DisableElevatedControls; the first two move themselves onto the UI thread. Each time the form
 * becomes visible it reloads everything and enables a one second timer that refreshes only the
 * camera grid. Hiding the form stops the timer. Display handlers turn raw grid values into
 * localized text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using qualelia.Capture.GigE;
using qualelia.Logging;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Status window of the tray program: the manager's state with start and stop, the GigE SDK and
    /// encoder versions, automatic start, the GigE cameras with their statistics (refreshed every
    /// second while shown) and discovery, and the latest log entries.
    /// </summary>
    internal class StatusForm : XtraForm
    {
        private readonly StatusViewModel vm;

        private XtraTabControl tabControl;
        private LabelControl labelStatus;
        private LabelControl labelGigESDK;
        private LabelControl labelIntelVersion;
        private LabelControl labelNvidiaVersion;
        private SimpleButton buttonStart;
        private SimpleButton buttonStop;
        private SimpleButton buttonOpenLogDir;
        private SimpleButton buttonOpenLogFile;
        private CheckEdit checkAutoStart;
        private GridControl gridCameras;
        private GridView viewCameras;
        private SimpleButton buttonDiscover;
        private GridControl gridLog;
        private GridView viewLog;
        private Timer refreshTimer;

        /// <summary>
        /// Indexed by the integer Type of a log entry: 0 is All, 1 is Debug, and so on up to 4,
        /// Exception. Values outside that range keep their default text.
        /// </summary>
        private static readonly Level[] Levels = { Level.All, Level.Debug, Level.Info, Level.Warning, Level.Exception };

        public StatusForm(StatusViewModel vm)
        {
            this.vm = vm;
            InitializeComponent();

            vm.PropertyChanged += OnViewModelPropertyChanged;
            refreshTimer.Tick += (s, e) => RefreshCameras();
            // The timer runs only while the form is shown, so a hidden window does no polling.
            // RefreshAll brings the whole window up to date when it appears.
            VisibleChanged += (s, e) => { refreshTimer.Enabled = Visible; if (Visible) RefreshAll(); };
        }

        private void InitializeComponent()
        {
            Text = Properties.Resources.AppName;
            Icon = Properties.Resources.qualeliaEncoder;
            ClientSize = new Size(640, 400);
            refreshTimer = new Timer { Interval = 1000 };

            tabControl = new XtraTabControl { Name = "tabControl", Dock = DockStyle.Fill };
            var pageGeneral = new XtraTabPage { Name = "pageGeneral", Text = Properties.Resources.TabCaption_General, Image = Properties.Resources.gearwheel_16 };
            var pageGigE = new XtraTabPage { Name = "pageGigE", Text = Properties.Resources.TabCaption_GigE, Image = Properties.Resources.gige };
            var pageLog = new XtraTabPage { Name = "pageLog", Text = Properties.Resources.TabCaption_EventLog, Image = Properties.Resources.document_text_16 };
            tabControl.TabPages.AddRange(new TabPage[] { pageGeneral, pageGigE, pageLog });

            // General: state with start/stop, SDK and encoder versions, automatic start, log files
            var general = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(8) };
            labelStatus = new LabelControl { Name = "labelStatus", AutoSize = false, Width = 500 };
            buttonStart = new SimpleButton { Name = "buttonStart", Text = Properties.Resources.Start, Image = Properties.Resources.media_play_16, AutoSize = true };
            buttonStop = new SimpleButton { Name = "buttonStop", Text = Properties.Resources.Stop, Image = Properties.Resources.media_stop_16, AutoSize = true };
            var startStop = new FlowLayoutPanel { AutoSize = true };
            startStop.Controls.AddRange(new Control[] { buttonStart, buttonStop });
            labelGigESDK = new LabelControl { Name = "labelGigESDK", AutoSize = false, Width = 500 };
            labelIntelVersion = new LabelControl { Name = "labelIntelVersion", AutoSize = false, Width = 500 };
            labelNvidiaVersion = new LabelControl { Name = "labelNvidiaVersion", AutoSize = false, Width = 500 };
            checkAutoStart = new CheckEdit { Name = "checkAutoStart", Text = "checkAutoStart", Width = 300 };
            buttonOpenLogDir = new SimpleButton { Name = "buttonOpenLogDir", Text = "buttonOpenLogDir", Image = Properties.Resources.document_text_16, AutoSize = true };
            buttonOpenLogFile = new SimpleButton { Name = "buttonOpenLogFile", Text = "buttonOpenLogFile", Image = Properties.Resources.document_text_16, AutoSize = true };
            var logButtons = new FlowLayoutPanel { AutoSize = true };
            logButtons.Controls.AddRange(new Control[] { buttonOpenLogDir, buttonOpenLogFile });
            general.Controls.AddRange(new Control[] { labelStatus, startStop, labelGigESDK, labelIntelVersion, labelNvidiaVersion, checkAutoStart, logButtons });
            pageGeneral.Controls.Add(general);

            // GigE: the cameras with their statistics, discovery
            gridCameras = new GridControl { Name = "gridCameras", Dock = DockStyle.Fill };
            viewCameras = new GridView(gridCameras);
            viewCameras.OptionsBehavior.Editable = false;
            foreach (string field in new[] { "CaptureCamName", "MACAddress", "IPAddress", "CameraVendor", "CameraModel", "IsSlave", "HasError",
                "GrabFrameRate", "ProcessedFrames", "CorruptFrames", "MissedFrames", "EncFrames", "EncRejectedFrames", "EncBytes" })
                viewCameras.Columns.AddVisible(field);
            viewCameras.CustomColumnDisplayText += OnCameraDisplayText;
            buttonDiscover = new SimpleButton { Name = "buttonDiscover", Text = "buttonDiscover", Image = Properties.Resources.camera_16, Dock = DockStyle.Bottom };
            pageGigE.Controls.Add(gridCameras);
            pageGigE.Controls.Add(buttonDiscover);

            // Event log: the latest entries of the grid logger
            gridLog = new GridControl { Name = "gridLog", Dock = DockStyle.Fill };
            viewLog = new GridView(gridLog);
            viewLog.OptionsBehavior.Editable = false;
            viewLog.Columns.AddVisible("Type");
            viewLog.Columns.AddVisible("Stamp");
            viewLog.Columns.AddVisible("Message");
            viewLog.CustomColumnDisplayText += OnLogDisplayText;
            gridLog.DataSource = vm.LogData;
            pageLog.Controls.Add(gridLog);

            Controls.Add(tabControl);

            buttonStart.Click += (s, e) => vm.StartManager();
            buttonStop.Click += (s, e) => vm.StopManager(true);
            buttonDiscover.Click += (s, e) => vm.Discover();
            checkAutoStart.Click += OnAutoStartClick;
            buttonOpenLogDir.Click += (s, e) => Open(StatusViewModel.LogDir, Properties.Resources.ErrorOpenLogDir);
            buttonOpenLogFile.Click += (s, e) => Open(StatusViewModel.LogFile, Properties.Resources.ErrorOpenLogFile);
        }

        #region called by the view model

        public void UpdateStatus(GlobalStatus status)
        {
            if (InvokeRequired)
            {
                // Posted to the UI thread with BeginInvoke, so a worker thread that calls this
                // does not wait for the form.
                BeginInvoke(new Action<GlobalStatus>(UpdateStatus), status);
                return;
            }

            string text;
            switch (status)
            {
                case GlobalStatus.Loading: text = Properties.Resources.Starting; break;
                case GlobalStatus.Ready: text = Properties.Resources.Ready; break;
                case GlobalStatus.Unloading: text = Properties.Resources.Stopping; break;
                case GlobalStatus.Error: text = Properties.Resources.Error; break;
                default: text = Properties.Resources.Stopped; break;
            }
            labelStatus.Text = string.Format("{0}: {1}", Properties.Resources.Status, text);
            labelStatus.Appearance.Image = status == GlobalStatus.Error ? Properties.Resources.img_error : Properties.Resources.img_info;
            // as the tray menu: start when unloaded, stop when ready or failed
            buttonStart.Enabled = status == GlobalStatus.Unloaded;
            // Loading and Unloading disable both buttons, so no start or stop can be issued while
            // a transition is under way.
            buttonStop.Enabled = status == GlobalStatus.Ready || status == GlobalStatus.Error;
            RefreshAll();
        }

        public void RefreshGridData()
        {
            // Calls made before the handle exists or after disposal are dropped, because
            // BeginInvoke needs a window handle.
            if (IsDisposed || !IsHandleCreated)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshGridData));
                return;
            }
            gridLog.RefreshDataSource();
        }

        public void DisableElevatedControls()
        {
            // Only the auto start check is disabled, since it is the one control here that goes
            // through DoUACCommand.
            checkAutoStart.Enabled = false;
        }

        #endregion

        private void RefreshAll()
        {
            string sdk;
            switch (vm.GetGigESDK())
            {
                case GigESDK.eBUS: sdk = Properties.Resources.eBUS; break;
                case GigESDK.CVB: sdk = Properties.Resources.CVB; break;
                case GigESDK.MIL: sdk = Properties.Resources.MIL; break;
                default: sdk = Properties.Resources.None; break;
            }
            int[] version = vm.GetGigESDKVersion();
            // Example: eBUS with version {4, 1, 6} shows the eBUS text followed by 4.1.6. A null
            // or empty version shows the SDK name alone.
            labelGigESDK.Text = version != null && version.Length > 0 ? string.Format("{0} {1}", sdk, string.Join(".", version)) : sdk;
            labelIntelVersion.Text = string.Format("{0}: {1}", EncoderType.Intel, VersionText(vm.GetIntelSDKVersion()));
            labelNvidiaVersion.Text = string.Format("{0}: {1}", EncoderType.Nvidia, VersionText(vm.GetNvidiaVersion()));
            checkAutoStart.Checked = RegistryHelper.GetAutoStart();
            buttonDiscover.Enabled = !vm.IsDiscovering;
            RefreshCameras();
            RefreshGridData();
        }

        private static string VersionText(int version)
        {
            // Zero is shown as unavailable. Any other value is shown as its raw integer, not split
            // into major and minor.
            return version != 0 ? version.ToString() : Properties.Resources.Unavailable;
        }

        private void RefreshCameras()
        {
            var cameras = vm.GetAllMILGrabbers();
            // Only the second item of each tuple is bound to the grid, and a null result clears
            // the grid.
            gridCameras.DataSource = cameras != null ? cameras.Select(c => c.Item2).ToList() : null;
        }

        private void OnCameraDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "HasError" && e.Value is bool)
                e.DisplayText = (bool)e.Value ? Properties.Resources.Status_Error : Properties.Resources.Status_Ok;
            else if (e.Column.FieldName == "IsSlave" && e.Value is bool)
                e.DisplayText = (bool)e.Value ? Properties.Resources.MulticastSlave : string.Empty;
        }

        private void OnLogDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "Type" && e.Value is int && (int)e.Value >= 0 && (int)e.Value < Levels.Length)
                e.DisplayText = Levels[(int)e.Value].Name;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsDiscovering is handled. The update is posted through BeginInvoke so it runs
            // on the UI thread whichever thread raised the event.
            if (e.PropertyName != "IsDiscovering" || IsDisposed || !IsHandleCreated)
                return;
            BeginInvoke(new Action(() => buttonDiscover.Enabled = !vm.IsDiscovering));
        }

        private void OnAutoStartClick(object sender, EventArgs e)
        {
            vm.DoUACCommand(StatusViewModel.UACCommand.ToggleAutomaticStart, true);
            // The check box is read back from the registry rather than left in its toggled state,
            // so it shows the actual setting whatever the command did.
            checkAutoStart.Checked = RegistryHelper.GetAutoStart();
        }

        private void Open(string path, string error)
        {
            try
            {
                // Opens the folder or file with its associated program. Any failure is logged and
                // shown in a message box instead of propagating.
                Process.Start(path);
            }
            catch (Exception ex)
            {
                qualeliaLogger.LogFormat(Level.Exception, "{0}: {1}", error, ex.Message);
                MessageBox.Show(this, error, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing keeps the view model from calling into this form after it is
                // disposed.
                vm.PropertyChanged -= OnViewModelPropertyChanged;
                refreshTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
