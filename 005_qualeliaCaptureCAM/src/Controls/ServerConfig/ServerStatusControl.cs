/*
 * Shows the capture server's service state, its normal or panic mode, its version and a grid of
 * client connections grouped by source, with totals above it. The view model owns the data: this
 * control registers itself with it as both service monitor and diagnostics monitor once its handle
 * exists, and the designer's Dispose detaches it again. Status callbacks are re-dispatched through
 * SafeInvoke, then cached and turned into the ServerMode, ServerState and IsPanicMode properties
 * that the labels and the panic button item are bound to. UpdateStatus and ConnectionLost keep the
 * last CCStatus in cachedServerState and call SetServerStatus only on a change, and
 * SetServerStatus then decides whether the view model re-initializes its configuration or resets
 * it.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraPrinting;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections;
using qualelia.View.velveNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Logger = qualelia.CaptureCAM.Utility.Logging;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    [System.Reflection.Obfuscation]
    public partial class ServerStatusControl : BaseQualeliaDxControl, IServiceMonitor, ICamDiagnosticsMonitor
    {
        #region Fields
        /// <summary>
        /// Source of every value shown here. The constructor refuses null, so the rest of the class
        /// dereferences it without checks.
        /// </summary>
        private ServerConfigViewmodel vm;

        /// <summary>
        /// Both bindings target the same ClientConnections property and differ only in their
        /// FormatInfo. They are kept in fields so Dispose can remove their Format handlers.
        /// </summary>
        private Binding connectionsBinding;
        private Binding troughputBinding;

        /// <summary>
        /// Data member names for the bindings in InitBindings, tied to the properties through
        /// nameof so a rename keeps them matching.
        /// </summary>
        private const string ServerModePropName = nameof(ServerMode);
        private const string ServerStatePropName = nameof(ServerState);
        private object uiLock = new object();

        private const string IsPanicModePropName = nameof(IsPanicMode);

        /// <summary>
        /// Last status received, compared with each new one to detect mode or state changes. It
        /// stays null until the first status or connection loss, and Dispose clears it.
        /// </summary>
        private CCStatus cachedServerState;

        /// <summary>
        /// Fore colors that SetServerStatus applies to lblServerMode for panic and normal mode.
        /// </summary>
        private Color ColorPanicMode = Color.Red;
        private Color ColorNormalMode = Color.Black;
        #endregion

        #region Ctor
        /// <summary>
        /// vm must be assigned before SetServiceState runs, because that method writes into it. The
        /// service starts out shown as Loading, and the Username column follows the user-management
        /// switch when that view model exists.
        /// </summary>
        public ServerStatusControl(ServerConfigViewmodel viewmodel) : base(nameof(ServerStatusControl))
        {
            if (viewmodel == null)
            {
                throw new Exception("Unreferenced viewmodel passed in ServerStatusControl ctor");
            }

            vm = viewmodel;
            InitializeComponent();

            SetServiceState(CCServiceStatus.StartPending, CCServiceStatus.Invalid, /*IsLoading*/true, false);
            lblServerMode.Text = string.Empty;

            if (vm.UserMgmtViewModel != null)
            {
                // The column is looked up by field name, which matches colUsername's FieldName
                // "Username" in the designer.
                viewConnections.Columns[nameof(ClientConnectionInfo.Username)].Visible = vm.UserMgmtViewModel.UserMgmtIsEnabled;
            }

            InitBindings();
        }

        #endregion

        /// <summary>
        /// Labels bound to this control's own properties use DataSourceUpdateMode.Never, so data
        /// flows only from the properties to the labels. Each property setter raises its change
        /// notification to refresh them.
        /// </summary>
        private void InitBindings()
        {
            layoutControl1.UseLocalBindingContext = true;
            layoutClientConnectionsHeader.UseLocalBindingContext = true;
            lblServerMode.DataBindings.Add(nameof(lblServerMode.Text), this, ServerModePropName, false, DataSourceUpdateMode.Never);
            lblCaptureService.DataBindings.Add(nameof(lblCaptureService.Text), this, ServerStatePropName, false, DataSourceUpdateMode.Never);

            // Formatting is enabled so the bool IsPanicMode goes through the type converter
            // declared on that property to become a layout item visibility, showing the turn-off
            // button only in panic mode.
            layoutControlItemPanicMode.DataBindings.Add(nameof(LayoutControlItem.Visibility), this, IsPanicModePropName, /*formatting*/true, DataSourceUpdateMode.Never);

            // The bound value itself is not shown: FormatClientConnectionsText replaces it with
            // text built from the binding's FormatInfo, so one list yields both the connection
            // count and the throughput total.
            connectionsBinding = new Binding(nameof(Label.Text), vm, nameof(ServerConfigViewmodel.ClientConnections), /*formatting*/true);
            connectionsBinding.FormatInfo = new ClientInfoListFormatProvider(ClientInfoListFormats.TotalConnections);
            connectionsBinding.Format += this.FormatClientConnectionsText;

            troughputBinding = new Binding(nameof(Label.Text), vm, nameof(ServerConfigViewmodel.ClientConnections), /*formatting*/true);
            troughputBinding.FormatInfo = new ClientInfoListFormatProvider(ClientInfoListFormats.TotalThroughPut);
            troughputBinding.Format += this.FormatClientConnectionsText;

            lblTotalConnections.DataBindings.Add(connectionsBinding);
            lblTotalThroughput.DataBindings.Add(troughputBinding);
            lbServerVersion.DataBindings.Add(nameof(lbServerVersion.Text), vm, nameof(ServerConfigViewmodel.ServerVersion), /*formatting*/false, DataSourceUpdateMode.Never);

            // The grid reads the same list; the designer groups it by the Source column, sorted
            // ascending, with groups auto-expanded.
            gridConnections.DataSource = vm.ClientConnections;

            // One handler serves both view models. Dispose removes both subscriptions.
            vm.PropertyChanged += Viewmodel_PropertyChanged;
            if (vm.UserMgmtViewModel != null)
            {
                vm.UserMgmtViewModel.PropertyChanged += Viewmodel_PropertyChanged;
            }
        }

        #region Event handlers
        /// <summary>
        /// Monitoring is attached here rather than in the constructor, so callbacks start only once
        /// the control has a window handle.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            vm.AttachMonitor(this, this);
        }

        /// <summary>
        /// If SafeInvoke reports that it re-dispatched the call with the same arguments, this pass
        /// returns, and the state is applied only in the dispatched call. While vm.IsInitializing
        /// is true the status is shown as Loading.
        /// </summary>
        public void OnUpdateServiceState(CCServiceStatus newStatus, CCServiceStatus oldStatus, bool accessDenied)
        {
            bool bInvoked = false;
            this.SafeInvoke(new Action<CCServiceStatus, CCServiceStatus, bool>(OnUpdateServiceState), out bInvoked, new object[] { newStatus, oldStatus, accessDenied });
            if (bInvoked)
            {
                return;
            }

            SetServiceState(newStatus, oldStatus, vm.IsInitializing, accessDenied);
        }

        /// <summary>
        /// Puts the display back to Loading with no previous status, as the constructor does.
        /// </summary>
        public void OnStartServiceMonitor()
        {
            SetServiceState(CCServiceStatus.StartPending, CCServiceStatus.Invalid, /*IsLoading*/true, false);
        }

        /// <summary>
        /// While loading, the displayed status is Loading and access denied is suppressed, but the
        /// real values still go to the Cached properties. Restart registration follows transitions:
        /// StopPending to Running registers, leaving Running unregisters, and Invalid to anything
        /// does neither.
        /// </summary>
        private void SetServiceState(CCServiceStatus newStatus, CCServiceStatus oldStatus, bool bIsLoading, bool accessDenied)
        {
            CCServiceStatus realNewStatus = (bIsLoading ? CCServiceStatus.Loading : newStatus);
            vm.ServiceStatus = realNewStatus;
            vm.ServiceStatusCached = newStatus;

            vm.ServiceAccessDenied = !bIsLoading & accessDenied;
            vm.ServiceAccessDeniedCached = accessDenied;

            if (oldStatus == CCServiceStatus.StopPending && newStatus == CCServiceStatus.Running)
            {
                vm.RegisterRestartService();
            }
            else if (oldStatus == CCServiceStatus.Running && newStatus != CCServiceStatus.Running)
            {
                vm.UnRegisterRestartService();
            }
        }
        public void OnLoggedInUserChanged(string user)
        {
            // do nothing
        }

        /// <summary>
        /// Backing text for the server mode label; empty until the first mode change or after
        /// connection loss.
        /// </summary>
        private string _mode = string.Empty;

        /// <summary>
        /// Assigning an equal value raises no notification, so the bound label is refreshed only on
        /// real changes.
        /// </summary>
        public String ServerMode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    RaisePropertyChanged(ServerModePropName);
                }
            }
        }

        /// <summary>
        /// The converter lets the visibility binding turn this bool into a layout item visibility.
        /// </summary>
        [TypeConverter(typeof(LayoutControlItemVisibilityConverter))]
        public bool IsPanicMode
        {
            get
            {
                return _isPanicMode;
            }
            set
            {
                if (_isPanicMode != value)
                {
                    _isPanicMode = value;
                    RaisePropertyChanged(IsPanicModePropName);
                }
            }
        }

        /// <summary>
        /// Backing text for the capture service label, set by SetServerStatus.
        /// </summary>
        private string _state = string.Empty;

        public String ServerState
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(ServerStatePropName);
                }
            }
        }

        /// <summary>
        /// Starts from "0" and fills e.Value in finally, so the label always gets text. A null
        /// sender leaves "0", and any exception is logged and shows "?". The empty format string
        /// leaves the choice of output to the binding's ClientInfoListFormatProvider.
        /// </summary>
        private void FormatClientConnectionsText(object sender, ConvertEventArgs e)
        {
            string text = "0";
            try
            {
                if (sender == null)
                {
                    return;
                }

                text = vm.ClientConnections.ToString(String.Empty, ((Binding)sender).FormatInfo);
            }
            catch (Exception ex)
            {
                Logger.HandleSilent(ex, "ServerStatusControl FormatClientConnectionsText");
                text = "?";
            }
            finally
            {
                e.Value = text;
            }
        }

        /// <summary>
        /// Only UserMgmtIsEnabled matters here. nameof is resolved at compile time, so it needs no
        /// UserMgmtViewModel instance, and the null check guards the actual read.
        /// </summary>
        private void Viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(vm.UserMgmtViewModel.UserMgmtIsEnabled) && vm.UserMgmtViewModel != null)
            {
                viewConnections.Columns[nameof(ClientConnectionInfo.Username)].Visible = vm.UserMgmtViewModel.UserMgmtIsEnabled;
            }
        }
        #endregion

        #region Grid
        /// <summary>
        /// Replaces the drawn text only for group rows of the Source column whose value is a
        /// ClientInfoSource. Other group rows keep the grid's default text.
        /// </summary>
        private void viewConnections_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            var rowInfo = e.Info as GridGroupRowInfo;
            GridColumn column = null;
            if (rowInfo != null && (column = rowInfo.Column) != null && column == colSource)
            {
                var item = viewConnections.GetGroupRowValue(e.RowHandle, column) as ClientInfoSource;
                if (item != null)
                {
                    rowInfo.GroupText = GetGroupRowText(e.RowHandle, item);
                }
            }
        }

        /// <summary>
        /// Gives group rows the same text through the display-text path that CustomDrawGroupRow
        /// sets when drawing.
        /// </summary>
        private void viewConnections_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.IsForGroupRow && e.Value is ClientInfoSource)
            {
                e.DisplayText = GetGroupRowText(e.GroupRowHandle, e.Value as ClientInfoSource);
            }
        }

        /// <summary>
        /// Builds markup with bold, color, underline and italic tags. Example: sequence 3, camera
        /// "Gate", 2 child rows, collapsed, gives "3: Gate (2 …)" using the plural resource. Counts
        /// of 0 or 1 use the singular resource, and the throughput total is appended only when the
        /// group is expanded.
        /// </summary>
        private string GetGroupRowText(int groupRowHandle, ClientInfoSource source)
        {
            int childrenCount = viewConnections.GetChildRowCount(groupRowHandle);
            string thport = string.Empty;
            if (viewConnections.GetRowExpanded(groupRowHandle))
            {
                thport = $" <u><color=#686466>{lblTotalThroughputCaption.Text} <i>{source.GetTotalBps()}</i></color></u>";
            }
            return $"<b><color=#686868>{source.CameraSequence}: {source.CameraName}</color></b> <color=#818181>({childrenCount} {(childrenCount > 1 ? Resources.ServerStatusForm_ConnectionsMultiple : Resources.ServerStatusForm_ConnectionsSingle)})</color>{thport}";
        }

        /// <summary>
        /// Adds the export entry only to row context menus, leaving column and group menus
        /// unchanged.
        /// </summary>
        private void viewConnections_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.MenuType != GridMenuType.Row)
            {
                return;
            }
            DXMenuItem exportToTextMenu = new DXMenuItem(Resources.ExportToText, OnExportToTextFile);
            e.Menu.Items.Add(exportToTextMenu);
        }

        /// <summary>
        /// Writes the grid as it appears on screen to a tab-separated UTF-8 text file, keeping
        /// empty rows and columns. Cancelling the dialog does nothing, and export errors are shown
        /// in an exception dialog instead of being thrown.
        /// </summary>
        private void OnExportToTextFile(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = Resources.ExportToTextFileFilter;
                dlg.AddExtension = true;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        CsvExportOptionsEx options = new CsvExportOptionsEx();
                        options.Separator = "\t";
                        options.Encoding = System.Text.Encoding.UTF8;
                        options.SkipEmptyRows = false;
                        options.SkipEmptyColumns = false;
                        options.ExportType = DevExpress.Export.ExportType.WYSIWYG;
                        options.TextExportMode = TextExportMode.Text;
                        viewConnections.OptionsPrint.ShowPrintExportProgress = false;
                        viewConnections.ExportToCsv(dlg.FileName, options);
                    }
                    catch (Exception exc)
                    {
                        DialogForm.ShowException(Program.Base, exc.Message);
                    }
                }
            }
        }
        #endregion

        #region ICamDiagnosticsMonitor
        /// <summary>
        /// Ignored until the live server view model is initialized. The -1 defaults make the first
        /// status count as a change unless it reports -1 itself. A null status is handled as a lost
        /// connection.
        /// </summary>
        public void UpdateStatus(String servername, CCStatus status)
        {
            bool modeChanged = false;
            bool statusChanged = false;
            int previousMode = -1;
            int previousState = -1;
            if (!vm.LiveServerVm.IsInitialized)
            {
                return;
            }
            bool isV4 = false;
            // isV4 tells whether the server is at least 4.0.0, and bVersionFound whether that
            // could be determined. While the version is unknown, every status triggers a refresh.
            bool bVersionFound = vm.LiveServerVm.TryCheckMinimalVersion(4, 0, 0, out isV4);
            if (cachedServerState != null)
            {
                previousMode = cachedServerState.ServerMode;
                previousState = cachedServerState.GetServerStatus(isV4);
            }

            if (status != null)
            {
                // The cache is replaced before SetServerStatus runs, because that method reads
                // cachedServerState instead of its arguments.
                cachedServerState = status;

                modeChanged = (previousMode != status.ServerMode);
                statusChanged = (previousState != status.GetServerStatus(isV4));

                if (!bVersionFound || modeChanged || statusChanged)
                {
                    SetServerStatus(modeChanged, statusChanged, false, isV4, bVersionFound);
                }
            }
            else
            {
                ConnectionLost(null);
            }
        }

        public void UpdateCameraStatus(String servername, CameraStatus camerastatus, bool detailsOnly)
        {
            // do nothing
        }

        public void SetLicenseInfo(String servername, LicenseInfo licenseInfo)
        {
            // do nothing
        }

        /// <summary>
        /// Re-dispatched through SafeInvoke like the service callbacks, so the bound connection
        /// list is updated from the dispatched call.
        /// </summary>
        public void SetClientsInfo(String servername, List<ClientConnectionInfo> clientsInfo)
        {

            bool bInvoked = false;
            this.SafeInvoke(new Action<String, List<ClientConnectionInfo>>(SetClientsInfo), out bInvoked, new object[] { servername, clientsInfo });
            if (bInvoked)
            {
                return;
            }
            vm.UpdateClientConnection(clientsInfo);
        }

        /// <summary>
        /// Of the monitor flags in this class, only MonitorClientsInfo returns true. Camera status,
        /// statistics, license and RTSP information are not requested, and the matching callbacks
        /// do nothing.
        /// </summary>
        public bool MonitorLicense
        {
            get
            {
                return false;
            }
        }

        public bool MonitorClientsInfo
        {
            get
            {
                return true;
            }
        }

        public bool MonitorCameraStatus
        {
            get
            {
                return false;
            }
        }

        public bool MonitorCameraStatusOnly
        {
            get
            {
                return false;
            }
        }

        public string CameraIdToMonitor
        {
            get
            {
                return null;
            }
        }

        public void UpdateCameraStatistics(List<byte[]> diagnostics)
        {
            //do nothing
        }

        public bool MonitorCameraStatistics { get { return false; } }

        public bool MonitorRtspClientsInfo { get { return false; } }

        public List<DiagnoseRequest> GetCameraStatisticsRequests()
        {
            return null;
        }

        /// <summary>
        /// Marks the cached state as stopped, creating an empty CCStatus if none was received yet.
        /// It refreshes only when that changed something, so repeated losses do not redraw. The
        /// connectionlost flag makes SetServerStatus clear the mode display.
        /// </summary>
        public void ConnectionLost(String servername)
        {
            if (!vm.LiveServerVm.IsInitialized)
            {
                return;
            }
            bool isV4 = false;
            bool versionFound = vm.LiveServerVm.TryCheckMinimalVersion(4, 0, 0, out isV4);

            bool statusChanged = false;
            if (cachedServerState == null)
            {
                cachedServerState = new CCStatus();
                statusChanged = true;
            }
            if (!cachedServerState.CheckRunStatus(ServerRunState.ServerStopped, isV4))
            {
                cachedServerState.SetRunStatus(ServerRunState.ServerStopped, isV4);
                statusChanged = true;
            }
            if (statusChanged)
            {
                SetServerStatus(false, true, true, isV4, versionFound);
            }
        }

        /// <summary>
        /// After re-dispatch, publishes the cached status to the view model, then updates the mode
        /// section and the service state section independently, each guarded by its own change
        /// flag.
        /// </summary>
        private void SetServerStatus(bool modeChanged, bool statusChanged, bool connectionlost, bool isV4, bool versionFound)
        {
            bool bInvoked = false;
            this.SafeInvoke(new Action<bool, bool, bool, bool, bool>(SetServerStatus), out bInvoked, new object[] { modeChanged, statusChanged, connectionlost, isV4, versionFound });
            if (bInvoked)
            {
                return;
            }

            vm.CaptureStatus = cachedServerState;

            if (modeChanged && cachedServerState != null)
            {
                int mode = cachedServerState.ServerMode;
                // Bit 0 of ServerMode selects panic mode. For example mode 3 gives 3 & 1 = 1,
                // panic, and mode 2 gives 0, normal.
                IsPanicMode = (mode & 1) == 1;
                String servermode = IsPanicMode ? Resources.ServerMode_PanicOn : Resources.ServerMode_Normal;
                ServerMode = servermode;
                var newModeColor = IsPanicMode ? ColorPanicMode : ColorNormalMode;
                if (lblServerMode.Appearance.ForeColor != newModeColor)
                {
                    lblServerMode.Appearance.ForeColor = newModeColor;
                }
            }
            else if (connectionlost)
            {
                // A lost connection hides the turn-off button and blanks the mode text instead of
                // keeping a stale mode.
                IsPanicMode = false;
                ServerMode = string.Empty;
            }

            // Runs on every refresh while the version is unknown, otherwise only on a status
            // change with a cached state. The running, starting and stopping branches apply only
            // when the version is known.
            if (!versionFound || (statusChanged && cachedServerState != null))
            {
                // Defaults describe a stopped service; only the running branch switches to the
                // running color.
                Color foreColor = ServerStatusConverter.ServiceStoppedBackground;
                string captureState = string.Empty;
                bool canConfigure = false;
                bool needsReset = false;
                if (versionFound && cachedServerState.CheckRunStatus(ServerRunState.ServerRunning, isV4))
                {
                    foreColor = ServerStatusConverter.ServiceRunningBackground;
                    captureState = Resources.CCServerState_Running;
                    // Configuration is initialized only when the view model is not already ready
                    // to configure, which avoids re-initializing on each running status.
                    canConfigure = !vm.ServerIsReadyToConfigure;
                }
                else if (versionFound && cachedServerState.CheckRunStatus(ServerRunState.ServerStarting, isV4))
                {
                    captureState = Resources.CCServerState_Starting;
                    canConfigure = !vm.ServerIsReadyToConfigure;
                }
                else if (versionFound && cachedServerState.CheckRunStatus(ServerRunState.ServerStopping, isV4))
                {
                    captureState = Resources.CCServerState_Stopping;
                    // A stopping server resets the configuration only if it had been ready.
                    needsReset = vm.ServerIsReadyToConfigure;
                }
                else if (!versionFound || cachedServerState.CheckRunStatus(ServerRunState.ServerStopped, isV4))
                {
                    if (versionFound && isV4)
                    {
                        // Traced on ServerStateV4: 0x0050 fails the 0xFF00 mask and gives the
                        // no-license text, 0x0400 passes it and hits 0x0c00 for the
                        // expired-license text, and 0x0100 gives plain stopped.
                        if ((cachedServerState.ServerStateV4 & 0xFF00) == 0)
                        {
                            captureState = Resources.CCServerState_NoLicense;
                        }
                        else if ((cachedServerState.ServerStateV4 & 0x0c00) != 0)
                        {
                            captureState = Resources.CCServerState_ExpiredLicense;
                        }
                        else
                        {
                            captureState = Resources.CCServerState_Stopped;
                        }
                    }
                    else if (!versionFound && cachedServerState != null && cachedServerState.IsAlive())
                    {
                        bool isNewVersion = false;
                        CCServer server = vm.LiveServerVm;
                        if (!server.TryCheckMinimalVersion(4, 0, 0, out isNewVersion))
                        {
                            int major, minor, buildno;
                            if (server.GetVersion(true, CancellationToken.None, out major, out minor, out buildno))
                            {
                                if (server.TryCheckMinimalVersion(4, 0, 0, out isNewVersion))
                                {
                                    canConfigure = true;
                                    if (cachedServerState.CheckRunStatus(ServerRunState.ServerStarting, isNewVersion))
                                    {
                                        captureState = Resources.CCServerState_Starting;
                                    }
                                    else
                                    {
                                        captureState = Resources.CCServerState_Running;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The version became known after UpdateStatus checked it, so the
                            // server is treated as starting and configurable.
                            canConfigure = true;
                            captureState = Resources.CCServerState_Starting;
                        }
                    }
                    else
                    {
                        captureState = Resources.CCServerState_Stopped;
                    }

                    // Every stopped or unknown-version outcome that cannot configure forces a
                    // reset.
                    if (!canConfigure)
                    {
                        needsReset = true;
                    }
                }
                // Setting ServerState refreshes the bound capture service label. The color is
                // assigned only when it differs.
                ServerState = captureState;
                if (lblCaptureService.Appearance.ForeColor != foreColor)
                {
                    lblCaptureService.Appearance.ForeColor = foreColor;
                }
                // While the view model is applying, neither initialization nor reset is started;
                // only the labels change.
                if (!vm.IsApplying)
                {
                    if (canConfigure)
                    {
                        vm.InitServerConfig(/*resetSelection*/true);
                    }
                    else if (needsReset)
                    {
                        vm.Reset(/*force*/true);
                    }
                }
            }
        }

        public bool ForceUpdate
        {
            get;
            set;
        }

        #endregion
        /// <summary>
        /// Backing field for IsPanicMode; false until a mode with bit 0 set arrives.
        /// </summary>
        private bool _isPanicMode;

        /// <summary>
        /// The button is visible only while IsPanicMode is true. The label and the button change
        /// when the next status reports the new mode, not on click.
        /// </summary>
        private void btTurnOffPanic_Click(object sender, EventArgs e)
        {
            vm.TurnOffPanicMode();
        }
    }
}
