/*
 * Serves as the host and channel provider that CamViewManager hands to the CamView plugin through
 * SetHost. The plugin reaches its collaborators through GetService, which answers from a table
 * filled once in the constructor: this object under five types, plus the ribbon provider and the
 * owning CamViewManager as error reporter. Channel ids are parsed into CCCamera objects.
 * AddReferences and RemoveReferences keep a reference-counted cache of VideoChannelInfo entries
 * that GetChannel reads, while ordering, display names and server state come from the LiveConfig
 * singleton.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.velveNor;

namespace qualelia.CaptureCAM.ViewModel.LiveView.Channel
{
    class CamViewChannelManager : CameraChannelIdComparer, IViewHost3, IDataProvider2, IChannelIdParser, IChannelPropertiesProvider
    {
        private string _helpNamespace;
        /// <summary>
        /// Lookup is by exact Type, so asking for any type not registered here returns null.
        /// </summary>
        private Dictionary<Type, object> services = new Dictionary<Type, object>();
        /// <summary>
        /// Filled by AddReferences under the camera's Key; RemoveReferences and GetChannel look
        /// entries up by the id string they are given.
        /// </summary>
        private Dictionary<string, VideoChannelInfo> channels = new Dictionary<string, VideoChannelInfo>();


        /// <summary>
        /// The ribbon provider may be null, as preview managers pass none; it is stored like any
        /// other value and GetService then returns null for it.
        /// </summary>
        public CamViewChannelManager(DevExpressRibbonProvider ribbonProvider, CamViewManager parent)
        {
            services.Add(typeof(IDataProvider), this);
            services.Add(typeof(IDataProvider2), this);
            services.Add(typeof(IChannelIdParser), this);
            services.Add(typeof(CameraChannelIdComparer), this);
            services.Add(typeof(IChannelPropertiesProvider), this);
            services.Add(typeof(ICamViewRibbonProvider), ribbonProvider);
            services.Add(typeof(ICamviewReporter), parent);
        }

        public override int Compare(string id1, string id2)
        {
            // just let LiveConfig do the comparison between servers and cameras
            return LiveConfig.Instance.Compare(id1, id2);
        }


        public qualelia.Client.Data.IDataProvider DataProvider
        {
            get { return this; }
        }

        /// <summary>
        /// Two drag formats are accepted. A ChannelDragObject yields only its first id, or null if
        /// it carries none; otherwise a DraggedTreeNode yields its ChannelId. Anything else, or any
        /// exception while reading the data, gives null.
        /// </summary>
        public string GetChannelIdFromClipboard(IDataObject dataObject)
        {
            if (dataObject == null) return null;
            try
            {
                var drag = dataObject.GetData(typeof(ChannelDragObject)) as ChannelDragObject;
                if(drag != null)
                {
                    return drag.Ids.Length > 0 ? drag.Ids[0] : null;
                }
                // a camera dragged from the Manager's server tree
                var node = dataObject.GetData(typeof(DraggedTreeNode)) as DraggedTreeNode;
                if (node != null)
                    return node.ChannelId;

                return null;
            }
            catch(Exception ex)
            {
                Utility.Logging.HandleSilent(ex, @"CamViewChannelManager GetChannelIdFromClipboard");
                return null;
            }
        }

        public ImageList GetChannelImageList()
        {
            return TreeImages.ImageList;
        }

        public string HelpNamespace
        {
            get { return _helpNamespace; }
            set { _helpNamespace = value; }
        }

        public void Style(object control)
        {
        }

        public ITimeSynchronizer TimeSynchronizer
        {
            get { return null; }
        }

        public IChannelTree CreateChannelTree()
        {
            return new CamViewChannelTree();
        }

        public object GetService(Type type)
        {
            object val = null;
            if (services.TryGetValue(type, out val))
                return val;

            return null;
        }

        /// <summary>
        /// Returns an array parallel to ids in which slot i holds the cached entry for ids[i], or
        /// null when that id does not parse or has no key. Each filled slot raises its entry's
        /// RefCount by one, so ["x","x"] for the same camera returns the same instance twice with
        /// RefCount 2. If any step throws, the whole result is null and counts already raised for
        /// earlier ids stay raised.
        /// </summary>
        public IChannelInfo[] AddReferences(string[] ids)
        {
            if (ids == null) return null;
            // Created as VideoChannelInfo[] so that AddReferencesEx can cast the result back to
            // that array type.
            IChannelInfo[] ret = new VideoChannelInfo[ids.Length];
            try
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    var cam = new CCCamera(ids[i]);
                    if (cam.SuccessfullyParsedFromChannel)
                    {
                        VideoChannelInfo info = null;
                        string key = cam.Key;
                        if (!String.IsNullOrEmpty(key))
                        {
                            if (!channels.TryGetValue(key, out info))
                            {
                                // it can happen that one garreNix server is stopped and another is running,
                                // so the key-type identification cannnot work since we would've needed all servers
                                // to be available. We now switch to name-based identification when possible,
                                // where the name identification gets initialized from the key
                                var server = LiveConfig.Instance.GetServerInfo(cam.ServerName); 
                                // Reconciliation runs only when the server is known, has finished
                                // loading and the id itself records which server kind it came
                                // from; a null flag skips it.
                                var type = cam.IsQualeliaServer;
                                if(server != null && !server.IsLoading && type.HasValue)
                                {
                                    // try to resolve discrepancy between what's in the server and what was in the channel id
                                    if (server.IsQualeliaServer ^ type.Value)
                                    {
                                        // On a mismatch the camera is converted to the kind the
                                        // live server reports. If that server has a camera of the
                                        // same name, its ChannelId and Id replace the parsed ones.
                                        if (server.IsQualeliaServer)
                                            cam.UpgradeToQualeliaServer();
                                        else
                                            cam.DowngradeQualeliaServer();

                                        var newCam = server.GetCameraInfo(cam.Name);
                                        if(newCam != null)
                                        {
                                            cam.ChannelId = newCam.ChannelId;
                                            cam.Id = newCam.Id;
                                        }
                                    }
                                    else if(type.Value)
                                    {
                                        // if they were consistent but we had a camera with the same ID but another name
                                        var newCam = server.GetCameraInfo(cam.Name);
                                        if (newCam != null)
                                        {
                                            cam.ChannelId = newCam.ChannelId;
                                            cam.Id = newCam.Id;
                                        }
                                    }
                                }
                                key = cam.Key; // again look for the channel key
                                // ChannelId and Id may have changed above, so the recomputed key
                                // can match an entry created under another id; that entry is
                                // reused, otherwise a new one is added at RefCount 0 and raised
                                // below.
                                if (!string.IsNullOrEmpty(key) && !channels.TryGetValue(key, out info))
                                {
                                    info = new VideoChannelInfo(cam);
                                    channels.Add(key, info);
                                }
                            }
                            info.RefCount++;
                            ret[i] = info;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "CamViewChannelManager AddReferences");
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Succeeds exactly when AddReferences returned an array. The cast works because that
        /// array's runtime type is VideoChannelInfo[], and a null result stays null.
        /// </summary>
        public bool AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            infos = (VideoChannelInfo[])AddReferences(ids);
            return infos != null;
        }

        public bool IsDigital(string id)
        {
            return false;
        }

        /// <summary>
        /// Each id decrements its entry once, and the entry leaves the cache when the count reaches
        /// zero, so a later AddReferences builds a fresh one. Ids without an entry are ignored.
        /// </summary>
        public void RemoveReferences(string[] ids)
        {
            if (ids == null || ids.Length == 0) return;
            try
            {
                foreach (var id in ids)
                {
                    VideoChannelInfo info = null;
                    if (channels.TryGetValue(id, out info))
                    {
                        info.RefCount--;
                        if (info.RefCount == 0)
                        {
                            channels.Remove(id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, @"CamViewChannelManager RemoveReferences");
            }
        }

        public int GetChannelDimension(string id)
        {
            return 1;
        }

        /// <summary>
        /// Parseability alone decides: any id that CCCamera can parse is reported as video.
        /// </summary>
        public ChannelType GetChannelType(string id)
        {
            if (!CCCamera.CanParse(id))
                return ChannelType.Unknown;

            return ChannelType.Video;
        }

        /// <summary>
        /// Prefers the camera's current name on the live server, matched first by server name and
        /// then by camera Id, so a renamed camera shows its new name. An unparsable id is returned
        /// as is, and the name stored in the id is the fallback when no server or camera matches.
        /// </summary>
        public string GetDisplayName(string id)
        {
            CCCamera cam = new CCCamera(id);
            if (!cam.SuccessfullyParsedFromChannel) return id;
            List<CCServer> servers;
            LiveConfig.Instance.GetServers(out servers);
            if (servers == null) return cam.Name;
            foreach (CCServer server in servers)
            {
                if (server.Name == cam.ServerName)
                {
                    foreach (CCCamera serverCam in server.Cameras)
                    {
                        if (serverCam.Id == cam.Id)
                            return serverCam.Name;
                    }
                }
            }

            return cam.Name;
        }

        public Image GetImage(string id)
        {
            return TreeImages.GetImage(TreeImageIndex.Camera);
        }

        /// <summary>
        /// Returns only entries currently referenced through AddReferences; a null or empty id, or
        /// one not in the cache, gives null.
        /// </summary>
        public IChannel GetChannel(string id)
        {
            VideoChannelInfo info = null;
            if (String.IsNullOrEmpty(id) || !channels.TryGetValue(id, out info))
                return null;

            return info;
        }
    }
}
