/*
 * Keeps the live-view manager settings in one eagerly created singleton: the list of camera
 * servers, screen mode, the current layout XML, the start-up layout and a history of recently used
 * layout files. LoadManagerConfiguration reads these from the first manager config file it finds,
 * and SaveManagerConfiguration writes them back through a temporary file. Layouts are kept in
 * memory as the inner XML of a CCManagerLayout root and saved to their own files. The server list
 * is guarded by _serversLock, and the private helpers that take a Locker must be called while that
 * lock is held. A diagnostics monitor is attached per server host, and UsersCache.AllowLoadSave is
 * switched on only around its Load and Save calls. The class also orders camera ids by their
 * position on the servers and supplies the servers as the children of a virtual tree list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using qualelia.CaptureCAM.LayoutConfiguration;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.View.Utility;
using qualelia.Logging;
using qualelia.View.velveNor;

namespace qualelia.CaptureCAM.ViewModel.LiveView
{
    /// <summary>
    /// Liveconfig stores the configuration of the liveview modus
    /// </summary>
    internal class LiveConfig : IComparer<string>, IDisposable, TreeList.IVirtualTreeListData
    {
        /// <summary>
        /// Built when the type is first used, so every caller of Instance shares this one object
        /// and its server list.
        /// </summary>
        private static LiveConfig _instance = new LiveConfig();
        private static object _instanceLock = new object();

        /// <summary>
        /// All three file names are resolved through ClientPath; this old name is also tried in the
        /// older location returned by GetOldAbsolutePath.
        /// </summary>
        private const string OldConfigFileName = "liveconfig.xml";       //name of the overloaded file
        private const string DefaultConfigFileName = "ManagerConfig.xml";       //name of the default config file
        private const string DefaultLayoutFileName = "Currentlayout.ccl";
        public const string LayoutExtension = "ccl";

        /// <summary>
        /// Starts as the default config path and changes only when a file given on the command line
        /// is loaded, so a config read from liveconfig.xml is saved back to ManagerConfig.xml,
        /// which is found first on the next load.
        /// </summary>
        private string loadedManagerConfig;     //contains the name of the loaded manager config file
        /// <summary>
        /// Set only by LoadLayoutFromFile for files other than the default current-layout file;
        /// TryLoadPrevLayout uses it to find its place in the history.
        /// </summary>
        public string LoadedLayoutFile { get; private set; }       //contains the name of the loaded layout config file

        /// <summary>
        /// Read from the StartUpLayoutFile element and written back only when it is not blank.
        /// </summary>
        public string StartUpLayoutFile { get; set; }

        /// <summary>
        /// Guarded by _serversLock; code that changes it takes the lock through Locker.AcquireLock
        /// and gives up when LockAcquired is false.
        /// </summary>
        private List<CCServer> _servers;

        private ScreenModes _screenMode;
        public ScreenModes ScreenMode
        {
            get { return _screenMode; }
            set { _screenMode = value; }
        }

        private object _serversLock = new object();
        /// <summary>
        /// Inner XML of the active layout; empty means no layout, and GetCurrentLayoutConfig then
        /// returns null.
        /// </summary>
        private string currentLayoutXml = string.Empty;
        /// <summary>
        /// Kept sorted by LayoutFile.CompareTo, oldest use first, so index 0 is always the entry to
        /// drop when the history is full at 10 entries.
        /// </summary>
        private List<LayoutFile> layoutFiles = new List<LayoutFile>(10);
        public List<LayoutFile> LayoutFiles { get { return layoutFiles; } }

        /// <summary>
        /// A 0/1 flag switched with Interlocked so that only one LoadCamsAsync batch runs at a
        /// time; cleared when a batch ends or fails to start, when the servers are cleared, or when
        /// RemoveServer finds that no remaining server is loading.
        /// </summary>
        private int iLoading;

        private LiveConfig()
        {
            loadedManagerConfig = ClientPath.GetAbsolutePath(DefaultConfigFileName);
            _servers = new List<CCServer>();
            StartUpLayoutFile = string.Empty;
            LoadedLayoutFile = string.Empty;
        }

        public static LiveConfig Instance
        {
            get { return _instance; }
        }

        private ICamDiagnosticsMonitor diagMonitor;
        /// <summary>
        /// Stores the monitor and attaches it to every server already configured; if the lock is
        /// busy nothing is stored. An exception is logged silently and stops the loop, so servers
        /// after the failing one get no monitor.
        /// </summary>
        public void InitDiagMonitor(ICamDiagnosticsMonitor monitor)
        {
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired) return;

                diagMonitor = monitor;
                if (diagMonitor != null && _servers != null)
                {
                    try
                    {
                        foreach (CCServer srv in _servers)
                        {
                            AttachMonitor(serversLock, srv.Host);
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.Logging.HandleSilent(ex, "LiveConfig InitDiagMonitor");
                    }
                }
            }
        }

        /// <summary>
        /// The passed monitor replaces the stored one before ClearAllMonitors runs, so that monitor
        /// is the one detached from each host; the field still refers to it afterwards.
        /// </summary>
        public void UninitDiagMonitor(ICamDiagnosticsMonitor monitor)
        {
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired) return;

                diagMonitor = monitor;
                ClearAllMonitors(serversLock);
            }
        }

        /// <summary>
        /// Uses at most one config file, tried in this order: the command-line file,
        /// ManagerConfig.xml, liveconfig.xml in the current location, then liveconfig.xml in the
        /// old location. If none exists, it adds a single default server when the local host runs
        /// the service.
        /// </summary>
        public void LoadManagerConfiguration()
        {
            //we load a config file if there is one at the default location. If not we load the oldest one we can still find.

            UsersCache.AllowLoadSave = false;

            //First check if a config file is specified by command line argument, overriding all other configuration files
            string loadSpecific = string.Empty;
            if (SwitchBoard.ManagerLayoutFileSetBySwitchBoard)
            {
                loadSpecific = SwitchBoard.GetArgumentValue(SwitchBoardType.LoadManagerLayoutFile);
            }

            // A command-line file that does not exist is only logged, and the search falls through
            // to the default files.
            if (!string.IsNullOrEmpty(loadSpecific))
            {
                if (!File.Exists(loadSpecific))
                {
                    qualeliaLogger.LogFormat(Level.Exception, "LoadManagerConfiguration Could not find file {0}", loadSpecific);
                }
                else
                {
                    ParseManagerConfigFile(loadSpecific);
                    // Remembered only after parsing, so SaveManagerConfiguration later writes back
                    // to this file and not to the default one.
                    loadedManagerConfig = loadSpecific;
                    return;
                }
            }

            //Load default layout file
            string path = ClientPath.GetAbsolutePath(DefaultConfigFileName);
            // Each branch returns after parsing, so a lower-priority file is never read once a
            // higher one exists.
            if (File.Exists(path))
            {
                ParseManagerConfigFile(path);
                return;
            }

            //Load default layout file, for the overloaded filename
            path = ClientPath.GetAbsolutePath(OldConfigFileName);
            if (File.Exists(path))
            {
                ParseManagerConfigFile(path);
                return;
            }

            //Load config file from qualelia version 3.7.0 and earlier
            path = ClientPath.GetOldAbsolutePath(OldConfigFileName);
            if (File.Exists(path))
            {
                ParseManagerConfigFile(path);
                return;
            }

            //Add at least one server if the local host has a CCService
            if (CCServer.LocalHostHasCCService())
            {
                // If the lock is busy, no default server is added and the list stays empty.
                using (Locker serversLock = Locker.AcquireLock(_serversLock))
                {
                    if (serversLock.LockAcquired)
                    {
                        // The parameterless CCServer is the local-host server; AttachMonitor only
                        // has an effect if a diagnostics monitor has already been set.
                        var server = new CCServer();
                        _servers.Add(server);
                        // attach monitor to the server
                        AttachMonitor(serversLock, server.Host);
                    }
                } 
                
            }
        }

        // Parses an xml config file containing manager configuration - cam view, server list and layout files
        private void ParseManagerConfigFile(string fileName)
        {
            try
            {
                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(fileName);
                // Cleared first, so a file without a LiveViewConfig section leaves no current
                // layout, even when the Config root is missing.
                currentLayoutXml = string.Empty;

                var config = xmlDoc["Config"];
                if (config == null)
                    return;

                //!< screen mode
                var screenModeNode = config["ScreenMode"];
                if (screenModeNode != null)
                {
                    int screenIx;
                    // Text that is not a number, or a number that is not a ScreenModes value,
                    // falls back to 0; for example "abc" or an undefined "7" both become
                    // (ScreenModes)0.
                    if (!int.TryParse(screenModeNode.InnerText, out screenIx) || !Enum.IsDefined(typeof(ScreenModes), screenIx))
                        screenIx = 0;
                    _screenMode = (ScreenModes)screenIx;
                }

                //!< start up configuration
                var xmlStartUpConfig = config["LiveView"];
                if (xmlStartUpConfig != null)
                {
                    ViewModeConfig.Instance.LoadFromXml(xmlStartUpConfig);
                }

                var serverConfig = config["ServerConfig"];
                if (serverConfig != null)
                {
                    ServerModeConfig.Instance.LoadFromXml(serverConfig);
                }

                //!<List of servers
                var xmlServers = config["Servers"];
                if (xmlServers != null)
                {
                    // The old servers are cleared only when the file has a Servers element.
                    // ClearServers detaches their monitors, disposes them and drops their
                    // users-cache entries before the file's servers are added.
                    using (Locker serversLock = Locker.AcquireLock(_serversLock, -1))
                    {
                        ClearServers(serversLock);
                        foreach (System.Xml.XmlNode xmlServer in xmlServers.SelectNodes("Server"))
                        {
                            var xmlHost = xmlServer.Attributes["Name"];

                            // Server elements with no Name attribute, or an empty one, are
                            // skipped.
                            if (xmlHost != null && !string.IsNullOrEmpty(xmlHost.Value))
                            {
                                var server = new CCServer(xmlHost.Value);
                                _servers.Add(server);
                                // attach monitor to the server
                                AttachMonitor(serversLock, server.Host);
                            }
                        }
                    }
                }

                //!load formstate window
                var xmlManagerformState = config["FormState"];
                if (xmlManagerformState != null)
                {
                    MainForm.Instance.LoadWindowPostion(xmlManagerformState.InnerText);
                }

                //!Load current layout
                var xmlMappings = config["LiveViewConfig"];
                if (xmlMappings != null)
                {
                    // The stored layout is parsed right away so that its CamView section can feed
                    // the users cache; a parse failure there is ignored and the layout string
                    // stays set.
                    currentLayoutXml = xmlMappings.InnerXml;
                    try
                    {
                        var liveConfig = this.GetCurrentLayoutConfig();
                        if (liveConfig != null && liveConfig["CamView"] != null)
                        {
                            UsersCache.AllowLoadSave = true;
                            UsersCache.Load(liveConfig["CamView"]);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Reset whether or not the CamView load succeeded, so the cache only accepts
                    // loads inside this block.
                    UsersCache.AllowLoadSave = false;
                }

                // Falls back to an empty string when the element is missing, replacing any earlier
                // value.
                StartUpLayoutFile = XmlHelper.LoadElementString(config, "StartUpLayoutFile", string.Empty);

                var xmlLayoutFiles = config["LayoutFiles"];
                if (xmlLayoutFiles != null)
                {
                    // The history is replaced only when the file has a LayoutFiles element;
                    // without one, the current entries remain.
                    layoutFiles.Clear();

                    foreach (System.Xml.XmlNode layoutNode in xmlLayoutFiles.ChildNodes)
                    {
                        if (layoutNode.Name != "Layout")
                            continue;

                        string file = XmlHelper.LoadElementString(layoutNode, "FileName", "");
                        if (!string.IsNullOrEmpty(file))
                        {
                            long ticks = XmlHelper.LoadElementInt64(layoutNode, "LastUsedTime", 0);
                            // DateTime.MinValue.Ticks is 0, so entries with a missing, zero or
                            // negative LastUsedTime are dropped; stored ticks are read back as
                            // UTC.
                            if (ticks > DateTime.MinValue.Ticks)
                            {
                                layoutFiles.Add(new LayoutFile(file, new DateTime(ticks, DateTimeKind.Utc)));
                            }
                        }
                    }
                }
                // Restores oldest-first order, which AddLayoutFileToHistory relies on when it
                // trims from index 0.
                layoutFiles.Sort();

                // should be last
                UsersCache.AllowLoadSave = true;
                UsersCache.Load(config);
                UsersCache.AllowLoadSave = false;
            }
            catch (Exception ex)
            {
                // Settings applied before the failing element stay in effect; only the current
                // layout is cleared.
                Utility.Logging.HandleSilent(ex, "Load manager configuration file");
                currentLayoutXml = string.Empty;
            }
        }

        /// <summary>
        /// saves the manager configuration ( everything that's not in layout config )
        /// <para>servers, managerform state, start up configuration and layout files</para>
        /// </summary>
        public void SaveManagerConfiguration()
        {
            // Writes everything except the current layout, which SaveCurrentLayout stores in its
            // own file. The XML is built in a temporary file next to the target and copied over it
            // only after the whole document has been written, so a failure part way leaves the old
            // file unchanged.
            System.Xml.XmlTextWriter writer = null;
            try
            {
                //create a writer inside a file
                string fileName = loadedManagerConfig;
                string path = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // The config is written to a temporary file that replaces the target only on
                // success. The writer is always closed.
                string tempFileName = fileName + ".tmp";
                writer = new System.Xml.XmlTextWriter(tempFileName, Encoding.UTF8);

                writer.Indentation = 1;
                writer.IndentChar = '\t';
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("Config");

                //!save screenmode
                writer.WriteElementString("ScreenMode", ((int)_screenMode).ToString());

                //!save start up configuration
                ViewModeConfig.Instance.SaveToXml(writer);
                ServerModeConfig.Instance.SaveToXml(writer);

                //!save servers
                writer.WriteStartElement("Servers");
                using (Locker serversLock = Locker.AcquireLock(_serversLock))
                {
                    // Thrown inside the try block, so a busy lock is logged silently and the
                    // target file is not replaced.
                    if (!serversLock.LockAcquired)
                        throw new Exception("LiveConfig process is busy");

                    foreach (var server in _servers)
                    {
                        writer.WriteStartElement("Server");

                        //!see if other servers can be reached through an qualelia domain
                        string host = server.IsQualeliaServer ? "qualelia\\" + server.Host : server.Host;
                        writer.WriteAttributeString("Name", host);
                        writer.WriteEndElement();
                    }

                    // Clear deleted servers
                    var servers = new List<string>(_servers.Count);
                    foreach (var server in _servers)
                        servers.Add(server.Host);
                    UsersCache.RemoveAllServersExcept(servers);
                }
                writer.WriteEndElement();//Servers

                //!save form state
                string formState = MainForm.Instance.PersistWindowPosition();
                writer.WriteElementString("FormState", formState);

                if (!String.IsNullOrWhiteSpace(StartUpLayoutFile))
                {
                    XmlHelper.AddElement(writer, "StartUpLayoutFile", StartUpLayoutFile);
                }

                //save last used layout files
                writer.WriteStartElement("LayoutFiles");
                foreach (var layout in layoutFiles)
                {
                    writer.WriteStartElement("Layout");
                    XmlHelper.AddElement(writer, "FileName", layout.FileName);
                    // Ticks are saved as Int64, matching LoadElementInt64 in
                    // ParseManagerConfigFile.
                    XmlHelper.AddElement(writer, "LastUsedTime", layout.LastUsedTime.Ticks);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                UsersCache.AllowLoadSave = true;
                UsersCache.Save(writer);
                UsersCache.AllowLoadSave = false;
                
                writer.WriteEndElement();//Config
                writer.WriteEndDocument();
                // Closed before the copy so the temporary file is complete and no longer held
                // open; the finally block closes it again on the failure paths.
                writer.Close();
                // Overwrites the target, then removes the temporary file.
                File.Copy(tempFileName, fileName, true);
                File.Delete(tempFileName);
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "Save manager configuration file {0}", loadedManagerConfig);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// loads the layout for the current live mode layout
        /// from the default layout place, if a layout file exists there.
        /// </summary>
        public void LoadCurrentLayout()
        {
            //Load current layout from file
            try
            {
                string filename;

                filename = ClientPath.GetAbsolutePath(DefaultLayoutFileName);
                if (!File.Exists(filename))
                    return;  //no layout that was last used

                LoadLayoutFromFile(filename);
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "Load current layout file");
            }
        }

        /// <summary>
        /// Has no catch of its own, so a missing file or bad XML throws to the caller. A document
        /// whose root is not CCManagerLayout changes nothing.
        /// </summary>
        public void LoadLayoutFromFile(string fileName)
        {
            var xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(fileName);

            var xmlLayout = xmlDoc["CCManagerLayout"];
            if (xmlLayout != null)
            {
                currentLayoutXml = xmlLayout.InnerXml;

                // The comparison is ordinal and case-sensitive; loading the default current-layout
                // file keeps LoadedLayoutFile pointing at the last named layout.
                if (!fileName.Equals(ClientPath.GetAbsolutePath(DefaultLayoutFileName)))
                {
                    LoadedLayoutFile = fileName;
                }
            }
        }

        /// <summary>
        /// Always writes to the default current-layout file, which LoadCurrentLayout reads on the
        /// next start; errors are only logged.
        /// </summary>
        public void SaveCurrentLayout(string layoutXml)
        {
            try
            {
                var fileName = ClientPath.GetAbsolutePath(DefaultLayoutFileName);
                SaveLayoutToFile(layoutXml, fileName);
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "Save current layout file");
            }
        }

        /// <summary>
        /// Throws to the caller on I/O or XML errors. It does not change LoadedLayoutFile or the
        /// history.
        /// </summary>
        public void SaveLayoutToFile(string layoutXml, string fileName)
        {
            // An empty layout is neither stored nor written, so the existing file and in-memory
            // layout remain.
            if (string.IsNullOrEmpty(layoutXml))
            {
                return;
            }

            // Stored before writing, so the new layout is active in memory even if writing the
            // file then fails.
            currentLayoutXml = layoutXml;

            string path = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            var settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "\t";

            var writer = System.Xml.XmlWriter.Create(fileName, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("CCManagerLayout");
            // The inner XML is copied node by node under a new CCManagerLayout root, the same root
            // that LoadLayoutFromFile looks for.
            var reader = System.Xml.XmlReader.Create(new StringReader(currentLayoutXml));
            writer.WriteNode(reader, true);
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

        /// <summary>
        /// create the xmlnode that contains 
        /// the defined settings of the layout
        /// </summary><returns></returns>
        public System.Xml.XmlNode GetCurrentLayoutConfig()
        {
            try
            {
                if(string.IsNullOrEmpty(currentLayoutXml))
                {
                    return null;
                }

                //!create a document
                var layoutDoc = new System.Xml.XmlDocument();
                layoutDoc.LoadXml(currentLayoutXml);
                return layoutDoc;
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "LiveConfig CreateLiveConfigXmlNode");
            }
            return null;
        }

        /// <summary>
        /// Relative names are made absolute against the process's current directory; if that fails
        /// the file is not recorded.
        /// </summary>
        public void AddLayoutFileToHistory(string fileName)
        {
            try
            {
                if (!Path.IsPathRooted(fileName))
                    fileName = Path.GetFullPath(fileName);
            }
            catch (Exception ex)
            {
                Utility.Logging.HandleSilent(ex, "LiveConfig AddLayoutFileToHistory");
                return;
            }

            // Matching ignores case, so a file already listed under different casing only gets a
            // new use time and is re-sorted instead of being added twice.
            var file = layoutFiles.FirstOrDefault(f => f.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase));
            if (file != null)
            {
                file.LastUsedTime = DateTime.UtcNow;
                layoutFiles.Sort();
                return;
            }

            // Because the list is oldest-first, trimming index 0 drops the oldest entries: with 10
            // entries one is removed and the new one makes 10 again. The new entry is stamped with
            // the current time and appended at the end, which keeps the order without sorting.
            while (layoutFiles.Count >= 10)
                layoutFiles.RemoveAt(0);

            layoutFiles.Add(new LayoutFile(fileName));
        }

        /// <summary>
        /// Unlike AddLayoutFileToHistory, the match here is exact and case-sensitive, and only the
        /// first match is removed.
        /// </summary>
        public void RemoveLayoutFromFileHistory(string fileName)
        {
            var file = layoutFiles.FirstOrDefault(f => f.FileName == fileName);
            if (file != null)
                layoutFiles.Remove(file);
        }

        /// <summary>
        /// Moves through the history in a cycle, starting just after the loaded file and loading
        /// the first one that exists and parses; returns false when the history is empty or holds
        /// only the loaded file.
        /// </summary>
        public bool TryLoadPrevLayout()
        {
            if (layoutFiles.Count == 0 || (layoutFiles.Count == 1 && layoutFiles[0].FileName == LoadedLayoutFile))
                return false;

            // For example, with history [A, B, C] and B loaded, ix starts at 1 and tries C, then
            // A, then B itself. If the loaded file is not in the history, FindIndex gives -1 and
            // the walk starts at index 0, the oldest entry.
            int oldest = layoutFiles.Count;
            int ix = layoutFiles.FindIndex(f => f.FileName == LoadedLayoutFile);

            int loop = 0;
            bool loaded = false;

            while (loop++ < oldest && !loaded)
            {
                try
                {
                    ix++;
                    ix %= oldest;

                    var file = layoutFiles[ix];
                    // Missing files and files that fail to load are skipped, and the loop counter
                    // limits the walk to one pass over the list.
                    if (!File.Exists(file.FileName)) 
                        continue;

                    LoadLayoutFromFile(file.FileName);
                }
                catch (Exception ex)
                {
                    Utility.Logging.HandleSilent(ex, "LiveConfig TryLoadPrevLayout");
                    continue;
                }

                loaded = true;
            }

            return loaded;
        }

        //General interface for clients of _liveConfig
        //Client should call _liveConfig.Method() and not _liveConfig._servers.Count
        //or _liveConfig._servers.Add(server)
        //This improves client readability

        /// <summary>
        /// Get information for a certain server
        /// </summary>
        /// <param name="name"></param>
        /// <returns>a CCServer instance if it exists in the configured list
        /// Null if the server is not configured</returns>
        public CCServer GetServerInfo(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    return null;
                }
                
                for (int ix = 0; ix < _servers.Count; ++ix)
                {
                    if (string.Compare(_servers[ix].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return _servers[ix];
                    }
                    if (string.Compare(_servers[ix].Host, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return _servers[ix];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The indexes refer to positions in a copy of the list made at call time; returns true
        /// when at least one server is loading.
        /// </summary>
        public bool GetLoadingServers(out List<int> indexes)
        {
            var servers = new List<CCServer>(_servers);

            indexes = new List<int>();
            for (int i = 0; i < servers.Count; i++)
            {
                if (servers[i].IsLoading)
                    indexes.Add(i);
            }
            return indexes.Count > 0;
        }

        /// <summary>
        /// Returns a copy, so callers can iterate while the list changes. False means either a busy
        /// lock, with servers null, or no servers, with an empty list.
        /// </summary>
        public bool GetServers(out List<CCServer> servers)
        {
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    servers = null;
                    return false;
                }

                servers = new List<CCServer>(_servers);
                return servers.Count > 0;
            }

        }

        public Task<bool> AddServer(string address)
        {
            address = (address ?? string.Empty).Trim();
            // An empty address, or a host that is already configured, counts as success and
            // returns a completed task without loading anything.
            if (string.IsNullOrEmpty(address))
                return Parallellism.GetCompletedTask(true);

            if (string.Compare(address, "localhost", StringComparison.OrdinalIgnoreCase) == 0)
                address = Environment.MachineName;

            //if address is not an ipaddress cut of anything after a '.'
            System.Net.IPAddress ip = null;
            if (!System.Net.IPAddress.TryParse(address, out ip))
            {
                int ix = address.IndexOf('.');
                // ix > 0 leaves a name that starts with a dot unchanged.
                if (ix > 0)
                    address = address.Substring(0, ix);
            }

            Task<bool> loadCams = null;

            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    return Parallellism.GetCompletedTask(false);
                }

                //does this server already exist?
                for (int ix = 0; ix < _servers.Count; ++ix)
                {
                    if (string.Compare(_servers[ix].Host, address, StringComparison.OrdinalIgnoreCase) == 0)
                        return Parallellism.GetCompletedTask(true);
                }
                
                //add server
                //all servers added here are servers by qualelia
                CCServer newServer = CCServer.CreateQualeliaServer(address);
                // Loading starts before the server joins the list; the task is returned to the
                // caller after the lock is released.
                loadCams = newServer.LoadCamerasAsync();
                _servers.Add(newServer);
                AttachMonitor(serversLock, newServer.Host);
            }

            return loadCams;
        }

        /// <summary>
        /// A null server or one that is already loading gives a completed true task, so repeated
        /// state changes do not start overlapping loads. The server is not checked against the list
        /// and no lock is taken.
        /// </summary>
        public Task<bool> ReloadServer(CCServer server)
        {
            if (server == null || server.IsLoading)
                return Parallellism.GetCompletedTask(true);

            Task<bool> loadCams = server.LoadCamerasAsync();
            return loadCams;
        }


        /// <summary>
        /// The server is disposed, removed, detached from the diagnostics monitor and removed from
        /// the users cache, all under the lock.
        /// </summary>
        public void RemoveServer(CCServer server)
        {
            if (server == null)
                return;

            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    return;
                }

                server.Dispose();
                _servers.Remove(server);

                // server's cam are removed from the configured servers, so detach the monitor
                DetachMonitor(serversLock, server.Host);

                // Clears the loading flag once no remaining server is loading, which lets a new
                // LoadCamsAsync start even before the batch's ContinueWhenAll has run.
                if (_servers.All(srv => !srv.IsLoading))
                    Interlocked.Exchange(ref iLoading, 0);

                UsersCache.RemoveServer(server.Host);
            }
        }

        public void ClearServers()
        {
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    return;
                }

                ClearServers(serversLock);
            }
        }

        /// <summary>
        /// Monitors are detached first because ClearAllMonitors walks _servers, which must still
        /// hold the servers at that point. Callers must already hold the lock.
        /// </summary>
        private void ClearServers(Locker serversLocker)
        {
            ClearAllMonitors(serversLocker);

            _servers.ForEach(srv =>
            {
                srv.Dispose();
                UsersCache.RemoveServer(srv.Host);
            } );
            _servers.Clear();
            Interlocked.Exchange(ref iLoading, 0);
        }

        /// <summary>
        /// Returns a string with all info on servers and cameras
        /// To be used for diagnostics
        /// </summary>
        public string DumpServerInfo()
        {
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    return string.Empty;
                }

                if (_servers.Count == 0)
                    return "No servers configured";

                StringBuilder sb = new StringBuilder(_servers.Count + " servers configured.\r\n");
                foreach (CCServer srv in _servers)
                {
                    if (srv != null)
                        srv.DumpCameraInfo(sb, true);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Starts a camera load on every server and returns a task that is true only if every
        /// server's load returned true. A call made while another batch is running gets a completed
        /// false task at once.
        /// </summary>
        public Task<bool> LoadCamsAsync(Action postLoadSingleServerAction)
        {
            // Exchange returns the previous value, so only the caller that changes the flag from 0
            // to 1 goes on; every early exit below sets it back to 0.
            if (Interlocked.Exchange(ref iLoading, 1) == 0)
            {
                Task<bool>[] tasks = null;
                using (Locker serversLock = Locker.AcquireLock(_serversLock))
                {
                    if (!serversLock.LockAcquired)
                    {
                        qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                        Interlocked.Exchange(ref iLoading, 0);
                        return Parallellism.GetCompletedTask(false);
                    }

                    if (_servers.Count == 0)
                    {
                        Interlocked.Exchange(ref iLoading, 0);
                        return Parallellism.GetCompletedTask(true);
                    }

                    tasks = new Task<bool>[_servers.Count];

                    for (int i = 0; i < _servers.Count; i++)
                    {
                        var server = _servers[i];
                        if (server == null)
                        {
                            tasks[i] = Parallellism.GetCompletedTask(true);
                        }
                        else
                        {
                            tasks[i] = server.LoadCamerasAsync();

                            // The callback runs after each server's load finishes, in any state,
                            // including faults; copying it to p first guards the null check.
                            tasks[i].ContinueWith((t) =>
                            {
                                var p = postLoadSingleServerAction; if (p != null) p();
                            });
                        }
                    }
                }

              // Runs once every task has finished and clears the flag before reading the results.
              // A faulted server task makes Result throw, which faults the returned task.
              return Task<bool>.Factory.ContinueWhenAll(tasks, t => {
                    Interlocked.Exchange(ref iLoading, 0);
                    return t.All(tt => tt.Result);
                });
            }
            return Parallellism.GetCompletedTask(false);
        }

        /// <summary>
        /// Returns false for an unknown host; otherwise it returns whatever SetAsNotConnected
        /// reports.
        /// </summary>
        public bool OnNotConnectedServer(string host)
        {
            CCServer server = GetServerInfo(host);
            return server != null && server.SetAsNotConnected();
        }

        /// <summary>
        /// Maps CCStatus events to server status. Starts loading a server if necessary
        /// </summary>
        /// <param name="host"></param>
        /// <param name="state"></param>
        /// <returns>A task returning the success of the loading. Is null if no loading has been done</returns>
        public bool OnServerStateChanged(string host, CCStatus state, out Task<bool> loadTask)
        {
            CCServer server = GetServerInfo(host);
            if (server != null)
            {
                bool forceUpdate;
                server.HandleStateChange(state, out forceUpdate);
                if (forceUpdate)
                {
                    loadTask = ReloadServer(server);
                    return true;
                }
            }
            loadTask = null;
            return false;
        }

        #region IComparer
        /// <summary>
        /// Orders camera ids by where their cameras sit on the servers. The first server, in list
        /// order, that knows either id decides. If both ids are on it, their index difference is
        /// returned; for example, with cameras [x, y], Compare(y, x) is 1 - 0 = 1. If only one is
        /// on it, that one sorts first, so cameras on earlier servers come before later ones. Ids
        /// found on no server are compared with AlphanumComparator, and a busy lock gives -1 for
        /// any pair.
        /// </summary>
        public int Compare(string id1, string id2)
        {
            using (Locker serversLock = Locker.AcquireLock(_serversLock))
            {
                if (!serversLock.LockAcquired)
                {
                    qualeliaLogger.DebugFormat("LiveConfig GetServerInfo Could not acquire lock");
                    return -1;
                }

                for (int ix = 0; ix < _servers.Count; ++ix)
                {
                    int index1 = -1;
                    int index2 = -1;

                    // sorting cams in server list in local mode crashed when alog was not available
                    // added check for null  
                    if (_servers[ix] != null)
                    {
                        index1 = _servers[ix].GetCameraIndex(id1);
                        index2 = _servers[ix].GetCameraIndex(id2);
                        if (index1 < 0 && index2 < 0)
                        {
                            continue;
                        }

                        if (index1 >= 0 && index2 >= 0)
                        {
                            return index1 - index2;
                        }
                        return index1 < 0 ? 1 : -1;
                    }
                }
            }
            return AlphanumComparator.Compare(id1, id2);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Goes through the public ClearServers, which takes the lock itself.
        /// </summary>
        public void Dispose()
        {
            ClearServers();
        }
        #endregion

        #region IVirtualTreeListData Members

        /// <summary>
        /// Every cell is shown empty.
        /// </summary>
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            //currently not displaying anything
            info.CellData = string.Empty;
        }

        /// <summary>
        /// Hands the tree the live _servers list itself, not a copy.
        /// </summary>
        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = _servers;
        }

        /// <summary>
        /// Cancelling blocks every edit from the tree.
        /// </summary>
        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            //no editing
            info.Cancel = true;
        }

        #endregion

        /// <summary>
        /// Callers must pass the Locker they hold: null throws, and a lock that was not acquired
        /// makes this a no-op. Nothing is attached until a monitor has been set through
        /// InitDiagMonitor.
        /// </summary>
        private void AttachMonitor(Locker serverlock, string serverName)
        {
            if (serverlock == null)
                throw new Exception("The method LiveConfig AttachMonitor should be used in a server lock");

            if (!serverlock.LockAcquired)
            {
                return;
            }

            CamDiagnosticsHelper helper = CamDiagnosticsHelper.GetOrCreate();
            if (helper != null && diagMonitor != null)
            {
                // ForceUpdate is set before the monitor is added for the host.
                diagMonitor.ForceUpdate = true;
                helper.AddMonitor(diagMonitor, serverName);
            }
        }

        /// <summary>
        /// Same lock rules as AttachMonitor; if the helper or the monitor is missing, only a debug
        /// line records which one.
        /// </summary>
        private void DetachMonitor(Locker serverlock, string serverName)
        {
            if (serverlock == null)
                throw new Exception("The method LiveConfig DetachMonitor should be used in a server lock");
        
            if (!serverlock.LockAcquired)
            {
                qualeliaLogger.DebugFormat("DetachMonitor lock not acquired");
                return;
            }

            CamDiagnosticsHelper helper = CamDiagnosticsHelper.GetOrCreate();
            if (helper != null && diagMonitor != null)
            {
                helper.RemoveMonitor(diagMonitor, serverName);
            }
            else
            {
                qualeliaLogger.DebugFormat("DetachMonitor diagHelper unreferenced : {0}, diagMonitor unreferenced : {1}", helper == null, diagMonitor == null);
            }
        }

        /// <summary>
        /// Detaches the stored monitor from each non-null server's host but leaves the list itself
        /// unchanged; ClearServers relies on this order.
        /// </summary>
        private void ClearAllMonitors(Locker serverlock)
        {
            if (serverlock == null)
                throw new Exception("The method LiveConfig ClearAll should be used in a server lock");
        
            if (!serverlock.LockAcquired)
            {
                qualeliaLogger.DebugFormat("ClearAllMonitors lock not acquired");
                return;
            }

            if (diagMonitor != null && _servers != null)
            {
                foreach (CCServer srv in _servers)
                {
                    if (srv != null)
                        DetachMonitor(serverlock, srv.Host);
                }
            }
            else
            {
                qualeliaLogger.DebugFormat("ClearAllMonitors diagMonitor unreferenced: {0}, _servers unreferenced: {1}", diagMonitor == null, _servers == null);
            }
        }
    }

    /// <summary>
    /// History entry for a layout file; the time is kept in UTC and compared as-is.
    /// </summary>
    class LayoutFile : IComparable<LayoutFile>
    {
        public string FileName;
        public DateTime LastUsedTime;

        /// <summary>
        /// Used for new history entries, stamped with the current UTC time.
        /// </summary>
        public LayoutFile(string name)
        {
            this.FileName = name;
            this.LastUsedTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Used when the time comes from the saved config.
        /// </summary>
        public LayoutFile(string name, DateTime lastUsed)
        {
            this.FileName = name;
            this.LastUsedTime = lastUsed;
        }

        /// <summary>
        /// Orders by last use, oldest first, with ties broken by file name, which is the order the
        /// history list is sorted in.
        /// </summary>
        public int CompareTo(LayoutFile other)
        {
            int cmp = LastUsedTime.CompareTo(other.LastUsedTime);
            if (cmp != 0)
                return cmp;

            return FileName.CompareTo(other.FileName);
        }
    }
}
