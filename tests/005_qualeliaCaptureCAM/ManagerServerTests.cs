using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Controls.ServerConfig;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.LiveView;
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
        /// An address where no server answers gives the "cannot connect" entry.
        /// </summary>
        [Fact]
        public void AddedServerThatDoesNotAnswerShowsCannotConnectEntry()
        {
            bool loaded;
            CCCamera entry = Assert.Single(AddServer("127.0.0.1", out loaded));
            Assert.False(loaded);
            Assert.Equal(qualelia.CaptureCAM.Properties.Resources.CCServer_CannotConnectToServer, entry.ErrorMsg);
        }
    }
}
