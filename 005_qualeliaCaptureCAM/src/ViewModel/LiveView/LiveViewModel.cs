/*
 * Backs the live view control by combining the LiveConfig singleton, which holds servers, cameras,
 * layouts and screen mode, with a CamViewManager for the embedded CamView. The constructor loads
 * the configuration and the start-up layout before creating the manager. RegisterView then
 * attaches the control and starts a background language scan. Server and camera loads run as
 * tasks: each start subscribes this model to ProgressThread, which drives tree icon updates
 * through ProgressChanged, and completion usually ends in OnCamerasLoaded, which drops the
 * subscription and redraws the tree. Dispose raises bDisposing first so that pending continuations
 * and most actions return early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.LiveView.Channel;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.Logging;
using qualelia.View.velveNor;

namespace qualelia.CaptureCAM.ViewModel.LiveView
{
    [System.Reflection.Obfuscation]
    class LiveViewModel : BaseBindingObject, IDisposable, IProgress
    {
        #region properties for data binding

        private LiveConfig liveConfig;
        private CamViewManager viewLoader;
        private LiveViewControl view;

        /// <summary>
        /// Set first in Dispose. Most public actions and the load continuations check it and return
        /// early, because Dispose nulls liveConfig and viewLoader.
        /// </summary>
        private bool bDisposing;
        /// <summary>
        /// Holds 1 while a ProgressChanged call is running and 0 otherwise; it is only swapped
        /// atomically.
        /// </summary>
        private int iProgressChangedBusy = 0;


        public const string IsLoadingCamsPropName = "IsLoadingCams";
        private bool _isLoadingCams;
        [TypeConverter(typeof(BoolInverter))]
        public bool IsLoadingCams
        {
            get { return _isLoadingCams; }
            set
            {
                // Notification is raised only on an actual change, so setting the same value twice
                // notifies once.
                if (this._isLoadingCams != value)
                {
                    this._isLoadingCams = value;
                    RaisePropertyChanged(IsLoadingCamsPropName);
                }
            }
        }

        #endregion

        #region properties

        public DevExpress.XtraTreeList.TreeList.IVirtualTreeListData ServerConfiguration
        {
            get { return liveConfig; }
        }

        public Control CamViewControl
        {
            get { return viewLoader.CamViewControl; }
        }

        private bool _isActivated = true;
        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                // XOR is true only when the new value differs. Deactivating hides the CamView;
                // reactivating shows it again and reloads cameras for all servers.
                if (_isActivated ^ value)
                {
                    _isActivated = value;
                    if (viewLoader != null)
                        viewLoader.ChangeVisibility(!_isActivated);
                    if (_isActivated)
                        RefreshServers();
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads the manager configuration and then picks a layout. A file named through the
        /// SwitchBoard argument wins, then the configured start-up file. A missing or unreadable
        /// file is logged and the current layout is loaded instead; with no file at all, the
        /// current layout loads directly. A file that loads successfully is added to the history.
        /// The CamViewManager is created last.
        /// </summary>
        public LiveViewModel(DevExpressRibbonProvider ribbonProvider)
        {
            liveConfig = LiveConfig.Instance;
            liveConfig.LoadManagerConfiguration();

            string layoutFile = string.Empty;
            if (SwitchBoard.CamViewLayoutFileSetBySwitchBoard)
                layoutFile = SwitchBoard.GetArgumentValue(SwitchBoardType.LoadCamViewLayoutFile);
            else if (!string.IsNullOrEmpty(liveConfig.StartUpLayoutFile))
                layoutFile = liveConfig.StartUpLayoutFile;

            if (!string.IsNullOrEmpty(layoutFile))
            {
                try
                {
                    if (!File.Exists(layoutFile)) throw new Exception(string.Format(@"File {0} does not exist!", layoutFile));
                    liveConfig.LoadLayoutFromFile(layoutFile);
                    liveConfig.AddLayoutFileToHistory(layoutFile);
                }
                catch(Exception ex)
                {
                    Utility.Logging.HandleSilent(ex, "LiveViewModel ctor");
                    liveConfig.LoadCurrentLayout();
                }
            }
            else
            {
                liveConfig.LoadCurrentLayout();
            }

            viewLoader = new CamViewManager(ribbonProvider);
        }

        /// <summary>
        /// Tree updates and the language list reach the control only after this call, since those
        /// paths skip a null view. The language scan runs on a task, and LoadLanguagesFinished
        /// hands its result to SetLanguages.
        /// </summary>
        public void RegisterView(LiveViewControl liveview)
        {
            view = liveview;
            liveConfig.InitDiagMonitor(liveview);

            // kick off loading of available languages
            // we use a task so the UI does not freeze
            Task<List<CCLanguage>>.Factory.StartNew(LoadLanguages).ContinueWith(LoadLanguagesFinished);
        }

        #region LiveView actions

        /// <summary>
        /// Shows servers browse form and adds new server
        /// </summary>
        public void AddServers()
        {
            if (bDisposing) return;
            using (var form = new ServerBrowseForm())
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // start loading servers and cameras async
                    StartLoadingCams();
                    // The tree is redrawn when the add task finishes; this path does not go
                    // through OnCamerasLoaded.
                    liveConfig.AddServer(form.ServerAddress).ContinueWith((t) => { UpdateTree(); });
                }
            }
        }

        /// <summary>
        /// Reload cameras for all servers
        /// </summary>
        public void RefreshServers()
        {
            RefreshServer(null);
        }

        /// <summary>
        /// Reload cameras for specified server or all servers if server is null
        /// </summary>
        /// <param name="server"></param>
        public void RefreshServer(CCServer server)
        {
            // Passing null reloads every server and redraws the tree as each one reports back. A
            // single server is skipped while it is still loading, before progress starts. Both
            // paths end in OnCamerasLoaded.
            if (bDisposing) return;
            Task<bool> aggregatedLoadTask = null;

            if (server == null)
            {
                StartLoadingCams();
                aggregatedLoadTask = liveConfig.LoadCamsAsync(this.UpdateTree);
            }
            else
            {
                if (server.IsLoading) return;
                StartLoadingCams();
                aggregatedLoadTask = liveConfig.ReloadServer(server);
            }

            aggregatedLoadTask.ContinueWith(OnCamerasLoaded);
        }

        /// <summary>
        /// Remove server from server list
        /// </summary>
        /// <param name="server"></param>
        public void RemoveServer(CCServer server, bool removeCams = false)
        {
            // The server leaves the configuration and the tree first. Its camera list is still
            // read from the server object afterwards, so removeCams can take those cameras out of
            // CamView.
            if (bDisposing) return;
            liveConfig.RemoveServer(server);
            if(view != null) view.UpdateServerTree();

            if (removeCams && (server != null))
            {
                List<CCCamera> cams = server.Cameras;
                if ((cams != null) && (cams.Count > 0))
                    viewLoader.RemoveCams(cams);
            }
        }

        /// <summary>
        /// Remove all servers from the manager's configuration
        /// </summary>
        /// <param name="removeCams">also remove the cameras from Camview</param>
        public void ClearServers(bool removeCams = false)
        {
            if (bDisposing) return;
            liveConfig.ClearServers();
            if (view != null) view.UpdateServerTree();
            if (removeCams)
                viewLoader.ClearCamView();
        }

        /// <summary>
        /// Execute configure device action for the server
        /// </summary>
        /// <param name="server"></param>
        public void ConfigureServer(CCServer server)
        {
            // Refuses, with a message, a server that is still loading or whose last load error is
            // the cannot-connect text; only otherwise is configuration opened in MainForm.
            if (bDisposing) return;
            if (server == null) return;
            if (server.IsLoading)
            {
                DialogForm.ShowMessage(Program.Base, Resources.ConfigureServer_Loading, showErrorIcon: true);
                return;
            }
            if (Resources.CCServer_CannotConnectToServer.Equals(server.LoadErrorMsg))
            {
                DialogForm.ShowMessage(Program.Base, Resources.ConfigureServer_LoadingError, showErrorIcon: true);
                return;
            }
            MainForm.Instance.DoServerConfiguration(server);
        }

        #endregion

        #region LiveView configuration methods

        public bool GetServers(out List<CCServer> servers)
        {
            return liveConfig.GetServers(out servers);
        }

        public void OnNotConnectedServer(string host)
        {
            if (liveConfig.OnNotConnectedServer(host))
            {
                if (view != null) view.UpdateServerTree();
            }
        }

        public void OnServerStateChanged(string host, CCStatus state)
        {
            // Progress and the completion handler start only when LiveConfig returns a reload task
            // for the state change; the tree is redrawn in every case.
            Task<bool> aggregatedLoadTask = null;
            if (liveConfig.OnServerStateChanged(host, state, out aggregatedLoadTask))
            {
                StartLoadingCams();
                aggregatedLoadTask.ContinueWith(OnCamerasLoaded);
            }

            if (view != null) view.UpdateServerTree();
        }

        public void LoadCameras()
        {
            if (bDisposing) return;
            if (!viewLoader.InterfacesLoaded) return; // do not load anything until the plugins are loaded

            LoadCamerasAsync();
        }

        private void LoadCamerasAsync()
        {
            if (bDisposing) return;
            StartLoadingCams();
            liveConfig.LoadCamsAsync(this.UpdateTree).ContinueWith(OnCamerasLoaded);
        }

        private void OnCamerasLoaded(Task<bool> aggregatedLoadTask)
        {
            // Runs as the continuation of each load task. The progress subscription is dropped
            // only when LiveConfig reports no server still loading, so when two loads overlap, the
            // first to finish leaves progress running for the other.
            if (bDisposing) return;

            // mark the end of loading all cams - this will stop the progress bar
            if (!liveConfig.GetLoadingServers(out List<int> servers))
                ProgressThread.GetInstance().UnSubscribe(this);

            // Checked again because Dispose can begin while the unsubscribe runs; without this
            // check, the logging and UpdateTree below could run on a disposed model.
            if (bDisposing) return;

            // we return false when one of the underlying Tasks returned false - log a warning in that case
            if (aggregatedLoadTask.Result == false)
            {
                // NOTE: even if there is a problem here, we must update the tree and camview
                //       so at least the servers that loaded OK can be used

                string sMessage = @"aggregatedLoadTask returned FALSE, indicating that one of the underlying tasks failed";
                if (liveConfig != null)
                {
                    sMessage += "\r\nConfiguration details:\r\n" + liveConfig.DumpServerInfo();
                }
                qualeliaLogger.Log(qualelia.Logging.Level.Warning, sMessage);
            }

            UpdateTree();
        }

        private void UpdateTree()
        {
            if(view != null) view.UpdateServerTree();
        }

        public void LoadCamView()
        {
            if (bDisposing) return;
            if (!viewLoader.InterfacesLoaded) return; // do not load anything until the plugins are loaded

            try
            {
                XmlNode node = liveConfig.GetCurrentLayoutConfig();
                if (node != null)
                    viewLoader.LoadCamview(node);
                else
                    qualeliaLogger.DebugFormat(@"LiveViewModel LoadCamView no node found");
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.ErrorMsg_LoadCamView, @"LiveViewModel LoadCamView");
            }
            
        }

        public void ClearCamView()
        {
            if (bDisposing) return;
            viewLoader.DisposeCamView();
        }

        public void AddCamToView(CCCamera camera)
        {
            if (bDisposing) return;
            if (camera == null) return;
            viewLoader.AddCamera(camera.ChannelId);
        }

        public void ProgressChanged(int currIndex)
        {
            // Called by ProgressThread with its current step. A call that arrives while another is
            // still running returns at once instead of waiting, because only the caller that finds
            // 0 proceeds. The flag is reset in finally even if the tree update throws, and tree
            // icons change only while some server is loading.
            if (Interlocked.Exchange(ref iProgressChangedBusy, 1) == 0)
            {
                try
                {
                    if (liveConfig.GetLoadingServers(out List<int> servers))
                    {
                        if (view != null) view.UpdateTreeImageIndex(servers, currIndex);
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref iProgressChangedBusy, 0);
                }
            }
        }

        public int ImageIndexOffset
        {
            get { return 3; }
        }

        /// <summary>
        /// Subscribing here is what starts ProgressChanged calls; OnCamerasLoaded and Dispose
        /// unsubscribe.
        /// </summary>
        private void StartLoadingCams()
        {
            qualeliaLogger.DebugFormat(@"ProgressThread Subscribe");
            ProgressThread.GetInstance().Subscribe(this);
        }

        #endregion

        #region persistent configuration and layout management

        /// <summary>
        /// Saves the manager configuration, then the current CamView layout XML. A null viewLoader
        /// passes null as the layout.
        /// </summary>
        public void SaveConfig()
        {
            if (bDisposing) return;
            if (liveConfig == null) return;
            liveConfig.SaveManagerConfiguration();
            liveConfig.SaveCurrentLayout(viewLoader?.SaveLiveConfig());
        }

        public void NewLayout()
        {
            viewLoader.ClearCamView();
        }

        public void LoadLayout(string file)
        {
            liveConfig.LoadLayoutFromFile(file);
        }

        public void SaveLayout(string fileName)
        {
            liveConfig.SaveLayoutToFile(viewLoader?.SaveLiveConfig(), fileName);
        }

        public void SetLayoutAsStartUp(string file)
        {
            liveConfig.StartUpLayoutFile = file;
        }

        public void AddLayoutToFileHistory(string file)
        {
            liveConfig.AddLayoutFileToHistory(file);
        }

        public void RemoveLayoutFromFileHistory(string file)
        {
            liveConfig.RemoveLayoutFromFileHistory(file);
        }

        /// <summary>
        /// Sorts a copy of LayoutFiles by file name without folder or extension, using
        /// StringNumericComparer. Because the method is an iterator, the copy and the sort happen
        /// on first enumeration, not at the call.
        /// </summary>
        public IEnumerable<string> GetLayoutFiles()
        {
            var comp = new StringNumericComparer();
            var recent = liveConfig.LayoutFiles.ToArray();
            Array.Sort(recent, (f1, f2) => comp.Compare(Path.GetFileNameWithoutExtension(f1.FileName), Path.GetFileNameWithoutExtension(f2.FileName)));
            foreach (var f in recent)
                yield return f.FileName;
        }

        public bool TryLoadPrevLayout()
        {
            return liveConfig.TryLoadPrevLayout();
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Order matters here. The flag goes up first so that continuations and guarded actions
            // stop. Progress callbacks are detached before the view and the configuration are
            // disposed, and both fields are nulled afterwards.
            bDisposing = true;
            ProgressThread.GetInstance().UnSubscribe(this);
            viewLoader.Dispose();
            viewLoader = null;
            liveConfig.Dispose();
            liveConfig = null;
        }

        #endregion

        private List<CCLanguage> LoadLanguages()
        {
            // scan subfolders, try to find a resource DLL in any folder that contains the culture info

            var path = Path.GetDirectoryName(this.GetType().Assembly.Location);
            var dir = new DirectoryInfo(path);
            var langs = new List<CCLanguage>();
            langs.Add(CCLanguage.English);
            foreach (var subdir in dir.GetDirectories())
            {
                var lang = new CCLanguage(subdir.Name);
                if (lang.CultureLoaded)
                    langs.Add(lang);
            }
            return langs;
        }

        private void LoadLanguagesFinished(Task<List<CCLanguage>> task)
        {
            // Only a task that ran to completion delivers its list, and only to a registered view.
            if (task.IsFaulted == false && task.IsCanceled == false && task.IsCompleted && view != null)
            {
                view.SetLanguages(task.Result);
            }
        }

        public bool GetCurrentScreenMode(out ScreenModes screenMode)
        {
            // Copied to a local so the null check and the read use the same reference even if
            // Dispose clears the field in between.
            var c = liveConfig;
            if (c != null)
            {
                screenMode = c.ScreenMode;
                return true;
            }
            else
            {
                screenMode = ScreenModes.Normal;
                return false;
            }
        }

        public void SetScreenMode(ScreenModes mode)
        {
            if (liveConfig != null) liveConfig.ScreenMode = mode;
        }

        public void DisableCamviewLoginChange()
        {
            if (viewLoader != null)
                viewLoader.DisableCamviewLoginChange();
        }

        public void EnableCamviewLoginChange()
        {
            if (viewLoader != null)
                viewLoader.EnableCamviewLoginChange();
        }
    }
}
