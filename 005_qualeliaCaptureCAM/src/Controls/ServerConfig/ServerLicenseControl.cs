/*
 * Shows a server's license state in a DevExpress panel with three parts: general license facts, a
 * list of server licenses with frame-rate and live-stream gauges, and a grid of license options.
 * Every binding is one-way from the license view model. The control registers itself as a
 * diagnostics monitor once its window handle exists, and it detaches in Dispose. Status, license
 * and client callbacks share a cached status guarded by a lock, derive a server state number from
 * it, and pass that number to the view model. Updates go through SafeInvoke to reach the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.HitInfo;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.License;
using qualelia.CaptureCAM.Properties;
using qualelia.View.velveNor;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ServerLicenseControl : BaseQualeliaDxControl, ICamDiagnosticsMonitor, IBodyControlWatcher
    {
        private const int LabelTextboxMargin = 3; 
        /// <summary>
        /// Used as the right padding of the three server-license layout items, which puts a gap
        /// between the license list and each gauge.
        /// </summary>
        private const int ColumnMargin = 10;
        private const int FormMargin = 6;

        /// <summary>
        /// Source of every binding. The constructor rejects a null view model and a null
        /// LicenseInfo, so later code dereferences LicenseInfo without checks.
        /// </summary>
        private readonly ServerConfigViewmodel vm;
        /// <summary>
        /// Options shown in the grid, in the order they were bound. Grid rows map back to this list
        /// through GetDataSourceRowIndex, and Dispose walks it to remove the change handlers.
        /// </summary>
        private List<CCLicenseOption> options;


        /// <summary>
        /// Non-null only while the FPS hint is shown. GetTooltipArgs uses it as a flag so the
        /// tooltip is built once per hover, and HideToolTip resets it.
        /// </summary>
        private ToolTipControllerShowEventArgs fpsTooltipArgs;
        /// <summary>
        /// Super tooltip behind the FPS hint; it is disposed when the hint hides and again in
        /// Dispose.
        /// </summary>
        private SuperToolTip fpsSTT;

        /// <summary>
        /// Cached state last reported from the server
        /// </summary>
        private CCStatus cachedServerState;
        /// <summary>
        /// Set by a shutting-down status or by ForceUpdate = true. Only SetLicenseInfo clears it.
        /// </summary>
        private bool forceUpdateLicenses;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lblLicenseType;
        private DevExpress.XtraBars.Navigation.AccordionControl accordeon;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordeonGeneral;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordeonOptions;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer contentContainerGeneral;
        private DevExpress.XtraLayout.LayoutControl layoutGeneral;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.LabelControl lblLicenseTimeLimit;
        private DevExpress.XtraEditors.LabelControl lblHwId;
        private DevExpress.XtraEditors.LabelControl lblCustomer;
        private DevExpress.XtraEditors.LabelControl lblSerialNr;
        private DevExpress.XtraEditors.LabelControl lblTimeLimitCaption;
        private DevExpress.XtraEditors.LabelControl lblDongleHwIdCaption;
        private DevExpress.XtraEditors.LabelControl lblCustomerCaption;
        private DevExpress.XtraEditors.LabelControl lblLicenseNrCaption;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer contentContainerOptions;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer contentContainerServerLicense;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordeonServerLicense;
        private DevExpress.XtraGauges.Win.GaugeControl gaugeControlFPS;
        private DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge gaugeFPS;
        private DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleBackgroundLayerComponent arcScaleBackgroundLayerComponent1;
        private DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleComponent arcScaleFPS;
        private DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleNeedleComponent arcScaleNeedleComponent1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.LayoutControl layoutServer;
        private qualelia.CaptureCAM.Controls.General.CheckedListBoxControlEx lbServerLicenses;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem19;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem18;
        private DevExpress.XtraGauges.Win.GaugeControl gaugeControlStreams;
        private DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge circularGauge1;
        private DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleBackgroundLayerComponent arcScaleBackgroundLayerComponent2;
        private DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleComponent arcScaleStreams;
        private DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleNeedleComponent arcScaleNeedleComponent2;
        private DevExpress.XtraLayout.SimpleLabelItem lblFps;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem20;
        private DevExpress.XtraLayout.SimpleLabelItem lblStream;
        private DevExpress.XtraLayout.SimpleLabelItem lblServerLicenseCaption;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraGrid.GridControl gridOptions;
        private DevExpress.XtraGrid.Views.Grid.GridView gridviewOptions;
        private DevExpress.XtraGrid.Columns.GridColumn colDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colValue;
        private DevExpress.XtraGrid.Columns.GridColumn colInUse;
        private DevExpress.XtraGrid.Columns.GridColumn colLeft;
        private DevExpress.Utils.ToolTipController tooltipControllerFps;
        private DevExpress.XtraEditors.LabelControl lblEUPCaption;
        private DevExpress.XtraEditors.LabelControl lblEUP;
        private DevExpress.XtraEditors.LabelControl lblGracePeriod;
        private DevExpress.XtraEditors.LabelControl lblGracePeriodCaption;
        private DevExpress.XtraEditors.LabelControl lblBuildCaption;
        private DevExpress.XtraEditors.LabelControl lblBuildDate;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutGraceCaption;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutEUP;
        private DevExpress.XtraLayout.LayoutControlItem layoutGrace;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemOldServerVersion;
        private DevExpress.XtraLayout.LayoutControlItem layoutEUPCaption;

        /// <summary>
        /// Guards cachedServerState. Every callback returns without doing anything when Locker
        /// reports the lock was not acquired.
        /// </summary>
        private readonly Object serverStateLock = new Object();

        /// <summary>
        /// Both null checks run before InitializeComponent, so a bad argument throws before any
        /// designer components exist.
        /// </summary>
        public ServerLicenseControl(ServerConfigViewmodel dataContext)
        {
            if (dataContext == null)
                throw new Exception("Unreferenced ServerConfigViewmodel passed to ServerLicenseControl");
            if (dataContext.LicenseInfo == null)
                throw new Exception("Unreferenced CCLicense passed to ServerLicenseControl");

            vm = dataContext;

            InitializeComponent();

            // For a server that is not v4, the server-license section is collapsed and disabled.
            // For a v4 server, the warning row in the general table is hidden instead.
            if (!dataContext.LicenseInfo.ServerIsV4)
            {
	            accordeonServerLicense.Expanded = false;
                accordeonServerLicense.Enabled = false;
            }
            else
            {
                layoutControlItemOldServerVersion.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }

            InitBindings();
        }

        /// <summary>
        /// All bindings use DataSourceUpdateMode.Never, so the labels and gauges only display
        /// values and never write back. Bindings created with formatting enabled convert the source
        /// value to the type of the target property.
        /// </summary>
        private void InitBindings()
        {
            layoutGeneral.UseLocalBindingContext = true;

            layoutServer.UseLocalBindingContext = true;

            lblLicenseType.DataBindings.Add("Text", vm.LicenseInfo, "LicenseType", false, DataSourceUpdateMode.Never);
            lblLicenseType.DataBindings.Add("ForeColor", vm.LicenseInfo, "LicenseTypeForeground", false, DataSourceUpdateMode.Never);
            lblLicenseType.DataBindings.Add("BackColor", vm.LicenseInfo, "LicenseTypeBackground", false, DataSourceUpdateMode.Never);

            lblSerialNr.DataBindings.Add("Text", vm.LicenseInfo, "SerialNr", false, DataSourceUpdateMode.Never);
            lblCustomer.DataBindings.Add("Text", vm.LicenseInfo, "Customer", false, DataSourceUpdateMode.Never);
            lblHwId.DataBindings.Add("Text", vm.LicenseInfo, "HwId", false, DataSourceUpdateMode.Never);

            lblBuildDate.DataBindings.Add("Text", vm.LicenseInfo, "BuildDays", true, DataSourceUpdateMode.Never);
            lblEUP.DataBindings.Add("Text", vm.LicenseInfo, "EUP", true, DataSourceUpdateMode.Never);
            lblGracePeriod.DataBindings.Add("Text", vm.LicenseInfo, "GraceDays", false, DataSourceUpdateMode.Never);
            lblGracePeriod.DataBindings.Add("ForeColor", vm.LicenseInfo, "GraceDaysForeground", false, DataSourceUpdateMode.Never);

            // The EUP caption, the EUP value, the grace caption and the grace value all bind
            // Visibility to the same source property, so these rows always show or hide together.
            layoutEUP.DataBindings.Add("Visibility", vm.LicenseInfo, "EupActivated", true, DataSourceUpdateMode.Never);
            layoutEUPCaption.DataBindings.Add("Visibility", vm.LicenseInfo, "EupActivated", true, DataSourceUpdateMode.Never);
            layoutGraceCaption.DataBindings.Add("Visibility", vm.LicenseInfo, "EupActivated", true, DataSourceUpdateMode.Never);
            layoutGrace.DataBindings.Add("Visibility", vm.LicenseInfo, "EupActivated", true, DataSourceUpdateMode.Never);

            lblLicenseTimeLimit.DataBindings.Add("Text", vm.LicenseInfo, "TimeLimit", false, DataSourceUpdateMode.Never);
            lblLicenseTimeLimit.DataBindings.Add("ForeColor", vm.LicenseInfo, "TimeLimitForeground", false, DataSourceUpdateMode.Never);

            // Indices 0 and 1 are always bound. Indices 4, 5 and 7 are added for v4, and index 8
            // only when Capabilities is non-null and entry 11 is set. For example, a server that
            // is not v4 gives 2 rows, and a v4 server with that capability gives 6. The order of
            // the calls sets the grid row order.
            options = new List<CCLicenseOption>();
            BindLicenseOption(0);
            BindLicenseOption(1);
            if (vm.LiveServerVm.IsV4)
            {
                BindLicenseOption(4);
                BindLicenseOption(5);
                BindLicenseOption(7);
                if (vm.LiveServerVm.Capabilities != null && vm.LiveServerVm.Capabilities[11])
                    BindLicenseOption(8);
            }
            
            // The grid reads the finished list. Later value changes reach it only through
            // RefreshDataSource in option_OnOptionChanged.
            gridOptions.DataSource = options;
            
            // The source of these bindings is the ServerLicense object itself, not a path through
            // LicenseInfo. The gauges follow that instance's properties, and the designer MaxValue
            // settings of 960 and 48 are replaced.
            arcScaleFPS.DataBindings.Add("Value", vm.LicenseInfo.ServerLicense, "CurrFps", false, DataSourceUpdateMode.Never);
            arcScaleFPS.DataBindings.Add("MaxValue", vm.LicenseInfo.ServerLicense, "FrameRate", false, DataSourceUpdateMode.Never);
            arcScaleStreams.DataBindings.Add("Value", vm.LicenseInfo.ServerLicense, "CurrStreams", false, DataSourceUpdateMode.Never);
            arcScaleStreams.DataBindings.Add("MaxValue", vm.LicenseInfo.ServerLicense, "LiveStreams", false, DataSourceUpdateMode.Never);
            // The minor tick count also tracks LiveStreams, so the stream gauge has as many minor
            // ticks as there are licensed streams.
            arcScaleStreams.DataBindings.Add("MinorTickCount", vm.LicenseInfo.ServerLicense, "LiveStreams", true, DataSourceUpdateMode.Never);
            
            // The list shows every server license by Name. Its CheckedItem follows
            // LicenseInfo.ServerLicense, so the checked entry marks the active license, and the
            // user cannot change it because the list is read-only with no selection.
            lbServerLicenses.DataSource = vm.LicenseInfo.ServerLicenses;
            lbServerLicenses.DisplayMember = "Name";

            
            lbServerLicenses.DataBindings.Add("CheckedItem", vm.LicenseInfo, "ServerLicense", false, DataSourceUpdateMode.Never);

            lblFps.DataBindings.Add("Text", vm.LicenseInfo.ServerLicense, "FrameRateDescription", false, DataSourceUpdateMode.Never);
            lblStream.DataBindings.Add("Text", vm.LicenseInfo.ServerLicense, "LiveStreamsDescription", false, DataSourceUpdateMode.Never);
        }

        /// <summary>
        /// Throws for an index outside the Options array; with 8 options, for example, index 8
        /// throws. SetDescription is given the index, so the description depends on position. Each
        /// call adds a row and a handler, so binding the same index twice shows that row twice.
        /// </summary>
        private void BindLicenseOption(int index)
        {
            if (index < 0 || index >= vm.LicenseInfo.Options.Length)
                throw new Exception(string.Format("Invalid LicenseOption index passed: {0}", index));
            var newOption = vm.LicenseInfo.Options[index];
            newOption.SetDescription(index);
            options.Add(newOption);
            
            newOption.OnOptionChanged += option_OnOptionChanged;
        }

        /// <summary>
        /// Calls the base first, then registers for monitor callbacks only once a window handle
        /// exists. Dispose undoes this.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            vm.AttachMonitor(this);
        }

        /// <summary>
        /// Fires for any bound option and re-reads every row. Only the description, value and
        /// in-use columns are refitted afterwards, not colLeft.
        /// </summary>
        void option_OnOptionChanged(object sender, EventArgs e)
        {
            gridOptions.RefreshDataSource();
            colDescription.BestFit();
            colValue.BestFit();
            colInUse.BestFit();
        }

        /// <summary>
        /// Only the Value column is coloured, using the option's Foreground. The null check covers
        /// events raised during InitializeComponent, before InitBindings creates the list.
        /// GetDataSourceRowIndex turns the view row handle into a list index, and negative or
        /// too-large results are skipped.
        /// </summary>
        private void gridviewOptions_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (options == null)
                return;
            if (e.Column == colValue)
            {
                int index = gridviewOptions.GetDataSourceRowIndex(e.RowHandle);
                if (index>-1 && options.Count > index)
                {
                    Color color = options[index].Foreground;
                    e.Appearance.ForeColor = color;
                }
            }
        }

        /// <summary>
        /// Detaches from the monitor first so no callbacks reach a disposing control. The option
        /// objects belong to the view model, so each handler is removed; otherwise the options
        /// would keep references to this control. Clearing the list's DataSource drops its
        /// reference to ServerLicenses, and components owns the tooltip controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (vm != null)
                    vm.DetachMonitor(this);
                if (options != null)
                {
                    foreach (var option in options)
                    {
                        option.OnOptionChanged -= option_OnOptionChanged;
                    }
                    options.Clear();
                }
                if (fpsSTT != null)
                    fpsSTT.Dispose();
                lbServerLicenses.DataSource = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A null status reports "no connection" with the state of the previous cached status, or
        /// -1 if none was cached, and then clears the cache. A starting or running status is cached
        /// and its state goes to ConnectionLost(int), which calls UpdateLicenseInfoNoConnection. A
        /// shutting-down status only sets the force flag. Any other run state is cached with no
        /// further effect.
        /// </summary>
        public void UpdateStatus(string servername, CCStatus status)
        {
            int serverState = -1;
            bool connLost = false;
            bool v4 = vm.LiveServerVm.IsV4;
            // If the lock cannot be taken, this status is dropped and the cache keeps its old
            // value.
            using (var l = Locker.AcquireLock(serverStateLock))
            {
                if (!l.LockAcquired)
                    return;

                if (status == null)
                {
                    if (cachedServerState != null)
                        serverState = cachedServerState.GetServerStatus(v4);
                    vm.UpdateLicenseInfoNoConnection(serverState);
                    cachedServerState = null;
                    return;
                }
                cachedServerState = status;

                if (cachedServerState.CheckRunStatus(ServerRunState.Starting, v4) || cachedServerState.CheckRunStatus(ServerRunState.Running, v4))
                    serverState = cachedServerState.GetServerStatus(v4);
                else if (cachedServerState.CheckRunStatus(ServerRunState.ShuttingDown, v4))
                    connLost = true;
            }

            // These steps run after the lock is released, so marshalling to the UI thread never
            // happens while the lock is held.
            if (connLost)
            {
                forceUpdateLicenses = true;
            }
            else if (serverState > -1)
            {
                ConnectionLost(serverState);
            }
        }

        public void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly) { }

        /// <summary>
        /// Ignored until a status has been cached, including after a null status has cleared the
        /// cache. The force flag is cleared even when the derived state is -1, in which case the
        /// view model is not updated. If SafeInvoke reports it did not invoke, UpdateLicenseInfo
        /// runs directly on the calling thread.
        /// </summary>
        public void SetLicenseInfo(string servername, LicenseInfo licenseInfo)
        {
            int serverState = -1;

            using (var l = Locker.AcquireLock(serverStateLock))
            {
                if (!l.LockAcquired)
                    return;
                if (cachedServerState == null)
                    return;

                if (cachedServerState != null)
                    serverState = cachedServerState.GetServerStatus(vm.LiveServerVm.IsV4);
            }

            forceUpdateLicenses = false;
            if (serverState > -1)
            {
                Action<LicenseInfo, int> delegt = vm.UpdateLicenseInfo;
                bool invoked = false;
                this.SafeInvoke(delegt, out invoked, licenseInfo, serverState);
                if(!invoked)
                    vm.UpdateLicenseInfo(licenseInfo, serverState);
            }

        }

        /// <summary>
        /// Counts connections whose Type starts with "live", ignoring case. For example, types
        /// "Live", "LIVE2" and "record" give 2. A null list leaves the view model untouched.
        /// </summary>
        public void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo)
        {
            if (clientsInfo != null)
            {
                int num = clientsInfo.Count(conn => conn.Type.StartsWith("live", StringComparison.OrdinalIgnoreCase));
                vm.UpdateLiveConnectionsToLicense(num);
            }
        }

        /// <summary>
        /// Reuses the cached status and leaves it cached. Nothing happens when no status is cached
        /// or the lock is not acquired.
        /// </summary>
        public void ConnectionLost(string servername)
        {
            int serverState = -1;
            using (var l = Locker.AcquireLock(serverStateLock))
            {
                if (!l.LockAcquired)
                    return;
                if (cachedServerState != null)
                    serverState = cachedServerState.GetServerStatus(vm.LiveServerVm.IsV4);
            }

            if (serverState > -1)
            {
                ConnectionLost(serverState);
            }
        }

        /// <summary>
        /// When SafeInvoke posts this method to the UI thread, the current call returns. The posted
        /// call enters again, SafeInvoke reports no invoke, and that call performs the view-model
        /// update.
        /// </summary>
        public void ConnectionLost(int serverState)
        {
            bool invoked;
            this.SafeInvoke(new Action<int>(ConnectionLost), out invoked, serverState);
            if (invoked)
                return;

            vm.UpdateLicenseInfoNoConnection(serverState);
        }

        public bool MonitorLicense
        {
            get { return true; }
        }

        public bool MonitorClientsInfo
        {
            get { return true; }
        }

        public bool MonitorCameraStatus
        {
            get { return false; }
        }

        public bool MonitorCameraStatusOnly
        {
            get { return false; }
        }

        public string CameraIdToMonitor
        {
            get { return null; }
        }

        public void UpdateCameraStatistics(List<byte[]> diagnostics) { }

        public bool MonitorCameraStatistics { get { return false; } }

        public bool MonitorRtspClientsInfo { get { return false; } }

        public List<DiagnoseRequest> GetCameraStatisticsRequests()
        {
            return null;
        }

        /// <summary>
        /// Setting false is ignored, so only SetLicenseInfo can clear the flag.
        /// </summary>
        public bool ForceUpdate
        {
            get { return forceUpdateLicenses; }
            set { if (value) forceUpdateLicenses = true; }
        }

        /// <summary>
        /// The hint appears only while the cursor is over lblFps and inside its image bounds, that
        /// is, the info icon drawn at the right. Because GetTooltipArgs refuses while a hint
        /// exists, moving within the icon does not rebuild it. Any other position hides the hint.
        /// </summary>
        private void layoutServer_MouseMove(object sender, MouseEventArgs e)
        {
            BaseLayoutItemHitInfo hitInfo = layoutServer.CalcHitInfo(e.Location);

            if (hitInfo.Item == lblFps)
            {
                SimpleLabelItem label = hitInfo.Item as SimpleLabelItem;
                ToolTipControllerShowEventArgs hintArgs = null;
                if (label.ViewInfo.LabelInfo.ImageBounds.Contains(e.Location))
                {
                    if (GetTooltipArgs(out hintArgs))
                    {
                        tooltipControllerFps.ShowHint(hintArgs, layoutServer.PointToScreen(e.Location));
                    }
                    return;
                }
            }

            HideToolTip();
        }

        private void layoutServer_MouseLeave(object sender, EventArgs e)
        {
            HideToolTip();
        }

        /// <summary>
        /// The licensed rate shown is FrameRate minus GigeExtraFps, and the Gige line appears only
        /// when the extra is positive. For example, FrameRate 300 with GigeExtraFps 60 gives lines
        /// for 240 and 60. With an extra of 0, only the line for 300 is shown.
        /// </summary>
        private bool GetTooltipArgs(out ToolTipControllerShowEventArgs args)
        {
            if (fpsTooltipArgs != null)
            {
                args = null;
                return false;
            }
            SuperToolTipSetupArgs toolTipArgs = new SuperToolTipSetupArgs();

            toolTipArgs.Title.Text = vm.LicenseInfo.ServerLicense.FrameRateDescription;
            toolTipArgs.Contents.Text = string.Format("{0}{1}",
                                        string.Format(Resources.License_Server_Fps_InfoLicenseType, vm.LicenseInfo.ServerLicense.FrameRate - vm.LicenseInfo.ServerLicense.GigeExtraFps),
                                        (vm.LicenseInfo.ServerLicense.GigeExtraFps > 0 ? "\r\n" + string.Format(Resources.License_Server_Fps_InfoGige, vm.LicenseInfo.ServerLicense.GigeExtraFps) : string.Empty)
                                        );
            toolTipArgs.Contents.Image = Resources.information_16;
            toolTipArgs.AllowHtmlText = DefaultBoolean.True;

            fpsSTT = new SuperToolTip();
            fpsSTT.Setup(toolTipArgs);

            fpsTooltipArgs = new ToolTipControllerShowEventArgs();
            
            fpsTooltipArgs.SuperTip = fpsSTT;
            fpsTooltipArgs.ToolTipType = ToolTipType.SuperTip;
            fpsTooltipArgs.ToolTipStyle = ToolTipStyle.WindowsXP;
            fpsTooltipArgs.AllowHtmlText = DefaultBoolean.True;

            args = fpsTooltipArgs;
            return true;
        }
        /// <summary>
        /// Acts only if a hint was built. Clearing the args makes the next hover rebuild the
        /// tooltip from the current license values.
        /// </summary>
        private void HideToolTip()
        {
            if (fpsTooltipArgs != null)
            {
                tooltipControllerFps.HideHint();
                fpsSTT.Dispose();
                fpsTooltipArgs = null;
            }
        }

        public void HideControl(Control newControl) { }
        /// <summary>
        /// Refreshes license usage each time this panel is shown. HideControl and ReloadOwn do
        /// nothing.
        /// </summary>
        public void ShowControl(Control oldControl)
        {
            // refresh data
            vm.UpdateLicenseUsage();
        }
        public void ReloadOwn() { }

        /// <summary>
        /// Builds the designer layout. The general section is a two-column table of eight rows at
        /// 12.5% each. The warning row sits in row 7, spans both columns, and is hidden by the
        /// constructor for v4 servers. The gauges and the list sit in fixed-size layout items. The
        /// options grid is read-only with no filtering or grouping. The accordion allows several
        /// sections to be open at once.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerLicenseControl));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition4 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition5 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition6 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition7 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition8 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraGauges.Core.Model.ScaleLabel scaleLabel1 = new DevExpress.XtraGauges.Core.Model.ScaleLabel();
            DevExpress.XtraGauges.Core.Model.ScaleLabel scaleLabel2 = new DevExpress.XtraGauges.Core.Model.ScaleLabel();
            lblLicenseType = new DevExpress.XtraEditors.LabelControl();
            accordeon = new DevExpress.XtraBars.Navigation.AccordionControl();
            contentContainerGeneral = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            layoutGeneral = new DevExpress.XtraLayout.LayoutControl();
            lblBuildDate = new DevExpress.XtraEditors.LabelControl();
            lblBuildCaption = new DevExpress.XtraEditors.LabelControl();
            lblGracePeriod = new DevExpress.XtraEditors.LabelControl();
            lblGracePeriodCaption = new DevExpress.XtraEditors.LabelControl();
            lblEUP = new DevExpress.XtraEditors.LabelControl();
            lblEUPCaption = new DevExpress.XtraEditors.LabelControl();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            lblLicenseTimeLimit = new DevExpress.XtraEditors.LabelControl();
            lblDongleHwIdCaption = new DevExpress.XtraEditors.LabelControl();
            lblTimeLimitCaption = new DevExpress.XtraEditors.LabelControl();
            lblCustomerCaption = new DevExpress.XtraEditors.LabelControl();
            lblCustomer = new DevExpress.XtraEditors.LabelControl();
            lblLicenseNrCaption = new DevExpress.XtraEditors.LabelControl();
            lblHwId = new DevExpress.XtraEditors.LabelControl();
            lblSerialNr = new DevExpress.XtraEditors.LabelControl();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            contentContainerOptions = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            gridOptions = new DevExpress.XtraGrid.GridControl();
            gridviewOptions = new DevExpress.XtraGrid.Views.Grid.GridView();
            colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            colValue = new DevExpress.XtraGrid.Columns.GridColumn();
            colInUse = new DevExpress.XtraGrid.Columns.GridColumn();
            colLeft = new DevExpress.XtraGrid.Columns.GridColumn();
            contentContainerServerLicense = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
            layoutServer = new DevExpress.XtraLayout.LayoutControl();
            gaugeControlStreams = new DevExpress.XtraGauges.Win.GaugeControl();
            circularGauge1 = new DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge();
            arcScaleBackgroundLayerComponent2 = new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleBackgroundLayerComponent();
            arcScaleStreams = new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleComponent();
            arcScaleNeedleComponent2 = new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleNeedleComponent();
            lbServerLicenses = new qualelia.CaptureCAM.Controls.General.CheckedListBoxControlEx();
            gaugeControlFPS = new DevExpress.XtraGauges.Win.GaugeControl();
            gaugeFPS = new DevExpress.XtraGauges.Win.Gauges.Circular.CircularGauge();
            arcScaleBackgroundLayerComponent1 = new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleBackgroundLayerComponent();
            arcScaleFPS = new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleComponent();
            arcScaleNeedleComponent1 = new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleNeedleComponent();
            layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem19 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem18 = new DevExpress.XtraLayout.LayoutControlItem();
            lblFps = new DevExpress.XtraLayout.SimpleLabelItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem20 = new DevExpress.XtraLayout.LayoutControlItem();
            lblStream = new DevExpress.XtraLayout.SimpleLabelItem();
            lblServerLicenseCaption = new DevExpress.XtraLayout.SimpleLabelItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            accordionControlElement1 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            accordeonGeneral = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            accordeonServerLicense = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            accordeonOptions = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            tooltipControllerFps = new DevExpress.Utils.ToolTipController(components);
            layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutGraceCaption = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutEUP = new DevExpress.XtraLayout.LayoutControlItem();
            layoutGrace = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItemOldServerVersion = new DevExpress.XtraLayout.LayoutControlItem();
            layoutEUPCaption = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(accordeon)).BeginInit();
            accordeon.SuspendLayout();
            contentContainerGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutGeneral)).BeginInit();
            layoutGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem8)).BeginInit();
            contentContainerOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(gridOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridviewOptions)).BeginInit();
            contentContainerServerLicense.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutServer)).BeginInit();
            layoutServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(circularGauge1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleBackgroundLayerComponent2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleStreams)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleNeedleComponent2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lbServerLicenses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gaugeFPS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleBackgroundLayerComponent1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleFPS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleNeedleComponent1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem19)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lblFps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lblStream)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lblServerLicenseCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutGraceCaption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutEUP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutGrace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItemOldServerVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutEUPCaption)).BeginInit();
            SuspendLayout();
            // 
            // lblLicenseType
            // 
            lblLicenseType.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblLicenseType.Appearance.Font")));
            lblLicenseType.Appearance.Options.UseFont = true;
            lblLicenseType.Appearance.Options.UseTextOptions = true;
            lblLicenseType.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(lblLicenseType, "lblLicenseType");
            lblLicenseType.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            lblLicenseType.Name = "lblLicenseType";
            // 
            // accordeon
            // 
            accordeon.Controls.Add(contentContainerGeneral);
            accordeon.Controls.Add(contentContainerOptions);
            accordeon.Controls.Add(contentContainerServerLicense);
            resources.ApplyResources(accordeon, "accordeon");
            accordeon.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] { accordionControlElement1 });
            accordeon.ExpandElementMode = DevExpress.XtraBars.Navigation.ExpandElementMode.Multiple;
            accordeon.Name = "accordeon";
            // 
            // contentContainerGeneral
            // 
            contentContainerGeneral.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerGeneral.Appearance.BackColor")));
            contentContainerGeneral.Appearance.Options.UseBackColor = true;
            contentContainerGeneral.Controls.Add(layoutGeneral);
            contentContainerGeneral.Name = "contentContainerGeneral";
            resources.ApplyResources(contentContainerGeneral, "contentContainerGeneral");
            // 
            // layoutGeneral
            // 
            layoutGeneral.AllowCustomization = false;
            layoutGeneral.Controls.Add(lblBuildDate);
            layoutGeneral.Controls.Add(lblBuildCaption);
            layoutGeneral.Controls.Add(lblGracePeriod);
            layoutGeneral.Controls.Add(lblGracePeriodCaption);
            layoutGeneral.Controls.Add(lblEUP);
            layoutGeneral.Controls.Add(lblEUPCaption);
            layoutGeneral.Controls.Add(labelControl1);
            layoutGeneral.Controls.Add(lblLicenseTimeLimit);
            layoutGeneral.Controls.Add(lblDongleHwIdCaption);
            layoutGeneral.Controls.Add(lblTimeLimitCaption);
            layoutGeneral.Controls.Add(lblCustomerCaption);
            layoutGeneral.Controls.Add(lblCustomer);
            layoutGeneral.Controls.Add(lblLicenseNrCaption);
            layoutGeneral.Controls.Add(lblHwId);
            layoutGeneral.Controls.Add(lblSerialNr);
            resources.ApplyResources(layoutGeneral, "layoutGeneral");
            layoutGeneral.Name = "layoutGeneral";
            layoutGeneral.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(227, 191, 250, 350);
            layoutGeneral.Root = layoutControlGroup1;
            // 
            // lblBuildDate
            // 
            lblBuildDate.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblBuildDate.Appearance.Font")));
            lblBuildDate.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblBuildDate, "lblBuildDate");
            lblBuildDate.Name = "lblBuildDate";
            lblBuildDate.StyleController = layoutGeneral;
            // 
            // lblBuildCaption
            // 
            resources.ApplyResources(lblBuildCaption, "lblBuildCaption");
            lblBuildCaption.Name = "lblBuildCaption";
            lblBuildCaption.StyleController = layoutGeneral;
            // 
            // lblGracePeriod
            // 
            lblGracePeriod.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblGracePeriod.Appearance.Font")));
            lblGracePeriod.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblGracePeriod, "lblGracePeriod");
            lblGracePeriod.Name = "lblGracePeriod";
            lblGracePeriod.StyleController = layoutGeneral;
            // 
            // lblGracePeriodCaption
            // 
            resources.ApplyResources(lblGracePeriodCaption, "lblGracePeriodCaption");
            lblGracePeriodCaption.Name = "lblGracePeriodCaption";
            lblGracePeriodCaption.StyleController = layoutGeneral;
            // 
            // lblEUP
            // 
            lblEUP.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblEUP.Appearance.Font")));
            lblEUP.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblEUP, "lblEUP");
            lblEUP.Name = "lblEUP";
            lblEUP.StyleController = layoutGeneral;
            // 
            // lblEUPCaption
            // 
            resources.ApplyResources(lblEUPCaption, "lblEUPCaption");
            lblEUPCaption.Name = "lblEUPCaption";
            lblEUPCaption.StyleController = layoutGeneral;
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            labelControl1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelControl1.Appearance.ForeColor")));
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            labelControl1.StyleController = layoutGeneral;
            // 
            // lblLicenseTimeLimit
            // 
            lblLicenseTimeLimit.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblLicenseTimeLimit.Appearance.Font")));
            lblLicenseTimeLimit.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblLicenseTimeLimit, "lblLicenseTimeLimit");
            lblLicenseTimeLimit.Name = "lblLicenseTimeLimit";
            lblLicenseTimeLimit.StyleController = layoutGeneral;
            // 
            // lblDongleHwIdCaption
            // 
            resources.ApplyResources(lblDongleHwIdCaption, "lblDongleHwIdCaption");
            lblDongleHwIdCaption.Name = "lblDongleHwIdCaption";
            lblDongleHwIdCaption.StyleController = layoutGeneral;
            // 
            // lblTimeLimitCaption
            // 
            resources.ApplyResources(lblTimeLimitCaption, "lblTimeLimitCaption");
            lblTimeLimitCaption.Name = "lblTimeLimitCaption";
            lblTimeLimitCaption.StyleController = layoutGeneral;
            // 
            // lblCustomerCaption
            // 
            resources.ApplyResources(lblCustomerCaption, "lblCustomerCaption");
            lblCustomerCaption.Name = "lblCustomerCaption";
            lblCustomerCaption.StyleController = layoutGeneral;
            // 
            // lblCustomer
            // 
            lblCustomer.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblCustomer.Appearance.Font")));
            lblCustomer.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblCustomer, "lblCustomer");
            lblCustomer.Name = "lblCustomer";
            lblCustomer.StyleController = layoutGeneral;
            // 
            // lblLicenseNrCaption
            // 
            resources.ApplyResources(lblLicenseNrCaption, "lblLicenseNrCaption");
            lblLicenseNrCaption.Name = "lblLicenseNrCaption";
            lblLicenseNrCaption.StyleController = layoutGeneral;
            // 
            // lblHwId
            // 
            lblHwId.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblHwId.Appearance.Font")));
            lblHwId.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblHwId, "lblHwId");
            lblHwId.Name = "lblHwId";
            lblHwId.StyleController = layoutGeneral;
            // 
            // lblSerialNr
            // 
            lblSerialNr.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblSerialNr.Appearance.Font")));
            lblSerialNr.Appearance.Options.UseFont = true;
            resources.ApplyResources(lblSerialNr, "lblSerialNr");
            lblSerialNr.Name = "lblSerialNr";
            lblSerialNr.StyleController = layoutGeneral;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem1,
                layoutControlItem2,
                layoutControlItem3,
                layoutControlItem4,
                layoutControlItem5,
                layoutControlItem6,
                layoutControlItem7,
                layoutControlItem8,
                layoutControlItem9,
                layoutGraceCaption,
                layoutControlItem10,
                layoutEUP,
                layoutGrace,
                layoutControlItemOldServerVersion,
                layoutEUPCaption});
            layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            layoutControlGroup1.Name = "Root";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition1.Width = 154D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.AutoSize;
            columnDefinition2.Width = 921D;
            layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
                columnDefinition1,
                columnDefinition2});
            rowDefinition1.Height = 12.5D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition2.Height = 12.5D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition3.Height = 12.5D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition4.Height = 12.5D;
            rowDefinition4.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition5.Height = 12.5D;
            rowDefinition5.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition6.Height = 12.5D;
            rowDefinition6.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition7.Height = 12.5D;
            rowDefinition7.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition8.Height = 12.5D;
            rowDefinition8.SizeType = System.Windows.Forms.SizeType.Percent;
            layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
                rowDefinition1,
                rowDefinition2,
                rowDefinition3,
                rowDefinition4,
                rowDefinition5,
                rowDefinition6,
                rowDefinition7,
                rowDefinition8});
            layoutControlGroup1.Size = new System.Drawing.Size(1095, 183);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = lblLicenseNrCaption;
            layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(154, 20);
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = lblSerialNr;
            layoutControlItem2.Location = new System.Drawing.Point(154, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem2.Size = new System.Drawing.Size(921, 20);
            layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = lblDongleHwIdCaption;
            layoutControlItem3.Location = new System.Drawing.Point(0, 20);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem3.Size = new System.Drawing.Size(154, 20);
            layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = lblHwId;
            layoutControlItem4.Location = new System.Drawing.Point(154, 20);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem4.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem4.Size = new System.Drawing.Size(921, 20);
            layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = lblCustomerCaption;
            layoutControlItem5.Location = new System.Drawing.Point(0, 40);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItem5.Size = new System.Drawing.Size(154, 20);
            layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = lblCustomer;
            layoutControlItem6.Location = new System.Drawing.Point(154, 40);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem6.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItem6.Size = new System.Drawing.Size(921, 20);
            layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            layoutControlItem7.Control = lblTimeLimitCaption;
            layoutControlItem7.Location = new System.Drawing.Point(0, 60);
            layoutControlItem7.Name = "layoutControlItem7";
            layoutControlItem7.OptionsTableLayoutItem.RowIndex = 3;
            layoutControlItem7.Size = new System.Drawing.Size(154, 20);
            layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem7.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            layoutControlItem8.Control = lblLicenseTimeLimit;
            layoutControlItem8.Location = new System.Drawing.Point(154, 60);
            layoutControlItem8.Name = "layoutControlItem8";
            layoutControlItem8.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem8.OptionsTableLayoutItem.RowIndex = 3;
            layoutControlItem8.Size = new System.Drawing.Size(921, 20);
            layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem8.TextVisible = false;
            // 
            // contentContainerOptions
            // 
            contentContainerOptions.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerOptions.Appearance.BackColor")));
            contentContainerOptions.Appearance.Options.UseBackColor = true;
            contentContainerOptions.Controls.Add(gridOptions);
            contentContainerOptions.Name = "contentContainerOptions";
            resources.ApplyResources(contentContainerOptions, "contentContainerOptions");
            // 
            // gridOptions
            // 
            resources.ApplyResources(gridOptions, "gridOptions");
            gridOptions.MainView = gridviewOptions;
            gridOptions.Name = "gridOptions";
            gridOptions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridviewOptions });
            // 
            // gridviewOptions
            // 
            gridviewOptions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                colDescription,
                colValue,
                colInUse,
                colLeft});
            gridviewOptions.GridControl = gridOptions;
            gridviewOptions.Name = "gridviewOptions";
            gridviewOptions.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gridviewOptions.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gridviewOptions.OptionsBehavior.Editable = false;
            gridviewOptions.OptionsBehavior.ReadOnly = true;
            gridviewOptions.OptionsCustomization.AllowFilter = false;
            gridviewOptions.OptionsCustomization.AllowGroup = false;
            gridviewOptions.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridviewOptions.OptionsSelection.UseIndicatorForSelection = false;
            gridviewOptions.OptionsView.ShowDetailButtons = false;
            gridviewOptions.OptionsView.ShowGroupPanel = false;
            gridviewOptions.OptionsView.ShowIndicator = false;
            gridviewOptions.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(gridviewOptions_RowCellStyle);
            // 
            // colDescription
            // 
            resources.ApplyResources(colDescription, "colDescription");
            colDescription.FieldName = "Description";
            colDescription.Name = "colDescription";
            // 
            // colValue
            // 
            colValue.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colValue.AppearanceCell.Font")));
            colValue.AppearanceCell.Options.UseFont = true;
            resources.ApplyResources(colValue, "colValue");
            colValue.FieldName = "Value";
            colValue.Name = "colValue";
            // 
            // colInUse
            // 
            resources.ApplyResources(colInUse, "colInUse");
            colInUse.FieldName = "InUseText";
            colInUse.Name = "colInUse";
            // 
            // colLeft
            // 
            resources.ApplyResources(colLeft, "colLeft");
            colLeft.FieldName = "LeftText";
            colLeft.Name = "colLeft";
            // 
            // contentContainerServerLicense
            // 
            contentContainerServerLicense.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("contentContainerServerLicense.Appearance.BackColor")));
            contentContainerServerLicense.Appearance.Options.UseBackColor = true;
            contentContainerServerLicense.Controls.Add(layoutServer);
            contentContainerServerLicense.Name = "contentContainerServerLicense";
            resources.ApplyResources(contentContainerServerLicense, "contentContainerServerLicense");
            // 
            // layoutServer
            // 
            layoutServer.AllowCustomization = false;
            layoutServer.Controls.Add(gaugeControlStreams);
            layoutServer.Controls.Add(lbServerLicenses);
            layoutServer.Controls.Add(gaugeControlFPS);
            resources.ApplyResources(layoutServer, "layoutServer");
            layoutServer.Name = "layoutServer";
            layoutServer.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(825, 423, 250, 350);
            layoutServer.Root = layoutControlGroup3;
            layoutServer.MouseLeave += new System.EventHandler(layoutServer_MouseLeave);
            layoutServer.MouseMove += new System.Windows.Forms.MouseEventHandler(layoutServer_MouseMove);
            // 
            // gaugeControlStreams
            // 
            gaugeControlStreams.Gauges.AddRange(new DevExpress.XtraGauges.Base.IGauge[] { circularGauge1 });
            resources.ApplyResources(gaugeControlStreams, "gaugeControlStreams");
            gaugeControlStreams.Name = "gaugeControlStreams";
            // 
            // circularGauge1
            // 
            circularGauge1.BackgroundLayers.AddRange(new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleBackgroundLayerComponent[] { arcScaleBackgroundLayerComponent2 });
            circularGauge1.Bounds = new System.Drawing.Rectangle(6, 6, 152, 145);
            circularGauge1.Name = "circularGauge1";
            circularGauge1.Needles.AddRange(new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleNeedleComponent[] { arcScaleNeedleComponent2 });
            circularGauge1.Scales.AddRange(new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleComponent[] { arcScaleStreams });
            // 
            // arcScaleBackgroundLayerComponent2
            // 
            arcScaleBackgroundLayerComponent2.ArcScale = arcScaleStreams;
            arcScaleBackgroundLayerComponent2.Name = "bg1";
            arcScaleBackgroundLayerComponent2.ScaleCenterPos = new DevExpress.XtraGauges.Core.Base.PointF2D(0.5F, 0.64F);
            arcScaleBackgroundLayerComponent2.ShapeType = (DevExpress.XtraGauges.Core.Model.BackgroundLayerShapeType)160;
            arcScaleBackgroundLayerComponent2.Size = new System.Drawing.SizeF(250F, 194F);
            arcScaleBackgroundLayerComponent2.ZOrder = 1000;
            // 
            // arcScaleStreams
            // 
            arcScaleStreams.AppearanceMajorTickmark.BorderBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleStreams.AppearanceMajorTickmark.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleStreams.AppearanceMinorTickmark.BorderBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleStreams.AppearanceMinorTickmark.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleStreams.AppearanceTickmarkText.Font = new System.Drawing.Font("Tahoma", 12F);
            arcScaleStreams.AppearanceTickmarkText.TextBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:Black");
            arcScaleStreams.Center = new DevExpress.XtraGauges.Core.Base.PointF2D(125F, 140F);
            arcScaleStreams.EndAngle = 30F;
            scaleLabel1.AppearanceText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            scaleLabel1.AppearanceText.TextBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:Black");
            resources.ApplyResources(scaleLabel1, "scaleLabel1");
            scaleLabel1.Name = "gaugeLabelStream";
            scaleLabel1.Position = new DevExpress.XtraGauges.Core.Base.PointF2D(130F, 220F);
            scaleLabel1.Size = new System.Drawing.SizeF(130F, 30F);
            arcScaleStreams.Labels.AddRange(new DevExpress.XtraGauges.Core.Model.ILabel[] { scaleLabel1 });
            arcScaleStreams.MajorTickCount = 9;
            arcScaleStreams.MajorTickmark.FormatString = resources.GetString("arcScaleStreams.MajorTickmark.FormatString");
            arcScaleStreams.MajorTickmark.ShapeOffset = -5F;
            arcScaleStreams.MajorTickmark.ShapeScale = new DevExpress.XtraGauges.Core.Base.FactorF2D(0.6F, 0.8F);
            arcScaleStreams.MajorTickmark.ShapeType = (DevExpress.XtraGauges.Core.Model.TickmarkShapeType)48;
            arcScaleStreams.MajorTickmark.TextOffset = -17F;
            arcScaleStreams.MajorTickmark.TextOrientation = (DevExpress.XtraGauges.Core.Model.LabelOrientation)3;
            arcScaleStreams.MaxValue = 48F;
            arcScaleStreams.MinorTickCount = 5;
            arcScaleStreams.MinorTickmark.ShapeOffset = -2.5F;
            arcScaleStreams.MinorTickmark.ShapeScale = new DevExpress.XtraGauges.Core.Base.FactorF2D(0.6F, 1F);
            arcScaleStreams.MinorTickmark.ShapeType = (DevExpress.XtraGauges.Core.Model.TickmarkShapeType)47;
            arcScaleStreams.Name = "scale1";
            arcScaleStreams.RadiusX = 107F;
            arcScaleStreams.RadiusY = 107F;
            arcScaleStreams.StartAngle = -210F;
            arcScaleStreams.Value = 20F;
            // 
            // arcScaleNeedleComponent2
            // 
            arcScaleNeedleComponent2.ArcScale = arcScaleStreams;
            arcScaleNeedleComponent2.EndOffset = 5F;
            arcScaleNeedleComponent2.Name = "needle1";
            arcScaleNeedleComponent2.ShapeType = (DevExpress.XtraGauges.Core.Model.NeedleShapeType)11;
            arcScaleNeedleComponent2.StartOffset = -9.5F;
            arcScaleNeedleComponent2.ZOrder = -50;
            // 
            // lbServerLicenses
            // 
            lbServerLicenses.CheckedItem = null;
            lbServerLicenses.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(lbServerLicenses, "lbServerLicenses");
            lbServerLicenses.Name = "lbServerLicenses";
            lbServerLicenses.ReadOnly = true;
            lbServerLicenses.SelectionMode = System.Windows.Forms.SelectionMode.None;
            lbServerLicenses.ShowFocusRect = false;
            lbServerLicenses.StyleController = layoutServer;
            // 
            // gaugeControlFPS
            // 
            gaugeControlFPS.Gauges.AddRange(new DevExpress.XtraGauges.Base.IGauge[] { gaugeFPS });
            resources.ApplyResources(gaugeControlFPS, "gaugeControlFPS");
            gaugeControlFPS.Name = "gaugeControlFPS";
            // 
            // gaugeFPS
            // 
            gaugeFPS.BackgroundLayers.AddRange(new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleBackgroundLayerComponent[] { arcScaleBackgroundLayerComponent1 });
            gaugeFPS.Bounds = new System.Drawing.Rectangle(6, 6, 152, 145);
            gaugeFPS.Name = "gaugeFPS";
            gaugeFPS.Needles.AddRange(new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleNeedleComponent[] { arcScaleNeedleComponent1 });
            gaugeFPS.Scales.AddRange(new DevExpress.XtraGauges.Win.Gauges.Circular.ArcScaleComponent[] { arcScaleFPS });
            // 
            // arcScaleBackgroundLayerComponent1
            // 
            arcScaleBackgroundLayerComponent1.ArcScale = arcScaleFPS;
            arcScaleBackgroundLayerComponent1.Name = "bg1";
            arcScaleBackgroundLayerComponent1.ScaleCenterPos = new DevExpress.XtraGauges.Core.Base.PointF2D(0.5F, 0.64F);
            arcScaleBackgroundLayerComponent1.ShapeType = (DevExpress.XtraGauges.Core.Model.BackgroundLayerShapeType)160;
            arcScaleBackgroundLayerComponent1.Size = new System.Drawing.SizeF(250F, 194F);
            arcScaleBackgroundLayerComponent1.ZOrder = 1000;
            // 
            // arcScaleFPS
            // 
            arcScaleFPS.AppearanceMajorTickmark.BorderBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleFPS.AppearanceMajorTickmark.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleFPS.AppearanceMinorTickmark.BorderBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleFPS.AppearanceMinorTickmark.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:White");
            arcScaleFPS.AppearanceTickmarkText.Font = new System.Drawing.Font("Tahoma", 12F);
            arcScaleFPS.AppearanceTickmarkText.TextBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject("Color:Black");
            arcScaleFPS.Center = new DevExpress.XtraGauges.Core.Base.PointF2D(125F, 140F);
            arcScaleFPS.EndAngle = 30F;
            scaleLabel2.AppearanceText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            resources.ApplyResources(scaleLabel2, "scaleLabel2");
            scaleLabel2.Name = "Label0";
            scaleLabel2.Position = new DevExpress.XtraGauges.Core.Base.PointF2D(130F, 220F);
            scaleLabel2.Size = new System.Drawing.SizeF(130F, 30F);
            arcScaleFPS.Labels.AddRange(new DevExpress.XtraGauges.Core.Model.ILabel[] { scaleLabel2 });
            arcScaleFPS.MajorTickCount = 7;
            arcScaleFPS.MajorTickmark.FormatString = resources.GetString("arcScaleFPS.MajorTickmark.FormatString");
            arcScaleFPS.MajorTickmark.ShapeOffset = -5F;
            arcScaleFPS.MajorTickmark.ShapeScale = new DevExpress.XtraGauges.Core.Base.FactorF2D(0.6F, 0.8F);
            arcScaleFPS.MajorTickmark.ShapeType = (DevExpress.XtraGauges.Core.Model.TickmarkShapeType)48;
            arcScaleFPS.MajorTickmark.TextOffset = -17F;
            arcScaleFPS.MajorTickmark.TextOrientation = (DevExpress.XtraGauges.Core.Model.LabelOrientation)3;
            arcScaleFPS.MaxValue = 960F;
            arcScaleFPS.MinorTickCount = 4;
            arcScaleFPS.MinorTickmark.ShapeOffset = -2.5F;
            arcScaleFPS.MinorTickmark.ShapeScale = new DevExpress.XtraGauges.Core.Base.FactorF2D(0.6F, 1F);
            arcScaleFPS.MinorTickmark.ShapeType = (DevExpress.XtraGauges.Core.Model.TickmarkShapeType)47;
            arcScaleFPS.Name = "scale1";
            arcScaleFPS.RadiusX = 107F;
            arcScaleFPS.RadiusY = 107F;
            arcScaleFPS.StartAngle = -210F;
            arcScaleFPS.Value = 20F;
            // 
            // arcScaleNeedleComponent1
            // 
            arcScaleNeedleComponent1.ArcScale = arcScaleFPS;
            arcScaleNeedleComponent1.EndOffset = 5F;
            arcScaleNeedleComponent1.Name = "needle1";
            arcScaleNeedleComponent1.ShapeType = (DevExpress.XtraGauges.Core.Model.NeedleShapeType)11;
            arcScaleNeedleComponent1.StartOffset = -9.5F;
            arcScaleNeedleComponent1.ZOrder = -50;
            // 
            // layoutControlGroup3
            // 
            layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup3.GroupBordersVisible = false;
            layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem19,
                layoutControlItem18,
                lblFps,
                emptySpaceItem1,
                layoutControlItem20,
                lblStream,
                lblServerLicenseCaption,
                emptySpaceItem2});
            layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
            layoutControlGroup3.Name = "Root";
            layoutControlGroup3.Size = new System.Drawing.Size(1095, 216);
            layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem19
            // 
            layoutControlItem19.Control = lbServerLicenses;
            layoutControlItem19.Location = new System.Drawing.Point(0, 20);
            layoutControlItem19.MaxSize = new System.Drawing.Size(208, 161);
            layoutControlItem19.MinSize = new System.Drawing.Size(208, 161);
            layoutControlItem19.Name = "layoutControlItem19";
            layoutControlItem19.Padding = new DevExpress.XtraLayout.Utils.Padding(2, ColumnMargin, 2, 2);
            layoutControlItem19.Size = new System.Drawing.Size(208, 161);
            layoutControlItem19.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem19.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem19.TextVisible = false;
            // 
            // layoutControlItem18
            // 
            layoutControlItem18.Control = gaugeControlFPS;
            layoutControlItem18.Location = new System.Drawing.Point(208, 20);
            layoutControlItem18.MaxSize = new System.Drawing.Size(176, 161);
            layoutControlItem18.MinSize = new System.Drawing.Size(176, 161);
            layoutControlItem18.Name = "layoutControlItem18";
            layoutControlItem18.Padding = new DevExpress.XtraLayout.Utils.Padding(2, ColumnMargin, 2, 2);
            layoutControlItem18.Size = new System.Drawing.Size(176, 161);
            layoutControlItem18.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem18.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem18.TextVisible = false;
            // 
            // lblFps
            // 
            lblFps.AllowHotTrack = false;
            lblFps.AllowHtmlStringInCaption = true;
            lblFps.AppearanceItemCaption.Options.UseTextOptions = true;
            lblFps.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            lblFps.Image = qualelia.CaptureCAM.Properties.Resources.information_16;
            lblFps.ImageAlignment = System.Drawing.ContentAlignment.MiddleRight;
            lblFps.Location = new System.Drawing.Point(208, 0);
            lblFps.Name = "lblFps";
            lblFps.Size = new System.Drawing.Size(176, 20);
            lblFps.TextSize = new System.Drawing.Size(96, 16);
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(560, 0);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(515, 181);
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem20
            // 
            layoutControlItem20.Control = gaugeControlStreams;
            layoutControlItem20.Location = new System.Drawing.Point(384, 20);
            layoutControlItem20.MaxSize = new System.Drawing.Size(176, 161);
            layoutControlItem20.MinSize = new System.Drawing.Size(176, 161);
            layoutControlItem20.Name = "layoutControlItem20";
            layoutControlItem20.Padding = new DevExpress.XtraLayout.Utils.Padding(2, ColumnMargin, 2, 2);
            layoutControlItem20.Size = new System.Drawing.Size(176, 161);
            layoutControlItem20.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem20.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem20.TextVisible = false;
            // 
            // lblStream
            // 
            lblStream.AllowHotTrack = false;
            lblStream.AllowHtmlStringInCaption = true;
            lblStream.AppearanceItemCaption.Options.UseTextOptions = true;
            lblStream.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            lblStream.Location = new System.Drawing.Point(384, 0);
            lblStream.Name = "lblStream";
            lblStream.Size = new System.Drawing.Size(176, 20);
            lblStream.TextSize = new System.Drawing.Size(96, 13);
            // 
            // lblServerLicenseCaption
            // 
            lblServerLicenseCaption.AllowHotTrack = false;
            lblServerLicenseCaption.Location = new System.Drawing.Point(0, 0);
            lblServerLicenseCaption.Name = "lblServerLicenseCaption";
            lblServerLicenseCaption.Size = new System.Drawing.Size(208, 20);
            resources.ApplyResources(lblServerLicenseCaption, "lblServerLicenseCaption");
            lblServerLicenseCaption.TextSize = new System.Drawing.Size(96, 13);
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new System.Drawing.Point(0, 181);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new System.Drawing.Size(1075, 15);
            emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // accordionControlElement1
            // 
            accordionControlElement1.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
                accordeonGeneral,
                accordeonServerLicense,
                accordeonOptions});
            accordionControlElement1.Expanded = true;
            accordionControlElement1.HeaderVisible = false;
            accordionControlElement1.Name = "accordionControlElement1";
            resources.ApplyResources(accordionControlElement1, "accordionControlElement1");
            // 
            // accordeonGeneral
            // 
            accordeonGeneral.ContentContainer = contentContainerGeneral;
            accordeonGeneral.Expanded = true;
            accordeonGeneral.Name = "accordeonGeneral";
            accordeonGeneral.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(accordeonGeneral, "accordeonGeneral");
            // 
            // accordeonServerLicense
            // 
            accordeonServerLicense.ContentContainer = contentContainerServerLicense;
            accordeonServerLicense.Expanded = true;
            accordeonServerLicense.HeaderTemplate.AddRange(new DevExpress.XtraBars.Navigation.HeaderElementInfo[] {
                new DevExpress.XtraBars.Navigation.HeaderElementInfo((DevExpress.XtraBars.Navigation.HeaderElementType)3),
                new DevExpress.XtraBars.Navigation.HeaderElementInfo((DevExpress.XtraBars.Navigation.HeaderElementType)2),
                new DevExpress.XtraBars.Navigation.HeaderElementInfo((DevExpress.XtraBars.Navigation.HeaderElementType)0),
                new DevExpress.XtraBars.Navigation.HeaderElementInfo((DevExpress.XtraBars.Navigation.HeaderElementType)1)});
            accordeonServerLicense.Name = "accordeonServerLicense";
            accordeonServerLicense.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(accordeonServerLicense, "accordeonServerLicense");
            // 
            // accordeonOptions
            // 
            accordeonOptions.ContentContainer = contentContainerOptions;
            accordeonOptions.Expanded = true;
            accordeonOptions.Name = "accordeonOptions";
            accordeonOptions.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            resources.ApplyResources(accordeonOptions, "accordeonOptions");
            // 
            // layoutControlGroup4
            // 
            layoutControlGroup4.Location = new System.Drawing.Point(0, 25);
            layoutControlGroup4.Name = "layoutControlGroup4";
            layoutControlGroup4.Size = new System.Drawing.Size(1073, 318);
            // 
            // tooltipControllerFps
            // 
            tooltipControllerFps.CloseOnClick = DevExpress.Utils.DefaultBoolean.True;
            // 
            // layoutControlItem9
            // 
            layoutControlItem9.Control = lblBuildCaption;
            layoutControlItem9.Location = new System.Drawing.Point(0, 80);
            layoutControlItem9.Name = "layoutControlItem9";
            layoutControlItem9.OptionsTableLayoutItem.RowIndex = 4;
            layoutControlItem9.Size = new System.Drawing.Size(154, 20);
            layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem9.TextVisible = false;
            // 
            // layoutGraceCaption
            // 
            layoutGraceCaption.Control = lblGracePeriodCaption;
            layoutGraceCaption.FillControlToClientArea = false;
            layoutGraceCaption.Location = new System.Drawing.Point(0, 120);
            layoutGraceCaption.MinSize = new System.Drawing.Size(69, 17);
            layoutGraceCaption.Name = "layoutGraceCaption";
            layoutGraceCaption.OptionsTableLayoutItem.RowIndex = 6;
            layoutGraceCaption.Size = new System.Drawing.Size(154, 20);
            layoutGraceCaption.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutGraceCaption.TextSize = new System.Drawing.Size(0, 0);
            layoutGraceCaption.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            layoutControlItem10.Control = lblBuildDate;
            layoutControlItem10.Location = new System.Drawing.Point(154, 80);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem10.OptionsTableLayoutItem.RowIndex = 4;
            layoutControlItem10.Size = new System.Drawing.Size(921, 20);
            layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem10.TextVisible = false;
            // 
            // layoutEUP
            // 
            layoutEUP.Control = lblEUP;
            layoutEUP.Location = new System.Drawing.Point(154, 100);
            layoutEUP.Name = "layoutEUP";
            layoutEUP.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutEUP.OptionsTableLayoutItem.RowIndex = 5;
            layoutEUP.Size = new System.Drawing.Size(921, 20);
            layoutEUP.TextSize = new System.Drawing.Size(0, 0);
            layoutEUP.TextVisible = false;
            // 
            // layoutGrace
            // 
            layoutGrace.Control = lblGracePeriod;
            layoutGrace.Location = new System.Drawing.Point(154, 120);
            layoutGrace.Name = "layoutGrace";
            layoutGrace.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutGrace.OptionsTableLayoutItem.RowIndex = 6;
            layoutGrace.Size = new System.Drawing.Size(921, 20);
            layoutGrace.TextSize = new System.Drawing.Size(0, 0);
            layoutGrace.TextVisible = false;
            // 
            // layoutControlItemOldServerVersion
            // 
            layoutControlItemOldServerVersion.Control = labelControl1;
            layoutControlItemOldServerVersion.Image = qualelia.CaptureCAM.Properties.Resources.sign_warning_yellow_16;
            layoutControlItemOldServerVersion.Location = new System.Drawing.Point(0, 140);
            layoutControlItemOldServerVersion.MinSize = new System.Drawing.Size(309, 20);
            layoutControlItemOldServerVersion.Name = "layoutControlItemOldServerVersion";
            layoutControlItemOldServerVersion.OptionsTableLayoutItem.ColumnSpan = 2;
            layoutControlItemOldServerVersion.OptionsTableLayoutItem.RowIndex = 7;
            layoutControlItemOldServerVersion.Size = new System.Drawing.Size(1075, 23);
            layoutControlItemOldServerVersion.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            resources.ApplyResources(layoutControlItemOldServerVersion, "layoutControlItemOldServerVersion");
            layoutControlItemOldServerVersion.TextSize = new System.Drawing.Size(24, 16);
            // 
            // layoutEUPCaption
            // 
            layoutEUPCaption.Control = lblEUPCaption;
            layoutEUPCaption.Location = new System.Drawing.Point(0, 100);
            layoutEUPCaption.Name = "layoutEUPCaption";
            layoutEUPCaption.OptionsTableLayoutItem.RowIndex = 5;
            layoutEUPCaption.Size = new System.Drawing.Size(154, 20);
            layoutEUPCaption.TextSize = new System.Drawing.Size(0, 0);
            layoutEUPCaption.TextVisible = false;
            // 
            // ServerLicenseControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(accordeon);
            Controls.Add(lblLicenseType);
            Name = "ServerLicenseControl";
            ((System.ComponentModel.ISupportInitialize)(accordeon)).EndInit();
            accordeon.ResumeLayout(false);
            contentContainerGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutGeneral)).EndInit();
            layoutGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem8)).EndInit();
            contentContainerOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(gridOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridviewOptions)).EndInit();
            contentContainerServerLicense.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutServer)).EndInit();
            layoutServer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(circularGauge1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleBackgroundLayerComponent2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleStreams)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleNeedleComponent2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lbServerLicenses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gaugeFPS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleBackgroundLayerComponent1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleFPS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(arcScaleNeedleComponent1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem19)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lblFps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lblStream)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lblServerLicenseCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutGraceCaption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutEUP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutGrace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItemOldServerVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutEUPCaption)).EndInit();
            ResumeLayout(false);
        }
    }
}
