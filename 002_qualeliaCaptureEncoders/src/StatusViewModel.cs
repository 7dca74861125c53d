/*
 * Runs the tray application as an ApplicationContext that owns the notify icon and its menu, the
 * hidden message window, the status form, the log setup and the GigE manager. Status changes
 * travel as posted messages from SendUpdateMgrStatus to StatusMessageWindow, which calls
 * OnStatusUpdate back here to update the menu, the icon and the form. Start, stop and restart
 * drive the manager, and the manager's events come back through OnManagerStateChanged. When the
 * process is not elevated, commands that need admin rights relaunch the executable with the
 * "runas" verb and command-line arguments, and this instance exits. The constructor sets up
 * logging first, then the message window, icon, menu and manager, and only then parses the
 * arguments.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Drawing;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using Microsoft.Win32;
using qualelia.CaptureCAM;

namespace qualelia.Capture.Encoders
{
    internal class StatusViewModel :  ApplicationContext, INotifyPropertyChanged
    {
        #region Command line arguments

        /// <summary>
        /// Compared against each command-line argument after ToUpper, so "/start" matches too.
        /// </summary>
        public static readonly string ArgumentStart = "/START";
        public static readonly string ArgumentForce = "/FORCE";
        public static readonly string ArgumentToggleStart = "/TOGGLE_AUTO";
        public static readonly string ArgumentShow = "/SHOW";

        /// <summary>
        /// Invalid means no elevation command was found on the command line.
        /// </summary>
        internal enum UACCommand { Invalid, Start, ToggleAutomaticStart };

        #endregion


        #region Icons

        internal static Icon EncoderRunningIcon = Properties.Resources.qualeliaEncoder_running;
        /// <summary>
        /// Each tray icon is a small-icon-size copy of the full icon used elsewhere.
        /// </summary>
        private static Icon EncoderRunningNotifyIcon = new Icon(EncoderRunningIcon, SystemInformation.SmallIconSize);

        internal static Icon EncoderStoppedIcon = Properties.Resources.qualeliaEncoder_stopped;
        private static Icon EncoderStoppedNotifyIcon = new Icon(EncoderStoppedIcon, SystemInformation.SmallIconSize);

        internal static Icon EncoderErrorIcon = Properties.Resources.qualeliaEncoder_error;
        private static Icon EncoderErrorNotifyIcon = new Icon(EncoderErrorIcon, SystemInformation.SmallIconSize);
        #endregion

        #region Members

        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenu;

        private ToolStripMenuItem menuStart;
        private ToolStripMenuItem menuStop;
        private ToolStripMenuItem menuRestart;

        private StatusMessageWindow statusMsgWnd;

        private GlobalStatus currentStatus;
        /// <summary>
        /// Set when launched with /START or /TOGGLE_AUTO, which DoUACCommand adds on relaunch. If
        /// the process is still not admin, DisableElevation then returns true, so the instance
        /// shows an error instead of relaunching itself again.
        /// </summary>
        private bool m_bIsAdminAttempted;

        #endregion
        /// <summary>
        /// Set first in ExitThreadCore; until then OnStatusFormClosing turns every close of the
        /// status form into a hide.
        /// </summary>
        public bool Exited { get; private set; }

        public GlobalStatus Status
        {
            get { return currentStatus; }
        }

        #region Logging
        internal static string LogDir = GigE.ClientPath.GetAbsolutePath("Log");
        internal static string LogFile = Path.Combine(LogDir, string.Format("{0}.txt", Properties.Resources.AppName));
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        public StatusViewModel()
        {
            StartLogging();
            qualeliaLogger.LogFormat(Level.Info, "{0} v{1}", Properties.Resources.AppName, AppInfo.GetVersion());

            // Message window creation (for status messages and UAC restart)
            statusMsgWnd = new StatusMessageWindow(this);
            // Created before ParseArguments, so posted status messages have a receiver and
            // ShowError has an owner window.
            statusMsgWnd.CreateHandle(new CreateParams());

            // Setup notify icon
            notifyIcon = new NotifyIcon();
            notifyIcon.Text = Properties.Resources.AppName;
            notifyIcon.Icon = EncoderStoppedNotifyIcon;

            // Create context menu
            contextMenu = new ContextMenuStrip();
            menuStart = new ToolStripMenuItem(Properties.Resources.Start, null, OnContextStartClick);
            menuStop = new ToolStripMenuItem(Properties.Resources.Stop, null, OnContextStopClick);
            menuRestart = new ToolStripMenuItem(Properties.Resources.Restart, null, OnContextRestartClick);
            contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.Status, null, OnContextStatusClick));
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(menuStart);
            contextMenu.Items.Add(menuStop);
            contextMenu.Items.Add(menuRestart);
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.Exit, null, OnContextExitClick));
            notifyIcon.ContextMenuStrip = contextMenu;
            notifyIcon.DoubleClick += OnIconDoubleClick;
            notifyIcon.Visible = true;

            // Setup GigE manager
            this.gigEManager = qualelia.Capture.GigE.CGigEManager.Instance;
            this.gigEManager.HasAdminRights += CanRunMIL;
            gigEManager.GigEFatalError += OnGigEFatalError;
            this.gigEManager.GigEStatusChanged += OnManagerStateChanged;
            this.gigEManager.PropertyChanged += OnPropertyChanged;

            // Act on program arguments
            ParseArguments();
        }

        #region Command line and Mode changes

        /// <summary>
        /// The forced Unloaded update sets up the menu and icon even when currentStatus already
        /// equals Unloaded. If several elevation arguments are given, the last one wins; for
        /// example, "/toggle_auto /start" gives Start. An elevation command returns early, so the
        /// registry autostart and show steps below are then left to DoUACCommand.
        /// </summary>
        private void ParseArguments()
        {
            OnStatusUpdate(GlobalStatus.Unloaded, true);

            bool bShow = false;
            UACCommand cmd = UACCommand.Invalid;
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                string argUpper = arg.ToUpper();
                if (argUpper == ArgumentShow)
                {
                    bShow = true;
                }
                else if (argUpper == ArgumentToggleStart)
                {
                    m_bIsAdminAttempted = true;
                    cmd = UACCommand.ToggleAutomaticStart;
                }
                else if (argUpper == ArgumentStart)
                {
                    m_bIsAdminAttempted = true;
                    cmd = UACCommand.Start;
                }
            }

            // Handle UAC Command only as first option and don't start manager if UAC failes
            if (cmd != UACCommand.Invalid)
            {
                DoUACCommand(cmd, false, bShow);
                return;
            }

            // Automatic start if enabled in registry
            if (RegistryHelper.GetAutoStart())
                StartManager();

            // Show editor if requested
            if (bShow)
                ShowForm();
        }

        /// <summary>
        /// Exited is set first so that closing the form really closes it. The message window is
        /// destroyed, which also stops the registry watcher. The icon is disposed so it leaves the
        /// tray, the manager is stopped, and logging is closed last so the stop is still logged.
        /// </summary>
        protected override void ExitThreadCore()
        {
            Exited = true;
            if (statusForm != null)
            {
                statusForm.Resize -= OnStatusFormResize;
                statusForm.SafeClose();
                statusForm = null;
            }

            if (statusMsgWnd != null)
            {
                statusMsgWnd.DestroyHandle();
                statusMsgWnd = null;
            }

            DisposeIcon();
            StopManager(true);
            StopLogging();

            base.ExitThreadCore();
        }

        private void DisposeIcon()
        {
            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }

        #endregion

        #region properties exposed to status form

        // currently detected GigE SDK, -1 means no SDK detected
        public qualelia.Capture.GigE.GigESDK GetGigESDK()
        {
            // These getters fall back to defaults while gigEManager is null, which happens during
            // RestartManager.
            if (gigEManager != null)
                return gigEManager.Mode;
            else
                return qualelia.Capture.GigE.GigESDK.SDK_UNKNOWN;
        }

        public int[] GetGigESDKVersion()
        {
            if (gigEManager != null)
                return gigEManager.GigESDKVersion;
            else
                return new int[] { };
        }

        public int GetIntelSDKVersion()
        {
            if (gigEManager != null)
                return gigEManager.IntelSDKVersion;
            else
                return 0;
        }

        public int GetNvidiaVersion()
        {
            if (gigEManager != null)
                return gigEManager.NvidiaVersion;
            else
                return 0;
        }

        public List<Tuple<int, qualelia.Capture.GigE.GigEStats>> GetAllMILGrabbers()
        {
            // Unlike the other getters, this returns null rather than an empty list when there is
            // no manager.
            if (gigEManager != null)
                return gigEManager.GetAllGigECameras();
            else
                return null;
        }

        /// <summary>
        /// The same list object the grid logger fills, handed out as is to the status form.
        /// </summary>
        public List<LogEntry> LogData
        {
            get { return logEntries; }
        }

        #endregion

        #region log
        /// <summary>
        /// A failed backup or file logger is ignored, and logging falls back to the in-memory grid
        /// logger alone. If opening the composite fails, the global logger is set to null, but
        /// logEntries and the ItemAdded hook below are still set up from logger1.
        /// </summary>
        private void StartLogging()
        {
            // backup last log 
            try
            {
                qualelia.Utility.FileBackup.Backup(LogFile, LogDir, Properties.Resources.AppName, 10, 20);
            }
            catch
            {
            }

            // The grid logger gets unbuffered, all-level entries, which the status form shows
            // through logEntries.
            GridLogger logger1 = new GridLogger(50);
            logger1.EventFormatter = new qualelia.Logging.EventFormatters.PatternEventFormatter("{ts} [{ln}][{ti}:{tn}] {msg}");
            logger1.IsBufferingEnabled = false;
            logger1.IsContextEnabled = true;
            logger1.Level = Level.All;

            qualelia.Logging.Loggers.FileLogger logger2 = null;
            try
            {
                // The file logger buffers and flushes on a timer and logs from Debug up, while the
                // grid logger takes every level.
                logger2 = Logger.CreateFileLogger(LogFile, "{ts} [{ln}][{ti}:{tn}] {msg}");
                logger2.DailyString = string.Format("{0} v{1}\r\n", Properties.Resources.AppName, AppInfo.GetVersion());
                logger2.IsBufferingEnabled = true;
                logger2.AutoFlushInterval = 1000; // every 1s
                logger2.IsContextEnabled = true;
                logger2.Level = Level.Debug;
                qualelia.CaptureCAM.Utility.Logging.SetMaximumFileSize(logger2);
            }
            catch
            {
                logger2 = null;
            }

            Logger composite;
            if (logger2 != null)
                composite = Logger.CreateCompositeLogger(logger1, logger2);
            else
                composite = logger1;

            composite.IsBufferingEnabled = false;
            composite.BufferSize = 1000;
            composite.Level = Level.All;
            qualeliaLogger.Logger = composite;
            try
            {
                if (qualeliaLogger.Logger != null)
                    qualeliaLogger.Logger.Open();
            }
            catch (Exception)
            {
                qualeliaLogger.Logger = null;
            }

            logEntries = logger1.Entries;
            logger1.ItemAdded += OnLogEntryAdded;
        }

        /// <summary>
        /// Only refreshes when the form has been created; otherwise new entries just accumulate in
        /// logEntries.
        /// </summary>
        private void OnLogEntryAdded(object sender, EventArgs e)
        {
            if (statusForm != null)
                statusForm.RefreshGridData();
        }

        private void StopLogging()
        {
            if (qualeliaLogger.Logger != null)
            {
                qualeliaLogger.Logger.Close();
                qualeliaLogger.Logger = null;
            }
        }

        #endregion

        #region Status changes

        /// <summary>
        /// Repeated statuses are dropped unless bForce is set; for example, a second Ready leaves
        /// the menu, icon and form untouched.
        /// </summary>
        public void OnStatusUpdate(GlobalStatus status, bool bForce = false)
        {
            if (!bForce && currentStatus == status)
                return;

            currentStatus = status;
            UpdateContextMenu(status);
            UpdateIcon(status);
            if (statusForm != null)
                statusForm.UpdateStatus(status);
        }

        /// <summary>
        /// If called off the menu's thread, it re-posts itself with BeginInvoke and returns. A
        /// disposed menu, as after exit, is skipped. Start is enabled only in Unloaded, while Stop
        /// and Restart are enabled only in Ready or Error, so all three are disabled during Loading
        /// and Unloading.
        /// </summary>
        private void UpdateContextMenu(GlobalStatus status)
        {
            if (contextMenu.Disposing || contextMenu.IsDisposed)
                return;

            if (contextMenu.InvokeRequired)
            {
                contextMenu.BeginInvoke(new Action<GlobalStatus>(UpdateContextMenu), new object[] { status });
                return;
            }

            menuStart.Enabled = status == GlobalStatus.Unloaded;
            menuStop.Enabled = (status == GlobalStatus.Error || status == GlobalStatus.Ready);
            menuRestart.Enabled = menuStop.Enabled;
        }
        /// <summary>
        /// Loading shares the running icon with Ready, and Unloading shares the stopped icon with
        /// Unloaded; only the tooltip text tells them apart.
        /// </summary>
        private void UpdateIcon(GlobalStatus status)
        {
            switch (status)
            {
                case GlobalStatus.Unloaded:
                    notifyIcon.Text = Properties.Resources.Stopped;
                    notifyIcon.Icon = EncoderStoppedNotifyIcon;
                    break;
                case GlobalStatus.Loading:
                    notifyIcon.Text = Properties.Resources.Starting;
                    notifyIcon.Icon = EncoderRunningNotifyIcon;
                    break;
                case GlobalStatus.Ready:
                    notifyIcon.Text = Properties.Resources.Ready;
                    notifyIcon.Icon = EncoderRunningNotifyIcon;
                    break;
                case GlobalStatus.Unloading:
                    notifyIcon.Text = Properties.Resources.Stopping;
                    notifyIcon.Icon = EncoderStoppedNotifyIcon;
                    break;
                case GlobalStatus.Error:
                    notifyIcon.Text = Properties.Resources.Error;
                    notifyIcon.Icon = EncoderErrorNotifyIcon;
                    break;
            }
        }
        #endregion

        #region Context Menu handling

        private void OnContextStatusClick(object sender, EventArgs e)
        {
            ShowForm();
        }

        private void OnContextStartClick(object sender, EventArgs e)
        {
            StartManager();
        }

        private void OnContextStopClick(object sender, EventArgs e)
        {
            StopManager(true);
        }

        private void OnContextRestartClick(object sender, EventArgs e)
        {
            RestartManager();
        }

        private void OnContextExitClick(object sender, EventArgs e)
        {
            ExitThread();
        }

        private void OnIconDoubleClick(object sender, EventArgs e)
        {
            ShowForm();
        }

        #endregion

        #region Manager

        /// <summary>
        /// Posts Loading first. bOK becomes true only after LoadMILAsync reports success, and the
        /// finally block posts Error on every other path, including the early returns and
        /// exceptions. For example, an unknown SDK logs, returns, and still ends in Error. Ready is
        /// posted later by OnManagerStateChanged, not here.
        /// </summary>
        public void StartManager()
        {
            SendUpdateMgrStatus(GlobalStatus.Loading);

            bool bOK = false;
            try
            {
                // check for GigE SDK
                if (GigE.CGigEManager.PreferredMode() == GigE.GigESDK.SDK_UNKNOWN)
                {
                    qualeliaLogger.Log(Level.Exception, String.Format(Properties.Resources.MILNotFound, 10));
                    return;
                }

                if (GigE.CWcfManager.Initialize(RegistryHelper.GetPortNr()))
                {
                    GigE.MILLoadReply reply = gigEManager.LoadMILAsync();

                    if (!reply.Success)
                    {
                        qualeliaLogger.Log(Level.Exception, reply.ErrorMsg);
                        return;
                    }
                    else
                        bOK = true;
                }
                else
                {
                    qualeliaLogger.Log(Level.Exception, Properties.Resources.WCFLoadError);
                    return;
                }
            }
            catch (Exception e)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Start GigE Vision manager error: {0}", e.Message);
            }
            finally
            {
                if (!bOK)
                    SendUpdateMgrStatus(GlobalStatus.Error);
            }
        }

        /// <summary>
        /// Does nothing when already Unloaded. With bAsync set, the Stopped transition is raised
        /// here directly, on both the success and the exception path. With bAsync false, as from
        /// RestartManager after its handlers are removed, the status stays at Unloading until the
        /// next StartManager posts Loading.
        /// </summary>
        public void StopManager(bool bAsync)
        {
            if (currentStatus == GlobalStatus.Unloaded)
                return;

            SendUpdateMgrStatus(GlobalStatus.Unloading);
            try
            {
                if (GigE.CGigEManager.PreferredMode() != GigE.GigESDK.SDK_UNKNOWN)
                {
                    GigE.CWcfManager.Uninitialize();
                    if (gigEManager != null)
                    {
                        GigE.MILLoadReply reply = gigEManager.UnloadMIL(bAsync);

                        if (!reply.Success)
                        {
                            qualeliaLogger.LogFormat(Level.Exception, "Stop GigE manager error: {0}", reply.ErrorMsg);
                        }
                    }
                }
                if (bAsync)
                    // do the mode change by ourselves
                    OnManagerStateChanged(this, new GigE.CGigEStatusEventArgs(GigE.ManagerStatus.Stopped, false));
            }
            catch (Exception e)
            {
                qualeliaLogger.LogFormat(Level.Exception, "Stop GigE manager error: {0}", e.Message);
                if (bAsync) // do the mode change by ourselves
                    OnManagerStateChanged(this, new GigE.CGigEStatusEventArgs(GigE.ManagerStatus.Stopped, false));
            }

        }

        /// <summary>
        /// Not elevated: if elevation is disabled, MIL mode and the elevated controls are turned
        /// off and an error is shown. Otherwise the executable is relaunched with "runas" and
        /// /FORCE plus the matching arguments; for example, Start with bShow set gives "/FORCE
        /// /SHOW /START". On success this instance exits, and the method returns false in either
        /// case. Elevated: it toggles autostart if asked, then starts the manager for Start or,
        /// unless bSkipStart is set, when autostart is on. It returns the toggle's result.
        /// </summary>
        internal bool DoUACCommand(UACCommand cmd, bool bSkipStart, bool bShow = false)
        {
            if (!Program.IsAdmin)
            {
                if (DisableElevation())
                {
                    if (gigEManager != null)
                        gigEManager.DisableMILMode();
                    if (statusForm != null)
                        statusForm.DisableElevatedControls();

                    ShowError(Properties.Resources.StopNoAdminError, Properties.Resources.UACCaption);
                    return false;
                }

                // chain up with elevated privilege
                var psi = new ProcessStartInfo();
                psi.ErrorDialog = true;
                psi.UseShellExecute = true;
                psi.Verb = "runas";
                psi.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                psi.FileName = Application.ExecutablePath;
                psi.Arguments = ArgumentForce;
                if (bShow)
                    psi.Arguments += " " + ArgumentShow;
                if (cmd == UACCommand.Start)
                    psi.Arguments += " " + ArgumentStart;
                else if (cmd == UACCommand.ToggleAutomaticStart)
                    psi.Arguments += " " + ArgumentToggleStart;

                try
                {
                    Process.Start(psi);
                    ExitThread();
                }
                catch
                {
                    ShowError(Properties.Resources.StopNoAdminError, Properties.Resources.UACCaption);
                }
                return false; // help calling function to achieve close if running as standard user
            }
            else
            {
                bool bCmdOK = true;
                if (cmd == UACCommand.ToggleAutomaticStart)
                    bCmdOK = ToggleAutoStart();

                if (cmd == UACCommand.Start || (!bSkipStart && RegistryHelper.GetAutoStart()))
                {
                    StartManager();
                }

                if (bShow)
                    ShowForm();

                return bCmdOK;
            }
        }

        /// <summary>
        /// Called by the manager through HasAdminRights. Without admin rights it triggers the
        /// elevated relaunch with Start and refuses, which usually ends this instance.
        /// </summary>
        bool CanRunMIL()
        {
            if (Program.IsAdmin)
                return true;

            DoUACCommand(UACCommand.Start, false);
            return false;
        }

        /// <summary>
        /// Maps manager states to GlobalStatus through posted messages. Loading is ignored because
        /// StartManager already posted it. An ErrorMsg is logged as a warning for Ready and
        /// Stopped, and as an exception for Error.
        /// </summary>
        private void OnManagerStateChanged(object sender, GigE.CGigEStatusEventArgs e)
        {
            switch (e.State)
            {
                case GigE.ManagerStatus.Loading:
                    break; // do nothing
                case GigE.ManagerStatus.Ready:
                    // successfully started
                    qualeliaLogger.Log(Level.Info, Properties.Resources.LogStarted);

                    SendUpdateMgrStatus(GlobalStatus.Ready);
                    
                    if (!String.IsNullOrEmpty(e.ErrorMsg))
                        qualeliaLogger.Log(Level.Warning, e.ErrorMsg);
                    break;
                case GigE.ManagerStatus.Stopped:
                    qualeliaLogger.Log(Level.Info, Properties.Resources.LogStopped);

                    SendUpdateMgrStatus(GlobalStatus.Unloaded);
                    if (!String.IsNullOrEmpty(e.ErrorMsg))
                        qualeliaLogger.Log(Level.Warning, e.ErrorMsg);
                    break;
                case GigE.ManagerStatus.Error:
                    SendUpdateMgrStatus(GlobalStatus.Error);
                    if (!String.IsNullOrEmpty(e.ErrorMsg))
                        qualeliaLogger.Log(Level.Exception, e.ErrorMsg);
                    break;
            }
        }

        private void OnGigEFatalError(object sender, EventArgs e)
        {
            RestartManager();
        }

        /// <summary>
        /// Runs on a task, so callers return at once. The old manager's handlers are removed before
        /// StopManager(false), so its stop events no longer reach here. ClearManager runs outside
        /// the lock, and a fresh Instance is then subscribed only if gigEManager is still null.
        /// StartManager runs on the task's thread, which is why status reaches the UI only through
        /// posted messages.
        /// </summary>
        public void RestartManager()
        {
            Task.Factory.StartNew(() =>
            {
                lock (gigEMgrLock)
                {
                    if (gigEManager != null)
                    {
                        gigEManager.GigEFatalError -= OnGigEFatalError;
                        gigEManager.GigEStatusChanged -= OnManagerStateChanged;
                        gigEManager.PropertyChanged -= OnPropertyChanged;
                        gigEManager.HasAdminRights -= CanRunMIL;
                        StopManager(false);
                        gigEManager = null;
                    }
                }

                GigE.CGigEManager.ClearManager();

                lock (gigEMgrLock)
                {
                    if (gigEManager == null)
                    {
                        gigEManager = GigE.CGigEManager.Instance;
                        gigEManager.HasAdminRights += CanRunMIL;
                        gigEManager.GigEFatalError += OnGigEFatalError;
                        gigEManager.GigEStatusChanged += OnManagerStateChanged;
                        gigEManager.PropertyChanged += OnPropertyChanged;

                    }
                }

                StartManager();
            });
        }

        /// <summary>
        /// False while the manager is being replaced.
        /// </summary>
        public bool IsDiscovering { get { return gigEManager != null && gigEManager.IsDiscovering;  } }
        /// <summary>
        /// Only the manager's discovery flag is forwarded, renamed to this class's IsDiscovering
        /// property for the form's bindings.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == GigE.CGigEManager.IsDiscoveringPropertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsDiscovering"));
            }
        }

        public void Discover()
        {
            if (gigEManager != null)
                gigEManager.Discover();
        }

        #endregion

        #region Status form handling

        private StatusForm statusForm;

        /// <summary>
        /// The form is created once and reused afterwards. Saved layout is loaded and the elevated
        /// controls are disabled at creation only. Each call restores the window from its
        /// minimized, hidden state and brings it to the front.
        /// </summary>
        public void ShowForm()
        {
            if (statusForm == null)
            {
                statusForm = new StatusForm(this);
                statusForm.Resize += OnStatusFormResize;
                statusForm.FormClosing += OnStatusFormClosing;

                FormStateSerializer.LoadSettings(statusForm, "lanreLia", true);
                if (DisableElevation())
                {
                    statusForm.DisableElevatedControls();
                }
            }

            statusForm.WindowState = FormWindowState.Normal;
            statusForm.UpdateStatus(currentStatus);

            statusForm.ShowInTaskbar = true;
            statusForm.Visible = true;
            statusForm.Activate();
        }

        /// <summary>
        /// Layout is saved only from a non-minimized window. Before exit, a close is turned into
        /// minimize and hide and then cancelled, so the same form instance survives for the next
        /// ShowForm.
        /// </summary>
        private void OnStatusFormClosing(object sender, FormClosingEventArgs e)
        {
            if (statusForm.WindowState != FormWindowState.Minimized)
                FormStateSerializer.SaveSettings(statusForm, "lanreLia");

            if (!Exited && statusForm.WindowState != FormWindowState.Minimized)
            {
                statusForm.WindowState = FormWindowState.Minimized;
                statusForm.ShowInTaskbar = false;
                statusForm.Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Minimizing hides the form from the taskbar, so afterwards it can be reached only through
        /// the tray icon.
        /// </summary>
        private void OnStatusFormResize(object sender, EventArgs e)
        {
            if (statusForm.WindowState == FormWindowState.Minimized)
            {
                statusForm.ShowInTaskbar = false;
                statusForm.Visible = false;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Flips the autostart registry setting; on a write failure it shows an error and returns
        /// false, which DoUACCommand passes back to its caller.
        /// </summary>
        private bool ToggleAutoStart()
        {
            if (!RegistryHelper.SetAutoStart(!RegistryHelper.GetAutoStart()))
            {
                ShowError(Properties.Resources.ErrorRegAccess, Properties.Resources.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows nothing once the message window is gone after exit; otherwise that window owns the
        /// dialog.
        /// </summary>
        private void ShowError(string msg, string title)
        {
            if (statusMsgWnd == null)
                return;
            MessageBox.Show(statusMsgWnd, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// Admin returns false. A non-admin returns true when there is no UAC or when elevation was
        /// already tried, and false when UAC is present and no attempt was made, which is the only
        /// case that allows a relaunch.
        /// </summary>
        private bool DisableElevation()
        {
            return !Program.IsAdmin && (!Program.HasUAC() || m_bIsAdminAttempted);
        }

        /// <summary>
        /// Static and message-based, so code on any thread, including manager callbacks and the
        /// RestartManager task, can report a status without a reference to this instance. The
        /// status travels as LParam and is cast back in StatusMessageWindow.WndProc.
        /// </summary>
        public static void SendUpdateMgrStatus(GlobalStatus status)
        {
            Messager.PostMessage((IntPtr)0xffff, StatusMessageWindow.WM_UPDATE_ENC_STATUS, IntPtr.Zero, (IntPtr)(int)status);
        }
        #endregion

        #region Logging
        private List<LogEntry> logEntries;
        #endregion

        /// <summary>
        /// Replaced during RestartManager, and null between the two locked sections there.
        /// </summary>
        private qualelia.Capture.GigE.CGigEManager gigEManager;
        /// <summary>
        /// Taken only in RestartManager, around removing and installing the manager and its
        /// handlers.
        /// </summary>
        private object gigEMgrLock = new object();
    }
}
