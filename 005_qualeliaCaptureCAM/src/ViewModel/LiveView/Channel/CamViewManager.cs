/*
 * Wraps one CamView plugin instance and the ICamView3 view it creates, for the main live view and
 * for cached single-camera previews. Construction builds a CamViewChannelManager host, creates the
 * plugin under "MANAGER", attaches the host and creates the view, recording success in
 * InterfacesLoaded. Later calls load or save layout XML and add, remove or hide cameras, and most
 * of them do nothing once the view is gone. Static members keep preview managers per requester
 * token behind a lock and build them on the UI thread. ReportError is the reporter that the
 * channel manager exposes to the plugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.velveNor;
using System.Linq;

namespace qualelia.CaptureCAM.ViewModel.LiveView.Channel
{
    class CamViewManager : IDisposable, ICamviewReporter
    {
        private qualelia.View.velveNor.CamViewPlugin plugin;
        private ICamView3 view;

        private CamViewChannelManager channelMgr;
        /// <summary>
        /// False when the channel manager, plugin or first view could not be set up; LoadCamview
        /// then throws, and LiveViewModel skips loading.
        /// </summary>
        public bool InterfacesLoaded { get; private set; }

        public CamViewManager(string helpNamespace) : this(null, helpNamespace) { }
        public CamViewManager(DevExpressRibbonProvider ribbonProvider) : this(ribbonProvider, null) { }

        public CamViewManager(DevExpressRibbonProvider ribbonProvider, string helpNamespace)
        {
            InterfacesLoaded = InitChannelInterfaces(ribbonProvider, helpNamespace);
        }

        /// <summary>
        /// Any exception is shown through an error form and becomes false, so it does not escape
        /// the constructor.
        /// </summary>
        private bool InitChannelInterfaces(DevExpressRibbonProvider ribbonProvider, string helpNamespace)
        {
            try
            {
                channelMgr = new CamViewChannelManager(ribbonProvider, this);
                if (!string.IsNullOrEmpty(helpNamespace))
                    channelMgr.HelpNamespace = helpNamespace;
                plugin = new qualelia.View.velveNor.CamViewPlugin("MANAGER");
                plugin.SetHost(channelMgr);

                return CreateCamView();
            }
            catch (Exception ex)
            {
                ex.HandleWithErrorForm(Resources.ErrorMsg_ChannelInterfaces_Load, @"CamViewInterface InitChannelInterfaces");
                return false;
            }
        }

        private bool CreateCamView()
        {
            view = plugin.CreateView(@"CamView") as ICamView3;
            return view != null;
        }

        public void LoadCamview(XmlNode liveConfig)
        {
            LoadCamview(liveConfig, CamviewPurpose.Normal, null, null);
        }

        /// <summary>
        /// The XML layout is always loaded. Only for SingleCamPreview with a camera does the view
        /// also fill its parent, add that channel and activate the joystick for it. A logged-in
        /// user is then also applied as the login for the camera's host before the view is
        /// unhidden.
        /// </summary>
        public void LoadCamview(XmlNode liveConfig, CamviewPurpose purpose, CCCamera cam, CCUser loggedInUser)
        {
            if (!InterfacesLoaded) throw new Exception(@"CamviewChannel Manager and Plugin not loaded");
            // After DisposeCamView has cleared the view, a new one is created here from the same
            // plugin.
            if (view == null && !CreateCamView())
                throw new Exception(@"Unable to create camview");

            view.LoadFromXml(liveConfig);
            if (purpose == CamviewPurpose.SingleCamPreview && cam != null)
            {
                if (view.MainControl != null)
                    view.MainControl.Dock = DockStyle.Fill;
                view.AddChannel(cam.ChannelId);
                view.ActivateJoystick(cam.ChannelId);

                if (loggedInUser != null)
                {
                    view.SetLogin(cam.ServerHost, new LoginData(loggedInUser));
                    view.Hidden = false;
                }
            }
        }

        public Control CamViewControl
        {
            get
            {
                if (view == null) return null;
                return view.MainControl;
            }
        }

        /// <summary>
        /// Serializes the view's layout into a string through an XmlTextWriter over a
        /// StringBuilder. Both writers are flushed before the builder is read so no buffered XML is
        /// lost, and both are closed even if SaveToXml throws. With no view the result is an empty
        /// string.
        /// </summary>
        public string SaveLiveConfig()
        {
            if (view != null)
            {
                TextWriter tw = null;
                XmlTextWriter xmlWriter = null;
                try
                {
                    StringBuilder sb = new StringBuilder();
                    tw = new StringWriter(sb);
                    xmlWriter = new XmlTextWriter(tw);

                    view.SaveToXml(xmlWriter);
                    xmlWriter.Flush();
                    tw.Flush();
                    string result = tw.ToString();

                    string s1 = sb.ToString();

                    return s1;
                }
                finally
                {
                    if (xmlWriter != null) xmlWriter.Close();
                    if (tw != null) tw.Dispose();
                }
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// Passes null to the view's RemoveCams, unlike RemoveCams below, which never hands nulls
        /// over. LiveViewModel calls this for a new layout and when servers are cleared together
        /// with their cameras.
        /// </summary>
        public void ClearCamView()
        {
            if (view != null)
            {
                view.RemoveCams(null);
            }
        }

        /// <summary>
        /// Errors from the view's Dispose are logged and swallowed. The field is cleared either
        /// way, so later calls see no view.
        /// </summary>
        public void DisposeCamView()
        {
            if (view != null)
            {
                try
                {
                    view.Dispose();
                }
                catch (Exception ex)
                {
                    Utility.Logging.HandleSilent(ex, @"CamViewInterface Dispose");
                }
                view = null;
            }
        }

        public void RemoveCams(List<CCCamera> cams)
        {
            // A null or empty list returns early; a list holding only nulls still reaches the view
            // as an empty array.
            if (view == null || cams == null || cams.Count <= 0) return;
            // do not pass any nulls to Camview - it will crash
            view.RemoveCams(cams.Where(cam => cam != null).Select(cam => cam.ChannelId).ToArray());
        }

        /// <summary>
        /// The lock is held only around dictionary access, never while a manager is being created
        /// on the UI thread.
        /// </summary>
        private static object _previewCamCollectionLock = new object();
        private static Dictionary<Guid, CamViewManager> _previewCams = new Dictionary<Guid, CamViewManager>();
        /// <summary>
        /// Maps each preview purpose to the help namespace given to the new manager. A value
        /// missing here throws inside GetPreviewCamManager's try, and that call returns false.
        /// </summary>
        private static Dictionary<CamViewManagerNamespace, string> CamViewManagerNamespaces = new Dictionary<CamViewManagerNamespace, string>()
        {
            { CamViewManagerNamespace.PtzConfig, "PTZCONFIG" },
            {CamViewManagerNamespace.Preview, "CAMPREVIEW" },
            {CamViewManagerNamespace.DisplaySettings, "DISPLAYSETTINGS" },
        };

        /// <summary>
        /// Returns the cached manager for the token if there is one. Otherwise it loads the preview
        /// layout XML (a separate resource for DisplaySettings), builds a new manager on the UI
        /// thread for the given camera and user, checks that both the manager and its control
        /// exist, and caches it under the token. Any failure is logged and yields false with mgr
        /// set to null.
        /// </summary>
        public static bool GetPreviewCamManager(Guid requestorToken, CamViewManagerNamespace ns, string serverName, string cameraName, string camId, CCUser loggedInUser, out CamViewManager mgr)
        {
            using (Locker.AcquireLock(_previewCamCollectionLock))
            {
                if (_previewCams.TryGetValue(requestorToken, out mgr))
                    return true;
            }

            // the CamViewManager cannot be created from another thread, so marshal execution to the main/UI thread
            // issue is that this also blocks the UI thread while creating: it's not a big problem since this method is only used for now 
            // when the camrecorderform is created.
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(ns == CamViewManagerNamespace.DisplaySettings ? Resources.MiniCam_SingleCamView_DisplaySettings : Resources.MiniCam_SingleCamView);
                // The trailing arguments feed the lambda's parameters in order: doc, the
                // SingleCamPreview purpose, the camera, the user and the namespace string.
                mgr = qualelia.CaptureCAM.Program.ForceOnUiThread<object>(new Func<XmlNode, CamviewPurpose, CCCamera, CCUser, string, CamViewManager>((node, purpose, cam, user, helpNamespace) =>
                {
                    var m = new CamViewManager(helpNamespace);
                    m.LoadCamview(node, purpose, cam, user);
                    return m;
                }), null, doc, CamviewPurpose.SingleCamPreview, new CCCamera(serverName, cameraName, camId, true), loggedInUser, CamViewManagerNamespaces[ns]) as CamViewManager;
                if (mgr == null)
                    throw new Exception(@"Failed to create CamViewManager");
                if (mgr.CamViewControl == null)
                    throw new Exception(@"Camview not created");

                using (Locker.AcquireLock(_previewCamCollectionLock))
                {
                    _previewCams.Add(requestorToken, mgr);
                }

                return true;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, @"CamViewManager GetPreviewCamManager");
                mgr = null;
                return false;
            }
        }

        /// <summary>
        /// The manager leaves the cache under the lock but is disposed after the lock is released.
        /// An unknown token is ignored.
        /// </summary>
        public static void CleanupCamManager(Guid requestorToken)
        {
            CamViewManager mgr = null;
            using (Locker.AcquireLock(_previewCamCollectionLock))
            {
                if (!_previewCams.TryGetValue(requestorToken, out mgr))
                    return;

                // remove from the cache to prevent reuse while it's being disposed
                _previewCams.Remove(requestorToken);
            }

            mgr.Dispose();
            mgr = null;
        }

        /// <summary>
        /// Unlike CleanupCamManager, this disposes every cached manager while the lock is held.
        /// </summary>
        public static void Clear()
        {
            using (Locker.AcquireLock(_previewCamCollectionLock))
            {
                foreach (KeyValuePair<Guid, CamViewManager> kvp in _previewCams)
                    kvp.Value.Dispose();
                _previewCams.Clear();
            }
        }

        public void ChangeVisibility(bool hidden)
        {
            if (view != null) view.Hidden = hidden;
        }

        public void AddCamera(string channelId)
        {
            if (view != null)
                view.AddChannel(channelId);
        }

        public void DisableCamviewLoginChange()
        {
            if (view != null)
            {
                view.SetLoginChangeHandleState(false);
            }
        }
        public void EnableCamviewLoginChange()
        {
            if (view != null)
            {
                view.SetLoginChangeHandleState(true);
            }
        }

        /// <summary>
        /// Displays report for specified message
        /// </summary>
        /// <param name="kind">Message type</param>
        /// <param name="message">Message</param>
        public void ReportError(CamviewMessage kind, string message)
        {
            // The enum name of the message kind selects the persisted message shown alongside the
            // text.
            PersistedMessage persistedMessage = PersistedMessageFactory.GetMessage(kind.ToString());
            DialogForm.ShowException(Program.Base, message, persistedMessage);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            DisposeCamView();
        }

        #endregion
    }
}
