using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.Capture.MachineVision;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Controls.ServerConfig.WizardPages;
using qualelia.CaptureCAM.Controls.UserManagement;
using qualelia.CaptureCAM.HMI;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.LiveView.Channel;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    public class ManagerServerTests
    {
        /// <summary>
        /// Adds a server as the Manager's add-server command does (LiveConfig.AddServer with the typed
        /// address) and gives its camera entries once loading ends; the server is removed again.
        /// </summary>
        static CCCamera[] AddServer(string address, out bool loaded)
        {
            Task<bool> load = LiveConfig.Instance.AddServer(address);
            Assert.True(load.Wait(30000), "loading the server's cameras did not end");
            loaded = load.Result;
            CCServer server = LiveConfig.Instance.GetServerInfo(CCServer.QualeliaServerPrefix + address);
            Assert.NotNull(server);
            CCCamera[] cameras = server.Cameras.ToArray();
            LiveConfig.Instance.RemoveServer(server);
            return cameras;
        }

        /// <summary>
        /// The recording-server stand-in has a camera but no server licence: the server meets the licence
        /// check and shows the "no server licence" entry, with no cameras.
        /// </summary>
        [Fact]
        public void AddedServerWithoutLicenceShowsNoServerLicenceEntryAndNoCameras()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.State.Configuration.Cameras.Add(new CameraConfig { Id = "cam1", Name = "Camera 1", Enabled = true, CamType = CameraType.Onvif });
                server.Open();

                bool loaded;
                CCCamera entry = Assert.Single(AddServer("127.0.0.1", out loaded));
                Assert.False(loaded);
                Assert.True(entry.IsErrorCam);
                Assert.Equal(qualelia.CaptureCAM.Properties.Resources.License_Server_None, entry.ErrorMsg);
            }
        }

        /// <summary>The login dialog's OK gives a login that succeeded, which the user management takes as a login.</summary>
        [Fact]
        public void LoginFormOkGivesSucceededLogin()
        {
            using (var form = new LoginForm("127.0.0.1"))
            {
                form.Show();
                form.UserName = "admin";
                form.Password = "secret";
                ((Button)form.AcceptButton).PerformClick();
                Assert.True(form.LoginData.Succeeded);
                Assert.Equal("secret", form.LoginData.Pwd);
            }
        }

        /// <summary>
        /// The live view priorities page, put in the configuration's body after another page as
        /// ServerConfigControl does: the ticked client priorities reach its view model and are saved; a
        /// ribbon binder let go (as on leaving the configuration) takes no more changes of the view model.
        /// Of two rules added, the first is named after the client connected (MACHINE\user), the second typed in the grid.
        /// </summary>
        [Fact]
        public void LivePrioritiesPageTickIsSaved_BinderLetGoTakesNoChanges()
        {
            var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
            var vm = new LivePriorityViewModel(new SACPriorityConfig(), configVm);
            using (var form = new Form())
            {
                var body = new PanelControl { Dock = DockStyle.Fill };
                form.Controls.Add(body);
                form.Show();
                body.Controls.Add(new GeneralSettingsControl(new GeneralServerSettingsViewModel(null, configVm), null));
                Application.DoEvents();
                body.Controls.Clear();
                var page = new LiveViewPriorityControl(configVm, vm) { Dock = DockStyle.Fill };
                body.Controls.Add(page);
                Application.DoEvents();
                CheckEdit check = page.Controls[0].Controls.OfType<CheckEdit>().Single();
                check.Checked = true;
                var saved = new SACPriorityConfig();
                vm.SaveSettings(saved);
                Assert.True(saved.EnableSingleRules);
                configVm.UpdateClientConnection(new List<ClientConnectionInfo> { new ClientConnectionInfo { ClientName = @"DESK1\admin", Type = "CONFIGURATION", Source = "Configuration" } });
                configVm.IsEditMode = true;
                SimpleButton create = page.Controls[0].Controls.OfType<SimpleButton>().First(b => b.Text == "CreateClientRule");
                create.PerformClick();
                create.PerformClick();
                page.Controls[0].Controls.OfType<DataGridView>().Single().Rows[1].Cells["Name"].Value = "Desk";
                vm.SaveSettings(saved);
                Assert.Equal(new[] { "DESK1", "Desk" }, saved.Licenses.Select(l => l.Name));

                var item = new DevExpress.XtraBars.BarButtonItem();
                var binder = new BarButtonItemEnabledBinder(item);
                binder.DataBindings.Add("Enabled", vm, "EnableClientPriorities", false, DataSourceUpdateMode.Never);
                Assert.True(item.Enabled);
                binder.Dispose();
                vm.EnableClientPriorities = false;
                Assert.True(item.Enabled);
            }
        }

        /// <summary>
        /// The camera info page shown for one camera and then for another, as the configuration's body shows it: the
        /// first camera keeps its name (the page's bindings of the first camera, removed, wrote the second's name into it).
        /// </summary>
        [Fact]
        public void CameraInfoPageShownForAnotherCameraLeavesTheFirstCamerasName()
        {
            var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
            var first = new CameraConfigViewModel(configVm, new CameraConfig { Id = "1", Name = "Line 1", CamType = CameraType.HMICam });
            var second = new CameraConfigViewModel(configVm, new CameraConfig { Id = "2", Name = "Line 2", CamType = CameraType.HMICam });
            using (var form = new Form())
            {
                var page = new CameraInfoControl { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                page.InitData(first);
                Application.DoEvents();
                page.InitData(second);
                Application.DoEvents();
                Assert.Equal("Line 1", first.CameraName);
                Assert.Equal("Line 2", second.CameraName);
            }
        }

        /// <summary>
        /// A camera wizard's access page laid out first without room, as the wizard's pages are: once it has room, its
        /// address, user and password editors take a text line and its login button shows its whole caption.
        /// </summary>
        [Fact]
        public void AccessPageEditorsTakeATextLineAfterALayoutWithoutRoom()
        {
            using (var form = new Form { ClientSize = new Size(1, 1) })
            {
                var page = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.RTSP.RtspAccessControl(new RtspSource(new OnvifSourceConfig())) { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                form.ClientSize = new Size(1000, 600);
                Application.DoEvents();
                foreach (string name in new[] { "txtAddress", "txtLoginName", "txtPwd" })
                    Assert.True(page.Controls.Find(name, true).Single().Height > page.Font.Height, name + " has no room for a text line");
                Control login = page.Controls.Find("btnLogin", true).Single();
                Assert.True(login.Width > TextRenderer.MeasureText(login.Text, login.Font).Width, "the login button's caption is cut");
            }
        }

        /// <summary>
        /// A fiche's member list (a group's members, a user's groups) shows each by name. With the group
        /// focused in a tree (its fiche open), a left press on the user's row focuses and selects it, so a
        /// drag built from the selection, as the configuration tree builds it, carries the user, and the
        /// group's fiche takes it with the drag's effect and lists it, also when the drag was disposed before the drop.
        /// </summary>
        [Fact]
        public void UserFicheListsMembershipsByName()
        {
            var mgmtVm = new UserManagementViewModel(new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true)));
            var bob = new CCUser("bob", "pw", false);
            CCUser operators = CCUser.CreateLocalGroup("Operators");
            operators.AssignUsers(new List<CCUser> { bob });
            var users = new UserFactory(() => { }, mgmtVm);
            var groups = new UserGroupFactory(() => { }, mgmtVm);
            using (var form = new Form())
            using (var fiche = new UserFicheControl(mgmtVm))
            using (var groupFiche = new UserGroupFicheControl(mgmtVm))
            using (var tree = new DevExpress.XtraTreeList.TreeList())
            {
                form.Controls.AddRange(new Control[] { fiche, groupFiche, tree });
                form.Show();
                fiche.InitData(new UserViewModel(bob, "{0}", mgmtVm, null, null, false));
                CheckedListBox members = fiche.Controls[0].Controls.OfType<CheckedListBox>().Single();
                Assert.Equal("Operators", members.GetItemText(members.Items[0]));

                var group = new UserViewModel(operators, "{0}", mgmtVm, groups, users, false);
                groupFiche.InitData(group);
                tree.FocusedNode = tree.AppendNode(group, null);
                tree.AppendNode(new UserViewModel(new CCUser("alice", "pw", false), "{0}", mgmtVm, users, groups, false), null);
                TreeView view = tree.Controls.OfType<TreeView>().Single();
                Rectangle row = view.Nodes[1].Bounds;
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X + 2, row.Y + row.Height / 2, 0) });
                var drag = new DraggedTreeNode(tree.Selection.Select(n => (IDraggableObject)tree.GetDataRecordByNode(n)).ToList(), Point.Empty, tree);
                var drop = new DragEventArgs(new DataObject(drag), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                // The source's DoDragDrop may return, and dispose the drag, before the drop comes.
                typeof(Control).GetMethod("OnDragOver", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(groupFiche, new object[] { drop });
                drag.Dispose();
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(groupFiche, new object[] { drop });
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                members = groupFiche.Controls[0].Controls.OfType<CheckedListBox>().Single();
                Assert.Equal(new[] { "bob", "alice" }, members.Items.Cast<object>().Select(members.GetItemText));
            }
        }

        /// <summary>
        /// The NVIDIA encoder page of a GigE camera lists the server's graphics cards by name; a device picked in the
        /// open list reaches the camera (CloseUp comes with the picked row), closing on the same row changes nothing;
        /// the customisation row follows the preset at once; a customised preset stays customised when the page opens.
        /// </summary>
        [Fact]
        public void NvidiaEncoderPageListsTheDevicesByName()
        {
            var source = new GigeVisionSource(new CGigECamSourceConfig()) { NvidiaPreset = new PresetInfo(qualelia.Capture.Encoders.NvPreset.HQ), NvidiaCustomizedPreset = true,
                NvidiaBitrateControl = new BitrateControlTypeInfo(qualelia.Capture.Encoders.BitrateControlType.ConstBitrate) };
            source.NvDevices.Add(new qualelia.Capture.Encoders.NvDevice { ID = 0, Name = "GPU 0" });
            source.NvDevices.Add(new qualelia.Capture.Encoders.NvDevice { ID = 1, Name = "GPU 1" });
            using (var form = new Form())
            {
                var page = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigE.EncNvidiaSettings(source) { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                var devices = (LookUpEdit)page.Controls.Find("luDevice", true).Single();
                Assert.True(source.NvidiaCustomizedPreset);
                devices.ItemIndex = 0;
                Assert.Equal("GPU 0", devices.Text);
                Action<int> pick = row => { devices.ShowPopup(); devices.Controls.OfType<ComboBox>().Single().SelectedIndex = row; devices.ClosePopup(); Application.DoEvents(); };
                pick(1);
                Assert.Equal(1, source.NvidiaDeviceIdx);
                devices.IsModified = false;
                pick(1);
                Assert.False(devices.IsModified);
                var preset = (ComboBoxEdit)page.Controls.Find("cbPreset", true).Single();
                var customisation = (DevExpress.XtraLayout.LayoutControlItem)page.GetType().GetField("layoutAllowCustomization", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                preset.SelectedItem = new PresetInfo(qualelia.Capture.Encoders.NvPreset.Default);
                Assert.Equal(DevExpress.XtraLayout.Utils.LayoutVisibility.Never, customisation.Visibility);
                preset.SelectedItem = new PresetInfo(qualelia.Capture.Encoders.NvPreset.HQ);
                Assert.Equal(DevExpress.XtraLayout.Utils.LayoutVisibility.Always, customisation.Visibility);
            }
        }

        /// <summary>
        /// A new user's permissions grid with two cameras: the all-cameras right takes "granted" through its
        /// lookup and a camera right the second camera (shown by name) through its checked list; both reach
        /// the permissions' view model, and the grid takes the rows again after their list was cleared.
        /// </summary>
        [Fact]
        public void NewUsersPermissionsAreAssignedInThePermissionsGrid()
        {
            var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
            var user = new qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.UserViewModel(new CCUser("bob", "pw", false), "{0}",
                new qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.UserManagementViewModel(configVm), null, null, false);
            var cams = new List<CameraConfig> { new CameraConfig(CameraType.ONVIFCam, true) { Id = "1", Name = "Camera 1" }, new CameraConfig(CameraType.ONVIFCam, true) { Id = "2", Name = "Camera 2" } };
            var permissions = new qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.AssignPermissionViewModel(user, cams);
            var changes = new List<Tuple<uint, bool, List<string>>>();
            permissions.CCPermissionChanged += (id, all, none, allowed) => changes.Add(Tuple.Create(id, all, allowed));
            using (var form = new Form())
            using (var grid = new qualelia.CaptureCAM.Controls.UserManagement.AssignPermissionsGrid(false))
            {
                form.Controls.Add(grid);
                form.Show();
                grid.InitData(permissions);
                var view = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;
                var assigned = view.Columns.ColumnByFieldName("AssignedValue");
                Func<uint, int> row = id => Enumerable.Range(0, view.RowCount).Single(h => ((qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement.AssignPermissionViewModel.Permission)view.GetRow(h)).RightId == id);
                int panic = row(RightId.Trigger_Panic), live = row(RightId.Video_Live);
                Assert.IsType<DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit>(view.GetRowCellRepositoryItem(panic, assigned));
                Assert.IsType<DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit>(view.GetRowCellRepositoryItem(live, assigned));
                view.SetRowCellValue(panic, assigned, true);
                view.SetRowCellValue(live, assigned, "1");
                Assert.Equal(Resources.Permissions_Granted, view.GetRowCellDisplayText(panic, assigned));
                Assert.Equal("Camera 2", view.GetRowCellDisplayText(live, assigned));
                Assert.Contains(changes, c => c.Item1 == RightId.Trigger_Panic && c.Item2);
                Assert.Contains(changes, c => c.Item1 == RightId.Video_Live && !c.Item2 && c.Item3.SequenceEqual(new[] { "2" }));
                grid.ReInitialize();
                Application.DoEvents();
                Assert.Equal(13, view.RowCount);
            }
        }

        /// <summary>
        /// An address where no server answers gives the "cannot connect" entry.
        /// </summary>
        /// <summary>
        /// The storage page asks for a folder's video size and whether it exists at once: both calls share the
        /// server's cached browse client, and in each round both answer.
        /// </summary>
        [Fact]
        public void BrowseCallsMadeAtOnceAllAnswer()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            using (var host = new RecordingServerHost("127.0.0.1"))
            {
                host.Open();
                using (var server = new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1"))
                {
                    Assert.True(SpinWait.SpinUntil(() => server.IsInitialized, 30000));
                    for (int round = 0; round < 30; round++)
                    {
                        Task<qualelia.CaptureCAM.ServiceReference.VideoStorageInfo> info = server.GetVideoDiskInfoAsync(folder);
                        Assert.True(server.DirectoryExists(folder), "the folder was refused in round " + round);
                        Assert.NotNull(info.Result);
                    }
                }
            }
            Directory.Delete(folder);
        }

        [Fact]
        public void AddedServerThatDoesNotAnswerShowsCannotConnectEntry()
        {
            bool loaded;
            CCCamera entry = Assert.Single(AddServer("127.0.0.1", out loaded));
            Assert.False(loaded);
            Assert.Equal(qualelia.CaptureCAM.Properties.Resources.CCServer_CannotConnectToServer, entry.ErrorMsg);
        }

        /// <summary>
        /// A server search that fails (the Search button's search task faults) ends the search: the
        /// failure message shows and Search can be pressed again.
        /// </summary>
        [Fact]
        public void FailedServerSearchSaysSoAndCanBeRepeated()
        {
            using (var form = new qualelia.CaptureCAM.Forms.ServerBrowseForm())
            {
                form.Show();
                form.IsSearchingServers = true;
                var failed = Task.FromException<List<CCDiscoverdServer>>(new System.TimeoutException());
                form.GetType().GetMethod("SearchServersFinished", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { failed });
                Assert.False(form.IsSearchingServers);
                Assert.Equal(qualelia.CaptureCAM.Properties.Resources.DiscoverServer_Loading_Error, form.FeedbackSearchServers);
                Assert.True(((Control)form.GetType().GetField("btnSearch", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Enabled);
            }
        }

        /// <summary>
        /// Behind the licence check (the cameras handed to the server as its camera load does past
        /// it): a camera dragged from the Manager's server tree and dropped into the Manager's view,
        /// and one double-clicked (added), become tiles that play.
        /// </summary>
        [Fact]
        public void CameraDroppedOrDoubleClickedIntoTheViewPlays()
        {
            using (new ViewerServerFixture())
            {
                Assert.True(LiveConfig.Instance.AddServer("127.0.0.1").Wait(30000));
                CCServer server = LiveConfig.Instance.GetServerInfo(CCServer.QualeliaServerPrefix + "127.0.0.1");
                server.Cameras.Clear();
                server.Cameras.AddRange(new[] { "cam1", "cam2" }.Select(id => new CCCamera(server.Name, id, id, true, server)));
                var views = new CamViewManager((qualelia.View.velveNor.DevExpressRibbonProvider)null);
                var form = new Form { Size = new Size(800, 600) };
                try
                {
                    views.CamViewControl.Dock = DockStyle.Fill;
                    form.Controls.Add(views.CamViewControl);
                    form.Show();
                    // the drop, as LiveViewControl's drag hands it over
                    Control tree = (Control)views.CamViewControl.GetType().GetField("aaTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(views.CamViewControl);
                    var drag = new DragEventArgs(new DataObject(new DraggedTreeNode(server.Cameras[0].ChannelId, new List<IDraggableObject> { server.Cameras[0] }, Point.Empty, null)), 0, 100, 100, DragDropEffects.Copy, DragDropEffects.None);
                    foreach (string raise in new[] { "OnDragEnter", "OnDragDrop" })
                        tree.GetType().GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { drag });
                    Assert.Equal(DragDropEffects.Copy, drag.Effect);
                    var cams = (IEnumerable<qualelia.View.velveNor.CamControl>)views.CamViewControl.GetType().GetField("cams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(views.CamViewControl);
                    Assert.True(PlayerTestHelper.Until(() => cams.Count() == 1, 5000), "the dropped camera is no tile");
                    // the view's Live button, then a double-click on the second camera
                    views.CamViewControl.GetType().GetMethod("ChangeLiveAll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(views.CamViewControl, new object[] { true });
                    views.AddCamera(server.Cameras[1].ChannelId);
                    Assert.True(PlayerTestHelper.Until(() => cams.Count() == 2 && cams.All(c => c.IsLiveMode && c.CamPlayer.VideoOk), 15000), "no two playing tiles");
                    Assert.Equal(new[] { "cam1", "cam2" }, cams.Select(c => c.GetCameraName()).ToArray());
                }
                finally
                {
                    form.Close();
                    views.Dispose();
                    LiveConfig.Instance.RemoveServer(server);
                }
            }
        }

        /// <summary>Runs a camera page's login check as the wizard's Next does; null when it succeeded, else its message.</summary>
        static string Login(BaseNetworkSource source)
        {
            var done = new TaskCompletionSource<string>();
            source.ChallengeLogin((ok, message) => done.TrySetResult(ok ? null : message), null, CancellationToken.None, false);
            Assert.True(done.Task.Wait(60000), "login check did not end");
            return done.Task.Result;
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// The Axis access page: a wrong password is a failed login; with the right one the page reads what the
        /// camera reports (model, firmware, resolutions, PTZ) from its parameters.
        /// </summary>
        [Fact]
        public void AxisPageLogsInAndReadsTheCameraParameters()
        {
            using (var camera = new AxisCamera.AxisCamera(18080, "root", "pass"))
            {
                camera.Start();
                var source = new AxisSource(new AxisSourceConfig());
                source.Address.RelativeAddress = "127.0.0.1:18080"; // as typed into the page's address box
                source.UserName = "root";
                source.Pwd = "wrong";
                Assert.Equal(Resources.NetworkCameraConfiguration_AccessLoginFailed, Login(source));

                source.Pwd = "pass";
                Assert.Null(Login(source));
                var config = (AxisSourceConfig)source.CamSourceConfig;
                Assert.Equal(camera.Parameters["root.Brand.ProdFullName"], config.CameraModel);
                Assert.Equal(camera.Parameters["root.Properties.Firmware.Version"], config.CameraFirmware);
                Assert.Equal(camera.Parameters["root.Properties.Image.Resolution"].Split(','), config.AvailableResolutions);
                Assert.True(config.Capabilities.SupportsPTZ);
            }
        }

        /// <summary>
        /// The ONVIF access page against the ONVIF camera stand-in (address and port typed): a wrong password says the
        /// credentials are wrong; with the right one the page reads the camera's profiles.
        /// </summary>
        [Fact]
        public void OnvifPageLogsInAndReadsTheCameraProfiles()
        {
            using (var camera = new OnvifCamera.OnvifCamera(17190, 17191, "admin", "admin"))
            {
                camera.Start();
                var source = new OnvifSource(new OnvifSourceConfig());
                source.Address.UpdateAddress("127.0.0.1", 17190);
                source.UserName = "admin";
                source.Pwd = "wrong";
                Assert.Equal(Resources.OnvifConfiguration_CredentialsError, Login(source));

                source.Pwd = "admin";
                Assert.Null(Login(source));
                Assert.True(WaitFor(() => source.Profiles.Any(p => p.Name == "mainStream")), "the camera's profiles were not read");
            }
        }

        /// <summary>
        /// The RTSP page against GStreamer's RTSP server (stubs/GstRtspCamera): a wrong password is a failed
        /// login; with the right one the page plays the stream (RTP over UDP) and measures its GOP (10) and size.
        /// </summary>
        [Fact]
        public void RtspPageLogsInAndMeasuresTheStream()
        {
            string script = Path.Combine(Path.GetDirectoryName(typeof(ManagerServerTests).Assembly.Location), "..", "stubs", "GstRtspCamera", "rtsp-camera.py");
            using (Process camera = Process.Start(new ProcessStartInfo("/usr/bin/python3", script + " 18654 admin secret 10") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.StartsWith("rtsp://127.0.0.1:18654/live", camera.StandardOutput.ReadLine());
                    var source = new RtspSource(new OnvifSourceConfig());
                    source.Address.RelativeAddress = "rtsp://127.0.0.1:18654/live"; // as typed into the page's address box
                    source.UserName = "admin";
                    source.Pwd = "wrong";
                    Assert.Equal(Resources.NetworkCameraConfiguration_AccessLoginFailed, Login(source));

                    source.Pwd = "secret";
                    Assert.Null(Login(source));
                    var device = (qualelia.OnvifLib.Rtsp.RTSPDevice)typeof(RtspSource).GetField("device", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(source);
                    Assert.Equal(10, device.GOPSize);
                    Assert.Equal(320, device.Width);
                    Assert.Equal(240, device.Height);
                }
                finally
                {
                    camera.Kill();
                }
            }
        }

        /// <summary>
        /// The HMI page at a typed host and port: it lists the agent's cameras with its desktop, and the
        /// preview is a screenshot of that desktop.
        /// </summary>
        [Fact]
        public void HmiPageListsTheAgentsCamerasAndShowsItsScreen()
        {
            using (var agent = new HmiAgent.HmiAgent(14822, "Line 1"))
            {
                agent.Start();
                var source = new HMISource(new HMICameraConfig()) { HostAddress = "127.0.0.1", PortNr = 14822 };
                source.DiscoverCamerasOnHost();
                Assert.True(WaitFor(() => source.DesktopInfoes.Count > 0 && !source.IsDicovering), "no HMI camera listed");
                CameraDesktopInfoPair camera = Assert.Single(source.DesktopInfoes);
                Assert.Equal("Line 1", camera.CameraName);
                Assert.Equal(14822, camera.Desktop.WCFPort);

                source.SelectedCamera = camera;
                DesktopInfo desktop;
                using (var screenshot = Image.FromStream(new MemoryStream(source.GetScreenShotOnCurrentSelection(out desktop))))
                    Assert.Equal(desktop.VirtualScreen.Size, screenshot.Size);
            }
        }

        /// <summary>
        /// The machine vision page at a typed host and port: it loads the host's programs and their video
        /// outputs.
        /// </summary>
        [Fact]
        public void MachineVisionPageLoadsTheHostsPrograms()
        {
            using (var host = new MachineVisionHost.MachineVisionHost(14830))
            {
                host.LoadProgram("Inspection", 640, 480);
                host.Start();
                var source = new MachineVisionSource(new MachineVisionSourceConfig()) { HostName = "127.0.0.1", PortNr = 14830 };
                source.ValidateSelectedServerLocation();
                Assert.True(WaitFor(() => source.SelectedServer != null), "host not loaded");
                Assert.Equal(MVGeneralStatus.Loaded, source.SelectedServer.Status);
                var program = Assert.Single(source.ProgramList);
                Assert.Equal("Inspection", program.Name);
                Assert.Equal(14831, Assert.Single(program.VideoOutputs).PortNr);
            }
        }

        /// <summary>
        /// An added server whose service stops (the state change the Manager gets from it) shows the "service stopped" entry.
        /// </summary>
        [Fact]
        public void ServerWhoseServiceStopsShowsServiceStoppedEntry()
        {
            using (var host = new RecordingServerHost("127.0.0.1"))
            {
                host.Open();
                Assert.True(LiveConfig.Instance.AddServer("127.0.0.1").Wait(30000), "loading the server's cameras did not end");
                CCServer server = LiveConfig.Instance.GetServerInfo(CCServer.QualeliaServerPrefix + "127.0.0.1");
                try
                {
                    Task<bool> load;
                    LiveConfig.Instance.OnServerStateChanged("127.0.0.1", new CCStatus { ServerStateV4 = 0x100 | (int)ServerRunState.CCServiceStopped }, out load);
                    Assert.Equal(Resources.CCServer_ServiceStopped, Assert.Single(server.Cameras).ErrorMsg);
                }
                finally
                {
                    LiveConfig.Instance.RemoveServer(server);
                }
            }
        }

        /// <summary>
        /// A camera's storage being created, as the server reports it (part of the size done, growing): the camera
        /// overview never shows zero seconds left.
        /// </summary>
        [Fact]
        public void StorageBeingCreatedNeverShowsZeroSecondsLeft()
        {
            var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
            var overview = new qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview.CameraStatusOverview("1", "127.0.0.1", new CameraConfigViewModel(configVm, new CameraConfig { Id = "1", Name = "Line 1", CamType = CameraType.HMICam }));
            for (int i = 1; i <= 6; i++)
            {
                overview.UpdateStatus(new qualelia.CaptureCAM.CameraStatus { Id = "1", Name = "Line 1", State = qualelia.CaptureCAM.CameraState.StorageCreatingVideo, StorageInit = 0.1f * i, StorageSize = 1UL << 33, Format = new qualelia.CaptureCAM.Data.VideoFormat() });
                Assert.DoesNotContain(string.Format(Resources.CameraStatus_StorageInitEstimatedTimeSeconds, 0) + ")", overview.StatusTextSummary);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The client connections page: a connection without a camera source is listed, and the next update still
        /// takes the connections that came since.
        /// </summary>
        [Fact]
        public void ClientConnectionWithoutSourceLeavesTheListUpdating()
        {
            var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
            var configuration = new ClientConnectionInfo { ClientName = @"DESK1\admin", Type = "CONFIGURATION", Source = "" };
            configVm.UpdateClientConnection(new List<ClientConnectionInfo> { configuration });
            configVm.UpdateClientConnection(new List<ClientConnectionInfo> { configuration, new ClientConnectionInfo { ClientName = @"DESK2\op", Type = "LIVE", Source = "1" } });
            Assert.Equal(2, configVm.ClientConnections.Count);
            Assert.Single(configVm.ClientConnections.LiveConnections);
        }

        /// <summary>
        /// Saving the Manager's configuration while its server list stays busy fails and leaves the saved file as it was.
        /// </summary>
        [Fact]
        public void FailedConfigurationSaveLeavesTheSavedFile()
        {
            string file = ClientPath.GetAbsolutePath("ManagerConfig.xml");
            string before = File.Exists(file) ? File.ReadAllText(file) : null;
            const string saved = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Config><Servers><Server Name=\"qualelia\\127.0.0.2\" /></Servers></Config>";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, saved);
            object serversLock = typeof(LiveConfig).GetField("_serversLock", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LiveConfig.Instance);
            using (var held = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                var holder = new Thread(() => { lock (serversLock) { held.Set(); release.Wait(); } });
                holder.Start();
                held.Wait();
                try
                {
                    LiveConfig.Instance.SaveManagerConfiguration();
                    Assert.Equal(saved, File.ReadAllText(file));
                }
                finally
                {
                    release.Set();
                    holder.Join();
                    if (before != null)
                        File.WriteAllText(file, before);
                    else
                        File.Delete(file);
                }
            }
        }

        /// <summary>
        /// The ONVIF access page: a password corrected only in letter case logs in, and the camera's configuration
        /// (what the server gets) takes the corrected password.
        /// </summary>
        [Fact]
        public void OnvifPagePasswordCorrectedInCaseReachesTheConfiguration()
        {
            using (var camera = new OnvifCamera.OnvifCamera(17192, 17193, "admin", "admin"))
            {
                camera.Start();
                var source = new OnvifSource(new OnvifSourceConfig());
                using (var form = new Form())
                {
                    var page = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Onvif.OnvifAccessControl(source) { Dock = DockStyle.Fill };
                    form.Controls.Add(page);
                    form.Show();
                    source.Init(page, true); // as the wizard's category factory gives a source its page
                    source.Address.UpdateAddress("127.0.0.1", 17192);
                    source.UserName = "admin";
                    // the login check reports to the page on its thread, so the wait lets the page take it
                    Func<string> login = () =>
                    {
                        var done = new TaskCompletionSource<string>();
                        source.ChallengeLogin((ok, message) => done.TrySetResult(ok ? null : message), null, CancellationToken.None, false);
                        Assert.True(PlayerTestHelper.Until(() => done.Task.IsCompleted, 60000), "login check did not end");
                        return done.Task.Result;
                    };
                    source.Pwd = "ADMIN";
                    Assert.Equal(Resources.OnvifConfiguration_CredentialsError, login());

                    source.Pwd = "admin";
                    Assert.Null(login());
                    Assert.Equal("admin", ((OnvifSourceConfig)source.CamSourceConfig).Password);
                }
            }
        }

        /// <summary>
        /// A wait form started off the UI thread (the configuration's IServiceMonitor, as a worker loading or saving
        /// calls it) is shown on the UI thread with its message.
        /// </summary>
        [Fact]
        public void WaitFormStartedOffTheUiThreadIsShown()
        {
            using (var host = new RecordingServerHost("127.0.0.1"))
            using (var form = new Form())
            {
                host.Open();
                var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
                var control = new qualelia.CaptureCAM.Controls.ServerConfigControl(configVm) { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                form.Show();
                Assert.True(PlayerTestHelper.Until(() => !configVm.IsInitializing && !configVm.IsLoadingConfig && !configVm.IsLoadingServerConfig, 30000), "the configuration did not load");
                Task start = Task.Run(() => control.StartWaitForLoading());
                try
                {
                    Assert.True(PlayerTestHelper.Until(() => start.IsCompleted, 10000), "starting the wait form did not end");
                    Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Controls.OfType<DevExpress.XtraWaitForm.ProgressPanel>().Any(p => p.Description == Resources.CameraConfiguration_Loading));
                }
                finally
                {
                    control.StopWaitForm();
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// A value below a spin editor's range that starts at zero or below is brought into the range; a negative
        /// value (a setting switched off) against a range above zero keeps its sign.
        /// </summary>
        [Fact]
        public void SpinValueBelowARangeFromZeroIsBroughtIntoIt()
        {
            Assert.Equal(0, (-3).CheckSpinValue(0, 10));
            Assert.Equal(-15, (-15).CheckSpinValue(-20, -10));
            Assert.Equal(0.0, (-3.0).CheckSpinValue(0.0, 90.0));
            Assert.Equal(-10, (-15).CheckSpinValue(1, 10));
        }

        /// <summary>
        /// The Axis video page of a camera that offers only encodings the Manager leaves out (JPEG, MJPEG) loads the
        /// camera's settings and takes input; the camera's encoding is kept.
        /// </summary>
        [Fact]
        public void AxisPageOfACameraWithOnlyLeftOutEncodingsTakesInput()
        {
            using (var camera = new AxisCamera.AxisCamera(18080, "root", "pass"))
            {
                camera.Parameters["root.Properties.Image.Format"] = "jpeg,mjpeg";
                camera.Start();
                var configVm = new ServerConfigViewmodel(new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1", true));
                var source = new AxisSource(new AxisSourceConfig()) { CamConfigVm = new CameraConfigViewModel(configVm, new CameraConfig { Id = "1", Name = "Line 1", CamType = CameraType.HMICam }) };
                using (var form = new Form())
                {
                    var page = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.Axis.AxisVideoSettingsControl(source) { Dock = DockStyle.Fill };
                    form.Controls.Add(page);
                    form.Show();
                    source.Address.RelativeAddress = "127.0.0.1:18080";
                    source.UserName = "root";
                    source.Pwd = "pass";
                    var done = new TaskCompletionSource<string>();
                    source.ChallengeLogin((ok, message) => done.TrySetResult(ok ? null : message), null, CancellationToken.None, false);
                    Assert.True(PlayerTestHelper.Until(() => done.Task.IsCompleted, 60000), "login check did not end");
                    Assert.Null(done.Task.Result);
                    Application.DoEvents();
                    Assert.True(source.EnableSettingsInput);
                    Assert.True(page.Controls.Find("seCompression", true).Single().Enabled);
                    Assert.Equal("jpeg", source.CodingFormat);
                }
            }
        }

        /// <summary>
        /// The GigE page's camera search on a running server whose encoder program is not running (GigE port 0): the
        /// search says at once that the encoder is not running.
        /// </summary>
        [Fact]
        public void GigESearchWithoutEncoderProgramSaysSo()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\qualelia\garreNix-CAM\qualeliaCapEncoder"))
            using (var host = new RecordingServerHost("127.0.0.1"))
            {
                object before = key.GetValue("PortNr");
                key.SetValue("PortNr", 0);
                host.Open();
                try
                {
                    using (var server = new CCServer(CCServer.QualeliaServerPrefix + "127.0.0.1"))
                    {
                        Assert.True(SpinWait.SpinUntil(() => server.IsInitialized && server.ServerIsRunning, 30000));
                        var configVm = new ServerConfigViewmodel(server);
                        configVm.CaptureStatus = new CCStatus { ServerState = (int)ServerRunState.Running, ServerStateV4 = 0x100 | (int)ServerRunState.Running };
                        var source = new GigeVisionSource(new CGigECamSourceConfig()) { CamConfigVm = new CameraConfigViewModel(configVm, new CameraConfig { Id = "1", Name = "Line 1", CamType = CameraType.HMICam }) };
                        using (var form = new Form())
                        {
                            var page = new qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings.GigEVisionControl(source) { Dock = DockStyle.Fill };
                            form.Controls.Add(page);
                            form.Show();
                            source.Init(page, true);
                            Assert.True(PlayerTestHelper.Until(() => !source.IsSearchingCams, 30000), "the first search did not end");
                            Control error = page.Controls.Find("lblError", true).Single();
                            error.Text = "";
                            ((SimpleButton)page.Controls.Find("btnDiscoverCams", true).Single()).PerformClick();
                            Assert.True(PlayerTestHelper.Until(() => error.Text != "", 30000), "the search did not end");
                            Assert.Equal(Resources.GigeVisionConfig_EncoderNotRunning, error.Text);
                        }
                    }
                }
                finally
                {
                    if (before != null)
                        key.SetValue("PortNr", before);
                    else
                        key.DeleteValue("PortNr", false);
                }
            }
        }
    }
}
