using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.LiveView;
using Xunit;

namespace qualelia.Tests
{
    public class ManagerStartTests
    {
        static readonly Assembly Manager = typeof(MainForm).Assembly;

        static void Start(string type, string method, params object[] args)
        {
            Manager.GetType(type, true).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Starts the Manager as Program.Main does (logger, base window, switches, language, capture
        /// libraries, skin, main form) and shows the main form: the live view with its camera view
        /// fills the form and the ribbon holds the Manager's page and the camera view's pages; the ribbon's
        /// application button opens the Manager's menu and a right click on a server its context menu.
        /// </summary>
        [Fact]
        public void MainFormStartsWithLiveViewAndRibbon()
        {
            Start("qualelia.CaptureCAM.Program", "StartLogger");
            Start("qualelia.CaptureCAM.Program", "InitBaseWindow");
            Start("qualelia.CaptureCAM.Utility.SwitchBoard", "Load", (object)new string[0]);
            Start("qualelia.CaptureCAM.ViewModel.LiveView.CCLanguage", "LoadUserLanguage");
            Start("qualelia.CaptureCAM.Utility.CamLoader", "LoadCaptureCAM");
            if (FormSkinManager.ApplyDefaultLookAndFeel(FormSkinManager.Skins.QualeliaBlue))
            {
                FormSkinManager.ApplyRibbonLookAndFeel();
                FormSkinManager.ApplyQualeliaColors();
            }

            MainForm form = new MainForm();
            try
            {
                form.Show();
                Control liveView = Field<Control>(form, "liveViewControl");
                RibbonControl ribbon = Field<RibbonControl>(form, "ribbonCamview");
                Assert.True(PlayerTestHelper.Until(() => liveView.Visible && liveView.Width > 0 && ribbon.PageCategories.Count > 0, 10000), "no live view or no camera view pages");
                Assert.Same(form, liveView.FindForm());
                Assert.Contains("rpHome", ribbon.Pages.Cast<RibbonPage>().Select(p => p.Name));
                Assert.NotEmpty(ribbon.TotalPageList.Except(ribbon.Pages.Cast<RibbonPage>()));
                // the server buttons are bound to the inverse of "loading cameras" (BoolInverter): enabled while nothing loads
                Assert.True(Field<DevExpress.XtraBars.BarButtonItem>(liveView, "bbiRefreshServer").Enabled, "refresh server disabled while no camera loads");

                // the application button opens the Manager's menu (refresh, servers, info, language, settings)
                var appButton = (ToolStripDropDownButton)ribbon.Controls.OfType<ToolStrip>().Single(s => s.Dock == DockStyle.Top).Items[0];
                appButton.ShowDropDown();
                Assert.Contains(Field<DevExpress.XtraBars.BarButtonItem>(liveView, "bbiInfo"), appButton.DropDownItems.Cast<ToolStripItem>().Select(i => i.Tag));
                appButton.HideDropDown();

                // a right click on a server, right of its name, opens the server context menu; its remove entry removes the server
                Assert.True(LiveConfig.Instance.AddServer("127.0.0.1").Wait(30000), "adding the server did not end");
                ((qualelia.CaptureCAM.Controls.LiveViewControl)liveView).UpdateServerTree();
                var tree = Field<DevExpress.XtraTreeList.TreeList>(liveView, "serverTree");
                int servers = tree.Nodes.Count;
                TreeView view = tree.Controls.OfType<TreeView>().Single();
                Rectangle row = view.Nodes[0].Bounds;
                Point at = tree.PointToClient(view.PointToScreen(new Point(row.Right + 10, row.Y + row.Height / 2)));
                var click = new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0);
                liveView.GetType().GetMethod("serverTree_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(liveView, new object[] { tree, click });
                liveView.GetType().GetMethod("serverTree_MouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(liveView, new object[] { tree, click });
                var serverMenu = Field<DevExpress.XtraBars.PopupMenu>(liveView, "mnuServerContext");
                Assert.True(serverMenu.Visible, "no server context menu");
                serverMenu.HidePopup();
                Field<DevExpress.XtraBars.BarButtonItem>(liveView, "ctxBtnRemoveServer").PerformClick();
                Assert.Equal(servers - 1, tree.Nodes.Count);

                // the view's overlay dialog opens with the Manager as its host: its channel combo holds the Manager's channel tree
                object liveViewModel = Field<object>(liveView, "liveViewModel");
                Control camView = (Control)liveViewModel.GetType().GetProperty("CamViewControl").GetValue(liveViewModel);
                using (var overlay = new qualelia.View.velveNor.Dialogs.FormOverlay(Field<qualelia.Client.View.IViewHost>(camView, "host")))
                {
                    overlay.Show();
                    var combo = Field<qualelia.View.Utility.ChannelTreeCombobox>(overlay, "combo");
                    Assert.IsType<DevExpress.XtraTreeList.TreeList>(combo.Tree.Control);
                    Assert.Null(combo.Tree.SelectedChannel);
                }

                // full screen (the ribbon's button) moves the camera view into the view-only window and hides the form; back again returns it
                liveView.GetType().GetMethod("bbiFullscreen_ItemClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(liveView, new object[] { null, null });
                Form host = camView.FindForm();
                Assert.IsType<LiveViewOnlyHost>(host);
                Assert.True(host.Visible && !form.Visible);
                form.SwitchScreenMode(ScreenModes.Normal);
                Assert.True(host.IsDisposed && form.Visible);
                Assert.Same(form, camView.FindForm());
                // the view's pages went to the view-only window's ribbon and came back once
                Assert.Equal(ribbon.TotalPageList.Distinct().Count(), ribbon.TotalPageList.Count());
            }
            finally
            {
                form.Close();
            }
            Assert.True(form.IsDisposed);
        }

        /// <summary>
        /// The camera statistics page after one statistics packet of the camera: the chart's timer ticks plot
        /// the packet's sample once.
        /// </summary>
        [Fact]
        public void StatisticsChartPlotsEachSampleOnce()
        {
            var configVm = new qualelia.CaptureCAM.ViewModel.ServerConfig.ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
            var camVm = new qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig.CameraConfigViewModel(configVm, new CameraConfig { Id = "1", Name = "Line 1", CamType = CameraType.HMICam });
            var stats = new qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview.CameraStatisticsViewModel("1", camVm);
            stats.UpdateStats(new System.Collections.Generic.List<byte[]> { new byte[9 * sizeof(float)] }); // current values and one history value
            using (var page = new qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview.CameraStatisticsControl(stats))
            {
                MethodInfo tick = page.GetType().GetMethod("TmrChart_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
                for (int i = 0; i < 3; i++)
                    tick.Invoke(page, new object[] { null, EventArgs.Empty });
                Assert.Single(Field<DevExpress.XtraCharts.ChartControl>(page, "chart").Series[0].Points);
            }
        }

        /// <summary>
        /// The server licence list (read-only, as the licence page shows it) checks the server's licence
        /// tier; when the server's licence becomes another tier only the new one stays checked.
        /// </summary>
        [Fact]
        public void LicenceListChecksOnlyTheCurrentTier()
        {
            var licence = new qualelia.CaptureCAM.ViewModel.ServerConfig.License.CCLicense();
            using (var form = new Form())
            {
                var list = new qualelia.CaptureCAM.Controls.General.CheckedListBoxControlEx { DataSource = licence.ServerLicenses, DisplayMember = "Name", ReadOnly = true };
                form.Controls.Add(list);
                form.Show();
                list.CheckedItem = licence.ServerLicenses[0];
                list.CheckedItem = licence.ServerLicenses[2];
                Assert.Equal(new[] { 2 }, list.CheckedIndices.Cast<int>());
            }
        }

        /// <summary>
        /// Each resource the Manager gives a file dialog as its Filter (layouts, server configuration,
        /// users, status export, GigE settings files) is one the dialog takes.
        /// </summary>
        [Fact]
        public void FileDialogsTakeTheManagersFilters()
        {
            using (var dialog = new OpenFileDialog())
                foreach (string filter in new[] { qualelia.CaptureCAM.Properties.Resources.FileFilter_Load_LayoutFiles,
                    qualelia.CaptureCAM.Properties.Resources.FileFilter_Save_LayoutFiles, qualelia.CaptureCAM.Properties.Resources.FileFilter_ServerConfig,
                    qualelia.CaptureCAM.Properties.Resources.FileFilter_Load_UserManagementFiles, qualelia.CaptureCAM.Properties.Resources.ExportToTextFileFilter,
                    qualelia.CaptureCAM.Properties.Resources.GigeVisionConfig_OpenFileFilter_eBUS, qualelia.CaptureCAM.Properties.Resources.GigeVisionConfig_OpenFileFilter_CVB,
                    qualelia.CaptureCAM.Properties.Resources.GigeVisionConfig_OpenFileFilter_MIL })
                    dialog.Filter = filter;
        }
    }
}
