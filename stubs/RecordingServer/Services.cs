// Stands in for the recording server: the services behind the contracts of
// qualeliaCaptureCAMUtility, working on the in-memory RecordingServerState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.ServiceModel.Channels;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.ServiceReference;
using qualelia.CaptureCAM.Streaming;
using qualelia.CaptureCAM.ViewModel.LiveView;

namespace RecordingServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class RecordingService : ICCCommand
    {
        private readonly RecordingServerState state;
        public RecordingService(RecordingServerState state) { this.state = state; }


        public int GetServerVersion()
        {
            return RecordingServerState.ServerVersion;
        }

        public void DoCommand(int commandId, string cameraId, string userName, string password, string argument, long begin, long end)
        {
            if (!state.CheckLogin(userName, password))
                throw new FaultException<CCError>(new CCError("Access denied"), "Access denied");
            Record(commandId, cameraId, userName, argument, begin, end);
        }

        public void DoCommandV4(int commandId, string cameraId, LoginData login, string argument, long begin, long end)
        {
            if (login == null || !state.CheckLogin(login.UserName, login.Pwd))
                throw new FaultException<CCError>(new CCError("Access denied"), "Access denied");
            Record(commandId, cameraId, login.UserName, argument, begin, end);
        }

        private void Record(int commandId, string cameraId, string userName, string argument, long begin, long end)
        {
            lock (state.Lock)
            {
                if (cameraId != null && !state.Configuration.Cameras.Any(camera => camera.Id == cameraId))
                    throw new FaultException<CCError>(new CCError("Unknown camera " + cameraId), "Unknown camera");
                state.Commands.Add(new ReceivedCommand { CommandId = commandId, CameraId = cameraId, UserName = userName, Argument = argument, Begin = begin, End = end });
            }
        }
    }

    public partial class RecordingService : ICCDiagnostics
    {

        /// <summary>The run state in the low byte of ServerStateV4; no licence bits (0xFF00 stays 0).</summary>
        public CCStatus GetStatus()
        {
            lock (state.Lock)
            {
                var status = new CCStatus { ServerMode = 0 };
                status.SetRunStatus(state.RunState, false);
                status.SetRunStatus(state.RunState, true);
                status.Cameras = state.Configuration.Cameras.Select(state.GetCameraStatus).ToArray();
                return status;
            }
        }

        public CameraStatus GetCameraStatus(string cameraId)
        {
            lock (state.Lock)
            {
                var camera = state.Configuration.Cameras.FirstOrDefault(c => c.Id == cameraId);
                return camera == null ? null : state.GetCameraStatus(camera);
            }
        }

        public LicenseInfo GetLicenseInfo()
        {
            return new LicenseInfo { HasServerLicense = false, LicenseUsage = new LicenseUsage() };
        }

        /// <summary>The camera's recorded time ranges.</summary>
        public CCSegment[] GetCameraSegments(string cameraId)
        {
            return state.Streams.GetSegments(cameraId);
        }

        /// <summary>The clients connected: the Manager holding the configuration session (no live sessions get past the licence).</summary>
        public List<ClientConnectionInfo> GetClientConnections()
        {
            var connections = new List<ClientConnectionInfo>();
            lock (state.Lock)
                if (state.ConfigSessionId != Guid.Empty && IsSessionAlive())
                    connections.Add(new ClientConnectionInfo
                    {
                        Address = state.ConfigSessionAddress,
                        ClientName = state.ConfigSessionUser,
                        Username = state.ConfigSessionUser.Substring(state.ConfigSessionUser.IndexOf('\\') + 1),
                        Type = "CONFIGURATION",
                        StartTime = state.ConfigSessionStart,
                        Source = "Configuration",
                    });
            return connections;
        }

        public string GetConfiguration()
        {
            lock (state.Lock)
                return state.Configuration.SerializeToXml(true);
        }

        public List<CCSequence> GetSequences(string cameraId, string nameFilter, long beginFilter, long endFilter)
        {
            return new List<CCSequence>();
        }

        public bool HasRight(string userName, string password, string cameraId, uint right)
        {
            return state.HasRight(userName, password, cameraId, right);
        }

        public bool HasRightV4(LoginData login, string cameraId, uint right)
        {
            return login != null && state.HasRight(login.UserName, login.Pwd, cameraId, right);
        }
    }

    /// <summary>
    /// Answers GetCaps (a bool[] by ServerCapability, binary-serialised as the client reads it),
    /// CameraStatistics (of the camera's recording, the floats the client reads) and the diagnose types
    /// of its pages (Diagnose.cs); other types get no answer.
    /// </summary>
    public partial class RecordingService : ICCDiagnoseProvider
    {
        public List<byte[]> DoRequest(List<DiagnoseRequest> requests)
        {
            var answers = new List<byte[]>();
            foreach (var request in requests ?? new List<DiagnoseRequest>())
            {
                if (request != null && request.Type == CCDiagnoseType.CameraStatistics)
                {
                    answers.Add(state.Streams.GetCameraStatistics(request.CameraId));
                    continue;
                }
                object answer = request == null ? null : request.Type == CCDiagnoseType.GetCaps ? GetCapabilities() : Diagnose(request);
                if (answer == null)
                    continue;
                using (var stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, answer);
                    answers.Add(stream.ToArray());
                }
            }
            return answers;
        }

        /// <summary>
        /// What this server does: it serves files, keeps the settings of the pages that only edit its
        /// configuration, runs an SNMP agent and reports its RTSP server and time synchronisation. It has
        /// no recording storage to delete or move.
        /// </summary>
        private static bool[] GetCapabilities()
        {
            var caps = new bool[(int)ServerCapability.Count];
            foreach (var capability in new[] { ServerCapability.RetrieveFile, ServerCapability.CanChangeDefaultStorageDir,
                ServerCapability.GeneralServerSettings, ServerCapability.GlobalCameraSettings, ServerCapability.LivePriority,
                ServerCapability.AcceptingDisplaySettings, ServerCapability.SAC_IN_SIGNALS, ServerCapability.SnmpServer,
                ServerCapability.RtspServer, ServerCapability.TimeSync })
                caps[(int)capability] = true;
            return caps;
        }
    }

    /// <summary>Browses the drives and folders of the machine it runs on.</summary>
    public partial class RecordingService : ICCServerBrowse
    {
        public List<ServerDriveInfo> GetDrives()
        {
            return DriveInfo.GetDrives().Select(drive => new ServerDriveInfo
            {
                Name = drive.Name,
                Root = drive.RootDirectory.FullName,
                IsReady = drive.IsReady,
                VolumeLabel = drive.IsReady ? drive.VolumeLabel : string.Empty,
            }).ToList();
        }

        public List<string> GetDirectories(string path)
        {
            return Directory.Exists(path) ? Directory.GetDirectories(path).Select(Path.GetFileName).ToList() : null;
        }

        public bool DirExists(string path)
        {
            return Directory.Exists(path);
        }

        public ServerStorageInfo GetStorageInfo(string location)
        {
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(location)));
            return new ServerStorageInfo { FreeBytesAvailable = drive.AvailableFreeSpace, TotalBytesAvailable = drive.TotalSize, TotalFreeBytes = drive.TotalFreeSpace };
        }

        public VideoStorageInfo GetVideoStorageInfo(string location)
        {
            long size = Directory.Exists(location) ? new DirectoryInfo(location).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
            return new VideoStorageInfo { VideoStorageBytes = size };
        }

        public List<ServerFileInfo> GetFilesInFolder(string path, string filter)
        {
            if (!Directory.Exists(path))
                return null;
            return new DirectoryInfo(path).GetFiles(string.IsNullOrEmpty(filter) ? "*" : filter)
                .Select(f => new ServerFileInfo { FileName = f.Name, Size = f.Length }).ToList();
        }
    }

    public partial class RecordingService : ICCFileRetrieve
    {
        public Stream RetrieveFile(string path)
        {
            return new MemoryStream(File.ReadAllBytes(path));
        }
    }

    public partial class RecordingService : ICCManagement
    {
        private int lastClientId;
        private readonly Dictionary<string, int> clientIds = new Dictionary<string, int>();

        public int RegisterClient()
        {
            int id = System.Threading.Interlocked.Increment(ref lastClientId);
            lock (clientIds)
                clientIds[OperationContext.Current.SessionId ?? string.Empty] = id;
            return id;
        }

        public bool Login(string userName, string password)
        {
            return state.CheckLogin(userName, password);
        }

        public bool LoginV4(LoginData login)
        {
            return login != null && state.CheckLogin(login.UserName, login.Pwd);
        }

        public bool ManageCaptureService(Guid sessionId, CaptureServiceManagementCommand command, out string error)
        {
            lock (state.Lock)
            {
                if (sessionId != state.ConfigSessionId || sessionId == Guid.Empty)
                {
                    error = "No configuration session";
                    return false;
                }
                // a stopped capture leaves the service running, waiting to be started again
                state.RunState = command == CaptureServiceManagementCommand.Start ? ServerRunState.ServerRunning : ServerRunState.WaitingForTrigger;
                error = null;
                return true;
            }
        }

        /// <summary>
        /// Stores the configuration and, as a server applying it in the background, reports the end of
        /// the operation to the caller after its answer (a client's callback loop reads the answer first).
        /// </summary>
        public void ApplyConfiguration(Guid sessionId, string xmlConfiguration, bool isV4)
        {
            var callback = OperationContext.Current.GetCallbackChannel<ICCManagementCallback>();
            lock (state.Lock)
            {
                if (sessionId != state.ConfigSessionId || sessionId == Guid.Empty)
                    throw new FaultException<CCError>(new CCError("No configuration session"), "No configuration session");
                state.Configuration = VideoServerConfiguration.DeserializeFromXml(xmlConfiguration, isV4);
                state.Snmp.Apply(state.Configuration.Snmp);
            }
            int id;
            lock (clientIds)
                clientIds.TryGetValue(OperationContext.Current.SessionId ?? string.Empty, out id);
            System.Threading.Tasks.Task.Delay(200).ContinueWith(t => callback.OperationFinished(id));
        }

        /// <summary>The port of the GigE manager of this machine's encoder program (its PortNr setting, 9868 when unset).</summary>
        public int GetGigEDiagnosticsPort()
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\qualelia\garreNix-CAM\qualeliaCapEncoder"))
            {
                object value = key == null ? null : key.GetValue("PortNr");
                return value != null ? Convert.ToInt32(value) : 9868;
            }
        }
    }

    /// <summary>
    /// One configuration session at a time; a second caller is refused while it is open. The session
    /// ends when its caller closes it, or once its caller no longer answers for it (channel closed or faulted).
    /// </summary>
    public partial class RecordingService : ICCConfigSession
    {

        public CCConfigSessionData OpenSession(string userName)
        {
            string owner = OperationContext.Current.SessionId;
            var callback = OperationContext.Current.GetCallbackChannel<ICCConfigSessionCallback>();
            object remote;
            OperationContext.Current.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out remote);
            Guid sessionId = Guid.NewGuid();
            lock (state.Lock)
            {
                if (state.ConfigSessionId != Guid.Empty && state.ConfigSessionOwner != owner && IsSessionAlive())
                    return new CCConfigSessionData { IsSuccess = false, Message = state.ConfigSessionUser };
                state.ConfigSessionId = sessionId;
                state.ConfigSessionUser = userName;
                state.ConfigSessionAddress = remote is RemoteEndpointMessageProperty ? ((RemoteEndpointMessageProperty)remote).Address + ":" + ((RemoteEndpointMessageProperty)remote).Port : null;
                state.ConfigSessionStart = DateTime.Now;
                state.ConfigSessionOwner = owner;
                state.ConfigSessionCallback = callback;
            }
            return new CCConfigSessionData { IsSuccess = true, SessionId = sessionId };
        }

        /// <summary>
        /// The session's caller can still be reached: its channel takes the (one-way) session callback.
        /// Once the caller's end is closed, the second message at the latest fails.
        /// </summary>
        private bool IsSessionAlive()
        {
            try
            {
                state.ConfigSessionCallback.RegisterSession();
                state.ConfigSessionCallback.RegisterSession();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The Manager sends the user alone; its machine stays.</summary>
        public void ChangeUserName(Guid sessionId, string userName)
        {
            lock (state.Lock)
                if (sessionId == state.ConfigSessionId)
                    state.ConfigSessionUser = state.ConfigSessionUser.Substring(0, state.ConfigSessionUser.IndexOf('\\') + 1) + userName;
        }

        public void CloseSession()
        {
            string owner = OperationContext.Current.SessionId;
            lock (state.Lock)
            {
                if (state.ConfigSessionOwner != owner)
                    return;
                state.ConfigSessionId = Guid.Empty;
                state.ConfigSessionUser = null;
                state.ConfigSessionOwner = null;
                state.ConfigSessionCallback = null;
            }
        }
    }

    /// <summary>
    /// The users, groups and rights (the user XML of CCSecurityManager), kept in memory. User
    /// management is off while admin's password is empty. Domain accounts can't be checked here
    /// and are refused at login.
    /// </summary>
    public partial class RecordingService : ICCUserManagement
    {

        public bool IsUserManagementOn()
        {
            return state.IsUserManagementOn;
        }

        CUserOperationResult ICCUserManagement.Login(string userName, string password)
        {
            if (!state.CheckLogin(userName, password))
                return new CUserOperationResult { Message = "Login failed" };
            var sb = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(sb, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                state.FindUser(userName).WriteXml(writer);
            return new CUserOperationResult { Successful = true, User = sb.ToString() };
        }

        CUserOperationResult ICCUserManagement.LoginV4(LoginData login)
        {
            return login == null ? new CUserOperationResult { Message = "Login failed" } : ((ICCUserManagement)this).Login(login.UserName, login.Pwd);
        }

        public void Logout() { }

        public string GetListOfUsers()
        {
            lock (state.Lock)
                return state.Security.SaveToXml(false);
        }

        public List<MappedAdGroup> GetMappedAdGroups()
        {
            lock (state.Lock)
                return state.Security.DomainGroups.Select(g => new MappedAdGroup { Name = g.Name, Domain = g.Domain, SID = g.SID != null ? g.SID.Value : null }).ToList();
        }

        public CUserOperationResult SetPassword(string userName, string password, Guid sessionId)
        {
            lock (state.Lock)
            {
                CCUser user = state.FindUser(userName);
                if (sessionId != state.ConfigSessionId || user == null)
                    return new CUserOperationResult { Message = "Not allowed" };
                user.Password = password ?? string.Empty;
                return new CUserOperationResult { Successful = true };
            }
        }

        /// <summary>Takes the users of the XML in place of the present ones; admin must stay.</summary>
        public CUserOperationResult ApplyUsers(string usersXml, Guid sessionId)
        {
            CCSecurityManager users = CCSecurityManager.LoadFromXml(usersXml);
            lock (state.Lock)
            {
                if (sessionId != state.ConfigSessionId || sessionId == Guid.Empty)
                    return new CUserOperationResult { Message = "No configuration session" };
                if (users == null || !users.LocalUsers.Any(u => u.Name == "admin" && u.IsAdmin))
                    return new CUserOperationResult { Message = "Invalid user list" };
                state.Security = users;
                return new CUserOperationResult { Successful = true };
            }
        }
    }
}
